namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Takes nothing and returns a bool.
    /// </summary>
    public delegate bool BoolDelegate();
}
