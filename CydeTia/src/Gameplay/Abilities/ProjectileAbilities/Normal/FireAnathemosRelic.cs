/*
 * Fires a single rocket projectile, AnathemosRelic, and plays its launch sound. The local client
 * spawns the projectile from owner state and sends an activation packet. Remote clients rebuild it
 * from the packet's position and direction, give it the sender's projectile ID and advance it for
 * network delay. AI ships use the projectile's speed to aim ahead of moving targets.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Audio;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireAnathemosRelic : ProjectileAbility
    {
        public FireAnathemosRelic(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed,
                pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // IsRocketAbility is set only here.
            IsRocketAbility = true;
        }

        protected FireAnathemosRelic(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance,
            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance,
                pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload,
                globalCooldown, ID)
        {

        }


        public override void Activate()
        {
            // The packet is written after the projectile is added and the sound has started.
            ClientManager.AddProjectile(new AnathemosRelic(OwnerUID, this));
            AudioManager.PlaySound3D(SBType.Ability, "anathemosLaunch", ref ActivationPosition, 1f);

            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            AnathemosRelic relic = new AnathemosRelic(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            // Taking the sender's ProjectileID keeps this copy's ID the same on every client.
            relic.ID = ProjectileID;

            // Moves the projectile forward using the activation time and latency.
            relic.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            

            ClientManager.AddProjectile(relic);

            AudioManager.PlaySound3D(SBType.Ability, "anathemosLaunch", ref ActivationPosition, 1f);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Built from the packet's position and direction.
            return new AnathemosRelic(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            // Passes 0.35 times the squared top speed, so the AI aims for a slower shot than the
            // projectile's cap.
            ai.OffsetVectorCalculated = MathUtil.GetInterceptOffset(MaxSpeedSquaredOfProjectile * 0.35f, ai.TargetVelocityMagnitudeSquared, ai.DistanceToTarget,
               ai.DistanceToTargetSquared, ai.NormalizedVectorToTarget, ai.TargetVelocity, LifetimeOfProjectileInFrames);
        }

        public override Ability Clone()
        {
            return new FireAnathemosRelic(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost,
                ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
}
