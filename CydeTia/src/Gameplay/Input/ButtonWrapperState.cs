namespace CydeTia.Gameplay.Input
{
    /// <summary>
    /// Edge state of a button or key for the current frame.
    /// </summary>
    public enum ButtonWrapperState
    {
        Released,
        JustPressed,
        Pressed,
        JustReleased
    }
}
