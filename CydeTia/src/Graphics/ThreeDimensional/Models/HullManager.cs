/*
 * Declares the shared static state for the game's 3D models. It holds Hull fields for single
 * ships, carriers, bases, utilities and level props, and lists plus by-name dictionaries that
 * group level pieces. Each level's pieces sit next to their Texture2D maps. It also keeps
 * per-Archetype tables of death bursts, sound cue names, stream emitters, power-up lists and value
 * ratios, and template and prebuilt maps keyed by ushort ids. Apart from the two preallocated
 * trailer lists and the numeric fields with initializers, every reference here starts null, and
 * every caller shares one copy of each field, so a field must be assigned before any reader uses
 * it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Util;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;

namespace CydeTia.Graphics.ThreeDimensional.Models {
    /// <summary>
    /// An object for holding the static Hull collections.
    /// </summary>
    public static partial class HullManager {

        // Declarations *******************************************************

        #region Model Asset Names **************************

        #region Ships

        #region Fighter

        #region Factions

        #region Unaligned

        public static Hull F5_Mercury;
        /// <summary>
        /// Every Hull field here is a static reference with no initializer, so it reads as null
        /// until assigned. Drawing or querying a hull before that point dereferences null.
        /// </summary>
        public static Hull F_Batwing;
        public static Hull F2_Elise;
        public static Hull F_Isosceles;
        public static Hull F_Lupine;
        public static Hull F5_Onyx;
        public static Hull F4_Maverick;
        public static Hull F_Rocket;
        public static Hull F3_Ericthonius;
        public static Hull R5_Aqualine;
        public static Hull F1_Perigee;
        public static Hull F_TriHull;

        #endregion

        #region Crescent

        public static Hull C3_Bodkin;

        public static Hull C_Lancer;
        public static Hull C_Legacy;
        public static Hull C_Manta;
        public static Hull C_Squid;
        public static Hull C5_Maven;
        public static Hull C2_Ternion;
        public static Hull C_Varius;

        public static Hull C1_Saruhaim;

        public static Hull C5_Zephyr;


        #endregion

        #region Arc

        public static Hull A_Bandolier;

        public static Hull A2_Enkidu;

        public static Hull A_Bulldog;

        public static Hull A_DarkStorm;
        public static Hull A_DSD;
        public static Hull A_Flash;
        public static Hull A3_Charon;
        public static Hull A1_Churchill;
        public static Hull Duo_Odysseus;
        public static Hull A5_Hadrian;
        public static Hull A_Strata;

        #endregion

        #region Rein

        public static Hull R5_Aozora;
        public static Hull R1_Istreya;
        public static Hull R_Ghostwing;
        public static Hull R4_Krang;
        public static Hull R3_Scarab;
        public static Hull R_Star;
        public static Hull R2_Vex;
        public static Hull R_WingedSaucer;
        public static Hull R_Shai;

        #endregion

        #endregion

        #region Legacy: Uncrossed

        public static Hull G1_Quad;
        public static Hull G_Scorpion;
        public static Hull G_Snarl;
        public static Hull G2_Link;
        public static Hull G_Cube;
        public static Hull G_Spider;
        public static Hull G3_Spade;
        public static Hull G5_Luciern;
        public static Hull G5_Wyveros;
        public static Hull G5_Ginclear;

        #endregion

        #region Legacy: Crossed

        public static Hull Duo_Helion;
        public static Hull Duo_Hydralance;
        public static Hull Duo_MontAzul;
        public static Hull Duo_WolfAngel;
        public static Hull Duo_Umbrageist;
        public static Hull T_Turret;
        public static Hull T_Caracol;
        public static Hull T_Deluxe;
        public static Hull T_Dual;
        public static Hull T_Vortop;
        public static Hull T_Sleek;
        public static Hull T_Heavy;

        #endregion

        #region Dense New

        public static Hull D_SaltShaker;
        public static Hull D_PicoProbe;
        public static Hull D_EscapePod;
        public static Hull D_Messenger;
        public static Hull D_Bull;
        public static Hull D_Hapty;
        public static Hull D_Dronebee;

        #endregion

        #endregion

        #region Carriers

        public static Hull Carrier_Sleek;
        public static Hull Carrier_SleekShield;
        public static Hull Carrier_Heavy;
        public static Hull Carrier_HeavyShield;
        public static Hull Carrier_Gunboat;
        public static Hull Carrier_Scow;
        public static Hull Carrier_ScowTurret;

        #endregion

        #region Bases

        public static Hull Base_Large;
        public static Hull Base_LargeHub;
        public static Hull Base_LargeRepulsor;
        public static Hull Base_LargeShield;
        public static Hull Base_Outpost;
        public static Hull Base_Tri;
        public static Hull Base_TriHub;

        #endregion

        #region Utilities

        public static Hull Util_DroneBay;
        public static Hull Util_Gravector;
        public static Hull Util_LaserDefenseRelay;
        public static Hull Util_MegaTurret;
        public static Hull Util_PlexCapacitor;
        public static Hull Util_PowerPlant;
        public static Hull Util_Scanner;

        #endregion

        #endregion

        #region Tracks and Levels

        #region Race Track

        /// <summary>
        /// These race track lists split pieces by role and have no initializer. Any Count, index or
        /// foreach on them before assignment throws a NullReferenceException.
        /// </summary>
        public static Texture2D TrackColor;
        public static Texture2D TrackEmissive;
        public static List<Hull> RaceStartSegment;
        public static List<Hull> StraightTrackSegments;
        public static List<Hull> ClockwiseSegments;
        public static Hull PowerUpPlatform;

        #endregion

        #region Trench Track
        
        public static Texture2D TrenchColor;
        public static Texture2D TrenchEmissive;
        /// <summary>
        /// Trench pieces are grouped by direction, while TrenchTurret is a single Hull, not a list.
        /// </summary>
        public static List<Hull> TrenchStart;
        public static List<Hull> TrenchStraight;
        public static List<Hull> TrenchLeft;
        public static List<Hull> TrenchRight;
        public static List<Hull> TrenchEnd;
        public static Hull TrenchTurret;

        #endregion

        #region Trash Level

        public static Texture2D TrashColor;
        /// <summary>
        /// The list keeps order and allows repeats, but the dictionary beside it stores one Hull
        /// per name. Two pieces that share a name can both sit in the list but not both in the
        /// dictionary.
        /// </summary>
        public static List<Hull> TrashLevelPieces;
        public static Dictionary<string, Hull> TrashPiecesByName;

        #endregion

        #region City Level

        public static Texture2D CityColor;
        public static Texture2D CityEmissive;
        public static List<Hull> CityPieces;
        /// <summary>
        /// City traffic towers are kept in their own list apart from CityPieces, and
        /// TrafficTowerScale below is a separate constant from CityScale.
        /// </summary>
        public static List<Hull> CityTrafficTowers;
        public static Dictionary<string, Hull> CityPiecesByName;

        #region Floating Sign

        public static Texture2D SignColor;
        public static Texture2D SignEmissive;
        /// <summary>
        /// The floating sign parts are typed SimpleModel rather than Hull, so code written for Hull
        /// lists cannot take these lists directly.
        /// </summary>
        public static List<SimpleModel> CityShingles;
        public static List<SimpleModel> CityWalls;
        public static List<SimpleModel> CityMarquees;

        #endregion

        #endregion

        #region Asteroid Level

        public static Texture2D AsteroidColor;
        public static Texture2D AsteroidEmissive;
        /// <summary>
        /// Asteroid pieces are split into four lists by category, all resolvable through the one
        /// AsteroidPiecesByName dictionary. A name shared across categories can map to only one
        /// Hull there.
        /// </summary>
        public static List<Hull> UninhabitedAsteroidLevelPieces;
        public static List<Hull> SparseAsteroidLevelPieces;
        public static List<Hull> InhabitedAsteroidLevelPieces;
        public static List<Hull> SpecialAsteroidLevelPieces;
        public static Dictionary<string, Hull> AsteroidPiecesByName;

        #endregion

        #region Factory Level

        public static Texture2D FactoryColor;
        public static Texture2D FactoryEmissive;
        public static List<Hull> FactoryPieces;
        public static List<Hull> FactorySingles;
        public static Dictionary<string, Hull> FactoryPiecesByName;

        #endregion

        #region Spawn Point

        public static Hull Spawnatron;
        public static Hull Lighthouse;

        #endregion

        #region Arena Level

        public static Texture2D ArenaColorMap;
        public static Texture2D ArenaEmissiveMap;
        public static Hull ArenaBase;
        public static Hull ArenaCamera;
        public static Hull ArenaSpikes;
        public static Hull ArenaNoSpikes;
        public static Hull ArenaCenter;
        public static Hull ArenaDividers;
        public static Hull ArenaBooth;

        #endregion

        #region Trailer Road

        public static Texture2D TrailerColor;
        public static Texture2D TrailerEmissive;
        /// <summary>
        /// Unlike SingleTrailers and TetherPoles, these trailer-road lists have no initializer and
        /// stay null until assigned.
        /// </summary>
        public static List<Hull> Centers;
        public static List<Hull> Outskirts;
        public static List<Hull> TrailerStores;
        public static List<Hull> TrailerFactories;
        // Empty until LoadAndInitTrailers fills them: the wave selectors ask every mission's
        // entities whether they are trailers or tether poles.
        public static List<Hull> SingleTrailers = new List<Hull>();
        public static List<Hull> TetherPoles = new List<Hull>();
        public static Dictionary<string, Hull> TrailersByName;

        #endregion

        #region Wallpaper

        public static Hull WObject;

        #endregion

        #region Interactive Gizmos

        public static Texture2D RostrumColor;
        public static Texture2D RostrumEmissive;
        public static Hull Rost_Launcher;
        public static Hull Rost_Shield;
        public static Hull Rost_TimeLevel;
        public static Hull Rost_CommandLevel;

        #endregion

        #region Management Board

        /// <summary>
        /// These textures are private, unlike the other level maps, so only HullManager's own code
        /// can read or replace them.
        /// </summary>
        private static Texture2D Management_Color;
        private static Texture2D Management_Emissive;
        public static Hull Management_Body;
        public static Hull Management_Head;

        #endregion

        #region Atmosphere

        /// <summary>
        /// Plain string arrays of names, null until assigned. Once set, their length is fixed.
        /// </summary>
        public static string[] CoffinNames;
        public static string[] TombStoneNames;

        #region Big Top

        private static Texture2D BigTop_Color;
        private static Texture2D BigTop_Emissive;
        public static Hull BigTop;

        #endregion

        #endregion

        #region Mashup

        public static Texture2D MobaColor;
        public static Texture2D MobaEmissive;
        public static List<Hull> MobaPieces;
        public static Dictionary<string, Hull> MobaPiecesByName;

        /// <summary>
        /// Path, attach-node and collision data for the mashup map are each held as a single Hull,
        /// apart from the MobaPieces list.
        /// </summary>
        public static Hull MobaPath;
        public static Hull MobaAttachNodes;
        public static Hull MobaCollisions;

        public static Hull MobaTower;
        public static Hull MobaTowerCore;
        public static Hull MobaSam;
        public static Hull MobaGatling;

        #endregion

        #endregion

        #endregion

        #region HullListSort ***********************************

        // Field to backup the player's old unlocks when they select a new hull.
        public static List<Unlockable> UnlockBackup;

        #endregion

        /// <summary>
        /// Being const, these strings are copied into calling code at compile time. Changing one
        /// requires rebuilding every assembly that uses it.
        /// </summary>
        public const string UnlockDataFileName = "hullUnlockData";
        public const string HullDataFileName = "HullData";
        public const string DefaultHull = "[Active]";
        /// <summary>
        /// A const true means any branch guarded by DebugMessages is always taken, and the compiler
        /// treats the other branch as unreachable.
        /// </summary>
        public const bool DebugMessages = true;

        /// <summary>
        /// Static field initializers run in textual order. DefaultHullCount is declared below with
        /// no initializer, so it still holds 0 here and this starts at 0 + 2 = 2. It is computed
        /// once and does not follow later changes to DefaultHullCount.
        /// </summary>
        public static int MaxDefaultHullCount = HullManager.DefaultHullCount + 2;
        /// <summary>
        /// The count of built-in hulls before any are loaded; loading replaces MaxDefaultHullCount
        /// with Hulls.Count.
        /// </summary>
        public static int DefaultHullCount;
        /// <summary>
        /// Both start at zero and are left for later code to raise. PlayerShipMaxScale at 0f means
        /// no ship scale has been recorded yet.
        /// </summary>
        public static int PlayerShipCount = 0;
        public static float PlayerShipMaxScale = 0f;

        /// <summary>
        /// Null until assigned. Holding it as an array fixes its length once it is created.
        /// </summary>
        public static Archetype[] AllArchetypes;

        #region From Old EngineManager

        /// <summary>
        /// The active ship, equip node and ability default to null. ActiveEquipNodeIndex defaults
        /// to 0, which looks like a valid index even while ActiveEquipNode is still null.
        /// </summary>
        public static PlayerShip ActiveShip;
        public static EquipNode ActiveEquipNode;
        public static int ActiveEquipNodeIndex;
        public static Ability ActiveAbility;

        /// <summary>
        /// Each table maps an Archetype to its data. Looking up an archetype that has no entry with
        /// the dictionary indexer throws KeyNotFoundException, so every archetype in use needs an
        /// entry in each table it is read from.
        /// </summary>
        public static Dictionary<Archetype, BurstData[]> DeathBurstsByArchetype;
        public static Dictionary<Archetype, string> DeathSoundCuesByArchetype;
        public static Dictionary<Archetype, string> EngineSoundsByArchetype;
        public static Dictionary<Archetype, string> EngineSoundsInByArchetype;
        public static Dictionary<Archetype, string> AfterburnerSoundsByArchetype;
        public static Dictionary<Archetype, string> AfterburnerSoundsInByArchetype;
        /// <summary>
        /// Each archetype maps to an array of emitters, so one archetype can have several engine,
        /// afterburner or turn streams.
        /// </summary>
        public static Dictionary<Archetype, VStreamEmitter[]> EngineStreams;
        public static Dictionary<Archetype, VStreamEmitter[]> AfterburnerStreams;
        public static Dictionary<Archetype, VStreamEmitter[]> TurnStreams;
        public const float MassMultiplier = 1.25f;
        public const float DuoMassMultiplier = 0.95f;
        /// <summary>
        /// The value is a list, not a single weight, so a PowerUpType can appear more than once for
        /// an archetype.
        /// </summary>
        public static Dictionary<Archetype, List<PowerUpType>> PowerUpWeightsByArchetype;
        public static Dictionary<Archetype, float> ValueRatiosByArchetype;

        #endregion

        public const string TunedBalance = "Tuned: Balance";

        #region From Old HullManager

        /// <summary>
        /// All three maps convert a string name into a ushort id. Ids above 65535 cannot be stored.
        /// </summary>
        public static Dictionary<string, ushort> HullLegacyToID; // To transition from legacy naming system
        public static Dictionary<string, ushort> EquipLegacyToID; // To transition from legacy naming system
        public static Dictionary<string, ushort> AbilityLegacyToID; // To transition from legacy naming system

        /// <summary>
        /// Templates use a two-level lookup: first a ushort id, then a string key inside that id's
        /// dictionary. Both levels must exist for a lookup to succeed. The dev set is a separate
        /// dictionary of the same shape.
        /// </summary>
        public static Dictionary<ushort, Dictionary<string, HullTemplateData>> HullTemplates;
        public static Dictionary<ushort, Dictionary<string, HullTemplateData>> DevHullTemplates;
        /// <summary>
        /// Auxiliary bays are held as a fixed-length array of template data rather than keyed by
        /// id.
        /// </summary>
        public static HullTemplateData[] AuxBays;
        /// <summary>
        /// Prebuilt data, names, descriptions and costs are four separate dictionaries keyed by
        /// ushort. Nothing here keeps their key sets matched, so an id present in one may be
        /// missing in another.
        /// </summary>
        public static Dictionary<ushort, HullTemplateData> Prebuilts;
        public static Dictionary<ushort, string> PrebuiltNames;
        public static Dictionary<ushort, string> PrebuiltDescriptions;
        public static Dictionary<ushort, int> PrebuiltCosts;
        /// <summary>
        /// Array form of prebuilt templates, held apart from the Prebuilts dictionary. Nothing here
        /// keeps the two in step.
        /// </summary>
        public static HullTemplateData[] PrebuiltArray;

        /// <summary>
        /// Public scale constants available to other classes, and folded into their code at compile
        /// time.
        /// </summary>
        public const float ScowScale = 600f;
        public const float CityScale = 2500f;
        public const float TrafficTowerScale = 1000f;
        /// <summary>
        /// The trailer and tether pole scales are private, so only HullManager can use them.
        /// </summary>
        private const float TrailerScale = 330f;
        private const float TetherPoleScale = 240f;

        #endregion

    }

}
