namespace CydeTia.GameStateManagement.Enums
{
    /// <summary>
    /// When GameScreenManager calls a screen's HandleInput. An IfFocused screen keeps input from
    /// the screens below it; IfFocusedAllowBubbleDown lets focus pass on to them.
    /// </summary>
    public enum ScreenInputPriority
    {
        Never,
        Always,
        IfFocused,
        IfFocusedAllowBubbleDown
    }
}
