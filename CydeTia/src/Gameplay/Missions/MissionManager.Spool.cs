/*
 * Builds the "Spool in the Dark" mission as a chain of scripted events, each pairing a trigger
 * with the actions it fires. Events are linked by names: chats get a Name that a later TChatF
 * waits for, nested events are named for TEventF, and the camera move is tagged for TCameraArrive.
 * The player spawns, is locked for a short cinematic, scans at two points upspin and downspin,
 * fights a boss, and collects the crate it drops before the closing chat ends the mission.
 * Everything goes into the class's static fields, mainly Events, so renaming any tag without its
 * matching trigger stalls the chain.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GUI.DialogueSystem;
using Actions = CydeTia.Gameplay.EventSystem.Actions;
using Triggers = CydeTia.Gameplay.EventSystem.Triggers;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region Constants
        /// <summary>
        /// Death handler that accepts every death by returning true, whatever entity and flag it is
        /// given.
        /// </summary>
        private static EventManager.OnDeathEvent die = (e, b) => true;
        #endregion

        #region Initializers
        /// <summary>
        /// Sets the node name and grid size, creates the mission and then appends every scripted
        /// event to Events in one pass.
        /// </summary>
        public static void InitSpool()
        {
            // Local copies of the rank values, passed both to the Mission constructor and to
            // AddRandomShop at the end.
            var R4E = Rank4E;
            var R5H = Rank5H;

            CurrentMissionNodeName = "Lowallow - R5";
            // columns and rows must be assigned before the Mission is built, because
            // Level.CreateBounds reads them to size the map as a 3 by 3 grid.
            columns = 3;
            rows = 3;

            SpoolInTheDark = new Mission("Spool in the Dark",
                0, 0, Level.CreateBounds(columns, rows),
                Factions.FactionType.FreeLancers, null, 250,
                true, false, false, null, true, R4E, HullSelectType.Free,
                null, null, null, false, false, GUI.Alignment.Bottom, 1.0f);

            // Has no trigger argument, unlike the other events; it spawns the local player at the
            // origin on the friendly side.
            Events.Add(new GEvent(
                null,
                new Actions.ASpawnLocalPlayer(
                    Vector2.Zero,
                    FriendlyFaction,
                    1, 2, 1, true,
                    null, 0
                )));

            // TTime(0) fires at the start. One buff is given a float.MaxValue duration so it lasts
            // the whole mission, while the cinematic lock's value of 3 matches the TTime(3) that
            // opens the intro chat.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TTime(0),
                new Actions.ABuff(ETargets.Host, float.MaxValue, Buffs.BuffManager.S_ActIIBuff),
                new Actions.ABuff(ETargets.Host, 3, Buffs.BuffManager.State_CinLock),
                new Actions.AGen(() =>
                {
                    // Needs the ship spawned by the previous event, since the camera targets
                    // ClientManager.LocalShip.
                    Graphics.Cameras.CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
                    // Halving entity lighting and clearing the background make the scene dark to
                    // match the dialogue.
                    Graphics.ThreeDimensional.Models.Satellites.SatelliteManager.MultiplyEntityLighting(.5f);
                    Graphics.ThreeDimensional.Models.Satellites.SatelliteManager.ClearBackground();
                })
                ));
            
            // The Name "intro" is the key TChatF("intro") waits on below; both strings must stay
            // identical.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TTime(3),
                new Actions.AChat(
                    new Chat("You sure these are the right coordinates?", Personas.You),
                    new Chat("They're the ones that Hapty gave us alright, but I don't see any Sages... Or anything else for that matter.", null),
                    new Chat("Let me try running a scan...", null),
                    new Chat("...", null, () => Audio.AudioManager.PlaySound(Audio.SBType.UI, "chat")),
                    new Chat("There's a good deal of de-quantification in the area.", null),
                    new Chat("And what does that mean?", Personas.You),
                    new Chat("It's usually a sign of an anchor blast. Better contact Hapty.", null),
                    new Chat("...", Personas.You, () => Audio.AudioManager.PlaySound(Audio.SBType.UI, "tell")),
                    new Chat("Hapty, we're at the place, but it looks like your Sage buddy is gone, and I'm picking up a lot of de-quantification.", Personas.You),
                    new Chat("De-quantification? Go upspin and get another reading.", Personas.Hapty)
                ){Name = "intro"}
                ));

            // The "upspin" scan is added as a nested event through AEvent, so its circle trigger
            // is only armed once the intro chat has finished. It fires when the host enters a
            // radius-300 circle at (0, 2500) and briefly locks the ship.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TChatF("intro"),
                new Actions.AMusic("unexplored"),
                new Actions.ATask("Go upspin and take another scan."),
                new Actions.AEvent(
                    new GEvent("upspin", 0, 1, 
                        new Triggers.TBCircle(300, new Vector2(0, 2500), ETargets.Host, 1, true, true, false),
                        new Actions.ABuff(ETargets.Host, 2, Buffs.BuffManager.F_Medium, Buffs.BuffManager.State_CinLock), 
                        new Actions.ACue(Audio.SBType.UI, "chat")
                    )
                )
            ));

            // TEventF fires when the nested "upspin" event completes. The delay of 2 equals the
            // value given to the lock buff there, so the chat starts as that lock runs out.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TEventF("upspin"),
                new Actions.AChat(
                    new Chat("Got it. No de-quantification here.", Personas.You),
                    new Chat("Now get another one downspin.", Personas.Hapty)
                    ) { Name = "down" }
                ){TriggerDelay = 2});

            // Mirrors the upspin step at (0, -2500); the nested event is named "downspin" for the
            // TEventF that follows.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TChatF("down"),
                new Actions.AEvent(
                    new GEvent("downspin", 0, 1, 
                        new Triggers.TBCircle(300, new Vector2(0, -2500), ETargets.Host, 1, true, true, false),
                        new Actions.ABuff(ETargets.Host, 2, Buffs.BuffManager.F_Medium, Buffs.BuffManager.State_CinLock), 
                        new Actions.ACue(Audio.SBType.UI, "chat")
                    )
                )
            ));
            
            // Its "late" name hands control to the boss spawn.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TEventF("downspin"),
                new Actions.AChat(
                    new Chat("Yep, it's de-quantified alright.", Personas.You),
                    new Chat("Just as I feared: an anchor round. This is almost certainly that Extinguisher, Stygil's doing.", Personas.Hapty),
                    new Chat("She's claimed the lives of more good Sages than the rest of the Consortium combined with that anchor cannon of hers.", Personas.Hapty),
                    new Chat("Get out of there before one of those damned Prospectors shows up to sift through the remaining atoms for a molecule of duril.", Personas.Hapty),
                    new Chat("Anchor blasts are like dinner bells to those vultures.", Personas.Hapty),
                    new Chat("Too late...", Personas.You)
                    ) { Name = "late" }
                ) {TriggerDelay = 2});

            // Spawns the boss with SageChance and VeteranChance forced to 1, then applies
            // permanent HP and damage buffs to it.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TChatF("late"),
                new Actions.ATask("Defeat the Veteran Prospector."),
                new Actions.AMusic("spaceCity"),
                new Actions.ASpawnProceduralEntity(
                    "boss", null, Vector2.Zero, EnemyFaction, true, 1, 2, 1,
                    .7f, .5f, .5f, 1, 1,
                    10000, float.MinValue, 5, 5, null, nonSpook
                ) { SageChance = 1, VeteranChance = 1 },
                new Actions.ABuff(ETargets.Boss, float.MaxValue, Buffs.BuffManager.S_HPBoost200,
                    Buffs.BuffManager.S_DamageDealtEnhance50),
                new Actions.ATGen(ETargets.Boss, e =>
                {
                    // Listed after the buffs in the same event, so the heal and the rank reset are
                    // applied to the already buffed boss.
                    e.FullRecover();
                    e.Name = "Veteran Prospector";
                    e.SetRank(0);
                })
            ));

            // Three separate events share TKill(Boss); this one drops the crate at the boss's
            // death spot through BossRecentlyDead and changes the music.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TKill(ETargets.Boss),
                new Actions.AWObject("crate", ETargets.BossRecentlyDead, Vector2.Zero, Entities.Ships.WObjectData.Spool),
                new Actions.AMusic("nightOrDay")
                ));

            // The delay of 3 gives the crate from the event above time to exist before the camera
            // targets it. The final "crate" argument is the tag TCameraArrive matches.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TKill(ETargets.Boss),
                new Actions.ACameraMove(ETargets.Crate, 2, 1.5f, 600, 2, "crate")
                ){TriggerDelay = 3});

            // Waits on the camera tag, not a kill, so the chat starts only once the pan has
            // reached the crate.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TCameraArrive("crate"),
                new Actions.AChat(
                    new Chat("What's that thing?", Personas.You),
                    new Chat("That's an ethereal spool!", null),
                    new Chat("They're designed to catch the thread of the recently deceased, a temporary container before the thread is passed into another body, like a threaded machine.", null),
                    new Chat("We don't really have a use for it, but its core contains duril, which means it's worth a fortune, so let's get it!", null)
                    ) { Name = "spool" } ) { TriggerDelay = 1 }
                );

            // The pickup circle follows the Crate target instead of a fixed point, and killing the
            // crate removes it once the host gets within 300 units.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TChatF("spool"),
                new Actions.ATask("Obtain ethereal spool."),
                new Actions.AEvent(
                    new GEvent("obtain", 0, 1,
                        new Triggers.TBCircle(300, ETargets.Crate, ETargets.Host, 1, true, true, false),
                        new Actions.ATGen(ETargets.Crate, e => { e.Kill(); })
                        )
                    )
                ));

            // Runs 3 after pickup; "end" drives both the mission end and the shop.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TEventF("obtain"),
                new Actions.AChat(
                    new Chat("I must've told Finn MacDougal a thousand times to lower his profile, but he said he'd rather die loudly than live quietly.", Personas.Hapty),
                    new Chat("By any chance did that prospector catch his thread in that spool you found?", Personas.Hapty),
                    new Chat("Not sure. It's glowing softly.", Personas.You),
                    new Chat("It must just be the prospector's thread then. Finn would've put quite a glow in that soul battery.", Personas.Hapty),
                    new Chat("Still, that's quite an expensive toy you have there.", Personas.Hapty),
                    new Chat("I know! I'll hold onto it for safekeeping.", Personas.You),
                    new Chat("If I manage to get more thread in here, couldn't I just thread myself and become extra-powerful?", Personas.You),
                    new Chat("No! Be very careful! Passing another thread into a threaded body can be fatal.", Personas.Hapty),
                    new Chat("It's called threadburn, and it's caused when more threadwidth passes through a body than it can stand.", Personas.Hapty),
                    new Chat("Everyone's thresholds are different, but they're quite difficult to test... safely.", Personas.Hapty),
                    new Chat("Well, so much for that idea.", Personas.You),
                    new Chat("Hah! Did you think you were the first to think of trying that?", Personas.Hapty),
                    new Chat("Just for a moment, yeah, I did.", Personas.You)
                    ) { Name = "end" }
                ) { TriggerDelay = 3 });
            
            // Independent of story progress: if the host runs out of lives at any point, the
            // mission fails after a delay of 3.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TLivesDepleted(ETargets.Host),
                new Actions.AMissionFailure("K.I.A")
                ){TriggerDelay = 3});

            // Ends the mission for the friendly faction one tick of delay after the final chat.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TChatF("end"),
                new Actions.AMissionEnd(FriendlyFaction)
                ){ TriggerDelay = 1});

            // Awards the bonus on the same boss kill that spawns the crate.
            Events.Add(new GEvent(null, 0, 1,
                new Triggers.TKill(ETargets.Boss),
                new Actions.Bonuses.ABonusPlex(ETargets.Host, "Shot in the Dark", 2000, "Defeat Veteran Prospector.")));

            // Shares the TChatF("end") trigger with the mission end, so the shop is offered to all
            // players when the final chat finishes.
            AddRandomShop(Events, ETargets.Players, new Triggers.TChatF("end"), R4E, R5H);
        }
        #endregion
    }
}
