/*
 * Drives a computer-controlled ship on each local update. UpdateLocal fades damage counters,
 * validates the target, refreshes target geometry, line of sight and stealth state, and lets
 * SimulatePilotReactionTime re-sample the target on a randomized interval and smooth toward a
 * predicted position. Overridable strategy hooks then set desired turn, thrust and brake ratios,
 * which are clamped, eased and handed to the movement simulation. One Piloting value, applied
 * through its setter, sets reaction interval, aim jitter, stealth timings and leadership. Target
 * choice weighs enemies, a defended ally and faction paths; outgoing assist requests are raised as
 * EventManager events and incoming ones are weighed by the Consider methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Abilities.LaserAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.WaypointSystem;
using Path = CydeTia.Gameplay.WaypointSystem.Path;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Entities.Ships.AIShips
{
    public abstract class AIShip : Ship
    {
        #region constants

        public const float HumanPiloting = 0.675f;
        /// <summary>
        /// Widest sideways aim jitter, reached at piloting 0; the Piloting setter scales it by one
        /// minus piloting, so 0.36 gives 7.2 degrees.
        /// </summary>
        public static readonly float MaxRandomAngleOffset = MathHelper.ToRadians(20.0f);
        /// <summary>
        /// Stealth jitter bounds: the Piloting setter lerps from 30 degrees toward 90 degrees by
        /// one minus piloting.
        /// </summary>
        public static readonly float StealthAngleMin = MathHelper.ToRadians(30.0f);
        public static readonly float StealthAngleMax = MathHelper.ToRadians(90.0f);
        //when target is dist away or more, assist chance == 0f.
        public static readonly float MaxAssistDistance = 6750.0f;
        /// <summary>
        /// Kept as reciprocals so GetTargetWeight multiplies instead of divides; distances of 6750
        /// or more normalize to 1, and occlusion of 2000 or more counts fully.
        /// </summary>
        public static readonly float MaxAssistDistanceReciprocal = 1.0f / MaxAssistDistance;
        public static readonly float MaxOcclusionAmount = 2000.0f;
        public static readonly float MaxOcclusionAmountReciprocal = 1.0f / MaxOcclusionAmount;
        public static readonly float StealthWeightMultiplier = 0.5f;
        public const float StealthPatrolPriority = 0.15f;
        public static readonly float PeriodicTargetIntervalMultiplier = 3.0f;
        /// <summary>
        /// Base of the reaction interval: the setter uses one minus piloting times 0.75 seconds,
        /// and SimulatePilotReactionTime later re-rolls it to one minus piloting times 0.75 to 1.75
        /// seconds.
        /// </summary>
        public const float MaxPredictionInterval = 0.75f;
        public const float StealthAcquisitionTimeMultiplier = 2.25f;
        /// <summary>
        /// Squared relative speed used by CheckIfBeingKited; relative speeds up to about 1.73 units
        /// (the square root of 3) count as matching the target.
        /// </summary>
        public const float VelocityDistanceSquaredConsideredSimilarThreshold = 3.0f;
        public const float KiteTimeRecognizeMultiplier = 1.0f;
        public const float MinimumAfterburnerTime = 0.2f;
        public const float WaypointDistanceOffsetEaseSpeed = 0.001f;
        public const float AttackAssistRequestIntervalDefault = 3.0f;
        public const float DefendAssistRequestIntervalDefault = 3.0f;
        /// <summary>
        /// Squared so no square roots are needed: a defend request goes out only with the hitter
        /// within 2000 units, and an existing defend pair is kept until hitter and ally are 2750 or
        /// more apart, a 750-unit band where a pair survives.
        /// </summary>
        protected const float DefenseRequestDistanceThresholdSquared = 2000.0f * 2000.0f;
        protected const float DefenseRequestDistanceLossThresholdSquared = 2750.0f * 2750.0f;
        public const float HostilityWeightMultiplier = 4.25f;
        public const float LOSMaxCheckDistance = 2500.0f;
        /// <summary>
        /// CheckAIDecoy caps piloting at 0.6, so a decoy whose effectiveness plus jitter exceeds
        /// 0.6 can take even the most skilled pilot.
        /// </summary>
        protected const float DecoyCheckPilotingMax = 0.6f;
        /// <summary>
        /// DoGenericAvoidanceLogic divides AvoidanceDamage by a tenth of BaseMaxHP, so damage equal
        /// to 10% of max HP gives a base threat of 1 before the other multipliers.
        /// </summary>
        protected const float AvoidanceDamageHpRatio = 0.1f;
        protected const float AvoidanceDamageFadePerSecond = 60.0f;
        /// <summary>
        /// UpdateDamages divides hostility by sqrt(HostilityDamage / 62.5) clamped to 1..4; the
        /// 1000 cap gives exactly the upper factor of 4.
        /// </summary>
        protected const float HostilityDamageHpRatio = 62.5f;
        protected const float HostilityDamageMax = 1000.0f;
        protected const float HostilityDamageFadePerSecond = 30.0f;
        protected const float RecentDamageFadePerSecond = 40.0f;
        protected static float AvoidanceDamageMax = 600.0f;
        /// <summary>
        /// Per-update fade amounts, each scaled by ClientManager.TimeSmoothMultiplier in
        /// UpdateDamages.
        /// </summary>
        protected static readonly float AvoidanceDamageFade = 1.0f;
        protected static readonly float HostilityDamageFade = 0.5f;
        protected static readonly float RecentDamageFade = 0.6666667f;

        #endregion

        #region properties

        #region basic control

        #region targeting

        public override ushort TargetUID
        {
            get
            {
                return _TargetUID;
            }
            set
            {
                // A new non-zero target reseeds every prediction position with the target's
                // current position, so the smoothing in SimulatePilotReactionTime starts from the
                // new target instead of sweeping over from the old one; the UID must already be in
                // ClientManager.EByID.
                if ((value != 0) && (value != _TargetUID))
                {
                    // Restarting the prediction clock makes the next reaction interval count from
                    // this switch.
                    TimeOfLastPrediction = ClientManager.TotalElapsedGameTimeSeconds;
                    SimulatedTargetPosition = ClientManager.EByID[value].Position2D;
                    TargetPositionOnInterval = SimulatedTargetPosition;
                    LastPredictedTargetPosition = SimulatedTargetPosition;
                    PredictedTargetPosition = SimulatedTargetPosition;
                }

                _TargetUID = value;
            }
        }

        #endregion

        #region AI strategy

        /// <summary>
        /// Changed only through SetStrategy; UpdateLocal dispatches on it every update.
        /// </summary>
        public AIStrategy ActiveStrategy
        {
            get { return _ActiveStrategy; }
        }

        #endregion

        #region helpers

        public override float Piloting
        {
            get
            {
                return _Piloting;
            }
            set
            {
                //account for difficulty
                value *= OptionsManager.GetDifficultyPilotingMultiplier(this);
                
                // The incoming value is first scaled by the difficulty multiplier, then clamped to
                // Epsilon..0.8; the floor keeps PilotingReciprocal finite, and the 0.8 ceiling
                // keeps one minus piloting at 0.2 or more, so TargetPredictionInterval is at least
                // 0.15 seconds and its reciprocal stays finite.
                _Piloting = MathHelper.Clamp(value, MathUtil.Epsilon, 0.8f);

                // Every derived value is cached here because the setter is the only place they
                // change; with a clamped piloting of 0.64 these are squared 0.4096, cubed 0.262,
                // sqrt 0.8, one minus 0.36, one minus sqrt 0.2 and reciprocal 1.5625.
                _PilotingSquared = _Piloting * _Piloting;
                _PilotingCubed = _PilotingSquared * _Piloting;
                _PilotingToTheSixthPower = _PilotingCubed * _PilotingCubed;

                _SqrtPiloting = (float)Math.Sqrt(_Piloting);
                _OneMinusPiloting = (1.0f - _Piloting);
                _OneMinusSqrtPiloting = (1.0f - _SqrtPiloting);
                _PilotingReciprocal = 1.0f / _Piloting;

                // Input easing in UpdateLocal uses piloting directly, so skilled pilots reach
                // their desired turn, thrust and brake ratios sooner.
                _InputEaseSpeed = _Piloting;

                // At 0.64 the interval is 0.27 s with a reciprocal of about 3.70, and the frames
                // value is 0.27 times AvoidanceDamageFadePerSecond (60) = 16.2, which
                // SimulatePilotReactionTime uses to project target velocity ahead.
                TargetPredictionInterval = _OneMinusPiloting * MaxPredictionInterval;
                TargetPredictionIntervalReciprocal = 1.0f / TargetPredictionInterval;
                TargetPredictionIntervalInFrames = TargetPredictionInterval * AvoidanceDamageFadePerSecond;

                // At 0.64: random offset 7.2 degrees, stealth offset lerp(30, 90, 0.36) = 51.6
                // degrees, aim sqrt(0.8) - 0.015 ≈ 0.879, and maneuver response reciprocal 1 /
                // 0.45 ≈ 2.22 per second.
                _RandomOffsetAngle = (_OneMinusPiloting * MaxRandomAngleOffset);
                _StealthOffsetAngle = MathHelper.Lerp(StealthAngleMin, StealthAngleMax, _OneMinusPiloting);
                _Aim = ((float)Math.Sqrt(_SqrtPiloting) - 0.015f);
                _ManueverResponseTimeReciprocal = 1.0f / (_OneMinusPiloting * 1.25f);
                // At 0.64 a stealthed target is lost after 1.44 s above the threshold and found
                // again after 0.45 s below it, and kiting is recognized after 0.59 s; higher
                // piloting keeps targets longer and regains them faster.
                _TimeToLoseStealthTarget = (Piloting * StealthAcquisitionTimeMultiplier);
                _TimeToFindStealthTarget = (_OneMinusSqrtPiloting * StealthAcquisitionTimeMultiplier);
                _TimeToRecognizeKite = ((1.0f - _PilotingSquared) * KiteTimeRecognizeMultiplier);
                // Leadership mirrors piloting; attack assist requests compare it between ships,
                // and RequestAttackAssistance needs it above zero.
                Leadership = _Piloting;
            }
        }
        public float PilotingSquared
        {
            get { return _PilotingSquared; }
        }
        public float PilotingCubed
        {
            get { return _PilotingCubed; }
        }
        public float PilotingToTheSixthPower
        {
            get { return _PilotingToTheSixthPower; }
        }
        public float SqrtPiloting
        {
            get { return _SqrtPiloting; }
        }
        public float OneMinusPiloting
        {
            get { return _OneMinusPiloting; }
        }
        public float OneMinusSqrtPiloting
        {
            get { return _OneMinusSqrtPiloting; }
        }
        public float PilotingReciprocal
        {
            get { return _PilotingReciprocal; }
        }
        public float InputEaseSpeed
        {
            get { return _InputEaseSpeed; }
        }
        public float RandomOffsetAngle
        {
            get { return _RandomOffsetAngle; }
        }
        public float StealthOffsetAngle
        {
            get { return _StealthOffsetAngle; }
        }
        public float Aim
        {
            get { return _Aim; }
        }
        protected float ManueverResponseTimeReciprocal
        {
            get { return _ManueverResponseTimeReciprocal; }
        }
        public float TimeToLoseStealthTarget
        {
            get { return _TimeToLoseStealthTarget; }
        }
        public float TimeToFindStealthTarget
        {
            get { return _TimeToFindStealthTarget; }
        }
        public float TimeToRecognizeKite
        {
            get { return _TimeToRecognizeKite; }
        }

        #endregion

        #region hostility

        public override bool DynamicHostility
        {
            get
            {
                return _DynamicHostility;
            }
            set
            {
                _DynamicHostility = value;
            }
        }

        public override float Hostility
        {
            get
            {
                // Reads return SmartHostility, which UpdateDamages lowers from
                // Statistics.Hostility.Max while dynamic hostility is on; a write sets that max
                // and resets SmartHostility to it.
                return SmartHostility;
            }
            set
            {
                Statistics.Hostility.Max = value;
                SmartHostility = Statistics.Hostility.Max;
            }
        }

        #endregion

        #region special accessors

        public override bool WasPlayerControlled
        {
            get
            {
                return _WasPlayerControlled;
            }
            set
            {
                _WasPlayerControlled = value;
            }
        }

        #endregion

        #endregion

        #region variables

        #region waypoint/targeting offsets

        /// <summary>
        /// Attack offset added to the simulated target when aiming; filled by the offset
        /// calculators or an ability's CalculateAttackOffset, and left unchanged when an intercept
        /// has no solution.
        /// </summary>
        public Vector2 OffsetVectorCalculated = Vector2.Zero;
        /// <summary>
        /// Previous and current random offsets are regenerated on each prediction interval, and
        /// SmoothedRandomOffset blends between them.
        /// </summary>
        protected Vector2 PreviousRandomOffset = Vector2.Zero;
        protected Vector2 CurrentRandomOffset = Vector2.Zero;
        protected Vector2 SmoothedRandomOffset = Vector2.Zero;
        /// <summary>
        /// Prediction chain for SimulatePilotReactionTime: the target position sampled on the
        /// interval, the position projected ahead, the previous simulated position, the
        /// intermediate blend and the resulting simulated position.
        /// </summary>
        protected Vector2 TargetPositionOnInterval = Vector2.Zero;
        protected Vector2 PredictedTargetPosition = Vector2.Zero;
        protected Vector2 PredictionSmoothPosition = Vector2.Zero;
        protected Vector2 LastPredictedTargetPosition = Vector2.Zero;
        protected Vector2 SimulatedTargetPosition = Vector2.Zero;

        #endregion

        #region mask and cloak helpers

        /// <summary>
        /// The defended ally and the entity hitting it; DefendedUID of 0 means no pair, and
        /// SetDefendTargets sets both while ClearDefended clears both.
        /// </summary>
        protected ushort DefendedUID;
        protected ushort DefendedHitterUID;
        /// <summary>
        /// Decoy whose target replaces the real one in CalculateAllTargetProperties, which also
        /// counts its seconds down and drops it.
        /// </summary>
        protected AIDecoy ActiveDecoy;
        protected float ActiveDecoyTimeRemaining;

        #endregion

        #region paths and waypoints

        /// <summary>
        /// Path may be null, in which case DynamicWP drives movement; ActiveWaypoint is a working
        /// waypoint that gets offset and replanned, with its indices restored afterward.
        /// </summary>
        protected Path Path;
        protected DynamicWaypoint DynamicWP;
        protected Waypoint ActiveWaypoint;
        /// <summary>
        /// DynamicAttack toggles this between steering onto the waypoint and attacking the
        /// simulated target.
        /// </summary>
        protected bool CourseAdjustmentActive = false;
        /// <summary>
        /// Eased stand-off distance from the target, set in CalculateWaypointOffsetDistance.
        /// </summary>
        protected float WaypointOffsetDistance;

        #endregion

        #region calculated vectors from other helper vectors

        /// <summary>
        /// Seconds between periodic retargets; SetTarget re-rolls it to 3 to just under 6 seconds.
        /// </summary>
        public float PeriodicTargetInterval = AIShip.PeriodicTargetIntervalMultiplier;
        /// <summary>
        /// Geometry caches refreshed by the CalculateAll methods; distances start at 1 so divisions
        /// made before the first refresh stay finite.
        /// </summary>
        public Vector2 NormalizedVectorToSimulatedTarget = Vector2.One;
        public float DistanceToSimulatedTarget = 1.0f;
        public float DistanceToSimulatedTargetSquared = 1.0f;
        public Vector2 NormalizedVectorToTarget = Vector2.One;
        public float DistanceToTarget = 1.0f;
        public float DistanceToTargetSquared = 1.0f;
        public Vector2 NormalizedVectorToMoveTarget = Vector2.One;
        public float DistanceToMoveTarget = 1.0f;
        public float DistanceToMoveTargetSquared = 1.0f;
        public Vector2 TargetPosition;
        public Vector2 TargetVelocity;
        public float TargetVelocityMagnitude;
        public float TargetVelocityMagnitudeSquared;
        public float FaceDirectionDotToSimulatedTarget;
        public float VelocityDotToSimulatedTarget;
        public float FaceDirectionDotToTarget;
        public float VelocityDotToTarget;
        public Vector2 MoveTargetPosition;
        public float FaceDirectionDotToMoveTarget;
        public float VelocityDotToMoveTarget;

        #endregion
        
        #region stealth target behavior

        /// <summary>
        /// Consecutive seconds the target has spent above or below the stealth threshold; each
        /// resets the other, and HasWeakTarget flips after TimeToLoseStealthTarget or
        /// TimeToFindStealthTarget.
        /// </summary>
        public float TimeTargetAboveStealthThreshold;
        public float TimeTargetBelowStealthThreshold;
        public bool HasWeakTarget;
        protected float TimeElapsedWithSimilarTargetVelocity;

        #endregion

        #region assistance

        /// <summary>
        /// Attack requests are timed by an elapsed counter and defend requests by the time of the
        /// last sent request; both intervals are re-rolled to 3 to 6 seconds after each send.
        /// </summary>
        public bool CanRequestAttackAssist;
        public bool CanRequestDefendAssist;

        public float AttackAssistRequestInterval;
        public float AttackAssistRequestElapsed;
        public float DefendAssistRequestInterval;
        public float DefendAssistRequestLastTime;

        #endregion

        #region line of sight checking

        /// <summary>
        /// Starting at float.MaxValue makes the elapsed time negative, so EndAfterburning cannot
        /// clear the flag until BeginAfterburning has run once.
        /// </summary>
        protected float LastAfterburnerDecisionTime = float.MaxValue;//account for oscillation
        public bool IsMobile = true;
        protected float TimeOfLastPrediction;
        protected float TimeOfLastActiveProjectileChange;
        /// <summary>
        /// Refreshed only on updates where a prediction interval elapsed; between those updates
        /// they keep their last value.
        /// </summary>
        public bool HasProjectileLOS;
        public bool HasMovementLOS;
        public bool HasTeleportLOS;
        public bool HasLaserLOS;

        #endregion

        #region ai strategy

        private AIStrategy _ActiveStrategy;
        /// <summary>
        /// Both count down in UpdateLocal; while ThinkTimeRemaining is above zero, firing and
        /// automatic ability choice wait.
        /// </summary>
        protected float StrategyTimeRemaining;
        protected float TimeStrategyHasBeenActive;
        public float ThinkTimeRemaining;

        #endregion

        #region helpers

        private float _Piloting;//AI of low piloting sees an overall lower update rate for thinking and aiming, choosing abilities, etc
        private float _PilotingSquared;
        private float _PilotingCubed;
        private float _PilotingToTheSixthPower;
        private float _SqrtPiloting;
        private float _OneMinusPiloting;
        private float _OneMinusSqrtPiloting;
        private float _PilotingReciprocal;
        private float _InputEaseSpeed;
        protected float TargetPredictionInterval;
        /// <summary>
        /// 1 on the update where SimulatePilotReactionTime starts a new interval, otherwise 0; it
        /// gates line-of-sight checks and path correction.
        /// </summary>
        public int TargetPredictionIntervalElapsedThisFrame;
        protected float TargetPredictionIntervalReciprocal;
        protected float TargetPredictionIntervalInFrames;
        private float _RandomOffsetAngle;
        private float _StealthOffsetAngle;
        private float _Aim;//piloting multiplier for shooting accuracy
        private float _ManueverResponseTimeReciprocal;
        private float _TimeToLoseStealthTarget; //if can't detect stealth, can see a max target for this amount of time
        private float _TimeToFindStealthTarget; //if the target is stealthy and not visible, ai 'finds' the target again after this time has elapsed and it then has a max LOS target
        private float _TimeToRecognizeKite;
        /// <summary>
        /// 1 only while CheckIfBeingKited sees a matched target velocity and no shot for longer
        /// than TimeToRecognizeKite; reset to 0 on each check.
        /// </summary>
        public int IsBeingKited = 0;
        #endregion

        #region AI command ratios

        /// <summary>
        /// Written by the movement helpers; UpdateLocal zeroes them each update, clamps them, then
        /// eases the applied ratios toward them.
        /// </summary>
        protected float DesiredEngineAccelerationRatio = 0.0f;
        protected float DesiredAngularVelocityRatio = 0.0f;
        protected float DesiredSpaceBrakeRatio = 0.0f;

        #endregion

        #region damage related concerns

        /// <summary>
        /// Fed by CommonDealDirectDamage and faded by UpdateDamages; avoidance and recent damage
        /// cap at 600, and hostility damage caps at 1000 and only grows while dynamic hostility is
        /// on.
        /// </summary>
        protected float AvoidanceDamage;
        protected float HostilityDamage;
        public float RecentDamage;
        protected bool _DynamicHostility = false;
        protected float SmartHostility;

        #endregion

        #region networking helpers

        public bool _WasPlayerControlled = false;

        #endregion

        #region abilities

        /// <summary>
        /// PreviousProjectileAbility holds the ability that was active before a charged projectile
        /// ability took over, so it can be restored when the charge is released.
        /// </summary>
        public ProjectileAbility ActiveProjectileAbility = null;
        public ProjectileAbility PreviousProjectileAbility = null;
        protected float TimeSinceLastProjectileFire = 0.0f;
        /// <summary>
        /// Counters rather than flags: EquipAbilityParsing adds 1 for each teleport or
        /// single-target laser ability added and subtracts 1 per removal, so a ship with two keeps
        /// the capability after losing one.
        /// </summary>
        public int CanTeleport = 0;
        public int HasObstructableLaserAbility = 0;

        #endregion

        #region other logic

        public bool WritesEquipmentPackets = false;

        #endregion

        #region lists

        /// <summary>
        /// Non-passive abilities split by kind; AddAbility inserts by ID without duplicates, and
        /// passive abilities go into none of them.
        /// </summary>
        protected List<ProjectileAbility> ProjectileAbilities = new List<ProjectileAbility>(1);
        protected List<Ability> NormalAbilities = new List<Ability>(0);
        protected List<ChargingAbility> ChargingAbilities = new List<ChargingAbility>(0);

        #endregion

        #region client setup and network helpers

        //these allow adding other entities to defaultEquipment, to prevent an ai controlled ship from automatically equipping something
        private ushort PendingUIDOfOwner;
        /// <summary>
        /// Equipment IDs recorded by the public constructor; null when it was given no equipment.
        /// </summary>
        protected List<ushort> DefaultEquipmentIDs = null;

        #endregion

        #endregion

        #region constructors

        /// <summary>
        /// Equips each given item, records the IDs now on every equip node, then unequips all
        /// nodes, so the ship ends with only the ID list and no equipment; the IDs must be read
        /// after equipping, because they come from the nodes.
        /// </summary>
        public AIShip(Hull hull, params Equipment[] equipment) : base(hull)
        {
            if (equipment.Length > 0)
            {
                DefaultEquipmentIDs = new List<ushort>();
            }

            for (int i = 0; i < equipment.Length; i++)
            {
                Equip(equipment[i], -1);
            }

            for (int n = 0; n < Hull.EquipNodes.Length; n++)
            {
                for (int m = 0; m < Hull.EquipNodes[n].EquippedObjectIDs.Count; m++)
                {
                    DefaultEquipmentIDs.Add(Hull.EquipNodes[n].EquippedObjectIDs[m]);
                }
            }

            //unequip shitty equipments
            for (int o = 0; o < Hull.EquipNodes.Length; o++)
            {
                Hull.EquipNodes[o].UnEquipAll(this);
            }
        }

        /// <summary>
        /// Equips from the ID list only when IsLocal is 1; in every case it creates the dynamic
        /// waypoint that ActiveWaypoint starts from and sets the first attack assist interval to 3
        /// seconds.
        /// </summary>
        protected AIShip(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs) : base(hull, isLocal, id)
        {
            //only equip stuff on client side and not server since it shouldn't be rendered on server
            if ((IsLocal == 1) && (defaultEquipmentIDs != null))
            {
                for (int q = 0; q < defaultEquipmentIDs.Count; q++)
                {
                    Equip(EquipmentManager.EquipmentByID[defaultEquipmentIDs[q]], -1);
                }
            }

            DynamicWP = new DynamicWaypoint();
            ActiveWaypoint = DynamicWP.Waypoint;
            AttackAssistRequestInterval = AttackAssistRequestIntervalDefault;
        }

        #endregion

        #region methods

        #region equipment and abilities

        public override void AddAbility(Ability ability)
        {
            base.AddAbility(ability);
            ability = Abilities[ability.ID];//only adding/removing abilities in backing field, so call the getter to ensure that it gets double checked

            // Charging is tested before projectile, so a charging ability is filed only under
            // ChargingAbilities; AddUnique compares by ID, so adding the same ID twice leaves one
            // entry.
            if (ability.IsChargingAbility == true)
            {
                ChargingAbilities.AddUnique(ability as ChargingAbility, new DoubleInstanceBool<ChargingAbility, ChargingAbility>((a, b) => a.ID == b.ID));
            }
            else if (ability.IsProjectileAbility == true)
            {
                ProjectileAbilities.AddUnique(ability as ProjectileAbility, new DoubleInstanceBool<ProjectileAbility, ProjectileAbility>((a, b) => a.ID == b.ID));
            }
            else if (ability.IsPassiveAbility == false)
            {
                NormalAbilities.AddUnique(ability, new DoubleInstanceBool<Ability, Ability>((a, b) => a.ID == b.ID));
            }
            //don't put passive abilities into any list

            EquipAbilityParsing(ability, 1);
        }

        public override void RemoveAbility(Ability ability)
        {
            base.RemoveAbility(ability);

            // Removal tests projectile before charging, and every other kind, passive included,
            // falls through to NormalAbilities, where List.Remove of an absent item changes
            // nothing.
            if (ability.IsProjectileAbility == true)
            {
                ProjectileAbilities.Remove(ability as ProjectileAbility);
            }
            else if (ability.IsChargingAbility == true)
            {
                ChargingAbilities.Remove(ability as ChargingAbility);
            }
            else
            {
                NormalAbilities.Remove(ability);
            }

            EquipAbilityParsing(ability, -1);
        }

        protected virtual void EquipAbilityParsing(Ability ability, int equipDelta)
        {
            // Charging abilities are judged by the ability they wrap, so a charged teleport or
            // laser still updates the counters; equipDelta is +1 on add and -1 on remove.
            if (ability.IsChargingAbility == true)
            {
                ability = (ability as ChargingAbility).ModifiedAbility;
            }

            if (ability.IsTeleportAbility == true)
            {
                CanTeleport += equipDelta;
            }

            if ((ability is LaserAbility) && ((ability as LaserAbility).CanHitMultipleTargets == 0))
            {
                HasObstructableLaserAbility += equipDelta;
            }
        }

        #endregion

        #region assistance

        public override float DealDirectDamage(Ability ability, float damage, ushort damageDealerUID, Vector2 relativeHitPosition, bool playAudio = true)
        {
            // Base damage is applied first, then assist requests and damage counters update; the
            // base result is returned unchanged.
            float number = base.DealDirectDamage(ability, damage, damageDealerUID, relativeHitPosition, playAudio);
            CommonDealDirectDamage(ability, damage, damageDealerUID);
            return number;
        }

        private void CommonDealDirectDamage(Ability ability, float damage, ushort damageDealerUID)
        {
            // A defend assist is tried only once DefendAssistRequestInterval seconds have passed
            // since the last sent request; RequestDefendAssistance updates that time only when it
            // actually sends.
            if ((CanRequestDefendAssist == true) && (ClientManager.TotalElapsedGameTimeSeconds - DefendAssistRequestLastTime >= DefendAssistRequestInterval))
            {
                RequestDefendAssistance();
            }

            // The dealer UID must be in EByID; only dealers EntityIsEnemySmart calls enemies feed
            // the counters.
            Entity dealer = ClientManager.EByID[damageDealerUID];

            if (EntityIsEnemySmart(dealer) == true)
            {
                // Attached dealers never raise HostilityDamage.
                if ((_DynamicHostility == true) && (dealer.IsAttached == false))
                {
                    HostilityDamage += damage;
                }

                // Null and projectile abilities skip avoidance damage, since
                // DoGenericAvoidanceLogic scores incoming projectiles one by one; 700 damage from
                // a non-projectile ability stops at the 600 cap.
                if ((ability != null) && (ability.IsProjectileAbility == false))
                {
                    AvoidanceDamage += damage;
                    AvoidanceDamage = Math.Min(AvoidanceDamage, AvoidanceDamageMax);
                }

                RecentDamage += damage;//only really used to potentially adjust engine/afterburner amount
                RecentDamage = Math.Min(RecentDamage, AvoidanceDamageMax);
            }
        }

        #endregion

        public override void Spawn(bool writePacket, bool spawnAtNearestSpawnPoint = true, bool doMedia = true)
        {
            base.Spawn(writePacket, spawnAtNearestSpawnPoint, doMedia);
            // Backdating the acquire time by PeriodicTargetInterval makes a full interval already
            // elapsed at spawn; zeroing the counters keeps threat from a previous life from
            // carrying over.
            TimeOfLastTargetAcquire = ClientManager.TotalElapsedGameTimeSeconds - PeriodicTargetInterval;
            AvoidanceDamage = 0.0f;
            HostilityDamage = 0.0f;
        }

        #region target setting and picking functions

        /// <summary>
        /// Picks the heaviest valid enemy across every enemy faction list, with the defended pair's
        /// weight as the bar to beat, then weighs faction paths against that result; a null target
        /// still restarts the retarget clock in SetTarget.
        /// </summary>
        protected virtual void SetTargetToHighestWeightEnemy()
        {
            Entity target = null;
            Entity candidate = null;

            //default to whatever this ai is defending
            float currentWeight = GetDefendedTargetLowerBoundWeight();
            float newWeight;

            for (int i = 0; i < Faction.EnemyEntities.Count; i++)
            {
                for (int j = 0; j < Faction.EnemyEntities[i].Count; j++)
                {
                    candidate = Faction.EnemyEntities[i][j];

                    if (CheckIfInvalidTarget(candidate) == true)
                    {
                        continue;
                    }

                    newWeight = GetTargetWeight(candidate);

                    // Only a strictly greater weight wins, so ties keep the earlier candidate, and
                    // nothing is picked if no one beats the defended weight.
                    if (newWeight > currentWeight)
                    {
                        currentWeight = newWeight;
                        target = candidate;
                    }
                }
            }

            //now check waypoints
            float dynamicCmp = currentWeight;
            float pathCmp = Single.MinValue;

            // Immobile ships skip path choice and keep their current Path.
            if (IsMobile == true)
            {
                Waypoint desiredWP;
                Waypoint wp = new Waypoint();

                // With a named current path, its own best waypoint weight becomes the bar, so
                // another path must beat it rather than the enemy weight.
                if ((Path != null) && (Path.Name != null))
                {
                    pathCmp = Path.GetHighestWaypointWeight(this, out desiredWP);
                    currentWeight = pathCmp;
                }
                List<Path> paths = ClientManager.Paths[Faction.Type];
                var cPath = Path;

                for (int i = 0; i < paths.Count; i++)
                {
                    newWeight = paths[i].GetHighestWaypointWeight(this, out desiredWP);
                    pathCmp = Math.Max(pathCmp, newWeight);

                    // wp stays a default Waypoint unless a path beats the bar here.
                    if (newWeight > currentWeight)
                    {
                        Path = paths[i];
                        wp = desiredWP;
                        currentWeight = newWeight;
                    }
                }
                
                // A path survives only if its best weight reaches half the enemy or defend weight;
                // enemy weight 4 and best path weight 1.5 gives 1.5 < 2, so the path is dropped
                // and the target followed.
                if (pathCmp < dynamicCmp * 0.5f)
                {
                    Path = null;
                }
                else if (Path != cPath)
                {
                    // Only a path switch moves ActiveWaypoint, so progress along the current path
                    // survives re-evaluation.
                    ActiveWaypoint = wp;
                }
            }

            //now set target
            SetTarget(target);
        }

        public override void SetPath(Path path)
        {
            Path = path;
            // The out parameter writes the best waypoint straight into ActiveWaypoint; path must
            // not be null.
            path.GetHighestWaypointWeight(this, out ActiveWaypoint);
        }

        protected virtual void SetTarget(Entity target)
        {
            if (target != null)
            {
                // Going through the TargetUID setter reseeds prediction state when the UID
                // changes.
                TargetUID = target.UID;
                HasWeakTarget = false;

                // Checked decoys are offered in order until CheckAIDecoy accepts one, so at most
                // one decoy takes effect per retarget.
                for (int i = 0; i < ClientManager.AIDecoysChecked.Count; i++)
                {
                    if (CheckAIDecoy(ClientManager.AIDecoysChecked[i]) == true)
                    {
                        break;
                    }
                }

                DynamicWP.Target = target;
            }

            // Runs for null targets too; NextDouble in [0,1) makes the next interval 3 to just
            // under 6 seconds.
            TimeOfLastTargetAcquire = ClientManager.TotalElapsedGameTimeSeconds;
            PeriodicTargetInterval = ((float)ClientManager.Rand.NextDouble() + 1.0f) * PeriodicTargetIntervalMultiplier;
        }

        protected void ClearTarget()
        {
            // The setter skips its reseed for 0, so prediction positions keep their last values.
            TargetUID = 0;
        }

        protected void SetDefendTargets(Entity target, Entity defendRequester)
        {
            // target must not be null; the requester becomes the defended ally and target its
            // hitter.
            SetTarget(target);
            DefendedUID = defendRequester.UID;
            DefendedHitterUID = target.UID;
        }

        protected void ClearDefended()
        {
            DefendedUID = 0;
            DefendedHitterUID = 0;
        }

        protected bool CheckIfInvalidTarget(Entity target)
        {
            // Dead entities, super entities and anything ClientManager.SameOrOwned relates to this
            // ship's UID are never candidates.
            return ((target.Live == 0) || (target.IsSuperEntity == true) || ClientManager.SameOrOwned(target.UID, UID));
        }

        protected virtual float GetTargetWeight(Entity target, bool isFriendly = false)
        {
            // Returns -1 for ignored entities, so any non-negative bar rejects them; otherwise the
            // result multiplies distance, priority, missing health, occlusion, hostility and
            // beacon factors.
            if (target.IgnoredByAI == true)
            {
                return -1.0f;
            }

            Vector2 interceptOffset = new Vector2();

            if (IsMobile == true)
            {
                // Distance is measured to where the target will be when this ship, at top speed,
                // could reach it; immobile ships use its current position.
                interceptOffset = MathUtil.GetInterceptOffset((GetTopSpeed() + MathUtil.Epsilon), Position2D, target.Position2D, target.Velocity2D, 180.0f);
            }

            Vector2 addedOffset = new Vector2();
            addedOffset.X = target.Position2D.X + interceptOffset.X - Position2D.X;
            addedOffset.Y = target.Position2D.Y + interceptOffset.Y - Position2D.Y;

            float stealthAmount = 0.0f;

            if (isFriendly == false)
            {
                // Friendly weighing skips stealth; StealthAmountOf is halved by
                // StealthWeightMultiplier, and attached targets keep only a third of that.
                stealthAmount = StealthAmountOf(target.UID) * StealthWeightMultiplier;
            }

            if (target.AttachNode != null)
            {
                stealthAmount *= 0.3333f;//always see a masked guy
            }

            float distance = (float)Math.Sqrt(addedOffset.X * addedOffset.X + addedOffset.Y * addedOffset.Y);
            float normalDist = distance * MaxAssistDistanceReciprocal;
            normalDist = Math.Min(1.0f, normalDist);
            // Ranges from 3.5 at distance 0 to 0.1 at 6750 or more; 3375 units without stealth
            // gives 3.5 - 3.4 × 0.5 = 1.8, and a stealth weight of 0.5 moves the lerp to 0.75 for
            // 0.95.
            float selectionDistanceWeight = (3.5f - (3.4f * MathHelper.Lerp(normalDist, 1.0f, stealthAmount)));

            // combatRatio is the missing share of shield plus hull; at half health and priority 1
            // the weight is 1 + 0.25 = 1.25, and priority 2 lowers the exponent to 0.25 for 1 +
            // 0.25^0.25 ≈ 1.71. Math.Max keeps a zero priority from dividing by zero.
            float combatRatio = 1.0f - ((target.Statistics.Shield.Current + target.Statistics.Hull.Current) / (target.Statistics.Shield.AbsoluteMax + target.Statistics.Hull.AbsoluteMax));
            float combatRatioWeight = 1.0f + (float)Math.Pow(combatRatio * 0.5f, 1.0f / Math.Max(MathUtil.Epsilon, target.Priority * target.Priority));

            float occlusion = 1.0f;

            if ((IsMobile == true) && (distance < LOSMaxCheckDistance))
            {
                // Computed only for mobile ships within 2500 units; occlusion of 2000 or more
                // bottoms out at 0.25, so a hidden target keeps a quarter of its weight.
                occlusion = 1.0f - (Math.Min(1.0f, ClientManager.GetTotalOcclusionToTarget(this, target.Position2D, target.Velocity2D) * MaxOcclusionAmountReciprocal) * 0.75f);
            }//if occlusion is 1.0, nothing is happening. if it is 0, ai can't see target. less multiplication uses less cpu here.

            float ownerMod;

            // Attached targets scale with hostility and free ones with one minus hostility, both
            // times 4.25; at hostility 0.75 that is 3.19 against 1.06.
            if (target.AttachNode != null)
            {
                ownerMod = (Hostility * HostilityWeightMultiplier);
            }
            else
            {
                ownerMod = (1.0f - Hostility) * HostilityWeightMultiplier;
            }

            // Each beacon on the target adds half: two beacons double the weight.
            float attachedWeight = 1.0f + (GetNumberOfBeaconsOnTarget(target.UID) * 0.5f);

            return (selectionDistanceWeight * target.Priority * combatRatioWeight * occlusion * ownerMod * attachedWeight);
        }

        protected float GetTargetWeight(ushort uid, bool isFriendly = false)
        {
            // The UID must be in EByID.
            return GetTargetWeight(ClientManager.EByID[uid], isFriendly);
        }

        protected virtual float GetDefendedTargetLowerBoundWeight()
        {
            // The defended ally's friendly weight times its hitter's weight times twice one minus
            // hostility, so lower hostility ranks defence higher; 0 when there is no valid pair.
            if (CheckDefendTargetValidity() == true)
            {
                return (GetTargetWeight(DefendedUID, true)
                            * (1.0f - Hostility) * 2.0f
                            * GetTargetWeight(DefendedHitterUID)
                        );
            }
            else
            {
                return 0.0f;
            }
        }

        protected bool CheckDefendTargetValidity()
        {
            // Drops the pair once hitter and ally are 2750 or more apart, while 2749 still keeps
            // it; both UIDs must still be in EByID.
            if (DefendedUID == 0)
            {
                return false;
            }

            Entity defended = ClientManager.EByID[DefendedUID];
            Entity defendedHitter = ClientManager.EByID[DefendedHitterUID];//no live checks here for special cases

            Vector2 v;
            v.X = defendedHitter.Position2D.X - defended.Position2D.X;
            v.Y = defendedHitter.Position2D.Y - defended.Position2D.Y;

            float distanceSquared = v.X * v.X + v.Y * v.Y;

            if (distanceSquared >= DefenseRequestDistanceLossThresholdSquared)
            {
                ClearDefended();
                return false;
            }

            return true;
        }
        #endregion

        protected void AttemptToFireActiveProjectile()
        {
            // A paused game (time multiplier 0) never fires.
            if (ClientManager.GameTimeMultiplier.Value == 0.0f)
            {
                return;
            }

            if (ActiveProjectileAbility != null)
            {
                // A charging ability blocks firing only when the active projectile ability has a
                // charging ability of its own.
                if ((ActiveChargingAbility == null) || (ActiveProjectileAbility.ChargingAbility == null))
                {
                    // The roll rand^(20 × (1 - piloting)) must lift ShouldActivate above piloting;
                    // at piloting 0.64 a roll of 0.9 gives 0.9^7.2 ≈ 0.47, so ShouldActivate must
                    // exceed about 1.37.
                    if ((HasProjectileLOS == true) && (ThinkTimeRemaining <= 0.0f)
                            && (ActiveProjectileAbility.ShouldActivate(this) * Math.Pow(ClientManager.Rand.NextDouble(), OneMinusPiloting * 20.0f)) > Piloting)
                    {
                        ActiveProjectileAbility.TryActivate(false);
                        // This reset feeds the kite check and the same-ability bonus in
                        // SelectOptimalProjectileAbility.
                        TimeSinceLastProjectileFire = 0.0f;
                    }
                }
            }
        }

        public virtual void DoAutomaticAbilityActivations()
        {
            if (ClientManager.GameTimeMultiplier.Value == 0.0f)
            {
                return;
            }

            if (ThinkTimeRemaining <= 0.0f)
            {
                // An active charge is released when ShouldActivate^5.73 beats rand times one minus
                // piloting; if it is not released, normal selection below still runs this update.
                if (ActiveChargingAbility != null)
                {
                    if (Math.Pow(ActiveChargingAbility.ShouldActivate(this), 5.73f) > ClientManager.Rand.NextDouble() * OneMinusPiloting)
                    {
                        ActiveChargingAbility.ForceActivation = 1;
                        
                        if (ActiveChargingAbility.ModifiedAbility.IsProjectileAbility == true)
                        {
                            // Restores the projectile ability saved when the charge began.
                            ActiveProjectileAbility = PreviousProjectileAbility;//popup PreviousProjectileAbility
                        }

                        return;
                    }
                }

                float currentMax = 0.0f;
                float val = 0.0f;
                Ability chosenAbility = null;
                for (int i = 0; i < NormalAbilities.Count; i++)
                {
                    // Each score is ShouldActivate times rand^(1 - sqrt piloting); at piloting
                    // 0.64 the exponent is 0.2, so a roll of 0.5 scales by 0.87, and lower
                    // piloting adds more noise. Only scores above 0 can be chosen.
                    val = NormalAbilities[i].ShouldActivate(this) * (float)Math.Pow(ClientManager.Rand.NextDouble(), OneMinusSqrtPiloting);
                    if (val > currentMax)
                    {
                        chosenAbility = NormalAbilities[i];
                        currentMax = val;
                    }
                }

                for (int i = 0; i < ChargingAbilities.Count; i++)
                {
                    // Charging abilities that wrap a projectile needing LOS are passed over while
                    // HasProjectileLOS is false.
                    if ((HasProjectileLOS == true) || !(ChargingAbilities[i].ModifiedAbility is ProjectileAbility)
                            || ((ChargingAbilities[i].ModifiedAbility as ProjectileAbility).RequiresLOS == false))
                    {
                        val = ChargingAbilities[i].ShouldActivate(this) * (float)Math.Pow(ClientManager.Rand.NextDouble(), OneMinusSqrtPiloting);
                        if (val > currentMax)
                        {
                            chosenAbility = ChargingAbilities[i];
                            currentMax = val;
                        }
                    }
                }

                // A best score of 0.8 gives 0.8^5.73 ≈ 0.28; with one minus piloting 0.36 the
                // ability fires when rand is below about 0.77, roughly 77% of the time.
                if ((chosenAbility != null) && (Math.Pow(currentMax, 5.73f) > ClientManager.Rand.NextDouble() * OneMinusPiloting))
                {
                    // A chosen charged projectile ability becomes the active projectile ability
                    // while charging, and the old one is saved for restoring on release.
                    if ((chosenAbility.IsChargingAbility == true) && ((chosenAbility as ChargingAbility).ModifiedAbility.IsProjectileAbility == true))
                    {
                        PreviousProjectileAbility = ActiveProjectileAbility;//save it to be used upon charge abilities expiring. set it back
                        ActiveProjectileAbility = (chosenAbility as ChargingAbility).ModifiedAbility as ProjectileAbility;
                    }

                    chosenAbility.TryActivate(false);
                }
            }
        }

        #region projectile avoidance logic
        
        /// <summary>
        /// Scores the threat to ai from enemy projectiles near the ability owner: each projectile
        /// closing within a piloting-dependent cone adds damage weighted by its age and stealth,
        /// and the sum is floored by recent non-projectile damage. Hit lists are cleared before and
        /// after, so none remain afterward.
        /// </summary>
        public static float DoGenericAvoidanceLogic(Ability ability, AIShip ai, float checkRadius, bool isProjectileKilling = false, bool isProjectileMoving = false, bool canHitStealth = false, float genericAvoidanceMultiplier = 1.0f)
        {
            ability.ClearHitLists();
            ClientManager.GetEnemyProjectileCircleCollisions(ability, ClientManager.EByID[ability.OwnerUID].Position2D, checkRadius,
                                                                (isProjectileKilling == false), (isProjectileMoving == false), (canHitStealth == true));//technically check circle needed is: (ability.Range + checkRadius), but range is usually way bigger than what is needed, botehring performance. could be adjusted to this value now though

            float threat = 0.0f;
            Vector2 i_pToA = new Vector2();
            Vector2 i_pVel = new Vector2();

            for (int i = 0; i < ability.HitEnemyProjectiles.Count; i++)
            {
                var p = ability.HitEnemyProjectiles[i];

                // Vector from projectile to ship and projectile velocity relative to the ship; the
                // ship's 3D velocity maps X and Z onto the plane.
                i_pToA.X = ai.Position2D.X - p.Position.X;
                i_pToA.Y = ai.Position2D.Y - p.Position.Y;
                i_pVel.X = p.Velocity.X - ai.SimulationState.Velocity.X;//assume a non moving circle
                i_pVel.Y = p.Velocity.Y - ai.SimulationState.Velocity.Z;

                float lengthA = (float)Math.Sqrt(i_pToA.X * i_pToA.X + i_pToA.Y * i_pToA.Y) + MathUtil.Epsilon;
                float lengthB = (float)Math.Sqrt(i_pVel.X * i_pVel.X + i_pVel.Y * i_pVel.Y) + MathUtil.Epsilon;

                // Cosine between approach direction and relative velocity; the epsilons keep it
                // finite for resting or overlapping cases.
                float dot = (i_pToA.X * i_pVel.X + i_pToA.Y * i_pVel.Y) / (lengthB * lengthA);

                // The threshold lerps from about 0.262 at piloting 0 to about 0.707 at piloting 1
                // (0.547 at 0.64), so better pilots ignore projectiles not aimed closely at them.
                if (dot <= MathHelper.Lerp(MathHelper.ToRadians(15.0f), MathUtil.CosPiOver4, ai.Piloting))//45 degrees or 15 large
                {
                    continue;
                }

                // Age in seconds times ManueverResponseTimeReciprocal, capped at 1 and cubed; at
                // 2.22 per second a 0.2 s old projectile counts 0.444³ ≈ 0.088, and from 0.45 s on
                // it counts fully.
                var i_multiplier = Math.Min(1.0f, (p.Lifetime - p.LifetimeRemaining) * ai.ManueverResponseTimeReciprocal);
                i_multiplier *= i_multiplier * i_multiplier;

                if (p.IsStealth == true)
                {
                    i_multiplier *= 0.2f;//note that ManueverResponse... will be 100% if target is not tracked. 20% is a low number but ai is still slightly aware of the projec.
                }

                threat += ai.Piloting * i_multiplier * p.Damage * AlphaEaseStiffness;
            }

            ability.ClearHitLists();

            if (genericAvoidanceMultiplier != 0.0f)
            {
                // AvoidanceDamage 100 against BaseMaxHP 1000 gives 100 / 100 = 1, times piloting
                // 0.64 = 0.64 before the multiplier; a multiplier of 0 skips this floor.
                threat = Math.Max(threat, (ai.AvoidanceDamage / (ai.BaseMaxHP * AvoidanceDamageHpRatio)) * genericAvoidanceMultiplier * ai.Piloting);
            }

            if (ability.IsMovementAbility == true)
            {
                // Movement abilities scale the final threat by Evasiveness.
                threat *= ai.Evasiveness;
            }

            return threat;
        }

        public static float DoConeAbilityLogic(AIShip ai, PersistentCone cone)
        {
            // Returns 0 without a target or when the target is immovable and the cone cannot hit
            // such targets.
            if (ai.TargetUID == 0)
            {
                return 0.0f;
            }
            Entity target = ClientManager.EByID[ai.TargetUID];

            if ((cone.CanHitImmovable == false) && (target.IsImmovable == true))
            {
                return 0.0f;
            }

            // The closest cone point is found for ai.TargetPosition, which includes the random aim
            // offset, while the distance below is measured to the target's true position.
            Vector2 coneComparison = MathUtil.FindPointOnConeClosestToPoint(ai.Position2D, ai.SimulationState.FaceDirection, cone.Length, cone.ConeAngle, ai.TargetPosition);

            Vector2 v = new Vector2();
            v.X = target.Position2D.X - coneComparison.X;
            v.Y = target.Position2D.Y - coneComparison.Y;
            float dist = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);//actual dist (assuming target is circle)

            // Tolerance grows as piloting falls: radius times 1 + 5(1 - piloting). Radius 100 at
            // piloting 0.64 gives 280; a distance of 140 is a ratio of 0.5, raised to 1.92 ≈ 0.26,
            // scoring 0.74, and 280 or more scores 0.
            float perMult = Math.Max(0.0f, 1.0f - (float)Math.Pow(dist / (target.BoundingSphere.Radius * (1.0f + ai.OneMinusPiloting * 5.0f)), ai.Piloting * 3.0f));
            perMult *= ai.ManueverResponseMultiplier();
            perMult *= (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusPiloting);//even the best wont use on certain occasions

            return perMult;
        }

        #endregion

        public void SelectOptimalProjectileAbility()
        {
            float worth;
            float maxWorth = float.MinValue;
            ProjectileAbility chosenAbility = null;

            float timeSinceLastChange = ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastActiveProjectileChange;
            if (ActiveChargingAbility != null)
            {
                //prevent change for projAbilities while charging a charge ability
                return;
            }
            // Re-selection is throttled to once per 2(1 - piloting) seconds, 0.72 s at piloting
            // 0.64.
            if (timeSinceLastChange >= OneMinusPiloting * 2.0f)
            {
                for (int i = 0; i < ProjectileAbilities.Count; i++)
                {
                    // Abilities that cannot activate are neither chosen nor able to clear the
                    // active one.
                    if (ProjectileAbilities[i].CanActivate() == true)
                    {
                        worth = ProjectileAbilities[i].ShouldSetAsActiveProjectileAbility(this);

                        if ((ActiveProjectileAbility != null) && (ProjectileAbilities[i].ID == ActiveProjectileAbility.ID))
                        {
                            // Fired 0.0625 s ago gives 0.0625^0.25 = 0.5, doubling worth; fired 16
                            // s ago gives 2, halving it.
                            worth = worth * (1.0f / (float)Math.Pow(TimeSinceLastProjectileFire + MathUtil.Epsilon, 0.25));//fire same ability more often
                        }

                        if (worth > maxWorth)
                        {
                            chosenAbility = ProjectileAbilities[i];
                            maxWorth = worth;
                        }
                        else if ((worth == float.MinValue) && (ActiveProjectileAbility != null) && (ProjectileAbilities[i].ID == ActiveProjectileAbility.ID))
                        {
                            // float.MinValue never beats the starting maxWorth, so this is where
                            // the active ability reports itself unusable and is dropped.
                            ActiveProjectileAbility = null;///set null so it gets reselected at a later time
                        }
                    }
                }

                // Nothing is adopted unless the best worth is positive; adopting restarts the
                // throttle.
                if (maxWorth > 0.0f)
                {
                    ActiveProjectileAbility = chosenAbility;
                    TimeOfLastActiveProjectileChange = ClientManager.TotalElapsedGameTimeSeconds;
                }
            }
        }

        public override void AbilityActivated(Ability ability)
        {
            // After a non-passive activation the AI waits the shorter of the remaining cooldown
            // and a skill delay, at piloting 0.64 0.2 s after projectiles and 0.36 s after other
            // abilities.
            if (ability.IsPassiveAbility == false)
            {
                if (ability.IsProjectileAbility == true)
                {
                    ThinkTimeRemaining = Math.Min(ability.CooldownRemaining, OneMinusSqrtPiloting);
                }
                else
                {
                    ThinkTimeRemaining = Math.Min(ability.CooldownRemaining, OneMinusPiloting);
                }
            }

            base.AbilityActivated(ability);
        }
        #endregion

        #region movement methods

        protected void DynamicAttack()
        {
            // Two modes with hysteresis: attacking ends when the velocity ray test against the
            // waypoint's full radius returns below 0, and adjustment ends only when the test
            // against a tenth of that radius returns above 0, so the ship does not flip modes at
            // the edge.
            if (CourseAdjustmentActive == true)
            {
                RotateToTarget();
                ChaseTarget();

                if (MathUtil.RectangleRayCirlceIntersection(new RectangleRay(ref Position2D, ref VelocityDirection, float.MaxValue), ActiveWaypoint.Position, ActiveWaypoint.Radius * 0.1f) > 0.0f)
                {
                    CourseAdjustmentActive = false;
                }
            }
            else
            {
                RotateToSimulatedTarget();
                AttackPhaseAccelerationLogic();

                if (MathUtil.RectangleRayCirlceIntersection(new RectangleRay(ref Position2D, ref VelocityDirection, float.MaxValue), ActiveWaypoint.Position, ActiveWaypoint.Radius) < 0.0f)
                {
                    CourseAdjustmentActive = true;
                }
            }
        }

        protected void OrbitTarget()
        {
            if (Engine == null)
            {
                return;
            }

            RotateToTarget();
            // Thrust is the facing component toward the move target, 0 when facing away;
            // afterburning needs facing within 15 degrees (cos π/12 ≈ 0.966) and a target that is
            // not weak.
            DesiredEngineAccelerationRatio = Math.Max(0.0f, FaceDirectionDotToMoveTarget);

            if ((FaceDirectionDotToMoveTarget > MathUtil.CosPiOver12) && (HasWeakTarget == false))
            {
                BeginAfterburning();
            }
            else
            {
                EndAfterburning();
            }
        }

        protected void ChaseTarget()
        {
            if (Engine == null)
            {
                return;
            }

            RotateToTarget();
            // The fifth power keeps thrust low until well aligned: dot 0.9 gives 0.59 and dot 0.7
            // gives 0.17, and negative dots clamp to 0.
            DesiredEngineAccelerationRatio = Math.Max(0.0f, FaceDirectionDotToMoveTarget * FaceDirectionDotToMoveTarget * FaceDirectionDotToMoveTarget * FaceDirectionDotToMoveTarget * FaceDirectionDotToMoveTarget);

            // Brakes with the squared backward velocity component, dropping values under 0.1, that
            // is backward components below about 0.316.
            float dotVelocity = Math.Max(0.0f, -VelocityDotToMoveTarget);
            dotVelocity *= dotVelocity;

            if (dotVelocity < 0.1f)
            {
                dotVelocity = 0.0f;
            }

            DesiredSpaceBrakeRatio = dotVelocity;

            if (FaceDirectionDotToMoveTarget > MathUtil.CosPiOver12)
            {
                BeginAfterburning();
            }
            else
            {
                EndAfterburning();
            }
        }
        
        protected void RaceToTarget()
        {
            if (Engine == null)
            {
                return;
            }

            RotateToTarget();

            // Cubed facing for thrust; braking is one minus velocity alignment, zeroed below 0.25,
            // so no brake while velocity is within about 41 degrees of the target direction.
            DesiredEngineAccelerationRatio = Math.Max(0.0f, FaceDirectionDotToMoveTarget * FaceDirectionDotToMoveTarget * FaceDirectionDotToMoveTarget);

            DesiredSpaceBrakeRatio = Math.Max(0.0f, 1.0f - VelocityDotToMoveTarget);

            if (DesiredSpaceBrakeRatio < 0.25f)
            {
                DesiredSpaceBrakeRatio = 0.0f;
            }

            // Afterburning needs facing within 30 degrees (cos π/6 ≈ 0.866).
            if (FaceDirectionDotToMoveTarget > MathUtil.CosPiOver6)
            {
                BeginAfterburning();
            }
            else
            {
                EndAfterburning();
            }
        }

        protected void EvasiveManuevers()
        {
            if (Engine == null)
            {
                return;
            }

            RotateToTarget();                

            // Full thrust and afterburner whatever the facing, braking only the velocity component
            // pointing away from the move target.
            DesiredEngineAccelerationRatio = 1.0f;

            BeginAfterburning();

            DesiredSpaceBrakeRatio = Math.Max(0.0f, -VelocityDotToMoveTarget);
        }

        protected void RetreatFromTarget()
        {
            if (Engine == null)
            {
                return;
            }

            // Thrust equals the facing component away from the move target; afterburning starts
            // within 30 degrees of directly away (dot below cos 5π/6 ≈ -0.866), and no brake is
            // used.
            RotateAwayFromTarget();
            DesiredEngineAccelerationRatio = Math.Max(0.0f, -FaceDirectionDotToMoveTarget);


            if (FaceDirectionDotToMoveTarget < MathUtil.Cos5PiOver6)
            {
                BeginAfterburning();
            }
            else
            {
                EndAfterburning();
            }

            DesiredSpaceBrakeRatio = 0.0f;
        }

        protected void SlowRetreatFromTarget()
        {
            if (Engine == null)
            {
                return;
            }

            RotateAwayFromTarget();
            DesiredEngineAccelerationRatio = Math.Max(0.0f, -FaceDirectionDotToMoveTarget);
            // A fixed third of full brake limits retreat speed; no afterburner call is made, so it
            // stays off after UpdateLocal's reset.
            DesiredSpaceBrakeRatio = 0.333f;
        }

        protected void RotateToTarget()
        {
            if (Engine == null)
            {
                return;
            }

            int RotationDirection = 0;
            float scaledMaxAngularVelocity = Statistics.AngularVelocity.Max * Statistics.Manueverability.Max;
            // Angle the ship would still turn while its current angular velocity eases to zero,
            // signed by turn direction; the facing is rotated by it so the decision uses where the
            // nose will stop, not where it points now.
            float timeEaseToCompleteGivenTime = (float)Math.Sign(SimulationState.AngularVelocityRatio) * MathUtil.CalculateDistanceForEaseToCompleteInGivenTime2(AngularVelocityRatioEaseSpeed, SimulationState.AngularVelocityRatio, MathUtil.Epsilon) * scaledMaxAngularVelocity;
            Vector2 timeEaseRotatedFace = MathUtil.RotateVector2(SimulationState.FaceDirection, timeEaseToCompleteGivenTime);
            float dotResultUntilThreshold = timeEaseRotatedFace.X * NormalizedVectorToMoveTarget.X + timeEaseRotatedFace.Y * NormalizedVectorToMoveTarget.Y;//scaledMaxAngularVelocity here accounts for time in frame (speed * time)

            // Within one degree of the move target no turn is requested, which stops the nose from
            // hunting back and forth.
            if (dotResultUntilThreshold < MathUtil.CosOneDegree)
            {
                Vector2 bounceUntilThreshold = new Vector2();
                // Probes one degree in the positive direction: if that improves alignment the turn
                // is positive, otherwise negative.
                bounceUntilThreshold.X = timeEaseRotatedFace.X * MathUtil.CosOneDegree - timeEaseRotatedFace.Y * MathUtil.SinOneDegree;
                bounceUntilThreshold.Y = timeEaseRotatedFace.X * MathUtil.SinOneDegree + timeEaseRotatedFace.Y * MathUtil.CosOneDegree;

                if (bounceUntilThreshold.X * NormalizedVectorToMoveTarget.X + bounceUntilThreshold.Y * NormalizedVectorToMoveTarget.Y > dotResultUntilThreshold)
                {
                    RotationDirection = 1;
                }
                else
                {
                    RotationDirection = -1;
                }

                // Turn rate is sqrt of (1 - dot) over the scaled max angular velocity, capped at
                // 1; dot 0.9 with a scaled max of 0.5 gives sqrt(0.2) ≈ 0.45.
                DesiredAngularVelocityRatio = RotationDirection * (float)Math.Pow(Math.Min((1.0f - dotResultUntilThreshold) / scaledMaxAngularVelocity, 1.0f), 0.5);
            }
            else
            {
                DesiredAngularVelocityRatio = 0.0f;
            }
        }

        /// <summary>
        /// Same stopping-angle steering as RotateToTarget, aimed at the simulated target with its
        /// offsets instead of the move target.
        /// </summary>
        protected void RotateToSimulatedTarget()
        {
            if (Engine == null)
            {
                return;
            }

            int RotationDirection = 0;
            float scaledMaxAngularVelocity = Statistics.AngularVelocity.Max * Statistics.Manueverability.Max;
            float timeEaseToCompleteGivenTime = (float)Math.Sign(SimulationState.AngularVelocityRatio) * MathUtil.CalculateDistanceForEaseToCompleteInGivenTime2(AngularVelocityRatioEaseSpeed, SimulationState.AngularVelocityRatio, MathUtil.Epsilon) * scaledMaxAngularVelocity;
            Vector2 timeEaseRotatedFace = MathUtil.RotateVector2(SimulationState.FaceDirection, timeEaseToCompleteGivenTime);
            float dotResultUntilThreshold = timeEaseRotatedFace.X * NormalizedVectorToSimulatedTarget.X + timeEaseRotatedFace.Y * NormalizedVectorToSimulatedTarget.Y;//scaledMaxAngularVelocity here accounts for time in frame (speed * time)

            if (dotResultUntilThreshold < MathUtil.CosOneDegree)
            {
                Vector2 bounceUntilThreshold = new Vector2();
                bounceUntilThreshold.X = timeEaseRotatedFace.X * MathUtil.CosOneDegree - timeEaseRotatedFace.Y * MathUtil.SinOneDegree;
                bounceUntilThreshold.Y = timeEaseRotatedFace.X * MathUtil.SinOneDegree + timeEaseRotatedFace.Y * MathUtil.CosOneDegree;

                if (bounceUntilThreshold.X * NormalizedVectorToSimulatedTarget.X + bounceUntilThreshold.Y * NormalizedVectorToSimulatedTarget.Y > dotResultUntilThreshold)
                {
                    RotationDirection = 1;
                }
                else
                {
                    RotationDirection = -1;
                }

                DesiredAngularVelocityRatio = RotationDirection * (float)Math.Pow(Math.Min((1.0f - dotResultUntilThreshold) / scaledMaxAngularVelocity, 1.0f), 0.5);
            }
            else
            {
                DesiredAngularVelocityRatio = 0.0f;
            }
        }

        protected void RotateAwayFromTarget()
        {
            if (Engine == null)
            {
                return;
            }

            int RotationDirection = 0;

            // Turns away until within one degree of directly opposite (dot at or below cos 179
            // degrees), using the current facing without the stopping prediction.
            if (FaceDirectionDotToMoveTarget > MathUtil.Cos179Degrees)
            {
                Vector2 did = new Vector2();
                did.X = (SimulationState.FaceDirection.X * MathUtil.CosOneDegree - SimulationState.FaceDirection.Y * MathUtil.SinOneDegree);//bounces
                did.Y = (SimulationState.FaceDirection.X * MathUtil.SinOneDegree + SimulationState.FaceDirection.Y * MathUtil.CosOneDegree);//bounces
                // The probe is inverted here: if turning positive brings the nose closer to the
                // target, the turn is negative.
                if (did.X * NormalizedVectorToMoveTarget.X + did.Y * NormalizedVectorToMoveTarget.Y > FaceDirectionDotToMoveTarget)
                {
                    RotationDirection = -1;
                }
                else
                {
                    RotationDirection = 1;
                }

                // The 0.05 exponent keeps the rate near full until almost facing away: a ratio of
                // 0.01 still gives about 0.79.
                DesiredAngularVelocityRatio = RotationDirection * (float)Math.Pow(Math.Min((1.0f - FaceDirectionDotToMoveTarget) / (Statistics.AngularVelocity.Max * Statistics.Manueverability.Max), 1.0f), 0.05);
            }
            else
            {
                DesiredAngularVelocityRatio = 0.0f;
            }
        }

        protected void MoveToPoint()
        {
            if (Engine == null)
            {
                return;
            }

            float distToBrakeWith;

            if (SpaceBrake != null)
            {
                // Braking distance from the friction factor: with AppliedFriction below 1 its log
                // is negative and the result positive; friction 0.9 at speed 100 gives (1 /
                // -0.105) × -100 ≈ 949 units.
                distToBrakeWith = ((1.0f / (float)Math.Log(SpaceBrake.AppliedFriction)) * -VelocityMagnitude);
            }
            else
            {
                distToBrakeWith = 0.0f;
            }

            // Inside that distance the ship brakes fully, cuts thrust and turning, and returns
            // before steering.
            if (DistanceToMoveTarget <= distToBrakeWith)
            {
                DesiredSpaceBrakeRatio = 1.0f;
                DesiredEngineAccelerationRatio = 0.0f;
                EndAfterburning();
                DesiredAngularVelocityRatio = 0.0f;

                return;
            }
            else
            {
                DesiredSpaceBrakeRatio = 0.0f;
            }

            RotateToTarget();

            // Thrust and afterburner only while not turning and under max speed, so acceleration
            // happens in a straight line.
            if ((Math.Abs(AngularVelocityRatio) < MathUtil.Epsilon) && (VelocityMagnitude < Statistics.Speed.Max))
            {
                DesiredEngineAccelerationRatio = 1.0f;
                BeginAfterburning();
            }
            else
            {
                DesiredEngineAccelerationRatio = 0.0f;
                EndAfterburning();
            }

            // Brakes whenever velocity is more than about 18 degrees off the move target direction
            // (alignment below 0.95), replacing the earlier value.
            if (VelocityDotToMoveTarget < 0.95f)
            {
                DesiredSpaceBrakeRatio = 1.0f;
            }
            else
            {
                DesiredSpaceBrakeRatio = 0.0f;
            }
        }

        protected void AttackPhaseAccelerationLogic()
        {
            // Share of top speed not yet used toward the move target: 0 at or above top speed that
            // way, 1 when not closing at all.
            float velocityForwardFrac = Math.Max(0.0f, 1.0f - Math.Max(0.0f, VelocityMagnitude * VelocityDotToMoveTarget) / Math.Max(MathUtil.Epsilon, GetTopSpeed()));
            // Exponent sqrt(1000 / distance), 0.5 at 4000 units and 2 at 250, so a base of 0.64
            // gives thrust 0.8 far away and 0.41 up close.
            float distSq = (float)Math.Sqrt(1.0f / Math.Max(MathUtil.Epsilon, DistanceToTarget * 0.001f));

            DesiredEngineAccelerationRatio = (float)Math.Pow(Math.Max(0.0f, FaceDirectionDotToMoveTarget) * velocityForwardFrac, distSq);

            // Afterburning only above 0.75 thrust; the braking below mirrors ChaseTarget.
            if (DesiredEngineAccelerationRatio > 0.75f)
            {
                BeginAfterburning();
            }
            else
            {
                EndAfterburning();
            }

            float dotVelocity = Math.Max(0.0f, -VelocityDotToMoveTarget);
            dotVelocity *= dotVelocity;

            if (dotVelocity < 0.1f)
            {
                dotVelocity = 0.0f;
            }

            DesiredSpaceBrakeRatio = dotVelocity;
        }

        protected void SetActiveWaypoint(Waypoint wp)
        {
            // Index short.MinValue marks a waypoint outside any path, so the path is dropped;
            // CalculateAllMoveTargetProperties then falls back on the simulated target for such a
            // waypoint.
            if (wp.Index == short.MinValue)
            {
                Path = null;
            }

            ActiveWaypoint = wp;
        }

        protected void DoPathLogic()
        {
            if (Path != null)
            {
                short currentIndex = ActiveWaypoint.Index;
                byte currentSubIndex = ActiveWaypoint.SubIndex;
                bool dynamicallyCorrected;//check within path becuase its faster to do here than in path
                // Correction receives whether a prediction interval elapsed this update and
                // reports through dynamicallyCorrected whether it replaced the waypoint.
                Waypoint wp = Path.CorrectWaypointIfNecessary(Faction.Type, Position2D, BoundingSphere.Radius, Path.Waypoints[currentIndex][currentSubIndex], TargetPredictionIntervalElapsedThisFrame == 1, out dynamicallyCorrected, UID);

                if (dynamicallyCorrected == true)
                {
                    SetActiveWaypoint(wp);
                }

                // Touching the current waypoint's circle advances to the next one; a next waypoint
                // with index short.MinValue drops the path.
                if (Path.CheckCircleCollision(Position2D, BoundingSphere.Radius, currentIndex))
                {
                    SetActiveWaypoint(Path.GetNextWaypoint(this, currentIndex, UID));
                }

                // A changed index means a new waypoint, which gets the velocity-based offset.
                if (ActiveWaypoint.Index != currentIndex)
                {
                    DoVelocityBasedWaypointPositionOffsetLogic();
                }
            }
        }

        protected void BeginAfterburning()
        {
            IsAfterburning = 1;
            // Each call records the time EndAfterburning measures its hold against.
            LastAfterburnerDecisionTime = ClientManager.TotalElapsedGameTimeSeconds;
        }

        protected void EndAfterburning()
        {
            // Clears the flag only when more than MinimumAfterburnerTime (0.2 s) has passed since
            // the last BeginAfterburning.
            if (ClientManager.TotalElapsedGameTimeSeconds - LastAfterburnerDecisionTime > MinimumAfterburnerTime)
            {
                IsAfterburning = 0;
            }
        }
        #endregion

        #region related to the 'thinking' logic

        protected void CalculateStaticOffsetVectorToTarget(float distance, float angle)
        {
            // Polar offset with the sine of the negated angle, so positive angles give negative Y.
            OffsetVectorCalculated.X = distance * (float)Math.Cos(angle);
            OffsetVectorCalculated.Y = distance * (float)Math.Sin(-angle);
        }

        protected void CalculateFaceDirectionOffsetVectorToTarget(float distance, float angle)
        {
            // Rotates the target's displayed facing by the negated angle and scales it by
            // distance, so the offset turns with the target; TargetUID must be valid.
            Entity t = ClientManager.EByID[TargetUID];

            float cosT = (float)Math.Cos(angle);
            float sinT = (float)Math.Sin(-angle);

            OffsetVectorCalculated.X = t.DisplayState.FaceDirection.X * cosT - t.DisplayState.FaceDirection.Y * sinT;
            OffsetVectorCalculated.Y = t.DisplayState.FaceDirection.X * sinT + t.DisplayState.FaceDirection.Y * cosT;
            OffsetVectorCalculated *= distance;
        }

        protected void CalculateAttackOffsetToTarget()
        {
            // Priority is an active charging ability, then the projectile ability within 1.5 times
            // its range, else a movement intercept; with range 1000 the ability's offset is used
            // at 1400 units and the intercept at 1600.
            if (ActiveChargingAbility != null)
            {
                ActiveChargingAbility.CalculateAttackOffset(this);
            }
            else if (ActiveProjectileAbility != null)
            {
                if (DistanceToSimulatedTarget < 1.5f * ActiveProjectileAbility.MaxDistanceOfProjectile)
                {
                    ActiveProjectileAbility.CalculateAttackOffset(this);
                }
                else
                {
                    CalculateInterceptOffset();
                }
            }
            else
            {
                CalculateInterceptOffset();
            }
        }
        
        protected void CalculateAttackOffsetToTargetTurret()
        {
            // Turrets never fall back on an intercept; without a projectile ability the offset is
            // zeroed.
            if (ActiveProjectileAbility != null)
            {
                ActiveProjectileAbility.CalculateAttackOffset(this);
            }
            else
            {
                OffsetVectorCalculated = Vector2.Zero;
            }
        }

        protected void CalculateInterceptOffset()
        {
            // Solves |D + Vt| = st for when this ship, at top speed s, meets a target at offset D
            // moving at V, then sets the offset to Vt. D 1000, V 5 perpendicular, s 10: a = 75, b
            // = 0, c = -1e6, t ≈ 115.5, offset ≈ 577, and both sides ≈ 1155.
            float projectileSpeed = GetTopSpeed();

            //2) compute quadratic terms of a, b and c;
            float a = projectileSpeed * projectileSpeed - TargetVelocityMagnitudeSquared;
            
            //prevent zero dividing
            if (a == 0.0f)
            {
                a = MathUtil.Epsilon;
            }

            // b is -2 times D·V built from the unit direction and distance, and c is -|D|².
            float b = 2.0f * DistanceToTarget * (-NormalizedVectorToTarget.X * TargetVelocity.X + -NormalizedVectorToTarget.Y * TargetVelocity.Y);
            float c = -DistanceToTargetSquared;

            float time;

            //3) check (numerically) for falsity and caluclate sRoot to account for the positive and negative possible values

            float discriminant = b * b - 4.0f * a * c;
            if (discriminant >= 0.0f)
            {
                // The + root is taken; with a > 0 and c < 0 it is the single positive time.
                time = (-b + (float)Math.Sqrt(discriminant)) * (0.5f / a);
                OffsetVectorCalculated.X = TargetVelocity.X * time;
                OffsetVectorCalculated.Y = TargetVelocity.Y * time;
            }//if false, no simulated aim given, and leads to past money target
        }
        
        protected void CalculateNewRandomOffset()
        {
            PreviousRandomOffset = CurrentRandomOffset;

            // Jitter shrinks with the square of distance over Entity.MaxTargetDistance and is 0 at
            // that range; at half range it is three quarters of RandomOffsetAngle, 5.4 degrees at
            // piloting 0.64.
            float normDist = DistanceToTarget * Entity.MaxTargetDistanceReciprocal;
            float indRand = _RandomOffsetAngle * Math.Max(0.0f, 1.0f - normDist * normDist);

            if ((TargetUID != 0) && (DetectsStealth == 1))
            {
                // Stealth adds StealthOffsetAngle times the target's stealth amount.
                indRand += _StealthOffsetAngle * StealthAmountOf(TargetUID);
            }

            indRand = Math.Min(MathUtil.Degrees89, indRand);//prevent facedirection dot products from being zero or less (things reaching 90 degrees)
            // Uniform angle in [-indRand, indRand).
            indRand = MathHelper.Lerp(-indRand, indRand, (float)ClientManager.Rand.NextDouble());
            
            // The offset is perpendicular to the target direction with length distance times
            // tan(angle): 1000 units at 5.4 degrees gives about 94.5.
            float ot = DistanceToTarget * (float)Math.Tan(indRand);
            CurrentRandomOffset.X = -NormalizedVectorToTarget.Y * ot;
            CurrentRandomOffset.Y = NormalizedVectorToTarget.X * ot;
        }

        protected void CalculateDynamicWaypoint()
        {
            Vector2 targetP = Vector2.Zero;
            float targetR = 0.0f;
            FactionType targetF = FactionType.Spectator;

            // Index and sub-index are saved because the path reload, the dynamic replacement and
            // replanning can overwrite them; they are restored at the end.
            short backIndex = ActiveWaypoint.Index;
            byte backSubIndex = ActiveWaypoint.SubIndex;

            if (Path != null)
            {
                //if path
                ActiveWaypoint = Path.Waypoints[ActiveWaypoint.Index][ActiveWaypoint.SubIndex];

                // Moving waypoints are led by an intercept offset at this ship's top speed.
                Vector2 i_addedOffset = MathUtil.GetInterceptOffset(GetTopSpeed(), Position2D, ActiveWaypoint.Position, ActiveWaypoint.Velocity, 180.0f);//is ok to not have targetVelocityMagnitudeSquared be greater than GetMaxSpeed since dynamic threat level deems such ai of teh zero priority
                ActiveWaypoint.Position.X += i_addedOffset.X;
                ActiveWaypoint.Position.Y += i_addedOffset.Y;
            }
            else if (DynamicWP != null)
            {
                //if no path, use dynamic target logic
                if (DynamicWP.Update(this) == true)
                {
                    return;//if at center and no target
                }

                ActiveWaypoint = DynamicWP.Waypoint;

                //simulated priority dependent radius individiual and team based
                //small weight dependent factions (meaning of questionable ownerhood/attachment/spawner validity) assume the ai is attracted to the max small weight
                ushort i_tUID = DynamicWP.Target.GetUID();
                if ((i_tUID != 0))
                {
                    Entity i_t = ClientManager.EByID[i_tUID];
                    targetP = i_t.Position2D;
                    targetR = i_t.BoundingSphere.Radius;
                    targetF = i_t.Faction.Type;


                    if (i_t.AttachNode == null)
                    {
                        DynamicWP.Waypoint.Radius = 175.0f;//max entity radius size is about 150. this gives 25 units of room for positioning for multiple ai ships

                        float magnitude = 1.0f;
                        if (ActiveProjectileAbility != null)
                        {
                            // With a projectile ability, magnitude = min(1, distance / (2 ×
                            // WaypointOffsetDistance)) blends from the aim point toward the
                            // dynamic waypoint; distance 300 and offset 300 give 0.5, halfway. An
                            // offset of 0 divides to infinity and Min returns 1.
                            magnitude = MathHelper.Min(1.0f, DistanceToSimulatedTarget / (2.0f * WaypointOffsetDistance));
                        }

                        // Position2D plus the unit vector times distance is the simulated aim
                        // point with its attack and random offsets.
                        ActiveWaypoint = new Waypoint(new Vector2(MathHelper.Lerp(Position2D.X + NormalizedVectorToSimulatedTarget.X * DistanceToSimulatedTarget,
                                                            ActiveWaypoint.Position.X, magnitude), MathHelper.Lerp(Position2D.Y + NormalizedVectorToSimulatedTarget.Y * DistanceToSimulatedTarget,
                                                            ActiveWaypoint.Position.Y, magnitude)),
                                                            ActiveWaypoint.Radius, ActiveWaypoint.Index, 0);
                    }
                    else
                    {
                        // For attached targets the waypoint is pushed out along the
                        // owner-to-target line by WaypointOffsetDistance times the node's
                        // OffsetMultiplier, and the radius grows to at least that distance.
                        DynamicWP.Waypoint.Radius = Math.Max(WaypointOffsetDistance, 175.0f);
                        Vector2 v = (i_t.Position2D - ClientManager.EByID[i_t.AttachNode.OwnerUID].Position2D);
                        float d = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y) + MathUtil.Epsilon;
                        v.X /= d;
                        v.Y /= d;

                        v.X *= i_t.AttachNode.OffsetMultiplier;
                        v.Y *= i_t.AttachNode.OffsetMultiplier;
                        ActiveWaypoint = new Waypoint(new Vector2(ActiveWaypoint.Position.X + v.X * WaypointOffsetDistance,
                            ActiveWaypoint.Position.Y + v.Y * WaypointOffsetDistance), ActiveWaypoint.Radius, ActiveWaypoint.Index, 0);
                    }

                    //deal with offsets here
                    ActiveWaypoint.Position += SmoothedRandomOffset;
                }
            }

            // Only a non-dynamic path counts as static for CalculateDynamicPath.
            bool pathIsStatic = ((Path != null) ? (Path.IsDynamic == false) : false);

            if (IsSuperEntity == false)
            {
                // CalculateDynamicPath gets position, velocity, max acceleration, radius and
                // target data and returns the waypoint to follow; super entities keep the
                // unplanned one. A returned index of short.MinValue drops Path through
                // SetActiveWaypoint.
                SetActiveWaypoint(ClientManager.CalculateDynamicPath(Faction, Position2D, Velocity2D, GetMaxAcceleration(), BoundingSphere.Radius,
                                                                                              ActiveWaypoint, targetP, targetR, targetF, pathIsStatic, TargetUID));
            }

            ActiveWaypoint.Index = backIndex;
            ActiveWaypoint.SubIndex = backSubIndex;

            // The velocity offset and move-target geometry run last, on the final restored
            // waypoint.
            DoVelocityBasedWaypointPositionOffsetLogic();
            CalculateAllMoveTargetProperties();
        }

        protected void CalculateWaypointOffsetDistance()
        {
            float dest = 0.0f;

            if (ActiveProjectileAbility != null)
            {
                if (HasProjectileLOS == true)
                {
                    // Stand-off is a third of range clamped to 1..HostilityDamageMax (1000); range
                    // 1800 clamps to 1000 for about 333.
                    dest = MathHelper.Clamp(ActiveProjectileAbility.MaxDistanceOfProjectile,
                        1.0f, HostilityDamageMax) * 0.3333f;//should be only 2/3 max distance, but that would almost always guarantee miss since the actual center is always getting moved. 
                }
                else
                {
                    WaypointOffsetDistance = 0.0f;//prevent tunneling. blockages appear to be moving a lot otherwise
                }
            }

            // Eases toward dest each update; with no projectile ability dest is 0 and the offset
            // fades out.
            MathUtil.Ease(ref WaypointOffsetDistance, dest, ClientManager.WaypointOffsetEaseTS);
        }

        protected void DoVelocityBasedWaypointPositionOffsetLogic()
        {
            //velocity based waypoint position change off logic                
            if (Path != null)
            {
                Vector2 i_toAWaypoint = new Vector2();
                i_toAWaypoint.X = ActiveWaypoint.Position.X - Path.Waypoints[ActiveWaypoint.Index][ActiveWaypoint.SubIndex].Position.X;
                i_toAWaypoint.Y = ActiveWaypoint.Position.Y - Path.Waypoints[ActiveWaypoint.Index][ActiveWaypoint.SubIndex].Position.Y;

                // Only a waypoint still on its path position is shifted, so the shift is applied
                // once per waypoint instead of piling up.
                if (i_toAWaypoint.X * i_toAWaypoint.X + i_toAWaypoint.Y * i_toAWaypoint.Y < MathUtil.Epsilon)
                {
                    i_toAWaypoint.X = ActiveWaypoint.Position.X - Position2D.X;
                    i_toAWaypoint.Y = ActiveWaypoint.Position.Y - Position2D.Y;
                    float i_toAWaypointDist = (float)Math.Sqrt(i_toAWaypoint.X * i_toAWaypoint.X + i_toAWaypoint.Y * i_toAWaypoint.Y) + MathUtil.Epsilon;
                    i_toAWaypoint.X /= i_toAWaypointDist;
                    i_toAWaypoint.Y /= i_toAWaypointDist;

                    Vector2 md = new Vector2();
                    // fd is the sideways part of velocity reversed: the projection onto the
                    // waypoint direction minus the full velocity.
                    float d = Velocity2D.X * i_toAWaypoint.X + Velocity2D.Y * i_toAWaypoint.Y;
                    md.X = d * i_toAWaypoint.X;
                    md.Y = d * i_toAWaypoint.Y;

                    Vector2 fd = new Vector2();
                    fd.X = md.X - Velocity2D.X;
                    fd.Y = md.Y - Velocity2D.Y;

                    float magnitude = fd.X * fd.X + fd.Y * fd.Y;
                    float length = (float)Math.Sqrt(magnitude) + MathUtil.Epsilon;

                    fd.X /= length;
                    fd.Y /= length;

                    var i_maxMovement = GetMaxAcceleration();
                    // The shift is sideways speed squared over twice max acceleration, a
                    // stopping-distance form: 20 sideways with acceleration 5 moves the waypoint
                    // 400 / 10 = 40 units against the drift.
                    float i_offsetScale = magnitude / (i_maxMovement + i_maxMovement);

                    ActiveWaypoint.Position.X += fd.X * i_offsetScale;
                    ActiveWaypoint.Position.Y += fd.Y * i_offsetScale;
                }
            }
        }

        protected void SimulatePilotReactionTime()//as piloting lower, call this less
        {
            float frameTime = ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastPrediction;
            // Once the interval elapses the target is re-sampled and a new prediction made;
            // between samples only the smoothing below runs.
            if (frameTime >= TargetPredictionInterval)
            {
                LastPredictedTargetPosition = SimulatedTargetPosition;
                TargetPositionOnInterval = TargetPosition;
                // Velocity is multiplied by TargetPredictionIntervalInFrames, the interval in
                // seconds times 60.
                PredictedTargetPosition.X = TargetPosition.X + TargetVelocity.X * TargetPredictionIntervalInFrames;
                PredictedTargetPosition.Y = TargetPosition.Y + TargetVelocity.Y * TargetPredictionIntervalInFrames;

                // Path and waypoint work run only on interval updates, so lower piloting lowers
                // their rate as well.
                if (IsMobile == true)
                {
                    DoPathLogic();
                    CalculateDynamicWaypoint();
                }

                CalculateNewRandomOffset();

                TimeOfLastPrediction = ClientManager.TotalElapsedGameTimeSeconds;
                // The new interval is (1 - piloting)(0.75 + rand), 0.27 to 0.63 seconds at
                // piloting 0.64.
                TargetPredictionInterval = OneMinusPiloting * (MaxPredictionInterval + (float)ClientManager.Rand.NextDouble());//increase range of skill effect upon how to play an ai. e.g. 0-60% longer intervals (CPU cost way down!)
                TargetPredictionIntervalInFrames = TargetPredictionInterval * AvoidanceDamageFadePerSecond;
                TargetPredictionIntervalReciprocal = 1.0f / TargetPredictionInterval;
                TargetPredictionIntervalElapsedThisFrame = 1;
            }
            else
            {
                TargetPredictionIntervalElapsedThisFrame = 0;
            }

            // Fraction of the interval elapsed, measured from the previous sample time.
            float timeSmooth = frameTime * TargetPredictionIntervalReciprocal;

            //fractional position based smoothing
            Vector2.Lerp(ref TargetPositionOnInterval, ref LastPredictedTargetPosition, timeSmooth, out PredictionSmoothPosition);
            // Two chained lerps form a quadratic blend: at t = 0 the simulated position is the
            // sampled position, at t = 1 the predicted one, and at t = 0.5 a quarter sampled, a
            // quarter previous simulated and half predicted.
            Vector2.Lerp(ref PredictionSmoothPosition, ref PredictedTargetPosition, timeSmooth, out SimulatedTargetPosition);

            // The random aim offset blends over the same fraction.
            Vector2.Lerp(ref PreviousRandomOffset, ref CurrentRandomOffset, timeSmooth, out SmoothedRandomOffset);
        }

        protected void CheckLineOfSight()
        {
            if (TargetPredictionIntervalElapsedThisFrame == 1)
            {
                // Projectile LOS is traced to the simulated target at the projectile's scale only
                // when the ability needs LOS and the target is in range; otherwise it counts as
                // clear.
                if (((ActiveProjectileAbility != null))
                    && (ActiveProjectileAbility.RequiresLOS == true)
                    && (DistanceToSimulatedTarget < ActiveProjectileAbility.MaxDistanceOfProjectile))
                {
                    HasProjectileLOS = ClientManager.CheckLineOfSight(Faction.Type, Position2D,
                        ActiveProjectileAbility.ProjectileScale,
                        SimulatedTargetPosition, ObstructType.Projectile, UID);
                }
                else
                {
                    HasProjectileLOS = true;
                }

                // Laser LOS uses a fixed width of 10 and the real target position, only for
                // single-target lasers within 2500 units.
                if ((HasObstructableLaserAbility > 0) && (DistanceToTarget < LOSMaxCheckDistance))
                {
                    HasLaserLOS = ClientManager.CheckLineOfSight(Faction.Type, Position2D,
                        10.0f,
                        TargetPosition, ObstructType.Laser, UID);
                }
                else
                {
                    HasLaserLOS = true;
                }

                // Movement and teleport traces use the ship's radius toward the move target,
                // clamped to 2500 units; they keep old values when the ship is immobile or cannot
                // teleport.
                if (IsMobile == true)
                {
                    HasMovementLOS = ClientManager.CheckLineOfSightClamped(Faction.Type, Position2D, BoundingSphere.Radius,
                    MoveTargetPosition, ObstructType.Movement, UID, LOSMaxCheckDistance);
                }

                if (CanTeleport > 0)
                {
                    HasTeleportLOS = ClientManager.CheckLineOfSightClamped(Faction.Type, Position2D, BoundingSphere.Radius,
                        MoveTargetPosition, ObstructType.Teleport, UID, LOSMaxCheckDistance);
                }
            }
        }

        protected void CheckStealthTargetLossAndAcquisition()
        {
            // Ships that cannot detect stealth skip this and keep HasWeakTarget as it is.
            if (DetectsStealth == 0)
            {
                return;
            }

            if (StealthAmountOf(TargetUID) > TargetLostStealthThreshold)
            {
                TimeTargetAboveStealthThreshold += ClientManager.ElapsedGameTimeSeconds;
                TimeTargetBelowStealthThreshold = 0.0f;
            }
            else
            {
                TimeTargetBelowStealthThreshold += ClientManager.ElapsedGameTimeSeconds;
                TimeTargetAboveStealthThreshold = 0.0f;
            }

            // At piloting 0.64, more than 1.44 s above the threshold or an untargetable target
            // makes the target weak, and 0.45 s below clears that.
            if ((TimeTargetAboveStealthThreshold > TimeToLoseStealthTarget) || (ClientManager.EByID[TargetUID].IsTargetable < 1))
            {
                HasWeakTarget = true;
            }
            else if (TimeTargetBelowStealthThreshold > TimeToFindStealthTarget)
            {
                HasWeakTarget = false;
            }
        }
        
        protected void CheckIfBeingKited()
        {
            IsBeingKited = 0;

            if (TargetUID != 0)
            {
                Vector2 deltaVelocity = new Vector2(ClientManager.EByID[TargetUID].DisplayState.Velocity.X - DisplayState.Velocity.X, ClientManager.EByID[TargetUID].DisplayState.Velocity.Z - DisplayState.Velocity.Z);
                float squaredDist = deltaVelocity.X * deltaVelocity.X + deltaVelocity.Y * deltaVelocity.Y;

                // Relative speed above √3 resets the timer that UpdateLocal advances each update.
                if (squaredDist > VelocityDistanceSquaredConsideredSimilarThreshold)
                {
                    TimeElapsedWithSimilarTargetVelocity = 0.0f;
                }
                else if ((TimeElapsedWithSimilarTargetVelocity > TimeToRecognizeKite) && (TimeSinceLastProjectileFire > TimeToRecognizeKite))
                {
                    // Kiting needs a matched velocity and no projectile fired, both for longer
                    // than TimeToRecognizeKite, 0.59 s at piloting 0.64.
                    IsBeingKited = 1;
                }
            }
            else
            {
                TimeElapsedWithSimilarTargetVelocity = 0.0f;
            }
        }

        /// <summary>
        /// Runs every UpdateLocal before the strategy switch; empty here, so ActiveStrategy changes
        /// only when an override calls SetStrategy.
        /// </summary>
        protected virtual void DecideCurrentStrategy()
        {
            
        }

        public float ManueverResponseMultiplier()
        {
            // Squared share of the response window since the target last maneuvered; the window is
            // (1 - piloting) × 1.25 s, 0.25 to 1.25 s under the piloting clamp. 0.225 s into a
            // 0.45 s window gives 0.5² = 0.25; no target gives 0.
            if (TargetUID != 0)
            {
                float delta = (float)Math.Min(1.0f, (ClientManager.TotalElapsedGameTimeSeconds - ClientManager.EByID[TargetUID].TimeOfLastManuever) * ManueverResponseTimeReciprocal);
                return delta * delta;
            }
            else
            {
                return 0.0f;
            }
        }

        public float ManueverResponseMultiplier(ushort targetUID)
        {
            // Same curve for any UID, which must be in EByID.
            float delta = (float)Math.Min(1.0f, (ClientManager.TotalElapsedGameTimeSeconds - ClientManager.EByID[targetUID].TimeOfLastManuever) * ManueverResponseTimeReciprocal);
            return delta * delta;//values start quickly but caps out toward delta = ManueverResponseTimeMax, which is about 2-3 seconds
        }

        public override bool CheckAIDecoy(AIDecoy decoy)
        {
            // Only live, local ships evaluate decoys.
            if ((Live == 0) || (IsLocal != 1))
            {
                return false;
            }

            float pilotingModified = Math.Min(Piloting, AIShip.DecoyCheckPilotingMax);

            // The decoy must belong to the current target, and its effectiveness plus jitter in
            // [-0.15, 0.15) must exceed piloting capped at 0.6.
            if ((decoy.OwnerUID == TargetUID) && ((decoy.Effectiveness + (ClientManager.Rand.NextDouble() * 0.3f - 0.15f)) > pilotingModified))
            {
                ActiveDecoy = decoy;
                // Duration is (1 - capped piloting) × 4 to 8 s × potency; at 0.6 with rand 0.5
                // that is 0.4 × 6 = 2.4 s times potency.
                ActiveDecoyTimeRemaining = (1.0f - pilotingModified) * MathHelper.Lerp(4.0f, 8.0f, (float)ClientManager.Rand.NextDouble()) * decoy.Potency;

                // The buff is applied only when the local player's ship owns the decoy.
                if (decoy.OwnerUID == ClientManager.LocalShip.UID)
                {
                    BuffManager.V_Decoy.Apply(UID, UID, ActiveDecoyTimeRemaining, 0.0f, 0.0f);
                }

                if (NetManager.ShouldWritePackets == 1)
                {
                    NetManager.Writer.Write((byte)PacketType.AIDecoy);//Entity uid, owner, float time internally written as ushort float (32 -> 16 bits, previously, and internally, 16 -> 5)
                    NetManager.Writer.Write(UID);
                    NetManager.Writer.Write(decoy.OwnerUID);
                    NetManager.Writer.WriteAsHalfSingle(ActiveDecoyTimeRemaining);
                }

                // Returning true ends the decoy loop in SetTarget.
                return true;
            }

            return false;
        }

        #region strategy logic

        protected void SetStrategy(AIStrategy strategy, float time)
        {
            // Restarts the active timer and sets how long the strategy should run; ActiveStrategy
            // changes only here.
            _ActiveStrategy = strategy;
            TimeStrategyHasBeenActive = 0.0f;
            StrategyTimeRemaining = time;
        }

        #region process logic functions

        /// <summary>
        /// Empty hooks for overrides; UpdateLocal calls the one matching ActiveStrategy each
        /// update.
        /// </summary>
        protected virtual void AggressiveStrategyLogic()
        {
            
        }

        protected virtual void EvasiveStrategyLogic()
        {

        }

        protected virtual void KitePreventionStrategyLogic()
        {

        }

        protected virtual void PatrolStrategyLogic()
        {

        }

        protected virtual void RetreatStrategyLogic()
        {
            
        }

        protected virtual void SearchStrategyLogic()
        {

        }

        protected virtual void SleepStrategyLogic()
        {

        }

        #endregion

        #endregion

        protected void CalculateAllTargetProperties()
        {
            IAnimated targetEntity = ClientManager.EByID[TargetUID];
            Vector2 deltaOffset = new Vector2();

            // An active decoy substitutes its own target and suppresses the random offset; once
            // its time runs out or its target dies it is dropped, taking effect from the next
            // update.
            if (ActiveDecoy != null)
            {
                targetEntity = ActiveDecoy.Target;
                ActiveDecoyTimeRemaining -= ClientManager.ElapsedGameTimeSeconds;

                if ((ActiveDecoyTimeRemaining < 0.0f) || (ActiveDecoy.Target.IsLive() == 0))
                {
                    ActiveDecoy = null;
                }
            }
            else
            {
                deltaOffset = SmoothedRandomOffset;
            }

            if (DynamicWP != null)
            {
                // DynamicWP follows whichever entity is being tracked, decoy target included.
                DynamicWP.Target = targetEntity;
            }

            TargetPosition = targetEntity.GetPosition2D();
            TargetPosition.X += deltaOffset.X;
            TargetPosition.Y += deltaOffset.Y;
            Vector3 targetVelocityWorldSpace = targetEntity.GetVelocity();
            TargetVelocity.X = targetVelocityWorldSpace.X;
            // The 3D velocity maps X and Z onto the 2D plane.
            TargetVelocity.Y = targetVelocityWorldSpace.Z;
            TargetVelocityMagnitudeSquared = TargetVelocity.X * TargetVelocity.X + TargetVelocity.Y * TargetVelocity.Y;
            TargetVelocityMagnitude = (float)Math.Sqrt(TargetVelocityMagnitudeSquared);

            NormalizedVectorToTarget.X = TargetPosition.X - Position2D.X;
            NormalizedVectorToTarget.Y = TargetPosition.Y - Position2D.Y;
            // Epsilon on the squared distance keeps the normalization finite when positions
            // coincide.
            DistanceToTargetSquared = NormalizedVectorToTarget.X * NormalizedVectorToTarget.X + NormalizedVectorToTarget.Y * NormalizedVectorToTarget.Y + MathUtil.Epsilon;
            DistanceToTarget = (float)Math.Sqrt(DistanceToTargetSquared);
            NormalizedVectorToTarget.X /= DistanceToTarget;
            NormalizedVectorToTarget.Y /= DistanceToTarget;
            FaceDirectionDotToTarget = DisplayState.FaceDirection.X * NormalizedVectorToTarget.X + DisplayState.FaceDirection.Y * NormalizedVectorToTarget.Y;
            VelocityDotToTarget = VelocityDirection.X * NormalizedVectorToTarget.X + VelocityDirection.Y * NormalizedVectorToTarget.Y;
        }

        protected void CalculateAllSimulatedTargetProperties()
        {
            // Aim point is the simulated position plus attack offset plus smoothed random offset;
            // the move-target cache is refreshed afterward because it may copy these values.
            NormalizedVectorToSimulatedTarget.X = SimulatedTargetPosition.X + OffsetVectorCalculated.X + SmoothedRandomOffset.X - Position2D.X;
            NormalizedVectorToSimulatedTarget.Y = SimulatedTargetPosition.Y + OffsetVectorCalculated.Y + SmoothedRandomOffset.Y - Position2D.Y;
            DistanceToSimulatedTargetSquared = NormalizedVectorToSimulatedTarget.X * NormalizedVectorToSimulatedTarget.X + NormalizedVectorToSimulatedTarget.Y * NormalizedVectorToSimulatedTarget.Y + MathUtil.Epsilon;
            DistanceToSimulatedTarget = (float)Math.Sqrt(DistanceToSimulatedTargetSquared);
            NormalizedVectorToSimulatedTarget.X /= DistanceToSimulatedTarget;
            NormalizedVectorToSimulatedTarget.Y /= DistanceToSimulatedTarget;
            FaceDirectionDotToSimulatedTarget = DisplayState.FaceDirection.X * NormalizedVectorToSimulatedTarget.X + DisplayState.FaceDirection.Y * NormalizedVectorToSimulatedTarget.Y;
            VelocityDotToSimulatedTarget = VelocityDirection.X * NormalizedVectorToSimulatedTarget.X + VelocityDirection.Y * NormalizedVectorToSimulatedTarget.Y;
            CalculateAllMoveTargetProperties();
        }

        protected void CalculateAllSimulatedTargetPropertiesTurret()
        {
            // The turret variant leaves the move-target cache untouched.
            NormalizedVectorToSimulatedTarget.X = SimulatedTargetPosition.X + OffsetVectorCalculated.X + SmoothedRandomOffset.X - Position2D.X;
            NormalizedVectorToSimulatedTarget.Y = SimulatedTargetPosition.Y + OffsetVectorCalculated.Y + SmoothedRandomOffset.Y - Position2D.Y;
            DistanceToSimulatedTargetSquared = NormalizedVectorToSimulatedTarget.X * NormalizedVectorToSimulatedTarget.X + NormalizedVectorToSimulatedTarget.Y * NormalizedVectorToSimulatedTarget.Y + MathUtil.Epsilon;
            DistanceToSimulatedTarget = (float)Math.Sqrt(DistanceToSimulatedTargetSquared);
            NormalizedVectorToSimulatedTarget.X /= DistanceToSimulatedTarget;
            NormalizedVectorToSimulatedTarget.Y /= DistanceToSimulatedTarget;
            FaceDirectionDotToSimulatedTarget = DisplayState.FaceDirection.X * NormalizedVectorToSimulatedTarget.X + DisplayState.FaceDirection.Y * NormalizedVectorToSimulatedTarget.Y;
            VelocityDotToSimulatedTarget = VelocityDirection.X * NormalizedVectorToSimulatedTarget.X + VelocityDirection.Y * NormalizedVectorToSimulatedTarget.Y;
        }

        private void CalculateAllMoveTargetProperties()
        {
            // For index short.MinValue the simulated target values are copied instead, while
            // MoveTargetPosition takes the simulated position without offsets.
            if (ActiveWaypoint.Index != short.MinValue)
            {
                MoveTargetPosition = ActiveWaypoint.Position;
                NormalizedVectorToMoveTarget.X = ActiveWaypoint.Position.X - Position2D.X;
                NormalizedVectorToMoveTarget.Y = ActiveWaypoint.Position.Y - Position2D.Y;
                DistanceToMoveTargetSquared = NormalizedVectorToMoveTarget.X * NormalizedVectorToMoveTarget.X + NormalizedVectorToMoveTarget.Y * NormalizedVectorToMoveTarget.Y + MathUtil.Epsilon;
                DistanceToMoveTarget = (float)Math.Sqrt(DistanceToMoveTargetSquared);
                NormalizedVectorToMoveTarget.X /= DistanceToMoveTarget;
                NormalizedVectorToMoveTarget.Y /= DistanceToMoveTarget;
                FaceDirectionDotToMoveTarget = DisplayState.FaceDirection.X * NormalizedVectorToMoveTarget.X + DisplayState.FaceDirection.Y * NormalizedVectorToMoveTarget.Y;
                VelocityDotToMoveTarget = VelocityDirection.X * NormalizedVectorToMoveTarget.X + VelocityDirection.Y * NormalizedVectorToMoveTarget.Y;
            }
            else
            {
                MoveTargetPosition = SimulatedTargetPosition;
                CopySimulatedTargetPropertiesToMoveTarget();
            }
        }

        private void CopySimulatedTargetPropertiesToMoveTarget()
        {
            NormalizedVectorToMoveTarget = NormalizedVectorToSimulatedTarget;
            DistanceToMoveTarget = DistanceToSimulatedTarget;
            DistanceToMoveTargetSquared = DistanceToSimulatedTargetSquared;
            FaceDirectionDotToMoveTarget = FaceDirectionDotToSimulatedTarget;
            VelocityDotToMoveTarget = VelocityDotToSimulatedTarget;
        }
        #endregion

        #region update methods

        public override void UpdateLocal()
        {
            // Buffs and statistics update before damage fading, so SmartHostility uses this
            // update's hostility max.
            UpdateBuffs();
            Statistics.Update();
            UpdateDamages();

            TimeSinceLastProjectileFire += ClientManager.ElapsedGameTimeSeconds;
            TimeElapsedWithSimilarTargetVelocity += ClientManager.ElapsedGameTimeSeconds;
            TimeStrategyHasBeenActive += ClientManager.ElapsedGameTimeSeconds;
            // Timers advance first so every check below sees this update's elapsed time.
            ThinkTimeRemaining -= ClientManager.ElapsedGameTimeSeconds;
            StrategyTimeRemaining -= ClientManager.ElapsedGameTimeSeconds;
            if (CanRequestAttackAssist == true)
            {
                AttackAssistRequestElapsed += ClientManager.ElapsedGameTimeSeconds;
                // The elapsed counter resets only when RequestAttackAssistance sends, so a blocked
                // request is retried each update.
                if (AttackAssistRequestElapsed >= AttackAssistRequestInterval)
                {
                    RequestAttackAssistance();
                }
            }
            CheckIfBeingKited();

            // Control targets and the afterburner flag clear every update; a strategy that sets
            // nothing leaves no thrust, brake or turn requested.
            DesiredAngularVelocityRatio = 0.0f;
            DesiredEngineAccelerationRatio = 0.0f;
            DesiredSpaceBrakeRatio = 0.0f;
            IsAfterburning = 0;

            if (TargetUID != 0)//for things that dont have targetUID, such as spawnable aiships (if someone decided!) - ClientManager.EByID[TargetUID] will give a key not found exception.
            {
                //check if removed (basically a fail safe for the back check of decoy expiration)
                if (!ClientManager.EByID.Keys.Contains(TargetUID))
                {
                    TargetUID = 0;
                }
                //check if target not live
                else if (ClientManager.EByID[TargetUID].Live == 0)
                {
                    TargetUID = 0;
                }
            }

            if (TargetUID != 0)
            {
                // Order matters: the projectile choice feeds the waypoint offset, and target
                // geometry feeds the line-of-sight and stealth checks.
                SelectOptimalProjectileAbility();
                CalculateWaypointOffsetDistance();
                CalculateAllTargetProperties();
                CheckLineOfSight();
                CheckStealthTargetLossAndAcquisition();
            }
            
            // Runs without a target too, keeping prediction timing and waypoints moving.
            SimulatePilotReactionTime();
            //always

            DecideCurrentStrategy();
            // Sleeping ships skip automatic ability use.
            if (ActiveStrategy != AIStrategy.Sleep)
            {
                DoAutomaticAbilityActivations();
            }

            switch (ActiveStrategy)
            {
                case AIStrategy.Aggressive:
                    AggressiveStrategyLogic();
                    break;
                case AIStrategy.Evasive:
                    EvasiveStrategyLogic();
                    break;
                case AIStrategy.KitePrevention:
                    KitePreventionStrategyLogic();
                    break;
                case AIStrategy.Patrol:
                    PatrolStrategyLogic();
                    break;
                case AIStrategy.Retreat:
                    RetreatStrategyLogic();
                    break;
                case AIStrategy.Search:
                    SearchStrategyLogic();
                    break;
                case AIStrategy.Sleep:
                    SleepStrategyLogic();
                    break;
            }

            // Turn is bounded to -1..1 and thrust and brake to 0..1 before the applied ratios ease
            // toward them at the time-smoothed input speed.
            DesiredAngularVelocityRatio = MathHelper.Clamp(DesiredAngularVelocityRatio, -1.0f, 1.0f);
            DesiredEngineAccelerationRatio = MathHelper.Clamp(DesiredEngineAccelerationRatio, 0.0f, 1.0f);
            DesiredSpaceBrakeRatio = MathHelper.Clamp(DesiredSpaceBrakeRatio, 0.0f, 1.0f);

            float smoothedEaseSpeed = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(InputEaseSpeed, ClientManager.TimeSmoothMultiplier);
            MathUtil.Ease(ref AngularVelocityRatio, DesiredAngularVelocityRatio, smoothedEaseSpeed);
            MathUtil.Ease(ref EngineAccelerationRatio, DesiredEngineAccelerationRatio, smoothedEaseSpeed);
            MathUtil.Ease(ref SpaceBrakeRatio, DesiredSpaceBrakeRatio, smoothedEaseSpeed);

            // Brake left below AfterburnerRatioEaseSpeed snaps to 0, so easing does not leave a
            // trailing brake.
            if (SpaceBrakeRatio < AfterburnerRatioEaseSpeed)
            {
                SpaceBrakeRatio = 0.0f;
            }

            UpdateLocalMovement(EngineAccelerationRatio, AngularVelocityRatio, SpaceBrakeRatio, IsAfterburning);

            UpdateAbilityLogic();
            UpdateActiveProjectileLifetimes();
            DisplayState = SimulationState;//keep display state (visual display) up to date with actual simulation state here
        }

        protected void UpdateDamages()
        {
            //lowesta mount of background damage
            AvoidanceDamage -= AvoidanceDamageFade * ClientManager.TimeSmoothMultiplier;
            // Fades scale with TimeSmoothMultiplier and floor at 0; per unit, avoidance loses 1,
            // recent damage 2/3 and hostility damage 1/2.
            AvoidanceDamage = Math.Max(0.0f, AvoidanceDamage);
            RecentDamage -= RecentDamageFade * ClientManager.TimeSmoothMultiplier;
            RecentDamage = Math.Max(0.0f, RecentDamage);

            if (_DynamicHostility == true)
            {
                HostilityDamage -= HostilityDamageFade * ClientManager.TimeSmoothMultiplier;
                HostilityDamage = MathHelper.Clamp(HostilityDamage, 0.0f, HostilityDamageMax);
                // Up to 62.5 hostility damage leaves hostility whole, 250 halves it and the 1000
                // cap quarters it; the epsilon floor keeps it positive.
                SmartHostility = Statistics.Hostility.Max / MathHelper.Clamp((float)Math.Sqrt(HostilityDamage / HostilityDamageHpRatio), 1.0f, 4.0f);//max 1min and max 4 damage dampened
                SmartHostility = Math.Max(MathUtil.Epsilon, SmartHostility);
            }
        }

        public override void DoNetworkTransferLogic()
        {
            // Both timestamps restart, so the prediction interval and the projectile-change
            // throttle count from the transfer.
            TimeOfLastPrediction = ClientManager.TotalElapsedGameTimeSeconds;
            TimeOfLastActiveProjectileChange = ClientManager.TotalElapsedGameTimeSeconds;
            base.DoNetworkTransferLogic();
        }

        #endregion

        #region networking methods

        public override void WriteCreationPacketWithoutHeader(BinaryWriter writer)
        {
            // Fields follow the base data in the order ReadCreationPacket reads them: hostility
            // mode, piloting as one Alpha8 byte in 1/255 steps of 0..1, owner UID.
            base.WriteCreationPacketWithoutHeader(writer);

            writer.Write((bool)DynamicHostility);

            Alpha8 a = new Alpha8(Piloting);
            writer.Write((byte)a.PackedValue);

            writer.Write((ushort)UIDofOwner);
        }

        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientID)
        {
            base.ReadCreationPacket(reader, uid, clientID);

            DynamicHostility = reader.ReadBoolean();

            Alpha8 a = new Alpha8();
            a.PackedValue = reader.ReadByte();
            // The value passes through the Piloting setter, so the local difficulty multiplier and
            // the Epsilon..0.8 clamp apply and every derived value is rebuilt.
            Piloting = a.ToAlpha();

            UIDofOwner = reader.ReadUInt16();

            // A known owner adopts this ship at once; an unknown one is remembered, and UIDofOwner
            // stays 0 until OnEntityAdded reports that UID.
            if (UIDofOwner != 0)
            {
                if (ClientManager.EByID.ContainsKey(UIDofOwner) == true)
                {
                    ClientManager.EByID[UIDofOwner].AddActiveEntity(this, false, false);
                }
                else
                {
                    PendingUIDOfOwner = UIDofOwner;
                    UIDofOwner = 0;
                    EventManager.OnEntityAdded += PendingAddActiveEntityLogic;
                }
            }
        }

        protected void PendingAddActiveEntityLogic(ushort uid)
        {
            // Other UIDs are ignored, and the handler unsubscribes after the first match, so the
            // owner adopts this ship once.
            if (uid == PendingUIDOfOwner)
            {
                ClientManager.EByID[uid].AddActiveEntity(this, false, false);
                EventManager.OnEntityAdded -= PendingAddActiveEntityLogic;
            }
        }

        #endregion

        #region assistance request methods
        
        public virtual void ConsiderAttackAssistRequest(Entity requester, Entity target)
        {
            // Dead or non-local ships, the requester itself, a target already being chased and
            // non-friendly factions all end the request.
            if ((Live == 0) || (IsLocal == 0))
            {
                return;
            }

            if (requester.UID == UID)
            {
                return;
            }

            if (target.UID == TargetUID)
            {
                return;
            }

            if (Faction.FriendlyFactions.ContainsGL(requester.Faction.Type, FactionTypeEqualityComparer.Default) == true)
            {
                if (HasNoTarget() == true)
                {
                    SetTarget(target);
                }
                else
                {
                    Entity hitter = ClientManager.EByID[TargetUID];
                    // Squared ratio of the current target's weight to the requested one; a heavier
                    // requested target lowers it.
                    float weightFraction = GetTargetWeight(hitter) / GetTargetWeight(target);
                    weightFraction = weightFraction * weightFraction;
                    AttackAssistRequestMod(requester, target, ref weightFraction);
                    // Squared ratio of the requester's leadership times hostility to this ship's;
                    // a stronger requester raises it.
                    float leadershipFraction = (requester.Leadership * requester.Hostility) / (Leadership * Hostility);
                    leadershipFraction = leadershipFraction * leadershipFraction;

                    // With two uniform draws this succeeds with chance leadership / (weight +
                    // leadership): weight 0.25 (current target half as heavy) and leadership 1
                    // give 1 / 1.25 = 80%.
                    if (Math.Pow(ClientManager.Rand.NextDouble(), weightFraction) > Math.Pow(ClientManager.Rand.NextDouble(), leadershipFraction))
                    {
                        SetTarget(target);
                    }
                }
            }
        }

        /// <summary>
        /// Override hook for the squared weight fraction; raising it makes switching less likely.
        /// </summary>
        protected virtual void AttackAssistRequestMod(Entity requester, Entity target, ref float weight)
        {

        }

        public virtual void ConsiderDefendAssistRequest(Entity requester, Entity target)
        {
            if ((Live == 0) || (IsLocal == 0))
            {
                return;
            }

            if (requester.UID == UID)
            {
                return;
            }

            if (target.UID == TargetUID)
            {
                return;
            }

            if (Faction.FriendlyFactions.ContainsGL(requester.Faction.Type, FactionTypeEqualityComparer.Default) == true)
            {

                if (HasNoTarget() == true)
                {
                    SetDefendTargets(target, requester);
                }
                else
                {
                    // Validation may clear a stale defend pair before it is weighed.
                    CheckDefendTargetValidity();
                    float weightFraction;

                    if (DefendedUID != 0)
                    {
                        // Compares the current defend pair, or the current target's weight, with
                        // the requester's friendly weight times the attacker's weight, then
                        // squares the ratio.
                        weightFraction = GetTargetWeight(DefendedUID, true) * GetTargetWeight(DefendedHitterUID)
                            / (GetTargetWeight(requester, true) * GetTargetWeight(target));
                    }
                    else
                    {
                        weightFraction = GetTargetWeight(TargetUID) / (GetTargetWeight(requester, true) * GetTargetWeight(target));
                    }
                    weightFraction = weightFraction * weightFraction;
                    DefendAssistRequestMod(requester, target, ref weightFraction);

                    // Succeeds with chance h / (weight + h), where h = (1 - Hostility)^1.5; at
                    // hostility 0.75 and weight 1, h = 0.125 for about 11%, and at hostility 0 it
                    // is 50%.
                    if (Math.Pow(ClientManager.Rand.NextDouble(), weightFraction)
                        > (float)Math.Pow(ClientManager.Rand.NextDouble(), (float)Math.Pow(1.0f - Hostility, 1.50)))
                        //some hostility weakness towards being assisted (cowardly ais may always listen) and tough ones may never listen.
                    {
                        SetDefendTargets(target, requester);
                    }
                }
            }
        }

        /// <summary>
        /// Override hook for the squared weight fraction; raising it makes taking up the defence
        /// less likely.
        /// </summary>
        protected virtual void DefendAssistRequestMod(Entity requester, Entity target, ref float weight)
        {

        }

        public virtual void RequestAttackAssistance()
        {
            // Needs a target and positive Leadership, a target of an enemy faction and a
            // subscribed event; otherwise nothing is reset.
            if ((TargetUID != 0) && (Leadership > 0.0f))
            {
                Entity target = ClientManager.EByID[TargetUID];

                if ((Faction.EnemyFactions.ContainsGL(target.Faction.Type, FactionTypeEqualityComparer.Default) == true)
                        && (EventManager.AIAttackAssistRequest != null))
                {
                    EventManager.AIAttackAssistRequest(this, target);
                    AttackAssistRequestElapsed = 0.0f;
                    // Next interval 3 to just under 6 seconds.
                    AttackAssistRequestInterval = (1.0f + (float)ClientManager.Rand.NextDouble()) * AttackAssistRequestIntervalDefault;
                }
            }
        }

        public virtual void RequestDefendAssistance()
        {
            // Help is asked against the last hitter only if it is alive, within 2000 units and of
            // an enemy faction.
            if (LastHitterUID != 0)
            {
                Entity hitter = ClientManager.EByID[LastHitterUID];

                if (hitter.Live == 0)
                {
                    return;
                }

                Vector2 nv = new Vector2(hitter.Position2D.X - Position2D.X, hitter.Position2D.Y - Position2D.Y);
                
                if (nv.X * nv.X + nv.Y * nv.Y > DefenseRequestDistanceThresholdSquared)
                {
                    return;
                }

                if ((Faction.EnemyFactions.ContainsGL(hitter.Faction.Type, FactionTypeEqualityComparer.Default) == true)
                        && (EventManager.AIDefendAssistRequest != null))
                {
                    EventManager.AIDefendAssistRequest(this, hitter);
                    DefendAssistRequestLastTime = ClientManager.TotalElapsedGameTimeSeconds;
                    DefendAssistRequestInterval = (1.0f + (float)ClientManager.Rand.NextDouble()) * DefendAssistRequestIntervalDefault;
                }
            }
        }

        public virtual void HandleDefendedEntityRemovalFromGame(ushort uid)
        {
            // Clears the pair when either member leaves the game.
            if ((DefendedUID == uid) || (DefendedHitterUID == uid))
            {
                ClearDefended();
            }
        }

        public virtual bool HandleDefendedEntityDeath(Entity dead, Entity killer)
        {
            // Clears a pair involving the dead entity and always returns false.
            if ((DefendedUID == dead.UID) || (DefendedHitterUID == dead.UID))
            {
                ClearDefended();
            }

            return false;
        }

        #endregion

        #region overrides from entity

        public override void HasBeenAttachedTo(EntityAttachNode node)
        {
            CanRequestDefendAssist = true;//can get here more than once as an ai scham slides from one attachee to another
            base.HasBeenAttachedTo(node);
        }

        public override void CopyDataFromEntity(Entity e)
        {
            base.CopyDataFromEntity(e);
            // Piloting is copied through the setter, so the difficulty multiplier applies to the
            // copied value and every derived value is rebuilt.
            Piloting = e.Piloting;
        }

        public override void SetPiloting(float piloting)
        {
            // Routes through the Piloting setter for the same scaling, clamping and derived
            // values.
            Piloting = piloting;
        }
        #endregion

        #endregion
    }
}
