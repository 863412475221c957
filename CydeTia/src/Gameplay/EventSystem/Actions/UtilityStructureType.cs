namespace CydeTia.Gameplay.EventSystem.Actions
{
    /// <summary>
    /// The utility structures a base can hold. The base spawners draw from the seven values 0 to
    /// 6.
    /// </summary>
    public enum UtilityStructureType
    {
        DroneBay = 0,
        Gravector = 1,
        LaserDefenseRelay = 2,
        MegaTurret = 3,
        PlexCapacitor = 4,
        PowerPlant = 5,
        Scanner = 6
    }
}
