/*
 * Builds the named UI themes once at startup. Standard is constructed from explicit sizes,
 * UIManager colors, draw styles and a font. Every other theme is a clone of an earlier one with a
 * few fields changed. Each clone copies whatever its source holds at that moment, so the order of
 * steps matters: for example, Dialogue starts from StandardThinBorder and so inherits its halved
 * border widths. All theme fields stay null until Initialize has run, so it must be called before
 * any code reads them.
 */
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.GUI
{
    public static class UIThemes
    {
        public const float ScrollBarKnobShift = -0.02f;
        public static readonly float ScrollBarShift = -0.000666f;

        public static UITheme Standard;
        public static UITheme StandardLargeFont;
        public static UITheme StandardLightBorder;
        public static UITheme StandardThinBorder;
        public static UITheme Dialogue;
        public static UITheme DialogueLargeFont;
        public static UITheme HUD;
        public static UITheme HUDGemini;

        public static void Initialize()
        {
            // Several colors reuse UIManager's RGB with a fixed alpha of 175 or 60, making
            // translucent variants of the border and highlight colors.
            Standard = new UITheme(0.005f, 0.005f, 0.0125f, 0.5f, 0.01f, 0.2f, 0.0075f, 0.1f, 0.8f,
                UIManager.BorderColor, UIManager.HightlightColor, UIManager.BorderColor, UIManager.HightlightColor,
                UIManager.BackgroundColor,
                new Color(UIManager.BorderColor.R, UIManager.BorderColor.G, UIManager.BorderColor.B, (byte)175),
                DrawUtil.Gold, DrawUtil.Gold,
                new Color(UIManager.BorderColor.R, UIManager.BorderColor.G, UIManager.BorderColor.B, (byte)60),
                new Color(UIManager.HightlightColor.R, UIManager.HightlightColor.G, UIManager.HightlightColor.B, (byte)60),
                "solid", "solid", "solid", "solid", "solid", "gradient", "arrows", "solid", "sliderKnob", "solid",
                Fonts.Tahoma_24_Normal_Normal, Alignment.Center, UIManager.BorderColor, UIManager.HightlightColor,
                0.1f, 0.1f, 0.0f, 0.0f);

            StandardLargeFont = Standard.Clone();
            StandardLargeFont.Font = Fonts.Tahoma_40_Normal_Normal;
            StandardLargeFont.LabelYMargin = 0.1f;
            StandardLargeFont.LabelXMargin = 0.1f;

            StandardLightBorder = Standard.Clone();
            // Halves each border alpha; the byte cast truncates, so 255 becomes 127 and 175
            // becomes 87.
            StandardLightBorder.BorderTint.A = (byte)(StandardLightBorder.BorderTint.A * 0.5f);
            StandardLightBorder.BorderHighlight.A = (byte)(StandardLightBorder.BorderHighlight.A * 0.5f);
            StandardLightBorder.CenterBorderTint.A = (byte)(StandardLightBorder.CenterBorderTint.A * 0.5f);
            StandardLightBorder.CenterBorderHighlight.A = (byte)(StandardLightBorder.CenterBorderHighlight.A * 0.5f);

            StandardThinBorder = Standard.Clone();
            StandardThinBorder.BorderWidth = Standard.BorderWidth * 0.5f;
            StandardThinBorder.CenterBorderWidth = Standard.CenterBorderWidth * 0.5f;

            Dialogue = StandardThinBorder.Clone();
            // TextTint must be set before BorderTint below copies it, so the dialogue border
            // matches its highlight-colored text.
            Dialogue.TextTint = Standard.TextHighlight;
            Dialogue.BackgroundTint = new Color(0, 0, 0, 255);
            Dialogue.ScrollBarWidthRatio = 0.0f;
            Dialogue.BlockXMargin = 0.1f;
            Dialogue.BlockYMargin = 1.0f / 3.0f;
            Dialogue.CenterBorderWidth = 0.0f;
            Dialogue.BorderTint = Dialogue.TextTint;

            DialogueLargeFont = Dialogue.Clone();
            // Only the font is taken from StandardLargeFont; its label margins are not copied.
            DialogueLargeFont.Font = StandardLargeFont.Font;

            HUD = Standard.Clone();
            HUD.BorderTint = new Color(60, 60, 60, 255);
            // Highlight colors equal the normal ones, so a highlighted HUD element looks the same
            // as an unhighlighted one.
            HUD.BorderHighlight = HUD.BorderTint;
            HUD.CenterBorderTint = HUD.BorderTint;
            HUD.CenterBorderHighlight = HUD.BorderTint;
            HUD.BackgroundTint = new Color(0, 0, 0, 100);
            HUD.BackgroundHighlight = HUD.BackgroundTint;
            HUD.TextTint = new Color(120, 120, 120, 255);
            HUD.TextHighlight = HUD.TextTint;

            HUDGemini = HUD.Clone();
            // The background and all borders become fully transparent, while the gray HUD text is
            // kept.
            HUDGemini.BackgroundTint = new Color(0, 0, 0, 0);
            HUDGemini.BorderTint = new Color(0, 0, 0, 0);
            HUDGemini.BorderHighlight = HUDGemini.BorderTint;
            HUDGemini.CenterBorderTint = HUDGemini.BorderTint;
            HUDGemini.CenterBorderHighlight = HUDGemini.BorderTint;
        }
    }
}
