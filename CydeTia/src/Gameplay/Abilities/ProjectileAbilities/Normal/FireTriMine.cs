/*
 * Drops three friction-slowed mines from one position: a centre mine along the aim and two side
 * mines rotated by a fixed angle each way. Activate spawns all three locally and writes one packet
 * holding time, position, centre direction and projectile ID. ActivateRemote reads those fields
 * and rebuilds the side mines with the same rotations, giving each a consecutive ID and latency
 * prediction. The side angle's cosine and sine are computed once in the public constructor and
 * carried through Clone by the protected constructor. AI scoring favours targets behind the ship
 * and within range.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
	/// <summary>
	/// Drops three mines: one straight, then two rotated by ±shotAngle.
	/// </summary>
	public class FireTriMine : ProjectileAbility
	{
        /// <summary>
        /// Passed to every mine spawned here and used to derive MaxDistanceOfProjectile.
        /// </summary>
        public float Friction;
        /// <summary>
        /// Static, so every instance shares these flash settings; both Activate and ActivateRemote
        /// pass them to each mine.
        /// </summary>
        private static byte FlashSpeed = 10;
        private static float FlashRange = 0.5f;
        public String LightAnimationName;
        /// <summary>
        /// Holds the configured max speed, because SpeedCapOfProjectile is replaced below by an
        /// averaged value.
        /// </summary>
        public float InitialSpeed;
        protected float Cos;
        protected float Sin;

        public FireTriMine(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
            float pScale, float pDamage, ushort pImpactRadius, String pAnimationName, String pLightName, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float shotAngle, float friction)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            //new fields
            Cos = (float)Math.Cos(shotAngle);
            // Precomputed so each activation costs only a 2D rotation.
            Sin = (float)Math.Sin(shotAngle);
            Friction = friction;
            LightAnimationName = pLightName;
            InitialSpeed = pMaxSpeed;

            //tracking fields
            MaxDistanceOfProjectile = MathUtil.FrictionDistanceTraveled(MaxSpeedOfProjectile, Friction, 0.5f);
            // Clone passes this averaged value back in as the max speed, while InitialSpeed keeps
            // the configured one.
            SpeedCapOfProjectile = MathUtil.FrictionAverageVelocity(MaxSpeedOfProjectile, 1.0f);
            IsAEAbility = true;
            IsMineAbility = true;
        }
        /// <summary>
        /// Used by Clone: it takes the already computed cos, sin, distance and initial speed
        /// instead of deriving them from shotAngle and friction.
        /// </summary>
        protected FireTriMine(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
            float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName, String pLightName, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID,
            float cos, float sin, float friction, float initialSpeed)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage,
            pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Cos = cos;
            Sin = sin;
            Friction = friction;
            LightAnimationName = pLightName;
            InitialSpeed = initialSpeed;
        }
        public override bool UniqueCanActivate()
        {
            // Always returns true, so no target is needed to drop mines.
            return true;
        }
        public override void Activate()
        {
            // Without a Button, ActivationDirection keeps whatever was set before, such as the AI
            // direction from ShouldActivateUniqueLogic.
            if (Button != null)
            {
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1.0f;
            }

            // The centre mine follows the unrotated direction.
            TriMine mine = new TriMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, FlashSpeed, FlashRange, InitialSpeed, LightAnimationName);

            ClientManager.AddProjectile(mine);
            // The packet is written while ActivationDirection is still the centre direction.
            // Remotes rebuild the side mines from it.
            WriteActivationPacket();

            // Both side directions are rotated from the saved original. Rotating in place would
            // compound the angle. ActivationDirection is left as the last side mine's direction.
            Vector2 original = ActivationDirection;
            {
                // Rotates by +shotAngle; with shotAngle π/2 (Cos 0, Sin 1), direction (1,0)
                // becomes (0,1).
                ActivationDirection.X = original.X * Cos - original.Y * Sin;
                ActivationDirection.Y = original.X * Sin + original.Y * Cos;
            }
            TriMine mineA = new TriMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, FlashSpeed, FlashRange, InitialSpeed, LightAnimationName);
            ClientManager.AddProjectile(mineA);

            {
                // The opposite rotation; the same example gives (1,0) becoming (0,-1), mirroring
                // mineA.
                ActivationDirection.X = original.X * Cos + original.Y * Sin;
                ActivationDirection.Y = original.X * -Sin + original.Y * Cos;
            }
            TriMine mineB = new TriMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, FlashSpeed, FlashRange, InitialSpeed, LightAnimationName);
            ClientManager.AddProjectile(mineB);

            // One drop sound plays at the shared position for all three mines.
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1.0f);
        }
        public override void ActivateRemote(float latency)
        {
            // The first remote mine takes the ProjectileID read from the packet.
            TriMine mine = new TriMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, FlashSpeed, FlashRange, InitialSpeed, LightAnimationName);
            // IDs are assigned consecutively and wrap at 65535, matching the sender's three
            // projectiles.
            mine.ID = ProjectileID;
            // Prediction uses the sender's activation time and the given latency, so the mine
            // starts roughly where the sender's copy is.
            mine.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ProjectileID++;
            // After ID 65534 the increment gives 65535, which the modulo turns into 0.
            ProjectileID %= 65535;

            // The same rotations as in Activate, applied to the direction read from the packet, so
            // remote side mines line up with the sender's.
            Vector2 original = ActivationDirection;
            {
                ActivationDirection.X = original.X * Cos - original.Y * Sin;
                ActivationDirection.Y = original.X * Sin + original.Y * Cos;
            }
            TriMine mineA = new TriMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, FlashSpeed, FlashRange, InitialSpeed, LightAnimationName);
            mineA.ID = ProjectileID;
            mineA.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ProjectileID++;
            ProjectileID %= 65535;

            {
                ActivationDirection.X = original.X * Cos + original.Y * Sin;
                ActivationDirection.Y = original.X * -Sin + original.Y * Cos;
            }
            TriMine mineB = new TriMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, FlashSpeed, FlashRange, InitialSpeed, LightAnimationName);
            mineB.ID = ProjectileID;
            mineB.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

            // All three are added only after prediction, so none appears unadvanced.
            ClientManager.AddProjectile(mine);
            ClientManager.AddProjectile(mineA);
            ClientManager.AddProjectile(mineB);

            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1.0f);
        }

        /// <summary>
        /// Order must match ReadActivationPacket field for field.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            // Time, position, centre direction, then projectile ID.
            WriteActivationTime();
            WriteActivationPosition();
            WriteActivationDirection();
            WriteProjectileID();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationTime();
            ReadActivationPosition();
            ReadActivationDirection();
            ReadProjectileID();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds one TriMine from the current activation position and direction.
            return new TriMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, 1, GlobalCooldownMedium, InitialSpeed, LightAnimationName);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // Picking this as the active projectile ability uses the same score as activating it.
            return ShouldActivateUniqueLogic(ai);
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                // Setting the direction here means an AI activation without a Button fires toward
                // the predicted target position.
                ActivationDirection = ai.NormalizedVectorToSimulatedTarget;
                // The score is weighted by how far the target is off the nose, since mines suit
                // rear targets. It falls to zero at twice MaxDistanceOfProjectile.
                float amt = (float)Math.Pow(1.0f - ai.FaceDirectionDotToSimulatedTarget, ai.OneMinusSqrtPiloting * 0.25f) *
                    Math.Max(0.0f, 1.0f - ai.DistanceToSimulatedTarget / (MaxDistanceOfProjectile + MaxDistanceOfProjectile)) *
                    ai.ManueverResponseMultiplier() * 1.5f;
                // Example: target straight behind (dot -1), OneMinusSqrtPiloting 0, distance equal
                // to MaxDistanceOfProjectile, multiplier 1: Pow(2, 0) is 1, the distance term is
                // 0.5, and the score is 0.75. A target dead ahead scores 0 unless the exponent is
                // 0, because Math.Pow(0, 0) is 1.
                return amt;
            }
            return 0.0f;
        }

        public override Ability Clone()
        {
            // Passes the current Cos, Sin, Friction and InitialSpeed so the copy fires the same
            // spread without recomputing it.
            return new FireTriMine(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, LightAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, ID, Cos, Sin, Friction, InitialSpeed);
        }
	}
}
