/*
 * Supplies the small static callbacks that MissionManager's mission scripts hand to the mission
 * system. They prepare entities (names, facing, velocity, faction, buffs and debuffs, recovery,
 * kills and removal), move the camera, scale scene lighting, slow game time, build tutorial hint
 * strings from live input bindings, filter abilities, scale incoming damage and raise match
 * alerts. Each one calls straight into a global manager (CameraManager, SatelliteManager,
 * PostProcessManager, UIManager, ClientManager or InputManager). The only state they share is what
 * the partial class already holds: CurrentMission and arenaLightMultiplier. Many methods have
 * identical bodies but remain separate, so editing one never changes its twins.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.Cameras;
using CydeTia.Util.SmartParams;
using CydeTia.Gameplay.Managers;
using CydeTia.Util;
using CydeTia.GUI;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region Private Delegates

        private static void ClearDebuffsA(Entity e)
        {
            // Strips every debuff from the entity it is given. Any buffs it has stay in place.
            e.RemoveAllDebuffs();
        }

        private static void PlayAutexA()
        {
            PostProcessManager.PlayMohmishAutex();
        }

        private static void FocusLocalShipA()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
        }

        private static void PlayAutexB()
        {
            // Same body as PlayAutexA. Changes made to either method do not carry over to the
            // other.
            PostProcessManager.PlayMohmishAutex();
        }

        private static string DecoyDeployHint()
        {
            // The binding is looked up each time this is called, so a rebound key shows up in the
            // text. The decoy hints and the objective below both name the LB_Y slot.
            return "Press [" + InputManager.GetMap("Ability Slot - LB_Y") + "] to deploy one when we're in position.";
        }

        private static void PlayAutexC()
        {
            PostProcessManager.PlayMohmishAutex();
        }

        private static string DecoyObjectiveText()
        {
            return "Deploy decoy projectors at waypoints. [" + InputManager.GetMap("Ability Slot - LB_Y") + "]";
        }

        private static bool IsNonHostileAbilityA(Ability ability)
        {
            // Returns true for every alignment except Hostile. Its Ability-to-bool shape matches
            // CurrentMission.ValidAbilityCheck.
            if (ability.Alignment == AbilityAlignment.Hostile) return false;
            return true;
        }

        private static void FocusLocalShipB()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
        }

        private static void DimLightingIntro()
        {
            // Scales entity lighting to one eighth (0.125).
            SatelliteManager.MultiplyEntityLighting(0.125f);
        }

        private static void LoadTrailersAndTrash()
        {
            HullManager.LoadAndInitTrailers();
            HullManager.LoadAndInitTrashPieces();
        }

        private static void SetupScannerBuoy(Entity e)
        {
            e.RandomRotate();
            // The random rotation comes first, so the entity's facing is already randomized when
            // the scanner-buoy cone ability is forced on. The entity is named last.
            e.ForceAbilityActivation(AbilityManager.S_MN_ScannerBuoyCone.ID, 1.0f, 0f, false);
            e.Name = "Scanner";
        }

        private static void NameTurretRelay(Entity e)
        {
            e.Name = "Turret Relay";
        }

        private static void PlayAutexD()
        {
            PostProcessManager.PlayMohmishAutex();
        }

        private static string GeminiBeaconObjectiveText()
        {
            // Points the player at the X slot for the Gemini laser, while HasFourBeacons checks
            // the goal of this objective.
            return "Place four Gemini beacons on Turret Relay. (Hit it with Gemini Laser ["+ InputManager.GetMap("Ability Slot - X") + "].)";
        }

        private static void SetGeminiAbilityCheck()
        {
            // Replaces the mission's ability filter with a new delegate. It rejects Gemini Seekers
            // and Shotgun and allows everything else. The negated equality on Shotgun works the
            // same as the inequality on Gemini Seekers: an ability with Shotgun's ID fails the
            // first test and returns false.
            CurrentMission.ValidAbilityCheck = delegate(Ability ability)
                    {
                        if (ability.ID != AbilityManager.P_GeminiSeekers.ID &&
                            !(ability.ID == AbilityManager.P_Shotgun.ID)) return true;
                        return false;
                    };
        }

        private static bool HasFourBeacons(Entity e)
        {
            // Uses at least rather than exactly, so a fifth beacon still counts as done. For
            // example, a count of 3 gives false, and counts of 4 or 5 give true.
            return e.BeaconOwnerUIDs.Count >= 4;
        }

        private static void PlayAutexE()
        {
            PostProcessManager.PlayMohmishAutex();
        }

        private static bool IsNonHostileAbilityB(Ability a)
        {
            if (a.Alignment == AbilityAlignment.Hostile) return false;
            return true;
        }

        private static void FocusLocalShipArenaLightingA()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
            // Uses the shared arenaLightMultiplier rather than a literal, so the two other arena
            // variants always apply the same factor as this one.
            SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
        }

        private static void DriftDown(Entity e)
        {
            // Replaces the whole velocity vector, so any existing X and Z motion is cleared and
            // only a downward speed of 5 remains.
            e.SimulationState.Velocity = new Vector3(0,-5,0);
        }

        private static void PlayAutexF()
        {
            PostProcessManager.PlayMohmishAutex();
        }

        private static void NameRizzo(Entity e)
        {
            e.Name = "P. Rizzo";
        }

        private static void FaceRunnerCarrier(Entity e)
        {
            // Turns the entity toward whatever ETargets.RunnerCarrier resolves to.
            e.LookAt(ETargets.RunnerCarrier);
        }

        private static void PrepareForRemovalA(Entity e)
        {
            e.PrepareEntityForRemoval(true, false, null);
        }

        private static void PlayAutexG()
        {
            PostProcessManager.PlayMohmishAutex();
        }

        private static void ClearDebuffsB(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void ClearDebuffsC(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static bool IsHostileAbility(Ability a)
        {
            // The inverse of the two non-hostile filters: true only when the alignment is Hostile.
            if (a.Alignment != AbilityAlignment.Hostile) return false;
            return true;
        }

        private static void DriftSideways(Entity e)
        {
            // Writes only the X component in place, so the entity's existing Y and Z velocity
            // carry on, unlike DriftDown.
            e.SimulationState.Velocity.X = 5f;
        }

        private static void FocusLocalShipC()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
        }

        private static string SineCannonTapHint()
        {
            // The tap hint and the charge hint below are meant to read as one sentence across two
            // messages, joined by the ellipses.
            return "Tap [" + InputManager.GetMap("Ability Slot - X") + "] to fire a couple of projectiles that will oscillate at high frequency...";
        }

        private static string SineCannonChargeHint()
        {
            return "... or hold [" + InputManager.GetMap("Ability Slot - X") + "] to charge the cannon and fire more projectiles at once.";
        }

        private static string SineCannonObjectiveText()
        {
            return "Practice using Sine Wave Cannon. Bound to [" + InputManager.GetMap("Ability Slot - X") + "].";
        }

        private static string PulsarDeployHint()
        {
            return "Press [" + InputManager.GetMap("Ability Slot - A") + "] to deploy a Personal Pulsar.";
        }

        private static string PulsarObjectiveText()
        {
            return "Practice using Personal Pulsar. Bound to [" + InputManager.GetMap("Ability Slot - A") + "].";
        }

        private static string NewtonianWaveHint()
        {
            return "It pushes everything ahead of you away, try it out, it's bound to [" + InputManager.GetMap("Ability Slot - B") + "].";
        }

        private static string NewtonianWaveObjectiveText()
        {
            return "Practice using Newtonian Wave. Bound to [" + InputManager.GetMap("Ability Slot - B") + "].";
        }

        private static string CasterDriveHint()
        {
            // Names two slots, Y and Archetype. The charge hint that follows mentions only Y.
            return "The Caster Drive abilities bound to [" + InputManager.GetMap("Ability Slot - Y") + "] and [" + InputManager.GetMap("Ability Slot - Archetype")
                                     + "] will produce a blast of impulse for us, while damaging nearby enemies.";
        }

        private static string CasterDriveObjectiveText()
        {
            return "Practice using Caster Drive Impulse Abilities. Bound to [" + InputManager.GetMap("Ability Slot - Y") + "] and [" + InputManager.GetMap("Ability Slot - Archetype") + "].";
        }

        private static string CasterDriveChargeHint()
        {
            return "Charging the ability bound to [" + InputManager.GetMap("Ability Slot - Y") + "] will propel us further distances" +
                                    " and increase the damage dealt to hostiles in the area of effect.";
        }

        private static void FocusLocalShipD()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
        }

        private static void ClearDebuffsD(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void NameSpotterA(Entity e)
        {
            e.Name = "Spotter";
        }

        private static void ClearDebuffsE(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void RemoveInvulnerability(Entity e)
        {
            // Removes just the invulnerability buff by its ID and leaves every other buff in
            // place.
            e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID, 99999, 0);
        }

        private static void FocusLocalShipDimLightingA()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
            // Pairs the camera move with a fixed 0.315 lighting factor, the same pair as
            // FocusLocalShipDimLightingB.
            SatelliteManager.MultiplyEntityLighting(0.315f);
        }

        private static bool IsAliveA(Entity e)
        {
            // Counts as alive only when Live is exactly 1. Any other value, including 0, returns
            // false.
            return e.Live == 1;
        }

        private static void NameSpotterB(Entity e)
        {
            e.Name = "Spotter";
        }

        private static void FocusLocalShipQuarterLighting()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
            SatelliteManager.MultiplyEntityLighting(0.25f);
        }

        private static void DriftForward(Entity e)
        {
            // Sets only Z to -1 and keeps X and Y as they were.
            e.SimulationState.Velocity.Z = -1f;
        }

        private static string BoundToLbxHint()
        {
            return "I've bound it to [" + InputManager.GetMap("Ability Slot - LB_X") + "].";
        }

        private static bool IsAliveB(Entity e)
        {
            return e.Live == 1;
        }

        private static void FocusLocalShipArenaLightingB()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
            SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
        }

        private static void AddRunnerSpawnPoint(Entity e)
        {
            // Registers the entity as a spawn point for the faction list FactionFriends holds
            // under Runners. AddCirSpawnPoint does the same under CIR.
            ClientManager.AddSpawnPoint(new SpawnPoint(e, 0, 4), FactionManager.FactionFriends[FactionType.Runners]);
        }

        private static void RemoveMoveImpairDebuffs(Entity e)
        {
            // Removes debuffs of the MoveImpare type only. Other debuff types stay.
            e.RemoveDebuffsByType(BuffType.MoveImpare, 99999);
        }

        private static void AddCirSpawnPoint(Entity e)
        {
            ClientManager.AddSpawnPoint(new SpawnPoint(e, 0, 4), FactionManager.FactionFriends[FactionType.CIR]);
        }

        private static void RemoveDisablesAndBuffs(Entity e)
        {
            // Disable-type debuffs are removed first, then all buffs. Debuffs of other types are
            // left on the entity.
            e.RemoveDebuffsByType(BuffType.Disable, 99999);
            e.RemoveAllBuffs();
        }

        private static void ClearBuffsA(Entity e)
        {
            e.RemoveAllBuffs();
        }

        private static void KillEntityA(Entity e)
        {
            // Passes false to Kill, as the other kill callbacks do.
            e.Kill(false);
        }

        private static void NameZarix(Entity e)
        {
            e.Name = "Zarix";
        }

        private static void NameKrueglerA(Entity e)
        {
            e.Name = "King Kruegler";
        }

        private static void MoveToOrigin(Entity e)
        {
            // Moves the entity straight to the world origin without changing its velocity.
            e.SimulationState.Position = Vector3.Zero;
        }

        private static void ClearDebuffsAndBuffsA(Entity e)
        {
            e.RemoveAllDebuffs();
            e.RemoveAllBuffs();
        }

        private static void SlowGameTimeA()
        {
            // A new PD_Lerp is built on each call, so no multiplier object is shared between
            // SlowGameTimeA, B and C.
            ClientManager.GameTimeMultiplier.AddMultiplier(new PD_Lerp(1f, 0.5f, 0f, 0f, 3f));
        }

        private static void FocusLocalShipArenaLightingC()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
            SatelliteManager.MultiplyEntityLighting(arenaLightMultiplier);
        }

        private static void NameKrueglerB(Entity e)
        {
            e.Name = "King Kruegler";
        }

        private static void ClearBuffsAndDebuffsB(Entity e)
        {
            e.RemoveAllBuffs();
            e.RemoveAllDebuffs();
        }

        private static void FullRecoverA(Entity e)
        {
            e.FullRecover(false);
        }

        private static void ClearDebuffsF(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void SlowGameTimeB()
        {
            ClientManager.GameTimeMultiplier.AddMultiplier(new PD_Lerp(1f, 0.5f, 0f, 0f, 3f));
        }

        private static void FocusLocalShipDimLightingB()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
            SatelliteManager.MultiplyEntityLighting(0.315f);
        }

        private static void SetupSlagga(Entity e)
        {
            e.Name = "King Slagga";
            // Names the entity before turning it to face ETargets.Host.
            e.LookAt(ETargets.Host);
        }

        private static void SetupTalon(Entity e)
        {
            e.Name = "Talon";
            // Sets X velocity to 10 and keeps the other components.
            e.SimulationState.Velocity.X = 10f;
        }

        private static void ClearDebuffsG(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void ActivateScanner(Entity e)
        {
            // Forces the standard scanner ability, not the buoy cone used by SetupScannerBuoy.
            e.ForceAbilityActivation(AbilityManager.S_Scanner.ID, 1.0f, 0f, false);
        }

        private static void ClearDebuffsH(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void PrepareForRemovalB(Entity e)
        {
            e.PrepareEntityForRemoval(true, false, null);
        }

        private static void JoinRunners(Entity e)
        {
            // Moves the entity into the Runners faction by direct assignment.
            e.Faction = FactionManager.Runners;
        }

        private static void ClearDebuffsI(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void ClearDebuffsJ(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void FullRecoverB(Entity e)
        {
            e.FullRecover(false);
        }

        private static void SlowGameTimeC()
        {
            ClientManager.GameTimeMultiplier.AddMultiplier(new PD_Lerp(1f, 0.5f, 0f, 0f, 3f));
        }

        private static void ClearDebuffsK(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void ClearDebuffsL(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void KillEntityB(Entity e)
        {
            e.Kill(false);
        }

        private static bool IsNotNewtonianWave(Ability a)
        {
            // Allows every ability except Newtonian Wave.
            if (a.ID == AbilityManager.C_NewtonianWave.ID) { return false; }
            return true;
        }

        private static void FocusLocalShipE()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip as Entity);
        }

        private static void SetupInheritanceGhost(Entity e)
        {
            (e as WObject).AttachedModel.AlphaStart = 0.25f;
            (e as WObject).AttachedModel.AlphaEnd = 0.25f;
            // The rank is reset to 0 before the display name is applied.
            e.SetRank(0);
            e.Name = "Zarix's Inheritance";
        }

        private static void ClearBuffsB(Entity e)
        {
            e.RemoveAllBuffs();
        }

        #endregion

        /// <summary>
        /// Changes damage through the ref parameter and also returns it, so callers see the result
        /// both ways. Only hits on the local ship with a null ability are scaled; any other hit
        /// comes back unchanged.
        /// </summary>
        private static float ScaleNpcBaseDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (recieverUID == ClientManager.LocalShip.UID && ability == null)
            {
                // The casts force float division. With four difficulty settings, index 0 gives a
                // factor of 0.25, index 2 gives Lerp(0.25, 1, 0.5) = 0.625, and index 3 gives
                // 0.8125. While the index stays below Length, the factor stays below 1.
                damage *= MathHelper.Lerp(0.25f, 1f, (float)OptionsManager.GetCurrentDifficultyIndex() / (float)OptionsManager.DifficultySettings.Length);
            }
            return damage;
        }

        private static void ResetSpawnTimersA()
        {
            // Both factions get the same countdown, so their next spawns line up.
            // ResetSpawnTimersB does the same.
            ClientManager.SpawnTimers[FactionType.Runners].TimeTillNextSpawn = 3f;
            ClientManager.SpawnTimers[FactionType.CIR].TimeTillNextSpawn = 3f;
        }

        private static string MissionStartingTextA()
        {
            // Built when called, so it uses the name of whichever mission is current at that
            // moment.
            return CurrentMission.Name + " about to begin...";
        }

        private static void AnnounceMatchStartA()
        {
            // The match alerts all use SBType.KillStreaks and pass null or zero for the remaining
            // arguments.
            UIManager.AddAlertMessage("The Match Has Begun!", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void FullRecoverC(Entity e)
        {
            e.FullRecover(false);
        }

        private static void EnableDynamicHostilityA(Entity e)
        {
            // The two flags are set together. EnableDynamicHostilityB is identical.
            e.DynamicHostility = true;
            e.WasPlayerControlled = true;
        }

        private static void FullRecoverD(Entity e)
        {
            e.FullRecover(false);
        }

        private static void FullRecoverE(Entity e)
        {
            e.FullRecover(false);
        }

        private static void AnnounceThreeCirGenerators()
        {
            // The generator announcements form a countdown from three to one, followed by the
            // core-exposed alert, with one set each for CIR and Runners. Nothing here enforces
            // their order.
            UIManager.AddAlertMessage("Three CIR Shield Generators Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceTwoCirGenerators()
        {
            UIManager.AddAlertMessage("Two CIR Shield Generators Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceOneCirGenerator()
        {
            UIManager.AddAlertMessage("One CIR Shield Generator Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceCirCoreExposed()
        {
            UIManager.AddAlertMessage("CIR Spire Core Exposed!", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceThreeRunnerGenerators()
        {
            UIManager.AddAlertMessage("Three Runner Shield Generators Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceTwoRunnerGenerators()
        {
            UIManager.AddAlertMessage("Two Runner Shield Generators Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceOneRunnerGenerator()
        {
            UIManager.AddAlertMessage("One Runner Shield Generator Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceRunnerCoreExposed()
        {
            UIManager.AddAlertMessage("Runner Spire Core Exposed!", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void RandomizeLighting()
        {
            // Picks a random lighting factor. A darker range (0.125 to 0.325) is used when god
            // rays are on, and a brighter one (0.35 to 0.85) otherwise.
            if (PostProcessManager.GodRayEnabled == true)
            {
                SatelliteManager.MultiplyEntityLighting(
                    MathUtil.RandFloat(0.125f, 0.325f, .8f));
            }
            else
            {
                SatelliteManager.MultiplyEntityLighting(
                    MathUtil.RandFloat(0.35f, 0.85f, .8f));
            }
        }

        private static void ResetSpawnTimersB()
        {
            ClientManager.SpawnTimers[FactionType.Runners].TimeTillNextSpawn = 3f;
            ClientManager.SpawnTimers[FactionType.CIR].TimeTillNextSpawn = 3f;
        }

        private static string MissionStartingTextB()
        {
            return CurrentMission.Name + " about to begin...";
        }

        private static void AnnounceMatchStartB()
        {
            UIManager.AddAlertMessage("The Match Has Begun!", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void FullRecoverF(Entity e)
        {
            e.FullRecover(false);
        }

        private static void EnableDynamicHostilityB(Entity e)
        {
            e.DynamicHostility = true;
            e.WasPlayerControlled = true;
        }

        private static void KillEntityC(Entity e)
        {
            e.Kill(false);
        }

        private static void AnnounceIncomingCargo()
        {
            // Unlike the generator and match alerts, this one passes a string ("cargo") in the
            // fourth argument. AnnounceArchSageDefeated does the same with "redSageKill".
            UIManager.AddAlertMessage("Warning, Incoming Cargo.", null, 0f, null, "cargo", SBType.KillStreaks);
        }

        private static void ClearBuffsC(Entity e)
        {
            e.RemoveAllBuffs();
        }

        private static void SetupExtinguisher(Entity e)
        {
            // The entity is fully recovered before it is named. SetupArchSage follows the same
            // order.
            e.FullRecover(false);
            e.Name = "Extinguisher";
        }

        private static void SetupArchSage(Entity e)
        {
            e.FullRecover(false);
            e.Name = "Arch Sage";
        }

        private static void AnnounceArchSageDefeated()
        {
            UIManager.AddAlertMessage("Arch Sage Defeated.", null, 0f, null, "redSageKill", SBType.KillStreaks);
        }
    }
}
