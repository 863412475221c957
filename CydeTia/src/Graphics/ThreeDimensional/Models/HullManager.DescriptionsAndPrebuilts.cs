/*
 * Fills HullManager's static lookup tables with hull description text and prebuilt ship loadouts,
 * and adds helpers that sort, show, unlock and filter hulls. InitializeHullDescriptions needs
 * Hulls filled first, because it gives every ID a placeholder before writing the listed texts.
 * InitializePrebuiltData builds four dictionaries that share hull-ID keys and then copies the
 * prebuilt templates into PrebuiltArray. A prebuilt's cost comes only from its position in that
 * call sequence. UpdateBayData checks the auxiliary bays against HullTemplates and Prebuilts, and
 * GetResearchableData groups player ship hulls that are neither owned nor unlocked by archetype.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics;
using CydeTia.Gameplay.Entities;
using System.Linq;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Gameplay.Missions;
using System.Linq.Expressions;
using CydeTia.Util.DataStructures;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Models {
    public static partial class HullManager {
        /// <summary>
        /// Needs Hulls filled and HullDescriptions empty before it runs. The order of the
        /// AddHullDescription calls below has no effect on the result unless a hull appears twice,
        /// since each call writes only its own hull's key.
        /// </summary>
        private static void InitializeHullDescriptions() {
            // Every hull ID from 0 to Count-1 gets a placeholder first, so hulls with no entry
            // below still have a description. The ushort counter assumes fewer than 65536 hulls.
            // Calling this twice throws on the duplicate Add.
            for (ushort i = 0; i < Hulls.Count; i++) HullDescriptions.Add(i, "Description N/A");

            //A
            AddHullDescription(A1_Churchill, "- well-armed |- fairly durable|- very low mobility|- focus on Advanced Weapons Bay");
            // Text such as "upgrade to" is display text only. Nothing in this method links one
            // hull to another, so changing it changes what is shown and nothing else.
            AddHullDescription(A2_Enkidu, "- upgrade to A1 Churchill|- adds Pivot Platform|- adds Heavy Weapons Bay");
            AddHullDescription(A3_Charon, "- upgrade to A2 Enkidu|- no Pivot Platform|- focus on Heavy Weapons Bay");
            AddHullDescription(A_Bandolier, "- upgrade to A3 Charon|- very well-armed|- balanced Archetype nodes");
            
            // The hulls named inside these texts are not checked against the Hulls catalogue.
            // Renaming a hull elsewhere leaves the old name here.
            AddHullDescription(A_Strata, "- the flying armory|- very heavily armed|- extremely durable|- very low mobility|- focus on Advanced Weapons Bay|- focus on Pivot Platform|- massive");
            AddHullDescription(A_Bulldog, "- the mobile army|- very heavily armed|- highly durable and resourceful|- low mobility|- focus on Heavy Weapons Bay|- massive");
            AddHullDescription(A_DarkStorm, "- the survivor|- Arsenal/Caster hybrid|- heavily armed and resourceful|- durable and hard to kill|- slow moving|- focus on Pivot Platform|- has Dimensional Array (Caster)");
            AddHullDescription(A_DSD, "- the quick-strike bomber|- Arsenal/Fighter hybrid|- well-armed|- good mobility and heat management|- has Agile Drive (Fighter)|- has Advanced Heatsink (Fighter)");
            AddHullDescription(A5_Hadrian, "- the arms master|- Arsenal/Fighter hybrid|- extremely well-armed|- durable|- heat management|- low mobility|- focus on Advanced Weapons|- focus on Fixed Cannon (Fighter)|- has Advanced Heatsink (Fighter)");
            AddHullDescription(A_Flash, "- the crater maker|- Arsenal/Grappler hybrid|- highly durable|- balanced Archetype nodes|- has Gravmag Platform (Grappler)");

            //G
            AddHullDescription(G1_Quad, "- close-quarters weaponry|- durable|- focus on Mining Rig");
            AddHullDescription(G2_Link, "- upgrade to G1 Quad|- focus on Gravmag Platform");
            AddHullDescription(G3_Spade, "- upgrade to G2 Link|- improved durability|- focus on Mining Rig|- adds Kinetic Drive");
            AddHullDescription(G_Cube, "- upgrade to G3 Spade|- balanced Archetype nodes");
            AddHullDescription(G5_Ginclear, "- the close-quarters specialist|- highly durable|- good mobility|- manipulative|- balanced Archetype nodes");

            AddHullDescription(G_Spider, "- the manipulator|- Grappler/Arsenal/Caster hybrid|- very manipulative and durable|- has Pivot Platform (Arsenal)|- has Caster Drive (Caster)|- has Mass Emitter (Caster)|- no Kinetic Drive");
            AddHullDescription(G_Snarl, "- the wrecking machine|- Grappler/Arsenal hybrid|- highly durable|- focus on Advanced Weapons Bay (Arsenal)|- no Mining Rig");
            AddHullDescription(G5_Luciern, "- the bully|- Grappler/Caster hybrid|- durable and manipulative|- focus on Mass Emitter (Caster)|- has Dimensional Array (Caster)|- no Kinetic Drive");
            AddHullDescription(G5_Wyveros, "- the brawler|- Grappler/Fighter hybrid|- great mobility| - focus on Mining Rig|- has Agile Drive (Fighter)|- has Advanced Heatsink (Fighter)");
            AddHullDescription(G_Scorpion, "- the cloak and sword specialist|- Grappler/Rogue hybrid|- elusive |- mobile and durable|- has Cloak (Rogue)|- has Gemini Array (Rogue)");


            //C
            AddHullDescription(C1_Saruhaim, "- potentially good firepower|- potentially good mobility|- low durability|- focus on Caster Drive");
            AddHullDescription(C2_Ternion, "- upgrade to C1 Saruhaim|- adds Dimensional Array|- adds Mass Emitter");
            AddHullDescription(C3_Bodkin, "- upgrade to C1 Saruhaim|- focus on Caster Drive|- focus on Mass Emitter");
            AddHullDescription(C_Varius, "- upgrade to C3 Bodkin|- balanced Archetype nodes");
            AddHullDescription(C_Squid, "- the space wizard|- mass destruction |- potentially very mobile|- potentially very durable|- hard to kill and resourceful|- balanced Archetype nodes");

            AddHullDescription(C_Legacy, "- the protector|- Caster/Arsenal hybrid|- durable and hard to kill|- potentially mobile|- highly resourceful|- has Heavy Weapons Platform (Arsenal)|- has Pivot Platform (Arsenal)|- no Mass Emitter");
            AddHullDescription(C5_Maven, "- the destroyer|- Caster/Arsenal hybrid|- durable and hard to kill|- potentially mobile|- mass destruction|- focus on Advanced Weapons Bay (Arsenal)|- has Heavy Weapons Bay (Arsenal)|- no Mass Emitter");
            AddHullDescription(C5_Zephyr, "- the storm|- Caster/Fighter hybrid|- extremely mobile|- mass destruction|- hard to kill|- has Agile Drive (Fighter)");
            AddHullDescription(C_Lancer, "- the jouster|- Caster/Grappler hybrid|- very mobile and hard to kill|- manipulative|- mass destruction|- focus on Kinetic Drive (Grappler)|- has Gravmag Platform (Grappler)|- no Dimensional Drive");
            AddHullDescription(C_Manta, "- the phantom|- Caster/Rogue hybrid|- potentially extremely durable|- elusive and very hard to kill|- mass destruction|- focus on Dimensional Array|- focus on Cloak (Rogue)");
                
            //F
            AddHullDescription(F1_Perigee, "- high mobility|- precise weaponry|- good heat management|- extremely low durability|- balanced Archetype nodes");
            AddHullDescription(F2_Elise, "- upgrade to F1 Perigee|- balanced Archetype nodes");
            AddHullDescription(F3_Ericthonius, "- upgrade to F2 Elise|- focus on Agile Drive|- focus on Advanced Heatsink");
            AddHullDescription(F4_Maverick, "- upgrade to F3 Erichthonius|- balanced Archetype nodes");

            AddHullDescription(F5_Mercury, "- the hunter|- extremely mobile and extremely fast|- small and light|- precise weaponry|- potentially manipulative|- excellent heat management|- low durability|- balanced Archetype nodes");
            AddHullDescription(F5_Onyx, "- the run and gun specialist|- Fighter/Arsenal hybrid|- highly mobile and fast|- great heat management|- focus on Advanced Weapons Bay (Arsenal)|- no Fixed Cannon");
            AddHullDescription(F_Lupine, "- the fencer|- Fighter/Grappler hybrid|- highly mobile and very fast|- great heat management|- potentially manipulative|- focus on Mining Rig (Grappler)|- has Gravmag Platform (Grappler)");
            AddHullDescription(F_Batwing, "- the versatile|- Fighter/Arsenal/Rogue hybrid|- mobile and fast|- excellent heat management|- potentially highly manipulative|- durable|- focus on Gemini Array|- focus on Heavy Weapons Platform|- no Fixed Cannon");
            AddHullDescription(F_TriHull, "- the inescapable|- Fighter/Caster/Grappler hybrid|- highly manipulative|- good heat management|- mobile and fast|- focus on Gravmag Platform (Grappler)|- focus on Mass Emitter (Caster)");
            AddHullDescription(F_Isosceles, "- the frown-maker|- Fighter/Caster hybrid|- fast and potentially highly mobile|- precise weaponry and mass destruction|- good heat management|- potentially manipulative|- low durability but hard to kill|- focus on Caster Drive (Caster)|- has Dimensional Array|- no Agile Drive");
            AddHullDescription(F_Rocket, "- the interceptor|- Fighter/Rogue hybrid|- extremely mobile and very fast|- excellent heat management|- potentially extremely manipulative|- low durability|- focus on Gemini Array (Rogue)|- no Fixed Cannon");
                
            //R
            AddHullDescription(R1_Istreya, "- elusive and deceptive|- very low durability|- low mobility|- has Cloak and Subterfuge Systems");
            AddHullDescription(R2_Vex, "- upgrade to R1 Istreya|- potentially manipulative |- adds Gemini Array");
            AddHullDescription(R3_Scarab, "- upgrade to R2 Vex|- balanced Archetype nodes");
            AddHullDescription(R4_Krang, "- upgrade to R3 Scarab|- improved mobility|- balanced Archetype nodes");

            AddHullDescription(R_Ghostwing, "- the unseen|- extremely elusive and extremely deceptive|- manipulative|- balanced Archetype nodes|- fairly limited mobility|- low durability but hard to kill");
            AddHullDescription(R_WingedSaucer, "- the ambusher|- Rogue/Arsenal/Caster hybrid|- elusive and deceptive|- durable and hard to kill|- highly manipulative and resourceful|- focus on Gemini Array and Cloak|- focus on Heavy Weapons Platform (Arsenal)|- has Mass Emitter (Caster)");
            AddHullDescription(R5_Aozora, "- the sniper|- Rogue/Fighter/Caster hybrid|- very elusive and very deceptive|- extremely hard to kill|- potentially good mobility|- precise weaponry|- focus on Fixed Cannon (Fighter)|- has Dimensional Array (Caster)|- no Gemini Array");
            AddHullDescription(R_Shai, "- the guerilla warfare specialist|- Rogue/Fighter hybrid|- very elusive and deceptive|- very mobile and extremely fast|- small and light|- low durability|- focus on Gemini Array and Cloak|- has Agile Drive (Fighter)");
            AddHullDescription(R5_Aqualine, "- the stealth bomber|- Rogue/Arsenal/Caster hybrid|- elusive|- fast and potentially mobile|- focus on Advanced Weapons Bay (Arsenal)|- has Caster Drive (Caster)|- no Subterfuge Systems");
            AddHullDescription(R_Star, "- the assassin|- Rogue/Grappler hybrid|- elusive and deceptive|- fast and durable|- potentially manipulative|- focus on Mining Rig (Grappler)|- has Gravmag Platform (Grappler)");

            //Duo
            AddHullDescription(Duo_Odysseus, "- the battle barge|- Arsenal Type|- designed for two pilots|- heavily armed|- very durable|- low mobility|- focus on Advanced Weapons Bay|- massive");
            // The Duo hulls are stored the same way as every other hull. "designed for two pilots"
            // is only part of the shown text and sets no flag.
            AddHullDescription(Duo_Helion, "- the battleship|- Arsenal Type|- designed for two pilots|- extremely heavily armed|- extremely durable|- very low mobility|- balanced Archetype nodes|- massive");
            AddHullDescription(Duo_MontAzul, "- the cataclysm|- Caster Type|- designed for two pilots|- mass destruction|- potentially very mobile|- very durable and hard to kill|- very resourceful|- balanced Archetype nodes|- massive");
            AddHullDescription(Duo_Hydralance, "- the puppet master|- Grappler Type|- designed for two pilots|- close-quarters combat|- extremely durable|- decent mobility|- very manipulative|- balanced Archetype nodes|- massive");
            AddHullDescription(Duo_WolfAngel, "- the reaper|- Fighter Type|- designed for two pilots|- very mobile and very fast|- precise weaponry|- potentially manipulative|- excellent heat management|- balanced Archetype nodes|- massive");
            AddHullDescription(Duo_Umbrageist, "- the saboteur|- Rogue Type|- designed for two pilots|- extremely elusive and extremely deceptive|- manipulative and hard to kill|- balanced Archetype nodes|- fairly limited mobility|- massive");
        }

        /// <summary>
        /// Each call starts from new, empty dictionaries, so a second call rebuilds the tables
        /// instead of throwing on duplicate keys. The PrebuiltArray from any earlier call is
        /// replaced at the end.
        /// </summary>
        private static void InitializePrebuiltData() {
            // All four dictionaries must exist before the first AddPrebuilt call, because that
            // call writes the same hull ID into each of them.
            Prebuilts = new Dictionary<ushort, HullTemplateData>();
            PrebuiltNames = new Dictionary<ushort, string>();
            PrebuiltDescriptions = new Dictionary<ushort, string>();
            PrebuiltCosts = new Dictionary<ushort, int>();
            // Costs rise in this order: the Titan is free and each later entry costs more than the
            // one before it.
            AddPrebuilt(A5_Hadrian, "Titan", "- A mobile cannon, the Hadrian fires a devastating beam, destroying everything in its path.||- The Titan beam puts out a torrent energy, damaging all opponents and destroying any enemy projectiles in its path|- Gain a momentary boost of speed using The Rocket|- Deploy a spinning laser projector, great for deterring enemies and demolishing structures|- Teleport a short distance using Translocate|- Lock on to targets, preventing them from entering stealth and increasing the damage they receive", "MOBA");
            // Second call, position 1, so its cost is 5000. The trailing "MOBA" equals the default
            // of templateName, so leaving it out gives the same call.
            AddPrebuilt(F5_Mercury, "Starfighter", "- Leaving a trail of hull-scorching plasma in its wake, the Mercury is fast, deadly, and extremely maneuverable.||- Blast through enemies with your rapid-firing Mercurial Laser and shotgun-like Featherfire Cannon|- Vent your heat as a trail of plasma in your wake|- Automatically fire rockets as you perform acrobatic maneuvers and teleport|- Slow time on command with Time Levee", "MOBA");
            AddPrebuilt(R5_Aozora, "Snow Leopard", "- The Aozora 9 makes a lethal sniper, striking at extreme range from the shadows.||- Snipe opponents at long-range through obstacles with the deadly Rail Gun|- Misdirect enemies and escape detection with Feign Death and the Vanish module|- Create an Explosive Decoy|- Set a Recall Beacon before entering combat and teleport back to safety with the press of a button|- Glide in and out of battle with your Telepotentiator", "MOBA"); 
            AddPrebuilt(G5_Ginclear, "Hammer", "- The Gincleare brings the medieval sword-and-board fighting style into space; few can stand against its might in melee||- Hold your shield in front of you, mitigating all incoming damage, then release a powerful bash|- Strike quickly with your Gamma Hammer, or charge it up to unleash a spin attack|- Pounce and Grapple or scream into combat in a fiery blast with Falcon Dive|- Shrug off ranged damage with your Sage Shield, blocking all enemy projectiles", "MOBA"); 
            AddPrebuilt(C_Squid, "Orb-it", "- Casting orbs of dark matter, summoning comets, disobeying the physical laws, and toying with time, if a ship could be a science wizard, this would be it.||- Cast orbs of concentrated dark matter with their own gravity fields at your opponents|- Unleash the power of a star with your own personal pulsar|- Summon a comet to crush your foes|- Cheat death with Critical Time Loop and Stubborn Thread|- Gain explosive bursts of speed with your Caster Drive|- Slow time on command with Time Levee", "MOBA");
            AddPrebuilt(A_Strata, "Mammoth", "- An armory with engines, the Strata Gunship can unleash a torrent of rockets, devastating all opposition in its path.||- Clear the stars with an arsenal of rocket abilities; from swarmers and 360-degree salvos to seekers and the unstoppable Ghost Rocket|- Ride a Rocket-on-a-Rope into combat!|- Deploy an energy barrier capable of stopping hostile projectiles|- Teleport a short distance using your Sage ability, Translocate|- Fire a homing missile in any direction.", "MOBA");
            // Position 6: 7 * 6 / 2 = 21, times 5000, gives 105000.
            AddPrebuilt(F5_Onyx, "Cloudburst", "- Rapid speed and rate of fire, few ships can match the Onyx in a stand-up fight.||- Dual and heavy repeating Photocasters provide a pair of rapid-fire weapons that can be used in tandem|- Teleport or perform barrel rolls and other acrobatics|- Trigger Sage Surge to replenish your resources and temporarily boost your firing rate|- Dump your heat into a canister capable of damaging and overheating foes", "MOBA");
            AddPrebuilt(R_Ghostwing, "Detonator", "- The Ghost is designed for stealth and misdirection, but its remotely detonated beacons will do a lot more than spook the opposition.||- Call in stealth bomber strikes|- Detonate your decoys and beacons to deal AE damage|- Use stealth bombs and rockets to deal damage from the shadows", "MOBA");
            AddPrebuilt(G_Snarl, "Grillshot", "- A fearsome opponent at close-range and a hard-target at a distance, The Fenrir is a consummate war machine.||- Deal devastating burst damage at close range with your Heavy Photonic Burst|- Harvest scrap from your enemies then release powerful shotgun-like blasts of flak with the Scrapnel Cannon|- Leap and pull your way towards enemies with your Grappling abilities|- Expand your shields while receiving reduced damage to protect yourself and your allies|- Shrug off ranged damage with your Sage Shield, blocking all enemy projectiles", "MOBA");
            AddPrebuilt(C_Manta, "Black Lightning", "- Hard to see, harder to kill, the Manta strikes from the dark with shocking electrical abilities and heavy-hitting stealth bombs.||- Shock enemies with chain lightning using the Protovoltic Arc|- Create a storm with the Statopotential Field, shocking all enemies in range; the more targets it strikes, the more damage it deals|- Release slow-moving, yet powerful, stealth warheads called Shadowract Bombs|- Glide along the stars with your Telepotentiator|- Cheat death with Critical Time Loop", "MOBA");
            AddPrebuilt(A_DSD, "Triage", "- Equal parts combat and medic, the agile DSD can fix hulls on the fly with its repair beams and bust them with its rocket salvos.||- Repair allies with your Maintenance Drones and Rescue Ray|- Destroy your enemies with salvos of Longbow Rockets, swarms of Messier missiles, and the NX180 360-degree volley|- Teleport a short distance using your Astrogami Drive or vent your heat to gain a burst of speed with Heat Shift|- Your Sage Ability, Martyr Field, heals friendly units within range whenever any ally in the field takes damage", "MOBA");
            // Position 11: 12 * 11 / 2 = 66, times 5000, gives 330000.
            AddPrebuilt(F_Rocket, "Tracker", "- Search and destroy; once the Odin has you in its sights, there's no surviving its stream of rockets and Photocaster bolts.||- Fire Smart Rockets that add Gemini Beacons to opponents on impact and track targets that already contain Gemini Beacons|- The Smart Gatling automatically tracks targets afflicted with Gemini Beacons; additional Beacons increase its rate of fire|- Dump your heat into a canister capable of damaging and overheating foes|- Activate your Sage Sight to reveal any stealth opponents and temporarily increase the damage they receive|- Release a torrent of plasma from your engines to gain a burst of speed and overheat your enemies", "MOBA");
            AddPrebuilt(R_Star, "Blackjack", "- Cunning, stealthy, and wickedly powerful, the Nyrhala can grind opponents into scrap before they even know it's there.||- Wreak havoc in close-quarters with your massive Mining Drill and Gamma Hammer|- Pull yourself towards opponents with grappling tethers|- Temporarily divert all damage you take to an opponent with Redirect Beam|- Incapacitate enemies with the Gorgon Mine cores loaded into your Stealth Sentinels|- Amplify damage to all hostile targets in range with Fragility Field", "MOBA");
            AddPrebuilt(G5_Luciern, "Magnetar", "- Pushing and Pulling, the Luciern can rearrange the battlefield on a whim with its potent force weaponry.||- Pull enemies with your Tractor Beam, Energy Chains, and Big Bangerang|- Push enemies with your Newtonian Wave and Gravector Beam|- Harvest Energy and Shields from your prey|- Cheat death with your Critical Time Loop|- Teleport a short distance using Translocate|- Release blades of spinning light that travel back and forth, grinding all opponents in their path", "MOBA");
            AddPrebuilt(C5_Maven, "Convergence", "- Wily and versatile, The Maven is capable of incredible burst damage at a distance, even across obstacles.||- Trigger a remote explosion, even beyond obstacles, with Ranged Photonic Blast|- Fire a couple of arcing projectiles that deal greater damage at distance with Converging Shot|- Deploy an energy barrier capable of stopping hostile projectiles and take full advantage of your superior range|- Harden your shields to gain momentary invulnerability|- Slow time to pull off the perfect shot", "MOBA");
            // Position 15: 16 * 15 / 2 = 120, times 5000, gives 600000.
            AddPrebuilt(A_DarkStorm, "Striker", "- The heavily armored Tempest can snare, push, and suppress enemies with its variety of area of effect abilities.||- Bind and snare your enemies with Web Rockets|- Destroy targets caught in your web by calling a cruiser strike on them or performing a Falcon Dive|- Cluster bombs offer good mid range damage|- Fire a Tri-Beam Emitter to devastate a group of enemies|- Push enemies and projectiles away with Sage Wave", "MOBA");
            AddPrebuilt(F_Isosceles, "Arc", "- The Isosceles plays a couple of angles: unbridled mobility and heat-conducting weaponry.||- Rapid-fire your Pulse Cannon or charge it up to release an explosive bolt|- Shock enemies with chain lightning from your Protovoltic Arc cannon|- Your Focusing Crystal enables your weapons add heat to opponents, spreading to nearby targets thanks to your Thermal Conductor|- Gain tremendous bursts of acceleration with your Caster Drive|- Never run out of energy or overheat with Sage Surge", "MOBA");           
            AddPrebuilt(R_Shai, "Division", "- Striking from the dark and stars, the Pegasus is as fast and deceptive as it is deadly.||- Quickly build Gemini Beacons with Gemini Lash|- Consume your Gemini Beacons to deal massive damage to strucures with Fractional Cannon|- Teleport a short distance with your Astrogami Drive|- Slow time on command with Time Levee", "MOBA");
            AddPrebuilt(G5_Wyveros, "Phoenix", "- Fast and fiery, the resilient Wyveros can disable and dismantle opponents at close range.||- Melt your opponents with your plasma thrower and mining laser|- Scream into combat in a fiery explosion with the Falcon Drive|- Emit a wave of plasma when critically overheated|- Solidify your shields and go temporarily invulnerable in emergencies|- Return to life with Stubborn Thread", "MOBA");
            AddPrebuilt(C5_Zephyr, "Fujin", "- Moving at speeds to rival light, the Zephyr can pass like a gust of stellar wind or crash down on opponents with the force of a nova.||- Achieve tremendous bursts of acceleration using your Caster Drives|- Swat away opponents using your Newtonian Wave or the focused Gravector Beam|- Shock enemies with chain lightning using the Protovoltic Arc|- Remove all negative effects acting on your ship with Break", "MOBA");
            // Position 20: 21 * 20 / 2 = 210, times 5000, gives 1050000.
            AddPrebuilt(A_Flash, "Rock et Roll", "-  As resilient as it is powerful, the Aten has a good balance of damage, tankiness, and mobility.||- Drench your opponents in a torrent of rockets with Messier-Six Swarms, Longbow Salvos, tracking Iliad Missiles, and NX180 360s.|- Pull yourself towards opponents with your Grappling Tethers and Energy Hooks or catch a ride behind your Rocket-on-a-Rope|- Shrug off attacks with Flex Shielding and Sage Shield", "MOBA");
            AddPrebuilt(F_Lupine, "Cerberus", "- As its name implies, the Lupine makes an excellent hunter; few escape its fearsome speed and close-quarter weaponry.||- Deal outrageous burst damage at close range by combining your Featherfire Cannon and Gamma Hammer|- Close the distance in a fiery streak with Heat Shift and Energy Hooks|- Vent your heat in a shockwave of plasma, overheating and potentially incapacitating opponents in range|- Slow time and let no one escape", "MOBA");
            AddPrebuilt(R5_Aqualine, "Saboteur", "- With its stealth and ample supply of rockets, the Aquiline is no pushover in combat, but it specializes in tactical strikes against enemy structures.||- Release swarms of seeking rockets or tear through exposed hulls with Photorpedo Salvos|- Add charges to enemies with your Gemini Laser or any projectile ability|- Consume charges on a target to temporarily lower its defenses with Shield Breaker|- Gain bursts of acceleration with your Caster Drive|- Slow time to a trickle and pull off lethal combinations", "MOBA");
            AddPrebuilt(G_Scorpion, "Gladiator", "- The Scorpion is like a ninja gladiator samurai... with rockets; it's equipped to handle any combat situation.||- Build up charges on opponents with your close-quarter weaponry|- Consume those charges to either unleash a volley of rockets or pull opponents towards you|- Pounce and pull your way through the battlefield|- Perform an X-Strike, phasing your ship out of harm's way and dealing massive damage where the lines converge|- Blind and temporarily stun enemies or grant your allies stealth with Disruptor Cone", "MOBA");
            // Position 24: 25 * 24 / 2 = 300, times 5000, gives 1500000.
            AddPrebuilt(C_Lancer, "Mad Batter", "- Bat away opponents like so many baseballs, the Lancer is designed for hit and home run combat.||- Charge up your Photon Bat to deal massive damage and knock back opponents|- Use your grappling techniques to quickly close distance|- Caster Charge into or out of trouble|- Use your Newtonian Wave to deal damage or back out of a fight|- Fire out Plasma Waves to burn your foes|- Keep mobile to regen shields more quickly", "MOBA");
            AddPrebuilt(A_Bulldog, "Admiral", "- Be both master and commander with the Ring Raider, capable of deploying its own mobile army of turrets.||- Deploy an armada of assault turrets packing lasers, rockets, and repeaters|- Tug your army along with Gather Deployables, and keep them alive with Maintenance Buoys and Amplify Shields|- The Echo Turrets affixed to your flanks will fire a laser every time you fire your guns|- Snare your opponents and stop them in their tracks|- Your Sage Ability, Martyr Field, heals friendly units within range whenever any ally in the field takes damage", "MOBA");
            AddPrebuilt(F_TriHull, "Juggler", "- Some pilots laugh at the Archimedes' nickname: The Juggler. They don't think it's as funny when they're the ball.||- Rapid-fire your Pulse Cannon or charge it up to release an explosive bolt|- Make sure your enemies never escape with your Tractor Beam and Energy Chains|- Hold enemies momentarily before hurling them away with your Cargo Loader|- Pound enemies with a focused beam of anti-gravity, dealing massive damage and pushing them away|- Slow time and let no one escape", "MOBA");
            AddPrebuilt(R_WingedSaucer, "Minecraft", "- The Atamal is a patient predator, lacing the battlefield with mines in the dark and trapping its prey with powerful gravitational weaponry.||- Deploy Stealth, Remote, and Pouncing mines, equipped with Gorgon cores that incapacitate opponents upon detonation|- Direct a Pluton Minelayer to leave a string of mines in its path|- Ensnare and pull your opponents with your Tractor Beam|- Create a powerful gravity well at your location or consume Gemini Beacons to trigger gravitational fields centered on opponents|- Teleport a short distance using Translocate", "MOBA");
            AddPrebuilt(G_Spider, "Duofang", "- The Kumo can catch enemy ships like flies in a web, devouring them just as easily.||- Lash into enemy hulls with your Asteroid Breaker and Resonant Lash|- Create a large ring of friction centered around your ship with Stasis Ring|- Hurl a tremendous boomerang at your opponents, pulling them towards you|- Stay safe with the Athenos Interceptor Beam, capable of blasting hostile projectiles right out of the stars|- Unleash the beast with Sage Surge!", "MOBA");                
            // The thirtieth and last call, at position 29: 30 * 29 / 2 = 435, times 5000, gives
            // 2175000. That is 145000 more than position 28, because each step adds 5000 times the
            // new position.
            AddPrebuilt(C_Legacy, "Juggernaut", "- The Legacy has a weapon for every occasion and is resilient enough to use them.||- Obliterate your enemies at range with Converging Shot and Ranged Photonic Blast|- Cheat death time and again with Critical Time Loop and Stubborn Thread|- Summon a comet to crush your foes|- Release remote mines that can be triggered from a distance, resulting in wide blasts|- Deploy a spinning laser projector, great for deterring enemies and demolishing structures|- Ride a rocket in or out of battle|- Angle your shields towards danger, mitigating all damage you receive in that direction|- Wipe the stars clean of all hostiles with the Sage Wave", "MOBA");

            // This snapshot is taken once, after every AddPrebuilt call has run, and it is not
            // refreshed by later changes to Prebuilts.
            PrebuiltArray = Prebuilts.Values.ToArray();
        }

        /// <summary>
        /// Each call must use a different hull. The description defaults to empty text.
        /// templateName is only passed to DH, because the stored template name is overwritten at
        /// the end of this method.
        /// </summary>
        private static void AddPrebuilt(Hull h, string name, string description = "", string templateName = "MOBA") {
            // The count is read before this prebuilt is added, so it is the zero-based position of
            // this prebuilt and the first call gets cost index 0. Moving this read below the Add
            // calls would shift every cost up one step and leave none free.
            int prebuiltCount = Prebuilts.Count;
            // The hull ID is the key in all four dictionaries, so a hull can have at most one
            // prebuilt; a second AddPrebuilt for the same hull throws on this Add.
            Prebuilts.Add(h.ID, DH(h, templateName));
            // If the Prebuilts.Add above throws on a duplicate hull, this line and the ones after
            // it are never reached. The four dictionaries therefore keep the same set of keys.
            PrebuiltNames.Add(h.ID, name);
            // Descriptions may be empty strings but are always present, so a lookup by any
            // prebuilt hull ID finds an entry.
            PrebuiltDescriptions.Add(h.ID, description);
            // Unlock costs depend on call order in InitializePrebuiltData, so inserting or
            // reordering an AddPrebuilt call reprices every prebuilt after it.
            PrebuiltCosts.Add(h.ID, GetPrebuiltCost(prebuiltCount));

            // The display name replaces the template name passed in, so lookups by template name
            // see the prebuilt name rather than the base template name. UpdateBayData matches on
            // this name.
            Prebuilts[h.ID].TemplateName = name;
        }

        /// <summary>
        /// n * (n + 1) is always even, so the division by 2 is exact. In int arithmetic the result
        /// stays in range up to n = 926 (2146005000). From n = 927 it passes int.MaxValue and, in
        /// an unchecked context, wraps to a negative value.
        /// </summary>
        private static int GetPrebuiltCost(int n) {
            // Cost grows with the triangular number of the prebuilt's position, times 5000: n=0
            // costs 0, n=1 costs 5000, n=2 costs 15000, n=3 costs 30000, n=4 costs 50000. The
            // first prebuilt added is therefore free.
            return ((n + 1) * n / 2) * 5000;
        }

        /// <summary>
        /// If the hull's ID lies outside the 0 to Count-1 range that InitializeHullDescriptions
        /// seeded, the indexer adds a new key instead of replacing a placeholder.
        /// </summary>
        private static void AddHullDescription(Hull hull, string desc) {
            // This uses the indexer rather than Add, so it overwrites the placeholder. A later
            // call for the same hull replaces the earlier text.
            HullDescriptions[hull.ID] = desc;
        }

        /// <summary>
        /// The list is stored as passed, not copied, so later changes the caller makes to it show
        /// up in PowerUpWeightsByArchetype.
        /// </summary>
        private static void AddPowerUpWeightList(Archetype type, List<PowerUpType> weights) {
            // Add throws if the archetype already has a weight list, so each archetype can be
            // registered once.
            PowerUpWeightsByArchetype.Add(type, weights);
        }

        /// <summary>
        /// Only the order inside each existing ID list changes. No archetype keys are added or
        /// removed. For two hulls named "B" and "S" under one archetype, the list ends with S's ID
        /// before B's.
        /// </summary>
        private static void DoSortingLogic() {
            //Sort by hull name
            foreach (Archetype type in HullIDsByArchetype.Keys) {
                // The comparison is negated, so each archetype's ID list is sorted by hull name in
                // descending order.
                CollectionUtil.SortIDList(HullIDsByArchetype[type], Hulls, (a, b) => -string.Compare(a.Name, b.Name));
            }
        }

        /// <summary>
        /// showShip is called once for each ship, in the new order, and an empty PlayerShips list
        /// makes no calls. List.Sort is not stable, so ships the comparison treats as equal may
        /// swap places between calls.
        /// </summary>
        private static void SortAndDisplayPlayerShipInformation(ShowShip showShip, Comparison<PlayerShip> comparison, ShipInformation shipInfoFunction) {
            // The shared PlayerShips list is sorted in place, so the new order outlasts this call.
            // The shipInfoFunction argument is not used here.
            PlayerShips.Sort(comparison);

            //Display all hulls
            for (int i = 0; i < PlayerShips.Count; i++) {
                showShip(PlayerShips[i]);
            }
        }

        /// <summary>
        /// Checks each auxiliary slot, updating them if the same template name exists from the new bay's hull, or kicks them out if there's no option available.
        /// </summary>
        private static void UpdateBayData() {
            // Bays stay at their indices: each slot is either refreshed in place or set to null,
            // and nothing moves between slots. Null slots stay null.
            for (int i = 0; i < AuxBays.Length; i++) {
                // Empty bays are skipped. data.ID is only read for filled slots.
                if (AuxBays[i] == null) continue;
                // Example: a bay holds hull 5's template named "X". If HullTemplates[5] still has
                // "X", the bay receives that entry. A prebuilt's TemplateName is its display name,
                // such as "Titan". It usually finds no template by that name and is kept through
                // the Prebuilts check. Any other data whose name is gone makes the bay null.
                HullTemplateData data = AuxBays[i];
                // A bay is kept if its hull still has a template with the same name, or if it
                // holds a prebuilt. Otherwise the bay is emptied.
                if (HullTemplates[data.ID].ContainsKey(data.TemplateName) || Prebuilts.Values.Contains(data)) {
                    // A template with a matching name takes priority over the current data, so the
                    // bay picks up the current instance for that hull. A prebuilt with no matching
                    // template stays as it is.
                    AuxBays[i] = HullTemplates[data.ID].ContainsKey(data.TemplateName) ? HullTemplates[data.ID][data.TemplateName] : data;
                }
                else AuxBays[i] = null;
            }
        }

        /// <summary>
        /// Only the Unlocked and Owned flags change here. Descriptions, templates, prebuilts and
        /// bays are left as they are.
        /// </summary>
        public static void UnlockAndOwnAll() {
            for (int i = 0; i < Hulls.Count; i++) {
                // Every catalogue entry is flagged both unlocked and owned. After this,
                // GetResearchableData returns no hulls, because it skips owned and unlocked ones.
                Hulls[i].Unlocked = true;
                Hulls[i].Owned = true;
            }
        }

        /// <summary>
        /// Every prebuilt's DoUnlockLogic runs with the same arguments, null and false. If
        /// Prebuilts is empty, the loop does nothing and First() throws InvalidOperationException,
        /// so InitializePrebuiltData must have added at least one prebuilt first.
        /// </summary>
        public static void EquipAllPrebuilts() {
            foreach (HullTemplateData data in Prebuilts.Values)
            {
                data.DoUnlockLogic(null, false);
            }
            // The first prebuilt in dictionary enumeration order gets its unlock logic run a
            // second time after the loop, so its state is what the last call leaves.
            Prebuilts.Values.First().DoUnlockLogic(null, false);
        }

        /// <summary>
        /// The filter is called as validResearchable(current) and must return true for a hull to be
        /// listed. Each list holds hull IDs in PlayerShips order, which
        /// SortAndDisplayPlayerShipInformation can rearrange.
        /// </summary>
        public static Dictionary<Archetype, List<ushort>> GetResearchableData(InstanceBool<Hull> validResearchable = null) {
            // Keys are compared with the archetype comparer given here instead of the default enum
            // comparison.
            Dictionary<Archetype, List<ushort>> clump = new Dictionary<Archetype, List<ushort>>(ArchetypeEqualityComparer.Default);
            // With no filter given, the current scenario's hull filter is used.
            validResearchable ??= MissionManager.GetScenarioHulls();
            Hull current;
            // The loop runs over PlayerShips, not Hulls, so a hull with no player ship is never
            // listed. It adds one entry per element, so two ships with the same hull ID add that
            // ID twice.
            for (int i = 0; i < PlayerShips.Count; i++) {
                // The hull is looked up by ID in Hulls rather than taken from the ship, so the
                // Owned and Unlocked flags come from the catalogue entry.
                current = Hulls[PlayerShips[i].Hull.ID];
                // Only hulls whose archetype is Rogue or lower in the enum are listed. Hulls that
                // are owned, unlocked, or not offered by the random shop are excluded, and so are
                // hulls the filter rejects.
                if (current.Archetype <= Archetype.Rogue && !current.Owned && !current.Unlocked && current.CanBeUnlockedByRandomShop && validResearchable(current)) {
                    // An archetype key is only created when it has at least one candidate, so
                    // archetypes with nothing left to research are absent from the result, not
                    // mapped to empty lists.
                    if (!clump.ContainsKey(current.Archetype)) clump.Add(current.Archetype, new List<ushort>());
                    clump[current.Archetype].Add(current.ID);
                }
            }
            // When no hull qualifies, the result is an empty dictionary, never null.
            return clump;
        }

        /// <summary>
        /// The name is looked up twice, once to test for the key and once to read the ID. That ID
        /// then indexes Hulls, so every value in HullLegacyToID must be a valid position in Hulls.
        /// </summary>
        public static Hull GetHullFromLegacy(string legacy) {
            // Keys that are not known fall back to WObject instead of throwing, so callers always
            // get a Hull back.
            if (HullLegacyToID.Keys.Contains(legacy)) return Hulls[HullLegacyToID[legacy]];
            // Known and unknown names can only be told apart by comparing the result with WObject.
            return WObject;
        }
    }
}
