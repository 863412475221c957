/*
 * Brings the owner to an abrupt stop. Activation records the owner's velocity, applies an opposite
 * impulse, stops entity states, shortens the remaining cooldown of its movement abilities, and
 * grants a mobility buff with afterimages. Local activation reads the velocity from the entity,
 * while remote activation rebuilds direction and speed from the velocity sent in the activation
 * packet. Burst sizes and sound power grow with the speed that was cancelled.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class ZeroStop : Ability
    {
        /// <summary>
        /// Remaining cooldowns of movement abilities are multiplied by this, so 10 s left becomes 8
        /// s.
        /// </summary>
        public const float CooldownMultiplier = 0.8f;

        public float Duration;
        
        /// <summary>
        /// Velocity at activation in the 2D plane, built from the X and Z of the 3D velocity and
        /// sent to remote copies.
        /// </summary>
        private Vector2 ActivationVelocity;

        public ZeroStop(string name,
                    AbilityType type,
                    AbilityAlignment alignment,
                    float cooldown,
                    float energyCost,
                    float heatCost,
                    float shieldCost,
                    float hullCost,
                    byte payload,
                    float duration)
            : base(name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload)
        {
            IsMovementAbility = true;
            Duration = duration;
        }

        protected ZeroStop(string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte payload,
            float globalCooldown,
            ushort id,
            float duration)
            : base(name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload,
                globalCooldown,
                id)
        {
            Duration = duration;
        }

        public override void Activate()
        {
            Gameplay.Entities.Entity OwnerEntity = ClientManager.EByID[OwnerUID];
            ActivationVelocity.X = OwnerEntity.SimulationState.Velocity.X;
            // The entity's Z velocity becomes the 2D Y component.
            ActivationVelocity.Y = OwnerEntity.SimulationState.Velocity.Z;
            CommonActivate(OwnerEntity.VelocityDirection, OwnerEntity.VelocityMagnitude);
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // Epsilon keeps the division defined when the sent velocity is zero; a velocity of (3,
            // 4) gives a magnitude just over 5 and a direction of about (0.6, 0.8).
            float velocityMagnitude = (float)Math.Sqrt(ActivationVelocity.X * ActivationVelocity.X +
                ActivationVelocity.Y * ActivationVelocity.Y) + MathUtil.Epsilon;
            CommonActivate(ActivationVelocity / velocityMagnitude, velocityMagnitude);
        }

        private void CommonActivate(Vector2 velocityDirection, float velocityMagnitude)
        {
            Gameplay.Entities.Entity OwnerEntity = ClientManager.EByID[OwnerUID];
            // An impulse of minus the recorded velocity cancels the motion captured at activation.
            OwnerEntity.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID,
                -ActivationVelocity, null, 1f, 0f, ActivationPosition);
            OwnerEntity.StopAllEntityStates();

            // The predicate selects only movement abilities.
            OwnerEntity.MultiplySpecificCooldownRemainings(new InstanceBool<Ability>(a => { return a.IsMovementAbility; }), CooldownMultiplier);
            
            // The particle bursts scale with speed: 2.75 times it for the stop burst and 10.75
            // times it for the sparks.
            ParticleCreator.Burst(ActivationPosition, velocityDirection,
                BurstDataManager.C_AllStop, new Color(210, 200, 200, 255),
                velocityMagnitude * 2.75f, 1f, 0, MathHelper.Pi / 8, false);
            ParticleCreator.Burst(ActivationPosition, velocityDirection,
                BurstDataManager.C_Sparks, OwnerEntity.Faction.BrightTint,
                velocityMagnitude * 10.75f, 1f, 1, MathHelper.Pi / 8, false);
            // Sound power is 0.075 per unit of speed, clamped to 0..1: speed 8 gives 0.6, and
            // 13.33 or more gives full power.
            AudioManager
                .PlaySound3D(SBType.Ability, "allStop", ref ActivationPosition, 1f)
                .SetPowerRatio(MathHelper.Clamp(velocityMagnitude * 0.075f, 0f, 1f));
            // The buff length subtracts the measured latency since NetworkActivationTime.
            Buffs.BuffManager.S_MobilityEnhanceMedium.Apply(OwnerUID, OwnerUID, Duration - NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime), 0f, 0f);
            ClientManager.AddDistanceBasedAfterImageGenerator(OwnerEntity, Duration, 0.5f, 1f, OwnerEntity.BoundingSphere.Radius * 0.65f);
        }

        public override void WriteUniqueActivationData()
        {
            // ReadActivationPacket reads velocity, position and time in this same order.
            NetManager.WriteAsHalfVector2(ActivationVelocity);
            WriteActivationPosition();
            WriteActivationTime();
        }

        public override void ReadActivationPacket()
        {
            ActivationVelocity = NetManager.ReadHalfVector2();
            ReadActivationPosition();
            ReadActivationTime();
        }
        
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // No target, or an immovable target, scores 0.
            if (ai.TargetUID == 0 || ClientManager.EByID[ai.TargetUID].IsImmovable)
            {
                return 0f;
            }
            // The avoidance score is scaled by 1 minus the absolute dot product of velocity and
            // target direction, so moving straight toward or away from the target scores 0 and
            // moving sideways keeps the full score.
            return AIShip.DoGenericAvoidanceLogic(this, ai, 300f, false, false, false, 1f) * 
                (1f - Math.Abs((ai.VelocityDirection.X * ai.NormalizedVectorToTarget.X +
                    ai.VelocityDirection.Y * ai.NormalizedVectorToTarget.Y)));
        }

        public override Ability Clone()
        {
            return new ZeroStop(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Duration);
        }
    }
}
