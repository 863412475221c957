/*
 * Fires a rocket bomb that bursts into a ring of smaller shots. Two-entry static tables hold
 * per-stage settings: index 0 is the bomb and index 1 is each secondary shot, and ClusterShot is
 * given the stage index. Launch sends position, direction and the owner's velocity. When the bomb
 * dies, ProjectileDeath sends a random seed with the death position and time, and DoDeathBurst
 * uses that seed on every client so the secondaries spread the same way. The AI aim offset solves
 * an intercept using the bomb's average speed.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireClusterBomb : ProjectileAbility
    {
        public int NumClusterShots;
        
        /// <summary>
        /// Square of the bomb's mean speed over its lifetime. It is set only in the protected
        /// constructor and read by CalculateAttackOffset.
        /// </summary>
        private float AverageSpeedSquared;
        /// <summary>
        /// Owner velocity at launch, reduced to 2D. The primary shot inherits it, and the
        /// activation packet carries it.
        /// </summary>
        private Vector2 ActivationVelocity;
        /// <summary>
        /// Only values 0 to 254 are produced, because Random.Next(255) excludes its bound.
        /// </summary>
        private byte Seed;              //used for determining positions of cluster shots, send over updates so they are predictive

        public static string[] Animations =
        {
            "clusterBombRocket",
            "clusterBombCapsule"
        };

        public static string[] ExplosionCueNames =
        {
            "clusterBurst",
            "clusterCapsuleExplosion"
        };

        public static BurstData[][] BurstData =
        {
            new BurstData[] {BurstDataManager.E_Fire, BurstDataManager.E_DarkSmoke},
            new BurstData[] {BurstDataManager.E_Fire, BurstDataManager.E_DarkSmoke}
        };

        //Primary - 0    Secondaries - 1.. numClusterShots
        public static float[] Scales =
        {
            42,
            16
        };
        public static byte[] HitsEnemy =
        {
            1,
            1
        };
        public static float[] Damages =
        {
            50,
            20
        };
        public static ushort[] ImpactRadii =
        {
            100,
            0
        };

        public static float[] InitialSpeeds =
        {
            0,
            18
        };
        public static float[] SpeedCaps =
        {
            20,
            28
        };
        public static float[] Frictions =
        {
            1,
            0.93f
        };
        public static float[] AccelerationMagnitudes =
        {
            0.2f,
            0
        };
        public static bool[] CanBeKilled =
        {
            true,
            true
        };

        public static float[] AngularVelocities =
        {
            0, 0
        };
        public static float[] Lifetimes =
        {
            1.4f,
            0.625f
        };
        public static float[] Masses =
        {
            32,
            float.MaxValue
        };
        public static float[] BurstVelocityMultipliers =
        {
            0,
            0
        };
        public static float[] BurstScaleMultipliers =
        {
            ImpactRadii[0] / Scales[0] * 0.3f,
            1
        };
        public static float[] BurstAmountMultipliers =
        {
            1.0f,
            0.666f
        };

        public FireClusterBomb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage,
                              ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                              float shieldCost, float hullCost, byte maxPayload, int numClusterShots)
            :
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
                    cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            NumClusterShots = numClusterShots;
            IsRocketAbility = true;
        }

        protected FireClusterBomb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
                            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                            float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID,
                            int numClusterShots)
            :
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
                    cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            NumClusterShots = numClusterShots;

            float lifetimeSeconds = Lifetimes[0] * 60;
            // Overwrites the max distance given to the base constructor with the distance covered
            // under constant acceleration from the table's initial speed, so Clone's copy always
            // gets this derived value.
            MaxDistanceOfProjectile = 0.5f * AccelerationMagnitudes[0] * lifetimeSeconds * lifetimeSeconds + InitialSpeeds[0] * lifetimeSeconds;
            // Example with the table values: 1.4 * 60 = 84, so the distance is 0.5 * 0.2 * 84 * 84
            // + 0 = 705.6 and the squared mean speed is (705.6 / 84)^2 = 70.56.
            AverageSpeedSquared = MaxDistanceOfProjectile / lifetimeSeconds;
            AverageSpeedSquared *= AverageSpeedSquared;
        }

        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The 3D Z component becomes the 2D Y, the same X/Z mapping that FireTeleorb uses when
            // it writes ActivationPosition.Y into Position.Z.
            ActivationVelocity.X = owner.SimulationState.Velocity.X;
            ActivationVelocity.Y = owner.SimulationState.Velocity.Z;
            
            // The bomb always launches at full charge. DoDeathBurst later gives each secondary its
            // own random ratio.
            ChargeRatio = 1.0f;
            ClientManager.AddProjectile(new ClusterShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, 0, ActivationVelocity));

            AudioManager.PlaySound3D(SBType.Ability, "clusterLaunch", ref ActivationPosition, 1.0f);

            // Sends the activation packet directly instead of calling base.Activate;
            // WriteUniqueActivationData appends ActivationVelocity to it.
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            ChargeRatio = 1.0f;
            Projectile proj = new ClusterShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, 0, ActivationVelocity);
            proj.ID = ProjectileID;
            proj.ApplyPrediction(
                NetworkActivationTime, latency,
                0.5f);

            ClientManager.AddProjectile(proj);

            AudioManager.PlaySound3D(SBType.Ability, "clusterLaunch", ref ActivationPosition, 1.0f);
        }

        public void ProjectileDeath(Projectile bomb)
        {
            ActivationPosition = bomb.Position;
            // The death position and velocity become the burst center and the values sent in the
            // update packet.
            ActivationVelocity = bomb.Velocity;
            NetworkActivationTime = ClientManager.TotalGameTimeSeconds;
            Seed = (byte)(ClientManager.Rand.Next(255));
            // Written before the local burst because DoDeathBurst moves ActivationPosition and
            // ActivationDirection to the last shot's values, which would otherwise be sent.
            WriteUpdatePacket();
            DoDeathBurst(0.0f);
        }

        private void DoDeathBurst(float latency)
        {
            // Seeded from the replicated byte. As long as each client draws two values per shot in
            // the same order, all clients get the same angles and charge ratios.
            Random rand = new Random(Seed);
            Vector2 center = ActivationPosition;
            // Shots start 16 * 2 = 32 units out from the death point and point away from it.
            float radius = Scales[1] * 2.0f;

            for (int i = 0; i < NumClusterShots; i++)
            {
                float angle = (float)rand.NextDouble() * MathHelper.TwoPi;
                ActivationDirection.X = (float)Math.Cos(angle);
                ActivationDirection.Y = (float)Math.Sin(angle);
                ActivationPosition.X = center.X + ActivationDirection.X * radius;
                ActivationPosition.Y = center.Y + ActivationDirection.Y * radius;
                // The ability's ChargeRatio is changed right before each shot is built, giving
                // each secondary a value in [0, 1).
                ChargeRatio = (float)rand.NextDouble();
                ClusterShot newShot = new ClusterShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, 1, Vector2.Zero);

                // Only shots for non-local owners get IDs and prediction here. IDs continue from
                // the ProjectileID read in the update packet, so consecutive shots get consecutive
                // IDs, wrapping to 0 after 65534.
                if (ClientManager.EByID[OwnerUID].IsLocal != 1)
                {
                    ProjectileID++;
                    ProjectileID %= 65535;
                    newShot.ID = ProjectileID;
                    newShot.ApplyPrediction(NetworkActivationTime, latency, 0.3333f);

                }

                ClientManager.AddProjectile(newShot);
            }
        }

        public override void WriteUniqueActivationData()
        {
            base.WriteUniqueActivationData();
            // The activation payload is the base data followed by the half-precision velocity, and
            // ReadActivationPacket reads it back in that order.
            NetManager.WriteAsHalfVector2(ActivationVelocity);
        }

        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();
            ActivationVelocity = NetManager.ReadHalfVector2();
        }

        public override void WriteUniqueUpdatePacket()
        {
            // The field order must match ReadUpdatePacket exactly: seed, position, time,
            // projectile ID, velocity.
            NetManager.Writer.Write(Seed);
            WriteActivationPosition();
            WriteActivationTime();
            WriteProjectileID();
            NetManager.WriteAsHalfVector2(ActivationVelocity);
        }

        public override void ReadUpdatePacket(float latency)
        {
            Seed = NetManager.Reader.ReadByte();
            ReadActivationPosition();
            ReadActivationTime();
            ReadProjectileID();
            ActivationVelocity = NetManager.ReadHalfVector2();
            // Receiving the update triggers the remote burst, and latency is passed on to each
            // secondary's prediction.
            DoDeathBurst(latency);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // A stage 1 shot with no velocity; the extra true argument is passed only on this
            // path.
            ClusterShot proj = new ClusterShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, 1, Vector2.Zero, true);

            return proj;
        }

        /// <summary>
        /// Solves for the time t at which a shot at average speed s meets a target at distance D
        /// along direction n, moving at relative velocity r: (s² - |r|²)t² - 2D(n·r)t - D² = 0,
        /// which gives b, c and d below.
        /// </summary>
        public override void CalculateAttackOffset(AIShip ai)
        {
            Vector2 owner, target, relative;

            owner.X = ai.SimulationState.Velocity.X;
            owner.Y = ai.SimulationState.Velocity.Z;
            target = ai.TargetVelocity;
            relative.X = target.X - owner.X;
            relative.Y = target.Y - owner.Y;

            float a = relative.X * relative.X + relative.Y * relative.Y;
            float b = AverageSpeedSquared - a;
            float c = 2f * ai.DistanceToTarget * (-ai.NormalizedVectorToTarget.X * relative.X - ai.NormalizedVectorToTarget.Y * relative.Y);
            float d = -ai.DistanceToTargetSquared;

            // Default offset when there is no usable root: relative velocity times the full
            // lifetime.
            ai.OffsetVectorCalculated.X = relative.X * LifetimeOfProjectileInFrames;
            ai.OffsetVectorCalculated.Y = relative.Y * LifetimeOfProjectileInFrames;

            float t1;
            // Despite its name, this holds the discriminant itself; the root is taken only when it
            // is non-negative.
            float sqrtDisc = c * c - 4 * b * d;
            if (sqrtDisc >= 0)
            {
                // Example: with s² = 70.56, no relative motion and D = 336, the root of the
                // discriminant is 2 * 8.4 * 336 = 5644.8, so t1 = 5644.8 * 0.5 / 70.56 = 40
                // frames.
                t1 = (-c + (float)Math.Sqrt(sqrtDisc)) * (0.5f / b);
                // A root beyond the projectile's lifetime is discarded and the default offset
                // stays.
                if (t1 <= LifetimeOfProjectileInFrames)
                {
                    ai.OffsetVectorCalculated.X = relative.X * t1;
                    ai.OffsetVectorCalculated.Y = relative.Y * t1;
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
            return new FireClusterBomb(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                                        ProjectileScale, ProjectileDamage,
                                        ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                                        GlobalCooldown, ID, NumClusterShots);
        }
    }
}
