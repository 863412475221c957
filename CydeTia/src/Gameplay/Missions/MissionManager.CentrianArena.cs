/*
 * Builds an arena wave-survival mission. It creates a Mission object, then appends events to the
 * shared Events collection, each pairing triggers with actions. The events link to each other
 * through event names such as "start", "waveSpawned", "waveComplete", "respawn", "nextWave",
 * "ending" and "exit", and through the chat names "intro" and "end". Control runs from the intro
 * chat to the first wave; clearing the wave, swarm and boss targets completes a wave, bumps
 * EventManager.WaveNumber, restores manned ships and schedules the next wave, whose kind depends
 * on WaveNumber. The match ends on a wave-completion count, on the manned ships no longer being
 * live, or on the host's lives running out.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Actions.Spawn.SuperEntity;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.Cameras;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;

namespace CydeTia.Gameplay.Missions
{
    /// <summary>
    /// Manages creation of mission objects.
    /// </summary>
    public static partial class MissionManager
    {
        /// <summary>Creates an arena mission.</summary>
        /// <param name="name">To use as mission name</param>
        /// <param name="intro">Mission introduction</param>
        /// <param name="end">Mission conclusion</param>
        /// <param name="archetypes">Archetypes to use in waves</param>
        /// <param name="template">Template to use</param>
        /// <param name="spawnDeltaMultiplier">Amount to multiply base spawn deltas by</param>
        /// <param name="rankDeltaMultiplier">Amount to multiply base rank deltas by</param>
        /// <param name="bonusName">Name of bonus</param>
        /// <param name="bonusPlex">Amount of bonus to give</param>
        /// <param name="addCameras">Add arena cameras</param>
        /// <param name="addSpikes">Add arena spikes</param>
        /// <param name="addDividers">Add arena dividers</param>
        private static Mission CreateCentrianArenaMission(string name, AChat intro, AChat end, Archetype[] archetypes, HullTemplateData template = null, float spawnDeltaMultiplier = 1.0f, float rankDeltaMultiplier = 1.0f, string bonusName = "Champion", int bonusPlex = 2000, bool addCameras = true, bool addSpikes = true, bool addDividers = true)
        {
            //Mission init.
            intro.Name = "intro";
            // Later triggers find these chats by name through TChatF("intro") and TChatF("end"),
            // so a different name here leaves those triggers without a chat to match.
            end.Name = "end";

            //Values
            byte endWaveCountdownLength = 5;
            

            // Only built here; every wave and ending rule below is added through Events rather
            // than set on this object.
            Mission mission;
            // With a template the hull choice is Predetermined, and the same template goes to the
            // player spawn; without one, the player picks from a Limited set.
            mission = new Mission(name, 0, 0, Level.CreateBounds(2, 2), FactionType.CIR, null, 250f, true, true, false, null, true, Rank1E, template == null ? HullSelectType.Limited : HullSelectType.Predetermined);
            mission.KillStreaksEnabled = true;

            // Puts the local player at (1250, 0), facing by Pi, with the optional template hull.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(1250, 0), FriendlyFaction, 1, 2f, 1f, true, template, MathHelper.Pi)));

            //Waves begin.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f), new AGen(() => CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip), false),
                                                               new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_WaveMode),
                                                               new ATGen(ETargets.Host, e => e.FullRecover(false)),
                                                               new ABuff(ETargets.Host, 3f, BuffManager.State_CinLock)));

            //Low priority.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f), new ACreateArena(Vector2.Zero, addCameras, addSpikes, addDividers, false, "kruegler", 0f, FactionType.FreeLancers, 1f, "arena", 20, 40, 60, 12f, true, false)));

            //Loops.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f), new APath(EFactions, 0.075f, 0.5f, 300, true, MathUtil.CreatePointsOnCircle(Vector2.Zero, 750, 8, 1))));

            // The intro chat runs on a 3-second timer, and the "start" event below keys on that
            // chat by its name.
            Events.Add(new GEvent(null, 0, 1, new TTime(3), intro));
            // Other events wait on "start" through TEventF("start"), including the first wave and
            // the death check.
            Events.Add(new GEvent("start", 0, 1, new TChatF("intro")));

            // Assigned before any spawn action is built, because each ASpawnProceduralEntity
            // receives the value as an argument when it is constructed.
            spawnRadius = 1250;
            //Spawn wave 1
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(new GEvent(null, 0, 1, new TTime(6f, "Wave 1 Incoming"), new ASpawnProceduralEntity("wave", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 4, spawnRadius, float.MinValue, 1, 1, null, archetypes)))));

            // Has only an ANull action and serves as a named marker for the spawn triggers of the
            // "wave", "boss" and "swarm" groups. Respawns, buffs and music listen for it through
            // TEventA.
            Events.Add(new GEvent("waveSpawned", 1, 0, new ANull(), new TSpawnEvent("wave"), new TSpawnEvent("boss"), new TSpawnEvent("swarm")));

            //Complete.
            //Event for kills compeleting an wave.
            Events.Add(new GEvent("waveComplete", 1, 0, new AGen(() => UIManager.AddCompletionMessage("Wave " + EventManager.WaveNumber + " Cleared!", null, 0, null, null, SBType.KillStreaks), false), new TKill(ETargets.Wave, 0), new TKill(ETargets.Swarm, 0), new TKill(ETargets.Boss, 0)));

            // Bumps the wave counter after each "waveComplete". That is why the later "Incoming"
            // text and the boss and swarm checks already see the next wave's number.
            Events.Add(new GEvent(null, 1, 0, new AGen(() => EventManager.WaveNumber++, true), new TEventA("waveComplete"), new TEventF("waveComplete")));



            //Respawn branches.
            Events.Add(new GEvent("respawn", 0, 0, new TEventA("waveComplete"), new ATGen(ETargets.CIRManned, e =>
            {
                
                // A manned CIR ship with Live of 0 is respawned; any other ship is fully recovered
                // instead. Both cases therefore enter the next wave restored. This handler runs 3
                // seconds after a wave completes.
                if (e.Live == 0)
                {
                    // Brings back a ship that was destroyed during the wave.
                    e.Spawn(true);
                }
                else
                {
                    // Restores a ship that survived the wave.
                    e.FullRecover(false);
                }
            }, false)) { TriggerDelay = 3});

            // Applies the same respawn-or-recover rule when a wave spawns, so a ship lost during
            // the countdown is back for the fight.
            Events.Add(new GEvent(null, 0, 0, new TEventA("waveSpawned"), new ATGen(ETargets.CIRManned, e =>
            {
                // A Live of 0 marks a ship that is not in play.
                if (e.Live == 0)
                {
                    // Respawns that ship as the new wave arrives.
                    e.Spawn(true);
                }
                else
                {
                    // Otherwise the ship is simply healed to full.
                    e.FullRecover(false);
                }
            }, false)));

            // Each "respawn" creates a "nextWave" event with a 6-second countdown labelled with
            // the already incremented WaveNumber. The branch below tests the boss case first, so
            // WaveNumber 10 gives a boss, not a swarm. Wave 4 gives a swarm, and wave 3 gives a
            // normal wave with growing rank, spawn count and sage and veteran chances.
            Events.Add(new GEvent(null, 0, (byte)(endWaveCountdownLength - 1), new TEventA("respawn"), new AEvent(new GEvent("nextWave", 0, 1, new TTime(6f, () => "Wave " + EventManager.WaveNumber + " Incoming")))));

            //Boss wave.
            Events.Add(new GEvent(null, 0, 0,
                new TEventA("nextWave"),
                new ABranch(() => EventManager.WaveNumber % 5 == 0,
                  new ASpawnProceduralEntity("boss", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 1, spawnRadius, float.MinValue, 5, 5, null, archetypes)
                  { SageChance = 1f, VeteranChance = 1f, PilotingDelta = 0.1f, ValidAutoEquip = Rank3E },
                  new ABranch(() => EventManager.WaveNumber % 2 == 0,
                    new ASpawnProceduralEntity("swarm", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, 0.4f, 0.5f, 0.5f, 1f, 9, spawnRadius, float.MinValue, 1, 1, null, archetypes)
                    { NumSpawnDelta = 0.5f * spawnDeltaMultiplier, RankDelta = 0.25f * rankDeltaMultiplier, ValidAutoEquip = Rank1E }, //Second branch if not a boss wave. Spawn a swarmer wave.
                    //Nothing, just a normal wave where they get a little stronger, and the boss waves because of buffs being applied.
                    new ASpawnProceduralEntity("wave", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 3, spawnRadius, float.MinValue, 3, 3, null, archetypes)
                    {
                       SageChanceDelta = 0.05f,
                       VeteranChanceDelta = 0.05f,
                       RankDelta = 0.5f * rankDeltaMultiplier,
                       NumSpawnDelta = 0.25f * spawnDeltaMultiplier,
                       ValidAutoEquip = Rank2E
                   })
                 )
             ));

            // Bosses get Math.Min(WaveNumber / 5f + 1, 10) rounds of the HP, defence and damage
            // buffs. Wave 5 gives 2 rounds, and wave 50 would give 11, capped at 10. Normal waves
            // get WaveNumber / 5 rounds of HPBoost50, which is 2.4 at wave 12. Swarmers are
            // weakened by 25% both ways, and bosses and swarmers are renamed with a prefix.
            Events.Add(new GEvent(null, 0, 0, new TEventA("waveSpawned"), new ARepeat(() => Math.Min((EventManager.WaveNumber / 5f) + 1f, 10f), new ABuff(ETargets.Boss, float.MaxValue, BuffManager.S_HPBoost200, BuffManager.S_DamageRecievedReduction5, BuffManager.S_DamageDealtEnhance5)),
                                                                   new ABuff(ETargets.Boss, float.MaxValue, BuffManager.S_HeatRegenMult25, BuffManager.S_EnergyRegenMult25, BuffManager.S_ShieldRegenMultiplier_Minus25),
                                                                   new ATGen(ETargets.Boss, e => { e.FullRecover(false); e.Name = "[Boss] " + e.Name; }),
                                                                   new ARepeat(() => EventManager.WaveNumber / 5.0f, new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_HPBoost50)),
                                                                   new ATGen(ETargets.Wave, e => e.FullRecover(false)),
                                                                   new ATGen(ETargets.Swarm, e => { e.Name = "[Swarmer] " + e.Name; e.FullRecover(false); }),
                                                                   new ABuff(ETargets.Swarm, float.MaxValue, BuffManager.S_DamageDealtWeaken25, BuffManager.S_DamageRecievedAmplify25)));

            //Send command wave details.
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", 9), new AGen(() => CurrentMission.ValidAutoEquipCheck = Rank3E, true)));
            // Sets the same auto-equip check as the line above, but on the "waveComplete" count
            // endWaveCountdownLength - 1, which is 4.
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveComplete", (ushort)(endWaveCountdownLength - 1)), new AGen(() => CurrentMission.ValidAutoEquipCheck = Rank3E, true)));

            //Music list.
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveSpawned"), new AMusic(AudioManager.PList_NormalAndDifficult)));
            // Once "waveSpawned" has counted 5, the music switches to the harder playlist.
            Events.Add(new GEvent(null, 0, 1, new TEventA("waveSpawned", 5), new AMusic(AudioManager.PList_DifficultAndHard)));

            //End and respawn events.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(new GEvent("end", 0, 1, new TInverse(new TTGen(ETargets.CIRManned, e => e.Live == 1)))))); //End if we are dead.
            // On "waveComplete" count endWaveCountdownLength (5 here), the host becomes
            // invulnerable. The host also gets an "exit" event whose 6-second countdown announces
            // that all waves are cleared.
            Events.Add(new GEvent("ending", 0, 1, new TEventA("waveComplete", endWaveCountdownLength), new ABuff(ETargets.Host, float.MaxValue, BuffManager.E_Invulnerability), new AEvent(new GEvent("exit", 0, 1, new TTime(6, () => { return "All Waves Cleared! Match ending."; }))))
            {
                // Holds the ending back 3 seconds after the triggering wave completion.
                TriggerDelay = 3f
            });

            // Plays the end chat once "exit" fires. The bonus, the shop and the mission end all
            // key on that chat by its name.
            Events.Add(new GEvent(null, 0, 1, new TEventF("exit"), end));

            //Bonus.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new ABonusPlex(ETargets.Host, bonusName, bonusPlex, "Defeat all waves.")));

            //Bouty.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), Rank4E, Rank5H);

            //Match end and failure.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            // Fails the mission when the host's lives are depleted at 1. The 3-second delay lets
            // the loss register before the failure screen.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            // The returned mission carries only its constructor settings and kill streaks; all
            // event logic was added to Events.
            return mission;
        }
    }
}
