/*
 * Builds four opening campaign missions in order: a scripted tutorial intro, a trench run, a
 * turret field and an endless-wave fight. For each, it assigns the static mission field and then
 * adds GEvents that pair triggers such as elapsed time, a finished chat or event, kills, damage or
 * reaching an area with actions such as chats, audio cues, post effects, spawns, buffs, bonuses,
 * mission end or failure. Events link through string names: names given to GEvents, Chats, camera
 * moves and spawn groups are what TEventF, TChatF, TCameraArrive and ETargets look up. Each
 * mission's events and Boundaries reads follow its constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using CydeTia.Audio;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Managers;
using CydeTia.GUI;
using CydeTia.GUI.DialogueSystem;
using CydeTia.GUI.DialogueSystem.SpecificPersonas;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util.DataStructures;
using CydeTia.Util;
using CydeTia.Util.SmartParams;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;

namespace CydeTia.Gameplay.Missions {
    public static partial class MissionManager {
        /// <summary>
        /// Fills RiseAndShine, TrenchRun, TurretField and Waves one after another. Each Mission
        /// constructor call is followed by the Events.Add calls and Boundaries reads written for
        /// it, so moving a statement across a constructor moves it into a different mission's
        /// block. The locals len and hLen serve only the trench block. offset is assigned without a
        /// declaration, so it is a member of the class, not a local.
        /// </summary>
        private static void InitMercuryMissions() {

            //Tutorial
            RiseAndShine = new Mission("Rise and Shine", 0, 0, Level.CreateBounds(1, 1),
                FactionType.CIR, null, 0, false, false, false, null, false, null,
                HullSelectType.NoChoice, null, null, null, false, false, Alignment.Center) {
                    IgnoreDifficulty = true,
                    Unlocked = true
                };

            // Uses the GEvent overload with no trigger and only an action array, the form used for
            // every ASpawnLocalPlayer in this method. The ship comes from the "Trench" entry of
            // the Mercury dev hull templates, which all four missions use.
            Events.Add(
                new GEvent(null, new EventAction[] {
                    new ASpawnLocalPlayer(Vector2.Zero,
                        FriendlyFaction, 1, 0.1f, 1, false,
                        HullManager.DevHullTemplates[HullManager.F5_Mercury.ID]["Trench"])
                })
            );

            // Intro event
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(0),
                    new AImage("solid", Color.Black, 0f, 1f, Alignment.Stretch)
                )
            );

            // Difficulty choice
            AddDifficultyChatOptionLogic(new TTime(1));
            // Both option prompts hang on fixed times, one second after the black screen at time 0
            // and one second apart. The awakening sequence starts at 3 seconds and the first
            // dialogue at 9.
            AddAimModeOptionLogic(new TTime(2));

            // At 3 seconds the awakening plays: the spawn post-process, a bloom color spline, a
            // slow rumble, the gasp cue, the surgery image and three control cues keyed "heart",
            // "explosions" and "alarm". Later events adjust, multiply and finally stop these cues
            // by those keys, so any renamed key must be renamed in every AdjustControlCue,
            // MultiplyControlCue and StopControlCue call that uses it.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(3),
                    new EventAction[] {
                        new AGen(delegate {
                            PostProcessManager.PlaySpawnPostProcess(null, 6, false);
                            PostProcessManager.Bloom.UniformColorAdjustDelta(
                                new PD_Spline(0, 1, 0.5f, 0, 3f)
                            );
                            InputManager.SlowRumble(
                                new PD_Spline(0, 0.5f, 0, 0, 3f)
                            );
                        }, false),
                        new ACue(SBType.UI, "gaspAndBreathe"),
                        new AImage("initialSurgery", 0, 1, Alignment.Center),
                        new ACCue(
                            "heart",
                            new PD_Spline(0, 0.550f, 6, float.MaxValue, 0),
                            "heartbeat", SBType.UI, 0, false
                        ),
                        new ACCue(
                            "explosions",
                            new PD_Spline(0, 0.2f, 6, float.MaxValue, 0),
                            "introBaseExplosions", SBType.UI, 0, true
                        ),
                        new ACCue(
                            "alarm",
                            new PD_Spline(0, 0.2f, 6, float.MaxValue, 0),
                            "alarmBase", SBType.UI, 0, true
                        )
                })
            );
            // The first dialogue waits a fixed 9 seconds, not a chat end, leaving six seconds
            // after the awakening starts before anyone speaks.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(9),
                    new AChat(new Chat[] {
                        new Chat("What is this? Where am I?", Personas.You),
                        new Chat("I was going to ask you that."),
                        new Chat("Who said that?  I can't see you.", Personas.You, delegate {
                            // This callback is tied to the player's "Who said that?" line. It
                            // shakes the screen at 0.05, dims vision and retunes the "heart" cue
                            // started at 3 seconds.
                            ImageSequencer.ShakeScreen(0.05f, 3, 0.2f, false, false);
                            PostProcessManager.PlayVisionLoss(1, 1);
                            AudioManager.AdjustControlCue("heart",
                                new PD_Spline(0, 0.45f, 1, 2, 1));
                        }),
                        new Chat("Don't worry, you haven't lost your mind.")
                    })
                )
            );
            // This step and the following intro steps up to introFinish all use TChatF(null) and
            // give their chats no names. Their sequence therefore rests on the order in which they
            // are added here.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF(null),
                    new EventAction[] {
                        new AImage("brainJarFocus", 1, 1, Alignment.Center),
                        new AChat(new Chat[] {
                            new Chat("Well, maybe just that little piece over there."),
                            new Chat("They had to make room for me; I'm Nero, your new Neuro-HUD, but you can refer to me as I.", null, delegate {
                                PostProcessManager.PlayFeint(CameraManager.ActiveCamera, 1, true, false);
                                // Adjusts the same "heart" cue key again rather than starting a
                                // new cue, together with the faint effect on the active camera.
                                AudioManager.AdjustControlCue("heart",
                                    new PD_Spline(0, 0.35f, 0.5f, 1, 0.5f));
                            })
                        })
                    }
                )
            );
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF(null),
                    new EventAction[] {
                        new AImage("initialSurgery", 1f, 1f, Alignment.Center),
                        new AGen(delegate {
                            // This is the only MultiplyControlCue applied to "heart". The alarm
                            // and explosions cues get their multipliers at introFinish.
                            AudioManager.MultiplyControlCue("heart", new PD_Spline(1, 0, 10, float.MaxValue, 1));
                        }, false),
                        new AChat(new Chat[] {
                            new Chat("I'm confused.", Personas.You),
                            new Chat("Yes, yes. Questions.  We'll get to those later.  Right now, there are more pressing concerns."),
                            new Chat("Like what?", Personas.You),
                            new Chat("Like the \"abandon ship\" alarm and the constant sound of explosions.", null, delegate {
                                // Raises the explosions cue as the line names the explosions,
                                // paired with a stronger shake (0.125 against the earlier 0.05)
                                // and another vision loss.
                                AudioManager.AdjustControlCue("explosions",
                                    new PD_Spline(0, 0.75f, 0.75f, 3, 1.5f));
                                ImageSequencer.ShakeScreen(0.125f, 3, 0.2f, true, false);
                                PostProcessManager.PlayVisionLoss(1, 1);
                            })
                        })
                    }
                )
            );
            // On the hallway image the alarm and explosions cues are retuned, and a wave delta is
            // added to the bloom's red channel. That delta stays in place until ClearDeltas runs
            // at introFinish.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF(null),
                    new EventAction[] {
                        new AImage("hallwayRender", 1f, 1f, Alignment.Center),
                        new AGen(delegate {
                            AudioManager.AdjustControlCue("alarm",
                                new PD_Spline(0, 1, 1, float.MaxValue, 0));
                            AudioManager.AdjustControlCue("explosions",
                                new PD_Spline(0, 0.35f, 1, float.MaxValue, 0));
                        }, false),
                        new AGen(delegate {
                            // AddDelta stacks onto ColorAdjustR instead of replacing it, which is
                            // why the finish event clears the deltas explicitly.
                            PostProcessManager.Bloom.ColorAdjustR.AddDelta(
                                new PD_Wave(.066f, 0.125f, 10000, 10000, 1, 0)
                            );
                        }, false),
                        new AChat(new Chat[] {
                            new Chat("Who's attacking us?", Personas.You),
                            new Chat("How should I know?  I was just born.  You're the adult.  And the one that decided to come to this unscrupulous place for bargain-bin brain surgery."),
                            new Chat("Was a tattoo or a piercing not exciting enough for you?")
                        })
                    }
                )
            );
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF(null),
                    new AChat(new Chat[] {
                        new Chat("Ugh, I don't remember any of it.", Personas.You, delegate {
                            PostProcessManager.PlayVisionLoss(1, 1);
                        }),
                        new Chat("Must've been some party."),
                        new Chat("Now follow the \"dock\" signs before these bombs void my warranty.")
                    })
                )
            );
            // AHangar shows the Mercury hull for the CIR faction while the alarm and explosions
            // cues get new adjustment splines.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF(null),
                    new EventAction[] {
                        new AHangar(HullManager.F5_Mercury, FactionType.CIR),
                        new AGen(delegate {
                            AudioManager.AdjustControlCue("alarm",
                                new PD_Spline(0, -0.4f, 1, float.MaxValue, 0));
                            AudioManager.AdjustControlCue("explosions",
                                new PD_Spline(0, 0.2f, 1, float.MaxValue, 0));
                        }, false),
                        new AChat(new Chat[] {
                            new Chat("Oh wow.  Someone just left a Mercury here; how providential."),
                            new Chat("Maybe it belonged to me.", Personas.You),
                            new Chat("I knew there was something I liked about you, and I'm not just saying that because I'm in your head: you're a pilot!  I assume you know how to fly one of these things."),
                            new Chat("Maybe.", Personas.You),
                            new Chat("Just get in and hit the thrust, you amnesiac caricature.")
                        })
                    }
                )
            );
            // Named "introFinish" so the two events below can start from its completion. Its own
            // job is to remove the red bloom wave and scale the alarm and explosions cues by a new
            // spline before the fade.
            Events.Add(
                new GEvent("introFinish", 0, 1,
                    new TChatF(null),
                    new AGen(delegate {
                        PostProcessManager.Bloom.ColorAdjustR.ClearDeltas();
                        AudioManager.MultiplyControlCue("alarm",
                            new PD_Spline(1f, 0.5f, 1f, float.MaxValue, 0f));
                        AudioManager.MultiplyControlCue("explosions",
                            new PD_Spline(1f, 0.5f, 1f, float.MaxValue, 0f));
                    }, false)
                )
            );
            // Starts the fade to black as soon as introFinish completes, with no delay.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("introFinish"),
                    new AGen(delegate {
                        PostProcessManager.FadeToBlack(2, 3);
                    }, false)
                )
            );
            // Also keyed to introFinish, but with a 2-second TriggerDelay, so the fade from the
            // sibling event is already running. It then stops every control cue, including the
            // heart, alarm and explosions loops from the intro, records the campaign mission as
            // complete and continues to the next mission.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("introFinish"),
                    new AGen(delegate {
                        AudioManager.StopAllControlCues();
                        DoCampaignMissionCompleteLogic();
                        ContinueToNextMission();
                    }, false)
                ) { TriggerDelay = 2 }
            );

            
            #region Trench Run

            // len is the width passed to the bounds and hLen is half of it, 30000. The spawn and
            // the trench start are both placed relative to x = -30000.
            float len = 60000;
            float hLen = len * 0.5f;
            // Uses the race camera and passes Rank1E, as TurretField does. The trenchDead event
            // later switches to the default camera.
            TrenchRun = new Mission("Trench Run", 0, 0, new RectangleF(len, 10000),
                FactionType.CIR, null, 250, false, false, false, CameraManager.RaceCamera, false, Rank1E
                );

            // Points the active camera at the local ship at time 0. The same snippet opens
            // TurretField and Waves.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(0),
                    new AGen(delegate {
                        CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    }, false)
                )
            );
            // Spawns the ship two trench segment radii to the right of x = -30000, which is where
            // ACreateTrenchRun starts the trench.
            Events.Add(
                new GEvent(null, new EventAction[] {
                    new ASpawnLocalPlayer(
                        new Vector2(-hLen + HullManager.TrenchSegmentRadius * 2, 0f), // The spawn of the player
                        FriendlyFaction, 1, 0.1f, 1, true,
                        HullManager.DevHullTemplates[HullManager.F5_Mercury.ID]["Trench"]
                    )
                })
            );
            // ACreateTrenchRun starts at (-30000, 0) and runs along +X for len * 0.6 = 36000
            // units, so the trench ends at x = 6000. The trenchDead line at x = 6500 therefore
            // sits 500 past that end. Runners is passed as the trench's faction.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(0),
                    new AGen(delegate {
                        HudMainScreen.Show();
                    }, true),
                    new ACreateTrenchRun(
                        new Vector2(-hLen, 0),
                        Vector2.UnitX,
                        len * 0.6f, 0.6666f, 5, 4.5f,
                        FactionType.Runners)
                )
            );
            // From time 0 two nested prompts are queued: the thrust prompt, whose TSynch holds a
            // speed trigger and a 2-second timer, and the rotation help at 8 seconds. The prompt
            // texts are lambdas, so InputManager.GetMap is called when the text is produced rather
            // than at setup, and rebound keys show correctly.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(0),
                    new AGen(delegate {
                        AudioManager.StopControlCue("heartBeat");
                    }, true),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TSynch(1f,
                                new TSpeed(new ETargets(true), 2, true),
                                new TTime(2)
                            ),
                            new ATask(() => "Hold [" + InputManager.GetMap("Thrust") + "] to activate engines."),
                            new AChat(new Chat[] {
                                new Chat("Punch it!"),
                                new Chat("Right!", Personas.You),
                                new Chat("Which one is \"it\"?", Personas.You),
                                new Chat(() => "[" + InputManager.GetMap("Thrust") + "]!  Hold down [" + InputManager.GetMap("Thrust") + "]!", null, null)
                            }) { Name = "punch" }
                        ),
                        new GEvent(null, 0, 1,
                            new TTime(8),
                            new ATask(() => InputManager.GetRotationMap()),
                            new AChat(new Chat[] {
                                new Chat(() => InputManager.GetRotationMap()),
                                new Chat(() => InputManager.GetRotationModeHelp())
                            })
                        )
                    )
                )
            );
            // Afterburners
            Events.Add(
                new GEvent(null, 0, 1,
                    new TSynch(1f,
                        new TTGen(new ETargets(true),
                            new InstanceBool<Entity>(e => e.DisplayState.DesiredAfterburnerRatio > 0f),
                            120, true, null),
                        new TAbilityHit(null, new ETargets(true), new EAbilities(AbilityManager.Trench_Explosion.ID), 1, null)
                    ),
                    new ATask(() => "Hold [" + InputManager.GetMap("Afterburners") + "] to activate afterburners."),
                    new AChat(new Chat[] {
                        new Chat(() => "Must go faster! Hold down [" + InputManager.GetMap("Afterburners") + "] for afterburners!"),
                    })
                )
            );
            // Teaches the Evasion Drive. Its chat is named "archetypeHelp" so the follow-up can
            // wait for it. The TSynch lists an A_EvasiveManuever activation and 20 trench
            // explosion hits, where the afterburner prompt uses a count of 1.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TSynch(1f,
                        new TAbilityActivation(new ETargets(true), new EAbilities(AbilityManager.A_EvasiveManuever.ID), 1, null),
                        new TAbilityHit(null, new ETargets(true), new EAbilities(AbilityManager.Trench_Explosion.ID), 20, null)
                    ),
                    new ATask(() => "[" + InputManager.GetMap("Ability Slot - Archetype") + "] forward to gain a burst of speed."),
                    new AChat(new Chat[] {
                        new Chat(() => "This thing's got an Evasion Drive.  [" + InputManager.GetMap("Ability Slot - Archetype") + "] forward!")
                    }) { Name = "archetypeHelp" }
                )
            );
            // A follow-up line that waits for "archetypeHelp" to end, plus a TriggerDelay of 2
            // seconds. Its TSynch also lists the host's A_EvasiveManuever activation.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TSynch(1f,
                        new TChatF("archetypeHelp"),
                        new TAbilityActivation(ETargets.Host, new EAbilities(AbilityManager.A_EvasiveManuever.ID), 1, null)
                    ),
                    new AChat(new Chat[] {
                        new Chat(() => "Seems like this ship has an Evasion Drive; [" + InputManager.GetMap("Ability Slot - Archetype") + "] to gain a burst of speed in that direction.")
                    })
                ) { TriggerDelay = 2 }
            );
            Events.Add(
                new GEvent(null, 0, 1,
                    new TDamage(new ETargets(true), new ETargets(true), null, 200, true),
                    new AComment(new Chat[] {
                        new Chat("Why don't you pull up?"),
                        new Chat("... just kidding.")
                    })
                )
            );
            // A float.MaxValue duration keeps S_TrenchRun on the host for the rest of the mission
            // in practice. TurretField and Waves apply the same buff at time 0.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(0),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_TrenchRun)
                )
            );

            // The song waits for MissionFadeInTime instead of starting at 0.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(MissionFadeInTime),
                    new AGen(delegate { AudioManager.PlaySong("stareater"); }, false)
                )
            );

            // The waypoint task appears only once trenchDead has completed.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("trenchDead"),
                    new ATask("Head to the waypoint.")
                )
            );

            // Named "trenchDead", this is the hinge of the mission, and many later events start
            // from TEventF("trenchDead"). Its TSynch combines a host kill trigger with the line at
            // x = 6500, 500 past the trench end. It then restricts the play area with ABound,
            // switches to the default camera and enables the map, and queues the map chat at 2
            // seconds and the Runner spawn at 6 seconds.
            Events.Add(
                new GEvent("trenchDead", 0, 1,
                    new TSynch(1f,
                        new TKill(ETargets.Host, 1, null, null),
                        new TBRect(new Vector2(6500, 0), Vector2.UnitY, Boundaries.Size.Y, 500, ETargets.Host, 1, false, true)
                    ),
                    new ABound(Level.GetGridRect(Boundaries, 14, 10, 0, 4), 0, 0),
                    new ASetCamera(CameraManager.DefaultCamera),
                    new AGen(delegate {
                        // MapEnabled is set on CurrentMission here, after the trench, rather than
                        // in the constructor arguments.
                        CurrentMission.MapEnabled = true;
                    }, true),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TTime(2),
                            new AChat(new Chat[] {
                                new Chat("Well that was an odd architectural decision."),
                                new Chat("I think we're safe for now."),
                                new Chat("See that little green dot on that faint ring around your ship?  That's a waypoint.  Head towards it."),
                                new Chat(() => "You can press [" + InputManager.GetMap("Map") + "] to bring up the map. An active waypoint will appear as a green X on the map.", null, delegate {
                                    // Moves the map screen to the top while this line explains it.
                                    // The event keyed to the end of the "map" chat moves it back
                                    // to the bottom.
                                    GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToTop();
                                }),
                                new Chat("It'll also show you where all the baddies are... unless they're cloaked."),
                                new Chat(() => "Pressing [" + InputManager.GetMap("Map") + "] again will hide the map.")
                            }) { Name = "map" }
                        )
                    ),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TTime(6),
                            new ASpawnProceduralEntity(
                                "runners", new ETargets(true),
                                new Vector2(2500f, 0f), EnemyFaction, true,
                                1, 10, 1f, 0.45f, 0.5f, 0.5f, 1f, 2, 625f, MathHelper.PiOver2, 2, 2,
                                null, allArchetype
                            )
                        ),
                        new GEvent("runnersSpotted", 0, 1,
                            new TBCircle(650, new ETargets("runners"), new ETargets(true), 1, false, true, false),
                            new AChat(new Chat[] {
                                new Chat("Who are they?!", Personas.You),
                                new Chat("A couple of Ring Runners, reason enough to distrust 'em..."),
                                new Chat("Just get us outta here!")
                            })
                        )
                    )
                )
            );

            // After "runnersSpotted", which fires once the Runners come within 650 units, a
            // friendly CIR group spawns 3 seconds later. The comment that names them runs 6
            // seconds later, so the ships are present before they are discussed.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("runnersSpotted"),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TTime(3f),
                            new ASpawnProceduralEntity(
                                "cir", new ETargets(true),
                                new Vector2(2500f, 0f), FriendlyFaction, true,
                                1, 10, 1f, 0.45f, 0.5f, 0.5f, 1f, 2, 250f, MathHelper.PiOver2, 4, 5,
                                null
                            )
                        ),
                        new GEvent(null, 0, 1,
                            new TTime(6),
                            new AComment(new Chat[] {
                                new Chat("Uh oh, more of 'em?", Personas.You),
                                new Chat("No, that's the CIR."),
                                new Chat("And what's the CIR?", Personas.You),
                                new Chat("For now, a distraction. Get to the waypoint!")
                            })
                        )
                    )
                )
            );

            // Here the action is passed before its trigger, the argument order also used by two of
            // TurretField's nags. The TSynch holds a null, a kill check on "runners" with a count
            // of 0 and a 1500-unit circle check. The comment waits 3 more seconds.
            Events.Add(
                new GEvent(null, 0, 1,
                    new AComment(new Chat[] {
                        new Chat("We won!", Personas.You),
                        new Chat("Great! Now let's go before they start asking questions you can't answer, like: \"What's your name?\"")
                    }),
                    new TSynch(1f, null,
                        new TKill(0, null, new ETargets("runners"), null),
                        new TBCircle(1500, new ETargets("runners"), new ETargets(true), 1, false, false, false)
                    )
                ) { TriggerDelay = 3 }
            );

            // Built with 255 where most events here use 1, the same value as the repeating
            // killWave event. It repeats "Get to the waypoint!" against a 45-second timer paired
            // with endReached, and only after trenchDead.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("trenchDead"),
                    new AEvent(
                        new GEvent(null, 0, 255,
                            new TSynch(1f,
                                new TEventF("endReached"),
                                new TTime(45)
                            ),
                            new AComment(new Chat[] {
                                new Chat("Get to the waypoint!")
                            })
                        )
                    )
                )
            );

            // After the trench, S_ShieldRegenMultiplier_50 is applied to the host for
            // float.MaxValue seconds.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("trenchDead"),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ShieldRegenMultiplier_50)
                )
            );

            // Undoes the MoveScreenToTop from the "map" chat once that chat ends, returning the
            // map screen to the bottom.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF("map"),
                    new AGen(delegate {
                        GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToBottom();
                    }, false)
                )
            );

            // Runs one second after the "map" chat ends, after the screen has been moved back.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF("map"),
                    new AComment(new Chat[] {
                        new Chat("Convenient, isn't it?")
                    })
                ) { TriggerDelay = 1f }
            );

            // After the trench, friendly factions get a path through three points on a circle of
            // radius 2000 around the origin.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("trenchDead"),
                    new APath(FFactions, 0.1f, 0.5f, 300, true,
                        MathUtil.CreatePointsOnCircle(Vector2.Zero, 2000, 3, 1)
                    )
                )
            );

            // endReached is armed only after trenchDead. Its line lies 10000 units short of the
            // right boundary, and the host must reach it.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("trenchDead"),
                    new AEvent(
                        new GEvent("endReached", 0, 1,
                            new TBRect(new Vector2(Boundaries.Right - 10000, 0), Vector2.UnitY, Boundaries.Size.Y, 500, new ETargets(true), 1, true, true),
                            new AChat(new Chat[] {
                                new Chat("Alright. I gotta shut down for a few minutes to upgrade my firmware."),
                                new Chat("Just hold 'er steady.")
                            })
                        )
                    )
                )
            );

            // The outer event waits for endReached, and the inner AEvent adds a 3-second timer
            // before the mission ends for FriendlyFaction.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("endReached"),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TTime(3),
                            new AMissionEnd(FriendlyFaction, null, null, true)
                        )
                    )
                )
            );

            // Failure comes after the host's lives run out, with a 3-second TriggerDelay before
            // the K.I.A result.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TLivesDepleted(ETargets.Host, 1, null),
                    new AMissionFailure("K.I.A")
                ) { TriggerDelay = 3 }
            );

            // Awards
            Events.Add(
                new GEvent(null, 0, 1,
                    new TSynch(1f,
                        new TDamage(ETargets.Host, ETargets.Host, null, 1, true),
                        new TEventF("trenchDead")
                    ),
                    new ABonusPlex(ETargets.Host, "Not a Scratch", 200, "Exit trench without a collision.")
                )
            );

            // Time for Turrets pairs trenchDead with a kill trigger of 6 on ETargets.Turrets that
            // passes the host as its third argument.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TSynch(1f,
                        new TEventF("trenchDead"),
                        new TKill(ETargets.Turrets, 6, ETargets.Host, null)
                    ),
                    new ABonusPlex(ETargets.Host, "Time for Turrets", 150, "Kill 6 trench turrets.")
                )
            );

            #endregion


            #region Turret Field

            // The 15000 by 2500 bounds are the space the turret grid below fills. Name is
            // reassigned on the next line, after construction.
            TurretField = new Mission("Turret Field", 0, 0, new RectangleF(15000, 2500), FactionType.CIR,
                null, 0, true, false, false, null, true, Rank1E
                );
            TurretField.Name = "Local Turret Community";

            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(0),
                    new AGen(delegate {
                        CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    }, false)
                )
            );
            // Spawns 250 units left of the left boundary. Waves uses the same spawn position.
            Events.Add(
                new GEvent(null, new EventAction[] {
                    new ASpawnLocalPlayer(
                        new Vector2(Boundaries.Left - 250, 0f), // The spawn of the player
                        FriendlyFaction, 1, 0.1f, 1, true,
                        HullManager.DevHullTemplates[HullManager.F5_Mercury.ID]["Trench"]
                    )
                })
            );
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(0),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_TrenchRun)
                )
            );

            
            // Story
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF("intro"),
                    new AGen(delegate { AudioManager.PlaySong("originsUnknown"); }, false)
                )
            );

            // pos, row and offset are reused for every grid point. Vector2 is a struct, so each
            // ASpawnAIEntity gets its own copy of pos, and reusing the variable does not move
            // turrets already queued.
            Vector2 pos;
            float spacing = 1250f;
            int row = 0;
            offset = 0f;
            // The list holds three turret types, and one is picked for each grid point.
            List<Entity> turretTypes = new List<Entity>();
            turretTypes.Add(EntityManager.AI_TurretFieldLongbow);
            turretTypes.Add(EntityManager.AI_TurretFieldGatling);
            turretTypes.Add(EntityManager.AI_TurretFieldTriShot);
            // Columns start at 1250 and step by spacing * 1.25 = 1562.5 while x <= width - 1250.
            // For the 15000 width that gives 9 columns, the last at exactly 13750. Rows run y = 0,
            // 1250, 2500 for the 2500 height, so 27 turrets are spawned in all.
            for (float x = spacing; x <= Boundaries.Size.X - spacing; x += spacing * 1.25f) {
                row = 0;
                for (float y = 0; y <= Boundaries.Size.Y; y += spacing) {
                    offset = 0f;
                    // Even rows (0 and 2) shift right by half a spacing, 625, and row 1 stays put,
                    // which staggers neighbouring rows.
                    if (row % 2 == 0)
                        offset = spacing * 0.5f;

                    // y is subtracted from TopLeft, so each row steps away from the top edge along
                    // -Y. Row 0 lies on the top edge and row 2 lies 2500 below it.
                    pos = Boundaries.TopLeft + new Vector2(x + offset, -y);

                    // ClientManager.Rand.Next is called while the event is being built, so each
                    // position's turret type is fixed at setup, not when the spawn fires.
                    Events.Add(
                        new GEvent(null, 0, 1,
                            new TTime(0),
                            new ASpawnAIEntity("turrets", null,
                                pos,
                                turretTypes[ClientManager.Rand.Next(turretTypes.Count)],
                                EnemyFaction, true,
                                1, 1, 0.25f, 0.75f, 0.5f, 0.5f, 1)
                        )
                    );

                    row++;
                }
            }

            // Camera back to player
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(0),
                    new AGen(delegate {
                        CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    }, true)
                )
            );
            // Named "intro" so the song event above waits for this whole exchange to end.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(3),
                    new AChat(new Chat[] {
                        new Chat("Did ya miss me?"),
                        new Chat("Uh, I think we have a situation.", Personas.You),
                        new Chat("What the!?  All of the wide universe and you fly us straight into a field of turrets?"),
                        new Chat("You said to hold 'er steady.  That's what I did!", Personas.You),
                        new Chat("You know, you might just be a tactical genius."),
                        new Chat("I knew you'd come around to me.", Personas.You),
                        new Chat("They'll never suspect we're crazy enough to fly straight through a turret field."),
                        new Chat("But we are, aren't we?", Personas.You),
                        new Chat("You can bet your plex on it.")
                    }) { Name = "intro" }
                )
            );
            // Fifteen seconds in, once the host comes within 1000 of a turret, it is aimed at the
            // nearest turret and held for 2 seconds with invulnerability, full stop and disable.
            // The turrets are invulnerable for the same 2 seconds, so the targeting line is
            // explained without either side taking damage.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(15),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TBCircle(1000, ETargets.Host, ETargets.Turrets, 1, false, true, false),
                            new ATarget(ETargets.Host, ETargets.NearestTurret),
                            new ABuff(ETargets.Host, 2, BuffManager.E_Invulnerability,
                                BuffManager.F_FullStop, BuffManager.State_Disable),
                            new ABuff(ETargets.Turrets, 2, BuffManager.E_Invulnerability),
                            new AChat(new Chat[] {
                                new Chat("You see that green line that keeps switching from turret to turret?"),
                                new Chat("That's your targeting line.")
                            }) { Name = "targetIntro" }
                        )
                    )
                )
            );

            // The camera move is named "targetReticle", the key TCameraArrive waits on before the
            // reticle explanation.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF("targetIntro"),
                    new ACameraMove(ETargets.NearestTurret, 1, 1, 500, 1, "targetReticle", true)
                )
            );

            // Explain reticle HUD
            Events.Add(
                new GEvent(null, 0, 1,
                    new TCameraArrive("targetReticle"),
                    new ATarget(ETargets.Host, ETargets.NearestTurret),
                    new AChat(new Chat[] {
                        new Chat("This reticule is not just for show; there's a lot of info here!"),
                        new Chat("The top left bar in blue represents the target's energy."),
                        new Chat("The bottom left displays heat in red."),
                        new Chat("The top right is shields in green."),
                        new Chat("And the bottom right is hulls in gray."),
                        new Chat("We've got bars on the edges of the screen that correspond to our own energy, heat, shields, and hull."),
                        new Chat("A ship is destroyed when its hulls are depleted.")
                    }) { Name = "reticle" }
                ) { TriggerDelay = 0.5f }
            );
            // Two seconds after the "reticle" chat, this points to the Player Reticle Alpha
            // option.
            Events.Add(
                new GEvent(null, 0, 1, // Tell about showing reticle on Hud
                    new TChatF("reticle"),
                    new AComment(new Chat[] {
                        new Chat("We can display this information on our ship too if you'd like."),
                        new Chat("Just turn up the [Player Reticle Alpha] under the Game tab in options.")
                    })
                ) { TriggerDelay = 2 }
            );

            // Arms endReached after a chat ends; TChatF(null) names no chat here. The exit line
            // lies on the right boundary itself.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF(null),
                    new AEvent(
                        new GEvent("endReached", 0, 1,
                            new TBRect(new Vector2(Boundaries.Right, 0), Vector2.UnitY, Boundaries.Size.Y, 100, new ETargets(true), 1, true, true),
                            new AChat(new Chat[] {
                                new Chat("Made it!", Personas.You),
                                new Chat("I'm so proud of you.")
                            })
                        )
                    )
                )
            );

            // Out mission end
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("endReached"),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TTime(1),
                            new AMissionEnd(FriendlyFaction, null, null, true)
                        )
                    )
                )
            );

            // The "dodge" event carries only ANull, and it exists so the TEventF("dodge") checks
            // in the two reminders have an event to watch. Its triggers are the host activating
            // A_EvasiveManuever and the end of a chat named "dodge", and both reminder chats are
            // named "dodge". Its second argument is 1 where most events use 0.
            Events.Add(
                new GEvent("dodge", 1, 1,
                    new ANull(),
                    new TAbilityActivation(ETargets.Host, new EAbilities(AbilityManager.A_EvasiveManuever.ID), 1, null),
                    new TChatF("dodge")
                )
            );

            // A reminder placed 3750 units in from the left edge, with the "dodge" event in its
            // TSynch.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TSynch(1f,
                        new TEventF("dodge"),
                        new TBRect(new Vector2(Boundaries.Left + 3750, 0), Vector2.UnitY, Boundaries.Size.Y * 2, 250, ETargets.Host, 1, false, true)
                    ),
                    new AChat(new Chat[] {
                        new Chat(() => "Don't forget, you can [" + InputManager.GetMap("Ability Slot - Archetype") + "] to perform evasive manuevers!")
                    }) { Name = "dodge" }
                )
            );

            // Action-first order again. The trigger list holds a 90-second timer and a kill
            // trigger with a count of 15.
            Events.Add(
                new GEvent(null, 1, 1,
                    new AComment(new Chat[] {
                        new Chat("Let's not linger too long, just in case we are still being followed.")
                    }),
                    new TTime(90),
                    new TKill(15, new ETargets(true), null, null)
                )
            );

            // The same shape with 120 seconds and a count of 20. Its chat is named "waypoint",
            // which the next event waits on before setting the task.
            Events.Add(
                new GEvent(null, 1, 1,
                    new AChat(new Chat[] {
                        new Chat("Will you quit playing around and get us outta here?"),
                        new Chat("Why's it always gotta be about \"gettin outta here\" for you?", Personas.You),
                        new Chat("Take me to one decent place if you're tired of hearing it!"),
                        new Chat("I kinda like it here.", Personas.You),
                        new Chat("Oh no."),
                        new Chat("You're a loon.  I'm in a loon's head."),
                        new Chat("Just get to the waypoint.")
                    }) { Name = "waypoint" },
                    new TTime(120),
                    new TKill(20, new ETargets(true), null, null)
                )
            );

            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF("waypoint"),
                    new ATask("Head to the waypoint.")
                )
            );

            // A second dodge reminder, keyed on 200 damage to the host together with the "dodge"
            // event.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TSynch(1f,
                        new TEventF("dodge"),
                        new TDamage(null, ETargets.Host, null, 200, true)
                    ),
                    new AChat(new Chat[] {
                        new Chat("You see those things coming outta that turret?  Those are projectiles."),
                        new Chat("I know what they are.", Personas.You),
                        new Chat("Just making sure."),
                        new Chat(() => "Don't forget you can [" + InputManager.GetMap("Ability Slot - Archetype") + "] to dodge!")
                    }) { Name = "dodge" }
                )
            );

            // A target-practice prompt at the x = 0 line combined with a 2-turret kill trigger.
            // The slot names come from InputManager when the text is produced.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TSynch(1f,
                        new TKill(ETargets.Turrets, 2, null, null),
                        new TBRect(Vector2.Zero, Vector2.UnitY, Boundaries.Size.Y, 250, ETargets.Host, 1, false, true)
                    ),
                    new AChat(new Chat[] {
                        new Chat("This might be a good time for some target practice incase you're feeling rusty."),
                        new Chat(() => "We got weapons bound to [" + InputManager.GetMap("Ability Slot - A") + "] and [" + InputManager.GetMap("Ability Slot - X") + "], and movement abilities bound to [" + InputManager.GetMap("Ability Slot - B") + "] and [" + InputManager.GetMap("Ability Slot - Y") + "]."),
                        new Chat("Lets take out a few turrets to get better acquainted with this ship.")
                    })
                )
            );

            // At the same x = 0 line, but with twice the boundary height as its length, this
            // points to the options tabs for controls.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TBRect(Vector2.Zero, Vector2.UnitY, Boundaries.Size.Y * 2, 250, ETargets.Host, 1, false, true),
                    new AChat(new Chat[] {
                        new Chat("Controls not quite to your liking? They can be customized via the options menu under the [Game] and [Key Binds] tabs.")
                    })
                )
            );

            // Die if killed. TKill's "none left" count never comes for the local ship, which is
            // never pending removal, so the lives are counted as in the other missions.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TLivesDepleted(new ETargets(true), 1, null),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TTime(3),
                            new AMissionFailure("K.I.A")
                        )
                    )
                )
            );

            // The bonus asks for 15 turret kills out of the 27 the grid spawns.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TKill(ETargets.Turrets, 15, null, null),
                    new ABonusPlex(ETargets.Host, "P.I.T.A Enemy #1", 200, "Kill 15 turrets.")
                )
            );
            #endregion

            #region Random Wave

            // Equipment for Waves must have an unlock rank of 1 or less and either no ability or a
            // non-stealth one. Rank 0 with no ability passes, rank 1 with a stealth ability fails,
            // and rank 2 fails whatever its ability.
            Waves = new Mission("Waves", 0, 0, new RectangleF(5000, 5000), FactionType.CIR,
                null, 0, true, false, false, null, true, new InstanceBool<Equipment>(
                    e => e.GetUnlockRank() <= 1 && (e.Ability == null || !e.Ability.IsStealthAbility)
                )
            );
            Waves.Name = "Crazy as We";

            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(0),
                    new AGen(delegate {
                        CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    }, false)
                )
            );
            Events.Add(
                new GEvent(null, new EventAction[] {
                    new ASpawnLocalPlayer(
                        new Vector2(Boundaries.Left - 250, 0f), // The spawn of the player
                        FriendlyFaction, 1, 0.1f, 1, true,
                        HullManager.DevHullTemplates[HullManager.F5_Mercury.ID]["Trench"]
                    )
                })
            );
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(0),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_TrenchRun)
                )
            );

            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(3),
                    new AChat(new Chat[] {
                        new Chat("Looks like we're in the clear."),
                        new Chat("I kinda wanna go back and kill more turrets.", Personas.You),
                        new Chat("Don't make me zap your brain stem.")
                    })
                )
            );

            // Proc spawn
            Events.Add(
                new GEvent(null, 0, 1,
                    new TTime(5),
                    new ASpawnProceduralEntity("wave",
                        new ETargets(true), new Vector2(-3000, 0), EnemyFaction, true,
                        1, 2, 1, 0.45f, 0.5f, 0.5f, 1f,
                        1, 0, 0, 1, 1,
                        null, allArchetype
                    )
                )
            );
            // killWave uses a kill check on "wave" with a count of 0, is built with 255 where
            // one-shot events use 1, and respawns the "wave" group at the same offset. Only this
            // spawn sets RankDelta and NumSpawnDelta; it passes 500 where the first spawn passes
            // 0, and it lists four archetypes instead of allArchetype. The award counters below
            // watch this event.
            Events.Add(
                new GEvent("killWave", 0, 255,
                    new TKill(0, null, new ETargets("wave"), null),
                    new ASpawnProceduralEntity("wave",
                        new ETargets(true), new Vector2(-3000, 0), EnemyFaction, true,
                        1, 2, 1, 0.45f, 0.5f, 0.5f, 1f,
                        1, 500, 0, 1, 1,
                        null,
                        Archetype.Arsenal,
                        Archetype.Caster,
                        Archetype.Grappler,
                        Archetype.Fighter
                    ) { RankDelta = 0.5f, NumSpawnDelta = 0.5f }
                )
            );
            // Fires off the first "wave" spawn event. With NumActionsPerTrigger set to 1, only one
            // entry of this list is meant to run per trigger, so the ANull entries act as spacers:
            // the bogie chat is first, the comment fourth and the "die" chat seventh.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TSpawnEvent("wave", 1, null),
                    new AChat(new Chat[] {
                        new Chat("Those Runners are as crazy as we are.  They've followed us through the turret field."),
                        new Chat("Bogie on our six!"),
                        new Chat("Can we outrun 'em?", Personas.You),
                        new Chat("Well, our conventionals are faster, but we've got no anchor drive."),
                        new Chat("So this'll turn into an endurance race."),
                        new Chat("You think we'll run out of fuel before they do?", Personas.You),
                        new Chat("This ship has a threaded core. It's power will replenish infinitely."),
                        new Chat("It's my battery supply that I'm worried about..."),
                        new Chat("... your blood sugar."),
                        new Chat("Whaddya mean?", Personas.You),
                        new Chat("Do you see any snacks or fruit punch in this ship?"),
                        new Chat("No.", Personas.You),
                        new Chat("Yeah, you need those."),
                        new Chat("I need those."),
                        new Chat("We're gonna have to fight our way out of this one."),
                        new Chat("OK, just one more question...", Personas.You),
                        new Chat("What the heck is a bogie?", Personas.You)
                    }) { Name = "bogie" },
                    new ANull(),
                    new ANull(),
                    new AComment(new Chat[] {
                        new Chat("They just keep coming!")
                    }),
                    new ANull(),
                    new ANull(),
                    new AChat(new Chat[] {
                        new Chat("Don't know how much longer I can keep this up. Got any ideas?", Personas.You),
                        new Chat("Dying would simplify things."),
                        new Chat("That's a bit pessimistic.", Personas.You),
                        new Chat("Trust me.")
                    }) { Name = "die" }
                ) { NumActionsPerTrigger = 1 }
            );
            // After the "die" chat, the task tells the player to die. The playerDead chain then
            // turns the ship into an escape pod that leads to the exit waypoint.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF("die"),
                    new ATask("Nero recommends dying.")
                )
            );
            // The song switches once the "bogie" chat ends.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF("bogie"),
                    new AGen(delegate {
                        AudioManager.PlaySong("talon");
                    }, false)
                )
            );

            // Die if player killed
            Events.Add(
                new GEvent("playerDead", 0, 1,
                    new TKill(1, null, new ETargets(true), null),
                    new APath(EFactions, float.MaxValue, 0.5f, 400, true,
                        MathUtil.CreatePointsOnCircle(Vector2.Zero, 1500, 4, 1)
                    )
                )
            );

            // When playerDead completes, the ship becomes the D_EscapePod "Wave" template. It gets
            // stealth regen, stealth and invulnerability for float.MaxValue, plus 5 seconds of
            // phase and invulnerability, and APriorityAdjust sets its priority to 0. Five seconds
            // later the "exit" chat explains the capsule. playerDead itself sends enemy factions
            // along four points on a 1500-radius circle.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("playerDead"), // Player dead
                    new AEntitySwitch(new ETargets(true), HullManager.DevHullTemplates[HullManager.D_EscapePod.ID]["Wave"], true),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_StealthRegenStrong, BuffManager.State_Stealth, BuffManager.E_Invulnerability),
                    new ABuff(ETargets.Host, 5, BuffManager.State_Phase, BuffManager.E_Invulnerability),
                    new APriorityAdjust(ETargets.Host, 0, 0, true),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TTime(5),
                            new AChat(new Chat[] {
                                new Chat("A cloaking device on an escape capsule?"),
                                new Chat("If this was your ship, you must've been into some real shady business."),
                                new Chat("So now what?", Personas.You),
                                new Chat("You see that blue meter on the top left of your hud?"),
                                new Chat("The one labeled energy?", Personas.You),
                                new Chat("Yeah.  When it's empty, this capsule turns into a cold coffin."),
                                new Chat("There's a spacefill nearby.  I suggest we go for it."),
                                new Chat("You think we'll find a ship in that trash?", Personas.You),
                                new Chat("If not, we'll fit right in.")
                            }) { Name = "exit" }
                        )
                    )
                )
            );
                
            // One second after the "exit" chat, a nudge to leave.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF("exit"),
                    new AComment(new Chat[] {
                        new Chat("Let's get outta here before they find us!"),
                        new Chat("Head for the waypoint!")
                    })
                ) { TriggerDelay = 1f }
            );

            // Stops the music through AudioManager.SongControlKey when playerDead completes.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("playerDead"),
                    new AGen(delegate {
                        AudioManager.StopControlCue(AudioManager.SongControlKey);
                    }, false)
                )
            );

            // Failure is armed only after playerDead. It waits for a kill of the host, which is
            // now the escape pod, and then a 3-second TriggerDelay.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("playerDead"),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TKill(1, null, ETargets.Host, null),
                            new AMissionFailure("K.I.A")
                        ) { TriggerDelay = 3 }
                    )
                )
            );

            // After the "exit" chat the task is set, and a line along X at the bottom boundary
            // spanning the full width ends the mission for FriendlyFaction when the host reaches
            // it.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TChatF("exit"),
                    new ATask("Head for the waypoint."),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TBRect(new Vector2(0, Boundaries.Bottom), Vector2.UnitX, Boundaries.Size.X, NetMatchStartTime, ETargets.Host, 1, true, true),
                            new AMissionEnd(FriendlyFaction, null, null, true)
                        )
                    )
                )
            );

            // Awards
            Events.Add(
                new GEvent("juniorFlyer", 0, 7,
                    new TEventA("killWave", 1, null),
                    new EventAction[0]
                )
            );
            // juniorFlyer, topGun, sage and die share one shape: no actions, a TEventA on
            // killWave, and a third argument of 7, 10, 15 or 20 that matches the wave counts in
            // the bonus texts below. Other events read their completion with TEventF.
            Events.Add(
                new GEvent("topGun", 0, 10,
                    new TEventA("killWave", 1, null),
                    new EventAction[0]
                )
            );
            Events.Add(
                new GEvent("sage", 0, 15,
                    new TEventA("killWave", 1, null),
                    new EventAction[0]
                )
            );
            // This event is named "die" like the Nero chat. TEventF("die") below refers to this
            // event, while TChatF("die") earlier refers to the chat.
            Events.Add(
                new GEvent("die", 0, 20,
                    new TEventA("killWave", 1, null),
                    new EventAction[0]
                )
            );

            // At topGun, 3 seconds late, Nero hints that losing is the way out and points to the
            // objective display.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("topGun"),
                    new AChat(new Chat[] {
                        new Chat("I appreciate your slick piloting, but sometimes the only way to win is to convince your opponents that you've lost."),
                        new Chat("Your current objective is displayed on the bottom right corner of your hud.")
                    })
                ) { TriggerDelay = 3f }
            );

            // At sage the music changes. Only when the current difficulty equals
            // DifficultySettings[0] does the host also get S_DamageRecievedAmplify50 for
            // float.MaxValue.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("sage"),
                    new AMusic("extinguisher"),
                    new AEvent(
                        new GEvent(null, 0, 1,
                            new TGen(
                                delegate {
                                    return OptionsManager.CurrentDifficulty == OptionsManager.DifficultySettings[0];
                                }, true, 0f
                            ),
                            new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_DamageRecievedAmplify50)
                        )
                    )
                )
            );

            // The four wave bonuses pay 200, 500, 2000 and 5000 plex for 7, 10, 15 and 20 waves.
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("juniorFlyer"),
                    new ABonusPlex(ETargets.Host, "Ace in the Making", 200, "Defeat 7 waves")
                )
            );
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("topGun"),
                    new ABonusPlex(ETargets.Host, "Top Gun", 500, "Defeat 10 waves")
                )
            );
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("sage"),
                    new ABonusPlex(ETargets.Host, "Unnaturally Born Sage", 2000, "Defeat 15 waves")
                )
            );
            Events.Add(
                new GEvent(null, 0, 1,
                    new TEventF("die"),
                    new ABonusPlex(ETargets.Host, "Why won't you Die?!", 5000, "Defeat 20 waves")
                )
            );

            #endregion
        }
    }
}
