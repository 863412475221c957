/*
 * Implements a charged dash: the charge ratio is turned into a modified ratio that scales the
 * owner's speed boost, the blast radius, the damage and the knockback force. Locally, Activate
 * adds the boost to the owner's velocity along its facing, gathers enemies and enemy projectiles
 * in a circle at ActivationPosition, and lets the per-hit hooks push and damage them with a linear
 * falloff. Remotely, ReadActivationPacket restores the same derived values from the received
 * charge ratio before it reads hits, and ActivateRemote applies the boost as an impulse. The
 * packet write and read orders must stay in step.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class CasterCharge : Ability
    {
        /// <summary>
        /// Upper values that are multiplied by the modified charge ratio on each activation.
        /// Because that ratio can slightly exceed 1, the results can slightly exceed these values.
        /// </summary>
        public float MaxSpeedBoostForce;
        public float MaxRadius;
        public float MaxDamage;
        public float MaxForce;

        /// <summary>
        /// Per-activation values that Activate or ReadActivationPacket set. The hit hooks read
        /// them, so they must be set before any hit is processed.
        /// </summary>
        protected float Force;
        protected float Damage;
        protected float Radius;

        public CasterCharge(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float maxSpeedBoostForce, float maxRadius, float maxDamage, float maxForce)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            MaxSpeedBoostForce = maxSpeedBoostForce;
            MaxRadius = maxRadius;
            MaxDamage = maxDamage;
            MaxForce = maxForce;

            this.WritesRelativeHitPositions = true;
            IsAEAbility = true;
            IsMovementAbility = true;
            IsImpulseAbility = true;
        }
        private CasterCharge(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id,
            float maxSpeedBoostForce, float maxRadius, float maxDamage, float maxForce)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            MaxSpeedBoostForce = maxSpeedBoostForce;
            MaxRadius = maxRadius;
            MaxDamage = maxDamage;
            MaxForce = maxForce;
        }

        public override void Activate()
        {
            // Clears the hit lists so enemies hit by the previous activation are not counted
            // again.
            ClearHitLists();

            var owner = ClientManager.EByID[this.OwnerUID];
            var modifiedChargeRatio = GetModifiedChargeRatio();
            // Example: MaxSpeedBoostForce 500 with ChargeRatio 0.9 gives a modified ratio of
            // sqrt(1.0) = 1, so the delta is 500 times the mass statistic's MaxReciprocal.
            var velocityDelta = this.MaxSpeedBoostForce * modifiedChargeRatio * owner.Statistics.Mass.MaxReciprocal;
            this.Radius = this.MaxRadius * modifiedChargeRatio;
            this.Damage = this.MaxDamage * modifiedChargeRatio;
            this.Force = this.MaxForce * modifiedChargeRatio;
            // FaceDirection is 2D while Velocity is 3D, so the facing's Y is applied to the
            // velocity's Z axis.
            owner.SimulationState.Velocity.X = owner.SimulationState.Velocity.X + owner.SimulationState.FaceDirection.X * velocityDelta;
            owner.SimulationState.Velocity.Z = owner.SimulationState.Velocity.Z + owner.SimulationState.FaceDirection.Y * velocityDelta;

            // These queries must run after Radius is set above, and before DoLocalHitLogic
            // processes what they gathered.
            ClientManager.GetEnemyCircleCollisions(this, this.ActivationPosition, this.Radius, true, true);
            ClientManager.GetEnemyProjectileCircleCollisions(this, this.ActivationPosition, this.Radius, true, true, true);

            this.DoLocalHitLogic();

            this.DoActivationMedia(velocityDelta, modifiedChargeRatio);
            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }
        public override void ActivateRemote(float latency)
        {
            var owner = ClientManager.EByID[this.OwnerUID];
            float modifiedChargeRatio = this.GetModifiedChargeRatio();
            float velocityDelta = this.MaxSpeedBoostForce * modifiedChargeRatio * owner.Statistics.Mass.MaxReciprocal;
            // The remote side uses the packet's ActivationDirection and NetworkActivationTime
            // instead of the local facing, so the push is timed to the sender's activation.
            owner.ApplyAbruptImpulse(this, this.NetworkActivationTime, this.OwnerUID, new Vector2(this.ActivationDirection.X * velocityDelta, this.ActivationDirection.Y * velocityDelta), null, 1.0f, 0f, this.ActivationPosition);
            this.DoActivationMedia(velocityDelta, modifiedChargeRatio);
            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        private void DoActivationMedia(float velocityDelta, float chargeRatio)
        {
            var owner = ClientManager.EByID[this.OwnerUID];
            // The emitter lasts as long as an ease with the velocity delta takes to finish; the
            // three multipliers make the effect match the owner's size.
            var tempEmitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_Overload, MathUtil.CalculateTimeInSecondsForEaseComplete(0.0485f, velocityDelta, GlobalCooldownMedium), TempEmitterDataManager.CasterCharge, owner.Faction.BrightTint, owner, 1.0f, 1.0f);
            tempEmitter.Emitter.SizeMultiplier = owner.BoundingSphere.Radius;
            tempEmitter.Emitter.ScaleMultiplier = owner.BoundingSphere.Radius;
            tempEmitter.Emitter.VelocityMultiplier = owner.BoundingSphere.Radius;
            AudioManager.PlaySound3D(SBType.Shot, "casterRelease", ref this.ActivationPosition, 1.0f).SetPowerRatio(chargeRatio);

            // Uses the raw ChargeRatio, not the modified one, so at zero charge the bursts get an
            // amount multiplier of 0.
            float amountMultiplier = (float)Math.Sqrt((double)this.ChargeRatio);
            int numBursts = 1;
            ParticleCreator.Burst(this.ActivationPosition, Vector2.Zero, BurstDataManager.E_Repulse, ClientManager.EByID[this.OwnerUID].Faction.BrightTint, this.Radius, 1.0f, numBursts, amountMultiplier);
            ParticleCreator.Burst(this.ActivationPosition, Vector2.Zero, BurstDataManager.E_Luminade, ClientManager.EByID[this.OwnerUID].Faction.BrightTint, this.Radius * 0.5f, 1.0f, numBursts, amountMultiplier);
        }
        /// <summary>
        /// The +0.1 keeps a minimum: ChargeRatio 0 gives sqrt(0.1) ≈ 0.316, 0.9 gives 1.0, and 1.0
        /// gives ≈ 1.049.
        /// </summary>
        private float GetModifiedChargeRatio() { return (float)Math.Sqrt((double)(this.ChargeRatio + 0.1f)); }
        public override void OnEnemyHit(ushort entityUID)
        {
            var enemy = ClientManager.EByID[entityUID];
            var dirToEnemy = enemy.Position2D - this.ActivationPosition;
            var distance = (float)Math.Sqrt(dirToEnemy.X * dirToEnemy.X + dirToEnemy.Y * dirToEnemy.Y);
            // A target exactly at the centre would otherwise divide by zero; it is pushed along +X
            // instead.
            if (distance == 0)
                dirToEnemy = new Vector2(1, 0);
            else
                dirToEnemy /= distance;

            // Linear falloff: full force at the centre, half at half the radius, and zero at or
            // beyond the radius because of Math.Max. Damage below gets no falloff.
            var knockbackForce = this.Force * Math.Max(0, 1.0f - (distance / this.Radius)) * enemy.Statistics.Mass.MaxReciprocal;
            enemy.ApplyAbruptImpulse(this, this.NetworkActivationTime, this.OwnerUID, new Vector2(dirToEnemy.X * knockbackForce, dirToEnemy.Y * knockbackForce), BuffManager.F_Medium);
            // The damage direction is the reverse of the push, pointing from the enemy back toward
            // the blast centre.
            enemy.DealDirectDamage(this, this.Damage, this.OwnerUID, -dirToEnemy);
        }
        public override void OnEnemyProjectileHit(CydeTia.Gameplay.Projectiles.Projectile projectile)
        {
            var dirToProjectile = projectile.Position - this.ActivationPosition;
            var distance = (float)Math.Sqrt(dirToProjectile.X * dirToProjectile.X + dirToProjectile.Y * dirToProjectile.Y);
            if (distance == 0)
                dirToProjectile = new Vector2(1, 0);
            else
                dirToProjectile /= distance;

            // Projectiles take a tenth of the force, divided by their own mass, with the same
            // distance falloff.
            var knockbackForce = this.Force * 0.1f * Math.Max(0, 1.0f - (distance / this.Radius)) / projectile.Mass;
            projectile.ApplyAbruptImpulse(new Vector2(knockbackForce * dirToProjectile.X, knockbackForce * dirToProjectile.Y));
        }

        #region Packets

        /// <summary>
        /// The order of position, direction, charge ratio, time and then hits must match
        /// ReadActivationPacket field for field.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            this.WriteActivationPosition();
            this.WriteActivationDirection();
            this.WriteChargeRatio();
            this.WriteActivationTime();

            this.WriteOnActivateHitPacket();
        }

        #region Ability Packets

        public override void ReadActivationPacket()
        {
            this.ReadActivationPosition();
            this.ReadActivationDirection();
            this.ReadChargeRatio();
            this.ReadActivationTime();

            // Rebuilds Radius, Damage and Force from the received charge ratio so the hits read
            // next use the sender's values.
            var modifiedChargeRatio = this.GetModifiedChargeRatio();
            this.Radius = this.MaxRadius * modifiedChargeRatio;
            this.Damage = this.MaxDamage * modifiedChargeRatio;
            this.Force = this.MaxForce * modifiedChargeRatio;

            this.ReadHitPacket();
        }

        #endregion

        #endregion

        /// <summary>
        /// Charging is scored the same way as firing.
        /// </summary>
        public override float ShouldBeginCharging(Entities.Ships.AIShips.AIShip ai) { return this.ShouldActivateUniqueLogic(ai); }
        public override float ShouldActivateUniqueLogic(Entities.Ships.AIShips.AIShip ai)
        {
            // Needs a target and an unobstructed movement path 1000 units ahead. The score is the
            // clamped facing dot squared times min(GlobalCooldownLong, distance × 0.001); with dot
            // 0.5 and distance 2000 it is 0.25 × min(GlobalCooldownLong, 2), and it is 0 when
            // facing away.
            if (ai.TargetUID != 0 && ClientManager.CheckLineOfSight(ai.Faction.Type, ai.Position2D, ai.BoundingSphere.Radius, new Vector2(ai.Position2D.X + ai.SimulationState.FaceDirection.X * 1000, ai.Position2D.Y + ai.SimulationState.FaceDirection.Y * 1000), Obstacles.ObstructType.Movement, ai.UID))
                return Math.Max(0, ai.FaceDirectionDotToMoveTarget) * Math.Max(0, ai.FaceDirectionDotToMoveTarget) * Math.Min(GlobalCooldownLong, ai.DistanceToMoveTarget * 0.001f);

            return 0.0f;
        }

        public override Ability Clone()
        {
            // Copies through the private constructor to carry GlobalCooldown and ID.
            return new CasterCharge(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, MaxSpeedBoostForce, MaxRadius, MaxDamage, MaxForce);
        }
    }
}
