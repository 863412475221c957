namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// The condition of a conditional passive: true when the given ability triggers it.
    /// </summary>
    public delegate bool ConditionalPassiveDelegate(Ability ability);
}
