/*
 * Builds four missions in a row inside one static method. "Tracking the Dead", "... and Zombies"
 * and "The Caretaker" come from the Mission constructor, and "Surging in a Starcophagus" comes
 * from CreateSageSurgeMission. Each block reassigns the shared columns and rows fields, creates
 * its mission, then appends GEvent objects to Events. Within a block, steps are chained by
 * strings: an action or GEvent given a Name is picked up by a later TChatF, TEventF,
 * TCameraArrive, TCameraFinish or TChatOption trigger carrying the same text. Nothing here checks
 * those strings, so both sides of a link must be renamed together.
 */
using System.Linq;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.GUI.DialogueSystem;
using CydeTia.GUI.DialogueSystem.SpecificPersonas;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Input;
using CydeTia.Audio;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Entities.Ships;


namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Straight-line setup with no return value. It writes CurrentMissionNodeName, columns,
        /// rows, the four mission fields and Events, and its delegates read CurrentMission and
        /// ClientManager later. Calling it a second time would run every Events.Add again.
        /// </summary>
        public static void InitRemembrance()
        {
            // Set once before the first mission; none of the later blocks in this method assign it
            // again.
            CurrentMissionNodeName = "Remembrance - R4";

            // columns and rows are shared static fields. The constructor gets
            // Level.CreateBounds(columns, rows), and the AGenLevel and grid-rectangle calls below
            // read them again, so each block assigns them before its constructor. For example, 8
            // here makes columns - 2 evaluate to 6 in the first ABound.
            columns = 8;
            rows = 2;

            // Only this mission sets BGTypeOffset in an initializer. The two later constructor
            // calls pass the same positional and named arguments apart from the title.
            TrackingTheDead = new Mission("Tracking the Dead",
                0,
                0,
                Level.CreateBounds(columns, rows),
                FactionType.None,
                null,
                250f,
                true,
                false,
                false,
                null,
                true,
                validAutoEquip: Rank2E,
                hullSelect: HullSelectType.Free)
            {
                BGTypeOffset = 1f
            };
            // Sets Name to "Tracking Dead" after construction, which differs from the "Tracking
            // the Dead" string given to the constructor. The later missions do not reassign Name.
            TrackingTheDead.Name = "Tracking Dead";
            // Unlike the other events, this GEvent has no trigger argument. The local player
            // spawns 250 units left of Boundaries.Left, and all three constructor-built missions
            // repeat this exact line.
            Events.Add(new GEvent(null, new EventAction[] { new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250, 0), FriendlyFaction, 1, 2, 1, true) }));
            // Two separate TTime(0) events open the mission. This one applies the act buff, moves
            // the camera, scales lighting and sets the play rectangle; the next one builds the
            // level.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new EventAction[]
                {
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                    new AGen(() => 
                    {
                        // Runs inside the AGen delegate, so ClientManager.LocalShip is read when
                        // the action executes, not while InitRemembrance is building the event
                        // list.
                        CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                        // 0.1 is the smallest of the three lighting factors in this method; the
                        // following missions use 0.125 and 0.2.
                        SatelliteManager.MultiplyEntityLighting(0.1f);
                    }),
                    new ABound(Level.GetGridRect(Boundaries,0,(ushort)(columns-2), 0, rows))
                }));
            // Level generation receives the full columns by rows grid, with the asteroid-piece
            // loader as a delegate. The three AWObject calls share ETargets.AsteroidLevelPiece and
            // the 1250 argument and differ in object type and trailing counts.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new EventAction[]
                {
                    new AGenLevel("asteroidLevel", 0, 0, 0, columns, rows, () => HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false), Level.GetUninhabitedAsteroidPiece, Level.GenericAsteroidAttachLogic, null, null, true),
                    new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.SmallAsteroid, 1250, 1, 3),
                    new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.MediumAsteroid, 1250, 1, 2),
                    new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.BigAsteroid, 1250, 0, 2)
                }));
            // TTime(3) starts this chat three into the mission. Its Name "intro" is what the next
            // event's TChatF waits on.
            Events.Add(new GEvent(null, 0, 1, new TTime(3),
                new AChat(new Chat("So how're we suppose to find these graves if they can move anywhere around the galaxy?", Personas.You),
                new Chat("If Hapty were here, we could use his Forelight sensors to measure every tug of gravity."),
                new Chat("But as it is, our best bet is to follow their ionic trail."),
                new Chat("How're these graves leaving trails?", Personas.You),
                new Chat("They're not. But apparently the \"Caretaker\" is equipped with some massive engines."))
                { Name = "intro" }));
            // The nested GEvent "ionic" has an empty action array. It acts only as a named marker
            // that TEventF("ionic") below reacts to once the host enters the circle of 300 around
            // (-2500, 0).
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new EventAction[]
                {
                    new AMusic("tippyToe"),
                    new ATask("Search for ionic trail."),
                    new AEvent(new GEvent("ionic", 0, 1, new TBCircle(300, new Vector2(-2500, 0), ETargets.Host, 1), new EventAction[]{}))
                }));
            // Fires from the "ionic" marker above; its chat Name "trail" drives the next step.
            Events.Add(new GEvent(null, 0, 1, new TEventF("ionic"),
                new AChat(new Chat("This is where Hapty spotted Solipso."),
                new Chat ("Are you picking up a trail?", Personas.You),
                    new Chat("Yeah. It's faint but definitely heading in this direction."))
                { Name = "trail" }));
            // AEvent registers two nested GEvents at once. "end" passes ANull as its action,
            // followed by two triggers: TChatF("guy") and a TBRect at Boundaries.Right. "trigger"
            // uses a TBRect at x = 2500 with a trailing false, and it is what the boss spawn step
            // below listens for.
            Events.Add(new GEvent(null, 0, 1, new TChatF("trail"),
                new EventAction[]
                {
                    new ATask("Follow ionic trail."),
                    new AEvent(
                        new GEvent("end", 1, 1, new ANull(),
                        new TChatF("guy"),
                        new TBRect(new Vector2(Boundaries.Right, 0), Vector2.UnitY, Boundaries.Size.Y, 250, ETargets.Host, 1)),
                        new GEvent("trigger", 0, 1, new TBRect(new Vector2(2500, 0), Vector2.UnitY, Boundaries.Size.Y, 1750, ETargets.Host, 1, false), new EventAction[]{}))
                }));
            // The boss spawn is first in this array because everything after it targets
            // ETargets.Boss. That includes the wave spawn, which uses the boss as its anchor with
            // a Vector2.Zero offset, the buffs, the naming and the camera move. Both groups start
            // with State_CinLock and E_Invulnerability, and the wave is also disarmed.
            Events.Add(new GEvent(null, 0, 1, new TEventF("trigger"),
                new EventAction[]
                {
                    new ASpawnProceduralEntity("boss", null, new Vector2(Boundaries.Right - 2500, 0), EnemyFaction, true, 1, 2, 1, 0.7f, 0.5f, 0.5f, 1, 1, 0, 0, 5, 5, null, nonSpook),
                    new ASpawnProceduralEntity("wave", ETargets.Boss, Vector2.Zero, EnemyFaction, true, 1, 2, 1, 0.6f, 0.5f, 0.5f, 1, 3, 200, 0, 4, 4, null, nonSpook),
                    new ABuff(ETargets.Wave, float.MaxValue, BuffManager.State_CinLock, BuffManager.State_Disarm, BuffManager.E_Invulnerability),
                    new ABuff(ETargets.Boss, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Hard, BuffManager.S_HPBoost300, BuffManager.S_DamageDealtEnhance10, BuffManager.E_Invulnerability),
                    new ABuff(ETargets.Host, 5, BuffManager.F_Hard),
                    new ATGen(ETargets.RunnersManned, new InstanceMethod<Entity>((e)=>
                    {
                        // Turns each RunnersManned entity to face negative x. The host's F_Hard
                        // buff just above is the only buff in this array with a finite duration,
                        // 5, instead of float.MaxValue.
                        e.LookDir(-Vector2.UnitX);
                    })),
                    new ACameraMove(ETargets.Boss, 2, 4, 950, 2, "ghouls", true),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>((e)=>
                    {
                        // Names are assigned through ATGen after the spawn actions earlier in the
                        // array, so these naming steps come after them in the list.
                        e.Name = "Ghoul";
                    })),
                    new ATGen(ETargets.Boss, new InstanceMethod<Entity>((e)=>
                    {
                        // The locks set in this step are lifted in stages later: CinLock leaves
                        // the wave after "boss", and the wave's invulnerability and the host's
                        // Disarm go after "agro". The boss loses all debuffs plus invulnerability
                        // only after "profit".
                        e.Name = "Prospector";
                        // FullRecover runs after the ABuff that gives the boss S_HPBoost300, which
                        // appears earlier in the same array.
                        e.FullRecover();
                    }))
                }));
            // TCameraArrive("ghouls") here and TCameraFinish("ghouls") below both key off the
            // ACameraMove named "ghouls". This one waits 1 after its trigger, the other waits 3.
            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("ghouls"),
                new AChat(new Chat("There's suppose to be a Sage buried here with his corona, all 42 molecules of duril.", Personas.Prospector),
                new Chat("That'll bring in enough plex to float your brains in the finest beverages for a decade.", Personas.Prospector),
                new Chat("But it's also likely to bring in some heavy competition, so keep your sensors sweeping.", Personas.Prospector),
                new Chat("You got it, boss!", Personas.Ghoul))
                { Name = "boss" })
                { TriggerDelay = 1 });
            // Lifts State_CinLock from the wave only, through RemoveDebuffsByID; the boss stays
            // locked until the "profit" step.
            Events.Add(new GEvent(null, 0, 1, new TChatF("boss"), new ATGen(ETargets.Wave, new InstanceMethod<Entity>((e) => { e.RemoveDebuffsByID(BuffManager.State_CinLock.ID); }))));
            // Its Name "guy" feeds both the interrogation step below and the TChatF("guy") trigger
            // of the nested "end" event.
            Events.Add(new GEvent(null, 0, 1, new TCameraFinish("ghouls"),
                new AChat(new Chat("Hear that? A Sage with his corona? Sounds like our guy."))
                { Name = "guy" })
                { TriggerDelay = 3 });
            // Disarms the host with no time limit. It then nests a single GEvent, passed as a
            // one-element GEvent array, that fires when the host comes within the 500 circle
            // around the wave; that GEvent's chat Name "agro" starts the fight.
            Events.Add(new GEvent(null, 0, 1, new TChatF("guy"),
                new EventAction[]
                {
                    new ATask("Interrogate Ghouls."),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_Disarm),
                    new AEvent(new GEvent[]{
                        new GEvent
                        (null,
                        0,1,
                        new TBCircle(500, ETargets.Wave, ETargets.Host, 1),
                        new AChat(new Chat("Don't even think about it, brub. This is our claim.", Personas.Ghoul),
                        new Chat("I can honestly say I haven't thought of it because I don't even know what you're talking about.", Personas.You),
                        new Chat("Don't get chinny. I mean the graveyard. It's our quarry.", Personas.Ghoul),
                        new Chat("I'm not here to steal anything, just to pay my respects.", Personas.You),
                        new Chat("Oh yeah? Those aren't flowers in your weapons bay.", Personas.Ghoul)){Name="agro"})
                    })
                }));
            // ETargets.Manned is what clears the host's State_Disarm from the previous step. The
            // wave's E_Invulnerability is removed with RemoveBuffsByID, while the state effects
            // use RemoveDebuffsByID.
            Events.Add(new GEvent(null, 0, 1, new TChatF("agro"),
                new EventAction[]{
                    new ATask("Defeat Ghouls."),
                    new AMusic("talon"),
                    new ATGen(ETargets.Manned, new InstanceMethod<Entity>((e) => { e.RemoveDebuffsByID(BuffManager.State_Disarm.ID); })),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>((e) => { e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID); })),
                    new AComment(new Chat("Let's give 'em a good whiff of our bouquet."))
                }));
            // Named "waves". After TKill(ETargets.Wave, 0) fires and the 3 delay passes, it spawns
            // two groups relative to the host at (0, 3750) and (0, -3750), mirrored across the x
            // axis, and names them "Ghoul".
            Events.Add(new GEvent("waves", 0, 1, new TKill(ETargets.Wave, 0),
                new EventAction[]{
                    new ASpawnProceduralEntity("wave", ETargets.Host, new Vector2(0, 3750), EnemyFaction, true, 1, 2, 1, 0.6f, 0.5f, 0.5f, 1, 2, 500, 0, 4, 4, null, nonSpook),
                    new ASpawnProceduralEntity("wave", ETargets.Host, new Vector2(0, -3750), EnemyFaction, true, 1, 2, 1, 0.6f, 0.5f, 0.5f, 1, 2, 500, 0, 4, 4, null, nonSpook),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>((e)=>
                    {
                        e.Name = "Ghoul";
                    }))
                })
            { TriggerDelay = 3 });
            // Shares the TKill(ETargets.Wave, 0) trigger with "waves" above, so the Prospector's
            // comment and the reinforcements come from the same condition.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 0),
                new AComment(new Chat("This must be another Sage! What luck; a double score!", Personas.Prospector),
                new Chat("But this one's still alive.", Personas.Ghoul),
                new Chat("Well change that, you son of a doe!", Personas.Prospector))));
            // "cleared" is added only from TEventF("waves"), so its TKill(ETargets.Wave, 0) is
            // registered only once the reinforcement step has fired. Its chat Name "profit" leads
            // to the boss fight.
            Events.Add(new GEvent(null, 0, 1, new TEventF("waves"),
                new AEvent(
                new GEvent("cleared", 0, 1, new TKill(ETargets.Wave, 0),
                new AChat(new Chat("How kind of you to deliver another corona.", Personas.Prospector),
                new Chat("It looks like I'll be doubling my profits...", Personas.Prospector))
                { Name = "profit" })
                { TriggerDelay = 3 })));
            // RemoveAllDebuffs takes off the boss's CinLock and other debuffs, but
            // E_Invulnerability needs its own RemoveBuffsByID call. ABound(null) then passes no
            // rectangle, in contrast to the grid rectangle set at the start.
            Events.Add(new GEvent(null, 0, 1, new TChatF("profit"),
                new EventAction[]{
                    new ATGen(ETargets.Boss,new InstanceMethod<Entity>((e) => { 
                        e.RemoveAllDebuffs();
                        e.RemoveBuffsByID(BuffManager.E_Invulnerability.ID);
                    })),
                    new ATask("Defeat The Prospector."),
                    new AMusic("extinguisher"),
                    new ABound(null)
                }));
            // After the boss kill, the "end" chat waits 4. The TChatF("end") event below adds 1
            // more, so AMissionEnd comes 4 + 1 = 5 after the trigger condition.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Boss, 1),
                new AChat(new Chat("A Sage's mind is a dangerous mine."))
                { 
                    Name = "end"
                })
                { TriggerDelay = 4 });
            // The failure path: all three constructor-built missions register this same
            // TLivesDepleted(ETargets.Host, 1) event with TriggerDelay 3.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host,1),
                new AMissionFailure("K.I.A")){TriggerDelay=3});
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)){TriggerDelay = 1});
            // All three helper calls hang off TChatF("end"), so the two bonuses and the shop are
            // tied to the same chat that ends the mission.
            AddNoRepairCostBonus(Events, ETargets.Host, new TChatF("end"), 750);
            AddSilentSageBonus(Events, ETargets.Host, new TChatF("end"), 750);
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), Rank4E, Rank5H);



            // Values for the second mission. Ten columns widens Level.CreateBounds and the
            // AGenLevel grid, but the ABound rectangles below use literal grid arguments (0, 3 and
            // later 1, 2) that do not follow columns.
            columns = 10;
            rows = 2;

            // Same constructor arguments as the first mission, apart from the title and the
            // BGTypeOffset initializer.
            AndZombies = new Mission("... and Zombies",
                0,
                0,
                Level.CreateBounds(columns, rows),
                FactionType.None,
                null,
                250f,
                true,
                false,
                false,
                null,
                true,
                validAutoEquip: Rank2E,
                hullSelect: HullSelectType.Free);

            // Same untriggered player spawn as before: 250 left of Boundaries.Left.
            Events.Add(new GEvent(null, new EventAction[] { new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250, 0), FriendlyFaction, 1, 2, 1, true) }));
            // The starting bound uses the literal 3 where the first mission used (ushort)(columns
            // - 2).
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new EventAction[]
            {
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                new AGen(() => 
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    // The lighting factor here is 0.125.
                    SatelliteManager.MultiplyEntityLighting(0.125f);
                }),
                new ABound(Level.GetGridRect(Boundaries,0,3, 0, rows))
            }));
            // Identical level generation to the first mission; only the columns value it reads has
            // changed, to 10.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new EventAction[]
                {
                    new AGenLevel("asteroidLevel", 0, 0, 0, columns, rows, () => HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false), Level.GetUninhabitedAsteroidPiece, Level.GenericAsteroidAttachLogic, null, null, true),
                    new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.SmallAsteroid, 1250, 1, 3),
                    new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.MediumAsteroid, 1250, 1, 2),
                    new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.BigAsteroid, 1250, 0, 2)
                }));
            // Chat named "intro" three into the mission. The string repeats the first mission's
            // intro name, and the TChatF below matches it.
            Events.Add(new GEvent(null, 0, 1, new TTime(3),
                new AChat(new Chat("We're getting close."),
                    new Chat("The ionic tracks are getting fresh, but there seems to be some interference."),
                    new Chat ("Winding trails... like dozens of ships meandering in The Caretaker's wake."))
                { Name = "intro" }));
            // "arrive" is an empty marker event that fires inside the 500 circle around
            // Boundaries.Left + 5000, which is 5000 in from the left edge.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new EventAction[]
                {
                    new AMusic("oort"),
                    new ATask("Follow ionic trail."),
                    new AEvent(new GEvent("arrive", 0, 1, new TBCircle(500, new Vector2(Boundaries.Left + 5000, 0), ETargets.Host, 1), new EventAction[]{}))
                }));
            // The same string "arrive" serves as the GEvent name above and as this chat's Name.
            // TEventF("arrive") refers to the former and TChatF("arrive") to the latter.
            Events.Add(new GEvent(null, 0, 1, new TEventF("arrive"),
                new AChat(new Chat("Picking up an unidentified ship..."))
                {
                Name = "arrive"
                }));
            // Locks the host, then spawns a single template entity 3000 along x from the host. It
            // is disarmed indefinitely, locked for 3 and held on camera by a move with a
            // float.MaxValue duration.
            Events.Add(new GEvent(null, 0, 1, new TChatF("arrive"),
                new EventAction[]
                {
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Hard),
                    new ASpawnTemplateEntity("wave", ETargets.Host, new Vector2(3000, 0), EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 1, 0, 0, null, HullManager.DH(HullManager.G1_Quad, "Zombie")),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>((e)=>
                    {
                        // The "Unidentified Ship" name set here is replaced with "Zombie" in the
                        // "zombie" step.
                        e.Name = "Unidentified Ship";
                        e.LookDir(-Vector2.UnitX);
                        // A velocity of -5 along x moves the ship toward the side where the host
                        // starts, 3000 to its left, matching the LookDir just above.
                        e.SetVelocity(new Vector3(-5, 0, 0));
                    })),
                    new ABuff(ETargets.Wave, float.MaxValue, BuffManager.State_Disarm),
                    new ABuff(ETargets.Wave, 3, BuffManager.State_CinLock),
                    new ACameraMove(ETargets.Wave, float.MaxValue, 2, 950, 2, "intro", true)
                }));
            // Four proximity chats at 2250, 1250, 750 and 300, all with a trailing false argument.
            // Shrinking distance reaches them in that order, and only the 300 one is named,
            // "zombie", which continues the mission.
            Events.Add(new GEvent(null, 0, 1, new TBCircle(2250, ETargets.Host, ETargets.Wave, 1, false),
                new AChat(new Chat("Hail it.", Personas.You)))
                );
            // The second of the four distance steps, at 1250.
            Events.Add(new GEvent(null, 0, 1, new TBCircle(1250, ETargets.Host, ETargets.Wave, 1, false),
                new AChat(new Chat("No response.")))
                );
            // The third distance step, at 750, with two lines of chat.
            Events.Add(new GEvent(null, 0, 1, new TBCircle(750, ETargets.Host, ETargets.Wave, 1, false),
                new AChat(new Chat("Scan it again.", Personas.You),
                        new Chat("Running scans...")))
                );
            // Its Name "zombie" is shared by three later events, the end trigger, the spawn timers
            // and the naming, all of which start together.
            Events.Add(new GEvent(null, 0, 1, new TBCircle(300, ETargets.Host, ETargets.Wave, 1, false),
                new AChat(new Chat("Scans complete."),
                new Chat("These ships belong to the deceased that are interred at this graveyard."),
                new Chat("They must be acting as some form of security, piloted by zombie AI."),
                new Chat("Really, zombies?", Personas.You),
                new Chat("Yeah. Zombies."),
                new Chat("Why not drones?", Personas.You),
                new Chat("Shh... it's spookier this way."))
                {
                    Name="zombie"
                }));
            // RemoveAllDebuffs on ETargets.Manned clears the arrival locks.
            // CameraManager.CameraMoves.Clear is passed as a method group, so AGen invokes it when
            // the action runs; this is the counterpart of the float.MaxValue camera move. The
            // nested "end" event at the right edge makes the host invulnerable and plays the chat
            // named "end".
            Events.Add(new GEvent(null, 0, 1, new TChatF("zombie"),
                new EventAction[]
                {
                    new ATGen(ETargets.Manned, new InstanceMethod<Entity>((e) => { e.RemoveAllDebuffs(); })),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>((e) => { e.Name = "Zombie"; })),
                    new AMusic("extinguisher"),
                    new AGen(CameraManager.CameraMoves.Clear),
                    new ABound(Level.GetGridRect(Boundaries,1,2, 0, rows), 1),
                    new ATask("Follow ionic trail while fighting off zombies."),
                    new AEvent(new GEvent("end", 0, 1,
                        new TBRect(new Vector2(Boundaries.Right, 0), Vector2.UnitY, Boundaries.Size.Y, 250, ETargets.Host, 1),
                        new EventAction[]
                        {
                            new ABuff(ETargets.Host, float.MaxValue, BuffManager.E_Invulnerability),
                            new AChat(new Chat("OK, I've located the graveyard on the gravimetric scanners. Let's get out of here!"))
                            {Name="end"}
                        }))
                }));
            // Three timers at 16, 32 and 64 each spawn "wave" entities 1250 along x from the host,
            // with the 3750 and PiOver2 arguments. They differ only in hull, G1_Quad, G2_Link then
            // G3_Spade, and each has MaxEntityClamp set to 16.
            Events.Add(new GEvent(null, 0, 1, new TChatF("zombie"),
                new EventAction[]{
                new AEvent(new GEvent(null, 0, 0, new TTime(16),
                new ASpawnTemplateEntity("wave", ETargets.Host, new Vector2(1250, 0), EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 2, 3750, MathHelper.PiOver2, null, HullManager.DH(HullManager.G1_Quad, "Zombie"))
                { MaxEntityClamp=16})),
                new AEvent(new GEvent(null, 0, 0, new TTime(32),
                new ASpawnTemplateEntity("wave", ETargets.Host, new Vector2(1250, 0), EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 2, 3750, MathHelper.PiOver2, null, HullManager.DH(HullManager.G2_Link, "Zombie"))
                { MaxEntityClamp=16})),
                new AEvent(new GEvent(null, 0, 0, new TTime(64),
                new ASpawnTemplateEntity("wave", ETargets.Host, new Vector2(1250, 0), EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 2, 3750, MathHelper.PiOver2, null, HullManager.DH(HullManager.G3_Spade, "Zombie"))
                { MaxEntityClamp=16}))
                }));
            // Three actions are listed with NumActionsPerTrigger = 1, and one of them is ANull, so
            // a given trigger may play no comment at all.
            Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 1),
                new EventAction[]{
                    new ANull(),
                    new AComment(new Chat("More zombies incoming!")),
                    new AComment(new Chat("They just keep coming!"))
                })
                { NumActionsPerTrigger = 1 });
            // On each "wave" spawn, names follow the hull target: Quad becomes "Zombie", Link
            // "Grabber" and Spade "Shielder". The third mission does the same with per-target
            // TSpawn triggers instead.
            Events.Add(new GEvent(null, 0, 1, new TChatF("zombie"),
                new AEvent(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1), new EventAction[]{
                    new ATGen(ETargets.Quad, new InstanceMethod<Entity>(e=>{e.Name = "Zombie"; })),
                    new ATGen(ETargets.Link, new InstanceMethod<Entity>(e=>{e.Name = "Grabber"; })),
                    new ATGen(ETargets.Spade, new InstanceMethod<Entity>(e=>{e.Name = "Shielder"; }))}))
                )
                );
            // Same failure event as in the first mission.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1),
                new AMissionFailure("K.I.A")){TriggerDelay=3});
            // Ends the mission 1 after the "end" chat from the right-edge event.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)){TriggerDelay = 1});
            // The Survivalist bonus combines a one-kill wave trigger with TChatF("end") through
            // TSynch, the same form as the Zombie Hugger bonus in the next mission.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TKill(ETargets.Wave, 1), new TChatF("end")),
                new ABonusPlex(ETargets.Host, "Survivalist", 5000, "Complete mission without defeating an enemy.")));
            // The kill thresholds 20, 40 and 60 are separate events paying 1000, 1500 and 2000.
            // Reaching 60 kills therefore passes the 20 and 40 thresholds on the way.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 20),
                new ABonusPlex(ETargets.Host, "Zombie Zapper", 1000, "Defeat 20 enemies.")));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 40),
                new ABonusPlex(ETargets.Host, "Zombie Slayer", 1500, "Defeat 40 enemies.")));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 60),
                new ABonusPlex(ETargets.Host, "Zombie Apocalypse", 2000, "Defeat 60 enemies.")));
            // Unlike the first mission, this one registers no repair-cost or silent-sage helper
            // bonus, only the shop.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), Rank4E, Rank5H);
            




            // Six columns for the third mission, so columns - 2 in the second AGenLevel below
            // evaluates to 4.
            columns = 6;
            rows = 2;

            TheCaretaker = new Mission("The Caretaker",
                0,
                0,
                Level.CreateBounds(columns, rows),
                FactionType.None,
                null,
                250f,
                true,
                false,
                false,
                null,
                true,
                validAutoEquip: Rank2E,
                hullSelect: HullSelectType.Free);
            // Same untriggered player spawn at Boundaries.Left - 250.
            Events.Add(new GEvent(null, new EventAction[] { new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250, 0), FriendlyFaction, 1, 2, 1, true) }));
            // The host starts disarmed as well as buffed. That Disarm is first cleared by the
            // NonObject RemoveAllDebuffs in the "fight" step or, on the buy path, by the host's
            // RemoveAllDebuffs in the "missle" step.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new EventAction[]
                {
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.State_Disarm),
                new AGen(() => 
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    // The lighting factor is 0.2, the largest of the three in this method.
                    SatelliteManager.MultiplyEntityLighting(0.2f);
                })
            }));
            // Two AGenLevel calls differ in the third argument, 0 versus (ushort)(columns - 2) =
            // 4, and both pass 2 and rows after it. Only the first carries the loader delegate,
            // which loads asteroid pieces and calls LoadCoffins; the second passes null.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new EventAction[]
                {
                new AGenLevel("asteroidLevel", 0, 0, 0, 2, rows, () => {
                    // Same asteroid-piece load as the other missions, followed by LoadCoffins in
                    // the same delegate.
                    HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false);
                    HullManager.LoadCoffins();
                }
                , Level.GetUninhabitedAsteroidPiece, Level.GenericAsteroidAttachLogic, null, null, true),
                new AGenLevel("asteroidLevel", 0, (ushort)(columns - 2), 0, 2, rows, null,
                Level.GetUninhabitedAsteroidPiece, Level.GenericAsteroidAttachLogic, null, null, true),
                new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.SmallAsteroid, 1250, 0, 3),
                new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.MediumAsteroid, 1250, 0, 2),
                new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.BigAsteroid, 1250, 0, 1)
                }));
            {
                // start is -Vector2.UnitX and goes unchanged to all three CreateGraveyard calls.
                // The braces scope start and cr to this block.
                Vector2 start = -Vector2.UnitX;
                // First graveyard: grid rectangle (2, 2, 1, 1), scaled by 0.5 and 1 about its
                // centre, shifted by (-625, 400), with 30 and 0.5 passed on.
                RectangleF cr = Level.GetGridRect(Boundaries, 2, 2, 1, 1);
                cr = cr.ScaleFromCenter(0.5f, 1);
                CreateGraveyard(Events, new TTime(0), start, cr.AdjustPosition(new Vector2(-625, 400)), 30, 0.5f);
                // Mirror of the first: the grid row argument 0 replaces 1, and the offset is
                // (-625, -400) instead of +400. Each reassignment of cr starts from a fresh
                // GetGridRect result.
                cr = Level.GetGridRect(Boundaries, 2, 2, 0, 1);
                cr = cr.ScaleFromCenter(0.5f, 1);
                CreateGraveyard(Events, new TTime(0), start, cr.AdjustPosition(new Vector2(-625, -400)), 30, 0.5f);
                // Third, smaller graveyard: grid rectangle (3, 1, 0, 2), scale 0.25, offset (-500,
                // 0), with 10 and 0.7.
                cr = Level.GetGridRect(Boundaries, 3, 1, 0, 2);
                cr = cr.ScaleFromCenter(0.25f, 1);
                CreateGraveyard(Events, new TTime(0), start, cr.AdjustPosition(new Vector2(-500, 0)), 10, 0.7f);
            }
            // At TTime(0), ETargets.RandomCoffin gets E_Invulnerability and S_PowerUpHull with no
            // time limit.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new ABuff(ETargets.RandomCoffin, float.MaxValue, BuffManager.E_Invulnerability, BuffManager.S_PowerUpHull)));
            // The chat named "intro" and a 5-long host lock start together three into the mission.
            Events.Add(new GEvent(null, 0, 1, new TTime(3),
                new EventAction[]
                {
                    new AChat(new Chat("There's the graveyard."))
                    {Name="intro"},
                    new ABuff(ETargets.Host, 5, BuffManager.State_CinLock, BuffManager.F_Hard)
                }));
            // With a null target, this ACameraMove uses the explicit Position (-250, 0). Its name
            // "intro" is what TCameraFinish("intro") below waits on.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new ACameraMove(null, 2, 3, 1800, 3, "intro", true) { Position = new Vector2(-250, 0) }));
            // The chat Name "start" opens the investigation step, 3 after the camera finishes.
            Events.Add(new GEvent(null, 0, 1, new TCameraFinish("intro"),
                new AChat(new Chat("Where's The Caretaker?", Personas.You),
                new Chat("Not sure. Picking up massive ionization, but no trace of the hull."),
                new Chat("Let's proceed with caution."),
                new Chat("How do you propose we do that?", Personas.You),
                new Chat("I don't know. Just hold down the thrust carefully."),
                new Chat("Right...", Personas.You))
                {
                    Name = "start"
                })
                { TriggerDelay = 3 });
            // "arrive" is an empty marker event inside the 500 circle around the origin.
            Events.Add(new GEvent(null, 0, 1, new TChatF("start"),
                new EventAction[]{
                    new ATask("Investigate the graveyard."),
                    new AMusic("tippyToe"),
                    new AEvent(new GEvent("arrive", 0, 1, new TBCircle(500, new Vector2(0, 0), ETargets.Host, 1), new EventAction[]{}))
                }));
            // Two events share TEventF("arrive"). This one locks the host indefinitely with
            // F_Medium, while the next waits 2 before spawning the boss.
            Events.Add(new GEvent(null, 0, 1, new TEventF("arrive"),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Medium)));
            // The boss spawns with false where the other spawns in this file pass true, then gets
            // an explicit e.Spawn(true, false, false) call. Its buff list repeats S_HPBoost500
            // three times and S_ShieldRegenMultiplier_Minus25 twice, so removing one entry changes
            // what the boss receives. FullRecover follows those buffs in the array.
            Events.Add(new GEvent(null, 0, 1, new TEventF("arrive"),
                new EventAction[]{
                    new ASpawnTemplateEntity("boss", ETargets.Host, new Vector2(250, 0), EnemyFaction, false, 1, 2, 1, 1, 0.5f, 0.5f, 1, 1, 0, 0, null, HullManager.DH(HullManager.D_Bull, "Caretaker")),
                    new ATGen(ETargets.Boss, new InstanceMethod<Entity>((e)=>
                    {
                        // Called on each ETargets.Boss entity right after the template spawn above
                        // in the same array.
                        e.Spawn(true, false, false);
                    })),
                    new ABuff(ETargets.Boss, float.MaxValue, BuffManager.F_Hard, BuffManager.State_CinLock, BuffManager.S_HPBoost500, BuffManager.S_HPBoost500, BuffManager.S_HPBoost500, BuffManager.S_ShieldRegenMultiplier_Minus25, BuffManager.S_ShieldRegenMultiplier_Minus25),
                    new ABuff(ETargets.Boss, 4, BuffManager.S_StealthRegenDisable),
                    new ATGen(ETargets.Boss, new InstanceMethod<Entity>((e)=>{ e.Name="The Caretaker"; e.LookDir(-Vector2.UnitX); e.FullRecover(); })),
                    new AParticleBurst(ETargets.Boss, Vector3.Zero, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White),
                    new ACue(SBType.Ability, "stealth"),
                    new ACameraMove(ETargets.Boss, 2, 1, 700, 1, "boss", true)
                })
            { TriggerDelay = 2 });
            // The camera move named "boss" reaching its target starts this chat after 1. Its Name
            // "choice" opens the two-option prompt.
            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("boss"),
                new AChat(new Chat("Sweet mother of RAM!"),
                            new Chat("I think I just dumped my solid-state memory."),
                            new Chat("Does it talk?", Personas.You),
                            new Chat("I doubt it... oh wait a sec, we're getting a message."),
                            new Chat("It's asking if we want to buy a plot before we die."))
                {
                    Name = "choice"
                })
                { TriggerDelay = 1 });
            // The two labels must match the TChatOption strings character for character, brackets
            // included. "Buy plot [5000 plex]" is matched three times below and "Risk it" once.
            Events.Add(new GEvent(null, 0, 1, new TChatF("choice"),
                new AChatOption("Risk it", "Buy plot [5000 plex]")));
            // The buy path names its chat "fightDone", the same Name as the chat after the boss
            // kill. Either branch therefore reaches the "missle" setup through
            // TChatF("fightDone").
            Events.Add(new GEvent(null, 0, 1, new TChatOption("Buy plot [5000 plex]"),
                new AChat(new Chat("Since we're future residents, we're allowed passage into the graveyard."),
                            new Chat("\"Visit as often as you'd like,\" it says. \"And come back soon...\""),
                            new Chat("How cheerful."))
                {
                    Name = "fightDone"
                })
                { TriggerDelay = 2 });
            // This GEvent lists its action before its triggers and gives two: the buy option and
            // TChatF("fightDone"). The APack plays a burst offset 1650 along y at the boss, then
            // prepares the boss for removal.
            Events.Add(new GEvent(null, 0, 1,
                    new APack(
                    new AParticleBurst(ETargets.Boss, Vector3.Zero, new Vector3(0, 1650, 0), BurstDataManager.L_ShipSpawn, DrawUtil.TargetReticleGreen),
                    new ATGen(ETargets.Boss, new InstanceMethod<Entity>((e)=> { e.PrepareEntityForRemoval(); }))),
                new TChatOption("Buy plot [5000 plex]"),
                new TChatF("fightDone")
                ));
            // The fight path: a single chat named "fight", 1.25 after the option is chosen.
            Events.Add(new GEvent(null, 0, 1, new TChatOption("Risk it"),
                new AChat(new Chat("It says, \"The plex collected from the wreckage of your ship will be used to fund your compulsory funeral.\""))
                {
                    Name = "fight"
                })
                { TriggerDelay = 1.25f });
            // NonObject RemoveAllDebuffs clears the locks on the host and the boss together, and
            // then the boss gets a short 1.5 Disarm. The three nested timers, at 15, 60 and 90
            // with third arguments 20, 10 and 5, spawn Quad, Link and Spade hulls at the boss with
            // MaxEntityClamp 6.
            Events.Add(new GEvent(null, 0, 1, new TChatF("fight"),
                new EventAction[]{
                    new ATGen(ETargets.NonObject, new InstanceMethod<Entity>((e)=>{ e.RemoveAllDebuffs(); })),
                    new ATask("Defeat The Caretaker"),
                    new AMusic("extinguisher"),
                    new ABuff(ETargets.Boss, 1.5f, BuffManager.State_Disarm),
                    new AEvent(new GEvent(null, 0, 20, new TTime(15),
                    new ASpawnTemplateEntity("wave", ETargets.Boss, Vector2.Zero, EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 1, 0, 0, null, HullManager.DH(HullManager.G1_Quad, "Zombie")){MaxEntityClamp=6}
                    )),
                    new AEvent(new GEvent(null, 0, 10, new TTime(60),
                    new ASpawnTemplateEntity("wave", ETargets.Boss, Vector2.Zero, EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 1, 0, 0, null, HullManager.DH(HullManager.G2_Link, "Zombie")){MaxEntityClamp=6}
                    )),
                    new AEvent(new GEvent(null, 0, 5, new TTime(90),
                    new ASpawnTemplateEntity("wave", ETargets.Boss, Vector2.Zero, EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 1, 0, 0, null, HullManager.DH(HullManager.G3_Spade, "Zombie")){MaxEntityClamp=6}
                    ))
                }));
            // Names each spawned entity by its hull target through TSpawn: Quad becomes "Zombie",
            // Link "Grabber" and Spade "Shielder".
            Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.Quad),
                new ATGen(ETargets.Quad, new InstanceMethod<Entity>((e=>{e.Name = "Zombie"; })))));
            Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.Link),
                new ATGen(ETargets.Link, new InstanceMethod<Entity>((e=>{e.Name = "Grabber"; })))));
            Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.Spade),
                new ATGen(ETargets.Spade, new InstanceMethod<Entity>((e=>{e.Name = "Shielder"; })))));
            // TriggerDelay 1f/30, about 0.033, kills every Runners entity shortly after the boss
            // dies, ahead of the chat below with its delay of 3.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Boss, 1),
                new ATGen(ETargets.Runners, new InstanceMethod<Entity>(e=>{e.Kill(); })))
                {TriggerDelay=1f/30});
            // Second source of the "fightDone" chat; see the buy branch above.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Boss, 1),
                new AChat(new Chat("Seems to me that shooting explosive coffins isn't the best way to protect a graveyard.", Personas.You),
                            new Chat("At least he was themed."))
                { Name = "fightDone" })
                { TriggerDelay = 3 });
            // The last Chat takes a lambda, so InputManager.GetMap("Ability Slot - A") is read
            // when the line is shown rather than here.
            Events.Add(new GEvent(null, 0, 1, new TChatF("fightDone"),
                new AChat(new Chat("OK, so we're looking for a Sage, right?", Personas.You),
                    new Chat("Yes."),
                    new Chat("How will we know which box he's in?", Personas.You),
                    new Chat("If I'm right... these missiles ought to do the trick."),
                    new Chat("I've programmed them to seek sources of heat."),
                    new Chat("If you're assuming that he's still alive, shouldn't we try to keep him that way?", Personas.You),
                    new Chat(()=>"Relax, the warheads have been disabled. Use ["+InputManager.GetMap("Ability Slot - A")+"] to fire them."))
                {
                    // The misspelled "missle" must match both TChatF("missle") triggers below
                    // exactly.
                    Name="missle"
                })
                { TriggerDelay = 3 });
            // Binds the heat seeker and replaces CurrentMission.ValidAbilityCheck with a predicate
            // that accepts only abilities whose ID equals P_HeatSeeker's. It also clears the
            // host's debuffs, swaps S_MINHEAT for two S_MAXHEAT plus E_Immortal on InvCoffin, and
            // gives the host Gen_InfinitePayload. The ATask text is a lambda, so the key binding
            // is read at display time.
            Events.Add(new GEvent(null, 0, 1, new TChatF("missle"),
                new EventAction[]{
                    new ABindAbility(ETargets.Host, AbilityManager.P_HeatSeeker),
                    new AGen(()=> { CurrentMission.ValidAbilityCheck = a=> (a.ID == AbilityManager.P_HeatSeeker.ID); }),
                    new ATask(()=> "Use heat seeking rockets to find coffin with a sage in it. (Bound to ["+InputManager.GetMap("Ability Slot - A")+"])"),
                    new ATGen(ETargets.Host, new InstanceMethod<Entity>((e)=>{ e.RemoveAllDebuffs(); })),
                    new AMusic("unexplored"),
                    new ATGen(ETargets.InvCoffin, new InstanceMethod<Entity>((e)=>{ e.RemoveBuffsByID(BuffManager.S_MINHEAT.ID); })),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.Gen_InfinitePayload),
                    new ABuff(ETargets.InvCoffin, float.MaxValue, BuffManager.S_MAXHEAT, BuffManager.S_MAXHEAT, BuffManager.E_Immortal)
                }));
            // Indexes e.Abilities by the heat seeker ID, which the event just above binds on the
            // same trigger, and casts the entry to FireHeatSeeker to zero its ProjectileDamage.
            // The "knock" marker counts heat seeker hits from the host on InvCoffin, with 3 as the
            // count argument.
            Events.Add(new GEvent(null, 0, 1, new TChatF("missle"),
                new EventAction[]{
                    new ATGen(ETargets.Host, 
                    new InstanceMethod<Entity>((e)=> 
                    {
                        ((FireHeatSeeker)e.Abilities[AbilityManager.P_HeatSeeker.ID]).ProjectileDamage = 0; 
                    })),
                    new AEvent(new GEvent("knock", 0, 1, new TAbilityHit(ETargets.Host, ETargets.InvCoffin, new EAbilities(new ushort[] { AbilityManager.P_HeatSeeker.ID }), 3), new EventAction[]{}))
                }));
            // Holds the camera on InvCoffin with a float.MaxValue duration. Its name "coffin"
            // starts the dialogue below.
            Events.Add(new GEvent(null, 0, 1, new TEventF("knock"),
            new ACameraMove(ETargets.InvCoffin, float.MaxValue, 2, 500, 2, "coffin", true)));
            // The long Cage dialogue is named "end", which leads to AMissionEnd below.
            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("coffin"),
                new AChat(new Chat("Huh, what? Who's knocking on my coffin?", Personas.Cage),
                            new Chat("What're you doing in there?", Personas.You),
                            new Chat("I live here!", Personas.Cage),
                            new Chat("I can see that, but why do you live there?", Personas.You),
                            new Chat("Have you ever seen an Extinguisher? Seen what they can do?", Personas.Cage),
                            new Chat("Well I have. And if it's all the same to you, I'd prefer my remains be kept in a box, not scattered across the universe.", Personas.Cage),
                    new Chat("So you're just waiting here until you die?", Personas.You),
                    new Chat("You say that like it's so terrible!", Personas.Cage),
                    new Chat("You know that once people lived on a single planet their whole lives. Some of them never even went further than a few hundred miles from their city of birth.", Personas.Cage),
                    new Chat("I've been around The Rings. Now I spend my time in the Subrostrum; it's infinitely spacious and frankly more interesting.", Personas.Cage),
                    new Chat("Don't you miss people?", Personas.You),
                    new Chat("I wish I did. It seems like I have visitors on a daily basis.", Personas.Cage),
                    new Chat("Oh that reminds me! Did Algray Solipso happen to come by here recently?", Personas.You),
                    new Chat("He did -- one of the few people whose presence outweighs the inconvenience of his visit.", Personas.Cage),
                    new Chat("He's the one that gave me this corona, after all.", Personas.Cage),
                    new Chat("What did he come here for?", Personas.You),
                    new Chat("I'm not going to tell you! Matters of love are meant to be private.", Personas.Cage),
                    new Chat("He's your lover?", Personas.You),
                    new Chat("Don't be daft! Solipso's love is divided between freedom and the fairest femme of the First Path, Courtnelia Starlette.", Personas.Cage),
                    new Chat("Gah! You see? Now I've said too much. This is why I hate people.", Personas.Cage),
                    new Chat("Sorry...", Personas.You),
                    new Chat("Tell you what. If you promise not to tell Solipso I told you that, I'll teach you a macro.", Personas.Cage),
                    new Chat("Deal!", Personas.You),
                    new Chat("Great. Now hop in my starcophagus!", Personas.Cage))
                {
                    // The "end" Name ties this chat to the mission-end event.
                    Name="end"
                })
                { TriggerDelay = 1 });
            // Same failure event as in the other two constructor-built missions.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1),
                new AMissionFailure("K.I.A")){TriggerDelay=3});
            // Ends the mission 1 after the Cage dialogue.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)){TriggerDelay = 1});
            // A negative amount, -5000, charges the plot through the bonus path. It must stay in
            // step with the 5000 written in the option label.
            Events.Add(new GEvent(null, 0, 1, new TChatOption("Buy plot [5000 plex]"),
                new ABonusPlex(ETargets.Host, "Final Resting Place", -5000, "Buy plot in Remembrance.")));
            // Shares the boss-kill trigger with the Runners kill and the "fightDone" chat.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Boss, 1),
                new ABonusPlex(ETargets.Host, "Taking Care of the Caretaker", 1500, "Defeat The Caretaker.")));
            // The third TKill argument, ETargets.Boss, restricts this count to 15 coffins
            // destroyed by the boss.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Coffin, 15, ETargets.Boss),
                new ABonusPlex(ETargets.Host, "Careless Caretaker", 1500, "Force The Caretaker into destroying 15 coffins.")));
            // Same TSynch form as Survivalist: a single host wave kill paired with the boss kill.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TKill(ETargets.Wave, 1, ETargets.Host), new TKill(ETargets.Boss, 1)),
                new ABonusPlex(ETargets.Host, "Zombie Hugger", 1500, "Defeat The Caretaker without defeating a zombie.")));
            // The shop registration is the same as in the other missions, on TChatF("end").
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), Rank4E, Rank5H);


            // The helper builds the fourth mission from TChatF("intro") and the numeric arguments
            // shown. The chat registered right below carries the Name "intro" that this trigger
            // refers to.
            SurgingInAStarcophagus = CreateSageSurgeMission("Surging in a Starcophagus",
            new TChatF("intro"),
            650,
            275,
            200,
            90,
            1500,
            3000,
            5,
            1500,
            12,
            3000,
            false);

            // Three into the mission, the Cage monologue named "intro" plays. It feeds both the
            // helper's trigger and the comment below.
            Events.Add(new GEvent(null, 0, 1, new TTime(3),
                new AChat(
                    new Chat("See? Quite spacious.", Personas.Cage),
                    new Chat("Oh yeah, great place. How could you afford it?", Personas.You),
                    new Chat("Don't you patronize me! In addition to a Sage, I used to be a great artist, mind you!", Personas.Cage),
                    new Chat("It is the job of science to understand what exists.", Personas.Cage),
                    new Chat("But it is the function of art to change what exists.", Personas.Cage),
                    new Chat("Without art, we may as well jump into a star because, scientifically, the universe doesn't need changing; it is working as intended.", Personas.Cage),
                    new Chat("Without science, artists would be left to fling what they digest at cave walls for self expression.", Personas.Cage),
                    new Chat("The two must be balanced if life is to amount to anything at all.", Personas.Cage),
                    new Chat("You know why I live in this box; now I'll show you how.", Personas.Cage))
                { Name = "intro" }
                ));

            // An AComment, not an AChat, so it carries no Name and nothing in this block triggers
            // on it; it waits 3 after "intro".
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new AComment(
                    new Chat("The secret of unlimited energy lies in balance.", Personas.Cage),
                    new Chat("Too little of it and the reaction flickers out. Too much and we have an explosion.", Personas.Cage),
                    new Chat("But don't worry, I'll make it easy for you and tell you precisely when to stop.", Personas.Cage),
                    new Chat("All you have to do is prevent the energy from escaping our little energetic reaction.", Personas.Cage)))
                { TriggerDelay = 3 });

            // Reacts to an event named "win". The chat named "end", after 5, leads to the mission
            // end and both equipment rewards.
            Events.Add(new GEvent(null, 0, 1, new TEventF("win"),
                new AChat(new Chat("Remember our deal! If Solipso asks, I was quiet as a corpse.", Personas.Cage))
                { Name = "end" })
                { TriggerDelay = 5 });

            // Mission end 1 after the closing chat.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)){TriggerDelay = 1});

            // Two ABonusEQ events share TChatF("end"), each passing null and then one equipment
            // ID: Cor_SurgeMacro here and Cor_SwiftSoul next.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new ABonusEQ(ETargets.Host, null, EquipmentManager.Cor_SurgeMacro.ID)));
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new ABonusEQ(ETargets.Host, null, EquipmentManager.Cor_SwiftSoul.ID)));
            // Shop registration for the fourth mission, again on TChatF("end").
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), Rank4E, Rank5H);
        }
    }
}
