using System;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Managers;
using ExitGames.Client.Photon.LoadBalancing;

namespace CydeTia.Networking.SmartClasses
{
    /// <summary>
    /// A player of the room as the game sees it. It is ready once its Tag is set; the room sends
    /// only to ready remote peers. Data goes out through the room's LocalSmartPeer.
    /// </summary>
    public class SmartPeer
    {
        /// <summary>
        /// Photon has no gamer profiles, so players name themselves.
        /// </summary>
        public static bool RequiresGamerTag { get { return true; } }
        /// <summary>
        /// True while the pilot has no name to show the room.
        /// </summary>
        public static bool GamerTagNeedsToBeSet { get { return RequiresGamerTag && String.IsNullOrWhiteSpace(Pilot.Strings[Pilot.S_Name]); } }

        public Player Player;
        /// <summary>
        /// Set once the peer has loaded the level; null until then.
        /// </summary>
        public ReadyTag Tag;
        /// <summary>
        /// The section of entity UIDs this peer creates its entities in
        /// </summary>
        public byte UIDSection;
        /// <summary>
        /// Whether this peer asked for the game to pause
        /// </summary>
        public bool Paused;
        /// <summary>
        /// Estimated round trip between this peer and the local one, from the last data received
        /// </summary>
        public int RoundTripTimeInMilliseconds;

        public SmartPeer(Player player)
        {
            Player = player;
        }

        public int Id { get { return Player.ID; } }
        public string Gamertag { get { return Player.Name; } }
        public bool IsLocal { get { return Player.IsLocal; } }
        public bool IsHost { get { return Id == NetManager.HostID; } }
        public bool IsReady { get { return Tag != null; } }
        /// <summary>
        /// Everyone but the local player can be voted out.
        /// </summary>
        public bool IsKickable { get { return !IsLocal; } }
        public TimeSpan RoundtripTime { get { return TimeSpan.FromMilliseconds(RoundTripTimeInMilliseconds); } }
    }
}
