/*
 * A passive ability that cuts direct damage to its owner according to the value the attacker's
 * StealthAmountOf returns for the owner. The protected constructor, which Clone uses, hooks
 * ModifyDirectDamage into the event manager and turns off activation costs. Dispose unhooks it.
 * Damage aimed at other entities passes through unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.GUI;
using CydeTia.Util;
using System.Runtime.CompilerServices;
namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
	public class PeriliumPhasing : Ability
	{
		public float MaxAbsorbtion;

		public PeriliumPhasing(string name, AbilityAlignment alignment, float maxAbsorbtion) :
			base(name, AbilityType.PeriliumPhasing, alignment,
			0, 0, 0, 0, 0, 0)
		{
			MaxAbsorbtion = maxAbsorbtion;
		}
		protected PeriliumPhasing(string name, AbilityAlignment alignment,
			ushort id,
			float maxAbsorbtion) :
			base(name, AbilityType.PeriliumPhasing, alignment,
			0, 0, 0, 0, 0, 0, 0, id)
		{
			MaxAbsorbtion = maxAbsorbtion;

			DoActivationCostLogic = false;

			EventManager.ModifyDirectDamage += ModifyDirectDamage;
		}

		public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
		{
			if (recieverUID == OwnerUID)
			{
				Entity me = ClientManager.EByID[OwnerUID];
				Entity him = ClientManager.EByID[dealerUID];

				// Lerp goes from no reduction at 0 to (1 - MaxAbsorbtion) at 1. With MaxAbsorbtion
				// 0.4 and a stealth value of 0.5, damage is multiplied by 0.8.
				damage *= MathHelper.Lerp(1, 1 - MaxAbsorbtion, him.StealthAmountOf(OwnerUID));
			}
			// Damage is changed through the ref and also returned.
			return damage;
		}
		public override Ability Clone()
		{
			return new PeriliumPhasing(Name, Alignment, ID, MaxAbsorbtion);
		}

		public override void Dispose()
		{
			base.Dispose();
			EventManager.ModifyDirectDamage -= ModifyDirectDamage;
		}
	}
}
