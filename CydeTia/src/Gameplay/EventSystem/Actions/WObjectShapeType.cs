namespace CydeTia.Gameplay.EventSystem.Actions
{
    /// <summary>
    /// How AWObjectShape lays out the objects it spawns: in rows or in rings.
    /// </summary>
    public enum WObjectShapeType
    {
        Grid,
        Circle
    }
}
