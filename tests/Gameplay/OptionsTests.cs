using CydeTia.Gameplay.Managers;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    [Collection("Game")]
    public class OptionsTests
    {
        /// <summary>
        /// The options screen sets the values and calls Save on exit; the next start loads them.
        /// </summary>
        [Fact]
        public void SavedOptionsComeBackFromLoad()
        {
            OptionsManager.Numbers["Video"]["HUD Scale"] = 0.5f;
            OptionsManager.Strings["Video"][OptionsManager.VSynch] = OptionsManager.CT_Off;
            OptionsManager.Save();
            OptionsManager.Numbers["Video"]["HUD Scale"] = 1f;
            OptionsManager.Strings["Video"][OptionsManager.VSynch] = OptionsManager.CT_Normal;

            OptionsManager.Load();

            Assert.Equal(0.5f, OptionsManager.Numbers["Video"]["HUD Scale"]);
            Assert.Equal(OptionsManager.CT_Off, OptionsManager.Strings["Video"][OptionsManager.VSynch]);
        }
    }
}
