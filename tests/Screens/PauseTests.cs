using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay;

using Xunit;

namespace CydeTia.Tests.Screens
{
    [Collection("Game")]
    public class PauseTests
    {
        private readonly GameFixture game;

        public PauseTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// In a mission (the tutorial), the pause menu stops game time; Resume gives it back.
        /// </summary>
        [Fact]
        public void ResumeFromThePauseMenuGivesTheMissionItsGameTimeBack()
        {
            Menus.Select(game.Game, "Help");
            Menus.Select(game.Game, "Tutorial");
            Menus.Select(game.Game, "Confirm");
            Menus.RunUntil(game.Game, () => GameScreenManager.Screens.OfType<PauseScreen>().Any());
            RunUntilGameTimeIs(1f);
            // As the pause key does.
            PauseScreen pause = GameScreenManager.ActiveGameplayScreen.PauseScreen;
            pause.MoveScreenToTop();
            RunUntilGameTimeIs(0f);
            pause.Resume.OnSelect();
            RunUntilGameTimeIs(1f);
            Menus.QuitToTitle(game.Game);
        }

        /// <summary>
        /// Runs frames until the game-time multiplier is at that value; the dialogues, which hold
        /// game time too, are skipped as holding E does.
        /// </summary>
        private void RunUntilGameTimeIs(float multiplier)
        {
            Menus.RunUntilPastDialogues(game.Game, () => ClientManager.GameTimeMultiplier == multiplier);
        }
    }
}
