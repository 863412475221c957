namespace CydeTia.Gameplay.Managers
{
    /// <summary>
    /// The pilot's level of access to the game's content.
    /// </summary>
    public enum AccessType
    {
        Full
    }
}
