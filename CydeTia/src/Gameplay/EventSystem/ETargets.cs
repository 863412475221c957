/*
 * Builds a catalog of ready-made ETargets selectors as public static fields, each set up by an
 * object initializer. An initializer mixes match criteria (spawn tags, factions, archetypes,
 * entity IDs, SpecialCase, Exclude) with optional RefineLogic scores, RefineToOne, a GetNearestTo
 * anchor and flags. MOBALane buckets an entity's Y into three lanes, and IsTetherPole with
 * IsTrailer form the shared exclusion for several object, wave and runner selectors. Selectors
 * refer to one another, and static initializers in one file run top to bottom, so every referenced
 * selector sits above its users. A few scores read ClientManager.LocalShip when evaluated, not at
 * startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Represents a grouping of different Entities
    /// </summary>
    public partial class ETargets
    {
        /// <summary>
        /// Height of a lane in the arena layout.
        /// </summary>
        private const float MOBALaneHeight = 1250;

        /// <summary>
        /// The arena lane an entity stands in: -1 top, 0 middle, 1 bottom. The middle lane is
        /// MOBALaneHeight tall around Y = 0.
        /// </summary>
        private static int MOBALane(Entity e) { return Math.Abs(e.Position2D.Y) <= MOBALaneHeight / 2 ? 0 : Math.Sign(e.Position2D.Y); }

        /// <summary>
        /// A tether pole is an entity whose hull is one of HullManager.TetherPoles.
        /// </summary>
        public static ConditionCheckDelegate<Entity> IsTetherPole = delegate(Entity entity)
        {
            // Forwards to IsTetherPoleHull. The field is public, static and not readonly, and the
            // Exclude lambdas below look it up on every call, so assigning a different delegate
            // here changes all of those exclusions at once.
            return IsTetherPoleHull(entity);
        };
        /// <summary>
        /// A trailer is an entity whose hull is one of HullManager.SingleTrailers. It is combined
        /// with IsTetherPole as the Exclude of many world-object selectors below.
        /// </summary>
        public static ConditionCheckDelegate<Entity> IsTrailer = delegate(Entity entity)
        {
            // Forwards to IsSingleTrailer. NearestOutskirtTrailer stores this field's value as its
            // SpecialCase when it is built. A later reassignment of IsTrailer therefore reaches
            // the Exclude lambdas, which read the field on each call, but not that selector.
            return IsSingleTrailer(entity);
        };

        /// <summary>
        /// Matches through AnyEntity and gives every match the same RefineLogic value, -1. The
        /// parameterless anonymous method ignores its Entity argument, so no entity scores
        /// differently from another; the same form recurs across the catalog.
        /// </summary>
        public static ETargets All = new ETargets()
        {
            SpecialCase = AnyEntity, RefineLogic = delegate { return -1; }
        };

        /// <summary>
        /// Sets only TargetPlayer. RunnersNonHost takes Host as its Exclude.
        /// NearestOutskirtTrailer, NearestFreeTurret, NearestTurret, NearestTrashLevelPiece,
        /// EscortNearest, NearestNyrceff and NearestCIRManned take it as GetNearestTo. Because
        /// static initializers run in order, moving Host below any of them would store null in that
        /// slot.
        /// </summary>
        public static ETargets Host = new ETargets()
        {
            TargetPlayer = true
        };
        /// <summary>
        /// Matches with IsBattlingPlayer and fills RefineLogic with the flat -1. It is the
        /// GetNearestTo anchor of SuperEntityNearestHost, NearestWave, NearestRunnerCarrier,
        /// NearestScow and NearestGunboat. ETargets is a class, so each of those holds this same
        /// instance, and later changes to Players' fields reach all of them.
        /// </summary>
        public static ETargets Players = new ETargets()
        {
            SpecialCase = IsBattlingPlayer, RefineLogic = delegate { return -1; }
        };
        /// <summary>
        /// Pairs its own matcher, IsBattlingPlayer2, with SpawnTime and leaves RefineToOne unset.
        /// SpawnTime is shared with EscortRecentlySpawned, NyrceffRecentlySpawned and
        /// TalonRecentlySpawned. Many other recent-spawn selectors name a separate numbered member,
        /// such as SpawnTime2 or SpawnTime6.
        /// </summary>
        public static ETargets PlayersRecent = new ETargets()
        {
            SpecialCase = IsBattlingPlayer2, RefineLogic = SpawnTime
        };
        /// <summary>
        /// First of six bonus selectors. Each pairs a dedicated matcher, CountsForBonus through
        /// CountsForBonus6, with one statistic-named RefineLogic and sets RefineToOne to ask for a
        /// single entity. The six differ only in those two members.
        /// </summary>
        public static ETargets PlayerWithHighestKills = new ETargets()
        {
            SpecialCase = CountsForBonus, RefineLogic = Kills, RefineToOne = true
        };
        /// <summary>
        /// Scores with KillDeathBalance rather than a raw count; it uses CountsForBonus2, so
        /// swapping matchers between bonus selectors changes which entities each one ranks.
        /// </summary>
        public static ETargets PlayerAce = new ETargets()
        {
            SpecialCase = CountsForBonus2, RefineLogic = KillDeathBalance, RefineToOne = true
        };
        public static ETargets PlayerWithHighestStructuresDestroyed = new ETargets()
        {
            SpecialCase = CountsForBonus3, RefineLogic = StructuresDestroyedScore, RefineToOne = true
        };
        public static ETargets PlayerWithHighestObjectsDestroyed = new ETargets()
        {
            SpecialCase = CountsForBonus4, RefineLogic = ObjectsDestroyedScore, RefineToOne = true
        };
        public static ETargets PlayerWithHighestHealing = new ETargets()
        {
            SpecialCase = CountsForBonus5, RefineLogic = HealingDealtScore, RefineToOne = true
        };
        public static ETargets PlayerWithHighestDamageDealt = new ETargets()
        {
            SpecialCase = CountsForBonus6, RefineLogic = DamageDealtScore, RefineToOne = true
        };
        /// <summary>
        /// CIRPlayerLike and RunnerPlayerLike match through their bonus-player predicates with the
        /// flat -1 score. The Recent variants below swap in SpawnTime2 and SpawnTime3 and their own
        /// numbered matchers.
        /// </summary>
        public static ETargets CIRPlayerLike = new ETargets()
        {
            SpecialCase = IsCIRBonusPlayer, RefineLogic = delegate { return -1; }
        };
        public static ETargets RunnerPlayerLike = new ETargets()
        {
            SpecialCase = IsRunnersBonusPlayer, RefineLogic = delegate { return -1; }
        };
        public static ETargets CIRPlayerLikeRecent = new ETargets()
        {
            SpecialCase = IsCIRBonusPlayer2, RefineLogic = SpawnTime2
        };
        public static ETargets RunnerPlayerLikeRecent = new ETargets()
        {
            SpecialCase = IsRunnersBonusPlayer2, RefineLogic = SpawnTime3
        };
        /// <summary>
        /// Matches entity ID 0 alone, with no faction or archetype filter.
        /// </summary>
        public static ETargets Replacement = new ETargets()
        {
            EntityIDs = new ushort[] { 0 }
        };
        /// <summary>
        /// Matches by IsOwnedByLocalShip with the flat -1 score. PlayerPetRecentlySpawned pairs a
        /// second matcher, IsOwnedByLocalShip2, with SpawnTime4.
        /// </summary>
        public static ETargets PlayerPets = new ETargets()
        {
            SpecialCase = IsOwnedByLocalShip, RefineLogic = delegate { return -1; }
        };
        public static ETargets PlayerPetRecentlySpawned = new ETargets()
        {
            SpecialCase = IsOwnedByLocalShip2, RefineLogic = SpawnTime4
        };
        /// <summary>
        /// LocalPlayer, NonLocalPlayerManned, NonHost, NonHostManned, NonSuperEntity and
        /// NonHostNonSuperEntityEnemy set only a SpecialCase. None of their initializers sets a
        /// RefineLogic, RefineToOne or anchor.
        /// </summary>
        public static ETargets LocalPlayer = new ETargets()
        {
            SpecialCase = IsLocalShip
        };
        public static ETargets NonLocalPlayerManned = new ETargets()
        {
            SpecialCase = IsOtherMannedShip
        };
        
        public static ETargets NonHost = new ETargets()
        {
            SpecialCase = IsNotLocalOrOwned
        };
        public static ETargets NonHostManned = new ETargets()
        {
            SpecialCase = IsOtherMannedShip2
        };
        public static ETargets NonSuperEntity = new ETargets()
        {
            SpecialCase = IsOrdinaryEntity
        };
        public static ETargets NonHostNonSuperEntityEnemy = new ETargets()
        {
            SpecialCase = IsOrdinaryEnemy
        };

        /// <summary>
        /// Lets pending-removal entities through via CanTargetPendingRemoval.
        /// SuperEntityNearestHost below leaves that flag unset and instead uses its own matcher,
        /// IsSuper2, with RefineToOne.
        /// </summary>
        public static ETargets SuperEntity = new ETargets()
        {
            RefineLogic = delegate { return -1; }, SpecialCase = IsSuper, CanTargetPendingRemoval = true
        };
        /// <summary>
        /// Anchors on the Players selector, which is built above, so GetNearestTo holds a live
        /// instance rather than null.
        /// </summary>
        public static ETargets SuperEntityNearestHost = new ETargets()
        {
            RefineLogic = delegate { return -1; }, SpecialCase = IsSuper2, GetNearestTo = Players, RefineToOne = true
        };

        /// <summary>
        /// Object matches world objects with no Exclude. WObject and the other WObject selectors
        /// each add an Exclude built from the same tether-pole-or-trailer lambda.
        /// </summary>
        public static ETargets Object = new ETargets()
        {
            SpecialCase = IsWorldObject, RefineLogic = delegate { return -1; }
        };
        /// <summary>
        /// Each new ETargets(...) here and in the selectors that follow builds a separate Exclude
        /// instance. Altering one selector's Exclude leaves the others untouched even though their
        /// logic is identical. The lambda short-circuits: IsTrailer runs only when IsTetherPole
        /// returns false.
        /// </summary>
        public static ETargets WObject = new ETargets()
        {
            SpecialCase = IsWObjectInstance, RefineLogic = delegate { return -1; }, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        public static ETargets WObjectRecentlySpawned = new ETargets()
        {
            SpecialCase = IsWObjectInstance2, RefineLogic = SpawnTime5, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        /// <summary>
        /// Pairs NegativeX with RefineToOne to ask for one world object. TurretsLeftMost reuses the
        /// same NegativeX member for turrets.
        /// </summary>
        public static ETargets WObjectLeftMost = new ETargets()
        {
            SpecialCase = IsWObjectInstance3, RefineLogic = NegativeX, RefineToOne = true, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        /// <summary>
        /// Sets RefineToOne to false explicitly, as WObjectsVerticallyAway does. These two score
        /// with BehindLocalShip and FarFromTrack while keeping the flag off.
        /// </summary>
        public static ETargets WObjectsLeftOfHost = new ETargets()
        {
            SpecialCase = IsWObjectInstance4, RefineLogic = BehindLocalShip, RefineToOne = false, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        public static ETargets WObjectsVerticallyAway = new ETargets()
        {
            SpecialCase = IsWObjectInstance5, RefineLogic = FarFromTrack, RefineToOne = false, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        /// <summary>
        /// BottomObject and TopObject differ in matcher and in the score: PositionY here and
        /// NegativeY there, each with RefineToOne and the shared exclusion. TopSuper and
        /// BottomSuper reuse NegativeY and PositionY.
        /// </summary>
        public static ETargets BottomObject = new ETargets()
        {
            SpecialCase = IsWorldObject2, RefineLogic = PositionY, RefineToOne = true, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        public static ETargets TopObject = new ETargets()
        {
            SpecialCase = IsWorldObject3, RefineLogic = NegativeY, RefineToOne = true, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        /// <summary>
        /// NonBottomObject and NonObject carry only a SpecialCase. Unlike BottomObject they add no
        /// tether-pole or trailer Exclude.
        /// </summary>
        public static ETargets NonBottomObject = new ETargets()
        {
            SpecialCase = IsWorldObject4
        };
        public static ETargets NonObject = new ETargets()
        {
            SpecialCase = IsNotWorldObject
        };
        /// <summary>
        /// Crate and PerliteCrate match only by spawn tag. Unlike most tag selectors, such as Zarix
        /// or Boss, they also allow pending-removal entities.
        /// </summary>
        public static ETargets Crate = new ETargets()
        {
            TargetSpawn = "crate", CanTargetPendingRemoval = true
        };
        public static ETargets PerliteCrate = new ETargets()
        {
            TargetSpawn = "perliteCrate", CanTargetPendingRemoval = true
        };
        /// <summary>
        /// Compares Name with string ==, which is ordinal and case-sensitive. 'mugin' or 'Mugin '
        /// does not match, and a null Name gives false rather than throwing.
        /// </summary>
        public static ETargets Mugin = new ETargets()
        {
            SpecialCase = e => e.Name == "Mugin"
        };
        public static ETargets Zarix = new ETargets()
        {
            TargetSpawn = "zarix"
        };
        /// <summary>
        /// Same exact-name rule as Mugin; the single space inside 'King Kruegler' must be present
        /// just as written.
        /// </summary>
        public static ETargets KingKruegler = new ETargets()
        {
            SpecialCase = e => e.Name == "King Kruegler"
        };
        /// <summary>
        /// Arena matches the arenaSuper spawn tag. ArenaFrame, ArenaBooth and ArenaCamera each test
        /// a hull predicate instead of a tag.
        /// </summary>
        public static ETargets Arena = new ETargets()
        {
            TargetSpawn = "arenaSuper"
        };
        public static ETargets ArenaFrame = new ETargets()
        {
            SpecialCase = IsArenaBaseHull
        };
        public static ETargets ArenaBooth = new ETargets()
        {
            SpecialCase = IsArenaBoothHull
        };
        public static ETargets ArenaCamera = new ETargets()
        {
            SpecialCase = IsArenaCameraHull
        };

        /// <summary>
        /// Wave and WaveRecentlySpawned share the 'wave' tag and the tether-pole-or-trailer
        /// Exclude. The other wave selectors below set no Exclude: NearestWave, WaveLeft,
        /// WaveMediumRange, WaveLastHit, WaveClosestToDeath, WaveHighestHP and WaveRecentlyDead.
        /// </summary>
        public static ETargets Wave = new ETargets()
        {
            TargetSpawn = "wave", Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        public static ETargets WaveRecentlySpawned = new ETargets()
        {
            TargetSpawn = "wave", RefineLogic = SpawnTime6, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        public static ETargets Swarm = new ETargets()
        {
            TargetSpawn = "swarm", RefineLogic = delegate { return -1; }
        };
        public static ETargets Boss = new ETargets()
        {
            TargetSpawn = "boss"
        };
        /// <summary>
        /// BossRecentlySpawned and BossRecentlyDead share the 'boss' tag. The dead variant scores
        /// with DeathTime and sets CanTargetPendingRemoval, the pairing that MannedRecentDead and
        /// the dronebee dead selectors also use.
        /// </summary>
        public static ETargets BossRecentlySpawned = new ETargets()
        {
            TargetSpawn = "boss", RefineLogic = SpawnTime7
        };
        public static ETargets BossRecentlyDead = new ETargets()
        {
            TargetSpawn = "boss", RefineLogic = DeathTime, CanTargetPendingRemoval = true
        };

        /// <summary>
        /// Anchors on Players. Because Players is declared above, the field holds a built selector
        /// rather than null.
        /// </summary>
        public static ETargets NearestWave = new ETargets()
        {
            TargetSpawn = "wave", GetNearestTo = Players
        };
        public static ETargets WaveLeft = new ETargets()
        {
            TargetSpawn = "wave", RefineLogic = NegativeX2, RefineToOne = true
        };
        /// <summary>
        /// The distance from the point 1000 units right of the host. For example, host X 400 and
        /// entity X 1400 give 0, and entity X 1900 gives 500.
        /// </summary>
        public static ETargets WaveMediumRange = new ETargets()
        {
            TargetSpawn = "wave",
            RefineLogic = delegate(Entity e)
            {
                // Evaluated per entity, it reads ClientManager.LocalShip on each call, so the
                // score follows the host as it moves. The subtraction groups left to right: host X
                // 400 and entity X 0 give |0 - 400 - 1000| = 1400. Entities left of the host are
                // measured by the same distance as those to its right.
                return Math.Abs(e.Position2D.X - ClientManager.LocalShip.Position2D.X - 1000);
            },
            RefineToOne = true
        };
        /// <summary>
        /// Scores by HitTime and sets RefineToOne false explicitly.
        /// </summary>
        public static ETargets WaveLastHit = new ETargets()
        {
            TargetSpawn = "wave", RefineLogic = HitTime, RefineToOne = false
        };

        /// <summary>
        /// Combines an Archetype filter with a spawn tag and sets no RequiresAllFlags. The outpost
        /// and base selectors, which combine a tag with a faction, set it true.
        /// </summary>
        public static ETargets Wingmen = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Fighter }, TargetSpawn = "wingmen", RefineLogic = delegate { return -1; }
        };
        public static ETargets Prospector = new ETargets()
        {
            SpecialCase = e => e.Name == "Prospector"
        };
        public static ETargets Solipso = new ETargets()
        {
            TargetSpawn = "solipso"
        };
        /// <summary>
        /// Manned, MannedRecent and MannedRecentDead each use their own IsManned matcher. The dead
        /// one pairs DeathTime2 with CanTargetPendingRemoval.
        /// </summary>
        public static ETargets Manned = new ETargets()
        {
            SpecialCase = IsManned, RefineLogic = delegate { return -1; }
        };
        public static ETargets MannedRecent = new ETargets()
        {
            SpecialCase = IsManned2, RefineLogic = SpawnTime8
        };
        public static ETargets MannedRecentDead = new ETargets()
        {
            SpecialCase = IsManned3, RefineLogic = DeathTime2, CanTargetPendingRemoval = true
        };
        /// <summary>
        /// Faction-only selector. RunnersRightMost and RunnersRecentlySpawned reuse the same
        /// faction, each in a fresh FactionType array, with the shared Exclude and RefineToOne.
        /// </summary>
        public static ETargets Runners = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners },
            RefineLogic = delegate { return -1; }
        };
        /// <summary>
        /// Sets RefineToOne false explicitly with SpawnTime9. RunnersNonRank5, RunnersManned and
        /// RunnerPlayers rely on their predicates alone.
        /// </summary>
        public static ETargets RunnersNonOwnedRecent = new ETargets()
        {
            SpecialCase = IsOwnedRunner, RefineLogic = SpawnTime9, RefineToOne = false
        };
        public static ETargets RunnersNonRank5 = new ETargets()
        {
            SpecialCase = IsRankedRunner
        };
        public static ETargets RunnersManned = new ETargets()
        {
            SpecialCase = IsMannedRunner
        };
        public static ETargets RunnerPlayers = new ETargets()
        {
            SpecialCase = IsPlayerRunner
        };
        public static ETargets RunnersRightMost = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners }, RefineLogic = PositionX, RefineToOne = true, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        public static ETargets RunnersRecentlySpawned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners }, RefineLogic = SpawnTime10, RefineToOne = true, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        /// <summary>
        /// Excludes the Host selector, so the local player's ship drops out.
        /// </summary>
        public static ETargets RunnersNonHost = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners },
            Exclude = ETargets.Host
        };

        /// <summary>
        /// Mirrors Runners: a one-element faction array and the flat -1 score.
        /// </summary>
        public static ETargets CIR = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR },
            RefineLogic = delegate { return -1; }
        };
        /// <summary>
        /// Uses IsUnalignedManned. The CIR entry of MannedEntitiesByFaction builds a second
        /// ETargets with that same predicate, and its Runners entry mirrors RunnersManned through
        /// IsMannedRunner. That dictionary has only those two keys, so its indexer throws
        /// KeyNotFoundException for FreeLancers or any other faction.
        /// </summary>
        public static ETargets CIRManned = new ETargets()
        {
            SpecialCase = IsUnalignedManned
        };
        /// <summary>
        /// The CIR manned family uses three numbered matchers, IsUnalignedManned2 through
        /// IsUnalignedManned4. Each is paired with its own score: HitTime2 here, then SpawnTime11
        /// with RefineToOne, then NegativeX3 with RefineToOne.
        /// </summary>
        public static ETargets CIRMannedLastHit = new ETargets()
        {
            SpecialCase = IsUnalignedManned2, RefineLogic = HitTime2
        };
        public static ETargets CIRMannedMostRecentlySpawned = new ETargets()
        {
            SpecialCase = IsUnalignedManned3, RefineLogic = SpawnTime11, RefineToOne = true
        };
        public static ETargets CIRPlayers = new ETargets()
        {
            SpecialCase = IsUnalignedPlayer
        };
        public static ETargets CIRRightMost = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR }, RefineLogic = PositionX2, RefineToOne = true, Exclude = new ETargets(e => IsTetherPole(e) || IsTrailer(e))
        };
        public static ETargets CIRMannedLeftMost = new ETargets()
        {
            SpecialCase = IsUnalignedManned4, RefineLogic = NegativeX3, RefineToOne = true
        };
        /// <summary>
        /// FreeLancers has no entry in MannedEntitiesByFaction. Its manned selectors are
        /// FreeLancersManned and FreeLancersMannedRecent below.
        /// </summary>
        public static ETargets FreeLancers = new ETargets()
        {
            Factions = new FactionType[] { FactionType.FreeLancers }, RefineLogic = delegate { return -1; }
        };
        public static ETargets FreeLancersManned = new ETargets()
        {
            SpecialCase = IsMannedFreeLancer
        };
        public static ETargets FreeLancersMannedRecent = new ETargets()
        {
            SpecialCase = IsMannedFreeLancer2, RefineLogic = SpawnTime12
        };
        public static ETargets MannedRank5 = new ETargets()
        {
            SpecialCase = IsMannedRank5
        };
        /// <summary>
        /// Uses IsTetherPoleHull directly, the same method the IsTetherPole delegate forwards to,
        /// so reassigning IsTetherPole does not change this selector.
        /// </summary>
        public static ETargets TetherPoles = new ETargets()
        {
            SpecialCase = IsTetherPoleHull
        };

        /// <summary>
        /// The constant 1f score ignores the entity, so every neighbor gets the same value.
        /// Nyrceff, Hapty, Sage, Churchill and Stygil use the same pattern with 0.5, 0.5, 5, 0.25
        /// and 0.2.
        /// </summary>
        public static ETargets Neighbor = new ETargets()
        {
            RefineLogic = delegate { return 1f; }, TargetSpawn = "neighbor"
        };

        /// <summary>
        /// RunnerCarrier and NearestRunnerCarrier share IsHeavyCarrier. The nearest variant adds
        /// the Players anchor and is itself the anchor of SpotterNearestRunnerCarrier.
        /// </summary>
        public static ETargets RunnerCarrier = new ETargets()
        {
            SpecialCase = IsHeavyCarrier
        };
        /// <summary>
        /// Uses IsHeavyCarrier2. It serves as the Exclude of RunnerCarrierTurrets, which is
        /// declared after it, so that reference is already set.
        /// </summary>
        public static ETargets RunnerCarrierHull = new ETargets()
        {
            SpecialCase = IsHeavyCarrier2
        };
        public static ETargets NearestRunnerCarrier = new ETargets()
        {
            SpecialCase = IsHeavyCarrier, GetNearestTo = Players
        };
        /// <summary>
        /// Uses the same IsOwnedByRunnersHeavy predicate as RunnerCruiserStructures, and
        /// CIRCarrierStructures shares IsOwnedByCirSleek with CIRCruiserStructures. Each pair has
        /// identical initializers, so each pair matches the same entities unless one of them is
        /// reconfigured.
        /// </summary>
        public static ETargets RunnerCarrierStructures = new ETargets()
        {
            SpecialCase = IsOwnedByRunnersHeavy
        };
        /// <summary>
        /// Matches IsHeavyTHull with RunnerCarrierHull as its Exclude. Swapping the two
        /// declarations would leave Exclude null, since this initializer would read the field
        /// before it is assigned.
        /// </summary>
        public static ETargets RunnerCarrierTurrets = new ETargets()
        {
            SpecialCase = IsHeavyTHull, Exclude = ETargets.RunnerCarrierHull
        };
        /// <summary>
        /// Gives both the Runners faction and IsSuper3, with RequiresAllFlags set true beside the
        /// two criteria.
        /// </summary>
        public static ETargets RunnerSuperEntity = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners }, SpecialCase = IsSuper3, RequiresAllFlags = true
        };
        
        public static ETargets CIRCarrier = new ETargets()
        {
            SpecialCase = IsSleekCarrier
        };
        /// <summary>
        /// CIRCarrierHull and CIRCruiser both use IsCirSleek, so they select alike.
        /// </summary>
        public static ETargets CIRCarrierHull = new ETargets()
        {
            SpecialCase = IsCirSleek
        };
        public static ETargets CIRCarrierStructures = new ETargets()
        {
            SpecialCase = IsOwnedByCirSleek
        };
        /// <summary>
        /// Pairs a one-value entity ID list with IsSleekShieldCarrier. Like RunnerCarrierShieldGen
        /// and HogTurrets, it leaves RequiresAllFlags unset.
        /// </summary>
        public static ETargets CIRCarrierShieldGen = new ETargets()
        {
            EntityIDs = new ushort[] { 141 }, SpecialCase = IsSleekShieldCarrier
        };

        /// <summary>
        /// Outpost, tri-base and large-base selectors come in pairs per faction. Each pair has a
        /// tag ending in Super and the bare tag for its structures, with a one-faction array and
        /// RequiresAllFlags true.
        /// </summary>
        public static ETargets CIROutpost = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.CIR }, RequiresAllFlags = true
        };

        public static ETargets CIROutpostStructures = new ETargets()
        {
            TargetSpawn = "outpost", Factions = new FactionType[] { FactionType.CIR }, RequiresAllFlags = true
        };
        /// <summary>
        /// IsCIRSuperEntity is reused by BottomSuper and LeftSuper, which add a position score and
        /// RefineToOne.
        /// </summary>
        public static ETargets CIRSuperEntity = new ETargets()
        {
            SpecialCase = IsCIRSuperEntity
        };

        public static ETargets RunnerOutpost = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.Runners }, RequiresAllFlags = true
        };

        public static ETargets RunnerOutpostStructures = new ETargets()
        {
            TargetSpawn = "outpost", Factions = new FactionType[] { FactionType.Runners }, RequiresAllFlags = true
        };

        /// <summary>
        /// Matches entity IDs 104 and 105 together with IsScowTurretCarrier.
        /// </summary>
        public static ETargets HogTurrets = new ETargets()
        {
            EntityIDs = new ushort[] { 104, 105 }, SpecialCase = IsScowTurretCarrier
        };
        
        public static ETargets Scow = new ETargets()
        {
            SpecialCase = IsScowCarrier
        };
        public static ETargets NearestScow = new ETargets()
        {
            SpecialCase = IsScowCarrier2, GetNearestTo = Players
        };
        /// <summary>
        /// Scow1 and Scow2 add a single-ID list, 1 or 2, to the IsScowCarrier test that Scow uses
        /// alone. NearestScow instead uses IsScowCarrier2 with the Players anchor.
        /// </summary>
        public static ETargets Scow1 = new ETargets()
        {
            SpecialCase = IsScowCarrier, EntityIDs = new ushort[] { 1 }
        };
        public static ETargets Scow2 = new ETargets()
        {
            SpecialCase = IsScowCarrier, EntityIDs = new ushort[] { 2 }
        };
        public static ETargets EscapeCapsule = new ETargets()
        {
            SpecialCase = IsEscapePod
        };

        public static ETargets Outskirts = new ETargets()
        {
            TargetSpawn = "outskirts"
        };
        /// <summary>
        /// Its SpecialCase is the IsTrailer delegate itself, as held at build time, and its anchor
        /// is Host.
        /// </summary>
        public static ETargets NearestOutskirtTrailer = new ETargets()
        {
            SpecialCase = IsTrailer, GetNearestTo = Host
        };
        /// <summary>
        /// Scores with NegativeX4 but sets no RefineToOne.
        /// </summary>
        public static ETargets SaturnWheelSign = new ETargets()
        {
            SpecialCase = IsSaturnWheelSign, RefineLogic = NegativeX4
        };

        public static ETargets Centrian = new ETargets()
        {
            TargetSpawn = "centrian"
        };
        public static ETargets Sparky = new ETargets()
        {
            TargetSpawn = "sparky"
        };
        public static ETargets SparkyHouse = new ETargets()
        {
            TargetSpawn = "sparkyHouseSuper"
        };
        /// <summary>
        /// The apostrophe in 'Sparky's Owner' is the plain ASCII one as written, and a typographic
        /// apostrophe in an entity name would not match. SpiroOwner and SpikeOwner follow the same
        /// exact-name rule.
        /// </summary>
        public static ETargets SparkyOwner = new ETargets()
        {
            SpecialCase = e => e.Name == "Sparky's Owner"
        };
        public static ETargets Spiro = new ETargets()
        {
            TargetSpawn = "spiro"
        };
        public static ETargets SpiroHouse = new ETargets()
        {
            TargetSpawn = "spiroHouseSuper"
        };
        public static ETargets SpiroOwner = new ETargets()
        {
            SpecialCase = e => e.Name == "Spiro's Owner"
        };
        public static ETargets Spike = new ETargets()
        {
            TargetSpawn = "spike"
        };
        public static ETargets SpikeHouse = new ETargets()
        {
            TargetSpawn = "spikeHouseSuper"
        };
        public static ETargets SpikeOwner = new ETargets()
        {
            SpecialCase = e => e.Name == "Spike's Owner"
        };

        /// <summary>
        /// Sets only Archetypes, a one-element array. NearestTurret copies this array reference and
        /// the SpecialCase at build time, so the two share one array instance.
        /// </summary>
        public static ETargets Turrets = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Turret }
        };
        public static ETargets TurretsLeftMost = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Turret }, RefineLogic = NegativeX, RefineToOne = true
        };
        /// <summary>
        /// FreeTurrets adds IsUnattached with RequiresAllFlags. FreeTurretsRunner also names the
        /// Runners faction and uses IsUnattached2.
        /// </summary>
        public static ETargets FreeTurrets = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Turret }, SpecialCase = IsUnattached, RequiresAllFlags = true
        };
        public static ETargets FreeTurretsRunner = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Turret }, Factions = new FactionType[] { FactionType.Runners }, SpecialCase = IsUnattached2, RequiresAllFlags = true
        };
        /// <summary>
        /// Archetypes is the same array instance as FreeTurrets.Archetypes, so writing into an
        /// element of one changes both. SpecialCase is IsUnattached3 rather than IsUnattached.
        /// FreeTurrets must stay above: reading its field while it is still null would throw during
        /// type initialization.
        /// </summary>
        public static ETargets NearestFreeTurret = new ETargets()
        {
            Archetypes = FreeTurrets.Archetypes, SpecialCase = IsUnattached3, RequiresAllFlags = true, GetNearestTo = Host
        };
        /// <summary>
        /// Shares Turrets' fields in the same way.
        /// </summary>
        public static ETargets NearestTurret = new ETargets()
        {
            Archetypes = Turrets.Archetypes,
            SpecialCase = Turrets.SpecialCase,
            GetNearestTo = Host
        };

        /// <summary>
        /// TrashLevelPiece matches by predicate alone. NearestTrashLevelPiece uses a separate
        /// matcher, IsTrashLevelPiece2, with a Host anchor.
        /// </summary>
        public static ETargets TrashLevelPiece = new ETargets()
        {
            SpecialCase = IsTrashLevelPiece
        };

        public static ETargets NearestTrashLevelPiece = new ETargets()
        {
            SpecialCase = IsTrashLevelPiece2, GetNearestTo = Host
        };

        /// <summary>
        /// Fighter, Arsenal, Caster, Grappler and Rogue each hold a fresh one-element Archetype
        /// array and nothing else.
        /// </summary>
        public static ETargets Fighter = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Fighter }
        };

        public static ETargets Arsenal = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Arsenal }
        };
        public static ETargets Caster = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Caster }
        };
        public static ETargets Grappler = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Grappler }
        };
        public static ETargets Rogue = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Rogue }
        };
        public static ETargets RaceStart = new ETargets()
        {
            SpecialCase = IsRaceStartSegment, RefineLogic = SpawnTime13
        };
        public static ETargets Racer = new ETargets()
        {
            TargetSpawn = "racer"
        };
        public static ETargets Rube = new ETargets()
        {
            TargetSpawn = "rube"
        };
        public static ETargets Brungler = new ETargets()
        {
            TargetSpawn = "brungler"
        };
        public static ETargets Zapdose = new ETargets()
        {
            TargetSpawn = "zapdose"
        };
        /// <summary>
        /// Compares hull IDs. When HullManager.A2_Enkidu is null, the ?. makes the right side null
        /// instead of throwing. Messenger, Pipework, BaseRepulsor and the Runner tower selectors
        /// use the same pattern.
        /// </summary>
        public static ETargets Enkidu = new ETargets()
        {
            SpecialCase = e => e.GetHull().ID == HullManager.A2_Enkidu?.ID
        };
        public static ETargets Escort = new ETargets()
        {
            TargetSpawn = "escort"
        };

        public static ETargets EscortNearest = new ETargets()
        {
            TargetSpawn = "escort", GetNearestTo = Host
        };
        /// <summary>
        /// Reuses SpawnTime, the member PlayersRecent also uses, with the 'escort' tag and no
        /// RefineToOne.
        /// </summary>
        public static ETargets EscortRecentlySpawned = new ETargets()
        {
            TargetSpawn = "escort", RefineLogic = SpawnTime
        };

        public static ETargets TopCarrier = new ETargets()
        {
            TargetSpawn = "topCarrierSuper"
        };
        public static ETargets BottomCarrier = new ETargets()
        {
            TargetSpawn = "bottomCarrierSuper"
        };
        /// <summary>
        /// AllCarriers, CarrierRecentlySpawned and CarrierOld use IsCarrier, IsCarrier2 and
        /// IsCarrier3. The last scores with NegativeSpawnTime, and none of the three sets
        /// RefineToOne.
        /// </summary>
        public static ETargets AllCarriers = new ETargets()
        {
            SpecialCase = IsCarrier
        };
        public static ETargets CarrierRecentlySpawned = new ETargets()
        {
            SpecialCase = IsCarrier2, RefineLogic = SpawnTime14
        };
        public static ETargets CarrierOld = new ETargets()
        {
            SpecialCase = IsCarrier3, RefineLogic = NegativeSpawnTime
        };

        /// <summary>
        /// AllStructures tests IsAttached for any faction. CIRStructures narrows through
        /// IsAttachedCIR.
        /// </summary>
        public static ETargets AllStructures = new ETargets()
        {
            SpecialCase = IsAttached
        };
        public static ETargets CIRStructures = new ETargets()
        {
            SpecialCase = IsAttachedCIR
        };

        public static ETargets CIRTriBase = new ETargets()
        {
            TargetSpawn = "triBaseSuper", Factions = new FactionType[] { FactionType.CIR }, RequiresAllFlags = true
        };
        public static ETargets CIRTriBaseStructures = new ETargets()
        {
            TargetSpawn = "triBase", Factions = new FactionType[] { FactionType.CIR }, RequiresAllFlags = true
        };
        public static ETargets CIRTriBaseStructuresNonHub = new ETargets()
        {
            TargetSpawn = "triBase", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = IsNotTriHub, RequiresAllFlags = true, CanTargetPendingRemoval = true
        };
        public static ETargets CIRTriBaseHub = new ETargets()
        {
            SpecialCase = IsCIRTriHub
        };

        /// <summary>
        /// North and south hubs use separate matchers, IsCIRTriHub2 and IsCIRTriHub3, scored by
        /// NegativeY2 and PositionY2, each with RefineToOne.
        /// </summary>
        public static ETargets CIRTriBaseHubNorth = new ETargets()
        {
            SpecialCase = IsCIRTriHub2, RefineLogic = NegativeY2, RefineToOne = true
        };

        public static ETargets CIRTriBaseHubSouth = new ETargets()
        {
            SpecialCase = IsCIRTriHub3, RefineLogic = PositionY2, RefineToOne = true
        };

        public static ETargets CIRShieldGenerator = new ETargets()
        {
            SpecialCase = IsCIRLargeShield
        };
        
        public static ETargets CIRLargeBase = new ETargets()
        {
            TargetSpawn = "largeBaseSuper", Factions = new FactionType[] { FactionType.CIR }, RequiresAllFlags = true
        };
        public static ETargets CIRLargeBaseStructures = new ETargets()
        {
            TargetSpawn = "largeBase", Factions = new FactionType[] { FactionType.CIR }, RequiresAllFlags = true
        };
        public static ETargets CIRLargeBaseStructuresNonHub = new ETargets()
        {
            TargetSpawn = "largeBase", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = IsNotLargeHub, RequiresAllFlags = true
        };
        public static ETargets CIRLargeBaseHub = new ETargets()
        {
            SpecialCase = IsCIRLargeHub
        };
        /// <summary>
        /// Needs the Runners faction with IsScanner. ScannerWithBeacons at the end reuses IsScanner
        /// without a faction.
        /// </summary>
        public static ETargets RunnerUtilityScanner = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners }, SpecialCase = IsScanner, RequiresAllFlags = true
        };
        /// <summary>
        /// Mirrors CIRCarrierShieldGen with ID 142 and IsHeavyShieldCarrier.
        /// </summary>
        public static ETargets RunnerCarrierShieldGen = new ETargets()
        {
            EntityIDs = new ushort[] { 142 }, SpecialCase = IsHeavyShieldCarrier
        };

        public static ETargets RunnerShieldGenerator = new ETargets()
        {
            SpecialCase = IsRunnersLargeShield
        };
        public static ETargets RunnerTriBase = new ETargets()
        {
            TargetSpawn = "triBaseSuper", Factions = new FactionType[] { FactionType.Runners }, RequiresAllFlags = true
        };
        public static ETargets RunnerTriBaseStructures = new ETargets()
        {
            TargetSpawn = "triBase", Factions = new FactionType[] { FactionType.Runners }, RequiresAllFlags = true
        };
        public static ETargets RunnerTriBaseStructuresNonHub = new ETargets()
        {
            TargetSpawn = "triBase", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = IsNotTriHub2, RequiresAllFlags = true
        };
        public static ETargets RunnerTriBaseHub = new ETargets()
        {
            SpecialCase = IsRunnersTriHub
        };
        public static ETargets RunnerLargeBase = new ETargets()
        {
            TargetSpawn = "largeBaseSuper", Factions = new FactionType[] { FactionType.Runners }, RequiresAllFlags = true
        };
        public static ETargets RunnerLargeBaseStructures = new ETargets()
        {
            TargetSpawn = "largeBase", Factions = new FactionType[] { FactionType.Runners }, RequiresAllFlags = true
        };
        public static ETargets RunnerLargeBaseStructuresNonHub = new ETargets()
        {
            TargetSpawn = "largeBase", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = IsNotLargeHub2, RequiresAllFlags = true, CanTargetPendingRemoval = true
        };
        public static ETargets RunnerLargeBaseHub = new ETargets()
        {
            SpecialCase = IsRunnersLargeHub
        };
        public static ETargets RunnerPlexCapicitor = new ETargets()
        {
            SpecialCase = IsRunnersPlexCapacitor
        };

        public static ETargets LargeBaseHub = new ETargets()
        {
            SpecialCase = IsLargeHub
        };

        /// <summary>
        /// Hull-ID match against HullManager.D_Messenger, with the same null-tolerant right side as
        /// Enkidu.
        /// </summary>
        public static ETargets Messenger = new ETargets()
        {
            SpecialCase = e => e.GetHull().ID == HullManager.D_Messenger?.ID
        };
        public static ETargets PawPaw = new ETargets()
        {
            TargetSpawn = "pawpaw"
        };
        /// <summary>
        /// Matches by the A1_Churchill hull. Churchill below matches through IsChurchill with a
        /// constant 0.25 score.
        /// </summary>
        public static ETargets Pipework = new ETargets()
        {
            SpecialCase = e => e.GetHull().ID == HullManager.A1_Churchill?.ID
        };
        public static ETargets MiningRigs = new ETargets()
        {
            TargetSpawn = "miningRigs"
        };

        public static ETargets DecoyProjector = new ETargets()
        {
            SpecialCase = HasDecoyProjector
        };
        public static ETargets Scanner = new ETargets()
        {
            TargetSpawn = "scanner"
        };
        public static ETargets Rizzo = new ETargets()
        {
            TargetSpawn = "rizzo"
        };

        public static ETargets Spotter = new ETargets()
        {
            SpecialCase = e => e.Name == "Spotter"
        };
        /// <summary>
        /// Chains anchors: its GetNearestTo is NearestRunnerCarrier, whose own anchor is Players.
        /// NearestRunnerCarrier is declared above, so the reference is already built.
        /// </summary>
        public static ETargets SpotterNearestRunnerCarrier = new ETargets()
        {
            SpecialCase = e => e.Name == "Spotter", GetNearestTo = NearestRunnerCarrier
        };
        public static ETargets RostrumShield = new ETargets()
        {
            SpecialCase = IsRostShield
        };
        public static ETargets Middlemen = new ETargets()
        {
            TargetSpawn = "middlemen"
        };
        public static ETargets Ambush = new ETargets()
        {
            TargetSpawn = "ambush"
        };
        public static ETargets AsteroidLevelPiece = new ETargets()
        {
            TargetSpawn = "asteroidLevelSuper"
        };
        public static ETargets TrailerLevelPiece = new ETargets()
        {
            TargetSpawn = "trailerLevelSuper"
        };

        public static ETargets Asteroid = new ETargets()
        {
            TargetSpawn = "asteroid"
        };
        public static ETargets SparseAsteroidPiece = new ETargets()
        {
            TargetSpawn = "sparseSuper"
        };
        public static ETargets DenseAsteroidPiece = new ETargets()
        {
            TargetSpawn = "denseSuper"
        };
        public static ETargets CityPiece = new ETargets()
        {
            TargetSpawn = "citySuper"
        };

        public static ETargets Hermit = new ETargets()
        {
            TargetSpawn = "hermit"
        };
        public static ETargets Comet = new ETargets()
        {
            TargetSpawn = "comet"
        };

        public static ETargets Topa = new ETargets()
        {
            TargetSpawn = "topa"
        };
        public static ETargets SixR = new ETargets()
        {
            SpecialCase = IsStore6r
        };
        public static ETargets SevenR = new ETargets()
        {
            SpecialCase = IsStore7r
        };
        /// <summary>
        /// SevenRLeft and SkwellBurgerLeft each pair a second matcher with a store-specific order
        /// score and RefineToOne.
        /// </summary>
        public static ETargets SevenRLeft = new ETargets()
        {
            SpecialCase = IsStore7r2, RefineLogic = Store7rOrder, RefineToOne = true
        };

        public static ETargets Pupuseria = new ETargets()
        {
            SpecialCase = IsPupuseria
        };
        public static ETargets Saltines = new ETargets()
        {
            SpecialCase = IsSaltines
        };
        public static ETargets SkwellBurger = new ETargets()
        {
            SpecialCase = IsSkwellBurger
        };
        public static ETargets SkwellBurgerLeft = new ETargets()
        {
            SpecialCase = IsSkwellBurger2, RefineLogic = SkwellBurgerOrder, RefineToOne = true
        };
        public static ETargets Muckees = new ETargets()
        {
            SpecialCase = IsMuckees
        };
        public static ETargets DvorakMain = new ETargets()
        {
            SpecialCase = IsDvorakMain
        };
        public static ETargets DvorakRep = new ETargets()
        {
            TargetSpawn = "dvorakRep"
        };
        public static ETargets Jeffy = new ETargets()
        {
            SpecialCase = e => e.Name == "Jeffy"
        };

        public static ETargets SpawnatronCIR = new ETargets()
        {
            TargetSpawn = "spawnatronCIRSuper"
        };
        public static ETargets SpawnatronRunners = new ETargets()
        {
            TargetSpawn = "spawnatronRunnersSuper"
        };
        public static ETargets BreakoutBase = new ETargets()
        {
            TargetSpawn = "breakoutBase"
        };
        public static ETargets BreakoutPuck = new ETargets()
        {
            TargetSpawn = "puck"
        };
        public static ETargets BreakoutDanglers = new ETargets()
        {
            TargetSpawn = "danglers"
        };
        public static ETargets AsteroidChaser = new ETargets()
        {
            SpecialCase = IsAsteroidChaser
        };
        /// <summary>
        /// Negates IsAsteroidChaser, so every entity that predicate rejects matches, whatever its
        /// spawn tag, faction or archetype.
        /// </summary>
        public static ETargets AllButAsteroidChaser = new ETargets()
        {
            SpecialCase = e => !IsAsteroidChaser(e)
        };
        public static ETargets AsteroidNova = new ETargets()
        {
            SpecialCase = IsAsteroidNova
        };
        public static ETargets RostrumPuck = new ETargets()
        {
            SpecialCase = IsBreakOutPuck
        };

        public static ETargets Node = new ETargets()
        {
            TargetSpawn = "node"
        };
        /// <summary>
        /// Scores by SurgeParticleOrder without RefineToOne.
        /// </summary>
        public static ETargets SurgeParticle = new ETargets()
        {
            SpecialCase = IsSurgeParticle, RefineLogic = SurgeParticleOrder
        };

        /// <summary>
        /// Keyed by faction: the manned entities of that faction.
        /// </summary>
        public static Dictionary<FactionType, ETargets> MannedEntitiesByFaction = new Dictionary<FactionType, ETargets>()
        {
            {FactionType.CIR, new ETargets() { SpecialCase = IsUnalignedManned }},
            {FactionType.Runners, new ETargets() { SpecialCase = IsMannedRunner }},
        };

        /// <summary>
        /// Its 0.5 RefineLogic is the delegate instance that NearestNyrceff copies.
        /// </summary>
        public static ETargets Nyrceff = new ETargets()
        {
            RefineLogic = delegate(Entity e) { return .5f; }, TargetSpawn = "nyrceff"
        };
        public static ETargets NyrceffRecentlySpawned = new ETargets()
        {
            RefineLogic = SpawnTime, TargetSpawn = "nyrceff"
        };
        /// <summary>
        /// Copies Nyrceff's TargetSpawn string and RefineLogic delegate at build time and adds a
        /// Host anchor. Later reassigning Nyrceff's fields does not reach this selector.
        /// </summary>
        public static ETargets NearestNyrceff = new ETargets()
        {
            GetNearestTo = Host, TargetSpawn = Nyrceff.TargetSpawn, RefineLogic = Nyrceff.RefineLogic
        };

        /// <summary>
        /// Name match with a constant 5 score that is the same for every match.
        /// </summary>
        public static ETargets Sage = new ETargets()
        {
            RefineLogic = delegate (Entity e) { return 5f; }, SpecialCase = e => e.Name == "Sage"
        };

        public static ETargets Churchill = new ETargets()
        {
            RefineLogic = delegate(Entity e) { return .25f; }, SpecialCase = IsChurchill
        };

        public static ETargets Stygil = new ETargets()
        {
            RefineLogic = delegate(Entity e) { return .2f; }, TargetSpawn = "stygil"
        };

        public static ETargets Hapty = new ETargets()
        {
            RefineLogic = delegate(Entity e) { return .5f; }, TargetSpawn = "hapty"
        };

        public static ETargets TrenchPiece = new ETargets()
        {
            TargetSpawn = "trenchRunSuper"
        };

        public static ETargets TrenchStart = new ETargets()
        {
            SpecialCase = IsTrenchStart
        };

        public static ETargets Vault = new ETargets()
        {
            TargetSpawn = "vault"
        };

        public static ETargets Eagle5 = new ETargets()
        {
            SpecialCase = IsStarshiner
        };
        public static ETargets Eagle5TopRight = new ETargets()
        {
            SpecialCase = IsStarshiner2, RefineLogic = StarshinerOrder, RefineToOne = true
        };

        /// <summary>
        /// Carries only the IsFactoryPiece test; no anchor, score or RefineToOne is set.
        /// </summary>
        public static ETargets NearestFactory = new ETargets()
        {
            SpecialCase = IsFactoryPiece
        };

        /// <summary>
        /// ManagementStructures matches through IsOwnedByManagementBody. MobaBoss combines
        /// IsManagementBody with IsBull.
        /// </summary>
        public static ETargets Management = new ETargets()
        {
            SpecialCase = IsManagementBody
        };

        public static ETargets ManagementHead = new ETargets()
        {
            SpecialCase = IsManagementHead
        };

        public static ETargets ManagementStructures = new ETargets()
        {
            SpecialCase = IsOwnedByManagementBody
        };

        public static ETargets MegaTurret = new ETargets()
        {
            SpecialCase = IsMegaTurret
        };

        /// <summary>
        /// Pairs IsMegaTurret2 with MegaTurretOrder rather than a SpawnTime member.
        /// </summary>
        public static ETargets MegaTurretRecentlySpawned = new ETargets()
        {
            SpecialCase = IsMegaTurret2, RefineLogic = MegaTurretOrder
        };

        public static ETargets Coffin = new ETargets()
        {
            TargetSpawn = "coffin"
        };
        /// <summary>
        /// RandomCoffin and InvCoffin share the 'coffin' tag and RefineToOne. They differ only in
        /// RandomOrder versus InvulnerabilityOrder.
        /// </summary>
        public static ETargets RandomCoffin = new ETargets()
        {
            TargetSpawn = "coffin", RefineLogic = RandomOrder, RefineToOne = true
        };
        public static ETargets InvCoffin = new ETargets()
        {
            TargetSpawn = "coffin", RefineLogic = InvulnerabilityOrder, RefineToOne = true
        };
        public static ETargets Tomb = new ETargets()
        {
            TargetSpawn = "tomb"
        };
        public static ETargets BigTop = new ETargets()
        {
            SpecialCase = IsBigTop
        };

        public static ETargets Waypoints = new ETargets()
        {
            SpecialCase = IsWaypoint
        };

        /// <summary>
        /// Waypoint-based wave scores. WaveClosestToDeath sets no RefineToOne, WaveHighestHP sets
        /// it, and WaveRecentlyDead allows pending-removal entities with WaypointDeathOrder.
        /// </summary>
        public static ETargets WaveClosestToDeath = new ETargets()
        {
            TargetSpawn = "wave", RefineLogic = WaypointOrder
        };

        public static ETargets WaveHighestHP = new ETargets()
        {
            TargetSpawn = "wave", RefineLogic = WaypointHealthOrder, RefineToOne = true
        };

        public static ETargets WaveRecentlyDead = new ETargets()
        {
            TargetSpawn = "wave", RefineLogic = WaypointDeathOrder, CanTargetPendingRemoval = true
        };

        /// <summary>
        /// Quad, Link and Spade each pair a predicate with the flat -1 score.
        /// </summary>
        public static ETargets Quad = new ETargets()
        {
            SpecialCase = IsQuad, RefineLogic = delegate { return -1; }
        };

        /// <summary>
        /// Link is the Exclude of Talon and TalonRecentlySpawned. Both come later, so both receive
        /// the built instance.
        /// </summary>
        public static ETargets Link = new ETargets()
        {
            SpecialCase = IsLink, RefineLogic = delegate { return -1; }
        };

        public static ETargets Spade = new ETargets()
        {
            SpecialCase = IsSpade, RefineLogic = delegate { return -1; }
        };

        /// <summary>
        /// LeftMostTriBase and RightMostTriBase use separate matchers and separate scores,
        /// BaseTriOrder and BaseTriOrder2, each with RefineToOne.
        /// </summary>
        public static ETargets LeftMostTriBase = new ETargets()
        {
            SpecialCase = IsBaseTri, RefineLogic = BaseTriOrder, RefineToOne = true
        };

        public static ETargets RightMostTriBase = new ETargets()
        {
            SpecialCase = IsBaseTri2, RefineLogic = BaseTriOrder2, RefineToOne = true
        };

        public static ETargets NearestCIRManned = new ETargets()
        {
            GetNearestTo = Host, SpecialCase = IsMannedDefaultFaction
        };

        public static ETargets Lighthouse = new ETargets()
        {
            SpecialCase = IsLighthouse
        };

        public static ETargets Mohmil = new ETargets()
        {
            TargetSpawn = "mohmil"
        };

        public static ETargets CityCenterLeft = new ETargets()
        {
            SpecialCase = IsSaturnWheel, RefineLogic = SaturnWheelOrder, RefineToOne = true
        };

        public static ETargets CityCenterRight = new ETargets()
        {
            SpecialCase = IsSaturnWheel2, RefineLogic = SaturnWheelOrder2, RefineToOne = true
        };

        /// <summary>
        /// Schumacher, Sprint and Swayson match exact names and allow pending-removal entities.
        /// Sprint compares against 'Sprint Daison', not the field name.
        /// </summary>
        public static ETargets Schumacher = new ETargets()
        {
            SpecialCase = e => e.Name == "Schumacher", CanTargetPendingRemoval = true
        };

        public static ETargets Sprint = new ETargets()
        {
            SpecialCase = e => e.Name == "Sprint Daison", CanTargetPendingRemoval = true
        };

        public static ETargets Swayson = new ETargets()
        {
            SpecialCase = e => e.Name == "Swayson", CanTargetPendingRemoval = true
        };

        public static ETargets CenterMostStraightTrack = new ETargets()
        {
            SpecialCase = IsStraightTrackSegment, RefineLogic = TrackSegmentOrder, RefineToOne = true, CanTargetPendingRemoval = true
        };

        /// <summary>
        /// Top, Bottom and Skali are tag-only selectors that allow pending-removal entities.
        /// </summary>
        public static ETargets Top = new ETargets()
        {
            TargetSpawn = "top", CanTargetPendingRemoval = true
        };

        public static ETargets Bottom = new ETargets()
        {
            TargetSpawn = "bottom", CanTargetPendingRemoval = true
        };

        public static ETargets Skali = new ETargets()
        {
            TargetSpawn = "skali", CanTargetPendingRemoval = true
        };

        public static ETargets TrafficTower = new ETargets()
        {
            SpecialCase = IsCityTrafficTower, CanTargetPendingRemoval = true
        };

        public static ETargets Mavenbolt = new ETargets()
        {
            TargetSpawn = "mavenbolt", CanTargetPendingRemoval = true
        };

        public static ETargets Yelos = new ETargets()
        {
            TargetSpawn = "yelos", CanTargetPendingRemoval = true
        };

        public static ETargets Gunboat = new ETargets()
        {
            SpecialCase = IsGunboat
        };

        /// <summary>
        /// Combines GunboatOrder scoring with the Players anchor and sets no RefineToOne. Gunboat
        /// above uses IsGunboat instead of IsGunboat2.
        /// </summary>
        public static ETargets NearestGunboat = new ETargets()
        {
            SpecialCase = IsGunboat2, RefineLogic = GunboatOrder, GetNearestTo = Players
        };

        /// <summary>
        /// Takes the 'talon' tag, allows pending removal and uses Link as its Exclude.
        /// TalonRecentlySpawned differs only in scoring with SpawnTime.
        /// </summary>
        public static ETargets Talon = new ETargets()
        {
            TargetSpawn = "talon", RefineLogic = delegate { return -1; }, CanTargetPendingRemoval = true, Exclude = ETargets.Link
        };

        public static ETargets TalonRecentlySpawned = new ETargets()
        {
            TargetSpawn = "talon", RefineLogic = SpawnTime, CanTargetPendingRemoval = true, Exclude = ETargets.Link
        };

        /// <summary>
        /// TopSuper and RightSuper need the Runners faction with IsSuper and RequiresAllFlags.
        /// BottomSuper and LeftSuper use IsCIRSuperEntity with no faction array. All four set
        /// RefineToOne.
        /// </summary>
        public static ETargets TopSuper = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners }, SpecialCase = IsSuper, RequiresAllFlags = true, RefineLogic = NegativeY, RefineToOne = true
        };

        public static ETargets BottomSuper = new ETargets()
        {
            SpecialCase = IsCIRSuperEntity, RefineLogic = PositionY, RefineToOne = true
        };

        public static ETargets LeftSuper = new ETargets()
        {
            SpecialCase = IsCIRSuperEntity, RefineLogic = PositionX, RefineToOne = true
        };

        public static ETargets RightSuper = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners }, SpecialCase = IsSuper, RequiresAllFlags = true, RefineLogic = NegativeX, RefineToOne = true
        };

        /// <summary>
        /// Scores by distance from the world origin. Position2D (300, 400) gives Length() 500, and
        /// (0, -625) gives 625.
        /// </summary>
        public static ETargets MiddleSuper = new ETargets()
        {
            SpecialCase = IsSuper, RefineLogic = e => e.Position2D.Length(), RefineToOne = true
        };

        /// <summary>
        /// Exact, case-sensitive name match. CIRNonValkaros below refers to no name, only to
        /// IsDefaultFactionNonSuper.
        /// </summary>
        public static ETargets Valkaros = new ETargets()
        {
            SpecialCase = e => e.Name == "Valkaros"
        };

        public static ETargets CIRNonValkaros = new ETargets()
        {
            SpecialCase = IsDefaultFactionNonSuper
        };

        /// <summary>
        /// R1Recent through R5Recent match tags 'R1' to 'R5', and each scores with its own
        /// SpawnOrder member.
        /// </summary>
        public static ETargets R1Recent = new ETargets()
        {
            TargetSpawn = "R1", RefineLogic = SpawnOrder
        };
        public static ETargets R2Recent = new ETargets()
        {
            TargetSpawn = "R2", RefineLogic = SpawnOrder2
        };
        public static ETargets R3Recent = new ETargets()
        {
            TargetSpawn = "R3", RefineLogic = SpawnOrder3
        };
        public static ETargets R4Recent = new ETargets()
        {
            TargetSpawn = "R4", RefineLogic = SpawnOrder4
        };
        public static ETargets R5Recent = new ETargets()
        {
            TargetSpawn = "R5", RefineLogic = SpawnOrder5
        };
        /// <summary>
        /// BEVORecent and LastCaretakerSpawn share IsBull and BullOrder; only the latter sets
        /// RefineToOne.
        /// </summary>
        public static ETargets BEVORecent = new ETargets()
        {
            SpecialCase = IsBull, RefineLogic = BullOrder
        };
        public static ETargets HunterRecent = new ETargets()
        {
            SpecialCase = IsAiHunter, RefineLogic = HunterOrder
        };

        /// <summary>
        /// Six kill-milestone selectors each pair a matcher, IsMannedFive through IsMannedThirty,
        /// with the matching HasFiveKills through HasThirtyKills score. None sets RefineToOne.
        /// </summary>
        public static ETargets Manned5Kill = new ETargets()
        {
            SpecialCase = IsMannedFive, RefineLogic = HasFiveKills
        };
        public static ETargets Manned10Kill = new ETargets()
        {
            SpecialCase = IsMannedTen, RefineLogic = HasTenKills
        };
        public static ETargets Manned15Kill = new ETargets()
        {
            SpecialCase = IsMannedFifteen, RefineLogic = HasFifteenKills
        };
        public static ETargets Manned20Kill = new ETargets()
        {
            SpecialCase = IsMannedTwenty, RefineLogic = HasTwentyKills
        };
        public static ETargets Manned25Kill = new ETargets()
        {
            SpecialCase = IsMannedTwentyFive, RefineLogic = HasTwentyFiveKills
        };
        public static ETargets Manned30Kill = new ETargets()
        {
            SpecialCase = IsMannedThirty, RefineLogic = HasThirtyKills
        };

        /// <summary>
        /// The only selector in the kill group that sets CheckValidSmart. The non-local variant
        /// below uses KillCountExcludingLocalOrder and leaves that flag unset.
        /// </summary>
        public static ETargets MannedHighestKills = new ETargets()
        {
            SpecialCase = IsMannedKills, RefineLogic = KillCountOrder, RefineToOne = true, CheckValidSmart = true
        };

        public static ETargets MannedHighestKillsNonLocalPlayer = new ETargets()
        {
            SpecialCase = IsMannedOthers, RefineLogic = KillCountExcludingLocalOrder, RefineToOne = true
        };

        /// <summary>
        /// Sets RefineToOne false explicitly alongside LastKillOrder.
        /// </summary>
        public static ETargets MannedLastKiller = new ETargets()
        {
            SpecialCase = IsMannedLastKill, RefineLogic = LastKillOrder, RefineToOne = false
        };

        /// <summary>
        /// Tower, CIRTower and RunnerTower are predicate-only. The lane selectors further down
        /// combine the faction tower predicates with MOBALane.
        /// </summary>
        public static ETargets Tower = new ETargets()
        {
            SpecialCase = IsMobaTower
        };
        public static ETargets CIRTower = new ETargets()
        {
            SpecialCase = IsCirMobaTower
        };
        public static ETargets RunnerTower = new ETargets()
        {
            SpecialCase = IsRunnersMobaTower
        };
        public static ETargets CIRDronebee = new ETargets()
        {
            SpecialCase = IsCirDronebee
        };
        public static ETargets RunnerDronebee = new ETargets()
        {
            SpecialCase = IsRunnersDronebee
        };
        /// <summary>
        /// The recent dronebee selectors use spawn-order scores. The dead ones below use
        /// death-order scores with CanTargetPendingRemoval.
        /// </summary>
        public static ETargets CIRDronebeeRecent = new ETargets()
        {
            SpecialCase = IsCirDronebee2, RefineLogic = CirDronebeeSpawnOrder
        };
        public static ETargets RunnerDronebeeRecent = new ETargets()
        {
            SpecialCase = IsRunnersDronebee2, RefineLogic = RunnersDronebeeSpawnOrder
        };
        public static ETargets CIRDronebeeRecentDead = new ETargets()
        {
            SpecialCase = IsCirDronebee3, RefineLogic = CirDronebeeDeathOrder, CanTargetPendingRemoval = true
        };
        public static ETargets RunnerDronebeeRecentDead = new ETargets()
        {
            SpecialCase = IsRunnersDronebee3, RefineLogic = RunnersDronebeeDeathOrder, CanTargetPendingRemoval = true
        };

        public static ETargets MOBAAttach = new ETargets()
        {
            SpecialCase = IsMobaAttachNode
        };
        public static ETargets MOBACollisions = new ETargets()
        {
            SpecialCase = IsMobaCollision
        };

        /// <summary>
        /// Scow, cruiser and gunboat selectors come as hull and owned-structure pairs per faction.
        /// CIRCruiser reuses IsCirSleek, and the cruiser structure selectors reuse the carrier
        /// structure predicates.
        /// </summary>
        public static ETargets RunnerScow = new ETargets()
        {
            SpecialCase = IsRunnersScow
        };
        public static ETargets CIRScow = new ETargets()
        {
            SpecialCase = IsCirScow
        };
        public static ETargets RunnerScowStructures = new ETargets()
        {
            SpecialCase = IsOwnedByRunnersScow
        };
        public static ETargets CIRScowStructures = new ETargets()
        {
            SpecialCase = IsOwnedByCirScow
        };
        public static ETargets RunnerCruiser = new ETargets()
        {
            SpecialCase = IsRunnersHeavy
        };
        public static ETargets CIRCruiser = new ETargets()
        {
            SpecialCase = IsCirSleek
        };
        public static ETargets RunnerCruiserStructures = new ETargets()
        {
            SpecialCase = IsOwnedByRunnersHeavy
        };
        public static ETargets CIRCruiserStructures = new ETargets()
        {
            SpecialCase = IsOwnedByCirSleek
        };
        public static ETargets RunnerGunboat = new ETargets()
        {
            SpecialCase = IsRunnersGunboat
        };
        public static ETargets CIRGunboat = new ETargets()
        {
            SpecialCase = IsCirGunboat
        };
        public static ETargets RunnerGunboatStructures = new ETargets()
        {
            SpecialCase = IsOwnedByRunnersGunboat
        };
        public static ETargets CIRGunboatStructures = new ETargets()
        {
            SpecialCase = IsOwnedByCirGunboat
        };
        /// <summary>
        /// Matches by entity ID alone, ID 4, and allows pending-removal entities.
        /// </summary>
        public static ETargets CenterCrate = new ETargets()
        {
            EntityIDs = new[] { (ushort)4 }, CanTargetPendingRemoval = true
        };
        /// <summary>
        /// Pairs the ID list {14, 15} with the 'runnerCrate' tag, and CIRCrate uses {16, 17} with
        /// 'cirCrate'. Neither sets RequiresAllFlags.
        /// </summary>
        public static ETargets RunnerCrate = new ETargets()
        {
            EntityIDs = new[] { (ushort)14, (ushort)15 }, TargetSpawn = "runnerCrate", CanTargetPendingRemoval = true
        };
        public static ETargets CIRCrate = new ETargets()
        {
            EntityIDs = new[] { (ushort)16, (ushort)17 }, TargetSpawn = "cirCrate", CanTargetPendingRemoval = true
        };
        /// <summary>
        /// Same IDs and tag as RunnerCrate plus GunboatSpawnOrder, without CanTargetPendingRemoval.
        /// CIRCrateRecent mirrors it with GunboatSpawnOrder2.
        /// </summary>
        public static ETargets RunnerCrateRecent = new ETargets()
        {
            EntityIDs = new[] { (ushort)14, (ushort)15 }, TargetSpawn = "runnerCrate", RefineLogic = GunboatSpawnOrder
        };
        public static ETargets CIRCrateRecent = new ETargets()
        {
            EntityIDs = new[] { (ushort)16, (ushort)17 }, TargetSpawn = "cirCrate", RefineLogic = GunboatSpawnOrder2
        };

        /// <summary>
        /// ID 17 also appears in CIRCrate's list; the two selectors differ in their tags, 'cirSage'
        /// and 'cirCrate'.
        /// </summary>
        public static ETargets CIRSage = new ETargets()
        {
            EntityIDs = new[] { (ushort)17 }, TargetSpawn = "cirSage"
        };

        public static ETargets RunnerSage = new ETargets()
        {
            EntityIDs = new[] { (ushort)7 }, TargetSpawn = "runnerSage"
        };

        /// <summary>
        /// Both tower-core dead selectors score with the same MobaTowerCoreDeathOrder member and
        /// allow pending-removal entities.
        /// </summary>
        public static ETargets CIRTowerCoreRecentDead = new ETargets()
        {
            SpecialCase = IsCirMobaTowerCore, RefineLogic = MobaTowerCoreDeathOrder, CanTargetPendingRemoval = true
        };

        /// <summary>
        /// Shares IsOwnedByCirMobaTower with CIRTowerStructureDead. The Runner side builds its
        /// equivalent inline below.
        /// </summary>
        public static ETargets CIRTowerStructuresNearDeadCore = new ETargets()
        {
            SpecialCase = IsOwnedByCirMobaTower
        };

        /// <summary>
        /// Inline tower-core test: the hull ID equals MobaTowerCore's and the faction is Runners.
        /// &amp;&amp; stops at a failed hull check, so Faction is read only for core hulls.
        /// </summary>
        public static ETargets RunnerTowerCoreRecentDead = new ETargets()
        {
            SpecialCase = e => e.GetHull().ID == HullManager.MobaTowerCore?.ID && e.Faction.Type == FactionType.Runners, RefineLogic = MobaTowerCoreDeathOrder, CanTargetPendingRemoval = true
        };

        /// <summary>
        /// UIDofOwner != 0 is tested first, and &amp;&amp; short-circuits, so an entity whose owner
        /// UID is 0 never reaches the ClientManager.EByID lookup. For the rest, the owner's hull
        /// must be MobaTower and the entity itself must be in the Runners faction.
        /// </summary>
        public static ETargets RunnerTowerStructuresNearDeadCore = new ETargets()
        {
            SpecialCase = e => e.UIDofOwner != 0 && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.Runners
        };

        /// <summary>
        /// Live entities score 0, and pending-removal ones score DeathTime(e), so the two kinds
        /// take separate values under the same selector.
        /// </summary>
        public static ETargets CIRTowerStructureDead = new ETargets()
        {
            SpecialCase = IsOwnedByCirMobaTower, RefineLogic = delegate(Entity e) { if (e.IsPendingRemoval() == false) return 0; else return DeathTime(e); }, CanTargetPendingRemoval = true
        };

        /// <summary>
        /// Matches CIR tower cores that are not pending removal, anchored on CIRTowerStructureDead
        /// with NearestMustBeLive set false. The anchor selector is built above, so it is not null
        /// here.
        /// </summary>
        public static ETargets CIRTowerCoreNearDeadStructure = new ETargets()
        {
            SpecialCase = e => IsCirMobaTowerCore(e) && !e.IsPendingRemoval(), GetNearestTo = CIRTowerStructureDead, NearestMustBeLive = false
        };

        /// <summary>
        /// Copies the delegate held by RunnerTowerStructuresNearDeadCore.SpecialCase at build time,
        /// so both share one instance. That selector must stay above, or reading its field would
        /// throw during type initialization.
        /// </summary>
        public static ETargets RunnerTowerStructureDead = new ETargets()
        {
            SpecialCase = RunnerTowerStructuresNearDeadCore.SpecialCase, RefineLogic = delegate(Entity e) { if (e.IsPendingRemoval() == false) return 0; else return DeathTime(e); }, CanTargetPendingRemoval = true
        };

        /// <summary>
        /// The lambda reads RunnerTowerCoreRecentDead.SpecialCase each time it runs, so it follows
        /// any reassignment of that field, unlike the copied delegate above. !e.IsPendingRemoval()
        /// then drops cores being removed.
        /// </summary>
        public static ETargets RunnerTowerCoreNearDeadStructure = new ETargets()
        {
            SpecialCase = e => RunnerTowerCoreRecentDead.SpecialCase(e) && !e.IsPendingRemoval(), GetNearestTo = RunnerTowerStructureDead, NearestMustBeLive = false
        };

        /// <summary>
        /// Both negations must hold. An attached non-super entity fails, and so does an unattached
        /// super entity; only entities that are neither pass.
        /// </summary>
        public static ETargets CIRNonAttachedNonSuper = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR }, SpecialCase = e => !e.IsAttached && !e.IsSuperEntity, RequiresAllFlags = true
        };

        public static ETargets RunnerNonAttachedNonSuper = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners }, SpecialCase = e => !e.IsAttached && !e.IsSuperEntity, RequiresAllFlags = true
        };

        /// <summary>
        /// Matches if either predicate holds; IsBull runs only when IsManagementBody returns false.
        /// </summary>
        public static ETargets MobaBoss = new ETargets()
        {
            SpecialCase = e => IsManagementBody(e) || IsBull(e)
        };

        public static ETargets LastCaretakerSpawn = new ETargets()
        {
            SpecialCase = IsBull, RefineLogic = BullOrder, RefineToOne = true
        };

        /// <summary>
        /// MOBALane(e) == 1 means Y above 625, half of the 1250 lane height. Y 625 is still lane 0
        /// because the test uses &lt;=, Y 626 is lane 1 and Y -700 is lane -1. A NaN Y fails the
        /// &lt;= test, and Math.Sign then throws ArithmeticException.
        /// </summary>
        public static ETargets BottomTowersCIR = new ETargets()
        {
            SpecialCase = e => IsCirMobaTower(e) && MOBALane(e) == 1
        };

        public static ETargets MiddleTowersCIR = new ETargets()
        {
            SpecialCase = e => IsCirMobaTower(e) && MOBALane(e) == 0
        };

        public static ETargets TopTowersCIR = new ETargets()
        {
            SpecialCase = e => IsCirMobaTower(e) && MOBALane(e) == -1
        };

        public static ETargets BottomTowersRunners = new ETargets()
        {
            SpecialCase = e => IsRunnersMobaTower(e) && MOBALane(e) == 1
        };

        public static ETargets MiddleTowersRunners = new ETargets()
        {
            SpecialCase = e => IsRunnersMobaTower(e) && MOBALane(e) == 0
        };

        public static ETargets TopTowersRunners = new ETargets()
        {
            SpecialCase = e => IsRunnersMobaTower(e) && MOBALane(e) == -1
        };

        /// <summary>
        /// Lane filters on outpost structures combine the tag, the faction and a lane predicate
        /// with RequiresAllFlags. The six variants cover two factions by three lanes.
        /// </summary>
        public static ETargets BottomOutpostStructuresCIR = new ETargets()
        {
            TargetSpawn = "outpost", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = e => MOBALane(e) == 1, RequiresAllFlags = true
        };

        public static ETargets MiddleOutpostStructuresCIR = new ETargets()
        {
            TargetSpawn = "outpost", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = e => MOBALane(e) == 0, RequiresAllFlags = true
        };

        public static ETargets TopOutpostStructuresCIR = new ETargets()
        {
            TargetSpawn = "outpost", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = e => MOBALane(e) == -1, RequiresAllFlags = true
        };

        public static ETargets BottomOutpostStructuresRunners = new ETargets()
        {
            TargetSpawn = "outpost", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = e => MOBALane(e) == 1, RequiresAllFlags = true
        };

        public static ETargets MiddleOutpostStructuresRunners = new ETargets()
        {
            TargetSpawn = "outpost", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = e => MOBALane(e) == 0, RequiresAllFlags = true
        };

        public static ETargets TopOutpostStructuresRunners = new ETargets()
        {
            TargetSpawn = "outpost", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = e => MOBALane(e) == -1, RequiresAllFlags = true
        };

        /// <summary>
        /// Front-tower lane selectors use the outpostSuper tag and set CheckValidSmart. The Living
        /// variants below drop that flag and add IsPendingRemoval() == false to the lane test
        /// instead.
        /// </summary>
        public static ETargets BottomFrontTowerCIR = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = e => MOBALane(e) == 1, RequiresAllFlags = true, CheckValidSmart = true
        };

        public static ETargets MiddleFrontTowerCIR = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = e => MOBALane(e) == 0, RequiresAllFlags = true, CheckValidSmart = true
        };

        public static ETargets TopFrontTowerCIR = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = e => MOBALane(e) == -1, RequiresAllFlags = true, CheckValidSmart = true
        };

        public static ETargets BottomFrontTowerRunners = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = e => MOBALane(e) == 1, RequiresAllFlags = true, CheckValidSmart = true
        };

        public static ETargets MiddleFrontTowerRunners = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = e => MOBALane(e) == 0, RequiresAllFlags = true, CheckValidSmart = true
        };

        public static ETargets TopFrontTowerRunners = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = e => MOBALane(e) == -1, RequiresAllFlags = true, CheckValidSmart = true
        };

        /// <summary>
        /// A CIR outpostSuper entity at Y 1000 that is pending removal fails this selector. Its
        /// lane test still holds, though, so it can pass BottomFrontTowerCIR, which has no removal
        /// check.
        /// </summary>
        public static ETargets BottomFrontTowerCIRLiving = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = e => MOBALane(e) == 1 && e.IsPendingRemoval() == false, RequiresAllFlags = true
        };

        public static ETargets MiddleFrontTowerCIRLiving = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = e => MOBALane(e) == 0 && e.IsPendingRemoval() == false, RequiresAllFlags = true
        };

        public static ETargets TopFrontTowerCIRLiving = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.CIR }, SpecialCase = e => MOBALane(e) == -1 && e.IsPendingRemoval() == false, RequiresAllFlags = true
        };

        public static ETargets BottomFrontTowerRunnersLiving = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = e => MOBALane(e) == 1 && e.IsPendingRemoval() == false, RequiresAllFlags = true
        };

        public static ETargets MiddleFrontTowerRunnersLiving = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = e => MOBALane(e) == 0 && e.IsPendingRemoval() == false, RequiresAllFlags = true
        };

        public static ETargets TopFrontTowerRunnersLiving = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.Runners }, SpecialCase = e => MOBALane(e) == -1 && e.IsPendingRemoval() == false, RequiresAllFlags = true
        };

        /// <summary>
        /// Carries the same initializer values as CIROutpost but is a separate instance. The next
        /// three All selectors likewise duplicate RunnerOutpost, CIROutpostStructures and
        /// RunnerOutpostStructures.
        /// </summary>
        public static ETargets AllCIROutposts = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.CIR }, RequiresAllFlags = true
        };

        public static ETargets AllRunnerOutposts = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.Runners }, RequiresAllFlags = true
        };

        public static ETargets AllCIROutpostStructures = new ETargets()
        {
            TargetSpawn = "outpost", Factions = new FactionType[] { FactionType.CIR }, RequiresAllFlags = true
        };

        public static ETargets AllRunnerOutpostStructures = new ETargets()
        {
            TargetSpawn = "outpost", Factions = new FactionType[] { FactionType.Runners }, RequiresAllFlags = true
        };

        /// <summary>
        /// Scores -1 when the local ship landed the last hit and 0 otherwise, reading
        /// ClientManager.LocalShip.UID on each call. With local UID 12, an entity whose
        /// LastHitterUID is 12 scores -1, and one last hit by UID 30 scores 0. The tag is
        /// outpostSuper.
        /// </summary>
        public static ETargets LastHitCIROutpostStructure = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.CIR }, RequiresAllFlags = true, RefineLogic = delegate(Entity e) { return e.LastHitterUID == ClientManager.LocalShip.UID ? -1 : 0; }
        };

        /// <summary>
        /// Runner mirror of the CIR last-hit selector, with the same two-value score.
        /// </summary>
        public static ETargets LastHitRunnerOutpostStructure = new ETargets()
        {
            TargetSpawn = "outpostSuper", Factions = new FactionType[] { FactionType.Runners }, RequiresAllFlags = true, RefineLogic = delegate(Entity e) { return e.LastHitterUID == ClientManager.LocalShip.UID ? -1 : 0; }
        };

        /// <summary>
        /// Hull-ID match against Base_LargeRepulsor; a null hull entry makes the right side null
        /// instead of throwing.
        /// </summary>
        public static ETargets BaseRepulsor = new ETargets()
        {
            SpecialCase = e => e.GetHull().ID == HullManager.Base_LargeRepulsor?.ID
        };
       
        public static ETargets TutMercury = new ETargets()
        {
            TargetSpawn = "tutMercury"
        };

        public static ETargets TutGhost = new ETargets()
        {
            TargetSpawn = "tutGhost"
        };

        public static ETargets TutStrata = new ETargets()
        {
            TargetSpawn = "tutStrata"
        };

        /// <summary>
        /// Needs exactly two beacon targets: for a scanner, Count 2 matches while 1 or 3 do not.
        /// &amp;&amp; skips BeaconTargetUIDS for entities that are not scanners.
        /// </summary>
        public static ETargets ScannerWithBeacons = new ETargets()
        {
            SpecialCase = e => IsScanner(e) && e.BeaconTargetUIDS.Count == 2
        };
    }
}
