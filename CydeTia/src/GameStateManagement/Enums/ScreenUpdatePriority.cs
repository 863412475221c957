namespace CydeTia.GameStateManagement.Enums
{
    /// <summary>
    /// When GameScreenManager calls a screen's Update.
    /// </summary>
    public enum ScreenUpdatePriority
    {
        Always,
        IfVisible,
        IfFocused,
        IfForeground
    }
}
