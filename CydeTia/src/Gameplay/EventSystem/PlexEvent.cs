namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// UID of the entity granted plex, and the amount.
    /// </summary>
    public delegate void PlexEvent(ushort uid, int plex);
}
