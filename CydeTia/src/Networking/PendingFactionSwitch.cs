/*
 * Holds a faction change for an entity that may not exist on this client yet, and retries it each
 * update. Once the entity appears, a host-sent switch is applied directly, while any other switch
 * must first pass ClientManager.CheckValidEntitySwitch. The entry ends after that single attempt,
 * or after waiting 10 seconds without the entity appearing.
 */
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;

namespace CydeTia.Networking
{
    public struct PendingFactionSwitch
    {
        public bool SentByHost;
        public ushort EntityUID;
        public byte FactionID;
        private float CreationTime;

        public PendingFactionSwitch(bool sentByHost, ushort uid, byte factionID)
        {
            SentByHost = sentByHost;
            EntityUID = uid;
            FactionID = factionID;
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        public bool Update()
        {
            if (ClientManager.EByID.ContainsKey(EntityUID))
            {
                Entity eWithSwitch = ClientManager.EByID[EntityUID];
                
                if (SentByHost || ClientManager.CheckValidEntitySwitch(eWithSwitch, eWithSwitch.Faction, FactionManager.Factions[FactionID])) 
                    eWithSwitch.AuthorativeFactionChange(FactionManager.Factions[FactionID], ClientManager.IsHost);

                // Returns true once the entity exists, even when the switch was rejected, because
                // the attempt is made only once.
                return true;
            }
            else
            {
                // An entity that never shows up stops the retries after 10 seconds of game time
                // since creation.
                if (ClientManager.TotalGameTimeSeconds - CreationTime >= 10f)
                    return true;
                
                return false;
            }
        }
    }
}
