/*
 * Base for passive abilities that hold a ConditionalPassiveDelegate. Both constructors pass type
 * None and zero cooldown, costs and payload to Ability, and they keep the delegate in Condition.
 */
using System;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public abstract class ConditionalPassive : Ability
    {
        #region Constructors

        public ConditionalPassive(String name, AbilityAlignment alignment, ConditionalPassiveDelegate condition)
            : base(name, AbilityType.None, alignment, 0, 0, 0, 0, 0, 0)
        {
            Condition = condition;
        }

        protected ConditionalPassive(String name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition)
            : base(name, AbilityType.None, alignment, 0, 0, 0, 0, 0, 0, 0, id)
        {
            Condition = condition;
            // Only this constructor turns activation-cost logic off; the public one leaves it at
            // the base value.
            DoActivationCostLogic = false;
        }

        #endregion

        public ConditionalPassiveDelegate Condition;

        public const bool DebugMessages = false;
    }
}
