/*
 * Scales damage dealt by the owner, damage dealt by its pets and damage dealt to its pets. It also
 * buffs the owner each time an enemy kills one of its pets. ModifyDirectDamage and OnDeath are
 * hooked to EventManager in the protected constructor, and Dispose unhooks them.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
	public class Mothership : Ability
	{
		public const float EnrageDamageMultiplier = 1.2f;
		private const float TimeBetweenSounds = 1f;
		public float Duration;
		public float DamageReductionMultiplier;
		public float PetDamageMultiplier;
		public float PetMitigationMultiplier;
		/// <summary>
		/// Game time of the last sound pair, used to throttle the sounds.
		/// </summary>
		private float TimeOfLastSound;

		public Mothership(string name, float damageReductionMult, float petDamageMult, float petMitigationMultiplier, float duration)
			: base(name, AbilityType.Mothership, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0)
		{
			Duration = duration;
			DamageReductionMultiplier = damageReductionMult;
			PetDamageMultiplier = petDamageMult;
			PetMitigationMultiplier = petMitigationMultiplier;
		}

		protected Mothership(string name, ushort id, float damageReductionMult, float petDamageMult, float petMitigationMultiplier,
			float duration)
			: base(name, AbilityType.Mothership, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0f, id)
		{
			Duration = duration;
			DamageReductionMultiplier = damageReductionMult;
			PetDamageMultiplier = petDamageMult;
			PetMitigationMultiplier = petMitigationMultiplier;

			EventManager.ModifyDirectDamage += ModifyDirectDamage;
			EventManager.OnDeath += OnDeath;
		}

		public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
		{
			// Checked in order: owner dealing, then owner's pet dealing, then owner's pet
			// receiving. Only the first match applies, so a pet hitting another of the owner's
			// pets gets only PetDamageMultiplier. Damage aimed at the owner itself is left as it
			// is.
			if (dealerUID == OwnerUID)
			{
				damage = damage * DamageReductionMultiplier;
			}
			else if (ClientManager.EByID[dealerUID].UIDofOwner == OwnerUID)
			{
				damage = damage * PetDamageMultiplier;
			}
			else if (ClientManager.EByID[recieverUID].UIDofOwner == OwnerUID)
			{
				damage = damage * PetMitigationMultiplier;
			}

			return damage;
		}

		public bool OnDeath(Entity dead, Entity killer)
		{
			Entity destroyer = ClientManager.EByID[OwnerUID];

			// Triggers only for the owner's own pets killed by an entity the owner counts as an
			// enemy.
			if (dead.UIDofOwner == OwnerUID && destroyer.EntityIsEnemySmart(killer))
			{
				// Sounds play at most once per TimeBetweenSounds (1 second), while the buff below
				// is applied on every qualifying death.
				if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastSound > TimeBetweenSounds)
				{
					AudioManager.PlaySmartSound3D(SBType.Ability, "tacWBoost", destroyer);
					AudioManager.PlaySmartSound3D(SBType.Ability, "riseBuzzing", destroyer);
					TimeOfLastSound = ClientManager.TotalElapsedGameTimeSeconds;
				}

				// The buff lands on the owner and lasts Duration minus the latency estimate.
				BuffManager.S_Mothership.Apply(OwnerUID, OwnerUID, Duration - EstimatedLatency, 0f, 0f);
			}

			return false;
		}

		public override Ability Clone()
		{
			return new Mothership(Name, ID, DamageReductionMultiplier, PetDamageMultiplier, PetMitigationMultiplier, Duration);
		}

		public override void Dispose()
		{
			EventManager.ModifyDirectDamage -= ModifyDirectDamage;
			EventManager.OnDeath -= OnDeath;
			base.Dispose();
		}
	}
}
