using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// Shields a stat from decreasing by a ratio, converting the damage to another stat.
    /// </summary>
    public class StatShielding : Ability
    {
        /// <summary>
        /// The stat to shield.
        /// </summary>
        public StatType Stat;
        /// <summary>
        /// The ratio of stat loss to ratio.
        /// </summary>
        public float DamageAbsorbedRatio;
        /// <summary>
        /// The ratio of damage to convert to physical stat reduction.
        /// </summary>
        public float DamageConversionRatio;
        /// <summary>
        /// If the stat must have undamaged stats to add damage to stat redution.
        /// </summary>
        public bool RequiresStatForDamageAbsorbtion;
        /// <summary>
        /// If the stat reduction will not provide a critical hit state if the damage is greater than or equal to the current stat.
        /// </summary>
        public bool PreventCriticalState;
        /// <summary>
        /// Only reduces stat by conversion when the damage taken will set the stat state over the maximum amount.
        /// </summary>
        public bool RequiresOverMax;

        /// <summary>
        /// Constructs an instance of StatShielding.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="stat"></param>
        /// <param name="damageAbsorbedRatio"></param>
        /// <param name="damageConversionRatio"></param>
        /// <param name="requiresStatForDamageAbsorbtion"></param>
        public StatShielding(string name, StatType stat, float damageAbsorbedRatio, float damageConversionRatio, bool requiresStatForDamageAbsorbtion = true, bool preventCriticalState = false, bool requiresOverMax = false)
            : base(name, AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0)
        {
            Stat = stat;
            DamageAbsorbedRatio = damageAbsorbedRatio;
            DamageConversionRatio = damageConversionRatio;
            RequiresStatForDamageAbsorbtion = requiresStatForDamageAbsorbtion;
            PreventCriticalState = preventCriticalState;
            RequiresOverMax = requiresOverMax;
        }
        /// <summary>
        /// Constructs an instance of StatShielding.
        /// For internal cloning purposes only.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="id"></param>
        /// <param name="stat"></param>
        /// <param name="damageAbsorbedRatio"></param>
        /// <param name="damageConversionRatio"></param>
        /// <param name="requiresStatForDamageAbsorbtion"></param>
        protected StatShielding(string name, ushort id, StatType stat, float damageAbsorbedRatio, float damageConversionRatio, bool requiresStatForDamageAbsorbtion, bool preventCriticalState, bool requiresOverMax)
            : base(name, AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0, id)
        {
            Stat = stat;
            DamageAbsorbedRatio = damageAbsorbedRatio;
            DamageConversionRatio = damageConversionRatio;
            RequiresStatForDamageAbsorbtion = requiresStatForDamageAbsorbtion;
            PreventCriticalState = preventCriticalState;
            RequiresOverMax = requiresOverMax;
            // The damage hook is attached only on clones, and Dispose must detach it.
            EventManager.ModifyDirectDamage += ModifyDirectDamage;
        }

        /// <summary>
        /// Event occurs when direct damage is modified during calculation.
        /// </summary>
        /// <param name="ability">the origin ability</param>
        /// <param name="damage">the original and modifying damage</param>
        /// <param name="dealerUID">the dealer of direct damage</param>
        /// <param name="recieverUID">the reciever of the direct damage</param>
        /// <param name="hitDirection">the direction the damage is coming from relative to the reciever</param>
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (recieverUID == OwnerUID)
            {
                var owner = ClientManager.EByID[OwnerUID];
                var absorbedRatio = DamageAbsorbedRatio;
                // Incoming damage is assumed to be negative here, because conversion is negated
                // below. For example, a damage of -20 with a ratio of 0.5 gives a conversion of
                // -10.
                var conversion = damage * DamageConversionRatio;
                if (RequiresStatForDamageAbsorbtion)
                {
                    var stat = owner.Statistics.Stats[(int) Stat];
                    // Absorption falls off when the stat cannot cover the conversion. For example,
                    // a stat of 4 against a conversion of -10 gives 4/10, so only 40% of the
                    // absorbed ratio applies. Epsilon prevents division by zero when the
                    // conversion is zero.
                    float scale;
                    if (!RequiresOverMax)
                        scale = MathHelper.Clamp(stat.Current / MathHelper.Max(-conversion, MathUtil.Epsilon), 0, 1);
                    else
                        scale = MathHelper.Clamp((stat.Current - stat.Max) / MathHelper.Max(-conversion, MathUtil.Epsilon), 0, 1);
                    absorbedRatio *= scale;
                    conversion *= scale;
                }
                // The stat is charged the conversion scaled by the same fall-off as the absorption.
                owner.EffectStatistic(Stat, conversion, OwnerUID, PreventCriticalState);
                // The damage is reduced after the stat has been charged. With an absorbed ratio of
                // 0.4, 60% of the damage still lands.
                damage = damage * (1 - absorbedRatio);
            }
            return damage;
        }

        /// <summary>
        /// Clears all resources used by the Ability.
        /// </summary>
        public override void Dispose()
        {
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            base.Dispose();
        }
        /// <summary>
        /// Clone information.
        /// </summary>
        /// <returns></returns>
        public override Ability Clone()
        {
            return new StatShielding(Name, ID, Stat, DamageAbsorbedRatio, DamageConversionRatio, RequiresStatForDamageAbsorbtion, PreventCriticalState, RequiresOverMax);
        }
    }
}
