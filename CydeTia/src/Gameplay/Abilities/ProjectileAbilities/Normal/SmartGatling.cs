/*
 * Implements a homing beam gun that needs beacons on enemies: each shot cycles to the next beacon
 * target, aims at a predicted intercept point, and rotates the aim by a random angle inside a
 * cone. The cone widens with each shot, eases back toward its minimum once a full Cooldown passes
 * without firing, and is clamped between MinConeAngle and MaxConeAngle. Every shot writes an
 * activation packet with position, time, direction, projectile ID and target, which the remote
 * side reads back in the same order to rebuild the beam and advance it by latency. A looping sound
 * plays at a limited rate, while a shot sound plays on every beam.
 */
using System;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Projectiles;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Input;
using CydeTia.Util;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class SmartGatling : HomingProjectileAbility
    {
        #region Fields

        /// <summary>
        /// CurrentConeAngle is the running spread; the other four values set its range, how much it
        /// grows per shot, and how fast it eases back.
        /// </summary>
        public float MinConeAngle, MaxConeAngle, CurrentConeAngle, ConeAngleIncreasePerShot, ConeAngleEasingSpeed;
        public int AccuracyPower;
        public string ShotSoundCueName, SmartSoundCueName;
        public float TimeBetweenSmartSounds;
        /// <summary>
        /// Game time of the last looping sound, compared with TimeBetweenSmartSounds.
        /// </summary>
        float TimeOfLastSmartSound;
        Vector2 Direction;
        /// <summary>
        /// Index into the owner's BeaconTargetUIDS that advances with each shot.
        /// </summary>
        int BeaconIndex;

        #endregion

        #region Constructor

        public SmartGatling(string name, AbilityType type, AbilityAlignment alignment,
                            float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName,
                            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                            float minConeAngle, float maxConeAngle, float coneAngleIncreasePerShot, float coneAngleEasingSpeed, int accuracyPower, string shotSoundCueName, string smartSoundCueName, int numProjectilesToSkipBetweenSmartSounds)
            : base(name, type, alignment,
                    pLifetime, pAcceleration, pMaxSpeed, (float)Math.PI, pScale, pDamage, pImpactRadius, pAnimationName,
                    cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, false)
        {
            MinConeAngle = minConeAngle;
            MaxConeAngle = maxConeAngle;
            ConeAngleIncreasePerShot = coneAngleIncreasePerShot;
            ConeAngleEasingSpeed = coneAngleEasingSpeed;
            // Forces an odd exponent: 2 becomes 3, and 3 stays 3. An odd power keeps the sign of
            // the random value, so the spread falls on both sides of the aim.
            AccuracyPower = accuracyPower + (1 - accuracyPower % 2);
            ShotSoundCueName = shotSoundCueName;
            SmartSoundCueName = smartSoundCueName;
            // Example: skipping 3 with a Cooldown of 0.1 gives 0.35 s, so at that fire rate the
            // looping sound plays on every fourth shot, and the extra half cooldown absorbs timing
            // jitter.
            TimeBetweenSmartSounds = (numProjectilesToSkipBetweenSmartSounds + 0.5f) * Cooldown;
            this.ActivationState = ButtonWrapperState.Pressed;
            IsLaserAbility = true;
        }
        protected SmartGatling(string name, AbilityType type, AbilityAlignment alignment,
                            float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float viewAngleCos, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName,
                            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID,
                            float minConeAngle, float maxConeAngle, float coneAngleIncreasePerShot, float coneAngleEasingSpeed, int accuracyPower, string shotSoundCueName, string smartSoundCueName, float timeBetweenSmartSounds)
            : base(name, type, alignment,
                            pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, viewAngleCos, pScale, pDamage, pImpactRadius, pAnimationName,
                            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID, false)
        {
            MinConeAngle = minConeAngle;
            MaxConeAngle = maxConeAngle;
            ConeAngleIncreasePerShot = coneAngleIncreasePerShot;
            ConeAngleEasingSpeed = coneAngleEasingSpeed;
            AccuracyPower = accuracyPower;
            ShotSoundCueName = shotSoundCueName;
            SmartSoundCueName = smartSoundCueName;
            this.TimeBetweenSmartSounds = timeBetweenSmartSounds;
        }

        #endregion

        public override bool UniqueCanActivate()
        {
            var owner = ClientManager.EByID[this.OwnerUID];
            // Activate divides by NumBeacons, so firing needs at least one beacon.
            if (owner.NumBeacons > 0)
                return true;
            
            {
                if (this.CanAddErrorMessage())
                    AddErrorMessage(GUI.ErrorMessage.AbilityInsufficientBeaconsInRange);
            }
            return false;
        }

        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            BeaconIndex++;
            // Round-robin over the beacons: with 3 beacons the indices go 1, 2, 0, 1… The modulo
            // also keeps the index in range if the beacon count has shrunk.
            BeaconIndex %= owner.NumBeacons;
            TargetUID = owner.BeaconTargetUIDS[BeaconIndex];
            Entity target = ClientManager.EByID[TargetUID];
            // Aims at where the target will be, using the projectile's speed and lifetime, rather
            // than at its current position.
            Direction = SVector2.AccurateNormalize
            (
                target.Position2D + MathUtil.GetInterceptOffset(MaxSpeedOfProjectile, ActivationPosition, target.Position2D, target.Velocity2D, LifetimeOfProjectileInFrames) - ActivationPosition
            );
            if (CurrentConeAngle != 0)
            {
                // The random value lies in [−1, 1) and is raised to the odd AccuracyPower, which
                // pulls most shots toward the centre. With power 3, a draw of 0.5 uses one eighth
                // of the cone.
                var dispersionRatio = (float)Math.Pow(ClientManager.Rand.NextDouble() * 2.0 - 1.0, AccuracyPower);
                var dispersionAngle = CurrentConeAngle * dispersionRatio;
                var dispersionCos = (float)Math.Cos((double)dispersionAngle);
                var dispersionSin = (float)Math.Sin((double)dispersionAngle);
                // A 2D rotation of the aim direction by dispersionAngle.
                ActivationDirection.X = (Direction.X * dispersionCos - Direction.Y * dispersionSin);
                ActivationDirection.Y = (Direction.X * dispersionSin + Direction.Y * dispersionCos);
            }
            else ActivationDirection = Direction;
            // The cone grows after this shot's spread is taken, so the widening applies from the
            // next shot on.
            CurrentConeAngle += ConeAngleIncreasePerShot;
            var clientRay = new SmartGatlingBeam(OwnerUID, TargetUID, ref ActivationPosition, ref ActivationDirection, this, ActivationDirection * MaxSpeedOfProjectile);
            ClientManager.AddProjectile(clientRay);
            DoSoundLogic(clientRay);
            WriteActivationPacket();
            // More beacons shorten the cooldown: 1 beacon leaves 75% of it, and 4 beacons leave
            // 50%.
            this.CooldownRemaining *= 1 - ((float)Math.Sqrt(owner.NumBeacons) * 0.25f);
        }
        public override void ActivateRemote(float latency)
        {
            // TargetUID here comes from the packet read by ReadActivationPacket.
            ushort target = TargetUID;
            var remoteRay = new SmartGatlingBeam(OwnerUID, TargetUID, ref ActivationPosition, ref ActivationDirection, this, ActivationDirection * MaxSpeedOfProjectile);
            DoSoundLogic(remoteRay);
            // The packet's projectile ID is given to the beam so both sides refer to the same
            // projectile.
            remoteRay.ID = ProjectileID;
            remoteRay.TargetUID = target;
            // Advances the beam by the network delay before it is added.
            remoteRay.ApplyPrediction(NetworkActivationTime, latency);
            ClientManager.AddProjectile(remoteRay);
        }
        
        private void DoSoundLogic(Projectile projectile)
        {
            // Throttles the looping sound that follows the projectile; the shot sound below plays
            // on every call.
            if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastSmartSound >= TimeBetweenSmartSounds)
            {
                AudioManager.PlaySmartSound3D(SBType.Loop, SmartSoundCueName, projectile, 1.0f);
                TimeOfLastSmartSound = ClientManager.TotalElapsedGameTimeSeconds;
            }
            AudioManager.PlaySound3D(SBType.Shot, ShotSoundCueName, ref projectile.Position, 1.0f);
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Easing starts only once a full Cooldown has passed since the last shot. Each update
            // closes a fraction of the gap set by the easing speed and frame multiplier, for
            // example from 0.3 toward 0.1 with factor 0.2 gives 0.26.
            if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime >= Cooldown)
            {
                CurrentConeAngle += (MinConeAngle - CurrentConeAngle) * (float)Math.Pow(ConeAngleEasingSpeed, ClientManager.TimeSmoothMultiplier);
            }
            // The clamp runs every update, including right after a shot has pushed the cone past
            // MaxConeAngle.
            CurrentConeAngle = Math.Max(MinConeAngle, CurrentConeAngle);
            CurrentConeAngle = Math.Min(CurrentConeAngle, MaxConeAngle);
            base.UpdateLocalAbilityLogic();
        }

        // Packets
        #region Packets

        public override void WriteUniqueActivationData()
        {
            // The field order must match ReadActivationPacket: position, time, direction,
            // projectile ID, then target.
            WriteActivationPosition();
            WriteActivationTime();
            WriteActivationDirection();
            WriteProjectileID();
            WriteTarget();
        }

        #region Ability Packets

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();

            ReadActivationTime();

            ReadActivationDirection();

            ReadProjectileID();

            ReadTarget();
        }

        #endregion

        #endregion

        #region Projectile Abilities

        public override Projectile CreateRemoteProjectile()
        {
            // The remote shell starts with zero velocity, unlike the beams created in Activate and
            // ActivateRemote.
            return new SmartGatlingBeam(OwnerUID, TargetUID, ref ActivationPosition,
                      ref ActivationDirection, this, Vector2.Zero);
        }

        #endregion

        public override float ShouldSetAsActiveProjectileAbility(Entities.Ships.AIShips.AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }
        public override float ShouldActivateUniqueLogic(Entities.Ships.AIShips.AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                var timeSinceLastActivate = ClientManager.TotalElapsedGameTimeSeconds - ActivationTime;
                // Close range AND activate near a moving target is good.
                var score = Math.Max(0, 1.0f - (float)Math.Pow(ai.DistanceToSimulatedTarget / MaxDistanceOfProjectile, 2)) * ai.ManueverResponseMultiplier();
                // Firing again within a second boosts the score by 1/t²: half a second after the
                // last shot it is multiplied by 4.
                if (timeSinceLastActivate < 1 && timeSinceLastActivate > 0)
                    score /= (timeSinceLastActivate * timeSinceLastActivate);
                // With no beacons on the target the score is 0.
                return score * ai.GetNumberOfBeaconsOnTarget(ai.TargetUID) * 0.5f;
            }
            return 0;
        }

        public override Ability Clone()
        {
            // Passes the already adjusted AccuracyPower and TimeBetweenSmartSounds through the
            // protected constructor, so the odd rounding and the cooldown scaling are not applied
            // a second time.
            return new SmartGatling(Name, Type, Alignment, this.LifetimeOfProjectile, this.AccelerationRateOfProjectile, this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ViewConeAngleCosineOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
                                    Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                                    MinConeAngle, MaxConeAngle, ConeAngleIncreasePerShot, ConeAngleEasingSpeed, AccuracyPower, ShotSoundCueName, SmartSoundCueName, this.TimeBetweenSmartSounds);
        }
    }
}
