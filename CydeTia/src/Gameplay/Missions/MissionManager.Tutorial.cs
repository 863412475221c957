/*
 * Scripts the whole tutorial as GEvent entries appended to Events in one pass, before any of them
 * runs. A 4-by-20 grid is split into four column sections: trash field, Mercury, Ghost and Strata.
 * Time-zero events build the levels, placeholders, scanners, city and tower up front. ABound
 * actions then widen or narrow the playable rectangle as the player moves between sections.
 * Progress passes from step to step through shared strings: a chat's Name or a named GEvent
 * becomes the trigger of a later event. Mission state such as ValidAbilityCheck, MapEnabled and
 * AICommandsEnabled is rewritten by later steps, so whichever step ran last decides what the
 * player may do.
 */
#region Using

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Spawns;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.GUI;
using CydeTia.GUI.DialogueSystem;
using CydeTia.GUI.DialogueSystem.SpecificPersonas;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

#endregion

namespace CydeTia.Gameplay.Missions
{
    /// <summary>
    ///     Handles the database of missions the player has access to and their statuses.
    /// </summary>
    public static partial class MissionManager
    {
        #region DEVMISSIONS

        /// <summary>
        /// Builds the whole tutorial as a list of events added to Events. Most steps are chained by
        /// string names: a chat's Name and a later TChatF with the same string, or a GEvent name
        /// and a later TEventF. Renaming either side of a pair breaks the chain and stalls the
        /// tutorial at that step.
        /// </summary>
        public static void InitDEVMissions()
        {
            // Declared here but assigned only after the Tutorial mission is constructed, because
            // their values depend on its Boundaries. The MoveAndOrient lambdas below capture these
            // locals. Each is assigned exactly once before any event can run, so those lambdas
            // always see the final world positions.
            Vector2 mercuryPosition;
            // Used both for spawning the Ghost placeholder and for moving the player after the
            // hull switch. Because both read this one value, the player always lands exactly where
            // the placeholder stood.
            Vector2 ghostPosition;
            // Shared in the same way by the Strata placeholder spawn and by the MoveAndOrient call
            // after the Strata switch.
            Vector2 strataPosition;

            // Assigned first, ahead of building the Tutorial mission and its events.
            CurrentMissionNodeName = MapManager.Hidden;

            // The grid is 4 rows by 20 columns. The column widths below must fit inside these 20
            // columns, and the last section takes whatever columns are left.
            rows = 4;
            // These are not locals of this method, so the 4 and 20 set here remain after it
            // returns. Level.CreateBounds, every GetGridRect call and the strataWidth arithmetic
            // all read them. Changing either value reshapes the outer bounds and every section
            // together.
            columns = 20;

            // Serves two roles: the column count of the trash field and the first column index of
            // the Mercury section. It also scales mercuryPosition and the wave spawn point, so
            // changing it shifts everything to the east.
            ushort asteroidWidth = 5;
            // Width of the Mercury section. It is passed as the width of the asteroid level and of
            // the Mercury-stage bound. Halved, it centres the wave spawn: 5 + 3 * 0.5 = 6.5
            // columns.
            ushort tutorialMercuryWidth = 3;
            // The layout runs left to right: asteroid field, then the Mercury section, then the
            // Ghost section, then the Strata section. With these widths, mercuryEnd = 3 + 5 = 8.
            ushort mercuryEnd = (ushort) (tutorialMercuryWidth + asteroidWidth);
            // ghostColumn = 8 + 1 = 9, so the Ghost section starts one column after mercuryEnd.
            ushort ghostColumn = (ushort) (mercuryEnd + 1);
            // Width of the Ghost section, passed to the trailer level and to the Ghost-stage
            // bound. With these numbers the Mercury section is columns 5 to 7 and the Ghost
            // section is 9 to 12. No level generator in this method covers column 8 or column 13.
            ushort ghostWidth = 4;
            // ghostEnd = 9 + 4 = 13.
            ushort ghostEnd = (ushort) (ghostColumn + ghostWidth);
            // strataColumn = 13 + 1 = 14.
            ushort strataColumn = (ushort) (ghostEnd + 1);
            // strataWidth = 20 - 14 = 6. This is the remainder of the grid, so it shrinks or grows
            // when columns or the earlier widths change. If the earlier widths reach 20, the
            // ushort subtraction wraps around instead of going negative.
            ushort strataWidth = (ushort) (columns - strataColumn);
            // The mission's bounds come from the same columns and rows values used for every grid
            // rectangle below, so the sections and the outer bounds stay consistent.
            Tutorial = new Mission("Tutorial",
                                   0,
                                   0,
                                   Level.CreateBounds(columns, rows),
                                   FactionType.Runners,
                                   null,
                                   250,
                                   false,
                                   true,
                                   false,
                                   null,
                                   true,
                                   Rank1E,
                                   HullSelectType.Limited,
                                   null,
                                   null,
                                   null,
                                   false,
                                   true,
                                   Alignment.Center,
                                   1f)
                           {
                               BGTypeOffset = 1f
                           };
            // Read after the Mission constructor has set Boundaries to the Tutorial's (before it they
            // are the previously made mission's). Each column is treated as 2500 units wide. The
            // Mercury sits at the start of its section, right after the asteroid field:
            // Left + 5 * 2500 = Left + 12500.
            mercuryPosition = new Vector2(Boundaries.Left + asteroidWidth*2500, 0);
            // Left + 9 * 2500 = Left + 22500, the first column of the Ghost section.
            ghostPosition = new Vector2(Boundaries.Left + ghostColumn*2500, 0);
            // Left + 14 * 2500 = Left + 35000, the first column of the Strata section.
            strataPosition = new Vector2(Boundaries.Left + strataColumn*2500, 0);

            // Runs at time zero: dims entity lighting and points the camera at the local ship.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new AGen(() =>
                                               {
                                                   // Runs inside a lambda, so the lighting changes when
                                                   // the action executes rather than while the script
                                                   // is being built. Nothing later in this method
                                                   // scales the lighting back up.
                                                   SatelliteManager
                                                       .MultiplyEntityLighting(0.2f);
                                               }, false),
                                  new AGen(() =>
                                               {
                                                   // ClientManager.LocalShip is read only when the
                                                   // action runs, because the read sits inside the
                                                   // lambda. The local player is itself spawned by an
                                                   // event queued further down, not while this method
                                                   // runs.
                                                   CameraManager.ActiveCamera
                                                       .MoveTo(ClientManager
                                                                   .LocalShip);
                                               }, false)));
            // Sets the friendly faction's spawn timer to a UniqueSpawnTimer with a value of 3.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new ASetSpawnTimer(new UniqueSpawnTimer(FriendlyFaction, 3f))));

            // The trash field covers columns 0 through asteroidWidth - 1. World objects are
            // scattered on its pieces. The first playable bound is columns 0..3, which keeps the
            // player in the trash area until the map step widens it.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new ACreateTrashLevel(Level.GetGridRect(Boundaries,
                                                                          0,
                                                                          (ushort) (asteroidWidth - 1),
                                                                          0,
                                                                          rows)),
                                  new AWObject(null, ETargets.TrashLevelPiece, Vector2.Zero, WObjectData.CompactedTrash, 1250, 0, 1),
                                  new AWObject(null, ETargets.TrashLevelPiece, Vector2.Zero, WObjectData.SpaceTumbler, 1250, 0, 2),
                                  new AWObject(null, ETargets.TrashLevelPiece, Vector2.Zero, WObjectData.Crate, 1250, 0, 2),
                                  new ABound(Level.GetGridRect(Boundaries, 0, 3, 0, rows))));

            // The player starts as the tutorial escape pod, 250 units in from the left edge and
            // 1250 down.
            Events.Add(new GEvent(null,
                                  new ASpawnLocalPlayer(new Vector2(Boundaries.Left + 250, 1250),
                                                        FriendlyFaction,
                                                        0,
                                                        0.1f,
                                                        1,
                                                        true,
                                                        HullManager.DevHullTemplates[HullManager.D_EscapePod.ID]["Tutorial"],
                                                        0)));
            // The starting buffs last float.MaxValue, so in practice they only end when removed.
            // Each tutorial step removes one of them by ID: first the disable, then the rotation
            // lock. The slow and immortality stay on.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new ABuff(ETargets.Host,
                                            float.MaxValue,
                                            BuffManager.S_TopSpeedSlow25,
                                            BuffManager.E_Immortal,
                                            BuffManager.State_Disable,
                                            BuffManager.Gen_DisableRotate)));
            // Three seconds in, the intro chat plays. Every chat whose text shows a key is built
            // from a lambda, so the text reflects the current input bindings when it is shown
            // rather than when the mission is set up.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(3),
                                  new AChat(new Chat("Alright, listen up, you G.I. tract! If I'm gonna be stuck in your head, I've gotta make sure to keep it intact."),
                                            new Chat("One of the advantages of having a neuro-HUD like me is that I can whip up a tutorial like this one without leaving the relative safety of our hangar."),
                                            new Chat("Our first task is to navigate this bucket of bolts over to the F5 Mercury east of here."),
                                            new Chat(() => "Hold [" + InputManager.GetMap("Thrust") + "] to apply thrusters."),
                                            new Chat("Your active objective will appear in green at the bottom right of your HUD."))
                                      {
                                          // The TChatF("intro") event below matches this exact
                                          // string. It removes State_Disable, so renaming only one
                                          // side would leave the player unable to thrust.
                                          Name = "intro"
                                      }));
            // Fires only after the chat named "intro" ends. It then lifts State_Disable so the
            // player can thrust. The large count passed to RemoveDebuffsByID is meant to clear
            // every stack.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("intro"),
                                  new ATask(() => "Hold [" + InputManager.GetMap("Thrust") + "] to apply thrusters."),
                                  new ATGen(ETargets.Host,
                                            (e) => e.RemoveDebuffsByID(BuffManager.State_Disable.ID, 99999))));
            // Advances once the host's velocity magnitude passes 2, meaning the player has
            // actually thrusted.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTGen(ETargets.Host,
                                            (e) => e.VelocityMagnitude > 2,
                                            1,
                                            false),
                                  new AChat(new Chat(() => "Good, now " + InputManager.GetRotationMap()))
                                      {
                                          // Matched by TChatF("rotate"), which is what removes
                                          // Gen_DisableRotate. The velocity threshold of 2 that
                                          // leads here is lower than the 4.5 required for the
                                          // afterburner step, so a light push is enough.
                                          Name = "rotate"
                                      })
                      {
                          // This event's trigger is a TTGen polled on the host. Its one-off flag
                          // is false, whereas the later TTGen triggers pass true; the values are
                          // passed as they stand.
                          TriggerDelay = 2f
                      });
            // Rotation is unlocked only after the rotate chat ends, so the player cannot turn
            // before being told how.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("rotate"),
                                  new ATask(InputManager.GetRotationMap),
                                  new ATGen(ETargets.Host,
                                            (e) => e.RemoveDebuffsByID(BuffManager.Gen_DisableRotate.ID, 99999))));
            // This event lists two triggers: facing along +X (east, toward the Mercury) and a
            // nonzero angular velocity ratio held over a span. Together they mean the player has
            // rotated and now faces east.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new AChat(new Chat(() => "You're getting it! Let's see if you can handle a bit more speed. Hold [" + InputManager.GetMap("Afterburners") + "] to apply afterburners and reach our top speed."))
                                      {
                                          // Read by two later events. The equip-and-bind step uses
                                          // it as its trigger, and the dampeners step uses it as a
                                          // second trigger alongside the speed check.
                                          Name = "afterburner"
                                      },
                                  new TFace(ETargets.Host,
                                            Vector2.UnitX,
                                            5),
                                  new TTGen(ETargets.Host,
                                            (e) => Math.Abs(((Ship) e).AngularVelocityRatio) > 0,
                                            60,
                                            true))
                      {
                          // The two triggers in this event check different things. TFace compares
                          // the host's facing with Vector2.UnitX using a value of 5. The TTGen
                          // checks the absolute angular velocity ratio, so turning in either
                          // direction counts.
                          TriggerDelay = 2f
                      });
            // Equips the basic drive on X just before the afterburner task, so afterburners cannot
            // be used before this chat ends.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("afterburner"),
                                  new AEquipAndBind(ETargets.Host,
                                                    EquipmentManager.Aux_BasicDrive,
                                                    ButtonType.X,
                                                    1),
                                  new ATask(() => "Hold [" + InputManager.GetMap("Afterburners") + "] to apply afterburners and reach top speed.")));
            // Requires afterburning at a speed above 4.5, and also requires the afterburner chat
            // to have finished. This keeps the step from firing early if the player happens to be
            // fast already.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new AChat(new Chat("Once you build momentum in a direction, you will continue in that direction until you apply thrust in a new direction."),
                                            new Chat(() => "If you want to come to a stop, hold [" + InputManager.GetMap("Dampeners") + "] to apply intertial dampeners. Let's try it."))
                                      {
                                          // Ending this chat registers "mercProx" and the nested
                                          // map event. Until then neither exists, so an early
                                          // approach to the Mercury or an early stop cannot
                                          // advance the script.
                                          Name = "dampeners"
                                      },
                                  new TTGen(ETargets.Host,
                                            (e) => e.VelocityMagnitude > 4.5f && ((Ship) e).IsAfterburning == 1,
                                            60,
                                            true),
                                  new TChatF("afterburner"))
                      {
                          // The speed test requires more than 4.5 with IsAfterburning equal to 1
                          // at the same time. Speed built up without the afterburner does not
                          // satisfy it.
                          TriggerDelay = 2f
                      });
            // Registers the Mercury proximity event "mercProx" here, so reaching the Mercury early
            // does not count. "mercEntered" below depends on "mercProx" firing.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("dampeners"),
                                  new ATask(() => "Hold [" + InputManager.GetMap("Dampeners") + "] to come to a stop."),
                                  new AEvent(new GEvent("mercProx",
                                                        0,
                                                        1,
                                                        new TBCircle(50,
                                                                     ETargets.TutMercury,
                                                                     ETargets.Host,
                                                                     1,
                                                                     true,
                                                                     true)),
                                             new GEvent(null,
                                                        0,
                                                        1,
                                                        new AChat(new Chat("Great, that covers the fundamentals."),
                                                                  new Chat("Let's head over to that Mercury so we can move onto combat."),
                                                                  new Chat(() => "I've added a waypoint to the Mercury. Press [" + InputManager.GetMap("Map") + "] to toggle the map to check it out."))
                                                            {
                                                                // Read by the TChatF("map") step, which turns the
                                                                // map on. The name lives on a chat nested inside an
                                                                // event that is itself nested, so it only exists
                                                                // once the dampeners chat has ended.
                                                                Name = "map"
                                                            },
                                                        new TTGen(ETargets.Host,
                                                                  (e) => e.VelocityMagnitude < 0.5f,
                                                                  1,
                                                                  true),
                                                        new TTGen(ETargets.Host,
                                                                  (e) => ((Ship) e).SpaceBrakeRatio > 0,
                                                                  60,
                                                                  true))
                                                 {
                                                     // The nested event only exists after the dampeners
                                                     // chat ends, so a ship already at rest beforehand
                                                     // does not count. Both speed under 0.5 and a
                                                     // SpaceBrakeRatio above 0 are listed, which ties the
                                                     // stop to using the dampeners rather than drifting
                                                     // slowly.
                                                     TriggerDelay = 1f
                                                 })));
            // The map stays disabled until this point. The follow-up event listens for the
            // controller's Back button being released. It checks only the controller button, not a
            // keyboard mapping.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("map"),
                                  new ATask(() => "Press [" + InputManager.GetMap("Map") + "] to toggle the map."),
                                  new AGen(() =>
                                               {
                                                   // Written on CurrentMission at run time rather than
                                                   // on the Tutorial object at build time, because it
                                                   // sits inside the lambda. The map enable therefore
                                                   // applies to whichever mission is current when the
                                                   // step fires.
                                                   CurrentMission.MapEnabled = true;
                                               }),
                                  new AEvent(new GEvent(null,
                                                        0,
                                                        1,
                                                        new TGen(() => InputManager.PrimaryController.Buttons.Back.JustReleased == 1),
                                                        new AChat(new Chat("Waypoints appear as X's on your map."),
                                                                  new Chat("Waypoints also appear on the minimap and on the Waypoint Ring around your ship."),
                                                                  new Chat("Now let's get to that Mercury so we can start blowing stuff up!"))
                                                            {
                                                                Name = "waypoint"
                                                            })
                                                 {
                                                     // The "waypoint" chat only exists once this nested
                                                     // event has fired. The bound that lets the player
                                                     // reach the Mercury waits on it, so the player must
                                                     // release the controller's Back button before the
                                                     // Mercury section opens.
                                                     TriggerDelay = 1f
                                                 })));
            // Widens the bound to columns 0..asteroidWidth, which lets the player reach the
            // Mercury section for the first time.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("waypoint"),
                                  new AMusic("oort"),
                                  new ATask("Enter the F5 Mercury."),
                                  new ABound(Level.GetGridRect(Boundaries, 0, asteroidWidth, 0, rows))));
            // Named so that several later events can react when the player enters the Mercury.
            // Swapping the hull replaces the escape pod with the tutorial Mercury.
            Events.Add(new GEvent("mercEntered",
                                  0,
                                  1,
                                  new TEventF("mercProx"),
                                  new AEntitySwitch(ETargets.Host,
                                                    HullManager.DH(HullManager.F5_Mercury, "Tutorial"),
                                                    true)));
            // Generates the asteroid level over the Mercury's columns (starting at asteroidWidth,
            // width tutorialMercuryWidth), using the asteroid pieces loaded by the callback.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new AGenLevel("asteroidLevel", 0, asteroidWidth, 0, tutorialMercuryWidth, rows,
                                                () =>
                                                    {
                                                        // Passed as the level's load callback instead of
                                                        // being called here, so the asteroid pieces are
                                                        // loaded when AGenLevel runs. The six boolean flags
                                                        // are passed as they stand.
                                                        HullManager
                                                            .LoadAndInitAsteroidPieces(true,
                                                                                       false,
                                                                                       false,
                                                                                       false,
                                                                                       false,
                                                                                       false);
                                                    },
                                                Level.GetUninhabitedAsteroidPiece,
                                                Level.GenericAsteroidAttachLogic, null, null,
                                                true,
                                                FactionType.FreeLancers,
                                                1,
                                                0)));
            // Targets ETargets.AsteroidLevelPiece, so it relies on the "asteroidLevel" generated
            // by the previous time-zero event. It is added after it and uses the same 1250 value
            // as the trash-field world objects.
            AddAsteroids(Events,
                         new TTime(0),
                         ETargets.AsteroidLevelPiece,
                         1,
                         3,
                         0,
                         2,
                         0,
                         1,
                         1250);
            // The Mercury placeholder is disabled, held in place and invulnerable, so it works
            // only as a target to fly into. It is removed once the player switches into it.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new ASpawnTemplateEntity("tutMercury",
                                                           null,
                                                           mercuryPosition,
                                                           FriendlyFaction,
                                                           true,
                                                           1,
                                                           0,
                                                           1,
                                                           0,
                                                           0.5f,
                                                           0.5f,
                                                           1,
                                                           1,
                                                           0,
                                                           0,
                                                           null,
                                                           HullManager.DH(HullManager.F5_Mercury,
                                                                          "Tutorial")),
                                  new ABuff(ETargets.TutMercury,
                                            float.MaxValue,
                                            BuffManager.State_Disable,
                                            BuffManager.F_FullStop,
                                            BuffManager.E_Invulnerability)));
            // After the switch, the placeholder is removed and the player is moved onto its spot
            // facing east. The player is disabled for 3 seconds and then given lasting
            // combat-training buffs. The bound is narrowed to the Mercury section so the waves
            // stay contained.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("mercEntered"),
                                  new ATGen(ETargets.TutMercury,
                                            (e) => e.PrepareEntityForRemoval(true, false)),
                                  new ABuff(ETargets.Host,
                                            3,
                                            BuffManager.State_Disable),
                                  new ABuff(ETargets.Host,
                                            float.MaxValue,
                                            BuffManager.E_Immortal,
                                            BuffManager.Gen_NormalMaxEnergy,
                                            BuffManager.S_MINHEAT,
                                            BuffManager.S_DamageRecievedReduction50),
                                  new ATGen(ETargets.Host,
                                            (e) => e.MoveAndOrient(mercuryPosition, Vector2.UnitX)),
                                  new ABound(Level.GetGridRect(Boundaries, asteroidWidth, tutorialMercuryWidth, 0, rows))));
            // Named "waveStart". The wave event below depends on the chat of the same name.
            Events.Add(new GEvent("waveStart",
                                  0,
                                  1,
                                  new TEventF("mercEntered"),
                                  new AChat(new Chat("Time for some combat training."),
                                            new Chat(() => "We've got weapons bound to [" + InputManager.GetMap("Ability Slot - X") + "] and [" + InputManager.GetMap("Ability Slot - A") + "], movement abilities on [" + InputManager.GetMap("Ability Slot - Y") + "] and [" + InputManager.GetMap("Ability Slot - B") + "]."),
                                            new Chat("If you look at the top left of our HUD, you can see these abilities and their corresponding buttons."))
                                      {
                                          // The event and its chat are both called "waveStart".
                                          // TEventF would match the event name, while the steps
                                          // below use TChatF, so they wait for the chat to finish
                                          // rather than for the event to fire.
                                          Name = "waveStart"
                                      })
                      {
                          // Equals the 3-second State_Disable applied by the other mercEntered
                          // event, so both use the same span after the player enters the Mercury.
                          TriggerDelay = 3f
                      });
            // Shares the TChatF("waveStart") trigger with the wave spawner below. The task text
            // and the first wave are both started by the end of the same chat.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("waveStart"),
                                  new AMusic("spaceCity"),
                                  new ATask(() => "Weapons: [" + InputManager.GetMap("Ability Slot - X") + "] and [" + InputManager.GetMap("Ability Slot - A") + "]. Movement: [" + InputManager.GetMap("Ability Slot - Y") + "] and [" + InputManager.GetMap("Ability Slot - B") + "].")));
            // The wave spawns at the middle of the Mercury section: Left + 2500 * (5 + 3 * 0.5) =
            // Left + 16250. The event needs both the chat to have ended and no wave entities left
            // alive. With NumSpawnDelta = 1 and RankDelta = 1, each later wave is larger and
            // higher ranked. The 3 in the second argument appears to cap how many waves there are.
            Events.Add(new GEvent(null,
                                  1,
                                  3,
                                  new ASpawnProceduralEntity("wave", null,
                                                             new Vector2(Boundaries.Left + 2500*(asteroidWidth + tutorialMercuryWidth*0.5f), 0),
                                                             EnemyFaction, true,
                                                             1,
                                                             2,
                                                             1,
                                                             0.5f, 0.5f, 0.5f, 1,
                                                             3,
                                                             5000,
                                                             0, 1, 1, null,
                                                             nonSpook)
                                      {
                                          // These deltas belong to the spawn action, not to the
                                          // GEvent, so they change each successive spawn made by
                                          // this one action.
                                          NumSpawnDelta = 1,
                                          RankDelta = 1f
                                      },
                                  new TChatF("waveStart"),
                                  new TKill(ETargets.Wave, 0))
                      {
                          // Combines TChatF("waveStart") with TKill(ETargets.Wave, 0). The
                          // zero-kill condition is already met before any wave exists, so the
                          // first wave depends only on the chat having ended.
                          TriggerDelay = 3f
                      });
            // With NumActionsPerTrigger = 1, each time the trigger fires only one of the three
            // packs runs, in order: evasive maneuver, then Sage, then the move to the Ghost. So
            // these line up with successive cleared waves. Keep the number of packs matched to the
            // wave count.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.Wave, 0),
                                  new APack(new ABindAbility(ETargets.Host,
                                                             AbilityManager.A_EvasiveManuever,
                                                             ButtonType.RightStickFlick),
                                            new AChat(new Chat("Another wave is incoming. Let's practice some evasive maneuvers."),
                                                      new Chat(() => "[" + InputManager.GetMap("Ability Slot - Archetype") + "] to perform an evasive maneuver in the direction of the flick."))
                                                {
                                                    // Named so that the task event after this GEvent can
                                                    // show the evasive-maneuver hint when this chat
                                                    // ends. The ability is bound in the same pack just
                                                    // before the chat plays.
                                                    Name = "archetype"
                                                }),
                                  new APack(new ABindAbility(ETargets.Host,
                                                             AbilityManager.Sage_TimeSwell,
                                                             ButtonType.RightStickButton),
                                            new AChat(new Chat(() => "A ship can only have one Archetype Ability at a time, and it will activate when you [" + InputManager.GetMap("Ability Slot - Archetype") + "]."),
                                                      new Chat(() => "Alright, now here comes a bigger wave. Use your Sage Ability by pressing [" + InputManager.GetMap("Ability Slot - Sage") + "] if we're surrounded."),
                                                      new Chat("And remember, this is just a simulation, so try to contain all your liquids and solids."),
                                                      new Chat("In the event of real space combat, you can stress test your space suit's discreet functionality."))
                                                {
                                                    // Matched by the TChatF("sage") task event.
                                                    // Sage_TimeSwell is bound to RightStickButton in the
                                                    // same pack, so the ability is usable as soon as the
                                                    // chat begins.
                                                    Name = "sage"
                                                }),
                                  new APack(new AEvent(new GEvent("ghostProx",
                                                                  0,
                                                                  1,
                                                                  new TBCircle(50,
                                                                               ETargets.TutGhost,
                                                                               ETargets.Host,
                                                                               1,
                                                                               true,
                                                                               true))),
                                            new ABound(Level.GetGridRect(Boundaries, 0, ghostColumn, 0, rows)),
                                            new ATask("Enter the R5 Ghost."),
                                            new AMusic("nightOrDay"),
                                            new ABuff(ETargets.Host,
                                                      float.MaxValue,
                                                      BuffManager.State_Disarm),
                                            new AChat(new Chat(() => "You can only have one activatable Sage Ability at a time. Sage abilities will always be bound to [" + InputManager.GetMap("Ability Slot - Sage") + "]."),
                                                      new Chat("Let's move onto basic stealth training."),
                                                      new Chat("We'll need to get into the R5 Ghost just east of here. I've added a waypoint to it."),
                                                      new Chat(() => "Remember, you can press [" + InputManager.GetMap("Map") + "] to bring up the map."))))
                      {
                          // The third pack also applies State_Disarm for float.MaxValue, so the
                          // player cannot fire while travelling to the Ghost. The disarm is
                          // removed by ID only once the "gemini" chat ends.
                          TriggerDelay = 6f,
                          NumActionsPerTrigger = 1
                      });
            // Task text for the first pack. It only changes the HUD objective and grants or
            // removes nothing.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("archetype"),
                                  new ATask(() => "[" + InputManager.GetMap("Ability Slot - Archetype") + "] to perform an evasive maneuver in the direction of the flick.")));
            // Task text for the second pack. It shows the Sage binding once the Sage chat has
            // ended.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("sage"),
                                  new ATask(() => "Press [" + InputManager.GetMap("Ability Slot - Sage") + "] to activate your Sage Ability when you are surrounded by enemies.")));
            // Builds the trailer level over the Ghost columns. The "tetherChance" entry is passed
            // through as generation data.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new AGenLevel("trailerLevel", 0, ghostColumn, 0, ghostWidth, rows,
                                                HullManager.LoadAndInitTrailers,
                                                Level.GetTrailerOutskirt,
                                                Level.TrailerAttachLogic, null,
                                                new Dictionary<string, object>
                                                    {
                                                        {"tetherChance", 0.333f}
                                                    },
                                                false,
                                                FactionType.FreeLancers,
                                                1,
                                                0)));
            // Targets ETargets.TrailerLevelPiece, so it depends on the "trailerLevel" generated
            // just above. As with the trash field, the tumblers are scattered on the generated
            // pieces, here with the values 1250, 1 and 3.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new AWObject(null, ETargets.TrailerLevelPiece, Vector2.Zero, WObjectData.SpaceTumbler, 1250, 1, 3)));
            // Like the Mercury, the Ghost placeholder is a disabled, invulnerable target. The
            // player's switch into it is handled by "ghostProx".
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new ASpawnTemplateEntity("tutGhost",
                                                           null,
                                                           ghostPosition,
                                                           FriendlyFaction,
                                                           true,
                                                           1,
                                                           0,
                                                           1,
                                                           0,
                                                           0.5f,
                                                           0.5f,
                                                           1,
                                                           1,
                                                           0,
                                                           0,
                                                           null,
                                                           HullManager.DH(HullManager.R_Ghostwing,
                                                                          "MOBA")),
                                  new ABuff(ETargets.TutGhost,
                                            float.MaxValue,
                                            BuffManager.State_Disable,
                                            BuffManager.F_FullStop,
                                            BuffManager.E_Invulnerability,
                                            BuffManager.Gen_InfinitePayload)));

            // The order here matters. The hull is switched first, then the player is moved onto
            // the Ghost's position. The bound is narrowed to the Ghost section, the placeholder is
            // removed, and the player's entity states are stopped before the lasting buffs are
            // applied. State_Disarm is kept on until the gemini chat ends.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("ghostProx"),
                                  new AEntitySwitch(ETargets.Host,
                                                    HullManager.DH(HullManager.R_Ghostwing,
                                                                   "Tutorial"),
                                                    true),
                                  new ATGen(ETargets.Host,
                                            (e) => e.MoveAndOrient(ghostPosition, Vector2.UnitX)),
                                  new ABuff(ETargets.Host,
                                            3,
                                            BuffManager.State_Disable),
                                  new AMusic("tippyToe"),
                                  new ABound(Level.GetGridRect(Boundaries, ghostColumn, ghostWidth, 0, rows)),
                                  new ATGen(ETargets.TutGhost,
                                            (e) => e.PrepareEntityForRemoval(true, false)),
                                  new ATGen(ETargets.Host,
                                            (e) => e.StopAllEntityStates()),
                                  new ABuff(ETargets.Host,
                                            float.MaxValue,
                                            BuffManager.State_Disarm,
                                            BuffManager.E_Immortal,
                                            BuffManager.S_DamageRecievedReduction50,
                                            BuffManager.Gen_NormalMaxEnergy,
                                            BuffManager.S_MINHEAT,
                                            BuffManager.Gen_InfinitePayload)));

            // Scanners are spawned on the tether poles. Their entity name is set to the template
            // name so that the Scanner target can find them. The rotation and scale buffs slow
            // their turning and enlarge them.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new ASpawnTemplateEntity("scanner",
                                                           ETargets.TetherPoles,
                                                           Vector2.Zero,
                                                           EnemyFaction,
                                                           true,
                                                           1,
                                                           2,
                                                           1,
                                                           0.1f,
                                                           0.5f,
                                                           0.5f,
                                                           1,
                                                           1,
                                                           0,
                                                           0,
                                                           null,
                                                           HullManager.DH(HullManager.T_Vortop,
                                                                          "Scanner"))
                                      {
                                          SetEntityNameToTemplateName = true
                                      },
                                  new ABuff(ETargets.Scanner,
                                            float.MaxValue,
                                            BuffManager.S_RotationHinder75,
                                            BuffManager.S_RotationHinder10,
                                            BuffManager.S_ScaleUp50)));

            // Shares the ghostProx trigger with the hull switch. Its 3-second TriggerDelay equals
            // the 3-second State_Disable from that switch, so the chat and the end of the disable
            // use the same span.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("ghostProx"),
                                  new AChat(new Chat("Any ship with a Cloak node can enter stealth."),
                                            new Chat("When a ship is cloaked it will not show up on the map."),
                                            new Chat("Some abilities will not be able to target cloaked ships, homing missiles for example."),
                                            new Chat("Let's head through this scanner field."))
                                      {
                                          Name = "rogue"
                                      })
                      {
                          // The chat's Name "rogue" is what the next task event keys on.
                          TriggerDelay = 3f
                      });
            // Sets the objective once the stealth chat ends. The scanners, placed on tether poles
            // at time zero, lie along the way east.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("rogue"),
                                  new ATask("Head east through the scanner field.")));
            // Fires either when a scanner's ability hits the host, or when the host crosses a line
            // 5000 units into the Ghost section, at Left + 27500. Either way, the player gets the
            // "spotted" chat.
            Events.Add(new GEvent(null,
                                  1,
                                  1,
                                  new AChat(new Chat("We've been spotted. Now might be a good time to go over Rogue weaponry."),
                                            new Chat("The Rogue archetype's trademark weaponry relies on Gemini Beacons."),
                                            new Chat("There are abilities that place Gemini Beacons on targets and abilities that consume Gemini Beacons."),
                                            new Chat(() => "We've got Gemini Laser bound to [" + InputManager.GetMap("Ability Slot - X") + "], which will place Gemini Beacons on targets."),
                                            new Chat("Let's go hit a scanner with our Gemini Laser."))
                                      {
                                          // The "gemini" chat drives three later events: the
                                          // disarm removal with the Gemini-only check, the nested
                                          // hit listener, and indirectly the "consume" and
                                          // "killScanner" steps.
                                          Name = "gemini"
                                      },
                                  new TAbilityHit(ETargets.Scanner,
                                                  ETargets.Host,
                                                  null,
                                                  1),
                                  new TBRect(new Vector2(Boundaries.Left + ghostColumn*2500 + 5000f, 0),
                                             Vector2.UnitY,
                                             Boundaries.Size.Y*2,
                                             125,
                                             ETargets.Host,
                                             1,
                                             false,
                                             true))
                      {
                          // Two triggers are listed: a scanner's ability hitting the host, and the
                          // TBRect line. The rectangle uses twice the bounds height so that it
                          // spans the section vertically, and 125 as its other size.
                          TriggerDelay = 3f
                      });
            // Lifts the disarm, then restricts usable abilities to Gemini Laser only. Each later
            // step narrows or widens ValidAbilityCheck in turn.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("gemini"),
                                  new ATGen(ETargets.Host,
                                            (e) => e.RemoveDebuffsByID(BuffManager.State_Disarm.ID, 99999)),
                                  new AGen(() =>
                                               {
                                                   // Replaces the whole predicate rather than adding to
                                                   // it. From here until the next assignment, any
                                                   // ability whose ID is not L_Gemini's fails the
                                                   // check.
                                                   CurrentMission.ValidAbilityCheck =
                                                       (a) =>
                                                       a.ID ==
                                                       AbilityManager.L_Gemini.ID;
                                               }),
                                  new ATask(() => "Hit a Scanner with your Gemini Laser [" + InputManager.GetMap("Ability Slot - X") + "] to place a Gemini Beacon on it.")));
            // Waits for the host's Gemini Laser to hit a scanner. It then retargets the host to a
            // scanner that carries beacons, so the consume step has something to use.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("gemini"),
                                  new AEvent(new GEvent(null,
                                                        0,
                                                        1,
                                                        new TAbilityHit(ETargets.Host,
                                                                        ETargets.Scanner,
                                                                        new EAbilities(AbilityManager.L_Gemini.ID),
                                                                        1),
                                                        new ATarget(ETargets.Host,
                                                                    ETargets.ScannerWithBeacons),
                                                        new AChat(new Chat("If you look at the target reticule on the scanner, you will notice a new notch has been placed on it."),
                                                                  new Chat("This notch represents a Gemini Beacon."),
                                                                  new Chat(() => "Now, let's use our Gemini Beacon consuming ability, bound to [" + InputManager.GetMap("Ability Slot - A") + "]."))
                                                            {
                                                                // Read by TChatF("consume"). The ATarget action
                                                                // before this chat points the host at
                                                                // ETargets.ScannerWithBeacons, so the consume step
                                                                // starts with a beaconed target selected.
                                                                Name = "consume"
                                                            })
                                             {
                                                 // A 0.5 delay, shorter than the other steps, on the
                                                 // nested hit listener. The listener is only
                                                 // registered once the "gemini" chat ends, so earlier
                                                 // hits are not counted.
                                                 TriggerDelay = 0.5f
                                             })));
            // Only Gemini Seekers may be used during this step.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("consume"),
                                  new ATask(() => "Press [" + InputManager.GetMap("Ability Slot - A") + "] to use your Gemini Consuming ability."),
                                  new AGen(() =>
                                               {
                                                   // Overwrites the Gemini-only predicate. During this
                                                   // step the laser is blocked again, and only
                                                   // P_GeminiSeekers passes by ID.
                                                   CurrentMission.ValidAbilityCheck =
                                                       (a) =>
                                                       a.ID ==
                                                       AbilityManager
                                                           .P_GeminiSeekers.ID;
                                               }),
                                  new AEvent(new GEvent(null,
                                                        0,
                                                        1,
                                                        new TAbilityActivation(ETargets.Host,
                                                                               new EAbilities(AbilityManager.P_GeminiSeekers.ID),
                                                                               1),
                                                        new AChat(new Chat("You will fire a seeker missile at every Gemini Beacon you have out. Now, let's destroy some scanners."))
                                                            {
                                                                Name = "killScanner"
                                                            })
                                             {
                                                 // The nested listener requires one activation of
                                                 // P_GeminiSeekers by the host. It is only registered
                                                 // once the consume chat ends, so earlier attempts do
                                                 // not count.
                                                 TriggerDelay = 2f
                                             })));
            // Removes the ability restriction entirely.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("killScanner"),
                                  new ATask(() => "Destroy Scanners. [" + InputManager.GetMap("Ability Slot - X") + "] to place beacons, [" + InputManager.GetMap("Ability Slot - A") + "] to consume them."),
                                  new AGen(() =>
                                               {
                                                   // Accepts every ability. The next restriction is
                                                   // only set once the player enters the Strata.
                                                   CurrentMission.ValidAbilityCheck = (a) => true;
                                               })));
            // Counts three scanner kills by the host. The string is the label for the progress
            // counter.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.Scanner,
                                            3,
                                            ETargets.Host,
                                            "Scanners Destroyed: "),
                                  new AChat(new Chat("Next, let's go over one of the Rogue archetype's primary defenses: Decoys."),
                                            new Chat("Decoys will confuse enemies into attacking them, drawing attention away from the Rogue."),
                                            new Chat(() => "We've got Decoy Abilities on [" + InputManager.GetMap("Ability Slot - Y") + "] and [" + InputManager.GetMap("Ability Slot - Archetype") + "]."),
                                            new Chat("I'll spawn some enemy drones for you to practice on."))
                                      {
                                          // Read by TChatF("decoy"), which kills the remaining
                                          // scanners, and by the ambush spawner's trigger. The
                                          // scanner-kill counter therefore stops mattering once
                                          // this chat has started.
                                          Name = "decoy"
                                      })
                      {
                          // Fires after three scanner kills credited to the host. The "Scanners
                          // Destroyed: " label is the text of that progress counter.
                          TriggerDelay = 3f
                      });
            // Kills every remaining scanner so that they do not interfere with the ambush waves.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("decoy"),
                                  new ATGen(ETargets.Scanner,
                                            (e) => e.Kill(false)),
                                  new AMusic("talon"),
                                  new ATask(() => "Defeat waves. Practice Decoy Abilities: [" + InputManager.GetMap("Ability Slot - Y") + "] and [" + InputManager.GetMap("Ability Slot - Archetype") + "].")));
            // Ambush waves spawn 5000 units relative to the host, not at a fixed point. They
            // repeat and grow in the same way as the earlier waves.
            Events.Add(new GEvent(null,
                                  1,
                                  3,
                                  new ASpawnProceduralEntity("ambush", ETargets.Host, new Vector2(5000, 0),
                                                             EnemyFaction, true,
                                                             1,
                                                             2,
                                                             1,
                                                             0.5f, 0.5f, 0.5f, 1,
                                                             3,
                                                             2500,
                                                             0, 1, 1, null)
                                                 {
                                                     NumSpawnDelta = 1,
                                                     RankDelta = 1f
                                                 },
                                  new TChatF("decoy"),
                                  new TKill(ETargets.Ambush, 0))
                      {
                          // Waves spawn at an offset of (5000, 0) from the host, unlike the
                          // earlier waves, which used a fixed world point. They therefore appear
                          // wherever the player is at spawn time.
                          TriggerDelay = 3f
                      });
            // A hint that fires once the ambush has dealt 100 damage to the host.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TDamage(ETargets.Ambush,
                                              ETargets.Host,
                                              null,
                                              100,
                                              true),
                                  new AChat(new Chat("We're taking damage; let's use our Decoy Abilities to shake 'em."),
                                            new Chat(() => "Remember, they are bound to [" + InputManager.GetMap("Ability Slot - Y") + "] and [" + InputManager.GetMap("Ability Slot - Archetype") + "]."))));
            // NumActionsPerTrigger = 1 and the leading ANull mean the first cleared ambush wave
            // plays nothing. The second plays the beacon chat, and the third plays the "strata"
            // chat that moves the tutorial on.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.Ambush, 0),
                                  new ANull(),
                                  new AChat(new Chat("It's important to note that you can only have 4 Gemini Beacons active at a time."),
                                            new Chat("You can spread those 4 Beacons among several targets if you choose to."),
                                            new Chat(() => "Don't forget you can activate your Sage Ability by pressing [" + InputManager.GetMap("Ability Slot - Sage") + "].")),
                                  new AChat(new Chat("Nicely done. Let's move on to the last part of the tutorial, which will introduce payloads, deployables, and AI Commands."))
                                      {
                                          Name = "strata"
                                      })
                      {
                          // Shares the TKill(ETargets.Ambush, 0) trigger with the ambush spawner.
                          // Each cleared ambush wave advances both the spawner and this event's
                          // next action.
                          NumActionsPerTrigger = 1,
                          TriggerDelay = 3f
                      });
            // Opens the bound up to the Strata column and registers "strataProx".
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("strata"),
                                  new ABound(Level.GetGridRect(Boundaries, 0, strataColumn, 0, rows)),
                                  new ATask("Enter the A5 Strata."),
                                  new AMusic("unexplored"),
                                  new AEvent(new GEvent("strataProx",
                                                        0,
                                                        1,
                                                        new TBCircle(50,
                                                                     ETargets.TutStrata,
                                                                     ETargets.Host,
                                                                     1,
                                                                     true,
                                                                     true)))));
            // Generates the city across 4 columns starting at strataColumn.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  CreateCityAction(strataColumn,
                                                   0,
                                                   4,
                                                   rows,
                                                   1,
                                                   1,
                                                   1,
                                                   1,
                                                   1,
                                                   0.1f,
                                                   0.25f,
                                                   "city",
                                                   null,
                                                   null,
                                                   null,
                                                   false)));
            // The tower sits one column-width (2500) in from the right edge.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new ASpawnTower(new Vector2(Boundaries.Right - 2500,
                                                              0),
                                                  0,
                                                  EnemyFaction,
                                                  0)));
            // Same pattern as the Ghost placeholder, spawned from the "MOBA" template while the
            // player's switched hull uses "Tutorial". Unlike the Ghost, no Gen_InfinitePayload
            // buff is applied to it.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0),
                                  new ASpawnTemplateEntity("tutStrata",
                                                           null,
                                                           strataPosition,
                                                           FriendlyFaction,
                                                           true,
                                                           1,
                                                           0,
                                                           1,
                                                           0,
                                                           0.5f,
                                                           0.5f,
                                                           1,
                                                           1,
                                                           0,
                                                           0,
                                                           null,
                                                           HullManager.DH(HullManager.A_Strata,
                                                                          "MOBA")),
                                  new ABuff(ETargets.TutStrata,
                                            float.MaxValue,
                                            BuffManager.State_Disable,
                                            BuffManager.F_FullStop,
                                            BuffManager.E_Invulnerability)));
            // Same order of steps as the Ghost switch. State_Adrift stays on until the follow
            // command, and only non-hostile abilities are allowed.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("strataProx"),
                                  new AEntitySwitch(ETargets.Host,
                                                    HullManager.DH(HullManager.A_Strata, "Tutorial"),
                                                    true),
                                  new ATGen(ETargets.Host,
                                            (e) => e.MoveAndOrient(strataPosition, Vector2.UnitX)),
                                  new ABuff(ETargets.Host,
                                            3,
                                            BuffManager.State_Disable),
                                  new ABound(Level.GetGridRect(Boundaries, strataColumn, strataWidth, 0, rows)),
                                  new ATGen(ETargets.TutStrata,
                                            (e) => e.PrepareEntityForRemoval(true, false)),
                                  new ABuff(ETargets.Host,
                                            float.MaxValue,
                                            BuffManager.State_Adrift,
                                            BuffManager.E_Immortal,
                                            BuffManager.S_DamageRecievedReduction50,
                                            BuffManager.Gen_NormalMaxEnergy,
                                            BuffManager.S_MINHEAT),
                                  new AGen(() =>
                                               {
                                                   // Replaces the open predicate so that abilities
                                                   // aligned as Hostile are refused. The player can
                                                   // still use friendly or neutral abilities, such as
                                                   // the drone deploy that follows.
                                                   CurrentMission
                                                           .ValidAbilityCheck =
                                                       (a) => !(a.Alignment ==
                                                                AbilityAlignment
                                                                    .Hostile);
                                               })));
            // Shares the strataProx trigger with the switch. The 3-second TriggerDelay equals the
            // 3-second State_Disable from the switch.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("strataProx"),
                                  new AChat(new Chat("The Arsenal archetype is known for using payload and deployable abilities."),
                                            new Chat(() => "Let's deploy a drone; it's bound to [" + InputManager.GetMap("Ability Slot - B") + "]."))
                                      {
                                          // The next event binds D_Dronebee to B when this chat
                                          // ends.
                                          Name = "deploy"
                                      })
                      {
                          // Same 3-second TriggerDelay as the earlier arrival chats in the Ghost
                          // section.
                          TriggerDelay = 3f
                      });
            // Dronebee is bound to B only once the deploy chat ends.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("deploy"),
                                  new ATask(() => "Deploy a drone [" + InputManager.GetMap("Ability Slot - B") + "]."),
                                  new ABindAbility(ETargets.Host,
                                                   AbilityManager.D_Dronebee,
                                                   ButtonType.B)));
            // Registered at mission start rather than nested. The D_Dronebee binding it counts is
            // added in this method only by the deploy step above.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TAbilityActivation(ETargets.Host,
                                                         new EAbilities(AbilityManager.D_Dronebee.ID), 1),
                                  new AChat(new Chat("If you take a look at the icon for your drone ability on the top left of your HUD, you'll notice two things..."),
                                            new Chat("First, you will notice that it has a number over its icon. This number represents how many more of this deployable you can have active at once."),
                                            new Chat("Second, you will notice a green bar just to the right of the icon. This bar represents the ability's remaining payload."),
                                            new Chat(() => "Let's deploy another drone [" + InputManager.GetMap("Ability Slot - B") + "]."),
                                            new Chat("You can't deploy onto another deployable, so you might have to rotate a bit."))
                                      {
                                          // Read by TChatF("deployAgain"), which registers the
                                          // nested listener for the second deploy.
                                          Name = "deployAgain"
                                      })
                      {
                          // The 2-second TriggerDelay applies after the first Dronebee activation
                          // is seen.
                          TriggerDelay = 2f
                      });
            // The second-deploy listener is nested, so it is only added after the deployAgain chat
            // ends. Its count of 1 is checked from that point rather than alongside the first
            // deploy's trigger.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("deployAgain"),
                                  new ATask(() => "Deploy a drone [" + InputManager.GetMap("Ability Slot - B") + "]. Rotate if deployment is obstructed."),
                                  new AEvent(new GEvent(null,
                                                        0,
                                                        1,
                                                        new TAbilityActivation(ETargets.Host,
                                                                               new EAbilities(AbilityManager.D_Dronebee.ID), 1),
                                                        new AChat(new Chat("If you look again at the icon for your drone ability, you'll notice that the number and the payload bar have lowered."))
                                                            {
                                                                Name = "secondDeploy"
                                                            })
                                             {
                                                 // Read by TChatF("secondDeploy"), which starts the
                                                 // disable and the camera pan to the tower.
                                                 TriggerDelay = 2f
                                             })));
            // The player is disabled during the camera pan to the tower. "tower" is the name that
            // TCameraArrive and TCameraFinish listen for.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("secondDeploy"),
                                  new ABuff(ETargets.Host,
                                            float.MaxValue,
                                            BuffManager.State_Disable),
                                  new ACameraMove(ETargets.Tower,
                                                  2f,
                                                  3f,
                                                  1800,
                                                  1,
                                                  "tower",
                                                  true)));
            // Keyed on the camera move named "tower" arriving, so this chat plays while the camera
            // is at the tower rather than after the pan is over.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TCameraArrive("tower"),
                                  new AChat(new Chat("Our next task will be to destroy this tower."),
                                            new Chat("The tower's main weapon is a laser blast from its core. It will hit every enemy within range for a large amount of damage."),
                                            new Chat("This damage is spread among the enemies within range, so attacking a tower in numbers is a great strategy.")))
                      {
                          // The 1-second TriggerDelay follows the camera's arrival.
                          TriggerDelay = 1f
                      });
            // Keyed on the camera move's finish rather than its arrival. The control-restoring
            // step waits on the chat started here.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TCameraFinish("tower"),
                                  new AChat(new Chat("Let's deploy the rest of our drones so we can take that tower down."))
                                      {
                                          Name = "deployRest"
                                      })
                      {
                          // The 3-second TriggerDelay follows the camera's finish.
                          TriggerDelay = 3f
                      });
            // Control is restored only after the camera pass has finished.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("deployRest"),
                                  new ATGen(ETargets.Host,
                                            (e) => e.RemoveDebuffsByID(BuffManager.State_Disable.ID, 99999)),
                                  new ATask(() => "Deploy the rest of your drones [" + InputManager.GetMap("Ability Slot - B") + "]. Rotate if deployment is obstructed.")));
            // Fires when Dronebee has been activated 4 times.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TAbilityActivation(ETargets.Host,
                                                         new EAbilities(AbilityManager.D_Dronebee.ID), 4),
                                  new AChat(new Chat("Good. We have a respectable little fleet now."),
                                            new Chat(() => "Let's command our drones to follow us. [" + InputManager.GetAICommandHelp("Command - Follow") + "]"))
                                      {
                                          // Read by TChatF("commands"), which turns on AI
                                          // commands. The follow command can therefore only be
                                          // issued after this chat ends.
                                          Name = "commands"
                                      })
                      {
                          // Listed with a count of 4, compared with 1 in the earlier activation
                          // triggers.
                          TriggerDelay = 2f
                      });
            // AI commands stay off until this point. The TBuff trigger that follows can only be
            // met once the player can issue a follow command.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("commands"),
                                  new AGen(() =>
                                               {
                                                   // Set on CurrentMission inside the lambda, so the
                                                   // flag changes when the step fires rather than while
                                                   // the mission is built.
                                                   CurrentMission
                                                           .AICommandsEnabled =
                                                       true;
                                               }),
                                  new ATask(() => InputManager.GetAICommandHelp("Command - Follow") + " to issue a follow command.")));
            // Fires when the host gains the follow-me buff, which comes from the follow command.
            // It frees the drones from Disable and Adrift and registers "towerProx" at a radius of
            // 1500. Friendly deploys and friendly abilities are blocked so the player stops adding
            // drones.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TBuff(null,
                                            ETargets.Host,
                                            1,
                                            true,
                                            false,
                                            BuffManager.V_FollowMe),
                                  new ATGen(ETargets.Runners,
                                            (e) => { e.RemoveDebuffsByID(BuffManager.State_Disable.ID, 99999); e.RemoveDebuffsByID(BuffManager.State_Adrift.ID, 99999); }),
                                  new AEvent(new GEvent("towerProx",
                                                        0,
                                                        1,
                                                        new TBCircle(1500,
                                                                     ETargets.Tower,
                                                                     ETargets.Host,
                                                                     1,
                                                                     true,
                                                                     true))),
                                  new ATask("Head towards tower."),
                                  new APath(FFactions,
                                            1,
                                            0.5f,
                                            1,
                                            true,
                                            Vector2.Zero)
                                      {
                                          AttachTo = ETargets.Host
                                      },
                                  new AGen(() =>
                                               {
                                                   // Overwrites the non-hostile predicate. Hostile
                                                   // abilities are now allowed, while friendly and
                                                   // deploy abilities are refused.
                                                   CurrentMission
                                                           .ValidAbilityCheck =
                                                       (a) => a.Alignment !=
                                                              AbilityAlignment
                                                                  .Friendly &&
                                                              !a
                                                                   .IsDeployAbility;
                                               }),
                                  new AChat(new Chat("Let's go siege that tower!"))
                                      {
                                          Name = "siege"
                                      }));
            // The music changes once the "siege" chat from the follow-command step ends.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("siege"),
                                  new AMusic("outerRings")));
            // The host is set adrift near the tower, so the drones have to be commanded to do the
            // work.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("towerProx"),
                                  new ABuff(ETargets.Host,
                                            float.MaxValue,
                                            BuffManager.State_Adrift,
                                            BuffManager.F_Hard)));
            // Shares the towerProx trigger with the Adrift and F_Hard buff. The attack instruction
            // plays 2 seconds after the player enters the 1500 radius.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("towerProx"),
                                  new AChat(new Chat(() => "We're in range. Command our drones to attack. " + InputManager.GetAICommandHelp("Command - Attack") + "."))
                                      {
                                          // Read by TChatF("attack"), which registers the
                                          // "attackCommand" listener.
                                          Name = "attack"
                                      })
                      {
                          // The 2-second TriggerDelay applies after the tower-proximity trigger.
                          TriggerDelay = 2f
                      });
            // The follow-up event fires when any entity gains the attack-command buff.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("attack"),
                                  new ATask(() => InputManager.GetAICommandHelp("Command - Attack") + " to issue an attack command."),
                                  new AEvent(new GEvent("attackCommand",
                                                        0,
                                                        1,
                                                        new TBuff(null,
                                                                  null,
                                                                  1,
                                                                  true,
                                                                  true,
                                                                  BuffManager.S_AttackCommand)))));
            // All of the host's debuffs are cleared, and the drones are made nearly unkillable.
            // Structures get top priority so the drones go for the tower.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("attackCommand"),
                                  new ATGen(ETargets.Host,
                                            (e) => e.RemoveAllDebuffs()),
                                  new ATask("Destroy the tower."),
                                  new ABuff(ETargets.RunnerDronebee,
                                            float.MaxValue,
                                            BuffManager.E_Immortal,
                                            BuffManager.E_Unstoppable,
                                            BuffManager.E_DamageMitigate90),
                                  new APriorityAdjust(ETargets.CIRStructures,
                                                      999,
                                                      999,
                                                      true),
                                  new AGen(() =>
                                               {
                                                   // Overwrites the previous check. Friendly abilities
                                                   // are allowed again, and only abilities with
                                                   // IsDeployAbility remain blocked.
                                                   CurrentMission
                                                           .ValidAbilityCheck =
                                                       (a) =>
                                                       !a.IsDeployAbility;
                                               })));
            // Clears the task text once every structure is destroyed.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.CIRStructures,
                                            0),
                                  new AMusic("promise"),
                                  new ATask("")));
            // Keyed on one tower kill, while the event above waits for zero remaining
            // CIRStructures. The two triggers are separate, so the end chat does not depend on the
            // task text being cleared.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.Tower,
                                            1),
                                  new AChat(new Chat("Great work! Maybe you won't void my warranty on the first mission after all."),
                                            new Chat("Now, let's go raid a cache of peanut butter cups; those things are like nitrous boosters to me!"))
                                      {
                                          Name = "end"
                                      })
                      {
                          // The end chat plays 6 seconds after the tower kill, the longest
                          // TriggerDelay in the script.
                          TriggerDelay = 6f
                      });
            // AMissionEnd runs only once the "end" chat has finished. FriendlyFaction is passed as
            // its first argument.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("end"),
                                  new AMissionEnd(FriendlyFaction,
                                                  null,
                                                  null,
                                                  true))
                      {
                          TriggerDelay = 1f
                      });
            // The mission fails if the host runs out of lives, even though the host is buffed to
            // be immortal for most of the tutorial.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TLivesDepleted(ETargets.Host, 1),
                                  new AMissionFailure("K.I.A"))
                      {
                          TriggerDelay = 3f
                      });
        }

        #endregion
    }
}
