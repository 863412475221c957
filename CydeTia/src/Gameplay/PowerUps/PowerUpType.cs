namespace CydeTia.Gameplay.PowerUps
{
    /// <summary>
    /// Power-up kinds, sent as one byte. ClientManager picks random ones by value: 1 to 3 are the
    /// permanent kinds and 1 to 5 every kind but Plex.
    /// </summary>
    public enum PowerUpType
    {
        Plex = 0,
        DamageAmp = 1,
        Haste = 2,
        Mitigate = 3,
        Reload = 4,
        Repair = 5,
        Sage = 6
    }
}
