/*
 * An impulse ability that pushes enemies, and both enemy and friendly projectiles, away from the
 * activation position. The push falls off linearly to zero at Radius. Locally, the ability gathers
 * the collisions, applies the hits, writes the activation packet and clears the hit lists, then
 * plays the effects. Remote activation only replays the sound and burst. The packet carries
 * position, time and hits in the order that ReadActivationPacket expects. The AI scores the
 * ability from how close its target is plus generic avoidance of nearby entities.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using System.Linq;
using CydeTia.Gameplay.Entities.Ships;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{ 
    public class Repulse : Ability
    {
        public float Radius;
        public float Force;

        public Repulse(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, 
            float radius, float force)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            Force = force;

            // These two flags are set only by the public constructor; the clone constructor leaves
            // them at whatever the base sets.
            WritesRelativeHitPositions = true;
            IsImpulseAbility = true;
        }
        protected Repulse(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, 
            float radius, float force)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            Force = force;
        }

        public override void Activate()
        {
            // Fills the hit lists for entities and for both kinds of projectiles. DoLocalHitLogic
            // and the hit packet below read these lists.
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, true);
            ClientManager.GetEnemyProjectileCircleCollisions(this, ActivationPosition, Radius, true, false, true);
            ClientManager.GetFriendlyProjectileCircleCollisions(this, ActivationPosition, Radius, true, false, true);

            // The order matters here. Hits are applied and then serialized from the same lists, so
            // ClearHitLists must come after both.
            DoLocalHitLogic();
            WriteActivationPacket();

            ClearHitLists();

            AudioManager.PlaySound3D(SBType.Ability, SoundCueNamesV2.repel, ref ActivationPosition);

            int burstNum = 1;

            BurstData[] burstData = BurstDataManager.E_Repulse;

            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, burstData, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1f, burstNum, 1f);
        }

        /// <summary>
        /// Remote clients do no hit logic here. They only replay the sound and burst at the
        /// transmitted position.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            AudioManager.PlaySound3D(SBType.Ability, SoundCueNamesV2.repel, ref ActivationPosition);

            int burstNum = 1;

            BurstData[] burstData = BurstDataManager.E_Repulse;

            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, burstData, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1f, burstNum, 1f);
        }

        /// <summary>
        /// The write order (position, time, hits) must match the read order in
        /// ReadActivationPacket.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationTime();
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadHitPacket();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity entity = ClientManager.EByID[entityUID];

            Vector2 deltaPosition = entity.Position2D - ActivationPosition;
            float dist = (float)Math.Sqrt(deltaPosition.X * deltaPosition.X + deltaPosition.Y * deltaPosition.Y);

            // An entity exactly at the centre gets an arbitrary +X direction so that the
            // normalisation never divides by zero.
            if (dist == 0)
                deltaPosition = new Vector2(1, 0);
            else
                deltaPosition /= dist;

            // Linear falloff: Force × (1 − dist/Radius), scaled by the entity's
            // Mass.MaxReciprocal. For example, Force 1000, Radius 500 and dist 250 give 500 ×
            // MaxReciprocal. Max(0, …) keeps entities outside the radius from being pulled inward.
            float forceMag = Force * Math.Max(0, 1 - (dist / Radius)) * entity.Statistics.Mass.MaxReciprocal;

            // Uses NetworkActivationTime so the impulse is stamped with the activation time that
            // was sent in the packet.
            entity.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(deltaPosition.X * forceMag, deltaPosition.Y * forceMag), BuffManager.F_Medium, 1, 1);
        }

        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            Vector2 projDelta = projectile.Position - ActivationPosition;
            float dist = (float)Math.Sqrt(projDelta.X * projDelta.X + projDelta.Y * projDelta.Y);

            if (dist == 0)
                projDelta = new Vector2(1, 0);
            else
                projDelta /= dist;

            // Projectiles get a fifth of the force, divided by their mass. For example, Force 1000
            // at dist 0 gives 200 / Mass.
            float proj_force_mag = Force * .2f * Math.Max(0, 1 - (dist / Radius)) / projectile.Mass;
            projectile.ApplyAbruptImpulse(new Vector2(proj_force_mag * projDelta.X, proj_force_mag * projDelta.Y));
        }

        public override void OnFriendlyProjectileHit(Projectile projectile)
        {
            // Friendly projectiles are pushed exactly like enemy ones.
            OnEnemyProjectileHit(projectile);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float result = 0;

            // Lower piloting widens the radius the AI reacts to. For example, an
            // OneMinusSqrtPiloting of 0.3 gives 1.3 × Radius.
            float effectiveRadius = Radius * (1f + ai.OneMinusSqrtPiloting);

            // proximity to visible targets
            if (ai.TargetUID != 0 && ClientManager.EByID[ai.TargetUID].CanCollide == 1 && !ClientManager.EByID[ai.TargetUID].IsImmovable)
                result += Math.Max(0, 1 - ai.DistanceToTarget / effectiveRadius) * .8f * ai.ManueverResponseMultiplier();

            // proximity to non 'attack target' entities
            float bread = 0;
            // Adds the generic avoidance score for entities other than the attack target, with the
            // last argument passed as 0.
            result += AIShip.DoGenericAvoidanceLogic(this, ai, effectiveRadius, false, true, false, bread);

            return result;
        }

        public override Ability Clone()
        {
            return new Repulse(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                Radius, Force);
        }
    }
}
