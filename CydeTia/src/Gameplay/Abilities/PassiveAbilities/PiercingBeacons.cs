/*
 * Keeps the number of piercing debuffs on each target equal to the number of the owner's beacons
 * on that target. Every beacon apply or remove by the owner calls InsureCorrectDebuffs. That
 * method walks the owner's beacon target list, compares the beacon count on each target with its
 * debuff count, and applies or removes debuffs to close the gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class PiercingBeacons : Ability
	{
		/// <summary>
		/// Targets already handled in this pass, so a target listed once per beacon is handled only
		/// once.
		/// </summary>
		private List<ushort> UniqueBeaconTargetUIDs;

		public PiercingBeacons(string name, AbilityType type, AbilityAlignment alignment,
			float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
		{
		}

		protected PiercingBeacons(string name, AbilityType type, AbilityAlignment alignment,
			float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
			float globalCooldown, ushort id)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
		{
			UniqueBeaconTargetUIDs = new List<ushort>(4);

			DoActivationCostLogic = false;

			EventManager.OnGeminiApply += OnGeminiApply;
			EventManager.OnGeminiRemove += OnGeminiRemove;
		}

		public void OnGeminiApply(ushort ownerUID, ushort hitUID, byte numBeacon)
		{
			if (ownerUID == OwnerUID)
			{
				InsureCorrectDebuffs(false, hitUID);
			}
		}

		public void OnGeminiRemove(ushort ownerUID, ushort hitUID, byte numBeacon, bool removedDueToExcess)
		{
			if (ownerUID == OwnerUID)
			{
				InsureCorrectDebuffs(true, hitUID);
			}
		}

		private void InsureCorrectDebuffs(bool isRemove, ushort removeUID)
		{
			Entity entity = ClientManager.EByID[OwnerUID];
			UniqueBeaconTargetUIDs.Clear();

			for (int i = 0; i < entity.BeaconTargetUIDS.Count; i++)
			{
				// Zero entries are skipped as empty slots.
				if (entity.BeaconTargetUIDS[i] != 0 && !UniqueBeaconTargetUIDs.Contains(entity.BeaconTargetUIDS[i]))
				{
					Entity target = ClientManager.EByID[entity.BeaconTargetUIDS[i]];
					int numBeaconsOnTarget = entity.GetNumberOfBeaconsOnTarget(entity.BeaconTargetUIDS[i]);
					if (isRemove)
					{
						// On a remove event, the named target's count drops by one, treating the
						// reported removal as already done.
						if (removeUID == entity.BeaconTargetUIDS[i])
							numBeaconsOnTarget--;
					}

					int numDebuffs = target.GetNumberOfDebuffsByID(BuffManager.DSN_PiercingGemini.ID, entity.UID);
					// Example: 3 beacons and 1 debuff give 2 applies; 1 beacon and 3 debuffs give
					// 2 removals.
					int debuffsNeeded = numBeaconsOnTarget - numDebuffs;
					if (debuffsNeeded > 0)
					{
						// Debuffs get float.MaxValue duration so they effectively never expire;
						// the removal branch takes them off. The direction is the target's
						// reversed facing.
						for (int j = 0; j < debuffsNeeded; j++)
							BuffManager.DSN_PiercingGemini.Apply(OwnerUID, entity.BeaconTargetUIDS[i],
								float.MaxValue, -target.DisplayState.FaceDirection.X, -target.DisplayState.FaceDirection.Y);
					}
					else if (debuffsNeeded < 0)
					{
						debuffsNeeded *= -1;
						target.RemoveDebuffsByID(BuffManager.DSN_PiercingGemini.ID, debuffsNeeded, OwnerUID);
					}

					UniqueBeaconTargetUIDs.Add(target.UID);
				}
			}
		}

		public override Ability Clone()
		{
			return new PiercingBeacons(Name, Type, Alignment,
				Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
				GlobalCooldown, ID);
		}

		public override void Dispose()
		{
			EventManager.OnGeminiApply -= OnGeminiApply;
			EventManager.OnGeminiRemove -= OnGeminiRemove;
			base.Dispose();
		}
	}
}
