using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;

using Xunit;

namespace CydeTia.Tests.Screens
{
    [Collection("Game")]
    public class UniverseMapTests
    {
        private readonly GameFixture game;

        public UniverseMapTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// With Rise and Shine complete, Single Player > Mission Select > Universe Map opens on the
        /// Litter Glitter Galaxy; its next mission, confirmed, is the one played.
        /// </summary>
        [Fact]
        public void TheUniverseMapStartsTheLitterGlitterGalaxysMissionPicked()
        {
            MissionManager.CurrentMission = MissionManager.RiseAndShine;
            MissionManager.DoCampaignMissionCompleteLogic();
            Mission next = MissionManager.RiseAndShine.GetMissionNode().GetNextMission(MissionManager.RiseAndShine.ID);
            TitleMainScreen title = GameScreenManager.Screens.OfType<TitleMainScreen>().Single();
            title.MapScreen.NodeToOpenOnTransitionComplete = MapManager.MissionNodes[MapManager.IntroName];

            Menus.Select(game.Game, "Single Player");
            Menus.Select(game.Game, "Mission Select");
            Menus.Select(game.Game, "Universe Map");
            Menus.Select(game.Game, next.Name);
            Menus.Select(game.Game, "Confirm");
            Menus.RunUntilActive<GameplayScreen>(game.Game);
            string played = MissionManager.CurrentMission.Name;
            // Pause > Main Menu > Confirm.
            GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo(new TitleMainScreen(null, null));
            Menus.RunUntilActive<TitleMainScreen>(game.Game);

            Assert.Equal(next.Name, played);
            Assert.Equal(MapManager.IntroName, Pilot.Strings[Pilot.S_LastMissionNode]);
        }
    }
}
