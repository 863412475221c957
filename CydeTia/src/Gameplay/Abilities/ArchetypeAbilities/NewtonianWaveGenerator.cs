/*
 * Fires a cone-shaped push from the ship. It shoves enemy ships and both enemy and friendly
 * projectiles away from the activation point, and recoils the user backward. Locally, Activate
 * collects cone hits into the hit lists, plays media, runs hit logic and the base activation, and
 * then clears the lists. Remotely only media and recoil run here, and hits arrive through
 * ReadHitPacket. Hit strength falls off linearly with distance to zero at Length.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Input;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class NewtonianWaveGenerator : Ability
    {
        /// <summary>
        /// Recoil fraction: with Force 1000 the user gets 400, scaled by its own
        /// Mass.MaxReciprocal.
        /// </summary>
        public const float OppositeReactionMultiplier = 0.4f;
        public float Length;
        public float ConeAngle;
        public float Force;
        /// <summary>
        /// Cosine and sine of ConeAngle, passed to the cone collision queries.
        /// </summary>
        float CosConeAngle;
        float SinConeAngle;

        public NewtonianWaveGenerator(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, 
            float shieldCost, float hullCost, byte payload, float length, float coneAngle, float force)            
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.Length = length;
            // Keeps the half-angle below 90°, so the cone never reaches sideways or backward.
            coneAngle = Math.Min(coneAngle, MathHelper.PiOver2 - MathUtil.Epsilon);
            this.ConeAngle = coneAngle;
            this.Force = force;
            this.WritesRelativeHitPositions = true;
            this.IsImpulseAbility = true;
            this.IsMovementAbility = true;
        }
        protected NewtonianWaveGenerator(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, 
            float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float length, float coneAngle, float force)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.Length = length;
            this.ConeAngle = coneAngle;
            this.CosConeAngle = (float)Math.Cos(coneAngle);
            this.SinConeAngle = (float)Math.Sin(coneAngle);
            this.Force = force;
        }

        /// <summary>
        /// The three queries fill HitEnemyEntityUIDs, HitEnemyProjectiles and
        /// HitFriendlyProjectiles. These must be filled before DoLocalHitLogic and base.Activate
        /// use them. ClearHitLists then empties them for the next use.
        /// </summary>
        public override void Activate()
        {
            ClientManager.GetEnemyConeCollisions(this.OwnerUID, this.ActivationPosition, this.ActivationDirection, this.Length, this.CosConeAngle, this.SinConeAngle,
                HitEnemyEntityUIDs, true, true);
            ClientManager.GetEnemyProjectileConeCollisions(this.OwnerUID, this.ActivationPosition, this.ActivationDirection, this.Length, this.CosConeAngle,
                this.SinConeAngle, this.HitEnemyProjectiles, true, false, true);
            ClientManager.GetFriendlyProjectileConeCollisions(this.OwnerUID, this.ActivationPosition, this.ActivationDirection, this.Length, this.CosConeAngle, 
                this.SinConeAngle, this.HitFriendlyProjectiles, true, false, true);
            this.DoActivateMedia();
            this.DoLocalHitLogic();
            base.Activate();
            ClearHitLists();

            //recoil
            Entity parent = ClientManager.EByID[OwnerUID];
            // Pushes the user opposite to the cone direction, the same on the remote side.
            parent.ApplyAbruptImpulse(this, this.NetworkActivationTime, OwnerUID, -this.ActivationDirection * (Force * OppositeReactionMultiplier * parent.Statistics.Mass.MaxReciprocal));
        }
        /// <summary>
        /// No cone query here; the remote side relies on hits read from the packet.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            this.DoActivateMedia();

            //recoil
            Entity parent = ClientManager.EByID[OwnerUID];
            parent.ApplyAbruptImpulse(this, this.NetworkActivationTime, OwnerUID, -this.ActivationDirection * (Force * OppositeReactionMultiplier * parent.Statistics.Mass.MaxReciprocal));
        }
        private void DoActivateMedia()
        {
            ParticleCreator.Burst(ref this.ActivationPosition, ref this.ActivationDirection, BurstDataManager.C_RepulseCone,
                ClientManager.EByID[this.OwnerUID].Faction.BrightTint, this.Length, 1f, 1, ConeAngle, false);
            AudioManager.PlaySound3D(SBType.Ability, "newtonianWave", ref this.ActivationPosition, 1f);
        }

        public override void WriteUniqueActivationData()
        {
            // ReadActivationPacket mirrors this order: position, direction, time, hit data.
            this.WriteActivationPosition();
            this.WriteActivationDirection();
            this.WriteActivationTime();
            this.WriteOnActivateHitPacket();
        }
        public override void ReadActivationPacket()
        {
            this.ReadActivationPosition();
            this.ReadActivationDirection();
            this.ReadActivationTime();
            this.ReadHitPacket();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity target = ClientManager.EByID[entityUID];
            Vector2 toTargetDirection = target.Position2D - this.ActivationPosition;
            float toTargetDistance = (float)Math.Sqrt(toTargetDirection.X * toTargetDirection.X + toTargetDirection.Y * toTargetDirection.Y);
            // A target sitting exactly on the origin is pushed along the cone direction, which
            // avoids dividing by zero.
            if (toTargetDistance == 0f)
            {
                toTargetDirection = this.ActivationDirection;
            }
            else
            {
                toTargetDirection /= toTargetDistance;
            }
            // Linear falloff. Example: Length 400 and distance 100 give 0.75 × Force. At or beyond
            // 400 the push is 0. The push is then scaled by the target's Mass.MaxReciprocal.
            float impulse = this.Force * Math.Max(0f, 1f - toTargetDistance / this.Length) * target.Statistics.Mass.MaxReciprocal;
            target.ApplyAbruptImpulse(this, this.NetworkActivationTime, OwnerUID,
                new Vector2(toTargetDirection.X * impulse, toTargetDirection.Y * impulse), BuffManager.F_Medium, 1f, 1f);
        }
        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            Vector2 dir = projectile.Position - this.ActivationPosition;
            float dist = (float)Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y);
            if (dist == 0f)
            {
                dir = this.ActivationDirection;
            }
            else
            {
                dir /= dist;
            }
            // Projectiles get 20% of the force with the same falloff, divided by their mass.
            float impulse = Force * 0.2f * Math.Max(0f, 1f - dist / Length) / projectile.Mass;
            projectile.ApplyAbruptImpulse(new Vector2(impulse * dir.X, impulse * dir.Y));
        }
        /// <summary>
        /// Friendly projectiles are pushed exactly like enemy ones.
        /// </summary>
        public override void OnFriendlyProjectileHit(Projectile projectile)
        {
            OnEnemyProjectileHit(projectile);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                // Zero without a target. Otherwise the avoidance score is weighted by the facing
                // dot to the target to the power 0.25. Example: a dot of 0.0625 gives 0.5, and
                // targets behind the ship (negative dot) give 0.
                return AIShip.DoGenericAvoidanceLogic(this, ai, this.Length, false, false, false) * (float)Math.Pow(Math.Max(0f, ai.FaceDirectionDotToTarget), 0.25d);
            }
            return 0f;
        }

        public override Ability Clone()
        {
            return new NewtonianWaveGenerator(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost,
                this.MaxPayload, this.GlobalCooldown, this.ID, this.Length, this.ConeAngle, this.Force);
        }
    }
}
