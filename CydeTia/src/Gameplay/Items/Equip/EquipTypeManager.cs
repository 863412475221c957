/*
 * Builds a static table of ship equipment slots while the class is being initialized. Each static
 * readonly slot field calls AddNewEquipType, which appends one entry to seven parallel lists and
 * maps the slot's label to its new id, so a slot's id is its place in declaration order: Null is 0
 * and MasterNode, registered last, is 30, giving 31 slots. Initialize is separate and has to run
 * before GetLabel or GetEnum, because it fills the enum-name lookup they read. The other helpers
 * read the lists by id or by casting an EquipType to an index, and GetInspectionLogic wraps a
 * slot's description in a popup event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.GUI.Controls;
using CydeTia.GUI;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Gameplay.Items.Equip
{
    /// <summary>
    /// A registry of equipment slots. Each AddNewEquipType call appends to every parallel list at
    /// the same index, and that index becomes the slot id.
    /// </summary>
    public static class EquipTypeManager
    {
        /// <summary>
        /// All of these lists are indexed by the same slot id, so they must only ever grow
        /// together, through AddNewEquipType.
        /// </summary>
        public static readonly List<EquipType[]> EquipNodeData = new List<EquipType[]>();

        /// <summary>
        /// Display labels such as "Weapons Bay" or "Pivot Platform". These labels, not the enum
        /// names, are the keys of EquipTypeIDsByString, and GetSmartEquipNodeLabel puts an
        /// archetype tag in front of them.
        /// </summary>
        public static readonly List<string> EquipNodeLabels = new List<string>();

        /// <summary>
        /// Animation keys need not be unique: Null and MasterNode both use "blank", and Corona and
        /// Veterancy both use "corona", so a key cannot be turned back into a slot id.
        /// </summary>
        public static readonly List<string> EquipNodeAnimationKeys = new List<string>();

        /// <summary>
        /// Holds the value argument, which defaults to 1. Among the registered slots only Shield
        /// (1.25), Weapons (0.25), AdvancedHeatSink (2) and MasterNode (0) differ from 1.
        /// </summary>
        public static readonly List<float> EquipNodeValues = new List<float>();

        /// <summary>
        /// True only for Engine, AuxiliaryDrives, PowerHub, Shield and HeatSink (ids 1 to 5). Every
        /// other slot, Null and MasterNode included, gets false, either explicitly or through the
        /// default.
        /// </summary>
        public static readonly List<bool> RequiresPrimary = new List<bool>();

        /// <summary>
        /// Entries are stored with the header that AddNewEquipType puts in front, so none is empty
        /// even when the description argument is. GetInspectionLogic shows them unchanged.
        /// </summary>
        public static readonly List<string> Descriptions = new List<string>();

        /// <summary>
        /// A slot registered without an archetype gets WObject, which GetSmartEquipNodeLabel shows
        /// as "[All]". The "[Fighter]|"-style tag at the start of a description is separate text
        /// and is kept in step with this list by hand.
        /// </summary>
        public static readonly List<Archetype> Archetypes = new List<Archetype>();

        /// <summary>
        /// Filled during registration, so it is ready as soon as the class is initialized, unlike
        /// StringToEquipType. For example, "Pivot Platform" maps to 22. Since AddNewEquipType uses
        /// Add, two slots can never share a label.
        /// </summary>
        public static Dictionary<string, ushort> EquipTypeIDsByString = new Dictionary<string, ushort>();

        /// <summary>
        /// Keyed by enum name rather than label, so "Turret" is found here and "Pivot Platform" is
        /// not. It stays empty until Initialize runs.
        /// </summary>
        public static Dictionary<string, EquipType> StringToEquipType = new Dictionary<string, EquipType>();

        #region Equip Nodes

        /// <summary>
        /// Static initializers run in textual order, so this declaration order fixes the ids. Null
        /// is 0. Other code casts an EquipType to an index into these lists, so the order must
        /// match the enum.
        /// </summary>
        public static readonly EquipType[] Null                     =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Null }, "Null", "blank");

        /// <summary>
        /// Engine gets id 1. Field initializers run top to bottom, so this slot and every one after
        /// it relies on the list and dictionary fields above already being built. A slot field
        /// moved above them would call Add on a null list.
        /// </summary>
        public static readonly EquipType[] Engine                   =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Engine, EquipType.Generic },
                                                                                                        "Engine", "engine", 1, true,
                                                                                                        "The ship's primary impulse system.");

        /// <summary>
        /// Id 2. The label has a space ("Auxiliary Drives") and the enum name does not, so the two
        /// dictionaries need different strings for this slot.
        /// </summary>
        public static readonly EquipType[] AuxiliaryDrives          =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.AuxiliaryDrives, EquipType.Generic },
                                                                                                        "Auxiliary Drives", "auxiliaryDrives", 1, true,
                                                                                                        "Afterburners and inertial dampeners.");

        /// <summary>
        /// Id 3, and the third of the five slots that set requiresPrimary to true.
        /// </summary>
        public static readonly EquipType[] PowerHub                 =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.PowerHub, EquipType.Generic },
                                                                                                        "Power Hub", "powerHub", 1, true,
                                                                                                        "The ship's energy source.");

        /// <summary>
        /// Id 4. This is the only slot with value 1.25. Its popup text would read
        /// "-=[Shield]=-||The ship's primary defenses.".
        /// </summary>
        public static readonly EquipType[] Shield                   =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Shield, EquipType.Generic },
                                                                                                        "Shield", "shields", 1.25f, true,
                                                                                                        "The ship's primary defenses.");

        /// <summary>
        /// Id 5, and the last slot with requiresPrimary true. AdvancedHeatSink also carries this
        /// HeatSink type in its array.
        /// </summary>
        public static readonly EquipType[] HeatSink                 =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.HeatSink, EquipType.Generic },
                                                                                                        "Heatsink", "heatsink", 1, true,
                                                                                                        "Stores and disperses generated heat.");

        /// <summary>
        /// Id 6. The first general slot with requiresPrimary false. Its archetype is still WObject,
        /// so it is labelled "[All] Utility".
        /// </summary>
        public static readonly EquipType[] Utility                  =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Utility, EquipType.Generic },
                                                                                                        "Utility", "utility", 1, false,
                                                                                                        "A variety of mostly defensive modifications.");

        /// <summary>
        /// Id 7, with value 0.25, the lowest of any slot except MasterNode's 0.
        /// </summary>
        public static readonly EquipType[] Weapons                  =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Weapons, EquipType.Generic },
                                                                                                        "Weapons Bay", "weaponsBay", 0.25f, false,
                                                                                                        "Basic weapons and modifications, including supplementary systems that bolster other ship functions like shields or energy regeneration.");

        /// <summary>
        /// Id 8, the first slot given an archetype. GetSmartEquipNodeLabel(EquipType.AgileDrive)
        /// gives "[Fighter] Agile Drive", as long as the enum value of AgileDrive is 8.
        /// </summary>
        public static readonly EquipType[] AgileDrive               =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.AgileDrive, EquipType.Generic },
                                                                                                        "Agile Drive", "agileDrive", 1, false,
                                                                                                        "[Fighter]|Evasive maneuvers and superior speed.", Archetype.Fighter);

        /// <summary>
        /// Id 9. Its array lists HeatSink as well as its own type, so any check that searches a
        /// slot's array for HeatSink also matches this slot. Its value is 2, the highest
        /// registered.
        /// </summary>
        public static readonly EquipType[] AdvancedHeatSink         =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.AdvancedHeatSink, EquipType.HeatSink, EquipType.Generic },
                                                                                                        "Advanced Heat Sink", "advancedHeatsink", 2, false,
                                                                                                        "[Fighter]|Turns heat into an alternative fuel source, which can be focused into weapons or empower your defenses.", Archetype.Fighter);
            
        /// <summary>
        /// Id 10, the last of the three Fighter slots that follow AgileDrive.
        /// </summary>
        public static readonly EquipType[] FixedCannon              =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.FixedCannon, EquipType.Generic },
                                                                                                        "Fixed Cannon", "fixedCannon", 1, false,
                                                                                                        "[Fighter]|Powerful, precise, laser-based weaponry.", Archetype.Fighter);

        /// <summary>
        /// Id 11, the first of three Grappler slots (11 to 13).
        /// </summary>
        public static readonly EquipType[] MiningRig                =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.MiningRig, EquipType.Generic },
                                                                                                        "Mining Rig", "miningRig", 1, false,
                                                                                                        "[Grappler]|Devastating close-quarter weaponry.", Archetype.Grappler);

        /// <summary>
        /// Id 12, Grappler archetype.
        /// </summary>
        public static readonly EquipType[] GravmagPlatform          =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.GravmagPlatform, EquipType.Generic },
                                                                                                        "Gravmag Platform", "gravmagPlatform", 1, false,
                                                                                                        "[Grappler]|Pull and push opponents and objects.", Archetype.Grappler);

        /// <summary>
        /// Id 13, the last Grappler slot.
        /// </summary>
        public static readonly EquipType[] KineticDrive             =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.KineticDrive, EquipType.Generic },
                                                                                                        "Kinetic Drive", "kineticDrive", 1, false,
                                                                                                        "[Grappler]|Jousting and other aggressive maneuvers.", Archetype.Grappler);

        /// <summary>
        /// Id 14, the first of three Caster slots (14 to 16).
        /// </summary>
        public static readonly EquipType[] CasterDrive              =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.CasterDrive, EquipType.Generic },
                                                                                                        "Caster Drive", "casterDrive", 1, false,
                                                                                                        "[Caster]|Impulse-based movement abilities, energy manipulation, and algorithmic weaponry.",
                                                                                                        Archetype.Caster);

        /// <summary>
        /// Id 15, Caster archetype.
        /// </summary>
        public static readonly EquipType[] MassEmitter              =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.MassEmitter, EquipType.Generic },
                                                                                                        "Mass Emitter", "massEmitter", 1, false,
                                                                                                        "[Caster]|Generate waves of force that push away opponents and projectiles. Also contains weapons with wide areas of effect.",
                                                                                                        Archetype.Caster);

        /// <summary>
        /// Id 16, the last Caster slot.
        /// </summary>
        public static readonly EquipType[] DimensionalArray         =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.DimensionalArray, EquipType.Generic },
                                                                                                        "Dimensional Array", "dimensionalArray", 1, false,
                                                                                                        "[Caster]|Manipulate gravity and space-time.",
                                                                                                        Archetype.Caster);

        /// <summary>
        /// Id 17, the first of three Rogue slots (17 to 19).
        /// </summary>
        public static readonly EquipType[] Cloak                    =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Cloak, EquipType.Generic },
                                                                                                        "Cloak", "cloak", 1, false,
                                                                                                        "[Rogue]|Stealth system and covert weaponry.",
                                                                                                        Archetype.Rogue);

        /// <summary>
        /// Id 18, Rogue archetype.
        /// </summary>
        public static readonly EquipType[] SubterfugeSystems        =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.SubterfugeSystems, EquipType.Generic },
                                                                                                        "Subterfuge Systems", "subterfugeSystems", 1, false,
                                                                                                        "[Rogue]|Launch decoys and confuse your opponents.",
                                                                                                        Archetype.Rogue);

        /// <summary>
        /// Id 19, the last Rogue slot.
        /// </summary>
        public static readonly EquipType[] GeminiArray              =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.GeminiArray, EquipType.Generic },
                                                                                                        "Gemini Array", "geminiArray", 1, false,
                                                                                                        "[Rogue]|Build up Gemini Beacons on a target to unleash powerful weapons and sabotage.",
                                                                                                        Archetype.Rogue);

        /// <summary>
        /// Id 20, the first of three Arsenal slots (20 to 22).
        /// </summary>
        public static readonly EquipType[] AdvancedWeapons          =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.AdvancedWeapons, EquipType.Generic },
                                                                                                        "Advanced Weapons Bay", "advancedWeaponsBay", 1, false,
                                                                                                        "[Arsenal]|High-powered weaponry and modifications.", Archetype.Arsenal);

        /// <summary>
        /// Id 21, Arsenal archetype.
        /// </summary>
        public static readonly EquipType[] HeavyWeaponsPlatform     =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.HeavyWeaponsPlatform, EquipType.Generic },
                                                                                                        "Heavy Weapons Platform", "heavyWeaponsPlatform", 1, false,
                                                                                                        "[Arsenal]|Deployable entities like turrets, shield generators, scanners, and tethering buoys.", Archetype.Arsenal);

        /// <summary>
        /// Id 22. The label "Pivot Platform" differs from both the enum name and the animation key
        /// "turret", so the three kinds of lookup use different strings for this slot.
        /// </summary>
        public static readonly EquipType[] Turret                   =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Turret, EquipType.Generic },
                                                                                                        "Pivot Platform", "turret", 1, false,
                                                                                                        "[Arsenal]|Multi-directional weaponry and defenses.", Archetype.Arsenal);

        /// <summary>
        /// Id 23. Unlike the slots above it, its array has no Generic entry, so a search of the
        /// array for Generic does not match it.
        /// </summary>
        public static readonly EquipType[] Corona                   =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Corona },
                                                                                                        "Corona", "corona", 1, false,
                                                                                                        "Harness the unending power of your own thread to edit the laws of creation.");

        /// <summary>
        /// This slot reuses the "corona" animation key and has an empty description.
        /// </summary>
        public static readonly EquipType[] Veterancy                =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Veterancy },
                                                                                                        "Veterancy", "corona", 1, false, "");

        /// <summary>
        /// Ids 25 to 29 go to the five archetype veterancy slots. Each array lists Veterancy first
        /// and its own type second, unlike the other slots, whose own type comes first. So
        /// EquipNodeData[25][0] is Veterancy, not ArsenalVeterancy.
        /// </summary>
        public static readonly EquipType[] ArsenalVeterancy =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Veterancy, EquipType.ArsenalVeterancy }, "Arsenal Veterancy", "vet_arsenal",
                                                                                                    1, false, "[Arsenal]|Gain potency as you defeat opponents without dying.",
                                                                                                    Archetype.Arsenal);

        /// <summary>
        /// Id 26, Caster archetype, with the same description text as the other veterancy slots
        /// apart from the tag.
        /// </summary>
        public static readonly EquipType[] CasterVeterancy  =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Veterancy, EquipType.CasterVeterancy }, "Caster Veterancy", "vet_caster",
                                                                                                    1, false, "[Caster]|Gain potency as you defeat opponents without dying.",
                                                                                                    Archetype.Caster);

        /// <summary>
        /// Id 27, Grappler archetype.
        /// </summary>
        public static readonly EquipType[] GrapplerVeterancy    =   EquipTypeManager.AddNewEquipType(   new EquipType[] { EquipType.Veterancy, EquipType.GrapplerVeterancy }, "Grappler Veterancy", "vet_grappler",
                                                                                                        1, false, "[Grappler]|Gain potency as you defeat opponents without dying.",
                                                                                                        Archetype.Grappler);

        /// <summary>
        /// Id 28, Fighter archetype.
        /// </summary>
        public static readonly EquipType[] FighterVeterancy =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Veterancy, EquipType.FighterVeterancy }, "Fighter Veterancy", "vet_fighter",
                                                                                                    1, false, "[Fighter]|Gain potency as you defeat opponents without dying.",
                                                                                                    Archetype.Fighter);

        /// <summary>
        /// Id 29, the last slot in this region. MasterNode, declared further down, still runs after
        /// it and gets 30.
        /// </summary>
        public static readonly EquipType[] RogueVeterancy   =   EquipTypeManager.AddNewEquipType(  new EquipType[] { EquipType.Veterancy, EquipType.RogueVeterancy }, "Rogue Veterancy", "vet_rogue",
                                                                                                    1, false, "[Rogue]|Gain potency as you defeat opponents without dying.",
                                                                                                    Archetype.Rogue);

        #endregion

        /// <summary>
        /// Builds the name lookup from the enum values 0 to count minus 1. This assumes the values
        /// are contiguous from 0. The -1 skips the field count that GetFields adds for the backing
        /// field of the enum. Calling this twice throws on duplicate keys.
        /// </summary>
        public static void Initialize()
        {
            // The loop bound carry is worked out once. For an enum with N named values, GetFields
            // returns N+1 fields, so the loop adds the casts 0 to N-1, each keyed by its ToString
            // name, such as "Engine" for 1.
            for (int i = 0, carry = typeof(EquipType).GetFields().Length - 1; i < carry; i++)
                StringToEquipType.Add(((EquipType)i).ToString(), (EquipType)i);
        }

        /// <summary>
        /// The ushort id is the list count before the add. A duplicate label throws when the id is
        /// added to the dictionary, before any list changes, so the lists stay aligned.
        /// </summary>
        public static EquipType[] AddNewEquipType(EquipType[] equipType, string equipNodeLabel, string equipNodeAnimationKey, float value = 1.0f, bool requiresPrimary = false, string description = "", Archetype archetype = Archetype.WObject)
        {
            // The id is read from the list count before any append, so the first call (Null) gets
            // 0, and every list entry added below lands at that same index. Ids are ushort to
            // match the id parameter of GetInspectionLogic.
            EquipTypeIDsByString.Add(equipNodeLabel, (ushort)EquipNodeData.Count);
            // All seven Add calls below grow their lists by exactly one, which keeps index i
            // referring to the same slot in every list.
            EquipNodeData.Add(equipType);
            EquipNodeLabels.Add(equipNodeLabel);
            EquipNodeAnimationKeys.Add(equipNodeAnimationKey);
            EquipNodeValues.Add(value);
            RequiresPrimary.Add(requiresPrimary);
            // The description is prefixed with the label as a header. The "|" characters appear to
            // act as line breaks in the popup text.
            Descriptions.Add("-=[" + equipNodeLabel + "]=-||" + description);
            Archetypes.Add(archetype);

            // Returns the same array instance it stored in EquipNodeData, so the static field and
            // the list share one array. Changing an element through either one changes both.
            return equipType;
        }

        /// <summary>
        /// Returns null instead of an event when the id is not registered, so callers have to check
        /// before using the result. For a valid id such as 4, the event opens a popup with the
        /// Shield description, placed relative to the creator control.
        /// </summary>
        public static UIEvent GetInspectionLogic(UIGameScreen screen, UIControl creator, ushort id)
        {
            // Ids past the end give no popup. The event captures the id and reads the description
            // when it runs.
            if (id >= Descriptions.Count)
                return null;

            return new UIEvent(() =>
            {
                // The popup region is the UI safe area scaled about its centre by .333 and 1/2f.
                // The f makes 1/2f a float division giving 0.5, not an integer division giving 0.
                GameScreenManager.CreatePopUp(screen,
                    new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, .03f, Descriptions[id], screen), 0f, false, creator,
                    UIManager.SafeArea.ScaleFromCenter(.333f, 1/2f));
            });
        }

        /// <summary>
        /// Casts the enum straight to a list index, so it is only correct while the registration
        /// order matches the enum values.
        /// </summary>
        public static string GetSmartEquipNodeLabel(EquipType type)
        {
            // The enum value is used directly as the list index, with no range check. A value at
            // or above the registered count (31) throws ArgumentOutOfRangeException from the list
            // indexer.
            int index = (int)type;
            // Archetype slots get their archetype name in brackets; WObject slots get "[All]".
            // Examples are "[Fighter] Agile Drive" for index 8 and "[All] Engine" for index 1.
            return (Archetypes[index] != Archetype.WObject ? "[" + Archetypes[index].ToString() + "] " : "[All] ") + EquipNodeLabels[index];
        }

        /// <summary>
        /// Takes an enum name, not a display label. For example, GetLabel("Turret") goes through
        /// StringToEquipType to the enum, casts it to 22, and returns "Pivot Platform" when the
        /// enum value matches the registration order.
        /// </summary>
        public static string GetLabel(string type)
        {
            // This throws KeyNotFoundException for an unknown name, or if Initialize has not run
            // yet.
            return EquipTypeManager.EquipNodeLabels[(int)EquipTypeManager.StringToEquipType[type]];
        }

        /// <summary>
        /// Same dictionary lookup as GetLabel without the list step, so it fails the same way for
        /// an unknown name or before Initialize. It does not depend on the registration order.
        /// </summary>
        public static EquipType GetEnum(string type)
        {
            return EquipTypeManager.StringToEquipType[type];
        }

        #region Master Node

        /// <summary>
        /// Declared last among the statics, so it gets the final id. It lists every slot type so
        /// the master node accepts all of them.
        /// </summary>
        public static readonly EquipType[] MasterNode               =   EquipTypeManager.AddNewEquipType(  new EquipType[] {
                                                                                                                EquipType.MasterNode,
                                                                                                                EquipType.Engine,
                                                                                                                EquipType.AuxiliaryDrives,
                                                                                                                EquipType.PowerHub,
                                                                                                                EquipType.Shield,
                                                                                                                EquipType.HeatSink,
                                                                                                                EquipType.Utility,
                                                                                                                EquipType.Weapons,
                                                                                                                EquipType.AgileDrive,
                                                                                                                EquipType.AdvancedHeatSink,
                                                                                                                EquipType.FixedCannon,
                                                                                                                EquipType.MiningRig,
                                                                                                                EquipType.GravmagPlatform,
                                                                                                                EquipType.KineticDrive,
                                                                                                                EquipType.CasterDrive,
                                                                                                                EquipType.MassEmitter,
                                                                                                                EquipType.DimensionalArray,
                                                                                                                EquipType.Cloak,
                                                                                                                EquipType.SubterfugeSystems,
                                                                                                                EquipType.GeminiArray,
                                                                                                                EquipType.AdvancedWeapons,
                                                                                                                EquipType.HeavyWeaponsPlatform,
                                                                                                                EquipType.Turret,
                                                                                                                EquipType.Generic,

                                                                                                                EquipType.RostrumNode,
                                                                                                                
                                                                                                                EquipType.Veterancy,
                                                                                                                EquipType.ArsenalVeterancy,
                                                                                                                EquipType.CasterVeterancy,
                                                                                                                EquipType.GrapplerVeterancy,
                                                                                                                EquipType.FighterVeterancy,
                                                                                                                EquipType.RogueVeterancy,
                                                                                                                
                                                                                                                EquipType.Corona }, "Master", "blank", 0f);
        #endregion
    }
}
