/*
 * A static set of shared particle emitter presets, built once by Initialize from the particle
 * sprite sheet's named animations. Initialize must run after SpriteSheetManager.ParticleSheet is
 * loaded, because every preset looks up its animation by key and a missing key makes the
 * dictionary throw. The P_ fields all use the Pipe type, the C_ fields Circle, the S_ fields
 * Sphere, F_ShipBreaks_Generic uses Friction and F_ShipBreaks_NoGraphic uses Circle. Traffic uses
 * its own Traffic type and carries a second animation.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CydeTia.Graphics;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem
{
    public static class EmitterManager
    {
        public static Emitter P_ShipTurn_Generic;
        public static Emitter P_ShipAfterburner_Generic;

        public static Emitter P_Null;
    
        public static Emitter C_ShipAfterburner_Distortion;
        public static Emitter C_SineShotTrail;
        public static Emitter C_Overheat;
        public static Emitter C_OverheatAdditive;
        public static Emitter C_SageSurge;
        public static Emitter C_SageSparkle;
        public static Emitter C_SageSparkleDistort;
        public static Emitter C_DarkMatter;
        public static Emitter C_AfterImage;

        public static Emitter F_ShipBreaks_Generic;
        public static Emitter F_ShipBreaks_NoGraphic;

        public static Emitter S_Overload;
        public static Emitter S_PowerUp;

        public static Emitter Traffic;

        public static void Initialize()
        {
            // Short alias for the sheet's animation table, used by all but the Traffic preset.
            Dictionary<string, AnimationData2D> particleAnims = SpriteSheetManager.ParticleSheet.Animations;

            // The long constructor takes the numeric ranges and four colours before the type,
            // animation and blend type. The short one used below starts with the type, animation
            // and blend type.
            P_ShipTurn_Generic             = new Emitter(0f, 1f, 0.85f, 1f, 0f, MathHelper.Pi, 0.045f, 0.08f, 0f, 1f, 1.35f, 1f, 2f, 4f, 6f, new Color(255, 255, 255, 80), new Color(255, 255, 255, 120), new Color(200, 200, 200, 0), new Color(120, 120, 120, 0), 8.0f, 8.0f, EmitterType.Pipe, 0f, 1f, 0f, particleAnims["smoke"], BlendType.Alpha, 0.25f);
            P_ShipAfterburner_Generic       = new Emitter(0f, 1f, 0.825f, 1f, 0.15f, MathHelper.Pi, -4f, 4f, 0.5f, 0.375f, 0.525f, 1f, 1.5f, 5f, 6.75f, new Color(255, 255, 255, 95), new Color(255, 255, 255, 145), new Color(200, 200, 200, 0), new Color(120, 120, 120, 0), 8.0f, 8.0f, EmitterType.Pipe, 0f, 1f, 0f, particleAnims["smoke"], BlendType.Additive, 0.25f);

            // Same arguments as P_ShipAfterburner_Generic except that the two 8.0f values become
            // float.MaxValue.
            P_Null = new Emitter(0f, 1f, 0.825f, 1f, 0.15f, MathHelper.Pi, -4f, 4f, 0.5f, 0.375f, 0.525f, 1f, 1.5f, 5f, 6.75f, new Color(255, 255, 255, 95), new Color(255, 255, 255, 145), new Color(200, 200, 200, 0), new Color(120, 120, 120, 0), float.MaxValue, float.MaxValue, EmitterType.Pipe, 0f, 1f, 0f, particleAnims["smoke"], BlendType.Additive, 0.25f);

            C_ShipAfterburner_Distortion   = new Emitter(12f, 13f, -30f, -38f, 0f, MathHelper.Pi, 0.045f, 0.08f, 0f, 1f, 1.5f, 8.225f, 24.935f, 12.333f, 21.925f, new Color(255, 255, 255, 120), new Color(255, 255, 255, 180), new Color(200, 200, 200, 0), new Color(120, 120, 120, 0), 8.0f, 8.0f, EmitterType.Circle, MathHelper.Pi, 1f, 0f, particleAnims["circle"], BlendType.Additive, 0.25f);
            // Uses only sub-animation 0 of "starSmall" rather than the whole animation.
            C_SineShotTrail                = new Emitter(                                    EmitterType.Circle, particleAnims["starSmall"].SubAnimation(0), BlendType.Additive, 0f, 1f, 0f, 1f, 1f, 1f, 1f, 1f, 0.25f);
            C_Overheat                     = new Emitter(                                    EmitterType.Circle,  particleAnims["smoke"]                   , BlendType.Alpha   , MathHelper.Pi, 1f, 0f, 1f, 1f, 1f, 1f, 1f, 0.25f);
            // Must follow the construction of C_Overheat. The clone then gets the Additive blend
            // type while the source keeps Alpha.
            C_OverheatAdditive             = C_Overheat.Clone();
            C_OverheatAdditive.BlendType = BlendType.Additive;
            C_SageSurge                    = new Emitter(                                    EmitterType.Circle,  particleAnims["atom"]                    , BlendType.Additive, MathHelper.Pi, 1f, 0f, 1f, 1f, 1f, 1f, 1f, 0.25f);
            C_SageSparkle                  = new Emitter(                                    EmitterType.Circle,  particleAnims["glitter"]                 , BlendType.Additive, MathHelper.Pi, 1f, 0f, 1f, 1f, 1f, 1f, 1f, 0.25f);
            // Same pattern: a clone of C_SageSparkle that only switches the blend type to
            // Distortion.
            C_SageSparkleDistort           = C_SageSparkle.Clone();
            C_SageSparkleDistort.BlendType = BlendType.Distortion;
            // This value goes in the last argument, where most short-form presets pass 0.25f.
            float radius = 1f;
            C_DarkMatter                   = new Emitter(                                    EmitterType.Circle,  particleAnims["circle"]                  , BlendType.Additive, MathHelper.TwoPi, 1f, 0f, 1, 1, 1, 1, 1, radius);
            C_AfterImage                   = new Emitter(                                    EmitterType.Circle,  particleAnims["sageCircle"]              , BlendType.Additive, MathHelper.TwoPi, 1f, 0f, 1, 1, 1, 1, 1, 0.25f);

            F_ShipBreaks_Generic           = new Emitter(0f, 1f, 0.25f, 0.75f, 0f, MathHelper.Pi, -2f, 2f, 0.25f, 1f, 1.35f, 0.1f, 0.2f, 0.3f, 0.5f, new Color(255, 255, 255, 30), new Color(255, 255, 255, 45), new Color(200, 200, 200, 0), new Color(120, 120, 120, 0), 8, 8, EmitterType.Friction, MathHelper.Pi, 3f, 0f, particleAnims["smoke"], BlendType.Distortion, 0.25f);
            // Compared with F_ShipBreaks_Generic, most ranges are set to MathUtil.Epsilon, the
            // pair of 8 values becomes float.MaxValue and the type is Circle instead of Friction.
            F_ShipBreaks_NoGraphic         = new Emitter(     MathUtil.Epsilon, MathUtil.Epsilon, 0.25f, 0.75f, 0f, MathHelper.Pi, -2f, 2f, 0.25f, MathUtil.Epsilon, MathUtil.Epsilon, MathUtil.Epsilon, MathUtil.Epsilon, MathUtil.Epsilon, MathUtil.Epsilon, new Color(255, 255, 255, 30), new Color(255, 255, 255, 45), new Color(200, 200, 200, 0), new Color(120, 120, 120, 0), float.MaxValue, float.MaxValue, EmitterType.Circle, MathHelper.Pi, 3f, 0f, particleAnims["smoke"], BlendType.Distortion, 0.25f);

            S_Overload                     = new Emitter(                                              EmitterType.Sphere, particleAnims["inky"]         , BlendType.Additive, MathHelper.Pi, 1f, 0f, 2f, 4f, 1f, 2.5f, 1f, 0.25f);
            S_PowerUp                      = new Emitter(                                              EmitterType.Sphere, particleAnims["starMedium"]   , BlendType.Additive, MathHelper.Pi, 1f, 0f, 1f, 1f, 1f, 1f, 1f, 0.375f);

            float radiusEffect = 0f;
            // Reads the same animation table directly and uses an object initializer to add "carE"
            // as SecondAnimation next to "carC".
            Traffic                        = new Emitter(                                              EmitterType.Traffic , SpriteSheetManager.ParticleSheet.Animations["carC"], BlendType.Alpha, MathHelper.TwoPi, 1f, 0f, 1, 1, 1, 1, 1, radiusEffect) { SecondAnimation = SpriteSheetManager.ParticleSheet.Animations["carE"] };
        }
    }
}
