namespace CydeTia.Gameplay.Obstacles
{
    /// <summary>
    /// What an obstacle blocks. Obstacle.ObstructAll holds each value once, 0 to All, and
    /// Obstacle.ObstructAllButPath names Movement as default(ObstructType). NONE is a second name
    /// of Movement, the value 0 that an entity's movement query reads.
    /// </summary>
    public enum ObstructType
    {
        Movement = 0,
        NONE = Movement,
        Laser,
        Projectile,
        Teleport,
        Pathfinding,
        All
    }
}
