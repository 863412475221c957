/*
 * Sets the arena's desired dark energy force from the direction of the ability's button when it
 * activates. The class adds no fields, so activation writes only ActivationDirection and
 * RostrumManager.DesiredDarkEnergyForce. Clone copies the ability through the protected
 * constructor.
 */
using System;
using CydeTia.Gameplay.Projectiles;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Rostrum;

namespace CydeTia.Gameplay.Abilities.RostrumAbilities
{
    /// <summary>
    /// Flicks the arena dark energy force toward the button's direction.
    /// </summary>
    public class RostrumDarkEnergyFlick : Ability
    {
        #region CONSTANTS
        #endregion CONSTANTS

        #region STATIC
        #endregion STATIC
        #region INSTANCE
        #region FIELDS
        #endregion FIELDS

        #region RELATIONAL
        /// <summary>
        /// Forwards every argument to the base Ability unchanged. This path supplies no global
        /// cooldown or ID.
        /// </summary>
        public RostrumDarkEnergyFlick(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
        }

        /// <summary>
        /// Used by Clone. It also forwards globalCooldown and id, so a copy keeps the values of the
        /// ability it came from.
        /// </summary>
        protected RostrumDarkEnergyFlick(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
        }
        #endregion RELATIONAL

        #region RUNTIME
        public override void Activate()
        {
            // The force is this direction times a fixed magnitude, so a shorter button vector
            // gives a weaker push. For example, a direction of (0, 0.5) flips to (0, -0.5), and
            // the force becomes half of DarkEnergyForceMag_Def along -Y.
            ActivationDirection = Button.Direction;
            // Y is flipped from input space into arena space.
            ActivationDirection.Y *= -1;
            
            // Only the direction comes from input. The magnitude is always the default force
            // magnitude.
            RostrumManager.DesiredDarkEnergyForce = ActivationDirection * RostrumManager.DarkEnergyForceMag_Def;
        }        

        public override Ability Clone()
        {
            // BasePayload fills the payload argument. GlobalCooldown and ID carry over to the
            // copy.
            return new RostrumDarkEnergyFlick(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, BasePayload, GlobalCooldown, ID);
        }
        #endregion RUNTIME
        #endregion INSTANCE
    }
}
