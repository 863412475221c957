// Stands in for the Photon LoadBalancing client's RoomInfo, Room and Player. The stand-in client
// joins no room, so none of these is ever filled from a server.

using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// A room as the lobby lists it
    /// </summary>
    public class RoomInfo
    {
        public string Name { get; protected set; }
        public byte PlayerCount { get; protected set; }
        public byte MaxPlayers { get; set; }
        public bool IsOpen { get; set; }
        public bool IsVisible { get; set; }
        public Hashtable CustomProperties { get; protected set; } = new Hashtable();
    }

    /// <summary>
    /// The room the client has joined
    /// </summary>
    public class Room : RoomInfo
    {
        public int MasterClientId { get; protected set; }
        /// <summary>
        /// The players in the room, by ID
        /// </summary>
        public Dictionary<int, Player> Players { get; protected set; } = new Dictionary<int, Player>();

        /// <summary>
        /// The player with this ID, or null
        /// </summary>
        public Player GetPlayer(int id)
        {
            Player player;
            Players.TryGetValue(id, out player);
            return player;
        }

        /// <summary>
        /// Sends the properties to the server for everyone in the room. Not connected: nothing is
        /// sent and the answer is false.
        /// </summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            return false;
        }
    }

    /// <summary>
    /// A player in a room
    /// </summary>
    public class Player
    {
        public string Name;
        public int ID { get; protected set; }
        public bool IsLocal { get; protected set; }

        public Player(string name, int id, bool isLocal)
        {
            Name = name;
            ID = id;
            IsLocal = isLocal;
        }
    }
}
