/*
 * Provides shared mission-scripting helpers for the static MissionManager: a legacy-name lookup,
 * mode descriptions, and builders for GEvent chains that missions append to an event list. Most
 * event helpers work the same way: an outer event fires on a supplied trigger and uses AEvent to
 * arm a child event, whose TSynch gate and action list do the real work. The level helpers return
 * EventAction trees built from APack, ARand, ABranch and AGenLevel, which generate city, asteroid
 * or trailer terrain when run. Triggers passed in are cloned for each event that uses them, so no
 * two events share one trigger instance.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using Microsoft.Xna.Framework;
using System.Linq;
using CydeTia.Util;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics;
using CydeTia.GameStateManagement;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Input;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Maps each mission's LegacyName to its index in Missions, so Missions must be filled
        /// first; the map is rebuilt on every call. Dictionary.Add throws on a duplicate
        /// LegacyName, and the unchecked ushort cast would wrap any index above 65535.
        /// </summary>
        private static void InitMissionIDsByLegacy()
        {
            MissionIDsByLegacy = new Dictionary<string, ushort>();
            for (int i = 0; i < Missions.Count; i++)
            {
                MissionIDsByLegacy.Add(Missions[i].LegacyName, (ushort)i);
            }
        }

        /// <summary>
        /// Writes the description text for five specific mission objects, so each of them must
        /// already exist when this runs.
        /// </summary>
        private static void SetMissionDescriptions()
        {
            WaveMode.Description = @"[Goal] - Survive as many waves as you can. The difficulty increases with each wave.";

            BaseVBase.Description = @"[Goal] - Destroy the opposing team's central hub before they destroy yours. The shield generators on the bases' arms boost the hub's defenses. Destroying them first will make the hub vulnerable to attack.";

            GladiatorMode.Description = @"Go one-on-one against up to 16 boss-like opponents of increasing difficulty.";

            ZombieSurvival.Description = @"A never-ending onslaught of zombie ships draws ever closer. Fight, survive, and beware The Caretaker and Hunter.";

            Deathmatch.Description = @"It's every Sage for his or herself. The first to 30 kills or the one with the most kills at the end of the allotted time wins.";
        }

        /// <summary>
        /// Adds three events: a warning timer, the sudden-death buff itself, and a cleanup. With
        /// the defaults of 90 and 10, the warning chain starts after 80 seconds and the buff event
        /// waits 90 seconds, both counted after startTimer fires.
        /// </summary>
        private static void AddSuddenDeathLogic(List<GEvent> Events, ETargets targets,
            EventTrigger startTimer, EventTrigger endTimer, EventTrigger clearBuffTrigger,
            float suddenDeathTime = 90, float suddenDeathWarning = 10)
        {
            // When startTimer fires, this arms a child event gated by endTimer and a TTime of
            // suddenDeathTime minus suddenDeathWarning. That child plays a cue and arms a second
            // child whose TTime carries the imminent-warning text. The second child has an empty
            // action list, so it exists only for its timer.
            Events.Add(new GEvent(
                null, 0, 0,
                startTimer.Clone(),
                new AEvent(true, new GEvent(null, 0, 1,
                    new TSynch(1f,
                        endTimer.Clone(),
                        new TTime(suddenDeathTime - suddenDeathWarning)),
                    new EventAction[] { new ACue(SBType.Ability, "waypointArrive"),
                        new AEvent(true, new GEvent(null, 0, 1,
                            new TTime(suddenDeathWarning, "Sudden Death Imminent!"), new EventAction[0]))
                        })
                    )
                ));

            // Named "suddenDeath", this event applies S_SuddenDeath to the targets with a
            // float.MaxValue duration. The buff therefore lasts until the cleanup event below
            // removes it, and this event also posts the alert and plays the same cue.
            Events.Add(new GEvent(
                null, 0, 0,
                startTimer.Clone(),
                new AEvent(true, new GEvent("suddenDeath", 0, 1,
                    new TSynch(1f,
                        endTimer.Clone(),
                        new TTime(suddenDeathTime)),
                    new EventAction[] { new ABuff(targets, float.MaxValue, BuffManager.S_SuddenDeath),
                        new AGen(() => UIManager.AddAlertMessage("Sudden Death! All Damage Doubled!"), false),
                        new ACue(SBType.Ability, "waypointArrive") }
                        ))
                ));

            // Unlike the two events above, this GEvent takes its action first and then an array of
            // triggers. The triggers are clones of both endTimer and clearBuffTrigger, and the
            // action strips the sudden-death debuff from the targets by its ID.
            Events.Add(new GEvent(
                null, 1, 0,
                new ATGen(targets, e => e.RemoveDebuffsByID(BuffManager.S_SuddenDeath.ID, 99999), false),
                new EventTrigger[] { endTimer.Clone(), clearBuffTrigger.Clone() }
            ));
        }


        /// <summary>
        /// When a player leaves the faction, this arms a child event that waits 10 seconds and also
        /// checks whether the faction's count, including AI, is below PlayersPerSide. Because the
        /// lambda reads the count when it is evaluated, the result reflects who is present then,
        /// not at the moment the player left. If validAutoEquip is null, the spawned ship falls
        /// back to MissionManager.Rank3E.
        /// </summary>
        private static void AddPlayerLeaveAIReplaceLogic(List<GEvent> Events, FactionType faction,
            byte minRank = 5, byte maxRank = 5, float sageChance = 1, float veteranChance = 1,
            InstanceBool<Equipment> validAutoEquip = null)
        {
            Events.Add(new GEvent(null, 0, 0,
                new TPlayerLeft(faction),
                new AEvent(new GEvent(null, 0, 1,
                    new TSynch(1f, new TTime(10), new TGen(() => ClientManager.GetNumPlayersInFactionIncludingAI(faction) < CurrentMission.NetData.PlayersPerSide, false, 0)),
                    new EventAction[] { new ASpawnProceduralEntity("replacement", null, Vector2.Zero, faction, false, 0, 2, 1, 0.675f, 0.5f, 0.5f, 1, 1, 0, 0, minRank, maxRank, null, new Archetype[] { })
                        { SageChance = sageChance, VeteranChance = veteranChance, ValidAutoEquip = validAutoEquip != null ? validAutoEquip : MissionManager.Rank3E },
                        new ATGen(ETargets.Replacement, e => { e.DynamicHostility = true; e.WasPlayerControlled = true; }, false) }))));
        }

        /// <summary>
        /// Only posts chat notices when a player joins or leaves the given faction; nothing here
        /// changes the enemy ships themselves.
        /// </summary>
        private static void AddPlayerEventDynamicDiffMessageLogic(List<GEvent> Events, FactionType faction)
        {
            Events.Add(new GEvent(null, 0, 0,
                new TPlayerJoin(faction),
                new AGen(() => HudMainScreen.ChatMessage("Enemy ships upgraded.", DrawUtil.TargetReticleGreen, null), false)));

            Events.Add(new GEvent(null, 0, 0,
                new TPlayerLeft(faction),
                new AGen(() => HudMainScreen.ChatMessage("Enemy ships downgraded.", DrawUtil.TargetReticleGreen, null), false)));
        }

        /// <summary>
        /// Calls NetManager.Call_StartMatch once the half-second TSysTime trigger fires.
        /// </summary>
        private static void AddStartMatchVoteLogic(List<GEvent> Events)
        {
            Events.Add(new GEvent(null, 0, 1,
                new TSysTime(.5f),
                new AGen(() => NetManager.Call_StartMatch(), false)));
        }

        #region Level Common

        /// <summary>
        /// Returns one packed action that builds a city grid, optionally adds traffic towers, and
        /// then scales entity lighting. The traffic and attach ranges and the optional piece-style
        /// names reach the generator through the dictionary passed to AGenLevel.
        /// </summary>
        private static EventAction CreateCityAction(ushort sCol, ushort sRow, ushort cols, ushort rows, float trafficMin = 1, float trafficMax = 1, float attachMin = 1, float attachMax = 1, float trafficTowerChance = 1, float lightMultiplierMin = .1f, float lightMultiplierMax = .25f, string name = "city", string shingle = null, string wall = null, string marqee = null, bool fineGrain = false)
        {
            Dictionary<string, object> d = new Dictionary<string, object> { { "TrafficMin", trafficMin }, { "TrafficMax", trafficMax }, { "AttachMin", attachMin }, { "AttachMax", attachMax } };
            // The shingle, wall and marqee keys are added even when their values are null, so the
            // dictionary always holds all seven keys.
            d.Add("shingle", shingle);
            d.Add("wall", wall);
            d.Add("marqee", marqee);

            return new APack(
                    new AGenLevel(name, 0, sCol, sRow, cols, rows,
                        HullManager.LoadAndInitCityPieces, Level.GetCityPiece, Level.CityAttachLogic, null, d, true, FactionType.FreeLancers, 2, 0) { FineGrain = fineGrain },
                    new ABranch(() => Rand.NextDouble() < trafficTowerChance,
                        new AGen(
                            () => Level.CreateTrafficTowers(FactionType.FreeLancers, sCol, cols, sRow, rows, 2, trafficMax),
                            false),
                        new ANull()),
                    new AGen(
                        () => SatelliteManager.MultiplyEntityLighting(MathHelper.Lerp(lightMultiplierMin, lightMultiplierMax, (float)Rand.NextDouble())),
                        true));
        }
        
        /// <summary>
        /// First sets a random light intensity, then ARand picks one of three asteroid generators.
        /// Only the first option passes a loader for the asteroid pieces, while the inhabited and
        /// uninhabited options pass null.
        /// </summary>
        private static EventAction CreateRandomAsteroidEnv(ushort sCol, ushort sRow, ushort cols, ushort rows)
        {
            return new APack(
                    new AGen(() => SetRandomLightIntensity(),
                    false),
                    new ARand(
                        new AGenLevel("asteroidLevel", 0, sCol, sRow, cols, rows,
                            () => HullManager.LoadAndInitAsteroidPieces(true, true, true, false, false, false),
                            Level.GetSparseAsteroidPiece, Level.GenericAsteroidAttachLogic, null, null, true, FactionType.FreeLancers, 1, 0),
                        new AGenLevel("asteroidLevel", 0, sCol, sRow, cols, rows,
                            null, Level.GetInhabitedAsteroidPiece, Level.GenericAsteroidAttachLogic, null, null, true, FactionType.FreeLancers, 1, 0),
                        new AGenLevel("asteroidLevel", 0, sCol, sRow, cols, rows,
                            null, Level.GetUninhabitedAsteroidPiece, Level.GenericAsteroidAttachLogic, null, null, true, FactionType.FreeLancers, 1, 0)));
        }

        
        /// <summary>
        /// Sets a random light intensity, then ARand chooses one of four trailer layouts. Only the
        /// slum option runs the loaders for trailers, trash, factory pieces and stores; the others
        /// pass null.
        /// </summary>
        private static EventAction CreateRandomTrailerEnv(ushort sCol, ushort sRow, ushort cols, ushort rows)
        {
            return new APack(
                    new AGen(() => SetRandomLightIntensity(),
                    false),
                    new ARand(
                        new AGenLevel("trailerLevel", 0, sCol, sRow, cols, rows,
                            () => { HullManager.LoadAndInitTrailers(); HullManager.LoadAndInitTrashPieces(); HullManager.LoadFactoryPieces(); HullManager.LoadAllStores(); },
                            Level.GetTrailerSlum, Level.TrailerAttachLogic, null, null, true, FactionType.FreeLancers, 1, 0),
                        new AGenLevel("trailerLevel", 0, sCol, sRow, cols, rows,
                            null, Level.GetTrailerOutskirt, Level.TrailerAttachLogic, null, null, true, FactionType.FreeLancers, 1, 0),
                        new AGenLevel("trailerLevel", 0, sCol, sRow, cols, rows,
                            null, Level.GetTrailerFactory, (a, p) => { Level.TrailerAttachLogic(a, p); Level.GenericAttach(a, HullManager.FactorySingles, "factory", 1); }, null, null, true, FactionType.FreeLancers, 1, 0),
                        new AGenLevel("trailerLevel", 0, sCol, sRow, cols, rows,
                            null, Level.GetTrailerStore, (a, p) => { Level.TrailerAttachLogic(a, p); Level.GenericAttach(a, HullManager.StoresByName.Values.ToList(), "store", 1); }, null, null, true, FactionType.FreeLancers, 1, 0)
                        ));
        }


        /// <summary>
        /// Adds events to the shared Events field rather than to a passed list. The first event
        /// offers all seven difficulty strings as chat options when the trigger fires, and each
        /// string gets its own "difficultySelected" event. Index j picks
        /// OptionsManager.DifficultySettings[j], so that array must have at least seven entries in
        /// the same order as these strings.
        /// </summary>
        private static void AddDifficultyChatOptionLogic(EventTrigger trigger)
        {
            string[] diffStrings = { "Rookie: For players who are new to space-shooters.", "Runner: For veterans of space-shooters.", "Sage: For players seeking a challenge.", "Arch Sage: For players who don't mind dying.", "Flooded Gate: For players who don't mind dying a lot.", "The Pool: Old School Brutality.", "The Union: Masochists Only." };

            // conversation
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                new AChatOption(diffStrings)));
            for (int i = 0; i < diffStrings.Length; i++)
            {
                // A for-loop variable is shared by every closure, so without this copy each lambda
                // would read i after the loop ends (7) and index past the settings.
                int j = i;
                Events.Add(new GEvent("difficultySelected", 0, 1,
                    new TChatOption(diffStrings[i]),
                    new AGen(() =>
                    {
                        // Applies the chosen difficulty, then saves the options so the choice is
                        // persisted.
                        EventManager.SetDifficulty(OptionsManager.DifficultySettings[j], true, false, false);
                        OptionsManager.Save();
                    }, false)));
            }
        }

        /// <summary>
        /// The TSynch gate combines the given trigger with a check that the primary controller is
        /// not keyboard-and-mouse. The choice of aim or steering is therefore offered only to
        /// players on another controller.
        /// </summary>
        private static void AddAimModeOptionLogic(EventTrigger trigger)
        {
            string option1 = "I would like to aim my ship with the mouse.";
            string option2 = "I would like to steer my ship with the keyboard.";
            // conversation
            Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TGen(() => InputManager.PrimaryController.Index != SPlayerIndex.KeyboardAndMouse, false, 0), trigger.Clone()),
                new AChatOption(option2, option1)));

            // Each answer writes the Aim Mode string under Game through
            // OptionsManager.ChangeString, matching the chat line to the text of its option.
            Events.Add(new GEvent(null, 0, 1, new TChatOption(option1),
                new AGen(() => OptionsManager.ChangeString("Game", "Aim Mode", "Direct/Mouse", true), false)));
            Events.Add(new GEvent(null, 0, 1, new TChatOption(option2),
                new AGen(() => OptionsManager.ChangeString("Game", "Aim Mode", "Steer/Keyboard", true), false)));
        }

        #endregion
    }
}
