/*
 * Callbacks for the mission scripts that the event system invokes. They rename, face, launch,
 * heal, strip buffs from, spawn or remove a single Entity; point the camera at the local ship and
 * dim entity lighting; load hull pieces and attach factory parts to spawned super-entities; and
 * toggle the map screen. Several swap the delegates on CurrentMission that decide which abilities
 * are usable or which items auto-equip, so a later callback can undo an earlier one. All of them
 * work through static managers (CameraManager, ClientManager, SatelliteManager, HullManager,
 * CurrentMission), so their effects persist after the callback returns and depend on the order the
 * script calls them. Many are near-duplicates that differ only in a constant, such as the lighting
 * factor or a name string.
 */
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Factions;

using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GameStateManagement;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Util;
using CydeTia.Graphics;
using CydeTia.Graphics.PostProcessing;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.WaypointSystem;

using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Obstacles;


namespace CydeTia.Gameplay.Missions {
	public static partial class MissionManager {

		/// <summary>
		/// Gives the entity a velocity of -50 * 2.5 = -125 along X, with no Y or Z component.
		/// </summary>
		private static void LaunchAlongNegativeX(Entity e) {
			e.SetVelocity(new Vector3(-50 * 2.5f, 0, 0));
		}

		private static void MoveCameraToLocalShip4() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
		}

		/// <summary>
		/// Moves the entity into the CIR faction, then registers it with ClientManager as a
		/// billiard obstacle built from its bounding-sphere radius and maximum mass, with the
		/// spike-flail material. The obstacle gets a single-element faction list holding Runners,
		/// the flag true and Obstacle.ObstructAll.
		/// </summary>
		private static void MakeCirSpikeFlail(Entity e) {
			e.Faction = FactionManager.CIR;

			ClientManager.AddObstacle(new O_Billiard(e, e.BoundingSphere.Radius, e.Statistics.Mass.Max, ObstacleMaterialType.SpikeFlail), new Factions.FactionType[1] { 
				Factions.FactionType.Runners
			}, true, Obstacle.ObstructAll);
		}

		private static void NameThugemonThug(Entity e) {
			e.Name = ("Thugemon Thug");
		}

		private static void NameRydlio(Entity e) {
			e.Name = ("Rydlio");
		}

		/// <summary>
		/// Passes true, false, null to PrepareEntityForRemoval. The same call recurs in the
		/// UnderTheBigTop and TheCaretaker removal callbacks.
		/// </summary>
		private static void RemoveEntityWithoutMedia(Entity e) {
			e.PrepareEntityForRemoval(true, false, null);
		}

		/// <summary>
		/// Empties the queued camera moves, so any move already in CameraMoves does not play.
		/// </summary>
		private static void ClearCameraMoves7() {
			CameraManager.CameraMoves.Clear();
		}

		private static void ClearDebuffs9(Entity e) {
			e.RemoveAllDebuffs();
		}

		private static void ClearDebuffsThenBuffs(Entity e) {
			e.RemoveAllDebuffs();
			e.RemoveAllBuffs();
		}

		private static void FullRecoverKeepingCooldowns(Entity e) {
			e.FullRecover(false);
		}

		/// <summary>
		/// Zeroes current shield only, leaving the maximum untouched. It then sets the cooldown of
		/// the entity's critical time loop passive to 100000000, looked up by that ability's ID in
		/// the entity's ability table.
		/// </summary>
		private static void DrainShieldAndDisableTimeLoop(Entity e) {
			e.Statistics.Shield.Current = 0.0f;
			e.Abilities[AbilityManager.Passive_CriticalTimeLoop.ID].Cooldown = 100000000;
		}

		private static void DenselyDroneyFocusLocalShip() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
		}

		/// <summary>
		/// Calls LoadAndInitTrailers before LoadFactoryPieces on HullManager. The
		/// AssaultAndBatteries variant below makes the same two calls in the same order.
		/// </summary>
		private static void DenselyDroneyLoadFactoryPieces() {
			HullManager.LoadAndInitTrailers();
			HullManager.LoadFactoryPieces();
		}

		/// <summary>
		/// Runs the trailer attach logic on the spawned super-entity with its parameter dictionary.
		/// It then attaches parts from HullManager.FactorySingles under the key "factory" with 1.0f
		/// as the last argument. FactorySingles comes from the same HullManager whose
		/// LoadFactoryPieces the loader callbacks call.
		/// </summary>
		private static void DenselyDroneyAttachFactory(ASpawnSuperEntity a, Dictionary<string, object> p) {
			Level.TrailerAttachLogic(a, p);
			Level.GenericAttach(a, HullManager.FactorySingles, "factory", 1.0f);
		}

		private static void DenselyDroneyNameDronezigMkI(Entity e) {
			e.Name = ("Dronezig MK I");
		}

		/// <summary>
		/// Randomizes the entity's rotation, then forces the scanner buoy cone ability to activate
		/// with arguments 1.0f, 0.0f and false, then names it "Scanner".
		/// </summary>
		private static void DenselyDroneySetupScanner(Entity e) {
			e.RandomRotate();

			e.ForceAbilityActivation(AbilityManager.S_MN_ScannerBuoyCone.ID, 1.0f, 0.0f, false);

			e.Name = ("Scanner");

		}

		/// <summary>
		/// MoveScreenToTop and MoveScreenToBottom on the gameplay screen's MapScreen are used as a
		/// show/hide pair. The DefenseOfSeniors pair below makes the same calls.
		/// </summary>
		private static void DenselyDroneyShowMap() {
			GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToTop();
		}


		private static void DenselyDroneyHideMap() {
			GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToBottom();
		}

		/// <summary>
		/// NextDouble returns a value in [0, 1), so this is true for results below 0.1, about one
		/// call in ten. A roll of 0.05 returns true and 0.1 returns false.
		/// </summary>
		private static bool IsOneInTenRoll() {
			return ClientManager.Rand.NextDouble() < .1f;
		}

		/// <summary>
		/// Centers the active camera on the local ship, then scales entity lighting by 0.1. The
		/// other FocusLocalShip callbacks differ only in the factor: 0.2, 0.25, 0.3, 0.5, 0.125,
		/// 0.35, 0.225 or 0.333.
		/// </summary>
		private static void AssaultAndBatteriesFocusLocalShipDimmed() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);

			SatelliteManager.MultiplyEntityLighting(.1f);
		}

		private static void AssaultAndBatteriesLoadFactoryPieces() {
			HullManager.LoadAndInitTrailers();
			HullManager.LoadFactoryPieces();
		}

		private static void AssaultAndBatteriesAttachFactory(ASpawnSuperEntity a, Dictionary<string, object> p) {
			Level.TrailerAttachLogic(a, p);
			Level.GenericAttach(a, HullManager.FactorySingles, "factory", 1.0f);
		}

		private static void AssaultAndBatteriesNamePitaMember(Entity e) {
			e.Name = ("P.I.T.A Member");
		}

		private static void PreparePitaPete(Entity e) {
			e.Name = ("P.I.T.A Pete");
			e.FullRecover(false);

		}

		private static void ProtestorLookAtCirTriBase(Entity e) {
			e.LookAt(ETargets.CIRTriBase);
		}

		private static void PitaPeteLookAtCirTriBase(Entity e) {
			e.LookAt(ETargets.CIRTriBase);
		}

		private static void NamePitaProtestor(Entity e) {
			e.Name = ("P.I.T.A Protestor");

		}

		private static void AssaultAndBatteriesFullRecover(Entity e) {
			e.FullRecover(false);
		}

		private static void AssaultAndBatteriesSetFactionRunners(Entity e) {
			e.Faction = FactionManager.Runners;
		}

		private static void AssaultAndBatteriesNameDronezigMkIII(Entity e) {
			e.Name = ("Dronezig MK III");
		}

		/// <summary>
		/// Only a Live value of exactly 1 counts as alive. Any other value, including 0 or 2,
		/// returns false. IsAlive5 applies the same test.
		/// </summary>
		private static bool AssaultAndBatteriesIsAlive(Entity e) {
			return e.Live == 1;
		}

		private static void BlackBoxAffairFocusLocalShipDimmed() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
			SatelliteManager.MultiplyEntityLighting(.2f);
		}

		/// <summary>
		/// Fetches the factory piece stored under the key "dvorakMain" in the spawn parameters, via
		/// Level.GetFactoryPiece.
		/// </summary>
		private static AIShip GetDvorakMainPiece(Dictionary<string, object> p) {

			return Level.GetFactoryPiece(p, "dvorakMain");

		}

		private static void BlackBoxAffairNameDronezigMkI(Entity e) {
			e.Name = "Dronezig MK I";
		}

		private static void NameDronezigMkII(Entity e) {
			e.Name = "Dronezig MK II";
		}

		private static void BlackBoxAffairNameDronezigMkIII(Entity e) {
			e.Name = "Dronezig MK III";
		}

		private static void NameDronezigMkIV(Entity e) {
			e.Name = "Dronezig MK IV";
		}

		private static void NameDronezigMkV(Entity e) {
			e.Name = "Dronezig MK V";
		}

		/// <summary>
		/// Differs from the many FullRecover callbacks in this class only by passing true instead
		/// of false.
		/// </summary>
		private static void FullRecoverAndResetCooldowns(Entity e) {
			e.FullRecover(true);
		}

		private static void NameDronezigRepairBot(Entity e) {
			e.Name = "Dronezig Repair-bot";

		}

		private static void NameDronezigSwarmBot(Entity e) {
			e.Name = "Dronezig Swarm-bot";
		}

		private static void DefenseOfSeniorsFocusLocalShipDimmed() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
			SatelliteManager.MultiplyEntityLighting(.25f);
		}

		private static void DefenseOfSeniorsShowMap() {
			GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToTop();
		}

		private static void DefenseOfSeniorsHideMap() {
			GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToBottom();
		}

		/// <summary>
		/// Names the entity and turns it to face -X, the vector (-1, 0).
		/// </summary>
		private static void NameWardenWilma(Entity e) {
			e.Name = ("Warden Wilma");
			e.LookDir(-Vector2.UnitX);
		}

		/// <summary>
		/// Rejects every ability regardless of its ID, so used as an ability check it leaves
		/// nothing usable.
		/// </summary>
		private static bool WhenLapsCanKillDisallowAbilities(Ability a) {
			return false;
		}

		private static void WhenLapsCanKillFocusLocalShipDimmed() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
			SatelliteManager.MultiplyEntityLighting(.5f);
		}

		private static void WhenLapsCanKillFocusLocalShip() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
		}

		/// <summary>
		/// Spawns with flags true, false, false, the same arguments as the UnderTheBigTop and
		/// TheCaretaker spawn callbacks.
		/// </summary>
		private static void WhenLapsCanKillSpawnEntity(Entity e) {
			e.Spawn(true, false, false);
		}

		private static void LookDownAndFullRecover(Entity e) {
			e.LookDir(-Vector2.UnitY);
			e.FullRecover(false);
		}

		/// <summary>
		/// Clears all debuffs, then removes two specific buffs, target jamming and anchor mass, by
		/// ID. Other buffs stay. Each removal passes 99999 and 0, as the other by-ID removals in
		/// this class do.
		/// </summary>
		private static void WhenLapsCanKillClearRacerDebuffs(Entity e) {
			e.RemoveAllDebuffs();
			e.RemoveBuffsByID(BuffManager.State_TargetJamming.ID, 99999, 0);
			e.RemoveBuffsByID(BuffManager.S_AnchorMass.ID, 99999, 0);
		}

		/// <summary>
		/// Replaces CurrentMission.ValidAbilityCheck with a check that accepts every ability. This
		/// overrides any narrower check installed earlier, such as AllowOnlyHeatSeeker's.
		/// </summary>
		private static void WhenLapsCanKillEnableAllAbilities() {

			CurrentMission.ValidAbilityCheck = delegate(Ability a) {
				return true;
			};
		}

		/// <summary>
		/// Divides the track length by 500 after casting it to float, so the fraction survives. A
		/// length of 1250 gives 2.5, where integer division would give 2. GetTrackTimeAt700 does
		/// the same with 700, so 1400 gives 2.0.
		/// </summary>
		private static float GetTrackTimeAt500() {
			return (float)ACreateRaceTrack.TrackLength / 500f;
		}

		private static float GetTrackTimeAt700() {
			return (float)ACreateRaceTrack.TrackLength / 700f;
		}

		/// <summary>
		/// Moves the camera to the local ship first, then sets Distance to 100, so the close-up
		/// distance is applied to the new target. It also scales lighting by 0.25.
		/// </summary>
		private static void FocusLocalShipCloseUp() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);

			CameraManager.ActiveCamera.Distance = 100f;
			SatelliteManager.MultiplyEntityLighting(.25f);
		}

		/// <summary>
		/// Starts a fade to black with arguments 0.75f, 0, false, true on PostProcessManager.
		/// </summary>
		private static void FadeToBlackNoHold() {
			PostProcessManager.FadeToBlack(.75f, 0, false, true);
		}

		private static void UnderTheBigTopRemoveEntity(Entity e) {
			e.PrepareEntityForRemoval(true, false, null);
		}

		private static void UnderTheBigTopSpawnEntity(Entity e) {
			e.Spawn(true, false, false);

		}

		private static void UnderTheBigTopFullRecover(Entity e) {
			e.FullRecover(false);
		}

		private static void NamePlasmaThrower(Entity e) {
			e.Name = ("Plasma Thrower");

		}

		private static void NameTrapeseTwin(Entity e) {
			e.Name = ("Trapese Twin");
		}

		private static void NameTurretTamer(Entity e) {
			e.Name = ("Turret Tamer");

		}

		private static void NameClown(Entity e) {
			e.Name = ("Clown");
		}

		private static void NameBeardedLady(Entity e) {
			e.Name = ("Bearded Lady");

		}

		private static void LookLeftAndFullRecover(Entity e) {
			e.LookDir(-Vector2.UnitX);
			e.FullRecover(false);
		}

		/// <summary>
		/// Order is recover, face +X, then stop all entity states, so any state still running after
		/// the heal and turn is halted last.
		/// </summary>
		private static void RecoverFaceRightAndStopStates(Entity e) {
			e.FullRecover(false);
			e.LookDir(Vector2.UnitX);
			e.StopAllEntityStates();
		}

		private static void ThrilledToDeathFocusLocalShipDimmed() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
			SatelliteManager.MultiplyEntityLighting(.30f);
		}

		private static void NameRetiree(Entity e) {
			e.Name = ("Retiree");
		}

		private static void NameRetiredRunner(Entity e) {
			e.Name = ("Retired Runner");
		}

		/// <summary>
		/// Installs Rank2E as CurrentMission.ValidAutoEquipCheck, replacing whatever check was
		/// there before.
		/// </summary>
		private static void LimitAutoEquipToRank2() {
			CurrentMission.ValidAutoEquipCheck = Rank2E;
		}

		private static void NameRetiredGladiator(Entity e) {
			e.Name = "Retired Gladiator";
		}

		private static void NameRetiredBountyHunter(Entity e) {
			e.Name = "Retired Bounty Hunter";
		}

		private static void NameRetiredProspector(Entity e) {
			e.Name = "Retired Prospector";
		}

		private static void TrackingTheDeadFocusLocalShipDimmed() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);

			SatelliteManager.MultiplyEntityLighting(.1f);
		}

		/// <summary>
		/// Passes true as the first flag and false for the other five. The other asteroid loaders
		/// in this class make the same call, except LoadSparseAsteroidPieces.
		/// </summary>
		private static void TrackingTheDeadLoadAsteroidPieces() {
			HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
		}

		private static void TrackingTheDeadLookLeft(Entity e) {
			e.LookDir(-Vector2.UnitX);
		}

		private static void NameGhoul(Entity e) {
			e.Name = "Ghoul";
		}

		private static void PrepareProspector(Entity e) {
			e.Name = "Prospector";
			e.FullRecover(false);
		}

		/// <summary>
		/// Removes only the CinLock debuff by ID. Other debuffs and all buffs stay. The Disarm and
		/// Invulnerability callbacks below follow the same pattern for their single ID.
		/// </summary>
		private static void TrackingTheDeadRemoveCinLock(Entity e) {
			e.RemoveDebuffsByID(BuffManager.State_CinLock.ID, 99999, 0);
		}

		private static void TrackingTheDeadRemoveDisarm(Entity e) {
			e.RemoveDebuffsByID(BuffManager.State_Disarm.ID, 99999, 0);
		}

		private static void TrackingTheDeadRemoveInvulnerability(Entity e) {
			e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID, 99999, 0);
		}

		private static void NameReinforcementGhoul(Entity e) {
			e.Name = "Ghoul";
		}

		private static void ClearDebuffsAndInvulnerability(Entity e) {
			e.RemoveAllDebuffs();
			e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID, 99999, 0);
		}

		private static void AndZombiesFocusLocalShipDimmed() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
			SatelliteManager.MultiplyEntityLighting(.125f);
		}

		private static void AndZombiesLoadAsteroidPieces() {
			HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
		}

		/// <summary>
		/// Names the ship, faces it toward -X and sets its velocity to -5 along X. It therefore
		/// drifts slowly the way it faces, compared with the -125 of LaunchAlongNegativeX.
		/// </summary>
		private static void PrepareUnidentifiedShip(Entity e) {
			e.Name = "Unidentified Ship";
			e.LookDir(-Vector2.UnitX);
			e.SetVelocity(new Vector3(-5, 0, 0));
		}

		private static void AndZombiesClearDebuffs(Entity e) {
			e.RemoveAllDebuffs();
		}

		private static void AndZombiesNameZombie(Entity e) {
			e.Name = "Zombie";
		}

		private static void AndZombiesNameQuadZombie(Entity e) {
			e.Name = "Zombie";

		}

		private static void AndZombiesNameGrabber(Entity e) {
			e.Name = "Grabber";
		}

		private static void AndZombiesNameShielder(Entity e) {
			e.Name = "Shielder";
		}

		private static void TheCaretakerFocusLocalShipDimmed() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
			SatelliteManager.MultiplyEntityLighting(.2f);
		}

		/// <summary>
		/// Loads asteroid pieces with the same flags as the other loaders, then loads the coffins
		/// on HullManager.
		/// </summary>
		private static void LoadAsteroidPiecesAndCoffins() {
			HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
			HullManager.LoadCoffins();
		}

		private static void TheCaretakerSpawnEntity(Entity e) {
			e.Spawn(true, false, false);
		}

		private static void PrepareTheCaretaker(Entity e) {
			e.Name = ("The Caretaker");
			e.LookDir(-Vector2.UnitX);
			e.FullRecover(false);
		}

		private static void TheCaretakerRemoveEntity(Entity e) {
			e.PrepareEntityForRemoval(true, false, null);
		}

		private static void TheCaretakerClearDebuffs(Entity e) {
			e.RemoveAllDebuffs();
		}

		private static void TheCaretakerNameZombie(Entity e) {
			e.Name = "Zombie";
		}

		private static void TheCaretakerNameGrabber(Entity e) {
			e.Name = ("Grabber");
		}

		private static void TheCaretakerNameShielder(Entity e) {
			e.Name = ("Shielder");
		}

		/// <summary>
		/// Kills the entity with false as the argument, rather than going through
		/// PrepareEntityForRemoval like the removal callbacks.
		/// </summary>
		private static void TheCaretakerKillEntity(Entity e) {
			e.Kill(false);
		}

		/// <summary>
		/// Builds the hint text at call time from InputManager.GetMap("Ability Slot - A"), so the
		/// bracketed key reflects the current binding. HeatSeekerCoffinHint reads the same binding.
		/// </summary>
		private static string DisabledWarheadsHint() {
			return "Relax, the warheads have been disabled. Use [" + InputManager.GetMap("Ability Slot - A") + "] to fire them.";
		}

		/// <summary>
		/// Replaces CurrentMission.ValidAbilityCheck with a delegate that accepts an ability only
		/// when its ID equals the heat seeker's ID. Every other ability fails until another
		/// callback installs a new check.
		/// </summary>
		private static void AllowOnlyHeatSeeker() {



			CurrentMission.ValidAbilityCheck = delegate(Ability a) {
				return (a.ID == AbilityManager.P_HeatSeeker.ID);
			};
		}

		private static string HeatSeekerCoffinHint() {
			return "Use heat seeking rockets to find coffin with a sage in it. (Bound to [" + InputManager.GetMap("Ability Slot - A") + "])";
		}

		private static void TheCaretakerClearHostDebuffs(Entity e) {
			e.RemoveAllDebuffs();
		}

		/// <summary>
		/// Removes the minimum-heat buff by ID with the same 99999, 0 arguments used elsewhere.
		/// </summary>
		private static void RemoveMinHeat(Entity e) {
			e.RemoveBuffsByID(BuffManager.S_MINHEAT.ID, 99999, 0);

		}

		/// <summary>
		/// Looks up the heat seeker slot by ID and casts it with "as" to FireHeatSeeker before
		/// setting its projectile damage to zero. If that slot holds another ability type, the cast
		/// yields null and the assignment throws NullReferenceException.
		/// </summary>
		private static void ZeroHeatSeekerDamage(Entity e) {
			(e.Abilities[AbilityManager.P_HeatSeeker.ID] as FireHeatSeeker).ProjectileDamage = 0.0f;
		}

		private static void FocusLocalShipLighting035() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
			SatelliteManager.MultiplyEntityLighting(.35f);
		}

		private static void LoadUninhabitedAsteroidPieces() {
			HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
		}

		private static void FullRecoverKeepingCooldowns2(Entity e) {
			e.FullRecover(false);
		}

		private static void NameFeralMohmil2(Entity e) {
			e.Name = "Feral Mohmil";
		}

		/// <summary>
		/// Converts the integer kill count to float, so 3 kills returns 3.0f.
		/// </summary>
		private static float GetKillCount2(Entity e) {
			return (float)e.KillCount;
		}

		private static void FocusLocalShipLighting0225() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
			SatelliteManager.MultiplyEntityLighting(.225f);
		}

		/// <summary>
		/// Unlike the other asteroid loaders, this passes false as the first flag and true, held in
		/// setDefault, as the second.
		/// </summary>
		private static void LoadSparseAsteroidPieces() {
			bool setDefault = true;

			HullManager.LoadAndInitAsteroidPieces(false, setDefault, false, false, false, false);
		}

		private static void LookLeft5(Entity e) {
			e.LookDir(-Vector2.UnitX);
		}

		private static void NameNyrceffWithoutTurning(Entity e) {
			e.Name = "Nyrceff";
		}

		private static void ClearDebuffs10(Entity e) {
			e.RemoveAllDebuffs();
		}

		private static void FullRecoverKeepingCooldowns3(Entity e) {
			e.FullRecover(false);
		}

		private static bool IsAlive5(Entity e) {
			return e.Live == 1;
		}

		private static void NameFeralMohmil3(Entity e) {
			e.Name = ("Feral Mohmil");

		}

		private static void SetFactionRunners2(Entity e) {
			e.Faction = FactionManager.Runners;
		}

		/// <summary>
		/// Sets piloting to 0.5.
		/// </summary>
		private static void SetHalfPiloting(Entity e) {
			e.SetPiloting(.5f);
		}

		/// <summary>
		/// Removes the client path registered under the key "follow". The key must match the name
		/// the path was added with.
		/// </summary>
		private static void RemoveFollowPath() {
			ClientManager.RemovePath("follow");
		}

		private static void NameNyrceffWithoutTurning2(Entity e) {
			e.Name = ("Nyrceff");
		}

		/// <summary>
		/// Names the entity and turns on DynamicHostility, leaving its faction unchanged.
		/// </summary>
		private static void NameCirNavyWithDynamicHostility(Entity e) {
			e.Name = ("CIR Navy");
			e.DynamicHostility = true;
		}

		private static void FocusLocalShipLighting0333() {
			CameraManager.ActiveCamera.MoveTo((CydeTia.Gameplay.Entities.Entity)ClientManager.LocalShip);
			SatelliteManager.MultiplyEntityLighting(.333f);
		}

		private static void LoadUninhabitedAsteroidPieces2() {
			HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
		}
	}
}
