namespace CydeTia.GameStateManagement.Screens.UIScreens
{
    /// <summary>
    /// A side of a rectangle. Order matters: default(EdgeType) is Top.
    /// </summary>
    public enum EdgeType
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
