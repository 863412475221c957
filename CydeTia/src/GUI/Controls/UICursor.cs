/*
 * Draws a cursor made of a center square and four guide lines, plus a stack of border frames that
 * ease toward a highlight rectangle and two icons with tooltips for inspectable and scrollable
 * controls. UpdatePosition drives each frame: SetPosition clamps the point to the main control or
 * an active popup, lays out the square, icons and tooltips, and runs UpdateIndicators to scan the
 * active layer's controls. SetPosition then sizes the guide lines against LineBoundaryRect as left
 * by the previous call. UpdatePosition then picks the target rectangle, refreshes LineBoundaryRect
 * from it and eases every border toward it. Add, remove, hide and alpha calls are passed on to
 * each child control.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Managers;
using CydeTia.Util;
using CydeTia.GUI;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Gameplay.Input;
using CydeTia.GameStateManagement.Screens.UIScreens;

namespace CydeTia.GUI.Controls
{
	public class UICursor : UIControl
	{
		//Highlight rect relative to size of cursor
		private const float HighlightRectScaleMod = 4.0f;
		/// <summary>
		/// Seconds a still cursor must hover before a tooltip reaches full alpha; also the upper
		/// clamp for both tooltip timers.
		/// </summary>
		private const float ToolTipTime = 3.0f;
		/// <summary>
		/// Exponent on the timer fraction, so alpha rises slowly at first: at 1.5 of 3 seconds it
		/// is 0.5³ = 0.125.
		/// </summary>
		private const float ToolTipAlphaPower = 3.0f;
		private const float ToolTipFadeMultiplier = 6.0f;//tooltip fades at this constant * delta time

		//Position
		public Vector2 Position;
		/// <summary>
		/// When null, UpdatePosition uses a default box centered on Position; UpdateIndicators only
		/// ever assigns it.
		/// </summary>
		public RectangleF? TargetHighlightRect;
		/// <summary>
		/// Region the guide lines stop at; one axis collapses to zero size when the cursor lies
		/// outside the target rectangle on the other axis.
		/// </summary>
		public RectangleF LineBoundaryRect;

		public UIGrid[] Borders;
		/// <summary>
		/// Parallel to Borders: index i holds the easing speed of Borders[i].
		/// </summary>
		public float[] BorderEasingSpeeds;
		public UIGraphic ScrollIndicator;
		public UIGraphic InfoIndicator;
		public bool Idle; //True if the cursor has stoped moving
		private float ScrollToolTime; //Amount in seconds the tool tip has been shown
		/// <summary>
		/// Same role as ScrollToolTime, for the info tooltip.
		/// </summary>
		private float InfoToolTime;
		
		public UIShadowedLabel ScrollTooltip;
		public UIShadowedLabel InfoTooltip;

		//Local vars for tool tips
		//The alpha used to actually draw
		private float ScrollToolAlpha;
		private float InfoToolAlpha;



		/// <summary>
		/// Both animation names must exist in the UI sprite sheet, as they are looked up by key.
		/// </summary>
		public UICursor(BlendType blend, string cursorCenterAnimation, string guideLineAnimation, Color centerTint, Color guideLineTint, float cursorScreenSize, float guideLineWidth, int numBorders)
		{
			//base info
			Blend = blend;
			Tint = centerTint;
			TintCursorOver = guideLineTint;

			//Animation rects
			InitializeUIRects(SpriteSheetManager.UISheet.Animations[cursorCenterAnimation], SpriteSheetManager.UISheet.Animations[guideLineAnimation], cursorScreenSize, guideLineWidth);
			
			Borders = new UIGrid[numBorders];
			BorderEasingSpeeds = new float[numBorders];
			// Speeds run 0.4, 0.364, 0.331 and so on, each 0.91 of the previous, so each border
			// eases at a different rate; EnableTrail rebuilds the same sequence.
			float currentSpeed = 0.4f;
			for (int i = 0; i < numBorders; i++)
			{
				Borders[i] = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1);
				BorderEasingSpeeds[i] = currentSpeed;
				currentSpeed *= 0.91f;
				Borders[i].Tint = Borders[i].TintCursorOver;
				Borders[i].Tint.A = (byte)(Borders[i].Tint.A * 0.5f);
				Borders[i].SetCursorOutTint();
				// Element 8 of each border gets the highlight color with alpha 80 / numBorders,
				// e.g. 20 with four borders, so more borders each get a fainter tint.
				Borders[i].UIRectData[8].Tint = new Color(UIManager.HightlightColor.R, UIManager.HightlightColor.G, UIManager.HightlightColor.B, (byte)(80.0f / (float)numBorders));
			}

			ScrollIndicator = new UIGraphic(Alignment.Center, BlendType.Additive, "scrollIcon", centerTint, centerTint);
			InfoIndicator = new UIGraphic(Alignment.Center, BlendType.Additive, "infoIcon", centerTint, centerTint);

			ScrollTooltip = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "");
			ScrollTooltip.SetForegroundColor(DrawUtil.Gold);
			InfoTooltip = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "");
			InfoTooltip.SetForegroundColor(DrawUtil.Gold);
		}

		#region Setting Up UISelectRects

		/// <summary>
		/// Builds five rects in screen units where Y grows upward: 0 is the square, 1 and 2 are
		/// horizontal guide lines, 3 and 4 vertical ones, each drawn from Position along Direciton
		/// for Length.
		/// </summary>
		private void InitializeUIRects(AnimationData2D centerAnimation, AnimationData2D guideAnimation, float cursorScreenSize, float guideLineWidth)
		{
			//0: Draw cursor square
			UIRectData = new VertexUIRect[5];
			UIRectData[0].TexCoordLoc = centerAnimation.Locations[0];
			UIRectData[0].TexCoordSize = centerAnimation.Size;
			UIRectData[0].ULength = 1.0f;
			UIRectData[0].UOffset = 0.0f;
			UIRectData[0].Tint = Tint;
			UIRectData[0].Direciton = new Vector2(1.0f, 0.0f);
			// Multiplying by the inverse aspect ratio makes the square as wide on screen as it is
			// tall.
			UIRectData[0].Length = cursorScreenSize * ClientManager.InverseAspectRatio;
			UIRectData[0].Height = cursorScreenSize;
			UIRectData[0].Position.X = -(0.5f*UIRectData[0].Length);
			UIRectData[0].Position.Y = 0.5f * UIRectData[0].Height;

			//1: Upper bound
			UIRectData[1].TexCoordLoc = guideAnimation.Locations[0];//guide line falls at first frame
			UIRectData[1].TexCoordSize = guideAnimation.Size;
			UIRectData[1].ULength = 1.0f;
			UIRectData[1].UOffset = 0.0f;
			UIRectData[1].Tint = TintCursorOver;
			UIRectData[1].Direciton = new Vector2(1.0f, 0.0f);
			UIRectData[1].Length = 1.0f;
			UIRectData[1].Height = guideLineWidth;
			// Fixed start at X = -1; SetPosition sets this line's Length to LineBoundaryRect.Left
			// minus this value, so changing it moves where the line begins.
			UIRectData[1].Position.X = -1.0f;//do not change
			UIRectData[1].Position.Y = 0.5f * guideLineWidth;

			//2: Lower bound
			UIRectData[2].TexCoordLoc = guideAnimation.Locations[0];//guide line falls at first frame
			UIRectData[2].TexCoordSize = guideAnimation.Size;
			UIRectData[2].ULength = 1.0f;
			UIRectData[2].UOffset = 0.0f;
			UIRectData[2].Tint = TintCursorOver;
			UIRectData[2].Direciton = new Vector2(-1.0f, 0.0f);
			UIRectData[2].Length = 1.0f;
			UIRectData[2].Height = guideLineWidth;
			// Runs leftward from X = 1; SetPosition sets its Length to this start minus
			// LineBoundaryRect.Right.
			UIRectData[2].Position.X = 1.0f;//do not change
			UIRectData[2].Position.Y = 0.5f * guideLineWidth;

			//3: Left bound
			UIRectData[3].TexCoordLoc = guideAnimation.Locations[0];//guide line falls at first frame
			UIRectData[3].TexCoordSize = guideAnimation.Size;
			UIRectData[3].ULength = 1.0f;
			UIRectData[3].UOffset = 0.0f;
			UIRectData[3].Tint = TintCursorOver;
			UIRectData[3].Direciton = new Vector2(0.0f, -1.0f);
			UIRectData[3].Length = 1.0f;
			// Vertical lines scale their thickness by the inverse aspect ratio, matching the
			// square's width correction.
			UIRectData[3].Height = guideLineWidth * ClientManager.InverseAspectRatio;
			UIRectData[3].Position.X = 0.5f * UIRectData[2].Height;
			// Runs downward from Y = 1 to LineBoundaryRect.Top; the Position.X set above is
			// replaced in SetPosition.
			UIRectData[3].Position.Y = 1.0f;//do not change

			//4: Right bound
			UIRectData[4].TexCoordLoc = guideAnimation.Locations[0];//guide line falls at first frame
			UIRectData[4].TexCoordSize = guideAnimation.Size;
			UIRectData[4].ULength = 1.0f;
			UIRectData[4].UOffset = 0.0f;
			UIRectData[4].Tint = TintCursorOver;
			UIRectData[4].Direciton = new Vector2(0.0f, 1.0f);
			UIRectData[4].Length = 1.0f;
			UIRectData[4].Height = guideLineWidth * ClientManager.InverseAspectRatio;
			UIRectData[4].Position.X = 0.5f * UIRectData[2].Height;
			// Runs upward from Y = -1 to LineBoundaryRect.Bottom.
			UIRectData[4].Position.Y = -1.0f;//do not change
		}
		#endregion

		#region Methods
		public void EnableTrail()
		{
			float currentSpeed = 0.4f;
			for (int i = 0; i < BorderEasingSpeeds.Length; i++)
			{
				BorderEasingSpeeds[i] = currentSpeed;
				currentSpeed *= 0.91f;
			}
		}
		/// <summary>
		/// Gives every border the same speed, 1.0, so all borders ease alike instead of at
		/// staggered rates.
		/// </summary>
		public void DisableTrail()
		{
			for (int i = 0; i < BorderEasingSpeeds.Length; i++)
			{
				BorderEasingSpeeds[i] = 1.0f;
			}
		}
		/// <summary>
		/// Mouse prompts for KeyboardAndMouse, pad prompts for any other index.
		/// </summary>
		public void SetToolTips(SPlayerIndex index)
		{
			if (index == SPlayerIndex.KeyboardAndMouse)
			{
				InfoTooltip.SetText("Info: [Right Click]");
				ScrollTooltip.SetText("Scroll: [Mouse Wheel]");
			}
			else
			{
				InfoTooltip.SetText("Info: [Y]");
				ScrollTooltip.SetText("Scroll: [Right Stick]");
			}
		}
		/// <summary>
		/// The next SetInfoState or SetScrollState clamps the timers to 0..ToolTipTime, so 0 starts
		/// both tooltips hidden and ToolTipTime starts them at full alpha.
		/// </summary>
		public void SetToolTipTimes(float t)
		{
			InfoToolTime = t;
			ScrollToolTime = t;
		}
		/// <summary>
		/// Order matters: SetPosition runs UpdateIndicators, which may assign TargetHighlightRect
		/// before it is read below, while the guide lines inside SetPosition use the
		/// LineBoundaryRect refreshed only afterwards.
		/// </summary>
		public void UpdatePosition()
		{
			SetPosition(Position.X, Position.Y);
			// Default box is four square sizes across: with a square of 0.02 by 0.03 it is 0.08 by
			// 0.12, top-left at (x - 0.04, y + 0.06).
			RectangleF targetRect = TargetHighlightRect.HasValue ? TargetHighlightRect.Value : new RectangleF(Position.X - UIRectData[0].Length * HighlightRectScaleMod * 0.5f,
				Position.Y + UIRectData[0].Height * HighlightRectScaleMod * 0.5f,
			UIRectData[0].Length * HighlightRectScaleMod, UIRectData[0].Height * HighlightRectScaleMod);

			UpdateLineBoundaryRect(targetRect);
			for (int i = 0; i < Borders.Length; i++)
			{
				// Each border closes a fraction of its remaining gap in position and size, taken
				// from its own speed and ClientManager.TS, so borders with different speeds reach
				// the target at different times.
				float easeAmount = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(BorderEasingSpeeds[i], ClientManager.TS);

				Borders[i].DisplayRectangle.Position.X += (targetRect.Position.X - Borders[i].DisplayRectangle.Position.X) * easeAmount;
				Borders[i].DisplayRectangle.Position.Y += (targetRect.Position.Y - Borders[i].DisplayRectangle.Position.Y) * easeAmount;

				Borders[i].DisplayRectangle.Size.X += (targetRect.Size.X - Borders[i].DisplayRectangle.Size.X) * easeAmount;
				Borders[i].DisplayRectangle.Size.Y += (targetRect.Size.Y - Borders[i].DisplayRectangle.Size.Y) * easeAmount;

				Borders[i].UpdateDisplayRect(Borders[i].DisplayRectangle);
			}
		}
		/// <summary>
		/// Top lies above Bottom here. Only when the cursor is inside the rectangle's horizontal
		/// span does the boundary take its vertical extent, so the vertical lines stop at its top
		/// and bottom; the vertical span likewise governs the horizontal lines. Otherwise that
		/// axis's size is zeroed and its position kept, so its two edges coincide.
		/// </summary>
		public void UpdateLineBoundaryRect(RectangleF rect)
		{
			if (Position.X >= rect.Left && Position.X <= rect.Right)
			{
				LineBoundaryRect.Position.Y = rect.Position.Y;
				LineBoundaryRect.Size.Y = rect.Size.Y;
			}
			else
			{
				LineBoundaryRect.Size.Y = 0.0f;
			}
			if (Position.Y >= rect.Bottom && Position.Y <= rect.Top)
			{
				LineBoundaryRect.Position.X = rect.Left;
				LineBoundaryRect.Size.X = rect.Size.X;
			}
			else
			{
				LineBoundaryRect.Size.X = 0.0f;
			}
		}
		/// <summary>
		/// Registers the cursor itself first, then borders, icons and tooltips;
		/// RemoveControlFromManager and Hide follow the same order.
		/// </summary>
		public override void AddControlToManager()
		{
			base.AddControlToManager();
			for (int i = 0; i < Borders.Length; i++)
				Borders[i].AddControlToManager();
			InfoIndicator.AddControlToManager();
			ScrollIndicator.AddControlToManager();
			InfoTooltip.AddControlToManager();
			ScrollTooltip.AddControlToManager();
		}
		public override void RemoveControlFromManager()
		{
			base.RemoveControlFromManager();
			for (int i = 0; i < Borders.Length; i++)
				Borders[i].RemoveControlFromManager();
			InfoIndicator.RemoveControlFromManager();
			ScrollIndicator.RemoveControlFromManager();
			InfoTooltip.RemoveControlFromManager();
			ScrollTooltip.RemoveControlFromManager();
		}
		public override void Hide()
		{
			base.Hide();
			for (int i = 0; i < Borders.Length; i++)
				Borders[i].Hide();
			InfoIndicator.Hide();
			ScrollIndicator.Hide();
			InfoTooltip.Hide();
			ScrollTooltip.Hide();
		}
		#endregion
		#region UIControl Methods
		/// <summary>
		/// Tooltips also carry their own fade alpha, so a multiplier of 0.5 with InfoToolAlpha 0.2
		/// gives the info tooltip 0.1.
		/// </summary>
		public override void SetAlphaMultiplier(float multiplier)
		{

			base.SetAlphaMultiplier(multiplier);
			for (int i = 0; i < Borders.Length; i++)
				Borders[i].SetAlphaMultiplier(multiplier);
			InfoIndicator.SetAlphaMultiplier(multiplier);
			ScrollIndicator.SetAlphaMultiplier(multiplier);
			InfoTooltip.SetAlphaMultiplier(InfoToolAlpha * multiplier);
			ScrollTooltip.SetAlphaMultiplier(ScrollToolAlpha * multiplier);
		}
		/// <summary>
		/// Always true, so this check never skips the cursor.
		/// </summary>
		public override bool ShouldDraw()
		{
			return true;
		}
		#endregion

		/// <summary>
		/// With checkIdle, Idle compares the requested point, before clamping, with the last stored
		/// position, so pushing against an edge still counts as moving.
		/// </summary>
		public void SetPosition(float x, float y, bool checkIdle = false)
		{
			if (checkIdle)
			{
				Idle = Position.X == x && Position.Y == y;
			}
			// Without a fully active popup the point stays inside the main control, inset by
			// MathUtil.Epsilon; with one it is held to the popup's rectangle edges.
			if (GameScreenManager.ActivePopUp == null || GameScreenManager.ActivePopUp.TransitionState != ScreenTransitionState.Active )
			{
				x = MathHelper.Clamp(x, UIManager.MainControl.DisplayRectangle.Left + MathUtil.Epsilon, UIManager.MainControl.DisplayRectangle.Right - MathUtil.Epsilon);
				y = MathHelper.Clamp(y, UIManager.MainControl.DisplayRectangle.Bottom + MathUtil.Epsilon, UIManager.MainControl.DisplayRectangle.Top - MathUtil.Epsilon);

			}
			else
			{
				x = MathHelper.Clamp(x, GameScreenManager.ActivePopUp.MainControl.DisplayRectangle.Left, GameScreenManager.ActivePopUp.MainControl.DisplayRectangle.Right);
				y = MathHelper.Clamp(y, GameScreenManager.ActivePopUp.MainControl.DisplayRectangle.Bottom, GameScreenManager.ActivePopUp.MainControl.DisplayRectangle.Top);
			}
			Position.X = x;
			Position.Y = y;
			UIRectData[0].Position.X = x - UIRectData[0].Length * 0.5f;
			UIRectData[0].Position.Y = y + UIRectData[0].Height * 0.5f;
			// Icon box is six square sizes wide and tall, centered on the cursor; the info icon
			// reuses it.
			ScrollIndicator.UpdateDisplayRect(new RectangleF(x - UIRectData[0].Length * 3, y + UIRectData[0].Height * 3,
				UIRectData[0].Length * 6, UIRectData[0].Height * 6));
			RectangleF scrollIndDisp = ScrollIndicator.DisplayRectangle;
			// Scroll tooltip sits just under the icon box, 0.05 tall and 1.0 wider on each side;
			// the info tooltip starts 0.05 above the box top so it ends at that edge.
			ScrollTooltip.UpdateDisplayRect(new RectangleF(scrollIndDisp.Left - 1.0f, scrollIndDisp.Bottom, scrollIndDisp.Size.X + 2.0f, 0.05f));
			InfoIndicator.UpdateDisplayRect(ScrollIndicator.DisplayRectangle);
			InfoTooltip.UpdateDisplayRect(new RectangleF(scrollIndDisp.Left - 1.0f, scrollIndDisp.Top + 0.05f, scrollIndDisp.Size.X + 2.0f, 0.05f));
			UpdateIndicators();
			
			UIRectData[1].Position.Y = y + UIRectData[1].Height * 0.5f;
			UIRectData[1].Length = LineBoundaryRect.Left - UIRectData[1].Position.X;//do not change
			UIRectData[2].Position.Y = y - UIRectData[2].Height * 0.5f;
			UIRectData[2].Length = UIRectData[2].Position.X - LineBoundaryRect.Right;//do not change
			UIRectData[3].Position.X = x + UIRectData[3].Height * 0.5f;
			UIRectData[3].Length = UIRectData[3].Position.Y - LineBoundaryRect.Top;//do not change
			UIRectData[4].Position.X = x - UIRectData[4].Height * 0.5f;
			UIRectData[4].Length = LineBoundaryRect.Bottom - UIRectData[4].Position.Y;//do not change

			// Starts at 1 so only the guide lines, whose lengths change, get their texture
			// coordinates recomputed.
			for (int i = 1; i < UIRectData.Length; i++)
			{
				UIRectData[i].InsureTextureProportionalUVCoordinates();
			}
		}
		#region Cursor Modifiers

		/// <summary>
		/// Scans the active layer's additive controls, then its alpha controls, for ones under the
		/// cursor. The info and scroll flags stop being tested once set, while a bound-forcing
		/// control under the cursor always overwrites TargetHighlightRect, so the last match in
		/// that order wins.
		/// </summary>
		private void UpdateIndicators()
		{

			List<UIControl> AddControls = UIManager.AdditiveControls[UIManager.ActiveLayerIndex];
			List<UIControl> AlphaControls = UIManager.AlphaControls[UIManager.ActiveLayerIndex];
			UIControl control;
			bool info = false;
			bool scroll = false;
			for (int i = 0; i < AddControls.Count; i++)
			{
				control = AddControls[i];
				// Info needs inspection logic and a control GameScreenManager lets receive cursor
				// input; scroll needs only IsScrollable.
				if (!info && control.OnInspectionLogic != null && GameScreenManager.CanRecieveCursorInput(control))
				{
					if (control.DisplayRectangle.Intersects(Position))
					{
						info = true;
					}
				}
				if (!scroll && control.IsScrollable())
				{
					if (control.DisplayRectangle.Intersects(Position))
					{
						scroll = true;
					}
				}
				if (control.ForceCursorBoundRect())
				{
					if (control.DisplayRectangle.Intersects(Position))
						TargetHighlightRect = control.DisplayRectangle;
				}
			}
			for (int i = 0; i < AlphaControls.Count; i++)
			{
				control = AlphaControls[i];
				if (!info && control.OnInspectionLogic != null && GameScreenManager.CanRecieveCursorInput(control))
				{
					if (control.DisplayRectangle.Intersects(Position))
					{
						info = true;
					}
				}
				if (!scroll && control.IsScrollable())
				{
					if (control.DisplayRectangle.Intersects(Position))
					{
						scroll = true;
					}
				}
				if (control.ForceCursorBoundRect())
				{
					if (control.DisplayRectangle.Intersects(Position))
						TargetHighlightRect = control.DisplayRectangle;
				}
			}
			SetInfoState(info);
			SetScrollState(scroll);
		}

		/// <summary>
		/// While enabled, the timer grows one second per second when Idle with the right stick Y at
		/// zero; otherwise it drains at 6 times real time, rising to 30 with the stick fully
		/// tilted. Disabled, it drains at 6, so a full 3-second timer empties in 0.5 s. Any
		/// Tooltips option value other than "On" forces the timer, and so the alpha, to zero.
		/// </summary>
		public void SetInfoState(bool enabled)
		{
			if (enabled)
			{
				InfoIndicator.UIRectData[0].Tint.A = 255;
				if (Idle && InputManager.UIController.ThumbSticks.Right.Y == 0.0f)
					InfoToolTime += ClientManager.GameTimeSeconds;
				else
					InfoToolTime -= ClientManager.GameTimeSeconds * ToolTipFadeMultiplier * (1.0f + 4.0f * Math.Abs(InputManager.UIController.ThumbSticks.Right.Y));
			}
			else
			{
				InfoIndicator.UIRectData[0].Tint.A = 0;
				InfoToolTime -= ClientManager.GameTimeSeconds * ToolTipFadeMultiplier;
			}

			if (OptionsManager.Strings["Game"]["Tooltips"] != "On")
			{
				InfoToolTime = 0.0f;
			}

			InfoToolTime = MathHelper.Clamp(InfoToolTime, 0.0f, ToolTipTime);
			// Alpha is (time / 3)³: 3 s gives 1, 1.5 s gives 0.125.
			InfoToolAlpha = (float)Math.Pow(InfoToolTime / ToolTipTime, ToolTipAlphaPower);
			InfoTooltip.SetAlphaMultiplier(AlphaMultiplier * InfoToolAlpha);
		}

		/// <summary>
		/// Same timing and alpha rules as SetInfoState, applied to the scroll icon and tooltip.
		/// </summary>
		public void SetScrollState(bool enabled)
		{
			if (enabled)
			{
				ScrollIndicator.UIRectData[0].Tint.A = 255;
				if (Idle && InputManager.UIController.ThumbSticks.Right.Y == 0.0f)
					ScrollToolTime += ClientManager.GameTimeSeconds;
				else
					ScrollToolTime -= ClientManager.GameTimeSeconds * ToolTipFadeMultiplier * (1.0f + 4.0f * Math.Abs(InputManager.UIController.ThumbSticks.Right.Y));
			}
			else
			{
				ScrollIndicator.UIRectData[0].Tint.A = 0;
				ScrollToolTime -= ClientManager.GameTimeSeconds * ToolTipFadeMultiplier;
			}

			if (OptionsManager.Strings["Game"]["Tooltips"] != "On")
			{
				ScrollToolTime = 0.0f;
			}

			ScrollToolTime = MathHelper.Clamp(ScrollToolTime, 0.0f, ToolTipTime);
			ScrollToolAlpha = (float)Math.Pow(ScrollToolTime / ToolTipTime, ToolTipAlphaPower);
			ScrollTooltip.SetAlphaMultiplier(AlphaMultiplier * ScrollToolAlpha);
		}

		/// <summary>
		/// Expects alpha from 0 to 1: the square's byte alpha is 255 times it, so 0.5 gives 127
		/// after truncation.
		/// </summary>
		public void SetCursorAlphas(float alpha)
		{
			ScrollIndicator.SetAlphaMultiplier(alpha);
			InfoIndicator.SetAlphaMultiplier(alpha);
			UIRectData[0].Tint.A = (byte)(255.0f * alpha);
		}

		#endregion
	}
}
