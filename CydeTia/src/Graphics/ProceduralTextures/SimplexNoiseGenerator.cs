using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Gameplay;
using CydeTia.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;

namespace CydeTia.Graphics.ProceduralTextures
{
    /// <summary>
    /// A static class containing methods to generate seamless procedural textures using 2D Simplex noise.
    /// </summary>
    public static class SimplexNoiseGenerator
    {
        /// <summary>
        /// Gradients for 2D Simplex noise.
        /// </summary>
        public static Vector3[] Gradients = new Vector3[]
        {
            new Vector3(1, 0, 1), new Vector3(0, -1, 1), new Vector3(-1, 0, 1), new Vector3(0, 1, 1),
            new Vector3(1, 1, 0), new Vector3(1, -1, 0), new Vector3(-1, -1, 0), new Vector3(-1, 1, 0),
            new Vector3(1, 0, -1), new Vector3(0, -1, -1), new Vector3(-1, 0, -1), new Vector3(0, 1, -1)
        };

        /// <summary>
        /// RGB representations of the gradients.
        /// </summary>
        public static Color[] TransformedGradients = new Color[Gradients.Length];

        /// <summary>
        /// Initializes the fields of this class.
        /// </summary>
        public static void Initialize()
        {
            // Maps each gradient component from -1..1 onto a byte. -1 gives 0, 0 gives 127 (127.5
            // truncated by the cast) and 1 gives 255.
            const float half = 255 * 0.5f;
            
            // This must run before GeneratePermutationMap. Until it does, every entry is the
            // default Color, so the permutation map would get zero RGB everywhere.
            for (int i = 0; i < TransformedGradients.Length; i++)
            {
                // Only RGB is set here. GeneratePermutationMap overwrites the alpha channel with
                // permutation values, so alpha here is irrelevant.
                TransformedGradients[i] = new Color(
                    (byte)((Gradients[i].X + 1) * half), 
                    (byte)((Gradients[i].Y + 1) * half), 
                    (byte)((Gradients[i].Z + 1) * half));
            }
        }

        /// <summary>
        /// Generates a 2D permutation map.
        /// </summary>
        /// <param name="rand">The Random utility.</param>
        /// <returns>A 2D permutation map.</returns>
        public static Texture2D GeneratePermutationMap(Random rand)
        {
            // The map is always 256x256 because the permutation indices below wrap modulo 256. Its
            // texel sizes must match what TextureManager supplies to the shader.
            Texture2D permMap = new Texture2D(ClientManager.Device, 256, 256);
            
            // 65536 = 256 * 256, one entry per texel of the map.
            Color[] colorData = new Color[65536];
            
            // The pool starts as every byte 0..255 exactly once. Drawing from it without
            // replacement makes the permutation contain each value exactly once.
            List<byte> permValues = new List<byte>(256);

            for (int i = 0; i < 256; i++)
                permValues.Add((byte)i);

            byte[] permutation = new byte[256];
            
            // Each pass takes one random remaining value and removes it, so the pool shrinks from
            // 256 to 0. rand.Next(Count) returns 0..Count-1, so j is always a valid index. The
            // same Random seed gives the same map.
            for (int i = 0; i < 256; i++)
            {
                int j = rand.Next(permValues.Count);
                
                permutation[i] = permValues[j];
                permValues.RemoveAt(j);
            }

            for (int x = 0; x < 256; x++)
            {
                for (int y = 0; y < 256; y++)
                {
                    // The flat index is y + x * 256, which SetData reads row-major with width 256,
                    // so x selects the row and y the column. The modulo keeps the nested lookup in
                    // range, for example permutation[y] = 250 and x = 10 gives index 4.
                    colorData[y + x * 256].A = permutation[(permutation[y] + x) % 256];
                }
            }

            // This loop must run after the alpha pass because it reads the alpha values just
            // written.
            for (int x = 0; x < 256; x++)
            {
                for (int y = 0; y < 256; y++)
                {
                    int index = y + x * 256;
                    // The gradient index is taken modulo the 12 gradients. 256 = 12 * 21 + 4, so
                    // gradients 0 to 3 are selected by 22 alpha values each and the rest by 21.
                    Color colorC = TransformedGradients[colorData[index].A % TransformedGradients.Length];

                    colorData[index].R = colorC.R;
                    colorData[index].G = colorC.G;
                    colorData[index].B = colorC.B;
                }
            }

            // SetData uploads all 65536 texels at once. The array length must equal width * height
            // of the texture.
            permMap.SetData(colorData);

            return permMap;
        }

        /// <summary>
        /// Generates a noise map.
        /// </summary>
        /// <param name="technique">The technique to use to generate the noise map.</param>
        /// <param name="model">The geometry that the noise will be generated for.</param>
        /// <param name="xResolution">The width of the resulting noise texture.</param>
        /// <param name="yResolution">The height of the resulting noise texture.</param>
        /// <param name="noiseScale">The scale of the noise.</param>
        /// <param name="noiseOffset">The offset of the noise.</param>
        /// <param name="initialFrequency">The initial frequency for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="initialAmplitude">The initial amplitude for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="amplitude">The power of the noise height.</param>
        /// <param name="octaves">The number of octaves to generate the noise with.</param>
        /// <param name="lacunarity">Increases the detail of the noise exponentially.</param>
        /// <param name="gain">The magnitude by which the frequency is increased by each iteration.</param>
        /// <returns>A noise map.</returns>
        public static Texture2D GenerateNoiseMap(string technique, Model model, int xResolution, int yResolution, Vector3 noiseScale, 
            Vector3 noiseOffset, float initialFrequency, float initialAmplitude, float amplitude, int octaves, float lacunarity, float gain)
        {
            // Clamping to at least 1 keeps the render target size valid. It also keeps the
            // PixelOffset divisions below from dividing by zero when a caller passes 0 or a
            // negative size.
            xResolution = Math.Max(xResolution, 1);
            yResolution = Math.Max(yResolution, 1);

            // Single is one 32-bit float channel, so the noise heights are stored without 8-bit
            // quantization. There is no depth buffer, which is why depth testing is disabled
            // below. The returned target belongs to the caller.
            RenderTarget2D target = new RenderTarget2D(ClientManager.Device, xResolution, yResolution, false, SurfaceFormat.Single,
                DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            
            // All drawing until the target is switched back lands in this new target.
            ClientManager.Device.SetRenderTarget(target);

            // All parameters must be set before Apply. Apply commits the current parameter values
            // for the draw calls that follow.
            EffectManager.SimplexNoise.Parameters["InitialFrequency"].SetValue(initialFrequency);
            EffectManager.SimplexNoise.Parameters["InitialAmplitude"].SetValue(initialAmplitude);
            EffectManager.SimplexNoise.Parameters["Amplitude"].SetValue(amplitude);
            EffectManager.SimplexNoise.Parameters["Octaves"].SetValue(octaves);
            EffectManager.SimplexNoise.Parameters["Lacunarity"].SetValue(lacunarity);
            EffectManager.SimplexNoise.Parameters["Gain"].SetValue(gain);
            EffectManager.SimplexNoise.Parameters["NoiseScale"].SetValue(noiseScale);
            EffectManager.SimplexNoise.Parameters["NoiseOffset"].SetValue(noiseOffset);
            // The shader samples the shared map from TextureManager, not one passed in. That map
            // has to be generated before any noise map is rendered.
            EffectManager.SimplexNoise.Parameters["PermutationMap"].SetValue(TextureManager.SimplexPermutationMap);
            EffectManager.SimplexNoise.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
            EffectManager.SimplexNoise.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
            EffectManager.SimplexNoise.Parameters["Offset"].SetValue(1);
            // PixelOffset is one texel in texture space. For example, a 512x256 target gives
            // (1/512, 1/256).
            EffectManager.SimplexNoise.Parameters["PixelOffset"].SetValue(new Vector2(1.0f / (float)xResolution, 1.0f / (float)yResolution));

            // Opaque blending writes the shader output straight into the target. This matters
            // because the target is not cleared first.
            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            // Triangles are culled by winding order, so only faces with the expected winding reach
            // the texture.
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;

            // The name must match a technique defined in the SimplexNoise effect.
            EffectManager.SimplexNoise.CurrentTechnique = EffectManager.SimplexNoise.Techniques[technique];
            // Only the first pass of the technique is applied. Passes after it are never run.
            EffectManager.SimplexNoise.CurrentTechnique.Passes[0].Apply();

            // Every mesh part of the model is drawn into the same target. Where parts overlap, the
            // part drawn later wins, because blending is opaque and there is no depth test.
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                for (int j = 0; j < model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = model.Meshes[i].MeshParts[j].IndexBuffer;

                    // The base vertex is the part's VertexOffset and the minimum vertex index is 0. Each part's StartIndex and
                    // PrimitiveCount select which indices of the shared index buffer are drawn.
                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, model.Meshes[i].MeshParts[j].VertexOffset, 0,
                        model.Meshes[i].MeshParts[j].NumVertices, model.Meshes[i].MeshParts[j].StartIndex,
                        model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }

            // The device is reset to the post-processing back buffer, not to whatever target was
            // bound before the call. The returned target has to be unbound before it can be
            // sampled as a texture.
            ClientManager.Device.SetRenderTarget(PostProcessManager.BackBufferTarget);

            return target;
        }

        /// <summary>
        /// Generates a noise map.
        /// </summary>
        /// <param name="technique">The technique to use to generate the noise map.</param>
        /// <param name="primitive">The primitve that the noise will be generated for.</param>
        /// <param name="xResolution">The width of the resulting noise texture.</param>
        /// <param name="yResolution">The height of the resulting noise texture.</param>
        /// <param name="noiseScale">The scale of the noise.</param>
        /// <param name="noiseOffset">The offset of the noise.</param>
        /// <param name="initialFrequency">The initial frequency for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="initialAmplitude">The initial amplitude for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="amplitude">The power of the noise height.</param>
        /// <param name="octaves">The number of octaves to generate the noise with.</param>
        /// <param name="lacunarity">Increases the detail of the noise exponentially.</param>
        /// <param name="gain">The magnitude by which the frequency is increased by each iteration.</param>
        /// <returns>A noise map.</returns>
        public static Texture2D GenerateNoiseMap(string technique, Primitive3D primitive, int xResolution, int yResolution, Vector3 noiseScale,
            Vector3 noiseOffset, float initialFrequency, float initialAmplitude, float amplitude, int octaves, float lacunarity, float gain)
        {
            // Clamping to at least 1 keeps the render target size valid and avoids a zero division
            // in PixelOffset.
            xResolution = Math.Max(xResolution, 1);
            yResolution = Math.Max(yResolution, 1);

            RenderTarget2D target = new RenderTarget2D(ClientManager.Device, xResolution, yResolution, false, SurfaceFormat.Single,
                DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

            ClientManager.Device.SetRenderTarget(target);

            // The buffers of the primitive are bound once. The primitive is drawn in a single call
            // rather than per mesh part.
            ClientManager.Device.SetVertexBuffer(primitive.VertexBuffer);
            ClientManager.Device.Indices = primitive.IndexBuffer;

            EffectManager.SimplexNoise.Parameters["InitialFrequency"].SetValue(initialFrequency);
            EffectManager.SimplexNoise.Parameters["InitialAmplitude"].SetValue(initialAmplitude);
            EffectManager.SimplexNoise.Parameters["Amplitude"].SetValue(amplitude);
            EffectManager.SimplexNoise.Parameters["Octaves"].SetValue(octaves);
            EffectManager.SimplexNoise.Parameters["Lacunarity"].SetValue(lacunarity);
            EffectManager.SimplexNoise.Parameters["Gain"].SetValue(gain);
            EffectManager.SimplexNoise.Parameters["NoiseScale"].SetValue(noiseScale);
            EffectManager.SimplexNoise.Parameters["NoiseOffset"].SetValue(noiseOffset);
            EffectManager.SimplexNoise.Parameters["PermutationMap"].SetValue(TextureManager.SimplexPermutationMap);
            EffectManager.SimplexNoise.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
            EffectManager.SimplexNoise.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
            // The parameters match the Model overload so that both overloads produce the same
            // noise for the same inputs.
            EffectManager.SimplexNoise.Parameters["Offset"].SetValue(1);
            EffectManager.SimplexNoise.Parameters["PixelOffset"].SetValue(new Vector2(1.0f / (float)xResolution, 1.0f / (float)yResolution));

            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;

            EffectManager.SimplexNoise.CurrentTechnique = EffectManager.SimplexNoise.Techniques[technique];
            EffectManager.SimplexNoise.CurrentTechnique.Passes[0].Apply();

            // The primitive's own PrimType is used instead of a fixed triangle list, and its
            // TriCount is passed as the primitive count. Indices start at 0.
            ClientManager.Device.DrawIndexedPrimitives(primitive.PrimType, 0, 0,
                primitive.VertexCount, 0, primitive.TriCount);

            // Like the Model overload, this leaves the post-processing back buffer bound.
            ClientManager.Device.SetRenderTarget(PostProcessManager.BackBufferTarget);

            return target;
        }

        /// <summary>
        /// Generates a constant map.
        /// </summary>
        /// <param name="primitive">The primitive.</param>
        /// <param name="xResolution">The width resolution of the map.</param>
        /// <param name="yResolution">The height resolution of the map.</param>
        /// <returns>A constant map.</returns>
        public static Texture2D GenerateConstantMap(Primitive3D primitive, int xResolution, int yResolution, float constant)
        {
            // Clamping to at least 1 keeps the render target size valid and avoids a zero division
            // in PixelOffset.
            xResolution = Math.Max(xResolution, 1);
            yResolution = Math.Max(yResolution, 1);

            RenderTarget2D target = new RenderTarget2D(ClientManager.Device, xResolution, yResolution, false, SurfaceFormat.Single,
                DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

            ClientManager.Device.SetRenderTarget(target);

            // Clearing to black makes texels not covered by the primitive read as 0, rather than
            // as undefined contents of a new target.
            ClientManager.Device.Clear(Color.Black);
            
            ClientManager.Device.SetVertexBuffer(primitive.VertexBuffer);
            ClientManager.Device.Indices = primitive.IndexBuffer;

            // The constant travels in the Amplitude parameter read by the "Constant" technique.
            // The other noise parameters are not set, so they keep the values left by the previous
            // noise render.
            EffectManager.SimplexNoise.Parameters["Amplitude"].SetValue(constant);
            EffectManager.SimplexNoise.Parameters["PixelOffset"].SetValue(new Vector2(1.0f / (float)xResolution, 1.0f / (float)yResolution));

            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;

            // The technique name is fixed. This map does not depend on the permutation map.
            EffectManager.SimplexNoise.CurrentTechnique = EffectManager.SimplexNoise.Techniques["Constant"];
            EffectManager.SimplexNoise.CurrentTechnique.Passes[0].Apply();

            // Opaque blending overwrites the cleared value with the constant wherever the
            // primitive covers the target.
            ClientManager.Device.DrawIndexedPrimitives(primitive.PrimType, 0, 0,
                primitive.VertexCount, 0, primitive.TriCount);

            ClientManager.Device.SetRenderTarget(PostProcessManager.BackBufferTarget);

            return target;
        }

        /// <summary>
        /// Generates a sea-like height map.
        /// </summary>
        /// <param name="model">The height map will be used by this renderable model.</param>
        /// <param name="xResolution">The width of the resulting noise texture.</param>
        /// <param name="yResolution">The height of the resulting noise texture.</param>
        /// <param name="noiseScale">The scale of the noise.</param>
        /// <param name="noiseOffset">The offset of the noise.</param>
        /// <param name="initialFrequency">The initial frequency for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="initialAmplitude">The initial amplitude for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="amplitude">The power of the noise height.</param>
        /// <param name="octaves">The number of octaves to generate the noise with.</param>
        /// <param name="lacunarity">Increases the detail of the noise exponentially.</param>
        /// <param name="gain">The magnitude by which the frequency is increased by each iteration.</param>
        /// <returns>A sea-like height map.</returns>
        public static Texture2D GenerateSeaHeightMap(Model model, int xResolution, int yResolution, Vector3 noiseScale, Vector3 noiseOffset,
            float initialFrequency, float initialAmplitude, float amplitude, int octaves, float lacunarity, float gain)
        {
            // This passes all arguments unchanged to the shared renderer. Only the technique name
            // differs between the Sea, Earth-like and Cloud wrappers.
            return SimplexNoiseGenerator.GenerateNoiseMap("SeaHeight", model, xResolution, yResolution, noiseScale, noiseOffset, initialFrequency, initialAmplitude,
                amplitude, octaves, lacunarity, gain);
        }

        /// <summary>
        /// Generates a sea-like height map.
        /// </summary>
        /// <param name="model">The height map will be used by this renderable model.</param>
        /// <param name="xResolution">The width of the resulting noise texture.</param>
        /// <param name="yResolution">The height of the resulting noise texture.</param>
        /// <param name="noiseScale">The scale of the noise.</param>
        /// <param name="noiseOffset">The offset of the noise.</param>
        /// <param name="initialFrequency">The initial frequency for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="initialAmplitude">The initial amplitude for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="amplitude">The power of the noise height.</param>
        /// <param name="octaves">The number of octaves to generate the noise with.</param>
        /// <param name="lacunarity">Increases the detail of the noise exponentially.</param>
        /// <param name="gain">The magnitude by which the frequency is increased by each iteration.</param>
        /// <returns>A sea-like height map.</returns>
        public static Texture2D GenerateSeaHeightMap(Primitive3D model, int xResolution, int yResolution, Vector3 noiseScale, Vector3 noiseOffset,
            float initialFrequency, float initialAmplitude, float amplitude, int octaves, float lacunarity, float gain)
        {
            return SimplexNoiseGenerator.GenerateNoiseMap("SeaHeight", model, xResolution, yResolution, noiseScale, noiseOffset, initialFrequency, initialAmplitude,
                amplitude, octaves, lacunarity, gain);
        }

        /// <summary>
        /// Generates an earth-like height map.
        /// </summary>
        /// <param name="model">The height map will be used by this renderable model.</param>
        /// <param name="xResolution">The width of the resulting noise texture.</param>
        /// <param name="yResolution">The height of the resulting noise texture.</param>
        /// <param name="noiseScale">The scale of the noise.</param>
        /// <param name="noiseOffset">The offset of the noise.</param>
        /// <param name="initialFrequency">The initial frequency for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="initialAmplitude">The initial amplitude for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="amplitude">The power of the noise height.</param>
        /// <param name="octaves">The number of octaves to generate the noise with.</param>
        /// <param name="lacunarity">Increases the detail of the noise exponentially.</param>
        /// <param name="gain">The magnitude by which the frequency is increased by each iteration.</param>
        /// <returns>An earth-like height map.</returns>
        public static Texture2D GenerateEarthLikeHeightMap(Model model, int xResolution, int yResolution, Vector3 noiseScale, Vector3 noiseOffset,
            float initialFrequency, float initialAmplitude, float amplitude, int octaves, float lacunarity, float gain)
        {
            // "TerraHeight" is the technique name used for earth-like maps in the effect.
            return SimplexNoiseGenerator.GenerateNoiseMap("TerraHeight", model, xResolution, yResolution, noiseScale, noiseOffset, initialFrequency, initialAmplitude,
                amplitude, octaves, lacunarity, gain);
        }

        /// <summary>
        /// Generates an earth-like height map.
        /// </summary>
        /// <param name="model">The height map will be used by this renderable model.</param>
        /// <param name="xResolution">The width of the resulting noise texture.</param>
        /// <param name="yResolution">The height of the resulting noise texture.</param>
        /// <param name="noiseScale">The scale of the noise.</param>
        /// <param name="noiseOffset">The offset of the noise.</param>
        /// <param name="initialFrequency">The initial frequency for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="initialAmplitude">The initial amplitude for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="amplitude">The power of the noise height.</param>
        /// <param name="octaves">The number of octaves to generate the noise with.</param>
        /// <param name="lacunarity">Increases the detail of the noise exponentially.</param>
        /// <param name="gain">The magnitude by which the frequency is increased by each iteration.</param>
        /// <returns>An earth-like height map.</returns>
        public static Texture2D GenerateEarthLikeHeightMap(Primitive3D model, int xResolution, int yResolution, Vector3 noiseScale, Vector3 noiseOffset,
            float initialFrequency, float initialAmplitude, float amplitude, int octaves, float lacunarity, float gain)
        {
            return SimplexNoiseGenerator.GenerateNoiseMap("TerraHeight", model, xResolution, yResolution, noiseScale, noiseOffset, initialFrequency, initialAmplitude,
                amplitude, octaves, lacunarity, gain);
        }

        /// <summary>
        /// Generates a cloud-like height map.
        /// </summary>
        /// <param name="model">The height map will be used by this renderable model.</param>
        /// <param name="xResolution">The width of the resulting noise texture.</param>
        /// <param name="yResolution">The height of the resulting noise texture.</param>
        /// <param name="noiseScale">The scale of the noise.</param>
        /// <param name="noiseOffset">The offset of the noise.</param>
        /// <param name="initialFrequency">The initial frequency for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="initialAmplitude">The initial amplitude for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="amplitude">The power of the noise height.</param>
        /// <param name="octaves">The number of octaves to generate the noise with.</param>
        /// <param name="lacunarity">Increases the detail of the noise exponentially.</param>
        /// <param name="gain">The magnitude by which the frequency is increased by each iteration.</param>
        /// <returns>A cloud-like height map.</returns>
        public static Texture2D GenerateCloudHeightMap(Model model, int xResolution, int yResolution, Vector3 noiseScale, Vector3 noiseOffset,
            float initialFrequency, float initialAmplitude, float amplitude, int octaves, float lacunarity, float gain)
        {
            // "CloudHeight" selects the cloud technique. The same size clamping and render target
            // reset apply as in GenerateNoiseMap.
            return SimplexNoiseGenerator.GenerateNoiseMap("CloudHeight", model, xResolution, yResolution, noiseScale, noiseOffset, initialFrequency, initialAmplitude,
                amplitude, octaves, lacunarity, gain);
        }

        /// <summary>
        /// Generates a cloud-like height map.
        /// </summary>
        /// <param name="model">The height map will be used by this renderable model.</param>
        /// <param name="xResolution">The width of the resulting noise texture.</param>
        /// <param name="yResolution">The height of the resulting noise texture.</param>
        /// <param name="noiseScale">The scale of the noise.</param>
        /// <param name="noiseOffset">The offset of the noise.</param>
        /// <param name="initialFrequency">The initial frequency for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="initialAmplitude">The initial amplitude for the fractal sum, in the range of 0 to 1.</param>
        /// <param name="amplitude">The power of the noise height.</param>
        /// <param name="octaves">The number of octaves to generate the noise with.</param>
        /// <param name="lacunarity">Increases the detail of the noise exponentially.</param>
        /// <param name="gain">The magnitude by which the frequency is increased by each iteration.</param>
        /// <returns>A cloud-like height map.</returns>
        public static Texture2D GenerateCloudHeightMap(Primitive3D model, int xResolution, int yResolution, Vector3 noiseScale, Vector3 noiseOffset,
            float initialFrequency, float initialAmplitude, float amplitude, int octaves, float lacunarity, float gain)
        {
            return SimplexNoiseGenerator.GenerateNoiseMap("CloudHeight", model, xResolution, yResolution, noiseScale, noiseOffset, initialFrequency, initialAmplitude,
                amplitude, octaves, lacunarity, gain);
        }
    }
}
