namespace CydeTia.Gameplay.WaypointSystem
{
    /// <summary>
    /// Which part of an O_Capsule a collision is resolved against: the middle or one of the ends.
    /// </summary>
    public enum CapsuleCollisionType
    {
        Rect,
        Base,
        End
    }
}
