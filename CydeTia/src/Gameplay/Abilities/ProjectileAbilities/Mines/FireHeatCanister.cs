/*
 * Two-stage mine ability. The first activation, allowed only while the owner runs hot, drops a
 * HeatCanister behind the ship carrying the owner's current heat, then drains that heat to zero. A
 * second activation, allowed once TimeToDetonate has passed since release, kills the canister and
 * starts the full cooldown. The Mine field links the stages: release sets it, UniqueCanActivate
 * reads it to choose the stage, and it is cleared on detonation, on auto-detonation at 1000 units
 * from the owner, or when the canister dies some other way. Remote clients rebuild the canister
 * from the activation packet, and the AI scores both stages.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.GUI;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Mines;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Input;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Mines
{
    public class FireHeatCanister : ProjectileAbility
    {
        //detonate mine if player moves away by more than 1000
        public const float DistanceToAutoDetonateSquared = 1000000f;
        /// <summary>
        /// Multiplied by the facing direction, so the canister moves opposite the ship's facing:
        /// facing (1, 0) gives a release velocity of (-9, 0).
        /// </summary>
        public const float InitialSpeed = -9f;

        public float Friction;
        protected Vector2 ActivationVelocity;

        /// <summary>
        /// Null means no canister is out; non-null turns the next activation into a detonation.
        /// </summary>
        protected Projectile Mine;
        /// <summary>
        /// Heat is captured in UniqueCanActivate before Activate drains it, so the canister and the
        /// packet carry the pre-drain value.
        /// </summary>
        protected float TimeToDetonate, Heat;

        public FireHeatCanister(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                              float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName,
                              float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                              float friction, float timeToDetonate)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
                   cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Friction = friction;
            TimeToDetonate = timeToDetonate;

            IsMineAbility = true;
            // This distance also sets the falloff of the AI release score.
            MaxDistanceOfProjectile = ProjectileImpactRadius * GlobalCooldownLong; //arbitrary, meant as max release distance
        }

        protected FireHeatCanister(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                                 float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName,
                                 float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                 float globalCooldown, ushort ID, float friction, float timeToDetonate)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
                  cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Friction = friction;
            TimeToDetonate = timeToDetonate;

            // Recomputed from the impact radius the same way as in the public constructor.
            MaxDistanceOfProjectile = ProjectileImpactRadius * GlobalCooldownLong;
        }

        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            //no mine
            if (Mine == null) 
            {
                //enough heat
                if (owner.RunningHot)
                {
                    // Release pays the normal activation costs; the detonation branch below turns
                    // them off, so the second press is free.
                    DoActivationCostLogic = true;
                    Heat = owner.Statistics.Heat.Current;
                    return true;
                }

                if (CanAddErrorMessage())
                {
                    // Progress is current heat over max heat, so 60 of 100 gives 0.6.
                    AddErrorMessage(ErrorMessage.AbilityMustBeRunningHot,
                        delegate { return owner.Statistics.Heat.Current * owner.Statistics.Heat.MaxReciprocal; }, 0);
                }
            }
            else//mine released
            {
                //enough time elapsed
                if (Mine.Lifetime - Mine.LifetimeRemaining > TimeToDetonate)
                {
                    // Elapsed time is Lifetime minus LifetimeRemaining and must strictly exceed
                    // TimeToDetonate; with a 1.5 second delay, a canister 1.4 seconds old is
                    // refused.
                    DoActivationCostLogic = false;
                    return true;
                }

                if (CanAddErrorMessage())
                {
                    // The delegate rechecks Mine for null and reports 1 once the canister is gone.
                    // Otherwise it reports elapsed time over TimeToDetonate, e.g. 0.75 at 1.125 of
                    // 1.5 seconds.
                    AddErrorMessage(ErrorMessage.AbilityCannotDetonateAtThisTime,
                        delegate { return Mine != null ? (Mine.Lifetime - Mine.LifetimeRemaining) / TimeToDetonate : 1f; }, 0);
                }
            }
            return false;
        }

        public override void Activate()
        {
            if (Mine == null)//release
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                ActivationVelocity.X = owner.SimulationState.FaceDirection.X * InitialSpeed;
                ActivationVelocity.Y = owner.SimulationState.FaceDirection.Y * InitialSpeed;

                Mine = new HeatCanister(OwnerUID, this as ProjectileAbility, Friction, ActivationVelocity, Heat);
                ClientManager.AddProjectile(Mine);

                AudioManager.PlaySound3D(SBType.Ability, "heatCanisterRelease", ref ActivationPosition);
                WriteActivationPacket();

                // While the canister is armed, the cooldown equals the detonation delay;
                // DetonateMine later replaces it with the full Cooldown.
                CooldownRemaining = TimeToDetonate;

                //use up heat
                owner.EffectStatistic(StatType.Heat, -owner.Statistics.Heat.Current, owner.UID, false);
            }
            else//detonate
            {
                DetonateMine();
            }
        }

        public override void ActivateRemote(float latency)
        {
            // Built from the packet's position, direction, velocity and heat. It then takes the
            // sender's projectile ID and is advanced by the latency prediction.
            Mine = new HeatCanister(OwnerUID, ref ActivationPosition, ref ActivationDirection, this as ProjectileAbility, Friction, ActivationVelocity, Heat);
            //set projectile network id
            Mine.ID = ProjectileID;
            //position Mine ahead
            Mine.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(Mine);

            AudioManager.PlaySound3D(SBType.Ability, "heatCanisterRelease", ref ActivationPosition);

            CooldownRemaining = TimeToDetonate;
        }

        private void DetonateMine()
        {
            CooldownRemaining = Cooldown;
            // Clearing Mine right after the kill returns the next activation to the release stage.
            Mine.Kill(false);
            Mine = null;
        }

        public override void UpdateLocalAbilityLogic()
        {
            if (Mine != null)
            {
                if (Mine.Live == 1)
                {
                    // Compared squared against 1,000,000 to avoid a square root: an offset of 800
                    // by 700 gives 1,130,000 and detonates.
                    Vector2 offset = ClientManager.EByID[OwnerUID].Position2D - Mine.Position;
                    if (offset.X * offset.X + offset.Y * offset.Y >= DistanceToAutoDetonateSquared)
                        DetonateMine();
                }
                else
                {
                    //for situations were Mine gets killed outside this ability's control
                    CooldownRemaining = Cooldown;
                    Mine = null;
                }
            }
            base.UpdateLocalAbilityLogic();
        }

        #region Network
        public override void WriteUniqueActivationData()
        {
            // Write order must match ReadActivationPacket: position, time, half-precision
            // velocity, projectile ID, half-precision heat.
            WriteActivationPosition();
            WriteActivationTime();
            NetManager.WriteAsHalfVector2(ActivationVelocity);
            WriteProjectileID();
            // Half precision keeps about three significant digits, so the heat on remote clients
            // is approximate.
            NetManager.WriteAsHalfSingle(Heat);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();

            ActivationVelocity = NetManager.ReadHalfVector2();
            ReadProjectileID();
            Heat = NetManager.ReadHalfSingle();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Also stores the canister in Mine, so the remote copy tracks it as the live mine.
            Mine = new HeatCanister(OwnerUID, ref ActivationPosition, ref ActivationDirection, this as ProjectileAbility, Friction, ActivationVelocity, Heat);
            return Mine;
        }
        #endregion

        #region AI
        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // The same score decides both choosing this ability and firing it.
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float confidenceToActivate = 0f;

            //determine wheter to detonate mine
            if (Mine != null && Mine.Live == 1)
            {
                // The search radius grows as piloting drops: with OneMinusPiloting 0.5, an impact
                // radius of 200 searches 300 around the canister. Hits land in HitEnemyEntityUIDs
                // and are cleared after counting.
                ClientManager.GetEnemyCircleCollisions(this, Mine.Position, ProjectileImpactRadius * (1f + ai.OneMinusPiloting), true, true);
                // Enemy count times a roll in [0, 1) raised to OneMinusSqrtPiloting; a smaller
                // exponent pulls the factor toward 1. Two enemies, roll 0.64 and exponent 0.5 give
                // 1.6.
                confidenceToActivate = (float)HitEnemyEntityUIDs.Count * (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusSqrtPiloting);
                ClearHitLists();
            }
            else if (ai.TargetUID != 0)//calculate spawn mine confidence
            {
                // The cubed facing dot is negated, so the score is positive only when the ship
                // faces away from the target. Facing directly away with Aim 0.5 gives min(1, 2) =
                // 1, and a target at half MaxDistanceOfProjectile scales that by 0.75. Facing
                // toward the target gives zero or a negative score.
                confidenceToActivate = Math.Min(1f, -(ai.FaceDirectionDotToSimulatedTarget * ai.FaceDirectionDotToSimulatedTarget * ai.FaceDirectionDotToSimulatedTarget) /
                                                    ai.Aim) *
                    Math.Max(0f, 1f - (float)Math.Pow(ai.DistanceToSimulatedTarget / MaxDistanceOfProjectile, 2));
            }
            return confidenceToActivate;
        }
        #endregion

        public override Ability Clone()
        {
            // Mine is not copied; SpecialCaseTransferLogic carries it across when ownership moves.
            return new FireHeatCanister(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile,
                              SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
                              Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                              Friction, TimeToDetonate);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            FireHeatCanister fhc = originalAbility as FireHeatCanister;
            // Shares the same canister reference, so the new owner's copy can still track or
            // detonate it.
            Mine = fhc.Mine;
        }
    }
}
