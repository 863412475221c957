using System.IO;
using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay.Managers;
using CydeTia.GUI.Controls;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    [Collection("Game")]
    public class ProfileTests
    {
        private readonly GameFixture game;

        public ProfileTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void AnEmptyNameOrOneWithASpaceIsRefused()
        {
            Assert.Equal("Failed to create profile [] please make sure profile name is alphanumeric and at least 1 character long.",
                StorageManager.InvalidNewProfile(new SaveProfile("", false)));
            Assert.Equal("Failed to create profile [Two Words] please make sure profile name is alphanumeric and at least 1 character long.",
                StorageManager.InvalidNewProfile(new SaveProfile("Two Words", false)));
        }

        /// <summary>
        /// The keyboard pop-up lets through letters the font has no glyph for, such as 'ő': the
        /// refusal of "Zoő Ames" (it has a space) still shows its pop-up, the name in its scroll
        /// text without that letter.
        /// </summary>
        [Fact]
        public void ANameWithALetterTheFontLacksIsRefusedInItsPopUp()
        {
            TitleMainScreen title = GameScreenManager.Screens.OfType<TitleMainScreen>().Single();

            StorageManager.CreateProfile(title, title.MainControl, "Zoő Ames");
            game.Game.RunOneFrame();

            Assert.IsType<UIScrollText>(GameScreenManager.ActivePopUp.Body);
            Assert.False(Directory.Exists(Path.Combine(game.SaveFolder, "Zoő Ames")));
            Menus.ToTitle(game.Game);
        }

        /// <summary>
        /// The title menu's Profile > Create New ends in CreateProfile; its pop-up's "Switch To
        /// Profile" switches when the title screen exits. Switching back loads the first profile's
        /// pilot again.
        /// </summary>
        [Fact]
        public void ACreatedProfileGetsItsFolderAndSwitchingLoadsIt()
        {
            TitleMainScreen title = GameScreenManager.Screens.OfType<TitleMainScreen>().Single();
            Pilot.Nums[Pilot.N_EnemiesDefeated] = 7;

            StorageManager.CreateProfile(title, title.MainControl, "Second");
            Assert.True(Directory.Exists(Path.Combine(game.SaveFolder, "Second", "AllPlayers")));
            GameScreenManager.ActivePopUp.Buttons["Switch To Profile"].OnSelectLogic();
            while (!GameScreenManager.Screens.Any(s => s is TitleMainScreen && s != title && s.TransitionState == ScreenTransitionState.Active))
            {
                game.Game.RunOneFrame();
            }

            Assert.Equal("Second", StorageManager.ActiveProfile.Name);
            Assert.Equal(0f, Pilot.Nums[Pilot.N_EnemiesDefeated]);
            StorageManager.SwitchToProfile(new SaveProfile("RingRunner", false));
            Assert.Equal(7f, Pilot.Nums[Pilot.N_EnemiesDefeated]);
        }
    }
}
