/*
 * Spawns particle bursts looked up by ID through BurstDataManager, with an optional 3D sound per
 * burst, as an event action run locally. DoActionLocal either runs DoBurstLogic once at Position,
 * or, for each target, temporarily rewrites Position, Inertia and ScaleMultiplier to
 * target-relative values before calling it. DoBurstLogic reads only these fields, so it depends on
 * that state being set first, and the saved values are put back afterwards. Clone builds a copy
 * through the protected constructor.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions
{
	/// <summary>
	/// Spawns one or more particle bursts, with an optional sound, either at Position or offset
	/// from each target's displayed position.
	/// </summary>
	public class AParticleBurst : TargetableAction
	{
		/// <summary>
		/// Position is a world position when Targets is null, otherwise an offset added to each
		/// target's display position; Inertia is likewise added to the target's velocity and passed
		/// to every burst.
		/// </summary>
		public Vector3 Position, Inertia;
		/// <summary>
		/// Each burst spawns every ID in BurstIDs, so one target with NumBursts 3 and two IDs gives
		/// 6 Burst calls and, with a cue, 3 sounds.
		/// </summary>
		public byte NumBursts;
		public ushort[] BurstIDs;
		public Color ColorMultiplier;
		public float ScaleMultiplier;
		/// <summary>
		/// Only applied when there are targets; with no targets ScaleMultiplier is used unchanged.
		/// </summary>
		public bool ScaleRelativeToRadius;
		public float LifetimeMultiplier;
		public byte RotateToVelocityDirection;
		public float AmountMultiplier;
		/// <summary>
		/// Zero disables random offsets, so every burst spawns at Position.
		/// </summary>
		public float DistributionRadius;
		/// <summary>
		/// Scales only the Y part of each random offset, which is never negative.
		/// </summary>
		public float DistributionYMultiplier;

		public SBType SoundBank;
		public string CueName;
        /// <summary>
        /// SoundBank and CueName feed the per-burst sound, and ForceValid goes unchanged to
        /// ParticleCreator.Burst.
        /// </summary>
        public bool ForceValid;

		/// <summary>
		/// Each element's ID is copied; an empty array spawns no particles but still plays the
		/// sound once per burst.
		/// </summary>
		public AParticleBurst(ETargets targets,
							  Vector3 position, Vector3 inertia, BurstData[] burstData, Color colorMultiplier, 
							  float scaleMulitplier = 1f, bool scaleRelativeToRadius = true, float lifetimeMultiplier = 1f,
							  int rotateToVelocityDirection = 0, float amountMultiplier = 1f, float distributionRadius = 0f,
							  float distributionYMultiplier = 1f, byte numBursts = 1,
							  SBType soundBank = SBType.Explosion, string cueName = null
                              , bool forceValid = false) : base(targets)
		{
			Position = position;
			Inertia = inertia;
			// Only the IDs are kept, so the action can be cloned and looked up later through
			// BurstDataManager.
			BurstIDs = new ushort[burstData.Length];
			for (int i = 0; i < BurstIDs.Length; i++)
			{
				BurstIDs[i] = burstData[i].ID;
			}
			ColorMultiplier = colorMultiplier;
			ScaleMultiplier = scaleMulitplier;
			ScaleRelativeToRadius = scaleRelativeToRadius;
			LifetimeMultiplier = lifetimeMultiplier;
			// The int is cast to byte, so values outside 0 to 255 keep only their low byte.
			RotateToVelocityDirection = (byte)rotateToVelocityDirection;
			AmountMultiplier = amountMultiplier;
			DistributionRadius = distributionRadius;
			DistributionYMultiplier = distributionYMultiplier;
			NumBursts = numBursts;
			SoundBank = soundBank;
			CueName = cueName;
            ForceValid = forceValid;
		}

		/// <summary>
		/// Same as the array constructor but with a one-element BurstIDs.
		/// </summary>
		public AParticleBurst(ETargets targets,
							  Vector3 position, Vector3 inertia, BurstData burstData, Color colorMultiplier, 
							  float scaleMulitplier = 1f, bool scaleRelativeToRadius = true, float lifetimeMultiplier = 1f,
							  int rotateToVelocityDirection = 0, float amountMultiplier = 1f, float distributionRadius = 0f,
							  float distributionYMultiplier = 1f, byte numBursts = 1,
							  SBType soundBank = SBType.Explosion, string cueName = null
                              , bool forceValid = false) : base(targets)
		{
			Position = position;
			Inertia = inertia;
			BurstIDs = new ushort[1];
			BurstIDs[0] = burstData.ID;
			ColorMultiplier = colorMultiplier;
			ScaleMultiplier = scaleMulitplier;
			ScaleRelativeToRadius = scaleRelativeToRadius;
			LifetimeMultiplier = lifetimeMultiplier;
			RotateToVelocityDirection = (byte)rotateToVelocityDirection;
			AmountMultiplier = amountMultiplier;
			DistributionRadius = distributionRadius;
			DistributionYMultiplier = distributionYMultiplier;
			NumBursts = numBursts;
			SoundBank = soundBank;
			CueName = cueName;
            ForceValid = forceValid;
		}

		/// <summary>
		/// Takes raw IDs and keeps the same array, so a clone shares BurstIDs with its source.
		/// </summary>
		protected AParticleBurst(ETargets targets,
							  Vector3 position, Vector3 inertia, ushort[] burstData, Color colorMultiplier, 
							  float scaleMulitplier = 1f, bool scaleRelativeToRadius = true, float lifetimeMultiplier = 1f,
							  int rotateToVelocityDirection = 0, float amountMultiplier = 1f, float distributionRadius = 0f,
							  float distributionYMultiplier = 1f, byte numBursts = 1,
							  SBType soundBank = SBType.Explosion, string cueName = null
                              , bool forceValid = false) : base(targets)
		{
			Position = position;
			Inertia = inertia;
			BurstIDs = burstData;
			ColorMultiplier = colorMultiplier;
			ScaleMultiplier = scaleMulitplier;
			ScaleRelativeToRadius = scaleRelativeToRadius;
			LifetimeMultiplier = lifetimeMultiplier;
			RotateToVelocityDirection = (byte)rotateToVelocityDirection;
			AmountMultiplier = amountMultiplier;
			DistributionRadius = distributionRadius;
			DistributionYMultiplier = distributionYMultiplier;
			NumBursts = numBursts;
			SoundBank = soundBank;
			CueName = cueName;
            ForceValid = forceValid;
		}

		/// <summary>
		/// Leaves every field as it found it, so repeated calls and Clone always see the configured
		/// offsets.
		/// </summary>
		public override void DoActionLocal()
		{
			//Store original values
			Vector3 positionS = Position;
			Vector3 inertiaS = Inertia;
			float scaleMultiplierS = ScaleMultiplier;

			if (Targets != null)
			{
				Targets.GetTargets(true);
				for (int i = 0; i < Targets.TargetUIDs.Count; i++)
				{
					// Throws if a target UID is missing from EByID.
					Entity target = ClientManager.EByID[Targets.TargetUIDs[i]];
					// Scaling from the saved value keeps targets from compounding: 0.5 with radii
					// 4 and 10 gives 2 then 5, not 2 then 20.
					if (ScaleRelativeToRadius)
						ScaleMultiplier = scaleMultiplierS * target.BoundingSphere.Radius;
					Position = target.DisplayState.Position + positionS;
					Inertia = target.DisplayState.Velocity + inertiaS;
					DoBurstLogic();
				}
			}
			else
			{
				DoBurstLogic();
			}

			//Restore original values
			Position = positionS;
			Inertia = inertiaS;
			ScaleMultiplier = scaleMultiplierS;
		}

		/// <summary>
		/// Uses the current field values, so DoActionLocal must set them before calling.
		/// </summary>
		private void DoBurstLogic()
		{
			Vector3 originalPosition = Position;
			Vector3 conePos = new Vector3();
			for (int i = 0; i < NumBursts; i++)
			{
				// Each burst is moved to a random point within DistributionRadius; phi ranges over
				// 0 to Pi, so sin(phi) is never negative and Y is scaled by
				// DistributionYMultiplier.
				if (DistributionRadius != 0)
				{
					// Example: theta 0, phi Pi/2, Y multiplier 1, radius 10 and a random fraction
					// 0.5 give an offset of (5, 5, 0).
					float theta = (float)(ClientManager.Rand.NextDouble() * 2 * Math.PI);
					float phi = (float)(ClientManager.Rand.NextDouble() * Math.PI);
					float sinPhi = (float)Math.Sin(phi);
					conePos.X = (float)Math.Cos(theta) * sinPhi;
					conePos.Y = sinPhi * DistributionYMultiplier;
					conePos.Z = (float)Math.Sin(theta) * sinPhi;
					// Offsets are drawn around originalPosition, so extra bursts do not drift from
					// one another's positions.
					Position = originalPosition + conePos * (float)ClientManager.Rand.NextDouble() * DistributionRadius;
				}
				// A null cue name plays no sound; one sound plays per burst, at that burst's
				// position.
				if (CueName != null)
					AudioManager.PlaySound3D(SoundBank, CueName, ref Position);

				// Each ID indexes BurstDataManager.Bursts directly, and all bursts in one pass
				// share the same position and inertia.
				for (int i2 = 0; i2 < BurstIDs.Length; i2++)
				{
					ParticleCreator.Burst(ref Position, ref Inertia,
										  BurstDataManager.Bursts[BurstIDs[i2]],
										  ColorMultiplier, ScaleMultiplier,
										  LifetimeMultiplier, RotateToVelocityDirection,
										  AmountMultiplier, ForceValid);
				}
			}
		}

		public override EventAction Clone()
		{
			// Passing the ushort[] selects the protected constructor, and
			// RotateToVelocityDirection widens back to int for it.
			return new AParticleBurst(Targets, Position, Inertia, BurstIDs, ColorMultiplier, ScaleMultiplier,
									  ScaleRelativeToRadius, LifetimeMultiplier, RotateToVelocityDirection, AmountMultiplier,
									  DistributionRadius, DistributionYMultiplier, NumBursts, SoundBank, CueName, ForceValid);
		}

		public override string ToString()
		{
			// Lists only targets, position, sound bank and cue, not the burst IDs or multipliers.
			return "[AParticleBurst] - Targets: " + ETargets.ToString(Targets) + ", Position: " + Position
				   + ", SBank: " + SoundBank + ", CueName: " + CueName;
		}
	}
}
