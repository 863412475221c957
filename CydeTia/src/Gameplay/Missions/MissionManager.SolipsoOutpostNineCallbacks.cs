/*
 * Static callbacks for the campaign and side missions, grouped by mission region inside the
 * partial MissionManager class. Start methods focus the active camera on the local ship and then
 * scale or set entity lighting. Level-generated methods load asteroid, trailer or trash pieces,
 * and per-entity methods name, rank, recover, move, buff or remove the entity passed in.
 * Predicates over Entity, Equipment and Ability return bool filters, and count methods return
 * float totals built from KillCount and StructuresDestroyed. The methods keep no state of their
 * own; everything they change lives in the global managers or the entity passed in.
 */
using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.Managers;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region Mission Event Methods

        #region CAMPAIGN

        #region Anchor Arrival

        /// <summary>
        /// Plays the anchor jump along negative Y at 25000 with the flash turned off through the
        /// local showFlash flag. Unlike DeathLongGunStygilJump, the entity's position is left as it
        /// is.
        /// </summary>
        private static void DeathLongGunSolipsoJump(Entity e)
        {
            bool showFlash = false;
            ClientManager.PlayAnchorJump(e, -Vector2.UnitY, 25000f, showFlash);
        }

        private static void DeathLongGunHaptyJumpEnd(Entity e)
        {
            // Uses the same PrepareEntityForRemoval arguments as OriginsClearAllAction,
            // HarborFortifications_RemoveEntity and TheSmilingOrbAsteroidShot.
            e.PrepareEntityForRemoval(true, false, null);
        }

        private static void DeathLongGunStygilJump(Entity e)
        {
            // Only Z and X are rewritten, so Y keeps its current value. X lands 250 units right of
            // the first valid RunnersRightMost target; a target at X = 3000 puts the entity at X =
            // 3250.
            e.SimulationState.Position.Z = 1250f;
            e.SimulationState.Position.X = ETargets.RunnersRightMost.GetFirstValidTarget(false).Position2D.X + 250f;
            // ResolveTeleport runs after both position fields are written and before the jump
            // plays. In the TheSmilingOrb setups the jump plays first and the position is written
            // afterwards.
            e.ResolveTeleport();
            ClientManager.PlayAnchorJump(e, -Vector2.UnitY, 25000f, true);
        }

        #endregion

        #region H_Training

        private static void TheSmilingOrbStart()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // The camera is moved first, then entity lighting is multiplied by 0.25. The other
            // start methods pass 1/8, 0.1, 0.075 or 0.333 instead.
            SatelliteManager.MultiplyEntityLighting(1f / 4f);
        }

        private static void TheSmilingOrbLevelGenerated()
        {
            // These six flags are the same in every LoadAndInitAsteroidPieces call in this file,
            // so each mission that loads asteroids asks for the same setup.
            HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
        }

        private static void TheSmilingOrbHaptySetup(Entity e)
        {
            // Rank is set to 0 before the facing and the jump. The anchor jump then plays along
            // negative Y at 20000, and only afterwards is the entity placed at Z = -500 and
            // teleport-resolved.
            e.SetRank(0);
            e.LookDir(-Vector2.UnitY);
            ClientManager.PlayAnchorJump(e, -Vector2.UnitY, 20000, true);
            e.SimulationState.Position = new Vector3(0, 0, -500);
            e.ResolveTeleport();
        }

        private static void TheSmilingOrbStygilSetup(Entity e)
        {
            // Follows TheSmilingOrbHaptySetup without the rank change and uses Z = +500 instead of
            // -500. With X and Y at zero in both, the two ships end up 1000 units apart on Z.
            e.LookDir(-Vector2.UnitY);
            ClientManager.PlayAnchorJump(e, -Vector2.UnitY, 20000, true);
            e.SimulationState.Position = new Vector3(0, 0, 500);
            e.ResolveTeleport();
        }

        private static void TheSmilingOrbStygilAttack(Entity e)
        {
            // Uses the same 1.0, 0, false arguments that TheSmilingOrbStygilFire passes for
            // L_AnchorCannon; only the ability ID differs.
            e.ForceAbilityActivation(AbilityManager.Sage_TimeSwell.ID, 1.0f, 0, false);
        }

        private static void TheSmilingOrbStygilFire(Entity e)
        {
            e.ForceAbilityActivation(AbilityManager.L_AnchorCannon.ID, 1.0f, 0, false);
        }

        private static void TheSmilingOrbHaptyShot(Entity e)
        {
            // Kill(false) is used here, in SolipsoStruck and in Olympus_KillEntity. Other
            // callbacks take entities out through PrepareEntityForRemoval instead.
            e.Kill(false);
        }

        #endregion
        #region NIN

        private static void TheSmilingOrbAsteroidShot(Entity e)
        {
            // The burst is created first, at a zero offset from the entity, and only then is the
            // entity prepared for removal.
            ParticleCreator.Burst(e, Vector3.Zero, BurstDataManager.SB_AsteroidDeath, 1.765f, Color.White, 32f, 1e8f, 0, 20f, true);
            e.PrepareEntityForRemoval(true, false, null);
        }

        private static void TheEndOfRunningLevelGenerated()
        {
            HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
        }

        private static void TheEndOfRunningStart()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // A factor of 1/8 scales lighting to 0.125 of its value, half of what
            // TheSmilingOrbStart applies.
            SatelliteManager.MultiplyEntityLighting(1f / 8f);
        }

        #endregion
        #region VAL

        private static void TheEndOfRunningRunnersSetup(Entity e)
        {
            // Clears every debuff on the entity, as LocalPlayerScope, Valkaros_ClearDebuffs and
            // So_ClearDebuffs also do.
            e.RemoveAllDebuffs();
        }

        private static void TheEndOfRunningTalonSpawned(Entity e)
        {
            // Name, full recovery and rank 3 are applied in that order. TalonSpawned in the AND
            // region does exactly the same.
            e.Name = "Talon";
            e.FullRecover(false);
            e.SetRank(3);
        }

        private static void TheEndOfRunningWaveSpawned(Entity e)
        {
            // Gives the same name and rank 2 as EscortSpawned, with no recovery.
            e.Name = "CIR Navy";
            e.SetRank(2);
        }

        private static float TheEndOfRunningKillCount(Entity e)
        {
            // The kill count is returned as a float, so 7 kills give 7.0.
            return e.KillCount;
        }

        #endregion
        #region AND

        private static void RemoveCriteria()
        {
            // Only scales lighting by 1/8; nothing else is changed.
            SatelliteManager.MultiplyEntityLighting(1f / 8f);
        }

        private static void OutpostNineAsteroids()
        {
            HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
        }

        private static void AddCriterion(Entity e)
        {
            // Turns the entity toward negative X, the same direction BindStygilAbilities uses.
            e.LookDir(-Vector2.UnitX);
        }

        private static void WaveSpawned(Entity e)
        {
            // Rank 1 here matches the rank given to the Harbor Fortifications spawns.
            e.SetRank(1);
            e.Name = "Mercenary";
        }

        private static void EscortSpawned(Entity e)
        {
            e.Name = "CIR Navy";
            e.SetRank(2);
        }

        private static void TalonSpawned(Entity e)
        {
            e.Name = "Talon";
            e.FullRecover(false);
            e.SetRank(3);
        }

        private static void NewScope(Entity e)
        {
            // The camera follows the entity passed in rather than the local ship.
            CameraManager.ActiveCamera.MoveTo(e);
        }

        private static void RemoveFromField(Entity e)
        {
            // Removes only E_FortifyWithLine buffs; other buffs stay.
            e.RemoveBuffsByID(BuffManager.E_FortifyWithLine.ID, 99999, 0);
        }

        #endregion
        #region SLG

        private static void Stygil_LargeExplosionFlash(Entity e)
        {
            // The flash is tied to e with both trailing flags true, as in FireRainbowGun. The
            // Origins flashes pass null for the entity and false for the last flag.
            PostProcessManager.PlayLargeExplosionFlash(e, 1f, true, true);
        }

        private static void Stygil_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(1f / 8f);
        }

        private static void BindStygilAbilities(Entity e)
        {
            // Only facing, name and full recovery are changed here; no ability is touched.
            e.LookDir(-Vector2.UnitX);
            e.Name = "Stygil";
            e.FullRecover(false);
        }

        private static void LocalPlayerScope(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void AccelerantModeAction(Entity e)
        {
            e.Name = "CIR Navy Straggler";
        }

        /// <summary>
        /// Slows game time for the mission fade-in. A delta of -0.5 on the multiplier takes time to
        /// about half speed, and the spline ramps back over MissionFadeInTime. This has the same
        /// parameters as SuddenTug_SlowTime.
        /// </summary>
        private static void DeathAnimation()
        {
            ClientManager.GameTimeMultiplier.AddDelta(
            new PD_Spline(0f, -0.5f, 0.1f,
            MissionManager.MissionFadeInTime, 1f, null, null, true));
        }

        private static void Stygil_FocusLocalShip()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void OriginsSurgeryAction()
        {
            // Vision loss and a flash with no focus entity. OriginsBeforeAction and
            // OriginsEndAction play the same pair.
            PostProcessManager.PlayVisionLoss(1f, 1f, true, false);
            PostProcessManager.PlayLargeExplosionFlash(null, 1f, true, false);
        }

        private static void OriginsBeforeAction()
        {
            PostProcessManager.PlayVisionLoss(1f, 1f, true, false);
            PostProcessManager.PlayLargeExplosionFlash(null, 1f, true, false);
        }

        private static void OriginsTrenchAction()
        {
            // A flash alone, without the vision loss of the neighbouring Origins actions.
            PostProcessManager.PlayLargeExplosionFlash(null, 1f, true, false);
        }

        private static void OriginsTrenchHostAction(Entity e)
        {
            // Spawns with the same three flags as Olympus_SpawnExtinguisher.
            e.Spawn(true, false, false);
        }

        private static void OriginsTrenchHostSetup(Entity e)
        {
            // Attaches a radial blur to e, driven by its own spline. No other callback in this
            // file sets radial blur.
            PostProcessManager.RadialBlur.SetActiveRadialBlurData(e,
            new PD_Spline(1f, 0.125f, 0f, 4.5f, 20f, null, null, true));
        }

        private static bool Stygil_IsRank2NonRedirectingEquipment(Equipment e)
        {
            // The && short-circuits, so Ability is only read once Rank2E accepts e. Equipment with
            // no ability then passes; one whose ability redirects damage is rejected.
            return Rank2E.Invoke(e) && (e.Ability == null || !e.Ability.RedirectsDamage);
        }

        private static void OriginsWaveAction(Entity e)
        {
            // Resets the entity's rank to 0.
            e.SetRank(0);
        }

        private static void OriginsAttackedAction()
        {
            // Built the same way as DeathAnimation's spline, but with a -0.25 delta, 1 in the
            // third slot and a fixed 18 where DeathAnimation passes MissionFadeInTime.
            ClientManager.GameTimeMultiplier.AddDelta(
            new PD_Spline(0f, -0.25f, 1f, 18f, 1f, null, null, true));
        }

        private static void OriginsAttackedDelayedAction()
        {
            // Compared with OriginsEndChatAction, only the second FadeToBlack argument differs:
            // 0.5 here, 3 there.
            PostProcessManager.FadeToBlack(2f, 0.5f, false, true);
        }

        private static void OriginsEndAction()
        {
            PostProcessManager.PlayVisionLoss(1f, 1f, true, false);
            PostProcessManager.PlayLargeExplosionFlash(null, 1f, true, false);
        }

        private static void OriginsClearAllAction(Entity e)
        {
            // Uses the same removal call as DeathLongGunHaptyJumpEnd.
            e.PrepareEntityForRemoval(true, false, null);
        }

        private static void OriginsEndChatAction()
        {
            PostProcessManager.FadeToBlack(2f, 3f, false, true);
        }

        private static void OriginsEndChatDelayedAction()
        {
            // Audio cues are stopped first, then the completion logic runs, then
            // ContinueToNextMission is called. No other method in this file ends a mission.
            AudioManager.StopAllControlCues();
            DoCampaignMissionCompleteLogic();
            ContinueToNextMission();
        }

        /// <summary>
        /// True while e carries at least one RostrumLightsOn buff. BlackWormPatternCheck holds the same test.
        /// </summary>
        private static bool BlackWormBottomCheck(Entity e)
        {
            return e.GetNumberOfBuffsByID(BuffManager.RostrumLightsOn.ID, 0) > 0;
        }

        private static bool BlackWormPatternCheck(Entity e)
        {
            return e.GetNumberOfBuffsByID(BuffManager.RostrumLightsOn.ID, 0) > 0;
        }

        #endregion

        #region Solipso

        private static void SuddenTug_SlowTime()
        {
            // Passes the same spline arguments as DeathAnimation.
            ClientManager.GameTimeMultiplier.AddDelta(
            new PD_Spline(0f, -0.5f, 0.1f,
            MissionManager.MissionFadeInTime, 1f, null, null, true));
        }

        private static void SuddenTugSetup()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(1f / 8f);
        }

        private static void BeginSolipsoCombat(Entity e)
        {
            e.Name = "Solipso";
            // The entity faces ETargets.Host before its rank is set to 0.
            e.LookAt(ETargets.Host);
            e.SetRank(0);
        }

        private static void SigilScene_TetherStrike()
        {
            // Flashes on the local ship, then shows the main HUD and sets its objective text.
            // SigilScene_ProtocolEnd flashes again and hides the HUD.
            PostProcessManager.PlayLargeExplosionFlash(ClientManager.LocalShip, 1f, true, false);
            HudMainScreen.Show();
            HudMainScreen.SetObjective("Kill Solipso.");
        }

        private static void SigilScene_ArmLock()
        {
            PostProcessManager.PlayVisionLoss(1f, 1f, true, false);
        }

        private static void SigilScene_NeroCall()
        {
            PostProcessManager.PlayFeint(ClientManager.LocalShip, 1f, true, false);
        }

        private static void TetherStrikeHost(Entity e)
        {
            // The result of DoValkarosPuppet is kept in l and handed to PlayValkarosPuppet.
            // So_PuppetAndRecover and So_SetupPuppetValarian pass the same Vector2 of (-1e8, 0).
            var l = BuffManager.DoValkarosPuppet(e, new Vector2(-1e8f, 0f));
            PostProcessManager.PlayValkarosPuppet(l);
        }

        private static void FireRainbowGun(Entity e)
        {
            e.ForceAbilityActivation(AbilityManager.Rainbow_Gun.ID, 1f, 0f, false);
            // The flash follows the forced Rainbow_Gun activation and uses 0.5 where the other
            // flashes here use 1.
            PostProcessManager.PlayLargeExplosionFlash(e, 0.5f, true, true);
        }

        private static void SolipsoStruck(Entity e)
        {
            e.Kill(false);
        }

        private static void SigilScene_ProtocolEnd()
        {
            PostProcessManager.PlayLargeExplosionFlash(ClientManager.LocalShip, 1f, true, false);
            HudMainScreen.Hide();
        }

        private static void ReleaseHost(Entity e)
        {
            // Removes V_ValkarosPuppet buffs from the entity, using the same trailing arguments as
            // the other RemoveBuffsByID calls.
            e.RemoveBuffsByID(BuffManager.V_ValkarosPuppet.ID, 99999, 0);
        }

        #endregion

        #region Valkaros

        private static void Valkaros_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(1f / 4f);
        }

        private static void Valkaros_LoadAsteroids()
        {
            HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
        }

        private static void Valkaros_NameNavy(Entity e)
        {
            e.Name = "CIR Navy";
        }

        private static void Valkaros_SetVelocity(Entity e)
        {
            // Sets velocity to (5, 0, 0), which points only along positive X.
            e.SetVelocity(new Vector3(5, 0, 0));
        }

        private static void Valkaros_ClearDebuffs(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static float Valkaros_KillAndStructureCount(Entity e)
        {
            // Adds the two counters and returns them as a float; 4 kills and 2 structures give 6.
            // DealIsADeal_KillAndStructureCount and So_KillAndStructureCount compute the same.
            return e.KillCount + e.StructuresDestroyed;
        }

        #endregion

        #region Bekkah

        private static void Bekkah_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // Lighting is scaled by 0.1.
            SatelliteManager.MultiplyEntityLighting(0.1f);
        }

        private static void Bekkah_NameAmbusher(Entity e)
        {
            e.Name = "CIR Ambusher";
            // Rank 3 is also the rank the Talon spawns receive.
            e.SetRank(3);
        }

        #endregion

        #region VAL Abilities

        private static bool Val_AllAbilities(Ability a)
        {
            // Accepts every ability and never reads its argument; Val_AllAbilities2 does the same.
            return true;
        }

        private static bool Val_AllAbilities2(Ability a)
        {
            return true;
        }

        #endregion

        #endregion

        #region DEALS ARE DEALS

        private static bool DealIsADeal_SparedPawPaw()
        {
            // The result comes straight from Pilot.CheckChoice, called with DealIsADeal and the
            // two strings shown.
            return Pilot.CheckChoice(DealIsADeal, "PawPaw", "Spare");
        }

        private static void DealIsADeal_NameKingSlagga(Entity e)
        {
            e.Name = "King Slagga";
        }

        private static void DealIsADeal_NameRoyalGuard(Entity e)
        {
            e.Name = "Royal Guard";
        }

        private static float DealIsADeal_KillAndStructureCount(Entity e)
        {
            return e.KillCount + e.StructuresDestroyed;
        }

        #endregion

        #region CAMPAIGN CONTINUED

        #region So

        private static void So_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // The factor 0.075 is also used by So_DimLighting and WinterFortifications_Start.
            SatelliteManager.MultiplyEntityLighting(0.075f);
        }

        private static void So_LoadAsteroids()
        {
            HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
        }

        private static void So_SetupValarian(Entity e)
        {
            e.Name = "Valarian";
            e.FullRecover(false);
        }

        private static void So_ClearDebuffs(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void So_MakeTargetable(Entity e)
        {
            // Removes both the invulnerability and the target jamming buffs; debuffs are not
            // touched here.
            e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID, 99999, 0);
            e.RemoveBuffsByID(BuffManager.State_TargetJamming.ID, 99999, 0);
        }

        private static void So_RemoveCinLockAndFullStop(Entity e)
        {
            // These two IDs go through RemoveDebuffsByID rather than RemoveBuffsByID.
            e.RemoveDebuffsByID(BuffManager.State_CinLock.ID, 99999, 0);
            e.RemoveDebuffsByID(BuffManager.F_FullStop.ID, 99999, 0);
        }

        private static void So_PuppetAndRecover(Entity e)
        {
            // Here the return value of DoValkarosPuppet is ignored, so no screen effect plays,
            // unlike in TetherStrikeHost. FullRecover follows the puppet application.
            BuffManager.DoValkarosPuppet(e, new Vector2(-1e8f, 0f));
            e.FullRecover(false);
        }
        private static void So_FocusLocalShip()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }
        private static void So_LoadTrailersAndTrash()
        {
            // Trailers are loaded before trash pieces, and no asteroids are loaded in this call.
            HullManager.LoadAndInitTrailers();
            HullManager.LoadAndInitTrashPieces();
        }
        private static void So_NameNavy(Entity e)
        {
            e.Name = "CIR Navy";
        }
        private static void So_DimLighting()
        {
            SatelliteManager.MultiplyEntityLighting(0.075f);
        }
        private static void So_SetupPuppetValarian(Entity e)
        {
            // Makes the same puppet call as So_PuppetAndRecover, with the name set between the
            // puppet call and the recovery.
            BuffManager.DoValkarosPuppet(e, new Vector2(-1e8f, 0f));
            e.Name = "Valarian";
            e.FullRecover(false);
        }
        private static float So_KillAndStructureCount(Entity e)
        {
            return e.KillCount + e.StructuresDestroyed;
        }

        #endregion

        #region Junk

        private static void Junk_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);

            // Sets lighting outright rather than multiplying it: a fixed direction of (-0.25,
            // -0.75, 0.25) and a colour taken from the active star's EntityLightColor.
            SatelliteManager.SetEntityLighting(
            new Vector3(-0.25f, -0.75f, 0.25f),
            new Color(SatelliteManager.ActiveStar.EntityLightColor));
        }

        private static void Junk_DarkenHullGlow(Entity e)
        {
            // Every emissive map on the hull model is replaced by the black 1x1 texture;
            // Junk_DarkenHullGlow2 does the same.
            e.GetHull().Model.SetAllEmissiveMaps(TextureManager.Black1x1);
        }

        private static void Junk_DarkenHullGlow2(Entity e)
        {
            e.GetHull().Model.SetAllEmissiveMaps(TextureManager.Black1x1);
        }

        private static void Junk_DarkenAttachedModelGlow()
        {
            // EffectAttachedModels receives a filter and an action. The tint is cleared only on
            // models the filter accepts, and Vector4.Zero zeroes all four components, W included.
            ClientManager.EffectAttachedModels(
            new InstanceBool<AttachedModel>(m =>
            {
                return m.Target is Graphics.ThreeDimensional.Models.Hulls.EntityAttachNode; //Models only on Nodes
            }),
            new InstanceMethod<AttachedModel>(m =>
            {
                m.EmissiveTint = Vector4.Zero;
            }));
        }

        #endregion

        #region Talon

        private static void Talon_NameSnareTrap(Entity e)
        {
            e.Name = "Snare Trap";
        }

        private static bool Talon_IsNonPassiveAbility(Ability a)
        {
            // Passes any ability that is not passive.
            return !a.IsPassiveAbility;
        }

        #endregion

        #region Olympus

        private static void Olympus_SpawnExtinguisher(Entity e)
        {
            e.Name = "Extinguisher";
            // The name is assigned before Spawn is called.
            e.Spawn(true, false, false);
        }

        private static void Olympus_FullRecover(Entity e)
        {
            e.FullRecover(false);
        }

        private static void Olympus_KillEntity(Entity e)
        {
            e.Kill(false);
        }

        #endregion

        #region Last Bastion

        #region Winter Fortifications

        private static void WinterFortifications_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            // The camera scroll is set before lighting. HarborFortifications_Start uses the same sequence with wider
            // values of 1 and 0.4.
            ClientManager.Scroll_SetCamera(0.75f, 0.333f);
            SatelliteManager.MultiplyEntityLighting(0.075f);
        }

        private static void WinterFortifications_LoadAsteroids()
        {
            HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
        }

        private static bool WinterFortifications_IsRank3NonStealthEquipment(Equipment e)
        {
            // Same pattern as the Stygil rank-2 check. Rank3E must accept e first; after that, a
            // null ability passes and a stealth ability is rejected.
            return Rank3E.Invoke(e) && (e.Ability == null || !e.Ability.IsStealthAbility);
        }

        #endregion

        #region Harbor Fortifications

        private static void HarborFortifications_NameMercenary(Entity e)
        {
            e.Name = "CIR Mercenary";
            // This helper and HarborFortifications_NameNavy differ only in the name they assign.
            e.LookAt(ETargets.Host);
            e.SetRank(1);
        }

        private static void HarborFortifications_NameNavy(Entity e)
        {
            e.Name = "CIR Navy";
            e.LookAt(ETargets.Host);
            e.SetRank(1);
        }

        private static void HarborFortifications_ResetRank(Entity e)
        {
            e.SetRank(0);
        }

        private static bool HarborFortifications_IsLeftBehind(Entity e)
        {
            // True once the entity is more than 2500 units behind the local ship on X. With the
            // ship at X = 5000, an entity at 2400 gives 2600 and returns true. An entity at
            // exactly 2500 behind, or anywhere ahead, returns false.
            return ClientManager.LocalShip.Position2D.X - e.Position2D.X > 2500f;
        }

        private static void HarborFortifications_RemoveEntity(Entity e)
        {
            // Uses the same removal call as the other removal callbacks in this file.
            e.PrepareEntityForRemoval(true, false, null);
        }

        private static void HarborFortifications_Start()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            ClientManager.Scroll_SetCamera(1f, 0.4f);
            SatelliteManager.MultiplyEntityLighting(0.333f);
        }

        #endregion

        private static void LastBastion_AddSageCircle(Entity e)
        {
            // Adds a looping additive yellow "sageCircle" sprite attached to e. Both ref arguments
            // point at the shared TDManager.AlphaRotationZero field.
            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, Color.Yellow, 255, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, float.MaxValue, 1f, 1f, 0f, 0f, 0f, 0f, 0f, e, 0);
        }

        private static void LastBastion_JoinCir(Entity e)
        {
            // The faction is changed to CIR first, then SetPiloting is called with 0.5.
            e.Faction = FactionManager.CIR;
            e.SetPiloting(0.5f);
        }

        #endregion

        #endregion

        #endregion
    }
}
