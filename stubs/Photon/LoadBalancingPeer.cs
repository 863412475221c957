// Stands in for the Photon client's peer (LoadBalancingPeer) with its network simulation
// settings, traffic statistics and DebugLevel. It is never connected: OpRaiseEvent sends nothing.

using System.Collections;

namespace ExitGames.Client.Photon
{
    public enum DebugLevel
    {
        WARNING
    }

    /// <summary>
    /// Artificial lag (ms) and loss (%) applied to the peer's traffic while simulation is enabled
    /// </summary>
    public class NetworkSimulationSet
    {
        public int IncomingLag;
        public int OutgoingLag;
        public int IncomingLossPercentage;
        public int OutgoingLossPercentage;
    }

    /// <summary>
    /// Running totals of one direction of the peer's traffic
    /// </summary>
    public class TrafficStats
    {
        public int TotalPacketBytes;
    }
}

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// The connection of a LoadBalancingClient.
    /// </summary>
    public class LoadBalancingPeer
    {
        public bool IsSimulationEnabled;
        public NetworkSimulationSet NetworkSimulationSettings = new NetworkSimulationSet();
        /// <summary>
        /// How many channels sends may use
        /// </summary>
        public byte ChannelCount;
        public DebugLevel DebugOut;
        /// <summary>
        /// Round trip to the server in milliseconds
        /// </summary>
        public int RoundTripTime;
        public TrafficStats TrafficStatsIncoming = new TrafficStats();
        public TrafficStats TrafficStatsOutgoing = new TrafficStats();

        /// <summary>
        /// Sends an event to the given players of the room. Not connected: nothing is sent and the
        /// answer is false.
        /// </summary>
        public bool OpRaiseEvent(byte eventCode, Hashtable eventContent, bool sendReliable, byte channelId, int[] targetActors)
        {
            return false;
        }
    }
}
