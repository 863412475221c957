using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal {

    /// <summary>
    /// Creates an cone acceptance region of beam projectiles.
    /// </summary>
    public class Shotgun:ProjectileAbility {

        /// <summary>
        /// A vector that contains the inertia acquired by the player's ship during activation.
        /// All projectiles that are fired use this vector as added velocity.
        /// </summary>
        public Vector2 Inertia;

        /// <summary>
        /// The maximum angle of the shotgun's shots.
        /// </summary>
        public float MaxConeAngle;

        /// <summary>
        /// Each beam's cone angle is created by the equation:
        /// MaxConeAngle * (random.NextDouble() * 2 - 1)^AccuracyPower where AccuracyPower
        /// is an odd positive integer.  This makes it more or less likely for projectiles to come
        /// close to the cone angle, clustering accuracy around the center of the shotgun's blast radius.
        /// </summary>
        public int AccuracyPower;

        /// <summary>
        /// The sound cue played in 3D for each shot.
        /// </summary>
        public string ShotSoundCueName;

        /// <summary>
        /// The smart sound cue that is attached to each shot, if there is one.
        /// </summary>
        public string SmartSoundCueName;

        /// <summary>
        /// The number of shots fired by the shotgun.
        /// </summary>
        public Byte NumShots;

        /// <summary>
        /// The ratio of speed variation of each shot.  This is a number from 0-1.
        /// </summary>
        public float SpeedVariation;
        
        /// <summary>
        /// The value added to the random speed multiplier of the shotgun that produces a
        /// variation of (1 - SpeedVariationRatio, 1)
        /// </summary>
        private float SpeedVariationOffset;

        /// <summary>
        /// The atucal firing direction of the projectile after accuracy has been calculated.
        /// </summary>
        private Vector2 ActualDirection;

        /// <summary>
        /// A byte seed that is used to make sure client and server have the same pseudorandom values
        /// when calculating projectile spawning, sounds, and other randomizable data.
        /// </summary>
        private Byte Seed;

        #region Methods

        /// <summary>
        /// Constructor used for Shotgun generation at the beginning of a program.
        /// </summary>
        /// <param name="name">The name of the Ability.</param>
        /// <param name="type">The ShipClass Ability type of the ability.</param>
        /// <param name="alignment">The alignment (offensive, defensive, expansion, etc) of the ability.</param>
        /// <param name="damage">The amount of damage a beam will do</param>
        /// <param name="energyCost">The amount of energy it costs to activate the ability</param>
        /// <param name="heatCost">The amount of heat it costs to activate the ability</param>
        /// <param name="shieldCost">The amount of shield it costs to activate the ability</param>
        /// <param name="hullCost">The amount of hull it costs to activate the ability</param>
        /// <param name="soundCue">The sound cue the Ability plays upon activation</param>
        /// <param name="animationName">The name of the animation used when drawing the beam's shot.</param>
        /// <param name="cooldown">The time in seconds it takes to cool down the ability</param>
        /// <param name="lifetime">The lifetime in seconds a projectile is in the world before it despawns.</param>
        /// <param name="acceleration">The rate at which a projectile picks up speed</param>
        /// <param name="maxSpeed">The top speed a projectile can obtain from its acceleration</param>
        /// <param name="scale">The drawing scale of the projectile</param>
        /// <param name="impactRadius">The radius of the projectile's impact upon the world</param>
        /// <param name="maxPayload">The maximum level of Payload this Ability can obtain through a PayloadBlock</param>
        /// <param name="maxConeAngle">The cone angle of the possibility of the shotgun projectiles.</param>
        /// <param name="accuracyPower">The exponent used to compute the pattern of the shotgun's spread.</param>
        /// <param name="shotSoundCueName">The name of the smart sound cue to be played for each shot.</param>
        /// <param name="smartSoundCueName">The name of the smart sound cue to be attached to each shot.</param>
        /// <param name="numShots">The number of shots fired by the shotgun.</param>
        public Shotgun(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float maxConeAngle, int accuracyPower, string shotSoundCueName, string smartSoundCueName, byte numShots, float speedVariationRatio)
            :base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage,
            pImpactRadius, pAnimationName, cooldown,
            energyCost, heatCost, shieldCost, hullCost, maxPayload) {
                // Only this constructor sets the activation state and the laser flag. The cloning
                // constructor leaves both to whatever the base constructor sets.
                this.ActivationState = ButtonWrapperState.Pressed;
                this.MaxConeAngle = maxConeAngle;
                // Adding 1 - p % 2 bumps an even exponent up by one and leaves an odd one
                // unchanged, e.g. 4 becomes 5 and 3 stays 3. An odd power keeps the sign of (2r -
                // 1), so shots land on both sides of the heading. A negative even input gives p %
                // 2 == 0 and is also bumped by one.
                this.AccuracyPower = accuracyPower + (1 - accuracyPower % 2); //Ensure an odd AccuracyPower
                this.ShotSoundCueName = shotSoundCueName;
                this.SmartSoundCueName = smartSoundCueName;
                this.NumShots = numShots;
                // SpeedVariationOffset is not set here, so it stays 0 on this instance. Only
                // clones get 1 - SpeedVariation, which puts the speed multiplier in [1 -
                // SpeedVariation, 1).
                this.SpeedVariation = speedVariationRatio;
                this.IsLaserAbility = true;
        }

        /// <summary>
        /// Constructor for Ability cloning.
        /// </summary>
        protected Shotgun(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, UInt16 ID,
            float maxConeAngle, int accuracyPower, string shotSoundCueName, string smartSoundCueName, byte numShots, float speedVariationRatio):
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID) {
            this.MaxConeAngle = maxConeAngle;
            this.AccuracyPower = accuracyPower;
            this.ShotSoundCueName = shotSoundCueName;
            this.SmartSoundCueName = smartSoundCueName;
            this.NumShots = numShots;
            this.SpeedVariation = speedVariationRatio;
            this.SpeedVariationOffset = 1f - speedVariationRatio;
        }

        /// <summary>
        /// Activates a shotgun burst of beams.
        /// </summary>
        public override void Activate() {
            //Get position and heading of activation
            Entity ActivationBody = ClientManager.EByID[this.OwnerUID];
            // The ship's velocity Z component is used as the 2D Y axis, matching how FaceDirection
            // is read below.
            Inertia.X = ActivationBody.SimulationState.Velocity.X;
            Inertia.Y = ActivationBody.SimulationState.Velocity.Z;
            // This projects the ship's velocity onto FaceDirection. It is a correct projection
            // only if FaceDirection is unit length.
            Vector2 parallelComponent = (Inertia.X * ActivationBody.SimulationState.FaceDirection.X + 
                Inertia.Y * ActivationBody.SimulationState.FaceDirection.Y) * ActivationBody.SimulationState.FaceDirection;
            // Only the sideways part of the ship's velocity is kept as inertia. Forward speed is
            // not added to the bolts, so a fast ship does not lengthen its own spread.
            Inertia -= parallelComponent;

            //Create random number Seed
            Seed = (byte)ClientManager.Rand.Next(255);
            // Both loops draw from this generator in the same order: angle first, then speed, once
            // per shot. Changing the order or adding a draw in only one of the loops breaks remote
            // replay.
            Random seedRandom = new Random(Seed);
            //Send the activation packet before the projectiles are created so that entities have enough bandwidth for
            //the extra projectile state packets that will be coming from the shotgun projectiles.  This is to minimize
            //dropped state data.
            this.WriteActivationPacket();

            //Bolts are fired out in random order because they arrange themselves on the client side based
            //on the angle relative to the ship.
            for (int i = 0; i < this.NumShots; ++i) {
                //Get angle of firing beam
                float randomMultiplier = (float)Math.Pow(seedRandom.NextDouble() * 2 - 1, AccuracyPower);
                float rotationAngle = this.MaxConeAngle * randomMultiplier;
                float cos = (float)Math.Cos(rotationAngle);
                float sin = (float)Math.Sin(rotationAngle);
                // This is a standard 2D rotation of ActivationDirection by rotationAngle.
                // ActivationDirection itself is never changed, so every shot is rotated from the
                // same heading.
                this.ActualDirection.X = this.ActivationDirection.X * cos - this.ActivationDirection.Y * sin;
                this.ActualDirection.Y = this.ActivationDirection.X * sin + this.ActivationDirection.Y * cos;
                //Fire Projectile
                GattlingLaserBeam beam = new GattlingLaserBeam(this.OwnerUID, ref this.ActivationPosition, ref this.ActualDirection, this,
                    this.Inertia + this.ActualDirection * this.MaxSpeedOfProjectile * (((float)seedRandom.NextDouble()) * this.SpeedVariation + this.SpeedVariationOffset));
                ClientManager.AddProjectile(beam);

                //Attach a smart sound to every other beam
                if (i % 2 == 0) {
                    AudioManager.PlaySmartSound3D(SBType.Loop, this.SmartSoundCueName, beam);
                }
            }
            //Play the 3D activation sound
            AudioManager.PlaySmartSound3D(SBType.Shot, this.ShotSoundCueName, ActivationBody);
        }

        /// <summary>
        /// Activates a remote player's shotgun burst of beams.
        /// </summary>
        /// <param name="latency">Its activation packet's latency, in seconds.</param>
        public override void ActivateRemote(float latency) {
            //Create random number Seed
            Random seedRandom = new Random(Seed);
            //Bolts are fired out in random order because they arrange themselves on the client side based
            //on the angle relative to the ship.
            for (int i = 0; i < this.NumShots; ++i) {
                //Increment projectile ID based off of shotgun settings
                this.ProjectileID = (ushort)((this.ProjectileID + 1) % 65535); 

                //Get angle of firing beam
                float randomMultiplier = (float)Math.Pow(seedRandom.NextDouble() * 2 - 1, AccuracyPower);
                float rotationAngle = this.MaxConeAngle * randomMultiplier;
                float cos = (float)Math.Cos(rotationAngle);
                float sin = (float)Math.Sin(rotationAngle);
                this.ActualDirection.X = this.ActivationDirection.X * cos - this.ActivationDirection.Y * sin;
                this.ActualDirection.Y = this.ActivationDirection.X * sin + this.ActivationDirection.Y * cos;
                //Fire Projectile
                GattlingLaserBeam beam = new GattlingLaserBeam(this.OwnerUID, ref this.ActivationPosition, ref this.ActualDirection, this,
                    this.Inertia + this.ActualDirection * this.MaxSpeedOfProjectile * (((float)seedRandom.NextDouble()) * this.SpeedVariation + this.SpeedVariationOffset));
                // Remote beams are given IDs matching the sender's so that later state packets
                // resolve to them.
                beam.ID = this.ProjectileID;

                // This advances the beam by the packet delay. The third argument (0.3333) differs
                // from the 0.5 the other abilities in this set pass.
                beam.ApplyPrediction(this.NetworkActivationTime, latency, 0.3333f);
                ClientManager.AddProjectile(beam);

                //Attach a smart sound to every other beam
                if (i % 2 == 0) {
                    AudioManager.PlaySmartSound3D(SBType.Loop, this.SmartSoundCueName, beam);
                }
            }
            //Play the 3D activation sound
            AudioManager.PlaySmartSound3D(SBType.Shot, this.ShotSoundCueName, ClientManager.EByID[this.OwnerUID]);
        }

        /// <summary>
        /// Writes the random Seed and the Inertia to the activation packet.
        /// </summary>
        public override void WriteUniqueActivationData() {
            base.WriteUniqueActivationData();
            // The write order here must match the read order in ReadActivationPacket: base data,
            // then a one-byte seed, then half-precision inertia.
            NetManager.Writer.Write(this.Seed);
            // Half precision loses detail on inertia, so remote bolt velocities can differ
            // slightly from the local ones.
            NetManager.WriteAsHalfVector2(this.Inertia);
        }

        /// <summary>
        /// Reads the random Seed and the Inertia from the activation packet.
        /// </summary>
        public override void ReadActivationPacket() {
            base.ReadActivationPacket();
            // The read order mirrors WriteUniqueActivationData exactly. A mismatch shifts every
            // later field in the packet.
            this.Seed = NetManager.Reader.ReadByte();
            this.Inertia = NetManager.ReadHalfVector2();
        }

        /// <summary>
        /// Creates a remote gattling beam and returns it.
        /// </summary>
        public override Projectile CreateRemoteProjectile() {
            return new GattlingLaserBeam(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, this.Inertia + this.ActivationDirection * this.MaxSpeedOfProjectile);
        }

        #region AI

        /// <summary>
        /// Raises the chance of activating again shortly after the last activation.
        /// </summary>
        /// <param name="ai">The AIShip looking to activate the Shotgun.</param>
        /// <returns>Returns a boosted probability within one second of the last activation.  Otherwise returns default probability.</returns>
        public override float ShouldActivateUniqueLogic(AIShip ai) {
            // This is the time since the last activation, in seconds of game time.
            float timeSinceActivation = ClientManager.TotalElapsedGameTimeSeconds - this.ActivationTime;
            // The range 0 to 1 excludes exactly 0, which avoids dividing by zero. Negative values,
            // which would come from ActivationTime lying ahead of the game clock, are also
            // excluded.
            if (timeSinceActivation < 1 && timeSinceActivation > 0) {
                // Dividing by t squared raises the chance sharply right after firing. At t = 0.5
                // the base chance is multiplied by 4; at t = 0.1 it is multiplied by 100. The
                // result is not clamped, so it can exceed 1.
                return base.ShouldActivateUniqueLogic(ai) / (timeSinceActivation * timeSinceActivation);
            }
            return base.ShouldActivateUniqueLogic(ai);
        }

        /// <summary>
        /// AI to aim the Shotgun ahead of their target.
        /// </summary>
        /// <param name="ai">The AIShip using the OffenseController.</param>
        public override void CalculateAttackOffset(AIShip ai) {
            //The calculation below is made without knowledge of the Gattling Beam's random aim angle.
            //We assume that on average, the aim will be accurate.

            //Calculate relative target velocity to AI crew (temp variables)
            Vector2 inertialComponent = (ai.SimulationState.Velocity.X * ai.SimulationState.FaceDirection.X + 
                ai.SimulationState.Velocity.Z * ai.SimulationState.FaceDirection.Y) * ai.SimulationState.FaceDirection;
            Vector2 relativeTargetVelocity;
            relativeTargetVelocity.X = ai.TargetVelocity.X - (ai.SimulationState.Velocity.X - inertialComponent.X);
            relativeTargetVelocity.Y = ai.TargetVelocity.Y - (ai.SimulationState.Velocity.Z - inertialComponent.Y);

            //Calculate coefficients for quadratic equation.
            float relativeSpeedSquared = relativeTargetVelocity.X * relativeTargetVelocity.X + relativeTargetVelocity.Y * relativeTargetVelocity.Y;
            float projectileSpeedSquared = this.MaxSpeedOfProjectile * this.MaxSpeedOfProjectile;

            // The terms x, y and z are the a, b and c of a*t^2 + b*t + c = 0 for intercept time t.
            // Here a = projectile speed squared minus relative target speed squared.
            float x = projectileSpeedSquared - relativeSpeedSquared;
            // b = 2 * d * (-n · v), where n is the unit vector to the target and v is the relative
            // target velocity.
            float y = 2 * ai.DistanceToTarget * (-ai.NormalizedVectorToTarget.X * relativeTargetVelocity.X + -ai.NormalizedVectorToTarget.Y * relativeTargetVelocity.Y);
            // c = -d^2, the negative of the squared distance to the target.
            float z = -ai.DistanceToTargetSquared; //Target's Initial Position_0^2

            //Store value if un-aimmed beams will hit their targets
            ai.OffsetVectorCalculated.X = relativeTargetVelocity.X * this.LifetimeOfProjectileInFrames;
            ai.OffsetVectorCalculated.Y = relativeTargetVelocity.Y * this.LifetimeOfProjectileInFrames;

            //Calculate how long it will take for our projectile to hit the target
            float preAimFlightTime;
            // A negative discriminant means no intercept exists, and the fallback offset stays in
            // place.
            float discriminant = (y * y) - 4 * x * z;
            if (discriminant >= 0) {
                // This takes the + root. When x is 0, meaning projectile and target speeds are
                // equal, the division gives infinity or NaN. The check below then fails or rejects
                // it, and the fallback remains.
                preAimFlightTime = ((-y + (float)Math.Sqrt(discriminant)) * (0.5f / x));
                //If it will take too long, ignore this solution so projectiles don't burn out.
                if (preAimFlightTime <= this.LifetimeOfProjectileInFrames) {
                    ai.OffsetVectorCalculated.X = relativeTargetVelocity.X * preAimFlightTime;
                    ai.OffsetVectorCalculated.Y = relativeTargetVelocity.Y * preAimFlightTime;
                }
            }
        }

        #endregion AI

        /// <summary>
        /// Used to insert copies of the ProjectileAbility into the BlueprintManager.  This returns a deep copy of the ProjectileAbility.
        /// </summary>
        /// <returns>A reference to the cloned ProjectileAbility.</returns>
        public override Ability Clone() {
            // This passes through the cloning constructor, which copies AccuracyPower without
            // forcing it odd again and derives SpeedVariationOffset from SpeedVariation.
            Ability toReturn = new Shotgun(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile,
                this.AccelerationRateOfProjectile, this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale,
                this.ProjectileDamage, this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown,
                this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID,
                this.MaxConeAngle, this.AccuracyPower, this.ShotSoundCueName, this.SmartSoundCueName, this.NumShots, this.SpeedVariation);
            return toReturn;
        }

        #endregion Methods
    }
}
