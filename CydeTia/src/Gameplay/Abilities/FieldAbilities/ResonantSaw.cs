/*
 * Gives the owner a stacking melee aura fed by kills, with one buff stack per kill up to
 * MaxStacks. When the owner kills a manned, non-world-object enemy, a stack is added, and a local
 * owner with no active field triggers activation. Activation builds a damage field around the
 * owner, plus a sprite tied to that field. On every local or remote update, the field's damage is
 * recomputed as DamagePerStack times the current stacks, and the sprite's alpha is set to the
 * fraction of MaxStacks reached. Direct damage the owner deals to enemies heals the owner in
 * proportion to damage and stacks. Event handlers are hooked in the protected constructor and
 * unhooked in Dispose.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Fields;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    #region Class: ResonantSaw

    public class ResonantSaw : Ability
    {
        #region Properties
        public float Radius;
        public float DamagePerStack;
        public float TickInterval;
        public int MaxStacks;
        public float SiphonPerStack;
        #endregion

        #region Fields
        /// <summary>
        /// Field, Sprite and FieldEffect are set together in CreateField and cleared together in
        /// CommonUpdate, and a null Field is what allows a kill to activate the ability again.
        /// </summary>
        private Field Field;
        private AnimatedSprite Sprite;
        private DamageFieldEffect FieldEffect;
        #endregion

        #region Initialization
        public ResonantSaw(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float radius, float damagePerStack, float tickInterval, int maxStacks, float siphonPerStack)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            DamagePerStack = damagePerStack;
            TickInterval = tickInterval;
            MaxStacks = maxStacks;
            SiphonPerStack = siphonPerStack;
            IsAEAbility = true;
            IsMeleeAbility = true;
        }

        /// <summary>
        /// Only this constructor, reached through Clone, subscribes to the death and damage events,
        /// so instances built with the public constructor never react to kills or siphon health.
        /// </summary>
        protected ResonantSaw(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float radius, float damagePerStack, float tickInterval, int maxStacks, float siphonPerStack)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            DamagePerStack = damagePerStack;
            TickInterval = tickInterval;
            MaxStacks = maxStacks;
            SiphonPerStack = siphonPerStack;

            DoActivationCostLogic = false;
            DisabledActivateEnabled = true;
            // Dispose removes handlers built from the same instance and method, which compare
            // equal to these, so the unsubscription matches.
            EventManager.OnDeath += new EventManager.OnDeathEvent(OnDeath);
            EventManager.OnDealDirectDamage += new OnDealDirectDamageEvent(OnDealDirectDamage);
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
            // No latency adjustment is applied here because the field is created with an
            // effectively unlimited duration.
            CreateField(null, ActivationPosition, 1);
        }

        public override void UpdateLocalAbilityLogic()
        {
            base.UpdateLocalAbilityLogic();
            CommonUpdate();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            base.UpdateRemoteAbilityLogic();
            CommonUpdate();
        }

        /// <summary>
        /// Shared by the local and remote update paths so that both sides scale the damage and
        /// visuals the same way.
        /// </summary>
        private void CommonUpdate()
        {
            if (Field != null)
            {
                if (Field.DurationLeft <= 0)
                {
                    // Clearing all three references at once lets OnDeath's Field == null check
                    // start a fresh field.
                    Field = null;
                    Sprite = null;
                    FieldEffect = null;
                }
                else
                {
                    Entity e = ClientManager.EByID[OwnerUID];
                    int stacks = e.GetNumberOfBuffsByID(BuffManager.V_ResonantSaw.ID);

                    // Damage follows the live stack count, e.g. DamagePerStack 10 with 3 stacks
                    // gives 30, and 0 stacks gives 0.
                    FieldEffect.Damage = DamagePerStack * stacks;

                    // With 3 of 5 stacks, alpha is 255 * 0.6 = 153.
                    Sprite.LiveTransition.Alpha = (byte)(255 * ((float)stacks / MaxStacks));
                }
            }
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            // A kill counts only if the owner made it, the victim is not a world object, the
            // victim's faction is an enemy of the killer's, and the victim is manned.
            if (killer.UID == OwnerUID && dead.GetArchetype() != Archetype.WObject && killer.Faction.EnemyFactions.ContainsGL(dead.Faction.Type, FactionTypeEqualityComparer.Default) && dead.IsManned())
            {
                if (killer.GetNumberOfBuffsByID(BuffManager.V_ResonantSaw.ID) < MaxStacks)
                {
                    // The stack is applied by the owner to the owner with a float.MaxValue
                    // duration, and this check stops this handler from adding more than MaxStacks.
                    BuffManager.V_ResonantSaw.Apply(OwnerUID, OwnerUID, float.MaxValue, 0, 0);
                }

                // Only the owner's local machine activates the ability, and only while no field
                // exists, so repeated kills add stacks without stacking fields.
                if (killer.IsLocal == 1 && Field == null)
                {
                    TryActivate(false);
                }
            }

            return false;
        }

        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (dealerUID == OwnerUID)
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                Entity victim = ClientManager.EByID[recieverUID];

                if (owner.EntityIsEnemySmart(victim))
                {
                    // The heal is damage * SiphonPerStack * stacks, e.g. 100 damage, 0.02 and 3
                    // stacks heal 6, and with no stacks nothing is healed.
                    owner.Heal(this, damage * SiphonPerStack * owner.GetNumberOfBuffsByID(BuffManager.V_ResonantSaw.ID), OwnerUID, true);
                }
            }
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            Entity m = ClientManager.EByID[OwnerUID];
            // The field starts at one stack's damage, and CommonUpdate overwrites it with the
            // current stack count on the next update.
            FieldEffect = new DamageFieldEffect(DamagePerStack, OwnerUID, ID, TickInterval);

            // The field gets the owner entity and a float.MaxValue duration, and it has no cone,
            // emitter or sound.
            Field = new Field(FieldType.Null, true, false, OwnerUID, ID,
                float.MaxValue, Radius, 1, m, null, null, null, Color.White, "",
                FieldEffect);
            Sprite = ClientManager.AddAnimatedSprite("grapplerVet", 0, BlendType.Additive, m.Faction.BrightTint, 0, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, float.MaxValue, 1f, 1f, 0f, 0f, 0f, 0f, 0.075f, Field);
            ClientManager.ActiveFields.AddLast(Field);
        }

        public override Ability Clone()
        {
            return new ResonantSaw(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost,
                HullCost, MaxPayload, GlobalCooldown, ID, Radius, DamagePerStack, TickInterval, MaxStacks, SiphonPerStack);
        }

        public override void Dispose()
        {
            base.Dispose();
            EventManager.OnDeath -= new EventManager.OnDeathEvent(OnDeath);
            EventManager.OnDealDirectDamage -= new OnDealDirectDamageEvent(OnDealDirectDamage);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
            ResonantSaw r = originalAbility as ResonantSaw;
            // The new owner's instance takes over the same field, effect and sprite objects, so
            // CommonUpdate continues to drive the existing aura.
            Field = r.Field;
            FieldEffect = r.FieldEffect;
            Sprite = r.Sprite;
        }
        #endregion
    }
    #endregion Class: ResonantSaw
}
