using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        // The mission sets below have no content of their own in the project: each Init registers
        // only the missions that the map nodes, progress and achievements look up, in the plain
        // form built by CreateBasicMission.

        public static void InitTeclado()
        {
            CurrentMissionNodeName = "Teclado Galaxy";

            FringeBenefits = CreateBasicMission("Fringe Benefits", 2);
            Teclado500 = CreateBasicMission("Teclado 500", 2);
            TheOracleOfDvorak = CreateBasicMission("The Oracle of Dvorak", 2);
        }

        public static void InitChakravarthiCluster()
        {
            CurrentMissionNodeName = MapManager.ChackCluster;

            InTheThickOfIt = CreateBasicMission("In the Thick of It", 2);
            TravelInStyle = CreateBasicMission("Travel in Style", 2);
        }

        public static void InitExpressBanking()
        {
            CurrentMissionNodeName = "Hoopiter - R3";

            MakingADeposit = CreateBasicMission("Making a Deposit", 3);
            MakingAWithdrawal = CreateBasicMission("Making a Withdrawal", 3);
            ExpressBanking = CreateBasicMission("Express Banking", 3);
        }

        public static void InitFairstone()
        {
            CurrentMissionNodeName = "Fairstone - R4";

            Martyr = CreateBasicMission("Martyr", 4);
        }

        public static void InitAktel()
        {
            CurrentMissionNodeName = "Shaveranda - R4";

            MuckeesMuckstop = CreateBasicMission("Muckee's Muckstop", 4);
            Piracy = CreateBasicMission("Piracy", 4);
        }

        public static void InitNightona()
        {
            CurrentMissionNodeName = "Nightona - R4";

            Nightona5000 = CreateBasicMission("Nightona 5000", 4);
        }

        public static void InitValkaros()
        {
            // One mission at least on each node of the inner-ring chain, so each node can be
            // completed and the next one opens.
            CurrentMissionNodeName = MapManager.SixthRing;
            SixthClipway = CreateBasicMission("Sixth Clipway", 5);

            CurrentMissionNodeName = MapManager.FifthRing;
            Reunion = CreateBasicMission("Reunion", 5);

            CurrentMissionNodeName = MapManager.FourthRing;
            DeadCity = CreateBasicMission("Dead City", 5);

            CurrentMissionNodeName = MapManager.ThirdRing;
            DivineVengeance = CreateBasicMission("Divine Vengeance", 5);
            BreakOnThrough = CreateBasicMission("Break on Through", 5);

            CurrentMissionNodeName = "Atamdwell";
            SecondBastion = CreateBasicMission("Second Bastion", 5);
        }

        /// <summary>
        /// A mission in its plainest form: the player spawns at the centre of a two-by-one grid, a
        /// wave of three enemies of the given rank spawns to the east, and destroying the wave ends
        /// the mission. Running out of lives fails it.
        /// </summary>
        private static Mission CreateBasicMission(string name, byte rank)
        {
            columns = 2;
            rows = 1;
            Mission mission = new Mission(name, 0, 0, Level.CreateBounds(columns, rows), FactionType.Runners,
                validAutoEquip: e => e.GetUnlockRank() <= rank, hullSelect: HullSelectType.Free);

            Events.Add(new GEvent(null, new ASpawnLocalPlayer(Vector2.Zero, FriendlyFaction, 1, 2, 1, true)));
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new ATask("Destroy the enemy ships."),
                new ASpawnProceduralEntity("wave", null, new Vector2(1500, 0), EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 3, 200, 0, rank, rank)));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 3),
                new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host),
                new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            return mission;
        }
    }
}
