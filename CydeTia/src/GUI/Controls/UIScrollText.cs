/*
 * Lays out word-wrapped, scrollable text as one glyph rectangle per visible character, followed by
 * a scroll bar rectangle and its background as the last two entries of UIRectData. InitUIRects
 * splits the text into words at spaces and '|' returns and builds the glyph rects.
 * UpdateDisplayRect wraps words into lines, clips and fades lines at the top and bottom edges,
 * aligns them, and sizes the bar from YOffset and MaxYOffset. Update turns thumbstick input and
 * scroll bar dragging into a velocity on YOffset, and lays the text out again whenever that
 * velocity is nonzero.
 */
namespace CydeTia.GUI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Xna.Framework;

    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
    using CydeTia.Graphics.TwoDimensional.SpriteSheets;
    using CydeTia.Gameplay;
    using CydeTia.Gameplay.Input;
    using CydeTia.Util;
    using CydeTia.GameStateManagement.Screens.UIScreens;

    public class UIScrollText : UIControl
    {
        /// <summary>
        /// Scratch buffers shared by every instance; InitUIRects clears and refills them, then
        /// copies them into the instance arrays, so their contents mean nothing outside that
        /// method.
        /// </summary>
        protected static List<float> _WordWidths = new List<float>();
        protected static List<byte> _WordLetterCounts = new List<byte>();
        protected static List<VertexUIRect> _UIRects = new List<VertexUIRect>();
        protected static List<int> _ReturnWordIndices = new List<int>();

        #region Fields

        public UIFont Font;

        /// <summary>
        /// Per word, in text order: the total glyph width and the glyph count; the counts let
        /// layout step through UIRectData word by word.
        /// </summary>
        public float[] WordWidths;
        public byte[] WordLetterCounts;
        /// <summary>
        /// Indices of words that end at a '|' return; layout ends a line after each of them.
        /// </summary>
        public int[] ReturnWordIndices;

        public float PreviousYOffset;
        public float YOffsetVel;
        /// <summary>
        /// Scroll distance added to every line's Y; kept within 0..MaxYOffset after each layout.
        /// </summary>
        public float YOffset;
        /// <summary>
        /// Text height beyond the visible area, never below 0.0000001, so it can divide the bar
        /// position and also mark text that fits.
        /// </summary>
        public float MaxYOffset;

        /// <summary>
        /// Shift applied to the rect given to UpdateDisplayRect before layout; DisplayRectangle is
        /// restored without it afterwards.
        /// </summary>
        public Vector2 Offset;

        /// <summary>
        /// Margins are fractions of the text area, split half on each side.
        /// </summary>
        public float XMarginRatio;
        public float YMarginRatio;

        /// <summary>
        /// Fraction of the display width taken off the right side for the scroll bar strip.
        /// </summary>
        public float ScrollBarWidthRatio;

        public Color ScrollBarTint;
        public Color ScrollBarHighlight;
        public Color ScrollBarBackgroundTint;
        public Color ScrollBarBackgroundHighlight;

        public float LineHeight;
        public float SpaceWidth;

        public float ScrollSpeed;

        /// <summary>
        /// Hit area for starting a drag, set from the background rect at the end of
        /// UpdateDisplayRect.
        /// </summary>
        private RectangleF ScrollBarRect;

        private bool DragScrolling;

        /// <summary>
        /// When true, text shorter than the area is moved down so it sits centered vertically.
        /// </summary>
        public virtual bool CenterVertical
        {
            get { return true; }
        }

        /// <summary>
        /// Lets a subclass take thumbstick scrolling and drag starts without the cursor being over
        /// the control.
        /// </summary>
        protected virtual bool ForceScrollFocus
        {
            get { return false; }
        }

        private bool ForceHighlight = true;

        #endregion //Fields
        #region Constructors

        public UIScrollText(BlendType blendType, Alignment alignment, UIFont font, Color tint, Color highlightTint, float xMargin, float yMargin, string scrollBar, string scrollBarBackground, float scrollBarWidthRatio, Color scrollBarTint, Color scrollBarHighlight, Color scrollBarBackgroundTint, Color scrollBarBackgroundHighlight, float scrollSpeed, string text, UIGameScreen owningScreen)
        {
            this.Blend = blendType;
            this.Alignment = alignment;
            this.Font = font;
            this.Tint = tint;
            this.TintCursorOver = highlightTint;
            this.XMarginRatio = xMargin;
            this.YMarginRatio = yMargin;
            this.ScrollBarWidthRatio = scrollBarWidthRatio;
            this.ScrollBarTint = scrollBarTint;
            this.ScrollBarHighlight = scrollBarHighlight;
            this.ScrollBarBackgroundTint = scrollBarBackgroundTint;
            this.ScrollBarBackgroundHighlight = scrollBarBackgroundHighlight;
            this.OwningScreen = owningScreen;
            this.ScrollSpeed = scrollSpeed;
            this.InitUIRects(text, scrollBar, scrollBarBackground);
        }

        /// <summary>
        /// Takes the font, tints, margins and scroll bar sprites from a theme.
        /// </summary>
        public UIScrollText(BlendType blendType, Alignment alignment, UITheme theme, float scrollSpeed, string text, UIGameScreen owningScreen = null) : this(blendType, alignment, theme.Font, theme.TextTint, theme.TextHighlight, theme.BlockXMargin, theme.BlockYMargin, theme.ScrollBar, theme.ScrollBarBackground, theme.ScrollBarWidthRatio, theme.ScrollBarTint, theme.ScrollBarHighlight, theme.ScrollBarBackgroundTint, theme.ScrollBarBackgroundHighlight, scrollSpeed, text, owningScreen) { }

        #endregion //Constructors
        #region Methods

        /// <summary>
        /// Rebuilds all word data and UIRectData from text; glyph and bar positions stay unset
        /// until UpdateDisplayRect runs.
        /// </summary>
        protected virtual void InitUIRects(string text, string scrollBar, string scrollBarBackground)
        {
            //Remove any returns at the beginning of the text.
            int firstNonReturnCharIndex = 0;
            // If the text is only '|' characters the loop never breaks, the index stays 0 and
            // nothing is removed.
            for (int returnIndex = 0; returnIndex < text.Length; returnIndex++)
            {
                if (text[returnIndex] != '|')
                {
                    firstNonReturnCharIndex = returnIndex;
                    break;
                }
            }
            text = text.Substring(firstNonReturnCharIndex);

            // Characters the font has no glyph for (tabs, newlines, accented letters) are dropped,
            // as RemoveInvalidGlyphs does for the callers that show outside text.
            char[] chars = text.RemoveInvalidGlyphs().ToCharArray();
            _WordWidths.Clear();
            _WordLetterCounts.Clear();
            _UIRects.Clear();
            _ReturnWordIndices.Clear();

            float currentWordWidth = 0f;
            int textOffset = 0;
            int charIndex;

            Vector2 direction = new Vector2(1f, 0f);

            for (int charSearchIndex = 0; charSearchIndex < chars.Length; charSearchIndex++)
            {
                charIndex = chars[charSearchIndex] - 32;// - 32 maps the space character to font index 0.

                switch (charIndex)
                {
                    case 0:  //Space break.
                    case 92: //Return character '|'.
                        //Looking for the start index of the second returned words.
                        if (charIndex == 92)
                        {
                            // Stores the index the word ending here is about to get: for "Hi
                            // you|ok" the words are Hi, you and ok, and the stored index is 1.
                            _ReturnWordIndices.Add(_WordWidths.Count);
                        }
                        //Take out the space and push it to the next line.
                        _WordWidths.Add(currentWordWidth);
                        currentWordWidth = 0f;
                        // The characters since the last break equal the glyph rects added for this
                        // word, because every non-break character adds exactly one rect; two
                        // spaces in a row give a word with width 0 and 0 letters.
                        _WordLetterCounts.Add((byte)(charSearchIndex - textOffset));
                        textOffset = charSearchIndex + 1;//Don't include the break char.
                        break;
                    default:
                        VertexUIRect uiRect = new VertexUIRect();

                        uiRect.Direciton = direction;
                        uiRect.Length = this.Font.ScreenDimensions[charIndex].X;
                        uiRect.Height = this.Font.ScreenDimensions[charIndex].Y;

                        uiRect.TexCoordLoc = this.Font.Sequence.Locations[charIndex];
                        uiRect.TexCoordSize = this.Font.Sequence.Sizes[charIndex];

                        uiRect.Tint = this.Tint;
                        uiRect.ULength = 1f;
                        uiRect.UOffset = 0f;

                        _UIRects.Add(uiRect);

                        currentWordWidth += uiRect.Length;
                        break;
                }
            }
            //Add last remaining chars as a word.
            _WordWidths.Add(currentWordWidth);
            _WordLetterCounts.Add((byte)(chars.Length - textOffset));

            // The local ScrollBarRect below is a vertex rect, not the field of the same name used
            // for hit testing.
            AnimationData2D ScrollBar = SpriteSheetManager.UISheet.Animations[scrollBar];
            AnimationData2D ScrollBarBackground = SpriteSheetManager.UISheet.Animations[scrollBarBackground];

            VertexUIRect ScrollBarRect = new VertexUIRect();

            // With direction (0,-1), Length runs down the screen and Height runs across it, which
            // is why layout sets the bar's Length from a height and its Height from a width.
            ScrollBarRect.Direciton = new Vector2(0f, -1f);
            ScrollBarRect.TexCoordLoc = ScrollBar.Locations[0];
            ScrollBarRect.TexCoordSize = ScrollBar.Size;
            ScrollBarRect.ULength = 1f;
            ScrollBarRect.UOffset = 0f;
            ScrollBarRect.Tint = ScrollBarTint;

            _UIRects.Add(ScrollBarRect);

            VertexUIRect ScrollBarBackgroundRect = new VertexUIRect();

            ScrollBarBackgroundRect.Direciton = new Vector2(0f, -1f);
            ScrollBarBackgroundRect.TexCoordLoc = ScrollBarBackground.Locations[0];
            ScrollBarBackgroundRect.TexCoordSize = ScrollBarBackground.Size;
            ScrollBarBackgroundRect.ULength = 1f;
            ScrollBarBackgroundRect.UOffset = 0f;
            ScrollBarBackgroundRect.Tint = ScrollBarBackgroundTint;

            _UIRects.Add(ScrollBarBackgroundRect);

            // Line height and space width come from glyph 0, the space.
            LineHeight = this.Font.ScreenDimensions[0].Y;
            SpaceWidth = this.Font.ScreenDimensions[0].X;

            _WordWidths.Add(0f);
            _WordLetterCounts.Add(0);
            // Arrays are copied out so the shared lists can be reused by the next instance.
            this.WordWidths = _WordWidths.ToArray();
            this.WordLetterCounts = _WordLetterCounts.ToArray();
            this.ReturnWordIndices = _ReturnWordIndices.ToArray();
            this.UIRectData = _UIRects.ToArray();
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            // Kept so DisplayRectangle can be restored without Offset; Update and SetText pass
            // DisplayRectangle back in, and keeping the offset would add it again on every call.
            RectangleF rectCpy = rect;

            //Offset the text rect.
            rect.Position.X += this.Offset.X;
            rect.Position.Y += this.Offset.Y;

            base.UpdateDisplayRect(rect);

            RectangleF drCopy = this.DisplayRectangle;
            // drCopy is the text area: the display minus the scroll bar strip and the margins,
            // with Y decreasing downward, so its bottom is Position.Y - Size.Y.
            drCopy.Size.X -= this.DisplayRectangle.Size.X * this.ScrollBarWidthRatio;

            float xMargin = drCopy.Size.X * this.XMarginRatio;
            drCopy.Position.X += xMargin * 0.5f;
            drCopy.Size.X -= xMargin;

            float yMargin = drCopy.Size.Y * this.YMarginRatio;
            drCopy.Position.Y -= yMargin * 0.5f;
            drCopy.Size.Y -= yMargin;

            int uiRectIndex = 0;
            int wordIndex = 0;
            int wordRectIndex = 0;
            int lineCount = 0;

            float currentDeclinationX = drCopy.Position.X;
            float currentDeclinationY = drCopy.Position.Y + this.YOffset;

            float currentLineLength;
            // Each pass lays out one line, until every glyph rect before the two bar rects is
            // placed.
            while (uiRectIndex < this.UIRectData.Length - 2)
            {
                lineCount++;
                currentLineLength = 0f;
                // A word fits if it ends inside the width; each fitted word also adds a space,
                // which is removed again after the loop.
                while (wordIndex < WordWidths.Length && currentLineLength + this.WordWidths[wordIndex] <= drCopy.Size.X)
                {
                    currentLineLength += this.WordWidths[wordIndex] + this.SpaceWidth;

                    wordIndex++;

                    // Ends the line after a word that was followed by '|'.
                    if((from retIndex in ReturnWordIndices
                        where retIndex == wordIndex - 1
                        select retIndex).Count() == 1)
                    {
                        break;
                    }
                }

                if (currentLineLength == 0f)
                {
                    //Skip overly long words instead of making them into one character lines.
                    wordIndex++;
                    // Zeroes the Height of the skipped word's glyphs so they draw nothing, and
                    // still steps uiRectIndex past them to keep it aligned with the word data.
                    for (int ignoredWordIndex = wordRectIndex; ignoredWordIndex < wordIndex; ignoredWordIndex++)
                    {
                        for (int ignoredCharIndex = 0; ignoredCharIndex < this.WordLetterCounts[ignoredWordIndex]; ignoredCharIndex++)
                        {
                            this.UIRectData[uiRectIndex].Height = 0;
                            uiRectIndex++;
                        }
                    }
                    wordRectIndex = wordIndex;

                    continue;
                }
                //Remove space at the end of any word line.
                currentLineLength -= this.SpaceWidth;

                float lineHeight = this.LineHeight;
                float lineDeclinationY = this.LineHeight;

                byte alpha = this.Tint.A;

                //Fade top off.
                if (currentDeclinationY > drCopy.Position.Y)
                {
                    // A line starting above the top edge is clipped: with LineHeight 20 and 5
                    // above, it is drawn at the top, 15 high, with 75% alpha, and the next line
                    // still starts 15 below the top, where it would be unclipped.
                    float dif = currentDeclinationY - drCopy.Position.Y;

                    lineHeight = this.LineHeight - dif;

                    // A line lying fully above the top draws with height 0 and advances a full
                    // LineHeight.
                    if (lineHeight < 0)
                    {
                        lineHeight = 0;
                        lineDeclinationY = this.LineHeight;
                    }
                    else
                    {
                        currentDeclinationY = drCopy.Position.Y;
                        lineDeclinationY = lineHeight;
                    }

                    alpha = (byte)(alpha * (lineHeight / this.LineHeight));
                }

                // A line ending below the bottom edge keeps its position but loses the overshoot
                // from its height and alpha; both fades multiply if a line crosses both edges.
                if (currentDeclinationY - this.LineHeight < drCopy.Position.Y - drCopy.Size.Y)
                {
                    float dif = (drCopy.Position.Y - drCopy.Size.Y) - (currentDeclinationY - this.LineHeight);

                    lineHeight = this.LineHeight - dif;

                    if (lineHeight < 0)
                    {
                        lineHeight = 0;
                        lineDeclinationY = this.LineHeight;
                    }
                    else
                    {
                        lineDeclinationY = lineHeight;
                    }

                    alpha = (byte)(alpha * (lineHeight / this.LineHeight));
                }

                //Alignment.
                switch (this.Alignment)
                {
                    case Alignment.Left:
                        currentDeclinationX = drCopy.Position.X;
                        break;
                    case Alignment.Center:
                        currentDeclinationX = drCopy.Position.X + (drCopy.Size.X - currentLineLength) * 0.5f;
                        break;
                    case Alignment.Right:
                        currentDeclinationX = drCopy.Position.X + drCopy.Size.X - currentLineLength;
                        break;
                    default:
                        currentDeclinationX = drCopy.Position.X;
                        break;
                }

                for (int wIndex = wordRectIndex; wIndex < wordIndex; wIndex++)
                {
                    for (int charIndex = 0; charIndex < this.WordLetterCounts[wIndex]; charIndex++)
                    {
                        this.UIRectData[uiRectIndex].Position.Y = currentDeclinationY;
                        this.UIRectData[uiRectIndex].Position.X = currentDeclinationX;
                        this.UIRectData[uiRectIndex].Height = lineHeight;
                        // Only alpha is set here, and the cursor tint methods change only RGB, so
                        // the edge fade survives highlighting.
                        this.UIRectData[uiRectIndex].Tint.A = alpha;

                        currentDeclinationX += this.UIRectData[uiRectIndex].Length;

                        uiRectIndex++;
                    }

                    // Spaces and returns have no glyph rect, so the gap after each word is added
                    // as a step in X.
                    currentDeclinationX += this.SpaceWidth;
                }

                currentDeclinationY -= lineDeclinationY;

                wordRectIndex = wordIndex;
            }

            float totalTextHeight = lineCount * this.LineHeight;
            // barRatio is 1 whenever the text fits, which makes the bar as tall as the display;
            // IsScrollable tests for this.
            float barRatio = Math.Min(drCopy.Size.Y / totalTextHeight, 1f);

            this.MaxYOffset = Math.Max(totalTextHeight - drCopy.Size.Y, 0.0000001f);
            this.YOffset = MathHelper.Clamp(this.YOffset, 0, MaxYOffset);

            //Center text.
            if (this.CenterVertical && totalTextHeight < drCopy.Size.Y)
            {
                // A negative shift moves text down: an area of 100 and text of 40 give -30,
                // leaving 30 above and 30 below.
                float shiftY = (-drCopy.Size.Y + totalTextHeight) * 0.5f;

                for (int wordChar = 0; wordChar < this.UIRectData.Length - 2; wordChar++)
                {
                    this.UIRectData[wordChar].Position.Y += shiftY;
                }
            }
            //Scroll bar.
            float barHeight = barRatio * this.DisplayRectangle.Size.Y;
            // The bar's position slides with YOffset / MaxYOffset, which is 0 at the start of
            // scrolling and 1 at the end.
            float barY = MathHelper.Lerp(this.DisplayRectangle.Position.Y, this.DisplayRectangle.Bottom + barHeight, YOffset / MaxYOffset);

            // After the glyph loop, uiRectIndex is Length - 2, the bar rect.
            this.UIRectData[uiRectIndex].Position.X = this.DisplayRectangle.Right;
            this.UIRectData[uiRectIndex].Position.Y = barY;
            this.UIRectData[uiRectIndex].Length = barHeight;
            this.UIRectData[uiRectIndex].Height = this.DisplayRectangle.Size.X * this.ScrollBarWidthRatio;

            uiRectIndex++;

            this.UIRectData[uiRectIndex].Position.X = this.DisplayRectangle.Right;
            this.UIRectData[uiRectIndex].Position.Y = this.DisplayRectangle.Position.Y;
            this.UIRectData[uiRectIndex].Length = this.DisplayRectangle.Size.Y;
            this.UIRectData[uiRectIndex].Height = this.DisplayRectangle.Size.X * this.ScrollBarWidthRatio;
            this.UIRectData[uiRectIndex].InsureTextureProportionalUVCoordinates();

            // The hit area is the strip left of the display's right edge, as wide as the
            // background rect's Height and as tall as its Length.
            this.ScrollBarRect.Position = new Vector2(this.UIRectData[uiRectIndex].Position.X - this.UIRectData[uiRectIndex].Height, this.UIRectData[uiRectIndex].Position.Y);
            this.ScrollBarRect.Size = new Vector2(this.UIRectData[uiRectIndex].Height, this.UIRectData[uiRectIndex].Length);

            this.DisplayRectangle = rectCpy;
        }

        public override void SetCursorOutTint()
        {
            // Only RGB is changed, leaving the per-line alpha set by UpdateDisplayRect; the two
            // bar rects keep their own tints.
            for (int uiRectIndex = 0; uiRectIndex < this.UIRectData.Length - 2; uiRectIndex++)
            {
                this.UIRectData[uiRectIndex].Tint.R = this.Tint.R;
                this.UIRectData[uiRectIndex].Tint.G = this.Tint.G;
                this.UIRectData[uiRectIndex].Tint.B = this.Tint.B;
            }
        }

        public override void SetCursorOverTint()
        {
            for (int uiRectIndex = 0; uiRectIndex < this.UIRectData.Length - 2; uiRectIndex++)
            {
                this.UIRectData[uiRectIndex].Tint.R = this.TintCursorOver.R;
                this.UIRectData[uiRectIndex].Tint.G = this.TintCursorOver.G;
                this.UIRectData[uiRectIndex].Tint.B = this.TintCursorOver.B;
            }
        }

        public override bool IsScrollable()
        {
            // The bar's Length equals the display height only when barRatio was 1, that is, when
            // all the text fits.
            return !(this.UIRectData[this.UIRectData.Length - 2].Length == this.DisplayRectangle.Size.Y);
        }

        public UIScrollText SetForceHighlight(bool forceHighlight)
        {
            // Returns this so the call can be chained after the constructor.
            this.ForceHighlight = forceHighlight;
            return this;
        }

        public override bool ForceCursorBoundRect()
        {
            return this.ForceHighlight;
        }

        public override bool IsTextControl
        {
            get { return true; }
        }

        public void SetText(string text, UITheme theme)
        {
            // Only the font and scroll bar sprites come from the theme; tints and margins keep
            // their current values. The layout is then redone with the current DisplayRectangle.
            this.Font = theme.Font;
            this.InitUIRects(text, theme.ScrollBar, theme.ScrollBarBackground);

            this.UpdateDisplayRect(this.DisplayRectangle);
        }

        public UIScrollText AdjustMargins(float xMargin, float yMargin)
        {
            this.XMarginRatio = xMargin;
            this.YMarginRatio = yMargin;

            return this;
        }

        public override void Update()
        {
            // While another layer is active or the primary controller has focus, dragging and
            // momentum stop and nothing else updates, including the scroll bar texture shift.
            if (UIManager.ActiveLayerIndex != this.LayerIndex || InputManager.PrimaryControllerHasFocus)
            {
                this.DragScrolling = false;
                this.YOffsetVel = 0f;
                return;
            }

            //Scroll bar tinting.
            if (this.MaxYOffset > 0.0000001f)
            {
                // Scrollable text slides the bar and background textures each frame; the highlight
                // branch below resets the bar's shift to 0.
                this.UIRectData[this.UIRectData.Length - 2].UOffset += -0.02f * ClientManager.TS;
                this.UIRectData[this.UIRectData.Length - 1].UOffset += UIThemes.ScrollBarShift * ClientManager.TS;
            }
            else
            {
                this.UIRectData[this.UIRectData.Length - 2].UOffset = 0f;
            }

            // Releasing A ends a drag even when the cursor has left the control.
            if (InputManager.UIController.Buttons.A.State == ButtonWrapperState.Released)
            {
                this.DragScrolling = false;
            }

            if ((UIManager.Cursor.IsActive && this.DisplayRectangle.Intersects(UIManager.Cursor.Position)) || this.ForceScrollFocus)
            {
                //Right thumbstick scroll.
                if (InputManager.UIController.ThumbSticks.Right.Y != 0)
                {
                    // The squared stick value keeps its sign, so half tilt gives a quarter of full
                    // speed; pushing up lowers YOffset.
                    this.YOffsetVel -= Math.Sign(InputManager.UIController.ThumbSticks.Right.Y) * InputManager.UIController.ThumbSticks.Right.Y * InputManager.UIController.ThumbSticks.Right.Y * this.LineHeight * 0.0444f * ClientManager.TS;
                }

                //Down/drag scroll on the scroll bar.
                if (!this.DragScrolling && InputManager.UIController.Buttons.A.State == ButtonWrapperState.Pressed && this.ScrollBarRect.Intersects(UIManager.Cursor.Position))
                {
                    this.DragScrolling = true;
                }
            }

            if (this.DragScrolling)
            {
                // Sets the velocity to the gap between YOffset and a target taken from the
                // cursor's position along the bar strip. The strip is widened by half the bar at
                // each end and the position is clamped to 0..1, so with TS 1 the next step lands
                // on the target.
                this.YOffsetVel = this.MaxYOffset * MathHelper.Clamp(MathUtil.GetLerpAmount(this.ScrollBarRect.Top - this.UIRectData[this.UIRectData.Length - 2].Length * 0.5f, this.ScrollBarRect.Bottom + this.UIRectData[this.UIRectData.Length - 2].Length * 0.5f, UIManager.Cursor.Position.Y), 0f, 1f) - this.YOffset;
            }

            this.YOffset += this.YOffsetVel * ClientManager.TS;
            //Overscrolling decay.
            if ( this.YOffsetVel != 0f )
            {
                float beforeYOffset = this.YOffset;
                // Clamps after the move: hitting either end stops momentum, and the text is laid
                // out again with the new offset.
                this.YOffset = MathHelper.Clamp( this.YOffset, 0f, MaxYOffset );

                this.UpdateDisplayRect( this.DisplayRectangle );
                if ( beforeYOffset != this.YOffset )
                {
                    this.YOffsetVel = 0f;
                }
            }
            // Momentum then eases toward 0 through MathUtil.Ease.
            MathUtil.Ease( ref this.YOffsetVel, 0, 0.1f, ClientManager.TS );

            // Highlights while dragging, or while YOffset has moved more than 0.001 per time step
            // since the last frame.
            if (this.DragScrolling || Math.Abs(this.YOffset - this.PreviousYOffset) > 0.001f * ClientManager.TS)
            {
                this.UIRectData[this.UIRectData.Length - 2].Tint = this.ScrollBarHighlight;
                this.UIRectData[this.UIRectData.Length - 1].Tint = this.ScrollBarBackgroundHighlight;

                this.UIRectData[this.UIRectData.Length - 2].UOffset = 0f;
            }
            else
            {
                this.UIRectData[this.UIRectData.Length - 2].Tint = this.ScrollBarTint; 
                this.UIRectData[this.UIRectData.Length - 1].Tint = this.ScrollBarBackgroundTint;
            }

            // Stored for the next frame's movement test above.
            this.PreviousYOffset = this.YOffset;
        }

        #endregion //Methods
    }
}
