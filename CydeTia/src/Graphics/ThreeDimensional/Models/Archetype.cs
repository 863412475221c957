namespace CydeTia.Graphics.ThreeDimensional.Models
{
    /// <summary>
    /// Hull archetypes. The first five, up to Rogue, are the player archetypes; HullManager keys
    /// its per-archetype tables by every member.
    /// </summary>
    public enum Archetype
    {
        Arsenal,
        Caster,
        Grappler,
        Fighter,
        Rogue,
        Duo,
        Drone,
        Turret,
        SuperEntity,
        WObject
    }
}
