/*
 * Shows a HUD pip that shifts toward red and pulses as a statistic moves into a critical range.
 * The control holds one UIBar, and its overrides pass layout, manager registration, hiding and
 * alpha changes to that bar before calling the base control. Update is meant to run every frame.
 * It works out a 0–1 target from Stat, eases T toward that target, tints the bar between
 * InactiveColor and ActiveColor by T, and scales the bar's alpha by a cosine whose speed and depth
 * both grow with T.
 */
using System.Linq;
using Microsoft.Xna.Framework;

using CydeTia.Gameplay;
using CydeTia.GUI;
using CydeTia.Graphics;
using CydeTia.Graphics.TwoDimensional.GUI;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Util;
using CydeTia.GameStateManagement.Screens.UIScreens;

namespace CydeTia.GUI.Controls
{
    public class UIHudPip : UIControl
    {
        public static Color InactiveColor = UIThemes.HUD.BorderTint;
        public static Color ActiveColor = new Color(255, 0, 0, 255);

        public UIBar Pip;
        public Statistic Stat;
        /// <summary>
        /// Set from the int constructor argument. A value of 1 chooses the "above Max" mode in
        /// Update; any other value chooses the "below Max" mode.
        /// </summary>
        public float CriticalRatio;

        public const float MaxFrequency = 0.45f;
        public const float MaxAmplitude = 0.4f;

        public float Theta;
        public float T;

        public UIHudPip(Alignment alignment, Statistic statistic, int criticalRatio)
        {
            Pip = new UIBar(alignment, BlendType.Alpha, "hudPip", UIThemes.HUD.BorderTint, UIThemes.HUD.BorderTint, 
                0, 1, 1);
            Stat = statistic;
            CriticalRatio = criticalRatio;
            // The wrapper has no rectangles of its own. Update tints Pip.UIRectData[0] instead.
            UIRectData = new VertexUIRect[] { };
        }

        public override void Update()
        {
            float target;

            // Example for mode 1: with Max 100, AbsoluteMax 150 and Current 125, the target is
            // 25/50 = 0.5. Example for the other mode: with Max 100, Min 0 and Current 25, the
            // target is 75/100 = 0.75. Both results are clamped to the range 0 to 1.
            if (CriticalRatio == 1)
            {
                target = MathHelper.Clamp((Stat.Current - Stat.Max) / (Stat.AbsoluteMax - Stat.Max), 0, 1);
            }

            else
            {
                target = MathHelper.Clamp((Stat.Max - Stat.Current) / (Stat.Max - Stat.Min), 0, 1);
            }

            // Moves T part of the way toward the target on each update, with the fraction taken
            // from a 0.125 stiffness and the time step, so the pip fades between states instead of
            // jumping.
            T += (target - T) * MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(0.125f, ClientManager.TS);
            Pip.UIRectData[0].Tint = Color.Lerp(InactiveColor, ActiveColor, T);
            // The phase advances faster as T grows, up to MaxFrequency per unit of time step. At T
            // = 0 it stops advancing.
            Theta += MathHelper.Lerp(0, MaxFrequency, T) * ClientManager.TS;

            float amplitude = MathHelper.Lerp(0, MaxAmplitude, T);
            // The factor is cos·a + (1 − a), so it swings between 1 − 2a and 1. At T = 1, a is 0.4
            // and the alpha pulses between 0.2 and 1.0 of the tinted alpha. At T = 0 the factor
            // stays at 1.
            Pip.UIRectData[0].Tint.A = (byte)(Pip.UIRectData[0].Tint.A * (System.Math.Cos(Theta) * amplitude + (1 - amplitude)));

        }

        /// <summary>
        /// This override and the ones below act on Pip first and then on the base control, so the
        /// bar tracks the wrapper's rectangle, registration, visibility and alpha.
        /// </summary>
        public override void UpdateDisplayRect(RectangleF rect)
        {
            Pip.UpdateDisplayRect(rect);
            base.UpdateDisplayRect(rect);
        }

        public override void AddControlToManager()
        {
            Pip.AddControlToManager();
            base.AddControlToManager();
        }

        public override void RemoveControlFromManager()
        {
            Pip.RemoveControlFromManager();
            base.RemoveControlFromManager();
        }

        public override void Hide()
        {
            Pip.Hide();

            base.Hide();
        }

        public override void SetAlphaMultiplier(float multiplier)
        {
            Pip.SetAlphaMultiplier(multiplier);

            base.SetAlphaMultiplier(multiplier);
        }
    }
}
