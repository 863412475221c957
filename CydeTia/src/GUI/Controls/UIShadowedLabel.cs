/*
 * Draws text with a drop shadow using two UILabels holding the same text and font. Label uses the
 * caller's tint and blend. Shadow is black with the tint's alpha, always uses alpha blending, and
 * is offset up and left by a fraction of the font's largest screen size. Layout, registration,
 * hiding, alpha and text changes go to both labels, while tint changes and hover effects go only
 * to Label.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.GameStateManagement.Screens.UIScreens;

namespace CydeTia.GUI.Controls
{
    public class UIShadowedLabel : UIControl
    {
        public const float ShadowOffsetRatioX = .05f;
        public const float ShadowOffsetRatioY = .05f;

        public UILabel Label;
        /// <summary>
        /// Shadow is not listed in Children, so GetChildren exposes only Label.
        /// </summary>
        public UILabel Shadow;

        /// <summary>
        /// Children controls of this control.
        /// </summary>
        UIControl[] Children;


        public UIShadowedLabel(Alignment alignment, BlendType blendType, UIFont font, Color tint, Color cursorOverTint,
                               string text, bool isFontVertical = false, UIGameScreen owningScreen = null)
        {
            OwningScreen = owningScreen;

            Label = new UILabel(alignment, blendType, font, tint, cursorOverTint, text, isFontVertical, owningScreen);
            // Matching the tint's alpha keeps the shadow as opaque as the text. Its hover tint is
            // the same colour, so it stays black.
            Color shadowColor = new Color(0, 0, 0, (int)tint.A);
            Shadow = new UILabel(alignment, BlendType.Alpha, font, shadowColor, shadowColor, text, isFontVertical, owningScreen);

            UIRectData = new VertexUIRect[0];

            Children = new UIControl[]
                {
                    Label
                };
        }
        public UIShadowedLabel(Alignment alignment, BlendType blendType, UIFont font, Color tint, Color cursorOverTint,
                               string text, bool isFontVertical, float xMarginRatio, float yMarginRatio, UIGameScreen owningScreen)
        {
            OwningScreen = owningScreen;

            Label = new UILabel(alignment, blendType, font, tint, cursorOverTint, text, isFontVertical, xMarginRatio, yMarginRatio, owningScreen);
            Color shadowColor = new Color(0, 0, 0, (int)tint.A);
            Shadow = new UILabel(alignment, BlendType.Alpha, font, shadowColor, shadowColor, text, isFontVertical, xMarginRatio, yMarginRatio, owningScreen);

            UIRectData = new VertexUIRect[0];

            Children = new UIControl[]
                {
                    Label
                };
        }
        public UIShadowedLabel(BlendType blendType, UITheme theme, string text, bool isFontVertical = false, UIGameScreen owningScreen = null)
            : this(theme.Alignment,
                   blendType,
                   theme.Font,
                   theme.TextTint,
                   theme.TextHighlight,
                   text,
                   isFontVertical,
                   theme.LabelXMargin, theme.LabelYMargin,
                   owningScreen)
        {
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);

            Label.UpdateDisplayRect(rect);

            // The offset is applied only after Label has taken the rectangle. For example, a font
            // whose GreatestScreenDimensionX is 40 moves the shadow 2 to the left.
            rect.Position.X -= Label.Font.GreatestScreenDimensionX * ShadowOffsetRatioX;
            rect.Position.Y -= Label.Font.GreatestScreenDimensionY * ShadowOffsetRatioY;
            Shadow.UpdateDisplayRect(rect);
        }

        public override void AddControlToManager()
        {
            base.AddControlToManager();
            Shadow.AddControlToManager();
            Label.AddControlToManager();
        }
        public override void RemoveControlFromManager()
        {
            base.RemoveControlFromManager();
            Shadow.RemoveControlFromManager();
            Label.RemoveControlFromManager();
        }

        public override void Hide()
        {
            base.Hide();
            Shadow.Hide();
            Label.Hide();
        }

		public override void SetAlphaMultiplier(float multiplier)
		{
			base.SetAlphaMultiplier(multiplier);
			Shadow.SetAlphaMultiplier(multiplier);
			Label.SetAlphaMultiplier(multiplier);
		}

        public override void SetForegroundColor(Color color)
        {
            // Only the text changes colour; the shadow stays black.
            Label.SetForegroundColor(color);
        }

        public override IEnumerable<UIControl> GetChildren()
        {
            return Children;
        }

        public string Text { get { return Label.Text; } }

        public override void SetCursorOverTint()
        {
            Label.SetCursorOverTint();
            base.SetCursorOverTint();
        }

        public override void SetCursorOutTint()
        {
            Label.SetCursorOutTint();
            base.SetCursorOutTint();
        }

        public override bool IsTextControl
        {
            get
            {
                return true;
            }
        }

        public override void Refresh()
        {
            // Re-applies Label's current text to both labels.
            SetText(Text);
        }

        public override void Disable()
        {
            // Both inner labels are detached from the owning screen before the base class disables
            // this control.
            Label.OwningScreen = null;
            Shadow.OwningScreen = null;

            base.Disable();
        }

        /// <summary>
        /// Both labels always receive the same text, so the shadow matches the glyphs.
        /// </summary>
        public void SetText(string text)
        {
            Label.SetText(text);
            Shadow.SetText(text);
        }
        public void SetText(string text, UIFont font)
        {
            Label.SetText(text, font);
            Shadow.SetText(text, font);
        }

        /// <summary>
        /// Returns this so it can be chained after construction.
        /// </summary>
        public UIShadowedLabel SetMargins(float xMargin, float yMargin)
        {
            Label.XMarginRatio = xMargin;
            Label.YMarginRatio = yMargin;

            Shadow.XMarginRatio = xMargin;
            Shadow.YMarginRatio = yMargin;

            return this;
        }
    }
}
