/*
 * Builds the scripts of five Rogue-hull missions: PickingPerlite, RestealingWhatsYours,
 * SpookTheNatives, Sabotage and KillPRizzo. Each region constructs a Mission and then appends
 * GEvents to Events, placing objects relative to Boundaries. Each GEvent pairs triggers (timers,
 * kills, areas, ability use or hits) with actions (spawns, buffs, chats, tasks, camera moves,
 * mission end or failure). Steps are chained by name: a Chat's Name is heard by TChatF and a
 * GEvent's name by TEventF, so a later step may be added before the step it waits on. Some goal
 * events are created only at run time through AEvent, so they start watching only once their
 * parent fires. The shared fields columns, rows and keyPositions are set by a region before it
 * reads them, while windOrder is only flipped and carries its sign from one loop to the next.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Networking;
using CydeTia.Util.DataStructures;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.GUI;
using CydeTia.GUI.DialogueSystem;
using CydeTia.GUI.DialogueSystem.SpecificPersonas;
using CydeTia.Util;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region InitVexMissions

        /// <summary>
        /// Assigns the five mission fields in turn. Each block's events are added right after its
        /// own Mission is built, so a block's event additions must stay below that block's
        /// constructor.
        /// </summary>
        static void InitVexMissions()
        {
            #region PickingPerlite

            // A 10 × 2 grid. Both values are read again below to size the trash level, so they
            // must be set before it.
            rows = 2;
	        
	        columns = 10;
	        PickingPerlite = new Mission("Picking Perlite", 0, 0,
		        Level.CreateBounds(columns, rows), default(FactionType), null, validAutoEquip: Rank1E) {
			BGTypeOffset = 1f
		};

	        // A GEvent with no trigger, spawning the player 1750 units in from the left edge on
	        // the centre line in the Enkidu "Intro" hull. The switch to the Vex hull waits for the
	        // "intro" chat.
	        Events.Add(new GEvent(null, 0, 1, new ASpawnLocalPlayer(
		        new Vector2(Boundaries.Left + 1750, 0),
		        FriendlyFaction, 1,
		        2f, 1f, true,
		        HullManager.DH(HullManager.A2_Enkidu, "Intro"))));

	        // A duration of float.MaxValue means these buffs never run out on their own.
	        // SetupScene316 runs at the same moment, without the flag passed as false.
	        Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue,
					BuffManager.S_EnkiduBuff, BuffManager.State_Disable),
		        new AGen(SetupScene316, false)));
	        
	        // The friendly carrier sits 500 units left of the spawn point, turned by π/2. It and
	        // its structures stay disabled for the whole mission. It is the CIRCarrier the player
	        // must return to after collecting the perlite.
	        Events.Add(new GEvent(null, 0, 1, new TTime(0),
		        new ASpawnCarrier(new Vector2(Boundaries.Left + 1250, 0), (float) (Math.PI / 2d),
			        FriendlyFaction),
		        new ABuff(ETargets.CIRCarrier, float.MaxValue, 
			        BuffManager.State_Disable),
		        new ABuff(ETargets.CIRCarrierStructures, float.MaxValue, BuffManager.State_Disable)));
	        
	        // The trash level covers grid columns 1 through columns - 1 (1 to 9 here) across all
	        // rows. Column 0, where the player and carrier start, is left empty.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new ACreateTrashLevel(Level.GetGridRect(Boundaries, 1, (ushort) (columns - 1), 0, rows))));
	        
	        // Scatters crates and trash over every trash-level piece. The entry named
	        // "perliteCrate" gives the objects that the PerliteCrate buff, kill counts and bonus
	        // below aim at. The other entries are plain debris.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new AWObject("perliteCrate", ETargets.TrashLevelPiece, Vector2.Zero,
			        WObjectData.Crate, 1250f, 1, 2),
		        new AWObject("trash", ETargets.TrashLevelPiece, Vector2.Zero,
			        WObjectData.Crate, 1250f, 1, 2),
		        new AWObject("trash", ETargets.TrashLevelPiece, Vector2.Zero,
			        WObjectData.SpaceTumbler, 1250f, 0, 1),
		        new AWObject("trash", ETargets.TrashLevelPiece, Vector2.Zero,
			        WObjectData.CompactedTrash, 1250f, 0, 1)));
	        
	        // V_Perlite marks the perlite crates for the whole mission. This is the distortion the
	        // later chat tells the player to look for.
	        Events.Add(new GEvent(null, 0, 1, new TTime(), new ABuff(
		        ETargets.PerliteCrate, float.MaxValue,
		        BuffManager.V_Perlite)));
	        
	        // Lays a patrol circle every 5000 units, starting 5000 in from the left and stopping
	        // once x would pass Right - 2500. For example, with Left = 0 and Right = 20000,
	        // circles are centred at 5000, 10000 and 15000, since 20000 > 17500. Each is 4 points
	        // at radius 1500.
	        for (float x = Boundaries.Left + 5000; x <= Boundaries.Right - 2500f; x += 5000f) {
		        Events.Add(new GEvent(null, 0, 1, new TTime(),
			        new APath(EFactions, 0.15f, 0.5f, 250f, true,
				        MathUtil.CreatePointsOnCircle(new Vector2(x, 0), 1500f, 4, windOrder))));
		        // Flipping the sign makes neighbouring circles wind in opposite directions. The
		        // sign left after the loop is the one the SpookTheNatives loop starts from.
		        windOrder *= -1;
	        }

	        // Starts three seconds in. The first line carries PlayAutex316, and the chat's Name
	        // "intro" is what the hull swap and the next chat wait on.
	        Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AChat(
		        new Chat("Kruegler, wish his toe had a story.",
			        Personas.PawPaw, PlayAutex316),
		        new Chat("Me, I'm sober when I burrow the belt rain.", Personas.PawPaw),
		        new Chat("I still have no idea what he's on about.", Personas.You),
		        new Chat("Can't catch the flag?", Personas.PawPaw),
		        new Chat("Meet my side-mouth.", Personas.PawPaw),
		        new Chat("Side-mouth?", Personas.You),
		        new Chat("Yes, a mouth between.", Personas.PawPaw),
		        new Chat("Prosper, Sage.  I am The Scrap King's envoy and translator.", Personas.SideMouth),
		        new Chat("How come I can understand you?", Personas.You),
		        new Chat("Because I'm speaking to you in standard Solarian.", Personas.SideMouth),
		        new Chat("His Lengthiness wishes to aid you on the retrieval of your cruiser.", Personas.SideMouth),
		        new Chat("This mission will require a good measure of stealth and discretion.", Personas.SideMouth),
		        new Chat("To this end, you are to be granted a handsomely equipped V2 Vex.", Personas.SideMouth))
	        {
		        Name = "intro"
	        }));
	        
	        // When "intro" finishes, the host is replaced by the Vex "Intro" hull. The host is
	        // then disarmed with no timeout, so no ability is usable until the "shootTrash" step
	        // lifts State_Disarm.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
		        new AEntitySwitch(ETargets.Host, HullManager.DH(HullManager.R2_Vex, "Intro"),
		        true),
		        new ABuff(ETargets.Host, float.MaxValue,
					BuffManager.S_VexBuff, BuffManager.State_Disarm)));
	        
	        // Shares its trigger with the hull swap above, but TriggerDelay holds this chat back 3
	        // seconds. The swap happens first.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AChat(
		        new Chat("Your cruiser is sequestered near the heart of Kruegler's holdings."
			        , Personas.SideMouth),
		        new Chat("It would be unwise for you to embark without first becoming acquainted with your new Rogue hull's capacities.", Personas.SideMouth),
		        new Chat("The Scrap King, in his lengthy wisdom and love for efficiency, has devised a way for you to acquire this experience whilst aiding our struggle against the Centrians.", Personas.SideMouth),
		        new Chat("There's always a catch..."),
		        new Chat("Go into the spacefill and find crates containing scraps of perlite.", Personas.SideMouth),
		        new Chat("Watch for traces of distortion similar to your own stealth system.", Personas.SideMouth),
		        new Chat("But be wary, Sage; this stretch of refuse belongs to Kruegler.", Personas.SideMouth),
		        new Chat("Are you familiar with piloting Rogue class ships?", Personas.SideMouth),
		        new Chat("Of course.", Personas.You),
		        new Chat("..."),
		        new Chat("Then I wish you a happy harvest.", Personas.SideMouth))
	        {
		        Name = "harvest"
	        }) {TriggerDelay = 3f});
	        
	        // The music starts as "harvest" ends, 3 seconds before the tutorial chat below, which
	        // has its own delay.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("harvest"),
		        new AMusic("distantOrbit")));
	        
	        // DecoyHint315 and GeminiLaserHint315 are held in fields rather than literals. Naming
	        // this chat "shootTrash" starts the laser tutorial chain.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("harvest"), new AChat(
		        new Chat("Right, so how do these things work?", Personas.You),
		        new Chat("Well, the first thing you might notice is that we're a lot more transparent than usual."),
		        new Chat("That's the cloaking system."),
		        new Chat("It makes us hard to spot, but not invisible, so don't rely on it."),
		        new Chat(DecoyHint315),
		        new Chat("They'll create holographic projections that can confuse enemies in the thick of things."),
		        new Chat(GeminiLaserHint315)
	        ) {Name = "shootTrash"}) {TriggerDelay = 3f});
	        
	        // Lifts the host's State_Disarm and lets only the Gemini Laser through, which readies
	        // the laser for the "shoot" tutorial step.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("shootTrash"), new ATGen(ETargets.Host, RemoveDebuffs315),
		        new ATask(ShootTrashHint),
		        new AGen(AllowGeminiLaser315, false)
		    ));
	        
	        // Fires once any object carries a Gemini Beacon, which starts the "shootAgain" step.
	        Events.Add(new GEvent(null, 0, 1, new TTGen(ETargets.Object, HasOneBeacon, 1, true, null), new AChat(
		        new Chat("See that notch there on the target reticule?"),
		        new Chat("It represents a Gemini Beacon."),
		        new Chat("Shoot it again with the laser."))
	        {
		        Name = "shootAgain"
	        }));
            
	        // Only sets the task text. Detecting the second beacon is left to the HasTwoBeacons
	        // trigger below.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("shootAgain"), new ATask(SecondBeaconHint)));
            
	        // Fires when one object passes HasTwoBeacons. This follows on from the single-beacon
	        // step, so the chain runs one beacon → "shootAgain" → two beacons → "fireSalvo".
	        Events.Add(new GEvent(null, 0, 1, new TTGen(ETargets.Object, HasTwoBeacons, 1, true, null), new AChat(
		        new Chat(
			        "Now there are two notches, which means there are two beacons."),
		        new Chat("You can have up to four beacons at a time, spread across multiple targets."),
		        new Chat("Once you have beacons on a target, you can use beacon-consuming abilities."),
		        new Chat(FireGeminiSalvoHint)
	        ) {Name = "fireSalvo"}));
	        
	        // Gemini Seekers are allowed only now, after two beacons exist, so the first salvo
	        // always has targets to fire at.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("fireSalvo"), new ATask(ConsumeBeaconsHint),
		        new AGen(AllowGeminiSeekers315, false)));
	        
	        // Fires on the host's first activation of Gemini Seekers, matched by its ability ID.
	        // After 3 seconds it closes the tutorial, gives the perlite task and lifts every
	        // ability restriction with AllowAllAbilities.
	        Events.Add(new GEvent(null, 0, 1,
		        new TAbilityActivation(ETargets.Host, new EAbilities(new ushort[] {AbilityManager.P_GeminiSeekers.ID}), 1, null),
		        new AChat(
			        new Chat("You'll fire one of these fast-tracking rockets at every active beacon."),
			        new Chat("And that's pretty much how Rogues work."),
			        new Chat(PhotocasterHint),
			        new Chat("Now lets go get that perlite.")),
		        new ATask("Search for and destroy crates with perlite in them. Look for crates with slight distortion."),
		        new AGen(AllowAllAbilities, false)) {TriggerDelay = 3f});
	        
	        // Reacts to the host killing an object. Its count field is 255 where the other events
	        // here use 1. It spawns a Kruegler "wave" around the host, with MaxEntityClamp = 2
	        // limiting it.
	        Events.Add(new GEvent(null, 0, 255, new TKill(1, ETargets.Host, ETargets.Object), new ASpawnProceduralEntity("wave",
		        ETargets.Host, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f,
		        0.5f, 1f, 1, 2000f, float.MinValue, 3, 3, null, krueglerArchetypes)
		        {MaxEntityClamp = 2}) {TriggerDelay = 3f});
	        
	        // Shares the kill trigger with the wave spawner but carries 1 in the count field. It
	        // gives Kruegler's taunt a second after the kill.
	        Events.Add(new GEvent(null, 0, 1, new TKill(1, ETargets.Host, ETargets.Object),
		        new AComment(new Chat("Time to lose those whiskers, rat.", Personas.Kruegler)))
		        {TriggerDelay = 1f, NumActionsPerTrigger = 1});
	        
	        // Reacts to the first perlite crate destroyed.
	        Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.PerliteCrate, 1), new AComment(
		        new Chat("There's some perlite."),
		        new Chat("What's Slagga want with this stuff, anyway?", Personas.You),
		        new Chat("It's a vital part of cloaking technology.")
	        )));
	        
	        // Has no actions of its own. It counts 7 perlite crate kills behind the "Perlite
	        // Collected: " label, and its name is what the next step listens for.
	        Events.Add(new GEvent("perliteCollected", 0, 1, new TKill(ETargets.PerliteCrate, 7, null, "Perlite Collected: ")));
	        
	        // Three seconds after the seventh crate, the envoy asks for the haul. The chat's Name
	        // "perliteDone" leads to the return task.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("perliteCollected"), new AChat(
		        new Chat("That should suffice, Sage.  Bring in the haul, please.", Personas.SideMouth))
	        {
		        Name = "perliteDone"
	        }) {TriggerDelay = 3f});

	        // The "cruiser" event is created only now. Reaching within 500 units of the carrier
	        // earlier in the mission does nothing; only an arrival after the seventh crate counts.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("perliteDone"), new ATask("Head back to the cruiser."),
		        new AEvent(new GEvent("cruiser", 0, 1, new TBCircle(500f, ETargets.CIRCarrier, ETargets.Host, 1, true, true, false))) ));
	        
	        // The GEvent and its chat share the name "end". Only the chat's Name matters to the
	        // TChatF("end") listeners below; TChatF and TEventF look up different things.
	        Events.Add(new GEvent("end", 0, 1, new TEventF("cruiser"), new AChat(
		        new Chat("This relationship has already proven profitable.", Personas.SideMouth),
		        new Chat("Now, as promised, The King will transmit the coordinates of your cruiser.", Personas.SideMouth),
		        new Chat("Sage, plenty pups were trimmed for this waypoint.", Personas.PawPaw, PlayAutex317),
		        new Chat("But you can chew diamonds, my wager is in your pouch.", Personas.PawPaw),
		        new Chat("Be uberous.", Personas.PawPaw),
		        new Chat("OK, thanks. You be uberous too.", Personas.You))
	        {
		        Name = "end"
	        }) {TriggerDelay = 1f});

	        // A tip that fires on the host's shield at the 0.3 threshold, independent of mission
	        // progress.
	        Events.Add(new GEvent(null, 0, 1, new TStat(ETargets.Host, StatType.Shield, 0.3f, true, false, true), new AChat(
		        new Chat("Cloaking alone is not what gives Rogues their edge in battle."),
		        new Chat("We are gonna have to use our hologram projecting abilities as well."),
		        new Chat(DecoyHint317)
	        )));
	        
	        // Ends the mission one second after the closing "end" chat finishes.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
		        new AMissionEnd(FriendlyFaction, null, null, true)) {TriggerDelay = 1f});
	        
	        // Losing the host's life fails the mission 3 seconds later.
	        Events.Add(new GEvent(null, 0, 1,
		        new TLivesDepleted(ETargets.Host, 1),
		        new AMissionFailure("K.I.A")) {TriggerDelay = 3f});
	        
	        // Needs 12 crates, against the 7 the objective asks for. The player must keep
	        // searching before returning to earn it.
	        Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.PerliteCrate, 12),
		        new ABonusPlex(ETargets.Host, "Plentiful Perlite", 3000,
			        "Destroy 12 crates containing perlite.")));
	        
	        // Counts kills of Runners, the faction the waves belong to, up to 20.
	        Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Runners, 20),
		        new ABonusPlex(ETargets.Host, "Taking out the Trash", 3000,
			        "Defeat 20 enemies.")));
	        
	        // Gives the Vex "Intro" hull template as a reward when the closing chat ends.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new ABonusHTemplate(ETargets.Host, HullManager.DH(HullManager.R2_Vex, "Intro"))));

	        #endregion

            #region RestealingWhatsYours

	        // An 11 × 2 grid, one column wider than PickingPerlite. Both values are read by the
	        // level generator below.
	        columns = 11;
	        rows = 2;
	        RestealingWhatsYours = new Mission("Restealing What's Yours", 0, 0,
		        Level.CreateBounds(columns, rows), default(FactionType), null, validAutoEquip: Rank1E);
	        
	        // Spawns on the right edge facing π (west), toward the enemy carrier at the far left.
	        Events.Add(new GEvent(null, 0, 1, new ASpawnLocalPlayer(
		        new Vector2(Boundaries.Right, 0),
		        FriendlyFaction, 1,
		        2f, 1f, true,
		        HullManager.DH(HullManager.R2_Vex, "Intro"), (float)Math.PI)));

	        // Focuses the camera on the local ship and dims the lighting. This runs at time 0,
	        // after the spawn event above.
	        Events.Add(new GEvent(null, 0, 1, new TTime(), new ABuff(ETargets.Host, float.MaxValue,
			        BuffManager.S_VexBuff, BuffManager.S_StealthRegenStrong),
		        new AGen(SetupScene318, false)));
	        
	        // Generates the trailer slum over grid columns 2 to columns - 2 (2 to 9) on both rows,
	        // leaving the end columns clear. The dictionary sets both tether and trailer chances
	        // to float.MaxValue.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new AGenLevel("level", 0f, 2, 0,
			        (ushort) (columns - 2), rows, LoadTrashModels, new ConstructParam<AIShip>(Level.GetTrailerSlum),
			        new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.TrailerAttachLogic), null,
			        new Dictionary<string, object>() {{"tetherChance", float.MaxValue}, {"trailerChance", float.MaxValue}}, true,
			        FactionType.FreeLancers, 1, 0f)));
	        
	        // A scanner turret at grid cell (2, 1), driven by AI_Dummy.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new ASpawnTemplateEntity("turrets", null, Level.GetGridCenter(Boundaries, 2, 1), EnemyFaction,
			        true, 1, 2f, 1f, 0f, 0.5f, 0.5f, 1f, 1, 0f, 0f, EntityManager.AI_Dummy, HullManager.DH(HullManager.T_Turret, "Scanner"))));
	        // Three more scanner turrets on the centre line at Right - 5000, Right - 10000 and
	        // Right - 15000 (i = 0, 1, 2).
	        for (int i = 0; i < 3; i++) {
		        Events.Add(new GEvent(null, 0, 1, new TTime(),
			        new ASpawnTemplateEntity("turrets", null, new Vector2(Boundaries.Right - (i + 1) * 5000, 0),
				        EnemyFaction, true, 1, 2f, 1f, 0f, 0.5f, 0.5f, 1f, 1, 0f, 0f, EntityManager.AI_Dummy,
				        HullManager.DH(HullManager.T_Turret, "Scanner"))));
	        }
	        
	        // Attaches scanners to every tether pole. SetupScanner turns on each one's scanner
	        // cone from a random facing; State_Adrift keeps them in place while they rotate slowly.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new ASpawnTemplateEntity("turrets", ETargets.TetherPoles, Vector2.Zero,
		        EnemyFaction, true, 1, 2f, 1f, 0f, 0.5f, 0.5f, 1f, 1, 0f, 0f, EntityManager.AI_Dummy, HullManager.DH(HullManager.T_Turret, "Scanner")),
		        new ATGen(ETargets.Turrets, SetupScanner),
		        new ABuff(ETargets.Turrets, float.MaxValue, BuffManager.State_Adrift, BuffManager.Gen_ScannerBuoyRotateSlow)));
	        
	       // Added after all the "turrets" spawn events, so it covers the grid turret, the three
	       // on the centre line and the tether-pole scanners.
	       AddScannerDifficultyLogic(ETargets.Turrets, new TTime());
	       
	        // The enemy carrier stands in for the player's captured cruiser. Its structures get
	        // State_Phase as well as State_Disable.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new ASpawnCarrier(new Vector2(Boundaries.Left + 1250, 0), (float) (Math.PI / 2d),
			        EnemyFaction),
		        new ABuff(ETargets.RunnerCarrier, float.MaxValue, 
			        BuffManager.State_Disable),
		        new ABuff(ETargets.RunnerCarrierStructures, float.MaxValue, BuffManager.State_Disable, BuffManager.State_Phase)));
	        
	        // Four laser pods on the carrier, all at x = 300. Their y is 200 + lerp(-250, 250,
	        // i/3): i = 0..3 gives -50, about 116.7, about 283.3 and 450, so they are spaced
	        // evenly by about 166.7.
	        for (int i = 0; i < 4; i++) {
		        Events.Add(new GEvent(null, 0, 1, new TTime(),
			        new AWObject("miningRigs", ETargets.RunnerCarrier, new Vector2(300, 200 + MathHelper.Lerp(-250, 250, (float)i / 3)),
				        WObjectData.LaserPod, 0f, 1, 1)));
	        }
	        
	        // Turns the mining rigs with FaceLeft318 once they exist.
	        Events.Add(new GEvent(null, 0, 1, new TTime(), new ATGen(ETargets.MiningRigs, FaceLeft318)));
	        
	        // Sets up "cruiserReached" from the start. It is a band 250 units deep spanning the
	        // full map height, centred 3750 in from the left edge, and fires when the host enters
	        // it.
	        Events.Add(new GEvent(null, 0, 1, new TTime(), new AEvent(new GEvent("cruiserReached", 0, 1,
				        new TBRect(new Vector2(Boundaries.Left + 3750, 0), Vector2.UnitY,
					        Boundaries.Size.Y, 250, ETargets.Host, 1, false, true)))));

	        // Rigs and carrier structures are made invulnerable from the start, so stray fire
	        // during the approach cannot destroy them.
	        Events.Add(new GEvent(null, 0, 1, new TTime(), new ABuff(ETargets.RunnerCarrierStructures, float.MaxValue,
				        BuffManager.E_Invulnerability),
		        new ABuff(ETargets.MiningRigs, float.MaxValue, BuffManager.E_Invulnerability)));

        	    // Intro chat at 3 seconds. Its Name "intro" releases the music and the westward
        	    // task.
        	    Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AChat(
			            new Chat("Here, you must remain unseen, Sage."
				            , Personas.SideMouth),
			            new Chat("If you're spotted, they will likely activate the mining lasers affixed to the cruiser's hull.", Personas.SideMouth),
			            new Chat("Only after the rigs have been destroyed should you make your presence known.", Personas.SideMouth),
			            new Chat("Gotcha.", Personas.You),
			            new Chat("But then is it safe for us to communicate like this?", Personas.You),
			            new Chat("Yes.  The bond between two Gemini particles is untraceable.", Personas.SideMouth),
			            new Chat("Good to know.", Personas.You))
		            {
			            Name = "intro"
		            }));
	        
	        // Sets the stealth music and the opening task.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AMusic("tippyToe"),
	        new ATask("Head west to resteal your cruiser. Avoid enemy scanners.")));
	        
	        // On reaching the band, the host is held for 10 seconds and the camera moves to the
	        // carrier. The camera move's tag "cruiser" is what TCameraArrive and TCameraFinish
	        // match below. The Gemini Laser is enabled here.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("cruiserReached"), new ABuff(ETargets.Host, 10f,
				        BuffManager.State_Disable, BuffManager.F_Hard),
	        new AGen(AllowGeminiLaser318, false),
	        new ACameraMove(ETargets.RunnerCarrier, 1f, 1f, 1800, 1.5f, "cruiser", true)));
	        
	        // Waits for the camera to arrive at the carrier, then a quarter second more.
	        Events.Add(new GEvent(null, 0, 1, new TCameraArrive("cruiser"), new AChat(
		        new Chat("There she is, our peanut-butter cup dispensary."),
		        new Chat("Right. So what's our plan?", Personas.You),
		        new Chat("Put one beacon on each of the rigs, then we'll back out and fire a salvo."),
		        new Chat("It's crucial that the rockets arrive at precisely the same exact moment."),
		        new Chat("It's gonna take a bit of Maths."),
		        new Chat("Oh, um...", Personas.You),
		        new Chat("Relax, Newton.  That's what I'm for...")
	        ) {Name = "placeBeacon"}) {TriggerDelay = 0.25f});
	        
	        // Task text only. The beacon count is checked by "beaconsPlaced".
	        Events.Add(new GEvent(null, 0, 1, new TChatF("placeBeacon"),
	        new ATask("Place one gemini beacon on each of the four mining rigs.")));
	        
	        // Needs 4 rigs passing HasBeacon, one for each pod spawned in the loop above. Changing
	        // the pod count means changing this 4.
	        Events.Add(new GEvent("beaconsPlaced", 0, 1, new TTGen(ETargets.MiningRigs, HasBeacon, 4, false, null)));

	        // Locks out all abilities once every rig is marked, so no beacon is spent before the
	        // salvo is set up.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("beaconsPlaced"),	        
	        new AGen(AllowNoAbilities, false)));
	        
	        // One second after the fourth beacon, the chat "firePos" prompts the player to back
	        // off.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("beaconsPlaced"), new AChat(
		        new Chat("Alright, now back out into firing position.")
	        ) {Name = "firePos"}) {TriggerDelay = 1f});
	        
	        // The chat and the area event both use the name "firePos". TChatF here hears the chat,
	        // while TEventF on the step below hears the 150-unit circle at (Left + 2750, 200).
	        Events.Add(new GEvent(null, 0, 1, new TChatF("firePos"), new ATask("Get to the firing position."),
		        new AEvent(new GEvent("firePos", 0, 1,
			        new TBCircle(150f, new Vector2(Boundaries.Left + 2750, 200), ETargets.Host, 1, true, true, false)))));
	        
	        // Sets up the scripted salvo. The rigs are marked as locked on, the host gets double
	        // the damage-enhance buff plus adrift and hard, and only Gemini Seekers may be fired.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("firePos"), new ATGen(ETargets.MiningRigs, AbilityFlourish), new AChat(new Chat(LockedOnHint)) {Name = "fire"},
		        new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_DamageDealtEnhance200, BuffManager.S_DamageDealtEnhance200,
					BuffManager.State_Adrift, BuffManager.F_Hard),
		        new AGen(AllowGeminiSeekers318, false)));
	        
	        // Shows the salvo task once the "fire" chat, started by the firing-position event,
	        // finishes.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("fire"), new ATask(FireSalvoHint318)));

	        // Runs RemoveDebuffs318 on the host when the "cruiser" camera move completes.
	        Events.Add(new GEvent(null, 0, 1, new TCameraFinish("cruiser"), new ATGen(ETargets.Host, RemoveDebuffs318)));

	        // A count of 0 is used here and in the goals worded as killing every member (all
	        // scanners, the escort, the final wave). This marks the moment all rigs are gone and
	        // runs RemoveDebuffs318B on the host.
	        Events.Add(new GEvent("miningRigsDead", 0, 1, new TKill(ETargets.MiningRigs, 0),
		        new ATGen(ETargets.Host, RemoveDebuffs318B)));
	        
	        // Three seconds after the rigs die, the chat "goToCruiser" starts the boarding step.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("miningRigsDead"), new AChat(
		        new Chat("Now let's crash face-first into some PBCs!")
	        ) {Name = "goToCruiser"}) {TriggerDelay = 3f});
	        
	        // A second GEvent named "end" is created only now. It fires when the host is within
	        // 300 units of the carrier.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("goToCruiser"), new ATask("Get into the cruiser."), new AEvent(
		        new GEvent("end", 0, 1, new TBCircle(300f, ETargets.RunnerCarrier, ETargets.Host, 1, true, true, false)))));
	        
	        // Entering the cruiser hides the host with a blink burst and removes it. The camera
	        // then follows the carrier as it paths 2500 units north.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new ATask(""),
		        new AParticleBurst(ETargets.Host, Vector3.Zero, new Vector3(0, 1650, 0),
			        BurstDataManager.L_ShipSpawn, DrawUtil.TargetReticleGreen, 1f, true, 1f, 0, 1f, 0f, 1f, 1, SBType.Ability, "blinkArrive", false),
		        new ATGen(ETargets.Host, RemoveEntity318),
		        new ACameraMove(ETargets.RunnerCarrier, float.MaxValue, 0.25f, 1800, 3f, "", true),
		        new APath(EFactions, float.MaxValue, 0.5f, 1f, true, new Vector2(0, -2500)) {Name = "carrier", AttachTo = ETargets.RunnerCarrier},
		        new ASetPath(ETargets.RunnerCarrier, "carrier")));
	        
	        // Three seconds after boarding, "leave" runs ClearDebuffsA on the carrier, which sets
	        // up the chat that follows.
	        Events.Add(new GEvent("leave", 0, 1, new TEventF("end"), new ATGen(ETargets.RunnerCarrier, ClearDebuffsA)) {TriggerDelay = 3f});
	        
	        // This chat is also named "end". The mission end below listens for the chat, not for
	        // the boarding event.
	        Events.Add(new GEvent(null, 0, 1,
		        new TEventF("leave"), new AChat(
			        new Chat("Excellent toiling, Sage. The way was constipated, but you passed clean.",
				        Personas.PawPaw, PlayAutexA),
			        new Chat("Together we shall grow long in short time!", Personas.PawPaw),
			        new Chat("So near the shacks of Kruegler's conscripts, the location of your boat is of much advantage.", Personas.PawPaw),
			        new Chat("Let's crank the lever while it's wedged.", Personas.PawPaw)
		        ) {Name = "end"}) {TriggerDelay = 3f});
	        
	        // Ends the mission 3 seconds after the departure chat.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
		        new AMissionEnd(FriendlyFaction, null, null, true)) {TriggerDelay = 3f});
	        
	        // Any hit from a scanner buoy cone on the host fails the mission after 3 seconds. The
	        // failure carries two hint lines.
	        Events.Add(new GEvent(null, 0, 1,
		        new TAbilityHit(null, ETargets.Host, new EAbilities(new ushort[] {AbilityManager.S_MN_ScannerBuoyCone.ID}), 1, null),
		        new AMissionFailure("You were spotted!",
			        "You can kill scanners.", "Slowing down time can help you avoid scanners.")) {TriggerDelay = 3f});
	        
	        Events.Add(new GEvent(null, 0, 1,
		        new TLivesDepleted(ETargets.Host, 1),
		        new AMissionFailure("K.I.A")) {TriggerDelay = 3f});
	        
	        // As the bonus text states, the turret kill must not happen before "miningRigsDead".
	        // The second trigger pays out, and the first acts as the one that must come first to
	        // deny it.
	        Events.Add(new GEvent(null, 0, 1, new TSynch(100000000f,
			        new TKill(ETargets.Turrets, 1), new TEventF("miningRigsDead")),
		        new ABonusPlex(ETargets.Host, "Without a Trace", 1500,
			        "Complete mission without destroying a scanner.")));
	        
	        // Builds the target from the name "turrets" directly, the same name every scanner
	        // spawn above used. Count 0 means all of them.
	        Events.Add(new GEvent(null, 0, 1, new TKill(new ETargets("turrets"), 0),
		        new ABonusPlex(ETargets.Host, "Sweeping the Scanners", 4750,
			        "Destroy all scanners.")));

	        #endregion

	        #region SpookTheNatives

	        // A 6 × 6 grid given as literals, so columns and rows keep Sabotage's earlier values
	        // unused here.
	        SpookTheNatives = new Mission("Spook the Natives", 0, 0,
		        Level.CreateBounds(6, 6), default(FactionType), null, validAutoEquip: Rank1E);
	        
	        // Runs FocusLocalShipA at mission start.
	        Events.Add(new GEvent(null, 0, 1, new TTime(), new AGen(FocusLocalShipA, false)));
	        
	        // Uses the two-argument GEvent form with no trigger. The player spawns 500 units
	        // beyond the right edge, facing π, in the Vex "Intro" template read from
	        // DevHullTemplates.
	        Events.Add(new GEvent(null,
		        new ASpawnLocalPlayer(
			        new Vector2(Boundaries.Right + 500, Boundaries.Top - 900),
			        FriendlyFaction, 1,
			        2f, 1f, true,
			        HullManager.DevHullTemplates[HullManager.R2_Vex.ID]["Intro"], (float) (Math.PI))));

	        // E_TurretDefenseDeploy is listed twice in one ABuff, next to infinite payload and
	        // deploy haste. The decoy projector is bound to the host.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_VexBuff, BuffManager.Gen_InfinitePayload,
			        BuffManager.E_TurretDefenseDeploy, BuffManager.E_TurretDefenseDeploy, BuffManager.E_DeployHaste),
		        new ABindAbility(ETargets.Host, AbilityManager.D_DecoyProjector)));

	        // Adds the Saturn Wheel setup at mission start through a helper, passing the same
	        // event list.
	        CreateSaturnWheel(Events, new TTime(), 0.05f, 0.75f, true, false);

	        // Intro chat at 3 seconds, with PlayAutexB on the first line.
	        Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AChat(
		        new Chat("My hutch is depleted. We cannot allow Kruegler to harvest from the trailer-hood.",
			        Personas.PawPaw, PlayAutexB),
		        new Chat("Sprinkle the projectors I've given you around the area.", Personas.PawPaw),
		        new Chat("Bring the gloom to their doorsteps, that they may know the fight is here and not to where Kruegler noses.", Personas.PawPaw)
	        ) {Name = "intro"}));

	        // Five seconds after "intro", the chat "intro2" starts the projector placement.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AChat(
		        new Chat("These little stealth projectors can create images of Rogues over large areas."),
		        new Chat("Let's spread 'em out. I've laid out some waypoints for the most efficient arrangement."),
		        new Chat(DecoyDeployHint)
	        ) {Name = "intro2"}) {TriggerDelay = 5f});

	        // A side comment 5 seconds after "intro2"; nothing waits on it.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("intro2"), new AComment(
		        new Chat("Addendum: do not hesitate to kill a few Centrians.", Personas.PawPaw, PlayAutexC),
		        new Chat("It will make them more 'fraidy.", Personas.PawPaw)
	        )) {TriggerDelay = 5f});

	        // Music starts on "intro" finishing, before "intro2".
	        Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AMusic("saturnWheel")));

	        Events.Add(new GEvent(null, 0, 1, new TChatF("intro2"), new ATask(DecoyObjectiveText)));

	        // Six drop points. Each gets a valid-drop circle, an enemy wave with a patrol circle
	        // and a "drop one" prompt. The progress counter and the dialogue list below expect
	        // six.
	        keyPositions = new[] {
		        new Vector2(1250, 4180), new Vector2(-3500, 3335), new Vector2(-294, 673),
		        new Vector2(120, -1705), new Vector2(-1022, -3260), new Vector2(3122, -1362)
	        };

	        // Each pass adds one event per point, so the counts depend on keyPositions.Length.
	        for (int i = 0; i < keyPositions.Length; i++) {
		        // Every drop point's event shares the name "validDrop". One TEventF("validDrop")
		        // listener hears a projector landing within 750 units of any point. These are
		        // created only after "intro2".
		        Events.Add(new GEvent(null, 0, 1, new TChatF("intro2"),
			        new AEvent(new GEvent("validDrop", 0, 1, new TBCircle(750f, keyPositions[i], ETargets.DecoyProjector, 1, true, true, false)))));
		        
		        // Spawns a wave at each point from mission start, patrolling a 4-point circle of
		        // radius 1000 around it.
		        Events.Add(new GEvent(null, 0, 1, new TTime(), 
			        new ASpawnProceduralEntity("wave", null, keyPositions[i], EnemyFaction, true, 1, 2f,
			        1f, 0.5f, 0.5f, 0.5f, 1f, 2, 1000f, 0f, 1, 2, null, krueglerArchetypes),
				        new APath(EFactions, 1f, 0.5f, 250f, true, MathUtil.CreatePointsOnCircle(keyPositions[i], 1000f, 4, windOrder))));
		        
		        // Each point's prompt is also named "dropOne" and holds TEventF("dropOne") as its
		        // first trigger. After the first prompt fires on the host coming within 300 units
		        // of any point, the others are shut out, so the "drop one" line plays once.
		        Events.Add(new GEvent("dropOne", 0, 1, new TSynch(1f, new TEventF("dropOne"),
			        new TBCircle(300f, keyPositions[i], ETargets.Host, 1, false, true, false)),
			        new AChat(new Chat("Alright, drop one...")),
			        new ABuff(ETargets.Host, 1f, BuffManager.F_Hard)));
		        
		        // Six flips leave windOrder with the same sign it had before the loop.
		        windOrder *= -1;
	        }
	        
	        // Relays every "validDrop" under the name "tick". Its trailing 0 differs from the 1
	        // used elsewhere.
	        Events.Add(new GEvent("tick", 0, 0, new TEventF("validDrop")));

	        // Shows "Projectors Placed: " and counts "tick" up to keyPositions.Length (6 here). It
	        // has no actions of its own.
	        Events.Add(new GEvent(null, 0, 1, new TEventA("tick", (ushort)keyPositions.Length, "Projectors Placed: ")));
	        
	        // With one action taken per trigger, the six actions line up with the six drops. Drop
	        // 1 gives the comment, 2 nothing, 3 the "three more" chat, 4 and 5 nothing, and 6 the
	        // "end" chat. Adding or removing drop points means reshaping this list.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("validDrop"), new AComment(new Chat("No need to be stealthy around here; we've gotta make our presence known.")),
		        new ANull(), new AChat(
			        new Chat("Just three more projectors and this town will be upholstered in Rogues."),
			        new Chat("Upholstered? Don't you start talking like a Mohmil.", Personas.You),
			        new Chat("You know, they're not talking funny; you're listening funny.")
		        ), new ANull(),
		        new ANull(), new AChat(
			        new Chat("Alright, I think these folks are sufficiently spooked."),
			        new Chat("Let's go collect our plex and blow our bonuses on toaster pastries.")
		        ) {Name = "end"}) {TriggerDelay = 3f, NumActionsPerTrigger = 1});
	        
	        // When the "end" chat ends, a GEvent also named "end" is created. It fires when the
	        // host enters a 100-deep band along the right edge.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new ATask("Head to waypoint."), new AEvent(
		        new GEvent("end", 0, 1,
			        new TBRect(new Vector2(Boundaries.Right, 0), Vector2.UnitY,
				        Boundaries.Size.Y, 100, ETargets.Host, 1, true, true)))));
	        
	        // TEventF hears the right-edge event, not the chat with the same name.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new AMissionEnd(FriendlyFaction, null, null, true))
	        {TriggerDelay = 1f});
	        
	        Events.Add(new GEvent(null, 0, 1,
		        new TLivesDepleted(ETargets.Host, 1),
		        new AMissionFailure("K.I.A")) {TriggerDelay = 3f});
	        
	        // Needs keyPositions.Length * 2 - 2 wave kills: 6 * 2 - 2 = 10.
	        Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Wave, (ushort) (keyPositions.Length * 2 - 2)),
		        new ABonusPlex(ETargets.Host, "Boogey Man", 2000,
			        "Defeat several enemies.")));
	        
	        // No cancel trigger is given (null), so this pays out once Sparky, Spiro and Spike
	        // have each been killed.
	        Events.Add(new GEvent(null, 0, 1, new TSynch(float.MaxValue, null,
			        new TKill(ETargets.Sparky, 1), new TKill(ETargets.Spiro, 1), new TKill(ETargets.Spike, 1)),
		        new ABonusPlex(ETargets.Host, "Old Friends", 2000,
			        "Destroy Spike, Sparky, and Spiro.")));
	        
	        // Counts 12 turret kills.
	        Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Turrets, 12),
		        new ABonusPlex(ETargets.Host, "Perturbing P.I.T.A", 2000,
			        "Destroy 12 turrets.")));
	        
	        // A small bonus for destroying the SaturnWheelSign target.
	        Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.SaturnWheelSign, 1),
		        new ABonusPlex(ETargets.Host, "Who Keeps Making These?", 500,
			        "Destroy the sign.")));
	        
	        // Gives the decoy projector equipment as the end-of-mission reward.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
		        new ABonusEQ(ETargets.Host, null, EquipmentManager.SS_DecoyProjector.ID)));

	        #endregion

	        #region Sabotage
	        
	        // A 12 × 2 map. The mission's ability check lets only non-hostile abilities through.
	        columns = 12;
	        // Both sizes are read again for the level span below.
	        rows = 2;
	        // Passing IsNonHostileAbilityA into the Mission limits the player to non-hostile
	        // abilities until something changes the check.
	        AbilityBoolDelegate condition = IsNonHostileAbilityA;
	        Sabotage = new Mission("Sabotage", 0, 0,
		        Level.CreateBounds(columns, rows), default(FactionType), condition, validAutoEquip: Rank1E);

	        // Spawns on the right edge facing west, with 0f where the earlier spawns pass 2f.
	        Events.Add(new GEvent(null, 0, 1,
		        new ASpawnLocalPlayer(
			        new Vector2(Boundaries.Right, 0),
			        FriendlyFaction, 1,
			        0f, 1f, true,
			        HullManager.DH(HullManager.R2_Vex, "Intro"), (float) (Math.PI))));
		   
	        // Stealth buffs, the decoy projector and the opening camera and lighting, all at time
	        // 0.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_VexBuff, BuffManager.S_StealthRegenStrong),
		        new ABindAbility(ETargets.Host, AbilityManager.D_DecoyProjector),
		        new AGen(FocusLocalShipB, false),
		        new AGen(DimLightingIntro, false)));

	        // Same level call as RestealingWhatsYours over columns 2 to columns - 2 (2 to 10), but
	        // with LoadTrailersAndTrash.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new AGenLevel("level", 0f, 2, 0,
			        (ushort) (columns - 2), rows, LoadTrailersAndTrash, new ConstructParam<AIShip>(Level.GetTrailerSlum),
			        new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.TrailerAttachLogic), null,
			        new Dictionary<string, object>() {{"tetherChance", float.MaxValue}, {"trailerChance", float.MaxValue}},
			        true, FactionType.FreeLancers, 1, 0f)));

	        // Seven scanner turret spots. The zero vector puts one at the origin, flanked by two
	        // at ±3750 on the x axis.
	        keyPositions = new[] {
		        new Vector2(8800, 880), new Vector2(4290, -1765), new Vector2(-1140, 1658), new Vector2(-7428, 2034),
		        new Vector2(), new Vector2(-3750, 0), new Vector2(3750, 0)
	        };

	        // One scanner turret per spot, so seven fixed turrets.
	        for (int i = 0; i < keyPositions.Length; i++) {
		        Events.Add(new GEvent(null, 0, 1, new TTime(),  
			        new ASpawnTemplateEntity("turrets", null, keyPositions[i], EnemyFaction, true, 1, 2f, 1f, 0f, 0.5f, 0.5f, 1f, 1, 0f, 0f,
				        EntityManager.AI_Dummy, HullManager.DH(HullManager.T_Turret, "Scanner"))));
	        }
	        
	        // Tether-pole scanners here use SetupScannerBuoy instead of the SetupScanner call in
	        // RestealingWhatsYours.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),  
		        new ASpawnTemplateEntity("turrets", ETargets.TetherPoles, Vector2.Zero,
			        EnemyFaction, true, 1, 2f, 1f, 0f, 0.5f, 0.5f, 1f, 1, 0f, 0f, EntityManager.AI_Dummy, HullManager.DH(HullManager.T_Turret, "Scanner")),
		        new ATGen(ETargets.Turrets, SetupScannerBuoy),
		        new ABuff(ETargets.Turrets, float.MaxValue, BuffManager.State_Adrift, BuffManager.Gen_ScannerBuoyRotateSlow)
		     ));

	        // Called after every turret spawn event, matching the order used in
	        // RestealingWhatsYours.
	        AddScannerDifficultyLogic(ETargets.Turrets, new TTime());

	        // The outpost 2500 in from the left edge carries a scanner utility structure. It is
	        // the "Turret Relay" the player must mark.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new ASpawnOutpost(new Vector2(Boundaries.Left + 2500, 0), 0f, EnemyFaction, 1f, false,
			        UtilityStructureType.Scanner, false, false)));

	        // NameTurretRelay names the scanner structure. It is given priority 20 and
	        // S_ManueverHinder50.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new APriorityAdjust(ETargets.RunnerUtilityScanner, 20f, 20f, true),
		        new ATGen(ETargets.RunnerUtilityScanner, NameTurretRelay),
		        new ABuff(ETargets.RunnerUtilityScanner, float.MaxValue, BuffManager.S_ManueverHinder50)));

	        // Drops the carrier's shield generator at the start.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new ABuff(ETargets.RunnerCarrierShieldGen, float.MaxValue, BuffManager.State_ShieldDown)));

	        // Intro chat at 3 seconds with PlayAutexD. Its Name "intro" releases the first task
	        // and the music.
	        Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AChat(
		        new Chat("If you return from this next mission with your life, I will gift you another boat and enough plex to fill it.",
			        Personas.PawPaw, PlayAutexD),
		        new Chat("What's the mission?", Personas.You),
		        new Chat("Kruegler is an old man that hasn't gone through intellectual puberty, but he has a Dicot.", Personas.PawPaw),
		        new Chat("His name is P. Rizzo, a generic man with all the personality of a bathroom sign.", Personas.PawPaw),
		        new Chat("But he is cunning. Without his atom-mind, Kruegler is lost.", Personas.PawPaw),
		        new Chat("You must turn him off.", Personas.PawPaw),
		        new Chat("Turn him off of what?", Personas.You),
		        new Chat("Life.", Personas.PawPaw),
		        new Chat("But it won't be easy...", Personas.PawPaw),
		        new Chat("You must remain unseen now.", Personas.PawPaw),
		        new Chat("If P. Rizzo suspects any mischief, he will not show himself.", Personas.PawPaw)
	        ) {Name = "intro"}));

	        // Sets the westward task and the stealth music.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new ATask("Head west to outpost."),
		        new AMusic("tippyToe")));

	        // Listens for the "reachedOutpost" chat, which is added further down; names, not
	        // order, link them. The nested event takes two triggers with 1 in its second field.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("reachedOutpost"), new ATask(GeminiBeaconObjectiveText),
		        new AEvent(new GEvent(null, 1, 1, new ANull(),
			        new TBCircle(1f, ETargets.RunnerUtilityScanner, ETargets.Host, 2, true, true, false),
			        new TEventF("beaconsPlaced")))));

	        // Crossing the band 5000 in from the left edge starts the outpost cutscene. The
	        // nearest free turret is disabled for good, and the host is held 4 seconds and phased
	        // for 8. The relay gets V_AssistCommand owned by the host.
	        Events.Add(new GEvent(null, 0, 1,
		        new TBRect(new Vector2(Boundaries.Left + 5000, 0), Vector2.UnitY, Boundaries.Size.Y, 100, ETargets.Host, 1, false, true),
		        new ACameraMove(ETargets.RunnerUtilityScanner, 1f, 2f, 800f, 2f, "outpost", true),
		        new ABuff(ETargets.NearestFreeTurret, float.MaxValue, BuffManager.State_Disable),
		        new ABuff(ETargets.Host, 4f, BuffManager.F_Hard, BuffManager.State_Disable),
		        new ABuff(ETargets.Host, 8f, BuffManager.State_Phase),
		        new ABuff(ETargets.RunnerUtilityScanner, float.MaxValue, BuffManager.V_AssistCommand) {Owner = ETargets.Host}));

	        // Half a second after the camera reaches the relay, the chat "reachedOutpost" explains
	        // the four-beacon goal.
	        Events.Add(new GEvent(null, 0, 1, new TCameraArrive("outpost"), new AChat(
		        new Chat("We've gotta plant four Gemini beacons on the Turret Relay without being spotted.")
	        ) {Name = "reachedOutpost"}) {TriggerDelay = 0.5f});

	        // SetGeminiAbilityCheck runs at the same point the beacon task appears.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("reachedOutpost"), new AGen(SetGeminiAbilityCheck, false)));

	        // Fires when the relay passes HasFourBeacons. The "leave" chat opens the exit step.
	        Events.Add(new GEvent("beaconsPlaced", 0, 1, new TTGen(ETargets.RunnerUtilityScanner, HasFourBeacons, 1, true, null),
		        new AChat(
			        new Chat("Good, now let's get out of here before anyone notices.")
		        ) {Name = "leave"}) {TriggerDelay = 1f});

	        // The exit is a 100-deep band on the left edge, created only once the beacons are
	        // placed.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("leave"), new ATask("Leave without being spotted."), new AEvent(
		        new GEvent("end", 0, 1,
			        new TBRect(new Vector2(Boundaries.Left, 0), Vector2.UnitY,
				        Boundaries.Size.Y, 100, ETargets.Host, 1, true, true)))));

	        // Hears the left-edge event "end". The chat is also named "end", and that chat is what
	        // the mission end below waits for.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new AChat(
		        new Chat("Now to catch the Dicot in transit...", Personas.PawPaw, PlayAutexE)
	        ) {Name = "end"}) {TriggerDelay = 1f});

	        // Being hit by a scanner buoy cone raises the host's priority to 99 before the failure
	        // lands 3 seconds later.
	        Events.Add(new GEvent(null, 0, 1,
		        new TAbilityHit(null, ETargets.Host, new EAbilities(new ushort[] {AbilityManager.S_MN_ScannerBuoyCone.ID}), 1, null),
		        new APriorityAdjust(ETargets.Host, 99f, 99f, true),
		        new AMissionFailure("You were spotted!", "Slowing down time can help you avoid scanners.")) {TriggerDelay = 3f});

	        // The same failure for the outpost's base scanner cone, which has a different ability
	        // ID.
	        Events.Add(new GEvent(null, 0, 1,
		        new TAbilityHit(null, ETargets.Host, new EAbilities(new ushort[] {AbilityManager.S_MN_BaseScannerCone.ID}), 1, null),
		        new APriorityAdjust(ETargets.Host, 99f, 99f, true),
		        new AMissionFailure("You were spotted!", "Slowing down time can help you avoid scanners.")) {TriggerDelay = 3f});
	        
	        Events.Add(new GEvent(null, 0, 1,
		        new TLivesDepleted(ETargets.Host, 1),
		        new AMissionFailure("K.I.A")) {TriggerDelay = 3f});

	        // Ends the mission when the closing chat finishes, with no delay.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true)));

	        // As the bonus text states, an ability activation (null ability list) must not come
	        // before "reachedOutpost". The chat finishing is what pays out.
	        Events.Add(new GEvent(null, 0, 1, new TSynch(1f,
			        new TAbilityActivation(ETargets.Host, null, 1, null), new TChatF("reachedOutpost")),
		        new ABonusPlex(ETargets.Host, "Minimum Disturbance", 2000,
			        "Reach outpost without using an ability.")));

	        #endregion
	        
	        #region KillPRizzo
	        
	        // A 10 × 12 grid, much taller than the earlier maps.
	        columns = 10;
	        rows = 12;
	        // IsNonHostileAbilityB limits the player to non-hostile abilities until
	        // AllowAllAbilities is run on "attack".
	        AbilityBoolDelegate rizzoCondition = IsNonHostileAbilityB;
	        KillPRizzo = new Mission("Kill P. Rizzo", 0, 0,
		        Level.CreateBounds(columns, rows), default(FactionType), rizzoCondition, validAutoEquip: Rank1E);

	        // Spawns 12500 left of the right edge at y = 5000, facing π/2.
	        Events.Add(new GEvent(null, 0, 1, new ASpawnLocalPlayer(
		        new Vector2(Boundaries.Right - 12500, 5000),
		        FriendlyFaction, 1,
		        0f, 1f, true,
		        HullManager.DH(HullManager.R2_Vex, "Intro"), (float) (Math.PI / 2))));

	        // Combat buffs on top of the stealth ones, plus the decoy projector, so the host is
	        // ready for the attack phase.
	        Events.Add(new GEvent(null, 0, 1, new TTime(),
		        new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_DamageRecievedReduction15,
			        BuffManager.S_VexBuff, BuffManager.S_StealthRegenStrong, BuffManager.S_DamageDealtEnhance100,
			        BuffManager.S_PowerUpEnergy, BuffManager.S_PowerUpHeat),
		        new ABindAbility(ETargets.Host, AbilityManager.D_DecoyProjector),
		        new AGen(FocusLocalShipArenaLightingA, false)));

	        // Builds the Kruegler capital at mission start through a helper.
	        CreateKrueglerCapital(Events, new TTime(), true, 0.25f);
	        
	        // ABound narrows the playable area to grid columns 4 to columns - 4 (4 to 6) across
	        // all rows.
	        Events.Add(new GEvent(null, 0, 1, new TTime(), new ABound(Level.GetGridRect(Boundaries, 4,
			        (ushort) (columns - 4), 0, rows))));
	        
	        // Rizzo's carrier starts 2000 units above the centre of cell (7, 6) and paths to the
	        // centre of cell (7, 7). DriftDown is run on it.
	        Events.Add(new GEvent(null, 0, 1,
		        new TTime(), new ASpawnCarrier(Level.GetGridCenter(Boundaries, 7, 6) + new Vector2(0, -2000),
			        (float) (Math.PI/2d), EnemyFaction, 3, "carrier", null, false, false, 0.725f), new APath(
			        EFactions, float.MaxValue, 0.5f, 1f, true, Level.GetGridCenter(Boundaries, 7, 7)) {
			        Name = "carrier"
		        }, new ASetPath(ETargets.RunnerCarrier, "carrier"),
		        new ATGen(ETargets.RunnerCarrier, DriftDown)));
	        
	        // "carrierArrived" fires once the carrier faces (0, 1). It is then disabled and
	        // hardened for good, which parks it for Rizzo's exit.
	        Events.Add(new GEvent("carrierArrived", 0, 1, new TFace(ETargets.RunnerCarrier, new Vector2(0, 1))
	        , new ABuff(ETargets.RunnerCarrier, float.MaxValue, BuffManager.State_Disable,
	        BuffManager.F_HardNoGraphic)));
	        
	        // Intro chat at 3 seconds with PlayAutexF.
	        Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AChat(
		        new Chat("P. Rizzo attends a spectacle in the arena.", Personas.PawPaw, PlayAutexF),
		        new Chat("He despises these games, but Kruegler is forceful.", Personas.PawPaw),
		        new Chat("It is perfectly seasoned that the spectacle he now watches is in honor of your recent death, which he ordered himself.", Personas.PawPaw),
		        new Chat("Move into position between the arena and his cruiser.", Personas.PawPaw),
		        new Chat("There will be the window of your opportunity.", Personas.PawPaw)
	        ) {Name = "intro" }));

	        // The nested "inPosition" event takes two triggers: the 200-unit circle at grid point
	        // (7, 8) + (250, -1000) and "rizzoExit". The same point is reused by the "In Position"
	        // bonus.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AMusic("outerRings"),
		        new ATask("Move into ambush position without being spotted. Wait for P. Rizzo to exit the arena."),
		        new AEvent(new GEvent("inPosition", 1, 1, new ANull(),
			        new TBCircle(200f, Level.GetGridPoint(Boundaries, 7, 8) + new Vector2(250, -1000),
				    ETargets.Host, 1), new TEventF("rizzoExit")))));
	        
	        // Once in position, the host is disabled and hardened with no timeout. It stays there
	        // until ClearDebuffsB runs on "attack".
	        Events.Add(new GEvent(null, 0, 1, new TEventF("inPosition"), new AComment(
		        new Chat("Now we play the waiting game.")
	        ), new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_Disable, BuffManager.F_Hard)));
	        
	        // Five seconds after the carrier parks, Rizzo and his escort spawn at offset (250,
	        // -900) from the carrier. They are named, turned toward it, and pathed onto it with a
	        // zero offset.
	        Events.Add(new GEvent("rizzoExit", 0, 1, new TEventF("carrierArrived"),
		        new ASpawnTemplateEntity("escort", ETargets.RunnerCarrier, new Vector2(250, -900), EnemyFaction,
			        true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 2, 100f, 0f, null,
			        HullManager.DH(HullManager.F4_Maverick, "Escort")),
		        new ASpawnProceduralEntity("rizzo", ETargets.RunnerCarrier, new Vector2(250, -900), EnemyFaction,
			        true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 1, 0f, 0f, 4, 4, null,
			        Archetype.Rogue),
		        new ATGen(ETargets.Rizzo, NameRizzo),
		        new ATGen(ETargets.RunnersManned, FaceRunnerCarrier),
		        new APath(EFactions, 1f, 0.5f, 1f, true, Vector2.Zero) {AttachTo = ETargets.RunnerCarrier}) {
		        TriggerDelay = 5f});

	        // The camera follows Rizzo under the tag "rizzo". The nested "rizzoIn" fires when
	        // Rizzo comes within 150 units of the carrier; it plays a blink burst on him and runs
	        // PrepareForRemovalA.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("rizzoExit"),
		        new ACameraMove(ETargets.Rizzo, float.MaxValue, 0.5f, 1000f, 0.5f, "rizzo", true),
		        new AEvent(new GEvent("rizzoIn", 0, 1, new TBCircle(150, ETargets.RunnerCarrier, ETargets.Rizzo, 1, false, true, false),
			        new AParticleBurst(ETargets.Rizzo,
				        Vector3.Zero, new Vector3(0, 1650, 0), BurstDataManager.L_ShipSpawn,
				        DrawUtil.TargetReticleGreen, 1f, true, 1f, 0, 1f, 0f, 1f, 1, SBType.Ability, "blinkArrive", false),
			        new ATGen(ETargets.Rizzo, PrepareForRemovalA)))));
	        
	        // Two seconds after the camera move ends, the "attack" chat with PlayAutexG starts the
	        // strike.
	        Events.Add(new GEvent(null, 0, 1, new TCameraFinish("rizzo"), new AChat(
		        new Chat("Now is the time sage.", Personas.PawPaw, PlayAutexG),
		        new Chat("I will disable the Turret Relay when you expose yourself.", Personas.PawPaw),
		        new Chat("Let's see what Rizzo calculates about being de-atomized."))
	        {
		        Name = "attack"
	        }) {TriggerDelay = 2f});
	        
	        // ClearDebuffsB on the host ends the indefinite hold placed by "inPosition".
	        Events.Add(new GEvent(null, 0, 1, new TChatF("attack"),
		        new ATGen(ETargets.Host, ClearDebuffsB),
		        // Lifts the mission's non-hostile ability filter, so the host can attack.
		        new AGen(AllowAllAbilities, false),
		        new AMusic("extinguisher"),
		        new ATask("Destroy Rizzo's cruiser before it can escape.")));
	        
	        // One second after Rizzo boards, the carrier gets a new path 5000 units in +y, named
	        // "cLeave", and ClearDebuffsC is run on it. The escape clock starts here.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("rizzoIn"),
		        new APath(EFactions, float.MaxValue, 0.5f, 1f, true, new Vector2(0, 5000)) {
			        AttachTo = ETargets.RunnerCarrier, Name = "cLeave"
		        },
		        new ASetPath(ETargets.RunnerCarrier, "cLeave"),
		        new ATGen(ETargets.RunnerCarrier, ClearDebuffsC)) {TriggerDelay = 1f});
	        
	        // Either a hostile ability activation or a scanner buoy hit sets off "playerAttacked".
	        // It raises the host's priority to 2, disables the FreeTurretsRunner turrets and drops
	        // their priority to 0. This matches the promise to shut the relay down once the player
	        // shows themselves.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("attack"), new AEvent(new GEvent("playerAttacked", 1, 1,
		        new EventTrigger[] {
			        new TAbilityActivation(ETargets.Host, new EAbilities(IsHostileAbility), 1, null),
			        new TAbilityHit(null, ETargets.Host, new EAbilities(new ushort[] {AbilityManager.S_MN_ScannerBuoyCone.ID}), 1, null)
		        },
		        new EventAction[] {
			        new APriorityAdjust(ETargets.Host, 2f, 2f, true),
			        new ABuff(ETargets.FreeTurretsRunner, float.MaxValue, BuffManager.State_Disable, BuffManager.V_Disable),
			        new APriorityAdjust(ETargets.FreeTurretsRunner, 0f, 0f, true)
		        }, 0, 0f))));
	        
	        // Destroying the carrier starts the evac chat after 6 seconds.
	        Events.Add(new GEvent(null, 0, 1,
		        new TKill(ETargets.RunnerCarrier, 1), new AChat(
			        new Chat("Blowing up a cruiser may've given away our position."),
			        new Chat("Let's skip system before the Krueglers reach for their keys.")
		        ) {Name = "evac"}) {TriggerDelay = 6f});
	        
	        // The exit band sits on the right edge. A final wave spawns 7000 units to the host's
	        // left at the same moment.
	        Events.Add(new GEvent(null, 0, 1, new TChatF("evac"), new ATask("Escape to waypoint."),
		        new AEvent(new GEvent("endReached", 0, 1,
			        new TBRect(new Vector2(Boundaries.Right, 0), Vector2.UnitY,
				        Boundaries.Size.Y, 100, ETargets.Host, 1, true, true))), new ASpawnProceduralEntity("wave",
		        ETargets.Host, new Vector2(-7000, 0), EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f,
		        10, 2500f, 0f, 1, 3, null, krueglerArchetypes)));
	        
	        // Count 0: a remark once the whole final wave is down.
	        Events.Add(new GEvent(null, 0, 1,
		        new TKill(ETargets.Wave, 0), new AChat(
			        new Chat("We gotta get out of here before more come!")
		        )) {TriggerDelay = 3f});
	        
	        Events.Add(new GEvent(null, 0, 1,
		        new TLivesDepleted(ETargets.Host, 1),
		        new AMissionFailure("K.I.A")) {TriggerDelay = 3f});
	        
	        // As with the bonuses above, the first trigger must not come first. A scanner hit
	        // before "inPosition" fails the mission; hits after that are handled by
	        // "playerAttacked".
	        Events.Add(new GEvent(null, 0, 1, new TSynch(1f, 
		        new TEventF("inPosition"),
		        new TAbilityHit(null, ETargets.Host, new EAbilities(new ushort[] {AbilityManager.S_MN_ScannerBuoyCone.ID}), 1, null)),
		        new AMissionFailure("You were spotted.")) { TriggerDelay = 3f});
	        
	        Events.Add(new GEvent(null,
		        0, 1, new TEventF("rizzoIn"), new AEvent(new GEvent(null, 0, 1, new TSynch(1f,
			        new TKill(ETargets.RunnerCarrierStructures, 0), new TBRect(new Vector2(Boundaries.CenterX, Boundaries.Top + 3250),
				        Vector2.UnitX, Boundaries.Size.X, 1, ETargets.RunnerCarrier, 1, false, true)),
			        new AMissionFailure("Rizzo got away.")))));
	        
	        // Reaching the right-edge band after the evac ends the mission.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("endReached"), new AMissionEnd(FriendlyFaction, null, null, true))
	        { TriggerDelay = 1f });
	        // Pays out when the host reaches the ambush circle, unless "rizzoExit" came first.
	        Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TEventF("rizzoExit"),
			        new TBCircle(200f, Level.GetGridPoint(Boundaries, 7, 8) + new Vector2(250, -1000), ETargets.Host, 1, false, true, false)),
		        new ABonusPlex(ETargets.Host, "In Position", 1000,
			        "Arrive to ambush location in time.")));
	        // Count 0: all of the escort must die.
	        Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Escort, 0), new ABonusPlex(ETargets.Host, "Eliminate the Escort", 1000,
			        "Defeat Rizzo's escort.")));
	        // Armed when Rizzo boards. The carrier's structures must all fall before the 60-second
	        // timer fires.
	        Events.Add(new GEvent(null, 0, 1, new TEventF("rizzoIn"), new AEvent(new GEvent(null, 0, 1,
			        new TSynch(1f, new TTime(60), new TKill(ETargets.RunnerCarrierStructures, 0)),
		        new ABonusPlex(ETargets.Host, "Rapid Rizzo Rout", 1000,
			        "Destroy Rizzo's cruiser within 60 seconds of Rizzo's arrival.")))));
	        // Shares the all-wave-killed trigger with the evac remark above.
	        Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 0), new ABonusPlex(ETargets.Host, "Taking All Comers", 1000,
			        "Defeat final wave of enemies before escaping.")));

	        #endregion
        }

        #endregion
    }
}
