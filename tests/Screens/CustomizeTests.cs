using System.IO;
using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens.CustomizeScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;

using Xunit;

namespace CydeTia.Tests.Screens
{
    [Collection("Game")]
    public class CustomizeTests
    {
        private readonly GameFixture game;

        public CustomizeTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Title > Hangar > Customize Hull opens the stat page; an equip node opens the equipment
        /// page, then Bind Abilities and Statistics; leaving the screen writes HullData.
        /// </summary>
        [Fact]
        public void CustomizeHullShowsEachPageAndLeavingItWritesHullData()
        {
            string hullData = Path.Combine(game.SaveFolder, "RingRunner", "AllPlayers", HullManager.HullDataFileName);
            File.Delete(hullData);

            Menus.Select(game.Game, "Hangar");
            Menus.Select(game.Game, "Customize Hull");
            Menus.RunUntilActive<CustomizeStatScreen>(game.Game);
            GameScreenManager.Screens.OfType<CustomizeMainScreen>().Single().EquipNodeControls[0].OnSelect();
            Menus.RunUntilActive<CustomizeEquipScreen>(game.Game);
            Menus.Select(game.Game, "Bind Abilities");
            Menus.RunUntilActive<CustomizeAbilityBindScreen>(game.Game);
            Menus.Select(game.Game, "Statistics");
            Menus.RunUntil(game.Game, () => GameScreenManager.ActivePopUp != null && GameScreenManager.ActivePopUp.Parent is CustomizeMainScreen);
            Menus.BackTo<HangerMainUIScreen>(game.Game);

            Assert.True(File.Exists(hullData));
            Menus.BackTo<TitleMainScreen>(game.Game);
        }

        /// <summary>
        /// HullData written with one aux bay more than the hangar has, that bay holding a prebuilt,
        /// loads with the extra bay in the last slot, as the first bay loop does.
        /// </summary>
        [Fact]
        public void HullDataWithAnExtraPrebuiltBayLoadsItIntoTheLastSlot()
        {
            string hullData = Path.Combine(game.SaveFolder, "RingRunner", "AllPlayers", HullManager.HullDataFileName);
            HullManager.SaveUserHullTemplates();
            byte[] saved = File.ReadAllBytes(hullData);
            HullTemplateData[] bays = HullManager.AuxBays;
            HullTemplateData kept = bays[bays.Length - 1];
            HullTemplateData prebuilt = HullManager.Prebuilts.Values.First();
            HullManager.AuxBays = new HullTemplateData[bays.Length + 1];
            HullManager.AuxBays[bays.Length] = prebuilt;
            HullManager.SaveUserHullTemplates();
            HullManager.AuxBays = bays;

            HullManager.LoadUserHullTemplates();
            HullTemplateData loaded = HullManager.AuxBays[bays.Length - 1];
            HullManager.AuxBays[bays.Length - 1] = kept;
            File.WriteAllBytes(hullData, saved);
            HullManager.LoadUserHullTemplates();

            Assert.Same(prebuilt, loaded);
        }
    }
}
