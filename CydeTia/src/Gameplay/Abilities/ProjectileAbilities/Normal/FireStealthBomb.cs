/*
 * Fires one StealthBomb per activation. Activate adds a bomb built from the owner and this
 * ability, plays the launch sound at ActivationPosition, then calls WriteActivationPacket.
 * ActivateRemote rebuilds the bomb on another client from the received position and direction,
 * stamps ProjectileID and applies latency prediction before adding it. CreateRemoteProjectile
 * returns the rebuilt bomb without adding it. CalculateAttackOffset gives AI ships a lead point,
 * and Clone copies the configuration into a new instance.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles.Normal;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireStealthBomb : ProjectileAbility
    {
        public FireStealthBomb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
                                float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
                                float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown,
                    energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Flagged both as a rocket and as an area-effect ability, for code that checks
            // IsRocketAbility or IsAEAbility.
            this.IsRocketAbility = true;
            this.IsAEAbility = true;
        }

        /// <summary>
        /// Full-state constructor used by Clone. It takes max distance, global cooldown and ID
        /// explicitly, so a copy keeps the source's values.
        /// </summary>
        protected FireStealthBomb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
                                  float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
                                  ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                                  float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius,
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {

        }

        public override void Activate()
        {
            // The bomb is added before WriteActivationPacket is called, and the sound uses
            // ActivationPosition as it is at that moment.
            ClientManager.AddProjectile(new StealthBomb(this.OwnerUID, this as ProjectileAbility));
            AudioManager.PlaySound3D(SBType.Shot, "stealthBombLaunch", ref this.ActivationPosition, 1);
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // Built from the position and direction received with the activation, not from the
            // owner's current state.
            StealthBomb temp = new StealthBomb(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this as ProjectileAbility);
            temp.ID = this.ProjectileID;
            // The ID is set before prediction, and both happen before ClientManager receives the
            // bomb.
            temp.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(temp);
            AudioManager.PlaySound3D(SBType.Shot, "stealthBombLaunch", ref this.ActivationPosition, 1);
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new StealthBomb(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this as ProjectileAbility);
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            // The squared speed cap is scaled by 0.35. As a squared speed, that equals about 0.59
            // of the cap (sqrt 0.35), so the AI leads its target as if the bomb flew at roughly
            // 59% of top speed.
            ai.OffsetVectorCalculated = MathUtil.GetInterceptOffset(this.MaxSpeedSquaredOfProjectile * 0.35f,
                                                                     ai.TargetVelocityMagnitudeSquared, ai.DistanceToTarget, ai.DistanceToTargetSquared,
                                                                     ai.NormalizedVectorToTarget, ai.TargetVelocity, this.LifetimeOfProjectileInFrames);
        }

        public override Ability Clone()
        {
            // Uses the protected constructor, so max distance, global cooldown and ID are copied
            // instead of going through the shorter public constructor.
            return new FireStealthBomb(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile, this.AccelerationRateOfProjectile,
                                          this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale, this.ProjectileDamage,
                                          this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown, this.EnergyCost, this.HeatCost,
                                          this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, ID);
        }
    }
}
