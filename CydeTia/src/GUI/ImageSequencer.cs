/*
 * Keeps a stack of full-screen TransitionFrames, such as images and colour fades, and draws them
 * over the scene with black letterboxing. Initialize must run first; it loads the solid texture
 * and builds the backing and the four letterbox quads. AddImage pushes a frame and tells the
 * previous top frame to transition out. Draw runs each frame. It drops finished frames, sets the
 * backing and letterbox alpha from the summed frame alphas, sizes the backing to the newest frame,
 * fills the rest of the screen with bars, and then draws the frames. ShakeScreen chains shrinking,
 * alternating offsets onto the newest frame's position.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Gameplay;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Util;
using CydeTia.Gameplay.Managers;
using CydeTia.Util.SmartParams;

namespace CydeTia.GUI
{
    public static class ImageSequencer
    {
        /// <summary>
        /// Ordered oldest first. The last entry is ActiveImage and is drawn on top.
        /// </summary>
        static List<TransitionFrame> Images = new List<TransitionFrame>();
        static Texture2D SolidTexture;
        static UITexture Backing;

        static UITexture TopLetterBox, BottomLetterBox, LeftLetterBox, RightLetterBox;

        public static void Initialize()
        {
            SolidTexture = ClientManager.Game.Content.Load<Texture2D>("Textures\\Images\\solid");
            Backing = new UITexture(SolidTexture, Alignment.Center, true, false);
            Backing.Tint = Color.Black;
            // Rectangles here are given as left, top, width and height in a space running from −1
            // to 1 with y pointing up, so this one covers the whole screen.
            Backing.UpdateDisplayRect(new RectangleF(-1, 1, 2, 2));
            TopLetterBox = new UITexture(SolidTexture, Alignment.Stretch, true, false);
            TopLetterBox.Tint = Color.Black;
            BottomLetterBox = new UITexture(SolidTexture, Alignment.Stretch, true, false);
            BottomLetterBox.Tint = Color.Black;
            LeftLetterBox = new UITexture(SolidTexture, Alignment.Stretch, true, false);
            LeftLetterBox.Tint = Color.Black;
            RightLetterBox = new UITexture(SolidTexture, Alignment.Stretch, true, false);
            RightLetterBox.Tint = Color.Black;
        }

        public static void Draw()
        {
            // Walks backwards so that RemoveAt does not shift frames that have not been checked
            // yet.
            for (int i = Images.Count - 1; i >= 0; i--)
            {
                if (Images[i].IsFinished) //image must have finished to remove, we use finish transitions on the last image to transition it away into oblivion
                {
                    Images[i].RemoveControlFromManager();
                    Images.RemoveAt(i);
                }
            }

            // The bars share the backing's alpha, which is the sum of all frame alphas capped at
            // 1. For example, frames at 0.6 and 0.7 give 1.
            Backing.SetAlphaMultiplier(GetLetterBoxAlpha());
            TopLetterBox.SetAlphaMultiplier(Backing.AlphaMultiplier);
            BottomLetterBox.SetAlphaMultiplier(Backing.AlphaMultiplier);
            LeftLetterBox.SetAlphaMultiplier(Backing.AlphaMultiplier);
            RightLetterBox.SetAlphaMultiplier(Backing.AlphaMultiplier);

            if (Images.Count > 0)
            {
                RectangleF displayRect = ActiveImage.Main.DisplayRectangle;
                // Centres the backing on the origin at the active frame's size. For example, a
                // frame of size 2 × 1.5 gives the rectangle (−1, 0.75, 2, 1.5).
                Backing.UpdateDisplayRect(new RectangleF(-displayRect.Size.X * 0.5f, displayRect.Size.Y * 0.5f, displayRect.Size.X, displayRect.Size.Y));
                Backing.DrawSpecialCase();
                RectangleF baseRect = Backing.DisplayRectangle;

                // The space left on each side. With a backing height of 1.5, yExtra is 0.25: the
                // top bar spans y 1 to 0.75 and the bottom bar spans −0.75 to −1. A backing larger
                // than 2 gives a negative extra.
                float yExtra = (2 - baseRect.Size.Y) * 0.5f;
                float xExtra = (2 - baseRect.Size.X) * 0.5f;

                TopLetterBox.UpdateDisplayRect(new RectangleF(-1, 1, 2, yExtra));
                BottomLetterBox.UpdateDisplayRect(new RectangleF(-1, -1 + yExtra, 2, yExtra));
                LeftLetterBox.UpdateDisplayRect(new RectangleF(-1, 1, xExtra, 2));
                RightLetterBox.UpdateDisplayRect(new RectangleF(1 - xExtra, 1, xExtra, 2));

                TopLetterBox.DrawSpecialCase();
                BottomLetterBox.DrawSpecialCase();
                LeftLetterBox.DrawSpecialCase();
                RightLetterBox.DrawSpecialCase();
            }

            // Drawn oldest first so that the newest frame ends up on top.
            for (int i = 0; i < Images.Count; i++)
            {
                Images[i].DrawSpecialCase();
            }
        }

        /// <summary>
        /// Depth pass that matches Draw's layering. It relies on the rectangles Draw last set and
        /// removes nothing.
        /// </summary>
        public static void DrawGodRayDepth()
        {
            if (Images.Count > 0)
            {
                Backing.DrawGodRayDepth();
                TopLetterBox.DrawGodRayDepth();
                BottomLetterBox.DrawGodRayDepth();
                LeftLetterBox.DrawGodRayDepth();
                RightLetterBox.DrawGodRayDepth();

                for (int i = 0; i < Images.Count; i++)
                    Images[i].DrawGodRayDepth();
            }
        }

        public static void AddImage(TransitionFrame frame, Texture2D texture = null)
        {
            if (Images.Count > 0)
            {
                // This runs even when frame is null, so AddImage(null) transitions the current
                // image away without replacing it.
                Images[Images.Count - 1].TransitionOut = true;
            }

            if (frame != null)
            {
                frame.AddControlToManager();
                Images.Add(frame);

                // The backing shows the given texture behind the frame; otherwise it falls back to
                // plain solid black.
                if (texture != null)
                {
                    Backing.SetTexture(texture);
                }

                else
                {
                    Backing.SetTexture(SolidTexture);
                }
            }
        }

        public static void AddFade(float fadeTime, Color color, float inAlpha, float outAlpha)
        {
            // Start and end positions, sizes and colours are the same, so the frame covers the
            // screen and only the alpha changes, from inAlpha to outAlpha.
            TransitionFrame frame = new TransitionFrame
            (
                new UITexture(SolidTexture, Alignment.Stretch, false, false),
                fadeTime,
                0,
                new Vector2(-1, 1),
                new Vector2(-1, 1),
                new Vector2(2, 2),
                new Vector2(2, 2),
                color,
                color,
                inAlpha,
                outAlpha
            );

            AddImage(frame);
        }

        static float GetLetterBoxAlpha()
        {
            float alpha = 0;

            for (int i = 0; i < Images.Count; i++)
                alpha += Images[i].AlphaMultiplier;

            return MathHelper.Clamp(alpha, 0, 1);
        }

        /// <summary>
        /// Reads the value Draw last assigned, so it lags until Draw has run.
        /// </summary>
        public static float Alpha
        {
            get { return Backing.AlphaMultiplier; }
        }

        public static void ShakeScreen(float shakeStrength = 0.1f, int numShakes = 3, float shakeDurations = 0.2f,
            bool rumble = false, bool EGT = false, params Vector2[] shakeDirections)
        {
            // Does nothing when no frame is shown.
            if (ActiveImage != null)
            {
                TransitionFrame image = ActiveImage;

                if (shakeDirections.Length == 0)
                {
                    shakeDirections = new Vector2[2];
                    shakeDirections[0] = MathUtil.GetRandomUnitVector2(ClientManager.Rand);
                    // Without given directions, the shake uses a random unit vector and its
                    // perpendicular (y, −x).
                    shakeDirections[1] = new Vector2(shakeDirections[0].Y, -shakeDirections[0].X);
                }

                // Each shake is counted as a back-and-forth, so the step count is doubled. For
                // example, 3 shakes become 6 splines per direction.
                numShakes *= 2;
                float totaldur = shakeDurations;

                for (int d = 0; d < shakeDirections.Length; d++)
                {
                    float s = shakeStrength;
                    ParamDelta x, y, r;

                    x = new PD_Spline(0, shakeStrength * shakeDirections[d].X, totaldur, 0, totaldur, null, null, EGT);
                    y = new PD_Spline(0, shakeStrength * shakeDirections[d].Y, totaldur, 0, totaldur, null, null, EGT);
                    r = null;

                    if (rumble)
                    {
                        r = new PD_Spline(0, shakeStrength * 5, totaldur, 0, totaldur, null, null, false);
                        InputManager.FastRumble(r);
                    }

                    image.X.AddDelta(x);
                    image.Y.AddDelta(y);

                    for (int i = 1; i < numShakes; i++)
                    {
                        int dir = (i % 2 == 1) ? -1 : 1;
                        // The strength drops by strength/steps at each step and the sign
                        // alternates. With 0.1 and 6 steps, the amplitudes are 0.1, −0.083, 0.067,
                        // −0.05, 0.033, −0.017.
                        s -= shakeStrength / numShakes;

                        // Each new spline becomes the ChainDelta of the previous one, building one
                        // chain per axis that starts with the delta added to the frame.
                        x.ChainDelta = new PD_Spline(0, dir * s * shakeDirections[d].X, totaldur, 0, totaldur, null, null, EGT);
                        y.ChainDelta = new PD_Spline(0, dir * s * shakeDirections[d].Y, totaldur, 0, totaldur, null, null, EGT);

                        x = x.ChainDelta;
                        y = y.ChainDelta;

                        if (rumble)
                        {
                            r.ChainDelta = new PD_Spline(0, s * 5, totaldur, 0, totaldur, null, null, false);
                            r = r.ChainDelta;
                        }
                    }

                    // Rumble is only built for the first direction. Each later direction's splines
                    // are shorter by shakeDurations/(directions·2); with 2 directions and 0.2,
                    // that is 0.05 shorter.
                    rumble = false;
                    totaldur -= shakeDurations / (shakeDirections.Length * 2);
                }
            }
        }

        public static TransitionFrame ActiveImage
        {
            get { return Images.LastOrDefault(); }
        }

        public static void Unload()
        {
            // Empties the stack only. The textures and bars built by Initialize are kept.
            Images.Clear();
        }
    }
}
