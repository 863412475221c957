/*
 * Serves as the shared hub for mission gameplay. Mission events are held in a keyed table, and
 * Update steps them once per frame, adding and removing them only around enumeration. Dozens of
 * public multicast delegate hooks let game systems announce deaths, spawns, damage, heals and
 * more. Load clears every hook and then subscribes this class's own handlers for kill streaks,
 * faction kill counts, combat text, the local player's death log and difficulty-based damage
 * scaling. Initialize builds the per-faction waypoint and kill-count tables. Unload disposes and
 * resets all of this state, and binary readers and writers copy event progress, spawn groups and
 * kill counts in a fixed field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using CydeTia.Util;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Audio;
using CydeTia.Networking;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem
{
    public static class EventManager
    {
        #region Event Variables
        public const float DefaultSpawnTime = 30;
        public const bool Debug = true;

        public static bool DebugPlayerReplace = true;

        public static int DebugMessages = 0;

        /// <summary>
        /// Maps a spawn action's name to the UIDs it spawned that are still present;
        /// OnEntityRemoveLogic drops UIDs as entities leave and deletes a name once its list is
        /// empty.
        /// </summary>
        public static Dictionary<string, List<ushort>> SpawnEventUIDs = new Dictionary<string, List<ushort>>();
        /// <summary>
        /// Temp list
        /// </summary>
        public static List<ushort> SpawnEvents = new List<ushort>();

        /// <summary>
        /// The events which are currently being updated;
        /// </summary>
        public static Dictionary<short, GEvent> Events = new Dictionary<short, GEvent>();
        /// <summary>
        /// Keys of events whose Update reported completion; filled while Events is enumerated and
        /// drained after, because removing from a dictionary mid-enumeration invalidates the
        /// enumerator.
        /// </summary>
        public static List<short> EventKeysToRemove = new List<short>();
        /// <summary>
        /// A list of events which will be added on the next update call, this is to avoid modifying dictionaries mid enumeration
        /// </summary>
        public static List<GEvent> EventsToAdd = new List<GEvent>();
        /// <summary>
        /// Spawn names whose UID lists emptied during OnEntityRemoveLogic's loop over
        /// SpawnEventUIDs.Keys; removed afterwards for the same enumeration reason as
        /// EventKeysToRemove.
        /// </summary>
        public static List<string> SpawnEventsToRemove = new List<string>();
        /// <summary>
        /// Actions stepped each frame in Update until their own Update returns true, at which point
        /// they are dropped from the list.
        /// </summary>
        public static List<EventAction> UpdatingActions = new List<EventAction>();

        public static short CurrentEventID = 0;

        public static bool MissionEventsHaveBeenAdded = false;

        /// <summary>
        /// Serialized as-is by WriteFinishedEventIDs as a ushort count followed by each ID.
        /// </summary>
        public static List<short> FinishedEventIDs = new List<short>();

        public static bool MissionComplete = false;

        /// <summary>
        /// String toString();
        /// </summary>
        public delegate string ToStringDelegate();
        /// <summary>
        /// As a multicast delegate, an invocation returns only the last subscriber's result; Load
        /// subscribes OnDeathLogic first, so handlers attached later decide the returned value.
        /// </summary>
        public delegate bool OnDeathEvent(Entity dead, Entity killer);
        /// <summary>
        /// Invokes when a list of dialogue options containing a name is finished, and returns the number of names that were found to be equal to the player's selected dialogue option. Call fucntion for default result.
        /// </summary>
        public delegate void OnDialogueFinishEvent(List<String> names, ref ushort numFinished);
        /// <summary>
        /// Name. Invokes when this event invokes its OnFinish() method.
        /// </summary>
        public delegate void OnEventFinishedEvent(GEvent e);
        public delegate void StringEvent(string name);

        /// <summary>
        /// Spawn Name, UIDs.
        /// </summary>
        public delegate void OnSpawnActionEvent(string spawnName, List<ushort> spawnUIDs);

        public delegate void UIDEvent(ushort uid);
        public delegate void TwoUIDEvent(ushort uidA, ushort uidB);
        public delegate void DecoyEvent(ushort uid, CydeTia.Graphics.ThreeDimensional.Models.AfterImage.AIDecoy target);
        public delegate void EntityCollisionEvent(Entity entity, Obstacle obstacle, float impulse, float damage);
        public delegate void FactionSwitchDelegate(FactionType oldFaction, FactionType newFaction, ushort uid);
        public delegate int MaxDeployDelegate(ushort ownerUID, ref int max);
        /// <summary>
        /// The Modify delegates pass the value by ref, so in a multicast chain each handler sees
        /// what the previous one wrote; DifficultyDamageAdjustLogic both writes and returns the
        /// scaled damage to fit this.
        /// </summary>
        public delegate Vector2 ModifyAbruptImpulseEvent(Ability ability, ushort applierUID, ushort effectedUID, ref Vector2 impulse);
        public delegate float ModifyEffectStatisticEvent(StatType stat, Entity effected, Entity effecter, ref float amount);
        public delegate void OnAbilityEntityHitEvent(Ability ability, Entity entity, bool isEnemy);
        public delegate void OnAbilityProjectileHitEvent(Ability ability, Projectile projectile, bool isEnemy);
        public delegate void OnApplyAbruptImpulseEvent(Ability ability, ushort applierUID, ushort effectedUID, Vector2 impulse);
        public delegate void OnEffectStatisticEvent(StatType stat, Entity effected, Entity effecter, float amount);
        public delegate void OnGeminiEvent(ushort ownerUID, ushort hitUID, byte numBeacon);
        public delegate void OnGeminiRemoveEvent(ushort ownerUID, ushort hitUID, byte numBeacon, bool removedDueToExcess);
        public delegate void OnOverheatEvent(ushort overheateeUID, float duration);
        public delegate void OnOverloadEvent(ushort overloadeeUID, ushort overloaderUID, float duration);
        public delegate void OnProjectileCreationEvent(Projectile projectile);
        public delegate void OnProjectileHitEvent(Projectile projectile, ushort hitUID, bool isEnemy);
        public delegate void OnShieldPenetrationEvent(ushort penetrateeUID, ushort penetraterUID, float duration);
        public delegate void OnStealthStateAdjustEvent(ushort stealthAdjusterUID, int inStealthValue, int adjustment);
        public delegate void PathDelegate(string pathName, CydeTia.Gameplay.WaypointSystem.Path path);

        /// <summary>
        /// Name.
        /// </summary>
        public static StringEvent OnCameraArrive;
        public static StringEvent OnCameraFinish;

        /// <summary>
        /// Invokes when a list of dialogue options containing a name is finished, and returns the number of names that were found to be equal to the player's selected dialogue option. Call fucntion for default result.
        /// </summary>
        public static OnDialogueFinishEvent OnDialogueFinish;

        /// <summary>
        /// Returns true (the rest of the logic in the method is carried out) if the dead entity should complelty die.
        /// </summary>
        public static OnDeathEvent OnDeath;
        /// <summary>
        /// Ship which spawned
        /// </summary>
        public static UIDEvent OnSpawn;
        public static OnAbilityEvent OnAbilityCostLogic;
        public static OnAbilityActivationEvent OnAbilityActivation;
        public static OnAbilityEntityHitEvent OnAbilityEntityHit;
        public static OnAbilityProjectileHitEvent OnAbilityProjectileHit;
        public static ModifyAbruptImpulseEvent ModifyAbruptImpulse;
        /// <summary>
        /// Ability (null if not ability sourced), Applier (A), Effected UID (B)
        /// </summary>
        public static OnApplyAbruptImpulseEvent OnApplyAbruptImpulse;
        /// <summary>
        /// Amount, Healer UID, Healee UID
        /// </summary>
        public static ModifyHealAmount ModifyHealAmount;
        /// <summary>
        /// Ability (null if not ability sourced), Damage, Effected UID (A), Effecter UID (B), Hit Direction
        /// </summary>
        public static ModifyDirectDamageEvent ModifyDirectDamage;
        /// <summary>
        /// Ability (null if not ability sourced), Damage Pending, Receiver UID (owner uid - originally from ClientManager.TargetShipUIDs[ClientManager.LocalShip.UIDofOwner]), Dealer UID (B), Hit Direction
        /// </summary>
        public static ModifyDirectDamageEvent ModifyDamageDeathPrevent;
        /// <summary>
        /// Ability (null if not ability sourced), Amount, Healer (A), Healee (B)
        /// </summary>
        public static OnHealEvent OnHeal;
        /// <summary>
        /// Ability (null if not ability sourced), Damage, Effected (A), Effecter (B), Hit Direction
        /// </summary>
        public static OnDealDirectDamageEvent OnDealDirectDamage;
        /// <summary>
        /// OwnerUID(A), HitUID(B), NumBeacon
        /// </summary>
        public static OnGeminiEvent OnGeminiApply;
        /// <summary>
        /// OwnerUID(A), HitUID(B), NumBeacon
        /// </summary>
        public static OnGeminiRemoveEvent OnGeminiRemove;
        /// <summary>
        /// PenetrateeUID(A), PenetratorUID(B), Duration
        /// </summary>
        public static OnShieldPenetrationEvent OnShieldPenetration;
        /// <summary>
        /// OverheateeUID(A), Duration
        /// </summary>
        public static OnOverheatEvent OnOverheat;
        /// <summary>
        /// OverloadeeUID (A), OverloaderUID (B), Duration
        /// </summary>
        public static OnOverloadEvent OnOverload;

        /// <summary>
        /// Effector UID (A), InStealh Value of the Stealth State (how much deeper the stealth state moves into Stealth, should be constant), Adjustment amount
        /// </summary>
        public static OnStealthStateAdjustEvent OnStealthStateAdjust;

        public static OnProjectileCreationEvent OnProjectileCreation;
        /// <summary>
        /// Projectile , Hit UID (A), IsEnemy (B)
        /// </summary>
        public static OnProjectileHitEvent OnProjectileHit;

        public static ModifyEffectStatisticEvent ModifyEffectStatistic;
        /// <summary>
        /// StatType, Effected (A), Effecter (B), Amount Being Used to Modify By
        /// </summary>
        public static OnEffectStatisticEvent OnEffectStatistic;

        /// <summary>
        /// Load subscribes OnSpawnActionLogic here, which records the spawned UIDs under the spawn
        /// name in SpawnEventUIDs.
        /// </summary>
        public static OnSpawnActionEvent OnSpawnAction;
        public static OnEventFinishedEvent OnEventFinished;
        public static OnEventFinishedEvent OnEventActivated;

        /// <summary>
        /// The delegate uid of each added entity, whether it is an AI or Player
        /// </summary>
        public static UIDEvent OnEntityAdded;
        /// <summary>
        /// The uid of each removed entity, whether it is an AI or Player
        /// </summary>
        public static UIDEvent OnEntityRemoved;
        /// <summary>
        /// Entity that left uid
        /// </summary>
        public static UIDEvent OnPlayerLeft;
        public static UIDEvent OnPlayerJoin;
        /// <summary>
        /// Entity A UID, NEW ENTITY UID
        /// </summary>
        public static TwoUIDEvent OnEntitySwitch;
        /// <summary>
        /// Entity ADDED UID, Entity STAYED UID
        /// </summary>
        public static TwoUIDEvent OnActiveEntityAdd;
        public static EntityAttachDelegate OnEntityAttached;

        public static PathDelegate OnPathAdd;
        public static PathDelegate OnPathRemove;

        public static FactionSwitchDelegate OnFactionSwitch;
        public static MaxDeployDelegate OnGetMaxDeploy;

        public static InstanceMethod<PWaypoint> OnPWaypointAdd;
        public static InstanceMethod<PWaypoint> OnPWaypointRemove;
        public static BuffEvent OnBuffApply;
        public static BuffEvent OnBuffUnapply;
        public static AbilityBoundEvent OnAbilityBind;
        public static EntityCollisionEvent OnEntityCollision;
        public static StringEvent OnDialogueSelect;
        public static StringEvent OnDialogueCursor;
        public static InstanceMethod<Obstacle> OnObstacleAdd;
        public static InstanceMethod<Obstacle> OnObstacleRemove;
        public static PlexEvent OnGrantPlex;
        public static DecoyEvent OnDecoyCreation;
        public static EntityStringChange OnNameChange;
        public static ChatEvent OnChat;

        /// <summary>
        /// Keyed with FactionTypeEqualityComparer; AddPWaypoint and GetPWaypoints index it
        /// directly, so a faction must have been added by Initialize before either is called.
        /// </summary>
        private static Dictionary<FactionType, List<PWaypoint>> PWaypoints = new Dictionary<FactionType, List<PWaypoint>>(FactionTypeEqualityComparer.Default);

        /// <summary>
        /// Each entry is disposed and the list emptied during Unload.
        /// </summary>
        public static List<ETargets> ActiveETargets = new List<ETargets>();

        /// <summary>
        /// Null until Initialize runs; FactionKillCountLogic and the progress serializers index it
        /// by faction and will throw for a faction without an entry.
        /// </summary>
        public static Dictionary<FactionType, int> FactionKillCounts;
        /// <summary>
        /// Reset to 1 during Unload.
        /// </summary>
        public static int WaveNumber = 1;
        public static Dictionary<FactionType, int> FactionRoundsWon;

        #endregion
        #region Kill Streaks

        /// <summary>
        /// Per-UID count of manned enemy kills since that entity last died; entries exist only
        /// while kill streaks are enabled and the entity is present.
        /// </summary>
        public static Dictionary<ushort, ushort> KillStreaks = new Dictionary<ushort, ushort>();
        /// <summary>
        /// Game time in seconds of each UID's last counted kill; float.MinValue makes the next
        /// kill's gap huge, so it always starts a new consecutive run.
        /// </summary>
        public static Dictionary<ushort, float> LastKillTimes = new Dictionary<ushort, float>();
        /// <summary>
        /// Per-UID run of kills each no more than ConsecutiveKillThreshold seconds apart; a longer
        /// gap resets the run to 1.
        /// </summary>
        public static Dictionary<ushort, ushort> ConsecutiveKills = new Dictionary<ushort, ushort>();
        private const float ConsecutiveKillThreshold = 4f; // Time difference within which a kill counts as a consecutive kill
        /// <summary>
        /// Looked up by exact streak count, so messages fire only at 5, 10, 15, 20 and 25 kills; a
        /// streak of 7 shows nothing.
        /// </summary>
        public static Dictionary<ushort, string> KillStreakMessages = new Dictionary<ushort, string>()
        {
            {5,"on a Killing Spree!"},
            {10,"on a Rampage!"},
            {15,"Dominating!"},
            {20,"Unstoppable!"},
            {25,"Sage-like!"},
        };
        /// <summary>
        /// Matched by exact run length; runs of 2 to 8 produce a message, and a run of 9 or more
        /// finds no key and stays silent.
        /// </summary>
        public static Dictionary<ushort, string> ConsecutiveKillMessages = new Dictionary<ushort, string>()
        {
            {2,"Double Kill!"},
            {3,"Triple Kill!"},
            {4,"Quadra Kill!"},
            {5,"Multi Kill!"},
            {6,"Mega Kill!"},
            {7,"Ultra Kill!"},
            {8,"Monster Kill!"},
        };
        /// <summary>
        /// Created lazily on the first consecutive-kill sound and reused after that; Unload stops
        /// it and sets it back to null.
        /// </summary>
        private static Cue3D ConsecutiveKillCue = null;
        private static Cue3D KillStreakCue = null;

        #endregion
        #region Combat Text
        /// <summary>
        /// Shared timing values for the combat text presets below; received and heal texts scale
        /// the opaque duration down to 5%.
        /// </summary>
        const float combatTextLife = 600;
        const float combatTextFadeIn = 0.4f;
        const float combatTextStayOpaque = 1f;

        #region Damage Dealt
        /// <summary>
        /// Text for damage the local player deals; direction UnitY with an upward acceleration of
        /// -0.6 per axis unit.
        /// </summary>
        private static CombatTextData DamageDealtText = new CombatTextData(
            "Damage Dealt Text",  // name
            Vector2.UnitY, // direction
            DrawUtil.EnergyTint, // min Tint
            Color.Orange, // max Tint
            25f, // maxThreshold
            combatTextLife, // maxLife
            0.5f, // lerpPower
            combatTextFadeIn, // fadeInDuration
            combatTextStayOpaque, // stayOpaqueDuration
            "",
            directionAngleVariation:0,
            angleVariationPower:2,
            acceleration: Vector2.UnitY * -0.6f // acceleration
            );

        /// <summary>
        /// Copies direction, tints, lerp power and angle variation from DamageDealtText by reading
        /// its properties, and adds a predicate that is true for entities whose owner UID is the
        /// local ship's.
        /// </summary>
        private static CombatTextData PetDamageDealtText = new CombatTextData(
            "Pet Damage Dealt Text",  // name
            DamageDealtText.Direction, // direction
            DamageDealtText.MinTint, // min Tint
            DamageDealtText.MaxTint, // max Tint
            25f,
            DamageDealtText.MaxThreshold,
            DamageDealtText.LerpPower, // lerpPower
            DamageDealtText.MinSpeed,
            DamageDealtText.MaxSpeed,
            "",
            c => c.UIDofOwner == ClientManager.LocalShip.UID,
            DamageDealtText.DirectionAngleVariation,
            acceleration: DamageDealtText.Acceleration
            );
        #endregion
        #region Damage Received
        /// <summary>
        /// Damage the local player takes; it moves along -UnitY, opposite to the dealt text.
        /// </summary>
        private static CombatTextData DamageReceivedText = new CombatTextData(
            "Damage Received Text",  // name
            -Vector2.UnitY, // direction
            DrawUtil.FrictionTint, // min Tint
            Color.Red, // max Tint
            25f, // maxThreshold
            combatTextLife, // maxLife
            0.5f, // lerpPower
            combatTextFadeIn, // fadeInDuration
            combatTextStayOpaque * 0.05f, // stayOpaqueDuration
            "");

        /// <summary>
        /// Same settings as DamageReceivedText plus the local-owner predicate used by the other pet
        /// presets.
        /// </summary>
        private static CombatTextData PetDamageReceivedText = new CombatTextData(
            "Pet Damage Recieved Text",  // name
            DamageReceivedText.Direction, // direction
            DamageReceivedText.MinTint, // min Tint
            DamageReceivedText.MaxTint, // max Tint
            25, // maxThreshold
            combatTextLife, // maxLife
            0.5f, // lerpPower
            combatTextFadeIn, // fadeInDuration
            combatTextStayOpaque * 0.05f, // stayOpaqueDuration
            "",
            c => c.UIDofOwner == ClientManager.LocalShip.UID);
        #endregion
        #region Healing

        /// <summary>
        /// The direction is normalized from (1, -AspectRatio) when the static fields initialize, so
        /// it uses whatever aspect ratio ClientManager reports on the class's first use.
        /// </summary>
        private static CombatTextData HealText = new CombatTextData(
            "Heal Text",  // name
            SVector2.Normalize(new Vector2(1, -1 * ClientManager.AspectRatio)), // direction
            DrawUtil.TargetReticleGreen, // min Tint
            DrawUtil.TargetReticleGreen, // max Tint
            25, // maxThreshold
            combatTextLife, // maxLife
            0.5f, // lerpPower
            combatTextFadeIn, // fadeInDuration
            combatTextStayOpaque * 0.05f, // stayOpaqueDuration
            "");

        private static CombatTextData PetHealText = new CombatTextData(
            "Pet Heal Text",  // name
            HealText.Direction, // direction
            HealText.MinTint, // min Tint
            HealText.MaxTint, // max Tint
            25, // maxThreshold
            combatTextLife, // maxLife
            0.5f, // lerpPower
            combatTextFadeIn, // fadeInDuration
            combatTextStayOpaque * 0.05f, // stayOpaqueDuration
            "",
            c => c.UIDofOwner == ClientManager.LocalShip.UID);

        #endregion
        #region Plex
        /// <summary>
        /// Mirrors HealText's direction on the x axis, with its own threshold, lifetime and lerp
        /// power.
        /// </summary>
        private static CombatTextData PlexText = new CombatTextData(
            "Plex Text",  // name
            SVector2.Normalize(new Vector2(-1, -1 * ClientManager.AspectRatio)), // direction
            DrawUtil.PlexTint, // min Tint
            DrawUtil.PlexTint, // max Tint
            10f, // maxThreshold
            5000, // maxLife
            0.25f, // lerpPower
            combatTextFadeIn, // fadeInDuration
            0.05f, // stayOpaqueDuration
            "P");


        #endregion
        /// <summary>
        /// Bulk list used by Update, Reset, Remove and Clear loops; DamageTextLogic, HealTextLogic
        /// and PlexTextLogic address the presets through their own fields instead.
        /// </summary>
        private static CombatTextData[] CombatText = new CombatTextData[]
        {
            DamageDealtText,
            DamageReceivedText,
            HealText,
            PlexText,
            PetDamageDealtText,
            PetDamageReceivedText,
            PetHealText
        };
        #endregion

        /// <summary>
        /// Callbacks registered by other code to run once during Unload; Unload invokes them
        /// last-to-first and removes each after it runs.
        /// </summary>
        public static List<VoidDelegate> OnUnloadLogic = new List<VoidDelegate>();

        /// <summary>
        /// Messages describing damage the local ship took since its last spawn, capped at
        /// DeathLogLength lines by dropping the oldest.
        /// </summary>
        public static LinkedList<string> DeathLog = new LinkedList<string>();
        /// <summary>
        /// Kept parallel to DeathLog, one entry per line, holding the ability that caused it or
        /// null.
        /// </summary>
        public static LinkedList<Ability> DeathLogAbilities = new LinkedList<Ability>();
        /// <summary>
        /// Parallel to DeathLog; X is the game time of a line's first hit and Y the time of its
        /// most recent merged hit.
        /// </summary>
        public static LinkedList<Vector2> DeathLogTimes = new LinkedList<Vector2>();
        /// <summary>
        /// Dealer, ability ID and accumulated damage of the newest log line; DamageTextLogic
        /// compares against these to merge repeated hits into one line.
        /// </summary>
        private static uint DeathLogLastDealer = 0;
        /// <summary>
        /// 65535 marks a hit with no ability, matching the value DamageTextLogic stores when the
        /// ability is null.
        /// </summary>
        private static uint DeathLogLastAbility = 65535;
        private static float DeathLogLastDamage = 0;
        /// <summary>
        /// Hit count shown on a merged line, restarting at 1 whenever a new line is appended.
        /// </summary>
        private static int DeathLogRedundancy = 1;
        public const int DeathLogLength = 100; // Max lines in death log

        /// <summary>
        /// The smallest index of difficulty seen so far. Greatly influenced by network players, also useful outside of these cases to depend on further difficulties to scale to what you have seen.
        /// </summary>
        public static int LowestDifficultyIndex = 0;

        private const ushort MaxEffectiveFailures = 4; // After 4 failures, dynamic mitigation has been maxed
        private static bool DebugDifficulty = false;
        /// <summary>
        /// Damage multipliers computed by DifficultyChangeLogic from the difficulty tables plus the
        /// failure-scaled dynamic bonus, and applied by DifficultyDamageAdjustLogic.
        /// </summary>
        private static float D_PlayerMitigate;
        private static float D_PlayerDamageAmp;
        private static float D_FriendlyMitigate;
        private static float D_FriendlyDamageAmp;

        public static AIAssistDelegate AIAttackAssistRequest;
        public static AIAssistDelegate AIDefendAssistRequest;

        /// <summary>
        /// requester, target
        /// </summary>
        public delegate void AIAssistDelegate(Entity requester, Entity target);

        /// <summary>
        /// Total spawns across all spawners.
        /// 
        /// Faction, UID
        /// </summary>
        public delegate void SpawnDelegate(FactionType faction, ushort uid);
        public static SpawnDelegate OnSpawnPulse;

        #region Initialization and Destruction

        /// <summary>
        /// Rebuilds the per-faction tables from FactionManager.AllFactions with zeroed counts; it
        /// must run before any waypoint or faction kill count code touches these dictionaries.
        /// </summary>
        public static void Initialize()
        {
            // The dictionaries are replaced rather than cleared, so code holding references to the
            // old instances keeps stale data.
            PWaypoints = new Dictionary<FactionType, List<PWaypoint>>(FactionTypeEqualityComparer.Default);
            FactionKillCounts = new Dictionary<FactionType, int>(FactionTypeEqualityComparer.Default);
            FactionRoundsWon = new Dictionary<FactionType, int>(FactionTypeEqualityComparer.Default);
            for (int i = 0; i < FactionManager.AllFactions.Count; i++)
            {
                PWaypoints.Add(FactionManager.AllFactions[i], new List<PWaypoint>());
                FactionKillCounts.Add(FactionManager.AllFactions[i], 0);
                FactionRoundsWon.Add(FactionManager.AllFactions[i], 0);
            }
        }

        /// <summary>
        /// Runs one frame: steps updating actions, steps events while collecting finished keys,
        /// adds queued events, removes the finished ones, then updates waypoints and combat text.
        /// </summary>
        public static void Update()
        {
            // Update All Events
            for (int i = UpdatingActions.Count - 1; i > -1; i--)
            {
                // The loop runs from the end so RemoveAt does not shift an unvisited action into
                // an index already passed.
                if (UpdatingActions[i].Update())
                    UpdatingActions.RemoveAt(i);
            }
            // No event may be added to or removed from Events while this loop runs; additions go
            // through EventsToAdd and removals through EventKeysToRemove.
            foreach (short k in Events.Keys)
            {
                // A true result from an event's Update marks it finished and queues its key for
                // removal.
                if (Events[k].Update())
                    EventKeysToRemove.Add(k);
            }
            // Queued events are added after enumeration ends and are first updated on the next
            // frame.
            AddPendingEvents();
            for (var i = EventKeysToRemove.Count - 1; i >= 0; i--)
            {
                // RemoveEvent disposes the event as well; the key must still be in Events, or the
                // indexer throws.
                RemoveEvent(Events[EventKeysToRemove[i]]);
                EventKeysToRemove.RemoveAt(i);
            }

            // Runs after the event changes above, so waypoints added by this frame's events are
            // updated the same frame.
            UpdatePWaypoints();
            DoStatTextUpdate();
        }

        /// <summary>
        /// Advances each combat text preset once per frame through the shared CombatText array.
        /// </summary>
        private static void DoStatTextUpdate()
        {
            for (int i = 0; i < CombatText.Length; i++)
            {
                CombatText[i].Update();
            }
        }

        /// <summary>
        /// Adds an event to the game manager.
        /// </summary>
        public static void AddEvent(GEvent gEvent)
        {
            // Dictionary.Add throws on a duplicate ID, so each event needs an ID unique among
            // those currently in Events.
            Events.Add(gEvent.ID, gEvent);
            // Initialize runs only after the event is stored, so code it triggers can already look
            // the event up by ID.
            gEvent.Initialize();
        }

        /// <summary>
        /// Removes an event from the game manager.
        /// </summary>
        public static void RemoveEvent(GEvent gEvent)
        {
            // The event is removed from the table before it is disposed, so nothing updates it
            // after disposal.
            Events.Remove(gEvent.ID);
            gEvent.Dispose();
        }

        /// <summary>
        /// Adds all events which were requested to be added while enumerating the events dictionary
        /// </summary>
        public static void AddPendingEvents()
        {
            // Walks from the end, so queued events are added in reverse order of queuing; the list
            // ends up empty.
            for (var i = EventsToAdd.Count - 1; i >= 0; i--)
            {
                AddEvent(EventsToAdd[i]);
                EventsToAdd.RemoveAt(i);
            }
        }

        #endregion

        #region Logic

        /// <summary>
        /// Records the UIDs produced by a named spawn action, appending to any list already stored
        /// under that name; a null name is ignored.
        /// </summary>
        private static void OnSpawnActionLogic(string name, List<ushort> uids)
        {
            if (name == null)
            {
                return;
            }

            // The first spawn under a name creates its list with capacity matching the incoming
            // UID count.
            if (!SpawnEventUIDs.Keys.Contains(name))
                SpawnEventUIDs.Add(name, new List<ushort>(uids.Count));
            // UIDs are copied element by element, so callers such as ReadProgressPackets can reuse
            // and clear the list they passed in.
            for (int j = 0; j < uids.Count; j++)
                SpawnEventUIDs[name].Add(uids[j]);
        }

        /// <summary>
        /// Sets up kill-streak tracking for a newly added entity and records player-controlled UIDs
        /// in ClientManager.PlayerUIDs.
        /// </summary>
        private static void OnEntityAddLogic(ushort uid)
        {
            // Dictionary.Add throws if the UID is still present, so an entity's removal must have
            // run before the same UID is added again.
            if (MissionManager.CurrentMission.KillStreaksEnabled)
            {
                KillStreaks.Add(uid, 0);
                LastKillTimes.Add(uid, float.MinValue);
                ConsecutiveKills.Add(uid, 0);
            }
            // The player's UID is stored in the PlayerUIDs slot given by its UID section, and only
            // for entities that are not pending removal.
            if (ClientManager.EByID[uid].IsPlayerControlled && !ClientManager.EByID[uid].IsPendingRemoval())
                ClientManager.PlayerUIDs[(int)ClientManager.GetUIDSection(uid)] = uid;
        }

        /// <summary>
        /// Cleans up all per-entity state when an entity leaves: spawn group membership,
        /// kill-streak entries and combat text.
        /// </summary>
        private static void OnEntityRemoveLogic(ushort uid)
        {
            // Only the value lists change inside this loop, which is allowed during enumeration;
            // emptied names are removed afterwards.
            foreach (string spawnName in SpawnEventUIDs.Keys)
            {
                if (SpawnEventUIDs[spawnName].Contains(uid))
                {
                    SpawnEventUIDs[spawnName].Remove(uid);
                    if (SpawnEventUIDs[spawnName].Count == 0)
                        SpawnEventsToRemove.Add(spawnName);
                }
            }
            // Reverse iteration clears SpawnEventsToRemove as it goes, so it is empty for the next
            // call.
            for (int i = SpawnEventsToRemove.Count - 1; i >= 0; i--)
            {
                SpawnEventUIDs.Remove(SpawnEventsToRemove[i]);
                SpawnEventsToRemove.RemoveAt(i);
            }
            // Remove on a missing key just returns false, so this stays harmless if streaks were
            // enabled after the entity was added.
            if (MissionManager.CurrentMission.KillStreaksEnabled)
            {
                KillStreaks.Remove(uid);
                LastKillTimes.Remove(uid);
                ConsecutiveKills.Remove(uid);
            }
            // Each preset drops whatever text it holds for this UID.
            for (int i = 0; i < CombatText.Length; i++)
            {
                CombatText[i].Remove(uid);
            }
        }

        /// <summary>
        /// Default death handler: counts the death, credits the kill, updates faction kill counts,
        /// and when kill streaks are enabled updates the killer's streak and ends the victim's.
        /// </summary>
        private static bool OnDeathLogic(Entity dead, Entity killer)
        {
            // DeathCount increases on every death this handler sees, whatever the killer's
            // faction.
            dead.DeathCount++;

            // A UIDofOwner of 0 sends OnKill to the killer itself; otherwise the entity with that
            // owner UID gets it, so a kill by an owned entity is credited to its direct owner.
            if (killer.UIDofOwner == 0)
                killer.OnKill(dead);
            else
                ClientManager.EByID[killer.UIDofOwner].OnKill(dead);

            // Runs with the original killer, before it is replaced by its top-level owner below.
            FactionKillCountLogic(dead, killer);

            if (MissionManager.CurrentMission.KillStreaksEnabled)
            {
                // From here the killer is the root of its owner chain, so kills by owned entities
                // build their owner's streak.
                killer = killer.RecurseToOwner();

                // Only kills of manned entities that the killer sees as enemies count; the
                // killer's UID must have streak entries, or the indexers below throw.
                if (dead.IsManned() && killer.EntityIsEnemySmart(dead))
                {
                    // Update kill streak
                    KillStreaks[killer.UID]++;

                    // Handle consecutive kills
                    if (ClientManager.TotalElapsedGameTimeSeconds - LastKillTimes[killer.UID] <= ConsecutiveKillThreshold)
                        ConsecutiveKills[killer.UID]++;
                    else
                        ConsecutiveKills[killer.UID] = 1;

                    // Update time of last kill
                    LastKillTimes[killer.UID] = ClientManager.TotalElapsedGameTimeSeconds;

                    // Display notifications

                    DoKillStreakMessaging(killer);
                }
                // The victim's streak is ended and reset only when it has tracking entries;
                // unmanned or untracked victims are skipped.
                if (KillStreaks.ContainsKey(dead.UID))
                {
                    // Streaks below 5 end silently, because 5 is the first count with a message.
                    if (KillStreaks[dead.UID] >= 5)
                        DoKillStreakEndMessaging(dead, killer);
                    // Reset streak for the dead
                    KillStreaks[dead.UID] = 0;
                    // The reset values match those OnEntityAddLogic sets, so the victim's next
                    // kill starts a fresh run.
                    ConsecutiveKills[dead.UID] = 0;
                    LastKillTimes[dead.UID] = float.MinValue;
                }
            }

            // Returns false in every case; see OnDeathEvent for how multicast invocation treats
            // this value.
            return false;
        }

        /// <summary>
        /// Adds one to the killer faction's count for killing a manned entity of a faction it lists
        /// as an enemy, and subtracts one otherwise.
        /// </summary>
        private static void FactionKillCountLogic(Entity dead, Entity killer)
        {
            if (dead.IsManned())
            {
                // The lookup uses FactionTypeEqualityComparer, matching how the kill-count
                // dictionaries are keyed.
                if (killer.Faction.EnemyFactions.ContainsGL(dead.Faction.Type, FactionTypeEqualityComparer.Default)) // if killer is an enemy
                {
                    FactionKillCounts[killer.Faction.Type]++;
                }
                else // if same faction, teammates or something, never inside here normlaly
                {
                    // A manned kill of a non-enemy lowers the killer faction's tally, so the count
                    // can go negative.
                    FactionKillCounts[killer.Faction.Type]--;
                }
            }
        }

        /// <summary>
        /// Handles a spawn: the networked host trims AI ships when a side is over capacity, then
        /// the spawned UID's combat text is reset, and the death log is reset when the local ship
        /// spawns.
        /// </summary>
        private static void OnSpawnLogic(ushort uid)
        {
            // Only the host of a networked mission enforces side size; clients skip this block.
            if (MissionManager.CurrentMission.IsNetworked && ClientManager.IsHost)
            {
                Entity ent = ClientManager.EByID[uid];
                // Example: with PlayersPerSide of 4 and a player spawning into a faction that now
                // counts 5 members including AI, one AI ship is picked for removal.
                if (ent.IsPlayerControlled && MissionManager.CurrentMission.NetData.PlayersPerSide < ClientManager.GetNumPlayersInFactionIncludingAI(ent.Faction.Type))
                {
                    // When no removable AI ship is found, the side stays over capacity.
                    Entity toRemove = ClientManager.FindAIShipToRemoveOnFactionSwitch(ent.Faction.Type);
                    if (toRemove != null)
                    {
                        toRemove.DoForcedRemove(true, null);
                    }
                }
            }

            // Reset combat texts
            for (int i = 0; i < CombatText.Length; i++)
            {
                CombatText[i].Reset(uid);
            }

            // Each life's death log starts empty, so the log describes only damage taken since the
            // last spawn.
            if (uid == ClientManager.LocalShip.UID)
                ResetDeathLog();
        }

        /// <summary>
        /// Shows and broadcasts consecutive-kill and streak messages for a local manned killer;
        /// both can fire from the same kill.
        /// </summary>
        private static void DoKillStreakMessaging(Entity killer)
        {
            // Only the machine where the killer is local announces and writes the packet, so each
            // message is sent once.
            if (killer.IsLocal == 1 && killer.IsManned())
            {
                // ConsecutiveKills here already includes the current kill; a run of exactly 3
                // shows "Triple Kill!".
                if (ConsecutiveKillMessages.ContainsKey(ConsecutiveKills[killer.UID]))
                {
                    DoConsecutiveKillMessage(killer.UID, ConsecutiveKills[killer.UID]);
                    if (NetManager.ShouldWritePackets == 1)
                    {
                        NetManager.Writer.Write((byte)PacketType.KillMessage);
                        // Subtype 1 is a consecutive kill, 0 a kill streak and 2 a streak end, as
                        // KillMessageType numbers them for NetManager's reader.
                        NetManager.Writer.Write((byte)1);
                        NetManager.Writer.Write(killer.UID);
                        NetManager.Writer.Write(ConsecutiveKills[killer.UID]);
                    }
                }
                // The packet layout is packet type, subtype byte, killer UID and the ushort streak
                // count, the same as the consecutive message.
                if (KillStreakMessages.ContainsKey(KillStreaks[killer.UID]))
                {
                    DoKillStreakMessage(killer.UID, KillStreaks[killer.UID]);
                    if (NetManager.ShouldWritePackets == 1)
                    {
                        NetManager.Writer.Write((byte)PacketType.KillMessage);
                        NetManager.Writer.Write((byte)0);
                        NetManager.Writer.Write(killer.UID);
                        NetManager.Writer.Write(KillStreaks[killer.UID]);
                    }
                }
            }
        }

        /// <summary>
        /// Announces the end of a local manned entity's streak; the packet adds the ender's UID
        /// after the streak count.
        /// </summary>
        private static void DoKillStreakEndMessaging(Entity killStreak, Entity ender)
        {
            // Checks the streak holder, not the ender, so the message comes from the machine that
            // owned the ended streak.
            if (killStreak.IsLocal == 1 && killStreak.IsManned())
            {
                // Called before OnDeathLogic resets the streak, so the shown count is the streak's
                // final length.
                KillStreakEnded(killStreak.UID, ender.UID, KillStreaks[killStreak.UID]);
                if (NetManager.ShouldWritePackets == 1)
                {
                    NetManager.Writer.Write((byte)PacketType.KillMessage);
                    NetManager.Writer.Write((byte)2);
                    NetManager.Writer.Write(killStreak.UID);
                    NetManager.Writer.Write(KillStreaks[killStreak.UID]);
                    NetManager.Writer.Write(ender.UID);
                }
            }
        }

        /// <summary>
        /// Builds a chat line naming the ender and the streak holder, switching the wording when
        /// either is the local ship, and tints it with the ender's faction colour.
        /// </summary>
        public static void KillStreakEnded(ushort killerUID, ushort enderUID, ushort kills)
        {
            // Example: if the local ship ends another player's 12-kill streak, the text reads
            // "[<local name>] have ended [<player name>'s] Kill Streak (12)".
            HudMainScreen.ChatMessage("[" + ClientManager.EByID[enderUID].GetInMessageName() + "] " + ((enderUID == ClientManager.LocalShip.UID) ? "have" : "has") + " ended [" +
                (killerUID == ClientManager.LocalShip.UID ? "Your" : ClientManager.EByID[killerUID].GetInMessageName() + "'s") + "] Kill Streak (" + kills + ")", ClientManager.EByID[enderUID].Faction.Tint);
        }

        /// <summary>
        /// Handles each dealt hit: when the local ship is hit it extends the death log, and then at
        /// most one combat text preset receives the damage.
        /// </summary>
        private static void DamageTextLogic(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // The death log records only hits to the local ship.
            if (recieverUID == ClientManager.LocalShip.UID)
            {
                Entity dealer = ClientManager.EByID[dealerUID];
                Entity receiver = ClientManager.EByID[recieverUID];

                // The dealer's hull name prefixes its entity name unless the two are the same;
                // self-damage is labelled "[You]".
                string hullName = HullManager.Hulls[(int)dealer.GetHull().ID].Name;
                string dealerName = dealerUID != recieverUID ? $"[{(dealer.Name != hullName ? hullName + " - " : "")}{dealer.Name}]" : "[You]";

                string msg = null;
                // A hit merges with the previous line only when it has the same dealer and a
                // non-null ability with the same ID; hits with no ability never merge.
                bool repeat = (dealerUID == DeathLogLastDealer && (ability != null && ability.ID == DeathLogLastAbility));
                // The damage shown on a merged line is cumulative; example: two 5-damage hits from
                // the same dealer and ability yield 10 with the suffix "(2 hits)".
                float clampedDamage = damage + (repeat ? DeathLogLastDamage : 0);
                // Precision depends on size: above 10 it rounds to whole numbers (12.37 shows 12),
                // above 1 to tenths (3.46 shows 3.5), otherwise to hundredths (0.456 shows 0.46).
                string damageString = (clampedDamage > 10) ?
                    MathUtil.RoundToNearestMultipleOf(clampedDamage, 1).ToString("0.##") :
                    (clampedDamage > 1) ? MathUtil.RoundToNearestMultipleOf(clampedDamage, 0.1f).ToString("0.##") : MathUtil.RoundToNearestMultipleOf(clampedDamage, 0.01f).ToString("0.##");
                var currentAbility = ability;
                if (currentAbility != null)
                    msg = $"{dealerName} dealt [{damageString}] damage to you with [{currentAbility.Name}].";
                else if (dealerUID != recieverUID)
                    msg = $"{dealerName} dealt [{damageString}] damage to you.";
                else
                    msg = $"[You] took [{damageString}] collision damage.";
                // A new line starts its time span with both components equal to the current game
                // time.
                if (!repeat)
                {
                    DeathLogRedundancy = 1;
                    DeathLog.AddLast(msg);
                    DeathLogAbilities.AddLast(currentAbility);
                    DeathLogTimes.AddLast(new Vector2(ClientManager.TotalElapsedGameTimeSeconds, ClientManager.TotalElapsedGameTimeSeconds));
                }
                else if (DeathLog.Count > 0)
                {
                    // DeathLogRedundancy counts hits on the current line; the first repeat makes
                    // it 2.
                    DeathLogRedundancy++;
                    DeathLog.Last.Value = $"{msg} ({DeathLogRedundancy} hits)";
                    // A merged hit keeps the line's first-hit time in X and moves Y to now.
                    DeathLogTimes.Last.Value = new Vector2(DeathLogTimes.Last.Value.X, ClientManager.TotalElapsedGameTimeSeconds);
                }
                // These values are updated on every local hit, merged or not, so the next
                // comparison is always against the newest hit.
                DeathLogLastDealer = dealerUID;
                DeathLogLastDamage = clampedDamage;
                DeathLogLastAbility = (uint)(currentAbility?.ID ?? 65535);
                // Only one line is added per call, so removing a single oldest entry keeps the log
                // at DeathLogLength; all three lists are trimmed together to stay parallel.
                if (DeathLog.Count > DeathLogLength)
                {
                    DeathLog.RemoveFirst();
                    DeathLogAbilities.RemoveFirst();
                    DeathLogTimes.RemoveFirst();
                }
            }
            // The branches are tried in order and only the first preset whose ShouldAdd accepts
            // gets the text, always attached to the receiver's UID.
            if (recieverUID != ClientManager.LocalShip.UID && DamageDealtText.ShouldAdd(dealerUID))
                DamageDealtText.Add(recieverUID, damage);
            else if (DamageReceivedText.ShouldAdd(recieverUID))
                DamageReceivedText.Add(recieverUID, damage);
            else if (recieverUID != dealerUID && PetDamageDealtText.ShouldAdd(dealerUID))
                PetDamageDealtText.Add(recieverUID, damage);
            else if (PetDamageReceivedText.ShouldAdd(recieverUID))
                PetDamageReceivedText.Add(recieverUID, damage);
        }

        /// <summary>
        /// Sends a heal to HealText when either party passes its check, otherwise to PetHealText;
        /// the text is attached to the recipient.
        /// </summary>
        private static void HealTextLogic(Ability ability, float amount, ushort healerUID, ushort recipientUID)
        {
            if (HealText.Active && (HealText.CheckValid(healerUID) || HealText.CheckValid(recipientUID)))
                HealText.Add(recipientUID, amount);
            else if (PetHealText.Active && (PetHealText.CheckValid(healerUID) || PetHealText.CheckValid(recipientUID)))
                PetHealText.Add(recipientUID, amount);
        }

        /// <summary>
        /// Plex grants show combat text only for the local ship.
        /// </summary>
        private static void PlexTextLogic(ushort uid, int plex)
        {
            if (PlexText.Active && uid == ClientManager.LocalShip.UID)
            {
                PlexText.Add(uid, plex);
            }
        }
        /// <summary>
        /// Scales a hit by the current difficulty multipliers; the first matching case wins and the
        /// scaled value is both written through the ref and returned.
        /// </summary>
        public static float DifficultyDamageAdjustLogic(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Missions that ignore difficulty and hits on world objects pass through unchanged.
            if (MissionManager.CurrentMission.IgnoreDifficulty) return damage;

            Entity dealer = ClientManager.EByID[dealerUID];
            Entity reciever = ClientManager.EByID[recieverUID];
            if (reciever.IsWObject) return damage;

            // Player-controlled receivers are checked first, so damage between two players is
            // mitigated and never amplified.
            if (reciever.IsPlayerControlled) // Mitigate damage to the player
            {
                // Example: with D_PlayerMitigate at 0.8, a 50-damage hit on a player becomes 40.
                damage = damage * D_PlayerMitigate;
                return damage;
            }
            // Amplify damage dealt by the player
            else if (dealer.IsPlayerControlled)
            {
                damage = damage * D_PlayerDamageAmp;
                return damage;
            }
            // Mitigate damage to friendlies
            else if (reciever.Faction.Type == MissionManager.CurrentMission.FriendlyFaction)
            {
                damage = damage * D_FriendlyMitigate;
                return damage;
            }
            // Amplify damage dealt by friendlies
            else if (dealer.Faction.Type == MissionManager.CurrentMission.FriendlyFaction)
            {
                damage = damage * D_FriendlyDamageAmp;
                return damage;
            }
            return damage;
        }

        /// <summary>
        /// Recomputes the four damage multipliers for difficulty name d, lowers
        /// LowestDifficultyIndex when needed, and updates the rich presence text.
        /// </summary>
        private static void DifficultyChangeLogic(string d)
        {
            // LowestDifficultyIndex only decreases here; Load and SetDifficulty with
            // resetLowestDifficulty set it directly.
            LowestDifficultyIndex = Math.Min(LowestDifficultyIndex, OptionsManager.GetDifficultyIndex(d));

            // Failures are capped at MaxEffectiveFailures before division; example: 2 failures
            // give 2 / 4 = 0.5, and 6 failures give 1.
            float dynamicPercent = (Math.Min(MissionManager.MissionFailureCount, MaxEffectiveFailures) / (float)(MaxEffectiveFailures));
            // The dynamic bonus grows linearly with the failure share; at 0.5 with a table maximum
            // of 0.2, dynamic is 0.1.
            float dynamic = MathHelper.Lerp(0, OptionsManager.DifficultyDynamicMitigationMax[d], dynamicPercent);
            float dynamicAmp = MathHelper.Lerp(0, OptionsManager.DifficultyDynamicDamageAmpMax[d], dynamicPercent);
            // Each multiplier is the difficulty's base table value plus the matching dynamic
            // bonus; mitigation and amplification use separate bonus tables.
            D_PlayerMitigate = OptionsManager.DifficultyPlayerMitigations[d] + dynamic;
            D_PlayerDamageAmp = OptionsManager.DifficultyPlayerDamageAmps[d] + dynamicAmp;
            D_FriendlyMitigate = OptionsManager.DifficultyFriendlyMitigations[d] + dynamic;
            D_FriendlyDamageAmp = OptionsManager.DifficultyFriendlyDamageAmps[d] + dynamicAmp;
            NetManager.UpdateRichPresence("Difficulty");
        }


        /// <summary>
        /// Gets the plex amount multiplier for the current lowest difficulty seen.
        /// </summary>
        public static float GetDifficultyPlexMultiplier()
        {
            // Difficulty Multiplier
            float difficultyMult = OptionsManager.DifficultyPlexMultipliers[OptionsManager.DifficultySettings[GetLowestDifficulty()]];

            // Network Multiplier
            float networkMult = 1;
            // The network multiplier applies only in multiplayer missions with a nonzero
            // per-player multiplier; otherwise it stays 1.
            if (MissionManager.CurrentMission != null && MissionManager.CurrentMission.IsMultiplayer && MissionManager.CurrentMission.PlexMultiplierPerPlayer != 0)
            {
                // Example: a per-player multiplier of 0.5 with a room that reached 3 active
                // players gives 1.5.
                networkMult = MissionManager.CurrentMission.PlexMultiplierPerPlayer * NetManager.Room.MaxActivePlayersAchieved;
            }

            // Example: a difficulty multiplier of 1.2 with a network multiplier of 1.5 gives 1.8.
            return difficultyMult * networkMult;
        }

        /// <summary>
        /// Gets the lowest difficulty index seen. Always assumes Normal or above for training scenarios.
        /// </summary>
        public static int GetLowestDifficulty()
        {
            // Index 1 is returned in place of the tracked value while the current mission ignores
            // difficulty.
            if (MissionManager.CurrentMission != null && MissionManager.CurrentMission.IgnoreDifficulty)
                return 1;
            return LowestDifficultyIndex;
        }
        #endregion
        #region Serialization

        /// <summary>
        /// All info about each spawned action event
        /// </summary>
        public static void WriteProgressPackets(System.IO.BinaryWriter writer)
        {
            // Layout: ushort event count, then per event its ID, progress size and progress data;
            // then the spawn groups; then one int32 per playable faction. ReadProgressPackets
            // reads the same order.
            writer.Write((ushort)Events.Count);
            foreach (short k in Events.Keys)
            {
                writer.Write(k);
                // The reader reads this size as a ushort and uses it to skip events it does not
                // have, so it must match the bytes WriteProgress writes.
                writer.Write(Events[k].ProgressPacketSize());
                Events[k].WriteProgress(writer);
            }
            // Each spawn group is written as its name string, a ushort UID count and that many
            // ushort UIDs.
            writer.Write((ushort)SpawnEventUIDs.Keys.Count);
            foreach (string k in SpawnEventUIDs.Keys)
            {
                writer.Write(k);
                writer.Write((ushort)SpawnEventUIDs[k].Count);
                for (var i = 0; i < SpawnEventUIDs[k].Count; i++)
                {
                    writer.Write(SpawnEventUIDs[k][i]);
                }
            }

            // Kill counts are written in PlayableFactions order, with no faction keys, so both
            // sides need the same faction list.
            for (int i = 0; i < FactionManager.PlayableFactions.Length; i++)
            {
                writer.Write(FactionKillCounts[FactionManager.PlayableFactions[i]]);
            }
        }

        /// <summary>
        /// All info about each spawned action event
        /// </summary>
        public static void ReadProgressPackets(System.IO.BinaryReader reader)
        {
            // Reads the layout WriteProgressPackets produces, in the same field order.
            ushort evCount = reader.ReadUInt16();
            for (var i = 0; i < evCount; i++)
            {
                short ID = reader.ReadInt16();
                // The size is read before the ID is checked, because an unknown event's data must
                // be skipped by exactly this many bytes.
                ushort size = reader.ReadUInt16();
                if (Events.ContainsKey(ID))
                {
                    Events[ID].ReadProgress(reader);
                }
                else
                {
                    // Skipping by position keeps the stream aligned for the next event's ID.
                    reader.BaseStream.Position += size;
                }
            }
            // Received spawn groups go through OnSpawnActionLogic and are appended to any UIDs
            // already stored under the same name.
            ushort spawns = reader.ReadUInt16();
            for (var i = 0; i < spawns; i++)
            {
                string spawnName = reader.ReadString();
                ushort spawns2 = reader.ReadUInt16();
                // SpawnEvents serves as a scratch list, cleared for each group; OnSpawnActionLogic
                // copies its elements, so reuse is fine.
                SpawnEvents.Clear();

                for (var j = 0; j < spawns2; j++)
                {
                    SpawnEvents.Add(reader.ReadUInt16());
                }
                // Called directly rather than through OnSpawnAction, so other subscribers to that
                // delegate are not notified.
                OnSpawnActionLogic(spawnName, SpawnEvents);
            }

            // Overwrites the local counts in PlayableFactions order; each playable faction must
            // already have a key in FactionKillCounts.
            for (int i = 0; i < FactionManager.PlayableFactions.Length; i++)
            {
                FactionKillCounts[FactionManager.PlayableFactions[i]] = reader.ReadInt32();
            }
        }

        /// <summary>
        /// Writes a ushort count followed by each short ID, the layout ReadFinishedEventIDs
        /// expects.
        /// </summary>
        public static void WriteFinishedEventIDs(System.IO.BinaryWriter writer)
        {
            writer.Write((ushort)FinishedEventIDs.Count);
            for (var i = 0; i < FinishedEventIDs.Count; i++)
            {
                writer.Write(FinishedEventIDs[i]);
            }
        }

        /// <summary>
        /// Remove finished events and trigger finished being set on their triggers
        /// </summary>
        public static void ReadFinishedEventIDs(System.IO.BinaryReader reader)
        {
            // IDs of events this instance does not hold are read and ignored.
            ushort m_length = reader.ReadUInt16();
            for (var i = 0; i < m_length; i++)
            {
                short ID = reader.ReadInt16();
                if (Events.ContainsKey(ID))
                {
                    // The event's join-finish logic runs before it is removed and disposed.
                    Events[ID].FinishedOnJoinLogic();
                    RemoveEvent(Events[ID]);
                }
            }
        }

        /// <summary>
        /// Reads one activation from NetManager.Reader: event ID, payload length, then the event's
        /// own data.
        /// </summary>
        public static void ReadActivationPacket()
        {
            short ID = NetManager.Reader.ReadInt16();
            // The length lets an activation for an unknown event be skipped without parsing it.
            ushort len = NetManager.Reader.ReadUInt16();
            if (!Events.ContainsKey(ID))
            {
                NetManager.Reader.Position += len;
                return;
            }

            // ReadActivation consumes the payload; afterwards the event is either removed or has
            // its triggers reset for another activation.
            Events[ID].ReadActivation();

            // Removal happens immediately here, so this must not run while Update enumerates
            // Events.
            if (Events[ID].ReadyForRemoval())
            {
                RemoveEvent(Events[ID]);
            }
            else
            {
                Events[ID].ResetTriggers();
            }
        }
        #endregion

        #region Mission Waypoints
        /// <summary>
        /// Adds a waypoint to the Global Waypoints.
        /// </summary>
        public static PWaypoint AddPWaypoint(FactionType faction, PWaypoint waypoint)
        {
            // The waypoint's faction is overwritten with the list it joins, so the two always
            // agree.
            waypoint.Faction = faction;
            PWaypoints[faction].Add(waypoint);

            // Subscribers hear about the waypoint after it is stored.
            if (OnPWaypointAdd != null)
            {
                OnPWaypointAdd(waypoint);
            }
            return waypoint;
        }

        /// <summary>
        /// Updates all waypoints, and removes them if they should be removed
        /// </summary>
        public static void UpdatePWaypoints()
        {
            // Lists are changed in place and the dictionary's keys are never modified, so
            // enumerating Keys stays valid.
            foreach (FactionType ft in PWaypoints.Keys)
            {
                var pwgroup = PWaypoints[ft];
                // Reverse iteration keeps RemoveAt from skipping the next waypoint.
                for (var i = pwgroup.Count - 1; i >= 0; i--)
                {
                    if (pwgroup[i].Update())
                    {
                        // OnPWaypointRemove runs before Dispose, so subscribers still see a live
                        // waypoint.
                        if (OnPWaypointRemove != null)
                        {
                            OnPWaypointRemove(pwgroup[i]);
                        }
                        pwgroup[i].Dispose();
                        pwgroup.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns all waypoints on the given faction.
        /// </summary>
        public static List<PWaypoint> GetPWaypoints(FactionType faction)
        {
            // The live list is returned, so callers' changes affect the stored waypoints directly.
            return PWaypoints[faction];
        }

        #endregion

        #region Loading and Unloading
        /// <summary>
        /// Prepares for a mission: clears every hook, subscribes this class's handlers, applies the
        /// current difficulty, resets the game clock, forgets kill sound cues and empties the death
        /// log.
        /// </summary>
        public static void Load()
        {
            // Runs first, so any handlers other code attached earlier are discarded; outside
            // subscribers must attach after Load.
            ClearEvents();

            // Subscribing after the clear puts these handlers first in each chain.
            OnSpawnAction += OnSpawnActionLogic;
            OnEntityAdded += OnEntityAddLogic;
            OnEntityRemoved += OnEntityRemoveLogic;
            OnDeath += OnDeathLogic;
            OnSpawn += OnSpawnLogic;
            OnDealDirectDamage += DamageTextLogic;
            OnHeal += HealTextLogic;
            OnGrantPlex += PlexTextLogic;
            // Damage scaling joins ModifyDirectDamage here, so modifiers added later see the value
            // after difficulty scaling.
            ModifyDirectDamage += DifficultyDamageAdjustLogic;

            // The lowest index is set before DifficultyChangeLogic runs so its Math.Min starts
            // from the current difficulty.
            LowestDifficultyIndex = OptionsManager.GetDifficultyIndex(OptionsManager.CurrentDifficulty);
            DifficultyChangeLogic(OptionsManager.CurrentDifficulty);
            // Unload removes this subscription; calling Load again without Unload in between would
            // subscribe DifficultyChangeLogic twice.
            OptionsManager.StringChanges["Game"]["Difficulty"] += DifficultyChangeLogic;

            // The kill-streak timing uses this clock, and float.MinValue in LastKillTimes still
            // keeps the first kill from counting as consecutive.
            ClientManager.TotalElapsedGameTimeSeconds = 0;
            ConsecutiveKillCue = null;
            KillStreakCue = null;
            ResetDeathLog();
        }

        /// <summary>
        /// Switches to difficulty d by writing the option and invoking its change delegate, then
        /// optionally syncs the room property and the pre-join index.
        /// </summary>
        public static void SetDifficulty(string d, bool resetLowestDifficulty=true, bool doRoomPropertyLogic = false, bool setDifficultyIndexBeforeNetJoin = false)
        {
            // Example: with LowestDifficultyIndex at 0, selecting a difficulty of index 2 with the
            // reset makes it 2; without the reset it stays 0.
            if (resetLowestDifficulty)
                LowestDifficultyIndex = OptionsManager.GetDifficultyIndex(d);
            OptionsManager.Strings["Game"]["Difficulty"] = d;
            // The delegate is invoked directly, so at least one subscriber must be attached, as
            // Load arranges with DifficultyChangeLogic.
            OptionsManager.StringChanges["Game"]["Difficulty"](d);
            // The room property is set only when requested and a room exists.
            if (doRoomPropertyLogic && NetManager.Room != null)
                NetManager.Room.SetProperty("Difficulty", OptionsManager.GetCurrentDifficultyIndex());
            // Uses the index of the difficulty the options now hold, which is d after the
            // assignment above.
            if (setDifficultyIndexBeforeNetJoin)
                NetManager.DifficultyIndexBeforeReading = OptionsManager.GetCurrentDifficultyIndex();
        }

        /// <summary>
        /// Shows a streak chat message and sound for an entity; unknown UIDs and counts without a
        /// message are ignored, which also covers values received from packets.
        /// </summary>
        public static void DoKillStreakMessage(ushort uid, ushort killStreak)
        {
            // Both checks prevent indexer exceptions below.
            if (!ClientManager.EByID.ContainsKey(uid) || !KillStreakMessages.ContainsKey(killStreak))
                return;

            HudMainScreen.ChatMessage("[" + ClientManager.EByID[uid].GetInMessageName() + "] " + ((uid == ClientManager.LocalShip.UID) ? "are " : "is ") + KillStreakMessages[killStreak],
                ClientManager.EByID[uid].Faction.Tint);

            // The sound is selected by streak count, e.g. 10 for "on a Rampage!".
            PlayKillStreakSound(killStreak);
        }

        /// <summary>
        /// Starts the shared cue on first use, then selects the sound by writing the streak count
        /// into the "KillStreak" global variable.
        /// </summary>
        private static void PlayKillStreakSound(ushort index)
        {
            if (AudioManager.KillStreaksVolume > 0)
            {
                // Nothing plays while KillStreaksVolume is zero, and the cue is not created.
                if (KillStreakCue == null)
                    KillStreakCue = AudioManager.PlaySound(SBType.KillStreaks, "killStreaks");
                // Writing 0 first means the variable changes on every call, even when the same
                // index is written twice in a row.
                AudioManager.SetGlobalVariable("KillStreak", 0);
                AudioManager.SetGlobalVariable("KillStreak", index);
            }
        }

        /// <summary>
        /// Shows a consecutive-kill chat message for any entity with a known UID and a run length
        /// listed in ConsecutiveKillMessages.
        /// </summary>
        public static void DoConsecutiveKillMessage(ushort uid, ushort kills)
        {
            if (!ClientManager.EByID.ContainsKey(uid) || !ConsecutiveKillMessages.ContainsKey(kills))
                return;

            // Example: a run of 4 produces "[<name>] scored a Quadra Kill!".
            HudMainScreen.ChatMessage("[" + ClientManager.EByID[uid].GetInMessageName() + "] scored a " + ConsecutiveKillMessages[kills],
                ClientManager.EByID[uid].Faction.Tint);

            // Don't play sound for consecutive kills of other players in multiplayer
            if (uid == ClientManager.LocalShip.UID || kills >= MissionManager.CurrentMission.RemoteConsecutiveKillCueThreshold)
            {
                // Example: with a remote threshold of 5, another player's Triple Kill is silent
                // but their Multi Kill plays.
                PlayConsecutiveKillSound(kills);
            }
        }

        /// <summary>
        /// Uses the same pattern as PlayKillStreakSound, but with its own cue and the
        /// "ConsecutiveKill" variable.
        /// </summary>
        private static void PlayConsecutiveKillSound(ushort index)
        {
            if (AudioManager.KillStreaksVolume > 0)
            {
                if (ConsecutiveKillCue == null)
                    ConsecutiveKillCue = AudioManager.PlaySound(SBType.KillStreaks, "consecutiveKills");
                AudioManager.SetGlobalVariable("ConsecutiveKill", 0);
                AudioManager.SetGlobalVariable("ConsecutiveKill", index);
            }
        }

        /// <summary>
        /// Empties the three parallel log lists and returns the merge-tracking fields to their
        /// starting values.
        /// </summary>
        private static void ResetDeathLog()
        {
            DeathLog.Clear();
            DeathLogAbilities.Clear();
            DeathLogTimes.Clear();
            DeathLogLastDealer = 0;
            // 65535 stands for "no ability", so the first hit after a reset is never merged into a
            // line.
            DeathLogLastAbility = 65535;
            DeathLogLastDamage = 0;
            DeathLogRedundancy = 1;
        }

        /// <summary>
        /// Tears down mission state: actions and events are disposed and cleared, hooks are nulled,
        /// waypoints and targets are disposed, counters and streaks are reset, cues are stopped,
        /// unload callbacks are run and the death log is cleared.
        /// </summary>
        public static void Unload()
        {
            UpdatingActions.Clear();

            // Each event is disposed directly, without RemoveEvent, and the table is cleared in
            // one step afterwards.
            foreach (var kv in Events)
            {
                kv.Value.Dispose();
            }
            Events.Clear();
            EventsToAdd.Clear();
            // This also unsubscribes the handlers Load attached, so Load must run again before the
            // next mission.
            ClearEvents();
            CurrentEventID = 0;
            MissionEventsHaveBeenAdded = false;
            FinishedEventIDs.Clear();
            SpawnEvents.Clear();
            SpawnEventUIDs.Clear();

            // The per-faction lists are emptied but kept, so the faction keys from Initialize
            // survive Unload.
            foreach (FactionType ft in PWaypoints.Keys)
            {
                for (var i = 0; i < PWaypoints[ft].Count; i++)
                {
                    PWaypoints[ft][i].Dispose();
                }
                PWaypoints[ft].Clear();
            }

            MissionManager.MissionBonuses.Clear();

            for (var i = 0; i < ActiveETargets.Count; i++)
            {
                ActiveETargets[i].Dispose();
            }
            ActiveETargets.Clear();

            // The rebuilt tables hold only playable factions, unlike Initialize, which uses all
            // factions.
            FactionKillCounts = new Dictionary<FactionType, int>(FactionTypeEqualityComparer.Default);
            FactionRoundsWon = new Dictionary<FactionType, int>(FactionTypeEqualityComparer.Default);
            for (int i = 0; i < FactionManager.PlayableFactions.Length; i++)
            {
                FactionKillCounts.Add(FactionManager.PlayableFactions[i], 0);
                FactionRoundsWon.Add(FactionManager.PlayableFactions[i], 0);
            }

            // Paired with the subscription in Load so difficulty changes between missions do not
            // recompute multipliers.
            OptionsManager.StringChanges["Game"]["Difficulty"] -= DifficultyChangeLogic;

            WaveNumber = 1;

            TReg.ClearRegisters();

            KillStreaks.Clear();
            LastKillTimes.Clear();
            ConsecutiveKills.Clear();

            for (var i = 0; i < CombatText.Length; i++)
            {
                CombatText[i].Clear();
            }

            if (ConsecutiveKillCue != null)
            {
                ConsecutiveKillCue.Stop();
                ConsecutiveKillCue = null;
            }

            if (KillStreakCue != null)
            {
                KillStreakCue.Stop();
                KillStreakCue = null;
            }

            // Callbacks run last-registered-first, each removed once it has run, so the list is
            // empty afterwards.
            for (var i = OnUnloadLogic.Count - 1; i >= 0; i--)
            {
                OnUnloadLogic[i]();
                OnUnloadLogic.RemoveAt(i);
            }

            // Runs last, clearing any death log lines added by the unload callbacks above.
            ResetDeathLog();
        }
        #endregion
        #region Event Clearing

        /// <summary>
        /// Sets the delegate hooks to null, dropping every subscriber; passing false keeps
        /// OnEntityRemoved subscribers attached.
        /// </summary>
        public static void ClearEvents(bool clearEntityRemove = true)
        {
            OnCameraArrive = null;
            OnCameraFinish = null;
            OnDialogueFinish = null;
            OnDeath = null;
            OnSpawn = null;
            OnAbilityCostLogic = null;
            OnAbilityActivation = null;
            OnAbilityEntityHit = null;
            OnAbilityProjectileHit = null;
            ModifyAbruptImpulse = null;
            OnApplyAbruptImpulse = null;
            ModifyHealAmount = null;
            ModifyDirectDamage = null;
            ModifyDamageDeathPrevent = null;
            OnHeal = null;
            OnDealDirectDamage = null;
            OnGeminiApply = null;
            OnGeminiRemove = null;
            OnShieldPenetration = null;
            OnOverheat = null;
            OnOverload = null;
            OnStealthStateAdjust = null;
            OnProjectileCreation = null;
            OnProjectileHit = null;
            ModifyEffectStatistic = null;
            OnEffectStatistic = null;
            OnSpawnAction = null;
            OnEventFinished = null;
            OnEventActivated = null;
            AIAttackAssistRequest = null;
            AIDefendAssistRequest = null;
            OnSpawnPulse = null;
            OnEntityAdded = null;
            // Only OnEntityRemoved can be kept, so removal listeners can outlive the other hooks
            // when the caller asks for that.
            if (clearEntityRemove)
                OnEntityRemoved = null;
            OnEntitySwitch = null;
            OnPlayerLeft = null;
            OnPlayerJoin = null;
            OnActiveEntityAdd = null;
            OnEntityAttached = null;
            OnPathAdd = null;
            OnPathRemove = null;
            OnFactionSwitch = null;
            OnGetMaxDeploy = null;
            OnPWaypointAdd = null;
            OnPWaypointRemove = null;
            OnBuffApply = null;
            OnBuffUnapply = null;
            OnAbilityBind = null;
            OnEntityCollision = null;
            OnDialogueSelect = null;
            OnDialogueCursor = null;
            OnObstacleAdd = null;
            OnObstacleRemove = null;
            OnGrantPlex = null;
            OnDecoyCreation = null;
            OnNameChange = null;
            OnChat = null;
        }
        #endregion
    }
}
