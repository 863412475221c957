/*
 * A consume ability that disables shields on every entity in BeaconTargets. The duration scales
 * with the number of beacons on each target. For each target, State_ShieldDown and V_ShieldDebuff
 * are applied inside one BuffManager package. A sound follows the entity, and five staggered
 * crosshair sprites are attached to it. The AI score rises with beacon count and with the target's
 * remaining shield ratio.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
	public class SabotageShields : GeminiConsumeAbility
	{
		public float DurationPerBeacon;

		public SabotageShields(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte payload, float range, float durationPerBeacon)
            :base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
		{
			DurationPerBeacon = durationPerBeacon;
		}

		protected SabotageShields(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float range, float durationPerBeacon)
            :base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, range,
            id)
		{
			DurationPerBeacon = durationPerBeacon;
		}

		protected override void DoBeaconHitLogic()
		{
			foreach(ushort uid in BeaconTargets.Keys)
			{
                Entity entity = ClientManager.EByID[uid];
				// BeaconTargets maps an entity UID to its beacon count. For example, 2 seconds per
				// beacon × 3 beacons - 0.1 latency gives 5.9 seconds.
				float duration = DurationPerBeacon * BeaconTargets[uid] - EstimatedLatency;
				// BeginPackage and EndPackage bracket both buffs so that they are handled as one
				// package.
				BuffManager.BeginPackage();
				BuffManager.State_ShieldDown.Apply(OwnerUID, uid, duration, 0.0f, 0.0f);
				BuffManager.V_ShieldDebuff.Apply(OwnerUID, uid, duration, 0.0f, 0.0f);
				BuffManager.EndPackage();
				AudioManager.PlaySmartSound3D(SBType.Ability, "disableShield", entity);

                const int NumLocks = 5;
                const float BeginScale = 2.0f;
                const float DisplayTime = BeginScale * 0.9f;
                // DisplayTime is 1.8 and SpacingTime is 0.36.
                const float SpacingTime = DisplayTime / NumLocks;
                float alpha = BeginScale;
                for (int i = 0; i < NumLocks; i++)
                {
                    ClientManager.AddAnimatedSprite("crossHair", AnimationType.Stop, BlendType.Alpha, new Color(255, 127, 70), 127,
                        ref TDManager.AlphaRotationZero, 0.1f, ref TDManager.ScaleRotationZero, alpha, 0.0f, 2.5f, 2.5f, 0.0f, 0.0f, 0.0f, 0.0f, 0.125f, entity as IAnimated);
                    // The five sprites get 2.0, 1.64, 1.28, 0.92 and 0.56 in the alpha argument,
                    // which staggers them.
                    alpha -= SpacingTime;
                }
			}
		}

		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
            if (ai.TargetUID != 0)
            {
                Entity target = ClientManager.EByID[ai.TargetUID];
                // For example, 4 beacons and a shield ratio of 0.5 give 0.35 × 4 × 0.5 = 0.7. An
                // empty shield or no beacons gives 0.
                return 0.35f * ai.NumBeacons * target.Statistics.Shield.CurrentRatio;
            }
            return 0.0f;
		}

		public override Ability Clone()
		{
			return new SabotageShields(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range, DurationPerBeacon);
		}
	}
}
