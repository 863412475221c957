namespace CydeTia.Gameplay.Entities.Ships.AIShips
{
    /// <summary>
    /// The behaviour an AIShip runs each update.
    /// </summary>
    public enum AIStrategy
    {
        Aggressive,
        Evasive,
        KitePrevention,
        Patrol,
        Retreat,
        Search,
        Sleep
    }
}
