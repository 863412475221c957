/*
 * Supplies the small callbacks that mission scripts in MissionManager call for camera moves,
 * tutorial hint strings, entity setup, ability filters, lighting, music, fades and event wiring.
 * Hint methods build their text from InputManager.GetMap when called, so the text shows the
 * player's current bindings. The lighting callbacks share the class's cruiserLightMultiplier and
 * arenaLightMultiplier fields. Entity callbacks change the entity they are given, and the two
 * Rostrum methods add handlers to global EventManager events.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;

namespace CydeTia.Gameplay.Missions
{
	public static partial class MissionManager
	{
		static void MoveCameraToLocalShip()
		{
			// Moves the active camera to whatever ship ClientManager holds as local at call time.
			// MoveCameraToLocalShip2 and MoveCameraToLocalShip3 do exactly the same.
			CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
		}

		static string PhotocasterHintText()
		{
			// The binding is looked up on each call rather than cached, so a remap takes effect
			// the next time the hint is shown.
			return "Better keep that photocaster warm. It's bound to [" + InputManager.GetMap("Ability Slot - X") + "].";
		}

		static void RemoveLongInvulnerability(Entity e)
		{
			e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID, 99999, 0);
		}

		static void FillPayload(Entity e)
		{
			e.PayloadAdjust(1f);
		}

		static void MoveCameraToLocalShip2()
		{
			CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
		}

		static void ApplyCruiserLighting()
		{
			// Uses the shared cruiserLightMultiplier field, so changing that field changes all
			// three ApplyCruiserLighting variants at once.
			SatelliteManager.MultiplyEntityLighting(cruiserLightMultiplier);
		}

		static string BioWeaponHintText()
		{
			return "Press [" + InputManager.GetMap("Ability Slot - A") + "] to fire the bio weapon at the cruiser.";
		}

		static string BioWeaponReadyText()
		{
			return "Ready! Press [" + InputManager.GetMap("Ability Slot - A") + "] to fire the bio weapon!";
		}

		static bool IsNotCruiserStrike(Ability a)
		{
			// Returns true for every ability except the cruiser strike, so a filter using it keeps
			// all other abilities and drops only that one.
			return a.ID != AbilityManager.F_CruiserStrike.ID;
		}

		static void ApplyCruiserLighting2()
		{
			SatelliteManager.MultiplyEntityLighting(cruiserLightMultiplier);
		}

		static void PlayStareaterSong()
		{
			AudioManager.PlaySong("stareater");
		}

		static Hull GetHeavyTrashHull()
		{
            return HullManager.T_Heavy;
		}

		static bool IsNotFunnelsOrManeuvers(Ability a)
		{
			// Both IDs must differ for a true result: an ability matching either of the two
			// passives gives false, and every other ability gives true.
			return a.ID != AbilityManager.Passive_StellarWindFunnels.ID && a.ID != AbilityManager.Passive_DeadlyManuevers.ID;
		}

		static void ApplyCruiserLighting3()
		{
			SatelliteManager.MultiplyEntityLighting(cruiserLightMultiplier);
		}

		static void ShowHudWithMap()
		{
			HudMainScreen.Show();
			// CurrentMission is read without a null check, so this must run only while a mission
			// is active or it throws a NullReferenceException.
			CurrentMission.MapEnabled = true;
		}

		static string CargoLoaderHintText()
		{
			return "Alright, fly up to some scrap and press [" + InputManager.GetMap("Ability Slot - X") + "] to activate your Cargo Loader ability.";
		}

		static string BindingsMenuHintText()
		{
			return "If you wanna check the other skills you have bound, press [" + InputManager.GetMap("Pause Menu") + "] and select \"Bindings\" from the menu.";
		}

		static string TrashCollectHintText()
		{
			return "Collect trash pieces by throwing them at cruiser. Press [" + InputManager.GetMap("Ability Slot - X") + "] to grab nearby trash.";
		}

		static string TrashMapHintText()
		{
			return "Trash pieces appear as small orange squares on the map; press [" + InputManager.GetMap("Map") + "] to bring up the map.";
		}

		static void PlayDistantOrbitSong()
		{
			AudioManager.PlaySong("distantOrbit");
		}

		static string EnergyChainHintText()
		{
			// The ability name comes from AbilityManager data, so renaming L_EnergyChain changes
			// this hint as well.
			return string.Concat(new string[]
			{
				"We've also got ",
				AbilityManager.L_EnergyChain.Name,
				" bound to [",
				InputManager.GetMap("Ability Slot - A"),
				"], it will pull anything it hits towards us."
			});
		}

		static string RepelTethersHintText()
		{
			// Builds the same kind of sentence as the other hints, but with a four-slot array
			// passed to string.Concat, starting with Def_RepelTethers.Name.
			string[] array = new string[4];
			array[0] = AbilityManager.Def_RepelTethers.Name;
			array[1] = ", bound to [";
			array[2] = InputManager.GetMap("Ability Slot - B");
			array[3] = "], will push all nearby objects and enemies away from us.";
			return string.Concat(array);
		}

		static bool IsBraking(Entity e)
		{
			// Only a strictly positive brake ratio counts as braking. A ratio of 0 gives false.
			return e.SimulationState.SpaceBrakeRatio > 0f;
		}

		static string DampenersHintText()
		{
			return "Don't forget you can apply our inertial dampeners [" + InputManager.GetMap("Dampeners") + "] to come to a stop.";
		}
		static bool IsWorldObject(Entity e)
		{
			// IsWorldObject2 has the same body, so either one works as a world-object predicate.
			return e.IsWObject;
		}
		static void BurstAndKill(Entity e)
		{
			// The burst is created before Kill so that Position2D and BoundingSphere.Radius are
			// read from the entity while it is still alive. The burst's size follows the entity's
			// radius.
			ParticleCreator.Burst(e.Position2D, new Vector3(0f, 1650f, 0f), BurstDataManager.L_ShipSpawn, Color.Aquamarine, e.BoundingSphere.Radius, 1f, 0, 1f, false);

			e.Kill(false);
		}

		static void PlayExtinguisherSong()
		{
			AudioManager.PlaySong("extinguisher");
		}

		static void NameKingKruegler(Entity e)
		{
			e.Name = "King Kruegler";
		}
		static bool IsWorldObject2(Entity e)
		{
			return e.IsWObject;
		}
		static void ApplyArenaLighting()
		{
			SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
		}

		static void LookAtCenter(Entity e)
		{
			// Turns the entity toward the world origin. LookAtCenter2, LookAtCenter3 and
			// LookAtCenter4 are identical.
			e.LookAt(Vector2.Zero);
		}

		static void RemoveDisables(Entity e)
		{
			// Removes only Disable-type debuffs and leaves all other debuffs on the entity.
			// RemoveDisables2 and RemoveDisables3 match it, while RemoveLongDisables passes 99999
			// instead of 999.
			e.RemoveDebuffsByType(BuffType.Disable, 999);
		}

		static void PlayTheCrunchSong()
		{
			AudioManager.PlaySong("theCrunch");
		}

		static void RecoverFully(Entity e)
		{
			e.FullRecover(false);
		}

		static void ApplyArenaLighting2()
		{
			SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
		}

		static void NameMugin(Entity e)
		{
			e.Name = "Mugin";
		}

		static void LookAtCenter2(Entity e)
		{
			e.LookAt(Vector2.Zero);
		}

		static void RemoveDisables2(Entity e)
		{
			e.RemoveDebuffsByType(BuffType.Disable, 999);
		}

		static void ClearCameraMoves2()
		{
			// Empties the camera's list of queued moves, so any pending scripted camera path is
			// dropped. The other ClearCameraMoves variants do the same.
			CameraManager.CameraMoves.Clear();
		}

		static void ApplyArenaLighting3()
		{
			// Every ApplyArenaLighting variant passes the same shared arenaLightMultiplier field.
			SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
		}

		static void LookAtCenter3(Entity e)
		{
			e.LookAt(Vector2.Zero);
		}
		static void NameMugin2(Entity e)
		{
			e.Name = "Mugin";
		}

		static void LoadTrashObjects()
		{
			HullManager.LoadTrashObjects();
		}

		static string BoomerangBindingText()
		{
			return "I bound the boomerang to [" + InputManager.GetMap("Ability Slot - Y") + "]. It's a charging ability, so the longer you hold down [" + InputManager.GetMap("Ability Slot - Y") + "], the further it will go.";
		}

		static string BoomerangPracticeText()
		{
			return "Practice throwing the boomerang (by pressing [" + InputManager.GetMap("Ability Slot - Y") + "]) at some trash.";
		}

		static void ClearCameraMoves3()
		{
			CameraManager.CameraMoves.Clear();
		}

		static void RemoveDisables3(Entity e)
		{
			e.RemoveDebuffsByType(BuffType.Disable, 999);
		}

		static void RemoveDebuffsAndPhase(Entity e)
		{
			// Clears all debuffs first, then strips Phased buffs as well. Phased has to be removed
			// separately because RemoveAllDebuffs only touches debuffs.
			e.RemoveAllDebuffs();
			e.RemoveBuffsByType(BuffType.Phased, 999);
		}

		static void ApplyArenaLighting4()
		{
			SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
		}

		static void PlayExtinguisherSong2()
		{
			AudioManager.PlaySong("extinguisher");
		}

		static void ApplyArenaLighting5()
		{
			SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
		}

		static void LoadTrashObjects2()
		{
			HullManager.LoadTrashObjects();
		}

		static void PlayOriginsUnknownSong2()
		{
			AudioManager.PlaySong("originsUnknown");
		}

		static bool IsNotReload(Ability a)
		{
			// Returns false only for the Reload ability, so a filter using it keeps every other
			// ability.
			return a.ID != AbilityManager.Reload.ID;
		}

		static void ApplyArenaLighting6()
		{
			SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
		}

		static void LoadTrashObjects3()
		{
			HullManager.LoadTrashObjects();
		}

		static void NameMugin3(Entity e)
		{
			e.Name = "Mugin";
		}

		static void LookAtCenter4(Entity e)
		{
			e.LookAt(Vector2.Zero);
		}
		static void PlayStareaterSong2()
		{
			AudioManager.PlaySong("stareater");
		}

		static void ApplyArenaLighting7()
		{
			SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
		}

		static void LoadTrashObjects4()
		{
			HullManager.LoadTrashObjects();
		}

		static void NameMuginAndResetRank(Entity e)
		{
			e.Name = "Mugin";

			// Sets Rank directly on the hull returned by GetHull. LookAtCenterRecoverAndResetRank
			// instead calls SetRank(0) on the entity.
			e.GetHull().Rank = 0;
		}

		static void LookAtCenterAndRecover(Entity e)
		{
			e.LookAt(Vector2.Zero);

			e.FullRecover(false);
		}
		static void PlayRingRunnerSong()
		{
			AudioManager.PlaySong("ringRunner");
		}

		static void RemoveLongDisables(Entity e)
		{
			e.RemoveDebuffsByType(BuffType.Disable, 99999);
		}

		static void ApplyArenaLighting8()
		{
			SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
		}

		static void LookAtCenterRecoverAndResetRank(Entity e)
		{
			e.LookAt(Vector2.Zero);

			e.FullRecover(false);

			// Runs after FullRecover, so the rank is set to 0 on an entity that has just been
			// restored.
			e.SetRank(0);
		}

		static void ClearCameraMoves4()
		{
			CameraManager.CameraMoves.Clear();
		}
		static void SlowGameTime()
		{
			// Adds a timed delta to GameTimeMultiplier instead of setting the value, so it stacks
			// with other deltas already applied. SlowGameTime2 adds an identical delta.
			ClientManager.GameTimeMultiplier.AddDelta(new PD_Spline(0f, -0.5f, 0.1f, 2.5f, 1f, null, null, true));
		}
		
		static void FadeOutIndefinitely()
		{
			// The second argument is float.MaxValue, the largest finite float. FadeIn and
			// FadeInDimmed are the calls in this class that fade back from black.
			PostProcessManager.FadeToBlack(2f, 3.40282347E+38f, false, true);
		}

		static void FadeIn()
		{
			PostProcessManager.FadeFromBlack(3f, false);
		}

		static string PlasmaExhaustHintText()
		{
			return "We've got a plasma exhaust device equipped, so whenever you are heating up just press [" + InputManager.GetMap("Ability Slot - B") + "] and fly around.";
		}

		static string EvasionDriveHintText()
		{
			return "It looks like this thing has an Evasion Drive like the Mercury did. [" + InputManager.GetMap("Ability Slot - Archetype") + "] to perform acrobatic maneuvers.";
		}

		static void ShowHudWithMap2()
		{
			HudMainScreen.Show();
			// Same as ShowHudWithMap, including the need for a non-null CurrentMission.
			CurrentMission.MapEnabled = true;
		}

		static string BindingsReminderText()
		{
			return "Remember, you can check your bindings by pressing [" + InputManager.GetMap("Pause Menu") + "] and selecting the bindings menu.";
		}

		static string AbilityInfoHintText()
		{
			return "Once in the bindings menu, you can get more information about an ability by pressing [" + InputManager.GetMap("UI - Info") + "].";
		}

		static void PlaySaturnWheelSong()
		{
			AudioManager.PlaySong("saturnWheel");
		}

		static void NameSparkysOwner(Entity e)
		{
			// The entity turns toward the local ship's position as it is at this moment and does
			// not keep tracking it. The three "Owner" naming callbacks all follow this order.
			e.LookAt(ClientManager.LocalShip.Position2D);

			e.Name = "Sparky's Owner";
		}

		static void NameSpirosOwner(Entity e)
		{
			e.LookAt(ClientManager.LocalShip.Position2D);

			e.Name = "Spiro's Owner";
		}

		static void NameSpikesOwner(Entity e)
		{
			e.LookAt(ClientManager.LocalShip.Position2D);

			e.Name = "Spike's Owner";
		}

		static void NamePitaMember(Entity e)
		{
			e.Name = "P.I.T.A Member";
		}
		static void ApplyArenaLighting9()
		{
			SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
		}

		static void LookAtCenterAndRecover2(Entity e)
		{
			e.LookAt(Vector2.Zero);

			// Same steps as LookAtCenterAndRecover: face the origin, then fully recover.
			e.FullRecover(false);
		}
		static void ClearCameraMoves5()
		{
			CameraManager.CameraMoves.Clear();
		}

		static void ClearCameraMoves6()
		{
			CameraManager.CameraMoves.Clear();
		}

		static void SlowGameTime2()
		{
			ClientManager.GameTimeMultiplier.AddDelta(new PD_Spline(0f, -0.5f, 0.1f, 2.5f, 1f, null, null, true));
		}
		static void FadeInDimmed()
		{
			PostProcessManager.FadeFromBlack(3f, false);

			// The lighting is scaled by a fixed 0.2 instead of the shared multiplier fields.
			SatelliteManager.MultiplyEntityLighting(0.2f);
		}

		static string AstrogamiDriveHintText()
		{
			return "That Astrogami Drive he gave us will make getting around easier; I bound it to [" + InputManager.GetMap("Ability Slot - Y") + "].";
		}

		static void PlaySpaceCitySong()
		{
			AudioManager.PlaySong("spaceCity");
		}

		static void MoveCameraToLocalShip3()
		{
			CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
		}

		static void PlayOuterRingsSong()
		{
			AudioManager.PlaySong("outerRings");
		}
		static void RecoverAndLookAway(Entity e)
		{
			e.FullRecover(false);

			// The target lies 1e8 units along negative X. For any entity near the play area this
			// is far enough away that the entity ends up facing almost exactly toward negative X,
			// whatever its position.
			e.LookAt(new Vector2(-1E+08f, 0f));
		}

		static void PlayExtinguisherSong3()
		{
			AudioManager.PlaySong("extinguisher");
		}

		static void NameSolipsoAndSwellTime(Entity e)
		{
			e.Name = "Solipso";

			// Renames the entity first, then forces its Sage_TimeSwell ability to activate.
			e.ForceAbilityActivation(AbilityManager.Sage_TimeSwell.ID, 1f, 0f, false);
		}

		static void FireRailGunAtProspector(Entity e)
		{
			// Debuffs are cleared before aiming and firing. LookAt comes before the forced
			// activation so the rail gun uses the new facing toward ETargets.Prospector.
			e.RemoveAllDebuffs();

			e.LookAt(ETargets.Prospector);

			e.ForceAbilityActivation(AbilityManager.L_RailGun.ID, 1f, 0f, false);
		}
		static void PlaySolipsoSong()
		{
			AudioManager.PlaySong("solipso");
		}

		static void AttachRostrumEvents()
		{
			// Each += adds another subscription. Calling this twice, or together with
			// AttachRostrumEventsWithCollisionKill, makes every handler run once per subscription
			// on each event.
			EventManager.OnEntityCollision += RostrumManager.EMParticleAttach;
			EventManager.OnSpawn += RostrumManager.EMFieldAttach;

			EventManager.OnSpawn += RostrumManager.EMTimeBurstLogic;
			EventManager.OnDeath += RostrumManager.EMBurstLogic;
		}
		static void AttachRostrumEventsWithCollisionKill()
		{
					EventManager.OnEntityCollision += RostrumManager.EMParticleAttach;
			EventManager.OnSpawn += RostrumManager.EMFieldAttach;

			EventManager.OnSpawn += RostrumManager.EMTimeBurstLogic;
			EventManager.OnDeath += RostrumManager.EMBurstLogic;
			// This is the only difference from AttachRostrumEvents: neutral collision kill
			// handling is also added to OnEntityCollision.
			EventManager.OnEntityCollision += RostrumManager.NeutralCollisionKillLogic;
		}

		static string AntimatterBeamHintText()
		{
			return "The tiny yellow bits you harvest with your Antimatter Beam, bound to [" + InputManager.GetMap("Ability Slot - X") + "], are called chroneons, and they're a representation of this force.";
		}

		static string ChroneonHintText()
		{
			// Reads two separate bindings, A and B, on each call, one for each way of using
			// chroneons.
			return "You can focus them into a beam by pressing [" + InputManager.GetMap("Ability Slot - A") + "], or discharge them all at once by pressing [" + InputManager.GetMap("Ability Slot - B") + "].";
		}
		static void PlaySubrostrumSong()
		{
			AudioManager.PlaySong("subrostrum");
		}

		static Hull GetTimeLevelHull()
		{
            // Returns the hull from the HullManager field at call time, like GetHeavyTrashHull
            // does for T_Heavy.
            return HullManager.Rost_TimeLevel;
		}
	}
}
