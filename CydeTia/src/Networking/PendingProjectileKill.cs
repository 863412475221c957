/*
 * Holds a projectile kill message until the named projectile exists locally and then delivers it.
 * Update is polled and returns true once the entry can be discarded.
 */
namespace CydeTia.Networking
{
    using System.Linq;
    using Microsoft.Xna.Framework;
    using CydeTia.Gameplay;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Projectiles;

    public struct PendingProjectileKill
    {
        public ushort OwnerUID;
        public ushort ProjectileID;
        public float CreationTime;
        public Vector2? Position;

        public PendingProjectileKill(ushort ownerUID, ushort projectileID, Vector2? position)
        {
            this.OwnerUID = ownerUID;
            this.ProjectileID = projectileID;
            this.CreationTime = ClientManager.TotalGameTimeSeconds;
            this.Position = position;
        }

        // returns if finished
        public bool Update()
        {
            // Delivers the kill, with its optional position, once both the owner and the
            // projectile ID are known.
            if (ClientManager.EByID.Keys.Contains(OwnerUID) &&
                ClientManager.EByID[OwnerUID].ActiveProjectiles.Keys.Contains(ProjectileID))
            {
                ClientManager.EByID[OwnerUID].ActiveProjectiles[ProjectileID].ReadKillPacket(Position);
                return true;
            }
            else if (ClientManager.TotalGameTimeSeconds - this.CreationTime > 10f)
            {
                // Gives up without delivering once 10 seconds have passed since creation.
                return true;
            }
            return false;
        }
    }
}
