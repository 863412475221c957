/*
 * Implements a melee assault ability that spawns a drill world object in front of the caster and
 * attaches a damaging gravity field to it. Local Activate places the object and records its UID in
 * SpawnUID, which WriteUniqueActivationData sends and ReadActivationPacket reads back. Remote
 * activation finds the same object through SpawnUID, so the packet must be read first and the
 * object must already exist in EByID. CreateField builds the field around the object, makes the
 * object copy its target's facing, dooms it for the field's duration and adds an attract sprite.
 * AI scoring rates how close the current target is to the predicted spawn point.
 */
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships;
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.WObjectAbilities
{
    public class TheDrill : Ability
    {
        /// <summary>
        /// Field radius is Scale + 6, and the AI's spawn-distance estimate uses Scale in place of
        /// the faction drill scale.
        /// </summary>
        public const float Scale = 60.0f;

        /// <summary>
        /// UID of the spawned drill object, set by Activate locally or by ReadActivationPacket
        /// remotely.
        /// </summary>
        public ushort SpawnUID;
        /// <summary>
        /// DamagePerTick is dealt every TickInterval by the field's damage effect; GravityMass goes
        /// to its gravity effect.
        /// </summary>
        public float Duration, 
                    GravityMass, 
                    TickInterval, 
                    DamagePerTick; 

        public TheDrill(string name, float duration, float gravityMass, float tickInterval, float damagePerTick, float cooldown,
            float energyCost, float heatCost, byte payload) : base(name, AbilityType.Assault, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, payload)
        {
            Duration = duration;
            GravityMass = gravityMass;
            TickInterval = tickInterval;
            DamagePerTick = damagePerTick;
            IsMeleeAbility = true;
        }

        private TheDrill(string name, float duration, float gravityMass, float tickInterval, float damagePerTick, float cooldown,
            float energyCost, float heatCost, byte payload, float globalCooldown, ushort id) : base(name, AbilityType.Assault, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, payload, globalCooldown, id)
        {
            Duration = duration;
            GravityMass = gravityMass;
            TickInterval = tickInterval;
            DamagePerTick = damagePerTick;
        }

        public override void Activate()
        {
            Entity shooter = ClientManager.EByID[OwnerUID];
            Vector2 spawnPos = new Vector2();
            // The spawn offset is the shooter's bounding radius plus the faction drill scale, so
            // the object starts just outside the shooter. For example, radius 40 and scale 60
            // place it 100 units along ActivationDirection.
            float spawnDistance = shooter.BoundingSphere.Radius + WObjectData.DrillData[shooter.Faction.Type].Scale;
            spawnPos.X = ActivationPosition.X + ActivationDirection.X * spawnDistance;
            spawnPos.Y = ActivationPosition.Y + ActivationDirection.Y * spawnDistance;
            WObject wobject = ClientManager.CreateAndAddWObject(spawnPos, Vector2.Zero, WObjectData.DrillData[shooter.Faction.Type], OwnerUID, shooter.Faction.Type, true, ActivationDirection);
            // SpawnUID is stored before base.Activate runs, and the field is created afterwards,
            // attached to the new object.
            SpawnUID = wobject.UID;
            base.Activate();
            CreateField(wobject, spawnPos, 1);
        }

        public override void ActivateRemote(float latency)
        {
            Entity target = ClientManager.EByID[SpawnUID];
            // Shortens the field by latency. For example, Duration 5 and EstimatedLatency 0.5 give
            // a ratio of 0.9, so the field lasts 4.5.
            CreateField(target, target.Position2D, 1 - (EstimatedLatency / Duration));
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            float fieldDuration = Duration * durationLeftRatio;
            // The field follows the animated target rather than a fixed position, with radius
            // Scale + 6 = 66.
            Field gravityField = new Field(FieldType.Gravity, true, false, OwnerUID, ID, fieldDuration, Scale + 6.0f, 1, target, null, null, null, Color.White, "grinder",
                new DamageFieldEffect(DamagePerTick, OwnerUID, ID, TickInterval, 1, 0, false),
                new GravityFieldEffect(GravityMass, 0, 1, 0, 0, 0, 0));
            ushort targetUID = target.GetUID();
            // Face mimicking is set only when the target is a WObject; other entity types skip it.
            WObject wobject = ClientManager.EByID[targetUID] as WObject;
            if(wobject != null)
                wobject.AttachedModel.MimicTargetFaceDirection = true;
            // Doom is applied with the drill object as both owner and effected entity, lasting
            // exactly as long as the field.
            BuffManager.Doom.Apply(targetUID, targetUID, fieldDuration, 0, 0);
            ClientManager.AddAnimatedSprite("attract", AnimationType.Pendulum, BlendType.Additive, new Color(120, 200, 225), 180, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, float.MaxValue, 3.5f, 3.5f, 0, 0, 0, 0, 0.02f, target);
            ClientManager.ActiveFields.AddLast(gravityField);
        }

        public override void WriteUniqueActivationData()
        {
            // Writes one ushort; ReadActivationPacket must read the same type in the same order.
            NetManager.Writer.Write(SpawnUID);
        }

        public override void ReadActivationPacket()
        {
            SpawnUID = NetManager.Reader.ReadUInt16();
        }

        /// <summary>
        /// With no target the score is 0.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID == 0)
                return 0.0f;
            Entity target = ClientManager.EByID[ai.TargetUID];
            Vector2 spawnPos = new Vector2();
            float spawnDistance = ai.BoundingSphere.Radius + Scale;
            spawnPos.X = ai.Position2D.X + ai.SimulationState.FaceDirection.X * spawnDistance;
            spawnPos.Y = ai.Position2D.Y + ai.SimulationState.FaceDirection.Y * spawnDistance;
            Vector2 distance = new Vector2();
            distance.X = target.Position2D.X - spawnPos.X;
            distance.Y = target.Position2D.Y - spawnPos.Y;
            float dist = distance.X * distance.X + distance.Y * distance.Y;
            // Score = 1 - dist² / (spawnDistance² * (2 - Piloting)). For example, spawnDistance
            // 100 and Piloting 1 give a denominator of 10000, so a target 50 away scores 0.75 and
            // one 100 or more away scores 0. Lower Piloting widens the range.
            return (float)Math.Max(0, 1 - dist / (spawnDistance * spawnDistance * (2 - ai.Piloting)));
        }

        public override Ability Clone()
        {
            // Uses the private constructor so GlobalCooldown and ID carry over to the copy.
            return new TheDrill(Name, Duration, GravityMass, TickInterval, DamagePerTick, Cooldown, EnergyCost, HeatCost, BasePayload, GlobalCooldown, ID);
        }
    }
}
