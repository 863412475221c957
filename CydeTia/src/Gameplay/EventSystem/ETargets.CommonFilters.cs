/*
 * Small static tests and numeric keys over a single Entity for the ETargets class. The bool
 * methods check faction type, hull identity, world-object status, attachment, manning or player
 * control, and some compare against the local ship held by ClientManager. The float methods turn
 * an entity into a number: a spawn, death or hit time, a score counter, a position coordinate, a
 * negated value, or a 0/1 flag. Many bodies repeat under numbered names. None of these methods
 * keeps state of its own.
 */
using System;
using System.Linq;
using System.Timers;

using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities.Ships;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.EventSystem
{
    public partial class ETargets
    {
        /// <summary>
        /// Accepts every entity, even null, since the parameter is never read.
        /// </summary>
        private static bool AnyEntity(Entity e) { return true; }
        /// <summary>
        /// &amp;&amp; short-circuits, so Faction is only dereferenced for player-controlled
        /// entities; a player-controlled entity whose faction type is Spectator is still rejected.
        /// </summary>
        private static bool IsBattlingPlayer(Entity e) { return e.IsPlayerControlled && !(e.Faction.Type == FactionType.Spectator); }
        /// <summary>
        /// Same test as IsBattlingPlayer.
        /// </summary>
        private static bool IsBattlingPlayer2(Entity e) { return e.IsPlayerControlled && !(e.Faction.Type == FactionType.Spectator); }
        /// <summary>
        /// Returns TimeOfSpawn unchanged; the other SpawnTime methods below have this same body.
        /// </summary>
        private static float SpawnTime(Entity e) { return e.TimeOfSpawn; }

        /// <summary>
        /// Forwards entirely to CountsAsPlayerForBonus; CountsForBonus2 through CountsForBonus6
        /// have the same body.
        /// </summary>
        private static bool CountsForBonus(Entity e) { return e.CountsAsPlayerForBonus(); }
        private static float Kills(Entity e) { return e.KillCount; }
        private static bool CountsForBonus2(Entity e) { return e.CountsAsPlayerForBonus(); }
        /// <summary>
        /// Kills minus deaths, so the value goes negative when deaths exceed kills: 7 kills and 3
        /// deaths give 4, while 2 kills and 5 deaths give -3.
        /// </summary>
        private static float KillDeathBalance(Entity e) { return e.KillCount - e.DeathCount; }

        private static bool CountsForBonus3(Entity e) { return e.CountsAsPlayerForBonus(); }
        private static float StructuresDestroyedScore(Entity e) { return e.StructuresDestroyed; }
        private static bool CountsForBonus4(Entity e) { return e.CountsAsPlayerForBonus(); }
        private static float ObjectsDestroyedScore(Entity e) { return e.ObjectsDestroyed; }

        private static bool CountsForBonus5(Entity e) { return e.CountsAsPlayerForBonus(); }
        private static float HealingDealtScore(Entity e) { return e.HealingDealt; }
        private static bool CountsForBonus6(Entity e) { return e.CountsAsPlayerForBonus(); }
        private static float DamageDealtScore(Entity e) { return e.DamageDealt; }

        /// <summary>
        /// Requires both bonus eligibility and the CIR faction type; Faction is only read when
        /// CountsAsPlayerForBonus returns true.
        /// </summary>
        private static bool IsCIRBonusPlayer(Entity e) { return e.CountsAsPlayerForBonus() && e.Faction.Type == FactionType.CIR; }
        /// <summary>
        /// Same shape as IsCIRBonusPlayer, matching the Runners faction type instead.
        /// </summary>
        private static bool IsRunnersBonusPlayer(Entity e) { return e.CountsAsPlayerForBonus() && e.Faction.Type == FactionType.Runners; }
        private static bool IsCIRBonusPlayer2(Entity e) { return e.CountsAsPlayerForBonus() && e.Faction.Type == FactionType.CIR; }
        private static float SpawnTime2(Entity e) { return e.TimeOfSpawn; }
        private static bool IsRunnersBonusPlayer2(Entity e) { return e.CountsAsPlayerForBonus() && e.Faction.Type == FactionType.Runners; }
        private static float SpawnTime3(Entity e) { return e.TimeOfSpawn; }

        /// <summary>
        /// Reads ClientManager.LocalShip.UID on every call, so LocalShip must be set beforehand or
        /// the dereference throws.
        /// </summary>
        private static bool IsOwnedByLocalShip(Entity e) { return e.UIDofOwner == ClientManager.LocalShip.UID; }
        private static bool IsOwnedByLocalShip2(Entity e) { return e.UIDofOwner == ClientManager.LocalShip.UID; }
        private static float SpawnTime4(Entity e) { return e.TimeOfSpawn; }

        /// <summary>
        /// True only for the entity whose UID equals the local ship's UID, and it needs LocalShip
        /// to be non-null like the other local-ship tests.
        /// </summary>
        private static bool IsLocalShip(Entity e) { return e.UID == ClientManager.LocalShip.UID; }
        /// <summary>
        /// Excludes the local ship by UID first, so IsManned is only called for other entities.
        /// </summary>
        private static bool IsOtherMannedShip(Entity e) { return e.UID != ClientManager.LocalShip.UID && e.IsManned(); }
        /// <summary>
        /// Negation of ClientManager.SameOrOwned for the local ship's UID and this entity's UID, so
        /// it holds exactly when that call returns false.
        /// </summary>
        private static bool IsNotLocalOrOwned(Entity e) { return !ClientManager.SameOrOwned(ClientManager.LocalShip.UID, e.UID); }
        private static bool IsOtherMannedShip2(Entity e) { return e.UID != ClientManager.LocalShip.UID && e.IsManned(); }

        /// <summary>
        /// Passes entities that are neither super entities nor world objects.
        /// </summary>
        private static bool IsOrdinaryEntity(Entity e) { return !e.IsSuperEntity && !e.IsWObject; }
        /// <summary>
        /// EntityIsEnemySmart is only reached for entities that already pass the IsOrdinaryEntity
        /// conditions, and the local ship is the one judging enmity.
        /// </summary>
        private static bool IsOrdinaryEnemy(Entity e) { return !e.IsSuperEntity && !e.IsWObject && ClientManager.LocalShip.EntityIsEnemySmart(e); }
        private static bool IsSuper(Entity e) { return e.IsSuperEntity; }
        private static bool IsSuper2(Entity e) { return e.IsSuperEntity; }

        /// <summary>
        /// Reads the IsWObject property, whereas IsWObjectInstance below tests the runtime type
        /// with is WObject; they are separate checks.
        /// </summary>
        private static bool IsWorldObject(Entity e) { return e.IsWObject; }
        private static bool IsWObjectInstance(Entity e) { return e is WObject; }
        private static bool IsWObjectInstance2(Entity e) { return e is WObject; }
        private static float SpawnTime5(Entity e) { return e.TimeOfSpawn; }

        private static bool IsWObjectInstance3(Entity e) { return e is WObject; }
        /// <summary>
        /// Negating reverses the order of X: an entity at X = 250 yields -250, which is below the
        /// -10 of one at X = 10.
        /// </summary>
        private static float NegativeX(Entity e) { return -e.Position2D.X; }
        private static bool IsWObjectInstance4(Entity e) { return e is WObject; }
        /// <summary>
        /// A 0/1 flag, not a distance. With the local ship at X = 100, an entity at X = 80 gives 1,
        /// and one at X = 100 or 120 gives 0 because the comparison is strict.
        /// </summary>
        private static float BehindLocalShip(Entity e) { return (e.Position2D.X < ClientManager.LocalShip.Position2D.X ? 1 : 0); }
        private static bool IsWObjectInstance5(Entity e) { return e is WObject; }
        /// <summary>
        /// Uses the absolute Y, so both sides count: Y = -450 and Y = 450 give 1, while Y = 400
        /// gives 0 because the test is strictly greater than 400.
        /// </summary>
        private static float FarFromTrack(Entity e) { return Math.Abs(e.Position2D.Y) > 400f ? 1 : 0; }

        private static bool IsWorldObject2(Entity e) { return e.IsWObject; }
        /// <summary>
        /// PositionY and NegativeY give opposite orders of the same coordinate.
        /// </summary>
        private static float PositionY(Entity e) { return e.Position2D.Y; }
        private static bool IsWorldObject3(Entity e) { return e.IsWObject; }
        private static float NegativeY(Entity e) { return -e.Position2D.Y; }
        private static bool IsWorldObject4(Entity e) { return e.IsWObject; }
        /// <summary>
        /// Complement of IsWorldObject, based on the IsWObject property.
        /// </summary>
        private static bool IsNotWorldObject(Entity e) { return !e.IsWObject; }

        /// <summary>
        /// When HullManager.ArenaBase is null, ?. makes the right side null instead of throwing, so
        /// no non-null hull ID matches; the other single-hull comparisons below behave the same
        /// way.
        /// </summary>
        private static bool IsArenaBaseHull(Entity e) { return e.GetHull().ID == HullManager.ArenaBase?.ID; }
        private static bool IsArenaBoothHull(Entity e) { return e.GetHull().ID == HullManager.ArenaBooth?.ID; }
        private static bool IsArenaCameraHull(Entity e) { return e.GetHull().ID == HullManager.ArenaCamera?.ID; }
        private static float SpawnTime6(Entity e) { return e.TimeOfSpawn; }
        private static float SpawnTime7(Entity e) { return e.TimeOfSpawn; }
        /// <summary>
        /// DeathTime and HitTime read TimeOfDeath and TimeOfHit where the SpawnTime keys read
        /// TimeOfSpawn.
        /// </summary>
        private static float DeathTime(Entity e) { return e.TimeOfDeath; }
        private static float NegativeX2(Entity e) { return -e.Position2D.X; }
        private static float HitTime(Entity e) { return e.TimeOfHit; }

        /// <summary>
        /// IsManned, IsManned2 and IsManned3 all forward to Entity.IsManned.
        /// </summary>
        private static bool IsManned(Entity e) { return e.IsManned(); }
        private static bool IsManned2(Entity e) { return e.IsManned(); }
        private static float SpawnTime8(Entity e) { return e.TimeOfSpawn; }
        private static bool IsManned3(Entity e) { return e.IsManned(); }
        private static float DeathTime2(Entity e) { return e.TimeOfDeath; }

        /// <summary>
        /// Runners-faction entities with a nonzero UIDofOwner; an owner UID of 0 does not match.
        /// </summary>
        private static bool IsOwnedRunner(Entity e) { return (e.Faction.Type == FactionType.Runners && e.UIDofOwner != 0); }
        private static float SpawnTime9(Entity e) { return e.TimeOfSpawn; }
        /// <summary>
        /// Runners whose GetRank() result is anything other than 5; IsMannedRank5 further down
        /// tests rank equal to 5 combined with IsManned.
        /// </summary>
        private static bool IsRankedRunner(Entity e) { return (e.Faction.Type == FactionType.Runners && !(e.GetRank() == 5)); }
        private static bool IsMannedRunner(Entity e) { return (e.Faction.Type == FactionType.Runners && e.IsManned()); }
        /// <summary>
        /// Checks the IsPlayerControlled property, unlike IsMannedRunner, which calls IsManned();
        /// the two conditions are separate.
        /// </summary>
        private static bool IsPlayerRunner(Entity e) { return (e.Faction.Type == FactionType.Runners && e.IsPlayerControlled); }
        private static float PositionX(Entity e) { return e.Position2D.X; }
        private static float SpawnTime10(Entity e) { return e.TimeOfSpawn; }

        /// <summary>
        /// Compares the faction type with the literal 0, which matches whichever FactionType member
        /// has the value zero.
        /// </summary>
        private static bool IsUnalignedManned(Entity e) { return (e.Faction.Type == 0 && e.IsManned()); }
        private static bool IsUnalignedManned2(Entity e) { return (e.Faction.Type == 0 && e.IsManned()); }
        private static float HitTime2(Entity e) { return e.TimeOfHit; }
        private static bool IsUnalignedManned3(Entity e) { return (e.Faction.Type == 0 && e.IsManned()); }
        private static float SpawnTime11(Entity e) { return e.TimeOfSpawn; }
        /// <summary>
        /// Zero faction type combined with IsPlayerControlled rather than IsManned.
        /// </summary>
        private static bool IsUnalignedPlayer(Entity e) { return (e.Faction.Type == 0 && e.IsPlayerControlled); }
        private static float PositionX2(Entity e) { return e.Position2D.X; }
        private static bool IsUnalignedManned4(Entity e) { return (e.Faction.Type == 0 && e.IsManned()); }
        private static float NegativeX3(Entity e) { return -e.Position2D.X; }

        /// <summary>
        /// Manned entities whose faction type is FreeLancers.
        /// </summary>
        private static bool IsMannedFreeLancer(Entity e) { return (e.Faction.Type == FactionType.FreeLancers && e.IsManned()); }
        private static bool IsMannedFreeLancer2(Entity e) { return (e.Faction.Type == FactionType.FreeLancers && e.IsManned()); }
        private static float SpawnTime12(Entity e) { return e.TimeOfSpawn; }
        /// <summary>
        /// GetRank runs first, and IsManned is skipped whenever the rank is not 5.
        /// </summary>
        private static bool IsMannedRank5(Entity e) { return e.GetRank() == 5 && e.IsManned(); }

        /// <summary>
        /// Hull group tests look the hull up in HullManager.Hulls, using the hull ID cast to int as
        /// the index, and then check whether it is in the group. This assumes hull IDs match their
        /// positions in Hulls; an ID outside that range throws.
        /// </summary>
        /// <summary>
        /// The hull ID is cast to int and used as an index into Hulls, which relies on each
        /// hull sitting at the position equal to its ID. Membership is then checked against the
        /// TetherPoles collection.
        /// </summary>
        private static bool IsTetherPoleHull(Entity e) { return HullManager.TetherPoles.Contains(HullManager.Hulls[(int)e.GetHull().ID]); }
        /// <summary>
        /// Matches one carrier hull by ID; IsCarrier further down accepts either the heavy or the
        /// sleek carrier.
        /// </summary>
        private static bool IsHeavyCarrier(Entity e) { return e.GetHull().ID == HullManager.Carrier_Heavy?.ID; }
        private static bool IsHeavyCarrier2(Entity e) { return e.GetHull().ID == HullManager.Carrier_Heavy?.ID; }
        private static bool IsHeavyTHull(Entity e) { return e.GetHull().ID == HullManager.T_Heavy?.ID; }
        private static bool IsSuper3(Entity e) { return e.IsSuperEntity; }
        private static bool IsSleekCarrier(Entity e) { return e.GetHull().ID == HullManager.Carrier_Sleek?.ID; }
        private static bool IsSleekShieldCarrier(Entity e) { return e.GetHull().ID == HullManager.Carrier_SleekShield?.ID; }
        /// <summary>
        /// IsSuperEntity is checked first, so Faction is read only for super entities.
        /// </summary>
        private static bool IsCIRSuperEntity(Entity e) { return e.IsSuperEntity && e.Faction.Type == FactionType.CIR; }
        private static bool IsScowTurretCarrier(Entity e) { return e.GetHull().ID == HullManager.Carrier_ScowTurret?.ID; }
        private static bool IsScowCarrier(Entity e) { return e.GetHull().ID == HullManager.Carrier_Scow?.ID; }
        private static bool IsScowCarrier2(Entity e) { return e.GetHull().ID == HullManager.Carrier_Scow?.ID; }
        /// <summary>
        /// Escape-pod hull by ID, guarded against a null HullManager field like the other
        /// single-hull tests.
        /// </summary>
        private static bool IsEscapePod(Entity e) { return e.GetHull().ID == HullManager.D_EscapePod?.ID; }
        /// <summary>
        /// Same Hulls index lookup as IsTetherPoleHull, but membership is checked against
        /// SingleTrailers.
        /// </summary>
        private static bool IsSingleTrailer(Entity e) { return HullManager.SingleTrailers.Contains(HullManager.Hulls[(int)e.GetHull().ID]); }
        /// <summary>
        /// The IsWObject flag guards the cast: &amp;&amp; stops before casting for entities without
        /// the flag, and for flagged ones the WObject's Data.ID is compared with the
        /// SaturnWheelSign definition.
        /// </summary>
        private static bool IsSaturnWheelSign(Entity e) { return e.IsWObject && ((WObject)e).Data.ID == WObjectData.SaturnWheelSign.ID; }
        private static float NegativeX4(Entity e) { return -e.Position2D.X; }
        /// <summary>
        /// IsUnattached, IsUnattached2 and IsUnattached3 are each the complement of IsAttached.
        /// </summary>
        private static bool IsUnattached(Entity e) { return !e.IsAttached; }
        private static bool IsUnattached2(Entity e) { return !e.IsAttached; }
        private static bool IsUnattached3(Entity e) { return !e.IsAttached; }

        /// <summary>
        /// Looks the hull up in Hulls by its ID and checks it against TrashLevelPieces;
        /// IsRaceStartSegment does the same against RaceStartSegment.
        /// </summary>
        private static bool IsTrashLevelPiece(Entity e) { return HullManager.TrashLevelPieces.Contains(HullManager.Hulls[(int)e.GetHull().ID]); }
        private static bool IsTrashLevelPiece2(Entity e) { return HullManager.TrashLevelPieces.Contains(HullManager.Hulls[(int)e.GetHull().ID]); }
        private static bool IsRaceStartSegment(Entity e) { return HullManager.RaceStartSegment.Contains(HullManager.Hulls[(int)e.GetHull().ID]); }
        private static float SpawnTime13(Entity e) { return e.TimeOfSpawn; }
        /// <summary>
        /// GetHull() is called for each comparison, and the sleek comparison runs only when the
        /// heavy one fails.
        /// </summary>
        private static bool IsCarrier(Entity e) { return e.GetHull().ID == HullManager.Carrier_Heavy?.ID || e.GetHull().ID == HullManager.Carrier_Sleek?.ID; }
        private static bool IsCarrier2(Entity e) { return e.GetHull().ID == HullManager.Carrier_Heavy?.ID || e.GetHull().ID == HullManager.Carrier_Sleek?.ID; }
        private static float SpawnTime14(Entity e) { return e.TimeOfSpawn; }
        private static bool IsCarrier3(Entity e) { return e.GetHull().ID == HullManager.Carrier_Heavy?.ID || e.GetHull().ID == HullManager.Carrier_Sleek?.ID; }
        /// <summary>
        /// An entity spawned at 30 gives -30, lower than the -10 of one spawned at 10, so this
        /// reverses the order the SpawnTime keys give.
        /// </summary>
        private static float NegativeSpawnTime(Entity e) { return -e.TimeOfSpawn; }
        private static bool IsAttached(Entity e) { return e.IsAttached; }
        /// <summary>
        /// Attached entities in the CIR faction.
        /// </summary>
        private static bool IsAttachedCIR(Entity e) { return e.IsAttached && e.Faction.Type == FactionType.CIR; }

        /// <summary>
        /// Complement of a tri-hub match. If Base_TriHub is null, the right side is null, so this
        /// returns true for any entity whose hull ID is not null.
        /// </summary>
        private static bool IsNotTriHub(Entity e) { return !(e.GetHull().ID == HullManager.Base_TriHub?.ID); }
        /// <summary>
        /// Tri-hub hull and CIR faction must both hold; the hull is compared first, so Faction is
        /// read only for tri-hubs.
        /// </summary>
        private static bool IsCIRTriHub(Entity e) { return e.GetHull().ID == HullManager.Base_TriHub?.ID && e.Faction.Type == FactionType.CIR; }
        private static bool IsCIRTriHub2(Entity e) { return e.GetHull().ID == HullManager.Base_TriHub?.ID && e.Faction.Type == FactionType.CIR; }
        private static float NegativeY2(Entity e) { return -e.Position2D.Y; }
        private static bool IsCIRTriHub3(Entity e) { return e.GetHull().ID == HullManager.Base_TriHub?.ID && e.Faction.Type == FactionType.CIR; }
        private static float PositionY2(Entity e) { return e.Position2D.Y; }
        /// <summary>
        /// Large-shield base hull in the CIR faction; IsRunnersLargeShield makes the same check for
        /// Runners.
        /// </summary>
        private static bool IsCIRLargeShield(Entity e) { return e.GetHull().ID == HullManager.Base_LargeShield?.ID && e.Faction.Type == FactionType.CIR; }
        /// <summary>
        /// Negated large-hub match. Like IsNotTriHub, it passes every entity with a non-null hull
        /// ID when Base_LargeHub is null.
        /// </summary>
        private static bool IsNotLargeHub(Entity e) { return !(e.GetHull().ID == HullManager.Base_LargeHub?.ID); }
        private static bool IsCIRLargeHub(Entity e) { return e.GetHull().ID == HullManager.Base_LargeHub?.ID && e.Faction.Type == FactionType.CIR; }
        /// <summary>
        /// Scanner utility hull by ID, whatever the faction.
        /// </summary>
        private static bool IsScanner(Entity e) { return e.GetHull().ID == HullManager.Util_Scanner?.ID; }
        private static bool IsHeavyShieldCarrier(Entity e) { return e.GetHull().ID == HullManager.Carrier_HeavyShield?.ID; }
        private static bool IsRunnersLargeShield(Entity e) { return e.GetHull().ID == HullManager.Base_LargeShield?.ID && e.Faction.Type == FactionType.Runners; }
        private static bool IsNotTriHub2(Entity e) { return !(e.GetHull().ID == HullManager.Base_TriHub?.ID); }
        private static bool IsRunnersTriHub(Entity e) { return e.GetHull().ID == HullManager.Base_TriHub?.ID && e.Faction.Type == FactionType.Runners; }
        private static bool IsNotLargeHub2(Entity e) { return !(e.GetHull().ID == HullManager.Base_LargeHub?.ID); }
        private static bool IsRunnersLargeHub(Entity e) { return e.GetHull().ID == HullManager.Base_LargeHub?.ID && e.Faction.Type == FactionType.Runners; }
        /// <summary>
        /// Plex-capacitor utility hull in the Runners faction.
        /// </summary>
        private static bool IsRunnersPlexCapacitor(Entity e) { return e.GetHull().ID == HullManager.Util_PlexCapacitor?.ID && e.Faction.Type == FactionType.Runners; }
        private static bool IsLargeHub(Entity e) { return e.GetHull().ID == HullManager.Base_LargeHub?.ID; }
        /// <summary>
        /// Passes the ability ID from AbilityManager.MN_DecoyProjector to HasAbility; that field is
        /// read without ?., so it must be non-null when this runs.
        /// </summary>
        private static bool HasDecoyProjector(Entity e) { return e.HasAbility(AbilityManager.MN_DecoyProjector.ID); }
    }
}
