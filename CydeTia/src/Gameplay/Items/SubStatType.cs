namespace CydeTia.Gameplay.Items
{
    /// <summary>
    /// The parts of one stat. Statistics.CopyTo copies the values 0 to 7, so there are eight.
    /// </summary>
    public enum SubStatType
    {
        OverMax,
        AbsoluteRegen,
        AbsoluteRegenMultiplier,
        Max,
        MaxMultiplier,
        Min,
        Regen,
        RegenMultiplier
    }
}
