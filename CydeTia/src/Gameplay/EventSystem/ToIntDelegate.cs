namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Returns an int worked out from the instance.
    /// </summary>
    public delegate int ToIntDelegate<T>(T instance);
}
