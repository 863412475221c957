/*
 * A passive ability that raises its owner's direct damage by a bonus on the part of the damage
 * that exceeds the receiver's current shield. It hooks ModifyDirectDamage in the protected
 * constructor that Clone uses and unhooks it in Dispose.
 */
using System;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities {
	public class PredatorSystem : Ability {
		public float DamageBonus;

		public PredatorSystem(string name, AbilityAlignment alignment, float damageBonus) 
			: base(name, AbilityType.Passive, alignment, 0f, 0f, 0f, 0f, 0f, 0) {

			DamageBonus = damageBonus;
		}

		protected PredatorSystem(string name, AbilityAlignment alignment, ushort id, float damageBonus) 
			: base(name, AbilityType.Passive, alignment, 0f, 0f, 0f, 0f, 0f, 0, 0f, id) {
			DamageBonus = damageBonus;

			DoActivationCostLogic = false;

			EventManager.ModifyDirectDamage += ModifyDirectDamage;
		}

		public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection) {
			if (dealerUID == OwnerUID){
				Entity dealer = ClientManager.EByID[OwnerUID];
				Entity reciever = ClientManager.EByID[recieverUID];

				float shield = 0;
				// A receiver with CanShield below 1 counts as having no shield.
				if (reciever.CanShield >= 1) {
					shield = reciever.Statistics.Shield.Current;

				}

				float totalDamage = Math.Max(0, damage - shield);

				// Example: 100 damage against a shield of 30 with a DamageBonus of 0.5 adds 70 ×
				// 0.5 = 35, for 135. Damage at or below the shield gets no bonus.
				damage = damage + totalDamage * DamageBonus;

			}

			return damage;

		}

		public override Ability Clone() {
			return new PredatorSystem(Name, Alignment, ID, DamageBonus);

		}

		public override void Dispose() {
			base.Dispose();

			// Unhooking stops a disposed ability from still changing damage.
			EventManager.ModifyDirectDamage -= ModifyDirectDamage;

		}

	}

}
