// Stands in for the Photon LoadBalancing client's LoadBalancingClient and ClientState.
// The game's server isn't rebuilt: Connect reaches no server and answers false, so the client
// stays in PeerCreated and never raises an event, a response or a status change.

using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// The states a client passes through on its way to a room.
    /// </summary>
    public enum ClientState
    {
        PeerCreated,
        ConnectedToMaster,
        JoinedLobby,
        Joined,
        Disconnected
    }

    /// <summary>
    /// A client of the master server, its lobby and its rooms.
    /// </summary>
    public class LoadBalancingClient
    {
        public LoadBalancingPeer loadBalancingPeer;

        public string MasterServerAddress;
        public string AppId;
        public string AppVersion;
        /// <summary>
        /// Join the lobby once connected to the master server
        /// </summary>
        public bool AutoJoinLobby;

        public ClientState State { get; protected set; }
        /// <summary>
        /// The local player; its ID stays negative until a room is joined.
        /// </summary>
        public Player LocalPlayer { get; protected set; }
        /// <summary>
        /// The joined room, or null
        /// </summary>
        public Room CurrentRoom { get; protected set; }
        /// <summary>
        /// The rooms the lobby lists, by name
        /// </summary>
        public Dictionary<string, RoomInfo> RoomInfoList { get; protected set; }

        public LoadBalancingClient(string masterAddress, string appId, string gameVersion)
        {
            MasterServerAddress = masterAddress;
            AppId = appId;
            AppVersion = gameVersion;
            loadBalancingPeer = new LoadBalancingPeer();
            State = ClientState.PeerCreated;
            LocalPlayer = new Player("", -1, true);
            RoomInfoList = new Dictionary<string, RoomInfo>();
        }

        /// <summary>
        /// There is no server to reach: nothing is sent and the answer is false.
        /// </summary>
        public bool Connect(string masterServerAddress, string appId, string appVersion, string playerName, object authentication)
        {
            return false;
        }

        /// <summary>
        /// Dispatches what the connection received; with no connection there is nothing.
        /// </summary>
        public void Service()
        {
        }

        public void Disconnect()
        {
            State = ClientState.Disconnected;
        }

        /// <summary>
        /// Not connected: nothing is sent and the answer is false.
        /// </summary>
        public bool OpJoinRoom(string roomName)
        {
            return false;
        }

        /// <summary>
        /// Not connected: nothing is sent and the answer is false.
        /// </summary>
        public bool OpCreateRoom(string roomName, bool isVisible, bool isOpen, byte maxPlayers, Hashtable customRoomProperties, string[] propsListedInLobby)
        {
            return false;
        }

        /// <summary>
        /// Not connected: nothing is sent and the answer is false.
        /// </summary>
        public bool OpJoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
        {
            return false;
        }

        /// <summary>
        /// Called by Service for each event received.
        /// </summary>
        public virtual void OnEvent(EventData photonEvent)
        {
        }

        /// <summary>
        /// Called by Service for each answer to an operation.
        /// </summary>
        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
        }

        /// <summary>
        /// Called by Service when the connection changes.
        /// </summary>
        public virtual void OnStatusChanged(StatusCode statusCode)
        {
        }
    }
}
