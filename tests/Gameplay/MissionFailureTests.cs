using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Missions;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    [Collection("Game")]
    public class MissionFailureTests
    {
        private readonly GameFixture game;

        public MissionFailureTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Losing a mission: the player's ship dies in the Turret Field (picked on the Universe
        /// Map once Rise and Shine and Trench Run are complete) and the failure screen comes up.
        /// </summary>
        [Fact]
        public void DyingInTheTurretFieldShowsTheMissionFailureScreen()
        {
            foreach (Mission done in new[] { MissionManager.RiseAndShine, MissionManager.TrenchRun })
            {
                MissionManager.CurrentMission = done;
                MissionManager.DoCampaignMissionCompleteLogic();
            }
            Menus.PlayFromUniverseMap(game.Game, MissionManager.TurretField.Name);
            Menus.RunUntil(game.Game, () => ClientManager.LocalShip != null && ClientManager.LocalShip.Live == 1);
            ClientManager.LocalShip.Kill();
            // The intro's dialogue holds game time until it is skipped, as holding E does.
            Menus.RunUntilPastDialogues(game.Game, () => Menus.IsActive<MissionFailureScreen>());
            string lost = MissionManager.CurrentMission.Name;
            Menus.QuitToTitle(game.Game);

            Assert.Equal(MissionManager.TurretField.Name, lost);
        }

        /// <summary>
        /// Losing Wave Mode (Scenarios): its one ship destroyed once the first wave is in, the match
        /// ends in defeat, the end screen with the enemy as winner, within 15 s of game time at the
        /// game's own 1/60 s (its "end" counted the live ships summed over frames, never none again).
        /// </summary>
        [Fact]
        public void WaveModeEndsInDefeatOnceItsShipIsDestroyed()
        {
            MissionEndScreen end = null;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    GameScreenManager.Screens.OfType<TitleMainScreen>().Single().RemoveAndTransitionTo(MissionManager.WaveMode.CreateNextScreen(true, true));
                    Menus.RunUntilActive<GameplayScreen>(game.Game);
                    Menus.RunUntil(game.Game, () => ETargets.Wave.GetTargets(true).Count > 0);
                    ClientManager.LocalShip.Kill();
                    float until = ClientManager.TotalElapsedGameTimeSeconds + 15;
                    Menus.RunUntil(game.Game, () => (end = GameScreenManager.Screens.OfType<MissionEndScreen>().FirstOrDefault()) != null || ClientManager.TotalElapsedGameTimeSeconds > until);
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.NotNull(end);
            Assert.NotEqual(MissionManager.WaveMode.FriendlyFaction, end.WinningFaction);
        }

        /// <summary>
        /// Losing Deathmatch (Scenarios): an AI pilot reaching the 30 kills while the host has none
        /// ends the match with the enemy as winner, within 15 s of game time at the game's own
        /// 1/60 s (the host's "highest kills" check passed every manned ship, so it always won).
        /// </summary>
        [Fact]
        public void DeathmatchIsLostWhenAnAIPilotReachesThirtyKillsFirst()
        {
            MissionEndScreen end = null;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    GameScreenManager.Screens.OfType<TitleMainScreen>().Single().RemoveAndTransitionTo(MissionManager.Deathmatch.CreateNextScreen(true, true));
                    Menus.RunUntilActive<GameplayScreen>(game.Game);
                    Menus.RunUntil(game.Game, () => ETargets.Manned.GetTargets(true).Count > 1);
                    ETargets.Manned.GetTargets(true).Select(u => ClientManager.EByID[u]).First(e => e != ClientManager.LocalShip).KillCount = 30;
                    float until = ClientManager.TotalElapsedGameTimeSeconds + 15;
                    Menus.RunUntil(game.Game, () => (end = GameScreenManager.Screens.OfType<MissionEndScreen>().FirstOrDefault()) != null || ClientManager.TotalElapsedGameTimeSeconds > until);
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.NotNull(end);
            Assert.NotEqual(MissionManager.Deathmatch.FriendlyFaction, end.WinningFaction);
        }

        /// <summary>
        /// The Turret Field's longbow turret is fitted with Infinite Longbows, a master node item:
        /// its hull has a node that takes it.
        /// </summary>
        [Fact]
        public void TheLongbowTurretsHullTakesItsMasterNodeWeapon()
        {
            Assert.Contains(EntityManager.AI_TurretFieldLongbow.Hull.Clone().EquipNodes, n => n.CanEquip(EquipmentManager.W_M_InfiniteLongbows));
        }

        /// <summary>
        /// The ability templates are built when UIManager first reads AbilityManager: the charging
        /// abilities take their charge emitter then, which a ship charging one draws.
        /// </summary>
        [Fact]
        public void EveryChargingAbilityHasItsChargeEmitter()
        {
            Assert.All(AbilityManager.Abilities.OfType<ChargingAbility>(), a => Assert.NotNull(a.ChargeEmitter));
        }
    }
}
