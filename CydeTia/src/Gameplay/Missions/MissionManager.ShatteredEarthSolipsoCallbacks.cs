/*
 * Static mission callbacks that script the Shattered Earth, Solipso and related levels:
 * level-start setups, load hooks, per-entity modifiers, counters and filter predicates. Nothing
 * here calls these methods; each one stands alone, and the signatures fall into a few shapes:
 * no-argument actions, Entity actions, Entity-to-float counters, Entity-to-bool tests, and
 * predicates over Equipment, Ability or Hull. Most setups share one pattern: move the active
 * camera to the local ship, then pass a lighting factor to SatelliteManager and sometimes strip
 * planets or the background. The state they touch is global: the camera, satellite lighting,
 * EventManager.WaveNumber, CurrentMission, post-processing and the particle batches.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Abilities.ConeAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using CydeTia.Util.SmartParams;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        //Entity Modification
        private static void PhrankName(Entity e) { e.Name = "Street Tough"; e.LookAt(ETargets.Host); e.Spawn(true); }
        /// <summary>
        /// Startup hooks like this one clear every debuff, so the entity begins the level with no
        /// leftover impairing effects.
        /// </summary>
        private static void PhrankStartup(Entity e) { e.RemoveAllDebuffs(); }
        private static void StygilStartup(Entity e) { e.RemoveAllDebuffs(); }

        //Level Start
        private static void StygilModelSetup()
        {
            // The camera moves to the local ship before lighting is changed, and the same order
            // recurs in the other model setups.
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);

            // The lighting factors differ per level (0.225 here, 0.5, 0.2, 0.175 and 0.125
            // elsewhere), so one shared setup would change how each level looks.
            SatelliteManager.MultiplyEntityLighting(0.225f);
            SatelliteManager.RemovePlanets();
        }
        /// <summary>
        /// Passes true for the single-argument asteroid load, which several other loads reuse; the
        /// Young Badlands and Parting Ways loads use the three-argument form instead.
        /// </summary>
        private static void Stygil10a() { HullManager.LoadAndInitAsteroidPieces(true); }

        /// <summary>
        /// Places a rock-spread burst centred at X = 10000 with spread extents (5000, 1250, 5000),
        /// so debris covers 5000 on X and Z and only 1250 vertically.
        /// </summary>
        private static void ShatteredEarth0() { ParticleCreator.Burst(new Vector3(10000, 0, 0), new Vector3(5000, 1250, 5000), BurstDataManager.E_RockSpread, Color.White, 1, 1, 0, 4, true); }
        private static void EarthName(Entity e) { e.Name = "Shattered Earth"; }

        /// <summary>
        /// Faces the host before renaming, unlike PhrankName, which also spawns the entity.
        /// </summary>
        private static void PhrankNamePS(Entity e) { e.LookAt(ETargets.Host); e.Name = "Phrank"; }
        private static void AgentName(Entity e) { e.Name = "Aegis Agent"; }

        private static void FSEModelSetup()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.225f);
            SatelliteManager.RemovePlanets();
        }

        //Level Logic
        private static void FSE_Load()
        {
            // Trailers are loaded and initialised before the factory pieces; FSE_Spawn0 then
            // attaches pieces from both sets.
            HullManager.LoadAndInitTrailers();
            HullManager.LoadFactoryPieces();
        }
        /// <summary>
        /// Spawn handler that first runs the shared trailer attach logic with the event parameters,
        /// then attaches factory singles under the "factory" key.
        /// </summary>
        private static void FSE_Spawn0(ASpawnSuperEntity a, Dictionary<string,object> parameters)
        {
            Level.TrailerAttachLogic(a, parameters);
            Level.GenericAttach(a, HullManager.FactorySingles, "factory");
        }

        private static void Badlands_Load() { HullManager.LoadAndInitAsteroidPieces(true); }

        //Entity Modification
        private static void DarthNov(Entity e) { e.Name = "Nostra Muscle"; }
        private static void NovStartup(Entity e) { e.RemoveAllDebuffs(); }

        //Level Start
        private static bool Equipment_FilterRank2AbilityOnly(Equipment e) { return Rank2E.Invoke(e) && (e.Ability == null || !e.Ability.IsStealthAbility); }
        private static void CaptureShipModelSetup()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        /// <summary>
        /// Renames the entity and then fully recovers it; the false argument is also passed in
        /// every other FullRecover call here.
        /// </summary>
        private static void DarthNythirn(Entity e) { e.Name = "Nostra Protector"; e.FullRecover(false); }

        /// <summary>
        /// Removes the disable-abilities buff when the mission is won; YoungSOnWin makes the
        /// identical call for the other side.
        /// </summary>
        private static void Olds_OnWin(Entity e) { e.RemoveBuffsByID(BuffManager.Gen_DisableAbilities.ID, 99999, 0); }
        private static void YoungSOnWin(Entity e) { e.RemoveBuffsByID(BuffManager.Gen_DisableAbilities.ID, 99999, 0); }
        /// <summary>
        /// Accepts every ability, so a filter that takes this predicate applies to all of them.
        /// </summary>
        private static bool AllAbilities(Ability a) { return true; }

        private static void FirstCapM2_Host(Entity e) { e.RemoveAllDebuffs(); }
        /// <summary>
        /// Unlike FirstCapM2_Host, which clears all debuffs, the Young and Olds variants remove
        /// only the cinematic-lock state.
        /// </summary>
        private static void FirstCapM2_Young(Entity e) { e.RemoveDebuffsByID(BuffManager.State_CinLock.ID, 99999, 0); }
        private static void FirstCapM2_Olds(Entity e) { e.RemoveDebuffsByID(BuffManager.State_CinLock.ID, 99999, 0); }

        /// <summary>
        /// True only for hulls whose archetype is Rogue.
        /// </summary>
        private static bool Archetype_Rogue(Hull h) { return h.Archetype == Archetype.Rogue; }

		private static void OldsShipModelSetup()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        /// <summary>
        /// Requires the entity's scanner slot to hold a StealthScanner; otherwise each as cast
        /// yields null and the property write throws.
        /// </summary>
        private static void OldsNew(Entity e)
        {
            (e.Abilities[AbilityManager.S_Scanner.ID] as StealthScanner).DisabledActivateEnabled = true;
            (e.Abilities[AbilityManager.S_Scanner.ID] as StealthScanner).Cone.Lifetime = 99999999;
            // Activation is forced only after DisabledActivateEnabled is set and the cone lifetime
            // is raised to 99999999, so the scanner starts with both settings in place.
            e.ForceAbilityActivation(AbilityManager.S_Scanner.ID);
        }
        /// <summary>
        /// Keeps only non-passive abilities, so a reset that uses this filter leaves passives
        /// untouched.
        /// </summary>
        private static bool OldResetAbilities_Filter(Ability a) { return !a.IsPassiveAbility; }

		//Level Start
        private static void YoungSModelSetup()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.225f);
            SatelliteManager.RemovePlanets();
        }

        private static void YoungBadlands_Load()
        {
            // The named local only labels the third argument; the first two flags are passed as
            // false.
            bool forceLoadAll = true;
            HullManager.LoadAndInitAsteroidPieces(false, false, forceLoadAll);
        }

        private static void YoungAnxiety0_Enter(Entity e) { e.RemoveAllDebuffs(); }
        
        /// <summary>
        /// Exposes the global wave counter as a float, so wave 3 is read as 3f; IncServerWaveNumber
        /// advances the same counter by one.
        /// </summary>
        private static float ServerWaveNumber() { return EventManager.WaveNumber; }
        private static void IncServerWaveNumber() { EventManager.WaveNumber++; }

        private static void OldMostA(Entity e) { e.Name = "Giovane D'Honore"; }
        private static void OldMostA2(Entity e) { e.Name = "Giovane D'Honore"; }
        private static void OldMostB(Entity e) { e.Name = "Piciotto"; }

        /// <summary>
        /// The three respawn hooks give successive names to the same role, one per respawn stage.
        /// </summary>
        private static void Olds_OldMostARespawn(Entity e) { e.Name = "Sgarrista"; }
        private static void Olds_OldMostARespawn2(Entity e) { e.Name = "Caporegime"; }
        private static void Olds_OldMostARespawn3(Entity e) { e.Name = "Consigliere"; }
        /// <summary>
        /// Counts as alive only when Live equals exactly 1; HBarasu_IsAlive runs the same test.
        /// </summary>
        private static bool OldMostA_Upgrades(Entity e) { return e.Live == 1; }

        private static void OldMostB_Upgrades(Entity e) { e.Name = "Javagabone"; e.FullRecover(false); }

        //Level Start
        private static void HBarasu_ModelSetup()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // This setup clears the whole background, whereas most others remove only the planets.
            SatelliteManager.MultiplyEntityLighting(0.5F);
            SatelliteManager.ClearBackground();
        }
        private static bool HBarasu_IsAlive(Entity e) { return e.Live == 1; }

        private static void HarbJav(Entity e) { e.Name = "Prospector"; e.FullRecover(false); }
        /// <summary>
        /// Returns true when a uniform draw from ClientManager.Rand falls below
        /// ChanceConstants.C_OneInTwenty.
        /// </summary>
        private static bool HalfChance() { return ClientManager.Rand.NextDouble() < ChanceConstants.C_OneInTwenty; }
        //Level Start
        private static void HBarJava_ModelSetup()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.2F);
        }
        private static void HBarJava_Startup(Entity e) { e.RemoveAllDebuffs(); }

        //Missions - 4 - Talon Vs Nyrceff
        private static float StructuresDestroyed(Entity e) { return e.StructuresDestroyed; }

        //Level logic
        private static void NtiSpawn(Entity e)
        {
            // All three spawn flags are true here, while PhrankName passes a single true.
            e.Spawn(true, true, true);
        }

        //Level Start
        private static void StealthChallenge_ModelSetup()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.2F);
        }

        /// <summary>
        /// Faces negative X, the same direction used by the Ironova and several Delivery setups;
        /// Delivery Hapty and Stygil face negative Y instead.
        /// </summary>
        private static void TalonOrient(Entity e) { e.LookDir(-Vector2.UnitX); }
        private static void TalonName(Entity e) { e.Name = "CIR Navy"; }
        private static void StealthChallenge_Startup(Entity e) { e.RemoveAllDebuffs(); }
        private static float StealthChallenge_StructuresDestroyed(Entity e) { return e.StructuresDestroyed; }
        private static float StealthChallenge_KillCount(Entity e) { return e.KillCount; }

        //Level Start
        private static void Ironova_ModelSetup()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.2F);
        }

        private static void Ironova_Orient(Entity e) { e.LookDir(-Vector2.UnitX); }
        private static void Ironova_NyrceffName(Entity e) { e.Name = "Nyrceff"; }
        private static void Ironova_TalonName(Entity e) { e.Name = "Talon"; }

        private static void Ironova_Load() { HullManager.LoadAndInitAsteroidPieces(true); }
        private static void Ironova_Startup(Entity e) { e.RemoveAllDebuffs(); }
        private static float Ironova_StructuresDestroyed(Entity e) { return e.StructuresDestroyed; }
        private static float Ironova_KillCount(Entity e) { return e.KillCount; }

        //Level Start
        private static void DeliveryStart()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void DeliveryHaptySetup(Entity e) { e.LookDir(-Vector2.UnitY); }
        private static void DeliveryMavenboltSetup(Entity e) { e.LookDir(-Vector2.UnitX); }
        private static void DeliverySolipsoSetup(Entity e) { e.LookDir(-Vector2.UnitX); }
        private static void DeliveryYelosSetup(Entity e) { e.LookDir(-Vector2.UnitX); }

        /// <summary>
        /// Puts the crate in the Runners faction and gives it a velocity of 1 along positive X;
        /// DeliveryCrateArrived removes it once it arrives.
        /// </summary>
        private static void DeliveryCrateSetup(Entity e) { e.Faction = FactionManager.Runners; e.SetVelocity(new Vector3(1, 0, 0)); }
        private static void DeliveryCrateArrived(Entity e) { e.PrepareEntityForRemoval(true); }
        /// <summary>
        /// Faces negative Y and immediately forces the anchor cannon, so the shot begins as part of
        /// setup.
        /// </summary>
        private static void DeliveryStygilSetup(Entity e) { e.LookDir(-Vector2.UnitY); e.ForceAbilityActivation(AbilityManager.L_AnchorCannon.ID); }
        private static void DeliveryMavenboltSlow(Entity e) { e.ForceAbilityActivation(AbilityManager.Sage_TimeSwell.ID); }
        /// <summary>
        /// Adds a spline to the game-time multiplier rather than replacing it, so it combines with
        /// any multipliers already active.
        /// </summary>
        private static void DeliverySlowTime() { ClientManager.GameTimeMultiplier.AddMultiplier(new PD_Spline(1, 0.2f, 0.25f, 0, 2)); }
        /// <summary>
        /// The bubble radius is the martyr field radius plus 50; a field radius of 400 gives a 450
        /// bubble, so the effect reaches just past the field edge.
        /// </summary>
        private static void DeliveryMavenboltAnchorShot(Entity e) { ClientManager.PlayInfraBubble(e, AbilityManager.Sage_MartyrField.Radius + 50, 0.4f); }
        /// <summary>
        /// Starts the infra-verse effect, fades in from black and plays vision loss, then unloads
        /// the particle batch, dropping particles from before the transition.
        /// </summary>
        private static void DeliveryInfraStart() { PostProcessManager.PlayInfraVerse(7, 2); PostProcessManager.FadeFromBlack(1); PostProcessManager.PlayVisionLoss(2, 1); ParticleBatch.SafeUnload(); }

        private static void DeliveryLevelGenerated() { HullManager.LoadAndInitAsteroidPieces(true); }

        private static void DeliveryRunnersInfra(Entity e)
        {
            // Shifts the entity 2500 along X by writing the simulation position directly;
            // ResolveTeleport then settles the jump, for example from X = 1000 to X = 3500.
            e.SimulationState.Position += new Vector3(2500, 0, 0);
            e.ResolveTeleport();
        }
        private static void DeliveryHostInfra(Entity e) { CameraManager.ActiveCamera.MoveTo(e); }

        private static void DeliveryMavenboltInfra(Entity e) { e.ForceAbilityActivation(AbilityManager.Sage_MartyrField.ID); }
        /// <summary>
        /// The tether line runs from the pulled entity to the owner, and its duration is the martyr
        /// field's, so the line lasts as long as the field.
        /// </summary>
        private static void DeliveryMavenboltPullRunner(Entity owner, Entity e) { LineBatch.AddAttachedLine(e, owner, 5, AbilityManager.Sage_MartyrField.Duration, DrawUtil.TargetReticleGreen, LineDataManager.SineForward, 1, 1, 1, true); }
        private static void DeliveryAnchorAftermath() { PostProcessManager.PlayFlashWhite(0.25f); }
        private static void DeliveryNearestSuperEntityAftermath(Entity e) { ParticleCreator.Burst(e, Vector3.Zero, BurstDataManager.SB_BuildingDeath, 3.5f, Color.White, 32, 12, 0, 250, false); }
        private static void DeliverySuperEntityAftermath(Entity e) { e.PrepareEntityForRemoval(true); }
        private static void DeliverySuperEntityLeave(Entity e) { e.PrepareEntityForRemoval(true); }
        private static void DeliveryObjectLeave(Entity e) { e.PrepareEntityForRemoval(true); }
        private static void DeliveryLeaveFirst() { ParticleBatch.SafeUnload(); }

        private static void DeliveryLeaveSecond()
        {
            // The spread spans the mission bounds scaled by 1.25; bounds of 20000 by 16000 give
            // (25000, 1875, 20000), so garbage extends past the playable edges.
            ParticleCreator.Burst(Vector3.Zero, new Vector3(CurrentMission.Boundaries.Size.X, 1500, CurrentMission.Boundaries.Size.Y) * 1.25f, BurstDataManager.E_GarbageSpread, Color.White, 0.75f, 1, 0, 80, true);
        }
        private static void DeliveryLeaveThird()
        {
            PostProcessManager.PlayVisionLoss(1, 1);
            // The flash is centred on the first valid Solipso target, with vision loss started on
            // the same step.
            PostProcessManager.PlayLargeExplosionFlash(ETargets.Solipso.GetFirstValidTarget(false), 1, true, true);
        }

        private static void DeliveryYelosEscape(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        private static void DeliveryMavenboltEscape(Entity e) { e.RemoveAllDebuffs(); }
        private static void DeliverySolipsoEscapeStart(Entity e) { e.RemoveAllDebuffs(); }
        private static void DeliverySolipsoRage(Entity e) { e.ForceAbilityActivation(AbilityManager.Sage_TimeSwell.ID); }
        private static void DeliveryStygilEscape(Entity e) { e.PrepareEntityForRemoval(true); }
        /// <summary>
        /// The delayed rage forces Nova, following the Time Swell that DeliverySolipsoRage forces.
        /// </summary>
        private static void DeliverySolipsoRageDelayed(Entity e) { e.ForceAbilityActivation(AbilityManager.Sage_Nova.ID); }

        /// <summary>
        /// Shows the main HUD and enables the mission map when the fight phase begins.
        /// </summary>
        private static void DeliveryFightStart() { HudMainScreen.Show(); CurrentMission.MapEnabled = true; }
        /// <summary>
        /// Removes the invulnerability buff first and then clears all debuffs, so the runners fight
        /// unprotected but free of impairments.
        /// </summary>
        private static void DeliveryRunnersFight(Entity e) { e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID, 99999, 0); e.RemoveAllDebuffs(); }
        private static void DeliveryTalonSpawned(Entity e) { e.Name = "Talon"; }
        private static void DeliveryNyrceffSpawned(Entity e) { e.Name = "Nyrceff"; }
        private static void DeliverySolipsoFlee(Entity e) { e.ForceAbilityActivation(AbilityManager.M_PowerToEngines.ID); }
        private static void PartingWaysStart() { CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip); SatelliteManager.MultiplyEntityLighting(0.175f); }
        private static void PartingWaysLevelGenerated() { HullManager.LoadAndInitAsteroidPieces(false, false, true); }
        /// <summary>
        /// Recovers the entity fully and sets rank 3, one above the rank 2 given to wave spawns.
        /// </summary>
        private static void PartingWaysTalonSpawned(Entity e) { e.Name = "Talon"; e.FullRecover(false); e.SetRank(3); }
        private static void PartingWaysWaveSpawned(Entity e) { e.Name = "CIR Navy"; e.SetRank(2); }
        private static void PartingWaysEscortSpawned(Entity e) { e.Name = "Seventh Ringer"; }
        private static float PartingWaysKillCount(Entity e) { return e.KillCount; }
        private static void RingerWinShipModelSetup()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);

            SatelliteManager.MultiplyEntityLighting(0.125f);
        }

        private static void Talonite_Load() { HullManager.LoadAndInitAsteroidPieces(true); }

        /// <summary>
        /// Requires the anchor cannon slot to hold a ChargingAbility; its modified ability's
        /// cooldown drops to 0.1 so the cannon can fire again almost at once.
        /// </summary>
        private static void Patriarch_AbilityStart(Entity e) { ((e.Abilities[AbilityManager.L_AnchorCannon.ID] as ChargingAbility).ModifiedAbility).Cooldown = 0.1f; }
        private static void Shatter_Act() { PostProcessManager.PlayFlashWhite(3); }
        /// <summary>
        /// Destroys only entities within 2500 on X of the first valid Stygil target; with Stygil at
        /// X = 9000, an entity at 11000 (distance 2000) bursts and is removed, while one at 12000
        /// (distance 3000) is left alone.
        /// </summary>
        private static void Shatter_Hit(Entity e) { if (Math.Abs(e.GetPosition2D().X - ETargets.Stygil.GetFirstValidTarget(false).Position2D.X) < 2500) { ParticleCreator.Burst(e, Vector3.Zero, BurstDataManager.SB_AsteroidDeath, 1.765f, Color.White, 32, 4, 0, 20, true); e.PrepareEntityForRemoval(true); } }
        /// <summary>
        /// Both end hooks jump 25000 along negative Y and differ only in the final flag, true here
        /// and false in Patriarch_AbilityEnd2.
        /// </summary>
        private static void Patriarch_AbilityEnd(Entity e) { ClientManager.PlayAnchorJump(e, -Vector2.UnitY, 25000f, true); }
        private static void Patriarch_AbilityEnd2(Entity e) { ClientManager.PlayAnchorJump(e, -Vector2.UnitY, 25000f, false); }

    }
}
