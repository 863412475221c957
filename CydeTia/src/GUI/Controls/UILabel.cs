/*
 * Turns a single line of text into one textured quad per character and lays those quads out inside
 * a rectangle. Building the quads reads each character's glyph from the font's animation sequence
 * and sums the glyph sizes into the label's desired size. Laying them out insets the rectangle by
 * the margin ratios, shrinks the text uniformly if it does not fit, and places the glyphs by
 * alignment and by whether the text runs across or down. Changing the text rebuilds the quad array
 * with zeroed positions, so a layout pass has to follow, which SetText does in that order.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.GameStateManagement.Screens.UIScreens;
using System;
using System.Linq;

namespace CydeTia.GUI.Controls {
    public class UILabel : UIControl {
        #region Members

        #region Retained
        /// <summary>
        /// Font whose sequence supplies texture coordinates and whose ScreenDimensions, indexed by
        /// glyph index, supply each glyph's on-screen size.
        /// </summary>
        public UIFont Font;

        /// <summary>
        /// When true, glyphs are stacked top to bottom in a column instead of left to right in a
        /// row. It must be set before the quads are built, because it decides which total is
        /// summed.
        /// </summary>
        public bool IsFontVertical;
        /// <summary>
        /// Unscaled size of the whole text. For a row, the width is the sum of glyph widths and the
        /// height is the font's largest glyph height. For a column, the width is the largest glyph
        /// width and the height is the sum of glyph heights.
        /// </summary>
        public float TotalDesiredWidth;
        public float TotalDesiredHeight;

        /// <summary>
        /// Glyph index for each character, kept parallel to UIRectData so that layout can look up
        /// each glyph's size again.
        /// </summary>
        private byte[] GlyphIndices;
        #endregion

        #region Derived
        /// <summary>
        /// Fraction of the rectangle's width removed as margin, half on each side; YMarginRatio
        /// does the same for height. Both stay zero unless a margin-taking constructor sets them.
        /// </summary>
        public float XMarginRatio;
        public float YMarginRatio;
        #endregion
        #endregion

        #region Initialization
        /// <summary>
        /// Text the quads were last built from; Refresh rebuilds from it and GetComparisonString
        /// returns it.
        /// </summary>
        public string Text;
        /// <summary>
        /// Tint and IsFontVertical are assigned before the quads are built, because the build
        /// copies Tint into each vertex and uses the orientation to choose which dimension to sum.
        /// No layout happens here, so positions stay zero until UpdateDisplayRect runs.
        /// </summary>
        public UILabel(Alignment alignment, BlendType blendType, UIFont font, Color tint, Color cursorOverTint, string text, bool isFontVertical = false, UIGameScreen owningScreen = null) {
            this.Alignment = alignment;
            this.Blend = blendType;
            this.IsFontVertical = isFontVertical;
            this.Tint = tint;
            this.TintCursorOver = cursorOverTint;
            this.OwningScreen = owningScreen;
            

            InitializeUIRectData(text, font);
        }
        /// <summary>
        /// Margins are only read during layout, so setting them after the chained constructor has
        /// built the quads is enough.
        /// </summary>
        public UILabel(Alignment alignment, BlendType blendType, UIFont font, Color tint, Color cursorOverTint, string text, bool isFontVertical, float xMarginRatio, float yMarginRatio, UIGameScreen owningScreen) :this(alignment, blendType, font, tint, cursorOverTint, text, isFontVertical, owningScreen) {
            this.XMarginRatio = xMarginRatio;
            this.YMarginRatio = yMarginRatio;
        }
        /// <summary>
        /// Alignment, font, colours and margins all come from the theme.
        /// </summary>
        public UILabel(BlendType blendType, UITheme theme, string text, bool isFontVertical = false, UIGameScreen owningScreen = null) : this(theme.Alignment, blendType, theme.Font, theme.TextTint, theme.TextHighlight, text, isFontVertical, theme.LabelXMargin, theme.LabelYMargin, owningScreen) { }
        /// <summary>
        /// Shortest form: alpha blending, the standard theme and horizontal text.
        /// </summary>
        public UILabel(string text, UIGameScreen owningScreen = null) :this(BlendType.Alpha, UIThemes.Standard, text, false, owningScreen) {}

        /// <summary>
        /// Replaces the quad array, so any earlier layout is lost and UpdateDisplayRect has to run
        /// again. The font given here becomes the label's Font.
        /// </summary>
        private void InitializeUIRectData(string text, UIFont font) {
            this.Text = text;
            this.Font = font;

            char[] characters = text.ToCharArray();
            GlyphIndices = new byte[text.Length];
            UIRectData = new VertexUIRect[characters.Length];

            #region Compute Text Length
            // The fixed dimension starts at the font's largest glyph size, and the running
            // dimension starts at zero and grows per glyph below.
            if (!IsFontVertical) {
                TotalDesiredHeight = font.GreatestScreenDimensionY;
                TotalDesiredWidth = 0f;
            } else {
                TotalDesiredWidth = font.GreatestScreenDimensionX;
                TotalDesiredHeight = 0f;
            }
            byte glyphIndex;
            for (int i = 0; i < characters.Length; i++) {
                // Glyph indices start at the space character, so ' ' (32) maps to 0 and 'A' (65)
                // to 33. The byte cast keeps only the low eight bits of the difference.
                glyphIndex =(byte)( characters[i]-32);
                GlyphIndices[i] = glyphIndex;

                // The glyph's texture rectangle is the first location of the font sequence's
                // sub-animation with that index.
                UIRectData[i].TexCoordLoc = font.Sequence.SubAnimation(glyphIndex).Locations[0];
                UIRectData[i].TexCoordSize =font.Sequence.SubAnimation(glyphIndex).Size;

                // Each quad faces along the positive X axis and samples its whole texture width.
                UIRectData[i].Direciton = new Vector2(1f, 0f);
                UIRectData[i].ULength = 1f;
                UIRectData[i].UOffset = 0f;

                // Tint is copied into each vertex at build time.
                UIRectData[i].Tint = Tint;

                if (!IsFontVertical) {
                    TotalDesiredWidth += font.ScreenDimensions[glyphIndex].X;
                } else {
                    TotalDesiredHeight += font.ScreenDimensions[glyphIndex].Y;
                }
            }
            #endregion
        }
        #endregion

        #region Interface
        #region Update
        /// <summary>
        /// Lays out the glyph quads inside rect, whose Position is the top-left corner with Y
        /// decreasing downward, so the bottom edge is Position.Y - Size.Y. The base call receives
        /// rect before the margins are applied.
        /// </summary>
        public override void UpdateDisplayRect(CydeTia.Util.RectangleF rect) {
            base.UpdateDisplayRect(rect);

            float xmargin;
            // A zero-sized side gets no margin. Example: a width of 200 with XMarginRatio 0.1
            // gives xmargin 10, so the text area starts 10 further right and is 180 wide.
            if (rect.Size.X != 0) {
                xmargin = rect.Size.X * XMarginRatio * 0.5f;
                rect.Position.X += xmargin;
                rect.Size.X -= 2 * xmargin;
            }
            float ymargin;
            // The Y inset moves the top edge down, which in this coordinate system means
            // subtracting.
            if (rect.Size.Y != 0) {
                ymargin = rect.Size.Y * YMarginRatio * 0.5f;
                rect.Position.Y -= ymargin;
                rect.Size.Y -= 2 * ymargin;
            }
            float desiredW = TotalDesiredWidth;
            float desiredH = TotalDesiredHeight;
            float wRatio = 1f;
            float hRatio = 1f;
            // Each ratio is the factor needed to fit that side and stays 1 when the side already
            // fits, so text is shrunk but never enlarged.
            if (TotalDesiredHeight > rect.Size.Y) {
                hRatio = rect.Size.Y / TotalDesiredHeight;
            }
            if (desiredW > rect.Size.X) {
                wRatio = rect.Size.X / TotalDesiredWidth;
            }
            // Both axes use the smaller factor to keep glyph proportions. Example: desired 300 by
            // 40 in a 150 by 50 area gives wRatio 0.5 and hRatio 1, so both become 0.5 and the
            // text is 150 by 20. A zero-sized side with a positive desired size gives a factor of
            // 0 and collapses every glyph.
            wRatio = Math.Min(hRatio, wRatio);

            hRatio = wRatio;
            desiredH *= wRatio;
            desiredW *= wRatio;

            float startX, startY;
            // Horizontal text: glyphs sit side by side on one row whose top edge is startY, and
            // the alignment decides where the row starts and which axis is centred.
            if (!IsFontVertical) {
                switch (this.Alignment) {
                    // The row starts at the left edge and is centred vertically, with startY being
                    // the top minus half the unused height.
                    case Alignment.Left:
                        startX = rect.Position.X;
                        startY = rect.Position.Y - (rect.Size.Y - desiredH) * 0.5f;
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Position.X = startX;
                            UIRectData[i].Position.Y = startY;

                            
                            UIRectData[i].Length =  Font.ScreenDimensions[GlyphIndices[i]].X*wRatio;
                            UIRectData[i].Height = Font.ScreenDimensions[GlyphIndices[i]].Y*hRatio;

                            startX += UIRectData[i].Length;
                        }
                        break;
                    // Glyphs are walked from last to first, and each is placed after subtracting
                    // its width, so the last glyph ends exactly on the right edge.
                    case Alignment.Right:
                        startX = rect.Position.X + rect.Size.X;
                        startY = rect.Position.Y - (rect.Size.Y - desiredH) * 0.5f;
                        for (int i = UIRectData.Length - 1; i >= 0; i--) {
                            UIRectData[i].Length = Font.ScreenDimensions[GlyphIndices[i]].X * wRatio;
                            UIRectData[i].Height =  Font.ScreenDimensions[GlyphIndices[i]].Y*hRatio;
                            startX -= UIRectData[i].Length;
                            UIRectData[i].Position.X = startX;
                            UIRectData[i].Position.Y = startY;
                        }
                        break;
                    // Centred horizontally, with the row's top on the area's top.
                    case Alignment.Top:

                        startX = rect.Position.X + (rect.Size.X - desiredW) * 0.5f;
                        startY = rect.Position.Y;
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Position.X = startX;
                            UIRectData[i].Position.Y = startY;
                            UIRectData[i].Length = Font.ScreenDimensions[GlyphIndices[i]].X * wRatio;
                            UIRectData[i].Height = Font.ScreenDimensions[GlyphIndices[i]].Y * hRatio;
                            startX += UIRectData[i].Length;
                        }

                        break;
                    // Setting startY = top - height + desiredH puts the row's lower edge on the
                    // area's bottom. Example: top 100, height 50 and desiredH 20 give startY 70,
                    // so the row spans 70 down to 50.
                    case Alignment.Bottom:
                        startX = rect.Position.X + (rect.Size.X - desiredW) * 0.5f;
                        startY = rect.Position.Y - rect.Size.Y + desiredH;
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Position.X = startX;
                            UIRectData[i].Position.Y = startY;


                            UIRectData[i].Length = Font.ScreenDimensions[GlyphIndices[i]].X * wRatio;
                            UIRectData[i].Height = Font.ScreenDimensions[GlyphIndices[i]].Y * hRatio;

                            startX += UIRectData[i].Length;
                        }
                        break;
                    // Both offsets are half the unused space on that axis.
                    case Alignment.Center:

                        startX = rect.Position.X + (rect.Size.X - desiredW) * 0.5f;
                        startY = rect.Position.Y - (rect.Size.Y - desiredH) * 0.5f;
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Position.X = startX;
                            UIRectData[i].Position.Y = startY;
                            UIRectData[i].Length = Font.ScreenDimensions[GlyphIndices[i]].X * wRatio;
                            UIRectData[i].Height = Font.ScreenDimensions[GlyphIndices[i]].Y * hRatio;
                            startX += UIRectData[i].Length;
                        }
                        break;
                }
            } else {
                // Vertical text: each glyph is placed below the previous one by its own height.
                switch (this.Alignment) {
                    // The column sits against the left edge and is centred vertically.
                    case Alignment.Left:
                        startX = rect.Position.X;
                        startY = rect.Position.Y -(rect.Size.Y - desiredH)*0.5f;
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Position.X = startX;
                            UIRectData[i].Position.Y = startY;

                            UIRectData[i].Length = Font.ScreenDimensions[GlyphIndices[i]].X * wRatio;
                            UIRectData[i].Height = Font.ScreenDimensions[GlyphIndices[i]].Y * hRatio;

                            startY -= UIRectData[i].Height;
                        }
                        break;
                    // Each glyph's right edge is put on the area's right edge separately, so
                    // glyphs of different widths line up on the right.
                    case Alignment.Right:
                        startY = rect.Position.Y - (rect.Size.Y - desiredH)*0.5f;
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Length = Font.ScreenDimensions[GlyphIndices[i]].X * wRatio;
                            UIRectData[i].Height = Font.ScreenDimensions[GlyphIndices[i]].Y * hRatio;

                            UIRectData[i].Position.X = rect.Position.X + rect.Size.X - UIRectData[i].Length;
                            UIRectData[i].Position.Y = startY;

                            startY -= UIRectData[i].Height;


                            
                        }
                        
                        break;
                    // The column starts at the area's top, and each glyph is centred horizontally
                    // on its own.
                    case Alignment.Top:
                        startY = rect.Position.Y ;
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Length = Font.ScreenDimensions[GlyphIndices[i]].X * wRatio;
                            UIRectData[i].Height = Font.ScreenDimensions[GlyphIndices[i]].Y * hRatio;

                            UIRectData[i].Position.X = rect.Position.X + (rect.Size.X - UIRectData[i].Length)*0.5f;
                            UIRectData[i].Position.Y = startY;

                            startY -= UIRectData[i].Height;
                        }
                        
                        break;
                    // Glyphs are walked from last to first, starting at the bottom edge. Adding
                    // the height before placing makes startY each glyph's top, so the last glyph
                    // rests on the bottom.
                    case Alignment.Bottom:
                        startY = rect.Position.Y-rect.Size.Y;
                        for (int i = UIRectData.Length-1; i >= 0; i--) {
                            UIRectData[i].Length = Font.ScreenDimensions[GlyphIndices[i]].X * wRatio;
                            UIRectData[i].Height = Font.ScreenDimensions[GlyphIndices[i]].Y * hRatio;

                            startY += UIRectData[i].Height;

                            UIRectData[i].Position.X = rect.Position.X + (rect.Size.X - UIRectData[i].Length) * 0.5f;
                            UIRectData[i].Position.Y = startY;
                            
                        }
                        break;
                    // The column is centred vertically and each glyph horizontally. An alignment
                    // value not handled by either switch leaves positions unchanged.
                    case Alignment.Center:
                        startY = rect.Position.Y - (rect.Size.Y - desiredH) * 0.5f;
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Length = Font.ScreenDimensions[GlyphIndices[i]].X * wRatio;
                            UIRectData[i].Height = Font.ScreenDimensions[GlyphIndices[i]].Y * hRatio;

                            UIRectData[i].Position.X = rect.Position.X + (rect.Size.X - UIRectData[i].Length) * 0.5f;
                            UIRectData[i].Position.Y = startY;

                            startY -= UIRectData[i].Height;
                            
                        }
                        break;
                        
                }
            }
            
            
        }
        #endregion

        #region Utility
        /// <summary>
        /// Returns the text the quads were built from, which SetText updates.
        /// </summary>
        public override string GetComparisonString() {
            return Text;
        }
        #endregion
        #region Properties
        public override bool IsTextControl {
            get {
                return true;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Rebuilds the quads from the stored text with the current font and lays them out again in
        /// the current display rectangle.
        /// </summary>
        public override void Refresh() {
            SetText(Text);
        }
        /// <summary>
        /// The rebuild must come first, because layout reads the new GlyphIndices and array and the
        /// rebuild discards old positions.
        /// </summary>
        public void SetText(string text) {
            InitializeUIRectData(text, Font);
            UpdateDisplayRect(DisplayRectangle);
        }
        /// <summary>
        /// Also switches the font, since the rebuild assigns Font.
        /// </summary>
        public void SetText(string text, UIFont font) {
            InitializeUIRectData(text, font);
            UpdateDisplayRect(DisplayRectangle);
        }
        #endregion
        #endregion
    }
}
