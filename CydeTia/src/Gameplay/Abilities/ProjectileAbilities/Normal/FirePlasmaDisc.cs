/*
 * Spawns a plasma disc that is flagged as a melee ability with an invulnerable projectile. Local
 * activation creates the disc from the owner and CyclesPerSecond, plays a sound and sends the
 * activation. Remote clients build the disc from the replicated position, direction and ID and
 * apply prediction. Both AI hooks score the ability by how far inside an estimated reach around
 * the ship the target is.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FirePlasmaDisc : ProjectileAbility
    {
        /// <summary>
        /// Passed to every PlasmaDisc this ability creates; Clone copies it.
        /// </summary>
        public float CyclesPerSecond;

        public FirePlasmaDisc(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage,
                              ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                              float shieldCost, float hullCost, byte maxPayload, float cyclesPerSecond)

            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
                    cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            CyclesPerSecond = cyclesPerSecond;
            ProjectileInvulnarable = true;
            IsMeleeAbility = true;
        }

        protected FirePlasmaDisc(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
                                 ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                                 float shieldCost, float hullCost, byte maxPayload, float globalCooldown,
                                 ushort ID, float cyclesPerSecond)

            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
                    cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            CyclesPerSecond = cyclesPerSecond;
        }

        public override void Activate()
        {
            // The local disc is built from the owner and the ability alone, while the remote path
            // passes position and direction explicitly.
            ClientManager.AddProjectile(new PlasmaDisc(OwnerUID, this, CyclesPerSecond));

            AudioManager.PlaySound3D(SBType.Ability, "create1", ref ActivationPosition, 1.0f);

            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            PlasmaDisc proj = new PlasmaDisc(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, CyclesPerSecond);
            proj.ID = ProjectileID;
            // The last prediction factor is 1 here, compared with 0.5 in most of the other
            // projectile abilities.
            proj.ApplyPrediction(
                NetworkActivationTime, latency,
                1f);

            ClientManager.AddProjectile(proj);

            AudioManager.PlaySound3D(SBType.Ability, "create1", ref ActivationPosition, 1.0f);
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new PlasmaDisc(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, CyclesPerSecond);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                // Reach is (1 + OneMinusPiloting) times the disc span plus the ship radius, where
                // 2 * scale / √2 equals scale * √2. Example: scale 50, radius 30 and
                // OneMinusPiloting 0 give about 100.7.
                float approxMaxDistance = (1f + ai.OneMinusPiloting) * (2f * ProjectileScale * MathUtil.OneOverRootTwo + ai.BoundingSphere.Radius);

                // The score falls with the cube of the distance ratio and clamps at 0 beyond
                // reach. At distance 50 with reach 100.7 it is about 1 - 0.122 = 0.878, then
                // multiplied by GlobalCooldownLong.
                return Math.Max(0, 1f - (float)Math.Pow(ai.DistanceToTarget / approxMaxDistance, 3)) * GlobalCooldownLong;
            }

            return 0.0f;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                float approxMaxDistance = (1f + ai.OneMinusPiloting) * (2f * ProjectileScale * MathUtil.OneOverRootTwo + ai.BoundingSphere.Radius);

                // Same curve without the GlobalCooldownLong weight, so it is 0 at or beyond reach
                // and when there is no target.
                return Math.Max(0, 1f - (float)Math.Pow(ai.DistanceToTarget / approxMaxDistance, 3));
            }

            return 0.0f;
        }

        public override Ability Clone()
        {
            return new FirePlasmaDisc(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                                                ProjectileScale, ProjectileDamage,
                                                ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                                                GlobalCooldown, ID, CyclesPerSecond);
        }
    }
}
