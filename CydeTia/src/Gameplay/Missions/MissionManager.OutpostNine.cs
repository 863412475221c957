/*
 * Builds six consecutive story missions. For each one it constructs a Mission and then appends
 * GEvent objects to Events, each pairing a trigger (elapsed time, kills, a finished chat, a named
 * event, proximity or facing) with actions (spawns, buffs, chats, music, camera moves, tasks and
 * rewards). Control passes from step to step through names: a chat's Name or an event's name is
 * matched later by TChatF, TEventF, TEventA or TSpawnEvent. The spelling of those names and the
 * order of the Add calls within each block hold each mission together. The fields columns and
 * rows, and the shop ranks read at the start, are state carried from block to block. Helpers such
 * as AddAsteroids, DoSolipsoLogic, AddRandomShop, CreateBreakMission and
 * CreateRostrumLightsOutMission append further events for the mission being built.
 */
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util;
using CydeTia.Util.SmartParams;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.GUI.DialogueSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace CydeTia.Gameplay.Missions {
    public static partial class MissionManager {
        /// <summary>
        /// Builds six story missions one after another: Outpost Nine, A Quick Break, Stygil,
        /// Origins, The Black Worm and A Sudden Tug. Every Events.Add below belongs to the mission
        /// assigned just above it, so each block of events must stay after its own mission's
        /// constructor. Chat and event names such as "intro", "end" and "win" are reused from one
        /// mission to the next. A TChatF or TEventF matches a name only within its own block.
        /// </summary>
        public static void InitOutpostNine() {
            // Read once here and reused for the random shops of both Outpost Nine and Stygil.
            // Changing these ranks changes both shops.
            InstanceBool<Equipment> shopEquipment = Rank4E;
            // Rank5H is read here, before any Mission is constructed, and the local is what both
            // AddRandomShop calls further down receive. Code between here and those calls
            // therefore does not change which hull set either shop is given. The equipment set
            // passed to the Mission constructors is a separate value (Rank2E or Rank1E), so the
            // shop ranks and the missions' own equipment ranks can be tuned independently.
            InstanceBool<Hull> shopHulls = Rank5H;

            // Set exactly once, before the first mission is built. No later block in this method
            // assigns it again, so it still holds "Outpost Nine" while A Quick Break, Stygil,
            // Origins, The Black Worm and A Sudden Tug are constructed, and after the method
            // returns.
            CurrentMissionNodeName = "Outpost Nine";
            // columns and rows are shared fields. They are reassigned before each
            // Level.CreateBounds and are also read later, for example by AGenLevel and
            // Level.GetGridRect, so each block must set them before building its mission.
            columns = 10; rows = 3;
            // Level.CreateBounds reads columns = 10 and rows = 3 at this point, giving a wide,
            // shallow arena whose long axis is x. That matches the left-to-right layout of bases
            // and gunboat lanes below. Apart from the title, the bounds and the alignment, this
            // argument list is repeated exactly for Stygil, so a flag changed here usually needs
            // checking against that mission as well. BGTypeOffset is set by an object initializer
            // after the constructor has run. The Origins and A Sudden Tug missions differ in the
            // eighth, twelfth and nineteenth arguments.
            OutpostNine = new Mission("Outpost Nine of the Seventh Ring",
                                      0,
                                      0,
                                      Level.CreateBounds(columns, rows),
                                      FactionType.Runners,
                                      null,
                                      250f,
                                      true,
                                      false,
                                      false,
                                      null,
                                      true,
                                      Rank2E,
                                      HullSelectType.Free,
                                      null,
                                      null,
                                      null,
                                      false,
                                      false,
                                      Alignment.Center,
                                      1f) { BGTypeOffset = 1f };

            // This event has no trigger or counts, unlike the rest, and it places the player 250
            // units inside the right edge, facing MathHelper.Pi. The fortified outpost sits at the
            // left, so the approach runs right to left.
            Events.Add(new GEvent(null,
                               new EventAction[] {
                                   new ASpawnLocalPlayer(new Vector2(Boundaries.Right-250f, -75f), FriendlyFaction, 1, 2.00f, 1f, true, null, MathHelper.Pi) }));
            // S_ActIIBuff lasts float.MaxValue seconds, so it holds for the whole mission. Stygil
            // and Origins apply the same setup at time zero.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TTime(0f),
                               new EventAction[] {
                                   new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                                   new AGen(RemoveCriteria, false), }));
            // The large base sits 3750 units in from the left edge. The two tri-bases sit 10000
            // in, mirrored at y = -1250 and +1250. The first entry of each structure array is
            // default(UtilityStructureType), and only the later slots are MegaTurrets.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TTime(0f),
                               new EventAction[] {
                                   new ASpawnLargeBase(new Vector2(Boundaries.Left+3750f,0), 0f, EnemyFaction, 1f, new UtilityStructureType[] { default(UtilityStructureType), UtilityStructureType.MegaTurret, UtilityStructureType.MegaTurret, UtilityStructureType.MegaTurret }),
                                   new ASpawnTriBase(new Vector2(Boundaries.Left+10000f,-1250f), 0f, EnemyFaction, 2f, new UtilityStructureType[] { default(UtilityStructureType), UtilityStructureType.MegaTurret, UtilityStructureType.MegaTurret }),
                                   new ASpawnTriBase(new Vector2(Boundaries.Left+10000f,1250f), 0f, EnemyFaction, 2f, new UtilityStructureType[] { default(UtilityStructureType), UtilityStructureType.MegaTurret, UtilityStructureType.MegaTurret }), }));

            //Leg II - fortifying
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TTime(0f),
                               new EventAction[] {
                                   new ATGen(ETargets.CIRLargeBaseHub, AddCriterion, false),
                                   new ACameraMove(ETargets.CIRLargeBaseHub, 5f, MathUtil.Epsilon, 1800f, MathUtil.Epsilon, "", true) }));
            // The outpost's shielding comes from these line buffs. Both tri-base hubs fortify the
            // large hub, and the large hub fortifies its own structures. The Owner targets tie
            // each buff to the base that supplies it.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TTime(0f),
                               new EventAction[] {
                                   new ABuff(ETargets.CIRLargeBaseHub, float.MaxValue, BuffManager.E_FortifyWithLine) { Owner = ETargets.CIRTriBaseHubNorth },
                                   new ABuff(ETargets.CIRLargeBaseHub, float.MaxValue, BuffManager.E_FortifyWithLine) { Owner = ETargets.CIRTriBaseHubSouth },
                                   new ABuff(ETargets.CIRLargeBaseStructures, float.MaxValue, BuffManager.E_FortifyWithLine) { Owner = ETargets.CIRLargeBaseHub} }));
            //Leg III - lower its defenses by destroying outer areas
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.CIRTriBaseHub, 0, null),
                                  new ATGen(ETargets.CIRLargeBaseStructures, RemoveFromField, false)));

            // The "exposed" name is what starts the music change, the new task, and the proximity
            // warning armed below.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TKill(ETargets.CIRTriBaseHub, 0, null),
                               new AChat(new Chat[] { new Chat("Outpost Nine is exposed!", Personas.Solipso, null) }) {Name="exposed" }) { TriggerDelay = 5f });
            // Runs when the "exposed" chat finishes. That chat waits 5 seconds after the tri-base
            // hub kill condition holds, so the music switch to "stareater" and the new objective
            // come only after Solipso's line has been shown, never at the instant of the kill.
            // Origins reuses the "stareater" track when its trench memory begins. This task
            // follows the "Destroy outer defenses" objective set when "intro" ends, and is
            // followed in turn by "Defeat remaining CIR." once the large base condition holds.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TChatF("exposed"),
                               new EventAction[] {
                                   new AMusic("stareater"),
                                   new ATask("Destroy Outpost Nine.") }));
            // The 2000-unit proximity comment is armed only after "exposed" ends. Before that, the
            // synchronised warning further down covers the same circle.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TChatF("exposed"),
                               new AEvent(new GEvent[] {
                                   new GEvent(null,
                                              0,
                                              1,
                                              new TBCircle(2000f, ETargets.CIRLargeBase, ETargets.Host, 1, false, true, false),
                                              new AComment(new Chat[] { new Chat("Careful, Sage. Don't go downspin of the core.", Personas.Solipso, null),
                                                                        new Chat("We don't know if Stygil is waiting for us within.", Personas.Solipso, null) })) { TriggerDelay = 3f } })));

            // Fires when the host reaches 2000 units of the large base. Its text assumes the outer
            // bases are still standing, which is why it is paired with the tri-base TKill.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TSynch(1f, new TKill(ETargets.CIRTriBaseHub, 0, null), new TBCircle(2000f, ETargets.CIRLargeBase, ETargets.Host, 1, false, true, false)),
                               new AChat(new Chat[] { new Chat("Outpost Nine is having its shields fortified by the two outer bases, gotta take them down first!", Personas.Solipso, null) })));
            // Each gunboat's name must match the Name of one APath and the path string in one
            // ASetPath. The names are labels only and do not describe position: "bottom", "middle"
            // and "top" are just the third, fourth and fifth columns. Each gunboat starts on the
            // edge where its vertical path begins. Top-edge spawns face PiOverTwo and bottom-edge
            // spawns face -PiOverTwo.
            Events.Add(new GEvent(null,
                            0,
                            1,
                            new TTime(0f),
                            new EventAction[] {
                                new ASpawnGunboat(new Vector2(Boundaries.Left+1250f, Boundaries.Top), MathHelper.PiOver2, EnemyFaction, 1f, "left", null, false, 1f),
                                new ASpawnGunboat(new Vector2(Boundaries.Left+6250f, Boundaries.Bottom), -MathHelper.PiOver2, EnemyFaction, 1f, "right", null, false, 1f),
                                new ASpawnGunboat(new Vector2(Boundaries.Left+12500f, Boundaries.Top), MathHelper.PiOver2, EnemyFaction, 3f, "bottom", null, false, 1f),
                                new ASpawnGunboat(new Vector2(Boundaries.Left+13750f, Boundaries.Bottom), -MathHelper.PiOver2, EnemyFaction, 4f, "middle", null, false, 1f),
                                new ASpawnGunboat(new Vector2(Boundaries.Left+15000f, Boundaries.Top), MathHelper.PiOver2, EnemyFaction, 5f, "top", null, false, 1f),
                                new APath(EFactions, float.MaxValue, .5f, 750f, true, MathUtil.CreatePointsOnLine(new Vector2(Boundaries.Left+1250f,Boundaries.Top), new Vector2(Boundaries.Left+1250f, Boundaries.Bottom), 2)) {Name="left"},
                                new APath(EFactions, float.MaxValue, .5f, 750f, true, MathUtil.CreatePointsOnLine(new Vector2(Boundaries.Left+6250f,Boundaries.Top), new Vector2(Boundaries.Left+6250f, Boundaries.Bottom), 2)) {Name="right"},
                                new APath(EFactions, float.MaxValue, .5f, 750f, true, MathUtil.CreatePointsOnLine(new Vector2(Boundaries.Left+12500f, Boundaries.Top), new Vector2(Boundaries.Left+12500f, Boundaries.Bottom), 2)) {Name="bottom"},
                                new APath(EFactions, float.MaxValue, .5f, 750f, true, MathUtil.CreatePointsOnLine(new Vector2(Boundaries.Left+13750f, Boundaries.Top), new Vector2(Boundaries.Left+13750f, Boundaries.Bottom), 2)) {Name="middle"},
                                new APath(EFactions, float.MaxValue, .5f, 750f, true, MathUtil.CreatePointsOnLine(new Vector2(Boundaries.Left+15000f, Boundaries.Top), new Vector2(Boundaries.Left+15000f, Boundaries.Bottom), 2)) {Name="top"},
                                new ASetPath(ETargets.LeftSuper, "left"),
                                new ASetPath(ETargets.RightSuper, "right"),
                                new ASetPath(ETargets.BottomSuper, "bottom"),
                                new ASetPath(ETargets.MiddleSuper, "middle"),
                                new ASetPath(ETargets.TopSuper, "top"), }));

            // The asteroid level spans columns-3 through columns and all rows. With columns = 10
            // that starts at column 7. The value is cast to ushort, so a mission with fewer than
            // three columns would wrap to a very large number instead of going negative.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TTime(0f),
                               new AGenLevel("asteroidLevel",
                                             0f,
                                             (ushort)(columns-3),
                                             0,
                                             3,
                                             rows,
                                             OutpostNineAsteroids,
                                             new ConstructParam<AIShip>(Level.GetUninhabitedAsteroidPiece),
                                             new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string,object>>(Level.GenericAsteroidAttachLogic),
                                             null, null,
                                             true,
                                             FactionType.FreeLancers,
                                             1,
                                             0f)));

            // Adds asteroids on the asteroid pieces generated just above, so this call must stay
            // after AGenLevel.
            AddAsteroids(Events,
                         new TTime(0f),
                         ETargets.AsteroidLevelPiece,
                         1,
                         3,
                         0,
                         2,
                         0,
                         1,
                         1250f);

            // Solipso spawns 150 units above the host and follows it through an APath attached to
            // the host. The host is cinematic-locked for the first 5 seconds.
            Events.Add(new GEvent(null,
                  0,
                  1,
                  new TTime(0f),
                  new EventAction[] {
                      new ASpawnTemplateEntity("solipso",
                                               ETargets.Host,
                                               new Vector2(0f,+150),
                                               FriendlyFaction,
                                               true,
                                               1,
                                               1.5f,
                                               1.0f,
                                               1.0f,
                                               0.5f,
                                               0.5f,
                                               1f,
                                               1,
                                               0f,
                                               0f,
                                               null,
                                               HullManager.DH(HullManager.R5_Aozora, "SolipsoFight")),
                      new APath(FFactions, 0.5f, 0.5f, 1f, true, new Vector2[] { Vector2.Zero }) { AttachTo = ETargets.Host },
                      new ATGen(ETargets.Solipso, BeginSolipsoCombat, false),
                      new ABuff(ETargets.Runners, 5f, BuffManager.State_CinLock), }));
            // Adds Solipso's shared combat logic. It runs after the spawn event so that
            // ETargets.Solipso exists by the time it applies.
            DoSolipsoLogic(Events, new TTime(0f));

            // Starts three seconds in, so the first lines appear while the 5-second State_CinLock
            // from the Solipso spawn event still holds the Runners. Its Name "intro" is matched by
            // two listeners below: the task and music change, and the 90-second "spawn" pulse. No
            // enemy wave therefore begins until this chat has been read through. With four lines
            // this is the shortest opening dialogue in the method.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(3),
                                  new AChat(new Chat[] { new Chat("You think Stygil is in there?", Personas.You, null),
                                                         new Chat("Hard to tell. But if we make enough noise, she's sure to turn up.", Personas.Solipso, null),
                                                         new Chat("This won't be easy, Sage. I'll understand if you want to back out.", Personas.Solipso, null),
                                                         new Chat("I didn't get to where I am by taking the easy way out.", Personas.You, null), }) { Name="intro"}));
            // Sets the first objective and the "spaceCity" track only after "intro" ends, so the
            // opening dialogue plays over whatever music was active before. The task text points
            // at the outer tri-bases because their line buffs are what fortify the large hub.
            // Later objectives replace it from the "exposed" chat and the large base kill.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("intro"),
                                  new EventAction[] {
                                      new ATask("Destroy outer defenses to lower Outpost Nine's shielding."),
                                      new AMusic("spaceCity"), }));

            // A named event with no action. Its job is to pulse "spawn" for the TEventA listeners
            // below, which follow every 90 seconds once the "intro" chat has finished.
            Events.Add(new GEvent("spawn",
                                  1,
                                  0,
                                  new ANull(),
                                  new TTime(90f),
                                  new TChatF("intro")));

            //Wave A
            Events.Add(new GEvent(null,
                                  0,
                                  0,
                                  new TEventA("spawn", 1, null),
                                  new EventAction[] {
                                      new ASpawnProceduralEntity("wave",
                                                                 ETargets.Gunboat,
                                                                 Vector2.Zero,
                                                                 EnemyFaction,
                                                                 true,
                                                                 1,
                                                                 5f,
                                                                 1f,
                                                                 .5f,
                                                                 .5f,
                                                                 .5f,
                                                                 1f,
                                                                 1,
                                                                 0f,
                                                                 0f,
                                                                 2,
                                                                 3,
                                                                 null,
                                                                 nonSpook) { ValidAutoEquip = Rank1E,
                                                                             MaxEntityClamp = 8},
                                      new ASpawnProceduralEntity("escort",
                                                                 ETargets.CIRTriBaseHub,
                                                                 Vector2.Zero,
                                                                 EnemyFaction,
                                                                 true,
                                                                 1,
                                                                 5f,
                                                                 1f,
                                                                 .5f,
                                                                 .5f,
                                                                 .5f,
                                                                 1f,
                                                                 1,
                                                                 0f,
                                                                 0f,
                                                                 5,
                                                                 5,
                                                                 null,
                                                                 nonSpook) { ValidAutoEquip = Rank2E,
                                                                             MaxEntityClamp = 8},
                                      new ASpawnProceduralEntity("talon",
                                                                 ETargets.CIRLargeBaseHub,
                                                                 Vector2.Zero,
                                                                 EnemyFaction,
                                                                 true,
                                                                 1,
                                                                 5f,
                                                                 1f,
                                                                 .5f,
                                                                 .5f,
                                                                 .5f,
                                                                 1f,
                                                                 1,
                                                                 0f,
                                                                 0f,
                                                                 5,
                                                                 5,
                                                                 null,
                                                                 nonSpook) { ValidAutoEquip = Rank3E,
                                                                             SageChance = 1f,
                                                                             VeteranChance = 1f,
                                                                             MaxEntityClamp = 8} }));
            // The procedural spawn names "wave", "escort" and "talon" tie each spawn to its
            // TSpawnEvent. Renaming one breaks the post-spawn setup.
            Events.Add(new GEvent(null,
                                  0,
                                  0,
                                  new TSpawnEvent("wave", 1, null),
                                  new ATGen(ETargets.WaveRecentlySpawned, WaveSpawned, false)));
            // Mirrors the "wave" listener above. Each time a procedural spawn named "escort"
            // occurs, EscortSpawned runs on the ships reached through
            // ETargets.EscortRecentlySpawned. Both the wave-pulse escorts spawned at the tri-base
            // hubs and the reinforcement escorts spawned beyond the right edge use the name
            // "escort", so this one listener sets up both kinds. Unlike the talon listener, it
            // applies no extra buffs, so escorts rely on EscortSpawned and their Rank2E auto-equip
            // alone.
            Events.Add(new GEvent(null,
                                  0,
                                  0,
                                  new TSpawnEvent("escort", 1, null),
                                  new ATGen(ETargets.EscortRecentlySpawned, EscortSpawned, false)));
            // Talons get a permanent +50% HP and +20% damage dealt, on top of TalonSpawned.
            Events.Add(new GEvent(null,
                                  0,
                                  0,
                                  new TSpawnEvent("talon", 1, null),
                                  new EventAction[] {
                                      new ABuff(ETargets.TalonRecentlySpawned, float.MaxValue, BuffManager.S_HPBoost50, BuffManager.S_DamageDealtEnhance20),
                                      new ATGen(ETargets.TalonRecentlySpawned, TalonSpawned, false) }));

            // The reinforcements are armed only after the tri-bases fall. They then repeat through
            // the synchronised trigger on the large hub and a 60-second timer. They enter 3750
            // units beyond the right edge, and the cap is raised to 10.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.CIRTriBaseHub, 0, null),
                                  new AEvent(new GEvent[] {
                                      new GEvent("incoming",
                                                 0,
                                                 0,
                                                 new TSynch(1f, new TKill(ETargets.CIRLargeBaseHub, 1, null), new TTime(60f)),
                                                 new EventAction[] {
                                                     new ASpawnProceduralEntity("escort", null, new Vector2(Boundaries.Right+3750f, 0f), EnemyFaction, true, 1, 5f, 1f, .5f, .5f, .5f, 1f, 2, 1250f, MathHelper.PiOver2, 5, 5, null, nonSpook) { ValidAutoEquip = Rank2E,
                                                                                                                                                                                                                   MaxEntityClamp = 10},
                                                     new ASpawnProceduralEntity("talon", null, new Vector2(Boundaries.Right+3750f, 0f), EnemyFaction, true, 1, 5f, 1f, .5f, .5f, .5f, 1f, 1, 0f, 0f, 5, 5, null, nonSpook) { ValidAutoEquip = Rank3E,
                                                                                                                                                                                                       SageChance = 1f,
                                                                                                                                                                                                       VeteranChance = 1f,
                                                                                                                                                                                                       MaxEntityClamp = 10} }) })));
            // Pans to the rightmost CIR with the camera tag "incoming", which
            // TCameraArrive("incoming") waits on. Invulnerability (9 s) outlasts the cinematic
            // lock (7 s), so the host is still protected for 2 seconds after control returns.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventA("incoming", 1, null),
                                  new EventAction[] {
                                      new ACameraMove(ETargets.CIRRightMost, 2f, 3f, 1800f, 3f, "incoming", true),
                                      new ABuff(ETargets.Host, 7f, BuffManager.F_Medium, BuffManager.State_CinLock),
                                      new ABuff(ETargets.Host, 9f, BuffManager.E_Invulnerability) }));
            // Fires one second after the camera move tagged "incoming" reports arrival at the
            // rightmost CIR. The line therefore appears while the host is still under the 7-second
            // State_CinLock applied in the same step as that move. The second line has a null
            // persona, as do the other unattributed lines in this method. The chat's Name is
            // "remnants", and nothing in this block reacts to its end, so the mission continues
            // without waiting for it.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TCameraArrive("incoming"),
                                  new AChat(new Chat[] { new Chat("The remnants of the fleet that attacked us in Niandros!", Personas.Solipso, null),
                                                         new Chat("Those guys don't know when to give up.", null, null) }) { Name = "remnants" }) { TriggerDelay = 1f });
            // Once the large base is down, the objective changes to clearing the remaining CIR.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.CIRLargeBase, 1, null),
                                  new ATask("Defeat remaining CIR.")));
            // Failure is checked independently of every objective. Once the host's lives are
            // depleted the mission fails 3 seconds later with the "K.I.A" reason and an empty
            // string array. The same event is added again for Stygil. In this method, Origins and
            // A Sudden Tug add no equivalent event.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TLivesDepleted(ETargets.Host, 1, null),
                                  new AMissionFailure("K.I.A", new string[0])) { TriggerDelay = 3f });
            // "win" only sets an empty task. The end chat hangs off it 6 seconds later, and the
            // mission end, shop and bonuses follow from that chat.
            Events.Add(new GEvent("win",
                                  0,
                                  1,
                                  new TSynch(1f, new TKill(ETargets.Host, 1, null), new TKill(ETargets.CIR, 0, null)),
                                  new ATask("")));
            // Worked timing: if the last CIR dies at time t, the "win" event can fire within
            // TSynch's 1-second window, this closing dialogue starts about 6 seconds after that,
            // and AMissionEnd is queued 1 second after its last line closes. The listener uses
            // TEventF because "win" is a GEvent name, not a chat name. The chat's own Name "end"
            // is reused by every later mission in this method, and within this block only
            // AMissionEnd and AddRandomShop listen for it.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("win"),
                                  new AChat(new Chat[] { new Chat("No Stygil. Now what?", Personas.You, null),
                                                         new Chat("We won't have long to wait.", Personas.Solipso, null),
                                                         new Chat("She wouldn't send the fleet through unless she were right behind.", Personas.Solipso, null),
                                                         new Chat("Let's make sure we're not directly downspin when she gets here.", Personas.Solipso, null) }) { Name = "end" }) { TriggerDelay = 6f });
            // AMissionEnd is given FriendlyFaction, with two nulls and true. The same call with
            // the same arguments closes Stygil, The Black Worm and A Sudden Tug. A Sudden Tug
            // delays it 3 seconds instead of 1. Because it waits on the "end" chat, the mission
            // cannot close before the last dialogue line has been dismissed.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("end"),
                                  new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1f });
            // Destroying the large hub gives 3000. Doing it within 420 s (7 minutes, as the text
            // says) also gives "Seven Ate Nine" for 4000.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.CIRLargeBaseHub, 1, null),
                                  new ABonusPlex(ETargets.Host, "Deep Six Nine", 3000, "Destroy Outpost Nine.")));
            // Both bonus events count the large base hub kill, not the whole base or the remaining
            // CIR, so each can pay out before the "win" condition holds. A run that meets both
            // conditions earns 3000 + 4000 = 7000 in total. The descriptions passed as the last
            // argument are the player-facing texts, and the 420-second figure in the trigger has
            // to stay in step with the "7 minutes" in the description.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TSynch(1f, new TTime(420f), new TKill(ETargets.CIRLargeBaseHub, 1, null)),
                                  new ABonusPlex(ETargets.Host, "Seven Ate Nine", 4000, "Destroy Outpost Nine in under 7 minutes.")));
            // The shop opens when the "end" chat finishes, the same moment AMissionEnd is queued.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), shopEquipment, shopHulls);

            #region A Quick Break
            // A Quick Break is built by a helper. Its own "intro" and "end" chats are passed in as
            // the helper's start and end triggers, so the chats below must keep those names.
            AQuickBreak = CreateBreakMission("A Quick Break", new TChatF("intro"), new TChatF("end"), 1850f, 1260f, 10f, 3, 3, 60f, 3f, false);
            // Neurons start hidden here and are shown again once "intro" ends. Origins and The
            // Black Worm use the same toggle.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0f),
                                  new ANeuron(false, "neuron_c", "neuron_e")));
            // Three seconds into A Quick Break this ten-line lesson runs under the Name "intro".
            // CreateBreakMission was handed TChatF("intro") as its start trigger, so the helper's
            // own events also wait on this chat. Personas.Nero is used by name here. The neurons
            // hidden at time zero stay hidden for the whole dialogue, because the step that shows
            // them again waits for this same chat to finish.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(3f),
                                  new AChat(new Chat[] { new Chat("I must teach you a new macro before we face Stygil.", Personas.Solipso, null),
                                                         new Chat("What, no philosophy lesson first?", Personas.You, null),
                                                         new Chat("Hush! He's trying to teach us a new skill!", Personas.Nero, null),
                                                         new Chat("There's always time in The Subrostrum, but you'll have to excuse me if I'm not in the mood.", Personas.Solipso, null),
                                                         new Chat("Look, if anyone asks, just tell them I said something eccentric.", Personas.Solipso, null),
                                                         new Chat("...", Personas.Solipso, null),
                                                         new Chat("You've seen what Stygil's anchor cannon can do.", Personas.Solipso, null),
                                                         new Chat("If you hold still for even a moment, she will fix her sights on you and no force in the universe can save you.", Personas.Solipso, null),
                                                         new Chat("Right, so then we just won't stop. But what if someone tries to stop us?", Personas.You, null),
                                                         new Chat("Then we must be unstoppable.", Personas.Solipso, null) }) { Name = "intro" }));
            // Runs the moment the lesson ends: the two neurons hidden at time zero are shown
            // again, the "blinkArrive" ability cue plays, and NewScope runs with the host as its
            // target. The Solipso comment below hangs off the same chat but waits 5 seconds, so
            // the cue and NewScope always come before the spoken hint. TriggerDelay is set to 0
            // explicitly here.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("intro"),
                                  new EventAction[]{
                                      new ANeuron(true, "neuron_c", "neuron_e"),
                                      new ACue(SBType.Ability, "blinkArrive"),
                                      new ATGen(ETargets.Host, NewScope, false)}) { TriggerDelay = 0f });
            // An AComment rather than an AChat, and it carries no Name, so nothing waits for it to
            // finish. The closing lesson depends instead on the "fail" and "particlesCleared"
            // events. Its four lines describe the ability just granted through NewScope, and the
            // 5-second delay leaves a short gap after the cue before Solipso speaks.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("intro"),
                                  new AComment(new Chat[] { new Chat("Sever the seams of the fabric that binds you to space...", Personas.Solipso, null),
                                                            new Chat("...and there will be nothing left to hold you.",Personas.Solipso, null),
                                                            new Chat("But be careful.", Personas.Solipso, null),
                                                            new Chat("Once the fabric is torn, the lash of loose strings can cut you.", Personas.Solipso, null) })) { TriggerDelay = 5f});
            // The closing lesson waits for either the "fail" event or "particlesCleared", combined
            // by TSynch over a 1-second window.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TSynch(1f,
                                             new TEventF("fail"),
                                             new TEventF("particlesCleared")),
                                  new AChat(new Chat[] { new Chat("This ability can spring you from a sprung trap and save your life.", Personas.Solipso, null),
                                                         new Chat("Or it could be entirely useless.", Personas.Solipso, null),
                                                         new Chat("Such is the pivot of the scale upon which our choices are weighed.", Personas.Solipso, null) }) { Name="end" }) { TriggerDelay = 0f});
            //End
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("end"),
                                  new ABonusEQ(ETargets.Host, null, EquipmentManager.Cor_BreakMacro.ID, null)));
            #endregion

            #region Stygil
            // The Stygil arena is 2 columns by 16 rows, a tall lane. The alignment is Bottom and
            // the player starts near the bottom edge.
            columns = 2; rows = 16;
            // Level.CreateBounds reads columns = 2 and rows = 16 as set just above. The remaining
            // arguments match Outpost Nine's except Alignment.Bottom, and BGTypeOffset is again
            // set to 1 after construction. Because rows is now 16 and columns 2, any grid-based
            // helper called for this mission sees a lane sixteen rows tall.
            Stygil = new Mission("Stygil",
                                      0,
                                      0,
                                      Level.CreateBounds(columns, rows),
                                      FactionType.Runners,
                                      null,
                                      250f,
                                      true,
                                      false,
                                      false,
                                      null,
                                      true,
                                      Rank2E,
                                      HullSelectType.Free,
                                      null,
                                      null,
                                      null,
                                      false,
                                      false,
                                      Alignment.Bottom,
                                      1f) { BGTypeOffset = 1f};
            // The spawn is 1250-125 = 1125 units above the bottom boundary. Stygil spawns 7500
            // units from the host along x.
            Events.Add(new GEvent(null,
                                  new EventAction[] {
                                      new ASpawnLocalPlayer(new Vector2(750f, Boundaries.Bottom+1250f-125f), FriendlyFaction, 1, 2.00f, 1f, true, null, 0f) }));
            // Added before either template spawn, and all three run at TTime(0f). The host buff
            // reaches the player through ETargets.Host, so it depends on the trigger-less
            // ASpawnLocalPlayer event above having placed the local player. AGen runs
            // RemoveCriteria with no target, as at Outpost Nine and Origins.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TTime(0f),
                               new EventAction[] {
                                   new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                                   new AGen(RemoveCriteria, false) }));
            // The fourth Solipso spawn value is 0.25 here instead of the 1.5 used at Outpost Nine.
            // The other values match.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TTime(0f),
                               new EventAction[] {
                                   new ASpawnTemplateEntity("solipso",
                                                            ETargets.Host,
                                                            new Vector2(0f,250),
                                                             FriendlyFaction,
                                                             true,
                                                             1,
                                                             0.25f,
                                                             1.0f,
                                                             1.0f,
                                                             0.5f,
                                                             0.5f,
                                                             1f,
                                                             1,
                                                             0f,
                                                             0f,
                                                             null,
                                                             HullManager.DH(HullManager.R5_Aozora, "SolipsoFight")),
                                   new APath(FFactions, 0.5f, 0.5f, 1f, true, new Vector2[] { Vector2.Zero }) { AttachTo = ETargets.Host }, }));
            // Appended right after the Solipso spawn event, for the same reason as at Outpost
            // Nine. Unlike Outpost Nine, Stygil's spawn event queues no ATGen with
            // BeginSolipsoCombat. Solipso's behaviour in this duel comes from this helper and from
            // the "solipso" path assigned once the intro chat ends.
            DoSolipsoLogic(Events, new TTime(0f));
            // Stygil's boss setup happens in one event, so she spawns already buffed: HP ×5
            // (S_HPBoost500), half damage taken, and heat and energy power-ups. Her bound
            // abilities include the anchor cannon that the "Brush With Death" bonus watches. Every
            // manned ship stays cinematic-locked until the "intro" chat releases them.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TTime(0f),
                               new EventAction[] {
                                   new ASpawnTemplateEntity("stygil",
                                                            ETargets.Host,
                                                            new Vector2(7500f,125),
                                                            EnemyFaction,
                                                            true,
                                                            1,
                                                            0f,
                                                            1.0f,
                                                            1.0f,
                                                            .5f,
                                                            .5f,
                                                            1f,
                                                            1,
                                                            0f,
                                                            0f,
                                                            null,
                                                            HullManager.DH(HullManager.A5_Hadrian, "Stygil")),
                                   new ABuff(ETargets.Stygil, float.MaxValue, BuffManager.S_HPBoost500, BuffManager.S_DamageRecievedReduction50, BuffManager.S_PowerUpHeat, BuffManager.S_PowerUpEnergy),
                                   new ATGen(ETargets.Stygil, BindStygilAbilities, false),
                                   new ABindAbility(ETargets.Stygil, AbilityManager.L_AnchorCannon),
                                   new ABindAbility(ETargets.Stygil, AbilityManager.Sage_Nova),
                                   new ABindAbility(ETargets.Stygil, AbilityManager.Sage_Wave),
                                   new ABindAbility(ETargets.Stygil, AbilityManager.Sage_Break),
                                   new ABuff(ETargets.Manned, float.MaxValue, BuffManager.State_CinLock), }));
            // Holds the camera on Stygil at a distance of 750+200 = 950 for float.MaxValue
            // seconds. It stays until CameraManager.CameraMoves.Clear runs after the intro.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(2),
                                  new ACameraMove(ETargets.Stygil, float.MaxValue, 1.25f, 750f+200f, 1f, "", true)));
            // "arrive" fires when Stygil enters a rectangle along the y axis that is the full map
            // height by 500 units, around the host. That starts the dialogue 3 seconds later.
            Events.Add(new GEvent("arrive",
                                  0,
                                  1,
                                  new TBRect(ETargets.Host, Vector2.UnitY, Boundaries.Size.Y, 500f, ETargets.Stygil, 1, false, true),
                                  new ABuff(ETargets.Stygil, float.MaxValue, BuffManager.F_MediumIgnoreMass)));
            // Named "intro" like Outpost Nine's opening, but here it is reached only through the
            // "arrive" event, so the whole duel waits until Stygil reaches the host's rectangle.
            // Until then every manned ship stays under State_CinLock and the camera stays on
            // Stygil. The 3-second delay after "arrive" leaves time for the F_MediumIgnoreMass
            // buff applied at arrival to take effect before the dialogue starts.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("arrive"),
                                  new AChat(new Chat[] { new Chat("Solipso, you waited for my arrival?", Personas.Stygil, null),
                                                         new Chat("Did you finally gather the courage to face your thread's liberation?", Personas.Stygil, null),
                                                         new Chat("No. In the name of Courtnelia, Hapty, and all the other lights you've blown out like candles, I'm here to extinguish you.", Personas.Solipso, null),
                                                         new Chat("With all the lives you've just claimed, you dare assume a moral high ground?", Personas.Stygil, null),
                                                         new Chat("The title of Sage is wasted on you.", Personas.Stygil, null),
                                                         new Chat("Both you and I think we're right, Stygil; the difference is that only you think I'm wrong.", Personas.Solipso, null),
                                                         new Chat("I loathe that you force me to kill you in this inhumane manner, but so be it...", Personas.Stygil, null)  }) { Name="intro" }) { TriggerDelay = 3f});
            // Releases control and the camera, and the duel begins. Stygil's path stays attached
            // to the host at +250 y, and Solipso's path is attached to Stygil. Solipso is
            // invulnerable and phased, so the kill belongs to the player.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("intro"),
                                  new EventAction[] {
                                      new ATask("Defeat Stygil."),
                                      new AMusic("extinguisher"),
                                      new ATGen(ETargets.Manned, LocalPlayerScope, false),
                                      new AGen(CameraManager.CameraMoves.Clear, false),
                                      new APriorityAdjust(ETargets.Stygil, 2f, 2f, true),
                                      new APath(EFactions, float.MaxValue, 0.5f, 1f, true, new Vector2[] { new Vector2(0f, 250f) }) { AttachTo = ETargets.Host, Name = "stygil" },
                                      new ASetPath(ETargets.Stygil, "stygil"),
                                      new APath(FFactions, 0.5f, float.MaxValue, 1f, true, new Vector2[] { new Vector2(0f, 250f) }) { AttachTo = ETargets.Stygil, Name = "solipso" },
                                      new ASetPath(ETargets.Solipso, "solipso"),
                                      new ABuff(ETargets.Stygil, float.MaxValue, BuffManager.S_ShieldRegenMultiplier_Minus50, BuffManager.S_ShieldRegenMultiplier_Minus50, BuffManager.S_ManueverHinder50),
                                      new ABuff(ETargets.Solipso, float.MaxValue, BuffManager.E_Invulnerability, BuffManager.State_Phase) }) { TriggerDelay = 0.25f});
            // Every 20 seconds while Stygil lives, three stragglers spawn 5000 units out along x
            // and 1250 along y from the host, capped at 3, in accelerant mode. These "wave" kills
            // count toward the 7-straggler bonus.
            Events.Add(new GEvent(null,
                                  0,
                                  0,
                                  new TSynch(1f, new TKill(ETargets.Stygil, 1, null), new TTime(20f)),
                                  new EventAction[] {
                                      new ASpawnProceduralEntity("wave",
                                                                 ETargets.Host,
                                                                 new Vector2(5000f, 1250f),
                                                                 EnemyFaction,
                                                                 true,
                                                                 1,
                                                                 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 1, 0f, 0f, 3, 3, null,
                                                                 nonSpook) {MaxEntityClamp=3},
                                      new ATGen(ETargets.WaveRecentlySpawned, AccelerantModeAction, false),}));

            // The music stops and DeathAnimation runs the moment Stygil dies. The end chat waits
            // for every CIR to be killed, plus 6 seconds.
            Events.Add(new GEvent(null,
                               0,
                               1,
                               new TKill(ETargets.Stygil, 1, null),
                               new EventAction[] {
                                   new AMusic(),
                                   new AChat(new Chat[] { new Chat("There will be others...", Personas.Stygil, null) }),
                                   new AGen(DeathAnimation, false)
                               }));
            // Stragglers only spawn while the Stygil kill condition has not yet held, so once she
            // is dead no new wave ships appear. The ones still alive must be cleared before "It is
            // done." plays 6 seconds after the CIR condition holds. This one-line chat is named
            // "end", and both AMissionEnd and the random shop for Stygil hang off it.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.CIR, 0, null),
                                  new AChat(new Chat[] { new Chat("It is done.", Personas.Solipso, null) }) { Name = "end" }) { TriggerDelay = 6f });
            // The same failure event as Outpost Nine's. It has no link to Stygil or the
            // stragglers, so it stays armed for the whole mission: losing the host's lives at any
            // point fails the mission 3 seconds later with "K.I.A".
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TLivesDepleted(ETargets.Host, 1, null),
                                  new AMissionFailure("K.I.A", new string[0])) { TriggerDelay = 3f });
            // Closes Stygil 1 second after "It is done." finishes. The AddRandomShop call at the
            // end of this region listens for the same chat end, so the shop and the mission end
            // are queued from the same moment.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("end"),
                                  new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1f });
            // Uses the same Stygil kill condition as the event that stops the music and runs
            // DeathAnimation, so the bonus is granted together with her final line. Each of the
            // three Stygil bonuses pays 1250, so earning all of them gives 3750.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.Stygil, 1, null),
                                  new ABonusPlex(ETargets.Host, "Extinguished", 1250, "Defeat Stygil.")));
            // This TKill takes ETargets.Host as an extra argument, unlike the other kill checks in
            // this method. Each straggler wave brings three ships and the clamp is 3, so seven
            // kills need ships from at least three waves: two waves give only 3 + 3 = 6. With the
            // 20-second repeat, the duel must last long enough for a third wave to appear before
            // this bonus can be earned.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.Wave, 7, ETargets.Host, null),
                                  new ABonusPlex(ETargets.Host, "Pick Off the Stragglers", 1250, "Defeat 7 CIR Navy Stragglers.")));
            // The outer TSynch uses a 1/60-second window, about one frame at 60 Hz. The host
            // within 5000 units of Stygil, the "Anchor" registration and Stygil facing the host
            // must all coincide. Only then is the 3-second survival check armed.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TSynch(1f / 60f,
                                             null,
                                             new TBCircle(5000f, ETargets.Host, ETargets.Stygil, 1, false, true, false),
                                             new TReg("Anchor", 1f),
                                             new TFace(ETargets.Stygil, ETargets.Host, NetMatchStartTime, true)),
                                  new AEvent(new GEvent[] {
                                      new GEvent(null,
                                                 0,
                                                 1,
                                                 new TSynch(1f, new TKill(ETargets.Host, 1, null), new TTime(3f)),
                                                 new ABonusPlex(ETargets.Host, "Brush With Death", 1250, "Be dangerously close to an anchor round when it is fired and survive.")) })));
            // Stygil's shop is tied to its own "end" chat, the one-line "It is done." that follows
            // the CIR clear. It uses the shopEquipment and shopHulls locals read at the top of the
            // method, so its stock is drawn from the same rank sets as Outpost Nine's.
            AddRandomShop(Events, ETargets.Host, new TChatF("end"), shopEquipment, shopHulls);
            #endregion
            #region Origins
            // Origins is a 8×3 FreeLancer mission with Solarian hull selection. The player is
            // forced into the "Trench" Mercury hull instead of choosing one.
            columns = 8; rows = 3;
            // Level.CreateBounds reads columns = 8 and rows = 3. Compared with the Runners
            // missions, the eighth and twelfth arguments are false, the equipment set is Rank1E
            // and the nineteenth argument is true. No BGTypeOffset initializer is set here. The
            // rows value assigned just above is read again by Level.GetGridRect in the setup event
            // below.
            Origins = new Mission("Origins",
                                  0,
                                  0,
                                  Level.CreateBounds(columns, rows),
                                  FactionType.FreeLancers,
                                  null,
                                  250f,
                                  false,
                                  false,
                                  false,
                                  null,
                                  false,
                                  Rank1E,
                                  HullSelectType.Solarian,
                                  null,
                                  null,
                                  null,
                                  false,
                                  true,
                                  Alignment.Center,
                                  1f);
            // Unlike the other player spawns in this method, this passes false where the Runners
            // missions pass true, and supplies HullManager.DH(HullManager.F5_Mercury, "Trench")
            // instead of null as the hull. The position is absolute, 1000 units left of the
            // origin, rather than measured from Boundaries. The facing is 0, the same as Stygil's
            // spawn.
            Events.Add(new GEvent(null,
                  new EventAction[] {
                      new ASpawnLocalPlayer(new Vector2(-1000f, 0f), FriendlyFaction, 1, 2.0f, 1f, false, HullManager.DH(HullManager.F5_Mercury, "Trench"), 0f) }));
            // Confines the player to a 4-wide grid rectangle spanning every row, shifted 750 units
            // right.
            Events.Add(new GEvent(null,
                              0,
                              1,
                               new TTime(0f),
                               new EventAction[] {
                                   new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                                   new AGen(RemoveCriteria, false),
                                   new ABound(Level.GetGridRect(Boundaries,4,4,0,rows).AdjustPosition(new Vector2(750f, 0f)), 0f, 0f)}));
            // Hides the two neurons at the start, as in A Quick Break and The Black Worm. In
            // Origins they are toggled several more times: hidden again when "before" ends, shown
            // when "else" starts the trench memory, and hidden once more 20 seconds after
            // "attacked".
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0f),
                                  new ANeuron(false, "neuron_c", "neuron_e")));
            // Starts the chain of named chats that drives Origins: "first" leads to the surgery
            // image and the "before" chat, "before" leads to "else", and "else" leads to the
            // trench run. Each link waits for the previous chat to finish, so the player reads
            // each question before the memory it introduces is staged. It begins at 2 seconds,
            // with no earlier cinematic lock.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(2f),
                                  new AChat(new Chat[] { new Chat("Sage, my son and I owe you our lives.", Personas.Solipso, null),
                                                         new Chat("Poor payment though it may be, I will share the knowledge for which you sought me out.", Personas.Solipso, null),
                                                         new Chat("The eyes I've spread across this universe see much.", Personas.Solipso, null),
                                                         new Chat("You wish to know about yourself? Even if you might not like what you'll hear?", Personas.Solipso, null),
                                                         new Chat("... Yes.", Personas.You, null),
                                                         new Chat("What is the first thing you can remember?", Personas.Solipso, null) }) { Name = "first" }));
            // The three ACCue loops (heartbeat, explosions, alarm) run indefinitely under
            // float.MaxValue splines. AudioManager.StopAllControlCues in the "before" step is what
            // ends them.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("first"),
                                  new EventAction[] {
                                      new AImage("initialSurgery", 1f, 1f, Alignment.Center),
                                      new AGen(OriginsSurgeryAction, false),
                                      new ACCue("heart", new PD_Spline(0f, 0.75f, 2f, float.MaxValue, 0f, null, null, false), "heartbeat", SBType.UI, 0f, true),
                                      new ACCue("explosions", new PD_Spline(0f, 0.375f, 2f, float.MaxValue, 0f, null, null, false), "introBaseExplosions", SBType.UI, 0f, true),
                                      new ACCue("alarm", new PD_Spline(0f, 0.5f, 2f, float.MaxValue, 0f, null, null, false), "alarmBase", SBType.UI, 0f, true),
                                      new AChat(new Chat[] { new Chat("I remember waking up to alarms in an old star base in The Litter Glitter Galaxy.", Personas.You, null),
                                                             new Chat("And before that?", Personas.Solipso, null) }) { Name = "before" } }));
            // Runs when the "before" chat, started together with the surgery image, has finished.
            // The three looping cues therefore play only while those two lines are on screen.
            // StopAllControlCues comes first in the array, before the neurons are hidden and
            // OriginsBeforeAction runs, and the new chat named "else" is started last.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("before"),
                                  new EventAction[] {
                                      new AGen(AudioManager.StopAllControlCues, false),
                                      new ANeuron(false, "neuron_c", "neuron_e"),
                                      new AGen(OriginsBeforeAction, false),
                                      new AChat(new Chat[] { new Chat("Only dreams and fragmented images...", Personas.You, null),
                                                             new Chat("Your memories weren't lost.", Personas.Solipso, null),
                                                             new Chat("You never had them. You were born on that station, or rather created.", Personas.Solipso, null),
                                                             new Chat("What else do you remember?", Personas.Solipso, null) }) { Name = "else" } }));
            // The trench starts 2500 units in from the left edge and runs half the map width plus
            // 2500 along +x. The host is invulnerable throughout the memory.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("else"),
                                  new EventAction[] {
                                      new AMusic("stareater"),
                                      new AGen(OriginsTrenchAction, false),
                                      new ATGen(ETargets.Host, OriginsTrenchHostAction, false),
                                      new ATGen(ETargets.Host, OriginsTrenchHostSetup, false),
                                      new ANeuron(true, "neuron_c", "neuron_e"),
                                      new ABuff(ETargets.Host, float.MaxValue, BuffManager.E_Invulnerability, BuffManager.S_PowerUpEnergy, BuffManager.S_PowerUpHeat),
                                      new ACreateTrenchRun(new Vector2(Boundaries.Left + 2500f, 0f), Vector2.UnitX, Boundaries.Size.X * 0.5f + 2500f, 0f, 5f, 4.5f, FactionType.Runners),
                                      new ABuff(ETargets.TrenchPiece, float.MaxValue, BuffManager.State_CinLock),
                                      new ABuff(ETargets.TrenchStart, float.MaxValue, BuffManager.State_CinLock) }));
            // An unnamed AComment three seconds after the trench is created, so it narrates the
            // run while the player is already moving. Nothing waits for it, and it does not gate
            // the pursuers, which depend only on the host's distance from the trench pieces.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("else"),
                                  new AComment(new Chat[] { new Chat("I remember escaping through the trench...", Personas.You, null) })) { TriggerDelay = 3f });
            // Pursuers spawn only after the host is more than 2750 units from every trench piece,
            // that is, once it has left the trench. They spawn 2500 units ahead.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("else"),
                                  new AEvent(new GEvent[] {
                                      new GEvent(null,
                                                 0,
                                                 1,
                                                 new TInverse(new TBCircle(2750f, ETargets.TrenchPiece, ETargets.Host, 1, false, true, false)),
                                                 new EventAction[] {
                                                     new ASpawnProceduralEntity("wave", ETargets.Host, new Vector2(2500f, 0f), EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1f, 2, 750f, MathHelper.PiOver2, 2, 2, null, nonSpook),
                                                     new ATGen(ETargets.Wave, OriginsWaveAction, false) }) })));
            // "attacked" fires either when a wave ship comes within 750 units or when it damages
            // the host. Its pack runs the comment, and two follow-ups hang off it: one after 18 s
            // and the ending after 20 s.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TSpawnEvent("wave", 1, null),
                                  new AEvent(new GEvent[] {
                                      new GEvent("attacked",
                                                 1,
                                                 1,
                                                 new APack(new EventAction[] {
                                                     new AGen(OriginsAttackedAction, false),
                                                     new AComment(new Chat[] { new Chat("...and there were ships after me, runners I think.", Personas.You, null),
                                                                               new Chat("Valoraphs, a particularly religious sect.", Personas.Solipso, null),
                                                                               new Chat("Why were they after me?", Personas.You, null),
                                                                               new Chat("Because of what you are, a combination of Valoraph and Solarian, taking the strongest traits from each race.", Personas.Solipso, null) }) }),
                                                 new TBCircle(750f, ETargets.Host, ETargets.Wave, 1, false, true, false),
                                                 new TDamage(ETargets.Host, ETargets.Wave, null, 1f, true)) })));
            // Shares the "attacked" trigger with the ending event below, so both are measured from
            // the same moment. If "attacked" fires at time t, this runs at t + 18 and the ending
            // at t + 20. Changing either delay can reverse the order of the two scene changes.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("attacked"),
                                  new AGen(OriginsAttackedDelayedAction, false)) { TriggerDelay = 18f });
            // OriginsClearAllAction runs on ETargets.All before the closing chat. The 2-second gap
            // from the 18-second event keeps the two scene changes in order.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("attacked"),
                                  new EventAction[] {
                                      new AMusic(),
                                      new AGen(OriginsEndAction, false),
                                      new ATGen(ETargets.All, OriginsClearAllAction, false),
                                      new ANeuron(false, "neuron_c", "neuron_e"),
                                      new AChat(new Chat[] { new Chat("I know what I am. I want to know why I was created.", Personas.You, null),
                                                             new Chat("That's the most difficult question, isn't it?", Personas.Solipso, null),
                                                             new Chat("Ironic that by adding another layer of complexity, your answer has been made simpler.", Personas.Solipso, null),
                                                             new Chat("Then you know why?", Personas.You, null),
                                                             new Chat("I have a theory...", Personas.Solipso, null),
                                                             new Chat("I believe your kind are someone's effort to unite the Solarian and Valoraphim races...", Personas.Solipso, null),
                                                             new Chat("... to bind us into a single fist that will stand firm against the sway of our Sophian masters.", Personas.Solipso, null),
                                                             new Chat("My kind? You mean I'm not alone?", Personas.You, null),
                                                             new Chat("No. Your kin number in the tens of thousands, all appearing at the same time and of roughly the same age across the universe.", Personas.Solipso, null),
                                                             new Chat("Though many possess the knowledge, only the CIR has the resources to launch such a project on a universal scale.", Personas.Solipso, null),
                                                             new Chat("But most \"Valarians,\" as I've come to call your kind, have fought them at every turn.", Personas.Solipso, null),
                                                             new Chat("The CIR should despise everything you represent.", Personas.Solipso, null),
                                                             new Chat("Before this, the CIR hadn't really bothered me much. And believe me, I'd given them reason.", Personas.You, null),
                                                             new Chat("Interesting...", Personas.Solipso, null),
                                                             new Chat("...", Personas.Solipso, null),
                                                             new Chat("I deeply regret leaving you so thoroughly uncompensated, but this is all I know, and I long to hold my son in my arms for the first time.", Personas.Solipso, null),
                                                             new Chat("Take this Gemini communicator; if I learn anything more about your origins along my travels, I will contact you.", Personas.Solipso, null),
                                                             new Chat("Farewell Sage.", Personas.Solipso, null),
                                                             new Chat("Whoa, are you just gonna let him go?", null, null),
                                                             new Chat("I can't stop him from seeing his kid.", Personas.You, null),
                                                             new Chat("Yeah, but don't you remember how hard it was to find him?", null, null),
                                                             new Chat("Couldn't he at least teach us another macro or something? Ask him!", null, null),
                                                             new Chat("Solipso! Wait!", Personas.You, null),
                                                             new Chat("Yes?", Personas.Solipso, null),
                                                             new Chat("Could you perhaps teach me another macro before we part ways?", Personas.You, null),
                                                             new Chat("Another macro? Hmm, yes. Yes, I believe I can.", Personas.Solipso, null),
                                                             new Chat("At least I will try. There is an ability I've tried passing on to many Sages, but none of them could master it -- not even Mavenbolt.", Personas.Solipso, null) }) { Name = "end" } }) { TriggerDelay = 20f });
            // The two generic actions on "end" are the last steps of Origins in this method.
            // OriginsEndChatAction runs the moment the long closing chat is dismissed, and
            // OriginsEndChatDelayedAction follows 2 seconds later. Because both share one trigger
            // and differ only in TriggerDelay, they always run in that order.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("end"),
                                  new AGen(OriginsEndChatAction, false)));
            // Two seconds after "end", the same offset the ending keeps from the 18-second
            // attacked step.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("end"),
                                  new AGen(OriginsEndChatDelayedAction, false)) { TriggerDelay = 2f });
            #endregion
            #region The Black Worm
            // The Black Worm is a lights-out puzzle built by a helper. Its "win" event is raised
            // by that helper, and every hint below reads it.
            TheBlackWorm = CreateRostrumLightsOutMission("The Black Worm", 5, false, 1e+08f, false);
            // At time zero the neurons are hidden and the host is locked for 4 seconds. The intro
            // chat starts at 3 seconds, so the lock still covers its first second and then lapses
            // while the dialogue runs. The neurons stay hidden until that chat ends.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0f),
                                  new EventAction[] {
                                      new ANeuron(false, "neuron_c", "neuron_e"),
                                      new ABuff(ETargets.Host, 4f, BuffManager.State_CinLock) }));
            // Called with no track name, the form this method also uses when Stygil dies, when
            // Origins ends and when "watching" ends. Here it runs one second in, before the intro
            // dialogue.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(1f),
                                  new AMusic()));
            // A thirteen-line dialogue named "intro". When it finishes, the neurons are shown
            // again, music starts, and the "proverb" comment is scheduled 3 seconds later. The
            // helper that built this mission supplies the puzzle itself, so the puzzle may be
            // under way while these lines play.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(3f),
                                  new AChat(new Chat[] { new Chat("Do you know how I acquired my corona?", Personas.Solipso, null),
                                                         new Chat("Hapty told me the story.", Personas.You, null),
                                                         new Chat("Well, there's one part he didn't tell you. I know because I've never told anyone.", Personas.Solipso, null),
                                                         new Chat("The Extinguisher... he didn't die of wanderlust. He died from threadburn.", Personas.Solipso, null),
                                                         new Chat("As he approached, I saw a cable of ethereal energy pour into his cockpit from the distant stars.", Personas.Solipso, null),
                                                         new Chat("Somewhere out in the dark of space, exists a being that can project and manipulate thread at will.", Personas.Solipso, null),
                                                         new Chat("I don't know why this puppet master deemed that I should be the first farworld Sage, but I spent several Subrostral centuries, meditating in cowardice, trying to find a way to hide from his strings, should he ever change his mind.", Personas.Solipso, null),
                                                         new Chat("When it was done, only a few seconds had passed, but I'd been estranged to this world. It took me nearly a year to re-associate myself with my own body.", Personas.Solipso, null),
                                                         new Chat("But my labor had born fruits: a macro I call \"The Black Worm.\"", Personas.Solipso, null),
                                                         new Chat("It is the art of hiding thread with thread...", Personas.Solipso, null),
                                                         new Chat("Is that even possible?", Personas.You, null),
                                                         new Chat("You're a Sage, only your limitations are limited.", Personas.Solipso, null),
                                                         new Chat("I will teach you how to make the splendor of your light too brilliant to see.", Personas.Solipso, null) }) { Name = "intro" }));
            // Two AMusic actions fire in one step.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("intro"),
                                  new EventAction[] {
                                      new ANeuron(true, "neuron_c", "neuron_e"),
                                      new AMusic("nightOrDay"),
                                      new AMusic("subrostrum") }));
            // Here the GEvent itself is named "proverb" and its AComment has no Name. The next
            // hint therefore reaches it through TEventF on the event name rather than TChatF on a
            // chat name. Renaming this event without updating that listener would leave the whole
            // hint chain unarmed.
            Events.Add(new GEvent("proverb",
                                  0,
                                  1,
                                  new TChatF("intro"),
                                  new AComment(new Chat[] { new Chat("To put out a star, you don't blow on the surface.", Personas.Solipso, null),
                                                            new Chat("You must steady its roiling core.", Personas.Solipso, null),
                                                            new Chat("To truly change anything, you must change its roots.", Personas.Solipso, null) })) { TriggerDelay = 3f });
            // Each hint chat is armed by the one before it, and every hint is dropped once "win"
            // occurs. "top" comes 60 s after "goal". "bottom" and "result" come 2 s after their
            // checks pass.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("proverb"),
                                  new AChat(new Chat[] { new Chat("I appreciate the proverbs, but maybe hints or tips would be more helpful.", Personas.You, null),
                                                         new Chat("Those were hints! But I'll be as clear as I can.", Personas.Solipso, null),
                                                         new Chat("The goal is to extinguish all the lights.", Personas.Solipso, null) }) { Name = "goal" }) { TriggerDelay = 20f });
            // TSynch combines the "win" event with the "goal" chat. The three later hints use the
            // same shape with TTime(2f) in place of the chat. The 60-second delay means that if
            // "goal" finishes at time t, this hint waits until t + 60. It is named "top", and that
            // name arms the "bottom" check below.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TSynch(1f, new TEventF("win"), new TChatF("goal")),
                                  new AChat(new Chat[] { new Chat("Start with the top row and extinguish each light by activating the node directly beneath it.", Personas.Solipso, null),
                                                         new Chat("Continue in this manner until you have isolated the lights on the lowest row.", Personas.Solipso, null) }) { Name = "top" }) { TriggerDelay = 60f });
            // "bottom" fires once BlackWormBottomCheck no longer holds for any non-bottom object.
            // That is the state the "top" hint describes: only bottom-row lights remain.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("top"),
                                  new AEvent(new GEvent[] {
                                      new GEvent("bottom",
                                                 0,
                                                 1,
                                                 new TInverse(new TTGen(ETargets.NonBottomObject, BlackWormBottomCheck, 1, false, null)),
                                                 new EventAction[0]) })));
            // A two-stage step. The event named "bottom" arms this nested event, which waits a
            // further 2 seconds and then plays a chat also named "bottom". The listener after it
            // uses TChatF("bottom") to react to that chat, while this one uses TEventF("bottom")
            // for the event, so both names must stay in step.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("bottom"),
                                  new AEvent(new GEvent[] {
                                      new GEvent(null,
                                                 0,
                                                 1,
                                                 new TSynch(1f, new TEventF("win"), new TTime(2f)),
                                                 new AChat(new Chat[] { new Chat("Only by activating a node on the top row can you affect change on the bottom.", Personas.Solipso, null) }) { Name = "bottom" }) })));
            // "result" waits for a top-row node to carry RostrumLightsClicked. That matches the
            // hint that only the top row affects the bottom.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("bottom"),
                                  new AEvent(new GEvent[] {
                                      new GEvent("result",
                                                 0,
                                                 1,
                                                 new TBuff(null, ETargets.TopObject, 1, true, true, BuffManager.RostrumLightsClicked),
                                                 new EventAction[0]) })));
            // Same two-stage shape as the "bottom" hint. The event named "result" arms this nested
            // event, which after 2 more seconds plays a chat also named "result". That chat's end
            // is what arms the "patterns" check.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("result"),
                                  new AEvent(new GEvent[] {
                                      new GEvent(null,
                                                 0,
                                                 1,
                                                 new TSynch(1f, new TEventF("win"), new TTime(2f)),
                                                 new AChat(new Chat[] { new Chat("If you isolate the bottom lights again, you will find a different result.", Personas.Solipso, null) }) { Name = "result" }) })));
            // Armed only after the "result" chat ends. "patterns" fires once BlackWormPatternCheck
            // no longer holds for any NonBottomObject. This is the same inverted generic test used
            // for "bottom", with a different check method and the same empty action array.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("result"),
                                  new AEvent(new GEvent[] {
                                      new GEvent("patterns",
                                                 0,
                                                 1,
                                                 new TInverse(new TTGen(ETargets.NonBottomObject, BlackWormPatternCheck, 1, false, null)),
                                                 new EventAction[0]) })));
            // The last hint in the chain. Its chat has no Name, so nothing follows from it. It is
            // again combined with "win" through TSynch and a 2-second timer, like the "bottom" and
            // "result" hints.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("patterns"),
                                  new AEvent(new GEvent[] {
                                      new GEvent(null,
                                                 0,
                                                 1,
                                                 new TSynch(1f, new TEventF("win"), new TTime(2f)),
                                                 new AChat(new Chat[] { new Chat("These simple patterns of mathematics, kept just beyond our immediate recognition, are The Way.", Personas.Solipso, null) })) })));
            // Two different chats both carry the name "endIntro": this praise after "win", and the
            // consolation at 240 s. Whichever finishes first leads into the shared "end" chat.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("win"),
                                  new AChat(new Chat[] { new Chat("You... you did it.", Personas.Solipso, null),
                                                         new Chat("I'm amazed, Sage. You are the first of my pupils to master The Black Worm.", Personas.Solipso, null),
                                                         new Chat("And now, far from having balanced our check, I must further indebt myself to your generosity.", Personas.Solipso, null) }) { Name = "endIntro" }) { TriggerDelay = 4f });
            // Its trigger is a plain TTime, so it does not depend on "win" at all. Worked case: a
            // solve at 100 s starts the praise "endIntro" at about 104 s, and this consolation
            // still has its own 240-second trigger. The "end" listener below reacts to whichever
            // chat named "endIntro" finishes first.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(240f),
                                  new AChat(new Chat[] { new Chat("You show much promise, Sage.", Personas.Solipso, null),
                                                         new Chat("I believe you can master The Black Worm with time, which would make you the first of my pupils to do so.", Personas.Solipso, null),
                                                         new Chat("In that event, I regret that I must further indebt myself to your generosity.", Personas.Solipso, null) }) { Name = "endIntro" }));
            // Shared ending for both routes, named "end" so that AMissionEnd below can follow it
            // by 1 second. It plays without a delay as soon as either "endIntro" chat closes. Its
            // lines are the same whether the puzzle was solved or the timer ran out.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("endIntro"),
                                  new AChat(new Chat[] { new Chat("If I should pass, you would be the only carrier of this technique.", Personas.Solipso, null),
                                                         new Chat("Someday, a member of my family... maybe not my son, maybe not his child, perhaps not even bearing my name... will seek you out for this macro.", Personas.Solipso, null),
                                                         new Chat("I only ask that you try your best to teach him or her.", Personas.Solipso, null),
                                                         new Chat("I won't rest until I've mastered it and taught them.", Personas.You, null),
                                                         new Chat("Thank you, Sage. I vow to repay your kindness at any cost before my thread rejoins The Pool.", Personas.Solipso, null) }) { Name = "end" }));
            // Closes The Black Worm 1 second after the shared "end" chat, with the same arguments
            // as the other mission ends here. The macro reward is a separate event, so the mission
            // end does not depend on it.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("end"),
                                  new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1f });
            // The macro reward is granted only on "win". Ending by the 240-second path gives no
            // equipment.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("win"),
                                  new ABonusEQ(ETargets.Host, null, EquipmentManager.Cor_BlackSnake.ID, null)));
            #endregion
            #region A Sudden Tug
            // The last assignment of columns and rows in this method, so they keep the values 2
            // and 2 after the method returns. Level.CreateBounds below reads them for the smallest
            // arena built here.
            columns = 2; rows = 2;
            // A Sudden Tug is a 2×2 Runners cutscene with Bottom alignment. The host is locked for
            // its whole length and has S_DamageDealtEnhance9999.
            ASuddenTug = new Mission("A Sudden Tug",
                                     0,
                                     0,
                                     Level.CreateBounds(columns, rows),
                                     FactionType.Runners,
                                     null,
                                     250f,
                                     false,
                                     false,
                                     false,
                                     null,
                                     false,
                                     Rank2E,
                                     HullSelectType.Free,
                                     null,
                                     null,
                                     null,
                                     false,
                                     true,
                                     Alignment.Bottom,
                                     1f) { BGTypeOffset = 1f };
            // The host spawns 125 units left of the origin, facing MathHelper.Pi, half a turn from
            // the +x direction that the rotate buff applied after "intro" sets. Solipso is placed
            // 250 units along +x from the host, so with this spawn he stands at x = -125 + 250 =
            // 125. This call passes 0f where the other player spawns pass 2.00f.
            Events.Add(new GEvent(null,
                                  new EventAction[] {
                                      new ASpawnLocalPlayer(new Vector2(-125f, 0f), FriendlyFaction, 1, 0f, 1f, true, null, MathHelper.Pi) }));
            // Neither buff has a timeout. In this block, the host's release comes from ReleaseHost
            // when "watching" ends. SuddenTugSetup runs in the same step, at time zero.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0f),
                                  new EventAction[] {
                                      new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock, BuffManager.S_DamageDealtEnhance9999),
                                      new AGen(SuddenTugSetup, false) }));
            // Solipso runs EntityManager.AI_Dummy and is stopped, has 4× mass and is
            // cinematic-locked. He stays where he spawned, 250 units along +x from the host.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(0f),
                                  new EventAction[] {
                                      new ACameraMove(null, float.MaxValue, MathUtil.Epsilon, 500f, MathUtil.Epsilon, "", true),
                                      new ASpawnTemplateEntity("solipso",
                                                               ETargets.Host,
                                                               new Vector2(250f, 0f),
                                                               FriendlyFaction,
                                                               true,
                                                               1,
                                                               0f,
                                                               1.0f,
                                                               0f,
                                                               0.5f,
                                                               0.5f,
                                                               1f,
                                                               1,
                                                               0f,
                                                               0f,
                                                               EntityManager.AI_Dummy,
                                                               HullManager.DH(HullManager.R5_Aozora, "Tuned: Balance")),
                                      new ATGen(ETargets.Solipso, BeginSolipsoCombat, false),
                                      new ABuff(ETargets.Solipso, float.MaxValue, BuffManager.F_FullStop, BuffManager.S_MultiplyMass4, BuffManager.State_CinLock), }));
            // At 3 seconds the "valk" track starts together with the intro chat. Its lines pass
            // scene callbacks as their third argument, PostProcessManager.PlayValoraphimAutex and
            // the SigilScene_ methods, where other chats pass null. The chat's Name "intro" starts
            // the host's forced turn and Solipso's quarter-second comment.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TTime(3f),
                                  new EventAction[] {
                                      new AMusic("valk"),
                                      new AChat(new Chat[] { new Chat("So that is how he hides his thread. So simple once you see it done.", Personas.AVoice, PostProcessManager.PlayValoraphimAutex),
                                                             new Chat("Executing Valkarian Protocol.", null, SigilScene_TetherStrike),
                                                             new Chat("Nero? Nero, what's going on? I can't move my arm!", Personas.You, SigilScene_ArmLock),
                                                             new Chat("Nero?!", Personas.You, SigilScene_NeroCall) }) {Name="intro"}}));
            // The host is turned toward +x, where Solipso stands. The "fire" step waits for the
            // host to face him before binding and firing the Rainbow Gun.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("intro"),
                                  new EventAction[] {
                                      new ATGen(ETargets.Host, TetherStrikeHost, false),
                                      new ABuff(ETargets.Host, float.MaxValue, BuffManager.Gen_RotateToDirectionMed) { Direction = new HalfVector2(Vector2.UnitX) } }));
            // Runs a quarter second after "intro" ends, together with the start of the host's
            // turn. It has no Name, so nothing waits for it.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("intro"),
                                  new AComment(new Chat[] { new Chat("It's found me...", Personas.Solipso, null) })) { TriggerDelay = 0.25f });
            // Named "fire" so that SolipsoStruck can follow it. Its trigger is the facing check,
            // not a chat. The time between the end of "intro" and the shot therefore depends on
            // how long Gen_RotateToDirectionMed takes to bring the host round from MathHelper.Pi.
            // ABindAbility is listed before FireRainbowGun in the action array.
            Events.Add(new GEvent("fire",
                                  0,
                                  1,
                                  new TFace(ETargets.Host, ETargets.Solipso, 3f, true),
                                  new EventAction[] {
                                      new ABindAbility(ETargets.Host, AbilityManager.Rainbow_Gun),
                                      new ATGen(ETargets.Host, FireRainbowGun, false) }));
            // SolipsoStruck follows the shot by 0.25 s. His death then drives both the comment
            // and, 6 s later, the "watching" chat.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TEventF("fire"),
                                  new ATGen(ETargets.Solipso, SolipsoStruck, false)) { TriggerDelay = 0.25f });
            // Delayed by MissionFadeInTime.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.Solipso, 1, null),
                                  new AComment(new Chat[] { new Chat("Solipso! I couldn't...", Personas.You, null) })) { TriggerDelay = MissionFadeInTime });
            // Shares the Solipso kill trigger with the comment above but waits 6 seconds. Its Name
            // "watching" releases the host, clears the music and starts the "trust" chain. Only
            // its first line carries a scene callback, SigilScene_ProtocolEnd.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TKill(ETargets.Solipso, 1, null),
                                  new AChat(new Chat[] { new Chat("Valkarian Protocol Terminated.", null, SigilScene_ProtocolEnd),
                                                         new Chat("Don't be sad, child; today you've discovered your purpose.", Personas.AVoice, null),
                                                         new Chat("Who are you?!", Personas.You, null),
                                                         new Chat("God.", Personas.AVoice, null),
                                                         new Chat("If you define God as your creator.", Personas.AVoice, null),
                                                         new Chat("The hell you are. What's your name?", Personas.You, null),
                                                         new Chat("For over a millennium, I have been called Valkaros, and you are my child. Don't you wish to know me?", Personas.Valkaros, null),
                                                         new Chat("Know you? Yeah. I'm coming for you.", Personas.You, null),
                                                         new Chat("And when I find you, I'm going to kill you.", Personas.You, null),
                                                         new Chat("Kill me?! I would enjoy immensely seeing you try.", Personas.Valkaros, null),
                                                         new Chat("I'm in the Bastion of the Second Ring and will remain here until we meet or your death makes it impossible.", Personas.Valkaros, null),
                                                         new Chat("But don't expect it to be easy...", Personas.Valkaros, null),
                                                         new Chat("There comes a point in every child's life when they must learn to fend for themselves.", Personas.Valkaros, null),
                                                         new Chat("That time has come for you.", Personas.Valkaros, null),
                                                         new Chat("I'm cutting you off.", Personas.Valkaros, null),
                                                         new Chat("The Consortium will fight you at every drop and Clipway.", Personas.Valkaros, null),
                                                         new Chat("And I will be watching...", Personas.Valkaros, null) }) { Name = "watching" }) { TriggerDelay = 6f });
            // The host is released and the music cleared as soon as "watching" ends. New music
            // starts 4 s later with Nero's apology.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("watching"),
                                  new EventAction[] {
                                      new AMusic(),
                                      new ATGen(ETargets.Host, ReleaseHost, false) }));
            // Four seconds after "watching" ends. The other listener on that chat has already run
            // AMusic() at that moment, so the previous track is cleared before "oort" starts.
            // Worked timing: if "watching" ends at t, the music stops at t, "oort" and this chat
            // start at t + 4, and the closing "end" chat waits 8 seconds after "trust" finishes.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("watching"),
                                  new EventAction[] {
                                      new AMusic("oort"),
                                      new AChat(new Chat[] { new Chat("I'm so sorry...", null, null),
                                                             new Chat("Really, I don't have the programming to express it.", null, null),
                                                             new Chat("I had no access to that memory module... Didn't even know it existed.", null, null),
                                                             new Chat("I know you'll never trust me again...", null, null) }) { Name = "trust" } }) { TriggerDelay = 4f });
            // Starts 8 seconds after "trust" ends and is named "end", the name AMissionEnd below
            // waits for. Like the "trust" chat, it mixes Personas.You lines with lines that have a
            // null persona.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("trust"),
                                  new AChat(new Chat[] { new Chat("Nero, you're the only friend I have in this universe.", Personas.You, null),
                                                         new Chat("Besides, as long as Valkaros lives, I can't even trust myself.", Personas.You, null),
                                                         new Chat("So you're not gonna get me scooped?", null, null),
                                                         new Chat("You're a part of me. I couldn't cut you out any more than I could lop off my own head.", Personas.You, null),
                                                         new Chat("( Q ___ Q )", null, null),
                                                         new Chat("Right. Let's go kill us a \"god.\"", null, null) }) { Name = "end" }) { TriggerDelay = 8f });
            // Closes A Sudden Tug 3 seconds after the final "end" chat, two seconds longer than
            // the 1-second delay used by the other mission ends in this method.
            Events.Add(new GEvent(null,
                                  0,
                                  1,
                                  new TChatF("end"),
                                  new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 3f });
            #endregion

        }
    }
}
