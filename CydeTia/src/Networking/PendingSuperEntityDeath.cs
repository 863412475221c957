/*
 * Holds a super entity's death notice until an entity with that UID appears in
 * ClientManager.EByID, and then starts its death animation. The caller keeps calling Update and
 * drops the entry once it returns true.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Util;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities.Ships;

namespace CydeTia.Networking
{
    public struct PendingSuperEntityDeath
    {
        public ushort UID;
        public short DeathSeed;
        public float CreationTime;
        public PendingSuperEntityDeath(ushort uid, short deathSeed, float latency)
        {
            UID = uid;
            DeathSeed = deathSeed;
            // The start time is moved back by the latency, so at game time 50 with latency 0.2 it
            // becomes 49.8.
            CreationTime = ClientManager.TotalElapsedGameTimeSeconds - latency;
        }
        public bool Update()
        {
            float elapsedSinceCreation = ClientManager.TotalElapsedGameTimeSeconds- CreationTime;

            if (ClientManager.EByID.Keys.Contains(UID))
            {
                (ClientManager.EByID[UID] as AI_SuperEntity).OnDeathAnimationTrigger(elapsedSinceCreation, DeathSeed);
                return true;
            }
            // If the entity never arrives, the entry is dropped after 10 seconds and no animation
            // plays.
            if (elapsedSinceCreation >= 10f)
                return true;
            return false;
        }

    }
}
