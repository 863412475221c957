namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Takes nothing and returns a T.
    /// </summary>
    public delegate T OutDelegate<T>();
}
