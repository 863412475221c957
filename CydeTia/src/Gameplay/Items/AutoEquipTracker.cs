/*
 * Records, in static flags, which kinds of ability appear on the equipment passed to
 * TrackEquipped. A flag turns on when any tracked item has that kind and stays on until Reset
 * clears every flag. Reset therefore has to run before a new set of equipment is tracked, or flags
 * from earlier items remain set.
 */
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Networking;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Abilities;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Items
{
    public static class AutoEquipTracker
    {
        /// <summary>
        /// All flags are process-wide and shared by every caller.
        /// </summary>
        public static bool HasProjectileAbility;
        public static bool HasHomingProjectileAbility;
        public static bool HasChargingAbility;
        public static bool HasSageAbility;
        public static bool HasMeleeAbility;
        public static bool HasConeAbility;
        public static bool HasAEAbility;
        public static bool HasLaserAbility;
        public static bool HasRocketAbility;
        public static bool HasMineAbility;
        public static bool HasMovementAbility;
        public static bool HasDeployAbility;
        public static bool HasImpulseAbility;
        public static bool HasGeminiBuilder;
        public static bool HasGeminiConsumer;
        public static bool HasStealthAbility;
        public static bool HasHologramAbility;
        public static bool HasPayloadAbility;

        /// <summary>
        /// Clears all eighteen flags; call it before tracking a new loadout.
        /// </summary>
        public static void Reset()
        {
            HasProjectileAbility = false;
            HasHomingProjectileAbility = false;
            HasChargingAbility = false;
            HasSageAbility = false;
            HasMeleeAbility = false;
            HasConeAbility = false;
            HasAEAbility = false;
            HasLaserAbility = false;
            HasRocketAbility = false;
            HasMineAbility = false;
            HasMovementAbility = false;
            HasDeployAbility = false;
            HasImpulseAbility = false;
            HasGeminiBuilder = false;
            HasGeminiConsumer = false;
            HasStealthAbility = false;
            HasHologramAbility = false;
            HasPayloadAbility = false;
        }

        public static void TrackEquipped(Equipment equipment)
        {
            // Equipment with a null Ability is skipped and changes no flag.
            Ability a = equipment.Ability;
            if (a != null)
            {
                // Each line ORs the new value in, so a flag never goes from true to false here;
                // equipping a laser and then a rocket leaves both flags true.
                HasProjectileAbility |= a.IsProjectileAbility;
                HasHomingProjectileAbility |= a.IsHomingProjectileAbility;
                HasChargingAbility |= a.IsChargingAbility;
                HasSageAbility |= a.IsSageAbility;
                HasMeleeAbility |= a.IsMeleeAbility;
                HasConeAbility |= a.IsConeAbility;
                HasAEAbility |= a.IsAEAbility;
                HasLaserAbility |= a.IsLaserAbility;
                HasRocketAbility |= a.IsRocketAbility;
                HasMineAbility |= a.IsMineAbility;
                HasMovementAbility |= a.IsMovementAbility;
                HasDeployAbility |= a.IsDeployAbility;
                HasImpulseAbility |= a.IsImpulseAbility;
                HasGeminiBuilder |= a.IsGeminiBuilder;
                HasGeminiConsumer |= a.IsGeminiConsumer;
                HasStealthAbility |= a.IsStealthAbility;
                HasHologramAbility |= a.IsHologramAbility;
                // Unlike the others, this flag comes from a nonzero BasePayload rather than an Is
                // property, so a negative payload also sets it.
                HasPayloadAbility |= a.BasePayload != 0;
            }
        }
    }
}
