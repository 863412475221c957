/*
 * Simulates one networked projectile on a 2D plane, where world X and Z map to Position.X and
 * Position.Y. Each frame, Update counts down the lifetime, animates the sprite cell, moves the
 * projectile and re-registers it in the projectile quadtree. ApplyPrediction replays Update in
 * prediction mode to catch up on network latency. When lifetime runs out or a hit is reported,
 * OnDeathLogic, OnHit or OnRemoteHit fill HitData, and DoHitLogic applies damage, raises the hit
 * event and plays death media once. The packet methods append hit, kill, update, creation and
 * synch messages to NetManager.Writer, mostly only while ShouldWritePackets is 1. Subclasses
 * customise behaviour through Initialize, OnDeathMedia, EnemyHitLogic, FriendlyHitLogic and the
 * update-packet hooks.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using Microsoft.Xna.Framework;

using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Entities;
using CydeTia.Networking;

using System.IO;

using UID = System.UInt16;
using CydeTia.Interfaces;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;

namespace CydeTia.Gameplay.Projectiles
{
    /// <summary>
    /// Class acting as the parent class for each type of projectile.
    /// </summary>
    public class Projectile : IAnimated, IMoveable, ILocation, IVertexTransfer<VertexSprite>, IQuadTreeObject
    {
        //Constants
            public const float ActiveProjectileExtraLife = -4; //The lifetime remaining after death of a projectile, used for synching.

            /// <summary>
            /// The constructors turn WritesPeriodicUpdatePacket on only when Lifetime is strictly
            /// greater than this, so a 4-second projectile starts with it off and a 7-second one
            /// with it on.
            /// </summary>
            public const float MinLifetimeToWriteUpdates = 6f; // Lifetime cut off for deciding if packet shouldn't ever need to be sent.

            public const float UpdatePacketLifetimeRemainingCutOff = 0.75f; // Lifetime cut off for deciding if packet shouldn't ever need to be sent.

            public const float KillPacketLifetimeRemaingingCutOff = 0.5f; // Lifetime cut off for deciding if packet shouldn't ever need to be sent.

            /// <summary>
            /// Measured in seconds of total elapsed game time, so OnDynamicCollide can emit at most
            /// about ten synch packets or requests per second for one projectile.
            /// </summary>
            public const float TimeBetweenSynchs = .1f; //The time between these synchs, used as a safeguard so projectiles can only be synched so frequently.

            public const float UpdateEaseStiffness = .02f; //A modifier to the update, used to ease discrepencies in projectile positions over long periods of time and distances.

            /// <summary>
            /// Kill and ReadKillPacket lower LifetimeRemaining to this tiny positive value, never
            /// raising it, so any positive frame time in the next Update drives it to zero or below
            /// and starts the death path.
            /// </summary>
            public const float KillLifetimeRemaining = .0000001f; // The amount of lifetime that projectiles save when they are killed, equilavent to T>0

            /// <summary>
            /// Compared against the squared length of the velocity change, so the velocity must
            /// change by more than 0.1 units.
            /// </summary>
            public const float PeriodicUpdatePacketVelocityDeltaSquared = .01f; // The difference a projectiles velocity needs to change to warrant another update

            /// <summary>
            /// Compared against the squared distance moved, so the projectile must move more than 1
            /// unit; ShouldWritePeriodicUpdateBasedOnDeltas requires both thresholds to be passed.
            /// </summary>
            public const float PeriodicUpdatePacketPositionDeltaSquared = 1f; // The difference a projectiles position needs to change to warrant another update

            public const float DefaultMass = 5f; // The mass of projectiles that is default, i.e. all normal projectiles

            public const float DefaultMineMass = 8f; // The mass of a mine projectile

            public const byte StealthRegen = 4;

            /// <summary>
            /// In the distortion pass, TransferVertexData writes alpha as (255 - TintColor.A) *
            /// 0.25, so a fully hidden stealth tint (A = 0) becomes 63.
            /// </summary>
            public const float StealthAlphaMultiplier = .25f;

            public const float AnimatedSpriteExtraLifetime = 15f; // Extra lifetime to a projectile whose collision effect has an animated sprite

            public const bool DebugSynch = false; //Whether to write synch debug info.

            protected const float LightPower = .5f;
        //Variables
            public float Damage;                               //Amount of damage projectile does to hit ship.

            /// <summary>
            /// Measured in seconds, since Update subtracts timeSmooth / 60 from LifetimeRemaining
            /// each call.
            /// </summary>
            public float Lifetime;                             //Amount of time projectile is in game.
            /// <summary>
            /// Reaches zero or below at death; ActiveProjectilesUpdate then keeps decreasing it
            /// toward ActiveProjectileExtraLife.
            /// </summary>
            public float LifetimeRemaining;                    //Amount of time until projectile dies.

            /// <summary>
            /// Lies in 3D space, with its centre's X and Z taken from Position.X and Position.Y;
            /// its radius is Scale / √2 and is recomputed every Update.
            /// </summary>
            public BoundingSphere BoundingSphere;

            /// <summary>
            /// Stays null until a hit is resolved. OnHit and OnDeathLogic call
            /// ClientManager.GetProjectileCollisions while it is null and read it right after,
            /// while OnRemoteHit builds a fresh one from packet data.
            /// </summary>
            public ProjectileHitData HitData;

        //Movement
            public Vector2 Acceleration;                     //Acceleration of the projectile.
            /// <summary>
            /// Magnitude of the acceleration set by TrackTarget and
            /// CalculateAccelerationToTargetDumb.
            /// </summary>
            public float AccelerationRate;

            public Vector2 Velocity;                         //Veloctiy of the projectile.
            /// <summary>
            /// Not a hard clamp: when speed exceeds it, Update eases the speed back toward it over
            /// several frames.
            /// </summary>
            public float SpeedCap;

            public Vector2 Position;                         //Position of the projectile.
            /// <summary>
            /// Pending position offset. While WritesPeriodicUpdatePacket is set, each normal Update
            /// applies a fraction ProjectileCorrectionEaseTS of it and subtracts what it applied,
            /// so the offset decays geometrically.
            /// </summary>
            public Vector2 PositionCorrectionVector;

            public Vector2 FaceDirection;

            /// <summary>
            /// In radians, using the Atan2(-y, x) convention shared by the Rotate* methods and
            /// SetFaceDirectionToRotation.
            /// </summary>
            public float Rotation;                             //Rotation of the projectile.
            /// <summary>
            /// Added to Rotation scaled by timeSmooth, so it is per 1/60-second frame, and only on
            /// non-prediction updates.
            /// </summary>
            public float AngularVelocity;
        //Display Information
            public float Scale;                                //Scale of the actual projectile.

            public byte HitsFriendly;
            public byte HitsEnemy = 1;
            /// <summary>
            /// 1 while alive; Update, DoHitLogic, ActiveProjectilesUpdate and ForcedKill set it to
            /// 0, and IsLive returns it.
            /// </summary>
            public byte Live = 1;
            /// <summary>
            /// float.MaxValue is a special case: Update and ApplyPrediction skip field prediction,
            /// and Update moves the projectile directly even when CanBeKilled is false.
            /// </summary>
            public float Mass = DefaultMass;
            /// <summary>
            /// Feeds SynchDeathPosition; OnRemoteHit and ReadKillPacket clear it when the death
            /// comes from a received packet.
            /// </summary>
            public bool WritesDeathPacket;
            /// <summary>
            /// When false, Kill does nothing, and Update resolves obstacle collisions through
            /// FindAndResolveProjectileObstacleCollisions instead of killing on obstacles.
            /// </summary>
            public bool CanBeKilled = true;

            public UID ID;                                      //Network UID for projectile.
            public UID AbilityID;                              //ID of ability for where to look up projectile properties.

            public AnimationData2D Animation;                  //Animation object, containing information about projectiles main texture.
            public BlendType BlendMode;
            
            /// <summary>
            /// Chooses which AnimationData2D routine maps age to a cell in Update; any other value
            /// leaves CellIndex unchanged.
            /// </summary>
            public AnimationType AnimType;
            /// <summary>
            /// Index into Animation.Locations, read by TransferVertexData.
            /// </summary>
            public UID CellIndex;
            /// <summary>
            /// Passed to every animation routine along with the age.
            /// </summary>
            public byte CellOffset;

            /// <summary>
            /// Any nonzero value makes SynchDeathPosition true.
            /// </summary>
            public UID ImpactRadius;
            /// <summary>
            /// DoStealthAlphaLogic sets its alpha, and the distortion pass inverts it.
            /// </summary>
            public Color TintColor;

            /// <summary>
            /// Key into ClientManager.EByID. Most methods index it directly, so the owner must stay
            /// registered; only OnDeathLogic checks ContainsKey first.
            /// </summary>
            public UID OwnerUID;
            /// <summary>
            /// 0 means no target; TrackTarget resets it to 0 when the target is missing, dead or
            /// untargetable.
            /// </summary>
            public UID TargetUID;

            /// <summary>
            /// Sent with WriteAsAlpha8 and read back with ReadAlpha8 in the creation packet.
            /// </summary>
            public float ChargeRatio;

            public bool IsMine;

            /// <summary>
            /// When true, TrackTarget skips the owner-targetability check and only drops dead or
            /// missing targets.
            /// </summary>
            public bool CanTrackUntargetable;
            public bool IsStealth; //If this boolean is true, alpha of particles + sprites are modified.

            /// <summary>
            /// Besides its network role, it gates the position-correction easing in Update.
            /// Collisions, synchs and impulses set it to true.
            /// </summary>
            public bool WritesPeriodicUpdatePacket;
            /// <summary>
            /// Set together with WritesPeriodicUpdatePacket by ApplyAbruptImpulse.
            /// </summary>
            public bool IgnoreNextPeriodicUpdatePacket;

            /// <summary>
            /// Baseline that CalculatePeriodicUpdateDeltas compares the current position against.
            /// </summary>
            public Vector2 PreviousUpdatePosition;

            /// <summary>
            /// Squared length of the velocity change since PreviousUpdateVelocity.
            /// </summary>
            public float UpdateVelocityDelta;
            /// <summary>
            /// Baseline that CalculatePeriodicUpdateDeltas compares the current velocity against.
            /// </summary>
            public Vector2 PreviousUpdateVelocity;

            /// <summary>
            /// Squared distance moved since PreviousUpdatePosition.
            /// </summary>
            public float UpdatePositionDelta;

            /// <summary>
            /// When true, hit and kill packets carry the absolute Position rather than a relative
            /// hit offset. Update also keeps a remote-owned projectile flying past zero lifetime
            /// until the owner's packet ends it.
            /// </summary>
            public bool SynchDeathPosition
            {
                get
                {
                    return WritesDeathPacket || ImpactRadius > 0;
                }
            }

            /// <summary>
            /// Quadtree cells currently holding this projectile; AddToPartition appends to it and
            /// RemoveFromPartitions empties it.
            /// </summary>
            public List<Ushort2> PartitionIndices = new List<Ushort2>();
            public float TimeOfLastSynch; //The elapsed game time that this projectile last send a synch packet.
            /// <summary>
            /// Guard that lets PlayDeathMedia call OnDeathMedia at most once.
            /// </summary>
            bool PlayedDeathMedia;

        #region Constructors
            /// <summary>
            /// Leaves every field at its default or initializer value and does not call Initialize.
            /// </summary>
            public Projectile()
            {

            }

            /// <summary>
            /// Starts at the owner's simulated position, mapping its Z to Position.Y, and takes the
            /// owner's facing. The owner must exist in EByID.
            /// </summary>
            protected Projectile(UID ownerUID)
            {
                Entity owner = ClientManager.EByID[ownerUID];

                OwnerUID = ownerUID;

                Position.X = owner.SimulationState.Position.X;
                Position.Y = owner.SimulationState.Position.Z;

                BoundingSphere.Center.X = Position.X;
                BoundingSphere.Center.Z = Position.Y;

                FaceDirection = owner.SimulationState.FaceDirection;
            }
            /// <summary>
            /// Drops the Y component of the 3D position and maps Z to Position.Y.
            /// </summary>
            protected Projectile(UID ownerUID, ref Vector3 position, ref Vector2 direction)
            {
                OwnerUID = ownerUID;

                Position.X = position.X;
                Position.Y = position.Z;

                BoundingSphere.Center.X = Position.X;
                BoundingSphere.Center.Z = Position.Y;

                FaceDirection = direction;
            }
            /// <summary>
            /// Uses the 2D position as given.
            /// </summary>
            protected Projectile(UID ownerUID, ref Vector2 position, ref Vector2 direction)
            {
                OwnerUID = ownerUID;

                Position = position;

                BoundingSphere.Center.X = Position.X;
                BoundingSphere.Center.Z = Position.Y;

                FaceDirection = direction;
            }

            /// <summary>
            /// Copies the projectile stats from the ability. For example, a ProjectileScale of 2
            /// gives a bounding radius of about 1.414. Initialize runs at the end of this base
            /// constructor, before any derived constructor body.
            /// </summary>
            public Projectile(UID ownerUID, ProjectileAbility ability) : this(ownerUID)
            {
                Lifetime = ability.LifetimeOfProjectile;
                LifetimeRemaining = Lifetime;


                AccelerationRate = ability.AccelerationRateOfProjectile;
                SpeedCap = ability.SpeedCapOfProjectile;

                Damage = ability.ProjectileDamage;

                ImpactRadius = ability.ProjectileImpactRadius;

                Scale = ability.ProjectileScale;
                BoundingSphere.Radius = ability.ProjectileScale * MathUtil.OneOverRootTwo;

                Animation = SpriteSheetManager.ProjectileSheet.Animations[ability.ProjectileAnimationName];

                AbilityID = ability.ID;

                IsMine = ability.IsMineAbility;
                ChargeRatio = ability.ChargeRatio;

                CanBeKilled = !ability.ProjectileInvulnarable;

                WritesPeriodicUpdatePacket = Lifetime > MinLifetimeToWriteUpdates;

                Initialize();
            }
            /// <summary>
            /// Same ability setup as the owner-position constructor, but starting from the given 3D
            /// position and direction.
            /// </summary>
            public Projectile(UID ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability) : this(ownerUID, ref position, ref direction)
            {
                Lifetime = ability.LifetimeOfProjectile;
                LifetimeRemaining = Lifetime;


                AccelerationRate = ability.AccelerationRateOfProjectile;
                SpeedCap = ability.SpeedCapOfProjectile;

                Damage = ability.ProjectileDamage;

                ImpactRadius = ability.ProjectileImpactRadius;

                Scale = ability.ProjectileScale;
                BoundingSphere.Radius = ability.ProjectileScale * MathUtil.OneOverRootTwo;

                Animation = SpriteSheetManager.ProjectileSheet.Animations[ability.ProjectileAnimationName];

                AbilityID = ability.ID;

                IsMine = ability.IsMineAbility;
                ChargeRatio = ability.ChargeRatio;

                CanBeKilled = !ability.ProjectileInvulnarable;

                WritesPeriodicUpdatePacket = Lifetime > MinLifetimeToWriteUpdates;

                Initialize();
            }
            /// <summary>
            /// Same ability setup, starting from the given 2D position and direction.
            /// </summary>
            public Projectile(UID ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability) : this(ownerUID, ref position, ref direction)
            {
                Lifetime = ability.LifetimeOfProjectile;
                LifetimeRemaining = Lifetime;

                AccelerationRate = ability.AccelerationRateOfProjectile;
                SpeedCap = ability.SpeedCapOfProjectile;

                Damage = ability.ProjectileDamage;

                ImpactRadius = ability.ProjectileImpactRadius;

                Scale = ability.ProjectileScale;
                BoundingSphere.Radius = ability.ProjectileScale * MathUtil.OneOverRootTwo;

                Animation = SpriteSheetManager.ProjectileSheet.Animations[ability.ProjectileAnimationName];

                AbilityID = ability.ID;

                IsMine = ability.IsMineAbility;

                ChargeRatio = ability.ChargeRatio;

                CanBeKilled = !ability.ProjectileInvulnarable;

                WritesPeriodicUpdatePacket = Lifetime > MinLifetimeToWriteUpdates;

                Initialize();
            }
        #endregion

        /// <summary>
        /// Advances one step, where a timeSmooth of 1 equals one 1/60-second frame. It returns 0
        /// when the projectile died during this call and 1 otherwise. Prediction runs also step the
        /// active fields but skip correction easing, rotation and quadtree re-insertion.
        /// </summary>
        public virtual int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            if (isPredictionUpdate && Mass != float.MaxValue)
            {
                // Each active field gets to act on the projectile during prediction, pairing with
                // the BeginPrediction calls in ApplyPrediction.
                for (LinkedListNode<Field> fieldNode = ClientManager.ActiveFields.First; fieldNode != null; fieldNode = fieldNode.Next)
                {
                    fieldNode.Value.PredictionUpdate(this, timeSmooth);
                }
            }

            // Converts frames to seconds; for example, a timeSmooth of 2 removes about 0.0333 s of
            // lifetime.
            float elapsedGameTime = timeSmooth * .016666668f;
            LifetimeRemaining -= elapsedGameTime;

            if (LifetimeRemaining <= 0)
            {
                // Death happens here only if the death position is not synched, the projectile is
                // already dead, or the owner is local. Otherwise a remote projectile keeps moving
                // and waits for the owner's hit or kill packet.
                if (!SynchDeathPosition || Live == 0 || ClientManager.EByID[OwnerUID].IsLocal == 1)
                {
                    OnDeathLogic();
                    Live = 0;
                    return 0;
                }                    
            }
            else if (Animation.Count > 1)
            {
                // Age in seconds, clamped at 0 so a LifetimeRemaining above Lifetime cannot
                // produce a negative frame time.
                float age = Math.Max(0, Lifetime - LifetimeRemaining);

                switch (AnimType)
                {
                    case AnimationType.Loop:
                        CellIndex = Animation.LoopLogic(age, CellOffset);
                        break;
                    case AnimationType.Stop:
                        CellIndex = Animation.StopLogic(age, CellOffset);
                        break;
                    case AnimationType.Pendulum:
                        CellIndex = Animation.PendulumLogic(age, CellOffset);
                        break;
                    case AnimationType.Reverse:
                        CellIndex = Animation.ReverseLogic(age, CellOffset);
                        break;
                }
            }

            // Velocity is updated before position, so this step's acceleration already affects
            // this step's movement.
            Velocity.X += Acceleration.X * timeSmooth;
            Velocity.Y += Acceleration.Y * timeSmooth;

            // Killable or infinite-mass projectiles move freely, and killable ones are then
            // checked against obstacles. Other projectiles let ClientManager move them and resolve
            // obstacle contact using timeSmooth.
            if (CanBeKilled || Mass == float.MaxValue)
            {
                Position.X += Velocity.X * timeSmooth;
                Position.Y += Velocity.Y * timeSmooth;

                if(CanBeKilled)
                    ClientManager.DoObstacleProjectileKillLogic(this);
            }
            else
            {
                ClientManager.FindAndResolveProjectileObstacleCollisions(this, timeSmooth);
            }

            // Holds the squared speed, so it is compared against SpeedCap squared and the square
            // root is taken only when over the cap.
            float speed = Velocity.X * Velocity.X + Velocity.Y * Velocity.Y;
            if (speed > SpeedCap * SpeedCap)
            {
                // Normalises the velocity, eases its magnitude toward SpeedCap by VelocityEaseTS,
                // then rescales, so the overshoot shrinks gradually instead of being cut off.
                speed = (float)Math.Sqrt(speed);

                Velocity.X /= speed;
                Velocity.Y /= speed;

                MathUtil.Ease(ref speed, SpeedCap, ClientManager.VelocityEaseTS);

                Velocity.X *= speed;
                Velocity.Y *= speed;
            }

            // The bounding sphere follows the new position; the radius is recomputed in case Scale
            // changed.
            BoundingSphere.Center.X = Position.X;
            BoundingSphere.Center.Z = Position.Y;
            BoundingSphere.Radius = Scale * MathUtil.OneOverRootTwo;

            if (WritesPeriodicUpdatePacket && !isPredictionUpdate)
            {
                // If ProjectileCorrectionEaseTS were 0.1 and the correction were (10, 0), this
                // frame would move the projectile by 1 and leave (9, 0) pending.
                float addX = PositionCorrectionVector.X * ClientManager.ProjectileCorrectionEaseTS;
                float addY = PositionCorrectionVector.Y * ClientManager.ProjectileCorrectionEaseTS;

                Position.X += addX;
                Position.Y += addY;

                PositionCorrectionVector.X -= addX;
                PositionCorrectionVector.Y -= addY;
            }

            if (!isPredictionUpdate)
            {
                Rotation += AngularVelocity * timeSmooth;

                // Moves the quadtree entry by removing the old cells before adding the new ones;
                // prediction runs leave the partitions untouched until the next normal update.
                RemoveFromPartitions();
                AddToPartitions();
            }

            return 1;
        }
        /// <summary>
        /// Keeps a dead projectile listed after death. LifetimeRemaining keeps falling by elapsed
        /// seconds, and the method returns 0 only once it is below -4, which is about four seconds
        /// of game time after reaching zero.
        /// </summary>
        public int ActiveProjectilesUpdate()
        {
            if (LifetimeRemaining <= 0)
            {
                LifetimeRemaining -= ClientManager.ElapsedGameTimeSeconds;

                Live = 0;

                if (LifetimeRemaining < ActiveProjectileExtraLife)
                {
                    return 0;
                }                    

                return 1;
            }
            return 1;
        }

        /// <summary>
        /// Replays Update in prediction mode for the owner's estimated latency, which by default is
        /// halved as a one-way estimate. For example, 0.04 s gives two full 1/60 steps and leaves
        /// 0.00667 s, replayed as a 0.4-frame step, each step scaled by GameTimeMultiplier.
        /// </summary>
        public virtual void ApplyPrediction(float packetSendTime,float latency, float estimatedLatencyMultiplier = .5f)
        {
            float latencyLeft = NetManager.GetAccurateLatency(OwnerUID, packetSendTime) * estimatedLatencyMultiplier;

            if (Mass != float.MaxValue)
            {
                // Fields are prepared for prediction before any prediction step runs.
                for (LinkedListNode<Field> fieldNode = ClientManager.ActiveFields.First; fieldNode != null; fieldNode = fieldNode.Next)
                {
                    fieldNode.Value.BeginPrediction();
                }
            }

            while (latencyLeft >= .016666668f)
            {
                Update((float)ClientManager.GameTimeMultiplier, true);

                latencyLeft -= .016666668f;
            }

            if (latencyLeft > 0)
            {
                // Converts the leftover seconds back into frames (×60) so the final partial step
                // matches the full ones.
                Update(latencyLeft * 60f * (float)ClientManager.GameTimeMultiplier, true);
            }
        }

        /// <summary>
        /// Hook called at the end of the ability constructors.
        /// </summary>
        protected virtual void Initialize() { }

        /// <summary>
        /// Hook run through PlayDeathMedia, so it runs at most once.
        /// </summary>
        protected virtual void OnDeathMedia() { }
        /// <summary>
        /// When the owner is local, gathers collisions (hit UID 0 means no specific entity), writes
        /// a hit packet if anything was hit or the death position is synched, and applies the hits.
        /// Otherwise it only plays death media and leaves the outcome to the owner's packet.
        /// </summary>
        public virtual void OnDeathLogic()
        {
            if (ClientManager.EByID.ContainsKey(OwnerUID) && ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                if (HitData == null)
                {
                    ClientManager.GetProjectileCollisions(this, 0);
                }

                if (HitData.HitEntityUIDs.Count > 0 || SynchDeathPosition)
                    WriteHitPacket();

                DoHitLogic();
            }
            else
            {
                PlayDeathMedia();
            }
        }

        /// <summary>
        /// Handles a collision with a known entity: gathers collisions for that UID if HitData is
        /// still null, always writes a hit packet (subject to ShouldWritePackets), then applies the
        /// hits.
        /// </summary>
        public void OnHit(UID hitEntityUID)
        {
            if (HitData == null)
            {
                ClientManager.GetProjectileCollisions(this, hitEntityUID);
            }

            WriteHitPacket();

            DoHitLogic();
        }

        /// <summary>
        /// Applies a hit reported by the owner. An empty UID list means a plain death at an
        /// absolute position. Otherwise, without synched death positions, the packet position is an
        /// offset from the first hit entity; if that entity is unknown, the projectile is only
        /// killed.
        /// </summary>
        public void OnRemoteHit(PendingProjectileHit pendingHit)
        {
            if (pendingHit.HitUIDs.Length == 0)
            {
                Position = pendingHit.RelativeHitPosition;
                Kill();

                WritesDeathPacket = false;
            }
            else  
            {
                if (!SynchDeathPosition)
                {
                    if (!ClientManager.EByID.ContainsKey(pendingHit.HitUIDs[0]))
                    {
                        Kill();

                        WritesDeathPacket = false;
                        return;
                    }

                    Position = ClientManager.EByID[pendingHit.HitUIDs[0]].Position2D + pendingHit.RelativeHitPosition;
                }
                else
                {
                    Position = pendingHit.RelativeHitPosition;
                }

                // Replaces any existing hit data so only the reported hits are applied.
                HitData = new ProjectileHitData();

                // The first entity's offset is recomputed from its DisplayState (X and Z) when the
                // position was absolute, and reused from the packet otherwise.
                if (ClientManager.EByID.ContainsKey(pendingHit.HitUIDs[0]))
                {
                    Entity firstHitEntity = ClientManager.EByID[pendingHit.HitUIDs[0]];
                    HitData.HitEntityUIDs.Add(pendingHit.HitUIDs[0]);
                    HitData.RelativeHitPositions.Add(SynchDeathPosition ? new Vector2(Position.X - firstHitEntity.DisplayState.Position.X, Position.Y - firstHitEntity.DisplayState.Position.Z) : pendingHit.RelativeHitPosition);
                }

                // Each remaining entity gets an offset from its own DisplayState position; unknown
                // entities are skipped so the UID and offset lists stay index-aligned.
                for (int i = 1; i < pendingHit.HitUIDs.Length; i++)
                {
                    UID hitUID = pendingHit.HitUIDs[i];
                    if (!ClientManager.EByID.ContainsKey(hitUID))
                        continue;

                    Entity hitEntity = ClientManager.EByID[hitUID];
                    HitData.HitEntityUIDs.Add(hitUID);
                    HitData.RelativeHitPositions.Add(new Vector2(Position.X - hitEntity.DisplayState.Position.X, Position.Y - hitEntity.DisplayState.Position.Z));
                }

                DoHitLogic();
                
                WritesDeathPacket = false;
            }                
        }

        /// <summary>
        /// For each hit entity, checks whether the owner's faction lists the hit entity's faction
        /// as an enemy to pick enemy or friendly handling, and raises OnProjectileHit with that
        /// flag. It then ends the projectile. The owner and every hit UID must be present in EByID.
        /// </summary>
        protected void DoHitLogic()
        {
            for (int i = 0; i < HitData.HitEntityUIDs.Count; i++)
            {
                if (ClientManager.EByID[OwnerUID].Faction.EnemyFactions.ContainsGL(ClientManager.EByID[HitData.HitEntityUIDs[i]].Faction.Type, FactionTypeEqualityComparer.Default))
                {
                    EnemyHitLogic(HitData.HitEntityUIDs[i], HitData.RelativeHitPositions[i]);
                    if (EventManager.OnProjectileHit != null)
                        EventManager.OnProjectileHit(this, HitData.HitEntityUIDs[i],true);
                }
                else
                {
                    FriendlyHitLogic(HitData.HitEntityUIDs[i], HitData.RelativeHitPositions[i]);
                    if (EventManager.OnProjectileHit != null)
                        EventManager.OnProjectileHit(this, HitData.HitEntityUIDs[i], false);
                }
            }

            PlayDeathMedia();

            // Marks the projectile dead with zero lifetime so the next Update takes the death
            // path.
            Live = 0;

            LifetimeRemaining = 0;

            HitData.HitEntityUIDs.Clear();
        }

        protected virtual void EnemyHitLogic(UID enemyUID, Vector2 relativeHitPosition)
        {
            // By default, deals the projectile's Damage through the owner's ability with ID
            // AbilityID.
            ClientManager.EByID[enemyUID].DealDirectDamage(ClientManager.EByID[OwnerUID].Abilities[AbilityID], Damage, OwnerUID, relativeHitPosition, true);
        }
        protected virtual void FriendlyHitLogic(UID friendlyUID, Vector2 relativeHitPosition)
        {
            // By default, identical to EnemyHitLogic; subclasses can override either one to treat
            // allies differently.
            ClientManager.EByID[friendlyUID].DealDirectDamage(ClientManager.EByID[OwnerUID].Abilities[AbilityID], Damage, OwnerUID, relativeHitPosition, true);
        }

        #region PacketLogic
            /// <summary>
            /// Writes, in order: type byte, owner UID, projectile ID, dynamically sized hit count,
            /// each hit UID, then one half-precision vector. That vector is the absolute Position
            /// when the death position is synched, otherwise the first relative hit offset.
            /// </summary>
            protected void WriteHitPacket()
            {
                if (NetManager.ShouldWritePackets == 1)
                {
                    NetManager.Writer.Write((byte)PacketType.ProjectileHit);
                    NetManager.Writer.Write(OwnerUID);
                    NetManager.Writer.Write(ID);

                    NetManager.Writer.WriteDynamicUInt(HitData.HitEntityUIDs.Count);
                    for (int i = 0; i < HitData.HitEntityUIDs.Count; i++)
                    {
                        NetManager.Writer.Write(HitData.HitEntityUIDs[i]);
                    }

                    if (SynchDeathPosition)
                    {
                        NetManager.Writer.WriteAsHalfVector2(Position);
                    }
                    else
                    {
                        NetManager.Writer.WriteAsHalfVector2(HitData.RelativeHitPositions[0]);
                    }
                }
            }
            /// <summary>
            /// Sent only by the owner's client; the subclass body from WriteUniqueUpdatePacket is
            /// passed to PrefixPacketSizeToWriterDynamic after the type, owner and ID.
            /// </summary>
            protected void WriteUpdatePacket()
            {
                if (NetManager.ShouldWritePackets == 1 && ClientManager.EByID[OwnerUID].IsLocal == 1)
                {
                    NetManager.Writer.Write((byte)PacketType.ProjectileUpdate);
                    NetManager.Writer.Write(OwnerUID);
                    NetManager.Writer.Write(ID);
                    NetManager.PrefixPacketSizeToWriterDynamic(WriteUniqueUpdatePacket, NetManager.Writer);
                }
            }
            /// <summary>
            /// Hook for subclass-specific update data; empty by default.
            /// </summary>
            protected virtual void WriteUniqueUpdatePacket()
            {
                
            }
            /// <summary>
            /// Receiving counterpart of WriteUniqueUpdatePacket; empty by default.
            /// </summary>
            public virtual void ReadUpdatePacket(float latency) 
            {
                
            }

            /// <summary>
            /// The field order here must match ReadCreationPacket: ID, position, velocity, facing,
            /// rotation, remaining lifetime, target UID, charge ratio.
            /// </summary>
            public virtual void WriteCreationPacket(BinaryWriter writer)
            {
                writer.Write(ID);

                NetManager.WriteAsHalfVector2(ref Position, writer);
                NetManager.WriteAsHalfVector2(ref Velocity, writer);
                NetManager.WriteAsHalfVector2(ref FaceDirection, writer);

                NetManager.WriteAsHalfSingle(Rotation, writer);
                
                NetManager.WriteAsHalfSingle(LifetimeRemaining, writer);

                writer.Write(TargetUID);

                NetManager.WriteAsAlpha8(ChargeRatio, writer);
            }
            /// <summary>
            /// Reads in the same order as WriteCreationPacket. Lifetime must already be set,
            /// because the remaining lifetime is clamped to it.
            /// </summary>
            public virtual void ReadCreationPacket(BinaryReader reader)
            {
                ID = reader.ReadUInt16();

                Position = reader.ReadHalfVector2();
                Velocity = reader.ReadHalfVector2();
                FaceDirection = reader.ReadHalfVector2();

                Rotation = reader.ReadHalfSingle();

                LifetimeRemaining = reader.ReadHalfSingle();
                LifetimeRemaining = Math.Min(LifetimeRemaining, Lifetime);

                TargetUID = reader.ReadUInt16();

                ChargeRatio = reader.ReadAlpha8();
            }

            /// <summary>
            /// Writes the type, owner UID and ID, a bool for SynchDeathPosition, then the absolute
            /// position only when that bool is true.
            /// </summary>
            public void WriteKillPacket()
            {
                if (NetManager.ShouldWritePackets == 1)
                {
                    NetManager.Writer.Write((byte)PacketType.ProjectileKill);
                    NetManager.Writer.Write(OwnerUID);
                    NetManager.Writer.Write(ID);
                    NetManager.Writer.Write(SynchDeathPosition);

                    if (SynchDeathPosition)
                    {
                        NetManager.Writer.WriteAsHalfVector2(Position);
                    }
                }
            }
            /// <summary>
            /// Applies a received kill: it clears WritesDeathPacket, moves to the given position if
            /// one is supplied, and lowers the lifetime so the next Update ends the projectile.
            /// </summary>
            public void ReadKillPacket(Vector2? position)
            {
                WritesDeathPacket = false;
                if (position.HasValue)
                {
                    Position = position.Value;
                }

                if (LifetimeRemaining > KillLifetimeRemaining)
                {
                    LifetimeRemaining = KillLifetimeRemaining;
                }
            }

            /// <summary>
            /// Stores squared deltas only, so the thresholds they are compared with are squared
            /// too.
            /// </summary>
            public void CalculatePeriodicUpdateDeltas()
            {
                Vector2 deltaComponents = new Vector2();

                deltaComponents.X = Velocity.X - PreviousUpdateVelocity.X;
                deltaComponents.Y = Velocity.Y - PreviousUpdateVelocity.Y;

                UpdateVelocityDelta = deltaComponents.X * deltaComponents.X + deltaComponents.Y * deltaComponents.Y;

                deltaComponents.X = Position.X - PreviousUpdatePosition.X;
                deltaComponents.Y = Position.Y - PreviousUpdatePosition.Y;

                UpdatePositionDelta = deltaComponents.X * deltaComponents.X + deltaComponents.Y * deltaComponents.Y;
            }
            /// <summary>
            /// Both thresholds must be passed. For example, a velocity change of 0.2 (0.04 squared)
            /// with a move of 0.5 (0.25 squared) returns false.
            /// </summary>
            public bool ShouldWritePeriodicUpdateBasedOnDeltas()
            {
                return UpdateVelocityDelta > PeriodicUpdatePacketVelocityDeltaSquared && UpdatePositionDelta > PeriodicUpdatePacketPositionDeltaSquared;
            }

            /// <summary>
            /// Throttled by TimeBetweenSynchs. A remote owner's projectile asks for a synch only if
            /// more than twice DurationThreshold of lifetime remains, while a local owner's sends
            /// one directly. TimeOfLastSynch advances even if that inner condition writes nothing.
            /// </summary>
            public void OnDynamicCollide()
            {
                Entity owner = ClientManager.EByID[OwnerUID];

                if (NetManager.ShouldWritePackets == 1 && ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastSynch > TimeBetweenSynchs)
                {
                    if (owner.IsLocal != 1)
                    {
                        if(LifetimeRemaining > NetManager.DurationThreshold + NetManager.DurationThreshold)
                        {
                            NetManager.Writer.Write((byte)PacketType.ProjectileSynchReq);
                            NetManager.Writer.Write(OwnerUID);
                            NetManager.Writer.Write(ID);
                        }                        
                    }
                    else
                    {
                        SendSynch(owner.ClientID);
                    }

                    TimeOfLastSynch = ClientManager.TotalElapsedGameTimeSeconds;
                }

                // Set even when the throttle skipped writing, so any dynamic collision turns on
                // correction easing.
                WritesPeriodicUpdatePacket = true;
            }
            /// <summary>
            /// Writes position, velocity, the current total game time and the target client, if
            /// more than DurationThreshold of lifetime remains; the periodic-update flag is set
            /// either way.
            /// </summary>
            public void SendSynch(int targetClient)
            {
                if (NetManager.ShouldWritePackets == 1&& LifetimeRemaining > NetManager.DurationThreshold)
                {
                    NetManager.Writer.Write((byte)PacketType.ProjectileSynch);
                    NetManager.Writer.Write(OwnerUID); 
                    NetManager.Writer.Write(ID);

                    NetManager.Writer.WriteAsHalfVector2(Position);
                    NetManager.Writer.WriteAsHalfVector2(Velocity);
                    NetManager.Writer.Write(ClientManager.TotalGameTimeSeconds);

                    NetManager.Writer.Write(targetClient);
                }

                WritesPeriodicUpdatePacket = true;
            }
        #endregion

        #region MovementLogic
            /// <summary>
            /// Points the acceleration straight at the target's current display position, with no
            /// lead, at full AccelerationRate.
            /// </summary>
            protected void CalculateAccelerationToTargetDumb(UID targetUID)
            {
                Entity target = ClientManager.EByID[targetUID];
                if (target != null)
                {
                    float changeX = target.DisplayState.Position.X - Position.X;
                    float changeY = target.DisplayState.Position.Z - Position.Y;
                    float distance = (float)Math.Sqrt(changeX * changeX + changeY * changeY);

                    Acceleration.X = (changeX / distance) * AccelerationRate;
                    Acceleration.Y = (changeY / distance) * AccelerationRate;
                }
            }
            /// <summary>
            /// Steers toward where the target will be when the projectile can reach it. It solves a
            /// quadratic for the intercept time t, measured in frames to match the velocity units,
            /// then aims the acceleration at the target's position plus its velocity times t.
            /// </summary>
            public void TrackTarget()
            {
                
                if (TargetUID != 0)
                {
                    Entity targetShip;
                    if (ClientManager.EByID.Keys.Contains(TargetUID))
                    {
                        targetShip = ClientManager.EByID[TargetUID];
                    }
                    else
                    {
                        TargetUID = 0;
                        return;
                    }

                    if (targetShip.Live == 0 || (!CanTrackUntargetable && !targetShip.IsTargetableBy(ClientManager.EByID[OwnerUID])))
                    {
                        TargetUID = 0;
                        return;
                    }

                    //calculate distance
                    Vector2 vTarget = new Vector2();
                    // Unit vector from the target to the projectile, used for the cosine term in
                    // b.
                    vTarget.X = Position.X - targetShip.Position2D.X;
                    vTarget.Y = Position.Y - targetShip.Position2D.Y;
                    float dist2 = vTarget.X * vTarget.X + vTarget.Y * vTarget.Y;
                    float dist = (float)Math.Sqrt(dist2);
                    vTarget.X = vTarget.X / dist;
                    vTarget.Y = vTarget.Y / dist;

                    //calculate time using quadiatic formula
                    //a = w.w - ts.ts
                    //b = 2 * v.w
                    //c = (x - y).(x - y)
                    //-t = (b +/- sqrt(b * b - 4 * a * c)) / (2 * a) used largest vaue of t
    #region postdictedTimesfortarget
                    float velocityMultiplierForTarget = targetShip.VelocityDirection.X * vTarget.X + targetShip.VelocityDirection.Y * vTarget.Y;

                    // A charging ability delegates to ModifiedAbility, whose projectile speed is
                    // the one in flight.
                    Ability targetAbility = ClientManager.EByID[OwnerUID].Abilities[AbilityID];
                    if (targetAbility.IsChargingAbility)
                    {
                        targetAbility = ((ChargingAbility)targetAbility).ModifiedAbility;
                    }

                    // For example, a projectile max speed of 10 against a stationary target 50
                    // away gives a = 100, b = 0 and c = -2500; the discriminant is 1,000,000, so t
                    // = 1000 × 0.005 = 5 frames and the aim is the target's current position.
                    float a = ((ProjectileAbility) targetAbility).MaxSpeedSquaredOfProjectile - targetShip.VelocityMagnitudeSquared;
                    float b = 2 * (float)Math.Sqrt(targetShip.VelocityMagnitudeSquared) * dist * velocityMultiplierForTarget;
                    float c = -(dist2);

                    float t;
                    float discriminate = b * b - 4 * a * c;
                    if (discriminate >= 0)
                    {
                        t = ((-b + (float)Math.Sqrt(discriminate)) * (.5f / a));
                    }
                    //You will never hit the ship, so just use some arbitrary number.  This number makes it so that it is heading in the direction of the targetShip
                    else
                    {
                        // Converts remaining seconds to frames (×60) to match the velocity units.
                        t = LifetimeRemaining * 60f;
                    }
    #endregion

                    Vector2 postdictedTargetPosition = new Vector2();
                    // Extrapolates with DisplayState velocity X and Z from Position2D.
                    postdictedTargetPosition.X = targetShip.Position2D.X + targetShip.DisplayState.Velocity.X * t;
                    postdictedTargetPosition.Y = targetShip.Position2D.Y + targetShip.DisplayState.Velocity.Z * t;

                    Vector2 directionToTarget = new Vector2();
                    directionToTarget.X = postdictedTargetPosition.X - Position.X;
                    directionToTarget.Y = postdictedTargetPosition.Y - Position.Y;

                    // Normalises the aim direction so the acceleration magnitude is exactly
                    // AccelerationRate.
                    float denom = (float)Math.Sqrt(directionToTarget.X * directionToTarget.X + directionToTarget.Y * directionToTarget.Y);

                    directionToTarget.X = directionToTarget.X / denom;
                    directionToTarget.Y = directionToTarget.Y / denom;

                    // Update acceleration based on the new target position.
                    Acceleration.X = directionToTarget.X * AccelerationRate; 
                    Acceleration.Y = directionToTarget.Y * AccelerationRate;
                }
            }

            protected void RotateToFaceDirection()
            {
                // Negates Y, so a facing of (0, 1) gives -π/2.
                Rotation = (float)Math.Atan2(-FaceDirection.Y, FaceDirection.X);
            }
            protected void RotateToVelocityDirection()
            {
                Rotation = (float)Math.Atan2(-Velocity.Y, Velocity.X);
            }
            protected void RotateToAccelerationDirection()
            {
                Rotation = (float)Math.Atan2(-Acceleration.Y, Acceleration.X);
            }

            /// <summary>
            /// Inverse of RotateToFaceDirection: a rotation of -π/2 gives a facing of (0, 1).
            /// </summary>
            protected void SetFaceDirectionToRotation()
            {
                FaceDirection.X = (float)Math.Cos(Rotation);
                FaceDirection.Y = (float)Math.Sin(-Rotation);
            }
        #endregion

        /// <summary>
        /// Does nothing when CanBeKilled is false. It writes a kill packet only when asked and when
        /// more than DurationThreshold of lifetime remains, and it only ever lowers the lifetime,
        /// leaving the actual death to the next Update.
        /// </summary>
        public virtual void Kill(bool writeKillPacket = false)
        {
            if(CanBeKilled)
            {
                if (writeKillPacket && LifetimeRemaining > NetManager.DurationThreshold)
                {
                    WriteKillPacket();
                }

                if (LifetimeRemaining > KillLifetimeRemaining)
                {
                    LifetimeRemaining = KillLifetimeRemaining;
                }
            }                        
        }
        /// <summary>
        /// Ignores CanBeKilled; because Live becomes 0, the next Update takes the death branch even
        /// for a remote projectile with a synched death position.
        /// </summary>
        public void ForcedKill()
        {
            LifetimeRemaining = KillLifetimeRemaining;
            Live = 0;
        }
        /// <summary>
        /// Flags the change for network correction and marks the next periodic update packet to be
        /// ignored.
        /// </summary>
        public virtual void ApplyAbruptImpulse(Vector2 impulse)
        {
            Velocity.X += impulse.X;
            Velocity.Y += impulse.Y;

            WritesPeriodicUpdatePacket = true;
            IgnoreNextPeriodicUpdatePacket = true;
        }

        #region Calculated Properties
            /// <summary>
            /// Fraction of lifetime used: 0 at spawn, 1 at zero remaining, and above 1 afterward,
            /// since unlike LifeRatio it is not clamped.
            /// </summary>
            public float Age
            {
                get
                {
                    return (Lifetime - LifetimeRemaining) / Lifetime;
                }
            }
        #endregion

        #region StealthLogic
            /// <summary>
            /// Hides the projectile entirely (alpha 0) from a local ship that counts the owner as
            /// an enemy, and leaves it partly visible (alpha 200) otherwise.
            /// </summary>
            protected void DoStealthAlphaLogic()
            {
                if (ClientManager.LocalShip.EntityIsEnemySmart(ClientManager.EByID[OwnerUID]))
                {
                    TintColor.A = 0;
                }
                else
                {
                    TintColor.A = 200;
                }
            }
        #endregion

        #region Media Logic
            /// <summary>
            /// The flag is set after the first call, so repeated deaths or hits never replay the
            /// media.
            /// </summary>
            public void PlayDeathMedia()
            {
                if (!PlayedDeathMedia)
                {
                    OnDeathMedia();
                }

                PlayedDeathMedia = true;
            }
        #endregion

        #region IAnimated
            public float LifeRatio
            {
                get
                {
                    // For example, Lifetime 2 with 0.5 remaining gives 0.75. Epsilon guards a zero
                    // Lifetime, and the result is clamped to 0–1.
                    return MathHelper.Clamp((Lifetime - LifetimeRemaining) / Math.Max(MathUtil.Epsilon, Lifetime), 0, 1);
                }
            }
        #endregion

        #region IMoveable
            public int IsLive()
            {
                return Live;
            }
            public float GetRadius()
            {
                return BoundingSphere.Radius;
            }
            public UID GetUID()
            {
                // Always returns 0; the network ID is in the ID field instead.
                return 0;
            }
            public float Visibility()
            {
                return 1;
            }
            public Vector3 GetVelocity()
            {
                return new Vector3(Velocity.X, 0, Velocity.Y);
            }
            public Vector2 GetVelocity2D()
            {
                return Velocity;
            }
            public void SetVelocity(Vector3 velocity)
            {
                // Turns the requested velocity into an impulse of the difference, so the change is
                // flagged for periodic updates like any other impulse.
                ApplyAbruptImpulse(new Vector2(velocity.X - Velocity.X, velocity.Z - Velocity.Y));
            }
        #endregion

        #region ILocation
            public Ray GetSurfaceRay()
            {
                // Picks a random ray on the bounding sphere using the particle system's shared
                // random source.
                return MathUtil.GetRandomRayOnSphere(BoundingSphere, ParticleCreator.Rand);
            }
            public float GetApproximateVolume()
            {
                return MathUtil.SphereVolume(BoundingSphere.Radius);
            }
            public float GetApproximateSurfaceArea()
            {
                return MathUtil.SphereSurfaceArea(BoundingSphere.Radius);
            }

            public Vector3 GetPosition()
            {
                // Places the projectile on the Y = 0 plane.
                return new Vector3(Position.X, 0, Position.Y);
            }
            public Vector2 GetPosition2D()
            {
                return Position;
            }

            public Vector2 GetFaceDirection()
            {
                return FaceDirection;
            }
            public float GetRotation()
            {
                return Rotation;
            }
        #endregion

        #region  IVertexTransfer
            /// <summary>
            /// Writes one sprite instance at index and advances it. When the buffer is already
            /// full, it returns without writing or advancing.
            /// </summary>
            public void TransferVertexData(VertexSprite[] instanceData, ref int index)
            {
                if (index == instanceData.Length)
                    return;

                instanceData[index].Position = Position;
                instanceData[index].Rotation = Rotation;
                instanceData[index].Scale.X = Scale;
                instanceData[index].Scale.Y = Scale;

                    instanceData[index].TexCoordSize = Animation.Size;
                    // Uses CellIndex, which Update keeps in sync with the animation.
                    instanceData[index].TexCoordLocation = Animation.Locations[(int)CellIndex];

                    instanceData[index].TintColor = TintColor;
                    if (Sprite3DBatch.AddingDistortion)
                    {
                        // The distortion pass inverts the tint alpha, so hidden stealth
                        // projectiles distort most.
                        instanceData[index].TintColor.A = (byte)((byte.MaxValue - TintColor.A) * StealthAlphaMultiplier);
                    }

                instanceData[index].YPosition = 0;

                index++;
            }
        #endregion

        #region IQuadTreeObject
            public void AddToPartitions()
            {
                // Inserts by position and bounding radius; Update removes the old cells before
                // calling this each normal frame.
                ClientManager.ProjectileByPartition.Add(this, Position, BoundingSphere.Radius);
            }

            /// <summary>
            /// Removes this projectile from all quadtree partitions in the projectile quadtree
            /// </summary>
            public void RemoveFromPartitions()
            {
                // Walks backward so RemoveAt does not shift entries that have not been visited
                // yet; the list ends up empty.
                for (int i = PartitionIndices.Count - 1; i >= 0; i--)
                {
                    ClientManager.ProjectileByPartition.Partitions[(int)(PartitionIndices[i].X), (int)(PartitionIndices[i].Y)].Remove(this);
                    PartitionIndices.RemoveAt(i);
                }
            }
            /// <summary>
            /// Records one occupied cell so RemoveFromPartitions can later find it.
            /// </summary>
            public void AddToPartition(ushort x, ushort y)
            {
                PartitionIndices.Add(new Ushort2(x, y));
            }
        #endregion
    }
}
