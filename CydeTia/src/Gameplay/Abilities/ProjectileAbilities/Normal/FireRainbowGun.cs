/*
 * Projectile ability that fires a single RainbowBeam of a set Length from the activation position
 * and direction. Local activation adds the beam, plays a 3D sound and then runs the base
 * activation. Remote activation rebuilds the beam with the networked projectile ID and applies
 * latency prediction. OnEnemyHit deals direct damage scaled by the client's time multiplier.
 */
using System;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireRainbowGun : ProjectileAbility
    {
        #region Constructors

        public FireRainbowGun(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float length)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // The public constructor marks this as a sage ability, makes it activate on a button
            // press and forbids cooldown changes. The protected constructor used by Clone sets
            // only Length, so there those settings keep their base values.
            IsSageAbility = true;
            Length = length;
            ActivationState = ButtonWrapperState.Pressed;
            CanModifyCooldown = false;
        }

        protected FireRainbowGun(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID, float length)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Length = length;
        }

        #endregion

        #region Legacy Ability-Defining Methods

        public override void Activate()
        {
            ClientManager.AddProjectile(new RainbowBeam(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Length));
            AudioManager.PlaySound3D(SBType.Shot, "rainbowBeam", ActivationPosition);

            base.Activate();
        }

        /// <summary>
        /// Unlike Activate, this plays no sound and does not call base.Activate.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            // Create & add it to the client manager to be updated/drawn/collision handled corrected
            var p = new RainbowBeam(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Length);
            // Copies the networked ProjectileID onto the beam. ApplyPrediction then advances the
            // beam from NetworkActivationTime by the latency, with the same 0.5 factor the other
            // abilities here pass.
            p.ID = this.ProjectileID;
            p.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

            // Spawn it
            ClientManager.AddProjectile(p);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds the beam from the current activation fields without setting an ID or applying
            // prediction.
            return new RainbowBeam(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Length);
        }

        /// <summary>
        /// Special on enemy hit condition
        /// </summary>
        /// <param name="entityUID">The UID of the entity that was hit</param>
        public override void OnEnemyHit(ushort entityUID)
        {
            // Damage per call is ProjectileDamage × TimeSmoothMultiplier, e.g. 5 × 1.2 = 6. The
            // direction is activation position minus the hit entity's position.
            ClientManager.EByID[entityUID].DealDirectDamage(this, ProjectileDamage * ClientManager.TimeSmoothMultiplier, OwnerUID, ActivationPosition - ClientManager.EByID[entityUID].Position2D, false);
        }

        #endregion

        #region Cloning

        public override Ability Clone()
        {
            return new FireRainbowGun(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Length);
        }

        #endregion

        /// <summary>
        /// Beam length handed to every RainbowBeam this ability creates and carried over by Clone.
        /// </summary>
        public float Length;
    }            
}
