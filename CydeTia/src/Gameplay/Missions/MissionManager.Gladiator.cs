/*
 * Builds the gladiator arena mode: a Mission on a rows-by-columns grid plus a chain of scripted
 * events added to MissionManager's shared Events collection, which is filled as a side effect
 * since only the Mission is returned. The events are linked by name. "start" spawns the first
 * opponent, and each opponent kill fires "waveComplete", which leads through "respawn" and
 * "nextWave" to "spawnNextOpponent" until numOpponents are beaten and "win" fires. When the alive
 * check on manned ships stops passing, "fail" fires instead. Both outcomes end the mission, and
 * "end" waits on them to open a shop, while per-opponent timers add sudden death and kill counts
 * award bonuses.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities;
using System;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.GUI;
using CydeTia.Networking.Enums;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region Gladiator

        /// <summary>
        /// With the defaults the match has 16 opponents on a 3x3 grid, and each opponent gets 120
        /// seconds before sudden death, with a warning 10 seconds ahead. numOpponents also sets the
        /// fire limits of waveComplete, nextWave and spawnNextOpponent, so the defeat count, the
        /// follow-up spawns and the win check stay in step.
        /// </summary>
        private static Mission CreateGladiatorMission(string legacyName, bool singlePlayer = true, float timeToInitialSpawn = 3, byte numOpponents = 16, float suddenDeathTime = 120, float suddenDeathWarning = 10, ushort rows = 3, ushort columns = 3)
        {
            // Spreads 0.30 over the opponents after the first. With the default 16 this is 0.30 /
            // 15 = 0.02, used as the PilotingDelta of the follow-up spawner. A numOpponents of 1
            // makes the float divisor zero, which gives infinity rather than an exception.
            float wavePilotingDelta = (0.30f)/(numOpponents-1);

			#region Mission

            bool spawnLocal = true;
            bool useLevelColor = true;

            HullSelectType hullSelectType = HullSelectType.Free;
            // The bounds are built from columns before rows, the reverse of the parameter order,
            // so swapping the two arguments here changes the arena's shape.
            Mission mission = new Mission(legacyName, 0, 0, Level.CreateBounds(columns, rows), FactionType.None, null, 250f, true, useLevelColor, spawnLocal, null, true, Rank4EIfPool, hullSelectType);

			#endregion

			#region Spawn

            // The byte argument is 1 in single player and 0 otherwise, and the ship starts at the
            // origin facing Pi.
            Events.Add(new GEvent(null, 								new EventAction[]{ new ASpawnLocalPlayer(Vector2.Zero, FriendlyFaction, singlePlayer ? (byte)1 : (byte)0, 2, 1, false, null, MathHelper.Pi) }));

			#endregion

            #region Early Game Events

            // Fires once at time zero, so the camera is on the local ship before the countdown
            // runs.
            Events.Add(new GEvent
                (
                    null,
                    0, 1,
                    new TTime(0),
                    new AGen(Opponents_MoveCameraToLocalShip)
                ));

            // The start event waits for both the countdown and a passed start vote, then spawns
            // the players.
            Events.Add(new GEvent
                (
                    null,
                    0, 1,
                    new TTime(1),
                    new AEvent
                        (
                            new GEvent("start",
                                1, 1,
                                new ATGen(ETargets.CIRManned
                                    , Opponents_SpawnEntity)
                                , new TTime(timeToInitialSpawn - 1, Opponents_StageName)
                                , new TVote(VoteType.StartMatch, VoteState.Passed)
                            )
                        )
                ));

            // Single player buffs the host when the match starts, while multiplayer instead buffs
            // each player as they spawn and fully recovers them.
            if(singlePlayer)
            {
                // The buff duration is float.MaxValue, so it lasts for the rest of the match.
                Events.Add(new GEvent
                    (
                        null,
                        0, 1,
                        new TEventF("start"),
                        new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_Gladiator)
                    ));
            }
            else
            {
                // Multiplayer adds the per-player difficulty messages and the start-vote logic
                // that the start event's TVote trigger waits on.
                AddPlayerEventDynamicDiffMessageLogic(Events, FriendlyFaction);
                AddStartMatchVoteLogic(Events);

                // The fire limit is 0 here, as in the other per-spawn events in this method, so it
                // runs on every manned spawn and targets only the ship that just appeared.
                Events.Add(new GEvent
                    (
                        null,
                        0, 0,
                        new TSpawn(ETargets.CIRManned, 1)
                        , new EventAction[]
                            {
                                new ABuff(ETargets.CIRMannedMostRecentlySpawned, float.MaxValue, BuffManager.S_GladiatorPlayer)
                                , new ATGen(ETargets.CIRMannedMostRecentlySpawned, Waves_Intro_PanAcrossAndReset_AttemptBossFullRecover, true)
                            }
                    ));
            }

            #endregion

            #region Random Generation

            // The environment is generated at time zero on the same grid as the mission bounds,
            // with rows and columns passed in that order here.
            CreateRandomEnvironment(Events, new TTime(0), 0, 0, rows, columns, 2, true);

            #endregion

            #region Music Events

            // The first opponent spawn starts the normal playlist.
            Events.Add(new GEvent
                (
                    null,
                    0, 1,
                    new TSpawnEvent("wave", 1),
                    new AMusic(AudioManager.PList_NormalAndDifficult)
                ));

            // Switches the playlist halfway through. With 16 opponents, 16 * 0.5 + 1 = 9, so it
            // triggers on the ninth spawn. With an odd count such as 15, 8.5 is truncated by the
            // byte cast to 8.
            Events.Add(new GEvent
                (
                    null,
                    0, 1,
                    new TSpawnEvent("wave", (byte)((numOpponents * (1f / 2)) + 1)),
                    new AMusic(AudioManager.PList_DifficultAndHard)
                ));

            // The last opponent spawn, number numOpponents, switches to the boss playlist.
            Events.Add(new GEvent
                (
                    null,
                    0, 1,
                    new TSpawnEvent("wave", numOpponents),
                    new AMusic(AudioManager.PList_Boss)
                ));

            #endregion

            #region Gladiator

            // Spawns the first opponent, tagged "wave", when start fires. Only this spawner uses
            // the intro runner logic, and every later opponent comes from spawnNextOpponent.
            Events.Add(new GEvent
                    (
                        null,
                        0, 1,
                        new TEventF("start"),
                        new EventAction[]
					       {
					           new ASpawnProceduralEntity("wave", null, Vector2.Zero, EnemyFaction
					               , true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 1, 1250, MathHelper.PiOver2, 3, 3)
					           {
					               // This delegate supplies the entity count logic in place of the
					               // player-based scaling that later spawns use.
					               NumEntitiesLogic = Waves_Intro_PanAcrossAndReset_PriorityBotScaleRunner
					           }
					           ,new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_Gladiator)
					           ,new ATGen(ETargets.Wave, Waves_Intro_PanAcrossAndReset_FullRecover)
					       }
                    ));

            // Fires once per wave kill up to numOpponents times, so its fire count is the number
            // of opponents defeated and drives the milestone bonuses and the win check below. Each
            // kill is announced, then the wave number moves on to the next opponent.
            Events.Add(new GEvent("waveComplete",
                (int)0,
                		numOpponents,
                new TKill(ETargets.Wave),
                new EventAction[]
                {
                    new AGen(Opponents_AnnounceOpponentDefeated)
                    , new AGen(Opponents_NextOpponent, true)
                }
                ));

            // Respawns follow either the fail event or each wave completion, held back three
            // seconds so the kill or defeat is visible first. Dead players respawn, and every
            // player is fully recovered.
            Events.Add(new GEvent("respawn",
                            0, 0,
                            new TSynch(1, new TEventF("fail")
                            , new TEventA("waveComplete", 1))
                            , new ATGen(ETargets.CIRManned, Opponents_RespawnAndRecover, false)
                     )
                            { TriggerDelay = 3});

            // Players are respawned if dead and fully recovered on each opponent spawn.
            Events.Add(new GEvent(null,
                            0, 0,
                            new TSpawnEvent("wave", 1)
                            , new ATGen(ETargets.CIRManned, Opponents_RespawnAndRecoverEnemy)
                     )
                    );

            // Each respawn schedules a "nextWave" event that shows incoming text for six seconds.
            // The limit of numOpponents - 1 matches the opponents still to come after the one
            // spawned at start, so with 16 opponents it runs 15 times.
            Events.Add(new GEvent(null,
                            (int)0,
                            (byte)(numOpponents - 1),
                            new TEventA("respawn", 1)
                            , new AEvent
                                    (
                                        new GEvent("nextWave", (int)0, 1, new TTime(6, Opponents_IncomingText), new EventAction[0])
                                    )
                            )
                    );

            // Fires once per nextWave, up to numOpponents - 1 times, so together with the start
            // spawn exactly numOpponents opponents appear. VeteranChance, SageChanceDelta,
            // PilotingDelta and RankDelta are set here only, so opponent difficulty rises only
            // from the second opponent on.
            Events.Add(new GEvent("spawnNextOpponent",
                            (int)0,
                            (byte)(numOpponents - 1),
                            new TEventA("nextWave", 1)
                            , new ASpawnProceduralEntity("wave", null, Vector2.Zero, EnemyFaction
					               , true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 1, 1250, float.MinValue, 4, 4)
					           {
					               NumEntitiesLogic = Opponents_PlayerScale
					               ,VeteranChance = 0.2f
					               ,SageChanceDelta = 0.2f
					               ,PilotingDelta = wavePilotingDelta
					               ,RankDelta = 0.50f
                                }
                            )
                    );

            // Every wave spawn applies the boost buffs once per wave number, so the stacked HP and
            // damage bonuses grow with each opponent. The opponent is fully recovered after the
            // buffs are applied.
            Events.Add(new GEvent(null,
                            0, 0,
                            new TSpawnEvent("wave", 1)
                            , new EventAction[]
							{
								new ARepeat(Opponents_OpponentScale
                                    , new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_HPBoost20, BuffManager.S_DamageDealtEnhance7_5))
								, new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_Gladiator, BuffManager.S_ShieldRegenMultiplier_Minus25)
								,new ATGen(ETargets.Wave, Opponents_FullRecover)
							}
                            )
                    );

            // Creates the fail event only once the match has started, so the check cannot fire
            // before any players have spawned. The fail event fires once, when the inverted alive
            // check on manned ships passes.
            Events.Add(new GEvent(null,
                            0, 1,
                            new TEventF("start"),
                            new AEvent(new GEvent("fail",
                                0, 1,
                                new TInverse(new TTGen(ETargets.CIRManned
                                    , Opponents_IsAlive, 1, false, null))
                                ,new EventAction[0]))
                    )
            );
            // Three seconds after fail, a six-second defeat text runs and then the mission ends
            // with EnemyFaction passed where the win path passes FriendlyFaction.
            Events.Add(new GEvent(null,
                            0, 1,
                            new TEventF("fail"),
                            new AEvent(new GEvent(null,
                                            0, 1,
                                            new TTime(6, Opponents_DefeatText),
                                            new AMissionEnd(EnemyFaction, null, null, true))
                                    )
                    )
                    { TriggerDelay = 3}
            );
            // win has no actions of its own. It marks waveComplete reaching its limit, meaning all
            // numOpponents opponents are beaten, and the victory, score and end events key off it.
            Events.Add(
                            new GEvent("win",
                                0, 1,
                                new TEventF("waveComplete"),
                                                new EventAction[0]
                                                )
                    );
            // This mirrors the defeat path: a three-second delay, six seconds of victory text,
            // then the mission ends for FriendlyFaction.
            Events.Add(
                            new GEvent(null,
                                0, 1,
                                new TEventF("win"),
                                new AEvent(new GEvent(null,
                                        0, 1,
                                        new TTime(6, Opponents_VictoryText),
                                            new AMissionEnd(FriendlyFaction, null, null, true))
                                          )
                                    )
                            { TriggerDelay = 3}
                    );

            //Score Things
            Events.Add(new GEvent(null,
                            0, 1,
                            new TEventF("win"),
                            new AGen(NetManager.WriteScore)
                    ));

            // end has no action of its own. It takes its action before its triggers, and the shop
            // and the Flawless Victory bonus wait on it.
            Events.Add(new GEvent("end",
                                1, 1,
                                new ANull(),
                                new TEventF("fail"),
                                new TEventF("win")
                                ));

            #endregion

            #region Automatic Wave Events

            // Recreated on every opponent spawn, so each opponent gets its own timer. With the
            // defaults the cue plays at 120 - 10 = 110 seconds, and the ten-second "Sudden Death
            // Imminent!" countdown then ends at 120, when the suddenDeath event below is timed.
            Events.Add(new GEvent(null,
                            0, 0,
                new TSpawnEvent("wave", 1),
                new AEvent(true,
                    new GEvent(null,
                            0, 1,
                            new TTime(suddenDeathTime - suddenDeathWarning),
                            new ACue(SBType.Ability, "waypointArrive"),
                            new AEvent(true, new GEvent(null,
                                                0, 1,
                                                new TTime(suddenDeathWarning, "Sudden Death Imminent!"),
                                                new EventAction[0]
                                                ))
                            ))
                    ));

            // Also rebuilt on each spawn. The buff targets ETargets.Manned rather than only the
            // players, and it is later removed from players by the clearing event that follows.
            Events.Add(new GEvent(null,
                            0, 0,
                new TSpawnEvent("wave", 1),
                new AEvent(true,
                new GEvent("suddenDeath",
                                0, 1,
                                new TSynch(1, new TEventA("waveComplete", 1), new TTime(suddenDeathTime))
                                , new ABuff(ETargets.Manned, float.MaxValue, BuffManager.S_SuddenDeath)
                                , new AGen(AnnounceSuddenDeath, false)
                                , new ACue(SBType.Ability, "waypointArrive")
                            ))));

            // Clears sudden death from the players whenever a wave completes or a new opponent
            // spawns.
            Events.Add(new GEvent(null,
                            1, 0,
                            new ATGen(ETargets.Players
                                        , RemoveSuddenDeath
                                        , false
                                    ),
                        new TEventA("waveComplete", 1),
                        new TEventA("spawnNextOpponent", 1)

                    ));

            // These milestone thresholds are fixed and do not scale with numOpponents.
            // waveComplete fires at most numOpponents times, so with a smaller count the higher
            // milestones are not reached.
            Events.Add(
                            new GEvent(null,
                                0, 1,
                                new TEventA("waveComplete", 4),
                                new ABonusPlex(ETargets.Players, "Gladiator", 1000, "Defeat 4 Opponents.")
                                    )
                    );
            Events.Add(
                            new GEvent(null,
                                0, 1,
                                new TEventA("waveComplete", 8),
                                new ABonusPlex(ETargets.Players, "Champion", 2000, "Defeat 8 Opponents.")
                                    )
                    );
            Events.Add(
                            new GEvent(null,
                                0, 1,
                                new TEventA("waveComplete", 12),
                                new ABonusPlex(ETargets.Players, "Doctore", 3000, "Defeat 12 Opponents.")
                                    )
                    );
            // This milestone is reached only when numOpponents is at least 16, as it is by
            // default.
            Events.Add(
                            new GEvent(null,
                                0, 1,
                                new TEventA("waveComplete", 16),
                                new ABonusPlex(ETargets.Players, "Conquerer", 4000, "Defeat 16 Opponents.")
                                    )
                    );

            // This bonus is likewise keyed on the sixteenth kill and on the suddenDeath event, so
            // it depends on the default opponent count.
            Events.Add(
                            new GEvent(null,
                                0, 1,
                                new TSynch(1, new TEventF("suddenDeath"), new TEventA("waveComplete", 16)),
                                new ABonusPlex(ETargets.Players, "Destroyer", 4000, "Defeat all Opponents without entering Sudden Death.")
                                    )
                    );
            // This bonus is added only in multiplayer.
            if (!singlePlayer)
            {
                // It combines a kill condition on manned ships involving ETargets.Runners with the
                // end marker, and it is awarded once.
                Events.Add(
                                new GEvent(null,
                                    0, 1,
                                    new TSynch(1, new TKill(ETargets.CIRManned, 1, ETargets.Runners), new TEventF("end")),
                                    new ABonusPlex(ETargets.Players, "Flawless Victory", 2500, "Defeat all opponents without anyone in your team being defeated.")
                                        )
                        );
            }

            // The shop opens for players on end, whichever outcome caused it, and stocks scenario
            // equipment and hulls.
            AddRandomShop(Events, ETargets.Players, new TEventF("end"), GetScenarioEQ(), GetScenarioHulls());

            #endregion

            // The events are already in the shared Events collection at this point, and only the
            // Mission object goes back to the caller.
            return mission;

        }

        #endregion
    }
}
