/*
 * Builds two front-end popups: a confirmation popup for buying a hull template and a leaderboard
 * popup filled from requested entries. The buy popup is kept in
 * HangerMainUIScreen.PrebuiltBuyScreen while open and cleared when it exits. The leaderboard path
 * hands a display callback to StorageManager.GetLeaderboardEntries, and that callback builds the
 * whole popup from the returned entries. After the popup finishes transitioning in, it scrolls to
 * the local player's row and colours it gold. Popups, screens and the friend-selection fields are
 * static state shared by all parts of GameScreenManager.
 */
using System.Collections.Generic;
using CommunityExpressNS;
using CommunityExpressNS.UserGeneratedContent;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using System;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.Gameplay.Missions;

namespace CydeTia.GameStateManagement
{
    public static partial class GameScreenManager
    {
        public static bool Debug = false;

        /// <summary>
        /// Stack which operates a list of popup screens for front end menus.
        /// </summary>
        public static Stack<UIPopUpScreen> PopUps = new Stack<UIPopUpScreen>();
        public static List<GameScreen> Screens = new List<GameScreen>();
        public static List<GameScreen> TempScreens = new List<GameScreen>();

        private static string LastSelectedFriend = null;
        private static int LastSelectedFriendIndex = 0;

        /// <summary>
        /// Creates a popup to ask the user to buy a hull
        /// </summary>
        public static UIPopUpScreen CreateTemplateBuyScreen(HullTemplateData template, UIGameScreen screen, UIControl creator, RectangleF displayRect, float buttonRatio = 0.09F)
        {
            // The popup gets the Buy and Cancel buttons and is stored in the static
            // PrebuiltBuyScreen field, so other hangar code can reach the open buy popup through
            // that field.
            HangerMainUIScreen.PrebuiltBuyScreen = CreatePopUp(screen, HangerMainUIScreen.CreateTemplateBuyBody(template, screen), buttonRatio, true, creator, displayRect, "Buy", "Cancel")
                .SetTransitionEdges();
            // Buying asks for confirmation over this popup's Buy button, then charges the missing
            // parts, unlocks the template and saves (DisplayPrebuiltHullBuyPopup).
            HangerMainUIScreen.PrebuiltBuyScreen.Buttons["Buy"].OnSelectLogic = () =>
            {
                DisplayPrebuiltHullBuyPopup(template);
            };
            // Clearing the static reference on exit means PrebuiltBuyScreen is non-null only while
            // this popup is alive.
            HangerMainUIScreen.PrebuiltBuyScreen.OnExitLogic = () => { HangerMainUIScreen.PrebuiltBuyScreen = null; };
            return HangerMainUIScreen.PrebuiltBuyScreen;
        }
        static GridDefinition[] FriendJoinGridDef = new GridDefinition[]
        {
            new GridDefinition(PartitionType.Row, 1), 
            new GridDefinition(PartitionType.Column, 2), 
            new GridDefinition(PartitionType.Column, 2), 
            new GridDefinition(PartitionType.Column, 2), 
            new GridDefinition(PartitionType.Column, 2), 
            new GridDefinition(PartitionType.Column, 1), 
            new GridDefinition(PartitionType.Column, 1),
        };
        /// <summary>
        /// Only the request is started here: entries are fetched with the given request logic, sort
        /// and display type, with backupRequest passed along, and the popup is built inside
        /// displayLogic once entries reach it.
        /// </summary>
        public static void CreateLeaderboardScreen(UIPopUpScreen screen, UIControl creator, string title, string leaderboardName, 
            InstanceMethod<Leaderboard> requestLogic, LeaderboardData data, InstanceMethod<Leaderboard> backupRequest = null)
        {
            // Numeric boards format the raw score through AddCommasToNumber, while any other
            // display type treats the score as seconds and formats it through ConvertSeconds.
            var scoreToString = new ConvertDelegate<int, string>(s => data.Display == ELeaderboardDisplayType.Numeric ? MathUtil.AddCommasToNumber(s) : MathUtil.ConvertSeconds(s));
            var displayLogic = new InstanceMethod<List<LeaderboardEntry>>((List<LeaderboardEntry> l) =>
            {
                // If another popup has become active by the time entries arrive, the result is
                // dropped and no leaderboard popup is created.
                if (!screen.IsActivePopUp())
                    return;

                var labels = new List<UIControl>();
                // One row with column weights 1, 3 and 1 for rank, player and score, shared by
                // every entry row and by the header so their columns line up.
                GridDefinition[] gridDef = new GridDefinition[]
                {
                    new GridDefinition(CydeTia.GUI.Controls.PartitionType.Row, 1), 
                    new GridDefinition(CydeTia.GUI.Controls.PartitionType.Column, 1), 
                    new GridDefinition(CydeTia.GUI.Controls.PartitionType.Column, 3), 
                    new GridDefinition(CydeTia.GUI.Controls.PartitionType.Column, 1),
                };

                // Each entry becomes its own bordered grid. An empty entry list still produces the
                // popup, with an empty list.
                for(int i =0; i<l.Count; i++)
                {
                    var c = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, screen, gridDef);
                    c.SetUIControls(
                        new UILabel("#" + l[i].GlobalRank, null),
                        new UILabel(UIManager.RemoveInvalidGlyphs(l[i].PersonaName), null),
                        new UILabel(scoreToString(l[i].Score), null)
                        );
                    labels.Add(c);
                }

                // Stacks title, header and list vertically with row weights 1.5, 1 and 10, so the
                // list takes most of the height.
                GridDefinition[] grid = new GridDefinition[]
                {
                    new GridDefinition(CydeTia.GUI.Controls.PartitionType.Row, 1.5F), 
                    new GridDefinition(CydeTia.GUI.Controls.PartitionType.Row, 1), 
                    new GridDefinition(CydeTia.GUI.Controls.PartitionType.Row, 10), 
                    new GridDefinition(CydeTia.GUI.Controls.PartitionType.Column, 1),
                };

                var header = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, gridDef);
                var list = new UIList(UIThemes.Standard, 10, 0.06F, labels);

                header.SetUIControls(
                    new UILabel("Rank", null),
                    new UILabel("Player", null),
                    new UILabel(data.Display == ELeaderboardDisplayType.Numeric ? "Score" : "Time", null));
                header.SetForegroundColor(UIManager.HightlightColor);
                UIGrid mainGrid = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, null, grid);
                mainGrid.SetUIControls(new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, title, false, null),
                    header,
                    list);

                // The popup is scaled from the centre of the UI safe area and has only a Close
                // button.
                var pop = CreatePopUp(screen, mainGrid, 0.075F, false, creator,
                    UIManager.SafeArea.ScaleFromCenter(0.5F, 0.95f),
                    new string[] { "Close" });
                // Scrolling waits until the transition-in completes, when the list is on screen
                // inside the active popup.
                pop.OnTransitionInCompleteLogic = () =>
                    {
                        //go to the index of the pilots name and highlight it with a color
                        var index = list.ScrollToLabel(CommunityExpress.Instance.User.PersonaName, true);
                        // A negative index means the player's name was not among the returned
                        // entries, so nothing is highlighted.
                        if (index >= 0)
                        {
                            // The automatic cursor focus is cleared only when the player's row is
                            // found, just before that row is coloured gold.
                            pop.AutoCursorFocus = null;
                            list.Controls[index].SetForegroundColor(DrawUtil.Gold);
                        }
                    };
            });
            StorageManager.GetLeaderboardEntries(leaderboardName, requestLogic, displayLogic, data.Sort, data.Display, backupRequest);
        }
    }
}
