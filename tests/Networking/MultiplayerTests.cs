/*
 * Tests networking without a reachable server: one test checks the message when a session cannot
 * connect, the others build a host's room of nine in memory, run a vote until it ends and read
 * back the result packet the local peer sent to itself. IsHost, the game clocks and
 * NetManager.Room are static, so each vote test saves them first and restores them in finally.
 */
using CydeTia.Gameplay;
using CydeTia.Networking.Enums;
using CydeTia.Networking.Helpers;
using CydeTia.Networking.SmartClasses;
using ExitGames.Client.Photon.LoadBalancing;
using Microsoft.Xna.Framework.Net;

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

        /// <summary>
        /// A room of nine as the host sees it: the local peer and eight others, none of them
        /// connected; what the local peer sends to all comes back to it as its own.
        /// </summary>
        private static LocalSmartPeer HostRoomOfNine()
        {
            NetManager.Load();
            // The room is assembled by hand instead of joined: the local peer wraps the client's
            // own player and peer, and ids 1 to 8 are bare peers for everyone else.
            SmartRoom room = new SmartRoom(new SClient("", "", ""), false);
            LocalSmartPeer local = new LocalSmartPeer(room.Client.LocalPlayer, room.Client.loadBalancingPeer);
            room.PeersByID.Add(local.Id, local);
            for (int id = 1; id <= 8; id++)
            {
                room.PeersByID.Add(id, new SmartPeer(new Player("Pilot " + id, id, false)));
            }
            ClientManager.IsHost = true;
            return local;
        }

        [Fact]
        public void AVoteThatRunsOutWithThreeYesAndFourNoFails()
        {
            bool wasHost = ClientManager.IsHost;
            float time = ClientManager.TotalElapsedGameTimeSeconds;
            LocalSmartPeer local = HostRoomOfNine();
            Vote vote = new Vote(VoteType.Restart_Mission, true);
            try
            {
                for (int id = 1; id <= 7; id++)
                {
                    // Peers 1 to 3 vote yes and 4 to 7 no; peer 8 and the local peer never vote,
                    // so the vote must end on its timer.
                    vote.CastVote(id, id <= 3);
                }
                // Each pass steps the elapsed clock by one 60 fps frame; the 1800-frame cap, 30
                // seconds, fails the test instead of looping forever.
                for (int frame = 0; !vote.Update(); frame++)
                {
                    Assert.True(frame < 60 * 30, "the vote did not run out");
                    ClientManager.TotalElapsedGameTimeSeconds += 1f / 60;
                }

                // The local peer receives its own broadcast: a Vote packet byte, then the state
                // byte, Failed for 3 yes to 4 no.
                Assert.Same(local, local.ReceiveData(NetManager.Reader));
                Assert.Equal(PacketType.Vote, (PacketType)NetManager.Reader.ReadByte());
                Assert.Equal(VoteState.Failed, (VoteState)NetManager.Reader.ReadByte());
            }
            finally
            {
                vote.Dispose();
                ClientManager.TotalElapsedGameTimeSeconds = time;
                ClientManager.IsHost = wasHost;
                NetManager.Room = null;
            }
        }

        /// <summary>
        /// Peers 1 and 2 chose difficulty 2 and peer 3 difficulty 3 when a peer joins; when the
        /// vote runs out on the joined peer, as after a host migration, difficulty 2 wins.
        /// </summary>
        [Fact]
        public void AnOpenVoteReadByAJoiningPeerKeepsItsTally()
        {
            bool wasHost = ClientManager.IsHost;
            // This test saves and steps TotalGameTimeSeconds rather than the elapsed clock used
            // above, since that is the clock its loop advances until the joined vote ends.
            float time = ClientManager.TotalGameTimeSeconds;
            LocalSmartPeer local = HostRoomOfNine();
            OpenVote vote = new OpenVote(VoteType.Change_Difficulty, (byte)0, VoteType.Change_Difficulty);
            Vote joined = null;
            try
            {
                vote.CheckAndCastVote(VoteType.Change_Difficulty, (byte)2, 1, true);
                vote.CheckAndCastVote(VoteType.Change_Difficulty, (byte)2, 2, true);
                vote.CheckAndCastVote(VoteType.Change_Difficulty, (byte)3, 3, true);
                // The tally of two for difficulty 2 and one for 3 is written as join data and
                // broadcast, so the local peer reads it as a joining peer would.
                vote.WriteJoinData(NetManager.RIOWriter);
                local.SendDataAll(NetManager.RIOWriter, SendDataOptions.ReliableInOrder, 0);
                Assert.Same(local, local.ReceiveData(NetManager.Reader));

                // Rebuilds the vote from the received bytes; 2 can win only if the tally survived
                // the round trip.
                joined = Vote.ReadJoinData();
                for (int frame = 0; !joined.Update(); frame++)
                {
                    Assert.True(frame < 60 * 70, "the vote did not run out");
                    ClientManager.TotalGameTimeSeconds += 1f / 60;
                }

                Assert.Same(local, local.ReceiveData(NetManager.Reader));
                Assert.Equal(PacketType.Vote, (PacketType)NetManager.Reader.ReadByte());
                // A passed result is followed by the vote type and then the winning choice.
                Assert.Equal(VoteState.Passed, (VoteState)NetManager.Reader.ReadByte());
                Assert.Equal(VoteType.Change_Difficulty, (VoteType)NetManager.Reader.ReadByte());
                Assert.Equal((byte)2, NetManager.Reader.ReadByte());
            }
            finally
            {
                vote.Dispose();
                if (joined != null)
                {
                    joined.Dispose();
                }
                ClientManager.TotalGameTimeSeconds = time;
                ClientManager.IsHost = wasHost;
                NetManager.Room = null;
            }
        }
    }
}
