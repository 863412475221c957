/*
 * Draws a 2D field of twinkling stars with hardware instancing, where one quad in MeshBuffer is
 * drawn once per star and each star's data comes from StarBuffer as per-instance vertex data.
 * Initialize must run first: it stores the device, loads the effect and builds the quad and its
 * index buffer. CreateStars then builds the star instances and the buffer bindings that Draw uses.
 * Refresh rebuilds the quad, for example after the aspect ratio changes, and Unload releases the
 * star buffer, after which CreateStars has to run again before drawing.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay;
using CydeTia.Util;
#endregion

namespace CydeTia.Graphics.TwoDimensional.StarField {
    public static class StarFieldBatch {
        /// <summary>
        /// Passed to the shader every frame; nothing in this class changes it from 1.
        /// </summary>
        private static float ScaleTransform = 1;
        private static float StarScale;
        private static float TwinkleSpeed;
        /// <summary>
        /// Exponent applied to a uniform random value in CreateStars; 3 skews most stars toward the
        /// smallest size.
        /// </summary>
        private static float StarScalePower = 3; // just for randomness

        private static GraphicsDevice Device;
        private static Effect Effect;
        private static int[] IndexData;
        private static IndexBuffer IndexBuffer;
        private static VertexScreenSprite[] MeshData;
        private static VertexBuffer MeshBuffer;
        public static VertexSpriteStar[] StarVertices;
        private static VertexBuffer StarBuffer;
        private static VertexBufferBinding[] VertexBufferBindings;

        public static void Initialize(Game game, float starScale, float twinkleSpeed) {
            Device = game.GraphicsDevice;
            Effect = game.Content.Load<Effect>("Shaders\\StarField");
            Effect.CurrentTechnique = Effect.Techniques["Windows"];
            StarScale = starScale;
            TwinkleSpeed = twinkleSpeed;

            InitializeMeshBuffer();
            InitializeIndexBufferWindows();
        }
        private static void InitializeMeshBuffer() {
            Vector2 gameAspect = new Vector2(ClientManager.AspectRatio, 1f);
            MeshData = new VertexScreenSprite[4];
            // Dividing the half width by the aspect ratio keeps the quad square on screen:
            // starScale 0.01 with aspect 1.6 gives dx 0.00625 and dy 0.01. The texture offsets of
            // ±0.5 are measured from a centre, matching the shift of each TexCoordLocation to the
            // middle of its sprite in CreateStars.
            float dx =  StarScale / gameAspect.X; float dy =  StarScale / gameAspect.Y; float tx = 0.5f;
            MeshData[0] = new VertexScreenSprite(-dx,  dy, -tx, -tx);
            MeshData[1] = new VertexScreenSprite( dx,  dy,  tx, -tx);
            MeshData[2] = new VertexScreenSprite(-dx, -dy, -tx,  tx);
            MeshData[3] = new VertexScreenSprite( dx, -dy,  tx,  tx);
            MeshBuffer = new VertexBuffer(Device, VertexScreenSprite.VertexDeclaration, MeshData.Length, BufferUsage.WriteOnly);
            MeshBuffer.SetData(MeshData);
        }
        private static void InitializeIndexBufferWindows() {
            // non instanced...
            IndexData = new int[6];
            // Two triangles, 0-1-2 and 2-1-3, cover the quad; Draw relies on these six indices and
            // a primitive count of 2.
            IndexData[0] = 0; IndexData[1] = 1; IndexData[2] = 2;
            IndexData[3] = 2; IndexData[4] = 1; IndexData[5] = 3;
            IndexBuffer = new IndexBuffer(Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(IndexData);
        }
        private static void InitializeIndexBufferXbox(int numStars) {
            // instanced...
            IndexData = DrawUtil.ReplicateIndicesForVfetchInstancing(new int[6] { 0, 1, 2, 2, 1, 3 }, MeshData.Length, numStars);
            IndexBuffer = new IndexBuffer(Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(IndexData);
        }
        // Create

        public static void CreateStars(int numStars, Vector4 starRatiosWBRY, float xRange = 1, float yRange = 1) {
            StarVertices = new VertexSpriteStar[numStars];
            if (numStars <= 0) return;
            
            float sum = starRatiosWBRY.X + starRatiosWBRY.Y + starRatiosWBRY.Z + starRatiosWBRY.W;
            // Normalising means the ratios need not add up to one: (2, 1, 1, 0) becomes (0.5,
            // 0.25, 0.25, 0), so 100 stars give 50 white, 25 blue and 25 red.
            starRatiosWBRY = starRatiosWBRY / sum;
            int numWhite = (int)(starRatiosWBRY.X * StarVertices.Length + 0.5f);
            int numBlue = (int)(starRatiosWBRY.Y * StarVertices.Length + 0.5f);
            int numRed = (int)(starRatiosWBRY.Z * StarVertices.Length + 0.5f);

            // Each colour fills the next run of the array, and Math.Min keeps rounded-up counts
            // from overrunning the end; stars left after the X, Y and Z shares take the pale
            // yellow colour.
            for (int i = 0; i < Math.Min(numWhite, StarVertices.Length); i++)
                StarVertices[i].Color = Color.White;
            for (int i = numWhite; i < Math.Min(numWhite + numBlue, StarVertices.Length); i++)
                StarVertices[i].Color = new Color(60, 222, 250);
            for (int i = numWhite + numBlue; i < Math.Min(numWhite + numBlue + numRed, StarVertices.Length); i++)
                StarVertices[i].Color = new Color(253, 138, 124);
            for (int i = numWhite + numBlue + numRed; i < StarVertices.Length; i++)
                StarVertices[i].Color = new Color(255, 255, 180);

            for (int i = 0; i < StarVertices.Length; i++) {
                // Positions are uniform in [-xRange, xRange) and [-yRange, yRange).
                StarVertices[i].Position.X = (float)(SatelliteManager.Rand.NextDouble() * xRange * 2.0f) - xRange;
                StarVertices[i].Position.Y = (float)(SatelliteManager.Rand.NextDouble() * yRange * 2.0f) - yRange;
                // ScaleModifier ranges from 0.375 up to just under 1.225, and cubing the random
                // value makes small values common.
                StarVertices[i].ScaleModifier = (float)(Math.Pow(SatelliteManager.Rand.NextDouble(), StarScalePower) * 0.85 + 0.375);
                // The twinkle factor lies between 1 and one minus three quarters of the scale, so
                // larger stars can twinkle far slower, down to about 0.08.
                StarVertices[i].TwinkleSpeedModifier = 1.0f - (float)(SatelliteManager.Rand.NextDouble()*StarVertices[i].ScaleModifier*0.75f);
                // Alpha is scale times 200 plus up to 55 at random; the largest stars exceed 255
                // and are clamped.
                StarVertices[i].Color.A = (byte)MathHelper.Clamp(StarVertices[i].ScaleModifier * 200.0f + (float)SatelliteManager.Rand.NextDouble() * 55, 0, 255);

                AnimationData2D animData;
                // Because of the cube, ScaleModifier stays below 0.8 when the random value is
                // under about 0.79, so roughly 79% of stars get the small sprite, about 6% medium
                // and 15% big.
                if (StarVertices[i].ScaleModifier < 0.8f) animData = SpriteSheetManager.ParticleSheet.Animations["starSmall"];
                else if (StarVertices[i].ScaleModifier < 0.9f) animData = SpriteSheetManager.ParticleSheet.Animations["starMedium"];
                else animData = SpriteSheetManager.ParticleSheet.Animations["starBig"];
                StarVertices[i].TexCoordSize = animData.Size;
                // One random frame of the chosen animation is used for this star.
                StarVertices[i].TexCoordLocation = animData.Locations[SatelliteManager.Rand.Next(animData.Locations.Length)];
                StarVertices[i].TexCoordLocation.X = StarVertices[i].TexCoordLocation.X + StarVertices[i].TexCoordSize.X * 0.5f; // shift to middle
                StarVertices[i].TexCoordLocation.Y = StarVertices[i].TexCoordLocation.Y + StarVertices[i].TexCoordSize.Y * 0.5f; // shift to middle
            }


            StarBuffer = new VertexBuffer(Device, VertexSpriteStar.VertexDeclaration, StarVertices.Length, BufferUsage.WriteOnly);
            StarBuffer.SetData(StarVertices);
            // Slot 0 is the shared quad; slot 1 advances one star per drawn instance.
            VertexBufferBindings = new VertexBufferBinding[] { new VertexBufferBinding(MeshBuffer), new VertexBufferBinding(StarBuffer, 0, 1) };
        }
        public static void Refresh() {
            // The bindings refer to the buffer objects themselves, so after the quad is rebuilt
            // they are recreated to point at the new MeshBuffer; with no star buffer there is
            // nothing to bind yet.
            InitializeMeshBuffer();
            if (StarBuffer != null)
                VertexBufferBindings = new VertexBufferBinding[] { new VertexBufferBinding(MeshBuffer), new VertexBufferBinding(StarBuffer, 0, 1) };
        }
        // Drawing
        public static void Draw(float alpha = 1) {
            // Requires StarVertices, so CreateStars must have run first.
            if (StarVertices.Length == 0) return;

            Device.Indices = IndexBuffer;
            Device.SetVertexBuffers(VertexBufferBindings);
            // Additive blending brightens what lies behind, and DepthRead tests depth without
            // writing it, so stars never hide geometry drawn later.
            Device.BlendState = BlendState.Additive;
            Device.DepthStencilState = DepthStencilState.DepthRead;
            Device.RasterizerState = RasterizerState.CullCounterClockwise;
            Effect.Parameters["StarMap"].SetValue(SpriteSheetManager.ParticleSheet.Texture);
            // Twinkle phase follows total game time scaled by TwinkleSpeed.
            Effect.Parameters["Time"].SetValue(TwinkleSpeed * ClientManager.TotalElapsedGameTimeSeconds);
            Effect.Parameters["ScaleTransform"].SetValue(ScaleTransform);
            Effect.Parameters["Alpha"].SetValue(alpha);

            Effect.CurrentTechnique.Passes[0].Apply();
            Device.DrawInstancedPrimitives(PrimitiveType.TriangleList, //type 
                0, //baseVertex: ignored for instanced drawing
                0, //minVertexIndex: ignored for instanced drawing
                MeshData.Length, //numVertices
                0, //startIndex: offset relative to start of index buffer
                2, //primitiveCount: two triangles per quad
                StarVertices.Length); //instanceCount
        }
        /// <summary>
        /// The mesh and index buffers are kept, so only CreateStars is needed again before Draw;
        /// StarVertices is left null until then.
        /// </summary>
        public static void Unload() {
            StarVertices = null;
            StarBuffer.Dispose();
            StarBuffer = null;
            VertexBufferBindings = null;
        }
    }
}
