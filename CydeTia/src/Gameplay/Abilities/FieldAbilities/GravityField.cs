/*
 * Implements an ability that spawns a gravity field at the activation position for a set duration.
 * The field's radius is derived from its mass. Locally the field runs its full duration, and
 * remote clients receive only the position and shorten the duration by the estimated latency. The
 * AI rating favours casting close to its target and with more friendly projectiles within Radius.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;
namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    #region GravityField
    public class GravityField : Ability
    {
        public float Duration;
        public float Mass;
        public float Radius;
        public GravityField(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, 
            byte payload, float duration, float mass)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
            Mass = mass;
            // Radius grows with the square root of mass. Example: mass 1200 gives sqrt(1000) ≈
            // 31.6, and quadrupling mass doubles the radius.
            Radius = (float)Math.Sqrt((double)(mass / 1.2f));
        }
        /// <summary>
        /// Takes radius directly so clones keep the stored value instead of recomputing it.
        /// </summary>
        protected GravityField(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, 
            byte payload, float globalCooldown, ushort id, float duration, float mass, float radius)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
            Mass = mass;
            Radius = radius;
        }
        public override void Activate()
        {
            // The field is created before base.Activate runs.
            CreateField(null, ActivationPosition, 1f, 1f);
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            // Example: Duration 10 and latency 0.5 give a ratio of 0.95, so the field lasts 9.5.
            CreateField(null, ActivationPosition, 1f - EstimatedLatency / Duration, 1f);
        }
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                // Clears first so the projectile count covers only this query.
                ClearHitLists();
                ClientManager.GetFriendlyProjectileCircleCollisions(this, ai.Position2D, Radius, true, true, true);
                // Closeness times projectile weight times manoeuvre response. Example: distance
                // 0.36·Radius gives 0.8, and 3 projectiles give 2, so the rating is 1.6 times the
                // multiplier. At or beyond Radius the rating is 0.
                return (float)Math.Sqrt(Math.Max(0f, 1f - ai.DistanceToTarget / Radius)) *
                    ((HitFriendlyProjectiles.Count + 1) * 0.5f) * ai.ManueverResponseMultiplier();
            }
            return 0f;
        }
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            // Gravity field with a cone visual, sparkle emitter and one GravityFieldEffect driven
            // by Mass, tinted with the owner's faction colour.
            Field gField = new Field(
                FieldType.Gravity, false, false, OwnerUID, ID,
                Duration * durationLeftRatio, Radius, 0, position,
                new Cone(1f, ConeDataManager.GravityFieldHeavy),
                EmitterManager.C_SageSparkle, TempEmitterDataManager.GravityField,
                ClientManager.EByID[OwnerUID].Faction.BrightTint, "grav1",
                new FieldEffect[] { new GravityFieldEffect(Mass, 0f, 1, 1, 0, 1, 0) });
            // Overrides the emitter blend to additive after construction.
            gField.Emitter.Emitter.BlendType = BlendType.Additive;
            // Adding to ActiveFields makes the field live.
            ClientManager.ActiveFields.AddLast(gField);
        }
        public override Ability Clone()
        {
            return new GravityField(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, 
                GlobalCooldown, ID, Duration, Mass, Radius);
        }
    }
    #endregion
}
