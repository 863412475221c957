/*
 * A passive that gives its owner energy over time through a field attached to the owner.
 * Activating it creates a field of Radius, with float.MaxValue as its duration, whose stat tick
 * effect adds EnergyPerTick energy every TickInterval, plus a cyan crosshair model on that field.
 * Instances built by the protected constructor listen for spawn events and activate themselves
 * when their locally controlled owner spawns; Dispose stops the listening.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class Battery : Ability
    {
        public float Radius;
        /// <summary>
        /// Energy granted on each tick of the field effect.
        /// </summary>
        public float EnergyPerTick;
        public float TickInterval;

        public Battery(string name,
                    AbilityType type,
                    AbilityAlignment alignment,
                    float cooldown,
                    float energyCost,
                    float heatCost,
                    float shieldCost,
                    float hullCost,
                    byte payload,
                    float radius,
                    float energyPerTick,
                    float tickInterval)
            : base(name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload)
        {
            Radius = radius;
            EnergyPerTick = energyPerTick;
            TickInterval = tickInterval;
        }

        protected Battery(string name,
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
            float energyPerTick,
            float tickInterval)
            : base(name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload,
                globalCooldown,
                id)
        {
            Radius = radius;
            EnergyPerTick = energyPerTick;
            TickInterval = tickInterval;
            // Instances from this constructor skip activation cost handling and may activate while
            // disabled.
            DoActivationCostLogic = false;
            DisabledActivateEnabled = true;
            // Subscribed only here, in the constructor Clone uses; Dispose removes the handler.
            EventSystem.EventManager.OnSpawn += OnSpawn;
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
            CreateField(ClientManager.EByID[OwnerUID], Vector2.Zero, 1f, 1f);
        }

        public override void CreateField(IAnimated target,
                                      Vector2 position,
                                      float durationLeftRatio,
                                      float radius = 1f)
        {
            // The field is attached to the owner entity and is given float.MaxValue as its
            // duration.
            Field field = new Field(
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
                new Fields.FieldEffects.StatTickFieldEffect(Gameplay.Items.StatType.Energy,
                    EnergyPerTick,
                    TickInterval,
                    0,
                    1,
                    OwnerUID,
                    true));
            // Added to the client's ActiveFields list.
            ClientManager.ActiveFields.AddLast(field);
            // The crosshair is sized to the field's Radius and also uses float.MaxValue as its
            // duration.
            ClientManager.AddAttachedModel(
                field, SimpleModelManager.CrossHair, new Color(0, 255, 255), BlendType.Additive, float.MaxValue, Radius, Radius, 1f, 0.1f, 0.1f, 1f, 0, 0, 0, 0, 0.01f, 0,
                1f, false, 0.35f);
        }

        public void OnSpawn(ushort spawnUID)
        {
            // Only the spawn of this ability's owner triggers activation, and only when that
            // entity is local.
            if (OwnerUID == spawnUID && ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                TryActivate(false);
            }
        }
        
        public override Ability Clone()
        {
            return new Battery(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Radius, EnergyPerTick, TickInterval);
        }

        public override void Dispose()
        {
            // Removing the handler stops a disposed ability from reacting to later spawns.
            EventSystem.EventManager.OnSpawn -= OnSpawn;
            base.Dispose();
        }
    }
}
