namespace CydeTia.Gameplay.Obstacles
{
    /// <summary>
    /// What an obstacle blocks. Obstacle.ObstructAll holds the values 0 to the member count, and
    /// Obstacle.ObstructAllButPath names Movement as default(ObstructType).
    /// </summary>
    public enum ObstructType
    {
        Movement = 0,
        Laser,
        Projectile,
        Teleport,
        Pathfinding,
        All
    }
}
