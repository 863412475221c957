/*
 * Builds five scripted missions in a row: Delivery, Parting Ways, Death with a Long Gun, The
 * Smiling Orb and The End of Running. For each one it constructs a Mission from the shared column,
 * row and equipment locals, then appends GEvent entries to Events. Each GEvent pairs a trigger
 * (elapsed time, a named event firing, a chat finishing, a spawn, a region entered, kills, a
 * camera arrival) with a list of actions. Control moves by name: an event or chat is named, and
 * later entries wait on it through TEventF, TEventA, TChatF or TCameraArrive. The AGen and ATGen
 * callbacks run per-mission or per-entity setup in other static members of this partial class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics;
using CydeTia.Gameplay.Factions;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Util;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Abilities;
using CydeTia.GUI.DialogueSystem;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Buffs;
using CydeTia.GUI;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
namespace CydeTia.Gameplay.Missions {
	public static partial class MissionManager {
		/// <summary>
		/// Every mission is built in a fixed order: columns and rows are assigned first, then
		/// Level.CreateBounds reads them inside the Mission constructor, and only after that are
		/// Events appended and Boundaries read. Locals such as tips, enableInput and e are not
		/// reset between regions, so a later region inherits whatever an earlier one left unless it
		/// reassigns them or passes a literal.
		/// </summary>
		public static void InitSolipso() {
			// These two tiers are read by every AddRandomShop call in all five regions. Changing
			// them changes the shop offered after each of these missions.
			InstanceBool<Equipment> shopEquipment = Rank4E;
			InstanceBool<Hull> shopHulls = Rank5H;

			// Set once for the whole method, so all five missions built here share this node name.
			CurrentMissionNodeName = "Niandros";
			// Delivery uses a 4 by 2 grid. The city and asteroid generators below split it, with
			// the asteroid level taking (ushort)(columns - 2) = 2 as its first grid argument.
			columns = 4;
			rows = 2;

			#region Delivery
			//LEVEL VARS
			InstanceBool<Equipment> e = Rank2E;
			// These level locals are passed into the Mission constructor by name, and later
			// regions reassign only some of them.
			HullSelectType hs = HullSelectType.Free;
			bool tips = false;
			bool enableInput = true;
			bool enableCamera = true;
			Alignment flairPos = Alignment.Bottom;

			// BGTypeOffset = 1 is set on all five missions in this method.
			Delivery = new Mission("Delivery", 0, 0, Level.CreateBounds(columns, rows),
				FactionType.Runners, null, 250, enableInput, false, false, null, tips, e,
				hs, null, null, null, false, enableCamera, flairPos, 1) { BGTypeOffset = 1 };
			// The player spawns 4925 units right of the left boundary and 250 below the top edge.
			// The angle (float)Math.PI * 0.5f is a quarter turn in radians, while the later
			// missions spawn the player at 0f.
			Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Left + 5000 - 75, Boundaries.Top + 250),
				FriendlyFaction, 1, 2f, 1f, true, null, (float)Math.PI * 0.5f)));

			// Makes the host invulnerable for float.MaxValue seconds, so it cannot be hurt until
			// another effect removes that buff.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.E_Invulnerability),
				new AGen(DeliveryStart, false)
			));

			// The city action is passed 0, 0, 2 and rows as its first grid values. With rows = 2
			// those match the asteroid level, which is generated at column offset 2 later in the
			// infra event.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				CreateCityAction(0, 0, 2, rows, 0.25f, 0.25f, 1f, 1f, 0f, 0.1f, 0.25f, "city", null, null, "marq_hospital", false)
			));

			Events.Add(new GEvent(null, 0, 1, new TTime(1),
				new AMusic(new string[] { "nightOrDay" })
			));

			// Hapty is spawned at an offset of (150, 0) against ETargets.Host. The regeneration,
			// HP, damage reduction and power-up buffs keep this helper alive through the scripted
			// scene.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ASpawnTemplateEntity("hapty", ETargets.Host, new Vector2(150, 0), FriendlyFaction, true, 1, 2f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.D_Hapty, "Hapty")),
				new ABuff(ETargets.Hapty, float.MaxValue, BuffManager.S_HPRegenMultiplier_9999, BuffManager.S_HPBoost500,
					BuffManager.S_DamageRecievedReduction75, BuffManager.S_PowerUpEnergy, BuffManager.S_PowerUpHeat),
				new ATGen(ETargets.Hapty, DeliveryHaptySetup, false)
			));

			// The three story ships are lined up 125 units apart on Y (-2625, -2750, -2875). Each
			// gets its own setup callback, and every non-super entity is then cinematic-locked and
			// invulnerable. Mavenbolt and Yelos also lose their abilities, so only the script can
			// drive them.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ASpawnTemplateEntity("solipso", ETargets.Host, new Vector2(325, -2625), FriendlyFaction, true, 1, 100000000f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.R5_Aozora, "SolipsoFight")),
				new ASpawnTemplateEntity("mavenbolt", ETargets.Host, new Vector2(325, -2875), FriendlyFaction, true, 1, 0f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.C5_Maven, "Maven")),
				new ASpawnTemplateEntity("yelos", ETargets.Host, new Vector2(325, -2750), FriendlyFaction, true, 1, 0f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.F5_Mercury, "Yelos")),
				new ATGen(ETargets.Mavenbolt, DeliveryMavenboltSetup, false),
				new ATGen(ETargets.Solipso, DeliverySolipsoSetup, false),
				new ATGen(ETargets.Yelos, DeliveryYelosSetup, false),
				new ABuff(ETargets.NonSuperEntity, float.MaxValue, BuffManager.State_CinLock, BuffManager.E_Invulnerability),
				new ABuff(ETargets.Mavenbolt, float.MaxValue, BuffManager.Gen_DisableAbilities),
				new ABuff(ETargets.Yelos, float.MaxValue, BuffManager.Gen_DisableAbilities)
			));

			// Added after the spawn events but keyed to the same TTime(0), so whatever
			// DoSolipsoLogic adds runs on the same start tick as the Solipso spawn above.
			DoSolipsoLogic(Events, new TTime(0));

			// "hapty" and "you" are two separate one-shot region checks over the same rectangle:
			// full boundary width and 325 deep from the origin. The intro chat below waits for
			// both, so it cannot start until Hapty and the host have each entered it.
			Events.Add(new GEvent("hapty", 0, 1,
				new TBRect(Vector2.Zero, Vector2.UnitX, Boundaries.Size.X, 325, ETargets.Hapty, 1, false, true),
				new ABuff(ETargets.Hapty, float.MaxValue, BuffManager.F_MediumIgnoreMass)
			));

			Events.Add(new GEvent("you", 0, 1,
				new TBRect(Vector2.Zero, Vector2.UnitX, Boundaries.Size.X, 325, ETargets.Host, 1, false, true),
				new ABuff(ETargets.Host, float.MaxValue, BuffManager.F_MediumIgnoreMass)
			));

			// Both TEventF triggers must have fired, plus the 2 second TriggerDelay, before this
			// chat plays. Its Name "intro" is what the TChatF("intro") entries below listen for.
			Events.Add(new GEvent(null, 0, 1,
				new AChat(
					new Chat("Hapty, you old ball! You finally found me!", Personas.Solipso),
					new Chat("And who's this you've brought with you? Ah, it's you Sage!", Personas.Solipso),
					new Chat("I knew I would see you again, though I admit that I didn't expect it to be today of all days.", Personas.Solipso),
					new Chat("But no matter! You are welcome here.", Personas.Solipso),
					new Chat("I'd welcome Teros himself if he'd call a minute's truce.", Personas.Solipso),
					new Chat("Today my son will be born!", Personas.Solipso),
					new Chat("After half a millennium without a child, you resign yourself to the fact that you will likely pass without progeny.", Personas.Solipso),
					new Chat("Yet here I am, not a day younger than seven centuries in the Seventh Ring, about to become a father...", Personas.Solipso),
					new Chat("Certainly a joyous occasion! Shouldn't you be inside with Courtnelia?", Personas.Hapty),
					new Chat("Indeed! I just got here with Mavenbolt.", Personas.Solipso),
					new Chat("The Consortium has tightened the noose around my neck as of late.", Personas.Solipso),
					new Chat("It's not safe for me to be here any longer than is absolutely necessary.", Personas.Solipso)
				) { Name = "intro" },
				new TEventF("hapty"), new TEventF("you")
			) { TriggerDelay = 2f });

			// When the intro chat finishes, a crate object is placed 750 units left of Yelos. The
			// camera follows the crate under the move name "yelos".
			Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
				new AWObject("crate", ETargets.Yelos, new Vector2(-750, 0), WObjectData.Yelos, 0f, 1, 1),
				new ATGen(ETargets.Crate, DeliveryCrateSetup, false),
				new ACameraMove(ETargets.Crate, float.MaxValue, 0.001f, 100f, 3f, "yelos", true)
			));

			// Runs off the same chat finish as the crate spawn but 3 seconds later, so the line
			// plays while the camera is already tracking the crate.
			Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
				new AChat(
					new Chat("Algray! Algray! You're a father!", Personas.Yelos)
				)
			) { TriggerDelay = 3f });

			// "yelosIn" uses a circle of radius 1 between Yelos and the crate, so it fires only on
			// near contact. It also clears pending camera moves, ending the crate-follow started
			// by the "intro" finish.
			Events.Add(new GEvent("yelosIn", 0, 1,
				new TBCircle(1f, ETargets.Yelos, ETargets.Crate, 1, false, true, false),
				new ATGen(ETargets.Crate, DeliveryCrateArrived, false),
				new AParticleBurst(ETargets.Yelos, Vector3.Zero, new Vector3(0, 1650, 0), BurstDataManager.L_ShipSpawn, DrawUtil.TargetReticleGreen,
					1f, true, 1f, 0, 1f, 0f, 1f, 1, SBType.Ability, "blinkDepart", false),
				new AGen(CameraManager.CameraMoves.Clear, false)
			));

			// The chat named "son" gates the Stygil spawn. Renaming it must be matched in the
			// TChatF("son") below.
			Events.Add(new GEvent(null, 0, 1, new TEventF("yelosIn"),
				new AChat(
					new Chat("My... my son...", Personas.Solipso),
					new Chat("And Courtnelia?", Personas.Solipso),
					new Chat("She's resting inside. A twenty-year pregnancy will take it out of you...", Personas.Yelos),
					new Chat("I must see her at once!", Personas.Solipso)
				) { Name = "son" }
			) { TriggerDelay = 2f });

			// Stygil spawns 750 left of and 2500 below Solipso on the enemy faction, with the
			// AI_Dummy controller. The buff list keeps it adrift, unrotating, stopped,
			// invulnerable, phased and target-jammed, and it is given the anchor cannon that the
			// "anchorShot" trigger watches for.
			Events.Add(new GEvent(null, 0, 1, new TChatF("son"),
				new ASpawnTemplateEntity("stygil", ETargets.Solipso, new Vector2(-750, 2500), EnemyFaction, true, 1, 0f, 1f, 0f, 0.5f, 0.5f, 1f, 1, 0f, 0f,
					EntityManager.AI_Dummy, HullManager.DH(HullManager.A5_Hadrian, "StygilEmpty")),
				new ABuff(ETargets.Stygil, float.MaxValue, BuffManager.State_Adrift, BuffManager.Gen_DisableRotate, BuffManager.S_AnchorMass,
					BuffManager.F_FullStop, BuffManager.E_Invulnerability, BuffManager.State_Phase, BuffManager.State_TargetJamming),
				new ABindAbility(ETargets.Stygil, AbilityManager.L_AnchorCannon),
				new ATGen(ETargets.Stygil, DeliveryStygilSetup, false)
			));

			// "anchorBegin" only marks the moment Stygil spawns. The "slow" sequence keys off it.
			Events.Add(new GEvent("anchorBegin", 0, 1, new TSpawnEvent("stygil", 1, null)));

			// "anchorShot" fires when Stygil activates the L_AnchorCannon ability. Several timed
			// reactions below hang off this single event.
			Events.Add(new GEvent("anchorShot", 0, 1,
				new TAbilityActivation(ETargets.Stygil, new EAbilities(new ushort[] { AbilityManager.L_AnchorCannon.ID }), 1, null)));

			// Fires 0.6 seconds after Stygil appears. It gives Mavenbolt the TimeSwell and
			// MartyrField abilities and phases all Runners for 10 seconds around the upcoming
			// shot.
			Events.Add(new GEvent("slow", 0, 1, new TEventF("anchorBegin"),
				new ABindAbility(ETargets.Mavenbolt, AbilityManager.Sage_TimeSwell),
				new ABindAbility(ETargets.Mavenbolt, AbilityManager.Sage_MartyrField),
				new ATGen(ETargets.Mavenbolt, DeliveryMavenboltSlow, false),
				new ABuff(ETargets.Runners, 10f, BuffManager.State_Phase),
				new AGen(DeliverySlowTime, false)
			) { TriggerDelay = 0.6f });

			// The reactions to "anchorShot" are staggered: aftermath at 0 s, the Mavenbolt shot
			// reaction at 0.235 s, the infra switch at 0.635 s, and the "what" chat at 6 s.
			// Reordering these delays changes which effect lands first.
			Events.Add(new GEvent(null, 0, 1, new TEventF("anchorShot"),
				new ATGen(ETargets.Mavenbolt, DeliveryMavenboltAnchorShot, false)
			) { TriggerDelay = 0.235f });

			// At 0.635 s after the shot, the asteroid level is generated at grid column
			// (ushort)(columns - 2). With columns = 4 that is 2, next to the two city columns. The
			// cast wraps to a huge value if columns is ever below 2. Three asteroid object sets
			// are then placed on the generated pieces, the music is silenced, and Mavenbolt is
			// paired with Runners through ATPGen.
			Events.Add(new GEvent("infra", 0, 1, new TEventF("anchorShot"),
				new AGen(DeliveryInfraStart, false),
				new AGenLevel("asteroidLevel", 0f, (ushort)(columns - 2), 0, 2, rows, DeliveryLevelGenerated,
					new ConstructParam<AIShip>(Level.GetUninhabitedAsteroidPiece),
					new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.GenericAsteroidAttachLogic),
					null, null, true, FactionType.FreeLancers, 1, 0f),
				new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.SmallAsteroid, 1250f, 5, 8),
				new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.MediumAsteroid, 1250f, 3, 6),
				new AWObject(null, ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.BigAsteroid, 1250f, 2, 3),
				new ATGen(ETargets.Runners, DeliveryRunnersInfra, false),
				new ATGen(ETargets.Host, DeliveryHostInfra, false),
				new ATGen(ETargets.Mavenbolt, DeliveryMavenboltInfra, false),
				new ACue(SBType.Ability, "salvation"),
				new AMusic(new string[0]),
				new ATPGen(ETargets.Mavenbolt, ETargets.Runners, DeliveryMavenboltPullRunner)
			) { TriggerDelay = 0.635f });

			// Runs the instant the anchor fires, before the 0.635 s level swap. It applies
			// separate aftermath callbacks to the super entity nearest the host and to every super
			// entity.
			Events.Add(new GEvent(null, 0, 1, new TEventF("anchorShot"),
				new AMusic(new string[0]),
				new AGen(DeliveryAnchorAftermath, false),
				new ATGen(ETargets.SuperEntityNearestHost, DeliveryNearestSuperEntityAftermath, false),
				new ATGen(ETargets.SuperEntity, DeliverySuperEntityAftermath, false)
			));

			// AMusic with an empty array is added here as well as in the two "anchorShot" events
			// above.
			Events.Add(new GEvent(null, 0, 1, new TEventF("anchorShot"),
				new AMusic(new string[0]),
				new AChat(
					new Chat("What the hell happened?!", Personas.You),
					new Chat("Where did all these asteroids come from?", Personas.You)
				) { Name = "what" }
			) { TriggerDelay = 6f });

			Events.Add(new GEvent(null, 0, 1, new TChatF("what"),
				new AChat(
					new Chat("Algray... I'm sorry. I couldn't pull the building into Infraspace.", Personas.Mavenbolt),
					new Chat("CIR armada coming out of anchorspace, full of Nyrceff and Talons!", Personas.Hapty),
					new Chat("And Stygil won't be far behind; she must have fired that anchor round.", Personas.Mavenbolt),
					new Chat("Yelos, bring the child! We leave at once!", Personas.Mavenbolt)
				) { Name = "leave" }
			) { TriggerDelay = 3f });

			// All three events keyed to the "leave" chat share one trigger. This one runs the
			// first two leave callbacks and the super-entity and object leave logic at 0 s;
			// DeliveryLeaveThird follows in its own entry, and "superSolipso" waits 1 s.
			Events.Add(new GEvent(null, 0, 1, new TChatF("leave"),
				new ATGen(ETargets.SuperEntity, DeliverySuperEntityLeave, false),
				new ATGen(ETargets.Object, DeliveryObjectLeave, false),
				new AGen(DeliveryLeaveFirst, false),
				new AGen(DeliveryLeaveSecond, false)
			) { TriggerDelay = 0f });

			Events.Add(new GEvent(null, 0, 1, new TChatF("leave"),
				new AGen(DeliveryLeaveThird, false)
			));

			// APath "escape" leads toward (100000000, 0), far to the right, and is assigned by
			// name to Mavenbolt and Yelos. Solipso instead gets the rage buffs, with E_SageHaste
			// listed four times, the "solipso" music and a camera move.
			Events.Add(new GEvent("superSolipso", 0, 1, new TChatF("leave"),
				new ATGen(ETargets.Yelos, DeliveryYelosEscape, false),
				new ATGen(ETargets.Mavenbolt, DeliveryMavenboltEscape, false),
				new ATGen(ETargets.Solipso, DeliverySolipsoEscapeStart, false),
				new APath(FFactions, float.MaxValue, 0.5f, 1f, true, new Vector2(100000000f, 0)) { Name = "escape" },
				new ASetPath(ETargets.Mavenbolt, "escape"),
				new ASetPath(ETargets.Yelos, "escape"),
				new ACameraMove(ETargets.Solipso, float.MaxValue, 0.01f, 1800f, 3f, "", true),
				new AParticleBurst(ETargets.Solipso, Vector3.Zero, Vector3.Zero, BurstDataManager.A_SageBreak, DrawUtil.SageRed,
					1f, true, 1f, 0, 1f, 0f, 1f, 1, SBType.Ability, "periliumPing", false),
				new ABuff(ETargets.Solipso, float.MaxValue, BuffManager.S_SageRage, BuffManager.E_SageHaste, BuffManager.E_SageHaste,
					BuffManager.E_SageHaste, BuffManager.E_SageHaste, BuffManager.E_HostileEfficiency),
				new AMusic(new string[] { "solipso" }),
				new ATGen(ETargets.Solipso, DeliverySolipsoRage, false),
				new ATGen(ETargets.Stygil, DeliveryStygilEscape, false)
			) { TriggerDelay = 1f });

			// The inner TTime(2) event is wrapped in AEvent, so it is only added after
			// "superSolipso" fires. That delays DeliverySolipsoRageDelayed until after the rage
			// setup has run.
			Events.Add(new GEvent(null, 0, 1, new TEventF("superSolipso"),
				new AEvent(
					new GEvent(null, 0, 0, new TTime(2),
						new ATGen(ETargets.Solipso, DeliverySolipsoRageDelayed, false))
				)
			));

			// The first wave spawns 3750 units left of the left boundary with count 5 for both the
			// Onyx Nyrceff template and the procedural talons, which are limited to Rank3E
			// auto-equipment.
			Events.Add(new GEvent(null, 0, 1, new TChatF("leave"),
				new ASpawnTemplateEntity("nyrceff", null, new Vector2(Boundaries.Left - 3750, 0), EnemyFaction, true, 1, 2f, 1f, 0.65f, 0.5f, 0.5f, 1f, 5, 2500f, float.MinValue, null,
					HullManager.DH(HullManager.F5_Onyx, "Nyrceff")),
				new ASpawnProceduralEntity("talon", (ETargets)null, new Vector2(Boundaries.Left - 3750, 0), EnemyFaction, true, (byte)1, 2f, 1f, 0.65f, 0.5f, 0.5f, 1f, 5, 2500f, float.MinValue, 5, 5, (Entity)null, nonSpook) {
					ValidAutoEquip = Rank3E
				}
			));

			// This AComment names the event "help", and the fight itself ("start") waits a further
			// 8 seconds after it.
			Events.Add(new GEvent("help", 0, 1, new TChatF("leave"),
				new AComment(
					new Chat("Algray! What are you doing?!", Personas.Mavenbolt),
					new Chat("The Sage and I will get him, you just worry about that boy!", Personas.Hapty)
				)
			) { TriggerDelay = 3f });

			// "start" clears camera moves, sets the task text, raises Solipso's priority with the
			// values 9 and 9, and switches the Runners into their fight behaviour.
			Events.Add(new GEvent("start", 0, 1, new TEventF("help"),
				new AGen(DeliveryFightStart, false),
				new ATask("Help Solipso fight off CIR Armada."),
				new AGen(CameraManager.CameraMoves.Clear, false),
				new APriorityAdjust(ETargets.Solipso, 9f, 9f, true),
				new ATGen(ETargets.Runners, DeliveryRunnersFight, false)
			) { TriggerDelay = 8f });

			// Mavenbolt and Yelos get removal logic at a 250-unit strip along the right-center
			// edge, spanning the full boundary height. They leave the map there after following
			// the "escape" path.
			Events.Add(EntityRemoveLogic(ETargets.Mavenbolt, Boundaries.RightCenter, Vector2.UnitY, Boundaries.Size.Y, 250f, 1, 1f));
			Events.Add(EntityRemoveLogic(ETargets.Yelos, Boundaries.RightCenter, Vector2.UnitY, Boundaries.Size.Y, 250f, 1, 1f));

			// A repeating follow-up wave of 3 of each kind spawns every time "waveClear" is
			// reached. Each spawn also sets NumSpawnDelta = 1f.
			Events.Add(new GEvent(null, 0, 0, new TEventA("waveClear", 1, null),
				new ASpawnTemplateEntity("nyrceff", null, new Vector2(Boundaries.Left - 3750, 0), EnemyFaction, true, 1, 2f, 1f, 0.65f, 0.5f, 0.5f, 1f, 3, 2500f, float.MinValue, null,
					HullManager.DH(HullManager.F5_Onyx, "Nyrceff")) {
					NumSpawnDelta = 1f
				},
				new ASpawnProceduralEntity("talon", (ETargets)null, new Vector2(Boundaries.Left - 3750, 0), EnemyFaction, true, (byte)1, 2f, 1f, 0.65f, 0.5f, 0.5f, 1f, 3, 2500f, float.MinValue, 5, 5, (Entity)null, nonSpook) {
					NumSpawnDelta = 1f,
					ValidAutoEquip = Rank3E
				}
			));

			// Both spawn listeners repeat, so every talon and Nyrceff spawned by any wave runs its
			// setup callback, including the first wave.
			Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("talon", 1, null),
				new ATGen(ETargets.Talon, DeliveryTalonSpawned, false)
			));

			Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("nyrceff", 1, null),
				new ATGen(ETargets.Nyrceff, DeliveryNyrceffSpawned, false)
			));

			// "waveClear" is a repeating kill check on ETargets.CIR with a 1 second delay. Both
			// the respawn event and Hapty's comment sequence key off it.
			Events.Add(new GEvent("waveClear", 0, 0, new TKill(ETargets.CIR, 0, null, null)) { TriggerDelay = 1f });

			// NumActionsPerTrigger is 1 while four actions are listed, and the chat named "think"
			// is the last of them. The escape path, camera move and flee logic all wait on
			// TChatF("think").
			Events.Add(new GEvent(null, 0, 1, new TEventA("waveClear", 1, null),
				new AComment(
					new Chat("Solipso, we've got to go. You can't fight off the whole of the Consortium!", Personas.Hapty)
				),
				new AComment(
					new Chat("Stygil will be here any moment, and Mavenbolt isn't here to save us from her cannon.", Personas.Hapty)
				),
				new AComment(
					new Chat("Do you hear me, Algray?", Personas.Hapty)
				),
				new AChat(
					new Chat("Think about your son!", Personas.Hapty)
				) { Name = "think" }
			) { NumActionsPerTrigger = 1, TriggerDelay = 2f });

			// A second unnamed APath toward (100000000, 0) for FFactions, started by the "think"
			// chat.
			Events.Add(new GEvent(null, 0, 1, new TChatF("think"),
				new APath(FFactions, float.MaxValue, 0.5f, 1f, true, new Vector2(100000000f, 0))
			));

			// The camera move is named "escape", which is what the TCameraArrive("escape")
			// triggers below wait for. The host is locked and invulnerable for 4 seconds, covering
			// the 3 second delay plus the 1 second value in this move.
			Events.Add(new GEvent(null, 0, 1, new TChatF("think"),
				new ACameraMove(ETargets.Solipso, 3f, 0.33f, 950f, 1f, "escape", true),
				new ABuff(ETargets.Host, 4f, BuffManager.E_Invulnerability, BuffManager.State_Phase, BuffManager.State_CinLock, BuffManager.F_Medium)
			) { TriggerDelay = 3f });

			// On camera arrival, Solipso gets PowerToEngines and its flee callback, while
			// permanent invulnerability and disabled abilities stop him from re-engaging.
			Events.Add(new GEvent(null, 0, 1, new TCameraArrive("escape"),
				new ABindAbility(ETargets.Solipso, AbilityManager.M_PowerToEngines),
				new ATGen(ETargets.Solipso, DeliverySolipsoFlee, false),
				new ABuff(ETargets.Solipso, float.MaxValue, BuffManager.E_Invulnerability, BuffManager.Gen_DisableAbilities)
			));

			Events.Add(new GEvent(null, 0, 1, new TCameraArrive("escape"),
				new AChat(
					new Chat("Let's go, Sage!", Personas.Hapty)
				) { Name = "go" }
			) { TriggerDelay = 2f });

			// After the "go" chat, ABound is passed a null RectangleF?. The "exit" event and
			// removal logic for Solipso and Hapty are then added only at that point, so reaching
			// the right edge earlier does not end the mission.
			Events.Add(new GEvent(null, 0, 1, new TChatF("go"),
				new AMusic(new string[] { "stareater" }),
				new ABound(default(RectangleF?), 0f, 0f),
				new ATask("Flee with Solipso and Hapty."),
				new AEvent(
					new GEvent("exit", 0, 1, new TBRect(Boundaries.RightCenter, Vector2.UnitY, Boundaries.Size.Y, 125f, ETargets.Host, 1, true, true)),
					EntityRemoveLogic(ETargets.Solipso, Boundaries.RightCenter, Vector2.UnitY, Boundaries.Size.Y, 125f, 1, 1f),
					EntityRemoveLogic(ETargets.Hapty, Boundaries.RightCenter, Vector2.UnitY, Boundaries.Size.Y, 125f, 1, 1f)
				)
			));

			// Every combat mission here repeats this rule: once the host's lives run out, failure
			// follows 3 seconds later with the "K.I.A" text.
			Events.Add(new GEvent(null, 0, 1,
				new TLivesDepleted(ETargets.Host, 1, null),
				new AMissionFailure("K.I.A", new string[0])
			) { TriggerDelay = 3f });

			// The mission ends 1 second after "exit". The shop below shares the same "exit"
			// trigger.
			Events.Add(new GEvent(null, 0, 1, new TEventF("exit"),
				new AMissionEnd(FriendlyFaction, null, null, true)
			) { TriggerDelay = 1f });

			AddRandomShop(Events, ETargets.Host, new TEventF("exit"), shopEquipment, shopHulls);
			#endregion

			#region Parting Ways
			// Parting Ways doubles the grid to 4 by 4 and passes literal true and false for input,
			// tips and camera, so the Delivery locals do not affect it.
			columns = 4;
			rows = 4;
			e = Rank2E;
			hs = HullSelectType.Free;
			PartingWays = new Mission("Parting Ways", 0, 0, Level.CreateBounds(columns, rows),
				FactionType.Runners, null, 250, true, false, false, null, true, e,
				hs, null, null, null, false, false, Alignment.Center, 1) { BGTypeOffset = 1 };
			// The player spawns 250 units left of the left boundary, on the centre line, facing
			// angle 0.
			Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250, 0),
				FriendlyFaction, 1, 2f, 1f, true, null, 0f)));

			// The host gets a permanent S_ActIIBuff but only 3 seconds of cinematic lock and
			// invulnerability.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
				new ABuff(ETargets.Host, 3f, BuffManager.State_CinLock, BuffManager.E_Invulnerability),
				new AGen(PartingWaysStart, false)
			));

			// This time the asteroid level covers the full columns by rows grid and uses
			// GetInhabitedAsteroidPiece rather than the uninhabited variant used elsewhere in this
			// method.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new AGenLevel("asteroidLevel", 0f, 0, 0, columns, rows, PartingWaysLevelGenerated,
					new ConstructParam<AIShip>(Level.GetInhabitedAsteroidPiece),
					new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.GenericAsteroidAttachLogic),
					null, null, true, FactionType.FreeLancers, 1, 0f)
			));

			AddAsteroids(Events, new TTime(0), ETargets.AsteroidLevelPiece, 1, 3, 0, 2, 0, 1, 1250f);

			// The FFactions path runs through 8 points on a circle of radius one third of the
			// boundary width, centred on the origin. Yelos sets SetEntityNameToTemplateName,
			// unlike the other template spawns here.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new APath(FFactions, 0.15f, 0.5f, 750f, true, MathUtil.CreatePointsOnCircle(Vector2.Zero, Boundaries.Size.X * 0.33f, 8, 1)),
				new ASpawnTemplateEntity("hapty", ETargets.Host, new Vector2(0, 75), FriendlyFaction, true, 1, 2f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.D_Hapty, "Hapty")),
				new ASpawnTemplateEntity("solipso", ETargets.Host, new Vector2(0, -75), FriendlyFaction, true, 1, 2f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.R5_Aozora, "SolipsoFight")),
				new ASpawnTemplateEntity("mavenbolt", null, Vector2.Zero, FriendlyFaction, true, 1, 2f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.C5_Maven, "Maven")),
				new ASpawnTemplateEntity("yelos", null, Vector2.Zero, FriendlyFaction, true, 1, 2f, 1f, 1f, 1f, 1f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.F5_Mercury, "Yelos")) {
					SetEntityNameToTemplateName = true
				},
				new ABuff(ETargets.Solipso, 6f, BuffManager.State_CinLock),
				new ABuff(ETargets.Hapty, 6f, BuffManager.State_CinLock),
				DoHelperInvuln(ETargets.Hapty),
				DoHelperInvuln(ETargets.Yelos)
			));

			// Solipso and Mavenbolt logic are both added at TTime(0). Only Parting Ways adds the
			// Mavenbolt logic.
			DoSolipsoLogic(Events, new TTime(0));
			DoMavenboltLogic(Events, new TTime(0));

			// The opening enemies spawn around Mavenbolt with SageChance and VeteranChance both 1f
			// on the talons.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ASpawnProceduralEntity("talon", ETargets.Mavenbolt, Vector2.Zero, EnemyFaction, true, (byte)1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 2, 1250f, float.MinValue, 5, 5, (Entity)null, nonSpook) {
					SageChance = 1f,
					VeteranChance = 1f,
					ValidAutoEquip = Rank3E
				},
				new ASpawnProceduralEntity("wave", ETargets.Mavenbolt, Vector2.Zero, EnemyFaction, true, (byte)1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 3, 1250f, float.MinValue, 5, 5, (Entity)null, nonSpook)
			));

			// Every talon spawn gets +50 HP and +20 damage dealt through the TalonRecentlySpawned
			// target, then the mission-specific callback.
			Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("talon", 1, null),
				new ABuff(ETargets.TalonRecentlySpawned, float.MaxValue, BuffManager.S_HPBoost50, BuffManager.S_DamageDealtEnhance20),
				new ATGen(ETargets.TalonRecentlySpawned, PartingWaysTalonSpawned, false)
			));

			Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1, null),
				new ATGen(ETargets.WaveRecentlySpawned, PartingWaysWaveSpawned, false)
			));

			// Same repeating CIR kill check as Delivery, but with a 0.25 second delay.
			Events.Add(new GEvent("waveClear", 0, 0, new TKill(ETargets.CIR, 0, null, null)) { TriggerDelay = 0.25f });

			// "waveSpawn" responds to "waveClear" with a 4 where the other entries mostly pass 1
			// or 0. NumSpawnDelta is 1f for talons and 2f for the wave template, and the spawn
			// distance is 10000 instead of the 1250 of the opening wave.
			Events.Add(new GEvent("waveSpawn", 0, 4, new TEventA("waveClear", 1, null),
				new ASpawnProceduralEntity("talon", (ETargets)null, Vector2.Zero, EnemyFaction, true, (byte)1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 3, 10000f, float.MinValue, 5, 5, (Entity)null, nonSpook) {
					NumSpawnDelta = 1f,
					SageChance = 1f,
					VeteranChance = 1f,
					ValidAutoEquip = Rank3E
				},
				new ASpawnProceduralEntity("wave", (ETargets)null, Vector2.Zero, EnemyFaction, true, (byte)1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 5, 10000f, float.MinValue, 5, 5, (Entity)null, nonSpook) {
					NumSpawnDelta = 2f
				}
			));

			Events.Add(new GEvent(null, 0, 1, new TEventF("waveSpawn"),
				new AChat(
					new Chat("They're sending the whole damned fleet after us!", Personas.Hapty)
				) { Name = "fleet" }
			) { TriggerDelay = 3f });

			// Friendly escort ships spawn on asteroid level pieces, using 3 and 4 as the counts
			// where the enemy spawns pass 5 and 5.
			Events.Add(new GEvent(null, 0, 1, new TChatF("fleet"),
				new ASpawnProceduralEntity("escort", ETargets.AsteroidLevelPiece, Vector2.Zero, FriendlyFaction, true, (byte)1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, (byte)1, 0f, 0f, 3, 4, (Entity)null, nonSpook),
				new ATGen(ETargets.Escort, PartingWaysEscortSpawned, false)
			) { TriggerDelay = 3f });

			// TSynch ties the "win" event to a 500-unit circle between the host and an escort. The
			// comment sequence only plays under that combined condition.
			Events.Add(new GEvent(null, 0, 1,
				new TSynch(1f, new TEventF("win"), new TBCircle(500f, ETargets.Host, ETargets.Escort, 1, false, true, false)),
				new AComment(
					new Chat("The locals are helping!", Personas.You),
					new Chat("It reeks of the Consortium out here!", Personas.SeventhRinger),
					new Chat("Can't get far away enough from Veredos to avoid their stink.", Personas.SeventhRinger)
				)
			));

			// The stop logic for Host, Hapty and Solipso is keyed to TTime(3) with a value of 5f,
			// the same tick as the intro camera move.
			AddStopLogic(Events, new TTime(3), 5f, new ETargets[] { ETargets.Host, ETargets.Hapty, ETargets.Solipso });

			// The camera flies to Mavenbolt under the move name "intro", and the next chat waits
			// for that arrival.
			Events.Add(new GEvent(null, 0, 1, new TTime(3),
				new AMusic(new string[] { "talon" }),
				new ACameraMove(ETargets.Mavenbolt, 4f, 1f, 1800f, 1f, "intro", true)
			));

			Events.Add(new GEvent(null, 0, 1, new TCameraArrive("intro"),
				new AChat(
					new Chat("Julius!", Personas.Solipso),
					new Chat("Forget about me, Algray! Save your son!", Personas.Mavenbolt)
				) { Name = "intro" }
			) { TriggerDelay = 3f });

			Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
				new ATask("Fight off the CIR Armada while Yelos evades them.")
			));

			Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
				new AGen(CameraManager.CameraMoves.Clear, false),
				new ACameraMove(ETargets.Yelos, MissionFadeInTime, 0.35f, 950f, 1f, "yelos", true)
			));

			Events.Add(new GEvent(null, 0, 1, new TCameraArrive("yelos"),
				new AChat(
					new Chat("Keep 'em off my edges!", Personas.Yelos)
				)
			) { TriggerDelay = 1.75f });

			Events.Add(new GEvent(null, 0, 1,
				new TLivesDepleted(ETargets.Host, 1, null),
				new AMissionFailure("K.I.A", new string[0])
			) { TriggerDelay = 3f });

			// "win" is created inside AEvent only after "waveSpawn" has fired, and then waits for
			// the next "waveClear". So the first cleared group alone cannot end the mission.
			Events.Add(new GEvent(null, 0, 1, new TEventF("waveSpawn"),
				new AEvent(
					new GEvent("win", 0, 1, new TEventA("waveClear", 1, null))
				)
			));

			// The closing chat "end" plays 6 seconds after "win", and both the mission end and the
			// shop key off its finish.
			Events.Add(new GEvent(null, 0, 1, new TEventF("win"),
				new AChat(
					new Chat("The child is safe for now.", Personas.Yelos),
					new Chat("Hapty, Sage, thank you...", Personas.Mavenbolt),
					new Chat("There's no time for words now. Stygil will be upon us soon.", Personas.Solipso),
					new Chat("I will head downspin and draw her attention.", Personas.Solipso),
					new Chat("I'll go with you.", Personas.Mavenbolt),
					new Chat("No, Julius. You stay with Yelos. Get him away from here at once.", Personas.Solipso),
					new Chat("But I'm the only one that can protect you from her anchor cannon!", Personas.Mavenbolt),
					new Chat("That's why I want you with my son. I'd gladly surrender my old life to give him a chance at his.", Personas.Solipso),
					new Chat("Go, Mavenbolt. The Sage and I will accompany Solipso.", Personas.Hapty)
				) { Name = "end" }
			) { TriggerDelay = 6f });

			Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
				new AMissionEnd(FriendlyFaction, null, null, true)
			) { TriggerDelay = 1f });

			// The bonus check is only created after "win". It compares the host with NonHostManned
			// through PartingWaysKillCount.
			Events.Add(new GEvent(null, 0, 1, new TEventF("win"),
				new AEvent(
					new GEvent(null, 0, 1,
						new TTCompare(ETargets.Host, ETargets.NonHostManned, PartingWaysKillCount, false, false),
						new ABonusPlex(ETargets.Host, "Now I Am The Master", 2000, "Defeat more enemies than any other sage."))
				)
			));

			AddRandomShop(Events, ETargets.Host, new TChatF("end"), shopEquipment, shopHulls);
			#endregion

			#region Death with a Long Gun
			// A 14 by 1 strip makes this mission a long horizontal run. The level generator below
			// takes (ushort)(columns - 2) = 12 as one of its grid values.
			columns = 14;
			rows = 1;
			e = Rank2E;
			hs = HullSelectType.Free;
			enableCamera = true;
			flairPos = Alignment.Bottom;
			DeathLongGun = new Mission("Death with a Long Gun", 0, 0, Level.CreateBounds(columns, rows),
				FactionType.Runners, null, 250, true, false, false, null, true, e,
				hs, null, null, null, false, enableCamera, flairPos, 1) { BGTypeOffset = 1 };
			Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250, 0),
				FriendlyFaction, 1, 2f, 1f, true, null, 0f)));

			// RingerWinShipModelSetup runs at start alongside the permanent S_ActIIBuff.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
				new AGen(RingerWinShipModelSetup, false)
			));

			// stygilYPos is shared by the initial Stygil spawn and every teleport in the loop
			// below. anchorX lists six firing positions from Left + 5000 up to Left + 27500, and
			// the first one equals the spawn X.
			float stygilYPos = 2500;
			float[] anchorX = { Boundaries.Left + 5000, Boundaries.Left + 7500, Boundaries.Left + 12500, Boundaries.Left + 17500, Boundaries.Left + 20000, Boundaries.Left + 27500 };

			// This level is generated with null where the other asteroid levels pass
			// GenericAsteroidAttachLogic.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new AGenLevel("asteroidLevel", 0f, 0, 0, (ushort)(columns - 2), rows, Talonite_Load,
					new ConstructParam<AIShip>(Level.GetUninhabitedAsteroidPiece),
					null, null, null, true, FactionType.FreeLancers, 1, 0f)
			));

			// Stygil spawns at (Left + 5000, 2500), exactly anchorX[0] at stygilYPos. It gets a
			// huge damage multiplier, stealth, phase, invulnerability and a fixed facing of -UnitY
			// through Direction, so every anchor shot points the same way.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ASpawnTemplateEntity("solipso", ETargets.Host, new Vector2(0, 125), FriendlyFaction, true, 1, 2f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.R5_Aozora, "Solipso")),
				new ASpawnTemplateEntity("hapty", ETargets.Host, new Vector2(0, -125), FriendlyFaction, true, 1, 2f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.D_Hapty, "Hapty")),
				new ASpawnTemplateEntity("stygil", ETargets.Host, new Vector2(Boundaries.Left + 5000, stygilYPos), EnemyFaction, true, 1, 0f, 1f, 0f, 0.5f, 0.5f, 1f, 1, 0f, 0f,
					EntityManager.AI_Dummy, HullManager.DH(HullManager.A5_Hadrian, "StygilEmpty")),
				DoHelperInvuln(ETargets.Hapty),
				new ABuff(ETargets.Solipso, float.MaxValue, BuffManager.S_MobilityEnhanceMedium),
				new ABindAbility(ETargets.Hapty, AbilityManager.Passive_StubbornThread),
				new ABuff(ETargets.Stygil, float.MaxValue, BuffManager.S_DamageDealtEnhance9999, BuffManager.State_Stealth, BuffManager.S_StealthRegenStrong,
					BuffManager.State_Phase, BuffManager.State_Adrift, BuffManager.Gen_DisableRotate, BuffManager.E_Invulnerability,
					BuffManager.State_TargetJamming, BuffManager.Gen_IgnoreEnvironment, BuffManager.F_FullStop, BuffManager.Gen_RotateToDirection) {
					Direction = new HalfVector2(-Vector2.UnitY)
				},
				new ABindAbility(ETargets.Stygil, AbilityManager.L_AnchorCannon)
			));

			// Patriarch_AbilityStart is applied to Stygil in a separate TTime(0) event after the
			// spawn entry.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ATGen(ETargets.Stygil, Patriarch_AbilityStart, false)
			));

			DoSolipsoLogic(Events, new TTime(0));

			// Solipso and Hapty are phased with abilities disabled and S_MobilityEnhanceMedium
			// listed twice each, so they can only flee alongside the host.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ABuff(ETargets.Solipso, float.MaxValue, BuffManager.State_Phase, BuffManager.Gen_DisableAbilities, BuffManager.S_MobilityEnhanceMedium, BuffManager.S_MobilityEnhanceMedium),
				new ABuff(ETargets.Hapty, float.MaxValue, BuffManager.State_Phase, BuffManager.Gen_DisableAbilities, BuffManager.S_MobilityEnhanceMedium, BuffManager.S_MobilityEnhanceMedium)
			));

			// The FFactions path has a single point at Vector2.Zero with AttachTo set to
			// ETargets.Host.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new APath(FFactions, float.MaxValue, 0.5f, 1f, true, Vector2.Zero) { AttachTo = ETargets.Host }
			));

			Events.Add(new GEvent(null, 0, 1, new TTime(3),
				new AChat(
					new Chat("I've spotted Stygil just upspin of us!", Personas.Hapty),
					new Chat("At last I've found you Solipso!", Personas.Stygil),
					new Chat("If you hold still for just a moment, I promise you a humane death, faster than your Solarian neurons can register it.", Personas.Stygil),
					new Chat("Run!", Personas.Hapty)
				) { Name = "intro" }
			));

			// "arrive" is added only after the intro chat. It needs 3 Runners inside a 750-unit
			// circle at 2500 units left of the right boundary.
			Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
				new AMusic(new string[] { "stareater" }),
				new ATask("Run!"),
				new AEvent(
					new GEvent("arrive", 0, 1, new TBCircle(750f, new Vector2(Boundaries.Right - 2500, 0), ETargets.Runners, 3, true, true, false))
				)
			));

			// Each trigger strip is 1250 wide, centred 1250 right of its anchor X, and twice the
			// boundary height tall. The host crossing the first strip at Left + 6250 fires
			// "trigger", which fires "anchor", and the count-1 entry then sends Stygil to Left +
			// 5000 to fire.
			float triggerWidth = 1250;
			for(int i = 0; i < anchorX.Length; i++) {
				// The delegate captures index rather than i. A C# for loop shares one i across
				// iterations, so a closure over i would read 6 after the loop, past the end of
				// anchorX.
				int index = i;
				// All six strips share the name "trigger" and each fires once. Any one of them
				// feeds the "anchor" relay and the Stygil taunt sequence.
				Events.Add(new GEvent("trigger", 0, 1,
					new TBRect(new Vector2(anchorX[i] + triggerWidth, 0), Vector2.UnitY, Boundaries.Size.Y * 2, triggerWidth, ETargets.Host, 1, false, true)));
				// Entry i waits for "anchor" with count i + 1, so the first strip crossed uses
				// anchorX[0], the second anchorX[1], and so on by crossing order, not by which
				// strip was crossed.
				Events.Add(new GEvent(null, 0, 1, new TEventA("anchor", (ushort)(i + 1), null),
					new ATGen(ETargets.Stygil, delegate(Entity entity) {
						// The 2D Y value goes into the Vector3 Z component, matching how
						// stygilYPos is used for the initial spawn. ResolveTeleport is called
						// right after the position write.
						entity.SimulationState.Position = new Vector3(anchorX[index], 0, stygilYPos);
						entity.ResolveTeleport();
						// The facing is re-applied to -UnitY before forcing the anchor cannon.
						entity.LookDir(-Vector2.UnitY);
						entity.ForceAbilityActivation(AbilityManager.L_AnchorCannon.ID, 1f, 0f, false);
					}, false)
				) { TriggerDelay = 0.5f });
			}

			// A repeating handler for the "Anchor" registration: each anchor blast calls
			// Shatter_Act once and runs Shatter_Hit on every asteroid level piece.
			Events.Add(new GEvent(null, 0, 0, new TReg("Anchor", 1f),
				new AGen(Shatter_Act, false),
				new ATGen(ETargets.AsteroidLevelPiece, Shatter_Hit, false)
			));

			// "anchor" only relays "trigger" as a repeating event so the loop entries above can
			// count occurrences through TEventA.
			Events.Add(new GEvent("anchor", 0, 0, new TEventF("trigger")));

			// With NumActionsPerTrigger = 1, each "trigger" advances through this list of taunts:
			// one chat followed by four single comments, which matches five of the six strips.
			Events.Add(new GEvent(null, 0, 1, new TEventF("trigger"),
				new AChat(
					new Chat("If you insist on running, I cannot guarantee that your passing will happen without your knowing.", Personas.Stygil),
					new Chat("We are called Extinguishers, but I rather believe that I'm a liberator.", Personas.Stygil),
					new Chat("There is a natural dread of death ingrained in the flesh...", Personas.Stygil),
					new Chat("... Let me remove that for you.", Personas.Stygil)
				),
				new AComment(
					new Chat("Free from your body, your thread will know no fear or hate.", Personas.Stygil)
				),
				new AComment(
					new Chat("The absence of emotion will grant you clarity.", Personas.Stygil)
				),
				new AComment(
					new Chat("You will see the wisdom of Prime Sovereign's order.", Personas.Stygil)
				),
				new AComment(
					new Chat("And your thread will rejoin The Pool in peace.", Personas.Stygil),
					new Chat("Don't you ever shut up?!", Personas.Hapty)
				)
			) { NumActionsPerTrigger = 1 });

			// A one-shot strip 5000 left of the right boundary and 2500 wide, placed before the
			// 750-radius "arrive" zone at Right - 2500.
			Events.Add(new GEvent(null, 0, 1,
				new TBRect(new Vector2(Boundaries.Right - 5000, 0), Vector2.UnitY, Boundaries.Size.Y * 2, 2500f, ETargets.Host, 1, false, true),
				new AChat(
					new Chat("The mouth of the Clipway is just ahead.", Personas.Hapty),
					new Chat("Won't she just follow us into anchorspace?", Personas.You),
					new Chat("Yes... yes she will.", Personas.Hapty),
					new Chat("Algray, can you extend that trick you do to hide thread to others?", Personas.Hapty),
					new Chat("It's possible, but it'll require all of my focus. What are you planning?", Personas.Solipso)
				)
			));

			// Runners are stopped for float.MaxValue once they arrive.
			AddStopLogic(Events, new TEventF("arrive"), float.MaxValue, new ETargets[] { ETargets.Runners });

			Events.Add(new GEvent(null, 0, 1, new TEventF("arrive"),
				new AChat(
					new Chat("Hapty, what are these coordinates you've sent? They're just downspin of here.", Personas.Solipso),
					new Chat("If you find another historian, have him look there.", Personas.Hapty)
				) { Name = "end" }
			) { TriggerDelay = 2f });

			Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
				new ACameraMove(ETargets.Host, float.MaxValue, 2f, 1800f, 2f, "", true)
			));

			// "jump" ends the Patriarch ability on Hapty and the host, runs the jump callbacks and
			// stealths all Runners. "stygilJump" follows 3 seconds later and the mission ends 6
			// seconds after that.
			Events.Add(new GEvent("jump", 0, 1, new TChatF("end"),
				new ATGen(ETargets.Hapty, Patriarch_AbilityEnd, false),
				new ATGen(ETargets.Host, Patriarch_AbilityEnd2, false),
				new ATGen(ETargets.Solipso, DeathLongGunSolipsoJump, false),
				new ATGen(ETargets.Hapty, DeathLongGunHaptyJumpEnd, false),
				new ABuff(ETargets.Runners, float.MaxValue, BuffManager.State_Stealth, BuffManager.S_StealthRegenStrong)
			) { TriggerDelay = 2f });

			Events.Add(new GEvent("stygilJump", 0, 1, new TEventF("jump"),
				new ATGen(ETargets.Stygil, DeathLongGunStygilJump, false)
			) { TriggerDelay = 3f });

			Events.Add(new GEvent(null, 0, 1,
				new TLivesDepleted(ETargets.Host, 1, null),
				new AMissionFailure("K.I.A", new string[0])
			) { TriggerDelay = 3f });

			Events.Add(new GEvent(null, 0, 1, new TEventF("stygilJump"),
				new AMissionEnd(FriendlyFaction, null, null, true)
			) { TriggerDelay = 6f });

			// The bonus pairs TTime(60) with the "arrive" event.
			Events.Add(new GEvent(null, 0, 1,
				new TSynch(1f, new TTime(60), new TEventF("arrive")),
				new ABonusPlex(ETargets.Host, "What the Heck is a Parsec?", 1500, "Escape the asteroid field in under 60 seconds.")
			));

			AddRandomShop(Events, ETargets.Host, new TChatF("end"), shopEquipment, shopHulls);
			#endregion

			#region The Smiling Orb
			// The Smiling Orb turns input off, uses FreeLancers as the mission faction and
			// HullSelectType.None. The player spawns with 0f and false where the other missions
			// pass 2f and true.
			columns = 2;
			rows = 2;
			tips = false;
			enableInput = false;
			e = Rank2E;
			enableCamera = true;
			flairPos = Alignment.Bottom;
			TheSmilingOrb = new Mission("The Smiling Orb", 0, 0, Level.CreateBounds(columns, rows), FactionType.FreeLancers,
				null, 250, enableInput, false, false, null, tips, e, HullSelectType.None, null, null, null, false, enableCamera, flairPos, 1) { BGTypeOffset = 1 };
			Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250, 0),
				FriendlyFaction, 1, 0f, 1f, false, null, 0f)));

			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new AGen(TheSmilingOrbStart, false)
			));

			// Only a single grid row is generated here, starting at row 1 of the 2-row bounds.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new AGenLevel("asteroidLevel", 0f, 0, 1, columns, 1, TheSmilingOrbLevelGenerated,
					new ConstructParam<AIShip>(Level.GetUninhabitedAsteroidPiece),
					null, null, null, true, FactionType.FreeLancers, 1, 0f)
			));

			// A target-less camera move pins the view at (0, 0) with near-zero timing values.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ACameraMove(null, float.MaxValue, 0.001f, 1800f, 0.001f, "", true) { Position = new Vector2(0, 0) }
			));

			Events.Add(new GEvent(null, 0, 1, new TTime(1),
				new AMusic(new string[] { "oort" })
			));

			// Hapty appears at (0, 19500) under AI_Dummy and a cinematic lock. Stygil follows 1000
			// units further along Y, 3 seconds after Hapty's spawn event.
			Events.Add(new GEvent(null, 0, 1, new TTime(3),
				new ASpawnTemplateEntity("hapty", null, new Vector2(0, 19500), FriendlyFaction, true, 1, 2f, 1f, 0f, 0.5f, 0.5f, 1f, 1, 0f, 0f,
					EntityManager.AI_Dummy, HullManager.DH(HullManager.D_Hapty, "Hapty")),
				new ATGen(ETargets.Hapty, TheSmilingOrbHaptySetup, false),
				new ABuff(ETargets.Hapty, float.MaxValue, BuffManager.State_CinLock)
			));

			Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("hapty", 1, null),
				new ASpawnTemplateEntity("stygil", null, new Vector2(0, 20500), EnemyFaction, true, 1, 2f, 1f, 0f, 0.5f, 0.5f, 1f, 1, 0f, 0f,
					EntityManager.AI_Dummy, HullManager.DH(HullManager.A5_Hadrian, "StygilEmpty")),
				new ATGen(ETargets.Stygil, TheSmilingOrbStygilSetup, false),
				new ABuff(ETargets.Stygil, float.MaxValue, BuffManager.Gen_DisableRotate, BuffManager.State_Adrift)
			) { TriggerDelay = 3f });

			// Stygil's spawn starts the "intro" chat 4 seconds later. Three follow-ups then key
			// off its finish at 0.5, 0.5 and 1 second.
			Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("stygil", 1, null),
				new AChat(
					new Chat("An illusion?!", Personas.Stygil),
					new Chat("That's right. Solipso is upspin. It'll take you two days to get back to him.", Personas.Hapty),
					new Chat("And he'll be long gone by then.", Personas.Hapty),
					new Chat("You've failed, Stygil. Now doesn't that put a pout on your mask? ;)", Personas.Hapty),
					new Chat("A pointless sacrifice, orb.", Personas.Stygil),
					new Chat("The Age of Free Sages will soon come to a close.", Personas.Stygil),
					new Chat("It ends for you today.", Personas.Stygil),
					new Chat("Shut up and give me some of your mercy.", Personas.Hapty),
					new Chat("You make light of your own death?", Personas.Stygil)
				) { Name = "intro" }
			) { TriggerDelay = 4f });

			Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
				new AComment(
					new Chat("I'm all smiles...", Personas.Hapty)
				)
			) { TriggerDelay = 0.5f });

			// Stygil gets TimeSwell and the anchor cannon only after the chat.
			// TheSmilingOrbStygilFire is applied half a second after TheSmilingOrbStygilAttack.
			Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
				new ABindAbility(ETargets.Stygil, AbilityManager.Sage_TimeSwell),
				new ABindAbility(ETargets.Stygil, AbilityManager.L_AnchorCannon),
				new ATGen(ETargets.Stygil, TheSmilingOrbStygilAttack, false)
			) { TriggerDelay = 0.5f });

			Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
				new ATGen(ETargets.Stygil, TheSmilingOrbStygilFire, false)
			) { TriggerDelay = 1f });

			// Unlike the repeating handler in Death with a Long Gun, this "Anchor" listener fires
			// once. Its name "shot" starts the 9 second countdown to the mission end.
			Events.Add(new GEvent("shot", 0, 1, new TReg("Anchor", 1f),
				new ATGen(ETargets.Hapty, TheSmilingOrbHaptyShot, false),
				new ATGen(ETargets.AsteroidLevelPiece, TheSmilingOrbAsteroidShot, false)
			));

			Events.Add(new GEvent(null, 0, 1, new TEventF("shot"),
				new AMissionEnd(FriendlyFaction, null, null, true)
			) { TriggerDelay = 9f });
			#endregion

			#region The End of Running
			// A 3 by 1 grid. The player spawns 1250 units inside the right boundary, and enemies
			// spawn at Left - 3500, so they enter from the opposite end.
			columns = 3;
			rows = 1;
			e = Rank2E;
			hs = HullSelectType.Free;
			TheEndOfRunning = new Mission("The End of Running", 0, 0, Level.CreateBounds(columns, rows),
				FactionType.Runners, null, 250, true, false, false, null, true, e,
				hs, null, null, null, false, false, Alignment.Center, 1) { BGTypeOffset = 1 };
			Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Right - 1250, 0),
				FriendlyFaction, 1, 2f, 1f, true, null, 0f)));

			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
				new AGen(TheEndOfRunningStart, false)
			));

			// The asteroid level covers one cell at grid value 1. Three object sets are placed at
			// Left + 1250 with paired equal counts of 9/9, 6/6 and 4/4.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new AGenLevel("asteroidLevel", 0f, 1, 0, 1, 1, TheEndOfRunningLevelGenerated,
					new ConstructParam<AIShip>(Level.GetUninhabitedAsteroidPiece),
					new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.GenericAsteroidAttachLogic),
					null, null, true, FactionType.FreeLancers, 1, 0f),
				new AWObject(null, null, new Vector2(Boundaries.Left + 1250, 0), WObjectData.SmallAsteroid, 1250f, 9, 9),
				new AWObject(null, null, new Vector2(Boundaries.Left + 1250, 0), WObjectData.MediumAsteroid, 1250f, 6, 6),
				new AWObject(null, null, new Vector2(Boundaries.Left + 1250, 0), WObjectData.BigAsteroid, 1250f, 4, 4)
			));

			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ASpawnTemplateEntity("solipso", ETargets.Host, new Vector2(0, 125), FriendlyFaction, true, 1, 2f, 1f, 1f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null,
					HullManager.DH(HullManager.R5_Aozora, "SolipsoFight"))
			));

			DoSolipsoLogic(Events, new TTime(0));

			// All Runners stay cinematic-locked until the intro chat ends and
			// TheEndOfRunningRunnersSetup runs on the manned Runners.
			Events.Add(new GEvent(null, 0, 1, new TTime(0),
				new ABuff(ETargets.Runners, float.MaxValue, BuffManager.State_CinLock)
			));

			Events.Add(new GEvent(null, 0, 1, new TTime(3),
				new AChat(
					new Chat("What's our next move?", Personas.You),
					new Chat("...", Personas.You),
					new Chat("Solipso?", Personas.You),
					new Chat("... Solipso?", Personas.You),
					new Chat("Oh, Sage, it's you.", Personas.Solipso),
					new Chat("Of course it's me!", Personas.You),
					new Chat("I was meditating in the Subrostrum, and I lost track of time, but not long enough to forget her.", Personas.Solipso),
					new Chat("She was my lungs, Sage. Life without her will be one long exhale into breathlessness.", Personas.Solipso),
					new Chat("The mother of my child, resting after such a long labor, the only woman I've ever loved in this long life, just a hull and a wall away, and I couldn't save her.", Personas.Solipso),
					new Chat("My mind has a billion reasons to be, but my heart had only one.", Personas.Solipso),
					new Chat("Nonsense! You have a son now!", Personas.You),
					new Chat("You're right... you're absolutely right.", Personas.Solipso),
					new Chat("But I know what I must do now.", Personas.Solipso),
					new Chat("That macro that Mavenbolt uses, the one that pulled us into Infraspace during the anchor blast, is too dangerous.", Personas.Solipso),
					new Chat("Just as easily as it can help you escape something in this universe, it can land you inside a black star in the next.", Personas.Solipso),
					new Chat("My son won't be safe while Stygil lives to force Mavenbolt's hand again.", Personas.Solipso),
					new Chat("Sage, if you believe that more than luck has brought you to me now of all times, then I ask you to embark with me on this greatest of challenges.", Personas.Solipso),
					new Chat("As far as I can remember, I've spent most of my life searching for you.", Personas.You),
					new Chat("And now that I've found you, I'm not about to let you die... at least not alone.", Personas.You),
					new Chat("Thank you, Sage. Truly.", Personas.Solipso),
					new Chat("Let's begin with those that still give chase. I am through running.", Personas.Solipso)
				) { Name = "intro" }
			));

			Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
				new ATGen(ETargets.RunnersManned, TheEndOfRunningRunnersSetup, false),
				new AMusic(new string[] { "solipso" }),
				new ATask("Defeat remnants of CIR Armada.")
			));

			// The first group is 2 talons (sage and veteran chance 1f, Rank3E gear) plus 2 from
			// the wave template, both released by the intro chat's finish.
			Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
				new ASpawnProceduralEntity("talon", (ETargets)null, new Vector2(Boundaries.Left - 3500, 0), EnemyFaction, true, (byte)1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 2, 1250f, float.MinValue, 5, 5, (Entity)null, nonSpook) {
					SageChance = 1f,
					VeteranChance = 1f,
					ValidAutoEquip = Rank3E
				},
				new ASpawnProceduralEntity("wave", (ETargets)null, new Vector2(Boundaries.Left - 3500, 0), EnemyFaction, true, (byte)1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 2, 1250f, float.MinValue, 5, 5, (Entity)null, nonSpook)
			));

			Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("talon", 1, null),
				new ABuff(ETargets.TalonRecentlySpawned, float.MaxValue, BuffManager.S_HPBoost50, BuffManager.S_DamageDealtEnhance20),
				new ATGen(ETargets.TalonRecentlySpawned, TheEndOfRunningTalonSpawned, false)
			));

			Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1, null),
				new ATGen(ETargets.WaveRecentlySpawned, TheEndOfRunningWaveSpawned, false)
			));

			Events.Add(new GEvent("waveClear", 0, 0, new TKill(ETargets.CIR, 0, null, null)) { TriggerDelay = 0.25f });

			// "waveSpawn" passes 2 in the position where Parting Ways passes 4. Talons grow by
			// NumSpawnDelta 0.5f and wave ships by 1f, starting from 2 and 3.
			Events.Add(new GEvent("waveSpawn", 0, 2, new TEventA("waveClear", 1, null),
				new ASpawnProceduralEntity("talon", (ETargets)null, new Vector2(Boundaries.Left - 3500, 0), EnemyFaction, true, (byte)1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 2, 1250f, float.MinValue, 5, 5, (Entity)null, nonSpook) {
					NumSpawnDelta = 0.5f,
					SageChance = 1f,
					VeteranChance = 1f,
					ValidAutoEquip = Rank3E
				},
				new ASpawnProceduralEntity("wave", (ETargets)null, new Vector2(Boundaries.Left - 3500, 0), EnemyFaction, true, (byte)1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 3, 1250f, float.MinValue, 5, 5, (Entity)null, nonSpook) {
					NumSpawnDelta = 1f
				}
			));

			Events.Add(new GEvent(null, 0, 1,
				new TLivesDepleted(ETargets.Host, 1, null),
				new AMissionFailure("K.I.A", new string[0])
			) { TriggerDelay = 3f });

			// As in Parting Ways, "win" exists only after "waveSpawn" has fired and needs one
			// further "waveClear".
			Events.Add(new GEvent(null, 0, 1, new TEventF("waveSpawn"),
				new AEvent(
					new GEvent("win", 0, 1, new TEventA("waveClear", 1, null))
				)
			));

			Events.Add(new GEvent(null, 0, 1, new TEventF("win"),
				new AChat(
					new Chat("That's the last of them. So where do we find Stygil?", Personas.You),
					new Chat("Hapty fooled her into going downspin, God help him.", Personas.Solipso),
					new Chat("It'll take her two days to complete an entire rotation around the Seventh Ring to get back to us.", Personas.Solipso),
					new Chat("And she knows we won't be here by then, so it's likely she'll go to a nearby outpost to await further orders.", Personas.Solipso)
				) { Name = "end" }
			) { TriggerDelay = 5f });

			Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
				new AMissionEnd(FriendlyFaction, null, null, true)
			) { TriggerDelay = 1f });

			// The bonus pairs TTime(210) with the "end" chat finishing.
			Events.Add(new GEvent(null, 0, 1,
				new TSynch(1f, new TTime(210), new TChatF("end")),
				new ABonusPlex(ETargets.Host, "CI Are Nada", 2000, "Defeat the CIR Armada in under 210 seconds.")
			));

			// This kill comparison runs once the "end" chat finishes, pitting the host against
			// Solipso through TheEndOfRunningKillCount.
			Events.Add(new GEvent(null, 0, 1, new TChatF("end"),
				new AEvent(
					new GEvent(null, 0, 1,
						new TTCompare(ETargets.Host, ETargets.Solipso, TheEndOfRunningKillCount, false, false),
						new ABonusPlex(ETargets.Host, "Eclipse Solipso", 750, "Defeat more enemies than Solipso."))
				)
			));

			AddRandomShop(Events, ETargets.Host, new TChatF("end"), shopEquipment, shopHulls);
			#endregion
		}
	}
}
