/*
 * Animates one UIControl in and out: eight SmartParams, each with one spline delta from an initial
 * to a final value, drive position, size, RGB colour and alpha. The constructor registers the
 * control with Main and builds the params; each Update copies their current values into Main's
 * display rectangle, foreground colour and alpha multiplier before the base update. Setting
 * TransitionOut flips the predicate that every spline receives.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.GUI.Controls;
using CydeTia.Util.SmartParams;

namespace CydeTia.GUI.Controls
{
    public class TransitionFrame : UIFrame
    {
        /// <summary>
        /// Values are unbounded; R, G and B start from Color bytes, so they live on a 0 to 255
        /// scale.
        /// </summary>
        public SmartParam X, Y, SX, SY, R, G, B, A;
        public bool TransitionOut = false;
        public bool IsFinished = false;

        public TransitionFrame(UIControl control, float inTime, float outTime, Vector2 initPos, Vector2 finalPos, Vector2 initScale, Vector2 finalScale, Color initColor, Color finalColor, float initAlpha, float finalAlpha)
        {
            // The child fills Main's unit rectangle; Update moves Main, not the child.
            Main.AddUIControl(0, 0, 1, 1, control);
            X = new SmartParam(initPos.X, float.MinValue, float.MaxValue);
            Y = new SmartParam(initPos.Y, float.MinValue, float.MaxValue);
            SX = new SmartParam(initScale.X, float.MinValue, float.MaxValue);
            SY = new SmartParam(initScale.Y, float.MinValue, float.MaxValue);
            R = new SmartParam(initColor.R, float.MinValue, float.MaxValue);
            G = new SmartParam(initColor.G, float.MinValue, float.MaxValue);
            B = new SmartParam(initColor.B, float.MinValue, float.MaxValue);
            A = new SmartParam(initAlpha, float.MinValue, float.MaxValue);
            // Each delta spans final minus initial, e.g. initPos.X 0.2 and finalPos.X 0.5 give
            // 0.3; the lambda reads TransitionOut on each call, so setting it later reaches every
            // spline.
            X.AddDelta(new PD_Spline(0, finalPos.X - initPos.X, inTime, 0, outTime, null, () => { return !TransitionOut; }, false));
            Y.AddDelta(new PD_Spline(0, finalPos.Y - initPos.Y, inTime, 0, outTime, null, () => { return !TransitionOut; }, false));
            SX.AddDelta(new PD_Spline(0, finalScale.X - initScale.X, inTime, 0, outTime, null, () => { return !TransitionOut; }, false));
            SY.AddDelta(new PD_Spline(0, finalScale.Y - initScale.Y, inTime, 0, outTime, null, () => { return !TransitionOut; }, false));
            R.AddDelta(new PD_Spline(0, finalColor.R - initColor.R, inTime, 0, outTime, null, () => { return !TransitionOut; }, false));
            G.AddDelta(new PD_Spline(0, finalColor.G - initColor.G, inTime, 0, outTime, null, () => { return !TransitionOut; }, false));
            B.AddDelta(new PD_Spline(0, finalColor.B - initColor.B, inTime, 0, outTime, null, () => { return !TransitionOut; }, false));
            A.AddDelta(new PD_Spline(0, finalAlpha - initAlpha, inTime, 0, outTime, null, () => { return !TransitionOut; }, false));
        }
        override public void Update()
        {
            // Only X is checked, so X alone decides when IsFinished becomes true.
            IsFinished = X.InDefaultState();
            RectangleF dispRect = new RectangleF(
                X,
                Y,
                SX,
                SY);

            Main.UpdateDisplayRect(dispRect);
            // Channels are truncated to byte; alpha is applied separately through
            // SetAlphaMultiplier.
            Main.SetForegroundColor(new Color((byte)(float)R, (byte)(float)G, (byte)(float)B));
            SetAlphaMultiplier(A);
            base.Update();
        }
    }
}
