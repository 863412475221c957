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
    /// Fires a group of Plasma Launcher Particles at once in a cone
    /// </summary>
    public class FirePlasmaWave : ProjectileAbility{

        /// <summary>
        /// The deviation in angle from one plasma particle to another.
        /// </summary>
        public float AngleBetweenPlasmaParticles;

        /// <summary>
        /// The rate of deceleration for each plasma particle.
        /// </summary>
        public float Friction;

        /// <summary>
        /// The initial speed of each plasma particle.
        /// </summary>
        public float InitialSpeed;

        /// <summary>
        /// A cached value for the cosine of AngleBetweenPlasmaParticles.
        /// </summary>
        protected float Cos;

        /// <summary>
        /// A cached value for the sine of AngleBetweenPlasmaParticles.
        /// </summary>
        protected float Sin;

        /// <summary>
        /// The number of Plasma Particles shot within one firing of the cone.
        /// </summary>
        public byte NumPlasmaParticles;

        /// <summary>
        /// The ratio of ending scale of each particle over its initial scale.
        /// </summary>
        public float EndScaleRatio;
        
        /// <summary>
        /// The velocity of the ship that generated the pulse.
        /// </summary>
        protected Vector2 ActivationVelocity;

        #region Methods

        /// <summary>
        /// Constructor used for FirePlasmaWave generation at the beginning of a program.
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
        public FirePlasmaWave(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, byte numPlasmaParticles,
            float coneAngle, float friction, float endScaleRatio):
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage,
            pImpactRadius, pAnimationName, cooldown,
            energyCost, heatCost, shieldCost, hullCost, maxPayload) {
                //Ensure odd number of plasma particles so that there's always a central blast
                this.NumPlasmaParticles = (byte)(numPlasmaParticles + (1 - numPlasmaParticles % 2));
                //Always fire from -angle to angle so the ship is pointing directly down the cone of the pulse
                this.AngleBetweenPlasmaParticles = (coneAngle * 2) / (this.NumPlasmaParticles - 1);
                //Cache cos and sin because they are used for every projectile that is spawned
                this.Cos = (float)Math.Cos(AngleBetweenPlasmaParticles);
                // The loops in Activate and ActivateRemote reuse these cached values to rotate the
                // heading step by step. They must describe the same angle as
                // AngleBetweenPlasmaParticles.
                this.Sin = (float)Math.Sin(AngleBetweenPlasmaParticles);
                this.Friction = friction;
                // The configured max speed is kept as the launch speed. The speed cap and max
                // distance below are then derived from it.
                this.InitialSpeed = pMaxSpeed;
                //Recalculate max velocity based off of the initial speed applied to friction
                this.SpeedCapOfProjectile = MathUtil.FrictionAverageVelocity(this.MaxSpeedOfProjectile, 1);
                // The travel distance under friction is cached here for the AI's range checks.
                // ShouldActivateUniqueLogic recomputes it for each AI ship.
                this.MaxDistanceOfProjectile = MathUtil.FrictionDistanceTraveled(this.MaxSpeedOfProjectile, this.Friction, this.MaxSpeedOfProjectile * GlobalCooldownMedium);
                this.EndScaleRatio = endScaleRatio;
                this.ActivationState = ButtonWrapperState.Pressed;
                // This marks the ability's projectiles as invulnerable; unlike the other settings,
                // this flag is not passed through the cloning constructor.
                this.ProjectileInvulnarable = true;

                #region Agression Flags
                this.IsAEAbility = true;
                #endregion //Agression Flags
        }

        /// <summary>
        /// Constructor for Ability cloning.
        /// </summary>
        protected FirePlasmaWave(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, UInt16 ID,
            byte numPlasmaPatricles, float shotAngle, float friction, float initialSpeed, float cos, float sin, float endScaleRatio):
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID) {
                // These cached values are copied rather than recomputed, so a clone keeps the same
                // odd particle count and angle as its source.
                this.NumPlasmaParticles = numPlasmaPatricles;
                this.AngleBetweenPlasmaParticles = shotAngle;
                this.Cos = cos;
                this.Sin = sin;
                this.Friction = friction;
                this.InitialSpeed = initialSpeed;
                this.EndScaleRatio = endScaleRatio;
        }

        /// <summary>
        /// Fires a plasma cone in front of the player.
        /// </summary>
        public override void Activate() {
            //Rotate the direction back by half the cone so the first particle is fired at the edge of the cone
            float rotAngle = -AngleBetweenPlasmaParticles * ((this.NumPlasmaParticles - 1) * .5f);
            float c = (float)Math.Cos(rotAngle);
            float s = (float)Math.Sin(rotAngle);
            // ActivationDirection is modified in place. After the loop it points one step past the
            // last particle, not at the original heading.
            Vector2 temp = ActivationDirection;
            ActivationDirection.X = temp.X * c - temp.Y * s;
            ActivationDirection.Y = temp.X * s + temp.Y * c;

            //Store the ship's velocity in case the plasma is shot from a ship moving in the opposite direction or faster
            Entity ownerShip = ClientManager.EByID[this.OwnerUID];
            // Only the X and Z velocity components are copied into the 2D vector. Z is used as Y.
            ActivationVelocity = Vector2.Zero;
            ActivationVelocity.X = ownerShip.SimulationState.Velocity.X;
            ActivationVelocity.Y = ownerShip.SimulationState.Velocity.Z;

            //Shoot n bullets out within a cone angle around the player's front vector going counter clockwise
            for (int i = 0; i < this.NumPlasmaParticles; ++i) { 
                PlasmaLauncherParticle p = new PlasmaLauncherParticle(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, this.EndScaleRatio, this.Friction, this.ActivationVelocity);
                ClientManager.AddProjectile(p);
                //Don't send packets multiple times, we want to batch and pack them up small.
                if (i == 0) {
                    this.WriteActivationPacket();
                }
                // Each pass rotates the heading by the cached angle counterclockwise. With n
                // particles the last one lands at +half the cone.
                temp = ActivationDirection;
                ActivationDirection.X = temp.X * Cos - temp.Y * Sin;
                ActivationDirection.Y = temp.X * Sin + temp.Y * Cos;
            }

            //3D sound, only 1 per packet so the client hears only 1 sound cue
            AudioManager.PlaySound3D(SBType.Shot, "fireFast", ref this.ActivationPosition);
        }

        /// <summary>
        /// Builds and fires a PlasmaLauncherParticle from a remote ship's activation.
        /// </summary>
        /// <param name="latency">The latency of the activation packet before arriving on the client.</param>
        public override void ActivateRemote(float latency) {
            //Rotate the direction back by half the cone so the first particle is fired at the edge of the cone
            float rotAngle = -AngleBetweenPlasmaParticles * ((this.NumPlasmaParticles - 1) * .5f);
            float c = (float)Math.Cos(rotAngle);
            float s = (float)Math.Sin(rotAngle);
            Vector2 temp = ActivationDirection;
            ActivationDirection.X = temp.X * c - temp.Y * s;
            ActivationDirection.Y = temp.X * s + temp.Y * c;

            //Shoot n bullets out within a cone angle around the player's front vector going counter clockwise
            for (int i = 0; i < this.NumPlasmaParticles; ++i) {
                PlasmaLauncherParticle p = new PlasmaLauncherParticle(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, this.EndScaleRatio, this.Friction, this.ActivationVelocity);
                // IDs here are assigned before incrementing. Shotgun's remote loop increments
                // first, so the two IDs start at different points.
                p.ID = this.ProjectileID;
                // ActivationVelocity used above comes from ReadActivationPacket. The placeholder
                // created in CreateRemoteProjectile uses zero velocity instead.
                p.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);
                ClientManager.AddProjectile(p);

                this.ProjectileID = (ushort)((this.ProjectileID + 1) % 65535); //Increment projectile ID
                temp = ActivationDirection;
                ActivationDirection.X = temp.X * Cos - temp.Y * Sin;
                ActivationDirection.Y = temp.X * Sin + temp.Y * Cos;
            }

            //Play the plasma launcher sound
            AudioManager.PlaySound3D(SBType.Shot, "fireFast", ref this.ActivationPosition);
        }

        #region AI

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai) {
            return this.ShouldActivateUniqueLogic(ai);
        }

        /// <summary>
        /// Computes the distance that each plasma particle travels before slowing to a stop based off of their friction rate.
        /// </summary>
        /// <param name="ai">The AI behavior controlller that controls the player's target control and orientation.</param>
        /// <returns>A chance of activating this ability.</returns>
        public override float ShouldActivateUniqueLogic(AIShip ai) {
            //Calculate the distance the plasma particle travels under the friction rate
            this.MaxDistanceOfProjectile = Math.Max(1, MathUtil.FrictionDistanceTraveled(this.MaxSpeedOfProjectile + (ai.SimulationState.Velocity.X * ai.SimulationState.FaceDirection.X + ai.SimulationState.Velocity.Z * ai.SimulationState.FaceDirection.Y),
                                                                                     this.Friction, this.MaxSpeedOfProjectile * GlobalCooldownMedium));
            return base.ShouldActivateUniqueLogic(ai);
        }

        #endregion //AI

        #region Networking

        /// <summary>
        /// Writes the ship's velocity to the packet.
        /// </summary>
        public override void WriteUniqueActivationData() {
            base.WriteUniqueActivationData();
            // This must be read back in the same position by ReadActivationPacket, after the base
            // fields.
            NetManager.WriteAsHalfVector2(this.ActivationVelocity);
        }

        /// <summary>
        /// Reads the ship's velocity from the packet.
        /// </summary>
        public override void ReadActivationPacket() {
            base.ReadActivationPacket();
            this.ActivationVelocity = NetManager.ReadHalfVector2();
        }

        /// <summary>
        /// Creates a placeholder remote projectile.
        /// </summary>
        public override Projectile CreateRemoteProjectile() {
            // This placeholder uses zero velocity. The real velocity comes from the later state
            // packet.
            return new PlasmaLauncherParticle(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, this.EndScaleRatio, this.Friction, Vector2.Zero);
        }

        #endregion //Networking

        /// <summary>
        /// Used to insert copies of the ProjectileAbility into the BlueprintManager.  This returns a deep copy of the ProjectileAbility.
        /// </summary>
        /// <returns>A reference to the cloned ProjectileAbility.</returns>
        public override Ability Clone() {
            Ability toReturn = new FirePlasmaWave(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile,
                this.AccelerationRateOfProjectile, this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale,
                this.ProjectileDamage, this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown,
                this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID,
                this.NumPlasmaParticles, this.AngleBetweenPlasmaParticles, this.Friction, this.InitialSpeed, this.Cos, this.Sin, this.EndScaleRatio);
            return toReturn;
        }

        #endregion Methods
    }
}
