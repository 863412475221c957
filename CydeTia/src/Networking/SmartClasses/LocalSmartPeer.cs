using System.Collections;
using System.Collections.Generic;
using CydeTia.Gameplay;
using ExitGames.Client.Photon.LoadBalancing;
using Microsoft.Xna.Framework.Net;

namespace CydeTia.Networking.SmartClasses
{
    /// <summary>
    /// The local player of the room, which sends the game's packets. A packet goes to the other
    /// players as one event (DataEvent) whose content holds the sender's round trip under key 1 and
    /// the packet's bytes under key DataEvent; SClient.OnEvent reads it back. Data the local player
    /// sends to itself never leaves: it waits here for ReceiveData.
    /// </summary>
    public class LocalSmartPeer : SmartPeer
    {
        private const byte DataEvent = 245;
        private const byte RoundTripKey = 1;

        public LoadBalancingPeer Peer;

        private Queue<byte[]> LocalData = new Queue<byte[]>();

        public LocalSmartPeer(Player player, LoadBalancingPeer peer) : base(player)
        {
            Peer = peer;
        }

        /// <summary>
        /// Is there data the local player sent to itself left to read?
        /// </summary>
        public bool IsDataAvailable { get { return LocalData.Count > 0; } }

        /// <summary>
        /// Fills reader with the oldest packet the local player sent to itself and returns the
        /// sender, this peer.
        /// </summary>
        public SmartPeer ReceiveData(PacketReader reader)
        {
            NetManager.FillPacketReaderFromByteArray(reader, LocalData.Dequeue());
            return this;
        }

        /// <summary>
        /// Sends the writer's packet to one peer and empties the writer.
        /// </summary>
        public void SendData(PacketWriter writer, SendDataOptions options, SmartPeer recipient, byte channel)
        {
            byte[] data = NetManager.PacketWriterToByteArray(writer);
            if (recipient.IsLocal)
                LocalData.Enqueue(data);
            else
                RaiseDataEvent(data, options, channel, new int[] { recipient.Id });
        }

        /// <summary>
        /// Sends the writer's packet to the remote peers that are ready (SmartRoom.RemotePeerIDs)
        /// and empties the writer.
        /// </summary>
        public void SendDataToReadyRemotePeers(PacketWriter writer, SendDataOptions options, byte channel)
        {
            RaiseDataEvent(NetManager.PacketWriterToByteArray(writer), options, channel, NetManager.Room.RemotePeerIDs);
        }

        /// <summary>
        /// Sends the writer's packet to every peer, the local one included, and empties the writer.
        /// </summary>
        public void SendDataAll(PacketWriter writer, SendDataOptions options, byte channel)
        {
            byte[] data = NetManager.PacketWriterToByteArray(writer);
            LocalData.Enqueue(data);
            RaiseDataEvent(data, options, channel, GetRemotePeerIds());
        }

        /// <summary>
        /// Sends the writer's packet to every remote peer, ready or not, and empties the writer.
        /// </summary>
        public void SendDataAllRemote(PacketWriter writer, SendDataOptions options, byte channel)
        {
            RaiseDataEvent(NetManager.PacketWriterToByteArray(writer), options, channel, GetRemotePeerIds());
        }

        private int[] GetRemotePeerIds()
        {
            List<SmartPeer> remotePeers = NetManager.Room.RemotePeers;
            int[] ids = new int[remotePeers.Count];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = remotePeers[i].Id;
            return ids;
        }

        private void RaiseDataEvent(byte[] data, SendDataOptions options, byte channel, int[] targets)
        {
            if (targets.Length == 0)
                return;
            Hashtable content = new Hashtable();
            content[RoundTripKey] = Peer.RoundTripTime;
            content[DataEvent] = data;
            Peer.OpRaiseEvent(DataEvent, content, NetManager.IsReliable(options), channel, targets);
        }
    }
}
