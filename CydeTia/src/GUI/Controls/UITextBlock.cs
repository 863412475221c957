/*
 * Lays out multi-word text as word-wrapped lines inside a rectangle, one textured quad per
 * character. Building the quads splits the text at spaces into words, each keeping its trailing
 * space, and records each word's character range and total width. Layout places words line by line
 * and moves a word to a new line when it would pass the right edge. It then aligns lines left,
 * right or centred, centres the block vertically when it is shorter than the area, and hides
 * glyphs that fall outside by setting their Length to 0.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    public class UITextBlock : UIControl
    {
        #region Members

        #region Retained
        /// <summary>
        /// Font supplying texture coordinates, per-glyph sizes through ScreenDimensions, and the
        /// line height GreatestScreenDimensionY. It must be set before InitializeData runs.
        /// </summary>
        public UIFont Font;
        #endregion

        #region Derived
        /// <summary>
        /// Unscaled width of each word in the font's screen units, including its trailing space.
        /// </summary>
        public float[] WordWidths;

        /// <summary>
        /// Character range of each word as [StartIndices[k], EndIndices[k]). Consecutive words
        /// share a boundary, so the ranges cover the text with no gaps. Example: "ab cd" gives
        /// words 0..3 ("ab ") and 3..5 ("cd").
        /// </summary>
        public int[] StartIndices;
        public int[] EndIndices;
        /// <summary>
        /// Glyph index for each character, parallel to UIRectData.
        /// </summary>
        public byte[] GlyphIndices;

        /// <summary>
        /// Index of the first word that did not fit above the area's bottom. Layout assigns it only
        /// when something overflows and otherwise leaves the previous value.
        /// </summary>
        public int NextWordIndex;

        /// <summary>
        /// Fraction of width and height removed as margins, half on each side; both are zero unless
        /// the margin constructor is used.
        /// </summary>
        public float XMarginRatio;
        public float YMarginRatio;
        #endregion
        #endregion

        #region Initialization
        /// <summary>
        /// Font and Tint are assigned before InitializeData, because it reads both.
        /// </summary>
        public UITextBlock(Alignment alignment, BlendType blendType, UIFont font, Color tint, Color cursorOverTint, string text, UIGameScreen owningScreen) {
            this.Alignment = alignment;
            this.Blend = blendType;
            this.OwningScreen = owningScreen;
            this.Font = font;
            this.Tint = tint;
            this.TintCursorOver = cursorOverTint;

            InitializeData(text);
        }
        /// <summary>
        /// Margins are read only during layout, so setting them after the quads are built is
        /// enough.
        /// </summary>
        public UITextBlock(Alignment alignment, BlendType blendType, UIFont font, Color tint, Color cursorOverTint, float xMargin, float yMargin, string text, UIGameScreen owningScreen)
            : this(alignment, blendType, font, tint, cursorOverTint, text, owningScreen) {
            this.XMarginRatio = xMargin;
            this.YMarginRatio = yMargin;
        }
        /// <summary>
        /// The theme supplies alignment, font and colours; margins are not taken from it and stay
        /// zero.
        /// </summary>
        public UITextBlock(BlendType blendType, UITheme theme, string text, UIGameScreen owningScreen) :this(theme.Alignment, blendType, theme.Font, theme.TextTint, theme.TextHighlight, text, owningScreen){ }
        
        /// <summary>
        /// Builds one quad per character at its natural size and derives the word ranges and
        /// widths; positions are set only by UpdateDisplayRect.
        /// </summary>
        private void InitializeData(string text) {
            char[] characters = text.ToCharArray();
            GlyphIndices = new byte[characters.Length];
            UIRectData = new VertexUIRect[characters.Length];

            #region Initialize Display Rect Data
            // Starts at one so that text with no spaces is one word. Each space adds one, so
            // repeated spaces produce words made of a single space, as in "a  b" giving "a ", " "
            // and "b".
            int wordCount = 1;
            byte glyphIndex;
            for (int i = 0; i < characters.Length; i++) {
                // A space (32) becomes glyph 0, which is what marks word boundaries below; the
                // byte cast keeps only the low eight bits of the difference.
                glyphIndex = (byte)(characters[i]-32);
                GlyphIndices[i] = glyphIndex;

                UIRectData[i].TexCoordLoc = Font.Sequence.SubAnimation(glyphIndex).Locations[0];
                UIRectData[i].TexCoordSize = Font.Sequence.SubAnimation(glyphIndex).Size;

                // Natural glyph size. Layout later overwrites Length and uses 0 to hide a glyph,
                // while Height keeps this value.
                UIRectData[i].Length = Font.ScreenDimensions[glyphIndex].X;
                UIRectData[i].Height = Font.ScreenDimensions[glyphIndex].Y;

                UIRectData[i].Direciton = new Vector2(1f, 0f);
                UIRectData[i].ULength = 1f;
                UIRectData[i].UOffset = 0f;

                UIRectData[i].Tint = Tint;

                if (glyphIndex==0)
                    wordCount++;
            }
            #endregion
            
            #region Initialize Word Data
            // Empty text still yields one word with start 0, end 0 and width 0.
            WordWidths = new float[wordCount];
            StartIndices = new int[wordCount];
            StartIndices[0] = 0;
            EndIndices = new int[wordCount];
            EndIndices[wordCount-1] = characters.Length;

            // i runs one past the character index, so a space at i-1 ends the current word at i,
            // with the space included, and starts the next word at i.
            int startIndex = 1;
            int endIndex = 0;
            for (int i = 1; i <= characters.Length; i++) {
                glyphIndex = (byte)(characters[i - 1]-32);
                if (glyphIndex == 0) {
                    StartIndices[startIndex++] = i;
                    EndIndices[endIndex++] = i;
                }
            }

            // Widths sum the glyph Lengths set above, so each includes its trailing space.
            for (int i = 0; i < WordWidths.Length; i++) {
                WordWidths[i] = 0f;
                for (int j = StartIndices[i]; j < EndIndices[i]; j++) {
                    WordWidths[i] += UIRectData[j].Length;
                }
            }
            #endregion
        }
        #endregion

        #region Interface
        #region Update
        /// <summary>
        /// Places the glyphs inside the area with Y decreasing downward, so the top edge is
        /// Position.Y and the bottom is Position.Y - Size.Y. Margins are subtracted from
        /// DisplayRectangle itself after the base call, leaving the stored rectangle inset. Only
        /// Left, Right and Center are handled; any other alignment leaves positions as they were.
        /// </summary>
        public override void UpdateDisplayRect(RectangleF rect) {
            base.UpdateDisplayRect(rect);

            float xmargin;
            // Example: a width of 200 with XMarginRatio 0.1 moves the left edge 10 to the right
            // and leaves 180.
            if (DisplayRectangle.Size.X != 0) { 
                xmargin = DisplayRectangle.Size.X * XMarginRatio * 0.5f;
                DisplayRectangle.Position.X += xmargin;
                DisplayRectangle.Size.X -= 2 * xmargin;
            }
            float ymargin;
            if (DisplayRectangle.Size.Y != 0) { 
                ymargin = DisplayRectangle.Size.Y * YMarginRatio * 0.5f;
                DisplayRectangle.Position.Y -= ymargin;
                DisplayRectangle.Size.Y -= 2 * ymargin;
            }

            float right = DisplayRectangle.Position.X + DisplayRectangle.Size.X;
            float bottom = DisplayRectangle.Position.Y - DisplayRectangle.Size.Y;

            float curX, curY;
            switch(this.Alignment) {
                // Greedy wrapping from the top-left corner, with each line advancing down by the
                // font's largest glyph height.
                case Alignment.Left:
                    curX = DisplayRectangle.Position.X;
                    curY = DisplayRectangle.Position.Y;
                    for (int i = 0; i < StartIndices.Length; i++) {
                        // A word that would cross the right edge moves to a new line unless it
                        // already starts a line, so a word wider than the area stays where it is.
                        if (curX + WordWidths[i]> right && curX != DisplayRectangle.Position.X) {
                            curY -= Font.GreatestScreenDimensionY;
                            curX = DisplayRectangle.Position.X;
                        }

                        // If this line would reach below the bottom, this word and every later
                        // character are hidden and layout stops.
                        if (curY - Font.GreatestScreenDimensionY < bottom) {
                            NextWordIndex = i;
                            for (int j = StartIndices[i]; j < UIRectData.Length; j++) {
                                UIRectData[j].Length = 0;
                            }
                            break;
                        } else {
                            for (int j = StartIndices[i]; j < EndIndices[i]; j++) {
                                UIRectData[j].Position.X = curX;
                                UIRectData[j].Position.Y = curY;
                                // Glyphs that would touch or cross the right edge are hidden but
                                // still advance curX, so the rest of an over-wide word stays
                                // hidden too.
                                if (curX + Font.ScreenDimensions[GlyphIndices[j]].X < right) {
                                    UIRectData[j].Length = Font.ScreenDimensions[GlyphIndices[j]].X;
                                } else {
                                    UIRectData[j].Length = 0;
                                }
                                
                                curX += Font.ScreenDimensions[GlyphIndices[j]].X;
                            }
                        }
                    }

                    // curY becomes the bottom of the last line.
                    curY -= Font.GreatestScreenDimensionY;
                    // over is the area's vertical centre minus the text block's centre, where the
                    // block spans from the top down to curY. A negative value shifts everything
                    // down to centre the block, while taller text stays pinned to the top.
                    // Example: top 100, height 60 and one 20-high line give over = 70 - 90 = -20,
                    // moving the line to span 80 down to 60.
                    float over = DisplayRectangle.Position.Y - DisplayRectangle.Size.Y * 0.5f - (DisplayRectangle.Position.Y - (DisplayRectangle.Position.Y - curY) * 0.5f);
                    if (over > 0) {
                        over = 0;
                    } else {
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Position.Y += over;
                        }
                    } break;
                // Words are placed as for Left, then each finished line is shifted right by the
                // space left on it, right - curX.
                case Alignment.Right:
                    
                    curX = DisplayRectangle.Position.X;
                    curY = DisplayRectangle.Position.Y;
                    // First character of the current line that has not yet been shifted.
                    int lastStrifed = 0;
                    float overhang;
                    for (int i = 0; i < StartIndices.Length; i++) {
                        
                        // On wrapping, the line that just ended, from lastStrifed up to this word,
                        // is shifted before moving down. Its width includes the trailing space of
                        // its last word.
                        if (curX + WordWidths[i] > right && curX != DisplayRectangle.Position.X) {
                            overhang = right - curX;
                            for (int j = lastStrifed; j < StartIndices[i]; j++) {
                                UIRectData[j].Position.X+=overhang;
                            }
                            lastStrifed = StartIndices[i];
                            
                            curY -= Font.GreatestScreenDimensionY;
                            curX = DisplayRectangle.Position.X;
                        }
                        // Overflow below the bottom hides this word and everything after it, as in
                        // Left.
                        if (curY - Font.GreatestScreenDimensionY < bottom) {
                            NextWordIndex = i;
                            for (int j = StartIndices[i]; j < UIRectData.Length; j++) {
                                UIRectData[j].Length = 0;
                            }
                            break;
                        } else {
                            for (int j = StartIndices[i]; j < EndIndices[i]; j++) {
                                UIRectData[j].Position.X = curX;
                                UIRectData[j].Position.Y = curY;
                                
                                UIRectData[j].Length = Font.ScreenDimensions[GlyphIndices[j]].X;
                                
                                curX += UIRectData[j].Length;
                            }
                        }
                    }
                    // The last line is shifted after the loop, including any characters hidden by
                    // overflow.
                    overhang = right - curX;
                    for (int i = lastStrifed; i < UIRectData.Length; i++) {
                        UIRectData[i].Position.X += overhang;
                    }
                    // A word wider than the area makes the shift negative and pushes its start
                    // past the left edge; such glyphs are hidden here.
                    for (int i = 0; i < UIRectData.Length; i++) {
                        if (UIRectData[i].Position.X < DisplayRectangle.Position.X) {
                            UIRectData[i].Length = 0;
                        }
                    }
                    // Same vertical centring as in Left.
                    curY -= Font.GreatestScreenDimensionY;
                    over = DisplayRectangle.Position.Y - DisplayRectangle.Size.Y * 0.5f - (DisplayRectangle.Position.Y - (DisplayRectangle.Position.Y - curY) * 0.5f);
                    if (over > 0) {
                        over = 0;
                    } else {
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Position.Y += over;
                        }
                    }
                    break;
                // Words are placed left to right, and each line is centred once it ends; clipping
                // and overflow are handled only after all lines are placed.
                case Alignment.Center:
                    curX = DisplayRectangle.Position.X;
                    curY = DisplayRectangle.Position.Y;
                    lastStrifed = 0;
                    float stringOver = 0;
                    for (int i = 0; i < StartIndices.Length; i++) {

                        if (curX + WordWidths[i] > right && curX != DisplayRectangle.Position.X) {
                            stringOver = 0;
                            // The line's width sums Lengths up to, but not including, the trailing
                            // space before the new word. Example: an area 200 wide and the line
                            // "ab " with 10-wide letters give stringOver 20 and a shift of 100 -
                            // 10 = 90, so the letters span 90 to 110 from the left edge.
                            for (int j = lastStrifed; j < StartIndices[i] - 1; j++) {
                                stringOver += UIRectData[j].Length;
                            }
                            overhang = DisplayRectangle.Position.X + DisplayRectangle.Size.X*0.5f - (DisplayRectangle.Position.X + stringOver * 0.5f);
                            for (int j = lastStrifed; j < StartIndices[i]; j++) {
                                UIRectData[j].Position.X += overhang;
                            }
                            lastStrifed = StartIndices[i];

                            curY -= Font.GreatestScreenDimensionY;
                            curX = DisplayRectangle.Position.X;
                        }
                        for (int j = StartIndices[i]; j < EndIndices[i]; j++) {
                            UIRectData[j].Position.X = curX;
                            UIRectData[j].Position.Y = curY;

                            UIRectData[j].Length = Font.ScreenDimensions[GlyphIndices[j]].X;

                            curX += UIRectData[j].Length;
                        }
                        
                    }
                    // The last line's width counts every remaining character, including a space at
                    // the very end of the text.
                    stringOver = 0;
                    for (int i = lastStrifed; i < UIRectData.Length; i++) {
                        stringOver += UIRectData[i].Length;
                    }
                    overhang = DisplayRectangle.Position.X + DisplayRectangle.Size.X * 0.5f - (DisplayRectangle.Position.X + stringOver * 0.5f);
                    for (int i = lastStrifed; i < UIRectData.Length; i++) {
                        UIRectData[i].Position.X += overhang;
                    } 
                    curY -= Font.GreatestScreenDimensionY;

                    // Same vertical centring as in Left, using the last line's bottom computed
                    // just above.
                    over = DisplayRectangle.Position.Y - DisplayRectangle.Size.Y * 0.5f - (DisplayRectangle.Position.Y - (DisplayRectangle.Position.Y - curY) * 0.5f);
                    if (over > 0) {
                        over = 0;
                    } else {
                        for (int i = 0; i < UIRectData.Length; i++) {
                            UIRectData[i].Position.Y += over;
                        }
                    }
                    // Glyphs sticking out of either side are hidden, which covers words wider than
                    // the area.
                    for (int i = 0; i < UIRectData.Length; i++) {
                        if (UIRectData[i].Position.X < DisplayRectangle.Position.X || (UIRectData[i].Position.X + UIRectData[i].Length) > right) {
                            UIRectData[i].Length = 0;
                        }
                    }
                    // Any glyph whose bottom falls below the area's bottom is hidden. The word
                    // holding the first such glyph becomes NextWordIndex.
                    bool clear =false;
                    for (int i = 0; i < StartIndices.Length; i++) {
                        for (int j = StartIndices[i]; j < EndIndices[i]; j++) {
                            if (UIRectData[j].Position.Y - UIRectData[j].Height < bottom) {
                                if (!clear) {
                                    clear = true;
                                    NextWordIndex = i;
                                }
                                UIRectData[j].Length = 0;

                            }
                        }
                    }
                    break;
              } 
        }
    #endregion
        #region Data
        public override bool IsTextControl {
            get {
                return true;
            }
        }
        #endregion

        
        #endregion
    }
    

}
