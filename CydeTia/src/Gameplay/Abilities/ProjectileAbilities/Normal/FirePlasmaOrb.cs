/*
 * Launches a slow plasma orb that sheds a lance in a random direction every TickInterval while it
 * lives. When the orb dies, it bursts into NumLancesOnDeath lances spaced evenly around a circle.
 * Orb holds the live orb and also acts as the active flag: UniqueCanActivate refuses a new cast
 * while it is set, and UpdateLocalAbilityLogic clears it after writing a death burst. Each local
 * lance and the final burst are sent as update packets whose type byte selects DoSingleSpikeRead
 * or DoDeathBurst on remote clients. Each static table holds two entries; the constructor reads
 * index 0 for the orb, and PlasmaOrb is built with 0 for the orb and 1 for lances.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.GUI;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FirePlasmaOrb : ProjectileAbility
    {
        // Customizable Data
        public static string[] Animations = { "subrostrumParticleAnim", "fireLance" };
        public static string[] ExplosionCueNames = { "pulsarBurstPhased", "fireHitSoft" };

        public static BurstData[][] BurstData = { BurstDataManager.E_RostrumParticleDeath, new BurstData[]{ BurstDataManager.E_LaserHit, BurstDataManager.E_PlasmaHit } };
        public static float[] Scales = { 32f, 15f };
        public static byte[] HitsEnemy = {0, 1};
        public static float[] Damages = {100f, 60f};

        // Values used in initialization.
        public static float[] InitialSpeeds = { 8f, 10f };
        public static float[] SpeedCaps = { 20f, 28f };
        public static bool[] CanBeKilled = { false, true };

        public static float[] AngularVelocities = { 0.125f, 0f};
        public static float[] Lifetimes = { 2.5f, 0.75f };
        public static float[] Masses = { 32f, 5 };
        public static float[] BurstVelocityMultipliers = { 0f, 1f };
        public static float[] BurstScaleMultipliers = { 0.3333f, 1.1f };
        public static float[] BurstAmountMultipliers = { 0.75f, 0.125f };

        // Used during ability logic.
        public static int LancesPerSound = 4;

        /// <summary>
        /// Number of lances in the death burst. It also sets the angular step used to space them.
        /// </summary>
        public int NumLancesOnDeath;
        /// <summary>
        /// Cosine and sine of one burst step, 2π / NumLancesOnDeath, computed once so DoDeathBurst
        /// can rotate the direction with a 2x2 rotation per lance. Example: 8 lances give a 45°
        /// step, with cos = sin ≈ 0.7071.
        /// </summary>
        public float Cos;
        public float Sin;

        /// <summary>
        /// The live main orb, or null when none is active. A non-null value blocks reactivation and
        /// drives the lance timer.
        /// </summary>
        public Projectile Orb;
        public float TickInterval;
        /// <summary>
        /// Seconds accumulated toward the next lance. Time beyond TickInterval carries over instead
        /// of being discarded.
        /// </summary>
        private float ElapsedTickInterval;
        private Vector2 ActivationVelocity;
        private float ActivationRotation;
        
        // Used in update logic
        private int LanceSoundIndex;
        /// <summary>
        /// Kind of the next update packet, written as its first byte and read back remotely to
        /// choose between a single lance and a death burst.
        /// </summary>
        private UpdatePacketType UpdateType;


        public FirePlasmaOrb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float tickInterval, int numLancesOnDeath)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
                        cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Clamped to at least one sixtieth of a second, so a zero or negative argument becomes
            // 1/60.
            TickInterval = Math.Max(tickInterval, 1f/60f);

            LifetimeOfProjectile = Lifetimes[0];
            // The orb's speed cap is its table initial speed (8), and MaxDistanceOfProjectile
            // becomes the lifetime in frames times that speed.
            SpeedCapOfProjectile = InitialSpeeds[0];
            MaxDistanceOfProjectile = LifetimeOfProjectileInFrames * SpeedCapOfProjectile;
            NumLancesOnDeath = numLancesOnDeath;

            float radsPerSection = MathHelper.TwoPi / numLancesOnDeath;
            Cos = (float)Math.Cos(radsPerSection);
            Sin = (float)Math.Sin(radsPerSection);

            ProjectileInvulnarable = true;
            IsAEAbility = true;
        }

        protected FirePlasmaOrb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID, float tickInterval, int numLancesOnDeath, float cos, float sin )
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            // Clone path: the interval, lance count and rotation step are copied as already
            // computed, so the clamp and trigonometry are not repeated.
            TickInterval = tickInterval;
            ElapsedTickInterval = 0f;
            
            NumLancesOnDeath = numLancesOnDeath;
            Cos = cos;
            Sin = sin;
        }

        public override bool UniqueCanActivate()
        {
            if (Orb != null)
            {
                if (CanAddErrorMessage())
                {
                    // The progress delegate reports the fraction of the orb's lifetime already
                    // elapsed, or 1 once Orb has been cleared.
                    AddErrorMessage(ErrorMessage.AbilityAlreadyActive, delegate { return Orb != null ? (Orb.Lifetime - Orb.LifetimeRemaining) / Orb.Lifetime : 1f; }, 0f);
                }
                return false;
            }
            else
            {
                return base.UniqueCanActivate();
            }
        }

        public override void Activate()
        {
            // Determine Activation data.
            Entity owner = ClientManager.EByID[OwnerUID];
            // The owner's 3D velocity is flattened to the X/Z plane to become the orb's 2D
            // starting velocity. This value is also sent in the activation packet.
            ActivationVelocity = new Vector2(owner.SimulationState.Velocity.X, owner.SimulationState.Velocity.Z);

            // Activate an new orb of plasma at the prescribed position and direction.
            Orb = new PlasmaOrb(OwnerUID, this, 0, ActivationVelocity, true);
            ClientManager.AddProjectile(Orb);

            //Play sound.
            AudioManager.PlaySound3D(SBType.Shot, "pulsarRelease", ref ActivationPosition);

            // We must create/intialize a network packet so that this activation will be visible to remote players.
            WriteActivationPacket();

            // Prepare this to start firing.
            ElapsedTickInterval = TickInterval;
            // Starting the elapsed time at a full interval makes the first lance fire on the next
            // update. Starting the sound index at LancesPerSound makes its modulo 0, so that first
            // lance plays the sound.
            LanceSoundIndex = LancesPerSound;
        }

        public override void ActivateRemote(float latency)
        {
            AdjustProjectileIDForChargedAbility(1);

            Orb = new PlasmaOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, 
                0, ActivationVelocity, true);
            Orb.ID = ProjectileID;
            Orb.ApplyPrediction(NetworkActivationTime, latency);

            ClientManager.AddProjectile(Orb);

            //Play sound.
            AudioManager.PlaySound3D(SBType.Shot, "pulsarRelease", ref ActivationPosition);

            // Prepare this to start firing.
            LanceSoundIndex = LancesPerSound;
        }

        public override void UpdateLocalAbilityLogic()
        {
            if (Orb != null)
            {
                if (Orb.Live == 1)
                {
                    // At most one lance is spawned per update even if several intervals have
                    // passed; the extra time carries into the following updates.
                    ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;

                    if (ElapsedTickInterval >= TickInterval)
                    {
                        // Wrapping before the check plays a sound on every LancesPerSound-th
                        // lance. With 4, the indices run 0 (sound), 1, 2, 3, and then 4 wraps back
                        // to 0.
                        LanceSoundIndex %= LancesPerSound;

                        // Spawn a lance with a random direction.
                        ActivationRotation = (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi;
                        ActivationDirection.X = (float)Math.Cos(ActivationRotation);
                        ActivationDirection.Y = (float)Math.Sin(ActivationRotation);
                        // The lance starts on the orb's bounding-sphere surface along its random
                        // direction and inherits the orb's velocity.
                        ActivationPosition = Orb.Position + Orb.BoundingSphere.Radius * ActivationDirection;
                        ActivationVelocity = Orb.Velocity;

                        bool playSound = false;

                        if(LanceSoundIndex == 0)
                        {
                            //Play sound.
                            AudioManager.PlaySound3D(SBType.Ability, "fireLance", ref ActivationPosition);
                            playSound = true;
                        }

                        ChargeRatio = 1f;

                        ClientManager.AddProjectile(new PlasmaOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this,
                            1, ActivationVelocity, playSound));

                        UpdateType = UpdatePacketType.Single;
                        // Stamps the send time so receivers can predict the lance forward from it
                        // together with their latency.
                        NetworkActivationTime = ClientManager.TotalGameTimeSeconds;
                        WriteUpdatePacket();

                        ElapsedTickInterval -= TickInterval;
                        LanceSoundIndex++;
                    }

                    // If our dude has released the Fire button or spaced out long enough, kill the orb.
                    if (Orb.Lifetime - Orb.LifetimeRemaining > GlobalCooldownMedium &&
                        (ChargingAbility.Button != null && ChargingAbility.Button.State == ButtonWrapperState.JustReleased))
                    {
                        // Reached only once the orb has lived longer than GlobalCooldownMedium and
                        // the charging button was just released. The cooldown is then held at no
                        // less than 1/30 s before the orb is made killable and killed.
                        CooldownRemaining = Math.Max(CooldownRemaining, 1f / 30f);

                        Orb.CanBeKilled = true;
                        Orb.Kill(true);
                    }
                }
                else
                {
                    // This means that the Death Burst packet needs to be written.
                    UpdateType = UpdatePacketType.DeathBurst;
                    // Once the orb is no longer live, its last position and velocity become the
                    // burst origin. They are sent in a DeathBurst packet and then used for the
                    // local burst.
                    ActivationPosition = Orb.Position;
                    ActivationVelocity = Orb.Velocity;
                    
                    NetworkActivationTime = ClientManager.TotalGameTimeSeconds;
                    WriteUpdatePacket();

                    DoDeathBurst(0);
                    // Clearing Orb ends this update branch and lets UniqueCanActivate accept a new
                    // cast.
                    Orb = null;
                }
            }
            base.UpdateLocalAbilityLogic();
        }

        public override void WriteUniqueActivationData()
        {
            // The order is velocity, charge ratio, then the base fields, and ReadActivationPacket
            // reads them back in exactly this order.
            NetManager.WriteAsHalfVector2(ActivationVelocity);
            WriteChargeRatio();
            base.WriteUniqueActivationData();
        }

        public override void ReadActivationPacket()
        {
            ActivationVelocity = NetManager.ReadHalfVector2();
            ReadChargeRatio();
            base.ReadActivationPacket();
        }

        public override void WriteUniqueUpdatePacket()
        {
            // Update packet layout: type byte, position, rotation angle as a half-precision float,
            // time, projectile ID, then velocity as half precision. ReadUpdatePacket mirrors this
            // layout and rebuilds the direction from the angle with cos and sin.
            NetManager.Writer.Write((byte)UpdateType);
            WriteActivationPosition();
            NetManager.WriteAsHalfSingle(ActivationRotation);
            WriteActivationTime();
            WriteProjectileID();
            NetManager.WriteAsHalfVector2(ActivationVelocity);
        }

        public override void ReadUpdatePacket(float latency)
        {
            UpdateType = (UpdatePacketType)NetManager.Reader.ReadByte();
            ReadActivationPosition();
            ActivationRotation = NetManager.ReadHalfSingle();

            ReadActivationTime();
            ReadProjectileID();
            ActivationVelocity = NetManager.ReadHalfVector2();


            // Any type other than Single is handled as a death burst.
            if(UpdateType == UpdatePacketType.Single)
            {
                DoSingleSpikeRead(latency);
            }
            else
            {
                DoDeathBurst(latency);
            }
        }

        /// <summary>
        /// Remote counterpart of the periodic lance. The direction comes from the received angle
        /// and the sound cadence from this client's own LanceSoundIndex. The lance takes the
        /// sender's ID and is predicted forward from the sent time.
        /// </summary>
        private void DoSingleSpikeRead(float latency)
        {
            LanceSoundIndex %= LancesPerSound;

            // Spawn a lance with a random direction.
            ActivationDirection.X = (float)Math.Cos(ActivationRotation);
            ActivationDirection.Y = (float)Math.Sin(ActivationRotation);

            ChargeRatio = 1f;

            bool playSound = false;

            if(LanceSoundIndex == 0)
            {
                //Play sound.
                AudioManager.PlaySound3D(SBType.Ability, "fireLance", ref ActivationPosition);
                playSound = true;
            }

            Projectile p = new PlasmaOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this,
                1, ActivationVelocity, playSound);

            p.ID = ProjectileID;
            p.ApplyPrediction(NetworkActivationTime, latency, 0.25f);

            ClientManager.AddProjectile(p);

            LanceSoundIndex++;
        }

        private void DoDeathBurst(float latency)
        {
            // This is a bit tricky. We're going to have to apply forward projection to the spawned orb as well
            // as causing that spawned orb to either spawn using our ProjectileID scheme or to allow for some
            // sort of prediction to keep things relatively accurate.

            ActivationDirection.X = 1f;
            // Lances start along +X, and each following one is rotated by the precomputed step.
            // With 4 lances, the directions are (1,0), (0,1), (-1,0), (0,-1).
            ActivationDirection.Y = 0f;

            for (int i = 0; i < NumLancesOnDeath; i++)
            {
                // The previous direction is copied before rotating because each new component
                // depends on both old ones.
                Vector2 oldVector = new Vector2(ActivationDirection.X, ActivationDirection.Y);
                Projectile p = new PlasmaOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this,
                    1, Vector2.Zero, true);

                // Only non-local owners assign IDs here: each lance gets the next ProjectileID
                // after the received one, wrapping modulo ushort.MaxValue (65534 + 1 gives 65535,
                // which wraps to 0). Each such lance is also predicted forward. The local call
                // passes latency 0 and leaves IDs as constructed.
                if(ClientManager.EByID[OwnerUID].IsLocal != 1)
                {
                    ProjectileID++;
                    ProjectileID %= ushort.MaxValue;
                    p.ID = ProjectileID;
                    p.ApplyPrediction(NetworkActivationTime, latency, 0.25f);
                }

                ClientManager.AddProjectile(p);

                ActivationDirection.X = oldVector.X * Cos - oldVector.Y * Sin;
                ActivationDirection.Y = oldVector.X * Sin + oldVector.Y * Cos;
            }
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new PlasmaOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, 
                1, ActivationVelocity, true);
        }

        /// <summary>
        /// Leads the AI's aim by solving for the time t at which a shot at InitialSpeeds[0] meets
        /// the target moving at relative velocity v. The equation is (s² - |v|²)t² + 2d(-n·v)t - d²
        /// = 0, where d is the target distance and n the unit vector toward it. The offset is v
        /// times t, or v times the lifetime in frames when no usable root is found.
        /// </summary>
        public override void CalculateAttackOffset(AIShip ai)
        {
            Vector2 ownerXZVelocity = new Vector2(ai.SimulationState.Velocity.X, ai.SimulationState.Velocity.Z);
            Vector2 relativeXZVelocity;
            relativeXZVelocity.X = ai.TargetVelocity.X - ownerXZVelocity.X;
            relativeXZVelocity.Y = ai.TargetVelocity.Y - ownerXZVelocity.Y;
            float relVelSquared = relativeXZVelocity.X * relativeXZVelocity.X + relativeXZVelocity.Y * relativeXZVelocity.Y;

            float bulletSpeedSquaredMinusRelVelSquared = InitialSpeeds[0] * InitialSpeeds[0] - relVelSquared; // radical

            float dotOfNormVectorTorelativeXZVelocity = -ai.NormalizedVectorToTarget.X * relativeXZVelocity.X + -ai.NormalizedVectorToTarget.Y * relativeXZVelocity.Y;

            float linearTerm = 2 * ai.DistanceToTarget * dotOfNormVectorTorelativeXZVelocity; //It'll produce a negative value.
            float constantTerm = -ai.DistanceToTargetSquared;

            // Attack offset is currently distance.
            ai.OffsetVectorCalculated.X = relativeXZVelocity.X * this.LifetimeOfProjectileInFrames;
            ai.OffsetVectorCalculated.Y = relativeXZVelocity.Y * this.LifetimeOfProjectileInFrames;

            float paramOnRelevantLine;

            float discriminant = linearTerm * linearTerm - 4 * bulletSpeedSquaredMinusRelVelSquared * constantTerm;

            if (discriminant >= 0)
            {
                // Takes the + root. Example: speed 8, zero relative velocity and distance 80 give
                // a = 64, b = 0, c = -6400, a discriminant of 1638400 and t = 1280 / 128 = 10, so
                // the offset is zero.
                paramOnRelevantLine = (-linearTerm + (float)Math.Sqrt(discriminant)) * (.5f / bulletSpeedSquaredMinusRelVelSquared);

                // A root beyond the projectile's lifetime leaves the lifetime-based fallback
                // offset in place.
                if (paramOnRelevantLine <= LifetimeOfProjectileInFrames)
                {
                    // Attack offset should be the vector rather.
                    ai.OffsetVectorCalculated.X = relativeXZVelocity.X * paramOnRelevantLine;
                    ai.OffsetVectorCalculated.Y = relativeXZVelocity.Y * paramOnRelevantLine;
                }
            }
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Weights this ability 10% above the base score for firing, and the override below
            // does the same for selection as the active projectile ability.
            return base.ShouldActivateUniqueLogic(ai) * 1.1f;
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return base.ShouldSetAsActiveProjectileAbility(ai) * 1.1f;
        }

        /// <summary>
        /// Passes the stored Cos and Sin, so the copy fires the same burst pattern without
        /// recomputing it.
        /// </summary>
        public override Ability Clone()
        {
            return new FirePlasmaOrb(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile,
                MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, 
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, TickInterval, NumLancesOnDeath,
                Cos, Sin);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            FirePlasmaOrb prevOrb = originalAbility as FirePlasmaOrb;
            // Hands the live orb reference to this instance, so its lance timer and death burst
            // continue after the transfer.
            Orb = prevOrb.Orb;

           base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }

        /// <summary>
        /// Stored as one byte in update packets, with Single as 0 and DeathBurst as 1.
        /// </summary>
        private enum UpdatePacketType : byte
        {
            Single = 0,
            DeathBurst
        }
    }
}
