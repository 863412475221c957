/*
 * A defensive ability that puts three buffs on the owner for Duration minus latency: E_HunkerDown,
 * F_Hard and State_Adrift. It also flashes the shields and plays a sound that follows the entity.
 * A local Activate runs the effect before base.Activate, while ActivateRemote runs only the
 * effect.
 */
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
	public class HunkerDown : Ability
	{
		public const float DamageMultiplier = 0.30f; // 70% Defense.
		public float Duration;

		public HunkerDown(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float duration)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
		{
			Duration = duration;
		}

		protected HunkerDown(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
			float globalCooldown, ushort id, float duration)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
		{
			Duration = duration;
		}

		public override void Activate()
		{
			CommonActivate();
			base.Activate();
		}

		public override void ActivateRemote(float latency)
		{
			CommonActivate();
		}

		private void CommonActivate()
		{
			Entity entity = ClientManager.EByID[OwnerUID];
			// For example, Duration 3 and latency 0.1 give 2.9 seconds for all three buffs.
			float duration = Duration - EstimatedLatency;
			BuffManager.E_HunkerDown.Apply(OwnerUID, OwnerUID, duration, 0.0f, 0.0f);
			BuffManager.F_Hard.Apply(OwnerUID, OwnerUID, duration, 0.0f, 0.0f);
			BuffManager.State_Adrift.Apply(OwnerUID, OwnerUID, duration, 0.0f, 0.0f);

			entity.FlashShields(0.2f);
			AudioManager.PlaySmartSound3D(SBType.Ability, "flashUp", entity);
		}

		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			// The score is two thirds of the generic avoidance value, checked within 250 units.
			return (0.6666f * AIShip.DoGenericAvoidanceLogic(this, ai, 250.0f, false, false, false, 1.0f));
		}

		public override Ability Clone()
		{
			return new HunkerDown(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration);
		}
	}
}
