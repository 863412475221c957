/*
 * Base class for abilities that need a target in range. Before activation, UniqueCanActivate
 * checks that the owner's current target exists, is in range and can be hit if immovable. On
 * success it copies the owner's target into TargetUID. That ID is then written into the activation
 * packet and read back on the receiving side. Each failure posts an error message when the message
 * throttle allows it.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.GUI;

#region Namespaces

#endregion Namespaces

namespace CydeTia.Gameplay.Abilities
{
    public abstract class TargettedAbility : Ability
    {
        /// <summary>
        /// Greatest centre-to-centre distance, in world units, at which the target is accepted.
        /// </summary>
        public float Range;
		/// <summary>
		/// When false, immovable targets are refused; both constructors start it as true.
		/// </summary>
		public bool CanHitImmovable;

        public TargettedAbility(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, 
            float shieldCost, float hullCost, byte payload, float range)
            :base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
			Range = range;	
			CanHitImmovable = true;
		}

		protected TargettedAbility(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, 
			float globalCooldown, ushort id, float range)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
		{
			Range = range;
			CanHitImmovable = true;
		}

        /// <summary>
        /// Every failure path returns false, and TargetUID is set only on success.
        /// </summary>
        public override bool UniqueCanActivate()
		{
			Entity owner = ClientManager.EByID[OwnerUID];
			if (owner.HasValidTarget())
			{
				Entity target = ClientManager.EByID[owner.TargetUID];
				if (!CanHitImmovable && target.IsImmovable)
				{
					if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityCannotTargetAttachedEntity);
					return false;
				}

				Vector2 dif = new Vector2() {
					X=owner.Position2D.X - target.Position2D.X,
					Y=owner.Position2D.Y - target.Position2D.Y
				};
				// Squared distance is compared to Range squared to avoid a square root. Example:
				// Range 500 gives 250000, and a target 600 away gives 360000, so it is out of
				// range.
				float lenSqr = dif.X * dif.X + dif.Y * dif.Y;
				if (lenSqr <= Range * Range)
				{
					TargetUID = owner.TargetUID;
					return true;
				}
				else
				{
					// The delegate measures the distance again each time it is called, on a scale
					// from twice the range down to the range.
					if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityTargetOutOfRange, delegate()
						{
							return MathUtil.GetLerpAmount(Range + Range, Range, (owner.Position2D - target.Position2D).Length());
						});
				}
			}
			else if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityMustHaveTarget);
			
            return false;
        }

        public override void WriteUniqueActivationData()
        {
 	        // Sends the TargetUID chosen in UniqueCanActivate.
 	        WriteTarget();
        }

        public override void ReadActivationPacket()
        {
 	        ReadTarget();
        }
    }
}
