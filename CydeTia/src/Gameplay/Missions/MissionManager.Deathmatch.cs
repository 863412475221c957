/*
 * Builds a free-for-all deathmatch mission by constructing a Mission object and then adding a
 * chain of GEvent triggers and actions to the shared Events list, reading FriendlyFaction,
 * Boundaries and CurrentMission along the way. Named events link the stages: "start" fires after a
 * countdown in single player, or after a join and a start vote in multiplayer. It spawns the
 * manned FreeLancers and starts the music and the time limit. Either "endTime" or "endKill" leads
 * to "end", which freezes entities, stops respawns, pays bonuses and opens a shop, and "exit" then
 * ends the mission. Kill milestones along the way post messages and change the music.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Spawns;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.Cameras;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.GUI;
using CydeTia.Audio;
using CydeTia.GameStateManagement;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Networking.Enums;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region Death Match
        /// <summary>
        /// timeToBegin is the single-player countdown in seconds. players sizes the spawn rectangle
        /// and, in single player, sets players - 1 procedural opponents, so the default 5 gives 4
        /// opponents.
        /// </summary>
        private static Mission CreateDeathMatch(
            string name,
            bool singlePlayer = true,
            float timeToBegin = 3,
            byte players = 5)
        {
            bool _destructibleTransparency = true;
            bool _msgLevelBeginEnabled = true;
            // True only in multiplayer; it is passed straight into the Mission constructor.
            bool _m3 = !singlePlayer;

            // _size and _secDiv feed both Level.CreateBounds and CreateRandomEnvironment below, so
            // the generated environment uses the same dimensions as the mission bounds.
            ushort _size = 2;
            ushort _secDiv = 2;
            float _threats = 1;

            Mission ret = new Mission(
                name,
                0, 0,
                Level.CreateBounds(_secDiv, _size),
                FactionType.FreeLancers,
                null,
                250,
                true,
                _destructibleTransparency,
                false,
                null,
                true,
                Rank4EIfPool,
                HullSelectType.Free,
                null,
                null,
                null,
                _msgLevelBeginEnabled,
                _m3,
                Alignment.Center,
                1);

            ret.BGTypeOffset = .1f;
            ret.KillStreaksEnabled = true;
            ret.DeathCameraEnabled = true;
            // The local player is spawned at the origin, before the camera event below reads
            // ClientManager.LocalShip.
            Events.Add(new GEvent(null,
                new ASpawnLocalPlayer(Vector2.Zero, FriendlyFaction, 0, 2, 1)));
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                    new AGen(delegate()
                    {
                        CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    }, false)));
            if (singlePlayer)
            {
                // The countdown is split into 1 second before the nested "start" event is added,
                // plus timeToBegin - 1 seconds on its own timer. With the default of 3 that is 1 +
                // 2 = 3 seconds, and the message shows the current mission name.
                Events.Add(new GEvent(null, 0, 1, new TTime(1), new AEvent(new GEvent("start", 1, 1, new ANull(), new TTime(timeToBegin - 1,
                    delegate { return CurrentMission.Name + " about to begin..."; })))));
            }
            else
            {
                // In multiplayer this waits for a FriendlyFaction player to join. The
                // float.MaxValue timer never elapses in practice and only displays the waiting
                // text. Once it fires, it calls Call_StartMatch and adds "start", which carries a
                // 20-second timer and a passed StartMatch vote trigger.
                Events.Add(
                    new GEvent(null, 1, 1, new APack(new EventAction[]
                        {
                            new AGen(delegate() { NetManager.Call_StartMatch(); }, false),
                            new AEvent(new GEvent("start", 1, 1, new ANull(),
                                new TTime(20, "Match about to begin..."),
                                new TVote(VoteType.StartMatch, VoteState.Passed)))
                        }),
                        new TPlayerJoin(FriendlyFaction),
                        new TTime(float.MaxValue, "Waiting for a player to join..."))
                    { TriggerDelay = 1 });
            }

            // When "start" fires, every manned FreeLancer is spawned. Only then is the 10-second
            // UniqueSpawnTimer for FriendlyFaction installed.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new ATGen(ETargets.FreeLancersManned, delegate(Entity e)
            {
                e.Spawn(false, true, true);
            }, false),
                new AEvent(new GEvent(null, 0, 1, new ASetSpawnTimer(new UniqueSpawnTimer(FriendlyFaction, 10))))));
            // Each spawn of a manned FreeLancer buffs the recently spawned ones: a permanent PVP
            // state, 3 seconds of protective states with abilities disabled, and spawn
            // invulnerability. It also fully recovers them.
            Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.FreeLancersManned, 1), new ABuff(
                ETargets.FreeLancersMannedRecent, float.MaxValue, BuffManager.S_PVP),
                new ABuff(
                ETargets.FreeLancersMannedRecent, 3.0f, BuffManager.State_TargetJamming, BuffManager.State_Stealth,
                BuffManager.S_StealthRegenStrong, BuffManager.Gen_DisableAbilities, BuffManager.E_Invulnerability, BuffManager.State_Phase, BuffManager.State_SageLock),
                new ABuff(ETargets.FreeLancersMannedRecent, 0.0f, BuffManager.V_SpawnInvuln),
                new ATGen(ETargets.FreeLancersMannedRecent, delegate(Entity e) { e.FullRecover(false); }, true)));

            // In single player the host keeps two permanent damage-dealt enhancements for the
            // whole match.
            if (singlePlayer)
                Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.Host, 1), new ABuff(ETargets.Host, float.MaxValue,
                    BuffManager.S_DamageDealtEnhance20, BuffManager.S_DamageDealtEnhance10)));

            // Copied into a local so the delegate below captures the value read here, not
            // Boundaries at the time the event runs.
            RectangleF _bounds = Boundaries;

            //Spawn Points
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGen(delegate()
            {
                // The spawn area is the mission bounds scaled by 1.025 about their centre, with
                // players as its count and an empty faction array.
                ClientManager.AddSpawnPoint(
                   new SpawnRect(_bounds.ScaleFromCenter(1.025f, 1.025f), 0, players),
                   new FactionType[0]);
            }, true)));

            //Advanced Random Environment
            if (singlePlayer)
            {
                // The cast wraps when players is 0, since (byte)(0 - 1) is 255. With SageChance
                // and VeteranChance at 1, every generated opponent gets both chances.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ASpawnProceduralEntity(null, null, Vector2.Zero, FriendlyFaction, false, 0, 2, 1, 0.675f, 0.5f, 0.5f, 1,
                        (byte)(players - 1), 0, 0, 5, 5, null)
                        { SageChance = 1, VeteranChance = 1 }));
            }
            // Uses the same _size, _secDiv and _threats as the bounds so the environment fills the
            // level.
            CreateRandomEnvironment(Events, new TTime(0), 0, 0, _size, _secDiv, _threats);

            //GUI
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGen(delegate()
            {
                // Runs once at time zero and adds the HUD kill logic to every later OnDeath event.
                EventManager.OnDeath += HudMainScreen.DeathmatchKillLogic;
            }, true)));

            //Music
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), new AMusic(AudioManager.PList_Difficult)));

            //First blood
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Manned, 1), new AGen(delegate()
            {
                // After exactly one kill, the manned entity with the highest kill count is the one
                // that scored, so the message names the killer.
                UIManager.AddCompletionMessage("[" + ETargets.MannedHighestKills.GetFirstValidTarget(false).GetInMessageName() + "] scored first blood.", null, 0, null, null, SBType.KillStreaks);
            }, false), new ACue(SBType.Ability, "waypointArrive")));

            //7 kills
            Events.Add(new GEvent(null, 0, 1, new TTGen(ETargets.Manned, e => e.KillCount >= 7, 1, false), new AGen(delegate()
            {
                UIManager.AddCompletionMessage("[" + ETargets.MannedHighestKills.GetFirstValidTarget(false).GetInMessageName() + "] just reached 7 kills.", null, 0, null, null, SBType.KillStreaks);
            }, false), new ACue(SBType.Ability, "waypointArrive")));
            //15 kills
            Events.Add(new GEvent(null, 0, 1, new TTGen(ETargets.Manned, e => e.KillCount >= 15, 1, false), new AMusic(AudioManager.PList_Hard), new AGen(delegate()
            {
                // Besides the message, the 15-kill milestone switches music to PList_Hard, and the
                // 25-kill one below switches it to PList_Boss.
                UIManager.AddCompletionMessage("[" + ETargets.MannedHighestKills.GetFirstValidTarget(false).GetInMessageName() + "] just reached 15 kills.", null, 0, null, null, SBType.KillStreaks);
            }, false), new ACue(SBType.Ability, "waypointArrive")));
            //25 kills
            Events.Add(new GEvent(null, 0, 1, new TTGen(ETargets.Manned, e => e.KillCount >= 25, 1, false), new AMusic(AudioManager.PList_Boss), new AGen(delegate()
            {
                UIManager.AddCompletionMessage("[" + ETargets.MannedHighestKills.GetFirstValidTarget(false).GetInMessageName() + "] just reached 25 kills.", null, 0, null, null, SBType.KillStreaks);
            }, false), new ACue(SBType.Ability, "waypointArrive")));

            //Draw Last Killer to Target
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.Manned, 1), new APriorityAdjust(ETargets.MannedLastKiller, 0.6f, 0.6f, false)));


            // The limit is 600 seconds, which is 10 minutes. The "Time is running out!" timer
            // starts at 600 - NetMatchStartTime and lasts NetMatchStartTime, so it ends together
            // with "endTime".
            float _timeLimitTime = 600;
            float _timeLimitAlertTime = NetMatchStartTime;
            // The "endKill" message below states 30 as literal text, and the top bonus tier is
            // also 30 kills, so changing this value leaves those unchanged.
            ushort _maxKills = 30;


            //Time Limit
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"), 
                new AEvent(new GEvent("endTime", 0, 1, new TTime(_timeLimitTime))),
                new AEvent(new GEvent(null, 0, 1, new TTime(_timeLimitTime - _timeLimitAlertTime), new ACue(SBType.Ability, "waypointArrive"),
                    new AEvent(new GEvent(null, 0, 1, new TTime(_timeLimitAlertTime, "Time is running out!")))))));

            //Kill Limit
            Events.Add(new GEvent("endKill", 0, 1, new TTGen(ETargets.Manned, e => e.KillCount >= _maxKills, 1, false)));

            //End Match
            Events.Add(new GEvent("end", 1, 1, 
                new APack(new EventAction[]
                {
                    new ABuff(ETargets.NonSuperEntity, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Hard, BuffManager.State_Phase, BuffManager.E_Immortal, BuffManager.E_Invulnerability),
                    new ASetSpawnTimer(new SpawnTimer(FriendlyFaction, float.MaxValue))
                }), 
                new TEventF("endTime"), new TEventF("endKill")));

            // The time limit gives a 10-second countdown before "exit", with text from
            // GetDMTimeEndString.
            Events.Add(new GEvent(null, 0, 1, new TEventF("endTime"), new ACue(SBType.Ability, "waypointArrive"),
                new AEvent(new GEvent("exit", 0, 1, new TTime(10, GetDMTimeEndString)))));
            // The kill limit gives the same 10-second countdown before "exit", naming the current
            // top scorer.
            Events.Add(new GEvent(null, 0, 1, new TEventF("endKill"), new ACue(SBType.Ability, "waypointArrive"), 
                new AEvent(new GEvent("exit", 0, 1, new TTime(10, delegate() { return "[" + ETargets.MannedHighestKills.GetFirstValidTarget(false).GetInMessageName() + "] just reached 30 kills. Match is ending."; })))));

            if (singlePlayer)
            {
                // Both nested events test whether the host is the manned entity with the most
                // kills, one through TInverse. The host winning ends the mission for
                // FriendlyFaction, and any other result ends it for CIR.
                Events.Add(new GEvent(null, 0, 1, new TEventF("exit"),
                    new AEvent(new GEvent(null, 0, 1, new TTGen(ETargets.Host, delegate(Entity e)
                    {
                        return ETargets.MannedHighestKills.CheckValid(e, false);
                    }, 1, true), new AMissionEnd(FriendlyFaction, null, null, true)),
                    new GEvent(null, 0, 1, new TInverse(new TTGen(ETargets.Host, delegate(Entity e)
                    {
                        return ETargets.MannedHighestKills.CheckValid(e, false);
                    }, 1, true)), new AMissionEnd(FactionType.CIR, null, null, true)))));
            }
            else
            {
                // In multiplayer every exit ends the mission for FriendlyFaction, and no winner
                // check is made here.
                Events.Add(new GEvent(null, 0, 1, new TEventF("exit"), new AMissionEnd(FriendlyFaction, null, null, true)));
            }

            #region Wanted Bonuses

            // The multiplayer multiplier is 7, so the largest tier pays 2100 * 7 = 14700 and Most
            // Wanted pays 1500 * 7 = 10500, both within ushort range.
            ushort multi = singlePlayer ? (ushort)1 : (ushort)7;
            // names, kills, entities and bonuses are parallel arrays read by the same index, so
            // all four must keep the same length and order.
            string[] names = new string[] { "Greenhorn", "Outlaw", "Cowboy", "Law Dog", "Marshal", "Bounty Hunter" };
            byte[] kills = new byte[] { 5, 10, 15, 20, 25, 30 };
            ETargets[] entities = new ETargets[] { ETargets.Manned5Kill, ETargets.Manned10Kill, ETargets.Manned15Kill, ETargets.Manned20Kill, ETargets.Manned25Kill, ETargets.Manned30Kill };
            ushort[] bonuses = new ushort[] { 350, 700, 1050, 1400, 1750, 2100 };

            for (int i = 0; i < names.Length; i++)
            {
                byte killNum = kills[i];
                // Each tier is armed by "end" with a trigger delay of 1 and a nested zero timer.
                // It pays bonuses[i] * multi to targets in the matching kill group, for example
                // 700 for 10 kills in single player.
                Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new AEvent(new GEvent(null, 0, 1, new TTime(0), new ABonusPlex(entities[i], names[i],
                    (ushort)(bonuses[i] * multi), "Defeat " + killNum + " enemies."))))
                { TriggerDelay = 1 });
            }

            // Most Wanted goes to whichever manned entity holds the highest kill count when "end"
            // fires.
            Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new ABonusPlex(ETargets.MannedHighestKills, "Most Wanted",
                (ushort)(1500 * multi), "End match with highest kill count.")));

            #endregion Wanted Bonuses

            // The shop for players opens on "end", stocked with the scenario equipment and hulls.
            AddRandomShop(Events, ETargets.Players, new TEventF("end"), GetScenarioEQ(), GetScenarioHulls());

            // Only mission settings live on ret, and all behaviour was added to the shared Events
            // list above.
            return ret;
        }
        #endregion Death Match
    }
}
