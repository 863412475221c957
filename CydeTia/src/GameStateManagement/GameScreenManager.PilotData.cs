/*
 * Builds the pilot data pop-up, a two-row dialogue with a menu column of labels above a shared
 * background canvas, and the sub-screens each menu entry opens. CreatePilotDataScreen wires every
 * label's OnSelectLogic to a UIEvent returned by one of the private factories, passing the same
 * backgroundCanvas as the frame. Each factory's event builds its list only when it is selected,
 * then opens a pop-up placed over that canvas's DisplayRectangle. The data comes from the static
 * Pilot, MissionManager, MapManager and OptionsManager state, read at selection time rather than
 * when the menu is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GUI;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Util;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Gameplay.Missions;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CommunityExpressNS;

namespace CydeTia.GameStateManagement
{
    public static partial class GameScreenManager
    {
        public static UIPopUpScreen CreatePilotDataScreen(GameScreen creatingScreen, UIControl popUpCreator)
        {
            // The outer grid splits the dialogue into an 8% row for the menu list and a 92% row
            // for the background canvas, in a single column.
            UIGrid grid = new UIGrid
                (
                      BlendType.Alpha,
                    UIThemes.Dialogue,
                   null,

                     new GridDefinition(PartitionType.Row, 0.08f),
                     new GridDefinition(PartitionType.Row, 0.92f),
                     new GridDefinition(PartitionType.Column, 1)
                );

            // The list grid needs one slot per menu label: four always, plus a fifth for
            // Leaderboards when Steam is enabled, matching the arrays passed to SetUIControls
            // below.
            int uiControls = 4;
            if (ClientManager.SteamEnabled)
            {
                uiControls++;
            }

            UIGrid list = new UIGrid
                  (
                      BlendType.Alpha,
                      UIThemes.Dialogue,
                      1,
                      uiControls,
                      null
                  );

            // Every sub-screen opens over this canvas, so its DisplayRectangle decides where the
            // stat, mission, achievement and leaderboard pop-ups appear.
            UICanvas backgroundCanvas = new UICanvas(null);

            Color color = UIThemes.Dialogue.TextHighlight;
            // An alpha of 25 out of 255 makes the highlight colour a faint tint behind the
            // sub-screens.
            color.A = (byte)25;

            // Two "RRHalf" graphics, each half the canvas width and aligned toward the centre,
            // form the left and right halves of one background shape.
            backgroundCanvas.AddUIControl(0, 0, 0.5f, 1, new UIGraphic(Alignment.Right, BlendType.Alpha, "RRHalf", color, color, null, true));
            backgroundCanvas.AddUIControl(0.5f, 0, 0.5f, 1, new UIGraphic(Alignment.Left, BlendType.Alpha, "RRHalf", color, color, null, false));

            UIPopUpScreen pop = null;

            // The `as` cast yields null when creatingScreen is not a UIGameScreen, and that null
            // is then passed to every label and factory below.
            UIGameScreen ui = creatingScreen as UIGameScreen;

            UILabel statButton = new UILabel
                   (
                    "Stats",
                    ui

                   );
            statButton.OnSelectLogic = GameScreenManager.PilotStatOnSelect
                (ui, statButton, backgroundCanvas);

            UILabel missionButtons = new UILabel
                  (
                    "Missions",
                    ui

                  );
            // Missions lists only missions that are visible and completed; the control factory
            // turns each one into a row coloured by its highest completed difficulty.
            missionButtons.OnSelectLogic = GameScreenManager.MissionListOnSelect
                (ui, missionButtons, backgroundCanvas,
                    new InstanceBool<Mission>(m => m.Visible() && m.Completed),
                    GameScreenManager.CreateMissionCompleteControl);

            UILabel bonusButtons = new UILabel
                  (
                    "Bonuses",
                    ui

                  );
            // Bonuses uses the same list builder with a stricter filter, which also requires the
            // mission's LegacyName to be a key in Pilot.Bonuses.
            bonusButtons.OnSelectLogic = GameScreenManager.MissionListOnSelect
                (ui, bonusButtons, backgroundCanvas,
                    new InstanceBool<Mission>(m => m.Visible() && m.Completed && Pilot.Bonuses.ContainsKey(m.LegacyName)),
                    GameScreenManager.CreateBonusCompleteControl);

            UILabel achievementScreen = new UILabel
                  (
                      "Achievements",
                      ui
                  );
            achievementScreen.OnSelectLogic = GameScreenManager.CreateAchievementScreen
                (ui, achievementScreen, backgroundCanvas);

            UILabel leaderboardScreen = new UILabel
                  (
                      "Leaderboards",
                      ui
                  );

            if (!ClientManager.SteamEnabled)
            {
                list.SetUIControls(new UIControl[]
                  {           
                      statButton,
                      missionButtons,
                      bonusButtons,
                      achievementScreen                      
                  });
            }
            else
            {
                leaderboardScreen.OnSelectLogic = GameScreenManager.CreateLeaderboardsScreen
                    (ui, leaderboardScreen, backgroundCanvas);

                list.SetUIControls(new UIControl[]
                  {           
                      statButton,
                      missionButtons,
                      bonusButtons,
                      achievementScreen,
                      leaderboardScreen 
                  });
            }
            list.SetForegroundColor(UIThemes.Standard.BorderHighlight);

            leaderboardScreen.OnSelectLogic = CreatePurchasePop(ui, leaderboardScreen);

            grid.SetUIControls(new UIControl[]
                  {
                      list,
                      backgroundCanvas
                  });

            // The menu pop-up takes 75% of the safe area's width and its full height, scaled about
            // the centre.
            pop = CreatePopUp(creatingScreen, grid, 0.075f, false,
                popUpCreator, UIManager.SafeArea.ScaleFromCenter(0.75f, 1.0f))
                    .SetTransitionEdges();

            // Achievements completed since the pilot last saw them turn the Achievements label
            // gold as a cue to open it.
            if (Pilot.GetRecentlyCompletedAchievements().Count > 0)
            {
                achievementScreen.SetForegroundColor(DrawUtil.Gold);
            }

            return pop;
        }
        /// <summary>
        /// Returns the event that shows the pilot's statistics; all values are read when the event
        /// fires, not when the menu is built.
        /// </summary>
        private static UIEvent PilotStatOnSelect(UIGameScreen creatingScreen, UIControl popCreator, UIControl frame)
        {
            return new UIEvent(() =>
            {
                // Playtime is refreshed first so that "Time Played", read at the end, includes the
                // current session.
                Pilot.UpdatePlaytime();

                List<UIControl> labels = new List<UIControl>();

                // Each non-empty entry is both the label text and the key into Pilot.Nums; an
                // empty entry marks a spacer row.
                string[] statKeys = new string[]

                   {                          
                     "Enemies Defeated",
                     "Structures Destroyed",
                     "Objects Destroyed",
                     "Times Defeated", 
                     "", 
                     "Players Defeated", 
                     "Times Defeated by Player",
                     "",
                     "Current Plex",
                     "Plex Collected",
                     ""
                   };

                for (int i = 0; i < statKeys.Length; i++)
                {
                    // Spacers are added as empty labels so the UIList still gives them a row and
                    // the groups of stats are visually separated.
                    if (statKeys[i] == "")
                    {
                        labels.Add(new UILabel(""));
                        continue;
                    }

                    // Each stat row is a grid whose name column is three times as wide as its
                    // value column.
                    UIGrid label = new UIGrid
                   (
                        BlendType.Alpha,
                        UIThemes.Standard,
                        ActivePopUp,

                        new GridDefinition(PartitionType.Row, 1.0f),
                        new GridDefinition(PartitionType.Column, 3),
                        new GridDefinition(PartitionType.Column, 1)
                   );

                    label.SetUIControls(new UIControl[]
                          {
                           new UILabel(statKeys[i]),
                           new UILabel(MathUtil.AddCommasToNumber
                               (MathUtil.RoundToNearestMultipleOf(Pilot.Nums[statKeys[i]], 1)))
                          });

                    labels.Add(label);
                }

                UIGrid timeLabel = new UIGrid
                   (
                        BlendType.Alpha,
                        UIThemes.Standard,
                        ActivePopUp,

                        new GridDefinition(PartitionType.Row, 1.0f),
                        new GridDefinition(PartitionType.Column, 3),
                        new GridDefinition(PartitionType.Column, 1)
                   );

                timeLabel.SetUIControls(new UIControl[]
                          {
                          new UILabel("Time Played"),
                          new UILabel
                          (
                              TimeSpan.FromSeconds(Pilot.Nums["Time Played"]).ToString(@"d\:hh\:mm\:ss")
                          )
                          });

                labels.Add(timeLabel);

                // The list shows 12 rows at a time; both position/size pairs start at the frame's
                // top-left, the first with zero height and the second with the frame's full size,
                // so the pop-up covers the background canvas.
                UIPopUpScreen pop = CreatePopUp(creatingScreen,

                        new UIList
                        (
                          UIThemes.Standard,
                          12,
                          0.03f,
                          labels
                        ),

                        0.08f, false, popCreator, frame.DisplayRectangle.TopLeft, new Vector2(frame.DisplayRectangle.Size.X, 0),
                        frame.DisplayRectangle.TopLeft, frame.DisplayRectangle.Size, "Back");

                pop.SetTransitionEdges(default(EdgeType));
            });
        }
        /// <summary>
        /// Returns an event that lists missions grouped under their map node names, keeping only
        /// those that validMissions accepts and turning each into a control with createControl.
        /// </summary>
        private static UIEvent MissionListOnSelect(UIGameScreen creatingScreen, UIControl popCreator, UIControl frame,
            InstanceBool<Mission> validMissions, ConvertDelegate<Mission, UIControl> createControl)
        {
            return new UIEvent(() =>
            {

                List<UIControl> m = new List<UIControl>();

                List<Mission> missions = new List<Mission>();

                // Groups follow the key order of MapManager.MissionNodes; the Hidden node and any
                // node whose IsUnlocked returns false contribute nothing.
                foreach (string s in MapManager.MissionNodes.Keys)
                {
                    if (s == MapManager.Hidden)
                    {
                        continue;
                    }

                    if (!MapManager.MissionNodes[s].IsUnlocked())
                    {
                        continue;
                    }

                    // Every node scans the whole MissionManager.Missions list and matches on
                    // MissionNodeName, so the work grows with nodes times missions.
                    for (int u = 0; u < MissionManager.Missions.Count; u++)
                    {
                        if (MissionManager.Missions[u].MissionNodeName == s)
                        {
                            if (validMissions(MissionManager.Missions[u]))
                            {
                                missions.Add(MissionManager.Missions[u]);
                            }
                        }
                    }

                    // A node with no accepted missions is skipped entirely, so no header is shown
                    // without entries under it; the shared list is already empty in that case.
                    if (missions.Count == 0)
                    {
                        continue;
                    }

                    // The node name is added as a large-font header immediately before that node's
                    // mission controls.
                    m.Add(new UILabel(BlendType.Alpha, UIThemes.DialogueLargeFont, s, false, null));

                    for (int q = 0; q < missions.Count; q++)
                    {
                        m.Add(createControl(missions[q]));
                    }

                    // The missions list is reused for every node and must be cleared here, or one
                    // node's missions would be repeated under the next header.
                    missions.Clear();
                }

                UIPopUpScreen p = CreatePopUp(creatingScreen,

                             new UIList
                             (
                               UIThemes.Standard,
                               12,
                               0.03f,
                               m
                             ),

                             0.08f, false, popCreator, frame.DisplayRectangle.TopLeft, new Vector2(frame.DisplayRectangle.Size.X, 0),
                             frame.DisplayRectangle.TopLeft, frame.DisplayRectangle.Size, "Back");

                p.SetTransitionEdges(default(EdgeType));
            });
        }
        /// <summary>
        /// Returns an event that lists every achievement, with completed ones first, under a header
        /// giving the total count.
        /// </summary>
        private static UIEvent CreateAchievementScreen(UIGameScreen creatingScreen, UIControl popCreator, UIControl frame)
        {
            return new UIEvent(() =>
            {

                // Pending completions are applied before the copy is taken, so IsCompleted
                // reflects them in both the sort and the labels.
                Pilot.DoPendingAchievementCompletions();

                List<UIControl> controls = new List<UIControl>();

                // Sorting a copy leaves the order of Pilot.Achievements unchanged.
                List<Achievement> allAchievements = new List<Achievement>(Pilot.Achievements);

                // Completed achievements come first, then the rest; each group is ordered by
                // Name so the order is stable between openings.
                allAchievements.Sort((a, b) =>
                    {
                        bool aCompleted = a.IsCompleted;
                        bool bCompleted = b.IsCompleted;

                        int result = 0;

                        // For example, completed "B" against uncompleted "A" returns -1, so "B"
                        // comes first even though "A" is earlier by name.
                        if (aCompleted && !bCompleted) result = -1;
                        if (!aCompleted && bCompleted) result = 1;

                        if (result == 0)
                        {
                            result = a.Name.CompareTo(b.Name);
                        }

                        return result;
                    }
                        );

                // The count covers all achievements, completed or not.
                controls.Add(new UILabel("<Maximum Achievements = " + allAchievements.Count + ">"));

                foreach (Achievement a in allAchievements)
                {
                    // Completed entries show name and description marked "Completed"; the others
                    // show only the description.
                    if (a.IsCompleted)
                    {
                        controls.Add(new UILabel("[Completed] " + a.Name + ": " + a.Description));
                    }
                    else
                    {
                        controls.Add(new UILabel(a.Description));
                    }
                }

                UIPopUpScreen p = CreatePopUp(creatingScreen,

                             new UIList
                             (
                               UIThemes.Standard,
                               12,
                               0.03f,
                               controls
                             ),

                             0.08f, false, popCreator, frame.DisplayRectangle.TopLeft, new Vector2(frame.DisplayRectangle.Size.X, 0),
                             frame.DisplayRectangle.TopLeft, frame.DisplayRectangle.Size, "Back");

                p.SetTransitionEdges();
            });
        }
        /// <summary>
        /// Returns an event that opens the leaderboard index: two global boards, then mission
        /// boards split into single player and multiplayer sections.
        /// </summary>
        private static UIEvent CreateLeaderboardsScreen(UIGameScreen screen, UIControl creator, UIControl frame)
        {
            return new UIEvent(() =>
            {
                // The Plex leaderboard is updated before any board can be opened from this list.
                Pilot.UpdatePlexLeaderboard();

                List<Mission> singlePlayerMissions = new List<Mission>();
                List<Mission> multiplayerMissions = new List<Mission>();

                // Only missions registered in MissionManager.LeaderboardMissions get a board; each
                // key is used directly as an index into MissionManager.Missions.
                foreach (ushort uid in MissionManager.LeaderboardMissions.Keys)
                {
                    var mission = MissionManager.Missions[uid];
                    if (mission.IsMultiplayer)
                    {
                        multiplayerMissions.Add(mission);
                    }
                    else
                    {
                        singlePlayerMissions.Add(mission);
                    }
                }

                List<UIControl> leaderboards = new List<UIControl>();
                UILabel achievements = new UILabel("Top Achievers", screen);
                achievements.OnSelectLogic = new UIEvent(() =>
                {
                    // Top Achievers reads the "Achievements" board, requesting entries 0 to 250
                    // and sorting them in descending order.
                    CreateLeaderboardScreen(
                        ActivePopUp,
                        achievements,
                        "Top Achievers",
                        "Achievements",
                        new InstanceMethod<Leaderboard>(l => { l.RequestLeaderboardEntries(0, 250); }),
                        new LeaderboardData(ELeaderboardSortMethod.Descending, ELeaderboardDisplayType.Numeric, null, true));
                });
                leaderboards.Add(achievements);
                UILabel wealthiest = new UILabel("Plex Collected", screen);
                wealthiest.OnSelectLogic = new UIEvent(() =>
                {
                    // Plex Collected follows the same pattern against the "Plex" board.
                    CreateLeaderboardScreen(
                        ActivePopUp,
                        wealthiest,
                        "Plex Collected",
                        "Plex",
                        new InstanceMethod<Leaderboard>(l => { l.RequestLeaderboardEntries(0, 250); }),
                        new LeaderboardData(ELeaderboardSortMethod.Descending, ELeaderboardDisplayType.Numeric, null, true));
                });
                leaderboards.Add(wealthiest);
                // Both section headers are always added, even when their mission list is empty.
                leaderboards.Add(new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "[Single Player]", false));

                foreach (Mission m in singlePlayerMissions)
                {
                    leaderboards.Add(CreateLeaderboardMissionControl(m, screen));
                }

                leaderboards.Add(new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "[Multiplayer]", false));
                foreach (Mission m in multiplayerMissions)
                {
                    leaderboards.Add(CreateLeaderboardMissionControl(m, screen));
                }

                var topLeft = frame.DisplayRectangle.TopLeft;
                var size = frame.DisplayRectangle.Size;

                // This list shows 15 rows at a time, three more than the other sub-screens, and
                // uses the same frame placement.
                var pop = CreatePopUp(screen,

                             new UIList
                             (
                               UIThemes.Standard,
                               15,
                               0.03f,
                               leaderboards
                             ),

                             0.08f, false, creator, topLeft, new Vector2(size.X, 0),
                             topLeft, size, "Back");

                pop.SetTransitionEdges(default(EdgeType));
            });
        }
        /// <summary>
        /// Returns a label for one mission whose selection opens a difficulty picker; each
        /// difficulty in turn offers Global, Friends and Top views of that mission's board.
        /// </summary>
        private static UIControl CreateLeaderboardMissionControl(Mission m, UIGameScreen screen)
        {
            UILabel button = new UILabel(m.Name, screen);
            button.OnSelectLogic = new UIEvent(() =>
                {

                    // The picker grid stacks the mission name, a "[Select Difficulty]" caption and
                    // the difficulty list, giving the list a row weight equal to the number of
                    // difficulty settings.
                    UIGrid stuff = new UIGrid
                       (
                            BlendType.Alpha,
                            UIThemes.Dialogue,

                            null,

                            new GridDefinition(PartitionType.Column, 1),
                            new GridDefinition(PartitionType.Row, 1),
                            new GridDefinition(PartitionType.Row, 1),
                            new GridDefinition(PartitionType.Row, OptionsManager.DifficultySettings.Length)
                       );

                    List<UIControl> diffButtons = new List<UIControl>();

                    for (int h = 0; h < OptionsManager.DifficultySettings.Length; h++)
                    {
                        UIGrid child = new UIGrid
                          (
                               BlendType.Alpha,
                               UIThemes.StandardThinBorder,

                               1,
                               1,
                              screen
                          );

                        child.SetUIControls(new UIControl[]
                          {
                              new UILabel(OptionsManager.DifficultySettings[h])

                          });

                        // The for-loop variable h is shared by every iteration, so each closure
                        // captures its own copy here; without it every button would read the final
                        // value of h and index past the end of DifficultySettings.
                        int difficulty = h;

                        child.OnSelectLogic = new UIEvent(() =>
                            {
                                // The view chooser opens beside the chosen difficulty button, at
                                // half its width and three times its height, one row per view.
                                Vector2 topLeft = child.DisplayRectangle.TopRight;
                                Vector2 size = new Vector2(child.DisplayRectangle.Size.X * 0.5f, child.DisplayRectangle.Size.Y * 3);

                                // The same string is used both as the button caption and as the
                                // key into pop.Buttons, so the two cannot drift apart.
                                string top = "Top " + StorageManager.MaxLeaderboardEntries;

                                string lHeader = m.Name + " on " + OptionsManager.DifficultySettings[difficulty];
                                // The board name joins the mission's LegacyName and the difficulty
                                // name with an underscore, giving one board per mission and
                                // difficulty.
                                string leaderboardName = m.LegacyName + "_" + OptionsManager.DifficultySettings[difficulty];

                                var leaderboardData = MissionManager.LeaderboardMissions[m.ID];

                                // A null body with the three trailing strings creates a pop-up
                                // holding only those buttons, which are then looked up by caption.
                                UIPopUpScreen pop = CreatePopUp(screen, null, 1.0f, false,
                                    child, topLeft, new Vector2(0, size.Y), topLeft, size, "Global", "Friends", top);

                                pop.Buttons["Global"].OnSelectLogic = new UIEvent (() => 
                                    {
                                       CreateLeaderboardScreen(pop, pop.Buttons["Global"],
                                            lHeader + " (Global)", leaderboardName,
                                            new InstanceMethod<Leaderboard>(l => 
                                            {
                                                // Global asks for entries around the current user,
                                                // split evenly above and below; with
                                                // MaxLeaderboardEntries at 100 that is 50 either
                                                // side. A second request for the first
                                                // MaxLeaderboardEntries entries is also passed in.
                                                l.RequestLeaderboardEntriesAroundCurrentUser(StorageManager.MaxLeaderboardEntries / 2, StorageManager.MaxLeaderboardEntries / 2); 
                                            }), leaderboardData, new InstanceMethod<Leaderboard>(l =>  {l.RequestLeaderboardEntries(0, StorageManager.MaxLeaderboardEntries); }));
                                    });

                                pop.Buttons["Friends"].OnSelectLogic = new UIEvent(() => 
                                    {
                                        CreateLeaderboardScreen(pop, pop.Buttons["Friends"],
                                             lHeader + " (Friends)", leaderboardName,
                                             new InstanceMethod<Leaderboard>(l => { l.RequestFriendLeaderboardEntries(0); }), leaderboardData);
                                    });

                                pop.Buttons[top].OnSelectLogic = new UIEvent(() => 
                                    {
                                        // The Top view requests the first MaxLeaderboardEntries
                                        // entries with no user-centred request.
                                        CreateLeaderboardScreen(pop, pop.Buttons[top],
                                            lHeader + " (" + top + ")", leaderboardName,
                                            new InstanceMethod<Leaderboard>(l => { l.RequestLeaderboardEntries(0, StorageManager.MaxLeaderboardEntries); }), leaderboardData);
                                    });
                            });

                        diffButtons.Add(child);
                    }

                    stuff.SetUIControls(new UIControl[]
                          {
                              new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, m.Name, false),
                              new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "[Select Difficulty]", false),
                              new UIList(UIThemes.Standard, diffButtons.Count, 0.03f, diffButtons)                              
                          });

                    // The picker is scaled about the centre of the active pop-up's body to 40% of
                    // its width and 80% of its height.
                    CreatePopUp(screen, stuff, 0.1f, false, button,
                        ActivePopUp.Body.DisplayRectangle.ScaleFromCenter(0.4f, 0.8f));
                });

            return button;
        }
        /// <summary>
        /// Builds one completed-mission row whose colour and right-hand text show the highest
        /// difficulty the pilot has beaten it on.
        /// </summary>
        private static UIControl CreateMissionCompleteControl(Mission m)
        {
            // The colour moves from gray toward gold as the highest completion index rises; with
            // four difficulty settings and a highest index of 1, t = (1 + 1) / 4 = 0.5, halfway
            // between.
            Color color = Color.Lerp(Color.Gray, DrawUtil.Gold, (float)(Pilot.GetHighestMissionCompletion(m.LegacyName) + 1) / OptionsManager.DifficultySettings.Length);

            // Missions that ignore difficulty are always fully gold, whatever the completion
            // index.
            if (m.IgnoreDifficulty)
            {
                color = DrawUtil.Gold;
            }

            UIGrid control = new UIGrid
                (
                       BlendType.Alpha,
                      UIThemes.Standard,
                     ActivePopUp,

                       new GridDefinition(PartitionType.Row, 1.0f),
                       new GridDefinition(PartitionType.Column, 3),
                       new GridDefinition(PartitionType.Column, 1)
                );
            control.SetForegroundColor(color);

            UILabel label = new UILabel(m.Name);
            label.SetForegroundColor(color);

            // The right-hand column shows "Ignores Difficulty" or the name of the highest
            // completed difficulty, with the completion index cast to int to select it from
            // DifficultySettings.
            control.SetUIControls(new UIControl[]
                          {
                              label,
                              m.IgnoreDifficulty ?
                                  (UIControl)new UILabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, color, color,
                                "Ignores Difficulty", false) : new UILabel(Alignment.Center, BlendType.Additive, UIThemes.Standard.Font, color, color,
                                                  OptionsManager.DifficultySettings[(int)Pilot.GetHighestMissionCompletion(m.LegacyName)], false)

                          });

            // Only missions with recorded difficulty data get inspection logic, which opens a hull
            // list pop-up for that mission.
            if (Pilot.MissionDifficulties.ContainsKey(m.LegacyName))
            {
                control.OnInspectionLogic = CreateDifficultyHullListPop(ActivePopUp,
                   control, Pilot.MissionDifficulties[m.LegacyName], m.Name, m);
            }

            return control;
        }
    }
}
