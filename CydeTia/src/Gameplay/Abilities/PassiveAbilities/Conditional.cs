using CydeTia.Gameplay.Items;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// The conditions of the conditional passive templates: each tells whether the ability that
    /// dealt, took or was activated qualifies for the passive's effect.
    /// </summary>
    public static class Conditional
    {
        public static bool OnFireLaser(Ability ability)
        {
            return ability.IsLaserAbility;
        }

        public static bool OnMelee(Ability ability)
        {
            return ability.IsMeleeAbility;
        }

        public static bool OnFireAE(Ability ability)
        {
            return ability.IsAEAbility;
        }

        /// <summary>
        /// Rocket abilities; mines have their own condition.
        /// </summary>
        public static bool OnFireProjectile(Ability ability)
        {
            return ability.IsRocketAbility;
        }

        public static bool OnFireMine(Ability ability)
        {
            return ability.IsMineAbility;
        }

        /// <summary>
        /// Any projectile ability, rockets and mines alike.
        /// </summary>
        public static bool OnProjectileDamage(Ability ability)
        {
            return ability.IsProjectileAbility;
        }

        public static bool OnMoving(Ability ability)
        {
            return ability.IsMovementAbility;
        }

        public static bool OnImpulse(Ability ability)
        {
            return ability.IsImpulseAbility;
        }

        public static bool OnFixedCannon(Ability ability)
        {
            return ability.EquipType == EquipType.FixedCannon;
        }

        public static bool OnMiningRig(Ability ability)
        {
            return ability.EquipType == EquipType.MiningRig;
        }

        public static bool OnSage(Ability ability)
        {
            return ability.IsSageAbility;
        }

        public static bool OnHologram(Ability ability)
        {
            return ability.IsHologramAbility;
        }

        /// <summary>
        /// Hostile abilities.
        /// </summary>
        public static bool InCombat(Ability ability)
        {
            return ability.Alignment == AbilityAlignment.Hostile;
        }

        /// <summary>
        /// Every ability qualifies.
        /// </summary>
        public static bool OnDealDamage(Ability ability)
        {
            return true;
        }
    }
}
