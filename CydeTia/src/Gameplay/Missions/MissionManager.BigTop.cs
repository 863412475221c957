/*
 * Builds four consecutive missions as scripted event lists: a turret-field approach, a
 * procedurally built race, an arena of successive circus waves, and a timed hunt scored near fixed
 * camera points. For each one it sets the shared columns and rows, constructs a Mission from
 * bounds derived from them, then appends GEvent objects to Events, each pairing triggers with
 * actions. Events chain by name. A GEvent, AChat or ACameraMove given a name is later referenced
 * by TEventF, TEventA, TChatF, TCameraArrive or TCameraFinish, so the story's sequence is
 * expressed through these references and TriggerDelay values. Every mission closes the same way:
 * failure when the host's lives are depleted, AMissionEnd after a chat named "end", plex bonuses,
 * and a random shop.
 */
using System;
using System.Diagnostics.Contracts;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Actions.Spawn.SuperEntity;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.EventSystem.Triggers.PathTriggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.GUI;
using CydeTia.GUI.DialogueSystem;
using CydeTia.GUI.DialogueSystem.SpecificPersonas;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using VoidDelegate=CydeTia.Gameplay.EventSystem.VoidDelegate;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Each of the four blocks assigns columns and rows before building its Mission, because
        /// Level.CreateBounds and every later Level.GetGridRect call in that block read them.
        /// Boundaries, Events, FriendlyFaction and EnemyFaction are then used as they stand once
        /// that Mission has been constructed.
        /// </summary>
        public static void InitBigTop()
        {
            // Rank3E and Rank4H are read once into locals and passed to all four AddRandomShop
            // calls, so every shop receives these same two values.
            InstanceBool<Equipment> rank3E = Rank3E;
            InstanceBool<Hull> rank4H = Rank4H;

            // This is assigned once and not changed by the later blocks, so all four missions
            // share this node name.
            CurrentMissionNodeName = "Black Furrow - R3";
            //Welcome to Big Top
            columns = 6;
            // With columns = 6 and rows = 1 the level is a single row of six cells. The
            // expressions columns - 1, columns - 4 and columns - 2 used below evaluate to 5, 2 and
            // 4.
            rows = 1;
            // The next event spawns the local player 250 units left of Boundaries.Left on the
            // centre line. It therefore needs Boundaries to already describe this Mission, which
            // is why the Mission is created first.
            DefenseOfSeniors = new Mission(
                "Defense of the Senior Citizens", 0,0,
                Level.CreateBounds(columns, rows),
                FactionType.FreeLancers, null,
                250f, true, false, false, null, true, Rank1E, HullSelectType.Free);


            //Act 1: Defense of the Senior Citizens
            Events.Add(new GEvent(null, new[]
            {
                new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250f,0),FriendlyFaction, 1, 2f, 1f, true)
            }));

            // At time zero the host gets S_ActIIBuff for float.MaxValue seconds. The camera snaps
            // to the local ship and entity lighting is scaled by 0.25. ABound then confines play
            // to the grid rectangle built from column arguments 0 and 3 and all rows, which keeps
            // the host on the turret side of the level until "clear".
            Events.Add(new GEvent(null, 0,1,new TTime(0f),new EventAction[]
            {
                new ABuff(ETargets.Host,float.MaxValue,BuffManager.S_ActIIBuff),
                new AGen(()=>
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    SatelliteManager.MultiplyEntityLighting(0.25f);
                }),
                new ABound(Level.GetGridRect(Boundaries,0,3,0,rows))
            }));

            // Places the "bigTop" structure using column argument columns - 1 (5) and row 0,
            // passing MathHelper.Pi, HullManager.LoadBigTop and Level.GetBigTop. The ambush spawn
            // below is positioned relative to ETargets.BigTop, so it depends on this entity
            // existing.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f), new AGenLevel(
                "bigTop", MathHelper.Pi,(ushort)(columns-1),0,1,1,
                HullManager.LoadBigTop, new ConstructParam<AIShip>(Level.GetBigTop), 
                faction: FactionType.FreeLancers)));

            // The turret field covers the grid rectangle from column 1 with width argument columns
            // - 4 = 2. It uses the three hull templates listed, and the later
            // TKill(ETargets.Turrets, …) triggers count entities of this target.
            CreateTurretField(Events, new TTime(0f), "turrets", EnemyFaction,
                Level.GetGridRect(Boundaries, 1, (ushort)(columns - 4), 0, rows), 500f, 0.6f, 2f,
                new[]
                {
                    HullManager.DH(HullManager.T_Turret, "Rocky"),
                    HullManager.DH(HullManager.T_Caracol, "Sparky"),
                    HullManager.DH(HullManager.T_Vortop, "Spiro")
                });
            // Two graveyards share column columns - 2 = 4, and each is shrunk by 1250 along Y. The
            // second is also shifted by (0, -1250) through AdjustPosition, so the two occupy
            // different parts of that column.
            CreateGraveyard(Events, new TTime(0f), -Vector2.UnitX,
                Level.GetGridRect(Boundaries, (ushort)(columns-2), 1, 0, rows).AdjustSize(new Vector2(0,-1250)), 25, 0.75f);
            CreateGraveyard(Events, new TTime(0f), -Vector2.UnitX,
                Level.GetGridRect(Boundaries, (ushort)(columns-2), 1, 0, rows).AdjustSize(new Vector2(0,-1250)).
                AdjustPosition(new Vector2(0,-1250)), 25, 0.75f);

            // Three seconds in, the intro chat starts. Its first line's callback moves the map
            // screen to the top, and the chat name "intro" is what the next event's TChatF waits
            // for.
            Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AChat(new[]
            {
                new Chat("That's a pretty gnarly turret field.", null,
                    () => GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToTop()),
                new Chat("You think they're trying to keep people in or out?", Personas.You, null),
                new Chat("Not sure it would be very effective at doing either. There's plenty of open space all around.", null, null),
                new Chat("You mean we could just go around it.", Personas.You, null),
                new Chat("Of course. But what's the fun in that? Besides, a turret field is practically a plex mine.", null, null)
            }) { Name = "intro" }));

            // When the "intro" chat finishes, music starts, the first task is set, and the map
            // screen is moved back to the bottom, undoing the first chat line's callback.
            Events.Add(new GEvent(null,0, 1,new TChatF("intro"), 
                new AMusic("originsUnknown"), new ATask("Destroy turrets."),
                new AGen(() => GameScreenManager.ActiveGameplayScreen.MapScreen.MoveScreenToBottom())));

            // "clear" fires 3 s after TKill(ETargets.Turrets, 10), matching the "Destroy 10
            // Turrets" bonus keyed to it below. It calls ABound again without a rectangle,
            // following the opening three-column bound, and sets the next task. It then registers
            // two nested events: "arrive", a trigger line at Boundaries.Right - 2500 spanning the
            // full level height, and a warning comment after a further TKill(ETargets.Turrets, 3).
            Events.Add(new GEvent("clear",0, 1, new TKill(ETargets.Turrets,10), 
                new ABound(),
                new ATask("Head to Big Top Retirement Center."),
                new AEvent(new GEvent("arrive",0,1,new TBRect(new Vector2(Boundaries.Right-2500,0),Vector2.UnitY,Boundaries.Size.Y,200,ETargets.Host,1,true,true))),
                new AEvent(new GEvent(null, 0, 1, new TKill(ETargets.Turrets, 3), 
                    new AComment(new[]
                    {
                        new Chat("Let's not get carried away either, or PITA is bound to show up.", null, null),
                        new Chat("Make for the Big Top!", null, null)
                    })))) { TriggerDelay = 3f});

            // One second after "arrive", the host is held with F_Hard and State_CinLock for
            // float.MaxValue seconds. An "ambush" template entity spawns 500 units left of the Big
            // Top on the friendly faction, and an APath is attached to the host. The camera
            // follows the ambush entity, and a generic action renames it and turns it to face -X,
            // toward the approaching host.
            Events.Add(new GEvent(null, 0, 1, new TEventF("arrive"),
                new ABuff(ETargets.Host, float.MaxValue,BuffManager.F_Hard,BuffManager.State_CinLock), new ASpawnTemplateEntity(
                    "ambush", ETargets.BigTop, new Vector2(-500,0), FriendlyFaction, true, 1, 2f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
                    new[] { HullManager.DH(HullManager.G_Snarl, "Tuned: Balance") }),
                new APath(FFactions, 9999, 0.5f, 1f, true, Vector2.Zero) { AttachTo = ETargets.Host},
                new ACameraMove(ETargets.Ambush, float.MaxValue, 1f, 750f, 1f, "", true),
                new ATGen(ETargets.Ambush, (e) => { e.Name = "Warden Wilma"; e.LookDir(-Vector2.UnitX); })
                ) { TriggerDelay = 1f});

            // "end" fires when the host is within 300 units of the ambush entity, which then gets
            // the same F_Hard and State_CinLock pair the host received at "arrive". This event
            // name and the chat name "end" below are separate: TEventF("end") waits for this
            // event, and TChatF("end") waits for the chat.
            Events.Add(new GEvent("end", 0, 1, new TBCircle(300f, ETargets.Host, ETargets.Ambush, 1, false, true, false),
                new ABuff(ETargets.Ambush, float.MaxValue, BuffManager.F_Hard, BuffManager.State_CinLock)));

            // The closing dialogue starts 1.5 s after the "end" event. Its chat is also named
            // "end", and both the mission-end event and AddRandomShop wait on it through
            // TChatF("end").
            Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new AChat(new[]
            {
                new Chat("Greetings and salutations. Welcome to The Big Top, your last stop. (Trademark)", Personas.Wilma, null),
                new Chat("Sorry about your defenses.", Personas.You, null),
                new Chat("Our Defenses? Oh no, dearie, that was one of our playgrounds.", Personas.Wilma, null),
                new Chat("And I don't mean to be a bug in a beard, but since you're not one of our residents, I'm afraid I have to ask for compensation.", Personas.Wilma, null),
                new Chat("A man named Solipso came by here, probably to speak with one of your residents. I'll repay the cost of the turrets if you'll let me speak to that person.", Personas.You, null),
                new Chat("That's a fine offer, only I don't want plex.", Personas.Wilma, null),
                new Chat("What do you want then?", Personas.You, null),
                new Chat("Why, entertainment, darling.", Personas.Wilma, null),
                new Chat("This sounds like it's gonna be either inappropriately dangerous or dangerously inappropriate.", null, null)
            }) { Name = "end" }) { TriggerDelay = 1.5f});

            // Once "clear" has fired, a nested trigger line at Boundaries.Right - 4500 is
            // registered. It lies 2000 units before the "arrive" line at Right - 2500, so a host
            // coming from the left spawn crosses it first and hears the cemetery remark before the
            // ambush sequence.
            Events.Add(new GEvent(null, 0, 1, new TEventF("clear"),
                new AEvent(new GEvent(null, 0, 1,
                    new TBRect(new Vector2(Boundaries.Right - 4500, 0), Vector2.UnitY, Boundaries.Size.Y, 250, ETargets.Host, 1, false, true),
                    new AComment(new[]
                    {
                        new Chat("A cemetery? Guess death is the ultimate retirement.", null, null)
                    })))));

            // Fires 3 s after the host destroys its first ETargets.Object.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Object, 1, ETargets.Host),
                new AComment(new[]
                {
                    new Chat("Great, now we can check off \"Desecrate a Graveyard\" from our bucket list.", null, null)
                })) { TriggerDelay = 3f });

            #region Bonuses
            // Failure waits 3 s after the host's lives are depleted. Mission end waits 1 s after
            // the "end" chat finishes.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1f });

            // This first bonus reuses "clear" instead of a second TKill, so it is awarded exactly
            // when the 10-kill threshold opens the route to the Big Top.
            Events.Add(new GEvent(null, 0, 1, new TEventF("clear"), new ABonusPlex(ETargets.Host, "Turret Harvest",
                250, "Destroy 10 Turrets.")));
            // Count 0 is paired here with the "Destroy all turrets" text. The same count-0 form
            // marks a cleared wave or the last ship standing in the later missions.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Turrets, 0), new ABonusPlex(ETargets.Host, "Obsessive Destructive Disorder",
                1250, "Destroy all turrets.")));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Coffin, 6), new ABonusPlex(ETargets.Host, "Super Ghouls and Space Ghosts",
                500, "Destroy 6 coffins.")));

            // The shop is offered on the same "end" chat completion that ends the mission.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), rank3E, rank4H);
            #endregion


            //Act 2a: When Laps Can Kill
            columns = 8;
            // An 8 × 8 grid. The race course comes from ACreateRaceTrack, not from GetGridRect
            // cells.
            rows = 8;
            // This Mission uses CameraManager.RaceCamera and a predicate that returns false for
            // every argument. The "start" sequence later replaces CurrentMission.ValidAbilityCheck
            // with one that returns true, behind an "Abilities Active In..." countdown.
            WhenLapsCanKill = new Mission(
                "When Laps Can Kill", 0,0,
                Level.CreateBounds(columns, rows),
                FactionType.CIR, (a)=>false,
                250f, true, false, false, CameraManager.RaceCamera, true, Rank1E, HullSelectType.Free);
            
            Events.Add(new GEvent(null, new[]
            {
                new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250f,0),FriendlyFaction, 1, 2f, 1f, false)
            }));

            // Entity lighting is scaled by 0.5 here, brighter than the 0.25 used in the first and
            // third missions.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f), new AGen(() =>
            {
                CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                SatelliteManager.MultiplyEntityLighting(0.5f);
            })));
            AddRaceCollisionMitigation(Events);

            // archs is shared by both racer spawns below, so every procedural racer is built from
            // Archetype.Fighter.
            var archs = new[]{Archetype.Fighter};

            // The track is created at time zero. The speed bonuses read
            // ACreateRaceTrack.TrackLength through SmartTime, so they rely on this action having
            // run before "start".
            Events.Add(new GEvent(null, 0, 1, new TTime(0f), new ACreateRaceTrack(1f,0f,0.8f,4,12,2,8,4,1f,false)));
            // The host is moved to ETargets.RaceStart offset by (0, 550). The racers are then
            // spawned at Y offsets of -250 and -500 from the host, on the other side.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f), new ATeleport(ETargets.Host,ETargets.RaceStart,new Vector2(0,550))));
            // Two racer groups spawn relative to the host. The first, at Y -250, has integer 4,
            // spacing 125 and angle PiOver4. The second, at Y -500, has integer 2, spacing 125 ×
            // OneOverRootTwo ≈ 88.4 and angle 0. All manned ships then get indefinite CinLock,
            // FullStop, TargetJamming, AnchorMass and Gladiator, face -Y, and are fully recovered.
            // Racers are assigned the "raceTrack" path.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f), new EventAction[]
            {
                new AGen(()=>CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip)),
                new ATGen(ETargets.Host,e=>e.Spawn(true,false,false)),
                new ASpawnProceduralEntity("racer",ETargets.Host,new Vector2(0,-250),EnemyFaction,true,1, 2f, 1f, 0.6f, 0.5f, 0.5f, 1f,4,125f,MathHelper.PiOver4,3,3,
                            EntityManager.AI_Racer, archs),
                new ASpawnProceduralEntity("racer",ETargets.Host,new Vector2(0,-500),EnemyFaction,true,1, 2f, 1f, 0.6f, 0.5f, 0.5f, 1f,2,125f * MathUtil.OneOverRootTwo,0f,3,3,
                            EntityManager.AI_Racer, archs),
                new ABuff(ETargets.Manned,float.MaxValue, BuffManager.State_CinLock, BuffManager.F_FullStop,BuffManager.State_TargetJamming,BuffManager.S_AnchorMass,BuffManager.S_Gladiator),
                new ATGen(ETargets.Manned, e=>
                {
                    e.LookDir(-Vector2.UnitY);
                    e.FullRecover(false);
                }),
                new ASetPath(ETargets.Racer,"raceTrack")
            }));

            Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AChat(new[]
            {
                new Chat("Most of these ex-runners enjoy a good race, but at their tenebrous old age, they've lost their appetite for laps.", Personas.Wilma, null),
                new Chat("In fact, I've got to build a new track from scratch for each race. Can you believe that, dear?", Personas.Wilma, null),
                new Chat("Used to take great care in designing each one, but now I just let the robots handle it.", Personas.Wilma, null),
                new Chat("Good racing! Oh and please make sure to blow up an opponent or two, dear.", Personas.Wilma, null),
                new Chat("The only thing this crowd likes better than fast winners is explosive losers.", Personas.Wilma, null),
                new Chat("This is a YOLOx2 race.", null, null),
                new Chat("YOLOx2?", Personas.You, null),
                new Chat("You only live once; you only lap once.", null, null),
                new Chat("Blowing up opponents might be a good idea.", null, null)
            }) { Name = "intro" }));

            // After "intro", a nested "start" event counts down 3 s under "Race Begins In..." and
            // starts music with three track names. It then releases the manned ships:
            // RemoveAllDebuffs runs first, then TargetJamming and AnchorMass are removed by ID
            // with a count of 99999. Gladiator from the opening buff list is not removed here.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new AEvent(new GEvent("start",0, 1,new TTime(3f, "Race Begins In..."),new AMusic("theCrunch","stareater","talon"),
                new ATGen(ETargets.Manned,e=>
                {
                    e.RemoveAllDebuffs();
                    e.RemoveBuffsByID(BuffManager.State_TargetJamming.ID,99999, 0);
                    e.RemoveBuffsByID(BuffManager.S_AnchorMass.ID,99999, 0);
                })))));

            // Five seconds after "start", CurrentMission.ValidAbilityCheck is replaced by a
            // predicate returning true, lifting the all-false check the Mission was built with.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"),
                new AEvent(new GEvent(null, 0, 1, new TTime(5f, "Abilities Active In..."),
                    new AGen(() => CurrentMission.ValidAbilityCheck = a => true)))));

            // A flavour comment once three manned racers are destroyed.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnersManned, 3), new AComment(new[]
            {
                new Chat("A man here claimed that he just remembered what pretzels taste like.", Personas.Wilma, null),
                new Chat("That's a good sign!", Personas.Wilma, null)
            })));

            // "winKill" waits for TKill(ETargets.RunnersManned, 0), with "fail" as TSynch's second
            // argument. In the last mission the same TSynch form stops a time-out once "cleared"
            // fires, so a fired "fail" keeps this win from happening. Its chat is named "end",
            // like the one in "winRace", so whichever win chat completes ends the mission.
            Events.Add(new GEvent("winKill", 0, 1,
                new TSynch(1f, new TEventF("fail"), new TKill(ETargets.RunnersManned, 0)),
                new AChat(new[]
                {
                    new Chat("Congratulations, you win.", Personas.Wilma, null),
                    new Chat("Don't I need to finish the race?", Personas.You, null),
                    new Chat("That's quite alright, dear. A single-man race would bore the thread out of a newborn.", Personas.Wilma, null)
                }) { Name = "end" }) { TriggerDelay = 5f });

            // "winRace" uses TRaceCompletion on the host with the same "fail" guard. Its numeric
            // arguments match those of "beat" below, which applies them to the manned racers
            // instead.
            Events.Add(new GEvent("winRace", 0, 1,
                new TSynch(1f, new TEventF("fail"), new TRaceCompletion(ETargets.Host, 1, 3, 1)),
                new AChat(new[]
                {
                    new Chat("Well done, darling! That should cover the cost of a few turrets.", Personas.Wilma, null)
                }) { Name = "end" }));

            // "beat" and "dead" carry no actions and only mark outcomes. "fail" takes ANull as its
            // action and both markers in its trigger array, and it is the guard that "winKill" and
            // "winRace" reference.
            Events.Add(new GEvent("beat", 0, 1, new TRaceCompletion(ETargets.RunnersManned, 1, 3, 1)));
            Events.Add(new GEvent("dead", 0, 1, new TLivesDepleted(ETargets.Host, 1)));
            Events.Add(new GEvent("fail", 1, 1, new ANull(), new EventTrigger[] { new TEventF("beat"), new TEventF("dead") }));

            // Losing the race fails the mission after 1 s, and dying fails it after 3 s, each with
            // its own message.
            Events.Add(new GEvent(null, 0, 1, new TEventF("beat"), new AMissionFailure("You lost the race.")) { TriggerDelay = 1f });
            Events.Add(new GEvent(null, 0, 1, new TEventF("dead"), new AMissionFailure("K.I.A")) { TriggerDelay = 3f });
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1f });

            // The two win bonuses hang off the named win events, so only the route actually taken
            // pays out.
            Events.Add(new GEvent(null, 0, 1, new TEventF("winRace"), new ABonusPlex(ETargets.Host, "Outrun",
                1250, "Complete track in first place.")));
            Events.Add(new GEvent(null, 0, 1, new TEventF("winKill"), new ABonusPlex(ETargets.Host, "Outgun",
                1000, "Complete race by being last ship standing.")));

            // Once "start" fires, a nested TSynch waits for "winRace", with a TTime whose
            // SmartTime is TrackLength / 500 as its other argument. This matches the bonus text of
            // finishing at an average above 500 m/s. Example: a track length of 60000 gives a 120
            // s limit here and 60000 / 700 ≈ 85.7 s for the next bonus.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"),
                new AEvent(new GEvent(null, 0, 1,
                    new TSynch(1f, new TTime(0f) { SmartTime = () => ACreateRaceTrack.TrackLength / 500f }, new TEventF("winRace")),
                    new ABonusPlex(ETargets.Host, "Spirit of Wolf",
                    500, "Complete race with an average speed over 500 m/s.")))));

            // Same pattern with 700 as the divisor. Both limits start at "start", so a finish
            // inside this shorter limit also beats the 500 limit.
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"),
                new AEvent(new GEvent(null, 0, 1,
                    new TSynch(1f, new TTime(0f) { SmartTime = () => ACreateRaceTrack.TrackLength / 700f }, new TEventF("winRace")),
                    new ABonusPlex(ETargets.Host, "Spirit of Cheetah",
                    500, "Complete race with an average speed over 700 m/s.")))));

            // The shop is offered on the "end" chat from either win path.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), rank3E, rank4H);

            //Act II: Under the Big Top
            columns = 5;
            // A 5 × 5 grid. The Big Top is placed with arguments 2, 2 instead of the first
            // mission's columns - 1, 0.
            rows = 5;
            // Unlike the first and last missions, this Mission passes false for the first boolean
            // and for the one after the camera argument, and it uses Rank2E.
            UnderTheBigTop = new Mission(
                "Under the Big Top", 0, 0,
                Level.CreateBounds(columns, rows),
                FactionType.FreeLancers, null,
                250f, false, false, false, null, false, Rank2E, HullSelectType.Free);

            Events.Add(new GEvent(null, new[]
            {
                new ASpawnLocalPlayer(new Vector2(-2250,0),FriendlyFaction, 1, 2f, 1f, false)
            }));


            // Camera distance is set to 100 immediately after snapping to the ship. This is the
            // same value the "zoom" move later passes where the intro move passes 1800.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f),
                new AGen(() =>
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    CameraManager.ActiveCamera.Distance = 100f;
                    SatelliteManager.MultiplyEntityLighting(0.25f);
                })));

            Events.Add(new GEvent(null, 0, 1, new TTime(0f), new AGenLevel(
                "bigTop", MathHelper.Pi, 2, 2, 1,1, HullManager.LoadBigTop,
                new ConstructParam<AIShip>(Level.GetBigTop), faction: FactionType.FreeLancers)));

            // The opening fly-over is an ACameraMove named "intro" positioned at (-250, 0) and
            // given an empty trigger array. Its completion, seen through TCameraFinish("intro"),
            // starts "zoom".
            Events.Add(new GEvent(null, 0, 1,
                new ACameraMove(null, 4f, 2f, 1800f, 8f, "intro", true)
                {
                    Position = new Vector2(-250,0)
                }, new EventTrigger[0]));

            // "zoom" moves to the same point with a float.MaxValue duration. "fade" calls
            // FadeToBlack 2 s after it, and "swap" follows 0.75 s later, the same 0.75 passed as
            // FadeToBlack's first argument.
            Events.Add(new GEvent("zoom", 0,1,
                new TCameraFinish("intro"),
                new ACameraMove(null, float.MaxValue, 1f, 100f, 12f, "zoom", true)
                {
                    Position = new Vector2(-250,0)
                }));

            Events.Add(new GEvent("fade", 0,1,
                new TEventF("zoom"),
                new AGen(()=>PostProcessManager.FadeToBlack(0.75f, 0f)))
                {TriggerDelay = 2f});

            // "swap" prepares the Big Top entity for removal and creates the arena at (1200, 0).
            // The next two events also trigger on "swap" and depend on the arena being there.
            Events.Add(new GEvent("swap", 0,1,
                new TEventF("fade"),
                new ATGen(ETargets.BigTop, (e) => e.PrepareEntityForRemoval(true,false)),
                new ACreateArena(new Vector2(1200,0), true, true, true, true, "kruegler"))
            { TriggerDelay = 0.75f});

            // Rebuilds the host inside the arena. Dead obstacles are removed, the host is
            // teleported to (-250, 0) and respawned, and it gets S_GladiatorPlayer and
            // S_DamageDealtEnhance50 indefinitely. The HUD is shown, the host is fully recovered,
            // and it is held by CinLock for 6 s while the announcement starts.
            Events.Add(new GEvent(null, 0, 1,
                new TEventF("swap"),
                new AGen(ClientManager.RemoveDeadObstacles),
                new ATeleport(ETargets.Host,new Vector2(-250,0)),
                new ATGen(ETargets.Host,(e)=>
                {
                    e.Spawn(true,false,false);
                }),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_GladiatorPlayer, BuffManager.S_DamageDealtEnhance50),
                new AGen(HudMainScreen.Show),
                new ATGen(ETargets.Host, (e) => e.FullRecover(false)),
                new ABuff(ETargets.Host,6, BuffManager.State_CinLock)));

            Events.Add(new GEvent(null, 0,1,
                new TEventF("swap"),
                new AChat(new[]
                {
                    new Chat("Esteemed audience, you could be anywhere in the universe right now. But you're here in the Big Top Circus.", Personas.Wilma, null),
                    new Chat("Good on you.", Personas.Wilma, null),
                    new Chat("And now a question: do you like toast?", Personas.Wilma, null),
                    new Chat("Because our first act is half-man, half-toaster, and 100% Centrian.", Personas.Wilma, null)
                }) { Name = "intro" }) { TriggerDelay = 1f }); 

            // When the arena "intro" chat finishes, queued camera moves are cleared, which ends
            // the "zoom" move and its float.MaxValue duration. The first "wave" performer then
            // spawns at ArenaFrame + (1250, 0).
            Events.Add(new GEvent(null, 0,1,
                new TChatF("intro"),new AGen(CameraManager.CameraMoves.Clear),
                new ASpawnTemplateEntity(
                    "wave", ETargets.ArenaFrame, new Vector2(1250,0), EnemyFaction, true, 1, 2f, 1f, 0.7f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
                    new[] { HullManager.DH(HullManager.F_TriHull, "Firestarter") })));

            // Music starts 1 s after the first "act" camera move finishes.
            Events.Add(new GEvent(null, 0, 1, new TCameraFinish("act"), new AMusic("solipso")) { TriggerDelay = 1f });

            // Each "wave" spawn consumes the next two actions because NumActionsPerTrigger = 2: a
            // name and its buffs. The ten actions give five pairs, one for the first spawn after
            // "intro" and one for each of the four steps in "spawn" below. In order they are
            // Plasma Thrower, Trapese Twin, Turret Tamer, Clown and Bearded Lady.
            Events.Add(new GEvent(null, 0, 1,
                new TSpawnEvent("wave", 1),
                new ATGen(ETargets.Wave, (e) => e.Name = "Plasma Thrower"),
                new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_Gladiator),
                new ATGen(ETargets.Wave, (e) => e.Name = "Trapese Twin"),
                new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_Gladiator),
                new ATGen(ETargets.Wave, (e) => e.Name = "Turret Tamer"),
                new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_Gladiator, BuffManager.E_EnvProtection50, BuffManager.S_DamageRecievedAmplify20),
                new ATGen(ETargets.Wave, (e) => e.Name = "Clown"),
                new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_Quicken25, BuffManager.S_Quicken25, BuffManager.S_Quicken25, BuffManager.E_EnvProtection75),
                new ATGen(ETargets.Wave, (e) => e.Name = "Bearded Lady"),
                new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_Gladiator, BuffManager.S_HPBoost50))
                { NumActionsPerTrigger = 2 });

            // Runs on every "wave" spawn. Performers face -X toward the host, recover fully and
            // are held for 5 s. The camera then moves to them under the name "act", which both the
            // music event and the announcer chats key on.
            Events.Add(new GEvent(null, 0, 0,
                new TSpawnEvent("wave", 1),
                new ATGen(ETargets.Wave, (e) =>
                {
                    e.LookDir(-Vector2.UnitX);
                    e.FullRecover(false);
                }),
                new ABuff(ETargets.Wave, 5f, BuffManager.State_CinLock, BuffManager.F_Hard),
                new ACameraMove(ETargets.Wave, 2f, 2f, 750f, 2f, "act", true)));

            // "reset" fires 3 s after each wave is cleared, before "spawn" fires at 5 s. The host
            // is back at ArenaFrame - 1250 on X, recovered, facing +X, with entity states stopped
            // and a 5 s hold, before the next performers appear at +1250.
            Events.Add(new GEvent("reset", 0, 0,
                new TKill(ETargets.Wave, 0),
                new ATeleport(ETargets.Host, ETargets.ArenaFrame, new Vector2(-1250, 0), 0f, 0f, false),
                new ATGen(ETargets.Host, (e) =>
                {
                    e.FullRecover(false);
                    e.LookDir(Vector2.UnitX);
                    e.StopAllEntityStates();
                }),
                new ABuff(ETargets.Host, 5f, BuffManager.State_CinLock, BuffManager.F_Hard))
                { TriggerDelay = 3f });

            // Each "act" camera arrival plays the next of five chats, one per trigger, 1 s later.
            // The order follows the wave order: the first introduces the opening performer, and
            // each later chat closes the previous act and introduces the next.
            Events.Add(new GEvent(null, 0, 1,
                new TCameraArrive("act"),
                new AChat(new[]
                {
                    new Chat("This morning he was in the kitchen browning your bread; now he's fighting for your attention, so give him a warm welcome: The Plasmaaaa-throooower!", Personas.Wilma, null)
                }) { Name = "act" },
                new AChat(new[]
                {
                    new Chat("Ooh! No Panini tonight!", Personas.Wilma, null),
                    new Chat("Up next we have a pair of deadly spiders that'll trap you with ease; they're the Trapeze Twins!", Personas.Wilma, null)
                }) { Name = "act" },
                new AChat(new[]
                {
                    new Chat("That was too trap-easy!", Personas.Wilma, null),
                    new Chat("Let's bring on a tougher opponent, a certain Centrian with breath that could tame a turret... and has on more than one occasion.", Personas.Wilma, null),
                    new Chat("Bring on The Turret Tamer with his belly full of friends!", Personas.Wilma, null)
                }) { Name = "act" },
                new AChat(new[]
                {
                    new Chat("Aww, it's so sad to watch the little turrets commit suicide when their papa dies...", Personas.Wilma, null),
                    new Chat("Anyway, bring in the clowns!", Personas.Wilma, null)
                }) { Name = "act" },
                new AChat(new[]
                {
                    new Chat("I hate to see them go, but I love to watch them die!", Personas.Wilma, null),
                    new Chat("Up next we have a real treat for you. The spectacular, the unnatural, The Bearded Lady!", Personas.Wilma, null),
                    new Chat("Trust me, she's bearded under there.", Personas.Wilma, null)
                }) { Name = "act" })
                { TriggerDelay = 1f, NumActionsPerTrigger = 1 });

            // "spawn" releases one wave 5 s after each clear, stepping through its four actions
            // one per trigger. The steps are the Spider "Twin" (integer 2), the Bulldog
            // "TurretTamer", the Churchill "Clown" at X 1000 (integer 5), and finally a procedural
            // entity with an empty archetype array.
            Events.Add(new GEvent("spawn", 0, 1,
                new TKill(ETargets.Wave, 0),
                new ASpawnTemplateEntity("wave", ETargets.ArenaFrame, new Vector2(1250, 0), EnemyFaction, true, 1, 2f, 1f, 0.7f, 0.5f, 0.5f, 1f, 2, 100f, MathHelper.PiOver2, null,
                    new[] { HullManager.DH(HullManager.G_Spider, "Twin") }),
                new ASpawnTemplateEntity("wave", ETargets.ArenaFrame, new Vector2(1250, 0), EnemyFaction, true, 1, 2f, 1f, 0.7f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
                    new[] { HullManager.DH(HullManager.A_Bulldog, "TurretTamer") }),
                new ASpawnTemplateEntity("wave", ETargets.ArenaFrame, new Vector2(1000, 0), EnemyFaction, true, 1, 2f, 1f, 0.7f, 0.5f, 0.5f, 1f, 5, 150f, 0f, null,
                    new[] { HullManager.DH(HullManager.A1_Churchill, "Clown") }),
                new ASpawnProceduralEntity("wave", ETargets.ArenaFrame, new Vector2(1250, 0), EnemyFaction, true, 1, 2f, 1f, 0.7f, 0.5f, 0.5f, 1f, 1, 0f, 0f, 5, 5,
                    null, new Archetype[0]))
                { TriggerDelay = 5f, NumActionsPerTrigger = 1 });

            // After "spawn" has fired, a nested event waits for TKill(ETargets.Wave, 0). It then
            // plays the closing chat, named "end", 7 s later.
            Events.Add(new GEvent(null, 0, 1,
                new TEventF("spawn"), new AEvent(new GEvent(null, 0, 1,
                new TKill(ETargets.Wave, 0), 
                new AChat(new[]
                {
                    new Chat("Is that burnt hair I smell? Just kidding; smells can't travel through space.", Personas.Wilma, null),
                    new Chat("But in all seriousness, she's quite dead.", Personas.Wilma, null),
                    new Chat("And that wraps up this spectacle.", Personas.Wilma, null),
                    new Chat("Now let's make our way down to the cafeteria for some post-circus meatloaf, made from the freshest ingredients and rich in iron!", Personas.Wilma, null)
                }) { Name = "end" }) { TriggerDelay = 7f })));

            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1f });

            Events.Add(new GEvent(null, 0,1, new TLivesDepleted(ETargets.Host, 1),
                new AMissionFailure("K.I.A")) { TriggerDelay = 3f});

            // The Main Attraction bonus, the two 750-plex bonuses and the shop below all trigger
            // on the same "end" chat as AMissionEnd.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), 
                new ABonusPlex(ETargets.Host, "The Main Attraction", 2000, "Defeat all circus performers.")));

            AddSilentSageBonus(Events, ETargets.Host, new TChatF("end"), 750);
            AddNoRepairCostBonus(Events, ETargets.Host, new TChatF("end"), 750);

            #region Terms and Conditions
            AddRandomShop(Events,ETargets.Host,new TChatF("end"),rank3E,rank4H);
            #endregion

            //Act III: Thrilled to Death
            columns = 3;
            // A 3 × 3 grid. The playfield itself comes from ACreateTrashLevel.
            rows = 3;
            ThrilledToDeath = new Mission(
                "Thrilled to Death", 0, 0,
                Level.CreateBounds(columns, rows),
                FactionType.FreeLancers, null,
                250f, true, false, false, null, true, Rank1E, HullSelectType.Free);
            
            Events.Add(new GEvent(null, new[]
            {
                new ASpawnLocalPlayer(new Vector2(0,0),FriendlyFaction, 1, 2f, 1f, true)
            }));

            // S_ActIIBuff lasts indefinitely, but CinLock lasts only 3.25 s, just past the 3 s
            // start of the opening chat.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                new ABuff(ETargets.Host, 3.25f, BuffManager.State_CinLock),
                new AGen(() =>
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    SatelliteManager.MultiplyEntityLighting(0.3f);
                })));

            // The trash level is created first, because every AWObject targets
            // ETargets.TrashLevelPiece and needs those pieces to exist.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f), 
                new ACreateTrashLevel(),
                new AWObject(null, ETargets.TrashLevelPiece, Vector2.Zero, WObjectData.ExplosiveBarrel, 1250, 4, 6),
                new AWObject(null, ETargets.TrashLevelPiece, Vector2.Zero, WObjectData.Crate, 1250, 1, 3),
                new AWObject(null, ETargets.TrashLevelPiece, Vector2.Zero, WObjectData.SpaceTumbler, 1250, 1, 3),
                new AWObject(null, ETargets.TrashLevelPiece, Vector2.Zero, WObjectData.CompactedTrash, 1250, 0, 2)));


            // Five fixed camera points. For each, one event holds a TBCircle of radius 750 around
            // the point with no actions. A second event, named "kill", fires when the host kills a
            // recently dead wave entity inside that same radius.
            foreach (var v in new[]
            {
                new Vector2(333,416),
                new Vector2(-60,-3060),
                new Vector2(-2040,-330),
                new Vector2(-65,2425),
                new Vector2(2400,-770)
            })
            {
                Events.Add(new GEvent(null, 0, 1, new TBCircle(750f, v, ETargets.Host, 2, false, true, true)));
                // All five events share the name "kill", so TEventA("kill", n) counts kills across
                // every camera. Example: a kill at (900, 416) is 567 units from (333, 416) and
                // counts, while one at (1200, 416) is 867 units away and does not.
                Events.Add(new GEvent("kill", 0, 0, 
                    new TSynch(0f,null,new TKill(ETargets.WaveRecentlyDead,1,ETargets.Host)
                        ,new TBCircle(750f,v,ETargets.WaveRecentlyDead,1,false,false,false))));
            }
            // Adjusts the priority of ETargets.Waypoints with both values 0. The "camera" tour
            // below then moves over these same targets.
            Events.Add(new GEvent(null,0,1,new TTime(0f), new APriorityAdjust(ETargets.Waypoints,0f,0f,true)));
            
            // The chat named "camera" starts the waypoint tour. The five minutes it announces
            // match the 300 s limit set when the first wave spawns.
            Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AChat(new[]
            {
                new Chat("Dear, allow me to share a bit of entrepreneurial wisdom with you.", Personas.Wilma, null),
                new Chat("And to what do I owe this privilege?", Personas.You, null),
                new Chat("Let's attribute it to fondness. You see, it deals with Big Top's business model.", Personas.Wilma, null),
                new Chat("The patrons here pay rent by the year.", Personas.Wilma, null),
                new Chat("If they \"check out\" before their year is up, well that's just free money for Big Top.", Personas.Wilma, null),
                new Chat("I chose this dull galaxy to ensure a good turnover rate, but these geezers are stubborn.", Personas.Wilma, null),
                new Chat("I'm not sure some of them even know what wanderlust is; they just like the shows.", Personas.Wilma, null),
                new Chat("But there's more than one way to create a vacancy.", Personas.Wilma, null),
                new Chat("Say no more. You want me to kill a bunch of old people right?", Personas.You, null),
                new Chat("Oh, you're experienced in geriatric care? Bless your heart!", Personas.Wilma, null),
                new Chat("That is precisely what I'd like. Of course, they'll be trying to kill you too.", Personas.Wilma, null),
                new Chat("Do be careful; many of my patrons are former bounty hunters, prospectors, and runners.", Personas.Wilma, null),
                new Chat("You'll have 5 minutes to kill as many seniors as you can.", Personas.Wilma, null)
            }) { Name = "camera" }));
            
            Events.Add(new GEvent(null,0,1,new TChatF("camera"),
                new ACameraMove(ETargets.Waypoints, 1.25f, 1f, 950f, 1f, "camera", true)));

            // The "intro" chat follows 0.25 s after the tour's camera move arrives.
            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("camera"), new AChat(new[]
            {
                new Chat("Oh and if it's not too much trouble, dear, kill them near a camera. This is being televised.", Personas.Wilma, null)
            }) { Name = "intro" }) { TriggerDelay = 0.25f});

            // Two events share the name "spawn": one fires after "intro", the other 3 s after each
            // wave is cleared. "waves" waits on both through that name.
            Events.Add(new GEvent("spawn", 0,0,new TChatF("intro")));

            Events.Add(new GEvent(null, 0,1,new TChatF("intro"), new AMusic("originsUnknown")));

            Events.Add(new GEvent("spawn", 0,0,new TKill(ETargets.Wave, 0)){TriggerDelay = 3f});

            // Each "spawn" occurrence produces one procedural "wave" from nonSpook archetypes,
            // with RankDelta 1 and PilotingDelta 0.05 set on the action.
            Events.Add(new GEvent("waves", 0,5,
                new TEventA("spawn", 1),
                new ASpawnProceduralEntity(
                    "wave", null, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f,
                    4, 5000f, float.MinValue, 1, 1, null, nonSpook)
                    {RankDelta = 1f, PilotingDelta = 0.05f}));

            // Two actions run per "wave" spawn, so the ten actions form five steps. Each step
            // names the wave and pairs the name with ANull, except Retired Runner, which sets
            // CurrentMission.ValidAutoEquipCheck to Rank2E. No later action here resets that
            // check.
            Events.Add(new GEvent(null, 0,1,
                new TSpawnEvent("wave", 1),
                new ATGen(ETargets.Wave, (e) => e.Name = "Retiree"),
                new ANull(), 
                new ATGen(ETargets.Wave, (e) => e.Name = "Retired Runner"),
                new AGen(() => CurrentMission.ValidAutoEquipCheck = Rank2E), 
                new ATGen(ETargets.Wave, (e) => e.Name = "Retired Gladiator"), 
                new ANull(),
                new ATGen(ETargets.Wave, (e) => e.Name = "Retired Bounty Hunter"), 
                new ANull(),
                new ATGen(ETargets.Wave, (e) => e.Name = "Retired Prospector"), 
                new ANull()){NumActionsPerTrigger = 2});

            // The 300-second timer starts with the first "wave" spawn and fails the mission unless
            // "cleared" fires first.
            Events.Add(new GEvent(null, 0,1,
                new TSpawnEvent("wave", 1),
                new AEvent(new GEvent(null,0,1,
                    new TSynch(1f, new TEventF("cleared"), new TTime(300f,"")),
                    new AMissionFailure("Ran out of time.")))));

            // "cleared" is registered once "waves" has fired, and then waits for
            // TKill(ETargets.Wave, 0).
            Events.Add(new GEvent(null, 0,1,
                new TEventF("waves"),
                new AEvent(new GEvent("cleared", 0,1,new TKill(ETargets.Wave, 0)))));

            // The closing chat, named "end", follows 3 s after "cleared".
            Events.Add(new GEvent(null, 0,1,
                new TEventF("cleared"),
                new AChat(new[]
                {
                    new Chat("Darling, you put on a positively lucrative show.", Personas.Wilma, null),
                    new Chat("I wish I could keep you on as a permanent headliner for Big Top, but I sense you have places to go.", Personas.Wilma, null),
                    new Chat("So then, about this person you are looking for. You say they were visited by a man named Solipso?", Personas.Wilma, null),
                    new Chat("That's right.", Personas.You, null),
                    new Chat("Give me a moment to check my records...", Personas.Wilma, null),
                    new Chat("...", Personas.Wilma, null),
                    new Chat("Oh dear. Oh my...", Personas.Wilma, null),
                    new Chat("I've found the resident, Grant Sturgis, a doctor specializing in chrono-birthing, only...", Personas.Wilma, null),
                    new Chat("I just killed him?", Personas.You, null),
                    new Chat("I'm frightened so.", Personas.Wilma, null),
                    new Chat("Could you at least tell me more about him? Like what's this chrono-birthing business?", Personas.You, null),
                    new Chat("Of course! Chrono-birthing is a terrible trend, dearie; as an upstanding First Path Solarian woman, I can't say I condone it.", Personas.Wilma, null),
                    new Chat("Don't you know it's when young women keep their babies in their bellies for over a decade!", Personas.Wilma, null),
                    new Chat("Cub cooking, they call it. They're programming the child with all sorts of information. That's what Mr. Sturgis did for a living.", Personas.Wilma, null),
                    new Chat("What kind of information?", Personas.You, null),
                    new Chat("I mean genetic information. These \"cooks\" are tweaking the recipe of life.", Personas.Wilma, null),
                    new Chat("I wonder if that's what Solipso wanted with this guy.", Personas.You, null),
                    new Chat("I'd tell you if I knew, darling; Lord knows you've earned it.", Personas.Wilma, null),
                    new Chat("Tell you what. If you're ever feeling disinterested with life, you'll always have a room here in The Big Top, even if I have to can one of these geezers and fire him at the nearest star in one last wild ride.", Personas.Wilma, null)
                }) { Name = "end" })
                { TriggerDelay = 3f});

            // Every "kill" occurrence hands nine single-line comments to ARand.
            Events.Add(new GEvent(null,0,0,
                new TEventA("kill",1),
                new ARand(new EventAction[]
                {
                    new AComment(new[] { new Chat("Splendid!", Personas.Wilma, null) }),
                    new AComment(new[] { new Chat("Magnificent!", Personas.Wilma, null) }),
                    new AComment(new[] { new Chat("Glorious!", Personas.Wilma, null) }),
                    new AComment(new[] { new Chat("Another one down!", Personas.Wilma, null) }),
                    new AComment(new[] { new Chat("Another one bites the dust!", Personas.Wilma, null) }),
                    new AComment(new[] { new Chat("Wander no longer friend!", Personas.Wilma, null) }),
                    new AComment(new[] { new Chat("Rejoin The Pool you old fool!", Personas.Wilma, null) }),
                    new AComment(new[] { new Chat("A vacancy just opened up!", Personas.Wilma, null) }),
                    new AComment(new[] { new Chat("Enjoy the final adventure!", Personas.Wilma, null) })
                })));

            // The three thresholds of 5, 10 and 15 count the same "kill" events, so one run can
            // earn all three.
            Events.Add(new GEvent(null, 0,1,new TEventA("kill",5),new ABonusPlex(ETargets.Host, "Showman",500, "Defeat 5 enemies while they are in range of camera.")));
            Events.Add(new GEvent(null, 0,1,new TEventA("kill",10),new ABonusPlex(ETargets.Host, "Crowd Pleaser",750, "Defeat 10 enemies while they are in range of camera.")));
            Events.Add(new GEvent(null, 0,1,new TEventA("kill",15),new ABonusPlex(ETargets.Host, "Crowd Favorite",1000, "Defeat 15 enemies while they are in range of camera.")));

            // Mission end waits 1 s after the "end" chat, and failure waits 3 s after the host's
            // lives are depleted.
            Events.Add(new GEvent(null,0,1,new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true) ) { TriggerDelay = 1f});
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A") ) { TriggerDelay = 3f});

            #region Terms and Conditions
            // The last shop also opens on the "end" chat, after the closing dialogue.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), rank3E, rank4H);
            #endregion
        }

    
    }
}
