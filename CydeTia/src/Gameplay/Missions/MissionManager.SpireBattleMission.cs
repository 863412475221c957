/*
 * Builds a two-faction spire battle in which CIR and Runners each hold a large base at opposite
 * ends of a 2-by-8 level. CreateSpireBattleMission sets the shared rows and columns fields,
 * constructs the Mission from them, and then appends GEvent entries to the class's Events list
 * instead of passing them to the Mission. Each entry pairs triggers (time, spawn, kill, vote,
 * named event) with actions. Named events chain: manned kills fire "runnerDeath" or "cirDeath",
 * which drive hostility shifts, and destroying a large base feeds "gameOver", which drives
 * "exiting", the score write and the shop. The singlePlayer and isVersus flags choose the vote
 * logic, player buffs and Runner-side bonuses.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items;
using CydeTia.GUI;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Networking.Enums;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using Camera = CydeTia.Graphics.Cameras.Camera;

namespace CydeTia.Gameplay.Missions {
	public static partial class MissionManager {
        #region Battle Engine

        /// <summary>
        /// Returns the configured Mission; every event it needs is added to Events as a side
        /// effect, so Events must be the list that will run alongside this mission.
        /// </summary>
        private static Mission CreateSpireBattleMission(string legacyName, float timeToInitialSpawn = 3f, float piloting = .5f,float sageChance = 0f, byte rank = Hull.MaxRank, bool singlePlayer = true, InstanceBool<Equipment> validAutoEquip = null, float minHostility = .5f, float maxHostility = .5f, float hostilityPower = 1f, FactionType playerFaction = FactionType.CIR, bool isVersus = false) {
            // C# default parameter values must be compile-time constants, so the Rank2E filter
            // can't be the declared default; null stands in for it here.
            if (validAutoEquip == null) {
                validAutoEquip = Rank2E;
            }
            // rows and columns are shared static fields, not locals, and must be assigned before
            // Level.CreateBounds and CreateRandomEnvironment read them below.
            rows = 2;
            columns = 8;
            Mission mission = new Mission(legacyName, 0, 0,
                                          Level.CreateBounds(columns, rows),
                                          FactionType.CIR, null, 250, true, true, true, null, true, validAutoEquip,
                                          HullSelectType.Free, null);
            // AI command handling is switched on for this mission mode.
            mission.AICommandsEnabled = true;

            // A null trigger is passed, and the local player is spawned at the origin under
            // playerFaction.
            Events.Add(new GEvent(null, new EventAction[] {
                                                              new ASpawnLocalPlayer(Vector2.Zero, playerFaction, 0, 2, 1, false, null)
                                                          }));

            // Multiplayer only: AI takes over for players who leave on either side, and the match
            // waits for a start vote.
            if (!singlePlayer) {
                AddPlayerLeaveAIReplaceLogic(Events, FriendlyFaction, 5, 5);
                AddPlayerLeaveAIReplaceLogic(Events, EnemyFaction, 5, 5);
                AddStartMatchVoteLogic(Events);
                // Once the StartMatch vote passes, a 3-second notice is queued and both factions'
                // spawn timers are set to 3 seconds, so players spawn as the notice ends.
                Events.Add(new GEvent(null, 0, 1, new TVote(VoteType.StartMatch, VoteState.Passed),
                                                 new EventAction[] {
                                                     new AEvent(new GEvent(null, 0, 1, new TTime(3.0f, "Match about to begin..."))), 
                                                     new AGen(delegate {
                                                                  // The timers are indexed by CIR and Runners directly
                                                                  // rather than through FriendlyFaction and
                                                                  // EnemyFaction.
                                                                  ClientManager.SpawnTimers[FactionType.CIR].TimeTillNextSpawn = 3f;
                                                                  ClientManager.SpawnTimers[FactionType.Runners].TimeTillNextSpawn = 3f;
                                                              })
                                                 }));
            }

            // The first manned spawn switches music to the normal/difficult playlist.
            Events.Add(new GEvent(null, 0, 1, new TSpawn(ETargets.Manned, 1), new AMusic(AudioManager.PList_NormalAndDifficult)));

            // The random environment is placed at time zero using the rows value set above.
            CreateRandomEnvironment(Events, new TTime(0f), 0, 2, rows, 4);
			
			// When the Runner hub dies, all CIR get invulnerability lasting float.MaxValue seconds
			// and the Runner spawn timer is set to float.MaxValue, which halts Runner
			// reinforcement for the rest of the match.
			Events.Add(new GEvent("runnerSpireDead", 0, 1, new TKill(ETargets.RunnerLargeBaseHub, 1), new EventAction[] {
				new ABuff(ETargets.CIR, float.MaxValue, BuffManager.E_Invulnerability),
                new ASetSpawnTimer(new SpawnTimer(FactionType.Runners, float.MaxValue))
			}));

            // Mirror of the Runner-hub event: losing the CIR hub makes the Runners invulnerable
            // and stalls CIR spawns.
            Events.Add(new GEvent("cirSpireDead", 0, 1, new TKill(ETargets.CIRLargeBaseHub, 1), new EventAction[] {
                new ABuff(ETargets.Runners, float.MaxValue, BuffManager.E_Invulnerability),
                new ASetSpawnTimer(new SpawnTimer(FactionType.CIR, float.MaxValue))
			}));
			
			// Each manned Runner kill fires the named event "runnerDeath", which the hostility
			// events below listen for, and adjusts the Runner spawn timer by 1. The cirDeath line
			// mirrors this for CIR.
			Events.Add(new GEvent("runnerDeath", 0, 120, new TKill(ETargets.RunnersManned, 1), new AAdjustSpawnTimer(1, FactionType.Runners)));
			Events.Add(new GEvent("cirDeath", 0, 120, new TKill(ETargets.CIRManned, 1), new AAdjustSpawnTimer(1, FactionType.CIR)));

			// The same step is used with opposite signs, so each death moves the two sides'
			// hostility in opposite directions by equal amounts.
			float hostIncrement = .5f;

			// On each "runnerDeath", manned CIR units get +0.5 on both hostility arguments and
			// manned Runners get -0.5, so the side that scores a kill turns more aggressive.
			Events.Add(new GEvent(null, 0, 0, new TEventA("runnerDeath", 1),
								  new EventAction[] { 
								  	new AHostilityAdjust(ETargets.CIRManned, hostIncrement, hostIncrement),
								  	new AHostilityAdjust(ETargets.RunnersManned, -hostIncrement, -hostIncrement)
								  }));
			
			Events.Add(new GEvent(null, 0, 0, new TEventA("cirDeath", 1),
								  new EventAction[] { 
								  	new AHostilityAdjust(ETargets.RunnersManned, hostIncrement, hostIncrement),
								  	new AHostilityAdjust(ETargets.CIRManned, -hostIncrement, -hostIncrement)
								  }));
			
			// Both factions' spawn timers are anchored to NetMatchStartTime with a first spawn
			// after timeToInitialSpawn, so neither side spawns before the other.
			Events.Add(new GEvent(null, 0, 1, new TTime(0), new ASetSpawnTimer(new SpawnTimer(FriendlyFaction, NetMatchStartTime, timeToInitialSpawn))));
			Events.Add(new GEvent(null, 0, 1, new TTime(0), new ASetSpawnTimer(new SpawnTimer(EnemyFaction, NetMatchStartTime, timeToInitialSpawn))));
			
			// This countdown starts at second 1 and lasts timeToInitialSpawn - 1, so it ends as
			// the first spawn arrives. With the default of 3, a 2-second countdown runs from 1 to
			// 3. The lambda reads CurrentMission.Name when the message is shown, not when the
			// event is built.
			Events.Add(new GEvent(null, 0, 1, new TTime(1), 
			                       new AEvent(new GEvent(null, 0, 1, new TTime(timeToInitialSpawn - 1, () => CurrentMission.Name + " about to begin...")))));
			
			// The first manned spawn announces the start with an alert and a sound cue.
			Events.Add(new GEvent(null, 0, 1, new TSpawn(ETargets.Manned, 1), 
                                       new EventAction[] { 
                                           new AGen(delegate {
                                               UIManager.AddAlertMessage("The Match Has Begun!", null, 0, null, null, SBType.KillStreaks); }),
                                           new ACue(SBType.Ability, "waypointArrive")}));

            // The friendly path is 7 points along y = 0, from 2500 inside the left edge to 2500
            // inside the right edge. These are exactly where the friendly and enemy bases are
            // placed, so units march base to base. The enemy path runs the same line in reverse.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new APath(FFactions, 1, 1, 1250f, false, MathUtil.CreatePointsOnLine(new Vector2(Boundaries.Left + 2500f, 0), new Vector2(Boundaries.Right - 2500f, 0), 7))));
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new APath(EFactions, 1, 1, 1250f, false, MathUtil.CreatePointsOnLine(new Vector2(Boundaries.Right - 2500f, 0), new Vector2(Boundaries.Left + 2500f, 0), 7))));

			// The enemy base sits at the right end and is rotated by Pi to face left, toward the
			// friendly base spawned at the left end with rotation 0.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
								  new ASpawnLargeBase(new Vector2(Boundaries.Right - 2500f, 0), MathHelper.Pi,
								  						   EnemyFaction, 1f, UtilityStructureType.PowerPlant)));

            // Both sides' procedural units use the same MOBA AI entity type.
            Entity entityType = EntityManager.AI_MOBA;

            // Enemies spawn at x = 5000 using the caller's piloting and hostility range, with rank
            // passed as both the minimum and maximum rank.
            ASpawnProceduralEntity spawnEnimeies = new ASpawnProceduralEntity(null, null, new Vector2(5000f, 0), EnemyFaction, false, 0, 2, 1, piloting, minHostility, maxHostility, hostilityPower,4, 200, 0, rank, rank, entityType);
		    spawnEnimeies.SageChance = sageChance;
            // VeteranChance is set to 1 on both spawners, while SageChance follows the parameter.
            spawnEnimeies.VeteranChance = 1;

            Events.Add(new GEvent(null, 0, 1, new TTime(), spawnEnimeies));

			Events.Add(new GEvent(null, 0, 1, new TTime(0),
								  new ASpawnLargeBase(new Vector2(Boundaries.Left + 2500f, 0), 0, 
								                           FriendlyFaction, 1f, UtilityStructureType.PowerPlant)));

            // In single player, friendly AI uses piloting 1 regardless of the parameter and takes
            // 3 instead of 4 for the byte argument that the enemy spawner sets to 4. Otherwise
            // both spawners match.
            ASpawnProceduralEntity spawnFriendlies = new ASpawnProceduralEntity(null, null, new Vector2(-5000f, 0), FriendlyFaction, false, 0, 2, 1, singlePlayer ? 1 : piloting, minHostility, maxHostility, hostilityPower, singlePlayer ? (byte)3 : (byte)4, 200, 0, rank, rank, entityType);
            spawnFriendlies.SageChance = sageChance;
            spawnFriendlies.VeteranChance = 1;

            Events.Add(new GEvent(null, 0, 1, new TTime(), spawnFriendlies));
            
            // First start-up pass: structures and hubs get a 50% HP boost, then structures fully
            // recover so the larger maximum is filled. Manned units are marked for dynamic
            // hostility and as player-controlled.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[] {
                                                               new ABuff(ETargets.AllStructures, float.MaxValue, BuffManager.S_HPBoost50),
                                                               new ABuff(ETargets.LargeBaseHub, float.MaxValue, BuffManager.S_HPBoost50),
                                                               new ATGen(ETargets.AllStructures, (e) => e.FullRecover(false)),
                                                               new ATGen(ETargets.Manned, delegate(Entity e) {
                                                                                                                e.DynamicHostility = true;
                                                                                                                e.WasPlayerControlled = true; })
                                                           }));
            
            // Second start-up pass stacks a 100% HP boost and, for structures, a 75% damage boost.
            // FullRecover follows in the same array, so it runs after the buffs are applied.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[] {
                                                               new ABuff(ETargets.AllStructures, float.MaxValue, BuffManager.S_HPBoost100, BuffManager.S_DamageDealtEnhance75),
                                                               new ABuff(ETargets.LargeBaseHub, float.MaxValue, BuffManager.S_HPBoost100),
                                                               new ATGen(ETargets.AllStructures, (e) => e.FullRecover(false))
                                                           }));


            // Newly spawned players receive SpireModePlayer. Single player adds two 20% damage
            // boosts, co-op multiplayer adds one 5% boost, and versus matches get neither.
            if (singlePlayer) {
                Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.PlayersRecent, 1), new ABuff(ETargets.PlayersRecent, float.MaxValue, BuffManager.S_SpireModePlayer, BuffManager.S_DamageDealtEnhance20, BuffManager.S_DamageDealtEnhance20)));
            } else if (!isVersus) {
                Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.PlayersRecent, 1), new ABuff(ETargets.PlayersRecent, float.MaxValue, BuffManager.S_SpireModePlayer, BuffManager.S_DamageDealtEnhance5)));
            }
            // Every newly spawned manned unit, player or AI on either side, gets SpireMode and is
            // fully healed.
            Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.MannedRecent, 1),
                                  new EventAction[] {
                                      new ABuff(ETargets.MannedRecent, float.MaxValue, BuffManager.S_SpireMode), 
                                      new ATGen(ETargets.MannedRecent, (e) => e.FullRecover(false))
                                  }));

			// The eight actions form four alert-and-cue pairs matching NumActionsPerTrigger = 2.
			// They run in order from three CIR generators remaining down to the CIR core being
			// exposed.
			Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRShieldGenerator, 1), new EventAction[] {
                                                               new AGen(delegate {
                                                                   UIManager.AddAlertMessage("Three CIR Shield Generators Remain.", null, 0, null, null, SBType.KillStreaks); }),
                                                               new ACue(SBType.Ability, "waypointArrive"), 
                new AGen(delegate {
                     UIManager.AddAlertMessage("Two CIR Shield Generators Remain.", null, 0, null, null, SBType.KillStreaks); }),
                 new ACue(SBType.Ability, "waypointArrive"), 
                new AGen(delegate {
                     UIManager.AddAlertMessage("One CIR Shield Generator Remain.", null, 0, null, null, SBType.KillStreaks); }),
                 new ACue(SBType.Ability, "waypointArrive"), 
                 new AGen(delegate {
                    UIManager.AddAlertMessage("CIR Spire Core Exposed!", null, 0, null, null, SBType.KillStreaks); }),
                new ACue(SBType.Ability, "waypointArrive") }) {NumActionsPerTrigger = 2 });

            // A separate completion message marks the CIR hub kill. The invulnerability event
            // above reacts to the same kill.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRLargeBaseHub, 1), new EventAction[] { 
                new AGen(delegate {
                    UIManager.AddCompletionMessage("CIR Core Destroyed!", null, 0, null, null, SBType.KillStreaks); }),
                new ACue(SBType.Ability, "waypointArrive") }));
            
			// Runner-side copy of the shield-generator countdown, with the same pairing of alerts
			// and cues.
			Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerShieldGenerator, 1), new EventAction[] {
                                                               new AGen(delegate {
                                                                   UIManager.AddAlertMessage("Three Runner Shield Generators Remain.", null, 0, null, null, SBType.KillStreaks); }),
                                                               new ACue(SBType.Ability, "waypointArrive"), 
                new AGen(delegate {
                     UIManager.AddAlertMessage("Two Runner Shield Generators Remain.", null, 0, null, null, SBType.KillStreaks); }),
                 new ACue(SBType.Ability, "waypointArrive"), 
                new AGen(delegate {
                     UIManager.AddAlertMessage("One Runner Shield Generator Remain.", null, 0, null, null, SBType.KillStreaks); }),
                 new ACue(SBType.Ability, "waypointArrive"), 
                 new AGen(delegate {
                    UIManager.AddAlertMessage("Runner Spire Core Exposed!", null, 0, null, null, SBType.KillStreaks); }),
                new ACue(SBType.Ability, "waypointArrive") }) {NumActionsPerTrigger = 2 });
			
			Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerLargeBaseHub, 1), new EventAction[] { 
                new AGen(delegate {
                    UIManager.AddCompletionMessage("Runner Core Destroyed!", null, 0, null, null, SBType.KillStreaks); }),
                new ACue(SBType.Ability, "waypointArrive") }));
			// Destroying a large base shows a 12-second end-of-match countdown naming the winner.
			Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerLargeBase, 1), new AEvent(new GEvent(null, 0, 1, new TTime(12f, "CIR Wins! Match Ending.")))));
			Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRLargeBase, 1), new AEvent(new GEvent(null, 0, 1, new TTime(12f, "Runners Win! Match Ending.")))));

            // The mission end uses a 12-second TriggerDelay so it lines up with the countdown
            // message. The winner is the faction opposite the destroyed base.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerLargeBase, 1), new AMissionEnd(FactionType.CIR, null, null, true)) { TriggerDelay = 12f });
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRLargeBase, 1), new AMissionEnd(FactionType.Runners, null, null, true)) { TriggerDelay = 12f });

			// "exiting" follows "gameOver" by 11 seconds, one second less than the AMissionEnd
			// delay, if both count from the same base kill. The exiting-keyed bonuses below depend
			// on that window.
			Events.Add(new GEvent("exiting", 0, 1, new TEventF("gameOver") { }) { TriggerDelay = 11f });

            // This overload takes the action before its triggers. Music moves to harder playlists
            // as shield-generator kill counts on both sides reach the listed values.
            Events.Add(new GEvent(null, 1, 1, new AMusic(AudioManager.PList_DifficultAndHard), new TKill(ETargets.CIRShieldGenerator, 2), new TKill(ETargets.RunnerShieldGenerator, 2)));
            Events.Add(new GEvent(null, 1, 1, new AMusic(AudioManager.PList_HardAndBoss), new TKill(ETargets.CIRShieldGenerator, 0), new TKill(ETargets.RunnerShieldGenerator, 0)));

            // CIR players' bonuses: 1250 for winning, and 2500 and 3500 for team totals of 24 and
            // 40 manned Runner kills.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerLargeBase, 1), new ABonusPlex(ETargets.CIRPlayers, "Victory", 1250, "Win the battle.")));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnersManned, 24), new ABonusPlex(ETargets.CIRPlayers, "The Good Fight", 2500, "Defeat 24 enemies as a team.")));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnersManned, 40), new ABonusPlex(ETargets.CIRPlayers, "Hardfought", 3500, "Defeat 40 enemies as a team.")));
            // TSynch with 1 second combines a Runner hub kill with a generator or structure
            // condition, rewarding players who cleared defenses before the core.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.RunnerLargeBaseHub, 1), new TKill(ETargets.RunnerShieldGenerator, 0)), new ABonusPlex(ETargets.CIRPlayers, "Stripped Defenses", 750, "Destroy all Shield Generators before destroying Core.")));
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.RunnerLargeBaseHub, 1), new TKill(ETargets.RunnerLargeBaseStructuresNonHub, 0)), new ABonusPlex(ETargets.CIRPlayers, "Meticulous Destruction", 1500, "Destroy all Base Structures before destroying Core.")));
            // Rewards for CIR generators remaining at victory, with 600 plex each, keyed by how
            // many CIR generators were killed when the Runner base falls.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.CIRShieldGenerator, 1), new TKill(ETargets.RunnerLargeBase, 1)), new ABonusPlex(ETargets.CIRPlayers, "Four Shield Generators", 600, "Complete mission with 4 shield generators remaining.")));
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.CIRShieldGenerator, 2), new TKill(ETargets.RunnerLargeBase, 1)), new ABonusPlex(ETargets.CIRPlayers, "Three Shield Generators", 600, "Complete mission with 3 shield generators remaining.")));
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.CIRShieldGenerator, 3), new TKill(ETargets.RunnerLargeBase, 1)), new ABonusPlex(ETargets.CIRPlayers, "Two Shield Generators", 600, "Complete mission with 2 shield generators remaining.")));
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.CIRShieldGenerator, 4), new TKill(ETargets.RunnerLargeBase, 1)), new ABonusPlex(ETargets.CIRPlayers, "One Shield Generator", 600, "Complete mission with 1 shield generator remaining.")));

            // Versus only: the same bonus set is mirrored for Runner players.
            if (!singlePlayer && isVersus) {
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRLargeBase, 1), new ABonusPlex(ETargets.RunnerPlayers, "Victory", 1250, "Win the battle.")));
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRManned, 24), new ABonusPlex(ETargets.RunnerPlayers, "The Good Fight", 2500, "Defeat 24 enemies as a team.")));
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRManned, 40), new ABonusPlex(ETargets.RunnerPlayers, "Hardfought", 3500, "Defeat 40 enemies as a team.")));
                Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.CIRLargeBaseHub, 1), new TKill(ETargets.CIRShieldGenerator, 0)), new ABonusPlex(ETargets.RunnerPlayers, "Stripped Defenses", 750, "Destroy all Shield Generators before destroying Core.")));
                Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.CIRLargeBaseHub, 1), new TKill(ETargets.CIRLargeBaseStructuresNonHub, 0)), new ABonusPlex(ETargets.RunnerPlayers, "Meticulous Destruction", 1500, "Destroy all Base Structures before destroying Core.")));
                Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.RunnerShieldGenerator, 1), new TKill(ETargets.CIRLargeBase, 1)), new ABonusPlex(ETargets.RunnerPlayers, "Four Shield Generators", 600, "Complete mission with 4 shield generators remaining.")));
                Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.RunnerShieldGenerator, 2), new TKill(ETargets.CIRLargeBase, 1)), new ABonusPlex(ETargets.RunnerPlayers, "Three Shield Generators", 600, "Complete mission with 3 shield generators remaining.")));
                Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.RunnerShieldGenerator, 3), new TKill(ETargets.CIRLargeBase, 1)), new ABonusPlex(ETargets.RunnerPlayers, "Two Shield Generators", 600, "Complete mission with 2 shield generators remaining.")));
                Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TKill(ETargets.RunnerShieldGenerator, 4), new TKill(ETargets.CIRLargeBase, 1)), new ABonusPlex(ETargets.RunnerPlayers, "One Shield Generator", 600, "Complete mission with 1 shield generator remaining.")));
                // The match-wide awards (Top Gun, Ace, Wrecking Ball, 1000 each) wait for
                // "exiting". Each then queues a zero-delay timed event that grants the bonus.
                Events.Add(new GEvent(null, 0, 1, new TEventF("exiting"), new AEvent(new GEvent(null, 0, 1, new TTime(0), new ABonusPlex(ETargets.PlayerWithHighestKills, "Top Gun", 1000, "Complete mission with highest number of enemies defeated.")))));

              Events.Add(new GEvent(null, 0, 1, new TEventF("exiting"), new AEvent(new GEvent(null, 0, 1, new TTime(0), new ABonusPlex(ETargets.PlayerAce, "Ace", 1000, "Complete mission with highest (Enemy Defeated minus Death) count.")))));
              Events.Add(new GEvent(null, 0, 1, new TEventF("exiting"), new AEvent(new GEvent(null, 0, 1, new TTime(0), new ABonusPlex(ETargets.PlayerWithHighestStructuresDestroyed, "Wrecking Ball", 1000, "Complete mission with highest number of structures destroyed.")))));
            }

         
            // "gameOver" carries no action of its own (ANull). It exists as the named event that
            // the score write, the "exiting" event and the shop listen for, and it is keyed to
            // either large base being destroyed.
            Events.Add(new GEvent("gameOver", 1, 1, new ANull(), new TKill(ETargets.RunnerLargeBase, 1), new TKill(ETargets.CIRLargeBase, 1)));
            // Scores are written through NetManager once "gameOver" fires.
            Events.Add(new GEvent(null, 0, 1, new TEventF("gameOver"), new AGen(NetManager.WriteScore)));

            // A random shop offering scenario equipment and hulls is opened to players on
            // "gameOver".
            AddRandomShop(Events, ETargets.Players, new TEventF("gameOver"), GetScenarioEQ(), GetScenarioHulls());
            
            // The returned Mission holds only the constructor settings and the AICommandsEnabled
            // flag; the match behaviour comes from the entries added to Events.
            return mission;
        }
        #endregion
    }
}
