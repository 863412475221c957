/*
 * Builds a full-screen nebula backdrop once and redraws it each frame through the Nebula effect.
 * CreateNebula first makes a height map from turbulence and FBM noise and passes it through one
 * randomly chosen fluid preset. It then makes a colour map from another noise pass.
 * DoAlphaLightingLogic lights these maps with randomly placed point lights in batched render
 * passes and stores the result in AlphaPassTexture. Draw animates that texture with noise
 * parameters left in the static fields. Unload clears the texture, after which Draw does nothing.
 * Every random choice comes from SatelliteManager.Rand.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ProceduralTextures;
using CydeTia.Util;
using CydeTia.Graphics.PostProcessing.Fluids;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;

namespace CydeTia.Graphics.TwoDimensional.Nebula
{
    public static class NebulaManager
    {
        public static void CreateNebula()
        {
            if (!OptionsManager.ShouldGenerateBackgrounds)
                return;
            // Generation runs at a fraction of the back buffer, capped at 4096. For example,
            // 1920×1080 at 0.75 gives 1440×810, and the texture is resized back to full size at
            // the end.
            int width = (int)Math.Min(4096, PostProcessManager.BackBufferTarget.Width * ResolutionMultiplier);
            int height = (int)Math.Min(4096, PostProcessManager.BackBufferTarget.Height * ResolutionMultiplier);

            //Alpha
            AlphaNoiseOffset = MathUtil.GetRandomNoiseOffset();
            AlphaNoiseAmplitude = 1.0f;
            AlphaNoiseGain = 0.5f;
            AlphaNoiseInitialFrequency = 0.75f;
            AlphaNoiseLacunarity = 1.878f;
            AlphaNoiseOctaves = 1;
            AlphaNoiseOffset = MathUtil.GetRandomNoiseOffset();
            AlphaNoiseSpeed = 0.085f;


            // Base turbulence map. Raising the random value to the power 2.5 biases its frequency
            // toward the low end of 0.215–1.55.
            var noiseMap = SimplexNoiseGenerator.GenerateNoiseMap("Turbulence", PrimitiveManager.PlaneScreenSpace1x1, width, height, new Vector3(Aspect, 1.0f, 1.0f), MathUtil.GetRandomNoiseOffset(), MathHelper.Lerp(0.215f, 1.55f, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), 2.5)), 1.0f, MathUtil.RandProceduralCreationFloat(0.375f, 0.515f, 1f), 12, 2.01f, 0.5f);
            // Multiplies the turbulence by (FBM + 1) raised to an exponent in 4.075–5.225. The
            // power 0.3 biases that exponent toward its upper end, so the product strongly favours
            // areas where the FBM is high.
            noiseMap = TMath.Multiply(noiseMap, TMath.Power(TMath.Add(SimplexNoiseGenerator.GenerateNoiseMap("FBM", PrimitiveManager.PlaneScreenSpace1x1, width, height, new Vector3(Aspect, 1.0f, 1.0f), MathUtil.GetRandomNoiseOffset(), MathHelper.Lerp(0.575f, 1.715f, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), 2.0)), 1.0f, 1.0f, 12, 1.974f, 0.5f), 1.0f), MathHelper.Lerp(4.075f, 5.225f, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), 0.3f))));

            // One random angle gives the direction vector shared by whichever fluid preset is
            // chosen.
            double angle = SatelliteManager.Rand.NextDouble() * MathHelper.TwoPi;
            double r = SatelliteManager.Rand.NextDouble();
            int dir;
            // The thresholds split r into six equal ranges, so each of the six fluid presets has a
            // 1/6 chance. Every preset feeds the current noise map in twice and replaces it with
            // the result.
            if (r > 0.8333333333333334)
                noiseMap = Fluid2DManager.GenerateGaseousPlanetTexture("Wavy", width, height, 80, 100, 55, 100, 500, 675, 0.0875f, 0.325f, 1.15f, 1.45f, new Vector2((float)SatelliteManager.Rand.NextDouble(), (float)SatelliteManager.Rand.NextDouble()), new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)), (float)SatelliteManager.Rand.NextDouble() * 1.2f + 0.125f, noiseMap, noiseMap);
            else if (r > 0.6666666666666666)
            {
                // Picks a direction sign of ±1 for this preset's two signed parameters.
                dir = Math.Sign((float)SatelliteManager.Rand.NextDouble() - 0.5f);
                noiseMap = Fluid2DManager.GenerateGaseousPlanetTexture("Explosion", width, height, 80, 100, 40, 75, 350, 750, 0.125f, 0.35f, dir * 0.0685f, dir * 0.1375f, new Vector2((float)(SatelliteManager.Rand.NextDouble() * 0.8f) + 0.1f, (float)(SatelliteManager.Rand.NextDouble() * 0.8f) + 0.1f), new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)), (float)SatelliteManager.Rand.NextDouble() * 2f + 0.25f, noiseMap, noiseMap);
            }
            else if (r > 0.5)
                noiseMap = Fluid2DManager.GenerateGaseousPlanetTexture("MicroGravity", width, height, 80, 100, 40, 60, 600, 1600, 0.0f, 0.0f, 1.45f, 3.25f, new Vector2((float)SatelliteManager.Rand.NextDouble(), (float)SatelliteManager.Rand.NextDouble()), new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)), (float)SatelliteManager.Rand.NextDouble() * 2f + 0.25f, noiseMap, noiseMap);
            else if (r > 0.3333333333333333)
                noiseMap = Fluid2DManager.GenerateGaseousPlanetTexture("GaseousForce", width, height, 80, 100, 65, 100, 500, 950, 0.5f, 6f, -700.15f, -2000.85f, new Vector2((float)SatelliteManager.Rand.NextDouble(), (float)SatelliteManager.Rand.NextDouble()), new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)), (float)SatelliteManager.Rand.NextDouble() * 2f + 0.25f, noiseMap, noiseMap);
            else if (r > 0.16666666666666666)
            {
                dir = Math.Sign((float)SatelliteManager.Rand.NextDouble() - 0.5f);
                noiseMap = Fluid2DManager.GenerateGaseousPlanetTexture("Rift", width, height, 80, 100, 45, 65, 675, 1120, -0.35f, 0.35f, dir * 0.075f, dir * 0.375f, new Vector2((float)(SatelliteManager.Rand.NextDouble() * 0.8f) + 0.1f, (float)(SatelliteManager.Rand.NextDouble() * 0.8f) + 0.1f), new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)), (float)SatelliteManager.Rand.NextDouble() * 2f + 0.25f, noiseMap, noiseMap);
            }
            else
            {
                dir = Math.Sign((float)SatelliteManager.Rand.NextDouble() - 0.5f);
                noiseMap = Fluid2DManager.GenerateGaseousPlanetTexture("Swirl", width, height, 80, 100, 55, 80, 600, 950, -0.35f, 0.35f, dir * 0.215f, dir * 2.115f, new Vector2((float)(SatelliteManager.Rand.NextDouble() * 0.8f) + 0.1f, (float)(SatelliteManager.Rand.NextDouble() * 0.8f) + 0.1f), new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)), (float)SatelliteManager.Rand.NextDouble() * 2f + 0.25f, noiseMap, noiseMap);
            }

            NetManager.PingUpdate();

            Vector3 origColor = new Vector3();
            // With god rays on, the nebula colour follows the active star's colour through an
            // analogous shift of 20; otherwise it is a random HSV colour.
            if (!PostProcessManager.GodRayEnabled)
                origColor = DrawUtil.GetRandomHSVToRGB(0f, 360f, 1f, 0.295f, 0.605f, 2.35f, 0.595f, 0.98f, 2.5f);
            else
                origColor = DrawUtil.GetAnalogousColor(new Color(SatelliteManager.ActiveStar.Color), 20).ToVector3();
            string technique = "Ridge";
            // Each of Ridge, Turbulence and FBM gets a one-third chance for the colour noise.
            r = SatelliteManager.Rand.NextDouble();
            if (r > 0.6666666666666666)
                technique = "FBM";
            else if (r > 0.3333333333333333)
                technique = "Turbulence";
            // The colour noise is scaled, blurred and then used to blend between the base colour
            // and an analogous colour 30 away.
            Texture2D color = HeightMapManipulator.LerpColorMap(PostProcessManager.BlurTexture(TMath.Multiply(SimplexNoiseGenerator.GenerateNoiseMap(technique, PrimitiveManager.PlaneScreenSpace1x1, width, height, new Vector3(Aspect, 1.0f, 1.0f), MathUtil.GetRandomNoiseOffset(), MathUtil.RandProceduralCreationFloat(0.215f, 0.915f, 8.95f), 1f, 1f, 12, 2.01f, 0.525f), MathUtil.RandProceduralCreationFloat(1f, 6.75f, 0.5f)), 0.75f), new Color(origColor), DrawUtil.GetAnalogousColor(new Color(origColor), 30));

            //Nebula
            DoAlphaLightingLogic(color, noiseMap);
            // Softens the lit result and brings it back from the reduced generation size to the
            // back buffer size.
            AlphaPassTexture = PostProcessManager.BlurTexture(AlphaPassTexture, 2f);
            AlphaPassTexture = PostProcessManager.ResizeTexture(AlphaPassTexture, PostProcessManager.BackBufferTarget.Width, PostProcessManager.BackBufferTarget.Height);
        }
        public static void Draw(string technique = "Full")
        {
            // Nothing is drawn before CreateNebula has produced a texture, or after Unload.
            if (AlphaPassTexture == null)
                return;

            PrimitiveManager.PlaneScreenSpace1x1.SetDeviceToDrawPrimitive();
            // Only the "Full" technique sets blend, depth and rasterizer state; other techniques
            // draw with whatever state the caller left on the device.
            if (technique == "Full")
            {
                ClientManager.Device.BlendState = BlendState.NonPremultiplied;
                ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;
                ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            }

            //Alpha
            EffectManager.Nebula.Parameters["PixelOffset"].SetValue(PostProcessManager.FullResPixelOffset);
            EffectManager.Nebula.Parameters["InitialFrequency"].SetValue(AlphaNoiseInitialFrequency);
            EffectManager.Nebula.Parameters["InitialAmplitude"].SetValue(1);
            EffectManager.Nebula.Parameters["Amplitude"].SetValue(AlphaNoiseAmplitude);
            EffectManager.Nebula.Parameters["Octaves"].SetValue(AlphaNoiseOctaves);
            EffectManager.Nebula.Parameters["Lacunarity"].SetValue(AlphaNoiseLacunarity);
            EffectManager.Nebula.Parameters["Gain"].SetValue(AlphaNoiseGain);
            EffectManager.Nebula.Parameters["NoiseScale"].SetValue(Vector3.One);
            EffectManager.Nebula.Parameters["NoiseOffset"].SetValue(AlphaNoiseOffset);
            EffectManager.Nebula.Parameters["PermutationMap"].SetValue(TextureManager.SimplexPermutationMap);
            EffectManager.Nebula.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
            EffectManager.Nebula.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
            EffectManager.Nebula.Parameters["Offset"].SetValue(1);
            EffectManager.Nebula.Parameters["Texture"].SetValue(AlphaPassTexture);
            // Time scales with AlphaNoiseSpeed. That field stays 0 until CreateNebula sets it to
            // 0.085, so before then the noise does not move.
            EffectManager.Nebula.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds * AlphaNoiseSpeed);

            // The technique argument must name a technique in the Nebula effect.
            EffectManager.Nebula.CurrentTechnique = EffectManager.Nebula.Techniques[technique];
            EffectManager.Nebula.CurrentTechnique.Passes[0].Apply();
            //Draw
            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, PrimitiveManager.PlaneScreenSpace1x1.VertexCount, 0, PrimitiveManager.PlaneScreenSpace1x1.TriCount);
        }
        /// <summary>
        /// Only drops the reference; Draw then returns early.
        /// </summary>
        public static void Unload()
        {
            AlphaPassTexture = null;
        }


        public static void DoAlphaLightingLogic(Texture2D color, Texture2D height)
        {
            // Next's upper bound is exclusive, so 6 to 9 lights are made.
            int count = SatelliteManager.Rand.Next(6, 10);
            LightPositions = new Vector3[count];
            LightColors = new Vector3[count];
            LightRadii = new float[count];
            // The default box covers the whole screen in X and Y. With god rays on, the box
            // narrows to ±0.16667 around the star's screen position, and Z is limited to -0.5 to
            // -0.1.
            float xMin = -1.0f, xMax = 1.0f, yMin = -1.0f, yMax = 1.0f, zMin = -0.25f, zMax = 1.25f;
            if (PostProcessManager.GodRayEnabled)
            {
                float size = 0.16667f;
                Vector3 pos = MathUtil.WorldToScreen3D(SatelliteManager.ActiveStar.Position);
                xMin = pos.X - size;
                xMax = pos.X + size;
                yMin = pos.Y - size;
                yMax = pos.Y + size;
                zMin = -0.5f;
                zMax = -0.1f;
            }
            for (int i = 0; i < count; i++)
            {
                // A power of 0.85 on a value in [0,1] raises it, so light depth leans slightly
                // toward zMax.
                LightPositions[i] = new Vector3(MathHelper.Lerp(xMin, xMax, (float)SatelliteManager.Rand.NextDouble()), MathHelper.Lerp(yMin, yMax, (float)SatelliteManager.Rand.NextDouble()), MathHelper.Lerp(zMin, zMax, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), 0.85f)));
                if (!PostProcessManager.GodRayEnabled)
                    LightColors[i] = DrawUtil.GetRandomHSVToRGB(0f, 360f, 1f, 0.115f, 0.645f, 0.725f, 0.215f, 0.615f, 4.85f);
                else
                    LightColors[i] = DrawUtil.GetAnalogousColor(new Color(SatelliteManager.ActiveStar.Color), 15).ToVector3();
                LightRadii[i] = MathHelper.Lerp(0.095f, 0.35f, 8);
            }

            // Must run after radii and colours exist, because the position shift is weighted by
            // both.
            RelaxLightPositions();

            int remain = LightPositions.Length;
            // The shader's light array length sets how many lights fit in one pass.
            int bufferCount = EffectManager.NebulaPointLightBatch.Parameters["LightPositions"].Elements.Count;

            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.RasterizerState = RasterizerState.CullNone;

            // Starts from a zero-filled map, which the first pass reads as OriginalMap.
            AlphaPassTexture = TMath.GenerateConstantMap(color.Width, color.Height, 0.0f);
            // original always points to the last written map; each pass reads it and adds its
            // batch of lights.
            Texture2D original = AlphaPassTexture;
            RenderTarget2D ping = new RenderTarget2D(ClientManager.Device, AlphaPassTexture.Width, AlphaPassTexture.Height, false, PostProcessManager.ProcSFormatA, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            RenderTarget2D pong = new RenderTarget2D(ClientManager.Device, AlphaPassTexture.Width, AlphaPassTexture.Height, false, PostProcessManager.ProcSFormatA, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            Vector3[] inversePositions = new Vector3[bufferCount];
            Vector3[] inverseColors = new Vector3[bufferCount];
            float[] inverseRadii = new float[bufferCount];
            int pass = 0;
            int current = 0;
            while (remain > 0)
            {
                // Example: 9 lights with a buffer of 4 give passes of 4, 4 and 1, written to ping,
                // pong and ping.
                int numLights = Math.Min(bufferCount, remain);
                for (int i = 0; i < numLights; i++)
                {
                    inversePositions[i] = LightPositions[current];
                    inverseColors[i] = LightColors[current];
                    inverseRadii[i] = LightRadii[current];
                    current++;
                }
                // Unused slots are zeroed so a partial last batch adds no light, since NumLights
                // is sent as the full buffer length.
                for (int i = numLights; i < bufferCount; i++)
                {
                    inversePositions[i] = Vector3.Zero;
                    inverseColors[i] = Vector3.Zero;
                    inverseRadii[i] = 0;
                }
                // Alternates targets so a pass never writes the texture it is reading as
                // OriginalMap.
                if (pass == 0)
                    ClientManager.Device.SetRenderTarget(ping);
                else
                    ClientManager.Device.SetRenderTarget(pong);
                EffectManager.NebulaPointLightBatch.Parameters["PixelOffset"].SetValue(new Vector2(1.0f / AlphaPassTexture.Width, 1.0f / AlphaPassTexture.Height));
                EffectManager.NebulaPointLightBatch.Parameters["NumLights"].SetValue(inversePositions.Length);
                EffectManager.NebulaPointLightBatch.Parameters["LightPositions"].SetValue(inversePositions);
                EffectManager.NebulaPointLightBatch.Parameters["LightColors"].SetValue(inverseColors);
                EffectManager.NebulaPointLightBatch.Parameters["LightRadii"].SetValue(inverseRadii);
                EffectManager.NebulaPointLightBatch.Parameters["AspectRatio"].SetValue(LightAspect);
                EffectManager.NebulaPointLightBatch.Parameters["ColorMap"].SetValue(color);
                EffectManager.NebulaPointLightBatch.Parameters["HeightMap"].SetValue(height);
                EffectManager.NebulaPointLightBatch.Parameters["OriginalMap"].SetValue(original);
                // Thickness is drawn again for every batch, so different batches can use different
                // values.
                EffectManager.NebulaPointLightBatch.Parameters["Thickness"].SetValue(MathHelper.Lerp(0.205f, 0.675f, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), 2.2f)));
                EffectManager.NebulaPointLightBatch.CurrentTechnique.Passes[0].Apply();
                ClientManager.Device.SetVertexBuffer(PrimitiveManager.PlaneScreenSpace1x1.VertexBuffer);
                ClientManager.Device.Indices = PrimitiveManager.PlaneScreenSpace1x1.IndexBuffer;
                ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, PrimitiveManager.PlaneScreenSpace1x1.VertexCount, 0, PrimitiveManager.PlaneScreenSpace1x1.TriCount);
                if (pass == 0)
                    original = ping;
                else
                    original = pong;
                pass++;
                pass %= 2;
                remain -= numLights;
            }
            ClientManager.Device.SetRenderTarget(PostProcessManager.BackBufferTarget);
            // Restores the back buffer target, then takes alpha from the height map for the final
            // lit texture.
            AlphaPassTexture = TMath.SetAlpha(original, height);
        }
        /// <summary>
        /// Moves each light a little toward every other light and keeps its original depth.
        /// </summary>
        private static void RelaxLightPositions()
        {
            Vector3 dir;
            float distance;
            for (int i = 0; i < LightPositions.Length; i++)
            {
                Vector3 origPos = LightPositions[i];
                for (int j = 0; j < LightPositions.Length; j++)
                {
                    if (i == j)
                        continue;
                    dir = LightPositions[j] - origPos;
                    // The tiny offset prevents division by zero when two lights coincide.
                    distance = dir.Length() + 1e-7f;
                    dir /= distance;
                    // The step grows with the light's radius and HSV brightness and shrinks with
                    // distance, scaled by 0.25. Later lights are measured against positions
                    // already moved in this loop.
                    LightPositions[i] += dir * (LightRadii[i] * DrawUtil.RGBToHSV(LightColors[i]).Z / distance) * 0.25f;
                }
                // Clamping to [-1,1] can pull lights placed around the star in god-ray mode back
                // onto the screen edges.
                LightPositions[i].X = MathHelper.Clamp(LightPositions[i].X, -1.0f, 1.0f);
                LightPositions[i].Y = MathHelper.Clamp(LightPositions[i].Y, -1.0f, 1.0f);
                // Only X and Y are relaxed; depth is reset to its starting value.
                LightPositions[i].Z = origPos.Z;
            }
        }
        public static void CacheTextures()
        {
            // Swaps the reference for whatever CopyTexture returns; a null texture is left
            // untouched.
            if (AlphaPassTexture != null)
                AlphaPassTexture = PostProcessManager.CopyTexture(AlphaPassTexture);
        }
        /// <summary>
        /// Example: at 16:9 this returns 16/9, and at 4:3 it returns (4/3)² / (16/9) = 1.
        /// </summary>
        public static float Aspect { get { return ClientManager.AspectRatio * ClientManager.AspectRatio / (16.0f / 9.0f); } }
        public static float LightAspect { get { return 16.0f / 9.0f; } }

        /// <summary>
        /// Result of DoAlphaLightingLogic after blur and resize; Draw samples it, and it is null
        /// before generation and after Unload.
        /// </summary>
        public static Texture2D AlphaPassTexture;
        public static Vector3 AlphaNoiseOffset = new Vector3();
        public static float AlphaNoiseSpeed = 0.0f;
        public static float AlphaNoiseInitialFrequency;
        public static float AlphaNoiseAmplitude;
        public static float AlphaNoiseLacunarity;
        public static float AlphaNoiseGain;
        public static int AlphaNoiseOctaves;
        public static Vector3[] LightPositions;
        public static Vector3[] LightColors;
        public static float[] LightRadii;
        private static float[] AlphaHues = new float[] { 7, 11, 18, 21, 27, 32, 34, 38, 41, 44, 48, 191, 210, 211, 212, 213, 214, 216, 221 };
        /// <summary>
        /// Sets the generation size relative to the back buffer in CreateNebula.
        /// </summary>
        public static float ResolutionMultiplier = 0.75f;
    }
}
