using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Entities;
using CydeTia.GUI;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Networking.Enums;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using System.Diagnostics;


namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        private static Mission CreateWaveSurvivalMission(string legacyName, bool singlePlayer = true, byte columns = 2, byte rows = 2, byte minRank = 5, byte maxRank = 5, float timeToInitialSpawn = 3,
            HullTemplateData template = null)
        {
            // Set before any event is built, because the repeat count, the music cue and the win
            // condition all read numWaves.
            numWaves = 30;
            Mission m = new Mission(legacyName, 0, 0, Level.CreateBounds(columns, rows), 0, null, 250, true, true, true, null, true,
                Rank1E);
            m.RemoteConsecutiveKillCueThreshold = 5;

            Events.Add(new GEvent(null, new EventAction[]
            {
                new ASpawnLocalPlayer(Vector2.Zero, FriendlyFaction, singlePlayer ? (byte)1 : (byte)0, 2, 1, false, template)
            }));

            //March Music
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGen(() =>
            {
                AudioManager.MarchSong.Play();
            }, false)));

            //Initial AI path
            Events.Add(new GEvent(null, 0, 1, new TTime(1), new AEvent(new GEvent("start", 1, 1, new ATGen(ETargets.CIRManned, (x => x.AddAI(new APath(FFactions, 0.15f,
                0.5f, 250, true, MathUtil.CreatePointsOnCircle(Vector2.Zero, Boundaries.Size.X * 0.5f, 4, 1))), false)),
                new TTime(timeToInitialSpawn - 1, "start"), new TVote(VoteType.StartMatch, VoteState.Passed))
                )));

            //Random environment
            CreateRandomEnvironment(Events, new TTime(0), 0, 0, rows, columns, 1, false);

            EventAction[] actions;
            if (singlePlayer)
            {
                Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new ABuff(ETargets.Host, float.MaxValue,
                    BuffManager.S_WaveMode)));
            }
            else
            {
                // Each newly spawned manned player gets the wave-mode buff, rather than only the
                // host as in single player.
                Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.CIRManned, 1),
                    new ABuff(ETargets.CIRMannedMostRecentlySpawned, float.MaxValue,
                        BuffManager.S_WaveMode), new ATGen(ETargets.CIRMannedMostRecentlySpawned, (x => x.ToggleRemoteControlled()), true)));

                AddStartMatchVoteLogic(Events);
                AddPlayerEventDynamicDiffMessageLogic(Events, FriendlyFaction);

                // In multiplayer, extra HP boosts are added on top of the single-player ones on
                // every spawn: 200 for bosses, 100 for waves, 50 for swarms.
                Events.Add(new GEvent(null, 0, 0, new TEventA("waveSpawned", 1), new ARepeat(f => f < 1,
                    new APack(new ABuff(ETargets.Boss, float.MaxValue,
                    BuffManager.S_HPBoost200), new ABuff(ETargets.Wave, float.MaxValue,
                    BuffManager.S_HPBoost100), new ABuff(ETargets.Swarm, float.MaxValue,
                    BuffManager.S_HPBoost50), new ATGen(ETargets.RunnersManned, x => x.ToggleRemoteControlled(), false)))));
            }

            Events.Add(new GEvent(null, 0, 1, new TTime(0), new APath(FFactions, 0.15f, 0.5f, 250, true,
                MathUtil.CreatePointsOnCircle(Vector2.Zero, Boundaries.Size.X * 0.5f, 4, 1))));
            // Spawn ring radius is half the arena width times √2, which is the centre-to-corner
            // distance when the arena is square, plus a 500 margin. With a width of 4000: 2000 ×
            // 1.414 ≈ 2828, plus 500 gives about 3328.
            spawnRadius = ((Boundaries.Size.X * 0.5f) * MathUtil.SqrtTwo) + 500;

            Events.Add(new GEvent(null, 0, 1, new TEventF("start"),
                new AEvent(

                    //First wave spawn
                    new GEvent(null, 0, 1, new TTime(6, "Wave 1 Incoming"), new ASpawnProceduralEntity("wave",
                    null, Vector2.Zero, EnemyFaction, true, 1, 2.0f, 1.0f, 0.5f, 0.5f, 0.5f, 1.0f, 4,
                    spawnRadius, float.MinValue, 1, 1))
                )));

            // Marker event that fires when any of the three spawn groups appears. Its name is what
            // the per-wave buffs, music changes and HUD updates listen for.
            Events.Add(new GEvent("waveSpawned", 1, 0, new ANull(),
                new TSpawnEvent("wave", 1),
                new TSpawnEvent("boss", 1),
                new TSpawnEvent("swarm", 1)));

            // A wave counts as complete only once the wave, swarm and boss targets have all been
            // killed down to zero. This event's name drives the respawn, music, bonus and victory
            // events further down.
            Events.Add(new GEvent("waveComplete", 1, 0, new AGen(delegate() { ProgressionManager.CompleteWave((byte)(EventManager.WaveNumber - 1)); },
            false),
                new TKill(ETargets.Wave, 0, null, null),
                new TKill(ETargets.Swarm, 0, null, null),
                new TKill(ETargets.Boss, 0, null, null)));

            // After each clear, the next wave's bookkeeping starts and the scan-line overlay is
            // reset to a width of 5.
            Events.Add(new GEvent(null, 1, 0, new AGen(delegate() { ProgressionManager.StartWave(); scanLinesX = 5; particle = GlobalParticleAnimationManager.CreateParticle("scanLines", GlobalParticleAnimation.ParticleAnimationLayer.Foreground); }, true),
                new TEventA("waveComplete", 1),
                new TEventF("waveComplete")));

            // Three seconds after each clear, players are moved back to the centre. The next-wave
            // timer waits on this event, which adds its own 6 seconds.
            Events.Add(new GEvent("respawn", 0, 0, new TEventA("waveComplete", 1),
                new ATGen(ETargets.CIRManned, x => { x.SimulationState.Position = Vector3.Zero; x.ResolveTeleport(); })) { TriggerDelay = 3f });

            Events.Add(new GEvent(null, 0, 0, new TEventA("waveSpawned", 1),
                new ATGen(ETargets.CIRManned, x =>
                {
                    // Widened to 25 once enemies are on screen.
                    scanLinesX = 25;
                    RemoveRadio();
                    ProgressionManager.AddSpawn();
                })));

            // Wave 1 is spawned separately from "start", so this repeats numWaves - 1 times. That
            // gives 29 further "nextWave" events and 30 waves in total.
            Events.Add(new GEvent(null, 0, (byte)(numWaves - 1), new TEventA("respawn", 1), new AEvent(new GEvent[]{
                new GEvent("nextWave", 0, 1, new TTime(6, (string)null))
            })));

            // Branch order decides the wave type. Waves 5–13 spawn a boss. Waves 9–21 would spawn
            // a swarm, but the boss branch is tested first, so swarms only appear on waves 14–21.
            // Every other wave is a regular "wave" spawn.
            Events.Add(new GEvent(null, 0, 0, new TEventA("nextWave", 1), new ABranch(delegate { return (EventManager.WaveNumber >= (ushort)5) && (EventManager.WaveNumber <= (ushort)13); },
                new ASpawnProceduralEntity("boss", null, Vector2.Zero, EnemyFaction, true, 1, 2.0f, 1.0f, 0.5f, 0.5f, 0.5f,
                1.0f, 1, spawnRadius, float.MinValue, 5, 5)
                {
                    SageChance = 1.0f,
                    VeteranChance = 1.0f,
                    PilotingDelta = 0.1f,
                    ValidAutoEquip = Rank3E
                },
                new ABranch(delegate { return (EventManager.WaveNumber >= (ushort)9) && (EventManager.WaveNumber < (ushort)22); },
                new ASpawnProceduralEntity("swarm", null, Vector2.Zero, EnemyFaction, true, 1, 2.0f, 1.0f, 0.4f, 0.5f, 0.5f,
                1.0f, 9, spawnRadius, float.MinValue, 1, 1)
                {
                    NumSpawnDelta = 0.5f,
                    RankDelta = 0.25f,
                    ValidAutoEquip = Rank1E
                }, new ASpawnProceduralEntity("wave", null, Vector2.Zero, EnemyFaction, true, 1, 2.0f, 1.0f, 0.5f, 0.5f, 0.5f,
                1.0f, 3, spawnRadius, float.MinValue, 3, 3)
                {
                    SageChanceDelta = 0.05f,
                    VeteranChanceDelta = 0.05f,
                    RankDelta = 0.5f,
                    NumSpawnDelta = 0.25f,
                    ValidAutoEquip = Rank2E
                }))));


            actions = new EventAction[]
            {
                new ARepeat(f => f < 1, new ABuff(ETargets.Boss, float.MaxValue,
                BuffManager.S_HPBoost200,
                BuffManager.S_DamageRecievedReduction5,
                BuffManager.S_DamageDealtEnhance5)),
                new ABuff(ETargets.Boss, float.MaxValue,
                BuffManager.S_HeatRegenMult25,
                BuffManager.S_EnergyRegenMult25,
                BuffManager.S_ShieldRegenMultiplier_Minus25),
                new ATGen(ETargets.Boss, x => x.AddEquippable(Item.CreateItem(5, 0, 0, null))),
                new ARepeat(f => f < 1, new ABuff(ETargets.Wave, float.MaxValue,
                BuffManager.S_HPBoost50)),
                new ATGen(ETargets.Wave, x => x.AddEquippable(Item.CreateItem(3, 0, 0, null))),
                new ATGen(ETargets.Swarm, x => x.AddEquippable(Item.CreateItem(4, 0, 0, null))),
                new ABuff(ETargets.Swarm, float.MaxValue,
                BuffManager.S_DamageDealtWeaken25, BuffManager.S_DamageRecievedAmplify25),
            };

            // Applied on every spawn. Each ARepeat is limited by its counter condition, while the
            // other buffs and item grants apply each time.
            Events.Add(new GEvent(null, 0, 0, new TEventA("waveSpawned", 1), actions));

            // Fades back to the level song after clear 9 and clear 29. The playlist then switches
            // on spawn 10 and spawn 30.
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 9), new AGen(delegate()
            {
                CydeTia.Audio.AudioManager.FadeInSong(Level.Song);

            }, true)));

            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", (ushort)(numWaves - 1)), new AGen(delegate()
            {
                CydeTia.Audio.AudioManager.FadeInSong(Level.Song);

            }, true)));

            Events.Add(new GEvent(null, 0, 1, new TEventA("waveSpawned", 1), new AMusic(AudioManager.PList_Normal)));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveSpawned", 10), new AMusic(AudioManager.PList_NormalAndDifficult)));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveSpawned", 20), new AMusic(AudioManager.PList_DifficultAndHard)));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveSpawned", 30), new AMusic(AudioManager.PList_Boss)));

            // The shared wave counter must read 1 before the mission runs. The boss/swarm branches
            // and CompleteWave(WaveNumber - 1) both depend on it.
            Debug.Assert(EventManager.WaveNumber == 1);

            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(
            new GEvent("end", 0, 1, new TInverse(new TTGen(ETargets.CIRManned, x => x.Live == 1))))));
            Events.Add(new GEvent("ending", 0, 1, new TEventF("end"), new AEvent(
            new GEvent("exitLose", 0, 1, new TTime(6.0f)))) { TriggerDelay = 3f });

            // Victory needs numWaves completions. Defeat comes from "end", which fires once no
            // manned player is active. Both routes share the "ending" name, so the score write and
            // shop below run either way.
            Events.Add(new GEvent("ending", 0, 1, new TEventA("waveComplete", (ushort)(numWaves)), new AEvent(
            new GEvent("exitWin", 0, 1, new TTime(6.0f)))) { TriggerDelay = 3f });
            Events.Add(new GEvent(null, 0, 1, new TEventF("ending"), new AGen(NetManager.WriteScore, false)));

            int standardScore = 1000;

            // The bonus grows by 1000 for every five waves cleared, so clearing 30 waves pays 6 ×
            // 1000 = 6000 on this step.
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 5), new ABonusPlex(ETargets.Host, "5 Waves", standardScore * 1, "Clear 5 waves.")));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 10), new ABonusPlex(ETargets.Host, "10 Waves", standardScore * 2, "Clear 10 waves.")));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 15), new ABonusPlex(ETargets.Host, "15 Waves", standardScore * 3, "Clear 15 waves.")));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 20), new ABonusPlex(ETargets.Host, "20 Waves", standardScore * 4, "Clear 20 waves.")));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 25), new ABonusPlex(ETargets.Host, "25 Waves", standardScore * 5, "Clear 25 waves.")));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 30), new ABonusPlex(ETargets.Host, "30 Waves", standardScore * 6, "Clear 30 waves.")));

            if (!singlePlayer)
            {
                // Multiplayer-only team bonus, tied to the kill trigger on manned players being
                // synchronised with "ending".
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TKill(ETargets.CIRManned, 1, ETargets.Runners)
                    , new TEventF("ending")),
                    new ABonusPlex(ETargets.Players, "Flawless Victory", 5000, "Clear 30 waves without anyone in your team being defeated.")));
            }

            // The shop opens when "ending" fires, whether the mission is won or lost.
            AddRandomShop(Events, ETargets.Host, new TEventF("ending"), GetScenarioEQ(), GetScenarioHulls());

            // The winning faction passed here decides the outcome, friendly for a win and enemy
            // for a loss.
            Events.Add(new GEvent(null, 0, 1, new TEventF("exitWin"), new AMissionEnd(FriendlyFaction, null, null, true)));
            Events.Add(new GEvent(null, 0, 1, new TEventF("exitLose"), new AMissionEnd(EnemyFaction, null, null, true)));

            return m;
        }
    }
}
