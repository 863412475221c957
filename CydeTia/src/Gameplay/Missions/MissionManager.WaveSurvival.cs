/*
 * Builds a wave-survival mission by creating a Mission object and appending a chain of named
 * events to the shared Events list, whose triggers and actions drive the match at runtime. Events
 * refer to each other by name, and control runs in this order: "start" → first wave →
 * "waveSpawned" → "waveComplete" → "respawn" → "nextWave" → the next spawn. Two other paths lead
 * to the end: "end" fires when no manned player is alive, and "ending" fires after the final
 * clear. The method also sets the shared fields numWaves and spawnRadius, which later events read.
 */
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
        /// <summary>
        /// Returns the Mission, but the events are added to Events, a collection shared by
        /// MissionManager and not held by m. With the defaults, this is a single-player 2×2 map.
        /// </summary>
        private static Mission CreateWaveSurvivalMission(string legacyName, bool singlePlayer = true, byte columns = 2, byte rows = 2, byte minRank = 5, byte maxRank = 5, float timeToInitialSpawn = 3,
            HullTemplateData template = null)
        {
            // Set first because later events compute their counts from it: 29 next-wave timers,
            // the restart limit at clear 29, and victory at clear 30.
            numWaves = 30;
            Mission m = new Mission(legacyName, 0, 0, Level.CreateBounds(columns, rows), 0, null, 250, true, true, true, null, true,
                Rank1E);
            m.RemoteConsecutiveKillCueThreshold = 5;

            // Spawns the local player at the origin for the friendly faction. The byte argument is
            // 1 in single player and 0 otherwise.
            Events.Add(new GEvent(null, new EventAction[]
            {
                new ASpawnLocalPlayer(Vector2.Zero, FriendlyFaction, singlePlayer ? (byte)1 : (byte)0, 2, 1, false, template)
            }));

            //Camera on the local ship
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGen(Waves_MoveCameraToLocalShip, false)));

            //Players spawn at start
            Events.Add(new GEvent(null, 0, 1, new TTime(1), new AEvent(new GEvent("start", 1, 1, new ATGen(ETargets.CIRManned, Waves_SpawnEntity, false),
                new TTime(timeToInitialSpawn - 1, stageName), new TVote(VoteType.StartMatch, VoteState.Passed))
                )));

            //Random environment
            CreateRandomEnvironment(Events, new TTime(0), 0, 0, rows, columns, 1, false);

            // Declared here but only filled in further down, once spawnRadius and the wave
            // branches exist.
            EventAction[] actions;
            if (singlePlayer)
            {
                // Single player: when "start" fires, the host alone gets the wave-mode buff, with
                // an effectively unlimited duration.
                Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new ABuff(ETargets.Host, float.MaxValue,
                    BuffManager.S_WaveMode)));
            }
            else
            {
                // Multiplayer: each manned spawn buffs the most recently spawned player, so
                // players who join late also get wave mode and the intro pan.
                Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.CIRManned, 1),
                    new ABuff(ETargets.CIRMannedMostRecentlySpawned, float.MaxValue,
                        BuffManager.S_WaveMode), new ATGen(ETargets.CIRMannedMostRecentlySpawned, Waves_0_Intro_PanAcrossAndReset_AttemptBossFullRecover, true)));

                // Multiplayer only: adds the start-match vote and dynamic-difficulty messages that
                // the vote-gated "start" above relies on.
                AddStartMatchVoteLogic(Events);
                AddPlayerEventDynamicDiffMessageLogic(Events, FriendlyFaction);

                // In multiplayer, extra HP boosts are added on top of the single-player ones on
                // every spawn, once per player past the first: 200 for bosses, 100 for waves, 50
                // for swarms.
                Events.Add(new GEvent(null, 0, 0, new TEventA("waveSpawned", 1), new ARepeat(StygilPillar_PriorityBotScale,
                    new APack(new ABuff(ETargets.Boss, float.MaxValue,
                    BuffManager.S_HPBoost200), new ABuff(ETargets.Wave, float.MaxValue,
                    BuffManager.S_HPBoost100), new ABuff(ETargets.Swarm, float.MaxValue,
                    BuffManager.S_HPBoost50), new ATGen(ETargets.RunnersManned, Waves_0_Intro_PanAcrossAndReset_FullRecover, false)))));
            }

            // Sets a path through four points on a circle whose radius is half the boundary width,
            // all centred on the origin.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new APath(FFactions, 0.15f, 0.5f, 250, true,
                MathUtil.CreatePointsOnCircle(Vector2.Zero, Boundaries.Size.X * 0.5f, 4, 1))));
            // Half-diagonal of a square as wide as the boundary, plus 500. For example, a width of
            // 4000 gives 2000 × 1.414 + 500 ≈ 3328. It must be computed here, before the spawn
            // actions below are built with this value.
            spawnRadius = ((Boundaries.Size.X * 0.5f) * MathUtil.SqrtTwo) + 500;

            // The first wave is nested inside "start", so its 6-second "Wave 1 Incoming" countdown
            // only begins once the match starts. Later waves come from "nextWave" instead.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"),
                new AEvent(

                    //First wave spawn
                    new GEvent(null, 0, 1, new TTime(6, "Wave 1 Incoming"), new ASpawnProceduralEntity("wave",
                    null, Vector2.Zero, EnemyFaction, true, 1, 2.0f, 1.0f, 0.5f, 0.5f, 0.5f, 1.0f, 4,
                    spawnRadius, float.MinValue, 1, 1))
                )));

            // Named marker with no action of its own. Music, buffs and scaling listen for
            // "waveSpawned" and count how often it has fired, whichever of the three kinds
            // spawned.
            Events.Add(new GEvent("waveSpawned", 1, 0, new ANull(),
                new TSpawnEvent("wave", 1),
                new TSpawnEvent("boss", 1),
                new TSpawnEvent("swarm", 1)));

            // Built from kill triggers on all three enemy kinds, so one marker covers waves,
            // swarms and bosses alike.
            Events.Add(new GEvent("waveComplete", 1, 0, new AGen(Waves_AnnounceWaveCleared,
            false),
                new TKill(ETargets.Wave, 0, null, null),
                new TKill(ETargets.Swarm, 0, null, null),
                new TKill(ETargets.Boss, 0, null, null)));

            // After each clear, the wave number moves on to the next wave.
            Events.Add(new GEvent(null, 1, 0, new AGen(Waves_NextWave, true),
                new TEventA("waveComplete", 1),
                new TEventF("waveComplete")));

            // Three seconds after each clear, dead players respawn and living ones are fully
            // recovered. The next-wave timer waits on this event, which adds its own 6 seconds.
            Events.Add(new GEvent("respawn", 0, 0, new TEventA("waveComplete", 1),
                new ATGen(ETargets.CIRManned, Waves_RespawnOrRecover)) { TriggerDelay = 3f });

            // On each spawn, every manned player runs the enemy-side respawn/recover generator.
            Events.Add(new GEvent(null, 0, 0, new TEventA("waveSpawned", 1),
                new ATGen(ETargets.CIRManned, Waves_RespawnOrRecoverEnemy)));

            // The timer count is numWaves − 1 = 29, one fewer than the wave total, because the
            // first wave is spawned from "start" rather than from "nextWave".
            Events.Add(new GEvent(null, 0, (byte)(numWaves - 1), new TEventA("respawn", 1), new AEvent(new GEvent[]{
                new GEvent("nextWave", 0, 1, new TTime(6, Waves_IncomingText))
            })));

            // Branch order decides the wave type. Every fifth wave spawns a boss. Other even waves
            // spawn a swarm, because the boss branch is tested first. Every other wave is a
            // regular "wave" spawn.
            Events.Add(new GEvent(null, 0, 0, new TEventA("nextWave", 1), new ABranch(Waves_IsBossWave,
                new ASpawnProceduralEntity("boss", null, Vector2.Zero, EnemyFaction, true, 1, 2.0f, 1.0f, 0.5f, 0.5f, 0.5f,
                1.0f, 1, spawnRadius, float.MinValue, 5, 5)
                {
                    SageChance = 1.0f,
                    VeteranChance = 1.0f,
                    PilotingDelta = 0.1f,
                    ValidAutoEquip = Rank3E
                },
                new ABranch(Waves_IsEvenWave,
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


            // Scaling applied on each spawn. Bosses get repeated HP, damage-taken and damage-dealt
            // boosts plus fixed regen changes. Waves get repeated HP boosts and a full recover.
            // Swarmers are marked and made weaker, both dealing less damage and taking more.
            actions = new EventAction[]
            {
                new ARepeat(Waves_EnemyScale, new ABuff(ETargets.Boss, float.MaxValue,
                BuffManager.S_HPBoost200,
                BuffManager.S_DamageRecievedReduction5,
                BuffManager.S_DamageDealtEnhance5)),
                new ABuff(ETargets.Boss, float.MaxValue,
                BuffManager.S_HeatRegenMult25,
                BuffManager.S_EnergyRegenMult25,
                BuffManager.S_ShieldRegenMultiplier_Minus25),
                new ATGen(ETargets.Boss, Waves_0_Intro_PanAcrossAndReset_InquryManager_PriorityHacks),
                new ARepeat(Waves_0_Intro_PanAcrossAndReset_InquryManager_PriorityBotScale, new ABuff(ETargets.Wave, float.MaxValue,
                BuffManager.S_HPBoost50)),
                new ATGen(ETargets.Wave, Waves_BossFullRecover),
                new ATGen(ETargets.Swarm, Waves_MarkSwarmer),
                new ABuff(ETargets.Swarm, float.MaxValue,
                BuffManager.S_DamageDealtWeaken25, BuffManager.S_DamageRecievedAmplify25),
            };

            // Applied on every spawn. Each ARepeat runs as many times as its wave-scaled count,
            // while the other buffs and recoveries apply once each time.
            Events.Add(new GEvent(null, 0, 0, new TEventA("waveSpawned", 1), actions));

            // Limits auto-equip to rank 3 after clear 9, and again after clear 29. The playlist
            // switches on spawn 10 and spawn 30.
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 9), new AGen(Waves_LimitAutoEquip, true)));

            // Fires on the 29th clear, which is the last clear before the one that wins.
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", (ushort)(numWaves - 1)), new AGen(Waves_LimitAutoEquipOnRestart, true)));

            // The playlist changes by spawn count: 1, then 10, then 20 and 30. Each of these
            // events fires once.
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveSpawned", 1), new AMusic(AudioManager.PList_Normal)));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveSpawned", 10), new AMusic(AudioManager.PList_NormalAndDifficult)));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveSpawned", 20), new AMusic(AudioManager.PList_DifficultAndHard)));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveSpawned", 30), new AMusic(AudioManager.PList_Boss)));

            // The shared wave counter must read 1 before the mission runs. The boss/swarm branches
            // and the wave texts all depend on it.
            Debug.Assert(EventManager.WaveNumber == 1);

            // Defeat detection is nested inside "start", so the check only runs once play begins.
            // It fires once no manned player passes Waves_IsAlive.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(
            new GEvent("end", 0, 1, new TInverse(new TTGen(ETargets.CIRManned, Waves_IsAlive, 1, false))))));
            // Both the defeat path and the victory path below use the name "ending", so listeners
            // on "ending" run for either outcome. A 3-second delay is followed by a 6-second text
            // before the exit event.
            Events.Add(new GEvent("ending", 0, 1, new TEventF("end"), new AEvent(
            new GEvent("exitLose", 0, 1, new TTime(6.0f, Waves_DefeatText)))) { TriggerDelay = 3f });

            // Victory needs the full numWaves clears (30 here), one more than the auto-equip
            // restart step.
            Events.Add(new GEvent("ending", 0, 1, new TEventA("waveComplete", (ushort)(numWaves)), new AEvent(
            new GEvent("exitWin", 0, 1, new TTime(6.0f, Waves_VictoryText)))) { TriggerDelay = 3f });
            // The score is written once, when either path raises "ending".
            Events.Add(new GEvent(null, 0, 1, new TEventF("ending"), new AGen(NetManager.WriteScore, false)));

            // Bonuses grow by this step. Clear counts 5, 10 … 30 pay 1000 through 6000, or 21000
            // in total if all are reached.
            int standardScore = 1000;

            // Each bonus goes to the host only and fires once, when the matching clear count is
            // reached.
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 5), new ABonusPlex(ETargets.Host, "5 Waves", standardScore * 1, "Clear 5 waves.")));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 10), new ABonusPlex(ETargets.Host, "10 Waves", standardScore * 2, "Clear 10 waves.")));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 15), new ABonusPlex(ETargets.Host, "15 Waves", standardScore * 3, "Clear 15 waves.")));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 20), new ABonusPlex(ETargets.Host, "20 Waves", standardScore * 4, "Clear 20 waves.")));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 25), new ABonusPlex(ETargets.Host, "25 Waves", standardScore * 5, "Clear 25 waves.")));
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 30), new ABonusPlex(ETargets.Host, "30 Waves", standardScore * 6, "Clear 30 waves.")));

            // The team bonus exists only in multiplayer and is paid to every player.
            if (!singlePlayer)
            {
                // Combines a kill trigger on manned players with "ending", so this bonus is
                // decided at the end of the match.
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TKill(ETargets.CIRManned, 1, ETargets.Runners)
                    , new TEventF("ending")),
                    new ABonusPlex(ETargets.Players, "Flawless Victory", 5000, "Clear 30 waves without anyone in your team being defeated.")));
            }

            // The shop opens for the host on "ending", stocked from this scenario's equipment and
            // hulls.
            AddRandomShop(Events, ETargets.Host, new TEventF("ending"), GetScenarioEQ(), GetScenarioHulls());

            // exitWin ends the mission in favour of the friendly faction, and exitLose in favour
            // of the enemy faction.
            Events.Add(new GEvent(null, 0, 1, new TEventF("exitWin"), new AMissionEnd(FriendlyFaction, null, null, true)));
            Events.Add(new GEvent(null, 0, 1, new TEventF("exitLose"), new AMissionEnd(EnemyFaction, null, null, true)));

            // The events stay in Events after return, so the caller must run this mission against
            // that list.
            return m;
        }
    }
}
