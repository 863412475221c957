/*
 * Queues a networked buff removal until the affected entity exists and accepts it through
 * SynchedBuffUnapply. Update returns true when the entry is finished. That happens when
 * DurationLeft reaches zero, when more than Lifetime (1 second) has passed since creation, or when
 * the entity reports success. Otherwise, each call subtracts the frame's elapsed time from
 * DurationLeft and returns false.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Networking.PendingPackets
{
    public struct PendingBuffUnapply
    {
        public const float Lifetime = 1f;
        public ushort OwnerUID, EffectedUID;
        public ushort BuffID;
        public float DurationLeft;
        private float CreationTime;

        /// <summary>
        /// Equal to 1 × 24 × 60 × 60 = 86400, the number of seconds in one day.
        /// </summary>
        public static readonly float DurationThreshold = 1 * 24 * 60 * 60;

        public PendingBuffUnapply(ushort owner, ushort effected, ushort buff, float durationLeft)
        {
            OwnerUID = owner;
            EffectedUID = effected;
            BuffID = buff;
            DurationLeft = durationLeft;
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        public bool Update()
        {
            // Expiry is checked before the lookup, so an entry created with DurationLeft 0.3 is
            // dropped once about 0.3 of frame time has passed, even if the entity never appears.
            if (DurationLeft <= 0 || ClientManager.TotalGameTimeSeconds - CreationTime > Lifetime)
                return true;

            if (ClientManager.EByID.ContainsKey(EffectedUID))
            {
                Entity E = ClientManager.EByID[EffectedUID];
                if (E.SynchedBuffUnapply(OwnerUID, BuffID, DurationLeft, Lifetime))
                    return true;
            }

            DurationLeft -= ClientManager.ElapsedGameTimeSeconds;
            return false;
        }

        public override string ToString()
        {
            return "Owner: " + OwnerUID + ", Effected: " + EffectedUID + ", Buff: " + BuffID + ", Duration Left: " + DurationLeft;
        }
    }
}
