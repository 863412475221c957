/*
 * Draws a field of sprite particles with hardware instancing: one shared four-vertex quad mesh is
 * combined with a per-instance buffer. Each instance holds a particle's position, scale, wrap
 * extents, sprite-sheet region, tint and spin. Initialize must run first to capture the device,
 * load the effect and pick the sprite sheet. CreateSpaceSpecks or CreateDarkEnergy then fills the
 * shared buffers, and whichever ran last is what both draw methods render. Draw fades with camera
 * speed, while DrawDarkEnergy takes a caller-supplied value. Unload disposes the buffers, so a
 * Create method must run again before the next draw.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using CydeTia.Gameplay;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.Vertices;
#endregion

// http://www.gamedev.net/page/resources/_/technical/graphics-programming-and-theory/rendering-2d-sprites-as-t-rexmdashusing-vertex-shaders-r2661

namespace CydeTia.Graphics.ThreeDimensional.SpaceSpeck3D
{
    public static class SpaceSpeck3DManager
    {
        #region Fields (6)

        /// <summary>
        /// Fraction of the gap between the current and target VelocityRatio that is closed on each
        /// Draw call.
        /// </summary>
        private const float EaseSpeed = 0.0275f;
        private static GraphicsDevice Device;
        private static Effect Effect;
        /// <summary>
        /// Eased camera-speed value sent to the shader by Draw; it persists between calls so that
        /// it changes smoothly.
        /// </summary>
        private static float VelocityRatio = 0f;
        private static IndexBuffer IndexBuffer;
        private static VertexBuffer MeshBuffer;
        /// <summary>
        /// Per-instance data with one VertexSpaceSpeck3D per particle; its length equals
        /// NumInstances.
        /// </summary>
        private static VertexBuffer InstanceBuffer;
        private static int NumInstances;
        /// <summary>
        /// Mesh stream first, instance stream second; each Create method rebuilds it so it points
        /// at the newest buffers.
        /// </summary>
        private static VertexBufferBinding[] VertexBufferBindings;
        private static SpriteSheet SpriteSheet;

        /// <summary>
        /// Sent to the shader on every draw; Unload resets it to zero.
        /// </summary>
        public static Vector2 PositionOffset = Vector2.Zero;
        #endregion Fields

        //--------------------------------------------------
        // Setup
        //--------------------------------------------------

        #region Initialize (1)

        public static void Initialize(Game game)
        {
            Device = game.GraphicsDevice;
            Effect = game.Content.Load<Effect>("Shaders\\SpaceSpeck3D");
            // Selects the "Windows" technique; both draw methods apply its first pass.
            Effect.CurrentTechnique = Effect.Techniques["Windows"];

            // Create index buffer
            IndexBuffer = new IndexBuffer(Device, IndexElementSize.ThirtyTwoBits, DrawUtil.QuadIndexInt.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(DrawUtil.QuadIndexInt);

            // Holds the four quad corners that every instance reuses.
            MeshBuffer = new VertexBuffer(Device, VertexSpriteOffset.VertexDeclaration, DrawUtil.SpriteOffsetQuad.Length, BufferUsage.WriteOnly);
            MeshBuffer.SetData(DrawUtil.SpriteOffsetQuad);

            // Both Create methods look up animations in this sheet, so Initialize must run before
            // either of them.
            SpriteSheet = SpriteSheetManager.ParticleSheet;
        }

        #endregion Initialize
        #region CreateSpaceSpecks (1)

        /// <summary>
        /// Rebuilds all three buffers for numSpecks regular specks, replacing whatever an earlier
        /// Create call made.
        /// </summary>
        public static void CreateSpaceSpecks(int numSpecks)
        {
            // Create index buffer
            IndexBuffer = new IndexBuffer(Device, IndexElementSize.ThirtyTwoBits, DrawUtil.QuadIndexInt.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(DrawUtil.QuadIndexInt);

            MeshBuffer = new VertexBuffer(Device, VertexSpriteOffset.VertexDeclaration, DrawUtil.SpriteOffsetQuad.Length, BufferUsage.WriteOnly);
            MeshBuffer.SetData(DrawUtil.SpriteOffsetQuad);

            NumInstances = numSpecks;

            var vertices = new VertexSpaceSpeck3D[NumInstances];

            const float maxYOffset = 300f;
            const float maxYDist = 1800f;
            const double fieldOfView = 0.8377580767535875;

            // Converts the X wrap extent to the Z extent; at a 16:9 aspect ratio, WrapDistance.Y
            // is 0.5625 × WrapDistance.X.
            float wrapXToWrapYMult = 1f / Device.Viewport.AspectRatio;
            var TanFieldOfView = (float)Math.Tan(fieldOfView);
            for (int i = 0; i < NumInstances; i++)
            {
                // Height ranges from 300 down to just above -900.
                vertices[i].Position.Y = (float)((SatelliteManager.Rand.NextDouble() * -1200.0)) + maxYOffset;
                // Scale falls in [1.1, 2.9).
                vertices[i].Scale = (float)((SatelliteManager.Rand.NextDouble() * 1.8) + 1.1);
                // Lower specks get a wider wrap: Y 300 gives 1500 × tan(fieldOfView), and Y -900
                // gives 2700 × tan(fieldOfView).
                vertices[i].WrapDistance.X = (maxYDist - vertices[i].Position.Y) * TanFieldOfView;
                vertices[i].WrapDistance.Y = vertices[i].WrapDistance.X * wrapXToWrapYMult;
                // Uniform in [-WrapDistance.X, WrapDistance.X); the next line does the same on Z
                // with WrapDistance.Y.
                vertices[i].Position.X = (float)(((SatelliteManager.Rand.NextDouble() * 2.0) * vertices[i].WrapDistance.X)) - vertices[i].WrapDistance.X;
                vertices[i].Position.Z = (float)(((SatelliteManager.Rand.NextDouble() * 2.0) * vertices[i].WrapDistance.Y)) - vertices[i].WrapDistance.Y;
                AnimationData2D animData;
                // About 98% of specks use the "smoke" animation and the rest use "inky"; each
                // takes one random frame location from it.
                if (SatelliteManager.Rand.NextDouble() > 0.02)
                {
                    animData = SpriteSheet.Animations["smoke"];
                }
                else
                {
                    animData = SpriteSheet.Animations["inky"];
                }
                vertices[i].TexCoordSize = animData.Size;
                vertices[i].TexCoordLoc = animData.Locations[SatelliteManager.Rand.Next(animData.Locations.Length)];
                vertices[i].Tint = DrawUtil.RandomColorRGB(210, 252);
                // Alpha runs from 55 up to 254, because the byte cast truncates.
                vertices[i].Tint.A = (byte)((SatelliteManager.Rand.NextDouble() * 200.0) + 55.0);
                vertices[i].InitialRotation = (float)SatelliteManager.Rand.NextDouble() * MathHelper.TwoPi;
                // Spin rate falls in [-4, 4), so specks can turn either way.
                vertices[i].AngularFrequency = (float)SatelliteManager.Rand.NextDouble() * 8 - 4;
            }
            InstanceBuffer = new VertexBuffer(Device, VertexSpaceSpeck3D.VertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
            InstanceBuffer.SetData(vertices);

            // Instance frequency 1 advances the instance stream once per drawn quad, while the
            // mesh stream advances per vertex.
            VertexBufferBindings = new[] { new VertexBufferBinding(MeshBuffer), new VertexBufferBinding(InstanceBuffer, 0, 1) };
        }

        #endregion CreateSpaceSpecks
        #region CreateDarkEnergy (1)

        /// <summary>
        /// Same layout as CreateSpaceSpecks but with larger, faster-spinning dark-energy sprites;
        /// calling it replaces any speck buffers.
        /// </summary>
        public static void CreateDarkEnergy(int numParticles)
        {
            // Create index buffer
            IndexBuffer = new IndexBuffer(Device, IndexElementSize.ThirtyTwoBits, DrawUtil.QuadIndexInt.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(DrawUtil.QuadIndexInt);

            MeshBuffer = new VertexBuffer(Device, VertexSpriteOffset.VertexDeclaration, DrawUtil.SpriteOffsetQuad.Length, BufferUsage.WriteOnly);
            MeshBuffer.SetData(DrawUtil.SpriteOffsetQuad);

            NumInstances = numParticles;
            
            var vertices = new VertexSpaceSpeck3D[NumInstances];

            const float maxYOffset = 300f;
            const float maxYDist = 1800f;
            const double fieldOfView = 0.8377580767535875;

            float wrapXToWrapYMult = 1f / Device.Viewport.AspectRatio;
            var TanFieldOfView = (float)Math.Tan(fieldOfView);
            for (int i = 0; i < NumInstances; i++)
            {
                vertices[i].Position.Y = (float)((SatelliteManager.Rand.NextDouble() * -1200.0)) + maxYOffset;
                // Raising the random value to the fourth power skews sizes toward small. The range
                // is [4.4, 12), and a draw of 0.5 gives (0.0625×1.9 + 1.1) × 4 = 4.875.
                vertices[i].Scale = ((float)Math.Pow(SatelliteManager.Rand.NextDouble(), 4) * 1.9f + 1.1f) * 4f;
                vertices[i].WrapDistance.X = (maxYDist - vertices[i].Position.Y) * TanFieldOfView;
                vertices[i].WrapDistance.Y = vertices[i].WrapDistance.X * wrapXToWrapYMult;
                vertices[i].Position.X = (float)(((SatelliteManager.Rand.NextDouble() * 2.0) * vertices[i].WrapDistance.X)) - vertices[i].WrapDistance.X;
                vertices[i].Position.Z = (float)(((SatelliteManager.Rand.NextDouble() * 2.0) * vertices[i].WrapDistance.Y)) - vertices[i].WrapDistance.Y;
                AnimationData2D animData;
                // About 95% use "darkEnergyTriCenter" and the rest use "darkEnergyTri".
                if (SatelliteManager.Rand.NextDouble() > 0.05)
                {
                    animData = SpriteSheet.Animations["darkEnergyTriCenter"];
                }
                else
                {
                    animData = SpriteSheet.Animations["darkEnergyTri"];
                }
                vertices[i].TexCoordSize = animData.Size;
                vertices[i].TexCoordLoc = animData.Locations[SatelliteManager.Rand.Next(animData.Locations.Length)];
                // Tint is a random blend between the two RostrumManager limits; alpha then ranges
                // from 30 to 254.
                vertices[i].Tint = Color.Lerp(RostrumManager.DarkEnergyTintMin, RostrumManager.DarkEnergyTintMax, (float)SatelliteManager.Rand.NextDouble());
                vertices[i].Tint.A = (byte)((SatelliteManager.Rand.NextDouble() * 225.0) + 30.0);
                vertices[i].InitialRotation = (float)SatelliteManager.Rand.NextDouble() * MathHelper.TwoPi;
                // Always positive, in [2, 22).
                vertices[i].AngularFrequency = (float)((SatelliteManager.Rand.NextDouble() * 20.0)) + 2f;
            }
            InstanceBuffer = new VertexBuffer(Device, VertexSpaceSpeck3D.VertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
            InstanceBuffer.SetData(vertices);

            VertexBufferBindings = new[] { new VertexBufferBinding(MeshBuffer), new VertexBufferBinding(InstanceBuffer, 0, 1) };
        }
        #endregion CreateDarkEnergy
        #region Draw (2)
        
        /// <summary>
        /// Renders the current instance set, scaled by how fast the active camera moves.
        /// </summary>
        public static void Draw()
        {
            var camera = CameraManager.ActiveCamera;
            // The target grows with the square root of the camera velocity terms scaled by 0.04,
            // then by ClientManager.TimeSmoothMultiplier.
            float targetRatio = (float)Math.Sqrt((camera.Velocity.X * camera.Velocity.X + Math.Abs(camera.Velocity.Y) + camera.Velocity.Z * camera.Velocity.Z) * 0.04) * ClientManager.TimeSmoothMultiplier;
            // Eases toward the target; starting from 0 with a target of 0.5, the first call gives
            // 0.01375. The update happens before the early return, so the value keeps converging
            // while nothing is drawn.
            VelocityRatio += (targetRatio - VelocityRatio) * EaseSpeed;

            // Below 0.01 nothing is drawn at all.
            if (VelocityRatio < 0.01f)
                return;

            const float MaxVelocity = 0.8f;

            // Caps the value sent to the shader at 0.8.
            if (VelocityRatio > MaxVelocity)
                VelocityRatio = MaxVelocity;

            Device.Indices = IndexBuffer;
            Device.SetVertexBuffers(VertexBufferBindings);

            // Additive blending with depth reads but no depth writes lets overlapping sprites
            // brighten each other while they are still hidden behind nearer geometry.
            Device.BlendState = BlendState.Additive;
            Device.DepthStencilState = DepthStencilState.DepthRead;
            Device.RasterizerState = RasterizerState.CullCounterClockwise;

            // Every parameter is set on each call, so nothing depends on effect state left over
            // from the other draw method.
            Effect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            Effect.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
            Effect.Parameters["TextureDimensions"].SetValue(SpriteSheet.TextureDimensions);
            Effect.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds);
            Effect.Parameters["VelocityRatio"].SetValue(VelocityRatio);
            Effect.Parameters["ColorMap"].SetValue(SpriteSheet.Texture);
            Effect.Parameters["PositionOffset"].SetValue(PositionOffset);

            Effect.CurrentTechnique.Passes[0].Apply();
            // For each instance: 4 mesh vertices, indices starting at 0, and 2 triangles, repeated
            // NumInstances times.
            Device.DrawInstancedPrimitives(PrimitiveType.TriangleList, 0,0, 4,0, 2, NumInstances);
        }

        /// <summary>
        /// Same draw without easing or cut-off: alpha goes straight into the VelocityRatio shader
        /// parameter, and the VelocityRatio field is left unchanged.
        /// </summary>
        public static void DrawDarkEnergy(float alpha)
        {
            Device.Indices = IndexBuffer;
            Device.SetVertexBuffers(VertexBufferBindings);

            Device.BlendState = BlendState.Additive;
            Device.DepthStencilState = DepthStencilState.DepthRead;
            Device.RasterizerState = RasterizerState.CullCounterClockwise;

            Effect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            Effect.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
            Effect.Parameters["TextureDimensions"].SetValue(SpriteSheet.TextureDimensions);
            Effect.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds);
            Effect.Parameters["VelocityRatio"].SetValue(alpha);
            Effect.Parameters["ColorMap"].SetValue(SpriteSheet.Texture);
            Effect.Parameters["PositionOffset"].SetValue(PositionOffset);

            Effect.CurrentTechnique.Passes[0].Apply();
            Device.DrawInstancedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2, NumInstances);
        }

        #endregion Draw

        //--------------------------------------------------
        // Unloading
        //--------------------------------------------------

        #region Unload (1)

        public static void Unload()
        {
            // Clears the offset so the next set of particles starts unshifted.
            PositionOffset = Vector2.Zero;
            // Each buffer is dereferenced here, so a Create method must have run before Unload is
            // called.
            InstanceBuffer.Dispose();
            InstanceBuffer = null;

            MeshBuffer.Dispose();
            MeshBuffer = null;

            IndexBuffer.Dispose();
            IndexBuffer = null;
        }

        #endregion Unload
    }
}
