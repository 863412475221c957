using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Stat;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    [Collection("Game")]
    public class HeatTests
    {
        private readonly GameFixture game;

        public HeatTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Heat builds up and overheats at its top: in the tutorial, the escape pod's heat sink
        /// lowers its heat while it rests, and a cannon fired raises it.
        /// </summary>
        [Fact]
        public void AHeatSinkLowersHeatAndAFiredCannonRaisesIt()
        {
            Menus.Select(game.Game, "Help");
            Menus.Select(game.Game, "Tutorial");
            Menus.Select(game.Game, "Confirm");
            // The pod is disabled and game time held until the intro's dialogue is skipped, as
            // pressing E does.
            Menus.RunUntil(game.Game, () => GameScreenManager.Screens.OfType<DialogueScreen>().Any());
            Menus.RunUntilPastDialogues(game.Game, () => ClientManager.LocalShip.CanUseShipAbility == 1 && ClientManager.ElapsedGameTimeSeconds > 0);
            ClientManager.LocalShip.Equip(EquipmentManager.W_TriShotCannon, -1);
            Statistic heat = ClientManager.LocalShip.Statistics.Heat;
            heat.Current = 50f;
            for (int i = 0; i < 30; i++)
            {
                game.Game.RunOneFrame();
            }
            float rested = heat.Current;
            ClientManager.LocalShip.Abilities[AbilityManager.P_TriShot.ID].TryActivate();
            float fired = heat.Current;
            Menus.QuitToTitle(game.Game);

            Assert.True(rested < 50f);
            Assert.True(fired > rested);
        }

        /// <summary>
        /// A Restocker fired on an empty energy tank has nothing to spend: the pod's energy stays
        /// a number (zero), not NaN.
        /// </summary>
        [Fact]
        public void ARestockerFiredOnAnEmptyEnergyTankLeavesTheEnergyANumber()
        {
            Menus.Select(game.Game, "Help");
            Menus.Select(game.Game, "Tutorial");
            Menus.Select(game.Game, "Confirm");
            Menus.RunUntil(game.Game, () => GameScreenManager.Screens.OfType<DialogueScreen>().Any());
            Menus.RunUntilPastDialogues(game.Game, () => ClientManager.LocalShip.CanUseShipAbility == 1 && ClientManager.ElapsedGameTimeSeconds > 0);
            ClientManager.LocalShip.Equip(EquipmentManager.U_Restocker, -1);
            Statistic energy = ClientManager.LocalShip.Statistics.Energy;
            energy.Current = 0f;
            ClientManager.LocalShip.Abilities[AbilityManager.Restock.ID].TryActivate();
            float restocked = energy.Current;
            Menus.QuitToTitle(game.Game);

            Assert.False(float.IsNaN(restocked));
        }
    }
}
