/*
 * Holds a reported kill until both the killer and the victim exist locally by ID, and drops it
 * after a timeout.
 */
using CydeTia.Gameplay;

namespace CydeTia.Networking
{
    public struct PendingEntityDeath
    {
        public ushort KillerUID;
        public ushort DeadUID;
        public float CreationTime;

        public PendingEntityDeath(ushort killerUID, ushort deadUID)
        {
            KillerUID = killerUID;
            DeadUID = deadUID;
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        /// <summary>
        /// True means finished: either the kill was applied with the killer recorded as last
        /// hitter, or ten game seconds have passed. False means call again later.
        /// </summary>
        public bool Update()
        {
            if (ClientManager.EByID.ContainsKey(KillerUID) && ClientManager.EByID.ContainsKey(DeadUID))
            {
                ClientManager.EByID[DeadUID].LastHitterUID = KillerUID;
                ClientManager.EByID[DeadUID].Kill(false);
                return true;
            }

            if (ClientManager.TotalGameTimeSeconds - CreationTime >= 10)
            {
                return true;
            }

            return false;
        }
    }
}
