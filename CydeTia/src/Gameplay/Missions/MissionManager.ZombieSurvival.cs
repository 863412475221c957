/*
 * Builds a zombie survival mission: a 6-by-6 Mission object is made and configured, then the
 * mission's behavior is appended to the shared Events list as GEvents, each pairing triggers with
 * actions. Control passes between events by name. A countdown plus a StartMatch vote fires
 * "start". Waiting on "start" are the wave spawners, music and friendly buffs. Kill bonuses chain
 * "carnage" into "hunter", "slayer" and "apoc". Once no manned CIR is alive, "end" fires, which
 * leads to "exit", the score write, the shop and the mission end. The singlePlayer flag switches
 * the buff, vote, respawn-timer and death-camera setup.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Spawns;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Networking.Enums;
using CydeTia.Util.DataStructures;
using CydeTia.Util;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Returns the Mission, but every event is added to the shared Events list rather than to
        /// zs, so the caller must keep that list paired with the returned mission.
        /// </summary>
        private static Mission CreateZombieSurvival(string name, bool singlePlayer = true, float timeToBegin = 3f)
        {
            ushort width = 6;
            ushort depth = 6;
            // The constructor takes its many arguments by position only. !singlePlayer is the only
            // argument here that changes between modes.
            Mission zs = new Mission(name, (byte)0, (byte)0, Level.CreateBounds(depth, width), FactionType.CIR, null, 250f,
                true, true, false, null,
                true, null, HullSelectType.Free,
                null, null, null, !singlePlayer,
                false, Alignment.Center, 1f);
            zs.BGTypeOffset = 0.5f;
            zs.KillStreaksEnabled = true;
            zs.RemoteConsecutiveKillCueThreshold = 5;
            // The death camera is on only in multiplayer.
            zs.DeathCameraEnabled = !singlePlayer;
            // Every player added from here on gets its sage ability.
            Events.Add(new GEvent(null, 0, 1, new AGen(AddSageAbilityOnEntityAdded, true), new EventTrigger[0]));
            // The local player spawns at the origin facing angle pi. The byte argument is 1 in
            // single player and 0 otherwise.
            Events.Add(new GEvent(null, new EventAction[] { new ASpawnLocalPlayer(new Vector2(0, 0), FriendlyFaction, (byte)(singlePlayer ? 1 : 0), 2f, 1f, false, null, (float)Math.PI) }));
            // At time zero, the camera moves to the local ship.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f, (string)null), new AGen(Grappler_MoveCameraToLocalShip, false)));
            // The "start" event needs both the countdown timer and a passed StartMatch vote. Then
            // the manned ships are spawned.
            Events.Add(new GEvent(null, 0, 1, new TTime(1f, (string)null), new AEvent(new GEvent[] { new GEvent("start",1, 1,
                new ATGen(ETargets.CIRManned, Grappler_SpawnEntity), new EventTrigger[2]{
                    new TTime(timeToBegin - 1f, Grappler_StageName),
                new TVote(VoteType.StartMatch, VoteState.Passed)})})));

            if (singlePlayer)
            {
                // In single player, "start" gives the host the gladiator buff for float.MaxValue
                // seconds, so it never runs out, and fully recovers it.
                Events.Add(new GEvent(null, 0, 1, new TEventF("start"),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_Gladiator),
                    new ATGen(ETargets.Host, Grappler_FullRecover)));
            }
            else
            {
                AddPlayerEventDynamicDiffMessageLogic(Events, FriendlyFaction);
                // Only this branch adds StartMatch vote logic, even though the "start" trigger
                // above waits on a passed StartMatch vote in both modes.
                AddStartMatchVoteLogic(Events);
                // In multiplayer, each newly spawned manned CIR gets the player gladiator buff and
                // is fully recovered.
                Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.CIRManned, 1),
                    new ABuff(ETargets.CIRMannedMostRecentlySpawned,
                        float.MaxValue, BuffManager.S_GladiatorPlayer),
                    new ATGen(ETargets.CIRMannedMostRecentlySpawned, Grappler_FullRecoverEnemy, true)));
                // In multiplayer, every later non-owned runner spawn gets this pack once for each
                // player past the first.
                Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.RunnersNonOwnedRecent, 1), new ARepeat(Waves_0_Intro_PanAcrossAndReset_PriorityBotScaleRunner, new APack(
                   new ABuff(ETargets.RunnersNonOwnedRecent, float.MaxValue, BuffManager.S_HPBoost50, BuffManager.S_DamageDealtEnhance10),
                   new ATGen(ETargets.RunnersNonOwnedRecent, Waves_0_Intro_PanAcrossAndReset_AttemptBossFullRecover_Larger)))));
                // A one-shot nested event sets a 60-second unique spawn timer for the friendly
                // faction once "start" fires.
                Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(new GEvent(null, 0, 1, new ASetSpawnTimer(new UniqueSpawnTimer(FriendlyFaction, 60f))))));
            }
            // The random environment covers the whole width-by-depth grid at time zero.
            CreateRandomEnvironment(Events, new TTime(0, (string)null), 0, 0, width, depth, 1f);
            // At time zero, coffins load, a bound covers grid cells 1 to 4 on both axes of the
            // 6-by-6 grid, and the lighting dims. Changing width or depth means revisiting these
            // indices.
            Events.Add(new GEvent(null, 0, 1, new TTime(0, (string)null), new AGen(HullManager.LoadCoffins, true),
                new ABound(Level.GetGridRect(Boundaries, 1, 4, 1, 4))
                , new AGen(Grappler_DimLighting)));

            // Half the boundary width times the square root of two gives the center-to-corner
            // distance of a square. For example, a width of 1000 gives about 707. Only Size.X is
            // used, so a non-square level would get a radius based on its width alone.
            float maxSpawnRadius = Boundaries.Size.X * .5f * MathUtil.SqrtTwo;
            // The most negative float, passed as the minimum radius to every spawner below.
            float minSpawnRadius = float.MinValue;
            // On "start", the R1 template spawns once with 20 where the repeating R1 spawner uses
            // 4, and has only the Zombie hull.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"),
                new ASpawnTemplateEntity("R1", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1f, 20,
                maxSpawnRadius, minSpawnRadius, null, new HullTemplateData[] { HullManager.DH(HullManager.G1_Quad, "Zombie") })
                { SetEntityNameToTemplateName = true }));

            // This cap is shared as MaxEntityClamp by every wave spawner. The boss spawner uses
            // twice this value.
            byte maxNumEntities = 70;
            float spawnGrowthRates = .25f;
            // Each wave spawner sits inside an AEvent, so its timer is created only after "start".
            // The timers are 20, 40, 60, 80, 100 and 200. Hull entries are separate array slots,
            // so Zombie fills three of the six slots, Popper two and Boo one.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(new GEvent(null, 0, 0, new TTime(20f, (string)null),
                new ASpawnTemplateEntity("R1", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1f, 4,
                maxSpawnRadius, minSpawnRadius, null,
                new HullTemplateData[]{HullManager.DH(HullManager.G1_Quad, "Zombie"),
                    HullManager.DH(HullManager.G1_Quad, "Zombie"),
                    HullManager.DH(HullManager.G1_Quad, "Zombie"),
                    HullManager.DH(HullManager.A1_Churchill, "Popper"),
                    HullManager.DH(HullManager.A1_Churchill, "Popper"),
                    HullManager.DH(HullManager.R1_Istreya, "Boo")
                })
                {
                    // Caps the R1 spawner at maxNumEntities, which is 70.
                    MaxEntityClamp = maxNumEntities,
                    NumSpawnDelta = spawnGrowthRates,
                    SetEntityNameToTemplateName = true
                }))));

            // The R2 wave spawns 2 where R1's repeating spawner spawns 4. Grabber takes two of its
            // three hull slots.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(new GEvent(null, 0, 0, new TTime(40f, (string)null),
                new ASpawnTemplateEntity("R2", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1f, 2,
                maxSpawnRadius, minSpawnRadius, null,
                new HullTemplateData[]{HullManager.DH(HullManager.A2_Enkidu, "Webster"),
                        HullManager.DH(HullManager.G2_Link, "Grabber"),
                        HullManager.DH(HullManager.G2_Link, "Grabber")
                    })
                {
                    MaxEntityClamp = maxNumEntities,
                    NumSpawnDelta = spawnGrowthRates,
                    SetEntityNameToTemplateName = true
                }))));

            // R3 and later waves pass 1 as their count.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(new GEvent(null, 0, 0, new TTime(60f, (string)null),
                new ASpawnTemplateEntity("R3", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1f, 1,
                maxSpawnRadius, minSpawnRadius, null,
                new HullTemplateData[]{HullManager.DH(HullManager.G3_Spade, "Shielder"),
                    HullManager.DH(HullManager.G_Cube, "Grinder"),
                    HullManager.DH(HullManager.C_Lancer, "Pusher")
                })
                {
                    MaxEntityClamp = maxNumEntities,
                    NumSpawnDelta = spawnGrowthRates,
                    SetEntityNameToTemplateName = true
                }))));
            // R3 and R4 spawns are set to rank 3 and 4.
            Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.R3Recent, 1), new ATGen(ETargets.R3Recent, Waves_0_Intro_SetArchetype)));

            // The R4 wave draws from two hulls, one slot each.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"),
                    new AEvent(new GEvent(null, 0, 0, new TTime(80f, (string)null),
                        new ASpawnTemplateEntity("R4", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1f, 1,
                        maxSpawnRadius, minSpawnRadius, null,
                        new HullTemplateData[]{HullManager.DH(HullManager.G5_Wyveros, "Flamer"),
                    HullManager.DH(HullManager.G5_Luciern, "Spitter")})
                        {
                            MaxEntityClamp = maxNumEntities,
                            NumSpawnDelta = spawnGrowthRates,
                            SetEntityNameToTemplateName = true
                        }))));
            // Recent R4 spawns get the _Run archetype routine, while R3 gets the plain one at the
            // line above.
            Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.R4Recent, 1), new ATGen(ETargets.R4Recent, Waves_0_Intro_SetArchetype_Run)));

            // R5 has no post-spawn archetype event of its own.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(new GEvent(null, 0, 0, new TTime(100f, (string)null),
                new ASpawnTemplateEntity("R5", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1f, 1,
                maxSpawnRadius, minSpawnRadius, null,
                new HullTemplateData[]{HullManager.DH(HullManager.R_Star, "Vampire"),
                    HullManager.DH(HullManager.R_Ghostwing, "Ghost"),
                    HullManager.DH(HullManager.G5_Ginclear, "Horsehead")
                })
                {
                    MaxEntityClamp = maxNumEntities,
                    NumSpawnDelta = spawnGrowthRates,
                    SetEntityNameToTemplateName = true
                }))));

            // The boss template differs from the waves in its .675f argument, where the waves use
            // .5f, and in its doubled cap.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(new GEvent(null, 0, 0, new TTime(200f, (string)null),
                new ASpawnTemplateEntity("boss", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, .675f, .5f, .5f, 1f, 1,
                maxSpawnRadius, minSpawnRadius, null,
                new HullTemplateData[]{HullManager.DH(HullManager.D_Bull, "Caretaker"),
                    HullManager.DH(HullManager.Duo_WolfAngel, "Hunter")
                })
                {
                    // The byte is promoted to int before doubling, so 70 becomes 140 without
                    // overflow before the ushort cast.
                    MaxEntityClamp = (ushort)(maxNumEntities * 2),
                    NumSpawnDelta = spawnGrowthRates,
                    SetEntityNameToTemplateName = true
                }))));

            // Each BEVORecent spawn plays a callout and cue and receives a permanent stack of
            // buffs. Two shield-regen reductions, of 50 and 25, are applied together.
            Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.BEVORecent, 1), new AGen(Waves_0_SWARM_Intro_Callout, false),
                new ACue(SBType.Ability, "waypointArrive"), new ABuff(ETargets.BEVORecent, float.MaxValue,                    
                    BuffManager.S_DamageRecievedReduction50,
                    BuffManager.S_HPBoost300, 
                    BuffManager.S_ScaleDown34, 
                    BuffManager.S_DamageDealtEnhance20,
                    BuffManager.S_TopSpeedSlow50, 
                    BuffManager.S_ManueverHinder50, 
                    BuffManager.S_ShieldRegenMultiplier_Minus50,
                    BuffManager.S_ShieldRegenMultiplier_Minus25),
                new ATGen(ETargets.BEVORecent, Waves_0_SWARM_Intro_PanAcrossAndReset_AttemptBossFullRecover)));

            // S_GrowthRayScale appears twice in this list, so the ABuff receives it two times.
            Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.HunterRecent, 1), new AGen(Waves_0_RUN_Intro_Callout, false),
                new ACue(SBType.Ability, "waypointArrive"), new ABuff(ETargets.HunterRecent, float.MaxValue,
                    BuffManager.E_HunterAvoidance, 
                    BuffManager.S_DamageDealtEnhance50, 
                    BuffManager.S_DamageRecievedReduction25,
                    BuffManager.S_GrowthRayScale,
                    BuffManager.S_GrowthRayScale)));

            // A boss spawns at rank 0; a dead boss leaves a big sage power-up where it fell.
            Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("boss", 1), new ATGen(ETargets.Boss, Waves_1_SWARM_Intro_SetArchetype)));

            // With 0 in the repeat slot, each boss kill places a power-up where that boss died.
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.Boss, 1),
                new ATGen(ETargets.BossRecentlyDead, Waves_1_SWARM_Intro_PanAcrossAndReset_PlaceCoreBigPowerUp)));

            // Once "apoc" fires, every runner spawned from then on is buffed, as many times as the
            // wave-scaled count gives (none until the kill count passes 150).
            Events.Add(new GEvent(null, 0, 1, new TEventA("apoc", 1), new AEvent(new GEvent(null, 0, 0, 
                new TSpawn(ETargets.RunnersRecentlySpawned, 1), new ARepeat(Waves_1_RUN_Intro_PriorityBotScale, new APack(
                    new ABuff(ETargets.RunnersRecentlySpawned, float.MaxValue, BuffManager.S_DamageDealtEnhance20, BuffManager.S_HPBoost5),
                    new ATGen(ETargets.RunnersRecentlySpawned, Grappler_FinalFullRecover)))))));

            // The kill count starts from zero and counts every manned runner death.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f, (string)null), new AGen(KillCount_Reset, false), new AGen(KillCount_Track, true)));

            // "end" fires once no manned CIR is alive, that is, when the inverse of "any manned
            // entity is alive" becomes true. This is how a wipe-out of the players is detected.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AEvent(new GEvent("end", 0, 1,
                new TInverse(new TTGen(ETargets.CIRManned, KillCount_IsAlive, 1, false, null))))));
            // After "end", TriggerDelay waits 3 seconds, and then the nested "exit" event runs a
            // 6-second timer whose text comes from KillCount_DefeatText.
            Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new AEvent(new GEvent("exit", 0, 1,
                new TTime(6f, KillCount_DefeatText))))
                { TriggerDelay = 3f });
            // The score is written as soon as "end" fires, before "exit".
            Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new AGen(NetManager.WriteScore, false)));
            // Both mission-end events require that "apoc" has fired and that "exit" follows. Here
            // they are wrapped in a TSynch with 1f, and the mission ends for EnemyFaction.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TEventA("apoc", 1), new TEventF("exit")),
                new AMissionEnd(EnemyFaction, null, null, true)));
            Events.Add(new GEvent(null, 0, 1, new AMissionEnd(FriendlyFaction, null, null, true),
                new TEventA("apoc", 1), new TEventF("exit")));

            // The "start" event begins the main playlist.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AMusic("originsUnknown", "oort", "distantOrbit","tippyToe", "outerRings", "unexplored")));
            // Reaching the "hunter" bonus swaps the music.
            Events.Add(new GEvent(null, 0, 1, new TEventA("hunter", 1), new AMusic("solipso", "talon", "spaceCity", "stareater")));
            // The "apoc" event swaps in its own track.
            Events.Add(new GEvent(null, 0, 1, new TEventA("apoc", 1), new AMusic("extinguisher")));

            // "carnage" repeats for every 50 manned-runner kills. The bonuses below count its
            // firings.
            Events.Add(new GEvent("carnage", 0, 0, new TKill(ETargets.RunnersManned, 50), new ABonusPlex(ETargets.Players, "Carnage", 400, "Defeat 50 enemies not including Caretakers. (Can be completed multiple times.)")));
            Events.Add(new GEvent("hunter", 0, 0, new TEventA("carnage", 2), new ABonusPlex(ETargets.Players, "Hunter", 600, "Complete Carnage Bonus twice. (Can be completed multiple times.)")));
            Events.Add(new GEvent("slayer", 0, 0, new TEventA("carnage", 3), new ABonusPlex(ETargets.Players, "Slayer", 800, "Complete Carnage Bonus three times. (Can be completed multiple times.)")));
            // At four carnages, 200 runner kills, "apoc" fires. It changes the music, enables
            // extra runner buffs and gates both mission-end events.
            Events.Add(new GEvent("apoc", 0, 0, new TEventA("carnage", 4), new ABonusPlex(ETargets.Players, "Zombie Apocalypse", 1000, "Complete Carnage Bonus four times. (Can be completed multiple times.)")));
            // This trigger is top level, not nested under "start", so its 180 seconds are not tied
            // to the start countdown.
            Events.Add(new GEvent(null, 0, 0, new TTime(180f, (string)null), new ABonusPlex(ETargets.Players, "Survivalist", 250, "Survive for 180 seconds. (Can be completed multiple times.)")));

            // The shop is offered to players once "end" fires.
            AddRandomShop(Events, ETargets.Players, new TEventF("end"), GetScenarioEQ(), GetScenarioHulls());

            return zs;

        }

    }
}
