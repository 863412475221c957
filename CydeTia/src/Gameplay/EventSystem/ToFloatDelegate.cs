namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Returns a float worked out from the instance.
    /// </summary>
    public delegate float ToFloatDelegate<T>(T instance);
}
