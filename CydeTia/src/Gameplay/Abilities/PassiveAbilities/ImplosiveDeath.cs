/*
 * When the local owner dies, forces this ability to activate and drops a gravity field at the
 * activation position. Only that position is sent to other clients, which build the same field
 * shortened by latency. It also shortens the remaining cooldown of the owner's non-hostile
 * mass-emitter field abilities whenever an activation event for one of them fires. Clones made
 * through Clone skip cost handling and hook the death and activation events, and Dispose removes
 * both hooks.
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

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ImplosiveDeath : Ability
    {
        /// <summary>
        /// Derived from ImplodeMass in both constructors, never set on its own.
        /// </summary>
        public float ImplodeRadius;
        public float ImplodeMass;
        public float ImplodeDuration;
        /// <summary>
        /// Share of the remaining cooldown removed from qualifying abilities.
        /// </summary>
        public float CooldownReductionRatio;
        public ImplosiveDeath(string name, AbilityType type, AbilityAlignment alignment,
                              float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                              float implodeMass, float implodeDuration, float cooldownReductionRatio)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            ImplodeMass = implodeMass;
            ImplodeDuration = implodeDuration;
            // Radius grows with the square root of mass: mass 1000 gives sqrt(100) = 10.
            ImplodeRadius = (float)Math.Sqrt(ImplodeMass * 0.1f);
            this.CooldownReductionRatio = cooldownReductionRatio;
        }
        protected ImplosiveDeath(string name, AbilityType type, AbilityAlignment alignment,
                                 float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                                 float globalCooldown, ushort id, float implodeMass, float implodeDuration, float cooldownReductionRatio)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            ImplodeMass = implodeMass;
            ImplodeDuration = implodeDuration;
            ImplodeRadius = (float)Math.Sqrt(ImplodeMass * 0.1f);
            this.CooldownReductionRatio = cooldownReductionRatio;
            DoActivationCostLogic = false;
            EventManager.OnDeath += new EventManager.OnDeathEvent(OnDeath);
            EventManager.OnAbilityActivation += new OnAbilityActivationEvent(OnAbility);
        }
        public override void Activate()
        {
            // Does not call base.Activate; it builds the field and sends the packet itself.
            CreateField(null, ActivationPosition, 1f, 1f);
            WriteActivationPacket();
        }
        public override void ActivateRemote(float latency)
        {
            // Duration 3 and EstimatedLatency 0.3 leave 90% of the field's lifetime.
            CreateField(null, ActivationPosition, 1f - (EstimatedLatency / ImplodeDuration), 1f);
        }
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // Lifetime is ImplodeDuration times the ratio, the radius comes from ImplodeRadius,
            // and the field is tinted with the owner's faction color.
            Field f = new Field(FieldType.Gravity, false, false, OwnerUID, (ushort)ID, ImplodeDuration * durationLeftRatio,
                                ImplodeRadius, 0, position, new Cone(1f, ConeDataManager.GravityFieldHeavy), EmitterManager.C_SageSparkle,
                                TempEmitterDataManager.GravityField, ClientManager.EByID[OwnerUID].Faction.Tint, "", new GravityFieldEffect(ImplodeMass, 0f, 1, 0, 0, 0));
            f.Emitter.Emitter.BlendType = BlendType.Additive;
            ClientManager.ActiveFields.AddLast(f);
        }
        public bool OnDeath(Entity dead, Entity killer)
        {
            if (dead.UID == OwnerUID && dead.IsLocal == 1)
            {
                // ForceCanActivate is set before the call, so TryActivate sees it while the owner
                // is dead.
                ForceCanActivate = true;
                this.TryActivate(false);
            }
            // Always returns false.
            return false;
        }
        public void OnAbility(Ability a, bool actualActivation)
        {
            // Checks owner, Field type, non-hostile alignment and mass-emitter equip type, but not
            // actualActivation, so every such event counts. A ratio of 0.25 turns 8 seconds
            // remaining into 6.
            if (a.OwnerUID == OwnerUID && a.Type == AbilityType.Field && a.Alignment != AbilityAlignment.Hostile && a.EquipType == EquipType.MassEmitter)
                a.MultiplyCooldownRemaining(1f - CooldownReductionRatio);
        }
        public override void WriteUniqueActivationData()
        {
            // Only the position is sent, and ReadActivationPacket reads back that single value.
            WriteActivationPosition();
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
        }
        public override Ability Clone()
        {
            return new ImplosiveDeath(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, ImplodeMass, ImplodeDuration, CooldownReductionRatio);
        }
        public override void Dispose()
        {
            EventManager.OnDeath -= new EventManager.OnDeathEvent(OnDeath);
            EventManager.OnAbilityActivation -= new OnAbilityActivationEvent(OnAbility);
            base.Dispose();
        }
    }
}
