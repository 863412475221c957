/*
 * Builds mission event lists for an enemy capital and two asteroid belts by appending GEvent
 * entries to the caller's list; the helpers return nothing and never remove or reorder existing
 * entries. Every entry gets its own trigger.Clone() call, so the caller's trigger object itself is
 * never handed to any event. The capital helper takes all positions from the class's Boundaries
 * and gives combat structures to EnemyFaction, while the belt helpers compute their placement
 * arguments only from columns and rows. Entries go in a fixed order: structures, occupation, level
 * clutter, then optionally scanners, their setup and turrets.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Spawn.SuperEntity;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util.DataStructures;
using System;
using System.Collections.Generic;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Appends, in order, the large base, the arena, the occupation event, five clutter passes
        /// and, when createTurrets is true, the scanner and turret events. Boundaries is read at
        /// call time, so the layout follows whatever it holds when this method runs.
        /// turretPriority, 0.25 by default, is passed unchanged to every scanner and turret spawn,
        /// and it goes unused when createTurrets is false.
        /// </summary>
        private static void CreateKrueglerCapital(List<GEvent> Events, EventTrigger trigger, bool createTurrets = true, float turretPriority = 0.25f)
        {
            // The base sits at grid cell (1, 5) of Boundaries. It comes with a hangar, mega
            // turret, plex capacitor and scanner structure, and belongs to the pirates, the
            // mission's enemy faction, as do the scanners and turrets below.
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new ASpawnLargeBase(
                                    Level.GetGridCenter(Boundaries, 1, 5),
                                    0f,
                                    EnemyFaction,
                                    1f,
                                    UtilityStructureType.DroneBay,
                                    UtilityStructureType.MegaTurret,
                                    UtilityStructureType.PlexCapacitor,
                                    UtilityStructureType.Scanner)));                

            // The arena is placed with GetGridPoint at (8, 9), whereas the base uses
            // GetGridCenter. It belongs to FactionType.FreeLancers rather than EnemyFaction, like
            // every clutter pass below.
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new ACreateArena(Level.GetGridPoint(Boundaries, 8, 9),
                                                   false,
                                                   false,
                                                   false,
                                                   false,
                                                   "kruegler",
                                                   0f,
                                                   FactionType.FreeLancers,
                                                   1f,
                                                   "arena",
                                                   20,
                                                   40,
                                                   60,
                                                   12f,
                                                   false,
                                                   false)));

            // Added after the base and arena events, so it comes after both of them in Events. It
            // carries no position or faction of its own, only the SuperEntity target selector.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new AOccupy(ETargets.SuperEntity)));

            // There is one dictionary per clutter pass, five separate instances, so no two
            // AGenLevel actions share a dictionary object even where the contents match. The two
            // outskirts passes get trailerChance 0.75, the three slums passes get 0.5, and
            // tetherChance is 0 in every one.
            Dictionary<string, Object> purityData_1 = new Dictionary<string, Object>() { { "trailerChance", 0.75f }, { "tetherChance", 0f } };
            Dictionary<string, Object> purityData_2 = new Dictionary<string, Object>() { { "trailerChance", 0.75f }, { "tetherChance", 0f } };
            Dictionary<string, Object> purityData_3 = new Dictionary<string, Object>() { { "trailerChance", 0.5f }, { "tetherChance", 0f } };
            Dictionary<string, Object> purityData_4 = new Dictionary<string, Object>() { { "trailerChance", 0.5f }, { "tetherChance", 0f } };
            Dictionary<string, Object> purityData_5 = new Dictionary<string, Object>() { { "trailerChance", 0.5f }, { "tetherChance", 0f } };

            /*
             * Top nearby scattered clutter
             */
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new AGenLevel(
                                                 "outskirts",
                                                 0f,
                                                 0,
                                                 3,
                                                 7,
                                                 2,
                                                 new VoidDelegate(HullManager.LoadAndInitTrailers),
                                                 Level.GetTrailerOutskirt,
                                                 Level.TrailerAttachLogic,
                                                 null,
                                                 purityData_1,
                                                 true,
                                                 FactionType.FreeLancers,
                                                 1,
                                                 0f)));

            // Identical to the outskirts pass above except for its third ushort (6 instead of 3),
            // its own dictionary and a null load delegate. As a result, only the first outskirts
            // pass calls HullManager.LoadAndInitTrailers.
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new AGenLevel(
                                                 "outskirts",
                                                 0f,
                                                 0,
                                                 6,
                                                 7,
                                                 2,
                                                 null,
                                                 Level.GetTrailerOutskirt,
                                                 Level.TrailerAttachLogic,
                                                 null,
                                                 purityData_2,
                                                 true,
                                                 FactionType.FreeLancers,
                                                 1,
                                                 0f)));

            /*
             * Central gate clutter and capital perimeter
             */
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new AGenLevel(
                                                 "slums",
                                                 0f,
                                                 0,
                                                 0,
                                                 7,
                                                 3,
                                                 new VoidDelegate(HullManager.LoadAndInitTrashPieces),
                                                 Level.GetTrailerSlum,
                                                 Level.TrailerAttachLogic,
                                                 null,
                                                 purityData_3,
                                                 true,
                                                 FactionType.FreeLancers,
                                                 1,
                                                 0f)));

            // The second slums pass gets its own purityData_4. Like the other two slums passes, it
            // passes HullManager.LoadAndInitTrashPieces as its load delegate, so that loader is
            // handed over three times across the slums passes rather than once.
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new AGenLevel(
                                                 "slums",
                                                 0f,
                                                 0,
                                                 8,
                                                 10,
                                                 4,
                                                 new VoidDelegate(HullManager.LoadAndInitTrashPieces),
                                                 Level.GetTrailerSlum,
                                                 Level.TrailerAttachLogic,
                                                 null,
                                                 purityData_4,
                                                 true,
                                                 FactionType.FreeLancers,
                                                 1,
                                                 0f)));
            /*
             * Bottom nearby scattered clutter
             */
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new AGenLevel(
                                                 "slums",
                                                 0f,
                                                 9,
                                                 0,
                                                 1,
                                                 12,
                                                 new VoidDelegate(HullManager.LoadAndInitTrashPieces),
                                                 Level.GetTrailerSlum,
                                                 Level.TrailerAttachLogic,
                                                 null,
                                                 purityData_5,
                                                 true,
                                                 FactionType.FreeLancers,
                                                 1,
                                                 0f)));

            // When this is false, none of the scanner spawns, turret spawns or the scanner setup
            // event are added. The base, arena, occupation and clutter events above are already in
            // Events either way.
            if (createTurrets)
            {
                #region E & W

                // Walks yp downward from Top - 2500 in steps of 5000 while it stays at or above
                // Bottom + 10000. If Top - 2500 is already below that bound, nothing is added.
                // Example with Top 30000 and Bottom 0: yp is 27500, 22500, 17500 and 12500, giving
                // four events. The float counter steps exactly while the coordinates stay below
                // 2^24 in magnitude.
                for (float yp = Boundaries.Top - 2500f; yp >= Boundaries.Bottom + 10000f; yp -= 5000f)
                {
                    // Each iteration adds one event holding two scanner spawns, at x = Right -
                    // 2500 and x = Right - 7500 with the same yp. Both spawns therefore sit under
                    // the same trigger clone.
                    Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new EventAction[]
                                  {
                                    new ASpawnTemplateEntity(
                                    "scanner",
                                    null,
                                    new Vector2(Boundaries.Right - 2500f, yp),
                                    EnemyFaction,
                                    true,
                                    1,
                                    turretPriority,
                                    1f,
                                    0f,
                                    0.5f,
                                    0.5f,
                                    1f,
                                    1,
                                    0f,
                                    0f,
                                    null,
                                    HullManager.DH(
                                        HullManager.T_Vortop,
                                        "Scanner")),
                                   new ASpawnTemplateEntity(
                                    "scanner",
                                    null,
                                    new Vector2(Boundaries.Right - 7500f, yp),
                                    EnemyFaction,
                                    true,
                                    1,
                                    turretPriority,
                                    1f,
                                    0f,
                                    0.5f,
                                    0.5f,
                                    1f,
                                    1,
                                    0f,
                                    0f,
                                    null,
                                    HullManager.DH(
                                        HullManager.T_Vortop,
                                        "Scanner")) }));
                }

                // Fills the column between the two above, x = Right - 5000, at half the spacing
                // and starting at Top itself rather than Top - 2500. With Top 30000 and Bottom 0,
                // yp runs 30000, 27500 and so on down to 10000, which gives nine single-scanner
                // events.
                for (float yp = Boundaries.Top; yp >= Boundaries.Bottom + 10000f; yp -= 2500f)
                {
                    Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                                          new ASpawnTemplateEntity(      
                                            "scanner",                       
                                            null,
                                            new Vector2(Boundaries.Right - 5000f, yp),
                                            EnemyFaction,
                                            true,
                                            1,
                                            turretPriority,
                                            1f,
                                            0f,
                                            0.5f,
                                            0.5f,
                                            1f,
                                            1,
                                            0f,
                                            0f,
                                            null,
                                            HullManager.DH(
                                                           HullManager.T_Vortop,
                                                           "Scanner"))));
                }

                #endregion

                /*
                 * And the scanners
                 */

                Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                                      new ATGen(ETargets.Scanner, delegate(Entity e)
                                      {
                                          // This delegate runs for each entity matched by
                                          // ETargets.Scanner. The setup event is added after every
                                          // scanner spawn event above, and its ABuff gives the
                                          // same targets State_Adrift and
                                          // Gen_ScannerBuoyRotateSlow, with float.MaxValue as its
                                          // second argument.
                                          e.RandomRotate();
                                          // Called after RandomRotate, so the random rotation has
                                          // already been applied when the scanner buoy cone
                                          // ability is forced. The call uses the fixed arguments
                                          // 1, 0 and false.
                                          e.ForceAbilityActivation(
                                            AbilityManager.S_MN_ScannerBuoyCone.ID,
                                            1f,
                                            0f,
                                            false);
                                          // Overwrites whatever name each matched entity had, so
                                          // every scanner this event reaches ends up with the name
                                          // Scanner.
                                          e.Name = "Scanner";
                                      }, false),
                                      new ABuff(ETargets.Scanner, float.MaxValue, BuffManager.State_Adrift, BuffManager.Gen_ScannerBuoyRotateSlow)));


                #region S & N

                // Reuses the Top/Bottom bounds and the 5000 step of the first scanner loop but
                // starts at Top, and xp is used as the y coordinate of each spawn. With Top 30000
                // and Bottom 0, xp is 30000, 25000, 20000, 15000 and 10000, giving five events and
                // ten turrets.
                for (float xp = Boundaries.Top; xp >= Boundaries.Bottom + 10000f; xp -= 5000f)
                {
                    // Places two Rocky turrets per event at x = Right - 2500 and x = Right - 7500,
                    // the same x offsets as the first scanner loop. Unlike the scanner spawns, the
                    // ninth argument of each turret spawn is 0.5 rather than 0.
                    Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new EventAction[]
                                  {
                                    new ASpawnTemplateEntity(
                                    "turret",
                                    null,
                                    new Vector2(Boundaries.Right - 2500f, xp),
                                    EnemyFaction,
                                    true,
                                    1,
                                    turretPriority,
                                    1f,
                                    0.5f,
                                    0.5f,
                                    0.5f,
                                    1f,
                                    1,
                                    0f,
                                    0f,
                                    null,
                                    HullManager.DH(
                                        HullManager.T_Turret,
                                        "Rocky")),
                                   new ASpawnTemplateEntity(
                                    "turret",
                                    null,
                                    new Vector2(Boundaries.Right - 7500f, xp),
                                    EnemyFaction,
                                    true,
                                    1,
                                    turretPriority,
                                    1f,
                                    0.5f,
                                    0.5f,
                                    0.5f,
                                    1f,
                                    1,
                                    0f,
                                    0f,
                                    null,
                                    HullManager.DH(
                                        HullManager.T_Turret,
                                        "Rocky")) }));
                }

                // Here the counter is an x coordinate and both bounds depend only on Right, so the
                // loop runs four times, at Right - 10000, -12500, -15000 and -17500, for any Right
                // whose float steps are exact. Its body is the single unbraced Events.Add. Each
                // pass adds turrets at y = Top - 12500 and y = Top - 15000, for eight turrets in a
                // four-by-two block.
                for (float xp = Boundaries.Right - 10000f;
                     xp >= Boundaries.Right - 17500f; xp -= 2500f)
                Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new EventAction[] 
                                  {
                                    new ASpawnTemplateEntity(
                                    "turret",
                                    null,
                                    new Vector2(xp, Boundaries.Top - 12500f),
                                    EnemyFaction,
                                    true,
                                    1,
                                    turretPriority,
                                    1f,
                                    0.5f,
                                    0.5f,
                                    0.5f,
                                    1f,
                                    1,
                                    0f,
                                    0f,
                                    null,
                                    HullManager.DH(
                                        HullManager.T_Turret,
                                        "Rocky")),
                                   new ASpawnTemplateEntity(
                                    "turret",
                                    null,
                                    new Vector2(xp, Boundaries.Top - 15000f),
                                    EnemyFaction,
                                    true,
                                    1,
                                    turretPriority,
                                    1f,
                                    0.5f,
                                    0.5f,
                                    0.5f,
                                    1f,
                                    1,
                                    0f,
                                    0f,
                                    null,
                                    HullManager.DH(
                                        HullManager.T_Turret,
                                        "Rocky"))
                }));

                #endregion
            }
        }

        /// <summary>
        /// Appends three events: a thorna pass given columns - 2, 1, 1 and 1; an asteroidLevel pass
        /// given 0, 0, columns and rows; and one event with medium and small asteroid objects aimed
        /// at ETargets.AsteroidLevelPiece. Boundaries and EnemyFaction are never read here, and
        /// every generated piece is assigned to FreeLancers.
        /// </summary>
        private static void CreateThornaBelt(List<GEvent> Events, EventTrigger trigger, ushort columns, ushort rows)
        {
            // columns is promoted to int before the subtraction, so columns 10 gives 8. A columns
            // value below 2 gives -1 or -2, which the unchecked ushort cast turns into 65535 or
            // 65534.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                                  new AGenLevel("thorna",
                                                0f,
                                                (ushort)(columns - 2), 1, 1, 1,
                                                new VoidDelegate(delegate()
                                                {
                                                    // This local only names the fourth flag passed
                                                    // below, and its value is fixed at true.
                                                    bool boulderSpawned = true;

                                                    // Wrapped in a VoidDelegate, so this call runs
                                                    // whenever AGenLevel invokes the delegate, not while
                                                    // this method is building the event.
                                                    HullManager.LoadAndInitAsteroidPieces(true, false, false, boulderSpawned, false, false);
                                                }),
                                                Level.GetThornaMain,
                                                Level.GenericAsteroidAttachLogic,
                                                null,
                                                null,
                                                false,
                                                FactionType.FreeLancers,
                                                1,
                                                0f)));

            // Has a null load delegate and takes its pieces from
            // Level.GetUninhabitedAsteroidPiece. Its boolean argument is true, whereas the thorna
            // pass passes false.
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new AGenLevel("asteroidLevel",
                                                0f,
                                                0, 0, columns, rows,
                                                null,
                                                Level.GetUninhabitedAsteroidPiece,
                                                Level.GenericAsteroidAttachLogic,
                                                null,
                                                null,
                                                true,
                                                FactionType.FreeLancers,
                                                1,
                                                0f)));

            // Both AWObject actions share one event and one trigger clone and differ only in their
            // WObjectData size. Each passes Vector2.Zero followed by 1250, 0 and 1.
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new AWObject("asteroid", ETargets.AsteroidLevelPiece,
                                               Vector2.Zero, WObjectData.MediumAsteroid, 1250, 0, 1),
                                  new AWObject("asteroid", ETargets.AsteroidLevelPiece,
                                               Vector2.Zero, WObjectData.SmallAsteroid, 1250, 0, 1)));
        }

        /// <summary>
        /// Appends three passes: sparse and dense, each given columns / 2, and a topa pass at
        /// (columns - 1, rows - 1). Integer division truncates, so columns 9 gives 4 for both
        /// halves, which add up to 8 rather than 9.
        /// </summary>
        private static void CreateTopaBelt(List<GEvent> Events, EventTrigger trigger, ushort columns, ushort rows)
        {
            // This is the only pass in this method with a load delegate. Its flags are false,
            // true, true, false, false, true, while the thorna belt passes true, false, false,
            // true, false, false.
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new AGenLevel("sparse",
                                                0f,
                                                0, 0, (ushort)(columns / 2), rows,
                                                new VoidDelegate(delegate()
                                                {
                                                    HullManager.LoadAndInitAsteroidPieces(false, true, true, false, false, true);
                                                }),
                                                Level.GetSparseAsteroidPiece,
                                                Level.GenericAsteroidAttachLogic,
                                                null,
                                                null,
                                                true,
                                                FactionType.FreeLancers,
                                                1,
                                                0f)));

            // columns - 1 and rows - 1 are computed as int and cast unchecked, so either parameter
            // at 0 becomes 65535. Example: columns 10 and rows 6 give 9 and 5. Its boolean
            // argument is false, as with the thorna pass.
            Events.Add(new GEvent(null, 0, 1,
                                      trigger.Clone(),
                                      new AGenLevel("topa",
                                                    0f,
                                                    (ushort)(columns - 1), (ushort)(rows - 1), 1, 1,
                                                    null,
                                                    Level.GetTopa,
                                                    Level.GenericAsteroidAttachLogic,
                                                    null,
                                                    null,
                                                    false,
                                                    FactionType.FreeLancers,
                                                    1,
                                                    0f)));

            // Starts at columns / 2, the same value the sparse pass receives as its third ushort;
            // with columns 10 both are 5, and both passes receive rows unchanged. Pieces come from
            // Level.GetInhabitedAsteroidPiece instead of GetSparseAsteroidPiece.
            Events.Add(new GEvent(null, 0, 1,
                                  trigger.Clone(),
                                  new AGenLevel("dense",
                                                0f,
                                                (ushort)(columns / 2), 0, (ushort)(columns / 2), rows,
                                                null,
                                                Level.GetInhabitedAsteroidPiece,
                                                Level.GenericAsteroidAttachLogic,
                                                null,
                                                null,
                                                true,
                                                FactionType.FreeLancers,
                                                1,
                                                0f)));
        }
    }
}
