/*
 * Fires a ring of TimeParticle projectiles around the owning ship when that ship dies. Instances
 * built by Clone subscribe OnDeath to EventManager.OnDeath, and the handler calls TryActivate once
 * the dead entity is the owner. Activate builds the ring at ActivationPosition, and Dispose
 * removes the subscription. The ring's particle count grows with the ship's bounding radius.
 */
using System;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Homing
{
    public class RostrumTimeParticleDeathBurst : HomingProjectileAbility
    {
        #region Initialization

        /// <summary>
        /// Creates a new instance of RostrumTimeParticleDeathBurst; only used to set static data for use.
        /// </summary>
        public RostrumTimeParticleDeathBurst(string name, float pLifetime, float pAcceleration, float pMaxSpeed, float pViewAngle, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, AbilityType.Special, AbilityAlignment.Neutral, pLifetime, pAcceleration, pMaxSpeed, pViewAngle, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, false)
        {
        }

        /// <summary>
        /// Only Clone calls this private constructor, so only clones turn off the valid-target
        /// requirement and listen for deaths; the public constructor does neither.
        /// </summary>
        private RostrumTimeParticleDeathBurst(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pViewAngleCosine, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pViewAngleCosine, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, false)
        {
            RequiresValidTarget = false;
            EventManager.OnDeath += OnDeath;
        }

        #endregion

        #region Logic

        public override void Activate()
        {
            var ship = ClientManager.EByID[OwnerUID];
            // The count is the bounding radius in particle-scale units times a random ratio
            // between the Rostrum minimum and maximum, truncated to int: radius 120, scale 10 and
            // ratio 1.5 give 18 before rounding.
            var count = (int)(ship.BoundingSphere.Radius / RostrumManager.ParticleScale * MathHelper.Lerp(RostrumManager.NumTimeParticlesPerScaleRatioMin, RostrumManager.NumTimeParticlesPerScaleRatioMax, (float)ClientManager.Rand.NextDouble()));
            count = (int)MathUtil.RoundToNearestMultipleOf(count, RostrumManager.TimeParticleBurstMultiple);
            // Equal steps give an even ring: a count of 8 gives pi/4, so directions land at 0, 45,
            // ... 315 degrees. A count of zero leaves the loop with nothing to do, so nothing
            // spawns.
            var angle = MathHelper.TwoPi / count;
            var cosOffset = (float)Math.Cos(angle);
            var sinOffset = (float)Math.Sin(angle);
            // Reset to UnitX so every burst starts from the same heading, not from where the
            // previous burst's rotation stopped.
            ActivationDirection = Vector2.UnitX;
            for (int c = 0; c < count; c++)
            {
                ClientManager.AddProjectile(new TimeParticle(OwnerUID, ClientManager.LocalShip.UID, ref ActivationPosition, ref ActivationDirection, this));
                // Rotated only after the particle is created, so each particle takes the next step
                // around the ring.
                ActivationDirection = MathUtil.RotateVector2(ActivationDirection, cosOffset, sinOffset);
            }
        }

        #endregion

        #region Alteration

        public bool OnDeath(Entity dead, Entity killer)
        {
            // Only the owner's own death triggers the burst, and the handler returns false in
            // every case.
            if (dead.UID == OwnerUID)
            {
                TryActivate(false);
            }
            return false;
        }

        #endregion

        #region Cloning

        public override Ability Clone()
        {
            return new RostrumTimeParticleDeathBurst(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ViewConeAngleCosineOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }

        #endregion

        #region Utility

        public override void Dispose()
        {
            // Unsubscribing before base disposal keeps a disposed ability from still getting death
            // events and calling TryActivate.
            EventManager.OnDeath -= OnDeath;
            base.Dispose();
        }

        #endregion
    }
}
