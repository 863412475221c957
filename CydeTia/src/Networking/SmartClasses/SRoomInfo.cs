/*
 * A room listing entry for the multiplayer server list. It is built either from explicit values or
 * from a Photon RoomInfo whose custom properties were written under the SRoomProperties keys. The
 * play type, scenario and mission name are always looked up from MissionManager by MissionId, so
 * the id must name a loaded mission.
 */
using System;
using ExitGames.Client.Photon.LoadBalancing;
using CydeTia.Gameplay.Missions;
using CydeTia.Networking.Enums;

namespace CydeTia.Networking.SmartClasses
{
    public class SRoomInfo
    {
        public string Name;
        public byte PlayerCount;
        public byte MaxPlayers;
        public bool IsVisible; 
        public bool IsOpen;

        public ushort MissionId;

        public MultiplayerType PlayType;
        public ScenarioType Scenario;

        public int Ping;
        public int Difficulty;
        public string Host;
        public long Time;
        public bool IsFull
        {
            get { return PlayerCount >= MaxPlayers; }
        }

        /// <summary>
        /// A room appears in the list only if it is visible, open and has a free slot.
        /// </summary>
        public bool ShowInServerList
        {
            get { return IsVisible && IsOpen && !IsFull; }
        }

        public int OpenSlots
        {
            // Computed as an int, so 3 players in a room of 4 gives 1, and it goes negative if
            // PlayerCount ever exceeds MaxPlayers.
            get { return MaxPlayers - PlayerCount; }
        }

        public string MissionName
        {
            get { return MissionManager.Missions[MissionId].Name; }
        }

        public SRoomInfo(string name, byte playerCount, byte maxPlayers, bool isVisible, 
            bool isOpen, ushort missionId, int ping, int difficulty, string host, DateTime time)
        {
            Name = name;
            PlayerCount = playerCount;
            MaxPlayers = maxPlayers;
            IsVisible = isVisible;
            IsOpen = isOpen;
            MissionId = missionId;
            PlayType = MissionManager.Missions[MissionId].NetData.PlayType;
            Scenario = MissionManager.Missions[MissionId].NetData.Scenario;
            Ping = ping;
            Difficulty = difficulty;
            Host = host;
            Time = time.ToFileTimeUtc();
        }

        public SRoomInfo(RoomInfo info)
        {
            // Each cast expects the value type SRoomProperties stores: the mission id as an int
            // narrowed here to ushort, Ping and Difficulty as ints, Host as a string and Time as a
            // long.
            Name = info.Name;
            PlayerCount = (byte)info.PlayerCount;
            MaxPlayers = info.MaxPlayers;

            IsVisible = info.IsVisible;
            IsOpen = info.IsOpen;

            MissionId = (ushort)(int)info.CustomProperties[SRoomProperties.MissionId];
            PlayType = MissionManager.Missions[MissionId].NetData.PlayType;
            Scenario = MissionManager.Missions[MissionId].NetData.Scenario;

            Ping = (int)info.CustomProperties[SRoomProperties.Ping];
            Difficulty = (int)info.CustomProperties[SRoomProperties.Difficulty];
            Host = (string)info.CustomProperties[SRoomProperties.Host];

            Time = (long)info.CustomProperties[SRoomProperties.Time];
        }
    }
}
