namespace CydeTia.Gameplay.Factions
{
    /// <summary>
    /// The sides of a match. FactionManager counts the members, takes 0 up to the count as the
    /// factions and the last one, None, as the null faction; the value of a playable faction is
    /// also its index in FactionManager.Factions, which are built in this order.
    /// </summary>
    public enum FactionType
    {
        CIR = 0,
        Runners = 1,
        FreeLancers = 2,
        Spectator = 3,
        None = 4
    }
}
