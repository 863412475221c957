namespace CydeTia.GameStateManagement.Enums
{
    /// <summary>
    /// A screen's add and remove transition: Active when no transition runs.
    /// </summary>
    public enum ScreenTransitionState
    {
        Active,
        In,
        Exiting
    }
}
