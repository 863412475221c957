/*
 * Holds the shared state for missions as static fields: tuning constants, a list of all missions,
 * the current mission and its factions, a random generator with its seed, server events, bounds,
 * private scratch values and one field for each named mission. The class is static, so each field
 * exists once per process and every caller reads and writes the same value. No field here has an
 * initializer. Until something assigns them, the lists, arrays, dictionary, strings, Random and
 * every Mission field are null, and the numeric and Vector2 fields are zero. Rand and Seed are
 * separate fields, so assigning Seed does not reseed an existing Rand.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Util;

namespace CydeTia.Gameplay.Missions
{
    /// <summary>
    /// This class manages all mission details
    /// </summary>
    public static partial class MissionManager
    {
        #region Constants

        /// <summary>
        /// Penalty to Spire vs Spire's spawn times
        /// </summary>
        public const float SpireVSpireSpawnTimePenalty = 1.0f;
        //Filespace for MissionUnlockData XML file
        public const string UnlockDataFileName = "missionUnlockData";

        //How long it takes for a mission to fade in
        public const float MissionFadeInTime = 2.5f;

        //How long to wait before starting a multiplayer match
        public const float NetMatchStartTime = 30f;

        //The default number of kills to reach victory in Deathmatch
        public const ushort DeathmatchKills = 30;
        //Player Invuln for deathmatch
        public const float DeathmatchSpawnInvuln = 3.0f;

        #endregion
        #region Statics

        /// <summary>
        /// A ushort, so it holds 0 to 65535. It starts at 0, which looks the same as an ID of 0
        /// that was assigned on purpose.
        /// </summary>
        public static ushort MissionID;
        //A absolute list of all missions, regardless of campaign
        public static List<Mission> Missions;
        //A backup of unlockables
        public static List<Unlockable> UnlockBackup;
        //The current mission
        public static Mission CurrentMission;
        //The random number generator that pops out our Zeppelins and CoopShips
        public static Random Rand;
        //The seed for our random number generator
        public static int Seed;
        //The friendly faction in the mission
        public static FactionType FriendlyFaction;
        //the enemy faction in the mission
        public static FactionType EnemyFaction;
        //the friendly factions in the mission
        public static FactionType[] FFactions;
        //the enemy factions in the mission
        public static FactionType[] EFactions;
        //The server events
        public static List<GEvent> Events;
        //The Boundaries for this mission
        public static RectangleF Boundaries;

        /// <summary>
        /// A ushort, so in C#'s default unchecked context adding one to 65535 wraps to 0 instead of
        /// throwing.
        /// </summary>
        public static ushort MissionFailureCount;

        /// <summary>
        /// Null until assigned. Code reading it should handle null as well as an empty string.
        /// </summary>
        public static string CurrentMissionNodeName;

        /// <summary>
        /// Maps strings to ushort IDs in the same 0 to 65535 range as MissionID. With the default
        /// comparer, keys are case-sensitive, Add throws on a duplicate key and the indexer throws
        /// KeyNotFoundException for a missing key. TryGetValue avoids that exception.
        /// </summary>
        public static Dictionary<string, ushort> MissionIDsByLegacy;
        #endregion
        #region Privates

        /// <summary>
        /// A List of ushort IDs. A List accepts duplicates, so the same equipment ID can appear
        /// more than once unless a caller checks Contains first.
        /// </summary>
        static List<ushort> EquipmentUnlockedInMission;
        /// <summary>
        /// Works the same way as the equipment list above: ushort IDs, duplicates allowed, null
        /// until created.
        /// </summary>
        static List<ushort> HullsUnlockedInMission;

        /// <summary>
        /// A byte, so counts run from 0 to 255 and wrap past 255 in unchecked code.
        /// </summary>
        private static byte numWaves;
        /// <summary>
        /// Also a byte, with the same 0 to 255 range as numWaves.
        /// </summary>
        private static byte numLaps;
        /// <summary>
        /// rows, row and columns are ushorts that start at 0. A product such as rows * columns is
        /// computed as int, so 300 * 300 gives 90000 without wrapping.
        /// </summary>
        private static ushort rows;
        private static ushort row;
        private static ushort columns;
        /// <summary>
        /// An array field that is null until assigned. Its length is fixed once created, so adding
        /// tips means assigning a new array.
        /// </summary>
        static string[] tips;
        /// <summary>
        /// Vector2 is a struct, so each element starts at (0, 0) when the array is created.
        /// </summary>
        static Vector2[] keyPositions;
        /// <summary>
        /// A Vector2 struct that defaults to (0, 0). Reading it gives a copy, so changing that
        /// copy's X or Y leaves this field as it was.
        /// </summary>
        static Vector2 pos;
        /// <summary>
        /// Defaults to 0f, so adding it to a position leaves the position unchanged until it is
        /// set.
        /// </summary>
        static float offset;
        /// <summary>
        /// Also defaults to 0f. A radius of 0 puts every point computed from it at the centre.
        /// </summary>
        static float spawnRadius;
        private static float racerPiloting;
        private static float racerOffset;
        /// <summary>
        /// The multiplier fields default to 0f, not 1f. A value scaled by one before it is set
        /// becomes 0, for example 5 * 0 = 0.
        /// </summary>
        private static float cruiserLightMultiplier;
        private static float arenaLightMultiplier;
        private static float arenaSpawnRadius;

        #endregion
        #region Missions

        #region Tutorials

        /// <summary>
        /// Each named Mission field is its own static reference and starts as null. Reading one
        /// before it is assigned gives null.
        /// </summary>
        public static Mission RiseAndShine;
        public static Mission TrenchRun;
        public static Mission TurretField;
        public static Mission Waves;
        public static Mission SpaceTrash;
        public static Mission Scow;
        public static Mission HereBeSnacks;
        public static Mission CruiserDefense;
        public static Mission Grappler;

        public static Mission Munus;
        public static Mission LastManStanding;
        public static Mission Mugin;
        public static Mission TheBigBangerang;
        public static Mission SLOD;
        public static Mission TheChampion;

        public static Mission GarbageGrappling;
        public static Mission Legare;
        public static Mission Reenactment;

        public static Mission TheRatAndTheHawk;
        public static Mission Reckoning;
        public static Mission Messenger;
        public static Mission PITA;
        public static Mission FiftyFifty;
        public static Mission BorderPatrol;
        public static Mission ThreeLittlePigs;
        public static Mission AnotherPatrol;
        public static Mission Meditation;
        public static Mission RostrumTimeLevel;
        public static Mission ItJustGotDramatic;
        public static Mission SpookHuntInSaturnWheel;
        public static Mission SpaceRace;
        public static Mission OutOfTheTrack;

        public static Mission TerminalBoredom;
        public static Mission Rats;
        public static Mission CuttingTheCord;
        public static Mission Calibration;
        public static Mission TutTut;
        public static Mission TurretDefense;

        public static Mission BaseBattle;
        public static Mission IntoTheHutch;
        public static Mission PickingPerlite;
        public static Mission RestealingWhatsYours;
        public static Mission DontForgetPeanutButter;
        public static Mission LurkMore;
        public static Mission Ambush;
        public static Mission SpookTheNatives;
        public static Mission Assassination;
        public static Mission Sabotage;
        public static Mission KillPRizzo;
        public static Mission TeethInTheDark;
        public static Mission VerticalImprovement;
        public static Mission InTheHeat;
        public static Mission BodyguardingYourself;
        public static Mission OnlyBrawnRemains;
        public static Mission AShadyParkingSpot;
        public static Mission PerliteAndPals;
        public static Mission OuterDefenses;
        public static Mission KurtainsForKrueglers;
        public static Mission Regicide;

        public static Mission DealIsADeal;
        public static Mission Inheritance;
        public static Mission TheNecklace;
        public static Mission MeddlingMiddlemen;
        public static Mission TopaTopperAndHerMiddlemen;
        public static Mission TheHermit;
        public static Mission ToCatchAComet;
        public static Mission ParticleCommand;
        public static Mission Relocated;
        public static Mission Dvorak;
        public static Mission HighRiskCustomers;
        public static Mission FringeBenefits;
        public static Mission MondiscoveryShipment;
        public static Mission ConvincingThePTA;
        public static Mission Teclado500;
        public static Mission DownWithTheQwerties;
        public static Mission TheOracleOfDvorak;
        public static Mission UntimelyArrival;
        public static Mission InTheThickOfIt;
        public static Mission Sympathizers;
        public static Mission TheConsortiumNavy;
        public static Mission Ringshade;
        public static Mission TravelInStyle;

        //And this turned into a 3-parter.
        public static Mission MakingADeposit;
        /// <summary>
        /// Declared right after MakingADeposit. Together with ExpressBanking it makes up the set
        /// that the comment above MakingADeposit calls a 3-parter.
        /// </summary>
        public static Mission MakingAWithdrawal;
        /// <summary>
        /// The last of those three fields. Its placement in the source does not link it to the
        /// other two in any way.
        /// </summary>
        public static Mission ExpressBanking;

        public static Mission CrackingTheSage;
        public static Mission DenselyDroney;
        public static Mission AssaultAndBatteries;
        public static Mission BlackBoxAffair;
        public static Mission DefenseOfSeniors;
        public static Mission WhenLapsCanKill;

        public static Mission UnderTheBigTop;
        public static Mission ThrilledToDeath;
        public static Mission TrackingTheDead;
        public static Mission AndZombies;
        public static Mission TheCaretaker;
        public static Mission SurgingInAStarcophagus;
        public static Mission FeralMohmils;
        public static Mission Extermination;

        public static Mission SageLighthouse;
        public static Mission Martyr;
        public static Mission SibCity;
        public static Mission RealTimeSecurity;
        public static Mission MiracleMerchants;
        public static Mission PuebloNubelion;
        public static Mission BaconAndScrambledHeads;
        public static Mission DRainAndTheDrones;
        public static Mission MuckeesMuckstop;

        public static Mission Qualifiers;
        public static Mission Nightona5000;
        public static Mission AyrtonAI;

        public static Mission TransitOfMercury;
        public static Mission Piracy;
        public static Mission MercurialGetaway;

        public static Mission SageSight;

        public static Mission DinersDilemma;
        public static Mission CorporateConundrum;
        public static Mission BestRings;
        public static Mission DonutsToDrones;

        public static Mission Vegamite;
        public static Mission StraightAnswer;
        public static Mission SageWithNoName;

        public static Mission LudumLuctor;
        public static Mission LudumLatronis;
        public static Mission LudumArmamentarium;
        public static Mission LudumMagus;
        public static Mission LudumPugnator;
        public static Mission LudumPrimus;
        public static Mission LudumVenatorium;

        public static Mission DolucreStreet;
        public static Mission GettingMade;
        public static Mission SupplyAndDemanding;
        public static Mission SendingAMessage;
        public static Mission JavagabonesResponse;
        public static Mission JavagaboneMustDie;

        public static Mission CrumbsInTheVoid;
        public static Mission SageInTheCrescent;
        public static Mission SageNova;

        public static Mission TippingTheBalance;

        public static Mission LastingImpression;

        public static Mission SpoolInTheDark;
        public static Mission Delivery;
        public static Mission PartingWays;

        public static Mission DeathLongGun;
        public static Mission TheSmilingOrb;
        public static Mission TheEndOfRunning;

        public static Mission OutpostNine;
        public static Mission AQuickBreak;
        public static Mission Stygil;
        public static Mission Origins;

        public static Mission TheBlackWorm;
        public static Mission ASuddenTug;

        public static Mission SixthClipway;
        public static Mission ALittleTooQuiet;

        public static Mission Reunion;
        public static Mission Customs;
        public static Mission DeadCity;

        public static Mission DivineVengeance;
        public static Mission BreakOnThrough;
        public static Mission SecondBastion;

        #region Training Missions

        //Lvl 1 playership tutorial
        public static Mission RogueTraining;
        //Lvl 1 playership tutorial
        public static Mission CasterTraining;
        //Turret Defense Tutorial
        public static Mission TurretDefenseTraining;
        //Race mode training mission
        public static Mission RaceTraining;
        /// <summary>
        /// Sits in the Training Missions region with no comment of its own. It is a different field
        /// from MultiplayerTeaser, declared further down.
        /// </summary>
        public static Mission Teaser;

        #endregion
        #region Special Skirmishes
        /// <summary>
        /// The three Special Skirmishes fields are separate from WaveOnline and GladiatorOnline
        /// below, so each pair can refer to different objects.
        /// </summary>
        public static Mission WaveMode;
        public static Mission BaseVBase;
        public static Mission GladiatorMode;

        #endregion
        #region Online
        /// <summary>
        /// The Online region holds ZombieSurvival, Deathmatch and MOBASolo. The *Online fields
        /// declared after the region are distinct fields, so ZombieOnline is not the same field as
        /// ZombieSurvival.
        /// </summary>
        public static Mission ZombieSurvival;
        /// <summary>
        /// A separate field from DeathmatchOnline. The DeathmatchKills and DeathmatchSpawnInvuln
        /// constants are not attached to either field.
        /// </summary>
        public static Mission Deathmatch;
        public static Mission MOBASolo;

        #endregion
        #region Rostrum / Pirates of Mercury
        /// <summary>
        /// The Rostrum region has five fields. RostrumTimeLevel, declared earlier outside the
        /// region, is not one of them.
        /// </summary>
        public static Mission RostrumBreakMission;
        public static Mission RostrumAsteroidMission;
        public static Mission RostrumLightsOut;
        public static Mission RostrumSageSurge;
        /// <summary>
        /// A distinct field from ParticleCommand, declared earlier. Assigning one does not set the
        /// other.
        /// </summary>
        public static Mission RostrumParticleCommand;
        #endregion

        //This is the mission to start the game
        public static Mission Tutorial;

        //Lobby level. totally blank
        public static Mission Lobby;

        //This is a test mission for testing multiplayer. it is a blank mission. no AIShips or anything
        public static Mission MultiplayerTest;
        /// <summary>
        /// Not inside any nested region. SpireVSpireSpawnTimePenalty is a constant of the class and
        /// is not tied to this field.
        /// </summary>
        public static Mission SpireVersus;
        /// <summary>
        /// A distinct field from SpireVersus. The two can be assigned separately.
        /// </summary>
        public static Mission SpireCoop;
        public static Mission ZombieOnline;
        public static Mission WaveOnline;
        public static Mission GladiatorOnline;
        public static Mission DeathmatchOnline;
        /// <summary>
        /// MOBACoop and MOBAVs are separate from MOBASolo in the Online region.
        /// </summary>
        public static Mission MOBACoop;
        public static Mission MOBAVs;
        /// <summary>
        /// The last mission field. It is independent of Teaser in the Training Missions region.
        /// </summary>
        public static Mission MultiplayerTeaser;
        #endregion
        #endregion
    }
}
