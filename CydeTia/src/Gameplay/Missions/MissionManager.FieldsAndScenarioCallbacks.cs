/*
 * Holds the mission manager's static fields and many small callbacks, mostly parameterless or
 * taking one Entity and returning void, string, bool or float, so they can be passed as delegates.
 * The fields cover seed dictionaries and their filenames, rank predicates assigned to a mission's
 * auto-equip check, bonus and leaderboard collections, and layout constants. The wave, opponent
 * and kill-count callbacks all read or write the single counter EventManager.WaveNumber, so the
 * order in which they run changes what they report. The nested helper classes carry per-event
 * values as fields so that their instance methods can be used as entity callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.PowerUps.SubClasses;
using CydeTia.GUI;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;

namespace CydeTia.Gameplay.Missions
{
    #region Mission
    //--------------------------------------------------------
    /// <summary>
    /// Manages the current mission, which mission is up next, and functionality pertaining to level-specific
    /// changes (scene transitions, on level completion actions... etc)
    /// </summary>
    public static partial class MissionManager
    {
        #region Vars
        private static string BGSeedFilename = "BGSeeds";
        /// <summary>
        /// Maps a string key to an integer seed; it starts empty, and MissionSeeds below follows
        /// the same shape.
        /// </summary>
        public static Dictionary<String, int> BGSeeds = new Dictionary<string, int>();
        private static string MissionSeedFilename = "MissionSeeds";
        public static Dictionary<String, int> MissionSeeds = new Dictionary<string, int>();
        private static string SelectedBGSeedFilename = "SelectedBGSeeds";
        private static string SelectedMissionSeedFilename = "SelectedMissionSeeds";
        #endregion

        #region ValidAutoEquipCheck Delegates
        /// <summary>
        /// Each predicate accepts an ability whose Rank is at most its limit, so Rank2 accepts
        /// ranks 0, 1 and 2, and also any negative rank.
        /// </summary>
        private static AbilityBoolDelegate Rank1 = (a) => { return a.Rank <= 1; };
        private static AbilityBoolDelegate Rank2 = (a) => { return a.Rank <= 2; };
        private static AbilityBoolDelegate Rank3 = (a) => { return a.Rank <= 3; };

        /// <summary>
        /// These match the ability predicates but test Equipment through GetUnlockRank() instead of
        /// a Rank property.
        /// </summary>
        private static InstanceBool<Equipment> Rank1E = (e) => { return e.GetUnlockRank() <= 1; };
        private static InstanceBool<Equipment> Rank2E = (e) => { return e.GetUnlockRank() <= 2; };
        private static InstanceBool<Equipment> Rank3E = (e) => { return e.GetUnlockRank() <= 3; };
        private static InstanceBool<Equipment> Rank4E = (e) => { return e.GetUnlockRank() <= 4; };
        /// <summary>
        /// The limit is 4 when the current difficulty index is one of the last two entries of
        /// DifficultySettings, otherwise 3. With 5 settings, index 3 or 4 gives 4 and index 2 gives
        /// 3.
        /// </summary>
        private static InstanceBool<Equipment> Rank4EIfPool = (e) => { return e.GetUnlockRank() <= (OptionsManager.GetCurrentDifficultyIndex() >= OptionsManager.DifficultySettings.Length - 2 ? 4 : 3); };

        /// <summary>
        /// Hull filters compare Hull.Rank directly, with limits 3 to 5.
        /// </summary>
        private static InstanceBool<Hull> Rank3H = (e) => { return e.Rank <= 3; };
        private static InstanceBool<Hull> Rank4H = (e) => { return e.Rank <= 4; };
        private static InstanceBool<Hull> Rank5H = (e) => { return e.Rank <= 5; };
        #endregion

        #region Bonuses

        /// <summary>
        /// Starts empty.
        /// </summary>
        public static List<ABonus> MissionBonuses = new List<ABonus>();
        #endregion

        #region Leaderboards

        /// <summary>
        /// Leaderboard data keyed by a ushort mission key; starts empty.
        /// </summary>
        public static Dictionary<ushort, LeaderboardData> LeaderboardMissions = new Dictionary<ushort, LeaderboardData>();
        #endregion

        #region Mission Layout
        private static int windOrder = 1;

        /// <summary>
        /// skumNonSpookAT is skumArchetypes without Rogue, and nonSpook is allArchetype without
        /// Rogue.
        /// </summary>
        private static Archetype[] krueglerArchetypes = new Archetype[] { Archetype.Arsenal, Archetype.Grappler, Archetype.Fighter };
        private static Archetype[] skumArchetypes = new Archetype[] { Archetype.Rogue, Archetype.Caster, Archetype.Arsenal };
        private static Archetype[] skumNonSpookAT = new Archetype[] { Archetype.Caster, Archetype.Arsenal };
        private static Archetype[] nonSpook = new Archetype[] { Archetype.Arsenal, Archetype.Grappler, Archetype.Fighter, Archetype.Caster };
        private static Archetype[] allArchetype = new Archetype[] { Archetype.Arsenal, Archetype.Grappler, Archetype.Fighter, Archetype.Caster, Archetype.Rogue };

        /// <summary>
        /// Fixed 2D offsets for layout.
        /// </summary>
        private static Vector2 ThornaOffset = new Vector2(-3350f, 3200f);
        private static Vector2 TopaOffset = new Vector2(-1200f, 950f);
        private static Vector2 HermitOffset = new Vector2(700f, 925f);
        #endregion

        #region Reusables

        /// <summary>
        /// Posts a kill-streak alert with the "blueSageKill" sound key; there is no icon, duration
        /// or extra argument.
        /// </summary>
        private static void AnnounceExtinguisherDefeated()
        {
            string sound = "blueSageKill";
            UIManager.AddAlertMessage("Extinguisher Defeated.", null, 0f, null, sound, SBType.KillStreaks);
        }

        /// <summary>
        /// Attaches an additive-blended AimCylinder model tinted with FortifyTint to the entity;
        /// the numeric arguments are passed through to ClientManager.AddAttachedModel unchanged.
        /// </summary>
        private static void AbilityFlourish(Entity e)
        {
            ClientManager.AddAttachedModel(e, SimpleModelManager.AimCylinder, DrawUtil.FortifyTint,
                    BlendType.Additive, 3f, 2500, 2500, 1, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, false, 0.35f);
        }
        private static void AbilityFlourishRed(Entity e)
        {
            ClientManager.AddAttachedModel(e, SimpleModelManager.AimCylinder, DrawUtil.FortifyTint,
                    BlendType.Additive, 3f, 2500, 2500, 1, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, false, 0.35f);
        }
        #endregion

        #region Shield Generators

        /// <summary>
        /// Each generator countdown posts a fixed kill-streak alert with no sound; the
        /// core-destroyed variants add a faction-coloured sound key.
        /// </summary>
        private static void AnnounceCirGeneratorsThreeRemain()
        {
            UIManager.AddAlertMessage("Three CIR Shield Generators Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceCirGeneratorsTwoRemain()
        {
            UIManager.AddAlertMessage("Two CIR Shield Generators Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceCirGeneratorsOneRemains()
        {
            UIManager.AddAlertMessage("One CIR Shield Generator Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceCirCoreDestroyed()
        {
            string sound = "blueCoreKill";
            UIManager.AddAlertMessage("CIR Core Destroyed!", null, 0f, null, sound, SBType.KillStreaks);
        }

        private static void AnnounceRunnerGeneratorsThreeRemain()
        {
            UIManager.AddAlertMessage("Three Runner Shield Generators Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceRunnerGeneratorsTwoRemain()
        {
            UIManager.AddAlertMessage("Two Runner Shield Generators Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceRunnerGeneratorsOneRemains()
        {
            UIManager.AddAlertMessage("One Runner Shield Generator Remain.", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void AnnounceRunnerCoreDestroyed()
        {
            string sound = "redCoreKill";
            UIManager.AddAlertMessage("Runner Core Destroyed!", null, 0f, null, sound, SBType.KillStreaks);
        }

        private static void StygilPillar_PanAcrossAndReset_FullRecover(Entity e)
        {
            e.FullRecover(false);
        }

        /// <summary>
        /// Unlike the plain recover callback above, this also overwrites the entity's Priority with
        /// MissionFadeInTime after recovering it.
        /// </summary>
        private static void StygilPillar_FullRecoverWithPriority(Entity e)
        {
            e.FullRecover(false);
            e.Priority = MissionFadeInTime;
        }
        #endregion

        #region Waves

        private static void Waves_MoveCameraToLocalShip()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        /// <summary>
        /// The spawn callbacks pass (false, false, true); the respawn callbacks below pass true as
        /// the first argument instead.
        /// </summary>
        private static void Waves_SpawnEntity(Entity e)
        {
            e.Spawn(false, false, true);
        }

        /// <summary>
        /// Reads CurrentMission at call time, so a mission must be set before this runs.
        /// </summary>
        private static string stageName()
        {
            return CurrentMission.Name + " about to begin...";
        }

        private static void Waves_0_Intro_PanAcrossAndReset_AttemptBossFullRecover(Entity e)
        {
            e.FullRecover(false);
        }

        /// <summary>
        /// One less than the CIR player count, as a float: 1 player gives 0 and 4 give 3; with no
        /// CIR players it gives -1.
        /// </summary>
        private static float StygilPillar_PriorityBotScale()
        {
            return (ClientManager.GetNumPlayersInFaction(FactionType.CIR) - 1);
        }

        private static void Waves_0_Intro_PanAcrossAndReset_FullRecover(Entity e)
        {
            e.FullRecover(false);
        }

        /// <summary>
        /// Reads WaveNumber when called, so it must run before Waves_NextWave to name the wave just
        /// cleared; if it runs afterward it names the next one.
        /// </summary>
        private static void Waves_AnnounceWaveCleared()
        {
            UIManager.AddCompletionMessage("Wave " + EventManager.WaveNumber + " Cleared!", null, 0f, null, null, SBType.KillStreaks);
        }

        /// <summary>
        /// This is the shared counter that the text, scale and boss-wave callbacks all read.
        /// </summary>
        private static void Waves_NextWave()
        {
            EventManager.WaveNumber++;
        }

        /// <summary>
        /// A dead entity (Live == 0) is respawned and the method returns early, so FullRecover is
        /// skipped for it; a living entity is only recovered.
        /// </summary>
        private static void Waves_RespawnOrRecover(Entity e)
        {
            if (e.Live == 0)
            {
                e.Spawn(true, false, true);
                return;
            }
            e.FullRecover(false);
        }

        private static void Waves_RespawnOrRecoverEnemy(Entity e)
        {
            if (e.Live == 0)
            {
                e.Spawn(true, false, true);
                return;
            }
            e.FullRecover(false);
        }

        private static string Waves_IncomingText()
        {
            return "Wave " + EventManager.WaveNumber + " Incoming";
        }

        /// <summary>
        /// True on every fifth wave (5, 10, 15…), and also at wave 0 because 0 % 5 == 0.
        /// </summary>
        private static bool Waves_IsBossWave()
        {
            return EventManager.WaveNumber % 5 == 0;
        }

        private static bool Waves_IsEvenWave()
        {
            return EventManager.WaveNumber % 2 == 0;
        }

        /// <summary>
        /// Uses float division, then caps at 10: wave 3 gives 1.6, wave 20 gives 5, and wave 45 or
        /// later gives 10.
        /// </summary>
        private static float Waves_EnemyScale()
        {
            return Math.Min(EventManager.WaveNumber / 5f + 1f, 10f);
        }

        /// <summary>
        /// Each call prepends the tag again, so two calls on the same entity give "[Boss] [Boss] "
        /// plus the name.
        /// </summary>
        private static void Waves_0_Intro_PanAcrossAndReset_InquryManager_PriorityHacks(Entity e)
        {
            e.FullRecover(false);
            e.Name = "[Boss] " + e.Name;
        }

        /// <summary>
        /// Uncapped, unlike Waves_EnemyScale: wave 7 gives 1.4 and wave 10 gives 2.0.
        /// </summary>
        private static float Waves_0_Intro_PanAcrossAndReset_InquryManager_PriorityBotScale()
        {
            return EventManager.WaveNumber / 5f;
        }

        private static void Waves_BossFullRecover(Entity e)
        {
            e.FullRecover(false);
        }

        /// <summary>
        /// Tags the name first and then recovers; each repeated call prepends another "[Swarmer] ".
        /// </summary>
        private static void Waves_MarkSwarmer(Entity e)
        {
            e.Name = "[Swarmer] " + e.Name;
            e.FullRecover(false);
        }

        /// <summary>
        /// After this, auto-equip accepts only equipment with an unlock rank of 3 or less; the
        /// restart variant below assigns the same predicate.
        /// </summary>
        private static void Waves_LimitAutoEquip()
        {
            CurrentMission.ValidAutoEquipCheck = Rank3E;
        }

        private static void Waves_LimitAutoEquipOnRestart()
        {
            CurrentMission.ValidAutoEquipCheck = Rank3E;
        }

        /// <summary>
        /// Only Live == 1 counts as alive; any other value, not just 0, returns false.
        /// </summary>
        private static bool Waves_IsAlive(Entity e)
        {
            return e.Live == 1;
        }

        /// <summary>
        /// Reports whatever WaveNumber holds when the match ends.
        /// </summary>
        private static string Waves_DefeatText()
        {
            return "Defeated at Wave " + EventManager.WaveNumber + ". Match ending.";
        }

        private static string Waves_VictoryText()
        {
            return "All Waves Cleared! Match ending.";
        }
        #endregion

        #region Opponents

        private static void Opponents_MoveCameraToLocalShip()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void Opponents_SpawnEntity(Entity e)
        {
            e.Spawn(false, false, true);
        }

        private static string Opponents_StageName()
        {
            return CurrentMission.Name + " about to begin...";
        }

        private static void Waves_Intro_PanAcrossAndReset_AttemptBossFullRecover(Entity e)
        {
            e.FullRecover(false);
        }

        /// <summary>
        /// Unlike Waves_0_Intro_PanAcrossAndReset_PriorityBotScaleRunner, this does not subtract
        /// one: 3 CIR players give 3.
        /// </summary>
        private static float Waves_Intro_PanAcrossAndReset_PriorityBotScaleRunner()
        {
            return ClientManager.GetNumPlayersInFaction(FactionType.CIR);
        }
        private static void Waves_Intro_PanAcrossAndReset_FullRecover(Entity e)
        {
            e.FullRecover(false);
        }

        /// <summary>
        /// The wave counter doubles as the opponent index here, formatted through
        /// MathUtil.NumberToPlace.
        /// </summary>
        private static void Opponents_AnnounceOpponentDefeated()
        {
            UIManager.AddCompletionMessage(MathUtil.NumberToPlace(EventManager.WaveNumber) + " Opponent Defeated!", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void Opponents_NextOpponent()
        {
            EventManager.WaveNumber++;
        }

        /// <summary>
        /// There is no early return, unlike Waves_RespawnOrRecover: a dead entity is respawned and
        /// then also fully recovered.
        /// </summary>
        private static void Opponents_RespawnAndRecover(Entity e)
        {
            if (e.Live == 0)
            {
                e.Spawn(true, false, true);
            }
            e.FullRecover(false);
        }

        private static void Opponents_RespawnAndRecoverEnemy(Entity e)
        {
            if (e.Live == 0)
            {
                e.Spawn(true, false, true);
            }
            e.FullRecover(false);
        }

        private static string Opponents_IncomingText()
        {
            return MathUtil.NumberToPlace(EventManager.WaveNumber) + " Opponent Incoming";
        }

        private static float Opponents_PlayerScale()
        {
            return ClientManager.GetNumPlayersInFaction(FactionType.CIR);
        }

        /// <summary>
        /// Grows by 1 with each Opponents_NextOpponent call.
        /// </summary>
        private static float Opponents_OpponentScale()
        {
            return EventManager.WaveNumber;
        }

        private static void Opponents_FullRecover(Entity e)
        {
            e.FullRecover(false);
        }

        private static bool Opponents_IsAlive(Entity e)
        {
            return e.Live == 1;
        }

        private static string Opponents_DefeatText()
        {
            return "Defeated by " + MathUtil.NumberToPlace(EventManager.WaveNumber) + " opponent. Match ending.";
        }

        private static string Opponents_VictoryText()
        {
            return "You Win! Match Ending.";
        }
        #endregion

        #region Grappler

        /// <summary>
        /// Each call adds another subscription, so calling it twice makes
        /// Level.AddSageAbilityToAddedPlayer run twice for every added entity.
        /// </summary>
        private static void AddSageAbilityOnEntityAdded()
        {
            EventManager.OnEntityAdded += Level.AddSageAbilityToAddedPlayer;
        }

        private static void Grappler_MoveCameraToLocalShip()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void Grappler_SpawnEntity(Entity e)
        {
            e.Spawn(false, false, true);
        }

        private static string Grappler_StageName()
        {
            return CurrentMission.Name + " about to begin...";
        }

        private static void Grappler_FullRecover(Entity e)
        {
            e.FullRecover(false);
        }

        private static void Grappler_FullRecoverEnemy(Entity e)
        {
            e.FullRecover(false);
        }

        private static float Waves_0_Intro_PanAcrossAndReset_PriorityBotScaleRunner()
        {
            return ClientManager.GetNumPlayersInFaction(FactionType.CIR) - 1;
        }

        private static void Waves_0_Intro_PanAcrossAndReset_AttemptBossFullRecover_Larger(Entity e)
        {
            e.FullRecover(false);
        }

        /// <summary>
        /// Lerp maps the random value t to 0.05 + 0.15t, so t = 0.5 multiplies entity lighting by
        /// 0.125.
        /// </summary>
        private static void Grappler_DimLighting()
        {
            SatelliteManager.MultiplyEntityLighting(MathHelper.Lerp(0.05f, 0.2f, ClientManager.Rand.NextFloat()));
        }

        /// <summary>
        /// Sets rank 3; the _Run variant below sets 4.
        /// </summary>
        private static void Waves_0_Intro_SetArchetype(Entity e)
        {
            e.SetRank(3);
        }
        private static void Waves_0_Intro_SetArchetype_Run(Entity e)
        {
            e.SetRank(4);
        }


        private static void Waves_0_SWARM_Intro_Callout()
        {
            UIManager.AddAlertMessage("Incoming Caretaker!", null, 0f, null, null, SBType.KillStreaks);
        }

        private static void Waves_0_SWARM_Intro_PanAcrossAndReset_AttemptBossFullRecover(Entity e)
        {
            e.FullRecover(false);
        }
        
        private static void Waves_0_RUN_Intro_Callout()
        {
            UIManager.AddAlertMessage("Incoming Hunter!", null, 0f, null, null, SBType.KillStreaks);
        }

        /// <summary>
        /// Sets rank 0.
        /// </summary>
        private static void Waves_1_SWARM_Intro_SetArchetype(Entity e)
        {
            e.SetRank(0);
        }

        /// <summary>
        /// new FactionType[1] is a one-element array holding the enum's default value, the member
        /// equal to 0; the power-up is placed at the entity's 2D position.
        /// </summary>
        private static void Waves_1_SWARM_Intro_PanAcrossAndReset_PlaceCoreBigPowerUp(Entity e)
        {
            Vector2 pPos = e.Position2D;
            ClientManager.AddPowerUp(new PowerUpSage(pPos, new FactionType[1]));
        }
        
        /// <summary>
        /// Stays 0 through wave 150, then rises by 0.02 per wave: wave 175 gives 0.5 and wave 200
        /// gives 1.0.
        /// </summary>
        private static float Waves_1_RUN_Intro_PriorityBotScale()
        {
            return Math.Max(0,(EventManager.WaveNumber - 150) * 0.02f);
        }

        private static void Grappler_FinalFullRecover(Entity e)
        {
            e.FullRecover(false);
        }
        #endregion

        #region Kill Count

        /// <summary>
        /// The kill-count mode reuses WaveNumber as its kill counter.
        /// </summary>
        private static void KillCount_Reset()
        {
            EventManager.WaveNumber = 0;
        }

        /// <summary>
        /// Each call adds another OnDeath handler, so a second call would count each qualifying
        /// death twice.
        /// </summary>
        private static void KillCount_Track()
        {
            EventManager.OnDeath += (d, k) =>
            {
                // Only deaths where the dead entity d passes ETargets.RunnersManned.CheckValid(d,
                // false) are counted; the killer k is ignored.
                if (ETargets.RunnersManned.CheckValid(d, false))
                {
                    EventManager.WaveNumber++;
                    // Alerts at 25, 50, 75… kills, using the "killSound" key in the UI sound bank
                    // instead of the kill-streak bank.
                    if (EventManager.WaveNumber % 25 == 0)
                    {
                        string sound = "killSound";
                        SBType soundBank = SBType.UI;
                        UIManager.AddAlertMessage("Reached " + EventManager.WaveNumber + " Kills!", null, 0f, null, sound, soundBank);
                    }
                }
                // Returns false for every death, whether or not it was counted.
                return false;
            };
        }

        private static bool KillCount_IsAlive(Entity e)
        {
            return e.Live == 1;
        }

        private static string KillCount_DefeatText()
        {
            return "Defeated " + EventManager.WaveNumber + " enemies. Match ending.";
        }
        #endregion

        #region Event Helpers

        /// <summary>
        /// Holds one shared depth and a set of X positions; each StygilAnchorPlacement below picks
        /// one of them by its index.
        /// </summary>
        private sealed class StygilAnchors
        {
            public float stygilYPos;
            public float[] anchorX;
        }

        private sealed class StygilAnchorPlacement
        {
            public StygilAnchors anchors;
            public int i;

            /// <summary>
            /// i must be a valid index into anchorX, or an IndexOutOfRangeException is thrown. The
            /// anchor's X and stygilYPos become the 3D X and Z, with height 0. ResolveTeleport runs
            /// after the direct position write, then the entity faces -Y and fires the anchor
            /// cannon.
            /// </summary>
            public void PlaceAtAnchor(Entity e)
            {
                e.SimulationState.Position = new Vector3(anchors.anchorX[i], 0f, anchors.stygilYPos);
                e.ResolveTeleport();
                e.LookDir(-Vector2.UnitY);
                e.ForceAbilityActivation(AbilityManager.L_AnchorCannon.ID, 1f, 0f, false);
            }
        }

        /// <summary>
        /// Holds values shared by several callbacks of one scrolling sequence: the scrolling speed
        /// cap, the puppet position and the final speed.
        /// </summary>
        private sealed class ScrollingSequence
        {
            public float scrollSpeed;
            public Vector2 sPos;
            public float endSpeed;

            public void ApplyScrollSpeed(Entity e)
            {
                e.Statistics.Speed.Max = scrollSpeed;
            }

            public void PlayPuppet(Entity e)
            {
                // Passes BuffManager.DoValkarosPuppet's result for this entity and sPos straight
                // to the post-process manager.
                PostProcessManager.PlayValkarosPuppet(BuffManager.DoValkarosPuppet(e, sPos));
            }

            /// <summary>
            /// The camera X is Boundaries.Left + endSpeed × 5640 + 1000; for example, endSpeed 2
            /// gives Left + 12280.
            /// </summary>
            public void MoveCameraToEnd()
            {
                CameraManager.ActiveCamera.MoveTo(new Vector2(MissionManager.Boundaries.Left + endSpeed * 60f * 94f + 1000f, 0f));
            }

            /// <summary>
            /// Buffs and debuffs are cleared before the speed is set, then the entity faces -X and
            /// moves along -X at endSpeed. Its heading therefore matches its velocity, and its
            /// velocity's magnitude equals the new speed cap.
            /// </summary>
            public void ResetForEnd(Entity e)
            {
                e.RemoveAllDebuffs();
                e.RemoveAllBuffs();
                e.LookDir(-Vector2.UnitX);
                e.Statistics.Speed.Max = endSpeed;
                e.SetVelocity(new Vector3(-endSpeed, 0f, 0f));
            }
        }

        /// <summary>
        /// Drops only when the random draw is strictly below powerUpChance, so a chance of 0 or
        /// less never drops anything.
        /// </summary>
        private sealed class PowerUpDrop
        {
            public float powerUpChance;

            public void DropRunnerPowerUp(Entity e)
            {
                if (ClientManager.Rand.NextFloat() < powerUpChance)
                {
                    // This variant restricts the power-up to the Runners faction; DropPowerUp
                    // below uses a one-element array holding the default FactionType value.
                    ClientManager.CreateRandomPermanentPowerUp(e.Position2D, new FactionType[] { FactionType.Runners });
                }
            }

            public void DropPowerUp(Entity e)
            {
                if (ClientManager.Rand.NextFloat() < powerUpChance)
                {
                    Vector2 pPos = e.Position2D;
                    ClientManager.CreateRandomPermanentPowerUp(pPos, new FactionType[1]);
                }
            }
        }
        #endregion
    }
    #endregion
}
