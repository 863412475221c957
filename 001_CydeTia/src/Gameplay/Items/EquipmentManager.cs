using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items.Equip.Specialized;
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
