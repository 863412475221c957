/*
 * Sets up mission state for a run, then fills the Litter Glitter Galaxy node with its missions.
 * InitStart prepares the map, empties the mission list, restarts the ID counter and loads seeds.
 * InitLitterGlitter then names the current node and calls each character's mission set in turn,
 * each storing the missions it builds in static fields of MissionManager.
 */
using System.Collections.Generic;
using CydeTia.Gameplay.Missions;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        public static void InitStart()
        {
            MapManager.Initialize();

            // Replacing the list and resetting MissionID to zero means a second call starts again
            // from an empty list and ID zero, not from the missions already made.
            Missions = new List<Mission>();
            MissionID = 0;

            LoadSeeds();
        }

        public static void InitLitterGlitter()
        {
            // This is set before any set is built, so every mission created below is made while
            // this is the current node name.
            CurrentMissionNodeName = "Litter Glitter Galaxy";

            InitMercuryMissions();
            InitChurchillMissions();
            InitLinkMissions();
            InitEliseMissions();
            InitEnkiduMissions();
            InitVexMissions();
            InitBodkinMissions();
        }

        // The Churchill, Link, Elise, Enkidu and Bodkin sets have no content of their own in the
        // project: each registers on the Litter Glitter node only the missions that progress,
        // achievements and the background overrides look up, in the form built by
        // CreateBasicMission.

        private static void InitChurchillMissions()
        {
            SpaceTrash = CreateBasicMission("Space Trash", 1);
            HereBeSnacks = CreateBasicMission("Here Be Snacks", 1);
            CruiserDefense = CreateBasicMission("Cruiser Defense", 1);
        }

        private static void InitLinkMissions()
        {
            LastManStanding = CreateBasicMission("Last Man Standing", 1);
            GarbageGrappling = CreateBasicMission("Garbage Grappling", 1);
        }

        private static void InitEliseMissions()
        {
            TheRatAndTheHawk = CreateBasicMission("The Rat and the Hawk", 1);
            Messenger = CreateBasicMission("Messenger", 1);
            ThreeLittlePigs = CreateBasicMission("Three Little Pigs", 1);
            RostrumTimeLevel = CreateBasicMission("Rostrum Time Level", 1);
            ItJustGotDramatic = CreateBasicMission("It Just Got Dramatic", 1);
            SpaceRace = CreateBasicMission("Space Race", 1);
        }

        private static void InitEnkiduMissions()
        {
            // The Enkidu and Bodkin sets pass 2 as the second argument, where the other sets shown
            // here pass 1.
            TurretDefense = CreateBasicMission("Turret Defense", 2);
        }

        private static void InitBodkinMissions()
        {
            Assassination = CreateBasicMission("Assassination", 2);
            TeethInTheDark = CreateBasicMission("Teeth in the Dark", 2);
            OnlyBrawnRemains = CreateBasicMission("Only Brawn Remains", 2);
            PerliteAndPals = CreateBasicMission("Perlite and Pals", 2);
            Regicide = CreateBasicMission("Regicide", 2);
        }
    }
}
