using CydeTia.Gameplay.Entities.Ships;

namespace CydeTia.Gameplay.Items.Equip
{
    /// <summary>
    /// True when the equipment should be auto-equipped on the ship.
    /// </summary>
    public delegate bool ShouldEquipEquipmentDelegate(Equipment equipment, Ship ship);
}
