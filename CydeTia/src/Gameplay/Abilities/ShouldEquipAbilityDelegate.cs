using CydeTia.Gameplay.Entities.Ships;

namespace CydeTia.Gameplay.Abilities
{
    /// <summary>
    /// True when the ability should be auto-equipped on the ship.
    /// </summary>
    public delegate bool ShouldEquipAbilityDelegate(Ability ability, Ship ship);
}
