/*
 * Small static hooks that mission scripts call to stage scenes and gate play. Each hook touches
 * shared state: CurrentMission (map flag, ability predicate, choices), ClientManager.LocalShip for
 * the camera, post-processing and UI messages, or a single Entity passed in to spawn, name, turn,
 * heal, strip debuffs from or remove. Pilot choices are written under the key "win" and read back
 * as booleans. A wave counter in EventManager is advanced by one hook and read by several message
 * builders, so the text they produce depends on whether AdvanceWave has already run.
 */
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Audio;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.PostProcessing;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Abilities.PassiveAbilities;
using CydeTia.GameStateManagement.Screens;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Delegates to PostProcessManager.FadeToBlack with fixed arguments; the fade itself is
        /// done there.
        /// </summary>
        private static void FadeInOnLoad()
        {
            PostProcessManager.FadeToBlack(1, 1, true, true);
        }

        /// <summary>
        /// Shows the HUD first and then enables the mission map; ShowHudAndLoadTrash does the same
        /// two steps in the opposite order and also loads trash objects.
        /// </summary>
        private static void ShowHudAndEnableMap()
        {
            HudMainScreen.Show();
            CurrentMission.MapEnabled = true;
        }

        /// <summary>
        /// Rejects every ability. It has the same Ability-to-bool shape as the lambda that
        /// EnableAllAbilities stores in CurrentMission.ValidAbilityCheck, so it can serve as a
        /// lock-everything predicate.
        /// </summary>
        private static bool DisallowAbilities(Ability a)
        {
            return false;
        }

        /// <summary>
        /// Moves the active camera to the local ship and scales entity lighting by 0.3. The
        /// Darkened variants use 0.25 instead, for a darker scene.
        /// </summary>
        private static void FocusLocalShipDimmed()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.3f);
        }

        private static void FocusLocalShip()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        /// <summary>
        /// Spawns with flags (true, false, false); SpawnEntityFully passes all true and
        /// RespawnAndRecover passes (true, false, true), so these are not interchangeable.
        /// </summary>
        private static void SpawnEntity(Entity e)
        {
            e.Spawn(true, false, false);
        }

        /// <summary>
        /// -Vector2.UnitY is (0, -1), the heading shared by every FaceForward hook and by
        /// PrepareSprintDaison.
        /// </summary>
        private static void FaceForward(Entity e)
        {
            e.LookDir(-Vector2.UnitY);
        }

        /// <summary>
        /// Clears all debuffs, then also removes the TargetJamming and AnchorMass entries by ID
        /// through the buff-removal path. It passes the same fixed extra arguments each time, so an
        /// entity starts from a clean state whatever it carried before.
        /// </summary>
        private static void ClearRacerDebuffs(Entity e)
        {
            e.RemoveAllDebuffs();
            e.RemoveBuffsByID(BuffManager.State_TargetJamming.ID, 99999, 0);
            e.RemoveBuffsByID(BuffManager.S_AnchorMass.ID, 99999, 0);
        }

        /// <summary>
        /// Replaces the ability predicate with one that accepts everything. It stays in effect
        /// until another hook assigns ValidAbilityCheck again.
        /// </summary>
        private static void EnableAllAbilities()
        {
            CurrentMission.ValidAbilityCheck = (a) => true;
        }

        /// <summary>
        /// Same reject-all predicate as DisallowAbilities.
        /// </summary>
        private static bool DisallowAbilities2(Ability a)
        {
            return false;
        }

        private static void FocusLocalShipDimmed2()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.3f);
        }

        private static void FocusLocalShip2()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        /// <summary>
        /// Same spawn flags as SpawnEntity.
        /// </summary>
        private static void SpawnEntity2(Entity e)
        {
            e.Spawn(true, false, false);
        }

        private static void FaceForward2(Entity e)
        {
            e.LookDir(-Vector2.UnitY);
        }

        /// <summary>
        /// Only sets the display name; position, health and debuffs are untouched.
        /// </summary>
        private static void NameSchumacher(Entity e)
        {
            e.Name = "Schumacher";
        }

        private static void NameSprintDaison(Entity e)
        {
            e.Name = "Sprint Daison";
        }

        /// <summary>
        /// Same three removals as ClearRacerDebuffs, in the same order.
        /// </summary>
        private static void ClearRacerDebuffs2(Entity e)
        {
            e.RemoveAllDebuffs();
            e.RemoveBuffsByID(BuffManager.State_TargetJamming.ID, 99999, 0);
            e.RemoveBuffsByID(BuffManager.S_AnchorMass.ID, 99999, 0);
        }

        /// <summary>
        /// Same accept-all assignment as EnableAllAbilities.
        /// </summary>
        private static void EnableAllAbilities2()
        {
            CurrentMission.ValidAbilityCheck = (a) => true;
        }

        private static bool DisallowAbilities3(Ability a)
        {
            return false;
        }

        private static void FocusLocalShipDimmed3()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.3f);
        }

        private static void FocusLocalShip3()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void SpawnEntity3(Entity e)
        {
            e.Spawn(true, false, false);
        }

        private static void FaceForward3(Entity e)
        {
            e.LookDir(-Vector2.UnitY);
        }

        private static void NameSchumacher2(Entity e)
        {
            e.Name = "Schumacher";
        }

        private static void ClearRacerDebuffs3(Entity e)
        {
            e.RemoveAllDebuffs();
            e.RemoveBuffsByID(BuffManager.State_TargetJamming.ID, 99999, 0);
            e.RemoveBuffsByID(BuffManager.S_AnchorMass.ID, 99999, 0);
        }

        private static void EnableAllAbilities3()
        {
            CurrentMission.ValidAbilityCheck = (a) => true;
        }

        /// <summary>
        /// Predicate that passes only abilities whose IsSageAbility flag is set, fitting the same
        /// Ability-to-bool slot as the other ability predicates.
        /// </summary>
        private static bool IsSageAbility(Ability e)
        {
            return e.IsSageAbility;
        }

        private static void FocusLocalShip4()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        /// <summary>
        /// Names the entity, turns it to (0, -1) and fully recovers it in one call, combining three
        /// steps that other hooks do separately.
        /// </summary>
        private static void PrepareSprintDaison(Entity e)
        {
            e.Name = "Sprint Daison";
            e.LookDir(-Vector2.UnitY);
            e.FullRecover(false);
        }

        /// <summary>
        /// Forces activation of the TetherBuoy ability by its ID before naming the entity; the same
        /// activation without renaming is ActivateTetherBuoy.
        /// </summary>
        private static void TetherAndNameHijacker(Entity e)
        {
            e.ForceAbilityActivation(AbilityManager.D_TetherBuoy.ID, 1, 0, true);
            e.Name = "Hijacker";
        }

        /// <summary>
        /// Removes only the Disarm debuff, through the debuff path, unlike the racer hooks that go
        /// through the buff path.
        /// </summary>
        private static void RemoveDisarm(Entity e)
        {
            e.RemoveDebuffsByID(BuffManager.State_Disarm.ID, 99999, 0);
        }

        /// <summary>
        /// Turns toward whatever ETargets.Host resolves to, then sets the name.
        /// </summary>
        private static void NameSpacecarMom(Entity e)
        {
            e.LookAt(ETargets.Host);
            e.Name = "SPACECAR Mom";
        }

        private static bool DisallowAbilities4(Ability a)
        {
            return false;
        }

        /// <summary>
        /// Same as FocusLocalShipDimmed but with a 0.25 lighting factor.
        /// </summary>
        private static void FocusLocalShipDarkened()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.25f);
        }

        private static void FocusLocalShip5()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void SpawnEntity4(Entity e)
        {
            e.Spawn(true, false, false);
        }

        private static void FaceForward4(Entity e)
        {
            e.LookDir(-Vector2.UnitY);
        }

        /// <summary>
        /// Renames and fully recovers; PrepareSwayson and PrepareSwayson2 follow the same two
        /// steps.
        /// </summary>
        private static void PrepareAgronut(Entity e)
        {
            e.Name = "Agronut";
            e.FullRecover(false);
        }

        private static void PrepareSwayson(Entity e)
        {
            e.Name = "Swayson";
            e.FullRecover(false);
        }

        /// <summary>
        /// Queues the entity for removal with fixed arguments; RemoveEntity2 through RemoveEntity4
        /// are identical.
        /// </summary>
        private static void RemoveEntity(Entity e)
        {
            e.PrepareEntityForRemoval(true, false, null);
        }

        private static void NameBarrierBuoy(Entity e)
        {
            e.Name = "Barrier Buoy";
        }

        private static void ClearRacerDebuffs4(Entity e)
        {
            e.RemoveAllDebuffs();
            e.RemoveBuffsByID(BuffManager.State_TargetJamming.ID, 99999, 0);
            e.RemoveBuffsByID(BuffManager.S_AnchorMass.ID, 99999, 0);
        }

        /// <summary>
        /// Same forced TetherBuoy activation as TetherAndNameHijacker, without the rename.
        /// </summary>
        private static void ActivateTetherBuoy(Entity e)
        {
            e.ForceAbilityActivation(AbilityManager.D_TetherBuoy.ID, 1, 0, true);
        }

        private static void EnableAllAbilities4()
        {
            CurrentMission.ValidAbilityCheck = (a) => true;
        }

        private static void RemoveEntity2(Entity e)
        {
            e.PrepareEntityForRemoval(true, false, null);
        }

        /// <summary>
        /// Vector2.UnitX is (1, 0), a quarter turn from the (0, -1) forward heading.
        /// </summary>
        private static void FaceRight(Entity e)
        {
            e.LookDir(Vector2.UnitX);
        }

        /// <summary>
        /// Records "race" under the "win" key on CurrentMission. ChooseKill and ChooseSteal write
        /// different values under the same key.
        /// </summary>
        private static void ChooseRace()
        {
            Pilot.SetChoice(CurrentMission, "win", "race");
        }

        private static void ChooseKill()
        {
            Pilot.SetChoice(CurrentMission, "win", "kill");
        }

        private static void ChooseSteal()
        {
            Pilot.SetChoice(CurrentMission, "win", "steal");
        }

        private static void FocusLocalShipDarkened2()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.25f);
        }

        /// <summary>
        /// Reads the "win" choice from the Piracy mission, whereas the Choose hooks write to
        /// CurrentMission. The two meet only when Piracy is the current mission.
        /// </summary>
        private static bool IsRaceChosen()
        {
            return Pilot.CheckChoice(Piracy, "win", "race");
        }

        private static bool IsKillChosen()
        {
            return Pilot.CheckChoice(Piracy, "win", "kill");
        }

        private static void PrepareSwayson2(Entity e)
        {
            e.Name = "Swayson";
            e.FullRecover(false);
        }

        /// <summary>
        /// Exact negation of IsKillChosen, reading the same mission and key.
        /// </summary>
        private static bool IsKillNotChosen()
        {
            return !Pilot.CheckChoice(Piracy, "win", "kill");
        }

        private static void NameAgronut(Entity e)
        {
            e.Name = "Agronut";
        }

        private static void FocusLocalShipDarkened3()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.25f);
        }

        /// <summary>
        /// Loads and initializes trailers before loading the two named store hulls.
        /// </summary>
        private static void LoadStoreHulls()
        {
            HullManager.LoadAndInitTrailers();
            HullManager.LoadStores(new string[] { "7r", "skwellBurger" });
        }

        /// <summary>
        /// The vector (0.6, -0.5) is not unit length (about 0.78). It points mostly along +X and
        /// partly toward the -Y forward heading, between FaceRight and FaceForward.
        /// </summary>
        private static void FacePatronDirection(Entity e)
        {
            e.LookDir(new Vector2(0.6f, -0.5f));
        }

        private static void NamePatron(Entity e)
        {
            e.Name = "Patron";
        }

        private static void NameMohmishPatron(Entity e)
        {
            e.Name = "Mohmish Patron";
        }

        private static void NameAngryDiner(Entity e)
        {
            e.Name = "Angry Diner";
        }

        /// <summary>
        /// Calls SetPlayerTarget with 0 and false on this one entity.
        /// </summary>
        private static void ResetPlayerTarget(Entity e)
        {
            e.SetPlayerTarget(0, false);
        }

        /// <summary>
        /// Strips debuffs before moving the entity to the FactionManager.CIR faction object.
        /// </summary>
        private static void ClearDebuffsAndJoinCir(Entity e)
        {
            e.RemoveAllDebuffs();
            e.Faction = FactionManager.CIR;
        }

        private static void RemoveEntity3(Entity e)
        {
            e.PrepareEntityForRemoval(true, false, null);
        }

        private static void FocusLocalShip6()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void NameSolicitor(Entity e)
        {
            e.Name = "R-Corps Solicitor";
        }

        private static void NameSkwellBurgerRep(Entity e)
        {
            e.Name = "Skwell Burger Rep";
        }

        /// <summary>
        /// Acts on the ETargets.Escort group rather than on a passed entity, giving it a
        /// one-element name list.
        /// </summary>
        private static void NameEscortKewbwich()
        {
            ETargets.Escort.SetNames(new string[] { "Kewbwich" });
        }

        private static void FocusLocalShip7()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void FocusLocalShip8()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void RemoveEntity4(Entity e)
        {
            e.PrepareEntityForRemoval(true, false, null);
        }

        /// <summary>
        /// Sets the name, turns to (-1, 0) and enables DynamicHostility on the entity.
        /// </summary>
        private static void PrepareDrone(Entity e)
        {
            e.Name = "R-Corps Drone";
            e.LookDir(-Vector2.UnitX);
            e.DynamicHostility = true;
        }

        private static void FocusLocalShip9()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        /// <summary>
        /// Turns toward the host and fully recovers, in addition to naming.
        /// </summary>
        private static void PrepareSkali(Entity e)
        {
            e.Name = "Skali";
            e.LookAt(ETargets.Host);
            e.FullRecover(false);
        }

        /// <summary>
        /// Plays both effects in the same order and with the same arguments as PlayFeint followed
        /// by PlayVisionLoss.
        /// </summary>
        private static void PlayFeintAndVisionLoss()
        {
            PostProcessManager.PlayFeint(null, 1, true, false);
            PostProcessManager.PlayVisionLoss(1, 1, true, false);
        }

        private static void PlayVisionLoss()
        {
            PostProcessManager.PlayVisionLoss(1, 1, true, false);
        }

        private static void PlayFeint()
        {
            PostProcessManager.PlayFeint(null, 1, true, false);
        }

        private static void FaceHost(Entity e)
        {
            e.LookAt(ETargets.Host);
        }

        private static void NameMarauder(Entity e)
        {
            e.Name = "R-Corps Marauder";
        }

        /// <summary>
        /// Posts a completion message tagged SBType.KillStreaks, like AnnounceOpponentDefeated;
        /// AnnounceSuddenDeath uses an alert message instead.
        /// </summary>
        private static void AnnounceReinforcements()
        {
            UIManager.AddCompletionMessage("Reinforcements have arrived!", null, 0, null, null, SBType.KillStreaks);
        }

        /// <summary>
        /// Recovers before naming, the reverse of the other Prepare hooks; both steps run either
        /// way.
        /// </summary>
        private static void PrepareSwellBurgerRep(Entity e)
        {
            e.FullRecover(false);
            e.Name = "Swell Burger Rep";
        }

        private static void NameEscortKewbwich2()
        {
            ETargets.Escort.SetNames(new string[] { "Kewbwich" });
        }

        /// <summary>
        /// True only when Live equals exactly 1; a Live of 0 or 2 both give false.
        /// </summary>
        private static bool IsOnFirstLife(Entity e)
        {
            return e.Live == 1;
        }

        /// <summary>
        /// Returns the kill count widened to float, matching the float-returning counters
        /// CountCirPlayers and GetWaveNumber.
        /// </summary>
        private static float GetKillCount(Entity e)
        {
            return e.KillCount;
        }

        private static void FocusLocalShip10()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void NameTriviaThug(Entity e)
        {
            e.Name = "Trivia Thug";
        }

        /// <summary>
        /// Removes all debuffs but not the TargetJamming or AnchorMass entries that the racer hooks
        /// also clear.
        /// </summary>
        private static void ClearDebuffs7(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void ClearDebuffs8(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void NameLostBusinessman(Entity e)
        {
            e.Name = "Lost Businessman";
        }

        private static void RemoveDisarm2(Entity e)
        {
            e.RemoveDebuffsByID(BuffManager.State_Disarm.ID, 99999, 0);
        }

        private static void FocusLocalShip11()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void RecoverEntity(Entity e)
        {
            e.FullRecover(false);
        }

        /// <summary>
        /// Counts players via the FactionType.CIR enum, whereas ClearDebuffsAndJoinCir assigns the
        /// FactionManager.CIR object. The int count is returned as float.
        /// </summary>
        private static float CountCirPlayers()
        {
            return ClientManager.GetNumPlayersInFaction(FactionType.CIR);
        }

        private static void RecoverEntity2(Entity e)
        {
            e.FullRecover(false);
        }

        /// <summary>
        /// The prefix is NumberToPlace of WaveNumber at the moment of the call, so running
        /// AdvanceWave first changes which number appears in the message.
        /// </summary>
        private static void AnnounceOpponentDefeated()
        {
            UIManager.AddCompletionMessage(MathUtil.NumberToPlace(EventManager.WaveNumber) + " Opponent Defeated!", null, 0, null, null, SBType.KillStreaks);
        }

        /// <summary>
        /// Adds one to the shared wave counter with no upper bound or reset here. Every message and
        /// GetWaveNumber reads the new value afterwards.
        /// </summary>
        private static void AdvanceWave()
        {
            EventManager.WaveNumber++;
        }

        /// <summary>
        /// Spawns only when Live is 0, then fully recovers in every case. An entity with Live above
        /// 0 is healed without being spawned again.
        /// </summary>
        private static void RespawnAndRecover(Entity e)
        {
            if (e.Live == 0)
                e.Spawn(true, false, true);

            e.FullRecover(false);
        }

        /// <summary>
        /// Same logic as RespawnAndRecover.
        /// </summary>
        private static void RespawnAndRecover2(Entity e)
        {
            if (e.Live == 0)
                e.Spawn(true, false, true);

            e.FullRecover(false);
        }

        /// <summary>
        /// Builds the text fresh from WaveNumber on each call instead of caching it.
        /// </summary>
        private static string GetIncomingOpponentMessage()
        {
            return MathUtil.NumberToPlace(EventManager.WaveNumber) + " Opponent Incoming";
        }

        private static float CountCirPlayers2()
        {
            return ClientManager.GetNumPlayersInFaction(FactionType.CIR);
        }

        /// <summary>
        /// Exposes the wave counter as float, for use alongside the other float-returning hooks.
        /// </summary>
        private static float GetWaveNumber()
        {
            return EventManager.WaveNumber;
        }

        private static void RecoverEntity3(Entity e)
        {
            e.FullRecover(false);
        }

        private static void NameRetiarius(Entity e)
        {
            e.Name = "Retiarius";
        }

        private static void NameProvocator(Entity e)
        {
            e.Name = "Provocator";
        }

        private static void NameSecutor(Entity e)
        {
            e.Name = "Secutor";
        }

        private static void NameMurmillo(Entity e)
        {
            e.Name = "Murmillo";
        }

        private static void NameHoplomachus(Entity e)
        {
            e.Name = "Hoplomachus";
        }

        /// <summary>
        /// Same rename-and-recover pair as PrepareAgronut.
        /// </summary>
        private static void PreparePrimusPalus(Entity e)
        {
            e.Name = "Primus Palus";
            e.FullRecover(false);
        }

        /// <summary>
        /// Returns a constant string each time.
        /// </summary>
        private static string GetWinMessage()
        {
            return "You Win! Match Ending.";
        }

        /// <summary>
        /// Only posts the alert text; this hook applies no damage change itself.
        /// </summary>
        private static void AnnounceSuddenDeath()
        {
            UIManager.AddAlertMessage("Sudden Death! All Damage Doubled!", null, 0, null, null, SBType.KillStreaks);
        }

        /// <summary>
        /// Removes only the SuddenDeath debuff, and only from the one entity passed in.
        /// </summary>
        private static void RemoveSuddenDeath(Entity e)
        {
            e.RemoveDebuffsByID(BuffManager.S_SuddenDeath.ID, 99999, 0);
        }

        private static void FocusLocalShip12()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        /// <summary>
        /// Unlike SpawnEntity, passes true for all three spawn flags.
        /// </summary>
        private static void SpawnEntityFully(Entity e)
        {
            e.Spawn(true, true, true);
        }

        /// <summary>
        /// Enables the map before showing the HUD, then loads trash objects.
        /// </summary>
        private static void ShowHudAndLoadTrash()
        {
            CurrentMission.MapEnabled = true;
            HudMainScreen.Show();
            HullManager.LoadTrashObjects();
        }

        private static void RecoverEntity4(Entity e)
        {
            e.FullRecover(false);
        }

        /// <summary>
        /// Names the entity, turns it toward the host and fully recovers it, the same steps as
        /// PrepareSkali.
        /// </summary>
        private static void PrepareBev0(Entity e)
        {
            e.Name = "B.E.V.0";
            e.LookAt(ETargets.Host);
            e.FullRecover(false);
        }

        /// <summary>
        /// Attaches a temporary red sparkle emitter sized from the entity's bounding sphere: a
        /// radius of 40 gives 40 × 0.75 = 30. It then plays the "riseBuzzing" ability sound
        /// positioned at the entity.
        /// </summary>
        private static void PlaySageSurgeEffect(Entity e)
        {
            ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, 3.5f, TempEmitterDataManager.SageSurge, Color.Red, e, e.BoundingSphere.Radius * 0.75f, 0.5f);
            AudioManager.PlaySmartSound3D(SBType.Ability, "riseBuzzing", e, 1);
        }

        /// <summary>
        /// Calls Kill with false on the given entity.
        /// </summary>
        private static void KillEntity(Entity e)
        {
            e.Kill(false);
        }

        /// <summary>
        /// Moves the camera only; lighting is left as earlier hooks set it.
        /// </summary>
        private static void FocusLocalShip13()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }
    }
}
