/*
 * Checks the save-on-exit path on the shared game fixture: it empties the RingRunner profile
 * folder and its backup, runs the save and backup calls in that order, then checks which files
 * each folder ends up holding.
 */
using System.IO;
using System.Linq;

using CydeTia.Gameplay.Managers;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    [Collection("Game")]
    public class ExitTests
    {
        private readonly GameFixture game;

        public ExitTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// The title menu's Exit > Confirm saves everything, then writes the backup.
        /// </summary>
        [Fact]
        public void SaveAllDataAndCreateBackUpWriteTheProfileAndItsBackup()
        {
            string main = Path.Combine(game.SaveFolder, "RingRunner", "AllPlayers");
            string backUp = Path.Combine(game.SaveFolder, "RingRunnerBackUp", "AllPlayers");
            // Clearing both folders first means every file found below was written by these two
            // calls, not left behind by an earlier test.
            foreach (string file in Directory.GetFiles(main).Concat(Directory.GetFiles(backUp)))
            {
                File.Delete(file);
            }

            StorageManager.SaveAllData();
            StorageManager.CreateBackUp();

            Assert.Contains(Path.Combine(main, Pilot.Filename), Directory.GetFiles(main));
            Assert.Contains(Path.Combine(main, OptionsManager.Filename), Directory.GetFiles(main));
            Assert.Equal(Directory.GetFiles(main).Select(Path.GetFileName).OrderBy(f => f), Directory.GetFiles(backUp).Select(Path.GetFileName).OrderBy(f => f));
            Assert.True(File.Exists(Path.Combine(game.SaveFolder, "CurrentProfile")));
        }
    }
}
