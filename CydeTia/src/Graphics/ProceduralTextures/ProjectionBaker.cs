/*
 * Stamps randomly placed, sized, rotated and weighted decals from the planet decal sprite sheet
 * onto a heightmap. It renders the given sphere model with the MultipleProjectionBake effect's
 * "HeightMap" technique into render targets the size of the heightmap. Projections go to the
 * shader in fixed-size batches, one draw call per batch. Each pass reads the previous pass's
 * output and writes the other target, and the last target written is returned.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.PostProcessing;

namespace CydeTia.Graphics.ProceduralTextures
{
    /// <summary>
    /// Stateless holder for the bake routine; all random values come from SatelliteManager.Rand, so
    /// results follow that generator's state.
    /// </summary>
    public class ProjectionBaker
    {
        /// <summary>
        /// The caller owns the returned texture: a new render target after at least one batch, or
        /// the input heightmap itself when the projection count rounds to zero or less, in which
        /// case both targets are disposed unused.
        /// </summary>
        public static Texture2D PlanetMultiProjectionBake(
            Texture2D originalHeightmap,
            Primitive3D model,
            string projectionAnimationName,
            int minProjections,
            int maxProjections,
            float numProjectionsLerpPower,
            float minProjectionIntensity,
            float maxProjecitonIntensity,
            float intensityLerpPower,
            float minProjectionSize,
            float maxProjectionSize,
            float sizeLerpPower)
        {
            // Picks the count by raising a [0,1) random value to numProjectionsLerpPower and
            // lerping, then truncating; e.g. min 10, max 50, power 2, random 0.5 gives t 0.25,
            // lerp 20, so 20 projections. A power above 1 favours counts near minProjections.
            int nProjections = (int)MathHelper.Lerp(minProjections, maxProjections, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), numProjectionsLerpPower));

            // The batch size is the element count of the shader's SpotPositions array, so every
            // per-spot array below is sized to match that declaration.
            int batchSize = EffectManager.MultipleProjectionBake.Parameters["SpotPositions"].Elements.Count;


            // Cone half-angle is pi/8 (22.5 degrees), whose tangent is about 0.414; both forms go
            // to the shader.
            float coneAngle = MathHelper.PiOver4 * 0.5f;
            float tanConeAngle = (float)Math.Tan(coneAngle);
            Vector3[] spotPositions;
            Vector3[] spotDirections;
            Vector3[] perpDirections;
            Vector4[] texCoordData;
            Vector4[] intensities;
            float[] rotations;


            //setup device
            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.RasterizerState = RasterizerState.CullNone;

            // Ping-pong source: starts as the input heightmap and afterwards points at whichever
            // target the last pass wrote.
            Texture2D result = originalHeightmap;

            //setup rendertargets
            RenderTarget2D target1 = new RenderTarget2D(
                ClientManager.Device,
                originalHeightmap.Width,
                originalHeightmap.Height,
                false,
                SurfaceFormat.Color,
                DepthFormat.None);

            RenderTarget2D target2 = new RenderTarget2D(
                ClientManager.Device,
                originalHeightmap.Width,
                originalHeightmap.Height,
                false,
                SurfaceFormat.Color,
                DepthFormat.None);

            EffectManager.MultipleProjectionBake.CurrentTechnique = EffectManager.MultipleProjectionBake.Techniques["HeightMap"];

            spotPositions = new Vector3[batchSize];
            spotDirections = new Vector3[batchSize];
            perpDirections = new Vector3[batchSize];
            texCoordData = new Vector4[batchSize];
            intensities = new Vector4[batchSize];
            rotations = new float[batchSize];

            int targetIndex = 0;
            while (nProjections > 0)
            {
                // Example: 20 projections with a batch size of 8 give batches of 8, 8 and 4,
                // written to target1, target2, target1.
                int numInBatch = Math.Min(batchSize, nProjections);

                //generate projection info
                {
                    float theta, phi, cosTheta, sinTheta, cosPhi, sinPhi;
                    int index;

                    for (int i = 0; i < numInBatch; ++i)
                    {
                        theta = (float)SatelliteManager.Rand.NextDouble() * MathHelper.TwoPi;
                        // Theta covers a full turn and phi runs from -pi/2 to pi/2, so the
                        // position below is a unit vector on the sphere; theta 0, phi 0 gives (1,
                        // 0, 0).
                        phi = (float)SatelliteManager.Rand.NextDouble() * MathHelper.Pi - MathHelper.PiOver2;

                        cosTheta = (float)Math.Cos(theta);
                        sinTheta = (float)Math.Sin(theta);
                        cosPhi = (float)Math.Cos(phi);
                        sinPhi = (float)Math.Sin(phi);

                        spotPositions[i] = new Vector3(
                            cosTheta * cosPhi,
                            sinTheta * cosPhi,
                            sinPhi);

                        // Taken before the size scaling so the direction stays unit length and
                        // points from the spot toward the model's origin.
                        spotDirections[i] = -spotPositions[i];

                        perpDirections[i] = MathUtil.GenerateOrthonormalVectorFromDirection(spotDirections[i]);

                        // Scaling moves the spot along the same ray, farther out for larger sizes,
                        // while the direction set above stays unchanged.
                        spotPositions[i] *= MathHelper.Lerp(minProjectionSize, maxProjectionSize, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), sizeLerpPower));

                        float val = MathHelper.Lerp(minProjectionIntensity, maxProjecitonIntensity, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), intensityLerpPower));
                        intensities[i] = new Vector4(val, val, val, val);
                        // Component-wise square of the lerped value, so 0.5 becomes 0.25 in all
                        // four channels.
                        intensities[i] *= intensities[i];

                        rotations[i] = (float)SatelliteManager.Rand.NextDouble() * MathHelper.TwoPi;

                        // Random.Next excludes its upper bound, so index is a valid frame of the
                        // named animation; XY of texCoordData hold that frame's sheet location and
                        // ZW its size.
                        index = SatelliteManager.Rand.Next(0, SpriteSheetManager.PlanetDecalSheet.Animations[projectionAnimationName].Count);
                        texCoordData[i].X = SpriteSheetManager.PlanetDecalSheet.Animations[projectionAnimationName].Locations[index].X;
                        texCoordData[i].Y = SpriteSheetManager.PlanetDecalSheet.Animations[projectionAnimationName].Locations[index].Y;
                        texCoordData[i].Z = SpriteSheetManager.PlanetDecalSheet.Animations[projectionAnimationName].Sizes[index].X;
                        texCoordData[i].W = SpriteSheetManager.PlanetDecalSheet.Animations[projectionAnimationName].Sizes[index].Y;
                    }
                }

                // Slots past numInBatch get zero positions, directions, texture data, intensities
                // and rotations, so entries from a fuller earlier batch are not uploaded again
                // with their old values.
                for (int i = numInBatch; i < batchSize; ++i)
                {
                    spotPositions[i] = Vector3.Zero;
                    spotDirections[i] = Vector3.Zero;
                    texCoordData[i] = Vector4.Zero;
                    intensities[i] = Vector4.Zero;
                    rotations[i] = 0;
                }

                //setup render target
                if (targetIndex == 0)
                    ClientManager.Device.SetRenderTarget(target1);
                else
                    ClientManager.Device.SetRenderTarget(target2);

                // One texel in texture coordinates, e.g. 1/1024 for a 1024-wide heightmap.
                EffectManager.MultipleProjectionBake.Parameters["PixelOffset"].SetValue(new Vector2(1f / originalHeightmap.Width, 1f / originalHeightmap.Height));
                // On the first pass this is the input heightmap; afterwards it is the target
                // written by the previous pass, never the one being drawn to.
                EffectManager.MultipleProjectionBake.Parameters["Texture"].SetValue((Texture2D)result);
                EffectManager.MultipleProjectionBake.Parameters["DecalMap"].SetValue(SpriteSheetManager.PlanetDecalSheet.Texture);
                EffectManager.MultipleProjectionBake.Parameters["ConeAngle"].SetValue(coneAngle);
                EffectManager.MultipleProjectionBake.Parameters["TanConeAngle"].SetValue(tanConeAngle);
                EffectManager.MultipleProjectionBake.Parameters["SpotPositions"].SetValue(spotPositions);
                EffectManager.MultipleProjectionBake.Parameters["SpotDirections"].SetValue(spotDirections);
                EffectManager.MultipleProjectionBake.Parameters["PerpDirections"].SetValue(perpDirections);
                EffectManager.MultipleProjectionBake.Parameters["TexCoordData"].SetValue(texCoordData);
                EffectManager.MultipleProjectionBake.Parameters["Intensities"].SetValue(intensities);
                EffectManager.MultipleProjectionBake.Parameters["Rotations"].SetValue(rotations);

                // Must follow all parameter updates so the values just set are committed to the
                // device before the draw.
                EffectManager.MultipleProjectionBake.CurrentTechnique.Passes[0].Apply();

                ClientManager.Device.SetVertexBuffer(model.VertexBuffer);
                ClientManager.Device.Indices = model.IndexBuffer;

                ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, model.VertexCount, 0, model.TriCount);



                //switch rendertargets
                if (targetIndex == 0)
                    result = target1;
                else
                    result = target2;

                ++targetIndex;
                targetIndex %= 2;

                nProjections -= numInBatch;
            }

            

            // Rebinding the back buffer target also unbinds the last written target, so it can be
            // sampled as a texture by the caller.
            ClientManager.Device.SetRenderTarget(PostProcessManager.BackBufferTarget);

            // Only the target not being returned is disposed; when no batch ran, result is the
            // input heightmap and both are released.
            if (result != target1)
                target1.Dispose();
            if (result != target2)
                target2.Dispose();

            return result;
        }
    }
}
