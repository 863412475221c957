namespace CydeTia.Gameplay.Missions
{
    /// <summary>
    /// The kind of a mission node on the universe map.
    /// </summary>
    public enum MissionNodeType
    {
        Story,
        Side,
        Challange,
        NonSelecteable
    }
}
