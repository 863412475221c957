namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Takes a float and returns nothing.
    /// </summary>
    public delegate void FloatInDelegate(float value);
}
