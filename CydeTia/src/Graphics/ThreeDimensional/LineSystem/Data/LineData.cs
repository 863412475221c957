/*
 * Holds the per-kind settings for a textured line: its animation, scroll speed, blend, fade time,
 * U stretch and width.
 */
using CydeTia.GUI;
using CydeTia.Gameplay;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.GUI;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Graphics.ThreeDimensional.LineSystem.Data
{
    public class LineData
    {
        public const float DefaultLineWidth = 12;

        public string AnimationName;

        public float ShiftSpeed;
        public BlendType Blend;
        public float FadeTime;

        public float UStretch;
        
        public float DefaultWidth;  //Width of the line at current scaling on ships
        public float WidthMultiplier;

        public LineData(string animationName, float shiftSpeed = 3.0f, float defaultWidth = DefaultLineWidth, float uStretch = 1f, 
            BlendType blend = BlendType.Additive, float fadeTime = 0.2f)
        {
            AnimationName = animationName;

            ShiftSpeed = shiftSpeed;
            Blend = blend;
            FadeTime = fadeTime;

            UStretch = uStretch;
            DefaultWidth = defaultWidth;

            // The width relative to the 12-unit default. For example, a default width of 24 gives
            // 2, and of 6 gives 0.5.
            WidthMultiplier = DefaultWidth / DefaultLineWidth;
        }
    }
}
