namespace CydeTia.Gameplay.Abilities
{
    /// <summary>
    /// The kind of an ability. Passive abilities are flagged as such by the Ability constructor,
    /// and the name of a type doubles as its icon name.
    /// </summary>
    public enum AbilityType
    {
        None,
        Any,
        Archetype,
        Assault,
        BindlooseProjectile,
        Bolster,
        Cloaking,
        Decoy,
        Defensive,
        Deploy,
        DirectOffensive,
        Field,
        FieldAndSpawn,
        FireworksHostile,
        FMG,
        GeminiBuild,
        GeminiConsume,
        GodGiven,
        GuildsGift,
        Hostile,
        KillStreakBuff,
        Laser,
        MathZeroGuns,
        Melee,
        Mine,
        Misc,
        Mothership,
        Movement,
        OnField,
        Other,
        Passive,
        Passive_DeathExplosion,
        Passive_SpeedBasedStatRegen,
        PeriliumPhasing,
        Plate,
        Projectile,
        ProjectileAbility,
        Sage,
        ShieldBuster,
        Special,
        Support,
        Toggle,
        Trigger,
        Utility
    }
}
