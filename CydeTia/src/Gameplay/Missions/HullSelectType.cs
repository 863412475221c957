namespace CydeTia.Gameplay.Missions
{
    /// <summary>
    /// How the hull for a mission is chosen.
    /// </summary>
    public enum HullSelectType
    {
        None,
        Free,
        Limited,
        Predetermined,
        NoChoice,
        Solarian
    }
}
