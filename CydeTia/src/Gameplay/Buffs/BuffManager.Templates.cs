/*
 * Holds the shared buff templates that abilities and other systems apply. Initialize builds the
 * repool queues and the buff-package pool, while the static constructor builds the templates. Most
 * templates go through the private helpers at the end, which fill in the constructor arguments
 * every template shares. That leaves each line to state only its isDebuff flag (0 or 1) and its
 * effect: stat modifiers, a status, spring or friction values, or a delegate run on damage,
 * ability use, healing or stat changes. Identical values under different names are still separate
 * templates, since each construction makes its own object.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using ST = CydeTia.Gameplay.Items.StatType;
using SS = CydeTia.Gameplay.Items.SubStatType;
using SE = CydeTia.Gameplay.Buffs.Enums.StatusEffectType;

namespace CydeTia.Gameplay.Buffs
{
    public static partial class BuffManager
    {
        /// <summary>
        /// Creates the repool queues and the package pool.
        /// </summary>
        public static void Initialize()
        {
            // Each call replaces both queues and the pool with new, empty ones, dropping anything
            // still queued in the old ones.
            RepoolBuffer = new Queue<Buff>();
            RepoolBuffer2 = new Queue<Buff>();
            // CreateBuffPackage is the factory for new packages, and BuffPackage.OnValid and
            // BuffPackage.Clean are the pool's hooks.
            BuffPackagePool = new PooledList<BuffPackage>(25, CreateBuffPackage, true, null, null, BuffPackage.OnValid, BuffPackage.Clean);
        }

        /// <summary>
        /// Creates every buff template when the type is first used, so the ability templates,
        /// which take buffs as they are built, find them whenever AbilityManager is first read.
        /// Each template registers itself in Buffs under the next BuffID as it is constructed
        /// (Buff.OneTimeInit), so the order below fixes the buff IDs sent over the network.
        /// Templates carry no visuals; durations come with each Apply call.
        /// </summary>
        static BuffManager()
        {
            #region StatusBuffs
            // Several status templates share an effect type: Stealth twice, Phased with
            // State_FalconDive and Disable with State_DeathBlossom. Each is still a separate
            // object, applied and tracked as its own buff.
            State_Phase = Status(0, SE.Phased);
            State_Adrift = Status(1, SE.Adrift);
            // State_MinorStealth is built exactly like this; only the field it lands in tells them
            // apart.
            State_Stealth = Status(0, SE.Stealth);
            State_MinorStealth = Status(0, SE.Stealth);
            State_Disable = Status(1, SE.Disable);
            State_Disarm = Status(1, SE.Disarm);
            State_Overheat = Status(1, SE.Overheat);
            State_Overload = Status(1, SE.Overload);
            State_ShieldDown = Status(1, SE.ShieldsDown);
            State_TargetJamming = Status(0, SE.TargetJamming);
            State_SageLock = Status(1, SE.SageLock);
            State_CinLock = Status(1, SE.CinematicLock);
            State_DeathBlossom = Status(1, SE.Disable);
            State_FalconDive = Status(0, SE.Phased);
            #endregion

            #region StatBuffs
            // M's amount is signed. Negative amounts usually come with isDebuff 1, but the flag is
            // chosen per template and not from the sign. S_FifthMass and S_ScaleTo0 lower a stat
            // with 0, and S_HeatFlash repeats S_MAXHEAT's modifier with 1.
            S_StealthDetectionDisable = Stat(1, M(ST.StealthDetection, SS.MaxMultiplier, -1f));
            S_StealthDetectionHalf = Stat(1, M(ST.StealthDetection, SS.MaxMultiplier, -0.5f));
            // S_ScannerBuoyDetect repeats this exact modifier as a separate template.
            S_StealthDetection750 = Stat(0, M(ST.StealthDetection, SS.Max, 750f));
            S_ScannerBuoyDetect = Stat(0, M(ST.StealthDetection, SS.Max, 750f));
            S_StealthRegenWeak = Stat(0, M(ST.Stealth, SS.RegenMultiplier, 0.25f));
            S_StealthRegenMedium = Stat(0, M(ST.Stealth, SS.RegenMultiplier, 0.5f));
            S_StealthRegenStrong = Stat(0, M(ST.Stealth, SS.RegenMultiplier, 1f));
            // The Heat, Energy and Shield extremes all use AbsoluteRegen with 9999 or -9999, one
            // sign for each direction.
            S_MAXHEAT = Stat(0, M(ST.Heat, SS.AbsoluteRegen, 9999f));
            S_MINHEAT = Stat(1, M(ST.Heat, SS.AbsoluteRegen, -9999f));
            S_MAXENERGY = Stat(0, M(ST.Energy, SS.AbsoluteRegen, 9999f));
            S_MINENERGY = Stat(1, M(ST.Energy, SS.AbsoluteRegen, -9999f));
            S_EnergyRegenDisable = Stat(1, M(ST.Energy, SS.RegenMultiplier, -1f));
            S_EnergyMaxMultReduction25 = Stat(1, M(ST.Energy, SS.MaxMultiplier, -0.25f));
            S_MINSHIELD = Stat(1, M(ST.Shield, SS.AbsoluteRegen, -9999f));
            S_EnergyRegenMult25 = Stat(0, M(ST.Energy, SS.RegenMultiplier, 0.25f));
            S_EnergyRegenMult50 = Stat(0, M(ST.Energy, SS.RegenMultiplier, 0.5f));
            S_HeatRegenMult25 = Stat(0, M(ST.Heat, SS.RegenMultiplier, 0.25f));
            S_HeatRegenMult50 = Stat(0, M(ST.Heat, SS.RegenMultiplier, 0.5f));
            S_MinorEnergyRegen = Stat(0, M(ST.Energy, SS.RegenMultiplier, 0.1f));

            S_ShieldDownRegenDebuff = Stat(1, M(ST.Shield, SS.RegenMultiplier, -1f));
            S_HullRegenDebuff = Stat(1, M(ST.Hull, SS.RegenMultiplier, -0.5f));
            S_HullRegenRainbow = Stat(0, M(ST.Hull, SS.AbsoluteRegen, 1f));
            // Stat takes any number of modifiers, and all of them belong to one buff: S_Evasive
            // raises manoeuvrability and rotation speed together.
            S_Evasive = Stat(0, M(ST.Manueverability, SS.MaxMultiplier, 0.25f), M(ST.RotationSpeed, SS.MaxMultiplier, 0.25f));
            S_ShieldAmp = Stat(0, M(ST.ShieldAbsorb, SS.Max, 0.25f));
            S_ShieldGenBaseHubBuff = Stat(0, M(ST.Shield, SS.RegenMultiplier, 0.5f));
            S_DamageRecievedReduction5 = Stat(0, M(ST.DamageRecievedMultiplier, SS.Max, -0.05f));
            S_DamageRecievedReduction10 = Stat(0, M(ST.DamageRecievedMultiplier, SS.Max, -0.1f));
            S_DamageRecievedReduction15 = Stat(0, M(ST.DamageRecievedMultiplier, SS.Max, -0.15f));
            S_DamageRecievedReduction20 = Stat(0, M(ST.DamageRecievedMultiplier, SS.Max, -0.2f));
            S_DamageRecievedReduction25 = Stat(0, M(ST.DamageRecievedMultiplier, SS.Max, -0.25f));
            S_DamageRecievedReduction50 = Stat(0, M(ST.DamageRecievedMultiplier, SS.Max, -0.5f));
            S_DamageRecievedReduction75 = Stat(0, M(ST.DamageRecievedMultiplier, SS.Max, -0.75f));
            S_DamageRecievedAmplify10 = Stat(1, M(ST.DamageRecievedMultiplier, SS.Max, 0.1f));
            S_DamageRecievedAmplify20 = Stat(1, M(ST.DamageRecievedMultiplier, SS.Max, 0.2f));
            S_DamageRecievedAmplify25 = Stat(1, M(ST.DamageRecievedMultiplier, SS.Max, 0.25f));
            S_DamageRecievedAmplify50 = Stat(1, M(ST.DamageRecievedMultiplier, SS.Max, 0.5f));
            S_DamageRecievedAmplify100 = Stat(1, M(ST.DamageRecievedMultiplier, SS.Max, 1f));
            S_DamageRecievedAmplify200 = Stat(1, M(ST.DamageRecievedMultiplier, SS.Max, 2f));
            S_DamageRecievedAmplify1000 = Stat(1, M(ST.DamageRecievedMultiplier, SS.Max, 10f));
            S_Fragility = Stat(1, M(ST.DamageRecievedMultiplier, SS.Max, 0.25f));
            S_MarkIIDeploy = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.25f));
            S_BHD1 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.1f));
            S_BHD2 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.2f));
            S_BHD3 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.3f));
            S_TargetLock = Stat(1, M(ST.DamageRecievedMultiplier, SS.Max, 0.1f));
            S_SuddenDeath = Stat(1, M(ST.DamageRecievedMultiplier, SS.Max, 1f));
            S_DamageDealtEnhance5 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.05f));
            S_DamageDealtEnhance7_5 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.075f));
            S_DamageDealtEnhance10 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.1f));
            S_DamageDealtEnhance20 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.2f));
            S_DamageDealtEnhance25 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.25f));
            S_DamageDealtEnhance50 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.5f));
            S_DamageDealtEnhance75 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.75f));
            S_DamageDealtEnhance100 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 1f));
            S_DamageDealtEnhance200 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 2f));
            S_DamageDealtEnhance9999 = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 9999f));
            S_DamageDealtWeaken25 = Stat(1, M(ST.DamageDealtMultiplier, SS.Max, -0.25f));
            S_DamageDealtWeaken50 = Stat(1, M(ST.DamageDealtMultiplier, SS.Max, -0.5f));
            S_KineticHarvest = Stat(0, M(ST.Energy, SS.AbsoluteRegen, 1f));
            S_Mothership = Stat(0, M(ST.Hull, SS.MaxMultiplier, 1f), M(ST.Shield, SS.MaxMultiplier, 1f));
            // Raises damage dealt and damage received by the same 0.5, and is still flagged 0.
            S_GlassCannon = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.5f), M(ST.DamageRecievedMultiplier, SS.Max, 0.5f));
            S_Chronodrive = Stat(0, M(ST.CooldownMultiplier, SS.Max, -0.25f));
            S_MobilityEnhanceLight = Stat(0, M(ST.Speed, SS.MaxMultiplier, 0.1f), M(ST.EngineThrust, SS.MaxMultiplier, 0.1f));
            S_MobilityEnhanceMedium = Stat(0, M(ST.Speed, SS.MaxMultiplier, 0.25f), M(ST.EngineThrust, SS.MaxMultiplier, 0.25f));

            S_PowerToEngineSpeedEnhance = Stat(0, M(ST.Speed, SS.MaxMultiplier, 0.5f), M(ST.EngineThrust, SS.MaxMultiplier, 0.5f));
            S_ThrustBoost100 = Stat(0, M(ST.EngineThrust, SS.MaxMultiplier, 1f));
            S_RaceSpeedPowerUp = Stat(0, M(ST.Speed, SS.MaxMultiplier, 0.5f), M(ST.EngineThrust, SS.MaxMultiplier, 0.5f));

            S_HeatFlash = Stat(1, M(ST.Heat, SS.AbsoluteRegen, 9999f));

            S_TopSpeed25 = Stat(0, M(ST.Speed, SS.MaxMultiplier, 0.25f));
            // S_MaxSpeed below uses the same 9 and is a separate template.
            S_TopSpeedMax = Stat(0, M(ST.Speed, SS.MaxMultiplier, 9f));
            S_TopSpeedSlow10 = Stat(1, M(ST.Speed, SS.MaxMultiplier, -0.1f));
            S_TopSpeedSlow25 = Stat(1, M(ST.Speed, SS.MaxMultiplier, -0.25f));
            S_TopSpeedSlow50 = Stat(1, M(ST.Speed, SS.MaxMultiplier, -0.5f));
            S_MaxSpeed = Stat(0, M(ST.Speed, SS.MaxMultiplier, 9f));

            S_AmpShields = Stat(0, M(ST.Shield, SS.MaxMultiplier, 0.5f));

            S_RaceShieldPowerUp = Stat(0, M(ST.Shield, SS.MaxMultiplier, 0.5f));

            S_ShieldRegenMultiplier_Minus25 = Stat(1, M(ST.Shield, SS.RegenMultiplier, -0.25f));
            S_ShieldRegenMultiplier_Minus50 = Stat(1, M(ST.Shield, SS.RegenMultiplier, -0.5f));
            S_ShieldRegenMultiplier_10 = Stat(0, M(ST.Shield, SS.RegenMultiplier, 0.1f));
            S_ShieldRegenMultiplier_25 = Stat(0, M(ST.Shield, SS.RegenMultiplier, 0.25f));
            S_ShieldRegenMultiplier_50 = Stat(0, M(ST.Shield, SS.RegenMultiplier, 0.5f));
            S_ShieldRegenMultiplier_100 = Stat(0, M(ST.Shield, SS.RegenMultiplier, 1f));

            S_HPRegenMultiplier_9999 = Stat(0, M(ST.Hull, SS.RegenMultiplier, 9999f), M(ST.Shield, SS.RegenMultiplier, 9999f));

            S_MAXSHIELDS = Stat(0, M(ST.Shield, SS.AbsoluteRegen, 9999f));

            S_DisperseHeat = Stat(0, M(ST.Heat, SS.AbsoluteRegen, -9999f));

            S_SolidifyShields = Stat(0, M(ST.ShieldAbsorb, SS.Max, 0.5f));
            S_SabotageHeatSink = Stat(1, M(ST.Heat, SS.RegenMultiplier, -0.5f));

            S_ScrambleShields = Stat(1, M(ST.Shield, SS.RegenMultiplier, -1f));

            // A MaxMultiplier amount adds to a base of 1, as the Rostrum freeze's 99 giving ×100
            // shows. So -0.8 leaves ×0.2, 1 gives ×2, 3 gives ×4, 99 gives ×100 and 999 gives
            // ×1000.
            S_FifthMass = Stat(0, M(ST.Mass, SS.MaxMultiplier, -0.8f));
            S_MassDouble = Stat(0, M(ST.Mass, SS.MaxMultiplier, 1f));
            S_MultiplyMass4 = Stat(0, M(ST.Mass, SS.MaxMultiplier, 3f));
            S_MaxMass = Stat(0, M(ST.Mass, SS.MaxMultiplier, 999f));
            S_AnchorMass = Stat(0, M(ST.Mass, SS.MaxMultiplier, 99f));

            S_RotationEnhance25 = Stat(0, M(ST.RotationSpeed, SS.MaxMultiplier, 0.25f));
            S_RotationEnhance50 = Stat(0, M(ST.RotationSpeed, SS.MaxMultiplier, 0.5f));
            S_RotationHinder10 = Stat(1, M(ST.RotationSpeed, SS.MaxMultiplier, -0.1f));
            S_RotationHinder50 = Stat(1, M(ST.RotationSpeed, SS.MaxMultiplier, -0.5f));
            S_RotationHinder75 = Stat(1, M(ST.RotationSpeed, SS.MaxMultiplier, -0.75f));

            S_AgileDeployment = Stat(0, M(ST.RotationSpeed, SS.MaxMultiplier, 0.5f), M(ST.Manueverability, SS.MaxMultiplier, 0.5f));
            S_DeployableAuxThrusters = Stat(0, M(ST.EngineThrust, SS.MaxMultiplier, 0.25f));

            S_GravectorBaseBuff = Stat(0, M(ST.Mass, SS.MaxMultiplier, 1f));

            S_StealthRegenDisable = Stat(1, M(ST.Stealth, SS.RegenMultiplier, -1f));

            S_PowerUpShield = Stat(0, M(ST.Shield, SS.AbsoluteRegen, 5f));
            S_PowerUpHeat = Stat(0, M(ST.Heat, SS.AbsoluteRegen, -5f));
            S_PowerUpEnergy = Stat(0, M(ST.Energy, SS.Regen, 5f));
            S_PowerUpHull = Stat(0, M(ST.Hull, SS.AbsoluteRegen, 5f));

            // Scales stop short of zero: collision radii and masses are divided by.
            S_ScaleTo0 = Stat(0, M(ST.ScaleMultiplier, SS.Max, -0.99f));
            S_ScaleDown25 = Stat(1, M(ST.ScaleMultiplier, SS.Max, -0.25f));
            // By the same reckoning as S_ScaleTo0, -0.34 leaves 0.66 of the size and -0.25 leaves
            // 0.75.
            S_ScaleDown34 = Stat(1, M(ST.ScaleMultiplier, SS.Max, -0.34f));
            // S_GrowthRayScale and S_ScaleUp50 are identical (+0.5, so 1.5 times the size) but
            // separate templates.
            S_GrowthRayScale = Stat(0, M(ST.ScaleMultiplier, SS.Max, 0.5f));
            S_ScaleUp50 = Stat(0, M(ST.ScaleMultiplier, SS.Max, 0.5f));
            S_ScaleToDoubleSize = Stat(0, M(ST.ScaleMultiplier, SS.Max, 1f));

            S_PowerPlantBuff = Stat(0, M(ST.Energy, SS.RegenMultiplier, 0.5f), M(ST.Heat, SS.RegenMultiplier, 0.5f));

            // Pairs a 0.5 speed cut with a 0.5 rise in CooldownMultiplier inside one buff.
            S_TimeSwell = Stat(1, M(ST.Speed, SS.MaxMultiplier, -0.5f), M(ST.CooldownMultiplier, SS.Max, 0.5f));

            // Cooldown reductions write CooldownMultiplier through SS.Max rather than
            // MaxMultiplier, as S_Chronodrive does.
            S_Quicken5 = Stat(0, M(ST.CooldownMultiplier, SS.Max, -0.05f));
            S_Quicken10 = Stat(0, M(ST.CooldownMultiplier, SS.Max, -0.1f));
            S_Quicken25 = Stat(0, M(ST.CooldownMultiplier, SS.Max, -0.25f));
            S_ManueverHinder50 = Stat(1, M(ST.Manueverability, SS.MaxMultiplier, -0.5f));
            S_Manuever25 = Stat(0, M(ST.Manueverability, SS.MaxMultiplier, 0.25f));

            S_HealthRegenDisable = Stat(1, M(ST.Hull, SS.RegenMultiplier, -1f), M(ST.Shield, SS.RegenMultiplier, -1f));

            S_HPBoost5 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.05f));
            S_HPBoost20 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.2f));
            S_HPBoost25 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.25f));
            S_HPBoost33 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.33f));
            S_HPBoost50 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.5f));
            S_HPBoost100 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 1f));
            S_HPBoost200 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 2f));
            S_HPBoost300 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 3f));
            S_HPBoost500 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 5f));
            S_HPBoost1000 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 10f));

            S_HullBoost33 = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.33f));

            S_TrenchRun = Stat(0, M(ST.Speed, SS.MaxMultiplier, 0.25f));

            S_Churchill = Stat(0, M(ST.DamageRecievedMultiplier, SS.Max, -0.25f));

            // Works in both directions at once: +0.25 damage dealt and -0.25 damage received.
            S_LinkBuff = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.25f), M(ST.DamageRecievedMultiplier, SS.Max, -0.25f));
            // The hull +1 and +0.5 templates from here down to S_PVP have identical effects but
            // are kept apart under their own fields.
            S_EliseBuff = Stat(0, M(ST.Hull, SS.MaxMultiplier, 1f));
            S_EnkiduBuff = Stat(0, M(ST.Hull, SS.MaxMultiplier, 1f));
            S_VexBuff = Stat(0, M(ST.Hull, SS.MaxMultiplier, 1f));
            S_BodkinBuff = Stat(0, M(ST.Hull, SS.MaxMultiplier, 1f));
            S_ScowMobility = Stat(0, M(ST.Speed, SS.MaxMultiplier, 0.25f), M(ST.RotationSpeed, SS.MaxMultiplier, 0.25f));

            S_ActIIBuff = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.5f));
            S_Teaser = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.5f));

            S_WaveMode = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.5f));
            S_SpireMode = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.5f));
            S_SpireModePlayer = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.5f));
            S_Gladiator = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.5f));
            S_GladiatorPlayer = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.5f));
            S_PVP = Stat(0, M(ST.Hull, SS.MaxMultiplier, 0.5f));

            POW_DamageAmp = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.25f));

            POW_Reload = Stat(0, M(ST.ReloadTime, SS.MaxMultiplier, -0.5f));
            // Carries the same modifier as V_HullDebuff below.
            S_NoHullRegen = Stat(1, M(ST.Hull, SS.RegenMultiplier, -1f));
            S_SageRage = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.5f));
            // Both overload stats use MaxMultiplier -0.5, which halves them by the base-of-1 rule.
            S_OverloadProtect = Stat(0, M(ST.OverloadDuration, SS.MaxMultiplier, -0.5f), M(ST.OverloadHullDamage, SS.MaxMultiplier, -0.5f));

            S_AttackCommand = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.1f));
            S_DefendCommand = Stat(0, M(ST.DamageRecievedMultiplier, SS.Max, -0.1f));
            S_AttackMyTargetCommand = Stat(0, M(ST.DamageDealtMultiplier, SS.Max, 0.1f));
            // Passive Economizer: engines, afterburners and dampeners cost no heat or energy.
            S_Economizer = Stat(0, M(ST.EngineHeat, SS.MaxMultiplier, -1f), M(ST.EngineEnergy, SS.MaxMultiplier, -1f),
                M(ST.AfterburnerHeat, SS.MaxMultiplier, -1f), M(ST.AfterburnerEnergy, SS.MaxMultiplier, -1f), M(ST.SpaceBrakeHeat, SS.MaxMultiplier, -1f));
            #endregion

            #region Grapples
            // A negative friction makes the grapple hold at touching distance (SmartFriction); the
            // repel tether pushes out to its offset.
            G_ElasticGrapple = Grapple(0.04f, 0f, -1f);
            G_EnergyChain = Grapple(0.04f, 0f, -1f);
            G_EnergyHooks = Grapple(0.04f, 0f, -1f);
            // Passes pulls 0 and pushes 1. Every other grapple made through the helper either
            // keeps the default 1 and 1 or passes 1 and 0, and all of them use spring constant
            // 0.04.
            G_RepelTether = Grapple(0.04f, 300f, 1f, 0, 1);
            G_WebRocket = Grapple(0.04f, 0f, -1f);
            G_Arachnid = Grapple(0.04f, 0f, -1f);
            // Pulls 1 and pushes 0, the reverse of G_RepelTether; the Vault, Spike and Rocket
            // pairs below use the same values.
            G_GatherDeployed = Grapple(0.04f, 0f, -1f, 1, 0);
            G_GatherDeployedPullBack = Grapple(0.04f, 0f, -1f, 1, 0);
            G_GrappleChain = Grapple(0.04f, 0f, -1f);
            G_AutoPiton = Grapple(0.04f, 0f, -1f);
            G_TetherBuoy = Grapple(0.04f, 0f, -1f);
            // Built directly rather than through Grapple, so it takes ScaleSpringGrappleToMass
            // instead of fixed spring values; EMAttach is built the same way.
            G_HardGrapple = new SmartSpringGrappleBuff(null, null, null, null, Color.White, "", ScaleSpringGrappleToMass);
            G_Legare = Grapple(0.04f, 0f, -1f);
            G_Coffin = Grapple(0.04f, 0f, -1f);
            G_TetherPole = Grapple(0.04f, 0f, -1f);
            G_GrapplePiton = Grapple(0.04f, 0f, -1f);
            G_Vault = Grapple(0.04f, 0f, -1f, 1, 0);
            G_VaultToOwner = Grapple(0.04f, 0f, -1f, 1, 0);
            G_Spike = Grapple(0.04f, 0f, -1f, 1, 0);
            G_SpikeToOwner = Grapple(0.04f, 0f, -1f, 1, 0);
            G_Rocket = Grapple(0.04f, 0f, -1f, 1, 0);
            G_RocketToOwner = Grapple(0.04f, 0f, -1f, 1, 0);
            G_ElectricFlail = Grapple(0.04f, 0f, -1f);
            #endregion

            #region Frictions
            // A friction acts as friction^(1/mass) a 1/60 s tick. Missions leave F_Medium on ships
            // that fly and fight on (the Crescent's hosts and Mavenbolt, ambush waves), so the lighter
            // ones stay mild; F_Hard holds (anchors, snares, cinematics): 0.88 a tick at mass 30.
            // F_FullStop and the Rostrum freeze are 0, a stop whatever the mass: the freeze also
            // multiplies mass by 100, which left 0.5 at 0.999 a tick.
            F_ExtremelyLight = Friction(0.99f);
            F_VeryLight = Friction(0.98f);
            F_Light = Friction(0.96f);
            // By the rule above, 0.93 at mass 1 leaves 0.93^60, about 0.013, of the speed after
            // one second. At mass 30 each tick keeps 0.93^(1/30), about 0.9976, so one second
            // keeps about 0.865.
            F_Medium = Friction(0.93f);
            // At mass 1 this keeps only 2% of the speed after a single tick.
            F_Hard = Friction(0.02f);

            // The helper passes no visuals, so these are built exactly like the five above; only
            // the field they land in differs.
            F_ExtremelyLightNoGraphic = Friction(0.99f);
            F_VeryLightNoGraphic = Friction(0.98f);
            F_LightNoGraphic = Friction(0.96f);
            F_MediumNoGraphic = Friction(0.93f);
            F_HardNoGraphic = Friction(0.02f);

            F_DampeningBeam = Friction(0.95f);
            F_FrictionBeam = Friction(0.9f);
            F_FullStop = Friction(0f);
            F_AnchorDeploy = Friction(0.8f);
            F_Arachnid = Friction(0.9f);

            // Takes ScaleFrictionToMass in place of a fixed friction; EMFriction is built the same
            // way.
            F_MediumIgnoreMass = new SmartFrictionBuff(ScaleFrictionToMass, 0, 0, 1, null, null, null, null, Color.White, "");
            #endregion

            #region BoostBuffs
            // The four boosts differ only in their second argument: 2, 1.5, 1 and 1.5.
            TheRocketBoost = new BoostBuff(0, 2f, 0, 1, 1, null, null, null, null, Color.White, "");
            RocketOnARopeBoost = new BoostBuff(0, 1.5f, 0, 1, 1, null, null, null, null, Color.White, "");
            PlasmaThrusterBoost = new BoostBuff(0, 1f, 0, 1, 1, null, null, null, null, Color.White, "");
            RainbowBoost = new BoostBuff(0, 1.5f, 0, 1, 1, null, null, null, null, Color.White, "");
            #endregion

            #region DOTs
            // TowerDot and POW_Repair take the same 10 and 1, but one is a damage-over-time type
            // and the other a heal-over-time type.
            TowerDot = new DoTBuff(10f, 1f, 0, 0, null, null, null, null, Color.White, "");
            POW_Repair = new HoTBuff(10f, 1f, 0, 0, null, null, null, null, Color.White, "");
            HoT_MendingManeuver = new HoTBuff(5f, 0.5f, 0, 0, null, null, null, null, Color.White, "");
            // The only template here that passes the two trailing flags, false then true.
            HoT_SecurityShielding = new HoTBuff(5f, 0.5f, 0, 0, null, null, null, null, Color.White, "", false, true);

            Doom = new DoomBuff(0, 0, null, null, null, null, Color.White, "");
            #endregion

            #region DirectionalShields
            // Multipliers below 1 shield the struck side (DSP), above 1 expose it (DSN); the power
            // narrows the covered arc.
            DSP_VeryLight_MediumSpread_WithFade = Shield(0, 0.95f, 2f, true);
            // At a multiplier of 0.5, a hit of 100 on the covered side becomes 50. The 0.95 of the
            // lightest shield makes it 95, and DSN_ShiftShield's 1.5 makes it 150.
            DSP_ShiftShield = Shield(0, 0.5f, 2f, false);
            DSP_ShieldBash = Shield(0, 0.5f, 2f, false);
            DSP_Light_MediumSpread_WithFade = Shield(0, 0.9f, 2f, true);
            DSP_Medium_MediumSpread = Shield(0, 0.8f, 2f, false);
            DSP_Strong_MediumSpread = Shield(0, 0.7f, 2f, false);
            // The only shield here with power 1 rather than 2, so its arc is narrowed least.
            DSP_VeryStrong_StrongSpread_WithFade = Shield(0, 0.5f, 1f, true);

            DSN_ShiftShield = Shield(1, 1.5f, 2f, false);
            DSN_VeryLight_MediumSpread_WithFade = Shield(1, 1.05f, 2f, true);
            DSN_PiercingGemini = Shield(1, 1.25f, 2f, false);
            #endregion

            #region EBO
            // The last argument picks the side: true hooks damage the holder receives and false
            // hooks damage it deals, as the Power to Engines pair shows.
            E_Invulnerability = ModDamage(0, NullifyDamage, true);
            E_HunkerDown = ModDamage(0, ReduceDamageTo30Percent, true);
            E_FortifyStructures = ModDamage(0, NullifyDamageSecond, true);
            E_FortifyWithLine = ModDamage(0, NullifyDamageThird, true);
            E_ZealShielding = ModDamage(0, ApplyZealShieldDamage, true);
            E_AmpShields = ModDamage(0, ReduceDamageTo25Percent, true);
            E_DeployableAvoidance = ModDamage(0, ApplyDeployableAvoidance, true);

            E_CargoLoaderMitigation = ModDamage(0, ReduceDamageTo75Percent, true);

            E_FallbackShielding = ModDamage(0, ReduceDamageTo67Percent, true);
            E_TempTuningMitigate = ModDamage(0, ReduceDamageTo85Percent, true);
            // The Temp Tuning pair splits across both sides: Mitigate hooks damage received and
            // Amplify hooks damage dealt.
            E_TempTuningAmplify = ModDamage(0, IncreaseDamageTo115Percent, false);

            E_ShieldAmp = ModDamage(0, ReduceShieldDamage, true);

            E_DamageMitigate90 = ModDamage(0, ReduceDamageTo10Percent, true);

            E_SageShieldMitigate = ModDamage(0, ReduceDamageTo25PercentSecond, true);

            E_HunterAvoidance = ModDamage(0, HalveAEDamage, true);

            // Power to Engines: lower damage dealt, higher damage received.
            E_PowerToEngineDealt = ModDamage(1, ReduceDamageTo50Percent, false);
            E_PowerToEngineReceived = ModDamage(1, IncreaseDamageTo150Percent, true);

            E_MOBABossDamage = ModDamage(0, IncreaseDamageTo130Percent, false);
            E_MOBABossMitigation = ModDamage(0, ReduceDamageTo70Percent, true);
            E_MOBAStructureMitigation = ModDamage(0, ReduceDamageTo80Percent, true);

            // AbilityCost templates hook an ability's cost and AbilityActivate templates hook its
            // activation; each wraps one delegate.
            E_HostileEfficiency = AbilityCost(QuarterGoodAbilityCost);
            E_HostileHaste = AbilityActivate(QuarterGoodAbilityCooldown);
            E_Haste = AbilityActivate(HalveCooldown);
            E_DeployHaste = AbilityActivate(QuarterDeployCooldown);
            E_LinkHaste = AbilityActivate(QuarterNonBolsterCooldown);
            E_SageHaste = AbilityActivate(HalveSageCooldown);
            E_SwiftSoul = AbilityActivate(ReduceCooldownTo75Percent);
            E_SalvageHaste = AbilityActivate(ReducePayloadCooldown);
            E_TacticalWeaponsHaste = AbilityActivate(ReduceGoodAbilityCooldown);

            // The six TopGun activation templates share one delegate, while E_TopGun7 hooks cost
            // instead.
            E_TopGun1 = AbilityActivate(ReduceCooldownTo95Percent);
            E_TopGun2 = AbilityActivate(ReduceCooldownTo95Percent);
            E_TopGun3 = AbilityActivate(ReduceCooldownTo95Percent);
            E_TopGun4 = AbilityActivate(ReduceCooldownTo95Percent);
            E_TopGun5 = AbilityActivate(ReduceCooldownTo95Percent);
            E_TopGun6 = AbilityActivate(ReduceCooldownTo95Percent);
            E_TopGun7 = AbilityCost(ReduceCostTo95Percent);
            // Shroud charges stack up to five times (Passive_Shroud).
            E_ShroudBS = ModDamage(0, IncreaseDamageTo115Percent, false);
            E_ShroudBS.MaxStacks = 5;
            // Built directly so it can take ShroudSiphon, run on damage, with its last flag set to
            // false.
            E_ShroudSiphon = new EBuffOnDamage(0, 0, 0, 1, null, null, null, null, Color.White, "", ShroudSiphon, false);

            E_ShroudAvoidance = ModDamage(0, ApplyShroudStackAvoidance, true);

            // E_FortMitigate works on damage received and E_FortAmp on damage dealt, each through
            // its own delegate.
            E_FortMitigate = ModDamage(0, ApplyFortStackMitigation, true);
            E_FortAmp = ModDamage(0, ApplyFortStackDamage, false);

            E_AvoidanceGyros = ModDamage(0, ApplyAvoidanceGyro, true);

            E_EnvProtection25 = ModDamage(0, ReduceNonAbilityDamageTo75Percent, true);
            E_EnvProtection50 = ModDamage(0, ReduceNonAbilityDamageTo50Percent, true);
            E_EnvProtection75 = ModDamage(0, ReduceNonAbilityDamageTo25Percent, true);
            E_EnvProtection100 = ModDamage(0, NullifyNonAbilityDamage, true);
            // The only environment template flagged as a debuff; like the protections above, it
            // hooks damage received.
            E_EnvVulnerability100 = ModDamage(1, DoubleNonAbilityDamage, true);

            POW_Mitigate = ModDamage(0, ReduceDamageTo90Percent, true);
            POW_Haste = AbilityActivate(ReduceCooldownTo75Percent);
            POW_Efficiency = AbilityCost(HalveMobilityAndAttackCost);

            E_Economizer = AbilityCost(HalveMovementAndLaserCost);

            // Both deploy templates pass 1 as their last argument.
            E_TurretDefenseDeploy = new EBuffMaxDeploy(0, 0, 0, 1, null, null, null, null, Color.White, "", 1);
            E_FlyingFortress = new EBuffMaxDeploy(0, 0, 0, 1, null, null, null, null, Color.White, "", 1);
            E_ResonantLashCost = AbilityCost(ApplyResonantLashCostHaste);
            E_ResonantLashHaste = AbilityActivate(ApplyResonantLashCooldownHaste);
            E_SageSurge = AbilityCost(RemoveAbilityCost);

            // The one healing template flagged as a debuff; E_CommandPost is its beneficial
            // counterpart, with a doubling delegate.
            E_Corrode = new EBuffModHeal(1, 0, 0, 1, null, null, null, null, Color.White, "", HalveHealing);
            E_CommandPost = new EBuffModHeal(0, 0, 0, 1, null, null, null, null, Color.White, "", DoubleHealing);

            // Unstoppable ends every debuff that takes control of the ship as it lands.
            E_Unstoppable = new EOnBuffApply(ExpireBuff, true, true, true,
                BuffType.Disable, BuffType.Disarm, BuffType.Adrift, BuffType.Grapple, BuffType.MoveImpare, BuffType.MoveSpeedDown);

            // These three are built directly around their own delegates, hooked through
            // EBuffOnDeathPrevent and EBuffOnModStat.
            E_Immortal = new EBuffOnDeathPrevent(0, 0, 0, 1, null, null, null, null, Color.White, "", PreventLethalDamage);
            E_SurgeResist = new EBuffOnModStat(0, 0, 0, 1, null, null, null, null, Color.White, "", HalveHeatAndEnergyChange);
            E_BreakResist = new EBuffOnModStat(0, 0, 0, 1, null, null, null, null, Color.White, "", QuarterHeatAndEnergyChange);
            #endregion

            #region Abilities
            // Binds to ButtonType.Y and takes the ability and button from the GetSageAbilityID and
            // GetSageButton delegates rather than fixing them here.
            SageBind = new BuffBindAbility(0, 0, 0, 1, null, null, null, null, Color.White, "", ButtonType.Y, 0, GetSageAbilityID, GetSageButton);
            #endregion

            #region Gen_Buffs
            // Gen takes up to three delegates. Update receives two entities and the buff, while
            // apply and unapply receive the holder; a null means that step does nothing.
            // Gen_DeathBlossomRotate below reuses ForceRotationFast as a debuff.
            Gen_ScannerBuoyRotate = Gen(0, ForceRotationFast);
            Gen_ScannerBuoyRotateSlow = Gen(0, ForceRotationSlow);
            Gen_InfinitePayload = Gen(0, BS_ConvictionBuffApplyLogic);
            Gen_DeathBlossomRotate = Gen(1, ForceRotationFast);

            // These take no delegates at all and differ only by the field they land in.
            Gen_EchoTurret1 = Gen(0);
            Gen_EchoTurret2 = Gen(0);
            Gen_EchoTurret3 = Gen(0);

            // Apply and unapply undo each other, so every apply must be matched by exactly one
            // unapply.
            Gen_Vanish = Gen(0, null, e => e.EnterStealth(), e => e.ExitStealth());
            // CanStealth is a counter, not a flag. Two overlapping buffs from this pair each take
            // and return one step, so the count gets back to where it started only after both
            // expire.
            Gen_SageSight = Gen(1, null, e => e.CanStealth--, e => e.CanStealth++);
            Gen_Spotted = Gen(1, null, e => e.CanStealth--, e => e.CanStealth++);
            Gen_OverHeat = Gen(1, BS_OverHealApplyLogic);
            Gen_Overload = Gen(1, BS_EnergySurplusApplyLogic);
            Gen_DisableRotate = Gen(1, null, BS_CantRotateApplyLogic, BS_CantRotateExpireLogic);
            Gen_RotateToDirection = Gen(0, BS_RotatingToApplyLogic);
            Gen_RotateToDirectionMed = Gen(0, BS_RotatingTo2ApplyLogic);
            // DisableEnvCheck and EnableEnvCheck, like HullDevourerApply and HullDevourerExpire
            // below, form apply and unapply pairs that must stay matched.
            Gen_IgnoreEnvironment = Gen(0, null, DisableEnvCheck, EnableEnvCheck);
            Gen_DisableAbilities = Gen(0, null, HullDevourerApply, HullDevourerExpire);
            Gen_Transcendence = Gen(0, DeathPulseHeal);

            // Runs CloseTogetherSageSense as its update step, flagged as a debuff.
            Gen_LockToOwner = Gen(1, CloseTogetherSageSense);

            Gen_NormalMaxEnergy = Gen(0, BS_EnergyRefillApplyLogic);
            #endregion

            #region Voe_Abilities
            // V_ShieldDebuff and V_HullDebuff use -1, while the energy and heat debuffs use -0.5.
            V_EnergyDebuff = Stat(1, M(ST.Energy, SS.RegenMultiplier, -0.5f));
            V_HeatSinkDebuff = Stat(1, M(ST.Heat, SS.RegenMultiplier, -0.5f));
            V_ShieldDebuff = Stat(1, M(ST.Shield, SS.RegenMultiplier, -1f));
            V_HullDebuff = Stat(1, M(ST.Hull, SS.RegenMultiplier, -1f));
            // With no modifiers the params array is empty, so these V_ templates change no stat.
            V_Disarm = Stat(1);
            V_Disable = Stat(1);

            V_RLS = Stat(0);
            V_LDS = Stat(0);

            V_Reload = Stat(0);
            V_RelayCoordinates = Stat(0);
            V_AssistCommand = Stat(0);
            V_AssistCommandLine = Stat(0);

            V_FortifyStructure = Stat(0);

            V_HealBuoy = Stat(0);
            V_SnareBuoy = Stat(1);
            V_LaserSnapBuoy = Stat(1);
            V_TetherBuoy = Stat(1);
            V_ShieldBuoy = Stat(0);

            V_LaserSnap = Stat(1);

            V_Perlite = Stat(0);
            V_StabilizePerlite = Stat(0);

            V_CCC1 = Stat(0);
            V_CCC2 = Stat(0);
            V_CCC3 = Stat(0);
            V_CCC4 = Stat(0);
            V_CCC5 = Stat(0);
            V_ResonantSaw = Stat(0);

            V_Decoy = Stat(0);

            V_ValkarosPuppet = Stat(0);

            V_SageRage = Stat(0);
            V_Scrapnel = Stat(0);

            V_SpawnInvuln = Stat(0);
            V_Invuln = Stat(0);

            V_FollowMe = Stat(0);
            #endregion

            #region charge/growth states
            // The charge pair sets a signed Max of +1 or -1; RostrumSurgeCharge below repeats
            // NegativeCharge's modifier.
            PositiveCharge = Stat(0, M(ST.Charge, SS.Max, 1f));
            NegativeCharge = Stat(0, M(ST.Charge, SS.Max, -1f));

            // Uses the same ±0.5 ScaleMultiplier as S_ScaleUp50 and the Rostrum disperse
            // templates; NeutralGrowth carries no modifier.
            PositiveGrowth = Stat(0, M(ST.ScaleMultiplier, SS.Max, 0.5f));
            NegativeGrowth = Stat(0, M(ST.ScaleMultiplier, SS.Max, -0.5f));
            NeutralGrowth = Stat(0);

            EMAttach = new SmartSpringGrappleBuff(null, null, null, null, Color.White, "", ScaleSpringGrappleToMass);
            EMFriction = new SmartFrictionBuff(ScaleFrictionToMass, 0, 0, 1, null, null, null, null, Color.White, "");

            RostrumTFreezeFriction = Friction(0f);

            RostrumTFreezeMass = Stat(1, M(ST.Mass, SS.MaxMultiplier, 99f));

            RostrumLightsOn = Stat(0);
            RostrumLightsClicked = Stat(0);

            // The two scale-down templates are identical but remain separate templates.
            RostrumDisperseScaleDown = Stat(0, M(ST.ScaleMultiplier, SS.Max, -0.5f));
            RostrumDisperseScaleDownOnCollide = Stat(0, M(ST.ScaleMultiplier, SS.Max, -0.5f));
            RostrumDisperseScaleUp = Stat(0, M(ST.ScaleMultiplier, SS.Max, 0.5f));

            RostrumSurgeCharge = Stat(0, M(ST.Charge, SS.Max, -1f));
            RostrumSurgeParticle = Stat(0);
            #endregion
        }

        /// <summary>
        /// Every helper passes the same block after isDebuff: 0, 0, 1, four nulls, Color.White and
        /// an empty string, followed by its own parameters.
        /// </summary>
        private static StatusBuff Status(int isDebuff, StatusEffectType state)
        {
            return new StatusBuff(isDebuff, 0, 0, 1, null, null, null, null, Color.White, "", state);
        }

        /// <summary>
        /// params lets a call list any number of modifiers, including none.
        /// </summary>
        private static StatBuff Stat(int isDebuff, params StatModifier[] statModifiers)
        {
            return new StatBuff(isDebuff, 0, 0, 1, null, null, null, null, Color.White, "", statModifiers);
        }

        /// <summary>
        /// Keeps the template lines short; ST names the stat and SS its sub-stat.
        /// </summary>
        private static StatModifier M(ST stat, SS subStat, float amount)
        {
            return new StatModifier(stat, subStat, amount);
        }

        /// <summary>
        /// Pulls and pushes default to 1. True and false are passed fixed for every grapple built
        /// here, and friction goes last.
        /// </summary>
        private static SpringGrappleBuff Grapple(float springConstant, float springOffset, float friction, byte pulls = 1, byte pushes = 1)
        {
            return new SpringGrappleBuff(null, null, null, null, Color.White, "", springConstant, springOffset, pulls, pushes, true, false, friction);
        }

        /// <summary>
        /// Accepts 0, which the full-stop templates use.
        /// </summary>
        private static FrictionBuff Friction(float friction)
        {
            return new FrictionBuff(friction, 0, 0, 1, null, null, null, null, Color.White, "");
        }

        /// <summary>
        /// Unlike Grapple and Friction, this helper takes isDebuff, which the DSN templates set to
        /// 1.
        /// </summary>
        private static DirectionalShieldBuff Shield(int isDebuff, float damageMultiplier, float directionPower, bool fade)
        {
            return new DirectionalShieldBuff(isDebuff, 0, 0, 1, null, null, null, null, Color.White, "", damageMultiplier, directionPower, fade);
        }

        /// <summary>
        /// The action is a ModifyDirectDamageEvent; onDamageRecieved picks received damage (true)
        /// or dealt damage (false).
        /// </summary>
        private static EBuffOnModDamage ModDamage(int isDebuff, ModifyDirectDamageEvent action, bool onDamageRecieved)
        {
            return new EBuffOnModDamage(isDebuff, 0, 0, 1, null, null, null, null, Color.White, "", action, onDamageRecieved);
        }

        /// <summary>
        /// Activation and cost templates are never debuffs: both helpers pass 0 for the flag.
        /// </summary>
        private static EBuffOnAbilityActivate AbilityActivate(OnAbilityEvent action)
        {
            return new EBuffOnAbilityActivate(0, 0, 0, 1, null, null, null, null, Color.White, "", action);
        }

        private static EBuffOnAbilityCost AbilityCost(OnAbilityEvent action)
        {
            return new EBuffOnAbilityCost(0, 0, 0, 1, null, null, null, null, Color.White, "", action);
        }

        /// <summary>
        /// All three delegates default to null, so Gen(0) builds a template with no behaviour of
        /// its own.
        /// </summary>
        private static BuffGen Gen(int isDebuff, TripleInstanceMethod<Entity, Entity, Buff> update = null, InstanceMethod<Entity> apply = null, InstanceMethod<Entity> unapply = null)
        {
            return new BuffGen(isDebuff, 0, 0, 1, null, null, null, null, Color.White, "", update, apply, unapply);
        }
    }
}
