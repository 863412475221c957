/*
 * Launches a homing rocket that, when it dies, bursts into NumClusterShots homing clusters spread
 * from a ring around the death point, all aimed at one chosen target. Only the owner's client
 * picks the target, draws a seed and writes an update packet carrying seed, position, time,
 * projectile ID, velocity and target. Each client then runs the same cluster loop in DoDeathBurst,
 * and the shared seed gives the same angles, charge ratios and types everywhere. The static tables
 * at the end are indexed by projectile type: entry 0 is the rocket, entry 1 the cluster, and some
 * tables carry extra entries for the random cluster types.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Util;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Projectiles;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireNanoCluster : HomingProjectileAbility
    {
        // Name of animations to play, the first being that of the launched missile, the second being the clusters
        public static string[] Animations = new string[] { "clusterBombRocket", "ruebot" };

        // Cue name for when this ability detonates
        public static string[] ExplosionCueNames = new string[] { "clusterBurst", "clusterCapsuleExplosion" };

        // The data of how to initalize particle bursts when this ability dies
        public static BurstData[][] BurstData = new BurstData[][]
        {
            new BurstData[]
            {
                BurstDataManager.E_Fire,
                BurstDataManager.E_DarkSmoke
            },
            new BurstData[]
            {
                BurstDataManager.E_PlasmaHit,
                BurstDataManager.E_LaserHit
            }
        };

        // The scale of the visual bomb and of the clusters
        public static float[] Scales = new float[] { 42, 26 };

        /// <summary>
        /// How many clusters the burst creates; each one draws its own angle, charge ratio and type
        /// from the seeded generator.
        /// </summary>
        public int NumClusterShots;

        #region Calculation fields
        /// <summary>
        /// Square of the rocket's mean speed over its lifetime; CalculateAttackOffset uses it in
        /// place of a fixed projectile speed.
        /// </summary>
        private float AverageSpeedSquared;
        #endregion

        #region Per Projectile Unique Fields
        private Vector2 ActivationVelocity; // Used for remote castings
        #endregion

        #region Per Activation unique fields
        /// <summary>
        /// A value from 0 to 254 drawn in ProjectileDeath; it is sent in the update packet so every
        /// client seeds an identical Random.
        /// </summary>
        private byte Seed;
        #endregion

        public FireNanoCluster(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte maxPayload, int numClusterShots)
            : base(name, type, alignment, 0, 
                0, 0, (float)Math.PI, 0, 0,
                0, "clusterBombRocket", cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, false)
        {
            NumClusterShots = numClusterShots;
            IsRocketAbility = true;
        }

        protected FireNanoCluster(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte maxPayload, float globalCooldown, ushort ID, int numClusterShots)
            : base(name, type, alignment, 0, 
                0, 0, 0, -1, 0,
                0, 0, "clusterBombRocket", cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID, false)
        {
            NumClusterShots = numClusterShots;

            // Rocket lifetime in frames: 1.4 * 60 = 84.
            float numFrames = Lifetimes[0] * 60.0f;
            // Distance under constant acceleration from the starting speed: 0.5 * 0.2 * 84² + 0 *
            // 84 = 705.6.
            MaxDistanceOfProjectile = 0.5f * AccelerationMagnitudes[0] * numFrames * numFrames + InitialSpeeds[0] * numFrames;

            // Mean speed 705.6 / 84 = 8.4 per frame, squared to 70.56 on the next line.
            AverageSpeedSquared = MaxDistanceOfProjectile / numFrames;
            AverageSpeedSquared *= AverageSpeedSquared;

            // The rocket entries are used above; from here on, the speed cap and acceleration hold
            // the cluster values 4.75 and 0.275.
            SpeedCapOfProjectile = SpeedCaps[1];
            AccelerationRateOfProjectile = AccelerationMagnitudes[1];
        }

        public override void Activate()
        {
            // DoDeathBurst sets TargetUID on the owner, so it is cleared here before the rocket is
            // launched.
            TargetUID = 0;

            Entity owner = ClientManager.EByID[OwnerUID];
            ActivationVelocity.X = owner.SimulationState.Velocity.X;
            ActivationVelocity.Y = owner.SimulationState.Velocity.Z;

            // The rocket always uses a full charge ratio; DoDeathBurst later overwrites
            // ChargeRatio with a random value for each cluster.
            ChargeRatio = 1.0f;
            ClientManager.AddProjectile(new NanoCluster(OwnerUID, 0,
                ref ActivationPosition, ref ActivationDirection, this, 0, ActivationVelocity));

            AudioManager.PlaySound3D(SBType.Ability, "clusterLaunch", ref ActivationPosition, 1.0f);

            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            ChargeRatio = 1.0f;
            Projectile projectile = new NanoCluster(OwnerUID, 0, ref ActivationPosition,
                ref ActivationDirection, this, 0, ActivationVelocity);

            projectile.ID = ProjectileID;
            projectile.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

            ClientManager.AddProjectile(projectile);

            AudioManager.PlaySound3D(SBType.Ability, "clusterLaunch", ref ActivationPosition, 1.0f);
        }

        /// <summary>
        /// Runs on the owner's side when the rocket dies. Position, time and seed must all be set
        /// before DoDeathBurst writes the update packet once it has found the target, because that
        /// packet carries them so remote clients can rebuild an identical burst.
        /// </summary>
        public void ProjectileDeath(Projectile bomb)
        {
            // The burst ring is centred on where the rocket died, and that rocket's velocity is
            // what the update packet sends.
            ActivationPosition = bomb.Position;
            ActivationVelocity = bomb.Velocity;
            NetworkActivationTime = ClientManager.TotalGameTimeSeconds;
            Seed = (byte)ClientManager.Rand.Next(255);

            // Latency is 0 because the owner builds the burst at the moment it happens.
            DoDeathBurst(0);
        }

        private void DoDeathBurst(float latency)
        {
            // Must use a seed for the random generator because all clusters must spread the same direction
            // at a network level
            Random networkRandom = new Random(Seed);

            // Find target
            if (ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                FactionType ownerFaction = ClientManager.EByID[OwnerUID].Faction.Type;
                HitEnemyEntityUIDs.Clear();
                // The search radius is the projectile's max speed times the cluster lifetime in
                // frames, so only enemies a cluster could reach are considered.
                ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, MaxSpeedOfProjectile * Lifetimes[1] * 60, false, true);
                FilterOutPriority(HitEnemyEntityUIDs, 0.01f);
                FilterHitsByLOS(HitEnemyEntityUIDs, ownerFaction, ActivationPosition, 1.0f, ObstructType.Projectile);

                Vector2 diffPos = new Vector2(),
                    entPos = new Vector2();

                float distanceToTargetTravelSquared,
                   distanceToTargetSquared;

                distanceToTargetTravelSquared = float.MaxValue;
                TargetUID = 0;
                // 3.5 * 60 = 210 frames of cluster flight, used to predict where each candidate
                // will be.
                float lifetimeInFrames = Lifetimes[1] * 60;

                for (int i = 0; i < HitEnemyEntityUIDs.Count; i++)
                {
                    Entity e = ClientManager.EByID[HitEnemyEntityUIDs[i]];

                    // Simulate target to where it will be in time
                    entPos = MathUtil.GetInterceptOffset(MaxSpeedOfProjectile,
                        ActivationPosition, e.Position2D, e.Velocity2D, lifetimeInFrames);
                    // The helper's result is added to the entity's position to get the predicted
                    // meeting point.
                    entPos.X += e.Position2D.X;
                    entPos.Y += e.Position2D.Y;

                    diffPos.X = entPos.X - ActivationPosition.X;
                    diffPos.Y = entPos.Y - ActivationPosition.Y;
                    distanceToTargetSquared = diffPos.X * diffPos.X + diffPos.Y * diffPos.Y;

                    // The penalty is added to the squared distance, so it weighs heavily up close
                    // and little far away. An obstructed target at 30 scores 900 + 1500 = 2400 and
                    // loses to a clear one at 45 (2025). At 500 units the penalty is like moving
                    // only about 1.5 units farther.
                    if (e.GetArchetype() == Archetype.WObject ||
                        !ClientManager.CheckLineOfSight(
                        ownerFaction, ActivationPosition, Scales[1], entPos, ObstructType.Projectile, OwnerUID))
                    {
                        // W-Objs and obstructed targets receive a distance penalty so that they are less preferred
                        distanceToTargetSquared += 1500;
                    }

                    // The strict comparison keeps the first candidate on ties; if there are no
                    // candidates, TargetUID stays 0.
                    if (distanceToTargetSquared < distanceToTargetTravelSquared)
                    {
                        TargetUID = HitEnemyEntityUIDs[i];
                        distanceToTargetTravelSquared = distanceToTargetSquared;
                    }
                }

                HitEnemyEntityUIDs.Clear();

                // Sent before the clusters move ActivationPosition and take their IDs.
                WriteUpdatePacket();
            }

            // The centre is kept apart because ActivationPosition is overwritten for each cluster.
            // After the loop, ActivationPosition and ActivationDirection hold the last cluster's
            // values.
            Vector2 ringPos = ActivationPosition;
            // Clusters start 26 * 2 = 52 units out from the centre.
            float clusterIntensity = Scales[1] * 2;
            for (int i = 0; i < NumClusterShots; i++)
            {
                // Each iteration draws angle, charge ratio, then type in this order. Adding,
                // removing or reordering a draw changes every later value and desyncs clients.
                float angle = (float)networkRandom.NextDouble() * MathHelper.TwoPi;
                ActivationDirection.X = (float)Math.Cos(angle);
                ActivationDirection.Y = (float)Math.Sin(angle);
                ActivationPosition.X = ringPos.X + ActivationDirection.X * clusterIntensity;
                ActivationPosition.Y = ringPos.Y + ActivationDirection.Y * clusterIntensity;
                ChargeRatio = (float)networkRandom.NextDouble();

                // Next(1, Damages.Length) yields a type from 1 to 4, one of the entries after the
                // first in Damages, EffectedStat and GlowTint.
                NanoCluster nc = new NanoCluster(OwnerUID, TargetUID,
                    ref ActivationPosition, ref ActivationDirection, this, (byte)networkRandom.Next(1, Damages.Length),
                    Vector2.Zero);

                // On remote clients, the ID is increased before it is assigned, so the first
                // cluster gets the packet's ID plus one. The owner's clusters are not given IDs
                // here.
                if (ClientManager.EByID[OwnerUID].IsLocal != 1)
                {
                    ProjectileID++;
                    ProjectileID %= 65535;

                    nc.ID = ProjectileID;
                    nc.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
                }

                ClientManager.AddProjectile(nc);

                // Only clusters with an even index get the loop sound, so 5 clusters play it 3
                // times.
                if (i % 2 == 0)
                    AudioManager.PlaySmartSound3D(SBType.Loop, "ruebot", nc, 1.0f);
            }
        }

        public override void WriteUniqueActivationData()
        {
            base.WriteUniqueActivationData();

            // Appended after the base payload; ReadActivationPacket reads it back in the same
            // position.
            NetManager.WriteAsHalfVector2(ActivationVelocity);
        }

        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();

            ActivationVelocity = NetManager.ReadHalfVector2();
        }

        public override void WriteUniqueUpdatePacket()
        {
            // The field order must match ReadUpdatePacket exactly.
            NetManager.Writer.Write(Seed);
            WriteActivationPosition();
            WriteActivationTime();
            WriteProjectileID();
            NetManager.WriteAsHalfVector2(ActivationVelocity);
            WriteTarget();
        }

        public override void ReadUpdatePacket(float latency)
        {
            Seed = NetManager.Reader.ReadByte();
            ReadActivationPosition();
            ReadActivationTime();
            ReadProjectileID();
            ActivationVelocity = NetManager.ReadHalfVector2();
            ReadTarget();
            // Runs the same burst as the owner, but skips the target search and uses the target
            // read from the packet.
            DoDeathBurst(latency);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // A cluster-type template built from the current activation fields, with a zero
            // velocity.
            return new NanoCluster(OwnerUID, 0,
                ref ActivationPosition, ref ActivationDirection, this, 1, Vector2.Zero, true);
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            // Calculate velocity difference
            Vector2 entVelocity = new Vector2(ai.SimulationState.Velocity.X, ai.SimulationState.Velocity.Z);

            // Calculate diff velocity
            Vector2 diffVelocity = new Vector2();
            diffVelocity.X = ai.TargetVelocity.X - entVelocity.X;
            diffVelocity.Y = ai.TargetVelocity.Y - entVelocity.Y;

            // Solve for ||diffVelocity|| when checking for corner case where diffVelocity <= diffPosition
            float diffVelocitySquared = diffVelocity.X * diffVelocity.X + diffVelocity.Y * diffVelocity.Y;

            // Solve for A in quadratic formulas
            float temp = AverageSpeedSquared - diffVelocitySquared;

            // Solve for B in quadratic formula
            float temp2 = 2 * ai.DistanceToTarget *
                (-ai.NormalizedVectorToTarget.X * diffVelocity.X + -ai.NormalizedVectorToTarget.Y * diffVelocity.Y);
            
            // Solve for C in quadratic formula
            float temp3 = -ai.DistanceToTargetSquared;

            // Fallback lead of the full projectile lifetime in frames, used when there is no real
            // root or the root is past it.
            ai.OffsetVectorCalculated.X = diffVelocity.X * LifetimeOfProjectileInFrames;
            ai.OffsetVectorCalculated.Y = diffVelocity.Y * LifetimeOfProjectileInFrames;

            // Use quadratic formula, looking for t
            float n;
            float discr = temp2 * temp2 - 4 * temp * temp3;
            if (discr >= 0)
            {
                n = (-temp2 + (float)Math.Sqrt(discr)) * 0.5f /
                    temp;

                if (n <= LifetimeOfProjectileInFrames)
                {
                    ai.OffsetVectorCalculated.X = diffVelocity.X * n;
                    ai.OffsetVectorCalculated.Y = diffVelocity.Y * n;
                }
            }
        }

        public override float ShouldActivate(AIShip ai)
        {
            // Raises the base activation score by 15%.
            return base.ShouldActivate(ai) * 1.15f;
        }

        public override Ability Clone()
        {
            return new FireNanoCluster(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, NumClusterShots);
        }

        #region Per Projectile Type Unique
        // Hit Effects
        public static byte[] HitsEnemy = new byte[]
        {
            1, // 0 - Damage missile
            1 // 1 - Apply payload
        };
        /// <summary>
        /// Indexed by projectile type; entries 2 to 4 are reached only through the random cluster
        /// type.
        /// </summary>
        public static StatType[] EffectedStat = new StatType[]
        {
            StatType.Shield, // 0 - Damage missile
            StatType.Shield, // 1 - Apply payload
            StatType.Hull,
            StatType.Heat,
            StatType.Energy
        };
        /// <summary>
        /// Indexed the same way as EffectedStat, so each random cluster type pairs one stat with
        /// one amount.
        /// </summary>
        public static float[] Damages = new float[] {
            50, // 0
            -75, // 1
            25,
            50,
            -50
        };

        // Color the projectile is tinted by
        public static Color[] GlowTint = new Color[]
        {
            Color.White,
            new Color(120, 255, 180, 255),
            new Color(160, 160, 160, 255),
            new Color(255, 180, 120, 255),
            new Color(120, 180, 255, 255)
        };

        // Impact radius of each projectile type
        public static ushort[] ImpactRadii = new ushort[]
        {
            100,
            0
        };

        // Predefined values
        public static float[] InitialSpeeds = new float[] { 0, 2.75f };
        /// <summary>
        /// Entry 0 is the rocket and entry 1 the cluster, matching the type indices above.
        /// </summary>
        public static float[] SpeedCaps = new float[] { 20, 4.75f };
        public static float[] Frictions = new float[] { 1, 1 };
        public static float[] AccelerationMagnitudes = new float[] { 0.2f, 0.275f };
        public static bool[] CanBeKilled = new bool[] { true, true };
        public static float[] AngularVelocities = new float[2];
        /// <summary>
        /// In seconds; multiplied by 60 these give 84 frames for the rocket and 210 for a cluster.
        /// </summary>
        public static float[] Lifetimes = new float[] { 1.4f, 3.5f };
        public static float[] Masses = new float[] { 32, 5 };
        public static float[] BurstVelocityMultipliers = new float[2];
        /// <summary>
        /// Static initializers run in text order, so this array must stay below ImpactRadii and
        /// Scales. The rocket entry is (100 / 42) * 0.3 ≈ 0.714.
        /// </summary>
        public static float[] BurstScaleMultipliers = new float[]
        {
            (ImpactRadii[0] / Scales[0]) * 0.3f,
            1.1f
        };
        public static float[] BurstAmountMultipliers = new float[] { 1.0f, 0.25f };
        #endregion
    }
}
