using System.Linq;

using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Managers;

using Xunit;

namespace CydeTia.Tests.Screens
{
    [Collection("Game")]
    public class ShopTests
    {
        private readonly GameFixture game;

        public ShopTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Title > Shop > Buy Equipment > [All] Engine > an item > Confirm Purchase: the item is
        /// owned, its cost leaves the plex, and the saved pilot loads with the lower plex.
        /// </summary>
        [Fact]
        public void AnEquipmentBoughtInTheShopCostsItsPlexAndThePlexStaysDownAfterLoading()
        {
            Menus.Select(game.Game, "Shop");
            Menus.Select(game.Game, "Buy Equipment");
            Menus.Select(game.Game, "[All] Engine");
            Equipment[] owned = EquipmentManager.EquipmentByID.Where(e => e.Owned).ToArray();
            int plex = Pilot.CurrentPlex;

            Menus.Select(game.Game, "Engine Thrust Module");
            Menus.Select(game.Game, "Confirm Purchase");

            Equipment bought = EquipmentManager.EquipmentByID.Where(e => e.Owned).Except(owned).Single();
            Assert.Equal(plex - (int)bought.FullCost, Pilot.CurrentPlex);
            Pilot.Load();
            Assert.Equal(plex - (int)bought.FullCost, Pilot.CurrentPlex);
            Menus.BackTo<TitleMainScreen>(game.Game);
        }
    }
}
