namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Takes a T and returns nothing.
    /// </summary>
    public delegate void InDelegate<T>(T value);
}
