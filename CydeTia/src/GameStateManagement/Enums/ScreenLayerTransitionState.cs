namespace CydeTia.GameStateManagement.Enums
{
    /// <summary>
    /// A screen's move between foreground and background: Active when no move runs.
    /// </summary>
    public enum ScreenLayerTransitionState
    {
        Active,
        ToForeground,
        ToBackground
    }
}
