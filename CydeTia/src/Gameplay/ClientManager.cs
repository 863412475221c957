/*
 * Holds the client's shared game state as static fields of the partial class ClientManager:
 * physics and timing constants, per-faction containers for projectiles, entities, paths and spawn
 * points, object pools, and the table of obstacle materials. Initialize has to run after the Game
 * owns a GraphicsDevice, because it reads the viewport before anything else. It then builds the
 * projectile lists and the sprite, attached-model and IANode pools, and calls InitializeEntities,
 * InitializePowerUpDictionary, InitializeSpawnPoints and InitializeObstaclesDictionaries in that
 * order. The per-faction dictionaries get their keys by counting an enum's reflected fields and
 * casting the integers from 0 up to that count to the enum.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Lines;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Util;
using CydeTia.Util.DataStructures;


using Key = Microsoft.Xna.Framework.Input.Keys;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BoundingSphere = Microsoft.Xna.Framework.BoundingSphere;
using Path = CydeTia.Gameplay.WaypointSystem.Path;

namespace CydeTia.Gameplay
{
    public static partial class ClientManager
    {
        #region Constants

        public const string CrashLogDir = "Ring Runner Crash Logs";
        public const string CrashLogPrefix = "RR Crash Log";

        /// <summary>
        /// Kept as a plain constant. SteamFeaturesEnabled below returns false no matter what this
        /// holds.
        /// </summary>
        public const int SteamAppID = 0;

        public const float MaxShipVelocity = 6f;
        /// <summary>
        /// The derived constants are folded at compile time from MaxShipVelocity = 6. The
        /// reciprocal is 1/6 ≈ 0.1667, the square is 36 and the squared reciprocal is 1/36 ≈
        /// 0.02778. Code can multiply by these or compare squared lengths against them, which
        /// avoids a division or a square root per use.
        /// </summary>
        public const float MaxShipVelocityReciprocal = 1f / MaxShipVelocity;
        public const float MaxShipVelocitySquared = MaxShipVelocity * MaxShipVelocity;
        public const float MaxShipVelocitySquaredReciprocal = 1f / MaxShipVelocitySquared;
        public const float VelocityEase = 0.0485f; //The power of force subtraction acting on newly added velocity
        public const float MaxProjectileSpeed = 30f;
        public const ushort PlayerUIDReserve = 512; //reserving space below 512 for non-players

        /// <summary>
        /// 16/9 ≈ 1.778. This is a fixed target. The actual window ratio is measured separately
        /// into AspectRatio by Initialize.
        /// </summary>
        public const float DesiredAspectRatio = 16f / 9f;

        //Default 60hz - assuming every player will use a 60hz+ monitor
        public const float RefreshRate = 60f;
        /// <summary>
        /// 1/60 ≈ 0.016667 seconds. TickIntervalMin reuses this value, so changing RefreshRate
        /// moves both of them together.
        /// </summary>
        public const float AverageFrameTimeInSeconds = 1f / RefreshRate;

        //This constant sets a standard so a game logic tick isn't smaller than 1/60th of a second,
        //regardless of the internal refresh rate of the monitor.
        public const float TickIntervalMin = AverageFrameTimeInSeconds;

        /// <summary>
        /// Passed as the capacity of the AnimatedSprites pool in Initialize. Changing it changes
        /// how many animated sprites that pool is constructed to hold.
        /// </summary>
        private const int MaxAnimatedSprites3D = 1000; //max number of animated sprites on screen at once

        public const bool DebugObstacles = false;
        public const int DefaultClientID = 0;
        public const float PlexCapacitorSpawnDelta = 15f;
        #endregion

        #region Eases

        /// <summary>
        /// Initialize assigns none of these ease values except VelocityEaseTS1. Until other code
        /// sets them, they hold the float default of 0.
        /// </summary>
        public static float EngineRatioEaseTS;
        public static float AfterburnerRatioEaseTS;
        public static float SpacebrakeRatioEaseTS;
        public static float VelocityEaseTS;
        /// <summary>
        /// Set in Initialize from VelocityEase (0.0485) through
        /// MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth, with a time-smooth argument fixed at
        /// 1f.
        /// </summary>
        public static float VelocityEaseTS1;
        public static float ProjectileCorrectionEaseTS;
        public static float EntityCorrectionEaseTS;
        public static float EntityCorrectionEaseStiffTS;
        public static float CollisionRadiusEaseTS;
        public static float EntityAlphaEaseTS;
        public static float WaypointOffsetEaseTS;
        public static float ShieldAlphaTS;
        public static float ShieldFrictionTS;
        public static float ShieldDirTS;

        #endregion

        #region Unique ID System

        public static Ushort2[] UIDSections;

        public static ushort[] PlayerUIDs;

        /// <summary>
        /// The setter writes the backing field first. It then mirrors the value onto
        /// NetManager.LocalPeer.UIDSection, but only when a local peer exists. With no peer, the
        /// value lives only in _LocalUIDSection.
        /// </summary>
        public static byte LocalUIDSection
        {
            get { return _LocalUIDSection; } 
            set
            {
                _LocalUIDSection = value;
                if (NetManager.LocalPeer == null)
                    return;
                NetManager.LocalPeer.UIDSection = value;
            }
        }

        /// <summary>
        /// Being nullable, an unset override can be told apart from an override of 0.
        /// </summary>
        public static ushort? PlayerUIDOverride;

        #endregion

        #region Core Variables

        #region General

        public static Game Game;
        public static GraphicsDeviceManager DeviceManager;
        public static GraphicsDevice Device;
        /// <summary>
        /// Measured from Device.Viewport in Initialize. For a 1920×1080 viewport this gives 1.778,
        /// and InverseAspectRatio becomes 0.5625.
        /// </summary>
        public static float AspectRatio;
        public static float InverseAspectRatio;
        /// <summary>
        /// The mean of the X and Y resolutions reported by OptionsManager. For 1920 and 1080 that
        /// is (1920 + 1080) × 0.5 = 1500.
        /// </summary>
        public static float AverageResolution;

        public static GameTime GameTime;
        public static float GameTimeSeconds;
        public static float ElapsedGameTimeSeconds;
        public static float ElapsedGameTimeMilliseconds;
        public static float TimeSmoothMultiplier;
        public static float TS;
        public static float TotalElapsedGameTimeSeconds;
        public static float TotalGameTimeSeconds;

        #endregion

        #region Projectiles

        /// <summary>
        /// One linked list per faction key, created by InitializeActiveProjectiles. Only the keys
        /// that method adds exist, so indexing any other FactionType throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<FactionType, LinkedList<Projectile>> ActiveProjectiles;
        /// <summary>
        /// The Alpha, Additive and Distortion lists are created empty by Initialize, separately
        /// from the per-faction lists above.
        /// </summary>
        public static LinkedList<Projectile> AlphaProjectiles;
        public static LinkedList<Projectile> AdditiveProjectiles;
        public static LinkedList<Projectile> DistortionProjectiles;
        /// <summary>
        /// Initialize does not create this quad tree, so it stays null until something else assigns
        /// it.
        /// </summary>
        public static QuadTree<Projectile> ProjectileByPartition;

        #endregion

        #region 3D Graphics

        public static bool IsPredictionUpdate;

        /// <summary>
        /// Pool of 250 IANode objects made by the factory delegate in Initialize. IANode.Clean is
        /// handed to the pool as one of its callbacks.
        /// </summary>
        public static PooledList<IANode> IANodes;
        /// <summary>
        /// Pooled linked lists keyed by BlendType and compared through BlendTypeEqualityComparer.
        /// Their capacity is MaxAnimatedSprites3D (1000).
        /// </summary>
        public static PooledLinkedLists<BlendType, AnimatedSprite> AnimatedSprites;

        public static List<GameModelAfterImageGenerator> AfterImageGenerators;

        /// <summary>
        /// The to-be-checked list is private and the checked list is public. Both start empty in
        /// Initialize.
        /// </summary>
        private static List<AIDecoy> AIDecoysToBeChecked;
        public static List<AIDecoy> AIDecoysChecked;

        #endregion

        #region Collidables

        /// <summary>
        /// Recreated with an initial capacity of 100 each time InitializeObstaclesDictionaries
        /// runs, which discards any obstacles listed before.
        /// </summary>
        public static List<Obstacle> ObstacleMasterList;
        /// <summary>
        /// None and All are the starting filters for building FilteredObstacles.
        /// </summary>
        public static FactionType OFactionFilter = FactionType.None;
        public static ObstructType OObstructFilter = ObstructType.All;
        public static QuadTree<Obstacle> ObstaclesByPartition;
        public static List<Obstacle> FilteredObstacles = new List<Obstacle>();
        /// <summary>
        /// This initializer's list is replaced by a new empty list inside
        /// InitializeObstaclesDictionaries. Earlier collision data does not survive that call.
        /// </summary>
        public static List<CollisionData> CollisionData = new List<CollisionData>();

        #endregion

        #region Paths

        public static List<Path> PathMasterList;
        /// <summary>
        /// Filled by InitializeObstaclesDictionaries with the same key range as ActiveProjectiles:
        /// the FactionType field count minus two. That is one key fewer than Entities and
        /// SpawnPoints get.
        /// </summary>
        public static Dictionary<FactionType, List<Path>> Paths;
        /// <summary>
        /// Uses the default string comparer, so path names are matched ordinally and
        /// case-sensitively.
        /// </summary>
        public static Dictionary<string, Path> NamedPaths;

        #endregion

        #region Attached Models

        /// <summary>
        /// Preloaded in Initialize with MaxAttachedModels new instances. The queue's capacity is
        /// set to that same count, so filling it does not force a regrowth.
        /// </summary>
        private static Queue<AttachedModel> InactiveAttachedModels;
        private static List<AttachedModel> AttachedModelsAlpha;
        private static List<AttachedModel> AttachedModelsAdditive;

        #endregion

        #region RingPowerUps

        public static List<PowerUp> PowerUps;
        public static Dictionary<ushort, PowerUp> PowerUpsByID;
        public static Dictionary<PowerUpType, PowerUp> PowerUpsByType;
        public static Dictionary<FactionType, List<PowerUp>> PowerUpsByFaction;

        #endregion

        #region Fields

        public static LinkedList<Field> ActiveFields;

        #endregion

        #region Entities

        /// <summary>
        /// Keyed over the full member count of FactionType (field count minus one). This covers one
        /// more key than ActiveProjectiles and Paths.
        /// </summary>
        public static Dictionary<FactionType, List<Entity>> Entities;
        public static QuadTree<Entity> EntityByPartition;

        public static PlayerShip LocalShip;

        #endregion

        #region Spawning

        public static Dictionary<FactionType, List<SpawnPoint>> SpawnPoints;
        /// <summary>
        /// Each faction gets a SpawnTimer that InitializeSpawnPoints constructs with float.MaxValue
        /// as its second argument.
        /// </summary>
        public static Dictionary<FactionType, SpawnTimer> SpawnTimers;

        #endregion

        #endregion

        #region Boundary

        /// <summary>
        /// 0.000625 is 1/1600. BoundarySpringConstantTS is a separate field that Initialize does
        /// not set.
        /// </summary>
        public const float BoundarySpringConstant = 0.000625f;
        public static float BoundarySpringConstantTS;
        public static DynamicBoundary DBoundary;

        #endregion

        #region Checkpoint System

        public static string CheckpointName;
        public static BinaryWriter CheckpointWriter;

        #endregion

        #region Special Cases

        public static Dictionary<ushort, InstanceMethod<Entity>> SpecialCaseUpdates;

        #endregion

        #region Draw Bounds

        public static Rectangle WindowBounds;

        #endregion

        #region Signal System

        /// <summary>
        /// Created empty in Initialize. Keys use the default ordinal, case-sensitive string
        /// comparison.
        /// </summary>
        public static Dictionary<string, float> Signals;

        #endregion

        #region Scrolling

        //Speed of scrolling
        private const float Scroll_MouseSpeed = 20f;

        //Desired scroll velocity
        public static Vector2 Scroll_DesiredVelocity;

        //Velocity used for leading the camera during scroll
        private static Vector2 Scroll_Velocity;

        //Desired orientation
        public static float Scroll_DesiredOrientation;

        //Camera distance when scrolling
        public static float Scroll_CamDistance;

        //Camera lead when scrolling
        public static float Scroll_CamLead;

        //Current orientation
        private static float Scroll_Orientation;

        //This is the rotation mode saved while scrolling, if any.
        private static string Scroll_SavedRotationMode;

        //Time for the player to hold scroll keys before an archetype change
        private static float Scroll_ArchetypeTime;

        #endregion

        #region Utility

        /// <summary>
        /// Hardcoded to return false whatever the other Steam members hold.
        /// </summary>
        public static bool SteamFeaturesEnabled { get { return false; } }
        /// <summary>
        /// The &amp;&amp; short-circuits, so the CommunityExpress instance is queried only when
        /// SteamEnabled is true.
        /// </summary>
        public static bool SteamOverlayEnabled { get { return SteamEnabled && CommunityExpressNS.CommunityExpress.Instance.Friends.IsOverlayEnabled(); } }

        #endregion

        #region Initialization

        /// <summary>
        /// Call this before using any of the collections it creates. Device.Viewport is read right
        /// after Device is assigned, so a game whose GraphicsDevice is still null makes this throw
        /// NullReferenceException before any collection exists.
        /// </summary>
        public static void Initialize(Game game, GraphicsDeviceManager graphicsManager)
        {
            Game = game;
            DeviceManager = graphicsManager;
            Device = game.GraphicsDevice;

            AspectRatio = Device.Viewport.AspectRatio;
            InverseAspectRatio = 1f / AspectRatio;
            // The false argument is passed unchanged to both OptionsManager getters, so X and Y
            // are read the same way. With 1280 and 720 the result is 1000.
            AverageResolution = (OptionsManager.GetXResolution(false) + OptionsManager.GetYResolution(false)) * 0.5f;

            // ActiveProjectiles has its own initializer because it needs one list per faction key.
            // The three blend lists below are single lists.
            InitializeActiveProjectiles();
            AlphaProjectiles = new LinkedList<Projectile>();
            AdditiveProjectiles = new LinkedList<Projectile>();
            DistortionProjectiles = new LinkedList<Projectile>();

            ActiveFields = new LinkedList<Field>();

            // The 1000-slot pool makes new AnimatedSprite instances through the delegate and uses
            // AnimatedSprite.Initialize and AnimatedSprite.ValidityCheck as callbacks.
            // ParticleBatch.PartitionKeys supplies its partition keys.
            AnimatedSprites = new PooledLinkedLists<BlendType, AnimatedSprite>(MaxAnimatedSprites3D,
                BlendTypeEqualityComparer.Default,
                delegate() { return new AnimatedSprite(); }, true, AnimatedSprite.Initialize, AnimatedSprite.ValidityCheck, null, null,
                ParticleBatch.PartitionKeys);

            AfterImageGenerators = new List<GameModelAfterImageGenerator>();
            AIDecoysToBeChecked = new List<AIDecoy>();
            AIDecoysChecked = new List<AIDecoy>();

            InactiveAttachedModels = new Queue<AttachedModel>(MaxAttachedModels);
            // Allocating every AttachedModel here means later use can dequeue a ready instance
            // instead of constructing one.
            for (int i = 0; i < MaxAttachedModels; i++)
            {
                InactiveAttachedModels.Enqueue(new AttachedModel());
            }
            AttachedModelsAlpha = new List<AttachedModel>();
            AttachedModelsAdditive = new List<AttachedModel>();

            // Entities and spawn points are built before the obstacle dictionaries. The obstacle
            // step also fills Obstacle.ObstructAll and Obstacle.Materials, which are static on
            // Obstacle.
            InitializeEntities();
            InitializePowerUpDictionary();
            InitializeSpawnPoints();
            InitializeObstaclesDictionaries();

            IANodes = new PooledList<IANode>(250, delegate() { return new IANode(); }, true, null, null, null, IANode.Clean);

            // Only this one ease value is derived during initialization. It is computed once with
            // a time-smooth of 1 and never recomputed here.
            VelocityEaseTS1 = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(VelocityEase, 1f);

            // Rectangle is a struct, so this is a copy of the client bounds at this moment. Later
            // window changes are not reflected unless the field is assigned again.
            WindowBounds = Game.Window.ClientBounds;
            Signals = new Dictionary<string, float>();
        }

        public static void InitializeActiveProjectiles()
        {
            // GetFields on an enum type returns each member plus the hidden instance field
            // value__. Subtracting 2 therefore yields one less than the member count. With, for
            // example, five members, the keys are 0 through 3.
            int factionCount = typeof(FactionType).GetFields().Length - 2;
            ActiveProjectiles = new Dictionary<FactionType, LinkedList<Projectile>>(FactionTypeEqualityComparer.Default);
            for (int i = 0; i < factionCount; i++)
            {
                // Casting i assumes faction values are numbered contiguously from zero. A member
                // with a value outside 0..factionCount-1 gets no list.
                ActiveProjectiles.Add((FactionType)i, new LinkedList<Projectile>());
            }
        }

        /// <summary>
        /// Rebuilds the obstacle, collision and path containers from scratch and fills the static
        /// Obstacle lookup tables. Running it again replaces every list and dictionary it touches.
        /// </summary>
        public static void InitializeObstaclesDictionaries()
        {
            ObstacleMasterList = new List<Obstacle>(100);
            CollisionData = new List<CollisionData>();

            // Same minus-two count as InitializeActiveProjectiles, so Paths receives the same
            // faction keys as ActiveProjectiles.
            int factionCount = typeof (FactionType).GetFields().Length - 2;

            // Subtracting 2 removes the enum's hidden value__ field and NONE, a second name of
            // Movement, so this is the count of values; ObstructAll then holds every value from 0
            // to count-1, which only covers all members if they are numbered contiguously from zero.
            int obstructCount = typeof (ObstructType).GetFields().Length - 2;
            Obstacle.ObstructAll = new ObstructType[obstructCount];
            for (int i = 0; i < obstructCount; i++)
            {
                Obstacle.ObstructAll[i] = (ObstructType) i;
            }
            // Fixed subsets of ObstructType, unlike ObstructAll, which is derived from the enum's
            // size.
            Obstacle.ObstructWeapons = new[] { ObstructType.Projectile, ObstructType.Laser };
            // default(ObstructType) is whichever member has value 0. Together with Laser,
            // Projectile and Teleport it makes up the four entries of this set.
            Obstacle.ObstructAllButPath = new[] { ObstructType.Laser, default(ObstructType), ObstructType.Projectile, ObstructType.Teleport };

            PathMasterList = new List<Path>();
            Paths = new Dictionary<FactionType, List<Path>>(FactionTypeEqualityComparer.Default);
            NamedPaths = new Dictionary<string, Path>();
            for (int i = 0; i < factionCount; i++)
            {
                Paths.Add((FactionType) i, new List<Path>());
            }

            // Every material type first gets a default-constructed ObstacleMaterial. Any type not
            // overwritten below keeps those defaults rather than being absent from the dictionary.
            Obstacle.Materials = new Dictionary<ObstacleMaterialType, ObstacleMaterial>(ObstacleMaterialTypeEqualityComparer.Default);
            // Subtracts only value__, so this counts every ObstacleMaterialType member. As with
            // the other counts, it relies on the values running contiguously from zero.
            int materialCount = typeof (ObstacleMaterialType).GetFields().Length - 1;
            for (int i = 0; i < materialCount; i++)
            {
                Obstacle.Materials.Add((ObstacleMaterialType) i, new ObstacleMaterial());
            }
            // Indexer assignment replaces the default entry added above. Metal and Rock share the
            // same numeric arguments and differ only in their burst effect: E_Sparks versus
            // E_Rocks.
            Obstacle.Materials[ObstacleMaterialType.Metal] = new ObstacleMaterial(0.325f, 0.6666f, 1f,
                                                                                   SBType.Ability, null,
                                                                                   1f, 0.85f,
                                                                                   1, 0.33f,
                                                                                   Color.White,
                                                                                   new[]
                                                                                       {
                                                                                           BurstDataManager.E_Sparks
                                                                                       });

            // DamageBumper and BouncyBumper have identical arguments except the third (5 versus
            // 0), the sound string and the colour.
            Obstacle.Materials[ObstacleMaterialType.DamageBumper] = new ObstacleMaterial(1f, 1f, 5f,
                                                                                         SBType.Ability,
                                                                                         "damageBumper",
                                                                                         0.5f, 1f,
                                                                                         0, 0.5f,
                                                                                         DrawUtil.BrightRunnerRed,
                                                                                         new[]
                                                                                             {
                                                                                                 BurstDataManager.E_Barrier
                                                                                             });
            Obstacle.Materials[ObstacleMaterialType.BouncyBumper] = new ObstacleMaterial(1f, 1f, 0f,
                                                                                         SBType.Ability,
                                                                                         "barrier",
                                                                                         0.5f, 1f,
                                                                                         0, 0.5f,
                                                                                         DrawUtil.TargetReticleGreen,
                                                                                         new[]
                                                                                             {
                                                                                                 BurstDataManager.E_Barrier
                                                                                             });
            // StickyBumper takes its tint from RostrumManager.TimeParticleTint instead of a
            // DrawUtil colour. Its first two arguments are 0.1, the lowest in this table.
            Obstacle.Materials[ObstacleMaterialType.StickyBumper] = new ObstacleMaterial(0.1f, 0.1f, 0.25f,
                                                                                         SBType.Ability,
                                                                                         "stickyBumper",
                                                                                         0.5f, 1f,
                                                                                         0, 0.5f,
                                                                                         RostrumManager.TimeParticleTint,
                                                                                         new[]
                                                                                             {
                                                                                                 BurstDataManager.E_Barrier
                                                                                             });
            Obstacle.Materials[ObstacleMaterialType.SafeBumper] = new ObstacleMaterial(0.5f, 0.6666f, 0f,
                                                                                       SBType.Ability,
                                                                                       "barrier",
                                                                                       0.5f, 1f,
                                                                                       0, 0.5f,
                                                                                       DrawUtil.BrightCIRBlue,
                                                                                       new[]
                                                                                           {
                                                                                               BurstDataManager.E_Barrier
                                                                                           });
            // SmoothElastic differs from BouncyBumper only in its second argument, 0.75 instead of
            // 1.
            Obstacle.Materials[ObstacleMaterialType.SmoothElastic] = new ObstacleMaterial(1f, 0.75f, 0f,
                                                                                          SBType.Ability,
                                                                                          "barrier",
                                                                                          0.5f, 1f,
                                                                                          0, 0.5f,
                                                                                          DrawUtil.TargetReticleGreen,
                                                                                          new[]
                                                                                              {
                                                                                                  BurstDataManager.E_Barrier
                                                                                              });
            Obstacle.Materials[ObstacleMaterialType.WObject] = new ObstacleMaterial(1f, 1f, 1f,
                                                                                    SBType.Ability, null,
                                                                                    1f, 0.85f,
                                                                                    1, 0.2f,
                                                                                    Color.White,
                                                                                    new[]
                                                                                        {
                                                                                            BurstDataManager.E_Sparks
                                                                                        });
            // WObjectDamaging matches WObject except for the third argument, 2.5 instead of 1.
            Obstacle.Materials[ObstacleMaterialType.WObjectDamaging] = new ObstacleMaterial(1f, 1f, 2.5f,
                                                                                            SBType.Ability, null,
                                                                                            1f, 0.85f,
                                                                                            1, 0.2f,
                                                                                            Color.White,
                                                                                            new[]
                                                                                                {
                                                                                                    BurstDataManager
                                                                                                        .E_Sparks
                                                                                                });
            // Spikes shares its third argument of 5 with DamageBumper, the highest value in this
            // table.
            Obstacle.Materials[ObstacleMaterialType.Spikes] = new ObstacleMaterial(0.25f, 0.25f, 5f,
                                                                                    SBType.Ability, null,
                                                                                    1f, 0.85f,
                                                                                    1, 0.2f,
                                                                                    Color.White,
                                                                                    new[]
                                                                                        {
                                                                                            BurstDataManager.E_Sparks
                                                                                        });
            // EMParticle is the only material built with SBType.Rostrum rather than
            // SBType.Ability. It also uses the Rostrum collision burst.
            Obstacle.Materials[ObstacleMaterialType.EMParticle] = new ObstacleMaterial(1f, 1f, 0f,
                                                                                       SBType.Rostrum, "impact",
                                                                                       1f, 0.85f,
                                                                                       1, 0.2f,
                                                                                       Color.White,
                                                                                       new[]
                                                                                           {
                                                                                               BurstDataManager
                                                                                                   .E_RostrumParticleCollision
                                                                                           });
            Obstacle.Materials[ObstacleMaterialType.Rock] = new ObstacleMaterial(0.325f, 0.6666f, 1f,
                                                                                 SBType.Ability, null,
                                                                                 1f, 0.85f,
                                                                                 1, 0.33f,
                                                                                 Color.White,
                                                                                 new[]
                                                                                     {
                                                                                         BurstDataManager.E_Rocks
                                                                                     });
            Obstacle.Materials[ObstacleMaterialType.Vault] = new ObstacleMaterial(0.5f, 0.5f, 2.5f,
                                                                                  SBType.Ability, null,
                                                                                  1f, 0.85f,
                                                                                  1, 0.2f,
                                                                                  Color.White,
                                                                                  new[]
                                                                                      {
                                                                                          BurstDataManager.E_Sparks
                                                                                      });
            // SpikeFlail's third argument is 3.3333, placing it between Vault and WObjectDamaging
            // at 2.5 and Spikes at 5.
            Obstacle.Materials[ObstacleMaterialType.SpikeFlail] = new ObstacleMaterial(0.25f, 0.5f, 3.3333f,
                                                                                       SBType.Ability, null,
                                                                                       1f, 0.85f,
                                                                                       1, 0.2f,
                                                                                       Color.White,
                                                                                       new[]
                                                                                           {
                                                                                               BurstDataManager.E_Sparks
                                                                                           });
        }

        public static void InitializeEntities()
        {
            // Minus one removes only value__, so every FactionType member gets a list. This is one
            // more key than ActiveProjectiles and Paths receive.
            int factionCount = typeof(FactionType).GetFields().Length - 1;
            Entities = new Dictionary<FactionType, List<Entity>>(FactionTypeEqualityComparer.Default);
            for (int i = 0; i < factionCount; i++)
            {
                Entities.Add((FactionType)i, new List<Entity>());
            }
        }

        public static void InitializeSpawnPoints()
        {
            // Uses the same full member count as InitializeEntities, so the SpawnPoints and
            // SpawnTimers keys match the Entities keys.
            int factionCount = typeof(FactionType).GetFields().Length - 1;
            SpawnPoints = new Dictionary<FactionType, List<SpawnPoint>>(FactionTypeEqualityComparer.Default);
            SpawnTimers = new Dictionary<FactionType, SpawnTimer>(FactionTypeEqualityComparer.Default);
            for (int i = 0; i < factionCount; i++)
            {
                SpawnPoints.Add((FactionType)i, new List<SpawnPoint>());
                // The timer receives its own faction along with float.MaxValue, so each key and
                // its timer's faction agree.
                SpawnTimers.Add((FactionType)i, new SpawnTimer((FactionType)i, float.MaxValue));
            }
        }

        #endregion
    }
}
