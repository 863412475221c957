/*
 * Shows a mission map overlay that opens and closes on the controller Back button or, with
 * keyboard and mouse, the "Map" key. Load builds a UIGameMap from the active gameplay screen's
 * mission boundaries and a UIMiniMap, and keeps both in static fields. It also hooks a
 * device-reset handler that rebuilds the map's obstacle lines until Unload removes it. While fully
 * shown, the map's alpha eases toward a fade driven by the local ship's engine acceleration. The
 * HUD minimap holder is hidden while the map is visible and set back to full alpha when it hides.
 */
using Microsoft.Xna.Framework;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Input;
using CydeTia.Util;
using CydeTia.Gameplay.Missions;
using System;

namespace CydeTia.GameStateManagement.Screens.UIScreens.HudScreens
{
	public class GameMapScreen : UIGameScreen
	{
		/// <summary>
		/// Static, so each Load replaces it; Device_DeviceReset checks it for null before use.
		/// </summary>
		public static UIGameMap Map;
		public static UIMiniMap MiniMap;

		/// <summary>
		/// Fraction of the parent's width and height the map covers; the rect is centred
		/// horizontally at 0.5 - ScaleX * 0.5, which is 0.1 for 0.8.
		/// </summary>
		public float ScaleX = 0.8f;
		public float ScaleY = 1f;

		/// <summary>
		/// Alpha at full engine acceleration: the target runs linearly from 1 at ratio 0 to 0.65 at
		/// ratio 1, so ratio 0.5 gives 0.825.
		/// </summary>
		private float FadeAlpha = 0.65f;

		public GameMapScreen(string name, float transitionInDuration, float transitionOutDuration, float toForegroundDuration, float toBackgroundDuration, ScreenUpdatePriority updatePriority, ScreenInputPriority inputPriority) : base(name, transitionInDuration, transitionOutDuration, toForegroundDuration, toBackgroundDuration, updatePriority, inputPriority, true) 
		{
			this.NeedsCursor = false;
		}
		public override void Load()
		{
			MainControl = new UIGameMap(GameScreenManager.ActiveGameplayScreen.Mission.Boundaries, UIThemes.StandardThinBorder);
			Map = MainControl as UIGameMap;
			MiniMap = new UIMiniMap(UIThemes.Standard, 2500f);
			
			//Handle resetting things
			ClientManager.Device.DeviceReset += Device_DeviceReset;

			base.Load();
		}
		void Device_DeviceReset(object sender, EventArgs e)
		{
			if(Map != null)
			{
				// After a graphics device reset the map's obstacle lines are rebuilt.
				Map.UpdateObstacleLines();
			}
		}
		public override void Unload()
		{
			// Undoes the subscription made in Load so the handler no longer runs after the screen
			// is unloaded.
			ClientManager.Device.DeviceReset -= Device_DeviceReset;
			base.Unload();
		}
		public override void HandleInput()
		{
			// Fires on release, not press, of either the controller Back button or the keyboard
			// "Map" binding, and toggles the screen.
			if(InputManager.UIController.Buttons.Back.JustReleased == 1 || (InputManager.UIController.Index == SPlayerIndex.KeyboardAndMouse && SKeyboard.GetKey("Map").WrapperState == ButtonWrapperState.JustReleased))
			{
				if(this.IsVisible)
				{
					MoveScreenToBottom();
				}
				else if(MissionManager.CurrentMission.MapEnabled && this.Parent.Visibility == ScreenVisibilityState.Foreground)
				{
					// Opening needs the mission to allow a map and the parent screen to be in the
					// foreground; otherwise the press does nothing.
					MoveScreenToTop();
				}
			}

			// Easing runs only when both the open/close and layer transitions are finished, so it
			// doesn't overwrite the alpha the transition methods set.
			if(LayerTransitionState == ScreenLayerTransitionState.Active && TransitionState == ScreenTransitionState.Active)
			{
				MathUtil.Ease(ref MainControl.AlphaMultiplier, MathHelper.Lerp(1f, FadeAlpha, ClientManager.LocalShip.EngineAccelerationRatio), 0.075f, ClientManager.TS);
				MainControl.SetAlphaMultiplier(MainControl.AlphaMultiplier);
			}
		}
		public override void UpdateTransition()
		{
			MainControl.SetAlphaMultiplier(TransitionPosition);
			// Grows the rect vertically about the centre: at TransitionPosition 0.5 the height is
			// 0.5 with its top at 0.25, while the width stays ScaleX.
			MainControl.UpdateDisplayRectRelativeToParent(0.5f - ScaleX * 0.5f, 0.5f - ScaleY * TransitionPosition * 0.5f, ScaleX, ScaleY * TransitionPosition);
		}
		public override void UpdateLayerTransition()
		{
			// Same grow-from-centre animation, driven by layer changes instead of open/close.
			MainControl.SetAlphaMultiplier(LayerChangePosition);
			MainControl.UpdateDisplayRectRelativeToParent(0.5f - ScaleX * 0.5f, 0.5f - ScaleY * LayerChangePosition * 0.5f, ScaleX, ScaleY * LayerChangePosition);
		}
		public override void OnVisibilityGain()
		{
			(MainControl as UIGameMap).ResetWaypoints();
			(MainControl as UIGameMap).UpdateObstacleLines();

			base.OnVisibilityGain();
			// Starts the map at the current engine fade target, so HandleInput's easing continues
			// from there.
			MainControl.SetAlphaMultiplier(MathHelper.Lerp(1f, FadeAlpha, ClientManager.LocalShip.EngineAccelerationRatio));

			// Hides the HUD minimap holder while the map is up; OnVisibilityLoss sets it back to
			// alpha 1.
			if(HudMainScreen.Instance != null && HudMainScreen.Instance.MinimapHolder != null)
			{
				HudMainScreen.Instance.MinimapHolder.SetAlphaMultiplier(0f);
			}
		}
		public override void OnVisibilityLoss()
		{
			base.OnVisibilityLoss();

			if(HudMainScreen.Instance != null && HudMainScreen.Instance.MinimapHolder != null)
			{
				HudMainScreen.Instance.MinimapHolder.SetAlphaMultiplier(1f);
			}
		}
	}
}
