/*
 * Fires a beam that works only while the owner is running hot, drops 75 heat from the owner on use
 * and pushes heat into each enemy it hits. UniqueCanActivate gates on RunningHot; Activate runs
 * the base laser, the shared effects and the owner's heat drop, while remote copies only replay
 * the effects. OnEnemyHit deals Intensity as direct damage and adds HeatEffect to the target's
 * heat, and the AI score favours hot targets.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Input;
using CydeTia.GUI;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
	public class MoltenBeam : LaserAbility
	{
		/// <summary>
		/// Negative, so applying it through EffectStatistic lowers the owner's heat.
		/// </summary>
		public const float HeatReduction = -75;

        private static Color Tint = new Color(255, 215, 140, 255);

		public float Intensity;
		private float HeatEffect;

		public MoltenBeam(string name, AbilityType type, AbilityAlignment alignment, float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float intensity)
			: base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			Intensity = intensity;
            // The heat added per hit is half the damage: intensity 40 adds 20 heat.
            HeatEffect = intensity * 0.5f;
			ActivationState = ButtonWrapperState.Pressed;
		}

		private MoltenBeam(string name, AbilityType type, AbilityAlignment alignment, float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, float intensity, ushort id)
		: base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
		{
			Intensity = intensity;
            // Here HeatEffect is set to the full intensity.
            HeatEffect = intensity * 1;
		}

        public override bool UniqueCanActivate()
        {
            Entities.Entity owner = ClientManager.EByID[OwnerUID];
            if (owner.RunningHot) { return true; }

            // When no error message may be added right now, the check fails silently.
            if (!CanAddErrorMessage()) { return false; }
            // The heat ratio is passed as a delegate rather than as a value; for example, 60 of
            // 100 heat reads as 0.6.
            AddErrorMessage(ErrorMessage.AbilityMustBeRunningHot, () => owner.Statistics.Heat.Current / owner.Statistics.Heat.Max);
            return false;
        }

        public override void Activate()
        {
            base.Activate();
            DoActivateMedia();
            // The heat drop is applied only on the activating side; ActivateRemote skips it.
            ClientManager.EByID[OwnerUID].EffectStatistic(StatType.Heat, HeatReduction, OwnerUID, false);
        }

		public override void ActivateRemote(float latency)
		{
			DoActivateMedia();
		}

		private void DoActivateMedia()
		{
            LineBatch.AddLinesWidthGain(3, 0.5f, ActivationPosition, ActivationDirection, CollisionLength, Width, 0.3f, Tint, LineDataManager.Wave, 1, 1, 1, true);
			// The fraction of the full length actually reached: a hit at 300 on a 600-unit beam
			// gives 0.5.
			float percent = CollisionLength / Length;
            ParticleCreator.Burst(ActivationPosition, ActivationDirection * CollisionLength, BurstDataManager.L_HeatHaze, Color.White, Width * GlobalCooldownLong, 1.5f, 0, percent, false);
            // Fire bursts mark both ends of the beam, the muzzle in white and the impact point in
            // the beam tint.
            ParticleCreator.Burst(ref ActivationPosition, ref ActivationDirection, BurstDataManager.E_Fire, Color.White, Width * GlobalCooldownMedium, 0.5f, 0, 2);
            ParticleCreator.Burst(ref CollisionPoint, ref ActivationDirection, BurstDataManager.E_Fire, Tint, Width * GlobalCooldownMedium, 0.5f, 0, 2);

			AudioManager.PlaySoundOnRay(SBType.Shot, "moltenBeam", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint, 1);
		}

		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
            // The base score times twice the target's heat ratio: half heat keeps the score as it
            // is, full heat doubles it, and a cold target gives 0.
            if (ai.TargetUID != 0) { return base.ShouldActivateUniqueLogic(ai) * ClientManager.EByID[ai.TargetUID].Statistics.Heat.CurrentRatio * 2; }
			return 0;
		}

		public override void OnEnemyHit(ushort entityUID)
		{
			// The vector passed here points from the target toward the beam's start.
			ClientManager.EByID[entityUID].DealDirectDamage(this, Intensity, OwnerUID, ActivationPosition - ClientManager.EByID[entityUID].Position2D);
            ClientManager.EByID[entityUID].EffectStatistic(StatType.Heat, HeatEffect, OwnerUID, false);
		}

		public override Ability Clone()
		{
			return new MoltenBeam(Name, Type, Alignment, Length, Width, CanHitMultipleTargets, HitsEnemies, HitsFriendlies, HitsEnemyProjectiles, HitsFriendlyProjectiles, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Intensity, ID);
		}
	}
}
