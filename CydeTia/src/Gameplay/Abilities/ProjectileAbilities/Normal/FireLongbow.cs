/*
 * Fires one Longbow projectile per activation. Activate spawns it on the owner's client from the
 * owner and this ability, plays the launch sound at ActivationPosition, then calls
 * WriteActivationPacket. ActivateRemote rebuilds the shot on another client from the stored
 * ActivationPosition and ActivationDirection, stamps it with ProjectileID and applies latency
 * prediction before adding it. CreateRemoteProjectile returns that same rebuilt shot without
 * adding it. CalculateAttackOffset gives AI ships a lead point, and Clone copies the configuration
 * into a new instance.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;
using System.Xml.Serialization;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireLongbow : ProjectileAbility
    {
        public FireLongbow(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
                            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
                            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown,
                    energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Marks this as a rocket ability for any code that checks IsRocketAbility.
            this.IsRocketAbility = true;
        }

        /// <summary>
        /// Full-state constructor used by Clone. Unlike the public one, it takes max distance,
        /// global cooldown and ID explicitly, so a copy keeps the source's values.
        /// </summary>
        protected FireLongbow(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
                              float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown,
                              float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius,
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            
        }

        public override void Activate()
        {
            // The shot is added before WriteActivationPacket is called. The sound uses
            // ActivationPosition as it stands at that moment.
            ClientManager.AddProjectile(new Longbow(this.OwnerUID, this as ProjectileAbility));
            AudioManager.PlaySound3D(SBType.Shot, "rocketLaunch1", ref this.ActivationPosition, 1);
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote shots are built from the position and direction received with the activation,
            // not from the owner's current state.
            Longbow temp = new Longbow(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this as ProjectileAbility);
            // The ID is assigned before prediction and before ClientManager receives the shot, so
            // it is already in place when the shot is registered.
            temp.ID = this.ProjectileID;
            temp.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);

            ClientManager.AddProjectile(temp);
            AudioManager.PlaySound3D(SBType.Shot, "rocketLaunch1", ref this.ActivationPosition, 1);
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new Longbow(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this as ProjectileAbility);
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            // The squared speed cap is scaled by 0.35 before it goes to the intercept math. As a
            // squared speed, that equals about 0.59 of the cap (sqrt 0.35), so the AI leads its
            // target as if the rocket flew at roughly 59% of top speed.
            ai.OffsetVectorCalculated = MathUtil.GetInterceptOffset(this.MaxSpeedSquaredOfProjectile * 0.35f,
                                                                     ai.TargetVelocityMagnitudeSquared, ai.DistanceToTarget, ai.DistanceToTargetSquared,
                                                                     ai.NormalizedVectorToTarget, ai.TargetVelocity, this.LifetimeOfProjectileInFrames);
        }

        public override Ability Clone()
        {
            // Uses the protected constructor, so max distance, global cooldown and ID are carried
            // over instead of going through the shorter public constructor.
            return new FireLongbow(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile, this.AccelerationRateOfProjectile,
                                          this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale, this.ProjectileDamage,
                                          this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown, this.EnergyCost, this.HeatCost,
                                          this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID);
        }
    }
}
