/*
 * Builds and stores the named ConeData presets used by the cone system, each from a noise pattern
 * name, a BlendType and a fixed list of numeric and vector arguments. All nineteen are public
 * static fields assigned only inside Initialize, so they stay null until it runs and are replaced
 * with new objects on each later call. Several presets are variations of another: three share one
 * set of locals, some are copies that change a single argument, and GrowthRayDistort reads values
 * back from GrowthRay, which fixes their order. Eight presets use BlendType.Distortion and the
 * other eleven BlendType.Additive.
 */
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Data;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using Microsoft.Xna.Framework;

namespace CydeTia.Graphics.ThreeDimensional.ConeSystem
{
    /// <summary>
    /// The fields are plain writable statics with no static constructor, so any code may replace a
    /// preset after Initialize, and readers see whatever instance is stored at the moment they
    /// read.
    /// </summary>
    public static class ConeDataManager
    {
        public static ConeData Distort;
        public static ConeData Wave;
        public static ConeData AbsorbTime;
        public static ConeData AbsorbLight;
        public static ConeData EnergyFlux;
        public static ConeData Sparks;

        /// <summary>
        /// Like the group above, these are null until Initialize has run at least once.
        /// </summary>
        public static ConeData EnergyLash;
        public static ConeData GeminiLash;
        public static ConeData CargoLoader;
        public static ConeData RepulseField;
        public static ConeData GravityFieldHeavy;
        public static ConeData GravityFieldMedium;
        public static ConeData TractorBeamRipple;
        public static ConeData GrowthRay;
        public static ConeData GrowthRayDistort;
        public static ConeData FragilityField;
        public static ConeData MartyrField;
        public static ConeData StealthDetect;
        public static ConeData Solid;

        /// <summary>
        /// Every call constructs fresh instances; references copied elsewhere before a repeat call
        /// keep pointing at the earlier objects.
        /// </summary>
        public static void Initialize()
        {
            // Distort and TractorBeamRipple pass identical arguments except the blend type,
            // Additive here and Distortion there.
            Distort = new ConeData(
                "Ridge",
                BlendType.Additive,
                1.5f,
                1f,
                0.75f,
                1f,
                2.0934f,
                0.5f,
                1f,
                new Vector4(0.9f, 0.975f, 1f, 1f),
                Vector4.Zero,
                new Vector3(1f, 1f, 1f),
                new Vector3(0, 0, 0),
                -1f,
                -1f,
                0.5f);

            // Wave and AbsorbTime both use the "Wave" pattern with distortion blending, the same
            // (5, 1, 1) vector and final 0.285; Wave passes 12 where AbsorbTime passes 24, and -8
            // where it passes 8.
            Wave = new ConeData(
                "Wave",
                BlendType.Distortion,
                12,
                0.75f,
                0.75f,
                1f,
                2f,
                0.5f,
                1f,
                new Vector4(0.98f, 0.56f, 0.27f, 0.5f),
                new Vector4(0.18f, 0.46f, 0.57f, 0f),
                new Vector3(5f, 1f, 1f),
                new Vector3(0, 0, 0),
                1f,
                -8f,
                0.285f);

            AbsorbTime = new ConeData(
                "Wave",
                BlendType.Distortion,
                24,
                1f,
                0f,
                1f,
                1f,
                1f,
                1f,
                new Vector4(1f, 1f, 1f, 1f),
                new Vector4(0, 0, 0, 0),
                new Vector3(5f, 1f, 1f),
                new Vector3(0, 0, 0),
                1f,
                8f,
                0.285f);

            // AbsorbLight shares AbsorbTime's colours, vectors and last argument but uses the
            // "DoubleWave" pattern with 12, 0.25, 8 and 12 in place of AbsorbTime's values.
            AbsorbLight = new ConeData(
                "DoubleWave",
                BlendType.Distortion,
                12f,
                0.25f,
                0f,
                1f,
                8f,
                1f,
                1f,
                new Vector4(1f, 1f, 1f, 1f),
                new Vector4(0, 0, 0, 0),
                new Vector3(5f, 1f, 1f),
                new Vector3(0, 0, 0),
                1f,
                12f,
                0.285f);

            // EnergyFlux and Sparks share the pattern, blend type, the (135, 1314, 9895) vector
            // and the 0.4 and 0.9 arguments; they differ in the counts 3 versus 15, 2.5 versus 5,
            // 5 versus 3, their colours and the final argument.
            EnergyFlux = new ConeData(
                "Ridge",
                BlendType.Additive,
                3,
                2.5f,
                1.5f,
                1f,
                0.4f,
                0.9f,
                5f,
                new Vector4(1f, 1f, 1f, 0.9f),
                new Vector4(1f, 1f, 1f, 0f),
                new Vector3(1f, 1f, 1f),
                new Vector3(135f, 1314f, 9895f),
                1f,
                0f,
                0.8f);

            Sparks = new ConeData(
                "Ridge",
                BlendType.Additive,
                15,
                5f,
                1.5f,
                1f,
                0.4f,
                0.9f,
                3f,
                new Vector4(0.6f, 0.95f, 0.96f, 0.9f),
                new Vector4(0.6f, 0.95f, 0.96f, 0f),
                new Vector3(1f, 1f, 1f),
                new Vector3(135f, 1314f, 9895f),
                1f,
                0f,
                0.175f);

            {
                int frequency = 4;
                float contrast = 1f;
                float brightness = 1f;
                float persistence = 1f;
                float lacunarity = 2.01f;
                float quadrantFrequency = 0.5f;
                float quadrantMaxPercentage = 4.95f;
                
                // The three lash presets take the same locals and vectors and differ only in their
                // two colours; in each pair the second colour equals the first with its fourth
                // component set to zero.
                EnergyLash = new ConeData(
                    "Ridge",
                    BlendType.Additive,
                    frequency,
                    contrast,
                    brightness,
                    persistence,
                    lacunarity,
                    quadrantFrequency,
                    quadrantMaxPercentage,
                    new Vector4(1f, 1f, 0.75f, 1f),
                    new Vector4(1f, 1f, 0.75f, 0f),
                    new Vector3(4f, 1f, 1f),
                    new Vector3(23f, 14f, 82f),
                    0.1f,
                    -0.35f,
                    -0.15f);

                GeminiLash = new ConeData(
                    "Ridge",
                    BlendType.Additive,
                    frequency,
                    contrast,
                    brightness,
                    persistence,
                    lacunarity,
                    quadrantFrequency,
                    quadrantMaxPercentage,
                    new Vector4(0.5f, 1f, 1f, 1f),
                    new Vector4(0.5f, 1f, 1f, 0f),
                    new Vector3(4f, 1f, 1f),
                    new Vector3(23f, 14, 82f),
                    0.1f,
                    -0.35f,
                    -0.15f);

                CargoLoader = new ConeData(
                    "Ridge",
                    BlendType.Additive,
                    frequency,
                    contrast,
                    brightness,
                    persistence,
                    lacunarity,
                    quadrantFrequency,
                    quadrantMaxPercentage,
                    new Vector4(0.55f, 1f, 0.65f, 1f),
                    new Vector4(0.55f, 1f, 0.65f, 0f),
                    new Vector3(4f, 1f, 1f),
                    new Vector3(23f, 14f, 82f),
                    0.1f,
                    -0.35f,
                    -0.15f);
            }

            // RepulseField and GravityFieldHeavy are identical apart from the sign of the
            // fifteenth argument, -12 here against 12 there.
            RepulseField = new ConeData(
                "Wave",
                BlendType.Distortion,
                16f,
                1f,
                0f,
                1f,
                1f,
                1f,
                1f,
                Vector4.One,
                Vector4.Zero,
                Vector3.One,
                Vector3.One,
                1f,
                -12f,
                0f);

            GravityFieldHeavy = new ConeData(
                "Wave",
                BlendType.Distortion,
                16f,
                1f,
                0f,
                1f,
                1f,
                1f,
                1f,
                Vector4.One,
                Vector4.Zero,
                Vector3.One,
                Vector3.One,
                1f,
                12f,
                0f);

            // GravityFieldMedium matches GravityFieldHeavy except that its fourth argument is 0.5
            // instead of 1.
            GravityFieldMedium = new ConeData(
                "Wave",
                BlendType.Distortion,
                16f,
                0.5f,
                0f,
                1f,
                1f,
                1f,
                1f,
                Vector4.One,
                Vector4.Zero,
                Vector3.One,
                Vector3.One,
                1f,
                12f,
                0f);

            // Same arguments as Distort except for BlendType.Distortion.
            TractorBeamRipple = new ConeData(
                "Ridge",
                BlendType.Distortion,
                1.5f,
                1f,
                0.75f,
                1f,
                2.0934f,
                0.5f,
                1f,
                new Vector4(0.9f, 0.975f, 1f, 1f),
                Vector4.Zero,
                new Vector3(1f, 1f, 1f),
                new Vector3(0, 0, 0),
                -1f,
                -1f,
                0.5f);

            {
                int frequency = 36;
                float contrast = 1f;
                float brightness = 1f;
                float persistence = 1f;
                float lacunarity = 12f;
                float quadrantFrequency = 1f;
                float quadrantMaxPercentage = 20f;

                // GrowthRay passes 36 both as frequency and, negated, as the fifteenth argument.
                GrowthRay = new ConeData(
                    "DoubleWave",
                    BlendType.Additive,
                    frequency,
                    contrast,
                    brightness,
                    persistence,
                    lacunarity,
                    quadrantFrequency,
                    quadrantMaxPercentage,
                    new Vector4(0.52f, 1f, 0.845f, 1f),
                    Vector4.Zero,
                    Vector3.One,
                    Vector3.One,
                    1f,
                    -36f,
                    0f);

                // Three arguments are read from GrowthRay's InitialFrequency, Lacunarity and
                // NoiseShiftSpeed, so this must stay after GrowthRay's assignment; placed earlier,
                // the first call would dereference a null field and later calls would read the
                // previous instance.
                GrowthRayDistort = new ConeData(
                    "DoubleWave",
                    BlendType.Distortion,
                    GrowthRay.InitialFrequency,
                    0.5f,
                    0.5f,
                    1f,
                    GrowthRay.Lacunarity,
                    1f,
                    1f,
                    Vector4.One,
                    Vector4.Zero,
                    Vector3.One,
                    Vector3.One,
                    1f,
                    GrowthRay.NoiseShiftSpeed,
                    0f);
            }

            // The only preset built on the "FBM" pattern.
            FragilityField = new ConeData(
                "FBM",
                BlendType.Additive,
                1.25f,
                1f,
                1f,
                1f,
                2.1f,
                0.6f,
                3f,
                new Vector4(1f, 1f, 1f, 0.666f),
                new Vector4(1f, 1f, 1f, 0f),
                Vector3.One,
                Vector3.Zero,
                1f,
                0f,
                1.5f);

            // MartyrField is the one preset whose fourth argument is zero; its colour pair follows
            // the same fourth-component-zero pattern as the lash presets.
            MartyrField = new ConeData(
                "Wave",
                BlendType.Additive,
                64f,
                0f,
                1.25f,
                8f,
                8f,
                1f,
                24f,
                new Vector4(1f, 1f, 1f, 0.04f),
                new Vector4(1f, 1f, 1f, 0f),
                Vector3.One,
                Vector3.Zero,
                1f,
                10f,
                0f);

            // StealthDetect passes 100 as its third argument, the largest value any preset uses in
            // that position.
            StealthDetect = new ConeData(
                "Wave",
                BlendType.Additive,
                100f,
                1f,
                1f,
                1f,
                1f,
                1f,
                30f,
                Vector4.One,
                Vector4.Zero,
                Vector3.One,
                Vector3.Zero,
                1f,
                -40f,
                0f);

            // Solid is the only preset whose two colour vectors are both Vector4.One; every other
            // preset's second colour is zero or has a zero fourth component.
            Solid = new ConeData(
                "Solid",
                BlendType.Additive,
                1f,
                1f,
                1f,
                1f,
                1f,
                1f,
                1f,
                Vector4.One,
                Vector4.One,
                Vector3.One,
                Vector3.Zero,
                1f,
                0f,
                0f);
        }
    }
}
