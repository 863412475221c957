/*
 * Defines a catalogue of named, reusable entity filters, each a shared static ETargets instance
 * built once when the type is first initialised. Each instance holds a predicate on Entity,
 * optional faction, archetype, ID and group arrays, an ExcludeMatches flag, and links to other
 * instances through Exclude and GetNearestTo. Ranking options sit alongside these: a RefineLogic
 * scoring delegate with RefineThreshold and RefineToOne, and distance options for nearest-to
 * selection. Presets build on each other by reference, either through predicates that compare an
 * entity's SuperEntityAttach (or its parent's) with another preset, or through initializer links
 * that must point upward in the file. The three-part constructor can fill Types and Factions from
 * a string key, and explicit arrays passed to it take precedence.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Factions;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.EventSystem
{
    public partial class ETargets
    {
        /// <summary>
        /// Every preset's object initializer sets this label, but it does not always match the
        /// field name. WObjectsLeftOfHost carries "WObjectsLeft", CIRSuperEntity carries
        /// "CIRSuperEntities", and both Eagle5 and Eagle5TopRight carry "Eagle5". Anything that
        /// looks a preset up by Name must use the string stored here. The string-only constructor
        /// also writes this field, but an initializer that follows replaces that value.
        /// </summary>
        public string Name;

        /// <summary>
        /// Predicate over a single Entity, null by default. The three-part constructor assigns it
        /// unconditionally from its ConditionCheck parameter, so an instance built that way without
        /// the argument ends with null. The other two constructors never touch it. Predicates below
        /// guard ParentEntity or ManningEntity against null before reading through them; for
        /// example, RunnersNonRank5 tests ManningEntity != null before it reads Rank.
        /// </summary>
        public ConditionCheckDelegate<Entity> ConditionCheck=null;
        /// <summary>
        /// Links another ETargets as an exclusion. Presets set it only through an object
        /// initializer, as in Exclude = Host. Don't confuse it with the three-part constructor's
        /// bool parameter of the same name. That parameter sets ExcludeMatches instead, so new
        /// ETargets(Exclude: true) leaves this field null.
        /// </summary>
        public ETargets Exclude=null;
        /// <summary>
        /// Written only by the three-part constructor, from its bool Exclude argument. Host,
        /// FreeTurrets, RunnerCarrierTurrets and the NonHub base presets turn it on. Host sets
        /// nothing else, so its whole configuration is this flag plus its Name.
        /// </summary>
        public bool ExcludeMatches=false;
        /// <summary>
        /// Faction array, or null when none applies. The three-part constructor assigns it from
        /// factions first, may overwrite it in the replacement switch, and then puts the caller's
        /// array back if one was given. Presets pass either an entry of FactionManager.OFactions or
        /// a new one-element array.
        /// </summary>
        public FactionType[] Factions=null;
        /// <summary>
        /// Archetype array, such as { Archetype.Turret } for the turret presets. It is filled from
        /// the types argument or from the replacement switch. When both apply, the explicit
        /// argument wins because it is assigned last.
        /// </summary>
        public Archetype[] Types=null;
        /// <summary>
        /// The three-part constructor copies EntityIDs and Groups (below) straight from its
        /// entityIDs and groups arguments. No preset in this class passes either one, so both stay
        /// null on every static instance.
        /// </summary>
        public ushort[] EntityIDs=null;
        public byte[] Groups=null;

        /// <summary>
        /// False by default. It is enabled by TopObject, InvCoffin, the MannedNKill family,
        /// MannedHighestKills, MannedLastKiller, the LastHit outpost presets, and the tower and
        /// outpost-structure lane presets.
        /// </summary>
        public bool CheckValidSmart = false;

        /// <summary>
        /// False by default. The presets that turn it on are mostly the ones whose scores are
        /// negated Float values and whose names refer to dead or last-hit entities, plus Mugin,
        /// Valkaros and the lane tower presets.
        /// </summary>
        public bool CanTargetPendingRemoval = false;

        /// <summary>
        /// No preset sets SafeCheck, so every static instance keeps false.
        /// </summary>
        public bool SafeCheck = false;

        /// <summary>
        /// No preset sets CheckContains, so every static instance keeps false.
        /// </summary>
        public bool CheckContains = false;

        /// <summary>
        /// Anchor filter for nearest-to selection. Most presets that set it anchor on Host;
        /// SpotterNearestRunnerCarrier anchors on RunnerCarrierHull, and the NearDead presets
        /// anchor on the RecentDead and StructureDead presets. The link is assigned in an object
        /// initializer while the static fields are still being built in declaration order. The
        /// anchor must therefore be declared above the preset that names it, or it is read as null.
        /// </summary>
        public ETargets GetNearestTo =null;

        /// <summary>
        /// Scoring delegate that maps an Entity to a float. Presets flip the order by negating the
        /// score. WaveLeft scores -Position.X, so entities at X = 100 and X = -50 score -100 and
        /// 50, which is the reverse of the 100 and -50 that RunnersRightMost's plain Position.X
        /// gives.
        /// </summary>
        public ToFloatDelegate<Entity> RefineLogic =null;

        /// <summary>
        /// Set true by exactly nine presets: BossRecentlyDead, MannedRecentDead, Eagle5TopRight,
        /// RandomCoffin, InvCoffin, WaveHighestHP, CenterMostStraightTrack and the two LastHit
        /// outpost presets. All others keep false.
        /// </summary>
        public bool RefineToOne = false;

        /// <summary>
        /// Float, 0 by default. ScannerWithBeacons is the only preset with a non-zero value: 0.5f,
        /// paired with RefineLogic = e =&gt; e.Beacons. The MannedNKill presets set 0 explicitly,
        /// which equals the default.
        /// </summary>
        public float RefineThreshold = 0;

        /// <summary>
        /// No preset sets RandomizeOptions, so all static instances keep false.
        /// </summary>
        public bool RandomizeOptions=false;

        /// <summary>
        /// The field is a float but is initialised from int.MaxValue. Because a float cannot hold
        /// 2147483647 exactly, the stored value is 2147483648f. WaveMediumRange lowers it to 750
        /// and the four NearDead presets to 1000, each alongside a GetNearestTo anchor.
        /// </summary>
        public float DistanceThreshold = int.MaxValue;

        /// <summary>
        /// Defaults to true. Only the four NearDead presets set it false, and each of them anchors
        /// on a preset that has CanTargetPendingRemoval turned on.
        /// </summary>
        public bool NearestMustBeLive = true;



        /// <summary>
        /// The predicate returns true for every entity, and no faction, type or exclusion option is
        /// set, so this constant predicate is the only filter the instance carries.
        /// </summary>
        public static readonly ETargets All = new ETargets(ConditionCheck: e => true) { Name = "All" };
        /// <summary>
        /// Presets further down use Host as their Exclude link or nearest-to anchor, for example
        /// NonHostNonSuperEntityEnemy, SuperEntityNearestHost, NearestWave and RunnersNonHost. Host
        /// must therefore stay above them.
        /// </summary>
        public static readonly ETargets Host = new ETargets(Exclude: true) { Name = "Host" };
        /// <summary>
        /// The player presets from here to PlayerWithHighestDamageDealt share the predicate
        /// IsPlayerControlled. Apart from Players itself, they differ only in which value
        /// RefineLogic returns.
        /// </summary>
        public static readonly ETargets Players = new ETargets(ConditionCheck: e => e.IsPlayerControlled) { Name = "Players" };
        public static readonly ETargets PlayersRecent = new ETargets(ConditionCheck: e => e.IsPlayerControlled) { Name = "PlayersRecent", RefineLogic = e => e.Float };
        public static readonly ETargets PlayerWithHighestKills = new ETargets(ConditionCheck: e => e.IsPlayerControlled) { Name = "PlayerWithHighestKills", RefineLogic = e => e.Kills };
        /// <summary>
        /// Scores by the sum of five counters. A player with 3 Kills, 1 StructureKills, 2
        /// ObjectsDestroyed, 0 Heals and 450 DamageDealt scores 3+1+2+0+450 = 456. A counter with
        /// large values therefore outweighs small counts in the total.
        /// </summary>
        public static readonly ETargets PlayerAce = new ETargets(ConditionCheck: e => e.IsPlayerControlled) { Name = "PlayerAce", RefineLogic = e => e.Kills + e.StructureKills + e.ObjectsDestroyed + e.Heals + e.DamageDealt };
        public static readonly ETargets PlayerWithHighestStructuresDestroyed = new ETargets(ConditionCheck: e => e.IsPlayerControlled) { Name = "PlayerWithHighestStructuresDestroyed", RefineLogic = e => e.StructureKills };
        public static readonly ETargets PlayerWithHighestObjectsDestroyed = new ETargets(ConditionCheck: e => e.IsPlayerControlled) { Name = "PlayerWithHighestObjectsDestroyed", RefineLogic = e => e.ObjectsDestroyed };
        public static readonly ETargets PlayerWithHighestHealing = new ETargets(ConditionCheck: e => e.IsPlayerControlled) { Name = "PlayerWithHighestHealing", RefineLogic = e => e.Heals };
        public static readonly ETargets PlayerWithHighestDamageDealt = new ETargets(ConditionCheck: e => e.IsPlayerControlled) { Name = "PlayerWithHighestDamageDealt", RefineLogic = e => e.DamageDealt };
        /// <summary>
        /// The next four presets each require both IsLocalPlayerLike and a faction flag (IsCIR or
        /// IsRunners). The two Recent variants add Float as their score.
        /// </summary>
        public static readonly ETargets CIRPlayerLike = new ETargets(ConditionCheck: e => e.IsLocalPlayerLike && e.IsCIR) { Name = "CIRPlayerLike" };
        public static readonly ETargets RunnerPlayerLike = new ETargets(ConditionCheck: e => e.IsLocalPlayerLike && e.IsRunners) { Name = "RunnerPlayerLike" };
        public static readonly ETargets CIRPlayerLikeRecent = new ETargets(ConditionCheck: e => e.IsLocalPlayerLike && e.IsCIR) { Name = "CIRPlayerLikeRecent", RefineLogic = e => e.Float };
        public static readonly ETargets RunnerPlayerLikeRecent = new ETargets(ConditionCheck: e => e.IsLocalPlayerLike && e.IsRunners) { Name = "RunnerPlayerLikeRecent", RefineLogic = e => e.Float };
        /// <summary>
        /// A string argument binds to the string-only constructor, because the three-part
        /// constructor's first parameter is bool. The string goes into Name, and the initializer
        /// then replaces it. For string-built presets such as this one, Crate or Wave,
        /// ConditionCheck, Factions and Types therefore stay null; only fields named in the
        /// initializer, such as RefineLogic on WaveRecentlySpawned, are set.
        /// </summary>
        public static readonly ETargets Replacement = new ETargets("replacement") { Name = "Replacement" };
        public static readonly ETargets PlayerPets = new ETargets(ConditionCheck: e => e.IsPlayerPet) { Name = "Player Pets" };
        public static readonly ETargets PlayerPetRecentlySpawned = new ETargets(ConditionCheck: e => e.IsPlayerPet) { Name = "Player Pet Recently Spawned", RefineLogic = e => e.Float };
        /// <summary>
        /// LocalPlayer filters on IsLocalPlayerLike alone. NonLocalPlayerManned pairs the
        /// complementary flag IsNotLocalPlayerLike with IsManned.
        /// </summary>
        public static readonly ETargets LocalPlayer = new ETargets(ConditionCheck: e => e.IsLocalPlayerLike) { Name = "LocalPlayer" };
        public static readonly ETargets NonLocalPlayerManned = new ETargets(ConditionCheck: e => e.IsNotLocalPlayerLike && e.IsManned) { Name = "NonLocalPlayerManned" };
        /// <summary>
        /// NonHost and NonHostManned test the entity's own IsNotHost flag; they do not link to the
        /// Host preset through Exclude.
        /// </summary>
        public static readonly ETargets NonHost = new ETargets(ConditionCheck: e => e.IsNotHost) { Name = "NonHost" };
        public static readonly ETargets NonHostManned = new ETargets(ConditionCheck: e => e.IsNotHost && e.IsManned) { Name = "NonHostManned" };
        public static readonly ETargets NonSuperEntity = new ETargets(ConditionCheck: e => !e.IsSuperEntity) { Name = "NonSuperEntity" };
        /// <summary>
        /// This preset sets up two separate filters: the predicate !IsSuperEntity, and the Exclude
        /// link to Host. Host is declared above, so the link is non-null when this initializer
        /// runs.
        /// </summary>
        public static readonly ETargets NonHostNonSuperEntityEnemy = new ETargets(ConditionCheck: e => !e.IsSuperEntity) { Exclude = Host, Name = "NonHostNonSuperEntityEnemy" };
        public static readonly ETargets SuperEntity = new ETargets(ConditionCheck: e => e.IsSuperEntity) { Name = "SuperEntity" };
        /// <summary>
        /// Keeps the IsSuperEntity predicate and sets Host as its nearest-to anchor, with the
        /// default distance threshold and NearestMustBeLive left true.
        /// </summary>
        public static readonly ETargets SuperEntityNearestHost = new ETargets(ConditionCheck: e => e.IsSuperEntity) { GetNearestTo = Host, Name = "SuperEntityNearestHost" };
        /// <summary>
        /// Object and WObject test two different flags, IsObject and IsWObject, and the presets
        /// below choose between them.
        /// </summary>
        public static readonly ETargets Object = new ETargets(ConditionCheck: e => e.IsObject) { Name = "Object" };
        public static readonly ETargets WObject = new ETargets(ConditionCheck: e => e.IsWObject) { Name = "WObject" };
        /// <summary>
        /// The WObject presets from here to BottomObject share the IsWObject predicate and differ
        /// only in RefineLogic.
        /// </summary>
        public static readonly ETargets WObjectRecentlySpawned = new ETargets(ConditionCheck: e => e.IsWObject) { Name = "WObjectRecentlySpawned", RefineLogic = e => e.Float };
        public static readonly ETargets WObjectLeftMost = new ETargets(ConditionCheck: e => e.IsWObject) { Name = "WObjectLeftMost", RefineLogic = e => e.Position.X };
        /// <summary>
        /// Scores entities left of the host by their own X and all others by 0. With
        /// Entity.HostAcross.X = 200, entities at X = 150, 250 and -30 score 150, 0 and -30.
        /// Entity.HostAcross is read each time the delegate runs, not when the preset is built.
        /// </summary>
        public static readonly ETargets WObjectsLeftOfHost = new ETargets(ConditionCheck: e => e.IsWObject) { Name = "WObjectsLeft", RefineLogic = e => e.Position.X < Entity.HostAcross.X ? e.Position.X : 0 };
        /// <summary>
        /// Scores the vertical gap to Entity.HostAcross. With a host at Y = 100, an entity at Y =
        /// 40 or Y = 160 scores 60 either way, because of Math.Abs.
        /// </summary>
        public static readonly ETargets WObjectsVerticallyAway = new ETargets(ConditionCheck: e => e.IsWObject) { Name = "WObjectsVerticallyAway", RefineLogic = e => Math.Abs(e.Position.Y - Entity.HostAcross.Y) };
        public static readonly ETargets BottomObject = new ETargets(ConditionCheck: e => e.IsWObject) { Name = "BottomObject", RefineLogic = e => e.Position.Y };
        /// <summary>
        /// Unlike its neighbours, it tests IsObject rather than IsWObject. It scores by
        /// -Position.Y, so Y = 20 scores -20 and Y = -80 scores 80, the mirror of BottomObject's
        /// plain Position.Y.
        /// </summary>
        public static readonly ETargets TopObject = new ETargets(ConditionCheck: e => e.IsObject) { Name = "TopObject", CheckValidSmart=true, RefineLogic = e => -e.Position.Y };
        /// <summary>
        /// Links BottomObject as its exclusion. BottomObject is declared two lines above and so is
        /// already built when this initializer reads it.
        /// </summary>
        public static readonly ETargets NonBottomObject = new ETargets(ConditionCheck: e => e.IsWObject) { Exclude = BottomObject, Name = "NonBottomObject" };
        public static readonly ETargets NonObject = new ETargets(ConditionCheck: e => !e.IsObject) { Name = "Non-Object" };
        public static readonly ETargets Crate = new ETargets("crate") { Name = "Crate" };
        public static readonly ETargets PerliteCrate = new ETargets("perliteCrate") { Name = "PerliteCrate" };
        /// <summary>
        /// Of the string-built presets, Mugin is one of the few that also turns on
        /// CanTargetPendingRemoval.
        /// </summary>
        public static readonly ETargets Mugin = new ETargets("mugin") { Name = "Mugin", CanTargetPendingRemoval=true };
        public static readonly ETargets Zarix = new ETargets("zarix") { Name = "Zarix" };
        public static readonly ETargets KingKruegler = new ETargets("kingKruegler") { Name = "KingKruegler" };
        public static readonly ETargets Arena = new ETargets("arenaSuper") { Name = "Arena" };
        /// <summary>
        /// ArenaFrame, ArenaBooth and ArenaCamera share the same predicate and differ only in Name.
        /// The comparison with Arena sits inside the lambda, so Arena is read when the predicate
        /// runs, not while the statics are built. Predicates may therefore name presets declared
        /// later, as CIRShieldGenerator does with CIRLargeBase.
        /// </summary>
        public static readonly ETargets ArenaFrame = new ETargets(ConditionCheck: e => e.SuperEntityAttach == Arena) { Name = "Arena Frame" };
        public static readonly ETargets ArenaBooth = new ETargets(ConditionCheck: e => e.SuperEntityAttach == Arena) { Name = "ArenaBooth" };
        public static readonly ETargets ArenaCamera = new ETargets(ConditionCheck: e => e.SuperEntityAttach == Arena) { Name = "ArenaCamera" };
        public static readonly ETargets Wave = new ETargets("wave") { Name = "Wave" };
        public static readonly ETargets WaveRecentlySpawned = new ETargets("wave") { Name = "WaveRecentlySpawned", RefineLogic = e => e.Float };
        public static readonly ETargets Swarm = new ETargets("swarm") { Name = "Swarm" };
        public static readonly ETargets Boss = new ETargets("boss") { Name = "Boss" };
        public static readonly ETargets BossRecentlySpawned = new ETargets("boss") { Name = "BossRecentlySpawned", RefineLogic = e => e.Float };
        /// <summary>
        /// Scores by -Float and turns on both RefineToOne and CanTargetPendingRemoval. Entities
        /// with Float values 2 and 9 score -2 and -9, so the smaller Float gets the larger score.
        /// </summary>
        public static readonly ETargets BossRecentlyDead = new ETargets("boss") { RefineLogic = e => -e.Float, RefineToOne = true, CanTargetPendingRemoval = true, Name = "BossRecentlyDead" };
        /// <summary>
        /// Its only settings beyond Name are the Host anchor and the defaults, so no distance limit
        /// below 2147483648f applies. WaveMediumRange on the next lines sets one.
        /// </summary>
        public static readonly ETargets NearestWave = new ETargets("wave") { Name = "NearestWave", GetNearestTo = Host };
        public static readonly ETargets WaveLeft = new ETargets("wave") { Name = "WaveLeft", RefineLogic = e => -e.Position.X };
        /// <summary>
        /// Same anchor as NearestWave, with DistanceThreshold narrowed to 750.
        /// </summary>
        public static readonly ETargets WaveMediumRange = new ETargets("wave") { Name = "WaveMediumRange", GetNearestTo = Host, DistanceThreshold=750 };
        /// <summary>
        /// Scores by plain Float, like WaveRecentlySpawned, and also turns on
        /// CanTargetPendingRemoval.
        /// </summary>
        public static readonly ETargets WaveLastHit = new ETargets("wave") { Name = "WaveLastHit", RefineLogic = e => e.Float, CanTargetPendingRemoval = true };
        public static readonly ETargets Wingmen = new ETargets("wingmen") { Name = "Wingmen" };
        public static readonly ETargets Prospector = new ETargets("prospector") { Name = "Prospector" };
        public static readonly ETargets Solipso = new ETargets("solipso") { Name = "Solipso" };


        /// <summary>
        /// The Manned presets test only ManningEntity != null. MannedRecentDead mirrors
        /// BossRecentlyDead's options: negated Float, RefineToOne and CanTargetPendingRemoval.
        /// </summary>
        public static readonly ETargets Manned = new ETargets(ConditionCheck: e => e.ManningEntity != null) { Name = "Manned" };
        public static readonly ETargets MannedRecent = new ETargets(ConditionCheck: e => e.ManningEntity != null) { Name = "MannedRecent", RefineLogic = e => e.Float };
        public static readonly ETargets MannedRecentDead = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => -e.Float, RefineToOne = true, CanTargetPendingRemoval = true, Name = "MannedRecentDead" };
        /// <summary>
        /// Its factions array comes from FactionManager.OFactions indexed by FactionType.Runners.
        /// That lookup runs once, during this type's static initialisation. If it throws, the error
        /// surfaces as a TypeInitializationException on the first use of ETargets.
        /// </summary>
        public static readonly ETargets Runners = new ETargets(factions: FactionManager.OFactions[FactionType.Runners]) { Name = "Runners" };
        /// <summary>
        /// Filters only on !HasGroupOwner and scores by Float. It sets no faction array of its own.
        /// </summary>
        public static readonly ETargets RunnersNonOwnedRecent = new ETargets(ConditionCheck: e => !e.HasGroupOwner) { Name = "RunnersNonOwnedRecent", RefineLogic = e => e.Float };
        /// <summary>
        /// ManningEntity is null-checked before Rank is read. Rank 6 passes both this test and
        /// MannedRank5's &gt;= 5 test, whereas Rank 5 passes MannedRank5 only.
        /// </summary>
        public static readonly ETargets RunnersNonRank5 = new ETargets(ConditionCheck: e => e.ManningEntity != null && e.ManningEntity.Rank != 5) { Name = "RunnersNonRank5" };

        /// <summary>
        /// RunnersManned and RunnerPlayers filter on the manning entity alone. RunnerPlayers adds
        /// IsPlayerControlled, read from the manning entity rather than from the entity itself.
        /// </summary>
        public static readonly ETargets RunnersManned = new ETargets(ConditionCheck: e => e.ManningEntity!=null) { Name = "RunnersManned" };
        public static readonly ETargets RunnerPlayers = new ETargets(ConditionCheck: e => e.ManningEntity != null && e.ManningEntity.IsPlayerControlled) { Name = "RunnerPlayers" };
        /// <summary>
        /// Both presets take the same OFactions entry as Runners. RightMost scores by Position.X
        /// and RecentlySpawned by Float.
        /// </summary>
        public static readonly ETargets RunnersRightMost = new ETargets(factions: FactionManager.OFactions[FactionType.Runners]) { Name = "RunnersRightMost", RefineLogic = e => e.Position.X };
        public static readonly ETargets RunnersRecentlySpawned = new ETargets(factions: FactionManager.OFactions[FactionType.Runners]) { Name = "RunnersRecentlySpawned", RefineLogic = e => e.Float };
        
        /// <summary>
        /// Combines the Runners faction array with the Exclude link to Host.
        /// </summary>
        public static readonly ETargets RunnersNonHost = new ETargets(factions: FactionManager.OFactions[FactionType.Runners]) { Exclude = Host, Name = "RunnersNonHost" };
        public static readonly ETargets CIR = new ETargets(factions: FactionManager.OFactions[FactionType.CIR]) { Name = "CIR" };
        /// <summary>
        /// CIRManned is one of the three values in MannedEntitiesByFaction further down, so it must
        /// stay declared above that dictionary.
        /// </summary>
        public static readonly ETargets CIRManned = new ETargets(ConditionCheck: e => e.ManningEntity != null) { Name = "CIRManned" };
        /// <summary>
        /// The predicate requires a manning entity whose Aircraft.AI.LastEnemyAttacker is non-null.
        /// It also turns on CanTargetPendingRemoval and scores by Float.
        /// </summary>
        public static readonly ETargets CIRMannedLastHit = new ETargets(ConditionCheck: e => e.ManningEntity != null && e.ManningEntity.Aircraft.AI.LastEnemyAttacker != null) { RefineLogic = e => e.Float, CanTargetPendingRemoval = true, Name = "CIRMannedLastHit" };
        public static readonly ETargets CIRMannedMostRecentlySpawned = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => e.Float, Name = "CIRMannedMostRecentlySpawned" };
        public static readonly ETargets CIRPlayers = new ETargets(ConditionCheck: e => e.ManningEntity != null && e.ManningEntity.IsPlayerControlled) { Name = "CIRPlayers" };
        /// <summary>
        /// CIRRightMost scores by Position.X, and CIRMannedLeftMost (next line) by -Position.X. An
        /// entity at X = 300 scores 300 in the first and -300 in the second.
        /// </summary>
        public static readonly ETargets CIRRightMost = new ETargets(factions: FactionManager.OFactions[FactionType.CIR]) { RefineLogic = e => e.Position.X, Name = "CIRRightMost" };
        public static readonly ETargets CIRMannedLeftMost = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => -e.Position.X, Name = "CIRMannedLeftMost" };
        public static readonly ETargets FreeLancers = new ETargets(factions: FactionManager.OFactions[FactionType.FreeLancers]) { Name = "FreeLancers" };
        /// <summary>
        /// FreeLancersManned is another MannedEntitiesByFaction value. FreeLancersMannedRecent has
        /// the same predicate and adds Float as its score.
        /// </summary>
        public static readonly ETargets FreeLancersManned = new ETargets(ConditionCheck: e => e.ManningEntity != null) { Name = "FreeLancersManned" };
        public static readonly ETargets FreeLancersMannedRecent = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => e.Float, Name = "FreeLancersMannedRecent" };
        public static readonly ETargets MannedRank5 = new ETargets(ConditionCheck: e => e.ManningEntity != null && e.ManningEntity.Rank >= 5) { Name = "MannedRank5" };
        /// <summary>
        /// The same material test as the IsTetherPole delegate at the end of the field list,
        /// written out separately here as a predicate on an ETargets.
        /// </summary>
        public static readonly ETargets TetherPoles = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "tetherPoleSky") { Name = "TetherPoles" };
        public static readonly ETargets Neighbor = new ETargets("neighbor") { Name = "Neighbor" };
        public static readonly ETargets RunnerCarrier = new ETargets("carrierRunnersSuper") { Name = "RunnerCarrier" };
        /// <summary>
        /// Keeps entities attached to RunnerCarrier whose Material slot is not "white".
        /// NearestRunnerCarrier repeats this predicate and adds the Host anchor.
        /// </summary>
        public static readonly ETargets RunnerCarrierHull = new ETargets(ConditionCheck: e => e.SuperEntityAttach == RunnerCarrier && e.EntityID.ArchetypeSet[MetaIndex.Material] != "white") { Name = "RunnerCarrierHull" };
        public static readonly ETargets NearestRunnerCarrier = new ETargets(ConditionCheck: e => e.SuperEntityAttach == RunnerCarrier && e.EntityID.ArchetypeSet[MetaIndex.Material] != "white") { Name = "NearestRunnerCarrier", GetNearestTo = Host };
        public static readonly ETargets RunnerCarrierStructures = new ETargets("carrierRunners") { Name = "RunnerCarrierStructures" };
        /// <summary>
        /// entityType is read only inside the replacement switch, and replacement is left false
        /// here. The string "carrierRunners" therefore reaches no field, and the instance holds
        /// just ExcludeMatches = true and the parent predicate. The same holds for every other call
        /// below that passes entityType without replacement.
        /// </summary>
        public static readonly ETargets RunnerCarrierTurrets = new ETargets(Exclude: true, entityType: "carrierRunners", ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerCarrier) { Name = "RunnerCarrierTurrets" };
        /// <summary>
        /// Passes a new one-element Runners array instead of the OFactions entry, with
        /// ExcludeMatches on and a predicate on AttachController.
        /// </summary>
        public static readonly ETargets RunnerSuperEntity = new ETargets(Exclude: true, factions: new FactionType[] { FactionType.Runners }, ConditionCheck: e => e.AttachController != null) { Name = "RunnerSuperEntity" };
        public static readonly ETargets CIRCarrier = new ETargets("carrierCIRSuper") { Name = "CIRCarrier" };
        /// <summary>
        /// Mirrors RunnerCarrierHull for CIRCarrier, excluding the "white" material in the same
        /// way.
        /// </summary>
        public static readonly ETargets CIRCarrierHull = new ETargets(ConditionCheck: e => e.SuperEntityAttach == CIRCarrier && e.EntityID.ArchetypeSet[MetaIndex.Material] != "white") { Name = "CIRCarrierHull" };
        public static readonly ETargets CIRCarrierStructures = new ETargets("carrierCIR") { Name = "CIRCarrierStructures" };
        public static readonly ETargets CIRCarrierShieldGen = new ETargets(Exclude: true, entityType: "carrierCIR", ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRCarrier) { Name = "CIRCarrierShieldGen" };
        public static readonly ETargets CIROutpost = new ETargets("outpostCIRSuper") { Name = "CIROutpost" };
        public static readonly ETargets CIROutpostStructures = new ETargets("outpostCIR") { Name = "CIROutpostStructures" };
        /// <summary>
        /// Tests two flags on the entity, IsCIR and IsSuperEntity. Its Name is "CIRSuperEntities",
        /// not the field name.
        /// </summary>
        public static readonly ETargets CIRSuperEntity = new ETargets(ConditionCheck: e => e.IsCIR && e.IsSuperEntity) { Name = "CIRSuperEntities" };
        public static readonly ETargets RunnerOutpost = new ETargets("outpostRunnersSuper") { Name = "RunnerOutpost" };
        public static readonly ETargets RunnerOutpostStructures = new ETargets("outpostRunners") { Name = "RunnerOutpostStructures" };
        /// <summary>
        /// Accepts entities attached to either outpost preset. This is an OR, so an entity attached
        /// to RunnerOutpost passes even when it is not attached to CIROutpost.
        /// </summary>
        public static readonly ETargets HogTurrets = new ETargets(ConditionCheck: e => e.SuperEntityAttach == CIROutpost || e.SuperEntityAttach == RunnerOutpost) { Name = "HogTurrets" };
        /// <summary>
        /// Scow and NearestScow share the parent test against RunnerOutpost. Only NearestScow adds
        /// the Host anchor.
        /// </summary>
        public static readonly ETargets Scow = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerOutpost) { Name = "Scow" };
        public static readonly ETargets NearestScow = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerOutpost) { Name = "NearestScow", GetNearestTo = Host };
        public static readonly ETargets Scow1 = new ETargets("scow1Super") { Name = "Scow1" };
        public static readonly ETargets Scow2 = new ETargets("scow2Super") { Name = "Scow2" };
        /// <summary>
        /// Compares EntityID directly with a value from EntityID.EntityFactory rather than reading
        /// an ArchetypeSet slot. SixR, SevenR and the eatery presets further down follow the same
        /// pattern.
        /// </summary>
        public static readonly ETargets EscapeCapsule = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.EscapeCapsule) { Name = "EscapeCapsule" };
        public static readonly ETargets Outskirts = new ETargets("outskirtsSuper") { Name = "Outskirts" };
        /// <summary>
        /// Like RunnerCarrierTurrets, it has ExcludeMatches on and an entityType that is never
        /// read. It adds the Host anchor on top.
        /// </summary>
        public static readonly ETargets NearestOutskirtTrailer = new ETargets(Exclude: true, entityType: "outskirts", ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == Outskirts) { Name = "NearestOutskirtTrailer", GetNearestTo = Host };
        public static readonly ETargets SaturnWheelSign = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "saturnwheelsign") { Name = "SaturnWheelSign" };
        public static readonly ETargets Centrian = new ETargets("centrian") { Name = "Centrian" };
        public static readonly ETargets Sparky = new ETargets("sparky") { Name = "Sparky" };
        public static readonly ETargets SparkyHouse = new ETargets("sparkyHouseSuper") { Name = "SparkyHouse" };
        public static readonly ETargets SparkyOwner = new ETargets("sparkyOwner") { Name = "SparkyOwner" };
        public static readonly ETargets Spiro = new ETargets("spiro") {  Name = "Spiro" };
        public static readonly ETargets SpiroHouse = new ETargets("spiroHouseSuper") {  Name = "SpiroHouse" };
        public static readonly ETargets SpiroOwner = new ETargets("spiroOwner") { Name = "SpiroOwner" };
        public static readonly ETargets Spike = new ETargets("spike") {  Name = "Spike" };
        public static readonly ETargets SpikeHouse = new ETargets("spikeHouseSuper") {  Name = "SpikeHouse" };
        public static readonly ETargets SpikeOwner = new ETargets("spikeOwner") {  Name = "SpikeOwner" };
        /// <summary>
        /// The turret presets filter by the Types array { Archetype.Turret } passed through the
        /// types argument. TurretsLeftMost scores by -Position.X.
        /// </summary>
        public static readonly ETargets Turrets = new ETargets(types: new Archetype[] { Archetype.Turret }) { Name = "Turrets" };
        public static readonly ETargets TurretsLeftMost = new ETargets(types: new Archetype[] { Archetype.Turret }) { Name = "TurretsLeftMost", RefineLogic = e => -e.Position.X };
        /// <summary>
        /// ExcludeMatches is on, with the manned predicate and the Turret type array.
        /// NearestFreeTurret two lines down repeats this and adds the Host anchor.
        /// </summary>
        public static readonly ETargets FreeTurrets = new ETargets(Exclude: true, ConditionCheck: e => e.ManningEntity != null, types: new Archetype[] { Archetype.Turret }) { Name = "FreeTurrets" };
        /// <summary>
        /// The only turret preset that also passes a faction array, a new one-element Runners
        /// array.
        /// </summary>
        public static readonly ETargets FreeTurretsRunner = new ETargets(Exclude: true, ConditionCheck: e => e.ManningEntity != null, factions: new FactionType[] { FactionType.Runners }, types: new Archetype[] { Archetype.Turret }) { Name = "FreeTurretsRunner" };
        public static readonly ETargets NearestFreeTurret = new ETargets(Exclude: true, ConditionCheck: e => e.ManningEntity != null, types: new Archetype[] { Archetype.Turret }) { Name = "NearestFreeTurret", GetNearestTo = Host };
        public static readonly ETargets NearestTurret = new ETargets(types: new Archetype[] { Archetype.Turret }) { Name = "NearestTurret", GetNearestTo = Host };
        /// <summary>
        /// TrashLevelPiece and NearestTrashLevelPiece share the material test. The second adds the
        /// Host anchor.
        /// </summary>
        public static readonly ETargets TrashLevelPiece = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "trash") { Name = "TrashLevelPiece" };
        public static readonly ETargets NearestTrashLevelPiece = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "trash") { Name = "NearestTrashLevelPiece", GetNearestTo = Host };
        public static readonly ETargets Fighter = new ETargets(types: new Archetype[] { Archetype.Fighter }) { Name = "Fighter" };
        /// <summary>
        /// Filters on Archetype.Arsenal as the single allowed type.
        /// </summary>
        public static readonly ETargets Arsenal = new ETargets(types: new Archetype[] { Archetype.Arsenal }) { Name = "Arsenal" };
        /// <summary>
        /// Each of these archetype presets passes a single-entry types array and sets nothing else.
        /// </summary>
        public static readonly ETargets Caster = new ETargets(types: new Archetype[] { Archetype.Caster }) { Name = "Caster" };
        public static readonly ETargets Grappler = new ETargets(types: new Archetype[] { Archetype.Grappler }) { Name = "Grappler" };
        public static readonly ETargets Rogue = new ETargets(types: new Archetype[] { Archetype.Rogue }) { Name = "Rogue" };
        public static readonly ETargets RaceStart = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "raceStart") { Name = "RaceStart" };
        public static readonly ETargets Racer = new ETargets("racer") { Name = "Racer" };
        public static readonly ETargets Rube = new ETargets("rube") { Name = "Rube" };
        public static readonly ETargets Brungler = new ETargets("brungler") { Name = "Brungler" };
        public static readonly ETargets Zapdose = new ETargets("zapdose") { Name = "Zapdose" };
        public static readonly ETargets Enkidu = new ETargets("enkidu") { Name = "Enkidu" };
        public static readonly ETargets Escort = new ETargets("escort") { Name = "Escort" };
        /// <summary>
        /// The escort presets are string-built, so only their initializer fields apply: the Host
        /// anchor for EscortNearest and Float scoring for EscortRecentlySpawned.
        /// </summary>
        public static readonly ETargets EscortNearest = new ETargets("escort") { GetNearestTo = Host, Name = "EscortNearest" };
        public static readonly ETargets EscortRecentlySpawned = new ETargets("escort") { RefineLogic = e => e.Float, Name = "EscortRecentlySpawned" };
        public static readonly ETargets TopCarrier = new ETargets("topCarrierSuper") { Name = "TopCarrier" };
        public static readonly ETargets BottomCarrier = new ETargets("bottomCarrierSuper") { Name = "BottomCarrier" };
        /// <summary>
        /// The three carrier presets share a predicate requiring IsTopCarrier or IsBottomCarrier
        /// and a Material slot other than "white". They differ in scoring: none, Float, or -Float.
        /// </summary>
        public static readonly ETargets AllCarriers = new ETargets(ConditionCheck: e => (e.IsTopCarrier || e.IsBottomCarrier) && e.EntityID.ArchetypeSet[MetaIndex.Material] != "white") { Name = "AllCarriers" };
        public static readonly ETargets CarrierRecentlySpawned = new ETargets(ConditionCheck: e => (e.IsTopCarrier || e.IsBottomCarrier) && e.EntityID.ArchetypeSet[MetaIndex.Material] != "white") { RefineLogic = e => e.Float, Name = "CarrierRecentlySpawned" };
        public static readonly ETargets CarrierOld = new ETargets(ConditionCheck: e => (e.IsTopCarrier || e.IsBottomCarrier) && e.EntityID.ArchetypeSet[MetaIndex.Material] != "white") { RefineLogic = e => -e.Float, Name = "CarrierOld", };
        /// <summary>
        /// Accepts any of five structure flags, joined by OR, and applies no material test.
        /// </summary>
        public static readonly ETargets AllStructures = new ETargets(ConditionCheck: e => e.IsTopCarrier || e.IsBottomCarrier || e.IsTriBase || e.IsLargeBase || e.IsOutpost) { Name = "AllStructures"};
        /// <summary>
        /// Tests only IsCIR on the entity.
        /// </summary>
        public static readonly ETargets CIRStructures = new ETargets(ConditionCheck: e => e.IsCIR) { Name = "CIRStructures" };
        public static readonly ETargets CIRTriBase = new ETargets("triBaseCIRSuper") { Name = "CIRTriBase" };
        public static readonly ETargets CIRTriBaseStructures = new ETargets("triBaseCIR") { Name = "CIRTriBaseStructures" };
        /// <summary>
        /// ExcludeMatches is on with the CIRTriBase parent test. As at RunnerCarrierTurrets, the
        /// entityType string is not stored.
        /// </summary>
        public static readonly ETargets CIRTriBaseStructuresNonHub = new ETargets(Exclude: true, entityType: "triBaseCIR", ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRTriBase) { Name = "CIRTriBaseStructuresNonHub" };
        public static readonly ETargets CIRTriBaseHub = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRTriBase) { Name = "CIRTriBaseHub" };
        /// <summary>
        /// North scores by Position.Y and South by -Position.Y, over the same hub predicate. A hub
        /// at Y = 120 scores 120 and -120 respectively.
        /// </summary>
        public static readonly ETargets CIRTriBaseHubNorth = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRTriBase) { RefineLogic = e => e.Position.Y, Name = "CIRTriBaseHubNorth" };
        public static readonly ETargets CIRTriBaseHubSouth = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRTriBase) { RefineLogic = e => -e.Position.Y, Name = "CIRTriBaseHubSouth" };
        /// <summary>
        /// The lambda names CIRLargeBase, which is declared on the next line. That works because
        /// the field is read only when the predicate runs, after all statics exist.
        /// </summary>
        public static readonly ETargets CIRShieldGenerator = new ETargets(ConditionCheck: e => e.ParentEntity != null && (e.ParentEntity.SuperEntityAttach == CIRTriBase || e.ParentEntity.SuperEntityAttach==CIRLargeBase)) { Name = "CIRShieldGenerator" };
        public static readonly ETargets CIRLargeBase = new ETargets("largeBaseCIRSuper") { Name = "CIRLargeBase" };
        public static readonly ETargets CIRLargeBaseStructures = new ETargets("largeBaseCIR") { Name = "CIRLargeBaseStructures" };
        public static readonly ETargets CIRLargeBaseStructuresNonHub = new ETargets(Exclude: true, entityType: "largeBaseCIR", ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRLargeBase) { Name = "CIRLargeBaseStructuresNonHub" };
        public static readonly ETargets CIRLargeBaseHub = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRLargeBase) { Name = "CIRLargeBaseHub" };
        /// <summary>
        /// Combines ExcludeMatches, the Runners OFactions array and a predicate requiring a CIR
        /// parent entity.
        /// </summary>
        public static readonly ETargets RunnerUtilityScanner = new ETargets(Exclude: true, factions: FactionManager.OFactions[FactionType.Runners], ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.IsCIR) { Name = "RunnerUtilityScanner" };
        public static readonly ETargets RunnerCarrierShieldGen = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerCarrier) { Name = "RunnerCarrierShieldGen" };
        /// <summary>
        /// Like CIRShieldGenerator, it refers to RunnerTriBase and RunnerLargeBase, which are
        /// declared below it, and is safe only because the references are inside the lambda.
        /// </summary>
        public static readonly ETargets RunnerShieldGenerator = new ETargets(ConditionCheck: e => e.ParentEntity != null && (e.ParentEntity.SuperEntityAttach == RunnerTriBase || e.ParentEntity.SuperEntityAttach == RunnerLargeBase)) { Name = "RunnerShieldGenerator" };
        public static readonly ETargets RunnerTriBase = new ETargets("triBaseRunnersSuper") { Name = "RunnerTriBase" };
        public static readonly ETargets RunnerTriBaseStructures = new ETargets("triBaseRunners") { Name = "RunnerTriBaseStructures" };
        public static readonly ETargets RunnerTriBaseStructuresNonHub = new ETargets(Exclude: true, entityType: "triBaseRunners", ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerTriBase) { Name = "RunnerTriBaseStructuresNonHub" };
        public static readonly ETargets RunnerTriBaseHub = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerTriBase) { Name = "RunnerTriBaseHub" };
        public static readonly ETargets RunnerLargeBase = new ETargets("largeBaseRunnersSuper") { Name = "RunnerLargeBase" };
        public static readonly ETargets RunnerLargeBaseStructures = new ETargets("largeBaseRunners") { Name = "RunnerLargeBaseStructures" };
        public static readonly ETargets RunnerLargeBaseStructuresNonHub = new ETargets(Exclude: true, entityType: "largeBaseRunners", ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerLargeBase) { Name = "RunnerLargeBaseStructuresNonHub" };
        public static readonly ETargets RunnerLargeBaseHub = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerLargeBase) { Name = "RunnerLargeBaseHub" };
        /// <summary>
        /// Shares its predicate exactly with RunnerLargeBaseHub on the line above; only Name
        /// differs.
        /// </summary>
        public static readonly ETargets RunnerPlexCapicitor = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerLargeBase) { Name = "RunnerPlexCapicitor" };
        /// <summary>
        /// Accepts parents attached to either large base, Runners or CIR.
        /// </summary>
        public static readonly ETargets LargeBaseHub = new ETargets(ConditionCheck: e => e.ParentEntity!=null && (e.ParentEntity.SuperEntityAttach == RunnerLargeBase || e.ParentEntity.SuperEntityAttach == CIRLargeBase)) { Name = "LargeBaseHub" };
        public static readonly ETargets Messenger = new ETargets("messenger") { Name = "Messenger" };
        public static readonly ETargets PawPaw = new ETargets("pawpaw") { Name = "PawPaw" };
        public static readonly ETargets Pipework = new ETargets("pipework") { Name = "Pipework" };
        public static readonly ETargets MiningRigs = new ETargets("miningRigs") { Name = "MiningRigs" };
        /// <summary>
        /// Tests the Material slot for "decoyProjector". The other material-based presets use the
        /// same ArchetypeSet[MetaIndex.Material] lookup.
        /// </summary>
        public static readonly ETargets DecoyProjector = new ETargets(ConditionCheck: e=>e.EntityID.ArchetypeSet[MetaIndex.Material] == "decoyProjector") { Name = "DecoyProjector" };
        public static readonly ETargets Scanner = new ETargets("scanner") { Name = "Scanner" };
        public static readonly ETargets Rizzo = new ETargets("rizzo") { Name = "Rizzo" };
        public static readonly ETargets Spotter = new ETargets("spotter") { Name = "Spotter" };
        /// <summary>
        /// Anchors on RunnerCarrierHull, which is declared far above, so the link is non-null when
        /// this initializer runs.
        /// </summary>
        public static readonly ETargets SpotterNearestRunnerCarrier = new ETargets("spotter") { GetNearestTo = RunnerCarrierHull, Name = "SpotterNearestRunnerCarrier" };
        public static readonly ETargets RostrumShield = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "rostrumShield") { Name = "RostrumShield" };
        public static readonly ETargets Middlemen = new ETargets("middlemen") { Name = "Middlemen" };
        public static readonly ETargets Ambush = new ETargets("ambush") { Name = "Ambush" };
        public static readonly ETargets AsteroidLevelPiece = new ETargets("asteroidLevelSuper") { Name = "AsteroidLevelPiece" };
        public static readonly ETargets TrailerLevelPiece = new ETargets("trailerLevelSuper") { Name = "TrailerLevelPiece" };
        public static readonly ETargets Asteroid = new ETargets("asteroid") { Name = "Asteroid" };
        public static readonly ETargets SparseAsteroidPiece = new ETargets("sparseSuper") { Name = "SparseAsteroidPiece" };
        public static readonly ETargets DenseAsteroidPiece = new ETargets("denseSuper") { Name = "DenseAsteroidPiece" };
        public static readonly ETargets CityPiece = new ETargets("citySuper") { Name = "CityPiece" };
        public static readonly ETargets Hermit = new ETargets("hermit") { Name = "Hermit" };
        public static readonly ETargets Comet = new ETargets("comet") { Name = "Comet" };
        public static readonly ETargets Topa = new ETargets("topa") { Name = "Topa" };
        public static readonly ETargets SixR = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.SixR) { Name = "SixR" };
        public static readonly ETargets SevenR = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.SevenR) { Name = "SevenR" };
        /// <summary>
        /// Same identity test as SevenR, scored by -Position.X. SkwellBurgerLeft below follows the
        /// same pattern.
        /// </summary>
        public static readonly ETargets SevenRLeft = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.SevenR) { RefineLogic = e => -e.Position.X, Name = "SevenRLeft" };
        public static readonly ETargets Pupuseria = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.Pupuseria) { Name = "Pupuseria" };
        public static readonly ETargets Saltines = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.Saltines) { Name = "Saltines" };
        public static readonly ETargets SkwellBurger = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.SkwellBurger) { Name = "SkwellBurger" };
        public static readonly ETargets SkwellBurgerLeft = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.SkwellBurger) { RefineLogic = e => -e.Position.X, Name = "SkwellBurgerLeft" };
        public static readonly ETargets Muckees = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.Muckees) { Name = "Muckees" };
        public static readonly ETargets DvorakMain = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.DvorakMain) { Name = "DvorakMain" };
        public static readonly ETargets DvorakRep = new ETargets("dvorakRep") { Name = "DvorakRep" };
        public static readonly ETargets Jeffy = new ETargets("jeffy") { Name = "Jeffy" };
        public static readonly ETargets SpawnatronCIR = new ETargets("spawnatronCIRSuper") { Name = "SpawnatronCIR" };
        public static readonly ETargets SpawnatronRunners = new ETargets("spawnatronRunnersSuper") { Name = "SpawnatronRunners" };
        public static readonly ETargets BreakoutBase = new ETargets("breakoutBase") { Name = "BreakoutBase" };
        public static readonly ETargets BreakoutPuck = new ETargets("puck") { Name = "BreakoutPuck" };
        public static readonly ETargets BreakoutDanglers = new ETargets("danglers") { Name = "BreakoutDanglers" };
        /// <summary>
        /// AsteroidChaser requires ExpirationProcedure.Kill, and AllButAsteroidChaser requires any
        /// other procedure; both also need IsRunners, IsObject and EntityID.IsEntity. A Runners
        /// object entity with procedure Kill passes the first predicate and fails the second.
        /// </summary>
        public static readonly ETargets AsteroidChaser = new ETargets(ConditionCheck: e => e.ExpirationProcedure == ExpirationProcedure.Kill && e.IsRunners && e.IsObject && e.EntityID.IsEntity) { Name = "AsteroidChaser" };
        /// <summary>
        /// Besides its own predicate, it links AsteroidChaser (declared on the line above) as its
        /// Exclude filter.
        /// </summary>
        public static readonly ETargets AllButAsteroidChaser = new ETargets(ConditionCheck: e => e.ExpirationProcedure != ExpirationProcedure.Kill && e.IsRunners && e.IsObject && e.EntityID.IsEntity) { Exclude = AsteroidChaser, Name = "AllButAsteroidChaser" };
        /// <summary>
        /// Reads the Shell slot of ArchetypeSet, and RostrumPuck reads the Captain slot. In both,
        /// EntityID.IsEntity is tested first and the &amp;&amp; stops evaluation when it is false.
        /// </summary>
        public static readonly ETargets AsteroidNova = new ETargets(ConditionCheck: e => e.EntityID.IsEntity && e.EntityID.ArchetypeSet[MetaIndex.Shell] == "asterNova") { Name = "AsteroidNova" };
        public static readonly ETargets RostrumPuck = new ETargets(ConditionCheck: e => e.EntityID.IsEntity && e.EntityID.ArchetypeSet[MetaIndex.Captain] == "rostrumPuck") { Name = "RostrumPuck" };
        public static readonly ETargets Node = new ETargets("node") { Name = "Node" };
        /// <summary>
        /// Filters only on the entity's IsSurgeParticle flag.
        /// </summary>
        public static readonly ETargets SurgeParticle = new ETargets(ConditionCheck: e => e.IsSurgeParticle) { Name = "SurgeParticle" };
        /// <summary>
        /// Maps each of three factions to its Manned preset and compares keys with
        /// FactionTypeEqualityComparer.Default. Looking up any other FactionType through the
        /// indexer throws KeyNotFoundException, whereas TryGetValue returns false. The three values
        /// are declared above, so none is null here.
        /// </summary>
        public static readonly Dictionary<FactionType, ETargets> MannedEntitiesByFaction = new Dictionary<FactionType, ETargets>(FactionTypeEqualityComparer.Default) { { FactionType.Runners, ETargets.RunnersManned }, { FactionType.CIR, ETargets.CIRManned }, { FactionType.FreeLancers, ETargets.FreeLancersManned } };
        public static readonly ETargets Nyrceff = new ETargets("nyrceff") { Name = "Nyrceff" };
        public static readonly ETargets NyrceffRecentlySpawned = new ETargets("nyrceff") { RefineLogic = e => e.Float, Name = "NyrceffRecentlySpawned" };
        /// <summary>
        /// String-built like Nyrceff; the only setting beyond Name is the Host anchor.
        /// </summary>
        public static readonly ETargets NearestNyrceff = new ETargets("nyrceff") { GetNearestTo = Host, Name = "NearestNyrceff" };
        public static readonly ETargets Sage = new ETargets("sage") { Name = "Sage" };
        /// <summary>
        /// Tests the Shell slot for "bus". As with every other predicate here, only the stored
        /// string is compared, not Name.
        /// </summary>
        public static readonly ETargets Churchill = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Shell] == "bus") { Name = "Churchill" };
        public static readonly ETargets Stygil = new ETargets("stygil") { Name = "Stygil" };
        public static readonly ETargets Hapty = new ETargets("hapty") { Name = "Hapty" };
        public static readonly ETargets TrenchPiece = new ETargets("trenchRunRunnersSuper") { Name = "TrenchPiece" };
        public static readonly ETargets TrenchStart = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Shell] == "trenchStart") { Name = "TrenchStart" };
        public static readonly ETargets Vault = new ETargets("vault") { Name = "Vault" };
        /// <summary>
        /// Eagle5 tests the parent's EntityID, whereas Management further down tests the entity's
        /// own EntityID against the same OutpostFreeLance value.
        /// </summary>
        public static readonly ETargets Eagle5 = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.EntityID == EntityID.EntityFactory.OutpostFreeLance) { Name = "Eagle5" };
        /// <summary>
        /// Scores by Position.Y + Position.X with RefineToOne. An entity at X = 100, Y = 50 scores
        /// 150, and one at X = -20, Y = 300 scores 280. Its Name duplicates Eagle5's.
        /// </summary>
        public static readonly ETargets Eagle5TopRight = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.EntityID == EntityID.EntityFactory.OutpostFreeLance) { RefineLogic = e => e.Position.Y + e.Position.X, RefineToOne = true, Name = "Eagle5" };
        public static readonly ETargets NearestFactory = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.EntityID == EntityID.EntityFactory.OutpostFreeLance) { Name = "NearestFactory", GetNearestTo = Host };
        public static readonly ETargets Management = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.OutpostFreeLance) { Name = "Management" };
        /// <summary>
        /// Keeps entities attached to Management, the preset built on the line above.
        /// </summary>
        public static readonly ETargets ManagementHead = new ETargets(ConditionCheck: e => e.SuperEntityAttach == Management) { Name = "Management Head" };
        public static readonly ETargets ManagementStructures = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == Management) { Name = "ManagementStructures" };
        /// <summary>
        /// MegaTurret shares its predicate exactly with ManagementStructures.
        /// MegaTurretRecentlySpawned adds Float scoring.
        /// </summary>
        public static readonly ETargets MegaTurret = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach==Management)  { Name = "MegaTurret" };
        public static readonly ETargets MegaTurretRecentlySpawned = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == Management) { RefineLogic = e => e.Float, Name = "MegaTurret RecentSpawn" };
        public static readonly ETargets Coffin = new ETargets("coffin") { Name = "Coffin" };
        /// <summary>
        /// Scores by the first Hue element, with RefineToOne.
        /// </summary>
        public static readonly ETargets RandomCoffin = new ETargets("coffin") { RefineLogic = e => e.Hue[0], RefineToOne = true, Name = "Random Coffin" };
        /// <summary>
        /// Scores by -IsAlive with RefineToOne and CheckValidSmart on.
        /// </summary>
        public static readonly ETargets InvCoffin = new ETargets("coffin") { RefineLogic = e => -e.IsAlive, RefineToOne = true, CheckValidSmart=true, Name = "Inv Coffin" };
        public static readonly ETargets Tomb = new ETargets("tomb") { Name = "Tomb" };
        public static readonly ETargets BigTop = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Shell] == "bigTop") { Name = "BigTop" };
        public static readonly ETargets Waypoints = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Shell] == "waypoint") { Name = "Waypoints" };
        /// <summary>
        /// Three presets built from the "wave" string: ClosestToDeath scores -Float, HighestHP
        /// scores Float with RefineToOne, and RecentlyDead scores -Float with
        /// CanTargetPendingRemoval.
        /// </summary>
        public static readonly ETargets WaveClosestToDeath = new ETargets("wave") { RefineLogic = e => -e.Float, Name = "WaveClosestToDeath" };
        public static readonly ETargets WaveHighestHP = new ETargets("wave") { RefineLogic = e => e.Float, Name = "WaveHighestHP", RefineToOne = true };
        public static readonly ETargets WaveRecentlyDead = new ETargets("wave") { RefineLogic = e => -e.Float, Name = "WaveRecentlyDead", CanTargetPendingRemoval = true, };
        public static readonly ETargets Quad = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "quad") { Name = "Quad" };
        public static readonly ETargets Link = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "link") { Name = "Link" };
        public static readonly ETargets Spade = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "spade") { Name = "Spade" };
        /// <summary>
        /// LeftMostTriBase scores by Position.X and RightMostTriBase by -Position.X, both over the
        /// CIRTriBase parent test. At X = 40, they score 40 and -40.
        /// </summary>
        public static readonly ETargets LeftMostTriBase = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRTriBase) { RefineLogic = e => e.Position.X, Name = "LeftMostTriBase" };
        public static readonly ETargets RightMostTriBase = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRTriBase) { RefineLogic = e => -e.Position.X, Name = "RightMostTriBase" };
        /// <summary>
        /// Requires a manning entity and IsCIR, and anchors on Host.
        /// </summary>
        public static readonly ETargets NearestCIRManned = new ETargets(ConditionCheck: e => e.ManningEntity!=null && e.IsCIR) { GetNearestTo = Host, Name = "NearestCIRManned" };
        public static readonly ETargets Lighthouse = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Shell] == "lighthouse") { Name = "Lighthouse" };
        public static readonly ETargets Mohmil = new ETargets ("mohmil") { Name = "Mohmil" };
        /// <summary>
        /// CityCenterLeft scores Position.X, and CityCenterRight scores its negation, over the
        /// CityPiece parent test.
        /// </summary>
        public static readonly ETargets CityCenterLeft = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CityPiece) { RefineLogic = e => e.Position.X, Name = "CityCenterLeft" };
        public static readonly ETargets CityCenterRight = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CityPiece) { RefineLogic = e => -e.Position.X, Name = "CityCenterRight" };
        public static readonly ETargets Schumacher = new ETargets("schumacher") { Name = "schumacher" };
        public static readonly ETargets Sprint = new ETargets("sprint") { Name = "Sprint" };
        public static readonly ETargets Swayson = new ETargets("swayson") { Name = "Swayson" };
        /// <summary>
        /// Requires both Material "race" and Skin "straightTrack". It then scores by the distance
        /// from Y = 0, so Y = -40 scores 40 and Y = 10 scores 10.
        /// </summary>
        public static readonly ETargets CenterMostStraightTrack = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "race" && e.EntityID.ArchetypeSet[MetaIndex.Skin] == "straightTrack") { RefineLogic = e => Math.Abs(e.Position.Y), RefineToOne = true, Name = "CenterMostStraightTrack" };
        public static readonly ETargets Top = new ETargets("top") { Name = "Top" };
        public static readonly ETargets Bottom = new ETargets("bottom") { Name = "Bottom" };
        public static readonly ETargets Skali = new ETargets("skali") { Name = "Skali" };
        public static readonly ETargets TrafficTower = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Shell] == "trafficTower") { Name = "Traffic Tower" };
        public static readonly ETargets Mavenbolt = new ETargets("mavenbolt") { Name = "Mavenbolt" };
        public static readonly ETargets Yelos = new ETargets("yelos") { Name = "Yelos" };
        /// <summary>
        /// Requires a manning entity and the "gunboat" material. NearestGunboat adds the Host
        /// anchor.
        /// </summary>
        public static readonly ETargets Gunboat = new ETargets(ConditionCheck: e => e.ManningEntity!=null && e.EntityID.ArchetypeSet[MetaIndex.Material] == "gunboat") { Name = "Gunboat" };
        public static readonly ETargets NearestGunboat = new ETargets(ConditionCheck: e => e.ManningEntity != null && e.EntityID.ArchetypeSet[MetaIndex.Material] == "gunboat") { GetNearestTo = Host, Name = "NearestGunboat" };
        public static readonly ETargets Talon = new ETargets("talon") { Name = "Talon" };
        public static readonly ETargets TalonRecentlySpawned = new ETargets("talon") { RefineLogic = e => e.Float, Name = "TalonRecentlySpawned" };
        public static readonly ETargets TopSuper = new ETargets("topSuper") { Name = "TopSuper" };
        public static readonly ETargets BottomSuper = new ETargets("bottomSuper") { Name = "BottomSuper" };
        public static readonly ETargets LeftSuper = new ETargets("leftSuper") { Name = "LeftSuper" };
        public static readonly ETargets RightSuper = new ETargets("rightSuper") { Name = "RightSuper" };
        public static readonly ETargets MiddleSuper = new ETargets("middleSuper") { Name = "MiddleSuper" };
        public static readonly ETargets Valkaros = new ETargets("valkaros") { Name = "Valkaros", CanTargetPendingRemoval = true };
        /// <summary>
        /// Predicate IsCIR, with Valkaros (declared on the line above) linked as its exclusion.
        /// </summary>
        public static readonly ETargets CIRNonValkaros = new ETargets(ConditionCheck: e => e.IsCIR) { Exclude = Valkaros, Name = "CIRNonValkaros" };
        /// <summary>
        /// Each R preset is string-built and scores by Float.
        /// </summary>
        public static readonly ETargets R1Recent = new ETargets("R1") { RefineLogic = e => e.Float, Name = "R1Recent" };
        public static readonly ETargets R2Recent = new ETargets("R2") { RefineLogic = e => e.Float, Name = "R2Recent" };
        public static readonly ETargets R3Recent = new ETargets("R3") { RefineLogic = e => e.Float, Name = "R3Recent" };
        public static readonly ETargets R4Recent = new ETargets("R4") { RefineLogic = e => e.Float, Name = "R4Recent" };
        public static readonly ETargets R5Recent = new ETargets("R5") { RefineLogic = e => e.Float, Name = "R5Recent" };
        /// <summary>
        /// BEVORecent tests the Shell slot, and HunterRecent tests the Captain slot. Both score by
        /// Float.
        /// </summary>
        public static readonly ETargets BEVORecent = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Shell] == "bevo") { RefineLogic = e => e.Float, Name = "BEVORecent" };
        public static readonly ETargets HunterRecent = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Captain] == "hunter") { RefineLogic = e => e.Float, Name = "HunterRecent" };
        /// <summary>
        /// The six MannedNKill presets, from here to Manned30Kill, are configured identically and
        /// differ only in Name. Each scores by the manning entity's Kills, with RefineThreshold 0
        /// and CheckValidSmart on.
        /// </summary>
        public static readonly ETargets Manned5Kill = new ETargets(ConditionCheck: e => e.ManningEntity!=null) { RefineLogic = e => e.ManningEntity.Kills, RefineThreshold = 0, CheckValidSmart=true, Name = "Manned5Kill" };
        public static readonly ETargets Manned10Kill = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => e.ManningEntity.Kills, RefineThreshold = 0, CheckValidSmart = true, Name = "Manned10Kill" };
        public static readonly ETargets Manned15Kill = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => e.ManningEntity.Kills, RefineThreshold = 0, CheckValidSmart = true, Name = "Manned15Kill" };
        public static readonly ETargets Manned20Kill = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => e.ManningEntity.Kills, RefineThreshold = 0, CheckValidSmart = true, Name = "Manned20Kill" };
        public static readonly ETargets Manned25Kill = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => e.ManningEntity.Kills, RefineThreshold = 0, CheckValidSmart = true, Name = "Manned25Kill" };
        public static readonly ETargets Manned30Kill = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => e.ManningEntity.Kills, RefineThreshold = 0, CheckValidSmart = true, Name = "Manned30Kill" };
        public static readonly ETargets MannedHighestKills = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => e.ManningEntity.Kills,  CheckValidSmart = true, Name = "MannedHighestKills" };
        /// <summary>
        /// Adds IsNotLocalPlayerLike to the manned test. Like MannedHighestKills, it leaves
        /// RefineThreshold at its default of 0.
        /// </summary>
        public static readonly ETargets MannedHighestKillsNonLocalPlayer = new ETargets(ConditionCheck: e => e.ManningEntity != null && e.IsNotLocalPlayerLike) { RefineLogic = e => e.ManningEntity.Kills, CheckValidSmart = true, Name = "MannedHighestKillsNonLocalPlayer" };
        /// <summary>
        /// Scores by the manning entity's TimeLastKilled, with CheckValidSmart on.
        /// </summary>
        public static readonly ETargets MannedLastKiller = new ETargets(ConditionCheck: e => e.ManningEntity != null) { RefineLogic = e => e.ManningEntity.TimeLastKilled, CheckValidSmart = true, Name = "MannedLastKiller" };
        public static readonly ETargets Tower = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "tower") { Name = "Tower" };
        /// <summary>
        /// The tower and dronebee presets from here combine a parent attached to one of the large
        /// bases with a Material slot match.
        /// </summary>
        public static readonly ETargets CIRTower = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] == "tower") { Name = "CIRTower" };
        public static readonly ETargets RunnerTower = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] == "tower") { Name = "RunnerTower" };
        public static readonly ETargets CIRDronebee = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] == "dronebee") { Name = "CIRDronebee" };
        public static readonly ETargets RunnerDronebee = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] == "dronebee") { Name = "RunnerDronebee" };
        public static readonly ETargets CIRDronebeeRecent = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] == "dronebee") { RefineLogic = e => e.Float, Name = "CIRDronebeeRecent" };
        public static readonly ETargets RunnerDronebeeRecent = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] == "dronebee") { RefineLogic = e => e.Float, Name = "RunnerDronebeeRecent" };
        /// <summary>
        /// The dead dronebee presets score by -Float and turn on CanTargetPendingRemoval, mirroring
        /// the Recent presets above them, which score by plain Float.
        /// </summary>
        public static readonly ETargets CIRDronebeeRecentDead = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] == "dronebee") { RefineLogic = e => -e.Float, CanTargetPendingRemoval = true, Name = "CIRDronebeeRecentDead" };
        public static readonly ETargets RunnerDronebeeRecentDead = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] == "dronebee") { RefineLogic = e => -e.Float, CanTargetPendingRemoval = true, Name = "RunnerDronebeeRecentDead" };
        /// <summary>
        /// Requires a parent whose IsMOBABoss is set and a Material other than "heart".
        /// MOBACollisions further requires that the parent's Exterior slot is not "small".
        /// </summary>
        public static readonly ETargets MOBAAttach = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.IsMOBABoss && e.EntityID.ArchetypeSet[MetaIndex.Material] != "heart") { Name = "MOBAAttach" };
        public static readonly ETargets MOBACollisions = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.IsMOBABoss && e.EntityID.ArchetypeSet[MetaIndex.Material] != "heart" && e.ParentEntity.EntityID.ArchetypeSet[MetaIndex.Exterior]!="small") { Name = "MOBACollisions" };
        /// <summary>
        /// The scow, cruiser and gunboat presets from here come in Runner/CIR pairs. The Runner
        /// ones link to RunnerOutpost, TopCarrier or TopSuper, and the CIR ones to CIROutpost,
        /// BottomCarrier or BottomSuper.
        /// </summary>
        public static readonly ETargets RunnerScow = new ETargets(ConditionCheck: e => e.SuperEntityAttach == RunnerOutpost) { Name = "RunnerScow" };
        public static readonly ETargets CIRScow = new ETargets(ConditionCheck: e => e.SuperEntityAttach == CIROutpost) { Name = "CIRScow" };
        public static readonly ETargets RunnerScowStructures = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerOutpost) { Name = "RunnerScowStructures" };
        public static readonly ETargets CIRScowStructures = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIROutpost) { Name = "CIRScowStructures" };
        public static readonly ETargets RunnerCruiser = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == TopCarrier) { Name = "RunnerCruiser" };
        public static readonly ETargets CIRCruiser = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == BottomCarrier) { Name = "CIRCruiser" };
        public static readonly ETargets RunnerCruiserStructures = new ETargets(ConditionCheck: e => e.SuperEntityAttach == TopCarrier) { Name = "RunnerCruiserStructures" };
        public static readonly ETargets CIRCruiserStructures = new ETargets(ConditionCheck: e => e.SuperEntityAttach == BottomCarrier) { Name = "CIRCruiserStructures" };
        /// <summary>
        /// Gunboat presets test the entity's own SuperEntityAttach plus a manning entity. The
        /// Structures variants test the parent's attachment instead.
        /// </summary>
        public static readonly ETargets RunnerGunboat = new ETargets(ConditionCheck: e => e.ManningEntity!=null && e.SuperEntityAttach == TopSuper) { Name = "RunnerGunboat" };
        public static readonly ETargets CIRGunboat = new ETargets(ConditionCheck: e => e.ManningEntity!=null && e.SuperEntityAttach == BottomSuper) { Name = "CIRGunboat" };
        public static readonly ETargets RunnerGunboatStructures = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == TopSuper) { Name = "RunnerGunboatStructures" };
        public static readonly ETargets CIRGunboatStructures = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == BottomSuper) { Name = "CIRGunboatStructures" };
        public static readonly ETargets CenterCrate = new ETargets("centerCrate") { Name = "CenterCrate" };
        public static readonly ETargets RunnerCrate = new ETargets("runnerCrate") { Name = "RunnerCrate" };
        public static readonly ETargets CIRCrate = new ETargets("cirCrate") { Name = "CIRCrate" };
        /// <summary>
        /// String-built crate presets that score by Float.
        /// </summary>
        public static readonly ETargets RunnerCrateRecent = new ETargets("runnerCrate") { RefineLogic = e => e.Float, Name = "RunnerCrateRecent" };
        public static readonly ETargets CIRCrateRecent = new ETargets("cirCrate") { RefineLogic = e => e.Float, Name = "CIRCrateRecent" };
        public static readonly ETargets CIRSage = new ETargets("cirSage") { Name = "CIRSage" };
        public static readonly ETargets RunnerSage = new ETargets("runnerSage") { Name = "RunnerSage" };
        /// <summary>
        /// Selects "heart" entities attached to CIRLargeBase, scored by -Float, with
        /// CanTargetPendingRemoval on. The next preset uses this one as its anchor, so the two must
        /// keep this order.
        /// </summary>
        public static readonly ETargets CIRTowerCoreRecentDead = new ETargets(ConditionCheck: e => e.SuperEntityAttach == CIRLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] == "heart") { RefineLogic = e => -e.Float, CanTargetPendingRemoval = true, Name = "CIRTowerCoreRecentDead" };
        /// <summary>
        /// Keeps non-heart structures under CIRLargeBase and anchors on CIRTowerCoreRecentDead.
        /// NearestMustBeLive is false, and the distance limit is 1000 instead of 2147483648f.
        /// </summary>
        public static readonly ETargets CIRTowerStructuresNearDeadCore = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] != "heart" && e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRLargeBase) { GetNearestTo=CIRTowerCoreRecentDead, NearestMustBeLive=false, DistanceThreshold=1000, Name = "CIRTowerStructuresNearDeadCore" };
        public static readonly ETargets RunnerTowerCoreRecentDead = new ETargets(ConditionCheck: e => e.SuperEntityAttach == RunnerLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] == "heart") { RefineLogic = e => -e.Float, CanTargetPendingRemoval = true, Name = "RunnerTowerCoreRecentDead" };
        /// <summary>
        /// The Runners mirror of the two CIR presets above, anchored on RunnerTowerCoreRecentDead
        /// with the same 1000 limit.
        /// </summary>
        public static readonly ETargets RunnerTowerStructuresNearDeadCore = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] != "heart" && e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerLargeBase) { GetNearestTo = RunnerTowerCoreRecentDead, NearestMustBeLive = false, DistanceThreshold = 1000, Name = "RunnerTowerStructuresNearDeadCore" };
        public static readonly ETargets CIRTowerStructureDead = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIRLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] != "heart") { RefineLogic = e => -e.Float, CanTargetPendingRemoval = true, Name = "CIRTowerStructureDead" };
        /// <summary>
        /// Reverses the chain: the anchor is CIRTowerStructureDead (a non-heart structure that may
        /// be pending removal), and the selection is the heart attached to CIRLargeBase.
        /// </summary>
        public static readonly ETargets CIRTowerCoreNearDeadStructure = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "heart" && e.SuperEntityAttach == CIRLargeBase) { GetNearestTo = CIRTowerStructureDead, NearestMustBeLive = false, DistanceThreshold = 1000, Name = "CIRTowerCoreNearDeadStructure" };
        public static readonly ETargets RunnerTowerStructureDead = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerLargeBase && e.EntityID.ArchetypeSet[MetaIndex.Material] != "heart") { RefineLogic = e => -e.Float, CanTargetPendingRemoval = true, Name = "RunnerTowerStructureDead" };
        /// <summary>
        /// Runners version of the reversed chain, with the same options as its CIR counterpart.
        /// </summary>
        public static readonly ETargets RunnerTowerCoreNearDeadStructure = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "heart" && e.SuperEntityAttach == RunnerLargeBase) { GetNearestTo = RunnerTowerStructureDead, NearestMustBeLive = false, DistanceThreshold = 1000, Name = "RunnerTowerCoreNearDeadStructure" };
        /// <summary>
        /// Accepts CIR or Runners entities that have neither a parent nor a super-entity
        /// attachment.
        /// </summary>
        public static readonly ETargets CIRNonAttachedNonSuper = new ETargets(ConditionCheck: e => e.IsCIR && e.ParentEntity == null && e.SuperEntityAttach == null) { Name = "CIRNonAttachedNonSuper" };
        public static readonly ETargets RunnerNonAttachedNonSuper = new ETargets(ConditionCheck: e => e.IsRunners && e.ParentEntity == null && e.SuperEntityAttach == null) { Name = "RunnerNonAttachedNonSuper" };
        public static readonly ETargets MobaBoss = new ETargets(ConditionCheck: e => e.IsMOBABoss) { Name = "MobaBoss" };
        /// <summary>
        /// Requires FlagSpawnedByCaretaker and a manning entity, and scores by Float.
        /// </summary>
        public static readonly ETargets LastCaretakerSpawn = new ETargets(ConditionCheck: e => e.FlagSpawnedByCaretaker && e.ManningEntity!=null) { RefineLogic = e => e.Float, Name = "LastCaretakerSpawn" };
        /// <summary>
        /// The lane tower presets require Material "tower" and turn on CheckValidSmart and
        /// CanTargetPendingRemoval. The CIR Bottom and Top presets attach to BottomCarrier and
        /// TopCarrier, while the Runners Bottom and Top presets attach to TopCarrier and
        /// BottomCarrier respectively. All six score by -Position.X.
        /// </summary>
        public static readonly ETargets BottomTowersCIR = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "tower" && e.SuperEntityAttach == BottomCarrier) { RefineLogic = e => -e.Position.X, CheckValidSmart=true, CanTargetPendingRemoval=true, Name = "BottomTowersCIR" };
        public static readonly ETargets MiddleTowersCIR = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "tower" && e.SuperEntityAttach == CIRLargeBase) { RefineLogic = e => -e.Position.X, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "MiddleTowersCIR" };
        public static readonly ETargets TopTowersCIR = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "tower" && e.SuperEntityAttach == TopCarrier) { RefineLogic = e => -e.Position.X, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "TopTowersCIR" };
        public static readonly ETargets BottomTowersRunners = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "tower" && e.SuperEntityAttach == TopCarrier) { RefineLogic = e => -e.Position.X, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "BottomTowersRunners" };
        public static readonly ETargets MiddleTowersRunners = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "tower" && e.SuperEntityAttach == RunnerLargeBase) { RefineLogic = e => -e.Position.X, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "MiddleTowersRunners" };
        public static readonly ETargets TopTowersRunners = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "tower" && e.SuperEntityAttach == BottomCarrier) { RefineLogic = e => -e.Position.X, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "TopTowersRunners" };
        /// <summary>
        /// The outpost-structure lane presets exclude the outpost super entity's own ID and test
        /// the parent's attachment. CIR variants score by -Position.X and Runner variants by
        /// Position.X, so X = 50 gives -50 and 50.
        /// </summary>
        public static readonly ETargets BottomOutpostStructuresCIR = new ETargets(ConditionCheck: e => e.EntityID != EntityID.OutpostCIRSuper && e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == BottomCarrier) { RefineLogic = e => -e.Position.X, CheckValidSmart = true, Name = "BottomOutpostStructuresCIR" };
        public static readonly ETargets MiddleOutpostStructuresCIR = new ETargets(ConditionCheck: e => e.EntityID != EntityID.OutpostCIRSuper && e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIROutpost) { RefineLogic = e => -e.Position.X, CheckValidSmart = true, Name = "MiddleOutpostStructuresCIR" };
        public static readonly ETargets TopOutpostStructuresCIR = new ETargets(ConditionCheck: e => e.EntityID != EntityID.OutpostCIRSuper && e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == TopCarrier) { RefineLogic = e => -e.Position.X, CheckValidSmart = true, Name = "TopOutpostStructuresCIR" };
        public static readonly ETargets BottomOutpostStructuresRunners = new ETargets(ConditionCheck: e => e.EntityID != EntityID.OutpostRunnersSuper && e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == TopCarrier) { RefineLogic = e => e.Position.X, CheckValidSmart = true, Name = "BottomOutpostStructuresRunners" };
        public static readonly ETargets MiddleOutpostStructuresRunners = new ETargets(ConditionCheck: e => e.EntityID != EntityID.OutpostRunnersSuper && e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerOutpost) { RefineLogic = e => e.Position.X, CheckValidSmart = true, Name = "MiddleOutpostStructuresRunners" };
        public static readonly ETargets TopOutpostStructuresRunners = new ETargets(ConditionCheck: e => e.EntityID != EntityID.OutpostRunnersSuper && e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == BottomCarrier) { RefineLogic = e => e.Position.X, CheckValidSmart = true, Name = "TopOutpostStructuresRunners" };
        /// <summary>
        /// The front-tower presets compare EntityID with EntityID.Tower. CIR variants score by
        /// -Position.Y and Runner variants by Position.Y, with the same carrier pairing as the lane
        /// towers.
        /// </summary>
        public static readonly ETargets BottomFrontTowerCIR = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == BottomCarrier) { RefineLogic = e => -e.Position.Y, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "BottomFrontTowerCIR" };
        public static readonly ETargets MiddleFrontTowerCIR = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == CIRLargeBase) { RefineLogic = e => -e.Position.Y, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "MiddleFrontTowerCIR" };
        public static readonly ETargets TopFrontTowerCIR = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == TopCarrier) { RefineLogic = e => -e.Position.Y, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "TopFrontTowerCIR" };
        public static readonly ETargets BottomFrontTowerRunners = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == TopCarrier) { RefineLogic = e => e.Position.Y, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "BottomFrontTowerRunners" };
        public static readonly ETargets MiddleFrontTowerRunners = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == RunnerLargeBase) { RefineLogic = e => e.Position.Y, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "MiddleFrontTowerRunners" };
        public static readonly ETargets TopFrontTowerRunners = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == BottomCarrier) { RefineLogic = e => e.Position.Y, CheckValidSmart = true, CanTargetPendingRemoval = true, Name = "TopFrontTowerRunners" };
        /// <summary>
        /// The Living variants repeat the front-tower predicates and scores but leave
        /// CanTargetPendingRemoval off.
        /// </summary>
        public static readonly ETargets BottomFrontTowerCIRLiving = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == BottomCarrier) { RefineLogic = e => -e.Position.Y, CheckValidSmart = true, Name = "BottomFrontTowerCIRLiving" };
        public static readonly ETargets MiddleFrontTowerCIRLiving = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == CIRLargeBase) { RefineLogic = e => -e.Position.Y, CheckValidSmart = true, Name = "MiddleFrontTowerCIRLiving" };
        public static readonly ETargets TopFrontTowerCIRLiving = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == TopCarrier) { RefineLogic = e => -e.Position.Y, CheckValidSmart = true, Name = "TopFrontTowerCIRLiving" };
        public static readonly ETargets BottomFrontTowerRunnersLiving = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == TopCarrier) { RefineLogic = e => e.Position.Y, CheckValidSmart = true, Name = "BottomFrontTowerRunnersLiving" };
        public static readonly ETargets MiddleFrontTowerRunnersLiving = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == RunnerLargeBase) { RefineLogic = e => e.Position.Y, CheckValidSmart = true, Name = "MiddleFrontTowerRunnersLiving" };
        public static readonly ETargets TopFrontTowerRunnersLiving = new ETargets(ConditionCheck: e => e.EntityID == EntityID.Tower && e.SuperEntityAttach == BottomCarrier) { RefineLogic = e => e.Position.Y, CheckValidSmart = true, Name = "TopFrontTowerRunnersLiving" };
        /// <summary>
        /// AllCIROutposts and AllRunnerOutposts test the entity's own attachment. The Structures
        /// pair test the parent's.
        /// </summary>
        public static readonly ETargets AllCIROutposts = new ETargets(ConditionCheck: e => e.SuperEntityAttach == CIROutpost) { Name = "AllCIROutposts" };
        public static readonly ETargets AllRunnerOutposts = new ETargets(ConditionCheck: e => e.SuperEntityAttach == RunnerOutpost) { Name = "AllRunnerOutposts" };
        public static readonly ETargets AllCIROutpostStructures = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == CIROutpost) { Name = "AllCIROutpostStructures" };
        public static readonly ETargets AllRunnerOutpostStructures = new ETargets(ConditionCheck: e => e.ParentEntity != null && e.ParentEntity.SuperEntityAttach == RunnerOutpost) { Name = "AllRunnerOutpostStructures" };
        /// <summary>
        /// Scores by Float, with RefineToOne, CanTargetPendingRemoval and CheckValidSmart all on.
        /// </summary>
        public static readonly ETargets LastHitCIROutpostStructure = new ETargets(ConditionCheck: e => e.SuperEntityAttach == CIROutpost) { RefineLogic = e => e.Float, RefineToOne = true, CanTargetPendingRemoval = true, CheckValidSmart = true, Name = "LastHitCIROutpostStructure" };
        public static readonly ETargets LastHitRunnerOutpostStructure = new ETargets(ConditionCheck: e => e.SuperEntityAttach == RunnerOutpost) { RefineLogic = e => e.Float, RefineToOne = true, CanTargetPendingRemoval = true, CheckValidSmart = true, Name = "LastHitRunnerOutpostStructure" };
        public static readonly ETargets BaseRepulsor = new ETargets(ConditionCheck: e => e.EntityID.ArchetypeSet[MetaIndex.Shell] == "repulsor") { Name = "BaseRepulsor" };
        public static readonly ETargets TutMercury = new ETargets("tutMercury") { Name = "TutMercury" };
        public static readonly ETargets TutGhost = new ETargets("tutGhost") { Name = "TutGhost" };
        public static readonly ETargets TutStrata = new ETargets("tutStrata") { Name = "TutStrata" };
        /// <summary>
        /// Pairs an identity test against the Scanner ID with Beacons scoring and a RefineThreshold
        /// of 0.5f. A scanner with 0 Beacons scores 0, which is below that threshold.
        /// </summary>
        public static readonly ETargets ScannerWithBeacons = new ETargets(ConditionCheck: e => e.EntityID == EntityID.EntityFactory.Scanner) { RefineThreshold = 0.5f, RefineLogic = e => e.Beacons, Name = "ScannerWithBeacons" };
        /// <summary>
        /// Plain predicate delegates rather than ETargets instances, so they carry no Name or
        /// options and can be passed wherever a ConditionCheckDelegate&lt;Entity&gt; is accepted.
        /// </summary>
        public static readonly ConditionCheckDelegate<Entity> IsTetherPole = e => e.EntityID.ArchetypeSet[MetaIndex.Material] == "tetherPoleSky";
        public static readonly ConditionCheckDelegate<Entity> IsTrailer = e => e.EntityID.ArchetypeSet[MetaIndex.Shell] == "trailer";

        /// <summary>
        /// Leaves every field at its declared default. Callers then set what they need through an
        /// object initializer.
        /// </summary>
        public ETargets()
        {
        }

        /// <summary>
        /// A call with a single string argument binds here. The default of "" also lets this
        /// overload compete with the parameterless one, which C# resolves in favour of the
        /// parameterless constructor for new ETargets().
        /// </summary>
        public ETargets(string replacement = "")
        {
            // Only Name is written, so ConditionCheck, Factions, Types and the rest keep their
            // field defaults.
            Name = replacement;
        }

        /// <summary>
        /// Every preset that uses a named argument such as ConditionCheck, factions, types or
        /// Exclude binds here. The bool Exclude parameter shadows the Exclude field and feeds
        /// ExcludeMatches.
        /// </summary>
        public ETargets(bool Exclude = false, bool replacement = false, string entityType = "", ConditionCheckDelegate<Entity> ConditionCheck = null, FactionType[] factions = null, Archetype[] types = null, ushort[] entityIDs = null, byte[] groups = null)
        {
            // Assigned unconditionally, so omitting the argument stores null.
            this.ConditionCheck = ConditionCheck;
            this.ExcludeMatches = Exclude;
            // Stores the caller's faction array before the switch, which may replace it.
            this.Factions = factions;
            // Only when replacement is true does entityType choose Types and Factions. An
            // entityType with no matching case leaves Types null and Factions as passed, because
            // the switch has no default branch.
            if (replacement == true)
            {
                switch (entityType)
                {
                    // Each case sets a one-element Types array and a one-element Factions array.
                    // For example, "CIRWarbeeL" yields Types { Warbee } and Factions { CIR }. Some
                    // keys map to the same archetype, as "CIRSpitfireL" and "CIRAcidML" both do to
                    // Spitfire.
                    case "CIRRepulsorL": this.Types = new Archetype[] { Archetype.Repulsor }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRRepulsorbeeL": this.Types = new Archetype[] { Archetype.Repulsorbee }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRWarbeeL": this.Types = new Archetype[] { Archetype.Warbee }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRSpitfireL": this.Types = new Archetype[] { Archetype.Spitfire }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRAcidML": this.Types = new Archetype[] { Archetype.Spitfire }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRPaladinL": this.Types = new Archetype[] { Archetype.Paladin }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRSkirmisherL": this.Types = new Archetype[] { Archetype.Skirmisher }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRWarbuckL": this.Types = new Archetype[] { Archetype.Warbuck }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRFocusL": this.Types = new Archetype[] { Archetype.Focus }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRAcidLL": this.Types = new Archetype[] { Archetype.AcidBelcher }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRRetaliatorL": this.Types = new Archetype[] { Archetype.Retaliator }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRInvictorL": this.Types = new Archetype[] { Archetype.Invictor }; this.Factions = new FactionType[] { FactionType.CIR }; break;
                    case "CIRCarrierL": this.Types = new Archetype[] { Archetype.CarrierClass }; this.Factions = new FactionType[] { FactionType.CIR }; break;

                    // The Runners keys carry no trailing L, except "RunnersAcidL". Each gives the
                    // same archetype as the matching CIR key, with FactionType.Runners instead.
                    case "RunnersRepulsor": this.Types = new Archetype[] { Archetype.Repulsor }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersRepulsorbee": this.Types = new Archetype[] { Archetype.Repulsorbee }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersWarbee": this.Types = new Archetype[] { Archetype.Warbee }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersSpitfire": this.Types = new Archetype[] { Archetype.Spitfire }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersAcid": this.Types = new Archetype[] { Archetype.Spitfire }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersPaladin": this.Types = new Archetype[] { Archetype.Paladin }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersSkirmisher": this.Types = new Archetype[] { Archetype.Skirmisher }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersWarbuck": this.Types = new Archetype[] { Archetype.Warbuck }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersFocus": this.Types = new Archetype[] { Archetype.Focus }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersAcidL": this.Types = new Archetype[] { Archetype.AcidBelcher }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersRetaliator": this.Types = new Archetype[] { Archetype.Retaliator }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersInvictor": this.Types = new Archetype[] { Archetype.Invictor }; this.Factions = new FactionType[] { FactionType.Runners }; break;
                    case "RunnersCarrier": this.Types = new Archetype[] { Archetype.CarrierClass }; this.Factions = new FactionType[] { FactionType.Runners }; break;

                    // note: not sure that we want to be able to target the lancer carrier (which doesn't currently exist, anyway)
                    case "LancersRepulsor": this.Types = new Archetype[] { Archetype.Repulsor }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                    // The FreeLancers keys run from Repulsor to Invictor and have no Repulsorbee
                    // or carrier case. An unmatched key such as "LancersCarrier" leaves Types
                    // null.
                    case "LancersWarbee": this.Types = new Archetype[] { Archetype.Warbee }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                    case "LancersSpitfire": this.Types = new Archetype[] { Archetype.Spitfire }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                    case "LancersAcid": this.Types = new Archetype[] { Archetype.Spitfire }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                    case "LancersPaladin": this.Types = new Archetype[] { Archetype.Paladin }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                    case "LancersSkirmisher": this.Types = new Archetype[] { Archetype.Skirmisher }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                    case "LancersWarbuck": this.Types = new Archetype[] { Archetype.Warbuck }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                    case "LancersFocus": this.Types = new Archetype[] { Archetype.Focus }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                    case "LancersAcidL": this.Types = new Archetype[] { Archetype.AcidBelcher }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                    case "LancersRetaliator": this.Types = new Archetype[] { Archetype.Retaliator }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                    case "LancersInvictor": this.Types = new Archetype[] { Archetype.Invictor }; this.Factions = new FactionType[] { FactionType.FreeLancers }; break;
                }
            }
            // Puts the caller's factions back over whatever the switch chose. With replacement
            // true, entityType "CIRWarbeeL" and factions { Runners }, the result is Types { Warbee
            // } with Factions { Runners }.
            if (factions != null) this.Factions = factions;
            // Likewise, an explicit types array overrides the archetype chosen by the switch.
            if (types != null) this.Types = types;
            // EntityIDs and Groups are taken from the arguments as given, including null when
            // omitted.
            this.EntityIDs = entityIDs;
            this.Groups = groups;
        }

    }
}
