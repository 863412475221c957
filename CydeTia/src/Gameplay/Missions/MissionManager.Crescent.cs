/*
 * Builds the Zorasura Crescent missions: four Mission objects, plus Sage Nova from
 * CreateSubatomicSplicerMission, each followed by the GEvent entries that script it. Each GEvent
 * pairs a trigger (elapsed time, kill count, area entry, a finished chat or camera move, another
 * named event) with actions. Later events key off names given earlier; for example the chat named
 * "intro" is what the task, music and RemoveCinLock wait for. The shared columns and rows fields
 * are set before each Mission is made, and spawn positions are offsets from Boundaries read after
 * it, so each block must keep its statement order.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.GUI;
using CydeTia.GUI.DialogueSystem;
using CydeTia.GUI.DialogueSystem.SpecificPersonas;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Each mission block reads Boundaries and appends to Events right after its own new
        /// Mission call. Moving a block, or an Events.Add, across another mission's constructor
        /// changes which mission's layout the positions are computed from.
        /// </summary>
        public static void InitCrescent()
        {
            CurrentMissionNodeName = "Zorasura Crescent - R5";
            // One Random for the whole call. The ABranch delegate at the mote roll captures it, so
            // every roll in the first mission draws from this single sequence rather than a new
            // instance per kill.
            Random moteRoll = new Random();

            #region Cut 'N Dried
            #region 0
            // These fields feed Level.CreateBounds: 6 by 3 here, then 5 by 4, 5 by 4 and 7 by 4
            // for the later missions. The last two also pass columns - 2 to AGenLevel, so they
            // must be set before that event is built.
            columns = 6;
            rows = 3;

            // The four missions share most constructor arguments. They differ in faction
            // (FreeLancers here, Runners after), rank (Rank3E for the first two, Rank2E for the
            // last two), and BGTypeOffset = 1 on the second and fourth.
            CrumbsInTheVoid = new Mission("For Crumbs in the Void", 0, 0, Level.CreateBounds(columns, rows), FactionType.FreeLancers, null, 250,
                false, false, false, null, true, Rank3E, HullSelectType.Free, null, null, null, false, false, Alignment.Center, 1);
            // The host spawns 250 units outside the left edge with rotation 0. The "exit" area
            // registered after the intro lies 1250 beyond the right edge, so leaving means
            // crossing the whole field.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250, 0), FriendlyFaction, 1, 2, 1, true, null, 0)));

            // The same startup actions open every mission here: the long-lived act buff and a
            // cinematic lock. The locks stay on until a later event lifts them, so removing the
            // later step leaves the player stuck.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[]
            {
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock),
            }));

            // The opening chat plays after 3 seconds. Its Name "intro" is the string
            // TChatF("intro") in the next event matches, so renaming one requires renaming the
            // other.
            Events.Add(new GEvent(null, 0, 1, new TTime(3), new AChat(new Chat[]
            {
                new Chat("Why are we here if this Mavenbolt guy is supposed to be in the crescent?", Personas.You),
                new Chat("Are you kidding me? Didn't you read Hapty's message?"),
                new Chat("There's duril in this here void!"),
                new Chat("And I wanna find me a nugget... or a molecule anyway. Don't you wanna get rich?"),
                new Chat("A single molecule can practically buy you a new ship!"),
                new Chat("Well... when you put it that way.", Personas.You),
                new Chat("If you don't like it, you've got your hands on the stick. You could always fly us out of here.")
            }) { Name = "intro" }));

            // The "exit" area is a TBRect at RightCenter + (1250, 0), as tall as Boundaries.Size.Y
            // and 1250 deep, fired by the host. It is created only inside this action list, so the
            // mission end and shop that wait on TEventF("exit") cannot fire before the intro chat
            // finishes.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new EventAction[]
            {
                new AMusic("solipso"),
                new ATask("Search for a molecule of duril in the wreckage of a prospector or proceed to The Zorasura Crescent."),
                new ATGen(ETargets.Host, RemoveCinLock),
                new AEvent(new GEvent("exit", 0, 1, new TBRect(Boundaries.RightCenter + new Vector2(1250, 0), Vector2.UnitY, Boundaries.Size.Y, 1250, ETargets.Host, 1), new ANull()))
            }));

            // The opening wave passes 4 where the refill passes 1 in the same slot. SageChance 0.1
            // and VeteranChance 1.0 are set identically on both, so refilled ships roll the same
            // odds as the first ones.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnProceduralEntity("wave", null, Vector2.Zero, EnemyFaction, true, 1, 2, 1, 0.65f, 0.5f, 0.5f, 1, 4, 1250, 0, 5, 5, null, nonSpook) { SageChance = 0.1f, VeteranChance = 1.0f }));
            // This event repeats (the 0 where the others use 1) whenever the inverse of "4 wave
            // ships with HPRatio <= 1" holds, after a 3-second delay. This keeps the wave topped up
            // while the player lingers. The 25000 and float.MinValue arguments differ from the
            // opening wave; their meaning depends on ASpawnProceduralEntity. The count is taken
            // afresh each frame (false), not summed over frames, so it tells the ships alive now.
            Events.Add(new GEvent(null, 0, 0, new TInverse(new TTGen(ETargets.Wave, delegate(Entity e) { return e.HPRatio <= 1.0f; }, 4, false)), new ASpawnProceduralEntity("wave", null, Vector2.Zero, EnemyFaction, true, 1, 2, 1, 0.65f, 0.5f, 0.5f, 1, 1, 25000, float.MinValue, 5, 5, null, nonSpook) { SageChance = 0.1f, VeteranChance = 1.0f }) { TriggerDelay = 3});
            // Each time a "wave" spawn fires, the ships under WaveRecentlySpawned get a 100 HP
            // boost and a 20 damage-dealt enhancement. Both last float.MaxValue, so they are not
            // meant to wear off during the mission.
            Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1), new EventAction[]
                {
                    new ABuff(ETargets.WaveRecentlySpawned, float.MaxValue, BuffManager.S_HPBoost100, BuffManager.S_DamageDealtEnhance20),
                }));

            // A single remark the first time a wave ship comes within 1000 units of the host.
            Events.Add(new GEvent(null, 0, 1, new TBCircle(1000f, ETargets.Host, ETargets.Wave, 1), new AComment(new Chat("Looks like you're not the only one afflicted with duril-lust."))));
            // Each wave kill counted for the host calls moteRoll.Next(5), which returns 0 to 4;
            // only 0 passes, a 1-in-5 chance. A hit adds a new GEvent named "mote" that grants
            // 10000 plex at once; a miss runs ANull. Example: over ten host kills, about two motes
            // are expected.
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.Wave, 1, ETargets.Host), new ABranch(delegate { return moteRoll.Next(5) == 0; }, new AEvent(new GEvent("mote", 0, 1, new TTime(), new ABonusPlex(ETargets.Host, "Mote of Duril", 10000, "Find a mote of duril in the wreckage of a Prospector."))), new ANull())));
            // Has no actions. It exists as a named event listening for "mote", and the
            // TEventA("motesGathered", n) checks below use it as a running count of motes found.
            Events.Add(new GEvent("motesGathered", 0, 0, new TEventF("mote")));

            // NumActionsPerTrigger = 1 makes one "mote" run one of these three AComment actions,
            // not all three, so a lucky kill produces a single remark, 2 seconds later.
            Events.Add(new GEvent(null, 0, 1, new TEventF("mote"), new EventAction[]
            {
                new AComment(new Chat("That one had a mote of duril!"), new Chat("Yeehaw! We're rich!!!")),
                new AComment(new Chat("Another mote! What incredible luck!"), new Chat("With this much plex, we could retire on a peanut butter and chocolate mountain!")),
                new AComment(new Chat("So what planet are we buying?"))
            })
            { NumActionsPerTrigger = 1 , TriggerDelay = 2});

            // The TSynch(a, b) shape is used again by the bonuses whose texts read "b before a",
            // such as destroying the base before three gunboats. Read that way, this remark plays
            // if three wave kills come before a second mote.
            Events.Add(new GEvent(null, 0, 1, new TEventA("motesGathered", 1), new AEvent(new GEvent[]
            {
                new GEvent(null, 0, 1, new TSynch(1, new TEventA("motesGathered", 2), new TKill(ETargets.Wave, 3)), new AComment(new Chat("The chances of us finding another mote are pretty slim..."), new Chat("We should move on. Or are you enjoying the scenery?")))
            })));
            // These follow-ups are only armed once two (here) or three (next line) motes exist.
            // Each then waits on TKill(ETargets.Wave, 5) before its remark, so they stay silent
            // unless the player keeps fighting.
            Events.Add(new GEvent(null, 0, 1, new TEventA("motesGathered", 2), new AEvent(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 5), new AComment(new Chat("Let's get going before Mavenbolt dies of wanderlust."), new Chat("Is he old?", Personas.You), new Chat("No, but I know how you like to take your time when presented with a seemingly endless stream of adversaries."))))));
            Events.Add(new GEvent(null, 0, 1, new TEventA("motesGathered", 3), new AEvent(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 5), new AComment(new Chat("Wake me up when your avarice is slaked. I'm defraggin to make room for the list of desserts I'll be demanding when this is over."), new Chat("I won't be satisfied until your pancreas has a thin candy shell."))))));

            // This failure check, K.I.A after a 3-second delay once the host's lives run out, is
            // repeated in every mission in this method.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            Events.Add(new GEvent(null, 0, 1, new TEventF("exit"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            // The shop shares the "exit" trigger with AMissionEnd, so it appears only when the
            // player actually leaves, with Rank4E and Rank5H passed as its range.
            AddRandomShop(Events, ETargets.Players, new TEventF("exit"), Rank4E, Rank5H);
            #endregion 0

            #region 1
            columns = 5;
            rows = 4;
            SageInTheCrescent = new Mission("The Sage in the Crescent", 0, 0, Level.CreateBounds(columns, rows), FactionType.Runners, null, 250,
                false, false, false, null, true, Rank3E, HullSelectType.Free, null, null, null, false, false, Alignment.Center, 1) {BGTypeOffset = 1};

            // Mirror of the first spawn: 250 units outside the right edge, rotated by Pi where the
            // first mission used 0, facing into the field toward the base on the left.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Right + 250, 0), FriendlyFaction, 1, 2, 1, true, null, MathHelper.Pi)));
            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[]
            {
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock),
            }));

            // The friendly base sits 5000 units in from LeftCenter. Its first structure slot is
            // default(UtilityStructureType), the enum's zero value, followed by a mega turret,
            // laser relay and scanner.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnLargeBase(Boundaries.LeftCenter + new Vector2(5000, 0), 0, FriendlyFaction, 1, new UtilityStructureType[]
            {
                default(UtilityStructureType),
                UtilityStructureType.MegaTurret,
                UtilityStructureType.LaserDefenseRelay,
                UtilityStructureType.Scanner
            })));

            // Four gunboats ring the base centre at (5000, 0): 2250 above and below, and 2250 to
            // each side (2750 and 7250). They have rotations 0, Pi, PiOver2 and -PiOver2 and all
            // share the name "gunboat".
            Events.Add(new GEvent(null, 0, 1, new TTime(),
                new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(5000, -2250), 0, EnemyFaction, 1.0f, "gunboat"),
                new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(5000, 2250), MathHelper.Pi, EnemyFaction, 1.0f, "gunboat"),
                new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(2750, 0), MathHelper.PiOver2, EnemyFaction, 1.0f, "gunboat"),
                new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(7250, 0), -MathHelper.PiOver2, EnemyFaction, 1.0f, "gunboat")
            ));

            // The gunboats also receive State_CinLock for float.MaxValue.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ABuff(ETargets.Gunboat, float.MaxValue, BuffManager.State_CinLock)));
            // Mavenbolt is placed on the Runner base with no offset. DoMavenboltLogic is then
            // given TSpawnEvent("mavenbolt"), so whatever it adds keys off this spawn; the later
            // missions repeat the same pair but spawn him at (0, 250) from the host.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnTemplateEntity("mavenbolt", ETargets.RunnerLargeBase, Vector2.Zero, FriendlyFaction, true, 1, 2, 1, 1, 1, 1, 1, 1, 0, 0, null,
                HullManager.DH(HullManager.C5_Maven, "Maven"))));
            DoMavenboltLogic(Events, new TSpawnEvent("mavenbolt"));

            // Unlike the other buffs here, the hub's 9999 regen multiplier is timed by
            // NetMatchStartTime rather than float.MaxValue.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[] 
            {
                new ABuff(ETargets.RunnerLargeBaseHub, NetMatchStartTime, BuffManager.S_HPRegenMultiplier_9999)
            }));

            // The camera move is tagged "intro", the tag TCameraArrive("intro") waits for. Its
            // chat is also named "intro", but one is matched by TCameraArrive and the other by
            // TChatF.
            Events.Add(new GEvent(null, 0, 1, new TTime(3), new EventAction[]
            {
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.F_Medium),
                new ACameraMove(ETargets.Mavenbolt, 3, 2, 1800, 2, "intro", true)
            }));

            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("intro"), new AChat(new Chat("Looks like the Sages are pinned down.")) { Name = "intro" }) {TriggerDelay = 1});
            // Once the intro line ends, the task is given and the host's cinematic lock is lifted.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new EventAction[]
            {
                new AMusic("solipso"),
                new ATask("Help defend base from CIR onslaught."),
                new ATGen(ETargets.Host, RemoveCinLock)
            }));

            // The radius here is 1250 against any NonHost target, versus 1000 in the first
            // mission. The chat name "friend" drives the follow-up remark 3 seconds after it ends.
            Events.Add(new GEvent(null, 0, 1, new TBCircle(1250, ETargets.Host, ETargets.NonHost, 1), new AChat(new Chat("Sage! Are you friend or foe?", Personas.Mavenbolt), new Chat("That depends. What would destroying these four cruisers make me?", Personas.You), new Chat("A very welcomed friend!", Personas.Mavenbolt)) { Name = "friend" }));
            Events.Add(new GEvent(null, 0, 1, new TChatF("friend"), new AComment(new Chat("These are deep waters, Sage. I hope you know how to swim.", Personas.Mavenbolt))) { TriggerDelay = 3 });
            // TKill(ETargets.Gunboat) with no count is used for the point where the gunboats are
            // gone; the next remark waits 3 seconds after it.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Gunboat), new AComment(new Chat("I am Julius Mavenbolt, Student of the First Sage!", Personas.Mavenbolt), new Chat("Return to your base, or I will return you to the Subrostrum.", Personas.Mavenbolt))) { TriggerDelay = 3 });

            // Following the TSynch reading above: all CIR down (TKill(CIR, 0)) before the hub is
            // destroyed. The 6-second delay, then the chat named "end", gates the mission end, the
            // structures bonus and the shop below.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TKill(ETargets.RunnerLargeBaseHub), new EventTrigger[]
            {
                new TKill(ETargets.CIR, 0)
            }), new AChat(

                new Chat("Sagacious timing. You have my gratitude for the help, friend.", Personas.Mavenbolt),
                new Chat("In what way can I repay you best?", Personas.Mavenbolt),

                new Chat("I'm looking for Solipso."),
                new Chat("Although I'm still a learner, I have much to teach. Whether you have wings, horns, or are made of goo, I will deny no one knowledge.", Personas.Mavenbolt),
                new Chat("However, I cannot tell you of Solipso until I've deemed you trustworthy of such knowledge.", Personas.Mavenbolt),
                new Chat("Allow me to share a macro with you that will facilitate your pursuit of that trust.", Personas.Mavenbolt)

            ) { Name = "end" }) { TriggerDelay = 6 });

            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            // Losing the hub fails the mission after 5 seconds. Together with the TSynch above,
            // this makes the hub's survival the condition for both outcomes.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerLargeBaseHub), new AMissionFailure("Failed to protect base.")) { TriggerDelay = 5 });
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            // The bonus event is only created once the "end" chat finishes. The TTCompare of
            // StructuresDestroyed between host and Mavenbolt is therefore checked at the close,
            // not during the fight.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AEvent(new GEvent(null, 0, 1, new TTCompare(ETargets.Host, ETargets.Mavenbolt, delegate (Entity e) {return e.StructuresDestroyed;}, false, false), new ABonusPlex(ETargets.Host, "More than Maven", 1250, "Destroy more structures than Mavenbolt.")))));
            // TTime(120) comes first and the CIR wipe second. With the TSynch reading, 1500 plex
            // is paid when the last CIR falls before the 120-second mark.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TTime(120), new TKill(ETargets.CIR, 0)), new ABonusPlex(ETargets.Host, "Sinking Battleships", 1500, "Destroy all Agitant Gunboats in under 120 seconds.")));
            AddRandomShop(Events, ETargets.Players, new TChatF("end"), Rank4E, Rank5H);

            // The extra Sage Nova mission follows the Crescent ones. The bounds check that chose
            // it named a mission tree that no file holds.
            {
                // The byte passed is Events.Count - 2, taken at this moment, so it depends on how
                // many events were added above. The cast is unchecked by default in C#, so a count
                // below 2 would wrap; for example 1 - 2 = -1 becomes 255.
                SageNova = CreateSubatomicSplicerMission("Sage Nova", (byte)(Events.Count - 2), false);
                // ANeuron(false, ...) for "neuron_c"/"neuron_e" at time 0 is switched with
                // ANeuron(true, ...) once the intro chat ends, in the same list that applies false
                // to "moonBrain".
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ANeuron(false, "neuron_c", "neuron_e")));
                Events.Add(new GEvent(null, 0, 1, new TTime(2), new AChat(new Chat("In a clash between rock and brain, who will win?", Personas.Mavenbolt), new Chat("Not much of a riddle.", Personas.You), new Chat("Only because you don't know enough.", Personas.Mavenbolt)) { Name = "intro" }));
                Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new EventAction[]
                {
                    new ANeuron(true, "neuron_c", "neuron_e"),
                    new ANeuron(false, "moonBrain", "moonBrain"),
                    new AChat(new Chat("There are two elements to this existence: The Will and The Way.", Personas.Mavenbolt),
                new Chat("The Will is the thread and the part of you that perceives these words as I speak them.", Personas.Mavenbolt),
                new Chat("The Way is everything else.", Personas.Mavenbolt),
                new Chat("Ironically, the atoms that shape us know The Way, and we, in all of our alleged wisdom, are born ignorant.", Personas.Mavenbolt),
                new Chat("But it is thanks to this ignorance that we may change what is.", Personas.Mavenbolt),
                new Chat("We're not constrained to see things as they are. In fact, most of us see the world as we wish it to be.", Personas.Mavenbolt),
                new Chat("It's just a matter of convincing the universe that you're right and it's wrong.", Personas.Mavenbolt)) { Name = "intro2" }
                }));

                Events.Add(new GEvent(null, 0, 1, new TChatF("intro2"), new EventAction[]
                {
                    new AImage(null, 1,1,Alignment.Center),
                    new AComment(new Chat("Now take your brain, and smash it through some rocks."), new Chat("Teach the universe that you will answer its riddles as you please.") ) }));

                // Both closing events wait on a named event "end" via TEventF, not on a chat. The
                // remark is delayed 1.5 seconds, while the Cor_NovaMacro grant, by its ID, has no
                // delay.
                Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new AComment(
                    new Chat("There are those who accuse us of playing God, tampering with rules that were never meant to be touched.", Personas.Mavenbolt),
                    new Chat("They condemn us for our hubris.", Personas.Mavenbolt),
                    new Chat("But I say it is they who are blinded by arrogance if they believe that we, by any tool or technique, can ever act against the will of God.", Personas.Mavenbolt))) { TriggerDelay = 1.5f });


                Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new ABonusEQ(ETargets.Host, null, EquipmentManager.Cor_NovaMacro.ID)));
            }
            #endregion 0

            #region 21
            columns = 5;
            rows = 4;
            // Same field as the previous mission (5 by 4); columns - 2 gives 3 for the asteroid
            // generator below.
            TippingTheBalance = new Mission("Tipping the Balance", 0, 0, Level.CreateBounds(columns, rows), FactionType.Runners, null, 250,
                false, false, false, null, true, Rank2E, HullSelectType.Free, null, null, null, false, false, Alignment.Center, 1);

            // The host spawns 250 past the right edge, 125 off the centre line, with rotation Pi.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Right + 250, -125), FriendlyFaction, 1, 0, 1, true, null, MathHelper.Pi)));

            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[]
            {
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock),
            }));

            // The base spot reuses the previous mission's position, but the base is now
            // EnemyFaction and its three utility slots are all MegaTurret.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnLargeBase(Boundaries.LeftCenter + new Vector2(5000, 0), 0, EnemyFaction, 1, new UtilityStructureType[]
            {
                default(UtilityStructureType),
                UtilityStructureType.MegaTurret,
                UtilityStructureType.MegaTurret,
                UtilityStructureType.MegaTurret,
            })));
            // The gunboats now sit 3000 from the base centre ((5000, ±3000), (2000, 0), (8000, 0))
            // and pass 2.0 where the previous mission passed 1.0.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(5000, -3000), 0, EnemyFaction, 2.0f, "gunboat"),
                new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(5000, 3000), MathHelper.Pi, EnemyFaction, 2.0f, "gunboat"),
                new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(2000, 0), MathHelper.PiOver2, EnemyFaction, 2.0f, "gunboat"),
                new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(8000, 0), -MathHelper.PiOver2, EnemyFaction, 2.0f, "gunboat")
            ));
            
            // The path is built around Vector2.Zero but attached to the LargeBaseHub. Its 3250
            // argument is larger than the 3000 spawn offsets. ASetPath comes after the APath that
            // names it "gunboat" in the same event.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new APath(EFactions, float.MaxValue, .5f, 1250, true, MathUtil.CreatePointsOnCircle(Vector2.Zero, 3250, 4, 5)) { AttachTo = ETargets.LargeBaseHub, Name = "gunboat" },
                new ASetPath(ETargets.Gunboat, "gunboat")));

            // Mavenbolt appears at (0, 250) from the host and gets State_CinLock. That is why the
            // unlock after the intro targets RunnersManned rather than only the host.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[]
            {
                new ASpawnTemplateEntity("mavenbolt", ETargets.Host, new Vector2(0, 250), FriendlyFaction, true, 1, 0, 1, 1, 1, 1, 1, 1, 0, 0, null,
                HullManager.DH(HullManager.C5_Maven, "Maven")),
                new ABuff(ETargets.Mavenbolt, float.MaxValue, BuffManager.State_CinLock),
            }));
            DoMavenboltLogic(Events, new TSpawnEvent("mavenbolt"));

            // Nyrceff spawn at the hub. The TSpawnEvent("nyrceff") handler below gives each batch
            // a 20 damage-received amplification for float.MaxValue, making them take more damage.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnTemplateEntity("nyrceff", ETargets.LargeBaseHub, Vector2.Zero, EnemyFaction, true, 1, 12, 1, 0.65f, 0.5f, 0.5f, 1, 2, 500, 0, null,
                    HullManager.DH(HullManager.F5_Onyx, "Nyrceff"))));
            // The talons differ from the nyrceff in using a procedural spawn with SageChance and
            // VeteranChance both 1.0, Rank3E auto-equip, and rotation PiOver2.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnProceduralEntity("talon", ETargets.LargeBaseHub, Vector2.Zero, EnemyFaction, true, 1, 12, 1, 0.65f, 0.5f, 0.5f, 1, 2, 500, MathHelper.PiOver2, 5, 5) { ValidAutoEquip = Rank3E, SageChance = 1.0f, VeteranChance = 1.0f }));
            Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("nyrceff"), new EventAction[]
                {
                    new ABuff(ETargets.NyrceffRecentlySpawned, float.MaxValue, BuffManager.S_DamageRecievedAmplify20),
                }));

            // AGenLevel receives (ushort)(columns - 2) = 3 and rows. Each AWObject then scatters
            // one asteroid size per AsteroidLevelPiece within 1250, and its last two numbers drop
            // as size grows: 1, 3 for small; 0, 2 for medium; 0, 1 for big.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[]
            {
                new AGenLevel("asteroidLevel", 0, (ushort)(columns - 2), 0, 2, rows, () => HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false), Level.GetUninhabitedAsteroidPiece, Level.GenericAsteroidAttachLogic, null,null, true, FactionType.FreeLancers, 1, 0),
                new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.SmallAsteroid, 1250, 1, 3),
                new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.MediumAsteroid, 1250, 0, 2),
                new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.BigAsteroid, 1250, 0, 1)
            }));

            // Each carrier's x offset from the right edge matches the 10-point line path it is set
            // on: "carrier" at -7500 with "middle", "topCarrier" at -7000 with "top", and
            // "bottomCarrier" at -8000 with "bottom". Each line runs from BottomRight to TopRight
            // at that offset.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[]
            {
                new ASpawnCarrier(Boundaries.BottomRight + new Vector2(-7500, 0), -MathHelper.PiOver2, EnemyFaction, 3.0f, "carrier"),
                new ASpawnCarrier(Boundaries.TopRight + new Vector2(-7000, 0), MathHelper.PiOver2, EnemyFaction, 3.0f, "topCarrier"),
                new ASpawnCarrier(Boundaries.TopRight + new Vector2(-8000, 0), MathHelper.PiOver2, EnemyFaction, 3.0f, "bottomCarrier"),
                new APath(EFactions, float.MaxValue, .5f, 1250, true, MathUtil.CreatePointsOnLine(Boundaries.BottomRight + new Vector2(-7500, 0), Boundaries.TopRight + new Vector2(-7500, 0), 10)) { Name = "middle" },
                new APath(EFactions, float.MaxValue, .5f, 1250, true, MathUtil.CreatePointsOnLine(Boundaries.BottomRight + new Vector2(-7000, 0), Boundaries.TopRight + new Vector2(-7000, 0), 10)) { Name = "top" },
                new APath(EFactions, float.MaxValue, .5f, 1250, true, MathUtil.CreatePointsOnLine(Boundaries.BottomRight + new Vector2(-8000, 0), Boundaries.TopRight + new Vector2(-8000, 0), 10)) { Name = "bottom" },
                new ASetPath(ETargets.CIRCarrier, "middle"),
                new ASetPath(ETargets.TopCarrier, "top"),
                new ASetPath(ETargets.BottomCarrier, "bottom")
            }));
            // These two paths have no Name, so no ASetPath here refers to them. One uses 900 and 6
            // around the hub for EFactions; the other is a single point at Vector2.Zero attached
            // to the host for FFactions.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new APath(EFactions, .15f, .5f, 250, true, MathUtil.CreatePointsOnCircle(Vector2.Zero, 900, 6, 1)) { AttachTo = ETargets.LargeBaseHub },
                new APath(FFactions, 5, 1, 1, true, Vector2.Zero) { AttachTo = ETargets.Host }));

            // This starts the camera chain. At 3 seconds the camera goes to topCarrier
            // ("carrier"); on arrival, to the nearest gunboat ("gunboat"); then to the hub
            // ("intro"). Each step waits 1 second after the previous arrival, and the chat waits
            // 2.
            Events.Add(new GEvent(null, 0, 1, new TTime(3), new EventAction[]
            {
                new ABuff(ETargets.RunnersManned, float.MaxValue, BuffManager.F_Medium),
                new ACameraMove(ETargets.TopCarrier, 3, 3, 1800, 3, "carrier", true)
            }));

            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("carrier"), new EventAction[]
            {
                new ABuff(ETargets.RunnersManned, float.MaxValue, BuffManager.F_Medium),
                new ACameraMove(ETargets.NearestGunboat, float.MaxValue, 2, 1800, 3, "gunboat", true)
            }){TriggerDelay = 1});

            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("gunboat"), new ACameraMove(ETargets.LargeBaseHub, float.MaxValue, 2, 1800, 2, "intro", true)) { TriggerDelay = 1 });

            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("intro"), new AChat(
                new Chat("There're some Talons mixed in with those Nyrceff. I hope I don't have to remind you that they're Sages."),
                new Chat("Can I ask you something before we die?", Personas.You),
                new Chat("The choice to ask is yours, to answer is mine.", Personas.Mavenbolt),
                new Chat("How did you survive the anchor blast?", Personas.You),
                new Chat("As much as I believe in Solipso's principle of Free Knowledge, a good Sage must have his secrets.", Personas.Mavenbolt),
                new Chat("I will say this: of all the macros I've written, it's capable of granting the greatest safety at the highest risk.", Personas.Mavenbolt),
                new Chat("Its power comes as much from my knowing as it does the unknowing of others.", Personas.Mavenbolt),
                new Chat("I'm glad you cleared that up.", Personas.You),
                new Chat("Haha, sorry! I can empathize. As you've likely divined, I'm a fan of riddling, not as much of being riddled.", Personas.Mavenbolt),
                new Chat("But look bright! Our threads won't rejoin The Pool today!", Personas.Mavenbolt)
                ) { Name = "intro" }) {TriggerDelay = 2});

            // The two later camera moves pass float.MaxValue where the first passed 3. Clearing
            // CameraMoves here, once the intro chat ends, is the step that follows them. The
            // host's priority values are 6 against 2 for the other manned Runners.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new EventAction[]
            {
                new ATGen(ETargets.RunnersManned, RemoveCinLock),
                new AMusic("extinguisher"),
                new ATask("Destroy the CIR presence in the system."),
                new AGen(CameraManager.CameraMoves.Clear, false),
                new APriorityAdjust(ETargets.RunnersManned, 2f, 2f, true),
                new APriorityAdjust(ETargets.Host, 6f, 6f, true),
            }) { TriggerDelay = 1});

            // A one-time Mavenbolt line when he comes within 1250 of any CIR.
            Events.Add(new GEvent(null, 0, 1, new TBCircle(1250, ETargets.Mavenbolt, ETargets.CIR, 1), new AComment(new Chat("You who hold hands in a ring of agreement, falling freely through the air, I am the rushing ground!", Personas.Mavenbolt))));
            // The reinforcement event is only created after the intro chat. Every 45 seconds ARand
            // picks either a nyrceff or a talon spawn, each with MaxEntityClamp = 4.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AEvent(new GEvent[] 
            {
                new GEvent(null, 0, 0, new TTime(45),
                    new ARand(new EventAction[]
                    {
                        new ASpawnTemplateEntity("nyrceff", ETargets.LargeBaseHub, Vector2.Zero, EnemyFaction, true, 1, 12, 1, 0.65f, 0.5f, 0.5f, 1, 1, 500, 0, null,
                        HullManager.DH(HullManager.F5_Onyx, "Nyrceff")) { MaxEntityClamp = 4 },
                        
                        new ASpawnProceduralEntity("talon", ETargets.LargeBaseHub, Vector2.Zero, EnemyFaction, true, 1, 12, 1, 0.65f, 0.5f, 0.5f, 1, 1, 500, 0, 5, 5) { MaxEntityClamp = 4, ValidAutoEquip = Rank3E, SageChance = 1f, VeteranChance = 1f }
                    })
                )
            })));

            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            // Mavenbolt is required: running out of his lives fails the mission, with the same
            // 3-second delay as the host.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Mavenbolt), new AMissionFailure("Mavenbolt was defeated.")) { TriggerDelay = 3 });
            
            // Victory: once every CIR is down (count 0), the closing chat named "end" plays after
            // 6 seconds. It drives the mission end, the comparison bonus and the shop.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIR, 0), new AChat(
                new Chat("The Zorasura is, for the moment, free of the Consortium's order.", Personas.Mavenbolt),
                new Chat("Sage, it has been a privilege unlike any away from Solipso's side.", Personas.Mavenbolt),
                new Chat("And with my trust and respect earned, I can honestly tell you that I do not know Solipso's current whereabouts...", Personas.Mavenbolt),
                new Chat("But I do know what drives him.", Personas.Mavenbolt),
                new Chat("He is soon to be a father, and you can be assured that all of his thoughts are bent towards that event.", Personas.Mavenbolt),
                new Chat("I'd estimate the great and fair Druid, Courtnelia, will be delivering within the sidereal month.", Personas.Mavenbolt),
                new Chat("And you can be sure the delivery will not take place near Veredos.", Personas.Mavenbolt),
                new Chat("Until next our threads twine...", Personas.Mavenbolt)
                ) { Name = "end" }) { TriggerDelay = 6 });
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            // In this GEvent form the action comes first and the triggers follow. The bonus text
            // asks for both comparisons: StructuresDestroyed and KillCount, host against
            // Mavenbolt.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AEvent(new GEvent(null, 0, 1, new ABonusPlex(ETargets.Host, "Outshine the Star Pupil", 2000, "Destroy more structures and defeat more enemies than Mavenbolt."),
                new TTCompare(ETargets.Host, ETargets.Mavenbolt, delegate (Entity e) {return e.StructuresDestroyed;}, false, false),
                new TTCompare(ETargets.Host, ETargets.Mavenbolt, delegate (Entity e) {return e.KillCount;}, false, false)))));
            // With the TSynch reading: the base hub, named here as CIRTriBaseHub, falls before the
            // third gunboat. It passes 0 where the timed bonus below passes 1.
            Events.Add(new GEvent(null, 0, 0, new TSynch(1, new TKill(ETargets.Gunboat, 3), new TKill(ETargets.CIRTriBaseHub, 1)), new ABonusPlex(ETargets.Host, "Tip the Top", 2000, "Destroy base before destroying 3 gunboats.")));
            // The 360-second limit runs on TTime from mission start; the last CIR must fall before
            // that mark.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TTime(360), new TKill(ETargets.CIR, 0)), new ABonusPlex(ETargets.Host, "Pivotal", 2000, "Defeat all CIR in under 360 seconds.")));
            AddRandomShop(Events, ETargets.Players, new TChatF("end"), Rank4E, Rank5H);
            #endregion 21

            #region 42
            // A wider field, 7 by 4, so AGenLevel below receives 7 - 2 = 5 columns.
            columns = 7;
            rows = 4;
            // Otherwise mirrors Tipping the Balance. The differences are a spawn argument of 2
            // instead of 1 on the nyrceff and talons, a 20-second wave spawn in place of the
            // 45-second random pick, larger bonus amounts, and a stricter base bonus.
            LastingImpression = new Mission("Lasting Impression", 0, 0, Level.CreateBounds(columns, rows), FactionType.Runners, null, 250,
                false, false, false, null, true, Rank2E, HullSelectType.Free, null, null, null, false, false, Alignment.Center, 1) { BGTypeOffset = 1 };

            Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Right + 250, -125), FriendlyFaction, 1, 0, 1, true, null, MathHelper.Pi)));

            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[]
            {
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock),
            }));

            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnLargeBase(Boundaries.LeftCenter + new Vector2(5000, 0), 0, EnemyFaction, 1, new UtilityStructureType[]
            {
                default(UtilityStructureType),
                UtilityStructureType.MegaTurret,
                UtilityStructureType.MegaTurret,
                UtilityStructureType.MegaTurret,
            })));
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(5000, -3000), 0, EnemyFaction, 2.0f, "gunboat"),
                new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(5000, 3000), MathHelper.Pi, EnemyFaction, 2.0f, "gunboat"),
                new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(2000, 0), MathHelper.PiOver2, EnemyFaction, 2.0f, "gunboat"),
                new ASpawnGunboat(Boundaries.LeftCenter + new Vector2(8000, 0), -MathHelper.PiOver2, EnemyFaction, 2.0f, "gunboat")
            ));

            Events.Add(new GEvent(null, 0, 1, new TTime(), new APath(EFactions, float.MaxValue, .5f, 1250, true, MathUtil.CreatePointsOnCircle(Vector2.Zero, 3250, 4, 5)) { AttachTo = ETargets.LargeBaseHub, Name = "gunboat" },
                new ASetPath(ETargets.Gunboat, "gunboat")));

            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[]
            {
                new ASpawnTemplateEntity("mavenbolt", ETargets.Host, new Vector2(0, 250), FriendlyFaction, true, 1, 0, 1, 1, 1, 1, 1, 1, 0, 0, null,
                HullManager.DH(HullManager.C5_Maven, "Maven")),
                new ABuff(ETargets.Mavenbolt, float.MaxValue, BuffManager.State_CinLock),
            }));
            DoMavenboltLogic(Events, new TSpawnEvent("mavenbolt"));

            // The third numeric argument is 2 here against 1 in the previous mission; the same
            // change is made on the talon spawn below.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnTemplateEntity("nyrceff", ETargets.LargeBaseHub, Vector2.Zero, EnemyFaction, true, 1, 12, 2, 0.65f, 0.5f, 0.5f, 1, 2, 500, 0, null,
                    HullManager.DH(HullManager.F5_Onyx, "Nyrceff"))));
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnProceduralEntity("talon", ETargets.LargeBaseHub, Vector2.Zero, EnemyFaction, true, 1, 12, 2, 0.65f, 0.5f, 0.5f, 1, 2, 500, MathHelper.PiOver2, 5, 5) { ValidAutoEquip = Rank3E, SageChance = 1.0f, VeteranChance = 1.0f }));
            Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("nyrceff"), new EventAction[] 
                {
                    new ABuff(ETargets.NyrceffRecentlySpawned, float.MaxValue, BuffManager.S_DamageRecievedAmplify20),
                }));

            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[]
            {
                new AGenLevel("asteroidLevel", 0, (ushort)(columns - 2), 0, 2, rows, () => HullManager.LoadAndInitAsteroidPieces(true, false, false, false, false, false), Level.GetUninhabitedAsteroidPiece, Level.GenericAsteroidAttachLogic, null,null, true, FactionType.FreeLancers, 1, 0),
                new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.SmallAsteroid, 1250, 1, 3),
                new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.MediumAsteroid, 1250, 0, 2),
                new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.BigAsteroid, 1250, 0, 1)
            }));

            Events.Add(new GEvent(null, 0, 1, new TTime(), new EventAction[]
            {
                
                new ASpawnCarrier(Boundaries.BottomRight + new Vector2(-7500, 0), -MathHelper.PiOver2, EnemyFaction, 3.0f, "carrier"),
                new ASpawnCarrier(Boundaries.TopRight + new Vector2(-7000, 0), MathHelper.PiOver2, EnemyFaction, 3.0f, "topCarrier"),
                new ASpawnCarrier(Boundaries.TopRight + new Vector2(-8000, 0), MathHelper.PiOver2, EnemyFaction, 3.0f, "bottomCarrier"),
                new APath(EFactions, float.MaxValue, .5f, 1250, true, MathUtil.CreatePointsOnLine(Boundaries.BottomRight + new Vector2(-7500, 0), Boundaries.TopRight + new Vector2(-7500, 0), 10)) { Name = "middle" },
                new APath(EFactions, float.MaxValue, .5f, 1250, true, MathUtil.CreatePointsOnLine(Boundaries.BottomRight + new Vector2(-7000, 0), Boundaries.TopRight + new Vector2(-7000, 0), 10)) { Name = "top" },
                new APath(EFactions, float.MaxValue, .5f, 1250, true, MathUtil.CreatePointsOnLine(Boundaries.BottomRight + new Vector2(-8000, 0), Boundaries.TopRight + new Vector2(-8000, 0), 10)) { Name = "bottom" },
                new ASetPath(ETargets.CIRCarrier, "middle"),
                new ASetPath(ETargets.TopCarrier, "top"),
                new ASetPath(ETargets.BottomCarrier, "bottom")
            }));
            Events.Add(new GEvent(null, 0, 1, new TTime(), new APath(EFactions, .15f, .5f, 250, true, MathUtil.CreatePointsOnCircle(Vector2.Zero, 900, 6, 1)) { AttachTo = ETargets.LargeBaseHub },
                new APath(FFactions, 5, 1, 1, true, Vector2.Zero) { AttachTo = ETargets.Host}));

            // Unlike the previous mission, the 3-second camera move carries no F_Medium buff. The
            // buff is applied only on arrival at the carrier.
            Events.Add(new GEvent(null, 0, 1, new TTime(3), new ACameraMove(ETargets.TopCarrier, 3, 3, 1800, 3, "carrier", true)));

            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("carrier"), new EventAction[]
            {
                new ABuff(ETargets.RunnersManned, float.MaxValue, BuffManager.F_Medium),
                new ACameraMove(ETargets.NearestGunboat, float.MaxValue, 2, 1800, 3, "gunboat", true)
            }) { TriggerDelay = 1 });

            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("gunboat"), new ACameraMove(ETargets.LargeBaseHub, float.MaxValue, 2, 1800, 2, "intro", true)) { TriggerDelay = 1 });

            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("intro"), new AChat(
                new Chat("There're some Talons mixed in with those Nyrceff. I hope I don't have to remind you that they're Sages."),
                new Chat("Can I ask you something before we die?", Personas.You),
                new Chat("The choice to ask is yours, to answer is mine.", Personas.Mavenbolt),
                new Chat("How did you survive the anchor blast?", Personas.You),
                new Chat("As much as I believe in Solipso's principle of Free Knowledge, a good Sage must have his secrets.", Personas.Mavenbolt),
                new Chat("I will say this: of all the macros I've written, it's capable of granting the greatest safety at the highest risk.", Personas.Mavenbolt),
                new Chat("Its power comes as much from my knowing as it does the unknowing of others.", Personas.Mavenbolt),
                new Chat("I'm glad you cleared that up.", Personas.You),
                new Chat("Haha, sorry! I can empathize. As you've likely divined, I'm a fan of riddling, not as much of being riddled.", Personas.Mavenbolt),
                new Chat("But look bright! Our threads won't rejoin The Pool today!", Personas.Mavenbolt)
                ) { Name = "intro" }) {TriggerDelay = 2});

            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new EventAction[]
            {
                new ATGen(ETargets.RunnersManned, RemoveCinLock),
                new AMusic("extinguisher"),
                new ATask("Destroy the CIR presence in the system."),
                new AGen(CameraManager.CameraMoves.Clear, false),
                new APriorityAdjust(ETargets.RunnersManned, 2, 2, true),
                new APriorityAdjust(ETargets.Host, 6, 6, true)
            }) { TriggerDelay = 1 });

            Events.Add(new GEvent(null, 0, 1, new TBCircle(1250, ETargets.Mavenbolt, ETargets.CIR, 1), new AComment(new Chat("You who hold hands in a ring of agreement, falling freely through the air, I am the rushing ground!", Personas.Mavenbolt))));
            // Created only after the intro chat: every 20 seconds a "wave" spawn from the hub with
            // MaxEntityClamp = 4. It passes 3 where the earlier spawns pass 1 or 2.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AEvent(new GEvent[] 
            {
                new GEvent(null, 0, 0, new TTime(20), 
                new ASpawnProceduralEntity("wave", ETargets.LargeBaseHub, Vector2.Zero, EnemyFaction, true, 1, 12, 3, 0.65f, 0.5f, 0.5f, 1, 1, 500, 0, 5, 5) { MaxEntityClamp = 4 })
            })));

            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Mavenbolt), new AMissionFailure("Mavenbolt was defeated.")) { TriggerDelay = 3 });

            // Same victory shape as before: all CIR down, then a 6-second delay before the "end"
            // chat that the mission end, bonus and shop below wait on.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIR, 0), new AChat(
                new Chat("You have a lot of promise, Sage.", Personas.Mavenbolt),
                new Chat("I'm starting to see why Solipso picked you for his pupil."),
                new Chat("I was not the second or third or even hundredth Sage he crowned, but Solipso chose me for his pupil because of my thread...", Personas.Mavenbolt),
                new Chat("Its width is enough to give most sentients threadburn.", Personas.Mavenbolt),
                new Chat("Should I go up to my room? This seems inappropriate.", Personas.You),
                new Chat("Threadburn, eh?", Personas.You),
                new Chat("Threadburn is what happens when a single entity channels too much thread at once.", Personas.Mavenbolt),
                new Chat("It's not as conflagrant as it sounds. There's no flash or fire. The individual just ceases to live, as if wanderlust had taken them.", Personas.Mavenbolt),
                new Chat("So how come you can handle it?", Personas.You),
                new Chat("A good question and one which only a Master Druid could answer.", Personas.Mavenbolt),
                new Chat("Your tolerance for threadwidth isn't due to a single physical characteristic, but rather an amalgam of many traits.", Personas.Mavenbolt)
                ) { Name = "end" }) { TriggerDelay = 6 });
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            // Same two-comparison check as "Outshine the Star Pupil", paying 4000 instead of 2000.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AEvent(new GEvent(null, 0, 1, new ABonusPlex(ETargets.Host, "PROdigy", 4000, "Destroy more structures and defeat more enemies than Mavenbolt."),
                new TTCompare(ETargets.Host, ETargets.Mavenbolt, delegate (Entity e) {return e.StructuresDestroyed;}, false, false),
                new TTCompare(ETargets.Host, ETargets.Mavenbolt, delegate (Entity e) {return e.KillCount;}, false, false)))));
            // TKill(ETargets.Gunboat) has no count here, so the bonus needs the LargeBaseHub
            // destroyed before the first gunboat falls, matching "before destroying a single
            // gunboat".
            Events.Add(new GEvent(null, 0, 0, new TSynch(1f, new TKill(ETargets.Gunboat), new TKill(ETargets.LargeBaseHub, 1)), new ABonusPlex(ETargets.Host, "From Hell's Heart", 3000, "Destroy base before destroying a single gunboat.")));
            // The time limit grows to 480 seconds, with 3000 plex if the last CIR falls before
            // then.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TTime(480), new TKill(ETargets.CIR, 0)), new ABonusPlex(ETargets.Host, "Impressive", 3000, "Defeat all CIR in under 480 seconds.")));
            // The shop keys off the same "end" chat as AMissionEnd, with the same Rank4E and
            // Rank5H arguments as the other three missions.
            AddRandomShop(Events, ETargets.Players, new TChatF("end"), Rank4E, Rank5H);
            #endregion 42
            #endregion Cut 'N Dried
        }
    }
}
