namespace CydeTia.Gameplay.EventSystem.Actions
{
    /// <summary>
    /// The way a trench segment turns.
    /// </summary>
    public enum TrenchType
    {
        Straight,
        Left,
        Right
    }
}
