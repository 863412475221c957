namespace CydeTia.GameStateManagement.Enums
{
    /// <summary>
    /// A screen's place in the stack. Compared by order: up to Background a screen is not
    /// showing in the foreground, above it it is.
    /// </summary>
    public enum ScreenVisibilityState
    {
        Undetermined,
        Covered,
        Background,
        Foreground
    }
}
