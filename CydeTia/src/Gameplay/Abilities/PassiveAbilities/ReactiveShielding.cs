/*
 * Passive ability that answers direct damage taken by its owner with two direction-dependent
 * buffs. The protected constructor subscribes OnDealDirectDamage to EventManager, the handler
 * turns the damage amount into a buff duration, and Dispose removes the handler.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ReactiveShielding : Ability
    {
        #region Constructors

        public ReactiveShielding(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        { }

        protected ReactiveShielding(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            DoActivationCostLogic = false;
            // Only instances built here, which is the path Clone uses, receive damage events.
            EventManager.OnDealDirectDamage += OnDealDirectDamage;
        }

        #endregion

        #region Event Handler

        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Skips damage whose receiver is not this ability's owner.
            if (recieverUID != OwnerUID)
                return;

            // Duration grows linearly with damage: 50 damage gives 50 × 0.01 × 7 = 3.5.
            float duration = damage * .01f * DurationPer100Damage;
            // Tiny hits, and zero or negative damage, produce no buff; the cut-off is
            // MathUtil.OneOver30.
            if (duration <= MathUtil.OneOver30)
                return;

            // The owner gets one buff along hitDirection and a lighter one along the opposite
            // direction, both for the same duration. The callers in this document pass dealer
            // position minus receiver position as that direction.
            BuffManager.DSP_Light_MediumSpread_WithFade.Apply(OwnerUID, OwnerUID, duration, hitDirection.X, hitDirection.Y);
            BuffManager.DSN_VeryLight_MediumSpread_WithFade.Apply(OwnerUID, OwnerUID, duration, -hitDirection.X, -hitDirection.Y);
        }

        #endregion

        #region Cloning

        public override Ability Clone()
        {
            return new ReactiveShielding(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }

        #endregion

        #region Disposing

        public override void Dispose()
        {
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;

            base.Dispose();
        }

        #endregion

        /// <summary>
        /// How long the shielding lasts per every 100 damage taken
        /// </summary>
        public const float DurationPer100Damage = 7f;
    }
}
