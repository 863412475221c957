namespace CydeTia.Gameplay.EventSystem.Actions
{
    /// <summary>
    /// The progress of ACreateRaceTrack while it places segments.
    /// </summary>
    public enum TrackCreationState
    {
        Building,
        BuildError,
        Complete
    }
}
