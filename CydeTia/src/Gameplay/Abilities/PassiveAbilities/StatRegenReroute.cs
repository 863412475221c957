/*
 * On each local update, adds an amount taken from one of the owner's stats to another stat,
 * optionally only while the receiving stat is almost full. The amount is the chosen sub-stat of
 * the source stat times ConversionRatio and the frame's time-smoothing multiplier. It is scaled
 * further by the source's own multiplier when the sub-stat is one of the regen kinds. The source
 * stat is only read here, never reduced. Clone passes every setting through the protected
 * constructor.
 */
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Items;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class StatRegenReroute : Ability
    {
        public StatType StatToReroute;
        public SubStatType SubStatToReroute;
        public StatType StatToRegen;
        public float ConversionRatio;
        public bool OnlyRegenOverMax;

        public StatRegenReroute(string name, StatType statToReroute, StatType statToRegen, 
            float conversionRatio = 1f, SubStatType subStatToReroute = SubStatType.Regen, bool onlyRegenOverMax = false)
            : base(name, AbilityType.Passive, AbilityAlignment.Neutral, 0f, 0f, 0f, 0f, 0f, 0)
        {
            StatToReroute = statToReroute;
            SubStatToReroute = subStatToReroute;
            StatToRegen = statToRegen;
            ConversionRatio = conversionRatio;
            OnlyRegenOverMax = onlyRegenOverMax;
        }

        protected StatRegenReroute(string name, ushort id, StatType statToReroute, StatType statToRegen, float conversionRatio, SubStatType subStatToReroute, bool onlyRegenOverMax)
            : base(name, AbilityType.Passive, AbilityAlignment.Neutral, 0f, 0f, 0f, 0f, 0f, 0, 0f, id)
        {
            StatToReroute = statToReroute;
            SubStatToReroute = subStatToReroute;
            StatToRegen = statToRegen;
            ConversionRatio = conversionRatio;
            OnlyRegenOverMax = onlyRegenOverMax;
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Stats are looked up by casting StatType to an index into the owner's stat array.
            var ship = ClientManager.EByID[OwnerUID];
            if (ship.Live == 1)
            {
                Statistic statRegened = ship.Statistics.Stats[(int)StatToRegen];
                // With OnlyRegenOverMax set, the transfer runs only while the receiving stat is at
                // 99% or more of its maximum.
                if (!OnlyRegenOverMax || statRegened.CurrentRatioNonAbsolute >= .99f)
                {
                    Statistic statRerouted = ship.Statistics.Stats[(int)StatToReroute];

                    // Example: a sub-stat value of 10, ConversionRatio 0.5, smoothing multiplier 1
                    // and RegenMultiplier 2 add 10.
                    float valueRerouted = statRerouted[SubStatToReroute] * ConversionRatio * ClientManager.TimeSmoothMultiplier;
                    // Each regen kind takes its own multiplier; any other sub-stat is used
                    // unscaled.
                    if (SubStatToReroute == SubStatType.Regen)
                        valueRerouted *= statRerouted.RegenMultiplier;

                    else if (SubStatToReroute == SubStatType.AbsoluteRegen)
                        valueRerouted *= statRerouted.AbsoluteRegenMultiplier;
                    statRegened.Current += valueRerouted;
                }
            }

            // Runs whether or not the ship is alive, so the base per-update logic is never
            // skipped.
            base.UpdateLocalAbilityLogic();
        }

        public override Ability Clone()
        {
            return new StatRegenReroute(Name, ID, StatToReroute, StatToRegen, ConversionRatio, SubStatToReroute, OnlyRegenOverMax);
        }
    }
}
