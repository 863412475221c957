namespace CydeTia.Gameplay.Buffs.Enums
{
    /// <summary>
    /// The state a StatusBuff puts its target in; StatusBuff maps each to its BuffTypes.
    /// </summary>
    public enum StatusEffectType
    {
        Disable,
        Disarm,
        Adrift,
        Exposed,
        Phased,
        Stealth,
        ShieldsDown,
        Overheat,
        Overload,
        TargetJamming,
        SageLock,
        CinematicLock
    }
}
