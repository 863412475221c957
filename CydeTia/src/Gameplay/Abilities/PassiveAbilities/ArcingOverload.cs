/*
 * A passive ability that zaps enemies while its owner is overloaded. The OnOverload event starts
 * it: when the local owner is the overloadee, the handler stores the duration and calls
 * TryActivate. ActivationTime then opens a window of Duration seconds in UpdateLocalAbilityLogic.
 * On each tick the ability picks one random enemy in line of sight within Radius, runs
 * DoLocalHitLogic and sends a tick packet. OnEnemyHit applies the damage, energy effect, sound,
 * line and burst to that target. Apart from the zaps, the owner's energy gets EnergyRegen whenever
 * it is at least 99% full.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using System;
using System.Runtime.CompilerServices;
namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
	public class ArcingOverload : Ability
	{
		public const float MaxWidth = 26;
		/// <summary>
		/// Caps the tick-timer speed-up from the number of visible targets. With 3 targets the
		/// timer runs three times as fast. With 8 targets it runs only five times as fast.
		/// </summary>
		public const float TickIntervalHitCountThreshold = 5;

		public float Radius;
		public float Damage;
		public float Energy;
		public float TickInterval;
		/// <summary>
		/// Duration is set only by OnOverload. ElapsedTick accumulates scaled time toward the next
		/// zap.
		/// </summary>
		float Duration;
		float ElapsedTick;
		public float EnergyRegen;

		public ArcingOverload(
			string name, AbilityType type, AbilityAlignment alignment,
			float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
			float radius,
			float damage,
			float energy,
			float tickInterval,
			float energyRegenCapacityEquivalent) :
			base(name, type, alignment,
			cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
		{
			Radius = radius;
			Damage = damage;
			Energy = energy;
			TickInterval = tickInterval;

			IsAEAbility = true;

			// The public constructor keeps the raw capacity equivalent. The protected one, which
			// Clone calls, converts its argument to energy through
			// EquipmentManager.StatPerCapacity.
			EnergyRegen = energyRegenCapacityEquivalent;
		}
		protected ArcingOverload(
			string name, AbilityType type, AbilityAlignment alignment,
			float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
			float globalCooldown,
			ushort id,
			float radius,
			float damage,
			float energy,
			float tickInterval, float energyRegen) :
			base(name, type, alignment,
			cooldown, energyCost, heatCost, shieldCost, hullCost, payload,
			globalCooldown, id)
		{
			Radius = radius;
			Damage = damage;
			Energy = energy;
			TickInterval = tickInterval;

			// Only the protected constructor subscribes to OnOverload, so only instances built
			// through it react to overloads.
			DoActivationCostLogic = false;

			EventManager.OnOverload += OnOverload;

			// With ActivationTime at float.MinValue, elapsed time since activation is enormous and
			// exceeds any Duration, so no zapping happens until TryActivate records a real time.
			ActivationTime = float.MinValue;

			EnergyRegen = EquipmentManager.StatPerCapacity[StatType.Energy][SubStatType.Regen] * energyRegen;
		}

		public override void OnEnemyHit(ushort entityUID)
		{
			Entity me = ClientManager.EByID[OwnerUID];
			Entity him = ClientManager.EByID[entityUID];

			Vector2 normal = me.Position2D - him.Position2D;

			// Damage scales with the target's current energy ratio. A target at 50% energy takes
			// half of Damage.
			him.DealDirectDamage(this, Damage * him.Statistics.Energy.CurrentRatio, OwnerUID, normal, true);
			him.EffectStatistic(StatType.Energy, Energy, OwnerUID, false);

			AudioManager.PlaySoundOnRay(SBType.Shot, "overloadZap", me.Position2D, him.Position2D, 1);

			// Beam width follows the target's energy but never drops below a quarter. A target at
			// 10% energy gets a width of 26 * 0.25 = 6.5.
			float width = MaxWidth * (Math.Max(0.25f, him.Statistics.Energy.CurrentRatio));

			// The line lasts half a tick interval, so it fades before the next zap can start.
			LineBatch.AddDoubleAttachedLine(me, him, width,
				TickInterval * 0.5f, AbilityManager.L_SteppingEnergy.Tint, LineDataManager.Electrical, 1, 1, 1, true, 0);

			ParticleCreator.Burst(him.Position2D, Vector2.Zero,
				BurstDataManager.E_LaserHit, AbilityManager.L_SteppingEnergy.Tint,
				width * 1.5f,
				1, 1, 1, false);
		}
		public override void UpdateLocalAbilityLogic()
		{
			Entity e = ClientManager.EByID[OwnerUID];
			if (e.Live == 1)
			{
				if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime <= Duration)
				{
					ClientManager.GetEnemyCircleCollisions(this, e.Position2D, Radius, true, true);

					// Collision results are narrowed by the laser line-of-sight filter before they
					// are counted or picked from.
					FilterHitsByLOS(HitEnemyEntityUIDs, e.Faction.Type, e.Position2D, 1, ObstructType.Laser);

					// The clamp keeps the timer running at normal speed with no targets. For
					// example, with dt = 1/60, 3 targets and TickInterval 0.5, the timer gains
					// 0.05 per frame and a zap fires every 10 frames.
					ElapsedTick += ClientManager.ElapsedGameTimeSeconds * MathHelper.Clamp(HitEnemyEntityUIDs.Count, 1, TickIntervalHitCountThreshold);
					if (ElapsedTick >= TickInterval)
					{
						if (HitEnemyEntityUIDs.Count > 0)
						{
							// Only one random target is zapped per tick. The list is cut down to
							// it so that DoLocalHitLogic and the packet see just that UID.
							ushort id = HitEnemyEntityUIDs[ClientManager.Rand.Next(HitEnemyEntityUIDs.Count)];
							HitEnemyEntityUIDs.Clear();
							HitEnemyEntityUIDs.Add(id);
							DoLocalHitLogic();
							WriteTickHitPacket();
						}
						// Subtracting keeps the leftover time, and at most one zap happens per
						// frame. The timer still resets when there was no target.
						ElapsedTick -= TickInterval;
					}
					// Clearing here means the next frame's collision query starts from an empty
					// list.
					HitEnemyEntityUIDs.Clear();
				}

				Statistic st = e.Statistics.Energy;
				// This regen runs outside the overload window too, whenever the owner is alive and
				// at or above 99% energy. It is scaled by TimeSmoothMultiplier.
				if (st.CurrentRatioNonAbsolute >= 0.99f)
					st.Current += EnergyRegen * ClientManager.TimeSmoothMultiplier;
			}

			base.UpdateLocalAbilityLogic();
		}
		public void OnOverload(ushort overloadeeUID, ushort overloaderUID, float duration)
		{
			if (overloadeeUID == OwnerUID)
			{
				if (ClientManager.EByID[OwnerUID].IsLocal == 1)
				{
					Duration = duration;
					// Priming ElapsedTick to a full interval makes the first zap land on the first
					// update after activation, provided a target is present.
					ElapsedTick = TickInterval;
					TryActivate(false);
				}
			}
		}
		public override Ability Clone()
		{
			return new ArcingOverload(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
				GlobalCooldown, ID, Radius, Damage, Energy, TickInterval, EnergyRegen);
		}

		public override void Dispose()
		{
			// Unsubscribing stops the event from calling back into a disposed ability.
			EventManager.OnOverload -= OnOverload;
			base.Dispose();
		}
	}
}
