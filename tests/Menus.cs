using System;
using System.Collections.Generic;
using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay.Missions;
using CydeTia.GUI;
using CydeTia.GUI.Controls;

using Microsoft.Xna.Framework;

using Xunit;

namespace CydeTia.Tests
{
    /// <summary>
    /// Goes through the menus as a player does: selects the control under a label's centre (the
    /// smallest one with select logic that the cursor may reach) once its screen is active, and
    /// runs frames meanwhile.
    /// </summary>
    public static class Menus
    {
        public static void RunUntil(Game game, Func<bool> done)
        {
            DateTime end = DateTime.Now.AddMinutes(1);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "the game did not get there");
                game.RunOneFrame();
            }
        }

        public static void Select(Game game, string text)
        {
            UIControl control = null;
            RunUntil(game, () =>
            {
                UILabel label = Controls().OfType<UILabel>().LastOrDefault(l => l.IsActive && l.Text == text);
                if (label == null)
                {
                    return false;
                }
                // The control that takes the click there, as UIControl.CheckCursorCollision picks it.
                Vector2 at = new Vector2(label.DisplayRectangle.CenterX, label.DisplayRectangle.CenterY);
                control = Controls().Where(c => c.IsActive && c.OnSelectLogic != null && c.DisplayRectangle.Intersects(at)
                        && GameScreenManager.CanRecieveCursorInput(c) && c.OwningScreen.TransitionState == ScreenTransitionState.Active)
                    .OrderBy(c => c.DisplayRectangle.Size.X * c.DisplayRectangle.Size.Y).FirstOrDefault();
                return control != null;
            });
            control.OnSelect();
            game.RunOneFrame();
        }

        private static IEnumerable<UIControl> Controls()
        {
            return UIManager.AlphaControls.Values.Concat(UIManager.AdditiveControls.Values).SelectMany(l => l).ToList();
        }

        /// <summary>
        /// Backs out of the topmost active screen, as the back key does, until a T is active.
        /// </summary>
        public static void BackTo<T>(Game game) where T : GameScreen
        {
            RunUntil(game, () =>
            {
                if (IsActive<T>())
                {
                    return true;
                }
                UIGameScreen top = GameScreenManager.Screens.LastOrDefault() as UIGameScreen;
                if (top != null && top.TransitionState == ScreenTransitionState.Active)
                {
                    top.Back();
                }
                game.RunOneFrame();
                return false;
            });
        }

        /// <summary>
        /// RunUntil, skipping each dialogue's lines as holding E does: a dialogue holds game time
        /// until it is skipped.
        /// </summary>
        public static void RunUntilPastDialogues(Game game, Func<bool> done)
        {
            RunUntil(game, () =>
            {
                foreach (DialogueScreen dialogue in GameScreenManager.Screens.OfType<DialogueScreen>().ToList())
                {
                    while (dialogue.DisplayNextDialogue()) { }
                }
                return done();
            });
        }

        /// <summary>
        /// Runs the steps with each update a frame of the game's own 1/60 s, however long a frame
        /// takes here, then back to the game's variable step.
        /// </summary>
        public static void AtGameRate(Game game, Action steps)
        {
            bool isFixedTimeStep = game.IsFixedTimeStep;
            game.IsFixedTimeStep = true;
            game.TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            try
            {
                steps();
            }
            finally
            {
                game.IsFixedTimeStep = isFixedTimeStep;
            }
        }

        public static bool IsActive<T>() where T : GameScreen
        {
            return GameScreenManager.Screens.Any(s => s is T && s.TransitionState == ScreenTransitionState.Active);
        }

        public static void RunUntilActive<T>(Game game) where T : GameScreen
        {
            RunUntil(game, IsActive<T>);
        }

        /// <summary>
        /// Single Player > Mission Select > Universe Map, opened on the Litter Glitter Galaxy: the
        /// mission picked there, confirmed, until its gameplay screen is active.
        /// </summary>
        public static void PlayFromUniverseMap(Game game, string mission)
        {
            TitleMainScreen title = GameScreenManager.Screens.OfType<TitleMainScreen>().Single();
            title.MapScreen.NodeToOpenOnTransitionComplete = MapManager.MissionNodes[MapManager.IntroName];
            Select(game, "Single Player");
            Select(game, "Mission Select");
            Select(game, "Universe Map");
            Select(game, mission);
            Select(game, "Confirm");
            RunUntilActive<GameplayScreen>(game);
        }

        /// <summary>
        /// Brings the game back to the title menu from wherever it is: a mission (with its pop-ups,
        /// pause menu and dialogues) or its loading is left as the game's ReturnToTitleScreen does,
        /// then the menu screens and pop-ups are backed out of until the title menu is on top.
        /// </summary>
        public static void ToTitle(Game game)
        {
            GameScreenManager.ReturnToTitleScreen(null);
            RunUntil(game, () =>
            {
                UIGameScreen top = GameScreenManager.Screens.LastOrDefault() as UIGameScreen;
                if (top is TitleMainScreen && top.TransitionState == ScreenTransitionState.Active)
                {
                    return true;
                }
                if (top != null && top.TransitionState == ScreenTransitionState.Active && GameScreenManager.ActiveGameplayScreen == null)
                {
                    top.Back();
                }
                game.RunOneFrame();
                return false;
            });
        }

        /// <summary>
        /// Leaves the mission for the title menu, as Main Menu > Confirm does.
        /// </summary>
        public static void QuitToTitle(Game game)
        {
            GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo(new TitleMainScreen(null, null));
            RunUntilActive<TitleMainScreen>(game);
        }
    }
}
