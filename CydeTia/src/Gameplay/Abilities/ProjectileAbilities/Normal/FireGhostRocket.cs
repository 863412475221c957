/*
 * Fires one GhostRocket per activation, with no line-of-sight requirement and activation on button
 * press. Locally it spawns the rocket, plays its sound and writes the activation packet. Remote
 * clients build the rocket from the packet's position and direction, give it the sender's
 * projectile ID and advance it by latency prediction. AI aiming leads the target with an intercept
 * offset based on the rocket's speed and lifetime.
 */
using System;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Input;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireGhostRocket : ProjectileAbility
    {
        public FireGhostRocket(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                              float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName,
                              float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
                   cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Activation is not gated by line of sight.
            RequiresLOS = false;
            IsRocketAbility = true;
            // Activation triggers on the Pressed state of the bound button.
            ActivationState = ButtonWrapperState.Pressed;
        }

        protected FireGhostRocket(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                                 float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName,
                                 float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                 float globalCooldown, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
                  cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID) { }

        public override void Activate()
        {
            // The local rocket is built from the owner alone, while remote copies use the
            // activation position and direction read from the packet.
            ClientManager.AddProjectile(new GhostRocket(OwnerUID, this as ProjectileAbility));
            AudioManager.PlaySound3D(SBType.Shot, "ghostRocket", ref ActivationPosition);
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // The sender's projectile ID is copied, and the rocket is pushed ahead by the time
            // since activation plus latency.
            GhostRocket rocket = new GhostRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this as ProjectileAbility);
            //set projectile network id
            rocket.ID = ProjectileID;
            //position rocket ahead
            rocket.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

            ClientManager.AddProjectile(rocket);
            AudioManager.PlaySound3D(SBType.Shot, "ghostRocket", ref ActivationPosition);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Same construction as ActivateRemote but without the ID, prediction, sound or adding
            // to the world; the caller receives the rocket.
            return new GhostRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this as ProjectileAbility);
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            // Passes 35 percent of the squared speed cap as the speed term, along with the
            // target's distance, direction and velocity and the rocket's lifetime in frames.
            ai.OffsetVectorCalculated = MathUtil.GetInterceptOffset(MaxSpeedSquaredOfProjectile * 0.35f, ai.TargetVelocityMagnitudeSquared,
                                                                   ai.DistanceToTarget, ai.DistanceToTargetSquared, ai.NormalizedVectorToTarget,
                                                                   ai.TargetVelocity, LifetimeOfProjectileInFrames);
        }

        public override Ability Clone()
        {
            return new FireGhostRocket(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile,
                              SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
                              Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
}
