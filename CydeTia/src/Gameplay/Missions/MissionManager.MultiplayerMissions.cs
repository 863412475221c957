/*
 * Builds every multiplayer mission and then runs the steps that finish mission setup.
 * InitMultiplayerMissions creates each mission through a factory helper or the Mission
 * constructor, overrides its name and flags, and gives it a NetGameData holding scenario type,
 * multiplayer type, a count and sometimes a faction. Between mission creations it adds GEvents to
 * the shared Events collection. InitEnd then runs a fixed sequence of loading and finalizing calls
 * and ends with CreateUnlockBackup, which snapshots the Missions collection as Unlockable copies.
 */
using CydeTia.Util;
using CydeTia.Util.DataStructures;

using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Entities;

using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;


using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;


using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;




using CydeTia.Networking.Helpers;
using CydeTia.Networking.Enums;

using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Spawns;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.EventSystem.Actions;




using CydeTia.Networking;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.GUI;
 
namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region Unlockables

        public static void InitMultiplayerMissions()
        {
            // The node name is set before any mission in this method is created.
            CurrentMissionNodeName = "Multiplayer";

            // The lobby has 1x1 bounds and free hull selection, and its NetData is hidden with a
            // count of 1, where the playable modes below use 3, 4 or 8.
            Lobby = new Mission("Connecting...", 0, 0, Level.CreateBounds(1, 1), FactionType.Runners) {
                DOChangeMaps = true,
                DOShuffleMaps = true,
                HullSelect = HullSelectType.Free,
                IgnoreDifficulty = true,
                AuxBaysActive = true,
                NetData = new NetGameData(ScenarioType.Lobby, MultiplayerType.Lobby, 1) {
                    IsVisible = false
                }
            };

            // These rates are applied only to the two MOBA missions; every other NetGameData here
            // keeps its constructor defaults for update rates.
            float clientUps = 5f;
            float serverUps = 15f;

            MOBACoop = CreateMOBAMission("MOBA (Co-op)", false, false);
            // Name replaces the title passed to the factory, so "MOBA (Co-op)" is shown as "SDL
            // (Co-op)".
            MOBACoop.Name = "SDL (Co-op)";
            // The factory's NetData is replaced here; co-op adds FactionType.Runners, which the
            // versus variant below leaves out.
            MOBACoop.NetData = new NetGameData(ScenarioType.BaseBattle, MultiplayerType.Coop, 4, FactionType.Runners) {
                ClientUpdatesPerSecond = clientUps,
                NonClientUpdatesPerSecond = serverUps
            };

            MOBACoop.AuxBaysActive = true;
            MOBACoop.KillStreaksEnabled = true;

            MOBAVs = CreateMOBAMission("MOBA (Versus)", false, true);
            MOBAVs.Name = "SDL (Versus)";

            MOBAVs.NetData = new NetGameData(ScenarioType.BaseBattle, MultiplayerType.Versus, 4) {
                ClientUpdatesPerSecond   = clientUps,
                NonClientUpdatesPerSecond = serverUps
            };

            MOBAVs.IgnoreDifficulty = true;
            MOBAVs.AuxBaysActive = true;
            MOBAVs.KillStreaksEnabled = true;
            // 0.75 per player, the same multiplier SpireVersus uses.
            MOBAVs.PlexMultiplierPerPlayer = 0.75f;

            ZombieOnline = CreateZombieSurvival("Zombie Survival (Coop)", false, NetMatchStartTime);
            ZombieOnline.Name = "Zombie Survival";
            ZombieOnline.NetData = new NetGameData(ScenarioType.Survival, MultiplayerType.Coop, 8, FactionType.Runners);
            ZombieOnline.AICommandsEnabled = true;

            // One variable feeds both the factory and the NetGameData count, so the two stay equal
            // at 8.
            byte perPlayer = 8;
            DeathmatchOnline = CreateDeathMatch("Deathmatch Online", false, 3f, perPlayer);
            DeathmatchOnline.Name = "Deathmatch";
            DeathmatchOnline.NetData = new NetGameData(ScenarioType.Deathmatch, MultiplayerType.Versus, perPlayer, FactionType.FreeLancers);
            DeathmatchOnline.IgnoreDifficulty = true;
            DeathmatchOnline.AuxBaysActive = true;
            DeathmatchOnline.KillStreaksEnabled = true;
            DeathmatchOnline.BGTypeOffset = 0.1f;

            // Both are ushort, so if they grow, the byte cast below truncates their product: 16 *
            // 16 = 256 becomes 0.
            ushort team = 4;
            ushort teams = 4;

            // The total entity count is team * teams, here 4 * 4 = 16, cast to byte.
            GladiatorOnline = CreateGladiatorMission("Gladiator (Coop)", false, NetMatchStartTime, (byte)(team * teams), 120f, 10f, team, teams);
            GladiatorOnline.Name = "Gladiator";
            GladiatorOnline.NetData = new NetGameData(ScenarioType.Deathmatch, MultiplayerType.Coop, 4, FactionType.Runners);
            GladiatorOnline.AuxBaysActive = true;
            GladiatorOnline.KillStreaksEnabled = true;
            GladiatorOnline.BGTypeOffset = 0.1f;
            GladiatorOnline.AICommandsEnabled = true;

            // NetMatchStartTime is reused as the wave limit for both WaveOnline and
            // MultiplayerTeaser.
            float maxWaves = NetMatchStartTime;

            WaveOnline = CreateWaveSurvivalMission("Wave Survival", false, 4, 4, 5, 5, maxWaves);
            WaveOnline.NetData = new NetGameData(ScenarioType.Survival, MultiplayerType.Coop, 4, FactionType.Runners);
            WaveOnline.AuxBaysActive = true;
            WaveOnline.KillStreaksEnabled = true;
            WaveOnline.BGTypeOffset = 0.1f;
            WaveOnline.AICommandsEnabled = true;


            // The two Spire Battle variants share every numeric argument and differ in the Rank
            // argument, the starting faction (Spectator here, CIR for co-op) and the final flag
            // (true here, false for co-op).
            FactionType initialSpectateFaction = FactionType.Spectator;
            SpireVersus = CreateSpireBattleMission("Spire Battle (Versus)", NetMatchStartTime, 
                0.675f, 1f, 5, false, Rank4E, 0.5f, 0.5f, 1f, initialSpectateFaction, true);
            SpireVersus.Name = "Spire Battle (Versus)";
            SpireVersus.NetData = new NetGameData(ScenarioType.BaseBattle, MultiplayerType.Versus, 4);
            // Only the versus variant ignores difficulty and scales Plex per player.
            SpireVersus.IgnoreDifficulty = true;
            SpireVersus.AuxBaysActive = true;
            SpireVersus.KillStreaksEnabled = true;
            SpireVersus.BGTypeOffset = 0.1f;
            SpireVersus.PlexMultiplierPerPlayer = 0.75f;

            FactionType initialJoinFaction = FactionType.CIR;
            SpireCoop = CreateSpireBattleMission("Spire Battle (Coop)", NetMatchStartTime, 
                0.675f, 1f, 5, false, Rank4EIfPool, 0.5f, 0.5f, 1f, initialJoinFaction, false);
            SpireCoop.Name = "Spire Battle (Co-op)";
            SpireCoop.NetData = new NetGameData(ScenarioType.BaseBattle, MultiplayerType.Coop, 4, FactionType.Runners);
            SpireCoop.AuxBaysActive = true;
            SpireCoop.KillStreaksEnabled = true;
            SpireCoop.BGTypeOffset = 0.1f;

            // The 6x6 bounds match the 6, 6 extent given to CreateRandomEnvironment below.
            MultiplayerTest = new Mission("Multiplayer Test", 0, 0, Level.CreateBounds(6, 6), FactionType.Runners) {
                DOChangeMaps = true,
                DOShuffleMaps = true,
                HullSelect = HullSelectType.Predetermined,
                IgnoreDifficulty = true,
                AuxBaysActive = true
            };

            // The test mission's NetData is hidden with a count of 1, like the lobby's.
            MultiplayerTest.NetData = new NetGameData(ScenarioType.Deathmatch, MultiplayerType.Coop, 1) {
                IsVisible = false,
            };
            
            // Spawns the local player as a spectator at the origin.
            Events.Add(new GEvent(null, new EventAction[]{
                new ASpawnLocalPlayer(new Vector2(0, 0), FactionType.Spectator, 0, 2f, 1f, false),
            }));

            // At time 0 the active camera moves to ClientManager.LocalShip.
            Events.Add(new GEvent(null, (byte)0, (byte)1, new TTime(0), new AGen(() =>
            {
                CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            }, false)));

            // At time 0 both CIR and Runners get a UniqueSpawnTimer of 1.
            Events.Add(new GEvent(null, (byte)0, (byte)1, 
                new TTime(0), new EventAction[]{
                
                new ASetSpawnTimer(new UniqueSpawnTimer(FactionType.CIR, 1f)),
                new ASetSpawnTimer(new UniqueSpawnTimer(FactionType.Runners, 1f))

            }));

            // Each player spawn triggers an invulnerability buff with duration float.MaxValue, so
            // it does not run out during play.
            Events.Add(new GEvent(null, (byte)0, (byte)0, 
                new TSpawn(ETargets.Players, 1), 
                
                new ABuff(ETargets.Players, float.MaxValue, 
                     BuffManager.E_Invulnerability)
            ));

            // The environment is generated over the same 6x6 area from time 0.
            CreateRandomEnvironment(Events, new TTime(0), 0, 0, 6, 6, 1, false);

            // Ten seconds in, one "escort" spawn on FriendlyFaction and one "wave" spawn on
            // EnemyFaction are created with identical parameters; both are capped at 12 entities
            // and have sage and veteran chances of 1.
            Events.Add(new GEvent(null, (byte)0, (byte)0,
                new TTime(10f), new EventAction[]{
                
                new ASpawnProceduralEntity("escort", null, Vector2.Zero, FriendlyFaction, 
                        true, (byte)1, 2, 1, 0.7f, 0.5f, 0.5f, 1, 12, 
                        250f, float.MinValue, 5, 5, null) { 
                             SageChance = 1f, VeteranChance = 1f, MaxEntityClamp = 12},

                new ASpawnProceduralEntity("wave", null, Vector2.Zero, EnemyFaction, 
                        true, (byte)1, 2, 1, 0.7f, 0.5f, 0.5f, 1, 12, 
                        250f, float.MinValue, 5, 5, null) { 
                             SageChance = 1f, VeteranChance = 1f, MaxEntityClamp = 12}
            }));

            // Mercury is passed to the factory as the fixed hull, which the Predetermined
            // selection below relies on.
            HullTemplateData Mercury = HullManager.DH(HullManager.F5_Mercury, "Teaser");
            MultiplayerTeaser = CreateWaveSurvivalMission("Multiplayer Teaser", false, 4, 4, 5, 5, maxWaves, Mercury);
            MultiplayerTeaser.HullSelect = HullSelectType.Predetermined;
            MultiplayerTeaser.NetData = new NetGameData(ScenarioType.Survival, MultiplayerType.Coop, 3, FactionType.Runners) {
                IsVisible = false,
            };
            MultiplayerTeaser.AuxBaysActive = true;
            MultiplayerTeaser.KillStreaksEnabled = true;

            // Replaces the hull bays with five templates, each tagged "Teaser" through
            // HullManager.DH.
            Events.Add(new GEvent(null, new EventAction[]{
                new AGen(() =>
                {
                    HullManager.SetBays(new HullTemplateData[]{
                        HullManager.DH(HullManager.F5_Mercury, "Teaser"), HullManager.DH(HullManager.A_Bulldog, "Teaser"), HullManager.DH(HullManager.C_Squid, "Teaser"),
                        HullManager.DH(HullManager.R_Ghostwing, "Teaser"), HullManager.DH(HullManager.G5_Ginclear, "Teaser")
                    });
                }, false)
            }));
        }

        /// <summary>
        /// The calls run in sequence: seeds load before events are cleared, maps are finalized
        /// before descriptions and legacy IDs are set, and the unlock backup is taken last, after
        /// pilot saves and campaign unlocks have been processed.
        /// </summary>
        public static void InitEnd()
        {
            {
                LoadSelectedSeeds();
                
                EventManager.ClearEvents(true);

                MapManager.FinalInit();

                SetMissionDescriptions();
                InitMissionIDsByLegacy();

                DoPilotSaveLogic();

                FindAllEquipmentAndHullsUnlockedInCampaign();

                CreateUnlockBackup();
            }
        }

        public static void CreateUnlockBackup()
        {
            // Maps each Mission through new Unlockable(i), so UnlockBackup holds one Unlockable
            // per mission present when it is called.
            UnlockBackup = Missions.Clone<Mission, Unlockable>(i => new Unlockable(i));
        }

        #endregion
    }
}
