/*
 * Defines a passive that runs whenever its owner deals direct damage. It moves one of the owner's
 * stats by a share of that damage and raises the damage by a boost ratio. With
 * RequiresStatForDamageBoost set, the boost shrinks to the fraction of that conversion the stat
 * can cover. With RequiresOverMax also set, only the stat's amount above its max counts. Hooked in
 * the protected constructor used by Clone and unhooked in Dispose.
 */
namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    using System;
    using CydeTia.Gameplay.EventSystem;
    using CydeTia.Gameplay.Items;
    using CydeTia.Gameplay.Items.Stat;
    using CydeTia.Util;
    
    using Vector2 = Microsoft.Xna.Framework.Vector2;
    using MathHelper = Microsoft.Xna.Framework.MathHelper;

    public class StatDamageBoost : Ability
    {
        public StatType Stat;
        public float DamageBoostRatio;
        public float DamageConversionRatio;
        public bool RequiresStatForDamageBoost;
        public bool PreventCriticalState;
        public bool RequiresOverMax;

        public StatDamageBoost(String name, StatType stat, float damageBoostRatio, float damageConversionRatio, bool requiresStatForDamageBoost = true, bool preventCriticalState = false, bool requiresOverMax = false)
            : base(name, AbilityType.Passive, AbilityAlignment.Hostile, 0f, 0f, 0f, 0f, 0f, 0)
        {
            Stat = stat;
            DamageBoostRatio = damageBoostRatio;
            DamageConversionRatio = damageConversionRatio;
            RequiresStatForDamageBoost = requiresStatForDamageBoost;
            PreventCriticalState = preventCriticalState;
            RequiresOverMax = requiresOverMax;
        }
        protected StatDamageBoost(String name, ushort id, StatType stat, float damageBoostRatio, float damageConversionRatio, bool requiresStatForDamageBoost, bool preventCriticalState, bool requiresOverMax)
            : base(name, AbilityType.Passive, AbilityAlignment.Hostile, 0f, 0f, 0f, 0f, 0f, 0, 0f, id)
        {
            Stat = stat;
            DamageBoostRatio = damageBoostRatio;
            DamageConversionRatio = damageConversionRatio;
            RequiresStatForDamageBoost = requiresStatForDamageBoost;
            PreventCriticalState = preventCriticalState;
            RequiresOverMax = requiresOverMax;
            EventManager.ModifyDirectDamage += ModifyDirectDamage;
        }

        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (dealerUID == OwnerUID)
            {
                Entities.Entity owner = ClientManager.EByID[OwnerUID];
                float modifiedDBR = DamageBoostRatio;
                // This is the stat change taken from the damage. A negative ratio makes it a cost.
                // For example, 100 damage at −0.2 gives −20.
                float modifiedDCR = damage * DamageConversionRatio;
                if (RequiresStatForDamageBoost)
                {
                    Statistic stat = owner.Statistics.Stats[(int)Stat];
                    if (!RequiresOverMax)
                    {
                        // The boost scales by how much of the cost the stat covers. With a cost of
                        // 20 and 10 available, the scale is 0.5, so a boost of 0.3 becomes 0.15. A
                        // positive conversion makes the divisor Epsilon, so any positive stat
                        // gives 1.
                        modifiedDBR *= MathHelper.Clamp(stat.Current / Math.Max(-modifiedDCR, MathUtil.Epsilon), 0f, 1f);
                    }
                    else
                    {
                        // Only the part above max counts. For example, Current 110 with Max 100
                        // against a cost of 20 gives a scale of 0.5.
                        modifiedDBR *= MathHelper.Clamp((stat.Current - stat.Max) / Math.Max(-modifiedDCR, MathUtil.Epsilon), 0f, 1f);
                    }
                }
                // The stat is changed by the full conversion whether or not any boost is granted.
                owner.EffectStatistic(Stat, modifiedDCR, OwnerUID, PreventCriticalState);
                // For example, with a final boost of 0.15, 100 damage becomes 115.
                damage *= (1 + modifiedDBR);
            }
            return damage;
        }

        public override void Dispose()
        {
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            base.Dispose();
        }

        public override Ability Clone()
        {
            return new StatDamageBoost(Name, ID, Stat, DamageBoostRatio, DamageConversionRatio, RequiresStatForDamageBoost, PreventCriticalState, RequiresOverMax);
        }
    }
}
