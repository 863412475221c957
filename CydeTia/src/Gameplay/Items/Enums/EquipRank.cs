namespace CydeTia.Gameplay.Items.Enums
{
    /// <summary>
    /// The rank of a piece of equipment; EquipmentManager builds its tables for these four.
    /// </summary>
    public enum EquipRank
    {
        Archetype,
        Component,
        Primary,
        Unique
    }
}
