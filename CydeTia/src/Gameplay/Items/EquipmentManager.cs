using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items.Equip.Specialized;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Items.Enums;
using CydeTia.Util;
using Microsoft.Xna.Framework;
#if RingRunnerPLUS
using RingRunnerPlusLib.Commerce.Store;
using RingRunnerPlusLib.Commerce.Unlocks;
using RingRunnerPlusLib;
#endif
using Microsoft.Xna.Framework.Audio;

namespace CydeTia.Gameplay.Items
{
    /// <summary>
    /// The manager class for all <see cref="Equip"/> equipment and data.
    /// </summary>
    public static partial class EquipmentManager
    {
        /// <summary>
        /// The unlock data file name
        /// </summary>
        private const string UnlockDataFileName = "equipUnlockData";
        private const int VeterancyCost = 50000;
        private const int SageAbilityCost = 50000;
        private const int SagePassiveCost = 50000;
        public const string SpaceBrakeSoundName = "spaceBrake";
        public const string SpaceBrakeSoundInName = "spaceBrake";
        /// <summary>
        /// Equipment IDs by type and rank.
        /// Used for sorting Equip in <see cref="EquipInventory"/> classes, such as <see cref="PlayerShip"/>s
        /// </summary>
        public static Dictionary<EquipType, Dictionary<Enums.EquipRank, List<ushort>>> EquipmentIDsByTypeAndRank;

        /// <summary>
        /// Equipment IDs by type, rank, and size.
        /// Used for sorting Equip in <see cref="EquipInventory"/> classes, such as <see cref="PlayerShip"/>s
        /// </summary>
        public static Dictionary<EquipType, Dictionary<Enums.EquipRank, Dictionary<byte, List<ushort>>>> EquipmentIDsByTypeRankAndSize;

        /// <summary>
        /// The stat cost per stat point by <see cref="StatType"/> and
        /// <see cref="SubStatType"/>.
        /// </summary>
        public static Dictionary<StatType, Dictionary<SubStatType, float>> StatCosts;

        /// <summary>
        /// The stat per capacity by <see cref="StatType"/> and <see cref="SubStatType"/>
        /// </summary>
        public static Dictionary<StatType, Dictionary<SubStatType, float>> StatPerCapacity;

        /// <summary>
        /// The stat absolute maximums by <see cref="StatType"/> and
        /// <see cref="SubStatType"/>.
        /// </summary>
        public static Dictionary<StatType, Dictionary<SubStatType, float>> StatAbsoluteMaximums;

        /// <summary>
        /// The stat <see cref="EquipType.Undefined"/> equip maximums.
        /// </summary>
        public static Dictionary<StatType, Dictionary<SubStatType, float>> StatEquipMaximums;


        /// <summary>
        /// The stat absolute minimums by <see cref="StatType"/> and
        /// <see cref="SubStatType"/>.
        /// </summary>
        public static Dictionary<StatType, Dictionary<SubStatType, float>> StatAbsoluteMinimums;

        public static Dictionary<StatType, Dictionary<SubStatType, float>> StatEquipMinimums;

        public static Dictionary<EquipType, String> EquipTypePrefixes;

        public static Dictionary<Enums.EquipRank, String> EquipRankPrefixes;

        #region Equipment

        /// <summary>
        /// Gets the Basic engine. 
        /// </summary>
        /// <value>The Basic engine.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.Engine E_BasicEngine;

        /// <summary>
        /// Gets the Spitfire engine.
        /// </summary>
        /// <value>The Spitfire engine.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.Engine E_SpitfireEngine;
        
        /// <summary>
        /// Gets the Advanced engine.
        /// </summary>
        /// <value>The Advanced engine.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.Engine E_AdvancedEngine;

        /// <summary>
        /// Gets the Ion engine.
        /// </summary>
        /// <value>The Ion engine.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.Engine E_IonEngine;
        
        /// <summary>
        /// Gets the Vector engine.
        /// </summary>
        /// <value>The Vector engine.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.Engine E_VectorEngine;
        
        /// <summary>
        /// Gets the Hades engine.
        /// </summary>
        /// <value>The Hades engine.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.Engine E_HadesEngine;

        /// <summary>
        /// Gets the Twin Ion engine.
        /// </summary>
        /// <value>The Twin Ion engine.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.Engine E_TwinIonEngine;
        
        /// <summary>
        /// Gets the M attached engine.
        /// </summary>
        /// <value>The Mass Produced attached mass engine.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.Engine E_M_AttachedEngine;
        /// <summary>
        /// Gets the cooling module.
        /// </summary>
        /// <value>The cooling module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment E_CoolingModule;
        /// <summary>
        /// Gets the efficiency module.
        /// </summary>
        /// <value>The efficiency module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment E_EfficiencyModule;
        /// <summary>
        /// Gets the gyroscope module.
        /// </summary>
        /// <value>The rotation module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment E_RotationModule;

        public static Equipment E_RotationRouterModule;
        /// <summary>
        /// Gets the speed module.
        /// </summary>
        /// <value>The speed module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment E_SpeedModule;
        /// <summary>
        /// Gets the thrust module.
        /// </summary>
        /// <value>The thrust module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment E_ThrustModule;

        public static Equipment E_ThermalThrustModule;

        public static Equipment E_ChargedThrustModule;
        /// <summary>
        /// Gets the Basic auxiliary drive.
        /// </summary>
        /// <value>The Basic auxiliary drive.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.AuxiliaryDrive Aux_BasicDrive;
        /// <summary>
        /// Gets the Inertial Stablizer auxiliary drive.
        /// </summary>
        /// <value>The Inertial Stabilized auxiliary drive.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.AuxiliaryDrive Aux_InertialStablizer;
        /// <summary>
        /// Gets the Plasma Thruster auxiliary drive.
        /// </summary>
        /// <value>The Plasma Thruster auxiliary drive.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.AuxiliaryDrive Aux_PlasmaThruster;

        public static AuxiliaryDrive Aux_PersistentDrive;

        public static AuxiliaryDrive Aux_FalconDrive;

        public static AuxiliaryDrive Aux_MendingDrive;

        public static AuxiliaryDrive Aux_MN_BasicDriveNoSBGraphic;
        /// <summary>
        /// Gets the Aux thrust module.
        /// </summary>
        /// <value>The Aux thrust module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment Aux_ThrustModule;

        public static Equipment Aux_ThermalThrustModule;

        public static Equipment Aux_ChargedThrustModule;

        public static Equipment Aux_Overthruster;

        public static Equipment Aux_AfterburnerCoolingModule;

        public static Equipment Aux_EffeciencyModule;

        public static Equipment Aux_Chronodrive;

        public static Equipment Aux_InertialDampenerOptimizer;

        public static Equipment Aux_ThermalDampener;

        public static Equipment Aux_AllStopSystem;

        /// <summary>
        /// Gets the Basic power hub.
        /// </summary>
        /// <value>The Basic power hub.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.PowerHub PH_BasicHub;

        public static PowerHub PH_LongCycleHub;

        public static PowerHub PH_ShortCycleHub;

        public static PowerHub PH_AdvancedHub;

        public static PowerHub PH_TwinCycleHub;

        public static PowerHub PH_BufferedHub;

        public static PowerHub PH_VolatileHub;

        public static PowerHub PH_UberHub;
        /// <summary>
        /// Gets the PH_ energy max module.
        /// </summary>
        /// <value>The PH_ energy max module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment PH_EnergyMaxModule;
        /// <summary>
        /// Gets the PH_ energy regen module.
        /// </summary>
        /// <value>The PH_ energy regen module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment PH_EnergyRegenModule;

        public static Equipment PH_ThermalEnergyRegenModule;
        /// <summary>
        /// Gets the PH_ reload speed module.
        /// </summary>
        /// <value>The PH_ reload speed module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment PH_ReloadSpeedModule;

        public static Equipment PH_OverclockedReloadModule;

        public static Equipment PH_OvercapacityModule;

        public static Equipment PH_OverchargeConverter;

        /// <summary>
        /// Gets the Basic shield.
        /// </summary>
        /// <value>The Basic shield.</value>
        public static CydeTia.Gameplay.Items.Equip.Specialized.Shield S_Shield;
        public static Shield S_RigidShield;

        public static Shield S_ElasticShield;

        public static Shield S_MediumShield;

        public static Shield S_TurtleShield;

        public static Shield S_FlexShield;

        public static Shield S_ShellShield;

        public static Shield S_HeavyShield;

        public static Shield S_M_TurretShieldWeak;

        public static Shield S_M_ShieldGenerator;
        public static Shield S_M_SuperShieldGenerator10;
        public static Shield S_M_SuperShieldGenerator7;
        public static Shield S_M_SuperShieldGenerator4;
        public static Shield S_M_SuperShieldGenerator2;

        public static Equipment S_M_CarrierModule;

        public static Shield S_M_HeavyShield;
        /// <summary>
        /// Gets the shield max module.
        /// </summary>
        /// <value>The shield max module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment S_MaxModule;
        /// <summary>
        /// Gets the shield regen module.
        /// </summary>
        /// <value>The shield regen module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment S_RegenModule;

        public static Equipment S_ChargedRegenModule;

        public static Equipment S_ThermalRegenModule;

        public static Equipment S_SteadfastShielding;
        /// <summary>
        /// Gets the Basic heat sink.
        /// </summary>
        /// <value>The Basic heat sink.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment HS_BasicHeatSink;

        public static Equipment HS_DualCoilHeatSink;

        public static Equipment HS_AdvancedHeatSink;

        public static Equipment HS_HyperVentilatedHeatSink;

        public static Equipment HS_PlasmaCoilHeatSink;

        public static Equipment HS_OmniCoilHeatSink;

        public static Equipment HS_AssassinHeatSink;
        /// <summary>
        /// Gets the cooling module.
        /// </summary>
        /// <value>The cooling module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment HS_CoolingModule;
        /// <summary>
        /// Gets the heat sink charged cooling module.
        /// </summary>
        /// <value>The heat sink charged cooling module.</value>
        public static CydeTia.Gameplay.Items.Equip.Equipment HS_ChargedCoolingModule;

        public static Equipment HS_MaxModule;

        public static Equipment HS_OverheatCapacityModule;

        public static Equipment HS_OverheatRecoveryModule;

        public static Equipment HS_CatalyticCoolant;

        #region Utility

        public static Equipment U_MaintenanceSystem;

        public static Equipment U_StationaryCloakingDevice;

        public static Equipment U_AuxiliaryHeatCoil;

        public static Equipment U_AuxiliaryCoolant;

        public static Equipment U_AuxiliaryEnergyTank;

        public static Equipment U_AuxiliaryGenerator;

        public static Equipment U_BalancingGyro;

        public static Equipment U_SteadfastDeployableCores;

        public static Equipment U_NanoRepairBots;

        public static Equipment U_ArmorPlating;

        public static Equipment U_HeavyArmorPlating;

        public static Equipment U_StealthScanner;

        public static Equipment U_Restocker;

        public static Equipment U_Ventilator;

        public static Equipment U_MirroredPlating;

        public static Equipment U_AntiMinePlating;

        public static Equipment U_AvoidancePlating;

        public static Equipment U_AntiProjectilePlating;

        public static Equipment U_HeatDeflectPlating;

        public static Equipment U_MeleePlating;

        public static Equipment U_CollisionPlating;

        public static Equipment U_DeployableAvoidancePlating;

        public static Equipment U_GroundedPlating;

        #endregion

        #region Core

        public static Equipment W_TriShotCannon;

        public static Equipment W_GatlingLaserCannon;

        public static Equipment W_Shotgun;

        public static Equipment W_LongbowMissles;

        public static Equipment W_HeatSeekerMissles;

        public static Equipment W_NX180Missles;

        public static Equipment W_GrenadeLauncher;

        public static Equipment W_AnathemosRelic;

        public static Equipment W_PhotonTorpedoes;

        public static Equipment W_CentriaMines;

        public static Equipment W_EmpoweredWarheads;

        public static Equipment W_DampeningWarheads;

        public static Equipment W_ThermalWarheads;

        public static Equipment W_DampeningMineCores;

        public static Equipment W_ThermalMineCores;

        public static Equipment W_EmpoweredMineCores;

        public static Equipment W_SappingWarheads;

        public static Equipment W_SappingMineCores;

        public static Equipment W_ChargedWarheads;

        public static Equipment W_ChargedMineCores;

        public static Equipment W_HarvestMineCores;

        public static Equipment W_RapidRockets;

        public static Equipment W_GeminiMineCores;

        public static Equipment W_GeminiWarheads;

        public static Equipment W_DisruptingWeaponry;

        public static Equipment W_LaserAmp;

        public static Equipment W_MeleeAmp;

        public static Equipment W_AEAmp;

        public static Equipment W_DamageAmp;

        public static Equipment W_MinorQuicken;

        public static Equipment W_QuickenDeployables;

        public static Equipment W_EmergencyPayload;

        public static Equipment W_MercurialMineCores;

        public static Equipment W_GeminiStrikes;

        public static Equipment W_InsulatedPlating;

        public static Equipment W_ResistivePlating;

        public static Equipment W_SpareEnergyTank;

        public static Equipment W_SpareEnergyGenerator;

        public static Equipment W_SpareHeatCoil;

        public static Equipment W_SpareCoolantTank;

        public static Equipment W_ShieldStabilizer;

        public static Equipment W_ShieldBattery;

        public static Equipment W_EnergyBuffer;

        public static Equipment W_HeatBuffer;

        public static Equipment W_M_InfiniteLongbows;

        #endregion

        #region Advanced

        public static Equipment AD_AdvancedManueverDrive;

        public static Equipment AD_DirectionalBlinkDrive;

        public static Equipment AD_DirectionalThrusters;

        public static Equipment AD_PowerRouter;

        public static Equipment AD_BlinkDrive;

        public static Equipment AD_ZeroStopDrive;

        public static Equipment AD_DeathBlossomDevice;

        public static Equipment AD_StarDuster;

        public static Equipment AD_EfficientManuevers;

        public static Equipment AD_DeadlyManueverDevice;

        public static Equipment AD_AvoidanceGyros;

        public static Equipment AD_StellarWindFunnels;

        public static Equipment AD_EscapeThrusters;

        public static Equipment AD_RapidGyros;

        public static Equipment AHS_HeatShift;

        public static Equipment AHS_FocusedHeatExhaustDevice;

        public static Equipment AHS_PlasmaExhaustDevice;

        public static Equipment AHS_HeatCanisters;

        public static Equipment AHS_Combuster;

        public static Equipment AHS_HeatWaveExhaustDevice;

        public static Equipment AHS_VentilationSystem;

        public static Equipment AHS_ThermalShieldCore;

        public static Equipment AHS_HeatFlash;

        public static Equipment AHS_WeaponizedExhaustPorts;

        public static Equipment AHS_ThermalConductor;

        public static Equipment FC_HeatLaserCannon;

        public static Equipment FC_MercurialBeamCannon;

        public static Equipment FC_BebopBeamCannon;

        public static Equipment FC_SappingBeamCannon;

        public static Equipment FC_OverchargeBeamCannon;

        public static Equipment FC_RailGun;

        public static Equipment FC_SplitBeamCannon;

        public static Equipment FC_PulseCannon;

        public static Equipment FC_BeamAmplifier;
        public static Equipment FC_EfficientCannon;
        public static Equipment FC_QuickCannon;
        public static Equipment FC_MobileCannon;
        public static Equipment FC_FocusingCrystal;

        public static Equipment MR_HeavySaw;
        public static Equipment MR_MiningLaser;

        public static Equipment MR_ArcCutter;

        public static Equipment MR_PlasmaDiscCutter;

        public static Equipment MR_PlasmaTorch;

        public static Equipment MR_Drill;

        public static Equipment MR_ResonantLash;

        public static Equipment MR_GammaHammer;

        public static Equipment MR_ShieldBash;

        public static Equipment MR_GrapplePitons;

        public static Equipment MR_SiphonRig;

        public static Equipment MR_DampeningPitons;

        public static Equipment MR_PiercingPitons;

        public static Equipment MR_MeleePlating;

        public static Equipment MR_QuickRig;

        public static Equipment MR_OptimizedRig;

        public static Equipment GP_GrappleTetherSystem;

        public static Equipment GP_ElectricFlail;

        public static Equipment GP_MagneticBoomerang;

        public static Equipment GP_EnergyHookSystem;

        public static Equipment GP_EnergyChainSystem;

        public static Equipment GP_RepelTetherSystem;

        public static Equipment GP_CargoLoader;

        public static Equipment GP_MassGrapple;

        public static Equipment GP_ScrapnelGun;

        public static Equipment GP_EnergyHarvester;

        public static Equipment GP_MagneticAttractor;

        public static Equipment GP_ProximityPlating;

        public static Equipment KD_JoustDrive;

        public static Equipment KD_FlickFlail;

        public static Equipment KD_PounceDrive;

        public static Equipment KD_VaultFlail;

        public static Equipment KD_TeleorbCannon;

        public static Equipment KD_GhostJoust;

        public static Equipment KD_EngineRouter;

        public static Equipment KD_XDrive;

        public static Equipment KD_PhotonBat;

        public static Equipment KD_AdvancedAntiMinePlating;

        public static Equipment KD_PersistentDampeningDevice;

        public static Equipment KD_KineticHarvester;

        public static Equipment KD_ZealShielding;

        public static Equipment KD_MendingManeuvers;

        public static Equipment KD_AgileShields;

        #endregion

        #region Power
        public static Equipment CD_PulseGenerator;

        public static Equipment CD_ImpulseWaveGenerator;

        public static Equipment CD_ArcingEnergySystem;

        public static Equipment CD_SparkingCollider;

        public static Equipment CD_SuperSineCollider;

        public static Equipment CD_SpiralCollider;

        public static Equipment CD_ConvergingCollider;

        public static Equipment CD_BlossomCollider;

        public static Equipment CD_EMPDevice;

        public static Equipment CD_ArcingReactor;

        public static Equipment CD_EnergyShield;

        public static Equipment CD_AbsorbantShield;

        public static Equipment CD_OverkillConverter;

        public static Equipment CD_UnstableBarrier;

        public static Equipment CD_ThermalCircuits;

        public static Equipment ME_DirectionalRepulse;

        public static Equipment ME_GravityFieldEmitter;

        public static Equipment ME_RepulseFieldEmitter;

        public static Equipment ME_RepulseWaveDevice;

        public static Equipment ME_PlasmaWave;

        public static Equipment ME_EnergeticBurstDevice;

        public static Equipment ME_PlasmaOrbLauncher;

        public static Equipment ME_DampeningRing;

        public static Equipment ME_NewtonianWaveGenerator;

        public static Equipment ME_StaticDischarge;

        public static Equipment ME_DarkMatterOrbLauncher;

        public static Equipment ME_TractorBeam;

        public static Equipment ME_GravectorBeam;

        public static Equipment ME_PersistentRepulsionDevice;

        public static Equipment ME_ImplosiveCore;

        public static Equipment ME_ViolentImpulses;

        public static Equipment ME_RapidImpulses;

        
        /// <summary>
        /// Gets a gate generator module.
        /// </summary>
        /// <value>A gate generator module.</value>
        public static Equipment DA_Telepotentiator;

        /// <summary>
        /// Gets the star portal module.
        /// </summary>
        /// <value>The star portal module.</value>
        public static Equipment DA_StarPortal;

        /// <summary>
        /// Gets the comet portal module.
        /// </summary>
        /// <value>The comet portal module.</value>
        public static Equipment DA_CometPortal;

        /// <summary>
        /// Gets a rift generator module.
        /// </summary>
        /// <value>A rift generator module.</value>
        public static Equipment DA_TimeFractureGenerator;

        /// <summary>
        /// Gets a stream convergence module.
        /// </summary>
        /// <value>A stream convergence module.</value>
        public static Equipment DA_ConcurrentStreamConvergenceSystem;

        /// <summary>
        /// Gets the recall portal module.
        /// </summary>
        /// <value>The recall portal module.</value>
        public static Equipment DA_RecallPortal;

        /// <summary>
        /// Gets a tactical relay module.
        /// </summary>
        /// <value>A tactical relay module.</value>
        public static Equipment DA_DeployedEntityDisplacementSystem;

        public static Equipment DA_CapturePortalDevice;

        public static Equipment DA_GrowthRay;

        public static Equipment DA_DistantIgnitionDevice;
        public static Equipment DA_GravChaff;

        public static Equipment DA_CoreIgnitionDevice;

        public static Equipment DA_CriticalTimeLoopDevice;

        public static Equipment DA_DEAD;

        public static Equipment DA_DICE;
        #endregion

        #region Cloak
        public static Equipment C_DisruptorCone;

        public static Equipment C_StealthBomberSignal;

        public static Equipment C_StealthModule;

        public static Equipment C_VanishModule;

        public static Equipment C_BlackNeedles;

        public static Equipment C_StealthMines;

        public static Equipment C_ASPRockets;

        public static Equipment C_StealthBomb;

        public static Equipment C_StealthFieldGenerator;

        public static Equipment C_StealthSentinels;

        public static Equipment C_ASPTurrets;

        public static Equipment C_CloakingDevice;
        
        public static Equipment C_AdvancedAvoidancePlating;

        public static Equipment C_PeriliumSweepers;

        public static Equipment C_PeriliumPhasePlating;

        public static Equipment C_Opportunizer;

        public static Equipment C_RIPPER;

        public static Equipment C_ShieldScrambler;
        public static Equipment C_CloakAndDagger;

        public static Equipment C_MN_ASPRockets;

        public static Equipment SS_DecoyFeintDevice;

        public static Equipment SS_RadialDecoyProjector;

        public static Equipment SS_PhysicalDecoyLauncher;

        public static Equipment SS_TacticalTelportationDevice;

        public static Equipment SS_TacticalTeleportationFeintDevice;

        public static Equipment SS_ExplosiveDecoy;

        public static Equipment SS_HoloportationDevice;

        public static Equipment SS_RedirectBeam;

        public static Equipment SS_FragilityFieldEmitter;

        public static Equipment SS_DetonateDecoyRelay;

        public static Equipment SS_NanoClusterRockets;

        public static Equipment SS_MirroredDecoyProjector;

        public static Equipment SS_DecoyProjector;

        public static Equipment SS_FeignDeathDevice;

        public static Equipment SS_ReflectedDecoyProjector;

        public static Equipment SS_DisablingMineCores;

        public static Equipment SS_DeceptiveWarheads;

        public static Equipment SS_PredatorSystem;
        
        #endregion

        #region Gamma

        public static Equipment GA_SmartGatling;

        public static Equipment GAB_GeminiLaserCannon;

        public static Equipment GAB_GeminiLash;

        public static Equipment GAB_GeminiTrail;

        public static Equipment GAC_MatterDisplacementSystem;

        public static Equipment GAC_DampeningLaserArray;

        public static Equipment GAC_BeaconDetonationSystem;

        public static Equipment GAC_ShieldDisableSignalArray;

        public static Equipment GAC_GravityFieldSystem;

        public static Equipment GAC_DisableSignalArray;

        public static Equipment GAC_DisarmSignalArray;

        public static Equipment GAC_HeatSinkDisableSignalArray;

        public static Equipment GAC_ShieldSiphoningSystem;

        public static Equipment GAC_GrappleChainSystem;

        public static Equipment GAC_SmartRockets;

        public static Equipment GAC_GeminiSeekerSalvos;

        public static Equipment GAC_FractionalCannon;

        public static Equipment GAP_DeadlyBeacons;

        public static Equipment GAP_MigratingBeacons;

        public static Equipment GAP_PiercingBeacons;

        public static Equipment GAP_RecycleBeacons;
        #endregion

        #region Alpha

        public static Equipment AW_ATS;

        public static Equipment AW_SwarmerSalvos;

        public static Equipment AW_MissleSalvos;

        public static Equipment AW_WebRockets;

        public static Equipment AW_TriBeamShot;

        public static Equipment AW_HeavyGatlingLaserCannon;

        public static Equipment AW_HeavyShotgun;

        public static Equipment AW_ClusterBombLauncher;

        public static Equipment AW_TheRocket;

        public static Equipment AW_CruiserStrikeSignal;

        public static Equipment AW_HeavyDualCannon;

        public static Equipment AW_PhotonSalvo;

        public static Equipment AW_NX180360;

        public static Equipment AW_EchoTurrets;

        public static Equipment AW_TimeBomb;

        public static Equipment AW_GhostRocket;

        public static Equipment AW_TacticalWeaponsBooster;

        public static Equipment AW_PayloadEjectionSystem;

        public static Equipment AW_AdvancedDampeningWarheads;

        public static Equipment AW_AdvancedThermalWarheads;

        public static Equipment AW_AdvancedSappingWarheads;

        public static Equipment AW_AdvancedChargedWarheads;

        public static Equipment AW_AdvancedDamageAmp;

        public static Equipment AW_AdvancedLaserAmp;

        public static Equipment AW_AdvancedAEAmp;

        public static Equipment AW_HostileQuicken;

        public static Equipment AW_OptimizedWeaponry;



        public static Equipment AW_SiphoningWarheads;

        public static Equipment AW_SiphoningMineCores;
        #endregion

        #region Omega

        public static Equipment HW_MineLayer;

        public static Equipment HW_SentinelMines;

        public static Equipment HW_RemoteMines;

        public static Equipment HW_PounceMines;

        public static Equipment HW_XBeamEmitters;

        public static Equipment HW_EnergyBarrierEmitters;

        public static Equipment HW_TetherBuoy;

        public static Equipment HW_LaserSnapBuoy;

        public static Equipment HW_ShieldGenerator;

        public static Equipment HW_LongbowTurret;

        public static Equipment HW_MercurialBeamTurret;

        public static Equipment HW_TriShotTurret;

        public static Equipment HW_GatlingTurret;

        public static Equipment HW_ScannerBuoy;

        public static Equipment HW_HealBuoy;

        public static Equipment HW_SnareBuoy;

        public static Equipment HW_RocketOnARope;

        public static Equipment HW_AuxiliaryShielding;

        public static Equipment HW_AdvancedThermalMineCores;

        public static Equipment HW_AdvancedSappingMineCores;

        public static Equipment HW_AdvancedChargedMineCores;

        public static Equipment HW_SHARE;

        public static Equipment HW_AgileDeployment;

        public static Equipment HW_BattleHardenedDeployables;

        public static Equipment HW_DeployableAuxThrusters;

        public static Equipment HW_MendingPayloads;



        public static Equipment T_HomingMissleTurret;

        public static Equipment T_TriMineLauncher;

        public static Equipment T_ShieldShiftingDevice;

        public static Equipment T_PIN;

        public static Equipment T_AntiProjectileLaserTurret;

        public static Equipment T_BackFireCannon;

        public static Equipment T_FrictionBeamCannon;

        public static Equipment T_IlliadMissleLauncher;

        public static Equipment T_MaintenanceBeamDevice;

        public static Equipment T_FortifyStructureDevice;

        public static Equipment T_DeployedEntityGatheringSystem;

        public static Equipment T_RetaliationLaserSystem;

        public static Equipment T_ContraNova;

        public static Equipment T_SalvageDevice;

        public static Equipment T_ActiveLaserDefenseSystem;

        public static Equipment T_ReplaySalvo;

        public static Equipment T_ReactiveShield;



        public static Equipment Cor_TimeMacro;

        public static Equipment Cor_SurgeMacro;

        public static Equipment Cor_ShieldMacro;

        public static Equipment Cor_MartyrMacro;

        public static Equipment Cor_BreakMacro;

        public static Equipment Cor_SightMacro;

        public static Equipment Cor_WaveMacro;

        public static Equipment Cor_NovaMacro;

        public static Equipment Cor_TranslocateMacro;

        public static Equipment Cor_SteadfastThread;

        public static Equipment Cor_Amplifier;

        public static Equipment Cor_BlackSnake;

        public static Equipment Cor_StubbornThread;

        public static Equipment Cor_SwiftSoul;

        public static Equipment Cor_Salvation;

        public static Equipment Cor_Transcendency;

        public static Equipment AV_Fortifications;

        public static Equipment AV_FlyingFortress;

        public static Equipment AV_SelflessSupportSystems;

        public static Equipment AV_SecurityShielding;

        public static Equipment AV_SupportSystems;

        public static Equipment AV_Solitaire;

        public static Equipment AV_AdvancedScanner;

        public static Equipment AV_Mothership;

        public static Equipment AV_Entanglement;

        public static Equipment CV_ChargedCasterCore;

        public static Equipment CV_Continuity;

        public static Equipment CV_BouncePlating;

        public static Equipment CV_Battery;

        public static Equipment CV_TempralTuning;

        public static Equipment CV_Ultimamp;

        public static Equipment CV_GlassCannon;

        public static Equipment CV_Ohmwrecker;

        public static Equipment CV_AdditionModule;

        public static Equipment CV_DivisionModule;

        public static Equipment CV_SubtractionModule;

        public static Equipment CV_MultiplicationModule;

        public static Equipment GV_ResonantSaw;

        public static Equipment GV_XPlating;

        public static Equipment GV_ReliableWeaponry;

        public static Equipment GV_FallbackShielding;

        public static Equipment GV_Guardian;

        public static Equipment GV_ReinforcedPlating;

        public static Equipment GV_ShieldAmplifier;

        public static Equipment GV_CorrosiveStrikes;

        public static Equipment GV_ImpulseControl;

        public static Equipment FV_TopGun;

        public static Equipment FV_SlipPlating;

        public static Equipment FV_FrictiveShield;

        public static Equipment FV_CrashPlating;

        public static Equipment FV_Firebrand;

        public static Equipment FV_HeatBleed;

        public static Equipment FV_HawkDrive;

        public static Equipment FV_StellarShielding;

        public static Equipment FV_Economizer;

        public static Equipment RV_Shroud;

        public static Equipment RV_MendingPerlite;

        public static Equipment RV_MendingBeacons;

        public static Equipment RV_PhasedPerlite;

        public static Equipment RV_AdvancedStealthModule;

        public static Equipment RV_AuxProjectors;

        public static Equipment RV_PrismPlating;

        public static Equipment RV_CorrosiveBeacons;

        public static Equipment RV_Healograms;

        public static Equipment RV_InsulatedPerlite;

        public static Equipment R_PositiveParticleLauncher;

        public static Equipment R_NegativeParticleLauncher;

        public static Equipment R_NeutralParticleLauncher;

        public static Equipment R_GrowthBeam;

        public static Equipment R_AntimatterLaser;

        public static Equipment R_TimeDeathBurst;

        public static Equipment R_DarkEnergyFlick;

        public static Equipment R_DarkEnergyStop;

        public static Equipment R_TFreezeBeam;

        public static Equipment R_TFreezeNova;

        public static Equipment R_ParticleLauncher;

        public static Equipment R_ParticleLaunchLine;

        public static Equipment R_ParticleSplit;

        public static Equipment R_PixelCannon;

        public static Equipment R_LightSwitch;

        #endregion

        #region Racing

        /// <summary>
        /// Gets the race speed power up.
        /// </summary>
        /// <value>The race speed power up.</value>
        public static Equipment Race_SpeedPowerUp;

        /// <summary>
        /// Gets the race weapons power up.
        /// </summary>
        /// <value>The race weapons power up.</value>
        public static Equipment Race_WeaponsPowerUp;

        /// <summary>
        /// Gets the race repair power up.
        /// </summary>
        /// <value>The race repair power up.</value>
        public static Equipment Race_RepairPowerUp;

        /// <summary>
        /// Gets the garage power up.
        /// </summary>
        /// <value>The garage power up.</value>
        public static Equipment GaragePowerUp;
        #endregion

        #region MN/Boss

        public static Equipment MN_PowerHubWithoutReload;

        public static Equipment MN_AdvancedPowerHubWithoutReload;

        public static Equipment MN_EnergyMax5;

        public static Equipment MN_EnergyRegen5;

        public static Equipment MN_EnergyOverMax2;

        public static Equipment MN_ManueverabilityNerfVeryLight;

        public static Equipment MN_ManueverabilityNerfLight;

        public static Equipment MN_ManueverabilityNerfMedium;

        public static Equipment MN_HeatMax5;

        public static Equipment MN_HeatRegen5;

        public static Equipment MN_ShieldMax5;

        public static Equipment MN_ShieldRegen5;

        public static Equipment MN_ScannerRelay;

        public static Equipment MN_DroneBay;

        public static Equipment MN_BaseHubRepulse;

        public static Equipment MN_BaseHubResupply;

        public static Equipment MN_RepulsorCone;

        public static Equipment MN_LaserDefenseStaticDischarge;

        public static Equipment MN_Scale1;

        public static Equipment MN_TrenchExplosion;

        public static Equipment MN_TrenchDualCannon;

        public static Equipment MN_BarrelDeath;

        public static Equipment MN_RocketOnARopeDeath;

        public static Equipment MN_SO_AgroThrusters;

        public static Equipment MN_ScannerBuoyCone;

        public static Equipment MN_DecoyProjectorAbility;

        public static Equipment MN_QuarterSpeed;

        public static Equipment MN_AttachAtmosphere;

        public static Equipment MN_AttachSmoke;

        public static Equipment MN_PoisonCoffin;

        public static Equipment MN_FireCoffinNova;

        public static Equipment MN_BEVOCharge;

        public static Equipment MN_StealthPulse;

        public static Equipment MN_BebopNonPen;

        public static Equipment MN_TowerLaser;

        /// <summary>
        /// Gets the Mn missile salvo half range.
        /// </summary>
        /// <value>The Mn missile salvo half range.</value>
        public static Equipment MN_MissileSalvoHalfRange;

        #endregion
        #endregion

        /// <summary>
        /// Builds the stat cost tables and every equipment template, then the lookups that read
        /// them. Runs after AbilityManager.Initialize and EmitterManager.Initialize, whose
        /// templates the equipment takes; the stat bounds (CalculateStatMaximums and
        /// CalculateStatMinimums) need the player hulls and are worked out later, in FinalInit.
        /// </summary>
        public static void Initialize()
        {
            // Templates convert their stat amounts through StatCosts as they are built, so the
            // cost table comes first.
            StatCosts = new Dictionary<StatType, Dictionary<SubStatType, float>>();
            StatPerCapacity = new Dictionary<StatType, Dictionary<SubStatType, float>>();
            // The stat range that a full ship of equipment (MaxNodes) may span, per frame.
            AddStatCost(StatType.Hull, SubStatType.Max, 500f, 0f);
            AddStatCost(StatType.Hull, SubStatType.Regen, 0.05f, 0f);
            AddStatCost(StatType.Shield, SubStatType.Max, 500f, 0f);
            AddStatCost(StatType.Shield, SubStatType.Regen, 0.5f, 0f);
            AddStatCost(StatType.Energy, SubStatType.Max, 500f, 0f);
            AddStatCost(StatType.Energy, SubStatType.Regen, 0.5f, 0f);
            AddStatCost(StatType.Energy, SubStatType.OverMax, 250f, 0f);
            // Heat regenerates through AbsoluteRegen, as CustomizeStatScreen, Statistics and
            // Forced Venting read it; the range is negative, as cooling lowers heat.
            AddStatCost(StatType.Heat, SubStatType.Max, 500f, 0f);
            AddStatCost(StatType.Heat, SubStatType.AbsoluteRegen, -0.5f, 0f);
            AddStatCost(StatType.Heat, SubStatType.OverMax, 250f, 0f);
            AddStatCost(StatType.Speed, SubStatType.Max, 3f, 0f);
            AddStatCost(StatType.RotationSpeed, SubStatType.Max, 0.05f, 0f);
            AddStatCost(StatType.Mass, SubStatType.Max, 5f, 0f);
            AddStatCost(StatType.Manueverability, SubStatType.Max, 1f, 0f);
            // Thrust over 0.0485 times the mass adds to top speed (Entity.GetTopSpeed): with 40 the
            // Basic Engine and Basic Drive take the escape pod (mass 24) past the tutorial's 4.5.
            AddStatCost(StatType.EngineThrust, SubStatType.Max, 40f, 0f);
            AddStatCost(StatType.EngineHeat, SubStatType.Max, 0.5f, 0f);
            AddStatCost(StatType.EngineEnergy, SubStatType.Max, 0.5f, 0f);
            AddStatCost(StatType.AfterburnerThrust, SubStatType.Max, 40f, 0f);
            AddStatCost(StatType.AfterburnerHeat, SubStatType.Max, 0.5f, 0f);
            AddStatCost(StatType.AfterburnerEnergy, SubStatType.Max, 0.5f, 0f);
            // The brake keeps (1 - friction) ^ (1 / mass) of the velocity each frame (Entity.UpdateState;
            // clamped below 1): with 5 the Basic Drive stops the escape pod from top speed in ~3 s.
            AddStatCost(StatType.SpaceBrakeFriction, SubStatType.Max, 5f, 0f);
            AddStatCost(StatType.SpaceBrakeHeat, SubStatType.Max, 0.5f, 0f);
            AddStatCost(StatType.Stealth, SubStatType.Max, 1f, 0f);
            AddStatCost(StatType.Stealth, SubStatType.AbsoluteRegen, 0.05f, 0f);
            AddStatCost(StatType.StealthDetection, SubStatType.Max, 1f, 0f);
            AddStatCost(StatType.ScaleMultiplier, SubStatType.Max, 1f, 0f);
            AddStatCost(StatType.ReloadTime, SubStatType.Max, 10f, 0f);
            AddStatCost(StatType.OverloadDuration, SubStatType.Max, 10f, 0f);
            AddStatCost(StatType.OverloadHullDamage, SubStatType.Max, 1f, 0f);
            AddStatCost(StatType.OverheatDuration, SubStatType.Max, 10f, 0f);

            InitPrefixDictionary();
            CreateEquipment();
            // The delegates and descriptions are set on the templates made above.
            SetShouldEquipLogic();
            SetDescriptions();
            // Loaded names replace the built-in ones before the DEV prefixes are put in front of
            // them and before the lists are sorted by name.
            LoadEquipmentNames(ClientManager.Game.Content);
            DoPrefixSettingLogic();
            InitializeEquipmentDictionaries();
            PopulateEquipmentDictionaries();
            DoSortingLogic();
            GetEquipmentDetails();
        }

        /// <summary>
        /// Creates every equipment template. Each one with a real slot takes the next ID, so this
        /// order is the ID order that EquipmentByID and saved data rely on.
        /// </summary>
        private static void CreateEquipment()
        {
            E_BasicEngine = new Engine("Basic Engine", EquipType.Engine, 1f, 1, null, EmitterManager.P_ShipAfterburner_Generic, 1f, 1f, 1f, EmitterManager.P_ShipTurn_Generic, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f);
            E_SpitfireEngine = new Engine("Spitfire Engine", EquipType.Engine, 1f, 1, null, EmitterManager.P_ShipAfterburner_Generic, 1f, 1f, 1f, EmitterManager.P_ShipTurn_Generic, 1f, 1f, 1f, 2f, 0.5f, 2f, 2f, 1f);
            E_AdvancedEngine = new Engine("Advanced Engine", EquipType.Engine, 1f, 1, null, EmitterManager.P_ShipAfterburner_Generic, 1f, 1f, 1f, EmitterManager.P_ShipTurn_Generic, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f);
            E_IonEngine = new Engine("Ion Engine", EquipType.Engine, 1f, 1, null, EmitterManager.P_ShipAfterburner_Generic, 1f, 1f, 1f, EmitterManager.P_ShipTurn_Generic, 1f, 1f, 1f, 0.5f, 2f, 1f, 1f, 2f);
            E_VectorEngine = new Engine("Vector Engine", EquipType.Engine, 1f, 1, null, EmitterManager.P_ShipAfterburner_Generic, 1f, 1f, 1f, EmitterManager.P_ShipTurn_Generic, 1f, 1f, 1f, 1f, 1f, 3f, 1f, 1f);
            E_HadesEngine = new Engine("Hades Engine", EquipType.Engine, 1f, 1, null, EmitterManager.P_ShipAfterburner_Generic, 1f, 1f, 1f, EmitterManager.P_ShipTurn_Generic, 1f, 1f, 1f, 3f, 1f, 3f, 3f, 2f);
            E_TwinIonEngine = new Engine("Twin Ion Engine", EquipType.Engine, 1f, 1, null, EmitterManager.P_ShipAfterburner_Generic, 1f, 1f, 1f, EmitterManager.P_ShipTurn_Generic, 1f, 1f, 1f, 0.5f, 2f, 1f, 0.5f, 1f);
            E_M_AttachedEngine = new Engine("M Attached Engine", EquipType.MasterNode, 1f, 1, null, EmitterManager.P_ShipAfterburner_Generic, 1f, 1f, 1f, EmitterManager.P_ShipTurn_Generic, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f);
            E_CoolingModule = new Equipment("Engine Cooling Module", EquipType.Engine, 1f, 1, null, false, new StatModifier(StatType.EngineHeat, SubStatType.Max, -0.25f));
            E_EfficiencyModule = new Equipment("Efficiency Module", EquipType.Engine, 1f, 1, null, false, new StatModifier(StatType.EngineEnergy, SubStatType.Max, -0.25f));
            E_RotationModule = new Equipment("Rotation Module", EquipType.Engine, 1f, 1, null, false, new StatModifier(StatType.RotationSpeed, SubStatType.Max, 0.5f));
            E_RotationRouterModule = new Equipment("Rotation Router Module", EquipType.Engine, 1f, 1, null, false, new StatModifier(StatType.RotationSpeed, SubStatType.Max, 1f), new StatModifier(StatType.Speed, SubStatType.Max, -0.25f));
            E_SpeedModule = new Equipment("Speed Module", EquipType.Engine, 1f, 1, null, false, new StatModifier(StatType.Speed, SubStatType.Max, 1f));
            E_ThrustModule = new Equipment("Engine Thrust Module", EquipType.Engine, 1f, 1, null, false, new StatModifier(StatType.EngineThrust, SubStatType.Max, 1f), new StatModifier(StatType.EngineEnergy, SubStatType.Max, 0.5f), new StatModifier(StatType.EngineHeat, SubStatType.Max, 0.5f));
            E_ThermalThrustModule = new Equipment("Engine Thermal Thrust Module", EquipType.Engine, 1f, 1, null, false, new StatModifier(StatType.EngineThrust, SubStatType.Max, 1f), new StatModifier(StatType.EngineHeat, SubStatType.Max, 1f));
            E_ChargedThrustModule = new Equipment("Engine Charged Thrust Module", EquipType.Engine, 1f, 1, null, false, new StatModifier(StatType.EngineThrust, SubStatType.Max, 1f), new StatModifier(StatType.EngineEnergy, SubStatType.Max, 1f));
            Aux_BasicDrive = new AuxiliaryDrive("Basic Drive", 1f, null, new Afterburner(1, 1f, 1f, 1f, 1f, 0.5f, 1f, 1f, EmitterManager.P_ShipAfterburner_Generic, EmitterManager.C_ShipAfterburner_Distortion), new SpaceBrake(1, EmitterManager.F_ShipBreaks_Generic, 1f, 1f));
            Aux_InertialStablizer = new AuxiliaryDrive("Inertial Stablizer", 1f, null, new Afterburner(1, 1f, 1f, 1f, 0.5f, 0.5f, 1f, 1f, EmitterManager.P_ShipAfterburner_Generic, EmitterManager.C_ShipAfterburner_Distortion), new SpaceBrake(1, EmitterManager.F_ShipBreaks_Generic, 9f, 1f));
            Aux_PlasmaThruster = new AuxiliaryDrive("Plasma Thruster", 1f, AbilityManager.M_PlasmaThruster, new Afterburner(1, 1f, 1f, 1f, 1f, 0.5f, 2f, 0f, EmitterManager.P_ShipAfterburner_Generic, EmitterManager.C_ShipAfterburner_Distortion), new SpaceBrake(1, EmitterManager.F_ShipBreaks_Generic, 1f, 1f));
            Aux_PersistentDrive = new AuxiliaryDrive("Persistent Drive", 1f, AbilityManager.Passive_Persistence, new Afterburner(1, 1f, 1f, 1f, 1f, 0.5f, 1f, 1f, EmitterManager.P_ShipAfterburner_Generic, EmitterManager.C_ShipAfterburner_Distortion), new SpaceBrake(1, EmitterManager.F_ShipBreaks_Generic, 1f, 1f));
            Aux_FalconDrive = new AuxiliaryDrive("Falcon Drive", 1f, AbilityManager.M_FalconDive, new Afterburner(1, 1f, 1f, 1f, 1f, 0.5f, 1f, 1f, EmitterManager.P_ShipAfterburner_Generic, EmitterManager.C_ShipAfterburner_Distortion), new SpaceBrake(1, EmitterManager.F_ShipBreaks_Generic, 1f, 1f));
            Aux_MendingDrive = new AuxiliaryDrive("Mending Drive", 1f, AbilityManager.Passive_MendingDrive, new Afterburner(1, 1f, 1f, 1f, 1f, 0.5f, 1f, 1f, EmitterManager.P_ShipAfterburner_Generic, EmitterManager.C_ShipAfterburner_Distortion), new SpaceBrake(1, EmitterManager.F_ShipBreaks_Generic, 1f, 1f));
            Aux_MN_BasicDriveNoSBGraphic = new AuxiliaryDrive("MN Basic Drive No SB Graphic", 1f, null, new Afterburner(1, 1f, 1f, 1f, 1f, 0.5f, 1f, 1f, EmitterManager.P_ShipAfterburner_Generic, EmitterManager.C_ShipAfterburner_Distortion), new SpaceBrake(1, EmitterManager.F_ShipBreaks_NoGraphic, 1f, 1f));
            // The AuxiliaryDrive slot is fixed, so this NPC drive is kept out of the random shop here.
            Aux_MN_BasicDriveNoSBGraphic.CanBeUnlockedByRandomShop = false;
            Aux_ThrustModule = new Equipment("Afterburner Thrust Module", EquipType.AuxiliaryDrives, 1f, 1, null, false, new StatModifier(StatType.AfterburnerThrust, SubStatType.Max, 1f), new StatModifier(StatType.AfterburnerEnergy, SubStatType.Max, 0.5f), new StatModifier(StatType.AfterburnerHeat, SubStatType.Max, 0.5f));
            Aux_ThermalThrustModule = new Equipment("Afterburner Thermal Thrust Module", EquipType.AuxiliaryDrives, 1f, 1, null, false, new StatModifier(StatType.AfterburnerThrust, SubStatType.Max, 1f), new StatModifier(StatType.AfterburnerHeat, SubStatType.Max, 1f));
            Aux_ChargedThrustModule = new Equipment("Afterburner Charged Thrust Module", EquipType.AuxiliaryDrives, 1f, 1, null, false, new StatModifier(StatType.AfterburnerThrust, SubStatType.Max, 1f), new StatModifier(StatType.AfterburnerEnergy, SubStatType.Max, 1f));
            Aux_Overthruster = new Equipment("Overthruster", EquipType.AuxiliaryDrives, 1f, 1, null, false, new StatModifier(StatType.AfterburnerThrust, SubStatType.Max, 3f), new StatModifier(StatType.AfterburnerEnergy, SubStatType.Max, 1f), new StatModifier(StatType.AfterburnerHeat, SubStatType.Max, 1f));
            Aux_AfterburnerCoolingModule = new Equipment("Afterburner Cooling Module", EquipType.AuxiliaryDrives, 1f, 1, null, false, new StatModifier(StatType.AfterburnerHeat, SubStatType.Max, -0.25f));
            Aux_EffeciencyModule = new Equipment("Effeciency Module", EquipType.AuxiliaryDrives, 1f, 1, null, false, new StatModifier(StatType.AfterburnerEnergy, SubStatType.Max, -0.25f));
            Aux_Chronodrive = new Equipment("Chronodrive", EquipType.AuxiliaryDrives, 1f, 1, AbilityManager.Passive_Chronodrive, false);
            Aux_InertialDampenerOptimizer = new Equipment("Inertial Dampener Optimizer", EquipType.AuxiliaryDrives, 1f, 1, null, false, new StatModifier(StatType.SpaceBrakeFriction, SubStatType.Max, 1f), new StatModifier(StatType.SpaceBrakeHeat, SubStatType.Max, -0.25f));
            Aux_ThermalDampener = new Equipment("Thermal Dampener", EquipType.AuxiliaryDrives, 1f, 1, null, false, new StatModifier(StatType.SpaceBrakeFriction, SubStatType.Max, 3f), new StatModifier(StatType.SpaceBrakeHeat, SubStatType.Max, 1f));
            Aux_AllStopSystem = new Equipment("All Stop System", EquipType.AuxiliaryDrives, 1f, 1, AbilityManager.M_AllStop, false);
            PH_BasicHub = new PowerHub("Basic Hub", EquipType.PowerHub, 1f, 1, 1f, 1f, 1f, 1f, 0f, 0f, true);
            PH_LongCycleHub = new PowerHub("Long Cycle Hub", EquipType.PowerHub, 1f, 1, 2f, 0.5f, 0.5f, 1f, 2f, 2f, true);
            PH_ShortCycleHub = new PowerHub("Short Cycle Hub", EquipType.PowerHub, 1f, 1, 1f, 3f, 1f, 1f, 2f, 2f, true);
            PH_AdvancedHub = new PowerHub("Advanced Hub", EquipType.PowerHub, 1f, 1, 1f, 1f, 1f, 1f, 0f, 0f, true);
            PH_TwinCycleHub = new PowerHub("Twin Cycle Hub", EquipType.PowerHub, 1f, 1, 0.5f, 1f, 1f, 0.5f, 0f, 0f, true);
            PH_BufferedHub = new PowerHub("Buffered Hub", EquipType.PowerHub, 1f, 1, 2f, 0.5f, 2f, 1f, 2f, 0f, true);
            PH_VolatileHub = new PowerHub("Volatile Hub", EquipType.PowerHub, 1f, 1, 0.25f, 3f, 0.25f, 1f, 2f, 2f, false);
            PH_UberHub = new PowerHub("Uber Hub", EquipType.PowerHub, 1f, 1, 3f, 0.5f, 3f, 1f, 0f, 0f, true);
            PH_EnergyMaxModule = new Equipment("Energy Max Module", EquipType.PowerHub, 1f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.Max, 0.5f), new StatModifier(StatType.ReloadTime, SubStatType.Max, 0.5f));
            PH_EnergyRegenModule = new Equipment("Energy Regen Module", EquipType.PowerHub, 1f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.Regen, 0.5f), new StatModifier(StatType.ReloadTime, SubStatType.Max, 0.5f));
            PH_ThermalEnergyRegenModule = new Equipment("Thermal Energy Regen Module", EquipType.PowerHub, 1f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.Regen, 1f), new StatModifier(StatType.ReloadTime, SubStatType.Max, 0.5f), new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, -0.25f));
            PH_ReloadSpeedModule = new Equipment("Reload Speed Module", EquipType.PowerHub, 1f, 1, null, false, new StatModifier(StatType.ReloadTime, SubStatType.Max, -0.25f));
            PH_OverclockedReloadModule = new Equipment("Overclocked Reload Module", EquipType.PowerHub, 1f, 1, null, false, new StatModifier(StatType.ReloadTime, SubStatType.Max, -0.75f), new StatModifier(StatType.Energy, SubStatType.Regen, -0.25f));
            PH_OvercapacityModule = new Equipment("Overcapacity Module", EquipType.PowerHub, 1f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.OverMax, 3f));
            PH_OverchargeConverter = new Equipment("Overcharge Converter", EquipType.PowerHub, 1f, 1, AbilityManager.Passive_Overcharger, false);
            S_Shield = new Shield("Shield", EquipType.Shield, 1f, 1, null, 1f, 1f, 1f);
            S_RigidShield = new Shield("Rigid Shield", EquipType.Shield, 1f, 1, null, 2f, 0.5f, 1f);
            S_ElasticShield = new Shield("Elastic Shield", EquipType.Shield, 1f, 1, null, 0.5f, 2f, 1f);
            S_MediumShield = new Shield("Medium Shield", EquipType.Shield, 1f, 1, null, 1f, 1f, 1f);
            S_TurtleShield = new Shield("Turtle Shield", EquipType.Shield, 1f, 1, null, 2f, 2f, 1f, new StatModifier(StatType.EngineThrust, SubStatType.Max, -0.125f), new StatModifier(StatType.Speed, SubStatType.Max, -0.125f));
            S_FlexShield = new Shield("Flex Shield", EquipType.Shield, 1f, 1, null, 0.25f, 3f, 1f, new StatModifier(StatType.Energy, SubStatType.Regen, -0.25f));
            S_ShellShield = new Shield("Shell Shield", EquipType.Shield, 1f, 1, null, 3f, 0.25f, 1f);
            S_HeavyShield = new Shield("Heavy Shield", EquipType.Shield, 1f, 1, null, 1f, 1f, 1f);
            S_M_TurretShieldWeak = new Shield("M Turret Shield Weak", EquipType.MasterNode, 1f, 1, null, 1f, 1f, 1f);
            S_M_ShieldGenerator = new Shield("M Shield Generator", EquipType.MasterNode, 1f, 1, null, 1f, 1f, 1f);
            S_M_SuperShieldGenerator10 = new Shield("M Super Shield Generator 10", EquipType.MasterNode, 10f, 1, null, 1f, 1f, 1f);
            S_M_SuperShieldGenerator7 = new Shield("M Super Shield Generator 7", EquipType.MasterNode, 7f, 1, null, 1f, 1f, 1f);
            S_M_SuperShieldGenerator4 = new Shield("M Super Shield Generator 4", EquipType.MasterNode, 4f, 1, null, 1f, 1f, 1f);
            S_M_SuperShieldGenerator2 = new Shield("M Super Shield Generator 2", EquipType.MasterNode, 2f, 1, null, 1f, 1f, 1f);
            S_M_CarrierModule = new Equipment("M Carrier Module", EquipType.MasterNode, 1f, 1, null, false, new StatModifier(StatType.Shield, SubStatType.Max, 1f));
            S_M_HeavyShield = new Shield("M Heavy Shield", EquipType.MasterNode, 1f, 1, null, 1f, 1f, 1f);
            S_MaxModule = new Equipment("Shield Max Module", EquipType.Shield, 1f, 1, null, false, new StatModifier(StatType.Shield, SubStatType.Max, 0.5f));
            S_RegenModule = new Equipment("Regen Module", EquipType.Shield, 1f, 1, null, false, new StatModifier(StatType.Shield, SubStatType.Regen, 0.5f));
            S_ChargedRegenModule = new Equipment("Charged Regen Module", EquipType.Shield, 1f, 1, null, false, new StatModifier(StatType.Shield, SubStatType.Regen, 1f), new StatModifier(StatType.Energy, SubStatType.Regen, -0.25f));
            S_ThermalRegenModule = new Equipment("Thermal Regen Module", EquipType.Shield, 1f, 1, null, false, new StatModifier(StatType.Shield, SubStatType.Regen, 1f), new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, -0.25f));
            S_SteadfastShielding = new Equipment("Steadfast Shielding", EquipType.Shield, 1f, 1, AbilityManager.Passive_SteadfastShielding, false);
            HS_BasicHeatSink = new Equipment("Basic Heat Sink", EquipType.HeatSink, 1f, 1, AbilityManager.DisperseHeat, true, new StatModifier(StatType.Heat, SubStatType.Max, 1f), new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 1f), new StatModifier(StatType.Heat, SubStatType.OverMax, 1f));
            HS_DualCoilHeatSink = new Equipment("Dual Coil Heat Sink", EquipType.HeatSink, 1f, 1, AbilityManager.DisperseHeat, true, new StatModifier(StatType.Heat, SubStatType.Max, 1f), new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 0.5f), new StatModifier(StatType.Heat, SubStatType.OverMax, 2f));
            HS_AdvancedHeatSink = new Equipment("Advanced Heat Sink", EquipType.HeatSink, 1f, 1, AbilityManager.DisperseHeat, true, new StatModifier(StatType.Heat, SubStatType.Max, 1f), new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 1f), new StatModifier(StatType.Heat, SubStatType.OverMax, 1f));
            HS_HyperVentilatedHeatSink = new Equipment("Hyper Ventilated Heat Sink", EquipType.HeatSink, 1f, 1, AbilityManager.DisperseHeat, true, new StatModifier(StatType.Heat, SubStatType.Max, 0.5f), new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 2f), new StatModifier(StatType.Heat, SubStatType.OverMax, 1f));
            HS_PlasmaCoilHeatSink = new Equipment("Plasma Coil Heat Sink", EquipType.HeatSink, 1f, 1, AbilityManager.DisperseHeat, true, new StatModifier(StatType.Heat, SubStatType.Max, 1f), new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 0.5f), new StatModifier(StatType.Heat, SubStatType.OverMax, 2f));
            HS_OmniCoilHeatSink = new Equipment("Omni Coil Heat Sink", EquipType.HeatSink, 1f, 1, AbilityManager.DisperseHeat, true, new StatModifier(StatType.Heat, SubStatType.Max, 1f), new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 1f), new StatModifier(StatType.Heat, SubStatType.OverMax, 1f), new StatModifier(StatType.Speed, SubStatType.Max, -0.25f), new StatModifier(StatType.Mass, SubStatType.Max, 1f));
            HS_AssassinHeatSink = new Equipment("Assassin Heat Sink", EquipType.HeatSink, 1f, 1, AbilityManager.DisperseHeat, true, new StatModifier(StatType.Heat, SubStatType.Max, 0.5f), new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 2f), new StatModifier(StatType.Heat, SubStatType.OverMax, 1f));
            HS_CoolingModule = new Equipment("Heatsink Cooling Module", EquipType.HeatSink, 1f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 0.5f));
            HS_ChargedCoolingModule = new Equipment("Charged Cooling Module", EquipType.HeatSink, 1f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 1f), new StatModifier(StatType.Energy, SubStatType.Regen, -0.125f));
            HS_MaxModule = new Equipment("Heatsink Max Module", EquipType.HeatSink, 1f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.Max, 1f));
            HS_OverheatCapacityModule = new Equipment("Overheat Capacity Module", EquipType.HeatSink, 1f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.OverMax, 3f));
            HS_OverheatRecoveryModule = new Equipment("Overheat Recovery Module", EquipType.HeatSink, 1f, 1, null, false, new StatModifier(StatType.OverheatDuration, SubStatType.Max, -0.25f));
            HS_CatalyticCoolant = new Equipment("Catalytic Coolant", EquipType.HeatSink, 1f, 1, null, false, new StatModifier(StatType.OverheatDuration, SubStatType.Max, -0.75f), new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, -0.125f));
            U_MaintenanceSystem = new Equipment("Maintenance System", EquipType.Utility, 1f, 1, AbilityManager.Def_MaintenanceSystem, false, new StatModifier(StatType.Hull, SubStatType.Regen, 1f));
            U_StationaryCloakingDevice = new Equipment("Stationary Cloaking Device", EquipType.Utility, 1f, 1, AbilityManager.Passive_StationaryCloaking, false);
            U_AuxiliaryHeatCoil = new Equipment("Auxiliary Heat Coil", EquipType.Utility, 1f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.Max, 1f));
            U_AuxiliaryCoolant = new Equipment("Auxiliary Coolant", EquipType.Utility, 1f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 1f));
            U_AuxiliaryEnergyTank = new Equipment("Auxiliary Energy Tank", EquipType.Utility, 1f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.Max, 1f));
            U_AuxiliaryGenerator = new Equipment("Auxiliary Generator", EquipType.Utility, 1f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.Regen, 1f));
            U_BalancingGyro = new Equipment("Balancing Gyro", EquipType.Utility, 1f, 1, null, false, new StatModifier(StatType.RotationSpeed, SubStatType.Max, 1f), new StatModifier(StatType.Mass, SubStatType.Max, 1f));
            U_SteadfastDeployableCores = new Equipment("Steadfast Deployable Cores", EquipType.Utility, 1f, 1, AbilityManager.Passive_AnchorDeployables, false);
            U_NanoRepairBots = new Equipment("Nano Repair Bots", EquipType.Utility, 1f, 1, null, false, new StatModifier(StatType.Hull, SubStatType.Regen, 1f));
            U_ArmorPlating = new Equipment("Armor Plating", EquipType.Utility, 1f, 1, null, false, new StatModifier(StatType.Hull, SubStatType.Max, 1f));
            U_HeavyArmorPlating = new Equipment("Heavy Armor Plating", EquipType.Utility, 1f, 1, null, false, new StatModifier(StatType.Hull, SubStatType.Max, 1f), new StatModifier(StatType.Mass, SubStatType.Max, 1f));
            U_StealthScanner = new Equipment("Stealth Scanner", EquipType.Utility, 1f, 1, AbilityManager.S_Scanner, false, new StatModifier(StatType.StealthDetection, SubStatType.Max, 1f));
            U_Restocker = new Equipment("Restocker", EquipType.Utility, 1f, 1, AbilityManager.Restock, false);
            U_Ventilator = new Equipment("Ventilator", EquipType.Utility, 1f, 1, AbilityManager.ForcedVent, false, new StatModifier(StatType.OverheatDuration, SubStatType.Max, -0.25f));
            U_MirroredPlating = new Equipment("Mirrored Plating", EquipType.Utility, 1f, 1, AbilityManager.Passive_MirroredPlating, false, new StatModifier(StatType.Hull, SubStatType.Max, 1f));
            U_AntiMinePlating = new Equipment("Anti Mine Plating", EquipType.Utility, 1f, 1, AbilityManager.Passive_AntiMinePlating, false, new StatModifier(StatType.Hull, SubStatType.Max, 1f));
            U_AvoidancePlating = new Equipment("Avoidance Plating", EquipType.Utility, 1f, 1, AbilityManager.Passive_AvoidancePlating, false, new StatModifier(StatType.Hull, SubStatType.Max, 1f));
            U_AntiProjectilePlating = new Equipment("Anti Projectile Plating", EquipType.Utility, 1f, 1, AbilityManager.Passive_AntiProjectilePlating, false, new StatModifier(StatType.Hull, SubStatType.Max, 1f));
            U_HeatDeflectPlating = new Equipment("Heat Deflect Plating", EquipType.Utility, 1f, 1, AbilityManager.Passive_HeatDeflectPlating, false, new StatModifier(StatType.Hull, SubStatType.Max, 1f));
            U_MeleePlating = new Equipment("Melee Plating", EquipType.Utility, 1f, 1, AbilityManager.Passive_MeleePlating, false, new StatModifier(StatType.Hull, SubStatType.Max, 1f));
            U_CollisionPlating = new Equipment("Collision Plating", EquipType.Utility, 1f, 1, AbilityManager.Passive_CollisionPlating, false, new StatModifier(StatType.Hull, SubStatType.Max, 1f));
            U_DeployableAvoidancePlating = new Equipment("Deployable Avoidance Plating", EquipType.Utility, 1f, 1, AbilityManager.Passive_DeployableAvoidancePlating, false, new StatModifier(StatType.Hull, SubStatType.Max, 1f));
            U_GroundedPlating = new Equipment("Grounded Plating", EquipType.Utility, 1f, 1, AbilityManager.Passive_GroundPlating, false);
            W_TriShotCannon = new Equipment("Tri Shot Cannon", EquipType.Weapons, 1f, 1, AbilityManager.P_TriShot, false);
            W_GatlingLaserCannon = new Equipment("Gatling Laser Cannon", EquipType.Weapons, 1f, 1, AbilityManager.P_GatlingLaserCannon, false);
            W_Shotgun = new Equipment("Shotgun", EquipType.Weapons, 1f, 1, AbilityManager.P_Shotgun, false);
            W_LongbowMissles = new Equipment("Longbow Missles", EquipType.Weapons, 1f, 1, AbilityManager.P_Longbow, false);
            W_HeatSeekerMissles = new Equipment("Heat Seeker Missles", EquipType.Weapons, 1f, 1, AbilityManager.P_HeatSeeker, false);
            W_NX180Missles = new Equipment("NX180 Missles", EquipType.Weapons, 1f, 1, AbilityManager.P_NX180, false);
            W_GrenadeLauncher = new Equipment("Grenade Launcher", EquipType.Weapons, 1f, 1, AbilityManager.P_GrenadeLauncher, false);
            W_AnathemosRelic = new Equipment("Anathemos Relic", EquipType.Weapons, 1f, 1, AbilityManager.P_AnathemosRelic, false);
            W_PhotonTorpedoes = new Equipment("Photon Torpedoes", EquipType.Weapons, 1f, 1, AbilityManager.P_PhotonTorpedoes, false);
            W_CentriaMines = new Equipment("Centria Mines", EquipType.Weapons, 1f, 1, AbilityManager.P_DumbMine, false);
            W_EmpoweredWarheads = new Equipment("Empowered Warheads", EquipType.Weapons, 1f, 1, AbilityManager.Passive_EmpoweredWarheads, false);
            W_DampeningWarheads = new Equipment("Dampening Warheads", EquipType.Weapons, 1f, 1, AbilityManager.Passive_DampeningWarheads, false);
            W_ThermalWarheads = new Equipment("Thermal Warheads", EquipType.Weapons, 1f, 1, AbilityManager.Passive_ThermalWarheads, false);
            W_DampeningMineCores = new Equipment("Dampening Mine Cores", EquipType.Weapons, 1f, 1, AbilityManager.Passive_DampeningMineCores, false);
            W_ThermalMineCores = new Equipment("Thermal Mine Cores", EquipType.Weapons, 1f, 1, AbilityManager.Passive_ThermalMineCores, false);
            W_EmpoweredMineCores = new Equipment("Empowered Mine Cores", EquipType.Weapons, 1f, 1, AbilityManager.Passive_EmpoweredMineCores, false);
            W_SappingWarheads = new Equipment("Sapping Warheads", EquipType.Weapons, 1f, 1, AbilityManager.Passive_SappingWarheads, false);
            W_SappingMineCores = new Equipment("Sapping Mine Cores", EquipType.Weapons, 1f, 1, AbilityManager.Passive_SappingMineCores, false);
            W_ChargedWarheads = new Equipment("Charged Warheads", EquipType.Weapons, 1f, 1, AbilityManager.Passive_ChargedWarheads, false);
            W_ChargedMineCores = new Equipment("Charged Mine Cores", EquipType.Weapons, 1f, 1, AbilityManager.Passive_ChargedMineCores, false);
            W_HarvestMineCores = new Equipment("Harvest Mine Cores", EquipType.Weapons, 1f, 1, AbilityManager.Passive_HarvestMineCores, false);
            W_RapidRockets = new Equipment("Rapid Rockets", EquipType.Weapons, 1f, 1, AbilityManager.Passive_RapidRockets, false);
            W_GeminiMineCores = new Equipment("Gemini Mine Cores", EquipType.Weapons, 1f, 1, AbilityManager.Passive_GeminiMineCores, false);
            W_GeminiWarheads = new Equipment("Gemini Warheads", EquipType.Weapons, 1f, 1, AbilityManager.Passive_GeminiWarheads, false);
            W_DisruptingWeaponry = new Equipment("Disrupting Weaponry", EquipType.Weapons, 1f, 1, AbilityManager.Passive_DisruptingWeaponry, false);
            W_LaserAmp = new Equipment("Laser Amp", EquipType.Weapons, 1f, 1, AbilityManager.Passive_LaserAmp, false);
            W_MeleeAmp = new Equipment("Melee Amp", EquipType.Weapons, 1f, 1, AbilityManager.Passive_MeleeAmp, false);
            W_AEAmp = new Equipment("AE Amp", EquipType.Weapons, 1f, 1, AbilityManager.Passive_AEAmp, false);
            W_DamageAmp = new Equipment("Damage Amp", EquipType.Weapons, 1f, 1, AbilityManager.Passive_DamageAmp, false);
            W_MinorQuicken = new Equipment("Minor Quicken", EquipType.Weapons, 1f, 1, AbilityManager.Passive_MinorQuicken, false);
            W_QuickenDeployables = new Equipment("Quicken Deployables", EquipType.Weapons, 1f, 1, AbilityManager.Passive_QuickenDeployables, false);
            W_EmergencyPayload = new Equipment("Emergency Payload", EquipType.Weapons, 1f, 1, AbilityManager.Passive_EmergencyPayload, false);
            W_MercurialMineCores = new Equipment("Mercurial Mine Cores", EquipType.Weapons, 1f, 1, AbilityManager.Passive_MercurialMineCores, false);
            W_GeminiStrikes = new Equipment("Gemini Strikes", EquipType.Weapons, 1f, 1, AbilityManager.Passive_GeminiStrikes, false);
            W_InsulatedPlating = new Equipment("Insulated Plating", EquipType.Weapons, 1f, 1, AbilityManager.Passive_InsulatedPlating, false);
            W_ResistivePlating = new Equipment("Resistive Plating", EquipType.Weapons, 1f, 1, AbilityManager.Passive_ResistivePlating, false);
            W_SpareEnergyTank = new Equipment("Spare Energy Tank", EquipType.Weapons, 1f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.Max, 0.5f));
            W_SpareEnergyGenerator = new Equipment("Spare Energy Generator", EquipType.Weapons, 1f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.Regen, 0.5f));
            W_SpareHeatCoil = new Equipment("Spare Heat Coil", EquipType.Weapons, 1f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.Max, 0.5f));
            W_SpareCoolantTank = new Equipment("Spare Coolant Tank", EquipType.Weapons, 1f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 0.5f));
            W_ShieldStabilizer = new Equipment("Shield Stabilizer", EquipType.Weapons, 1f, 1, null, false, new StatModifier(StatType.Shield, SubStatType.Max, 0.5f));
            W_ShieldBattery = new Equipment("Shield Battery", EquipType.Weapons, 1f, 1, null, false, new StatModifier(StatType.Shield, SubStatType.Regen, 0.5f));
            W_EnergyBuffer = new Equipment("Energy Buffer", EquipType.Weapons, 1f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.OverMax, 0.5f));
            W_HeatBuffer = new Equipment("Heat Buffer", EquipType.Weapons, 1f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.OverMax, 0.5f));
            W_M_InfiniteLongbows = new Equipment("M Infinite Longbows", EquipType.MasterNode, 1f, 1, AbilityManager.P_InfiniteLongbow, false);
            AD_AdvancedManueverDrive = new Equipment("Advanced Manuever Drive", EquipType.AgileDrive, 1f, 1, AbilityManager.A_EvasiveManuever, false);
            AD_DirectionalBlinkDrive = new Equipment("Directional Blink Drive", EquipType.AgileDrive, 1f, 1, AbilityManager.A_DirectionalBlink, false);
            AD_DirectionalThrusters = new Equipment("Directional Thrusters", EquipType.AgileDrive, 1f, 1, AbilityManager.A_DirectionalThrusters, false);
            AD_PowerRouter = new Equipment("Power Router", EquipType.AgileDrive, 1f, 1, AbilityManager.M_PowerToEngines, false);
            AD_BlinkDrive = new Equipment("Blink Drive", EquipType.AgileDrive, 1f, 1, AbilityManager.M_Blink, false);
            AD_ZeroStopDrive = new Equipment("Zero Stop Drive", EquipType.AgileDrive, 1f, 1, AbilityManager.M_ZeroStop, false);
            AD_DeathBlossomDevice = new Equipment("Death Blossom Device", EquipType.AgileDrive, 1f, 1, AbilityManager.L_DeathBlossom, false);
            AD_StarDuster = new Equipment("Star Duster", EquipType.AgileDrive, 1f, 1, AbilityManager.F_StarDust, false);
            AD_EfficientManuevers = new Equipment("Efficient Manuevers", EquipType.AgileDrive, 1f, 1, AbilityManager.Passive_EfficientManuevers, false);
            AD_DeadlyManueverDevice = new Equipment("Deadly Manuever Device", EquipType.AgileDrive, 1f, 1, AbilityManager.Passive_DeadlyManuevers, false);
            AD_AvoidanceGyros = new Equipment("Avoidance Gyros", EquipType.AgileDrive, 1f, 1, AbilityManager.Passive_AvoidanceGyros, false);
            AD_StellarWindFunnels = new Equipment("Stellar Wind Funnels", EquipType.AgileDrive, 1f, 1, AbilityManager.Passive_StellarWindFunnels, false);
            AD_EscapeThrusters = new Equipment("Escape Thrusters", EquipType.AgileDrive, 1f, 1, AbilityManager.Passive_EscapeThrusters, false);
            AD_RapidGyros = new Equipment("Rapid Gyros", EquipType.AgileDrive, 1f, 1, AbilityManager.Passive_RapidGyros, false);
            AHS_HeatShift = new Equipment("Heat Shift", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.A_HeatShift, false, new StatModifier(StatType.Heat, SubStatType.OverMax, 0.5f));
            AHS_FocusedHeatExhaustDevice = new Equipment("Focused Heat Exhaust Device", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.L_MoltenBeam, false, new StatModifier(StatType.Heat, SubStatType.OverMax, 1f));
            AHS_PlasmaExhaustDevice = new Equipment("Plasma Exhaust Device", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.P_PlasmaTrail, false, new StatModifier(StatType.Heat, SubStatType.OverMax, 1f));
            AHS_HeatCanisters = new Equipment("Heat Canisters", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.P_HeatCanister, false, new StatModifier(StatType.Heat, SubStatType.OverMax, 0.5f));
            AHS_Combuster = new Equipment("Combuster", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.F_Combust, false);
            AHS_HeatWaveExhaustDevice = new Equipment("Heat Wave Exhaust Device", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.Passive_HeatWave, false, new StatModifier(StatType.OverheatDuration, SubStatType.Max, -0.25f));
            AHS_VentilationSystem = new Equipment("Ventilation System", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.Passive_VentilationSystem, false, new StatModifier(StatType.Heat, SubStatType.OverMax, 0.5f));
            AHS_ThermalShieldCore = new Equipment("Thermal Shield Core", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.Passive_ThermalShield, false, new StatModifier(StatType.Heat, SubStatType.OverMax, 0.5f));
            AHS_HeatFlash = new Equipment("Heat Flash", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.Passive_HeatFlash, false);
            AHS_WeaponizedExhaustPorts = new Equipment("Weaponized Exhaust Ports", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.Passive_WeaponizedExhaust, false, new StatModifier(StatType.Heat, SubStatType.OverMax, 0.5f));
            AHS_ThermalConductor = new Equipment("Thermal Conductor", EquipType.AdvancedHeatSink, 1f, 1, AbilityManager.Passive_ThermalConduction, false, new StatModifier(StatType.Heat, SubStatType.OverMax, 0.5f));
            FC_HeatLaserCannon = new Equipment("Heat Laser Cannon", EquipType.FixedCannon, 1f, 1, AbilityManager.L_HeatLaser, false);
            FC_MercurialBeamCannon = new Equipment("Mercurial Beam Cannon", EquipType.FixedCannon, 1f, 1, AbilityManager.L_MercurialBeam, false);
            FC_BebopBeamCannon = new Equipment("Bebop Beam Cannon", EquipType.FixedCannon, 1f, 1, AbilityManager.L_BebopBeam, false);
            FC_SappingBeamCannon = new Equipment("Sapping Beam Cannon", EquipType.FixedCannon, 1f, 1, AbilityManager.L_SappingBeam, false);
            FC_OverchargeBeamCannon = new Equipment("Overcharge Beam Cannon", EquipType.FixedCannon, 1f, 1, AbilityManager.L_OverchargeBeam, false);
            FC_RailGun = new Equipment("Rail Gun", EquipType.FixedCannon, 1f, 1, AbilityManager.L_RailGun, false);
            FC_SplitBeamCannon = new Equipment("Split Beam Cannon", EquipType.FixedCannon, 1f, 1, AbilityManager.L_SplitBeam, false);
            FC_PulseCannon = new Equipment("Pulse Cannon", EquipType.FixedCannon, 1f, 1, AbilityManager.P_PulseCannon, false);
            FC_BeamAmplifier = new Equipment("Beam Amplifier", EquipType.FixedCannon, 1f, 1, AbilityManager.Passive_ImprovedPhotocell, false);
            FC_EfficientCannon = new Equipment("Efficient Cannon", EquipType.FixedCannon, 1f, 1, AbilityManager.Passive_EfficientCannon, false);
            FC_QuickCannon = new Equipment("Quick Cannon", EquipType.FixedCannon, 1f, 1, AbilityManager.Passive_QuickenCannon, false);
            FC_MobileCannon = new Equipment("Mobile Cannon", EquipType.FixedCannon, 1f, 1, AbilityManager.Passive_MobileCannon, false);
            FC_FocusingCrystal = new Equipment("Focusing Crystal", EquipType.FixedCannon, 1f, 1, AbilityManager.Passive_FocusedBeams, false);
            MR_HeavySaw = new Equipment("Heavy Saw", EquipType.MiningRig, 1f, 1, AbilityManager.A_HeavySaw, false);
            MR_MiningLaser = new Equipment("Mining Laser", EquipType.MiningRig, 1f, 1, AbilityManager.C_MiningLaser, false);
            MR_ArcCutter = new Equipment("Arc Cutter", EquipType.MiningRig, 1f, 1, AbilityManager.C_EnergyLash, false);
            MR_PlasmaDiscCutter = new Equipment("Plasma Disc Cutter", EquipType.MiningRig, 1f, 1, AbilityManager.P_PlasmaDisc, false);
            MR_PlasmaTorch = new Equipment("Plasma Torch", EquipType.MiningRig, 1f, 1, AbilityManager.P_PlasmaLauncher, false);
            MR_Drill = new Equipment("Drill", EquipType.MiningRig, 1f, 1, AbilityManager.WO_Drill, false);
            MR_ResonantLash = new Equipment("Resonant Lash", EquipType.MiningRig, 1f, 1, AbilityManager.C_ResonantLash, false);
            MR_GammaHammer = new Equipment("Gamma Hammer", EquipType.MiningRig, 1f, 1, AbilityManager.F_GammaHammer, false);
            MR_ShieldBash = new Equipment("Shield Bash", EquipType.MiningRig, 1f, 1, AbilityManager.C_ShieldBash, false);
            MR_GrapplePitons = new Equipment("Grapple Pitons", EquipType.MiningRig, 1f, 1, AbilityManager.Passive_GrapplingStrikes, false);
            MR_SiphonRig = new Equipment("Siphon Rig", EquipType.MiningRig, 1f, 1, AbilityManager.Passive_SiphonRig, false);
            MR_DampeningPitons = new Equipment("Dampening Pitons", EquipType.MiningRig, 1f, 1, AbilityManager.Passive_DampeningStrikes, false);
            MR_PiercingPitons = new Equipment("Piercing Pitons", EquipType.MiningRig, 1f, 1, AbilityManager.Passive_PiercingStrikes, false);
            MR_MeleePlating = new Equipment("Advanced Melee Plating", EquipType.MiningRig, 1f, 1, AbilityManager.Passive_AdvancedMeleePlating, false);
            MR_QuickRig = new Equipment("Quick Rig", EquipType.MiningRig, 1f, 1, AbilityManager.Passive_QuickenRig, false);
            MR_OptimizedRig = new Equipment("Optimized Rig", EquipType.MiningRig, 1f, 1, AbilityManager.Passive_OptimizedRig, false);
            GP_GrappleTetherSystem = new Equipment("Grapple Tether System", EquipType.GravmagPlatform, 1f, 1, AbilityManager.A_GrappleTether, false);
            GP_ElectricFlail = new Equipment("Electric Flail", EquipType.GravmagPlatform, 1f, 1, AbilityManager.A_ElectricFlail, false);
            GP_MagneticBoomerang = new Equipment("Magnetic Boomerang", EquipType.GravmagPlatform, 1f, 1, AbilityManager.P_Boomerang, false);
            GP_EnergyHookSystem = new Equipment("Energy Hook System", EquipType.GravmagPlatform, 1f, 1, AbilityManager.M_EnergyHooks, false);
            GP_EnergyChainSystem = new Equipment("Energy Chain System", EquipType.GravmagPlatform, 1f, 1, AbilityManager.L_EnergyChain, false);
            GP_RepelTetherSystem = new Equipment("Repel Tether System", EquipType.GravmagPlatform, 1f, 1, AbilityManager.Def_RepelTethers, false);
            GP_CargoLoader = new Equipment("Cargo Loader", EquipType.GravmagPlatform, 1f, 1, AbilityManager.C_CargoLoader, false);
            GP_MassGrapple = new Equipment("Mass Grapple", EquipType.GravmagPlatform, 1f, 1, AbilityManager.F_MassGrapple, false);
            GP_ScrapnelGun = new Equipment("Scrapnel Gun", EquipType.GravmagPlatform, 1f, 1, AbilityManager.P_ScrapnelGun, false);
            GP_EnergyHarvester = new Equipment("Energy Harvester", EquipType.GravmagPlatform, 1f, 1, AbilityManager.Passive_HarnessEnergy, false);
            GP_MagneticAttractor = new Equipment("Magnetic Attractor", EquipType.GravmagPlatform, 1f, 1, AbilityManager.Passive_MagneticAttraction, false);
            GP_ProximityPlating = new Equipment("Proximity Plating", EquipType.GravmagPlatform, 1f, 1, AbilityManager.Passive_ProximityPlating, false);
            KD_JoustDrive = new Equipment("Joust Drive", EquipType.KineticDrive, 1f, 1, AbilityManager.A_Joust, false);
            KD_FlickFlail = new Equipment("Flick Flail", EquipType.KineticDrive, 1f, 1, AbilityManager.A_FlickFlail, false);
            KD_PounceDrive = new Equipment("Pounce Drive", EquipType.KineticDrive, 1f, 1, AbilityManager.M_Pounce, false);
            KD_VaultFlail = new Equipment("Vault Flail", EquipType.KineticDrive, 1f, 1, AbilityManager.P_VaultFlail, false);
            KD_TeleorbCannon = new Equipment("Teleorb Cannon", EquipType.KineticDrive, 1f, 1, AbilityManager.P_Teleorb, false);
            KD_GhostJoust = new Equipment("Ghost Joust", EquipType.KineticDrive, 1f, 1, AbilityManager.M_GhostJoust, false);
            KD_EngineRouter = new Equipment("Engine Router", EquipType.KineticDrive, 1f, 1, null, false, new StatModifier(StatType.EngineThrust, SubStatType.Max, 1f), new StatModifier(StatType.RotationSpeed, SubStatType.Max, -0.25f));
            KD_XDrive = new Equipment("X Drive", EquipType.KineticDrive, 1f, 1, AbilityManager.M_XStrike, false);
            KD_PhotonBat = new Equipment("Photon Bat", EquipType.KineticDrive, 1f, 1, AbilityManager.C_PhotonBat, false);
            KD_AdvancedAntiMinePlating = new Equipment("Advanced Anti Mine Plating", EquipType.KineticDrive, 1f, 1, AbilityManager.Passive_AdvancedAntiMinePlating, false);
            KD_PersistentDampeningDevice = new Equipment("Persistent Dampening Device", EquipType.KineticDrive, 1f, 1, AbilityManager.Passive_MinorDampeningField, false);
            KD_KineticHarvester = new Equipment("Kinetic Harvester", EquipType.KineticDrive, 1f, 1, AbilityManager.Passive_KineticHarvest, false);
            KD_ZealShielding = new Equipment("Zeal Shielding", EquipType.KineticDrive, 1f, 1, AbilityManager.Passive_ZealShielding, false);
            KD_MendingManeuvers = new Equipment("Mending Maneuvers", EquipType.KineticDrive, 1f, 1, AbilityManager.Passive_MendingManeuvers, false);
            KD_AgileShields = new Equipment("Agile Shields", EquipType.KineticDrive, 1f, 1, AbilityManager.Passive_AgileShielding, false);
            CD_PulseGenerator = new Equipment("Pulse Generator", EquipType.CasterDrive, 1f, 1, AbilityManager.A_CasterPulse, false);
            CD_ImpulseWaveGenerator = new Equipment("Impulse Wave Generator", EquipType.CasterDrive, 1f, 1, AbilityManager.M_CasterCharge, false);
            CD_ArcingEnergySystem = new Equipment("Arcing Energy System", EquipType.CasterDrive, 1f, 1, AbilityManager.L_SteppingEnergy, false);
            CD_SparkingCollider = new Equipment("Sparking Collider", EquipType.CasterDrive, 1f, 1, AbilityManager.P_Sparks, false);
            CD_SuperSineCollider = new Equipment("Super Sine Collider", EquipType.CasterDrive, 1f, 1, AbilityManager.P_SuperSineShot, false);
            CD_SpiralCollider = new Equipment("Spiral Collider", EquipType.CasterDrive, 1f, 1, AbilityManager.P_SpiralShot, false);
            CD_ConvergingCollider = new Equipment("Converging Collider", EquipType.CasterDrive, 1f, 1, AbilityManager.P_ConvergingShot, false);
            CD_BlossomCollider = new Equipment("Blossom Collider", EquipType.CasterDrive, 1f, 1, AbilityManager.P_BlossomShot, false);
            CD_EMPDevice = new Equipment("EMP Device", EquipType.CasterDrive, 1f, 1, AbilityManager.Passive_EMP, false, new StatModifier(StatType.OverloadDuration, SubStatType.Max, -0.25f));
            CD_ArcingReactor = new Equipment("Arcing Reactor", EquipType.CasterDrive, 1f, 1, AbilityManager.Passive_ArcingOverload, false);
            CD_EnergyShield = new Equipment("Energy Shield", EquipType.CasterDrive, 1f, 1, AbilityManager.Passive_EnergyShield, false);
            CD_AbsorbantShield = new Equipment("Absorbant Shield", EquipType.CasterDrive, 1f, 1, AbilityManager.Passive_AbsorbantShield, false);
            CD_OverkillConverter = new Equipment("Overkill Converter", EquipType.CasterDrive, 1f, 1, AbilityManager.Passive_Overkill, false);
            CD_UnstableBarrier = new Equipment("Unstable Barrier", EquipType.CasterDrive, 1f, 1, AbilityManager.Passive_UnstableBarrier, false);
            CD_ThermalCircuits = new Equipment("Thermal Circuits", EquipType.CasterDrive, 1f, 1, AbilityManager.Passive_ThermalCircuits, false);
            ME_DirectionalRepulse = new Equipment("Directional Repulse", EquipType.MassEmitter, 1f, 1, AbilityManager.A_DirectionalRepulse, false);
            ME_GravityFieldEmitter = new Equipment("Gravity Field Emitter", EquipType.MassEmitter, 1f, 1, AbilityManager.F_GravityField, false);
            ME_RepulseFieldEmitter = new Equipment("Repulse Field Emitter", EquipType.MassEmitter, 1f, 1, AbilityManager.F_RepulseField, false);
            ME_RepulseWaveDevice = new Equipment("Repulse Wave Device", EquipType.MassEmitter, 1f, 1, AbilityManager.Def_Repulse, false);
            ME_PlasmaWave = new Equipment("Plasma Wave", EquipType.MassEmitter, 1f, 1, AbilityManager.P_PlasmaWave, false);
            ME_EnergeticBurstDevice = new Equipment("Energetic Burst Device", EquipType.MassEmitter, 1f, 1, AbilityManager.F_EnergeticBurst, false);
            ME_PlasmaOrbLauncher = new Equipment("Plasma Orb Launcher", EquipType.MassEmitter, 1f, 1, AbilityManager.P_PlasmaOrb, false);
            ME_DampeningRing = new Equipment("Dampening Ring", EquipType.MassEmitter, 1f, 1, AbilityManager.F_DampeningRing, false);
            ME_NewtonianWaveGenerator = new Equipment("Newtonian Wave Generator", EquipType.MassEmitter, 1f, 1, AbilityManager.C_NewtonianWave, false);
            ME_StaticDischarge = new Equipment("Static Discharge", EquipType.MassEmitter, 1f, 1, AbilityManager.F_StaticDischarge, false);
            ME_DarkMatterOrbLauncher = new Equipment("Dark Matter Orb Launcher", EquipType.MassEmitter, 1f, 1, AbilityManager.P_DarkMatterOrb, false);
            ME_TractorBeam = new Equipment("Tractor Beam", EquipType.MassEmitter, 1f, 1, AbilityManager.C_TractorBeam, false);
            ME_GravectorBeam = new Equipment("Gravector Beam", EquipType.MassEmitter, 1f, 1, AbilityManager.L_GravectorBeam, false);
            ME_PersistentRepulsionDevice = new Equipment("Persistent Repulsion Device", EquipType.MassEmitter, 1f, 1, AbilityManager.Passive_MinorRepulsion, false);
            ME_ImplosiveCore = new Equipment("Implosive Core", EquipType.MassEmitter, 1f, 1, AbilityManager.Passive_ImplosiveDeath, false);
            ME_ViolentImpulses = new Equipment("Violent Impulses", EquipType.MassEmitter, 1f, 1, AbilityManager.Passive_ViolentImpulses, false);
            ME_RapidImpulses = new Equipment("Rapid Impulses", EquipType.MassEmitter, 1f, 1, AbilityManager.Passive_RapidImpulses, false);
            DA_Telepotentiator = new Equipment("Telepotentiator", EquipType.DimensionalArray, 1f, 1, AbilityManager.A_Telepotentiaton, false);
            DA_StarPortal = new Equipment("Star Portal", EquipType.DimensionalArray, 1f, 1, AbilityManager.F_SolarFlare, false);
            DA_CometPortal = new Equipment("Comet Portal", EquipType.DimensionalArray, 1f, 1, AbilityManager.P_Comet, false);
            DA_TimeFractureGenerator = new Equipment("Time Fracture Generator", EquipType.DimensionalArray, 1f, 1, AbilityManager.Def_FractureTime, false);
            DA_ConcurrentStreamConvergenceSystem = new Equipment("Concurrent Stream Convergence System", EquipType.DimensionalArray, 1f, 1, AbilityManager.D_ForkedPath, false);
            DA_RecallPortal = new Equipment("Recall Portal", EquipType.DimensionalArray, 1f, 1, AbilityManager.M_RecallBeacon, false);
            DA_DeployedEntityDisplacementSystem = new Equipment("Deployed Entity Displacement System", EquipType.DimensionalArray, 1f, 1, AbilityManager.M_SwapWithDeployed, false);
            DA_CapturePortalDevice = new Equipment("Capture Portal Device", EquipType.DimensionalArray, 1f, 1, AbilityManager.F_KirbyPortal, false);
            DA_GrowthRay = new Equipment("Growth Ray", EquipType.DimensionalArray, 1f, 1, AbilityManager.C_GrowthRay, false);
            DA_DistantIgnitionDevice = new Equipment("Distant Ignition Device", EquipType.DimensionalArray, 1f, 1, AbilityManager.F_DistantIgnition, false);
            DA_GravChaff = new Equipment("Grav Chaff", EquipType.DimensionalArray, 1f, 1, AbilityManager.F_WarpChaff, false);
            DA_CoreIgnitionDevice = new Equipment("Core Ignition Device", EquipType.DimensionalArray, 1f, 1, AbilityManager.Passive_IgniteCore, false);
            DA_CriticalTimeLoopDevice = new Equipment("Critical Time Loop Device", EquipType.DimensionalArray, 1f, 1, AbilityManager.Passive_CriticalTimeLoop, false);
            DA_DEAD = new Equipment("DEAD", EquipType.DimensionalArray, 1f, 1, AbilityManager.Passive_DEAD, false);
            DA_DICE = new Equipment("DICE", EquipType.DimensionalArray, 1f, 1, AbilityManager.Passive_DICE, false);
            C_DisruptorCone = new Equipment("Disruptor Cone", EquipType.Cloak, 1f, 1, AbilityManager.A_DisruptorCone, false);
            C_StealthBomberSignal = new Equipment("Stealth Bomber Signal", EquipType.Cloak, 1f, 1, AbilityManager.A_StealthBomberStrike, false);
            C_StealthModule = new Equipment("Stealth Module", EquipType.Cloak, 1f, 1, null, false, new StatModifier(StatType.Stealth, SubStatType.Max, 1f));
            C_VanishModule = new Equipment("Vanish Module", EquipType.Cloak, 1f, 1, AbilityManager.S_Vanish, false, new StatModifier(StatType.Stealth, SubStatType.Max, 0.5f));
            C_BlackNeedles = new Equipment("Black Needles", EquipType.Cloak, 1f, 1, AbilityManager.P_BlackNeedle, false);
            C_StealthMines = new Equipment("Stealth Mines", EquipType.Cloak, 1f, 1, AbilityManager.P_StealthMine, false);
            C_ASPRockets = new Equipment("ASP Rockets", EquipType.Cloak, 1f, 1, AbilityManager.P_ASPRocket, false);
            C_StealthBomb = new Equipment("Stealth Bomb", EquipType.Cloak, 1f, 1, AbilityManager.P_StealthBomb, false);
            C_StealthFieldGenerator = new Equipment("Stealth Field Generator", EquipType.Cloak, 1f, 1, AbilityManager.D_StealthFieldGenerator, false);
            C_StealthSentinels = new Equipment("Stealth Sentinels", EquipType.Cloak, 1f, 1, AbilityManager.P_StealthSentinels, false);
            C_ASPTurrets = new Equipment("ASP Turrets", EquipType.Cloak, 1f, 1, AbilityManager.D_ASPTurret, false);
            C_CloakingDevice = new Equipment("Cloaking Device", EquipType.Cloak, 1f, 1, AbilityManager.Passive_PersistentCloak, false, new StatModifier(StatType.Stealth, SubStatType.Max, 1f));
            C_AdvancedAvoidancePlating = new Equipment("Advanced Avoidance Plating", EquipType.Cloak, 1f, 1, AbilityManager.Passive_AdvancedAvoidancePlating, false);
            C_PeriliumSweepers = new Equipment("Perilium Sweepers", EquipType.Cloak, 1f, 1, null, false, new StatModifier(StatType.Stealth, SubStatType.Max, 0.5f));
            C_PeriliumPhasePlating = new Equipment("Perilium Phase Plating", EquipType.Cloak, 1f, 1, AbilityManager.Passive_PeriliumPhasing, false);
            C_Opportunizer = new Equipment("Opportunizer", EquipType.Cloak, 1f, 1, AbilityManager.Passive_OpportuneBlows, false);
            C_RIPPER = new Equipment("RIPPER", EquipType.Cloak, 1f, 1, AbilityManager.Passive_RIPPER, false);
            C_ShieldScrambler = new Equipment("Shield Scrambler", EquipType.Cloak, 1f, 1, AbilityManager.Passive_ScrambleShields, false);
            C_CloakAndDagger = new Equipment("Cloak And Dagger", EquipType.Cloak, 1f, 1, AbilityManager.Passive_CloakAndDagger, false);
            C_MN_ASPRockets = new Equipment("MN ASP Rockets", EquipType.MasterNode, 1f, 1, AbilityManager.P_InfiniteASPRocket, false);
            SS_DecoyFeintDevice = new Equipment("Decoy Feint Device", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.A_DecoyFeint, false);
            SS_RadialDecoyProjector = new Equipment("Radial Decoy Projector", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.A_DecoyRing, false);
            SS_PhysicalDecoyLauncher = new Equipment("Physical Decoy Launcher", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.A_ProjectDecoy, false);
            SS_TacticalTelportationDevice = new Equipment("Tactical Telportation Device", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.M_SpookSwoop, false);
            SS_TacticalTeleportationFeintDevice = new Equipment("Tactical Teleportation Feint Device", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.S_SwoopFeint, false);
            SS_ExplosiveDecoy = new Equipment("Explosive Decoy", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.D_ExplosiveDecoy, false);
            SS_HoloportationDevice = new Equipment("Holoportation Device", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.M_Holoport, false);
            SS_RedirectBeam = new Equipment("Redirect Beam", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.L_RedirectBeam, false);
            SS_FragilityFieldEmitter = new Equipment("Fragility Field Emitter", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.F_FragilityField, false);
            SS_DetonateDecoyRelay = new Equipment("Detonate Decoy Relay", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.F_DetonateDecoys, false);
            SS_NanoClusterRockets = new Equipment("Nano Cluster Rockets", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.P_NanoCluster, false);
            SS_MirroredDecoyProjector = new Equipment("Mirrored Decoy Projector", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.S_MirroredDecoy, false);
            SS_DecoyProjector = new Equipment("Decoy Projector", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.D_DecoyProjector, false);
            SS_FeignDeathDevice = new Equipment("Feign Death Device", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.Passive_FeignDeath, false);
            SS_ReflectedDecoyProjector = new Equipment("Reflected Decoy Projector", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.Passive_ReflectedDecoy, false);
            SS_DisablingMineCores = new Equipment("Disabling Mine Cores", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.Passive_DisablingMineCores, false);
            SS_DeceptiveWarheads = new Equipment("Deceptive Warheads", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.Passive_DeceptiveWarheads, false);
            SS_PredatorSystem = new Equipment("Predator System", EquipType.SubterfugeSystems, 1f, 1, AbilityManager.Passive_PredatorSystem, false);
            GA_SmartGatling = new Equipment("Smart Gatling", EquipType.GeminiArray, 1f, 1, AbilityManager.P_SmartGatling, false);
            GAB_GeminiLaserCannon = new Equipment("Gemini Laser Cannon", EquipType.GeminiArray, 1f, 1, AbilityManager.L_Gemini, false);
            GAB_GeminiLash = new Equipment("Gemini Lash", EquipType.GeminiArray, 1f, 1, AbilityManager.C_GeminiLash, false);
            GAB_GeminiTrail = new Equipment("Gemini Trail", EquipType.GeminiArray, 1f, 1, AbilityManager.P_GeminiTrail, false);
            GAC_MatterDisplacementSystem = new Equipment("Matter Displacement System", EquipType.GeminiArray, 1f, 1, AbilityManager.M_Displace, false);
            GAC_DampeningLaserArray = new Equipment("Dampening Laser Array", EquipType.GeminiArray, 1f, 1, AbilityManager.G_DampeningBeams, false);
            GAC_BeaconDetonationSystem = new Equipment("Beacon Detonation System", EquipType.GeminiArray, 1f, 1, AbilityManager.G_DetonateBeacons, false);
            GAC_ShieldDisableSignalArray = new Equipment("Shield Disable Signal Array", EquipType.GeminiArray, 1f, 1, AbilityManager.G_SabotageShields, false);
            GAC_GravityFieldSystem = new Equipment("Gravity Field System", EquipType.GeminiArray, 1f, 1, AbilityManager.G_Attract, false);
            GAC_DisableSignalArray = new Equipment("Disable Signal Array", EquipType.GeminiArray, 1f, 1, AbilityManager.G_SabotageSystems, false);
            GAC_DisarmSignalArray = new Equipment("Disarm Signal Array", EquipType.GeminiArray, 1f, 1, AbilityManager.G_SabotageWeapons, false);
            GAC_HeatSinkDisableSignalArray = new Equipment("Heat Sink Disable Signal Array", EquipType.GeminiArray, 1f, 1, AbilityManager.G_SabotageHeatSink, false);
            GAC_ShieldSiphoningSystem = new Equipment("Shield Siphoning System", EquipType.GeminiArray, 1f, 1, AbilityManager.G_SiphonShields, false);
            GAC_GrappleChainSystem = new Equipment("Grapple Chain System", EquipType.GeminiArray, 1f, 1, AbilityManager.G_GrappleChain, false);
            GAC_SmartRockets = new Equipment("Smart Rockets", EquipType.GeminiArray, 1f, 1, AbilityManager.P_SmartRocket, false);
            GAC_GeminiSeekerSalvos = new Equipment("Gemini Seeker Salvos", EquipType.GeminiArray, 1f, 1, AbilityManager.P_GeminiSeekers, false);
            GAC_FractionalCannon = new Equipment("Fractional Cannon", EquipType.GeminiArray, 1f, 1, AbilityManager.G_FractionalCannon, false);
            GAP_DeadlyBeacons = new Equipment("Deadly Beacons", EquipType.GeminiArray, 1f, 1, AbilityManager.Passive_DeadlyBeacons, false);
            GAP_MigratingBeacons = new Equipment("Migrating Beacons", EquipType.GeminiArray, 1f, 1, AbilityManager.Passive_MigrateBeacons, false);
            GAP_PiercingBeacons = new Equipment("Piercing Beacons", EquipType.GeminiArray, 1f, 1, AbilityManager.Passive_PiercingBeacons, false);
            GAP_RecycleBeacons = new Equipment("Recycle Beacons", EquipType.GeminiArray, 1f, 1, AbilityManager.Passive_RecycleBeacons, false);
            AW_ATS = new Equipment("ATS", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.A_TargetLock, false);
            AW_SwarmerSalvos = new Equipment("Swarmer Salvos", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_Swarmers, false);
            AW_MissleSalvos = new Equipment("Missle Salvos", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_MissleSalvo, false);
            AW_WebRockets = new Equipment("Web Rockets", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_WebRocket, false);
            AW_TriBeamShot = new Equipment("Tri Beam Shot", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_TriBeamShot, false);
            AW_HeavyGatlingLaserCannon = new Equipment("Heavy Gatling Laser Cannon", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_HeavyGatlingLaserCannon, false);
            AW_HeavyShotgun = new Equipment("Heavy Shotgun", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_HeavyShotgun, false);
            AW_ClusterBombLauncher = new Equipment("Cluster Bomb Launcher", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_ClusterBomb, false);
            AW_TheRocket = new Equipment("The Rocket", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.M_TheRocket, false);
            AW_CruiserStrikeSignal = new Equipment("Cruiser Strike Signal", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.F_CruiserStrike, false);
            AW_HeavyDualCannon = new Equipment("Heavy Dual Cannon", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_DualCannon, false);
            AW_PhotonSalvo = new Equipment("Photon Salvo", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_PhotonSalvo, false);
            AW_NX180360 = new Equipment("NX180360", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_NX180360, false);
            AW_EchoTurrets = new Equipment("Echo Turrets", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.D_EchoTurrets, false);
            AW_TimeBomb = new Equipment("Time Bomb", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_TimeBomb, false);
            AW_GhostRocket = new Equipment("Ghost Rocket", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.P_GhostRocket, false);
            AW_TacticalWeaponsBooster = new Equipment("Tactical Weapons Booster", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_TacticalWeaponsBoost, false);
            AW_PayloadEjectionSystem = new Equipment("Payload Ejection System", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_DumpPayload, false);
            AW_AdvancedDampeningWarheads = new Equipment("Advanced Dampening Warheads", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_ArachnidWarheads, false);
            AW_AdvancedThermalWarheads = new Equipment("Advanced Thermal Warheads", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_AdvancedThermalWarheads, false);
            AW_AdvancedSappingWarheads = new Equipment("Advanced Sapping Warheads", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_AdvancedSappingWarheads, false);
            AW_AdvancedChargedWarheads = new Equipment("Advanced Charged Warheads", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_AdvancedChargedWarheads, false);
            AW_AdvancedDamageAmp = new Equipment("Advanced Damage Amp", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_AdvancedDamageAmp, false);
            AW_AdvancedLaserAmp = new Equipment("Advanced Laser Amp", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_AdvancedLaserAmp, false);
            AW_AdvancedAEAmp = new Equipment("Advanced AE Amp", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_AdvancedAEAmp, false);
            AW_HostileQuicken = new Equipment("Hostile Quicken", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_HostileQuicken, false);
            AW_OptimizedWeaponry = new Equipment("Optimized Weaponry", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_EfficientHostility, false);
            AW_SiphoningWarheads = new Equipment("Siphoning Warheads", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_SiphonWarheads, false);
            AW_SiphoningMineCores = new Equipment("Siphoning Mine Cores", EquipType.AdvancedWeapons, 1f, 1, AbilityManager.Passive_SiphonMineCores, false);
            HW_MineLayer = new Equipment("Mine Layer", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.A_MineLayer, false);
            HW_SentinelMines = new Equipment("Sentinel Mines", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.P_SentinelMine, false);
            HW_RemoteMines = new Equipment("Remote Mines", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.P_RemoteMine, false);
            HW_PounceMines = new Equipment("Pounce Mines", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.P_PounceMine, false);
            HW_XBeamEmitters = new Equipment("X Beam Emitters", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.P_XBeamEmitter, false);
            HW_EnergyBarrierEmitters = new Equipment("Energy Barrier Emitters", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.P_EnergyBarrier, false);
            HW_TetherBuoy = new Equipment("Tether Buoy", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.D_TetherBuoy, false);
            HW_LaserSnapBuoy = new Equipment("Laser Snap Buoy", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.D_LaserSnapBuoy, false);
            HW_ShieldGenerator = new Equipment("Shield Generator", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.D_ShieldGenerator, false);
            HW_LongbowTurret = new Equipment("Longbow Turret", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.D_LongbowTurret, false);
            HW_MercurialBeamTurret = new Equipment("Mercurial Beam Turret", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.D_MercurialBeamTurret, false);
            HW_TriShotTurret = new Equipment("Tri Shot Turret", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.D_TriShotTurret, false);
            HW_GatlingTurret = new Equipment("Gatling Turret", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.D_GatlingTurret, false);
            HW_ScannerBuoy = new Equipment("Scanner Buoy", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.D_ScannerBuoy, false);
            HW_HealBuoy = new Equipment("Heal Buoy", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.D_HealBuoy, false);
            HW_SnareBuoy = new Equipment("Snare Buoy", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.D_SnareBuoy, false);
            HW_RocketOnARope = new Equipment("Rocket On A Rope", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.M_RocketOnARope, false);
            HW_AuxiliaryShielding = new Equipment("Auxiliary Shielding", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.Passive_AuxiliaryShielding, false);
            HW_AdvancedThermalMineCores = new Equipment("Advanced Thermal Mine Cores", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.Passive_AdvancedThermalMineCores, false);
            HW_AdvancedSappingMineCores = new Equipment("Advanced Sapping Mine Cores", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.Passive_AdvancedSappingMineCores, false);
            HW_AdvancedChargedMineCores = new Equipment("Advanced Charged Mine Cores", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.Passive_AdvancedChargedMineCores, false);
            HW_SHARE = new Equipment("SHARE", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.Passive_SHARE, false);
            HW_AgileDeployment = new Equipment("Agile Deployment", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.Passive_AgileDeployment, false);
            HW_BattleHardenedDeployables = new Equipment("Battle Hardened Deployables", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.Passive_BattleHardenedDeployables, false);
            HW_DeployableAuxThrusters = new Equipment("Deployable Aux Thrusters", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.Passive_DeployableAuxThrusters, false);
            HW_MendingPayloads = new Equipment("Mending Payloads", EquipType.HeavyWeaponsPlatform, 1f, 1, AbilityManager.Passive_MendingPayloads, false);
            T_HomingMissleTurret = new Equipment("Homing Missle Turret", EquipType.Turret, 1f, 1, AbilityManager.A_MissleTurret, false);
            T_TriMineLauncher = new Equipment("Tri Mine Launcher", EquipType.Turret, 1f, 1, AbilityManager.A_TriMine, false);
            T_ShieldShiftingDevice = new Equipment("Shield Shifting Device", EquipType.Turret, 1f, 1, AbilityManager.A_ShiftShields, false);
            T_PIN = new Equipment("PIN", EquipType.Turret, 1f, 1, AbilityManager.A_PIN, false);
            T_AntiProjectileLaserTurret = new Equipment("Anti Projectile Laser Turret", EquipType.Turret, 1f, 1, AbilityManager.Def_LaserDefenseSystem, false);
            T_BackFireCannon = new Equipment("Back Fire Cannon", EquipType.Turret, 1f, 1, AbilityManager.P_ChemicalWarhead, false);
            T_FrictionBeamCannon = new Equipment("Friction Beam Cannon", EquipType.Turret, 1f, 1, AbilityManager.L_FrictionBeam, false);
            T_IlliadMissleLauncher = new Equipment("Illiad Missle Launcher", EquipType.Turret, 1f, 1, AbilityManager.P_IlliadMissle, false);
            T_MaintenanceBeamDevice = new Equipment("Maintenance Beam Device", EquipType.Turret, 1f, 1, AbilityManager.Def_MaintenanceBeam, false);
            T_FortifyStructureDevice = new Equipment("Fortify Structure Device", EquipType.Turret, 1f, 1, AbilityManager.Def_FortifyStructures, false);
            T_DeployedEntityGatheringSystem = new Equipment("Deployed Entity Gathering System", EquipType.Turret, 1f, 1, AbilityManager.M_GatherDeployed, false);
            T_RetaliationLaserSystem = new Equipment("Retaliation Laser System", EquipType.Turret, 1f, 1, AbilityManager.Def_RLS, false);
            T_ContraNova = new Equipment("Contra Nova", EquipType.Turret, 1f, 1, AbilityManager.P_ContraNova, false);
            T_SalvageDevice = new Equipment("Salvage Device", EquipType.Turret, 1f, 1, AbilityManager.Passive_Salvage, false);
            T_ActiveLaserDefenseSystem = new Equipment("Active Laser Defense System", EquipType.Turret, 1f, 1, AbilityManager.Passive_ActiveLaserDefense, false);
            T_ReplaySalvo = new Equipment("Replay Salvo", EquipType.Turret, 1f, 1, AbilityManager.Passive_ReplaySalvo, false);
            T_ReactiveShield = new Equipment("Reactive Shield", EquipType.Turret, 1f, 1, AbilityManager.Passive_ReactiveShielding, false);
            Cor_TimeMacro = new Equipment("Time Macro", EquipType.Corona, 1f, 1, AbilityManager.Sage_TimeSwell, false).SetCost(SageAbilityCost);
            Cor_SurgeMacro = new Equipment("Surge Macro", EquipType.Corona, 1f, 1, AbilityManager.Sage_SageSurge, false).SetCost(SageAbilityCost);
            Cor_ShieldMacro = new Equipment("Shield Macro", EquipType.Corona, 1f, 1, AbilityManager.Sage_SageCircle, false).SetCost(SageAbilityCost);
            Cor_MartyrMacro = new Equipment("Martyr Macro", EquipType.Corona, 1f, 1, AbilityManager.Sage_MartyrField, false).SetCost(SageAbilityCost);
            Cor_BreakMacro = new Equipment("Break Macro", EquipType.Corona, 1f, 1, AbilityManager.Sage_Break, false).SetCost(SageAbilityCost);
            Cor_SightMacro = new Equipment("Sight Macro", EquipType.Corona, 1f, 1, AbilityManager.Sage_Sight, false).SetCost(SageAbilityCost);
            Cor_WaveMacro = new Equipment("Wave Macro", EquipType.Corona, 1f, 1, AbilityManager.Sage_Wave, false).SetCost(SageAbilityCost);
            Cor_NovaMacro = new Equipment("Nova Macro", EquipType.Corona, 1f, 1, AbilityManager.Sage_Nova, false).SetCost(SageAbilityCost);
            Cor_TranslocateMacro = new Equipment("Translocate Macro", EquipType.Corona, 1f, 1, AbilityManager.Sage_Translocate, false).SetCost(SageAbilityCost);
            Cor_SteadfastThread = new Equipment("Steadfast Thread", EquipType.Corona, 1f, 1, AbilityManager.Passive_SteadfastThread, false).SetCost(SagePassiveCost);
            Cor_Amplifier = new Equipment("Amplifier", EquipType.Corona, 1f, 1, AbilityManager.Passive_Amplifier, false).SetCost(SagePassiveCost);
            Cor_BlackSnake = new Equipment("Black Snake", EquipType.Corona, 1f, 1, AbilityManager.Passive_BlackSnake, false).SetCost(SagePassiveCost);
            Cor_StubbornThread = new Equipment("Stubborn Thread", EquipType.Corona, 1f, 1, AbilityManager.Passive_StubbornThread, false).SetCost(SagePassiveCost);
            Cor_SwiftSoul = new Equipment("Swift Soul", EquipType.Corona, 1f, 1, AbilityManager.Passive_SwiftSoul, false).SetCost(SagePassiveCost);
            Cor_Salvation = new Equipment("Salvation", EquipType.Corona, 1f, 1, AbilityManager.Passive_Salvation, false).SetCost(SagePassiveCost);
            Cor_Transcendency = new Equipment("Transcendency", EquipType.Corona, 1f, 1, AbilityManager.Passive_Transcendence, false).SetCost(SagePassiveCost);
            AV_Fortifications = new Equipment("Fortifications", EquipType.ArsenalVeterancy, 1f, 1, AbilityManager.Passive_Fortifications, false).SetCost(VeterancyCost);
            AV_FlyingFortress = new Equipment("Flying Fortress", EquipType.ArsenalVeterancy, 1f, 1, AbilityManager.Passive_FlyingFortress, false).SetCost(VeterancyCost);
            AV_SelflessSupportSystems = new Equipment("Selfless Support Systems", EquipType.ArsenalVeterancy, 1f, 1, AbilityManager.Passive_SelflessSupport, false).SetCost(VeterancyCost);
            AV_SecurityShielding = new Equipment("Security Shielding", EquipType.ArsenalVeterancy, 1f, 1, AbilityManager.Passive_SecurityShielding, false).SetCost(VeterancyCost);
            AV_SupportSystems = new Equipment("Support Systems", EquipType.ArsenalVeterancy, 1f, 1, AbilityManager.Passive_SupportSystems, false).SetCost(VeterancyCost);
            AV_Solitaire = new Equipment("Solitaire", EquipType.ArsenalVeterancy, 1f, 1, AbilityManager.Passive_Solitaire, false).SetCost(VeterancyCost);
            AV_AdvancedScanner = new Equipment("Advanced Scanner", EquipType.ArsenalVeterancy, 1f, 1, null, false, new StatModifier(StatType.StealthDetection, SubStatType.Max, 3f)).SetCost(VeterancyCost);
            AV_Mothership = new Equipment("Mothership", EquipType.ArsenalVeterancy, 1f, 1, AbilityManager.Passive_Mothership, false).SetCost(VeterancyCost);
            AV_Entanglement = new Equipment("Entanglement", EquipType.ArsenalVeterancy, 1f, 1, AbilityManager.Passive_Entanglement, false).SetCost(VeterancyCost);
            CV_ChargedCasterCore = new Equipment("Charged Caster Core", EquipType.CasterVeterancy, 1f, 1, AbilityManager.P_ChargedCasterCore, false).SetCost(VeterancyCost);
            CV_Continuity = new Equipment("Continuity", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_Continuity, false).SetCost(VeterancyCost);
            CV_BouncePlating = new Equipment("Bounce Plating", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_BouncePlating, false).SetCost(VeterancyCost);
            CV_Battery = new Equipment("Battery", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_Battery, false).SetCost(VeterancyCost);
            CV_TempralTuning = new Equipment("Tempral Tuning", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_TempralTuning, false).SetCost(VeterancyCost);
            CV_Ultimamp = new Equipment("Ultimamp", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_Ultimamp, false).SetCost(VeterancyCost);
            CV_GlassCannon = new Equipment("Glass Cannon", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_GlassCannon, false).SetCost(VeterancyCost);
            CV_Ohmwrecker = new Equipment("Ohmwrecker", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_Ohmwrecker, false, new StatModifier(StatType.OverloadDuration, SubStatType.Max, -0.75f)).SetCost(VeterancyCost);
            CV_AdditionModule = new Equipment("Addition Module", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_AdditionModule, false).SetCost(VeterancyCost);
            CV_DivisionModule = new Equipment("Division Module", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_DivisionModule, false).SetCost(VeterancyCost);
            CV_SubtractionModule = new Equipment("Subtraction Module", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_SubtractionModule, false).SetCost(VeterancyCost);
            CV_MultiplicationModule = new Equipment("Multiplication Module", EquipType.CasterVeterancy, 1f, 1, AbilityManager.Passive_MultiplicationModule, false).SetCost(VeterancyCost);
            GV_ResonantSaw = new Equipment("Resonant Saw", EquipType.GrapplerVeterancy, 1f, 1, AbilityManager.Passive_ResonantSaw, false).SetCost(VeterancyCost);
            GV_XPlating = new Equipment("X Plating", EquipType.GrapplerVeterancy, 1f, 1, AbilityManager.Passive_InertialPlating, false).SetCost(VeterancyCost);
            GV_ReliableWeaponry = new Equipment("Reliable Weaponry", EquipType.GrapplerVeterancy, 1f, 1, AbilityManager.Passive_ReliableWeaponry, false).SetCost(VeterancyCost);
            GV_FallbackShielding = new Equipment("Fallback Shielding", EquipType.GrapplerVeterancy, 1f, 1, AbilityManager.Passive_FallbackShielding, false).SetCost(VeterancyCost);
            GV_Guardian = new Equipment("Guardian", EquipType.GrapplerVeterancy, 1f, 1, AbilityManager.Passive_Guardian, false).SetCost(VeterancyCost);
            GV_ReinforcedPlating = new Equipment("Reinforced Plating", EquipType.GrapplerVeterancy, 1f, 1, AbilityManager.Passive_ReinforcedPlating, false).SetCost(VeterancyCost);
            GV_ShieldAmplifier = new Equipment("Shield Amplifier", EquipType.GrapplerVeterancy, 1f, 1, AbilityManager.Passive_ShieldAmplifier, false).SetCost(VeterancyCost);
            GV_CorrosiveStrikes = new Equipment("Corrosive Strikes", EquipType.GrapplerVeterancy, 1f, 1, AbilityManager.Passive_CorrosiveStrikes, false).SetCost(VeterancyCost);
            GV_ImpulseControl = new Equipment("Impulse Control", EquipType.GrapplerVeterancy, 1f, 1, AbilityManager.Passive_ImpulseControl, false).SetCost(VeterancyCost);
            FV_TopGun = new Equipment("Top Gun", EquipType.FighterVeterancy, 1f, 1, AbilityManager.Passive_TopGun, false).SetCost(VeterancyCost);
            FV_SlipPlating = new Equipment("Slip Plating", EquipType.FighterVeterancy, 1f, 1, AbilityManager.Passive_SlipPlating, false).SetCost(VeterancyCost);
            FV_FrictiveShield = new Equipment("Frictive Shield", EquipType.FighterVeterancy, 1f, 1, null, false, new StatModifier(StatType.Shield, SubStatType.Max, -0.75f), new StatModifier(StatType.Shield, SubStatType.Regen, 1f)).SetCost(VeterancyCost);
            FV_CrashPlating = new Equipment("Crash Plating", EquipType.FighterVeterancy, 1f, 1, AbilityManager.Passive_CrashPlating, false).SetCost(VeterancyCost);
            FV_Firebrand = new Equipment("Firebrand", EquipType.FighterVeterancy, 1f, 1, AbilityManager.Passive_Firebrand, false).SetCost(VeterancyCost);
            FV_HeatBleed = new Equipment("Heat Bleed", EquipType.FighterVeterancy, 1f, 1, AbilityManager.Passive_HeatBleed, false).SetCost(VeterancyCost);
            FV_HawkDrive = new Equipment("Hawk Drive", EquipType.FighterVeterancy, 1f, 1, AbilityManager.Passive_Hawk, false).SetCost(VeterancyCost);
            FV_StellarShielding = new Equipment("Stellar Shielding", EquipType.FighterVeterancy, 1f, 1, AbilityManager.Passive_StellarShielding, false).SetCost(VeterancyCost);
            FV_Economizer = new Equipment("Economizer", EquipType.FighterVeterancy, 1f, 1, AbilityManager.Passive_Economizer, false).SetCost(VeterancyCost);
            RV_Shroud = new Equipment("Shroud", EquipType.RogueVeterancy, 1f, 1, AbilityManager.Passive_Shroud, false).SetCost(VeterancyCost);
            RV_MendingPerlite = new Equipment("Mending Perlite", EquipType.RogueVeterancy, 1f, 1, AbilityManager.Passive_MendingPerlite, false).SetCost(VeterancyCost);
            RV_MendingBeacons = new Equipment("Mending Beacons", EquipType.RogueVeterancy, 1f, 1, AbilityManager.Passive_MendingBeacons, false).SetCost(VeterancyCost);
            RV_PhasedPerlite = new Equipment("Phased Perlite", EquipType.RogueVeterancy, 1f, 1, AbilityManager.Passive_PhasedPerlite, false).SetCost(VeterancyCost);
            RV_AdvancedStealthModule = new Equipment("Advanced Stealth Module", EquipType.RogueVeterancy, 1f, 1, null, false, new StatModifier(StatType.Stealth, SubStatType.Max, 3f)).SetCost(VeterancyCost);
            RV_AuxProjectors = new Equipment("Aux Projectors", EquipType.RogueVeterancy, 1f, 1, AbilityManager.Passive_AuxProjectors, false).SetCost(VeterancyCost);
            RV_PrismPlating = new Equipment("Prism Plating", EquipType.RogueVeterancy, 1f, 1, AbilityManager.Passive_PrismPlating, false).SetCost(VeterancyCost);
            RV_CorrosiveBeacons = new Equipment("Corrosive Beacons", EquipType.RogueVeterancy, 1f, 1, AbilityManager.Passive_CorrosiveBeacons, false).SetCost(VeterancyCost);
            RV_Healograms = new Equipment("Healograms", EquipType.RogueVeterancy, 1f, 1, AbilityManager.Passive_Healograms, false).SetCost(VeterancyCost);
            RV_InsulatedPerlite = new Equipment("Insulated Perlite", EquipType.RogueVeterancy, 1f, 1, AbilityManager.Passive_InsulatedPerlite, false).SetCost(VeterancyCost);
            R_PositiveParticleLauncher = new Equipment("Positive Particle Launcher", EquipType.RostrumNode, 1f, 1, AbilityManager.R_PositiveParticle, false);
            R_NegativeParticleLauncher = new Equipment("Negative Particle Launcher", EquipType.RostrumNode, 1f, 1, AbilityManager.R_NegativeParticle, false);
            R_NeutralParticleLauncher = new Equipment("Neutral Particle Launcher", EquipType.RostrumNode, 1f, 1, AbilityManager.R_NeutralParticle, false);
            R_GrowthBeam = new Equipment("Growth Beam", EquipType.RostrumNode, 1f, 1, AbilityManager.R_GrowthBeam, false);
            R_AntimatterLaser = new Equipment("Antimatter Laser", EquipType.RostrumNode, 1f, 1, AbilityManager.R_AntiMatterLaser, false);
            R_TimeDeathBurst = new Equipment("Time Death Burst", EquipType.RostrumNode, 1f, 1, AbilityManager.R_TimeParticleDeathBurst, false);
            R_DarkEnergyFlick = new Equipment("Dark Energy Flick", EquipType.RostrumNode, 1f, 1, AbilityManager.R_DarkEnergyFlick, false);
            R_DarkEnergyStop = new Equipment("Dark Energy Stop", EquipType.RostrumNode, 1f, 1, AbilityManager.R_DarkEnergyStop, false);
            R_TFreezeBeam = new Equipment("T Freeze Beam", EquipType.RostrumNode, 1f, 1, AbilityManager.R_TFreezeBeam, false);
            R_TFreezeNova = new Equipment("T Freeze Nova", EquipType.RostrumNode, 1f, 1, AbilityManager.R_TFreezeNova, false);
            R_ParticleLauncher = new Equipment("Particle Launcher", EquipType.RostrumNode, 1f, 1, AbilityManager.R_ParticleLauncher, false);
            R_ParticleLaunchLine = new Equipment("Particle Launch Line", EquipType.RostrumNode, 1f, 1, AbilityManager.R_ParticleLaunchLine, false);
            R_ParticleSplit = new Equipment("Particle Split", EquipType.RostrumNode, 1f, 1, AbilityManager.R_ParticleSplit, false);
            R_PixelCannon = new Equipment("Pixel Cannon", EquipType.RostrumNode, 1f, 1, AbilityManager.R_PixelCannon, false);
            R_LightSwitch = new Equipment("Light Switch", EquipType.RostrumNode, 1f, 1, AbilityManager.R_LightsOn, false);
            Race_SpeedPowerUp = new Equipment("Speed Power Up", EquipType.MasterNode, 1f, 1, AbilityManager.Race_SpeedPowerUp, false);
            Race_WeaponsPowerUp = new Equipment("Weapons Power Up", EquipType.MasterNode, 1f, 1, AbilityManager.Race_WeaponsPowerUp, false);
            Race_RepairPowerUp = new Equipment("Repair Power Up", EquipType.MasterNode, 1f, 1, AbilityManager.Race_RepairPowerUp, false);
            GaragePowerUp = new Equipment("Garage Power Up", EquipType.MasterNode, 1f, 1, AbilityManager.GarageRepair, false);
            MN_PowerHubWithoutReload = new PowerHub("Power Hub Without Reload", EquipType.MasterNode, 1f, 1, 1f, 1f, 1f, 1f, 0f, 0f, false);
            MN_AdvancedPowerHubWithoutReload = new PowerHub("Advanced Power Hub Without Reload", EquipType.MasterNode, 1f, 1, 1f, 1f, 1f, 1f, 0f, 0f, false);
            MN_EnergyMax5 = new Equipment("Energy Max 5", EquipType.MasterNode, 5f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.Max, 1f));
            MN_EnergyRegen5 = new Equipment("Energy Regen 5", EquipType.MasterNode, 5f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.Regen, 1f));
            MN_EnergyOverMax2 = new Equipment("Energy Over Max 2", EquipType.MasterNode, 2f, 1, null, false, new StatModifier(StatType.Energy, SubStatType.OverMax, 1f));
            MN_ManueverabilityNerfVeryLight = new Equipment("Manueverability Nerf Very Light", EquipType.MasterNode, 1f, 1, null, false, new StatModifier(StatType.Manueverability, SubStatType.Max, -0.25f));
            MN_ManueverabilityNerfLight = new Equipment("Manueverability Nerf Light", EquipType.MasterNode, 1f, 1, null, false, new StatModifier(StatType.Manueverability, SubStatType.Max, -0.5f));
            MN_ManueverabilityNerfMedium = new Equipment("Manueverability Nerf Medium", EquipType.MasterNode, 1f, 1, null, false, new StatModifier(StatType.Manueverability, SubStatType.Max, -0.75f));
            MN_HeatMax5 = new Equipment("Heat Max 5", EquipType.MasterNode, 5f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.Max, 1f));
            MN_HeatRegen5 = new Equipment("Heat Regen 5", EquipType.MasterNode, 5f, 1, null, false, new StatModifier(StatType.Heat, SubStatType.AbsoluteRegen, 1f));
            MN_ShieldMax5 = new Equipment("Shield Max 5", EquipType.MasterNode, 5f, 1, null, false, new StatModifier(StatType.Shield, SubStatType.Max, 1f));
            MN_ShieldRegen5 = new Equipment("Shield Regen 5", EquipType.MasterNode, 5f, 1, null, false, new StatModifier(StatType.Shield, SubStatType.Regen, 1f));
            MN_ScannerRelay = new Equipment("Scanner Relay", EquipType.MasterNode, 1f, 1, AbilityManager.S_MN_BaseScannerCone, false);
            MN_DroneBay = new Equipment("Drone Bay", EquipType.MasterNode, 1f, 1, AbilityManager.D_MN_BaseDrone, false);
            MN_BaseHubRepulse = new Equipment("Base Hub Repulse", EquipType.MasterNode, 1f, 1, AbilityManager.Def_BaseHubRepulse, false);
            MN_BaseHubResupply = new Equipment("Base Hub Resupply", EquipType.MasterNode, 1f, 1, AbilityManager.Def_BaseHubResupply, false);
            MN_RepulsorCone = new Equipment("Repulsor Cone", EquipType.MasterNode, 1f, 1, AbilityManager.Def_RepulsorCone, false);
            MN_LaserDefenseStaticDischarge = new Equipment("Laser Defense Static Discharge", EquipType.MasterNode, 1f, 1, AbilityManager.F_MN_StaticDischarge, false);
            MN_Scale1 = new Equipment("Scale 1", EquipType.MasterNode, 1f, 1, null, false, new StatModifier(StatType.ScaleMultiplier, SubStatType.Max, 1f));
            MN_TrenchExplosion = new Equipment("Trench Explosion", EquipType.MasterNode, 1f, 1, AbilityManager.Trench_Explosion, false);
            MN_TrenchDualCannon = new Equipment("Trench Dual Cannon", EquipType.MasterNode, 1f, 1, AbilityManager.P_MN_DualCannon, false);
            MN_BarrelDeath = new Equipment("Barrel Death", EquipType.MasterNode, 1f, 1, AbilityManager.MN_BarrelDeath, false);
            MN_RocketOnARopeDeath = new Equipment("Rocket On A Rope Death", EquipType.MasterNode, 1f, 1, AbilityManager.MN_RocketOnARopeDeath, false);
            MN_SO_AgroThrusters = new Equipment("SO Agro Thrusters", EquipType.MasterNode, 1f, 1, AbilityManager.MN_SO_DeployAgroThrusters, false);
            MN_ScannerBuoyCone = new Equipment("Scanner Buoy Cone", EquipType.MasterNode, 1f, 1, AbilityManager.S_MN_ScannerBuoyCone, false);
            MN_DecoyProjectorAbility = new Equipment("Decoy Projector Ability", EquipType.MasterNode, 1f, 1, AbilityManager.MN_DecoyProjector, false);
            MN_QuarterSpeed = new Equipment("Quarter Speed", EquipType.MasterNode, 1f, 1, null, false, new StatModifier(StatType.Speed, SubStatType.Max, -0.75f));
            MN_AttachAtmosphere = new Equipment("Attach Atmosphere", EquipType.MasterNode, 1f, 1, AbilityManager.MN_AttachAtmosphere, false);
            MN_AttachSmoke = new Equipment("Attach Smoke", EquipType.MasterNode, 1f, 1, AbilityManager.MN_AttachSmoke, false);
            MN_PoisonCoffin = new Equipment("Poison Coffin", EquipType.MasterNode, 1f, 1, AbilityManager.MN_PoisonCoffin, false);
            MN_FireCoffinNova = new Equipment("Fire Coffin Nova", EquipType.MasterNode, 1f, 1, AbilityManager.MN_FireCoffinNova, false);
            MN_BEVOCharge = new Equipment("BEVO Charge", EquipType.MasterNode, 1f, 1, AbilityManager.MN_BEVOCharge, false);
            MN_StealthPulse = new Equipment("Stealth Pulse", EquipType.MasterNode, 1f, 1, AbilityManager.MN_StealthPulse, false);
            MN_BebopNonPen = new Equipment("Bebop Non Pen", EquipType.MasterNode, 1f, 1, AbilityManager.MN_BebopNonPen, false);
            MN_TowerLaser = new Equipment("Tower Laser", EquipType.MasterNode, 1f, 1, AbilityManager.MN_TowerLaser, false);
            MN_MissileSalvoHalfRange = new Equipment("Missile Salvo Half Range", EquipType.MasterNode, 1f, 1, AbilityManager.MN_MissleSalvoHalfRange, false);
        }


        #region Compare Delegates
        /// <summary>
        /// Send to the UnlockData as an out parameter with a
        /// ShouldEquipEquipmentDelegate to find an item by ID.
        /// </summary>
        private static InstanceOut<Equipment, Unlockable> byID;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.E_BasicEngine
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_BasicEngine;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.E_CoolingModule
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_CoolingModule;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.E_EfficiencyModule
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_EfficiencyModule;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.E_RotationModule
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_RotationModule;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.E_SpeedModule
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_SpeedModule;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.E_ThrustModule
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_ThrustModule;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.Aux_BasicDrive
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_BasicAuxDrive;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.Aux_InertialStablizer
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_InertialStablizer;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.Aux_PlasmaThruster
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_PlasmaThruster;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.Aux_ThrustModule
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_AuxThrustModule;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.PH_BasicHub
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_BasicPHub;

        /// <summary>
        /// This is a delegate for ShouldEquip to see if the equip if
        /// equal to the enum Equipment.PH_EnergyMaxModule
        /// </summary>
        private static ShouldEquipEquipmentDelegate se_PHEnergyMaxModule;

        private static Comparison<Equipment> equipmentComparison;

        private static Comparison<Equipment> secondaryEquipmentComparison;
        #endregion
    }
}
