/*
 * Builds derived campaign data and handles mission progress and seeds for the static
 * MissionManager. It scans each mission's bonus event actions to record which hulls and equipment
 * the campaign grants, and registers per-mode leaderboard scoring. It picks the next story mission
 * from the pilot's saved "Last Story Mission Played" and "Last Mission Node" strings together with
 * MapManager's mission nodes, and queues the screen changes that move between missions. Named
 * background and mission seeds are read from data files into BGSeeds and MissionSeeds. Per-mission
 * selected seeds are then applied by legacy name, and finally the background overrides run; those
 * overrides read BGSeeds, so LoadSeeds must have run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommunityExpressNS;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Managers;
using CydeTia.Networking;
using CydeTia.Networking.Enums;
using CydeTia.Networking.Helpers;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Missions {
    // Stores all missions in the game. Also stores unlocked missions
    public static partial class MissionManager {
        /// <summary>
        /// Each mission is scanned three times, once per bonus action type, and every hull or
        /// equipment ID found goes through AddUnique into the two lists.
        /// </summary>
        private static void FindAllEquipmentAndHullsUnlockedInCampaign() {
            // Fresh lists replace any earlier ones, so calling this again rebuilds the data rather
            // than adding to it.
            EquipmentUnlockedInMission = new List<ushort>();
            HullsUnlockedInMission = new List<ushort>();

            for(int i = 0; i < Missions.Count; i++) {
                List<EventAction> hullBonuses = Missions[i].GetFilteredEventActions(delegate(EventAction a) {
                    return a is ABonusHull;
                });

                List<EventAction> eqBonuses = Missions[i].GetFilteredEventActions(delegate(EventAction a) {
                    return a is ABonusEQ;
                });

                // A hull template bonus counts twice: each equipment ID in the template goes into
                // the equipment list, and the template's own ID goes into the hull list.
                List<EventAction> hTemplateBonuses = Missions[i].GetFilteredEventActions(delegate(EventAction a) {
                    return a is ABonusHTemplate;
                });

                for(int j = 0; j < hullBonuses.Count; j++) {
                    ABonusHull h = hullBonuses[j] as ABonusHull;
                    HullsUnlockedInMission.AddUnique<ushort>(h.HullId);
                }

                for(int j = 0; j < eqBonuses.Count; j++) {
                    ABonusEQ e = eqBonuses[j] as ABonusEQ;
                    EquipmentUnlockedInMission.AddUnique<ushort>(e.EquipId);
                }

                for(int j = 0; j < hTemplateBonuses.Count; j++) {
                    ABonusHTemplate h = hTemplateBonuses[j] as ABonusHTemplate;
                    for(int k = 0; k < h.Template.EquipmentIDs.Length; k++) {
                        EquipmentUnlockedInMission.AddUnique<ushort>(h.Template.EquipmentIDs[k]);
                    }
                    // The template ID is what UnlockedInMission(Hull) later compares against a
                    // hull's ID.
                    HullsUnlockedInMission.AddUnique<ushort>(h.Template.ID);
                }
            }
        }
        
        /// <summary>
        /// Each entry pairs a sort order and display type with an optional score delegate and a
        /// flag; the online modes pass a fifth delegate that reads NetManager.Score. Time-based
        /// modes pass a null score delegate and sort ascending, while numeric modes sort
        /// descending.
        /// </summary>
        public static void InitializeLeaderboardData() {
            // The zombie survival score is the wave number that EventManager has reached.
            LeaderboardMissions.Add(ZombieSurvival.ID, new LeaderboardData(ELeaderboardSortMethod.Descending, ELeaderboardDisplayType.Numeric, 
                delegate() {
                    // NumericalScore
                    return EventManager.WaveNumber;
                }, 
                false));
            // Wave, gladiator and deathmatch entries are timed, so they supply no score delegate.
            LeaderboardMissions.Add(WaveMode.ID, new LeaderboardData(ELeaderboardSortMethod.Ascending, ELeaderboardDisplayType.TimeSeconds, null, true));
            LeaderboardMissions.Add(GladiatorMode.ID, new LeaderboardData(ELeaderboardSortMethod.Ascending, ELeaderboardDisplayType.TimeSeconds, null, true));
            LeaderboardMissions.Add(Deathmatch.ID, new LeaderboardData(ELeaderboardSortMethod.Ascending, ELeaderboardDisplayType.TimeSeconds, null, true));
            LeaderboardMissions.Add(MOBASolo.ID, new LeaderboardData(ELeaderboardSortMethod.Descending, ELeaderboardDisplayType.Numeric,
                SDLScoreLogic, true));
            LeaderboardMissions.Add(BaseVBase.ID, new LeaderboardData(ELeaderboardSortMethod.Descending, ELeaderboardDisplayType.Numeric,
                SDLScoreLogic, true));
            LeaderboardMissions.Add(ZombieOnline.ID, new LeaderboardData(ELeaderboardSortMethod.Descending, ELeaderboardDisplayType.Numeric,
                delegate() {
                    // NumericalScore
                    return EventManager.WaveNumber;
                },
                false, delegate() {
                    return NetManager.Score;
                }));
            LeaderboardMissions.Add(WaveOnline.ID, new LeaderboardData(ELeaderboardSortMethod.Ascending, ELeaderboardDisplayType.TimeSeconds, null, true, delegate() {
                return NetManager.Score;
            }));
            LeaderboardMissions.Add(GladiatorOnline.ID, new LeaderboardData(ELeaderboardSortMethod.Ascending, ELeaderboardDisplayType.TimeSeconds, null, true, delegate() {
                return NetManager.Score;
            }));
            // The co-op modes use the faction-wide totals from SDLOnlineScoreLogic rather than the
            // local ship alone.
            LeaderboardMissions.Add(MOBACoop.ID, new LeaderboardData(ELeaderboardSortMethod.Descending, ELeaderboardDisplayType.Numeric,
                SDLOnlineScoreLogic, true, delegate() {
                        return NetManager.Score;
                    }));
            LeaderboardMissions.Add(SpireCoop.ID, new LeaderboardData(ELeaderboardSortMethod.Descending, ELeaderboardDisplayType.Numeric,
                SDLOnlineScoreLogic, true, delegate() {
                        return NetManager.Score;
                    }));
        }

        /// <summary>
        /// Scores only the local ship, casting its kill and structure counts to int before applying
        /// the shared formula.
        /// </summary>
        private static int SDLScoreLogic() {
            PlayerShip p = ClientManager.LocalShip;

            return SDLScoreLogic((int)p.KillCount, (int)p.StructuresDestroyed, p.DamageDealt, ClientManager.TotalElapsedGameTimeSeconds);
        }

        /// <summary>
        /// Adds up kills, structures and damage over every entity that shares the local ship's
        /// faction type and counts as a player for bonuses, so allied ships raise the score too.
        /// The shared formula is then applied to those totals.
        /// </summary>
        private static int SDLOnlineScoreLogic() {
            int killCount = 0;
            int structureCount = 0;
            float damageDealt = 0;

            List<Entity> actors = ClientManager.GetEntities(delegate(Entity e) {
                return e.Faction.Type == ClientManager.LocalShip.Faction.Type && e.CountsAsPlayerForBonus();
            });
            for(int i = 0; i < actors.Count; i++) {
                killCount += actors[i].KillCount;
                structureCount += actors[i].StructuresDestroyed;
                damageDealt += actors[i].DamageDealt;
            }

            return SDLScoreLogic(killCount, structureCount, damageDealt, ClientManager.TotalElapsedGameTimeSeconds);
        }

        /// <summary>
        /// The weighted sum is scaled per minute of play. For example, 10 kills, 4 structures and
        /// 50000 damage give 20 + 4 + 5 = 29; times 500 is 14500, and over 300 seconds (5 minutes)
        /// the score is 2900.
        /// </summary>
        private static int SDLScoreLogic(int killCount, int structuresDestroyed, float damageDealt, float time) {
            float numericalScore = 2 * killCount;
            numericalScore += 1 * structuresDestroyed;
            numericalScore += 0.0001f * damageDealt;
            numericalScore *= 500;

            // A time of zero divides by MathUtil.Epsilon rather than by zero.
            numericalScore /= Math.Max(time / 60f, MathUtil.Epsilon);

            // Adding 0.5 before the int cast rounds non-negative scores to the nearest whole
            // number, so 2900.4 becomes 2900 and 2900.5 becomes 2901.
            return (int)(numericalScore + 0.5f);
        }

        /// <summary>
        /// Both getters hand back the stored filter fields Rank4E and Rank5H as they are.
        /// </summary>
        public static InstanceBool<Equipment> GetScenarioEQ() {
            return Rank4E;
        }

        public static InstanceBool<Hull> GetScenarioHulls() {
            return Rank5H;
        }

        /// <summary>
        /// A null name is ignored. An existing name has its seed overwritten, so names stay unique
        /// keys, but two names may hold the same seed.
        /// </summary>
        public static void AddBGSeed(string name, int seed) {
            if(name == null) return;
            if(BGSeeds.ContainsKey(name)) {
                BGSeeds[name] = seed;
            } else {
                BGSeeds.Add(name, seed);
            }
        }

        /// <summary>
        /// Returns without change if newName is null, empty or already taken. oldName must exist,
        /// since the Dictionary indexer throws KeyNotFoundException otherwise. All checks come
        /// before Remove, so a rejected rename leaves the dictionary as it was.
        /// </summary>
        public static void RenameSeed(Dictionary<string, int> seeds, string oldName, string newName) {
            if(seeds.ContainsKey(newName) || newName == "" || newName == null) return;
            int seed = seeds[oldName];
            seeds.Remove(oldName);
            seeds.Add(newName, seed);
        }

        /// <summary>
        /// An absent name is a no-op, because Dictionary.Remove only returns false for a missing
        /// key.
        /// </summary>
        public static void DeleteSeed(Dictionary<string, int> seeds, string seedName) {
            seeds.Remove(seedName);
        }

        /// <summary>
        /// Same add-or-overwrite rule as AddBGSeed, applied to MissionSeeds.
        /// </summary>
        public static void AddMissionSeed(string name, int seed) {
            if(name == null) return;
            if(MissionSeeds.ContainsKey(name)) {
                MissionSeeds[name] = seed;
            } else {
                MissionSeeds.Add(name, seed);
            }
        }

        // Returns the next mission to play in the story mode.
        public static Mission GetCampaignContinueMission() {
            // The pilot stores the mission by legacy name, which MissionIDsByLegacy maps to an
            // index into Missions.
            Mission m = Missions[MissionIDsByLegacy[Pilot.Strings["Last Story Mission Played"]]];
            MissionNode node = m.GetMissionNode();

            // A non-linear node, or an unfinished linear mission, returns the last played mission
            // itself. Once a linear mission is complete, CurrentMission is set to it because
            // GetNextCampaignMission reads both CurrentMission and "Last Mission Node". That node
            // is reset to the mission's own node when it points at a non-story node.
            if(node.IsLinear) {
                if(!m.Completed) {
                    return m;
                } else {
                    CurrentMission = m;
                    MissionNode n = MapManager.MissionNodes[Pilot.Strings["Last Mission Node"]];
                    if(n.Type != MissionNodeType.Story) {
                        Pilot.Strings["Last Mission Node"] = m.MissionNodeName;
                    }
                    return GetNextCampaignMission();
                }
            } else {
                return m;
            }
        }

        public static Mission GetNextCampaignMission() {
            // Tries a chain of fallbacks in order: the current mission for a non-linear node, the
            // next mission inside the last node, the first mission of the story node holding ID +
            // 1, the first incomplete mission of the least-complete story node, and finally the
            // first mission of the intro node. For example, if mission 12 is last in its node, the
            // story node containing mission 13 is tried next.
            MissionNode lastNode = MapManager.MissionNodes[Pilot.Strings["Last Mission Node"]];
            if(!lastNode.IsLinear) {
                return CurrentMission;
            }

            Mission m = lastNode.GetNextMission(CurrentMission.ID);
            if(m != null) return m;

            MissionNode node = MapManager.GetStoryMissionNodeContainingMissionID((ushort)(CurrentMission.ID + 1));
            if(node != null) {
                return node.GetFirstMission();
            }

            node = MapManager.GetStoryMissionNodeWithLowestCompletionRatio();
            if(node != null) {
                return node.GetFirstIncompleteMission();
            }

            return Missions[MapManager.MissionNodes[MapManager.IntroName].MissionIDs[0]];
        }

        public static Mission GetLastPlayedMission() {
            // Uses the general "Last Mission Played" key, not the story-only key read by
            // GetCampaignContinueMission.
            return Missions[MissionIDsByLegacy[Pilot.Strings["Last Mission Played"]]];
        }

        /// <summary>
        /// A mission is listed only if both its node and the mission itself are unlocked. The order
        /// follows the enumeration of MissionNodes' keys.
        /// </summary>
        public static List<Mission> GetUnlockedCampaignMissions() {
            List<Mission> l = new List<Mission>();
            foreach(string s in MapManager.MissionNodes.Keys) {
                MissionNode m = MapManager.MissionNodes[s];
                if(m.IsUnlocked()) {
                    for(int i = 0; i < m.MissionIDs.Count; i++) {
                        Mission mission = Missions[m.MissionIDs[i]];
                        if(mission.Unlocked) {
                            l.Add(mission);
                        }
                    }
                }
            }
            return l;
        }

        public static void DoCampaignMissionCompleteLogic() {
            // Indexes Missions by CurrentMission.ID, relying on each mission sitting at the list
            // index equal to its ID.
            Missions[CurrentMission.ID].Completed = true;

            // Runs after Completed is set, then saves, so the newly unlocked mission is written to
            // the unlock file.
            GetNextCampaignMission().Unlocked = true;

            SaveUnlockData();
        }

        // Returns the name of the given seed. 0 means a random seed, 
        // otherwise returns the saved name of that seed or the seed itself.
        public static string GetCurrentSeed(int seed, Dictionary<string, int> seeds) {
            // Zero is reserved to mean a random seed. If several names share the seed, the first
            // key in enumeration order is returned. A seed with no saved name is shown as its
            // decimal value.
            if(seed == 0) return "Random";
            if(seeds.ContainsValue(seed)) {
                foreach(string s in seeds.Keys) {
                    if(seeds[s] == seed) return s;
                }
            } else {
                return seed.ToString();
            }
            return "";
        }

        /// <summary>
        /// Seeding Rand from the mission's seed means the same mission seed reproduces the same
        /// sequence from Rand.
        /// </summary>
        public static void InitRand() {
            Seed = CurrentMission.MissionSeed;
            Rand = new Random(Seed);
        }

        /// <summary>
        /// The next screen is queued in ScreensToAddOnUnload before RemoveScreen, so it is already
        /// in place when the active gameplay screen unloads and can be added then.
        /// </summary>
        public static void ContinueToNextMission() {
            GameScreenManager.ActiveGameplayScreen.UnloadOnExit = true;
            GameScreenManager.ActiveGameplayScreen.ScreensToAddOnUnload.Add(
                GetNextCampaignMission().CreateNextScreen(false, false));
            GameScreenManager.RemoveScreen(GameScreenManager.ActiveGameplayScreen);
        }

        public static void ContinueToMission(Mission m, bool calledFromMap = true) {
            GameScreenManager.ActiveGameplayScreen.UnloadOnExit = true;
            GameScreenManager.ActiveGameplayScreen.ScreensToAddOnUnload.Add(
                m.CreateNextScreen(calledFromMap, false));
            // Only a launch from the map records the mission's node, which GetNextCampaignMission
            // later starts from.
            if(calledFromMap) {
                Pilot.Strings["Last Mission Node"] = m.MissionNodeName;
            }
            GameScreenManager.RemoveScreen(GameScreenManager.ActiveGameplayScreen);
        }

        /// <summary>
        /// Closes the room to new joiners and stores rejoin data for the chosen mission ID under a
        /// LAN session before switching to that mission's screen.
        /// </summary>
        public static void ChangeMissionVoteLogic(ushort id) {
            NetManager.Room.IsOpen = false;

            SSData.I.SetRejoinData(NetManager.Room.Name, id, NetManager.Room.IsPublic, null, SessionType.LAN);
            GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo(Missions[id].CreateNextScreen(true, true));
        }

        /// <summary>
        /// Marks every mission in every map node both unlocked and completed. Unlike
        /// DoCampaignMissionCompleteLogic, nothing is saved here.
        /// </summary>
        public static void UnlockAllCampaignMissions() {
            foreach(string s in MapManager.MissionNodes.Keys) {
                MissionNode m = MapManager.MissionNodes[s];
                for(int i = 0; i < m.MissionIDs.Count; i++) {
                    Mission mission = Missions[m.MissionIDs[i]];
                    mission.Unlocked = true;
                    mission.Completed = true;
                }
            }
        }

        /// <summary>
        /// Returns false as soon as any mission's background seed equals the given one.
        /// </summary>
        public static bool BGSeedNotInUse(int seed) {
            for(int i = 0; i < Missions.Count; i++) {
                if(Missions[i]._BackgroundSeed == seed) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts only missions whose node passes Pilot.ValidMissionNodeForCompletion.
        /// GetNumberCompleted applies the same filter, so its count can never exceed this total.
        /// </summary>
        public static int GetTotalUnlockable() {
            int total = 0;
            for(int i = 0; i < Missions.Count; i++) {
                if(Pilot.ValidMissionNodeForCompletion(Missions[i].GetMissionNode())) {
                    total++;
                }
            }
            return total;
        }

        public static int GetNumberCompleted() {
            int total = 0;
            for(int i = 0; i < Missions.Count; i++) {
                if(Missions[i].Completed && Pilot.ValidMissionNodeForCompletion(Missions[i].GetMissionNode())) {
                    total++;
                }
            }
            return total;
        }

        /// <summary>
        /// Keeps the missions in list order.
        /// </summary>
        public static List<Mission> GetFilteredList(InstanceBool<Mission> validMission) {
            List<Mission> l = new List<Mission>();
            for(int i = 0; i < Missions.Count; i++) {
                if(validMission(Missions[i])) {
                    l.Add(Missions[i]);
                }
            }
            return l;
        }

        /// <summary>
        /// Draws from ClientManager.Rand, so it does not advance the mission-seeded Rand set by
        /// InitRand.
        /// </summary>
        public static ushort GetRandomMissionID(InstanceBool<Mission> validMission) {
            List<Mission> l = GetFilteredList(validMission);
            return l[ClientManager.Rand.Next(l.Count)].ID;
        }

        // Creates a popup listing the other missions of the current mission node.
        public static UIEvent CreateChangeMissionPop(UIGameScreen screen, UIControl creator, float columnWidthRatio, float rowHeightRatio,
            int numRows = 3, bool branchLeft = false, bool branchUp = false) {
            // The popup is built only when the returned event fires. For example, a 200×40 creator
            // with rowHeightRatio 1, numRows 3 and columnWidthRatio 1.5 gives a 300×120 popup.
            // Without branchLeft it is placed at the creator's right edge; with branchUp, 120 − 40
            // = 80 is added to its top, and with branchLeft its X is moved left by 300.
            return new UIEvent(delegate() {
                Vector2 size = new Vector2(0, creator.DisplayRectangle.Size.Y * rowHeightRatio * numRows);
                Vector2 popSize = new Vector2(creator.DisplayRectangle.Size.X * columnWidthRatio, size.Y);
                Vector2 pos = new Vector2(branchLeft ? creator.DisplayRectangle.Left : creator.DisplayRectangle.Right,
                    creator.DisplayRectangle.Top + (branchUp ? popSize.Y - creator.DisplayRectangle.Size.Y : 0));
                Vector2 popPos = new Vector2(pos.X - (branchLeft ? popSize.X : 0), pos.Y);

                UIList picker = new UIList(UIThemes.Standard, numRows, 0.03f);
                UIPopUpScreen p = GameScreenManager.CreatePopUp(screen, picker, 0.0f, false, creator,
                    pos, size, popPos, popSize);
                // Offers the other missions in the current mission's node, leaving out the current
                // mission itself.
                List<Mission> m = GetFilteredList(delegate(Mission m0) {
                    return m0.MissionNodeName == CurrentMission.MissionNodeName && m0.ID != CurrentMission.ID;
                });

                List<UIControl> controls = new List<UIControl>(m.Count);
                for(int i = 0; i < m.Count; i++) {
                    UIGrid g = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1, p);

                    // The ID is copied into a per-iteration local so that each grid's select
                    // delegate opens its own mission.
                    ushort id = m[i].ID;
                    g.OnSelectLogic = delegate() {
                        GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo(Missions[id].CreateNextScreen(true, false));
                    };
                    g.AddUIControl(0, 0, new UILabel(m[i].Name, null));
                    controls.Add(g);
                }

                picker.SetControls(controls);

                p.SmartDetectAutoCursorFocus();
            });
        }

        /// <summary>
        /// Both lookups read the lists built by FindAllEquipmentAndHullsUnlockedInCampaign, so that
        /// method has to run first.
        /// </summary>
        public static bool UnlockedInMission(Equipment e) {
            return EquipmentUnlockedInMission.Contains(e.ID);
        }

        public static bool UnlockedInMission(Hull h) {
            return HullsUnlockedInMission.Contains(h.ID);
        }

        /// <summary>
        /// Converts the legacy name to an ID, then reads the name of the mission at that index.
        /// </summary>
        public static string LegacyToName(string legacy) {
            return Missions[MissionIDsByLegacy[legacy]].Name;
        }

        /// <summary>
        /// Walks Missions by index and wraps modulo Missions.Count, relying on index matching ID.
        /// Given a mission, it checks that mission first and then all the rest. Without one, it
        /// starts one past CurrentMission.ID (or at 1 when there is none) and stops before coming
        /// back to the start, so the starting mission is not checked. For example, with 5 missions
        /// and current ID 4, it checks 0, 1, 2 and 3. It returns null when no mission matches.
        /// </summary>
        public static Mission GetNextMissionSmart(InstanceBool<Mission> valid, Mission current = null) {
            Mission selected = null;
            ushort selectedID = (ushort)(current == null ?
                (MissionManager.CurrentMission != null ? MissionManager.CurrentMission.ID : 0)
                : current.ID);
            ushort originalID = selectedID;
            if(current == null) {
                selectedID++;
                selectedID %= (ushort)Missions.Count;
            }

            do {
                if(valid(Missions[selectedID])) {
                    return Missions[selectedID];
                }
                selectedID++;
                selectedID %= (ushort)Missions.Count;
            } while(selectedID != originalID);

            return selected;
        }

        /// <summary>
        /// Matches unlocked story missions that still have bonuses left to complete.
        /// </summary>
        public static Mission GetNextIncompleteBonus(Mission current = null) {
            return GetNextMissionSmart(delegate(Mission m) {
                return m.IsStoryMission && m.IsUnlocked() && m.GetNumCompletedBonuses() < m.GetNumBonuses();
            }, current);
        }

        /// <summary>
        /// Matches unlocked story missions not yet completed on the current difficulty index.
        /// </summary>
        public static Mission GetNextIncompleteDifficulty(Mission current = null) {
            return GetNextMissionSmart(delegate(Mission m) {
                return m.IsStoryMission && m.IsUnlocked() && !m.CompletedOnDifficulty(OptionsManager.GetCurrentDifficultyIndex());
            }, current);
        }

        /// <summary>
        /// Returns true when no story mission is incomplete, including when there are no story
        /// missions at all.
        /// </summary>
        public static bool AllStoryMissionsComplete() {
            for(int i = 0; i < Missions.Count; i++) {
                Mission m = Missions[i];
                if(m.IsStoryMission && !m.Completed)
                    return false;
            }
            return true;
        }

        public static bool AllStoryMissionsMastered() {
            return true;
        }

        /// <summary>
        /// Unlocks and completes every story mission. The active hull's legacy name is added to the
        /// current difficulty's entry only for missions that already have a difficulty record on
        /// the pilot.
        /// </summary>
        public static void CompleteAllCampaignOnCurrentDifficulty() {
            for(int i = 0; i < Missions.Count; i++) {
                Mission m = Missions[i];
                if(m.IsStoryMission) {
                    m.Unlocked = true;
                    m.Completed = true;

                    if(Pilot.MissionDifficulties.ContainsKey(m.LegacyName)) {
                        Pilot.MissionDifficulties[m.LegacyName][(byte)OptionsManager.GetCurrentDifficultyIndex()]
                            .AddUnique(HullManager.ActiveShip.Hull.LegacyName);
                    }
                }
            }
        }

        /// <summary>
        /// For each single-player mission that has a bonus record, each bonus key gets the active
        /// hull's legacy name added at the current difficulty index.
        /// </summary>
        public static void CompleteAllSPBonuses() {
            for(int i = 0; i < Missions.Count; i++) {
                Mission m = Missions[i];
                if(!m.IsMultiplayer && Pilot.Bonuses.ContainsKey(m.LegacyName)) {
                    foreach(string s in Pilot.Bonuses[m.LegacyName].Keys) {
                        Pilot.Bonuses[m.LegacyName][s][(byte)OptionsManager.GetCurrentDifficultyIndex()].AddUnique(HullManager.ActiveShip.Hull.LegacyName);
                    }
                }
            }
        }

        /// <summary>
        /// Joins the current mission's legacy name to the name of the lowest difficulty in play,
        /// with an underscore between them.
        /// </summary>
        public static string GetLeaderboardName() {
            return CurrentMission.LegacyName + "_" + OptionsManager.DifficultySettings[EventManager.GetLowestDifficulty()];
        }

        // Load the seeds for everything!
        private static void LoadSeeds() {
            BGSeeds = LoadSpecificSeeds(BGSeedFilename);
            MissionSeeds = LoadSpecificSeeds(MissionSeedFilename);
        }

        private static void LoadSelectedSeeds() {
            // The selected-seed files are keyed by legacy name, and names with no matching mission
            // are skipped in SetSelectedSeedData. The override step runs last so that it sees the
            // background seeds just loaded.
            Dictionary<string, ushort> legacyToId = CollectionUtil.CreateLegacyToID(Missions, delegate(Mission m) { return m.LegacyName; });
            SetSelectedSeedData(legacyToId, LoadSpecificSeeds(SelectedBGSeedFilename), delegate(Mission m, int s) { m._BackgroundSeed = s; });
            SetSelectedSeedData(legacyToId, LoadSpecificSeeds(SelectedMissionSeedFilename), delegate(Mission m, int s) { m._MissionSeed = s; });

            DoBGSeedOverrideLogic();
        }

        private static void SetSelectedSeedData(Dictionary<string, ushort> legacyToId, Dictionary<string, int> seedData, DoubleInstanceMethod<Mission, int> logic) {
            foreach(string name in seedData.Keys) {
                if(legacyToId.ContainsKey(name)) {
                    logic(Missions[legacyToId[name]], seedData[name]);
                }
            }
        }

        // Actually loads and deserializes the seed file into a dictionary and returns it.
        private static Dictionary<string, int> LoadSpecificSeeds(string filename) {
            // Reads the file from the Data folder through the content manager. An empty stream
            // yields an empty dictionary and returns before Close; otherwise each value is parsed
            // with int.Parse.
            BinaryReader b = ClientManager.Game.Content.Load<BinaryReader>(@"Data\" + filename);
            if(b.BaseStream.Length == 0) return new Dictionary<string, int>();
            Dictionary<string, int> d = b.ReadDictionary<int>(delegate(string s) { return int.Parse(s); });
            b.Close();
            return d;
        }

        // Changes the background on missions to the given name and updates the seed properly if it needs to be changed
        private static void DoBGSeedOverrideLogic() {
            // Each call finds missions by the named mission's current background seed, so any
            // other mission sharing that seed is switched as well.
            SwapBGSeeds(LastManStanding._BackgroundSeed, LastManStanding.BGTypeOffset, "Arena1", LastManStanding.StarDensity);
            SwapBGSeeds(HereBeSnacks._BackgroundSeed, HereBeSnacks.BGTypeOffset, "Arena4", HereBeSnacks.StarDensity);
            SwapBGSeeds(Messenger._BackgroundSeed, Messenger.BGTypeOffset, "BlueSaturnBrightBlueSun", Messenger.StarDensity);
            SwapBGSeeds(TheNecklace._BackgroundSeed, TheNecklace.BGTypeOffset, "CelestTinyRubyStarEthereal-BG", TheNecklace.StarDensity);
            SwapBGSeeds(KillPRizzo._BackgroundSeed, LastManStanding.BGTypeOffset, "Arena1", LastManStanding.StarDensity);
            SwapBGSeeds(OutpostNine._BackgroundSeed, OutpostNine.BGTypeOffset, "~CelestAngelWing", OutpostNine.StarDensity);
        }

        /// <summary>
        /// Does nothing if the named seed is absent from BGSeeds. Otherwise every mission still
        /// using oldSeed takes the named seed along with the given offset and star density.
        /// </summary>
        private static void SwapBGSeeds(int oldSeed, float bgOffset, string newSeedName, float starDensity) {
            if(!BGSeeds.ContainsKey(newSeedName)) return;
            int bgSeed = BGSeeds[newSeedName];
            for(int i = 0; i < Missions.Count; i++) {
                if(Missions[i]._BackgroundSeed == oldSeed) {
                    Missions[i]._BackgroundSeed = bgSeed;
                    Missions[i].BGTypeOffset = bgOffset;
                    Missions[i].StarDensity = starDensity;
                }
            }
        }

        public static void SaveUnlockData() {
            StorageManager.SaveUnlockableData<Mission>(UnlockDataFileName, Missions, int.MaxValue);
        }

        /// <summary>
        /// Reload passes true for forceRenitialize. The missions are loaded from
        /// UnlockDataFileName, with UnlockBackup also passed in.
        /// </summary>
        public static void LoadUnlockData(bool forceRenitialize = false) {
            StorageManager.LoadUnlockableData(UnlockDataFileName, Missions, UnlockBackup, forceRenitialize);
        }

        public static void Reload() {
            LoadUnlockData(true);
        }

        public static void Unload() {
            // Clears only CurrentMission; the mission list, seeds and leaderboard data are kept.
            CurrentMission = null;
        }

        private static void InitCleanBlitz() {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void InitTimeForceSurge() {
            PostProcessManager.PlayFeint(null, 1f, true, false);
            PostProcessManager.PlayVisionLoss(1f, 1f, true, false);
        }

        /// <summary>
        /// Points the entity at the host target.
        /// </summary>
        private static void InitLookEnemy(Entity e) {
            e.LookAt(ETargets.Host);
        }

        /// <summary>
        /// Turns the entity toward the positive X direction.
        /// </summary>
        private static void InitLookRight(Entity e) {
            e.LookDir(Vector2.UnitX);
        }

        private static void InitFlanking() {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(0.0666f);
        }

        private static void InitDisarm(Entity e) {
            e.RemoveDebuffsByID(BuffManager.State_Disarm.ID, 99999, 0);
        }

        private static void InitHordes() {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }
    }
}
