/*
 * Runs a mission as a screen: it loads the mission, optionally starts or joins a network session,
 * and drives per-frame update and draw across many static managers. Load sets this screen as the
 * active gameplay screen and runs InitNetworkSession. On the host it then builds the UI through
 * InitUIElements and the level through InitLevel. Restart repeats most of that after Clear,
 * without recreating the background or the network session. Unload tears the managers down fully,
 * while Clear leaves background and post-processing in place. Pause, HUD, map and command screens
 * are created as children and pushed onto the screen stack once the transition in completes.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.SpaceSpeck3D;
using CydeTia.Networking;
using CydeTia.Networking.Enums;
using CydeTia.Networking.Helpers;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Networking.SmartClasses;
using CydeTia.Graphics.TwoDimensional.Nebula;
using CydeTia.Graphics.TwoDimensional.StarField;
using CydeTia.Util;
using CydeTia.Util.SmartParams;

#pragma warning disable 1591

namespace CydeTia.GameStateManagement.Screens.GameplayScreens
{
	public class GameplayScreen : GameScreen
	{
		#region Constants
		/// <summary>
		/// Used for all four transition durations of this screen and of the pause screen.
		/// </summary>
		public const float TransitionTime = 0.35f;
		#endregion

		#region Public Fields
		public PauseScreen PauseScreen;
		public HudMainScreen HudScreen;
		public GameMapScreen MapScreen;
		public AICommandScreen CommandScreen;
		/// <summary>
		/// Replaced by a fresh clone on Restart and, for a networked host, by the mission selected
		/// in the session properties.
		/// </summary>
		public Mission Mission;
		/// <summary>
		/// Decides whether InitNetworkSession starts a session; chat input and network rates check
		/// Mission.IsNetworked instead.
		/// </summary>
		public bool IsNetworked;
		#endregion

		#region Constructor
		public GameplayScreen(Mission mission, bool isNetworked)
			: base("GameplayScreen", TransitionTime, TransitionTime, TransitionTime, TransitionTime, ScreenUpdatePriority.Always, ScreenInputPriority.IfFocused, true)
		{
			// Keeps a clone rather than the passed instance; Restart clones again from this copy.
			Mission = mission.Clone();
			IsNetworked = isNetworked;
		}
		#endregion

		#region Input
		public override void HandleInput()
		{
			base.HandleInput();

			// Chat only opens in a networked mission when all of these hold: the pause screen sits
			// at layer position zero and is active, no pop-up is open, and this screen is
			// foreground, active and fully transitioned.
			if (PauseScreen.LayerChangePosition == 0.0f &&
				PauseScreen.LayerTransitionState == ScreenLayerTransitionState.Active &&
				GameScreenManager.ActivePopUp == null &&
				Visibility == ScreenVisibilityState.Foreground &&
				LayerTransitionState == ScreenLayerTransitionState.Active &&
				TransitionState == ScreenTransitionState.Active &&
				Mission.IsNetworked)
			{
				// Each flag is true only on the frame its bound keyboard key is released.
				bool useC1, useC2, useC3;
				useC1 = SKeyboard.GetKey("Chat: Faction").WrapperState == ButtonWrapperState.JustReleased;
				useC2 = SKeyboard.GetKey("Chat: All").WrapperState == ButtonWrapperState.JustReleased;
				useC3 = SKeyboard.GetKey("Chat: Private").WrapperState == ButtonWrapperState.JustReleased;

				// A controller button or the keyboard key triggers each branch, and the final
				// argument is true when the keyboard key was not the trigger. Team chat is checked
				// first, so if several inputs release in one frame only the first matching branch
				// runs.
				if (InputManager.PrimaryController.Buttons.LB_Left.State == ButtonWrapperState.JustReleased ||
					useC1)
				{
					InputManager.ShowKeyboardWithLog(ChatType.Team, 0, PauseScreen, null, "Send Message To Team",
					                                 s => NetManager.SendChat(ChatType.Team, s), "", 64, true,
					                                 !useC1);
				}
				else if (InputManager.PrimaryController.Buttons.LB_Right.State == ButtonWrapperState.JustReleased ||
						 useC2)
				{
					InputManager.ShowKeyboardWithLog(ChatType.All, 0, PauseScreen, null, "Send Message To All",
					                                 s => NetManager.SendChat(ChatType.All, s), "", 64, true,
					                                 !useC2);
				}
				else if (InputManager.PrimaryController.Buttons.LB_Start.State == ButtonWrapperState.JustReleased ||
						 useC3)
				{
					// Private chat goes through a pop-up rather than the keyboard log.
					GameScreenManager.CreatePrivateChatPopUp(PauseScreen, !useC3);
				}
			}
		}
		#endregion

		#region Updating
		public override void Update()
		{
			if (IsLoaded)
			{
				// Death-camera logic runs before the regular camera update each frame.
				CameraManager.DoDeathCameraUpdateLogic();
				CameraManager.Update(ClientManager.GameTime);
				EventManager.Update();
				ClientManager.FrameEndUpdate();

				// The mission advances after events and the client frame-end step, and before the
				// 3D batches refresh.
				Mission.Update();

				Sprite3DBatch.Update();
				LineBatch.Update();
				VStreamBatch.Update();
				ConeManager.Update();

				UpdateBackground();
			}
		}

		/// <summary>
		/// Overridable so derived screens can change which background parts update; here only
		/// satellites do.
		/// </summary>
		protected virtual void UpdateBackground()
		{
			SatelliteManager.Update();
		}

		/// <summary>
		/// Empty override, so this screen does nothing during layer transitions.
		/// </summary>
		public override void UpdateLayerTransition()
		{
		}
		#endregion

		#region Loading
		public override void Load()
		{
			// Set before anything else, including before a possible early return on a network
			// failure.
			GameScreenManager.ActiveGameplayScreen = this;
			EventManager.Load();

			// On a network error HandleNetworkLoadError has already moved to the title screen, so
			// Load stops without calling base.Load.
			if (!InitNetworkSession())
				return;

			MissionManager.CurrentMission = Mission;
			MissionManager.InitRand();
			SatelliteManager.Seed = Mission.BackgroundSeed;

			// Only the host builds the UI and level here. In a networked mission it then tags its
			// peer as ready and sets LevelCreationRecieved, the flag clients wait on in
			// InitNetworkSession.
			if (ClientManager.IsHost)
			{
				ClientManager.LocalUIDSection = 0;

				InitUIElements();
				InitLevel();

				if (Mission.IsNetworked)
				{
					NetManager.LocalPeer.Tag = new ReadyTag();
					NetManager.LevelCreationRecieved = true;
				}
			}
			
			EventManager.OnSpawn += CameraManager.OnSpawn;
			EventManager.OnDeath += CameraManager.OnDeath;

			Pilot.SetMissionPlayedData(MissionManager.CurrentMission);

			if (Mission.IsNetworked)
			{
				NetManager.SetClientUpdatesPerSecond(Mission.NetData.ClientUpdatesPerSecond);
				NetManager.SetNonClientUpdatesPerSecond(Mission.NetData.NonClientUpdatesPerSecond);
				NetManager.Room.IsOpen = true;

				// Deferred through DelayedFunctions; on a rejoin it restores the room's public
				// flag from SSData, which Reconnect fills.
				ClientManager.DelayedFunctions.Add(new DFunction(5, delegate
				{
					if (SSData.I.Type == SessionStartType.Rejoin)
						NetManager.Room.IsPublic = SSData.I.IsPublic;
				}));

				NetManager.SetLastServerData();
			}


			base.Load();
		}

		protected void Restart()
		{
			// Clear unloads the per-run managers but keeps the background, so InitLevel gets false
			// below: it neither recreates the background nor resets MissionFailureCount. Unlike
			// Load, this step does not rerun InitNetworkSession or check IsHost before building
			// the UI; InitLevel still checks IsHost itself.
			Clear();

			Mission = Mission.Clone();
			GameScreenManager.ActiveGameplayScreen = this;

			EventManager.Load();

			MissionManager.CurrentMission = Mission;
			MissionManager.InitRand();

			InitUIElements();
			InitLevel(false);

			EventManager.OnSpawn += CameraManager.OnSpawn;
			EventManager.OnDeath += CameraManager.OnDeath;

			// Called directly to re-add the HUD, pause, map and command screens, since no new
			// transition runs.
			OnTransitionInComplete();
		}

		public void SmartRestart()
		{
			Restart();
		}
		#endregion

		#region Unloading
		public override void Unload()
		{
			// Full teardown, including network, post-processing, hulls, models, background and
			// missions, which Clear leaves out. Profile data is saved midway. GC.Collect and
			// Dispose run after base.Unload, and Dispose clears ActiveGameplayScreen and input
			// focus.
			UIManager.Unload();
			ParticleCreator.Unload();
			AudioManager.Unload();
			ClientManager.Unload();

			ConeManager.Unload();
			LineBatch.Unload();
			VStreamBatch.Unload();
			Sprite3DBatch.Unload();

			NetManager.Unload();
			PostProcessManager.Unload();
			EventManager.Unload();
			CameraManager.Unload();
			InputManager.Unload();

			HullManager.Unload();

			StorageManager.SaveProfileData();

			SimpleModelManager.Unload();
			Level.Unload();

			UnloadBackground();
			MissionManager.Unload();

			base.Unload();

			GC.Collect();
			Dispose();
		}

		protected virtual void UnloadBackground()
		{
			SpaceSpeck3DManager.Unload();
			StarFieldBatch.Unload();
			SatelliteManager.Unload();
			NebulaManager.Unload();
		}

		public void Clear()
		{
			// Unlike Unload, the network is only cleared, not unloaded, and the transparency and
			// distortion manager is unloaded explicitly. SpecialCaseClear lets derived screens add
			// cleanup before the children are removed.
			ClientManager.Unload();

			EventManager.Unload();

			UIManager.Unload();
			ParticleCreator.Unload();
			AudioManager.Unload();
			ConeManager.Unload();
			LineBatch.Unload();
			VStreamBatch.Unload();
			Sprite3DBatch.Unload();

			TransperencyAndDistortionManager.Instance.Unload();
			
			CameraManager.Unload();
			InputManager.Unload();

			NetManager.Clear();

			StorageManager.SaveProfileData();

			Level.Unload();
			SpecialCaseClear();

			// Removes the child screens registered by InitUIElements so Restart can create new
			// ones.
			RemoveChildrenFromManager();
		}

		protected virtual void SpecialCaseClear()
		{
		}
		#endregion

		#region Drawing
		public override void Draw()
		{
			if (IsLoaded)
			{
				// God-ray depth is drawn before the back buffer is cleared to black.
				PostProcessManager.DrawGodRayDepth();

				ClientManager.Device.Clear(Color.Black);

				// Entities draw before the background, followed by attached models, then the
				// particle, line, stream, cone and sprite batches, with shields last.
				ClientManager.DrawEntities();
				DrawBackground();
				ClientManager.DrawAttachedModels();

				ParticleBatch.Draw();
				LineBatch.Draw();
				VStreamBatch.Draw();
				ConeManager.Draw();
				Sprite3DBatch.Draw();

				ClientManager.DrawEntityShields();
			}
		}

		protected virtual void DrawBackground()
		{
			SatelliteManager.DrawPlanets();
			StarFieldBatch.Draw();
			SatelliteManager.DrawStar();
			NebulaManager.Draw("Full");
			SatelliteManager.DrawPlanetHalos();
			SatelliteManager.DrawPlanetRings();
			SpaceSpeck3DManager.Draw();
		}
		#endregion

		#region Status Change Response Methods
		public override void OnMoveToBackground()
		{
			// True while this screen is covered or in the background and not moving back to
			// foreground; it is passed to the fade and to each multiplier below.
			BoolDelegate getVis =
				() => (Visibility == ScreenVisibilityState.Covered || Visibility == ScreenVisibilityState.Background) &&
						LayerTransitionState != ScreenLayerTransitionState.ToForeground;

			PostProcessManager.PlayFadeToBackground(ToBackgroundDuration, ToForegroundDuration, getVis);
			AudioManager.SoundEffectVolume.AddMultiplier(new PD_Lerp(1, 0, ToBackgroundDuration, 0, ToForegroundDuration, null, getVis));

			// Game time slows to a stop only with no room. In an online session the simulation
			// keeps running while the screen is backgrounded. The ramp runs on real time: game
			// time is the clock it stops.
			if (NetManager.Room == null)
				ClientManager.GameTimeMultiplier.AddMultiplier(new PD_Lerp(1, 0, ToBackgroundDuration, 0, ToForegroundDuration, null, getVis, false));

			// RequestFocus here is paired with RelieveFocus in OnBecomeForeground.
			InputManager.RequestFocus(this);

			Visibility = ScreenVisibilityState.Background;
			IsOpaque = false;

			// Sends the pause state to other peers; OnMoveToForeground sends false.
			WritePauseRequest(true);
			base.OnMoveToBackground();
		}

		public override void OnMoveToForeground()
		{
			UIManager.Cursor.Hide();
			WritePauseRequest(false);
			base.OnMoveToForeground();
		}

		public override void OnBecomeForeground()
		{
			IsOpaque = true;
			UIManager.Cursor.Hide();
			InputManager.RelieveFocus(this);
		}

		public override void OnBecomeBackground()
		{
		}

		public override void OnTransitionInComplete()
		{
			base.OnTransitionInComplete();
			IsOpaque = true;

			// The HUD goes on top only when the mission asks for it at start; the pause, map and
			// command screens are added to the bottom of the stack.
			if (Mission.AddHudAtInit)
				GameScreenManager.AddScreen(HudScreen);

			GameScreenManager.AddScreenToBottom(PauseScreen);
			GameScreenManager.AddScreenToBottom(MapScreen);
			GameScreenManager.AddScreenToBottom(CommandScreen);
		}

		public override void OnExit()
		{
			base.OnExit();
			// Dispose clears ActiveGameplayScreen and input focus before the storage backup is
			// made.
			Dispose();
			StorageManager.CreateBackUp();
		}

		private void WritePauseRequest(bool state)
		{
			// Without a local peer nothing is sent. Otherwise bytes 30 and 0 are written to
			// RIOWriter, followed by the flag, and sent to all peers.
			if (NetManager.LocalPeer != null)
			{
				NetManager.RIOWriter.Write((byte) 30);
				NetManager.RIOWriter.Write((byte) 0);
				NetManager.RIOWriter.Write(state);
				NetManager.SendRIODataAll();
			}
		}
		#endregion

		#region Helper Methods
		public void InitUIElements()
		{
			// Both reticles start with alpha multiplier 0, so they stay invisible until it is
			// raised. The target reticle uses the same colours with alpha 200 instead of 255.
			UIManager.PlayerReticle = new UIPlayerReticle(
				new Color(100, 160, 255, 255),
				new Color(195, 195, 0, 255),
				new Color(180, 255, 120, 255),
				new Color(170, 170, 170, 255),
				new Color(30, 30, 30, 255));
			UIManager.PlayerReticle.AddControlToManager();
			UIManager.PlayerReticle.SetAlphaMultiplier(0);

			UIManager.TargetReticle = new UITargetReticle(
				new Color(100, 160, 255, 200),
				new Color(195, 195, 0, 200),
				new Color(180, 255, 120, 200),
				new Color(170, 170, 170, 200),
				new Color(30, 30, 30, 200));
			UIManager.TargetReticle.AddControlToManager();
			UIManager.TargetReticle.SetAlphaMultiplier(0);

			// Only the map and command screens are loaded here, not the HUD or pause screens.
			// AddChildren ties all four to this screen so Clear can remove them.
			PauseScreen = new PauseScreen("Pause", TransitionTime, TransitionTime, TransitionTime, TransitionTime, ScreenUpdatePriority.Always, ScreenInputPriority.Always);
			HudScreen = new HudMainScreen();
			MapScreen = new GameMapScreen("GameMap", 0.00f, 0.00f, 0, 0, ScreenUpdatePriority.IfForeground, ScreenInputPriority.Always);
			CommandScreen = new AICommandScreen("AICommandScreen", 0.25f, 0.00f, 0.25f, 0, ScreenUpdatePriority.IfForeground, ScreenInputPriority.Always);
			
			MapScreen.Load();
			CommandScreen.Load();

			AddChildren(HudScreen, PauseScreen, MapScreen, CommandScreen);
		}

		protected bool InitNetworkSession()
		{
			if (IsNetworked)
			{
				NetManager.Load();

				if (HandleNetworkLoadError(NetManager.StartNetworkSession()))
					return false;

				NetManager.Room.HookSessionEvents();

				// The host replaces the constructor's mission with a clone of the mission whose ID
				// is stored in the session properties.
				if (ClientManager.IsHost)
				{
					Mission = MissionManager.Missions[(int) SSData.I.Properties.Properties["ID"]].Clone();
				}
				else
				{
					// Clients wait in order for level creation data, then the background, then
					// host creation data. WaitForState gets limits of 10, 45 and 10 and has
					// NetManager.Update passed in. Any failure message aborts the load.
					if (HandleNetworkLoadError(SmartMaster.WaitForState(
						() => NetManager.LevelCreationRecieved,
						() => false, ref SmartMaster.Null, 10,
						16, "Failed to Receive Level Creation Data.", NetManager.Update)))
						return false;

					const float maxTime = 45f;
					if (HandleNetworkLoadError(SmartMaster.WaitForState(
						() => SatelliteManager.BackgroundCreated,
						() => false, ref SmartMaster.Null, maxTime,
						16, "Failed to Create Background in Time.", NetManager.Update)))
						return false;

					if (HandleNetworkLoadError(SmartMaster.WaitForState(
						() => NetManager.HostCreationRecieved,
						() => false, ref SmartMaster.Null, 10,
						16, "Failed to Receive Host Creation Data.", NetManager.Update)))
						return false;
				}
			}
			return true;
		}

		protected virtual void InitLevel(bool createBackground = true)
		{
			// Runs on every peer; only the host creates the background, registers mission events
			// and fades in from black over 2.5.
			Mission.DoOnLoadEventLogic(null);

			if (ClientManager.IsHost)
			{
				if (createBackground)
				{
					// A fresh load resets the failure count; Restart passes false and keeps it.
					MissionManager.MissionFailureCount = 0;
					SatelliteManager.CreateLevel(Mission.Boundaries);
				}
				Mission.AddEventsToManager();
				PostProcessManager.FadeFromBlack(2.5f);
			}
		}

		private bool HandleNetworkLoadError(string error)
		{
			if (error != null)
			{
				// A full Unload happens only once the background exists; before that only the
				// network is torn down. The load screen is then replaced by a title screen
				// carrying the error text.
				if (SatelliteManager.BackgroundCreated) Unload();
				NetManager.Unload();

				GameScreen[] screens = {new TitleMainScreen(null, error)};
				GameScreenManager.ActiveLoadScreen.RemoveAndTransitionTo(screens);
				return true;
			}
			return false;
		}

		public void Reconnect(bool showHangar = false)
		{
			// Only for a networked current mission. It stores the room name, mission ID, public
			// flag and LAN type in SSData, then transitions to the screen that mission creates.
			if (MissionManager.CurrentMission != null && MissionManager.CurrentMission.IsNetworked)
			{
				SSData.I.SetRejoinData(NetManager.Room.Name, MissionManager.CurrentMission.ID, NetManager.Room.IsPublic, null, SessionType.LAN);

				GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo(
					MissionManager.Missions[MissionManager.CurrentMission.ID].CreateNextScreen(true, !showHangar));
			}
		}

		public override void RemoveAndTransitionTo(params GameScreen[] screens)
		{
			// Ignores a further request while already exiting with UnloadOnExit set, so the
			// removal runs only once.
			if (TransitionState == ScreenTransitionState.Exiting && UnloadOnExit)
				return;

			base.RemoveAndTransitionTo(screens);

			// Input focus is reset after the base transition has started.
			InputManager.ResetFocus();
		}

		private void Dispose()
		{
			InputManager.ResetFocus();
			GameScreenManager.ActiveGameplayScreen = null;
		}
		#endregion
	}
}
