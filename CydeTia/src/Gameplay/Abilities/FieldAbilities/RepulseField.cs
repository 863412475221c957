/*
 * Places a repelling gravity field at the activation position for a fixed duration, pulling
 * against entities with the negated Mass. Local activation builds the field at full duration and
 * then runs the base activation, while a remote activation shortens the field by the estimated
 * latency. Only the activation position travels in the activation packet, written and read
 * symmetrically. Radius is derived from Mass in the public constructor and copied as-is by Clone.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    #region Class: RepulseField

    public class RepulseField : Ability
    {
        #region Properties
        public float Duration;
        public float Mass;
        public float Radius;
        #endregion

        #region Initialization
        public RepulseField(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float duration, float mass)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
            Mass = mass;
            // Radius grows with the square root of mass, e.g. mass 120 gives sqrt(120 / 1.2) = 10.
            Radius = (float)Math.Sqrt(mass / 1.2f);
        }

        /// <summary>
        /// Used by Clone, so the already derived radius is carried over instead of being recomputed
        /// from mass.
        /// </summary>
        protected RepulseField(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float duration, float mass, float radius)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
            Mass = mass;
            Radius = radius;
        }
        #endregion

        #region Abstract Methods
        public override void Activate()
        {
            CreateField(null, ActivationPosition, 1);
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote copies start partway through so they end at about the same time as the
            // caster's, e.g. Duration 5 and EstimatedLatency 0.5 give a ratio of 0.9, or 4.5
            // seconds left.
            CreateField(null, ActivationPosition, 1 - EstimatedLatency / Duration);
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
            // The AI avoidance radius scales with the pilot's SqrtPiloting, so better pilots keep
            // further from the field.
            return AIShip.DoGenericAvoidanceLogic(this, ai, Radius * ai.SqrtPiloting);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // The effect is given -Mass, which turns the gravity field into a push rather than a
            // pull, and its lifetime is Duration scaled by the remaining ratio.
            var field = new Field(FieldType.Gravity, false, false, OwnerUID, ID,
                Duration * durationLeftRatio,
                Radius, 0,
                position,
                new Cone(1f, ConeDataManager.RepulseField), EmitterManager.C_SageSparkle, TempEmitterDataManager.RepulseField, ClientManager.EByID[OwnerUID].Faction.BrightTint, "gravRepel",
                new GravityFieldEffect(-Mass, 0, 1, 1, 0, 0));
            field.Emitter.Emitter.FadeInPower = 0.5f;
            // The field takes effect only once it is in the client's active field list.
            ClientManager.ActiveFields.AddLast(field);
        }

        public override Ability Clone()
        {
            return new RepulseField(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost,
                HullCost, MaxPayload, GlobalCooldown, ID, Duration, Mass, Radius);
        }
        #endregion
    }
    #endregion Class: RepulseField
}
