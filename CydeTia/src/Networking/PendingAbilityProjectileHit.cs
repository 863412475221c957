/*
 * Value type grouping an owner UID, a projectile ID and a relative hit position for a pending
 * ability projectile hit; it only stores the three values its constructor receives.
 */
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Networking
{
    public struct PendingAbilityProjectileHit
    {
        public ushort           OwnerUID;
        public ushort           ProjectileID;
        public Vector2          RelativeHitPosition;

        public PendingAbilityProjectileHit(ushort ownerUID, ushort projectileID, Vector2 relativeHitPosition)
        {
            this.OwnerUID = ownerUID;
            this.ProjectileID = projectileID;
            this.RelativeHitPosition = relativeHitPosition;
        }
    }
}
