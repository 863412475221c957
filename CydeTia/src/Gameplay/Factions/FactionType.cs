namespace CydeTia.Gameplay.Factions
{
    /// <summary>
    /// The sides of a match. FactionManager counts the members, takes 0 up to the count as the
    /// factions and the last one, NULL, as the null faction; the value of a playable faction is
    /// also its index in FactionManager.Factions, which are built in this order. None is a side
    /// too: the player's in the missions that give it (Tracking the Dead, ... and Zombies).
    /// </summary>
    public enum FactionType
    {
        CIR = 0,
        Runners = 1,
        FreeLancers = 2,
        Spectator = 3,
        None = 4,
        NULL = 5
    }
}
