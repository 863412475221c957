using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles.Homing;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Homing {

    /// <summary>
    /// Fires one rocket for each of the owner's Gemini Seeker Beacons, each targeting a beacon.
    /// The ability can only be activated when the owner has at least one beacon.
    /// </summary>
    public class FireGeminiSeekerMissles : HomingProjectileAbility {

        #region Constants

        /// <summary>
        /// The velocity added to each rocket along the firing direction.
        /// </summary>
        private const float VelocityAdjustMagnitude = 4f;

        #endregion //Constants

        #region Fields

        /// <summary>
        /// The number of rockets to spawn when activated.
        /// </summary>
        protected byte NumMissles;

        /// <summary>
        /// The UIDs of the up to 4 targets of the gemini seek missles.
        /// </summary>
        protected UInt16[] TargetUIDs;

        /// <summary>
        /// A random amount to perturb the missles' launch direction by so they have cross trajectories.
        /// </summary>
        protected float[] LaunchAngles;

        #endregion //Fields

        #region Methods

        /// <summary>
        /// Constructor used for FireGeminiSeekerMissles generation at the beginning of a program.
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
        public FireGeminiSeekerMissles(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pViewAngle, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload):
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pViewAngle, pScale, pDamage,
            pImpactRadius, pAnimationName, cooldown,
            energyCost, heatCost, shieldCost, hullCost, maxPayload, false) {
                // The fixed size of 4 limits activation to 4 missiles. Activate writes to index i
                // for every beacon, so more than 4 beacons would go past the end of the array.
                this.TargetUIDs = new UInt16[4]; //Up to 4 targets (1 for each gemini beacon).
                this.LaunchAngles = new float[4]; //Up to 4 different launch angles.
                this.IsRocketAbility = true;
                this.IsGeminiConsumer = true;
        }

        /// <summary>
        /// Constructor for Ability cloning.
        /// </summary>
        private FireGeminiSeekerMissles(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pMaxDistance, float pViewAngleCosine, float pScale,
            float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, UInt16 id):
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pViewAngleCosine, pScale, pDamage,
            pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload,
            globalCooldown, id, false) {
                this.TargetUIDs = new UInt16[4]; //Up to 4 targets (1 for each gemini beacon).
                this.LaunchAngles = new float[4]; //Up to 4 different launch angles.
        }

        /// <summary>
        /// Only activate if there is at least one gemini beacon.
        /// </summary>
        /// <returns>True if the ability falls under whatever conditions a HomingProjectileAbility requires before 
        /// activation and there are beacons, false otherwise.</returns>
        public override bool UniqueCanActivate() {
            if (base.UniqueCanActivate()) {
                // A ship with no beacons is blocked here. Activate relies on this check and has no
                // guard of its own.
                if (ClientManager.EByID[this.OwnerUID].NumBeacons == 0) {
                    if (this.CanAddErrorMessage())
                        this.AddErrorMessage(ErrorMessage.AbilityInsufficientBeaconsInRange, null, 0);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks a beacon target and a random launch angle for each missle, then spawns the missles
        /// and sends the activation packet.
        /// </summary>
        public override void Activate() {
            Entity e = ClientManager.EByID[OwnerUID];
            // The beacon count is read once. Each call to GetBeaconTargetUID below picks one
            // target per missile.
            this.NumMissles = e.NumBeacons;
            // The extra velocity follows the owner's facing locally. Remote copies use
            // ActivationDirection instead, read from the packet.
            Vector2 velAdjust = ClientManager.EByID[this.OwnerUID].SimulationState.FaceDirection * VelocityAdjustMagnitude;

            for (int i = 0; i < this.NumMissles; ++i) { 
                this.TargetUIDs[i] = e.GetBeaconTargetUID(null,false);
                // This angle is drawn from the shared generator and not from a seed. It is sent
                // per missile instead, so remote copies match.
                this.LaunchAngles[i] = (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi;

                Swarmer swarmer = new Swarmer(this.OwnerUID, this.TargetUIDs[i], this, this.LaunchAngles[i], this.LifetimeOfProjectile);
                swarmer.Velocity += velAdjust;
                ClientManager.AddProjectile(swarmer);
                // The first missile's ID becomes the base ID in the packet. Remote IDs then count
                // up by one, which assumes the local IDs are consecutive.
                if (i == 0) {
                    this.ProjectileID = swarmer.ID;
                }
            }
            // The packet is written after spawning so that ProjectileID and the per-missile arrays
            // are already filled in.
            WriteActivationPacket();

            AudioManager.PlaySound3D(SBType.Shot, "echoFireHard", ref e.Position2D);
        }

        /// <summary>
        /// Activates remote ship's missiles and removes the gemini beacons from the world.
        /// </summary>
        /// <param name="latency">The one way packet delay time.</param>
        public override void ActivateRemote(float latency) {
            Entity e = ClientManager.EByID[this.OwnerUID];
            Vector2 velAdjust = this.ActivationDirection * VelocityAdjustMagnitude;
            // NumMissles comes from ReadActivationPacket and is limited by the array size, so
            // indexing here stays in bounds.
            for (int i = 0; i < this.NumMissles; ++i) {
                Swarmer swarmer = new Swarmer(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection,
                    this.TargetUIDs[i], this, this.LaunchAngles[i], this.LifetimeOfProjectile);
                swarmer.Velocity += velAdjust;
                swarmer.ID = this.ProjectileID;
                swarmer.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);
                ClientManager.AddProjectile(swarmer);
                this.ProjectileID = (ushort)((this.ProjectileID + 1) % 65535);

                // The consumed beacon is removed as each missile spawns. Only the remote path does
                // this in the code shown.
                e.RemoveOwnedGeminiBeacon(this.TargetUIDs[i]);
            }

            AudioManager.PlaySound3D(SBType.Shot, "echoFireHard", ref ClientManager.EByID[this.OwnerUID].Position2D);
        }

        /// <summary>
        /// Writes activation time, owner position and orientation, this missle's ID, the number of missles spawned,
        /// and each missles target and launch angle to the packet.
        /// </summary>
        public override void WriteUniqueActivationData() {
            this.WriteActivationTimeOwnerPositionAndOrientation();
            NetManager.Writer.Write(this.ProjectileID);

            // The count is written as a single byte before the pairs. ReadActivationPacket reads
            // all of the pairs even past capacity, so the stream stays aligned.
            NetManager.Writer.Write(this.NumMissles);
            for (int i = 0; i < this.NumMissles; ++i) {
                NetManager.Writer.Write(this.TargetUIDs[i]);
                // The launch angle is sent in half precision, so remote angles are slightly
                // rounded.
                NetManager.WriteAsHalfSingle(this.LaunchAngles[i]);
            }
        }

        /// <summary>
        /// Reads active time, owner position and orientation, this missle's ID, the number of missles spawned,
        /// and each missles target and launch angle to the packet.
        /// </summary>
        public override void ReadActivationPacket() {
            this.ReadActivationTimeOwnerPositionAndOrientation();
            this.ReadProjectileID();

            byte count = NetManager.Reader.ReadByte();
            // Entries beyond the array size are read and discarded, so the reader still consumes
            // every byte the sender wrote.
            int capacity = Math.Min(this.TargetUIDs.Length, this.LaunchAngles.Length);
            for (int i = 0; i < count; ++i) {
                UInt16 targetUID = NetManager.Reader.ReadUInt16();
                float launchAngle = NetManager.ReadHalfSingle();
                if (i < capacity) {
                    this.TargetUIDs[i] = targetUID;
                    this.LaunchAngles[i] = launchAngle;
                }
            }
            this.NumMissles = (byte)Math.Min((int)count, capacity);
        }

        /// <summary>
        /// Creates a remote placeholder until the client receives the first state packet for this entity.
        /// </summary>
        /// <returns>A remote placeholder for this projectile.</returns>
        public override Projectile CreateRemoteProjectile() {
            // This placeholder has target 0 and angle 0 until state data arrives.
            return new Swarmer(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, 0,
                this, 0, this.LifetimeOfProjectile);
        }

        #region AI

        /// <summary>
        /// Higher chance of activating depending on the number of beacons an AIShip has.
        /// </summary>
        /// <param name="ai">The AIShip looking to activate a RedProjectileAbility.</param>
        /// <returns>Returns a high probability of activating if the unit has a target within range of the projectile.  Otherwise returns default probability.</returns>
        public override float ShouldActivateUniqueLogic(AIShip ai) {
            // The chance scales with beacon count: 0.3 per beacon, so 4 beacons give 1.2 times the
            // base. With no beacons the result is 0.
            return base.ShouldActivateUniqueLogic(ai) * ai.NumBeacons * .3f;
        }

        #endregion //AI

        /// <summary>
        /// Used to insert copies of the ProjectileAbility into the BlueprintManager.  This returns a deep copy of the ProjectileAbility.
        /// </summary>
        /// <returns>A reference to the cloned ProjectileAbility.</returns>
        public override Ability Clone() {
            Ability toReturn = new FireGeminiSeekerMissles(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile,
                this.AccelerationRateOfProjectile, this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile,
                this.ViewConeAngleCosineOfProjectile, this.ProjectileScale,
                this.ProjectileDamage, this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown,
                this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID);
            return toReturn;
        }

        #endregion //Methods
    }
}
