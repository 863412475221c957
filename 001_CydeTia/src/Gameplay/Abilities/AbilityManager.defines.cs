using System.Xml.Serialization;
using System.Collections.Generic;

using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Homing;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Mines;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.SpecialCases;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Abilities.ConeAbilities;
using CydeTia.Gameplay.Abilities.ArchetypeAbilities;
using CydeTia.Gameplay.Abilities.LaserAbilities;
using CydeTia.Gameplay.Abilities.DefensiveAbilities;
using CydeTia.Gameplay.Abilities.FieldAbilities;
using CydeTia.Gameplay.Abilities.MovementAbilities;
using CydeTia.Gameplay.Abilities.StealthAbilities;
using CydeTia.Gameplay.Abilities.WObjectAbilities;
using CydeTia.Gameplay.Abilities.GeminiConsumeAbilities;
using CydeTia.Gameplay.Abilities.DeployAbilities;
using CydeTia.Gameplay.Abilities.MiscAbilities;
using CydeTia.Gameplay.Abilities.SageAbilities;
using CydeTia.Gameplay.Abilities.PassiveAbilities;
using CydeTia.Gameplay.Abilities.PassiveAbilities.GenericPassives;
using CydeTia.Gameplay.Abilities.RostrumAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Projectiles;
namespace CydeTia.Gameplay.Abilities
{
    public static partial class AbilityManager
    {
        /// <summary>
        /// Warhead bonus damage as a fraction added on top of base damage. At 0.2 a 50-damage
        /// rocket becomes 50 * 1.2 = 60. Only positive damage is scaled; see
        /// Passive_EmpoweredWarheads.
        /// </summary>
        private const float EmpoweredWarheadsDamageRatio = 0.2f;//20% bonus damage
        /// <summary>
        /// Mine bonus damage as a fraction. At 0.25 a 40-damage mine becomes 40 * 1.25 = 50.
        /// </summary>
        private const float EmpoweredMineCoresDamageRatio = 0.25f;//25
        /// <summary>
        /// Fraction taken off a mine's energy cost by Passive_EmpoweredMineCores. At 0 the cost is
        /// multiplied by 1 and stays as it was.
        /// </summary>
        private const float EmpoweredMineCoresEnergyRatio = 0f;
        /// <summary>
        /// Stack count for the Shroud passive, paired with the two Shroud limits below. These are
        /// public constants, so other code can read them.
        /// </summary>
        public const int ShroudStacks = 5;
        public const float ShroudMaxDamageIncrease = 1.75f;
        public const float ShroudMaxSiphon = .30f;
        /// <summary>
        /// Stack count for the Fortification passive, paired with FortMaxDamageIncrease and
        /// FortMaxMitigate.
        /// </summary>
        public const int FortificationStacks = 5;
        public const float FortMaxDamageIncrease = 1.3f;
        public const float FortMaxMitigate = .7f;
        public const float CorrosiveStrikeMultiplier = .5f;
        public const float ShieldScrambleAmount = .2f;
        public const float ShieldScrambleSiphon = .02f;
        /// <summary>
        /// Heal Passive_MendingPayloads gives its owner for each payload projectile fired.
        /// </summary>
        public const float MendingPayloadHealAmount = 5;
        /// <summary>
        /// Flat damage added to each hit of a caster math ability while Passive_AdditionModule
        /// applies. It is added, not multiplied: a 20-damage hit becomes 50.
        /// </summary>
        private const float AdditionModuleDamage = 30;
        /// <summary>
        /// Energy each hit of a caster math ability takes from the target while
        /// Passive_DivisionModule applies; half of it goes to the dealer.
        /// </summary>
        private const float DivisionModuleSiphon = 25;
        private const float SubtractionModuleHeal = 10;
        /// <summary>
        /// Radius around the target within which Passive_MultiplicationModule splashes damage. It
        /// is used together with the damage ratio below.
        /// </summary>
        private const float MultiplicationModuleRange = 250;
        /// <summary>
        /// Share of a hit's damage that Passive_MultiplicationModule deals to each enemy splashed.
        /// At 0.5 a 40-damage hit splashes 20.
        /// </summary>
        private const float MultiplicationModuleDamageRatio = 0.5f;
        /// <summary>
        /// Paired damage and mitigation multipliers. 1.15 raises the value by 15% and 0.85 lowers
        /// it by 15%.
        /// </summary>
        public const float TTuningDamageMod = 1.15f;
        public const float TTuningMitigateMod = .85f;
        public const float SwiftSoulMultiplier = .75f;
        public const float SwiftSoulDuration = 6;
        public const float SalvationHealAmount = 275;
        /// <summary>
        /// Paired values: the buff is a 25% fraction and the nerf a 10% fraction.
        /// </summary>
        public const float GlassCannonBuff = .25f;
        public const float GlassCannonNerf = .1f;
        public const float ShieldAmpRadiusMult = 1f;
        public const float ShieldAmpMitigate = .33f;
        public const float TranscendenceHealPerSec = 10;
        public const float EconomizerMod = .5f;
        private const float SlipPlatingMultiplier = .7f;
        private const float SteadfastThreadMultiplier = .75f;
        private const float ReliableWeaponryMultiplier = .25f;
        public const float FallbackShieldingMultiplier = .67f;
        public const float SecurityShieldingHealPerSecond = 60;
        public const float PersistenceMultiplier = .75f;
        /// <summary>
        /// At 1.333 a value of 3 becomes about 4.
        /// </summary>
        private const float EntanglementMultiplier = 1.333f;
        private const float CorrosiveBeaconDuration = 2;
        public const float HealogramsHealAmount = 30;
    
        #region Dictionaries
        /// <summary>
        /// These dictionaries are declared without initializers. They stay null until assigned, so
        /// reading them before setup throws.
        /// </summary>
        public static Dictionary<AbilityType, string> AbilityTypePrefixes; 
        public static Dictionary<Archetype, Ability> ArchetypeSageAbilities;
        public static Dictionary<Archetype, int> ArchetypeSageButtons;
        /// <summary>
        /// ushort holds 0 to 65535.
        /// </summary>
        public static ushort CurrentEntityUID; 
        #endregion

        #region AbilityTemplates
        #region ProjectileAbilities
        /// <summary>
        /// Every field in these regions is one static template instance. All code that reads the
        /// field shares that same object, so a change to a field on a template is seen everywhere.
        /// Static initializers in this file run in textual order. Passives whose delegates read the
        /// constants above are unaffected by that order, because const values are fixed at compile
        /// time.
        /// </summary>
        public static FireDumbMine P_DumbMine = new FireDumbMine();
        public static FireStealthMine P_StealthMine = new FireStealthMine();
        public static FireNX180 P_NX180 = new FireNX180();
        public static FireSwarmers P_Swarmers = new FireSwarmers();
        public static FireLongbow P_Longbow = new FireLongbow();
        /// <summary>
        /// Built the same way as P_Longbow. As a separate instance it can be configured apart from
        /// the normal Longbow.
        /// </summary>
        public static FireLongbow P_InfiniteLongbow = new FireLongbow();
        public static FireASPRocket P_ASPRocket = new FireASPRocket();
        /// <summary>
        /// Separate instance from P_ASPRocket with the same constructor.
        /// </summary>
        public static FireASPRocket P_InfiniteASPRocket = new FireASPRocket();
        public static FireAnathemosRelic P_AnathemosRelic = new FireAnathemosRelic();
        public static FireGhostRocket P_GhostRocket = new FireGhostRocket();
        public static FireStealthBomb P_StealthBomb = new FireStealthBomb();
        /// <summary>
        /// Declared as the base ChargingAbility while holding a SuperSineShot. Code that reads this
        /// field sees only ChargingAbility members unless it casts.
        /// </summary>
        public static ChargingAbility P_SuperSineShot = new SuperSineShot();
        public static PlasmaTrail P_PlasmaTrail = new PlasmaTrail();
        public static FireSentinelMine P_SentinelMine = new FireSentinelMine();
        public static ChargingAbility P_Boomerang = new Boomerang();
        public static FireRemoteMine P_RemoteMine = new FireRemoteMine();
        public static FirePlasmaDisc P_PlasmaDisc = new FirePlasmaDisc();
        public static FireWebRocket P_WebRocket = new FireWebRocket();
        public static FireTriShot P_TriShot = new FireTriShot();
        public static ChargingAbility P_Sparks = new SparkAbility();
        public static FirePounceMine P_PounceMine = new FirePounceMine();
        public static FireGeminiSeekerMissles P_GeminiSeekers = new FireGeminiSeekerMissles();
        public static FireSmartRocket P_SmartRocket = new FireSmartRocket();
        public static FireMissleSalvo P_MissleSalvo = new FireMissleSalvo();
        public static FireBeamEmitter P_XBeamEmitter = new FireBeamEmitter();
        /// <summary>
        /// Same type as P_XBeamEmitter; the constructor argument separates this variant from it.
        /// </summary>
        public static FireBeamEmitter P_TriBeamShot = new FireBeamEmitter(-1);
        /// <summary>
        /// Another FireBeamEmitter variant, chosen by its own constructor argument.
        /// </summary>
        public static FireBeamEmitter P_EnergyBarrier = new FireBeamEmitter(-2);
        public static FireHeatSeeker P_HeatSeeker = new FireHeatSeeker();
        public static FireComet P_Comet = new FireComet();
        public static PlasmaLauncher P_PlasmaLauncher = new PlasmaLauncher();
        public static ChargingAbility P_ConvergingShot = new ConvergingPlasmaShot();
        public static VaultFlail P_VaultFlail = new VaultFlail();
        public static FirePlasmaWave P_PlasmaWave = new FirePlasmaWave();
        public static GattlingLaserCannon P_GatlingLaserCannon = new GattlingLaserCannon();
        /// <summary>
        /// The object initializer sets HeavyGatlingCannon right after construction. This is the
        /// only difference from P_GatlingLaserCannon shown here.
        /// </summary>
        public static GattlingLaserCannon P_HeavyGatlingLaserCannon = new GattlingLaserCannon() { HeavyGatlingCannon = true };
        public static Shotgun P_Shotgun = new Shotgun();
        /// <summary>
        /// Heavy variant, flagged through the object initializer.
        /// </summary>
        public static Shotgun P_HeavyShotgun = new Shotgun() { HeavyShotgun = true };
        public static FireBlackNeedle P_BlackNeedle = new FireBlackNeedle();
        public static FireHeatCanister P_HeatCanister = new FireHeatCanister();
        public static ChargingAbility P_SpiralShot = new SpiralShot();
        public static FireBlossomShot P_BlossomShot = new FireBlossomShot();
        public static GrenadeLauncher P_GrenadeLauncher = new GrenadeLauncher();
        public static ChargingAbility P_PlasmaOrb = new PlasmaOrb();
        public static FireClusterBomb P_ClusterBomb = new FireClusterBomb();
        public static FireTeleorb P_Teleorb = new FireTeleorb();
        public static FireIlliadMissle P_IlliadMissle = new FireIlliadMissle();
        public static GeminiTrail P_GeminiTrail = new GeminiTrail();
        public static FireStealthSentinels P_StealthSentinels = new FireStealthSentinels();
        public static ChargingAbility P_DarkMatterOrb = new DarkMatterOrb();
        public static FireDualCannon P_DualCannon = new FireDualCannon();
        /// <summary>
        /// MegaNode variant of the dual cannon, set through the initializer.
        /// </summary>
        public static FireDualCannon P_MN_DualCannon = new FireDualCannon() { MegaNode = true };
        public static FireNanoCluster P_NanoCluster = new FireNanoCluster();
        public static FirePhotonTorpedoes P_PhotonTorpedoes = new FirePhotonTorpedoes();
        public static FirePhotonSalvo P_PhotonSalvo = new FirePhotonSalvo();
        public static FireChemicalWarhead P_ChemicalWarhead = new FireChemicalWarhead();
        public static ChargingAbility P_PulseCannon = new PulseCannon();
        public static ChargingAbility P_NX180360 = new NX180360Charge();
        public static ChargingAbility P_TimeBomb = new TimeBomb();
        public static ChargedCasterCore P_ChargedCasterCore = new ChargedCasterCore();
        public static SmartGatling P_SmartGatling = new SmartGatling();
        public static ChargingAbility P_ScrapnelGun = new ScrapnelGun();
        public static FireContraNova P_ContraNova = new FireContraNova();
        #endregion

        #region ConeAbilities
        public static ArcCutter C_EnergyLash = new ArcCutter();
        public static ChargingAbility C_ShieldBash = new BashCharge();
        public static ResonantLash C_ResonantLash = new ResonantLash();
        public static MiningLaser C_MiningLaser = new MiningLaser();
        public static GeminiLash C_GeminiLash = new GeminiLash();
        public static GrowthRay C_GrowthRay = new GrowthRay();
        public static NewtonianWaveGenerator C_NewtonianWave = new NewtonianWaveGenerator();
        public static HardGrapple C_CargoLoader = new HardGrapple();
        public static TractorBeam C_TractorBeam = new TractorBeam();
        public static ChargingAbility C_PhotonBat = new PhotonBatCharge();
        #endregion

        #region LaserAbilities

        public static EnergyChain L_EnergyChain = new EnergyChain();
        public static SteppingEnergy L_SteppingEnergy = new SteppingEnergy();
        public static HeatLaser L_HeatLaser = new HeatLaser();
        public static MoltenBeam L_MoltenBeam = new MoltenBeam();
        public static GeminiLaser L_Gemini = new GeminiLaser();
        public static MercurialBeam L_MercurialBeam = new MercurialBeam();
        public static ChargingAbility L_BebopBeam = new BebopCharge();
        public static SappingBeam L_SappingBeam = new SappingBeam();
        public static OverchargeBeam L_OverchargeBeam = new OverchargeBeam();
        public static FrictionBeam L_FrictionBeam = new FrictionBeam();
        public static RedirectBeam L_RedirectBeam = new RedirectBeam();
        public static RailGun L_RailGun = new RailGun();
        public static SplitBeam L_SplitBeam = new SplitBeam();
        public static DeathBlossom L_DeathBlossom = new DeathBlossom();
        public static ChargingAbility L_AnchorCannon = new AnchorCharge();
        public static GravectorBeam L_GravectorBeam = new GravectorBeam();
        #endregion

        #region Fields

        public static SolarFlare F_SolarFlare = new SolarFlare();
        public static GravityField F_GravityField = new GravityField();
        public static RepulseField F_RepulseField = new RepulseField();
        public static KirbyPortal F_KirbyPortal = new KirbyPortal();
        public static EnergeticBurst F_EnergeticBurst = new EnergeticBurst();
        public static ChargingAbility F_DistantIgnition = new DistantIgnition();
        public static DampeningRing F_DampeningRing = new DampeningRing();
        public static StaticDischarge F_StaticDischarge = new StaticDischarge();
        /// <summary>
        /// Built the same way as F_StaticDischarge but is its own instance.
        /// </summary>
        public static StaticDischarge F_MN_StaticDischarge = new StaticDischarge();
        public static FragilityField F_FragilityField = new FragilityField();
        public static CruiserStrike F_CruiserStrike = new CruiserStrike();
        public static DetonateDecoys F_DetonateDecoys = new DetonateDecoys();
        public static Combust F_Combust = new Combust();
        public static MassGrapple F_MassGrapple = new MassGrapple();
        public static StarDust F_StarDust = new StarDust();
        public static WarpChaff F_WarpChaff = new WarpChaff();
        public static ChargingAbility F_GammaHammer = new GammaHammer();
        #endregion

        #region MovementAbilities

        /// <summary>
        /// The 120 passed in is a float argument to Blink.
        /// </summary>
        public static Blink M_Blink = new Blink(120f);
        public static PowerToEngines M_PowerToEngines = new PowerToEngines();
        public static Pounce M_Pounce = new Pounce();
        public static Displace M_Displace = new Displace();
        public static EnergyHooks M_EnergyHooks = new EnergyHooks();
        public static SpookSwoop M_SpookSwoop = new SpookSwoop();
        public static RecallBeacon M_RecallBeacon = new RecallBeacon();
        public static ChargingAbility M_CasterCharge = new CasterBeamCharge();
        public static SwapWithDeployed M_SwapWithDeployed = new SwapWithDeployed();
        public static GatherDeployed M_GatherDeployed = new GatherDeployed();
        public static AllStop M_AllStop = new AllStop();
        public static Holoport M_Holoport = new Holoport();
        public static ZeroStop M_ZeroStop = new ZeroStop();
        public static TheRocket M_TheRocket = new TheRocket();
        public static RocketOnARope M_RocketOnARope = new RocketOnARope();
        public static GhostJoust M_GhostJoust = new GhostJoust();
        public static XStrike M_XStrike = new XStrike();
        public static PlasmaThruster M_PlasmaThruster = new PlasmaThruster();
        public static ChargingAbility M_FalconDive = new FalconDive();
        #endregion

        #region StealthAbilities
        public static Vanish S_Vanish = new Vanish();
        public static SwoopFeint S_SwoopFeint = new SwoopFeint();
        public static StealthScanner S_Scanner = new StealthScanner();
        public static ScannerBuoyCone S_MN_ScannerBuoyCone = new ScannerBuoyCone();
        /// <summary>
        /// The node type argument separates this cone from S_MN_ScannerBuoyCone.
        /// </summary>
        public static ScannerBuoyCone S_MN_BaseScannerCone = new ScannerBuoyCone(NodeType.BaseHub);
        public static MirroredDecoy S_MirroredDecoy = new MirroredDecoy();

        #endregion

        #region GeminiConsumeAbilities
        public static DampeningBeams G_DampeningBeams = new DampeningBeams();
        public static DetonateBeacons G_DetonateBeacons = new DetonateBeacons();
        public static SabotageShields G_SabotageShields = new SabotageShields();
        public static Attract G_Attract = new Attract();
        public static SabotageSystems G_SabotageSystems = new SabotageSystems();
        public static SabotageWeapons G_SabotageWeapons = new SabotageWeapons();
        public static SabotageHeatSink G_SabotageHeatSink = new SabotageHeatSink();
        public static SiphonShields G_SiphonShields = new SiphonShields();
        public static GeminiGrappleChain G_GrappleChain = new GeminiGrappleChain();
        public static FractionalCannon G_FractionalCannon = new FractionalCannon();
        #endregion

        #region DeployAbilities
        public static ForkedPath D_ForkedPath = new ForkedPath();
        public static DeployTetherBuoy D_TetherBuoy = new DeployTetherBuoy();
        public static ExplosiveDecoy D_ExplosiveDecoy = new ExplosiveDecoy();
        public static DeployLaserSnapBuoy D_LaserSnapBuoy = new DeployLaserSnapBuoy();
        public static DeployStealthFieldGenerator D_StealthFieldGenerator = new DeployStealthFieldGenerator();
        public static DeployShieldGenerator D_ShieldGenerator = new DeployShieldGenerator();
        public static DeployLongbowTurret D_LongbowTurret = new DeployLongbowTurret();
        public static DeployMercurialBeamTurret D_MercurialBeamTurret = new DeployMercurialBeamTurret();
        public static DeployTriShotTurret D_TriShotTurret = new DeployTriShotTurret();
        public static DeployGatlingTurret D_GatlingTurret = new DeployGatlingTurret();
        public static DeployBaseDrone D_MN_BaseDrone = new DeployBaseDrone();
        public static DeployAspTurret D_ASPTurret = new DeployAspTurret();
        public static DeployTemplate D_ScannerBuoy = new DeployScanner();
        public static DeployHealBuoy D_HealBuoy = new DeployHealBuoy();
        public static DeploySnareBuoy D_SnareBuoy = new DeploySnareBuoy();
        public static DeployEchoTurrets D_EchoTurrets = new DeployEchoTurrets();
        public static DeployTemplate D_DecoyProjector = new DeployDecoyProjector();
        public static DeployTemplate D_Dronebee = new DeployDronebee();
        #endregion

        #region WorldObjectAbilities
        public static TheDrill WO_Drill = new TheDrill();
        #endregion

        #region DefensiveAbilities
        public static ShieldBoost Def_ShieldBoost = new ShieldBoost();
        public static LaserDefenseSystem Def_LaserDefenseSystem = new LaserDefenseSystem();
        public static AmpShields Def_AmpShields = new AmpShields();
        public static RepelTethers Def_RepelTethers = new RepelTethers();
        public static Repulse Def_Repulse = new Repulse();
        public static BaseHubRepulse Def_BaseHubRepulse = new BaseHubRepulse();
        public static RepulsorCone Def_RepulsorCone = new RepulsorCone();
        public static RetaliationLaserSystem Def_RLS = new RetaliationLaserSystem();
        public static ShieldTap Def_ShieldTap = new ShieldTap();
        public static SolidifyShields Def_SolidifyShields = new SolidifyShields();
        public static FractureTime Def_FractureTime = new FractureTime();
        public static MaintenanceSystem Def_MaintenanceSystem = new MaintenanceSystem();
        public static MaintenanceBeam Def_MaintenanceBeam = new MaintenanceBeam();
        public static BaseHubResupply Def_BaseHubResupply = new BaseHubResupply();
        public static FortifyStructures Def_FortifyStructures = new FortifyStructures();
        public static HunkerDown Def_HunkerDown = new HunkerDown();
        public static RechargeShields Def_RechargeShields = new RechargeShields();
        #endregion

        #region MiscAbilities
        public static Reload Reload = new Reload();
        public static DisperseHeat DisperseHeat = new DisperseHeat();
        public static Restock Restock = new Restock();
        public static ForcedVenting ForcedVent = new ForcedVenting();
        #endregion

        #region Archetype Abilities
        #region ShieldTanks'n'Guns (STNG)
        public static Manuever A_EvasiveManuever = new Manuever();
        public static GrappleTether A_GrappleTether = new GrappleTether();
        public static Joust A_Joust = new Joust();
        public static FireMissleTurret A_MissleTurret = new FireMissleTurret();
        #endregion

        #region Toolbox (TOOL)
        public static DirectionalRepulse A_DirectionalRepulse = new DirectionalRepulse();
        public static DecoyRing A_DecoyRing = new DecoyRing();
        public static DecoyFeint A_DecoyFeint = new DecoyFeint();
        public static ProjectDecoy A_ProjectDecoy = new ProjectDecoy();
        public static FireTriMine A_TriMine = new FireTriMine();
        #endregion

        #region Celestial Beings (CEL)
        public static ShiftShields A_ShiftShields = new ShiftShields();
        public static CasterPulse A_CasterPulse = new CasterPulse();
        public static Telepotentiation A_Telepotentiaton = new Telepotentiation();
        #endregion
        
        #region Flail
        public static FlickFlail A_FlickFlail = new FlickFlail();
        public static ElectricFlail A_ElectricFlail = new ElectricFlail();
        #endregion

        #region ThrusterSentinels (THST)
        public static DirectionalBlink A_DirectionalBlink = new DirectionalBlink();
        public static DirectionalThrusters A_DirectionalThrusters = new DirectionalThrusters();
        public static MineLayer A_MineLayer = new MineLayer();
        #endregion

        #region Heavy Weapons (HWEP)
        public static HeatShift A_HeatShift = new HeatShift();
        public static DisruptorCone A_DisruptorCone = new DisruptorCone();
        public static FireHeavySaw A_HeavySaw = new FireHeavySaw();
        #endregion

        #region Stealth Bomber (SBMB)
        public static StealthBomberStrike A_StealthBomberStrike = new StealthBomberStrike();
        public static TargetLock A_TargetLock = new TargetLock();
        #endregion
        #region Codebreaker
        public static DirectionalFrictionBeam A_PIN = new DirectionalFrictionBeam();
        #endregion
        #region SageAbilities
        public static TimeSwell Sage_TimeSwell = new TimeSwell();
        public static SageSurge Sage_SageSurge = new SageSurge();
        public static SageCircle Sage_SageCircle = new SageCircle();
        public static MartyrField Sage_MartyrField = new MartyrField();
        public static SageBreak Sage_Break = new SageBreak();
        public static SageSight Sage_Sight = new SageSight();
        public static SageWave Sage_Wave = new SageWave();
        public static SageNova Sage_Nova = new SageNova();
        public static ChargingAbility Sage_Translocate = new SageTranslocateCharge();

        #endregion

        #endregion

        #region PassiveAbilities
        public static Salvage Passive_Salvage = new Salvage("Salvage", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.1f, 1f);
        public static DeadlyManuevers Passive_DeadlyManuevers = new DeadlyManuevers("Deadly Manuevers", AbilityType.Passive, AbilityAlignment.Neutral, 3, 0.5f, 6, 1, 30, 20, "rocket", 0, 0, 0, 0, 0, 0);
        public static DeadlyBeacons Passive_DeadlyBeacons = new DeadlyBeacons("Deadly Beacons", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 25);
        public static TacticalWeaponsBoost Passive_TacticalWeaponsBoost = new TacticalWeaponsBoost("Tactical Weapons Boost", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 3);
        public static FeignDeath Passive_FeignDeath = new FeignDeath("Feign Death", AbilityType.Passive, AbilityAlignment.Neutral, 60, 0, 0, 0, 0, 0);
        public static MinorRepulsion Passive_MinorRepulsion = new MinorRepulsion("Minor Repulsion", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 600);
        public static AuxiliaryShielding Passive_AuxiliaryShielding = new AuxiliaryShielding("Auxiliary Shielding", AbilityType.Passive, AbilityAlignment.Neutral, 20, 0, 0, 0, 0, 0, 0.25f, 5);
        public static ImplosiveDeath Passive_ImplosiveDeath = new ImplosiveDeath("Implosive Death", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 20000, 3, 0.1f);
        public static IgniteCore Passive_IgniteCore = new IgniteCore("Ignite Core", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 3, 0.1f);
        public static HeatWave Passive_HeatWave = new HeatWave("Heat Wave", AbilityType.Passive, AbilityAlignment.Neutral, 10, 0, 0, 0, 0, 0, 500, 50, 25);
        public static EMP Passive_EMP = new EMP("EMP", AbilityType.Passive, AbilityAlignment.Neutral, 10, 0, 0, 0, 0, 0, 500, 50, 25);
        public static ArcingOverload Passive_ArcingOverload = new ArcingOverload("Arcing Overload", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 20, 10, 1, 0.5f);
        public static ShedBeacons Passive_ShedBeacons = new ShedBeacons("Shed Beacons", AbilityType.Passive, AbilityAlignment.Neutral, 5, 0, 0, 0, 0, 0);
        public static DumpPayload Passive_DumpPayload = new DumpPayload("Dump Payload", AbilityType.Passive, AbilityAlignment.Neutral, 3, 0.5f, 6, 1, 30, 20, "rocket", 0, 0, 0, 0, 0, 0, 0.1f);
        public static MigrateBeacons Passive_MigrateBeacons = new MigrateBeacons("Migrate Beacons", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0);
        public static PiercingBeacons Passive_PiercingBeacons = new PiercingBeacons("Piercing Beacons", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0);
        public static HarnessEnergy Passive_HarnessEnergy = new HarnessEnergy("Harness Energy", AbilityType.Passive, AbilityAlignment.Neutral, 10, 0.1f, 3, 1, 0, 20, "orb", 0, 0, 0, 0, 0, 0);
        public static MagneticAttraction Passive_MagneticAttraction = new MagneticAttraction("Magnetic Attraction", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 600);
        public static StationaryCloaking Passive_StationaryCloaking = new StationaryCloaking("Stationary Cloaking", AbilityAlignment.Neutral, 1, 1, 0, 2);
        public static MinorDampeningField Passive_MinorDampeningField = new MinorDampeningField("Minor Dampening Field", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.5f);
        public static CriticalTimeLoop Passive_CriticalTimeLoop = new CriticalTimeLoop("Critical Time Loop", AbilityType.Passive, AbilityAlignment.Neutral, 120, 0, 0, 0, 0, 0);
        /// <summary>
        /// The field name and the type name differ. The field name is kept as it stands.
        /// </summary>
        public static CaptureEnergy Passive_DEAD = new CaptureEnergy("Capture Energy", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.04f);
        public static ReflectedDecoy Passive_ReflectedDecoy = new ReflectedDecoy("Reflected Decoy", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 3);
        public static ActiveLaserDefense Passive_ActiveLaserDefense = new ActiveLaserDefense("Active Laser Defense", AbilityType.Passive, AbilityAlignment.Neutral, 2, 0, 0, 0, 0, 0, 0.5f, 300);
        public static ReplaySalvo Passive_ReplaySalvo = new ReplaySalvo("Replay Salvo", AbilityType.Passive, AbilityAlignment.Neutral, 3, 0.5f, 6, 1, 30, 20, "rocket", 0, 0, 0, 0, 0, 0);
        public static ReactiveShielding Passive_ReactiveShielding = new ReactiveShielding("Reactive Shielding", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0);
        public static ViolentImpulses Passive_ViolentImpulses = new ViolentImpulses("Violent Impulses", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.01f);
        public static DeceptiveWarheads Passive_DeceptiveWarheads = new DeceptiveWarheads("Deceptive Warheads", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.25f);
        public static HarvestMineCores Passive_HarvestMineCores = new HarvestMineCores("Harvest Mine Cores", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.1f);
        public static PeriliumPhasing Passive_PeriliumPhasing = new PeriliumPhasing("Perilium Phasing", AbilityAlignment.Neutral, 0.5f);
        public static PredatorSystem Passive_PredatorSystem = new PredatorSystem("Predator System", AbilityAlignment.Neutral, 0.2f);
        public static OpportuneBlows Passive_OpportuneBlows = new OpportuneBlows("Opportune Blows", AbilityAlignment.Neutral, 0.5f);
        public static KineticHarvest Passive_KineticHarvest = new KineticHarvest("Kinetic Harvest", AbilityAlignment.Neutral, 3);
        public static PersistentCloak Passive_PersistentCloak = new PersistentCloak("Persistent Cloak", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0);
        /// <summary>
        /// The field name and the type name differ. The field name is kept as it stands.
        /// </summary>
        public static SpiritLink Passive_SHARE = new SpiritLink("SHARE", 0.25f, 1000);
        public static AgileDeployment Passive_AgileDeployment = new AgileDeployment("Agile Deployment", AbilityAlignment.Neutral, BuffManager.S_AgileDeployment, 0.2f);
        public static BattleHardenedDeployable Passive_BattleHardenedDeployables = new BattleHardenedDeployable("Battle Hardened Deployables", 0.1f, BuffManager.S_BHD1, BuffManager.S_BHD2, BuffManager.S_BHD3);
        public static DeployedEntityBuff Passive_DeployableAuxThrusters = new DeployedEntityBuff("Deployable Aux Thrusters", AbilityAlignment.Neutral, BuffManager.S_DeployableAuxThrusters, float.MaxValue);
        public static TopGun Passive_TopGun = new TopGun("Top Gun", BuffManager.E_TopGun1, BuffManager.E_TopGun2, BuffManager.E_TopGun3, BuffManager.E_TopGun4, BuffManager.E_TopGun5, BuffManager.E_TopGun6, BuffManager.E_TopGun7);
        public static ProximityPlating Passive_ProximityPlating = new ProximityPlating("Proximity Plating", AbilityAlignment.Neutral, 0.25f, 1000);
        public static RecycleBeacons Passive_RecycleBeacons = new RecycleBeacons("Recycle Beacons", 0.25f);
        public static ThermalConduction Passive_ThermalConduction = new ThermalConduction("Thermal Conduction", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 0.5f, 0.5f);
        public static EmergencyPayload Passive_EmergencyPayload = new EmergencyPayload("Emergency Payload", 30);
        public static ResonantSaw Passive_ResonantSaw = new ResonantSaw("Resonant Saw", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 300, 5, 1, 5, 0.02f);
        /// <summary>
        /// One set of buffs per stack, up to ShroudStacks and FortificationStacks.
        /// </summary>
        public static Shroud Passive_Shroud = new Shroud("Shroud", 0.5f,
            new Buff[] { BuffManager.E_ShroudBS, BuffManager.E_ShroudSiphon, BuffManager.E_ShroudAvoidance },
            new Buff[] { BuffManager.E_ShroudBS, BuffManager.E_ShroudSiphon, BuffManager.E_ShroudAvoidance },
            new Buff[] { BuffManager.E_ShroudBS, BuffManager.E_ShroudSiphon, BuffManager.E_ShroudAvoidance },
            new Buff[] { BuffManager.E_ShroudBS, BuffManager.E_ShroudSiphon, BuffManager.E_ShroudAvoidance },
            new Buff[] { BuffManager.E_ShroudBS, BuffManager.E_ShroudSiphon, BuffManager.E_ShroudAvoidance });
        public static Fortification Passive_Fortifications = new Fortification("Fortifications", 0.1f,
            new Buff[] { BuffManager.E_FortMitigate, BuffManager.E_FortAmp },
            new Buff[] { BuffManager.E_FortMitigate, BuffManager.E_FortAmp },
            new Buff[] { BuffManager.E_FortMitigate, BuffManager.E_FortAmp },
            new Buff[] { BuffManager.E_FortMitigate, BuffManager.E_FortAmp },
            new Buff[] { BuffManager.E_FortMitigate, BuffManager.E_FortAmp });
        public static Continuity Passive_Continuity = new Continuity("Continuity", AbilityAlignment.Neutral, 0.25f, 1);
        public static BouncePlating Passive_BouncePlating = new BouncePlating("Bounce Plating", AbilityAlignment.Neutral, 0.5f, 2, 1);
        public static Battery Passive_Battery = new Battery("Battery", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 5, 0.5f);
        public static SupportSystems Passive_SupportSystems = new SupportSystems("Support Systems", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 5, 0.5f);
        public static Guardian Passive_Guardian = new Guardian("Guardian", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 0.9f);
        public static HeatBleed Passive_HeatBleed = new HeatBleed("Heat Bleed", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 5, 0.5f);
        public static Mothership Passive_Mothership = new Mothership("Mothership", 0.8f, 1.25f, 0.75f, 5);
        public static StubbornThread Passive_StubbornThread = new StubbornThread("Stubborn Thread", AbilityType.Passive, AbilityAlignment.Neutral, 60, 0, 0, 0, 0, 0, 3);
        public static PrismPlating Passive_PrismPlating = new PrismPlating("Prism Plating", AbilityAlignment.Neutral, 500, 0.25f);
        public static ImpulseControl Passive_ImpulseControl = new ImpulseControl("Impulse Control", 0.5f, 1.25f);
        public static ArachnidWarheads Passive_ArachnidWarheads = new ArachnidWarheads("Arachnid Warheads", 300, 1, 1, 50);
        /// <summary>
        /// Conditional-based passives share one class per effect. The delegate passed in decides
        /// when the effect applies, so two fields with the same condition are still separate
        /// instances.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_ImprovedPhotocell = new ConditionalAmplifyDamage("Improved Photocell", AbilityAlignment.Neutral, Conditional.OnFireLaser, 1.1f);
        public static ConditionalAmplifyDamage Passive_AmplifyRig = new ConditionalAmplifyDamage("Amplify Rig", AbilityAlignment.Neutral, Conditional.OnMiningRig, 1.1f);
        public static ConditionalAmplifyDamage Passive_LaserAmp = new ConditionalAmplifyDamage("Laser Amp", AbilityAlignment.Neutral, Conditional.OnFireLaser, 1.1f);
        public static ConditionalAmplifyDamage Passive_MeleeAmp = new ConditionalAmplifyDamage("Melee Amp", AbilityAlignment.Neutral, Conditional.OnMelee, 1.1f);
        public static ConditionalAmplifyDamage Passive_AEAmp = new ConditionalAmplifyDamage("AE Amp", AbilityAlignment.Neutral, Conditional.OnFireAE, 1.1f);
        public static ConditionalAmplifyDamage Passive_DamageAmp = new ConditionalAmplifyDamage("Damage Amp", AbilityAlignment.Neutral, Conditional.OnDealDamage, 1.05f);
        /// <summary>
        /// Same condition as Passive_DamageAmp, but a separate instance, so the two can be tuned
        /// independently.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_AdvancedDamageAmp = new ConditionalAmplifyDamage("Advanced Damage Amp", AbilityAlignment.Neutral, Conditional.OnDealDamage, 1.1f);
        public static ConditionalAmplifyDamage Passive_AdvancedLaserAmp = new ConditionalAmplifyDamage("Advanced Laser Amp", AbilityAlignment.Neutral, Conditional.OnFireLaser, 1.2f);
        public static ConditionalAmplifyDamage Passive_AdvancedAEAmp = new ConditionalAmplifyDamage("Advanced AE Amp", AbilityAlignment.Neutral, Conditional.OnFireAE, 1.2f);
        public static ConditionalAmplifyDamage Passive_Ultimamp = new ConditionalAmplifyDamage("Ultimamp", AbilityAlignment.Neutral, Conditional.OnFireAE, 1.3f);
        /// <summary>
        /// A negative multiplier inverts the cost: Efficient Manuevers gives back half of it.
        /// </summary>
        public static ConditionalEfficiency Passive_EfficientManuevers = new ConditionalEfficiency("Efficient Manuevers", AbilityAlignment.Neutral, Conditional.OnMoving, -0.5f);
        public static ConditionalEfficiency Passive_EfficientCannon = new ConditionalEfficiency("Efficient Cannon", AbilityAlignment.Neutral, Conditional.OnFixedCannon, 0.75f);
        public static ConditionalEfficiency Passive_OptimizedRig = new ConditionalEfficiency("Optimized Rig", AbilityAlignment.Neutral, Conditional.OnMiningRig, 0.75f);
        public static ConditionalEfficiency Passive_EfficientHostility = new ConditionalEfficiency("Efficient Hostility", AbilityAlignment.Neutral, Conditional.InCombat, 0.9f);
        public static ConditionalPlating Passive_AdvancedAntiMinePlating = new ConditionalPlating("Advanced Anti Mine Plating", AbilityAlignment.Neutral, Conditional.OnFireMine, 0.5f);
        public static ConditionalPlating Passive_AdvancedAvoidancePlating = new ConditionalPlating("Advanced Avoidance Plating", AbilityAlignment.Neutral, Conditional.OnFireAE, 0.5f);
        public static ConditionalPlating Passive_MirroredPlating = new ConditionalPlating("Mirrored Plating", AbilityAlignment.Neutral, Conditional.OnFireLaser, 0.75f);
        public static ConditionalPlating Passive_AntiMinePlating = new ConditionalPlating("Anti Mine Plating", AbilityAlignment.Neutral, Conditional.OnFireMine, 0.75f);
        public static ConditionalPlating Passive_AvoidancePlating = new ConditionalPlating("Avoidance Plating", AbilityAlignment.Neutral, Conditional.OnFireAE, 0.75f);
        public static ConditionalPlating Passive_AntiProjectilePlating = new ConditionalPlating("Anti Projectile Plating", AbilityAlignment.Neutral, Conditional.OnProjectileDamage, 0.75f);
        public static ConditionalPlating Passive_MeleePlating = new ConditionalPlating("Melee Plating", AbilityAlignment.Neutral, Conditional.OnMelee, 0.75f);
        public static ConditionalPlating Passive_AdvancedMeleePlating = new ConditionalPlating("Advanced Melee Plating", AbilityAlignment.Neutral, Conditional.OnMelee, 0.5f);
        /// <summary>
        /// Each ModEffectStat scales what external sources add to one stat.
        /// </summary>
        public static ModEffectStat Passive_HeatDeflectPlating = new ModEffectStat("Heat Deflect Plating", AbilityAlignment.Neutral, StatType.Heat, true, 0.75f);
        public static ModEffectStat Passive_InsulatedPerlite = new ModEffectStat("Insulated Perlite", AbilityAlignment.Neutral, StatType.Heat, true, 0.75f);
        public static ModEffectStat Passive_InsulatedPlating = new ModEffectStat("Insulated Plating", AbilityAlignment.Neutral, StatType.Heat, true, 0.5f);
        public static ModEffectStat Passive_ResistivePlating = new ModEffectStat("Resistive Plating", AbilityAlignment.Neutral, StatType.Energy, true, 0.75f);
        public static ModEffectStat Passive_Ohmwrecker = new ModEffectStat("Ohmwrecker", AbilityAlignment.Neutral, StatType.Energy, true, 0.75f);
        public static ModEffectStat Passive_GroundPlating = new ModEffectStat("Ground Plating", AbilityAlignment.Neutral, StatType.Energy, true, 0.5f);
        public static ConditionalQuicken Passive_QuickenCannon = new ConditionalQuicken("Quicken Cannon", AbilityAlignment.Neutral, Conditional.OnFixedCannon, 0.1f);
        public static ConditionalQuicken Passive_QuickenRig = new ConditionalQuicken("Quicken Rig", AbilityAlignment.Neutral, Conditional.OnMiningRig, 0.1f);
        public static ConditionalQuicken Passive_RapidRockets = new ConditionalQuicken("Rapid Rockets", AbilityAlignment.Neutral, Conditional.OnFireProjectile, 0.1f);
        public static ConditionalQuicken Passive_RapidGyros = new ConditionalQuicken("Rapid Gyros", AbilityAlignment.Neutral, Conditional.OnMoving, 0.1f);
        public static ConditionalQuicken Passive_RapidImpulses = new ConditionalQuicken("Rapid Impulses", AbilityAlignment.Neutral, Conditional.OnImpulse, 0.1f);
        public static ConditionalQuicken Passive_MinorQuicken = new ConditionalQuicken("Minor Quicken", AbilityAlignment.Neutral, Conditional.OnDealDamage, 0.05f);
        public static ConditionalQuicken Passive_HostileQuicken = new ConditionalQuicken("Hostile Quicken", AbilityAlignment.Neutral, Conditional.InCombat, 0.1f);
        public static ConditionalQuicken Passive_MercurialMineCores = new ConditionalQuicken("Mercurial Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, 0.1f);
        public static ConditionalQuicken Passive_Amplifier = new ConditionalQuicken("Amplifier", AbilityAlignment.Neutral, Conditional.OnSage, 0.1f);
        public static ConditionalQuicken Passive_AuxProjectors = new ConditionalQuicken("Aux Projectors", AbilityAlignment.Neutral, Conditional.OnHologram, 0.1f);
        public static ConditionalLifeSiphon Passive_SiphonRig = new ConditionalLifeSiphon("Siphon Rig", AbilityAlignment.Neutral, Conditional.OnMelee, 0.1f);
        public static ConditionalLifeSiphon Passive_SiphonWarheads = new ConditionalLifeSiphon("Siphon Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, 0.1f);
        public static ConditionalLifeSiphon Passive_SiphonMineCores = new ConditionalLifeSiphon("Siphon Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, 0.1f);
        public static ConditionalOnDamageDebuff Passive_GrapplingStrikes = new ConditionalOnDamageDebuff("Grappling Strikes", AbilityAlignment.Neutral, Conditional.OnMelee, TargetConditional.IsNotWObject, false, 0, 1, 0, BuffManager.G_GrappleChain);
        public static ConditionalOnDamageDebuff Passive_DampeningStrikes = new ConditionalOnDamageDebuff("Dampening Strikes", AbilityAlignment.Neutral, Conditional.OnMelee, TargetConditional.IsNotWObject, false, 0, 2, 0, BuffManager.F_Light);
        /// <summary>
        /// Triggers on either projectile fire or melee. The combined condition is true when either
        /// test passes.
        /// </summary>
        public static ConditionalOnDamageDebuff Passive_PiercingStrikes = new ConditionalOnDamageDebuff("Piercing Strikes", AbilityAlignment.Neutral, delegate (Ability ability) { return Conditional.OnFireProjectile(ability) || Conditional.OnMelee(ability); }, TargetConditional.IsNotWObject, true, 0, 2, 0, BuffManager.DSN_VeryLight_MediumSpread_WithFade);
        public static ConditionalOnDamageDebuff Passive_DampeningWarheads = new ConditionalOnDamageDebuff("Dampening Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, TargetConditional.IsNotWObject, false, 0, 2, 0, BuffManager.F_VeryLight);
        public static ConditionalOnDamageDebuff Passive_DampeningMineCores = new ConditionalOnDamageDebuff("Dampening Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, TargetConditional.IsNotWObject, false, 0, 2, 0, BuffManager.F_Light);
        public static ConditionalOnDamageDebuff Passive_DisablingMineCores = new ConditionalOnDamageDebuff("Disabling Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, TargetConditional.IsNotWObject, false, 0, 1, 100, BuffManager.State_Disable);
        public static ConditionalOnDamageDebuff Passive_CorrosiveStrikes = new ConditionalOnDamageDebuff("Corrosive Strikes", AbilityAlignment.Neutral, Conditional.OnMelee, TargetConditional.IsNotWObject, false, 0, 1, 50, BuffManager.E_Corrode);
        public static ConditionalOnDamageDebuff Passive_ScrambleShields = new ConditionalOnDamageDebuff("Scramble Shields", AbilityAlignment.Neutral, Conditional.OnFireMine, TargetConditional.IsNotWObject, false, 0, 1, 50, BuffManager.S_ScrambleShields);
        public static ConditionalOnDamageBuff Passive_MobileCannon = new ConditionalOnDamageBuff("Mobile Cannon", AbilityAlignment.Neutral, Conditional.OnFixedCannon, false, 1, 1, BuffManager.S_MobilityEnhanceLight);
        /// <summary>
        /// Duration / cooldown gives the stack count: 6 / 2 = ZealShieldStacks.
        /// </summary>
        public static ConditionalOnDamageBuff Passive_ZealShielding = new ConditionalOnDamageBuff("Zeal Shielding", AbilityAlignment.Neutral, Conditional.OnMelee, false, 2, 6, BuffManager.E_ZealShielding);
        public static ConditionalOnTakeDamageBuff Passive_EscapeThrusters = new ConditionalOnTakeDamageBuff("Escape Thrusters", AbilityAlignment.Neutral, Conditional.OnDealDamage, false, 1, 1, 0, BuffManager.S_MobilityEnhanceLight);
        /// <summary>
        /// The stat argument decides which statistic the speed-based regeneration feeds.
        /// </summary>
        public static SpeedBasedStatRegen Passive_StellarWindFunnels = new SpeedBasedStatRegen("Stellar Wind Funnels", AbilityAlignment.Neutral, StatType.Energy, 0, 1, 10);
        public static SpeedBasedStatRegen Passive_SteadfastShielding = new SpeedBasedStatRegen("Steadfast Shielding", AbilityAlignment.Neutral, StatType.Shield, 1, 0, 10);
        public static SpeedBasedStatRegen Passive_VentilationSystem = new SpeedBasedStatRegen("Ventilation System", AbilityAlignment.Neutral, StatType.Heat, 0, 1, 10);
        public static SpeedBasedStatRegen Passive_AgileShielding = new SpeedBasedStatRegen("Agile Shielding", AbilityAlignment.Neutral, StatType.Shield, 0, 1, 10);
        public static SpeedBasedStatRegen Passive_StellarShielding = new SpeedBasedStatRegen("Stellar Shielding", AbilityAlignment.Neutral, StatType.Shield, 0.5f, 1, 10);
        /// <summary>
        /// The trailing comment and the 0.75 argument are both kept here as they stand.
        /// </summary>
        public static StatBasedPeriodicBuff Passive_HeatFlash = new StatBasedPeriodicBuff("Heat Flash", StatType.Heat, 4, BuffManager.S_HeatFlash, .75f); //25% chance
        /// <summary>
        /// A negative conversion ratio spends the stat, a positive one adds to it.
        /// </summary>
        public static StatShielding Passive_EnergyShield = new StatShielding("Energy Shield", StatType.Energy, 0.25f, -1);
        public static StatShielding Passive_AbsorbantShield = new StatShielding("Absorbant Shield", StatType.Energy, 0, 0.25f, false);
        public static StatShielding Passive_ThermalShield = new StatShielding("Thermal Shield", StatType.Heat, 0.25f, -1);
        public static StatShielding Passive_UnstableBarrier = new StatShielding("Unstable Barrier", StatType.Energy, 0.25f, -0.1f, true, false, true);
        public static StatDamageBoost Passive_WeaponizedExhaust = new StatDamageBoost("Weaponized Exhaust", StatType.Heat, 0.1f, -0.1f);
        public static StatDamageBoost Passive_Overkill = new StatDamageBoost("Overkill", StatType.Energy, 0.15f, -0.05f, true, false, true);
        public static StatDamageBoost Passive_DICE = new StatDamageBoost("DICE", StatType.Energy, 0, 0.1f, false);
        public static StatRegenReroute Passive_Overcharger = new StatRegenReroute("Overcharger", StatType.Energy, StatType.Energy, 1f, SubStatType.Regen, true);
        /// <summary>
        /// The ratio is stored negative: energy regen taken as cooling.
        /// </summary>
        public static StatRegenReroute Passive_ThermalCircuits = new StatRegenReroute("Thermal Circuits", StatType.Energy, StatType.Heat, -0.25f);
        /// <summary>
        /// Sapping ratios are negative (energy taken), charged ratios positive (energy given).
        /// </summary>
        public static ConditionalDamageStat Passive_ThermalWarheads = new ConditionalDamageStat("Thermal Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, StatType.Heat, 0.2f);
        public static ConditionalDamageStat Passive_ThermalMineCores = new ConditionalDamageStat("Thermal Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, StatType.Heat, 0.2f);
        public static ConditionalDamageStat Passive_SappingWarheads = new ConditionalDamageStat("Sapping Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, StatType.Energy, -0.2f);
        public static ConditionalDamageStat Passive_SappingMineCores = new ConditionalDamageStat("Sapping Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, StatType.Energy, -0.2f);
        public static ConditionalDamageStat Passive_ChargedWarheads = new ConditionalDamageStat("Charged Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, StatType.Energy, 0.2f);
        public static ConditionalDamageStat Passive_ChargedMineCores = new ConditionalDamageStat("Charged Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, StatType.Energy, 0.2f);
        public static ConditionalDamageStat Passive_FocusedBeams = new ConditionalDamageStat("Focused Beams", AbilityAlignment.Neutral, Conditional.OnFireLaser, StatType.Heat, 0.1f);

        /// <summary>
        /// Projectile enhancements pair a fire condition with a hit effect and/or a delegate that
        /// changes the projectile being fired.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_EmpoweredWarheads = new ConditionalProjectileEnhancement("Empowered Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, null, delegate(Projectile projectile)
                                                                                                                        {
                                                                                                                            // Mines are excluded even though the trigger fires
                                                                                                                            // on projectiles. The mine-only variants further
                                                                                                                            // down handle them instead.
                                                                                                                            if (!projectile.IsMine)
                                                                                                                            {
                                                                                                                                    // The damage > 0 guard keeps zero-damage and healing
                                                                                                                                    // projectiles from being scaled.
                                                                                                                                    if (projectile.Damage > 0)
                                                                                                                                        projectile.Damage = projectile.Damage * (1 + AbilityManager.EmpoweredWarheadsDamageRatio);
                                                                                                                            }
                                                                                                                        }, null);
        public static ConditionalProjectileEnhancement Passive_AdvancedThermalWarheads = new ConditionalProjectileEnhancement("Advanced Thermal Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, ThermalEnvelopeOnHit, null, null);
        public static ConditionalProjectileEnhancement Passive_EmpoweredMineCores = new ConditionalProjectileEnhancement("Empowered Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, null, delegate(Projectile projectile)
                                                                                                                                {
                                                                                                                                    // The trigger is OnFireMine, but the delegate checks
                                                                                                                                    // the mine type again. The enhancement therefore
                                                                                                                                    // only changes projectiles that are actually mines.
                                                                                                                                    if (projectile.IsMine)
                                                                                                                                    {
                                                                                                                                        if (projectile.Damage > 0)
                                                                                                                                            projectile.Damage = projectile.Damage * (1 + AbilityManager.EmpoweredMineCoresDamageRatio);
                                                                                                                                    }
                                                                                                                                }, null);
        /// <summary>
        /// The advanced variants add their hit effect at 1.5 times the base passive's ratio.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_AdvancedThermalMineCores = new ConditionalProjectileEnhancement("Advanced Thermal Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, HeatCondenserOnHit, null, null);
        public static ConditionalProjectileEnhancement Passive_AdvancedSappingWarheads = new ConditionalProjectileEnhancement("Advanced Sapping Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, EnergyRetardantsOnHit, null, null);
        public static ConditionalProjectileEnhancement Passive_AdvancedChargedWarheads = new ConditionalProjectileEnhancement("Advanced Charged Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, EnergyAcceleratorsOnHit, null, null);
        public static ConditionalProjectileEnhancement Passive_AdvancedSappingMineCores = new ConditionalProjectileEnhancement("Advanced Sapping Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, EnergyDampenersOnHit, null, null);
        public static ConditionalProjectileEnhancement Passive_AdvancedChargedMineCores = new ConditionalProjectileEnhancement("Advanced Charged Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, EnergyConductorsOnHit, null, null);
        /// <summary>
        /// Heals the owner MendingPayloadHealAmount for every projectile fired by a payload ability.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_MendingPayloads = new ConditionalProjectileEnhancement("Mending Payloads", AbilityAlignment.Neutral, MultiplicationHealsValid, null, MultiplicationHealsOnProjectile, null);
        /// <summary>
        /// The math modules act on the hits of caster math abilities: Addition adds
        /// AdditionModuleDamage, Division siphons DivisionModuleSiphon energy, Subtraction heals
        /// SubtractionModuleHeal and Multiplication splashes within MultiplicationModuleRange.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_AdditionModule = new ConditionalProjectileEnhancement("Addition Module", AbilityAlignment.Neutral, EntropicHitscansValid, EntropicHitscansOnHit, null, null);
        public static ConditionalProjectileEnhancement Passive_DivisionModule = new ConditionalProjectileEnhancement("Division Module", AbilityAlignment.Neutral, EntropicEnergySuckerValid, EntropicEnergySuckerOnHit, null, null);
        public static ConditionalProjectileEnhancement Passive_SubtractionModule = new ConditionalProjectileEnhancement("Subtraction Module", AbilityAlignment.Neutral, EntropicBulletVampirismValid, EntropicBulletVampirismOnHit, null, null);
        public static ConditionalProjectileEnhancement Passive_MultiplicationModule = new ConditionalProjectileEnhancement("Multiplication Module", AbilityAlignment.Neutral, EntropicMultiplicationValid, EntropicMultiplicationOnHit, null, null);
        /// <summary>
        /// The chance to add a beacon is damage / threshold: every mine hit adds one.
        /// </summary>
        public static ConditionalBeaconOnDamage Passive_GeminiMineCores = new ConditionalBeaconOnDamage("Gemini Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, 1);
        public static ConditionalBeaconOnDamage Passive_GeminiWarheads = new ConditionalBeaconOnDamage("Gemini Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, 100);
        public static ConditionalBeaconOnDamage Passive_GeminiStrikes = new ConditionalBeaconOnDamage("Gemini Strikes", AbilityAlignment.Neutral, delegate(Ability ability)
        {
            // Triggers on melee or laser fire. Projectiles and mines are covered by the two
            // instances above.
            return Conditional.OnMelee(ability) || Conditional.OnFireLaser(ability);
        }, 100);
        /// <summary>
        /// Deployable passives apply their buffs to each deployable for its whole life.
        /// </summary>
        public static DeployedEntityBuff Passive_QuickenDeployables = new DeployedEntityBuff("Quicken Deployables", AbilityAlignment.Neutral, BuffManager.E_DeployHaste, float.MaxValue);
        public static DeployedEntityBuff Passive_DeployableAvoidancePlating = new DeployedEntityBuff("Deployable Avoidance Plating", AbilityAlignment.Neutral, BuffManager.E_DeployableAvoidance, float.MaxValue);
        public static DeployedEntityBuff Passive_AnchorDeployables = new DeployedEntityBuff("Anchor Deployables", AbilityAlignment.Neutral, float.MaxValue, 0, BuffManager.F_AnchorDeploy, BuffManager.S_AnchorMass, BuffManager.S_DamageRecievedReduction10);
        public static ConditionalOnDamageBuff Passive_DisruptingWeaponry = new ConditionalOnDamageBuff("Disrupting Weaponry", AbilityAlignment.Neutral, Conditional.OnDealDamage, false, 1, 1, BuffManager.S_StealthRegenWeak);
        /// <summary>
        /// Damage hooks: true for damage the owner deals, false for damage the owner takes.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_AmpBeacons = new ConditionalOnModifyDamage("Amp Beacons", AbilityAlignment.Neutral, AmplifierBeaconDamageModifier, true);
        public static ConditionalOnModifyDamage Passive_CollisionPlating = new ConditionalOnModifyDamage("Collision Plating", AbilityAlignment.Neutral, CollisionPlatingDamageModifier, false);
        public static ConditionalOnModifyDamage Passive_InertialPlating = new ConditionalOnModifyDamage("Inertial Plating", AbilityAlignment.Neutral, InertialPlatingDamageModifier, false);
        public static ConditionalOnModifyDamage Passive_CrashPlating = new ConditionalOnModifyDamage("Crash Plating", AbilityAlignment.Neutral, CrashPlatingDamageModifier, false);
        public static ConditionalOnModifyDamage Passive_PhasedPerlite = new ConditionalOnModifyDamage("Phased Perlite", AbilityAlignment.Neutral, PhasedPerliteDamageHook, false);
        public static ConditionalOnModifyDamage Passive_Solitaire = new ConditionalOnModifyDamage("Solitaire", AbilityAlignment.Neutral, SolitaireDamageHook, true);
        public static ConditionalOnModifyDamage Passive_Firebrand = new ConditionalOnModifyDamage("Firebrand", AbilityAlignment.Neutral, FirebrandDamageHook, true);
        public static ConditionalOnModifyDamage Passive_Hawk = new ConditionalOnModifyDamage("Hawk", AbilityAlignment.Neutral, HawkDamageHook, true);
        public static ConditionalOnModifyDamage Passive_ReinforcedPlating = new ConditionalOnModifyDamage("Reinforced Plating", AbilityAlignment.Neutral, ReinforcedPlatingDamageHook, false);
        public static ConditionalOnModifyDamage Passive_CloakAndDagger = new ConditionalOnModifyDamage("Cloak And Dagger", AbilityAlignment.Neutral, CloakAndDaggerDamageHook, true);
        public static ConditionOnKill Passive_RIPPER = new ConditionOnKill("RIPPER", AbilityAlignment.Neutral, DominanceProtocolsKillHook);
        /// <summary>
        /// Ability hooks. Chronodrive and Temporal Tuning answer anyone's Time Swell, friend or foe.
        /// </summary>
        public static ConditionalOnAbility Passive_AvoidanceGyros = new ConditionalOnAbility("Avoidance Gyros", AbilityAlignment.Neutral, AvoidanceGyrosHook);
        public static ConditionalOnAbility Passive_MendingManeuvers = new ConditionalOnAbility("Mending Maneuvers", AbilityAlignment.Neutral, MendingManeuverHook);
        public static ConditionalOnAbility Passive_Chronodrive = new ConditionalOnAbility("Chronodrive", AbilityAlignment.Neutral, TimeSwellChronodriveHook, false);
        public static ConditionalOnAbility Passive_TempralTuning = new ConditionalOnAbility("Temporal Tuning", AbilityAlignment.Neutral, TimeSwellTuningHook, false);
        public static ConditionalOnAbility Passive_SwiftSoul = new ConditionalOnAbility("Swift Soul", AbilityAlignment.Neutral, SwiftSoulHook);
        public static ConditionalOnAbility Passive_Salvation = new ConditionalOnAbility("Salvation", AbilityAlignment.Neutral, SalvationHook);
        /// <summary>
        /// All of these apply their buffs on spawn, for the whole life. Black Snake has none: other
        /// code checks for it by ID.
        /// </summary>
        public static ConditionalBuffOnSpawn Passive_FlyingFortress = new ConditionalBuffOnSpawn("Flying Fortress", AbilityAlignment.Neutral, float.MaxValue, BuffManager.E_FlyingFortress);
        public static ConditionalBuffOnSpawn Passive_GlassCannon = new ConditionalBuffOnSpawn("Glass Cannon", AbilityAlignment.Neutral, float.MaxValue, BuffManager.S_GlassCannon);
        public static ConditionalBuffOnSpawn Passive_ShieldAmplifier = new ConditionalBuffOnSpawn("Shield Amplifier", AbilityAlignment.Neutral, float.MaxValue, BuffManager.E_ShieldAmp, BuffManager.S_ShieldAmp);
        public static ConditionalBuffOnSpawn Passive_BlackSnake = new ConditionalBuffOnSpawn("Black Snake", AbilityAlignment.Neutral, float.MaxValue);
        public static ConditionalBuffOnSpawn Passive_Transcendence = new ConditionalBuffOnSpawn("Transcendence", AbilityAlignment.Neutral, float.MaxValue, BuffManager.Gen_Transcendence);
        public static ConditionalBuffOnSpawn Passive_Economizer = new ConditionalBuffOnSpawn("Economizer", AbilityAlignment.Neutral, float.MaxValue, BuffManager.E_Economizer, BuffManager.S_Economizer);
        /// <summary>
        /// Buff hooks: each acts on the debuffs of the listed types applied to the owner by others,
        /// except Entanglement, which acts on those the owner or its pets apply.
        /// </summary>
        public static ConditionalOnBuff Passive_SlipPlating = new ConditionalOnBuff("Slip Plating", AbilityAlignment.Neutral, ScaleBuffDurationSeventyPercent, true, true, true, BuffType.MoveImpare, BuffType.MoveSpeedDown, BuffType.Grapple, BuffType.Adrift);
        public static ConditionalOnBuff Passive_SteadfastThread = new ConditionalOnBuff("Steadfast Thread", AbilityAlignment.Neutral, ScaleBuffDurationThreeQuarters, true, true, true, BuffType.Disable, BuffType.Disarm);
        public static ConditionalOnBuff Passive_ReliableWeaponry = new ConditionalOnBuff("Reliable Weaponry", AbilityAlignment.Neutral, ScaleBuffDurationQuarter, true, true, true, BuffType.Disarm);
        public static ConditionalOnBuff Passive_FallbackShielding = new ConditionalOnBuff("Fallback Shielding", AbilityAlignment.Neutral, FallbackVeerHook, true, true, true, BuffType.Disable, BuffType.Disarm);
        public static ConditionalOnBuff Passive_SecurityShielding = new ConditionalOnBuff("Security Shielding", AbilityAlignment.Neutral, SecurityVeerHook, true, true, true, BuffType.Disable, BuffType.Disarm);
        public static ConditionalOnBuff Passive_Persistence = new ConditionalOnBuff("Persistence", AbilityAlignment.Neutral, RcsVeerHook, true, true, true, BuffType.MoveImpare, BuffType.MoveSpeedDown);
        public static ConditionalOnBuff Passive_Entanglement = new ConditionalOnBuff("Entanglement", AbilityAlignment.Neutral, EntanglementHook, false, true, true, BuffType.MoveImpare, BuffType.MoveSpeedDown, BuffType.Grapple) { ExtendToPets = true };
        public static ConditionalOnModHeal Passive_SelflessSupport = new ConditionalOnModHeal("Selfless Support", AbilityAlignment.Neutral, SelflessSupportReceiveHook, SelflessSupportDealHook, true, null, IsNotSameOrOwned);
        public static ConditionalOnModHeal Passive_MendingPerlite = new ConditionalOnModHeal("Mending Perlite", AbilityAlignment.Neutral, MendingPerliteHealHook);
        public static ConditionalOnBeaconRemove Passive_MendingBeacons = new ConditionalOnBeaconRemove("Mending Beacons", AbilityAlignment.Neutral, MendingBeaconRemovedHook);
        public static ConditionalOnBeaconAdd Passive_CorrosiveBeacons = new ConditionalOnBeaconAdd("Corrosive Beacons", AbilityAlignment.Neutral, CorrosiveBeaconHitHook);
        public static ConditionalHoT Passive_MendingDrive = new ConditionalHoT("Mending Drive", 0, 15, NotAfterburningRatio);
        public static OnDecoyPassive Passive_Healograms = new OnDecoyPassive("Healograms", AbilityAlignment.Neutral, ShrapnelCoverDecoyHook);
        
        #endregion

        #region Rostrum Abilities
        public static ChargingAbility R_PositiveParticle = new RostrumPositiveCharge();
        public static ChargingAbility R_NegativeParticle = new RostrumNegativeCharge();
        public static ChargingAbility R_NeutralParticle = new RostrumNeutralCharge();
        public static RostrumGrowthBeam R_GrowthBeam = new RostrumGrowthBeam();
        public static RostrumAntiMatterLaser R_AntiMatterLaser = new RostrumAntiMatterLaser();
        public static RostrumTimeParticleDeathBurst R_TimeParticleDeathBurst = new RostrumTimeParticleDeathBurst();
        public static RostrumDarkEnergyFlick R_DarkEnergyFlick = new RostrumDarkEnergyFlick();
        public static RostrumDarkEnergyStop R_DarkEnergyStop = new RostrumDarkEnergyStop();
        public static RostrumTFreezeBeam R_TFreezeBeam = new RostrumTFreezeBeam();
        public static RostrumTFreezeNova R_TFreezeNova = new RostrumTFreezeNova();
        public static ChargingAbility R_ParticleLauncher = new RostrumParticleLauncher();
        public static RostrumParticleLaunchLine R_ParticleLaunchLine = new RostrumParticleLaunchLine();
        public static RostrumParticleSplit R_ParticleSplit = new RostrumParticleSplit();
        public static RostrumPixelCannon R_PixelCannon = new RostrumPixelCannon();
        public static RostrumLightToggle R_LightsOn = new RostrumLightToggle();
        public static RostrumParticleDisperse R_ParticleDisperse = new RostrumParticleDisperse();
        #endregion

        #region Race Abilities
        /// <summary>
        /// The speed power-up is built with PowerUpType.Spreader. The names are kept as they stand.
        /// </summary>
        public static RacePowerUp Race_SpeedPowerUp = new RacePowerUp(RacePowerUp.PowerUpType.Spreader);
        public static RacePowerUp Race_WeaponsPowerUp = new RacePowerUp(RacePowerUp.PowerUpType.Weapons);
        public static RacePowerUp Race_RepairPowerUp = new RacePowerUp(RacePowerUp.PowerUpType.Repair);
        /// <summary>
        /// Same power-up type as Race_RepairPowerUp, with an extra argument of 4.
        /// </summary>
        public static RacePowerUp GarageRepair = new RacePowerUp(RacePowerUp.PowerUpType.Repair, 4);
        #endregion

        public static TrenchExplosion Trench_Explosion = new TrenchExplosion();
   
                            
        #region MegaNodeAbilities
        public static DeathExplosion MN_BarrelDeath = new DeathExplosion();
        public static DeathExplosion MN_RocketOnARopeDeath = new DeathExplosion();
        /// <summary>
        /// Uses the parameterless FireBeamEmitter constructor, like P_XBeamEmitter, but is a
        /// separate instance.
        /// </summary>
        public static FireBeamEmitter MN_SLOD = new FireBeamEmitter();
        public static DeployedEntityBuff MN_SO_DeployAgroThrusters = new DeployedEntityBuff();
        public static DecoyProjector MN_DecoyProjector = new DecoyProjector();
        
        public static AttachAtmosphere MN_AttachAtmosphere = new AttachAtmosphere();
        /// <summary>
        /// Passes a Type, not an instance; AttachField receives typeof(BaseHull.TrailingSmoke).
        /// </summary>
        public static AttachField MN_AttachSmoke = new AttachField(typeof(BaseHull.TrailingSmoke));
        
        public static FirePoisonCoffin MN_PoisonCoffin = new FirePoisonCoffin();
        public static FireCoffinNova MN_FireCoffinNova = new FireCoffinNova();
        public static DeployTemplate MN_DeployAux1 = new DeployAux1();
        public static DeployTemplate MN_DeployAux2 = new DeployAux2();
        public static DeployTemplate MN_DeployAux3 = new DeployAux3();
        public static DeployTemplate MN_DeployAux4 = new DeployAux4();
        public static Fireworks MN_Fireworks = new Fireworks();
        #endregion
        #region Rainbow Oasis abilities

        public static FireRainbowGun Rainbow_Gun = new FireRainbowGun();
        public static FireRainbowVolley Rainbow_Volley = new FireRainbowVolley();
        public static FireSageBlossom Rainbow_Blossom = new FireSageBlossom();
        public static RainbowCharge Rainbow_Charge = new RainbowCharge();
        public static RainbowStrike Rainbow_Strike = new RainbowStrike();

        #endregion
        #region BEVO Hub
        public static ChargingAbility MN_BEVOCharge = new BEVOCharge();
        public static StealthPulse MN_StealthPulse = new StealthPulse();
        #endregion
        #region Canyon Base
        public static ChargingAbility MN_BebopNonPen = new BebopNonPen();
        public static ChargingAbility MN_TowerLaser = new TowerLaser();    
        #endregion
        #region Missle Room Base
        /// <summary>
        /// Integer division, so the range passed in is exactly 875.
        /// </summary>
        public static FireMissleSalvo MN_MissleSalvoHalfRange = new FireMissleSalvo(1750 / 2);
        #endregion
        #endregion
    }
}
