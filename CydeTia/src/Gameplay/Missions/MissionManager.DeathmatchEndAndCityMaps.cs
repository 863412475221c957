/*
 * Builds the deathmatch time-out message and queues the one-shot events that lay out two city
 * maps. GetDMTimeEndString reads the manned highest-kill target set and phrases either a single
 * winner or a tie. Each map builder appends GEvents to the caller's list, and every event gets its
 * own clone of the passed trigger rather than sharing one instance.
 */
using System.Collections.Generic;

using ExitGames.Client.Photon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;

namespace CydeTia.Gameplay.Missions {
    public static partial class MissionManager {
        #region MISSION-SPECIFIC METHODS
        /// <summary>
        /// Returns the single-winner sentence when exactly one target is found; every other count,
        /// zero included, takes the tie path below.
        /// </summary>
        static string GetDMTimeEndString() {
            // One Target
            if (ETargets.MannedHighestKills.GetTargets(false).Count == 1) {
                // The kill count and the name both come from the first valid target.
                return 
                    "Time has run out. " + 
                    "Maximum kills of [" + ETargets.MannedHighestKills.GetFirstValidTarget(false).KillCount + "] achieved by [" + ETargets.MannedHighestKills.GetFirstValidTarget(false).GetInMessageName() + "].";
            }

            // Multiple Targets
            string end = "Time has run out. [";

            // Joins the tied names in list order, with ", and " before the last name. Three names
            // A, B, C give "A, B, and C"; two names give "A, and B"; one name gives just "A".
            for (int i = 0; i < ETargets.MannedHighestKills.TargetUIDs.Count; i++) {
                // Names are resolved by looking each target UID up in ClientManager.EByID.
                end += ClientManager.EByID[ETargets.MannedHighestKills.TargetUIDs[i]].GetInMessageName();

                if (i == ETargets.MannedHighestKills.TargetUIDs.Count - 2) {
                    end += ", and ";
                }
                else if (i != ETargets.MannedHighestKills.TargetUIDs.Count - 1) {
                    end += ", ";
                }
            }

            // One kill count, read from the first valid target, stands for the whole tie.
            end += "] tied for first with [" + ETargets.MannedHighestKills.GetFirstValidTarget(false).KillCount + "] kills.";
            return end;
        }

        /// <summary>
        /// Places the city to the right of a trench strip. The city starts at column trenchColumns
        /// and spans columns - trenchColumns, while the trench run starts at the left boundary
        /// along +X with length (trenchColumns + 1) * 2500. For trenchColumns = 2 and columns = 10,
        /// the trench is 7500 long and the city is 8 columns wide from column 2. If trenchColumns
        /// exceeds columns, the ushort subtraction wraps to a very large width.
        /// </summary>
        static void CreateFourthRingReserve(List<GEvent> Events, EventTrigger trigger, ushort columns, ushort rows, ushort trenchColumns) {
            // Generate City
            Events.Add(new GEvent(null,
                0,
                1,
                trigger.Clone(),
                CreateCityAction(trenchColumns, 0, (ushort)(columns - trenchColumns), rows, 1.0f, 1f, 1f, 1f, 0.0f, 0.1f, 0.25f, "city", null, null, null, false))
            );

            // Trench and Trash
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                new ACreateTrenchRun(new Vector2(Boundaries.Left, 0), Vector2.UnitX, (trenchColumns + 1) * 2500, 0.0f, 5f, 4.5f, FactionType.Runners),
                new ABuff(ETargets.TrenchPiece, float.MaxValue, BuffManager.State_Disable))
            );

            // The trash-loading AGen is listed ahead of the two AWObject actions in the same
            // event, which place 6 to 9 space tumblers and 3 to 6 compacted-trash objects on
            // trench pieces. The earlier event gives those trench pieces a float.MaxValue-length
            // disable buff.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new AGen(() => {
                HullManager.LoadAndInitTrashPieces();
            }, false),
                new AWObject("node", ETargets.TrenchPiece, Vector2.Zero, WObjectData.SpaceTumbler, 750f, 6, 9),
                new AWObject("node", ETargets.TrenchPiece, Vector2.Zero, WObjectData.CompactedTrash, 750f, 3, 6)));
        }

        /// <summary>
        /// Uses fixed grid coordinates for everything except the last event, which fills the full
        /// columns by rows grid with outskirt trailers and then scales entity lighting by 0.175.
        /// </summary>
        static void CreateSkwellBurgerHQ(List<GEvent> Events, EventTrigger trigger, ushort columns, ushort rows) {
            // Set metro occupation rects
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                new AOccupy(Level.GetGridRect(Boundaries, 4, 1, 0, 4)),
                new AOccupy(Level.GetGridRect(Boundaries, 7, 1, 0, 4)),
                new AOccupy(Level.GetGridRect(Boundaries, 10, 1, 0, 4)))
            );

            // Lays out two city strips at rows 2 and 0, each 11 columns wide from column 2, with
            // different shin and wall sets. Both pass true as the last argument, unlike the
            // reserve map.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                CreateCityAction(2, 2, 11, 2, 1.0f, 1f, 1f, 1f, 0.0f, 0.1f, 0.25f, "city", "shin_sixR", "wall_sixR", null, true),
                CreateCityAction(2, 0, 11, 2, 1.0f, 1f, 1f, 1f, 0.0f, 0.1f, 0.25f, "city", "shin_skwell", "wall_skwell", null, true),
                new AGen(() => {
                    // Traffic towers are placed every three columns (2, 5, 8, 11). The occupy
                    // rects from the previous event use columns 4, 7 and 10.
                    Level.CreateTrafficTowers(FactionType.FreeLancers, 2, 2, 0, 4, 2, 1f);
                    Level.CreateTrafficTowers(FactionType.FreeLancers, 5, 2, 0, 4, 2, 1f);
                    Level.CreateTrafficTowers(FactionType.FreeLancers, 8, 2, 0, 4, 2, 1f);
                    Level.CreateTrafficTowers(FactionType.FreeLancers, 11, 2, 0, 4, 2, 1f);
                }, false))
            );

            // Seven single-cell store plots are created: "7r" stores at row 4 (columns 4, 7, 10)
            // and row 2 (columns 13, 1), and "skwellBurger" at row 1 (columns 13, 1). All set
            // trailerChance to 0.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                new AGenLevel(null, 0.0f, 4, 4, 1, 1, new VoidDelegate(() => {
                    // Only the first AGenLevel carries a load delegate; the other six pass null.
                    HullManager.LoadAndInitTrailers();
                    // These two store names match the "store" values given to the AGenLevel
                    // actions in this event.
                    HullManager.LoadStores("skwellBurger", "7r");
                }), Level.GetTrailerStore, Level.TrailerAttachLogic, null, new Dictionary<string,object>() { { "store", "7r" }, { "trailerChance", 0.0f } }, true, FactionType.FreeLancers),
                new AGenLevel(null, 0.0f, 7, 4, 1, 1, null, Level.GetTrailerStore, Level.TrailerAttachLogic, null, new Dictionary<string,object>() { { "store", "7r" }, { "trailerChance", 0.0f } }, true, FactionType.FreeLancers),
                new AGenLevel(null, 0.0f, 10, 4, 1, 1, null, Level.GetTrailerStore, Level.TrailerAttachLogic, null, new Dictionary<string,object>() { { "store", "7r" }, { "trailerChance", 0.0f } }, true, FactionType.FreeLancers),
                new AGenLevel(null, 0.0f, 13, 2, 1, 1, null, Level.GetTrailerStore, Level.TrailerAttachLogic, null, new Dictionary<string,object>() { { "store", "7r" }, { "trailerChance", 0.0f } }, true, FactionType.FreeLancers),
                new AGenLevel(null, 0.0f, 1, 2, 1, 1, null, Level.GetTrailerStore, Level.TrailerAttachLogic, null, new Dictionary<string,object>() { { "store", "7r" }, { "trailerChance", 0.0f } }, true, FactionType.FreeLancers),
                new AGenLevel(null, 0.0f, 13, 1, 1, 1, null, Level.GetTrailerStore, Level.TrailerAttachLogic, null, new Dictionary<string,object>() { { "store", "skwellBurger" }, { "trailerChance", 0.0f } }, true, FactionType.FreeLancers),
                new AGenLevel(null, 0.0f, 1, 1, 1, 1, null, Level.GetTrailerStore, Level.TrailerAttachLogic, null, new Dictionary<string,object>() { { "store", "skwellBurger" }, { "trailerChance", 0.0f } }, true, FactionType.FreeLancers))
            );

            // Change Level
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                new AGenLevel(null, 0.0f, 0, 0, columns, rows, null, Level.GetTrailerOutskirt, Level.TrailerAttachLogic, null, null, true, FactionType.FreeLancers),
                new AGen(() => { SatelliteManager.MultiplyEntityLighting(0.175f); }, false))
            );
        }
        #endregion
    }
}
