namespace CydeTia.Gameplay.Abilities
{
    /// <summary>
    /// Whom an ability is meant for; AbilityManager.AbilityAlignmentColors gives each its tint.
    /// </summary>
    public enum AbilityAlignment
    {
        Friendly,
        Hostile,
        Neutral
    }
}
