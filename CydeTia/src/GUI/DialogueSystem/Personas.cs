/*
 * Builds the fixed set of speakers the dialogue system can attribute lines to. A static class
 * exposes one public DialoguePersona field per speaker, and every field stays null until
 * Initialize constructs it. Each persona is built from five arguments: a display name, a sound-cue
 * key, a shared persistency time, an icon key and a signed integer that ranges from -6 to 12 here.
 * Many personas reuse the same keys and differ only in that integer or in their display name.
 * Initialize must run before any field is read, and a few constructions read personas built
 * earlier, so their order inside it matters.
 */
using CydeTia.GUI.DialogueSystem.SpecificPersonas;

namespace CydeTia.GUI.DialogueSystem
{
    /// <summary>
    /// Holds no per-instance state. Callers read the fields directly, for example Personas.Nero,
    /// once Initialize has filled them.
    /// </summary>
    public static class Personas
    {
        /// <summary>
        /// Each field below is null until Initialize assigns it, and each gets exactly one new
        /// instance per call. The fields are not readonly, so a second Initialize call swaps in new
        /// objects. Any reference another component cached earlier keeps pointing at the previous
        /// instance.
        /// </summary>
        public static DialoguePersona System;
        public static DialoguePersona Nero;
        public static DialoguePersona NeroLow;
        public static DialoguePersona NeroX0;
        public static DialoguePersona You;
        public static DialoguePersona Kruegler;
        public static DialoguePersona KrueglerCaptain;
        public static DialoguePersona Announcer;
        public static DialoguePersona KingKruegler;
        public static DialoguePersona Zarix;
        public static DialoguePersona Ezra;
        public static DialoguePersona Jackson;
        public static DialoguePersona Colt;
        public static DialoguePersona Merc;
        public static DialoguePersona Drayke;
        public static DialoguePersona Vasqy;
        public static DialoguePersona SKUM;
        public static DialoguePersona SKUMGuard;
        public static DialoguePersona Mugin;
        public static DialoguePersona PawPaw;
        public static DialoguePersona SideMouth;
        public static DialoguePersona Mohmil;
        public static DialoguePersona Crowd;
        public static DialoguePersona Centrian;
        public static DialoguePersona Centrian2;
        public static DialoguePersona Centrian3;
        public static DialoguePersona CentrianAttendant;
        public static DialoguePersona CentrianPirate;
        public static DialoguePersona CentrianPirateBase;
        public static DialoguePersona Parent;
        public static DialoguePersona Rube;
        public static DialoguePersona Brungler;
        public static DialoguePersona Zapdose;
        public static DialoguePersona CirCaptain;
        public static DialoguePersona Talon;
        public static DialoguePersona Nyrceff;
        public static DialoguePersona PITA;
        public static DialoguePersona PITAPete;
        public static DialoguePersona Solipso;
        public static DialoguePersona Mavenbolt;
        public static DialoguePersona Middleman;
        public static DialoguePersona MiddlestMan;
        public static DialoguePersona Topa;
        public static DialoguePersona Hermit;
        public static DialoguePersona DvorakAdmin;
        public static DialoguePersona DvorakRep;
        public static DialoguePersona DvorakCaptain;
        public static DialoguePersona Jeffy;
        public static DialoguePersona UnidentifiedPilot;
        public static DialoguePersona SolfryManager;
        public static DialoguePersona DvorakOracle;
        public static DialoguePersona MV;
        public static DialoguePersona Hapty;
        public static DialoguePersona Grandalf;
        public static DialoguePersona ValoraphSage;
        public static DialoguePersona Stygil;
        public static DialoguePersona Extinguisher;
        public static DialoguePersona Thugemon;
        public static DialoguePersona Rydlio;
        public static DialoguePersona Thorkwith;
        public static DialoguePersona SpaceCrickets;
        public static DialoguePersona Drone;
        public static DialoguePersona DroneManager;
        public static DialoguePersona DronezigRep;
        public static DialoguePersona Wilma;
        public static DialoguePersona Prospector;
        public static DialoguePersona Ghoul;
        public static DialoguePersona Cage;
        public static DialoguePersona LighthouseSage;
        public static DialoguePersona Valoraph;
        public static DialoguePersona Stranger;
        public static DialoguePersona Scaldwell;
        public static DialoguePersona Pupuseriaist;
        public static DialoguePersona Saltines;
        public static DialoguePersona JumpingBandito;
        public static DialoguePersona DRain;
        public static DialoguePersona Veke;
        public static DialoguePersona Milus;
        public static DialoguePersona Sprint;
        public static DialoguePersona Schumacher;
        public static DialoguePersona Mercury;
        public static DialoguePersona SCMom;
        public static DialoguePersona Swayson;
        public static DialoguePersona Agronut;
        public static DialoguePersona Patron;
        public static DialoguePersona MohmishPatron;
        public static DialoguePersona AngryDiner;
        public static DialoguePersona SBAttendant;
        public static DialoguePersona Kewbwich;
        public static DialoguePersona Receptionist;
        public static DialoguePersona Skali;
        public static DialoguePersona DD;
        public static DialoguePersona BusinessMan;
        public static DialoguePersona StreetTough;
        public static DialoguePersona Phrank;
        public static DialoguePersona PhrankHigh;
        public static DialoguePersona NostraMuscle;
        public static DialoguePersona Javagabone;
        public static DialoguePersona Yelos;
        public static DialoguePersona SeventhRinger;
        public static DialoguePersona AVoice;
        public static DialoguePersona Valkaros;
        public static DialoguePersona ValarianLow;
        public static DialoguePersona ValarianHigh;

        /// <summary>
        /// Replaces every persona with a new instance built mostly from literal keys. Nothing is
        /// checked or deduplicated, so personas with matching arguments, such as Hapty and MV,
        /// which differ only in display name, are still separate objects.
        /// </summary>
        public static void Initialize()
        {
            // One value is passed as the third argument to every constructor below, so changing it
            // here changes all personas at once. A persona that needs its own value would have to
            // take a different literal.
            float persistencyTime = 30f;

            // System speaks with the "dvorak" cue but shows the "runner" icon that You also uses,
            // so the icon key alone does not tell the two apart.
            System = new DialoguePersona("System", "dvorak", persistencyTime, "runner", 0);

            Nero = new DialoguePersona("Nero", "nero", persistencyTime, "nero", 0);
            // NeroLow shares Nero's display name, cue and icon and differs only in the last
            // argument, -6 against 0. NeroX0 keeps that -6 but shows a different name.
            NeroLow = new DialoguePersona("Nero", "nero", persistencyTime, "nero", -6);
            NeroX0 = new DialoguePersona("Nero X.0", "nero", persistencyTime, "nero", -6);

            // The "player" cue is shared by You, Stranger and both Valarian personas, so changing
            // how that key is handled affects all four.
            You = new DialoguePersona("You", "player", persistencyTime, "runner", 0);

            Kruegler = new DialoguePersona("Kruegler", "kruegler", persistencyTime, "kruegler", 0);
            KrueglerCaptain = new DialoguePersona("Kruegler Captain", "krueglerLow", persistencyTime, "kruegler", 0);
            Announcer = new DialoguePersona("Announcer", "kruegler", persistencyTime, "kruegler", 0);
            KingKruegler = new DialoguePersona("King Kruegler", "kingKruegler", persistencyTime, "kruegler", 0);
            Zarix = new DialoguePersona("Zarix", "zarix", persistencyTime, "kruegler", 0);

            Ezra = new DialoguePersona("Ezra", "scum", persistencyTime, "skum", 0);

            Jackson = new DialoguePersona("Jackson", "kruegler", persistencyTime, "solarian", 0);

            // Colt, Merc and Drayke share the same cue and icon keys and are told apart by display
            // name and by the last argument (-3, 3, 3). Vasqy keeps the centrian icon but takes
            // the "topa" cue.
            Colt = new DialoguePersona("Colt", "kruegler", persistencyTime, "centrian", -3);
            Merc = new DialoguePersona("Merc", "kruegler", persistencyTime, "centrian", 3);
            Drayke = new DialoguePersona("Drayke", "kruegler", persistencyTime, "centrian", 3);
            Vasqy = new DialoguePersona("Vasqy", "topa", persistencyTime, "centrian", 3);

            SKUM = new DialoguePersona("SKUM", "scum", persistencyTime, "skum", 0);
            SKUMGuard = new DialoguePersona("Royal Guard", "scum", persistencyTime, "skum", 0);
            Mugin = new DialoguePersona("Mugin", "scum", persistencyTime, "skum", 0);
            // The field name and display name differ here. The PawPaw field shows as "King Slagga"
            // and gets its own "slagga" cue while keeping the skum icon.
            PawPaw = new DialoguePersona("King Slagga", "slagga", persistencyTime, "skum", 0);
            SideMouth = new DialoguePersona("Side-Mouth", "scum", persistencyTime, "skum", 0);

            Mohmil = new DialoguePersona("Mohmil", "scum", persistencyTime, "mohmil", 0);
            Crowd = new DialoguePersona("Crowd", "kruegler", persistencyTime, "kruegler", 0);

            // Centrian is built before UnidentifiedPilot and SolfryManager, which read its
            // SoundCueName and Icon. On the first call, moving those two lines above this one
            // would dereference a null field and throw a NullReferenceException.
            Centrian = new DialoguePersona("Centrian", "kruegler", persistencyTime, "centrian", 0);
            Centrian2 = new DialoguePersona("Centrian 2", "kruegler", persistencyTime, "centrian", -3);
            Centrian3 = new DialoguePersona("Centrian 3", "kruegler", persistencyTime, "centrian", 3);
            CentrianAttendant = new DialoguePersona("Attendant", "kruegler", persistencyTime, "centrian", 4);
            CentrianPirate = new DialoguePersona("Pirate", "kruegler", persistencyTime, "centrian", 0);
            CentrianPirateBase = new DialoguePersona("Pirate Base", "kruegler", persistencyTime, "centrian", 0);
            Parent = new DialoguePersona("Parent", "kruegler", persistencyTime, "centrian", 0);
            Rube = new DialoguePersona("Rube'in", "krueglerHigh", persistencyTime, "centrian", 0);
            Brungler = new DialoguePersona("Brungler", "kruegler", persistencyTime, "centrian", 0);
            Zapdose = new DialoguePersona("Zapdose", "krueglerLow", persistencyTime, "centrian", 0);
            // CIR Captain takes -4, while Talon and Nyrceff, on the same cir keys, take 0.
            CirCaptain = new DialoguePersona("CIR Captain", "cir", persistencyTime, "cir", -4);
            Talon = new DialoguePersona("Talon", "cir", persistencyTime, "cir", 0);
            Nyrceff = new DialoguePersona("Nyrceff", "cir", persistencyTime, "cir", 0);

            PITA = new DialoguePersona("P.I.T.A", "kruegler", persistencyTime, "pita", 0);
            PITAPete = new DialoguePersona("P.I.T.A Pete", "kruegler", persistencyTime, "pita", -3);

            Solipso = new DialoguePersona("Solipso", "sage", persistencyTime, "sage", 0);
            Mavenbolt = new DialoguePersona("Mavenbolt", "sage", persistencyTime, "sage", -3);

            // MiddlestMan repeats Middleman's keys with -2 instead of 0. Topa, under the same topa
            // icon, has its own topa cue.
            Middleman = new DialoguePersona("Middleman", "kruegler", persistencyTime, "topa", 0);
            MiddlestMan = new DialoguePersona("Middlest Man", "kruegler", persistencyTime, "topa", -2);
            Topa = new DialoguePersona("Topa Topper", "topa", persistencyTime, "topa", 0);

            Hermit = new DialoguePersona("The Hermit", "hermit", persistencyTime, "sage", 0);

            // DvorakAdmin must be constructed before the Rep, Captain, Jeffy and Oracle personas,
            // which read its SoundCueName and Icon instead of repeating the literals. On the first
            // call, reordering would throw a NullReferenceException, and a change to the admin's
            // literal keys carries over to all four.
            DvorakAdmin = new DialoguePersona("Dvorak Admin", "dvorak", persistencyTime, "dvorak", 0);
            // These Dvorak variants differ from the admin only in name and last argument: Rep 2,
            // Captain -2, Jeffy 4, and Oracle -4 further down.
            DvorakRep = new DialoguePersona("Dvorak Rep", DvorakAdmin.SoundCueName, persistencyTime, DvorakAdmin.Icon, 2);
            DvorakCaptain = new DialoguePersona("Dvorak Captain", DvorakAdmin.SoundCueName, persistencyTime, DvorakAdmin.Icon, -2);
            Jeffy = new DialoguePersona("Jeffy the Rep", DvorakAdmin.SoundCueName, persistencyTime, DvorakAdmin.Icon, 4);

            // Both personas read Centrian's SoundCueName and Icon rather than literals, and both
            // pass 0 just as Centrian does.
            UnidentifiedPilot = new DialoguePersona("Pilot", Centrian.SoundCueName, persistencyTime, Centrian.Icon, 0);
            SolfryManager = new DialoguePersona("Solfry Manager", Centrian.SoundCueName, persistencyTime, Centrian.Icon, 0);

            DvorakOracle = new DialoguePersona("Oracle", DvorakAdmin.SoundCueName, persistencyTime, DvorakAdmin.Icon, -4);

            // MV uses the same cue, icon and last argument (12) as Hapty. Together with SCMom,
            // that is the highest value in this method.
            MV = new DialoguePersona("Mysterious Voice", "hapty", persistencyTime, "hapty", 12);

            Hapty = new DialoguePersona("Hapty", "hapty", persistencyTime, "hapty", 12);
            Grandalf = new DialoguePersona("Grandalf", "sage", persistencyTime, "sage", -3);
            ValoraphSage = new DialoguePersona("Valoraph Sage", "sage", persistencyTime, "valoraph", 0);
            // Stygil and Extinguisher share the sage cue and the extinguisher icon and are
            // separated only by the last argument, 3 against -6.
            Stygil = new DialoguePersona("Stygil", "sage", persistencyTime, "extinguisher", 3);
            Extinguisher = new DialoguePersona("Extinguisher", "sage", persistencyTime, "extinguisher", -6);

            Thugemon = new DialoguePersona("Thug", "kruegler", persistencyTime, "centrian", 0);
            Rydlio = new DialoguePersona("Rydlio", "kruegler", persistencyTime, "centrian", -6);

            Thorkwith = new DialoguePersona("Thorkwith", "kruegler", persistencyTime, "centrian", 6);

            // SpaceCrickets pairs its own "cricket" cue with the "nero" icon that the three Nero
            // personas use.
            SpaceCrickets = new DialoguePersona("Space Crickets", "cricket", persistencyTime, "nero", 0);
            Drone = new DialoguePersona("Drone", "dronezig", persistencyTime, "dronezig", 0);
            DroneManager = new DialoguePersona("Management", "dronezig", persistencyTime, "dronezig", 0);
            DronezigRep = new DialoguePersona("Dronezig Rep", "dronezig", persistencyTime, "dronezig", 0);

            // Wilma is the only persona on the bigtop keys. Scaldwell, below, starts the skwell
            // keys that the SB Attendant group further down reuses.
            Wilma = new DialoguePersona("Warden Wilma", "bigtop", persistencyTime, "bigtop", 0);
            Prospector = new DialoguePersona("Prospector", "kruegler", persistencyTime, "centrian", 0);
            Ghoul = new DialoguePersona("Ghoul", "kruegler", persistencyTime, "centrian", 0);
            Cage = new DialoguePersona("Cage the Sage", "sage", persistencyTime, "sage", 0);
            LighthouseSage = new DialoguePersona("Lighthouse Sage", "sage", persistencyTime, "sage", 0);
            Scaldwell = new DialoguePersona("Scaldwell", "skwell", persistencyTime, "skwell", 0);
            Valoraph = new DialoguePersona("Valoraph", "sage", persistencyTime, "valoraph", 0);
            // Stranger uses the player cue with the valarian icon and passes -1, the only -1 in
            // this method.
            Stranger = new DialoguePersona("Stranger", "player", persistencyTime, "valarian", -1);
            Pupuseriaist = new DialoguePersona("Pupuseria-ist", "kruegler", persistencyTime, "centrian", 0);

            // Saltines, Veke, Milus and MohmishPatron use the scum cue with the mohmil icon,
            // matching Mohmil.
            Saltines = new DialoguePersona("Madame Saltine", "scum", persistencyTime, "mohmil", 0);
            JumpingBandito = new DialoguePersona("Jumping Bandito", "kruegler", persistencyTime, "centrian", 6);
            DRain = new DialoguePersona("D-Rain", "kruegler", persistencyTime, "centrian", -6);
            Veke = new DialoguePersona("Veke Vaquerat", "scum", persistencyTime, "mohmil", 0);
            Milus = new DialoguePersona("Milus Muc'Mil", "scum", persistencyTime, "mohmil", 0);

            Sprint = new DialoguePersona("Sprint Daison", "kruegler", persistencyTime, "centrian", 0);
            Schumacher = new DialoguePersona("Schumacher", "dicot", persistencyTime, "dicot", 0);

            Mercury = new DialoguePersona("Mercury Pilot", "kruegler", persistencyTime, "centrian", 3);
            // SCMom passes 12, the same top value as Hapty and MV. Every other centrian-icon
            // persona stays between -6 and 6.
            SCMom = new DialoguePersona("SPACECAR Mom", "kruegler", persistencyTime, "centrian", 12);

            Swayson = new DialoguePersona("Swayson", "kruegler", persistencyTime, "centrian", -6);
            Agronut = new DialoguePersona("Agronut", "kruegler", persistencyTime, "centrian", -3);

            Patron = new DialoguePersona("Patron", "kruegler", persistencyTime, "centrian", 0);
            MohmishPatron = new DialoguePersona("Mohmish Patron", "scum", persistencyTime, "mohmil", 0);
            AngryDiner = new DialoguePersona("Angry Diner", "kruegler", persistencyTime, "centrian", 0);

            SBAttendant = new DialoguePersona("SB Attendant", "skwell", persistencyTime, "skwell", 0);
            Kewbwich = new DialoguePersona("Kewbwich", "skwell", persistencyTime, "skwell", 3);
            Receptionist = new DialoguePersona("Receptionist", "skwell", persistencyTime, "skwell", 0);
            Skali = new DialoguePersona("Skali", "skwell", persistencyTime, "skwell", 0);
            // The DD field shows as "Dominus Delooese" and, like the rest of this group, uses the
            // skwell cue and icon.
            DD = new DialoguePersona("Dominus Delooese", "skwell", persistencyTime, "skwell", 0);

            BusinessMan = new DialoguePersona("Businessman", "kruegler", persistencyTime, "solarian", 0);
            StreetTough = new DialoguePersona("Street Tough", "kruegler", persistencyTime, "solarian", 0);

            // Phrank and PhrankHigh show the same name and keys and differ only in the last
            // argument, -3 against 3, so dialogue chooses between them by field rather than by
            // name.
            Phrank = new DialoguePersona("Phrank", "kruegler", persistencyTime, "athenasDefense", -3);
            PhrankHigh = new DialoguePersona("Phrank", "kruegler", persistencyTime, "athenasDefense", 3);
            NostraMuscle = new DialoguePersona("Nostra Muscle", "kruegler", persistencyTime, "centrian", 0);
            Javagabone = new DialoguePersona("Javagabone", "kruegler", persistencyTime, "centrian", -6);

            Yelos = new DialoguePersona("Yelos", "skwell", persistencyTime, "skwell", 0);
            SeventhRinger = new DialoguePersona("Seventh Ringer", "kruegler", persistencyTime, "centrian", 0);

            // AVoice and Valkaros are identical apart from the display name. Both use the
            // kingKruegler cue with the valkaros icon and -6.
            AVoice = new DialoguePersona("A Voice", "kingKruegler", persistencyTime, "valkaros", -6);
            Valkaros = new DialoguePersona("Valkaros", "kingKruegler", persistencyTime, "valkaros", -6);

            // ValarianLow and ValarianHigh mirror the Phrank pair: same name and keys, with the
            // last argument at -3 against 3.
            ValarianLow = new DialoguePersona("Valarian", "player", persistencyTime, "valarian", -3);
            ValarianHigh = new DialoguePersona("Valarian", "player", persistencyTime, "valarian", 3);

        }

    }
}
