/*
 * Releases NumProjectiles PayloadDump projectiles, each given one of three projectile types chosen
 * at random from the static tables. Activate draws a seed and feeds it to a System.Random.
 * ActivateRemote rebuilds the same sequence from that seed, the first projectile ID and the
 * activation data sent by WriteUniqueActivationData, so both loops must draw values in the same
 * order. The id-taking constructor used by Clone subscribes to OnDeath, which fires the ability
 * when the local owner dies. It also subscribes to OnAbilityActivation, which shortens cooldowns
 * of the owner's payload abilities, and Dispose removes both.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class DumpPayload : ProjectileAbility
    {
        public const int NumProjectiles = 16;

        #region Projectile Data
        /// <summary>
        /// Parallel tables indexed by projectile type 0 to 2. The type is drawn from
        /// Animations.Length, so every table needs at least that many entries.
        /// </summary>
        public static string[] Animations = { "mineSphere_c", "longbow", "swarm"};
        public static string[] LightAnimations = { "mineSphere_e", "", ""};
        public static string[] ExplosionCueNames = { "explo1", "exploLongbow", "exploSwarmer" };
        public static BurstData[][] BurstData = {
                                                    BurstDataManager.E_Scrapnel,
                                                    BurstDataManager.E_HeatWave,
                                                    BurstDataManager.E_Luminade
                                                };
        public static float[] BurstAmountMultipliers = { 1, 0.5f, 0.5f };
        public static int[] BurstRotateToVelocityDir = { 0, 0, 0 };
        public static float[] BurstScaleMultipliers = { 0.4f, 1, 1.25f };
        public static Color[] BurstColorMultipliers = { Color.White, Color.White, new Color(255, 215, 200, 255) };
        public static float[] Scales = { 18, 16, 14 };
        public static ushort[] ImpactRadii = { 80, 65, 50 };
        public static float[] Damages = { 80, 70, 60 };
        public static float[] InitialSpeeds = { 3, 4.75f, 3 };
        public static float[] Frictions = { 0.985f, 0.99f, 0.995f };
        /// <summary>
        /// Only the third type has positive acceleration, which switches its spin to full speed in
        /// one direction in the activation loops.
        /// </summary>
        public static float[] AccelerationMagnitudes = { 0, 0, 0.825f};
        public static float[] AngularVelocities = { 0.075f, 0.1f, 0.25f};
        /// <summary>
        /// Base lifetimes; SetProjectileDataToIndex adds up to ±0.25 of jitter to these.
        /// </summary>
        public static float[] Lifetimes = { 2.0f, 1.5f, 1.0f};
        public static float[] ActivationTimes = { 0.5f, 0.25f, 0.25f};
        #endregion

        /// <summary>
        /// The owner's ground-plane velocity at activation, added to each projectile's launch
        /// velocity.
        /// </summary>
        public Vector2 ActivationVelocity;
        public string CurrentLightAnimation;
        public float CurrentInitialSpeed;
        public float CurrentAngularVelocity;
        public float CurrentActivationTime;
        /// <summary>
        /// Fraction removed from the remaining cooldown of the owner's payload abilities each time
        /// one of them activates.
        /// </summary>
        public float CooldownReductionRatio;
        /// <summary>
        /// Sent to remote clients so they can reproduce the same types, angles, speeds and spins.
        /// </summary>
        public ushort Seed;


        public DumpPayload(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
            float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float cooldownReductionRatio)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            this.IsAEAbility = true;
            this.IsMineAbility = true;
            this.IsRocketAbility = true;

            this.CooldownReductionRatio = cooldownReductionRatio;
        }
        protected DumpPayload(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
            float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID, float cooldownReductionRatio)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            this.DoActivationCostLogic = false;

            EventManager.OnDeath += this.OnDeath;
            EventManager.OnAbilityActivation += this.OnAbility;

            this.CooldownReductionRatio = cooldownReductionRatio;
        }

        public override void Activate()
        {
            Entity entity = ClientManager.EByID[this.OwnerUID];
            this.ActivationVelocity.X = (float)entity.SimulationState.Velocity.X;
            this.ActivationVelocity.Y = (float)entity.SimulationState.Velocity.Z;

            // Next(UInt16.MaxValue) returns 0 to 65534, which fits in a ushort.
            this.Seed = (ushort)ClientManager.Rand.Next(UInt16.MaxValue);
            Random seededRand = new Random(this.Seed);
            for (int i = 0; i < NumProjectiles; i++)
            {
                //Creating the data
                byte index = (byte)seededRand.Next(Animations.Length);
                // The drawn index selects the table row that is copied into this ability's fields
                // before the projectile is built.
                SetProjectileDataToIndex(index);
                float angle = (float)seededRand.NextDouble() * MathHelper.TwoPi;
                float initialSpeedRatio = (float)seededRand.NextDouble();
                float angularDir;
                // Accelerating types take a rounded draw of 0 or 1, so they spin at -w or +w.
                // Other types can spin at any rate between -w and w. Both branches consume exactly
                // one draw.
                if (this.AccelerationRateOfProjectile > 0)
                {
                    angularDir = (float)Math.Round(seededRand.NextDouble());
                }
                else
                {
                    angularDir = (float)seededRand.NextDouble();
                }
                // Launch speed is a random fraction of the table speed; for example, 4.75 × 0.4 =
                // 1.9 for the second type. It points in a random direction and then has
                // ActivationVelocity added.
                this.CurrentInitialSpeed *= initialSpeedRatio;

                ClientManager.AddProjectile(new PayloadDump(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, this.CurrentLightAnimation,
                    new Vector2((float)Math.Cos(angle) * this.CurrentInitialSpeed, (float)Math.Sin(angle) * this.CurrentInitialSpeed) + this.ActivationVelocity,
                    MathHelper.Lerp(-this.CurrentAngularVelocity, this.CurrentAngularVelocity, angularDir), 
                    index));

                // The first projectile's ID is read from the owner's CurrentProjectileID right
                // after it is added. That ID is sent to remote clients as their starting ID.
                if (i == 0)
                {
                    this.ProjectileID = ClientManager.EByID[OwnerUID].CurrentProjectileID;
                }
            }
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            // Uses the same seed and the same draw order as Activate, so any change to one loop
            // must be mirrored in the other.
            Random seededRand = new Random(this.Seed);
            for (int i = 0; i < DumpPayload.NumProjectiles; i++)
            {
                //Creating the data
                byte index = (byte)seededRand.Next(Animations.Length);
                SetProjectileDataToIndex(index);
                float angle = (float)seededRand.NextDouble() * MathHelper.TwoPi;
                float initialSpeedRatio = (float)seededRand.NextDouble();
                float angularDir;
                if (this.AccelerationRateOfProjectile > 0)
                {
                    angularDir = (float)Math.Round(seededRand.NextDouble());
                }
                else
                {
                    angularDir = (float)seededRand.NextDouble();
                }
                this.CurrentInitialSpeed *= initialSpeedRatio;

                PayloadDump proj = new PayloadDump(OwnerUID, ref ActivationPosition, ref ActivationDirection, this,
                    this.CurrentLightAnimation,
                    new Vector2((float)Math.Cos(angle) * this.CurrentInitialSpeed, (float)Math.Sin(angle) * this.CurrentInitialSpeed) + this.ActivationVelocity,
                    MathHelper.Lerp(-this.CurrentAngularVelocity, this.CurrentAngularVelocity, angularDir), 
                    index);
                proj.ID = this.ProjectileID;

                proj.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);

                ClientManager.AddProjectile(proj);
                // IDs count up from the first one and wrap modulo 65535, so 65534 is followed by
                // 0.
                this.ProjectileID += 1;
                this.ProjectileID %= UInt16.MaxValue;
            }
        }
        private void SetProjectileDataToIndex(int index)
        {
			this.ProjectileAnimationName = Animations[index];
            this.CurrentLightAnimation = LightAnimations[index];
			this.ProjectileScale = Scales[index];
			this.ProjectileImpactRadius = ImpactRadii[index];
			this.ProjectileDamage = Damages[index];
            this.CurrentInitialSpeed = InitialSpeeds[index];
			this.AccelerationRateOfProjectile = AccelerationMagnitudes[index];
            this.CurrentAngularVelocity = AngularVelocities[index];
            this.CurrentActivationTime = ActivationTimes[index];
            // Lifetime jitter in [-0.25, 0.25) comes from ClientManager.Rand, so it takes nothing
            // from the seeded sequence.
            this.LifetimeOfProjectile = Lifetimes[index] + ((float)ClientManager.Rand.NextDouble() * 0.5f - 0.25f);
        }

        /// <summary>
        /// The order must match ReadActivationPacket: position, time, half-precision velocity,
        /// first projectile ID, then the seed.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationTime();
            NetManager.WriteAsHalfVector2(ActivationVelocity);
            NetManager.Writer.Write(ProjectileID);
            NetManager.Writer.Write(Seed);
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ActivationVelocity = NetManager.ReadHalfVector2();
            ReadProjectileID();
            Seed = NetManager.Reader.ReadUInt16();
        }
        /// <summary>
        /// Builds a template projectile of type 0 with zero velocity. As a side effect it sets this
        /// ability's fields to type 0.
        /// </summary>
        public override CydeTia.Gameplay.Projectiles.Projectile CreateRemoteProjectile()
        {
            SetProjectileDataToIndex(0);
            return new PayloadDump(OwnerUID, ref ActivationPosition, ref ActivationDirection, this,
                LightAnimations[0],
                Vector2.Zero, AngularVelocities[0], 0);
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            // Fires only for the owner's own death, and only on the owner's local client, with
            // ForceCanActivate set before TryActivate is called.
            if (dead.UID == OwnerUID && ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                ForceCanActivate = true;
                this.TryActivate(false);
            }
            // Returns false in every case.
            return false;
        }

        public void OnAbility(Ability a, bool actualActivation)
        {
            // Any activation of an owner's ability with BasePayload above zero scales that
            // ability's remaining cooldown. A ratio of 0.25 leaves 75%, so 8 seconds becomes 6.
            if (a.OwnerUID == this.OwnerUID && a.BasePayload > 0)
            {
                a.MultiplyCooldownRemaining(1 - CooldownReductionRatio);
            }
        }

        /// <summary>
        /// Both AI scores are 0, so the AI never selects or triggers this ability itself.
        /// </summary>
        public override float ShouldSetAsActiveProjectileAbility(Gameplay.Entities.Ships.AIShips.AIShip ai)
        {
            return 0;
        }
        public override float ShouldActivateUniqueLogic(Gameplay.Entities.Ships.AIShips.AIShip ai)
        {
            return 0;
        }


        public override Ability Clone()
        {
            // Goes through the protected constructor, which carries MaxDistanceOfProjectile,
            // GlobalCooldown and ID over to the copy.
            return new DumpPayload(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile,
                SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius,
                ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, CooldownReductionRatio);
        }
        public override void Dispose()
        {
            EventManager.OnDeath -= this.OnDeath;
            EventManager.OnAbilityActivation -= this.OnAbility;

            base.Dispose();
        }
    }
}
