namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Takes nothing and returns a float.
    /// </summary>
    public delegate float FloatDelegate();
}
