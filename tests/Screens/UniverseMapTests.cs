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
            Menus.PlayFromUniverseMap(game.Game, next.Name);
            string played = MissionManager.CurrentMission.Name;
            Menus.QuitToTitle(game.Game);

            Assert.Equal(next.Name, played);
            Assert.Equal(MapManager.IntroName, Pilot.Strings[Pilot.S_LastMissionNode]);
        }
    }
}
