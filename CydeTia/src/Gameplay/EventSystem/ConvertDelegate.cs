namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Converts a T1 to a T2.
    /// </summary>
    public delegate T2 ConvertDelegate<T1, T2>(T1 input);
}
