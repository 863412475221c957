/*
 * Pushes enemy ships and enemy projectiles away from a point, with a push that weakens linearly
 * toward the edge of a circle. On the local client, Activate runs two circle queries that fill the
 * ability's hit lists, passes them to the hit logic, writes a network packet and clears the lists,
 * then plays a burst and a sound. Remote clients replay only the burst and sound. OnEnemyHit and
 * OnEnemyProjectileHit compute each push, and the AI scores the ability by running the same kind
 * of queries.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using System;
using System.Linq;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    public class BaseHubRepulse : Ability
    {
        /// <summary>
        /// Radius of the push circle, used for the queries, the falloff and the burst size; the
        /// push reaches zero at this distance.
        /// </summary>
        public float Radius;
        /// <summary>
        /// Peak push strength, given in full only at the activation point itself.
        /// </summary>
        public float Force;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="alignment"></param>
        /// <param name="cooldown"></param>
        /// <param name="energyCost"></param>
        /// <param name="heatCost"></param>
        /// <param name="shieldCost"></param>
        /// <param name="hullCost"></param>
        /// <param name="payload"></param>
        public BaseHubRepulse(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
                            float heatCost, float shieldCost, float hullCost, byte payload, float radius, float force) : 
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            Force = force;

            WritesRelativeHitPositions = true;
            IsImpulseAbility = true;
        }


        /// <summary>
        /// Clone constructor
        /// </summary>
        protected BaseHubRepulse(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
                            float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float radius, float force) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            Force = force;
        }


        public override void Activate()
        {
            // Fills the enemy entity hit list; its entries must be handled and written before
            // ClearHitLists below empties them.
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, false);

            // Fills the enemy projectile hit list over the same circle.
            ClientManager.GetEnemyProjectileCircleCollisions(this, ActivationPosition, Radius, true, false, true);

            DoLocalHitLogic();
            WriteActivationPacket();
            // Clearing here leaves the shared hit lists empty for the next query, such as the AI
            // scoring in ShouldActivateUniqueLogic.
            ClearHitLists();

            int factionValue = 1;
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_Repulse, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1f, factionValue);
            AudioManager.PlaySound3D(SBType.Ability, "repel", ActivationPosition, 1f);
        }

        /// <summary>
        /// Remote copies only play the effect; position, time and hits come from
        /// ReadActivationPacket.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            int factionValue = 1;
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_Repulse, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1f, factionValue);
            AudioManager.PlaySound3D(SBType.Ability, "repel", ActivationPosition, 1f);
        }

        /// <summary>
        /// Written in the same order that ReadActivationPacket reads them: position, time, then
        /// hits. Changing one order without the other misreads the packet.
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
            Entity target = ClientManager.EByID[entityUID];

            Vector2 direction = target.Position2D - ActivationPosition;
            float distance = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);
            // A target exactly on the activation point gets a fixed +X direction, which avoids
            // dividing by zero.
            if (distance == 0)
                direction = new Vector2(1, 0);
            else
                direction /= distance;

            // Linear falloff scaled by the target's reciprocal mass. With Force 1000, Radius 500
            // and distance 250, the factor is 0.5, giving 500 times MaxReciprocal. At or beyond
            // Radius, Math.Max clamps the push to 0.
            float force = Force * Math.Max(0, (1 - distance / Radius)) * target.Statistics.Mass.MaxReciprocal;

            //An abrupt impulse will limit the networking error because the local smoothing doesn't take many frames to compute
            target.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(direction.X * force, direction.Y * force), BuffManager.F_Medium, 1, 1);
        }

        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            Vector2 direction = projectile.Position - ActivationPosition;
            float distance = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);
            if (distance == 0)
                direction = new Vector2(1, 0);
            else
                direction /= distance;

            // Projectiles get a fifth of the entity push, divided by their mass. For example,
            // Force 1000, Radius 500, distance 250 and mass 2 give 1000 * 0.2 * 0.5 / 2 = 50.
            float force = Force * 0.2f * Math.Max(0, (1 - distance / Radius)) / projectile.Mass;
            projectile.ApplyAbruptImpulse(new Vector2(force * direction.X, force * direction.Y));
        }


        /// <summary>
        /// This should return a float between 0 and 1 that represent how viable this ability is.
        /// A 0 means that this ability should not be used at all. 1 means it's a great idea to use it. There is no upper bound.
        /// </summary>
        /// <returns></returns>
        public override float ShouldActivateUniqueLogic(CydeTia.Gameplay.Entities.Ships.AIShips.AIShip ai)
        {
            float val = 0;

            // Enemy ships count only within 57.5% of Radius, so the AI waits until they are well
            // inside the push, while projectiles count over the whole circle.
            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, Radius * 0.575f, true, false);
            ClientManager.GetEnemyProjectileCircleCollisions(this, ai.Position2D, Radius, true, false, false);
            // The score is a plain count, so two ships and three projectiles give 5, well above 1.
            val = HitEnemyEntityUIDs.Count + HitEnemyProjectiles.Count;
            ClearHitLists();

            //Basically we want to make sure to only use this when it's useful
            return val;
        }


        public override Ability Clone()
        {
            // Passes the current cooldown, global cooldown and ID through the protected
            // constructor, so the copy keeps them along with Radius and Force.
            return new BaseHubRepulse(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Radius, Force);
        }
    }
}
