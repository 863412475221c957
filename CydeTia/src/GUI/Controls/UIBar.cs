/*
 * Draws a fill bar as a single UI vertex whose length follows where Current sits between Min and
 * Max. Setting Min or Max recomputes a cached reciprocal of the range, and Update multiplies the
 * offset of Current from Min by it to get the fill fraction. UpdateDisplayRect places the bar
 * across its axis from the given rectangle, and Update sets its length along the axis from
 * DisplayRectangle. The Alignment value picks the axis, the growth direction and the anchor point
 * in every one of these steps.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    public class UIBar : UIControl
    {
        #region Instance Fields
        /// <summary>
        /// _LengthNormalizeFactor caches 1 / (Max - Min) so the fill fraction needs only a
        /// multiply. It is 0 when the range is empty, which makes the fill 0.
        /// </summary>
        private float _Min, _Max, _LengthNormalizeFactor;
        #endregion

        #region Property Fields
        public float Min
        {
            get { return _Min; }
            // Each setter recomputes the factor from the new value and the stored other bound.
            // With Min 0 and Max 200 the factor is 0.005.
            set
            {
                _Min = value;
                float delta = _Max - value;
                if (delta != 0f)
                    _LengthNormalizeFactor = 1 / delta;
                else
                    _LengthNormalizeFactor = 0f;
            }
        }
        public float Max
        {
            get { return _Max; }
            set
            {
                _Max = value;
                float delta = value - _Min;
                if (delta != 0f)
                    _LengthNormalizeFactor = 1 / delta;
                else
                    _LengthNormalizeFactor = 0f;
            }
        }
        public float LengthNormalizeFactor { get { return _LengthNormalizeFactor; } }
        public float _Current;
        public float Current
        {
            get { return _Current; }
            // Current is capped at the Max in force when it is set. A later change to Max does not
            // re-cap it, and nothing bounds it below by Min.
            set { _Current = Math.Min(value, _Max); }
        }
        #endregion

        #region Constructors

        public UIBar(Alignment alignment, BlendType blend, string animation, Color tint, Color tintHighlight, 
            float min, float max, float current, UIGameScreen owningScreen = null)
        {
            Alignment = alignment;
            Blend = blend;
            Tint = tint;
            TintCursorOver = tintHighlight;
            OwningScreen = owningScreen;
            
            // Min is set before Max so the Max setter computes the factor from the final Min.
            // Current comes last so its cap uses the new Max rather than the initial 0.
            Min = min;
            Max = max;
            Current = current;

            InitializeUIRectData(SpriteSheetManager.UISheet.Animations[animation]);
        }
        public UIBar(Alignment alignment, BlendType blend, UITheme theme, float min, float max, float current, UIGameScreen owningScreen = null)
            : this(alignment, blend, theme.Bar, theme.BorderTint, theme.BorderHighlight, min, max, current, owningScreen) { }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the single-vertex array that Update and UpdateDisplayRect write into. It shows
        /// the first frame of the animation at full texture span, using the tint in place at
        /// construction. Direciton sets the axis and sign the bar grows along. Alignments not
        /// listed keep the default zero vector.
        /// </summary>
        private void InitializeUIRectData(AnimationData2D animation)
        {
            UIRectData = new VertexUIRect[1];
            UIRectData[0].TexCoordLoc = animation.Locations[0];
            UIRectData[0].TexCoordSize = animation.Size;
            UIRectData[0].Tint = Tint;
            UIRectData[0].ULength = 1;
            UIRectData[0].UOffset = 0;

            switch (Alignment)
            {
                case Alignment.Stretch:
                    UIRectData[0].Direciton = new Vector2(1, 0);
                    break;

                case Alignment.Center:
                    UIRectData[0].Direciton = new Vector2(0, 1);
                    break;

                case Alignment.Left:
                    UIRectData[0].Direciton = new Vector2(1, 0);
                    break;

                case Alignment.Right:
                    UIRectData[0].Direciton = new Vector2(-1, 0);
                    break;

                case Alignment.RightSpecial:
                    UIRectData[0].Direciton = new Vector2(1, 0);
                    break;

                case Alignment.Top:
                    UIRectData[0].Direciton = new Vector2(0, -1);
                    break;

                case Alignment.Bottom:
                    UIRectData[0].Direciton = new Vector2(0, 1);
                    break;

                default:
                    break;
            }
        }

        #endregion

        #region Public Methods
        
        public override void Update()
        {
            // The fill fraction is not clamped here, so a Current below Min gives a negative
            // length. For example, Min 0, Max 200 and Current 50 give 50 * 0.005 = 0.25.
            float fillVal = (Current - Min) * LengthNormalizeFactor;
            // ULength takes the same fraction as the on-screen length, so the texture is cut off
            // rather than squashed.
            UIRectData[0].ULength = fillVal;

            switch (Alignment)
            {
                case Alignment.Stretch:
                    // The bar is centred horizontally in the rectangle. A width of 100 with fill
                    // 0.4 gives length 40, placed 30 in from the left edge.
                    UIRectData[0].Length = DisplayRectangle.Size.X * fillVal;
                    UIRectData[0].Position.X = DisplayRectangle.Position.X + (DisplayRectangle.Size.X - UIRectData[0].Length) * .5f;
                    break;

                case Alignment.Center:
                    UIRectData[0].Length = DisplayRectangle.Size.Y * fillVal;
                    // The bar is centred vertically by offsetting from Position.Y by half of
                    // height plus length.
                    UIRectData[0].Position.Y = DisplayRectangle.Position.Y - (DisplayRectangle.Size.Y + UIRectData[0].Length) * .5f;
                    break;
                
                case Alignment.Left:
                    UIRectData[0].Length = DisplayRectangle.Size.X * fillVal;
                    break;
                
                case Alignment.Right:
                    UIRectData[0].Length = DisplayRectangle.Size.X * fillVal;
                    break;
                
                case Alignment.RightSpecial:
                    // Starts the bar at the right edge and moves its origin toward the left edge
                    // as fill grows. Fill 0.25 puts it a quarter of the way from Right. UOffset
                    // 0.75 then shows the last quarter of the texture, so the texture stays
                    // anchored on the right.
                    UIRectData[0].Position.X = MathHelper.Lerp(DisplayRectangle.Right, DisplayRectangle.Left, fillVal);
                    UIRectData[0].Length = DisplayRectangle.Size.X * fillVal;
                    UIRectData[0].UOffset = 1 - fillVal;
                    break;
                
                case Alignment.Top:
                    UIRectData[0].Length = DisplayRectangle.Size.Y * fillVal;
                    break;
                
                case Alignment.Bottom:
                    UIRectData[0].Length = DisplayRectangle.Size.Y * fillVal;
                    break;
                
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets only the position and thickness (Height) of the bar across its growth axis from the
        /// rectangle passed in. Its length along the axis is left to Update.
        /// </summary>
        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);
            switch (Alignment)
            {
                case Alignment.Stretch:
                    UIRectData[0].Position.Y = rect.Position.Y;
                    UIRectData[0].Height = rect.Size.Y;
                    break;

                case Alignment.Center:
                    UIRectData[0].Position.X = rect.Position.X;
                    UIRectData[0].Height = rect.Size.X;
                    break;

                case Alignment.Left:
                    UIRectData[0].Position = rect.Position;
                    UIRectData[0].Height = rect.Size.Y;
                    break;

                case Alignment.Right:
                    // Right and Top anchor at the rectangle's right edge (Position.X + Size.X).
                    // Vertical bars take their thickness from the rectangle's width.
                    UIRectData[0].Position.X = rect.Position.X + rect.Size.X;
                    UIRectData[0].Position.Y = rect.Position.Y - rect.Size.Y;
                    UIRectData[0].Height = rect.Size.Y;
                    break;

                case Alignment.RightSpecial:
                    UIRectData[0].Position = rect.Position;
                    UIRectData[0].Height = rect.Size.Y;
                    break;

                case Alignment.Top:
                    UIRectData[0].Position.X = rect.Position.X + rect.Size.X;
                    UIRectData[0].Position.Y = rect.Position.Y;
                    UIRectData[0].Height = rect.Size.X;
                    break;

                case Alignment.Bottom:
                    UIRectData[0].Position.X = rect.Position.X;
                    UIRectData[0].Position.Y = rect.Position.Y - rect.Size.Y;
                    UIRectData[0].Height = rect.Size.X;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Gives the same fraction Update computes, but clamped to 0..1 for callers that need a
        /// valid ratio.
        /// </summary>
        public float GetFillRatio()
        {
            return MathHelper.Clamp((Current - Min) * LengthNormalizeFactor, 0f, 1f);
        }

        #endregion
    }
}
