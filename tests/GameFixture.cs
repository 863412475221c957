using System;
using System.IO;
using System.Linq;
using System.Reflection;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Input.Keyboards;

using RingRunner;

using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CydeTia.Tests
{
    /// <summary>
    /// Starts the game as Program does, with HOME in a new temporary folder (the documents folder,
    /// which holds the saves and crash logs, is HOME/Documents), presses a key on the controller
    /// screen and runs frames until the splash screens have loaded everything and the title menu
    /// is up. Needs a display (Xvfb): the game opens a window and a GraphicsDevice.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "rr-tests-" + Guid.NewGuid().ToString("N"));
        public readonly RingRunnerGame Game;

        public string SaveFolder { get { return Path.Combine(Home, "Documents", "SavedGames", "RingRunner"); } }

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Game = new RingRunnerGame();
            Game.RunOneFrame();
            GameScreenManager.Screens.OfType<ControllerIdentificationScreen>().Single().KeyPressed(SKeys.Entr);
            DateTime end = DateTime.Now.AddMinutes(2);
            while (!GameScreenManager.Screens.Any(s => s is TitleMainScreen && s.TransitionState == ScreenTransitionState.Active))
            {
                Assert.True(DateTime.Now < end, "the title menu did not come up");
                Game.RunOneFrame();
            }
        }

        public void Dispose()
        {
            Game.Dispose();
            Directory.Delete(Home, true);
        }
    }

    [CollectionDefinition("Game")]
    [BackToTitle]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// After each test of the collection, passed or failed, brings the shared game back to the title
    /// menu, so that a test that fails midway leaves the next one where it starts.
    /// </summary>
    public sealed class BackToTitleAttribute : BeforeAfterTestAttribute
    {
        public override void After(MethodInfo methodUnderTest)
        {
            Menus.ToTitle(ClientManager.Game);
        }
    }
}
