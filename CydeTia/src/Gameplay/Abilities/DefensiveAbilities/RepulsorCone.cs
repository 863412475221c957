/*
 * Pushes enemies inside a cone away from the activation point, with a push that shrinks linearly
 * to zero at the cone's radius. On the local client, Activate fills HitEnemyEntityUIDs with a cone
 * query and runs the hit logic. It then writes the activation packet, clears the hit lists and
 * plays sound and particles. Remote clients only replay the media; hit data travels through the
 * packet write and read pair, whose field order must match. The cone angle's cosine and sine are
 * computed once and passed to every cone query.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    public class RepulsorCone : Ability
    {
        public float Radius;
        public float Force;
        public float ConeAngle;
        /// <summary>
        /// Cos and Sin cache the cone angle's trig values for the collision queries. The cloning
        /// constructor receives them as arguments, so copies keep them without recomputing.
        /// </summary>
        private float Cos;
        private float Sin;

        public RepulsorCone(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte payload,
            float radius, float force, float coneAngle)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.Radius = radius;
            this.Force = force;
            WritesRelativeHitPositions = true;
            ConeAngle = coneAngle;
            Cos = (float)Math.Cos(coneAngle);
            Sin = (float)Math.Sin(coneAngle);
            IsImpulseAbility = true;
        }

        protected RepulsorCone(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id,
            float radius, float force, float coneAngle, float cos, float sin)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.Radius = radius;
            this.Force = force;
            ConeAngle = coneAngle;
            Cos = cos;
            Sin = sin;
        }

        public override void Activate()
        {
            // The query is centred on ActivationPosition and ActivationDirection, so these must be
            // set before Activate runs. HitEnemyEntityUIDs is read by DoLocalHitLogic and by the
            // packet writer, so ClearHitLists has to come after both.
            ClientManager.GetEnemyConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, Radius, Cos, Sin, HitEnemyEntityUIDs, false, false);
            DoLocalHitLogic();
            WriteActivationPacket();
            ClearHitLists();
            AudioManager.PlaySound3D(SBType.Ability, "repel", ref ActivationPosition, 1f);
            ParticleCreator.Burst(ref ActivationPosition, ref ActivationDirection, BurstDataManager.C_RepulseCone, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1f, 1, ConeAngle, false);
        }

        public override void ActivateRemote(float latency)
        {
            AudioManager.PlaySound3D(SBType.Ability, "repel", ref ActivationPosition, 1f);
            ParticleCreator.Burst(ref ActivationPosition, ref ActivationDirection, BurstDataManager.C_RepulseCone, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1f, 1, ConeAngle, false);
        }

        /// <summary>
        /// This order of position, direction, time and hits must stay in step with
        /// ReadActivationPacket, or remote clients read fields out of place.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();
            ReadHitPacket();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity affected = ClientManager.EByID[entityUID];
            // The push points from the activation point to the target in the 2D plane, so the
            // target is driven straight away from where the ability fired.
            Vector2 direction = affected.Position2D - ActivationPosition;
            float distance = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);
            // A target exactly on the activation point has no direction of its own, so it gets a
            // fixed +X push instead of a division by zero.
            if (distance == 0)
            {
                direction = new Vector2(1,0);
            }
            else
            {
                direction /= distance;
            }
            // For example, with Force 100, Radius 200 and a target 50 away, the falloff is 1 -
            // 0.25 = 0.75. That gives 75, which is then multiplied by Mass.MaxReciprocal. At 200
            // or more away, Max clamps the factor to 0.
            float power = Force * Math.Max(0, 1f - distance / Radius) * affected.Statistics.Mass.MaxReciprocal;
            affected.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(direction.X * power, direction.Y * power), BuffManager.F_Medium, 1f, 1f);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float ret = 0f;
            // The AI checks only two thirds of the real radius, so it fires only when enemies are
            // well inside range. The score is the raw count of enemies found, for example 3
            // enemies give 3. The list is cleared so these entries can't leak into a real
            // activation.
            ClientManager.GetEnemyConeCollisions(ai.UID, ai.Position2D, ai.SimulationState.FaceDirection, Radius * 0.6666f, Cos, Sin, HitEnemyEntityUIDs, false, false);
            ret = HitEnemyEntityUIDs.Count;
            HitEnemyEntityUIDs.Clear();
            return ret;
        }

        public override Ability Clone()
        {
            // Clone goes through the protected constructor so the cached Cos and Sin are carried
            // over unchanged.
            return new RepulsorCone(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost,
            ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
            Radius, Force, ConeAngle, Cos, Sin);
        }
    }
}
