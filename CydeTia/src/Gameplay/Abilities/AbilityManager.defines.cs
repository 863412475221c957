/*
 * Holds the tuning constants and the shared ability templates of the static AbilityManager class.
 * Each template is built once by a static field initializer and is then read through its public
 * field. Templates are grouped by kind: projectiles, cones, lasers, fields, movement, stealth,
 * Gemini consume, deploy, defensive, misc, archetype, sage, passive, Rostrum, race and MegaNode.
 * Many active templates are a ChargingAbility that holds a separate inner "Release" ability. Most
 * passives are a few generic classes set up with a Conditional predicate, BuffManager buffs or
 * hook method groups, so they differ by constructor arguments rather than by subclass.
 * Initializers read static members of BuffManager, EmitterManager, TempEmitterDataManager,
 * ConeDataManager, LineDataManager, SimpleModelManager, RostrumManager and BurstDataManager, so
 * each of those classes initializes on its first read here.
 */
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
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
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
        /// <summary>
        /// A public const is copied into each caller at compile time. Code in other assemblies that
        /// reads it keeps the old 1.75 until it is rebuilt; the same holds for every public const
        /// below.
        /// </summary>
        public const float ShroudMaxDamageIncrease = 1.75f;
        /// <summary>
        /// Unlike ShroudMaxDamageIncrease, this is a fraction below 1: 0.30 of 200 is 60.
        /// </summary>
        public const float ShroudMaxSiphon = .30f;
        /// <summary>
        /// Stack count for the Fortification passive, paired with FortMaxDamageIncrease and
        /// FortMaxMitigate.
        /// </summary>
        public const int FortificationStacks = 5;
        /// <summary>
        /// Together with FortMaxMitigate below, this sits the same distance from 1 on each side: 1
        /// + 0.3 and 1 - 0.3.
        /// </summary>
        public const float FortMaxDamageIncrease = 1.3f;
        /// <summary>
        /// As a multiplier, 0.7 turns 100 into 70.
        /// </summary>
        public const float FortMaxMitigate = .7f;
        /// <summary>
        /// A factor of one half: 0.5 times 40 gives 20.
        /// </summary>
        public const float CorrosiveStrikeMultiplier = .5f;
        /// <summary>
        /// ShieldScrambleSiphon below is one tenth of this amount: 0.2 against 0.02.
        /// </summary>
        public const float ShieldScrambleAmount = .2f;
        /// <summary>
        /// At 0.02, a value of 500 yields 10.
        /// </summary>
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
        /// <summary>
        /// Private, so only AbilityManager can read it. Of the math module values, Addition adds 30
        /// damage and Division takes 25 energy per hit, while this heals 10.
        /// </summary>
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
        /// <summary>
        /// This and TTuningDamageMod do not cancel each other out: 100 times 1.15 times 0.85 gives
        /// 97.75, not 100.
        /// </summary>
        public const float TTuningMitigateMod = .85f;
        /// <summary>
        /// As a multiplier, 0.75 turns 8 into 6.
        /// </summary>
        public const float SwiftSoulMultiplier = .75f;
        /// <summary>
        /// Public like SwiftSoulMultiplier, so code outside AbilityManager can read both Swift Soul
        /// values.
        /// </summary>
        public const float SwiftSoulDuration = 6;
        /// <summary>
        /// A flat amount, unlike the ratio constants around it. Changing it moves the heal by the
        /// same number of points whatever the target's size.
        /// </summary>
        public const float SalvationHealAmount = 275;
        /// <summary>
        /// Paired values: the buff is a 25% fraction and the nerf a 10% fraction.
        /// </summary>
        public const float GlassCannonBuff = .25f;
        /// <summary>
        /// Public const, so any code that reads it gets the literal 0.1 built in.
        /// </summary>
        public const float GlassCannonNerf = .1f;
        /// <summary>
        /// At 1, a radius multiplied by it is unchanged: 250 stays 250.
        /// </summary>
        public const float ShieldAmpRadiusMult = 1f;
        /// <summary>
        /// About one third: 0.33 of 90 is 29.7, not quite 30.
        /// </summary>
        public const float ShieldAmpMitigate = .33f;
        /// <summary>
        /// A rate per second: over 6 seconds it gives 60.
        /// </summary>
        public const float TranscendenceHealPerSec = 10;
        /// <summary>
        /// One half: 0.5 of 40 is 20.
        /// </summary>
        public const float EconomizerMod = .5f;
        /// <summary>
        /// Private to AbilityManager. As a multiplier, 0.7 turns 10 into 7.
        /// </summary>
        private const float SlipPlatingMultiplier = .7f;
        /// <summary>
        /// Private to AbilityManager. As a multiplier, 0.75 turns 8 into 6.
        /// </summary>
        private const float SteadfastThreadMultiplier = .75f;
        /// <summary>
        /// Private to AbilityManager. As a multiplier, 0.25 turns 8 into 2.
        /// </summary>
        private const float ReliableWeaponryMultiplier = .25f;
        /// <summary>
        /// Close to two thirds but not exactly: 0.67 of 30 is 20.1.
        /// </summary>
        public const float FallbackShieldingMultiplier = .67f;
        /// <summary>
        /// A rate per second: at 60 per second, half a second gives 30.
        /// </summary>
        public const float SecurityShieldingHealPerSecond = 60;
        /// <summary>
        /// Public, unlike the similar 0.75 SteadfastThreadMultiplier above, so code outside
        /// AbilityManager can read it.
        /// </summary>
        public const float PersistenceMultiplier = .75f;
        /// <summary>
        /// At 1.333 a value of 3 becomes about 4.
        /// </summary>
        private const float EntanglementMultiplier = 1.333f;
        /// <summary>
        /// Private to AbilityManager; a duration constant with no other use shown in this part of
        /// the class.
        /// </summary>
        private const float CorrosiveBeaconDuration = 2;
        /// <summary>
        /// Six times MendingPayloadHealAmount: 30 against 5.
        /// </summary>
        public const float HealogramsHealAmount = 30;
    
        #region Dictionaries
        /// <summary>
        /// These dictionaries are declared without initializers. They stay null until assigned, so
        /// reading them before setup throws.
        /// </summary>
        public static Dictionary<AbilityType, string> AbilityTypePrefixes; 
        /// <summary>
        /// Keyed by Archetype, like ArchetypeSageButtons below. A lookup through the indexer with
        /// an Archetype that was never added throws KeyNotFoundException, while TryGetValue returns
        /// false instead.
        /// </summary>
        public static Dictionary<Archetype, Ability> ArchetypeSageAbilities;
        /// <summary>
        /// The value is an int per Archetype. It is kept apart from ArchetypeSageAbilities, so the
        /// two dictionaries must be filled with the same keys for a lookup in one to have a partner
        /// in the other.
        /// </summary>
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
        public static FireDumbMine P_DumbMine = new FireDumbMine("Dumb Mine", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "DumbMine", "mineLight", 2f, 20f, -10f, 0f, 0f, 0, 0.05f, 1f, 4, 300f);
        /// <summary>
        /// Takes exactly the same numbers as P_DumbMine; only the class, the name and the
        /// "StealthMine" asset string differ.
        /// </summary>
        public static FireStealthMine P_StealthMine = new FireStealthMine("Stealth Mine", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "StealthMine", "mineLight", 2f, 20f, -10f, 0f, 0f, 0, 0.05f, 1f, 4, 300f);
        /// <summary>
        /// Uses the shared projectile argument list with one extra trailing 1f.
        /// </summary>
        public static FireNX180 P_NX180 = new FireNX180("NX180", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "NX180", 2f, 20f, -10f, 0f, 0f, 0, 1f);
        /// <summary>
        /// Has an extra 0.8f after 10f, and 10f where most projectiles pass 50f. The same extra
        /// 0.8f slot appears in the homing templates P_GeminiSeekers, P_SmartRocket, P_HeatSeeker,
        /// P_IlliadMissle, P_ChemicalWarhead and A_MissleTurret.
        /// </summary>
        public static FireSwarmers P_Swarmers = new FireSwarmers("Swarmers", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 0.8f, 8f, 10f, 30, "Swarmers", 2f, 20f, -10f, 0f, 0f, 0, 5, 250f);
        /// <summary>
        /// The bare form of the projectile argument list used across this region: 3f, 0.5f, 10f,
        /// 8f, 50f, 30, the asset name, then 2f, 20f, -10f, 0f, 0f, 0 with nothing after.
        /// </summary>
        public static FireLongbow P_Longbow = new FireLongbow("Longbow", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "Longbow", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Built the same way as P_Longbow. As a separate instance it can be configured apart from
        /// the normal Longbow.
        /// </summary>
        public static FireLongbow P_InfiniteLongbow = new FireLongbow("Infinite Longbow", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "Longbow", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Same bare argument list as P_Longbow; only the class, name and "ASPRocket" asset differ.
        /// </summary>
        public static FireASPRocket P_ASPRocket = new FireASPRocket("Asp Rocket", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "ASPRocket", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Separate instance from P_ASPRocket with the same constructor.
        /// </summary>
        public static FireASPRocket P_InfiniteASPRocket = new FireASPRocket("Infinite Asp Rocket", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "ASPRocket", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Same bare argument list as P_Longbow, with its own class, name and asset.
        /// </summary>
        public static FireAnathemosRelic P_AnathemosRelic = new FireAnathemosRelic("Anathemos Relic", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "AnathemosRelic", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Same bare argument list as P_Longbow, with its own class, name and asset.
        /// </summary>
        public static FireGhostRocket P_GhostRocket = new FireGhostRocket("Ghost Rocket", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "GhostRocket", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Same bare argument list as P_Longbow, with its own class, name and asset.
        /// </summary>
        public static FireStealthBomb P_StealthBomb = new FireStealthBomb("Stealth Bomb", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "StealthBomb", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Declared as the base ChargingAbility that wraps a FireSuperSineShot. Code that reads this
        /// field sees only ChargingAbility members unless it casts its ModifiedAbility.
        /// </summary>
        public static ChargingAbility P_SuperSineShot = new ChargingAbility("Super Sine Shot", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new FireSuperSineShot("Super Sine Shot Release", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 25f, 30, "SuperSineShot", 2f, 20f, -10f, 0f, 0f, 0, 2, 50f), "chargeLoop", EmitterManager.C_SineShotTrail, TempEmitterDataManager.SineShotTrail, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Passes 5f where most projectiles pass 50f, and positive 10f where most pass -10f.
        /// P_GeminiTrail also passes 5f but keeps -10f.
        /// </summary>
        public static PlasmaTrail P_PlasmaTrail = new PlasmaTrail("Plasma Trail", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 5f, 30, "PlasmaTrail", 2f, 20f, 10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// A mine template: like the other FireX mines it passes the "mineLight" string after its
        /// asset name.
        /// </summary>
        public static FireSentinelMine P_SentinelMine = new FireSentinelMine("Sentinel Mine", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "SentinelMine", "mineLight", 2f, 20f, -10f, 0f, 0f, 0, 1f, 1f, 0.05f);
        /// <summary>
        /// The outer ChargingAbility uses the shared charge list: 1.5f, 0, 1, 0, then the inner
        /// ability, "chargeLoop", the S_PowerUp emitter with CasterCharge data, white, four 1f
        /// values, 0, additive blending and null. The inner FireBoomerang passes 0 where most
        /// projectiles pass 30.
        /// </summary>
        public static ChargingAbility P_Boomerang = new ChargingAbility("Boomerang", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new FireBoomerang("Boomerang Release", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 1.25f, 0, "Boomerang", 2f, 20f, -10f, 0f, 0f, 0, 0.5f, 1.5f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Mine template with "mineLight" and the trailing pair 0.05f, 1f.
        /// </summary>
        public static FireRemoteMine P_RemoteMine = new FireRemoteMine("Remote Mine", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "RemoteMine", "mineLight", 2f, 20f, -10f, 0f, 0f, 0, 0.05f, 1f);
        /// <summary>
        /// Passes 1.25f where most projectiles pass 50f; P_Comet and A_HeavySaw use the same 1.25f.
        /// </summary>
        public static FirePlasmaDisc P_PlasmaDisc = new FirePlasmaDisc("Plasma Disc", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 1.25f, 30, "PlasmaDisc", 2f, 20f, -10f, 0f, 0f, 0, 1f);
        /// <summary>
        /// Typed AbilityType.Mine, but unlike the FireX mine templates it passes no "mineLight"
        /// string after its asset name; P_BlackNeedle and P_HeatCanister are built the same way.
        /// </summary>
        public static FireWebRocket P_WebRocket = new FireWebRocket("Web Rocket", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "WebRocket", 2f, 20f, -10f, 0f, 0f, 0, 1f, 5f);
        /// <summary>
        /// Passes 17f in the slot where most pass 50f; P_StealthSentinels, P_PhotonSalvo and
        /// R_ParticleSplit use the same 17f.
        /// </summary>
        public static FireTriShot P_TriShot = new FireTriShot("Trident Cannon", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 17f, 30, "TriShot", 2f, 20f, -10f, 0f, 0f, 0, 0.3f);
        /// <summary>
        /// Charging template whose inner FireSparks adds 6, 0.3f, 0.05f after the shared list.
        /// </summary>
        public static ChargingAbility P_Sparks = new ChargingAbility("Sparks", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new FireSparks("Sparks Release", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 8f, 30, "Sparks", 2f, 20f, -10f, 0f, 0f, 0, 6, 0.3f, 0.05f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Mine template with "mineLight" and four trailing values: 1f, 0.05f, 2f, 1f.
        /// </summary>
        public static FirePounceMine P_PounceMine = new FirePounceMine("Pounce Mine", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "PounceMine", "mineLight", 2f, 20f, -10f, 0f, 0f, 0, 1f, 0.05f, 2f, 1f);
        /// <summary>
        /// Has the extra 0.8f slot but no trailing values, unlike P_SmartRocket just below.
        /// </summary>
        public static FireGeminiSeekerMissles P_GeminiSeekers = new FireGeminiSeekerMissles("Gemini Seekers", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 0.8f, 8f, 50f, 30, "GeminiSeekers", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Homing form with the extra 0.8f and one trailing 5f; P_HeatSeeker, P_IlliadMissle and
        /// P_ChemicalWarhead pass the same numbers.
        /// </summary>
        public static FireSmartRocket P_SmartRocket = new FireSmartRocket("Smart Rocket", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 0.8f, 8f, 50f, 30, "SmartRocket", 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// MN_MissleSalvoHalfRange further down uses the same class and asset but passes 1.5f
        /// instead of 3f as its first number and 50f instead of 10f. P_PhotonSalvo uses 17f, 1f, 3
        /// against this 10f, 1f, 5.
        /// </summary>
        public static FireMissleSalvo P_MissleSalvo = new FireMissleSalvo("Missle Salvo", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 10f, 30, "MissleSalvo", 2f, 20f, -10f, 0f, 0f, 0, 1f, 5);
        /// <summary>
        /// The FireBeamEmitter templates differ only in a few slots. This one passes 300f, 4, 1f,
        /// and later 0f, false, 0f, false with BeamEmitterLine1. P_TriBeamShot passes 200f, 3, 4f
        /// and 2f. P_EnergyBarrier passes 250f, 2, 0f, then true, MathHelper.PiOver2, true and
        /// BeamEmitterLine2. MN_SLOD passes 800f, 4, 2f and 5f.
        /// </summary>
        public static FireBeamEmitter P_XBeamEmitter = new FireBeamEmitter("Cross-Beam Emitter", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 6f, 0, "XBeamEmitter", 2f, 20f, -10f, 0f, 0f, 0, 300f, 4, 1f, 0.25f, 100f, 0.05f, 0f, 1f, false, 0f, false, false, 10f, LineDataManager.BeamEmitterLine1);
        /// <summary>
        /// Same type as P_XBeamEmitter; three fast-revolving beams on a slow-moving emitter separate
        /// this variant from it.
        /// </summary>
        public static FireBeamEmitter P_TriBeamShot = new FireBeamEmitter("Tri-Beam Shot", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 6f, 0, "XBeamEmitter", 2f, 20f, -10f, 0f, 0f, 0, 200f, 3, 4f, 0.25f, 100f, 0.05f, 2f, 1f, false, 0f, false, false, 10f, LineDataManager.BeamEmitterLine1);
        /// <summary>
        /// Another FireBeamEmitter variant: two still beams across the facing direction that
        /// destroy enemy projectiles.
        /// </summary>
        public static FireBeamEmitter P_EnergyBarrier = new FireBeamEmitter("High-Frequency Barrier", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 6f, 0, "XBeamEmitter", 2f, 20f, -10f, 0f, 0f, 0, 250f, 2, 0f, 0.25f, 100f, 0.05f, 0f, 1f, true, MathHelper.PiOver2, true, false, 10f, LineDataManager.BeamEmitterLine2);
        /// <summary>
        /// Same numbers as P_SmartRocket and P_IlliadMissle; only the class, name and asset differ.
        /// </summary>
        public static FireHeatSeeker P_HeatSeeker = new FireHeatSeeker("Heat Seeker", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 0.8f, 8f, 50f, 30, "HeatSeeker", 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Shares the 1.25f slot value with P_PlasmaDisc and ends in 0.5f.
        /// </summary>
        public static FireComet P_Comet = new FireComet("Comet", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 1.25f, 30, "Comet", 2f, 20f, -10f, 0f, 0f, 0, 0.5f);
        /// <summary>
        /// Passes 0.4f in the slot where most pass 50f. M_PlasmaThruster uses the same 0.4f and 2f,
        /// 0.05f, but 5f, 0.1f where this passes 10f.
        /// </summary>
        public static PlasmaLauncher P_PlasmaLauncher = new PlasmaLauncher("Plasma Launcher", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 0.4f, 30, "PlasmaLauncher", 2f, 20f, -10f, 0f, 0f, 0, 2f, 0.05f, 10f);
        /// <summary>
        /// The inner FireConvergingShot ends in 5f, 200f, 600f, 0.5f after the shared list.
        /// </summary>
        public static ChargingAbility P_ConvergingShot = new ChargingAbility("Converging Shot", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new FireConvergingShot("Converging Shot Release", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "ConvergingShot", 2f, 20f, -10f, 0f, 0f, 0, 5f, 200f, 600f, 0.5f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// This constructor takes no AbilityType or AbilityAlignment, unlike most templates here,
        /// so neither is set from this file.
        /// </summary>
        public static VaultFlail P_VaultFlail = new VaultFlail("Vault Flail", 2f, 20f, -10f, 5f, 1f);
        /// <summary>
        /// Adds 8, 0.5f, 0.05f, 2f after the shared list.
        /// </summary>
        public static FirePlasmaWave P_PlasmaWave = new FirePlasmaWave("Plasma Wave", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 6f, 30, "PlasmaWave", 2f, 20f, -10f, 0f, 0f, 0, 8, 0.5f, 0.05f, 2f);
        /// <summary>
        /// Replaces the usual 2f, 20f, -10f with 0.1f, 1f, -0.5f, which is each divided by 20. The
        /// heavy variant passes 0.2f, 2f, -1f (divided by 10), with 12f and 5f where this passes 8f
        /// and 2.5f.
        /// </summary>
        public static GattlingLaserCannon P_GatlingLaserCannon = new GattlingLaserCannon("Repeating Photocaster", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 2.5f, 30, "GatlingLaserCannon", 0.1f, 1f, -0.5f, 0f, 0f, 0, 0.02f, 0.2f, 0.01f, 0.1f, 2, "laserShot", "laserShot", 2);
        /// <summary>
        /// Heavy variant of P_GatlingLaserCannon: larger bolts with twice the damage, at half the
        /// rate of fire.
        /// </summary>
        public static GattlingLaserCannon P_HeavyGatlingLaserCannon = new GattlingLaserCannon("Heavy Repeating Photocaster", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 12f, 5f, 30, "GatlingLaserCannon", 0.2f, 2f, -1f, 0f, 0f, 0, 0.02f, 0.2f, 0.01f, 0.1f, 2, "laserShot", "laserShot", 2);
        /// <summary>
        /// The heavy variant below passes 4f, 40f, -20f, double this template's 2f, 20f, -10f, and
        /// 12f and 16f where this passes 8f and 8f.
        /// </summary>
        public static Shotgun P_Shotgun = new Shotgun("Shotgun", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 8f, 30, "Shotgun", 2f, 20f, -10f, 0f, 0f, 0, 0.2f, 2, "laserShot", "laserShot", 6, 0.2f);
        /// <summary>
        /// Heavy variant of P_Shotgun: larger bolts with twice the damage, at half the rate of fire.
        /// </summary>
        public static Shotgun P_HeavyShotgun = new Shotgun("Heavy Shotgun", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 12f, 16f, 30, "Shotgun", 4f, 40f, -20f, 0f, 0f, 0, 0.2f, 2, "laserShot", "laserShot", 6, 0.2f);
        /// <summary>
        /// Mine-typed without the "mineLight" string; trailing 1f, 1f, 0.05f.
        /// </summary>
        public static FireBlackNeedle P_BlackNeedle = new FireBlackNeedle("Blackthorn", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "BlackNeedle", 2f, 20f, -10f, 0f, 0f, 0, 1f, 1f, 0.05f);
        /// <summary>
        /// Passes positive 10f where most pass -10f, as P_PlasmaTrail does.
        /// </summary>
        public static FireHeatCanister P_HeatCanister = new FireHeatCanister("Heat Canister", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "HeatCanister", 2f, 20f, 10f, 0f, 0f, 0, 0.05f, 1f);
        /// <summary>
        /// The charge uses TempEmitterDataManager.SpiralCharge rather than CasterCharge, and the
        /// inner FireSpiralShot takes no trailing values.
        /// </summary>
        public static ChargingAbility P_SpiralShot = new ChargingAbility("Helicoid Barrage", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new FireSpiralShot("Helicoid Barrage Release", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "SpiralShot", 2f, 20f, -10f, 0f, 0f, 0), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.SpiralCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Passes 4f where most projectiles pass 50f and has no trailing values.
        /// </summary>
        public static FireBlossomShot P_BlossomShot = new FireBlossomShot("Rhodonea Field", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 4f, 30, "BlossomShot", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Adds 10f, 0.05f after the shared list.
        /// </summary>
        public static GrenadeLauncher P_GrenadeLauncher = new GrenadeLauncher("Grenade Launcher", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "GrenadeLauncher", 2f, 20f, -10f, 0f, 0f, 0, 10f, 0.05f);
        /// <summary>
        /// The inner FirePlasmaOrb adds 0.25f and an int 8.
        /// </summary>
        public static ChargingAbility P_PlasmaOrb = new ChargingAbility("Personal Pulsar", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new FirePlasmaOrb("Personal Pulsar Release", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "PlasmaOrb", 2f, 20f, -10f, 0f, 0f, 0, 0.25f, 8), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Adds a single int 6 after the shared list.
        /// </summary>
        public static FireClusterBomb P_ClusterBomb = new FireClusterBomb("Cluster Bomb", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "ClusterBomb", 2f, 20f, -10f, 0f, 0f, 0, 6);
        /// <summary>
        /// Bare argument list, like P_Longbow.
        /// </summary>
        public static FireTeleorb P_Teleorb = new FireTeleorb("Telepass Orb", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "Teleorb", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Same numbers as P_SmartRocket and P_HeatSeeker.
        /// </summary>
        public static FireIlliadMissle P_IlliadMissle = new FireIlliadMissle("Illiad Missle", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 0.8f, 8f, 50f, 30, "IlliadMissle", 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Passes 5f where most pass 50f and ends in 5f, like P_PlasmaTrail, but keeps -10f where
        /// P_PlasmaTrail has 10f.
        /// </summary>
        public static GeminiTrail P_GeminiTrail = new GeminiTrail("Gemini Trail", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 5f, 30, "GeminiTrail", 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Adds 1f, 3, 2f after the shared list.
        /// </summary>
        public static FireStealthSentinels P_StealthSentinels = new FireStealthSentinels("Stealth Sentinels", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 17f, 30, "StealthSentinels", 2f, 20f, -10f, 0f, 0f, 0, 1f, 3, 2f);
        /// <summary>
        /// Reads BuffManager.F_Medium while it is built, so BuffManager initializes before this
        /// inner ability exists. The charge uses the C_DarkMatter emitter with DarkMatter data.
        /// </summary>
        public static ChargingAbility P_DarkMatterOrb = new ChargingAbility("Dark Matter Orb", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new FireDarkMatterOrb("Dark Matter Orb Release", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "DarkMatterOrb", 2f, 20f, -10f, 0f, 0f, 0, 50f, 5f, BuffManager.F_Medium), "chargeLoop", EmitterManager.C_DarkMatter, TempEmitterDataManager.DarkMatter, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// P_MN_DualCannon below passes the same arguments apart from its name. As two objects, a
        /// change made at run time to one does not reach the other.
        /// </summary>
        public static FireDualCannon P_DualCannon = new FireDualCannon("Dual Cannon", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 25f, 30, "DualCannon", 2f, 20f, -10f, 0f, 0f, 0, "laserShot", "laserShot", 2, 10f, 0.5f);
        /// <summary>
        /// MegaNode variant of the dual cannon, a separate instance named after P_DualCannon once
        /// names are loaded (OverrideLoadedAbilityNames).
        /// </summary>
        public static FireDualCannon P_MN_DualCannon = new FireDualCannon("MegaNode Dual Cannon", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 25f, 30, "DualCannon", 2f, 20f, -10f, 0f, 0f, 0, "laserShot", "laserShot", 2, 10f, 0.5f);
        /// <summary>
        /// Short constructor: after the shared list it takes only an int 6, with no projectile
        /// numbers before it.
        /// </summary>
        public static FireNanoCluster P_NanoCluster = new FireNanoCluster("Nano Cluster", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 6);
        /// <summary>
        /// Bare argument list, like P_Longbow.
        /// </summary>
        public static FirePhotonTorpedoes P_PhotonTorpedoes = new FirePhotonTorpedoes("Photon Torpedoes", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "PhotonTorpedoes", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Adds 1f and an int 3. P_MissleSalvo takes 1f and 5 in the same places, with 10f instead
        /// of 17f.
        /// </summary>
        public static FirePhotonSalvo P_PhotonSalvo = new FirePhotonSalvo("Photon Salvo", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 17f, 30, "PhotonSalvo", 2f, 20f, -10f, 0f, 0f, 0, 1f, 3);
        /// <summary>
        /// Same numbers as P_SmartRocket and P_HeatSeeker.
        /// </summary>
        public static FireChemicalWarhead P_ChemicalWarhead = new FireChemicalWarhead("Chemical Warhead", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 0.8f, 8f, 50f, 30, "ChemicalWarhead", 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Inner FirePulseCannon passes 7f where most pass 50f and no trailing values.
        /// </summary>
        public static ChargingAbility P_PulseCannon = new ChargingAbility("Pulse Cannon", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new FirePulseCannon("Pulse Cannon Release", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 7f, 30, "PulseCannon", 2f, 20f, -10f, 0f, 0f, 0), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// The outer charge value is 2f where every other charging template here passes 1.5f.
        /// </summary>
        public static ChargingAbility P_NX180360 = new ChargingAbility("NX180 360", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 2f, 0, 1, 0, new FireNX180360("NX180 360 Release", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 12f, 30, "NX180360", 2f, 20f, -10f, 0f, 0f, 0, 1f, 4), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// The inner FireTimeBomb uses its own argument order: name, 10f, asset, "mineLight", the
        /// shared 2f, 20f, -10f, then 0, 10f, 30f, 1f, 3f, 50, 150, 100f, 300f.
        /// </summary>
        public static ChargingAbility P_TimeBomb = new ChargingAbility("Time Bomb", AbilityType.Mine, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new FireTimeBomb("Time Bomb Release", 10f, "TimeBomb", "mineLight", 2f, 20f, -10f, 0, 10f, 30f, 1f, 3f, 50, 150, 100f, 300f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Takes five BuffManager buffs, V_CCC1 to V_CCC5, after 0.1f and 8, so all five must exist
        /// when this line runs.
        /// </summary>
        public static ChargedCasterCore P_ChargedCasterCore = new ChargedCasterCore("Charged Caster Core", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "ChargedCasterCore", 2f, 20f, -10f, 0f, 0f, 0, 0.1f, 8, BuffManager.V_CCC1, BuffManager.V_CCC2, BuffManager.V_CCC3, BuffManager.V_CCC4, BuffManager.V_CCC5);
        /// <summary>
        /// Same numbers as P_GatlingLaserCannon, including the reduced 0.1f, 1f, -0.5f; only the
        /// class, name and asset differ.
        /// </summary>
        public static SmartGatling P_SmartGatling = new SmartGatling("Smart Gatling", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 2.5f, 30, "SmartGatling", 0.1f, 1f, -0.5f, 0f, 0f, 0, 0.02f, 0.2f, 0.01f, 0.1f, 2, "laserShot", "laserShot", 2);
        /// <summary>
        /// The inner ScrapnelGun owns a new PersistentCone built here with ConeDataManager.Sparks.
        /// That cone is its own object, not one shared with the cone templates.
        /// </summary>
        public static ChargingAbility P_ScrapnelGun = new ChargingAbility("Scrapnel Gun", AbilityType.Projectile, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new ScrapnelGun("Scrapnel Gun Release", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 8f, 30, "ScrapnelGun", 2f, 20f, -10f, 0f, 0f, 0, 17f, 6, 0.3f, 2, 0, new PersistentCone(300f, 0.5f, 0.5f, 1f, 0.25f, 0.5f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.Sparks)), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Adds an int 6 and two floats after the shared list.
        /// </summary>
        public static FireContraNova P_ContraNova = new FireContraNova("Contra Nova", AbilityType.Projectile, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 8f, 30, "ContraNova", 2f, 20f, -10f, 0f, 0f, 0, 6, 6.28f, 2f);
        #endregion

        #region ConeAbilities
        /// <summary>
        /// The display name passed in, "Asteroid Breaker", differs from the field name. The cone is
        /// 300f long and ends in 17f.
        /// </summary>
        public static ArcCutter C_EnergyLash = new ArcCutter("Asteroid Breaker", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(300f, 0.8f, 0.8f, 1f, 0.25f, 0.5f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.EnergyLash), 17f);
        /// <summary>
        /// The inner ShieldBash builds its own 200f PersistentCone with Solid data and adds 17f,
        /// 50f.
        /// </summary>
        public static ChargingAbility C_ShieldBash = new ChargingAbility("Shield Bash", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new ShieldBash("Shield Bash Release", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(200f, 1f, 1f, 1f, 0.25f, 0.5f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.Solid), 17f, 50f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Builds a new PersistentCone with the same numbers and EnergyLash data as C_EnergyLash,
        /// so the two cones are separate objects. It ends in 6f where C_EnergyLash ends in 17f.
        /// </summary>
        public static ResonantLash C_ResonantLash = new ResonantLash("Resonant Lash", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(300f, 0.8f, 0.8f, 1f, 0.25f, 0.5f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.EnergyLash), 6f);
        /// <summary>
        /// Display name "Drilling Beam"; the cone is 600f, twice C_EnergyLash's 300f, with 0.1f in
        /// place of 0.8f.
        /// </summary>
        public static MiningLaser C_MiningLaser = new MiningLaser("Drilling Beam", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(600f, 0.1f, 0.1f, 1f, 0.25f, 2f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.EnergyFlux), 6f);
        /// <summary>
        /// Same cone numbers as C_EnergyLash but with GeminiLash data.
        /// </summary>
        public static GeminiLash C_GeminiLash = new GeminiLash("Gemini Lash", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(300f, 0.8f, 0.8f, 1f, 0.25f, 0.5f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.GeminiLash), 17f);
        /// <summary>
        /// The only cone in this region built with two ConeDataManager entries, GrowthRay and
        /// GrowthRayDistort.
        /// </summary>
        public static GrowthRay C_GrowthRay = new GrowthRay("Growth Ray", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(400f, 0.4f, 0.4f, 1f, 0.25f, 2f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.GrowthRay, ConeDataManager.GrowthRayDistort), 5f, "");
        /// <summary>
        /// Uses no PersistentCone; it passes 400f, 0.5f, 50f after the shared list.
        /// </summary>
        public static NewtonianWaveGenerator C_NewtonianWave = new NewtonianWaveGenerator("Newtonian Wave", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 400f, 0.5f, 50f);
        /// <summary>
        /// 250f cone with CargoLoader data; it adds 2f, 50f, 1f.
        /// </summary>
        public static HardGrapple C_CargoLoader = new HardGrapple("Cargo Loader", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(250f, 0.8f, 0.8f, 1f, 0.25f, 0.5f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.CargoLoader), 2f, 50f, 1f);
        /// <summary>
        /// 600f cone with TractorBeamRipple data; it adds 50f, 0.05f and a string.
        /// </summary>
        public static TractorBeam C_TractorBeam = new TractorBeam("Tractor Beam", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(600f, 0.2f, 0.2f, 1f, 0.25f, 3f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.TractorBeamRipple), 50f, 0.05f, "");
        /// <summary>
        /// The inner PhotonBat passes MathHelper.PiOver2, a quarter turn in radians (90 degrees),
        /// between 250f and 50f.
        /// </summary>
        public static ChargingAbility C_PhotonBat = new ChargingAbility("Photon Bat", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new PhotonBat("Photon Bat Release", AbilityType.Melee, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 50f, 250f, MathHelper.PiOver2, 50f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        #endregion

        #region LaserAbilities

        /// <summary>
        /// The short laser form: 400f and 10f, then the shared list and one trailing 5f.
        /// </summary>
        public static EnergyChain L_EnergyChain = new EnergyChain("Energy Chain", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Short laser form with 1f, 50f and Color.White after the shared list.
        /// </summary>
        public static SteppingEnergy L_SteppingEnergy = new SteppingEnergy("Stepping Energy", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 2f, 20f, -10f, 0f, 0f, 0, 1f, 50f, Color.White);
        /// <summary>
        /// The long laser form used by most beams here: 400f, 10f, 1, 1, 0, 0, 0, then the shared
        /// list and 50f.
        /// </summary>
        public static HeatLaser L_HeatLaser = new HeatLaser("Heat Laser", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0, 50f);
        /// <summary>
        /// Long laser form, but it passes 0f where HeatLaser and the others pass -10f.
        /// </summary>
        public static MoltenBeam L_MoltenBeam = new MoltenBeam("Molten Beam", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, 0f, 0f, 0f, 0, 50f);
        /// <summary>
        /// Same numbers as L_HeatLaser in the long laser form.
        /// </summary>
        public static GeminiLaser L_Gemini = new GeminiLaser("Gemini Laser", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0, 50f);
        /// <summary>
        /// Same numbers as L_HeatLaser, with the display name "Mercurial Beam Cannon".
        /// </summary>
        public static MercurialBeam L_MercurialBeam = new MercurialBeam("Mercurial Beam Cannon", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0, 50f);
        /// <summary>
        /// The inner BebopBeam ends in 6f, 5f, 0.25f, false. MN_BebopNonPen passes 50f where this
        /// passes 6f, and true where this passes false.
        /// </summary>
        public static ChargingAbility L_BebopBeam = new ChargingAbility("Bebop Beam", AbilityType.Laser, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new BebopBeam("Bebop Beam Release", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0, 6f, 5f, 0.25f, false), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Long laser form ending in 10f, 50f.
        /// </summary>
        public static SappingBeam L_SappingBeam = new SappingBeam("Sapping Beam", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0, 10f, 50f);
        /// <summary>
        /// Same numbers as L_HeatLaser.
        /// </summary>
        public static OverchargeBeam L_OverchargeBeam = new OverchargeBeam("Overcharge Beam", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0, 50f);
        /// <summary>
        /// No 400f range prefix; 250f, 5f follow the shared list.
        /// </summary>
        public static FrictionBeam L_FrictionBeam = new FrictionBeam("Friction Beam", AbilityType.Laser, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 250f, 5f);
        /// <summary>
        /// Long laser form ending in 5f.
        /// </summary>
        public static RedirectBeam L_RedirectBeam = new RedirectBeam("Redirect Beam", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Same numbers as L_HeatLaser.
        /// </summary>
        public static RailGun L_RailGun = new RailGun("Rail Gun", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0, 50f);
        /// <summary>
        /// Its own argument layout after the shared list: 12f, 4, 200f, 400f, 1f, 10f, 0.5f, 1.
        /// </summary>
        public static SplitBeam L_SplitBeam = new SplitBeam("Split Beam", AbilityType.Laser, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 12f, 4, 200f, 400f, 1f, 10f, 0.5f, 1);
        /// <summary>
        /// 250f, 5f, 10f after the shared list.
        /// </summary>
        public static DeathBlossom L_DeathBlossom = new DeathBlossom("Death Blossom", AbilityType.Laser, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 250f, 5f, 10f);
        /// <summary>
        /// The inner AnchorCannon takes no AbilityType or alignment and passes 5000f, far above any
        /// other distance-sized value in this file.
        /// </summary>
        public static ChargingAbility L_AnchorCannon = new ChargingAbility("Anchor Cannon", AbilityType.Laser, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new AnchorCannon("Anchor Cannon Release", 2f, 0.5f, 5000f, 10f, 30f, 20f, 0.5f, 10f, 0.25f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Long laser form ending in 50f, 50f.
        /// </summary>
        public static GravectorBeam L_GravectorBeam = new GravectorBeam("Gravector Beam", AbilityType.Laser, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0, 50f, 50f);
        #endregion

        #region Fields

        /// <summary>
        /// Takes 250f, 5f, 50f before the shared list, not after.
        /// </summary>
        public static SolarFlare F_SolarFlare = new SolarFlare("Solar Flare", AbilityType.Field, AbilityAlignment.Hostile, 250f, 5f, 50f, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// GravityField and F_RepulseField below pass identical numbers, 5f and 100f.
        /// </summary>
        public static GravityField F_GravityField = new GravityField("Gravity Field", AbilityType.Field, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 5f, 100f);
        /// <summary>
        /// Same numbers as F_GravityField, so it differs only by class and name.
        /// </summary>
        public static RepulseField F_RepulseField = new RepulseField("Repulse Field", AbilityType.Field, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 5f, 100f);
        /// <summary>
        /// Eight values after the shared list, ending in 800f.
        /// </summary>
        public static KirbyPortal F_KirbyPortal = new KirbyPortal("Kirby Portal", AbilityType.Field, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 5f, 100f, 100f, 200f, 1f, 50f, 1f, 800f);
        /// <summary>
        /// 250f, 50f before the shared list; the inner DistantIgnition uses the same pair and adds
        /// 200f, 800f.
        /// </summary>
        public static EnergeticBurst F_EnergeticBurst = new EnergeticBurst("Energetic Burst", AbilityType.Field, AbilityAlignment.Hostile, 250f, 50f, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Standard charge wrapper around DistantIgnition with S_PowerUp and CasterCharge.
        /// </summary>
        public static ChargingAbility F_DistantIgnition = new ChargingAbility("Distant Ignition", AbilityType.Field, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new DistantIgnition("Distant Ignition Release", AbilityType.Field, AbilityAlignment.Hostile, 250f, 50f, 200f, 800f, 2f, 20f, -10f, 0f, 0f, 0), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// 250f, 5f, 0.05f, 20f before the shared list.
        /// </summary>
        public static DampeningRing F_DampeningRing = new DampeningRing("Dampening Ring", AbilityType.Field, AbilityAlignment.Hostile, 250f, 5f, 0.05f, 20f, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Takes an int 5 between 10f and 5f; F_MN_StaticDischarge passes the same values.
        /// </summary>
        public static StaticDischarge F_StaticDischarge = new StaticDischarge("Static Discharge", AbilityType.Field, AbilityAlignment.Hostile, 250f, 10f, 5, 5f, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Built the same way as F_StaticDischarge but is its own instance.
        /// </summary>
        public static StaticDischarge F_MN_StaticDischarge = new StaticDischarge("MegaNode Static Discharge", AbilityType.Field, AbilityAlignment.Hostile, 250f, 10f, 5, 5f, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// 5f, 250f after the shared list.
        /// </summary>
        public static FragilityField F_FragilityField = new FragilityField("Fragility Field", AbilityType.Field, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 5f, 250f);
        /// <summary>
        /// Six values after the shared list, starting with 800f and 250f.
        /// </summary>
        public static CruiserStrike F_CruiserStrike = new CruiserStrike("Cruiser Strike", AbilityType.Field, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 250f, 5f, 10f, 0.5f, 1f);
        /// <summary>
        /// 800f, 250f, 50f after the shared list.
        /// </summary>
        public static DetonateDecoys F_DetonateDecoys = new DetonateDecoys("Detonate Decoys", AbilityType.Field, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 250f, 50f);
        /// <summary>
        /// 250f, 50f after the shared list.
        /// </summary>
        public static Combust F_Combust = new Combust("Combust", AbilityType.Field, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 250f, 50f);
        /// <summary>
        /// 250f, 5f after the shared list.
        /// </summary>
        public static MassGrapple F_MassGrapple = new MassGrapple("Mass Grapple", AbilityType.Field, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 250f, 5f);
        /// <summary>
        /// Short constructor with no AbilityType or alignment; compared with F_WarpChaff it adds
        /// one trailing 0.05f.
        /// </summary>
        public static StarDust F_StarDust = new StarDust("Star Dust", 2f, 20f, -10f, 5f, 5f, 250f, 0.05f);
        /// <summary>
        /// Same first six numbers as F_StarDust.
        /// </summary>
        public static WarpChaff F_WarpChaff = new WarpChaff("Warp Chaff", 2f, 20f, -10f, 5f, 5f, 250f);
        /// <summary>
        /// The inner GammaHammer takes no AbilityType or alignment: 2f, 20f, -10f, then 100f, 250f,
        /// 50f, 25f, 50f.
        /// </summary>
        public static ChargingAbility F_GammaHammer = new ChargingAbility("Gamma Hammer", AbilityType.Field, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new GammaHammer("Gamma Hammer Release", 2f, 20f, -10f, 100f, 250f, 50f, 25f, 50f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        #endregion

        #region MovementAbilities

        /// <summary>
        /// The 120 passed in is Blink's distance.
        /// </summary>
        public static Blink M_Blink = new Blink("Blink", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 120f);
        /// <summary>
        /// Neutral alignment, like most movement templates; the Hostile ones here are M_Pounce,
        /// M_CasterCharge, M_TheRocket, M_GhostJoust, M_XStrike, M_PlasmaThruster and M_FalconDive.
        /// </summary>
        public static PowerToEngines M_PowerToEngines = new PowerToEngines("Power To Engines", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Passes positive 10f where most pass -10f.
        /// </summary>
        public static Pounce M_Pounce = new Pounce("Pounce", AbilityType.Movement, AbilityAlignment.Hostile, 2f, 20f, 10f, 0f, 0f, 0, 5f, 0.3f, 50f);
        /// <summary>
        /// One trailing 500f.
        /// </summary>
        public static Displace M_Displace = new Displace("Displace", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 500f);
        /// <summary>
        /// 0.5f, 400f after the shared list.
        /// </summary>
        public static EnergyHooks M_EnergyHooks = new EnergyHooks("Energy Hooks", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 0.5f, 400f);
        /// <summary>
        /// One trailing 800f, the same value M_Holoport passes.
        /// </summary>
        public static SpookSwoop M_SpookSwoop = new SpookSwoop("Spook Swoop", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 800f);
        /// <summary>
        /// One trailing 1000f.
        /// </summary>
        public static RecallBeacon M_RecallBeacon = new RecallBeacon("Recall Beacon", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 1000f);
        /// <summary>
        /// The inner CasterCharge ends in 50f, 150, 50f, 50f, the same values A_CasterPulse passes.
        /// </summary>
        public static ChargingAbility M_CasterCharge = new ChargingAbility("Caster Drive", AbilityType.Movement, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new CasterCharge("Caster Drive Release", AbilityType.Movement, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 50f, 150, 50f, 50f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// One trailing 300f.
        /// </summary>
        public static SwapWithDeployed M_SwapWithDeployed = new SwapWithDeployed("Swap With Deployed", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 300f);
        /// <summary>
        /// 800f, 5f after the shared list.
        /// </summary>
        public static GatherDeployed M_GatherDeployed = new GatherDeployed("Gather Deployed", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 800f, 5f);
        /// <summary>
        /// Takes nothing after the shared list.
        /// </summary>
        public static AllStop M_AllStop = new AllStop("All Stop", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// One trailing 800f.
        /// </summary>
        public static Holoport M_Holoport = new Holoport("Holoport", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 800f);
        /// <summary>
        /// One trailing 5f.
        /// </summary>
        public static ZeroStop M_ZeroStop = new ZeroStop("Zero Stop", AbilityType.Movement, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// 5f, 250f, 50f after the shared list.
        /// </summary>
        public static TheRocket M_TheRocket = new TheRocket("The Rocket", AbilityType.Movement, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 5f, 250f, 50f);
        /// <summary>
        /// Short constructor with no AbilityType or alignment: 2f, 20f, -10f, 0, 5f.
        /// </summary>
        public static RocketOnARope M_RocketOnARope = new RocketOnARope("Rocket On A Rope", 2f, 20f, -10f, 0, 5f);
        /// <summary>
        /// 0.03f, 5f after the shared list.
        /// </summary>
        public static GhostJoust M_GhostJoust = new GhostJoust("Ghost Joust", AbilityType.Movement, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 0.03f, 5f);
        /// <summary>
        /// Six values after the shared list.
        /// </summary>
        public static XStrike M_XStrike = new XStrike("X Strike", AbilityType.Movement, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 5f, 100f, 200f, 0.5f, 10f, 50f);
        /// <summary>
        /// A movement ability built from the projectile argument list with "PlasmaThruster" as its
        /// asset.
        /// </summary>
        public static PlasmaThruster M_PlasmaThruster = new PlasmaThruster("Plasma Thruster", AbilityType.Movement, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 0.4f, 30, "PlasmaThruster", 2f, 20f, -10f, 0f, 0f, 0, 2f, 0.05f, 5f, 0.1f);
        /// <summary>
        /// The inner FalconDive takes no AbilityType or alignment.
        /// </summary>
        public static ChargingAbility M_FalconDive = new ChargingAbility("Falcon Dive", AbilityType.Movement, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new FalconDive("Falcon Dive Release", 2f, -10f, 20f, 50f, 250f, 50f, 1f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        #endregion

        #region StealthAbilities
        /// <summary>
        /// 5f, 250f after the shared list.
        /// </summary>
        public static Vanish S_Vanish = new Vanish("Vanish", AbilityType.Cloaking, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 5f, 250f);
        /// <summary>
        /// One trailing 800f.
        /// </summary>
        public static SwoopFeint S_SwoopFeint = new SwoopFeint("Swoop Feint", AbilityType.Cloaking, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 800f);
        /// <summary>
        /// The cone is 800f with StealthDetect data and ends in 0.1f. S_MN_ScannerBuoyCone builds a
        /// matching cone but ends in 5f.
        /// </summary>
        public static StealthScanner S_Scanner = new StealthScanner("Scanner", AbilityType.Cloaking, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(800f, 0.4f, 0.4f, 1f, 0.25f, 2f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.StealthDetect), "", 0.1f);
        /// <summary>
        /// Its own new PersistentCone, equal in numbers to S_Scanner's but a separate object.
        /// </summary>
        public static ScannerBuoyCone S_MN_ScannerBuoyCone = new ScannerBuoyCone("Scanner Buoy Cone", AbilityType.Cloaking, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(800f, 0.4f, 0.4f, 1f, 0.25f, 2f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.StealthDetect), "", 5f);
        /// <summary>
        /// The base hub's cone reaches twice as far, which separates it from S_MN_ScannerBuoyCone.
        /// </summary>
        public static ScannerBuoyCone S_MN_BaseScannerCone = new ScannerBuoyCone("Base Scanner Cone", AbilityType.Cloaking, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, new PersistentCone(1600f, 0.4f, 0.4f, 1f, 0.25f, 2f, 0.25f, 1, 0, 0, 0, Vector4.One, false, false, ConeDataManager.StealthDetect), "", 5f);
        /// <summary>
        /// Short constructor with no AbilityType: 5f first, then 2f, 20f, -10f, 0.
        /// </summary>
        public static MirroredDecoy S_MirroredDecoy = new MirroredDecoy("Mirrored Decoy", 5f, 2f, 20f, -10f, 0);

        #endregion

        #region GeminiConsumeAbilities
        /// <summary>
        /// Every template in this Gemini region passes 800f first after the shared list.
        /// </summary>
        public static DampeningBeams G_DampeningBeams = new DampeningBeams("Dampening Beams", AbilityType.GeminiConsume, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 1f);
        /// <summary>
        /// 800f, 25f, 50f after the shared list.
        /// </summary>
        public static DetonateBeacons G_DetonateBeacons = new DetonateBeacons("Detonate Beacons", AbilityType.GeminiConsume, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 25f, 50f);
        /// <summary>
        /// Same numbers as G_DampeningBeams: 800f, 1f.
        /// </summary>
        public static SabotageShields G_SabotageShields = new SabotageShields("Sabotage Shields", AbilityType.GeminiConsume, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 1f);
        /// <summary>
        /// 800f, 5f, 50f after the shared list.
        /// </summary>
        public static Attract G_Attract = new Attract("Attract", AbilityType.GeminiConsume, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 5f, 50f);
        /// <summary>
        /// 800f, 1f, like G_SabotageShields.
        /// </summary>
        public static SabotageSystems G_SabotageSystems = new SabotageSystems("Sabotage Systems", AbilityType.GeminiConsume, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 1f);
        /// <summary>
        /// 800f, 1f, like G_SabotageShields.
        /// </summary>
        public static SabotageWeapons G_SabotageWeapons = new SabotageWeapons("Sabotage Weapons", AbilityType.GeminiConsume, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 1f);
        /// <summary>
        /// 800f, 1f, like G_SabotageShields.
        /// </summary>
        public static SabotageHeatSink G_SabotageHeatSink = new SabotageHeatSink("Sabotage Heat Sink", AbilityType.GeminiConsume, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 1f);
        /// <summary>
        /// The display name "Lazarus Laser" differs from both the field and the class name.
        /// </summary>
        public static SiphonShields G_SiphonShields = new SiphonShields("Lazarus Laser", AbilityType.GeminiConsume, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 10f);
        /// <summary>
        /// 800f, 1f, 1f after the shared list.
        /// </summary>
        public static GeminiGrappleChain G_GrappleChain = new GeminiGrappleChain("Grapple Chain", AbilityType.GeminiConsume, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 1f, 1f);
        /// <summary>
        /// 800f, 0.1f after the shared list.
        /// </summary>
        public static FractionalCannon G_FractionalCannon = new FractionalCannon("Fractional Cannon", AbilityType.GeminiConsume, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f, 0.1f);
        #endregion

        #region DeployAbilities
        /// <summary>
        /// 1f, 1, 10f after the shared list.
        /// </summary>
        public static ForkedPath D_ForkedPath = new ForkedPath("Forking Path Catalyst", AbilityType.Deploy, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1, 10f);
        /// <summary>
        /// 1f, 1f, 1, 5f after the shared list.
        /// </summary>
        public static DeployTetherBuoy D_TetherBuoy = new DeployTetherBuoy("Tether Buoy", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1f, 1, 5f);
        /// <summary>
        /// 1f, 1, 5f, 250f, 50f after the shared list.
        /// </summary>
        public static ExplosiveDecoy D_ExplosiveDecoy = new ExplosiveDecoy("Explosive Decoy", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1, 5f, 250f, 50f);
        /// <summary>
        /// 1f, 1f, 1, 5f, 50f, 2f after the shared list.
        /// </summary>
        public static DeployLaserSnapBuoy D_LaserSnapBuoy = new DeployLaserSnapBuoy("Laser Snap Buoy", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1f, 1, 5f, 50f, 2f);
        /// <summary>
        /// Friendly alignment, like D_ShieldGenerator and D_HealBuoy; the turrets are Hostile.
        /// </summary>
        public static DeployStealthFieldGenerator D_StealthFieldGenerator = new DeployStealthFieldGenerator("Stealth Field Generator", AbilityType.Deploy, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1, 250f, 0.25f);
        /// <summary>
        /// Takes only 1f, 1 after the shared list.
        /// </summary>
        public static DeployShieldGenerator D_ShieldGenerator = new DeployShieldGenerator("Shield Generator", AbilityType.Deploy, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1);
        /// <summary>
        /// Takes only 1f, 1 after the shared list, like the other turret templates below.
        /// </summary>
        public static DeployLongbowTurret D_LongbowTurret = new DeployLongbowTurret("Longbow Turret", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1);
        /// <summary>
        /// Same numbers as D_LongbowTurret.
        /// </summary>
        public static DeployMercurialBeamTurret D_MercurialBeamTurret = new DeployMercurialBeamTurret("Mercurial Beam Turret", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1);
        /// <summary>
        /// Same numbers as D_LongbowTurret.
        /// </summary>
        public static DeployTriShotTurret D_TriShotTurret = new DeployTriShotTurret("Tri Shot Turret", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1);
        /// <summary>
        /// Same numbers as D_LongbowTurret.
        /// </summary>
        public static DeployGatlingTurret D_GatlingTurret = new DeployGatlingTurret("Gatling Turret", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1);
        /// <summary>
        /// Same numbers as D_LongbowTurret.
        /// </summary>
        public static DeployBaseDrone D_MN_BaseDrone = new DeployBaseDrone("Base Drone", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1);
        /// <summary>
        /// Same numbers as D_LongbowTurret.
        /// </summary>
        public static DeployAspTurret D_ASPTurret = new DeployAspTurret("ASP Turret", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1);
        /// <summary>
        /// GetScannerBuoyHull and GetScannerBuoyAI are passed as method groups, so they are only
        /// called when the template calls them, not here. The object initializer sets AILogic after
        /// the constructor has finished.
        /// </summary>
        public static DeployTemplate D_ScannerBuoy = new DeployTemplate("Scanner Buoy", AbilityType.Deploy, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1f, 1, 250f, GetScannerBuoyHull, GetScannerBuoyAI) { AILogic = ScoreScannerBuoy };
        /// <summary>
        /// Passes 10f first where the other deploy templates pass 2f.
        /// </summary>
        public static DeployHealBuoy D_HealBuoy = new DeployHealBuoy("Heal Buoy", AbilityType.Deploy, AbilityAlignment.Friendly, 10f, 20f, -10f, 0f, 0f, 0, 1f, 1);
        /// <summary>
        /// Same numbers as D_LongbowTurret.
        /// </summary>
        public static DeploySnareBuoy D_SnareBuoy = new DeploySnareBuoy("Snare Buoy", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1);
        /// <summary>
        /// 1f, 1, 1f, 10f, 400f, 10f after the shared list.
        /// </summary>
        public static DeployEchoTurrets D_EchoTurrets = new DeployEchoTurrets("Echo Turrets", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1, 1f, 10f, 400f, 10f);
        /// <summary>
        /// Built like D_ScannerBuoy but also sets SpecialCaseBuffLogic to OnDecoyProjectorDeployed.
        /// Both properties are set after the constructor returns.
        /// </summary>
        public static DeployTemplate D_DecoyProjector = new DeployTemplate("Decoy Projector", AbilityType.Deploy, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 1f, 1f, 1, 250f, GetDecoyProjectorHull, GetDecoyProjectorAI) { AILogic = ScoreDecoyProjector, SpecialCaseBuffLogic = OnDecoyProjectorDeployed };
        // A drone drops 46 + 24 + 50 = 120 behind the tutorial's Strata and blocks a drop within (24 + 24) * 2 = 96
        // of it, under 60 degrees either side: three drones always leave room on that circle for the fourth.
        public static DeployTemplate D_Dronebee = new DeployTemplate("Dronebee", AbilityType.Deploy, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 4, 1f, 1f, 4, 250f, GetDronebeeHull, GetDronebeeAI) { ExtraOffset = 50f };
        #endregion

        #region WorldObjectAbilities
        /// <summary>
        /// Short constructor with no AbilityType or alignment.
        /// </summary>
        public static TheDrill WO_Drill = new TheDrill("The Drill", 5f, 100f, 0.25f, 10f, 2f, 20f, -10f, 0);
        #endregion

        #region DefensiveAbilities
        /// <summary>
        /// One trailing 5f.
        /// </summary>
        public static ShieldBoost Def_ShieldBoost = new ShieldBoost("Shield Boost", AbilityType.Defensive, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// 250f, 5f, 0.5f after the shared list.
        /// </summary>
        public static LaserDefenseSystem Def_LaserDefenseSystem = new LaserDefenseSystem("Laser Defense System", AbilityType.Defensive, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 250f, 5f, 0.5f);
        /// <summary>
        /// One trailing 5f.
        /// </summary>
        public static AmpShields Def_AmpShields = new AmpShields("Amp Shields", AbilityType.Defensive, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// 400f, 5f, the same pair A_GrappleTether passes.
        /// </summary>
        public static RepelTethers Def_RepelTethers = new RepelTethers("Repel Tethers", AbilityType.Defensive, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 400f, 5f);
        /// <summary>
        /// Def_BaseHubRepulse below passes the same 250f, 50f.
        /// </summary>
        public static Repulse Def_Repulse = new Repulse("Repulse", AbilityType.Defensive, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 250f, 50f);
        /// <summary>
        /// Same numbers as Def_Repulse; only the class and name differ.
        /// </summary>
        public static BaseHubRepulse Def_BaseHubRepulse = new BaseHubRepulse("Base Hub Repulse", AbilityType.Defensive, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 250f, 50f);
        /// <summary>
        /// Adds 0.5f to Def_Repulse's 250f, 50f.
        /// </summary>
        public static RepulsorCone Def_RepulsorCone = new RepulsorCone("Repulsor Cone", AbilityType.Defensive, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 250f, 50f, 0.5f);
        /// <summary>
        /// The display name "Nemesis Retaliation Array" differs from the field and class names.
        /// </summary>
        public static RetaliationLaserSystem Def_RLS = new RetaliationLaserSystem("Nemesis Retaliation Array", AbilityType.Defensive, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Its six numbers are 2f, 0f, 0f, 300f, 0f, 0, not the 2f, 20f, -10f, 0f, 0f, 0 most
        /// templates use.
        /// </summary>
        public static ShieldTap Def_ShieldTap = new ShieldTap("Shield Tap", AbilityType.Defensive, AbilityAlignment.Friendly, 2f, 0f, 0f, 300f, 0f, 0);
        /// <summary>
        /// One trailing 5f.
        /// </summary>
        public static SolidifyShields Def_SolidifyShields = new SolidifyShields("Solidify Shields", AbilityType.Defensive, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Passes 10f first where most pass 2f.
        /// </summary>
        public static FractureTime Def_FractureTime = new FractureTime("Fracture Time", AbilityType.Defensive, AbilityAlignment.Friendly, 10f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// One trailing 5f.
        /// </summary>
        public static MaintenanceSystem Def_MaintenanceSystem = new MaintenanceSystem("Maintenance System", AbilityType.Defensive, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// 250f, 50f after the shared list.
        /// </summary>
        public static MaintenanceBeam Def_MaintenanceBeam = new MaintenanceBeam("Maintenance Beam", AbilityType.Defensive, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 250f, 50f);
        /// <summary>
        /// 0.5f, 0.5f come before the shared list.
        /// </summary>
        public static BaseHubResupply Def_BaseHubResupply = new BaseHubResupply("Base Hub Resupply", AbilityType.Defensive, AbilityAlignment.Friendly, 0.5f, 0.5f, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// 250f, 5f after the shared list.
        /// </summary>
        public static FortifyStructures Def_FortifyStructures = new FortifyStructures("Fortify Structures", AbilityType.Defensive, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 250f, 5f);
        /// <summary>
        /// One trailing 5f.
        /// </summary>
        public static HunkerDown Def_HunkerDown = new HunkerDown("Hunker Down", AbilityType.Defensive, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// 1f, 0.5f after the shared list.
        /// </summary>
        public static RechargeShields Def_RechargeShields = new RechargeShields("Recharge Shields", AbilityType.Defensive, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 1f, 0.5f);
        #endregion

        #region MiscAbilities
        /// <summary>
        /// The field has the same name as its type. C# resolves Reload.Member to the field for an
        /// instance member and to the type for a static member.
        /// </summary>
        public static Reload Reload = new Reload(2f);
        /// <summary>
        /// Same name as its type, and it passes positive 10f where most pass -10f, as ForcedVent
        /// does.
        /// </summary>
        public static DisperseHeat DisperseHeat = new DisperseHeat("Disperse Heat", AbilityType.Misc, AbilityAlignment.Friendly, 2f, 20f, 10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Takes only two numbers, 2f and 1f.
        /// </summary>
        public static Restock Restock = new Restock(2f, 1f);
        /// <summary>
        /// Passes positive 10f and nothing after the shared list.
        /// </summary>
        public static ForcedVenting ForcedVent = new ForcedVenting("Forced Venting", AbilityType.Misc, AbilityAlignment.Friendly, 2f, 20f, 10f, 0f, 0f, 0);
        #endregion

        #region Archetype Abilities
        #region ShieldTanks'n'Guns (STNG)
        /// <summary>
        /// 50f, 50f, 50f after the shared list.
        /// </summary>
        public static Manuever A_EvasiveManuever = new Manuever("Evasive Manuever", AbilityType.Archetype, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 50f, 50f, 50f);
        /// <summary>
        /// 400f, 5f, the same pair Def_RepelTethers passes.
        /// </summary>
        public static GrappleTether A_GrappleTether = new GrappleTether("Grapple Tether", AbilityType.Archetype, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 400f, 5f);
        /// <summary>
        /// Ends in 50f, 5f, 0.3f; the inner Joust of MN_BEVOCharge passes 50f, 5f, 1f.
        /// </summary>
        public static Joust A_Joust = new Joust("Joust", AbilityType.Archetype, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 50f, 5f, 0.3f);
        /// <summary>
        /// Homing projectile form with the extra 0.8f and a trailing 5f, like P_SmartRocket.
        /// </summary>
        public static FireMissleTurret A_MissleTurret = new FireMissleTurret("Missle Turret", AbilityType.Archetype, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 0.8f, 8f, 50f, 30, "MissleTurret", 2f, 20f, -10f, 0f, 0f, 0, 5f);
        #endregion

        #region Toolbox (TOOL)
        /// <summary>
        /// The display name "OmniShock Platform" differs from the field and class names.
        /// </summary>
        public static DirectionalRepulse A_DirectionalRepulse = new DirectionalRepulse("OmniShock Platform", AbilityType.Archetype, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 400f, 0.5f, 50f);
        /// <summary>
        /// An int 4, then 250f, 5f.
        /// </summary>
        public static DecoyRing A_DecoyRing = new DecoyRing("Decoy Ring", AbilityType.Archetype, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 4, 250f, 5f);
        /// <summary>
        /// 5f, 50f after the shared list.
        /// </summary>
        public static DecoyFeint A_DecoyFeint = new DecoyFeint("Decoy Feint", AbilityType.Archetype, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 5f, 50f);
        /// <summary>
        /// 5f, 10f, 50f after the shared list.
        /// </summary>
        public static ProjectDecoy A_ProjectDecoy = new ProjectDecoy("Project Decoy", AbilityType.Archetype, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 5f, 10f, 50f);
        /// <summary>
        /// Sits in the archetype region but is typed AbilityType.Mine, like A_MineLayer.
        /// </summary>
        public static FireTriMine A_TriMine = new FireTriMine("Tri Mine", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "TriMine", "mineLight", 2f, 20f, -10f, 0f, 0f, 0, 0.3f, 0.05f);
        #endregion

        #region Celestial Beings (CEL)
        /// <summary>
        /// Takes nothing after the shared list.
        /// </summary>
        public static ShiftShields A_ShiftShields = new ShiftShields("Shift Shields", AbilityType.Archetype, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Ends in the same 50f, 150, 50f, 50f as M_CasterCharge's inner CasterCharge.
        /// </summary>
        public static CasterPulse A_CasterPulse = new CasterPulse("Caster Pulse", AbilityType.Archetype, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 50f, 150, 50f, 50f);
        /// <summary>
        /// 300f, 5f after the shared list.
        /// </summary>
        public static Telepotentiation A_Telepotentiaton = new Telepotentiation("Telepotentiation", AbilityType.Archetype, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 300f, 5f);
        #endregion
        
        #region Flail
        /// <summary>
        /// Short constructor: 2f, 20f, -10f, 5f.
        /// </summary>
        public static FlickFlail A_FlickFlail = new FlickFlail("Flick Flail", 2f, 20f, -10f, 5f);
        /// <summary>
        /// Extends A_FlickFlail's four numbers with 50f, 250f, 0.25f, 6f.
        /// </summary>
        public static ElectricFlail A_ElectricFlail = new ElectricFlail("Electric Flail", 2f, 20f, -10f, 5f, 50f, 250f, 0.25f, 6f);
        #endregion

        #region ThrusterSentinels (THST)
        /// <summary>
        /// Takes nothing after the shared list.
        /// </summary>
        public static DirectionalBlink A_DirectionalBlink = new DirectionalBlink("Directional Blink", AbilityType.Archetype, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// One trailing 50f.
        /// </summary>
        public static DirectionalThrusters A_DirectionalThrusters = new DirectionalThrusters("Directional Thrusters", AbilityType.Archetype, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 50f);
        /// <summary>
        /// Mine template with "mineLight", then 1200f, 3f, 4, 0.05f.
        /// </summary>
        public static MineLayer A_MineLayer = new MineLayer("Mine Layer", AbilityType.Mine, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "MineLayer", "mineLight", 2f, 20f, -10f, 0f, 0f, 0, 1200f, 3f, 4, 0.05f);
        #endregion

        #region Heavy Weapons (HWEP)
        /// <summary>
        /// Projectile argument list with positive 10f in the slot where most pass -10f.
        /// </summary>
        public static HeatShift A_HeatShift = new HeatShift("Heat Shift", AbilityType.Archetype, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "HeatShift", 2f, 20f, 10f, 0f, 0f, 0, 5f, 50f);
        /// <summary>
        /// 400f, 0.5f, 5f after the shared list.
        /// </summary>
        public static DisruptorCone A_DisruptorCone = new DisruptorCone("Disruptor Cone", AbilityType.Archetype, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 400f, 0.5f, 5f);
        /// <summary>
        /// Passes 1.25f like P_PlasmaDisc and ends in 600f.
        /// </summary>
        public static FireHeavySaw A_HeavySaw = new FireHeavySaw("Heavy Saw", AbilityType.Archetype, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 1.25f, 30, "HeavySaw", 2f, 20f, -10f, 0f, 0f, 0, 600f);
        #endregion

        #region Stealth Bomber (SBMB)
        /// <summary>
        /// Passes 1.7f where most projectiles pass 50f, then 600f, 2f, 200f, 0.2f.
        /// </summary>
        public static StealthBomberStrike A_StealthBomberStrike = new StealthBomberStrike("Stealth Bomber Strike", AbilityType.Archetype, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 1.7f, 30, "StealthBomberStrike", 2f, 20f, -10f, 0f, 0f, 0, 600f, 2f, 200f, 0.2f);
        /// <summary>
        /// One trailing 800f.
        /// </summary>
        public static TargetLock A_TargetLock = new TargetLock("Target Lock", AbilityType.Archetype, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 800f);
        #endregion
        #region Codebreaker
        /// <summary>
        /// 250f, 5f after the shared list.
        /// </summary>
        public static DirectionalFrictionBeam A_PIN = new DirectionalFrictionBeam("PIN", AbilityType.Archetype, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 250f, 5f);
        #endregion
        #region SageAbilities
        /// <summary>
        /// One trailing 5f.
        /// </summary>
        public static TimeSwell Sage_TimeSwell = new TimeSwell("Time Swell", AbilityType.Sage, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// Passes positive 10f where most pass -10f.
        /// </summary>
        public static SageSurge Sage_SageSurge = new SageSurge("Sage Surge", AbilityType.Sage, AbilityAlignment.Friendly, 2f, 20f, 10f, 0f, 0f, 0, 5f);
        /// <summary>
        /// 250f, 5f after the shared list.
        /// </summary>
        public static SageCircle Sage_SageCircle = new SageCircle("Sage Circle", AbilityType.Sage, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 250f, 5f);
        /// <summary>
        /// 5f, 0.5f, 250f after the shared list.
        /// </summary>
        public static MartyrField Sage_MartyrField = new MartyrField("Martyr Field", AbilityType.Sage, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 5f, 0.5f, 250f);
        /// <summary>
        /// Takes nothing after the shared list.
        /// </summary>
        public static SageBreak Sage_Break = new SageBreak("Sage Break", AbilityType.Sage, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Neutral alignment, unlike the Hostile Sage_Break and Sage_Wave; ends in 250f, 5f.
        /// </summary>
        public static SageSight Sage_Sight = new SageSight("Sage Sight", AbilityType.Sage, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 250f, 5f);
        /// <summary>
        /// Six values after the shared list.
        /// </summary>
        public static SageWave Sage_Wave = new SageWave("Sage Wave", AbilityType.Sage, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 5f, 10f, 50f, 50f, 10f, 1f);
        /// <summary>
        /// A Sage-typed ability built from the homing projectile list with the extra 0.8f, with 8f
        /// where most pass 50f, and a trailing int 6.
        /// </summary>
        public static SageNova Sage_Nova = new SageNova("Sage Nova", AbilityType.Sage, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 0.8f, 8f, 8f, 30, "Nova", 2f, 20f, -10f, 0f, 0f, 0, 6);
        /// <summary>
        /// The charge uses the C_SageSurge emitter with SageSurge data, not the S_PowerUp and
        /// CasterCharge pair.
        /// </summary>
        public static ChargingAbility Sage_Translocate = new ChargingAbility("Translocate", AbilityType.Sage, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new Translocate("Translocate Release", AbilityType.Sage, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0, 200f, 800f), "chargeLoop", EmitterManager.C_SageSurge, TempEmitterDataManager.SageSurge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);

        #endregion

        #endregion

        #region PassiveAbilities
        /// <summary>
        /// Zeros for all six shared numbers, as most passives pass, then 0.1f, 1f.
        /// </summary>
        public static Salvage Passive_Salvage = new Salvage("Salvage", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.1f, 1f);
        /// <summary>
        /// Uses a projectile-style list, 3, 0.5f, 6, 1, 30, 20 and "rocket"; Passive_ReplaySalvo
        /// passes the same, and Passive_DumpPayload adds 0.1f.
        /// </summary>
        public static DeadlyManuevers Passive_DeadlyManuevers = new DeadlyManuevers("Deadly Manuevers", AbilityType.Passive, AbilityAlignment.Neutral, 3, 0.5f, 6, 1, 30, 20, "rocket", 0, 0, 0, 0, 0, 0);
        /// <summary>
        /// One trailing int 25.
        /// </summary>
        public static DeadlyBeacons Passive_DeadlyBeacons = new DeadlyBeacons("Deadly Beacons", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 25);
        /// <summary>
        /// One trailing int 3.
        /// </summary>
        public static TacticalWeaponsBoost Passive_TacticalWeaponsBoost = new TacticalWeaponsBoost("Tactical Weapons Boost", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 3);
        /// <summary>
        /// Passes 60 first where most passives pass 0.
        /// </summary>
        public static FeignDeath Passive_FeignDeath = new FeignDeath("Feign Death", AbilityType.Passive, AbilityAlignment.Neutral, 60, 0, 0, 0, 0, 0);
        /// <summary>
        /// One trailing 600, the same value Passive_MagneticAttraction passes.
        /// </summary>
        public static MinorRepulsion Passive_MinorRepulsion = new MinorRepulsion("Minor Repulsion", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 600);
        /// <summary>
        /// Passes 20 first, then 0.25f, 5 at the end.
        /// </summary>
        public static AuxiliaryShielding Passive_AuxiliaryShielding = new AuxiliaryShielding("Auxiliary Shielding", AbilityType.Passive, AbilityAlignment.Neutral, 20, 0, 0, 0, 0, 0, 0.25f, 5);
        /// <summary>
        /// Trailing 20000, 3, 0.1f.
        /// </summary>
        public static ImplosiveDeath Passive_ImplosiveDeath = new ImplosiveDeath("Implosive Death", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 20000, 3, 0.1f);
        /// <summary>
        /// Trailing 3, 0.1f, the last two values of Passive_ImplosiveDeath.
        /// </summary>
        public static IgniteCore Passive_IgniteCore = new IgniteCore("Ignite Core", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 3, 0.1f);
        /// <summary>
        /// Passive_EMP below passes exactly the same numbers: 10 first and 500, 50, 25 at the end.
        /// </summary>
        public static HeatWave Passive_HeatWave = new HeatWave("Heat Wave", AbilityType.Passive, AbilityAlignment.Neutral, 10, 0, 0, 0, 0, 0, 500, 50, 25);
        /// <summary>
        /// Same numbers as Passive_HeatWave.
        /// </summary>
        public static EMP Passive_EMP = new EMP("EMP", AbilityType.Passive, AbilityAlignment.Neutral, 10, 0, 0, 0, 0, 0, 500, 50, 25);
        /// <summary>
        /// Trailing 500, 20, 10, 1, 0.5f.
        /// </summary>
        public static ArcingOverload Passive_ArcingOverload = new ArcingOverload("Arcing Overload", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 20, 10, 1, 0.5f);
        /// <summary>
        /// Passes 5 first and nothing after.
        /// </summary>
        public static ShedBeacons Passive_ShedBeacons = new ShedBeacons("Shed Beacons", AbilityType.Passive, AbilityAlignment.Neutral, 5, 0, 0, 0, 0, 0);
        /// <summary>
        /// Same projectile-style list as Passive_DeadlyManuevers with one trailing 0.1f.
        /// </summary>
        public static DumpPayload Passive_DumpPayload = new DumpPayload("Dump Payload", AbilityType.Passive, AbilityAlignment.Neutral, 3, 0.5f, 6, 1, 30, 20, "rocket", 0, 0, 0, 0, 0, 0, 0.1f);
        /// <summary>
        /// All zeros and nothing after.
        /// </summary>
        public static MigrateBeacons Passive_MigrateBeacons = new MigrateBeacons("Migrate Beacons", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0);
        /// <summary>
        /// All zeros and nothing after.
        /// </summary>
        public static PiercingBeacons Passive_PiercingBeacons = new PiercingBeacons("Piercing Beacons", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0);
        /// <summary>
        /// Projectile-style list 10, 0.1f, 3, 1, 0, 20 with "orb".
        /// </summary>
        public static HarnessEnergy Passive_HarnessEnergy = new HarnessEnergy("Harness Energy", AbilityType.Passive, AbilityAlignment.Neutral, 10, 0.1f, 3, 1, 0, 20, "orb", 0, 0, 0, 0, 0, 0);
        /// <summary>
        /// One trailing 600.
        /// </summary>
        public static MagneticAttraction Passive_MagneticAttraction = new MagneticAttraction("Magnetic Attraction", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 600);
        /// <summary>
        /// This constructor takes no AbilityType; it passes 1, 1, 0, 2 after the alignment.
        /// </summary>
        public static StationaryCloaking Passive_StationaryCloaking = new StationaryCloaking("Stationary Cloaking", AbilityAlignment.Neutral, 1, 1, 0, 2);
        /// <summary>
        /// One trailing 0.5f.
        /// </summary>
        public static MinorDampeningField Passive_MinorDampeningField = new MinorDampeningField("Minor Dampening Field", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.5f);
        /// <summary>
        /// Passes 120 first, twice Passive_FeignDeath's 60.
        /// </summary>
        public static CriticalTimeLoop Passive_CriticalTimeLoop = new CriticalTimeLoop("Critical Time Loop", AbilityType.Passive, AbilityAlignment.Neutral, 120, 0, 0, 0, 0, 0);
        /// <summary>
        /// The field name and the type name differ. The field name is kept as it stands.
        /// </summary>
        public static CaptureEnergy Passive_DEAD = new CaptureEnergy("Capture Energy", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.04f);
        /// <summary>
        /// One trailing int 3.
        /// </summary>
        public static ReflectedDecoy Passive_ReflectedDecoy = new ReflectedDecoy("Reflected Decoy", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 3);
        /// <summary>
        /// Passes 2 first, then 0.5f, 300 at the end.
        /// </summary>
        public static ActiveLaserDefense Passive_ActiveLaserDefense = new ActiveLaserDefense("Active Laser Defense", AbilityType.Passive, AbilityAlignment.Neutral, 2, 0, 0, 0, 0, 0, 0.5f, 300);
        /// <summary>
        /// Same list as Passive_DeadlyManuevers.
        /// </summary>
        public static ReplaySalvo Passive_ReplaySalvo = new ReplaySalvo("Replay Salvo", AbilityType.Passive, AbilityAlignment.Neutral, 3, 0.5f, 6, 1, 30, 20, "rocket", 0, 0, 0, 0, 0, 0);
        /// <summary>
        /// All zeros and nothing after.
        /// </summary>
        public static ReactiveShielding Passive_ReactiveShielding = new ReactiveShielding("Reactive Shielding", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0);
        /// <summary>
        /// One trailing 0.01f.
        /// </summary>
        public static ViolentImpulses Passive_ViolentImpulses = new ViolentImpulses("Violent Impulses", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.01f);
        /// <summary>
        /// One trailing 0.25f.
        /// </summary>
        public static DeceptiveWarheads Passive_DeceptiveWarheads = new DeceptiveWarheads("Deceptive Warheads", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.25f);
        /// <summary>
        /// One trailing 0.1f.
        /// </summary>
        public static HarvestMineCores Passive_HarvestMineCores = new HarvestMineCores("Harvest Mine Cores", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0.1f);
        /// <summary>
        /// Short form: name, alignment and one value, 0.5f.
        /// </summary>
        public static PeriliumPhasing Passive_PeriliumPhasing = new PeriliumPhasing("Perilium Phasing", AbilityAlignment.Neutral, 0.5f);
        /// <summary>
        /// Short form with 0.2f.
        /// </summary>
        public static PredatorSystem Passive_PredatorSystem = new PredatorSystem("Predator System", AbilityAlignment.Neutral, 0.2f);
        /// <summary>
        /// Short form with 0.5f.
        /// </summary>
        public static OpportuneBlows Passive_OpportuneBlows = new OpportuneBlows("Opportune Blows", AbilityAlignment.Neutral, 0.5f);
        /// <summary>
        /// Short form with an int 3.
        /// </summary>
        public static KineticHarvest Passive_KineticHarvest = new KineticHarvest("Kinetic Harvest", AbilityAlignment.Neutral, 3);
        /// <summary>
        /// All zeros and nothing after.
        /// </summary>
        public static PersistentCloak Passive_PersistentCloak = new PersistentCloak("Persistent Cloak", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0);
        /// <summary>
        /// The field name and the type name differ. The field name is kept as it stands.
        /// </summary>
        public static SpiritLink Passive_SHARE = new SpiritLink("SHARE", 0.25f, 1000);
        /// <summary>
        /// Takes a BuffManager buff and 0.2f.
        /// </summary>
        public static AgileDeployment Passive_AgileDeployment = new AgileDeployment("Agile Deployment", AbilityAlignment.Neutral, BuffManager.S_AgileDeployment, 0.2f);
        /// <summary>
        /// Takes 0.1f and three BuffManager buffs, S_BHD1 to S_BHD3.
        /// </summary>
        public static BattleHardenedDeployable Passive_BattleHardenedDeployables = new BattleHardenedDeployable("Battle Hardened Deployables", 0.1f, BuffManager.S_BHD1, BuffManager.S_BHD2, BuffManager.S_BHD3);
        /// <summary>
        /// float.MaxValue as the duration keeps the buff for as long as the deployable lives.
        /// MN_SO_DeployAgroThrusters uses the same buff with 10f instead.
        /// </summary>
        public static DeployedEntityBuff Passive_DeployableAuxThrusters = new DeployedEntityBuff("Deployable Aux Thrusters", AbilityAlignment.Neutral, BuffManager.S_DeployableAuxThrusters, float.MaxValue);
        /// <summary>
        /// Takes seven BuffManager buffs, E_TopGun1 to E_TopGun7.
        /// </summary>
        public static TopGun Passive_TopGun = new TopGun("Top Gun", BuffManager.E_TopGun1, BuffManager.E_TopGun2, BuffManager.E_TopGun3, BuffManager.E_TopGun4, BuffManager.E_TopGun5, BuffManager.E_TopGun6, BuffManager.E_TopGun7);
        /// <summary>
        /// 0.25f, 1000 after the alignment, the same pair as Passive_SHARE.
        /// </summary>
        public static ProximityPlating Passive_ProximityPlating = new ProximityPlating("Proximity Plating", AbilityAlignment.Neutral, 0.25f, 1000);
        /// <summary>
        /// One value, 0.25f.
        /// </summary>
        public static RecycleBeacons Passive_RecycleBeacons = new RecycleBeacons("Recycle Beacons", 0.25f);
        /// <summary>
        /// Trailing 500, 0.5f, 0.5f.
        /// </summary>
        public static ThermalConduction Passive_ThermalConduction = new ThermalConduction("Thermal Conduction", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 0.5f, 0.5f);
        /// <summary>
        /// One value, 30.
        /// </summary>
        public static EmergencyPayload Passive_EmergencyPayload = new EmergencyPayload("Emergency Payload", 30);
        /// <summary>
        /// Trailing 300, 5, 1, 5, 0.02f.
        /// </summary>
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
        /// <summary>
        /// Five array arguments, matching FortificationStacks. Each is a new Buff[], but every one
        /// refers to the same two BuffManager buffs, so a change to E_FortMitigate or E_FortAmp
        /// reaches all five stacks.
        /// </summary>
        public static Fortification Passive_Fortifications = new Fortification("Fortifications", 0.1f,
            new Buff[] { BuffManager.E_FortMitigate, BuffManager.E_FortAmp },
            new Buff[] { BuffManager.E_FortMitigate, BuffManager.E_FortAmp },
            new Buff[] { BuffManager.E_FortMitigate, BuffManager.E_FortAmp },
            new Buff[] { BuffManager.E_FortMitigate, BuffManager.E_FortAmp },
            new Buff[] { BuffManager.E_FortMitigate, BuffManager.E_FortAmp });
        /// <summary>
        /// 0.25f, 1 after the alignment.
        /// </summary>
        public static Continuity Passive_Continuity = new Continuity("Continuity", AbilityAlignment.Neutral, 0.25f, 1);
        /// <summary>
        /// 0.5f, 2, 1 after the alignment.
        /// </summary>
        public static BouncePlating Passive_BouncePlating = new BouncePlating("Bounce Plating", AbilityAlignment.Neutral, 0.5f, 2, 1);
        /// <summary>
        /// Passive_SupportSystems and Passive_HeatBleed pass the same trailing 500, 5, 0.5f.
        /// </summary>
        public static Battery Passive_Battery = new Battery("Battery", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 5, 0.5f);
        /// <summary>
        /// Same numbers as Passive_Battery.
        /// </summary>
        public static SupportSystems Passive_SupportSystems = new SupportSystems("Support Systems", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 5, 0.5f);
        /// <summary>
        /// Trailing 500, 0.9f.
        /// </summary>
        public static Guardian Passive_Guardian = new Guardian("Guardian", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 0.9f);
        /// <summary>
        /// Same numbers as Passive_Battery.
        /// </summary>
        public static HeatBleed Passive_HeatBleed = new HeatBleed("Heat Bleed", AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 500, 5, 0.5f);
        /// <summary>
        /// Takes 0.8f, 1.25f, 0.75f, 5.
        /// </summary>
        public static Mothership Passive_Mothership = new Mothership("Mothership", 0.8f, 1.25f, 0.75f, 5);
        /// <summary>
        /// Passes 60 first and a trailing 3.
        /// </summary>
        public static StubbornThread Passive_StubbornThread = new StubbornThread("Stubborn Thread", AbilityType.Passive, AbilityAlignment.Neutral, 60, 0, 0, 0, 0, 0, 3);
        /// <summary>
        /// 500, 0.25f after the alignment.
        /// </summary>
        public static PrismPlating Passive_PrismPlating = new PrismPlating("Prism Plating", AbilityAlignment.Neutral, 500, 0.25f);
        /// <summary>
        /// Takes 0.5f, 1.25f.
        /// </summary>
        public static ImpulseControl Passive_ImpulseControl = new ImpulseControl("Impulse Control", 0.5f, 1.25f);
        /// <summary>
        /// Takes 300, 1, 1, 50.
        /// </summary>
        public static ArachnidWarheads Passive_ArachnidWarheads = new ArachnidWarheads("Arachnid Warheads", 300, 1, 1, 50);
        /// <summary>
        /// Conditional-based passives share one class per effect. The delegate passed in decides
        /// when the effect applies, so two fields with the same condition are still separate
        /// instances.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_ImprovedPhotocell = new ConditionalAmplifyDamage("Improved Photocell", AbilityAlignment.Neutral, Conditional.OnFireLaser, 1.1f);
        /// <summary>
        /// Same condition and 1.1f as Passive_ImprovedPhotocell and Passive_LaserAmp; only the
        /// Conditional differs, OnMiningRig. As a multiplier, 1.1 turns 50 into 55.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_AmplifyRig = new ConditionalAmplifyDamage("Amplify Rig", AbilityAlignment.Neutral, Conditional.OnMiningRig, 1.1f);
        /// <summary>
        /// Identical to Passive_ImprovedPhotocell apart from its name: OnFireLaser with 1.1f.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_LaserAmp = new ConditionalAmplifyDamage("Laser Amp", AbilityAlignment.Neutral, Conditional.OnFireLaser, 1.1f);
        /// <summary>
        /// OnMelee at 1.1f: a 30-damage hit becomes 33.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_MeleeAmp = new ConditionalAmplifyDamage("Melee Amp", AbilityAlignment.Neutral, Conditional.OnMelee, 1.1f);
        /// <summary>
        /// The first of three AE tiers in this block: 1.1f here, 1.2f for Passive_AdvancedAEAmp and
        /// 1.3f for Passive_Ultimamp.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_AEAmp = new ConditionalAmplifyDamage("AE Amp", AbilityAlignment.Neutral, Conditional.OnFireAE, 1.1f);
        /// <summary>
        /// The lowest multiplier of the amplify passives: 1.05 turns 100 into 105.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_DamageAmp = new ConditionalAmplifyDamage("Damage Amp", AbilityAlignment.Neutral, Conditional.OnDealDamage, 1.05f);
        /// <summary>
        /// Same condition as Passive_DamageAmp, but a separate instance, so the two can be tuned
        /// independently.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_AdvancedDamageAmp = new ConditionalAmplifyDamage("Advanced Damage Amp", AbilityAlignment.Neutral, Conditional.OnDealDamage, 1.1f);
        /// <summary>
        /// The laser tiers are 1.1f for ImprovedPhotocell and LaserAmp, and 1.2f here.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_AdvancedLaserAmp = new ConditionalAmplifyDamage("Advanced Laser Amp", AbilityAlignment.Neutral, Conditional.OnFireLaser, 1.2f);
        /// <summary>
        /// Middle AE tier: 1.2 turns 50 into 60.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_AdvancedAEAmp = new ConditionalAmplifyDamage("Advanced AE Amp", AbilityAlignment.Neutral, Conditional.OnFireAE, 1.2f);
        /// <summary>
        /// Top AE tier: 1.3 turns 50 into 65.
        /// </summary>
        public static ConditionalAmplifyDamage Passive_Ultimamp = new ConditionalAmplifyDamage("Ultimamp", AbilityAlignment.Neutral, Conditional.OnFireAE, 1.3f);
        /// <summary>
        /// A negative multiplier inverts the cost: Efficient Manuevers gives back half of it.
        /// </summary>
        public static ConditionalEfficiency Passive_EfficientManuevers = new ConditionalEfficiency("Efficient Manuevers", AbilityAlignment.Neutral, Conditional.OnMoving, -0.5f);
        /// <summary>
        /// 0.75 turns a cost of 20 into 15.
        /// </summary>
        public static ConditionalEfficiency Passive_EfficientCannon = new ConditionalEfficiency("Efficient Cannon", AbilityAlignment.Neutral, Conditional.OnFixedCannon, 0.75f);
        /// <summary>
        /// Same 0.75 as Passive_EfficientCannon, on OnMiningRig.
        /// </summary>
        public static ConditionalEfficiency Passive_OptimizedRig = new ConditionalEfficiency("Optimized Rig", AbilityAlignment.Neutral, Conditional.OnMiningRig, 0.75f);
        /// <summary>
        /// 0.9 turns a cost of 20 into 18.
        /// </summary>
        public static ConditionalEfficiency Passive_EfficientHostility = new ConditionalEfficiency("Efficient Hostility", AbilityAlignment.Neutral, Conditional.InCombat, 0.9f);
        /// <summary>
        /// The advanced plating variants pass 0.5f and the basic ones 0.75f, for mines, AE and
        /// melee alike.
        /// </summary>
        public static ConditionalPlating Passive_AdvancedAntiMinePlating = new ConditionalPlating("Advanced Anti Mine Plating", AbilityAlignment.Neutral, Conditional.OnFireMine, 0.5f);
        /// <summary>
        /// Advanced AE tier at 0.5f; Passive_AvoidancePlating uses 0.75f.
        /// </summary>
        public static ConditionalPlating Passive_AdvancedAvoidancePlating = new ConditionalPlating("Advanced Avoidance Plating", AbilityAlignment.Neutral, Conditional.OnFireAE, 0.5f);
        /// <summary>
        /// OnFireLaser at 0.75f.
        /// </summary>
        public static ConditionalPlating Passive_MirroredPlating = new ConditionalPlating("Mirrored Plating", AbilityAlignment.Neutral, Conditional.OnFireLaser, 0.75f);
        /// <summary>
        /// Basic mine tier at 0.75f.
        /// </summary>
        public static ConditionalPlating Passive_AntiMinePlating = new ConditionalPlating("Anti Mine Plating", AbilityAlignment.Neutral, Conditional.OnFireMine, 0.75f);
        /// <summary>
        /// Basic AE tier at 0.75f.
        /// </summary>
        public static ConditionalPlating Passive_AvoidancePlating = new ConditionalPlating("Avoidance Plating", AbilityAlignment.Neutral, Conditional.OnFireAE, 0.75f);
        /// <summary>
        /// The only plating here on OnProjectileDamage.
        /// </summary>
        public static ConditionalPlating Passive_AntiProjectilePlating = new ConditionalPlating("Anti Projectile Plating", AbilityAlignment.Neutral, Conditional.OnProjectileDamage, 0.75f);
        /// <summary>
        /// Basic melee tier at 0.75f.
        /// </summary>
        public static ConditionalPlating Passive_MeleePlating = new ConditionalPlating("Melee Plating", AbilityAlignment.Neutral, Conditional.OnMelee, 0.75f);
        /// <summary>
        /// Advanced melee tier at 0.5f.
        /// </summary>
        public static ConditionalPlating Passive_AdvancedMeleePlating = new ConditionalPlating("Advanced Melee Plating", AbilityAlignment.Neutral, Conditional.OnMelee, 0.5f);
        /// <summary>
        /// Each ModEffectStat scales what external sources add to one stat.
        /// </summary>
        public static ModEffectStat Passive_HeatDeflectPlating = new ModEffectStat("Heat Deflect Plating", AbilityAlignment.Neutral, StatType.Heat, true, 0.75f);
        /// <summary>
        /// Same arguments as Passive_HeatDeflectPlating apart from the name.
        /// </summary>
        public static ModEffectStat Passive_InsulatedPerlite = new ModEffectStat("Insulated Perlite", AbilityAlignment.Neutral, StatType.Heat, true, 0.75f);
        /// <summary>
        /// Heat at 0.5f, lower than the two 0.75f heat passives.
        /// </summary>
        public static ModEffectStat Passive_InsulatedPlating = new ModEffectStat("Insulated Plating", AbilityAlignment.Neutral, StatType.Heat, true, 0.5f);
        /// <summary>
        /// The energy trio repeats the heat trio's values: 0.75f, 0.75f, 0.5f.
        /// </summary>
        public static ModEffectStat Passive_ResistivePlating = new ModEffectStat("Resistive Plating", AbilityAlignment.Neutral, StatType.Energy, true, 0.75f);
        /// <summary>
        /// Same arguments as Passive_ResistivePlating apart from the name.
        /// </summary>
        public static ModEffectStat Passive_Ohmwrecker = new ModEffectStat("Ohmwrecker", AbilityAlignment.Neutral, StatType.Energy, true, 0.75f);
        /// <summary>
        /// Energy at 0.5f.
        /// </summary>
        public static ModEffectStat Passive_GroundPlating = new ModEffectStat("Ground Plating", AbilityAlignment.Neutral, StatType.Energy, true, 0.5f);
        /// <summary>
        /// Every quicken passive here passes 0.1f except Passive_MinorQuicken, which passes 0.05f.
        /// </summary>
        public static ConditionalQuicken Passive_QuickenCannon = new ConditionalQuicken("Quicken Cannon", AbilityAlignment.Neutral, Conditional.OnFixedCannon, 0.1f);
        /// <summary>
        /// OnMiningRig at 0.1f.
        /// </summary>
        public static ConditionalQuicken Passive_QuickenRig = new ConditionalQuicken("Quicken Rig", AbilityAlignment.Neutral, Conditional.OnMiningRig, 0.1f);
        /// <summary>
        /// OnFireProjectile at 0.1f.
        /// </summary>
        public static ConditionalQuicken Passive_RapidRockets = new ConditionalQuicken("Rapid Rockets", AbilityAlignment.Neutral, Conditional.OnFireProjectile, 0.1f);
        /// <summary>
        /// OnMoving at 0.1f.
        /// </summary>
        public static ConditionalQuicken Passive_RapidGyros = new ConditionalQuicken("Rapid Gyros", AbilityAlignment.Neutral, Conditional.OnMoving, 0.1f);
        /// <summary>
        /// OnImpulse at 0.1f.
        /// </summary>
        public static ConditionalQuicken Passive_RapidImpulses = new ConditionalQuicken("Rapid Impulses", AbilityAlignment.Neutral, Conditional.OnImpulse, 0.1f);
        /// <summary>
        /// Half the other quicken values: 0.05f against 0.1f.
        /// </summary>
        public static ConditionalQuicken Passive_MinorQuicken = new ConditionalQuicken("Minor Quicken", AbilityAlignment.Neutral, Conditional.OnDealDamage, 0.05f);
        /// <summary>
        /// InCombat at 0.1f.
        /// </summary>
        public static ConditionalQuicken Passive_HostileQuicken = new ConditionalQuicken("Hostile Quicken", AbilityAlignment.Neutral, Conditional.InCombat, 0.1f);
        /// <summary>
        /// OnFireMine at 0.1f.
        /// </summary>
        public static ConditionalQuicken Passive_MercurialMineCores = new ConditionalQuicken("Mercurial Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, 0.1f);
        /// <summary>
        /// OnSage at 0.1f.
        /// </summary>
        public static ConditionalQuicken Passive_Amplifier = new ConditionalQuicken("Amplifier", AbilityAlignment.Neutral, Conditional.OnSage, 0.1f);
        /// <summary>
        /// OnHologram at 0.1f.
        /// </summary>
        public static ConditionalQuicken Passive_AuxProjectors = new ConditionalQuicken("Aux Projectors", AbilityAlignment.Neutral, Conditional.OnHologram, 0.1f);
        /// <summary>
        /// The three siphon passives share 0.1f and differ only in condition.
        /// </summary>
        public static ConditionalLifeSiphon Passive_SiphonRig = new ConditionalLifeSiphon("Siphon Rig", AbilityAlignment.Neutral, Conditional.OnMelee, 0.1f);
        /// <summary>
        /// OnFireProjectile at 0.1f.
        /// </summary>
        public static ConditionalLifeSiphon Passive_SiphonWarheads = new ConditionalLifeSiphon("Siphon Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, 0.1f);
        /// <summary>
        /// OnFireMine at 0.1f.
        /// </summary>
        public static ConditionalLifeSiphon Passive_SiphonMineCores = new ConditionalLifeSiphon("Siphon Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, 0.1f);
        /// <summary>
        /// Each debuff passive passes a condition, a target test, a bool, three numbers and a buff.
        /// Here the numbers are 0, 1, 0 with BuffManager.G_GrappleChain.
        /// </summary>
        public static ConditionalOnDamageDebuff Passive_GrapplingStrikes = new ConditionalOnDamageDebuff("Grappling Strikes", AbilityAlignment.Neutral, Conditional.OnMelee, TargetConditional.IsNotWObject, false, 0, 1, 0, BuffManager.G_GrappleChain);
        /// <summary>
        /// Numbers 0, 2, 0 with BuffManager.F_Light.
        /// </summary>
        public static ConditionalOnDamageDebuff Passive_DampeningStrikes = new ConditionalOnDamageDebuff("Dampening Strikes", AbilityAlignment.Neutral, Conditional.OnMelee, TargetConditional.IsNotWObject, false, 0, 2, 0, BuffManager.F_Light);
        /// <summary>
        /// Triggers on either projectile fire or melee. The combined condition is true when either
        /// test passes.
        /// </summary>
        public static ConditionalOnDamageDebuff Passive_PiercingStrikes = new ConditionalOnDamageDebuff("Piercing Strikes", AbilityAlignment.Neutral, delegate (Ability ability) { return Conditional.OnFireProjectile(ability) || Conditional.OnMelee(ability); }, TargetConditional.IsNotWObject, true, 0, 2, 0, BuffManager.DSN_VeryLight_MediumSpread_WithFade);
        /// <summary>
        /// Numbers 0, 2, 0 with F_VeryLight, the lighter of the two F_ buffs used by the dampening
        /// passives.
        /// </summary>
        public static ConditionalOnDamageDebuff Passive_DampeningWarheads = new ConditionalOnDamageDebuff("Dampening Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, TargetConditional.IsNotWObject, false, 0, 2, 0, BuffManager.F_VeryLight);
        /// <summary>
        /// Same numbers and F_Light buff as Passive_DampeningStrikes, but on OnFireMine.
        /// </summary>
        public static ConditionalOnDamageDebuff Passive_DampeningMineCores = new ConditionalOnDamageDebuff("Dampening Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, TargetConditional.IsNotWObject, false, 0, 2, 0, BuffManager.F_Light);
        /// <summary>
        /// The third number is 100 here, against 50 for Corrosive and Scramble and 0 for the
        /// others.
        /// </summary>
        public static ConditionalOnDamageDebuff Passive_DisablingMineCores = new ConditionalOnDamageDebuff("Disabling Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, TargetConditional.IsNotWObject, false, 0, 1, 100, BuffManager.State_Disable);
        /// <summary>
        /// Numbers 0, 1, 50 with BuffManager.E_Corrode.
        /// </summary>
        public static ConditionalOnDamageDebuff Passive_CorrosiveStrikes = new ConditionalOnDamageDebuff("Corrosive Strikes", AbilityAlignment.Neutral, Conditional.OnMelee, TargetConditional.IsNotWObject, false, 0, 1, 50, BuffManager.E_Corrode);
        /// <summary>
        /// Same numbers as Passive_CorrosiveStrikes, on OnFireMine with S_ScrambleShields.
        /// </summary>
        public static ConditionalOnDamageDebuff Passive_ScrambleShields = new ConditionalOnDamageDebuff("Scramble Shields", AbilityAlignment.Neutral, Conditional.OnFireMine, TargetConditional.IsNotWObject, false, 0, 1, 50, BuffManager.S_ScrambleShields);
        /// <summary>
        /// Numbers 1, 1 with S_MobilityEnhanceLight, the same buff Passive_EscapeThrusters uses.
        /// </summary>
        public static ConditionalOnDamageBuff Passive_MobileCannon = new ConditionalOnDamageBuff("Mobile Cannon", AbilityAlignment.Neutral, Conditional.OnFixedCannon, false, 1, 1, BuffManager.S_MobilityEnhanceLight);
        /// <summary>
        /// Duration / cooldown gives the stack count: 6 / 2 = ZealShieldStacks.
        /// </summary>
        public static ConditionalOnDamageBuff Passive_ZealShielding = new ConditionalOnDamageBuff("Zeal Shielding", AbilityAlignment.Neutral, Conditional.OnMelee, false, 2, 6, BuffManager.E_ZealShielding);
        /// <summary>
        /// Takes three numbers, 1, 1, 0, before the buff.
        /// </summary>
        public static ConditionalOnTakeDamageBuff Passive_EscapeThrusters = new ConditionalOnTakeDamageBuff("Escape Thrusters", AbilityAlignment.Neutral, Conditional.OnDealDamage, false, 1, 1, 0, BuffManager.S_MobilityEnhanceLight);
        /// <summary>
        /// The stat argument decides which statistic the speed-based regeneration feeds.
        /// </summary>
        public static SpeedBasedStatRegen Passive_StellarWindFunnels = new SpeedBasedStatRegen("Stellar Wind Funnels", AbilityAlignment.Neutral, StatType.Energy, 0, 1, 10);
        /// <summary>
        /// Regen passives end in 10. This one passes 1, 0 for the middle pair, the reverse of
        /// Passive_AgileShielding's 0, 1.
        /// </summary>
        public static SpeedBasedStatRegen Passive_SteadfastShielding = new SpeedBasedStatRegen("Steadfast Shielding", AbilityAlignment.Neutral, StatType.Shield, 1, 0, 10);
        /// <summary>
        /// Heat with 0, 1, 10, like Passive_StellarWindFunnels on Energy.
        /// </summary>
        public static SpeedBasedStatRegen Passive_VentilationSystem = new SpeedBasedStatRegen("Ventilation System", AbilityAlignment.Neutral, StatType.Heat, 0, 1, 10);
        /// <summary>
        /// Shield with 0, 1, 10.
        /// </summary>
        public static SpeedBasedStatRegen Passive_AgileShielding = new SpeedBasedStatRegen("Agile Shielding", AbilityAlignment.Neutral, StatType.Shield, 0, 1, 10);
        /// <summary>
        /// Shield with 0.5f, 1, 10, between Steadfast's 1, 0 and Agile's 0, 1 in its first number.
        /// </summary>
        public static SpeedBasedStatRegen Passive_StellarShielding = new SpeedBasedStatRegen("Stellar Shielding", AbilityAlignment.Neutral, StatType.Shield, 0.5f, 1, 10);
        /// <summary>
        /// The trailing comment and the 0.75 argument are both kept here as they stand.
        /// </summary>
        public static StatBasedPeriodicBuff Passive_HeatFlash = new StatBasedPeriodicBuff("Heat Flash", StatType.Heat, 4, BuffManager.S_HeatFlash, .75f); //25% chance
        /// <summary>
        /// A negative conversion ratio spends the stat, a positive one adds to it.
        /// </summary>
        public static StatShielding Passive_EnergyShield = new StatShielding("Energy Shield", StatType.Energy, 0.25f, -1);
        /// <summary>
        /// Uses the longer overload with a bool: 0 and 0.25f, then false.
        /// </summary>
        public static StatShielding Passive_AbsorbantShield = new StatShielding("Absorbant Shield", StatType.Energy, 0, 0.25f, false);
        /// <summary>
        /// Same numbers as Passive_EnergyShield, on Heat.
        /// </summary>
        public static StatShielding Passive_ThermalShield = new StatShielding("Thermal Shield", StatType.Heat, 0.25f, -1);
        /// <summary>
        /// Three trailing bools, true, false, true; Passive_Overkill passes the same three.
        /// </summary>
        public static StatShielding Passive_UnstableBarrier = new StatShielding("Unstable Barrier", StatType.Energy, 0.25f, -0.1f, true, false, true);
        /// <summary>
        /// Heat, 0.1f, -0.1f.
        /// </summary>
        public static StatDamageBoost Passive_WeaponizedExhaust = new StatDamageBoost("Weaponized Exhaust", StatType.Heat, 0.1f, -0.1f);
        /// <summary>
        /// Energy, 0.15f, -0.05f, with the bools true, false, true.
        /// </summary>
        public static StatDamageBoost Passive_Overkill = new StatDamageBoost("Overkill", StatType.Energy, 0.15f, -0.05f, true, false, true);
        /// <summary>
        /// 0, 0.1f, false, the same shape as Passive_AbsorbantShield.
        /// </summary>
        public static StatDamageBoost Passive_DICE = new StatDamageBoost("DICE", StatType.Energy, 0, 0.1f, false);
        /// <summary>
        /// Energy to Energy at 1f, with SubStatType.Regen and true. Passive_ThermalCircuits uses
        /// the shorter overload without these.
        /// </summary>
        public static StatRegenReroute Passive_Overcharger = new StatRegenReroute("Overcharger", StatType.Energy, StatType.Energy, 1f, SubStatType.Regen, true);
        /// <summary>
        /// The ratio is stored negative: energy regen taken as cooling.
        /// </summary>
        public static StatRegenReroute Passive_ThermalCircuits = new StatRegenReroute("Thermal Circuits", StatType.Energy, StatType.Heat, -0.25f);
        /// <summary>
        /// Sapping ratios are negative (energy taken), charged ratios positive (energy given).
        /// </summary>
        public static ConditionalDamageStat Passive_ThermalWarheads = new ConditionalDamageStat("Thermal Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, StatType.Heat, 0.2f);
        /// <summary>
        /// Same ratio as Passive_ThermalWarheads, on OnFireMine.
        /// </summary>
        public static ConditionalDamageStat Passive_ThermalMineCores = new ConditionalDamageStat("Thermal Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, StatType.Heat, 0.2f);
        /// <summary>
        /// At -0.2, a 50-damage hit takes 10 energy.
        /// </summary>
        public static ConditionalDamageStat Passive_SappingWarheads = new ConditionalDamageStat("Sapping Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, StatType.Energy, -0.2f);
        /// <summary>
        /// Same ratio as Passive_SappingWarheads, on OnFireMine.
        /// </summary>
        public static ConditionalDamageStat Passive_SappingMineCores = new ConditionalDamageStat("Sapping Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, StatType.Energy, -0.2f);
        /// <summary>
        /// At 0.2, a 50-damage hit gives 10 energy.
        /// </summary>
        public static ConditionalDamageStat Passive_ChargedWarheads = new ConditionalDamageStat("Charged Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, StatType.Energy, 0.2f);
        /// <summary>
        /// Same ratio as Passive_ChargedWarheads, on OnFireMine.
        /// </summary>
        public static ConditionalDamageStat Passive_ChargedMineCores = new ConditionalDamageStat("Charged Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, StatType.Energy, 0.2f);
        /// <summary>
        /// Half the thermal ratio: 0.1f against 0.2f.
        /// </summary>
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
        /// <summary>
        /// Fills the hit-handler slot with ThermalEnvelopeOnHit and leaves the projectile delegate
        /// null, the reverse of Passive_EmpoweredWarheads above.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_AdvancedThermalWarheads = new ConditionalProjectileEnhancement("Advanced Thermal Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, ThermalEnvelopeOnHit, null, null);
        /// <summary>
        /// The delegate runs on each mine fired and scales Damage by 1 +
        /// EmpoweredMineCoresDamageRatio, that is by 1.25.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_EmpoweredMineCores = new ConditionalProjectileEnhancement("Empowered Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, null, delegate(Projectile projectile)
                                                                                                                                {
                                                                                                                                    // The trigger is OnFireMine, but the delegate checks
                                                                                                                                    // the mine type again. The enhancement therefore
                                                                                                                                    // only changes projectiles that are actually mines.
                                                                                                                                    if (projectile.IsMine)
                                                                                                                                    {
                                                                                                                                        // Same positive-damage guard as the warhead
                                                                                                                                        // delegate: a 60-damage mine becomes 75, while a 0
                                                                                                                                        // or negative damage is left as it is.
                                                                                                                                        if (projectile.Damage > 0)
                                                                                                                                            projectile.Damage = projectile.Damage * (1 + AbilityManager.EmpoweredMineCoresDamageRatio);
                                                                                                                                    }
                                                                                                                                }, null);
        /// <summary>
        /// The advanced variants add their hit effect at 1.5 times the base passive's ratio.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_AdvancedThermalMineCores = new ConditionalProjectileEnhancement("Advanced Thermal Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, HeatCondenserOnHit, null, null);
        /// <summary>
        /// Hit handler EnergyRetardantsOnHit, no projectile delegate.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_AdvancedSappingWarheads = new ConditionalProjectileEnhancement("Advanced Sapping Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, EnergyRetardantsOnHit, null, null);
        /// <summary>
        /// Hit handler EnergyAcceleratorsOnHit, no projectile delegate.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_AdvancedChargedWarheads = new ConditionalProjectileEnhancement("Advanced Charged Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, EnergyAcceleratorsOnHit, null, null);
        /// <summary>
        /// Hit handler EnergyDampenersOnHit, on OnFireMine.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_AdvancedSappingMineCores = new ConditionalProjectileEnhancement("Advanced Sapping Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, EnergyDampenersOnHit, null, null);
        /// <summary>
        /// Hit handler EnergyConductorsOnHit, on OnFireMine.
        /// </summary>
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
        /// <summary>
        /// Pairs the EntropicEnergySuckerValid test with EntropicEnergySuckerOnHit. Each math
        /// module passes a module-specific test method instead of a Conditional.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_DivisionModule = new ConditionalProjectileEnhancement("Division Module", AbilityAlignment.Neutral, EntropicEnergySuckerValid, EntropicEnergySuckerOnHit, null, null);
        /// <summary>
        /// Pairs EntropicBulletVampirismValid with EntropicBulletVampirismOnHit.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_SubtractionModule = new ConditionalProjectileEnhancement("Subtraction Module", AbilityAlignment.Neutral, EntropicBulletVampirismValid, EntropicBulletVampirismOnHit, null, null);
        /// <summary>
        /// Pairs EntropicMultiplicationValid with EntropicMultiplicationOnHit.
        /// </summary>
        public static ConditionalProjectileEnhancement Passive_MultiplicationModule = new ConditionalProjectileEnhancement("Multiplication Module", AbilityAlignment.Neutral, EntropicMultiplicationValid, EntropicMultiplicationOnHit, null, null);
        /// <summary>
        /// The chance to add a beacon is damage / threshold: every mine hit adds one.
        /// </summary>
        public static ConditionalBeaconOnDamage Passive_GeminiMineCores = new ConditionalBeaconOnDamage("Gemini Mine Cores", AbilityAlignment.Neutral, Conditional.OnFireMine, 1);
        /// <summary>
        /// With the threshold at 100 and the ratio described above, a 50-damage projectile hit
        /// gives 50 / 100 = 0.5.
        /// </summary>
        public static ConditionalBeaconOnDamage Passive_GeminiWarheads = new ConditionalBeaconOnDamage("Gemini Warheads", AbilityAlignment.Neutral, Conditional.OnFireProjectile, 100);
        /// <summary>
        /// The threshold is 100, like Passive_GeminiWarheads.
        /// </summary>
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
        /// <summary>
        /// Lasts float.MaxValue with BuffManager.E_DeployableAvoidance.
        /// </summary>
        public static DeployedEntityBuff Passive_DeployableAvoidancePlating = new DeployedEntityBuff("Deployable Avoidance Plating", AbilityAlignment.Neutral, BuffManager.E_DeployableAvoidance, float.MaxValue);
        /// <summary>
        /// Uses another overload: float.MaxValue and 0, then three buffs, F_AnchorDeploy,
        /// S_AnchorMass and S_DamageRecievedReduction10.
        /// </summary>
        public static DeployedEntityBuff Passive_AnchorDeployables = new DeployedEntityBuff("Anchor Deployables", AbilityAlignment.Neutral, float.MaxValue, 0, BuffManager.F_AnchorDeploy, BuffManager.S_AnchorMass, BuffManager.S_DamageRecievedReduction10);
        /// <summary>
        /// Numbers 1, 1 with S_StealthRegenWeak.
        /// </summary>
        public static ConditionalOnDamageBuff Passive_DisruptingWeaponry = new ConditionalOnDamageBuff("Disrupting Weaponry", AbilityAlignment.Neutral, Conditional.OnDealDamage, false, 1, 1, BuffManager.S_StealthRegenWeak);
        /// <summary>
        /// Damage hooks: true for damage the owner deals, false for damage the owner takes.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_AmpBeacons = new ConditionalOnModifyDamage("Amp Beacons", AbilityAlignment.Neutral, AmplifierBeaconDamageModifier, true);
        /// <summary>
        /// Takes damage: false.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_CollisionPlating = new ConditionalOnModifyDamage("Collision Plating", AbilityAlignment.Neutral, CollisionPlatingDamageModifier, false);
        /// <summary>
        /// Takes damage: false.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_InertialPlating = new ConditionalOnModifyDamage("Inertial Plating", AbilityAlignment.Neutral, InertialPlatingDamageModifier, false);
        /// <summary>
        /// Takes damage: false.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_CrashPlating = new ConditionalOnModifyDamage("Crash Plating", AbilityAlignment.Neutral, CrashPlatingDamageModifier, false);
        /// <summary>
        /// Takes damage: false.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_PhasedPerlite = new ConditionalOnModifyDamage("Phased Perlite", AbilityAlignment.Neutral, PhasedPerliteDamageHook, false);
        /// <summary>
        /// Deals damage: true.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_Solitaire = new ConditionalOnModifyDamage("Solitaire", AbilityAlignment.Neutral, SolitaireDamageHook, true);
        /// <summary>
        /// Deals damage: true.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_Firebrand = new ConditionalOnModifyDamage("Firebrand", AbilityAlignment.Neutral, FirebrandDamageHook, true);
        /// <summary>
        /// Deals damage: true.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_Hawk = new ConditionalOnModifyDamage("Hawk", AbilityAlignment.Neutral, HawkDamageHook, true);
        /// <summary>
        /// Takes damage: false.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_ReinforcedPlating = new ConditionalOnModifyDamage("Reinforced Plating", AbilityAlignment.Neutral, ReinforcedPlatingDamageHook, false);
        /// <summary>
        /// Deals damage: true.
        /// </summary>
        public static ConditionalOnModifyDamage Passive_CloakAndDagger = new ConditionalOnModifyDamage("Cloak And Dagger", AbilityAlignment.Neutral, CloakAndDaggerDamageHook, true);
        /// <summary>
        /// A kill hook, DominanceProtocolsKillHook, under the display name "RIPPER".
        /// </summary>
        public static ConditionOnKill Passive_RIPPER = new ConditionOnKill("RIPPER", AbilityAlignment.Neutral, DominanceProtocolsKillHook);
        /// <summary>
        /// Ability hooks. Chronodrive and Temporal Tuning answer anyone's Time Swell, friend or foe.
        /// </summary>
        public static ConditionalOnAbility Passive_AvoidanceGyros = new ConditionalOnAbility("Avoidance Gyros", AbilityAlignment.Neutral, AvoidanceGyrosHook);
        /// <summary>
        /// Uses the overload without a bool, as do Avoidance Gyros, Swift Soul and Salvation.
        /// </summary>
        public static ConditionalOnAbility Passive_MendingManeuvers = new ConditionalOnAbility("Mending Maneuvers", AbilityAlignment.Neutral, MendingManeuverHook);
        /// <summary>
        /// Passes false, as Passive_TempralTuning does.
        /// </summary>
        public static ConditionalOnAbility Passive_Chronodrive = new ConditionalOnAbility("Chronodrive", AbilityAlignment.Neutral, TimeSwellChronodriveHook, false);
        /// <summary>
        /// Passes false, like Passive_Chronodrive.
        /// </summary>
        public static ConditionalOnAbility Passive_TempralTuning = new ConditionalOnAbility("Temporal Tuning", AbilityAlignment.Neutral, TimeSwellTuningHook, false);
        /// <summary>
        /// Overload without a bool.
        /// </summary>
        public static ConditionalOnAbility Passive_SwiftSoul = new ConditionalOnAbility("Swift Soul", AbilityAlignment.Neutral, SwiftSoulHook);
        /// <summary>
        /// Overload without a bool.
        /// </summary>
        public static ConditionalOnAbility Passive_Salvation = new ConditionalOnAbility("Salvation", AbilityAlignment.Neutral, SalvationHook);
        /// <summary>
        /// All of these apply their buffs on spawn, for the whole life. Black Snake has none: other
        /// code checks for it by ID.
        /// </summary>
        public static ConditionalBuffOnSpawn Passive_FlyingFortress = new ConditionalBuffOnSpawn("Flying Fortress", AbilityAlignment.Neutral, float.MaxValue, BuffManager.E_FlyingFortress);
        /// <summary>
        /// Lasts float.MaxValue with S_GlassCannon.
        /// </summary>
        public static ConditionalBuffOnSpawn Passive_GlassCannon = new ConditionalBuffOnSpawn("Glass Cannon", AbilityAlignment.Neutral, float.MaxValue, BuffManager.S_GlassCannon);
        /// <summary>
        /// Two buffs, E_ShieldAmp and S_ShieldAmp.
        /// </summary>
        public static ConditionalBuffOnSpawn Passive_ShieldAmplifier = new ConditionalBuffOnSpawn("Shield Amplifier", AbilityAlignment.Neutral, float.MaxValue, BuffManager.E_ShieldAmp, BuffManager.S_ShieldAmp);
        /// <summary>
        /// Passes no buffs after float.MaxValue.
        /// </summary>
        public static ConditionalBuffOnSpawn Passive_BlackSnake = new ConditionalBuffOnSpawn("Black Snake", AbilityAlignment.Neutral, float.MaxValue);
        /// <summary>
        /// One buff, Gen_Transcendence.
        /// </summary>
        public static ConditionalBuffOnSpawn Passive_Transcendence = new ConditionalBuffOnSpawn("Transcendence", AbilityAlignment.Neutral, float.MaxValue, BuffManager.Gen_Transcendence);
        /// <summary>
        /// Two buffs, E_Economizer and S_Economizer.
        /// </summary>
        public static ConditionalBuffOnSpawn Passive_Economizer = new ConditionalBuffOnSpawn("Economizer", AbilityAlignment.Neutral, float.MaxValue, BuffManager.E_Economizer, BuffManager.S_Economizer);
        /// <summary>
        /// Buff hooks: each acts on the debuffs of the listed types applied to the owner by others,
        /// except Entanglement, which acts on those the owner or its pets apply.
        /// </summary>
        public static ConditionalOnBuff Passive_SlipPlating = new ConditionalOnBuff("Slip Plating", AbilityAlignment.Neutral, ScaleBuffDurationSeventyPercent, true, true, true, BuffType.MoveImpare, BuffType.MoveSpeedDown, BuffType.Grapple, BuffType.Adrift);
        /// <summary>
        /// Disable and Disarm.
        /// </summary>
        public static ConditionalOnBuff Passive_SteadfastThread = new ConditionalOnBuff("Steadfast Thread", AbilityAlignment.Neutral, ScaleBuffDurationThreeQuarters, true, true, true, BuffType.Disable, BuffType.Disarm);
        /// <summary>
        /// Disarm only.
        /// </summary>
        public static ConditionalOnBuff Passive_ReliableWeaponry = new ConditionalOnBuff("Reliable Weaponry", AbilityAlignment.Neutral, ScaleBuffDurationQuarter, true, true, true, BuffType.Disarm);
        /// <summary>
        /// Disable and Disarm, the same types as Passive_SteadfastThread.
        /// </summary>
        public static ConditionalOnBuff Passive_FallbackShielding = new ConditionalOnBuff("Fallback Shielding", AbilityAlignment.Neutral, FallbackVeerHook, true, true, true, BuffType.Disable, BuffType.Disarm);
        /// <summary>
        /// Disable and Disarm.
        /// </summary>
        public static ConditionalOnBuff Passive_SecurityShielding = new ConditionalOnBuff("Security Shielding", AbilityAlignment.Neutral, SecurityVeerHook, true, true, true, BuffType.Disable, BuffType.Disarm);
        /// <summary>
        /// MoveImpare and MoveSpeedDown.
        /// </summary>
        public static ConditionalOnBuff Passive_Persistence = new ConditionalOnBuff("Persistence", AbilityAlignment.Neutral, RcsVeerHook, true, true, true, BuffType.MoveImpare, BuffType.MoveSpeedDown);
        /// <summary>
        /// The first bool is false here, where every other buff hook in this block passes true. The
        /// object initializer sets ExtendToPets after construction.
        /// </summary>
        public static ConditionalOnBuff Passive_Entanglement = new ConditionalOnBuff("Entanglement", AbilityAlignment.Neutral, EntanglementHook, false, true, true, BuffType.MoveImpare, BuffType.MoveSpeedDown, BuffType.Grapple) { ExtendToPets = true };
        /// <summary>
        /// Takes a receive hook, a deal hook, true, null, and IsNotSameOrOwned as the last
        /// argument.
        /// </summary>
        public static ConditionalOnModHeal Passive_SelflessSupport = new ConditionalOnModHeal("Selfless Support", AbilityAlignment.Neutral, SelflessSupportReceiveHook, SelflessSupportDealHook, true, null, IsNotSameOrOwned);
        /// <summary>
        /// Takes one hook, MendingPerliteHealHook.
        /// </summary>
        public static ConditionalOnModHeal Passive_MendingPerlite = new ConditionalOnModHeal("Mending Perlite", AbilityAlignment.Neutral, MendingPerliteHealHook);
        /// <summary>
        /// A beacon-removed hook, MendingBeaconRemovedHook.
        /// </summary>
        public static ConditionalOnBeaconRemove Passive_MendingBeacons = new ConditionalOnBeaconRemove("Mending Beacons", AbilityAlignment.Neutral, MendingBeaconRemovedHook);
        /// <summary>
        /// A beacon-added hook, CorrosiveBeaconHitHook.
        /// </summary>
        public static ConditionalOnBeaconAdd Passive_CorrosiveBeacons = new ConditionalOnBeaconAdd("Corrosive Beacons", AbilityAlignment.Neutral, CorrosiveBeaconHitHook);
        /// <summary>
        /// Takes 0, 15 and NotAfterburningRatio.
        /// </summary>
        public static ConditionalHoT Passive_MendingDrive = new ConditionalHoT("Mending Drive", 0, 15, NotAfterburningRatio);
        /// <summary>
        /// A decoy hook, ShrapnelCoverDecoyHook.
        /// </summary>
        public static OnDecoyPassive Passive_Healograms = new OnDecoyPassive("Healograms", AbilityAlignment.Neutral, ShrapnelCoverDecoyHook);
        
        #endregion

        #region Rostrum Abilities
        /// <summary>
        /// The three particle charges pass the same numbers and differ only in the name strings
        /// given to their inner LaunchWObject.
        /// </summary>
        public static ChargingAbility R_PositiveParticle = new ChargingAbility("Positive Particle", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new LaunchWObject("Positive Particle Release", AbilityType.Special, AbilityAlignment.Hostile, 3f, 10f, 2f, 20f, -10f, 0f, 0f, 0, "Positive Particle", 0f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Same as R_PositiveParticle apart from "Negative Particle".
        /// </summary>
        public static ChargingAbility R_NegativeParticle = new ChargingAbility("Negative Particle", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new LaunchWObject("Negative Particle Release", AbilityType.Special, AbilityAlignment.Hostile, 3f, 10f, 2f, 20f, -10f, 0f, 0f, 0, "Negative Particle", 0f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Same as R_PositiveParticle apart from "Neutral Particle".
        /// </summary>
        public static ChargingAbility R_NeutralParticle = new ChargingAbility("Neutral Particle", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new LaunchWObject("Neutral Particle Release", AbilityType.Special, AbilityAlignment.Hostile, 3f, 10f, 2f, 20f, -10f, 0f, 0f, 0, "Neutral Particle", 0f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Long laser form with nothing after the shared list.
        /// </summary>
        public static RostrumGrowthBeam R_GrowthBeam = new RostrumGrowthBeam("Growth Beam", AbilityType.Special, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Same numbers as R_GrowthBeam.
        /// </summary>
        public static RostrumAntiMatterLaser R_AntiMatterLaser = new RostrumAntiMatterLaser("Anti Matter Laser", AbilityType.Special, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// This constructor takes no AbilityType or alignment; it uses the homing list with the
        /// extra 0.8f.
        /// </summary>
        public static RostrumTimeParticleDeathBurst R_TimeParticleDeathBurst = new RostrumTimeParticleDeathBurst("Time Particle Death Burst", 3f, 0.5f, 10f, 0.8f, 8f, 50f, 30, "TimeParticleDeathBurst", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Takes nothing after the shared list.
        /// </summary>
        public static RostrumDarkEnergyFlick R_DarkEnergyFlick = new RostrumDarkEnergyFlick("Dark Energy Flick", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Takes nothing after the shared list.
        /// </summary>
        public static RostrumDarkEnergyStop R_DarkEnergyStop = new RostrumDarkEnergyStop("Dark Energy Stop", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Same numbers as R_GrowthBeam.
        /// </summary>
        public static RostrumTFreezeBeam R_TFreezeBeam = new RostrumTFreezeBeam("T Freeze Beam", AbilityType.Special, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// 250f comes before the shared list.
        /// </summary>
        public static RostrumTFreezeNova R_TFreezeNova = new RostrumTFreezeNova("T Freeze Nova", AbilityType.Special, AbilityAlignment.Hostile, 250f, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// The only template here that sets ChargeIndicatorEnabled, through an object initializer
        /// that runs after the constructor.
        /// </summary>
        public static ChargingAbility R_ParticleLauncher = new ChargingAbility("Particle Launcher", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new RostrumParticleLauncher("Particle Launcher Release", AbilityType.Special, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "ParticleLauncher", 2f, 20f, -10f, 0f, 0f, 0, 0.125f, 1.25f, RostrumManager.NeutralColor), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null) { ChargeIndicatorEnabled = true };
        /// <summary>
        /// Passes 25f first where most pass 3f. The two vectors mirror each other across the
        /// vertical axis and each is about unit length: 0.7² + 0.7² = 0.98.
        /// </summary>
        public static RostrumParticleLaunchLine R_ParticleLaunchLine = new RostrumParticleLaunchLine("Particle Launch Line", AbilityType.Special, AbilityAlignment.Hostile, 25f, 0.5f, 10f, 8f, 50f, 30, "ParticleLaunchLine", 2f, 0f, 0f, 0f, 0f, 0, RostrumManager.NeutralColor, new Vector2(-0.7f, -0.7f), new Vector2(0.7f, -0.7f), 1f);
        /// <summary>
        /// Passes 0f, 0f in place of the usual 20f, -10f.
        /// </summary>
        public static RostrumParticleSplit R_ParticleSplit = new RostrumParticleSplit("Particle Split", AbilityType.Special, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 17f, 30, "ParticleSplit", 2f, 0f, 0f, 0f, 0f, 0, RostrumManager.NeutralColor, 1f, 3f, 1f, 0.5f);
        /// <summary>
        /// Uses 0.25f, 2.5f, -1.25f, the usual 2f, 20f, -10f divided by 8.
        /// </summary>
        public static RostrumPixelCannon R_PixelCannon = new RostrumPixelCannon("Pixel Cannon", AbilityType.Special, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 6f, 30, "PixelCannon", 0.25f, 2.5f, -1.25f, 0f, 0f, 0);
        /// <summary>
        /// Neutral, with nothing after the shared list.
        /// </summary>
        public static RostrumLightToggle R_LightsOn = new RostrumLightToggle("Lights On", AbilityType.Special, AbilityAlignment.Neutral, 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// Ends in "Surge Particle", 0f, 5f.
        /// </summary>
        public static RostrumParticleDisperse R_ParticleDisperse = new RostrumParticleDisperse("Particle Disperse", AbilityType.Special, AbilityAlignment.Hostile, 3f, 10f, 2f, 20f, -10f, 0f, 0f, 0, "Surge Particle", 0f, 5f);
        #endregion

        #region Race Abilities
        /// <summary>
        /// Each race power-up shows its own model and applies its own buff to the entity that picks it up.
        /// </summary>
        public static RacePowerUp Race_SpeedPowerUp = new RacePowerUp("Speed Power-Up", AbilityType.Special, AbilityAlignment.Friendly, 10f, 0f, 0f, 0f, 0f, 0, SimpleModelManager.PowerUpSpeed, 1f, Vector3.UnitY, Color.White, SBType.Ability, "powerUp", 5f, null, BuffManager.S_RaceSpeedPowerUp);
        /// <summary>
        /// Same numbers as Race_SpeedPowerUp apart from its model,
        /// SimpleModelManager.PowerUpWeapons, and its buff, POW_DamageAmp.
        /// </summary>
        public static RacePowerUp Race_WeaponsPowerUp = new RacePowerUp("Weapons Power-Up", AbilityType.Special, AbilityAlignment.Friendly, 10f, 0f, 0f, 0f, 0f, 0, SimpleModelManager.PowerUpWeapons, 1f, Vector3.UnitY, Color.White, SBType.Ability, "powerUp", 5f, null, BuffManager.POW_DamageAmp);
        /// <summary>
        /// The repair model and POW_Repair buff for 5f; GarageRepair uses them for 4f.
        /// </summary>
        public static RacePowerUp Race_RepairPowerUp = new RacePowerUp("Repair Power-Up", AbilityType.Special, AbilityAlignment.Friendly, 10f, 0f, 0f, 0f, 0f, 0, SimpleModelManager.PowerUpRepair, 1f, Vector3.UnitY, Color.White, SBType.Ability, "powerUp", 5f, null, BuffManager.POW_Repair);
        /// <summary>
        /// Same repair buff as Race_RepairPowerUp, applied for 4 seconds.
        /// </summary>
        public static RacePowerUp GarageRepair = new RacePowerUp("Garage Repair", AbilityType.Special, AbilityAlignment.Friendly, 10f, 0f, 0f, 0f, 0f, 0, SimpleModelManager.PowerUpRepair, 1f, Vector3.UnitY, Color.White, SBType.Ability, "powerUp", 4f, null, BuffManager.POW_Repair);
        #endregion

        /// <summary>
        /// Passes 10f first where most pass 2f.
        /// </summary>
        public static TrenchExplosion Trench_Explosion = new TrenchExplosion("Trench Explosion", AbilityType.Special, AbilityAlignment.Hostile, 10f, 20f, -10f, 0f, 0f, 0, 5f, 50f, 5f, 0.25f, 0.5f, 1f);
   
                            
        #region MegaNodeAbilities
        /// <summary>
        /// The new ushort[0] is an empty array created for this template alone.
        /// </summary>
        public static DeathExplosion MN_BarrelDeath = new DeathExplosion("Barrel Death", AbilityAlignment.Hostile, 250f, 100f, 50f, new ushort[0], 0f, SBType.Explosion, "explosion", Color.White, BurstDataManager.E_Fire);
        /// <summary>
        /// Same numbers as MN_BarrelDeath, with its own empty ushort array.
        /// </summary>
        public static DeathExplosion MN_RocketOnARopeDeath = new DeathExplosion("Rocket On A Rope Death", AbilityAlignment.Hostile, 250f, 100f, 50f, new ushort[0], 0f, SBType.Explosion, "explosion", Color.White, BurstDataManager.E_Fire);
        /// <summary>
        /// A FireBeamEmitter like P_XBeamEmitter, as a separate instance whose beams revolve
        /// twice.
        /// </summary>
        public static FireBeamEmitter MN_SLOD = new FireBeamEmitter("SLOD", AbilityType.Special, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 0, "XBeamEmitter", 2f, 20f, -10f, 0f, 0f, 0, 800f, 4, 2f, 0.25f, 100f, 0.05f, 5f, 1f, false, 0f, false, false, 10f, LineDataManager.BeamEmitterLine1);
        /// <summary>
        /// Same buff as Passive_DeployableAuxThrusters, but 10f instead of float.MaxValue, and
        /// Friendly alignment.
        /// </summary>
        public static DeployedEntityBuff MN_SO_DeployAgroThrusters = new DeployedEntityBuff("Deploy Agro Thrusters", AbilityAlignment.Friendly, BuffManager.S_DeployableAuxThrusters, 10f);
        /// <summary>
        /// Type DecoyProjector with 250f, unlike D_DecoyProjector, which is a DeployTemplate.
        /// </summary>
        public static DecoyProjector MN_DecoyProjector = new DecoyProjector("MegaNode Decoy Projector", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 250f);
        
        /// <summary>
        /// 0.05f and Color.White after the shared list.
        /// </summary>
        public static AttachAtmosphere MN_AttachAtmosphere = new AttachAtmosphere("Attach Atmosphere", AbilityType.Special, AbilityAlignment.Friendly, 2f, 20f, -10f, 0f, 0f, 0, 0.05f, Color.White);
        /// <summary>
        /// Attaches a field at every attach node whose name starts with "smoke".
        /// </summary>
        public static AttachField MN_AttachSmoke = new AttachField("Attach Smoke", IsSmokeName, CreateProjectionLatticeField);
        
        /// <summary>
        /// Ends in 5f, 10f, 0.25f.
        /// </summary>
        public static FirePoisonCoffin MN_PoisonCoffin = new FirePoisonCoffin("Poison Coffin", AbilityType.Special, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "PoisonCoffin", 2f, 20f, -10f, 0f, 0f, 0, 5f, 10f, 0.25f);
        /// <summary>
        /// Ends in 0.5f, 3.
        /// </summary>
        public static FireCoffinNova MN_FireCoffinNova = new FireCoffinNova("Coffin Nova", AbilityType.Special, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "FireCoffinNova", 2f, 20f, -10f, 0f, 0f, 0, 0.5f, 3);
        /// <summary>
        /// The lambda reads HullManager.AuxBays[0] each time it is called, not when this field
        /// initializes. A collection with no entry at that index makes the call throw.
        /// </summary>
        public static DeployTemplate MN_DeployAux1 = new DeployTemplate("Aux Bay 1", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 0f, 0f, 0f, 0f, 0, 1f, 1f, 1, 250f, () => HullManager.AuxBays[0]);
        /// <summary>
        /// Same as MN_DeployAux1 with index 1.
        /// </summary>
        public static DeployTemplate MN_DeployAux2 = new DeployTemplate("Aux Bay 2", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 0f, 0f, 0f, 0f, 0, 1f, 1f, 1, 250f, () => HullManager.AuxBays[1]);
        /// <summary>
        /// Same as MN_DeployAux1 with index 2.
        /// </summary>
        public static DeployTemplate MN_DeployAux3 = new DeployTemplate("Aux Bay 3", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 0f, 0f, 0f, 0f, 0, 1f, 1f, 1, 250f, () => HullManager.AuxBays[2]);
        /// <summary>
        /// Same as MN_DeployAux1 with index 3, so AuxBays needs four entries for all four bays to
        /// resolve.
        /// </summary>
        public static DeployTemplate MN_DeployAux4 = new DeployTemplate("Aux Bay 4", AbilityType.Deploy, AbilityAlignment.Hostile, 2f, 0f, 0f, 0f, 0f, 0, 1f, 1f, 1, 250f, () => HullManager.AuxBays[3]);
        /// <summary>
        /// Its own constructor of mostly floats with the "Fireworks" asset.
        /// </summary>
        public static Fireworks MN_Fireworks = new Fireworks("Fireworks", 1f, 2f, 0.2f, 0.5f, 5f, 10f, 10f, 30f, "Fireworks", 0.5f, 1.5f, 5f, 10f, -1f, 1f);
        #endregion
        #region Rainbow Oasis abilities

        /// <summary>
        /// Typed AbilityType.Sage though built from the projectile list; ends in 400f.
        /// </summary>
        public static FireRainbowGun Rainbow_Gun = new FireRainbowGun("Rainbow Gun", AbilityType.Sage, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "Gun", 2f, 20f, -10f, 0f, 0f, 0, 400f);
        /// <summary>
        /// Homing list with the extra 0.8f, ending in 1f, 5 like P_MissleSalvo.
        /// </summary>
        public static FireRainbowVolley Rainbow_Volley = new FireRainbowVolley("Rainbow Volley", AbilityType.Sage, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 0.8f, 8f, 50f, 30, "Volley", 2f, 20f, -10f, 0f, 0f, 0, 1f, 5);
        /// <summary>
        /// Bare projectile list.
        /// </summary>
        public static FireSageBlossom Rainbow_Blossom = new FireSageBlossom("Rainbow Blossom", AbilityType.Sage, AbilityAlignment.Hostile, 3f, 0.5f, 10f, 8f, 50f, 30, "Blossom", 2f, 20f, -10f, 0f, 0f, 0);
        /// <summary>
        /// 50f, 5f, 1f after the shared list.
        /// </summary>
        public static RainbowCharge Rainbow_Charge = new RainbowCharge("Rainbow Charge", AbilityType.Sage, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 50f, 5f, 1f);
        /// <summary>
        /// Short constructor: 2f, 50f, 800f, 0.5f, 5.
        /// </summary>
        public static RainbowStrike Rainbow_Strike = new RainbowStrike("Rainbow Strike", 2f, 50f, 800f, 0.5f, 5);

        #endregion
        #region BEVO Hub
        /// <summary>
        /// Wraps a new Joust with its own numbers, 50f, 5f, 1f, separate from A_Joust.
        /// </summary>
        public static ChargingAbility MN_BEVOCharge = new ChargingAbility("BEVO Charge", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new Joust("BEVO Charge Release", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 50f, 5f, 1f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// Takes only 2f and 250f.
        /// </summary>
        public static StealthPulse MN_StealthPulse = new StealthPulse("Stealth Pulse", 2f, 250f);
        #endregion
        #region Canyon Base
        /// <summary>
        /// The inner BebopBeam passes true as its last value, where L_BebopBeam passes false.
        /// </summary>
        public static ChargingAbility MN_BebopNonPen = new ChargingAbility("Bebop Non-Pen", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new BebopBeam("Bebop Non-Pen Release", AbilityType.Special, AbilityAlignment.Hostile, 400f, 10f, 1, 1, 0, 0, 0, 2f, 20f, -10f, 0f, 0f, 0, 50f, 5f, 0.25f, true), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);
        /// <summary>
        /// The inner TowerLaser takes no AbilityType or alignment.
        /// </summary>
        public static ChargingAbility MN_TowerLaser = new ChargingAbility("Tower Laser", AbilityType.Special, AbilityAlignment.Hostile, 2f, 20f, -10f, 0f, 0f, 0, 1.5f, 0, 1, 0, new TowerLaser("Tower Laser Release", 250f, 5f, 50f, 1f, 2f), "chargeLoop", EmitterManager.S_PowerUp, TempEmitterDataManager.CasterCharge, Color.White, 1f, 1f, 1f, 1f, 0, BlendType.Additive, null);    
        #endregion
        #region Missle Room Base
        /// <summary>
        /// Half the lifetime of P_MissleSalvo's rockets, so half its range.
        /// </summary>
        public static FireMissleSalvo MN_MissleSalvoHalfRange = new FireMissleSalvo("Missle Salvo Half Range", AbilityType.Special, AbilityAlignment.Hostile, 1.5f, 0.5f, 10f, 8f, 50f, 30, "MissleSalvo", 2f, 20f, -10f, 0f, 0f, 0, 1f, 5);
        #endregion
        #endregion
    }
}
