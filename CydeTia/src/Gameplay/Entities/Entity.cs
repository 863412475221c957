/*
 * Abstract base for every game object kept in ClientManager's UID table, holding its flags,
 * statistics, buffs, abilities, projectiles, owned entities and three copies of movement state.
 * Each frame Update runs UpdateDead on dead entities, then the local or remote subclass update,
 * rebuilds the entity's spatial-partition cells and ticks its cooldown and age. Damage and heal
 * requests are scaled by statistics, directional shielding and EventManager hooks; only the local
 * copy lowers hull and calls OnDeath, which resolves kill credit, writes a death packet and clears
 * owned entities and beacons. Remote copies are advanced with fixed-step ApplyPrediction on
 * SimulationState and eased into DisplayState from PreviousState by CurrentSmoothing. Ownership is
 * a UIDofOwner chain resolved by RecurseToOwner, and Gemini beacons are stored as paired lists on
 * the placing and the marked entity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items.Equip.Specialized;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.WaypointSystem;
using Path = CydeTia.Gameplay.WaypointSystem.Path;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Interfaces;
using CydeTia.Networking;
using CydeTia.Networking.PendingPackets;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;

using Color = Microsoft.Xna.Framework.Color;
using Quaternion = Microsoft.Xna.Framework.Quaternion;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace CydeTia.Gameplay.Entities
{
    /// <summary>
    /// Identity comes from UID: CompareTo and Equals both compare UIDs, so two instances with the
    /// same UID count as equal even if their other fields differ.
    /// </summary>
    public abstract class Entity : IGameModel, IAnimated, IMoveable, ILocation, IComparable<Entity>, IEquatable<Entity>, IQuadTreeObject
    {
        public bool IsDynamic = true;
        public bool CapableOfStealth = true;
        /// <summary>
        /// Backing flag for IsSuperEntity; writing it directly skips the flag changes the property
        /// setter makes.
        /// </summary>
        public bool _IsSuperEntity;
        public abstract bool IsIncinerating { get; set; }
        /// <summary>
        /// IsStructure returns this flag, and OnKill counts a destroyed entity that is attached but
        /// not manned as a structure.
        /// </summary>
        public bool IsAttached; // is allowed to be attached to another entity
        /// <summary>
        /// A non-null node makes IsImmovable true, makes ApplyAbruptImpulse do nothing but fire its
        /// event, and makes UpdateState and ApplySmoothing skip all translation, engine and
        /// velocity work, leaving only rotation.
        /// </summary>
        public EntityAttachNode AttachNode;
        /// <summary>
        /// Zero means the entity has no owner; RecurseToOwner follows this link upward, and
        /// IsManned requires it to be zero.
        /// </summary>
        public ushort UIDofOwner;

        /// <summary>
        /// Entities this one owns; KillActiveEntities kills them on death or removal, SetUIDLogic
        /// repoints their UIDofOwner when this UID changes, and ReadyForRemoval waits for the list
        /// to empty.
        /// </summary>
        public List<ushort> ActiveEntityUIDs = new List<ushort>();
        public Shield Shield;

        /// <summary>
        /// Stored as an int and tested against 1: 1 means this client simulates the entity and runs
        /// UpdateLocal, any other value marks a remote copy driven by packets.
        /// </summary>
        public int IsLocal = 1;

        /// <summary>
        /// Compared with 1 in IsVisibleOnScreen; OnDeath, ReadSpawnPacket and
        /// PrepareEntityForRemoval set it to 0.
        /// </summary>
        public int ShouldDraw;

        public float XRotation;
        public float ZRotation;

        public ushort RotationEaseEnabled = 1;
        public float ZEaseSpeed;
        /// <summary>
        /// Rate handed to MathUtil.Ease for AngularVelocityRatio in UpdateState and
        /// UpdateStateRotation.
        /// </summary>
        public float AngularVelocityRatioEaseSpeed;

        /// <summary>
        /// Keyed by ability ID, so one entry exists per ability kind; adding a second copy of the
        /// same ID raises that entry's MaxPayload instead of adding a new ability.
        /// </summary>
        public Dictionary<ushort, Ability> Abilities = new Dictionary<ushort, Ability>();
        public ChargingAbility ActiveChargingAbility;

        public float TimeOfLastTargetAcquire = -999f;
        /// <summary>
        /// Written by every damage and EffectStatistic call, rewritten by
        /// LastHitterUIDSpecialCaseLogic at death, then sent in the death packet and passed to the
        /// OnDeath event as the killer.
        /// </summary>
        public ushort LastHitterUID;
        /// <summary>
        /// ReadyForRemoval only proceeds while this count is zero or below.
        /// </summary>
        public int NumOwnedBuffs;

        /// <summary>
        /// UIDs of entities that have placed beacons on this one; each entry pairs with an entry in
        /// the placer's BeaconTargetUIDS.
        /// </summary>
        public List<ushort> BeaconOwnerUIDs = new List<ushort>();
        /// <summary>
        /// Targets this entity has placed beacons on, oldest first; the same UID may appear more
        /// than once, and UpdateStealthAmounts treats any stealthy target listed here as fully
        /// visible.
        /// </summary>
        public List<ushort> BeaconTargetUIDS = new List<ushort>();

        public Statistics Statistics;

        protected ushort _TargetUID;

        /// <summary>
        /// Derived from the const below: with MaxTargetDistance 2250 the squared value is 5,062,500
        /// and the reciprocal about 0.000444.
        /// </summary>
        protected static readonly float MaxTargetDistanceReciprocal = 1f / MaxTargetDistance;
        protected static readonly float MaxTargetDistanceSquared = MaxTargetDistance * MaxTargetDistance;
        protected static readonly float TargetLostDistance = 2999.9993f;
        protected static readonly float TargetLostDistanceSquared = TargetLostDistance * TargetLostDistance;
        protected static readonly float MaxTargetDistanceSquaredReciprocal = 1f / MaxTargetDistanceSquared;

        private static BinaryWriter SizeWriter = new BinaryWriter(new MemoryStream());

        /// <summary>
        /// These capability flags are ints tested as == 1, &gt;= 1 or &lt; 1, so any value outside
        /// the tested one disables the capability; the IsSuperEntity setter uses int.MinValue for
        /// that.
        /// </summary>
        public int CanMove = 1;
        public int CanRotate = 1;
        public int CanUseShipAbility = 1;
        public int CanUseHostileAbility = 1;
        public int CanUseSageAbility = 1;
        /// <summary>
        /// A nesting count rather than a flag: EnterStealth adds one, ExitStealth subtracts one,
        /// and the entity counts as stealthed while it is above zero.
        /// </summary>
        public int InStealth;
        public int CanStealth = 1;
        public int CanCollide = 1;
        public int CheckEnvironment = 1;
        public int CanShield = 1;

        public int IsOverloaded;
        public int IsOverheated;
        public bool Overpowered;
        public bool RunningHot;

        public int IsTargetable = 1;

        /// <summary>
        /// Only observers with this at 1 have their StealthAmounts updated or written by stealthy
        /// enemies; with any other value StealthAmountOf returns 1 for every entity.
        /// </summary>
        public int DetectsStealth = 1;

        /// <summary>
        /// 1 while alive, 0 while dead; Update uses it to choose between the normal and the dead
        /// update path.
        /// </summary>
        public int Live;

        /// <summary>
        /// The larger of the two sphere radii is used when inserting into partitions; the bounding
        /// radius also scales the uncloak emitter and spawn-removal burst.
        /// </summary>
        public BoundingSphere BoundingSphere;
        public BoundingSphere CollisionSphere;

        /// <summary>
        /// Observer-side table: for each enemy UID this entity is watching, how hidden that enemy
        /// currently is, from 0 (seen) to 1 (hidden). The stealthy entity writes into it through
        /// Set/AdjustStealthAmounts and this entity updates it in UpdateStealthAmounts.
        /// </summary>
        protected Dictionary<ushort, StealthAmount> StealthAmounts = new Dictionary<ushort, StealthAmount>();

        public ushort CurrentProjectileID;

        /// <summary>
        /// Starts on the spectator faction; ReadSpawnPacket only adopts a networked faction while
        /// the entity is still a spectator.
        /// </summary>
        public Faction _Faction = FactionManager.Spectators;

        public List<Buff> Buffs = new List<Buff>();
        /// <summary>
        /// Eased each UpdateBuffs toward a target alpha and multiplied into each buff sprite's
        /// initial alpha.
        /// </summary>
        private float _buffAlpha;

        public List<Buff> Debuffs = new List<Buff>();

        /// <summary>
        /// Keyed by projectile UID; UpdateActiveProjectileLifetimes drops entries whose update
        /// returns 0, and ReadyForRemoval waits for the dictionary to empty.
        /// </summary>
        public Dictionary<ushort, Projectile> ActiveProjectiles = new Dictionary<ushort, Projectile>();

        /// <summary>
        /// Accumulated by ApplyAbruptImpulse on a local entity hit by a remote applier, and zeroed
        /// in OnDeath.
        /// </summary>
        public Vector2 PositionCorrection = Vector2.Zero;

        /// <summary>
        /// Start point of the display lerp: ApplySmoothing blends PreviousState toward
        /// SimulationState by CurrentSmoothing, and Spawn, LookAt and ResolveTeleport set it equal
        /// to SimulationState so no blend is visible.
        /// </summary>
        public EntityState PreviousState;

        public EntityState SimulationState; // state used for application-level physics
        public EntityState DisplayState; // state used for display - smoothed

        /// <summary>
        /// Blend factor for ApplySmoothing; Repredict resets it to 0 so the display starts from the
        /// state held before the correction.
        /// </summary>
        public float CurrentSmoothing;

        /// <summary>
        /// Ground-plane mirror of the 3D position: X maps to X and Y maps to Z, the convention used
        /// by every 2D/3D conversion in this class.
        /// </summary>
        public Vector2 Position2D = Vector2.Zero;
        public Vector2 Velocity2D = Vector2.Zero; // could be ready-only property...
        public Vector2 VelocityDirection = Vector2.One; // ...but instead, we optimize for speed, and sacrafice 8 bytes per entity
        /// <summary>
        /// Set by SetVelocity as the 2D speed plus MathUtil.Epsilon, and used as the divisor for
        /// VelocityDirection.
        /// </summary>
        public float VelocityMagnitude = 1;
        public float VelocityMagnitudeSquared = 1;

        /// <summary>
        /// Its CooldownRemaining is decreased by the frame time in TickGlobalCooldown with no lower
        /// bound in this class.
        /// </summary>
        public GlobalCooldownData GlobalCooldown = new GlobalCooldownData();

        public byte ConsecutiveSkippedPackets;
        /// <summary>
        /// Count of incoming update packets to ignore; LocalEffectRemoteUpdateSkip and
        /// RemoteEffectUpdateSkip only ever raise it to the larger of the old and new value.
        /// </summary>
        public byte ShouldSkipReadingNextUpdatePacket;

        /// <summary>
        /// Reset on Spawn and whenever ApplyAbruptImpulse moves the entity.
        /// </summary>
        public float TimeOfLastManuever = float.MinValue;

        public float CollisionRadiusMultiplier = 1f;
        public float ScaleMultiplier = 1f;

        public float Leadership = 1;
        public float Evasiveness = 1;
        /// <summary>
        /// Sequential index from EntityManager.EntityID assigned once in OneTimeInit; separate from
        /// UID, which is the networked identifier.
        /// </summary>
        public ushort ID;

        private ushort _UID;

        /// <summary>
        /// Used in GetLatency as the index into NetManager.ClockDeltas and in ApplyAbruptImpulse to
        /// tell whether target and applier belong to the same client.
        /// </summary>
        public int ClientID;

        #region Analytics
        public float TimeOfSpawn;
        public float TimeOfDeath;
        public float TimeOfHit;
        public float TimeOfLastKill;

        /// <summary>
        /// Created in Init; every damage call multiplies damage by each entry's directional
        /// multiplier in turn.
        /// </summary>
        public List<DirectionalShieldData> DirectionalShieldData;

        public ushort KillCount;
        public ushort StructuresDestroyed;
        public ushort ObjectsDestroyed;
        public ushort DeathCount;
        public int PlexGathered;

        /// <summary>
        /// Reset in Init and increased by the frame time at the end of each Update.
        /// </summary>
        public float Age;

        /// <summary>
        /// A MaxLives of 0 means unlimited lives: OnDeath never decrements LivesRemaining and
        /// RemovedFromGameOnDeath stays false.
        /// </summary>
        public byte MaxLives = 1;
        public byte LivesRemaining = 1;

        /// <summary>
        /// Grows only while ReadyForRemoval's conditions hold; removal happens once it passes
        /// MinTimeToRemove.
        /// </summary>
        public float ElapsedRemovalTime;
        public bool HasWrittenCreation; 
        #endregion

        /// <summary>
        /// Seconds an out-of-lives entity with nothing left attached must wait before
        /// ReadyForRemoval returns true.
        /// </summary>
        public static float MinTimeToRemove = 10;
        public static readonly float MaxBuffSpriteOutDuration = 3;

        /// <summary>
        /// Set by ResolveTeleport on a local entity only.
        /// </summary>
        public bool HasTeleportedSinceUpdate = false;

        //For spatial partitioning
        public List<Ushort2> PartitionIndices;

        /// <summary>
        /// Totals are credited to the root owner from RecurseToOwner, so damage by owned entities
        /// adds to the owner's figure.
        /// </summary>
        public float DamageDealt = 0;
        public float HealingDealt = 0;

        #region Consts

        public const bool DebugGeminiBeacons = false;
        public const bool DebugAbruptImpulses = false;

        public const float PositionCorrectionStiffness = 0.125f;

        public const float AlphaEaseStiffness = 0.02f;

        public const float CollisionRadiusMultiplierEaseSpeed = 0.0375f;

        public const float EngineRatioEaseSpeed = 0.1f;
        public const float DefaultAngularVelocityRatioEaseSpeed = 0.1825f;
        public const float AfterburnerRatioEaseSpeed = 0.05f;
        public const float SpaceBrakeRatioEaseSpeed = 0.075f;

        /// <summary>
        /// MinTargetDistance below works out to 2250 - 750 = 1500.
        /// </summary>
        protected const float MaxTargetDistance = 2250;
        protected const float MinTargetDistance = MaxTargetDistance - 750;

        protected const float TargetResetTime = .75f;
        /// <summary>
        /// IsTargetableBy refuses a target once the observer's stealth amount for it exceeds 0.375.
        /// </summary>
        protected const float TargetStealthThreshold = 0.375f;
        protected const float TargetLostStealthThreshold = 0.525f;

        /// <summary>
        /// IgnoredByAI is true for Priority below 0.01; GetCreationInfo also uses this value as the
        /// rounding step for Age.
        /// </summary>
        public const float PriorityIgnoreThreshold = 0.01f;

        /// <summary>
        /// Already a squared distance (2000 * 2000 = 4,000,000) so it can be compared with squared
        /// offsets without a square root.
        /// </summary>
        private const float EnvKillCreditRadius = 2000f * 2000f;

        /// <summary>
        /// Upper bound in seconds on the shield-down duration DoShieldPenetrationLogic applies.
        /// </summary>
        public const float MaxShieldPenetrationDuration = 5;

        public const float MinHostility = 0.001f;
        /// <summary>
        /// With MinHostility 0.001 this is 0.999.
        /// </summary>
        public const float MaxHostility = 1 - MinHostility;
        public const float HosilityPower = 3;

        /// <summary>
        /// OnKill grants the killed entity's rank times this, e.g. rank 3 gives 30 plex.
        /// </summary>
        public const ushort PlexPerRank = 10;

        /// <summary>
        /// When an entity already holds this many placed beacons, AttachGeminiBeaconTo drops the
        /// oldest before adding one.
        /// </summary>
        public const byte MaxBeacons = 4;

        /// <summary>
        /// StealthAmountOf returns this for a stealthed entity seen by itself, by an entity in the
        /// same ownership group or by an observer with no entry; at 0.3333 it is below
        /// TargetStealthThreshold 0.375.
        /// </summary>
        private const float FriendlyStealthConst = 0.3333f;

        /// <summary>
        /// Damage times this ratio is added to every enemy observer's stealth amount, so 150 damage
        /// lowers it by 0.5 before clamping to 0..1.
        /// </summary>
        protected const float StealthAdjustDamageRatio = -1 / 300f;

        private static InstanceBool<Ability> _abilityFilter;
        #endregion

        #region Ovrridables

        /// <summary>
        /// Called by Update instead of UpdateRemote when IsLocal is 1, including the frame a dead
        /// entity's UpdateDead reports it alive again.
        /// </summary>
        public abstract void UpdateLocal();

        public abstract void UpdateRemote();

        public virtual bool ShowWireframe
        {
            get { return false; }
        }

        public abstract void Draw();

        public abstract void DrawDepth();

        public abstract void DrawStealth();

        public abstract void SetHull(Hull hull);

        public abstract Entity Clone(BinaryReader reader);

        public abstract Entity CloneAsLocal();

        /// <summary>
        /// Setting true turns collision, targeting and stealth off with int.MinValue and stops
        /// stealth detection; setting false only clears the flag and leaves those fields as they
        /// are.
        /// </summary>
        public bool IsSuperEntity
        {
            get { return _IsSuperEntity; }
            set
            {
                if (value)
                {
                    CanCollide = int.MinValue;
                    IsTargetable = int.MinValue;
                    CanStealth = int.MinValue;
                    _IsSuperEntity = true;
                    DetectsStealth = 0;
                }
                else
                {
                    _IsSuperEntity = false;
                }
            }
        }

        public virtual bool IsPlayerControlled
        {
            get { return false; }
        }

        public virtual bool WasPlayerControlled { get { return false; } set { } }

        /// <summary>
        /// Plain wrapper over _TargetUID; subclasses may override, so write through this property
        /// rather than the field.
        /// </summary>
        public virtual ushort TargetUID
        {
            get { return _TargetUID; }
            set { _TargetUID = value; }
        }

        protected abstract void UpdatePoolLogic();

        /// <summary>
        /// Entities attached to a node cannot be moved by impulses or by UpdateState translation.
        /// </summary>
        public bool IsImmovable { get { return AttachNode != null; } }

        /// <summary>
        /// Three paths: an entity not yet in ClientManager.EByID applies the change directly
        /// without writing data; the host applies it and writes data; a client only sends a switch
        /// request when the type differs and leaves _Faction unchanged until told otherwise.
        /// </summary>
        public Faction Faction
        {
            get
            {
                return _Faction;
            }
            set
            {
                if (!ClientManager.EByID.ContainsKey(UID))
                {
                    AuthorativeFactionChange(value);
                    return;
                }
                if (ClientManager.IsHost)
                {
                    SetFactionLogic(_Faction, value, true);
                }
                else
                {
                    if (_Faction.Type != value.Type)
                    {
                        NetManager.WriteFactionSwitch(UID, value.Type);
                    }
                }
            }
        }

        public abstract Ray GetSurfaceRay();

        public abstract float GetApproximateVolume();

        public abstract float GetApproximateSurfaceArea();

        public abstract void ReadUpdatePacket(float estimatedLatency, float packetSendTime, float latency, bool readProjectileUpdate);

        public abstract void WriteCreationPacketWithoutHeader(BinaryWriter writer);

        public abstract void ReadCreationPacket(BinaryReader reader, ushort uid, int clientID);

        /// <summary>
        /// Setting a new UID calls SetUIDLogic with the old value so every stored reference to the
        /// old UID is rewritten.
        /// </summary>
        public ushort UID
        {
            get
            {
                return _UID;
            }
            set
            {
                var oldUID = _UID;
                _UID = value;

                SetUIDLogic(oldUID);
            }
        }

        /// <summary>
        /// With MaxLives 1 a single death sets LivesRemaining to 0 and this becomes true; with
        /// MaxLives 0 it stays false.
        /// </summary>
        public bool RemovedFromGameOnDeath
        {
            get { return MaxLives != 0 && LivesRemaining == 0; }
        }

        public virtual float Piloting { get { return .5f; } set { } }

        /// <summary>
        /// Stored on the statistics' Priority maximum so stat modifiers act on it like any other
        /// stat.
        /// </summary>
        public float Priority
        {
            get { return Statistics.Priority.Max; }
            set { Statistics.Priority.Max = value; }
        }

        public virtual bool DynamicHostility { get { return false; } set { } }

        public virtual float Hostility
        {
            get { return Statistics.Hostility.Max; }
            set { Statistics.Hostility.Max = value; }
        }

        public virtual string Name { get { return ""; } set { } }

        public virtual bool RemoveRequested { get { return false; } set { } }

        #endregion

        /// <summary>
        /// Must run before anything reads Statistics; registers the entity in
        /// EntityManager.Entities and assigns its sequential ID.
        /// </summary>
        protected void OneTimeInit()
        {
            ID = EntityManager.EntityID++;
            EntityManager.Entities.Add(this);
            Statistics = new Statistics();
        }

        /// <summary>
        /// A local entity takes a fresh UID here, and the UID setter runs SetUIDLogic; the
        /// OnSpawnPulse subscription made here is removed in OnDeath once out of lives or in
        /// Dispose.
        /// </summary>
        protected void Init()
        {
            if (IsLocal == 1)
            {
                UID = GetLocalUID();
            }

            Age = 0;
            DirectionalShieldData = new List<DirectionalShieldData>();

            PartitionIndices = new List<Ushort2>();

            EventManager.OnSpawnPulse += OnSpawnPulse;
        }

        /// <summary>
        /// Virtual so subclasses can choose how a local UID is allocated; the base asks
        /// ClientManager for an unused one.
        /// </summary>
        protected virtual ushort GetLocalUID()
        {
            return ClientManager.GetUnqiueEntityUID();
        }

        #region Update

        /// <summary>
        /// Dead entities first run UpdateDead, whose return value is Live, so an entity brought
        /// back to life during it gets its normal local or remote update in the same frame.
        /// </summary>
        public virtual void Update()
        {
            if (IsLocal == 1)
            {
                if (Live == 0)
                {
                    if (UpdateDead() == 1)
                    {
                        UpdateLocal();
                    }
                }
                else
                {
                    UpdateLocal();
                }
            }
            else
            {
                if (Live == 0)
                {
                    if (UpdateDead() == 1)
                    {
                        UpdateRemote();
                    }
                }
                else
                {
                    UpdateRemote();
                }
            }

            // Cells are rebuilt every frame so they follow movement; dead or non-colliding
            // entities are left out of the partitions entirely.
            RemoveFromPartitions();
            if (CanCollide == 1 && Live == 1)
            {
                AddToPartitions();
            }

            TickGlobalCooldown();
            Age += ClientManager.ElapsedGameTimeSeconds;
        }

        public virtual void TickGlobalCooldown()
        {
            GlobalCooldown.CooldownRemaining -= ClientManager.ElapsedGameTimeSeconds;
        }

        /// <summary>
        /// Keeps buffs, abilities and projectiles running while dead, then removes the entity
        /// through ClientManager once ReadyForRemoval agrees; returns Live so the caller knows
        /// whether to continue updating.
        /// </summary>
        public virtual int UpdateDead()
        {
            UpdateBuffs();
            UpdateAbilityLogic();
            UpdateActiveProjectileLifetimes();

            if (ReadyForRemoval())
            {
                ClientManager.RemoveEntity(this);
            }

            return Live;
        }

        /// <summary>
        /// Local copies run the authoritative ability logic, remote copies the mirroring logic.
        /// </summary>
        protected virtual void UpdateAbilityLogic()
        {
            if (IsLocal == 1)
            {
                foreach (var id in Abilities.Keys)
                {
                    Abilities[id].UpdateLocalAbilityLogic();
                }
            }
            else
            {
                foreach (var id in Abilities.Keys)
                {
                    Abilities[id].UpdateRemoteAbilityLogic();
                }
            }
        }

        /// <summary>
        /// Expired projectiles are gathered into ClientManager's shared key list first because
        /// removing from a Dictionary while enumerating its Keys throws; the list is then drained
        /// backwards, each projectile being removed from ClientManager under this entity's faction
        /// and from this dictionary.
        /// </summary>
        protected void UpdateActiveProjectileLifetimes()
        {
            foreach (var uid in ActiveProjectiles.Keys)
            {
                if (ActiveProjectiles[uid].ActiveProjectilesUpdate() == 0)
                {
                    ClientManager.KeysToRemoveUshort.Add(uid);
                }
            }

            for (var i = ClientManager.KeysToRemoveUshort.Count - 1; i >= 0; i--)
            {
                ClientManager.RemoveProjectile(Faction.Type, ActiveProjectiles[ClientManager.KeysToRemoveUshort[i]]);

                ActiveProjectiles.Remove(ClientManager.KeysToRemoveUshort[i]);
                ClientManager.KeysToRemoveUshort.RemoveAt(i);
            }
        }

        protected virtual void UpdateTargetLogic()
        {
        }

        protected virtual void UpdatePoolStateGraphics()
        {

        }

        /// <summary>
        /// Increments the nesting count and reports the new count with a +1 delta to listeners.
        /// </summary>
        public virtual void EnterStealth()
        {
            InStealth++;

            if (EventManager.OnStealthStateAdjust != null)
            {
                EventManager.OnStealthStateAdjust(UID, InStealth, 1);
            }
        }

        /// <summary>
        /// Only when the last stealth source ends does it play the uncloak emitter, scaled by the
        /// bounding radius, and set every enemy observer's amount to 0; listeners then get the new
        /// count with a -1 delta.
        /// </summary>
        public virtual void ExitStealth()
        {
            InStealth--;
            if (InStealth == 0)
            {
                var emitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic, 1, TempEmitterDataManager.UnCloak, Color.White, this, 1, 1);
                emitter.Emitter.SizeMultiplier = BoundingSphere.Radius;
                emitter.Emitter.ScaleMultiplier = BoundingSphere.Radius;
                emitter.Emitter.LifetimeMultiplier = 0.65f;

                SetStealthAmounts(0);
            }

            if (EventManager.OnStealthStateAdjust != null)
            {
                EventManager.OnStealthStateAdjust(UID, InStealth, -1);
            }
        }

        /// <summary>
        /// Clamps the value to 0..1, stores it as this entity's current stealth and writes it into
        /// every enemy observer that detects stealth; each of those observers must already hold an
        /// entry for this UID or the dictionary indexer throws.
        /// </summary>
        public void SetStealthAmounts(float setAmount)
        {
            if (!CapableOfStealth)
            {
                return;
            }
            setAmount = MathHelper.Clamp(setAmount, 0, 1);
            Statistics.Stealth.Current = setAmount;
            for (int i = 0; i < Faction.EnemyEntities.Count; i++)
            {
                for (int j = 0; j < Faction.EnemyEntities[i].Count; j++)
                {
                    if (Faction.EnemyEntities[i][j].DetectsStealth == 1)
                    {
                        Faction.EnemyEntities[i][j].StealthAmounts[UID].Amount = setAmount;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the entity is stealthed. Each detecting enemy observer's amount is
        /// shifted and clamped, e.g. 0.8 with -0.5 becomes 0.3, and 0.2 with -0.5 becomes 0.
        /// </summary>
        public void AdjustStealthAmounts(float adjustAmount)
        {
            if (!CapableOfStealth)
            {
                return;
            }
            if (InStealth > 0)
            {
                for (var i = 0; i < Faction.EnemyEntities.Count; i++)
                {
                    for (var j = 0; j < Faction.EnemyEntities[i].Count; j++)
                    {
                        if (Faction.EnemyEntities[i][j].DetectsStealth == 1)
                        {
                            Faction.EnemyEntities[i][j].StealthAmounts[UID].Amount += adjustAmount;
                            Faction.EnemyEntities[i][j].StealthAmounts[UID].Amount = MathHelper.Clamp(Faction.EnemyEntities[i][j].StealthAmounts[UID].Amount, 0, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Observer-side update: for each stealthed entity watched, a beacon target is forced to 0,
        /// a same-or-owned entity to 1, and others regenerate by the target's stealth regen scaled
        /// by its inverse heat ratio; a live observer then subtracts detection scaled by how
        /// directly it faces the target and by 1/distance. Example: detection 100, target straight
        /// ahead 400 units away, timeSmooth 1 gives 100 * 1 * (1/400) * 4 = 1.0 removed.
        /// </summary>
        public void UpdateStealthAmounts(float timeSmooth)
        {
            if (DetectsStealth == 1)
            {
                Vector2 dirToEnt;
                Entity e;
                ushort uid;

                float ooDist;
                foreach (var k in StealthAmounts.Keys)
                {
                    uid = k;
                    // Every key in StealthAmounts must still be in EByID, since this indexer
                    // throws for a missing UID.
                    e = ClientManager.EByID[uid];
                    if (e.InStealth > 0)
                    {
                        if (BeaconTargetUIDS.Contains(uid))
                        {
                            StealthAmounts[uid].Amount = 0;
                        }
                        else if (ClientManager.SameOrOwned(UID, uid))
                        {
                            StealthAmounts[uid].Amount = 1;
                        }
                        else
                        {
                            StealthAmounts[uid].Amount += e.Statistics.Stealth.AbsoluteRegen * e.Statistics.Stealth.AbsoluteRegenMultiplier * e.Statistics.Heat.InverseCurrentRatio * timeSmooth;
                            if (Live == 1)
                            {
                                dirToEnt.X = e.DisplayState.Position.X - DisplayState.Position.X;
                                dirToEnt.Y = e.DisplayState.Position.Z - DisplayState.Position.Z;

                                // Distance uses the X/Z display positions; the epsilon added to
                                // the length guards the division when both entities share a
                                // position.
                                ooDist = 1 / ((float)Math.Sqrt(dirToEnt.X * dirToEnt.X + dirToEnt.Y * dirToEnt.Y) + MathUtil.Epsilon);
                                dirToEnt.X *= ooDist;
                                dirToEnt.Y *= ooDist;

                                // The facing dot product is clamped to 0..1, so targets behind or
                                // beside the observer reduce nothing.
                                StealthAmounts[uid].Amount -= Statistics.StealthDetection.Max * MathHelper.Clamp(dirToEnt.X * DisplayState.FaceDirection.X + dirToEnt.Y * DisplayState.FaceDirection.Y, 0, 1) * ooDist * 4 * timeSmooth;
                            }
                            StealthAmounts[uid].Amount = MathHelper.Clamp(StealthAmounts[uid].Amount, 0, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1 whenever this observer does not detect stealth; otherwise 0 for an entity not
        /// stealthed, the stored amount for a stealthed enemy with an entry, and
        /// FriendlyStealthConst for a stealthed entity with no entry or in the same ownership
        /// group. The uid must be in EByID.
        /// </summary>
        public float StealthAmountOf(ushort uid)
        {
            var e = ClientManager.EByID[uid];
            if (DetectsStealth != 1)
            {
                return 1;
            }
            if (e.CapableOfStealth && e.InStealth > 0)
            {
                if (StealthAmounts.ContainsKey(e.UID) && !ClientManager.SameOrOwned(UID, uid))
                {
                    return StealthAmounts[e.UID].Amount;
                }
                return FriendlyStealthConst;
            }

            return 0;
        }

        /// <summary>
        /// Dictionary.Add throws if this observer already has an entry for the uid.
        /// </summary>
        public void AddStealthAmount(ushort uid, float amount)
        {
            StealthAmounts.Add(uid, new StealthAmount(amount));
        }

        /// <summary>
        /// Only observers that detect stealth and see the entity as an enemy drop the entry; the
        /// uid must still be in EByID.
        /// </summary>
        public void RemoveStealthAmount(ushort uid)
        {
            var e = ClientManager.EByID[uid];
            if (DetectsStealth == 1 && EntityIsEnemy(e))
            {
                StealthAmounts.Remove(uid);
            }
        }

        /// <summary>
        /// Assigns the other entity's dictionary reference, so both entities share one table
        /// afterwards and later changes through either show in both.
        /// </summary>
        public void CopyStealthAmountsFrom(Entity e)
        {
            StealthAmounts = e.StealthAmounts;
        }

        public void ClearStealthAmounts()
        {
            StealthAmounts.Clear();
        }

        #endregion

        #region Damage Calculations

        public virtual bool CheckAIDecoy(AIDecoy decoy)
        {
            return false;
        }

        /// <summary>
        /// Damage pipeline: scale by received and dealer multipliers, by each directional shield,
        /// then by the modify and death-prevent hooks; the shield absorbs ShieldAbsorb of the
        /// result and the rest hits hull. Example: 100 damage, received 1.2, dealer 1.5 gives 180;
        /// a 0.5 directional shield gives 90; absorb 0.75 sends 67.5 to the shield and 22.5
        /// straight to hull. Returns the full pre-split damage, not the hull damage.
        /// </summary>
        public virtual float DealDirectDamage(Ability ability, float damage, ushort damageDealerUID, Vector2 relativeHitPosition, bool playAudio = true)
        {
            if (Live == 0)
            {
                return 0f;
            }

            // Unshielded entities, or those with shielding disabled, take everything through the
            // hull-only path.
            if (CanShield < 1 || Shield == null)
            {
                return DealHullDamage(ability, damage, damageDealerUID, relativeHitPosition, playAudio);
            }

            var dirRelativeHitPosition = new Vector2();
            // Normalises the hit offset; the epsilon in the length guards the division for a zero
            // offset.
            float oo = 1 / (float)(Math.Sqrt(relativeHitPosition.X * relativeHitPosition.X + relativeHitPosition.Y * relativeHitPosition.Y) + MathUtil.Epsilon);
            dirRelativeHitPosition.X = relativeHitPosition.X * oo;
            dirRelativeHitPosition.Y = relativeHitPosition.Y * oo;

            // Self-damage skips the dealer's multiplier; any other dealer must still be in EByID.
            var realDamage = damage * Statistics.DamageRecievedMultiplier.Max * (damageDealerUID != UID ? ClientManager.EByID[damageDealerUID].Statistics.DamageDealtMultiplier.Max : 1f);

            for (var i = 0; i < DirectionalShieldData.Count; i++)
            {
                realDamage *= DirectionalShieldData[i].GetDirectionalDamageMultiplier(dirRelativeHitPosition);
            }

            if (EventManager.ModifyDirectDamage != null)
            {
                realDamage = EventManager.ModifyDirectDamage(ability, ref realDamage, damageDealerUID, UID, dirRelativeHitPosition);
            }

            // The death-prevent hook runs after the general modifier so it sees the final amount.
            if (EventManager.ModifyDamageDeathPrevent != null)
            {
                realDamage = EventManager.ModifyDamageDeathPrevent(ability, ref realDamage, damageDealerUID, UID, dirRelativeHitPosition);
            }

            LastHitterUID = damageDealerUID;

            TimeOfHit = ClientManager.TotalElapsedGameTimeSeconds;

            AdjustStealthAmounts(realDamage * StealthAdjustDamageRatio);

			var shieldRatio = MathHelper.Clamp(Statistics.ShieldAbsorb.Max, 0f, 1f);

            var damageDone = realDamage * (1f - shieldRatio);

			// The shield's returned overflow is added to the hull damage, so damage the shield
			// cannot hold still reaches the hull.
			if (Shield != null && realDamage > 0f)
			{
				damageDone += Shield.DealDamage(realDamage * shieldRatio, dirRelativeHitPosition, playAudio);
			}

            // Fraction of maximum hull taken, used as the sound's power ratio and to size the
            // rumble; 0.2 gives a 0.25 s rumble with slow strength 0.8.
            var percentDamage = damageDone / Statistics.Hull.Max;

            // Only the local copy lowers hull and can call OnDeath; remote copies only play the
            // hit sound.
            if (IsLocal == 1)
            {
                if (damageDone > 0f)
                {
                    if (playAudio)
                    {
                        AudioManager.PlaySound3D(SBType.Shot, "hullHit", ref DisplayState.Position).SetPowerRatio(percentDamage);
                    }
                    AddRumblePacket(percentDamage * 1.25f, percentDamage * 4, 0, 0, 0);
                }

                Statistics.Hull.Current -= damageDone;

                if (Statistics.Hull.Current <= 0)
                {
                    OnDeath();
                }
            }
            else
            {
                if (damageDone > 0f)
                {
                    if (playAudio)
                    {
                        AudioManager.PlaySound3D(SBType.Shot, "hullHit", ref DisplayState.Position).SetPowerRatio(percentDamage);
                    }
                }
            }

            if (EventManager.OnDealDirectDamage != null)
            {
                EventManager.OnDealDirectDamage(ability, realDamage, damageDealerUID, UID, dirRelativeHitPosition);
            }

            // Damage among the same ownership group is not credited; otherwise the root owner of
            // the dealer is credited with the full figure, shield portion included.
            if (!ClientManager.SameOrOwned(damageDealerUID, UID))
            {
                ClientManager.EByID[damageDealerUID].RecurseToOwner().DamageDealt += realDamage;
            }

            return realDamage;
        }

        /// <summary>
        /// Heals hull first, then shields, up to each stat's AbsoluteMax, and unlike damage it
        /// changes stats on remote copies too. Example: hull missing 30, shield missing 50, heal 60
        /// gives +30 hull then +30 shield and returns 60; heal 100 gives +30 and +50 and returns
        /// 80. The healer must be in EByID.
        /// </summary>
        public virtual float Heal(Ability ability, float healAmount, ushort healerUID, bool healHulls = true, bool healShields = true)
        {
            if (Live == 0)
            {
                return 0f;
            }

            if (EventManager.ModifyHealAmount != null)
            {
                healAmount = EventManager.ModifyHealAmount(ability, ref healAmount, healerUID, UID);
            }
            var missingHullHP = Statistics.Hull.AbsoluteMax - Statistics.Hull.Current;
            var missingShieldHP = Statistics.Shield.AbsoluteMax - Statistics.Shield.Current;
            float totalMissing = 0;
            if (healHulls)
            {
                totalMissing += missingHullHP;
            }
            if (healShields)
            {
                totalMissing += missingShieldHP;
            }
            float amtHealed = Math.Min(healAmount, totalMissing);
            if (healHulls)
            {
                Statistics.Hull.Current += Math.Min(missingHullHP, healAmount);
                // After this subtraction the remainder goes to shields only if positive, so a heal
                // no larger than the missing hull leaves shields untouched.
                healAmount -= missingHullHP;
            }
            if (healShields && healAmount > 0)
            {
                Statistics.Shield.Current += Math.Min(missingShieldHP, healAmount);
            }

            if (EventManager.OnHeal != null)
            {
                EventManager.OnHeal(ability, amtHealed, healerUID, UID);
            }

            var anc = ClientManager.EByID[healerUID].RecurseToOwner();
            anc.HealingDealt += amtHealed;

            return amtHealed;
        }

        /// <summary>
        /// Same scaling, hooks and crediting as DealDirectDamage but with no shield split: the
        /// whole scaled amount goes to hull, and DealDirectDamage delegates here when the entity
        /// has no usable shield.
        /// </summary>
        public virtual float DealHullDamage(Ability ability, float damage, ushort damageDealerUID, Vector2 relativeHitPosition, bool playAudio = true)
        {
            if (Live == 0)
            {
                return 0f;
            }

            var dir = new Vector2();
            float oo = 1 / (float)(Math.Sqrt(relativeHitPosition.X * relativeHitPosition.X + relativeHitPosition.Y * relativeHitPosition.Y) + MathUtil.Epsilon);
            dir.X = relativeHitPosition.X * oo;
            dir.Y = relativeHitPosition.Y * oo;

            var realDamage = damage * Statistics.DamageRecievedMultiplier.Max * (damageDealerUID != UID ? ClientManager.EByID[damageDealerUID].Statistics.DamageDealtMultiplier.Max : 1f);

            for (var i = 0; i < DirectionalShieldData.Count; i++)
            {
                realDamage *= DirectionalShieldData[i].GetDirectionalDamageMultiplier(dir);
            }

            if (EventManager.ModifyDirectDamage != null)
            {
                realDamage = EventManager.ModifyDirectDamage(ability, ref realDamage, damageDealerUID, UID, dir);
            }

            if (EventManager.ModifyDamageDeathPrevent != null)
            {
                realDamage = EventManager.ModifyDamageDeathPrevent(ability, ref realDamage, damageDealerUID, UID, dir);
            }

            LastHitterUID = damageDealerUID;

            TimeOfHit = ClientManager.TotalElapsedGameTimeSeconds;

            AdjustStealthAmounts(realDamage * StealthAdjustDamageRatio);

            var percentDamage = realDamage / Statistics.Hull.Max;
            if (IsLocal == 1)
            {
                if (realDamage > 0f)
                {
                    if (playAudio)
                    {
                        AudioManager.PlaySound3D(SBType.Shot, "hullHit", ref DisplayState.Position).SetPowerRatio(percentDamage);
                    }
                    AddRumblePacket(percentDamage * 1.25f, percentDamage * 4, 0, 0, 0);
                }

                Statistics.Hull.Current -= realDamage;

                if (Statistics.Hull.Current <= 0)
                {
                    OnDeath();
                }
            }
            else
            {
                if (realDamage > 0f)
                {
                    if (playAudio)
                    {
                        AudioManager.PlaySound3D(SBType.Shot,
                           "hullHit", ref DisplayState.Position).SetPowerRatio(percentDamage);
                    }
                }
            }

            if (EventManager.OnDealDirectDamage != null)
            {
                EventManager.OnDealDirectDamage(ability, realDamage, damageDealerUID, UID, dir);
            }

            if (!ClientManager.SameOrOwned(damageDealerUID, UID))
            {
                ClientManager.EByID[damageDealerUID].RecurseToOwner().DamageDealt += realDamage;
            }

            return realDamage;
        }

        /// <summary>
        /// Turns overflow damage into a shield-down duration: it is divided by Shield.Regen * 500 +
        /// 100 (at least 100), capped at 1, smoothstepped, square-rooted and scaled by 5 s. Example
        /// with regen 0 and 50 damage: 0.5 becomes 0.5 after smoothstep, sqrt gives 0.707, so 3.54
        /// s; 100 or more gives the full 5 s.
        /// </summary>
        public void DoShieldPenetrationLogic(float damageRemaining)
        {
            var percent = Math.Min(1, damageRemaining / Math.Max(Statistics.Shield.Regen * 500 + 100, 100));
            var dur = (3 - 2 * percent) * percent * percent; // smoothstep

            var sdur = (float)Math.Sqrt(dur) * MaxShieldPenetrationDuration;

            BuffManager.State_ShieldDown.Apply(UID, UID, sdur);
            BuffManager.S_ShieldDownRegenDebuff.Apply(UID, UID, sdur);

            if (EventManager.OnShieldPenetration != null)
            {
                EventManager.OnShieldPenetration(UID, LastHitterUID, sdur);
            }
        }

        /// <summary>
        /// Applies a raw stat change; the applier is null when its UID is absent, and hooks may
        /// rewrite the amount. Only the local copy changes the stat, but the event fires on every
        /// copy.
        /// </summary>
        public virtual void EffectStatistic(StatType stat, float amount, ushort applierUID, bool preventCriticalStates = false)
        {
            LastHitterUID = applierUID;

            Entity applier = null;
            if (ClientManager.EByID.Keys.Contains(applierUID))
            {
                applier = ClientManager.EByID[applierUID];
            }

            if (EventManager.ModifyEffectStatistic != null)
            {
                amount = EventManager.ModifyEffectStatistic(stat, this, applier, ref amount);
            }

            if (IsLocal == 1)
            {
                // Clamps keep hull at 1 or more and energy and heat at least 1 below AbsoluteMax;
                // e.g. hull 40 with -100 becomes -39, leaving 1 hull.
                if (preventCriticalStates)
                {
                    switch (stat)
                    {
                        case StatType.Hull: amount = Math.Max(amount, -Statistics.Hull.Current + 1); break;
                        case StatType.Energy: amount = Math.Min(amount, Statistics.Energy.AbsoluteMax - Statistics.Energy.Current - 1); break;
                        case StatType.Heat: amount = Math.Min(amount, Statistics.Heat.AbsoluteMax - Statistics.Heat.Current - 1); break;
                    }
                }
                Statistics.Stats[(int) stat].Current += amount;
            }

            if (EventManager.OnEffectStatistic != null)
            {
                EventManager.OnEffectStatistic(stat, this, applier, amount);
            }
        }

        /// <summary>
        /// Hull and shield gains go through Heal so they respect AbsoluteMax and credit the healer;
        /// the shield case passes healHulls false and keeps the default healShields true. Other
        /// stats use EffectStatistic.
        /// </summary>
        public virtual void SmartEffectStatistic(Ability ability, StatType stat, float amount, ushort applierUID, bool preventCriticalStates = false)
        {
            switch (stat)
            {
                case StatType.Hull:
                    Heal(ability, amount, applierUID, true, false);
                    break;
                case StatType.Shield:
                    Heal(ability, amount, applierUID, false);
                    break;
                default:
                    EffectStatistic(stat, amount, applierUID, preventCriticalStates);
                    break;
            }
        }

        /// <summary>
        /// Order matters: partitions and lives update first, kill credit is resolved before the
        /// OnDeath event so listeners see the final killer, the death packet is written before
        /// stats drop to their minimums, then owned entities are killed. Called directly it runs
        /// even on a dead entity; Kill guards against that.
        /// </summary>
        public virtual void OnDeath(bool forcePacket = false)
        {
            RemoveFromPartitions();
            if (MaxLives != 0)
            {
                LivesRemaining--;
            }

            if (RemovedFromGameOnDeath)
            {
                // Out of lives, the entity stops listening for respawn pulses.
                EventManager.OnSpawnPulse -= OnSpawnPulse;
            }

            TimeOfDeath = ClientManager.TotalElapsedGameTimeSeconds;

            Live = 0;
            ShouldDraw = 0;

            LastHitterUIDSpecialCaseLogic();

            if (EventManager.OnDeath != null)
            {
                // LastHitterUIDSpecialCaseLogic falls back to this entity's own UID whenever the
                // recorded hitter is missing from EByID, so this lookup finds an entry as long as
                // this entity is registered.
                EventManager.OnDeath(this, ClientManager.EByID[LastHitterUID]);
            }

            if (ReferenceEquals(this, ClientManager.LocalShip))
            {
                PostProcessManager.PlayDeathPostProcess(this);
                AudioManager.ReverbMix.AddDelta(new PD_Lerp(0, 1, 0, 0, 3));
                AddRumblePacket(3.00f, 1, 1, 0, 0);
            }

            if (ActiveChargingAbility != null)
            {
                ActiveChargingAbility.StopCharging();
            }

            ClearAttachedGeminiBeacons();
            ClearOwnedGeminiBeacons();

            // forcePacket lets a remote copy announce the death as well.
            if (IsLocal == 1 || forcePacket)
            {
                WriteDeathPacket(NetManager.Writer);
            }

            Statistics.Shield.Current = Statistics.Shield.Min;
            Statistics.Hull.Current = Statistics.Hull.Min;
            Statistics.Heat.Current = Statistics.Heat.Min;
            Statistics.Energy.Current = Statistics.Energy.Min;

            KillActiveEntities();

            DoPowerUpDropLogic();

            PositionCorrection.X = 0;
            PositionCorrection.Y = 0;
        }

        /// <summary>
        /// Only a live entity goes through OnDeath, so repeated kills do not decrement lives twice.
        /// </summary>
        public virtual void Kill(bool forcePacket = false)
        {
            if (Live == 1)
            {
                OnDeath(forcePacket);
            }
        }

        /// <summary>
        /// Each owned entity is given this entity as its last hitter before being killed; Kill
        /// ignores those already dead.
        /// </summary>
        public virtual void KillActiveEntities()
        {
            Entity activeEntity;
            // going backwards helps prevent a deleted-during faux infinite loop 
            for (var i = ActiveEntityUIDs.Count - 1; i >= 0; i--)
            {
                activeEntity = ClientManager.EByID[ActiveEntityUIDs[i]];
                activeEntity.LastHitterUID = UID;
                activeEntity.Kill();
            }
        }

        /// <summary>
        /// When death was self-inflicted by an unowned entity, caused by an unknown UID or by a
        /// world object, credit moves to the nearest live manned enemy outside this entity's
        /// ownership group within 2000 units. Example: such enemies at 1500 and 1800 units give
        /// credit to the first; if the nearest is at 2100, credit stays on this entity's own UID.
        /// </summary>
        public virtual void LastHitterUIDSpecialCaseLogic()
        {
            if ((LastHitterUID == UID && UIDofOwner == 0) || !ClientManager.EByID.ContainsKey(LastHitterUID) ||
                (ClientManager.EByID[LastHitterUID].GetArchetype() == Archetype.WObject))
            {
                LastHitterUID = UID;

                Entity closest = null;
                Entity e;
                var worthyOfCredit = EnvKillCreditRadius;
                var dir = new Vector2();
                float distSquare;

                for (var i = 0; i < Faction.EnemyEntities.Count; i++)
                {
                    for (var j = 0; j < Faction.EnemyEntities[i].Count; j++)
                    {
                        e = Faction.EnemyEntities[i][j];

                        if (e.Live == 0 || !e.IsManned() || ClientManager.SameOrOwned(UID, e.UID))
                        {
                            continue;
                        }

                        dir.X = Position2D.X - e.Position2D.X;
                        dir.Y = Position2D.Y - e.Position2D.Y;

                        distSquare = (dir.X * dir.X) + (dir.Y * dir.Y);

                        if (distSquare < worthyOfCredit)
                        {
                            worthyOfCredit = distSquare;
                            closest = e;
                        }
                    }
                }

                if (closest != null)
                {
                    if (closest.UIDofOwner == 0)
                    {
                        LastHitterUID = closest.UID;
                    }
                    else
                    {
                        LastHitterUID = closest.UIDofOwner;
                    }
                }
            }
        }

        public virtual void DoDeathMedia()
        {

        }

        public virtual void DoPowerUpDropLogic()
        {
        }
        #endregion

        #region Spawn Logic
        /// <summary>
        /// Respawns only a local, dead entity of the pulsed faction that still has lives; a uid of
        /// 0 addresses every such entity, otherwise only the one matching.
        /// </summary>
        public virtual void OnSpawnPulse(FactionType faction, ushort uid)
        {
            if (FactionTypeEqualityComparer.Default.Equals(Faction.Type, faction) &&
                IsLocal == 1 && Live != 1 && !RemovedFromGameOnDeath &&
                (uid == 0 || uid == UID))
            {
                Spawn(true, true);
            }
        }

        /// <summary>
        /// Resets rotation and velocity, picks a position, then copies SimulationState into
        /// DisplayState and PreviousState so no smoothing runs from the death spot. The spawn
        /// packet is written before stats and payloads refill.
        /// </summary>
        public virtual void Spawn(bool writePacket, bool spawnAtNearestSpawnPoint = true, bool doMedia = true)
        {
            TimeOfSpawn = (float)ClientManager.TotalElapsedGameTimeSeconds;

            Live = 1;

            XRotation = 0;
            ZRotation = 0;
            SimulationState.Velocity = Vector3.Zero;

            // Only unowned, non-super entities are moved to a spawn point; owned ones keep the
            // position they were given.
            if (!IsSuperEntity && UIDofOwner == 0)
            {
                if (spawnAtNearestSpawnPoint)
                {
                    SimulationState.Position = ClientManager.GetNearestSpawnLocation(this);
                }
            }
            // Non-super entities are pushed out of overlaps, and the corrected point is written
            // back to the X/Z simulation position.
            if (!IsSuperEntity)
            {
                Position2D = ClientManager.CorrectEntityCollisions(this, ClientManager.CorrectCollisionForward);
                SimulationState.Position.X = Position2D.X;
                SimulationState.Position.Z = Position2D.Y;
            }
            else
            {
                Position2D.X = SimulationState.Position.X;
                Position2D.Y = SimulationState.Position.Z;
            }
            // Facing uses (cos r, sin(-r)), the convention of UpdateState and LookAt; r = 0 faces
            // +X and r = pi/2 faces (0, -1).
            SimulationState.FaceDirection.X = (float)Math.Cos(SimulationState.Rotation);
            SimulationState.FaceDirection.Y = (float)Math.Sin(-SimulationState.Rotation);
            SimulationState.SetToNoInput();
            DisplayState = SimulationState;

            PreviousState = SimulationState;

            if (Shield != null)
            {
                Shield.Reset();
            }

            if (writePacket)
            {
                WriteSpawnPacket();
            }

            Statistics.Shield.Current = Statistics.Shield.Max;
            Statistics.Hull.Current = Statistics.Hull.Max;
            Statistics.Energy.Current = Statistics.Energy.Max;
            Statistics.Heat.Current = Statistics.Heat.Min;
            Statistics.Heat.ReachedMax = 0;
            Statistics.Energy.ReachedMax = 0;

            PayloadAdjust(1f);

            if (EventManager.OnSpawn != null)
            {
                EventManager.OnSpawn(UID);
            }

            TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;

            BoundingSphere.Center = SimulationState.Position;
            CollisionSphere.Center = SimulationState.Position;
        }

        #endregion

        #region Other

        /// <summary>
        /// Converts a world direction into a frame relative to the current facing, X being the dot
        /// product and Y the cross term. Facing (0, 1) with direction (0, 1) gives (1, 0); facing
        /// (1, 0) with direction (0, 1) gives (0, -1). The new entry starts multiplying damage at
        /// once.
        /// </summary>
        public DirectionalShieldData AddDirectionalShielding(float damageMultiplier, Vector2 direction, float directionalPower = 1, bool fadeDamageMultiplierOverLifetime = false)
        {
            var take = new Vector2();
            take.X = direction.X * SimulationState.FaceDirection.X + direction.Y * SimulationState.FaceDirection.Y;
            take.Y = direction.X * SimulationState.FaceDirection.Y - direction.Y * SimulationState.FaceDirection.X;

            var c = new DirectionalShieldData(damageMultiplier, take, directionalPower, fadeDamageMultiplierOverLifetime);
            DirectionalShieldData.Add(c);

            return c;
        }

        /// <summary>
        /// Only enemy kills outside the ownership group count, credited to the root owner: manned
        /// kills raise KillCount and TimeOfLastKill, attached non-manned kills raise
        /// StructuresDestroyed, world objects raise ObjectsDestroyed. Every counted enemy kill also
        /// grants rank times PlexPerRank.
        /// </summary>
        public virtual void OnKill(Entity killed)
        {
            if (EntityIsEnemySmart(killed))
            {
                var owner = RecurseToOwner();
                if (!killed.IsWObject)
                {
                    if (killed.IsManned())
                    {
                        owner.KillCount++;
                        owner.TimeOfLastKill = (float)ClientManager.TotalElapsedGameTimeSeconds;
                    }
                    else if (killed.IsAttached)
                    {
                        owner.StructuresDestroyed++;
                    }
                }
                else
                {
                    owner.ObjectsDestroyed++;
                }
                owner.GrantPlex((ushort)(killed.GetRank() * PlexPerRank));
            }
        }

        public virtual void SetPlayerTarget(ushort targetUID, bool wasAutoTarget = false)
        {

        }

        /// <summary>
        /// Lose the target
        /// </summary>
        protected virtual void OnTargetLost()
        {
            TargetUID = 0;
        }

        /// <summary>
        /// Requires targetable, alive, outside the targeter's ownership group and a stealth amount
        /// no higher than 0.375 as seen by the targeter.
        /// </summary>
        public bool IsTargetableBy(Entity targeter)
        {
            return (IsTargetable >= 1 && Live == 1 && !ClientManager.SameOrOwned(UID, targeter.UID) && targeter.StealthAmountOf(UID) <= TargetStealthThreshold);
        }

        /// <summary>
        /// TargetUID 0 means no target; the target must still be registered and pass IsTargetableBy
        /// from this entity's view.
        /// </summary>
        public bool HasValidTarget()
        {
            return (TargetUID != 0 && ClientManager.EByID.Keys.Contains(TargetUID) && ClientManager.EByID[TargetUID].IsTargetableBy(this));
        }

        #endregion

        #region Utilities
        public virtual bool Equip(Equipment equipment, int equipNodeIndex = -1)
        {
            return false;
        }

        /// <summary>
        /// Stores a Clone of the given shield and points that copy's Owner back to this entity.
        /// </summary>
        public void EquipShield(Shield shield)
        {
            Shield = (Shield)shield.Clone();
            Shield.Owner = this;
        }

        public virtual void AutoEquip(bool isSage = false, bool isVeteran = false)
        {
        }

        public virtual void AddRumblePacket(float duration, float slowInit, float fastInit, float slowEnd, float fastEnd, int controllerIndex = 0) { }

        /// <summary>
        /// A repeat add raises MaxPayload by BasePayload, e.g. base 2 goes 2, 4, 6 with each copy,
        /// and mirrors it into a charging ability's modified ability; a first add stores a clone
        /// whose charging variant gets this owner and the payload values.
        /// </summary>
        public virtual void AddAbility(Ability ability)
        {
            if (Abilities.Keys.Contains(ability.ID))
            {
                Abilities[ability.ID].MaxPayload += Abilities[ability.ID].BasePayload;
                if (Abilities[ability.ID].IsChargingAbility)
                    (Abilities[ability.ID] as ChargingAbility).ModifiedAbility.MaxPayload = Abilities[ability.ID].MaxPayload;
                return;
            }
            AbilityManager.CurrentEntityUID = UID;
            var ab = ability.Clone();
            if (ab.IsChargingAbility)
            {
                (ab as ChargingAbility).ModifiedAbility.OwnerUID = UID;
                (ab as ChargingAbility).ModifiedAbility.MaxPayload = ab.MaxPayload;
                (ab as ChargingAbility).ModifiedAbility.BasePayload = ab.BasePayload;
            }

            Abilities.Add(ab.ID, ab);
        }

        /// <summary>
        /// Undoes AddAbility: each removal subtracts BasePayload and the ability is disposed and
        /// removed once MaxPayload reaches 0, e.g. 4 with base 2 survives one removal and goes on
        /// the second. Abilities with BasePayload 0 are removed at once.
        /// </summary>
        public virtual void RemoveAbility(Ability ability)
        {
            if (Abilities.Keys.Contains(ability.ID))
            {
                if (ability.BasePayload != 0)
                {
                    Abilities[ability.ID].MaxPayload -= Abilities[ability.ID].BasePayload;
                    if (Abilities[ability.ID].IsChargingAbility)
                        (Abilities[ability.ID] as ChargingAbility).ModifiedAbility.MaxPayload = Abilities[ability.ID].MaxPayload;
                    if (Abilities[ability.ID].MaxPayload == 0)
                    {
                        Abilities[ability.ID].Dispose();
                        Abilities.Remove(ability.ID);
                    }
                }
                else
                {
                    Abilities[ability.ID].Dispose();
                    Abilities.Remove(ability.ID);
                }
            }
        }

        /// <summary>
        /// Tears the entity down: abilities disposed, projectiles force-killed, beacons in both
        /// directions cleared, buffs unapplied, respawn subscription dropped, and projectiles and
        /// entities owned by this UID removed from ClientManager.
        /// </summary>
        public virtual void Dispose()
        {
            Live = 0;

            foreach (var id in Abilities.Keys)
            {
                Abilities[id].Dispose();
            }

            foreach (var uid in ActiveProjectiles.Keys)
            {
                ActiveProjectiles[uid].ForcedKill();
            }

            ClearAttachedGeminiBeacons();
            ClearOwnedGeminiBeacons();

            RemoveAllBuffs();
            RemoveAllDebuffs();

            Buffs.Clear();
            Debuffs.Clear();

            EventManager.OnSpawnPulse -= OnSpawnPulse;

            RemoveFromPartitions();
            ClientManager.RemoveAllProjectilesOwnedBy(UID);
            ClientManager.RemoveAllEntitiesOwnedBy(UID);
        }

        /// <summary>
        /// Repoints every stored reference from oldUID to the current UID: own abilities, owned
        /// entities, projectiles and the buffs applied to this entity, then buffs and debuffs owned
        /// by oldUID on every registered entity, and active fields. Every UID in ActiveEntityUIDs
        /// must be registered.
        /// </summary>
        public virtual void SetUIDLogic(ushort oldUID)
        {
            foreach (var id in Abilities.Keys)
            {
                Abilities[id].OwnerUID = UID;

                if (Abilities[id].IsChargingAbility)
                {
                    (Abilities[id] as ChargingAbility).ModifiedAbility.OwnerUID = UID;
                }
            }

            for (var i = 0; i < ActiveEntityUIDs.Count; i++)
            {
                ClientManager.EByID[ActiveEntityUIDs[i]].UIDofOwner = UID;
            }

            foreach (var uid in ActiveProjectiles.Keys)
            {
                ActiveProjectiles[uid].OwnerUID = UID;
            }

            for (var i = 0; i < Debuffs.Count; i++)
            {
                Debuffs[i].EffectedEntityUID = UID;
            }

            for (var i = 0; i < Buffs.Count; i++)
            {
                Buffs[i].EffectedEntityUID = UID;
            }

            Entity e;
            //replace old uid usages like with gimini beacons
            foreach (var k in ClientManager.EByID.Keys)
            {
                e = ClientManager.EByID[k];
                for (var i = 0; i < e.Buffs.Count; i++)
                {
                    if (e.Buffs[i].OwnerUID == oldUID)
                    {
                        e.Buffs[i].OwnerUID = UID;
                    }
                }
                for (var i = 0; i < e.Debuffs.Count; i++)
                {
                    if (e.Debuffs[i].OwnerUID == oldUID)
                    {
                        e.Debuffs[i].OwnerUID = UID;
                    }
                }
            }

            for (var node = ClientManager.ActiveFields.First; node != null; node = node.Next)
            {
                if (node.Value.OwnerUID == oldUID)
                    node.Value.OwnerUID = UID;
            }
        }

        /// <summary>
        /// A UID already in the list is ignored. An already registered entity only has its HUD bar
        /// reset, as enemy or friendly relative to the local ship, so ClientManager.LocalShip must
        /// be set; an unregistered one is added to ClientManager only when asked.
        /// </summary>
        public virtual void AddActiveEntity(Entity entity, bool addEntityToClientManager, bool forceLocalControl = false)
        {
            if (ActiveEntityUIDs.Contains(entity.UID))
                return;

            entity.UIDofOwner = UID;

            if (ClientManager.EByID.ContainsKey(entity.UID))
            {
                if (ClientManager.LocalShip.EntityIsEnemySmart(entity))
                {
                    HudMainScreen.ResetEnemyHealthBar(entity);
                }
                else
                {
                    HudMainScreen.ResetHealthBar(entity);
                }
            }
            else if (addEntityToClientManager)
            {
                ClientManager.AddEntity(entity, true, forceLocalControl);
            }

            ActiveEntityUIDs.Add(entity.UID);

            if (EventManager.OnActiveEntityAdd != null)
            {
                EventManager.OnActiveEntityAdd(UID, entity.UID);
            }
        }

        /// <summary>
        /// Every owned UID must be in EByID, since the indexer is used without a check.
        /// </summary>
        public int GetNumberLiveActiveEntities()
        {
            var counter = 0;
            for (var i = 0; i < ActiveEntityUIDs.Count; i++)
            {
                if (ClientManager.EByID[ActiveEntityUIDs[i]].Live == 1)
                {
                    counter++;
                }
            }
            return counter;
        }

        /// <summary>
        /// GetHull must return a hull here; the base class returns null. Nodes whose attached UID
        /// is unregistered are not counted.
        /// </summary>
        public int GetNumberLiveAttachedEntities()
        {
            var counter = 0;
            var hull = GetHull();
            foreach (var node in hull.EntityAttachNodes.Values)
            {
                if (ClientManager.EByID.ContainsKey(node.AttachedUID) && ClientManager.EByID[node.AttachedUID].Live == 1)
                {
                    counter++;
                }
            }
            return counter;
        }

        public virtual void SetFactionLogic(Faction oldFaction, Faction newFaction, bool writeData)
        {
            ClientManager.SwitchEntityFaction(this, oldFaction, newFaction, writeData);
        }

        /// <summary>
        /// Skips the registration and host checks of the Faction setter and applies the change
        /// directly.
        /// </summary>
        public void AuthorativeFactionChange(Faction newFaction, bool shouldWriteData = false)
        {
            SetFactionLogic(Faction, newFaction, shouldWriteData);
        }

        protected virtual void SetAimGuideColorToFaction(Faction faction)
        {
        }

        /// <summary>
        /// Adds MaxPayload * ratio rounded to the nearest whole number, then clamps to
        /// 0..MaxPayload; with max 5 and ratio 0.5, 2.5 + 0.5 gives 3. The charging variant is
        /// clamped from the parent's count, so it ends equal to the parent's.
        /// </summary>
        public virtual void PayloadAdjust(float reloadRatio)
        {
            foreach (var id in Abilities.Keys)
            {
                Abilities[id].CurrentPayload += (byte) (Abilities[id].MaxPayload * reloadRatio + 0.5f);
                Abilities[id].CurrentPayload = (byte) MathHelper.Clamp(Abilities[id].CurrentPayload, 0, Abilities[id].MaxPayload);
                if (Abilities[id].IsChargingAbility)
                {
                    (Abilities[id] as ChargingAbility).ModifiedAbility.CurrentPayload += (byte)(Abilities[id].MaxPayload * reloadRatio + 0.5f);
                    (Abilities[id] as ChargingAbility).ModifiedAbility.CurrentPayload = (byte)MathHelper.Clamp(Abilities[id].CurrentPayload, 0, Abilities[id].MaxPayload);
                }
            }
        }

        /// <summary>
        /// Disable and shield-down last for ReloadTime minus the given latency, so a remote copy
        /// finishes when the sender does; energy is refilled at once.
        /// </summary>
        public void Reload(float latency) 
        {
            BuffManager.State_Disable.Apply(UID, UID, Statistics.ReloadTime.Max - latency);
            BuffManager.State_ShieldDown.Apply(UID, UID, Statistics.ReloadTime.Max - latency);
            Statistics.Energy.Current = Statistics.Energy.Max;
        }

        public virtual byte GetRank() { return 1; }

        ///<summary>
        /// Used to inform livers of this entity's rank (if applicable)
        ///</summary>
        public virtual void SetRank(byte rank)
        {

        }

        /// <summary>
        /// The base archetype is a world object, so entities that do not override this count as
        /// WObject for kill credit and counting.
        /// </summary>
        public virtual Archetype GetArchetype()
        {
            return Archetype.WObject;
        }

        /// <summary>
        /// Compares the archetype's numeric value with 6, the same test IsManned uses.
        /// </summary>
        public bool IsPlayableArchetype()
        {
            return (byte)GetArchetype() < 6;
        }

        public bool IsWObject
        {
            get { return GetArchetype() == Archetype.WObject; }
        }

        /// <summary>
        /// Reads the Priority statistic, so lowering it below 0.01 removes the entity from AI
        /// consideration.
        /// </summary>
        public bool IgnoredByAI { get { return Priority < PriorityIgnoreThreshold; } }

        public virtual void AttachEntity(Entity entity, string nodeName, bool addToClient = false)
        {
            if (EventManager.OnEntityAttached != null)
            {
                EventManager.OnEntityAttached(this, nodeName, entity);
            }
        }

        public virtual void HasBeenAttachedTo(EntityAttachNode node)
        {

        }

        public virtual Entity GetAttachedEntity(string nodeName)
        {
            return null;
        }

        public virtual void AbilityActivated(Ability ability) { }

        /// <summary>
        /// Informs the entity of the finished path. The entity may become the new owner of this path.
        /// </summary>
        public virtual void SetPath(Path path) { }

        /// <summary>
        /// Informs the entity of a dynamic collision. This can be used to
        /// tell a finished path or dynamic movement code the new path to go.
        /// </summary>
        public virtual void OnDynamicCollision(Obstacle o) { }

        /// <summary>
        /// The sprite alpha target is 1 normally, 1 minus current stealth while stealthed (0.7
        /// stealth gives 0.3), and 0 while untargetable. Lists are walked backwards so finished
        /// entries can be removed in place.
        /// </summary>
        protected void UpdateBuffs()
        {
            // If the entity becomes stealthy or untargetable, fade the buff sprites.
            float targetAlpha = 1;
            if (InStealth > 0)
            {
                targetAlpha = MathHelper.Clamp(1 - Statistics.Stealth.Current, 0, 1);
            }
            if (IsTargetable < 1)
            {
                targetAlpha = 0;
            }
            MathUtil.Ease(ref _buffAlpha, targetAlpha, ClientManager.VelocityEaseTS);

            Buff buff;
            for (int i = Buffs.Count - 1; i >= 0; i--)
            {
                buff = Buffs[i];
                // Sprite alpha is only rewritten while the eased value differs from 1.
                if (_buffAlpha != 1 && buff.Sprite != null && buff.Sprite.Live)
                {
                    buff.Sprite.LiveTransition.Alpha = (byte)(buff.InitialSpriteAlpha * _buffAlpha);
                }

                if (buff.Update() == 0)
                {
                    Buffs.RemoveAt(i);
                }
            }
            for (int i = Debuffs.Count - 1; i >= 0; i--)
            {
                if (Debuffs[i].Update() == 0)
                {
                    Debuffs.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Scans from the end of the list, skips entries already unapplied, and stops after
        /// numToRemove; returns how many were unapplied. Entries are not removed from the list
        /// here.
        /// </summary>
        public int RemoveBuffsByType(BuffType buffType, int numToRemove = 99999)
        {
            int removed = 0;
            for (int i = Buffs.Count - 1; i >= 0; i--)
            {
                if (removed >= numToRemove)
                {
                    break;
                }
                if (Buffs[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (!Buffs[i].BuffTypes.Contains(buffType))
                {
                    continue;
                }

                Buffs[i].Unapply();
                removed++;
            }
            return removed;
        }

        public int RemoveDebuffsByType(BuffType buffType, int numToRemove = 99999)
        {
            int removed = 0;
            for (int i = Debuffs.Count - 1; i >= 0; i--)
            {
                if (removed >= numToRemove)
                {
                    break;
                }
                if (Debuffs[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (!Debuffs[i].BuffTypes.Contains(buffType))
                {
                    continue;
                }

                Debuffs[i].Unapply();
                removed++;
            }
            return removed;
        }

        public void RemoveAllBuffs()
        {
            for (int i = Buffs.Count - 1; i >= 0; i--)
            {
                Buffs[i].Unapply();
            }
        }

        public void RemoveAllDebuffs()
        {
            for (int i = Debuffs.Count - 1; i >= 0; i--)
            {
                Debuffs[i].Unapply();
            }
        }

        /// <summary>
        /// An ownerUID of 0 matches buffs from any owner.
        /// </summary>
        public int RemoveBuffsByID(ushort ID, int numToRemove = 99999, ushort ownerUID = 0)
        {
            int removed = 0;
            for (int i = Buffs.Count - 1; i >= 0; i--)
            {
                if (removed >= numToRemove)
                {
                    break;
                }
                if (Buffs[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (Buffs[i].ID != ID)
                {
                    continue;
                }
                if (ownerUID != 0 && Buffs[i].OwnerUID != ownerUID)
                {
                    continue;
                }

                Buffs[i].Unapply();
                removed++;
            }
            return removed;
        }

        public int RemoveDebuffsByID(ushort ID, int numToRemove = 99999, ushort ownerUID = 0)
        {
            int removed = 0;
            for (int i = Debuffs.Count - 1; i >= 0; i--)
            {
                if (removed >= numToRemove)
                {
                    break;
                }
                if (Debuffs[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (Debuffs[i].ID != ID)
                {
                    continue;
                }
                if (ownerUID != 0 && Debuffs[i].OwnerUID != ownerUID)
                {
                    continue;
                }

                Debuffs[i].Unapply();
                removed++;
            }
            return removed;
        }

        /// <summary>
        /// True while the entity carries the invulnerability buff. Setting it applies that buff
        /// with no end, or removes every stack of it.
        /// </summary>
        public bool IsInvincible
        {
            get { return GetNumberOfBuffsByID(BuffManager.E_Invulnerability.ID) > 0; }
            set { if (value) BuffManager.E_Invulnerability.Apply(UID, UID, float.MaxValue); else RemoveBuffsByID(BuffManager.E_Invulnerability.ID); }
        }

        /// <summary>
        /// Keeps the entity from firing for the rest of its life: applies the disarm state with no
        /// end.
        /// </summary>
        public void KeepWeaponsSheathed()
        {
            BuffManager.State_Disarm.Apply(UID, UID, float.MaxValue);
        }

        /// <summary>
        /// Counts live entries only; an ownerUID of 0 counts every owner.
        /// </summary>
        public int GetNumberOfBuffsByID(ushort ID, ushort ownerUID = 0)
        {
            int counted = 0;
            for (int i = Buffs.Count - 1; i >= 0; i--)
            {
                if (Buffs[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (Buffs[i].ID != ID)
                {
                    continue;
                }
                if (ownerUID != 0 && Buffs[i].OwnerUID != ownerUID)
                {
                    continue;
                }

                counted++;
            }
            return counted;
        }

        public int GetNumberOfDebuffsByID(ushort ID, ushort ownerUID = 0)
        {
            int counted = 0;
            for (int i = Debuffs.Count - 1; i >= 0; i--)
            {
                if (Debuffs[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (Debuffs[i].ID != ID)
                {
                    continue;
                }
                if (ownerUID != 0 && Debuffs[i].OwnerUID != ownerUID)
                {
                    continue;
                }

                counted++;
            }
            return counted;
        }

        /// <summary>
        /// True on the first live debuff with this ID, whatever its owner.
        /// </summary>
        public bool HasDebuff(ushort id)
        {
            for (int i = 0; i < Debuffs.Count; i++)
            {
                if (Debuffs[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (Debuffs[i].ID != id)
                {
                    continue;
                }

                return true;
            }
            return false;
        }

        public bool HasDebuff(ushort id, ushort ownerUID)
        {
            for (int i = 0; i < Debuffs.Count; i++)
            {
                if (Debuffs[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (Debuffs[i].ID != id)
                {
                    continue;
                }
                if (Debuffs[i].OwnerUID != ownerUID)
                {
                    continue;
                }

                return true;
            }
            return false;
        }

        public int GetNumberOfBuffsByType(BuffType buffType)
        {
            int counted = 0;
            for (int i = 0; i < Buffs.Count; i++)
            {
                if (Buffs[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (!Buffs[i].BuffTypes.Contains(buffType))
                {
                    continue;
                }

                counted++;
            }
            return counted;
        }

        public int GetNumberOfDebuffsByType(BuffType buffType)
        {
            int counted = 0;
            for (int i = 0; i < Debuffs.Count; i++)
            {
                if (Debuffs[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (!Debuffs[i].BuffTypes.Contains(buffType))
                {
                    continue;
                }

                counted++;
            }
            return counted;
        }

        /// <summary>
        /// The list to search comes from the BuffManager template's IsDebuff flag; returns the
        /// first live match, with owner 0 matching any owner, or null.
        /// </summary>
        public Buff GetBuffByID(ushort id, ushort owner = 0)
        {
            var isDeb = BuffManager.Buffs[id].IsDebuff;
            List<Buff> relevantBuffList = isDeb ? Debuffs : Buffs;
            for (int i = 0; i < relevantBuffList.Count; i++)
            {
                if (relevantBuffList[i].HasBeenUnapplied)
                {
                    continue;
                }
                if (relevantBuffList[i].ID != id)
                {
                    continue;
                }

                if (owner == 0 || owner == relevantBuffList[i].OwnerUID)
                {
                    return relevantBuffList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the buff from this owner whose remaining duration is closest to durationLeft and
        /// unapplies it. When durationLeft is under PendingBuffUnapply.DurationThreshold only
        /// candidates within durThreshold qualify: with 4.2 and 1.1 left and a request of 1.0, the
        /// 1.1 buff (diff 0.1) is picked. Entries already unapplied are not skipped.
        /// </summary>
        public bool SynchedBuffUnapply(ushort ownerUID, ushort id, float durationLeft, float durThreshold = 1.0f)
        {
            Buff found = null;
            float threshold = durationLeft < PendingBuffUnapply.DurationThreshold ? durThreshold : float.MaxValue;

            var isDeb = BuffManager.Buffs[(int)id].IsDebuff;
            List<Buff> relevantBuffList = isDeb ? Debuffs : Buffs;
            for (int i = 0; i < relevantBuffList.Count; i++)
            {
                Buff b = relevantBuffList[i];
                if (b.ID != id)
                {
                    continue;
                }
                if (b.OwnerUID != ownerUID)
                {
                    continue;
                }

                float diff = Math.Abs(b.DurationLeft - durationLeft);
                if (diff <= threshold)
                {
                    found = b;
                    threshold = diff;
                }
            }

            if (found != null)
            {
                found.Unapply();
                return true;
            }
            return false;
        }

        public virtual void SpinOutOfControl(float duration)
        {

        }

        public virtual GameModel GetGameModel()
        {
            return null;
        }

        public bool IsVisibleOnScreen() { return ShouldDraw == 1; }
        public int IsLive() { return Live; }
        public float GetRadius() { return BoundingSphere.Radius; }
        public ushort GetUID() { return UID; }
        /// <summary>
        /// Enemies of the local ship show at 1 minus their stealth, or 0 if untargetable;
        /// everything else is fully visible.
        /// </summary>
        public virtual float Visibility() { return ClientManager.LocalShip.EntityIsEnemySmart(this) ? (IsTargetable >= 1 ? (1 - Statistics.Stealth.Current) : 0) : 1; }
        public Vector3 GetVelocity() { return DisplayState.Velocity; }
        public Vector2 GetVelocity2D() { return Velocity2D; }

        /// <summary>
        /// Keeps the cached 2D velocity, magnitude and direction in step with SimulationState's
        /// velocity.
        /// </summary>
        public virtual void SetVelocity(Vector3 velocity)
        {
            SimulationState.Velocity = velocity;

            Velocity2D = velocity.ToV2();
            VelocityMagnitude = Velocity2D.Length() + MathUtil.Epsilon;
            VelocityDirection = Velocity2D / VelocityMagnitude;
        }

        public Vector3 GetPosition() { return DisplayState.Position; }
        public Vector2 GetPosition2D() { return new Vector2(DisplayState.Position.X, DisplayState.Position.Z); }
        public Vector2 GetFaceDirection() { return DisplayState.FaceDirection; }
        public float GetRotation() { return DisplayState.Rotation; }

        #endregion

        #region Comparison
        /// <summary>
        /// ushort operands are promoted to int, so the difference cannot overflow and lies between
        /// -65535 and 65535.
        /// </summary>
        public int CompareTo(Entity other)
        {
            return UID - other.UID;
        }
        public bool Equals(Entity other)
        {
            return UID == other.UID;
        }
        #endregion

        /// <summary>
        /// Debug tool for reporting stats
        /// </summary>
        public void DisplayStatistics()
        {
            for (int i = 0; i < Statistics.Stats.Length; i++)
            {
            }
        }

        public virtual bool ShouldSendUpdate()
        {
            return true;
        }

        public virtual void WriteUpdatePacket()
        {

        }

        /// <summary>
        /// Both vectors are read for every entry, even unknown UIDs, so the reader stays aligned
        /// with the packet. For a known projectile it predicts forward from the received position,
        /// keeps the difference as PositionCorrectionVector, then restores the position and
        /// lifetime the prediction changed. IgnoreNextPeriodicUpdatePacket skips one entry and
        /// clears itself.
        /// </summary>
        protected void ReadProjectileUpdate(float packetSendTime, float latency)
        {
            var numActiveProjectiles = NetManager.Reader.ReadDynamicUInt16();
            ushort uid;
            Vector2 recentPos, pcv;

            float t1;

            for (int i = 0; i < numActiveProjectiles; i++)
            {
                uid = NetManager.Reader.ReadUInt16();

                recentPos = NetManager.ReadHalfVector2();
                NetManager.ReadHalfVector2();

                if (ActiveProjectiles.Keys.Contains(uid))
                {
                    var p = ActiveProjectiles[uid];

                    p.WritesPeriodicUpdatePacket = true;

                    if (p.IgnoreNextPeriodicUpdatePacket)
                    {
                        p.IgnoreNextPeriodicUpdatePacket = false;
                        continue;
                    }
                    t1 = p.LifetimeRemaining;

                    pcv = p.Position;

                    p.Position = recentPos;
                    p.ApplyPrediction(packetSendTime, latency, .5f);

                    p.PositionCorrectionVector = p.Position - pcv;
                    p.Position = pcv;

                    p.LifetimeRemaining = t1;
                }
            }
        }

        /// <summary>
        /// Runs UpdateState in fixed 1/60 s steps plus one partial step. Example: 0.04 s gives two
        /// full steps (0.0333 s) and a remaining 0.0067 s step with timeSmooth 0.4 times
        /// GameTimeMultiplier. Buffs, debuffs and fields are told to begin prediction first, and
        /// IsPredictionUpdate makes UpdateState run their prediction hooks.
        /// </summary>
        protected void ApplyPrediction(float estimatedLatency)
        {
            ClientManager.IsPredictionUpdate = true;

            for (int i = 0; i < Buffs.Count; i++)
                Buffs[i].BeginPrediction();
            for (int i = 0; i < Debuffs.Count; i++)
                Debuffs[i].BeginPrediction();
            for (var node = ClientManager.ActiveFields.First; node != null; node = node.Next)
                node.Value.BeginPrediction();

            while (estimatedLatency >= 1f / 60f)
            {
                UpdateState(ref SimulationState, (float)ClientManager.GameTimeMultiplier);
                estimatedLatency -= 1f / 60f;
            }

            if (estimatedLatency > 0)
            {
                UpdateState(ref SimulationState, estimatedLatency * 60 * (float)ClientManager.GameTimeMultiplier);
            }

            ClientManager.IsPredictionUpdate = false;
        }

        /// <summary>
        /// Same stepping as ApplyPrediction but only for rotation, and without the prediction flag
        /// or buff and field hooks.
        /// </summary>
        protected void ApplyRotationPrediction(float estimatedLatency)
        {
            while (estimatedLatency >= 1f / 60f)
            {
                UpdateStateRotation(ref SimulationState, (float)ClientManager.GameTimeMultiplier);
                estimatedLatency -= 1f / 60f;
            }
            if (estimatedLatency > 0)
            {
                UpdateStateRotation(ref SimulationState, estimatedLatency * 60 * (float)ClientManager.GameTimeMultiplier);
            }
        }

        /// <summary>
        /// The pre-correction state becomes PreviousState and smoothing restarts at 0, so the
        /// display eases from old to new instead of jumping.
        /// </summary>
        public void Repredict(Vector2 position, float latency)
        {
            PreviousState = SimulationState;

            CurrentSmoothing = 0;

            SimulationState.Position.X = position.X;
            SimulationState.Position.Z = position.Y;
            ApplyPrediction(latency);
        }

        /// <summary>
        /// Attached entities blend only rotation, facing and turning ratios; their position follows
        /// the attach node.
        /// </summary>
        protected virtual void ApplySmoothing()
        {
            if (AttachNode == null)
            {
                DisplayState.Position = Vector3.Lerp(PreviousState.Position, SimulationState.Position, CurrentSmoothing);
                DisplayState.Velocity = Vector3.Lerp(PreviousState.Velocity, SimulationState.Velocity, CurrentSmoothing);

                DisplayState.DesiredEngineRatio = MathHelper.Lerp(PreviousState.DesiredEngineRatio, SimulationState.DesiredEngineRatio, CurrentSmoothing);
                DisplayState.EngineRatio = MathHelper.Lerp(PreviousState.EngineRatio, SimulationState.EngineRatio, CurrentSmoothing);
                DisplayState.DesiredAfterburnerRatio = MathHelper.Lerp(PreviousState.DesiredAfterburnerRatio, SimulationState.DesiredAfterburnerRatio, CurrentSmoothing);
                DisplayState.AfterburnerRatio = MathHelper.Lerp(PreviousState.AfterburnerRatio, SimulationState.AfterburnerRatio, CurrentSmoothing);
                DisplayState.DesiredSpaceBrakeRatio = MathHelper.Lerp(PreviousState.DesiredSpaceBrakeRatio, SimulationState.DesiredSpaceBrakeRatio, CurrentSmoothing);
                DisplayState.SpaceBrakeRatio = MathHelper.Lerp(PreviousState.SpaceBrakeRatio, SimulationState.SpaceBrakeRatio, CurrentSmoothing);
            }

            DisplayState.Rotation = MathHelper.Lerp(PreviousState.Rotation, SimulationState.Rotation, CurrentSmoothing);
            DisplayState.FaceDirection = Vector2.Lerp(PreviousState.FaceDirection, SimulationState.FaceDirection, CurrentSmoothing);
            DisplayState.DesiredAngularVelocityRatio = MathHelper.Lerp(PreviousState.DesiredAngularVelocityRatio, SimulationState.DesiredAngularVelocityRatio, CurrentSmoothing);
            DisplayState.AngularVelocityRatio = MathHelper.Lerp(PreviousState.AngularVelocityRatio, SimulationState.AngularVelocityRatio, CurrentSmoothing);
        }

        /// <summary>
        /// The subclass body is written inside the lambda so NetManager can prefix it with its
        /// size, after the creation type byte.
        /// </summary>
        public void WriteCreationPacket(BinaryWriter writer)
        {
            writer.Write((byte)PacketType.EntityCreation);
            NetManager.PrefixPacketSizeToWriterDynamic(() => { WriteCreationPacketWithoutHeader(writer); }, writer as PacketWriter);
        }

        /// <summary>
        /// Layout: type byte, killer UID, then this UID; nothing is written while packet writing is
        /// off.
        /// </summary>
        public virtual void WriteDeathPacket(BinaryWriter writer)
        {
            if (NetManager.ShouldWritePackets == 1)
            {
                writer.Write((byte)PacketType.EntityDeath);
                writer.Write(LastHitterUID);
                writer.Write(UID);
            }
        }

        /// <summary>
        /// Layout: type byte, UID, X/Z position as a Vector2, faction byte, the values
        /// ReadSpawnPacket consumes.
        /// </summary>
        public virtual void WriteSpawnPacket()
        {
            if (NetManager.ShouldWritePackets == 1)
            {
                NetManager.Writer.Write((byte)PacketType.EntitySpawn);
                NetManager.Writer.Write(UID);
                NetManager.Writer.Write(new Vector2(SimulationState.Position.X, SimulationState.Position.Z));
                NetManager.Writer.Write((byte)Faction.Type);
            }
        }

        /// <summary>
        /// Adopts the sent faction only while still a spectator, snaps all three states to the sent
        /// position, skips stale updates and spawns with no packet and no spawn-point move.
        /// </summary>
        public virtual void ReadSpawnPacket(Vector2 position, byte faction)
        {
            Position2D = position;

            if (Faction.Type == FactionType.Spectator)
            {
                AuthorativeFactionChange(FactionManager.Factions[faction]);
            }
            
            SimulationState.Position.X = Position2D.X;
            SimulationState.Position.Z = Position2D.Y;

            PreviousState = SimulationState;
            DisplayState = SimulationState;
            LocalEffectRemoteUpdateSkip();

            ShouldDraw = 0;

            Spawn(false, false);
        }

        /// <summary>
        /// The entity has overheated, basically
        /// </summary>
        public virtual void RemoteOverload(float latency)
        {

        }

        /// <summary>
        /// The entity is nearly overheated, basically
        /// </summary>
        public virtual void RemoteOverheat(float latency)
        {

        }

        /// <summary>
        /// Backdates the activation times by the ability's estimated latency and shortens the
        /// cooldown by the given latency, so the remote copy lines up with the sender's timeline;
        /// stealth cost is applied before the activation packet is read.
        /// </summary>
        public virtual void ActivateNetworkedAbility(ushort id, float latency)
        {
            Abilities[id].CalculateEstimatedLatency();

            Abilities[id].ActivationTime = (float)(ClientManager.TotalElapsedGameTimeSeconds - Abilities[id].EstimatedLatency);
            Abilities[id].NetworkActivationTime = (float)(ClientManager.TotalGameTimeSeconds - Abilities[id].EstimatedLatency);
            Abilities[id].ActivationPosition = Position2D;
            Abilities[id].CooldownRemaining = Abilities[id].Cooldown - latency;
            AdjustStealthAmounts(-Abilities[id].StealthCost);

            Abilities[id].ReadActivationPacket();

            Abilities[id].ActivateRemote(latency);
            Abilities[id].RemoteSignalActivation();
        }

        /// <summary>
        /// After this the entity runs UpdateLocal and counts as authoritative on this client.
        /// </summary>
        public virtual void DoNetworkTransferLogic()
        {
            IsLocal = 1;
        }

        #region Update State

        /// <summary>
        /// Updates the input state of the ship
        /// </summary>
        public virtual void UpdateState(ref EntityState state, float timeSmooth, bool limitMaxVelocity = true, bool doCollisionLogic = true)
        {
            MathUtil.Ease(ref state.AngularVelocityRatio, state.DesiredAngularVelocityRatio, AngularVelocityRatioEaseSpeed, timeSmooth);
            // Angle decreases with positive angular ratio; turn per step is ratio times angular
            // velocity times manoeuvrability times timeSmooth.
            state.Rotation -= state.AngularVelocityRatio * Statistics.AngularVelocity.Max * Statistics.Manueverability.Max * timeSmooth;

            state.FaceDirection.X = (float)Math.Cos(state.Rotation);
            state.FaceDirection.Y = (float)Math.Sin(-state.Rotation);

            if (AttachNode == null)
            {
                // Buffs and debuffs only act on the state here during prediction; normal frames
                // apply them elsewhere.
                if (ClientManager.IsPredictionUpdate)
                {
                    for (int i = 0; i < Buffs.Count; i++)
                        Buffs[i].PredictionUpdate(this, ref state, timeSmooth);
                    for (int i = 0; i < Debuffs.Count; i++)
                        Debuffs[i].PredictionUpdate(this, ref state, timeSmooth);
                }

                MathUtil.Ease(ref state.EngineRatio, state.DesiredEngineRatio, ClientManager.EngineRatioEaseTS);
                MathUtil.Ease(ref state.AfterburnerRatio, state.DesiredAfterburnerRatio, ClientManager.AfterburnerRatioEaseTS);

                // Thrust divided by mass: engine ratio 1, thrust 500 and a mass reciprocal of 0.01
                // give 5 units of speed per step along the facing.
                float acceleration = (state.EngineRatio * Statistics.EngineThrust.Max + state.AfterburnerRatio * Statistics.AfterburnerThrust.Max) * Statistics.Mass.MaxReciprocal * timeSmooth;

                state.Velocity.X += state.FaceDirection.X * acceleration;
                state.Velocity.Z += state.FaceDirection.Y * acceleration;

                // Super entities are not pushed back by mission boundaries.
                if (!IsSuperEntity)
                {
                    BoundaryUpdate(ref state, timeSmooth);
                }

                MathUtil.Ease(ref state.SpaceBrakeRatio, state.DesiredSpaceBrakeRatio, ClientManager.SpacebrakeRatioEaseTS);
                // Space brake raises friction with the brake ratio, adjusted for mass and
                // timeSmooth, and damps both velocity components equally.
                var friction = MathUtil.FrictionSubjectToTimeSmooth(MathUtil.FrictionBasedOnMass(1 - Statistics.SpaceBrakeFriction.Max * state.SpaceBrakeRatio, Statistics.Mass.MaxReciprocal), timeSmooth);

                state.Velocity.X *= friction;
                state.Velocity.Z *= friction;

                // Speed is measured after friction but before movement, and that value decides the
                // cap below.
                var velMag2 = state.Velocity.X * state.Velocity.X + state.Velocity.Z * state.Velocity.Z;

                // Collision resolution is skipped when asked, for super entities and when
                // environment checks are off; the state then moves straight by velocity.
                if (!doCollisionLogic || IsSuperEntity || (CheckEnvironment < 1))
                {
                    state.Position.X += state.Velocity.X * timeSmooth;
                    state.Position.Z += state.Velocity.Z * timeSmooth;
                }
                else
                {
                    ClientManager.FindAndResolveEntitysCollisions(this, ref state, timeSmooth);
                }

                // Over the speed limit the magnitude is eased toward Speed.Max rather than
                // clamped, so overspeed decays over several steps.
                if (limitMaxVelocity && velMag2 > Statistics.Speed.Max * Statistics.Speed.Max)
                {
                    float mag = (float)Math.Sqrt(velMag2);
                    state.Velocity.X /= mag;
                    state.Velocity.Z /= mag;

                    MathUtil.Ease(ref mag, Statistics.Speed.Max, ClientManager.VelocityEaseTS);

                    state.Velocity.X *= mag;
                    state.Velocity.Z *= mag;
                }

                // Fields only act on the state here during prediction.
                if (ClientManager.IsPredictionUpdate)
                {
                    for (var node = ClientManager.ActiveFields.First; node != null; node = node.Next)
                        node.Value.PredictionUpdate(this, ref state, timeSmooth);
                }
            }
        }

        public virtual void UpdateStateRotation(ref EntityState state, float timeSmooth)
        {
            MathUtil.Ease(ref state.AngularVelocityRatio, state.DesiredAngularVelocityRatio, AngularVelocityRatioEaseSpeed, timeSmooth);
            state.Rotation -= state.AngularVelocityRatio * Statistics.AngularVelocity.Max * Statistics.Manueverability.Max * timeSmooth;

            state.FaceDirection.X = (float)Math.Cos(state.Rotation);
            state.FaceDirection.Y = (float)Math.Sin(-state.Rotation);
        }

        /// <summary>
        /// Springs the entity back inside the mission bounds: velocity gains the out-of-bounds
        /// offset times timeSmooth * 62.5 / 100000. With timeSmooth 1 that factor is 0.000625, so
        /// 1000 units past the right edge adds -0.625 per step. Player-controlled entities also get
        /// the same push from ClientManager.DBoundary, added on top.
        /// </summary>
        private void BoundaryUpdate(ref EntityState state, float timeSmooth)
        {
            var boundaries = GameScreenManager.ActiveGameplayScreen.Mission.Boundaries;
            float boundLeft = boundaries.Left;
            float boundRight = boundaries.Right;
            float boundTop = boundaries.Top;
            float boundBottom = boundaries.Bottom;
            timeSmooth *= 62.5f * (1f / 100000f);
            var outbound = new Vector2();
            if (state.Position.X < boundLeft) outbound.X = boundLeft - state.Position.X;
            else if (state.Position.X > boundRight) outbound.X = boundRight - state.Position.X;
            if (state.Position.Z < boundBottom) outbound.Y = boundBottom - state.Position.Z;
            else if (state.Position.Z > boundTop) outbound.Y = boundTop - state.Position.Z;

            if (ClientManager.DBoundary != null)
            {
                if (IsPlayerControlled || WasPlayerControlled)
                {
                    boundaries = ClientManager.DBoundary.Boundary;
                    boundLeft = boundaries.Left;
                    boundRight = boundaries.Right;
                    boundTop = boundaries.Top;
                    boundBottom = boundaries.Bottom;
                    if (state.Position.X < boundLeft) outbound.X += boundLeft - state.Position.X;
                    else if (state.Position.X > boundRight) outbound.X += boundRight - state.Position.X;
                    if (state.Position.Z < boundBottom) outbound.Y += boundBottom - state.Position.Z;
                    else if (state.Position.Z > boundTop) outbound.Y += boundTop - state.Position.Z;
                }
            }

            state.Velocity.X += outbound.X * timeSmooth;
            state.Velocity.Z += outbound.Y * timeSmooth;
        }

        #endregion

        /// <summary>
        /// Estimates the latency of a packet
        /// </summary>
        /// <param name="packetSendTime">Initial send time of the packet</param>
        /// <param name="latency">The known latency</param>
        /// <param name="estimatedLatencyMultiplier">The estimated latency multiplier</param>
        public float GetLatency(float packetSendTime, float latency, float estimatedLatencyMultiplier = 1f)
        {
            // Time since the packet's send time on this clock, corrected by the average clock
            // delta with the sender's client, added to the known latency.
            var serverTimeAtInitialPrediction = ClientManager.TotalElapsedGameTimeSeconds - packetSendTime;
            var est = latency + (serverTimeAtInitialPrediction - NetManager.ClockDeltas[ClientID].AverageValue);

            return est * estimatedLatencyMultiplier;
        }

        public virtual bool CanSendUpdates { get { return true; } }

        public virtual float NetworkBalanceWeight
        {
            get { return 1; }
        }

        public virtual void SynchRequested()
        {
        }

        protected virtual void WriteSynchRequest() { }

        #region Gemini
        /// <summary>
        /// Counts beacons this entity has placed, duplicates included.
        /// </summary>
        public byte NumBeacons
        {
            get { return (byte)(BeaconTargetUIDS.Count); }
        }

        /// <summary>
        /// Both entities must be alive; at the limit the oldest beacon (index 0) is removed with
        /// removedDueToExcess set, then the pair of list entries is added.
        /// </summary>
        public void AttachGeminiBeaconTo(ushort targetUID)
        {
            var targ = ClientManager.EByID[targetUID];
            if (targ.Live == 0 || Live == 0)
            {
                return;
            }

            if (NumBeacons == MaxBeacons)
            {
                GetBeaconTargetUID(0, true);
            }
            BeaconTargetUIDS.Add(targetUID);
            targ.BeaconOwnerUIDs.Add(UID);

            if (EventManager.OnGeminiApply != null)
            {
                EventManager.OnGeminiApply(UID, targetUID, NumBeacons);
            }
        }

        /// <summary>
        /// Removes the beacon at the index, or the newest when none is given, from both sides and
        /// returns its target. Returns 0 with no beacons, or when the target is no longer
        /// registered, in which case the entry stays in the list.
        /// </summary>
        public ushort GetBeaconTargetUID(int? index = null, bool removedDueToExcess = false)
        {
            if (NumBeacons == 0)
            {
                return 0;
            }

            int i = index == null ? BeaconTargetUIDS.Count - 1 : (int)index;
            ushort targ = BeaconTargetUIDS[i];

            if (ClientManager.EByID.Keys.Contains(targ))
            {
                BeaconTargetUIDS.RemoveAt(i);
                ClientManager.EByID[targ].BeaconOwnerUIDs.Remove(UID);

                if (EventManager.OnGeminiRemove != null)
                {
                    EventManager.OnGeminiRemove(UID, targ, NumBeacons, removedDueToExcess);
                }

                return targ;
            }
            return 0;
        }

        /// <summary>
        /// Removes only the first beacon on that target.
        /// </summary>
        public void RemoveOwnedGeminiBeacon(ushort removingEntityUID)
        {
            for (var i = 0; i < BeaconTargetUIDS.Count; i++)
            {
                if (BeaconTargetUIDS[i] == removingEntityUID)
                {
                    GetBeaconTargetUID(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Walks backwards so removing by index does not skip the next match.
        /// </summary>
        public void RemoveOwnedGeminiBeacons(ushort removingEntityUID)
        {
            for (var i = BeaconTargetUIDS.Count - 1; i >= 0; i--)
            {
                if (BeaconTargetUIDS[i] == removingEntityUID)
                {
                    GetBeaconTargetUID(i);
                }
            }
        }

        public void ClearOwnedGeminiBeacons()
        {
            for (var i = BeaconTargetUIDS.Count - 1; i >= 0; i--)
            {
                RemoveOwnedGeminiBeacon(BeaconTargetUIDS[i]);
            }
        }

        /// <summary>
        /// Asks each registered placer to drop one beacon on this entity; the placer's removal also
        /// removes it from BeaconOwnerUIDs.
        /// </summary>
        public void ClearAttachedGeminiBeacons()
        {
            for (var i = BeaconOwnerUIDs.Count - 1; i >= 0; i--)
            {
                if (ClientManager.EByID.Keys.Contains(BeaconOwnerUIDs[i]))
                {
                    ClientManager.EByID[BeaconOwnerUIDs[i]].RemoveOwnedGeminiBeacon(UID);
                }
            }
        }

        public byte GetNumberOfBeaconsOnTarget(ushort targetUID)
        {
            byte n = 0;
            for (int i = 0; i < BeaconTargetUIDS.Count; i++)
            {
                if (BeaconTargetUIDS[i] == targetUID)
                {
                    n++;
                }
            }
            return n;
        }
        #endregion

        /// <summary>
        /// True once the entity is dead with no lives left.
        /// </summary>
        public virtual bool IsPendingRemoval()
        {
            return RemovedFromGameOnDeath && Live == 0;
        }

        /// <summary>
        /// Only a local or remove-requested entity qualifies, and only when out of lives with no
        /// buffs, debuffs, projectiles, owned entities or owned buffs left. Time accumulates only
        /// on calls where that holds, and the result turns true after more than 10 s.
        /// </summary>
        public virtual bool ReadyForRemoval()
        {
            if ((IsLocal == 1) || RemoveRequested)
            {
                if (RemovedFromGameOnDeath && Buffs.Count == 0 && Debuffs.Count == 0 && ActiveProjectiles.Count == 0 && ActiveEntityUIDs.Count == 0 && NumOwnedBuffs <= 0)
                {
                    ElapsedRemovalTime += ClientManager.ElapsedGameTimeSeconds;
                    return ElapsedRemovalTime > MinTimeToRemove;
                }
            }
            return false;
        }

        public void FlashShields(float flashDuration)
        {
            if (Shield != null)
            {
                Shield.Flash(flashDuration);
            }
        }

        public void FlashShields(float flashDuration, Vector2 direction)
        {
            if (Shield != null)
            {
                Shield.Flash(flashDuration, direction);
            }
        }

        /// <summary>
        /// A multiplier of 0 clears every cooldown; 0.5 halves what remains, mirrored into charging
        /// variants.
        /// </summary>
        public void AdjustCooldowns(float cooldownRemainingMultiplier)
        {
            foreach (var it in Abilities.Values)
            {
                it.CooldownRemaining *= cooldownRemainingMultiplier;
                if (it.IsChargingAbility)
                    (it as ChargingAbility).ModifiedAbility.CooldownRemaining *= cooldownRemainingMultiplier;
            }
        }

        public void MultiplySpecificCooldownRemainings(InstanceBool<Ability> validAbilities, float cooldownRemainingMultiplier)
        {
            Ability ability;
            foreach (var key in Abilities.Keys)
            {
                ability = Abilities[key];
                if (validAbilities(ability))
                {
                    ability.MultiplyCooldownRemaining(cooldownRemainingMultiplier);
                }
            }
        }

        /// <summary>
        /// Adds an impulse to the simulation velocity and reconciles it with the network. Durations
        /// are shortened by the applier's latency so the friction and adrift buffs end when they do
        /// on the applier's side; buffs with nothing left are not applied.
        /// </summary>
        public void ApplyAbruptImpulse(Ability ability, float activationTime, ushort applierUID, Vector2 impulse,
            FrictionBuff frictionBuffToApply = null, float frictionDuration = 1, float adriftDuration = 0, Vector2? position = null)
        {
            if (!IsImmovable)
            {
                var oldSimState = SimulationState;
                if (EventManager.ModifyAbruptImpulse != null)
                {
                    impulse = EventManager.ModifyAbruptImpulse(ability, applierUID, UID, ref impulse);
                }

                Entity applier = ClientManager.EByID[applierUID];
                TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;

                var pingInSeconds = NetManager.GetAccurateLatency(applierUID, activationTime);

                frictionDuration -= pingInSeconds;
                adriftDuration -= pingInSeconds;

                if (frictionBuffToApply != null)
                {
                    if (frictionDuration > 0)
                        frictionBuffToApply.Apply(applierUID, UID, frictionDuration);
                }
                if (adriftDuration > 0)
                    BuffManager.State_Adrift.Apply(applierUID, UID, adriftDuration);

                SimulationState.Velocity.X += impulse.X;
                SimulationState.Velocity.Z += impulse.Y;

                // Applier and target on the same client: the remote copy is repredicted from the
                // position sent with the impulse.
                if (IsLocal != 1 && ClientID == applier.ClientID )
                {
                    if (position != null)
                        Repredict((Vector2)position, pingInSeconds);
                }

                // Local applier pushing a remote copy: stale updates are skipped and PreviousState
                // is snapped to the new motion so smoothing does not hide the knock; adrift also
                // clears every input ratio.
                if (IsLocal != 1 && applier.IsLocal == 1)
                {
                    LocalEffectRemoteUpdateSkip();
                    PreviousState.Position.X = SimulationState.Position.X;
                    PreviousState.Position.Z = SimulationState.Position.Z;
                    PreviousState.Velocity.X = SimulationState.Velocity.X;
                    PreviousState.Velocity.Z = SimulationState.Velocity.Z;

                    if (adriftDuration > 0)
                    {
                        SimulationState.DesiredEngineRatio = 0;
                        SimulationState.DesiredAfterburnerRatio = 0;
                        SimulationState.DesiredSpaceBrakeRatio = 0;
                        PreviousState.DesiredEngineRatio = 0;
                        PreviousState.DesiredAfterburnerRatio = 0;
                        PreviousState.DesiredSpaceBrakeRatio = 0;
                    }
                }

                if (IsLocal == 1 && applier.IsLocal == 0)
                {
                    // Double the applier's latency, capped at 0.25 s: 0.08 gives 0.16, 0.2 gives
                    // 0.25.
                    float appliersFullLatencyCurrentlySeen = Math.Min(pingInSeconds + pingInSeconds, 0.25f);
                    // First, we need to do the forward calculation, using speculated impulses
                    // The application of the two predictions will allow us to find the sudden changes
                    EntityState simStateWithForwardImpulse = SimulationState;

                    SimulationState = oldSimState;
                    ApplyPrediction(appliersFullLatencyCurrentlySeen);

                    EntityState simStateWithNoImpulse = SimulationState;

                    SimulationState = simStateWithForwardImpulse;
                    ApplyPrediction(appliersFullLatencyCurrentlySeen);

                    // The position gap between predicting with and without the impulse is added to
                    // PositionCorrection, and the state with the impulse is kept.
                    PositionCorrection.X += SimulationState.Position.X - simStateWithNoImpulse.Position.X;
                    PositionCorrection.Y += SimulationState.Position.Z - simStateWithNoImpulse.Position.Z;
                    SimulationState = simStateWithForwardImpulse;
                }
            }

            if (EventManager.OnApplyAbruptImpulse != null)
            {
                EventManager.OnApplyAbruptImpulse(ability, applierUID, UID, impulse);
            }
        }

        /// <summary>
        /// Remote copies predict forward by the client's latency, then previous and display states
        /// copy the simulation so nothing lerps across the jump. The hull world matrix and streams
        /// are rebuilt, so GetHull must not return null.
        /// </summary>
        public virtual void ResolveTeleport()
        {
            if (IsLocal != 1)
            {
                ApplyPrediction(NetManager.GetLatency(ClientID));
            }
            else
            {
                HasTeleportedSinceUpdate = true;
            }

            PreviousState.Position.X = SimulationState.Position.X;
            PreviousState.Position.Z = SimulationState.Position.Z;
            PreviousState.Rotation = SimulationState.Rotation;
            PreviousState.FaceDirection = SimulationState.FaceDirection;

            PreviousState.Velocity.X = SimulationState.Velocity.X;
            PreviousState.Velocity.Z = SimulationState.Velocity.Z;

            DisplayState.Position.X = SimulationState.Position.X;
            DisplayState.Position.Z = SimulationState.Position.Z;
            DisplayState.Rotation = SimulationState.Rotation;
            DisplayState.FaceDirection = SimulationState.FaceDirection;

            DisplayState.Velocity.X = SimulationState.Velocity.X;
            DisplayState.Velocity.Z = SimulationState.Velocity.Z;

            RemoteEffectUpdateSkip();

            Position2D.X = SimulationState.Position.X;
            Position2D.Y = SimulationState.Position.Z;

            var hull = GetHull();
            Matrix.CreateFromYawPitchRoll(DisplayState.Rotation, XRotation, ZRotation, out hull.Model.World);
            hull.Model.World.M41 = DisplayState.Position.X;
            hull.Model.World.M42 = DisplayState.Position.Y;
            hull.Model.World.M43 = DisplayState.Position.Z;

            hull.ForceNewStreamSegments();
        }

        /// <summary>
        /// Speed limit plus full acceleration divided by VelocityEaseTS1: limit 100, thrust sum 600
        /// and mass reciprocal 0.01 give acceleration 6, and with that divisor at 0.1 the result is
        /// 160.
        /// </summary>
        public float GetTopSpeed()
        {
            return Statistics.Speed.Max + (Statistics.EngineThrust.Max + Statistics.AfterburnerThrust.Max) * Statistics.Mass.MaxReciprocal / ClientManager.VelocityEaseTS1; 
        }

        public float GetMaxAcceleration()
        {
            return (Statistics.EngineThrust.Max + Statistics.AfterburnerThrust.Max) * Statistics.Mass.MaxReciprocal;
        }

        public float GetMaxAngularVelocity()
        {
            return Statistics.AngularVelocity.Max * Statistics.Manueverability.Max;
        }

        /// <summary>
        /// Stops all three copies so smoothing cannot reintroduce motion; the IncludingRotation
        /// variant also clears inputs.
        /// </summary>
        public void StopAllEntityStates()
        {
            SimulationState.Stop();
            PreviousState.Stop();
            DisplayState.Stop();
        }

        public void StopAllEntityStatesIncludingRotation()
        {
            SimulationState.Stop();
            PreviousState.Stop();
            DisplayState.Stop();

            SimulationState.SetToNoInput();
            PreviousState.SetToNoInput();
            DisplayState.SetToNoInput();
        }

        /// <summary>
        /// Counts shield even when shielding is disabled; CurrentHPEffective drops it in that case.
        /// </summary>
        public float CurrentHP
        {
            get { return Statistics.Shield.Current + Statistics.Hull.Current; }
        }

        public float CurrentHPEffective
        {
            get { return Statistics.Hull.Current + (CanShield == 1 ? Statistics.Shield.Current : 0); }
        }

        public float MaxHP
        {
            get { return Statistics.Shield.AbsoluteMax + Statistics.Hull.AbsoluteMax; }
        }

        public float BaseMaxHP
        {
            get { return Statistics.Shield._BaseMax + Statistics.Hull._BaseMax; }
        }

        /// <summary>
        /// Shield 50 of 100 and hull 150 of 200 give 200 / 300 = 0.667.
        /// </summary>
        public float HPRatio
        {
            get { return (Statistics.Shield.Current + Statistics.Hull.Current) / (Statistics.Shield.AbsoluteMax + Statistics.Hull.AbsoluteMax); }
        }

        public float HPToMaxDelta
        {
            get { return MaxHP - CurrentHP; }
        }

        public float InverseHPRatio
        {
            get { return 1 - (Statistics.Shield.Current + Statistics.Hull.Current) / (Statistics.Shield.AbsoluteMax + Statistics.Hull.AbsoluteMax); }
        }

        public virtual Hull GetHull()
        {
            return null;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||: the same ownership group always may command, otherwise
        /// a manned entity, or an unattached one whose owner is a super entity, needs the
        /// commander's Leadership to be at least its own. Entities pending removal refuse all
        /// commands.
        /// </summary>
        public bool CanBeCommandedBy(Entity commander)
        {
            if (IsPendingRemoval())
            {
                return false;
            }
            if (ClientManager.SameOrOwned(commander.UID, UID) || (IsManned() || ( !IsAttached && 
                ClientManager.EByID.ContainsKey(UIDofOwner) && 
                ClientManager.EByID[UIDofOwner].IsSuperEntity)) && commander.Leadership >= Leadership)
            {
                return true;
            }
            return false;
        }

        public virtual string GetInMessageName()
        {
            return "Default_Name";
        }

        public virtual bool ShouldWriteRotation()
        {
            return true;
        }

        /// <summary>
        /// EntityIsEnemy checks factions only; the Smart form also excludes the same ownership
        /// group.
        /// </summary>
        public bool EntityIsEnemy(Entity entity)
        {
            return Faction.EnemyFactions.ContainsGL(entity.Faction.Type, FactionTypeEqualityComparer.Default);
        }

        public bool EntityIsEnemySmart(Entity entity)
        {
            return Faction.EnemyFactions.ContainsGL(entity.Faction.Type, FactionTypeEqualityComparer.Default) && !ClientManager.SameOrOwned(UID, entity.UID);
        }

        /// <summary>
        /// The Faction assignment goes through the property setter, so it follows the host or
        /// client rules for this entity's UID; all three states are set to the source's simulation
        /// state.
        /// </summary>
        public virtual void CopyDataFromEntity(Entity e)
        {
            MaxLives = e.MaxLives;
            LivesRemaining = e.LivesRemaining;
            KillCount = e.KillCount;
            ObjectsDestroyed = e.ObjectsDestroyed;
            StructuresDestroyed = e.StructuresDestroyed;
            DeathCount = e.DeathCount;
            PlexGathered = e.PlexGathered;
            DamageDealt = e.DamageDealt;
            HealingDealt = e.HealingDealt;
            ClientID = e.ClientID;
            Faction = e.Faction;
            IsLocal = e.IsLocal;
            SimulationState = e.SimulationState;
            DisplayState = SimulationState;
            PreviousState = SimulationState;
            Position2D = e.Position2D;
            Velocity2D = e.Velocity2D;
            Live = e.Live;
            ShouldDraw = e.ShouldDraw;
            Priority = e.Priority;
            Leadership = e.Leadership;
            Hostility = e.Hostility;
        }

        /// <summary>
        /// Kill writes a death packet only for local entities, so a remote copy removed here writes
        /// one explicitly before the removal packet.
        /// </summary>
        public virtual void DoForcedRemove(bool calledLocally = true, BinaryWriter writer = null)
        {
            if (writer == null)
            {
                writer = NetManager.Writer;
            }
            Kill();
            if (calledLocally && IsLocal != 1)
            {
                    WriteDeathPacket(writer);
            }
            PrepareEntityForRemoval(calledLocally, false, writer);
        }

        /// <summary>
        /// Setting MaxLives 1 and LivesRemaining 0 makes RemovedFromGameOnDeath true so
        /// ReadyForRemoval can finish; the removal packet is written only when called locally and
        /// packets are on.
        /// </summary>
        public virtual void PrepareEntityForRemoval(bool calledLocally = true, bool doMedia = false, BinaryWriter writer = null)
        {
            if (writer == null)
            {
                writer = NetManager.Writer;
            }
            MaxLives = 1;
            LivesRemaining = 0;
            Live = 0;
            ShouldDraw = 0;
            TimeOfDeath = (float)ClientManager.TotalElapsedGameTimeSeconds;

            ClearOwnedGeminiBeacons();
            ClearAttachedGeminiBeacons();

            KillActiveEntities(); //for removal
            if (calledLocally && NetManager.ShouldWritePackets == 1)
            {
                writer.Write((byte)PacketType.EntityRemoval);
                writer.Write(UID);
            }

            if (doMedia)
            {
                ParticleCreator.Burst((Vector3)DisplayState.Position, new Vector3(0, 1650, 0), BurstDataManager.L_ShipSpawn, DrawUtil.TargetReticleGreen, BoundingSphere.Radius, 1f, 0, 1f, false);
            }
        }

        /// <summary>
        /// atan2(-dy, dx) inverts the (cos r, sin(-r)) facing formula, so the new facing points at
        /// the position; all three states are set to avoid a smoothing turn.
        /// </summary>
        public virtual void LookAt(Vector2 position)
        {
            var dir = new Vector2();
            dir.X = (position.X - SimulationState.Position.X);
            dir.Y = (position.Y - SimulationState.Position.Z);

            SimulationState.Rotation = (float) Math.Atan2(-dir.Y, dir.X);
            DisplayState.Rotation = SimulationState.Rotation;
            PreviousState.Rotation = SimulationState.Rotation;

            SimulationState.FaceDirection.X = (float) Math.Cos(SimulationState.Rotation);
            SimulationState.FaceDirection.Y = (float) Math.Sin(-SimulationState.Rotation);
            DisplayState.FaceDirection = SimulationState.FaceDirection;
            PreviousState.FaceDirection = SimulationState.FaceDirection;
        }

        /// <summary>
        /// Only the first resolved target is used; with none, rotation is unchanged.
        /// </summary>
        public void LookAt(ETargets target)
        {
            target.GetTargets();

            if (target.TargetUIDs.Count > 0)
            {
                LookAt(ClientManager.EByID[target.TargetUIDs[0]].Position2D);
            }
        }

        public void LookDir(Vector2 dir)
        {
            LookAt(new Vector2(SimulationState.Position.X + dir.X, SimulationState.Position.Z + dir.Y));
        }

        /// <summary>
        /// Random heading in 0..2pi, applied through LookAt so all states match.
        /// </summary>
        public void RandomRotate()
        {
            var randRotate = (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi;

            LookAt(new Vector2(SimulationState.Position.X + (float) Math.Cos(randRotate),
                SimulationState.Position.Z + (float)Math.Sin(randRotate)));
        }

        /// <summary>
        /// Energy keeps the higher of current and Max, so overcharge above Max is not lost; reset
        /// cooldowns are multiplied by 0.
        /// </summary>
        public void FullRecover(bool resetCooldowns = false)
        {
            Statistics.Shield.Current = Statistics.Shield.AbsoluteMax;
            Statistics.Hull.Current = Statistics.Hull.AbsoluteMax;
            Statistics.Heat.Current = Statistics.Heat.Min;
            Statistics.Energy.Current = Math.Max(Statistics.Energy.Current, Statistics.Energy.Max);

            PayloadAdjust(1f);

            if (resetCooldowns)
            {
                MultiplySpecificCooldownRemainings(n => true, 0);
            }
        }

        ///This does NOT account for ability disables... 
        ///make sure everything is set up properly
        public void ForceAbilityActivation(ushort abilityId, float dirX = 1, float dirY = 0, bool doUniqueCanActivateLogic = false)
        {
            // Direction defaults to +X; without the unique check, TryActivate is told activation
            // is allowed.
            if (Abilities.ContainsKey(abilityId))
            {
                bool canActivate = true;
                Abilities[abilityId].ActivationDirection = new Vector2(dirX, dirY);
                if (doUniqueCanActivateLogic)
                    canActivate = Abilities[abilityId].UniqueCanActivate();

                Abilities[abilityId].TryActivate(canActivate);
            }
        }

        public void ForceAbilityActivation(ushort abilityId, ETargets target, bool doUniqueCanActivateLogic = false) 
        {
            // Aims at the first resolved target with a normalised direction and sets it as the
            // ability's target.
            if (Abilities.ContainsKey(abilityId))
            {
                target.GetTargets();

                if (target.TargetUIDs.Count > 0)
                {
                    bool canActivate = true;
                    var targ = ClientManager.EByID[target.TargetUIDs[0]];
                    Abilities[abilityId].TargetUID = targ.UID;
                    Abilities[abilityId].ActivationDirection = SVector2.Normalize(targ.Position2D - Position2D);
                    if (doUniqueCanActivateLogic)
                        canActivate = Abilities[abilityId].UniqueCanActivate();

                    Abilities[abilityId].TryActivate(canActivate);
                }
            }
        }

        /// <summary>
        /// The same offset, scaled by TimeSmoothMultiplier, goes to all three states so smoothing
        /// sees no change.
        /// </summary>
        public void ForceRotation(float rotation)
        {
            var actual = rotation * ClientManager.TimeSmoothMultiplier;
            SimulationState.Rotation += actual;
            PreviousState.Rotation += actual;
            DisplayState.Rotation += actual;
        }

        public virtual void GrantPlex(int plex)
        {
            PlexGathered += plex;
            if (EventManager.OnGrantPlex != null)
            {
                EventManager.OnGrantPlex(UID, plex);
            }
        }

        public bool HasAbility(ushort id)
        {
            return Abilities.ContainsKey(id);
        }

        /// <summary>
        /// Unowned, not a super entity and an archetype value below 6.
        /// </summary>
        public bool IsManned()
        {
            return UIDofOwner == 0 && !IsSuperEntity && (byte)GetArchetype() < 6;
        }

        public virtual void SetPiloting(float piloting) { }

        /// <summary>
        /// Calls GetHull().Name, so it needs a hull.
        /// </summary>
        public virtual string GetCreationInfo()
        {
            return Name + " [" + UID + "] has been created." +
                "\n\tType -" + GetType().ToString() +
                "\n\tHull - " + GetHull().Name +
                "\n\tFaction - " + Faction.Type.ToString() +
                "\n\tPriority - " + Priority +
                "\n\tLive - " + Live +
                "\n\tMax Live - " + MaxLives +
                "\n\tLives Remaining - " + LivesRemaining +
                "\n\tNum Projectiles - " + ActiveProjectiles.Count +
                "\n\tAge - " + MathUtil.RoundToNearestMultipleOf(Age, PriorityIgnoreThreshold);

        }

        public bool HasNoTarget()
        {
            return !ClientManager.EByID.ContainsKey(TargetUID);
        }

        /// <summary>
        /// Skips roughly one round of latency in update packets plus 2: latency 0.1 s with updates
        /// every 0.05 s gives 2 + 2 = 4.
        /// </summary>
        public void LocalEffectRemoteUpdateSkip()
        {
            if (IsLocal != 1)
            {
                var latencyInPacketUpdates = NetManager.GetLatency(ClientID) * NetManager.TimeBetweenClientUpdatesRecip;
                ShouldSkipReadingNextUpdatePacket = (byte)Math.Max(ShouldSkipReadingNextUpdatePacket, latencyInPacketUpdates + 2);
            }
        }

        /// <summary>
        /// Uses the sender's latency minus half this peer's round trip, at least one update, plus
        /// additionalSkip; needs a local peer.
        /// </summary>
        public void RemoteEffectUpdateSkip(byte additionalSkip = 0)
        {
            if (IsLocal != 1 && NetManager.LocalPeer != null)
            {
                var latencyInPacketUpdates = (NetManager.GetLatency(ClientID) - NetManager.LocalPeer.RoundtripTime.TotalSeconds * 0.5) * NetManager.TimeBetweenClientUpdatesRecip;
                ShouldSkipReadingNextUpdatePacket = (byte)Math.Max((double)ShouldSkipReadingNextUpdatePacket, Math.Max(1, latencyInPacketUpdates) + additionalSkip);
            }
        }

        public bool CountsAsPlayerForBonus()
        {
            return Faction.Type != FactionType.Spectator && (IsPlayerControlled || WasPlayerControlled);
        }

        public bool IsStructure()
        {
            return IsAttached;
        }

        public bool MannedOrStructure()
        {
            return IsManned() || IsStructure();
        }

        public override string ToString()
        {
            return "[" + UID + ", " + Name + "] " + base.ToString();
        }

        /// <summary>
        /// Shield 40 and damage 100 give 60 to hull here and 40 in DamageToShields; with shielding
        /// off the splits are 100 and 0.
        /// </summary>
        public float DamageToHulls(float damage)
        {
            float shields = 0;
            if (CanShield >= 1)
            {
                shields += Statistics.Shield.Current;
            }
            return Math.Max(0, damage - shields);
        }

        public float DamageToShields(float damage)
        {
            float shields = 0;
            if (CanShield >= 1)
            {
                shields += Statistics.Shield.Current;
            }
            return Math.Min(damage, shields);
        }

        /// <summary>
        /// Each owner along the chain must be registered, since the indexer is used without a
        /// check.
        /// </summary>
        public Entity RecurseToOwner()
        {
            var entity = this;
            while (entity.UIDofOwner != 0)
            {
                entity = ClientManager.EByID[entity.UIDofOwner];
            }
            return entity;
        }

        /// <summary>
        /// Compares the owner's hull ID with h's; an unowned entity returns false.
        /// </summary>
        public bool CheckOwnedBy(Hull h)
        {
            return UIDofOwner != 0 && ClientManager.EByID[UIDofOwner].GetHull().ID == h?.ID;
        }

        public bool HasCasterMathAbility()
        {
            foreach (var key in Abilities.Keys)
            {
                if (AbilityManager.IsCasterMathAbility(Abilities[key]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Owned UIDs no longer registered are skipped.
        /// </summary>
        public void EffectOwned(InstanceMethod<Entity> effect)
        {
            for (var i = 0; i < ActiveEntityUIDs.Count; i++)
            {
                if (ClientManager.EByID.ContainsKey(ActiveEntityUIDs[i]))
                {
                    effect(ClientManager.EByID[ActiveEntityUIDs[i]]);
                }
            }
        }

        /// <summary>
        /// Rotation is derived from the normalised facing, then all three states are set so the
        /// move shows at once.
        /// </summary>
        public void MoveAndOrient(Vector2 position, Vector2 faceDirection)
        {
            SimulationState.Position = position.ToV3();
            SimulationState.FaceDirection = faceDirection.AccurateNormalize();
            SimulationState.SetRotationToFaceDir();

            PreviousState = SimulationState;
            DisplayState = SimulationState;
        }

        /// <summary>
        /// With ConditionalAttribute, calls compile away unless DEBUG is defined, so this check
        /// costs nothing in release builds.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void CatchNaN()
        {
            for (var i = 0; i < Statistics.Stats.Length; i++)
            {
                if (float.IsNaN(Statistics.Stats[i].Current))
                {
                    throw new ArgumentOutOfRangeException("[" + Name + "] has NaN stat [" + (StatType)i + "]");
                }
            }
        }

        /// <summary>
        /// Inserted with the larger of the two radii so cells cover both collision and bounding
        /// extents.
        /// </summary>
        public void AddToPartitions()
        {
            ClientManager.EntityByPartition.Add(this, Position2D,
                CollisionSphere.Radius > BoundingSphere.Radius ? CollisionSphere.Radius : BoundingSphere.Radius);
        }

        /// <summary>
        /// Clears only the cells listed in PartitionIndices, which AddToPartition fills, and
        /// empties the list as it goes.
        /// </summary>
        public void RemoveFromPartitions()
        {
            for (var i = PartitionIndices.Count - 1; i >= 0; i--)
            {
                ClientManager.EntityByPartition.Partitions[(int)PartitionIndices[i].X, (int)PartitionIndices[i].Y].Remove(this);
                PartitionIndices.RemoveAt(i);
            }
        }

        public void AddToPartition(ushort x, ushort y)
        {
            PartitionIndices.Add(new Ushort2(x, y));
        }
    }
}
