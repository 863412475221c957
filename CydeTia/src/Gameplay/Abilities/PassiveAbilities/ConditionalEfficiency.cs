/*
 * Scales the costs of the owner's abilities that pass a condition, and only while the owner is
 * local. The cost hook multiplies the ability's CostModifier. The activation hook handles negative
 * multipliers by applying a share of the base costs to the owner on a real activation. Clones made
 * through Clone subscribe to both events, and Dispose removes both.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalEfficiency : ConditionalPassive
    {
        public float CostMultiplier;
        public ConditionalEfficiency(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition, float costMultiplier)
            : base(name, alignment, condition)
        {
            CostMultiplier = costMultiplier;
        }
        protected ConditionalEfficiency(string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition, float costMultiplier)
            : base(name, alignment, id, condition)
        {
            CostMultiplier = costMultiplier;
            EventManager.OnAbilityCostLogic += new OnAbilityEvent(OnAbilityCostLogic);
            EventManager.OnAbilityActivation += new OnAbilityActivationEvent(OnAbilityActivation);
        }

        public void OnAbilityCostLogic(Ability activatedAbility)
        {
            if (activatedAbility.OwnerUID == OwnerUID && ClientManager.EByID[OwnerUID].IsLocal == 1 && Condition(activatedAbility))
            {
                // Negative multipliers are floored to 0 here, so such abilities cost nothing, and
                // the rest is handled in OnAbilityActivation; a modifier of 1 with multiplier 0.5
                // becomes 0.5.
                activatedAbility.CostModifier *= Math.Max(0f, CostMultiplier);
            }
        }
        public void OnAbilityActivation(Ability activatedAbility, bool actualActivation)
        {
            // Only real activations count, so events without actualActivation set are ignored.
            if (actualActivation && CostMultiplier < 0f && activatedAbility.OwnerUID == OwnerUID && ClientManager.EByID[OwnerUID].IsLocal == 1 && Condition(activatedAbility))
            {
                // d is the size of the negative multiplier: with -0.5 and EnergyCost 40, 20 is
                // applied to Energy, and every other cost is scaled the same way.
                float d = -CostMultiplier; Entity e = ClientManager.EByID[OwnerUID];
                e.EffectStatistic(StatType.Energy, activatedAbility.EnergyCost * d, e.UID, true);
                e.EffectStatistic(StatType.Heat, activatedAbility.HeatCost * d, e.UID, true);
                e.EffectStatistic(StatType.Shield, activatedAbility.ShieldCost * d, e.UID, true);
                e.EffectStatistic(StatType.Hull, activatedAbility.HullCost * d, e.UID, true);
            }
        }

        public override Ability Clone()
        {
            return new ConditionalEfficiency(Name, Alignment, ID, Condition, CostMultiplier);
        }

        public override void Dispose()
        {
            EventManager.OnAbilityCostLogic -= new OnAbilityEvent(OnAbilityCostLogic);
            EventManager.OnAbilityActivation -= new OnAbilityActivationEvent(OnAbilityActivation);
            base.Dispose();
        }
    }
}
