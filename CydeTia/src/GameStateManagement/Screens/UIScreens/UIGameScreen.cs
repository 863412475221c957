/*
 * Base for menu-style screens. It attaches the screen's MainControl to the UI manager's root
 * control on load and shows or hides it as the screen gains and loses visibility. It positions the
 * cursor when a transition in completes, and turns a released B button into Back, which returns to
 * the parent screen. Subclasses must create MainControl before calling base.Load. Unlike
 * GameScreen's defaults, these screens share the foreground, stay loaded when they exit and are
 * hidden while in the background.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Graphics.Cameras;
using CydeTia.GUI;
using CydeTia.GUI.Controls;

namespace CydeTia.GameStateManagement.Screens.UIScreens
{
    public class UIGameScreen : GameScreen
    {
		#region Attributes

		public bool ForceCursorTransition = false;
		public bool NeedsCursor = true;

		#endregion

		#region Constructors

		public UIGameScreen(string name, float transitionInDuration, float transitionOutDuration, float toForegroundDuration, float toBackgroundDuration, ScreenUpdatePriority updatePriority, ScreenInputPriority inputPriority, bool autoTransitionOnAdd) :
			base(name, transitionInDuration, transitionOutDuration, toForegroundDuration, toBackgroundDuration, updatePriority, inputPriority, autoTransitionOnAdd)
		{
			IsForegroundExclusive = false;
			UnloadOnExit = false;
			IsVisibleInBackground = false;
		}

		#endregion

		#region Framework Code

		public override void Load()
		{
			// Covers the whole root area, 0,0 to 1,1, and stays hidden until OnVisibilityGain adds
			// it back.
			UIManager.MainControl.AddUIControl(0, 0, 1, 1, this.MainControl);
			MainControl.Hide();

			base.Load();
		}

		public override void Unload()
		{
			// Detaches the control tree before the base class removes children and disposes
			// Content.
			MainControl.RemoveControlFromManager();

			base.Unload();
		}

		public override void HandleInput()
		{
			// Input is ignored until both the enter/exit and layer transitions have finished; a
			// pop-up must also be the active pop-up.
			if (TransitionState == ScreenTransitionState.Active && LayerTransitionState == ScreenLayerTransitionState.Active)
			{
				if (this is UIPopUpScreen)
				{
					if (GameScreenManager.ActivePopUp != this)
						return;
				}

                if (InputManager.UIController.Buttons.B.State == ButtonWrapperState.JustReleased)
				{
					Back();

					// For focus-only screens the press is consumed: B is set to Released, so later
					// reads see Released instead of JustReleased.
					if (this.InputPriority == ScreenInputPriority.IfFocused)
						InputManager.UIController.Buttons.B.State = ButtonWrapperState.Released;
				}
			}
		}

		public override void OnTransitionInComplete()
		{
			if (this.InManager)
			{
				if (NeedsCursor && IsVisible)
					UIManager.Cursor.AddControlToManager();

				// The cursor moves only when a default focus is set; the last selected control
				// then wins over the default, and the target must be active.
				if (this.TransitionCompleteDefaultFocus != null)
				{
					if (this.LastSelectedControl == null)
					{
						if (this.TransitionCompleteDefaultFocus.IsActive)
							UIManager.Cursor.SetPosition(TransitionCompleteDefaultFocus.DisplayRectangle.CenterX, this.TransitionCompleteDefaultFocus.DisplayRectangle.CenterY);
					}
					else
					{
						if (this.LastSelectedControl.IsActive)
							UIManager.Cursor.SetPosition(this.LastSelectedControl.DisplayRectangle.CenterX, this.LastSelectedControl.DisplayRectangle.CenterY);
					}
				}

				base.OnTransitionInComplete();
			}
		}

		public override void OnBecomeForeground()
		{
			if (this.InManager)
			{
				this.OnVisibilityGain();

				if (NeedsCursor)
					UIManager.Cursor.AddControlToManager();
			}
		}

		public override void OnVisibilityGain()
		{
			if (this.InManager)
			{
				// The IsVisible check means repeated calls add MainControl to the manager only
				// once per visibility gain.
				if (!IsVisible)
				{
					base.OnVisibilityGain();
					MainControl.AddControlToManager();
				}
			}
		}

		public override void OnBecomeBackground()
		{
			// Screens not visible in the background are hidden when pushed back.
			if (!IsVisibleInBackground)
				this.OnVisibilityLoss();
		}

		public override void OnVisibilityLoss()
		{
			if (IsVisible)
			{
				base.OnVisibilityLoss();
				MainControl.Hide();
			}
		}

		public override void OnExit()
		{
			// Hidden before the exit logic runs.
			this.OnVisibilityLoss();

			base.OnExit();
		}

		#endregion

		#region Functions

		public virtual void Back(bool doCursorMoveLogic = true)
		{
			// While a pop-up is active, only that pop-up may go back.
			if (GameScreenManager.ActivePopUp != null && this != GameScreenManager.ActivePopUp)
				return;

			if (this.Parent != null)
			{
				// The parent is re-added if it has left the manager, or restarted transitioning in
				// if it is not fully shown.
				if (!this.Parent.InManager)
					GameScreenManager.AddScreen(this.Parent);
				else 
				{
					if(this.Parent.TransitionPosition != 1)
						this.Parent.OnBeginTransitionIn();
				}

				// A screen already exiting is not removed again, so the back sound plays once per
				// exit.
				if (TransitionState != ScreenTransitionState.Exiting)
				{
                    GameScreenManager.RemoveScreen(this);
                    AudioManager.PlaySound(SBType.UI, "back");
				}

				// The cursor returns to the parent's last selection only if the parent is already
				// fully in; a screen without a Parent does nothing in Back.
				if (doCursorMoveLogic && this.Parent.LastSelectedControl != null && this.Parent.TransitionPosition == 1)
						UIManager.Cursor.SetPosition(this.Parent.LastSelectedControl.DisplayRectangle.CenterX, this.Parent.LastSelectedControl.DisplayRectangle.CenterY);
			}
		}

		#endregion
	}
}
