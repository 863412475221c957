using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireTriShot : ProjectileAbility
    {
        #region Constructors

        public FireTriShot(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float shotAngle)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Sine and cosine are computed once here, so each shot costs only multiplications. The
            // angle is in radians.
            Cos = (float)Math.Cos((double)shotAngle);
            Sin = (float)Math.Sin((double)shotAngle);
        }

        protected FireTriShot(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID, float cos, float sin)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Cos = cos;
            Sin = sin;
        }

        #endregion

        #region Legacy Ability-Defining Methods

        /// <summary>
        /// The center shot goes out before the activation packet is written, and the two side shots
        /// after it.
        /// </summary>
        public override void Activate()
        {
            // Add the center projectile
            ClientManager.AddProjectile(new TriShot(this.OwnerUID, ref this.ActivationPosition, ref ActivationDirection, this));

            // Write packet so that remote clients can predict the projectile abilities
            WriteActivationPacket();

            // Store off the old direction vector
            Vector2 temp = this.ActivationDirection;

            // Rotate the direction vector by shotAngle radians via a 2d rotation matrix
            // http://en.wikipedia.org/wiki/Rotation_matrix
            // counterclockwise by shotAngle radians
            this.ActivationDirection.X = temp.X * Cos - temp.Y * Sin;
            // This is a counterclockwise rotation by the shot angle. For example, with an angle of
            // π/2, an aim of (1,0) becomes (0,1).
            this.ActivationDirection.Y = temp.X * Sin + temp.Y * Cos;

            // Add the projectile with the new rotated direction
            ClientManager.AddProjectile(new TriShot(this.OwnerUID, ref this.ActivationPosition, ref ActivationDirection, this));

            // Rotate the direction vector by -shotAngle radians via a 2d rotation matrix
            // http://en.wikipedia.org/wiki/Rotation_matrix
            // clockwise by -shotAngle radians
            this.ActivationDirection.X = temp.X * Cos + temp.Y * Sin;
            // The same rotation with the sine negated gives the mirrored clockwise shot.
            this.ActivationDirection.Y = temp.X * -Sin + temp.Y * Cos;

            // Add the projectile with the new rotated direction
            ClientManager.AddProjectile(new TriShot(this.OwnerUID, ref this.ActivationPosition, ref ActivationDirection, this));

            // Play sound
            AudioManager.PlaySound3D(SBType.Ability, "starShotFire", ref ActivationPosition);
        }

        /// <summary>
        /// Remote replay builds the three shots in the same center, left, right order as Activate.
        /// This keeps the IDs assigned in step with the owner.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            // Create the center projectile
            Projectile p = new TriShot(this.OwnerUID, ref this.ActivationPosition, ref ActivationDirection, this);
            // Each shot takes the current ID, and the counter then advances modulo 65535, so IDs
            // stay in 0..65534.
            p.ID = this.ProjectileID;
            p.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ProjectileID++;
            ProjectileID %= 65535;

            // Store off the old direction vector
            Vector2 temp = this.ActivationDirection;

            // Rotate the direction vector by shotAngle radians via a 2d rotation matrix
            // http://en.wikipedia.org/wiki/Rotation_matrix
            // counterclockwise by shotAngle radians
            this.ActivationDirection.X = temp.X * Cos - temp.Y * Sin;
            this.ActivationDirection.Y = temp.X * Sin + temp.Y * Cos;

            // Create the projectile with the new rotated direction
            Projectile p2 = new TriShot(this.OwnerUID, ref this.ActivationPosition, ref ActivationDirection, this);
            p2.ID = this.ProjectileID;
            p2.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ProjectileID++;
            ProjectileID %= 65535;

            // Rotate the direction vector by -shotAngle radians via a 2d rotation matrix
            // http://en.wikipedia.org/wiki/Rotation_matrix
            // clockwise by -shotAngle radians
            this.ActivationDirection.X = temp.X * Cos + temp.Y * Sin;
            this.ActivationDirection.Y = temp.X * -Sin + temp.Y * Cos;

            // Create the projectile with the new rotated direction
            Projectile p3 = new TriShot(this.OwnerUID, ref this.ActivationPosition, ref ActivationDirection, this);
            // The counter is not advanced after the third shot.
            p3.ID = this.ProjectileID;
            p3.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

            // Add the projectiles
            ClientManager.AddProjectile(p);
            ClientManager.AddProjectile(p2);
            ClientManager.AddProjectile(p3);

            // Play sound
            AudioManager.PlaySound3D(SBType.Ability, "starShotFire", ref ActivationPosition);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds a single shot along the current activation direction, with no rotation
            // applied.
            return new TriShot(this.OwnerUID, ref this.ActivationPosition, ref ActivationDirection, this);
        }

        #endregion

        #region Cloning

        public override Ability Clone()
        {
            return new FireTriShot(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile, this.AccelerationRateOfProjectile, this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale, this.ProjectileDamage, this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID, this.Cos, this.Sin);
        }

        #endregion

        /// <summary>
        /// The cosine of the shot angle
        /// </summary>
        protected float Cos;

        /// <summary>
        /// The sine of the shot angle
        /// </summary>
        protected float Sin;
    }
}
