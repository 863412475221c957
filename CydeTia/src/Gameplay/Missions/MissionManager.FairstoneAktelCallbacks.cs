/*
 * Provides small static helpers for a mission. They check the pilot's recorded choices, rename,
 * turn, re-faction and buff-strip entities, and build control hints from the current key bindings.
 * They also drive camera, lighting, audio, HUD and post-processing effects, and subscribe the
 * Rostrum handlers to the event manager. Each helper takes at most an entity, an ability, or a
 * spawn action with its parameter dictionary, and returns nothing, a bool, a string or a hull.
 * They share no fields of their own, only static manager state such as the local ship, the current
 * mission and the post-process channels. Paired helpers must be called in order: StartAlarm before
 * StopAlarm, and HideHud before ShowHud.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;

namespace CydeTia.Gameplay.Missions
{
    /// <summary>
    /// Class managing the live version of all missions.
    /// </summary>
    public static partial class MissionManager
    {
        private static bool IsHelpingCIR()
        {
            // Checks the Extermination mission's "Help" choice against the "Help CIR" option.
            // IsHelpingMohmils checks the same key against the other option.
            return Pilot.CheckChoice(Extermination, "Help", "Help CIR");
        }
        private static void NameNyrceff(Entity e)
        {
            e.Name = "Nyrceff";
            // Faces the entity along negative X, after the rename.
            e.LookDir(-Vector2.UnitX);
        }
        private static void SetFactionRunners(Entity e)
        {
            // Replaces whatever faction the entity had.
            e.Faction = FactionManager.Runners;
        }
        private static void RemoveCinLock(Entity e)
        {
            // Removes only cin-lock debuffs by ID, so any other debuffs stay in place.
            e.RemoveDebuffsByID(BuffManager.State_CinLock.ID);
        }
        private static bool IsHelpingMohmils()
        {
            return Pilot.CheckChoice(Extermination, "Help", "Help Mohmils");
        }
        private static void NameFeralMohmil(Entity e)
        {
            e.Name = "Feral Mohmil";
        }
        private static void ResetRankLookUp(Entity e)
        {
            // Rank goes back to zero before the entity is turned to face positive Y.
            e.SetRank(0);
            e.LookDir(Vector2.UnitY);
        }
        private static void AttachRostrumLogic()
        {
            // Each += adds another subscription, so calling this method twice would make every
            // Rostrum handler run twice per collision, spawn or death.
            EventManager.OnEntityCollision += RostrumManager.EMParticleAttach;
            EventManager.OnSpawn += RostrumManager.EMFieldAttach;
            EventManager.OnEntityCollision += RostrumManager.MartyrKillCollision;
            EventManager.OnSpawn += RostrumManager.EMTimeBurstLogic;
            EventManager.OnDeath += RostrumManager.EMBurstLogic;

            // Points the dark-energy force along +Y at half the default magnitude. For example, a
            // default of 10 gives (0, 5).
            RostrumManager.DesiredDarkEnergyForce = Vector2.UnitY * RostrumManager.DarkEnergyForceMag_Def * 0.5f;
            // Sets the mouse bound to a rectangle built from 1e8 values, with an empty LineData
            // array.
            RostrumManager.MouseBoundSet(new RectangleF(1e8f, 1e8f), 0f, Color.White, new LineData[0]);
            // Keys the mouse-movement update to the local ship's UID, so ClientManager.LocalShip
            // must already exist when this runs.
            ClientManager.SpecialCaseUpdates.Add(ClientManager.LocalShip.UID, new InstanceMethod<Entity>(RostrumManager.UpdateMouseMovement));
        }
        private static string ParticleCreateHint()
        {
            // Reads the bindings each time it is called, so the hint reflects the keys bound at
            // that moment.
            return "Press [" + InputManager.GetMap("Ability Slot - X") + "] and [" + InputManager.GetMap("Ability Slot - A") + "] to create [Positively] and [Negatively] charged particles.";
        }
        private static string ParticleGrowHint()
        {
            // Like the other hints, it builds the text from the live input map.
            return "Press [" + InputManager.GetMap("Ability Slot - Y") + "] to grow particles.";
        }
        private static string ParticleDestroyHint()
        {
            return "Press [" + InputManager.GetMap("Ability Slot - B") + "] to destroy particles.";
        }
        private static void PlayDeathSlowdown(Entity e)
        {
            PostProcessManager.PlayLargeExplosionFlash(e);
            // Effects fire in order: the explosion flash first, then the time slow on the same
            // entity.
            PostProcessManager.PlayTimeSlow(e, 0.5f, 3f, 1.5f);

            // The spline repeats the 0.5, 3 and 1.5 figures passed to PlayTimeSlow above, so the
            // game-time delta lines up with the visual slow.
            ClientManager.GameTimeMultiplier.AddDelta(new PD_Spline(0f, -0.5f, 0.5f, 3f, 1.5f));
        }
        private static bool IsAlive(Entity e)
        {
            // Only a Live value of exactly 1 counts as alive, and any other value returns false.
            return e.Live == 1;
        }
        private static void FocusCameraOnPlayer()
        {
            // Moves the active camera to the local ship, whichever camera is active at the time.
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }
        private static void PlayTellSound()
        {
            // Plays the "tell" sound on the UI sound bank.
            AudioManager.PlaySound(SBType.UI, "tell");
        }
        private static void NameStranger(Entity e)
        {
            e.Name = "Stranger";
        }
        private static void NameValoraph(Entity e)
        {
            e.Name = "Valoraph";
        }
        private static void LookDown(Entity e)
        {
            // Faces the entity along negative Y.
            e.LookDir(-Vector2.UnitY);
        }
        private static bool IsAlive2(Entity e)
        {
            return e.Live == 1;
        }
        private static void DimLightingAndFocusPlayer()
        {
            // Lighting is scaled by 0.2 before the camera moves to the local ship.
            SatelliteManager.MultiplyEntityLighting(0.2f);
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }
        private static string SpawnShipHint()
        {
            // Lists the four directional slots in the order up, down, left, right.
            return "Just press [" + InputManager.GetMap("Ability Slot - Up") + "], [" + InputManager.GetMap("Ability Slot - Down") + "], [" + InputManager.GetMap("Ability Slot - Left") + "], and [" + InputManager.GetMap("Ability Slot - Right") + "] to spawn the corresponding ship.";
        }
        private static void StartAlarm()
        {
            // Registers the looping alarm under the key "alarm", with a SmartParam built from
            // 0.66, 0 and 1.
            AudioManager.AddControlCue("alarm", new ControlCue(SBType.UI, "alarmBase", new SmartParam(0.66f, 0f, 1f)));

            // Adds a wave delta to the bloom's red colour adjustment, giving the alarm its visual
            // pulse alongside the sound.
            PostProcessManager.Bloom.ColorAdjustR.AddDelta(
                new PD_Wave(0.066f, 0.125f, 10000, 10000f, 1f, 0f, null, null, false));
        }
        private static void StopAlarm()
        {
            // ClearDeltas removes every delta on the red channel, not just the alarm wave.
            // StopAllControlCues likewise stops all control cues, not only "alarm".
            PostProcessManager.Bloom.ColorAdjustR.ClearDeltas();
            AudioManager.StopAllControlCues();
        }
        private static void ShowHudAndFadeIn()
        {
            // Shows the HUD and re-enables the map together, the reverse of HideHud.
            HudMainScreen.Show();
            CurrentMission.MapEnabled = true;

            // Fades in from black over 3 after the HUD is already visible.
            PostProcessManager.FadeFromBlack(3f);
        }
        private static void SetFactionCIR(Entity e)
        {
            e.Faction = FactionManager.CIR;
        }
        private static void SetFactionCIR2(Entity e)
        {
            e.Faction = FactionManager.CIR;
        }
        private static void ClearHostility(Entity e)
        {
            // Sets hostility to zero.
            e.Hostility = 0f;
        }
        private static Hull GetHeavyHull()
        {
            // Returns the heavy hull type from HullManager.
            return HullManager.T_Heavy;
        }
        private static void ReleaseOwnership(Entity e)
        {
            // Clears the owner UID to 0 and sets priority to 0.5.
            e.UIDofOwner = 0;
            e.Priority = 0.5f;
        }
        private static void NameGunslingersUnited(Entity e)
        {
            e.Name = "Gunslingers United";
        }
        private static string IncomingAuxBayHint()
        {
            return "Incoming! Press [" + InputManager.GetMap("Ability Slot - Up") + "], [" + InputManager.GetMap("Ability Slot - Down") + "], [" + InputManager.GetMap("Ability Slot - Left") + "], and [" + InputManager.GetMap("Ability Slot - Right") + "] to deploy our aux bays.";
        }
        private static bool IsActiveAbility(Ability a)
        {
            // An ability counts as active only when it is neither passive nor a deploy ability.
            // For example, a deploy ability returns false even though it is not passive.
            return !a.IsPassiveAbility && !a.IsDeployAbility;
        }
        private static void FocusPlayerHalfLight()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.5f);
        }
        private static void NameScaldwell(Entity e)
        {
            e.Name = "Scaldwell";
        }
        private static void NameCentrian(Entity e)
        {
            e.Name = "Centrian";
        }
        private static void NameMohmil(Entity e)
        {
            e.Name = "Mohmil";
        }
        private static void LookAtScow(Entity e)
        {
            // Turns the entity toward the Scow target.
            e.LookAt(ETargets.Scow);
        }
        private static void LookUp(Entity e)
        {
            e.LookDir(Vector2.UnitY);
        }
        private static void LookUp2(Entity e)
        {
            e.LookDir(Vector2.UnitY);
        }
        private static void ResetRank(Entity e)
        {
            e.SetRank(0);
        }
        private static void ClearDebuffs(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        private static void RemoveScaleToZero(Entity e)
        {
            // Removes the scale-to-zero buff by ID. This is a buff, so RemoveBuffsByID is used
            // rather than the debuff call.
            e.RemoveBuffsByID(BuffManager.S_ScaleTo0.ID);
        }
        private static void SpawnMovingForward(Entity e)
        {
            // Sets the facing before Spawn, so the entity appears already pointing along +Y.
            e.LookDir(Vector2.UnitY);
            e.Spawn(true);

            // After spawning, gives the entity a unit velocity of (0, 0, 1).
            e.SetVelocity(new Vector3(0, 0, 1));
        }
        private static void ClearDebuffs2(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        private static void SetFactionCIR3(Entity e)
        {
            e.Faction = FactionManager.CIR;
        }
        private static void NameMischieviousMerchant(Entity e)
        {
            e.Name = "Mischievious Merchant";
        }
        private static void ClearDebuffs3(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        private static void RecoverScaldwell(Entity e)
        {
            // FullRecover runs before the rename.
            e.FullRecover();
            e.Name = "Scaldwell";
        }
        private static void FocusPlayerDimLight()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.2f);
        }
        private static void LoadPupuseriaStores()
        {
            // Loads two store sets, "pupuseria" and "saltines", in one call.
            HullManager.LoadStores("pupuseria", "saltines");
        }
        private static void NameJumpingBandito(Entity e)
        {
            // Turns on dynamic hostility before naming the entity.
            e.DynamicHostility = true;
            e.Name = "Jumping Bandito";
        }
        private static void NameHaliteHitmouse(Entity e)
        {
            e.DynamicHostility = true;
            e.Name = "Halite Hitmouse";
        }
        private static void PlayFaint()
        {
            // Plays the faint and the vision loss back to back, with the same 1 and true/false
            // arguments.
            PostProcessManager.PlayFeint(null, 1f, true, false);
            PostProcessManager.PlayVisionLoss(1, 1f, true, false);
        }
        private static void FocusPlayerDimLight2()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.2f);
        }
        private static void ClearHostility2(Entity e)
        {
            e.Hostility = 0f;
        }
        private static Hull GetHeavyHull2()
        {
            return HullManager.T_Heavy;
        }
        private static void ReleaseOwnership2(Entity e)
        {
            e.UIDofOwner = 0;
            e.Priority = 0.5f;
        }
        private static void AttachBinaryEmitter(Entity e)
        {
            // Attaches a temporary power-up emitter for 12, sized at twice the entity's
            // bounding-sphere radius. The emitter's animation is then replaced with the particle
            // sheet's "binary" animation.
            ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_PowerUp, 12f, TempEmitterDataManager.PowerUp, DrawUtil.TargetReticleGreen, e, e.BoundingSphere.Radius * 2, 0.5f).Emitter.Animation =
                            SpriteSheetManager.ParticleSheet.Animations["binary"];
        }
        private static void PlayValoraphimBlast(Entity e)
        {
            // Starts with the flash, then layers vision loss, time slow and the Valoraphim effect.
            PostProcessManager.PlayLargeExplosionFlash(e);

            PostProcessManager.PlayVisionLoss(1, 2f, true, false);
            // Uses 6 and 3 where PlayDeathSlowdown uses 3 and 1.5. Unlike that method, it adds no
            // GameTimeMultiplier delta.
            PostProcessManager.PlayTimeSlow(e, 0.5f, 6f, 3f);
            PostProcessManager.PlayValoraphimAutex();
        }
        private static void HideHud()
        {
            // Hides the HUD, disables the map, and sends the map screen to the bottom of the
            // screen stack. ShowHud reverses only the first two steps.
            HudMainScreen.Hide();
            CurrentMission.MapEnabled = false;
            GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToBottom();
        }
        private static void PlaySkwellSong()
        {
            // Starts the "skwell" song.
            AudioManager.PlaySong("skwell");
        }
        private static void NameBinaryBandit(Entity e)
        {
            e.Name = "Binary Bandit";
        }
        private static void ShowHud()
        {
            HudMainScreen.Show();
            CurrentMission.MapEnabled = true;
        }
        private static void RemoveDisable(Entity e)
        {
            // Removes two separate disable debuffs by ID, the State and V variants. Removing just
            // one would leave the other in effect.
            e.RemoveDebuffsByID(BuffManager.State_Disable.ID);
            e.RemoveDebuffsByID(BuffManager.V_Disable.ID);
        }
        private static void PlayValoraphimFaint(Entity e)
        {
            // Plays the Valoraphim effect first, then the flash and faint. Unlike
            // PlayValoraphimBlast, it has no time slow.
            PostProcessManager.PlayValoraphimAutex();
            PostProcessManager.PlayLargeExplosionFlash(e);
            PostProcessManager.PlayFeint(null, 1f, true, false);
        }
        private static bool IsAlive3(Entity e)
        {
            return e.Live == 1;
        }
        private static string AuxBayHint()
        {
            // Same key list as IncomingAuxBayHint, without the "Incoming!" prefix.
            return "Press [" + InputManager.GetMap("Ability Slot - Up") + "], [" + InputManager.GetMap("Ability Slot - Down") + "], [" + InputManager.GetMap("Ability Slot - Left") + "], and [" + InputManager.GetMap("Ability Slot - Right") + "] to deploy our aux bays.";
        }
        private static void FocusPlayerHalfLight2()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.5f);
        }
        private static void LoadAsteroidPieces()
        {
            // Loads asteroid pieces with only the first flag set to true.
            HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
        }
        private static void RecoverDRain(Entity e)
        {
            // Fully recovers the entity, renames it "D-Rain", and faces it along negative X.
            e.FullRecover();
            e.Name = "D-Rain";
            e.LookDir(-Vector2.UnitX);
        }
        private static void PlayCensorSound()
        {
            // Plays the "censor" chat sound at 0.35.
            AudioManager.PlayChatSound("censor", 0.35f);
        }
        private static void SpawnFacingHost(Entity e)
        {
            // Spawns first, then turns toward the Host target.
            e.Spawn(true);
            e.LookAt(ETargets.Host);
        }
        private static void ClearDebuffs4(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        private static void NameShoddyDrone(Entity e)
        {
            e.Name = "Shoddy Drone";
            // Renaming also resets rank to zero.
            e.SetRank(0);
        }
        private static bool IsAlive4(Entity e)
        {
            return e.Live == 1;
        }
        private static void KillEntity2(Entity e)
        {
            // Kills the entity outright.
            e.Kill();
        }
        private static void FocusCameraOnPlayer2()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }
        private static void LoadMuckeesStores()
        {
            // Loads only the "muckees" store set.
            HullManager.LoadStores("muckees");
        }
        private static void AttachFactory(ASpawnSuperEntity a, Dictionary<string, object> p)
        {
            // Runs the trailer attach logic on the spawn action first. It then attaches factory
            // singles under "factory" with a factor of 1.
            Level.TrailerAttachLogic(a, p);
            Level.GenericAttach(a, HullManager.FactorySingles, "factory", 1f);
        }
        private static void NameVekeVaquerat(Entity e)
        {
            e.Name = "Veke Vaquerat";
        }
        private static void NameSlinger(Entity e)
        {
            e.Name = "Slinger";
        }
        private static void NameGunner(Entity e)
        {
            e.Name = "Gunner";
        }
        private static void LookLeft(Entity e)
        {
            e.LookDir(-Vector2.UnitX);
        }
        private static void ClearDebuffs5(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        private static void ClearPlayerTarget(Entity e)
        {
            // Passing 0 as the player target.
            e.SetPlayerTarget(0);
        }
        private static void FadeOutAndHideHud()
        {
            // Starts the fade before the HUD is hidden. The float.MaxValue argument goes to
            // FadeToBlack alongside the 1 duration.
            PostProcessManager.FadeToBlack(1f, float.MaxValue);

            HudMainScreen.Hide();
            CurrentMission.MapEnabled = false;
            GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToBottom();
        }
        private static void ClearDebuffs6(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        private static void LookLeft2(Entity e)
        {
            e.LookDir(-Vector2.UnitX);
        }
        private static void LookRightResetRank(Entity e)
        {
            // Faces positive X, then resets rank to zero.
            e.LookDir(Vector2.UnitX);
            e.SetRank(0);
        }
        private static string DuelRulesHint()
        {
            // Tells the player the duel rules and which binding fires.
            return "Here's the rules. No shields. No flying. Just turn and shoot [" + InputManager.GetMap("Ability Slot - X") + "] when I say DRAW.";
        }
        private static void RemoveCinLock2(Entity e)
        {
            e.RemoveDebuffsByID(BuffManager.State_CinLock.ID);
        }
        private static void ReleaseCinLock(Entity e)
        {
            // Clears the cin-lock debuff and the invulnerability buff together, so the entity can
            // move and can also be hurt again.
            e.RemoveDebuffsByID(BuffManager.State_CinLock.ID);
            e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID);
        }
        private static void ActivateTimeSwell(Entity e)
        {
            // Forces Sage_TimeSwell to activate with 1.0, 0 and false, whatever the entity's own
            // ability state.
            e.ForceAbilityActivation(AbilityManager.Sage_TimeSwell.ID, 1.0f, 0, false);
        }
        private static void FadeOut()
        {
            // Fades to black with the same arguments as FadeOutAndHideHud, but leaves the HUD and
            // map as they are.
            PostProcessManager.FadeToBlack(1f, float.MaxValue);
        }
        private static void LookLeft3(Entity e)
        {
            // Faces the entity along negative X.
            e.LookDir(-Vector2.UnitX);
        }
        private static void RemoveCinLock3(Entity e)
        {
            // Removes only the cin-lock debuff and keeps invulnerability.
            e.RemoveDebuffsByID(BuffManager.State_CinLock.ID);
        }
        private static void ReleaseCinLock2(Entity e)
        {
            e.RemoveDebuffsByID(BuffManager.State_CinLock.ID);
            // Removes invulnerability as well as the cin-lock.
            e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID);
        }
        private static void ActivateTimeSwell2(Entity e)
        {
            // Forces Sage_TimeSwell with the same 1.0, 0 and false arguments as ActivateTimeSwell.
            e.ForceAbilityActivation(AbilityManager.Sage_TimeSwell.ID, 1.0f, 0, false);
        }
        private static void FadeOut2()
        {
            // Fades to black over 1 with float.MaxValue as the second argument.
            PostProcessManager.FadeToBlack(1f, float.MaxValue);
        }
        private static void LookLeft4(Entity e)
        {
            // Faces the entity along negative X.
            e.LookDir(-Vector2.UnitX);
        }
        private static void RemoveCinLock4(Entity e)
        {
            // Removes only the cin-lock debuff by ID.
            e.RemoveDebuffsByID(BuffManager.State_CinLock.ID);
        }
        private static void ReleaseCinLock3(Entity e)
        {
            e.RemoveDebuffsByID(BuffManager.State_CinLock.ID);
            // After the cin-lock is gone, also strips the invulnerability buff.
            e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID);
        }
    }
}
