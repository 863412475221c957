/*
 * Runs a real mission on the shared game fixture to test the Shroud siphon: it starts SpaceTrash
 * from the title screen, waits past dialogues until the local ship and a wave target exist, then
 * records the ship's hull after a frontal hit and a rear hit on that enemy.
 */
using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Missions;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    [Collection("Game")]
    public class ShroudTests
    {
        private readonly GameFixture game;

        public ShroudTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// A Shroud charge (the Rogue veterans' passive, which Deathmatch's AI pilots carry) siphons
        /// from hits dealt from behind an enemy: the dealer is healed, a hit to its face heals
        /// nothing.
        /// </summary>
        [Fact]
        public void AShroudChargeHealsItsShipForAHitFromBehindAnEnemyOnly()
        {
            GameScreenManager.Screens.OfType<TitleMainScreen>().Single().RemoveAndTransitionTo(MissionManager.SpaceTrash.CreateNextScreen(true, true));
            Menus.RunUntilActive<GameplayScreen>(game.Game);
            Menus.RunUntilPastDialogues(game.Game, () => ClientManager.LocalShip != null && ETargets.Wave.GetTargets().Count > 0);
            Entity ship = ClientManager.LocalShip;
            Entity enemy = ClientManager.EByID[ETargets.Wave.TargetUIDs[0]];
            BuffManager.E_ShroudSiphon.Apply(ship.UID, ship.UID, float.MaxValue, 0, 0);
            // Hull is lowered by 50 first so that a heal can show as a rise.
            ship.Statistics.Hull.Current -= 50;
            float hurt = ship.Statistics.Hull.Current;
            enemy.DealDirectDamage(null, 10, ship.UID, enemy.DisplayState.FaceDirection);
            float fromTheFront = ship.Statistics.Hull.Current;
            // Negating the enemy's facing turns the same 10-damage hit into one from behind, the
            // only case expected to heal.
            enemy.DealDirectDamage(null, 10, ship.UID, -enemy.DisplayState.FaceDirection);
            float fromBehind = ship.Statistics.Hull.Current;
            // Quitting comes before the asserts so a failing assertion cannot leave the mission
            // running for the next test in the collection.
            Menus.QuitToTitle(game.Game);

            Assert.Equal(hurt, fromTheFront);
            Assert.True(fromBehind > hurt);
        }
    }
}
