using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.Cameras;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Data;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Audio;
using CydeTia.Interfaces;

namespace CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones
{
    /// <summary>
    /// A cone visual effect that remains active past a single update,
    /// instead of being drawn every frame.  Also, this cone does
    /// perform collision detection.
    /// </summary>
    public class PersistentCone : IAnimated, IMoveable, ILocation
    {
        // This always points to the ability 
        // that the visual effect sprang from.
        public Ability Ability;

        // These are the fields that need to be changed 
        // as time passes to move the persistent cone.
        public Vector3 Position;
        public Vector2 Direction;

        public float Length;
        public float ConeAngle;
        public float SinConeAngle, CosConeAngle;
        public float EndConeAngle;
        public float EdgeFadePower;

        // The time at which the persistent cone became persistent.
        public float ActivationTime;
        public float CreationTime;
        public float Lifetime;

        // The time at which the persistent cone deactivated prematurely
        // and had to finish what it was doing.
        public float DeactivationTime;
        public float TimeToDeactivate;

        // The interval at which to call the collision detection method.
        public float TickInterval;
        private float ElapsedTickInterval;

        private int isActive;
        public int IsDeactivating;

        // Cone data structures.
        public ConeData[] AlphaConeData;
        public ConeData[] AdditiveConeData;
        public ConeData[] DistortionConeData;

        public bool CanHitUntargetable;
        public bool CanHitImmovable;

        // bool (as int) to test collisions against entities of this sort.
        public int TestEnemyEntities;
        public int TestFriendlyEntities;

        // bool (as int) to test collisions against entities of this sort.
        public int TestEnemyProjectiles;
        public int TestFriendlyProjectiles;

        // (x,y,z) -> (r,g,b), w -> a
        public Vector4 ColorMultiplier;

        public PositionNode SoundNode;

        public PersistentCone(
            float length,
            float coneAngle,
            float endConeAngle,
            float edgeFadePower,
            float tickInterval,
            float lifetime,
            float timeToDeactivate,
            int hitsEnemy,
            int hitsFriendly,
            int hitsEnemyProjectiles,
            int hitsFriendlyProjectiles,
            Vector4 colorMultiplier,
            bool canHitUntargetable,
            bool canHitImmovable,
            params ConeData[] coneData)
        {
            Length = length;
            // Clamped just below a right angle so the cosine stays positive and the sine/cosine
            // pair describes a forward-facing cone for the collision tests, except that a
            // half-angle of exactly pi is kept as the all-around cone.
            ConeAngle = coneAngle == MathHelper.Pi ? coneAngle : Math.Min(coneAngle, MathHelper.PiOver2 - MathUtil.Epsilon);
            SinConeAngle = (float)Math.Sin(ConeAngle);
            CosConeAngle = (float)Math.Cos(ConeAngle);
            EndConeAngle = endConeAngle;
            EdgeFadePower = edgeFadePower;

            Lifetime = lifetime;
            // A large negative start keeps lifetime and deactivation-window checks from firing
            // before the cone is ever activated or deactivated.
            ActivationTime = -9999;
            DeactivationTime = -9999;
            TimeToDeactivate = timeToDeactivate;

            TickInterval = tickInterval;

            CanHitUntargetable = canHitUntargetable;
            CanHitImmovable = canHitImmovable;

            TestEnemyEntities = hitsEnemy;
            TestFriendlyEntities = hitsFriendly;

            TestEnemyProjectiles = hitsEnemyProjectiles;
            TestFriendlyProjectiles = hitsFriendlyProjectiles;

            ColorMultiplier = colorMultiplier;

            ParseConeData(coneData);
        }

        /// <summary>
        /// Used only by cloning, so the split blend arrays are shared with the source cone rather
        /// than rebuilt.
        /// </summary>
        private PersistentCone(
            Ability ability,
            float length,
            float coneAngle,
            float endConeAngle,
            float edgeFadePower,
            float tickInterval,
            float lifetime,
            float timeToDeactivate,
            int hitsEnemy,
            int hitsFriendly,
            int hitsEnemyProjectiles,
            int hitsFriendlyProjectiles,
            Vector4 colorMultiplier,
            ConeData[] alphaConeData,
            ConeData[] additiveConeData,
            ConeData[] distortionConeData,
            bool canHitUntargetable,
            bool canHitImmovable)
        {
            Ability = ability;

            Length = length;
            ConeAngle = coneAngle == MathHelper.Pi ? coneAngle : Math.Min(coneAngle, MathHelper.PiOver2 - MathUtil.Epsilon);
            SinConeAngle = (float)Math.Sin(ConeAngle);
            CosConeAngle = (float)Math.Cos(ConeAngle);
            EndConeAngle = endConeAngle;
            EdgeFadePower = edgeFadePower;

            Lifetime = lifetime;
            ActivationTime = -9999;
            DeactivationTime = -9999;
            TimeToDeactivate = timeToDeactivate;

            TickInterval = tickInterval;

            CanHitUntargetable = canHitUntargetable;
            CanHitImmovable = canHitImmovable;

            TestEnemyEntities = hitsEnemy;
            TestFriendlyEntities = hitsFriendly;

            TestEnemyProjectiles = hitsEnemyProjectiles;
            TestFriendlyProjectiles = hitsFriendlyProjectiles;

            ColorMultiplier = colorMultiplier;

            AlphaConeData = alphaConeData;
            AdditiveConeData = additiveConeData;
            DistortionConeData = distortionConeData;

            // Clones start facing along +X until the first update copies the owner's facing.
            Direction = new Vector2(1, 0);
        }

        /// <summary>
        /// Two passes: count each blend type first so every array is sized exactly, then fill them
        /// in input order. Data with any other blend type is dropped.
        /// </summary>
        private void ParseConeData(ConeData[] coneData)
        {
            int alphaCount = 0;
            int additiveCount = 0;
            int distortionCount = 0;

            for (int i = 0; i < coneData.Length; i++)
            {
                switch (coneData[i].BlendType)
                {
                    case BlendType.Additive:
                        additiveCount++;
                        break;
                    case BlendType.Alpha:
                        alphaCount++;
                        break;
                    case BlendType.Distortion:
                        distortionCount++;
                        break;
                    default:
                        break;
                }
            }

            AdditiveConeData = new ConeData[additiveCount];
            AlphaConeData = new ConeData[alphaCount];
            DistortionConeData = new ConeData[distortionCount];

            alphaCount = 0;
            additiveCount = 0;
            distortionCount = 0;

            for (int i = 0; i < coneData.Length; i++)
            {
                switch (coneData[i].BlendType)
                {
                    case BlendType.Additive:
                        AdditiveConeData[additiveCount++] = coneData[i];
                        break;
                    case BlendType.Alpha:
                        AlphaConeData[alphaCount++] = coneData[i];
                        break;
                    case BlendType.Distortion:
                        DistortionConeData[distortionCount++] = coneData[i];
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Tracks the movement of this cone with its owner,
        /// and tests for collisions at the given interval.
        /// </summary>
        public void Update()
        {
            // Throws if the owner's UID is no longer in the entity table, so the owning ability
            // must outlive its entity lookup.
            Entity owner = ClientManager.EByID[Ability.OwnerUID];

            // Update the position.
            Position = owner.DisplayState.Position;

            // A cone with a full half-angle of pi covers every direction, so it keeps its last
            // direction instead of following the owner's facing.
            if (ConeAngle != MathHelper.Pi)
            {
                // Update the direction.
                Direction = owner.DisplayState.FaceDirection;
            }

            if (isActive == 1)
            {
                // If the owning entity has died or has shut off the ability, deactivate.
                if (owner.Live != 1 ||
                    (!Ability.DisabledActivateEnabled && owner.CanUseShipAbility != 1))
                {
                    // Deactivation does not return early; the collision tick and sound update
                    // below still run for this frame.
                    Deactivate();
                }

                // Do collision testing at the given interval.
                ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;
                // Only one collision pass runs per update even if several intervals have elapsed;
                // the leftover time carries over, so a long frame spreads the missed ticks over
                // later frames.
                if (ElapsedTickInterval >= TickInterval)
                {
                    // Test against enemy and friendly entities.
                    if (TestEnemyEntities == 1)
                    {
                        // Cone hits are tested in the ground plane, using X and Z of the position.
                        // The hit-set lists on the ability are passed along with each test.
                        ClientManager.GetEnemyConeCollisions(
                            Ability.OwnerUID,
                            new Vector2(Position.X, Position.Z),
                            Direction, Length, CosConeAngle, SinConeAngle,
                            Ability.HitEnemyEntityUIDs, CanHitUntargetable, CanHitImmovable);
                    }

                    if (TestFriendlyEntities == 1)
                    {
                        ClientManager.GetFriendlyConeCollisions(
                            Ability.OwnerUID,
                            new Vector2(Position.X, Position.Z),
                            Direction, Length, CosConeAngle, SinConeAngle,
                            Ability.HitFriendlyEntityUIDs, CanHitUntargetable, CanHitImmovable);
                    }

                    // Test against enemy projectiles.
                    if (TestEnemyProjectiles == 1)
                    {
                        ClientManager.GetEnemyProjectileConeCollisions(
                            Ability.OwnerUID,
                            new Vector2(Position.X, Position.Z),
                            Direction, Length, CosConeAngle, SinConeAngle,
                            Ability.HitEnemyProjectiles, true, true, true);
                    }

                    // Test against friendly projectiles.
                    if (TestFriendlyProjectiles == 1)
                    {
                        ClientManager.GetFriendlyProjectileConeCollisions(
                            Ability.OwnerUID,
                            new Vector2(Position.X, Position.Z),
                            Direction, Length, CosConeAngle, SinConeAngle,
                            Ability.HitFriendlyProjectiles, true, true, true);
                    }

                    // Subtracting rather than zeroing keeps the tick schedule from drifting with
                    // frame time.
                    ElapsedTickInterval -= TickInterval;
                }

                // If this cone has a lifetime, and its lifetime has expired, deactivate.
                if (Lifetime != 0 &&
                    ClientManager.TotalElapsedGameTimeSeconds - ActivationTime >= Lifetime)
                {
                    Deactivate();
                }

                // Move the sound node.
                UpdateSoundNode();
            }
        }

        /// <summary>
        /// Tracks the movement of this cone with its owner
        /// when it's a remote player's cone.
        /// </summary>
        public void UpdateRemote()
        {
            // Remote cones follow their owner and time out the same way but never run collision
            // tests; those happen only on the owning client.
            Entity owner = ClientManager.EByID[Ability.OwnerUID];

            // Update the position.
            Position = owner.DisplayState.Position;

            if (ConeAngle != MathHelper.Pi)
            {
                // Update the direction.
                Direction = owner.DisplayState.FaceDirection;
            }

            if (isActive == 1)
            {
                // If the owning entity has died or has shut off the ability, deactivate.
                if (owner.Live != 1 ||
                    (!Ability.DisabledActivateEnabled && owner.CanUseShipAbility != 1))
                {
                    Deactivate();
                }

                // If this cone has a lifetime, and its lifetime has expired, deactivate.
                if (Lifetime != 0 &&
                    ClientManager.TotalElapsedGameTimeSeconds - ActivationTime >= Lifetime)
                {
                    Deactivate();
                }

                // Move the sound node.
                UpdateSoundNode();
            }
        }

        /// <summary>
        /// A cone counts as deactivating for TimeToDeactivate seconds after it stops, letting the
        /// drawing batch finish its fade-out. With the starting value of -9999 this stays 0 until a
        /// real deactivation.
        /// </summary>
        public void ConeBatchUpdate()
        {
            // Test deactivation status.
            if (ClientManager.TotalElapsedGameTimeSeconds - DeactivationTime <= TimeToDeactivate)
            {
                IsDeactivating = 1;
            }
            else
            {
                IsDeactivating = 0;
            }
        }

        private void UpdateSoundNode()
        {
            if (SoundNode != null)
            {
                // Detect the point closest to the listener and use it as the sound source.
                Vector2 listenerPosition = new Vector2(AudioManager.Listener.Position.X, AudioManager.Listener.Position.Z);
                // The sound source is placed at the point of the cone nearest the listener, and on
                // the ground plane at height zero, so a wide cone is heard at full strength from
                // anywhere inside it.
                Vector2 closestPoint = MathUtil.FindPointOnConeClosestToPoint(new Vector2(Position.X, Position.Z), Direction, Length, ConeAngle, listenerPosition);
                SoundNode.SetPosition(new Vector3(closestPoint.X, 0, closestPoint.Y));
            }
        }

        /// <summary>
        /// Activates this persistent cone (original instance only).
        /// </summary>
        public void Activate()
        {
            // Repeated calls while already active are ignored, so the activation time and tick
            // timer are not reset.
            if (isActive == 0)
            {
                // Force collision testing when the cone activates.  
                // Needed to eliminate frame-rate dependent bugs.
                isActive = 1;
                // Setting the elapsed time to a full interval makes the first Update after
                // activation run a collision pass at once.
                ElapsedTickInterval = TickInterval;

                // Save the real time of activation.
                ActivationTime = ClientManager.TotalElapsedGameTimeSeconds;

                // Activate the sound node.
                if (SoundNode != null)
                {
                    SoundNode.Live = 1;
                    SoundNode.SetPosition(Position);

                    // Handle possibility of owner repositioning to fix timing
                    // issues, when the owner is going to start playing a sound.
                    SoundNode.SetPosition(Position);
                }
            }
        }

        /// <summary>
        /// Deactivates this persistent cone (original instance only).
        /// </summary>
        public void Deactivate()
        {
            // Repeated calls while inactive are ignored, so the deactivation time used by the fade
            // window is not pushed forward.
            if (isActive == 1)
            {
                isActive = 0;

                // Save the real time of deactivation.
                DeactivationTime = ClientManager.TotalElapsedGameTimeSeconds;
                
                // Deactivate the sound node.
                if (SoundNode != null)
                {
                    SoundNode.Live = 0;
                }
            }
        }

        /// <summary>
        /// Gets a value representing whether this cone is active (original instance only).
        /// A non-zero value means the cone is active, otherwise inactive.
        /// </summary>
        public int IsActive
        {
            get { return isActive; }
        }

        /// <summary>
        /// Returns a copy of this PersistentCone, 
        /// but with the Ability field pointing to 
        /// the given Ability.
        /// </summary>
        public PersistentCone CloneAndAssignAbility(Ability ability)
        {
            // Runtime state is not copied: the clone starts inactive with a fresh tick timer, no
            // sound node and the default direction.
            return new PersistentCone(
                ability,
                Length,
                ConeAngle,
                EndConeAngle,
                EdgeFadePower,
                TickInterval,
                Lifetime,
                TimeToDeactivate,
                TestEnemyEntities,
                TestFriendlyEntities,
                TestEnemyProjectiles,
                TestFriendlyProjectiles,
                ColorMultiplier,
                AlphaConeData,
                AdditiveConeData,
                DistortionConeData,
                CanHitUntargetable,
                CanHitImmovable);
        }

        /// <summary>
        /// Tests whether this cone is contained 
        /// in the view frustum.
        /// </summary>
        public bool ShouldDraw()
        {
            // The bounding sphere uses the cone length as its radius around the origin, so any
            // cone orientation lies inside it.
            return CameraManager.ActiveCamera.Frustum.Contains(
                new BoundingSphere(
                    Position,
                    Length)) != ContainmentType.Disjoint;
        }

        #region IAnimated Members

        public int IsLive()
        {
            // A cone stays live through its deactivation fade so it keeps being drawn after it
            // stops hitting things.
            if (isActive == 1 ||
                IsDeactivating == 1)
            {
                return 1;
            }
            return 0;
        }

        #endregion

        #region IMoveable Members

        public ushort GetUID()
        {
            // Every cone reports the same UID of 0.
            return 0;
        }

        public float Visibility()
        {
            return 1.0f;
        }

        public Vector3 GetVelocity()
        {
            return ClientManager.EByID[Ability.OwnerUID].DisplayState.Velocity;
        }

        public Vector2 GetVelocity2D()
        {
            return ClientManager.EByID[Ability.OwnerUID].Velocity2D;
        }

        public void SetVelocity(Vector3 velocity)
        {
            // No-op.
        }

        #endregion

        #region ILocation Members

        public float GetRadius()
        {
            return Length;
        }

        /// <summary>
        /// Returns a ray that starts at a random point inside 
        /// this cone and points away from the cone's origin.
        /// </summary>
        public Ray GetSurfaceRay()
        {
            // Randomly generate an angle within the cone angle.
            float angle = MathHelper.Lerp(-ConeAngle, ConeAngle, (float)ParticleCreator.Rand.NextDouble());

            // Generate a random radius within the length of the cone.
            float radius = (float)ParticleCreator.Rand.NextDouble() * Length;

            // Rotate the direction by the angle.
            Vector2 direction2D = MathUtil.RotateVector2(Direction, angle);
            
            return new Ray(
                Position + new Vector3(direction2D.X * radius, 0, direction2D.Y * radius),
                new Vector3(direction2D.X, 0, direction2D.Y));
        }

        public float GetApproximateVolume()
        {
            return 1.0f;
        }

        public float GetApproximateSurfaceArea()
        {
            return MathUtil.ConeSurfaceArea(Length, ConeAngle);
        }

        public Vector3 GetPosition()
        {
            return Position;
        }

        public Vector2 GetPosition2D()
        {
            return new Vector2(Position.X, Position.Z);
        }

        public Vector2 GetFaceDirection()
        {
            return Direction;
        }

        public float GetRotation()
        {
            return (float)Math.Atan2(Direction.Y, Direction.X);
        }

        #endregion
    }
}
