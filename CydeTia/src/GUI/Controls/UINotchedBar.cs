/*
 * Splits a bar's fill into evenly spaced notches. Each notch is a copy of the single rectangle the
 * base bar computes, shifted along the bar direction and cut to its share of the filled length.
 * Setting NumNotches recomputes the dash and space fractions, resizes the rectangle array and lays
 * the notches out again through Update, which UpdateDisplayRect also calls.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    public class UINotchedBar : UIBar
    {
        public int NumNotches
        {
            get
            {
                return _NumNotches;
            }
            set
            {
                if (_NumNotches == value)
                    return;
                // At least one notch; n notches have n - 1 gaps, each SpaceLengthRatio times a
                // dash. With 4 notches and ratio 0.5, a dash is 1 / 5.5 of the length and a gap 1
                // / 11, which together add up to the whole bar.
                _NumNotches = Math.Max(1, value);
                NumSpaces = _NumNotches - 1;
                DashLengthDivider = 1.0f / (_NumNotches + (NumSpaces * SpaceLengthRatio));
                SpaceLengthDivider = DashLengthDivider * SpaceLengthRatio;
                VertexUIRect[] newRects = new VertexUIRect[_NumNotches];
                // Each slot starts as a copy of the base rectangle, so UIRectData must already
                // hold one.
                for (int i = 0; i < newRects.Length; ++i)
                    newRects[i] = UIRectData[0];
                UIRectData = newRects;
                Update();
                
            }
        }
        /// <summary>
        /// Starts at -1 so the constructor's first assignment is not skipped by the equality check.
        /// </summary>
        protected int _NumNotches = -1;
        protected int NumSpaces;
        protected float SpaceLengthRatio;

        protected float DashLengthDivider;
        protected float SpaceLengthDivider;

        public UINotchedBar(int numNotches, float spaceRatio, Alignment alignment, BlendType blend, string animation, Color tint,
            Color tintHighlight, float min, float max, float current, UIGameScreen owningScreen = null)
            : base(alignment, blend, animation, tint, tintHighlight, min, max, current, owningScreen)
        {
            SpaceLengthRatio = spaceRatio;
            NumNotches = numNotches;
        }

        public UINotchedBar(int numNotches, float spaceRatio, Alignment alignment, BlendType blend, UITheme theme, 
            float min, float max, float current, UIGameScreen owningScreen)
            : this(numNotches, spaceRatio, alignment, blend, theme.Bar, theme.BorderTint, theme.BorderHighlight,
            min, max, current, owningScreen)
        {

        }

        public override void Update()
        {
            base.Update();
            // Base Update refreshes only slot 0; copying it keeps the shared fields of the other
            // notches current before their position and length are set.
            for (int i = 1; i < UIRectData.Length; ++i) // copy over any new UI fields...
                UIRectData[i] = UIRectData[0];

            Vector2 lastPos = UIRectData [0].Position;
            // Full bar length along its direction, for example the width for direction (1, 0).
            float maxDimension = Math.Max (
                UIRectData [0].Direciton.X * DisplayRectangle.Size.X,
                UIRectData [0].Direciton.Y * DisplayRectangle.Size.Y);
            // Filled length still to hand out, taken from the base rectangle.
            float remainingLength = UIRectData [0].Length;
            float fullLengthX = UIRectData [0].Direciton.X * maxDimension;
            float fullLengthY = UIRectData [0].Direciton.Y * maxDimension;
            float lengthDivisionX = fullLengthX * DashLengthDivider;
            float lengthDivisionY = fullLengthY * DashLengthDivider;
            float spaceLengthDivisionX = fullLengthX * SpaceLengthDivider;
            float spaceLengthDivisionY = fullLengthY * SpaceLengthDivider;
            float advanceVecLengthX = lengthDivisionX + spaceLengthDivisionX;
            float advanceVecLengthY = lengthDivisionY + spaceLengthDivisionY;
            float lengthStepX = Math.Max (lengthDivisionX, lengthDivisionY);
            float lengthStep = Math.Max(spaceLengthDivisionX, spaceLengthDivisionY) + lengthStepX;

            for (int i = 0; i < UIRectData.Length; ++i)
            {
                UIRectData[i].Position = lastPos;
                // Each notch shows at most one dash of the remaining fill, so fill moves notch by
                // notch. With full length 110, 4 notches and ratio 0.5 (dash 20, step 30), a fill
                // of 65 gives notch lengths 20, 20, 5 and 0.
                UIRectData[i].Length = MathHelper.Clamp(remainingLength, 0, lengthStepX);
                lastPos.X += advanceVecLengthX;
                lastPos.Y += advanceVecLengthY;
                remainingLength -= lengthStep;
            }
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);
            // Lays the notches out again for the new rectangle.
            Update();
        }
    }
}
