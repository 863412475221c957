/*
 * Fires the NX180 rocket, a projectile built with this ability's Delay. Activate spawns it from
 * the owner and then writes the activation packet. ActivateRemote rebuilds it from the packet's
 * ActivationPosition and ActivationDirection, gives it the sender's ProjectileID and applies
 * latency prediction before adding it. ShouldActivateUniqueLogic rates the shot for AI ships from
 * aim and range.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    /// <summary>
    /// Delayed rocket ability; Delay goes into the NX180 projectile.
    /// </summary>
    public class FireNX180 : ProjectileAbility
    {
        /// <summary>
        /// Passed unchanged to every NX180 this ability creates, on both the local and remote
        /// paths.
        /// </summary>
        public float Delay;

        public FireNX180(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage,
                            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                            float shieldCost, float hullCost, byte maxPayload, float delay)
            :
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
                    cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Delay = delay;
            IsRocketAbility = true;
        }

        /// <summary>
        /// Clone constructor. It scales range and frame lifetime by about a third every time it
        /// runs, so each Clone of a clone shrinks them again.
        /// </summary>
        protected FireNX180(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
                            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                            float shieldCost, float hullCost, byte maxPayload, float globalCooldown, float delay,
                            ushort ID)

            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
                    cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Delay = delay;

            MaxDistanceOfProjectile *= 0.3333f;
            _LifetimeOfProjectileInFrames = LifetimeOfProjectileInFrames * 0.3333f;
        }

        public override void Activate()
        {
            // Uses the NX180 constructor without a position or direction, unlike the remote paths
            // below, which take them from the packet.
            ClientManager.AddProjectile(new NX180(OwnerUID, this, Delay, true));

            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            NX180 proj = new NX180(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Delay, true);
            // Copies ProjectileID from the packet onto the rebuilt rocket.
            proj.ID = ProjectileID;
            // Runs before AddProjectile, so the rocket enters the world with prediction from
            // NetworkActivationTime and latency already applied.
            proj.ApplyPrediction(
                NetworkActivationTime, latency,
                0.5f);

            ClientManager.AddProjectile(proj);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Worked case: a dot of 0.9 with Aim 0.5 gives 0.81 / 0.5 = 1.62, capped to 1. At
            // distance 0 the falloff is 1. Past MaxDistanceOfProjectile the cubed ratio exceeds 1,
            // and Max clamps the score to 0. Any change to MaxDistanceOfProjectile moves this
            // falloff too.
            if (ai.TargetUID != 0 && ai.ActiveStrategy == AIStrategy.Aggressive)
            {
                // Offensive AIs only. Aim quality is dot² / Aim, capped at 1, times the range
                // falloff 1 - (d/max)^3. At half range the falloff is 0.875.
                return Math.Min(1.0f, ai.FaceDirectionDotToSimulatedTarget * ai.FaceDirectionDotToSimulatedTarget / ai.Aim) 
                    * Math.Max(0, 1.0f - (float)Math.Pow(ai.DistanceToSimulatedTarget / MaxDistanceOfProjectile, 3));
            }

            // Any AI with no target, or not in the Aggressive strategy, scores 0.
            return 0.0f;
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds the rocket the same way as ActivateRemote, but without the ID or the
            // prediction step.
            return new NX180(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Delay, true);
        }

        public override Ability Clone()
        {
            // Passes MaxDistanceOfProjectile, GlobalCooldown and ID through the protected
            // constructor.
            return new FireNX180(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                                        ProjectileScale, ProjectileDamage,
                                        ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                                        GlobalCooldown, Delay, ID);
        }
    }
}
