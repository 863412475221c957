using System.Linq;

using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Missions;

using Xunit;

namespace CydeTia.Tests.Screens
{
    [Collection("Game")]
    public class TutorialTests
    {
        private readonly GameFixture game;

        public TutorialTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Help > Tutorial > Confirm starts the tutorial mission: its first events run, the city's
        /// traffic towers among them.
        /// </summary>
        [Fact]
        public void LaunchTutorialStartsTheTutorialMission()
        {
            Menus.Select(game.Game, "Help");
            Menus.Select(game.Game, "Tutorial");
            Menus.Select(game.Game, "Confirm");
            Menus.RunUntil(game.Game, () => ClientManager.EByID.Values.OfType<CityTower>().Any());
            string played = MissionManager.CurrentMission.Name;
            Menus.QuitToTitle(game.Game);

            Assert.Equal(MissionManager.Tutorial.Name, played);
        }
    }
}
