using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.Entities
{
    /// <summary>
    /// Defines data to handle with a global cooldown per ship.
    /// </summary>
    public class GlobalCooldownData
    {
        /// <summary>
        /// LastCooldown is kept apart from CooldownRemaining, both starting at zero, so a ship
        /// begins with no shared cooldown.
        /// </summary>
        public float CooldownRemaining, LastCooldown;

        /// <summary>
        /// Creates a new instance of GlobalCooldownData with no cooldown remaining.
        /// </summary>
        public GlobalCooldownData()
        {
            CooldownRemaining = 0f;
            LastCooldown = 0f;
        }
    }
}
