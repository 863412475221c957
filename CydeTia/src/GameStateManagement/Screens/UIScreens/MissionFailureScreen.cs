/*
 * Builds a modal mission-failure dialog over the active gameplay screen. It holds a headline with
 * the reason, a one-column grid of options, an optional tip and the difficulty-adjusted plex
 * total. Load lays out the canvas and adds this screen as a child of ActiveGameplayScreen. It then
 * wires each option to a confirmation pop-up or direct action and disables options the mission or
 * the ship's state rules out. Starting the transition in adds a spline multiplier to the global
 * game time. Back is overridden to do nothing, so the dialog is left only through its options.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Util;
using CydeTia.Util.SmartParams;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Missions;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay.Managers;

namespace CydeTia.GameStateManagement.Screens.UIScreens
{
	public class MissionFailureScreen : UIGameScreen
	{
		public string Reason;
		public string Tip;

		public float ScaleX = 1f;
		/// <summary>
		/// Dialog height fraction; transitions grow it from the vertical centre, so at full
		/// position it spans about 0.167 to 0.833.
		/// </summary>
		public float ScaleY = 0.666f;

		public MissionFailureScreen(string reason, string tip) : base("Mission Failure", 0.25f, 0.25f, 0.25f, 0.25f, ScreenUpdatePriority.IfFocused, ScreenInputPriority.IfFocused, true) 
		{
			this.IsForegroundExclusive = true;
			this.Reason = reason;
			this.Tip = tip;
		}
		public override void Load()
		{
			MainControl = new UICanvas(null);
			UICanvas Canvas = MainControl as UICanvas;

			UIShadowedLabel ReasonLabel = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "Mission Failed: " + Reason, false, null);
			UILabel DeathLog = new UILabel(BlendType.Alpha, UIThemes.Standard, "Death Log", false, this);
			UILabel Restart = new UILabel(BlendType.Alpha, UIThemes.Standard, "Restart Mission", false, this);
			UILabel Skip = new UILabel(BlendType.Alpha, UIThemes.Standard, "Skip Mission", false, this);
			UILabel ChangeMission = new UILabel(BlendType.Alpha, UIThemes.Standard, "Change Mission", false, this);
			UILabel ChangeDifficulty = new UILabel(BlendType.Alpha, UIThemes.Standard, "Change Difficulty", false, this);
			UILabel MainMenu = new UILabel(BlendType.Alpha, UIThemes.Standard, "Main Menu", false, this);

			List<UIControl> ButtonList = new List<UIControl>();
			// Always five rows. The fourth slot depends on the mission type: non-story missions
			// get Change Mission, story missions get Skip. Change Difficulty sits before that
			// slot.
			ButtonList.Add(DeathLog); ButtonList.Add(Restart); ButtonList.Add(ChangeDifficulty); if(MissionManager.CurrentMission.GetMissionNode().Type != MissionNodeType.Story) { ButtonList.Add(ChangeMission); } else { ButtonList.Add(Skip); }; ButtonList.Add(MainMenu);
			UIGrid Options = new UIGrid(BlendType.Alpha, UIThemes.Standard, ButtonList.Count, 1, null);
			Options.SetBackgroundAlpha(255);
			Options.SetUIControls(ButtonList.ToArray());

			float popupSize = 0.5f;
			Canvas.AddUIControl(0f, 0f, 1f, 0.5f - popupSize * 0.5f, ReasonLabel);
			Canvas.AddUIControl(0.35f, 0.5f - popupSize * 0.5f, 0.3f, popupSize, Options);

			// The tip row is added only for a non-null tip; the plex row below is always added.
			if(Tip != null)
			{
				Canvas.AddUIControl(0f, 0.5f + popupSize * 0.5f + 0.166f, 1f, 1f - (0.5f + popupSize * 0.5f + 0.166f), new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Tip: " + Tip, false, null));
			}
			// Plex is scaled by the difficulty multiplier and rounded half up by adding 0.5 before
			// the int cast. For example, 1001 × 1.5 = 1501.5, which becomes 1502 and shows as
			// "1,502".
			Canvas.AddUIControl(0f, 0.5f + popupSize * 0.5f, 1f, 0.166f, new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Plex Gathered: " + MathUtil.AddCommasToNumber((int)(ClientManager.LocalShip.PlexGathered * EventManager.GetDifficultyPlexMultiplier() + 0.5f)), false, null));

			// One border width is added to the top of every pop-up anchor below.
			float popUpOffset = UIThemes.Standard.BorderWidth;

			//Add this screen
			GameScreenManager.ActiveGameplayScreen.AddChildren(this);


			//Death Log Logic
			DeathLog.OnSelectLogic = new UIEvent(delegate()
				{
					GameScreenManager.CreateDeathLogScreen(this, DeathLog);
				}
			);
			// Death Log is disabled while the ship is still live (Live == 1), on rostrum missions,
			// or when no deaths are recorded.
			if(ClientManager.LocalShip.Live == 1 || MissionManager.CurrentMission.IsRostrumMission || EventManager.DeathLog.Count == 0)
			{
				DeathLog.Disable();
			}

			//Restart logic
			Restart.OnSelectLogic = new UIEvent(delegate()
				{
					//Check if we can restart from hangar
					List<string> buttons = new List<string>();
					buttons.Add("From Start");
					// "From Hangar" appears only for missions that require the hangar. The
					// pop-up's height is the grid's row height times the button count, so it is
					// two or three rows tall.
					if(GameScreenManager.ActiveGameplayScreen.Mission.RequiresHangar()) { buttons.Add("From Hangar"); };
					buttons.Add("Cancel");

					//Create the pop up
					UIPopUpScreen restartPopUp = GameScreenManager.CreatePopUp(this, null, 1f, false, Restart, new Vector2(Options.DisplayRectangle.Right, Restart.DisplayRectangle.Top + popUpOffset), new Vector2(0f, Options.DisplayRectangle.Size.Y / Options.NumRows * buttons.Count), new Vector2(Options.DisplayRectangle.Right, Restart.DisplayRectangle.Top + popUpOffset), new Vector2(Options.DisplayRectangle.Size.X * 0.5f, Options.DisplayRectangle.Size.Y / Options.NumRows * buttons.Count), buttons.ToArray());

					//From Start
					restartPopUp.Buttons["From Start"].OnSelectLogic = new UIEvent(delegate()
					{
						// Restarts the mission in place through the gameplay screen's
						// SmartRestart.
						GameScreenManager.ActiveGameplayScreen.SmartRestart();
					}
					);

					//From Hangar
					if(GameScreenManager.ActiveGameplayScreen.Mission.RequiresHangar())
					{
						// Repeats the RequiresHangar check used when the list was built, so the
						// "From Hangar" key exists in Buttons before it is looked up.
						restartPopUp.Buttons["From Hangar"].OnSelectLogic = new UIEvent(delegate()
							{
								// Replaces the gameplay screen with a new hangar screen for the
								// same mission.
								GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo(new HangarMainScreen(GameScreenManager.ActiveGameplayScreen.Mission));
							}
						);
					}
				}
			);


			//Skip logic
			Skip.OnSelectLogic = new UIEvent(delegate()
				{
					// Two-row Confirm/Cancel pop-up anchored at the grid's right edge, level with
					// the Skip row. The first size has zero width and the second is half the
					// grid's width.
					UIPopUpScreen skipPopUp = GameScreenManager.CreatePopUp(this, null, 1f, false, Skip, new Vector2(Options.DisplayRectangle.Right, Skip.DisplayRectangle.Top + popUpOffset), new Vector2(0f, Options.DisplayRectangle.Size.Y / Options.NumRows * 2), new Vector2(Options.DisplayRectangle.Right, Skip.DisplayRectangle.Top + popUpOffset), new Vector2(Options.DisplayRectangle.Size.X * 0.5f, Options.DisplayRectangle.Size.Y / Options.NumRows * 2), "Confirm", "Cancel");
					// Confirm runs the campaign completion logic and forces MissionComplete. Only
					// if the mission's name has a MissionDifficulties entry, it adds the player's
					// hull to the first list for that mission. It then continues to the next
					// mission.
					skipPopUp.Buttons["Confirm"].OnSelectLogic = new UIEvent(delegate()
						{
							//Finish up mission
							MissionManager.DoCampaignMissionCompleteLogic();

							//Forcible finish...
							EventManager.MissionComplete = true;
							if(Pilot.MissionDifficulties.ContainsKey(MissionManager.CurrentMission.LegacyName)) { Pilot.MissionDifficulties[MissionManager.CurrentMission.LegacyName][0].AddUnique(ClientManager.GetPlayerHullLegacy()); };

							//Contine to next mission.
							MissionManager.ContinueToNextMission();
						}
					);
				}
			);
			// Only matters on story missions, because elsewhere Skip is not in the grid.
			if(!MissionManager.CurrentMission.Skippable)
			{
				Skip.Disable();
			}


			//Change Mission logic
			ChangeMission.OnSelectLogic = MissionManager.CreateChangeMissionPop(this, ChangeMission, 1f, 1f, 3, false, false);


			//Change Difficulty logic
			ChangeDifficulty.OnSelectLogic = new UIEvent(delegate()
				{
					// Difficulty pop-up holding a three-row list, anchored at the button's
					// top-right. Its height is 3 × (row height + 1.5 border widths).
					GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 3, 0.03f, GameScreenManager.CreateDifficultyControls(this)), 0f, false, ChangeDifficulty, ChangeDifficulty.DisplayRectangle.TopRight + new Vector2(0f, popUpOffset), new Vector2(0f, (ChangeDifficulty.DisplayRectangle.Size.Y + UIThemes.Standard.BorderWidth * 1.5f) * 3), ChangeDifficulty.DisplayRectangle.TopRight + new Vector2(0f, popUpOffset), new Vector2(ChangeDifficulty.DisplayRectangle.Size.X, (ChangeDifficulty.DisplayRectangle.Size.Y + UIThemes.Standard.BorderWidth * 1.5f) * 3));
				}
			);
			if(MissionManager.CurrentMission.IgnoreDifficulty)
			{
				// Missions that ignore difficulty cannot have it changed here.
				ChangeDifficulty.Disable();
			}


			//Main Menu logic
			MainMenu.OnSelectLogic = new UIEvent(delegate()
				{
					// Same two-row confirm layout as Skip. Confirm replaces the gameplay screen
					// with a new TitleMainScreen.
					UIPopUpScreen mainMenuPopUp = GameScreenManager.CreatePopUp(this, null, 1f, false, MainMenu, new Vector2(Options.DisplayRectangle.Right, MainMenu.DisplayRectangle.Top + popUpOffset), new Vector2(0f, Options.DisplayRectangle.Size.Y / Options.NumRows * 2), new Vector2(Options.DisplayRectangle.Right, MainMenu.DisplayRectangle.Top + popUpOffset), new Vector2(Options.DisplayRectangle.Size.X * 0.5f, Options.DisplayRectangle.Size.Y / Options.NumRows * 2), "Confirm", "Cancel");
					mainMenuPopUp.Buttons["Confirm"].OnSelectLogic = new UIEvent(delegate()
						{
							//Remove and go back to the main menu
							GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo(new TitleMainScreen(null, null));
						}
					);
				}
			);


			// Focus lands on Restart after the transition rather than on the first row, Death Log,
			// which is often disabled.
			this.TransitionCompleteDefaultFocus = Restart;

			base.Load();
		}
		public override void UpdateTransition()
		{
			MainControl.SetAlphaMultiplier(TransitionPosition);
			MainControl.UpdateDisplayRectRelativeToParent(0.5f - ScaleX * 0.5f, 0.5f - ScaleY * TransitionPosition * 0.5f, ScaleX, ScaleY * TransitionPosition);
		}
		public override void UpdateLayerTransition()
		{
			MainControl.SetAlphaMultiplier(LayerChangePosition);
			MainControl.UpdateDisplayRectRelativeToParent(0.5f - ScaleX * 0.5f, 0.5f - ScaleY * LayerChangePosition * 0.5f, ScaleX, ScaleY * LayerChangePosition);
		}
		public override void OnBeginTransitionIn()
		{
			//Slow down time
			SmartParam timeScaler = ClientManager.GameTimeMultiplier;
			// Added to the shared GameTimeMultiplier, using the transition-in duration as one of
			// its spline parameters.
			timeScaler.AddMultiplier(new PD_Spline(1f, 0f, TransitionInDuration, float.MaxValue, 0f, null, null, false));

			base.OnBeginTransitionIn();
		}
		/// <summary>
		/// Empty override, so the back input cannot close the dialog.
		/// </summary>
		public override void Back(bool doCursorMoveLogic = true)
		{
			//Don't back out with start button
		}
	}
}
