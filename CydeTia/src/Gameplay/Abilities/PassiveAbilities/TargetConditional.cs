using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// The target conditions of the conditional passive templates: each tells whether the entity
    /// hit qualifies for the passive's effect.
    /// </summary>
    public static class TargetConditional
    {
        /// <summary>
        /// Ships and structures qualify; world objects never do.
        /// </summary>
        public static bool IsNotWObject(Entity target)
        {
            return !target.IsWObject;
        }
    }
}
