/*
 * A passive ability that surrounds its owner with a healing field. Each activation builds a Field
 * carrying a HealFieldEffect sized by Radius and lays a green crosshair model over it. Activation
 * comes from the spawn event, and only instances made by the protected constructor (the one Clone
 * uses) subscribe to it. Local activation also runs the base Activate, while remote activation
 * only rebuilds the field. Dispose removes the spawn handler.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class SupportSystems : Ability
    {
        /// <summary>
        /// Radius sizes both the field and its crosshair model; HealPerTick and TickInterval go
        /// unchanged to the HealFieldEffect.
        /// </summary>
        public float Radius;
        public float HealPerTick;
        public float TickInterval;

        /// <summary>
        /// Template constructor: it stores the healing settings but neither subscribes to spawns
        /// nor changes the cost flags, so only clones built by Clone activate themselves on spawn.
        /// </summary>
        public SupportSystems(
            string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte payload,
            float radius,
            float healPerTick,
            float tickInterval
            )
            : base(
                name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload
            )
        {
            Radius = radius;
            HealPerTick = healPerTick;
            TickInterval = tickInterval;
        }

        protected SupportSystems(
            string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte payload,
            float globalCooldown,
            ushort id,
            float radius,
            float healPerTick,
            float tickInterval
            )
            : base(
                name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload,
                globalCooldown,
                id
            )
        {
            Radius = radius;
            HealPerTick = healPerTick;
            TickInterval = tickInterval;
            // Turns off the base class's activation cost logic and sets DisabledActivateEnabled,
            // both read by code outside this class.
            DoActivationCostLogic = false;
            DisabledActivateEnabled = true;
            // Removed again in Dispose; until then this instance receives every spawn event, not
            // just its owner's.
            EventManager.OnSpawn += OnSpawn;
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
            CreateField(ClientManager.EByID[OwnerUID], Vector2.Zero, 1.0f, 1.0f);
        }

        /// <summary>
        /// The target, position, ratio and radius arguments are not read: the field always gets the
        /// owner's entity and this ability's Radius.
        /// </summary>
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1.0f)
        {
            Field p_Field = new Field(
                    FieldType.Null,
                    true,
                    false,
                    OwnerUID,
                    ID,
                    float.MaxValue,
                    Radius,
                    1,
                    ClientManager.EByID[OwnerUID],
                    null,
                    null,
                    null,
                    Color.White,
                    "",
                new HealFieldEffect(
                        HealPerTick,
                        OwnerUID,
                        ID,
                        TickInterval,
                        false
                    )
                );

            // After joining the client's active field list, the field gets a crosshair model
            // scaled by the same Radius, with float.MaxValue passed to both the field and the
            // model.
            ClientManager.ActiveFields.AddLast(p_Field);
            ClientManager.AddAttachedModel(p_Field, SimpleModelManager.CrossHair, DrawUtil.TargetReticleGreen, BlendType.Additive, float.MaxValue, Radius, Radius, 1.0f, 0.1f, 0.1f, 1.0f, 0, 0, 0, 0, 0.01f, 0, 1.0f, false);
        }

        public void OnSpawn(ushort spawnUID)
        {
            // The owner check narrows spawns to this ability's entity, and IsLocal == 1 restricts
            // activation to a locally controlled owner.
            if (OwnerUID == spawnUID && ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                TryActivate(false);
            }
        }

        public override Ability Clone()
        {
            // Going through the protected constructor keeps ID and GlobalCooldown and makes the
            // copy subscribe to spawns.
            return new SupportSystems(
                Name,
                Type,
                Alignment,
                Cooldown,
                EnergyCost,
                HeatCost,
                ShieldCost,
                HullCost,
                MaxPayload,
                GlobalCooldown,
                ID,
                Radius,
                HealPerTick,
                TickInterval
            );
        }

        public override void Dispose()
        {
            EventManager.OnSpawn -= OnSpawn;
            base.Dispose();
        }
    }
}
