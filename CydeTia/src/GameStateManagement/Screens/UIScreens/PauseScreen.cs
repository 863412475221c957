/*
 * Runs the in-mission pause menu. Load builds a canvas with a central option grid, the mission
 * title, seed, difficulty and server-info labels, and, depending on the mission, a faction-picker
 * row and an extra-options row. HookEvents then wires each option to pop-ups created through
 * GameScreenManager. HandleInput shows or hides the menu by moving the screen to the top or bottom
 * of the stack and attaching or detaching the grid's controls, while the two transition updates
 * grow the grid from the centre and place the side rows around it. Nested pop-ups subscribe to
 * room and entity events when opened and unsubscribe in their OnExitLogic; screen-level
 * subscriptions are removed in Unload.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Networking.Helpers;
using CydeTia.Networking.SmartClasses;
using CydeTia.Util;
using CydeTia.Graphics.Cameras;
using CydeTia.Util.SmartParams;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;

#endregion

namespace CydeTia.GameStateManagement.Screens.UIScreens
{
    public class PauseScreen : UIGameScreen
    {
        /// <summary>
        /// Six rows by one column. Its DisplayRectangle, NumRows and RowHeight are the reference
        /// for sizing the side rows and many of the branch pop-ups.
        /// </summary>
        public UIGrid MainGrid;
        /// <summary>
        /// CallVote is created for every mission but is put into MainGrid only when the mission is
        /// networked. Its OnSelectLogic is swapped between CallVoteSelectLogic and
        /// CallVoteBusySelectLogic as votes start and finish.
        /// </summary>
        public UILabel Resume, Bindings, Restart, CallVote, Options, MainMenu, MissionInfo;
        /// <summary>
        /// Stays null unless the current mission has side selection enabled. When present it is a
        /// one-row grid that opens the faction list.
        /// </summary>
        public UIGrid SelectSides;
        /// <summary>
        /// Set when the faction list opens and reset to null by that pop-up's exit logic.
        /// RefreshSelectSidePop treats a non-null value as the first condition for rebuilding the
        /// list.
        /// </summary>
        public UIPopUpScreen SelectSidePop;
        /// <summary>
        /// Width and full height of MainGrid as fractions of the canvas. The transition updates
        /// multiply only the height by the transition position, so the grid opens vertically from
        /// the centre.
        /// </summary>
        public float ScaleX = 0.3333f, ScaleY = 0.4f;
        /// <summary>
        /// Stays null unless Load's mission test passes. Its select handler is either the
        /// self-destruct menu or the story skip menu.
        /// </summary>
        public UIGrid ExtraOptions;
        /// <summary>
        /// ServerInfo is null outside networked missions. Its presence decides whether
        /// PrivacyChanged and HostMigrated are hooked in HookEvents and unhooked in Unload.
        /// </summary>
        public UIShadowedLabel BGSeed, MissionSeed, Difficulty, ServerInfo;
        /// <summary>
        /// Both are recreated each time the vote branch opens. They are kept as fields so
        /// VoteBranchPeerChange and VoteBranchPrivacyChange can update the copies currently on
        /// screen.
        /// </summary>
        private UILabel KickPlayer, ChangePrivacy;
        /// <summary>
        /// Non-null only between opening the kick list and its exit logic. KickPeerChange rebuilds
        /// the list only while it is set.
        /// </summary>
        private UIPopUpScreen KickPop;
        /// <summary>
        /// False means the next animating Update must derive CameraAnimationOffset from the
        /// camera's current distance, so the swing starts where the camera already is.
        /// </summary>
        private bool CameraAnimating;
        /// <summary>
        /// Accumulated time for the camera swing; multiplied by the speed in Update, it gives the
        /// cosine phase.
        /// </summary>
        private float CameraAnimationOffset;
        /// <summary>
        /// The Call Vote sub-menu pop-up. Its MainControl rectangle positions every vote pop-up
        /// branching from it, and its exit logic sets it back to null.
        /// </summary>
        private UIPopUpScreen VoteBranch;

        /// <summary>
        /// Passes the transition durations and priorities straight to UIGameScreen, with true as
        /// the final base argument.
        /// </summary>
        public PauseScreen(String name, float transitionInDuration, float transitionOutDuration, float toForegroundDuration, float toBackgroundDuration, ScreenUpdatePriority updatePriority, ScreenInputPriority inputPriority)
            : base(name, transitionInDuration, transitionOutDuration, toForegroundDuration, toBackgroundDuration, updatePriority, inputPriority, true)
        {
            IsForegroundExclusive = true;
        }

        public override void Load()
        {
            // Everything below is placed on this canvas with AddUIControl as x, y, width and
            // height fractions. The title takes 0–0.1, the two seed labels take 0.1–0.2, server
            // info takes 0.9–0.95 and difficulty takes 0.95–1.
            MainControl = new UICanvas(null);

            //main grid
            MainGrid = new UIGrid(BlendType.Alpha, UIThemes.Standard, 6, 1, null);
            MainGrid.SetBackgroundAlpha(255);
            //Create UIControls
            Resume = new UILabel(BlendType.Alpha, UIThemes.Standard, "Resume", false, this);
            Bindings = new UILabel("Bindings", this);
            Restart = new UILabel(BlendType.Alpha, UIThemes.Standard, "Restart Mission", false, this);
            CallVote = new UILabel(BlendType.Alpha, UIThemes.Standard, "Call Vote", false, this);
            Options = new UILabel(BlendType.Alpha, UIThemes.Standard, "Options", false, this);
            MainMenu = new UILabel(BlendType.Alpha, UIThemes.Standard, "Main Menu", false, this);
            MissionInfo = new UILabel(BlendType.Alpha, UIThemes.Standard, "Mission Info", false, this);
            //Add Controls to grid
            MainGrid.SetUIControls(Resume, Bindings, MissionInfo, Restart, Options, MainMenu);
            ((UICanvas)MainControl).AddUIControl(0, 0, 1, 1, MainGrid);

            //Background and Missions seeds
            BGSeed = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, "Background Seed: " + MissionManager.GetCurrentSeed(SatelliteManager.Seed, MissionManager.BGSeeds), false);
            // Both seed labels get their canvas rows, but at the end of Load they are disabled and
            // their text and shadow are set to Transparent, so they hold space without being seen
            // or selected.
            MissionSeed = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, "Mission Seed: " + MissionManager.GetCurrentSeed(MissionManager.CurrentMission.MissionSeed, MissionManager.MissionSeeds), false);
            if (MissionManager.CurrentMission.IsNetworked)
            {
                // Text comes from GetServerInfoText with the room's current privacy.
                // PrivacyChanged and HostMigrated later rewrite it from room events.
                ServerInfo = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, GetServerInfoText(NetManager.Room.IsPublic), false);
                ((UICanvas)MainControl).AddUIControl(0, 0.9f, 1, 0.05f, ServerInfo);
            }
            // Created empty and filled at once by OnDifficultyChange with the current setting.
            // Subscribing to the options string change keeps the label current, and Unload removes
            // that subscription.
            Difficulty = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, "", false);
            OnDifficultyChange(OptionsManager.CurrentDifficulty);
            OptionsManager.StringChanges["Game"]["Difficulty"] += OnDifficultyChange;
            ((UICanvas)MainControl).AddUIControl(0, 0, 1, 0.1f, new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, MissionManager.CurrentMission.Name, false));
            ((UICanvas)MainControl).AddUIControl(0, 0.1f, 1, 0.05f, BGSeed);
            ((UICanvas)MainControl).AddUIControl(0, 0.15f, 1, 0.05f, MissionSeed);
            ((UICanvas)MainControl).AddUIControl(0, 0.95f, 1, 0.05f, Difficulty);

            //Select Side
            if (MissionManager.CurrentMission.SideSelectEnabled)
            {
                // Added at full canvas size here, but UpdateSelectSidesAndDevOptions overwrites
                // its rectangle on every transition update.
                SelectSides = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                SelectSides.SetBackgroundAlpha(255);
                SelectSides.SetUIControls(new UILabel("Select Faction", null));
                ((UICanvas)MainControl).AddUIControl(0, 0, 1, 1, SelectSides);
            }

            if (MissionManager.CurrentMission.IsNetworked)
            {
                // Row 3, column 0 of the one-column grid; this happens only in networked missions.
                MainGrid.AddUIControl(3, 0, CallVote);
            }
            
            //Extra Options
            if (!MissionManager.CurrentMission.IsStoryMission && !MissionManager.CurrentMission.IsRostrumMission && MissionManager.CurrentMission.ID != MissionManager.Tutorial.ID
                || (MissionManager.CurrentMission.IsStoryMission && MissionManager.AllStoryMissionsComplete()
                && (MissionManager.GetNextIncompleteBonus(null) != null || MissionManager.GetNextIncompleteDifficulty(null) != null)))
            {
                // Built for missions that are neither story, rostrum nor the tutorial, or for
                // story missions once all story missions are complete and some mission still has
                // an incomplete bonus or difficulty. Because && binds tighter than ||, the first
                // three tests form one group.
                ExtraOptions = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                ExtraOptions.SetBackgroundAlpha(255);
                ExtraOptions.SetUIControls(new UILabel("Extra Options", null));
                ((UICanvas)MainControl).AddUIControl(0, 0, 1, 1, ExtraOptions);
            }

            //disable
            BGSeed.Disable();
            MissionSeed.Disable();

            BGSeed.SetForegroundColor(Color.Transparent);
            MissionSeed.SetForegroundColor(Color.Transparent);
            BGSeed.Shadow.SetForegroundColor(Color.Transparent);
            MissionSeed.Shadow.SetForegroundColor(Color.Transparent);

            // Must run after every control exists, because the handlers and the immediate
            // VoteCalled and HostMigrated calls touch CallVote, SelectSides, ExtraOptions and
            // ServerInfo.
            HookEvents();

            base.Load();
        }

        /// <summary>
        /// Attaches select logic to the main grid, faction row and extra-options row, and
        /// subscribes to vote and room events. Select-side, vote-branch and kick subscriptions are
        /// deferred until their pop-ups open.
        /// </summary>
        private void HookEvents()
        {
            // One border width, added to a label's top so pop-ups branching right from MainGrid
            // start that far below the selected row's top.
            float yOffset = UIThemes.Standard.BorderWidth;
            
            #region Main Grid Events
            Resume.OnSelectLogic += () =>
            {
                // Closes the menu by moving this screen to the bottom of the stack.
                MoveScreenToBottom();
            };

            Bindings.OnSelectLogic += () =>
            {
                // Collects the header, ability rows and passive labels that become one scrolling
                // list in a pop-up covering half the safe area's width and its full height
                // (bindScale 0.5 by 1).
                List<UIControl> controls = new List<UIControl>();
                PlayerShip local = ClientManager.LocalShip;
                Vector2 bindScale = new Vector2(0.5f, 1f);
                // Columns of 0.1, 0.8 and 0.1 hold the icon, the ability name and the bound input,
                // over a single full-height row. Every ability row shares this layout.
                GridDefinition[] grid = new GridDefinition[] { new GridDefinition(PartitionType.Column, 0.1f), new GridDefinition(PartitionType.Column, 0.8f),
                new GridDefinition(PartitionType.Column, 0.1f), new GridDefinition(PartitionType.Row, 1) };

                controls.Add(new UILabel(Alignment.Center, BlendType.Alpha, UIThemes.StandardLargeFont.Font, 
                    UIThemes.StandardLargeFont.TextHighlight, UIThemes.StandardLargeFont.TextHighlight, "[Bindings]", false));

                // Nodes whose Ability is null get no row.
                for (int i = 0; i < local.PrimaryAbilityNodes.Length; ++i)
                {
                    if (local.PrimaryAbilityNodes[i].Ability != null)
                    {
                        Ability ability = local.PrimaryAbilityNodes[i].Ability;
                        UIGrid abilityGrid = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, this, grid);
                        // Primary rows draw ability.GetIcon() and look up the binding with a null
                        // controller. The second-player rows below draw ability.Type.ToString()
                        // and use InputManager.SecondaryController.
                        abilityGrid.SetUIControls(new UIGraphic(Alignment.Center, BlendType.Alpha, ability.GetIcon(), AbilityManager.AbilityAlignmentColors[ability.Alignment], AbilityManager.AbilityAlignmentColors[ability.Alignment]),
                            new UILabel(ability.Name, null), InputManager.GetUIControlForCommand(SKeyboard.ButtonTypeToGameCommand[ability.Button.Type], null));

                        // The info pop-up is built from this copied ID rather than from the
                        // Ability object.
                        ushort aId = ability.ID;
                        abilityGrid.OnSelectLogic += () =>
                        {
                            UIPopUpScreen info = GameScreenManager.CreatePopUp(this, new UIAbilityInfo(aId, UIThemes.Standard, this), 0.1f, false, abilityGrid, UIManager.SafeArea.ScaleFromCenter(bindScale.X, bindScale.Y), new string[] {});
                            info.AutoCursorFocus = info.Body;
                        };
                        // Assigned after the += above, so inspecting a row opens the same info
                        // pop-up as selecting it.
                        abilityGrid.OnInspectionLogic = abilityGrid.OnSelectLogic;

                        controls.Add(abilityGrid);
                    }
                }

                //if duo ship, add buttons for secondary player
                PlayerShipDuo duo = local as PlayerShipDuo;
                // The second-player section appears only for a PlayerShipDuo whose first secondary
                // node is set.
                if (duo != null && duo.SecondaryAbilityNodes[0] != null)
                {
                    controls.Add(new UILabel(Alignment.Center, BlendType.Alpha, UIThemes.StandardLargeFont.Font, 
                    UIThemes.StandardLargeFont.TextHighlight, UIThemes.StandardLargeFont.TextHighlight, "[Second Player]", false));
                    for (int i = 0; i < duo.SecondaryAbilityNodes.Length; ++i)
                    {
                        if (duo.SecondaryAbilityNodes[i].Ability != null)
                        {
                            Ability ability = duo.SecondaryAbilityNodes[i].Ability;
                            UIGrid abilityGrid = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, this, grid);
                            abilityGrid.SetUIControls(new UIGraphic(Alignment.Center, BlendType.Alpha, ability.Type.ToString(), AbilityManager.AbilityAlignmentColors[ability.Alignment], AbilityManager.AbilityAlignmentColors[ability.Alignment]),
                                new UILabel(ability.Name, null), InputManager.GetUIControlForCommand(SKeyboard.ButtonTypeToGameCommand[ability.Button.Type], InputManager.SecondaryController));

                            ushort aId = ability.ID;
                            abilityGrid.OnSelectLogic += () =>
                            {
                                UIPopUpScreen info = GameScreenManager.CreatePopUp(this, new UIAbilityInfo(aId, UIThemes.Standard, this), 0.1f, false, abilityGrid, UIManager.SafeArea.ScaleFromCenter(bindScale.X, bindScale.Y), new string[] { });
                                info.AutoCursorFocus = info.Body;
                            };
                            abilityGrid.OnInspectionLogic = abilityGrid.OnSelectLogic;

                            controls.Add(abilityGrid);
                        }
                    }
                }

                //passive abilities
                controls.Add(new UILabel(Alignment.Center, BlendType.Alpha, UIThemes.StandardLargeFont.Font, 
                    UIThemes.StandardLargeFont.TextHighlight, UIThemes.StandardLargeFont.TextHighlight, "[Passive Abilities]", false));
                // Walks every entry in the ship's Abilities dictionary. Only those flagged
                // IsPassiveAbility get a name-only label that opens the same info pop-up.
                foreach (ushort u in local.Abilities.Keys)
                {
                    //create a new closure
                    ushort aId = u;
                    if (local.Abilities[u].IsPassiveAbility)
                    {
                        UILabel l = new UILabel(local.Abilities[u].Name, this);
                        controls.Add(l);
                        l.OnSelectLogic += () =>
                        {
                            UIPopUpScreen info = GameScreenManager.CreatePopUp(this, new UIAbilityInfo(aId, UIThemes.Standard, this), 0.1f, false, l, UIManager.SafeArea.ScaleFromCenter(bindScale.X, bindScale.Y), new string[] { });
                            info.AutoCursorFocus = info.Body;
                        };
                        l.OnInspectionLogic = l.OnSelectLogic;
                    }
                }

                // The list pop-up is anchored to the Bindings label and given an empty edge array
                // for its transition.
                GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 12, 0.03f, controls), 0, false, Bindings, UIManager.SafeArea.ScaleFromCenter(bindScale.X, bindScale.Y)).SetTransitionEdges(new EdgeType[] { });
            };
            Restart.OnSelectLogic += () =>
            {
                // Builds the confirm choices in order. From Start and Cancel are always present;
                // the other two depend on the mission.
                GameplayScreen gp = GameScreenManager.ActiveGameplayScreen;
                List<string> options = new List<string>();
                options.Add("From Start");
                // The same RequiresHangar test guards the From Hangar handler below, and the
                // Buttons lookup there depends on both tests staying the same.
                if (gp.Mission.RequiresHangar())
                {
                    options.Add("From Hangar");
                }
                // Change Mission is offered only for a non-story mission whose mission node lists
                // more than one mission ID.
                if (MissionManager.CurrentMission != null && !MissionManager.CurrentMission.IsStoryMission && MissionManager.CurrentMission.GetMissionNode().MissionIDs.Count > 1)
                {
                    options.Add("Change Mission");
                }
                options.Add("Cancel");
                // The pop-up opens to the right of MainGrid at the Restart row, growing from zero
                // width to half the grid's width. Its height is one grid row per option: a
                // 600-high six-row grid with four options gives 100 × 4 = 400.
                UIPopUpScreen confirm = GameScreenManager.CreatePopUp(this, null, 1, false, Restart,
                    new Vector2(MainGrid.DisplayRectangle.Right, Restart.DisplayRectangle.Top + yOffset),
                    new Vector2(0, MainGrid.DisplayRectangle.Size.Y / MainGrid.NumRows * options.Count),
                    new Vector2(MainGrid.DisplayRectangle.Right, Restart.DisplayRectangle.Top + yOffset),
                    new Vector2(MainGrid.DisplayRectangle.Size.X * 0.5f, MainGrid.DisplayRectangle.Size.Y / MainGrid.NumRows * options.Count), options.ToArray());

                // Buttons is keyed by the option strings passed to CreatePopUp, so the keys must
                // match the list text exactly.
                confirm.Buttons["From Start"].OnSelectLogic += delegate()
                {
                    GameScreenManager.ActiveGameplayScreen.SmartRestart();
                };

                if (gp.Mission.RequiresHangar())
                {
                    confirm.Buttons["From Hangar"].OnSelectLogic += delegate()
                    {
                        GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo(new HangarMainScreen(GameScreenManager.ActiveGameplayScreen.Mission));
                    };
                }
                if (confirm.Buttons.ContainsKey("Change Mission"))
                {
                    // Assigned rather than added: CreateChangeMissionPop returns the handler that
                    // opens the mission-change pop-up from this button.
                    confirm.Buttons["Change Mission"].OnSelectLogic = MissionManager.CreateChangeMissionPop(this, confirm.Buttons["Change Mission"], 1f, 1f, options.Count, false);
                }
            };

            // Assigned rather than added so VoteCalled and VoteFinished can replace it wholesale.
            CallVote.OnSelectLogic = CallVoteSelectLogic;
            //Options
            Options.OnSelectLogic += () =>
            {
                GameScreenManager.CreateOptionsScreen(this, Options);
            };
            
            MissionInfo.OnSelectLogic += delegate()
            {
                // Shows the mission's full description in a scrolling pop-up covering 0.625 of the
                // safe area in each direction.
                GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Dialogue, 0.03f, MissionManager.CurrentMission.GetDescription(true)), 0, false, MissionInfo, UIManager.SafeArea.ScaleFromCenter(0.625f, 0.625f));
            };
            
            MainMenu.OnSelectLogic += () =>
            {
                // Same branch geometry as Restart, but two rows tall for Confirm and Cancel.
                UIPopUpScreen confirm = GameScreenManager.CreatePopUp(this, null, 1, false, MainMenu,
                    new Vector2(MainGrid.DisplayRectangle.Right, MainMenu.DisplayRectangle.Top + yOffset),
                    new Vector2(0, MainGrid.DisplayRectangle.Size.Y / MainGrid.NumRows * 2f),
                    new Vector2(MainGrid.DisplayRectangle.Right, MainMenu.DisplayRectangle.Top + yOffset),
                    new Vector2(MainGrid.DisplayRectangle.Size.X * 0.5f, MainGrid.DisplayRectangle.Size.Y / MainGrid.NumRows * 2f), new string[] { "Confirm", "Cancel" });

                confirm.Buttons["Confirm"].OnSelectLogic += delegate()
                {
                    // Leaving goes through the active gameplay screen, which is removed in favour
                    // of a fresh title screen.
                    GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo(new TitleMainScreen(null, null));
                };
            };
            #endregion

            #region Select Side Options

            if (SelectSides != null)
            {
                SelectSides.OnSelectLogic += () =>
                {
                    Vector2 pos = new Vector2(SelectSides.DisplayRectangle.Right, SelectSides.DisplayRectangle.Top);
                    // Three quarters of the row's width, with one row height per playable faction:
                    // a 50-high row and three factions give 150.
                    Vector2 scale = new Vector2(SelectSides.DisplayRectangle.Size.X * 0.75f, SelectSides.DisplayRectangle.Size.Y * MissionManager.CurrentMission.NetData.PlayableFactions.Length);
                    SelectSidePop = GameScreenManager.CreatePopUp(this, CreateSelectSideBody(), 0f, false, SelectSides, pos, new Vector2(0, scale.Y), pos, scale);
                    // Hooked only after SelectSidePop is assigned, because RefreshSelectSidePop
                    // checks that field before rebuilding.
                    HookSelectSideEvents();
                    // Closing the faction list clears the field, drops the entity and faction
                    // handlers, and also closes the pause menu itself.
                    SelectSidePop.OnExitLogic = delegate()
                        {
                            SelectSidePop = null;
                            UnHookSelectSideEvents();
                            MoveScreenToBottom();
                        };
                };
            }

            #endregion

            #region Vote Call Options

            //NetManager events
            NetManager.VoteCalled += VoteCalled;
            NetManager.VoteFinished += VoteFinished;
            // If a vote is already running when the menu loads, VoteCalled is replayed so CallVote
            // starts in its busy state.
            if (NetManager.ActiveVote != null)
            {
                VoteCalled(NetManager.ActiveVote);
            }
            
            #endregion

            #region Dev Options
            
            if (ExtraOptions != null)
            {
                if (!MissionManager.CurrentMission.IsStoryMission)
                {
                    // Non-story missions get the self-destruct and reconnect menu; story missions
                    // get the skip-to-incomplete menu.
                    ExtraOptions.OnSelectLogic += SelfDestructSelectLogic;
                } else
                {
                    ExtraOptions.OnSelectLogic += StorySelectLogic;
                }
            }
            #endregion

            #region Server Events
            //Server Events
            if (ServerInfo != null)
            {
                // Hooked only when ServerInfo exists; the HostMigrated call refreshes the text
                // from the room's current state straight away.
                SmartRoom.PrivacyChanged += PrivacyChanged;
                SmartRoom.HostMigrated += HostMigrated;
                HostMigrated(NetManager.Room.Host);
            }
            #endregion
        }

        /// <summary>
        /// Builds one row per playable faction showing the faction name and its current player
        /// count. It is called when the list opens and again on each qualifying refresh.
        /// </summary>
        private UIControl CreateSelectSideBody()
        {
            List<UIControl> controls = new List<UIControl>();
            List<FactionType> playableFactions = MissionManager.CurrentMission.NetData.PlayableFactions.ToList();
            for (int i = 0; i < playableFactions.Count; ++i)
            {
                // A per-iteration local, so each row's confirm text and join action keep their own
                // faction.
                FactionType ft = playableFactions[i];
                UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.Standard, this, new GridDefinition(PartitionType.Row, 1f), new GridDefinition(PartitionType.Column, 0.85f), new GridDefinition(PartitionType.Column, 0.15f));
                border.SetBackgroundAlpha(255);
                int count = ClientManager.GetNumPlayersInFaction(ft);
                border.SetUIControls(new UILabel(ft.ToString(), null) { Blend = BlendType.Additive }, new UILabel(count.ToString(), null) { Blend = BlendType.Additive });
                // A faction at or above PlayersPerSide is greyed and detached from this screen, as
                // HandleInput does with the main grid's controls while the menu is hidden.
                if (count >= MissionManager.CurrentMission.NetData.PlayersPerSide)
                {
                    border.SetForegroundColor(new Color(127, 127, 127, 255));
                    border.OwningScreen = null;
                }

                border.OnSelectLogic += () =>
                    {
                        string text = "Are you sure you wish to join the [" + ft.ToString() + "] faction? You can only select a faction once per match.";
                        string description = "Join " + ft.ToString();
                        // SelectSidePop is read when the row is selected, by which time
                        // CreatePopUp has returned and the field holds the open list. The confirm
                        // opens below the list, as wide as the list and as tall as MainGrid.
                        UIPopUpScreen confirm = GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, 0.03f, text), 0.2f, true, border, SelectSidePop.MainControl.DisplayRectangle.BottomLeft,
                            new Vector2(SelectSidePop.MainControl.DisplayRectangle.Size.X, 0), SelectSidePop.MainControl.DisplayRectangle.BottomLeft, new Vector2(SelectSidePop.MainControl.DisplayRectangle.Size.X, MainGrid.DisplayRectangle.Size.Y),
                            new string[] { description, "Cancel" });
                        confirm.Buttons[description].OnSelectLogic = () =>
                            {
                                // The faction is looked up by the FactionType's byte value.
                                ClientManager.LocalShip.Faction = FactionManager.Factions[(byte)ft];
                                // ChainBack with Back(true) closes the confirm. SelectSides is
                                // then greyed and detached, so no faction can be picked again from
                                // this screen, and OnBecomeForeground will place the cursor on
                                // Resume instead.
                                confirm.ChainBack = true;
                                confirm.Back(true);
                                SelectSides.OwningScreen = null;
                                SelectSides.SetForegroundColor(new Color(127, 127, 127, 255));
                            };
                    };

                controls.Add(border);
            }

            // The list is given the faction count as its second argument, so all factions fit in
            // the pop-up sized for them.
            return new UIList(UIThemes.Standard, playableFactions.Count, 0.03f, controls);
        }

        /// <summary>
        /// Rebuilds only when the list is the active pop-up, fully transitioned in (Active and
        /// position 1), and the entity with this ID is player controlled. Any other entity change
        /// leaves the list alone.
        /// </summary>
        private void RefreshSelectSidePop(ushort uid)
        {
            if (SelectSidePop != null && SelectSidePop == GameScreenManager.ActivePopUp
                && SelectSidePop.TransitionState == ScreenTransitionState.Active && SelectSidePop.TransitionPosition == 1f
                && ClientManager.EByID[uid].IsPlayerControlled)
            {
                SelectSidePop.SetBody(CreateSelectSideBody());
            }
        }
        private void FactionRefreshSelectSidePop(FactionType old, FactionType newFaction, ushort uid)
        {
            // Faction-switch events that keep the same faction cause no rebuild.
            if (old != newFaction)
            {
                RefreshSelectSidePop(uid);
            }
        }

        /// <summary>
        /// Each += here has a matching -= in UnHookSelectSideEvents, which the faction list's exit
        /// logic calls.
        /// </summary>
        private void HookSelectSideEvents()
        {
            EventManager.OnEntityAdded += RefreshSelectSidePop;
            EventManager.OnEntityRemoved += RefreshSelectSidePop;
            EventManager.OnFactionSwitch += FactionRefreshSelectSidePop;
        }

        private void UnHookSelectSideEvents()
        {
            EventManager.OnEntityAdded -= RefreshSelectSidePop;
            EventManager.OnEntityRemoved -= RefreshSelectSidePop;
            EventManager.OnFactionSwitch -= FactionRefreshSelectSidePop;
        }

        /// <summary>
        /// Opens the vote sub-menu and wires each vote type to its own pop-up. Every confirmed vote
        /// sets ChainBack so the chain closes back through VoteBranch and the pause menu.
        /// </summary>
        private void CallVoteSelectLogic()
        {
            List<UIControl> controls = new List<UIControl>();
            // One pair shared by every closure below. Each handler reassigns both just before its
            // CreatePopUp, so a value left by another handler is never used.
            Vector2 pos, scale;
            UILabel restart = new UILabel(BlendType.Additive, UIThemes.Standard, "Restart Mission", false, this);
            UILabel changeDiff = new UILabel(BlendType.Additive, UIThemes.Standard, "Change Difficulty", false, this);
            UILabel changeMission = new UILabel(BlendType.Additive, UIThemes.Standard, "Change Mission", false, this);
            KickPlayer = new UILabel(BlendType.Additive, UIThemes.Standard, "Kick Player", false, this);
            ChangePrivacy = new UILabel(BlendType.Additive, UIThemes.Standard, GetChangePrivacyString(NetManager.Room.IsPublic), false, this);
            controls.Add(restart);

            // Missions with IgnoreDifficulty offer no difficulty vote, leaving four rows instead
            // of five.
            if (!MissionManager.CurrentMission.IgnoreDifficulty)
            {
                controls.Add(changeDiff);
            }
            controls.Add(changeMission);
            controls.Add(KickPlayer);
            controls.Add(ChangePrivacy);

            // One row per option, so the grid and the pop-up height both follow controls.Count.
            UIGrid CallVoteGrid = new UIGrid(BlendType.Alpha, UIThemes.Standard, controls.Count, 1, null);
            CallVoteGrid.SetUIControls(controls.ToArray());
            CallVoteGrid.SetBackgroundAlpha(0);

            float tTime = 0.25f;
            float borderAdjust = UIThemes.Standard.BorderWidth;
            // Taken from MainGrid so every vote pop-up row matches the main menu's row height.
            float rowHeight = MainGrid.RowHeight;
            pos = new Vector2(MainGrid.DisplayRectangle.Right, CallVote.DisplayRectangle.Top + borderAdjust);
            scale = new Vector2(MainGrid.DisplayRectangle.Size.X * 0.5f, rowHeight * controls.Count);
            // Opens right of MainGrid at the Call Vote row, growing from zero width to half the
            // grid's width over tTime.
            VoteBranch = GameScreenManager.CreatePopUp(this, CallVoteGrid, 0f, false, CallVote, pos, new Vector2(0, scale.Y), pos, scale);
            VoteBranch.SetTransitionTimes(tTime);
            HookVoteBranchEvents();
            // Always unhooks the room handlers. Only when a nested confirm set ChainBack does it
            // also close the pause menu.
            VoteBranch.OnExitLogic += () =>
            {
                UnhookVoteBranchEvents();
                if (VoteBranch.ChainBack)
                {
                    MoveScreenToBottom();
                }
                VoteBranch = null;
            };

            #region Vote Pops

            restart.OnSelectLogic += delegate()
            {
                // Offset by two border widths and two rows tall for Confirm and Cancel.
                pos = new Vector2(VoteBranch.MainControl.DisplayRectangle.Right, restart.DisplayRectangle.Top + borderAdjust * 2f);
                scale = new Vector2(VoteBranch.MainControl.DisplayRectangle.Size.X, rowHeight * 2);
                string[] options = new string[] { "Confirm", "Cancel" };
                UIPopUpScreen confirm = GameScreenManager.CreatePopUp(this, null, 1f, false, restart, pos, new Vector2(0, scale.Y), pos, scale, options);
                confirm.SetTransitionTimes(tTime);
                confirm.Buttons["Confirm"].OnSelectLogic += delegate()
                {
                    NetManager.Call_Restart();
                    confirm.ChainBack = true;
                    confirm.Back(true);
                };
            };

            changeDiff.OnSelectLogic += delegate()
            {
                List<UIControl> verticalList = new List<UIControl>();
                pos = new Vector2(VoteBranch.MainControl.DisplayRectangle.Right, changeDiff.DisplayRectangle.Top + borderAdjust);
                scale = new Vector2(VoteBranch.MainControl.DisplayRectangle.Size.X, rowHeight * 3);
                for (int i = 0; i < OptionsManager.DifficultySettings.Length; ++i)
                {
                    UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                    string s = OptionsManager.DifficultySettings[i];
                    // The vote sends the difficulty's position in DifficultySettings, cast to
                    // byte.
                    byte index = (byte)i;
                    // border.OwningScreen is read at selection time, when it is the list pop-up.
                    // ChainBack makes Back close the chain back through the vote branch.
                    border.OnSelectLogic += delegate()
                    {
                        NetManager.Call_Difficulty(index);
                        ((UIPopUpScreen)border.OwningScreen).ChainBack = true;
                        border.OwningScreen.Back(true);
                    };
                    border.AddUIControl(0, 0, new UILabel(s, null));
                    verticalList.Add(border);

                    // The difficulty already in use is listed but disabled.
                    if (s == OptionsManager.CurrentDifficulty)
                    {
                        border.Disable();
                    }
                }

                UIControl list = new UIList(UIThemes.Standard, 3, 0.03f, verticalList);
                GameScreenManager.CreatePopUp(this, list, 0f, false, changeDiff, pos, new Vector2(0, scale.Y), pos, scale).SetTransitionTimes(tTime);
            };

            changeMission.OnSelectLogic += delegate()
            {
                pos = new Vector2(VoteBranch.MainControl.DisplayRectangle.Right, changeMission.DisplayRectangle.Top + borderAdjust);
                scale = new Vector2(VoteBranch.MainControl.DisplayRectangle.Size.X, rowHeight * 3);
                // Keeps visible multiplayer missions other than the current one that can hold
                // everyone in the room. With five players present, a mission with MaxPlayers 4 is
                // left out.
                List<Mission> missions = MissionManager.GetFilteredList(m => m.IsMultiplayer 
                    && m.NetData.MaxPlayers >= NetManager.Room.PlayerCount
                    && m.ID != MissionManager.CurrentMission.ID
                    && m.NetData.IsVisible);
                List<UIControl> missionNames = new List<UIControl>(missions.Count);
                for (int i = 0; i < missions.Count; ++i)
                {
                    UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                    UIControl button = border;
                    Mission m = missions[i];
                    // Copied per iteration so each button calls the vote for its own mission.
                    ushort id = m.ID;
                    button.OnSelectLogic += delegate()
                    {
                        NetManager.Call_Mission(id);
                        ((UIPopUpScreen)border.OwningScreen).ChainBack = true;
                        border.OwningScreen.Back(true);
                    };
                    border.AddUIControl(0, 0, new UILabel(missions[i].Name, null));
                    missionNames.Add(border);
                }
                GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 3, 0.03f, missionNames), 0f, false, changeMission, pos, new Vector2(0, scale.Y), pos, scale).SetTransitionTimes(tTime);
            };

            KickPlayer.OnSelectLogic += delegate()
            {
                pos = new Vector2(VoteBranch.MainControl.DisplayRectangle.Right, KickPlayer.DisplayRectangle.Top + borderAdjust);
                scale = new Vector2(VoteBranch.MainControl.DisplayRectangle.Size.X, rowHeight * 3);

                // KickPop is assigned before HookKickEvents so KickPeerChange sees it; the exit
                // logic unhooks and clears it again.
                KickPop = GameScreenManager.CreatePopUp(this, CreateKickBody(), 0f, false, KickPlayer, pos, new Vector2(0, scale.Y), pos, scale);
                HookKickEvents();
                KickPop.OnExitLogic += delegate()
                    {
                        UnhookKickEvents();
                        KickPop = null;
                    };
            };
            // Sets the initial state of the new KickPlayer label: enabled with VoteBranch as owner
            // when kickable peers exist, otherwise disabled.
            VoteBranchPeerChange(null);

            ChangePrivacy.OnSelectLogic += delegate()
            {
                pos = new Vector2(VoteBranch.MainControl.DisplayRectangle.Right, ChangePrivacy.DisplayRectangle.Top + borderAdjust * 2f);
                scale = new Vector2(VoteBranch.MainControl.DisplayRectangle.Size.X, rowHeight * 2);
                string[] options = new string[] { "Confirm", "Cancel" };
                UIPopUpScreen confirm = GameScreenManager.CreatePopUp(this, null, 1f, false, ChangePrivacy, pos, new Vector2(0, scale.Y), pos, scale, options);
                confirm.SetTransitionTimes(tTime);
                // If the room's privacy changes while this confirm is open, the confirm closes
                // itself. The handler is removed in the confirm's exit logic.
                InDelegate<bool> privacyChanged = delegate(bool b)
                {
                    confirm.Back(true);
                };
                SmartRoom.PrivacyChanged += privacyChanged;
                confirm.Buttons["Confirm"].OnSelectLogic += delegate()
                {
                    // Votes for the opposite of the current privacy.
                    NetManager.Call_Privacy(!NetManager.Room.IsPublic);
                    confirm.ChainBack = true;
                    confirm.Back(true);
                };
                confirm.OnExitLogic += delegate()
                {
                    SmartRoom.PrivacyChanged -= privacyChanged;
                };
            };

            #endregion
        }

        /// <summary>
        /// Replaces the vote sub-menu while a vote is active, showing a fixed message instead.
        /// </summary>
        private void CallVoteBusySelectLogic()
        {
            Vector2 scale = new Vector2(0.75f, 0.25f * ClientManager.AspectRatio);
            UIPopUpScreen busyPopUp = GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, 0.03f, "You can not call a vote when a vote is already active."), 0f, false, CallVote, Vector2.Zero, Vector2.Zero, new Vector2(-scale.X * 0.5f, scale.Y * 0.5f), scale);
        }

        /// <summary>
        /// The peer argument is ignored; only the current count of kickable peers matters.
        /// </summary>
        private void VoteBranchPeerChange(SmartPeer p)
        {
            if (KickPlayer != null)
            {
                if (NetManager.Room.GetNumKickablePeers() > 0)
                {
                    KickPlayer.Reactivate(UIThemes.Standard, VoteBranch);
                } else
                {
                    KickPlayer.Disable();
                }
            }
        }
        private void VoteBranchPrivacyChange(bool isPublic)
        {
            // Keeps the privacy option worded for the room's new state.
            ChangePrivacy.SetText(GetChangePrivacyString(isPublic));
        }

        /// <summary>
        /// Names the opposite state: a public room gives "Make Private" and a private room gives
        /// "Make Public".
        /// </summary>
        private String GetChangePrivacyString(bool isPublic)
        {
            isPublic = !isPublic;
            return "Make " + (isPublic ? "Public" : "Private");
        }

        private void HookVoteBranchEvents()
        {
            SmartRoom.PeerJoined += VoteBranchPeerChange;
            SmartRoom.PeerLeft += VoteBranchPeerChange;
            SmartRoom.PrivacyChanged += VoteBranchPrivacyChange;
        }

        private void UnhookVoteBranchEvents()
        {
            SmartRoom.PeerJoined -= VoteBranchPeerChange;
            SmartRoom.PeerLeft -= VoteBranchPeerChange;
            SmartRoom.PrivacyChanged -= VoteBranchPrivacyChange;
        }

        /// <summary>
        /// One button per peer returned by GetKickablePeers, each labelled with its gamertag and
        /// voting to kick that peer's ID.
        /// </summary>
        private UIControl CreateKickBody()
        {
            List<SmartPeer> peers = NetManager.Room.GetKickablePeers();
            List<UIControl> buttons = new List<UIControl>(peers.Count);
            for (int i = 0; i < peers.Count; ++i)
            {
                UIGrid border = new UIGrid(BlendType.Additive, UIThemes.Standard, 1, 1, this);
                border.SetBackgroundAlpha(0);
                border.AddUIControl(0, 0, new UILabel(BlendType.Additive, UIThemes.Standard, peers[i].Gamertag, false));
                int id = peers[i].Id;
                border.OnSelectLogic += delegate()
                {
                    NetManager.Call_Kick(id);
                    ((UIPopUpScreen)border.OwningScreen).ChainBack = true;
                    border.OwningScreen.Back(true);
                };
                buttons.Add(border);
            }

            UIControl body = new UIList(UIThemes.Standard, 3, 0.03f, buttons);
            return body;
        }

        /// <summary>
        /// Rebuilt wholesale whenever the list is open, so it always reflects GetKickablePeers at
        /// the moment of the room event.
        /// </summary>
        private void KickPeerChange(SmartPeer p)
        {
            if (KickPop != null)
            {
                KickPop.SetBody(CreateKickBody());
            }
        }

        /// <summary>
        /// Host migration also triggers a rebuild, alongside peers joining and leaving.
        /// </summary>
        private void HookKickEvents()
        {
            SmartRoom.PeerJoined += KickPeerChange;
            SmartRoom.PeerLeft += KickPeerChange;
            SmartRoom.HostMigrated += KickPeerChange;
        }

        private void UnhookKickEvents()
        {
            SmartRoom.PeerJoined -= KickPeerChange;
            SmartRoom.PeerLeft -= KickPeerChange;
            SmartRoom.HostMigrated -= KickPeerChange;
        }

        /// <summary>
        /// Puts CallVote into its busy state and reroutes its selection to the message pop-up.
        /// </summary>
        private void VoteCalled(Vote vote)
        {
            CallVote.Disable();
            CallVote.OnSelectLogic = CallVoteBusySelectLogic;
        }

        /// <summary>
        /// Restores CallVote under this screen with its normal sub-menu.
        /// </summary>
        private void VoteFinished(Vote vote)
        {
            CallVote.Reactivate(UIThemes.Standard, this);
            CallVote.OnSelectLogic = CallVoteSelectLogic;
        }

        private void PrivacyChanged(bool isPublic)
        {
            ServerInfo.SetText(GetServerInfoText(isPublic));
        }

        /// <summary>
        /// The argument is ignored; GetServerInfoText reads the host from NetManager.Room.
        /// </summary>
        private void HostMigrated(SmartPeer newHost)
        {
            ServerInfo.SetText(GetServerInfoText(NetManager.Room.IsPublic));
        }

        private string GetServerInfoText(bool isPublic)
        {
            // Yields text such as "[region] Public Server Name: name [Host: gamertag]".
            return "[" + NetManager.GetCurrentRegion() + "] " + (isPublic ? "Public" : "Private") + " Server Name: " + NetManager.Room.Name + " [Host: " + NetManager.Room.Host.Gamertag + "]"; 
        }

        /// <summary>
        /// Removes only the screen-level subscriptions; handlers belonging to nested pop-ups are
        /// removed by those pop-ups' exit logic.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            OptionsManager.StringChanges["Game"]["Difficulty"] -= OnDifficultyChange;
            NetManager.VoteCalled -= VoteCalled;
            NetManager.VoteFinished -= VoteFinished;
            if (ServerInfo != null)
            {
                SmartRoom.PrivacyChanged -= PrivacyChanged;
                SmartRoom.HostMigrated -= HostMigrated;
            }
        }

        public override void Update()
        {
            // Animates only while the menu is shown, fully transitioned in, and the game time
            // multiplier is below 2e-05.
            if (IsVisible && TransitionPosition == 1 && ClientManager.GameTimeMultiplier < 2e-05f)
            {
                // start = 100 + (950 − 100) × 0.25 = 312.5, and range = 1800 − 312.5 = 1487.5.
                float start = MathHelper.Lerp(100, 950, 0.25f);
                float end = 1800;
                float range = end - start;
                float speed = 0.075f;
                if (!CameraAnimating)
                {
                    float d = CameraManager.ActiveCamera.Distance;
                    // Inverts the distance formula below, since cos = (2d − start − end) / range.
                    // A camera at 1056.25 gives acos(0) = π/2, so the offset is about 20.94.
                    // Because acos lies in 0..π, the swing always moves toward start first.
                    CameraAnimationOffset = MathUtil.Acos((d + d - end - start) / range) / speed;
                    CameraAnimating = true;
                }
                // distance = start + range × (cos(offset × 0.075) + 1) / 2, which cycles between
                // 312.5 and 1800 once every 2π / 0.075 ≈ 83.8 offset units.
                CameraManager.ActiveCamera.DesiredDistance = MathHelper.Lerp(start, end, (float)(Math.Cos((double)(CameraAnimationOffset * speed)) + 1.0) * 0.5f);
                // Setting Distance as well as DesiredDistance applies the value directly this
                // frame.
                CameraManager.ActiveCamera.Distance = CameraManager.ActiveCamera.DesiredDistance;
                // Advanced by ClientManager.GameTimeSeconds each frame.
                CameraAnimationOffset += ClientManager.GameTimeSeconds;
            }
            else
            {
                // Cleared whenever the conditions fail, so the next swing restarts from the
                // camera's distance at that moment.
                CameraAnimating = false;
            }
            base.Update();
        }

        public override void HandleInput()
        {
            //check Handled events, and make sure no popups are open
            if (LayerTransitionState == ScreenLayerTransitionState.Active && GameScreenManager.PopUps.Count == 0)
            {
                // Runs only when the layer is settled and no pop-up is open, so inputs inside
                // pop-ups never reach this toggle.
                if (!IsVisible)
                {
                    // Opens on the UI controller's Start, or on the "Pause Menu" key when that
                    // controller is keyboard and mouse, and never once the mission is complete.
                    // Closing below listens only for Start or B.
                    if (!EventManager.MissionComplete && (InputManager.UIController.Buttons.Start.State == ButtonWrapperState.JustPressed
                        || (InputManager.UIController.Index == SPlayerIndex.KeyboardAndMouse && SKeyboard.GetKey("Pause Menu").WrapperState == ButtonWrapperState.JustPressed)))
                    {
                        MoveScreenToTop();
                        foreach (UIControl c in MainGrid.GetChildren())
                        {
                            // Attaching the grid's controls to this screen is what lets them take
                            // selection while the menu is shown.
                            c.OwningScreen = this;
                        }
                    }
                }
                else if (InputManager.UIController.Buttons.Start.State == ButtonWrapperState.JustPressed
                    || InputManager.UIController.Buttons.B.State == ButtonWrapperState.JustPressed)
                {
                    // Detaches the grid's controls again as the menu hides.
                    MoveScreenToBottom();
                    foreach (UIControl c in MainGrid.GetChildren())
                    {
                        c.OwningScreen = null;
                    }
                }
            }
        }

        public override void UpdateTransition()
        {
            // Fades the canvas with the transition and grows MainGrid about the vertical centre.
            // At position 0.5 the grid is 0.2 high with its top at 0.4; fully in, it is 0.4 high
            // with its top at 0.3.
            MainControl.SetAlphaMultiplier(TransitionPosition);
            MainGrid.UpdateDisplayRectRelativeToParent(0.5f - ScaleX * 0.5f, 0.5f - ScaleY * TransitionPosition * 0.5f, ScaleX, ScaleY * TransitionPosition);
            UpdateSelectSidesAndDevOptions();
        }

        public override void UpdateLayerTransition()
        {
            // Same layout as UpdateTransition, driven by the layer change position instead.
            MainControl.SetAlphaMultiplier(LayerChangePosition);
            MainGrid.UpdateDisplayRectRelativeToParent(0.5f - ScaleX * 0.5f, 0.5f - ScaleY * LayerChangePosition * 0.5f, ScaleX, ScaleY * LayerChangePosition);
            UpdateSelectSidesAndDevOptions();
        }

        private void UpdateSelectSidesAndDevOptions()
        {
            // Called from both transition updates, so the faction and extra-options rows follow
            // MainGrid's animated rectangle.
            if (SelectSides != null)
            {
                if (ClientManager.LocalShip != null && ClientManager.LocalShip.Faction.Type == FactionType.Spectator)
                {
                    // Placed one row above the top of MainGrid and lowered by a border width so the
                    // edges overlap. It is shown only while the local ship is a spectator;
                    // otherwise it is faded out and collapsed to a zero rectangle.
                    SelectSides.UpdateDisplayRect(new RectangleF(MainGrid.DisplayRectangle.Left, MainGrid.DisplayRectangle.Top + MainGrid.DisplayRectangle.Size.Y / MainGrid.NumRows - UIThemes.Standard.BorderWidth, 
                        MainGrid.DisplayRectangle.Size.X, MainGrid.DisplayRectangle.Size.Y / MainGrid.NumRows));
                }
                else
                {
                    SelectSides.SetAlphaMultiplier(0);
                    SelectSides.UpdateDisplayRect(RectangleF.Zero);
                }
            }
            
            if (ExtraOptions != null)
            {
                // Sits directly under MainGrid, as wide as the grid and one grid row tall.
                ExtraOptions.UpdateDisplayRect(new RectangleF(MainGrid.DisplayRectangle.Left, MainGrid.DisplayRectangle.Bottom, MainGrid.DisplayRectangle.Size.X, MainGrid.DisplayRectangle.Size.Y / MainGrid.NumRows));
            }
        }

        public override void OnMoveToForeground()
        {
            // Adds a PD_Lerp multiplier to the music volume, running between 1 and a lower factor
            // over the background and foreground durations. Its condition lambda reads whether
            // this screen is currently in the foreground.
            AudioManager.MusicVolume.AddMultiplier(
                new PD_Lerp(1f, 0.11108889f, ToBackgroundDuration, 0, ToForegroundDuration, null,
                    () => Visibility == ScreenVisibilityState.Foreground, false));
            base.OnMoveToForeground();
        }

        public override void OnBecomeForeground()
        {
            base.OnBecomeForeground();
            //check built in case where player puases, mouses over a control, and then unpauses. If the mouse is not released before
            //closing the pause menu, all of the controls returns will be closed until the mouse is released again. This is a hack to fix that issue.
            if (SelectSides != null && SelectSides.OwningScreen != null)
            {
                // SelectSides is preferred only while it is still attached; after a faction is
                // confirmed its OwningScreen is null and the cursor goes to Resume.
                UIManager.Cursor.Position = SelectSides.DisplayRectangle.Center;
                return;
            }
            UIManager.Cursor.Position = Resume.DisplayRectangle.Center;
        }

        public override void OnBecomeBackground()
        {
            // Clears the canvas's hover state before the base background handling runs.
            MainControl.OnCursorOut(false);
            base.OnBecomeBackground();
        }

        private void OnDifficultyChange(String d)
        {
            String currDifficulty = "Current Difficulty: " + d;
            // Missions with IgnoreDifficulty replace the current-difficulty text with a fixed
            // notice.
            if (MissionManager.CurrentMission.IgnoreDifficulty)
            {
                currDifficulty = "Difficulty Settings are Disabled for this Mission.";
            }
            Difficulty.SetText(currDifficulty);
        }

        /// <summary>
        /// Offers jumps to the next story mission with an incomplete difficulty or bonus, each
        /// behind an embedded confirm that shows the target mission's name.
        /// </summary>
        private void StorySelectLogic()
        {
            List<String> options = new List<string>();
            string completeBonusText = "Skip to Mission with Incomplete Bonus";

            string completeDifficultyText = "Skip to Mission not Completed on [" + OptionsManager.CurrentDifficulty + "]";

            // Both targets are recomputed on each selection rather than reusing the result from
            // Load.
            Mission bonus = MissionManager.GetNextIncompleteBonus(null);
            Mission difficulty = MissionManager.GetNextIncompleteDifficulty(null);

            if (difficulty != null)
            {
                options.Add(completeDifficultyText);
            }
            if (bonus != null)
            {
                options.Add(completeBonusText);
            }

            Vector2 pos = ExtraOptions.DisplayRectangle.TopRight;
            Vector2 scale = new Vector2(ExtraOptions.DisplayRectangle.Size.X, ExtraOptions.DisplayRectangle.Size.Y * options.Count);
            // Opens at the row's top-right corner, one row height per offered option.
            UIPopUpScreen extraPop = GameScreenManager.CreatePopUp(this, null, 1f, false, ExtraOptions, pos, new Vector2(0, scale.Y), pos, scale, options.ToArray());

            scale.Y = scale.Y / options.Count;
            if (extraPop.Buttons.ContainsKey(completeDifficultyText))
            {
                // The confirm continues to the stored mission; the name lambda supplies the text
                // the confirm shows.
                GameScreenManager.CreateEmbededConfirm(this, extraPop.Buttons[completeDifficultyText], delegate()
                {
                    MissionManager.ContinueToMission(difficulty, true);
                }, () => difficulty.Name, true);
            }
            if (extraPop.Buttons.ContainsKey(completeBonusText))
            {
                GameScreenManager.CreateEmbededConfirm(this, extraPop.Buttons[completeBonusText], delegate()
                {
                    MissionManager.ContinueToMission(bonus, true);
                }, () => bonus.Name, true);
            }
        }

        /// <summary>
        /// Offers self-destruct, plus Reconnect and Back to Hangar in networked missions. Each
        /// option asks for confirmation in a pop-up that grows over its own button.
        /// </summary>
        private void SelfDestructSelectLogic()
        {
            List<String> options = new List<string>();
            options.Add("Self Destruct");
            if (MissionManager.CurrentMission.IsNetworked)
            {
                options.Add("Reconnect");
                options.Add("Back to Hangar");
            }

            Vector2 pos = ExtraOptions.DisplayRectangle.TopRight;
            Vector2 scale = new Vector2(ExtraOptions.DisplayRectangle.Size.X, ExtraOptions.DisplayRectangle.Size.Y * options.Count);
            UIPopUpScreen extraPop = GameScreenManager.CreatePopUp(this, null, 1f, false, ExtraOptions, pos, new Vector2(0, scale.Y), pos, scale, options.ToArray());

            extraPop.Buttons["Self Destruct"].OnSelectLogic = delegate()
            {
                // The shared pos and scale are reset to the button's own rectangle, so the confirm
                // opens exactly over it.
                pos = extraPop.Buttons["Self Destruct"].DisplayRectangle.TopLeft;
                scale = extraPop.Buttons["Self Destruct"].DisplayRectangle.Size;
                UIPopUpScreen confirm = GameScreenManager.CreatePopUp(this, null, 1f, true, extraPop.Buttons["Self Destruct"], pos, new Vector2(0, scale.Y), pos, scale, new string[] { "Confirm", "Cancel" });
                confirm.Buttons["Confirm"].OnSelectLogic = delegate()
                {
                    // Kills the local ship and closes the chain through ChainBack.
                    ClientManager.LocalShip.Kill(false);
                    confirm.ChainBack = true;
                    confirm.Back(true);
                    // As the extra-options pop-up exits, its PopUpCreator is re-pointed to Resume.
                    extraPop.OnExitLogic += delegate()
                    {
                        extraPop.PopUpCreator = Resume;
                    };
                };
            };

            if (options.Contains("Reconnect"))
            {
                extraPop.Buttons["Reconnect"].OnSelectLogic = delegate()
                {
                    pos = extraPop.Buttons["Reconnect"].DisplayRectangle.TopLeft;
                    scale = extraPop.Buttons["Reconnect"].DisplayRectangle.Size;
                    UIPopUpScreen confirm = GameScreenManager.CreatePopUp(this, null, 1f, true, extraPop.Buttons["Reconnect"], pos, new Vector2(0, scale.Y), pos, scale, new string[] { "Confirm", "Cancel" });
                    confirm.Buttons["Confirm"].OnSelectLogic = delegate()
                    {
                        // Reconnect passes false; Back to Hangar below is the same call with true.
                        GameScreenManager.ActiveGameplayScreen.Reconnect(false);
                    };
                };
            }

            if (options.Contains("Back to Hangar"))
            {
                extraPop.Buttons["Back to Hangar"].OnSelectLogic = delegate()
                {
                    pos = extraPop.Buttons["Back to Hangar"].DisplayRectangle.TopLeft;
                    scale = extraPop.Buttons["Back to Hangar"].DisplayRectangle.Size;
                    UIPopUpScreen confirm = GameScreenManager.CreatePopUp(this, null, 1f, true, extraPop.Buttons["Back to Hangar"], pos, new Vector2(0, scale.Y), pos, scale, new string[] { "Confirm", "Cancel" });
                    confirm.Buttons["Confirm"].OnSelectLogic = delegate()
                    {
                        GameScreenManager.ActiveGameplayScreen.Reconnect(true);
                    };
                };
            }
        }
    }
}
