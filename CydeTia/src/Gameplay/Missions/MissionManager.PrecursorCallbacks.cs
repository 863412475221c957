/*
 * Holds the per-mission hooks for MissionManager's story missions, grouped by region:
 * parameterless steps, per-entity steps, bool conditions, float scoring values and string prompts.
 * The hooks touch shared static state rather than returning data, mainly CameraManager's active
 * camera and queued moves, SatelliteManager lighting, CurrentMission.ValidAbilityCheck,
 * EventManager collections and HUD visibility. Some hooks pair up across a mission: a start hook
 * that sets ValidAbilityCheck to reject every ability relies on a later end hook assigning a
 * predicate that accepts all, so if the end hook is dropped, abilities stay blocked.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region Precursors

        private static void Precursor_MilkyWay_Mission1_Start()
        {
            // Recentres the active camera on the local player's ship at the mission's opening.
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static bool Precursor_MilkyWay_Mission1_Tutorial_Condition()
        {
            // The comparison is ordinal and case-sensitive, so only the exact text "None" makes
            // the tutorial condition true; any other research type skips it.
            return Pilot.Strings["Research Type"] == "None";
        }

        private static void Precursor_MilkyWay_Mission1_Tutorial_End()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // Passes a lighting factor of 0.125, one eighth, right after the camera is moved back
            // to the local ship.
            SatelliteManager.MultiplyEntityLighting(0.125f);
        }

        #endregion

        #region I: Scrapyard Defense

        private static void Mission1_Start(Entity entity)
        {
            // Gives this entity its display name; the name is a plain assignment, so a later hook
            // can overwrite it.
            entity.Name = "Jeffy";
        }

        private static void Mission1_Victory(Entity entity)
        {
            // Turns the entity to face negative Y, the same facing used by the Mission 4 and Thug
            // end hooks.
            entity.LookDir(-Vector2.UnitY);
        }

        private static void Mission1_Victory_2(Entity entity)
        {
            entity.RemoveAllDebuffs();
        }

        private static void Mission1_Final_FinalEntity(Entity entity)
        {
            entity.RemoveAllDebuffs();
        }

        private static void Mission1_Final_FinalEntity_2(Entity entity)
        {
            entity.Kill();
        }

        private static void Mission1_Final_FinalEntity_3(Entity entity)
        {
            // Strips invulnerability buffs by ID, so after this hook the entity can take damage
            // again; its kill is handled by the separate _2 hook.
            entity.RemoveBuffsByID(BuffManager.E_Invulnerability.ID, 99999);
        }

        private static void Mission1_All_Final(Entity entity)
        {
            entity.RemoveAllDebuffs();
        }

        private static void Mission1_End()
        {
            // Drops every queued camera move, not only this mission's, so any later move must be
            // queued afresh.
            CameraManager.CameraMoves.Clear();
        }

        #endregion

        #region II: Looting the Looters

        private static void Mission2_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void Mission2_Start_2()
        {
            // Replaces the ability predicate with one that rejects every ability; Mission2_End
            // assigns a predicate that accepts all, which is what lifts the block.
            CurrentMission.ValidAbilityCheck = a => false;
        }

        private static void Mission2_MissionSpawn(Entity e)
        {
            // Facing and velocity both point along negative X, so the spawned entity moves in the
            // direction it faces.
            e.LookDir(-Vector2.UnitX);
            e.SetVelocity(new Vector3(-5, 0, 0));
        }

        private static void Mission2_Victory()
        {
            CameraManager.CameraMoves.Clear();
        }

        private static void Mission2_Victory_2(Entity e)
        {
            // Removes only the State_CinLock debuff by ID and leaves any other debuffs in place,
            // unlike the RemoveAllDebuffs hooks.
            e.RemoveDebuffsByID(BuffManager.State_CinLock.ID, 99999);
        }

        private static void Mission2_End()
        {
            // Restores a predicate that accepts every ability; it replaces the check wholesale
            // rather than undoing Mission2_Start_2's lambda.
            CurrentMission.ValidAbilityCheck = a => true;
        }

        #endregion

        #region III: Gauntlet Gla-Dome

        private static void Mission3_End(Entity entity)
        {
            entity.RemoveAllDebuffs();
        }

        private static void Mission3_Start()
        {
            // Clears all paths on the client before the mission runs.
            ClientManager.RemoveAllPaths();
        }

        #endregion

        #region IV: The Protectorate - Milky Way

        private static bool Mission4_Victory_Condition()
        {
            // Ties count as victory: with CIR at 10 kills and Runners at 10, this returns true.
            return EventManager.FactionKillCounts[FactionType.CIR] >= EventManager.FactionKillCounts[FactionType.Runners];
        }

        private static bool VictoryFailCondition()
        {
            // The exact complement of Mission4_Victory_Condition, so for any pair of counts
            // exactly one of the two is true; with 9 against 10 only this one holds.
            return EventManager.FactionKillCounts[FactionType.CIR] < EventManager.FactionKillCounts[FactionType.Runners];
        }

        private static float Mission4_Victory_Value(Entity e)
        {
            // The entity's kill count, returned as the float score the mission's victory value
            // uses.
            return e.KillCount;
        }

        private static bool Mission_4_3_ValidAbilityCheck(Ability a)
        {
            // Named form of the reject-all predicate; it ignores its argument, so no ability is
            // ever valid while it is the active check.
            return false;
        }

        private static void Precursor_MilkyWay_Mission4_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // Lighting factor of 0.2, the same value used by Ambush_Mission_Start and
            // Mission6_End.
            SatelliteManager.MultiplyEntityLighting(0.2f);
        }

        private static void Precursor_MilkyWay_Mission4_Precursor_FinalEntity(Entity entity)
        {
            entity.Spawn(true, false);
        }

        private static void Precursor_MilkyWay_Mission4_Precursor_FinalEntity_2(Entity e)
        {
            e.LookDir(-Vector2.UnitY);
        }

        private static void Precursor_MilkyWay_Mission4_Mission_FinalEntity(Entity e)
        {
            // new Vector2(0, -1) is the same direction as -Vector2.UnitY in the _2 precursor hook
            // above.
            e.LookDir(new Vector2(0, -1));
        }

        private static void Precursor_MilkyWay_Mission4_Mission_FinalEntity_2(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void Precursor_MilkyWay_Mission4_Start2()
        {
            // Resets the ability check to accept every ability once this phase starts.
            CurrentMission.ValidAbilityCheck = a => true;
        }

        #endregion

        #region V: The Protectorate - Omega

        private static void Mission5_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.6f);
        }

        private static void Mission5_Precursor_Start()
        {
            // Blocks every ability for the precursor phase; Mission5_Precursor_End assigns the
            // accept-all predicate again.
            CurrentMission.ValidAbilityCheck = a => false;
        }

        private static void Mission5_Precursor_FinalEntity(Entity entity)
        {
            entity.RemoveAllDebuffs();
        }

        private static void Mission5_Precursor_FinalEntity_2(Entity e)
        {
            e.RemoveDebuffsByID(BuffManager.State_CinLock.ID, 99999);
        }

        private static void Mission5_Precursor_End()
        {
            CurrentMission.ValidAbilityCheck = a => true;
        }

        private static float Mission5_Mission_Victory_Value(Entity e)
        {
            // Scores the entity by structures destroyed instead of kills, unlike
            // Mission4_Victory_Value.
            return e.StructuresDestroyed;
        }

        private static void Mission5_Mission_End()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void Mission5_Mission_End_2(Entity e)
        {
            // Restores the entity fully before it is renamed.
            e.FullRecover(false);
            e.Name = "The Backspace";
        }

        #endregion

        #region Ambush

        private static void Ambush_Mission_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.2f);
        }

        private static void Ambush_Mission_Start2()
        {
            // Same flag set as Ambush_Mission_End and EndGame_Mission_End_2, with only the first
            // argument true; Ambush_Mission_2_Start1 passes all false.
            HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
        }

        private static void Ambush_Mission_End()
        {
            HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
        }

        private static void Ambush_Mission_End_2(Entity e)
        {
            e.LookDir(-Vector2.UnitX);
        }

        private static void Ambush_Mission_SetNames()
        {
            // Three names are supplied for the Ambush target group, two of them identical.
            ETargets.Ambush.SetNames("CIR Captain", "CIR Navy", "CIR Navy");
        }

        private static void Ambush_Mission_FinalEntity(Entity entity)
        {
            entity.Name = "Nyrceff";
        }

        #endregion

        #region Grappler

        private static void Grappler_Mission_Start()
        {
            // Assigns three names to the Escort target group.
            ETargets.Escort.SetNames("Ezra", "Colt", "Jackson");
        }

        private static void Grappler_Mission_Ambush(Entity e)
        {
            e.LookAt(Vector2.UnitX);
        }

        private static void Grappler_Mission_FinalEntity(Entity e)
        {
            e.LookAt(Vector2.UnitX);
        }

        private static void Grappler_Mission_FinalEntity_2(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void Grappler_Mission_End()
        {
            // Plays the "metalBang" sound at 1.25 on the UI sound channel when the mission ends.
            AudioManager.PlayChatSound("metalBang", 1.25f, SBType.UI);
        }

        private static void Grappler_Mission_2_FinalEntity(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void Grappler_Mission_2_FinalEntity_2(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void Grappler_Mission_2_FinalEntity_3(Entity e)
        {
            e.FullRecover(false);
            // The entity is restored, renamed, turned to negative X and then forced to activate
            // Sage_Wave against ETargets.Host, so the wave goes off with it already facing that
            // way.
            e.Name = "Grandalf the Grappler";
            e.LookDir(-Vector2.UnitX);
            e.ForceAbilityActivation(AbilityManager.Sage_Wave.ID, ETargets.Host);
        }

        private static void Grappler_Mission_2_FinalEntity_4(Entity e)
        {
            e.LookDir(-Vector2.UnitX);
            // Repeats the forced Sage_Wave of the _3 hook without the recovery or rename, then
            // strips debuffs after the activation.
            e.ForceAbilityActivation(AbilityManager.Sage_Wave.ID, ETargets.Host);
            e.RemoveAllDebuffs();
        }

        #endregion

        #region Sage

        private static void Sage_Mission_FinalEntity(Entity entity)
        {
            entity.Name = "Sage";
        }

        private static void Sage_Mission_Victory(Entity entity)
        {
            // Prepares the entity for removal rather than killing it; Sage_Mission_End uses Kill
            // instead.
            entity.PrepareEntityForRemoval(true, false);
        }

        private static void Sage_Mission_End(Entity e)
        {
            e.Kill();
        }

        private static void Sage_Mission_End_2(Entity entity)
        {
            entity.PrepareEntityForRemoval(true, false);
        }

        private static void Mission6_End()
        {
            // Lighting factor of 0.2 when Mission 6 ends.
            SatelliteManager.MultiplyEntityLighting(0.2f);
        }

        #endregion

        #region Ambush

        private static void Ambush_Mission_2_Start1()
        {
            // All loader flags are false here, unlike the other asteroid-piece loads in this file,
            // which set the first one.
            HullManager.LoadAndInitAsteroidPieces(false, false, false, false, false, false);
        }

        private static void Ambush_Mission_2_FinalEntity(Entity entity)
        {
            entity.Name = "Nyrceff";
        }

        private static void Ambush_Mission_2_FinalEntity_2(Entity entity)
        {
            entity.Name = "Merc";
        }

        private static void Ambush_Mission_2_FinalEntity_3(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void Ambush_Mission_2_FinalEntity_4(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void Ambush_Mission_2_FinalEntity_5(Entity e)
        {
            // Renames, fully restores and turns the entity toward the Escort group, which LookAt
            // takes as its target.
            e.Name = "Sage";
            e.FullRecover(false);
            e.LookAt(ETargets.Escort);
        }

        private static void Ambush_Mission_2_FinalEntity_6(Entity e)
        {
            // Adjusts the entity's stealth by -1, then turns it to the Escort group and forces
            // L_SteppingEnergy.
            e.AdjustStealthAmounts(-1);
            e.LookAt(ETargets.Escort);
            e.ForceAbilityActivation(AbilityManager.L_SteppingEnergy.ID, 1);
        }

        private static void Ambush_Mission_2_FinalEntity_7(Entity entity)
        {
            entity.Kill();
        }

        private static void Ambush_Mission_2_FinalEntity_8(Entity entity)
        {
            entity.RemoveAllDebuffs();
        }

        private static void Ambush_Mission_2_FinalEntity_9(Entity entity)
        {
            // Prepares the entity for removal with the same flags as the Sage and Thug hooks.
            entity.PrepareEntityForRemoval(true, false);
        }

        #endregion

        #region End Game

        private static void EndGame_Mission_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // Lighting factor of 0.25 at the end-game start.
            SatelliteManager.MultiplyEntityLighting(0.25f);
        }

        private static void EndGame_Mission_FinalEntities_FinalEntity(Entity e)
        {
            e.Name = "Merc";
        }

        private static void EndGame_Mission_FinalEntities_FinalEntity_2(Entity e)
        {
            e.FullRecover(false);
        }

        private static void EndGame_Mission_Victory_End()
        {
            // Clears the whole camera move queue as the victory phase ends.
            CameraManager.CameraMoves.Clear();
        }

        private static void EndGame_Mission_Victory_End_FinalEntity(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void EndGame_Mission_Victory_End_FinalEntity_2(Entity e)
        {
            e.FullRecover(false);
            // Recovery runs before the rename, the same order as Mission5_Mission_End_2.
            e.Name = "Valoraph Sage";
        }

        private static float EndGame_Mission_Victory_Value(Entity e)
        {
            // Adds kills and structures destroyed into one score: 4 kills plus 2 structures gives
            // 6.
            return e.KillCount + e.StructuresDestroyed;
        }

        private static void EndGame_Mission_End()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void EndGame_Mission_End_2()
        {
            // Reloads asteroid pieces with the same flags used by the Ambush start and end hooks.
            HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
        }

        private static void EndGame_Mission_End_3(Entity e)
        {
            // Sets the entity's rank to 0 at the end of the game.
            e.SetRank(0);
        }

        #endregion

        #region Wave

        private static void Wave_Mission_Start()
        {
            // Only two names are given to the Wave target group.
            ETargets.Wave.SetNames("Drayke", "Vasqy");
        }

        private static void Wave_Mission_FinalEntity(Entity entity)
        {
            entity.FullRecover(false);
        }

        private static void Wave_Mission_FinalEntity_2(Entity entity)
        {
            entity.RemoveAllDebuffs();
        }

        private static void Wave_Mission_FinalEntity_3(Entity e)
        {
            e.Name = "Sage";
            // Forces two abilities in turn, M_PowerToEngines and then Sage_SageCircle.
            e.ForceAbilityActivation(AbilityManager.M_PowerToEngines.ID, 1);
            e.ForceAbilityActivation(AbilityManager.Sage_SageCircle.ID, 1);
        }

        private static void Wave_Mission_FinalEntity_4(Entity e)
        {
            e.LookDir(Vector2.UnitY);
            // Faces positive Y before forcing Sage_TimeSwell, so the ability is used in that
            // facing.
            e.ForceAbilityActivation(AbilityManager.Sage_TimeSwell.ID, 1);
        }

        private static void Wave_Mission_FinalEntity_5(Entity e)
        {
            // Removes every buff, not only debuffs, unlike the neighbouring hooks.
            e.RemoveAllBuffs();
        }

        private static void Wave_Mission_FinalEntity_6(Entity e)
        {
            e.LookDir(-Vector2.UnitY);
            // Turns to negative Y, then forces L_AnchorCannon in that direction.
            e.ForceAbilityActivation(AbilityManager.L_AnchorCannon.ID, 1);
        }

        private static void Wave_Mission_FinalEntity_7(Entity e)
        {
            e.LookDir(Vector2.UnitX);
        }

        private static void Wave_Mission_FinalEntity_8(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void Wave_Mission_FinalEntity_9(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void Wave_Mission_FinalEntity_10(Entity e)
        {
            e.LookDir(-Vector2.UnitY);
        }

        private static void Wave_Mission_FinalEntity_11(Entity e)
        {
            // Sends the entity into an uncontrolled spin.
            e.SpinOutOfControl(1);
        }

        #endregion

        #region Thugemon Thug

        private static void Thug_Mission_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void Thug_Mission_FinalEntity(Entity e)
        {
            e.Name = "Thugemon Thug";
        }

        private static void Thug_Mission_End()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // Lighting factor of 0.1, the smallest factor used in this file, after recentring the
            // camera.
            SatelliteManager.MultiplyEntityLighting(0.1f);
        }

        private static void Thug_Mission_Start1()
        {
            // Loads trailers and then trash pieces; SpikeFlail_Mission_Start2 calls the same two
            // loaders in the reverse order.
            HullManager.LoadAndInitTrailers();
            HullManager.LoadAndInitTrashPieces();
        }

        private static void Thug_Mission_ScannerEntity(Entity e)
        {
            // Gives the buoy a random rotation, forces its scanner cone ability and names it
            // "Scanner".
            e.RandomRotate();
            e.ForceAbilityActivation(AbilityManager.S_MN_ScannerBuoyCone.ID, 1);
            e.Name = "Scanner";
        }

        private static void Thug_Mission_Ambush(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void Thug_Mission_Ambush_2(Entity e)
        {
            e.PrepareEntityForRemoval(true, false);
        }

        #endregion

        #region Ambush

        private static bool Ambush_Mission_4_ValidAbilityCheck(Ability a)
        {
            // Only active Sage abilities pass: an active Sage ability returns true, while a
            // passive Sage ability or any non-Sage ability returns false.
            return a.IsSageAbility && !a.IsPassiveAbility;
        }

        private static void Ambush_Mission_4_Precursor_Start(Entity e)
        {
            // Sets only the Max of the scale multiplier, to 0.69.
            e.Statistics.ScaleMultiplier.Max = 0.69f;
        }

        private static void Ambush_Mission_4_Precursor_Start_2(Entity e)
        {
            e.LookDir(-Vector2.UnitX);
        }

        private static void Ambush_Mission_4_Mission_Start()
        {
            CameraManager.CameraMoves.Clear();
        }

        private static void Ambush_Mission_4_Mission_Start_2(Entity e)
        {
            // Faces negative X, spawns the entity and then gives it a velocity of 3 along negative
            // X, so it moves the way it faces.
            e.LookDir(-Vector2.UnitX);
            e.Spawn(false, false);
            e.SetVelocity(new Vector3(-3, 0, 0));
        }

        private static void Ambush_Mission_4_End()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void Ambush_Mission_4_End_FinalEntity(Entity e)
        {
            e.FullRecover(false);
        }

        #endregion

        #region Hack Friend Boss

        private static string Mission_Theif_Start()
        {
            // Builds the prompt on each call from InputManager.GetMap, so it shows the binding at
            // that moment; if the map returns "Q", the text ends with "[Q]".
            return "Alright, let's crack this baby open. Use your mining laser! [" + InputManager.GetMap("Ability Slot - A") + "]";
        }

        private static string Mission_Theif_Start_2()
        {
            // Same binding lookup as Mission_Theif_Start, for the follow-up instruction.
            return "Attack the vault doors using your mining laser. [" + InputManager.GetMap("Ability Slot - A") + "]";
        }

        private static void Mission_Theif_Final(Entity e)
        {
            // Sets the entity's player target to 0.
            e.SetPlayerTarget(0);
        }

        private static void Mission_Theif_End()
        {
            // Fades to black and hides the HUD; Mission_Theif_End_6 shows it again, so the HUD
            // stays hidden until that hook runs.
            PostProcessManager.FadeToBlack(2, 3, true, false);
            HudMainScreen.Hide();
        }

        private static void Mission_Theif_End_2()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void Mission_Theif_End_3(Entity e)
        {
            e.LookDir(Vector2.UnitX);
        }

        private static void Mission_Theif_End_4(Entity e)
        {
            // Moves the entity to the CIR faction.
            e.Faction = FactionManager.CIR;
        }

        private static void Mission_Theif_End_5(Entity e)
        {
            // Halves the current hull value: 800 becomes 400. Each call halves it again.
            e.Statistics.Hull.Current *= 0.5f;
        }

        private static void Mission_Theif_End_6()
        {
            HudMainScreen.Show();
        }

        private static void Mission_Thief_End_7(Entity e)
        {
            e.PrepareEntityForRemoval(true, false);
        }

        #endregion

        #region Thugemon Thug

        private static void Thug_Mission_End_2()
        {
            // Empties the whole UpdatingActions collection, which stops every pending updating
            // action, not just this mission's.
            EventManager.UpdatingActions.Clear();
        }

        private static void Thug_Mission_End_3()
        {
            // Stops the "timer" control cue.
            AudioManager.StopControlCue("timer");
        }

        private static void Thug_Mission_End_4()
        {
            // Plays a large explosion flash with a null first argument.
            PostProcessManager.PlayLargeExplosionFlash(null, 1, true, true);
        }

        private static void Thug_Mission_End_5(Entity e)
        {
            e.LookDir(-Vector2.UnitY);
        }

        private static void Thug_Mission_End_6(Entity e)
        {
            // The velocity is purely along Z, at 75, unlike the X-axis velocities set elsewhere in
            // this file.
            e.SetVelocity(new Vector3(0, 0, 75));
        }

        private static void Thug_Mission_End_7(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void Thug_Mission_End_8(Entity e)
        {
            // Kills the entity outright.
            e.Kill();
        }

        #endregion

        #region Spike Flail

        private static void SpikeFlail_Mission_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // Lighting factor of 0.5 for the Spike Flail mission.
            SatelliteManager.MultiplyEntityLighting(0.5f);
        }

        private static void SpikeFlail_Mission_FlailEntity(Entity e)
        {
            // Switches the entity to Runners, then wraps it in an O_Billiard obstacle sized by its
            // bounding radius and weighted by its maximum mass.
            e.Faction = FactionManager.Runners;
            O_Billiard billiard = new O_Billiard(e, e.BoundingSphere.Radius, e.Statistics.Mass.Max, ObstacleMaterialType.SpikeFlail);
            // The array's single element is FactionType's zero value, since no faction is written
            // into it.
            FactionType[] factions = new FactionType[1];
            ClientManager.AddObstacle(billiard, factions, true, Obstacle.ObstructAll);
        }

        private static void SpikeFlail_Mission_Start2()
        {
            HullManager.LoadAndInitTrashPieces();
            HullManager.LoadAndInitTrailers();
        }

        private static void SpikeFlail_Mission_FinalEntity(Entity e)
        {
            e.LookDir(Vector2.UnitY);
            // Faces positive Y but moves along Z at 3.
            e.SetVelocity(new Vector3(0, 0, 3));
        }

        private static void SpikeFlail_Mission_FinalEntity_2(Entity e)
        {
            // Strips every debuff from the entity.
            e.RemoveAllDebuffs();
        }

        #endregion
    }
}
