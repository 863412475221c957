/*
 * Calls the program's unhandled-exception handler directly with a test exception and checks that
 * exactly one crash log file appears under the fixture's home Documents folder, holding the
 * exception message in brackets.
 */
using System;
using System.IO;

using Xunit;

namespace CydeTia.Tests.Program
{
    [Collection("Game")]
    public class CrashLogTests
    {
        private readonly GameFixture game;

        public CrashLogTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void AnUnhandledExceptionIsWrittenToTheCrashLogFolder()
        {
            RingRunner.Program.WriteCrashLog(null, new UnhandledExceptionEventArgs(new InvalidOperationException("test crash"), true));

            string[] logs = Directory.GetFiles(Path.Combine(game.Home, "Documents", "Ring Runner Crash Logs"), "RR Crash Log *.txt");
            Assert.Single(logs);
            Assert.Contains("[test crash]", File.ReadAllText(logs[0]));
        }
    }
}
