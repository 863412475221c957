/*
 * Small private static helpers for the static partial MissionManager. They fall into entity tests
 * (how far behind the local ship, afterburner use, starter gear, difficulty), entity setup steps
 * (names, rank, health and energy, buffs, auras, removal), presentation steps (songs,
 * post-processing, camera, HUD and map, looping audio cues) and hint text. Apart from
 * DoCampaignMissionCompleteLogic and ContinueToNextMission, which are outside this file, none of
 * them calls another. Several do share state, such as CurrentMission.MapEnabled, the map screen,
 * named audio cues, the Bloom red channel and ClientManager.LocalShip, so they work in pairs.
 * PulseRedTint pairs with ClearRedTintAndQuietAlarms, ApplyFortifyLine with RemoveFortifyLine, and
 * EnableMap/ShowMap with HideMap or HideHudAndFadeOut.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;
using Microsoft.Xna.Framework;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.Managers;
using CydeTia.GUI;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Buffs;
using CydeTia.GUI.Controls;
using CydeTia.Audio;
using CydeTia.Interfaces;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;

namespace CydeTia.Gameplay.Missions
{
	public static partial class MissionManager
	{
		/// <summary>
		/// True when the entity trails the local ship by more than 2500 units along X alone; Y is
		/// ignored. With the ship at X 10000, an entity at 7000 gives 3000 and passes, one at 7500
		/// gives exactly 2500 and fails because the test is strict, and an entity ahead of the ship
		/// gives a negative gap and fails.
		/// </summary>
		private static bool IsBehindLocalShip1(Entity e)
		{
			return ClientManager.LocalShip.Position2D.X - e.Position2D.X > 2500f;
		}
		private static void RemoveEntity1(Entity e)
		{
			e.PrepareEntityForRemoval();
		}
		/// <summary>
		/// Same strict 2500-unit X test as IsBehindLocalShip1, so changing the distance means
		/// editing every copy.
		/// </summary>
		private static bool IsBehindLocalShip2(Entity e)
		{
			return ClientManager.LocalShip.Position2D.X - e.Position2D.X > 2500f;
		}
		private static bool IsBehindLocalShip3(Entity e)
		{
			return ClientManager.LocalShip.Position2D.X - e.Position2D.X > 2500f;
		}
		/// <summary>
		/// Attaches two sprites to the entity, a black alpha-blended gradient and a red additive
		/// circle. TDManager.AlphaRotationZero is passed by ref, so the callee may read or write
		/// that shared field.
		/// </summary>
		private static void AddSageAura(Entity e)
		{
			ClientManager.AddAnimatedSprite("radialGrad", AnimationType.Stop, BlendType.Alpha,
				Color.Black, 255, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f,
				Single.MaxValue, 2, 2, 0, 0, 0, 0, 0, e, 0);
			ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Stop, BlendType.Additive,
				Color.Red, 255, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f,
				Single.MaxValue, 1, 1, 0, 0, 0, 0, 0, e, 0);
		}
		/// <summary>
		/// Starts the "valk" song and the feint post-process together;
		/// PlayValkarosSongWithVisionLoss differs only in the screen effect.
		/// </summary>
		private static void PlayValkarosSongWithFeint()
		{
			AudioManager.PlaySong("valk");
			PostProcessManager.PlayFeint();
		}
		/// <summary>
		/// Sets the display name and turns the entity toward the Host target.
		/// </summary>
		private static void NameMercenary(Entity e)
		{
			e.Name = "CIR Mercenary";
			e.LookAt(ETargets.Host);
		}
		private static void FocusCameraOnLocalShip1()
		{
			CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
		}
		/// <summary>
		/// The buff is keyed by both UIDs, with o's first and e's second; RemoveFortifyLine later
		/// clears it by buff ID from e only.
		/// </summary>
		private static void ApplyFortifyLine(Entity o, Entity e)
		{
			BuffManager.E_FortifyWithLine.Apply(o.UID, e.UID, Single.MaxValue, 0, 0);
		}
		private static void PlayValkarosSongWithVisionLoss()
		{
			AudioManager.PlaySong("valk");
			PostProcessManager.PlayVisionLoss();
		}
		/// <summary>
		/// The key text comes from GetRainbowCommand, defined elsewhere in the partial class, so
		/// the prompt follows whatever command that returns and the player's current binding for
		/// it.
		/// </summary>
		private static String GetRainbowPrompt()
		{
			return "Let's go rainbow! Press [" + InputManager.GetMap(GetRainbowCommand()) +
				"] to activate our new sage power.";
		}
		private static String GetBastionRainbowObjective()
		{
			return "Destroy bases surrounding The Second Bastion. Press [" + InputManager.GetMap(GetRainbowCommand()) +
				"] to activate new sage power.";
		}
		/// <summary>
		/// Removes buffs matching the fortify-with-line ID from e, undoing ApplyFortifyLine.
		/// </summary>
		private static void RemoveFortifyLine(Entity e)
		{
			e.RemoveBuffsByID(BuffManager.E_FortifyWithLine.ID, 99999, 0);
		}
		private static void ResetRank1(Entity e)
		{
			e.SetRank(0);
		}
		private static void NameNavy1(Entity e)
		{
			e.Name = "CIR Navy";
		}
		private static void NameNavy2(Entity e)
		{
			e.Name = "CIR Navy";
		}
		private static void NameNavy3(Entity e)
		{
			e.Name = "CIR Navy";
		}
		private static void NameTalon(Entity e)
		{
			e.Name = "Talon";
		}
		private static void ResetRank2(Entity e)
		{
			e.SetRank(0);
		}
		/// <summary>
		/// Heals the entity before naming it and turning it toward the Host. It then stacks three
		/// sprites on it: two "attract" sprites that differ only in two size arguments and in the
		/// sign of one float argument, plus a radial gradient. Unlike AddSageAura, these pass
		/// TDManager.ScaleAlphaRotationZero by ref.
		/// </summary>
		private static void SetUpValkaros(Entity e)
		{
			e.FullRecover();
			e.Name = "Valkaros";
			e.LookAt(ETargets.Host);

			ClientManager.AddAnimatedSprite("attract", AnimationType.Stop, BlendType.Alpha,
				Color.Black, 255, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f,
				Single.MaxValue, 1, 1, 0, 0, 0, 0, 0.01f, e, 0);
			ClientManager.AddAnimatedSprite("attract", AnimationType.Stop, BlendType.Alpha,
				Color.Black, 255, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f,
				Single.MaxValue, 2, 2, 0, 0, 0, 0, -0.01f, e, 0);
			ClientManager.AddAnimatedSprite("radialGrad", AnimationType.Stop, BlendType.Alpha,
				Color.Black, 255, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f,
				Single.MaxValue, 2, 2, 0, 0, 0, 0, 0, e, 0);
		}
		/// <summary>
		/// Argument order matters: e is the entity acted on and o supplies only its position.
		/// </summary>
		private static void PuppetByValkaros(Entity o, Entity e)
		{
			BuffManager.DoValkarosPuppet(e, o.Position2D);
		}
		private static void PlayValkarosDeathOf(Entity e)
		{
			ClientManager.PlayValkarosDeath(e);
		}
		/// <summary>
		/// Energy is set to its maximum explicitly after FullRecover.
		/// </summary>
		private static void RestoreEntity(Entity e)
		{
			e.FullRecover();
			e.Statistics.Energy.Current = e.Statistics.Energy.Max;
		}
		private static void HideHudAndFadeOut()
		{
			// Hide the HUD and map.
			HudMainScreen.Hide();
			// Disabling the map flag and pushing the map screen to the bottom together undo both
			// EnableMap and ShowMap, so the map is neither available nor visible.
			CurrentMission.MapEnabled = false;
			GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToBottom();

			PostProcessManager.FadeToBlack(3f, 1f, true, true);
		}
		private static void PlayLargeFlash(Entity e)
		{
			PostProcessManager.PlayLargeExplosionFlash(e, 1f, true);
		}
		/// <summary>
		/// Starts the anchor-jump effect along negative X while the entity is still live, then
		/// flags it for removal.
		/// </summary>
		private static void AnchorJumpAway(Entity e)
		{
			ClientManager.PlayAnchorJump(e, -Vector2.UnitX, 25000f, true);
			e.PrepareEntityForRemoval();
		}
		/// <summary>
		/// Combines a fade to black with a spline delta added to the global game-time multiplier,
		/// so the slowdown affects everything driven by that multiplier.
		/// </summary>
		private static void FadeOutAndSlowTime()
		{
			PostProcessManager.FadeToBlack(5f, Single.MaxValue, true, false);
			ClientManager.GameTimeMultiplier.AddDelta(new PD_Spline(0f, -0.5f, 0.1f, 1.0f, 3f));
		}
		/// <summary>
		/// Credits are built against whichever UI screen is most recent at the time of the call.
		/// </summary>
		private static List<UIControl> GetMissionCreditControls()
		{
			return GameScreenManager.GetCreditControls(GameScreenManager.GetMostRecentUIScreen());
		}
		/// <summary>
		/// Starts the spawn post-process, a bloom colour delta and a controller rumble in the same
		/// frame; the post-process gets null as its first argument.
		/// </summary>
		private static void PlaySpawnEffects()
		{
			PostProcessManager.PlaySpawnPostProcess(null, 6f, false);
			PostProcessManager.Bloom.UniformColorAdjustDelta(new PD_Spline(0f, 1f, 0.5f, 0f, 3f, null, null, false));

			InputManager.SlowRumble(new PD_Spline(0f, 0.5f, 0f, 0f, 3f, null, null, false));
		}
		/// <summary>
		/// Shakes the screen, plays vision loss and adjusts the "heart" cue. PlayHeartbeatFeint and
		/// FadeHeartbeat act on the same named cue.
		/// </summary>
		private static void PlayHeartbeatShock()
		{
			ImageSequencer.ShakeScreen(.050f, 3, .200f, false, false);
			PostProcessManager.PlayVisionLoss();
			AudioManager.AdjustControlCue("heart", new PD_Spline(0f, 0.45f, 1f, 2f, 1f, null, null, false));
		}
		private static void PlayHeartbeatFeint()
		{
			PostProcessManager.PlayFeint(CameraManager.ActiveCamera, 1f, true, false);
			AudioManager.AdjustControlCue("heart", new PD_Spline(0, 0.35f, .5f, 1f, 0.5f, null, null, false));
		}
		private static void FadeHeartbeat()
		{
			AudioManager.MultiplyControlCue("heart", new PD_Spline(1f, 0f, 10f, Single.MaxValue, 1f, null, null, false));
		}
		/// <summary>
		/// Raises the "explosions" cue, which RaiseAlarmAndExplosions and AdjustAlarmAndExplosions
		/// also adjust, alongside a stronger shake than PlayHeartbeatShock.
		/// </summary>
		private static void PlayExplosionShock()
		{
			AudioManager.AdjustControlCue("explosions", new PD_Spline(0f, 0.75f, 0.75f, 3f, 1.5f, null, null, false));
			ImageSequencer.ShakeScreen(.125f, 3, .200f, true, false);
			PostProcessManager.PlayVisionLoss();
		}
		/// <summary>
		/// Adjusts the "alarm" and "explosions" cues by name; CompleteMissionAndContinue stops them
		/// through StopAllControlCues.
		/// </summary>
		private static void RaiseAlarmAndExplosions()
		{
			AudioManager.AdjustControlCue("alarm", new PD_Spline(0, 1f, 1f, Single.MaxValue, 0f, null, null, false));
			AudioManager.AdjustControlCue("explosions", new PD_Spline(0, 0.35f, 1f, Single.MaxValue, 0f, null, null, false));
		}
		/// <summary>
		/// Adds a wave delta to the bloom red channel. It stays until ClearRedTintAndQuietAlarms
		/// clears that channel's deltas.
		/// </summary>
		private static void PulseRedTint()
		{
			PostProcessManager.Bloom.ColorAdjustR.AddDelta(new PD_Wave(.066f, 0.125f, 10000f, 10000f, 1f, 0f, null, null, false));
		}
		private static void PlayVisionLossEffect()
		{
			PostProcessManager.PlayVisionLoss();
		}
		private static void AdjustAlarmAndExplosions()
		{
			AudioManager.AdjustControlCue("alarm", new PD_Spline(0, -0.4f, 1f, Single.MaxValue, 0f, null, null, false));
			AudioManager.AdjustControlCue("explosions", new PD_Spline(0, 0.2f, 1f, Single.MaxValue, 0f, null, null, false));
		}
		/// <summary>
		/// Clears every delta on the bloom red channel, which includes the PulseRedTint wave. It
		/// scales the alarm and explosion cues with Multiply rather than Adjust.
		/// </summary>
		private static void ClearRedTintAndQuietAlarms()
		{
			PostProcessManager.Bloom.ColorAdjustR.ClearDeltas();
			AudioManager.MultiplyControlCue("alarm", new PD_Spline(1f, 0.5f, 1f, Single.MaxValue, 0f, null, null, false));
			AudioManager.MultiplyControlCue("explosions", new PD_Spline(1f, 0.5f, 1f, Single.MaxValue, 0f, null, null, false));
		}
		private static void FadeToBlackQuickly()
		{
			PostProcessManager.FadeToBlack(2f, 3f, false, true);
		}
		/// <summary>
		/// Control cues are stopped first so the looping alarm, explosion and heart cues started
		/// above do not run into the next mission, and only then is completion logic run and the
		/// next mission started.
		/// </summary>
		private static void CompleteMissionAndContinue()
		{
			AudioManager.StopAllControlCues();
			DoCampaignMissionCompleteLogic();
			ContinueToNextMission();
		}
		private static void FocusCameraOnLocalShip2()
		{
			CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
		}
		/// <summary>
		/// Stops the cue keyed "heartBeat".
		/// </summary>
		private static void StopHeartbeat()
		{
			AudioManager.StopControlCue("heartBeat");
		}
		/// <summary>
		/// Each prompt method reads the binding through InputManager.GetMap at call time, so
		/// rebinding a key before the text is shown changes the text.
		/// </summary>
		private static String GetThrustPrompt()
		{
			return "Hold [" + InputManager.GetMap("Thrust") + "] to activate engines.";
		}
		private static String GetThrustReminder()
		{
			// Looks up the same binding twice to repeat the key in one reminder.
			return "[" + InputManager.GetMap("Thrust") + "]!  Hold down [" + InputManager.GetMap("Thrust") + "]!";
		}
		private static String GetRotationPrompt1()
		{
			return InputManager.GetRotationMap();
		}
		private static String GetRotationPrompt2()
		{
			return InputManager.GetRotationMap();
		}
		private static String GetRotationModeHelpText()
		{
			return InputManager.GetRotationModeHelp();
		}
		/// <summary>
		/// Strict test: a desired afterburner ratio of exactly 0 counts as not using them, and any
		/// positive value counts.
		/// </summary>
		private static Boolean IsUsingAfterburners1(Entity e)
		{
			return e.DisplayState.DesiredAfterburnerRatio > 0f;
		}
		private static String GetAfterburnerPrompt()
		{
			return "Hold [" + InputManager.GetMap("Afterburners") + "] to activate afterburners.";
		}
		private static String GetAfterburnerReminder()
		{
			return "Must go faster! Hold down [" + InputManager.GetMap("Afterburners") + "] for afterburners!";
		}
		private static String GetEvasionPrompt()
		{
			return "[" + InputManager.GetMap("Ability Slot - Archetype") + "] forward to gain a burst of speed.";
		}
		private static String GetEvasionReminder()
		{
			return "This thing's got an Evasion Drive.  [" + InputManager.GetMap("Ability Slot - Archetype") + "] forward!";
		}
		private static String GetEvasionHint()
		{
			return "Seems like this ship has an Evasion Drive; [" + InputManager.GetMap("Ability Slot - Archetype") + "] to gain a burst of speed in that direction.";
		}
		private static void PlayStarEaterSong()
		{
			AudioManager.PlaySong("stareater");
		}
		/// <summary>
		/// Only sets the availability flag; ShowMap is what raises the map screen.
		/// </summary>
		private static void EnableMap()
		{
			CurrentMission.MapEnabled = true;
		}
		private static void ShowMap()
		{
			GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToTop();
		}
		private static String GetMapPrompt()
		{
			return "You can press [" + InputManager.GetMap("Map") + "] to bring up the map. An active waypoint will appear as a green X on the map.";
		}
		private static String GetHideMapPrompt()
		{
			return "Pressing [" + InputManager.GetMap("Map") + "] again will hide the map.";
		}
		private static void HideMap()
		{
			GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToBottom();
		}
		private static void FocusCameraOnLocalShip3()
		{
			CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
		}
		private static void PlayOriginsUnknownSong()
		{
			AudioManager.PlaySong("originsUnknown");
		}
		private static void FocusCameraOnLocalShip4()
		{
			CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
		}
		private static String GetEvasiveManeuverReminder()
		{
			return "Don't forget, you can [" + InputManager.GetMap("Ability Slot - Archetype") + "] to perform evasive manuevers!";
		}
		private static String GetDodgeReminder()
		{
			return "Don't forget you can [" + InputManager.GetMap("Ability Slot - Archetype") + "] to dodge!";
		}
		private static String GetAbilityBindingsHint()
		{
			return "We got weapons bound to [" + InputManager.GetMap("Ability Slot - A") + "] and [" + InputManager.GetMap("Ability Slot - X") + "], and movement abilities bound to [" + InputManager.GetMap("Ability Slot - B") + "] and [" + InputManager.GetMap("Ability Slot - Y") + "].";
		}
		/// <summary>
		/// Starter gear has an unlock rank of 1 or lower and either no ability or a non-stealth
		/// one. Rank 1 with no ability passes, rank 1 with a stealth ability fails, and rank 2
		/// fails whatever its ability.
		/// </summary>
		private static Boolean IsStarterEquipment(Equipment e)
		{
			return (e.GetUnlockRank() <= 1 && (e.Ability == null || !e.Ability.IsStealthAbility));
		}
		private static void FocusCameraOnLocalShip5()
		{
			CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
		}
		private static void PlayTalonSong()
		{
			AudioManager.PlaySong("talon");
		}
		/// <summary>
		/// Stops whichever cue is stored under AudioManager.SongControlKey rather than naming one
		/// song.
		/// </summary>
		private static void StopSong()
		{
			AudioManager.StopControlCue(AudioManager.SongControlKey);
		}
		/// <summary>
		/// Compares the current difficulty with the first entry of DifficultySettings using ==.
		/// </summary>
		private static Boolean IsLowestDifficulty()
		{
			return OptionsManager.CurrentDifficulty == OptionsManager.DifficultySettings[0];
		}
		/// <summary>
		/// Scales entity lighting through SatelliteManager by a factor of 0.15.
		/// </summary>
		private static void DimEntityLighting()
		{
			SatelliteManager.MultiplyEntityLighting(0.15f);
		}
		private static void FocusCameraOnLocalShip6()
		{
			CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
		}
		/// <summary>
		/// Fills energy without touching health, unlike RestoreEntity.
		/// </summary>
		private static void RefillEnergy(Entity e)
		{
			e.Statistics.Energy.Current = e.Statistics.Energy.Max;
		}
		private static String GetToggleMapReminder()
		{
			return "Don't forget you can press [" + InputManager.GetMap("Map") + "] to toggle the map.";
		}
		private static String GetDampenersPrompt()
		{
			return "Hold [" + InputManager.GetMap("Dampeners") + "] to apply inertial dampeners.";
		}
		private static void PlayOortSong()
		{
			AudioManager.PlaySong("oort");
		}
		private static void RemoveEntity5(Entity e)
		{
			e.PrepareEntityForRemoval();
		}
		/// <summary>
		/// Writes the simulation rotation directly to 0.
		/// </summary>
		private static void ResetRotation(Entity e)
		{
			e.SimulationState.Rotation = 0;
		}
		/// <summary>
		/// Empties energy; GetCycleCoresPrompt and GetReloadEnergyPrompt point the player to the
		/// binding used to refill it.
		/// </summary>
		private static void DrainEnergy(Entity e)
		{
			e.Statistics.Energy.Current = 0f;
		}
		private static String GetCycleCoresPrompt()
		{
			return "Press [" + InputManager.GetMap("Ability Slot - Down") + "] to cycle cores and reload our energy tank.";
		}
		private static String GetReloadEnergyPrompt()
		{
			return "Press [" + InputManager.GetMap("Ability Slot - Down") + "] to reload energy tank.";
		}
		/// <summary>
		/// RemoveDebuffs1, 2 and 3 are identical; each clears all debuffs.
		/// </summary>
		private static void RemoveDebuffs1(Entity e)
		{
			e.RemoveAllDebuffs();
		}
		private static void PlayNightOrDaySong()
		{
			AudioManager.PlaySong("nightOrDay");
		}
		private static Boolean IsUsingAfterburners2(Entity e)
		{
			return e.DisplayState.DesiredAfterburnerRatio > 0f;
		}
		private static String GetAfterburnerHint()
		{
			return "Make sure to use our afterburners [" + InputManager.GetMap("Afterburners") + "], this thing is slow enough as it is.";
		}
		private static void ResetRank3(Entity e)
		{
			e.SetRank(0);
		}
		/// <summary>
		/// These hints name the ability slots the player is expected to try, X for the photocaster
		/// and B for rockets, reading each key from the live binding.
		/// </summary>
		private static String GetPhotocasterHint()
		{
			return "Hrmm... it looks like a photocaster's bound to [" + InputManager.GetMap("Ability Slot - X") + "].  That should still work.";
		}
		private static String GetTryRocketsHint()
		{
			return "Only one way to find out; try pressing [" + InputManager.GetMap("Ability Slot - B") + "].";
		}
		private static String GetPressingRocketsLine()
		{
			return "Aye, aye!  Pressing [" + InputManager.GetMap("Ability Slot - B") + "]...";
		}
		private static String GetTestRocketsPromptB()
		{
			return "Press [" + InputManager.GetMap("Ability Slot - B") + "] to test rockets.";
		}
		private static void RemoveDebuffs2(Entity e)
		{
			e.RemoveAllDebuffs();
		}
		private static String GetHaulBindingHint()
		{
			return "We'll leave that bound to [" + InputManager.GetMap("Ability Slot - B") + "] just in case we need to haul.";
		}
		private static String GetTryAbilityAHint()
		{
			return "Try using [" + InputManager.GetMap("Ability Slot - A") + "] this time.";
		}
		private static String GetTestRocketsPromptA()
		{
			return "Press [" + InputManager.GetMap("Ability Slot - A") + "] to test rockets.";
		}
		private static void RemoveDebuffs3(Entity e)
		{
			e.RemoveAllDebuffs();
		}
		/// <summary>
		/// Passes straight through the entity's IsWObject flag.
		/// </summary>
		private static Boolean IsWObjectEntity(Entity e)
		{
			return e.IsWObject;
		}
		private static String GetTestSalvoPrompt()
		{
			return "Press [" + InputManager.GetMap("Ability Slot - Y") + "] to test rocket salvo.";
		}
		/// <summary>
		/// Shares the Y-slot lookup with GetTestSalvoPrompt, so a rebound Y key shows up in both
		/// lines.
		/// </summary>
		private static String GetSalvoHint()
		{
			return "OK, got it. [" + InputManager.GetMap("Ability Slot - Y") + "] should fire a salvo of four Longbow rockets. Try it out.";
		}
	}
}
