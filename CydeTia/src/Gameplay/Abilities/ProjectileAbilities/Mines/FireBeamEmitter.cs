/*
 * A deployable emitter that sweeps several damaging beams around itself. Activate spawns a
 * BeamEmitter projectile. DoBeaconUpdate runs on both local and remote updates and waits until
 * that projectile reports IsActive. It then attaches one line, one glow sprite, optional
 * weapon-blocking capsule obstacles and a looping sound per beam. From then on it places the beam
 * ends every frame, spaced evenly around the emitter's face direction, with a length that swells
 * and shrinks over the emitter's life. On each damage tick it runs a laser hit along every beam.
 * Activation packets carry position, time, direction, projectile ID and, when oriented, rotation.
 * When the emitter dies, the sounds stop and the reference is cleared, which lets the ability
 * activate again.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Lines;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using System;
using System.Runtime.CompilerServices;
namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Mines
{
	public class FireBeamEmitter : ProjectileAbility
	{
		public float Range;
		public float TickInterval;

		public float Mass;
		public float Friction;
		public float InitialSpeed;

		public float TimeToActivate;
		public bool OrientToFaceDirection;
		public float AngleFromOrientation;
		public bool KillEnemyProjectiles;
		public bool KillFriendlyProjectiles;

		/// <summary>
		/// ElapsedTickInterval accumulates real time toward the next damage tick.
		/// </summary>
		protected float ElapsedTickInterval;
		protected float EndAngle;
		protected BeamEmitter BeamEmitter;
		/// <summary>
		/// PositionNodes are the beam end points that the lines and sprites are attached to.
		/// SoundPositionNodes mark each beam's point nearest the listener.
		/// </summary>
		protected PositionNode[] PositionNodes;
		protected PositionNode[] SoundPositionNodes;
		protected int NumBeams;
		/// <summary>
		/// Cos and Sin hold the rotation by 2π / NumBeams that steps from one beam to the next.
		/// </summary>
		protected float Cos;
		protected float Sin;
		protected float Width;
		protected bool HasActivated;
		protected float Rotation;
		protected LineData[] LineData;
		/// <summary>
		/// RangePower is the exponent on the sine that shapes beam length. At 0.5 and a range lerp
		/// of 0.25, the result is sin(π/4)^0.5 ≈ 0.84 of Range.
		/// </summary>
		public float RangePower;

		public FireBeamEmitter(
			// ability
			string name,
			AbilityType type,
			AbilityAlignment alignment,
			// projectile
			float pLifetime,
			float pAcceleration,
			float pMaxSpeed,
			float pScale,
			float pDamage,
			ushort pImpactRadius,
			string pAnimationName,
			// ability
			float cooldown,
			float energyCost,
			float heatCost,
			float shieldCost,
			float hullCost,
			byte maxPayload,
			// emitter
			float range,
			int numBeams,
			float numRevolutions,
			float tickInterval,
			// beacon
			float mass,
			float friction,
			float initialSpeed,
			// particle
			float timeToActivate,
			bool orientToFaceDirection,
			float angleFromOrientation,
			bool killEnemyProjectiles,
			bool killFriendlyProjectiles,
			// line
			float width,
			params LineData[] lineData) :
			base(name, type, alignment,
			// projectile
			pLifetime, pAcceleration, pMaxSpeed,
			pScale, pDamage, pImpactRadius, pAnimationName,
			// ability
			cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			this.Range = range;

			// Revolutions become radians, so 1.5 revolutions gives 3π. BeamEmitter receives this
			// as its end angle.
			this.EndAngle = numRevolutions * MathHelper.TwoPi;
			this.NumBeams = numBeams;
			// The tick interval is floored at MathUtil.OneOver60, because DoBeaconUpdate processes
			// at most one tick per frame.
			this.TickInterval = Math.Max(tickInterval, MathUtil.OneOver60);

			this.Mass = mass;
			this.Friction = friction;
			this.InitialSpeed = initialSpeed;

			this.TimeToActivate = timeToActivate;
			this.OrientToFaceDirection = orientToFaceDirection;
			this.AngleFromOrientation = angleFromOrientation;
			this.KillEnemyProjectiles = killEnemyProjectiles;
			this.KillFriendlyProjectiles = killFriendlyProjectiles;

			this.Width = width;

			// The cooldown is kept longer than the projectile lifetime so that a new emitter is
			// not requested while the old one still lives.
			this.Cooldown = Math.Max(this.Cooldown, pLifetime + 0.01f);

			this.LineData = lineData;

			this.ProjectileInvulnarable = true;
			this.IsLaserAbility = true;
			this.IsAEAbility = true;

			this.Cooldown = Math.Max(this.Cooldown, this.LifetimeOfProjectile);

			// RangePower is not a constructor argument. Clone copies it through an object
			// initializer.
			this.RangePower = 0.5f;
		}

		protected FireBeamEmitter(
			// ability
			string name,
			AbilityType type,
			AbilityAlignment alignment,
			// projectile
			float pLifetime,
			float pAcceleration,
			float pMaxSpeed,
			float pMaxDistance,
			float pScale,
			float pDamage,
			ushort pImpactRadius,
			string pAnimationName,
			// ability
			float cooldown,
			float energyCost,
			float heatCost,
			float shieldCost,
			float hullCost,
			byte maxPayload,
			float globalCooldown,
			ushort ID,
			// emitter
			float range,
			int numBeams,
			float endAngle,
			float tickInterval,
			// beacon
			float mass,
			float friction,
			float initialSpeed,
			// particle
			float timeToActivate,
			bool orientToFaceDirection,
			float angleFromOrientation,
			bool killEnemyProjectiles,
			bool killFriendlyProjectiles,
			// line
			float width,
			LineData[] lineData) :
			base(name, type, alignment,
			// projectile
			pLifetime, pAcceleration, pMaxSpeed,
			pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
			// ability
			cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload,
			globalCooldown, ID)
		{
			Range = range;

			EndAngle = endAngle;
			NumBeams = numBeams;
			TickInterval = tickInterval;

			Mass = mass;
			Friction = friction;
			InitialSpeed = initialSpeed;

			TimeToActivate = timeToActivate;
			OrientToFaceDirection = orientToFaceDirection;
			AngleFromOrientation = angleFromOrientation;
			KillEnemyProjectiles = killEnemyProjectiles;
			KillFriendlyProjectiles = killFriendlyProjectiles;

			Width = width;

			LineData = lineData;

			// Only this constructor allocates the node arrays and the rotation step, so
			// DoBeaconUpdate and SpecialCaseTransferLogic need an instance built here, such as one
			// from Clone.
			PositionNodes = new PositionNode[NumBeams];
			SoundPositionNodes = new PositionNode[NumBeams];

			for (int i = 0; i < PositionNodes.Length; i++)
			{
				PositionNodes[i] = new PositionNode(Vector3.Zero);
				SoundPositionNodes[i] = new PositionNode(Vector3.Zero);
			}

			// With NumBeams = 4 the step is π/2, so Cos = 0 and Sin = 1 and each beam turns a
			// quarter circle from the last.
			float angle = MathHelper.TwoPi / NumBeams;
			Cos = (float)Math.Cos(angle);
			Sin = (float)Math.Sin(angle);
		}
		public override void UpdateLocalAbilityLogic()
		{
			DoBeaconUpdate();
			base.UpdateLocalAbilityLogic();
		}
		public override void UpdateRemoteAbilityLogic()
		{
			DoBeaconUpdate();
			base.UpdateRemoteAbilityLogic();
		}
		private void DoBeaconUpdate()
		{
			if (BeamEmitter != null)
			{
				// One-time setup waits for BeamEmitter.IsActive. Until then the method returns, so
				// no beams are placed and no damage is dealt.
				if (!HasActivated)
				{
					if (BeamEmitter.IsActive)
					{
						Entity e = ClientManager.EByID[OwnerUID];
						Color tint = e.Faction.BrightTint;
						tint.A = 126;

						for (int i = 0; i < PositionNodes.Length; i++)
						{
							Line l = LineBatch.AddDoubleAttachedLine(
								BeamEmitter, PositionNodes[i], Width, LifetimeOfProjectile - TimeToActivate, tint, LineData, 1, 1, 0, 0, true, 0);
							ClientManager.AddAnimatedSprite("circleFilled",
								AnimationType.None,
								BlendType.Additive, Color.White, 255,
								ref TDManager.ScaleAlphaRotationZero, 0, ref TDManager.ScaleAlphaRotationZero, 0.5f,
								LifetimeOfProjectile - TimeToActivate, Width, Width, 0, 0, 0, 0, 0,
								PositionNodes[i],
								0);

							// Each beam line becomes a capsule obstacle that blocks weapons of the
							// owner's enemy factions. The next block does the same for friendly
							// factions. Both record the owner as creator.
							if (KillEnemyProjectiles)
							{
								ClientManager.AddObstacle(new O_Capsule(
									l, ObstacleMaterialType.Metal),
									FactionManager.FactionEnemies[ClientManager.EByID[OwnerUID].Faction.Type], true, Obstacle.ObstructWeapons).CreatorUID = OwnerUID;
							}
							if (KillFriendlyProjectiles)
							{
								ClientManager.AddObstacle(new O_Capsule(
									l, ObstacleMaterialType.Metal),
									FactionManager.FactionFriends[ClientManager.EByID[OwnerUID].Faction.Type], true, Obstacle.ObstructWeapons).CreatorUID = OwnerUID;
							}

							// Each sound node is marked live before its loop starts. The loop is
							// silenced by setting it back to 0 when the emitter dies.
							SoundPositionNodes[i].Live = 1;
							AudioManager.PlaySmartSound3D(SBType.Loop, "electricLow", SoundPositionNodes[i], 1);
						}

						HasActivated = true;
					}
					else
						return;
				}

				bool doTickHit = false;
				// Ticks are counted only for damaging emitters. Subtracting keeps the remainder,
				// and at most one tick fires per frame.
				if (ProjectileDamage > 0)
				{
					ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;
					if (ElapsedTickInterval >= TickInterval)
					{
						doTickHit = true;
						ElapsedTickInterval -= TickInterval;
					}
				}

				Vector2 unitDir = BeamEmitter.FaceDirection;
				Vector2 dir = BeamEmitter.FaceDirection;

				ActivationPosition = BeamEmitter.Position;

				// The listener position is taken relative to the emitter so it can be projected
				// onto each beam direction.
				Vector2 listenerPos = AudioManager.ListenerTarget.GetPosition2D() - BeamEmitter.Position;
				// Length is Range * sin(lerp * π)^RangePower. It is zero at both ends of the
				// emitter's life and peaks at a lerp of 0.5. Max(0, ...) keeps Pow off negative
				// bases, and the Epsilon floor avoids a zero-length beam.
				float rangeFinal = Math.Max(
					Range * (float)Math.Pow(Math.Max(0, Math.Sin(BeamEmitter.GetRangeLerp() * MathHelper.Pi)), RangePower), MathUtil.Epsilon);
				for (int i = 0; i < NumBeams; i++)
				{
					PositionNodes[i].SetPosition(new Vector3(BeamEmitter.Position.X + unitDir.X * rangeFinal, 0, BeamEmitter.Position.Y + unitDir.Y * rangeFinal));
					// The dot product is clamped to [0, rangeFinal], which gives the closest point
					// on the beam segment to the listener. A listener 30 units along a 20-unit
					// beam maps to 20.
					float projLength = MathHelper.Clamp(
						listenerPos.X * unitDir.X + listenerPos.Y * unitDir.Y, 0, rangeFinal);

					SoundPositionNodes[i].SetPosition(new Vector3(BeamEmitter.Position.X + unitDir.X * projLength, 0, BeamEmitter.Position.Y + unitDir.Y * projLength));

					if (doTickHit)
					{
						// ActivationDirection is set to this beam's direction just before the
						// laser query, which is passed the ability itself.
						ActivationDirection = unitDir;
						Vector2 damageDir = -unitDir;

						ClientManager.GetLaserCollisions(this, rangeFinal, Width, 1, 1, 0, 0, 0, true);

						// Walking backward while removing leaves the hit list empty for the next
						// beam's query.
						for (int j = HitEnemyEntityUIDs.Count - 1; j >= 0; j--)
						{
							ClientManager.EByID[HitEnemyEntityUIDs[j]].DealDirectDamage(this, ProjectileDamage, OwnerUID, damageDir, false);
							HitEnemyEntityUIDs.RemoveAt(j);
						}
					}

					// This is a 2D rotation by the precomputed step, so the next iteration handles
					// the next beam.
					unitDir.X = dir.X * Cos - dir.Y * Sin;
					unitDir.Y = dir.X * Sin + dir.Y * Cos;
					dir = unitDir;
				}

				// Once the emitter is no longer live, the loops are silenced and the reference is
				// dropped, which re-enables UniqueCanActivate.
				if (BeamEmitter.Live == 0)
				{
					for (int i = 0; i < SoundPositionNodes.Length; i++)
					{
						SoundPositionNodes[i].Live = 0;
					}
					BeamEmitter = null;
				}
			}
		}
		public override bool UniqueCanActivate()
		{
			if (BeamEmitter != null)
			{
				if (CanAddErrorMessage())
					AddErrorMessage(CydeTia.GUI.ErrorMessage.AbilityAlreadyActive, () =>
					{
						// The message shows progress through the emitter's lifetime, and shows 1
						// once the emitter is gone.
						return BeamEmitter != null ? (BeamEmitter.Lifetime - BeamEmitter.LifetimeRemaining) / BeamEmitter.Lifetime : 1;
					}, 0);
				return false;
			}

			return base.UniqueCanActivate();
		}
		public override void Activate()
		{
			// Rotation is refreshed only when oriented. Otherwise the previous Rotation value is
			// reused.
			if (OrientToFaceDirection)
			{
				Rotation = ClientManager.EByID[OwnerUID].SimulationState.Rotation;
				Rotation += AngleFromOrientation;
			}

			BeamEmitter = new BeamEmitter(
				OwnerUID, this, EndAngle, Friction, Mass, InitialSpeed,
				NumBeams, Rotation, TimeToActivate);
			ClientManager.AddProjectile(BeamEmitter);

			// Priming the timer to a full interval makes the first damage tick happen on the first
			// active frame.
			ElapsedTickInterval = TickInterval;
			HasActivated = false;
			// This call returns early unless the emitter is already active.
			DoBeaconUpdate();

			AudioManager.PlaySound3D(SBType.Shot, "mineDrop2", ref ActivationPosition, 1);

			base.Activate();
		}
		public override void ActivateRemote(float latency)
		{
			BeamEmitter = new BeamEmitter(
				OwnerUID, ref ActivationPosition, ref ActivationDirection, this, EndAngle, Friction, Mass, InitialSpeed,
				NumBeams, Rotation, TimeToActivate);
			BeamEmitter.ID = ProjectileID;
			// ApplyPrediction uses the sent activation time and the latency to advance the remote
			// copy.
			BeamEmitter.ApplyPrediction(NetworkActivationTime, latency, 1);
			ClientManager.AddProjectile(BeamEmitter);

			ElapsedTickInterval = TickInterval;
			HasActivated = false;

			AudioManager.PlaySound3D(SBType.Shot, "mineDrop2", ref ActivationPosition, 1);

			DoBeaconUpdate();
		}
		public override Projectile CreateRemoteProjectile()
		{
			// The created projectile is also kept as BeamEmitter so that DoBeaconUpdate drives it.
			BeamEmitter = new BeamEmitter(OwnerUID, this, EndAngle, Friction, Mass, InitialSpeed,
				NumBeams, Rotation, TimeToActivate);

			return BeamEmitter;
		}
		public override void WriteUniqueActivationData()
		{
			WriteActivationPosition();
			WriteActivationTime();

			WriteActivationDirection();
			WriteProjectileID();

			// Rotation is written only when oriented. ReadActivationPacket must read the fields in
			// this same order and under the same condition.
			if (OrientToFaceDirection)
				NetManager.WriteAsHalfSingle(Rotation);
		}
		public override void ReadActivationPacket()
		{
			ReadActivationPosition();
			ReadActivationTime();

			ReadActivationDirection();
			ReadProjectileID();

			if (OrientToFaceDirection)
				Rotation = NetManager.ReadHalfSingle();
		}

		public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
		{
			// The same score decides both whether to select the ability and whether to fire it.
			return ShouldActivateUniqueLogic(ai);
		}
		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			float val = 0;

			if (KillEnemyProjectiles)
			{
				val += AIShip.DoGenericAvoidanceLogic(this, ai, Range, true, false, false);
			}
			if (ProjectileDamage > 0 && ai.TargetUID != 0)
			{
				// Weaker piloting widens the considered range. A OneMinusPiloting of 0.5 gives 1.5
				// × Range.
				float range = Range * (1 + ai.OneMinusPiloting);
				ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, range, true, true);

				// With range 100, distance 50 and an exponent of 3, the factor is 1 - 0.125 =
				// 0.875, multiplied by the hit count and GlobalCooldownMedium. At or beyond the
				// range it drops to 0.
				val += Math.Max(0, 1 - (float)Math.Pow(ai.DistanceToTarget / range, 6 * ai.OneMinusPiloting)) * HitEnemyEntityUIDs.Count * GlobalCooldownMedium;
				HitEnemyEntityUIDs.Clear();
			}
			return val;
		}
		public override Ability Clone()
		{
			return new FireBeamEmitter(
					Name, Type, Alignment,
					// projectile
					LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile,
					MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
					// ability
					this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, GlobalCooldown, ID,
					// emitter
					Range, NumBeams, EndAngle, TickInterval,
					// beacon
					Mass, Friction, InitialSpeed,
					// particle
					TimeToActivate, OrientToFaceDirection, AngleFromOrientation, KillEnemyProjectiles, KillFriendlyProjectiles,
					// line
					Width, LineData)
			{
				RangePower = this.RangePower
			};
		}

		public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
		{
			FireBeamEmitter lwe = originalAbility as FireBeamEmitter;
			// The new instance takes over the original's emitter and node arrays, so it keeps
			// driving the beams already in the world.
			this.BeamEmitter = lwe.BeamEmitter;
			this.SoundPositionNodes = lwe.SoundPositionNodes;
			this.PositionNodes = lwe.PositionNodes;
		}
	}
}
