namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// UID of the entity, and its new string value.
    /// </summary>
    public delegate void EntityStringChange(ushort uid, string value);
}
