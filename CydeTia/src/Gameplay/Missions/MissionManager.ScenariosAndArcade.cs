/*
 * Builds the scenario and arcade missions through MissionManager's factory methods and stores each
 * in a static MissionManager field. Each method first sets CurrentMissionNodeName, then creates
 * its missions in order, adjusting some properties on the returned objects. The arcade setup also
 * adds events to the shared Events list right after the missions they refer to.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Factions;

namespace CydeTia.Gameplay.Missions {
    public static partial class MissionManager {
        public static void InitScenarios() {
            // Set before any mission is created here, so every Create call below runs with this
            // node name in place.
            MissionManager.CurrentMissionNodeName = "Scenarios";

            MissionManager.MOBASolo = MissionManager.CreateMOBAMission("MOBA Mode", true, false);
            // Name is assigned after creation, replacing whatever name the factory set.
            MissionManager.MOBASolo.Name = "Space Defense League";
            MissionManager.MOBASolo.AuxBaysActive = true;
            MissionManager.MOBASolo.KillStreaksEnabled = true;

            MissionManager.ZombieSurvival = MissionManager.CreateZombieSurvival("Zombie Survival", true, 3f);

            MissionManager.Deathmatch = MissionManager.CreateDeathMatch("Deathmatch", true, 3f, 5);

            ushort foes = 2;
            ushort frens = 2;

            // foes and frens are both 2 and are passed as the last two arguments.
            MissionManager.GladiatorMode = MissionManager.CreateGladiatorMission(
                "Gladiator Mode", true, 3.0f, 16, 120, 10, foes, frens);
            MissionManager.GladiatorMode.KillStreaksEnabled = true;
            MissionManager.GladiatorMode.BGTypeOffset = 0.1f;

            // The last argument is null, and this scenario's properties are set on the returned
            // object.
            MissionManager.WaveMode = MissionManager.CreateWaveSurvivalMission("Wave Mode", true, 2, 2, 5, 5, 3f, null);
            MissionManager.WaveMode.KillStreaksEnabled = true;
            MissionManager.WaveMode.BGTypeOffset = 0.1f;

            MissionManager.BaseVBase = MissionManager.CreateSpireBattleMission("Spire Battle",
                3f, 0.675f, 1f, 5, true, MissionManager.Rank4EIfPool, 0.5f, 0.5f, 1f, FactionType.CIR, false);
            MissionManager.BaseVBase.AuxBaysActive = true;
            MissionManager.BaseVBase.KillStreaksEnabled = true;
            MissionManager.BaseVBase.BGTypeOffset = 0.1f;
        }

        public static void InitSubrostrumArcade() {
            MissionManager.CurrentMissionNodeName = "Rostrum Arcade";

            bool reqPlayers1 = true;
            // The mission runs from TTime(0) until the "particlesCleared" event; 6f*10f passes 60.
            MissionManager.RostrumBreakMission = MissionManager.CreateBreakMission("Break",
                new TTime(0), new TEventF("particlesCleared"),
                1850,
                1260f,
                10f, 3, 3, 6f*10f, 5f, reqPlayers1);

            bool reqPlayers2 = true;

            MissionManager.RostrumAsteroidMission = MissionManager.CreateSubatomicSplicerMission(
                "Subatomic Splicer", 6, reqPlayers2);

            bool reqPlayers5 = true;
            MissionManager.RostrumSageSurge = MissionManager.CreateSageSurgeMission(
                "Sage Surge", new TTime(3), 650, 275, 200, 90, 1500, 3000, 5, 1500, 12, 3000, reqPlayers5);
            // Added after Sage Surge is created: on the "win" event, after a 5 second delay, it
            // runs an AMissionEnd for FriendlyFaction.
            MissionManager.Events.Add(new GEvent(null, 0, 1, new TEventF("win"),
                new AMissionEnd(MissionManager.FriendlyFaction, null, null, true)) { TriggerDelay = 5f });

            MissionManager.RostrumParticleCommand = MissionManager.CreateParticleCommandMission("Rostrum Particle Command",
                new TTime(0), new TEventF("end"), true);
            MissionManager.RostrumParticleCommand.Name = "Particle Command";
            // This event is named "end", the same name as the TEventF("end") given to Particle
            // Command; it fires 7 seconds after "win" and has no actions.
            MissionManager.Events.Add(new GEvent("end", 0, 1, new TEventF("win"),
                new EventAction[0]) { TriggerDelay = 7f });

            {
                // The braces keep reqPlayers local to this creation.
                bool reqPlayers = true;
                MissionManager.RostrumLightsOut = MissionManager.CreateRostrumLightsOutMission("Lights On",
                    5, true, 4, reqPlayers);
            }
        }
    }
}
