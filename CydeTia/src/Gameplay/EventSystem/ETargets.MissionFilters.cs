/*
 * Defines static tests on an Entity that return bool and numeric keys for an Entity that return
 * float, all inside the partial ETargets class. The tests pick entities by hull ID, hull or
 * display name, faction type, owner's hull, manned state or player control. They read hull tables
 * from HullManager and live entities from ClientManager. The keys rank entities by position,
 * spawn, death or last-kill time, hit points, kill count, buff count or a random draw. No method
 * keeps state of its own, so every hull table and entity it reads must already be loaded when it
 * is called.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Buffs;
using CydeTia.Util;
namespace CydeTia.Gameplay.EventSystem
{
    public partial class ETargets
    {
        /// <summary>
        /// Named hulls are read through ?., so if the HullManager entry is null the right side is
        /// null and the test fails for any non-null hull ID instead of throwing.
        /// </summary>
        private static bool IsRostShield(Entity e) { return e.GetHull().ID == HullManager.Rost_Shield?.ID; }


        /// <summary>
        /// Unlike the ?. tests, this name-keyed store lookup has no null guard, so StoresByName
        /// must hold a "6r" entry whenever this runs.
        /// </summary>
        private static bool IsStore6r(Entity e) { return e.GetHull().ID == HullManager.StoresByName["6r"].ID; }


        private static bool IsStore7r(Entity e) { return e.GetHull().ID == HullManager.StoresByName["7r"].ID; }


        /// <summary>
        /// Body matches IsStore7r, so both select the same entities.
        /// </summary>
        private static bool IsStore7r2(Entity e) { return e.GetHull().ID == HullManager.StoresByName["7r"].ID; }


        /// <summary>
        /// Negating X makes the key fall as the entity sits further right: X = 100 gives -100 and X
        /// = 20 gives -20, so an ascending sort puts the store at X = 100 first.
        /// </summary>
        private static float Store7rOrder(Entity e) { return -e.Position2D.X; }


        private static bool IsPupuseria(Entity e) { return e.GetHull().ID == HullManager.StoresByName["pupuseria"].ID; }


        private static bool IsSaltines(Entity e) { return e.GetHull().ID == HullManager.StoresByName["saltines"].ID; }


        private static bool IsSkwellBurger(Entity e) { return e.GetHull().ID == HullManager.StoresByName["skwellBurger"].ID; }


        private static bool IsSkwellBurger2(Entity e) { return e.GetHull().ID == HullManager.StoresByName["skwellBurger"].ID; }


        private static float SkwellBurgerOrder(Entity e) { return -e.Position2D.X; }


        private static bool IsMuckees(Entity e) { return e.GetHull().ID == HullManager.StoresByName["muckees"].ID; }


        private static bool IsDvorakMain(Entity e) { return e.GetHull().ID == HullManager.FactoryPiecesByName["dvorakMain"].ID; }


        /// <summary>
        /// Matches on the entity's display name against the template's DisplayName rather than on
        /// hull, so any entity carrying exactly that name matches, whatever its hull.
        /// </summary>
        private static bool IsAsteroidChaser(Entity e) { return e.Name == CydeTia.Gameplay.Entities.Ships.WObjectData.R_AsteroidChaser.DisplayName; }


        private static bool IsAsteroidNova(Entity e) { return e.Name == CydeTia.Gameplay.Entities.Ships.WObjectData.R_AsteroidNova.DisplayName; }


        private static bool IsBreakOutPuck(Entity e) { return e.Name == CydeTia.Gameplay.Entities.Ships.WObjectData.R_BreakOutPuck.DisplayName; }


        private static bool IsSurgeParticle(Entity e) { return e.Name == CydeTia.Gameplay.Entities.Ships.WObjectData.R_SurgeParticle.DisplayName; }


        /// <summary>
        /// Spawn time is the key, so an ascending sort puts the earliest spawned particle first.
        /// </summary>
        private static float SurgeParticleOrder(Entity e) { return e.TimeOfSpawn; }


        private static bool IsChurchill(Entity e) { return e.GetHull().ID == HullManager.A1_Churchill?.ID; }


        /// <summary>
        /// Only the first entry of TrenchStart is compared; a hull at any other index in that table
        /// never matches here.
        /// </summary>
        private static bool IsTrenchStart(Entity e) { return e.GetHull().ID == HullManager.TrenchStart[0].ID; }


        /// <summary>
        /// String == is an ordinal, case-sensitive comparison, so the hull's Name must be exactly
        /// "starshiner".
        /// </summary>
        private static bool IsStarshiner(Entity e) { return e.GetHull().Name == "starshiner"; }


        private static bool IsStarshiner2(Entity e) { return e.GetHull().Name == "starshiner"; }


        /// <summary>
        /// The key grows with larger X and smaller Y: position (3, 1) gives 2 and (1, 3) gives -2.
        /// </summary>
        private static float StarshinerOrder(Entity e) { return e.Position2D.X - (e.Position2D.Y); }


        /// <summary>
        /// Looks up the Hull stored under the entity's hull ID in HullManager.Hulls, then checks
        /// membership in FactoryPieces with that type's default equality, so the ID must be a valid
        /// key of Hulls.
        /// </summary>
        private static bool IsFactoryPiece(Entity e) { return HullManager.FactoryPieces.Contains(HullManager.Hulls[e.GetHull().ID]); }


        private static bool IsManagementBody(Entity e) { return e.GetHull().ID == HullManager.Management_Body?.ID; }


        private static bool IsManagementHead(Entity e) { return e.GetHull().ID == HullManager.Management_Head?.ID; }


        /// <summary>
        /// A UIDofOwner of 0 means no owner, and the &amp;&amp; short-circuit skips the EByID
        /// lookup then; for any other value the owner must be present in EByID.
        /// </summary>
        private static bool IsOwnedByManagementBody(Entity e) { return e.UIDofOwner != 0 && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Management_Body?.ID; }


        private static bool IsMegaTurret(Entity e) { return e.GetHull().ID == HullManager.Util_MegaTurret?.ID; }


        private static bool IsMegaTurret2(Entity e) { return e.GetHull().ID == HullManager.Util_MegaTurret?.ID; }


        private static float MegaTurretOrder(Entity e) { return e.TimeOfSpawn; }


        /// <summary>
        /// Each call draws a new value in [0, 1) from the shared ClientManager.Rand, so repeated
        /// calls for one entity give different keys and every draw advances that generator.
        /// </summary>
        private static float RandomOrder(Entity e) { return (float)ClientManager.Rand.NextDouble(); }


        /// <summary>
        /// Counts the entity's Invulnerability buffs, so an entity holding more of them gets a
        /// larger key.
        /// </summary>
        private static float InvulnerabilityOrder(Entity e) { return e.GetNumberOfBuffsByID(BuffManager.E_Invulnerability.ID, 0); }


        private static bool IsBigTop(Entity e) { return e.GetHull().ID == HullManager.BigTop?.ID; }


        private static bool IsWaypoint(Entity e) { return e.Name == "Waypoint"; }


        /// <summary>
        /// Both fields lower the key: HP 50 with death time 0 gives -50, while HP 0 with death time
        /// 12 gives -12.
        /// </summary>
        private static float WaypointOrder(Entity e) { return -e.CurrentHP - e.TimeOfDeath; }


        private static float WaypointHealthOrder(Entity e) { return e.CurrentHP; }


        private static float WaypointDeathOrder(Entity e) { return e.TimeOfDeath; }


        private static bool IsQuad(Entity e) { return e.GetHull().ID == HullManager.G1_Quad?.ID; }


        private static bool IsLink(Entity e) { return e.GetHull().ID == HullManager.G2_Link?.ID; }


        private static bool IsSpade(Entity e) { return e.GetHull().ID == HullManager.G3_Spade?.ID; }


        private static bool IsBaseTri(Entity e) { return e.GetHull().ID == HullManager.Base_Tri?.ID; }


        /// <summary>
        /// Negated X ranks entities from right to left; BaseTriOrder2 below uses plain X for the
        /// opposite direction.
        /// </summary>
        private static float BaseTriOrder(Entity e) { return -e.Position2D.X; }


        private static bool IsBaseTri2(Entity e) { return e.GetHull().ID == HullManager.Base_Tri?.ID; }


        private static float BaseTriOrder2(Entity e) { return e.Position2D.X; }


        /// <summary>
        /// default(FactionType) is the enum's zero value, so this selects manned entities whose
        /// faction type is that zero member.
        /// </summary>
        private static bool IsMannedDefaultFaction(Entity e) { return (e.Faction.Type == default(FactionType)) && e.IsManned(); }


        private static bool IsLighthouse(Entity e) { return e.GetHull().ID == HullManager.Lighthouse?.ID; }


        private static bool IsSaturnWheel(Entity e) { return e.GetHull().ID == HullManager.TrailersByName["saturnWheel"].ID; }


        private static float SaturnWheelOrder(Entity e) { return -e.Position2D.X; }


        private static bool IsSaturnWheel2(Entity e) { return e.GetHull().ID == HullManager.TrailersByName["saturnWheel"].ID; }


        private static float SaturnWheelOrder2(Entity e) { return e.Position2D.X; }


        /// <summary>
        /// The lambda compares hulls by ID, so an entity matches when any hull in
        /// StraightTrackSegments shares its ID, even if it is a different instance.
        /// </summary>
        private static bool IsStraightTrackSegment(Entity e) { return CollectionUtil.Contains<Hull>(HullManager.StraightTrackSegments, e.GetHull(), new DoubleInstanceBool<Hull, Hull>((Hull a, Hull b) => { return a.ID == b.ID; })); }


        /// <summary>
        /// Negated squared distance from the origin: (3, 4) gives -25 and (1, 1) gives -2, so
        /// farther segments get lower keys; squared length orders the same as length and needs no
        /// square root.
        /// </summary>
        private static float TrackSegmentOrder(Entity e) { return -e.Position2D.LengthSquared(); }


        private static bool IsCityTrafficTower(Entity e) { return CollectionUtil.Contains<Hull>(HullManager.CityTrafficTowers, e.GetHull(), new DoubleInstanceBool<Hull, Hull>((Hull a, Hull b) => { return a.ID == b.ID; })); }


        private static bool IsGunboat(Entity e) { return e.GetHull().ID == HullManager.Carrier_Gunboat?.ID; }


        private static bool IsGunboat2(Entity e) { return e.GetHull().ID == HullManager.Carrier_Gunboat?.ID; }


        private static float GunboatOrder(Entity e) { return e.TimeOfSpawn; }


        /// <summary>
        /// Requires the zero-valued faction type and excludes super entities.
        /// </summary>
        private static bool IsDefaultFactionNonSuper(Entity e) { return (e.Faction.Type == default(FactionType)) && !e.IsSuperEntity; }


        /// <summary>
        /// SpawnOrder through SpawnOrder5 all return TimeOfSpawn.
        /// </summary>
        private static float SpawnOrder(Entity e) { return e.TimeOfSpawn; }


        private static float SpawnOrder2(Entity e) { return e.TimeOfSpawn; }


        private static float SpawnOrder3(Entity e) { return e.TimeOfSpawn; }


        private static float SpawnOrder4(Entity e) { return e.TimeOfSpawn; }


        private static float SpawnOrder5(Entity e) { return e.TimeOfSpawn; }


        private static bool IsBull(Entity e) { return e.GetHull().ID == HullManager.D_Bull?.ID; }


        private static float BullOrder(Entity e) { return e.TimeOfSpawn; }


        /// <summary>
        /// Player-controlled entities are excluded first, then the display name must be exactly
        /// "Hunter".
        /// </summary>
        private static bool IsAiHunter(Entity e) { return !e.IsPlayerControlled && e.Name == "Hunter"; }


        private static float HunterOrder(Entity e) { return e.TimeOfSpawn; }


        private static bool IsMannedFive(Entity e) { return e.IsManned(); }


        /// <summary>
        /// Returns a two-value key rather than the count: 5 kills gives 1 and 4 kills gives -1. The
        /// keys below apply the same scheme with thresholds of 10, 15, 20, 25 and 30.
        /// </summary>
        private static float HasFiveKills(Entity e) { return e.KillCount >= 5 ? 1 : -1; }


        private static bool IsMannedTen(Entity e) { return e.IsManned(); }


        private static float HasTenKills(Entity e) { return e.KillCount >= 10 ? 1 : -1; }


        private static bool IsMannedFifteen(Entity e) { return e.IsManned(); }


        private static float HasFifteenKills(Entity e) { return e.KillCount >= 15 ? 1 : -1; }


        private static bool IsMannedTwenty(Entity e) { return e.IsManned(); }


        private static float HasTwentyKills(Entity e) { return e.KillCount >= 20 ? 1 : -1; }


        private static bool IsMannedTwentyFive(Entity e) { return e.IsManned(); }


        private static float HasTwentyFiveKills(Entity e) { return e.KillCount >= 25 ? 1 : -1; }

        private static bool IsMannedThirty(Entity e) { return e.IsManned(); }


        private static float HasThirtyKills(Entity e) { return e.KillCount >= 30 ? 1 : -1; }


        private static bool IsMannedKills(Entity e) { return e.IsManned(); }


        private static float KillCountOrder(Entity e) { return e.KillCount; }


        private static bool IsMannedOthers(Entity e) { return e.IsManned(); }


        /// <summary>
        /// The local ship is forced to -1, below any kill count of zero or more, so it ranks under
        /// every other manned entity; LocalShip must be non-null whenever this runs.
        /// </summary>
        private static float KillCountExcludingLocalOrder(Entity e) { return e.UID == ClientManager.LocalShip.UID ? -1 : e.KillCount; }


        private static bool IsMannedLastKill(Entity e) { return e.IsManned(); }


        /// <summary>
        /// Time of the entity's most recent kill is the key.
        /// </summary>
        private static float LastKillOrder(Entity e) { return e.TimeOfLastKill; }


        private static bool IsMobaTower(Entity e) { return e.GetHull().ID == HullManager.MobaTower?.ID; }


        /// <summary>
        /// Both hull and faction must match, so the single MobaTower hull is split by CIR or
        /// Runners faction here and in the next test.
        /// </summary>
        private static bool IsCirMobaTower(Entity e) { return e.GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.CIR; }


        private static bool IsRunnersMobaTower(Entity e) { return e.GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.Runners; }


        private static bool IsCirDronebee(Entity e) { return e.GetHull().ID == HullManager.D_Dronebee?.ID && e.Faction.Type == FactionType.CIR; }


        private static bool IsRunnersDronebee(Entity e) { return e.GetHull().ID == HullManager.D_Dronebee?.ID && e.Faction.Type == FactionType.Runners; }


        /// <summary>
        /// Body matches IsCirDronebee; the same test is repeated in the "3" variant further down.
        /// </summary>
        private static bool IsCirDronebee2(Entity e) { return e.GetHull().ID == HullManager.D_Dronebee?.ID && e.Faction.Type == FactionType.CIR; }


        private static float CirDronebeeSpawnOrder(Entity e) { return e.TimeOfSpawn; }


        private static bool IsRunnersDronebee2(Entity e) { return e.GetHull().ID == HullManager.D_Dronebee?.ID && e.Faction.Type == FactionType.Runners; }


        private static float RunnersDronebeeSpawnOrder(Entity e) { return e.TimeOfSpawn; }


        private static bool IsCirDronebee3(Entity e) { return e.GetHull().ID == HullManager.D_Dronebee?.ID && e.Faction.Type == FactionType.CIR; }


        private static float CirDronebeeDeathOrder(Entity e) { return e.TimeOfDeath; }


        private static bool IsRunnersDronebee3(Entity e) { return e.GetHull().ID == HullManager.D_Dronebee?.ID && e.Faction.Type == FactionType.Runners; }


        private static float RunnersDronebeeDeathOrder(Entity e) { return e.TimeOfDeath; }

        /// <summary>
        /// MobaAttachNodes is compared as a single hull through ?.ID, like the other named hulls.
        /// </summary>
        private static bool IsMobaAttachNode(Entity e) { return e.GetHull().ID == HullManager.MobaAttachNodes?.ID; }


        private static bool IsMobaCollision(Entity e) { return e.GetHull().ID == HullManager.MobaCollisions?.ID; }


        private static bool IsRunnersScow(Entity e) { return e.GetHull().ID == HullManager.Carrier_Scow?.ID && e.Faction.Type == FactionType.Runners; }


        private static bool IsCirScow(Entity e) { return e.GetHull().ID == HullManager.Carrier_Scow?.ID && e.Faction.Type == FactionType.CIR; }


        /// <summary>
        /// The owner's hull must be a scow, but the faction checked is that of the entity itself,
        /// not that of its owner.
        /// </summary>
        private static bool IsOwnedByRunnersScow(Entity e) { return e.UIDofOwner != 0 && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Carrier_Scow?.ID && e.Faction.Type == FactionType.Runners; }


        private static bool IsOwnedByCirScow(Entity e) { return e.UIDofOwner != 0 && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Carrier_Scow?.ID && e.Faction.Type == FactionType.CIR; }


        private static bool IsRunnersHeavy(Entity e) { return e.GetHull().ID == HullManager.Carrier_Heavy?.ID && e.Faction.Type == FactionType.Runners; }


        private static bool IsCirSleek(Entity e) { return e.GetHull().ID == HullManager.Carrier_Sleek?.ID && e.Faction.Type == FactionType.CIR; }


        private static bool IsOwnedByRunnersHeavy(Entity e) { return e.UIDofOwner != 0 && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Carrier_Heavy?.ID && e.Faction.Type == FactionType.Runners; }


        private static bool IsOwnedByCirSleek(Entity e) { return e.UIDofOwner != 0 && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Carrier_Sleek?.ID && e.Faction.Type == FactionType.CIR; }


        private static bool IsRunnersGunboat(Entity e) { return e.GetHull().ID == HullManager.Carrier_Gunboat?.ID && e.Faction.Type == FactionType.Runners; }


        private static bool IsCirGunboat(Entity e) { return e.GetHull().ID == HullManager.Carrier_Gunboat?.ID && e.Faction.Type == FactionType.CIR; }


        private static bool IsOwnedByRunnersGunboat(Entity e) { return e.UIDofOwner != 0 && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Carrier_Gunboat?.ID && e.Faction.Type == FactionType.Runners; }


        private static bool IsOwnedByCirGunboat(Entity e) { return e.UIDofOwner != 0 && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Carrier_Gunboat?.ID && e.Faction.Type == FactionType.CIR; }


        private static float GunboatSpawnOrder(Entity e) { return e.TimeOfSpawn; }


        private static float GunboatSpawnOrder2(Entity e) { return e.TimeOfSpawn; }


        /// <summary>
        /// The hull must be MobaTowerCore and the faction CIR.
        /// </summary>
        private static bool IsCirMobaTowerCore(Entity e) { return e.GetHull().ID == HullManager.MobaTowerCore?.ID && e.Faction.Type == FactionType.CIR; }


        private static float MobaTowerCoreDeathOrder(Entity e) { return e.TimeOfDeath; }


        /// <summary>
        /// Same owner pattern as the carrier tests: a nonzero UIDofOwner, an owner whose hull is
        /// MobaTower, and a CIR faction on the entity itself.
        /// </summary>
        private static bool IsOwnedByCirMobaTower(Entity e) { return e.UIDofOwner != 0 && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.CIR; }
    }
}
