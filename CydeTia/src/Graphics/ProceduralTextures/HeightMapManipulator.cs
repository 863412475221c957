/*
 * Turns height-map textures into derived surface textures (normal, tint, two-color blend, and
 * terrain or ocean color and specular maps) by setting parameters and a technique on the shared
 * EffectManager.HeightMapManipulator effect and rendering the source through
 * PostProcessManager.PostProcessesAndReturnNewTexture. For the four terrain and ocean maps, a
 * 1x256 lookup texture is built first: stop colors are placed along the height range [-1, 1],
 * split at the sea level, then rasterized by CreateGradientMap. That lookup texture and the height
 * map, after Add with a turbulence noise map of the same size, go through the "Gradient"
 * technique. Initialize must run before any of the four gradient-based generators, because they
 * read the palettes and ratio arrays it fills. Effect parameters persist between calls, so each
 * method sets everything its technique reads before rendering.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.ProceduralTextures
{
    public static class HeightMapManipulator
    {
        /// <summary>
        /// Height in texels of every lookup texture made by CreateGradientMap, and the number of
        /// samples taken along the [0, 1] range; one texel spans 1/256 of that range.
        /// </summary>
        public const int GradientMapYResolution = 256;

        #region Color Gradient Terrain

        /// <summary>
        /// Scratch pair shared by the four gradient generators and CreateGradientMap: a generator
        /// overwrites both arrays, then calls CreateGradientMap, which reads them. Index i of
        /// GradientStops is the color at height GradientLocations[i], in [-1, 1] space, ascending.
        /// </summary>
        private static Vector4[] GradientStops;
        private static float[] GradientLocations;

        /// <summary>
        /// Terrain palettes. The first BelowSeaLevelLandStopLocationRatios.Length entries are
        /// placed under the sea level and the rest above it. The specular palette is read with
        /// TerraColors.Length as the bound, so both palettes need the same count (12 each here).
        /// </summary>
        private static Vector4[] TerraColors;
        private static Vector4[] TerraSpeculars;
        /// <summary>
        /// Fractions of the span from -1 up to the sea level, one per below-sea palette entry; 0
        /// puts a stop at the deepest height, 0.75 three quarters of the way up to sea level.
        /// </summary>
        private static float[] BelowSeaLevelLandStopLocationRatios;
        /// <summary>
        /// Fractions of the span from the sea level up to 1, one per remaining palette entry. Its
        /// length must equal the palette length minus the below-sea count (12 - 2 = 10), or
        /// indexing runs past the end.
        /// </summary>
        private static float[] AboveSeaLevelLandStopLocationRatios;

        #endregion

        #region Color Gradient Ocean

        /// <summary>
        /// Ocean palettes and ratios follow the same split as the terrain set: three below-sea
        /// stops and five above, together matching the eight entries of each palette.
        /// </summary>
        private static Vector4[] OceanColors;
        private static Vector4[] OceanSpeculars;
        private static float[] BelowSeaLevelOceanStopLocationRatios;
        private static float[] AboveSeaLevelOceanStopLocationRatios;

        #endregion

        /// <summary>
        /// Fills the palettes and ratio arrays. It must be called before GenerateTerrestrial* or
        /// GenerateOcean*; until then those fields are null and the gradient generators throw.
        /// Calling it again only replaces the arrays with equal contents.
        /// </summary>
        public static void Initialize()
        {
            #region Land Color Gradients

            // RGBA colors per stop, ascending by height. Alpha is carried into the lookup
            // texture's alpha channel, so entries below 1, like the one with .8, store a reduced
            // alpha in that band.
            TerraColors = new[]
                          {
                              new Vector4(.05f, .075f, .1f, 1),         // Deep Water
                              new Vector4(.2f, .15f, .1f, 1),           // Sand

                              new Vector4(.8f, .7f, .6f, 1),            // Sand
                              new Vector4(.325f, .298f, .255f, 1),      // Dirt
                              new Vector4(.26f, .315f, .19f, 1),        // Grass
                              new Vector4(.435f, .378f, .265f, 1),      // Dirt
                              new Vector4(.335f, .3198f, .2855f, 1),    // Dirt
                              new Vector4(.26f, .315f, .19f, 1),        // Grass
                              new Vector4(.35f, .35f, .4f, 1),          // Rock
                              new Vector4(.905f, .91f, .945f, 1),       // Snow
                              new Vector4(.65f, .65f, .74f, .8f),       // Brown Snow
                              new Vector4(.905f, .91f, .945f, 1),       // Snow
                          };

            // Parallel to TerraColors entry by entry; the lookup texture is built from these
            // values the same way as the color one, including the varying alpha values.
            TerraSpeculars = new[]
                             {
                                 new Vector4(.05f, .075f, .1f, .15f),         // Deep Water
                                 new Vector4(.12f, .15f, .1f, .25f),          // Sand
                                 
                                 new Vector4(.5f, .4f, .32f, 1),                // Sand
                                 new Vector4(.125f, .024f, .01f, .1f),          // Dirt
                                 new Vector4(.175f, .275f, .08f, .7f),          // Grass
                                 new Vector4(.165f, .1f, .02f, .1f),            // Dirt
                                 new Vector4(.125f, .024f, .01f, .1f),          // Dirt
                                 new Vector4(.175f, .275f, .08f, .7f),          // Grass
                                 new Vector4(.15f, .15f, .175f, .4f),               // Rock
                                 new Vector4(.925f, .93f, .975f, .2f),          // Snow
                                 new Vector4(.65f, .65f, .775f, .4f),               // Brown Snow
                                 new Vector4(.925f, .93f, .975f, .2f),          // Snow
                             };

            // With seaLevel 0 these become heights -1 and -0.25, i.e. 0 and 0.375 after
            // CreateGradientMap maps them to [0, 1].
            BelowSeaLevelLandStopLocationRatios = new[]      // Percentages from left to right
                                                  {
                                                      0.00f,
                                                      0.75f,
                                                  };

            // Must ascend so the generated stops ascend. With seaLevel 0 the first becomes height
            // 0.02 (0.51 in [0, 1]) and the last sits at height 1, so terrain stops always reach
            // the top of the range.
            AboveSeaLevelLandStopLocationRatios = new[]      // Percentages from left to right
                                                  {
                                                      0.02f,
                                                      0.05f,
                                                      0.12f,
                                                      0.25f,      // Height
                                                      0.45f,      // Height   / Humidity
                                                      0.56f,      // Height   / Humidity
                                                      0.64f,      // Height   
                                                      0.72f,      // Height
                                                      0.84f,      // Height
                                                      1.00f,
                                                  };

            #endregion 

            #region Ocean Color Gradients

            // Eight stops; the last four are equal in color, so the band above the fifth stop is
            // one flat color.
            OceanColors = new[]
                          {
                              new Vector4(.125f, .275f, .45f, 1),    // Deep Water
                              new Vector4(.172f, .325f, .4125f, 1),  // Shallow Water
                              new Vector4(.172f, .325f, .4125f, 1),  // Shallow Water

                              new Vector4(.325f, .298f, .255f, 1),      // Dirt
                              new Vector4(.895f, .938f, .985f, 1),      // Clear
                              new Vector4(.895f, .938f, .985f, 1),      // Clear
                              new Vector4(.895f, .938f, .985f, 1),      // Clear
                              new Vector4(.895f, .938f, .985f, 1),      // Clear
                          };

            // Parallel to OceanColors; alphas differ between the stops.
            OceanSpeculars = new[]
                             {
                                 new Vector4(.915f, .925f, .995f, .419f),    // Deep Water
                                 new Vector4(.775f, .825f, .945f, .419f),   // Shallow Water
                                 new Vector4(.825f, .875f, .975f, .419f),   // Shallow Water
                                 new Vector4(.125f, .024f, .01f, .1f),      // Dirt
                                 new Vector4(.919f, .945f, .975f, .385f),      // Clear
                                 new Vector4(.979f, .985f, .995f, .215f),      // Clear
                                 new Vector4(.919f, .945f, .975f, .385f),      // Clear
                                 new Vector4(.98f, .985f, .995f, .215f),      // Clear
                             };

            // The ratio 1.00 puts the third ocean stop exactly at the sea level, because Lerp(-1,
            // seaLevel, 1) returns seaLevel.
            BelowSeaLevelOceanStopLocationRatios = new[]      // Percentages from left to right
                                                  {
                                                      0.00f,
                                                      0.78f,
                                                      1.00f,
                                                  };

            // Above-sea ocean stops end at 0.42 of the span, so everything higher takes the last
            // color. With seaLevel 0 the top stop is height 0.42, 0.71 in [0, 1], and the rest of
            // the lookup texture stays constant.
            AboveSeaLevelOceanStopLocationRatios = new[]      // Percentages from left to right
                                                  {
                                                      0.21f,      // Height
                                                      0.24f,
                                                      0.29f,
                                                      0.34f,      // Height
                                                      0.42f,
                                                  };

            #endregion
        }

        /// <summary>
        /// Generates normal Map
        /// </summary>
        /// <param name="heightMap">Height Data [-1, 1]</param>
        /// <param name="bumpiness">Multiplier</param>
        public static Texture2D GenerateNormalMap(Texture2D heightMap,
                                                  float bumpiness)
        {
            // One texel's size in texture coordinates; for a 512-wide map X is 1/512 =
            // 0.001953125. The effect can use this to step to neighboring height samples.
            var mapDimensions = new Vector2(1f / heightMap.Width,
                                            1f / heightMap.Height);

            // These three parameters and the technique must be set before the render call, since
            // PostProcessesAndReturnNewTexture runs whatever state the shared effect holds at that
            // moment.
            EffectManager.HeightMapManipulator.Parameters["HeightMapTexelWidth"].SetValue(mapDimensions.X);
            EffectManager.HeightMapManipulator.Parameters["HeightMapTexelHeight"].SetValue(mapDimensions.Y);
            EffectManager.HeightMapManipulator.Parameters["Bumpiness"].SetValue(bumpiness);
            EffectManager.HeightMapManipulator.CurrentTechnique = EffectManager.HeightMapManipulator.Techniques["Normal"];

            // Renders the height map through the "Normal" technique into a new texture of format
            // ProcSFormat; the input texture is passed in, not replaced.
            return PostProcessManager.PostProcessesAndReturnNewTexture(heightMap,
                                                                       EffectManager.HeightMapManipulator,
                                                                       PostProcessManager.ProcSFormat);
        }

        /// <summary>
        /// Sets only Tint and the "TintTechnique" technique, then renders the height map through
        /// them into a new texture.
        /// </summary>
        public static Texture2D GenerateTintMap(Texture2D heightMap,
                                                Vector4 tint)
        {
            EffectManager.HeightMapManipulator.Parameters["Tint"].SetValue(tint);
            EffectManager.HeightMapManipulator.CurrentTechnique = EffectManager.HeightMapManipulator.Techniques["TintTechnique"];

            return PostProcessManager.PostProcessesAndReturnNewTexture(heightMap,
                                                                       EffectManager.HeightMapManipulator,
                                                                       PostProcessManager.ProcSFormat);
        }

        /// <summary>
        /// Writes the low color into the same Tint parameter used by GenerateTintMap, plus
        /// HighTint, then renders with the "Lerp" technique. Tint keeps lowColor after the call
        /// until another method sets it.
        /// </summary>
        public static Texture2D LerpColorMap(Texture2D heightMap, Color lowColor, Color highColor)
        {
            EffectManager.HeightMapManipulator.Parameters["Tint"].SetValue(lowColor.ToVector4());
            EffectManager.HeightMapManipulator.Parameters["HighTint"].SetValue(highColor.ToVector4());
            EffectManager.HeightMapManipulator.CurrentTechnique = EffectManager.HeightMapManipulator.Techniques["Lerp"];

            Texture2D lerpedMap = PostProcessManager.PostProcessesAndReturnNewTexture(heightMap,
                                                                       EffectManager.HeightMapManipulator,
                                                                       PostProcessManager.ProcSFormat);

            return lerpedMap;
        }

        /// <summary>
        /// Differs from LerpColorMap only in choosing the "Spline" technique; the parameters set
        /// are the same.
        /// </summary>
        public static Texture2D SplineColorMap(Texture2D heightMap, Color lowColor, Color highColor)
        {
            EffectManager.HeightMapManipulator.Parameters["Tint"].SetValue(lowColor.ToVector4());
            EffectManager.HeightMapManipulator.Parameters["HighTint"].SetValue(highColor.ToVector4());
            EffectManager.HeightMapManipulator.CurrentTechnique = EffectManager.HeightMapManipulator.Techniques["Spline"];

            Texture2D lerpedMap = PostProcessManager.PostProcessesAndReturnNewTexture(heightMap,
                                                                       EffectManager.HeightMapManipulator,
                                                                       PostProcessManager.ProcSFormat);

            return lerpedMap;
        }

        /// <summary>
        /// Terrain color map. The steps run in order: build the color lookup texture for this sea
        /// level, set the effect parameters, make a turbulence noise map as large as the height
        /// map, combine it with the height map through Add, and render the result through
        /// "Gradient". The last six arguments go unchanged to
        /// SimplexNoiseGenerator.GenerateNoiseMap.
        /// </summary>
        public static Texture2D GenerateTerrestrialColorMap(Texture2D heightMap,
                                                            float seaLevel,
                                                            float sunIntensity,
                                                            float maxSunIntensityV,
                                                            float initialFrequency,
                                                            float initialAmplitude,
                                                            float amplitude,
                                                            int octaves,
                                                            float lacunarity,
                                                            float gain)
        {
            // Building the lookup texture overwrites GradientStops and GradientLocations. A new
            // 1x256 texture is made on every call.
            EffectManager.HeightMapManipulator.Parameters["GradientMap"].SetValue(GenerateTerraColorGradientMap(seaLevel));
            // Maps the sea level from [-1, 1] to [0, 1], the same mapping CreateGradientMap
            // applies to stop locations; seaLevel -0.2 gives 0.4, seaLevel 0 gives 0.5.
            EffectManager.HeightMapManipulator.Parameters["SeaLevelMod"].SetValue((seaLevel + 1f) * .5f);
            EffectManager.HeightMapManipulator.Parameters["SunIntensity"].SetValue(sunIntensity);
            EffectManager.HeightMapManipulator.Parameters["MaxSunIntensityV"].SetValue(maxSunIntensityV);
            EffectManager.HeightMapManipulator.CurrentTechnique = EffectManager.HeightMapManipulator.Techniques["Gradient"];

            // The noise map is generated at heightMap.Width by heightMap.Height with unit scale
            // and zero offset. The Add result, not the raw height map, is what "Gradient" samples.
            Texture2D turbulenceModifiedHeightMap = heightMap.Add(SimplexNoiseGenerator.GenerateNoiseMap("Turbulence",
                                                                             PrimitiveManager.
                                                                             PlaneScreenSpace1x1,
                                                                             heightMap.Width, heightMap.Height, Vector3.One,
                                                                             Vector3.Zero, initialFrequency, initialAmplitude, amplitude,
                                                                             octaves, lacunarity, gain));
            // The new texture is rendered from the turbulence-combined height map with the effect
            // state set above.
            Texture2D colorMap = PostProcessManager.PostProcessesAndReturnNewTexture(turbulenceModifiedHeightMap,
                                                                       EffectManager.HeightMapManipulator,
                                                                       PostProcessManager.ProcSFormat);

            return colorMap;
        }

        /// <summary>
        /// Same pipeline as GenerateTerrestrialColorMap, but the lookup texture comes from
        /// TerraSpeculars, so the output holds specular values per height.
        /// </summary>
        public static Texture2D GenerateTerrestrialSpecularMap(Texture2D heightMap,
                                                            float seaLevel,
                                                            float sunIntensity,
                                                            float maxSunIntensityV,
                                                            float initialFrequency,
                                                            float initialAmplitude,
                                                            float amplitude,
                                                            int octaves,
                                                            float lacunarity,
                                                            float gain)
        {
            // Terrain specular stops share the terrain ratio arrays, so their bands line up with
            // those of the terrain color map for the same sea level.
            EffectManager.HeightMapManipulator.Parameters["GradientMap"].SetValue(GenerateTerraSpecularGradientMap(seaLevel));
            EffectManager.HeightMapManipulator.Parameters["SeaLevelMod"].SetValue((seaLevel + 1f) * .5f);
            EffectManager.HeightMapManipulator.Parameters["SunIntensity"].SetValue(sunIntensity);
            EffectManager.HeightMapManipulator.Parameters["MaxSunIntensityV"].SetValue(maxSunIntensityV);
            EffectManager.HeightMapManipulator.CurrentTechnique = EffectManager.HeightMapManipulator.Techniques["Gradient"];

            Texture2D turbulenceModifiedHeightMap = heightMap.Add(SimplexNoiseGenerator.GenerateNoiseMap("Turbulence",
                                                                             PrimitiveManager.
                                                                             PlaneScreenSpace1x1,
                                                                             heightMap.Width, heightMap.Height, Vector3.One,
                                                                             Vector3.Zero, initialFrequency, initialAmplitude, amplitude,
                                                                             octaves, lacunarity, gain));
            Texture2D colorMap = PostProcessManager.PostProcessesAndReturnNewTexture(turbulenceModifiedHeightMap,
                                                                       EffectManager.HeightMapManipulator,
                                                                       PostProcessManager.ProcSFormat);

            return colorMap;
        }

        #region Ocean

        /// <summary>
        /// Same pipeline as the terrain color map, using the ocean palette and ocean ratios, whose
        /// three below-sea stops end exactly at the sea level.
        /// </summary>
        public static Texture2D GenerateOceanColorMap(Texture2D heightMap,
                                                            float seaLevel,
                                                            float sunIntensity,
                                                            float maxSunIntensityV,
                                                            float initialFrequency,
                                                            float initialAmplitude,
                                                            float amplitude,
                                                            int octaves,
                                                            float lacunarity,
                                                            float gain)
        {
            // Overwrites the shared GradientStops and GradientLocations with the ocean color stops
            // before building the lookup texture.
            EffectManager.HeightMapManipulator.Parameters["GradientMap"].SetValue(GenerateOceanColorGradientMap(seaLevel));
            EffectManager.HeightMapManipulator.Parameters["SeaLevelMod"].SetValue((seaLevel + 1f) * .5f);
            EffectManager.HeightMapManipulator.Parameters["SunIntensity"].SetValue(sunIntensity);
            EffectManager.HeightMapManipulator.Parameters["MaxSunIntensityV"].SetValue(maxSunIntensityV);
            EffectManager.HeightMapManipulator.CurrentTechnique = EffectManager.HeightMapManipulator.Techniques["Gradient"];

            Texture2D turbulenceModifiedHeightMap = heightMap.Add(SimplexNoiseGenerator.GenerateNoiseMap("Turbulence",
                                                                             PrimitiveManager.
                                                                             PlaneScreenSpace1x1,
                                                                             heightMap.Width, heightMap.Height, Vector3.One,
                                                                             Vector3.Zero, initialFrequency, initialAmplitude, amplitude,
                                                                             octaves, lacunarity, gain));
            Texture2D colorMap = PostProcessManager.PostProcessesAndReturnNewTexture(turbulenceModifiedHeightMap,
                                                                       EffectManager.HeightMapManipulator,
                                                                       PostProcessManager.ProcSFormat);

            return colorMap;
        }

        /// <summary>
        /// Ocean counterpart of GenerateTerrestrialSpecularMap, built from OceanSpeculars with the
        /// ocean ratios.
        /// </summary>
        public static Texture2D GenerateOceanSpecularMap(Texture2D heightMap,
                                                            float seaLevel,
                                                            float sunIntensity,
                                                            float maxSunIntensityV,
                                                            float initialFrequency,
                                                            float initialAmplitude,
                                                            float amplitude,
                                                            int octaves,
                                                            float lacunarity,
                                                            float gain)
        {
            // Ocean specular stops use the ocean ratios, so their bands line up with those of
            // GenerateOceanColorMap for the same sea level.
            EffectManager.HeightMapManipulator.Parameters["GradientMap"].
                SetValue(GenerateOceanSpecularGradientMap(seaLevel));
            EffectManager.HeightMapManipulator.Parameters["SeaLevelMod"].SetValue((seaLevel + 1f) * .5f);
            EffectManager.HeightMapManipulator.Parameters["SunIntensity"].SetValue(sunIntensity);
            EffectManager.HeightMapManipulator.Parameters["MaxSunIntensityV"].SetValue(maxSunIntensityV);
            EffectManager.HeightMapManipulator.CurrentTechnique = EffectManager.HeightMapManipulator.Techniques["Gradient"];

            Texture2D turbulenceModifiedHeightMap = heightMap.Add(SimplexNoiseGenerator.GenerateNoiseMap("Turbulence",
                                                                             PrimitiveManager.
                                                                             PlaneScreenSpace1x1,
                                                                             heightMap.Width, heightMap.Height, Vector3.One,
                                                                             Vector3.Zero, initialFrequency, initialAmplitude, amplitude,
                                                                             octaves, lacunarity, gain));
            Texture2D colorMap = PostProcessManager.PostProcessesAndReturnNewTexture(turbulenceModifiedHeightMap,
                                                                       EffectManager.HeightMapManipulator,
                                                                       PostProcessManager.ProcSFormat);

            return colorMap;
        }
        #endregion

        #region Data Creation Methods

        /// <summary>
        /// Places each terrain color at a height in [-1, 1]: below-sea entries along [-1,
        /// seaLevel], the rest along [seaLevel, 1]. Then it rasterizes them. With seaLevel 0 the
        /// heights are -1, -0.25, 0.02, 0.05, 0.12, 0.25, 0.45, 0.56, 0.64, 0.72, 0.84, 1.
        /// </summary>
        private static Texture2D GenerateTerraColorGradientMap(float seaLevel)
        {
            // Sized by the palette, so the two ratio arrays together must cover every palette
            // entry.
            GradientStops = new Vector4[TerraColors.Length];
            GradientLocations = new float[TerraColors.Length];

            // Ratio 0 gives -1 whatever the sea level, so the first stop becomes location 0 in
            // CreateGradientMap and the gradient starts at the bottom texel.
            for (int i = 0; i < BelowSeaLevelLandStopLocationRatios.Length; ++i)
            {
                GradientStops[i] = TerraColors[i];
                GradientLocations[i] = MathHelper.Lerp(-1f, seaLevel, BelowSeaLevelLandStopLocationRatios[i]);
            }

            // i continues from the below-sea count; subtracting that count indexes the above-sea
            // ratios from 0, so i = 2 reads ratio 0.02.
            for (int i = BelowSeaLevelLandStopLocationRatios.Length; i < TerraColors.Length; ++i)
            {
                GradientStops[i] = TerraColors[i];
                // Lerp(seaLevel, 1, r) = seaLevel + (1 - seaLevel) * r; with seaLevel 0.2 and r
                // 0.25 the stop lands at 0.4.
                GradientLocations[i] = MathHelper.Lerp(seaLevel, 1f,
                                                       AboveSeaLevelLandStopLocationRatios[i -
                                                                                BelowSeaLevelLandStopLocationRatios
                                                                                    .Length]);
            }

            return CreateGradientMap();
        }

        /// <summary>
        /// Same placement as GenerateTerraColorGradientMap with TerraSpeculars as the values; the
        /// loops are bounded by TerraColors.Length and read TerraSpeculars, which is why the two
        /// palettes must be equally long.
        /// </summary>
        private static Texture2D GenerateTerraSpecularGradientMap(float seaLevel)
        {
            // Bound by TerraColors.Length, not TerraSpeculars.Length; the equal lengths keep this
            // within range.
            GradientStops = new Vector4[TerraColors.Length];
            GradientLocations = new float[TerraColors.Length];

            for (int i = 0; i < BelowSeaLevelLandStopLocationRatios.Length; ++i)
            {
                GradientStops[i] = TerraSpeculars[i];
                GradientLocations[i] = MathHelper.Lerp(-1f, seaLevel, BelowSeaLevelLandStopLocationRatios[i]);
            }

            for (int i = BelowSeaLevelLandStopLocationRatios.Length; i < TerraColors.Length; ++i)
            {
                GradientStops[i] = TerraSpeculars[i];
                GradientLocations[i] = MathHelper.Lerp(seaLevel, 1f,
                                                       AboveSeaLevelLandStopLocationRatios[i -
                                                                                BelowSeaLevelLandStopLocationRatios
                                                                                    .Length]);
            }

            return CreateGradientMap();
        }

        /// <summary>
        /// Ocean counterpart. With seaLevel 0 the heights are -1, -0.22, 0, 0.21, 0.24, 0.29, 0.34,
        /// 0.42, i.e. 0, 0.39, 0.5, 0.605, 0.62, 0.645, 0.67, 0.71 in [0, 1].
        /// </summary>
        private static Texture2D GenerateOceanColorGradientMap(float seaLevel)
        {
            GradientStops = new Vector4[OceanColors.Length];
            GradientLocations = new float[OceanColors.Length];

            for (int i = 0; i < BelowSeaLevelOceanStopLocationRatios.Length; ++i)
            {
                GradientStops[i] = OceanColors[i];
                GradientLocations[i] = MathHelper.Lerp(-1f, seaLevel, BelowSeaLevelOceanStopLocationRatios[i]);
            }

            // Starts at 3, so the above-sea loop reads ratios 0 through 4 for palette entries 3
            // through 7.
            for (int i = BelowSeaLevelOceanStopLocationRatios.Length; i < OceanColors.Length; ++i)
            {
                GradientStops[i] = OceanColors[i];
                GradientLocations[i] = MathHelper.Lerp(seaLevel, 1f,
                                                       AboveSeaLevelOceanStopLocationRatios[i -
                                                                                BelowSeaLevelOceanStopLocationRatios
                                                                                    .Length]);
            }

            return CreateGradientMap();
        }

        /// <summary>
        /// Same placement as GenerateOceanColorGradientMap, bounded by and read from
        /// OceanSpeculars.
        /// </summary>
        private static Texture2D GenerateOceanSpecularGradientMap(float seaLevel)
        {
            GradientStops = new Vector4[OceanSpeculars.Length];
            GradientLocations = new float[OceanSpeculars.Length];

            for (int i = 0; i < BelowSeaLevelOceanStopLocationRatios.Length; ++i)
            {
                GradientStops[i] = OceanSpeculars[i];
                GradientLocations[i] = MathHelper.Lerp(-1f, seaLevel, BelowSeaLevelOceanStopLocationRatios[i]);
            }

            for (int i = BelowSeaLevelOceanStopLocationRatios.Length; i < OceanSpeculars.Length; ++i)
            {
                GradientStops[i] = OceanSpeculars[i];
                GradientLocations[i] = MathHelper.Lerp(seaLevel, 1f,
                                                       AboveSeaLevelOceanStopLocationRatios[i -
                                                                                BelowSeaLevelOceanStopLocationRatios
                                                                                    .Length]);
            }

            return CreateGradientMap();
        }

        /// <summary>
        /// Rasterizes the current GradientStops and GradientLocations into a 1-wide, 256-tall Color
        /// texture by walking the [0, 1] range one texel at a time and blending linearly between
        /// the two stops around each sample. Stops must ascend. The segment index only moves
        /// forward, one segment at a time.
        /// </summary>
        private static Texture2D CreateGradientMap()
        {
            var gradient = new Color[GradientMapYResolution];
            // The extra slot holds a copy of the last color, placed at 1.1. Once the walk passes
            // the last real stop, it blends that color with itself, so the top of the texture is
            // flat.
            var stopColors = new Color[GradientStops.Length + 1]; // plus one because of wrap around lerping
            float[] stopLocations = new float[GradientLocations.Length + 1]; // plus one because of wrap around lerping

            // Map to [0, 1]
            for (int i = 0; i < GradientLocations.Length; i++)
                stopLocations[i] = (GradientLocations[i] + 1) * .5f;

            // 1.1 lies above any sample the loop can reach (at most 255/256), so the final segment
            // is never left and upperIndex stays inside the arrays.
            stopLocations[stopLocations.Length - 1] = 1.1f; // lerping, wraparound

            for (int i = 0; i < stopColors.Length - 1; i++)
                stopColors[i] = new Color(GradientStops[i]);

            // With the ocean stops at seaLevel 0, the last real stop is 0.71, so texels from about
            // 182 up blend the last color with this copy and stay that color.
            stopColors[stopColors.Length - 1] = stopColors[stopColors.Length - 2]; // wrap around texture

            // Sample locations are i/256 for i from 0 to 255; the top texel samples 0.99609375,
            // never 1.
            float locationIncrease = 1f / GradientMapYResolution;
            float location = 0f;

            int lowerIndex = 0;
            int upperIndex = 1;
            // Precomputes 1 / segment length so each texel needs a multiply instead of a divide;
            // it is recomputed whenever the segment changes.
            float locationDiffReciprocal = 1f / (stopLocations[upperIndex] - stopLocations[lowerIndex]);
            for (int i = 0; i < gradient.Length; i++)
            {
                // t is the sample's fraction of the current segment. With stops at 0 and 0.375,
                // texel 48 (location 0.1875) gets t = 0.5, halfway between the first two colors.
                // Color.Lerp works on the byte channels of both colors, alpha included.
                gradient[i] = Color.Lerp(stopColors[lowerIndex], stopColors[upperIndex],
                                         (location - stopLocations[lowerIndex]) * locationDiffReciprocal);

                location += locationIncrease;

                // The check comes after the color is written and the location advanced, so the
                // next texel is already tested against the new position. A texel landing exactly
                // on a stop still uses the lower segment with t = 1, which is that stop's color.
                if (location > stopLocations[upperIndex])
                {
                    ++lowerIndex;
                    ++upperIndex;
                    locationDiffReciprocal = 1f / (stopLocations[upperIndex] - stopLocations[lowerIndex]);
                }
            }

            // One texel wide: the shader can look up a color from a single coordinate along the
            // 256-texel height. The texture is created on ClientManager.Device, so the device must
            // exist before any gradient generator runs.
            var gradientMap = new Texture2D(ClientManager.Device, 1,
                                            GradientMapYResolution, false,
                                            SurfaceFormat.Color);
            // SetData fills the whole texture, since the array holds exactly width 1 times height
            // 256 texels.
            gradientMap.SetData(gradient);

            return gradientMap;
        }


        #endregion

    }
}
