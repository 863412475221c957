/*
 * Builds the Hashtable of room custom properties used for creating, joining and listing
 * multiplayer rooms. Values are stored under short string keys: the mission id, play type and mode
 * as ints, plus ping, difficulty, host name and creation time. A room is created from a mission
 * through GetMissionProperties, or from partial join criteria completed by
 * JoinRandomToCreateDataFill. The object converts implicitly to its own Hashtable, so callers edit
 * and send that same instance.
 */
using System.Collections;
using System.Collections.Generic;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Networking.Enums;
using CydeTia.Util.DataStructures;
using System;

namespace CydeTia.Networking.SmartClasses
{
    public class SRoomProperties
    {
        public const string MissionId = "ID";
        public const string PlayType = "Type";
        public const string Mode = "Mode";
        public const string Ping = "Ping";
        public const string Difficulty = "Difficulty";
        public const string Host = "Host";
        public const string Time = "Time";

        /// <summary>
        /// All seven keys, naming the properties meant to be visible to lobby listings.
        /// </summary>
        public static readonly string[] PropsListedInLobby =
        { MissionId, PlayType, Mode, Ping, Difficulty, Host, Time };

        public Hashtable Properties;

        public Mission Mission
        { get { return MissionManager.Missions[(int)Properties[MissionId]]; } }

        /// <summary>
        /// Copies the given int properties and then adds the optional extras. Because Hashtable.Add
        /// throws on a duplicate key, the dictionary must not already contain a key that an enabled
        /// flag also adds.
        /// </summary>
        public SRoomProperties(Dictionary<string, int> properties, bool addPing, bool addDifficulty, bool addHost, bool addTime)
        {
            Properties = new Hashtable();

            foreach (string s in properties.Keys)
                Properties.Add(s, properties[s]);

            if (addPing)
                Properties.Add(Ping, 0);

            if (addDifficulty)
                Properties.Add(Difficulty, OptionsManager.GetCurrentDifficultyIndex());

            if (addHost)
                Properties.Add(Host, Pilot.Strings["Player Name"]);

            if(addTime)
                Properties.Add(Time, DateTime.UtcNow.ToFileTimeUtc());
        }

        /// <summary>
        /// Describes a room for a specific mission, with its play type and mode taken from the
        /// mission's network data and all four extras added.
        /// </summary>
        public static SRoomProperties GetMissionProperties(ushort missionId)
        {
            return new SRoomProperties(
                new Dictionary<string, int>
                {
                    { MissionId, missionId },
                    { PlayType, (int)MissionManager.Missions[missionId].NetData.PlayType },
                    { Mode, (int)MissionManager.Missions[missionId].NetData.Scenario }
                }, true, true, true, true);
        }

        /// <summary>
        /// Fills in whatever keys are missing before a failed random join turns into room creation.
        /// The mission must be resolved first, because the PlayType and Mode fallbacks read it.
        /// Difficulty and Host are always overwritten with the local player's current values, while
        /// the other keys that are present are kept.
        /// </summary>
        public void JoinRandomToCreateDataFill()
        {
            MultiplayerType? playType = null;
            if (Properties.ContainsKey(PlayType))
                playType = (MultiplayerType)(byte)(int)Properties[PlayType];

            if (!Properties.ContainsKey(MissionId))
                Properties.Add(
                    MissionId, 
                    (int)MissionManager.GetRandomMissionID(new InstanceBool<Mission>(m => 
                        { return m.IsNetworked && m.Visible() &&
                            m.NetData.PlayType != MultiplayerType.Lobby &&
                            (playType == null || m.NetData.PlayType == playType); })));

            if (!Properties.ContainsKey(PlayType))
                Properties.Add(PlayType, (int)MissionManager.Missions[(int)Properties[MissionId]].NetData.PlayType);

            if (!Properties.ContainsKey(Mode))
                Properties.Add(Mode, (int)MissionManager.Missions[(int)Properties[MissionId]].NetData.Scenario);

            if (!Properties.ContainsKey(Difficulty))
                Properties.Add(Difficulty, 0);
            Properties[Difficulty] = OptionsManager.GetCurrentDifficultyIndex();

            if (!Properties.ContainsKey(Host))
                Properties.Add(Host, "");
            Properties[Host] = Pilot.Strings["Player Name"];

            if (!Properties.ContainsKey(Ping))
                Properties.Add(Ping, 0);

            if (!Properties.ContainsKey(Time))
                Properties.Add(Time, DateTime.UtcNow.ToFileTimeUtc());
        }

        public static implicit operator Hashtable(SRoomProperties p)
        {
            // Returns the same Hashtable instance, not a copy.
            return p.Properties;
        }

        public void SetDiffculty(int difficulty)
        {
            // Adds the key when it is missing and overwrites it when present, so this never throws
            // on a duplicate.
            if (!Properties.ContainsKey(Difficulty))
                Properties.Add(Difficulty, 0);
            Properties[Difficulty] = difficulty;
        }
    }
}
