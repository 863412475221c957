/*
 * Implements an area ability that creates a friction field at the activation position for a set
 * duration. Locally the field gets the full duration, and remote clients shorten it by the
 * estimated latency. Creating the field also adds a distortion emitter and a particle burst. Only
 * the activation position is networked. The AI rating favours casting when the owner's motion
 * heads toward the point one Radius ahead toward its target, plus a generic avoidance term.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Interfaces;
using CydeTia.Util;
namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    #region DampeningRing
    public class DampeningRing : Ability
    {
        /// <summary>
        /// Field radius; it also scales the distortion emitter and the burst.
        /// </summary>
        public float Radius;
        /// <summary>
        /// Passed to the field's FrictionFieldEffect.
        /// </summary>
        public float Friction;
        public float Duration;
        /// <summary>
        /// Copied onto the field's EdgeThickness.
        /// </summary>
        public float EdgeThickness;
        public DampeningRing
            (string name, AbilityType type, AbilityAlignment alignment,
            float radius, float duration, float friction, float edgeThickness, 
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Radius = radius;
            Friction = friction;
            Duration = duration;
            EdgeThickness = edgeThickness;
            // The clone constructor does not set IsAEAbility.
            IsAEAbility = true;
        }
        private DampeningRing
            (string name, AbilityType type, AbilityAlignment alignment,
            float radius, float duration, float friction, float edgeThickness,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Radius = radius;
            Friction = friction;
            Duration = duration;
            EdgeThickness = edgeThickness;
        }
        public override void Activate()
        {
            // The field is created before base.Activate runs.
            CreateField(null, ActivationPosition, 1f, 1f);
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            // Shortens the field by the elapsed latency. Example: Duration 8 and latency 0.2 give
            // a ratio of 0.975, so the field lasts 7.8.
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
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            // A static temporary emitter at ActivationPosition that lives as long as the field.
            TempEmitter uniqueEmitter = ParticleCreator.AddStaticTempEmitter(
                EmitterManager.C_Overheat,
                Duration * durationLeftRatio,
                TempEmitterDataManager.Overheat, Color.White, ref ActivationPosition);
            uniqueEmitter.Emitter.BlendType = Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Distortion;
            // Fixed particle size, zero start velocity and matching start/end emission rates keep
            // the effect stationary and steady. Its footprint is then set by the multipliers
            // below.
            uniqueEmitter.Data.StartSizeMin = 1f;
            uniqueEmitter.Data.StartSizeMax = 1f;
            uniqueEmitter.Data.StartVelocityMin = 0f;
            uniqueEmitter.Data.StartVelocityMax = 0f;
            // Halves the final-scale range taken from the overheat emitter data.
            uniqueEmitter.Data.StartFinalScaleMin *= 0.5f;
            uniqueEmitter.Data.StartFinalScaleMax *= 0.5f;
            uniqueEmitter.Data.EndMsPerEmissionMin = uniqueEmitter.Data.StartMsPerEmissionMin;
            uniqueEmitter.Data.EndMsPerEmissionMax = uniqueEmitter.Data.StartMsPerEmissionMax;
            uniqueEmitter.Data.EndSizeMin = 1f;
            uniqueEmitter.Data.EndSizeMax = 1f;
            float useRadius = Radius;
            // Size scales directly with Radius and scale with 15% of it, so larger rings get a
            // larger distortion.
            uniqueEmitter.Emitter.SizeMultiplier = useRadius;
            uniqueEmitter.Emitter.ScaleMultiplier = useRadius * 0.15f;
            uniqueEmitter.Emitter.VelocityMultiplier = 0f;

            // FieldType.Null with one FrictionFieldEffect; the field's duration matches the
            // emitter's.
            Field denseField = new Field(FieldType.Null, false, true,
                OwnerUID, ID, Duration * durationLeftRatio, Radius, 0, position,
                null, null, null, Color.White, "dampeningRing",
                new FieldEffect[] { new FrictionFieldEffect(Friction, 0f, 1, 1, 0, 0) });
            denseField.EdgeThickness = EdgeThickness;
            // Registering the field in ActiveFields is what makes it live; the local reference
            // isn't kept.
            ClientManager.ActiveFields.AddLast(denseField);
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_SpiralShot[0],
                ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, Duration * durationLeftRatio, 0, 1f, false);
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float quality = 0f;
            // Scores only a target that exists, can collide and can be moved.
            if (ai.TargetUID != 0 && ClientManager.EByID[ai.TargetUID].CanCollide == 1 && !ClientManager.EByID[ai.TargetUID].IsImmovable)
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                // Point one Radius ahead of the AI toward its target, where the ring would cover
                // the target.
                Vector2 projectiedPosition = ai.Position2D + ai.NormalizedVectorToTarget * Radius;
                Vector2 difference = projectiedPosition - owner.Position2D;
                float len = (float)Math.Sqrt(difference.X * difference.X + difference.Y * difference.Y) + MathUtil.Epsilon;
                difference.X /= len;
                difference.Y /= len;

                // Dot product of the owner's velocity direction with the unit vector toward that
                // point: positive when moving toward it, negative when moving away.
                float xy = (owner.VelocityDirection.X * difference.X + owner.VelocityDirection.Y * difference.Y);
                // Closer points score higher. Example: len equal to Radius/4 gives 1 - sqrt(0.25)
                // = 0.5, times xy. Once len reaches Radius, the term is 0.
                quality += (1f - (float)Math.Pow(Math.Min(1f, len / Radius ), .5f)) * xy;
            }
            // The avoidance term is added in every case, with a 150-unit margin beyond Radius.
            quality += AIShip.DoGenericAvoidanceLogic(this, ai, Radius + 150, false, true, false, 1f);
            return quality;
        }
        public override Ability Clone()
        {
            return new DampeningRing(Name, Type, Alignment, Radius, Duration, Friction, EdgeThickness, 
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
    #endregion
}
