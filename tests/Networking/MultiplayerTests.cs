using CydeTia.Gameplay;
using CydeTia.Networking.Enums;
using CydeTia.Networking.Helpers;

using Xunit;

namespace CydeTia.Tests.Networking
{
    [Collection("Game")]
    public class MultiplayerTests
    {
        /// <summary>
        /// Joining a server by name starts the session as GameplayScreen.InitNetworkSession does;
        /// the stand-in client reaches no server.
        /// </summary>
        [Fact]
        public void StartingASessionWithNoServerEndsInNoConnection()
        {
            SSData.I.SetJoinData("server", NetManager.CurrentRegion, SessionType.LAN);
            NetManager.Load();

            Assert.Equal("Internet Connection Not Found.", NetManager.StartNetworkSession());
            NetManager.Unload();
        }
    }
}
