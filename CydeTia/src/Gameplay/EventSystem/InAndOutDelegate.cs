namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Takes a T and returns a T.
    /// </summary>
    public delegate T InAndOutDelegate<T>(T value);
}
