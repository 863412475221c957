using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Util;
using CydeTia.Networking;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Projectiles
{
    /// <summary>
    /// A projectile that tracks a target.
    /// </summary>
    public class HomingProjectile : Projectile
    {
        /// <summary>
        /// Cosine of the half-angle of the view cone, compared against a dot product of unit
        /// vectors. A value of 1 accepts only dead-ahead targets; -1 accepts any direction.
        /// </summary>
        public float ViewConeAngleCosine;

        public HomingProjectile(ushort ownerUID, ushort targetUID, HomingProjectileAbility ability)
            : base(ownerUID, ability)
        {
            ViewConeAngleCosine = ability.ViewConeAngleCosineOfProjectile;

            // Only the owning client validates the target; the checked UID is written back to the
            // ability so other clients receive the result instead of recomputing it.
            if (ClientManager.EByID[ownerUID].IsLocal == 1)
            {
                TargetUID = this.CheckWithinViewCone(targetUID);
                ability.TargetUID = TargetUID;
            }
        }

        public HomingProjectile(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {
            ViewConeAngleCosine = ability.ViewConeAngleCosineOfProjectile;

            if (ClientManager.EByID[ownerUID].IsLocal == 1)
            {
                TargetUID = this.CheckWithinViewCone(targetUID);
                ability.TargetUID = TargetUID;
            }
        }
        public HomingProjectile(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {
            ViewConeAngleCosine = ability.ViewConeAngleCosineOfProjectile;

            if (ClientManager.EByID[ownerUID].IsLocal == 1)
            {
                TargetUID = this.CheckWithinViewCone(targetUID);
                ability.TargetUID = TargetUID;
            }
        }

        /// <summary>
        /// The course is adjusted before the base update moves the projectile, so this frame's
        /// motion already uses the new heading.
        /// </summary>
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            TrackTarget();
			return base.Update(timeSmooth, isPredictionUpdate);
        }

        /// <summary>
        /// Checks if the target is within the view cone and returns the UID for the target if it is.
        /// </summary>
        /// <param name="targetUID">The entity this projectile should track.</param>
        /// <returns>The UID of the entity if it is within the view cone. Returns 0 if the target is no longer in range or if the entity does not exist.</returns>
        public ushort CheckWithinViewCone(ushort targetUID)
        {
            // A target UID unknown on this client yields 0, meaning no target.
            if (!ClientManager.EByID.ContainsKey(targetUID))
            {
                //The entity does not exist on this client.
                return 0;
            }

            Entity target = ClientManager.EByID[targetUID];

            //Check if the target is within the tracking range.
            float dirToTargetX = target.Position2D.X - Position.X;
            float dirToTargetY = target.Position2D.Y - Position.Y;
            // If the target sits exactly on the projectile, the magnitude is 0 and the division
            // gives NaN. NaN fails the >= test, so the target is rejected.
            float dirToTargetMag = (float)Math.Sqrt(dirToTargetX * dirToTargetX + dirToTargetY * dirToTargetY);

            dirToTargetX /= dirToTargetMag;
            dirToTargetY /= dirToTargetMag;

            // Cosine of the angle between facing and target. For example, a target 60 degrees
            // off-axis gives 0.5, so it is accepted only when ViewConeAngleCosine <= 0.5.
            float dot = dirToTargetX * FaceDirection.X + dirToTargetY * FaceDirection.Y;
            if (dot >= ViewConeAngleCosine)
            {
                return targetUID;
            }
            return 0;
        }
    }
}
