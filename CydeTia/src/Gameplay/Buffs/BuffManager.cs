/*
 * Holds the shared state behind the buff system as static fields of one static partial class, so
 * every member is a single process-wide value rather than per-object state. The object-pool fields
 * hold buffs and buff packages, along with queues and lists of buffs waiting on later work. Most
 * of the class is named buff definitions grouped by kind: status, stat, grapple, friction, boost,
 * damage or heal over time, directional shield, effect, generator and charge/growth. These are
 * followed by private fields that hold constructors, factories and event handlers.
 */
using System;
using System.Collections.Generic;

using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Collections;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Buffs
{
	public static partial class BuffManager
	{
		#region Object Pool
		/// <summary>
		/// Private compile-time constant, so only members of BuffManager can read it. Its value is
		/// baked into each use site.
		/// </summary>
		private const float StatusIconRadius = 0.619914f;

		/// <summary>
		/// The only pool field built by its initializer, so it exists as soon as the class is first
		/// touched. Every other pool-related reference field starts as null.
		/// </summary>
		public static MultiPool<Buff> BuffPool = new MultiPool<Buff>();
		/// <summary>
		/// No initializer, so this queue is null until something assigns it. Enqueueing before then
		/// throws NullReferenceException. Queue&lt;T&gt; hands buffs back in the order they were
		/// added.
		/// </summary>
		public static Queue<Buff> RepoolBuffer;
		/// <summary>
		/// A second queue of the same type, also null until assigned. It is kept separate from
		/// RepoolBuffer, so the two can be filled and drained independently.
		/// </summary>
		public static Queue<Buff> RepoolBuffer2;

		/// <summary>
		/// Declared without an initializer, so it stays null until set. Unlike BuffPool, it is a
		/// PooledList of BuffPackage rather than a MultiPool of Buff.
		/// </summary>
		public static PooledList<BuffPackage> BuffPackagePool;

		/// <summary>
		/// Starts as an empty list. Because it is a public static field that is not readonly, any
		/// code can add to it, clear it, or replace the list outright.
		/// </summary>
		public static List<Buff> BuffsToPackage = new List<Buff>();

		/// <summary>
		/// The empty collection-initializer braces add nothing, so this list starts empty like the
		/// one after it.
		/// </summary>
		public static List<Buff> BuffsToSynchUnapply = new List<Buff>() { };
		/// <summary>
		/// Holds plain float values in a List of its own, separate from the Buff list above it.
		/// Nothing in its type ties an entry here to an entry in BuffsToSynchUnapply.
		/// </summary>
		public static List<float> BuffsToSynchUnapplyDurations = new List<float>() { };

		/// <summary>
		/// A single static reference with no initializer. It reads null until assigned, and callers
		/// must allow for that.
		/// </summary>
		public static BuffPackage MostRecentBuffPackage;

		#endregion

		#region Buff Declarations

		#region StatusBuffs

		/// <summary>
		/// Each status buff below is a public static StatusBuff with no initializer. Every one of
		/// them is null until assigned, and any code can replace it, since none is readonly.
		/// </summary>
		public static StatusBuff State_Phase;
		public static StatusBuff State_Adrift;
		public static StatusBuff State_Stealth;
		public static StatusBuff State_MinorStealth;
		public static StatusBuff State_Disable;
		public static StatusBuff State_Disarm;
		public static StatusBuff State_Overheat;
		public static StatusBuff State_Overload;
		public static StatusBuff State_ShieldDown;
		public static StatusBuff State_TargetJamming;
		public static StatusBuff State_SageLock;
		public static StatusBuff State_CinLock;
		public static StatusBuff State_DeathBlossom;
        public static StatusBuff State_FalconDive;
		#endregion

		#region StatBuffs
		/// <summary>
		/// Public static StatBuff fields with no initializers, so each reads null until assigned.
		/// The numeric parts of these names are only part of the identifiers; nothing in this class
		/// turns them into values.
		/// </summary>
		public static StatBuff S_StealthDetectionDisable;
		public static StatBuff S_StealthDetectionHalf;
		public static StatBuff S_StealthDetection750;
		public static StatBuff S_ScannerBuoyDetect;
		public static StatBuff S_StealthRegenWeak;
		public static StatBuff S_StealthRegenMedium;
		public static StatBuff S_StealthRegenStrong;
		public static StatBuff S_MAXHEAT;
		public static StatBuff S_MINHEAT;
		public static StatBuff S_MAXENERGY;
		public static StatBuff S_MINENERGY;
		public static StatBuff S_EnergyRegenDisable;
		public static StatBuff S_EnergyMaxMultReduction25;
		public static StatBuff S_MINSHIELD;
		public static StatBuff S_EnergyRegenMult25;
		public static StatBuff S_EnergyRegenMult50;
		public static StatBuff S_HeatRegenMult25;
		public static StatBuff S_HeatRegenMult50;
		public static StatBuff S_MinorEnergyRegen;

		public static StatBuff S_ShieldDownRegenDebuff;
		public static StatBuff S_HullRegenDebuff;
		public static StatBuff S_HullRegenRainbow;
		public static StatBuff S_Evasive;
		public static StatBuff S_ShieldAmp;
		public static StatBuff S_ShieldGenBaseHubBuff;
		public static StatBuff S_DamageRecievedReduction5;
		public static StatBuff S_DamageRecievedReduction10;
		public static StatBuff S_DamageRecievedReduction15;
		public static StatBuff S_DamageRecievedReduction20;
		public static StatBuff S_DamageRecievedReduction25;
		public static StatBuff S_DamageRecievedReduction50;
		public static StatBuff S_DamageRecievedReduction75;
		public static StatBuff S_DamageRecievedAmplify10;
		public static StatBuff S_DamageRecievedAmplify20;
		public static StatBuff S_DamageRecievedAmplify25;
		public static StatBuff S_DamageRecievedAmplify50;
		public static StatBuff S_DamageRecievedAmplify100;
		public static StatBuff S_DamageRecievedAmplify200;
		public static StatBuff S_DamageRecievedAmplify1000;
		public static StatBuff S_Fragility;
		public static StatBuff S_MarkIIDeploy;
		public static StatBuff S_BHD1;
		public static StatBuff S_BHD2;
		public static StatBuff S_BHD3;
		public static StatBuff S_TargetLock;
		public static StatBuff S_SuddenDeath;
		public static StatBuff S_DamageDealtEnhance5;
		public static StatBuff S_DamageDealtEnhance7_5;
		public static StatBuff S_DamageDealtEnhance10;
		public static StatBuff S_DamageDealtEnhance20;
		public static StatBuff S_DamageDealtEnhance25;
		public static StatBuff S_DamageDealtEnhance50;
        public static StatBuff S_DamageDealtEnhance75;
		public static StatBuff S_DamageDealtEnhance100;
		public static StatBuff S_DamageDealtEnhance200;
        public static StatBuff S_DamageDealtEnhance9999;
        public static StatBuff S_DamageDealtWeaken25;
        public static StatBuff S_DamageDealtWeaken50;
		public static StatBuff S_KineticHarvest;
		public static StatBuff S_Mothership;
		public static StatBuff S_GlassCannon;
		public static StatBuff S_Chronodrive;
		public static StatBuff S_MobilityEnhanceLight;
		public static StatBuff S_MobilityEnhanceMedium;

		/// <summary>
		/// The StatBuff fields continue here, split by blank lines only. Every one is still null
		/// until assigned and can be replaced by any code.
		/// </summary>
		public static StatBuff S_PowerToEngineSpeedEnhance;
        public static StatBuff S_ThrustBoost100;
        public static StatBuff S_RaceSpeedPowerUp;

		public static StatBuff S_HeatFlash;

		public static StatBuff S_TopSpeed25;
		public static StatBuff S_TopSpeedMax;
		public static StatBuff S_TopSpeedSlow10;
		public static StatBuff S_TopSpeedSlow25;
		public static StatBuff S_TopSpeedSlow50;
		public static StatBuff S_MaxSpeed;

		public static StatBuff S_AmpShields;

		public static StatBuff S_RaceShieldPowerUp;

		public static StatBuff S_ShieldRegenMultiplier_Minus25;
		public static StatBuff S_ShieldRegenMultiplier_Minus50;
		public static StatBuff S_ShieldRegenMultiplier_10;
		public static StatBuff S_ShieldRegenMultiplier_25;
		public static StatBuff S_ShieldRegenMultiplier_50;
		public static StatBuff S_ShieldRegenMultiplier_100;

		public static StatBuff S_HPRegenMultiplier_9999;

		public static StatBuff S_MAXSHIELDS;

		public static StatBuff S_DisperseHeat;

		public static StatBuff S_SolidifyShields;
		public static StatBuff S_SabotageHeatSink;

		public static StatBuff S_ScrambleShields;

		public static StatBuff S_FifthMass;
		public static StatBuff S_MassDouble;
		public static StatBuff S_MultiplyMass4;
		public static StatBuff S_MaxMass;
		public static StatBuff S_AnchorMass;

		public static StatBuff S_RotationEnhance25;
		public static StatBuff S_RotationEnhance50;
		public static StatBuff S_RotationHinder10;
		public static StatBuff S_RotationHinder50;
		public static StatBuff S_RotationHinder75;

		public static StatBuff S_AgileDeployment;
		public static StatBuff S_DeployableAuxThrusters;

		public static StatBuff S_GravectorBaseBuff;

		public static StatBuff S_StealthRegenDisable;

		public static StatBuff S_PowerUpShield;
		public static StatBuff S_PowerUpHeat;
		public static StatBuff S_PowerUpEnergy;
		public static StatBuff S_PowerUpHull;

		/// <summary>
		/// Scale-named StatBuff fields. Like the rest, they are null until set, and their names
		/// carry no values this class reads.
		/// </summary>
		public static StatBuff S_ScaleTo0;
		public static StatBuff S_ScaleDown25;
		public static StatBuff S_ScaleDown34;
		public static StatBuff S_GrowthRayScale;
		public static StatBuff S_ScaleUp50;
		public static StatBuff S_ScaleToDoubleSize;

		public static StatBuff S_PowerPlantBuff;
		
		public static StatBuff S_TimeSwell;

		public static StatBuff S_Quicken5;
		public static StatBuff S_Quicken10;
		 public static StatBuff S_Quicken25;
		public static StatBuff S_ManueverHinder50;
		public static StatBuff S_Manuever25;

		public static StatBuff S_HealthRegenDisable;

		/// <summary>
		/// The HPBoost series is ten separate StatBuff fields. Nothing links them, so setting one
		/// leaves the others unchanged.
		/// </summary>
		public static StatBuff S_HPBoost5;
		public static StatBuff S_HPBoost20;
		public static StatBuff S_HPBoost25;
		public static StatBuff S_HPBoost33;
		public static StatBuff S_HPBoost50;
		public static StatBuff S_HPBoost100;
		public static StatBuff S_HPBoost200;
		public static StatBuff S_HPBoost300;
		public static StatBuff S_HPBoost500;
		public static StatBuff S_HPBoost1000;

		public static StatBuff S_HullBoost33;

		public static StatBuff S_TrenchRun;

		public static StatBuff S_Churchill;

		public static StatBuff S_LinkBuff;
		public static StatBuff S_EliseBuff;
		public static StatBuff S_EnkiduBuff;
		public static StatBuff S_VexBuff;
		public static StatBuff S_BodkinBuff;
		public static StatBuff S_ScowMobility;

		public static StatBuff S_ActIIBuff;
		public static StatBuff S_Teaser;

		public static StatBuff S_WaveMode;
		public static StatBuff S_SpireMode;
		public static StatBuff S_SpireModePlayer;
		public static StatBuff S_Gladiator;
		public static StatBuff S_GladiatorPlayer;
		public static StatBuff S_PVP;

		/// <summary>
		/// The POW_ prefixed fields share the StatBuff type with the S_ fields; only the prefix of
		/// the name differs.
		/// </summary>
		public static StatBuff POW_DamageAmp;

		public static StatBuff POW_Reload;
		public static StatBuff S_NoHullRegen;
		public static StatBuff S_SageRage;
		public static StatBuff S_OverloadProtect;

		public static StatBuff S_AttackCommand;
		public static StatBuff S_DefendCommand;
		public static StatBuff S_AttackMyTargetCommand;
		public static StatBuff S_Economizer;
		#endregion

		#region Grapples
		/// <summary>
		/// Grapple fields start null. All but G_HardGrapple are declared as SpringGrappleBuff; that
		/// one is SmartSpringGrappleBuff.
		/// </summary>
		public static SpringGrappleBuff G_ElasticGrapple;
		public static SpringGrappleBuff G_EnergyChain;
		public static SpringGrappleBuff G_EnergyHooks;
		public static SpringGrappleBuff G_RepelTether;
		public static SpringGrappleBuff G_WebRocket;
		public static SpringGrappleBuff G_Arachnid;
		public static SpringGrappleBuff G_GatherDeployed;
		public static SpringGrappleBuff G_GatherDeployedPullBack;
		public static SpringGrappleBuff G_GrappleChain;
		public static SpringGrappleBuff G_AutoPiton;
		public static SpringGrappleBuff G_TetherBuoy;
		/// <summary>
		/// The declared type here is SmartSpringGrappleBuff, unlike its neighbours. Code that
		/// handles this field must match that type rather than assume SpringGrappleBuff.
		/// </summary>
		public static SmartSpringGrappleBuff G_HardGrapple;
		public static SpringGrappleBuff G_Legare;
		public static SpringGrappleBuff G_Coffin;
		public static SpringGrappleBuff G_TetherPole;
		public static SpringGrappleBuff G_GrapplePiton;
		public static SpringGrappleBuff G_Vault;
		public static SpringGrappleBuff G_VaultToOwner;
		public static SpringGrappleBuff G_Spike;
		public static SpringGrappleBuff G_SpikeToOwner;
		public static SpringGrappleBuff G_Rocket;
		public static SpringGrappleBuff G_RocketToOwner;
		public static SpringGrappleBuff G_ElectricFlail;
		#endregion

		#region Frictions
		/// <summary>
		/// Friction fields come in two rows of five with matching name stems. The second row adds
		/// NoGraphic to each name. All are FrictionBuff and null until assigned.
		/// </summary>
		public static FrictionBuff F_ExtremelyLight;
		public static FrictionBuff F_VeryLight;
		public static FrictionBuff F_Light;
		public static FrictionBuff F_Medium;
		public static FrictionBuff F_Hard;

		public static FrictionBuff F_ExtremelyLightNoGraphic;
		public static FrictionBuff F_VeryLightNoGraphic;
		public static FrictionBuff F_LightNoGraphic;
		public static FrictionBuff F_MediumNoGraphic;
		public static FrictionBuff F_HardNoGraphic;

		public static FrictionBuff F_DampeningBeam;
		public static FrictionBuff F_FrictionBeam;
		public static FrictionBuff F_FullStop;
		public static FrictionBuff F_AnchorDeploy;
		public static FrictionBuff F_Arachnid;

		/// <summary>
		/// The only field in the friction group declared as SmartFrictionBuff rather than
		/// FrictionBuff.
		/// </summary>
		public static SmartFrictionBuff F_MediumIgnoreMass;

        #endregion

        #region BoostBuffs
		/// <summary>
		/// Four BoostBuff fields, each null until assigned.
		/// </summary>
		public static BoostBuff TheRocketBoost;
		public static BoostBuff RocketOnARopeBoost;
		public static BoostBuff PlasmaThrusterBoost;
		public static BoostBuff RainbowBoost;
		#endregion

		#region DOTs
		/// <summary>
		/// This group mixes three types: TowerDot is DoTBuff, the next three fields are HoTBuff,
		/// and Doom is DoomBuff.
		/// </summary>
		public static DoTBuff TowerDot;
		public static HoTBuff POW_Repair;
		public static HoTBuff HoT_MendingManeuver;
		public static HoTBuff HoT_SecurityShielding;

		public static DoomBuff Doom;
		#endregion

		#region DirectionalShields
		/// <summary>
		/// Directional shield fields are split into DSP_ and DSN_ sets. Every one is a
		/// DirectionalShieldBuff and starts as null.
		/// </summary>
		public static DirectionalShieldBuff DSP_VeryLight_MediumSpread_WithFade;
        public static DirectionalShieldBuff DSP_ShiftShield;
		public static DirectionalShieldBuff DSP_ShieldBash;
		public static DirectionalShieldBuff DSP_Light_MediumSpread_WithFade;
		public static DirectionalShieldBuff DSP_Medium_MediumSpread;
		public static DirectionalShieldBuff DSP_Strong_MediumSpread;
		public static DirectionalShieldBuff DSP_VeryStrong_StrongSpread_WithFade;

		public static DirectionalShieldBuff DSN_ShiftShield;
		public static DirectionalShieldBuff DSN_VeryLight_MediumSpread_WithFade;
		public static DirectionalShieldBuff DSN_PiercingGemini;
		#endregion

		#region EBO
		/// <summary>
		/// The effect group has several declared types. The first fields here are EBuffOnModDamage,
		/// and later ones are EBuffOnAbilityCost, EBuffOnAbilityActivate, EBuffMaxDeploy,
		/// EBuffModHeal, EOnBuffApply, EBuffOnDeathPrevent, EBuffOnModStat and EBuffOnDamage.
		/// </summary>
		public static EBuffOnModDamage E_Invulnerability;
		public static EBuffOnModDamage E_HunkerDown;
		public static EBuffOnModDamage E_FortifyStructures;
		public static EBuffOnModDamage E_FortifyWithLine;
		public static EBuffOnModDamage E_ZealShielding;
		public static EBuffOnModDamage E_AmpShields;
		public static EBuffOnModDamage E_DeployableAvoidance;

		public static EBuffOnModDamage E_CargoLoaderMitigation;

		public static EBuffOnModDamage E_FallbackShielding;
		public static EBuffOnModDamage E_TempTuningMitigate;
		public static EBuffOnModDamage E_TempTuningAmplify;
 
		public static EBuffOnModDamage E_ShieldAmp;

		public static EBuffOnModDamage E_DamageMitigate90;

		public static EBuffOnModDamage E_SageShieldMitigate;

		public static EBuffOnModDamage E_HunterAvoidance;

		public static EBuffOnModDamage E_PowerToEngineDealt;
		public static EBuffOnModDamage E_PowerToEngineReceived;

		public static EBuffOnModDamage E_MOBABossDamage;
		public static EBuffOnModDamage E_MOBABossMitigation;
		public static EBuffOnModDamage E_MOBAStructureMitigation;

		/// <summary>
		/// E_HostileEfficiency is EBuffOnAbilityCost, while the fields after it are
		/// EBuffOnAbilityActivate. Each field's declared type has to be checked before it is
		/// assigned.
		/// </summary>
		public static EBuffOnAbilityCost E_HostileEfficiency;
		public static EBuffOnAbilityActivate E_HostileHaste;
		public static EBuffOnAbilityActivate E_Haste;
		public static EBuffOnAbilityActivate E_DeployHaste;
        public static EBuffOnAbilityActivate E_LinkHaste;
        public static EBuffOnAbilityActivate E_SageHaste;
        public static EBuffOnAbilityActivate E_SwiftSoul;
        public static EBuffOnAbilityActivate E_SalvageHaste;
        public static EBuffOnAbilityActivate E_TacticalWeaponsHaste;

        public static EBuffOnAbilityActivate E_TopGun1;
        public static EBuffOnAbilityActivate E_TopGun2;
        public static EBuffOnAbilityActivate E_TopGun3;
        public static EBuffOnAbilityActivate E_TopGun4;
        public static EBuffOnAbilityActivate E_TopGun5;
        public static EBuffOnAbilityActivate E_TopGun6;
        /// <summary>
        /// Unlike E_TopGun1 through E_TopGun6, which are EBuffOnAbilityActivate, this one is
        /// declared as EBuffOnAbilityCost.
        /// </summary>
        public static EBuffOnAbilityCost E_TopGun7;
		public static EBuffOnModDamage E_ShroudBS;
		/// <summary>
		/// The only EBuffOnDamage field in the class. Its neighbours are EBuffOnModDamage.
		/// </summary>
		public static EBuffOnDamage E_ShroudSiphon;

		public static EBuffOnModDamage E_ShroudAvoidance;

		public static EBuffOnModDamage E_FortMitigate;
		public static EBuffOnModDamage E_FortAmp;

		public static EBuffOnModDamage E_AvoidanceGyros;

		public static EBuffOnModDamage E_EnvProtection25;
		public static EBuffOnModDamage E_EnvProtection50;
		public static EBuffOnModDamage E_EnvProtection75;
		public static EBuffOnModDamage E_EnvProtection100;
		public static EBuffOnModDamage E_EnvVulnerability100;

		/// <summary>
		/// The POW_ effect fields use three different types: mitigation, haste and efficiency.
		/// </summary>
		public static EBuffOnModDamage POW_Mitigate;
		public static EBuffOnAbilityActivate POW_Haste;
		public static EBuffOnAbilityCost POW_Efficiency;

        public static EBuffOnAbilityCost E_Economizer;

		/// <summary>
		/// The two EBuffMaxDeploy fields sit beside cost and activate effects of other types.
		/// </summary>
		public static EBuffMaxDeploy E_TurretDefenseDeploy;
		public static EBuffMaxDeploy E_FlyingFortress;
		public static EBuffOnAbilityCost E_ResonantLashCost;
		public static EBuffOnAbilityActivate E_ResonantLashHaste;
		public static EBuffOnAbilityCost E_SageSurge;
		
		/// <summary>
		/// EBuffModHeal fields, null until assigned.
		/// </summary>
		public static EBuffModHeal E_Corrode;
		public static EBuffModHeal E_CommandPost;

		/// <summary>
		/// Each field from here to the end of the region has its own type, with no other field
		/// sharing it.
		/// </summary>
		public static EOnBuffApply E_Unstoppable;

		public static EBuffOnDeathPrevent E_Immortal;
		public static EBuffOnModStat E_SurgeResist;
		public static EBuffOnModStat E_BreakResist;
		#endregion

		#region Abilities
		/// <summary>
		/// The only BuffBindAbility field, null until assigned.
		/// </summary>
		public static BuffBindAbility SageBind;
		#endregion

		#region Gen_Buffs
		/// <summary>
		/// BuffGen fields, each null until assigned and replaceable by any code.
		/// </summary>
		public static BuffGen Gen_ScannerBuoyRotate;
		public static BuffGen Gen_ScannerBuoyRotateSlow;
		public static BuffGen Gen_InfinitePayload;
		public static BuffGen Gen_DeathBlossomRotate;

		public static BuffGen Gen_EchoTurret1;
		public static BuffGen Gen_EchoTurret2;
		public static BuffGen Gen_EchoTurret3;

		public static BuffGen Gen_Vanish;
		public static BuffGen Gen_SageSight;
		public static BuffGen Gen_Spotted;
		public static BuffGen Gen_OverHeat;
		public static BuffGen Gen_Overload;
		public static BuffGen Gen_DisableRotate;
		public static BuffGen Gen_RotateToDirection;
		public static BuffGen Gen_RotateToDirectionMed;
		public static BuffGen Gen_IgnoreEnvironment;
		public static BuffGen Gen_DisableAbilities;
		public static BuffGen Gen_Transcendence;

		public static BuffGen Gen_LockToOwner;

		public static BuffGen Gen_NormalMaxEnergy;
		#endregion

		#region Voe_Abilities
		/// <summary>
		/// The V_ fields are all StatBuff, the same type as the S_ stat buffs. They differ only by
		/// prefix.
		/// </summary>
		public static StatBuff V_EnergyDebuff;
		public static StatBuff V_HeatSinkDebuff;
		public static StatBuff V_ShieldDebuff;
		public static StatBuff V_HullDebuff;
		public static StatBuff V_Disarm;
		public static StatBuff V_Disable;

		public static StatBuff V_RLS;
		public static StatBuff V_LDS;

		public static StatBuff V_Reload;
		public static StatBuff V_RelayCoordinates;
		public static StatBuff V_AssistCommand;
		public static StatBuff V_AssistCommandLine;

		public static StatBuff V_FortifyStructure;

		public static StatBuff V_HealBuoy;
		public static StatBuff V_SnareBuoy;
		public static StatBuff V_LaserSnapBuoy;
		public static StatBuff V_TetherBuoy;
		public static StatBuff V_ShieldBuoy;

		public static StatBuff V_LaserSnap;

		public static StatBuff V_Perlite;
		public static StatBuff V_StabilizePerlite;

		public static StatBuff V_CCC1;
		public static StatBuff V_CCC2;
		public static StatBuff V_CCC3;
		public static StatBuff V_CCC4;
		public static StatBuff V_CCC5;
		public static StatBuff V_ResonantSaw;

        public static StatBuff V_Decoy;

		public static StatBuff V_ValkarosPuppet;

		public static StatBuff V_SageRage;
		public static StatBuff V_Scrapnel;

		public static StatBuff V_SpawnInvuln;
		public static StatBuff V_Invuln;

		public static StatBuff V_FollowMe;
		#endregion

		#region charge/growth states
		/// <summary>
		/// Charge and growth states are mostly StatBuff. EMAttach, EMFriction and
		/// RostrumTFreezeFriction instead use the grapple and friction types.
		/// </summary>
		public static StatBuff PositiveCharge;
		public static StatBuff NegativeCharge;

		public static StatBuff PositiveGrowth;
		public static StatBuff NegativeGrowth;
		public static StatBuff NeutralGrowth;

		/// <summary>
		/// Smart variants of the grapple and friction types, matching G_HardGrapple and
		/// F_MediumIgnoreMass above.
		/// </summary>
		public static SmartSpringGrappleBuff EMAttach;
		public static SmartFrictionBuff EMFriction;

		public static FrictionBuff RostrumTFreezeFriction;

		public static StatBuff RostrumTFreezeMass;

		public static StatBuff RostrumLightsOn;
		public static StatBuff RostrumLightsClicked;

		public static StatBuff RostrumDisperseScaleDown;
        public static StatBuff RostrumDisperseScaleDownOnCollide;
		public static StatBuff RostrumDisperseScaleUp;

        public static StatBuff RostrumSurgeCharge;
        public static StatBuff RostrumSurgeParticle;

		#endregion

		#endregion

		#region Buff Constructors
		/// <summary>
		/// These constructor fields have no access modifier, so they are private to BuffManager.
		/// They are also null until assigned, so calling through one before that throws
		/// NullReferenceException.
		/// </summary>
		static Construct<Buff> ConstructPhase;
		static Construct<Buff> ConstructAdrift;
		static Construct<Buff> ConstructMinorStealth;
		static Construct<Buff> ConstructStealth;
		static Construct<Buff> ConstructDisable;
		static Construct<Buff> ConstructDisarm;
		static Construct<Buff> ConstructOverheat;
		static Construct<Buff> ConstructOverload;
		static Construct<Buff> ConstructShieldDown;
		static Construct<Buff> ConstructTargetJamming;
		static Construct<Buff> ConstructSageLock;
		static Construct<Buff> ConstructCinLock;
		static Construct<Buff> ConstructDeathBlossom;
        static Construct<Buff> ConstructFalconDive;
        
        /// <summary>
        /// The Construct&lt;Buff&gt; fields continue, covering stealth, scanner and heat names.
        /// They are private and null like the ones before them.
        /// </summary>
        static Construct<Buff> ConstructStealthDetectionDisable;
		static Construct<Buff> ConstructStealthDetectionHalf;
		static Construct<Buff> ConstructStealthDetection750;
		static Construct<Buff> ConstructScannerBuoyDetect;
		static Construct<Buff> ConstructStealthRegenWeak;
		static Construct<Buff> ConstructStealthRegenMedium;
		static Construct<Buff> ConstructStealthRegenStrong;
		static Construct<Buff> ConstructMaxHeat;
		#endregion

		#region BuffPackage Constructor
		/// <summary>
		/// Typed on BuffPackage rather than Buff, which sets it apart from the constructor fields
		/// above.
		/// </summary>
		static Construct<BuffPackage> ConstructBuffPackage;
		#endregion

		#region Grapple Definitions 
		/// <summary>
		/// The type arguments are two Entity values and a SpringGrappleBuff. The field is private
		/// and starts null.
		/// </summary>
		static TripleInstanceMethod<Entity, Entity, SpringGrappleBuff> CreateSpringGrapple;
		#endregion

		#region Friction Definitions
		/// <summary>
		/// Has the same shape as CreateSpringGrapple, but with FrictionBuff as the third type
		/// argument.
		/// </summary>
		static TripleInstanceMethod<Entity, Entity, FrictionBuff> CreateFriction;
		#endregion

		#region EffectManagers

		#region EBO_ModHostileDamageTaken
		/// <summary>
		/// Private ModifyDirectDamageEvent fields, one name per damage-modifying effect. Each is
		/// null until assigned.
		/// </summary>
		static ModifyDirectDamageEvent ModifyDamageInvulnerability;
		static ModifyDirectDamageEvent ModifyDamageZealShielding;
		static ModifyDirectDamageEvent ModifyDamageFallbackShielding;
		static ModifyDirectDamageEvent ModifyDamageHunterAvoidance;
		static ModifyDirectDamageEvent ModifyDamagePowerToEngineDealt;
		static ModifyDirectDamageEvent ModifyDamagePowerToEngineReceived;
		static ModifyDirectDamageEvent ModifyDamageMOBABossDamage;
		static ModifyDirectDamageEvent ModifyDamageMOBABossMitigation;
		static ModifyDirectDamageEvent ModifyDamageMOBAStructureMitigation;
		static ModifyDirectDamageEvent ModifyDamageAmpShields;
		static ModifyDirectDamageEvent ModifyDamageDeployableAvoidance;
		static ModifyDirectDamageEvent ModifyDamageSageShieldMitigate;
		static ModifyDirectDamageEvent ModifyDamageMitigate90;
		static ModifyDirectDamageEvent ModifyDamageShieldAmp;
		static ModifyDirectDamageEvent ModifyDamageTempTuningAmplify;
		static ModifyDirectDamageEvent ModifyDamageTempTuningMitigate;
		static ModifyDirectDamageEvent ModifyDamageShroudBS;
		static ModifyDirectDamageEvent ModifyDamageShroudAvoidance;
		static ModifyDirectDamageEvent ModifyDamageFortMitigate;
		static ModifyDirectDamageEvent ModifyDamageFortAmp;
		#endregion

		#region EBO_ModHostileAbilityCost/CD
		/// <summary>
		/// Private OnAbilityEvent fields, null until assigned.
		/// </summary>
		static OnAbilityEvent AbilityDeployHaste;
		static OnAbilityEvent AbilityHaste;
		static OnAbilityEvent AbilitySwiftSoul;
		static OnAbilityEvent AbilityCostReduction;
		static OnAbilityEvent AbilityEconomizer;
		static OnAbilityEvent AbilitySageHaste;
		static OnAbilityEvent AbilityLinkHaste;
		static OnAbilityEvent AbilitySalvageHaste;
		static OnAbilityEvent AbilityTacticalWeaponsHaste;
		static OnAbilityEvent AbilityTopGun;
		#endregion

		#region EnvironmentProtections
		/// <summary>
		/// Also ModifyDirectDamageEvent, the same type as the damage modifiers above. This region
		/// also includes ModifyDamagePowerMitigate.
		/// </summary>
		static ModifyDirectDamageEvent ModifyDamageEnvVulnerability100;
		static ModifyDirectDamageEvent ModifyDamageEnvProtection25;
		static ModifyDirectDamageEvent ModifyDamageEnvProtection50;
		static ModifyDirectDamageEvent ModifyDamageEnvProtection75;
		static ModifyDirectDamageEvent ModifyDamageEnvProtection100;
		static ModifyDirectDamageEvent ModifyDamagePowerMitigate;
		#endregion

		#region Additional Modifiers
		/// <summary>
		/// Damage and ability modifier fields are interleaved here. Each type is numbered in its
		/// own series, so AdditionalDamageModifier4 comes after AdditionalAbilityModifier2.
		/// </summary>
		static ModifyDirectDamageEvent AdditionalDamageModifier1;
		static ModifyDirectDamageEvent AdditionalDamageModifier2;
		static ModifyDirectDamageEvent AdditionalDamageModifier3;
		static OnAbilityEvent AdditionalAbilityModifier1;
		static OnAbilityEvent AdditionalAbilityModifier2;
		static ModifyDirectDamageEvent AdditionalDamageModifier4;
		static OnAbilityEvent AdditionalAbilityModifier3;
		static OnAbilityEvent AdditionalAbilityModifier4;
		static OnAbilityEvent AdditionalAbilityModifier5;
		static OnAbilityEvent AdditionalAbilityModifier6;
		#endregion

		#region POW_Repair
		/// <summary>
		/// Both fields are ModifyHealAmount, the only fields of that type in the class.
		/// </summary>
		static ModifyHealAmount ModifyHealRepair;
		static ModifyHealAmount ModifyHealCommandPost;
		#endregion

		#region POW Efficiency
		/// <summary>
		/// Has the same type arguments as the BuffFactory fields: Entity, Entity and Buff.
		/// </summary>
		static TripleInstanceMethod<Entity, Entity, Buff> CreateEfficiencyBuff;
		#endregion

		#region EBO_ModHostileDamageDealt
		/// <summary>
		/// Declared as ModifyDirectDamageEvent even though it sits in a region of its own.
		/// </summary>
		static ModifyDirectDamageEvent ModifyDamageCorrode;
		#endregion

		#region EBO_ModStat
		/// <summary>
		/// The field type is nested inside EventManager, so it is written with its qualified name.
		/// </summary>
		static EventManager.ModifyEffectStatisticEvent ModifyStatisticFortifyLifeTime;
		static EventManager.ModifyEffectStatisticEvent ModifyStatisticFortifyValue;
		#endregion

		#region EBO_ShroudSiphon
		/// <summary>
		/// Both fields are InstanceInt of Entity, private and null until assigned.
		/// </summary>
		static InstanceInt<Entity> ShroudSiphonCheck;
		static InstanceInt<Entity> AdditionalEntityCheck;
		#endregion

		#region Buff Generators
		/// <summary>
		/// BuffFactory fields, numbered 1 to 10, are interleaved with EntityAction fields, numbered
		/// 1 to 8. The factories take Entity, Entity and Buff type arguments, and the actions take
		/// only Entity.
		/// </summary>
		static TripleInstanceMethod<Entity, Entity, Buff> BuffFactory1;
		static TripleInstanceMethod<Entity, Entity, Buff> BuffFactory2;
		static TripleInstanceMethod<Entity, Entity, Buff> BuffFactory3;
		static InstanceMethod<Entity> EntityAction1;
		static InstanceMethod<Entity> EntityAction2;
		static TripleInstanceMethod<Entity, Entity, Buff> BuffFactory4;
		static TripleInstanceMethod<Entity, Entity, Buff> BuffFactory5;
		static InstanceMethod<Entity> EntityAction3;
		static InstanceMethod<Entity> EntityAction4;
		static TripleInstanceMethod<Entity, Entity, Buff> BuffFactory6;
		static TripleInstanceMethod<Entity, Entity, Buff> BuffFactory7;
		/// <summary>
		/// A run of four InstanceMethod&lt;Entity&gt; fields, EntityAction5 to EntityAction8,
		/// before the last three factories.
		/// </summary>
		static InstanceMethod<Entity> EntityAction5;
		static InstanceMethod<Entity> EntityAction6;
		static InstanceMethod<Entity> EntityAction7;
		static InstanceMethod<Entity> EntityAction8;
		static TripleInstanceMethod<Entity, Entity, Buff> BuffFactory8;
		static TripleInstanceMethod<Entity, Entity, Buff> BuffFactory9;
		static TripleInstanceMethod<Entity, Entity, Buff> BuffFactory10;
		#endregion
		#endregion
    }
}
