/*
 * Disarms each ship held in BeaconTargets, for a time that grows with the beacon count recorded
 * for that ship. DoBeaconHitLogic applies both the disarm state and its visual buff inside one
 * buff package per target, and plays the disable sound there. The AI score rises with the AI's own
 * beacon count.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Gameplay.Obstacles;

namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
	public class SabotageWeapons : GeminiConsumeAbility
	{	
		public float DurationPerBeacon;

		public SabotageWeapons(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float range, float durationPerBeacon) 
		: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
		{
			DurationPerBeacon = durationPerBeacon;
		}

		protected SabotageWeapons(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float range, float durationPerBeacon) 
		: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, range, id)
		{
			DurationPerBeacon = durationPerBeacon;
		}

		protected override void DoBeaconHitLogic()
		{
			float duration;
		    foreach (ushort targetUID in BeaconTargets.Keys)
		    {
                // The dictionary value times DurationPerBeacon, less latency: 3 beacons at 1.5
                // with latency 0.1 give 4.4 seconds.
                duration = DurationPerBeacon * BeaconTargets[targetUID] - EstimatedLatency;
                // BeginPackage and EndPackage bracket the two Apply calls so that both buffs for
                // this target go out together.
                BuffManager.BeginPackage();
                BuffManager.State_Disarm.Apply(OwnerUID, targetUID, duration, 0, 0);
                BuffManager.V_Disarm.Apply(OwnerUID, targetUID, duration, 0, 0);
                BuffManager.EndPackage();

            	AudioManager.PlaySound3D(SBType.Shot, "disableWeapons", ref ClientManager.EByID[targetUID].Position2D);
			}
		}

		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			// Four beacons give a score of 1; with no target the score is 0.
			if (ai.TargetUID != 0) { return ai.NumBeacons * 0.25f; }
			return 0;
		}

		public override Ability Clone()
		{
			return new SabotageWeapons(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range, DurationPerBeacon);
		}	
	}
}
