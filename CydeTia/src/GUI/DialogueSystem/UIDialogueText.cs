/*
 * Reveals a persona's dialogue line one glyph at a time inside a scrolling text box, with a sound
 * cue and longer pauses after punctuation. InitUIRects turns the text into per-glyph rectangles
 * that all start fully transparent, plus word widths and letter counts, then appends one trailing
 * indicator glyph and the two scroll bar rectangles. Update raises the alpha of each glyph in
 * order as time accumulates, keeping a glyph cursor and a rectangle cursor in step. Once every
 * glyph is shown, the indicator blinks, OnFinish fires once after a grace period, and the base
 * class update takes over.
 */
namespace CydeTia.GUI.DialogueSystem {
	#region Using Directives
	using Microsoft.Xna.Framework;
	using CydeTia.Audio;
	using CydeTia.Gameplay;
	using CydeTia.Gameplay.EventSystem;
	using CydeTia.GameStateManagement.Screens.UIScreens;
	using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
	using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
	using CydeTia.Graphics.TwoDimensional.SpriteSheets;
	using CydeTia.GUI.Controls;
	using CydeTia.GUI.DialogueSystem.SpecificPersonas;
	using System;
	using System.Collections.Generic;
	#endregion
	/// <summary>
	/// Scrollable text beginning at the lower left corner of its DisplayRectangle which, when empty, upon setting, displays its text until it reaches its boundaries, and then only admits more text after losing some from its beginning in a scrolling fashion. Supports wrap new line characters
	/// </summary>
	public class UIDialogueText : UIScrollText {
		#region Fields
		/// <summary>
		/// Shared scratch list reused by every instance's InitUIRects; it is cleared first and
		/// copied out with ToArray, so later reuse does not alter an instance's GlyphIndices.
		/// </summary>
		protected static List<byte> _GlyphIndices = new List<byte>();

		public Chat Dialogue;
		/// <summary>
		/// One entry per visible glyph and per space (32), in text order; '|' breaks leave no
		/// entry. Update walks it with CurrentIndex.
		/// </summary>
		public byte[] GlyphIndices;
		public int CurrentIndex;
		/// <summary>
		/// Index into UIRectData of the next glyph to reveal; it advances only on non-space
		/// entries, since spaces have no rectangle.
		/// </summary>
		public int CurrentUIRectIndex;
		public float ElapsedTime;
		Cue3D Cue;
		public VoidDelegate OnFinish;
		/// <summary>
		/// Seconds after finishing during which YOffset stays pinned to MaxYOffset; zero unless
		/// GoToEnd sets it.
		/// </summary>
		public float FinishScrollDuration;

		// options
		public bool SoundEnabled;
		public bool UseGameTime;
		public float FinishGracePeriodMultiplier;

		// ui options for overrides in super class
		public bool _CenterVertical;
		#endregion

		#region Properties
		public float FinishGracePeriod {
			// Example: 200 characters give 10^0.825 ≈ 6.7 s times the multiplier, while 20 or
			// fewer characters fall to the floor of 1 s. It measures Dialogue.Text, not the
			// stripped display text.
			get { return Math.Max(1, (float)Math.Pow(Dialogue.Text.Length * 0.05f, 0.825f)) * FinishGracePeriodMultiplier; }
		}
		public bool IsFinished = false;
		public override bool CenterVertical {
			get { return _CenterVertical; }
		}
		protected override bool ForceScrollFocus {
			get {
				return IsFinished;
			}
		}
		#endregion

		#region (Con/De)structor(s)
		/// <summary>
		/// A null tint uses the theme's text tint and highlight, while a given tint serves as both;
		/// float.MinValue for scrollBarWidth selects the theme's ratio. The persona's sound cue
		/// starts here, before any glyph is shown.
		/// </summary>
		public UIDialogueText(Chat dialogue, BlendType blendType, Alignment alignment, UITheme theme, float scrollSpeed, string text, UIGameScreen owningScreen,
			bool soundEnabled = true, bool useGameTime = true, float scrollBarWidth = float.MinValue, float finishGracePeriodMultiplier = 1,
			float offsetX = 0, float offsetY = 0, Color? tint = null) :
			base(blendType, alignment, theme.Font, tint == null ? theme.TextTint : tint.Value,
				tint == null ? theme.TextHighlight : tint.Value, theme.BlockXMargin, theme.BlockYMargin,
				theme.ScrollBar, theme.ScrollBarBackground,
				scrollBarWidth == float.MinValue ? theme.ScrollBarWidthRatio :
				scrollBarWidth, theme.ScrollBarTint, theme.ScrollBarHighlight, theme.ScrollBarBackgroundTint,
				theme.ScrollBarBackgroundHighlight, scrollSpeed, text, owningScreen) {
			this.Dialogue = dialogue;
			this.SoundEnabled = soundEnabled;
			if (this.SoundEnabled) {
				Cue = AudioManager.PlaySound(SBType.Dialogue, Dialogue.Persona.SoundCueName);
				Cue.SetPowerRatio(Dialogue.Persona.PitchBend);
			}
			this.UseGameTime = useGameTime;
			this.FinishGracePeriodMultiplier = finishGracePeriodMultiplier;
			this.Offset = new Vector2(offsetX, offsetY);
		}
		#endregion

		#region Methods

		#region Overrides
		protected override void InitUIRects(string text, string scrollBar, string scrollBarBackground) {
			// remove all leading wrap line characters
			int offset = 0;
			// Finds the first character that is neither '|' nor a space; if there is none, offset
			// stays 0 and the text is kept whole.
			for (int i = 0; i < text.Length; i++) {
				if (text[i] != '|' && text[i] != ' ') {
					offset = i;
					break;
				}
			}
			text = text.Substring(offset);
			// setup character loop
			char[] characters = text.ToCharArray();
			// setup UI infrastructure
			List<float> wordWidths = _WordWidths;
			wordWidths.Clear();
			List<byte> wordLetterCounts = _WordLetterCounts;
			wordLetterCounts.Clear();
			List<VertexUIRect> uiRects = _UIRects;
			uiRects.Clear();
			List<byte> glyphIndices = _GlyphIndices;
			glyphIndices.Clear();
			List<int> returnIndices = _ReturnWordIndices;
			returnIndices.Clear();
			// parse through word
			float currentWidth = 0;
			int currentWordStart = 0;
			int key;
			byte lowerKey;
			Vector2 direction = new Vector2(1, 0);
			for (int i = 0; i < characters.Length; i++) {
				// Font tables are indexed from the space character, so key 0 is a space and key 92
				// is the '|' wrap marker.
				key = characters[i] - 32;
				lowerKey = (byte)char.ToLower(characters[i]);
				switch (key) {
				// space
				case 0:
				// |
				case 92:
					break;
				default:
					// set up rect
					VertexUIRect uiRect = default(VertexUIRect);
					uiRect.Direciton = direction;
					uiRect.Length = Font.ScreenDimensions[key].X;
					uiRect.Height = Font.ScreenDimensions[key].Y;
					uiRect.TexCoordLoc = Font.Sequence.Locations[key];
					uiRect.TexCoordSize = Font.Sequence.Sizes[key];
					uiRect.Tint = this.Tint;
					// Glyphs start invisible; Update raises their alpha to Tint.A when their turn
					// comes.
					uiRect.Tint.A = 0;
					uiRect.ULength = 1;
					uiRect.UOffset = 0;
					// add to collections
					uiRects.Add(uiRect);
					glyphIndices.Add(lowerKey);
					// add to word
					currentWidth += uiRect.Length;
					continue;
				}

				// Only separators reach here. A '|' records the index of the word that ends the
				// line, and a space adds glyph entry 32 so Update spends one letter interval on it
				// without a rectangle.
				if (key == 92) { // |
				    returnIndices.Add(wordWidths.Count);
				} else if (key == 0) { // space
				    glyphIndices.Add(lowerKey);
				}
				wordWidths.Add(currentWidth);
				currentWidth = 0;
				// The count excludes the separator: for "ab " the space at i = 2 gives 2 - 0 = 2.
				wordLetterCounts.Add((byte)(i - currentWordStart));
				currentWordStart = i + 1;
			}
			wordWidths.Add(currentWidth);
			wordLetterCounts.Add((byte)(characters.Length - currentWordStart));
			// Runs once, appending the glyph at font index 63 to the last word; Update blinks it
			// at UIRectData.Length - 3 once the text is finished.
			for (key = 63; key < 64; key++) {
				VertexUIRect uiRect = default(VertexUIRect);
				uiRect.Direciton = direction;
				uiRect.Length = Font.ScreenDimensions[key].X;
				uiRect.Height = Font.ScreenDimensions[key].Y;
				uiRect.TexCoordLoc = Font.Sequence.Locations[key];
				uiRect.TexCoordSize = Font.Sequence.Sizes[key];
				uiRect.Tint = this.Tint;
				uiRect.Tint.A = 0;
				uiRect.ULength = 1;
				uiRect.UOffset = 0;
				// add to collections
				uiRects.Add(uiRect);
				wordWidths[wordWidths.Count - 1] += uiRect.Length;
				wordLetterCounts[wordLetterCounts.Count - 1]++;
				glyphIndices.Add((byte)key);
			}

			// setup scroll bar
			AnimationData2D scrollBarAnimation = SpriteSheetManager.UISheet.Animations[scrollBar];
			AnimationData2D scrollBarBackgroundAnimation = SpriteSheetManager.UISheet.Animations[scrollBarBackground];
			// add scroll bar ui rect
			VertexUIRect scrollBarUIRect = default(VertexUIRect);
			scrollBarUIRect.Direciton = new Vector2(0, -1);
            scrollBarUIRect.TexCoordLoc = scrollBarAnimation.Locations[0];
			scrollBarUIRect.TexCoordSize = scrollBarAnimation.Size;
			scrollBarUIRect.ULength = 1;
			scrollBarUIRect.UOffset = 0;
			scrollBarUIRect.Tint = this.ScrollBarTint;
			// The scroll bar and its background must stay the last two rectangles, because Update
			// addresses them as Length - 2 and Length - 1.
			uiRects.Add(scrollBarUIRect);
			// add scroll bar background ui rect
			VertexUIRect scrollBarBackgroundUIRect = default(VertexUIRect);
			scrollBarBackgroundUIRect.Direciton = new Vector2(0, -1);
            scrollBarBackgroundUIRect.TexCoordLoc = scrollBarBackgroundAnimation.Locations[0];
			scrollBarBackgroundUIRect.TexCoordSize = scrollBarBackgroundAnimation.Size;
			scrollBarBackgroundUIRect.ULength = 1;
			scrollBarBackgroundUIRect.UOffset = 0;
			scrollBarBackgroundUIRect.Tint = this.ScrollBarBackgroundTint;
			uiRects.Add(scrollBarBackgroundUIRect);

			// line height property is used for setting new lines
			this.LineHeight = Font.ScreenDimensions[0].Y;

			// space width is the width of the space character
			this.SpaceWidth = Font.ScreenDimensions[0].X;

			// add a byte/word count dummy to the collections
			wordWidths.Add(0);
			wordLetterCounts.Add(0);

			// add arrays to class level variables
			this.WordWidths = wordWidths.ToArray();
			this.WordLetterCounts = wordLetterCounts.ToArray();
			this.ReturnWordIndices = returnIndices.ToArray();
			this.UIRectData = uiRects.ToArray();
			this.GlyphIndices = glyphIndices.ToArray();
			// Resetting both cursors restarts the reveal from the first glyph.
			this.CurrentIndex = 0;
			this.CurrentUIRectIndex = 0;
		}
		public override void Update() {
			// Also brings back into range any change made by the glyph height adjustment during
			// the previous frame.
			this.YOffset = MathHelper.Clamp(this.YOffset, 0, MaxYOffset);
			// set scroll bar tint when scrolling
			if (PreviousYOffset != YOffset) {
				// A change since the last frame highlights the scroll bar and rebuilds the display
				// rectangle; a still frame restores the normal tints.
				UIRectData[UIRectData.Length - 2].Tint = this.ScrollBarHighlight;
				UIRectData[UIRectData.Length - 1].Tint = this.ScrollBarBackgroundHighlight;
				UpdateDisplayRect(this.DisplayRectangle);
			} else {
				UIRectData[UIRectData.Length - 2].Tint = this.ScrollBarTint;
				UIRectData[UIRectData.Length - 1].Tint = this.ScrollBarBackgroundTint;
			}
			this.PreviousYOffset = this.YOffset;
			DialoguePersona Persona = Dialogue.Persona;
			if (!IsFinished) {
				// add to elapsed time
				ElapsedTime += GetElapsedTime();
				// enough time has passed to show another letter
				while (ElapsedTime >= Persona.TimeBetweenLetters) {
					// Each pass consumes one letter interval, so a long frame can reveal several
					// glyphs at once.
					if (CurrentIndex < GlyphIndices.Length) {
						byte glyphIndex = GlyphIndices[CurrentIndex];
						// spaces have no ui rect
						if (glyphIndex != 32) {
							// this glyph should be higher
							if (UIRectData[CurrentUIRectIndex].Height < LineHeight) {
								if (UIRectData[CurrentUIRectIndex].Position.Y > DisplayRectangle.CenterY) {
									this.YOffset -= LineHeight - UIRectData[CurrentUIRectIndex].Height;
								} else {
									this.YOffset += LineHeight - UIRectData[CurrentUIRectIndex].Height;
								}
							}
							if(SoundEnabled) {
								// Writing 0 before the glyph value means two equal glyphs in a row
								// still change the variable.
								AudioManager.SetGlobalVariable("GlyphIndex", 0);
								AudioManager.SetGlobalVariable("GlyphIndex", GlyphIndices[CurrentIndex]);
							}
							UIRectData[CurrentUIRectIndex].Tint.A = (byte)Tint.A;
							CurrentUIRectIndex++;
						}
						ElapsedTime -= Persona.TimeBetweenLetters;
						// Sentence punctuation costs 7 extra intervals and a comma or colon 3
						// extra, driving ElapsedTime negative. Example: at 0.05 s per letter, a
						// '.' subtracts 0.4 s in all, so the next glyph waits about 0.4 s.
						if (glyphIndex == 46 || glyphIndex == 33 || glyphIndex == 63 || glyphIndex == 59) { // ., !, ?, ;
							ElapsedTime -= 7 * Persona.TimeBetweenLetters;
						} else if (glyphIndex == 44 || glyphIndex == 58) { // , :
							ElapsedTime -= 3 * Persona.TimeBetweenLetters;
						}
						CurrentIndex++;
					} else {
						DisposeCue();
					}
					// GlyphIndices always holds at least the trailing indicator entry, so any text
					// reaches this point; ElapsedTime restarts at 0 to time the grace period and
					// the blinking.
					if (CurrentIndex == GlyphIndices.Length) {
						IsFinished = true;
						DisposeCue();
						ElapsedTime = 0;
						break;
					}
				}
			} else {
				ElapsedTime += GetElapsedTime();
				// The indicator's alpha follows a sine wave between 0 and 255, starting at 127
				// when ElapsedTime is 0.
				UIRectData[UIRectData.Length - 3].Tint.A = (byte)((Math.Sin(ElapsedTime * 9) + 1) * 0.5 * 255);
				// invoke event
				if (OnFinish != null) {
					if (ElapsedTime >= FinishGracePeriod) {
						// Clearing the delegate after invoking it makes the callback run only
						// once.
						OnFinish.Invoke();
						OnFinish = null;
					}
				}
				// show all text
				if (ElapsedTime < FinishScrollDuration) {
					this.YOffset = MaxYOffset;
				}
				// The base update runs only after the text is complete, the same moment
				// ForceScrollFocus turns true.
				base.Update();
			}
			// give all others no tint
			for (int i = CurrentUIRectIndex; i < UIRectData.Length - 2; i++) {
				// Hides every glyph rectangle not yet reached, stopping before the two scroll bar
				// rectangles.
				UIRectData[i].Tint.A = 0;
			}
		}
		#endregion

		/// <summary>
		/// Moves both cursors to the end, so the next Update that accumulates one letter interval
		/// marks the text finished; the view then stays pinned to the bottom for 1.25 s.
		/// </summary>
		public void GoToEnd() {
			CurrentUIRectIndex = UIRectData.Length - 2;
			CurrentIndex = GlyphIndices.Length;
			YOffset = MaxYOffset;
			FinishScrollDuration = 1.25f;
		}
		private void DisposeCue() {
			if(Cue != null)
				Cue.Stop();
		}
		private float GetElapsedTime() {
			// Every timer in Update reads through here, so UseGameTime chooses the clock for
			// letter pacing, blinking and the grace period.
			return UseGameTime ? ClientManager.GameTimeSeconds : ClientManager.ElapsedGameTimeSeconds;
		}

		#region Overrides
		public override bool ForceCursorBoundRect() {
			return false;
		}
		public override void RemoveControlFromManager() {
			// The cue is stopped before base removal, so the sound does not outlive the removed
			// control.
			DisposeCue();
			base.RemoveControlFromManager();
		}
		#endregion
		#endregion
	}
}
