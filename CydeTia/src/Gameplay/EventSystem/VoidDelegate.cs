namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Takes nothing and returns nothing.
    /// </summary>
    public delegate void VoidDelegate();
}
