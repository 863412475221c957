/*
 * Builds the Austrellis 5 mission chain in one static initializer: The Necklace, Meddling
 * Middlemen, Topa Topper and her Middlemen, The Hermit, To Catch a Comet, a particle-command
 * mission renamed Sage Shield, and Relocated. Most blocks set the shared rows and columns,
 * construct a Mission from them, and then append GEvent objects through the shared Events list,
 * placing things relative to the shared Boundaries. The grid size therefore has to be set before
 * each constructor, and the belt and grid-rect calls that follow reuse it. Events are linked by
 * string names: a GEvent or Chat Name is matched later by TEventF, TChatF, TSpawnEvent or
 * TCameraArrive, and AEvent puts a further GEvent inside another event's actions.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.GUI.DialogueSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Abilities;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Entities;
using System.Linq;
using CydeTia.Audio;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.GUI.DialogueSystem.SpecificPersonas;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.GUI;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Assigns the mission fields in sequence. rows and columns are overwritten in each block,
        /// so after this returns they hold the Relocated values, 3 and 12, and not those of any
        /// earlier mission.
        /// </summary>
        public static void InitAustrellis5()
        {
            // Set once for every mission built below. No block changes it later.
            CurrentMissionNodeName = "Austrellis 5";

            // This local is read by The Necklace, Meddling Middlemen and Relocated. The Topa
            // mission passes 0.1 and both hermit missions pass 0.2 as literals, so changing this
            // value does not affect those three.
            float necklaceLighting = 0.175f;

            // Level.CreateBounds reads these in the constructor, and CreateThornaBelt and
            // Level.GetGridRect read them again further down. All three must see the same 3-row,
            // 12-column grid, so assign them before the Mission is built.
            rows = 3;
            columns = 12;


            // HullSelectType.Limited together with the InstanceBool filter accepts only a hull
            // whose ID equals F3_Ericthonius.ID. The first chat's callback makes the hull returned
            // by HullManager.DH for F3_Ericthonius and "Zarix" the active hull. The shotgun's
            // pretty name is concatenated once, when this method runs, not when the line is shown.
            TheNecklace = new Mission(
                     "The Necklace", 0, 0,
                     Level.CreateBounds(columns, rows),
                    FactionType.CIR, null, 250f, true, false, false, null, true,
                    Rank2E, HullSelectType.Limited,
                    new InstanceBool<Hull>(h2 => h2.ID == HullManager.F3_Ericthonius.ID),
                    new AChat(
                        new Chat("Wanna take out our new Erichthonius for a little cruise?", null, () => HullManager.SetAsActiveHull(HullManager.DH(HullManager.F3_Ericthonius, "Zarix"))),
                        new Chat("Sure, it'll be good to give it a test flight.", Personas.You),
                        new Chat("It looks like Zarix left one of the weapon nodes unequipped..."),
                        new Chat("What's it matter? We're just overlooking construction of a shrine, right?", Personas.You),
                        new Chat("There's no CIR out in the middle of a stratum. No law."),
                        new Chat("Can't be worse than the trash we just came from... can it?", Personas.You),
                        new Chat("... Better pack your favorite gun."),
                        new Chat("I recommend taking a " + EquipmentManager.W_Shotgun.GetPrettyName() + ", but it's your choice, chief."),
                        new Chat("Just hit the Customize Hull button to get started.")),
                    new AChat(
                        new Chat("See these rings? They're highways, cleared of all mass. It's safe to drop anchor there."),
                        new Chat("You can be anywhere on the ring in 52 hours or less."),
                        new Chat("What about traveling between rings?", Personas.You),
                        new Chat("That's what the Clipways are for and also the reason why anchor drives require duril to operate."),
                        new Chat("There's no other material in existence that can act as a rudder in anchor space."),
                        new Chat("Even then, if you exceed the maximum clip angle, our anchorpoint will deatomize, and the rest of the ship will immediately follow."),
                        new Chat("But the computer and I will handle all that. You just choose the destination, and the cosmos will literally realign to bring it to you."),
                        new Chat("Alright, let's go find this Austrellis 5 system."),
                        new Chat("It's in the Havenance Galaxy, a place more rural than this one."),
                        new Chat("How can you tell?", Personas.You),
                        new Chat("It's in the middle of a stratum, away from the couth and cosmopolitanism of The Rings.")));


            // This is the only kind of event here added without a trigger argument. The player
            // appears 1250 units right of the left edge and 50 below the top, facing Math.PI / 2,
            // about 1.571 radians.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(
                new Vector2(Boundaries.Left + 1250, Boundaries.Top + 50f),
                FriendlyFaction, 1, 2f, 1f, true, null, (float)(Math.PI / 2))));

            // Fires at time 0. It gives the host the Act II, energy-regen and damage-reduction
            // buffs with float.MaxValue as the time value, then moves the active camera to
            // ClientManager.LocalShip. It is added after the spawn event above.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.S_EnergyRegenMult50, BuffManager.S_DamageRecievedReduction10),
                new AGen(() =>
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                })));

            //set lighting
            Events.Add(new GEvent(null, 0, 1, new TTime(), new AGen(() => { SatelliteManager.MultiplyEntityLighting(necklaceLighting); })));

            //create thorna belt
            CreateThornaBelt(Events, new TTime(0), columns, rows);

            //no trespassing!
            Events.Add(new GEvent(null, 0, 1, new ABound(Level.GetGridRect(Boundaries, 0, 5, 0, rows))));

            // Starts 3 seconds in. The Name "intro" is the key that the TChatF("intro") triggers
            // below wait on.
            Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AChat(
                new Chat("Welcome to The Necklace, a meager string of stones circling a dim star in the middle of nowhere.")) { Name = "intro" }));

            // Both this event and the next key off the intro chat. This one starts the music and
            // sets the first task, and the next one layers a comment on top.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"),
                new AMusic("outerRings"),
                new ATask("Head east to Thorna's build site.")));

            // Uses the same intro trigger as the music and task event, but with TriggerDelay 1.
            // The banter therefore follows them by that delay rather than firing together.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AComment(
                new Chat("You should be a tour guide.", Personas.You),
                new Chat("Who says I'm not?"))) { TriggerDelay = 1 });

            // Named "midway" and has no actions, so it serves only as a trigger. It fires when the
            // host crosses a strip at Boundaries.Left + 7500, oriented along Vector2.UnitY, with a
            // length of the level height plus 1250 and a width of 300.
            Events.Add(new GEvent("midway", 0, 1, new TBRect(new Vector2(Boundaries.Left + 7500, 0), Vector2.UnitY, Boundaries.Size.Y + 1250, 300f, ETargets.Host, 1, false, true)));

            // Spawns the "middlemen" group at an offset of (2000, 0) from the host, drawn from
            // krueglerArchetypes. The next event makes them invulnerable and disarmed with a value
            // of 5, so they cannot fight during the talk that follows.
            Events.Add(new GEvent(null, 0, 1, new TEventF("midway"), new ASpawnProceduralEntity("middlemen", ETargets.Host, new Vector2(2000, 0), EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1, 1, 0, 0, 3, 3, null, krueglerArchetypes)));
            Events.Add(new GEvent(null, 0, 1, new TEventF("midway"), new ABuff(ETargets.Middlemen, 5,
                BuffManager.E_Invulnerability, BuffManager.State_Disarm)));
            // TSpawnEvent matches the spawn name "middlemen" and waits 2 more. The camera move is
            // tagged "middlemen", which the TCameraArrive below matches. The host is made
            // invulnerable and cin-locked with a value of 3 while the camera travels.
            Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("middlemen"), new ACameraMove(ETargets.Middlemen, 1f, 1f, 950f, 1f, "middlemen", true),
                new ABuff(ETargets.Host, 3, BuffManager.E_Invulnerability, BuffManager.F_Hard, BuffManager.State_CinLock))
            { TriggerDelay = 2 });

            // The chat only starts once the camera has arrived. Its Name "nah" is shared by the
            // ambush spawn and the follow-up chat, so both start from its end.
            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("middlemen"), new AChat(
                new Chat("You lost?", Personas.Middleman),
                new Chat("Oh how helpful, a park ranger."),
                new Chat("In an asteroid field?", Personas.You),
                new Chat("Yeah, lots of asteroid fields are wildlife preserves."),
                new Chat("He's hanging quite a cannon on that ship.", Personas.You),
                new Chat("Must be to control the asteroid hopper population."),
                new Chat("Coincidently, asteroid hoppers are both space creatures and a derogatory term for people who try to claim an asteroid without a contract."),
                new Chat("Like what we're doing?", Personas.You),
                new Chat("I asked you a question!", Personas.Middleman),
                new Chat("Oh yeah, sorry. I'm trying to find the place to plant this space flail.", Personas.You),
                new Chat("There's supposed to be an altar on it.", Personas.You),
                new Chat("I know the place, but I won't let you do that.", Personas.Middleman),
                new Chat("This is Topa's Necklace, every rock is hers.", Personas.Middleman),
                new Chat("Well then, can you take me to see this Topa?", Personas.You),
                new Chat("Topa's the Tops. You wanna see her?  500,000 pKgs. I'll even accept your cruiser as payment.", Personas.Middleman),
                new Chat("Nah.", Personas.You))
            { Name = "nah" }));

            // The Rogue ambush is spawned relative to the host at Vector2.Zero, with 300 and
            // Math.PI / 2 as its spread values. The ATGen then runs Spawn and LookAt on each
            // ambusher, and the distort-sphere burst is tagged "stealth". Every manned entity is
            // cin-locked and invulnerable with a value of 4.5.
            Events.Add(new GEvent(null, 0, 1, new TChatF("nah"),
                new ASpawnProceduralEntity("ambush", ETargets.Host, Vector2.Zero, EnemyFaction, false, 1, 2f, 1f, .5f, .5f, .5f, 1f, 2, 300f, (float)Math.PI / 2, 2, 2, null, Archetype.Rogue),
                new ATGen(ETargets.Ambush, (e) => { e.Spawn(true, false, false); e.LookAt(ETargets.Host); }),
                new AParticleBurst(ETargets.Ambush, Vector3.Zero, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, 1f, true, 1f, 0, 1f, 0, 1f, 1, SBType.Ability, "stealth"),
                new ABuff(ETargets.Manned, 4.5f, BuffManager.E_Invulnerability, BuffManager.State_CinLock, BuffManager.F_Hard)));

            // The last Chat takes a lambda, so the key name comes from InputManager.GetMap when
            // the line is built for display rather than at init. A rebound key therefore shows
            // correctly. TriggerDelay 4 is shorter than the 4.5 lock above.
            Events.Add(new GEvent(null, 0, 1, new TChatF("nah"), new AChat(
                new Chat("You ready to pay yet?", Personas.Middleman),
                new Chat("What kind of discount would I get for killing you all?", Personas.You),
                new Chat(() => "Let's see if they'll cut Sages a deal. Press [" + InputManager.GetMap("Ability Slot - Sage") + "] to activate our Sage ability."))
            { Name = "kill" })
            { TriggerDelay = 4 });

            // After the "kill" chat, the non-host manned entities are disabled with a value of 1.
            // A nested event adds "Defeat ambush." once the host activates any ability whose
            // IsSageAbility is true. The TSynch pairs that activation against ambushKilled in the
            // same order the bonuses use against thornaReached.
            Events.Add(new GEvent(null, 0, 1, new TChatF("kill"),
                new ATask(() => "Press [" + InputManager.GetMap("Ability Slot - Sage") + "] to activate your Sage Ability."),
                new ABuff(ETargets.NonHostManned, 1f, BuffManager.State_Disable),
                new AEvent(new GEvent(null, 0, 1, new TSynch(1f, new TEventF("ambushKilled"), new TAbilityActivation(ETargets.Host, new EAbilities(a => a.IsSageAbility), 1)),
                    new ATask("Defeat ambush.")))));

            // A count of 5 on TKill for non-host manned entities. The 3-second delay keeps the
            // remark from overlapping the kill itself.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.NonHostManned, 5), new AComment(
                new Chat("Looks like some of these guys have some new toys!", Personas.You),
                new Chat("We're not in the Litter Glitter anymore.")))
            { TriggerDelay = 3 });

            // ambushKilled is created only inside the "kill" chat's actions. The
            // TEventF("ambushKilled") on the next line and the TSynch above therefore refer to an
            // event that exists only after that chat.
            Events.Add(new GEvent(null, 0, 1, new TChatF("kill"), new AEvent(new GEvent("ambushKilled", 0, 1, new TKill(ETargets.Ambush)))));
            // The parameterless ABound is issued with the task that sends the host east. The
            // thornaReached circle has radius 300 and is centred at Boundaries.Right +
            // ThornaOffset.X, Boundaries.Bottom + ThornaOffset.Y. Meddling Middlemen spawns the
            // player at this same expression, so both must change together.
            Events.Add(new GEvent(null, 0, 1, new TEventF("ambushKilled"),
                new ATask("Head east to Thorna's build site."),
                new ABound(),
                new AEvent(new GEvent("thornaReached", 0, 1, new TBCircle(300, new Vector2(Boundaries.Right + ThornaOffset.X, Boundaries.Bottom + ThornaOffset.Y), ETargets.Host, 1, true, true, false))))
            { TriggerDelay = 3 });

            // Armed from the "kill" chat. It passes 10 where single events pass 1, uses a 22 time
            // trigger, and caps wave spawns with MaxEntityClamp 3 at a 2500 spread.
            Events.Add(new GEvent(null, 0, 1, new TChatF("kill"), new AEvent(
                new GEvent(null, 0, 10, new TTime(22), new ASpawnProceduralEntity("wave", ETargets.Host, new Vector2(2000, 0), EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1, 2, 2500f, (float)Math.PI / 2, 2, 3, null) { MaxEntityClamp = 3 }))));

            // Losing one host life fails the mission with "K.I.A". The same pattern with the same
            // 3 delay closes every mission block here that ends in AMissionFailure("K.I.A").
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            // The mission ends 1 after the host enters the Thorna circle. The bonus events below
            // use the same thornaReached event as their second trigger.
            Events.Add(new GEvent(null, 0, 1, new TEventF("thornaReached"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            // Per its own description, the bonus is awarded when thornaReached arrives without a
            // host collision having fired first. The next line uses the same TSynch pattern with
            // TTime(75): reaching Thorna at 70 seconds qualifies, and at 80 does not.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TCollision(ETargets.Host), new TEventF("thornaReached")), new ABonusPlex(ETargets.Host, "Never Tell Me the Odds", 1500, "Complete mission without colliding with any asteroids.")));
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TTime(75), new TEventF("thornaReached")), new ABonusPlex(ETargets.Host, "Cutting through the Chase", 1000, "Complete mission in 75 seconds or less.")));






            // The values are reassigned although they already hold 3 and 12. This keeps the block
            // correct if The Necklace's grid is changed, because CreateBounds, CreateThornaBelt
            // and the grid rect below read them.
            rows = 3;
            columns = 12;
            // Same hull filter as The Necklace: only a hull with F3_Ericthonius's ID is accepted.
            // This constructor call passes no hangar or briefing chats.
            MeddlingMiddlemen = new Mission(
                     "Meddling Middlemen", 0, 0,
                     Level.CreateBounds(columns, rows),
                    FactionType.CIR, null, 250f, true, false, false, null, true,
                    Rank2E, HullSelectType.Limited,
                    new InstanceBool<Hull>(h2 => h2.ID == HullManager.F3_Ericthonius.ID));

            // Starts the player at the same Thorna point that ended The Necklace, Boundaries.Right
            // + ThornaOffset.X and Boundaries.Bottom + ThornaOffset.Y.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(
               new Vector2(Boundaries.Right + ThornaOffset.X, Boundaries.Bottom + ThornaOffset.Y),
               FriendlyFaction, 1, 2f, 1f, true, null, (float)(Math.PI / 2))));

            // Same opening as The Necklace: permanent Act II support buffs, and the camera
            // snapping to the local ship at time 0.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.S_EnergyRegenMult50, BuffManager.S_DamageRecievedReduction10),
                new AGen(() =>
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                })));

            //set lighting
            Events.Add(new GEvent(null, 0, 1, new TTime(), new AGen(() => { SatelliteManager.MultiplyEntityLighting(necklaceLighting); })));


            //create thorna belt
            CreateThornaBelt(Events, new TTime(0), columns, rows);

            // With columns = 12, the first column argument evaluates to 12 - 3 = 9, paired with 3.
            // The rect is therefore tied to the last columns of the grid around the Thorna spawn,
            // and it follows the grid if columns changes.
            Events.Add(new GEvent(null, 0, 1, new ABound(Level.GetGridRect(Boundaries, (ushort)(columns - 3), 3, 0, rows)))); //no eavesdropping

            // The intro chat, named "intro", starts after 3 seconds. The music, task and first
            // wave below all key off it.
            Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AChat(
                new Chat("No way we can call in the artisanal space-flail shrine builders with all these meddling middlemen around."),
                new Chat("Guess we're gonna have to bargain some more.", Personas.You))
            {
                Name = "intro",
            }));

            // Sets the wave-clearing task and switches the music when the intro ends.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AMusic("talon"), new ATask("Defeat all waves of Middlemen.")));

            // The first "wave" spawn, drawn from nonSpook archetypes with spawn counts 1 and 2, a
            // 2500 spread and a zero angle. Its name is what the TKill(ETargets.Wave) triggers
            // below count against.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new ASpawnProceduralEntity("wave", ETargets.Host, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1, 2, 2500f, 0, 2, 3, null, nonSpook)));

            // Named "waves". It passes 3 where single events pass 1, and its spawn uses 1 and 3
            // plus NumSpawnDelta 1. Each wave kill triggers it after 6, and TEventF("waves") below
            // waits on its name.
            Events.Add(new GEvent("waves", 0, 3, new TKill(ETargets.Wave), new ASpawnProceduralEntity("wave", ETargets.Host, Vector2.Zero, EnemyFaction, true, 1, 2f, 1f, 0.5f, 0.5f, 0.5f, 1, 3, 2500f, 0, 2, 3, null, nonSpook) { NumSpawnDelta = 1 }) { TriggerDelay = 6 });
            // Holds three AComment actions with NumActionsPerTrigger set to 1. The 3 delay follows
            // a wave kill.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Wave),
                new AComment(new Chat("Haggling is dangerous in the stratums.")),
                new AComment(new Chat("Gotta admire their commitment.")),
                new AComment(new Chat("So many lives lost over a pebble in a sea of stones..."), new Chat("Typical Solarian behavior.")))
            { TriggerDelay = 3, NumActionsPerTrigger = 1 });

            // wavesComplete is only armed after "waves" has fired. Its own TKill(ETargets.Wave)
            // therefore counts the waves spawned after that point, not the earlier ones.
            Events.Add(new GEvent(null, 0, 1, new TEventF("waves"), new AEvent(new GEvent("wavesComplete", 0, 1, new TKill(ETargets.Wave)))));
            // The closing chat is named "end". The mission end, the silent-sage bonus and the
            // collision bonus all wait on TChatF("end"), so renaming it breaks all three.
            Events.Add(new GEvent(null, 0, 1, new TEventF("wavesComplete"), new AChat(
                new Chat("This is getting us nowhere. Let's cut out the middlemen."),
                new Chat("Find this Topa person? But where is she?", Personas.You),
                new Chat("I've triangulated the most likely location of her base from all the middlemen's nav computers we've been wiping off our windshield."))
            {
                Name = "end"
            })
            {
                TriggerDelay = 5
            });

            // Same K.I.A failure as the other missions: one depleted host life, delay 3.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            // AddSilentSageBonus is given the host, the end chat trigger and 2000. The next line
            // adds a collision bonus also worth 2000, using the same TSynch pairing as The
            // Necklace.
            AddSilentSageBonus(Events, ETargets.Host, new TChatF("end"), 2000);
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TCollision(ETargets.Host), new TChatF("end")), new ABonusPlex(ETargets.Host, "3720 to 1", 2000, "Complete mission without colliding with any asteroids.")));









            // 16 columns instead of 12, so CreateBounds, CreateTopaBelt and every column-based
            // rect below work on a longer grid.
            rows = 3;
            columns = 16;
            // HullSelectType.Free with no hull filter. The object initializer sets HangarChat and
            // a BGTypeOffset of 1 after the constructor runs.
            TopaTopperAndHerMiddlemen = new Mission(
                     "Topa Topper and her Middlemen", 0, 0,
                     Level.CreateBounds(columns, rows),
                    FactionType.CIR, null, 250f, true, false, false, null, true,
                    Rank2E, HullSelectType.Free)
            {
                HangarChat = new AChat(
                    new Chat("How are you liking the F3 Erichthonius?"),
                    new Chat("Zarix's crate had schematics for every kind of Rank 3 hull."),
                    new Chat("As my gift to you for finding us a way out of The Litter Glitter, I've had all of the hulls constructed at the cost of my own secret PBC reserves."),
                    new Chat("How could you possibly have kept these reserves secret from me?", Personas.You),
                    new Chat("Space Age Somnambulism. Powerful stuff."),
                    new Chat("Heck, you could plan your own surprise birthday party."),
                    new Chat("Anyway, to browse our ships, press \"Select Hull.\""),
                    new Chat("They'll be sorted all nice and neat according to archetype for us.")),
                BGTypeOffset = 1f,
            };

            // Same spawn point and facing as The Necklace, 1250 from the left and 50 below the
            // top.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(
               new Vector2(Boundaries.Left + 1250, Boundaries.Top + 50f),
               FriendlyFaction, 1, 2f, 1f, true, null, (float)(Math.PI / 2))));

            // Only the Act II buff this time. The lighting call sits inside the same AGen with a
            // literal 0.1 instead of a separate event using necklaceLighting.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                new AGen(() =>
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    SatelliteManager.MultiplyEntityLighting(0.1f);
                })));

            //create topa belt
            CreateTopaBelt(Events, new TTime(0), columns, rows);

            // Takes the rect for columns 0 to 3, shifts it 2500 left with AdjustPosition, and
            // passes 2f as a second value. The barrier therefore sits behind the spawn rather than
            // over it.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABound(Level.GetGridRect(Boundaries, 0, 3, 0, rows).AdjustPosition(new Vector2(-2500, 0)), 2f)));

            // The intro chat after 3 seconds, named "intro", which the task and topaReached setup
            // wait for.
            Events.Add(new GEvent(null, 0, 1, new TTime(3), new AChat(
                new Chat("This seems like a lot of work for a guy we hardly knew."),
                new Chat("I guess successful bounty hunters don't keep many friends.", Personas.You),
                new Chat("That's statistically accurate."),
                new Chat("Maybe someday you'll wanna build me a shrine in your will."),
                new Chat("You have a lifetime to convince me.", Personas.You))
            { Name = "intro" }));

            // "nearTopa" is a 1e+08-long strip at Boundaries.Right - 1250 with width 1250. It
            // carries a parameterless ABound, matching the existing "no trespassing" note, and the
            // alice chat below keys off it.
            Events.Add(new GEvent("nearTopa", 0, 1, new TBRect(new Vector2(Boundaries.Right - 1250, 0), Vector2.UnitY, 1e+08f, 1250f, ETargets.Host, 1, false, true), new ABound())); //no trespassing!
            // "stopSpawns" sits at Boundaries.Right - 3750, which is 2500 units west of the
            // nearTopa line. A host heading east crosses it first, so the wave spawning is cut off
            // before the census chat.
            Events.Add(new GEvent("stopSpawns", 0, 1, new TBRect(new Vector2(Boundaries.Right - 3750, 0), Vector2.UnitY, 1e+08f, 1250f, ETargets.Host, 1, false, true)));

            // topaReached uses radius 150, half the 300 used for Thorna and the hermit. The host
            // has to get closer to the manor point at Boundaries.Right + TopaOffset.X,
            // Boundaries.Bottom + TopaOffset.Y.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AMusic("distantOrbit"), new ATask("Head to Topa's manor."),
                new AEvent(new GEvent("topaReached", 0, 1, new TBCircle(150, new Vector2(Boundaries.Right + TopaOffset.X, Boundaries.Bottom + TopaOffset.Y), ETargets.Host, 1, true, true, false)))));

            // Passes 255 where single events pass 1. TSynch pairs stopSpawns with TTime(18) in the
            // same order as the bonus pairs, so spawning is bounded by the stopSpawns line.
            // MaxEntityClamp is 3.
            Events.Add(new GEvent(null, 0, 255, new TSynch(1f, new TEventF("stopSpawns"), new TTime(18)),
                new ASpawnProceduralEntity("wave", ETargets.Host, new Vector2(2000, 0), EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1, 2, 2000f, (float)Math.PI / 2, 2, 3, null) { MaxEntityClamp = 3 }));

            // Runs 3 after nearTopa, and its Name "alice" is one of the two triggers of the
            // meeting dialogue.
            Events.Add(new GEvent(null, 0, 1, new TEventF("nearTopa"), new AChat(
                new Chat("Here's something you might find interesting, according to the Austrellis 5 census records..."),
                new Chat("This \"Topa A. Topper\" we're looking for is Zarix's great-great-great-great grand daughter."),
                new Chat("Oh? What's the \"A\" stand for?", Personas.You),
                new Chat("Alice."),
                new Chat("Hmm... That's somehow disappointing.", Personas.You),
                new Chat("Unfantastic."))
            { Name = "alice" })
            { TriggerDelay = 3 });

            // Here the AChat comes before its triggers. Both TEventF("topaReached") and
            // TChatF("alice") are listed, tying the meeting to reaching the manor and to the
            // census chat. TriggerDelay 0 starts it without a pause.
            Events.Add(new GEvent(null, 0, 1, new AChat(
                new Chat("This looks like the place."),
                new Chat("Oh really? How can you tell?", Personas.You),
                new Chat("..."),
                new Chat("So I hear that I have you to thank for trimming the fat of my organization.", Personas.Topa),
                new Chat("Some of these middlemen can be more middley than others.", Personas.Topa),
                new Chat("To what reason do I owe this unexpected service?", Personas.Topa),
                new Chat("Are you the woman to speak to about getting the rights for an asteroid?", Personas.You),
                new Chat("I own every rock on the block if that's what you're talkin' about.", Personas.Topa),
                new Chat("Whaddya want with it?", Personas.Topa),
                new Chat("I wanna build a shrine to a space flail on it.", Personas.You),
                new Chat("Hah, a door-to-door comedian!", Personas.Topa),
                new Chat("What if I told you it was the dying wish of your ancestor, Zarix?", Personas.You),
                new Chat("...", Personas.Topa),
                new Chat("Do you remember your great-great-great-great grandfather?", Personas.Topa),
                new Chat("I don't even know who my father is.", Personas.You),
                new Chat("Then what makes you think I'd give up one of my rocks so some footnote can build a shrine to his flail?", Personas.Topa),
                new Chat("I believe the Solarian adage \"respect your elders\" is appropriate here."),
                new Chat("Don't you respect your ancestors?", Personas.You),
                new Chat("I might if he weren't such a tube of nut paste.", Personas.Topa),
                new Chat("Tell ya what, we may actually be able to work out a deal.", Personas.Topa),
                new Chat("There's this one rock in my necklace... a grain of gravel really... infested with a hermit.", Personas.Topa),
                new Chat("You get rid of him, and I'll let you build your shrine.", Personas.Topa),
                new Chat("Whaddya say? We got a trade?", Personas.Topa),
                new Chat("Fine. I'll get rid of your hermit for you.", Personas.You))
            { Name = "end" },
                new TEventF("topaReached"), new TChatF("alice"))
            { TriggerDelay = 0 });

            // When the end chat finishes, the host is cin-locked with a hard, no-graphic buff
            // using a value of 3, about the span before the delayed mission end.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new ABuff(ETargets.Host, 3f, BuffManager.F_HardNoGraphic, BuffManager.State_CinLock)));

            // K.I.A failure as in the other missions.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            // Two helper bonuses are both tied to the end chat: silent sage for 2000 and no repair
            // cost for 3000.
            AddSilentSageBonus(Events, ETargets.Host, new TChatF("end"), 2000);
            AddNoRepairCostBonus(Events, ETargets.Host, new TChatF("end"), 3000);









            // A 5-by-5 grid, square and much smaller than the belt missions.
            rows = 5;
            columns = 5;
            TheHermit = new Mission(
                     "The Hermit", 0, 0,
                     Level.CreateBounds(columns, rows),
                    FactionType.CIR, null, 250f, true, false, false, null, true,
                    Rank2E, HullSelectType.Free);

            // The player starts 50 right of Boundaries.Right and 1250 below Boundaries.Bottom,
            // facing Math.PI (west) toward the hermit's rock.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(
               new Vector2(Boundaries.Right + 50f, Boundaries.Bottom + 1250f),
               FriendlyFaction, 1, 2f, 1f, true, null, (float)Math.PI)));

            // Act II buff, the camera on the local ship, and a lighting factor of 0.2 set in the
            // same AGen.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                new AGen(() =>
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    SatelliteManager.MultiplyEntityLighting(0.2f);
                })));

            //create hermit belt
            CreateHermitBelt(Events, new TTime(0), columns, rows);

            // The intro chat after 3 seconds. The hermitReached circle is only armed when it ends.
            Events.Add(new GEvent(null, 0, 1, new TTime(3), new AChat(
                new Chat("What kinda person would willfully live around Topa Topper and her middlemen?"),
                new Chat("Guess we're about to find out...", Personas.You))
            { Name = "intro" }));

            // hermitReached is centred on Boundaries.Left + HermitOffset.X, Boundaries.Bottom +
            // HermitOffset.Y with radius 300. The hermit spawns at exactly this point on the next
            // event, so the two expressions must stay equal.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AMusic("solipso"), new ATask("Head to Hermit's Rock."),
                new AEvent(new GEvent("hermitReached", 0, 1, new TBCircle(300, new Vector2(Boundaries.Left + HermitOffset.X, Boundaries.Bottom + HermitOffset.Y), ETargets.Host, 1, true, true, false)))));

            // The hermit is created on arrival as an enemy on a G5_Luciern hull from
            // HullManager.DH tagged "Hermit". It gets a permanent HP boost, and then, later in the
            // action list, the ATGen renames it and calls FullRecover.
            Events.Add(new GEvent(null, 0, 1, new TEventF("hermitReached"),
                new AMusic("extinguisher"),
                new ASpawnTemplateEntity("hermit", null, new Vector2(Boundaries.Left + HermitOffset.X, Boundaries.Bottom + HermitOffset.Y), EnemyFaction, true, 1, 2f, 1f, 1f, .5f, .5f, 1, 1, 0, 0, null, HullManager.DH(HullManager.G5_Luciern, "Hermit")),
                new ABuff(ETargets.Hermit, float.MaxValue, BuffManager.S_HPBoost100),
                new ATGen(ETargets.Hermit, (e) => { e.Name = "The Hermit"; e.FullRecover(false); })));

            // hermitBested fires once ETargets.Hermit activates the ability whose ID is
            // Passive_CriticalTimeLoop. The EAbilities filter is built from that one-element
            // ushort array.
            Events.Add(new GEvent("hermitBested", 0, 1, new TAbilityActivation(ETargets.Hermit, new EAbilities(new ushort[] { AbilityManager.Passive_CriticalTimeLoop.ID }), 1)));

            // exposedSage is armed only after the host reaches the hermit. A sage ability used on
            // the way there is therefore not counted.
            Events.Add(new GEvent(null, 0, 1, new TEventF("hermitReached"), new AEvent(
                new GEvent("exposedSage", 0, 1, new TAbilityActivation(ETargets.Host, new EAbilities(a => a.IsSageAbility), 1)))));

            // beginTalk has only an ANull action and lists both hermitBested and exposedSage as
            // triggers. Its second argument is 1 where the other events pass 0.
            Events.Add(new GEvent("beginTalk", 1, 1, new ANull(), new TEventF("hermitBested"), new TEventF("exposedSage")));

            // AMusic with no arguments is issued at the start of the talk. The camera move uses 10
            // and is tagged "hermit", and every NonSuperEntity is made invulnerable and cin-locked
            // with float.MaxValue.
            Events.Add(new GEvent(null, 0, 1, new TEventF("beginTalk"),
                new AMusic(),
                new ACameraMove(ETargets.Hermit, 10f, 1f, 800f, 1f, "hermit", true),
                new ABuff(ETargets.NonSuperEntity, float.MaxValue, BuffManager.E_Invulnerability, BuffManager.F_HardNoGraphic, BuffManager.State_CinLock)));

            // Begins once the "hermit" camera move arrives, 1 later. It is named "end", so the
            // mission end below keys off it.
            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("hermit"), new AChat(
                new Chat("Oh my, my! Pardons. I had you figured for a middleman.", Personas.Hermit),
                new Chat("Shoulda known better. That girl ain't sent a meaty one my way in a while. Just the ribby ones she wants weeded.", Personas.Hermit),
                new Chat("What brings you to this quad, stranger?", Personas.Hermit),
                new Chat("Keeping a promise to an old friend.", Personas.You),
                new Chat("That so? Nice to see folks rememberin' old friends these days.", Personas.Hermit),
                new Chat("It's tough when they're in another galaxy; might just be hours away, but somehow all that space makes 'em feel more distant, doesn't it?", Personas.Hermit),
                new Chat("What kinda promise are you keepin' -- if ya don't mind my badgerin'.", Personas.Hermit),
                new Chat("It's complicated...", Personas.You),
                new Chat("Complicated like free-handin' Fractal Astronomy or explainin' your love for tingly corn juice in a fruit jar to your lady friend?", Personas.Hermit),
                new Chat("Erm, more like the second one, I suppose.", Personas.You),
                new Chat("Ah, well that is complicated then.", Personas.Hermit),
                new Chat("Lemme guess my involvement: an eviction notice?", Personas.Hermit),
                new Chat("More or less.", Personas.You),
                new Chat("Say no more. If you want me gone, just get me a new rock.", Personas.Hermit),
                new Chat("I don't think Topa will approve. She seems to want The Necklace all to herself.", Personas.You),
                new Chat("'Course, but not every rock in the system's a part of her necklace.", Personas.Hermit),
                new Chat("There's a comet pathin' not far from here. Go wrangle it for me.", Personas.Hermit))
            { Name = "end" })
            { TriggerDelay = 1 });

            // K.I.A failure on one depleted host life.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            // The bonus keys only off hermitBested, the hermit's critical time loop. The bonus
            // text ties this to not using a sage ability.
            Events.Add(new GEvent(null, 0, 1, new TEventF("hermitBested"), new ABonusPlex(ETargets.Host, "Ol' Fashin' Mashin'", 2000, "Best the hermit without using a sage ability.")));









            // Another 5-by-5 grid. This constructor call adds null, null, null, false and true
            // after HullSelectType.Free, which the other missions leave out.
            rows = 5;
            columns = 5;
            ToCatchAComet = new Mission(
                     "To Catch a Comet", 0, 0,
                     Level.CreateBounds(columns, rows),
                    FactionType.CIR, null, 250f, true, false, false, null, true,
                    Rank2E, HullSelectType.Free, null, null, null, false, true)
            {
                HangarChat = new AChat(
                    new Chat("If we're gonna have to lasso us a space rock, we're probably better off in a Grappler."),
                    new Chat("The G2 Link's loadout should still be in full garbage-grappling mode, unless you fiddled with it. Might work well for this mission."),
                    new Chat("But you seem to be fond of flying all of our ships like bumper cars, so the choice is yours!")),
            };

            // The player starts at the hermit point offset by 400 and 300, facing -Math.PI / 2.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(
               new Vector2(Boundaries.Left + HermitOffset.X + 400f, Boundaries.Bottom + HermitOffset.Y + 300f),
               FriendlyFaction, 1, 2f, 1f, true, null, (float)(-Math.PI / 2))));

            // Host buffs plus the 0.2 lighting and camera snap at time 0. S_Quicken25 appears
            // twice in the argument list.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff, BuffManager.S_Quicken25, BuffManager.S_Quicken25),
                new AGen(() =>
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    SatelliteManager.MultiplyEntityLighting(0.2f);
                })));

            //create hermit belt
            CreateHermitBelt(Events, new TTime(0), columns, rows);

            // This time the hermit is friendly. It is spawned with ETargets.Host as reference and
            // an offset of (-125, -125), where The Hermit passed null and an absolute point. Mass
            // multiplied by 4, invulnerability and cin lock keep it fixed as the target the comet
            // is brought back to.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new ASpawnTemplateEntity("hermit", ETargets.Host, new Vector2(-125, -125), FriendlyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1, 1, 0, 0, null, HullManager.DH(HullManager.G5_Luciern, "Hermit")),
                new ABuff(ETargets.Hermit, float.MaxValue, BuffManager.E_Invulnerability, BuffManager.State_CinLock, BuffManager.S_MultiplyMass4, BuffManager.F_HardNoGraphic),
                new ATGen(ETargets.Hermit, (e) => { e.Name = "The Hermit"; e.LookDir(Vector2.UnitY); })));

            // This single vector feeds both the comet's starting velocity and the intercept test
            // at "intercepted". Change it here so the two stay equal, or the intercept check fires
            // at once or never.
            Vector3 cometVel = new Vector3(4, 0, 0);

            // The comet is placed at Boundaries.Left, 1250 beyond Boundaries.Top, made
            // invulnerable, and given cometVel. Its priority is adjusted with 2, 2 and true.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new AWObject("comet", null, new Vector2(Boundaries.Left, Boundaries.Top - 1250f), WObjectData.Comet, 0f, 1, 1),
                new ABuff(ETargets.Comet, float.MaxValue, BuffManager.E_Invulnerability),
                new ATGen(ETargets.Comet, (e) => { e.SetVelocity(cometVel); }),
                new APriorityAdjust(ETargets.Comet, 2f, 2f, true)));

            // After 1, the camera pans to the comet, tagged "comet". Two emitters with a 1e+08
            // lifetime are attached in BrightCIRBlue: the first scaled to the comet's radius times
            // 1.25, the second at 1.
            Events.Add(new GEvent(null, 0, 1, new TTime(1),
                new ACameraMove(ETargets.Comet, 1f, 2f, 950f, 1f, "comet", true),
                new ATGen(ETargets.Comet, (e) => { ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_Overload, 1e+08f, TempEmitterDataManager.Comet, DrawUtil.BrightCIRBlue, e, e.GetRadius() * 1.25f, 0.5f); }),
                new ATGen(ETargets.Comet, (e) => { ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic, 1e+08f, TempEmitterDataManager.Overheat, DrawUtil.BrightCIRBlue, e, 1f, 1f); })));

            // The intro chat starts 0.25 after the camera reaches the comet. Its end sets the task
            // and music.
            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("comet"), new AChat(
                new Chat("Let's catch this ice cube before it slips away."))
            { Name = "intro" })
            { TriggerDelay = 0.25f });

            // The nested circle has radius 1 between the comet and the host, with a count of 2. It
            // has no name and no action.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AMusic("theCrunch"), new ATask("Intercept comet before it escapes."),
                new AEvent(new GEvent(null, 0, 1, new TBCircle(1f, ETargets.Comet, ETargets.Host, 2, true, true, false)))));

            // "intercepted" is true as soon as the comet's velocity differs from cometVel. Vector3
            // inequality compares each component exactly, so any change, for example (4, 0.01, 0)
            // after a touch, counts as an intercept.
            Events.Add(new GEvent("intercepted", 0, 1, new TTGen(ETargets.Comet,
                    new InstanceBool<Entity>(e2 => e2.SimulationState.Velocity != cometVel), 1, true),
                new AChat(new Chat("Now lets get this thing back to the hermit."))));

            // The same TSynch ordering as the bonuses: the comet reaching the zero-width line at
            // Boundaries.Right before "intercepted" fires the mission's "fail" event. At 4 units
            // per step along +X, it starts from Boundaries.Left.
            Events.Add(new GEvent("fail", 0, 1, new TSynch(1f, new TEventF("intercepted"),
                new TBRect(new Vector2(Boundaries.Right, 0), Vector2.UnitY, 1e+08f, 0f, ETargets.Comet, 1, false, true))));

            // After the intercept, cometWrangled fires when the comet comes within 200 of the
            // hermit. A second, unnamed circle of the same radius is armed for the host.
            Events.Add(new GEvent(null, 0, 1, new TEventF("intercepted"),
                new ATask("Wrangle comet back to the hermit."),
                new AEvent(new GEvent("cometWrangled", 0, 1, new TBCircle(200, ETargets.Hermit, ETargets.Comet, 1, false, true, false))),
                new AEvent(new GEvent(null, 0, 1, new TBCircle(200, ETargets.Hermit, ETargets.Host, 1, true, true, false)))));

            // The dampening beam on the comet is owned by the hermit via Owner, so it comes from
            // the hermit once the comet arrives.
            Events.Add(new GEvent(null, 0, 1, new TEventF("cometWrangled"), new ABuff(ETargets.Comet, float.MaxValue, BuffManager.F_DampeningBeam) { Owner = ETargets.Hermit }));
            // One step after cometWrangled, the camera holds on the hermit with float.MaxValue.
            // The "hermit" tag is matched by the chat below.
            Events.Add(new GEvent(null, 0, 1, new TEventF("cometWrangled"), new ACameraMove(ETargets.Hermit, float.MaxValue, 1f, 950f, 1f, "hermit", true)) { TriggerDelay = 1 });

            // The final chat, named "end", drives the mission end and the time bonus.
            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("hermit"), new AChat(
                new Chat("Back already? Color me stirred.", Personas.Hermit),
                new Chat("Can I ask you a question with no offense meant? What are you exactly?", Personas.Hermit),
                new Chat("You may ask, but I don't know how to answer.", Personas.You),
                new Chat("Hmm, well you can start by sayin' you're a Sage. Who taught you?", Personas.Hermit),
                new Chat("A man named Solipso.", Personas.You),
                new Chat("...", Personas.Hermit),
                new Chat("Solipso? As in, Algray Solipso?", Personas.Hermit),
                new Chat("Yeah, you know him?", Personas.You),
                new Chat("Not personally, but I reckon every Sage knows of him.", Personas.Hermit),
                new Chat("He's a big deal?", Personas.You),
                new Chat("You might say that. He's the first non-Sophian Sage there ever was.", Personas.Hermit),
                new Chat("Brought corona's to all us folks without the curly horns; a real star-sized bur in the CIR's backside!", Personas.Hermit),
                new Chat("Fate was smilin' at you good n' wide to meet him.", Personas.Hermit),
                new Chat("It's an honor to be evicted by you.", Personas.Hermit),
                new Chat("Sorry. I wouldn't be doing this if it weren't for Topa.", Personas.You),
                new Chat("It's the only way she'll let me build Zarix's shrine on the other side of The Necklace.", Personas.You),
                new Chat("She promised you a rock in exchange for bootin' me off mine?", Personas.Hermit),
                new Chat("In so many words, yes.", Personas.You),
                new Chat("You can't trust that chickadee with a carton of spoiled milk.", Personas.Hermit),
                new Chat("But I reckon I've got a solution. Before that, lemme teach somethin' atcha: a little macro to keep the Middlemen's missiles away.", Personas.Hermit))
            { Name = "end" })
            { TriggerDelay = 1 });

            // K.I.A failure on one depleted host life.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            // The escape failure carries a second line suggesting a hangar rethink, and it keys
            // off the "fail" event defined above.
            Events.Add(new GEvent(null, 0, 1, new TEventF("fail"), new AMissionFailure("Comet got away.", "You can return to the hangar to rethink your ship selection and layout.")));
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });
            // Reaching the end chat within 105 seconds earns the bonus. At 100 seconds it is
            // awarded, and at 110 it is not.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TTime(105), new TChatF("end")), new ABonusPlex(ETargets.Host, "Comet Cowboy", 2500, "Complete mission in 105 seconds or less.")));









            // The helper receives TChatF("intro") and TChatF("end"), which the two chats below
            // satisfy by name. The title passed in, "Particle Command", is then replaced by "Sage
            // Shield".
            ParticleCommand = CreateParticleCommandMission("Particle Command", new TChatF("intro"), new TChatF("end"), false);
            ParticleCommand.Name = "Sage Shield";

            // The intro chat after 3 seconds. Its Name "intro" is the trigger handed to
            // CreateParticleCommandMission.
            Events.Add(new GEvent(null, 0, 1, new TTime(3), new AChat(
                new Chat("Makin' a macro to stop an attack's easy cause we ain't gotta worry about what won't hurt us, right?", Personas.Hermit),
                new Chat("Well...", Personas.You),
                new Chat("That's not a jar of ponderin'! I mean it clear and literal.", Personas.Hermit),
                new Chat("At this magnification, rockets and lasers, mass and energy, are all the same.", Personas.Hermit),
                new Chat("Stop enough of it here, and the waves or atoms tryin' to form at higher levels will sink into the nothing-noise. You twig?", Personas.Hermit),
                new Chat("I see you're talking words, but I'm not sure communication is occurring.", Personas.You),
                new Chat("Shoot the bad orbs before they get atcha!", Personas.Hermit))
            { Name = "intro" }));

            // Keyed to an event named "win", with a 7 delay. The chat is named "end" to match the
            // end trigger passed to the helper.
            Events.Add(new GEvent(null, 0, 1, new TEventF("win"), new AChat(
                new Chat("Let's see the middlemen wedge a missile through that now.", Personas.Hermit),
                new Chat("Your bubble's gonna be tighter than a Mohmish squint.", Personas.Hermit))
            { Name = "end" })
            { TriggerDelay = 7 });

            // Both equipment rewards fire on "win": the shield macro here and Salvation on the
            // next line.
            Events.Add(new GEvent(null, 0, 1, new TEventF("win"), new ABonusEQ(ETargets.Host, null, EquipmentManager.Cor_ShieldMacro.ID)));
            Events.Add(new GEvent(null, 0, 1, new TEventF("win"), new ABonusEQ(ETargets.Host, null, EquipmentManager.Cor_Salvation.ID)));









            // A 3-by-12 grid again, the same size as The Necklace, so CreateThornaBelt builds a
            // belt of that size.
            rows = 3;
            columns = 12;
            // The hangar chat is passed positionally after a null argument, rather than through an
            // initializer as in the Topa and comet missions.
            Relocated = new Mission(
                     "Relocated", 0, 0,
                     Level.CreateBounds(columns, rows),
                    FactionType.CIR, null, 250f, true, false, false, null, true,
                    Rank2E, HullSelectType.Free, null,
                    new AChat(
                        new Chat("If you wanna load up the macro we learned from that old codger, just pop it into your corona, which is that little crystal-like node at the bottom-left corner of the template."),
                        new Chat("Or you could keep using Time Levee. I'm sure his feelings will weather the rebuff.")));

            // The same spawn point as The Necklace, but it passes 3f where the other spawns pass
            // 2f.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(
               new Vector2(Boundaries.Left + 1250, Boundaries.Top + 50f),
               FriendlyFaction, 1, 3f, 1f, true, null, (float)(Math.PI / 2))));

            // Only the Act II buff. Lighting is set by the separate necklaceLighting event below.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABuff(ETargets.Host, float.MaxValue, BuffManager.S_ActIIBuff),
                new AGen(() =>
                {
                    CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                })));

            //set lighting
            Events.Add(new GEvent(null, 0, 1, new TTime(), new AGen(() => { SatelliteManager.MultiplyEntityLighting(necklaceLighting); })));

            //create thorna belt
            CreateThornaBelt(Events, new TTime(0), columns, rows);

            // A friendly hermit at (0, 150) from the host, named and heavily buffed: HP boost, 75
            // percent damage reduction, an HP regeneration multiplier, and heat and energy
            // power-ups.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new ASpawnTemplateEntity("hermit", ETargets.Host, new Vector2(0, 150), FriendlyFaction, true, 1, 1f, 1f, 1f, .5f, .5f, 1, 1, 0, 0, null, HullManager.DH(HullManager.G5_Luciern, "Hermit")),
                new ATGen(ETargets.Hermit, (e) => { e.Name = "The Hermit"; }),
                new ABuff(ETargets.Hermit, float.MaxValue, BuffManager.S_HPBoost100, BuffManager.S_DamageRecievedReduction75, BuffManager.S_HPRegenMultiplier_9999, BuffManager.S_PowerUpHeat, BuffManager.S_PowerUpEnergy)));

            // The path for FFactions has a single point at Vector2.Zero and is attached to the
            // host. It uses 8, 0.5 and 1 as its values.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new APath(FFactions, 8f, 0.5f, 1f, true, new Vector2[] { Vector2.Zero }) { AttachTo = ETargets.Host }));

            // The same barrier as the Topa mission: columns 0 to 3 shifted 2500 left, with 2f.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new ABound(Level.GetGridRect(Boundaries, 0, 3, 0, rows).AdjustPosition(new Vector2(-2500, 0)), 2f)));

            // The intro chat after 3 seconds, named "intro", which the task line waits for.
            Events.Add(new GEvent(null, 0, 1, new TTime(3), new AChat(
                new Chat("The plan's simple: I'll move my shack over to this other rock and keep your friend's shrine safe as long as my thread flows.", Personas.Hermit),
                new Chat("Sounds good. What should I do with the comet then?", Personas.You),
                new Chat("Keep it as a pet...", Personas.Hermit))
            { Name = "intro" }));

            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new AMusic("talon"), new ATask("Head to Thorna's build site.")));

            // "thornaReached" fires when any CIR-manned entity crosses Boundaries.Right - 6250. It
            // lifts the bound with ABound() and spawns 8 ambushers, from krueglerArchetypes, at
            // Boundaries.Right + 500. Each ambusher then faces -X toward the player.
            Events.Add(new GEvent("thornaReached", 0, 1, new TBRect(new Vector2(Boundaries.Right - 6250, 0), Vector2.UnitY, 1e+08f, 1250f, ETargets.CIRManned, 1, false, true),
                new ABound(),
                new ASpawnProceduralEntity("ambush", null, new Vector2(Boundaries.Right + 500f, 0), EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1, 8, 300f, 0, 3, 3, null, krueglerArchetypes),
                new ATGen(ETargets.Ambush, (e) => { e.LookDir(new Vector2(-1, 0)); })));

            // After 3, the camera pans to the ambush at 1800 under the tag "ambush". The host gets
            // 5 of invulnerability during the pan.
            Events.Add(new GEvent(null, 0, 1, new TEventF("thornaReached"),
                new ACameraMove(ETargets.Ambush, 2f, 1f, 1800f, 1f, "ambush", true),
                new ABuff(ETargets.Host, 5, BuffManager.E_Invulnerability))
            { TriggerDelay = 3 });

            // Starts 0.5 after the "ambush" camera arrives.
            Events.Add(new GEvent(null, 0, 1, new TCameraArrive("ambush"), new AChat(
                new Chat("Awful lotta realtors, ain't they?", Personas.Hermit),
                new Chat("And us without a deed...", Personas.You)))
            { TriggerDelay = 0.5f });

            // Fires when any ambusher comes within 500 of a CIR entity, giving the MiddlestMan's
            // taunt.
            Events.Add(new GEvent(null, 0, 1, new TBCircle(500, ETargets.Ambush, ETargets.CIR, 1, false, true, false), new AChat(
                new Chat("Topa knew it'd come to this.", Personas.MiddlestMan),
                new Chat("Beatin' you two's gonna be like drownin' kittens in a swamp.", Personas.MiddlestMan))));

            // Killing the ambush also kills every manned runner through Kill(false), so leftover
            // units cannot interrupt the cutscene. The chat is named "ambushDead" for the fade
            // below.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.Ambush),
                new ATGen(ETargets.RunnersManned, (e) => { e.Kill(false); }),
                new AChat(new Chat("Serves 'em right! I can't abide kitten violence.", Personas.Hermit)) { Name = "ambushDead" })
            { TriggerDelay = 3 });

            // "fade" starts 2 after ambushDead. It fades to black with 3 and 1, stops the music,
            // and hides the HUD main screen.
            Events.Add(new GEvent("fade", 0, 1, new TChatF("ambushDead"),
                new AGen(() => { PostProcessManager.FadeToBlack(3f, 1f, true, true); }),
                new AMusic(),
                new AGen(HudMainScreen.Hide))
            { TriggerDelay = 2 });

            // Three after the fade, the CIR ships move near the Thorna point, offset by -200 and
            // -100 with a 100 spread. Occupancy is reset before generating "thornaAdd" at column
            // columns - 2, which is 10 for 12 columns. The ships are then cin-locked and turned to
            // face each other.
            Events.Add(new GEvent("thornaAdded", 0, 1, new TEventF("fade"),
                new ATeleport(ETargets.CIRManned, new Vector2(Boundaries.Right + ThornaOffset.X - 200f, Boundaries.Bottom + ThornaOffset.Y - 100f), 100f, (float)(Math.PI / 2), false),
                new AGen(Level.ResetOccupancy),
                new AGenLevel("thornaAdd", 0f, (ushort)(columns - 2), 1, 1, 1, null, new ConstructParam<AIShip>(Level.GetThornaAdd), null, null, null, false, FactionType.FreeLancers, 1, 0f),
                new ABuff(ETargets.CIRManned, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_HardNoGraphic, BuffManager.E_Invulnerability),
                new ATGen(ETargets.Host, (e) => { e.LookAt(ETargets.Hermit); }),
                new ATGen(ETargets.Hermit, (e) => { e.LookAt(ETargets.Host); }))
            { TriggerDelay = 3 });

            //topa
            Events.Add(new GEvent(null, 0, 1, new TEventF("thornaAdded"),
                new ASpawnTemplateEntity("topa", ETargets.Hermit, new Vector2(0, -5000), EnemyFaction, true, 1, 2f, 1f, 1f, .5f, .5f, 1, 1, 0, 0, null, HullManager.DH(HullManager.F5_Onyx, "Topa")),
                new ABuff(ETargets.Topa, float.MaxValue, BuffManager.State_Disarm),
                new ATGen(ETargets.Topa, (e) => { e.Name = "Topa Topper"; }),
                new APriorityAdjust(ETargets.Hermit, 9999f, 9999f, true),
                new APriorityAdjust(ETargets.Topa, 0f, 0f, true)));

            // The parting chat, named "topa", runs 5 after thornaAdded. Topa is spawned 5000 from
            // the hermit at that moment, and the camera move below waits for this chat.
            Events.Add(new GEvent(null, 0, 1, new TEventF("thornaAdded"), new AChat(
                new Chat("Thanks again for everything... erm, what's your name anyway?", Personas.You),
                new Chat("Don't you worry about the name; it's just one more thing to forget.", Personas.Hermit),
                new Chat("I hope Topa and her Middlemen haven't turned ya off from belts altogether.", Personas.Hermit),
                new Chat("Some interestin' folks livin' out on those belts... lotsa dullards too.", Personas.Hermit),
                new Chat("Or so I've learned.", Personas.You),
                new Chat("What'll you do now?", Personas.Hermit),
                new Chat("I was thinking I might try to find out who I am.", Personas.You),
                new Chat("A classic journey...", Personas.Hermit),
                new Chat("No, I mean \"what\" I am. Solipso said he'd tell me when he found out.", Personas.You),
                new Chat("Hmm. Findin' for Solipso ain't gonna be easier than findin' the meanin' of life.", Personas.Hermit),
                new Chat("If he were an easy man to find, the CIR would'a cut his thread long ago.", Personas.Hermit),
                new Chat("There's a Sage that might help you though: Hapty, The Smiling Orb.", Personas.Hermit),
                new Chat("And where can I find him?", Personas.You),
                new Chat("Not a bee's clue... but I know a man who might know if you can get a chance to ask him: The Oracle of Dvorak.", Personas.Hermit),
                new Chat("Sounds eccentric."),
                new Chat("You gonna be alright out here alone in your shed?", Personas.You),
                new Chat("Oh sure. I spend most of my time fishin' in the Subrostrum anyway.", Personas.Hermit),
                new Chat("Will it be any different over here?", Personas.You),
                new Chat("Entirely. So different, in fact, I won't be able to tell at all. Too complicated for my skull-stuffing.", Personas.Hermit),
                new Chat("Also, I got my tingle-juice, so I'mma be alright.", Personas.Hermit),
                new Chat("Now lemme give you one more thing before you go...", Personas.Hermit),
                new Chat("Always bite off as much as you can chew and never talk with your mouth full.", Personas.Hermit))
            { Name = "topa" })
            { TriggerDelay = 5 });

            // The camera follows Topa with float.MaxValue under the tag "topa".
            Events.Add(new GEvent(null, 0, 1, new TChatF("topa"), new ACameraMove(ETargets.Topa, float.MaxValue, 1f, 950f, 1f, "topa", true)));
            // topaArrived fires when Topa comes within 350 of the hermit. It then hard-locks her
            // permanently so she stays in place for the last exchange.
            Events.Add(new GEvent("topaArrived", 0, 1, new TBCircle(350, ETargets.Hermit, ETargets.Topa, 1, false, true, false), new ABuff(ETargets.Topa, float.MaxValue, BuffManager.State_CinLock, BuffManager.F_Hard)));

            // The final chat, named "end", waits MissionFadeInTime after Topa arrives.
            Events.Add(new GEvent(null, 0, 1, new TEventF("topaArrived"), new AChat(
                new Chat("Come for a mason jar of my sunshine sauce?", Personas.Hermit),
                new Chat("When're you gonna get outta my Necklace, grandpa?", Personas.Topa),
                new Chat("I'll leave when you're old enough to miss me, darlin.'", Personas.Hermit))
            { Name = "end" })
            { TriggerDelay = MissionFadeInTime });

            // Passes 255 where single events pass 1, with TSynch pairing thornaReached against
            // TTime(8) in the bonus order. Spawning is therefore bounded by the Thorna line, and
            // MaxEntityClamp is 5 here instead of 3.
            Events.Add(new GEvent(null, 0, 255, new TSynch(1f, new TEventF("thornaReached"), new TTime(8f)),
                new ASpawnProceduralEntity("wave", ETargets.Host, new Vector2(2000, 0), EnemyFaction, true, 1, 2f, 1f, .5f, .5f, .5f, 1, 2, 2000f, (float)Math.PI / 2, 2, 3, null) { MaxEntityClamp = 5 }));

            // K.I.A failure on one depleted host life.
            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), new AMissionFailure("K.I.A")) { TriggerDelay = 3 });
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1 });

            // The kill-count check is armed only after the end chat. It compares the hermit's
            // KillCount with the local ship's at that point: 4 against 6 passes, and a 5-5 tie
            // does not.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AEvent(
                        new GEvent(null, 0, 1, new TTGen(ETargets.Hermit,
                            new InstanceBool<Entity>(e2 => e2.KillCount < ClientManager.LocalShip.KillCount), 1, true),
                            new ABonusPlex(ETargets.Host, "Out Hunt the Hermit", 3500, "Defeat more enemies than The Hermit.")))));

            // Silent-sage bonus worth 1500, tied to the end chat like the other missions.
            AddSilentSageBonus(Events, ETargets.Host, new TChatF("end"), 1500);

            // Grants the comet-portal equipment on the end chat, alongside the mission end.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new ABonusEQ(ETargets.Host, null, EquipmentManager.DA_CometPortal.ID)));
        }
    }
}
