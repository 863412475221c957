/*
 * Builds and holds the mission map as a static registry of named nodes, each with a map position,
 * prerequisite names, an optional extra unlock predicate and a description, and answers queries
 * over those nodes. Initialize must run first: it adds every node, attaches descriptions,
 * registers one-time chats whose unlock predicates read node completion whenever they are asked,
 * and then, because FREE is defined on this line, replaces most prerequisites through
 * LockAllNodesButIntro. FinalInit runs later, once MissionManager.Missions is filled, to open each
 * node's starting missions. The seen flags for chats are kept in Pilot.OneTimeDialogues, so shown
 * chats persist through saves.
 */
#define FREE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CydeTia.Gameplay.Managers;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Util.DataStructures;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;


using CydeTia.Gameplay.Missions;
using CydeTia.GUI.DialogueSystem;


namespace CydeTia.Gameplay.Missions {
    // Manages all mission nodes on the map.
    public static class MapManager {
        // Story Nodes
        public static string IntroName = "Litter Glitter Galaxy";
        /// <summary>
        /// The cluster name is the hub key. Twelve nodes list it as their only prerequisite, and
        /// the Bozeman, Niandros and chat predicates test Dependencies.Contains against it. These
        /// fields are plain mutable statics, so assigning a new value after Initialize leaves the
        /// dictionary keys unchanged, and MissionNodes[ChackCluster] would then throw
        /// KeyNotFoundException.
        /// </summary>
        public static string ChackCluster = "Chakravarthi Cluster";
        /// <summary>
        /// SixthRing, FifthRing, FourthRing and ThirdRing hold the names of the inner chain nodes,
        /// not numbers. The prerequisite arrays and SetDescriptions both go through these fields,
        /// so changing one of these strings before Initialize renames that node consistently for
        /// every use in this class.
        /// </summary>
        public static string SixthRing = "Thron";
        public static string FifthRing = "Duo";
        public static string FourthRing = "Ezcoja";
        public static string ThirdRing = "Pudisnext";

        // Extra Nodes
        public static string Hidden = "Hidden";

        /// <summary>
        /// Initialize fills this with seven radii, 1 through 7.
        /// </summary>
        public static float[] RingRadii;

        /// <summary>
        /// This stays null until Initialize runs, so any other member that reads it throws
        /// NullReferenceException if it is called earlier. Initialize assigns a new dictionary
        /// rather than clearing the old one, so a MissionNode reference kept from an earlier
        /// Initialize is not the node these methods see afterwards.
        /// </summary>
        public static Dictionary<string, MissionNode> MissionNodes;

        /// <summary>
        /// Maps a chat key to its chat. The same keys appear in OneTimeDialogueUnlocks and in
        /// Pilot.OneTimeDialogues, where the seen flag is kept. Only InitOneTimeDialogues writes to
        /// this dictionary.
        /// </summary>
        private static Dictionary<string, AChat> OneTimeDialogues;
        /// <summary>
        /// The predicates are stored here and run only inside GetOneTimeChat, so each one reflects
        /// the game state at that call rather than at registration.
        /// </summary>
        private static Dictionary<string, OutDelegate<bool>> OneTimeDialogueUnlocks;

        /// <summary>
        /// Each call rebuilds the whole map. It adds 28 nodes: 24 Story, 2 Challange and 2
        /// NonSelecteable. MissionNodes receives them in the order of these calls, but the
        /// Dictionary contract does not promise that enumeration below follows this order.
        /// </summary>
        public static void Initialize() {
            // These are the values 1 through 7 in order. Any code indexing by ring count needs at
            // most 7 entries.
            RingRadii = new float[] { 1, 2, 3, 4, 5, 6, 7 };

            // Nodes -----
            MissionNodes = new Dictionary<string, MissionNode>();

            // Ring 2.
            AddMissionNode(new MissionNode(IntroName, 4.25f, 30,
                MissionNodeType.Story, true));

            // The float and int arguments are the node's position on the map. Prerequisite names
            // must match nodes registered in this method.
            AddMissionNode(new MissionNode("Austrellis 5", 3.5f, 170,
                MissionNodeType.Story,
                true,
                new string[] { IntroName }));

            // The opening nodes form a strict chain. Each one names only the node added just
            // before it: intro, then Austrellis 5, then Teclado Galaxy, then the cluster.
            AddMissionNode(new MissionNode("Teclado Galaxy", 4.15f, 120,
                MissionNodeType.Story,
                true,
                new string[] { "Austrellis 5" }));

            // Every node from Hoopiter through Lowallow names only this node as its prerequisite.
            // That is what lets the counting predicates below pick out exactly that group with
            // Dependencies.Contains(ChackCluster).
            AddMissionNode(new MissionNode(ChackCluster, 4.05f, 220,
                MissionNodeType.Story,
                true,
                new string[] { "Teclado Galaxy" }));

            // Ring 3.
            AddMissionNode(new MissionNode("Hoopiter - R3", 5.4f, 140,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            // The " - R3" suffix is part of the key, so SetDescriptions and any lookup by name
            // must include it. Nodes without a suffix, such as Bozeman and Niandros, are keyed by
            // the bare name.
            AddMissionNode(new MissionNode("Metrova - R3", 5.15f, 286,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            // Hoopiter, Metrova and Black Furrow share the single hub prerequisite and do not list
            // one another, so nothing here orders the three among themselves.
            AddMissionNode(new MissionNode("Black Furrow - R3", 6.25f, 312,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            // Ring 4.
            AddMissionNode(new MissionNode("Remembrance - R4", 5.45f, 256,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            // Fairstone is also one of the four names Niandros lists. Finishing it therefore
            // counts both toward the hub thresholds used by Bozeman and the chats and toward
            // Niandros' listed prerequisites.
            AddMissionNode(new MissionNode("Fairstone - R4", 4.95f, 232,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            // The ring labels in the comments are only labels. No ring number is passed to
            // MissionNode, and the " - R4" suffix in the name is the only trace of it in the data.
            AddMissionNode(new MissionNode("Shaveranda - R4", 3.1f, 34,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            AddMissionNode(new MissionNode("Nightona - R4", 2.9f, 80,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            // The lambda is stored here, not run. It scans MissionNodes each time it is invoked,
            // so it also sees the ring 5 nodes added after Bozeman. Example: Hoopiter, Metrova,
            // Black Furrow, Remembrance, Fairstone and Greasehaven fully complete give a count of
            // 6 and the test passes. Five of them plus a sixth at 0.5 give 5, and it fails.
            AddMissionNode(new MissionNode("Bozeman", 6.05f, 90,
                MissionNodeType.Story, true) {
                SpecialCaseUnlock = (() => {
                    // Twelve nodes list ChackCluster as a prerequisite: Hoopiter, Metrova, Black
                    // Furrow, Remembrance, Fairstone, Shaveranda, Nightona, Greasehaven,
                    // Galawynde, Milky Way, Zorasura Crescent and Lowallow. Bozeman opens once any
                    // 6 of them are fully complete. Bozeman has no prerequisites of its own, so it
                    // never counts toward this total.
                    return GetNumStoryNodesCompleted(n =>
                       n.Dependencies.Contains(ChackCluster)) >= 6;
                })
            });

            // Ring 5.
            AddMissionNode(new MissionNode("Greasehaven - R5", 5.1f, 207,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            // The ring 5 entries follow the ring 3 and 4 pattern: the one hub prerequisite, a " -
            // R5" suffix in the key, and a description set later in SetDescriptions under that
            // same full name.
            AddMissionNode(new MissionNode("Galawynde - R5", 4.275f, 27,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            AddMissionNode(new MissionNode("Milky Way - R5", 3.05f, 110,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            // Zorasura Crescent is, like Lowallow below and Fairstone above, one of the names
            // Niandros lists, so it counts toward both unlock paths of Niandros.
            AddMissionNode(new MissionNode("Zorasura Crescent - R5", 2.75f, 290,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            // Lowallow is the last node added with the hub prerequisite. Once this line runs, the
            // group matched by Dependencies.Contains(ChackCluster) holds its full twelve.
            AddMissionNode(new MissionNode("Lowallow - R5", 6.125f, 342,
                MissionNodeType.Story,
                true,
                new string[] { ChackCluster }));

            AddMissionNode(new MissionNode("Niandros", 6.95f, 352,
                MissionNodeType.Story,
                true,
                new string[] { "Fairstone - R4",
                        "Zorasura Crescent - R5",
                        "Lowallow - R5",
                        "Bozeman" }) {
                // Niandros opens either through its four listed prerequisites or through this
                // path: 9 of the 12 nodes that depend on ChackCluster fully complete. "Bozeman"
                // appears in its list, so the ordinary path needs Bozeman finished too.
                SpecialCaseUnlock = (() => {
                    // This uses the same predicate as Bozeman with a higher threshold, so reaching
                    // 9 here means Bozeman's test of at least 6 holds too. Example: 9 hub nodes
                    // complete gives 9 >= 9 for Niandros and 9 >= 6 for Bozeman. With 8 complete,
                    // only Bozeman's test passes.
                    return GetNumStoryNodesCompleted(n =>
                       n.Dependencies.Contains(ChackCluster)) >= 9;
                })
            });

            // Ring 6.
            AddMissionNode(new MissionNode("Outpost Nine", 6.8f, 196,
                MissionNodeType.Story,
                true,
                new string[] { "Niandros" }));

            // The inner-ring nodes sit at 0 and just below a whole-number value (5.99, 4.99, 3.99,
            // 2.99, 1.99). They form a single chain: Outpost Nine → Thron → Duo → Ezcoja →
            // Pudisnext → Atamdwell.
            AddMissionNode(new MissionNode(SixthRing, 5.99f, 0,
                MissionNodeType.Story,
                true,
                new string[] { "Outpost Nine" }));

            // Ring 7.
            AddMissionNode(new MissionNode(FifthRing, 4.99f, 0,
                MissionNodeType.Story,
                true,
                new string[] {
                        SixthRing
                    }
            ));

            // Ring 8.
            AddMissionNode(new MissionNode(FourthRing, 3.99f, 0,
                MissionNodeType.Story,
                true,
                new string[] {
                        FifthRing
                    }
            ));

            // Ring 9.
            AddMissionNode(new MissionNode(ThirdRing, 2.99f, 0,
                MissionNodeType.Story,
                true,
                new string[] {
                        FourthRing
                    }
            ));

            // Ring 0.
            AddMissionNode(new MissionNode("Atamdwell", 1.99f, 0,
                MissionNodeType.Story,
                true,
                new string[] {
                        ThirdRing
                    }
            ));

            // Center.
            AddMissionNode(new MissionNode("Scenarios", 5.25f, 60,
                MissionNodeType.Challange,
                false)
            {
                SpecialCaseUnlock = TitleMainScreen.ScenariosUnlocked
            });

            // SpecialCaseUnlock takes the method group itself, so
            // TitleMainScreen.RostrumArcadeUnlocked is evaluated each time the unlock is checked,
            // not once here.
            AddMissionNode(new MissionNode("Rostrum Arcade", 6.25f, 60,
                MissionNodeType.Challange,
                false)
            {
                SpecialCaseUnlock = TitleMainScreen.RostrumArcadeUnlocked
            });

            // Multiplayer Place Holder
            AddMissionNode(new MissionNode("Multiplayer", 6.75f, 0,
                MissionNodeType.NonSelecteable,
                false,
                new string[] { "Locked" }
            ));

            // Place Holder
            AddMissionNode(new MissionNode(Hidden, 1f, 0,
                MissionNodeType.NonSelecteable,
                false,
                new string[] { "Locked" }
            ));

            // Descriptions and chat registration come after every AddMissionNode call because they
            // index MissionNodes by name. The lock step must come last so that it covers every
            // node added above it.
            SetDescriptions();
            // AddOneTimeDialogue, called from here, reads and writes Pilot.OneTimeDialogues. That
            // dictionary must therefore already exist when Initialize runs, or the first
            // ContainsKey call fails with NullReferenceException.
            InitOneTimeDialogues();

            // Only the intro node keeps its real prerequisites after this call. The method is
            // [Conditional("FREE")], so the call is compiled in only while FREE is defined in this
            // file, as it is at the top. Because it runs after every node exists, it also
            // overwrites the prerequisites of the nodes added last, such as Multiplayer and
            // Hidden.
            LockAllNodesButIntro();
        }
        /// <summary>
        /// This sets text for 26 of the 28 nodes. Multiplayer and Hidden are not assigned here, so
        /// they keep whatever Description the MissionNode constructor gives them. These are plain
        /// assignments, so running this a second time only writes the same text again.
        /// </summary>
        private static void SetDescriptions() {
            // Each indexer here throws KeyNotFoundException if a name differs from the string used
            // in AddMissionNode. This literal must stay equal to IntroName, and the plain string
            // literals below must match their node names character for character.
            MissionNodes["Litter Glitter Galaxy"].Description =
@"The Litter Glitter Galaxy tests the lower limits of what might be defined as a Dwarf Galaxy; it's more of a nebula gone wild. The few astronomers that have cared to mention it in their research agree that it was likely discharged by a massive collision in The Galawynde Galaxy, which looms directly over The Litter Glitter at nearly 500 times its stellar mass.||The name for this handful of stars comes from the well-known fact that they're used as The Galawynde's junkyard. Most of the garbage generated by the densely populated systems around Centrias ends up here. But it's important to note that it is not as much exported as it is imported. The entrepreneurs of Litter Glitter tow away the trash often without contract or consent. If they didn't haul it all the way out of the galaxy, Centrians looking for scrap to craft their new arms or knees would swarm it like termites on a dry twig.";
            // In a verbatim @"" string a doubled quote "" becomes one quote character. That is how
            // the nickname inside this text is quoted.
            MissionNodes[ChackCluster].Description =
@"Long before the construction of The Fourth Ring, a legendary Solarian explorer by the name of Chakravarthi laid claim to this cluster. It bears his name to this day, but the CIR does not acknowledge the sovereignty of his descendants. All but one member of the Chakravarthi family have fled the cluster, the great grandson of Gautam Chakravarthi, a man known as Tom Chak by birth but ""The Sleepy Sage"" by reputation. He peacefully rests amongst the glossy stone arms of Midoran architecture under the violet light of their sky-wide star, The Planter's Lantern. The CIR have deemed that Extinguishing Tom Chak would not be worth the losses they'd suffer. He continues to exist in plain sight with one very simple philosophy: leave him to his dreams, and he won't alter your reality.";
            // The ring 3 texts begin with a bracketed title and "RANK 3", which matches the " -
            // R3" in the key. Nothing in the code ties the two together, so changing one does not
            // update the other.
            MissionNodes["Hoopiter - R3"].Description =
@"[Express Banking] - RANK 3||Hapty's notes: You won't be looking for a person here; you'll be looking for a place. It's a seedy little Stratum-Stop called Ringshade, nestled behind a planet that the locals call ""El Sombrero.""  Solipso didn't seem to have any significant contact here, but be careful; I observed three muggings during his hour-long stay.";
            MissionNodes["Metrova - R3"].Description =
@"[Dronezig Dilemma] - RANK 3||Hapty's Notes: I hesitated to list this site. Solipso just popped in and out of a factory, so at least finding your mark will be easy. But you're not gonna like what this factory makes: drones. And it's got a whole nebula of them guarding the facility. The good news is that these drones are dumb and just as distrusting of background stellar radiation as they are of cloaked vessels. I recommend using this to your advantage; then again, you could harvest a neat bit of plex from their scrap.";
            MissionNodes["Black Furrow - R3"].Description =
@"[The Big Top is your Last Stop] - RANK 3||Hapty's Notes: I have 120 senses, and there wasn't a thing in this dim spittle of a galaxy to hold my attention. Why any sensible entrepreneur would establish a Wander Ward, a place constructed for the specific purpose of staving off wanderlust, here is beyond me. Maybe the space rights were cheap. Certainly wasn't enough to convince Solipso to take up residency; he just dropped by for a quick visit. I assume he meant to visit someone.";
            // The rank 4 texts keep the same "[title] - RANK 4||" layout. The "||" sequence is
            // stored exactly as typed, and nothing in this class splits it.
            MissionNodes["Remembrance - R4"].Description =
@"[Starcophagus] - RANK 4||Hapty's Notes: Solipso visited a grave in this galaxy, but I don't think he was there to pay condolences. Find the grave, and I'm certain you'll discover the reason for his visit. Sounds easy enough, doesn't it? Well I should mention that this is a traveling graveyard. It roams the Remembrance Galaxy, shepherded by The Caretaker, a heavily-threaded AI that is programmed to permit access only to the close friends and family of its permanent residents. You're not on that list.";
            MissionNodes["Fairstone - R4"].Description =
@"[Science and Mischief] - RANK 4||Hapty's Notes: Sages are eccentric beings by nature. But your contact in this galaxy stands out as strange in a crowd of weirdoes. This Valoraphim woman is a self-proclaimed ""scientist,"" and although I don't question her methods, her contributions are downright dubious. You can judge for yourself if you find her. Despite that her home is something of a beacon, she won't be easy to find. It's never in one place for very long. With any luck, she'll still be in the galaxy, ""experimenting"" in new locations.";
            MissionNodes["Shaveranda - R4"].Description =
@"[Aktel Passage] - RANK 4||Hapty's Notes: The Aktel Passage that connects the Galawynde to the Mohmil's home-galaxy of Keese is arguably the most treacherous strip of space in the universe. The trip consists of five clipways, which, of course, are safe enough once you've entered anchorspace. But you're guaranteed to be accosted by thieves, merchants, and those that straddle both professions during every course adjustment. Your contact is something of a local legend, known for having run The Aktel Passage over a thousand times without losing his cargo, a Mohmish trucker by the name of Milus ""Whiskers"" Muc'Mil. There's no telling exactly where he'll be, but chances are you'll find him somewhere along the passage. Start at the fingertips of the Shaveranda Galaxy, and don't stop until you reach the arms of Keese.";
            MissionNodes["Nightona - R4"].Description =
@"[STL Racing] - RANK 4||Hapty's Notes: Any old tugboat can circle the universe through anchorspace in two days, so why people still watch Slower Than Light races is beyond me. But if STL racing tickles your toes, you'll find no greater spectacle than the Nightona Circuit. I'm fairly certain Solipso came here to buy a custom ship from one of the local track-heads. Unfortunately, he shipped it out in a crate, so I'm not sure what model it was. Your job will be to find out everything you can about that ship, right down to the last mod, so I can identify it. And let's hope it's wasn't a Rogue-class hull."; ;
            MissionNodes["Greasehaven - R5"].Description =
@"[Burger Wars] - RANK 5||Hapty's Notes: A Sage can materialize a banquet from the Subrostrum if he puts his mind to it. In fact, hearsay has it that Solipso is quite a chef, so why he would stop by Skwell Burger for hyper-food is beyond me. I wager he wasn't just stopping by for a number 1 with extra skimmings. Have a chat with the manager and find out about Solipso's order.";
            MissionNodes["Galawynde - R5"].Description =
@"[Centrias Prime - Wealth and Blood] - RANK 5||Hapty's Notes: There are some nice places in the Galawynde Galaxy. Centrias isn't one of them. ""Wretched hive of scum and villainy"" doesn't do this planet justice. There are enormous factories on the surface built with the exclusive purpose of generating thick clouds of acrid smoke so that the inhabitants can save on cigar costs. I don't recommend landing. Luckily, you won't have to, but your destination may be just as unsavory. Solipso's contact here was a dominus with a prominent stable of gladiators that fight in the Centrias Prime Arena.";
            MissionNodes["Milky Way - R5"].Description =
@"[Shattered Earth] - RANK 5||Hapty's Notes: They say the Consortium of the Inner Rings was forged by two hammer blows: the annihilation of the Valoraphim homeworld of Miraval, and the shattering of Earth, homeworld of the Solarians. Both races still dwell amongst the ruins of their respective planets. The Valoraphim see it as a holy place and limit access to priests, royals, and dignitaries. However, the Solarians treat the asteroids that were once Earth as a tourist attraction. The largest contingent remnant of Earth was declared a historic site and remains uninhabited, but commerce thrives in its orbit, particularly in the city of Mammon, which is where you will find your contact. The store in question is called Athena's Aegis, which is a very adorned name for an establishment that deals in hired thugs.";
            MissionNodes["Zorasura Crescent - R5"].Description =
@"[The Sage in the Crescent] - RANK 5||Hapty's Notes: The Zorasura Galaxy was not always crescent shaped. It was once a neat spiral, not unlike our own Milky Way. Years ago, it was the site of the most brazen robbery in history. A group of Sages assaulted a CIR convoy carrying more than 1 gram of untamed duril. They were led by Julius Mavenbolt, a pupil of Solipso and your contact here should you chose to visit. Rather than letting the precious duril fall into the Sage's hands, the Extinguisher, Stygil Soheren Selomere, fired a high-caliber anchor round into the galactic bulge. The duril was scattered into individual molecules. Only Mavenbolt survived, which, consequently, makes him the only one to have ever survived the blast from an anchor round in the history of the technology; it's still not known how. The battle between the Sages and the Consortium rages to this day on the fringes of the galaxy. And although there aren't enough molecules of duril left to string together a corona, it's still crawling with Prospectors. I'd recommend waiting till you've got more fuzz beneath your belt before coming here.";
            MissionNodes["Lowallow - R5"].Description =
@"[A Spool in the Dark] - RANK 5||Hapty's Notes: Solipso's contact in this galaxy is a Sage by the name of Finn MacDougal. He shouldn't be too hard to find -- never was any good at keeping a low profile. These should be the exact coordinates of his hut. Drop by and find out what Solipso wanted.";
            // From here on the texts use regular string literals, where a quote is written \"
            // instead of doubled. Both forms store the same characters.
            MissionNodes["Austrellis 5"].Description = "Austrellis 5 is the fifth of a series of unimaginatively named galaxies that lie roughly south of the Prime Axis. It's an oft-bypassed stop along one of the many Clipways that connect the Third and Fourth Rings. The citizens of this galaxy resist the influx of outsiders by being aggressively boring and inhospitable. The UBT (Universal Bureau of Tourism) has issued a wanderlust warning.";
            MissionNodes["Teclado Galaxy"].Description = "The universe's uncontested leader in the manufacturing of Dvorak keyboards. Family friendly racetrack and traditional 22nd Century conflict resolution. Voted in the top 10,000 places to raise a family in the Fourth Stratum by \"Running with Cub\" magazine. Visit Tecaldo. ";
            MissionNodes["Bozeman"].Description = "Hapty's Notes: The spinning arms of this galaxy were dismembered during the construction of the Sixth Ring to prevent any matter from entering the channel. It's been stripped down to its shining core, beautiful to behold from the mouth of the Clipway that empties here. Gravity, heat, and general cosmic bedlam render it inaccessible to most travelers, making it a convenient location for a secluded meeting of Sages.";
            MissionNodes["Niandros"].Description = "Hapty's Notes: It's been less than a century since a ship completed the first revolution around the Seventh Ring. There was nowhere for it to go then, and there aren't many more choices today. It's not without reason that people call the Seventh Ring \"the road to-and-from nowhere.\" I can understand why Solipso would pick this place, but I can't wrap my brain around why The Consortium has started work on an eighth ring. Then again, I suppose there isn't enough space in existence to contain The Prime Sovereign's ego.";
            MissionNodes["Outpost Nine"].Description = "Solipso's Notes: The staging area for the Eighth Ring Initiative, Outpost Nine is as close to a capitol as the Consortium has in the Seventh Ring. Although its political importance is unofficial, and its tactical relevance is questionable, this outpost sees more Consortium traffic than any other place on the Ring. If Stygil is not already there, a direct assault should get her attention.";
            // This is keyed through the SixthRing field rather than a literal, so it follows the
            // node if that field's value changes before Initialize. The three lines after it do
            // the same for the other chain fields.
            MissionNodes[SixthRing].Description = "The indigenous sentients of this galaxy grew tall in the low gravity of their home planet. Although the Thronese, as they're called, are officially recognized as a starfaring race by the Consortium, their presence beyond their own atmosphere is limited. They must wear hydraulic exoskeletons to support their own weight in standardized gravity, and their giant size makes it difficult to negotiate the dimensions of most alien vessels. The ongoing \"Child of Stars\" project on Thron is an effort to create a shorter, stronger breed through natural means. Valoraphim geneticists offered to engineer dwarfism in their race, but the Thronese are fiercely independent and prefer selective mating.";
            MissionNodes[FifthRing].Description = "Before they were called Extinguishers, the Sophian Sages of the Consortium neatly parted this cluster of stars into two spiral galaxies; there's just enough breadth for the Fifth Ring to pass between them. Prime Sovereign Teros Soheren Gryan, ordered this action in response to Stellar Conservation protests. Few other celestial bodies have enjoyed this care, chiseled and penetrated by anchor weapons in the interest of expediency.||Most believe that the name for this cluster comes very obviously from the duality of its structure. A few believe it is the namesake of an early model Cydog, a cybernetic dog of Centrian origin, which resembled a dachshund in a tiny wheelchair; they were all the rage before turret-mania gripped the entire Path.";
            MissionNodes[FourthRing].Description = "Situated at the crossroads of the Fourth Ring's major Clipways, the Ezcoja Galaxy has one of the most diverse populations in the Consortium. The various peoples of Ezcoja are typically welcoming of outsiders, but the UBT (Universal Bureau of Tourism) has issued a pandemic warning.||The aggressive nanite virus that has blanketed the galaxy was handcrafted in Eidola, homeworld to a path of Solarians who employ sophisticated holoneural technology in order to appear to others not as they are, but as they chose to be: their Eidolan avatars.||The virus they created enters any suitable host and immediately constructs the Eidolan Reticulum, responsible for matriculating the Eidolan avatar.  Because it's so invasive to the host brain, the Solarian council ruled that it had to be redesigned to prompt recipients with the option to keep or metabolize the reticulum upon infection.||Despite the controversy, studies show that the vast majority of visitors to Eidola will choose to accept the reticulum. This may be due to the fact that after several centuries of breeding without concern for physical qualities, the Eidolans have become visually undelightful specimens.";
            MissionNodes[ThirdRing].Description = "Some say the Pudisnext Galaxy takes its name from a prophecy; others claim it's based on an acronym, but no consensus has been reached. Coming up with wild stories for the name's origins is one of the locals' many pastimes. Their position at the conflux of the universe's primary trade routes has left them wealthy beyond the need for labor. They fill their time with games until they're bored.||The population of arenas that popup in all corners of the galaxy and are automatically balanced by their owners' tendencies to grow tired of similar spectacle.||Larceny has become something of a sport, with the hyper-rich inviting thieves to find a way past their security systems. If they are cunning enough, rogues like the ones that roam the Rings elsewhere may ply their trade here without fear of death or dungeon.";
            MissionNodes["Atamdwell"].Description = "The golden palaces of the Valoraphim royals still glitter amongst the asteroids that were once their homeworld of Miraval. Like Earth, it was shattered as a display of overwhelming force during their first encounter with the Sophians. They were given one day to evacuate the planet before it was hit by a lightweight anchor round.||Whether to honor or mock them, the Sophians built the Second Bastion on the other end of the Atamdwell galaxy, a few systems away from the holy world of Nyrhala, the site of a great exodus during the Valoraphim's Wars of Awakening. The Bastion serves as the capitol of the Second Ring and a constant reminder of Sophian dominion.";
            // Scenarios and Rostrum Arcade are the two Challange nodes. Their text is set here,
            // while their unlock is tied to the TitleMainScreen predicates given to them as
            // SpecialCaseUnlock.
            MissionNodes["Scenarios"].Description = "Procedurally generated encounters that can be challenged alone or with a friend. Overcome challenges, gain Plex, and unlock new items.";
            MissionNodes["Rostrum Arcade"].Description = "Challenge an assortment of Rostrum Missions to gain plex and unlock new items.";
        }
        /// <summary>
        /// Registers ten chats keyed "Hapty 0" to "Hapty 9". The method is public and can be run
        /// again on its own: both local dictionaries are replaced, and flags already present in
        /// Pilot.OneTimeDialogues keep their values.
        /// </summary>
        public static void InitOneTimeDialogues() {
            // These two dictionaries are always filled together under the same key. GetOneTimeChat
            // looks up an unlock for every chat key and relies on this pairing.
            OneTimeDialogues = new Dictionary<string, AChat>();
            // Both dictionaries are created here, before any AddOneTimeDialogue call, because that
            // method adds to them without a null check.
            OneTimeDialogueUnlocks = new Dictionary<string, OutDelegate<bool>>();
            // Chack 0
            {
                // Each chat sits in its own brace block, so key, value and unlockCondition can be
                // declared again in the next block without a name clash. The key is also the name
                // under which the seen flag is saved. Renaming it leaves the old flag behind and
                // adds a new false entry, so a saved profile would treat the chat as unseen.
                string key = "Hapty 0";
                // One line below passes its text as a lambda. The key bound to "UI - Info" is
                // therefore looked up through InputManager.GetMap when that lambda runs, not fixed
                // at registration.
                AChat value = new AChat(
                    new Chat("All of the black colored spheres on your map are places that I've spotted Solipso in the past couple of sidereal years.", Personas.Hapty),
                    new Chat("These are places you actually saw him?", Personas.You),
                    new Chat("Yes.", Personas.Hapty),
                    new Chat("I thought you said he was hard to find.", Personas.You),
                    new Chat("Hard to find, not hard to see.", Personas.Hapty),
                    new Chat("Well if you saw him, why didn't you just head over to him?", Personas.You),
                    new Chat("Because I'm spotting him from a light year, sometimes further away.", Personas.Hapty),
                    new Chat("That doesn't sound too far.", Personas.You),
                    new Chat("You're right. I could've gotten there in just a few nanoseconds if I were upspin.", Personas.Hapty),
                    new Chat("Why didn't you then?", Personas.You),
                    new Chat("Because if I'm even just one light year away, the images I'm seeing are a year old.", Personas.Hapty),
                    new Chat("So there's no point in heading there since it's unlikely that the most wanted man in the universe would stay in one spot for a whole year.", Personas.Hapty),
                    new Chat("All I can do is watch him drop into anchorspace, then it becomes less about tracking and more about predicting where he might go next.", Personas.Hapty),
                    new Chat("That's where you come in; I need you to investigate his motives in each location, so we can make more educated guesses as to where he'll go next.", Personas.Hapty),
                    new Chat("The green colored spheres are places you've already been.", Personas.Hapty),
                    new Chat("OK, but where should I go first?", Personas.You),
                    new Chat("That's the thing about free will: you're free to make your own mistakes.", Personas.Hapty),
                    new Chat(() => "I've added a tag next to the galaxy's name with the rank of hull I recommend you use. Press [" + InputManager.GetMap("UI - Info") + "] to see them.", null),
                    new Chat("If you feel overwhelmed anywhere, pack up and head elsewhere until you put a few more barnacles on your bow.", Personas.Hapty)
                );
                // CompletionRatio() >= 1 means every part of the cluster node is finished. The
                // "Hapty 1" to "Hapty 8" chats then count the cluster's dependent nodes at
                // thresholds 1 through 8.
                OutDelegate<bool> unlockCondition = () => MissionNodes[MapManager.ChackCluster].CompletionRatio() >= 1;
                // This chat and "Hapty 1" can both be unlocked at the same moment. GetOneTimeChat
                // returns at most one per call, so the second waits for a later call.
                AddOneTimeDialogue(key, value, unlockCondition);
            }
            // Chack 1
            {
                string key = "Hapty 1";
                AChat value = new AChat(
                    new Chat("Any news to report on your end?", Personas.You),
                    new Chat("I can tell you several more times and locations in which Solipso wasn't.", Personas.Hapty),
                    new Chat("I'm working on some pretty low percentage leads here, trying to guess which galaxy or place he exited.", Personas.Hapty),
                    new Chat("Aren't there trillions and trillions of possibilities?", Personas.You),
                    new Chat("If I were checking star systems, but I'm only looking at the mouths of Clipways.", Personas.Hapty)
                );
                // A node counts here only when its CompletionRatio() is exactly 1, so a
                // half-finished hub node adds nothing. Example: Hoopiter complete and Metrova at
                // 0.5 give a count of 1. That unlocks this chat but not "Hapty 2".
                OutDelegate<bool> unlockCondition = () => GetNumStoryNodesCompleted(n =>
                       n.Dependencies.Contains(ChackCluster)) >= 1;
                // The ten keys are all distinct. A repeated key would make Add throw and stop
                // Initialize partway through, leaving LockAllNodesButIntro uncalled.
                AddOneTimeDialogue(key, value, unlockCondition);
            }
            // Chack 2
            {
                string key = "Hapty 2";
                AChat value = new AChat(
                    new Chat("Any news?", Personas.You),
                    new Chat("I'm hot on the trail of his photons now, pretty fresh, only a few months old -- hardly historic.", Personas.Hapty),
                    new Chat("Is there any way to see more recent light?", Personas.You),
                    new Chat("Sure. Get closer.", Personas.Hapty),
                    new Chat("Then how did you know the moment I arrived in the Chakravarthi Cluster when you were all the way in Midore halfway across the galaxy?", Personas.You),
                    new Chat("Because I wasn't looking with light.", Personas.Hapty),
                    new Chat("Is there any other way to see?", Personas.You),
                    new Chat("Lots. In that case I was looking at your gravity, which is a good way to get current events at a distance since it propagates instantly.", Personas.Hapty),
                    new Chat("Couldn't you track Solipso's gravity and find out exactly where he is?", Personas.You),
                    new Chat("If I were in the right place and time, I could. But I can't see as far with gravity as I can with light -- not enough resolution.", Personas.Hapty),
                    new Chat("Some all-seeing orb you are.", Personas.You),
                    new Chat("I never claimed to be an all-seeing orb!", Personas.Hapty),
                    new Chat("Though I do see more than you and I am far \"orbier.\"", Personas.Hapty)
                );
                // Each hub-count predicate rescans every node. One GetOneTimeChat call can run
                // eight full scans when keys 1 through 8 are all still pending and none of their
                // thresholds is met.
                OutDelegate<bool> unlockCondition = () => GetNumStoryNodesCompleted(n =>
                       n.Dependencies.Contains(ChackCluster)) >= 2;
                AddOneTimeDialogue(key, value, unlockCondition);
            }
            // Chack 3
            {
                string key = "Hapty 3";
                AChat value = new AChat(
                    new Chat("Maybe we're not looking for him the right way.", Personas.You),
                    new Chat("Well this is the only way I know how to search for someone. How do you mean?", Personas.Hapty),
                    new Chat("When I met Solipso, he said \"come find me when you learn how...\"", Personas.You),
                    new Chat("Whoa, back up a light year! Are you saying you met Solipso?", Personas.Hapty),
                    new Chat("I like to think of it more like he met us.", null),
                    new Chat("Yes. He saved me from a prospector back in the Litter Glitter.", Personas.You),
                    new Chat("The Litter Glitter Galaxy you say?", Personas.Hapty),
                    new Chat("I'll have to look into it.", Personas.Hapty)
                );
                OutDelegate<bool> unlockCondition = () => GetNumStoryNodesCompleted(n =>
                       n.Dependencies.Contains(ChackCluster)) >= 3;
                AddOneTimeDialogue(key, value, unlockCondition);
            }
            // Chack 4
            {
                string key = "Hapty 4";
                AChat value = new AChat(
                    new Chat("Any updates to report?", Personas.You),
                    new Chat("I've been pursuing a... side project.", Personas.Hapty)
                );

                // The thresholds do not chain the chats to one another. A count of 5 satisfies
                // keys 1 through 5 at once, and which of them is returned first depends on the
                // enumeration order in GetOneTimeChat.
                OutDelegate<bool> unlockCondition = () => GetNumStoryNodesCompleted(n =>
                       n.Dependencies.Contains(ChackCluster)) >= 4;
                AddOneTimeDialogue(key, value, unlockCondition);
            }
            // Chack 5
            {
                string key = "Hapty 5";
                AChat value = new AChat(
                    new Chat("I have a confession and a question for you.", Personas.Hapty),
                    new Chat("The confession first: I've been seeing into your past.", Personas.Hapty),
                    new Chat("And now the question: have you ever considered that your lack of memories isn't a result of a loss, but rather that you never made them to begin with?", Personas.Hapty),
                    new Chat("I had not considered that.", Personas.You),
                    new Chat("I tracked you back to when you were dramatically birthed from an exploding trench in an old science facility in The Litter Glitter galaxy.", Personas.Hapty),
                    new Chat("Birthed?", Personas.You),
                    new Chat("I use the term birthed because, aside from the obvious metaphor of the trench, I can't find any trace of you boarding the station.", Personas.Hapty),
                    new Chat("I've tracked thousands of ships, even ships that were used to construct the old thing, but I can't find a trace of when you boarded.", Personas.Hapty),
                    new Chat("How could you see me if I came on a ship?", Personas.You),
                    new Chat("That's a good question. I admit that I cannot with 100% certainty say that you weren't aboard one of those ships.", Personas.Hapty),
                    new Chat("And I can't say that you weren't born on the facility itself.", Personas.Hapty),
                    new Chat("I apologize for the invasiveness of my senses...", Personas.Hapty),
                    new Chat("But judging by your cellular age, I should be able to trace back the light from the time of your birth with enough definition to see the hairs on the back of the flies that landed on your diaper.", Personas.Hapty),
                    new Chat("And I found nothing -- not a glimmer or glint.", Personas.Hapty),
                    new Chat("Are you saying that someone just created me?", Personas.You),
                    new Chat("We were all created; it's just a matter of with how much pleasure or intent.", Personas.Hapty),
                    new Chat("Anyway, this doesn't affect our partnership. I just thought you should know.", Personas.Hapty),
                    new Chat("Consider it compensatory information for your assistance in searching for Solipso.", Personas.Hapty)
                );
                OutDelegate<bool> unlockCondition = () => GetNumStoryNodesCompleted(n =>
                       n.Dependencies.Contains(ChackCluster)) >= 5;
                AddOneTimeDialogue(key, value, unlockCondition);
            }
            // Chack 6
            {
                string key = "Hapty 6";
                AChat value = new AChat(
                    new Chat("It occurred to me that Solipso is a pretty sneaky guy.", Personas.Hapty),
                    new Chat("Wouldn't it be a shame if he were to pass by the bow of your ship undetected?", Personas.Hapty),
                    new Chat("More than a shame at this point...", Personas.You),
                    new Chat("I want to teach you a macro that might allow you to see him, even if he's coated in perlite.", Personas.Hapty),
                    new Chat("Meet me in the Bozeman galaxy. It should be a secluded enough to go skinny dipping in the Subrostrum without being disturbed.", Personas.Hapty)
                );
                // The threshold of 6 matches Bozeman's special unlock, so this chat, which sends
                // the player to Bozeman, becomes available as soon as that node opens.
                OutDelegate<bool> unlockCondition = () => GetNumStoryNodesCompleted(n =>
                       n.Dependencies.Contains(ChackCluster)) >= 6;
                AddOneTimeDialogue(key, value, unlockCondition);
            }
            // Chack 7
            {
                string key = "Hapty 7";
                AChat value = new AChat(
                    new Chat("I must thank you Sage.", Personas.Hapty),
                    new Chat("After so many decades of chasing old light, I feel a reunion with Solipso may finally be within reach!", Personas.Hapty),
                    new Chat("Why are you chasing him anyway?", Personas.You),
                    new Chat("Same reason you are: illumination.", Personas.Hapty),
                    new Chat("... and to see an old friend. I was one of the first Sages he crowned.", Personas.Hapty),
                    new Chat("All he asked in return is that I look at something... in my own special way, of course.", Personas.Hapty),
                    new Chat("What did he have you look at?", Personas.You),
                    new Chat("Earth. Specifically to see if I could witness the crafting of the first corona ever made.", Personas.Hapty),
                    new Chat("The first corona was made on Earth?", Personas.You),
                    new Chat("Yep. But don't feel bad if you didn't know.", Personas.Hapty),
                    new Chat("It's no secret, but let's just say it's not part of the curriculum in CIR public schools.", Personas.Hapty),
                    new Chat("However, the details of its construction remain a mystery, even to a top flight historian such as myself.", Personas.Hapty),
                    new Chat("I've had this vision since my bolts were first tightened, but the corona gave me a whole new level of clarity.", Personas.Hapty),
                    new Chat("I was practically rusting at the hinges at the prospect of gazing at Earth during the time that the first corona was allegedly crafted.", Personas.Hapty),
                    new Chat("But some war or catastrophe left the planet covered in heavy clouds throughout that period, and I saw nothing more than bad weather.", Personas.Hapty),
                    new Chat("And so the facts remain overcast in impossibility, you might say, since as far as we know, it takes a corona to shape the duril filaments necessary to create a corona.", Personas.Hapty),
                    new Chat("When I find Solipso, I will ask him if he's been able to shed any light on the matter.", Personas.Hapty)
                );
                OutDelegate<bool> unlockCondition = () => GetNumStoryNodesCompleted(n =>
                       n.Dependencies.Contains(ChackCluster)) >= 7;
                AddOneTimeDialogue(key, value, unlockCondition);
            }
            // Chack 8
            {
                string key = "Hapty 8";
                // The last line below passes a second delegate that calls AudioManager.PlaySound.
                // Here the delegate is only created; the sound plays only if and when Chat invokes
                // it.
                AChat value = new AChat(
                    new Chat("Hapty?", Personas.You),
                    new Chat("What is it, my Sagely sleuth?", Personas.Hapty),
                    new Chat("You said that the first corona was from Earth, is that the one in Solipso's head?", Personas.You),
                    new Chat("No, although oddly enough they are somewhat related.", Personas.Hapty),
                    new Chat("The first corona was found amongst the debris of Shattered Earth.", Personas.Hapty),
                    new Chat("Solipso discovered that the asteroid on which the CIR had found the corona came from a piece of Earth that housed the ancestral tombs of his family.", Personas.Hapty),
                    new Chat("He was just a no-named runner back then, so when he sued the CIR for the rights to the find, he was promptly laughed out of court.", Personas.Hapty),
                    new Chat("Well, Sophians don't laugh, but the edges of their lips were turned slightly upwards, which means they may as well have been rolling in the aisles.", Personas.Hapty),
                    new Chat("But someone had taken notice. I'm not sure exactly who, but by the way Solipso tells it, it sounded like a Sojournist.", Personas.Hapty),
                    new Chat("You know, one of those overgrown puppets -- sleek skin, neon lights, clearly just a proxy body for someone somewhere.", Personas.Hapty),
                    new Chat("The Sojournist gave him a time and location, promising him what he was due.", Personas.Hapty),
                    new Chat("So there he sat, waiting in the middle of space.", Personas.Hapty),
                    new Chat("A blip on the radar... a CIR vessel with all the markings of an Extinguisher's ship.", Personas.Hapty),
                    new Chat("Solipso thought he'd been set up -- a goner for sure. The ship approached and sat motionless before his bow.", Personas.Hapty),
                    new Chat("When he gathered the courage to board, he found the Extinguisher.", Personas.Hapty),
                    new Chat("The Sophian sat lifeless in his chair with no signs of illness or injury.  His thread had abandoned him.", Personas.Hapty),
                    new Chat("And that's how Solipso acquired his corona.", Personas.Hapty),
                    new Chat("What do you mean? Did he crack open the Extinguisher's head and take it?!", Personas.You),
                    new Chat("He didn't say, but I can't imagine it happening any other way.", Personas.Hapty),
                    new Chat("Sophians become dry and brittle when they die, so he probably grabbed him by the horns and...", Personas.Hapty),
                    new Chat("cracked him open like so many crabs.", Personas.Hapty,
                        () => AudioManager.PlaySound(SBType.UI, "crunch"))
                );
                OutDelegate<bool> unlockCondition = () => GetNumStoryNodesCompleted(n =>
                       n.Dependencies.Contains(ChackCluster)) >= 8;
                AddOneTimeDialogue(key, value, unlockCondition);
            }
            // Chack 9
            {
                string key = "Hapty 9";
                AChat value = new AChat(
                    new Chat("I've got some news that'll put a smile on your face as big as mine!", Personas.Hapty),
                    new Chat("You found Solipso?!", Personas.You),
                    new Chat("Almost as good! I found Courtnelia, and I traced her gravity to a hospital in the Seventh Ring.", Personas.Hapty),
                    new Chat("Is she sick?", Personas.You),
                    new Chat("Sick? Hah! She didn't earn the title of Druid lightly. Her entire life as a Sage has been devoted to the disciplines of genetics and biology.", Personas.Hapty),
                    new Chat("No. Druids don't get sick, but she is infested with a parasite: Solipso's soon-to-be-born son.", Personas.Hapty),
                    new Chat("You can bet the proud father won't want to miss the birth.", Personas.Hapty),
                    new Chat("We should set out to Niandros immediately!", Personas.Hapty)
                );
                // This is the only chat keyed to another node's unlock state rather than to a
                // completion count. It can fire through either of Niandros' unlock paths.
                OutDelegate<bool> unlockCondition = () => MissionNodes["Niandros"]
                    .IsUnlocked();
                // Under FREE, LockAllNodesButIntro later rewrites Niandros' Dependencies. This
                // predicate calls IsUnlocked at check time, so it sees the rewritten list, not the
                // four names given in Initialize.
                AddOneTimeDialogue(key, value, unlockCondition);
            }
        }
        private static void AddOneTimeDialogue(string key, AChat chat, OutDelegate<bool> unlockLogic) {
            // Dictionary.Add throws ArgumentException on a repeated key, so chat keys must be
            // unique. Both local dictionaries are recreated at the start of InitOneTimeDialogues,
            // so calling it again does not collide with earlier entries.
            OneTimeDialogues.Add(key, chat);
            // The chat is added before its predicate and both before the flag. If the first Add
            // throws on a repeated key, neither the predicate nor a flag is added for that call.
            OneTimeDialogueUnlocks.Add(key, unlockLogic);
            // A key that is already present keeps its stored value, so chats already seen in a
            // saved profile stay consumed when this method runs again. Missing keys start as
            // unseen.
            if (!Pilot.OneTimeDialogues.ContainsKey(key))
                Pilot.OneTimeDialogues.Add(key, false);
        }

        /// <summary>
        /// This must run after MissionManager.Missions holds every id referenced by a node. Nodes
        /// with no mission ids are skipped.
        /// </summary>
        public static void FinalInit() {
            // Start with the first missions.
            foreach (string key in MissionNodes.Keys) {
                // MissionNodes is only read inside this loop. Adding or removing nodes here would
                // make the key enumerator throw InvalidOperationException.
                MissionNode node = MissionNodes[key];
                // The node's own unlocked state is never checked, so a node still locked on the
                // map also has its starting missions opened here. Only whether it has any mission
                // ids matters.
                if (node.MissionIDs.Count > 0) {
                    // A linear node opens only its first mission, so later missions open in
                    // sequence. A non-linear node opens all of its missions at once.
                    if (node.IsLinear) {
                        // SetUnlocked is only ever passed true in this method, so FinalInit never
                        // relocks a mission that is already unlocked.
                        MissionManager.Missions[node.MissionIDs[0]].SetUnlocked(true);
                    }
                    else {
                        // Example: a non-linear node with ids 4, 5 and 6 opens all three here,
                        // where a linear node with the same ids would open only 4.
                        for (int i = 0; i < node.MissionIDs.Count; i++) {
                            MissionManager.Missions[node.MissionIDs[i]].SetUnlocked(true);
                        }
                    }
                }
            }
        }
        private static void AddMissionNode(MissionNode node) {
            // Node names are dictionary keys, and Add throws on a duplicate name. Prerequisite
            // arrays, SetDescriptions and the unlock lambdas all refer to nodes by these exact
            // strings.
            MissionNodes.Add(node.Name, node);
        }
        /// <summary>
        /// minRatio starts at 1 and the comparison is strict, so fully complete nodes are never
        /// returned. This yields null when no unlocked story node is incomplete. Ties keep the node
        /// met first. For example, ratios 0.5, 0.25 and 0.25 return the first node with 0.25.
        /// </summary>
        public static MissionNode GetStoryMissionNodeWithLowestCompletionRatio() {
            float minRatio = 1;
            float ratio;
            MissionNode minMissionNode = null;

            foreach (string key in MissionNodes.Keys) {
                if (MissionNodes[key].Type == MissionNodeType.Story &&
                    MissionNodes[key].IsUnlocked()) {
                    // CompletionRatio is called once per eligible node and kept in ratio, so the
                    // comparison and the stored minimum use the same value.
                    ratio = MissionNodes[key].CompletionRatio();
                    // Because minRatio drops to each new best, a later node replaces the current
                    // one only if its ratio is strictly lower.
                    if (ratio < minRatio) {
                        minMissionNode = MissionNodes[key];
                        minRatio = ratio;
                    }
                }
            }
            return minMissionNode;
        }
        /// <summary>
        /// Only unlocked story nodes are searched. This returns null when the id is found only in a
        /// locked or non-story node, or in no node at all.
        /// </summary>
        public static MissionNode GetStoryMissionNodeContainingMissionID(ushort missionId) {
            foreach (string key in MissionNodes.Keys) {
                // The conditions short-circuit in order. IsUnlocked runs only for story nodes, and
                // MissionIDs is searched only for unlocked ones.
                if (MissionNodes[key].Type == MissionNodeType.Story &&
                    MissionNodes[key].IsUnlocked() &&
                        MissionNodes[key].MissionIDs.Contains(missionId)) {
                    // The first match in enumeration order is returned. If one id appears in two
                    // unlocked story nodes, the other node is never returned.
                    return MissionNodes[key];
                }
            }
            return null;
        }
        /// <summary>
        /// A null predicate counts every fully complete story node.
        /// </summary>
        public static int GetNumStoryNodesCompleted(InstanceBool<MissionNode> valid = null) {
            int count = 0;
            MissionNode missionNode;

            foreach (string key in MissionNodes.Keys) {
                missionNode = MissionNodes[key];
                // Type is tested before CompletionRatio and the predicate, so the predicate only
                // ever receives fully complete story nodes and never sees the Challange nodes. The
                // test is exact float equality: a ratio such as 0.9999 does not count.
                if (missionNode.Type == MissionNodeType.Story &&
                    missionNode.CompletionRatio() == 1) {

                    if (valid == null || valid(missionNode)) {
                        // With a null predicate the result runs from 0 to 24, the number of story
                        // nodes Initialize adds. With the hub predicate it runs from 0 to 12.
                        count++;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// valid is invoked without a null check, so callers must pass a predicate. A null
        /// predicate throws NullReferenceException.
        /// </summary>
        public static int GetTotalBonuses(InstanceBool<MissionNode> valid) {
            int total = 0;
            MissionNode missionNode;

            // There is no type filter here. Every node in MissionNodes, all 28 after Initialize,
            // is offered to the predicate.
            foreach (string key in MissionNodes.Keys) {
                missionNode = MissionNodes[key];
                // Unlike the story helpers above, this sums over any node type the predicate
                // accepts, including Challange and NonSelecteable nodes.
                if (valid(missionNode)) {
                    total += missionNode.GetNumberOfBonuses();
                }
            }
            return total;
        }
        /// <summary>
        /// This uses the same contract as GetTotalBonuses: a non-null predicate, with the sum taken
        /// over matching nodes only.
        /// </summary>
        public static int GetTotalBonusesCompleted(InstanceBool<MissionNode> valid) {
            int total = 0;
            MissionNode missionNode;

            foreach (string key in MissionNodes.Keys) {
                missionNode = MissionNodes[key];
                // Called with the same predicate as GetTotalBonuses, this gives the completed part
                // of that total. For example, two matching nodes with 1 of 3 and 2 of 5 bonuses
                // done give 3 here and 8 there.
                if (valid(missionNode)) {
                    total += missionNode.GetNumberOfCompleteBonuses();
                }
            }
            return total;
        }
        /// <summary>
        /// This returns at most one chat per call: the first key whose flag is still false and
        /// whose unlock condition holds. When several chats are unlocked at once, the rest wait for
        /// later calls. Keys are visited in dictionary enumeration order, which the Dictionary
        /// contract does not guarantee.
        /// </summary>
        public static AChat GetOneTimeChat() {
            foreach (string key in OneTimeDialogues.Keys) {
                // Indexing Pilot.OneTimeDialogues is valid only because AddOneTimeDialogue has
                // already inserted every key there.
                if (Pilot.OneTimeDialogues[key] == false &&
                    OneTimeDialogueUnlocks[key]()) {
                    // The flag is set and saved before the chat is returned, so a chat is never
                    // offered twice, even if the caller never finishes playing it.
                    Pilot.OneTimeDialogues[key] = true;
                    // Pilot.Save runs for every chat returned, so each call that finds a pending
                    // chat costs one save. A call that returns null saves nothing.
                    Pilot.Save();
                    return OneTimeDialogues[key];
                }
            }
            // Null means no chat is due right now. Flags are set only for a returned chat, so a
            // later call after more progress can still return one.
            return null;
        }
        /// <summary>
        /// This sets every flag but does not call Pilot.Save, so the change persists only if a save
        /// happens later.
        /// </summary>
        public static void CompleteAllOneTimeChats() {
            // Only keys registered in OneTimeDialogues are set. Any other flag in
            // Pilot.OneTimeDialogues, such as one left under a renamed key, keeps its value.
            foreach (string key in OneTimeDialogues.Keys) {
                Pilot.OneTimeDialogues[key] = true;
            }
        }
        /// <summary>
        /// The attribute removes calls to this method from any file that does not define FREE
        /// itself. A caller elsewhere needs its own FREE define for its call to be kept.
        /// </summary>
        [Conditional("FREE")]
        public static void LockAllNodesButIntro() {
            // Multiplayer and Hidden already list { "Locked" }; they receive a new array with the
            // same content.
            foreach (string key in MissionNodes.Keys) {
                // The test is against the current IntroName value. The intro node is spared only
                // while IntroName still equals the key it was added under.
                if (key != IntroName) {
                    // SpecialCaseUnlock is left untouched, so Bozeman, Niandros, Scenarios and
                    // Rostrum Arcade keep their extra unlock paths. The dialogue and unlock
                    // predicates read Dependencies when they are evaluated, not when they are
                    // created. After this swap, no node matches
                    // Dependencies.Contains(ChackCluster), and those counts stay at 0.
                    MissionNodes[key].Dependencies = new string[] { "Locked" };
                }
            }
        }
    }
}
