using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    /// <summary>
    /// A check box on the UI.
    /// </summary>
    public class UICheckBox : UIControl
    {
        /// <summary>
        /// The percent size of the display rectangle that the check box takes up.
        /// </summary>
        public float SizeRatio;
        /// <summary>
        /// The percent of the size of the check box the check takes up.
        /// </summary>
        public float CheckSizeRatio;
        /// <summary>
        /// The percent of the size of the check box the border takes up.
        /// </summary>
        public float BorderWidthRatio;

        // length canned
        private float CheckLength;

        /// <summary>
        /// Whether the check has been filled or not.
        /// </summary>
        public bool IsChecked;

        /// <summary>
        /// Initializes a new instance of the <see cref="UICheckBox"/> class.
        /// </summary>
        /// <param name="blendType">Blend type of the check box.</param>
        /// <param name="border">Border UI animation name.</param>
        /// <param name="borderCorner">The border corner UI animation name.</param>
        /// <param name="check">The check UI animation name.</param>
        /// <param name="tint">Tint of the check box.</param>
        /// <param name="highlightTint">The tint of the check box while it is highlighted.</param>
        /// <param name="borderWidthRatio">Percent of the-size takes up for the border/corner.</param>
        /// <param name="checkSizeRatio">Percent of the size that the check-check takes up.</param>
        /// <param name="sizeRatio">Percent size of the display rectangle that the check box takes up.</param>
        /// <param name="isChecked">Whether the check box starts as checked or not.</param>
        public UICheckBox(BlendType blendType, string border, string borderCorner, string check, Color tint, Color highlightTint, float borderWidthRatio, float checkSizeRatio, float sizeRatio, bool isChecked, UIGameScreen owningScreen)
        {
            Blend = blendType;
            Tint = tint;
            TintCursorOver = highlightTint;

            BorderWidthRatio = borderWidthRatio;
            CheckSizeRatio = checkSizeRatio;
            SizeRatio = sizeRatio;
            IsChecked = isChecked;
            OwningScreen = owningScreen;

            InitUIRects(border, borderCorner, check);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UICheckBox"/> class.
        /// </summary>
        /// <param name="blendType">Blend type of the checkbox.</param>
        /// <param name="theme">UI theme of the check box.</param>
        /// <param name="sizeRatio">Percent size of the display rectangle that the check box takes up.</param>
        /// <param name="isChecked">Whether the check box starts as checked or not.</param>
        public UICheckBox(BlendType blendType, UITheme theme, float sizeRatio, bool isChecked, UIGameScreen owningScreen)
            : this(blendType, theme.Border, theme.BorderCorner, theme.Check, theme.BorderTint, theme.BorderHighlight, theme.CheckBoxBorderWidthRatio, theme.CheckSizeRatio, sizeRatio, isChecked, owningScreen)
        {

        }

        private void InitUIRects(string border, string borderCorner, string check)
        {
            AnimationData2D borderAnim = SpriteSheetManager.UISheet.Animations[border];
            AnimationData2D borderCornerAnim = SpriteSheetManager.UISheet.Animations[borderCorner];
            AnimationData2D checkAnim = SpriteSheetManager.UISheet.Animations[check];

            // Slot 0 is the check, 1–4 are the corners and 5–8 the edges.
            UIRectData = new VertexUIRect[9];

            for (int i = 0; i < UIRectData.Length; i++)
            {
                UIRectData[i].Tint = Tint;
                UIRectData[i].ULength = 1f;
            }

            for (int i = 1; i < 5; i++)
            {
                UIRectData[i].TexCoordLoc = borderCornerAnim.Locations[0];
                UIRectData[i].TexCoordSize = borderCornerAnim.Size;
            }

            for (int i = 5; i < UIRectData.Length; i++)
            {
                UIRectData[i].TexCoordLoc = borderAnim.Locations[0];
                UIRectData[i].TexCoordSize = borderAnim.Size;
            }

            UIRectData[0].Direciton = new Vector2(1, 0);
            UIRectData[0].TexCoordLoc = checkAnim.Locations[0];
            UIRectData[0].TexCoordSize = checkAnim.Size;

            UIRectData[1].Direciton = new Vector2(1, 0);
            UIRectData[5].Direciton = new Vector2(1, 0);// top

            UIRectData[2].Direciton = new Vector2(0, -1);
            UIRectData[6].Direciton = new Vector2(0, 1);

            UIRectData[7].Direciton = new Vector2(0, -1);
            UIRectData[3].Direciton = new Vector2(0, 1);

            UIRectData[8].Direciton = new Vector2(-1, 0);
            UIRectData[4].Direciton = new Vector2(-1, 0);// bottom
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);

            RectangleF actualRect = new RectangleF();

            // The box is fitted to the limiting side of the rectangle and kept square on screen
            // through the aspect ratio, then scaled by SizeRatio.
            if (rect.Size.X <= rect.Size.Y * ClientManager.InverseAspectRatio)
            {
                actualRect.Size.X = rect.Size.X * SizeRatio;
                actualRect.Size.Y = actualRect.Size.X * ClientManager.AspectRatio;
            }
            else
            {
                actualRect.Size.Y = rect.Size.Y * SizeRatio;
                actualRect.Size.X = actualRect.Size.Y * ClientManager.InverseAspectRatio;
            }
            actualRect.Position.X = rect.Position.X + ((rect.Size.X - actualRect.Size.X) * 0.5f);
            // Y is subtracted because Position.Y is the top and the rectangle grows downward in
            // negative Y.
            actualRect.Position.Y = rect.Position.Y - ((rect.Size.Y - actualRect.Size.Y) * 0.5f);

            float borderHeight = actualRect.Size.Y * BorderWidthRatio;
            float borderWidth = actualRect.Size.X * BorderWidthRatio;

            UIRectData[1].Position.X = actualRect.Position.X;
            UIRectData[1].Position.Y = actualRect.Position.Y;
            UIRectData[1].Length = borderWidth;
            UIRectData[1].Height = borderHeight;

            UIRectData[2].Position.X = actualRect.Position.X + actualRect.Size.X;
            UIRectData[2].Position.Y = actualRect.Position.Y;
            // Side pieces are rotated, so length and height swap between borderHeight and
            // borderWidth.
            UIRectData[2].Length = borderHeight;
            UIRectData[2].Height = borderWidth;

            UIRectData[3].Position.X = actualRect.Position.X;
            UIRectData[3].Position.Y = actualRect.Position.Y - actualRect.Size.Y;
            UIRectData[3].Length = borderHeight;
            UIRectData[3].Height = borderWidth;

            UIRectData[4].Position.X = actualRect.Position.X + actualRect.Size.X;
            UIRectData[4].Position.Y = UIRectData[3].Position.Y;
            UIRectData[4].Length = borderWidth;
            UIRectData[4].Height = borderHeight;

            UIRectData[5].Position.X = actualRect.Position.X + UIRectData[1].Length;
            UIRectData[5].Position.Y = actualRect.Position.Y;
            // Edges fill the span between two corners, so their length is the box size less two
            // border widths.
            UIRectData[5].Length = actualRect.Size.X - borderWidth * 2;
            UIRectData[5].Height = borderHeight;

            UIRectData[6].Position.X = actualRect.Position.X;
            UIRectData[6].Position.Y = actualRect.Position.Y - actualRect.Size.Y + UIRectData[3].Length;
            UIRectData[6].Length = actualRect.Size.Y - borderHeight * 2;
            UIRectData[6].Height = borderWidth;

            UIRectData[7].Position.X = actualRect.Position.X + actualRect.Size.X;
            UIRectData[7].Position.Y = actualRect.Position.Y - UIRectData[2].Length;
            UIRectData[7].Length = UIRectData[6].Length;
            UIRectData[7].Height = borderWidth;

            UIRectData[8].Position.X = actualRect.Position.X + actualRect.Size.X - UIRectData[4].Length;
            UIRectData[8].Position.Y = UIRectData[4].Position.Y;
            UIRectData[8].Length = UIRectData[5].Length;
            UIRectData[8].Height = borderHeight;

            if (IsChecked)
            {
                // The check's width is CheckSizeRatio of the inner span; unchecked it collapses to
                // zero width, centred in the box.
                UIRectData[0].Length = UIRectData[5].Length * CheckSizeRatio;
            }
            else
            {
                UIRectData[0].Length = 0;
            }
            UIRectData[0].Position.X = UIRectData[5].Position.X + (UIRectData[5].Length - UIRectData[0].Length) * 0.5f;
            UIRectData[0].Height = UIRectData[6].Length * CheckSizeRatio;
            UIRectData[0].Position.Y = UIRectData[7].Position.Y - (UIRectData[6].Length - UIRectData[0].Height) * 0.5f;

            // CheckLength caches the checked width so a click can restore it without a new layout.
            CheckLength = UIRectData[5].Length * CheckSizeRatio;
        }

        public override void OnSelect()
        {
            IsChecked = !IsChecked;
            if (IsChecked)
            {
                // Only the width toggles on select; X is re-centred and height stays from the last layout.
                UIRectData[0].Length = CheckLength;
            }
            else
            {
                UIRectData[0].Length = 0f;
            }
            UIRectData[0].Position.X = UIRectData[5].Position.X + (UIRectData[5].Length - UIRectData[0].Length) * 0.5f;

            base.OnSelect();
        }
    }
}
