/*
 * Gives the owner a lasting aura that ticks heat within its radius in proportion to the owner's
 * own heat ratio. A crosshair model shows it, with opacity that follows the same ratio. When a
 * local owner spawns, the clone activates itself, and activation on each client, local or remote,
 * builds the field, effect and model. Both update paths then refresh the tick amount and opacity
 * every frame. Only clones made through Clone skip cost handling, may activate while disabled, and
 * are hooked to the spawn event.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Networking;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class HeatBleed : Ability
    {
        /// <summary>
        /// Radius of both the field and the crosshair model.
        /// </summary>
        public float Radius;
        /// <summary>
        /// Heat per tick at a full heat ratio.
        /// </summary>
        public float MaxHeatPerTick;
        public float TickInterval;

        /// <summary>
        /// Field, Effect and Model are set together in CreateField and cleared together once the
        /// field runs out; CommonUpdate does nothing while Field is null.
        /// </summary>
        private Field Field;
        private StatTickFieldEffect Effect;
        private AttachedModel Model;
        /// <summary>
        /// Current crosshair opacity, eased on each update rather than set directly.
        /// </summary>
        private float Alpha;

        public HeatBleed(string name, AbilityType type, AbilityAlignment alignment,
                              float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                              float radius, float maxHeatPerTick, float tickInterval)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            MaxHeatPerTick = maxHeatPerTick;
            TickInterval = tickInterval;
        }
        protected HeatBleed(string name, AbilityType type, AbilityAlignment alignment,
                                 float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                                 float globalCooldown, ushort id, float radius, float maxHeatPerTick, float tickInterval)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            MaxHeatPerTick = maxHeatPerTick;
            TickInterval = tickInterval;
            DoActivationCostLogic = false;
            DisabledActivateEnabled = true;
            EventManager.OnSpawn += new EventManager.UIDEvent(OnSpawn);
        }
        public override void Activate()
        {
            CommonActivate();
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        private void CommonActivate()
        {
            // Passes the owner entity as the field's target, with Vector2.Zero as the position.
            CreateField(ClientManager.EByID[OwnerUID], Vector2.Zero, 1f, 1f);
        }
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // The tick amount starts at 0 and is first set on the next update from the owner's
            // heat.
            Effect = new StatTickFieldEffect(StatType.Heat, 0f, TickInterval, 1, 0, 0, false);
            // A float.MaxValue duration keeps the field alive until something else ends it.
            Field = new Field(FieldType.Null, true, false, OwnerUID, (ushort)ID, float.MaxValue,
                                Radius, 1, ClientManager.EByID[OwnerUID], null, null, null, Color.White, "", Effect);
            ClientManager.ActiveFields.AddLast(Field);

            Model = ClientManager.AddAttachedModel(Field, SimpleModelManager.CrossHair, new Color(255, 50, 10),
                BlendType.Additive, float.MaxValue, Radius, Radius, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, .01f, 0f, 1f, false, .35f);
        }
        public override void UpdateLocalAbilityLogic()
        {
            CommonUpdate();
            base.UpdateLocalAbilityLogic();
        }
        public override void UpdateRemoteAbilityLogic()
        {
            CommonUpdate();
            base.UpdateRemoteAbilityLogic();
        }
        private void CommonUpdate()
        {
            if (Field != null)
            {
                // With MaxHeatPerTick 10 and the owner at 40% heat, each tick applies 4.
                Effect.TickAmount = MaxHeatPerTick * ClientManager.EByID[OwnerUID].Statistics.Heat.CurrentRatio;
                // Opacity eases toward half the heat ratio at rate 0.1, so a full heat bar aims at
                // 0.5.
                MathUtil.Ease(ref Alpha, ClientManager.EByID[OwnerUID].Statistics.Heat.CurrentRatio * .5f, .1f);
                Model.AlphaStart = Alpha;
                Model.AlphaEnd = Alpha;
                // Dropping the references lets a later activation build fresh ones, and updates
                // skip until then.
                if (Field.DurationLeft <= 0)
                {
                    Effect = null;
                    Field = null;
                    Model = null;
                }
            }

        }
        public void OnSpawn(ushort spawnUID)
        {
            // Only the client where the owner is local triggers activation; other clients build
            // the field in ActivateRemote.
            if (OwnerUID == spawnUID && ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                TryActivate(false);
            }
        }
        public override Ability Clone()
        {
            return new HeatBleed(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Radius, MaxHeatPerTick, TickInterval);
        }
        public override void Dispose()
        {
            EventManager.OnSpawn -= new EventManager.UIDEvent(OnSpawn);
            base.Dispose();
        }
    }
}
