/*
 * Builds the five missions of the Burger Wars arc in one pass. Each block sets the shared columns
 * and rows, constructs its Mission from Level.CreateBounds, re-reads Events into sec, and appends
 * GEvents. In each GEvent, a trigger (a timer, a finished chat, a named event, a kill count, an
 * area crossing or a camera move) starts actions such as spawns, buffs, chats, tasks, bonuses,
 * mission end or failure. Named events act as signals: later events wait on them through TEventF,
 * TChatF, TSynch or nested AEvent lists, so the story branches by which names fire first. Every
 * block ends with AddRandomShop, and the three small callbacks at the end are handed to ATGen for
 * specific story moments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.GUI.DialogueSystem;
using CydeTia.Util;
using CydeTia.Util.DataStructures;


namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Some values carry over between mission blocks: columns and rows are shared statics, sec
        /// is reused, and headquarters, declared in the second block, is read again in the third. A
        /// block that skipped setting columns and rows before its new Mission would build its
        /// bounds from the previous mission's grid.
        /// </summary>
        public static void InitBurgerWars()
        {
            #region Burger War - 1

            // Within this method, equip and hulls feed only the AddRandomShop call at the end of
            // each block. The Mission constructors take their own Rank2E or Rank1E, so changing
            // these two alters the shops and nothing else here.
            InstanceBool<Equipment> equip = Rank4E;
            InstanceBool<Hull> hulls = Rank5H;
            // Set once, before the first Mission is built; none of the later blocks assigns it
            // again.
            CurrentMissionNodeName = "Greasehaven - R5";
            // columns and rows are assigned, not declared, so they are shared fields. The 6 x 2
            // grid feeds CreateBounds, the ABound rectangle in the opening event, and the
            // outskirts AGenLevel that spans the whole grid.
            columns = 6;
            rows = 2;

            // Diner's Dilemma is built before Events and Boundaries are read below. Everything
            // that follows in this block is positioned from the bounds made by CreateBounds(6, 2).
            DinersDilemma = new Mission("Diner's Dilemma", 0, 0, Level.CreateBounds(columns, rows),
            FactionType.FreeLancers, null, 250, true, false, false, null, true, Rank2E,
            HullSelectType.Free, null, null, null, false, false, Alignment.Center, 1);

            // Events is read only after the Mission above is assigned. Every later block repeats
            // this re-read right after its own constructor, so each block adds its events through
            // the Events value current at that point.
            var sec = Events;

            // The player spawns 250 units to the left of Boundaries.Left at y = 250, which is left
            // of the grid's left edge used by the ABound in the next event.
            sec.Add(new GEvent(null,
                new ASpawnLocalPlayer(
                    new Vector2(x: Boundaries.Left - 250, y: 250),
                    FriendlyFaction, 1, 0f, 1f, true
                    )
            ));

            // At time 0 the host gets S_ActIIBuff and State_Disarm for float.MaxValue seconds, so
            // the disarm has no timed end. The bound rectangle takes grid columns 0 to columns − 1
            // (0 to 5) and rows 0 to rows. The cast to ushort is needed for the column argument.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new ABuff(ETargets.Host, float.MaxValue, new Buff[] { BuffManager.S_ActIIBuff, BuffManager.State_Disarm }),
                new AGen(FocusLocalShipDarkened3, false),
                new ABound(Level.GetGridRect(Boundaries, 0, (ushort)(columns - 1), 0, rows), 0, 0)
                ));

            // The two named stores sit in grid columns 2 and 3 of row 0. The outskirts fill the
            // whole 6 x 2 grid. Only the first store runs LoadStoreHulls.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new AGenLevel(null, 0, 2, 0, 1, 1, LoadStoreHulls,
                    new ConstructParam<AIShip>(Level.GetTrailerStore),
                    new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.TrailerAttachLogic),
                    null, new Dictionary<string, object> { { "store", "7r" } },
                    true, FactionType.FreeLancers, 1, 0),
                new AGenLevel(null, 0, 3, 0, 1, 1, null,
                    new ConstructParam<AIShip>(Level.GetTrailerStore),
                    new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.TrailerAttachLogic),
                    null, new Dictionary<string, object> { { "store", "skwellBurger" } },
                    true, FactionType.FreeLancers, 1, 0),
                new AGenLevel(null, 0, 0, 0, columns, rows, null,
                    new ConstructParam<AIShip>(Level.GetTrailerOutskirt),
                    new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.TrailerAttachLogic),
                    null, null,
                    true, FactionType.FreeLancers, 1, 0)
            ));

            // Two patrons, a centrian and a mohmil, spawn at fixed points near the store. They are
            // held by State_CinLock and F_FullStop for float.MaxValue, and FacePatronDirection
            // turns them. Each is then named by a callback picked through its species target
            // (ETargets.Centrian or ETargets.Mohmil). The APath for the playable factions has a
            // single waypoint 100000000 units along +x.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new ASpawnProceduralEntity("centrian", null, new Vector2(775, 1257),
                    EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 1, 0f, 0f, 4, 4, null, nonSpook),
                new ASpawnProceduralEntity("mohmil", null, new Vector2(955, 1110),
                    EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 1, 0f, 0f, 4, 4, null, nonSpook),
                new ABuff(ETargets.NonHostManned, float.MaxValue, new Buff[] { BuffManager.State_CinLock, BuffManager.F_FullStop }),
                new ATGen(ETargets.NonHostManned, FacePatronDirection, false),
                new ATGen(ETargets.Centrian, NamePatron, false),
                new ATGen(ETargets.Mohmil, NameMohmishPatron, false),
                new APath(FactionManager.PlayableFactions, 1, .5f, 1, true,
                    new Vector2[] { new Vector2(100000000, 0) })
            ));

            // The intro chat starts three seconds in. It is named "intro" so that the
            // TChatF("intro") trigger in the next event can wait for it to finish.
            sec.Add(new GEvent(null, 0, 1, new TTime(3),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Skwell Burger is just ahead. While we're here, might as well get a pickle dog with extra relish."),
                    new CydeTia.GUI.DialogueSystem.Chat("No thanks, I'm not hungry.", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("Come on! I'll split it with ya...")
                }) { Name = "intro" }
                ));

            // The 150-radius circle around (615, 1420) is nested in an AEvent, so it only exists
            // once "intro" has finished; reaching that spot earlier does nothing. When the host
            // enters it, the chat named "line" plays, and that chat is what the waiting and the
            // coupon chain key on.
            sec.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new ATask("Head to Skwell Burger."),
                new AMusic(new[] { "nightOrDay" }),
                new AEvent(new[]
                {
                    new GEvent(null, 0, 1,
                        new TBCircle(150, new Vector2(615, 1420), ETargets.Host, 1, true, true, false),
                        new AChat(new[]
                        {
                            new CydeTia.GUI.DialogueSystem.Chat("There's a line? I thought this was supposed to be hyper-food!", Personas.You),
                            new CydeTia.GUI.DialogueSystem.Chat("It only goes as fast as people decide."),
                            new CydeTia.GUI.DialogueSystem.Chat("Maybe we could make a suggestion..."),
                            new CydeTia.GUI.DialogueSystem.Chat("Pickle dogs?", Personas.You),
                            new CydeTia.GUI.DialogueSystem.Chat("I was thinking more like hot rockets with a side of laser sauce."),
                            new CydeTia.GUI.DialogueSystem.Chat("Is that on the menu?", Personas.You),
                            new CydeTia.GUI.DialogueSystem.Chat("I mean shoot them, you simp!")
                        }) { Name = "line" })
                })
                ));

            // HostInLine calls FacePatronDirection, the same routine used on the patrons, so the
            // host is turned the way they face. F_Hard lasts 1 second here, unlike the
            // float.MaxValue buffs elsewhere in the mission.
            sec.Add(new GEvent(null, 0, 1, new TChatF("line"),
                new ATGen(ETargets.Host, HostInLine, false),
                new ABuff(ETargets.Host, 1, new Buff[] { BuffManager.F_Hard }),
                new ATask("Wait in line or \"convince\" the other patrons to let you cut.")));

            // "attack" is the branch point of the mission. It fires when the host damages a ship
            // in ETargets.NonHostManned, and many events below either wait on it or use it as a
            // TSynch cancel trigger.
            sec.Add(new GEvent("attack", 0, 1,
                new TDamage(ETargets.Host, ETargets.NonHostManned, null, 1, true)));

            // Peaceful chain, step one: this fires after "line" finishes. The TSynch cancel
            // trigger is TEventF("attack"), so damaging a patron first prevents it.
            sec.Add(new GEvent("coupon", 0, 1,
                new TSynch(1, new TEventF("attack"), new EventTrigger[] { new TChatF("line") }),
                new AComment(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Don't worry, I know what I want!", Personas.Patron),
                    new CydeTia.GUI.DialogueSystem.Chat("I have a coupon for a free Jr. Skwell Burger with the purchase of a large drink and a side of skimmings.", Personas.Patron),
                    new CydeTia.GUI.DialogueSystem.Chat("Between you and me, it's actually cheaper to buy the combo.", Personas.Patron),
                    new CydeTia.GUI.DialogueSystem.Chat("But using coupons excites me.", Personas.Patron)
                })));

            // Step two: once "coupon" has fired, a nested "hamburger" event is armed on a
            // 20-second timer with the same "attack" cancel, so shooting during that wait stops
            // the peaceful chain.
            sec.Add(new GEvent(null, 0, 1,
                new TSynch(1, new TEventF("attack"), new EventTrigger[] { new TEventF("coupon") }),
                new AEvent(new[]
                {
                    new GEvent("hamburger", 0, 1,
                        new TSynch(1, new TEventF("attack"), new EventTrigger[] { new TTime(20) }),
                        new AComment(new[]
                        {
                            new CydeTia.GUI.DialogueSystem.Chat("I want a hamburger... no, a cheeseburger. I want a hot dog. I want a milkshake...", Personas.MohmishPatron)
                        }))
                })));

            // On "attack", ClearDebuffsAndJoinCir runs on ETargets.NonHostManned, the same target
            // that was locked with CinLock and FullStop when the patrons spawned.
            sec.Add(new GEvent(null, 0, 1, new TEventF("attack"),
                new ATGen(ETargets.NonHostManned, ClearDebuffsAndJoinCir, false)));

            // The "ahh" chat is played only on "attack", and this reply is only armed once
            // "hamburger" has fired. So the reply appears only if the host attacks after the
            // hamburger comment; on a route where "attack" comes first, this nested event is never
            // armed.
            sec.Add(new GEvent(null, 0, 1, new TEventF("hamburger"),
                new AEvent(new[]
                {
                    new GEvent(null, 0, 1, new TChatF("ahh"),
                        new AComment(new[]
                        {
                            new CydeTia.GUI.DialogueSystem.Chat("You'll get nothing, and like it.")
                        }))
                })));

            // Violent branch: six seconds after "attack", the host's priority is raised to 999 and
            // the task and music change. The "wave" of angry diners spawns at
            // ETargets.SkwellBurger, and NameAngryDiner then runs on ETargets.Wave. This spawn
            // passes an empty Archetype array where the patrons used nonSpook.
            sec.Add(new GEvent(null, 0, 1, new TEventF("attack"),
                new APriorityAdjust(ETargets.Host, 999, 999, true),
                new ATask("Defeat angry diners."),
                new AMusic(new[] { "talon" }),
                new ASpawnProceduralEntity("wave", ETargets.SkwellBurger, Vector2.Zero,
                    EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 6, 100f, 0f, 2, 4, null, new Archetype[0]),
                new ATGen(ETargets.Wave, NameAngryDiner, false)) { TriggerDelay = 6 });

            // Peaceful step three: ten seconds after "hamburger", unless "attack" cancels it, this
            // "order" resets the host's target and removes the patrons with RemoveEntity3 under a
            // ship-spawn burst. The quiet route therefore runs: "line" chat, "coupon", a 20 s
            // wait, then a 10 s wait, all without damaging anyone.
            sec.Add(new GEvent(null, 0, 1, new TEventF("hamburger"),
                new AEvent(new[]
                {
                    new GEvent("order", 0, 1,
                        new TSynch(1, new TEventF("attack"), new EventTrigger[] { new TTime(10) }),
                        new ATGen(ETargets.Host, ResetPlayerTarget, false),
                        new ATGen(ETargets.NonHostManned, RemoveEntity3, false),
                        new AParticleBurst(ETargets.NonHostManned, Vector3.Zero, new Vector3(0, 1650, 0),
                            BurstDataManager.L_ShipSpawn,
                            DrawUtil.TargetReticleGreen, 1f, true, 1f, 0, 1, 0, 1, 1,
                            SBType.Ability,
                            null, false))
                })));

            // Three seconds after the first "wave" spawn, the diners' threat chat plays; the
            // trigger counts spawn events named "wave" with a threshold of 1.
            sec.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 1),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("So you think you can just bust up a line at a restaurant waltz away?", Personas.AngryDiner),
                    new CydeTia.GUI.DialogueSystem.Chat("We're gonna send you back to mother in a cardboard box.", Personas.AngryDiner)
                })) { TriggerDelay = 3 });

            // A second event named "order", reached only on the violent route. It is armed by the
            // wave spawn and fires once TKill reports no non-host manned ship left. Both
            // definitions share the name, so TEventF("order") below follows whichever one fires,
            // and the rest of the mission is common to both routes.
            sec.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 1),
                new AEvent(new[]
                {
                    new GEvent("order", 0, 1, new TKill(ETargets.NonHostManned, 0))
                })));

            // Common path: three seconds after "order", the task and music switch and the fly-thru
            // circle is armed as "placeOrder". It has radius 100 at (972, 1145), about 40 units
            // from where the mohmil patron spawned at (955, 1110).
            sec.Add(new GEvent(null, 0, 1, new TEventF("order"),
                new ATask("Use the Skwell Burger fly-thru."),
                new AMusic(new[] { "nightOrDay" }),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Alright, now let's get a pickle dog to replace some of those electrolytes you just sweated out.")
                }),
                new AEvent(new[]
                {
                    new GEvent("placeOrder", 0, 1,
                        new TBCircle(100, new Vector2(972, 1145), ETargets.Host, 1, true, true, false))
                })) { TriggerDelay = 3 });

            // The attendant's greeting plays on "placeOrder" whichever route led here.
            sec.Add(new GEvent(null, 0, 1, new TEventF("placeOrder"),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Welcome to Skwell Burger. How can we fill your stomach today?", Personas.SBAttendant)
                })));

            // This apology is tied to "attack" and "placeOrder" together, with no cancel trigger.
            // Its first TSynch argument is float.MaxValue instead of the 1 used by the other
            // TSynch triggers in this file.
            sec.Add(new GEvent(null, 0, 1,
                new TSynch(float.MaxValue, null, new EventTrigger[] { new TEventF("attack"), new TEventF("placeOrder") }),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Sorry about your patrons...", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("Don't worry, they had already paid their tab.", Personas.SBAttendant),
                    new CydeTia.GUI.DialogueSystem.Chat("Now, how can I help you?", Personas.SBAttendant)
                })));

            // The chat named "ordered" is the signal for leaving: the exit strip, the delayed
            // comment, the "patient" bonus and, through "patient", the patrons' exit removal all
            // wait on it.
            sec.Add(new GEvent(null, 0, 1, new TEventF("placeOrder"),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("I just have a question.", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("I'd be happy answer any menu-related questions.", Personas.SBAttendant),
                    new CydeTia.GUI.DialogueSystem.Chat("Where can I ask a non-menu related question?", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("You may try our corporate office in Starlagmite City. It's not far from here. I will give you the coordinates.", Personas.SBAttendant),
                    new CydeTia.GUI.DialogueSystem.Chat("OK, thanks.", Personas.You)
                }) { Name = "ordered" }));

            // After "ordered", ABound is given null where the opening event gave it the grid
            // rectangle. The "exit" strip is also armed: a band starting at (Boundaries.Right, 0),
            // running along +y for Boundaries.Size.Y with width 125, which the host must cross.
            sec.Add(new GEvent(null, 0, 1, new TChatF("ordered"),
                new ATask("Head to waypoint."),
                new ABound(null, 0, 0),
                new AEvent(new[]
                {
                    new GEvent("exit", 0, 1,
                        new TBRect(new Vector2(Boundaries.Right, 0), Vector2.UnitY, Boundaries.Size.Y, 125, ETargets.Host, 1, true, true))
                })));

            // This comment plays two seconds after "ordered", overlapping the walk to the exit.
            sec.Add(new GEvent(null, 0, 1, new TChatF("ordered"),
                new AComment(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("I can't help but notice that we didn't order any food."),
                    new CydeTia.GUI.DialogueSystem.Chat("Suddenly digesting a pickle is not fun for me.", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("Selfish.")
                })) { TriggerDelay = 2 });

            // The patron's scream on "attack" is named "ahh" so that the reply nested under
            // "hamburger" can wait on it with TChatF.
            sec.Add(new GEvent(null, 0, 1, new TEventF("attack"),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Ahh!", Personas.Patron)
                }) { Name = "ahh" }));

            // This is armed by "patient" only. Patrons leave through the same right-edge strip the
            // host uses for "exit", and RemoveEntity3 runs for each one that crosses it. In the
            // violent route this never happens.
            sec.Add(new GEvent(null, 0, 1, new TEventF("patient"),
                new AEvent(new[]
                {
                    new GEvent(null, 0, 1,
                        new TBRect(new Vector2(Boundaries.Right, 0), Vector2.UnitY, Boundaries.Size.Y, 125, ETargets.NonHostManned, 1, false, true),
                        new AParticleBurst(ETargets.NonHostManned, Vector3.Zero, new Vector3(0, 1650, 0),
                            BurstDataManager.L_ShipSpawn,
                            DrawUtil.TargetReticleGreen, 1f, true, 1f, 0, 1, 0, 1, 1,
                            SBType.Ability,
                            null, false),
                        new ATGen(ETargets.NonHostManned, RemoveEntity3, false))
                })));

            // Half a second after the host crosses the exit strip, the mission ends for
            // FriendlyFaction. The shop at the end of this block uses the same trigger.
            sec.Add(new GEvent(null, 0, 1, new TEventF("exit"),
                new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 0.5f });

            // Loss three seconds after the host's lives are depleted. Every mission below repeats
            // this event unchanged.
            sec.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1),
                new AMissionFailure(
                reason: "K.I.A",
                tips: new string[0])
                ) { TriggerDelay = 3 });

            // Dine and Bash is armed only on "attack", so it can only be earned on the violent
            // route. It pays 1750 plex when TKill finds no non-host manned ship left, the same
            // condition that drives the violent "order".
            sec.Add(new GEvent(null, 0, 1, new TEventF("attack"),
                new AEvent(new[]
                {
                    new GEvent(null, 0, 1, new TKill(ETargets.NonHostManned, 0),
                        new ABonusPlex(
                        recipients: ETargets.Host,
                         name: "Dine and Bash",
                         plex: 1750,
                         description: "Defeat all angry diners and patrons."))
                })));

            // "patient" fires when "ordered" finishes, provided "attack" never fired. Besides
            // paying 750 plex, its name arms the exit-strip event that removes the patrons.
            sec.Add(new GEvent("patient", 0, 1,
                new TSynch(1, new TEventF("attack"), new EventTrigger[] { new TChatF("ordered") }),
                new ABonusPlex(
                recipients: ETargets.Host,
                 name: "Patient Patron",
                 plex: 750,
                 description: "Wait in line.")));

            // The random shop is tied to "exit", the same trigger that ends the mission.
            AddRandomShop(Events, ETargets.Host, new TEventF("exit"), equip, hulls);

            #endregion

            #region Corporate Conundrum - 2

            // headquarters is shared by two missions: Corporate Conundrum centres its 250-radius
            // "arrive" circle on it, and Best Rings spawns the player there. Moving it moves both.
            Vector2 headquarters = new Vector2(11645, 4705);

            // The 15 x 5 grid is also used by Best Rings and Vegamite, and all three missions pass
            // it to CreateSkwellBurgerHQ.
            columns = 15;
            rows = 5;

            // BGTypeOffset = 1 is set here and in Best Rings and Vegamite, but not in Diner's
            // Dilemma or Donuts to Drones.
            CorporateConundrum = new Mission("Corporate Conundrum", 0, 0, Level.CreateBounds(columns, rows),
            FactionType.CIR, null, 250, true, false, false, null, true, Rank2E,
            HullSelectType.Free, null, null, null, false, false, Alignment.Center, 1)
            { BGTypeOffset = 1 };
            // Re-read right after the new Mission, as in the first block; the events below go
            // through this value of Events.
            sec = Events;

            // The player starts at Boundaries.Left with y = 0.
            sec.Add(new GEvent(null,
                new ASpawnLocalPlayer(
                    new Vector2(x: Boundaries.Left, y: 0),
                    FriendlyFaction, 1, 0f, 1f, true
                    )
            ));

            // CinLock and F_Hard are applied for float.MaxValue along with S_ActIIBuff, so they
            // have no timed end. CorporateIntroFinished, run when the intro camera finishes, is
            // what is meant to release the host.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new ABuff(ETargets.Host, float.MaxValue, new Buff[] { BuffManager.S_ActIIBuff,
                BuffManager.State_CinLock, BuffManager.F_Hard }),
                new AGen(FocusLocalShip6, false)
                ));

            // Builds the HQ area for this 15 x 5 grid at time 0. ETargets.SevenRLeft and
            // SkwellBurgerLeft, used as spawn anchors next, are the two sides of the fight.
            CreateSkwellBurgerHQ(sec, new TTime(0), columns, rows);

            // Opening fight: an enemy "wave" spawns at SevenRLeft and a friendly "escort" of
            // Grappler-archetype ships at SkwellBurgerLeft. The spawn-event names "wave" and
            // "escort" are what TSpawnEvent and the Wave and Escort targets below refer to.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new ASpawnProceduralEntity("wave", ETargets.SevenRLeft, Vector2.Zero,
                    EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 2, 125f, 0f, 5, 5, null, nonSpook),
                new ASpawnProceduralEntity("escort", ETargets.SkwellBurgerLeft, Vector2.Zero,
                    FriendlyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 2, 0f, 0f, 4, 4, null, new Archetype[] { Archetype.Grappler })
                ));

            // NameSolicitor runs on ETargets.Wave when a "wave" spawn event is seen; the respawned
            // waves from "7rSpawn" carry the same name.
            sec.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1),
                new ATGen(ETargets.Wave, NameSolicitor, false)));

            // NameSkwellBurgerRep runs on ETargets.Escort when an "escort" spawn event is seen,
            // including the "skwellSpawn" replacements.
            sec.Add(new GEvent(null, 0, 0, new TSpawnEvent("escort", 1),
                new ATGen(ETargets.Escort, NameSkwellBurgerRep, false)));

            // Once the host damages a solicitor, its priority is adjusted to 3, against the 999
            // used in the diner fight.
            sec.Add(new GEvent(null, 0, 1, new TDamage(ETargets.Host, ETargets.Wave, null, 1, true),
                new APriorityAdjust(ETargets.Host, 3, 3, true)));

            // Two seconds in, the camera moves to the escort. The move is named "intro", and the
            // TCameraArrive and TCameraFinish triggers below key on that name.
            sec.Add(new GEvent(null, 0, 1, new TTime(2),
                new ACameraMove(ETargets.Escort, 5, 2, 1800, 2, "intro", true)));

            // The intro chat plays 3.5 s after the camera arrives and is also named "intro". In
            // this mission only the camera triggers use that name.
            sec.Add(new GEvent(null, 0, 1, new TCameraArrive("intro"),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("This is a great opportunity to ingratiate ourselves to the Skwell!"),
                    new CydeTia.GUI.DialogueSystem.Chat("Who're they fighting?", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("They appear to be \"solicitors\" from the R-Corps, a rival chain of hyper-food restaurants.")
                }) { Name = "intro" }) { TriggerDelay = 3.5f });

            // When the intro camera move completes, the host's start debuffs are cleared through
            // CorporateIntroFinished, and the task and music begin.
            sec.Add(new GEvent(null, 0, 1, new TCameraFinish("intro"),
                new ATGen(ETargets.Host, CorporateIntroFinished, false),
                new ATask("Help Skwell fight off R-Corps Solicitors."),
                new AMusic(new[] { "spaceCity" })));

            // Friendly factions get a patrol loop built from four points on a 750-radius circle
            // about Vector2.Zero, with AttachTo set to SkwellBurgerLeft.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new APath(FFactions, 0.75f, 0.5f, 250, true,
                    MathUtil.CreatePointsOnCircle(Vector2.Zero, 750, 4, 1))
                { AttachTo = ETargets.SkwellBurgerLeft }));

            // "7rSpawn" sends a new solicitor wave one second after ETargets.Wave is wiped, with
            // NumSpawnDelta = 1 on the spawn action. Its name is also what arms the "win" check
            // further down.
            sec.Add(new GEvent("7rSpawn", 0, 4, new TKill(ETargets.Wave, 0),
                new ASpawnProceduralEntity("wave", ETargets.SevenRLeft, Vector2.Zero,
                    EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 3, 125f, 0f, 5, 5, null, nonSpook)
                { NumSpawnDelta = 1 })
                { TriggerDelay = 1 });

            // "skwellSpawn" likewise sends a new escort one second after the escort is wiped. Its
            // firing is what arms the "lose" check.
            sec.Add(new GEvent("skwellSpawn", 0, 8, new TKill(ETargets.Escort, 0),
                new ASpawnProceduralEntity("escort", ETargets.SkwellBurgerLeft, Vector2.Zero,
                    FriendlyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 2, 0f, 0f, 4, 4, null, new Archetype[] { Archetype.Grappler }))
                { TriggerDelay = 1 });

            sec.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1),
                new AMissionFailure(
                reason: "K.I.A",
                tips: new string[0])
                ) { TriggerDelay = 3 });

            // "lose" is armed only after the escort has been wiped once and replaced, so the loss
            // of the opening escort alone does not end the mission.
            sec.Add(new GEvent(null, 0, 1, new TEventF("skwellSpawn"),
                new AEvent(new[]
                {
                    new GEvent("lose", 0, 1, new TKill(ETargets.Escort, 0))
                })));

            // Failure three seconds after "lose".
            sec.Add(new GEvent(null, 0, 1, new TEventF("lose"),
                new AMissionFailure(
                    reason: "Failed to protect Skwell.",
                    tips: new string[0])
                ) { TriggerDelay = 3 });

            // "win" is armed by "7rSpawn", so wiping the opening wave alone never wins. It fires
            // when ETargets.Wave is empty again, unless "lose" fired first as its cancel trigger.
            // It also makes the escort invulnerable for float.MaxValue so the ending scene cannot
            // lose them.
            sec.Add(new GEvent(null, 0, 1, new TEventF("7rSpawn"),
                new AEvent(new[]
                {
                    new GEvent("win", 0, 1,
                        new TSynch(1, new TEventF("lose"), new EventTrigger[] { new TKill(ETargets.Wave, 0) }),
                        new ABuff(ETargets.Escort, float.MaxValue, new Buff[] { BuffManager.E_Invulnerability }))
                })));

            // Three seconds after "win", the camera swings to the escort in a move named "win",
            // and NameEscortKewbwich runs. The escort is then held for 4 seconds by F_Medium and
            // CinLock during the talk.
            sec.Add(new GEvent(null, 0, 1, new TEventF("win"),
                new ACameraMove(ETargets.Escort, 2, 2, 750, 2, "win", true),
                new AGen(NameEscortKewbwich, false),
                new ABuff(ETargets.Escort, 4, new Buff[] { BuffManager.F_Medium, BuffManager.State_CinLock }))
                { TriggerDelay = 3 });

            // The thank-you chat plays one second after the "win" camera move arrives. Its name
            // "win" is what the next event's TChatF waits on.
            sec.Add(new GEvent(null, 0, 1, new TCameraArrive("win"),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Thanks for the help, friend. How can we repay you?", Personas.Kewbwich),
                    new CydeTia.GUI.DialogueSystem.Chat("Glad you should ask. With information, please. I'm searching for a man named Solipso.", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("Hmm, yes. I believe my bud, Skali, can help you with that.", Personas.Kewbwich),
                    new CydeTia.GUI.DialogueSystem.Chat("Bud?", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("In Skwell terms, that's like a sibling-child."),
                    new CydeTia.GUI.DialogueSystem.Chat("He's the CEO of Skwell Burger. You'll find him at our corporate headquarters. I'll tell him to expect you.", Personas.Kewbwich)
                }) { Name = "win" }) { TriggerDelay = 1 });

            // The arrival circle has radius 250 and is centred on headquarters. Entering it locks
            // the host with F_Medium and CinLock for float.MaxValue before the receptionist's
            // chat.
            sec.Add(new GEvent(null, 0, 1, new TChatF("win"),
                new ATask("Head to Skwell Burger Corporate HQ"),
                new AMusic(new[] { "distantOrbit" }),
                new AEvent(new[]
                {
                    new GEvent("arrive", 0, 1,
                        new TBCircle(250, headquarters, ETargets.Host, 1, true, true, false),
                        new ABuff(ETargets.Host, float.MaxValue, new Buff[] { BuffManager.F_Medium, BuffManager.State_CinLock }))
                })));

            // The "end" chat plays two seconds after arrival; its finish drives both the mission
            // end and the shop.
            sec.Add(new GEvent(null, 0, 1, new TEventF("arrive"),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Welcome to Skwell Burger Unlimited. It's a pleasure to assist you today.", Personas.Receptionist),
                    new CydeTia.GUI.DialogueSystem.Chat("Here to see Skali. Kewbwich sent me...", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("One moment please.", Personas.Receptionist),
                    new CydeTia.GUI.DialogueSystem.Chat("...", Personas.Receptionist),
                    new CydeTia.GUI.DialogueSystem.Chat("Apologies for the delay. My bud told me all about you.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("You seek Solipso; regretfully, that is no easy matter.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("He approached me to enlist the aid of another bud of mine.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("I can tell you that this bud is a Sage.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("Prove to me that you are not working for the Consortium, and I will share more details.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("And how do I prove that?", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("The CIR control this city, and they claim to preserve order, but they care little for financial matters.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("They won't help us resolve our dispute with the R-Corporation, but perhaps you can...", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("Guess it was too much to hope that he'd need a taste-tester.")
                }) { Name = "end" }) { TriggerDelay = 2 });

            sec.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });

            // Upper Management Material uses a 240-second timer as the cancel trigger, so "win"
            // must come before that timer runs out for the 2500 plex to pay.
            sec.Add(new GEvent(null, 0, 1,
                new TSynch(1, new TTime(240), new EventTrigger[] { new TEventF("win") }),
                new ABonusPlex(
                recipients: ETargets.Host,
                 name: "Upper Management Material",
                 plex: 2500,
                 description: "Defeat all R-Corp Solicitors in under 240 seconds.")));

            // Skwell Savior is cancelled by TKill on ETargets.Escort with a count of 10.
            // Replacements from "skwellSpawn" are also "escort" spawns under the same target.
            sec.Add(new GEvent(null, 0, 1,
                new TSynch(1, new TKill(ETargets.Escort, 10), new EventTrigger[] { new TEventF("win") }),
                new ABonusPlex(
                recipients: ETargets.Host,
                 name: "Skwell Savior",
                 plex: 1000,
                 description: "Defeat all R-Corp Solicitors before 10 Skwellachi are defeated.")));

            // The shop follows TChatF("end"), the same trigger as the mission end.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), equip, hulls);

            #endregion

            #region Best Rings in the Rings - 3

            // Same 15 x 5 grid as Corporate Conundrum, set again before the new Mission.
            columns = 15;
            rows = 5;

            BestRings = new Mission("Best Rings in the Rings", 0, 0, Level.CreateBounds(columns, rows),
            FactionType.CIR, null, 250, true, false, false, null, true, Rank2E,
            HullSelectType.Free, null, null, null, false, false, Alignment.Center, 1)
            { BGTypeOffset = 1 };
            sec = Events;

            // The player spawns at headquarters, the point where the previous mission's arrival
            // circle was centred.
            sec.Add(new GEvent(null,
                new ASpawnLocalPlayer(
                    headquarters,
                    FriendlyFaction, 1, 2f, 1f, true
                    )
            ));

            // Here CinLock lasts only 4 seconds while S_ActIIBuff is float.MaxValue, so no
            // callback is needed to release the host.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new ABuff(ETargets.Host, float.MaxValue, new Buff[] { BuffManager.S_ActIIBuff }),
                new ABuff(ETargets.Host, 4, new Buff[] { BuffManager.State_CinLock }),
                new AGen(FocusLocalShip7, false)
                ));

            // Same HQ build as Corporate Conundrum, for the same grid.
            CreateSkwellBurgerHQ(sec, new TTime(0), columns, rows);

            // A carrier action loads its faction's carrier hull as it is built; this CIR one ("xxx"
            // never fires) loads the Sleek hull that CarrierRecentlySpawned compares with beside
            // the transports' Heavy one.
            sec.Add(new GEvent(null, 0, 1, new TEventF("xxx"),
                new ASpawnCarrier(Vector2.Zero, 0, FactionType.CIR, 1, "carrier", null, false, true, 1)));

            // preIntro plays three seconds in; its finish offers the branching choice.
            sec.Add(new GEvent(null, 0, 1, new TTime(3),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Before I further your involvement in this Burger War, I think I owe you an explanation.", Personas.Skali)
                }) { Name = "preIntro" }));

            // The two option strings are the same ones the TChatOption triggers below wait on;
            // changing one side without the other would leave a branch that never fires.
            sec.Add(new GEvent(null, 0, 1, new TChatF("preIntro"),
                new AChatOption(new[] { "Go on.", "Skip it." })));

            // The long backstory branch for "Go on.".
            sec.Add(new GEvent(null, 0, 1, new TChatOption("Go on."),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("The Fourth Ring is 6r territory, but we own the exclusive rights to burger diners in the Fifth Ring.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("When the R-Corps brought their 7r donut franchise into our Ring, we didn't complain; they weren't direct competition.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("That was until they rolled out the Glazed Burger.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("As the name implies, it's a ring-shaped burger patty between a glazed donut bun, cheese and bacon optional but recommended.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("It's been wildly successful, partially because of the donut, but it's the onion ring that puts it over the top.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("I normally don't have the organelles for Solarian hyper-food, but this thing's scandalous!", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("They import it from their 6r stores, which claim to have the best rings in The Rings.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("I must concede: they're not lying.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("Why don't you just copy their onion rings?", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("They're encrypted.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("...", Personas.You)
                })));

            // The one-line branch for "Skip it.".
            sec.Add(new GEvent(null, 0, 1, new TChatOption("Skip it."),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("As a CEO of a hyper-food chain, I can appreciate speed.", Personas.Skali)
                })));

            // This GEvent form takes the action first and the trigger array last. It is tied to
            // both chat options; only one option is chosen, so the "intro" briefing follows either
            // branch.
            sec.Add(new GEvent(null, 1, 1,
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Destroy the R-Corps transports coming from 6r before they reach the 7r stores.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("They're loaded with those precious onion rings that make the glazed burger so irresistible!", Personas.Skali)
                }) { Name = "intro" },
                new EventTrigger[] { new TChatOption("Go on."), new TChatOption("Skip it.") }));

            // The task appears when the briefing finishes; the same TChatF("intro") also spawns
            // the first transport.
            sec.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new ATask("Prevent R-Corp transports from delivering onion rings.")));

            // On a carrier spawn, the camera goes to ETargets.CarrierRecentlySpawned in a move
            // named "carrier", and the host is locked for 3 seconds.
            sec.Add(new GEvent(null, 0, 1, new TSpawn(ETargets.AllCarriers, 1),
                new ACameraMove(ETargets.CarrierRecentlySpawned, 2, 2, 1800, 2, "carrier", true),
                new ABuff(ETargets.Host, 3, new Buff[] { BuffManager.State_CinLock, BuffManager.F_Medium })));

            sec.Add(new GEvent(null, 0, 1, new TCameraArrive("carrier"),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("There's the first transport!")
                }) { Name = "carrier" }) { TriggerDelay = 1 });

            // The music changes once the "There's the first transport!" chat ends.
            sec.Add(new GEvent(null, 0, 1, new TChatF("carrier"),
                new AMusic(new[] { "stareater" })));

            // The R-Corps transports are Runners carriers, this mission's EnemyFaction, as
            // RunnerCarrierStructures and the ending's ETargets.Runners take them. "cSpawn"
            // creates the first carrier after "intro". The second APath
            // with a single far waypoint is attached to the carrier and named "1". ASetPath then
            // puts the carrier on it. The inner "triggerNext" watches that carrier crossing the
            // line at Bottom + 3750.
            sec.Add(new GEvent("cSpawn", 0, 1, new TChatF("intro"),
                new ASpawnCarrier(Level.GetGridCenter(Boundaries, 10, 0) + new Vector2(625, 1250), (float)Math.PI / 2,
                    FactionType.Runners, 1, "carrier", null, false, true, 1),
                new ASpawnProceduralEntity("escort", ETargets.CarrierRecentlySpawned, new Vector2(0, 2000),
                    EnemyFaction, true, 1, 2f, 1f, 0.5f, 0f, 0f, 1f, 3, 500f, 0f, 5, 5, null, nonSpook),
                new APath(EFactions, 5, 0, 250, true,
                    MathUtil.CreatePointsOnCircle(Vector2.Zero, 500, 4, 1))
                { AttachTo = ETargets.CarrierRecentlySpawned },
                new APath(EFactions, 100000000, 0.5f, 1, true,
                    new Vector2[] { new Vector2(0, -1250) })
                { AttachTo = ETargets.CarrierRecentlySpawned, Name = "1" },
                new ASetPath(ETargets.CarrierRecentlySpawned, "1"),
                new AEvent(new[]
                {
                    new GEvent("triggerNext", 0, 1,
                        new TBRect(new Vector2(0, Boundaries.Bottom + 3750), Vector2.UnitX, Boundaries.Size.X, 1, ETargets.CarrierRecentlySpawned, 1, false, true))
                })) { TriggerDelay = 3 });

            // A carrier spawn arms "nextCarrier", which waits on a carrier kill and on
            // "triggerNext" (the current transport crossing the far line) and runs three seconds
            // later. Its action is ANull, because its only job is to be a named signal for
            // "spawns" and the comments.
            sec.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.AllCarriers, 1),
                new AEvent(new[]
                {
                    new GEvent("nextCarrier", 1, 1, new ANull(),
                        new EventTrigger[] { new TKill(ETargets.AllCarriers, 1), new TEventF("triggerNext") })
                    { TriggerDelay = 3 }
                })));

            // "spawns" holds two APacks with NumActionsPerTrigger = 1, so each "nextCarrier" runs
            // one pack in order. Transport 2 appears at grid column 7 with offset (-625, 2500) and
            // path "2"; transport 3 appears at column 4 with offset (625, 2500) and path "3". Only
            // the first pack arms another "triggerNext". The first transport, from "cSpawn", used
            // column 10 with offset (625, 1250).
            sec.Add(new GEvent("spawns", 0, 1, new TEventF("nextCarrier"),
                new APack(new EventAction[]
                {
                    new ASpawnCarrier(Level.GetGridCenter(Boundaries, 7, 0) + new Vector2(-625, 2500), (float)Math.PI / 2,
                        FactionType.Runners, 1, "carrier", null, false, true, 1),
                    new ASpawnProceduralEntity("escort", ETargets.CarrierRecentlySpawned, new Vector2(0, 2000),
                        EnemyFaction, true, 1, 2f, 1f, 0.5f, 0f, 0f, 1f, 3, 500f, 0f, 5, 5, null, nonSpook),
                    new APath(EFactions, 5, 0, 250, true,
                        MathUtil.CreatePointsOnCircle(Vector2.Zero, 500, 4, 1))
                    { AttachTo = ETargets.CarrierRecentlySpawned },
                    new APath(EFactions, 100000000, 0.5f, 1, true,
                        new Vector2[] { new Vector2(0, -1250) })
                    { AttachTo = ETargets.CarrierRecentlySpawned, Name = "2" },
                    new ASetPath(ETargets.CarrierRecentlySpawned, "2"),
                    new AEvent(new[]
                    {
                        new GEvent("triggerNext", 0, 1,
                            new TBRect(new Vector2(0, Boundaries.Bottom + 3750), Vector2.UnitX, Boundaries.Size.X, 1, ETargets.CarrierRecentlySpawned, 1, false, true))
                    })
                }),
                new APack(new EventAction[]
                {
                    new ASpawnCarrier(Level.GetGridCenter(Boundaries, 4, 0) + new Vector2(625, 2500), (float)Math.PI / 2,
                        FactionType.Runners, 1, "carrier", null, false, true, 1),
                    new ASpawnProceduralEntity("escort", ETargets.CarrierRecentlySpawned, new Vector2(0, 2000),
                        EnemyFaction, true, 1, 2f, 1f, 0.5f, 0f, 0f, 1f, 3, 500f, 0f, 5, 5, null, nonSpook),
                    new APath(EFactions, 5, 0, 250, true,
                        MathUtil.CreatePointsOnCircle(Vector2.Zero, 500, 4, 1))
                    { AttachTo = ETargets.CarrierRecentlySpawned },
                    new APath(EFactions, 100000000, 0.5f, 1, true,
                        new Vector2[] { new Vector2(0, -1250) })
                    { AttachTo = ETargets.CarrierRecentlySpawned, Name = "3" },
                    new ASetPath(ETargets.CarrierRecentlySpawned, "3")
                })) { NumActionsPerTrigger = 1 });

            // On a carrier spawn, the waypointArrive cue plays and the new carrier gets
            // V_AssistCommandLine for float.MaxValue, with the host set as the buff's Owner.
            sec.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.AllCarriers, 1),
                new ACue(SBType.Ability, "waypointArrive"),
                new ABuff(ETargets.CarrierRecentlySpawned, float.MaxValue, new Buff[] { BuffManager.V_AssistCommandLine })
                { Owner = ETargets.Host }));

            // Uses the same one-action-per-trigger pattern as "spawns": the first "nextCarrier"
            // plays "Here comes another!" and the second plays the third-transport comment, each
            // two seconds after its trigger.
            sec.Add(new GEvent(null, 0, 1, new TEventF("nextCarrier"),
                new AComment(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Here comes another!")
                }),
                new AComment(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("The third transport is incoming!")
                })) { NumActionsPerTrigger = 1, TriggerDelay = 2 });

            // This banter plays three seconds after the first carrier camera move finishes.
            sec.Add(new GEvent(null, 0, 1, new TCameraFinish("carrier"),
                new AComment(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Why would an onion ring truck be armed with turrets?", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("You realize that you're asking this as we're attacking one, right?"),
                    new CydeTia.GUI.DialogueSystem.Chat("Good point.", Personas.You)
                })) { TriggerDelay = 3 });

            // Same K.I.A loss as the other missions.
            sec.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1),
                new AMissionFailure(
                reason: "K.I.A",
                tips: new string[0])
                ) { TriggerDelay = 3 });

            // The loss line sits at Bottom + 1250, 2500 units from the "triggerNext" line at
            // Bottom + 3750. It watches ETargets.RunnerCarrierStructures rather than only the
            // newest carrier, so any runner carrier structure reaching it fails the mission at
            // once.
            sec.Add(new GEvent(null, 0, 1,
                new TBRect(new Vector2(0, Boundaries.Bottom + 1250), Vector2.UnitX, Boundaries.Size.X, 1, ETargets.RunnerCarrierStructures, 1, false, true),
                new AMissionFailure(
                reason: "Transport managed to deliver onion rings.",
                tips: new string[0])));

            // The end chat is armed only after "spawns" fires. It plays six seconds after TKill
            // finds no ETargets.Runners left.
            sec.Add(new GEvent(null, 0, 1, new TEventF("spawns"),
                new AEvent(new[]
                {
                    new GEvent(null, 0, 1, new TKill(ETargets.Runners, 0),
                        new AChat(new[]
                        {
                            new CydeTia.GUI.DialogueSystem.Chat("All this talk about glazed burgers has given me a hankering for one."),
                            new CydeTia.GUI.DialogueSystem.Chat("Yeah, but thanks to us they won't have any onion rings in them.", Personas.You),
                            new CydeTia.GUI.DialogueSystem.Chat("They might have some left, but I doubt they'd serve us..."),
                            new CydeTia.GUI.DialogueSystem.Chat("... Solipso owes us a glazed burger.")
                        }) { Name = "end" })
                    { TriggerDelay = 6 }
                })));

            // The mission ends one second after the "end" chat.
            sec.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });

            // Nonion Rings: the 240-second timer is the cancel trigger, so "end" must finish
            // before it for the 750 plex.
            sec.Add(new GEvent(null, 0, 1,
                new TSynch(1, new TTime(240), new EventTrigger[] { new TChatF("end") }),
                new ABonusPlex(
                recipients: ETargets.Host,
                 name: "Nonion Rings",
                 plex: 750,
                 description: "Complete mission in under 240 seconds.")));

            // The shop follows the "end" chat.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), equip, hulls);

            #endregion

            #region Donuts to Drones - 4

            // A single row of five columns, narrower than the other missions.
            columns = 5;
            rows = 1;

            // HullSelectType.None and Rank1E: the ship is fixed by the ASpawnLocalPlayer below
            // instead of being chosen.
            DonutsToDrones = new Mission("Donuts to Drones", 0, 0, Level.CreateBounds(columns, rows),
            FactionType.CIR, null, 250, true, false, false, null, true, Rank1E,
            HullSelectType.None, null, null, null, false, false, Alignment.Center, 1);
            sec = Events;

            // The player spawns 1650 units right of Boundaries.Left in A_Bulldog, labelled
            // "Skwell" through HullManager.DH. It is the same A_Bulldog that Vegamite grants
            // through ABonusHull at its end.
            sec.Add(new GEvent(null,
                new ASpawnLocalPlayer(
                    new Vector2(x: Boundaries.Left + 1650 , y: 0),
                    FriendlyFaction, 1, 20f, 1f, true, HullManager.DH(HullManager.A_Bulldog, "Skwell"), 0
                    )
            ));

            // E_FlyingFortress appears three times in the host's float.MaxValue buff array.
            // CinLock lasts only 3 seconds, and the bound again covers grid columns 0 to columns −
            // 1.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new ABuff(ETargets.Host, float.MaxValue, new Buff[] {
                BuffManager.S_ActIIBuff, BuffManager.E_FlyingFortress,
                BuffManager.E_FlyingFortress, BuffManager.E_FlyingFortress }),
                new ABuff(ETargets.Host, 3, new Buff[] { BuffManager.State_CinLock }),
                new AGen(FocusLocalShip8, false),
                new ABound(Level.GetGridRect(Boundaries, 0, (ushort)(columns - 1), 0, rows), 0, 0)
                ));

            // The relay is a FriendlyFaction scanner outpost at Boundaries.Left + 1250, rotated
            // π/4 (45°). The loss event and the Clean Signal bonus watch
            // ETargets.CIROutpostStructures.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new ASpawnOutpost(new Vector2(Boundaries.Left + 1250, 0), (float)Math.PI / 4,
                    FriendlyFaction, 1, true, UtilityStructureType.Scanner, false, false)));

            // Two CIR trenches run in −x from Boundaries.Right + 5000 at y = −500 and y = +500,
            // each Size.X + 2500 long. With Size.X as the span from Left to Right, they reach
            // Right + 5000 − Size.X − 2500 = Left + 2500. Their pieces are locked for
            // float.MaxValue, and RemoveEntity4 runs on ETargets.TrenchStart.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                    new ACreateTrenchRun(new Vector2(Boundaries.Right + 5000,    -500), -Vector2.UnitX, Boundaries.Size.X+2500 , 1, 5, 4.5f, FactionType.CIR),
                    new ACreateTrenchRun(new Vector2(Boundaries.Right + 5000, +500), -Vector2.UnitX, Boundaries.Size.X+2500 , 1, 5, 4.5f, FactionType.CIR),
                    new ABuff(ETargets.TrenchPiece, float.MaxValue, new Buff[] { BuffManager.State_CinLock }),
                    new ATGen(ETargets.TrenchStart, RemoveEntity4, false)
                    ));

            // The briefing starts three seconds in and is named "intro"; three events below wait
            // on its finish.
            sec.Add(new GEvent(null, 0, 1, new TTime(3),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("R-Corps has switched their manifestors from producing burgers and donuts to drones.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("They can do that?", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("You can make anything out of plex with the right blueprint.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("The only thing R-Corps doesn't make out of plex are their devilish onion rings.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("All they had to do was move their machines from the kitchen to a hangar.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("But we're not about to let ourselves be overrun by their food-turned-fighters!", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("Unfortunately, this is one time in which quality doesn't pay.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("Our food is produced naturally, so we don't have nearly as many manifestors.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("But we have you. Every machine we had stamping out sporks will be set to make turrets and placed at your service.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("This gemini relay is responsible for sending our advertisements to a large section of the universe, we can not allow it to fall.", Personas.Skali)
                }) { Name = "intro" }
                ));

            sec.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new ATask("Defend Skwell Burger advertisement relay.")));

            // "start" is a TTime of NetMatchStartTime seconds, labelled "Drones Incoming...",
            // armed once "intro" finishes.
            sec.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new AEvent(new[]
                {
                    new GEvent("start", 0, 1, new TTime(NetMatchStartTime, "Drones Incoming..."))
                })));

            sec.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new AComment(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Seems like they are coming through both trenches..."),
                    new CydeTia.GUI.DialogueSystem.Chat("If they hold their current heading, the drones in the southern trench will arrive first.")
                })) { TriggerDelay = 3 });

            // The music starts with the first drones.
            sec.Add(new GEvent(null, 0, 1, new TEventF("start"),
                new AMusic(new[] { "originsUnknown" })));

            // Eight staggered spawners are armed on "start", alternating between the two trench
            // mouths.
            for (int i = 0, max = 8; i < max; i++)
            {
                // wait is a float, so wait / max below is float division: 6 / 8 = 0.75, not 0.
                float wait = 6;
                // Both mouths lie at Boundaries.Right + 1250, inside the trenches that start at
                // Right + 5000, at the trenches' y of +500 and −500.
                Vector2[] trenchStarts = {
                                             new Vector2(Boundaries.Right + 1250, 500),
                                             new Vector2(Boundaries.Right + 1250, -500),
                                         };

                // max2 = 6 × 3 + 0.75 = 18.75, so the delays are 0, 18.75, 37.5, … up to 7 × 18.75
                // = 131.25 seconds after "start".
                float max2 = (wait * 3 + wait / max);
                // Each iteration arms, after i × 18.75 s, a spawner on a 6-second timer at
                // trenchStarts[i % 2]: y = +500 for even i, −500 for odd i. It has "stop" as its
                // cancel trigger. MaxEntityClamp = 40 is set on every spawn action.
                sec.Add(new GEvent(null, 0, 1, new TEventF("start"),
                    new AEvent(new[]
                    {
                        new GEvent(null, 0, 0,
                            new TSynch(1, new TEventF("stop"), new EventTrigger[] { new TTime(wait) }),
                            new ASpawnProceduralEntity("wave", null, trenchStarts[i % trenchStarts.Length],
                                EnemyFaction, true, 1, 2f, 1f, 0.65f, 1f, 1f, 1f, 1, 0f, 0f, 1, 1, null, nonSpook)
                            {
                                MaxEntityClamp = 40
                            })
                    })) { TriggerDelay = i * max2 });
            }

            // PrepareDrone runs on ETargets.WaveRecentlySpawned, and the new drone is locked for
            // 0.5 seconds.
            sec.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1),
                new ATGen(ETargets.WaveRecentlySpawned, PrepareDrone, false),
                new ABuff(ETargets.WaveRecentlySpawned, 0.5f, new Buff[] { BuffManager.State_CinLock })
                ));

            // "stop" fires after 160 kills on ETargets.Wave. It cancels the loop's spawners and
            // arms the end check.
            sec.Add(new GEvent("stop", 0, 1, new TKill(ETargets.Wave, 160)));

            // After "stop", the "end" chat plays five seconds after no manned runners are left.
            sec.Add(new GEvent(null, 0, 1, new TEventF("stop"),
                new AEvent(new[]
                {
                    new GEvent(null, 0, 1, new TKill(ETargets.RunnersManned, 0),
                        new AChat(new[]
                        {
                            new CydeTia.GUI.DialogueSystem.Chat("Hah! That will put a dent in their plex tanks.", Personas.Skali)
                        }) { Name = "end" })
                    { TriggerDelay = 5 }
                })));

            // Same K.I.A loss as the other missions.
            sec.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1),
                new AMissionFailure(
                reason: "K.I.A",
                tips: new string[0])
                ) { TriggerDelay = 3 });

            // Loss six seconds after no CIR outpost structure remains.
            sec.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIROutpostStructures, 0),
                new AMissionFailure(
                reason: "Failed to defend Relay.",
                tips: new string[0])
                ) { TriggerDelay = 6 });

            // The mission ends one second after "end".
            sec.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });

            // Trench Warfare is cancelled when a wave member touches the strip at x =
            // Boundaries.Left + 1250, the outpost's x, spanning Size.Y with width 1250. If that
            // happens before "end", the 1250 plex is lost.
            sec.Add(new GEvent(null, 0, 1,
                new TSynch(1,
                    new TBRect(new Vector2(Boundaries.Left + 1250, 0), Vector2.UnitY, Boundaries.Size.Y, 1250, ETargets.Wave, 1, false, true),
                    new EventTrigger[] { new TChatF("end") }),
                new ABonusPlex(
                recipients: ETargets.Host,
                 name: "Trench Warfare",
                 plex: 1250,
                 description: "Complete mission without a single drone making it out of the trench.")
                ));

            // Clean Signal is cancelled by the first kill among the CIR outpost structures, while
            // losing all of them is the loss event above.
            sec.Add(new GEvent(null, 0, 1,
                new TSynch(1, new TKill(ETargets.CIROutpostStructures, 1), new EventTrigger[] { new TChatF("end") }),
                new ABonusPlex(
                recipients: ETargets.Host,
                 name: "Clean Signal",
                 plex: 1250,
                 description: "Complete mission with all Relay structures intact.")
                ));

            // The shop follows the "end" chat.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), equip, hulls);

            #endregion

            #region Vegamite - 5

            // Same 15 x 5 grid as missions two and three.
            columns = 15;
            rows = 5;

            // BGTypeOffset = 1, as in the other HQ missions.
            Vegamite = new Mission("Vegamite", 0, 0, Level.CreateBounds(columns, rows),
            FactionType.CIR, null, 250, true, false, false, null, true, Rank2E,
            HullSelectType.Free, null, null, null, false, false, Alignment.Center, 1)
            { BGTypeOffset =1 };

            sec = Events;

            // The player starts at the absolute point (−75, 0) rather than a position built from
            // Boundaries.
            sec.Add(new GEvent(null,
                new ASpawnLocalPlayer(new Vector2(-75, 0),
                FriendlyFaction, 1, 2,
                1f, true)));

            // CinLock is applied for float.MaxValue here; HoldStarted is what clears it on the
            // host and Skali when the hold begins.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new ABuff(ETargets.Host, float.MaxValue, new Buff[] { BuffManager.S_ActIIBuff, BuffManager.State_CinLock }),
                new AGen(FocusLocalShip9, false)));

            // Same HQ build as the other 15 x 5 missions.
            CreateSkwellBurgerHQ(sec, new TTime(0), columns, rows);

            // Skali is a template entity in C_Squid, labelled "Skali", spawned 150 units from the
            // host. It gets float.MaxValue CinLock, HP boosts of 100 and 50, 25 damage reduction
            // and power-up energy, then PrepareSkali. Its single-point path is attached to the
            // host.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new ASpawnTemplateEntity("skali", ETargets.Host, new Vector2(150, 0),
                    FriendlyFaction, true, 1, 3f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
                    new HullTemplateData[] { HullManager.DH(HullManager.C_Squid, "Skali") }),
                new ABuff(ETargets.Skali, float.MaxValue, new Buff[]
                {
                    BuffManager.State_CinLock,
                    BuffManager.S_HPBoost100,
                    BuffManager.S_HPBoost50,
                    BuffManager.S_DamageRecievedReduction25,
                    BuffManager.S_PowerUpEnergy
                }),
                new ATGen(ETargets.Skali, PrepareSkali, false),
                new APath(FFactions, 1, 1, 1, true,
                    new Vector2[] { Vector2.Zero })
                { AttachTo = ETargets.Host }
            ));

            // A camera move at time 0 with no target, float.MaxValue and an empty name, so none of
            // the TCameraArrive or TCameraFinish triggers below key on it.
            sec.Add(new GEvent(null, 0, 1, new TTime(0),
                new ACameraMove(null, float.MaxValue, 0.5f, 400, 0.5f, "", true)
            ));

            // Three seconds in, the "vegamite" chat plays.
            sec.Add(new GEvent(null, 0, 1, new TTime(3),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("As additional thanks for saving our facility, allow me to serve you my own personal stock of Vegamite.", Personas.Skali)
                }) { Name = "vegamite" }));

            // "fed" runs a quarter second after the vegamite line, so PlayFeintAndVisionLoss
            // lands just after the chat closes.
            sec.Add(new GEvent("fed", 0, 1, new TChatF("vegamite"),
                new ACue(SBType.Ability, "blinkArrive"),
                new AGen(PlayFeintAndVisionLoss, false)) { TriggerDelay = 0.25f });

            // Three seconds after "fed", the long chat plays. PlayVisionLoss and PlayFeint are
            // passed with single chat lines instead of with events, so the effects are bound to
            // those lines.
            sec.Add(new GEvent(null, 0, 1, new TEventF("fed"),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("Let's give up on this Solipso business and become full-time hyper-food mercenaries."),
                    new CydeTia.GUI.DialogueSystem.Chat("Doesn't seem to be much of a difference between the two pursuits at times.", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("How did you like it?", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("It's good. Your own personal stock, huh? What's in it anyhow?", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("Just me, baby. Just me. No additives or flavor enhancers, like it says on the sign.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("Wait, Vegamite is Skwell?!", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("I thought you knew.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("What part of you did I just eat?", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("We hardly have parts. I suppose you could call it our detritus, similar to your dandruff.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("I think I'm gonna be sick.", Personas.You, PlayVisionLoss),
                    new CydeTia.GUI.DialogueSystem.Chat("Like R-Corps' \"meat\" is any better. Do you know what a 6Rib is made of?", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("Please don't tell me.", Personas.You),
                    new CydeTia.GUI.DialogueSystem.Chat("Asteroid hopper tripes, heart tissue, shoulder cartilage, and scalded stomach."),
                    new CydeTia.GUI.DialogueSystem.Chat("...", Personas.You, PlayFeint)
                }) { Name = "intro" }) { TriggerDelay = 3 });

            // After the "intro" chat, the camera moves in a move named "intro"; the wave is
            // spawned on its arrival.
            sec.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new ACameraMove(null, float.MaxValue, 2, 1800, 5, "intro", true)));

            // On camera arrival, a marauder wave spawns around the host, is locked for 3 seconds,
            // and is turned toward the host by FaceHost.
            sec.Add(new GEvent(null, 0, 1, new TCameraArrive("intro"),
                new AMusic(new[] { "extinguisher" }),
                new ASpawnProceduralEntity("wave", ETargets.Host, Vector2.Zero,
                    EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 4, 750f, 0f, 5, 5, null, nonSpook),
                new ABuff(ETargets.Wave, 3, new Buff[] { BuffManager.State_CinLock }),
                new ATGen(ETargets.Wave, FaceHost, false)
            ));

            // The "hold" chat plays two seconds after the first wave spawn event; its finish
            // starts the hold.
            sec.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 1),
                new AChat(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("This is administrative assassination!", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("I've called Kewbwich! ETA 4 minutes.", Personas.Skali),
                    new CydeTia.GUI.DialogueSystem.Chat("Sage, we must hold off the R-Corps marauders until then!", Personas.Skali)
                }) { Name = "hold" }) { TriggerDelay = 2 });

            // A quarter second after "hold", CameraManager.CameraMoves.Clear runs, HoldStarted
            // runs on every ETargets.Manned ship, and the task appears. A nested TBCircle of
            // radius 1 between Skali and the host is also armed.
            sec.Add(new GEvent(null, 0, 1, new TChatF("hold"),
                new AGen(CameraManager.CameraMoves.Clear, false),
                new ATGen(ETargets.Manned, HoldStarted, false),
                new ATask("Protect Skali from R-Corps marauders."),
                new AEvent(new[]
                {
                    new GEvent(null, 0, 1,
                        new TBCircle(1, ETargets.Skali, ETargets.Host, 2, true, true, false))
                })) { TriggerDelay = 0.25f });

            // NameMarauder runs for every wave spawn, including the repeat waves below.
            sec.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1),
                new ATGen(ETargets.WaveRecentlySpawned, NameMarauder, false)));

            // "reinforce" fires 240 seconds after "hold", which matches the "ETA 4 minutes" line
            // in the hold chat.
            sec.Add(new GEvent(null, 0, 1, new TChatF("hold"),
                new AEvent(new[]
                {
                    new GEvent("reinforce", 0, 1, new TTime(240, "Reinforcements Incoming..."))
                })));

            // At "reinforce", the waypointArrive cue plays and AnnounceReinforcements runs.
            sec.Add(new GEvent(null, 0, 1, new TEventF("reinforce"),
                new ACue(SBType.Ability, "waypointArrive"),
                new AGen(AnnounceReinforcements, false)));

            // Kewbwich's comment plays two seconds after "reinforce".
            sec.Add(new GEvent(null, 0, 1, new TEventF("reinforce"),
                new AComment(new[]
                {
                    new CydeTia.GUI.DialogueSystem.Chat("I'm coming, budder! I'll be there in two jiggles!", Personas.Kewbwich)
                })) { TriggerDelay = 2 });

            // During the hold, a spawner on a 32-second timer sends single waves from
            // ETargets.SevenR, with "reinforce" as its cancel trigger.
            sec.Add(new GEvent(null, 0, 1, new TChatF("hold"),
                new AEvent(new[]
                {
                    new GEvent(null, 0, 0,
                        new TSynch(1, new TEventF("reinforce"), new EventTrigger[] { new TTime(32) }),
                        new ASpawnProceduralEntity("wave", ETargets.SevenR, Vector2.Zero,
                            EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 1, 0f, 0f, 5, 5, null, nonSpook))
                })));

            // At "reinforce", one last wave spawns from SevenR. The friendly escort spawns at an
            // offset of (0, Boundaries.Size.Y) from Skali and gets HP boost 100 and 50 damage
            // reduction for float.MaxValue. PrepareSwellBurgerRep and NameEscortKewbwich2 then
            // run.
            sec.Add(new GEvent(null, 0, 1, new TEventF("reinforce"),
                new ASpawnProceduralEntity("wave", ETargets.SevenR, Vector2.Zero,
                    EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 1, 0f, 0f, 5, 5, null, nonSpook),
                new ASpawnProceduralEntity("escort", ETargets.Skali, new Vector2(0, Boundaries.Size.Y),
                    FriendlyFaction, true, 1, 0f, 1f, 1f, 0.5f, 0.5f, 1f, 8, 0f, 0f, 4, 4, null, new Archetype[] { Archetype.Grappler }),
                new ABuff(ETargets.Escort, float.MaxValue, new Buff[] { BuffManager.S_HPBoost100, BuffManager.S_DamageRecievedReduction50 }),
                new ATGen(ETargets.Escort, PrepareSwellBurgerRep, false),
                new AGen(NameEscortKewbwich2, false)));

            // The closing chat is armed by "reinforce", so clearing waves during the hold does not
            // end the mission. It plays five seconds after ETargets.Wave is empty.
            sec.Add(new GEvent(null, 0, 1, new TEventF("reinforce"),
                new AEvent(new[]
                {
                    new GEvent(null, 0, 1, new TKill(ETargets.Wave, 0),
                        new AChat(new[]
                        {
                            new CydeTia.GUI.DialogueSystem.Chat("Skali, we can't stand for this affront! We must retaliate!", Personas.Kewbwich),
                            new CydeTia.GUI.DialogueSystem.Chat("I say we target their distribution center.", Personas.Kewbwich),
                            new CydeTia.GUI.DialogueSystem.Chat("No. R-Corps is too wealthy. However we interrupt their production, they'll recover.", Personas.Skali),
                            new CydeTia.GUI.DialogueSystem.Chat("We must deal them a wound that cannot be bandaged by money.", Personas.Skali),
                            new CydeTia.GUI.DialogueSystem.Chat("What are you suggesting, budder?", Personas.Kewbwich),
                            new CydeTia.GUI.DialogueSystem.Chat("We will purchase a billion plex worth of 7r dine-in-only coupons as a gesture of peace.", Personas.Skali),
                            new CydeTia.GUI.DialogueSystem.Chat("Then we shall distribute them to all the Mohmils and Centrians along the Aktel Passage.", Personas.Skali),
                            new CydeTia.GUI.DialogueSystem.Chat("Between the property damage and the bad company, they won't have a reasonable customer left. Brilliant!", Personas.Kewbwich),
                            new CydeTia.GUI.DialogueSystem.Chat("I didn't know the burger business got so vicious.", Personas.You),
                            new CydeTia.GUI.DialogueSystem.Chat("It doesn't always involve rockets and lasers, but it's always a war.", Personas.Skali),
                            new CydeTia.GUI.DialogueSystem.Chat("As for your reward, Sage. Solipso only came to me to hire my bud, Yelos.", Personas.Skali),
                            new CydeTia.GUI.DialogueSystem.Chat("Yelos is both a Sage and a top flight nanny, catering to Solarians of great affluence.", Personas.Skali),
                            new CydeTia.GUI.DialogueSystem.Chat("Solipso's wife, the great Druid Courntelia, has been carrying his son for some time, and I can only assume that the babe is nearly done baking.", Personas.Skali),
                            new CydeTia.GUI.DialogueSystem.Chat("That is all I know, which seems poor compensation for your help. Allow me to give you another gift.", Personas.Skali),
                            new CydeTia.GUI.DialogueSystem.Chat("No thanks; I'm not hungry.", Personas.You),
                            new CydeTia.GUI.DialogueSystem.Chat("That's fine. I'll just deliver it to your hangar then.", Personas.Skali)
                        }) { Name = "end" })
                    { TriggerDelay = 5 }
                })));

            // Same K.I.A loss as the other missions.
            sec.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1),
                new AMissionFailure(
                reason: "K.I.A",
                tips: new string[0])
                ) { TriggerDelay = 3 });

            // Loss three seconds after the first kill on ETargets.Skali.
            sec.Add(new GEvent(null, 0, 1, new TKill(ETargets.Skali, 1),
                new AMissionFailure(
                reason: "Skali was defeated.",
                tips: new string[0])
                ) { TriggerDelay = 3 });

            // The mission ends one second after the "end" chat.
            sec.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });

            // On "end", the host is granted A_Bulldog by its ID, the hull the player flew in
            // Donuts to Drones.
            sec.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new ABonusHull(ETargets.Host, null, HullManager.A_Bulldog.ID, null)));

            // The cancel trigger counts manned runners for which IsOnFirstLife holds. The
            // threshold 11 matches the subtitle "more than 10 active at once".
            sec.Add(new GEvent(null, 0, 1,
                new TSynch(1,
                    new TTGen(ETargets.RunnersManned, IsOnFirstLife, 11, false, null),
                    new EventTrigger[] { new TChatF("end") }),
                new ABonusPlex(
                recipients: ETargets.Host,
                 name: "Buddygaurd",
                 plex: 1250,
                 description: "Complete mission without more than 10 R-Corps Marauders being active at once.")));

            // The comparison is made only after "end", so it compares the final kill counts
            // (GetKillCount) of host and Skali.
            sec.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new AEvent(new[]
                {
                    new GEvent(null, 0, 1,
                        new TTCompare(ETargets.Host, ETargets.Skali, GetKillCount, false, false),
                        new ABonusPlex(
                        recipients: ETargets.Host,
                         name: "Big Budder",
                         plex: 1250,
                         description: "Defeat more enemies than Skali."))
                })));

            // The shop follows the "end" chat, as in the other blocks.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), equip, hulls);

            #endregion
        }

        /// <summary>
        /// The host takes its place in the patrons' line, facing the way they face.
        /// </summary>
        private static void HostInLine(Entity e)
        {
            // Runs once through ATGen on ETargets.Host after the "line" chat, alongside a 1-second
            // F_Hard.
            FacePatronDirection(e);
        }

        /// <summary>
        /// Once the corporate intro's camera is done, the host's debuffs (the start's cinematic
        /// lock and hard friction) are cleared.
        /// </summary>
        private static void CorporateIntroFinished(Entity e)
        {
            // Runs on the host at TCameraFinish("intro"). The CinLock and F_Hard it targets were
            // applied for float.MaxValue at TTime(0), so they have no timed end of their own.
            ClearDebuffs5(e);
        }

        /// <summary>
        /// When the hold starts, the manned ships' debuffs (the host's and Skali's cinematic lock
        /// from the start) are cleared.
        /// </summary>
        private static void HoldStarted(Entity e)
        {
            // Runs through ATGen on ETargets.Manned a quarter second after "hold". The host's
            // CinLock from the start and Skali's from its spawn both had float.MaxValue duration.
            ClearDebuffs6(e);
        }
    }
}
