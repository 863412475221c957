/*
 * Places a field at the activation position that gives enemies inside it the Fragility buff for as
 * long as the field lasts. A local activation creates the field and processes hits. Each local
 * update then repeats the hit check, writes a tick hit packet and clears the hit lists. Remote
 * clients build the same field from the activation packet, with its duration shortened by latency.
 * Field is dropped once its DurationLeft runs out. While no field is held, OnEnemyHit falls back
 * to the full Duration minus latency.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Util;
using CydeTia.GUI;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class FragilityField : Ability
    {
        public const float DamageAmplifyAmount = 1f;

        public float Duration;
        public float Radius;
        /// <summary>
        /// The live field. It is null before activation and after expiry, and it is handed to a new
        /// owner's copy in SpecialCaseTransferLogic.
        /// </summary>
        public Field Field;

        public FragilityField(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float duration, float radius) 
            : base(name, 
            type, 
            alignment, 
            cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
            Radius = radius;
        }

        protected FragilityField(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float duration, float radius) 
            : base(name, 
            type, 
            alignment, 
            cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
            Radius = radius;
        }

        public override void Activate()
        {
            // A ratio of 1 gives the field its full Duration.
            CreateField(null, ActivationPosition, 1);
            
            DoLocalHitLogic();
            base.Activate();
            // Hit lists are cleared only after base.Activate, so this activation's hits are still
            // present while it runs.
            ClearHitLists();
        }

        public override void ActivateRemote(float latency)
        {
            // The ratio removes the time lost to latency: with Duration 8 and latency 0.2 it is
            // 0.975, and the field lasts 7.8 seconds.
            CreateField(null, ActivationPosition, 1 - EstimatedLatency / Duration);
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Each tick gathers hits, sends them, and then clears them, so every packet carries
            // only that tick's hits.
            DoLocalHitLogic();
            WriteTickHitPacket();
            ClearHitLists();
            base.UpdateLocalAbilityLogic();
            CommonUpdate();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            base.UpdateRemoteAbilityLogic();
            CommonUpdate();
        }

        private void CommonUpdate()
        {
            if (Field != null && Field.DurationLeft <= 0)
            {
                Field = null;
            }
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            float dur = Duration - EstimatedLatency;
            if (Field != null)
            {
                // While the field exists, the buff ends together with it rather than lasting a
                // full Duration.
                dur = Field.DurationLeft;
            }
            Buff b = BuffManager.S_Fragility.Apply(OwnerUID, entityUID, dur, 0, 0);
            // The looping sound is attached to the buff and is played only for manned targets.
            if (ClientManager.EByID[entityUID].IsManned())
            {
                AudioManager.PlaySmartSound3D(SBType.Loop, "blackThorn", b, 1);
            }
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadHitPacket();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                // The search radius grows as piloting skill falls: a OneMinusPiloting of 0.5
                // searches 1.5 times Radius. This check runs only when the AI has a target.
                ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, Radius * (1 + ai.OneMinusPiloting), false, true);
                FilterOutPriority(HitEnemyEntityUIDs, 0.01f);
                // Each enemy that survives filtering adds 0.25, so three enemies give a priority
                // of 0.75.
                float prio = HitEnemyEntityUIDs.Count * 0.25f;
                // The shared hit list is emptied so these trial hits cannot leak into real hit
                // processing.
                HitEnemyEntityUIDs.Clear();
                return prio;
            }
            
            return 0f;
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // The cone and the field tint use the owner's faction colours. The field's length is
            // Duration scaled by durationLeftRatio.
            Field = new Field(FieldType.Null, true, false, OwnerUID, ID, Duration * durationLeftRatio, Radius, 0, position, new Cone(1, ConeDataManager.FragilityField, ClientManager.EByID[OwnerUID].Faction.BrightTintV4), null, null, ClientManager.EByID[OwnerUID].Faction.Tint, "blackThorn", new AbilityFieldEffect(this, 1, 0.05f, 1, 0, 0, 0));
            // A crosshair model sized to Radius is attached to the field for the field's whole
            // Duration.
            ClientManager.AddAttachedModel(Field, SimpleModelManager.CrossHair, ClientManager.EByID[OwnerUID].Faction.BrightTint, BlendType.Additive, Field.Duration, Radius, Radius, 1, 1, 0, 1, 0, 0, 0, 0, 0.0125f, 0, 1, false, 0.35f);
            // The field only takes effect once it is registered in ClientManager.ActiveFields.
            ClientManager.ActiveFields.AddLast(Field);
        }

        public override Ability Clone()
        {
            return new FragilityField(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration, Radius);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            // The new copy takes over the original's field so that expiry tracking and buff timing
            // continue after the transfer.
            FragilityField ff = originalAbility as FragilityField;
            Field = ff.Field;
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
    }
}
