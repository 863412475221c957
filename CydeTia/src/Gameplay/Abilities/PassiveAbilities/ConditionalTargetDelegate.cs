using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// True when the given target entity qualifies for a conditional passive's effect.
    /// </summary>
    public delegate bool ConditionalTargetDelegate(Entity target);
}
