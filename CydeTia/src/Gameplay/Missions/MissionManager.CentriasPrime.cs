/*
 * Builds the Centrias Prime chain of missions: a story mission, six arena missions made through
 * CreateCentrianArenaMission, the Ludum Primus wave gauntlet and the Ludum Venatorium boss fight.
 * Every step is declared up front as a GEvent on the shared Events list. The steps are chained by
 * name: a named GEvent is awaited elsewhere with TEventF or TEventA, and an AChat given a Name is
 * awaited with TChatF. Each mission's events are added right after its constructor call, and the
 * columns, rows and Boundaries set for it are read by those events. Two reward values read at the
 * start are handed unchanged to the three shops.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Actions.Spawn.SuperEntity;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.GUI.DialogueSystem;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Missions
{
    /// <summary>
    /// The mission manager sets global mission items like the mission bound and
    /// the mission events.
    /// </summary>
    public static partial class MissionManager
    {
        #region Centries Prime
        /// <summary>
        /// Runs top to bottom in a fixed order: read the shop rewards, build A Straight Answer and
        /// its events, then the six arena missions, then Ludum Primus and Ludum Venatorium, each
        /// followed by its own events. Moving an Events.Add call above or below a different mission
        /// constructor changes which block it sits with, so keep each block directly after its
        /// mission.
        /// </summary>
        public static void InitCentriasPrime()
        {
            // Taken once here so the three shops below all draw from the same instances.
            InstanceBool<Equipment> iBeam = Rank4E;
            // Rank4E and Rank5H are read only once. The same two locals then reach every
            // AddRandomShop call, at the end of A Straight Answer, Ludum Primus and Ludum
            // Venatorium.
            InstanceBool<Hull> h = Rank5H;

            // Assigned only once, before the first mission is built, so every mission created in
            // this method shares the same node name.
            CurrentMissionNodeName = "Galawynde - R5";
            // Set before the Mission constructor because Level.CreateBounds reads it there. The
            // arena level generator below reuses it, so changing it resizes both the bounds and
            // the generated trailer grid.
            columns = 6;
            // Read by Level.CreateBounds, by the GetGridRect call that sets the opening bound, by
            // the city music action and by the level generator. All four must stay in step, which
            // is why they read this field instead of a literal 4.
            rows = 4;

            // The play area is a 6-by-4 grid built from the fields just set. Boundaries is read by
            // the events that follow to place the player, the thugs and the right-edge triggers,
            // so it has to be in place before them. This mission passes Rank2E, while Ludum Primus
            // passes Rank3E and Ludum Venatorium Rank1E.
            StraightAnswer = new Mission(
                                "A Straight Answer",
                                0, 0,
                                Level.CreateBounds(columns, rows),
                                default(FactionType),
                                null,
                                250f,
                                true,
                                false,
                                false,
                                null,
                                true,
                                Rank2E,
                                HullSelectType.Free);

            //Level setup
            Events.Add(new GEvent(null,
                new ASpawnLocalPlayer(new Vector2(Boundaries.Right + 250, 0), FriendlyFaction,
                    1, 0, 1, true, null, MathHelper.Pi)));
            // The cinematic lock on the host lasts until a buff later in the mission overrides it.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.State_CinLock),
                new AGen(FocusLocalShip10),
                new ABound(Level.GetGridRect(Boundaries, 4, 2, 0, rows))));

            //music
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                CreateCityAction(2, 0, 4, rows, 1f, 1f, 1f, 1f, 1f, .1f, .25f, "city")));

            //arena
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new ACreateArena(new Vector2(Boundaries.Left + 2500, 0), true, true, true, false, "kruegler", 0, FactionType.FreeLancers, 1, "arena", 20, 40, 60, 12, true, false),
                new AOccupy(ETargets.ArenaFrame),
                new AGenLevel(null, 0, 0, 0, columns, rows, HullManager.LoadAndInitTrailers, Level.GetTrailerOutskirt, Level.TrailerAttachLogic, null, null, false, FactionType.FreeLancers, 1, 0)));

            //Mission start
            Events.Add(new GEvent(null, 0, 1, new TTime(2),
                new AChat(
                    new Chat("Let me guess how this will go...", null),
                    new Chat("We're going to show up at the arena. The guy will tell us that if we want to know more about Solipso, we have to earn it.", null),
                    new Chat("Then we'll end up fighting for our life in the arena for some random piece of information, like Solipso's favorite bedtime beverage.", null),
                    new Chat("Well, then... what are we waiting for?", Personas.You)
                    ) { Name = "intro" }));

            //The thugs
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new ASpawnProceduralEntity("wave", null, new Vector2(Boundaries.Right - 2750, 0),
                    EnemyFaction, true, 1, 2, 1, .5f, .5f, .5f, 1, 3, 125, 0, 5, 5, null, nonSpook),
                new ABuff(ETargets.Wave, float.MaxValue, BuffManager.State_CinLock),
                new ATGen(ETargets.Wave, NameTriviaThug)));
            // Triggered when the host comes within 500 units of the thug wave, which makes "thugs"
            // the starting signal for the trivia dialogue.
            Events.Add(new GEvent("thugs", 0, 1, new TBCircle(500, ETargets.Wave, ETargets.Host, 1, false, true, false),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.F_Medium)));

            //Trivia
            Events.Add(new GEvent(null, 0, 1, new TEventF("thugs"),
                new AChat(
                    new Chat("Not from around here, are ya?", Personas.Centrian),
                    new Chat("Born and raised, actually.", Personas.You),
                    new Chat("Then you'll be able to answer this question: I can shake your hand with my elbow, who am I?", Personas.Centrian)
                    ) { Name = "question" }) { TriggerDelay = 2 });
            // The sixth option is the catch-all answer and gets its own reply event. "Kron
            // Moddrick" is the only option that counts as correct.
            Events.Add(new GEvent(null, 0, 1, new TChatF("question"),
                new AChatOption("Jesop Saimpants", "Thurch Floatrock", "Slag Ironhat", "Kron Moddrick", "Scrote Bloately", "All of these names are made up"))
                { TriggerDelay = .5f });
            // Any one of the four listed wrong names sets this off. Both this event and the
            // catch-all reply name their chat "incorrect", so one follow-up handles the fight for
            // either.
            Events.Add(new GEvent(null, 1, 1,
                new AChat(
                    new Chat("You have chosen... wrongly.", Personas.Centrian),
                    new Chat("What should we do with the tourist?", Personas.Centrian2),
                    new Chat("Kill?", Personas.Centrian3),
                    new Chat("Yeah, I think that's sensible.", Personas.Centrian)
                    ) { Name = "incorrect" },
                new TChatOption("Jesop Saimpants"),
                new TChatOption("Thurch Floatrock"),
                new TChatOption("Slag Ironhat"),
                new TChatOption("Scrote Bloately")));
            // Fires only when the sixth option is picked. Its chat opens with two lines of its
            // own, then repeats the last three lines of the wrong-name reply word for word, so
            // both wrong branches end in the same threat before the shared "incorrect" follow-up
            // starts the fight.
            Events.Add(new GEvent(null, 0, 1, new TChatOption("All of these names are made up"),
                new AChat(
                    new Chat("Well of course they're all made up. I ain't never heard of a naturally occurring name.", Personas.Centrian),
                    new Chat("This ain't no Centrian.", Personas.Centrian3),
                    new Chat("What should we do with the tourist?", Personas.Centrian2),
                    new Chat("Kill?", Personas.Centrian3),
                    new Chat("Yeah, I think that's sensible.", Personas.Centrian)
                    ) { Name = "incorrect" }));
            // Ending the chat named "correct" feeds three listeners further down: the one that
            // disarms the thugs and sends them off along a path, the one that removes them at the
            // right edge, and the "You Have Chosen... Wisely" bonus. None of the fight events wait
            // on this chat.
            Events.Add(new GEvent(null, 0, 1, new TChatOption("Kron Moddrick"),
                new AChat(
                    new Chat("Bah, that checks out.", Personas.Centrian),
                    new Chat("So we're not gonna mug 'em then?", Personas.Centrian2),
                    new Chat("Guess not.", Personas.Centrian),
                    new Chat("We really oughta re-evaluate our trivia-first mugging approach.", Personas.Centrian3)
                    ) { Name = "correct" }));

            //Wrong answer: fight
            Events.Add(new GEvent(null, 0, 1, new TChatF("incorrect"),
                new ATGen(ETargets.Manned, ClearDebuffs7, false),
                new APriorityAdjust(ETargets.Host, 2, 2, true),
                new AMusic("talon"),
                new AEvent(new GEvent("continue", 0, 1, new TKill(ETargets.Wave, 0, null, null)) { TriggerDelay = 3 })));

            //Right answer: the thugs leave
            Events.Add(new GEvent(null, 0, 1, new TChatF("correct"),
                new ATGen(ETargets.Manned, ClearDebuffs8, false),
                new ABuff(ETargets.Manned, float.MaxValue, BuffManager.State_Disarm),
                new APath(EFactions, 2, .5f, 1, true, new Vector2[] { new Vector2(Boundaries.Right + 1250, 0) }),
                new AEvent(new GEvent("continue", 0, 1, new TTime(3)))));
            // Takes the thugs away once they reach the right edge after the correct answer. A
            // wrong answer leads instead to a kill, which feeds "continue".
            Events.Add(new GEvent(null, 0, 1, new TChatF("correct"),
                new AEvent(EntityRemoveLogic(ETargets.Wave, new Vector2(Boundaries.Right, 0), Vector2.UnitY, Boundaries.Size.Y, 500, 3, 1))));

            //To the arena
            Events.Add(new GEvent(null, 0, 1, new TEventF("continue"),
                new AMusic("nightOrDay"),
                new ATask("Head to arena."),
                new ABound(null, 0, 0),
                new AEvent(new GEvent("arrive", 0, 1, new TBCircle(2500, ETargets.ArenaFrame, ETargets.Host, 1, true, true, false)))));
            // Fires on the same "arrive" event as the greeting below. The three-second lock covers
            // the greeting's two-second TriggerDelay plus one more second, so the host is held as
            // the dialogue opens and then released.
            Events.Add(new GEvent(null, 0, 1, new TEventF("arrive"),
                new ABuff(ETargets.Host, 3, BuffManager.State_CinLock, BuffManager.F_Medium)));
            // The chat is named "arena", and its end queues the "Leave Centries Prime." task along
            // with the uTurn trigger. No other event waits on the name.
            Events.Add(new GEvent(null, 0, 1, new TEventF("arrive"),
                new AChat(
                    new Chat("Hello! Can I speak to the Dominus of the house please?", Personas.You),
                    new Chat("And whom can I say is calling?", Personas.CentrianAttendant),
                    new Chat("A Sage.", Personas.You),
                    new Chat("By what name?", Personas.CentrianAttendant),
                    new Chat("By no name.", Personas.You),
                    new Chat("Very well...", Personas.CentrianAttendant),
                    new Chat("...", Personas.CentrianAttendant),
                    new Chat("Good orbit to you sir or ma'am. To what do I owe this visit?", Personas.DD),
                    new Chat("I'm looking for a man named Solipso.", Personas.You),
                    new Chat("Solipso? Ah yes. Normally I would've forgotten such an inconsequential visit, but you don't forget a knock at your door from The First Farworld Sage.", Personas.DD),
                    new Chat("He asked me for an escort.", Personas.DD),
                    new Chat("So I asked him, business or pleasure, and wouldn't you know it, he became indignant.", Personas.DD),
                    new Chat("I don't mind ruffling a few peacock feathers, but I'll start fanning like a Midoran servant child if it'll stop a Sage from going supernova at my doorstep.", Personas.DD),
                    new Chat("He told me they were for his wife -- though between you and me, I don't believe he's married, at least not anywhere with bells and colored glass.", Personas.DD),
                    new Chat("Either way, I assured him my gladiators are the finest in all of Galawynde, but the damage was done.", Personas.DD),
                    new Chat("He left to explore \"other options,\" and that was the very last I saw of that man.", Personas.DD),
                    new Chat("Someone should write him a macro for manners. Maybe you could? You seem to be an outstanding listener.", Personas.DD),
                    new Chat("Oh but look at me! If it's not the Skwell calling the pudding wiggly! I've talked your ear off, and there you are out in the cold of space.", Personas.DD),
                    new Chat("Can I offer you a tea? Or perhaps some cookies? They're freshly minted.", Personas.DD),
                    new Chat("Very kind of you to ask, but if that's all you know of Solipso, I should be heading out.", Personas.You),
                    new Chat("You're very well-mannered, for a Centrian!", Personas.You),
                    new Chat("A Centrian! No, my dear, I'm Skwellachi! Not everyone in this city is a smoke-sucking savage.", Personas.DD),
                    new Chat("Oh, sorry! Didn't mean to offend.", Personas.You),
                    new Chat("An understandable mistake. I wish you a good journey, Sage with no name.", Personas.DD)
                    ) { Name = "arena" }) { TriggerDelay = 2 });

            //Leaving and turning back
            Events.Add(new GEvent(null, 0, 1, new TChatF("arena"),
                new ATask("Leave Centries Prime."),
                new AEvent(new GEvent("uTurn", 0, 1, new TBRect(new Vector2(Boundaries.Right, 0), Vector2.UnitY, Boundaries.Size.Y, 5000, ETargets.Host, 1, true, true)))));
            // uTurn comes from the rectangle trigger that is queued only after the "arena" chat
            // ends. The rectangle sits at the right boundary, spans the boundary's full height and
            // uses a size of 5000, and the host must reach it. Reaching the right edge before that
            // chat ends therefore does nothing.
            Events.Add(new GEvent(null, 0, 1, new TEventF("uTurn"),
                new AChat(
                    new Chat("That was nice and easy!", Personas.You),
                    new Chat("Yeah, no running errands or getting involved in feuds or grueling battles in the arena...", null),
                    new Chat("...It's somehow disappointing.", Personas.You),
                    new Chat("You wanna go back?", null),
                    new Chat("Yeah... yeah I do.", Personas.You)
                    ) { Name = "uTurn" }));
            // The second approach is named "arrive2" and gets its own listeners. The two "arrive"
            // listeners are each capped at one firing and have already fired, so reusing the first
            // name would start nothing.
            Events.Add(new GEvent(null, 0, 1, new TChatF("uTurn"),
                new ATask("Head back to arena."),
                new AEvent(new GEvent("arrive2", 0, 1, new TBCircle(2500, ETargets.ArenaFrame, ETargets.Host, 1, true, true, false)))));
            // Unlike the first arrival, which locks for three seconds, this lock has no end
            // because the mission ends after the following dialogue.
            Events.Add(new GEvent(null, 0, 1, new TEventF("arrive2"),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Medium)));
            // The chat named "end" closes the mission. The mission end fires one second after it,
            // and the random shop also waits on it. The two-second TriggerDelay starts it after
            // the endless cinematic lock set by the event above.
            Events.Add(new GEvent(null, 0, 1, new TEventF("arrive2"),
                new AChat(
                    new Chat("Back for some tea?", Personas.DD),
                    new Chat("Yes, I'll take some tea, and do you have room for one more gladiator?", Personas.You),
                    new Chat("Hmm, The Sage with No Name... it does have a ring to it.", Personas.DD),
                    new Chat("Yes, I think you might just be a star, honey.", Personas.DD)
                    ) { Name = "end" }) { TriggerDelay = 2 });

            //The lost businessman
            Events.Add(new GEvent(null, 0, 1, new TChatF("incorrect"),
                new AEvent(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 0, null, null),
                    new ASpawnProceduralEntity("escort", ETargets.ArenaFrame, new Vector2(2000, 0),
                        EnemyFaction, true, 1, 2, 1, .65f, .5f, .5f, 1, 1, 0, 0, 5, 5, null, new Archetype[] { Archetype.Fighter }),
                    new ABuff(ETargets.Escort, float.MaxValue, BuffManager.State_Disarm),
                    new ATGen(ETargets.Escort, NameLostBusinessman, false),
                    new APath(EFactions, 2, .5f, 1, true, new Vector2[] { Vector2.Zero }) { AttachTo = ETargets.Host },
                    new APriorityAdjust(ETargets.Host, 0, 0, true)))));
            // The greeting only plays if the host reaches the businessman before attacking him.
            // "attack" firing first stops this from happening.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TEventF("attack"), new TBCircle(600, ETargets.Host, ETargets.Escort, 1, false, true, false)),
                new AChat(
                    new Chat("Hello, are you from around here?", Personas.BusinessMan),
                    new Chat("You know what? No, I'm not. I've never even been here before.", Personas.You)
                    ) { Name = "direction" }));
            // Starts two seconds after the "direction" chat ends. A sibling event below waits on
            // the same chat to start the four-second timer before the businessman leaves.
            Events.Add(new GEvent(null, 0, 1, new TChatF("direction"),
                new AComment(
                    new Chat("Oh, sorry then. I'm here on business from Duosol, looking for the anchorway.", Personas.BusinessMan)))
                { TriggerDelay = 2 });
            // If he hasn't been attacked within four seconds of asking for directions, his escort
            // flies off far out of range and the host's priority is reset.
            Events.Add(new GEvent(null, 0, 1, new TChatF("direction"),
                new AEvent(new GEvent(null, 0, 1, new TSynch(1, new TEventF("attack"), new TTime(4)),
                    new APriorityAdjust(ETargets.Host, 0, 0, true),
                    new APath(EFactions, 1e8f, .5f, 1, true, new Vector2[] { new Vector2(1e8f, 0) })))));
            // The kill must be credited to the host. If the escort dies from something else, this
            // chat never plays and the "Final Destination" bonus, which waits on the "crossways"
            // chat, is never given.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Escort, 1, ETargets.Host, null),
                new AChat(
                    new Chat("I just wanted directions!", Personas.BusinessMan),
                    new Chat("Well that was a bit hasty.", null),
                    new Chat("He looked at me crossways.", Personas.You)
                    ) { Name = "crossways" }));
            // The first time the host damages the businessman, "attack" fires and turns the
            // encounter hostile. That also blocks the greeting and the departure above.
            Events.Add(new GEvent("attack", 0, 1, new TDamage(ETargets.Host, ETargets.Escort, null, 1, true),
                new APriorityAdjust(ETargets.Host, 2, 2, true),
                new ATGen(ETargets.Escort, RemoveDisarm2, false)));
            // Added directly to Events instead of being wrapped in an AEvent, as the thugs'
            // removal is, so it is in place from the mission's start rather than queued by another
            // event. It passes 125 where the thugs' version passes 500, and 1 where that one
            // passes 3.
            Events.Add(EntityRemoveLogic(ETargets.Escort, new Vector2(Boundaries.Right, 0), Vector2.UnitY, Boundaries.Size.Y, 125, 1, 1));

            //Mission end
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1, null),
                new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            // Waits one second after the "end" chat that follows the return to the arena. Because
            // nothing else in this mission fires AMissionEnd, that chat is the only way to
            // complete it.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });

            //Bonuses
            Events.Add(new GEvent(null, 0, 1, new TChatF("correct"),
                new ABonusPlex(ETargets.Host, "You Have Chosen... Wisely", 1000, "Correctly answer thug's trivia question.")));
            // Awarded when the trivia wave dies before the host's hull drops below 99 percent, so
            // any hull damage forfeits it.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TStat(ETargets.Host, StatType.Hull, .99f, true, false, true), new TKill(ETargets.Wave, 0, null, null)),
                new ABonusPlex(ETargets.Host, "Trivial Pursuit", 1000, "Defeat Trivia Thugs without taking hull damage.")));
            // Waits on the "crossways" chat, so it needs the businessman to die to the host. That
            // encounter only spawns on the wrong-answer branch, so a correct trivia answer rules
            // this bonus out.
            Events.Add(new GEvent(null, 0, 1, new TChatF("crossways"),
                new ABonusPlex(ETargets.Host, "Final Destination", 500, "Defeat Lost Businessman.")));

            // The same equipment and hull rewards are offered in all three shops of this group.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), iBeam, h);

            #region Arena missions
            // The first arena mission is built entirely by CreateCentrianArenaMission from an
            // intro chat and a victory chat, plus an archetype list, a hull, a title and further
            // values. It passes allArchetype with a null hull. Each of the five themed missions
            // after it passes one archetype and a hull made by HullManager.DH with the "Arena"
            // tag.
            SageWithNoName = CreateCentrianArenaMission("The Sage With No Name",
                new AChat(
                    new Chat("Do you know why my gladiators are the best in The Rings?", Personas.DD),
                    new Chat("It's because none of them are slaves or servants.", Personas.DD),
                    new Chat("I prefer to think of them as coworkers -- free to come and go as they please and sharing in the profits.", Personas.DD),
                    new Chat("That's a much better arrangement than my previous arena contract.", Personas.You),
                    new Chat("Oh so you're an experienced gladiator? Wonderful! Then I won't waste your time with boring details. Just a quick introduction and let the rockets fly!", Personas.DD),
                    new Chat("Ladies, gentleman, and cybernetic beings with multiple ports, House Delooese is thrilled to present to you our newest gladiator.", Personas.DD),
                    new Chat("Could it be a vicious Antican? A proud Valoraph? Or even a stoic Sophian?", Personas.DD),
                    new Chat("All exciting possibilities, but they shrivel in comparison to what we have for you today. We have something truly special... something you've never seen...", Personas.DD),
                    new Chat("... sorry, what are you, sweetie?", Personas.DD),
                    new Chat("I don't know.", Personas.You),
                    new Chat("Right...", Personas.DD),
                    new Chat("Gender doesn't matter. Race doesn't matter. A name doesn't matter. All you need to know, is this is a Sage!", Personas.DD),
                    new Chat("Crowned and combat-ready, I give you: The Sage with No Name!", Personas.DD)),
                new AChat(
                    new Chat("Accolades, my dear Sage!", Personas.DD),
                    new Chat("I do apologize for not being able to secure you a spawnatron.", Personas.DD),
                    new Chat("Earlier I called these Centrians smoke-sucking savages. That wasn't very genteel of me.", Personas.DD),
                    new Chat("But in my defense, they do make it hard to fill the seats unless lives are on the line.", Personas.DD)),
                allArchetype, null, 1, 1, "Champion", 2000, true, false, true);

            // Grappler-themed, with a G_Spider hull tagged "Arena". Its last three flags are true,
            // true, true. Sage With No Name passes true, false, true, and the four themed missions
            // after it pass false, false, true.
            LudumLuctor = CreateCentrianArenaMission("Ludum Luctor",
                new AChat(
                    new Chat("It takes more than sparks and spectacle to keep these Centrians coming back to the ticket booth.", Personas.DD),
                    new Chat("It even takes more than violence and gambling.", Personas.DD),
                    new Chat("It takes a theme.", Personas.DD),
                    new Chat("And I, being the regular hexahedron that I am, have come up with a simple, yet engaging set of themes for your next five fights.", Personas.DD),
                    new Chat("They will be arranged according to the five archetypes of hulls, with today's fight featuring a rumble between a gaggle of grapplers.", Personas.DD),
                    new Chat("Good luck, Sage!", Personas.DD),
                    new Chat("(To the crowd): Esteemed scrap addicts, sit down, strap in, and crank up your voice boxes.", Personas.DD),
                    new Chat("We've got a pen full of Grapplers ready to tear themselves to shreds for your amusement and spare parts!", Personas.DD)),
                new AChat(
                    new Chat("What beautiful bedlam! Be sure to stop by one of our chop shops and get yourself a body mod to commemorate it.", Personas.DD),
                    new Chat("Our cyberneticists use only parts collected from competitors; get 'em while they're still hot and sparking.", Personas.DD)),
                new Archetype[] { Archetype.Grappler }, HullManager.DH(HullManager.G_Spider, "Arena"), 1, 1, "Luchador", 2000, true, true, true);
            // This is appended to Events right after LudumLuctor is created, so the trash objects
            // end up in that mission's arena.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new AGen(new VoidDelegate(HullManager.LoadTrashObjects), false),
                new AWObject(null, ETargets.ArenaFrame, Vector2.Zero, WObjectData.SpaceTumbler, 1250, 6, 8),
                new AWObject(null, ETargets.ArenaFrame, Vector2.Zero, WObjectData.CompactedTrash, 1250, 4, 6)));

            // Rogue-themed, using an R5_Aozora hull tagged "Arena". It takes the same reward
            // value, 2000, and the same trailing false, false, true flags as the themed missions
            // that follow.
            LudumLatronis = CreateCentrianArenaMission("Ludum Latronis",
                new AChat(
                    new Chat("(To the crowd): Every time we have a Rogue battle, I hear the same complaints...", Personas.DD),
                    new Chat("It's always: \"I can't see them.\" \"It's too confusing.\" \"How many times did that guy die?\"", Personas.DD),
                    new Chat("Well, switch yourself to adult mode and deal with it!", Personas.DD)),
                new AChat(
                    new Chat("(To the crowd): Is it over? Are they all dead?", Personas.DD),
                    new Chat("Our scientists are looking into it.", Personas.DD),
                    new Chat("...", Personas.DD),
                    new Chat("I'll be honest with you sage. I get a lot of complaints whenever I host a Rogue battle, but I make a killing on these \"I hate Rogues\" t-shirts available for just 9.99 pKgs.", Personas.DD)),
                new Archetype[] { Archetype.Rogue }, HullManager.DH(HullManager.R5_Aozora, "Arena"), 1, 1, "Assassin", 2000, false, false, true);

            // Uses an A_Strata hull tagged "Arena", with the title "War Machine", the same 2000
            // value and the same false, false, true flags as the Rogue and Caster missions.
            LudumArmamentarium = CreateCentrianArenaMission("Ludum Armamentarium",
                new AChat(
                    new Chat("(To the crowd): If you have any children, you might want to send their little cogs home.", Personas.DD),
                    new Chat("I'm afraid that more than one turret will meet a graphic end in this all-Arsenal battle royale!", Personas.DD)),
                new AChat(
                    new Chat("(To the crowd): Lets take a moment of silence for all the turrets that have been scrapped today.", Personas.DD),
                    new Chat("...", Personas.DD),
                    new Chat("As always, we apologize to our friends at P.I.T.A. and assure them that none of the turrets used were threaded.", Personas.DD),
                    new Chat("Hey, I bet all those pilots were threaded; where's their apology?", Personas.You),
                    new Chat("Their threads are what drove them to step into the arena against us.", null)),
                new Archetype[1], HullManager.DH(HullManager.A_Strata, "Arena"), 1, 1, "War Machine", 2000, false, false, true);

            // The archetype list for Ludum Armamentarium above is a one-element array holding the
            // default Archetype value rather than a named archetype.
            LudumMagus = CreateCentrianArenaMission("Ludum Magus",
                new AChat(
                    new Chat("(To the crowd): Indulge me, my steely stand fillers! Tonight we feast on a ballet of Caster combat!", Personas.DD),
                    new Chat("For most of you, it's as close as you'll ever get to appreciating fine art. So blog about it!", Personas.DD)),
                new AChat(
                    new Chat("(To the crowd): Oh my, my. Those luscious orbs! Those come-hither curves! Casters always get me so... spherical...", Personas.DD),
                    new Chat("Alright, you can all leave now. Get out of my arena. Out, out, out!", Personas.DD),
                    new Chat("...", Personas.You),
                    new Chat("Geez, what got into Delooese?", Personas.You),
                    new Chat("Skwell assume spherical shapes when they get... erm... excited.", null)),
                new Archetype[] { Archetype.Caster }, HullManager.DH(HullManager.C_Squid, "Arena"), 1, 1, "Grand Magus", 2000, false, false, true);

            // The last themed arena mission, Fighter-themed, using an F5_Onyx hull tagged "Arena"
            // and the title "The Last Starfighter". No events are added after it, so the next
            // events belong to Ludum Primus.
            LudumPugnator = CreateCentrianArenaMission("Ludum Pugnator",
                new AChat(
                    new Chat("(To the crowd): Today our Ludum features the fastest ships short of an anchor drive: Fighters!", Personas.DD),
                    new Chat("We've all heard the joke: \"These things aren't for pilots who think a barrel roll is a baked good...\"", Personas.DD),
                    new Chat("But guess what: they are! On sale now in our many concession stands.", Personas.DD),
                    new Chat("Get these rolls fresh from the barrel!", Personas.DD)),
                new AChat(
                    new Chat("(To the crowd): Show's over, you metal misers! Back to your shacks.", Personas.DD),
                    new Chat("...", Personas.DD),
                    new Chat("(To you): I'd hoped that this event would drive up Barrel Roll sales, but it appears I've grossly underestimated my crowd's nihilism.", Personas.DD),
                    new Chat("Our most common complaint: \"These are just rebranded Tub Biscuits!\"", Personas.DD),
                    new Chat("Can you believe that a Centrian runt, no older than twelve cycles, actually floated a biscuit in my general direction!", Personas.DD),
                    new Chat("His t-shirt read: \"If it ain't scrap, it's crap.\"", Personas.DD),
                    new Chat("That petulant little piston! If I had legs I would've given him such a punt!", Personas.DD)),
                new Archetype[] { Archetype.Fighter }, HullManager.DH(HullManager.F5_Onyx, "Arena"), 1, 1, "The Last Starfighter", 2000, false, false, true);
            #endregion

            #region Ludum Primus
            // Sets the length of the gauntlet. It is the fire cap of "waveComplete" and, through
            // the byte casts of waveCount - 1, the caps on the countdown and on
            // "spawnNextOpponent". With 10, the opening wave plus nine follow-ups give ten waves.
            // A value of 1 would make those casts 0, which these events use to mean no limit.
            byte waveCount = 10;
            // Step between successive waves' piloting skill so the total rise over the gauntlet is
            // .3: with ten waves that is .3 / 9, about .033 per wave. The byte subtraction is done
            // in int, so a waveCount of 0 would give -.3 rather than wrapping, and 1 would divide
            // by zero and yield infinity.
            float pilotingStep = .3f / (waveCount - 1);
            // Seconds from a wave's spawn until sudden death, unless that wave is cleared first.
            // Each wave spawn starts its own timer.
            float suddenDeathTime = 120;
            // Sets how early the warning starts before sudden death. With 120 and 10, the cue
            // plays at 110 seconds, then a 10-second "Sudden Death Imminent!" countdown runs to
            // 120, when the suddenDeath event fires on the same clock.
            float suddenDeathWarning = 10;

            // Ludum Primus uses a 2-by-2 grid instead of reading columns and rows, so those fields
            // keep the values set for A Straight Answer. It passes Rank3E and Free hull selection,
            // and its second bool is true where A Straight Answer passes false.
            LudumPrimus = new Mission("Ludum Primus",
                0, 0,
                Level.CreateBounds(2, 2),
                default(FactionType),
                null,
                250f,
                true,
                true,
                false,
                null,
                true,
                Rank3E,
                HullSelectType.Free);

            // The player starts 1250 units right of the origin, facing Pi. The arena and every
            // wave spawn are centered on Vector2.Zero, so the player begins at that distance from
            // them.
            Events.Add(new GEvent(null,
                new ASpawnLocalPlayer(new Vector2(1250, 0), FriendlyFaction, 1, 2, 1, true, null, MathHelper.Pi)));
            // The gladiator buffs are permanent, while the cinematic lock lasts three seconds. The
            // intro chat below starts on TTime(3), so the lock ends as the host-only intro begins.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new AGen(FocusLocalShip11, false),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_GladiatorPlayer, BuffManager.S_DamageDealtEnhance100, BuffManager.S_DamageRecievedReduction15),
                new ATGen(ETargets.Host, RecoverEntity, false),
                new ABuff(ETargets.Host, 3, BuffManager.State_CinLock)));
            // Builds the arena at the origin in its own event, apart from the player setup. Its
            // second flag is false here, where the Straight Answer arena passes true. The other
            // values, including "kruegler" and the 20, 40, 60, 12 set, are the same.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new ACreateArena(Vector2.Zero, true, false, true, false, "kruegler", 0, FactionType.FreeLancers, 1, "arena", 20, 40, 60, 12, true, false)));

            //music
            Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 1, null), new AMusic("outerRings")));
            // Switches the track on the fifth "wave" spawn, midway through the ten waves,
            // replacing the track that started with the first spawn.
            Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 5, null), new AMusic("solipso")));
            // The count 10 matches waveCount, so it only lands on the final wave while waveCount
            // stays 10. Changing the wave total without changing this moves the last track to a
            // different wave or drops it.
            Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 10, null), new AMusic("extinguisher")));

            // The intro plays three seconds in. Its end fires "start", so the first wave cannot
            // appear before the dialogue is over.
            Events.Add(new GEvent(null, 0, 1, new TTime(3),
                new AChat(
                    new Chat("You've done so excellently in your archetype battles that this next event needs no theme.", Personas.DD),
                    new Chat("In fact, YOU are the theme.", Personas.DD),
                    new Chat("This is the Ludum Primus, grandest of all events, biggest of all challenges.", Personas.DD),
                    new Chat("There are very few gladiators that have passed through this gauntlet with their lives.", Personas.DD),
                    new Chat("But I know you will, and your name, or rather lack thereof, will be forever written into the hallowed halls of The Centrias Prime Arena.", Personas.DD)
                    ) { Name = "intro" }));
            // This event has no actions and serves only as a named relay: the first wave listens
            // for "start" rather than for the chat itself, so the way the gauntlet opens can
            // change without touching the spawn.
            Events.Add(new GEvent("start", 0, 1, new TChatF("intro")));

            //waves
            Events.Add(new GEvent(null, 0, 1, new TEventF("start"),
                new ASpawnProceduralEntity("wave", null, Vector2.Zero,
                    EnemyFaction, true, 1, 2, 1, .5f, .5f, .5f, 1, 1, 1250, MathHelper.PiOver2, 5, 5, null, new Archetype[0])
                    { NumEntitiesLogic = CountCirPlayers },
                new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_Gladiator),
                new ATGen(ETargets.Wave, RecoverEntity2, false)));
            // Counts cleared waves up to waveCount, so the last firing of "waveComplete" marks the
            // end of the gauntlet. The events below that listen with TEventF react once this cap
            // is reached, while the TEventA listeners react to every clear.
            Events.Add(new GEvent("waveComplete", 0, waveCount, new TKill(ETargets.Wave, 0, null, null),
                new AGen(AnnounceOpponentDefeated, false),
                new AGen(AdvanceWave, true)));
            // Repeats without limit, once for each failure or each cleared wave, and waits three
            // seconds before bringing back the fallen gladiators. The next-wave countdown keys off
            // this event, so a wave only follows after the respawn has run.
            Events.Add(new GEvent("respawn", 0, 0, new TSynch(1, new TEventF("fail"), new TEventA("waveComplete", 1, null)),
                new ATGen(ETargets.CIRManned, RespawnAndRecover, false)) { TriggerDelay = 3 });
            // Runs on every wave spawn with no cap, so the CIR-manned ships are refreshed each
            // time an opponent appears, alongside the respawn after each clear.
            Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1, null),
                new ATGen(ETargets.CIRManned, RespawnAndRecover2, false)));
            // Fires at most waveCount - 1 times because the first wave is spawned from "start";
            // each respawn after a cleared wave queues a six-second countdown that then spawns the
            // next opponent. With ten waves, nine countdowns follow the opening wave.
            Events.Add(new GEvent(null, 0, (byte)(waveCount - 1), new TEventA("respawn", 1, null),
                new AEvent(new GEvent("nextWave", 0, 1, new TTime(6, GetIncomingOpponentMessage)))));
            // Capped at waveCount - 1 to match the countdown above, so the opening wave plus these
            // spawns give exactly waveCount waves. The float.MinValue angle differs from the
            // PiOver2 of the first wave, and each spawn raises rank by .5 and piloting by
            // pilotingStep.
            Events.Add(new GEvent("spawnNextOpponent", 0, (byte)(waveCount - 1), new TEventA("nextWave", 1, null),
                new ASpawnProceduralEntity("wave", null, Vector2.Zero,
                    EnemyFaction, true, 1, 2, 1, .5f, .5f, .5f, 1, 1, 1250, float.MinValue, 5, 5, null, new Archetype[0])
                    {
                        RankDelta = .5f,
                        PilotingDelta = pilotingStep,
                        VeteranChance = .2f,
                        NumEntitiesLogic = CountCirPlayers2
                    }));
            // GetWaveNumber decides how many times the HP and damage boost pair is
            // stacked on each wave. The boosts are applied before the gladiator setup runs.
            Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1, null),
                new ARepeat(GetWaveNumber, new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_HPBoost20, BuffManager.S_DamageDealtEnhance7_5)),
                new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_Gladiator, BuffManager.S_ShieldRegenMultiplier_Minus25),
                new ATGen(ETargets.Wave, RecoverEntity3, false)));
            // The archetype-specific setup runs on every wave spawn, and each target selector only
            // catches the hulls of its own archetype.
            Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1, null),
                new ATGen(ETargets.Fighter, NameRetiarius, false),
                new ATGen(ETargets.Grappler, NameProvocator, false),
                new ATGen(ETargets.Rogue, NameSecutor, false),
                new ATGen(ETargets.Caster, NameMurmillo, false),
                new ATGen(ETargets.Arsenal, NameHoplomachus, false)));
            // Triggers once "spawnNextOpponent" has used up its waveCount - 1 firings, so only the
            // final wave gets the large HP and damage boosts. The delay of one sixtieth of a
            // second lets the spawn land before the wave is targeted.
            Events.Add(new GEvent(null, 0, 1, new TEventF("spawnNextOpponent"),
                new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_HPBoost300, BuffManager.S_DamageDealtEnhance10),
                new ATGen(ETargets.Wave, PreparePrimusPalus, false)) { TriggerDelay = 1f / 60 });

            //end
            Events.Add(new GEvent(null, 0, 1, new TEventF("waveComplete"),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.E_Invulnerability)));
            // After the final clear there is a three-second delay, then a six-second TTime with
            // GetWinMessage, before "end" fires. So the closing chat starts about nine seconds
            // after the last wave dies, while the invulnerability set by the event above protects
            // the host.
            Events.Add(new GEvent(null, 0, 1, new TEventF("waveComplete"),
                new AEvent(new GEvent("end", 0, 1, new TTime(6, GetWinMessage)))) { TriggerDelay = 3 });
            // The chat reuses the name "end". Its finish feeds the mission end, the Primus Palus
            // bonus and the shop, all of which wait on TChatF("end").
            Events.Add(new GEvent(null, 0, 1, new TEventF("end"),
                new AChat(
                    new Chat("Unfurl the tapestries from the highest stanchions!", Personas.DD),
                    new Chat("You are a legend!", Personas.DD)
                    ) { Name = "end" }));
            // A one-second pause after the closing chat before the mission ends, the same as in
            // the other missions here.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });
            // The failure fires three seconds after the host runs out of lives. It sits next to
            // the respawn loop, which brings back CIR-manned ships after "fail" or a clear.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1, null),
                new AMissionFailure("K.I.A")) { TriggerDelay = 3 });

            //sudden death
            Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1, null),
                new AEvent(true, new GEvent(null, 0, 1, new TTime(suddenDeathTime - suddenDeathWarning),
                    new ACue(SBType.Ability, "waypointArrive"),
                    new AEvent(true, new GEvent(null, 0, 1, new TTime(suddenDeathWarning, "Sudden Death Imminent!")))))));
            // Each spawned wave starts a fresh timer. Sudden death fires after suddenDeathTime
            // seconds unless "waveComplete" fires first, which with the values here is 120
            // seconds.
            Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1, null),
                new AEvent(true, new GEvent("suddenDeath", 0, 1, new TSynch(1, new TEventA("waveComplete", 1, null), new TTime(suddenDeathTime)),
                    new ABuff(ETargets.Manned, float.MaxValue, BuffManager.S_SuddenDeath),
                    new AGen(AnnounceSuddenDeath, false),
                    new ACue(SBType.Ability, "waypointArrive")))));
            // Refreshes the players both after a wave is cleared and when a new opponent spawns,
            // with no cap on repeats.
            Events.Add(new GEvent(null, 1, 0,
                new ATGen(ETargets.Players, RemoveSuddenDeath, false),
                new TEventA("waveComplete", 1, null),
                new TEventA("spawnNextOpponent", 1, null)));

            // Tied to the closing chat rather than to the final clear, so the 4000 bonus is given
            // together with the mission end and the shop.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new ABonusPlex(ETargets.Host, "Primus Palus", 4000, "Defeat all enemies.")));

            // Unlike the Straight Answer shop, which targets Host, this one targets Players. The
            // rewards are still the iBeam and h locals read at the start.
            AddRandomShop(Events, ETargets.Players, new TChatF("end"), iBeam, h);
            #endregion

            #region Ludum Venatorium
            // Built on a 2-by-2 grid with Rank1E and default(HullSelectType). The player's hull
            // comes from the fixed G_Spider "Bevo" template passed to the spawn below, where the
            // other missions pass null.
            LudumVenatorium = new Mission("Ludum Venatorium",
                0, 0,
                Level.CreateBounds(2, 2),
                default(FactionType),
                null,
                250f,
                false,
                false,
                false,
                null,
                false,
                Rank1E,
                default(HullSelectType));

            // The spawn passes false where the other two missions pass true, together with a fixed
            // hull built by HullManager.DH from G_Spider with the "Bevo" tag.
            Events.Add(new GEvent(null,
                new ASpawnLocalPlayer(new Vector2(1250, 0), FriendlyFaction, 1, 2, 1, false, HullManager.DH(HullManager.G_Spider, "Bevo"), MathHelper.Pi)));
            // Fills the hangar with G_Spider for FactionType.CIR at the start. Once the fight is
            // accepted, the "yes" chat swaps this for AHangar(null, FactionType.Runners).
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new AGen(FocusLocalShip12, false),
                new AHangar(HullManager.G_Spider, FactionType.CIR)));
            // Starts at two seconds. Its end shows the two answers, and the whole fight waits on
            // the "Sure" branch.
            Events.Add(new GEvent(null, 0, 1, new TTime(2),
                new AChat(
                    new Chat("You've earned a place amongst the greatest gladiators in history, Sage.", Personas.DD),
                    new Chat("Speaking of which, did you know that the ancient Solarians would make spectacles of wild and enraged animals in the arena?", Personas.DD),
                    new Chat("The practice continued well into the Computer Age as a matter of fact.", Personas.DD),
                    new Chat("We're more civilized than that, of course, but have you ever heard of a B.E.V.0?", Personas.DD),
                    new Chat("Bevo?", Personas.You),
                    new Chat("Burly Engagement Vehicle Zero.", Personas.DD),
                    new Chat("How does this involve me?", Personas.You),
                    new Chat("I wish for you to fight one.", Personas.DD),
                    new Chat("How about it? One last spectacular battle before your legend is spoken in past-tense?", Personas.DD),
                    new Chat("I won't mince words. It will be difficult, but I will grant you this magnificent G5 Kumo should you participate.", Personas.DD),
                    new Chat("It will be yours to keep if... when you win.", Personas.DD)
                    ) { Name = "intro" }));
            // The two option texts must match the TChatOption strings below exactly, since each
            // branch listens for its option by that text.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new AChatOption("Sure", "No thanks")) { TriggerDelay = .25f });
            // The hangar reset and the boss spawn wait on the "yes" chat, so declining skips
            // straight to the end dialogue.
            Events.Add(new GEvent(null, 0, 1, new TChatOption("Sure"),
                new AChat(
                    new Chat("Excellent! This spectacle should get my edges nice and beveled.", Personas.DD)
                    ) { Name = "yes" }) { TriggerDelay = .25f });
            // Declining leads straight to the chat named "end", which fires the mission end and
            // the shop. The arena, boss and crates wait on "yes", and the reward hull waits on the
            // boss kill, so none of them run on this path.
            Events.Add(new GEvent(null, 0, 1, new TChatOption("No thanks"),
                new AChat(
                    new Chat("Although I shall miss you with every vesicle and cisterna of my endoplasmic reticulum, I dare not hold you any longer.", Personas.DD),
                    new Chat("Your brilliance must be shared with the stars.", Personas.DD),
                    new Chat("Keep them humble.", Personas.DD)
                    ) { Name = "end" }));

            //the fight
            Events.Add(new GEvent(null, 0, 1, new TChatF("yes"),
                new AHangar(null, FactionType.Runners),
                new ACreateArena(Vector2.Zero, true, true, false, false, "kruegler", 0, FactionType.FreeLancers, 1, "arena", 20, 40, 60, 12, true, false)));
            // Fires on the same "yes" chat as the arena event above. The boss spawns at -1250 on
            // the opposite side from the player's 1250 and receives stacked permanent damage, HP,
            // handling and shield buffs. The two-second lock on non-super entities ends as "Let
            // the games begin!" plays with its two-second delay.
            Events.Add(new GEvent(null, 0, 1, new TChatF("yes"),
                new ATGen(ETargets.Host, SpawnEntityFully, false),
                new AGen(ShowHudAndLoadTrash, false),
                new ASpawnTemplateEntity("boss", null, new Vector2(-1250, 0), EnemyFaction, true, 1, 2, 1, 1, .5f, .5f, 1, 1, 0, 0, null,
                    new HullTemplateData[] { HullManager.DH(HullManager.D_Bull, "Toro") }),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_LinkBuff, BuffManager.E_LinkHaste),
                new ATGen(ETargets.Host, RecoverEntity4, false),
                new ABuff(ETargets.Boss, float.MaxValue,
                    BuffManager.S_DamageDealtEnhance100,
                    BuffManager.S_DamageDealtEnhance50,
                    BuffManager.S_DamageRecievedReduction50,
                    BuffManager.S_ManueverHinder50,
                    BuffManager.S_Manuever25,
                    BuffManager.S_HPBoost500,
                    BuffManager.S_HPBoost300,
                    BuffManager.S_ShieldRegenMultiplier_Minus50,
                    BuffManager.S_ShieldRegenMultiplier_Minus25,
                    BuffManager.State_Phase),
                new ABuff(ETargets.Boss, float.MaxValue, BuffManager.DSP_VeryStrong_StrongSpread_WithFade) { Direction = new HalfVector2(1, 0) },
                new ATGen(ETargets.Boss, PrepareBev0, false),
                new ABuff(ETargets.NonSuperEntity, 2, BuffManager.State_CinLock)));
            // The two-second delay lines the music and the announcer's line up with the end of the
            // two-second lock set in the fight setup.
            Events.Add(new GEvent(null, 0, 1, new TChatF("yes"),
                new AMusic("extinguisher"),
                new AComment(new Chat("Let the games begin!", Personas.DD))) { TriggerDelay = 2 });

            //the charge
            Events.Add(new GEvent(null, 0, 0, new TAbilityActivation(ETargets.Boss, new EAbilities(new ushort[] { AbilityManager.MN_BEVOCharge.ID }), 1, null),
                new ABuff(ETargets.Boss, 3.5f, BuffManager.State_CinLock, BuffManager.S_DamageRecievedAmplify50)));
            // The fade runs one second after each charge so it lasts past the
            // three-and-a-half-second stun window.
            Events.Add(new GEvent(null, 0, 0, new TAbilityActivation(ETargets.Boss, new EAbilities(new ushort[] { AbilityManager.MN_BEVOCharge.ID }), 1, null),
                new ABuff(ETargets.Boss, MissionFadeInTime, BuffManager.F_HardNoGraphic)) { TriggerDelay = 1 });
            // This is the third of three uncapped listeners on each BEVOCharge activation. The
            // first sets a 3.5-second lock with 50 percent more damage taken, the second starts
            // the fade one second later, and this one plays the effect at once.
            Events.Add(new GEvent(null, 0, 0, new TAbilityActivation(ETargets.Boss, new EAbilities(new ushort[] { AbilityManager.MN_BEVOCharge.ID }), 1, null),
                new ATGen(ETargets.Boss, PlaySageSurgeEffect, false)));

            //crates
            Events.Add(new GEvent(null, 0, 1, new TChatF("yes"),
                new AWObject("crate", null, Vector2.Zero, WObjectData.ExplosiveBarrel, 1250, 6, 6),
                new AWObject("crate", null, Vector2.Zero, WObjectData.SpaceTumbler, 1250, 6, 6),
                new AWObject("crate", null, Vector2.Zero, WObjectData.CompactedTrash, 1250, 6, 6)));
            // Repeats each time six crates are destroyed, putting two of each kind back in place.
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.Crate, 6, null, null),
                new AWObject("crate", null, Vector2.Zero, WObjectData.ExplosiveBarrel, 1250, 2, 2),
                new AWObject("crate", null, Vector2.Zero, WObjectData.SpaceTumbler, 1250, 2, 2),
                new AWObject("crate", null, Vector2.Zero, WObjectData.CompactedTrash, 1250, 2, 2)));

            //end
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Boss, 1, null, null),
                new ATGen(ETargets.Wave, KillEntity, false)));
            // The kill sweep on Wave runs at once through the sibling event above, while this chat
            // waits five seconds. The chat reuses the "end" name, so the mission end and the shop
            // follow it in the same way as after a refusal.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Boss, 1, null, null),
                new AChat(
                    new Chat("Bravo! Bravissimo! A magnificent show.", Personas.DD),
                    new Chat("You've earned your hull, Sage, not to mention the adulation of a galaxy.", Personas.DD),
                    new Chat("Although I shall miss you with every vesicle and cisterna of my endoplasmic reticulum, I dare not hold you any longer.", Personas.DD),
                    new Chat("Your brilliance must be shared with the stars.", Personas.DD),
                    new Chat("Keep them humble.", Personas.DD)
                    ) { Name = "end" }) { TriggerDelay = 5 });
            // The failure fires three seconds after the host's lives run out and does not depend
            // on the boss, so losing the fight ends the mission without the "end" chat.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1, null),
                new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            // Runs one second after either "end" chat, the refusal or the victory, since both
            // carry the same name.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
                new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });

            //Bonuses
            Events.Add(new GEvent(null, 0, 1,
                new TSynch(1,
                    new TAbilityHit(ETargets.Boss, ETargets.Host, new EAbilities(new ushort[] { AbilityManager.MN_BEVOCharge.ID }), 1, null),
                    new TKill(ETargets.Boss, 1, null, null)),
                new ABonusPlex(ETargets.Host, "Ole", 1500, "Defeat B.E.V.0 without getting hit by its charge.")));
            // Awarded only when the boss dies before the 240-second timer runs out.
            Events.Add(new GEvent(null, 0, 1,
                new TSynch(1, new TTime(240), new TKill(ETargets.Boss, 1, null, null)),
                new ABonusPlex(ETargets.Host, "Matador", 1500, "Defeat B.E.V.0 in under 240 seconds.")));
            // Fires on the boss kill itself, not on the end chat, so the G_Spider hull is granted
            // five seconds before the victory dialogue. It can never fire after a refusal because
            // the boss is never spawned.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Boss, 1, null, null),
                new ABonusHull(ETargets.Host, null, HullManager.G_Spider.ID, null)));

            // Reached on both branches, because the refusal and the victory both end in a chat
            // named "end". The shop targets Players and offers the same iBeam and h rewards as the
            // other two shops.
            AddRandomShop(Events, ETargets.Players, new TChatF("end"), iBeam, h);
            #endregion
        }
        #endregion
    }
}
