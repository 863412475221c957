/*
 * Runs a rippling height-field grid on the GPU and draws it as a lattice of lines. Initialize
 * sizes a flat grid from the active camera's field of view and the aspect ratio. It builds the
 * line geometry and creates six single-channel render targets, each with one texel per vertex,
 * holding heights, velocities and two kinds of acceleration. Each frame, Update scrolls those maps
 * whenever the camera enters a new grid cell, then gathers point charges from entities and queued
 * bursts. It then runs a fixed chain of shader passes (EM accelerations, spring accelerations, new
 * velocities, new heights, copy to previous) whose order matters because each pass reads the
 * previous pass's target. Draw displaces the lattice by the height map, and Initialize must run
 * before Update, Draw or ClearMaps.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Util;
using CydeTia.Gameplay;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.TwoDimensional.RostrumGrid;
using VertexPosition = CydeTia.Graphics.TwoDimensional.RostrumGrid.VertexPosition;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework.Input;
using CydeTia.Graphics;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.PostProcessing;
#endregion
namespace CydeTia.Graphics.ThreeDimensional.Rostrum
{
    public static class RostrumGridGPU
    {
        #region Public Fields
        /// <summary>
        /// Current heights, NumColumns by NumRows texels. Written by the position pass in Update
        /// and sampled by Draw as the height map.
        /// </summary>
        public static RenderTarget2D YPositions;
        /// <summary>
        /// Heights from the last frame. Read by the spring and position passes, refreshed by the
        /// copy at the end of Update, and shifted in place when the grid wraps.
        /// </summary>
        public static RenderTarget2D YPositionsPrevious;
        /// <summary>
        /// Velocities written by the acceleration pass, then read by the position pass in the same
        /// frame.
        /// </summary>
        public static RenderTarget2D YVelocities;
        /// <summary>
        /// Velocities from the last frame. Read by the acceleration pass and, like
        /// YPositionsPrevious, refreshed at the end of Update or shifted on wrap.
        /// </summary>
        public static RenderTarget2D YVelocitiesPrevious;
        /// <summary>
        /// Per-texel spring acceleration, written by the spring pass and consumed by the
        /// acceleration pass.
        /// </summary>
        public static RenderTarget2D YSpringAccelerations;
        /// <summary>
        /// Per-texel acceleration from the point charges, written by the EM pass and consumed by
        /// the acceleration pass.
        /// </summary>
        public static RenderTarget2D YElectroMagneticAccelerations;

        /// <summary>
        /// Centred on the origin in the XZ plane; the rectangle's Y component holds world Z.
        /// </summary>
        public static RectangleF GridBoundingRect;
        public static Vector2 GridSizeReciprocal;
        public static Vector2 HalfGridSize;

        /// <summary>
        /// NumColumns equals the resolution argument, and NumRows is derived from it. These are
        /// also the render target dimensions.
        /// </summary>
        public static int NumRows;
        public static int NumColumns;
        public static float NumRowsReciprocal;
        public static float NumColumnsReciprocal;

        /// <summary>
        /// World distance between neighbouring vertices, which is also the size of one wrap step.
        /// </summary>
        public static Vector2 GridSpacing;
        public static Vector2 GridSpacingReciprocal;
        /// <summary>
        /// Wrap counts times GridSpacing, so the lattice follows the camera in whole cells only.
        /// </summary>
        public static Vector2 PositionOffset;

        /// <summary>
        /// Camera position measured in whole cells. The previous values let Update detect a cell
        /// change between frames.
        /// </summary>
        public static int PreviousWrapX, PreviousWrapY;
        public static int WrapX, WrapY;

        /// <summary>
        /// RGB converted from the HSV inputs, with W carried over unchanged as alpha.
        /// </summary>
        public static Vector4 LowColor;
        public static Vector4 MidColor;
        public static Vector4 HighColor;
        public static float   YMaxReciprocal;

        /// <summary>
        /// The default is overwritten by Initialize, and this value also feeds DistanceOffset when
        /// Initialize runs.
        /// </summary>
        public static float EMForceMultiplier        = 125;
        /// <summary>
        /// Scales each entity's maximum charge; zero skips entity charges entirely.
        /// </summary>
        public static float NonBurstEMForceMultiplier;

        /// <summary>
        /// Both defaults are overwritten by Initialize.
        /// </summary>
        public static float Friction = 0.985f;
        public static float SpringConstant = 0.0105f;

        /// <summary>
        /// Number of valid entries in EMPositions and EMCharges. The arrays hold
        /// RostrumManager.MaxGridAccelerations slots, and slots past this count keep older values
        /// but are passed alongside it.
        /// </summary>
        public static int NumEMForces;
        public static Vector2[] EMPositions;
        public static float[] EMCharges;
        public static float DistanceOffset;

        /// <summary>
        /// NumLines counts segments, which is half the index count; VertexIndex is only a running
        /// counter used while filling Vertices.
        /// </summary>
        public static int NumLines;
        public static int VertexIndex;
        public static VertexPosition[] Vertices;
        public static VertexBuffer VertexBuffer;
        public static IndexBuffer Indices;

        /// <summary>
        /// Full-screen plane spanning -1 to 1, subdivided NumColumns by NumRows, used as the
        /// geometry for the EM pass.
        /// </summary>
        public static PlanePrimitive ScreenSpacePlane;

        /// <summary>
        /// Size of one texel in texture coordinates, passed to every pass.
        /// </summary>
        public static Vector2 PixelOffset;
        #endregion


        #region Initialization Methods
        /// <summary>
        /// resolution becomes the column count and must be at least 2, because spacing divides by
        /// NumColumns - 1. yMax must be non-zero because only its reciprocal is stored. The active
        /// camera, the device and RostrumManager limits must already be available.
        /// </summary>
        public static void Initialize(int resolution, float sizeMultiplier,
            Vector4 lowColorHSV, Vector4 midColorHSV, Vector4 highColorHSV, float yMax, float emForceMultiplier,
            float nonBurstEMForceMultiplier, float friction, float springConstant)
        {
            NonBurstEMForceMultiplier = nonBurstEMForceMultiplier;
            EMForceMultiplier = emForceMultiplier;
            Friction = friction;
            SpringConstant = springConstant;
            
            Vector3 lowColor  = DrawUtil.HSVToRGB(new Vector3(lowColorHSV.X,  lowColorHSV.Y,  lowColorHSV.Z));
            Vector3 midColor  = DrawUtil.HSVToRGB(new Vector3(midColorHSV.X,  midColorHSV.Y,  midColorHSV.Z));
            Vector3 highColor = DrawUtil.HSVToRGB(new Vector3(highColorHSV.X, highColorHSV.Y, highColorHSV.Z));

            LowColor  = new Vector4(lowColor.X,  lowColor.Y,  lowColor.Z,  lowColorHSV.W);
            MidColor  = new Vector4(midColor.X,  midColor.Y,  midColor.Z,  midColorHSV.W);
            HighColor = new Vector4(highColor.X, highColor.Y, highColor.Z, highColorHSV.W);

            // The shader multiplies by this rather than dividing by yMax; yMax of zero would give
            // infinity.
            YMaxReciprocal    = 1 / yMax;

            // Lerp(100, 1800, 0.6) is 1120, then scaled by tan(FieldOfView), the aspect ratio and
            // sizeMultiplier. With tan = 1, a 16:9 aspect and a multiplier of 1, width is about
            // 1991 and height is 1120.
            float width = MathHelper.Lerp(100f, 1800f, 0.6f) * (float)Math.Tan(CameraManager.ActiveCamera.FieldOfView) * ClientManager.AspectRatio * sizeMultiplier;
            float height = width * ClientManager.InverseAspectRatio;
            GridBoundingRect = new RectangleF(-width * 0.5f, -height * 0.5f, width, height);
            float minX = GridBoundingRect.Position.X;
            float maxX = GridBoundingRect.Position.X + GridBoundingRect.Size.X;
            float minZ = GridBoundingRect.Position.Y;
            float maxZ = GridBoundingRect.Position.Y + GridBoundingRect.Size.Y;
            
            GridSpacing = new Vector2();
            
            // Rows are chosen so vertical spacing nearly matches horizontal spacing, with +1.5
            // then truncation rounding height/spacing + 1. For example, width 1991 with 100
            // columns gives spacing 20.11; 1120 / 20.11 = 55.69, plus 1.5 truncates to 57 rows, so
            // the Y spacing is exactly 1120 / 56 = 20.
            NumColumns = resolution;
            GridSpacing.X = width / (NumColumns - 1);
            NumRows = (int)(height / GridSpacing.X + 1.5f);
            GridSpacing.Y = height / (NumRows - 1);
            
            GridSpacingReciprocal.X = 1 / GridSpacing.X;
            GridSpacingReciprocal.Y = 1 / GridSpacing.Y;

            // Zeroed so the first Update with the camera away from the origin shifts the maps once
            // by its full cell offset.
            WrapX = 0;
            WrapY = 0;
            PreviousWrapX = 0;
            PreviousWrapY = 0;

            GridSizeReciprocal = new Vector2(1 / GridBoundingRect.Size.X, 1 / GridBoundingRect.Size.Y);
            HalfGridSize = GridBoundingRect.Size * 0.5f;
            
            #region Create Geometry
            Vector3[,] points = new Vector3[NumRows, NumColumns];

            // Both multipliers divide by the count minus one so the first and last vertices land
            // exactly on the rectangle's edges.
            float mulZ = 1f / (NumRows - 1);
            float mulX = 1f / (NumColumns - 1);

            for (int z = 0; z < NumRows; ++z)
            {
                for (int x = 0; x < NumColumns; ++x)
                {
                    points[z, x].X = MathHelper.Lerp(minX, maxX, x * mulX);
                    points[z, x].Y = 0;
                    points[z, x].Z = MathHelper.Lerp(minZ, maxZ, z * mulZ);
                }
            }

            // Each row has NumColumns - 1 horizontal segments and each column has NumRows - 1
            // vertical ones, two indices apiece. A 3 by 3 grid therefore gives 2 * (2*3 + 3*2) =
            // 24 indices and 12 lines.
            int[] indexes = new int[2 * ((NumColumns - 1) * NumRows + (NumRows - 1) * NumColumns)];

            Vertices = new VertexPosition[NumRows * NumColumns];

            NumLines = indexes.Length / 2;
            VertexIndex = 0;
            int iti = 0;
            for (int z = 0; z < NumRows; ++z)
            {
                for (int x = 0; x < NumColumns; ++x)
                {
                    // Vertices are stored row-major, so vertex z * NumColumns + x matches both the
                    // index math below and texel (x, z) of the maps.
                    Vertices[VertexIndex++].Position = points[z, x];

                    // Skips the segment to the right on the last column, and the check below skips
                    // the segment downward on the last row.
                    if (x != NumColumns - 1)
                    {
                        indexes[iti++] = z * NumColumns + x;
                        indexes[iti++] = z * NumColumns + x + 1;
                    }

                    if (z != NumRows - 1)
                    {
                        indexes[iti++] = z * NumColumns + x;
                        indexes[iti++] = (z + 1) * NumColumns + x;
                    }
                }
            }

            VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPosition.VertexDeclaration,
                Vertices.Length, BufferUsage.WriteOnly);

            VertexBuffer.SetData(Vertices);

            // 32-bit indices keep index values valid when the vertex count exceeds the 16-bit
            // range.
            Indices = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits,
                indexes.Length, BufferUsage.WriteOnly);

            Indices.SetData(indexes);
            #endregion

            #region Render Targets
            // Single-float targets without mipmaps or depth, one texel per lattice vertex.
            YPositions
                = new RenderTarget2D(ClientManager.Device, NumColumns, NumRows, false, SurfaceFormat.Single, DepthFormat.None);
            YVelocities
                = new RenderTarget2D(ClientManager.Device, NumColumns, NumRows, false, SurfaceFormat.Single, DepthFormat.None);
            YPositionsPrevious
                = new RenderTarget2D(ClientManager.Device, NumColumns, NumRows, false, SurfaceFormat.Single, DepthFormat.None);
            YVelocitiesPrevious
                = new RenderTarget2D(ClientManager.Device, NumColumns, NumRows, false, SurfaceFormat.Single, DepthFormat.None);
            YSpringAccelerations
                = new RenderTarget2D(ClientManager.Device, NumColumns, NumRows, false, SurfaceFormat.Single, DepthFormat.None);
            YElectroMagneticAccelerations
                = new RenderTarget2D(ClientManager.Device, NumColumns, NumRows, false, SurfaceFormat.Single, DepthFormat.None);

            ScreenSpacePlane = new PlanePrimitive(new Vector2(-1, -1), new Vector2(1, 1), NumColumns, NumRows);

            NumColumnsReciprocal = 1f / NumColumns;
            NumRowsReciprocal    = 1f / NumRows;

            PixelOffset = new Vector2(NumColumnsReciprocal, NumRowsReciprocal);

            // Fixed capacity; Update stops adding forces once it is reached.
            EMPositions = new Vector2[RostrumManager.MaxGridAccelerations];
            EMCharges = new float[RostrumManager.MaxGridAccelerations];
            #endregion


            // Set the technique for the height grid to a default here
            EffectManager.RostrumGrid.CurrentTechnique = EffectManager.RostrumGrid.Techniques["Height"];

            // Computed once from the values at initialization and passed unchanged to the EM pass
            // each frame.
            DistanceOffset = EMForceMultiplier * RostrumManager.ParticleCharge * 0.25f;
        }
        #endregion


        #region Update Methods
        /// <summary>
        /// Advances the simulation by one frame entirely on the GPU and leaves
        /// PostProcessManager.BackBufferTarget bound when it returns. It clears
        /// RostrumManager.EMBursts after consuming them.
        /// </summary>
        public static void Update()
        {
            // The int cast truncates toward zero, so camera positions from -0.99 to +0.99 cells
            // both give cell 0.
            WrapX = (int)(CameraManager.ActiveCamera.Position.X * GridSpacingReciprocal.X);
            WrapY = (int)(CameraManager.ActiveCamera.Position.Z * GridSpacingReciprocal.Y);

            PositionOffset.X = WrapX * GridSpacing.X;
            PositionOffset.Y = WrapY * GridSpacing.Y;

            // Clamped to at most 1 for every rate calculation below.
            float smooth = Math.Min(1f, ClientManager.TimeSmoothMultiplier);

            // This uses the unclamped multiplier; Epsilon avoids dividing by zero when it is 0.
            // For example, a multiplier of 0.5 gives 0.5^0.35 ≈ 0.785, so bursts are scaled by
            // about 1.27.
            float enemyForceMulti
                = 1f / (float)Math.Pow(Math.Max(MathUtil.Epsilon, ClientManager.TimeSmoothMultiplier), 0.35f);

            // Shifting the maps by the cell difference keeps the waves fixed in world space while
            // the lattice moves with the camera. The shifted result lands in the previous maps,
            // which are what the later passes read.
            if (PreviousWrapX != WrapX || PreviousWrapY != WrapY)
            {
                #region Wrap Positions + Velocities
                float diffX = WrapX - PreviousWrapX;
                float diffY = WrapY - PreviousWrapY;

                // A one-cell step on a 100-column grid gives a texture offset of 0.01 in X.
                Vector2 texOffset = new Vector2(diffX * NumColumnsReciprocal, diffY * NumRowsReciprocal);

                #region Position
                PostProcessManager.SetDeviceForPostProcessing();
                EffectManager.RostrumTextures.CurrentTechnique = EffectManager.RostrumTextures.Techniques["Wrap"];
                ClientManager.Device.SetRenderTarget(YPositionsPrevious);

                EffectManager.RostrumTextures.Parameters["PixelOffset"].SetValue(PixelOffset);
                EffectManager.RostrumTextures.Parameters["TexelOffset"].SetValue(texOffset);
                EffectManager.RostrumTextures.Parameters["PrimaryMap"].SetValue(YPositions);
                EffectManager.RostrumTextures.CurrentTechnique.Passes[0].Apply();
                ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                #endregion

                #region Velocities
                // The Wrap technique and device state set for the position shift still apply here.
                ClientManager.Device.SetRenderTarget(YVelocitiesPrevious);

                EffectManager.RostrumTextures.Parameters["PixelOffset"].SetValue(PixelOffset);
                EffectManager.RostrumTextures.Parameters["TexelOffset"].SetValue(texOffset);
                EffectManager.RostrumTextures.Parameters["PrimaryMap"].SetValue(YVelocities);
                EffectManager.RostrumTextures.CurrentTechnique.Passes[0].Apply();
                ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                #endregion
                #endregion
            }

            PreviousWrapX = WrapX;
            PreviousWrapY = WrapY;
            
            // Forces are rebuilt from scratch every frame.
            NumEMForces = 0;

            #region Add Entities with Non-Zero Charge To Forces
            if (NonBurstEMForceMultiplier != 0)
            {
                Entity e;
                // Only live entities with a non-zero maximum charge contribute, and the loop stops
                // once all slots are used.
                foreach (ushort i in ClientManager.EByID.Keys)
                {
                    if (NumEMForces == RostrumManager.MaxGridAccelerations)
                        break;
                    
                    e = ClientManager.EByID[i];
                    if (e.Live != 0 && e.Statistics.Charge.Max != 0)
                    {
                        EMPositions[NumEMForces] = e.Position2D;
                        EMCharges[NumEMForces] = e.Statistics.Charge.Max * NonBurstEMForceMultiplier;
                        ++NumEMForces;
                    }
                }
            }
            #endregion


            #region Add EM Bursts To Forces
            // Walks bursts from the end of the list, so when capacity runs out the later-added
            // bursts are the ones kept. Any bursts left over are dropped by the Clear below. Z
            // carries the burst's charge.
            for (int i = RostrumManager.EMBursts.Count - 1; i >= 0; i--)
            {
                if (NumEMForces == RostrumManager.MaxGridAccelerations)
                    break;
                
                EMPositions[NumEMForces].X = RostrumManager.EMBursts[i].X;
                EMPositions[NumEMForces].Y = RostrumManager.EMBursts[i].Y;
                EMCharges[NumEMForces] = RostrumManager.EMBursts[i].Z * enemyForceMulti;
                ++NumEMForces;
            }
            RostrumManager.EMBursts.Clear();
            #endregion


            #region Calculate Force
            #region Calculate Electro Magnetic Forces
            // Writes accelerations from the collected charges using the subdivided plane. Its
            // strength is EMForceMultiplier * smooth^0.35, so with the default 125 and smooth 0.5
            // that is about 98.
            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            EffectManager.RostrumTextures.CurrentTechnique = EffectManager.RostrumTextures.Techniques["EMAccelerations"];

            ClientManager.Device.SetRenderTarget(YElectroMagneticAccelerations);

            ClientManager.Device.Indices = ScreenSpacePlane.IndexBuffer;
            ClientManager.Device.SetVertexBuffer(ScreenSpacePlane.VertexBuffer);

            EffectManager.RostrumTextures.Parameters["PixelOffset"].SetValue(PixelOffset);

            EffectManager.RostrumTextures.Parameters["NumEMForces"].SetValue(NumEMForces);
            EffectManager.RostrumTextures.Parameters["EMPositions"].SetValue(EMPositions);
            EffectManager.RostrumTextures.Parameters["EMCharges"].SetValue(EMCharges);
            EffectManager.RostrumTextures.Parameters["HalfGridSize"].SetValue(HalfGridSize);

            EffectManager.RostrumTextures.Parameters["ForceMultiplier"].SetValue(
                EMForceMultiplier * (float)Math.Pow(smooth, 0.35f));
            EffectManager.RostrumTextures.Parameters["PositionOffset"].SetValue(PositionOffset);
            EffectManager.RostrumTextures.Parameters["DistanceOffset"].SetValue(DistanceOffset);
            EffectManager.RostrumTextures.CurrentTechnique.Passes[0].Apply();

            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0,
                ScreenSpacePlane.VertexCount, 0, ScreenSpacePlane.TriCount);
            #endregion

            #region Calculate Spring Forces
            // Works from YPositionsPrevious, which already holds any wrap shift made this frame.
            EffectManager.RostrumTextures.CurrentTechnique = EffectManager.RostrumTextures.Techniques["Spring"];

            ClientManager.Device.SetRenderTarget(YSpringAccelerations);

            PostProcessManager.SetDeviceForPostProcessing();

            EffectManager.RostrumTextures.Parameters["PixelOffset"].SetValue(PixelOffset);
            // Stiffness is adjusted by smooth^0.25 through MathUtil before it reaches the shader.
            EffectManager.RostrumTextures.Parameters["ForceMultiplier"].SetValue(
                MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(SpringConstant, (float)Math.Pow(smooth, 0.25)));
            EffectManager.RostrumTextures.Parameters["PrimaryMap"].SetValue(YPositionsPrevious);
            EffectManager.RostrumTextures.CurrentTechnique.Passes[0].Apply();

            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
            #endregion

            #region Apply Forces
            // Combines previous velocities with both acceleration maps, using friction adjusted
            // for the time multiplier, to produce this frame's velocities.
            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            
            EffectManager.RostrumTextures.CurrentTechnique = EffectManager.RostrumTextures.Techniques["Acceleration"];

            ClientManager.Device.SetRenderTarget(YVelocities);

            PostProcessManager.SetDeviceForPostProcessing();
            
            EffectManager.RostrumTextures.Parameters["PixelOffset"].SetValue(PixelOffset);
            EffectManager.RostrumTextures.Parameters["ForceMultiplier"].SetValue(
                MathUtil.FrictionSubjectToTimeSmooth(Friction, smooth));
            EffectManager.RostrumTextures.Parameters["TimeSmoothMultiplier"].SetValue(smooth);
            EffectManager.RostrumTextures.Parameters["PrimaryMap"].SetValue(YVelocitiesPrevious);
            EffectManager.RostrumTextures.Parameters["SecondaryMap"].SetValue(YElectroMagneticAccelerations);
            EffectManager.RostrumTextures.Parameters["TertiaryMap"].SetValue(YSpringAccelerations);
            EffectManager.RostrumTextures.CurrentTechnique.Passes[0].Apply();

            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
            #endregion
            #endregion

            #region Calculate Velocities
            // Writes new heights into YPositions from the previous heights and the velocities just
            // written.
            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            EffectManager.RostrumTextures.CurrentTechnique = EffectManager.RostrumTextures.Techniques["Velocity"];

            ClientManager.Device.SetRenderTarget(YPositions);

            PostProcessManager.SetDeviceForPostProcessing();

            EffectManager.RostrumTextures.Parameters["PixelOffset"].SetValue(PixelOffset);
            EffectManager.RostrumTextures.Parameters["TimeSmoothMultiplier"].SetValue(smooth);
            EffectManager.RostrumTextures.Parameters["PrimaryMap"].SetValue(YPositionsPrevious);
            EffectManager.RostrumTextures.Parameters["SecondaryMap"].SetValue(YVelocities);
            EffectManager.RostrumTextures.CurrentTechnique.Passes[0].Apply();

            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
            #endregion


            #region Copy Current Maps To Previous
            // With TexelOffset zero, the Wrap technique acts as a straight copy. Without this step
            // the next frame's spring and integration passes would read stale data.
            PostProcessManager.SetDeviceForPostProcessing();
            EffectManager.RostrumTextures.CurrentTechnique = EffectManager.RostrumTextures.Techniques["Wrap"];
            
            ClientManager.Device.SetRenderTarget(YPositionsPrevious);

            EffectManager.RostrumTextures.Parameters["PixelOffset"].SetValue(PixelOffset);
            EffectManager.RostrumTextures.Parameters["TexelOffset"].SetValue(Vector2.Zero);
            EffectManager.RostrumTextures.Parameters["PrimaryMap"].SetValue(YPositions);
            EffectManager.RostrumTextures.CurrentTechnique.Passes[0].Apply();
            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

            ClientManager.Device.SetRenderTarget(YVelocitiesPrevious);

            EffectManager.RostrumTextures.Parameters["PixelOffset"].SetValue(PixelOffset);
            EffectManager.RostrumTextures.Parameters["TexelOffset"].SetValue(Vector2.Zero);
            EffectManager.RostrumTextures.Parameters["PrimaryMap"].SetValue(YVelocities);
            EffectManager.RostrumTextures.CurrentTechnique.Passes[0].Apply();
            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

            // Restores the main target so later drawing does not land in a simulation map.
            ClientManager.Device.SetRenderTarget(PostProcessManager.BackBufferTarget);
            #endregion
        }


        /// <summary>
        /// Uses whatever technique is current on RostrumGrid, set to "Height" in Initialize. The
        /// result depends on YPositions having been written by Update.
        /// </summary>
        public static void Draw()
        {
            #region Draw Geometry
            // Draw Faux Line Strip Array
            // x--x--x--x
            // |  |  |  |
            // x--x--x--x
            // |  |  |  |
            // x--x--x--x
            // |  |  |  |
            // x--x--x--x

            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            // Tests against existing depth without writing it.
            ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;

            ClientManager.Device.SetVertexBuffer(VertexBuffer);
            ClientManager.Device.Indices = Indices;

            EffectManager.RostrumGrid.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);

            EffectManager.RostrumGrid.Parameters["PermutationMap"].SetValue(TextureManager.SimplexPermutationMap);
            EffectManager.RostrumGrid.Parameters["PermutationMapTexelSize"].SetValue(
                TextureManager.PermutationMapTexelSize);
            EffectManager.RostrumGrid.Parameters["PermutationMapHalfTexelSize"].SetValue(
                TextureManager.PermutationMapHalfTexelSize);
            // Game time in seconds times 80 drives the shader alongside the simplex permutation
            // map.
            EffectManager.RostrumGrid.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds * 80.0f);
            EffectManager.RostrumGrid.Parameters["LowColor"].SetValue(LowColor);
            EffectManager.RostrumGrid.Parameters["MidColor"].SetValue(MidColor);
            EffectManager.RostrumGrid.Parameters["HighColor"].SetValue(HighColor);
            EffectManager.RostrumGrid.Parameters["YMaxReciprocal"].SetValue(YMaxReciprocal);

            // The lattice is drawn three times, with screen-space offsets of zero, plus
            // FullResPixelOffset and minus FullResPixelOffset; each draw needs the pass re-applied
            // after the parameter changes.
            EffectManager.RostrumGrid.Parameters["ScreenSpacePositionOffset"].SetValue(Vector2.Zero);
            EffectManager.RostrumGrid.Parameters["PositionOffset"].SetValue(PositionOffset);
            EffectManager.RostrumGrid.Parameters["HeightMap"].SetValue(YPositions);
            EffectManager.RostrumGrid.Parameters["GridSizeReciprocal"].SetValue(GridSizeReciprocal);
            EffectManager.RostrumGrid.Parameters["HalfGridSize"].SetValue(HalfGridSize);

            EffectManager.RostrumGrid.CurrentTechnique.Passes[0].Apply();
            // Draws NumLines segments from the full vertex range.
            ClientManager.Device.DrawIndexedPrimitives(
                PrimitiveType.LineList, 0, 0, Vertices.Length, 0, NumLines);

            EffectManager.RostrumGrid.Parameters["ScreenSpacePositionOffset"].SetValue(
                PostProcessManager.FullResPixelOffset);
            EffectManager.RostrumGrid.CurrentTechnique.Passes[0].Apply();
            ClientManager.Device.DrawIndexedPrimitives(
                PrimitiveType.LineList, 0, 0, Vertices.Length, 0, NumLines);

            EffectManager.RostrumGrid.Parameters["ScreenSpacePositionOffset"].SetValue(
                -PostProcessManager.FullResPixelOffset);
            EffectManager.RostrumGrid.CurrentTechnique.Passes[0].Apply();
            ClientManager.Device.DrawIndexedPrimitives(
                PrimitiveType.LineList, 0, 0, Vertices.Length, 0, NumLines);
            #endregion
        }
        #endregion


        #region Unload
        /// <summary>
        /// Drops references to the maps and arrays and disposes the vertex buffer, index buffer and
        /// plane. Initialize must run again before Update, Draw or a second Unload.
        /// </summary>
        public static void Unload()
        {
            YPositions                  = null;
            YPositionsPrevious          = null;
            YVelocities                 = null;
            YVelocitiesPrevious         = null;
            YSpringAccelerations        = null;
            YElectroMagneticAccelerations = null;

            Vertices = null;
            VertexBuffer.Dispose();
            VertexBuffer = null;
            Indices.Dispose();
            Indices = null;

            EMCharges = null;
            EMPositions = null;

            ScreenSpacePlane.Dispose();
            ScreenSpacePlane = null;
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// Black has a zero red channel, so every height, velocity and acceleration returns to zero
        /// and the grid goes back to rest.
        /// </summary>
        public static void ClearMaps()
        {
            PostProcessManager.ClearRenderTarget(YPositions, Color.Black);
            PostProcessManager.ClearRenderTarget(YPositionsPrevious, Color.Black);
            PostProcessManager.ClearRenderTarget(YVelocities, Color.Black);
            PostProcessManager.ClearRenderTarget(YVelocitiesPrevious, Color.Black);
            PostProcessManager.ClearRenderTarget(YSpringAccelerations, Color.Black);
            PostProcessManager.ClearRenderTarget(YElectroMagneticAccelerations, Color.Black);
        }
        #endregion
    }
}
