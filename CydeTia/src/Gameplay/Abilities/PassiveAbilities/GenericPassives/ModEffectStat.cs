/*
 * Defines a passive that scales effect amounts of one stat type through the effect-statistic
 * event. It scales either effects the owner receives or effects the owner applies to others. An
 * effect an entity applies to itself passes through untouched. Subscription happens in the
 * protected constructor used by Clone and is removed in Dispose.
 */
namespace CydeTia.Gameplay.Abilities.PassiveAbilities.GenericPassives
{
    using System;
    using CydeTia.Gameplay.EventSystem;
    using CydeTia.Gameplay.Items;

    public class ModEffectStat : Ability
    {
        public StatType Stat;
        /// <summary>
        /// True scales effects the owner receives. False scales effects the owner applies.
        /// </summary>
        public bool ModRecieved;
        public float Multiplier;

        public ModEffectStat(String name, AbilityAlignment alignment, StatType stat, bool modRecieved, float multiplier)
            : base(name, AbilityType.Passive, alignment, 0f, 0f, 0f, 0f, 0f, 0)
        {
            Stat = stat;
            ModRecieved = modRecieved;
            Multiplier = multiplier;
        }
        protected ModEffectStat(String name, AbilityAlignment alignment, ushort id, StatType stat, bool modRecieved, float multiplier)
            : base(name, AbilityType.Passive, alignment, 0f, 0f, 0f, 0f, 0f, 0, 0f, id)
        {
           Stat = stat;
           ModRecieved = modRecieved;
           Multiplier = multiplier;
           EventManager.ModifyEffectStatistic += ModifyEffectStatistic;
        }

        public float ModifyEffectStatistic(StatType stat, Entities.Entity effected, Entities.Entity applier, ref float amount)
        {
            if (stat == Stat)
            {
                // Self-applied effects return early, so the owner's effects on itself are never
                // scaled in either mode.
                if (effected.UID == applier.UID)
                {
                    return amount;
                }
                if (ModRecieved)
                {
                    if (effected.UID == OwnerUID)
                    {
                        // For example, a Multiplier of 1.5 turns an amount of 10 into 15.
                        amount *= Multiplier;
                    }
                }
                else
                {
                    if (applier.UID == OwnerUID)
                    {
                        amount *= Multiplier;
                    }
                }
            }
            return amount;
        }

        public override Ability Clone()
        {
            return new ModEffectStat(Name, Alignment, ID, Stat, ModRecieved, Multiplier);
        }

        public override void Dispose()
        {
            EventManager.ModifyEffectStatistic -= ModifyEffectStatistic;
            base.Dispose();
        }
    }
}
