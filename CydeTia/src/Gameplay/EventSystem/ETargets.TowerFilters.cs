/*
 * Holds static tests and numeric keys over a single Entity. Each bool method decides whether an
 * entity matches by comparing its hull ID with an entry in HullManager, its faction type, its
 * owner, looked up by UID in ClientManager.EByID, or membership in a tower or outpost set via
 * CheckValid. Each float method maps an entity to a number: death time, hit time, UID, X position
 * or its negation, beacon count, or a +1/-1 flag for which horizontal band around MOBALaneHeight
 * its Y lies in. The methods hold no state of their own and only read the entity and these shared
 * lookups.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.EventSystem
{
    public partial class ETargets
    {
        static bool IsRunnerTowerCore(Entity e)
        {
            // The ?. yields null instead of throwing when MobaTowerCore is unset, so no entity's
            // hull ID can match it if ID is a value type. Both the hull and the faction must
            // match.
            bool val = e.GetHull().ID == HullManager.MobaTowerCore?.ID && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static float DeathTimeKey(Entity e)
        {
            // TimeOfDeath is returned unchanged, so entities that died earlier get smaller keys.
            float val = e.TimeOfDeath;
            return val;
        }

        static bool IsRunnerTowerChild(Entity e)
        {
            // The owner is found by indexing EByID with UIDofOwner. The non-zero check runs first,
            // and && short-circuits, so entities with owner UID 0 never reach the lookup. Unlike
            // the outpost tests below, there is no ContainsKey check before indexing.
            bool val = e.UIDofOwner != 0 && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static bool IsCIRTowerOwned(Entity e)
        {
            // Ownership is tested through CheckOwnedBy against the tower hull rather than by
            // comparing the owner's hull ID directly as IsRunnerTowerChild does.
            bool val = e.CheckOwnedBy(HullManager.MobaTower) && e.Faction.Type == FactionType.CIR;
            return val;
        }

        static float DeathTimeKey2(Entity e)
        {
            float val = e.TimeOfDeath;
            return val;
        }

        static bool IsCIRTowerCore(Entity e)
        {
            bool val = e.GetHull().ID == HullManager.MobaTowerCore?.ID && e.Faction.Type == FactionType.CIR;
            return val;
        }

        static bool IsRunnerTowerOwned(Entity e)
        {
            bool val = e.CheckOwnedBy(HullManager.MobaTower) && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static float DeathTimeKey3(Entity e)
        {
            float val = e.TimeOfDeath;
            return val;
        }

        static bool IsRunnerTowerCore2(Entity e)
        {
            // Same test as IsRunnerTowerCore.
            bool val = e.GetHull().ID == HullManager.MobaTowerCore?.ID && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static bool IsFreeCIREntity(Entity e)
        {
            // An entity counts as free only if it is neither attached nor a super entity, and it
            // must also belong to CIR.
            bool val = !e.IsAttached && !e.IsSuperEntity && e.Faction.Type == FactionType.CIR;
            return val;
        }

        static bool IsFreeRunnerEntity(Entity e)
        {
            bool val = !e.IsAttached && !e.IsSuperEntity && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static bool IsBullOrManagement(Entity e)
        {
            // Matches either of two hulls regardless of faction. A null HullManager entry simply
            // fails its half of the ||.
            bool val = e.GetHull().ID == HullManager.D_Bull?.ID || e.GetHull().ID == HullManager.Management_Body?.ID;
            return val;
        }

        static float UIDKey(Entity e)
        {
            // UID is returned as a float. If UID is an integer type, values above 16,777,216 can
            // round to the same float, so two such entities may get equal keys.
            float val = e.UID;
            return val;
        }

        static bool IsCIRTower(Entity e)
        {
            bool val = e.GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.CIR;
            return val;
        }

        static float PositiveLaneKey(Entity e)
        {
            // Returns 1 for entities above the band and -1 otherwise. With MOBALaneHeight 100, Y
            // 150 gives 1, while Y 100 gives -1 because the test is strict.
            float val = e.Position2D.Y > MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsCIRTower2(Entity e)
        {
            bool val = e.GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.CIR;
            return val;
        }

        static float CentreLaneKey(Entity e)
        {
            // Returns 1 when Y lies strictly inside the band from -MOBALaneHeight to
            // +MOBALaneHeight. With height 100, Y -50 gives 1 and Y -100 gives -1. An entity at
            // exactly ±height gets -1 from all three band keys.
            float val = Math.Abs(e.Position2D.Y) < MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsCIRTower3(Entity e)
        {
            bool val = e.GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.CIR;
            return val;
        }

        static float NegativeLaneKey(Entity e)
        {
            // Mirror of the positive band. With height 100, Y -150 gives 1 and Y -100 gives -1.
            float val = e.Position2D.Y < -MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsRunnerTower(Entity e)
        {
            // Same test as IsCIRTower but for the Runners faction. IsRunnerTower2 and
            // IsRunnerTower3 repeat it.
            bool val = e.GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static float PositiveLaneKey2(Entity e)
        {
            float val = e.Position2D.Y > MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsRunnerTower2(Entity e)
        {
            bool val = e.GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static float CentreLaneKey2(Entity e)
        {
            float val = Math.Abs(e.Position2D.Y) < MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsRunnerTower3(Entity e)
        {
            bool val = e.GetHull().ID == HullManager.MobaTower?.ID && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static float NegativeLaneKey2(Entity e)
        {
            float val = e.Position2D.Y < -MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsCIROutpostStructure(Entity e)
        {
            // ContainsKey is checked before indexing, so an owner UID of 0 or one missing from
            // EByID returns false instead of failing the lookup. The owner must have the outpost
            // hull, and the entity itself must be CIR.
            bool val = ClientManager.EByID.ContainsKey(e.UIDofOwner) && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Base_Outpost?.ID && e.Faction.Type == FactionType.CIR;
            return val;
        }

        static float PositiveLaneKey3(Entity e)
        {
            float val = e.Position2D.Y > MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsCIROutpostStructure2(Entity e)
        {
            bool val = ClientManager.EByID.ContainsKey(e.UIDofOwner) && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Base_Outpost?.ID && e.Faction.Type == FactionType.CIR;
            return val;
        }

        static float CentreLaneKey3(Entity e)
        {
            float val = Math.Abs(e.Position2D.Y) < MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsCIROutpostStructure3(Entity e)
        {
            bool val = ClientManager.EByID.ContainsKey(e.UIDofOwner) && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Base_Outpost?.ID && e.Faction.Type == FactionType.CIR;
            return val;
        }

        static float NegativeLaneKey3(Entity e)
        {
            float val = e.Position2D.Y < -MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsRunnerOutpostStructure(Entity e)
        {
            // Same owner check as the CIR variant, with the entity required to be Runners.
            bool val = ClientManager.EByID.ContainsKey(e.UIDofOwner) && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Base_Outpost?.ID && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static float PositiveLaneKey4(Entity e)
        {
            float val = e.Position2D.Y > MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsRunnerOutpostStructure2(Entity e)
        {
            bool val = ClientManager.EByID.ContainsKey(e.UIDofOwner) && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Base_Outpost?.ID && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static float CentreLaneKey4(Entity e)
        {
            float val = Math.Abs(e.Position2D.Y) < MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsRunnerOutpostStructure3(Entity e)
        {
            bool val = ClientManager.EByID.ContainsKey(e.UIDofOwner) && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Base_Outpost?.ID && e.Faction.Type == FactionType.Runners;
            return val;
        }

        static float NegativeLaneKey4(Entity e)
        {
            float val = e.Position2D.Y < -MOBALaneHeight ? 1 : -1;
            return val;
        }

        static bool IsBottomCIRTower(Entity e)
        {
            // Membership is decided entirely by the BottomTowersCIR set's CheckValid, called with
            // false as its second argument.
            bool val = BottomTowersCIR.CheckValid(e, false);
            return val;
        }

        static float ReverseXKey(Entity e)
        {
            // Negating X gives entities further along +X smaller keys. X 300 gives -300 and X -200
            // gives 200.
            float val = -e.Position2D.X;
            return val;
        }

        static bool IsMiddleCIRTower(Entity e)
        {
            bool val = MiddleTowersCIR.CheckValid(e, false);
            return val;
        }

        static float ReverseXKey2(Entity e)
        {
            float val = -e.Position2D.X;
            return val;
        }

        static bool IsTopCIRTower(Entity e)
        {
            bool val = TopTowersCIR.CheckValid(e, false);
            return val;
        }

        static float ReverseXKey3(Entity e)
        {
            float val = -e.Position2D.X;
            return val;
        }

        static bool IsBottomRunnerTower(Entity e)
        {
            bool val = BottomTowersRunners.CheckValid(e, false);
            return val;
        }

        static float XKey(Entity e)
        {
            // Unlike the CIR keys above, X is not negated, so smaller X gives a smaller key. X
            // -200 gives -200 and X 300 gives 300.
            float val = e.Position2D.X;
            return val;
        }

        static bool IsMiddleRunnerTower(Entity e)
        {
            bool val = MiddleTowersRunners.CheckValid(e, false);
            return val;
        }

        static float XKey2(Entity e)
        {
            float val = e.Position2D.X;
            return val;
        }

        static bool IsTopRunnerTower(Entity e)
        {
            bool val = TopTowersRunners.CheckValid(e, false);
            return val;
        }

        static float XKey3(Entity e)
        {
            float val = e.Position2D.X;
            return val;
        }

        static bool IsBottomCIRTower2(Entity e)
        {
            // Same test as IsBottomCIRTower, and the numbered variants that follow repeat their
            // first versions.
            bool val = BottomTowersCIR.CheckValid(e, false);
            return val;
        }

        static float ReverseXKey4(Entity e)
        {
            float val = -e.Position2D.X;
            return val;
        }

        static bool IsMiddleCIRTower2(Entity e)
        {
            bool val = MiddleTowersCIR.CheckValid(e, false);
            return val;
        }

        static float ReverseXKey5(Entity e)
        {
            float val = -e.Position2D.X;
            return val;
        }

        static bool IsTopCIRTower2(Entity e)
        {
            bool val = TopTowersCIR.CheckValid(e, false);
            return val;
        }

        static float ReverseXKey6(Entity e)
        {
            float val = -e.Position2D.X;
            return val;
        }

        static bool IsBottomRunnerTower2(Entity e)
        {
            bool val = BottomTowersRunners.CheckValid(e, false);
            return val;
        }

        static float XKey4(Entity e)
        {
            float val = e.Position2D.X;
            return val;
        }

        static bool IsMiddleRunnerTower2(Entity e)
        {
            bool val = MiddleTowersRunners.CheckValid(e, false);
            return val;
        }

        static float XKey5(Entity e)
        {
            float val = e.Position2D.X;
            return val;
        }

        static bool IsTopRunnerTower2(Entity e)
        {
            bool val = TopTowersRunners.CheckValid(e, false);
            return val;
        }

        static float XKey6(Entity e)
        {
            float val = e.Position2D.X;
            return val;
        }

        static bool IsNeutralOutpost(Entity e)
        {
            // FactionType.NULL is tested first, so the hull lookup runs only for entities of that
            // faction.
            bool val = e.Faction.Type == FactionType.NULL && e.GetHull().ID == HullManager.Base_Outpost?.ID;
            return val;
        }

        static bool IsRunnerOutpost(Entity e)
        {
            // The entity itself must carry the outpost hull. The structure tests below instead
            // check the hull of the entity's owner.
            bool val = e.Faction.Type == FactionType.Runners && e.GetHull().ID == HullManager.Base_Outpost?.ID;
            return val;
        }

        static bool IsNeutralOutpostStructure(Entity e)
        {
            // The faction test comes first, and the ContainsKey guard protects the EByID index
            // that follows it.
            bool val = e.Faction.Type == FactionType.NULL && ClientManager.EByID.ContainsKey(e.UIDofOwner) && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Base_Outpost?.ID;
            return val;
        }

        static bool IsRunnerOwnedOutpostStructure(Entity e)
        {
            bool val = e.Faction.Type == FactionType.Runners && ClientManager.EByID.ContainsKey(e.UIDofOwner) && ClientManager.EByID[e.UIDofOwner].GetHull().ID == HullManager.Base_Outpost?.ID;
            return val;
        }

        static bool IsAnyCIROutpostStructure(Entity e)
        {
            // Defers to AllCIROutpostStructures.CheckValid rather than repeating the owner-hull
            // comparison.
            bool val = AllCIROutpostStructures.CheckValid(e, false);
            return val;
        }

        static float HitTimeKey(Entity e)
        {
            // TimeOfHit is returned unchanged, so entities hit earlier get smaller keys.
            float val = e.TimeOfHit;
            return val;
        }

        static bool IsAnyRunnerOutpostStructure(Entity e)
        {
            bool val = AllRunnerOutpostStructures.CheckValid(e, false);
            return val;
        }

        static float HitTimeKey2(Entity e)
        {
            float val = e.TimeOfHit;
            return val;
        }

        static bool IsLargeRepulsor(Entity e)
        {
            // Hull ID is the only test. Faction and ownership are ignored.
            bool val = e.GetHull().ID == HullManager.Base_LargeRepulsor?.ID;
            return val;
        }

        static float BeaconCountKey(Entity e)
        {
            // The number of UIDs in BeaconOwnerUIDs becomes the key. An empty collection gives 0.
            float val = e.BeaconOwnerUIDs.Count;
            return val;
        }
    }
}
