/*
 * Ability that, when activated, sets the Rostrum's desired dark-energy force to zero, and that
 * clones itself with the same costs, cooldowns, payload and ID.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Rostrum;

namespace CydeTia.Gameplay.Abilities.RostrumAbilities
{
    public class RostrumDarkEnergyStop : Ability
    {
        public RostrumDarkEnergyStop(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            IsSageAbility = true;
        }

        protected RostrumDarkEnergyStop(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
        }

        public override void Activate()
        {
            // Overwrites whatever force was requested before, so no push is desired from now on.
            RostrumManager.DesiredDarkEnergyForce = Vector2.Zero;
        }

        public override Ability Clone()
        {
            // Passes BasePayload into the payload slot of the protected constructor, together with
            // GlobalCooldown and ID.
            return new RostrumDarkEnergyStop(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, BasePayload, GlobalCooldown, ID);
        }
    }
}
