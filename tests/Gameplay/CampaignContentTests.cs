using System;
using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Missions;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    /// <summary>
    /// Campaign missions that reach the placeholder content through names and sizes the code
    /// passes on: each is launched as the hangar's Launch does and runs its first events.
    /// </summary>
    [Collection("Game")]
    public class CampaignContentTests
    {
        private readonly GameFixture game;

        public CampaignContentTests(GameFixture game)
        {
            this.game = game;
        }

        private void Play(Mission mission, Func<bool> started)
        {
            GameScreenManager.Screens.OfType<TitleMainScreen>().Single().RemoveAndTransitionTo(mission.CreateNextScreen(true, true));
            Menus.RunUntil(game.Game, started);
        }

        /// <summary>
        /// Lasting Impression's large base takes a utility on each node ASpawnLargeBase names in
        /// its UtilityNodeNames (NUtil, EUtil, SUtil, WUtil).
        /// </summary>
        [Fact]
        public void LastingImpressionsLargeBaseTakesItsUtilities()
        {
            Play(MissionManager.LastingImpression, () => ClientManager.EByID.Values.OfType<AI_LargeBase>().Any());
            AI_LargeBase spire = ClientManager.EByID.Values.OfType<AI_LargeBase>().First();
            bool utilities = new[] { "NUtil", "EUtil", "SUtil", "WUtil" }.All(n => spire.GetAttachedEntity(n) != null);
            Menus.QuitToTitle(game.Game);

            Assert.True(utilities);
        }

        /// <summary>
        /// Outpost Nine loads its large base and then two tri bases, which share the large base's
        /// shield generator hull; the large base's shield generators keep their 750 integrity.
        /// </summary>
        [Fact]
        public void OutpostNinesLargeBaseShieldGeneratorsKeepTheirIntegrity()
        {
            Play(MissionManager.OutpostNine, () => ClientManager.EByID.Values.OfType<AI_LargeBase>().Any(b => b.GetAttachedEntity("EShield") != null));
            AI_LargeBase spire = ClientManager.EByID.Values.OfType<AI_LargeBase>().First();
            float integrity = spire.GetAttachedEntity("EShield").GetHull().Integrity;
            Menus.QuitToTitle(game.Game);

            Assert.Equal(750f, integrity);
        }

        /// <summary>
        /// A Quick Break, a Rostrum mission: its grid sets the effect's arrays of
        /// RostrumManager.MaxGridAccelerations forces each frame.
        /// </summary>
        [Fact]
        public void AQuickBreaksRostrumGridRuns()
        {
            Play(MissionManager.AQuickBreak, Menus.IsActive<RostrumGameplayScreen>);
            for (int frame = 0; frame < 30; frame++)
            {
                game.Game.RunOneFrame();
            }
            string played = MissionManager.CurrentMission.Name;
            Menus.QuitToTitle(game.Game);

            Assert.Equal(MissionManager.AQuickBreak.Name, played);
        }

        /// <summary>
        /// When Laps Can Kill builds its race track from segments whose "w" nodes give the track's
        /// path its waypoints, one on each segment.
        /// </summary>
        [Fact]
        public void WhenLapsCanKillsTrackHasItsWaypoints()
        {
            Play(MissionManager.WhenLapsCanKill, () => ClientManager.NamedPaths.ContainsKey("raceTrack"));
            int waypoints = ClientManager.NamedPaths["raceTrack"].Waypoints.Length;
            int segments = ClientManager.EByID.Values.OfType<TrackSegment>().Count();
            Menus.QuitToTitle(game.Game);

            Assert.True(segments > 0);
            Assert.Equal(segments, waypoints);
        }
    }
}
