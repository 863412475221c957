/*
 * Draws tick marks over a stat bar, one for each NotchPer units of the bar's Min to Max range.
 * UIRectData keeps the bar's background rectangle at index 0 and one rectangle per notch after it.
 * Update lets the base class update first and rebuilds the array when the notch count changes. It
 * then places each notch along the display rectangle and fades it in or out, depending on whether
 * the background rectangle's right edge has passed it.
 */
namespace CydeTia.GUI.Controls
{
    using Graphics.PostProcessing;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Graphics.TwoDimensional.GUI.Vertices;
    using Graphics.TwoDimensional.SpriteSheets;
    using Gameplay;
    using Gameplay.Items;
    using Microsoft.Xna.Framework;
    using Util;

    public class UINotchedStatBar : UIStatBar
    {
        /// <summary>
        /// Notches 4, 8, 12 and so on are drawn three times as wide as the others.
        /// </summary>
        private const int ThickNotchEvery = 4;

        /// <summary>
        /// Measured in damage/per notch.
        /// Used for determining the number of notches to display
        /// </summary>
        public float NotchPer;
        /// <summary>
        /// Notch width as a multiple of the half-resolution pixel offset; Update shrinks it when
        /// needed so the notches never cover more than 40% of the bar's width.
        /// </summary>
        public float DelimPixels;


        /// <summary>
        /// Constructs a progress bar
        /// </summary>
        public UINotchedStatBar(Alignment alignment, BlendType blend, string animation, Color emptyTint, Color fullTint, ushort entityUID, StatType statType, StatBarType barType, float easeSpeed, float notchPer = 250, float delimPixels = 1)
            : base(alignment, blend, animation, emptyTint, fullTint, entityUID, statType, barType, easeSpeed)
        {
            NotchPer = notchPer;
            DelimPixels = delimPixels;
        }

        /// <summary>
        /// Counts the whole notches that fit in the range, truncated and clamped to 0..200. A range
        /// of 1000 with NotchPer 250 gives 4, and a range of 900 gives 3.
        /// </summary>
        private int NotchesNeeded { get { return (int)MathHelper.Clamp((int)((Max - Min) / NotchPer), 0, 200); } }
        private bool NeedsRefresh { get { return NotchesNeeded != UIRectData.Length - 1; } }

        private void RefreshNotches()
        {
            // Index 0 is carried across the reallocation so the bar's own rectangle survives; only
            // the notch slots are rebuilt.
            VertexUIRect background = UIRectData[0];

            UIRectData = new VertexUIRect[NotchesNeeded + 1];
            UIRectData[0] = background;

            AnimationData2D mainAnimation = SpriteSheetManager.UISheet.Animations["solid"];

            for (int i = 1; i < UIRectData.Length; i++)
            {
                UIRectData[i].Direciton = new Vector2(1, 0);
                UIRectData[i].Tint = Color.Black;
                // New notches start fully transparent and are faded in by Update.
                UIRectData[i].Tint.A = 0;
                UIRectData[i].TexCoordLoc = mainAnimation.Locations[0];
                UIRectData[i].TexCoordSize = mainAnimation.Size;
                UIRectData[i].ULength = 1f;
            }
        }

        /// <summary>
        /// Method used for updating the progress bar
        /// </summary>
        public override void Update()
        {
            if (!_ShouldDraw) { return; }

            base.Update();

            if (NeedsRefresh)
            {
                RefreshNotches();
            }

            float range = (Max - Min);

            //no notches for a range of 0
            if (UIRectData.Length == 1 || range == 0 || UIRectData[0].Tint.A * AlphaMultiplier == 0 || EntityUID == 0 || DisplayRectangle.Size.LengthSquared() == 0)
            {
                return;
            }

            float numNotches = NotchesNeeded;
            float delimXComp = PostProcessManager.HalfResPixelOffset.X * DelimPixels;
            // Caps the width: with 4 notches on a bar 100 wide the total may not exceed 40, so a
            // width of 12 per notch is cut to 10.
            delimXComp = (delimXComp * numNotches <= DisplayRectangle.Size.X * 0.4f) ? delimXComp : DisplayRectangle.Size.X * 0.4f / numNotches;

            float halfDelimXComp = delimXComp * .5f;

            float rangeReciprocal = 1 / range;

            float leftMostX = DisplayRectangle.Position.X;

            float rightMostX = DisplayRectangle.Right;

            float top = DisplayRectangle.Top * 1;

            float notchHeight = DisplayRectangle.Size.Y;

            // Right edge of the background rectangle; a notch that lies wholly left of it counts
            // as reached by the bar.
            float bkgndNotchX = UIRectData[0].Position.X + UIRectData[0].Length;

            float baralpha = UIRectData[0].Tint.A;

            for (int i = 1; i < UIRectData.Length; i++)
            {
                float sizeMult = 1;

                // The loop starts at 1, so the first thick notch is i = 4; for i below 4 the
                // remainder is negative, not zero.
                if ((i - ThickNotchEvery) % ThickNotchEvery == 0) //every fourth notch is a thick notch
                    sizeMult = 3;

                float notchWidth = delimXComp * sizeMult;

                float relDmg = NotchPer * i; //damage


                // Notch i sits at the fraction NotchPer*i / range of the bar's width, shifted left
                // by half its own width so it is centred. With range 1000 and NotchPer 250, notch
                // 2 is centred at the bar's midpoint.
                UIRectData[i].Position.X = MathHelper.Lerp(leftMostX, rightMostX, relDmg * rangeReciprocal) - (halfDelimXComp * sizeMult);
                UIRectData[i].Position.Y = top;
                UIRectData[i].Length = notchWidth;
                UIRectData[i].Height = notchHeight;

                float notchAlpha = UIRectData[i].Tint.A;

                //only transition notch if the paired ui bar notch has passed this notch
                if (bkgndNotchX >= UIRectData[i].Position.X + notchWidth)
                {
                    MathUtil.Ease(ref notchAlpha, baralpha, ClientManager.EntityCorrectionEaseTS);
                }
                else
                {
                    MathUtil.Ease(ref notchAlpha, 0, ClientManager.EntityCorrectionEaseTS);
                }

                // Alpha is eased as a float and truncated back into the byte channel every frame.
                UIRectData[i].Tint.A = (byte)notchAlpha;

            }
        }
    }
}
