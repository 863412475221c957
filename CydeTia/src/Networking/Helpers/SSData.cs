/*
 * Holds the settings for the next server session request in one shared instance, I; the
 * constructor is private, so no other instance can be made. Each Set method fills the fields for
 * one SessionStartType: create, join, join-random or rejoin. Fields a Set method does not assign
 * keep whatever an earlier call left on the shared instance. JoinRandomToCreateDataFill turns data
 * from SetJoinRandomData into create-style data, so it needs Properties to be non-null.
 */
using CydeTia.Gameplay.Missions;
using CydeTia.Networking.Enums;
using CydeTia.Networking.SmartClasses;

namespace CydeTia.Networking.Helpers
{
    /// <summary>
    /// Helper class for filling out the fields for when connecting to the server
    /// </summary>
    public class SSData
    {
        public SessionStartType Type;
        public string Name;
        public SRoomProperties Properties;
        public string[] PropertiesInLobby;
        public SessionType ConnectionType;
        public byte MaxPlayers;
        public bool IsPublic;
        public string RegionOverride;

        private SSData() { }

        public void SetCreateData(string name, ushort missionId, bool isPublic, SessionType connection = SessionType.LAN)
        {
            this.Type = SessionStartType.Create;
            this.Name = name;
            this.Properties = SRoomProperties.GetMissionProperties(missionId);
            this.PropertiesInLobby = SRoomProperties.PropsListedInLobby;
            this.ConnectionType = connection;
            // The mission's MaxPlayers is cast to a byte, so only values up to 255 survive
            // unchanged.
            this.MaxPlayers = (byte)MissionManager.Missions[missionId].NetData.MaxPlayers;
            this.IsPublic = isPublic;
        }

        public void SetJoinData(string name, string region, SessionType connection = SessionType.LAN)
        {
            this.Type = SessionStartType.Join;
            this.Name = name;
            // A join is made by name only, so no room properties or lobby listing are sent.
            this.Properties = null;
            this.PropertiesInLobby = null;
            this.ConnectionType = connection;
            this.MaxPlayers = 0;
            this.RegionOverride = region;
        }

        public void SetJoinRandomData(SRoomProperties properties, SessionType connection = SessionType.LAN)
        {
            this.Type = SessionStartType.JoinRandom;
            // No name is set for a random join; GetName reports "N/A" in that case.
            this.Name = null;
            this.Properties = properties;
            this.PropertiesInLobby = null;
            this.ConnectionType = connection;
            this.MaxPlayers = 0;
            this.IsPublic = true;
        }

        public void SetRejoinData(string name, ushort missionId, bool isPublic, string regionOverride = null, SessionType connection = SessionType.LAN)
        {
            this.Type = SessionStartType.Rejoin;
            this.Name = name;
            this.Properties = SRoomProperties.GetMissionProperties(missionId);
            this.PropertiesInLobby = SRoomProperties.PropsListedInLobby;
            this.ConnectionType = connection;
            this.MaxPlayers = (byte)MissionManager.Missions[missionId].NetData.MaxPlayers;
            this.IsPublic = isPublic;
            // With no region given, falls back to the master server address of the current room's
            // client.
            this.RegionOverride = regionOverride == null ? CydeTia.Gameplay.NetManager.Room.Client.MasterServerAddress : regionOverride;
        }

        public string GetName()
        {
            return (this.Name == null) ? "N/A" : this.Name;
        }

        public void JoinRandomToCreateDataFill()
        {
            // Properties must already be set, as SetJoinRandomData does, or this call throws. Type
            // is left unchanged here.
            this.Properties.JoinRandomToCreateDataFill();
            this.PropertiesInLobby = SRoomProperties.PropsListedInLobby;
            // Player cap comes from the mission now attached to Properties, with the same byte
            // cast as in SetCreateData.
            this.MaxPlayers = (byte)this.Properties.Mission.NetData.MaxPlayers;
        }

        public static SSData I = new SSData();
    }
}
