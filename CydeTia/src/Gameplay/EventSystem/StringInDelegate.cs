namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Takes a string and returns nothing.
    /// </summary>
    public delegate void StringInDelegate(string value);
}
