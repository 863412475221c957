/*
 * Keeps the player's saved profile in static dictionaries keyed by string constants: float
 * counters, booleans, strings and longs. It also holds nested tables of bonus and difficulty
 * completions, story choices and one-time dialogue flags. Initialize fills the defaults, and
 * InitializeAchievements must run after it because each achievement adds its completion-date slot
 * to Longs. Save writes everything in one fixed binary order, and LoadInner reads that same order
 * back, copying values only into keys the defaults already created. Load runs the reset-and-read
 * sequence and then restores a stored prebuilt hull, while the plex, playtime, leaderboard and
 * prebuilt helpers read and change the same shared dictionaries.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CommunityExpressNS;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Managers
{
    public static class Pilot
    {
        #region Constants

        /// <summary>
        /// Upper bound for the current plex balance; AdjustPlex caps each addition so
        /// Nums[N_CurrentPlex] cannot climb past it.
        /// </summary>
        public const float MaxPlex = 2000000000;

        /// <summary>
        /// Plex-per-hour rate above which UpdatePlexLeaderboard uploads 0 instead of the collected
        /// total.
        /// </summary>
        public const float PlexPerHourCheatThreshold = 500000;

        /// <summary>
        /// Name of the save file, used by Save, LoadInner and StorageManager.SmartLoad.
        /// </summary>
        public const string Filename = "pilotData";

        public const string AchievementLeaderboard = "Achievements";

        public const string PlexLeaderboard = "Plex";

        /// <summary>
        /// The string values of these keys are what Save writes to disk and what LoadInner matches
        /// against. Changing a value leaves the old saved entry unmatched, so the counter falls
        /// back to its default. The N_ keys index Nums.
        /// </summary>
        public const string N_EnemiesDefeated = "Enemies Defeated";

        public const string N_StructuresDestroyed = "Structures Destroyed";

        public const string N_ObjectsDestroyed = "Objects Destroyed";

        public const string N_TimesDefeated = "Times Defeated";

        public const string N_PlayersDefeated = "Players Defeated";

        public const string N_TimesDefeatedByPlayer = "Times Defeated by Player";

        public const string N_CurrentPlex = "Current Plex";

        public const string N_PlexCollected = "Plex Collected";

        public const string N_TimePlayed = "Time Played";


        /// <summary>
        /// Key in Longs for a UTC file time; LoadSafetyLogic checks it and repairs it.
        /// </summary>
        public const string Date_ResearchStart = "Research Began";


        /// <summary>
        /// B_ keys index Bools. "Hangar Unlocked" is also reused as an achievement name in
        /// InitializeAchievements, and so is the shop key.
        /// </summary>
        public const string B_HangarUnlocked = "Hangar Unlocked";

        public const string B_ShopUnlocked = "Shop Unlocked";

        public const string B_ForcedUnlock = "Forced Unlock";


        /// <summary>
        /// Tutorial flags stored in Bools; false means the tutorial has not been dismissed yet.
        /// </summary>
        public const string Tut_KeyUIControls = "Key UI Tut";

        public const string Tut_GamepadUIControls = "Gamepad UI Tut";

        public const string Tut_Hangar = "Hangar Tut";

        public const string Tut_Shop = "Shop Tut";


        /// <summary>
        /// S_ keys index Strings. LoadSafetyLogic repairs the last mission node and the two
        /// last-played mission entries when they name something that does not exist.
        /// </summary>
        public const string S_LastMissionNode = "Last Mission Node";

        public const string S_LastPlayedMission = "Last Mission Played";

        public const string S_LastPlayedStoryMission = "Last Story Mission Played";


        public const string S_CurrentResearchType = "Research Type";

        public const string S_NextResearchType = "Next Research Type";


        public const string S_CurrentResearchSpecific = "Specific Research";

        public const string S_NextResearchSpecific = "Next Specific Research";


        public const string S_ServerCreateName = "Server Create Name";

        public const string S_ServerJoinName = "Server Join Name";


        public const string S_Name = "Player Name";


        /// <summary>
        /// Holds the legacy name of the hull flown as a prebuilt. GetPrebuilt maps it back to a
        /// PlayerShip, and SetPrebuilt writes or clears it.
        /// </summary>
        public const string S_Prebuilt = "Prebuilt";

        #endregion

        #region Save Data

        /// <summary>
        /// Float counters keyed by the N_ constants; AdjustNumber and AdjustPlex change them in
        /// whole-number steps.
        /// </summary>
        public static Dictionary<string, float> Nums;

        /// <summary>
        /// Long values: the research start time plus one completion-time slot per achievement
        /// LegacyName, each added by AddAchievement.
        /// </summary>
        public static Dictionary<string, long> Longs;

        public static Dictionary<string, bool> Bools;

        public static Dictionary<string, string> Strings;

        /// <summary>
        /// True until the pilot closes the hangar's hull tutorial with "Don't Show Again"; kept
        /// in Bools under Tut_Hangar, which is set once the tutorial is done with.
        /// </summary>
        public static bool ShowSelectTutorial
        {
            get { return !Bools[Tut_Hangar]; }
            set { Bools[Tut_Hangar] = !value; }
        }

        /// <summary>
        /// Bonus completions, keyed by mission legacy name, then bonus name, then difficulty index,
        /// ending in the player names that completed it there. GetHighestBonusCompletion reads the
        /// highest difficulty whose list is not empty.
        /// </summary>
        public static Dictionary<string, Dictionary<string, Dictionary<byte, List<string>>>> Bonuses;

        /// <summary>
        /// Mission completions keyed by mission legacy name and difficulty index, each holding
        /// player names; GetHighestMissionCompletion reads it.
        /// </summary>
        public static Dictionary<string, Dictionary<byte, List<string>>> MissionDifficulties;

        /// <summary>
        /// Maps mission legacy name to choice name to the stored value. CheckChoice compares
        /// against it, and SetChoice only overwrites entries that already exist.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> Choices;

        /// <summary>
        /// One-time dialogue flags. Initialize leaves this empty, and Load's reset action calls
        /// MapManager.InitOneTimeDialogues after it.
        /// </summary>
        public static Dictionary<string, bool> OneTimeDialogues;

        /// <summary>
        /// Game time at the previous UpdatePlaytime call, used to measure the elapsed seconds added
        /// to N_TimePlayed.
        /// </summary>
        private static TimeSpan LastPlayTime;

        #endregion

        #region Init

        /// <summary>
        /// Replaces every dictionary with fresh defaults and discards current values. Any later Add
        /// of a key already present here would throw.
        /// </summary>
        public static void Initialize()
        {
            // Zero here means the first UpdatePlaytime after a reset counts all game time since
            // the game began.
            LastPlayTime = TimeSpan.FromSeconds(0);

            //Number Data
            Nums = new Dictionary<string, float>();
            Nums.Add(N_EnemiesDefeated, 0);
            Nums.Add(N_StructuresDestroyed, 0);
            Nums.Add(N_ObjectsDestroyed, 0);
            Nums.Add(N_TimesDefeated, 0);
            Nums.Add(N_PlayersDefeated, 0);
            Nums.Add(N_TimesDefeatedByPlayer, 0);
            // A new profile starts with 30000 plex. It counts both as current plex and as
            // collected plex, so the Moneybags totals include it.
            float startingPlex = 0;
            startingPlex = 30000;
            Nums.Add(N_CurrentPlex, startingPlex);
            Nums.Add(N_PlexCollected, startingPlex);
            Nums.Add(N_TimePlayed, 0);

            //Longs
            Longs = new Dictionary<string, long>();
            // Stored as a UTC file time so LoadSafetyLogic can validate it with
            // DateTime.FromFileTimeUtc.
            Longs.Add(Date_ResearchStart, DateTime.UtcNow.ToFileTimeUtc());

            //Bools
            Bools = new Dictionary<string, bool>();
            Bools.Add(B_HangarUnlocked, true);
            Bools.Add(B_ShopUnlocked, true);
            Bools.Add(Tut_KeyUIControls, false);
            Bools.Add(Tut_GamepadUIControls, false);
            Bools.Add(Tut_Hangar, false);
            Bools.Add(Tut_Shop, false);
            Bools.Add(B_ForcedUnlock, false);

            //Strings
            Strings = new Dictionary<string, string>();
            Strings.Add(S_LastMissionNode, "");
            Strings.Add(S_LastPlayedMission, "");
            Strings.Add(S_LastPlayedStoryMission, "");
            // Research defaults: "Paid" for the type and "None" for the specific research, in both
            // the current and the next slot.
            Strings.Add(S_CurrentResearchType, "Paid");
            Strings.Add(S_NextResearchType, "Paid");
            Strings.Add(S_CurrentResearchSpecific, "None");
            Strings.Add(S_NextResearchSpecific, "None");
            Strings.Add(S_ServerCreateName, "");
            Strings.Add(S_ServerJoinName, "");
            Strings.Add(S_Name, "");
            Strings.Add(S_Prebuilt, "");

            // The completion tables start empty. LoadInner only adds saved players into mission,
            // bonus and difficulty entries already present, so the file's data for any entry
            // missing at load time is dropped.
            Bonuses = new Dictionary<string, Dictionary<string, Dictionary<byte, List<string>>>>();

            MissionDifficulties = new Dictionary<string, Dictionary<byte, List<string>>>();

            Choices = new Dictionary<string, Dictionary<string, string>>();

            OneTimeDialogues = new Dictionary<string, bool>();
        }

        public static List<Achievement> Achievements;

        /// <summary>
        /// Rebuilds the achievement list in a fixed order: difficulty tiers, node mastery and
        /// completion, node bonuses, collector and counter tiers, scenarios, named bonus goals,
        /// unlock goals, and Completionist last. Each entry gets progress and target delegates that
        /// run later and read live manager state. Must run after Initialize, since AddAchievement
        /// adds to Longs.
        /// </summary>
        public static void InitializeAchievements()
        {
            Achievements = new List<Achievement>();
            // Campaign difficulty tiers pay 30000 times the tier number: 30000 for index 0, 60000
            // for index 1, and so on.
            int plexIncrements = 30000;
            int[] plexIntervals;
            int[] enemyIntervals;
            int[] structureIntervals;
            int[] objectIntervals;

            for (int i = 0; i < OptionsManager.DifficultySettings.Length; i++)
            {
                // Each tiered achievement passes a delegate reporting whether the entry added just
                // before it is completed; the first tier passes null instead.
                Achievement prev = null;
                if (i > 0)
                {
                    prev = Achievements[Achievements.Count - 1];
                }
                // Copies the loop counter because a lambda captures the variable itself. Without
                // the copy, every tier would read i after the loop ended, which is past the last
                // index.
                int difficultyIndex = i;
                string difficulty = OptionsManager.DifficultySettings[i];
                AddAchievement(new Achievement(difficulty, "Complete all campaign missions on " + difficulty + " or higher.", () => MissionManager.GetFilteredList((Mission m) => m.IsStoryMission && m.CompletedOnDifficulty(difficultyIndex)).Count, () => MissionManager.GetFilteredList((Mission m) => m.IsStoryMission).Count, plexIncrements * (i + 1), true, prev == null ? null : new OutDelegate<bool>(() => prev.IsCompleted)));
            }
            
            // Story nodes accepted by ValidMissionNodeForCompletion that hold at least one mission
            // get a Mastery achievement. All such nodes except the intro node also get a Complete
            // achievement.
            foreach (string name in MapManager.MissionNodes.Keys)
            {
                if ((MapManager.MissionNodes[name].Type == MissionNodeType.Story) && ValidMissionNodeForCompletion(MapManager.MissionNodes[name]))
                {
                    // numMissions is counted once here and returned as a fixed target. For
                    // example, a node with 4 missions gets a target of 4, with rewards of 12000
                    // for Mastery and 8000 for Complete.
                    int numMissions = MissionManager.GetFilteredList((Mission m) => m.GetMissionNode().Name == name).Count;
                    if (numMissions > 0)
                    {
                        // Length - 2 is the second-highest difficulty; with five settings that is
                        // index 3. CompletedOnDifficulty decides what "or higher" covers.
                        AddAchievement(new Achievement(name + " Mastery", "Complete all missions in [" + name + "] on [" + OptionsManager.DifficultySettings[OptionsManager.DifficultySettings.Length - 2] + "] or higher.", () => MissionManager.GetFilteredList((Mission m) => m.GetMissionNode().Name == name && m.CompletedOnDifficulty(OptionsManager.DifficultySettings.Length - 2)).Count, () => numMissions, 3000 * numMissions));
                        if (name != MapManager.IntroName)
                        {
                            AddAchievement(new Achievement(name + " Complete", "Complete all missions in [" + name + "].", () => MissionManager.GetFilteredList((Mission m) => m.GetMissionNode().Name == name && m.CompletedOnDifficulty(0)).Count, () => numMissions, 2000 * numMissions));
                        }
                    }
                }
            }
            
            // Every non-multiplayer node accepted by ValidMissionNodeForCompletion that has
            // bonuses gets an all-bonuses achievement worth 1500 plex per bonus.
            foreach (string name in MapManager.MissionNodes.Keys)
            {
                if (!MapManager.MissionNodes[name].IsMultiplayer() && ValidMissionNodeForCompletion(MapManager.MissionNodes[name]))
                {
                    int numBonuses = MapManager.MissionNodes[name].GetNumberOfBonuses();
                    if (numBonuses > 0)
                    {
                        AddAchievement(new Achievement(name + ": Bonuses", "Complete all bonuses in [" + name + "].", () => MapManager.MissionNodes[name].GetNumberOfCompleteBonuses(), () => numBonuses, numBonuses * 1500));
                    }
                }
            }

            // Totals span every node that ValidMissionNodeForCompletion accepts, the same filter
            // GetTotalUnlockables and GetTotalCompleted use.
            AddAchievement(new Achievement("Bonus Hunter", "Complete all single player bonuses.", () => MapManager.GetTotalBonusesCompleted(ValidMissionNodeForCompletion), () => MapManager.GetTotalBonuses(ValidMissionNodeForCompletion), 500000));
            
            // Steps of 0.25 are exact in binary floating point, so the loop runs exactly four
            // times (0.25, 0.5, 0.75, 1). The rewards are 6250, 12500, 18750 and 25000.
            for (float percent = 0.25f; percent <= 1; percent += 0.25f)
            {
                Achievement prev = null;
                if (percent > 0.25f)
                {
                    prev = Achievements[Achievements.Count - 1];
                }
                float percentValue = percent;
                string percentString = "" + (MathUtil.ToPercent(percent, 0.01f)) + "%";
                // The target rounds to the nearest item: with 150 unlockable items, the 25% tier
                // needs (int)(37.5 + 0.5) = 38.
                AddAchievement(new Achievement("Item Collector: " + percentString, "Own " + percentString + " of all available equipment.", () => EquipmentManager.GetNumberOwned(), () => (int)(EquipmentManager.GetTotalUnlockable() * percentValue + 0.5f), (int)(25000 * percent), true, prev == null ? null : new OutDelegate<bool>(() => prev.IsCompleted)));
            }
            
            for (float percent = 0.25f; percent <= 1; percent += 0.25f)
            {
                Achievement prev = null;
                if (percent > 0.25f)
                {
                    prev = Achievements[Achievements.Count - 1];
                }
                float percentValue = percent;
                string percentString = "" + (MathUtil.ToPercent(percent, 0.01f)) + "%";
                AddAchievement(new Achievement("Hull Collector: " + percentString, "Own " + percentString + " of all available hulls.", () => HullManager.GetNumberOwned(), () => (int)(HullManager.GetTotalUnlockable() * percentValue + 0.5f), (int)(25000 * percent), true, prev == null ? null : new OutDelegate<bool>(() => prev.IsCompleted)));
            }
            
            // Leading zeros only line the numbers up; C# has no octal literals, so 00250000 is
            // 250000. Rewards are 1% of each target, rounded, so the 250000 tier pays 2500.
            plexIntervals = new int[] { 00250000, 00500000, 01000000, 02500000, 05000000, 10000000, 15000000 };
            for (int i = 0; i < plexIntervals.Length; i++)
            {
                Achievement prev = null;
                if (i > 0)
                {
                    prev = Achievements[Achievements.Count - 1];
                }
                int index = i;
                AddAchievement(new Achievement("Moneybags: " + MathUtil.AddCommasToNumber(plexIntervals[i]), "Collect " + MathUtil.AddCommasToNumber(plexIntervals[i]) + " plex.", () => Nums[N_PlexCollected], () => plexIntervals[index], (int)(plexIntervals[i] * 0.01f + 0.5f), true, prev == null ? null : new OutDelegate<bool>(() => prev.IsCompleted)));
            }
            
            // Ace pays 20 plex per enemy in the target, so the 1000 tier pays 20000.
            enemyIntervals = new int[] { 01000, 02500, 05000, 10000, 15000, 20000, 30000, 50000, 75000 };
            for (int i = 0; i < enemyIntervals.Length; i++)
            {
                Achievement prev = null;
                if (i > 0)
                {
                    prev = Achievements[Achievements.Count - 1];
                }
                int index = i;
                AddAchievement(new Achievement("Ace: " + MathUtil.AddCommasToNumber(enemyIntervals[i]), "Defeat " + MathUtil.AddCommasToNumber(enemyIntervals[i]) + " enemies.", () => Nums[N_EnemiesDefeated], () => enemyIntervals[index], (int)(enemyIntervals[i] * 20 + 0.5f), true, prev == null ? null : new OutDelegate<bool>(() => prev.IsCompleted)));
            }
            
            // Wrecking Ball also pays 20 per structure, so the 500 tier pays 10000.
            structureIntervals = new int[] { 00500, 01250, 02500, 05000, 10000, 15000, 20000 };
            for (int i = 0; i < structureIntervals.Length; i++)
            {
                Achievement prev = null;
                if (i > 0)
                {
                    prev = Achievements[Achievements.Count - 1];
                }
                int index = i;
                AddAchievement(new Achievement("Wrecking Ball: " + MathUtil.AddCommasToNumber(structureIntervals[i]), "Destroy " + MathUtil.AddCommasToNumber(structureIntervals[i]) + " structures.", () => Nums[N_StructuresDestroyed], () => structureIntervals[index], (int)(structureIntervals[i] * 20 + 0.5f), true, prev == null ? null : new OutDelegate<bool>(() => prev.IsCompleted)));
            }
            
            // Scavenger pays 40 per object, so the 250 tier pays 10000.
            objectIntervals = new int[] { 00250, 00500, 01000, 02500, 05000, 07500, 10000 };
            for (int i = 0; i < objectIntervals.Length; i++)
            {
                Achievement prev = null;
                if (i > 0)
                {
                    prev = Achievements[Achievements.Count - 1];
                }
                int index = i;
                AddAchievement(new Achievement("Scavenger: " + MathUtil.AddCommasToNumber(objectIntervals[i]), "Destroy " + MathUtil.AddCommasToNumber(objectIntervals[i]) + " objects.", () => Nums[N_ObjectsDestroyed], () => objectIntervals[index], (int)(objectIntervals[i] * 40 + 0.5f), true, prev == null ? null : new OutDelegate<bool>(() => prev.IsCompleted)));
            }
            
            // The indexer throws if no node is named "Scenarios".
            MissionNode m1 = MapManager.MissionNodes["Scenarios"];
            List<Mission> missionList = m1.GetMissions((Mission m) => true);
            for(int i = 0; i < missionList.Count; i++)
            {
                Mission m = missionList[i];
                // GetHighestMissionCompletion returns 0 when nothing is recorded. So, when Length
                // - 2 is above zero, this goal only reads 1 once a completion at that index or
                // above is stored. The last argument ties the goal to the Scenarios node being
                // unlocked.
                AddAchievement(new Achievement(m.Name, "Complete [" + m.Name + "] on [" + OptionsManager.DifficultySettings[OptionsManager.DifficultySettings.Length - 2] + "] or higher.", () => GetHighestMissionCompletion(m.LegacyName) >= (OptionsManager.DifficultySettings.Length - 2) ? 1 : 0, () => 1, 100000, true, () => MapManager.MissionNodes["Scenarios"].IsUnlocked()));
                // The fixed target of 5 matches the five archetypes passed to
                // GetArchetypeDifficultyCompletions.
                AddAchievement(new Achievement(m.Name + " Mastery", "Complete [" + m.Name + "] on [" + OptionsManager.DifficultySettings[OptionsManager.DifficultySettings.Length - 2] + "] or higher with all solo archetypes.", () => m.GetArchetypeDifficultyCompletions(OptionsManager.DifficultySettings.Length - 2, Archetype.Arsenal, Archetype.Caster, Archetype.Fighter, Archetype.Grappler, Archetype.Rogue), () => 5, 250000));
            }
            
            // Each call adds one goal for a single named bonus in one mission; a null mission adds
            // nothing.
            CreateAndAddSpecificBonusAchievment(MissionManager.Waves, "Why won't you Die?!");
            CreateAndAddSpecificBonusAchievment(MissionManager.SpaceTrash, "Emerald Green");
            CreateAndAddSpecificBonusAchievment(MissionManager.CruiserDefense, "Peanut Butter Sage");
            CreateAndAddSpecificBonusAchievment(MissionManager.GarbageGrappling, "Pure Garbage");
            CreateAndAddSpecificBonusAchievment(MissionManager.TheRatAndTheHawk, "Doctore");
            CreateAndAddSpecificBonusAchievment(MissionManager.TheRatAndTheHawk, "Sanitation Engineer");
            CreateAndAddSpecificBonusAchievment(MissionManager.RostrumTimeLevel, "Sage-Like");
            CreateAndAddSpecificBonusAchievment(MissionManager.ThreeLittlePigs, "The Biggest Baddest Wolf");
            CreateAndAddSpecificBonusAchievment(MissionManager.ItJustGotDramatic, "A New Sage is Born");
            CreateAndAddSpecificBonusAchievment(MissionManager.SpaceRace, "Born Runner");
            CreateAndAddSpecificBonusAchievment(MissionManager.TurretDefense, "Defense of the Moderns");
            CreateAndAddSpecificBonusAchievment(MissionManager.Assassination, "Close Encounters");
            CreateAndAddSpecificBonusAchievment(MissionManager.TeethInTheDark, "Standing Ground");
            CreateAndAddSpecificBonusAchievment(MissionManager.PerliteAndPals, "Pawn to Paw Paw");
            CreateAndAddSpecificBonusAchievment(MissionManager.Regicide, "Cracked Crown");
            CreateAndAddSpecificBonusAchievment(MissionManager.TheNecklace, "Never Tell Me the Odds");

            {
                int highPlex = 50000;
                CreateAndAddSpecificBonusAchievment(MissionManager.Teclado500, "Optimal Run", 0, highPlex);
                CreateAndAddSpecificBonusAchievment(MissionManager.TheOracleOfDvorak, "Ctrl+Alt+D'Leet");
                CreateAndAddSpecificBonusAchievment(MissionManager.InTheThickOfIt, "I'm a Leaf on the Wind");
                CreateAndAddSpecificBonusAchievment(MissionManager.TravelInStyle, "Master Ninja");
                CreateAndAddSpecificBonusAchievment(MissionManager.ExpressBanking, "Vaultuoso");
                CreateAndAddSpecificBonusAchievment(MissionManager.BlackBoxAffair, "Terminated");
                CreateAndAddSpecificBonusAchievment(MissionManager.DefenseOfSeniors, "Super Ghouls and Space Ghosts");
                CreateAndAddSpecificBonusAchievment(MissionManager.WhenLapsCanKill, "Spirit of Cheetah");
                CreateAndAddSpecificBonusAchievment(MissionManager.ThrilledToDeath, "Crowd Favorite");
                CreateAndAddSpecificBonusAchievment(MissionManager.AndZombies, "Zombie Apocalypse");
                CreateAndAddSpecificBonusAchievment(MissionManager.TheCaretaker, "Taking Care of the Caretaker");
                CreateAndAddSpecificBonusAchievment(MissionManager.Martyr, "The Maker");
                CreateAndAddSpecificBonusAchievment(MissionManager.MuckeesMuckstop, "I'm Your Huckleberry");
                CreateAndAddSpecificBonusAchievment(MissionManager.Piracy, "The Hijacker's Guide to the Galaxy");
                CreateAndAddSpecificBonusAchievment(MissionManager.DinersDilemma, "Dine and Bash");
                CreateAndAddSpecificBonusAchievment(MissionManager.DonutsToDrones, "Trench Warfare");
                CreateAndAddSpecificBonusAchievment(MissionManager.StraightAnswer, "You Have Chosen... Wisely");
                CreateAndAddSpecificBonusAchievment(MissionManager.LudumVenatorium, "Ole");
                CreateAndAddSpecificBonusAchievment(MissionManager.JavagabonesResponse, "The Beeps, The Sweeps, and The Creeps");
                CreateAndAddSpecificBonusAchievment(MissionManager.PartingWays, "Now I Am The Master");
                CreateAndAddSpecificBonusAchievment(MissionManager.DivineVengeance, "Retro Game Master", OptionsManager.DifficultySettings.Length - 2, 150000);
                CreateAndAddSpecificBonusAchievment(MissionManager.BreakOnThrough, "Yee-haw!", OptionsManager.DifficultySettings.Length - 2, 150000);

                CreateAndAddAllBonusesInMissionAchievement("Born in the Trenches", MissionManager.TrenchRun);
                CreateAndAddAllBonusesInMissionAchievement("Wheel of Misfortune", MissionManager.SpookTheNatives);
                CreateAndAddAllBonusesInMissionAchievement("King of the Rats", MissionManager.OnlyBrawnRemains);

                CreateAndAddMissionCompleteAchievement("Roll Credits", MissionManager.SecondBastion, 250000);
            }

            // These goals read the title screen's unlock state rather than a counter, so each is 0
            // or 1 against a target of 1.
            AddAchievement(new Achievement("Scenarios Unlocked", "Complete [" + MissionManager.ItJustGotDramatic.Name + "].", () => TitleMainScreen.ScenariosUnlocked() ? 1 : 0, () => 1, 2500));
            AddAchievement(new Achievement(B_HangarUnlocked, "Complete [" + MissionManager.ItJustGotDramatic.Name + "].", () => TitleMainScreen.HangarUnlocked() ? 1 : 0, () => 1, 2500));
            AddAchievement(new Achievement("Multiplayer Unlocked", "Complete [" + MissionManager.ItJustGotDramatic.Name + "].", () => TitleMainScreen.MultiplayerUnlocked() ? 1 : 0, () => 1, 2500));
            AddAchievement(new Achievement(B_ShopUnlocked, "Complete [" + MissionManager.ItJustGotDramatic.Name + "].", () => TitleMainScreen.ShopUnlocked() ? 1 : 0, () => 1, 2500));
            AddAchievement(new Achievement("Starter Pack", "All rank 3 hulls are unlocked with fully equipped starter templates for use in scenarios and multiplayer.", () => TitleMainScreen.ScenariosUnlocked() ? 1 : 0, () => 1, 2500));


            // Completionist counts completed achievements against Count - 1, the number of entries
            // other than itself. Its delegates run later, so they see the finished list.
            AddAchievement(new Achievement("Completionist", "Complete all achievements.", () => GetNumberOfCompleteAchievements(), () => Achievements.Count - 1, 1000000, true, null));


            // Steam receives the legacy names in the same order as the list.
            if (ClientManager.SteamEnabled)
            {
                List<string> legacyAchievementNames = new List<string>(Achievements.Count);
                for (int i = 0; i < Achievements.Count; i++)
                {
                    legacyAchievementNames.Add(Achievements[i].LegacyName);
                }
                CommunityExpress.Instance.UserAchievements.InitializeAchievementList(legacyAchievementNames);
            }
        }

        /// <summary>
        /// Returns null only for a null mission. With difficulty 0 the suffix is "." and the check
        /// is GetHighestBonusCompletion &gt;= 0, which any recorded completion passes because the
        /// method returns -1 when none exist. A higher difficulty names that setting in the
        /// description and adds "or higher" unless it is the top index.
        /// </summary>
        private static Achievement CreateAndAddSpecificBonusAchievment(Mission mission, string bonus, int difficulty = 0, int plex = 10000)
        {
            if (mission == null)
            {
                return null;
            }
            string plexDifficultyName = ".";
            if (difficulty > 0)
            {
                plexDifficultyName = " on [" + OptionsManager.DifficultySettings[difficulty] + "] difficulty" + (difficulty != OptionsManager.DifficultySettings.Length - 1 ? " or higher" : "") + ".";
            }
            return AddAchievement(new Achievement(bonus, "Complete [" + bonus + "] in [" + mission.Name + "]" + plexDifficultyName, () => GetHighestBonusCompletion(mission.LegacyName, bonus) >= difficulty ? 1 : 0, () => 1, plex, true, mission.IsOwned));
        }

        /// <summary>
        /// Progress and target both come from the mission's own bonus counts, read each time the
        /// achievement is evaluated.
        /// </summary>
        private static Achievement CreateAndAddAllBonusesInMissionAchievement(string name, Mission mission, int plex = 10000)
        {
            return AddAchievement(new Achievement(name, "Complete all bonuses in [" + mission.Name + "] mission.", () => mission.GetNumCompletedBonuses(), () => mission.GetNumBonuses(), plex));
        }
        private static Achievement CreateAndAddMissionCompleteAchievement(string name, Mission mission, int plex = 10000)
        {
            return AddAchievement(new Achievement(name, "Complete [" + mission.Name + "] mission.", () => mission.Completed ? 1 : 0, () => 1, plex));
        }

        /// <summary>
        /// Gives each achievement a Longs slot under its LegacyName, seeded with IncompleteDate;
        /// LoadInner later overwrites it with the saved time. Dictionary.Add throws if two
        /// achievements share a LegacyName or one matches an existing Longs key.
        /// </summary>
        private static Achievement AddAchievement(Achievement achievment)
        {
            Longs.Add(achievment.LegacyName, Achievement.IncompleteDate.ToFileTime());
            Achievements.Add(achievment);
            return achievment;
        }
        #endregion

        #region Completion Handling

        /// <summary>
        /// Collects achievements whose HasCompleted is set, which is a separate property from
        /// IsCompleted; nothing is changed here.
        /// </summary>
        public static List<Achievement> GetRecentlyCompletedAchievements()
        {
            List<Achievement> recentlyCompleted = new List<Achievement>();
            for (int i = 0; i < Achievements.Count; i++)
            {
                if (Achievements[i].HasCompleted)
                {
                    recentlyCompleted.Add(Achievements[i]);
                }
            }

            return recentlyCompleted;
        }

        /// <summary>
        /// The list is gathered before any OnComplete call, so changes those calls make do not
        /// alter which achievements are processed. A single Save follows all of them.
        /// </summary>
        public static List<Achievement> DoPendingAchievementCompletions()
        {
            List<Achievement> recentlyCompleted = GetRecentlyCompletedAchievements();
            for (int i = 0; i < recentlyCompleted.Count; i++)
            {
                recentlyCompleted[i].OnComplete();
            }
            Save();
            return recentlyCompleted;
        }

        /// <summary>
        /// Progress is clamped to [0, 1] into SortProgress before sorting. An achievement past its
        /// target, at progress 1.4, therefore ranks the same as one exactly at 1.
        /// </summary>
        public static void SortAchievements(List<Achievement> achievements)
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                achievements[i].SortProgress = MathHelper.Clamp(achievements[i].Progress, 0, 1);
            }
            achievements.Sort(Achievement.Compare);
        }

        /// <summary>
        /// Counts IsCompleted across the whole list, Completionist included.
        /// </summary>
        public static int GetNumberOfCompleteAchievements()
        {
            int numCompleted = 0;
            for (int i = 0; i < Achievements.Count; i++)
            {
                if (Achievements[i].IsCompleted)
                {
                    numCompleted++;
                }
            }
            return numCompleted;
        }
        #endregion

        #region Leaderboards


        /// <summary>
        /// Uploads achievements first, then plex, each as a forced update of the current value.
        /// </summary>
        public static void UpdateLeaderboards()
        {
            UpdateAchievementLeaderboard();
            UpdatePlexLeaderboard();
        }

        public static void UpdateAchievementLeaderboard()
        {
            StorageManager.SetLeaderboardScore(AchievementLeaderboard, Pilot.GetNumberOfCompleteAchievements(), ELeaderboardSortMethod.Descending, ELeaderboardDisplayType.Numeric, ELeaderboardUploadScoreMethod.ForceUpdate, false);
        }

        /// <summary>
        /// secs holds hours played. For example, 1,000,000 plex over 1.5 hours is about 666,667 per
        /// hour, above 500000, so 0 is uploaded. With zero time played, a positive total divides to
        /// infinity and is zeroed; a zero total gives NaN, which fails the comparison, but the
        /// total is already 0.
        /// </summary>
        public static void UpdatePlexLeaderboard()
        {
            int totalGathered = (int)Nums[N_PlexCollected];
            float secs = (float)TimeSpan.FromSeconds(Nums[N_TimePlayed]).TotalHours;
            if (totalGathered / secs > PlexPerHourCheatThreshold)
            {
                totalGathered = 0;
            }
            StorageManager.SetLeaderboardScore(PlexLeaderboard, (int)totalGathered, ELeaderboardSortMethod.Descending, ELeaderboardDisplayType.Numeric, ELeaderboardUploadScoreMethod.ForceUpdate, false);
        }
        #endregion

        #region Save/Load
        /// <summary>
        /// Marker written before the extra achievement data; LoadInner reads that block only when
        /// the stored marker equals this value.
        /// </summary>
        private static ushort SaveID = 10000;

        private static bool DebugAchievementInit = false;

        /// <summary>
        /// Does nothing without a connected storage device. Nums, Bools, Strings and Longs are
        /// written in that order, each as a ushort count followed by key/value pairs, then SaveID
        /// and the four extra tables. LoadInner reads in exactly this order, so any change here
        /// must be mirrored there.
        /// </summary>
        public static void Save()
        {
            if (StorageManager.DeviceConnected)
            {
                BinaryWriter writer;
                StorageManager.Container.OpenFileWrite(Filename, FileAccess.Write, FileShare.Write);
                writer = StorageManager.Container.Writer;

                // Counts are cast to ushort or byte without checks, so a table larger than the
                // cast can hold writes a wrapped count and the reader falls out of step.
                writer.Write((ushort)Nums.Keys.Count);
                foreach (string key in Nums.Keys)
                {
                    writer.Write(key);
                    writer.Write(Nums[key]);
                }

                writer.Write((ushort)Bools.Keys.Count);
                foreach (string key in Bools.Keys)
                {
                    writer.Write(key);
                    writer.Write(Bools[key]);
                }

                writer.Write((ushort)Strings.Keys.Count);
                foreach (string key in Strings.Keys)
                {
                    writer.Write(key);
                    writer.Write(Strings[key]);
                }

                writer.Write((ushort)Longs.Keys.Count);
                foreach (string key in Longs.Keys)
                {
                    writer.Write(key);
                    writer.Write(Longs[key]);
                }

                #region Achievement Extra Data

                // SaveID goes before the extra tables so a reader can tell whether they follow.
                writer.Write(SaveID);

                writer.Write((ushort)Bonuses.Keys.Count);
                foreach (string mission in Bonuses.Keys)
                {
                    writer.Write(mission);
                    // Bonus and difficulty counts are single bytes, so at most 255 bonuses per
                    // mission and 255 difficulties per bonus fit.
                    writer.Write((byte)Bonuses[mission].Keys.Count);
                    foreach (string bonus in Bonuses[mission].Keys)
                    {
                        writer.Write(bonus);
                        writer.Write((byte)Bonuses[mission][bonus].Keys.Count);
                        foreach (byte difficulty in Bonuses[mission][bonus].Keys)
                        {
                            writer.Write(difficulty);
                            writer.Write((ushort)Bonuses[mission][bonus][difficulty].Count);
                            for (int i = 0; i < Bonuses[mission][bonus][difficulty].Count; i++)
                            {
                                writer.Write(Bonuses[mission][bonus][difficulty][i]);
                            }
                        }
                    }
                }

                writer.Write((ushort)MissionDifficulties.Keys.Count);
                foreach (string mission in MissionDifficulties.Keys)
                {
                    writer.Write(mission);
                    writer.Write((byte)MissionDifficulties[mission].Keys.Count);
                    foreach (byte difficulty in MissionDifficulties[mission].Keys)
                    {
                        writer.Write(difficulty);
                        writer.Write((ushort)MissionDifficulties[mission][difficulty].Count);
                        for (int i = 0; i < MissionDifficulties[mission][difficulty].Count; i++)
                        {
                            writer.Write(MissionDifficulties[mission][difficulty][i]);
                        }
                    }
                }

                writer.Write((ushort)Choices.Keys.Count);
                foreach (string mission in Choices.Keys)
                {
                    // Choices write the byte count before the mission name, the reverse of the
                    // other tables; LoadInner reads them in this same order.
                    writer.Write((byte)Choices[mission].Keys.Count);
                    writer.Write(mission);

                    foreach (string choice in Choices[mission].Keys)
                    {
                        writer.Write(choice);
                        writer.Write(Choices[mission][choice]);
                    }
                }

                writer.Write((ushort)OneTimeDialogues.Keys.Count);
                foreach (string key in OneTimeDialogues.Keys)
                {
                    writer.Write(key);
                    writer.Write(OneTimeDialogues[key]);
                }

                #endregion

                StorageManager.Container.Close(true);
            }
        }

        /// <summary>
        /// The reset action rebuilds defaults, achievements and one-time dialogues, clears prebuilt
        /// state and repairs references. With forceReinitialize it runs first and discards the
        /// current data; it is also passed to StorageManager.SmartLoad along with LoadInner.
        /// LoadPrebuilt then reapplies any hull named by the loaded S_Prebuilt.
        /// </summary>
        public static void Load(bool forceReinitialize = false)
        {
            VoidDelegate action = () =>
            {
                // Order matters here: Initialize creates Longs before InitializeAchievements adds
                // achievement slots to it, and MissionManager.DoPilotSaveLogic runs between them.
                Initialize();
                MissionManager.DoPilotSaveLogic();
                InitializeAchievements();
                MapManager.InitOneTimeDialogues();

                ShipBeforePrebuilt = null;
                NonPrebuiltTemplate = null;
                LoadSafetyLogic();
            };
            if (forceReinitialize)
            {
                action();
            }

            StorageManager.SmartLoad(Filename, LoadInner, action);

            LoadPrebuilt();
        }

        /// <summary>
        /// Runs LoadSafetyLogic before reading so references are valid even if the file cannot be
        /// opened. It runs again afterwards to repair names that the file brought in.
        /// </summary>
        private static void LoadInner()
        {
            LoadSafetyLogic();
            if (StorageManager.DeviceConnected)
            {
                // If the file cannot be opened, the method returns here and current values stay as
                // they were.
                if (!StorageManager.Container.OpenFileRead(Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    return;
                BinaryReader reader = StorageManager.Container.Reader;

                // Values are read into local tables first and copied only for keys that already
                // exist. Unknown saved keys are dropped, and keys missing from the file keep their
                // defaults.
                Dictionary<string, float> numLocal = new Dictionary<string, float>();
                ushort numsCount = reader.ReadUInt16();
                for (int i = 0; i < numsCount; i++)
                {
                    numLocal.Add(reader.ReadString(), reader.ReadSingle());
                }

                Dictionary<string, bool> boolsLocal = new Dictionary<string, bool>();
                numsCount = reader.ReadUInt16();
                for (int i = 0; i < numsCount; i++)
                {
                    boolsLocal.Add(reader.ReadString(), reader.ReadBoolean());
                }

                Dictionary<string, string> stringsLocal = new Dictionary<string, string>();
                numsCount = reader.ReadUInt16();
                for (int i = 0; i < numsCount; i++)
                {
                    stringsLocal.Add(reader.ReadString(), reader.ReadString());
                }

                Dictionary<string, long> longLocal = new Dictionary<string, long>();
                // A file that ends right after the strings loads with no long values.
                numsCount = (reader.BaseStream.Position != reader.BaseStream.Length ? reader.ReadUInt16() : (ushort)0);
                for (int i = 0; i < numsCount; i++)
                {
                    longLocal.Add(reader.ReadString(), reader.ReadInt64());
                }

                foreach (string s in numLocal.Keys)
                {
                    if (Nums.ContainsKey(s))
                    {
                        Nums[s] = numLocal[s];
                    }
                }
                foreach (string s in boolsLocal.Keys)
                {
                    if (Bools.ContainsKey(s))
                    {
                        Bools[s] = boolsLocal[s];
                    }
                }
                foreach (string s in stringsLocal.Keys)
                {
                    if (Strings.ContainsKey(s))
                    {
                        Strings[s] = stringsLocal[s];
                    }
                }
                foreach (string s in longLocal.Keys)
                {
                    if (Longs.ContainsKey(s))
                    {
                        Longs[s] = longLocal[s];
                    }
                }

                #region Achievement Extra Data

                // The extra block is read only when bytes remain and the marker matches SaveID;
                // otherwise every table keeps its current contents.
                if (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    ushort id = reader.ReadUInt16();
                    if (id == SaveID)
                    {
                        ushort missionCount = reader.ReadUInt16();
                        for (int i = 0; i < missionCount; i++)
                        {
                            string mission = reader.ReadString();
                            byte bonusCount = reader.ReadByte();
                            for (int j = 0; j < bonusCount; j++)
                            {
                                string bonus = reader.ReadString();
                                byte diffCount = reader.ReadByte();
                                for (int k = 0; k < diffCount; k++)
                                {
                                    byte difficulty = reader.ReadByte();
                                    ushort countCount = reader.ReadUInt16();
                                    for (int m = 0; m < countCount; m++)
                                    {
                                        // Every string is read even when it is discarded, keeping
                                        // the reader aligned with the fields that follow. A player
                                        // is added only when the mission, bonus and difficulty
                                        // entry exists and does not already list that name.
                                        string player = reader.ReadString();
                                        if (Bonuses.ContainsKey(mission) && Bonuses[mission].ContainsKey(bonus) && Bonuses[mission][bonus].ContainsKey(difficulty))
                                        {
                                            if (!Bonuses[mission][bonus][difficulty].Contains(player))
                                            {
                                                Bonuses[mission][bonus][difficulty].Add(player);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        missionCount = reader.ReadUInt16();
                        for (int i = 0; i < missionCount; i++)
                        {
                            string mission = reader.ReadString();
                            byte diffCount = reader.ReadByte();
                            for (int j = 0; j < diffCount; j++)
                            {
                                byte difficulty = reader.ReadByte();
                                ushort playerCount = reader.ReadUInt16();
                                for (int m = 0; m < playerCount; m++)
                                {
                                    string player = reader.ReadString();
                                    if (MissionDifficulties.ContainsKey(mission) && MissionDifficulties[mission].ContainsKey(difficulty))
                                    {
                                        if (!MissionDifficulties[mission][difficulty].Contains(player))
                                        {
                                            MissionDifficulties[mission][difficulty].Add(player);
                                        }
                                    }
                                }
                            }
                        }

                        // Each choice group is read count first, then mission name, matching Save.
                        // Only existing choice keys are overwritten.
                        missionCount = reader.ReadUInt16();

                        for (int i = 0; i < missionCount; i++)
                        {
                            byte choiceCount = reader.ReadByte();
                            string mission = reader.ReadString();
                            for (int m = 0; m < choiceCount; m++)
                            {
                                string choice = reader.ReadString();
                                string playerName = reader.ReadString();
                                if (Choices.ContainsKey(mission) && Choices[mission].ContainsKey(choice))
                                {
                                    Choices[mission][choice] = playerName;
                                }
                            }
                        }

                        // Only dialogue keys already present are updated.
                        ushort count = reader.ReadUInt16();
                        for (int i = 0; i < count; i++)
                        {
                            string key = reader.ReadString();
                            bool value = reader.ReadBoolean();
                            if (OneTimeDialogues.ContainsKey(key))
                            {
                                OneTimeDialogues[key] = value;
                            }
                        }

                    }
                }
                #endregion
                StorageManager.Container.Close(true);
            }
            // This second pass repairs references that the loaded strings may have broken.
            LoadSafetyLogic();
        }

        /// <summary>
        /// Forces a full reset before loading.
        /// </summary>
        public static void Reload()
        {
            Load(true);
        }

        /// <summary>
        /// Unlocks on Steam, by legacy name, every achievement that is already complete.
        /// </summary>
        public static void DoSteamAchievementOnLoad()
        {
            if (ClientManager.SteamEnabled)
            {
                for (int i = 0; i < Achievements.Count; i++)
                {
                    if (Achievements[i].IsCompleted)
                    {
                        CommunityExpress.Instance.UserAchievements.UnlockAchievement(Achievements[i].LegacyName, true);
                    }
                }
            }
        }

        /// <summary>
        /// The node check must come first, because MissionNotFoundSafetyLogic looks up the node
        /// named by S_LastMissionNode. Keys.First throws on an empty MissionNodes.
        /// </summary>
        private static void LoadSafetyLogic()
        {
            if (!MapManager.MissionNodes.ContainsKey(Pilot.Strings[Pilot.S_LastMissionNode]))
            {
                Pilot.Strings[Pilot.S_LastMissionNode] = MapManager.MissionNodes.Keys.First();
            }

            MissionNotFoundSafetyLogic(S_LastPlayedMission);
            MissionNotFoundSafetyLogic(S_LastPlayedStoryMission);

            // FromFileTimeUtc throws for a negative or out-of-range value; in that case the
            // research start is reset to now.
            try
            {
                DateTime.FromFileTimeUtc(Longs[Date_ResearchStart]);
            }
            catch (Exception)
            {
                Longs[Date_ResearchStart] = DateTime.UtcNow.ToFileTimeUtc();
            }
        }
        #endregion

        #region Prebuilits

        /// <summary>
        /// The active ship saved by LoadPrebuilt before a prebuilt replaced it. SetPrebuilt(null)
        /// and Load's reset action clear it.
        /// </summary>
        public static PlayerShip ShipBeforePrebuilt = null;
        /// <summary>
        /// Snapshot of the chosen hull's own setup, taken before its prebuilt data is applied, so
        /// SetPrebuilt can put it back when switching away.
        /// </summary>
        public static HullTemplateData NonPrebuiltTemplate = null;

        public static string PrebuiltEquipWarning = "Prebuilt hulls cannot have their equipment modified.";
        public static string PrebuiltBindingWarning = "Prebuilt hulls cannot have their bindings modified.";

        /// <summary>
        /// Reapplies a stored prebuilt without saving, first remembering the ship that was active.
        /// </summary>
        public static void LoadPrebuilt()
        {
            if (GetPrebuilt() != null)
            {
                ShipBeforePrebuilt = HullManager.ActiveShip;
                Pilot.SetPrebuilt(GetPrebuilt().Hull, false);
            }
        }

        /// <summary>
        /// Switches to the Hadrian prebuilt only when no prebuilt is set, without saving.
        /// </summary>
        public static void ForcePrebuilt()
        {
            if (GetPrebuilt() == null)
            {
                SetPrebuilt(HullManager.A5_Hadrian, false);
            }
        }

        /// <summary>
        /// When the stored mission legacy name is unknown, picks the last completed mission in the
        /// last mission node's order, or the node's first mission if none is completed. For
        /// example, missions A done, B done and C not done give B. If the node has no missions,
        /// indexing [0] throws.
        /// </summary>
        private static void MissionNotFoundSafetyLogic(string key)
        {
            if (!MissionManager.MissionIDsByLegacy.ContainsKey(Pilot.Strings[key]))
            {
                MissionNode mn = MapManager.MissionNodes[Pilot.Strings[Pilot.S_LastMissionNode]];
                int index = 0;
                for(int i = 0; i < mn.MissionIDs.Count; i++)
                {
                    Mission m = MissionManager.Missions[(int)mn.MissionIDs[i]];
                    if (m.Completed)
                    {
                        index = i;
                    }
                }
                Pilot.Strings[key] = MissionManager.Missions[(int)mn.MissionIDs[index]].LegacyName;
            }
        }
        #endregion

        #region Misc

        /// <summary>
        /// Sets both unlock flags without saving.
        /// </summary>
        public static void UnlockAll()
        {
            Bools[B_HangarUnlocked] = true;
            Bools[B_ShopUnlocked] = true;
        }

        /// <summary>
        /// Sums equipment, hulls, missions, achievements and bonuses from their managers, matching
        /// GetTotalCompleted term by term.
        /// </summary>
        private static int GetTotalUnlockables()
        {
            int sum = EquipmentManager.GetTotalUnlockable();
            sum += HullManager.GetTotalUnlockable();
            sum += MissionManager.GetTotalUnlockable();
            sum += Achievements.Count;
            sum += MapManager.GetTotalBonuses(ValidMissionNodeForCompletion);
            return sum;
        }

        private static int GetTotalCompleted()
        {
            int sum = EquipmentManager.GetNumberOwned();
            sum += HullManager.GetNumberOwned();
            sum += MissionManager.GetNumberCompleted();
            sum += GetNumberOfCompleteAchievements();
            sum += MapManager.GetTotalBonusesCompleted(ValidMissionNodeForCompletion);
            return sum;
        }

        /// <summary>
        /// If there are zero unlockables, this float division gives NaN or infinity rather than
        /// throwing.
        /// </summary>
        public static float GetTotalCompletionRatio()
        {
            return (float)GetTotalCompleted() / (float)GetTotalUnlockables();
        }
        /// <summary>
        /// Formats as "[completed, total]", recomputing both sums.
        /// </summary>
        public static string GetTotalCompletionRatioString()
        {
            return "[" + GetTotalCompleted() + ", " + GetTotalUnlockables() + "]";
        }

        /// <summary>
        /// The balance is rounded to a whole number, then the change is capped at MaxPlex minus the
        /// balance and truncated. For example, a balance of 1000 and an adjustment of 250.7 give
        /// 1000 + 250 = 1250, while N_PlexCollected grows by the rounded 251. Negative adjustments
        /// lower the balance with no floor at zero, and they never reduce N_PlexCollected because
        /// of Math.Max(0, ...).
        /// </summary>
        public static int AdjustPlex(float adjustment)
        {
            int currentPlexLocal = (int)(Nums[N_CurrentPlex] + 0.5f);

            int adjustmentAsIntLocal = (int)(adjustment + 0.5f);

            currentPlexLocal = currentPlexLocal + (int)Math.Min(adjustment, MaxPlex - currentPlexLocal);
            Nums[N_CurrentPlex] = currentPlexLocal;

            AdjustNumber(N_PlexCollected, Math.Max(0, adjustmentAsIntLocal), 0, int.MaxValue);

            return currentPlexLocal;
        }

        /// <summary>
        /// Truncates the stored float.
        /// </summary>
        public static int CurrentPlex
        {
            get { return (int)Nums[Pilot.N_CurrentPlex]; }
        }

        /// <summary>
        /// Adds plex gathered in the running mission, scaled by difficulty, before that plex is
        /// banked.
        /// </summary>
        public static int CurrentPlexPlusPending
        {
            get { return CurrentPlex + GetPendingPlex(); }
        }

        /// <summary>
        /// The added amount is capped at max minus current and truncated to an int, then the result
        /// is raised to at least min. For example, 10 plus 2.9 gives 12, and 5 plus -8 with min 0
        /// gives 0.
        /// </summary>
        public static void AdjustNumber(string key, float amount, float min = 0, float max = int.MaxValue)
        {
            float current = Nums[key];
            Nums[key] += (int)Math.Min(amount, max - current);
            Nums[key] = Math.Max(min, Nums[key]);
        }

        public static int GetLabLevel()
        {
            return 10;
        }

        /// <summary>
        /// With GetLabLevel fixed at 10, the cost is (10 + 1) * 4000 = 44000.
        /// </summary>
        public static int GetLabUpgradeCost()
        {
            return (GetLabLevel() + 1) * 4000;
        }

        /// <summary>
        /// Always reports full access.
        /// </summary>
        public static AccessType Access { get { return AccessType.Full; } }

        /// <summary>
        /// Networked missions are not stored as the last played mission, but a mission on a story
        /// node is stored as the last story mission either way. Saves right away.
        /// </summary>
        public static void SetMissionPlayedData(Mission mission)
        {
            if (!mission.IsNetworked)
            {
                Pilot.Strings[Pilot.S_LastPlayedMission] = mission.LegacyName;
            }
            if (mission.GetMissionNode().Type == MissionNodeType.Story)
            {
                Pilot.Strings[Pilot.S_LastPlayedStoryMission] = mission.LegacyName;
            }
            Pilot.Save();
        }

        /// <summary>
        /// LastPlayTime moves to now even when AdjustNumber's int cast drops a fraction, so a
        /// dropped fraction is not carried into the next call.
        /// </summary>
        public static void UpdatePlaytime()
        {
            TimeSpan now = ClientManager.GameTime.TotalGameTime;

            Pilot.AdjustNumber(Pilot.N_TimePlayed, MathUtil.RoundToNearestMultipleOf((float)(now.Subtract(LastPlayTime).TotalSeconds), 1));

            LastPlayTime = now;
        }

        /// <summary>
        /// Returns -1 when no difficulty has a recorded player, which is why the result is a short
        /// rather than a byte. Otherwise it returns the highest difficulty index with a non-empty
        /// list.
        /// </summary>
        public static short GetHighestBonusCompletion(string mission, string bonus)
        {
            short highestCompletion = -1;
            if (Bonuses.ContainsKey(mission))
            {
                if (Bonuses[mission].ContainsKey(bonus))
                {
                    foreach (byte difficulty in Bonuses[mission][bonus].Keys)
                    {
                        if (Bonuses[mission][bonus][difficulty].Count > 0)
                        {
                            highestCompletion = Math.Max(highestCompletion, difficulty);
                        }
                    }
                }
            }
            return highestCompletion;
        }

        /// <summary>
        /// Returns 0 both when nothing is recorded and when only difficulty 0 is, so callers cannot
        /// tell those cases apart.
        /// </summary>
        public static byte GetHighestMissionCompletion(string mission)
        {
            byte highestCompletion = 0;
            if (MissionDifficulties.ContainsKey(mission))
            {
                foreach (byte difficulty in MissionDifficulties[mission].Keys)
                {
                    if (MissionDifficulties[mission][difficulty].Count > 0)
                    {
                        highestCompletion = Math.Max(highestCompletion, difficulty);
                    }
                }
            }
            return highestCompletion;
        }

        /// <summary>
        /// A missing mission or choice entry counts as no match; the stored value is compared
        /// ordinally, ignoring case.
        /// </summary>
        public static bool CheckChoice(Mission mission, string name, string choice)
        {
            if (!Choices.ContainsKey(mission.LegacyName))
            {
                return false;
            }
            if (!Choices[mission.LegacyName].ContainsKey(name))
            {
                return false;
            }
            return String.Compare(Choices[mission.LegacyName][name], choice, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// A null mission, or an entry that does not already exist, is ignored, so choices must be
        /// registered in Choices beforehand.
        /// </summary>
        public static void SetChoice(Mission mission, string name, string choice)
        {
            if (mission != null)
            {
                if (Choices.ContainsKey(mission.LegacyName))
                {
                    if (Choices[mission.LegacyName].ContainsKey(name))
                    {
                        Choices[mission.LegacyName][name] = choice;
                    }
                }
            }
        }

        #endregion

        #region Mission Completion Helper

        /// <summary>
        /// Nodes that list "Locked" among their dependencies are left out of completion totals and
        /// several achievements.
        /// </summary>
        public static bool ValidMissionNodeForCompletion(MissionNode m)
        {
            return !m.Dependencies.Contains("Locked");
        }

        #endregion

        #region Prebuilt / Active Ship

        /// <summary>
        /// Returns null when the stored name is not a known hull legacy name.
        /// </summary>
        public static PlayerShip GetPrebuilt()
        {
            string legacyname = Strings[S_Prebuilt];
            if (HullManager.HullLegacyToID.ContainsKey(legacyname))
            {
                return HullManager.PlayerShips[(int)HullManager.HullLegacyToID[legacyname]];
            }
            return null;
        }

        /// <summary>
        /// If a prebuilt is active and a snapshot exists, the snapshot is applied back to that ship
        /// first. Given a hull, its current setup is snapshotted, its prebuilt data applied, and it
        /// becomes the active ship. Given null, only the stored name and ShipBeforePrebuilt are
        /// cleared; the active ship stays as it is.
        /// </summary>
        public static void SetPrebuilt(Hull hull = null, bool save = true)
        {
            PlayerShip currentPrebuilt = GetPrebuilt();
            if (currentPrebuilt != null && NonPrebuiltTemplate != null)
            {
                NonPrebuiltTemplate.ApplyDataToPlayerShip(currentPrebuilt);
            }
            if (hull != null)
            {
                NonPrebuiltTemplate = new HullTemplateData("NonPrebuiltTemplate", HullManager.PlayerShips[(int)hull.ID]);
                Strings[S_Prebuilt] = hull.LegacyName;
                HullManager.Prebuilts[hull.ID].ApplyDataToPlayerShip(HullManager.PlayerShips[(int)hull.ID]);
                HullManager.ActiveShip = HullManager.PlayerShips[(int)hull.ID];
            }
            else
            {
                ShipBeforePrebuilt = null;
                Strings[S_Prebuilt] = "";
            }
            if (save)
            {
                Save();
            }
        }

        public static bool UsingPrebuilt { get { return GetPrebuilt() != null; } }

        /// <summary>
        /// Looks the name up in HullManager.PrebuiltNames by hull ID; GetPrebuilt runs twice.
        /// </summary>
        public static string PrebuiltName { get { return GetPrebuilt() == null ? "" : HullManager.PrebuiltNames[GetPrebuilt().Hull.ID]; } }
        #endregion

        #region Plex Related

        /// <summary>
        /// Returns zero outside a gameplay screen or without a local ship. For example, 1200 plex
        /// gathered at a multiplier of 1.5 gives (int)(1800 + 0.5) = 1800.
        /// </summary>
        public static int GetPendingPlex()
        {
            if (GameScreenManager.ActiveGameplayScreen == null || ClientManager.LocalShip == null)
            {
                return 0;
            }
            return (int)(ClientManager.LocalShip.PlexGathered * EventManager.GetDifficultyPlexMultiplier() + 0.5f);
        }

        /// <summary>
        /// Buys the hull for its full cost in plex, unlocks and owns it, and saves. Callers allow
        /// the purchase on current plus pending plex, so during a mission the balance may fall
        /// below zero until the mission's plex is banked.
        /// </summary>
        public static void Buy(ushort hullId)
        {
            Hull hull = HullManager.Hulls[hullId];
            AdjustPlex(-hull.FullCost);
            // The hull flags change after the plex deduction, and both the pilot data and the hull
            // unlock data are saved.
            hull.Unlocked = true;
            hull.Owned = true;
            Save();
            HullManager.SaveUnlockData();
        }

        #endregion

        #region Debug

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from builds without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        public static void CreateAchievementTextDoc()
        {
            string text = "";
            for (int i = 0; i < Achievements.Count; i++)
            {
                text += "(" + (i + 1) + ") " + Achievements[i].LegacyName + " - " + Achievements[i].Description + "\r\r";
            }
            // The crash log directory is created first because File.Open with FileMode.Create does
            // not create missing folders.
            Directory.CreateDirectory(ClientManager.GetUserCrashLogDir());
            FileStream stream = System.IO.File.Open(System.IO.Path.Combine(ClientManager.GetUserCrashLogDir(), "Achievements.txt"), FileMode.Create);
            BinaryWriter fstream = new BinaryWriter(stream);

            // BinaryWriter.Write(string) writes a length prefix before the characters, so the file
            // starts with that prefix rather than plain text.
            fstream.Write(text);

            fstream.Close();
            stream.Close();
        }

        /// <summary>
        /// Overwrites every achievement's CompletionTime with the given date's file time, whether
        /// or not the achievement is complete.
        /// </summary>
        public static void SetAchievementCompletionDates(DateTime date)
        {
            for (int i = 0; i < Achievements.Count; i++)
            {
                Achievements[i].CompletionTime = date.ToFileTime();
            }
        }
        #endregion
    }
}
