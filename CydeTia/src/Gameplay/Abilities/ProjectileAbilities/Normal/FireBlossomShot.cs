using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal {

    /// <summary>
    /// Shoots out a flower petal formation of plasma projectiles.
    /// </summary>
    public class FireBlossomShot:ProjectileAbility {

        /// <summary>
        /// The Lifetime measured in seconds of the projectiles fired by the BlossomShot.  All these projectiles will
        /// have their Scale decrease with their remaining lifetime, so this is also the time it takes them to turn
        /// invisible.
        /// </summary>
        public const float Lifetime = 6f;

        /// <summary>
        /// The number of projectiles to spawn forming the outer circle of the BlossomShot.  It doesn't factor in
        /// angles relative to the player's heading so there's always even spacing beteen projectiles.  There are
        /// 4 projectiles in the outer circle, 4 in the Outer Petal, and 4 in the Inner Petal, and the outer circle
        /// goes in between the Outer and Inner Petal, and all show up at the same time.
        /// </summary>
        public const byte NumOuterCircle = 4;

        /// <summary>
        /// The distance away from the player's position that the outer circle will be spawned.
        /// </summary>
        public const float OuterCircleRadius = 300;

        /// <summary>
        /// The number of projectiles in the Greater Petal formation.Factors the player's heading.
        /// </summary>
        public const byte NumOuterPetal = 4;

        /// <summary>
        /// The distance away from the player's position that the outer petal will be spawned.
        /// </summary>
        public const float OuterPetalRadius = 300;

        /// <summary>
        /// The number of projectiles in the Lesser Petal formation.  Factors the player's heading.
        /// </summary>
        public const byte NumInnerPetal = 4;

        /// <summary>
        /// The distance away from the player's position that the inner petal will be spawned.
        /// </summary>
        public const float InnerPetalRadius = 150;

        /// <summary>
        /// The thetaVelocity of the outer circle projectile's spiral around the player's initial location.
        /// </summary>
        public static float OuterCircleFrequency = MathHelper.TwoPi / 3;

        /// <summary>
        /// The theta velocity of the outer petals' spiral around the player's initial location.
        /// </summary>
        public static float OuterPetalFrequency = MathHelper.Pi / 6;

        /// <summary>
        /// The theta velocity of the inner petals' spiral around the player's initial location.
        /// </summary>
        public static float InnerPetalFrequency = MathHelper.Pi / 3;

        /// <summary>
        /// The number of projectiles in the outer and inner petals, and the outer circle added together.
        /// </summary>
        public static Byte NumProjectiles = 12;

        #region Methods

        /// <summary>
        /// Constructor used for FireBlossomShot generation at the beginning of a program.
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
        public FireBlossomShot(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload):
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage,
            pImpactRadius, pAnimationName, cooldown,
            energyCost, heatCost, shieldCost, hullCost, maxPayload) {
                #region Agression Flags
                // The cloning constructor does not set IsAEAbility, so clones keep whatever the
                // base constructor assigns.
                this.IsAEAbility = true;
                #endregion
        }

        /// <summary>
        /// Constructor for Ability cloning.
        /// </summary>
        protected FireBlossomShot(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, UInt16 ID) :
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID) {

        }

        /// <summary>
        /// Spawns 12 missiles in a cross pattern with a circle in between.
        /// </summary>
        public override void Activate() {
            //Local variables
            float rotAngle = 0;
            // With 4 petals, inc = pi / 2, so the outer petals start at 0, 90, 180 and 270
            // degrees.
            float inc = MathHelper.TwoPi / (float)FireBlossomShot.NumOuterPetal;

            //Spawn outer projectiles for outer petals
            for (int i = 0; i < FireBlossomShot.NumOuterPetal; ++i) {
                //Create plasma projectile and insert into ClientManager
                BlossomShot projectile = new BlossomShot(this.OwnerUID, this, rotAngle, FireBlossomShot.NumOuterPetal,
                    FireBlossomShot.OuterPetalRadius, FireBlossomShot.OuterPetalFrequency);
                ClientManager.AddProjectile(projectile);

                //Increment angle
                rotAngle += inc;
            }
            //Spawn inner projectile for inner petals
            rotAngle = MathHelper.PiOver4;
            inc = MathHelper.TwoPi / (float)FireBlossomShot.NumInnerPetal;
            for (int i = 0; i < FireBlossomShot.NumInnerPetal; ++i) {
                //Create plasma projectile and insert into ClientManager
                BlossomShot projectile = new BlossomShot(this.OwnerUID, this, rotAngle, FireBlossomShot.NumInnerPetal,
                    FireBlossomShot.InnerPetalRadius, FireBlossomShot.InnerPetalFrequency);
                ClientManager.AddProjectile(projectile);

                //Increment angle
                rotAngle += inc;
            }

            //Spawn outer projectile for outer cirle
            inc = MathHelper.TwoPi / (float)FireBlossomShot.NumOuterCircle;
            // The outer circle also starts at 45 degrees, at OuterPetalRadius, with a petal count
            // of 0.
            rotAngle = MathHelper.PiOver4;
            for (int i = 0; i < FireBlossomShot.NumOuterCircle; ++i) {
                //Create plasma projectile and insert into ClientManager
                BlossomShot projectile = new BlossomShot(this.OwnerUID, this, rotAngle, 0, 
                    FireBlossomShot.OuterPetalRadius, FireBlossomShot.OuterCircleFrequency);
                ClientManager.AddProjectile(projectile);

                //Increment angle
                rotAngle += inc;
            }

            // The packet is written after spawning, unlike Shotgun. It carries only the position,
            // time and projectile ID, because the pattern is fully fixed by the constants.
            this.WriteActivationPacket();
        }

        /// <summary>
        /// Populates a remote player's projectile field based off of their activation.
        /// </summary>
        /// <param name="latency">The one way latency of the Ability's activation packet.</param>
        public override void ActivateRemote(float latency) {
            //Local variables
            float rotAngle = 0;
            float inc = MathHelper.TwoPi / (float)FireBlossomShot.NumOuterPetal;
            // This is called with NumProjectiles (12), which must equal the sum of the three loop
            // counts (4 + 4 + 4) for the IDs to line up with the sender's.
            AdjustProjectileIDForChargedAbility(FireBlossomShot.NumProjectiles); //Also adjust projectile ID

            //Spawn outer projectiles for outer petals
            for (int i = 0; i < FireBlossomShot.NumOuterPetal; ++i) {
                //Create plasma projectile and insert into ClientManager
                BlossomShot projectile = new BlossomShot(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, rotAngle, FireBlossomShot.NumOuterPetal,
                    FireBlossomShot.OuterPetalRadius, FireBlossomShot.OuterPetalFrequency);
                // The three loops must run in the same order as in Activate: outer petals, then
                // inner petals, then circle. The IDs are handed out in that sequence.
                projectile.ID = this.ProjectileID;
                projectile.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);
                ClientManager.AddProjectile(projectile);

                //Increment angle and projectileID
                rotAngle += inc;
                this.ProjectileID = (ushort)((this.ProjectileID + 1) % 65535);
            }
            //Spawn inner projectile for inner petals
            rotAngle = MathHelper.PiOver4;
            inc = MathHelper.TwoPi / (float)FireBlossomShot.NumInnerPetal;
            for (int i = 0; i < FireBlossomShot.NumInnerPetal; ++i) {
                //Create plasma projectile and insert into ClientManager
                BlossomShot projectile = new BlossomShot(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, rotAngle, FireBlossomShot.NumInnerPetal,
                    FireBlossomShot.InnerPetalRadius, FireBlossomShot.InnerPetalFrequency);
                projectile.ID = this.ProjectileID;
                projectile.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);
                ClientManager.AddProjectile(projectile);

                //Increment angle and projectileID
                rotAngle += inc;
                this.ProjectileID = (ushort)((this.ProjectileID + 1) % 65535);
            }

            //Spawn outer projectile for outer cirle
            inc = MathHelper.TwoPi / (float)FireBlossomShot.NumOuterCircle;
            rotAngle = MathHelper.PiOver4;
            for (int i = 0; i < FireBlossomShot.NumOuterCircle; ++i) {
                //Create plasma projectile and insert into ClientManager
                BlossomShot projectile = new BlossomShot(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, rotAngle, 0,
                    FireBlossomShot.OuterPetalRadius, FireBlossomShot.OuterCircleFrequency);
                projectile.ID = this.ProjectileID;
                projectile.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);
                ClientManager.AddProjectile(projectile);

                //Increment angle and projectileID
                rotAngle += inc;
                this.ProjectileID = (ushort)((this.ProjectileID + 1) % 65535);
            }
        }

        /// <summary>
        /// Writes other local member variables if any changed at run time, otherwise, just overwrite with unchanged data.
        /// </summary>
        public override void WriteUniqueActivationData() {
            // This replaces the base write entirely and sends only these three fields. It must
            // stay in step with ReadActivationPacket below.
            this.WriteActivationPosition();
            this.WriteActivationTime();
            this.WriteProjectileID();
        }

        /// <summary>
        /// Reads this instance's member variables that were written from the server to maintain the same state as them.
        /// </summary>
        public override void ReadActivationPacket() {
            this.ReadActivationPosition();
            this.ReadActivationTime();
            this.ReadProjectileID();
        }

        /// <summary>
        /// Creates and returns a remote Projectile instance to act as a placeholder for its state until the server packet arrives
        /// to extrapolate into the appropriate data.
        /// </summary>
        public override Projectile CreateRemoteProjectile() {
            return new BlossomShot(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, 
                0, NumOuterPetal, OuterPetalRadius, OuterPetalFrequency);
        }

        #region AI
        /// <summary>
        /// Ensures this projectile ability has no offset when aiming at their current target.
        /// </summary>
        /// <param name="ai">THe AI shooting this ability.</param>
        public override void CalculateAttackOffset(AIShip ai) {
            // The projectiles orbit the spawn point rather than flying to the target, so the AI
            // aims with no lead.
            ai.OffsetVectorCalculated = Vector2.Zero;
        }

        /// <summary>
        /// Uses the same chance as the activation logic when choosing this as the active projectile ability.
        /// </summary>
        /// <param name="ai">The AIShip looking to activate a RedProjectileAbility.</param>
        /// <returns>Returns a high probability of activating if the unit has a target within range of the projectile.  Otherwise returns default probability.</returns>
        public override float ShouldSetAsActiveProjectileAbility(AIShip ai) {
            return this.ShouldActivateUniqueLogic(ai);
        }

        /// <summary>
        /// Returns a chance proportional to how close the current target is to the ship.
        /// </summary>
        /// <param name="ai">The AIShip looking to activate a RedProjectileAbility.</param>
        /// <returns>Returns a high probability of activating if the unit has a target within range of the projectile.  Otherwise returns default probability.</returns>
        public override float ShouldActivateUniqueLogic(AIShip ai) {
            // A TargetUID of 0 is treated as no target.
            if (ai.TargetUID != 0) {
                Entity target = ClientManager.EByID[ai.TargetUID];
                Vector2 distVec = target.Position2D - ai.Position2D;
                // The chance falls linearly with distance. With a range of 300 * (1 + 2 *
                // OneMinusPiloting), a perfect pilot at 150 units gets 0.5. A poor pilot has a
                // wider range and fires from farther away.
                return 1 - Math.Min(1f, (float)Math.Sqrt(distVec.X*distVec.X + distVec.Y*distVec.Y) / (FireBlossomShot.OuterPetalRadius * (1 + ai.OneMinusPiloting * 2)));
            }
            return 0;
        }

        #endregion //AI

        /// <summary>
        /// Used to insert copies of the ProjectileAbility into the BlueprintManager.  This returns a deep copy of the ProjectileAbility.
        /// </summary>
        /// <returns>A reference to the cloned ProjectileAbility.</returns>
        public override Ability Clone() {
            Ability toReturn = new FireBlossomShot(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile,
                this.AccelerationRateOfProjectile, this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale,
                this.ProjectileDamage, this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown,
                this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID);
            return toReturn;
        }

        #endregion Methods
    }
}
