/*
 * Builds power-hub equipment by turning six fixed energy, reload and overload adjustments into
 * stat modifiers, appending any extra modifiers, and passing the array to the Equipment base with
 * an optional reload ability.
 */
namespace CydeTia.Gameplay.Items.Equip.Specialized
{
    using System.Linq;
    using CydeTia.Gameplay.Abilities;
    using CydeTia.Gameplay.Items.Stat;

    /// <summary>
    /// A concrete type for the power hubs.
    /// </summary>
    public class PowerHub : Equipment
    {
        /// <summary>
        /// The six built-in modifiers always come first, ahead of the params array; reload true
        /// attaches AbilityManager.Reload, false passes null.
        /// </summary>
        public PowerHub(string name, EquipType equipSlot, float potency, byte size, float energyMaxAdjust, float energyRegenAdjust,
            float energyAbsoluteMaxAdjust, float reloadTimeAdjust, float overloadDurationAdjust, float overloadHullDamageAdjust, bool reload, params StatModifier[] statModifiers)
            : base(name, equipSlot, potency, size, reload ? AbilityManager.Reload : null, true,
            new[]
            {
                new StatModifier(StatType.Energy, SubStatType.Max, energyMaxAdjust),
                new StatModifier(StatType.Energy, SubStatType.Regen, energyRegenAdjust),
                new StatModifier(StatType.Energy, SubStatType.OverMax, energyAbsoluteMaxAdjust),
                new StatModifier(StatType.ReloadTime, SubStatType.Max, reloadTimeAdjust),
                new StatModifier(StatType.OverloadDuration, SubStatType.Max, overloadDurationAdjust),
                new StatModifier(StatType.OverloadHullDamage, SubStatType.Max, overloadHullDamageAdjust)
            }.Concat(statModifiers).ToArray())
        {
            // Runs only after the base constructor has received the combined array, so it sees
            // both the built-in and the extra modifiers.
            RemoveZeroStatMods();
        }
    }
}
