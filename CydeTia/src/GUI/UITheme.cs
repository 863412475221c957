/*
 * Holds the settings a GUI draws with: border, scroll bar, slider and check box sizes, tint and
 * highlight color pairs, sprite name strings, and a font with alignment, text colors and margins.
 * UITheme is a plain mutable record filled by its constructor, and Clone copies it into a new
 * instance. UIFont takes its frame rectangles from the UI sprite sheet and its screen sizes from
 * the current viewport. Its cached sizes stay correct only while the viewport keeps the size it
 * had at the last Refresh.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;

namespace CydeTia.GUI
{
    /// <summary>
    /// Every field is public and writable, so any holder can change a theme in place; Clone first
    /// when a variant is needed without touching the original.
    /// </summary>
    public class UITheme
    {
        public float BorderWidth;
        public float CenterBorderWidth;
        public float ScrollBarWidthRatio;

        public float SliderEndHeightRatio;
        public float SliderEndWidthRatio;
        public float SliderKnotchHeightRatio;
        public float SliderKnotchWidthRatio;

        public float CheckBoxBorderWidthRatio;
        public float CheckSizeRatio;

        public Color BorderTint;
        public Color BorderHighlight;
        public Color CenterBorderTint;
        public Color CenterBorderHighlight;
        public Color BackgroundTint;
        public Color BackgroundHighlight;
        public Color ScrollBarTint;
        public Color ScrollBarHighlight;
        public Color ScrollBarBackgroundTint;
        public Color ScrollBarBackgroundHighlight;

        /// <summary>
        /// Stored exactly as passed; nothing here looks these strings up or checks them.
        /// </summary>
        public string Border;
        public string BorderCorner;
        public string CenterBorder;
        public string Intersection;
        public string Background;
        public string ScrollBar;
        public string ScrollBarBackground;
        public string Bar;
        public string SliderKnob;
        public string Check;

        /// <summary>
        /// UIFont is a class, so this is a reference; Clone copies the reference, leaving the
        /// original and the clone sharing one font object.
        /// </summary>
        public UIFont Font;
        public Alignment Alignment;
        public Color TextTint;
        public Color TextHighlight;
        public float BlockXMargin;
        public float BlockYMargin;
        public float LabelXMargin;
        public float LabelYMargin;

        /// <summary>
        /// Each argument goes to the field of the same name with no validation or clamping, so
        /// negative widths, odd ratios and null strings or font are kept as given.
        /// </summary>
        public UITheme(
            float borderWidth,
            float centerBorderWidth,
            float scrollBarWidthRatio,
            float sliderEndHeightRatio,
            float sliderEndWidthRatio,
            float sliderKnotchHeightRatio,
            float sliderKnotchWidthRatio,
            float checkBoxBorderWidthRatio,
            float checkSizeRatio,
            Color borderTint,
            Color borderHighlight,
            Color centerBorderTint,
            Color centerBorderHighlight,
            Color backGroundTint,
            Color backGroundHighlight,
            Color scrollBarTint,
            Color scrollBarHighlight,
            Color scrollBarBackgroundTint,
            Color scrollBarBackgroundHighlight,
            string border,
            string borderCorner,
            string centerBorder,
            string intersection,
            string background,
            string scrollBar,
            string scrollBarBackground,
            string bar,
            string sliderKnob,
            string check,
            UIFont font,
            Alignment alignment,
            Color textTint,
            Color textHighlight,
            float blockXMargin,
            float blockYMargin,
            float labelXMargin,
            float labelYMargin
        )
        {
            BorderWidth = borderWidth;
            CenterBorderWidth = centerBorderWidth;
            ScrollBarWidthRatio = scrollBarWidthRatio;

            SliderEndHeightRatio = sliderEndHeightRatio;
            SliderEndWidthRatio = sliderEndWidthRatio;
            SliderKnotchHeightRatio = sliderKnotchHeightRatio;
            SliderKnotchWidthRatio = sliderKnotchWidthRatio;

            CheckBoxBorderWidthRatio = checkBoxBorderWidthRatio;
            CheckSizeRatio = checkSizeRatio;

            BorderTint = borderTint;
            BorderHighlight = borderHighlight;
            CenterBorderTint = centerBorderTint;
            CenterBorderHighlight = centerBorderHighlight;
            BackgroundTint = backGroundTint;
            BackgroundHighlight = backGroundHighlight;
            ScrollBarTint = scrollBarTint;
            ScrollBarHighlight = scrollBarHighlight;
            ScrollBarBackgroundTint = scrollBarBackgroundTint;
            ScrollBarBackgroundHighlight = scrollBarBackgroundHighlight;

            Border = border;
            BorderCorner = borderCorner;
            CenterBorder = centerBorder;
            Intersection = intersection;
            Background = background;
            ScrollBar = scrollBar;
            ScrollBarBackground = scrollBarBackground;
            Bar = bar;
            SliderKnob = sliderKnob;
            Check = check;

            Font = font;
            Alignment = alignment;
            TextTint = textTint;
            TextHighlight = textHighlight;
            BlockXMargin = blockXMargin;
            BlockYMargin = blockYMargin;
            LabelXMargin = labelXMargin;
            LabelYMargin = labelYMargin;
        }
        
        /// <summary>
        /// The argument list must follow the constructor's parameter order exactly. Long runs of
        /// neighbouring parameters share a type (floats, Colors, strings), so a swapped pair still
        /// compiles and silently puts, say, a highlight color into a tint field. Colors are structs
        /// and strings are immutable, so only Font ends up shared with the copy.
        /// </summary>
        public UITheme Clone()
        {
            return new UITheme(
                BorderWidth, 
                CenterBorderWidth, 
                ScrollBarWidthRatio,
                SliderEndHeightRatio,
                SliderEndWidthRatio,
                SliderKnotchHeightRatio,
                SliderKnotchWidthRatio,
                CheckBoxBorderWidthRatio,
                CheckSizeRatio,
                BorderTint, 
                BorderHighlight, 
                CenterBorderTint, 
                CenterBorderHighlight, 
                BackgroundTint, 
                BackgroundHighlight,
                ScrollBarTint,
                ScrollBarHighlight,
                ScrollBarBackgroundTint,
                ScrollBarBackgroundHighlight,
                Border, 
                BorderCorner, 
                CenterBorder,
                Intersection,
                Background, 
                ScrollBar,
                ScrollBarBackground,
                Bar,
                SliderKnob,
                Check,
                Font, 
                Alignment, 
                TextTint, 
                TextHighlight, 
                BlockXMargin, 
                BlockYMargin, 
                LabelXMargin, 
                LabelYMargin
                );
        }
    }

    public class UIFont
    {
        /// <summary>
        /// Static and writable, so changing either bound is seen by every UIFont at once.
        /// </summary>
        public static byte MinAcceptedGlyph = 32;
        public static byte MaxAcceptedGlyph = 126;

        public string FontFamily;
        public string FontStyle;
        public string FontWeight;
        public Vector2[] ScreenDimensions;
        public AnimationData2D Sequence;

        public float GreatestScreenDimensionX;
        public float GreatestScreenDimensionY;

        /// <summary>
        /// The key must split on '_' into at least three parts, taken as family, style and weight;
        /// extra parts are ignored, and fewer make the array access throw. Refresh runs at once, so
        /// the graphics device viewport read through ClientManager must already be usable.
        /// </summary>
        public UIFont(string fontSequenceKey)
        {
            Sequence = SpriteSheetManager.UISheet.Animations[fontSequenceKey];

            string[] keyparts = fontSequenceKey.Split('_');
            FontFamily = keyparts[0];
            FontStyle = keyparts[1];
            FontWeight = keyparts[2];

            Refresh();
        }

        /// <summary>
        /// Converts each frame's pixel rectangle to a screen-space size. The factor 2 maps pixels
        /// onto a coordinate range two units wide per axis: a 16-pixel-wide frame in an
        /// 800-pixel-wide viewport gets 2 × 16 / 800 = 0.04. The loop counts Sizes but indexes
        /// PixelRects, so both arrays need the same length.
        /// </summary>
        public void Refresh()
        {
            // Starting at Epsilon instead of zero keeps both maxima positive even when the
            // sequence is empty or every frame has zero size.
            GreatestScreenDimensionX = MathUtil.Epsilon;
            GreatestScreenDimensionY = MathUtil.Epsilon;

            ScreenDimensions = new Vector2[Sequence.Sizes.Length];
            for (int i = 0; i < Sequence.Sizes.Length; i++)
            {
                ScreenDimensions[i].X = (2.0f) * (float)Sequence.PixelRects[i].Width / (float)ClientManager.Device.Viewport.Width;
                ScreenDimensions[i].Y = (2.0f) * (float)Sequence.PixelRects[i].Height / (float)ClientManager.Device.Viewport.Height;

                if (ScreenDimensions[i].X > GreatestScreenDimensionX) GreatestScreenDimensionX = ScreenDimensions[i].X;
                if (ScreenDimensions[i].Y > GreatestScreenDimensionY) GreatestScreenDimensionY = ScreenDimensions[i].Y;
            }
        }

        /// <summary>
        /// Both components are 5% of the largest frame size, negated. With greatest sizes 0.04 by
        /// 0.06 the result is (-0.002, -0.003). The result follows the values from the last
        /// Refresh.
        /// </summary>
        public Vector2 GetShadowOffset()
        {
            return new Vector2() { X = -(GreatestScreenDimensionX * 0.05f), Y = -(GreatestScreenDimensionY * 0.05f) };
        }
    }
}
