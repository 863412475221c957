/*
 * Builds random gradient textures on the GPU by filling shader arrays of colour stoppers and
 * rendering a screen-space plane into a new render target. Initialize must load the two effects
 * before either generator is called. Both generators draw their randomness from the shared
 * SatelliteManager.Rand, so changing the number or order of draws changes every value drawn after
 * it. The colour generator paints random circular spots over its gradient using
 * EffectManager.Spot. The alpha generator gives each stopper an alpha value and passes positions
 * in a separate array. Each call restores BackBufferTarget as the render target and hands the new
 * texture to the caller, and nothing here disposes it.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CydeTia.Graphics.ProceduralTextures
{
    public static class ProceduralGradientGenerator
    {
        public static Effect GradientEffect;
        public static Effect AlphaGradientEffect;

        public static void Initialize(Game game)
        {
            GradientEffect = game.Content.Load<Effect>("Shaders\\ProceduralTextures\\Gradient");
            AlphaGradientEffect = game.Content.Load<Effect>("Shaders\\ProceduralTextures\\AlphaGradient");
        }

        /// <summary>
        /// Colour stoppers pack RGB in XYZ and their position along the gradient in W.
        /// </summary>
        public static Texture2D GenerateGradientTexture(int xResolution, int yResolution, int minStoppers, int maxStoppers, int numSpotsMin, int numSpotsMax, float spotRadiusMin, float spotRadiusMax, Color primaryColorMin, Color primaryColorMax, float primaryColorRatio)
        {
            // A minimum size of 1 avoids an empty render target and a division by zero in
            // PixelOffset.
            xResolution = Math.Max(xResolution, 1);
            yResolution = Math.Max(yResolution, 1);

            var complementeryColorMin = DrawUtil.GetComplementeryColor(primaryColorMin);
            var complementeryColorMax = DrawUtil.GetComplementeryColor(primaryColorMax);

            // Random.Next excludes its upper bound, and the count is clamped between 2 and the
            // shader's stopper array length, leaving room for the two edge stoppers.
            var numStoppers = (int) MathHelper.Clamp(SatelliteManager.Rand.Next(minStoppers, maxStoppers), 2, GradientEffect.Parameters["GradientStoppers"].Elements.Count);
            var numSpots = SatelliteManager.Rand.Next(numSpotsMin, numSpotsMax);

            var newTexture = new RenderTarget2D(ClientManager.Device, xResolution, yResolution, false, PostProcessManager.ProcSFormat, DepthFormat.None);

            var stoppers = new List<Vector4>(numStoppers);
            // Each interior stopper takes a primary colour with probability primaryColorRatio and
            // a complementary colour otherwise, at a random position in [0, 1).
            for (var i = 0; i < numStoppers - 2; i++)
            {
                if ((float) SatelliteManager.Rand.NextDouble() <= primaryColorRatio)
                {
                    stoppers.Add(new Vector4(Color.Lerp(primaryColorMin, primaryColorMax, (float) SatelliteManager.Rand.NextDouble()).ToVector3(), (float) SatelliteManager.Rand.NextDouble()));
                }
                else
                {
                    stoppers.Add(new Vector4(Color.Lerp(complementeryColorMin, complementeryColorMax, (float) SatelliteManager.Rand.NextDouble()).ToVector3(), (float) SatelliteManager.Rand.NextDouble()));
                }
            }

            var finalList = new Vector4[numStoppers];

            var edges = Color.Lerp(primaryColorMin, primaryColorMax, (float) SatelliteManager.Rand.NextDouble()).ToVector3();
            // Both ends share one colour and sit just outside [0, 1], so they bracket every
            // interior position.
            finalList[0] = new Vector4(edges, -0.01f);
            finalList[numStoppers - 1] = new Vector4(edges, 1.01f);

            var i2 = 1;
            // This selection sort fills slots from 1 upward in ascending W; 999 starts above any
            // W. Positions 0.7, 0.2, 0.5 come out as 0.2, 0.5, 0.7. With equal W, the earlier
            // stopper goes first.
            while (stoppers.Count > 0)
            {
                var max = 999f;
                var index = 0;

                for (var i3 = 0; i3 < stoppers.Count; i3++)
                {
                    if (stoppers[i3].W < max)
                    {
                        index = i3;
                        max = stoppers[i3].W;
                    }
                }

                finalList[i2] = stoppers[index];
                i2++;
                stoppers.RemoveAt(index);
            }

            GradientEffect.Parameters["PixelOffset"].SetValue(new Vector2(1f / xResolution, 1f / yResolution));
            GradientEffect.Parameters["NumStoppers"].SetValue(numStoppers);
            GradientEffect.Parameters["GradientStoppers"].SetValue(finalList);

            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.RasterizerState = RasterizerState.CullNone;
            // The gradient is drawn into the new texture, which stays the target for the spots
            // below.
            ClientManager.Device.SetRenderTarget(newTexture);
            GradientEffect.CurrentTechnique.Passes[0].Apply();
            PrimitiveManager.PlaneScreenSpace1x300.DrawPrimitive();

            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.RasterizerState = RasterizerState.CullNone;
            // Circle geometry is bound once, and every spot reuses it.
            PrimitiveManager.Circle180.SetDeviceToDrawPrimitive();
            var finalRadius = 0f;
            var finalOffsetPosition = new Vector2();
            for (var i = 0; i < numSpots; i++)
            {
                finalRadius = MathHelper.Lerp(spotRadiusMin, spotRadiusMax, (float) SatelliteManager.Rand.NextDouble());
                // The radius is cubed, which favours small spots: 0.5 becomes 0.125.
                finalRadius *= finalRadius * finalRadius;

                // The centre is kept at least the radius away from -1 and 1 on each axis.
                finalOffsetPosition.X = MathHelper.Lerp(-1f + finalRadius, 1f - finalRadius, (float) SatelliteManager.Rand.NextDouble());
                finalOffsetPosition.Y = MathHelper.Lerp(-1f + finalRadius, 1f - finalRadius, (float) SatelliteManager.Rand.NextDouble());
                Color finalColor;

                if (SatelliteManager.Rand.NextDouble() <= primaryColorRatio)
                {
                    finalColor = Color.Lerp(primaryColorMin, primaryColorMax, (float) SatelliteManager.Rand.NextDouble());
                }
                else
                {
                    finalColor = Color.Lerp(complementeryColorMin, complementeryColorMax, (float) SatelliteManager.Rand.NextDouble());
                }

                EffectManager.Spot.Parameters["Radius"].SetValue(finalRadius);
                EffectManager.Spot.Parameters["Position"].SetValue(finalOffsetPosition);
                EffectManager.Spot.Parameters["Tint"].SetValue(finalColor.ToVector3());

                // The pass is applied again for each spot so that spot's Radius, Position and Tint
                // reach the device. With opaque blending, later spots overwrite earlier ones.
                EffectManager.Spot.CurrentTechnique.Passes[0].Apply();
                ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, PrimitiveManager.Circle180.VertexCount, 0, PrimitiveManager.Circle180.TriCount);
            }

            ClientManager.Device.SetRenderTarget(PostProcessManager.BackBufferTarget);
            return newTexture;
        }

        /// <summary>
        /// Stoppers pack RGB in XYZ and alpha in W. Alpha is lerp(alphaMin, alphaMax) raised to
        /// alphaPower, so 0.5 with power 2 gives 0.25.
        /// </summary>
        public static Texture2D GenerateAlphaGradientTexture(int xResolution, int yResolution, int minStoppers, int maxStoppers, Color primaryColorMin, Color primaryColorMax, float primaryColorRatio, float alphaMin, float alphaMax, float alphaPowerMin, float alphaPowerMax)
        {
            xResolution = Math.Max(xResolution, 1);
            yResolution = Math.Max(yResolution, 1);

            var complementeryColorMin = DrawUtil.GetComplementeryColor(primaryColorMin);
            var complementeryColorMax = DrawUtil.GetComplementeryColor(primaryColorMax);

            var numStoppers = (int) MathHelper.Clamp(SatelliteManager.Rand.Next(minStoppers, maxStoppers), 2, AlphaGradientEffect.Parameters["GradientStoppers"].Elements.Count);
            var alphaPower = MathHelper.Lerp(alphaPowerMin, alphaPowerMax, (float) SatelliteManager.Rand.NextDouble());

            var newTexture = new RenderTarget2D(ClientManager.Device, xResolution, yResolution, false, PostProcessManager.ProcSFormatA, DepthFormat.None);

            var stoppers = new List<Vector4>(numStoppers);
            // Positions go in a list parallel to stoppers, which keeps both lists aligned through
            // the sort.
            var distances = new List<float>(numStoppers);
            for (var i = 0; i < numStoppers - 2; i++)
            {
                if ((float) SatelliteManager.Rand.NextDouble() <= primaryColorRatio)
                {
                    stoppers.Add(new Vector4(Color.Lerp(primaryColorMin, primaryColorMax, (float) SatelliteManager.Rand.NextDouble()).ToVector3(), (float) Math.Pow(MathHelper.Lerp(alphaMin, alphaMax, (float) SatelliteManager.Rand.NextDouble()), alphaPower)));
                    distances.Add((float) SatelliteManager.Rand.NextDouble());
                }
                else
                {
                    stoppers.Add(new Vector4(Color.Lerp(complementeryColorMin, complementeryColorMax, (float) SatelliteManager.Rand.NextDouble()).ToVector3(), (float) Math.Pow(MathHelper.Lerp(alphaMin, alphaMax, (float) SatelliteManager.Rand.NextDouble()), alphaPower)));
                    distances.Add((float) SatelliteManager.Rand.NextDouble());
                }
            }

            var finalList = new Vector4[numStoppers];
            var finalDistances = new float[numStoppers];

            // The two ends share one colour and alpha, at -0.01 and 1.01.
            var edge = new Vector4(Color.Lerp(primaryColorMin, primaryColorMax, (float) SatelliteManager.Rand.NextDouble()).ToVector3(), (float) Math.Pow(MathHelper.Lerp(alphaMin, alphaMax, (float) SatelliteManager.Rand.NextDouble()), alphaPower));
            finalList[0] = edge;
            finalDistances[0] = -0.01f;
            finalList[numStoppers - 1] = edge;
            finalDistances[numStoppers - 1] = 1.01f;

            var i2 = 1;
            // Same ascending sort as the colour generator, keyed on distances; both lists drop the
            // same index so they stay aligned.
            while (stoppers.Count > 0)
            {
                var max = 999f;
                var index = 0;

                for (var i3 = 0; i3 < stoppers.Count; i3++)
                {
                    if (distances[i3] < max)
                    {
                        index = i3;
                        max = distances[i3];
                    }
                }

                finalList[i2] = stoppers[index];
                finalDistances[i2] = distances[index];
                i2++;
                stoppers.RemoveAt(index);
                distances.RemoveAt(index);
            }

            AlphaGradientEffect.Parameters["PixelOffset"].SetValue(new Vector2(1f / xResolution, 1f / yResolution));
            AlphaGradientEffect.Parameters["NumStoppers"].SetValue(numStoppers);
            AlphaGradientEffect.Parameters["GradientStoppers"].SetValue(finalList);
            // Positions go to StopperLocations, separate from the colours in GradientStoppers.
            AlphaGradientEffect.Parameters["StopperLocations"].SetValue(finalDistances);

            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            // This draw uses counter-clockwise culling, and no spots are painted afterwards.
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            ClientManager.Device.SetRenderTarget(newTexture);
            AlphaGradientEffect.CurrentTechnique.Passes[0].Apply();
            PrimitiveManager.PlaneScreenSpace1x300.DrawPrimitive();

            ClientManager.Device.SetRenderTarget(PostProcessManager.BackBufferTarget);
            return newTexture;
        }
    }
}
