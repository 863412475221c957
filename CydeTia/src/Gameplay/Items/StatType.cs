namespace CydeTia.Gameplay.Items
{
    /// <summary>
    /// The stats of an entity; a value is also the stat's index in Statistics.Stats, which is
    /// sized up to Hostility. NumElements marks a break between groups in stat lists.
    /// </summary>
    public enum StatType
    {
        Hull,
        Shield,
        ShieldAbsorb,
        DamageRecievedMultiplier,
        DamageDealtMultiplier,
        Energy,
        Heat,
        Speed,
        RotationSpeed,
        CollisionRadiusMultiplier,
        Mass,
        Manueverability,
        EngineThrust,
        EngineHeat,
        EngineEnergy,
        AfterburnerThrust,
        AfterburnerHeat,
        AfterburnerEnergy,
        SpaceBrakeFriction,
        SpaceBrakeHeat,
        Stealth,
        ScaleMultiplier,
        CooldownMultiplier,
        ReloadTime,
        OverloadDuration,
        OverloadHullDamage,
        OverheatDuration,
        StealthDetection,
        Charge,
        Priority,
        Hostility,
        NumElements
    }
}
