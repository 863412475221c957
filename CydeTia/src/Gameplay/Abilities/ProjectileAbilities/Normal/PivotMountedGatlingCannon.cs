/*
 * Fires a rapid stream of projectiles whose spread widens with each shot and eases back toward a
 * minimum while not firing. A local shot removes the owner's forward velocity to form Inertia,
 * rotates the aim by a random angle inside the current cone, and spawns a GattlingLaserBeam moving
 * at Inertia plus muzzle speed. It then plays sounds and writes a packet with position, time,
 * direction, projectile id and inertia. Remote clients read the same fields and rebuild the
 * projectile with latency prediction. UpdateLocalAbilityLogic decays and clamps the cone each
 * frame, and the AI methods score firing and compute a lead offset.
 */
using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;

using System;
using System.Linq;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
	public class PivotMountedGatlingCannon : ProjectileAbility
	{
		#region Members
		// unique behavior member variables
		public Vector2 Inertia;
		public float MinConeAngle;
		public float MaxConeAngle;
		public float CurrentConeAngle;
		public float ConeAngleIncreasePerShot;
		public float ConeAngleEasingSpeed;

		public int AccuracyPower;

		public string ShotSoundCueName;
		public string SmartSoundCueName;
		public float TimeBetweenSmartSounds;

		private float TimeOfLastSmartSound;
		/// <summary>
		/// The aim before spread, set from the button or by the AI scoring method.
		/// </summary>
		private Vector2 Direction;
		#endregion

		#region Constructors
		public PivotMountedGatlingCannon(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
		                                 float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost,
		                                 float hullCost, byte maxPayload, float minConeAngle, float maxConeAngle, float coneAngleIncreasePerShot, float coneAngleEasingSpeed,
		                                 int accuracyPower, string shotSoundCueName, string smartSoundCueName, int numProjectilesToSkipBetweenSmartSounds)
			: base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost,
			       hullCost, maxPayload)
		{

			MinConeAngle = minConeAngle;
			MaxConeAngle = maxConeAngle;
			ConeAngleIncreasePerShot = coneAngleIncreasePerShot;
			ConeAngleEasingSpeed = coneAngleEasingSpeed;
			// Forces an odd power, e.g. 4 becomes 4+(1-0)=5 while 3 stays 3, so the random sample
			// in Activate keeps its sign and spread falls on both sides.
			AccuracyPower = accuracyPower + (1 - (accuracyPower % 2)); // auto-make odd
			ShotSoundCueName = shotSoundCueName;
			SmartSoundCueName = smartSoundCueName;
			// Example: skipping 2 with a 0.1 s cooldown gives 0.25 s. With shots at 0, 0.1, 0.2
			// and 0.3, the loop sound plays at 0 and again at 0.3; the extra half cooldown puts
			// the threshold between shot times.
			TimeBetweenSmartSounds = (numProjectilesToSkipBetweenSmartSounds + 0.5f) * Cooldown;

			ActivationState = ButtonWrapperState.Pressed;
		}
		/// <summary>
		/// Takes TimeBetweenSmartSounds and AccuracyPower already derived, so Clone does not
		/// recompute or re-adjust them.
		/// </summary>
		protected PivotMountedGatlingCannon(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance,
		                                    float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost,
		                                    float hullCost, byte maxPayload, float globalCooldown, ushort ID, float minConeAngle, float maxConeAngle, float coneAngleIncreasePerShot,
		                                    float coneAngleEasingSpeed, int accuracyPower, string shotSoundCueName, string smartSoundCueName, float timeBetweenSmartSounds)
			: base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
			       cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
		{
			MinConeAngle = minConeAngle;
			MaxConeAngle = maxConeAngle;
			ConeAngleIncreasePerShot = coneAngleIncreasePerShot;
			ConeAngleEasingSpeed = coneAngleEasingSpeed;
			AccuracyPower = accuracyPower;
			ShotSoundCueName = shotSoundCueName;
			SmartSoundCueName = smartSoundCueName;
			TimeBetweenSmartSounds = timeBetweenSmartSounds;
		}
		#endregion

		#region Logic
		public override void Activate()
		{
			// get owner
			Entity owner = ClientManager.EByID[OwnerUID];

			if (Button != null)
			{
				Direction = Button.Direction;
				Direction.Y *= -1;
			}

			// do rest of ability logic
			#region Calculate Inertia
			Inertia.X = owner.SimulationState.Velocity.X;
			// Velocity Z is used as the planar Y axis.
			Inertia.Y = owner.SimulationState.Velocity.Z;

			// calculate forward portion of inertia
			Vector2 forwardVelComponent = (Inertia.X * owner.SimulationState.FaceDirection.X + Inertia.Y * owner.SimulationState.FaceDirection.Y) * owner.SimulationState.FaceDirection;

			// remove forward portion of inertia
			Inertia.X -= forwardVelComponent.X;
			// What remains is sideways drift. Example: velocity (3,4) facing (1,0) gives forward
			// (3,0) and inertia (0,4).
			Inertia.Y -= forwardVelComponent.Y;
			#endregion
			#region Calculate ActivationDirection - If current cone angle isn't 0, try to buck its standard accuracy deviation by a distribution
			if (CurrentConeAngle != 0.0f)
			{
				// A uniform sample in [-1,1] raised to an odd power keeps its sign but clusters
				// near 0. With power 3, a sample of 0.5 gives 0.125 of the cone.
				float randScale = (float)Math.Pow(ClientManager.Rand.NextDouble() * 2.0 - 1.0f, AccuracyPower);
				float scaledConeAngle = CurrentConeAngle * randScale;
				// sinOfConeAngle holds the cosine and cosOfConeAngle the sine; the two lines below
				// rotate Direction by scaledConeAngle.
				float sinOfConeAngle = (float)Math.Cos(scaledConeAngle);
				float cosOfConeAngle = (float)Math.Sin(scaledConeAngle);

				ActivationDirection.X = Direction.X * sinOfConeAngle - Direction.Y * cosOfConeAngle;
				ActivationDirection.Y = Direction.X * cosOfConeAngle + Direction.Y * sinOfConeAngle;
			}
			else
			{
				ActivationDirection = Direction;
			}
			#endregion
			#region Increase Cone Angle
			// Widened after this shot's direction is chosen, so the first shot after a rest uses
			// the narrower cone.
			CurrentConeAngle += ConeAngleIncreasePerShot;
			#endregion
			#region Create and add new GattlingLaserBeam

			// create projectile
			GattlingLaserBeam projectile = new GattlingLaserBeam(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Inertia + ActivationDirection * MaxSpeedOfProjectile);

			// add to manager
			ClientManager.AddProjectile(projectile);

			// Sounds play before the activation packet is written.
			DoSoundLogic(projectile);

			// send messages
			WriteActivationPacket();

			#endregion
		}

		private void DoSoundLogic(Projectile projectile)
		{
			if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastSmartSound >= TimeBetweenSmartSounds)
			{
                AudioManager.PlaySmartSound3D(SBType.Loop, SmartSoundCueName, projectile);

				TimeOfLastSmartSound = ClientManager.TotalElapsedGameTimeSeconds;
			}

            AudioManager.PlaySound3D(Audio.SBType.Shot, ShotSoundCueName, ref projectile.Position);
		}
		public override void ActivateRemote(float latency)
		{
			// create projectile
			GattlingLaserBeam projectile = new GattlingLaserBeam(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Inertia + ActivationDirection * MaxSpeedOfProjectile);

			// The remote path does the same sound logic, then assigns the networked projectile ID
			// before prediction and adding.
			DoSoundLogic(projectile);
			// set uid
			projectile.ID = ProjectileID;

			// attempt do apply prediction on the remote projectile, telling the function to bypass the network status test
			projectile.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

			// add to manager
			ClientManager.AddProjectile(projectile);
		}

		public override void UpdateLocalAbilityLogic()
		{
			// update cone angle
			if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime >= Cooldown)
			{
				// Eases only once a full cooldown has passed since the last shot, i.e. while not
				// firing. Example: speed 0.1, multiplier 1, cone 0.3, min 0.05 gives
				// 0.3+(-0.25)(0.1)=0.275.
				CurrentConeAngle += (MinConeAngle - CurrentConeAngle) * (float)Math.Pow(ConeAngleEasingSpeed, ClientManager.TimeSmoothMultiplier);
			}

			// put in open range
			CurrentConeAngle = Math.Max(MinConeAngle, CurrentConeAngle);
			// The clamp runs every frame; because Min is applied first and Max second, Max wins if
			// the two overlap.
			CurrentConeAngle = Math.Min(CurrentConeAngle, MaxConeAngle);

			// call base update
			base.UpdateLocalAbilityLogic();
		}
		#endregion

		#region Activation Packet Logic
		public override void WriteUniqueActivationData()
		{
			// write position
			WriteActivationPosition();

			// write time
			WriteActivationTime();

			// write direction
			WriteActivationDirection();

			// write projectile id
			WriteProjectileID();

			// write inertia
			NetManager.WriteAsHalfVector2(Inertia);
		}
		public override void ReadActivationPacket()
		{
			// read position
			ReadActivationPosition();

			// read time
			ReadActivationTime();

			// read direction
			ReadActivationDirection();

			// read projectile id
			ReadProjectileID();

			// read inertia
			Inertia = NetManager.ReadHalfVector2();
		}
		#endregion

		#region Create Remote Projectile
		public override Projectile CreateRemoteProjectile()
		{
			// Uses Inertia plus the muzzle speed as velocity, like the Activate paths.
			return new GattlingLaserBeam(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Inertia + ActivationDirection * MaxSpeedOfProjectile);
		}
		#endregion

		#region AI
		public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
		{
			return ShouldActivateUniqueLogic(ai);
		}
		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			if (ai.TargetUID != 0)
			{
				float elapsedTime = ClientManager.TotalElapsedGameTimeSeconds - ActivationTime;
				Direction = ai.NormalizedVectorToTarget;

				// The distance term is 1-(d/max)^2 floored at 0: at half the projectile's max
				// distance it is 0.75, and at or beyond max it is 0.
				float val = (float)Math.Pow(1.0f - ai.FaceDirectionDotToSimulatedTarget, ai.OneMinusSqrtPiloting * 0.8f) * Math.Max(0.0f, 1.0f - (float)Math.Pow(ai.DistanceToSimulatedTarget / MaxDistanceOfProjectile, 2.0)) * ai.ManueverResponseMultiplier() * 2.0f;
				// Boosts the score right after firing: 0.5 s elapsed multiplies it by 4.
				if (elapsedTime < 1.0f && elapsedTime > 0.0f) val /= (elapsedTime * elapsedTime);

				return val;
			}
			return 0.0f;
		}
		/// <summary>
		/// Solves a·t²+b·t+c=0 for the time at which a projectile, at muzzle speed plus the
		/// shooter's sideways drift, reaches the moving target. The AI's lead offset is relative
		/// velocity times that time. Example: with zero relative velocity, a=s², b=0 and c=-d²,
		/// giving t=d/s.
		/// </summary>
		public override void CalculateAttackOffset(AIShip ai)
		{
			// calculate velocity difference between you and target
			Vector2 velBetween, proj;
			velBetween = new Vector2();
			// remove inertia in the forward direction from projectile velocity
			proj = (ai.SimulationState.Velocity.X * ai.SimulationState.FaceDirection.X + ai.SimulationState.Velocity.Z * ai.SimulationState.FaceDirection.Y) * ai.SimulationState.FaceDirection;

			velBetween.X = ai.TargetVelocity.X - (ai.SimulationState.Velocity.X - proj.X);
			velBetween.Y = ai.TargetVelocity.Y - (ai.SimulationState.Velocity.Z - proj.Y);

			// calculate speed diff squared
			float DirDiffSquaredMag = velBetween.X * velBetween.X + velBetween.Y * velBetween.Y;

			// create coefficients of polynomial
			float a = MaxSpeedOfProjectile * MaxSpeedOfProjectile - DirDiffSquaredMag;
			float b = 2.0f * ai.DistanceToTarget * (-ai.NormalizedVectorToTarget.X * velBetween.X + -ai.NormalizedVectorToTarget.Y * velBetween.Y);
			float c = -ai.DistanceToTargetSquared;

			// assume target path always crosses vector
			ai.OffsetVectorCalculated.X = velBetween.X * LifetimeOfProjectileInFrames;
			// The default offset uses the full projectile lifetime, which is kept when no real
			// root exists or the root exceeds the lifetime.
			ai.OffsetVectorCalculated.Y = velBetween.Y * LifetimeOfProjectileInFrames;

			// assume positive descriminant and positive hitting time
			float hittingTime;
			float discriminant = b * b - 4 * a * c;
			if (discriminant >= 0)
			{
				// Takes the root with +sqrt.
				hittingTime = (-b + (float)Math.Sqrt(discriminant)) * (0.5f / a);
				if (hittingTime <= LifetimeOfProjectileInFrames)
				{
					ai.OffsetVectorCalculated.X = velBetween.X * hittingTime;
					ai.OffsetVectorCalculated.Y = velBetween.Y * hittingTime;
				}
			}
		}
		#endregion

		#region Abstract Logic
		public override Ability Clone()
		{
			// Passes the stored TimeBetweenSmartSounds and already-odd AccuracyPower through the
			// protected constructor.
			return new PivotMountedGatlingCannon(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
			                                     ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
											     MaxPayload, GlobalCooldown, ID, MinConeAngle, MaxConeAngle, ConeAngleIncreasePerShot, ConeAngleEasingSpeed, AccuracyPower, ShotSoundCueName,
			                                     SmartSoundCueName, TimeBetweenSmartSounds);
		}
		#endregion
	}
}
