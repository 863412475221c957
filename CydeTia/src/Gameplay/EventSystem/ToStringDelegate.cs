namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Returns a string describing the instance.
    /// </summary>
    public delegate string ToStringDelegate<T>(T instance);
}
