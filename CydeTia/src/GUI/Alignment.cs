namespace CydeTia.GUI
{
    /// <summary>
    /// Where a UI control sits in, or how it fills, the area given to it.
    /// </summary>
    public enum Alignment
    {
        Center,
        Left,
        Right,
        Top,
        Bottom,
        Stretch,
        RightSpecial
    }
}
