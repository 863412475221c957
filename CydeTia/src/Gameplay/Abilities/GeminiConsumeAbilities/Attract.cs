/*
 * Consumes beacons on targets to place gravity fields on them. For each entity in BeaconTargets,
 * DoBeaconHitLogic creates a gravity field that follows that entity and plays a sound at its
 * position. The field's length comes from the entity's BeaconTargets value and MaxDuration. The AI
 * scores the ability by counting friendly projectiles near its target.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Util;
using CydeTia.GUI;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
    public class Attract : GeminiConsumeAbility
    {
        public float MaxDuration;
        /// <summary>
        /// Passed as the strength of each field's GravityFieldEffect.
        /// </summary>
        public float GravityForce;

        public Attract(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float range, float maxDuration, float gravityForce)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
        {
            MaxDuration = maxDuration;
            GravityForce = gravityForce;
        }

        protected Attract(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float range, float maxDuration, float gravityForce)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, range, id)
        {
            MaxDuration = maxDuration;
            GravityForce = gravityForce;
        }

        protected override void DoBeaconHitLogic()
        {
            foreach (ushort id in BeaconTargets.Keys)
            {
                // The ratio is the stored value times 0.25 minus latency, and it is later
                // multiplied by MaxDuration. A value of 4 with latency 0.1 gives a ratio of 0.9,
                // so a MaxDuration of 6 yields a 5.4-second field. The position is zero because
                // the field follows the target.
                CreateField(ClientManager.EByID[id], Vector2.Zero, BeaconTargets[id] * 0.25f - EstimatedLatency);
                AudioManager.PlaySound3D(SBType.Ability, "flashUp", ClientManager.EByID[id].Position2D, 1);
            }
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // The field radius is fixed at 300, and the radius parameter plays no part.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Gravity, false, false, OwnerUID, ID, MaxDuration * durationLeftRatio, 300, 0, target, new Cone(1, ConeDataManager.AbsorbTime), null, null, Color.White, "attract", new GravityFieldEffect(GravityForce, 0, 0, 0, 0, 1, 0)));
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float prio = 0;

            // Scoring happens only for an aggressive AI that has a target.
            if (ai.TargetUID != 0 && ai.ActiveStrategy == AIStrategy.Aggressive)
            {
                // The search radius is 250 times (2 - PilotingSquared): 250 at a PilotingSquared
                // of 1 and 500 at 0.
                ClientManager.GetFriendlyProjectileCircleCollisions(this, ClientManager.EByID[ai.TargetUID].Position2D, 250 * (2 - ai.PilotingSquared), true, true, true);
                // Example: 2 beacons and 4 projectiles give 2 × 0.125 × 4 = 1.0. With no beacons,
                // the priority is 0.
                prio = ai.NumBeacons * 0.125f * HitFriendlyProjectiles.Count;
                // The shared projectile list is cleared so this trial query leaves nothing behind.
                HitFriendlyProjectiles.Clear();
            }

            return prio;
        }

        public override Ability Clone()
        {
            return new Attract(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range, MaxDuration, GravityForce);
        }
    }
}
