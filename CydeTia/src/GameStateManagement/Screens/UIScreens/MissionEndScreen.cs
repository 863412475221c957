/*
 * Builds and runs the end-of-mission screen: a title, an animated column of results and three
 * command buttons whose actions depend on whether the mission is a story mission and whether it is
 * networked. Load collects the result rows in a fixed order (caller-supplied prefix rows, mission
 * stats, data-collect text, bonuses, achievements, newly reached prebuilt hulls) into one list
 * that the animated list then displays. Load also records progress: the hull used on this
 * difficulty when the local faction won, achievement completions and leaderboard scores. In
 * networked matches the buttons start tinted and are reactivated after a delay so players can cast
 * votes for the next mission; otherwise the buttons are wired to replay, change-mission, continue
 * and main-menu popups. The transition overrides scale the whole canvas vertically from its centre
 * while fading it in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.Missions;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Networking.Enums;
using CydeTia.Networking.Helpers;
using CydeTia.Graphics.ThreeDimensional.Models;
using CommunityExpressNS;
namespace CydeTia.GameStateManagement.Screens.UIScreens
{
    public class MissionEndScreen : UIGameScreen
    {
        /// <summary>
        /// Shared static tints; SuccessTint marks the completed-bonus summary and FailureTint the
        /// failed-bonus header and names.
        /// </summary>
        public static Color PlayerColor = new Color((byte)100, (byte)255, (byte)100, byte.MaxValue);
        public static Color SuccessTint = new Color((byte)160, (byte)byte.MaxValue, (byte)180, byte.MaxValue);
        public static Color FailureTint = new Color((byte)byte.MaxValue, (byte)180, (byte)100, byte.MaxValue);
        /// <summary>
        /// The faction whose win counts as success; the local ship's faction is compared against it
        /// before difficulty progress is recorded and before leaderboard scores for win-only boards
        /// are published.
        /// </summary>
        public FactionType WinningFaction;
        private UIControl TopButton;
        private UIControl MiddleButton;
        private UIControl MainMenuButton;
        private UIControl PlayerStatButton;
        /// <summary>
        /// Optional callback whose controls are placed first in the result list, ahead of every
        /// stat row.
        /// </summary>
        public OutDelegate<List<UIControl>> GetPrefixControls;
        /// <summary>
        /// When set, replaces the default scramble animation list in Load; it is still filled with
        /// the same result controls.
        /// </summary>
        public UIAnimList SpecialAnimList;
        private UIAnimList AnimList;
        /// <summary>
        /// When false, the time, kill, destruction and plex rows are left out, but bonus,
        /// achievement and hull rows are still added.
        /// </summary>
        public bool ShowMissionStats;
        /// <summary>
        /// Created in Load before the stats check so UpdateTotalPlex and DoAchievementLogic can
        /// write to it even when the stats rows are hidden.
        /// </summary>
        private UIShadowedLabel TotalPlex;
        public const float ScaleYPerRow = 0.05f;
        /// <summary>
        /// Horizontal and vertical size of the canvas relative to its parent, used by both
        /// transition methods as the fully shown size.
        /// </summary>
        public float ScaleX = 1f;
        public float ScaleY = 1f;
        /// <summary>
        /// Default arguments give a screen with no prefix rows, the standard animation and the
        /// stats rows shown.
        /// </summary>
        public MissionEndScreen(
          FactionType winningFaction,
          OutDelegate<List<UIControl>> getPrefixControls = null,
          UIAnimList specialAnimList = null,
          bool showMissionStats = true)
          : base("Mission Failure", 0.5f, 0.5f, 0.5f, 0.5f, ScreenUpdatePriority.Always, ScreenInputPriority.IfFocused, true)
        {
            this.WinningFaction = winningFaction;
            this.IsForegroundExclusive = true;
            this.IsVisibleInBackground = true;
            this.GetPrefixControls = getPrefixControls;
            this.SpecialAnimList = specialAnimList;
            this.ShowMissionStats = showMissionStats;
        }
        public override void Load()
        {
            // Existing popups are cleared first, then this screen is attached as a child of the
            // active gameplay screen before any controls are built.
            GameScreenManager.ClearPopUps();
            GameScreenManager.ActiveGameplayScreen.AddChildren(this);
            UICanvas uiCanvas = new UICanvas(null);
            this.MainControl = (UIControl)uiCanvas;
            // The plex total is captured before any result logic runs so DoPrebuiltUnlockLogic can
            // compare the old total with the total after this mission.
            int priorPlex = (int)Pilot.Nums["Plex Collected"];
            // Decides both the button labels and which wiring branch runs below: non-story
            // missions get replay or vote controls, story missions get continue logic.
            bool notStoryMission = MissionManager.CurrentMission.GetMissionNode().Type != MissionNodeType.Story;
            UIShadowedLabel titleLabel = new UIShadowedLabel(BlendType.Alpha, UIThemes.StandardLargeFont, "-=[" + MissionManager.CurrentMission.Name + " Complete]=-", false);
            titleLabel.SetForegroundColor(UIThemes.Dialogue.TextTint);
            uiCanvas.AddUIControl(0.0f, 0.0f, 1f, 0.175f, (UIControl)titleLabel);
            List<UIControl> statControls = new List<UIControl>();
            // Prefix rows are copied in order so they appear above the mission statistics.
            if (this.GetPrefixControls != null)
            {
                List<UIControl> prefixControls = this.GetPrefixControls.Invoke();
                for (int index = 0; index < prefixControls.Count; ++index)
                    statControls.Add(prefixControls[index]);
            }
            // Starts with the raw plex gathered by the local ship; the multiplier suffix is only
            // appended when the multiplier is not exactly 1.
            string plexText = "Plex Earned: " + MathUtil.AddCommasToNumber(ClientManager.LocalShip.PlexGathered);
            float plexMultiplier = EventManager.GetDifficultyPlexMultiplier();
            if ((double)plexMultiplier != 1.0)
            {
                // A per-player plex multiplier of zero means the multiplier is labelled as the
                // difficulty bonus; any other value is labelled as a player-count multiplier. The
                // shown product rounds half up, e.g. 999 x 1.5 = 1498.5, plus 0.5 gives 1499.
                if ((double)MissionManager.CurrentMission.PlexMultiplierPerPlayer == 0.0)
                    plexText = plexText + " x " + (object)plexMultiplier + " = " + MathUtil.AddCommasToNumber((int)(double)((float)ClientManager.LocalShip.PlexGathered * plexMultiplier + 0.5f)) + " [" + OptionsManager.DifficultySettings[EventManager.GetLowestDifficulty()] + " Difficulty Multiplier]";
                else
                    plexText = plexText + " x " + (object)plexMultiplier + " = " + MathUtil.AddCommasToNumber((int)(double)((float)ClientManager.LocalShip.PlexGathered * plexMultiplier + 0.5f)) + " [Player Count Multiplier]";
            }
            this.TotalPlex = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "", false, (UIGameScreen)this);
            this.UpdateTotalPlex();
            if (this.ShowMissionStats)
            {
                statControls.Add((UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Time: " + MathUtil.ConvertSeconds(ClientManager.TotalElapsedGameTimeSeconds), false, (UIGameScreen)this));
                statControls.Add((UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Enemies Defeated: " + (object)ClientManager.LocalShip.KillCount, false, (UIGameScreen)this));
                statControls.Add((UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Structures Destroyed: " + (object)ClientManager.LocalShip.StructuresDestroyed, false, (UIGameScreen)this));
                statControls.Add((UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Objects Destroyed: " + (object)ClientManager.LocalShip.ObjectsDestroyed, false, (UIGameScreen)this));
                statControls.Add((UIControl)new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, DrawUtil.FortifyTint, DrawUtil.FortifyTint, plexText, false, (UIGameScreen)this));
                statControls.Add((UIControl)this.TotalPlex);
            }
            // Only a win records the hull: the hull name is added, without duplicates, to the list
            // kept for this mission under the lowest difficulty index, and only if the mission
            // already has an entry.
            if (ClientManager.LocalShip.Faction.Type == this.WinningFaction && Pilot.MissionDifficulties.ContainsKey(MissionManager.CurrentMission.LegacyName))
                CollectionUtil.AddUnique<string>(Pilot.MissionDifficulties[MissionManager.CurrentMission.LegacyName][(byte)EventManager.GetLowestDifficulty()], ClientManager.GetPlayerHullLegacy());
            // Same rounding as the displayed product, so the data-collect text uses the same plex
            // figure the player sees.
            int plexEarned = (int)((double)((float)ClientManager.LocalShip.PlexGathered * plexMultiplier) + 0.5);
            // The data-collect row, preceded by a blank spacer label, appears only when some plex
            // was earned and data collection is enabled in the shop.
            if (plexEarned > 0 && ShopScreen.DataCollectEnabled())
            {
                Color fortifyTint = DrawUtil.FortifyTint;
                statControls.Add((UIControl)new UILabel("", (UIGameScreen)null));
                statControls.Add((UIControl)new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, fortifyTint, fortifyTint, ShopScreen.DoDataCollectedLogic(plexEarned), false, (UIGameScreen)this));
            }
            // The order of these calls fixes the order of the rows: bonuses, then achievements,
            // then prebuilt hull unlocks.
            this.AddBonusControls(statControls);
            this.DoAchievementLogic(statControls);
            // The new total is the stored total plus this mission's rounded earnings, so a hull is
            // reported only when its cost lies between the two totals.
            this.DoPrebuiltUnlockLogic(statControls, priorPlex, (int)Pilot.Nums["Plex Collected"] + (int)((double)((float)ClientManager.LocalShip.PlexGathered * plexMultiplier) + 0.5));
            // Must run after all rows are added so that interactive rows produced by the bonus and
            // achievement helpers also get this screen as owner.
            this.SetStatControlOwningScreens(statControls);
            // The default list is always built; the next line swaps in SpecialAnimList when one
            // was supplied.
            this.AnimList = new UIAnimList((UIAnimData)new UIAnimScramble(new Vector2(1f, 0.0f), new Vector2(1f, 0.0f), new Vector2(3f, 3f), new Vector2(3f, 3f), 0.0f, 0.0f, 2f, 0.5f, 1f, 1f, 1f, 1f, 0.5f, false, 0), 1.75f, 0.2f, 0.0f, UIThemes.Dialogue, (byte)14, 0.03f, statControls);
            this.AnimList = this.SpecialAnimList != null ? this.SpecialAnimList : this.AnimList;
            // Sets the controls again so a supplied SpecialAnimList shows the same rows as the
            // default list would.
            this.AnimList.SetControls(statControls);
            // The result list fills the centre 65% of the canvas, below the title strip that
            // occupies the top 17.5%.
            uiCanvas.AddUIControl(0.175f, 0.175f, 0.65f, 0.65f, (UIControl)this.AnimList);
            UIGrid buttonGrid = new UIGrid(BlendType.Additive, UIThemes.Dialogue, 3, 1, null);
            buttonGrid.BorderWidth = 0.0f;
            buttonGrid.BorderWidthHorizontal = 0.0f;
            // Non-story missions read Replay, Change, Main Menu; story missions read Continue,
            // Replay, Main Menu.
            this.TopButton = (UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, notStoryMission ? "Replay Mission" : "Continue", false, (UIGameScreen)this);
            this.MiddleButton = (UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, notStoryMission ? "Change Mission" : "Replay Mission", false, (UIGameScreen)this);
            this.MainMenuButton = (UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Main Menu", false, (UIGameScreen)this);
            buttonGrid.SetUIControls(this.TopButton, this.MiddleButton, this.MainMenuButton);
            if (notStoryMission)
            {
                // In a networked match the buttons start tinted as disabled, the room is closed to
                // new players and a vote is opened with restart of the current mission as its type
                // and change mission as the alternative.
                if (MissionManager.CurrentMission.IsNetworked)
                {
                    this.TopButton.SetForegroundColor(DrawUtil.UIDisableTint);
                    this.MiddleButton.SetForegroundColor(DrawUtil.UIDisableTint);
                    this.MainMenuButton.SetForegroundColor(DrawUtil.UIDisableTint);
                    NetManager.Room.IsOpen = false;
                    NetManager.ActiveVote = new OpenVote(VoteType.Restart_Mission, MissionManager.CurrentMission.ID, VoteType.Change_Mission);
                    UIGrid uiGrid1 = new UIGrid(2, 1, null);
                    UIShadowedLabel voteHelperText = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Dialogue.Font, UIThemes.Dialogue.TextHighlight, UIThemes.Dialogue.TextHighlight, "Please select which mission you would like to play next.", false, null);
                    // A 60-second timer bar placed in the middle cell of a three-column grid,
                    // under the vote instructions.
                    UITimerBar uiTimerBar = new UITimerBar(Alignment.Left, BlendType.Alpha, UIThemes.Dialogue, 60f, null, false);
                    UIGrid uiGrid2 = new UIGrid(3, 1, null);
                    UIGrid uiGrid3 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, null);
                    uiGrid3.AddUIControl(0, 0, (UIControl)uiTimerBar);
                    uiGrid2.AddUIControl(1, 0, (UIControl)uiGrid3);
                    uiGrid1.SetUIControls(voteHelperText, uiGrid2);
                    uiCanvas.AddUIControl(0.2f, 0.9f, 0.6f, 0.1f, (UIControl)uiGrid1);
                    // After 3 seconds ActivateButtonsForNetMatch restores the buttons and gives
                    // them vote handlers; until then the tinted buttons carry no select logic.
                    ClientManager.DelayedFunctions.Add(new DFunction(3f, (VoidDelegate)(() => this.ActivateButtonsForNetMatch(buttonGrid, voteHelperText))));
                }
                else
                    this.HookScenarioEvents(buttonGrid);
                // Rostrum missions get no Statistics button; otherwise it sits at the left edge
                // and opens the player statistics screen anchored to itself.
                if (!MissionManager.CurrentMission.IsRostrumMission)
                {
                    this.PlayerStatButton = (UIControl)new UIShadowedLabel(BlendType.Additive, UIThemes.Dialogue, "Statistics", false, (UIGameScreen)this);
                    uiCanvas.AddUIControl(0.0f, 0.825f, 0.17f, 0.05833333f, this.PlayerStatButton);
                    UIControl playerStatButton = this.PlayerStatButton;
                    UIEvent uiEvent = new UIEvent(() => GameScreenManager.CreatePlayerStatScreen(this, this.PlayerStatButton));
                    playerStatButton.OnSelectLogic = uiEvent;
                }
            }
            else
            {
                // Story top button: a press while the results are still animating only skips the
                // animation, so a second press is needed to continue.
                this.TopButton.OnSelectLogic = new UIEvent(() =>
                {
                    if (!this.AnimList.FinishedAnimating)
                    {
                        this.AnimList.FinishAnimation();
                    }
                    else
                    {
                        // Once every story mission is complete but not all are mastered, a popup
                        // lists the available choices instead of continuing directly.
                        if (MissionManager.AllStoryMissionsComplete() && !MissionManager.AllStoryMissionsMastered())
                        {
                            List<string> stringList = new List<string>();
                            string bonusOption = "Skip to Mission with Incomplete Bonus";
                            string difficultyOption = "Skip to Mission not Completed on [" + OptionsManager.CurrentDifficulty + "]";
                            Mission nextIncompleteBonus = MissionManager.GetNextIncompleteBonus(null);
                            Mission nextIncompleteDifficulty = MissionManager.GetNextIncompleteDifficulty(null);
                            // Continue is offered only when the next campaign mission is not the
                            // first mission in the list.
                            if (MissionManager.GetNextCampaignMission() != MissionManager.Missions.First<Mission>())
                                stringList.Add("Continue");
                            if (nextIncompleteDifficulty != null)
                                stringList.Add(difficultyOption);
                            if (nextIncompleteBonus != null)
                                stringList.Add(bonusOption);
                            // The popup is twice the button grid's width and one button height per
                            // option, e.g. three options make it three button heights tall.
                            Vector2 popUpSize = new Vector2(buttonGrid.DisplayRectangle.Size.X * 2f, TopButton.DisplayRectangle.Size.Y * stringList.Count);
                            Vector2 popUpPosition = new Vector2(buttonGrid.DisplayRectangle.Left, TopButton.DisplayRectangle.Top);
                            UIPopUpScreen popUpScreen = GameScreenManager.CreatePopUp((GameScreen)this, (UIControl)null, 1f, false, this.TopButton, popUpPosition, new Vector2(0.0f, popUpSize.Y), new Vector2(popUpPosition.X - popUpSize.X, popUpPosition.Y), popUpSize, stringList.ToArray());
                            if (popUpScreen.Buttons.ContainsKey("Continue"))
                                popUpScreen.Buttons["Continue"].OnSelectLogic = new UIEvent(() => MissionManager.ContinueToNextMission());
                            // The skip options each open an embedded confirm that shows the target
                            // mission's name before jumping to it.
                            if (popUpScreen.Buttons.ContainsKey(difficultyOption))
                                GameScreenManager.CreateEmbededConfirm(popUpScreen, popUpScreen.Buttons[difficultyOption], new UIEvent(() => MissionManager.ContinueToMission(nextIncompleteDifficulty, true)), new OutDelegate<string>(() => nextIncompleteDifficulty.Name), true);
                            if (popUpScreen.Buttons.ContainsKey(bonusOption))
                                GameScreenManager.CreateEmbededConfirm(popUpScreen, popUpScreen.Buttons[bonusOption], new UIEvent(() => MissionManager.ContinueToMission(nextIncompleteBonus, true)), new OutDelegate<string>(() => nextIncompleteBonus.Name), true);
                        }
                        else
                            MissionManager.ContinueToNextMission();
                    }
                });
                // With no choice popup in play and the next campaign mission being the first
                // mission, Continue has nowhere to go, so the button is disabled.
                if ((!MissionManager.AllStoryMissionsComplete() || MissionManager.AllStoryMissionsMastered()) && MissionManager.GetNextCampaignMission() == MissionManager.Missions.First<Mission>())
                    this.TopButton.Disable();
                // The story middle button opens restart controls placed to the left of the top
                // button, one button height tall.
                this.MiddleButton.OnSelectLogic = new UIEvent(() => GameScreenManager.CreateRestartControls(this, this.MiddleButton, this.TopButton.DisplayRectangle.TopLeft, new Vector2(0.0f, this.MiddleButton.DisplayRectangle.Size.Y), this.TopButton.DisplayRectangle.TopLeft - new Vector2(this.MiddleButton.DisplayRectangle.Size.X, 0.0f), this.MiddleButton.DisplayRectangle.Size));
            }
            // Main Menu always asks for confirmation through a two-button popup; only Confirm
            // leaves the gameplay screen for the title screen.
            this.MainMenuButton.OnSelectLogic = new UIEvent(() =>
            {
                Vector2 popUpSize = new Vector2(buttonGrid.DisplayRectangle.Size.X, this.MainMenuButton.DisplayRectangle.Size.Y * 2f);
                Vector2 popUpPosition = new Vector2(buttonGrid.DisplayRectangle.Left, this.MainMenuButton.DisplayRectangle.Bottom + popUpSize.Y);
                GameScreenManager.CreatePopUp((GameScreen)this, (UIControl)null, 1f, false, this.MainMenuButton, popUpPosition, new Vector2(0.0f, popUpSize.Y), new Vector2(popUpPosition.X - popUpSize.X, popUpPosition.Y), popUpSize, "Confirm", "Cancel").Buttons["Confirm"].OnSelectLogic = new UIEvent(() => GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo((GameScreen)new TitleMainScreen(null, null)));
            });
            // Leaderboard handling runs only for missions listed in LeaderboardMissions, keyed by
            // mission ID.
            if (MissionManager.LeaderboardMissions.ContainsKey(MissionManager.CurrentMission.ID))
            {
                LeaderboardData leaderboardMission = MissionManager.LeaderboardMissions[MissionManager.CurrentMission.ID];
                // A score is uploaded when the local faction won or the board does not require a
                // win; KeepBest keeps the better of the old and new scores.
                if (ClientManager.LocalShip.Faction.Type == this.WinningFaction || !leaderboardMission.RequiresWin)
                    StorageManager.SetLeaderboardScore(MissionManager.GetLeaderboardName(), leaderboardMission.PublishScoreLogic(), leaderboardMission.Sort, leaderboardMission.Display, ELeaderboardUploadScoreMethod.KeepBest, false);
                UIShadowedLabel leaderboardButton = new UIShadowedLabel(BlendType.Additive, UIThemes.Dialogue, "Leaderboard", false, (UIGameScreen)this);
                uiCanvas.AddUIControl(0.0f, 0.8833333f, 0.17f, 0.05833333f, (UIControl)leaderboardButton);
                leaderboardButton.OnSelectLogic = new UIEvent(() =>
                {
                    Vector2 popUpPosition = leaderboardButton.DisplayRectangle.TopRight;
                    Vector2 popUpSize = new Vector2(leaderboardButton.DisplayRectangle.Size.X, leaderboardButton.DisplayRectangle.Size.Y * 3f);
                    popUpPosition += new Vector2(0.0f, popUpSize.Y * 0.666f);
                    string topLabel = "Top " + (object)StorageManager.MaxLeaderboardEntries;
                    string header = MissionManager.CurrentMission.Name + " on " + OptionsManager.DifficultySettings[EventManager.GetLowestDifficulty()];
                    // The popup offers Global, Friends and a Top-N entry, where N is
                    // StorageManager.MaxLeaderboardEntries.
                    UIPopUpScreen leaderPop = GameScreenManager.CreatePopUp((GameScreen)this, (UIControl)null, 1f, false, (UIControl)leaderboardButton, popUpPosition, new Vector2(0.0f, popUpSize.X), popUpPosition, popUpSize, "Global", "Friends", topLabel);
                    // Global requests entries centred on the current user, half of the maximum
                    // above and half below, with a top-entries request also passed.
                    leaderPop.Buttons["Global"].OnSelectLogic = new UIEvent(() => GameScreenManager.CreateLeaderboardScreen(leaderPop, leaderPop.Buttons["Global"], header + " (Global)", MissionManager.GetLeaderboardName(), new InstanceMethod<Leaderboard>(l => l.RequestLeaderboardEntriesAroundCurrentUser(StorageManager.MaxLeaderboardEntries / 2, StorageManager.MaxLeaderboardEntries / 2, 0)), leaderboardMission, new InstanceMethod<Leaderboard>(l => l.RequestLeaderboardEntries(0, StorageManager.MaxLeaderboardEntries, 0))));
                    leaderPop.Buttons["Friends"].OnSelectLogic = new UIEvent(() => GameScreenManager.CreateLeaderboardScreen(leaderPop, leaderPop.Buttons["Friends"], header + " (Friends)", MissionManager.GetLeaderboardName(), new InstanceMethod<Leaderboard>(l => l.RequestFriendLeaderboardEntries(0)), leaderboardMission, null));
                    leaderPop.Buttons[topLabel].OnSelectLogic = new UIEvent(() => GameScreenManager.CreateLeaderboardScreen(leaderPop, leaderPop.Buttons[topLabel], header + " (" + topLabel + ")", MissionManager.GetLeaderboardName(), new InstanceMethod<Leaderboard>(l => l.RequestLeaderboardEntries(0, StorageManager.MaxLeaderboardEntries, 0)), leaderboardMission, null));
                });
                leaderboardButton.OnSelectLogic = GameScreenManager.CreatePurchasePop(this, leaderboardButton);
            }
            // The three command buttons occupy the bottom-right 17.5% square of the canvas.
            uiCanvas.AddUIControl(0.825f, 0.825f, 0.175f, 0.175f, (UIControl)buttonGrid);
            // Initial focus goes to the top button while it still has an owning screen, and to the
            // middle button otherwise.
            this.TransitionCompleteDefaultFocus = this.TopButton.OwningScreen != null ? this.TopButton : this.MiddleButton;
            base.Load();
        }
        /// <summary>
        /// Appends bonus rows to controls: a spacer, a completed-count summary, completed bonus
        /// rows, then a failed section, then any shop bonus rows. Shop bonuses never count toward
        /// the summary. Example: a completed shop bonus, two completed ordinary bonuses and one
        /// failed one give 2 out of 3.
        /// </summary>
        private void AddBonusControls(List<UIControl> controls)
        {
            // With no mission bonuses, nothing is added, not even the spacer.
            if (MissionManager.MissionBonuses.Count == 0)
                return;
            controls.Add((UIControl)new UILabel("", null));
            ushort completedCount = 0;
            ushort availableCount = 0;
            List<UIControl> completedControls = new List<UIControl>();
            List<UIControl> failedControls = new List<UIControl>();
            List<UIControl> shopControls = new List<UIControl>();
            for (int index = 0; index < MissionManager.MissionBonuses.Count; ++index)
            {
                ABonus missionBonus = MissionManager.MissionBonuses[index];
                // Bonuses not available to the local ship are skipped entirely and are counted
                // neither as completed nor as available.
                if (missionBonus.CheckAvailable(ClientManager.LocalShip, (UIGameScreen)this))
                {
                    // A Completed value above zero means the bonus succeeded; its own controls are
                    // shown and OnCompletion runs for it, shop or not.
                    if (missionBonus.Completed > (byte)0)
                    {
                        List<UIControl> bonusControls = missionBonus.GetControls((UIGameScreen)this);
                        if (missionBonus is AShop)
                        {
                            for (int index1 = 0; index1 < bonusControls.Count; ++index1)
                                shopControls.Add(bonusControls[index1]);
                        }
                        else
                        {
                            for (int index2 = 0; index2 < bonusControls.Count; ++index2)
                                completedControls.Add(bonusControls[index2]);
                            ++completedCount;
                        }
                        missionBonus.OnCompletion();
                    }
                    else if (MissionManager.MissionBonuses[index].Name != null && !(missionBonus is AShop))
                    {
                        UIShadowedLabel control = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, MissionEndScreen.FailureTint, MissionEndScreen.FailureTint, missionBonus.Name, false);
                        missionBonus.SetInspectDescriptionLogic(control);
                        failedControls.Add((UIControl)control);
                    }
                    if (!(missionBonus is AShop))
                        ++availableCount;
                }
            }
            // The summary and the completed and failed rows are shown only when at least one
            // ordinary bonus was available; shop rows below are added regardless.
            if ((int)availableCount > 0)
            {
                controls.Add((UIControl)new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Dialogue.Font, MissionEndScreen.SuccessTint, MissionEndScreen.SuccessTint, "[Bonuses Completed: " + (object)completedCount + " out of " + (object)availableCount + "]", false));
                for (int index = 0; index < completedControls.Count; ++index)
                    controls.Add(completedControls[index]);
                if (failedControls.Count > 0)
                {
                    controls.Add((UIControl)new UILabel("", null));
                    controls.Add((UIControl)new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, MissionEndScreen.FailureTint, MissionEndScreen.FailureTint, "[Bonuses Failed]", false));
                    for (int index = 0; index < failedControls.Count; ++index)
                        controls.Add(failedControls[index]);
                }
            }
            // Shop rows get their own blank spacer and come last, after the summary and failed
            // sections.
            if (shopControls.Count <= 0)
                return;
            controls.Add((UIControl)new UILabel("", null));
            for (int index = 0; index < shopControls.Count; ++index)
                controls.Add(shopControls[index]);
        }
        /// <summary>
        /// Completes the pilot's pending achievements and appends five rows per achievement
        /// (header, name, description, reward, spacer), all in the epic purple tint, followed by a
        /// closing hint about Pilot Data.
        /// </summary>
        private void DoAchievementLogic(List<UIControl> controls)
        {
            List<Achievement> achievementList = Pilot.DoPendingAchievementCompletions();
            // With no pending achievements, no rows are added and the total plex label is not
            // refreshed here.
            if (achievementList.Count <= 0)
                return;
            Color epicPurple = DrawUtil.EpicPurple;
            controls.Add((UIControl)new UILabel("", null));
            for (int index = 0; index < achievementList.Count; ++index)
            {
                controls.Add((UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "Achievement Complete!", false));
                controls.Last().SetForegroundColor(epicPurple);
                // Only the name row is given this screen as owner; the other rows pass a null
                // screen.
                controls.Add((UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "-=[" + achievementList[index].Name + "]=-", false, (UIGameScreen)this));
                controls.Last().SetForegroundColor(epicPurple);
                controls.Add((UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, achievementList[index].Description, false, (UIGameScreen)null));
                controls.Last().SetForegroundColor(epicPurple);
                controls.Add((UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "Reward: " + achievementList[index].GetRewardString(), false, (UIGameScreen)null));
                controls.Last().SetForegroundColor(epicPurple);
                controls.Add((UIControl)new UILabel("", null));
            }
            controls.Add((UIControl)new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "You can view the progress of active achievements by accessing Pilot Data in the Main Menu.", false, (UIGameScreen)null));
            controls.Last().SetForegroundColor(epicPurple);
            // Refreshes the Total Plex label after the completions so it reflects
            // Pilot.CurrentPlexPlusPending at that point.
            this.UpdateTotalPlex();
        }
        /// <summary>
        /// Lists prebuilt hulls whose cost was crossed by this mission's earnings. Example: a cost
        /// of 50,000 with priorPlex 48,000 and plex 52,000 is listed; with priorPlex already at
        /// 50,000 it is not, since it was reached earlier.
        /// </summary>
        private void DoPrebuiltUnlockLogic(List<UIControl> controls, int priorPlex, int plex)
        {
            List<ushort> unlockedHulls = new List<ushort>();
            foreach (ushort key in HullManager.PrebuiltCosts.Keys)
            {
                if (priorPlex < HullManager.PrebuiltCosts[key] && plex >= HullManager.PrebuiltCosts[key])
                    unlockedHulls.Add(key);
            }
            // A single spacer precedes the block only when at least one hull was unlocked.
            if (unlockedHulls.Count > 0)
                controls.Add((UIControl)new UILabel("", null));
            Color color = new Color(53, 53, 256, (int)byte.MaxValue);
            for (int index = 0; index < unlockedHulls.Count; ++index)
            {
                ushort key = unlockedHulls[index];
                controls.Add((UIControl)new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, color, color, "New Prebuilt Hull Unlocked!", false, (UIGameScreen)null));
                // The hull's name is looked up by its key as an index into HullManager.Hulls, with
                // its prebuilt name in brackets.
                controls.Add((UIControl)new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, color, color, HullManager.Hulls[(int)key].Name + " - [" + HullManager.PrebuiltNames[key] + "]", false, (UIGameScreen)this));
                controls.Add((UIControl)new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, color, color, "Available in Scenarios and Multiplayer", false));
                controls.Add((UIControl)new UILabel("", null));
            }
        }
        /// <summary>
        /// Only controls with select or inspect logic are given this screen as owner; the others
        /// keep whatever owner they were built with.
        /// </summary>
        private void SetStatControlOwningScreens(List<UIControl> controls)
        {
            for (int index = 0; index < controls.Count; ++index)
            {
                if (controls[index].OnSelectLogic != null || controls[index].OnInspectionLogic != null)
                    controls[index].OwningScreen = this;
            }
        }
        /// <summary>
        /// Builds the handler that casts this client's vote for mission id and then closes the
        /// popup that holds the choice.
        /// </summary>
        private UIEvent ChangeMissionVote(
          UIPopUpScreen screen,
          UIShadowedLabel label,
          ushort id)
        {
            return new UIEvent(() =>
            {
                // Does nothing when there is no active vote or the active vote is not an OpenVote,
                // e.g. once voting has been settled.
                if (NetManager.ActiveVote == null || NetManager.ActiveVote.ClassType != VoteClassType.OpenVote)
                    return;
                label.SetText("Waiting for other players' votes to decide the next mission...");
                // Both replay and change are cast as Change_Mission; replay simply passes the
                // current mission's ID.
                NetManager.ActiveVote.Type = VoteType.Change_Mission;
                NetManager.ActiveVote.Data = (object)id;
                NetManager.WriteCastVote(true);
                // After voting, the top and middle buttons are disabled so the player cannot vote
                // again, and the label tells them to wait.
                this.TopButton.Disable();
                this.MiddleButton.Disable();
                // ChainBack is set before Back so closing the popup also backs out further along
                // its chain.
                screen.ChainBack = true;
                screen.Back(true);
            });
        }
        /// <summary>
        /// Runs once from the delayed function in Load: restores the three buttons to the dialogue
        /// theme and gives the top and middle buttons vote handlers.
        /// </summary>
        private void ActivateButtonsForNetMatch(UIControl buttonGrid, UIShadowedLabel voteHelperText)
        {
            this.TopButton.Reactivate(UIThemes.Dialogue, (UIGameScreen)this);
            this.MiddleButton.Reactivate(UIThemes.Dialogue, (UIGameScreen)this);
            this.MainMenuButton.Reactivate(UIThemes.Dialogue, (UIGameScreen)this);
            // pos and scale are captured by both handlers and recalculated on every press, so each
            // popup uses the current button geometry.
            Vector2 pos = new Vector2();
            Vector2 scale = new Vector2();
            this.TopButton.OnSelectLogic = new UIEvent(() =>
            {
                scale = new Vector2(buttonGrid.DisplayRectangle.Size.X, this.TopButton.DisplayRectangle.Size.Y * 2f);
                // The popup is two button heights tall and anchored below the top button at the
                // left edge of the button grid.
                pos = new Vector2(buttonGrid.DisplayRectangle.Left, this.TopButton.DisplayRectangle.Bottom + scale.Y);
                UIPopUpScreen popUpScreen = GameScreenManager.CreatePopUp((GameScreen)this, (UIControl)null, 1f, false, this.TopButton, pos, new Vector2(0.0f, scale.Y), new Vector2(pos.X - scale.X, pos.Y), scale, "Confirm", "Cancel");
                // Confirm votes to play the current mission again.
                popUpScreen.Buttons["Confirm"].OnSelectLogic = this.ChangeMissionVote(popUpScreen, voteHelperText, MissionManager.CurrentMission.ID);
            });
            this.MiddleButton.OnSelectLogic = new UIEvent(() =>
            {
                int numVisibleButtons = 3;
                // The popup is sized to show three rows; more missions scroll within the list.
                scale = new Vector2(buttonGrid.DisplayRectangle.Size.X, this.MiddleButton.DisplayRectangle.Size.Y * (float)numVisibleButtons);
                pos = new Vector2(buttonGrid.DisplayRectangle.Left, this.MiddleButton.DisplayRectangle.Bottom + scale.Y);
                UIList list = new UIList(UIThemes.Standard, numVisibleButtons, 0.03f);
                UIPopUpScreen popUpScreen = GameScreenManager.CreatePopUp((GameScreen)this, (UIControl)list, 0.0f, false, this.MiddleButton, pos, new Vector2(0.0f, scale.Y), new Vector2(pos.X - scale.X, pos.Y), scale);
                // Candidate missions must be multiplayer, visible, allow at least the current
                // room's player count and differ from the current mission.
                List<Mission> filteredList = MissionManager.GetFilteredList(m => m.IsMultiplayer && m.NetData.MaxPlayers >= NetManager.Room.PlayerCount && m.ID != MissionManager.CurrentMission.ID && m.NetData.IsVisible);
                List<UIControl> controls = new List<UIControl>(filteredList.Count);
                for (int i = 0; i < filteredList.Count; i++)
                {
                    UIGrid uiGrid = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, popUpScreen);
                    // The ID is copied into a local inside the loop so each row's handler votes
                    // for its own mission.
                    ushort missionId = filteredList[i].ID;
                    uiGrid.OnSelectLogic = ChangeMissionVote(popUpScreen, voteHelperText, missionId);
                    uiGrid.AddUIControl(0, 0, new UILabel(filteredList[i].Name, null));
                    controls.Add(uiGrid);
                }
                list.SetControls(controls);
                // Called after the rows are set so the popup can place the cursor on the filled
                // list.
                popUpScreen.SmartDetectAutoCursorFocus();
            });
        }
        /// <summary>
        /// Wires the offline non-story buttons: replay with confirmation on the top button and the
        /// change-mission popup on the middle one.
        /// </summary>
        private void HookScenarioEvents(UIControl buttonGrid)
        {
            Vector2 pos = new Vector2();
            Vector2 scale = new Vector2();
            this.TopButton.OnSelectLogic = new UIEvent(() =>
            {
                // As in the story branch, the first press while animating only finishes the
                // animation.
                if (!this.AnimList.FinishedAnimating)
                {
                    this.AnimList.FinishAnimation();
                }
                else
                {
                    scale = new Vector2(buttonGrid.DisplayRectangle.Size.X, this.TopButton.DisplayRectangle.Size.Y * 2f);
                    pos = new Vector2(buttonGrid.DisplayRectangle.Left, this.TopButton.DisplayRectangle.Bottom + scale.Y);
                    // Confirm replaces the gameplay screen with the current mission's next screen,
                    // built with the arguments true and false.
                    GameScreenManager.CreatePopUp((GameScreen)this, (UIControl)null, 1f, false, this.TopButton, pos, new Vector2(0.0f, scale.Y), new Vector2(pos.X - scale.X, pos.Y), scale, "Confirm", "Cancel").Buttons["Confirm"].OnSelectLogic = new UIEvent(() => GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo((GameScreen)MissionManager.CurrentMission.CreateNextScreen(true, false)));
                }
            });
            this.MiddleButton.OnSelectLogic = MissionManager.CreateChangeMissionPop(this, this.MiddleButton, 1f, 1f, 3, true, true);
            // The change-mission button stays active only when the mission node holds more than
            // one mission ID; with one or none it is disabled.
            if (MissionManager.CurrentMission.GetMissionNode().MissionIDs.Count > 1)
                return;
            this.MiddleButton.Disable();
        }
        /// <summary>
        /// Shows the pilot's current plex including pending amounts with thousands separators;
        /// TotalPlex must already exist when this is called.
        /// </summary>
        public void UpdateTotalPlex() => this.TotalPlex.SetText("Total Plex: " + MathUtil.AddCommasToNumber(Pilot.CurrentPlexPlusPending));
        /// <summary>
        /// Fades in with TransitionPosition and grows vertically from the centre. Example: with
        /// ScaleY 1 and position 0.5, the top is at 0.25 and the height is 0.5; width stays ScaleX
        /// throughout.
        /// </summary>
        public override void UpdateTransition()
        {
            this.MainControl.SetAlphaMultiplier(this.TransitionPosition);
            this.MainControl.UpdateDisplayRectRelativeToParent(0.5f - this.ScaleX * 0.5f, 0.5f - (float)((double)this.ScaleY * (double)this.TransitionPosition * 0.5), this.ScaleX, this.ScaleY * this.TransitionPosition);
        }
        /// <summary>
        /// Same centre-out scaling as UpdateTransition, driven by LayerChangePosition when the
        /// screen changes layer.
        /// </summary>
        public override void UpdateLayerTransition()
        {
            this.MainControl.SetAlphaMultiplier(this.LayerChangePosition);
            this.MainControl.UpdateDisplayRectRelativeToParent(0.5f - this.ScaleX * 0.5f, 0.5f - (float)((double)this.ScaleY * (double)this.LayerChangePosition * 0.5), this.ScaleX, this.ScaleY * this.LayerChangePosition);
        }
        public override void OnBeginTransitionIn()
        {
            // Adds a PD_Spline to the game time multiplier, built from 1 and 0 with
            // TransitionInDuration, before the base transition starts.
            ClientManager.GameTimeMultiplier.AddMultiplier((ParamDelta)new PD_Spline(1f, 0.0f, this.TransitionInDuration, float.MaxValue, 0.0f, (ParamDelta)null, (BoolDelegate)null, false));
            base.OnBeginTransitionIn();
        }
        /// <summary>
        /// The body is empty, so back input does not run the base Back; the screen is left only
        /// through its buttons.
        /// </summary>
        public override void Back(bool doCursorMoveLogic = true)
        {
        }
        public override void OnVisibilityGain()
        {
            // The active UI layer is forced to 0 for the base call and then restored to its
            // previous value.
            byte activeLayerIndex = UIManager.ActiveLayerIndex;
            UIManager.ActiveLayerIndex = (byte)0;
            base.OnVisibilityGain();
            UIManager.ActiveLayerIndex = activeLayerIndex;
        }
    }
}
