namespace CydeTia.Gameplay.Buffs.Enums
{
    /// <summary>
    /// Tags a buff carries in Buff.BuffTypes, so that buffs of a kind can be found or removed
    /// together.
    /// </summary>
    public enum BuffType
    {
        Adrift,
        Disable,
        Disarm,
        DoT,
        EnergyRegenChange,
        Exposed,
        Grapple,
        HoT,
        HPRegenDown,
        HPRegenUp,
        MoveEnhance,
        MoveImpare,
        MoveSpeedDown,
        MoveSpeedUp,
        Overheat,
        Overload,
        Phased,
        SageLock,
        ShieldEnhance,
        ShieldImpare,
        ShieldsDown,
        Stealth,
        StealthDown,
        StealthImpare,
        StealthUp,
        TargetJamming
    }
}
