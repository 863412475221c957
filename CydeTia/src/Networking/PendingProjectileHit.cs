/*
 * Holds a projectile hit read from the network that may name an owner, a projectile or hit
 * entities this client does not yet know. The constructor reads the message, CheckIfReady reports
 * whether everything it names is present, and DoPendingHit then hands it to the projectile's
 * OnRemoteHit. CreationTime records when the message arrived.
 */
using System;
using System.Linq;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Networking
{
    public class PendingProjectileHit
    {
        public ushort OwnerUID;
        public ushort ProjectileID;
        public ushort[] HitUIDs;
        public Vector2 RelativeHitPosition;
        public float CreationTime;

        /// <summary>
        /// Reads from NetManager.Reader in a fixed order that must match what was written: owner,
        /// projectile, a variable-length count, that many hit UIDs, then a half-precision position.
        /// </summary>
        public PendingProjectileHit()
        {
            OwnerUID = NetManager.Reader.ReadUInt16();
            ProjectileID = NetManager.Reader.ReadUInt16();
            HitUIDs = new ushort[NetManager.Reader.ReadDynamicUInt16()];
            for (int a = 0; a < HitUIDs.Length; a++)
                HitUIDs[a] = NetManager.Reader.ReadUInt16();
            RelativeHitPosition = NetManager.Reader.ReadHalfVector2();
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        /// <summary>
        /// Returns 1 only when the owner, its projectile and every hit UID exist. Otherwise it
        /// returns 0, so a single unknown hit UID yields 0.
        /// </summary>
        public int CheckIfReady()
        {
            if (ClientManager.EByID.Keys.Contains(OwnerUID) && ClientManager.EByID[OwnerUID].ActiveProjectiles.Keys.Contains(ProjectileID))
            {
                for (int a = 0; a < HitUIDs.Length; a++)
                    if (!ClientManager.EByID.Keys.Contains(HitUIDs[a]))
                        return 0;
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Looks up the owner and projectile without checking, so call it only after CheckIfReady
        /// returns 1.
        /// </summary>
        public void DoPendingHit()
        {
            ClientManager.EByID[OwnerUID].ActiveProjectiles[ProjectileID].OnRemoteHit(this);
        }

        public override string ToString()
        {
            string s = "";
            if (ClientManager.EByID.ContainsKey(OwnerUID))
            {
                Entity e = ClientManager.EByID[OwnerUID];
                s += e.Name;
                if (e.ActiveProjectiles.ContainsKey(ProjectileID))
                {
                    Projectile p = e.ActiveProjectiles[ProjectileID];
                    s += ", " + p.ToString();
                }
                s += ", " + HitUIDs.SmartToString(0);
            }
            return s;
        }
    }
}
