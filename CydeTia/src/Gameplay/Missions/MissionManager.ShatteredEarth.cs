/*
 * Builds the six missions of one chapter in order: Dolucre Street, Getting Made, Supply and
 * Demanding, Sending a Message, Javagabone's Response and Javagabone Must Die. Each block sets the
 * shared columns and rows, builds a Mission from bounds derived from them, and then appends
 * GEvents to Events. Each GEvent pairs triggers with actions. Later events are chained to earlier
 * ones by matching the string names given to chats, camera moves and events. Most blocks end with
 * a chat named "end" that drives both AMissionEnd and the shop. The blocks must run in this order,
 * because tinaPosition is assigned in the first block and read in the fourth and fifth.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Actions.Spawn.SuperEntity;
using CydeTia.Gameplay.EventSystem.Spawns;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.GUI.DialogueSystem;
using CydeTia.Util;
using CydeTia.Util.DataStructures;


namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Nothing here plays gameplay directly. Each block only records GEvents, which act later
        /// during play once their triggers are met. The order of the blocks still matters because
        /// columns, rows and tinaPosition are plain locals and fields shared across them.
        /// </summary>
        public static void InitShatteredEarth()
        {
            // One equipment rule and one hull rule feed the end-of-mission shop of all six
            // missions. Changing them changes every shop in this chapter.
            InstanceBool<Equipment> shopEquipRule = Rank4E;
            // Both shop rules are delegates built from method groups, so no ranking check runs
            // here. AddRandomShop gets these same two delegate instances at the end of every
            // block.
            InstanceBool<Hull> shopHullRule = Rank5H;
            // Set once for the whole chapter before any mission is built. None of the six blocks
            // changes it afterwards.
            CurrentMissionNodeName = "Milky Way - R5";
            // Set inside the Dolucre Street block and read again by Sending a Message and
            // Javagabone's Response. The Dolucre Street block must run first, or the later spawn
            // and arrival circle use an unassigned position.
            Vector2 tinaPosition;

            #region Dolucre Street
            // columns and rows are shared fields that each mission block overwrites. They must be
            // set before Level.CreateBounds and every grid helper below that reads them.
            columns = 17;
            // This gives a 17 by 4 grid. GetGridRect(Boundaries, 0, 5, 0, rows) in the start event
            // takes its row span from this value, so the opening bound covers every row.
            rows = 4;
            {
                // This is the loadout rule for the mission itself, separate from shopEquipRule.
                // Here it is Rank2E while the shop uses Rank4E.
                InstanceBool<Equipment> eqRule =
                    Rank2E;
                // Free hull selection. This block passes null where Javagabone's Response passes
                // its ruleHull, so hull choice is not filtered here.
                HullSelectType hullSelectType = HullSelectType.Free;
                // Boundaries, which every event below reads, is built from CreateBounds(columns,
                // rows) here. The Events.Add calls and Boundaries reads that follow rely on the
                // state in effect after this constructor, so none of them may move above it.
                DolucreStreet = new Mission("Dolucre Street", 0, 0, Level.CreateBounds(columns, rows), FactionType.CIR, null, 250f, true, false, false, null, true, eqRule,
                    hullSelectType, null, null, null);
                // Spawns 250 units left of the map edge. The opening ABound keeps the player
                // within grid columns 0 to 5 until the "mission" chat.
                Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250, 0), FriendlyFaction, 1, 2f, 1f, true, null, 0f)));
                // At TTime(0) the host gets the chapter buff for float.MaxValue, meaning the whole
                // mission, and a 3 second State_CinLock. StygilModelSetup runs once, and the
                // player is held inside grid columns 0 to 5.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff), new ABuff(ETargets.Host, 3, BuffManager.State_CinLock),
                    new AGen(StygilModelSetup, false), new ABound(Level.GetGridRect(Boundaries, 0, 5, 0, rows), 0, 0)));

                #region Spawn Dolucre
                // Adds the Dolucre setup events at TTime(0), using this block's 17 by 4 grid. The
                // same helper is called again in Sending a Message with 10 as the last argument,
                // and in Javagabone's Response with 2f as here.
                CreateDolucre(Events, new TTime(0), columns, rows, 1.75f, 2f);
                #endregion

                #region Intro Chat
                // Starts at 3 seconds, when the 3 second State_CinLock from the start event runs
                // out. Its Name "intro" is what the following TChatF waits for.
                Events.Add(new GEvent(null, 0, 1, new TTime(3),
                    new AMusic("nightOrDay"),
                    new AChat(
                    new Chat("Ah, the city of Mammon, where even a man without a corona in his head can turn his plex into nearly anything he can imagine."),
                    new Chat("I was designed here you know."),
                    new Chat("The materials that were used to build my prototypes were harvested from these rocks which once made up the mountains and islands of Earth."),
                    new Chat("I didn't know you were an earthling.", Personas.You),
                    new Chat("Well, not entirely. I was constructed in a factory on Veredos near the universal core."),
                    new Chat("You were built by Sophians?", Personas.You),
                    new Chat("Construction is automated, but I suppose the supervising technician was Sophian."),
                    new Chat("Hmm...", Personas.You),
                    new Chat("Oh what, you disapprove? You don't see me questioning your construction!"),
                    new Chat("Fair enough.", Personas.You))
                    { Name = "intro" }));
                #endregion

                #region Direct to Level
                // When the intro chat ends, the task is set and a nested GEvent named "dolucre" is
                // added. Because that event only exists from this point on, its arrival circle of
                // radius 300 at Left + 12500 cannot fire during the intro. It also waits on
                // "head", so its "mission" chat plays only after the Nyrceff scene.
                Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                    new ATask("Head to Dolucre Street."),
                    new AEvent(new GEvent("dolucre", 0, 1, new AChat(
                        new Chat("This is Dolucre Street. Let's try not to get sidetracked with all these shops. We're on a mission!"))
                        { Name = "mission" }, new TEventF("head"),
                        new TBCircle(300, new Vector2(Boundaries.Left + 12500, 0), ETargets.Host, 1, true, true, false)))));
                #endregion

                #region Ambush
                // TSynch here fires only if an asteroid dies before the ambush event. Once the
                // ambush starts, the Texas remark is dropped.
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TEventF("ambush"), new TKill(ETargets.Asteroid, 1)),
                    new AComment(
                    new Chat("There goes a piece of Texas."),
                    new Chat("What's Texas?", Personas.You),
                    new Chat("About 3.4 million asteroids."))) { TriggerDelay = 3 });
                // The ambush strip is centred on the same x (Left + 12500) as the Dolucre arrival
                // circle, so the player must cross it on the way there.
                Events.Add(new GEvent("ambush", 0, 1, new TBRect(new Vector2(Boundaries.Left + 12500, 0), Vector2.UnitY, Boundaries.Size.Y * 2,
                    3750, ETargets.Host, 1, false, true),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Medium),
                    new ASpawnProceduralEntity("wave", ETargets.Host, new Vector2(750, 0), EnemyFaction, false, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 3, 100, 0, 3, 3, null),
                    new ASpawnProceduralEntity("wave", ETargets.Host, new Vector2(0, 0), EnemyFaction, false, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 2, 100, MathHelper.PiOver2, 3, 3, null),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>(PhrankName), false),
                    new ABuff(ETargets.Wave, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Medium),
                    new AParticleBurst(ETargets.Wave, Vector3.Zero, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, 1, true, 1, 0, 1, 0, 1, 1, SBType.Ability, "stealth", false)));
                #endregion

                #region Toll
                // Plays 2 seconds after the ambush event, while the host is still held by the
                // F_Medium State_CinLock the ambush applied. Its Name "toll" starts both the fight
                // event and the Street Justice timer.
                Events.Add(new GEvent(null, 0, 1, new TEventF("ambush"), new AChat(
                    new Chat("Headin' to Dolucre, sweets?", Personas.StreetTough),
                    new Chat("That's swell. Just gotta pay the toll.", Personas.StreetTough),
                    new Chat("Oh? Maybe you haven't heard. Sages don't pay tolls.", Personas.You))
                    { Name = "toll" }) { TriggerDelay = 2 });
                // When the toll chat ends, PhrankStartup runs on Manned targets and the fight
                // music starts. The waves also get a 0.25 second State_CinLock, a short hold after
                // the long one from the ambush.
                Events.Add(new GEvent(null, 0, 1, new TChatF("toll"),
                    new ATGen(ETargets.Manned, new InstanceMethod<Entity>(PhrankStartup), false),
                    new AMusic("spaceCity"),
                    new ATask("Spook the Street Toughs."),
                    new ABuff(ETargets.Wave, 0.25f, BuffManager.State_CinLock)));
                #endregion

                #region Nyrceff
                // TKill(ETargets.Wave, 0) waits for the whole wave to be dead, the same condition
                // the Street Justice bonus races against its 45 second timer. The host is then
                // locked again so the Nyrceff chat plays with the ship held.
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 0),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Medium),
                    new AChat(
                    new Chat("I appreciate your bravado -- I really do -- but try to keep the Sage stuff under your wig."),
                    new Chat("Mammon is a CIR controlled city. It's got Nyrceff for police."))
                    { Name = "nyrceff" }) { TriggerDelay = 3 });
                // The pan is named "nyrceff" and aimed at ETargets.Nyrceff. The next event waits
                // on TCameraFinish for that name, not TCameraArrive, so music and task change only
                // after the whole move is done.
                Events.Add(new GEvent(null, 0, 1, new TChatF("nyrceff"),
                    new ACameraMove(ETargets.Nyrceff, 4, 0.5f, 1800, 0.5f, "nyrceff", true)));
                // Named "clear" so the "head" event can chain from it. StygilStartup runs on the
                // host here, 1.25 seconds after the pan ends, and the task is restated after the
                // interruption.
                Events.Add(new GEvent("clear", 0, 1, new TCameraFinish("nyrceff"),
                    new AMusic("nightOrDay"),
                    new ATask("Head to Dolucre Street."),
                    new ATGen(ETargets.Host, new InstanceMethod<Entity>(StygilStartup), false)) { TriggerDelay = 1.25f });
                // The Dolucre Street greeting waits on this "head" event. It can only fire 3
                // seconds after the Nyrceff camera pan has finished, so the street chat never
                // starts during the cutscene.
                Events.Add(new GEvent("head", 0, 1, new TEventF("clear")) { TriggerDelay = 3 });
                #endregion

                #region Athena's Aegis
                // HQ position, shared with later missions through tinaPosition. It is used both as
                // the arrival circle and as a later player spawn.
                tinaPosition = new Vector2(16750, 2135);
                // Fires on the end of the "mission" chat. ABound is given a null rect in place of
                // the opening grid bound. The nested "arrive" event locks the host on reaching the
                // 250 radius circle at tinaPosition, so the Phrank chat plays with the ship held.
                Events.Add(new GEvent(null, 0, 1, new TChatF("mission"),
                    new ABound(null, 0, 0),
                    new ATask("Head to Athena's Aegis HQ."),
                    new AEvent(new GEvent("arrive", 0, 1, new TBCircle(250, tinaPosition, ETargets.Host, 1, true, true, false),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Medium)))));
                // Shares its trigger with the event above but plays 3 seconds later, while the
                // host travels from the street to the HQ.
                Events.Add(new GEvent(null, 0, 1, new TChatF("mission"), new AComment(
                    new Chat("Oh my! Is that entire shop devoted to candy-coated popcorn? There's two of them!"),
                    new Chat("Gill's Glycogen Bar: now serving chilled high-fructose corn syrup in collectible long stem glasses... sounds sophisticated."),
                    new Chat("Oh wow! A Sugar Star! The Confections that show more Affection..."),
                    new Chat("...and I'm looking to get my \"affect\" on, know what I mean?!"),
                    new Chat("Not at all.", Personas.You))) { TriggerDelay = 3 });
                // TEventF("arrive") can only fire after the "mission" chat has added the arrive
                // event. The chat's Name "see" leads into the camera pan to the rival shop.
                Events.Add(new GEvent(null, 0, 1, new TEventF("arrive"),
                    new AChat(new Chat("Welcome to Tina's Aegis. How may I service you?", Personas.Phrank),
                    new Chat("I'm looking for a little information on a man named Solipso. I believe he hired some mercenaries from you not too long ago.", Personas.You),
                    new Chat("Yeah, yeah. I know the guy. Only... I ain't about to go squeaking at the hinges about a customer.", Personas.Phrank),
                    new Chat("'Course, you could try oiling my jaw; that might get it flapping.", Personas.Phrank),
                    new Chat("Knowing Centrians, that's probably not just an expression."),
                    new Chat("Keep your oilcan in your pants. I'm talkin' about a little job.", Personas.Phrank),
                    new Chat("Know why Dolucre Street is the best marketplace in The Rings?", Personas.Phrank),
                    new Chat("Cause every shop has to have a competing store right across the street under different ownership.", Personas.Phrank),
                    new Chat("Other than that, no one else in the city is allowed to do the same business.", Personas.Phrank),
                    new Chat("Businessmen from around the universe bid to replace these two, and if any of 'em can offer a better value, one of the shops gets chopped.", Personas.Phrank),
                    new Chat("But I got a monopoly on the information you want. So don't expect it to be cheap.", Personas.Phrank),
                    new Chat("What's it gonna cost?", Personas.You),
                    new Chat("See that store across the street?", Personas.Phrank)) { Name = "see" }) { TriggerDelay = 2 });

                // Unlike the other camera moves, this one has no target entity but a fixed
                // Position, and it passes float.MaxValue where the others pass a few seconds. The
                // move name "nostra" is what TCameraArrive waits for below.
                Events.Add(new GEvent(null, 0, 1, new TChatF("see"),
                    new ACameraMove(null, float.MaxValue, 2, 1250, 2, "nostra", true) { Position = new Vector2(19617, -1350) }));
                // Waits on TCameraArrive, so the chat starts as soon as the camera reaches the
                // shop, not when the move is over. Its Name "end" is shared by the mission end
                // event and the shop.
                Events.Add(new GEvent(null, 0, 1, new TCameraArrive("nostra"), new AChat(new Chat("That's Stella Nostra. It's run by Javagabone.", Personas.Phrank),
                    new Chat("That fat asteroid-of-a-man's got more ties to the mob than Farelli's Ties and Bolos down on the west end -- with all respect.", Personas.Phrank),
                    new Chat("Farelli's a good guy. I get all my neckware from him. You wanna good deal tell 'em Phrank sentcha.", Personas.Phrank),
                    new Chat("All this gab is getting tie-ersome. Whaddya need me to do?", Personas.You),
                    new Chat("Whoa, whoa! I thought you Sages were supposed to be wise, not \"wise.\"", Personas.Phrank),
                    new Chat("...", Personas.You),
                    new Chat("That's right. I know you're a Sage, so unless you want me to let all these Nyrceff know, you just meet me at this address. Then we'll talk specifics.", Personas.Phrank)) { Name = "end" }) { TriggerDelay = 1 });
                // AMissionEnd fires one second after the "end" chat. Renaming that chat would
                // leave this mission with no way to finish.
                Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });
                // This failure path stands apart from the story chain. Once the host's lives are
                // depleted, it waits 3 seconds and fails the mission, whatever chat or camera move
                // is running.
                Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
                #endregion

                #region Bonuses
                // The 45 second window opens when the toll chat ends, not at mission start. The
                // bonus only pays if the wave is cleared before TTime(45) fires.
                Events.Add(new GEvent(null, 0, 1, new TChatF("toll"), new AEvent(new GEvent(null, 0, 1, new TSynch(1, new TTime(45), new TKill(ETargets.Wave, 0)),
                    new ABonusPlex(ETargets.Host, "Street Justice", 1250, "Defeat Street Toughs in under 45 seconds.")))));
                // Not tied to any story event. Killing 6 asteroids at any time pays 750 plex, and
                // asteroid kills also feed the Texas remark above.
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Asteroid, 6), new ABonusPlex(ETargets.Host, "De-terraformation", 750, "Destroy 6 pieces of Shattered Earth.")));
                #endregion

                // The shop opens only after the closing "end" chat, which is also what triggers
                // AMissionEnd.
                AddRandomShop(Events, ETargets.Players, new TChatF("end"), shopEquipRule, shopHullRule);
            }
            #endregion

            #region Getting Made
            // These values overwrite the ones left by Dolucre Street. CreateBounds, GetGridRect,
            // GetGridPoint and the cluster loop below all read the new values.
            columns = 10;
            // With only 2 rows, row index 1 used by the cluster loop is the second of the two
            // rows.
            rows = 2;
            {
                // Same Rank2E rule as Dolucre Street. Each block declares its own eqRule inside a
                // nested scope, which is why the same name can be reused in every block.
                InstanceBool<Equipment> eqRule =
                    Rank2E;
                HullSelectType hullSelectType = HullSelectType.Free;
                // Built from the 10 by 2 bounds. From here on Boundaries belongs to this mission,
                // so Right - 2500 below is measured on the new, shorter map.
                GettingMade = new Mission("Getting Made", 0, 0, Level.CreateBounds(columns, rows), FactionType.CIR, null, 250f, true, false, false, null, true, eqRule,
                    hullSelectType, null, null, null);
                // Spawns 2500 units in from the left edge at y = -125, rotated -Pi/2. It passes 3
                // and 4f where Dolucre Street passed 1 and 2f.
                Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Left + 2500, -125), FriendlyFaction, 3, 4f, 1f, true, null, -MathHelper.PiOver2)));
                // Besides the chapter buff, the host gets S_DamageRecievedAmplify20 for the whole
                // mission. No trigger refers to the empty camera-move name, so nothing waits on
                // this pan; it only frames the start point for 3 seconds.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.S_DamageRecievedAmplify20), new ABuff(ETargets.Host, 3, BuffManager.State_CinLock),
                    new AGen(StygilModelSetup, false),
                    new ACameraMove(null, 3, 0.25f, 550, 0.25f, "", true) { Position = new Vector2(Boundaries.Left + 2500, 0) }));

                #region World Gen
                // Asteroids are generated over only columns - 2 columns, so 8 of 10 here. The last
                // two columns hold the spawnatron at Right - 2500 and become the play area bounded
                // after the intro.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGenLevel("asteroidLevel", 0, 0, 0, (ushort)(columns - 2), rows, Stygil10a,
                    new ConstructParam<AIShip>(Level.GetUninhabitedAsteroidPiece), new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.GenericAsteroidAttachLogic),
                    null, null, true, FactionType.FreeLancers, 1, 0), new AGen(ShatteredEarth0, false)));
                // Only odd columns 1, 3, 5, 7 and 9 get asteroid clusters, placed at grid row 1.
                for (ushort c = 1; c < columns; c += 2)
                {
                    // Scale grows quadratically toward the right: (c / columns)^2 * 2. For
                    // example, c = 1 gives 0.02, c = 5 gives 0.5 and c = 9 gives 1.62.
                    float scale = (float)c / (float)columns;
                    // Squaring keeps the left clusters small. For example, c = 3 gives 0.3 squared
                    // = 0.09, doubled to 0.18, which yields 2 small, 2 medium and 1 big asteroid
                    // after the byte casts.
                    scale *= scale;
                    // Doubling lets the right clusters reach near or past the base counts. For
                    // example, c = 7 gives 0.49 * 2 = 0.98, so 16 * 0.98 = 15.68 becomes 15, 11.76
                    // becomes 11 and 7.84 becomes 7.
                    scale *= 2;
                    // GetGridPoint reads the new Boundaries and grid, so each cluster centre sits
                    // on column c of row 1. All three AWObject calls for a cluster share this
                    // point.
                    Vector2 wayPoint = Level.GetGridPoint(Boundaries, c, 1);
                    // The byte casts truncate. At c = 1, 16 * 0.02 = 0.32 becomes 0, so the
                    // leftmost cluster spawns no asteroids. At c = 9 the cluster has 25 small, 19
                    // medium and 12 big asteroids.
                    Events.Add(new GEvent(null, 0, 1, new TTime(0),
                        new AWObject("asteroid", null, wayPoint, WObjectData.SmallAsteroid, 2500, (byte)(16 * scale), (byte)(16 * scale)),
                        new AWObject("asteroid", null, wayPoint, WObjectData.MediumAsteroid, 2500, (byte)(12 * scale), (byte)(12 * scale)),
                        new AWObject("asteroid", null, wayPoint, WObjectData.BigAsteroid, 2500, (byte)(8 * scale), (byte)(8 * scale))));
                }

                // Shares TTime(0) with the clusters above. EarthName runs on whatever
                // ETargets.Asteroid selects when this event fires.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ATGen(ETargets.Asteroid, new InstanceMethod<Entity>(EarthName), false)));
                #endregion

                #region Spawn
                // Sets a unique spawn timer of 5 for FriendlyFaction, a path for EFactions through
                // 6 points on a 1250 radius circle, and the spawnatron itself. All three are
                // centred on Right - 2500, 0, the same point the enemy waves spawn from later.
                Events.Add(new GEvent(null, 0, 1, new TTime(0),
                    new ASetSpawnTimer(new UniqueSpawnTimer(FriendlyFaction, 5)),
                    new APath(EFactions, 0.15f, 0.5f, 300, true,
                    MathUtil.CreatePointsOnCircle(new Vector2(Boundaries.Right - 2500, 0), 1250, 6, 1)),
                    new ASpawnGenSuper("spawnatronCIR", FactionType.CIR, 0, new Vector2(Boundaries.Right - 2500, 0), 0, HullManager.SpawnatronAngVel, HullManager.LoadSpawnatron,
                        new ConstructParam<AIShip>(Level.GetSpawnatron), null, null, null)));
                #endregion

                #region Boss Spawn
                // Spawns a friendly boss at offset 0, 250 from the host, using a Duo_Helion
                // template tagged "DRain". It is held by State_CinLock for the whole mission and
                // named by PhrankNamePS.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ASpawnTemplateEntity("boss", ETargets.Host, new Vector2(0, 250), FriendlyFaction, true, 1, 0, 1, 0, 0.5f, 0.5f, 1, 1, 0, 0, null, new HullTemplateData[] { HullManager.DH(HullManager.Duo_Helion, "DRain") }),
                    new ABuff(ETargets.Boss, float.MaxValue, BuffManager.State_CinLock),
                    new ATGen(ETargets.Boss, new InstanceMethod<Entity>(PhrankNamePS), false)));
                #endregion

                #region Intro
                // Plays at 3 seconds, when the host's 3 second lock runs out. Its Name "intro"
                // opens both the travel task and the 6 second delayed comment below.
                Events.Add(new GEvent(null, 0, 1, new TTime(3), new AChat(new Chat("Glad you showed up.", Personas.Phrank),
                    new Chat("Wasn't looking forward to staring at your mug on the wanted poster I was gonna hang in my window.", Personas.Phrank),
                    new Chat("And I wasn't looking forward to putting a rocket through it...", Personas.You), new Chat("I was."),
                    new Chat("Sorry to drag you out to the boondocks, but I just invested in a bit of real estate, see?", Personas.Phrank),
                    new Chat("Bought this stretch for a factory, but first we gotta clear out these rocks. Don't care how you do it.", Personas.Phrank),
                    new Chat("And then you'll tell me about Solipso?", Personas.You), new Chat("Hah! No, then we can talk about your next job.", Personas.Phrank))
                    { Name = "intro" }));

                // The "arrive" circle is centred on the spawnatron entity, not on a fixed point,
                // with radius 750. On arrival the bound starts at column (ushort)(columns - 2) = 8
                // and spans 2 columns, closing the player into the last two columns.
                Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                    new AMusic("distantOrbit"),
                    new ATask("Head to asteroid patch."),
                    new AEvent(new GEvent("arrive", 0, 1, new TBCircle(750, ETargets.SpawnatronCIR, ETargets.Host, 1, true, true, false),
                        new ABound(Level.GetGridRect(Boundaries, (ushort)(columns - 2), 2, 0, rows), 0, 0)))));

                // Same trigger as the task event above but delayed 6 seconds, so it plays while
                // the host is travelling.
                Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AComment(new Chat("Everyone always wants something.", Personas.You), new Chat("Yep. And we're no different."))) { TriggerDelay = 6 });

                // Fires once when the host enters the 500-wide strip through the map centre. That
                // strip lies on the route from the left-side spawn to the spawnatron near the
                // right edge.
                Events.Add(new GEvent(null, 0, 1, new TBRect(Vector2.Zero, Vector2.UnitY, Boundaries.Size.Y * 2, 500, ETargets.Host, 1, false, true),
                    new AComment(new Chat("What's a mercenary service want with a factory?", Personas.You), new Chat("Ever seen a Centrian mercenary? The majority of their bodies come from a factory."))));

                // Named "good" so the first wave can wait on it. It follows arrival by 2 seconds.
                Events.Add(new GEvent("good", 0, 1, new TEventF("arrive"),
                    new AComment(new Chat("What's a spawnatron doing out here?", Personas.You), new Chat("This can't be good..."))) { TriggerDelay = 2 });
                #endregion

                #region Enemies
                // The first wave spawns 6 seconds after "good" at the spawnatron point, with no
                // anchor entity. It passes float.MinValue where the Dolucre ambush passed 0 and
                // PiOver2, and adds nonSpook.
                Events.Add(new GEvent(null, 0, 1, new TEventF("good"),
                    new AMusic("talon"),
                    new ASpawnProceduralEntity("wave", null, new Vector2(Boundaries.Right - 2500, 0), EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 2, 3250, float.MinValue, 5, 5, null, nonSpook))
                { TriggerDelay = 6 });

                // Waits 5 seconds after the first wave appears before giving the task and the
                // comment.
                Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 1), new AComment(new Chat("Never trust a Centrian bit-playing a mobster.")),
                    new ATask("Defeat all waves without being defeated 3 times.")) { TriggerDelay = 5 });
                // Passes 0 where the surrounding events pass 1, so AgentName runs on each wave
                // that spawns, not just the first.
                Events.Add(new GEvent(null, 0, 0, new TSpawnEvent("wave", 1),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>(AgentName), false)));

                // Repeats after each wave is fully killed. NumSpawnDelta raises the spawn count on
                // each repeat, starting from the first wave's settings.
                Events.Add(new GEvent("spawn", 0, 4, new TKill(ETargets.Wave, 0),
                    new ASpawnProceduralEntity("wave", null, new Vector2(Boundaries.Right - 2500, 0), EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 3, 3250, float.MinValue, 5, 5, null, nonSpook) { NumSpawnDelta = 1 })
                    { TriggerDelay = 3 });
                // The closing chat is armed only after a "spawn" repeat has fired, so clearing the
                // first wave alone never ends the mission.
                Events.Add(new GEvent(null, 0, 1, new TEventF("spawn"), new AEvent(new GEvent(null, 0, 1, new TKill(ETargets.Wave, 0),
                    new AChat(new Chat("Sorry 'bout the theatrics.", Personas.Phrank),
                    new Chat("If I'm potentially gettin' on Solipso's bad side, I had to make sure you were worth the risk.", Personas.Phrank), new Chat("You are.", Personas.Phrank)) { Name = "end" })
                    { TriggerDelay = 6 })));
                #endregion

                // Fires one second after the "end" chat, the same chat that decides the Made Man
                // and Gang-star bonuses.
                Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });
                // Losing goes through a Phrank chat first, and the failure is raised from that
                // chat's completion.
                Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AChat(new Chat("Sorry, Sage. Looks like your teeth aren't sharp enough to bite into this pie.", Personas.Phrank)) { Name = "lose" }) { TriggerDelay = 3 });
                // AMissionFailure runs one second after the "lose" chat. The "lose" name is used
                // only here and in the event above.
                Events.Add(new GEvent(null, 0, 1, new TChatF("lose"), new AMissionFailure("Failed to gain Phrank's trust.")) { TriggerDelay = 1 });

                #region Bonuses
                // Made Man is lost if the host is killed once before the "end" chat finishes.
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TKill(ETargets.Host, 1), new TChatF("end")),
                    new ABonusPlex(ETargets.Host, "Made Man", 2500, "Complete mission without being defeated once.")));
                // The 240 second clock starts at the first wave spawn. It does not start at
                // mission start.
                Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 1), new AEvent(new GEvent(null, 0, 1, new TSynch(1, new TTime(240), new TChatF("end")),
                    new ABonusPlex(ETargets.Host, "Gang-star", 2000, "Defeat all Aegis Agents in under 240 seconds.")))));
                #endregion

                // Same call as every block. Only the trigger varies, and here it is the "end"
                // chat.
                AddRandomShop(Events, ETargets.Players, new TChatF("end"), shopEquipRule, shopHullRule);
            }
            #endregion

            #region Supply and Demanding
            // A 9 by 3 grid. CreateBounds and the full-width AGenLevel span read these values.
            columns = 9;
            // With 3 rows, Top - 1250 for the player spawn and Bottom + 2500 for the caravan are
            // measured on this map's height.
            rows = 3;
            {
                InstanceBool<Equipment> eqRule =
                    Rank2E;
                HullSelectType hullSelectType = HullSelectType.Free;
                // FactionType.CIR as in the first two missions. Sending a Message and Javagabone's
                // Response pass FactionType.Runners here.
                SupplyAndDemanding = new Mission("Supply and Demanding", 0, 0, Level.CreateBounds(columns, rows), FactionType.CIR, null, 250f, true, false, false, null, true, eqRule,
                    hullSelectType, null, null, null);
                // Spawns at Left + 2500, Top - 1250, rotated Pi/2, near the corner where the
                // factory set is generated.
                Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Left + 2500, Boundaries.Top - 1250), FriendlyFaction, 1, 2f, 1f, true, null, MathHelper.PiOver2)));
                // The State_CinLock here uses float.MaxValue like the chapter buff, where the
                // first two blocks used 3 seconds. FSEModelSetup runs once.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.State_CinLock),
                    new AGen(FSEModelSetup, false)));

                #region World Gen
                // Two sets are layered here. The factory set fills only the first two grid
                // columns, and the asteroid set spans the full width.
                Events.Add(new GEvent(null, 0, 1, new TTime(0),
                    new AGenLevel(null, 0, 0, 0, 2, rows, FSE_Load, new ConstructParam<AIShip>(Level.GetTrailerFactory),
                        new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(FSE_Spawn0), null, null, true, FactionType.FreeLancers, 1, 0),
                    new AGenLevel(null, 0, 0, 0, columns, rows, Badlands_Load, new ConstructParam<AIShip>(Level.GetUninhabitedAsteroidPiece),
                        new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.GenericAsteroidAttachLogic), null, null, true, FactionType.FreeLancers, 1, 0)));
                #endregion

                #region Caravan
                // Four scows in a line 1500 units apart, placed 2500 below the bottom edge and
                // facing left (Pi).
                Events.Add(new GEvent(null, 0, 1, new TTime(0),
                    new ASpawnScow(new Vector2(Boundaries.Right, Boundaries.Bottom + 2500), MathHelper.Pi, EnemyFaction, 1, "scow", null, false),
                    new ASpawnScow(new Vector2(Boundaries.Right - 1500, Boundaries.Bottom + 2500), MathHelper.Pi, EnemyFaction, 1, "scow", null, false),
                    new ASpawnScow(new Vector2(Boundaries.Right - 3000, Boundaries.Bottom + 2500), MathHelper.Pi, EnemyFaction, 1, "scow", null, false),
                    new ASpawnScow(new Vector2(Boundaries.Right - 4500, Boundaries.Bottom + 2500), MathHelper.Pi, EnemyFaction, 1, "scow", null, false),
                    new ABindAbility(ETargets.HogTurrets, AbilityManager.Def_AmpShields),
                    new APath(EFactions, float.MaxValue, 0.5f, 1, true, new Vector2[] { new Vector2(-1e8f, Boundaries.Bottom + 2500) }) { Name = "carrier" },
                    new ASetPath(ETargets.Scow, "carrier"),
                    new APath(EFactions, 5, 0, 1, true, new Vector2[] { Vector2.Zero }) { AttachTo = ETargets.Scow },
                    new ASpawnProceduralEntity("wave", ETargets.Scow, Vector2.Zero, EnemyFaction, true, 1, 2, 1, 0.5f, 0, 0, 1, 3, 0, 0, 3, 3, null, nonSpook),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>(DarthNov), false)));
                #endregion

                #region Intro
                // Plays at 3 seconds with no travel first. Its Name "moving" starts the camera
                // tour to the scows.
                Events.Add(new GEvent(null, 0, 1, new TTime(3), new AChat(
                    new Chat("It's time I clued you in to the situation.", Personas.Phrank),
                    new Chat("Javagabone and his cronies have been muscling me lately.", Personas.Phrank),
                    new Chat("They say I gotta keep my prices higher than his.", Personas.Phrank),
                    new Chat("And I don't gotta tell you that the mercenary business is... competitive.", Personas.Phrank),
                    new Chat("Next review, I'll be packing up my shingle.", Personas.Phrank),
                    new Chat("So you want me to go blow up his building?", Personas.You),
                    new Chat("You wanna crack the comet in one hit, is that it?", Personas.Phrank),
                    new Chat("Nah, first you gotta melt it a little... That's how the stars do it.", Personas.Phrank),
                    new Chat("Fine, I'll use a plasma-thrower.", Personas.You),
                    new Chat("Any denser and you'll bend light! I'm talking 'bout depreciating Stella Nostra's stocks... weapon stocks that is.", Personas.Phrank))
                    { Name = "moving" }));
                // The move name "carrier" is awaited by TCameraArrive. The chat it triggers and
                // the scow path are also named "carrier", but each is reached through a different
                // trigger or action type.
                Events.Add(new GEvent(null, 0, 1, new TChatF("moving"), new ACameraMove(ETargets.NearestScow, 10, 3, 1800, 3, "carrier", true)));
                // The chat named "carrier" is what the warehouse pan waits for through TChatF, 2
                // seconds after it ends.
                Events.Add(new GEvent(null, 0, 1, new TCameraArrive("carrier"), new AChat(
                    new Chat("And it so happens that Javagabone's getting a new shipment of guns right now.", Personas.Phrank)) { Name = "carrier" }) { TriggerDelay = 2 });
                // This camera spot (Left + 3750) is the warehouse. The failure line in the End
                // region uses the same x.
                Events.Add(new GEvent(null, 0, 1, new TChatF("carrier"),
                    new ACameraMove(null, 3, 2, 1800, 3, "factory", true) { Position = new Vector2(Boundaries.Left + 3750, Boundaries.Bottom + 2500) }) { TriggerDelay = 2 });
                // Arrival at the warehouse shot starts the "intro" chat. In this block that chat
                // comes after both pans, not at mission start, so the task is only given once the
                // tour is over.
                Events.Add(new GEvent(null, 0, 1, new TCameraArrive("factory"), new AChat(
                    new Chat("Stop the convoy before it makes it to the warehouse.", Personas.Phrank),
                    new Chat("He's just renting, and I don't need to be going to war with no warehouse mogul.", Personas.Phrank)) { Name = "intro" }) { TriggerDelay = 1 });
                // Clears queued camera moves before giving the task, so control returns to the
                // player after the two pans.
                Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                    new AGen(CameraManager.CameraMoves.Clear, false),
                    new ATask("Destroy Stella Nostra caravan before it reaches warehouse."),
                    new AMusic("stareater"),
                    new ATGen(ETargets.Host, new InstanceMethod<Entity>(NovStartup), false)) { TriggerDelay = 0 });
                Events.Add(new GEvent(null, 0, 1, new TDamage(ETargets.Host, ETargets.Runners, null, 1, true),
                    new AComment(new Chat("You're either the bravest gabone in The Rings or too gutless for suicide...", Personas.NostraMuscle))) { TriggerDelay = 3 });
                #endregion

                #region End
                // Lives depletion fails the mission at any time, including during the camera tour.
                Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
                // Success needs ETargets.Runners at zero, not only the scows. Its chat Name "end"
                // drives the mission end, the shop and nothing else.
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Runners, 0),
                    new AChat(new Chat("Whaha! Let's see Javagabone keep his prices down now.", Personas.Phrank)) { Name = "end" }) { TriggerDelay = 6 });
                // Ends the mission one second after the "end" chat, the same pattern as the other
                // blocks.
                Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });
                // Failure fires as soon as one HogTurrets target crosses the strip at x = Left +
                // 3750.
                Events.Add(new GEvent(null, 0, 1, new TBRect(new Vector2(Boundaries.Left + 3750, 0), Vector2.UnitY, Boundaries.Size.Y, 1, ETargets.HogTurrets, 1, false, true),
                    new AMissionFailure("Caravan reached warehouse.")));
                // The bonus pays only if all runners die before any HogTurrets target reaches the
                // strip at x = -2500. That strip lies well before the warehouse line.
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TBRect(new Vector2(-2500, 0), Vector2.UnitY, Boundaries.Size.Y, 1, ETargets.HogTurrets, 1, false, true), new TKill(ETargets.Runners, 0)),
                    new ABonusPlex(ETargets.Host, "Going, Going, Gabone", 2500, "Complete mission without allowing a scow to get close to the warehouse.")));
                #endregion

                // The shop opens on the "end" chat with the chapter-wide rules.
                AddRandomShop(Events, ETargets.Players, new TChatF("end"), shopEquipRule, shopHullRule);
            }
            #endregion

            #region Sending A Message
            // The same 17 by 4 grid as Dolucre Street, which CreateDolucre below is also given.
            columns = 17;
            rows = 4;
            {
                // This is the only block whose equipment rule is built from the named filter
                // Equipment_FilterRank2AbilityOnly instead of Rank2E.
                InstanceBool<Equipment> eqRule =
                    new InstanceBool<Equipment>(Equipment_FilterRank2AbilityOnly);
                HullSelectType hullSelectType = HullSelectType.Free;
                // FactionType.Runners here instead of CIR, as in Javagabone's Response.
                SendingAMessage = new Mission("Sending a Message", 0, 0, Level.CreateBounds(columns, rows), FactionType.Runners, null, 250f, true, false, false, null, true, eqRule,
                    hullSelectType, null, null, null);
                // Starts at the HQ position from Dolucre Street.
                Events.Add(new GEvent(null, new ASpawnLocalPlayer(tinaPosition, FriendlyFaction, 1, 2f, 1f, true, null, 0f)));
                // The host gets S_DamageDealtEnhance20 and S_DamageDealtEnhance10 along with the
                // chapter buff, plus a 3 second State_CinLock. CaptureShipModelSetup runs once.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.S_DamageDealtEnhance20, BuffManager.S_DamageDealtEnhance10),
                    new ABuff(ETargets.Host, 3, BuffManager.State_CinLock), new AGen(CaptureShipModelSetup, false)));
                // Reuses the Dolucre setup with 10 as the last argument, where the other two calls
                // pass 2f.
                CreateDolucre(Events, new TTime(0), columns, rows, 1.75f, 10);
                // Nyrceff take 25% more damage for the whole mission.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Nyrceff, float.MaxValue, BuffManager.S_DamageRecievedAmplify25)));
                // Plays the briefing at 3 seconds as chat "intro". The targets themselves already
                // spawned at TTime(0).
                Events.Add(new GEvent(null, 0, 1, new TTime(3), new AChat(new Chat("Time to put a crack in this comet.", Personas.Phrank),
                    new Chat("Now we're gonna hit him where it really hurts: in the roster.", Personas.Phrank),
                    new Chat("I'll mark targets around the city that I want you to take care of.", Personas.Phrank),
                    new Chat("You've got a stable full of mercs. Why can't they do it?", Personas.You),
                    new Chat("The better business bureau doesn't look kindly on killing your competition.", Personas.Phrank),
                    new Chat("Oh, but seemingly unmotivated murder is ok?", Personas.You),
                    new Chat("I didn't say that. Just try to do it when the Nyrceff aren't looking.", Personas.Phrank),
                    new Chat("You off a Nyrceff, and they put you on the Talon List.", Personas.Phrank),
                    new Chat("Kill a Talon, and you're slated for Extinguishing.", Personas.Phrank),
                    new Chat("Ain't many Sages around that'll live more than two days after that.", Personas.Phrank)) { Name = "intro" }));

                // Task and music start only when the intro chat ends. The Nyrceff events below
                // have no such wait and are active from the start.
                Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new ATask("Defeat Stella Nostra Agents. Avoid being spotted fighting by patrolling Nyrceff."),
                    new AMusic("tippyToe")));

                #region Target Spawning
                // Fixed target positions. One Nostra wave spawns at each point.
                Vector2[] spawns = new Vector2[]{new Vector2(+19150, -2330),
                                new Vector2(   -455, -2154),
                                new Vector2( -1350, 2615),
                                new Vector2( -6445, -1000),
                                new Vector2(+14145, -2745),
                                };
                // All five share the spawn name "wave", the same name that the buff, kill and
                // bonus events below reach through ETargets.Wave.
                foreach (Vector2 spawn in spawns)
                {
                    // Each wave passes null as its anchor, so spawn is used directly as the
                    // position. It also passes 0.65f where most waves in this chapter pass 0.5f.
                    Events.Add(new GEvent(null, 0, 1, new TTime(0),
                        new ASpawnProceduralEntity("wave", null, spawn, EnemyFaction,
                            true, 1, 2, 1, 0.65f, 0.5f, 0.5f, 1, 1, 0, 0, 5, 5, null, nonSpook)));
                }
                // Shares TTime(0) with the spawns. The waves get S_HPBoost200, both damage buffs
                // and a float.MaxValue State_CinLock, and DarthNythirn runs on them.
                Events.Add(new GEvent(null, 0, 1, new TTime(0),
                    new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_HPBoost200, BuffManager.S_DamageDealtEnhance20, BuffManager.S_DamageDealtEnhance10, BuffManager.State_CinLock),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>(DarthNythirn), false)));
                #endregion

                #region Nyrceff Patrols
                // Once the host takes any damage, its priority is raised.
                Events.Add(new GEvent(null, 0, 1, new TDamage(ETargets.Host, null, null, 1, true), new APriorityAdjust(ETargets.Host, 12, 12, true)));
                // A Nyrceff becomes hostile only when it is within 500 units of the host while the
                // host is hurt by a non-host. This fires on every match (0 in the count slot), not
                // once.
                Events.Add(new GEvent(null, 0, 0, new TSynch(1f / 30, null,
                    new TBCircle(500, ETargets.NearestNyrceff, ETargets.Host, 1, false, true, false),
                    new TDamage(ETargets.Host, ETargets.NonHost, null, 1, true)),
                    new APack(new AHostilityAdjust(ETargets.NearestNyrceff, 0, 0, true),
                        new ATGen(ETargets.NearestNyrceff, new InstanceMethod<Entity>(Olds_OnWin), false))));
                // Handles a CIR ship that takes at least 50 damage from Nyrceff under the ability
                // filter. It is paired with a 1 second timer trigger.
                Events.Add(new GEvent(null, 0, 0,
                    new APack(new AHostilityAdjust(ETargets.CIRMannedLastHit, 0, 0, true),
                        new ATGen(ETargets.CIRMannedLastHit, new InstanceMethod<Entity>(YoungSOnWin), false)),
                    new TDamage(ETargets.Manned, ETargets.Nyrceff, new EAbilities(new InstanceBool<Ability>(AllAbilities)), 50, true),
                    new TTime(1)));
                // Killing any Nyrceff turns all Nyrceff hostile at once, not just the nearest one.
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Nyrceff, 1),
                    new AHostilityAdjust(ETargets.Nyrceff, 0, 0, true),
                    new ATGen(ETargets.Nyrceff, new InstanceMethod<Entity>(FirstCapM2_Host), false)));
                // Every half second, FirstCapM2_Young runs on waves at medium range. Passing 0
                // instead of 1 makes it keep firing for the whole mission.
                Events.Add(new GEvent(null, 0, 0, new TTime(0.5f), new ATGen(ETargets.WaveMediumRange, new InstanceMethod<Entity>(FirstCapM2_Young), false)));
                // Runs FirstCapM2_Olds on the wave that last hit a manned ship. It pairs a 0.33
                // second timer with the damage trigger, the same way the CIR handler above pairs
                // TTime(1).
                Events.Add(new GEvent(null, 0, 0, new ATGen(ETargets.WaveLastHit, new InstanceMethod<Entity>(FirstCapM2_Olds), false),
                    new TTime(0.33f), new TDamage(ETargets.Manned, ETargets.Wave, null, 1, true)));
                // The first wave ability use plays this taunt 3 seconds later. It fires once.
                Events.Add(new GEvent(null, 0, 1, new TAbilityActivation(ETargets.Wave, null, 1, null),
                    new AComment(new Chat("I saw what you did to my friends!", Personas.NostraMuscle))) { TriggerDelay = 3 });
                // Same trigger shape for Nyrceff. The first Nyrceff ability use plays this line,
                // and the same moment fires the "engaged" marker below.
                Events.Add(new GEvent(null, 0, 1, new TAbilityActivation(ETargets.Nyrceff, null, 1, null),
                    new AComment(new Chat("Engaging target.", Personas.Nyrceff))) { TriggerDelay = 3 });
                // The "engaged" marker records the first Nyrceff ability use. The success path
                // below needs all waves dead before this fires.
                Events.Add(new GEvent("engaged", 0, 1, new TAbilityActivation(ETargets.Nyrceff, null, 1, null)));
                // On the first Nyrceff kill the music switches to "extinguisher", together with
                // the hostility change above that shares this trigger.
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Nyrceff, 1), new AMusic("extinguisher"),
                    new AComment(new Chat("All wings, engage targets.", Personas.Nyrceff))) { TriggerDelay = 3 });
                #endregion

                #region End
                // Lives depletion fails the mission 3 seconds later, even after a "leave" chat has
                // been given.
                Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
                // "success" fires only if every wave is dead before any Nyrceff has engaged. The
                // Sleeping with the Stars bonus depends on this.
                Events.Add(new GEvent("success", 0, 1, new TSynch(1, new TEventF("engaged"), new TKill(ETargets.Wave, 0)),
                    new ATask("Leave town."),
                    new AMusic("nightOrDay"),
                    new AChat(new Chat("Better skip town till things cool down.", Personas.Phrank), new Chat("I'll send for you soon.", Personas.Phrank)) { Name = "leave" }) { TriggerDelay = 3 });
                // This variant replaces the leave task and chat only if a Nyrceff was killed
                // before the first "leave" chat finished.
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TChatF("leave"), new TKill(ETargets.Nyrceff, 1)),
                    new ATask("Leave town before the Nyrceff hunt you down."),
                    new AChat(new Chat("You better blow this town. You never knew me.", Personas.Phrank)) { Name = "leave" }));
                // The exit strip is at the left map edge. Reaching it is the only way to end the
                // mission.
                Events.Add(new GEvent(null, 0, 1, new TChatF("leave"), new AEvent(new GEvent("exit", 0, 1,
                    new TBRect(new Vector2(Boundaries.Left, 0), Vector2.UnitY, Boundaries.Size.Y, 250, ETargets.Host, 1, true, true)))));
                // The mission ends one second after the host enters the exit strip. Both leave
                // paths lead here, since both chats are named "leave".
                Events.Add(new GEvent(null, 0, 1, new TEventF("exit"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });
                #endregion

                #region Bonuses
                // Pays 3000 on "success", so this bonus depends on the same race between "engaged"
                // and the last wave kill.
                Events.Add(new GEvent(null, 0, 1, new TEventF("success"),
                    new ABonusPlex(ETargets.Host, "Sleeping with the Stars", 3000, "Defeat all Nostra Protectors without being spotted by Nyrceff.")));
                // Requires both all Nyrceff and all waves dead.
                Events.Add(new GEvent(null, 0, 1, new ABonusPlex(ETargets.Host, "Last Man Standing", 2000, "Defeat all Nostra Protectors and Nyrceffs."),
                    new TKill(ETargets.Nyrceff, 0), new TKill(ETargets.Wave, 0)));
                #endregion

                // The shop here keys off "exit", because this block has no chat named "end".
                AddRandomShop(Events, ETargets.Players, new TEventF("exit"), shopEquipRule, shopHullRule);
            }
            #endregion

            #region Javagabone's Response
            // The same 17 by 4 Dolucre grid, used for the third time in this chapter.
            columns = 17;
            rows = 4;
            {
                InstanceBool<Equipment> eqRule =
                    Rank2E;
                HullSelectType hullSelectType = HullSelectType.Free;
                // This is the only block that passes a hull rule to Mission. Archetype_Rogue is
                // wrapped as InstanceBool<Hull>, while the other blocks pass null in that slot.
                InstanceBool<Hull> ruleHull =
                    new InstanceBool<Hull>(Archetype_Rogue);
                // The briefing is built here and handed to the Mission constructor, not queued as
                // a TTime chat like the other blocks' intros.
                AChat briefing = new AChat(new Chat("Sage, I'm callin' in a favor.", Personas.Phrank),
                    new Chat("I don't owe you any favors.", Personas.You),
                    new Chat("Look, I'm trying to keep bit-playing a mob boss, but I'm actually really sad over here.", Personas.PhrankHigh),
                    new Chat("Could you please just come to the shop?", Personas.PhrankHigh),
                    new Chat("Fine.", Personas.You),
                    new Chat("Thank you! Oh and one more thing...", Personas.PhrankHigh),
                    new Chat("Put on your best perlite coat and take the back alleys.", Personas.Phrank),
                    new Chat("Can't let these Nyrceff suspect our association.", Personas.Phrank));
                // ruleHull and briefing take the two slots before the final null, where every
                // other block passes null in both.
                JavagabonesResponse = new Mission("Javagabone's Response", 0, 0, Level.CreateBounds(columns, rows), FactionType.Runners, null, 250f, true, false, false, null, true, eqRule,
                    hullSelectType, ruleHull, briefing, null);
                // The player starts stealthed. Any hit from a CIR ability, or damage from a
                // Nyrceff, counts as spotted.
                Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Left - 250, 0), FriendlyFaction, 1, 0f, 1f, true, null, 0f)));
                // The chapter buff comes with State_Stealth for float.MaxValue. This block has no
                // State_CinLock at start, so the host can move from the first frame.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.State_Stealth),
                    new AGen(OldsShipModelSetup, false)));
                // Dolucre setup with 2f, the same values as Dolucre Street.
                CreateDolucre(Events, new TTime(0), columns, rows, 1.75f, 2f);
                // Raises Scanner priority to 2 at start. AddScannerDifficultyLogic is then given
                // the same target and the same TTime(0) trigger.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new APriorityAdjust(ETargets.Scanner, 2, 2, true)));
                AddScannerDifficultyLogic(ETargets.Scanner, new TTime(0));
                // Every Nyrceff gets the S_Scanner ability and runs OldsNew at start, before the
                // "spotted" event can fire.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABindAbility(ETargets.Nyrceff, AbilityManager.S_Scanner),
                    new ATGen(ETargets.Nyrceff, new InstanceMethod<Entity>(OldsNew), false)));

                // Task, music and the nested "arrive" circle start at 1 second. The circle reuses
                // tinaPosition with radius 250, as in Dolucre Street.
                Events.Add(new GEvent(null, 0, 1, new TTime(1),
                    new AMusic("oort"), new ATask("Reach Athena's Aegis HQ without being spotted."),
                    new AEvent(new GEvent("arrive", 0, 1, new TBCircle(250, tinaPosition, ETargets.Host, 1, true, true, false),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Medium)))));

                #region Intro
                // A comment at 6 seconds, independent of any trigger chain.
                Events.Add(new GEvent(null, 0, 1, new TTime(6),
                    new AComment(new Chat("What's a bit-player anyway?", Personas.You),
                    new Chat("Traditionally, men who couldn't figure out a personality grew a handlebar moustache."),
                    new Chat("Today, \"bit-players\" pull their entire personas from the pages of history..."),
                    new Chat("And by pages of history I mean movies and video games."),
                    new Chat("Naturally.", Personas.You))));
                #endregion

                #region Spotted
                // The "spotted" event fires at most once. It marks the host as detected, and the
                // failure chat below follows from it.
                Events.Add(new GEvent("spotted", 1, 1,
                    new APack(new ABuff(ETargets.Host, float.MaxValue, BuffManager.Gen_Spotted, BuffManager.S_ScannerBuoyDetect), new ACue(SBType.Ability, "scanned")),
                    new TAbilityHit(ETargets.CIR, ETargets.Host, null, 1, null),
                    new TDamage(ETargets.Host, ETargets.Nyrceff, null, 1, true)));
                // Three seconds after "spotted", Phrank's line plays as chat "fail".
                Events.Add(new GEvent(null, 0, 1, new TEventF("spotted"),
                    new AChat(new Chat("You ain't bringing down that heat on my shop.", Personas.Phrank)) { Name = "fail" }) { TriggerDelay = 3 });
                // The mission fails one second after "fail". The "fail" name is used only in this
                // pair of events.
                Events.Add(new GEvent(null, 0, 1, new TChatF("fail"), new AMissionFailure("You were spotted.")) { TriggerDelay = 1 });
                #endregion

                #region Arrival
                // The arrival chat, and so the mission end, plays only if the host reaches the HQ
                // before being spotted.
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TEventF("spotted"), new TEventF("arrive")),
                    new AChat(new Chat("Look at this: my own pet turret's CPU!", Personas.Phrank),
                    new Chat("I found it in my bed this morning.", Personas.Phrank),
                    new Chat("Spinny! Oh, Spinny!", Personas.Phrank),
                    new Chat("Spinny?", Personas.You),
                    new Chat("It ain't funny!", Personas.Phrank),
                    new Chat("I wasn't laughing.", Personas.You),
                    new Chat("I was."),
                    new Chat("Javagabone is gonna pay for this with his fat life!", Personas.Phrank)) { Name = "end" }) { TriggerDelay = 2 });
                // The mission ends one second after the "end" chat, which only the arrival path
                // can start.
                Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });
                #endregion

                #region Bonuses
                // The bonus is voided if the host activates a filtered ability before arriving.
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TAbilityActivation(ETargets.Host, new EAbilities(new InstanceBool<Ability>(OldResetAbilities_Filter)), 1, null), new TEventF("arrive")),
                    new ABonusPlex(ETargets.Host, "Clean Cugine", 2000, "Reach Athena's Aegis without using an ability.")));
                // Arrival is only reachable without detection, because spotting fails the mission,
                // so this always pays on arrival.
                Events.Add(new GEvent(null, 0, 1, new TEventF("arrive"),
                    new ABonusPlex(ETargets.Host, "The Beeps, The Sweeps, and The Creeps", 500, "Reach Athena's Aegis without being detected.")));
                #endregion

                // The shop waits on the same "end" chat, so it never opens after a spotted
                // failure.
                AddRandomShop(Events, ETargets.Players, new TChatF("end"), shopEquipRule, shopHullRule);
            }
            #endregion

            #region Javagabone Must Die
            // The same 9 by 3 grid as Supply and Demanding.
            columns = 9;
            rows = 3;
            {
                InstanceBool<Equipment> eqRule =
                    Rank2E;
                HullSelectType hullSelectType = HullSelectType.Free;
                // Back to FactionType.CIR, with no hull rule or briefing.
                JavagaboneMustDie = new Mission("Javagabone Must Die", 0, 0, Level.CreateBounds(columns, rows), FactionType.CIR, null, 250f, true, false, false, null, true, eqRule,
                    hullSelectType, null, null, null);
                // Spawns 2500 units in from the left edge at y = 0, inside the columns 0 to 5
                // bound that the next event sets.
                Events.Add(new GEvent(null, new ASpawnLocalPlayer(new Vector2(Boundaries.Left + 2500, 0), FriendlyFaction, 1, 2f, 1f, true, null, 0f)));
                // Keeps the player within grid columns 0 to 5 of 9, with the base placed at the
                // origin.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.State_CinLock),
                    new AGen(YoungSModelSetup, false), new ABound(Level.GetGridRect(Boundaries, 0, 6, 0, rows), 0, 0)));

                #region World Gen
                // The base gets four mega turrets and is occupied right after spawning.
                Events.Add(new GEvent(null, 0, 1, new TTime(0),
                    new ASpawnLargeBase(Vector2.Zero, 0, EnemyFaction, 1, UtilityStructureType.MegaTurret, UtilityStructureType.MegaTurret, UtilityStructureType.MegaTurret, UtilityStructureType.MegaTurret),
                    new AOccupy(ETargets.RunnerLargeBase)));
                // Generates over the full 9 by 3 grid with inhabited asteroid pieces, where
                // Getting Made used uninhabited ones over 8 columns.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGenLevel("asteroidLevel", 0, 0, 0, columns, rows, YoungBadlands_Load,
                    new ConstructParam<AIShip>(Level.GetInhabitedAsteroidPiece), new DoubleInstanceMethod<ASpawnSuperEntity, Dictionary<string, object>>(Level.GenericAsteroidAttachLogic),
                    null, null, true, FactionType.FreeLancers, 1, 0)));
                #endregion

                #region Intro
                // The camera pans to the base at 3 seconds as move "intro". The chat named "intro"
                // below waits on TCameraArrive with that name.
                Events.Add(new GEvent(null, 0, 1, new TTime(3), new ACameraMove(ETargets.RunnerLargeBase, 2, 3, 1800, 3, "intro", true)));
                // The chat also takes the Name "intro", which the task event waits for through
                // TChatF. The move and the chat share the name but are reached through different
                // trigger types.
                Events.Add(new GEvent(null, 0, 1, new TCameraArrive("intro"), new AChat(
                    new Chat("That's Stella Nostra's base of operations. Take it out, and the building on Dolucre is as good as a museum.", Personas.Phrank),
                    new Chat("Will I have back up?", Personas.You),
                    new Chat("You get in there an melt that ice cube a bit. Then I'll send in my boys to mop up.", Personas.Phrank)) { Name = "intro" }) { TriggerDelay = 1 });
                // Task, music and YoungAnxiety0_Enter on the host start one second after the intro
                // chat.
                Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                    new ATask("Destroy Stella Nostra's base of operations."),
                    new AMusic("spaceCity"),
                    new ATGen(ETargets.Host, new InstanceMethod<Entity>(YoungAnxiety0_Enter), false)) { TriggerDelay = 1 });
                // Fires when the host enters the 3250-wide strip through the base at the origin.
                // Its chat "gangster" is what starts the wave chain.
                Events.Add(new GEvent(null, 0, 1, new TBRect(Vector2.Zero, Vector2.UnitY, Boundaries.Size.Y * 2, 3250, ETargets.Host, 1, false, true),
                    new AChat(new Chat("Phrank sent you, didn't he?", Personas.Javagabone),
                    new Chat("Did he tell you I was part of the mob?", Personas.Javagabone),
                    new Chat("He said that you're forcing him to keep his prices up so his shop will be replaced next.", Personas.You),
                    new Chat("He's taking you for a ride!", Personas.Javagabone),
                    new Chat("Phrank's the real mafioso, muscling any shop that undercuts him out of business.", Personas.Javagabone),
                    new Chat("Honestly, I don't care.", Personas.You),
                    new Chat("You want money? I'll pay you double what he's offering... triple!", Personas.Javagabone),
                    new Chat("You don't deal in the currency I'm after.", Personas.You)) { Name = "gangster" }));
                // A comment 3 seconds after the gangster chat, running alongside the first "spawn"
                // firing.
                Events.Add(new GEvent(null, 0, 1, new TChatF("gangster"), new AComment(
                    new Chat("Remind me to never get on your bad side..."),
                    new Chat("Or rather, don't let your left side become your bad side because that's where I am."))) { TriggerDelay = 3 });
                #endregion

                #region Waves
                // "spawn" fires when the gangster chat ends and again each time all waves are
                // dead.
                Events.Add(new GEvent("spawn", 1, 0, new ANull(), new TChatF("gangster"), new TKill(ETargets.Wave, 0)));
                // Each wave repeat uses NumSpawnDelta -1 and RankDelta +1, which make waves
                // smaller but higher ranked. The buff is repeated ServerWaveNumber times on
                // each wave.
                Events.Add(new GEvent("wave", 0, 5, new TEventA("spawn", 1, null),
                    new ASpawnProceduralEntity("wave", ETargets.RunnerLargeBaseHub, Vector2.Zero, EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 5, 125, 0, 1, 1, null) { NumSpawnDelta = -1, RankDelta = 1 },
                    new ARepeat(ServerWaveNumber, new ABuff(ETargets.Wave, float.MaxValue, BuffManager.S_HPBoost50, BuffManager.S_DamageDealtEnhance10)),
                    new AGen(IncServerWaveNumber, false)) { TriggerDelay = 3 });
                // While the hub is alive, escorts spawn from it every 12 seconds, with
                // MaxEntityClamp 8. The hub's death stops them.
                Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 1), new AEvent(new GEvent(null, 0, 0,
                    new TSynch(1, new TKill(ETargets.RunnerLargeBaseHub, 1), new TTime(12)),
                    new ASpawnProceduralEntity("escort", ETargets.RunnerLargeBaseHub, Vector2.Zero, EnemyFaction, true, 1, 2, 1, 0.5f, 0.5f, 0.5f, 1, 1, 0, 0, 1, 1, null, nonSpook) { ValidAutoEquip = Rank1E, MaxEntityClamp = 8 },
                    new ATGen(ETargets.Escort, new InstanceMethod<Entity>(OldMostA), false)))));
                // NumActionsPerTrigger = 1 applies only one of the five variant setups per wave.
                Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 1),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>(OldMostA2), false),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>(OldMostB), false),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>(Olds_OldMostARespawn), false),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>(Olds_OldMostARespawn2), false),
                    new ATGen(ETargets.Wave, new InstanceMethod<Entity>(Olds_OldMostARespawn3), false)) { NumActionsPerTrigger = 1 });
                // Only one of the three comments plays for each wave spawn.
                Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("wave", 1),
                    new AComment(new Chat("Ice em'!", Personas.NostraMuscle)),
                    new AComment(new Chat("Whack the sucka!", Personas.NostraMuscle)),
                    new AComment(new Chat("Seems like we are climbing the mafia ladder."), new Chat("They are gonna run out of gabones at this rate."))) { TriggerDelay = 5, NumActionsPerTrigger = 1 });
                #endregion

                #region Javagabone
                // Javagabone appears either after the wave series completes and its last wave is
                // cleared, or directly when the hub is destroyed (next line). Whichever comes
                // first fires "java".
                Events.Add(new GEvent(null, 0, 1, new TEventF("wave"), new AEvent(new GEvent("java", 0, 1, new TKill(ETargets.Wave, 0)))));
                // Because this event and the nested one share the name "java", the boss chain can
                // start early. For example, if the hub dies during the second wave, "java" fires
                // here even though "wave" has not yet fired all 5 times.
                Events.Add(new GEvent("java", 0, 1, new TKill(ETargets.RunnerLargeBaseHub, 1)));
                // The chat is also named "java". TChatF("java") on the following event waits for
                // this chat to finish, not for the event.
                Events.Add(new GEvent(null, 0, 1, new TEventF("java"),
                    new AChat(new Chat("If you want something done, do it yourself.", Personas.Javagabone)) { Name = "java" }) { TriggerDelay = 3 });
                // The boss spawns at the large base with a Duo_Helion "Java" template,
                // S_HPBoost100 and S_DamageDealtEnhance50, and runs OldMostB_Upgrades. Its spawn
                // starts the Boning Gabone timer and decides Cutting out the Middle Men.
                Events.Add(new GEvent(null, 0, 1, new TChatF("java"),
                    new AMusic("extinguisher"),
                    new ASpawnTemplateEntity("boss", ETargets.RunnerLargeBase, Vector2.Zero, EnemyFaction, true, 1, 2, 1, 0.65f, 0.5f, 0.5f, 1, 1, 0, 0, null, new HullTemplateData[] { HullManager.DH(HullManager.Duo_Helion, "Java") }),
                    new ABuff(ETargets.Boss, float.MaxValue, BuffManager.S_HPBoost100, BuffManager.S_DamageDealtEnhance50),
                    new ATGen(ETargets.Boss, new InstanceMethod<Entity>(OldMostB_Upgrades), false)));
                // The boss kill gives the host S_DamageDealtEnhance20 for the rest of the mission.
                // Victory still waits for the large base itself through the "clear" chain.
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Boss, 1),
                    new AComment(new Chat("Phraaaaaank!", Personas.Javagabone)),
                    new AMusic("solipso"),
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_DamageDealtEnhance20)));
                #endregion

                #region Victory
                // "clear" fires once no runner passes OldMostA_Upgrades, and only after the large
                // base itself is destroyed.
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerLargeBase, 1), new AEvent(new GEvent("clear", 0, 1,
                    new TInverse(new TTGen(ETargets.Runners, new InstanceBool<Entity>(OldMostA_Upgrades), 1, false, null))))));
                // Plays 5 seconds after "clear". It is named "end" for the mission end and the
                // shop.
                Events.Add(new GEvent(null, 0, 1, new TEventF("clear"), new AChat(new Chat("Well done!", Personas.Phrank), new Chat("Didn't you say you were sending back up?", Personas.You), new Chat("I didn't want to cramp your style.", Personas.Phrank),
                    new Chat("...", Personas.You), new Chat("You, Sage, are one smooth operator. Ever considered gettin' into the mercenary business?", Personas.Phrank), new Chat("Aren't I already?", Personas.You),
                    new Chat("Hah. Guess so, and it's pay day... time for me to squeal like a newborn Mohmil.", Personas.Phrank),
                    new Chat("As you probably guessed, Solipso stopped by to hire Sull Zerren and some of my other best mercs.", Personas.Phrank),
                    new Chat("But they weren't for him. They were for his sweetheart, Courtnelia.", Personas.Phrank),
                    new Chat("My men were suppose to meet the gal out in the Seventh Ring, but they've been under radio silence ever since.", Personas.Phrank),
                    new Chat("That Sage has guile. I hid some Gemini beacons on my ships, and he found 'em.", Personas.Phrank),
                    new Chat("When I had them traced, we found them attached to the backside of some asteroid hoppers.", Personas.Phrank),
                    new Chat("Beyond that, I only know that he rented out my mercs for another couple of sidereal weeks", Personas.Phrank),
                    new Chat("Great, thanks.", Personas.You),
                    new Chat("Oh and one more thing before you go...", Personas.Phrank),
                    new Chat("I checked the Talon List today and there was no mention of you or your handiwork in the city.", Personas.Phrank),
                    new Chat("I got a lotta draw around the city, but even I can't keep you off this list.", Personas.Phrank),
                    new Chat("Not sure who you have to thank...", Personas.Phrank)
                    ) { Name = "end" })
                    { TriggerDelay = 5 });
                // The mission ends one second after the closing chat, as in the other blocks.
                Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1 });
                // Lives depletion fails the mission 3 seconds later at any stage, including during
                // the boss fight.
                Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
                #endregion

                #region Bonuses
                // Pays only if every non-hub structure is down before the hub dies.
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TKill(ETargets.RunnerLargeBaseHub, 1), new TKill(ETargets.RunnerLargeBaseStructuresNonHub, 0)),
                    new ABonusPlex(ETargets.Host, "Death By A Thousand Cuts", 1500, "Destroy all Base Structures before destroying Core.")));
                // The 60 second clock starts when the boss spawns.
                Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("boss", 1), new AEvent(new GEvent(null, 0, 1, new TSynch(1, new TTime(60), new TKill(ETargets.Boss, 1)),
                    new ABonusPlex(ETargets.Host, "Boning Gabone", 1500, "Defeat Javagabone in under 60 seconds.")))));
                // Pays only if the hub dies before the boss spawns.
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TSpawnEvent("boss", 1), new TKill(ETargets.RunnerLargeBaseHub, 1)),
                    new ABonusPlex(ETargets.Host, "Cutting out the Middle Men", 1500, "Destroy Core before Javagabone exits base.")));
                #endregion

                // The final shop of the chapter waits on the "end" chat with the shared rules.
                AddRandomShop(Events, ETargets.Players, new TChatF("end"), shopEquipRule, shopHullRule);
            }
            #endregion
        }
    }
}
