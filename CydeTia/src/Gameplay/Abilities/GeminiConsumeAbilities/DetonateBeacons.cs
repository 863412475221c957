/*
 * Detonates Gemini beacons. BeaconTargets maps each marked target's UID to its beacon count, which
 * scales the blast. For each target, a circle query gathers the enemies around it. Each enemy
 * takes damage in proportion to the beacon count, and the blast then spawns implode bursts, an IA
 * node carrying four looping sprites, and a sound. AI scoring runs the same query with a radius
 * widened by poor piloting and sums the hits, weighted by beacon count.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
    public class DetonateBeacons : GeminiConsumeAbility
    {
        /// <summary>
        /// Per-beacon amount. Both this and RadiusPerBeacon are multiplied by the beacon count on
        /// each target.
        /// </summary>
        public float DamagePerBeacon;
        public float RadiusPerBeacon;

        public DetonateBeacons(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte payload, float range, float damagePerBeacon, float radiusPerBeacon)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
        {
            DamagePerBeacon = damagePerBeacon;
            RadiusPerBeacon = radiusPerBeacon;
            // Only the public constructor marks the ability as area-effect.
            IsAEAbility = true;
        }

        protected DetonateBeacons(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte payload, float globalCooldown, ushort id, float range, float damagePerBeacon, float radiusPerBeacon)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, range, id)
        {
            DamagePerBeacon = damagePerBeacon;
            RadiusPerBeacon = radiusPerBeacon;
        }

        protected override void DoBeaconHitLogic()
        {
            // The owner's faction tint is read once and reused for every blast's sparks and
            // sprites.
            Color c = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            float damage, radius;
            Vector2 position;
            int i;
            IANode ianode;
            foreach (var targetUID in BeaconTargets.Keys)
            {
                position = ClientManager.EByID[targetUID].Position2D;
                // For example, 3 beacons with a RadiusPerBeacon of 50 give a blast radius of 150.
                radius = BeaconTargets[targetUID] * RadiusPerBeacon;
                // The query fills HitEnemyEntityUIDs with the enemies inside the circle around
                // this target.
                ClientManager.GetEnemyCircleCollisions(this, position, radius, 
                    true, true);
                // Continuing the example, a DamagePerBeacon of 20 on 3 beacons deals 60 to each
                // enemy caught.
                damage = DamagePerBeacon * BeaconTargets[targetUID];
                // The loop walks backward so that RemoveAt leaves the unvisited indices in place.
                // It also leaves the list empty for the next target's query.
                for (i = HitEnemyEntityUIDs.Count - 1; i >= 0; i--)
                {
                    // The damage direction is the vector from the victim toward the blast center.
                    ClientManager.EByID[HitEnemyEntityUIDs[i]].DealDirectDamage(this, damage, OwnerUID,
                        position - ClientManager.EByID[HitEnemyEntityUIDs[i]].Position2D);
                    HitEnemyEntityUIDs.RemoveAt(i);
                }

                // The distortion ring is drawn 7.5% larger than the damage radius. The last
                // argument grows by .2 per beacon.
                ParticleCreator.Burst(position, Vector2.Zero, BurstDataManager.E_DistortImplodeRing,
                    Color.White, radius * 1.075f, 1f, 0, .2f * BeaconTargets[targetUID]);
                ParticleCreator.Burst(position, Vector2.Zero, BurstDataManager.E_SparkImplode,
                    c, radius * .09f, 1f, 1, .2f * BeaconTargets[targetUID]);

                // The IA node marks the blast area, and each of the following sprites is attached
                // to it.
                ianode = ClientManager.AddIANode(position, Vector2.Zero, Vector2.Zero, radius, 1f);
                ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop,
                    BlendType.Additive, c, 255, ref TDManager.Identity, 0f,
                    ref TDManager.AlphaZeroQuickRotate, 1f, 0f, 1, 1f, 0f, 0f, 0f, 0f, 0f,
                    ianode, 0);
                ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop,
                    BlendType.Additive, c, 255, ref TDManager.Identity, 0f,
                    ref TDManager.AlphaZeroQuickRotate, 1f, 0f, 1, 1f, 0f, 0f, 0f, 0f, 0f,
                    ianode, 0);
                ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop,
                    BlendType.Additive, c, 255, ref TDManager.Identity, 0f,
                    ref TDManager.AlphaZeroNegQuickRotate, 1f, 0f, 1, 1f, 0f, 0f, 0f, 0f, 0f,
                    ianode, 0);
                // The reload reticle is drawn at a quarter scale, inside the other sprites.
                ClientManager.AddAnimatedSprite("reloadReticleInside", AnimationType.Loop,
                    BlendType.Additive, c, 255, ref TDManager.Identity, 0f,
                    ref TDManager.AlphaZeroQuickRotate, 1f, 0f, .25f, .25f, 0f, 0f, 0f, 0f, 0f,
                    ianode, 0);

                AudioManager.PlaySound3D(SBType.Explosion, "detonateGeminiBeacons", position);
            }
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // The score sums over every beaconed target and is 0 when there are no beacons.
            var ans = 0f;
            Entity target;
            foreach (var i in BeaconTargets.Keys)
            {
                target = ClientManager.EByID[i];
                // Weaker piloting widens the probe. For example, a OneMinusPiloting of 0.2 checks
                // 1.2 times the real blast radius.
                ClientManager.GetEnemyCircleCollisions(this, target.Position2D, RadiusPerBeacon * BeaconTargets[i] * (1 + ai.OneMinusPiloting), 
                    true, true);
                // Each enemy in range adds .25 per beacon. For example, 2 enemies near a 3-beacon
                // target add 1.5.
                ans += HitEnemyEntityUIDs.Count * BeaconTargets[i] * .25f;
                // Clearing the list keeps one target's hits from being counted again for the next.
                HitEnemyEntityUIDs.Clear();
            }
            return ans;
        }

        public override Ability Clone()
        {
            // Clone copies the per-beacon values and Range through the protected constructor.
            return new DetonateBeacons(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, ID, Range, DamagePerBeacon, RadiusPerBeacon);
        }
    }
}
