using System.Collections.Generic;
using CydeTia.Gameplay.Missions;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        public static void InitStart()
        {
            MapManager.Initialize();

            // Missions and MissionID are reset together, so a restart begins from an empty list
            // with the counter back at zero.
            Missions = new List<Mission>();
            MissionID = 0;

            LoadSeeds();
        }

        public static void InitLitterGlitter()
        {
            // Set before the Init calls, which may read the current node name.
            CurrentMissionNodeName = "Litter Glitter Galaxy";

            InitMercuryMissions();
            InitChurchillMissions();
            InitLinkMissions();
            InitEliseMissions();
            InitEnkiduMissions();
            InitVexMissions();
            InitBodkinMissions();
        }
    }
}
