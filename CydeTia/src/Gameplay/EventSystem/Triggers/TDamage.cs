/*
 * A mission trigger whose progress is the share of a damage goal dealt by matching dealers to
 * matching receivers with matching abilities. It subscribes to the direct-damage event in
 * Initialize and unsubscribes in Dispose. Saved progress stores the fraction, and loading turns it
 * back into a damage total.
 */
using System.IO;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
	public class TDamage : EventTrigger
	{
		public float Damage;
		public float DamageNeeded;
		public bool Accumalitve;

		public ETargets Activators;
		public ETargets Targets;
		public EAbilities Abilities;

		public TDamage(ETargets dealers, ETargets recievers, EAbilities abilities, float damageNeeded, bool accumalitive = true)
		{
			DamageNeeded = damageNeeded;
			
			Activators = dealers;
			Targets = recievers;
			Abilities = abilities;

			Accumalitve = accumalitive;
		}

		public override void Initialize()
		{
			// Damage is zeroed before subscribing so earlier hits never count.
			Damage = 0.0f;
			EventManager.OnDealDirectDamage += OnDealDirectDamage;
			base.Initialize();
		}

		public override void Dispose()
		{
			EventManager.OnDealDirectDamage -= OnDealDirectDamage;
			base.Dispose();
		}

		public void OnDealDirectDamage(Abilities.Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
		{
			// A null filter imposes no restriction, so that check stays true.
			bool dealerValid = true, recieverValid = true, abilityValid = true;
			if (Activators != null)
			{
				dealerValid = Activators.CheckValid(ClientManager.EByID[dealerUID], false);
			}

			if (Targets != null)
			{
				recieverValid = Targets.CheckValid(ClientManager.EByID[recieverUID], false);
			}

			if (Abilities != null)
			{
				abilityValid = Abilities.CheckValid(ability);
			}

			if (dealerValid)
			{
				if (recieverValid)
				{
					if (abilityValid)
					{
						// Without accumulation only the latest hit counts. With a goal of 100,
						// hits of 40 then 70 give 0.4 then 0.7, where accumulating gives 1.1, so
						// progress can exceed 1.
						if (!Accumalitve)
						{
							Damage = 0;
						}
						Damage += damage;
						Progress = Damage / DamageNeeded;
					}
				}
			}
		}

		public override void WriteProgress(BinaryWriter writer)
		{
			// The fraction is recomputed so the saved value matches Damage.
			Progress = Damage / DamageNeeded;
			base.WriteProgress(writer);
		}

		public override void ReadProgress(BinaryReader reader)
		{
			base.ReadProgress(reader);
			// Rebuilds the total from the fraction: 0.4 × 250 gives 100.
			Damage = Progress * DamageNeeded;
		}

		public override EventTrigger Clone()
		{
			return new TDamage(Activators, Targets, Abilities, DamageNeeded, Accumalitve);
		}

		public override void Reset()
		{
			base.Reset();
			Damage = 0.0f;
		}

		public override string ToString()
		{
			return "[TDamage] - Targets: " + ETargets.ToString(Targets) + ", Activators: " + ETargets.ToString(Activators) + ", Abilities: " + EAbilities.ToString(Abilities)
				+ ", Damage: (" + Damage + " / " + DamageNeeded + "), Accumalitive: " + Accumalitve;
		}
	}
}
