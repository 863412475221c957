/*
 * A rapid-fire laser whose spread widens with each shot and relaxes once firing stops. A local
 * Activate takes the owner's sideways drift as Inertia, rotates the face direction by a random
 * angle inside CurrentConeAngle, and spawns a GattlingLaserBeam moving at Inertia plus
 * MaxSpeedOfProjectile along that direction. It then plays sounds and writes an activation packet.
 * The packet carries position, time, direction, projectile ID and Inertia, so ActivateRemote and
 * CreateRemoteProjectile rebuild the same beam without re-rolling spread. UpdateLocalAbilityLogic
 * eases and clamps the cone, and two AI hooks adjust the activation score and compute a lead
 * offset for moving targets.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class GattlingLaserCannon : ProjectileAbility
    {
        /// <summary>
        /// Owner velocity minus its part along the face direction; added to each beam's velocity
        /// and sent at half precision.
        /// </summary>
        public Vector2 Inertia;
        public float MinConeAngle;
        public float MaxConeAngle;
        /// <summary>
        /// In radians, since it feeds Math.Cos and Math.Sin. Clone does not copy it, so a new
        /// instance starts at 0 and its first shot is not rotated.
        /// </summary>
        public float CurrentConeAngle;
        public float ConeAngleIncreasePerShot;
        public float ConeAngleEasingSpeed;
        /// <summary>
        /// Odd after the public constructor, so the signed random value in Activate keeps its sign
        /// when raised to this power.
        /// </summary>
        public int AccuracyPower;
        public string ShotSoundCueName;
        public string SmartSoundCueName;
        public float TimeBetweenSmartSounds;

        /// <summary>
        /// Starts at 0, so the first loop sound plays once total game time reaches
        /// TimeBetweenSmartSounds.
        /// </summary>
        float TimeOfLastSmartSound;

        public GattlingLaserCannon
        (
            string name,
            AbilityType type,
            AbilityAlignment alignment,
            float pLifetime,
            float pAcceleration,
            float pMaxSpeed,
            float pScale,
            float pDamage,
            ushort pImpactRadius,
            string pAnimationName,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float minConeAngle,
            float maxConeAngle,
            float coneAngleIncreasePerShot,
            float coneAngleEasingSpeed,
            int accuracyPower,
            string shotSoundCueName,
            string smartSoundCueName,
            int numProjectilesToSkipBetweenSmartSounds
        )
            : base
            (
            name,
            type,
            alignment,
            pLifetime,
            pAcceleration,
            pMaxSpeed,
            pScale,
            pDamage,
            pImpactRadius,
            pAnimationName,
            cooldown,
            energyCost,
            heatCost,
            shieldCost,
            hullCost,
            maxPayload
            )
        {
            ActivationState = ButtonWrapperState.Pressed;
            MinConeAngle = minConeAngle;
            MaxConeAngle = maxConeAngle;
            ConeAngleIncreasePerShot = coneAngleIncreasePerShot;
            ConeAngleEasingSpeed = coneAngleEasingSpeed;
            // Forces an odd exponent: 2 becomes 3, while 3 stays 3. An even exponent would make
            // every random offset in Activate non-negative, so shots would stray to one side only.
            AccuracyPower = accuracyPower + (1 - (accuracyPower % 2));
            ShotSoundCueName = shotSoundCueName;
            SmartSoundCueName = smartSoundCueName;
            // Example: skipping 3 projectiles with a 0.1 s Cooldown gives 0.35 s; with shots every
            // 0.1 s the check in DoSoundLogic passes on every fourth shot (0.4 >= 0.35), and the
            // extra half cooldown tolerates slightly early shots.
            TimeBetweenSmartSounds = (numProjectilesToSkipBetweenSmartSounds + 0.5f) * Cooldown;
            IsLaserAbility = true;
        }

        protected GattlingLaserCannon(
            string name,
            AbilityType type,
            AbilityAlignment alignment,
            float pLifetime,
            float pAcceleration,
            float pMaxSpeed,
            float pMaxDistance,
            float pScale,
            float pDamage,
            ushort pImpactRadius,
            string pAnimationName,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float globalCooldown,
            ushort ID,
            float minConeAngle,
            float maxConeAngle,
            float coneAngleIncreasePerShot,
            float coneAngleEasingSpeed,
            int accuracyPower,
            string shotSoundCueName,
            string smartSoundCueName,
            float timeBetweenSmartSounds
        )
            : base
            (
            name,
            type,
            alignment,
            pLifetime,
            pAcceleration,
            pMaxSpeed,
            pMaxDistance,
            pScale,
            pDamage,
            pImpactRadius,
            pAnimationName,
            cooldown,
            energyCost,
            heatCost,
            shieldCost,
            hullCost,
            maxPayload,
            globalCooldown,
            ID
            )
        {
            // Values are stored as given, because Clone passes the already derived exponent and
            // sound interval.
            MinConeAngle = minConeAngle;
            MaxConeAngle = maxConeAngle;
            ConeAngleIncreasePerShot = coneAngleIncreasePerShot;
            ConeAngleEasingSpeed = coneAngleEasingSpeed;
            AccuracyPower = accuracyPower;
            ShotSoundCueName = shotSoundCueName;
            SmartSoundCueName = smartSoundCueName;
            TimeBetweenSmartSounds = timeBetweenSmartSounds;
        }

        public override void Activate()
        {
            Entities.Entity parEnt = ClientManager.EByID[OwnerUID];
            Inertia.X = parEnt.SimulationState.Velocity.X;
            Inertia.Y = parEnt.SimulationState.Velocity.Z;

            // Velocity Z serves as the 2D Y axis. If FaceDirection is unit length, subtracting
            // this projection leaves only sideways drift: velocity (3, 4) facing (1, 0) gives
            // Inertia (0, 4), so the beam inherits strafe speed but not forward speed.
            Vector2 parProjection = (Inertia.X * parEnt.SimulationState.FaceDirection.X + Inertia.Y * parEnt.SimulationState.FaceDirection.Y) * parEnt.SimulationState.FaceDirection;
            Inertia.X -= parProjection.X;
            Inertia.Y -= parProjection.Y;

            // With a zero cone, ActivationDirection keeps whatever value it had before this call.
            if (CurrentConeAngle != 0)
            {
                // NextDouble * 2 - 1 lies in [-1, 1); an odd power keeps the sign and pulls values
                // toward 0, so a higher AccuracyPower clusters shots near the centre. Example: 0.5
                // cubed is 0.125, so a 0.2 rad cone gives a 0.025 rad offset.
                float alpha = (float)Math.Pow(ClientManager.Rand.NextDouble() * 2.0 - 1.0, (double)AccuracyPower);
                float beta = CurrentConeAngle * alpha;
                float cos = (float)Math.Cos(beta);
                float sin = (float)Math.Sin(beta);

                ActivationDirection.X = parEnt.SimulationState.FaceDirection.X * cos - parEnt.SimulationState.FaceDirection.Y * sin;
                ActivationDirection.Y = parEnt.SimulationState.FaceDirection.X * sin + parEnt.SimulationState.FaceDirection.Y * cos;
            }

            // Widened after the roll, so this shot used the previous spread; the cap is applied
            // only in UpdateLocalAbilityLogic, so the angle can exceed MaxConeAngle until then.
            CurrentConeAngle += ConeAngleIncreasePerShot;

            GattlingLaserBeam par_Projectile = new GattlingLaserBeam(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Inertia + (ActivationDirection * MaxSpeedOfProjectile));
            ClientManager.AddProjectile(par_Projectile);
            DoSoundLogic(par_Projectile);
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // The received direction and Inertia are used as they are, so remote clients show the
            // sender's spread, and their own cone angle is untouched.
            GattlingLaserBeam par_Projectile = new GattlingLaserBeam(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Inertia + (ActivationDirection * MaxSpeedOfProjectile));
            DoSoundLogic(par_Projectile);
            par_Projectile.ID = ProjectileID;
            // ID is copied from the packet before prediction runs from NetworkActivationTime and
            // the given latency.
            par_Projectile.ApplyPrediction(NetworkActivationTime, latency, 0.3333f);
            ClientManager.AddProjectile(par_Projectile);
        }

        private void DoSoundLogic(Projectile projectile)
        {
            // The looping sound is attached to at most one beam per TimeBetweenSmartSounds, while
            // the shot sound below plays for every beam, local or remote.
            if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastSmartSound >= TimeBetweenSmartSounds)
            {
                AudioManager.PlaySmartSound3D(SBType.Loop, SmartSoundCueName, projectile);
                TimeOfLastSmartSound = ClientManager.TotalElapsedGameTimeSeconds;
            }

            AudioManager.PlaySound3D(SBType.Shot, ShotSoundCueName, ref projectile.Position);
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Easing toward MinConeAngle starts only once a full Cooldown has passed since the
            // last activation. Example: at 0.5 with minimum 0.1 and an ease factor of 0.2, the
            // angle becomes 0.5 + (0.1 - 0.5) * 0.2 = 0.42.
            if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime >= Cooldown)
            {
                CurrentConeAngle += (MinConeAngle - CurrentConeAngle) * MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(ConeAngleEasingSpeed, ClientManager.TimeSmoothMultiplier);
            }

            // The clamp runs every update, whether or not easing ran.
            CurrentConeAngle = Math.Max(MinConeAngle, CurrentConeAngle);
            CurrentConeAngle = Math.Min(CurrentConeAngle, MaxConeAngle);

            base.UpdateLocalAbilityLogic();
        }

        public override void WriteUniqueActivationData()
        {
            // Order must match ReadActivationPacket exactly: position, time, direction, projectile
            // ID, then Inertia.
            WriteActivationPosition();
            WriteActivationTime();
            WriteActivationDirection();
            WriteProjectileID();
            NetManager.WriteAsHalfVector2(Inertia);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadActivationDirection();
            ReadProjectileID();
            Inertia = NetManager.ReadHalfVector2();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Built the same way as in ActivateRemote, but without sound, packet ID or prediction.
            return new GattlingLaserBeam(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Inertia + (ActivationDirection * MaxSpeedOfProjectile));
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float tDif = ClientManager.TotalElapsedGameTimeSeconds - ActivationTime;

            // Between 0 and 1 s after a shot, the base score is divided by tDif squared, so it is
            // multiplied by 4 at 0.5 s and by 100 at 0.1 s; at 0 or from 1 s on it is unchanged.
            if(tDif < 1.0f && tDif > 0.0f)
            {
                return base.ShouldActivateUniqueLogic(ai) / (tDif * tDif);
            }

            return base.ShouldActivateUniqueLogic(ai);
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            Vector2 facePar;
            // Part of the AI ship's velocity along its face direction; the rest is the sideways
            // drift that Activate passes on as Inertia.
            facePar.X = (ai.SimulationState.Velocity.X * ai.SimulationState.FaceDirection.X + ai.SimulationState.Velocity.Z * ai.SimulationState.FaceDirection.Y) * ai.SimulationState.FaceDirection.X;
            facePar.Y = (ai.SimulationState.Velocity.X * ai.SimulationState.FaceDirection.X + ai.SimulationState.Velocity.Z * ai.SimulationState.FaceDirection.Y) * ai.SimulationState.FaceDirection.Y;

            Vector2 targetVelocity;
            // Target velocity relative to the beam's inherited sideways drift.
            targetVelocity.X = ai.TargetVelocity.X - (ai.SimulationState.Velocity.X - facePar.X);
            targetVelocity.Y = ai.TargetVelocity.Y - (ai.SimulationState.Velocity.Z - facePar.Y);

            float A = targetVelocity.X * targetVelocity.X + targetVelocity.Y * targetVelocity.Y;//Magnitude of target velocity minus velocity against the ship in circling direction squared
            // Solves for intercept time t in (s² - |v|²) t² + 2d(-n·v) t - d² = 0, which comes
            // from |d·n + v·t| = s·t, with s the projectile speed, d the distance, n the unit
            // vector to the target and v the relative target velocity.
            float Aa = (MaxSpeedOfProjectile * MaxSpeedOfProjectile) - A;
            float B = 2.0f * ai.DistanceToTarget * (
                                                    -ai.NormalizedVectorToTarget.X * targetVelocity.X +
                                                    -ai.NormalizedVectorToTarget.Y * targetVelocity.Y);
            float C = -ai.DistanceToTargetSquared;

            // Fallback lead: how far the target drifts over the beam's whole lifetime.
            ai.OffsetVectorCalculated.X = targetVelocity.X * LifetimeOfProjectileInFrames;
            ai.OffsetVectorCalculated.Y = targetVelocity.Y * LifetimeOfProjectileInFrames;


            float optimalProjectile;
            float discriminant = B * B - 4.0f * Aa * C;

            if (discriminant >= 0)
            {
                // With Aa > 0 and C < 0 the roots have opposite signs, and the + root is the
                // positive one. Example: s = 10, d = 100, n = (1, 0), v = (0, 6) gives Aa = 64, B
                // = 0, discriminant 2,560,000, t = 1600 / 128 = 12.5, and offset (0, 75), which is
                // 125 = 10 * 12.5 away.
                optimalProjectile = (-B + (float)Math.Sqrt(discriminant)) * (0.5f / Aa);
                if (optimalProjectile <= LifetimeOfProjectileInFrames)//If this is false, then it is still better to use normal aiming
                {
                    ai.OffsetVectorCalculated.X = targetVelocity.X * optimalProjectile;
                    ai.OffsetVectorCalculated.Y = targetVelocity.Y * optimalProjectile;
                }
            }
        }

        public override Ability Clone()
        {
            // The protected constructor carries over ID, GlobalCooldown and
            // MaxDistanceOfProjectile, while CurrentConeAngle, Inertia and the last sound time
            // start fresh.
            return new GattlingLaserCannon(
                Name,
                Type,
                Alignment,
                LifetimeOfProjectile,
                AccelerationRateOfProjectile,
                SpeedCapOfProjectile,
                MaxDistanceOfProjectile,
                ProjectileScale,
                ProjectileDamage,
                ProjectileImpactRadius,
                ProjectileAnimationName,
                Cooldown,
                EnergyCost,
                HeatCost,
                ShieldCost,
                HullCost,
                MaxPayload,
                GlobalCooldown,
                ID,
                MinConeAngle,
                MaxConeAngle,
                ConeAngleIncreasePerShot,
                ConeAngleEasingSpeed,
                AccuracyPower,
                ShotSoundCueName,
                SmartSoundCueName,
                TimeBetweenSmartSounds
            );
        }
    }
}
