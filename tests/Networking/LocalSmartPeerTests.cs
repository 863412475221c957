using System.Collections.Generic;

using CydeTia.Gameplay;
using CydeTia.Gameplay.Managers;
using CydeTia.Networking.SmartClasses;
using ExitGames.Client.Photon.LoadBalancing;
using Microsoft.Xna.Framework.Net;

using Xunit;

namespace CydeTia.Tests.Networking
{
    public class LocalSmartPeerTests
    {
        /// <summary>
        /// Chat, votes and the host's pause broadcast go out with SendDataAll and take effect on
        /// the sender only when it reads them back as its own.
        /// </summary>
        [Fact]
        public void DataSentToAllComesBackToTheLocalPeerAsItsOwn()
        {
            Pilot.Strings = new Dictionary<string, string> { { Pilot.S_Name, "Pilot" } };
            NetManager.Load();
            new SmartRoom(new SClient("", "", ""), false);
            LocalSmartPeer local = new LocalSmartPeer(new Player("Pilot", 1, true), NetManager.Room.Client.loadBalancingPeer);

            NetManager.RIOWriter.Write("hello");
            local.SendDataAll(NetManager.RIOWriter, SendDataOptions.ReliableInOrder, NetManager.Channel_Chat);

            Assert.Equal(0, NetManager.RIOWriter.Length);
            Assert.Same(local, local.ReceiveData(NetManager.Reader));
            Assert.Equal("hello", NetManager.Reader.ReadString());
            Assert.False(local.IsDataAvailable);
            NetManager.Room = null;
        }
    }
}
