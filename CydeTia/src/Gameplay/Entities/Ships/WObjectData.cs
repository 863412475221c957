/*
 * Builds and holds a shared catalogue of object templates. Each template records the model or
 * sprite names, physical ratings, starting rotation and spin, collision material, obstruction
 * kinds, tint, spawn and death effects with their sound cues, and the IDs of its equipment and
 * buffs. Every constructor call registers the new template in the static Data list and the
 * DataByName dictionary, and takes its position in Data as its ID. Initialize creates every named
 * template in a fixed order, adjusts a few fields after construction, and adds one drill template
 * per playable faction. It reads BuffManager, EquipmentManager, BurstDataManager, FactionManager,
 * HullManager and RostrumManager as it goes, and must run only once, because a second run repeats
 * every display name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items;
using CydeTia.Util;

namespace CydeTia.Gameplay.Entities.Ships
{
    /// <summary>
    /// A template here is a plain bag of public fields. Nothing in the class enforces ranges on
    /// them, so whatever a caller passes is stored as is, and later code reads the values straight
    /// from the instance.
    /// </summary>
    public class WObjectData
    {
        /// <summary>
        /// The list order and the IDs agree. The constructor takes Data.Count as the ID just before
        /// appending, so the template with ID n is always at index n, provided entries are only
        /// ever added here and never removed or reordered.
        /// </summary>
        public static List<WObjectData> Data = new List<WObjectData>();
        /// <summary>
        /// Keyed by DisplayName. Dictionary.Add throws ArgumentException on a repeated key, so
        /// every display name in the catalogue must be unique. That covers each generated drill
        /// name, and it is also why Initialize cannot run a second time.
        /// </summary>
        public static Dictionary<string, WObjectData> DataByName = new Dictionary<string, WObjectData>();

        /// <summary>
        /// These defaults are ordinary constants that callers pass in by hand. The constructor
        /// never falls back to them, so a template gets a default only when its construction call
        /// passes it explicitly.
        /// </summary>
        public const float		MassRating_Def = 1.0f;
		public const float		DurabilityRating_Def = 10.0f;
        /// <summary>
        /// MaxSpeed_Def (20) is passed in the durability slot as well as the max speed slot by
        /// several templates, such as SkwellCrate and the asteroids, so both of those ratings come
        /// out as 20.
        /// </summary>
        public const float      MaxSpeed_Def = 20;
        public const float      Friction_Def = 0.0075f;
		public const float		Priority_Def = 0.0001f;
		/// <summary>
		/// One array instance is handed to many templates. Readonly fixes the reference but not the
		/// elements, so writing to the Obstructs array of any template that received it would
		/// change it for all of them.
		/// </summary>
		public static readonly  ObstructType[]
								Obstructs_Def = new ObstructType[] { ObstructType.Movement, ObstructType.Pathfinding };
		/// <summary>
		/// Vector3 is a struct, so a caller's AngVel_Def * 0.333f makes a new value and leaves the
		/// default alone. For example, (0.05, 0.05, 0) * 0.333 gives (0.01665, 0.01665, 0).
		/// </summary>
		public static readonly	Vector3
								Rotation_Def = new Vector3(MathHelper.Pi, MathHelper.Pi, MathHelper.Pi),
								AngVel_Def = new Vector3(0.05f, 0.05f, 0);
        public const ObstacleMaterialType
                                Material_Def = ObstacleMaterialType.WObjectDamaging;
        public const SBType     DeathSB_Def = SBType.Explosion;
        /// <summary>
        /// Most templates in Initialize pass this cue as their death cue. The Vault, Spike Flail,
        /// Electric Flail, Chemical Warhead, Spool and Rocket-on-a-Rope pass their own cue or null
        /// instead.
        /// </summary>
        public const string     DeathCue_Def = "shipExplosion";
        public const SBType     SpawnSB_Def = SBType.Shot;
        public const string     SpawnCue_Def = null;
        public const bool       Randomize_Def = true;

		/// <summary>
		/// Also serves as the DataByName key, so changing a display name changes how the template
		/// is looked up, and the new name must not collide with any other.
		/// </summary>
		public string			DisplayName;
		/// <summary>
		/// Stays null when the constructor gets a null model name, which happens for the
		/// sprite-only templates. Initialize later replaces it with multi-name arrays for the
		/// asteroids, Coffin and Tomb.
		/// </summary>
		public string[]			ModelNames;
		public float			Scale;
		/// <summary>
		/// Stored exactly as passed. The values in Initialize range from a third up to
		/// float.MaxValue for mass, and from 1 to 99990 for durability.
		/// </summary>
		public float			MassRating,
								DurabilityRating;
		public float			MaxSpeed,
								Friction;
		public float			Priority;
        /// <summary>
        /// Passed straight through as a byte. Initialize uses values from 0 to 5.
        /// </summary>
        public byte             Rank;
		public Vector3			Rotation,
								AngularVelocity;
		/// <summary>
		/// RotateToFace has no constructor parameter, so it starts false and becomes true only
		/// through the assignments after construction, as done for LaserPod, Coffin and Tomb.
		/// </summary>
		public bool				Randomize,
                                RotateToFace;
		public ObstacleMaterialType
								MaterialType;
        /// <summary>
        /// Obstructs can end up null (Chemical Warhead, Yelos, Spool), an empty array, a
        /// single-element array, or the shared Obstructs_Def instance, depending on what the caller
        /// passed.
        /// </summary>
        public ObstructType[]	Obstructs;
		public Color			EmissiveTint;
        /// <summary>
        /// Field initializers run before the constructor body, and the constructor never touches
        /// these two fields, so every template starts with this colour and a power of 12.
        /// </summary>
        public Vector3          SpecularColor = new Vector3(0.115f, 0.145f, 0.19f);
        public float            SpecularPower = 12.0f;
        public BlendType        Blend;
        /// <summary>
        /// Neither this field nor DBRotateToVel is assigned by the constructor or by Initialize, so
        /// both stay at 0 for every template built here.
        /// </summary>
        public byte             SBRotateToVel;
        /// <summary>
        /// Burst arrays are kept by reference. Many templates therefore hold the very same array,
        /// for example BurstDataManager.DB_Trash as a death burst or RParticleSpawnBurst for the
        /// particles.
        /// </summary>
        public BurstData[]      SpawnBurst;
        public SBType           SpawnSB;
        public string           SpawnCue;
        public byte             DBRotateToVel;
        public BurstData[]      DeathBurst;
        public SBType           DeathSB;
        public string           DeathCue;
		/// <summary>
		/// Only the ID of each Equipment or Buff object is kept, not the object itself, so the
		/// template does not reflect later changes to those objects except through whatever the IDs
		/// resolve to.
		/// </summary>
		public ushort[]			EquipIDs;
		public ushort[]			BuffIDs;
        /// <summary>
        /// Null for most model-based templates. The Electric Flail has both a model name and sprite
        /// layers.
        /// </summary>
        public ASpriteData[]    SpriteData;

        /// <summary>
        /// Equals the template's index in Data, taken from the list count at construction time.
        /// </summary>
        public ushort           ID;
        /// <summary>
        /// Never assigned by the constructor or by Initialize, so it is false for every template
        /// built here.
        /// </summary>
        public bool             CanRegenHull;

        /// <summary>
        /// Both fields keep their defaults, null and 0, unless assigned after construction.
        /// Initialize sets them only for MobaCrate.
        /// </summary>
        public PowerUpType[]    PowerUps;
        public float            PowerUpChance;

        /// <summary>
        /// Constructing a template has a lasting side effect: it appends to Data and registers in
        /// DataByName. Even a throwaway instance stays in the catalogue and uses up an ID.
        /// </summary>
        public WObjectData(string displayName, string modelName, ASpriteData[] spriteData,
						float scale, float massRating, float durabilityRating, float maxSpeed, float friction, float priority, byte rank,
                        Vector3 rotation, Vector3 angVel, bool randomize, ObstacleMaterialType materialType, ObstructType[] obstructs,
                        Color emissiveTint, BlendType blend, BurstData[] spawnBurst, SBType spawnSB, string spawnCue, BurstData[] deathBurst, SBType deathSB, string deathCue,
						Equipment[] equipment, params Buff[] buffs)
		{
			DisplayName		= displayName;
			// Only a single-element array is built here. Templates with several model variants
			// overwrite ModelNames after the constructor returns.
			if (modelName != null)
				ModelNames		= new string[] { modelName };
            
            SpriteData      = spriteData;

			Scale			= scale;
			MassRating		= massRating;
			DurabilityRating= durabilityRating;
			MaxSpeed		= maxSpeed;
			Friction		= friction;
			Priority		= priority;
            Rank            = rank;
			Rotation		= rotation;
			AngularVelocity	= angVel;
			Randomize		= randomize;
			MaterialType	= materialType;
			Obstructs		= obstructs;
			EmissiveTint	= emissiveTint;

            Blend           = blend;

            SpawnBurst      = spawnBurst;
            SpawnSB         = spawnSB;
            SpawnCue        = spawnCue;

            DeathBurst      = deathBurst;
            DeathSB         = deathSB;
            DeathCue        = deathCue;

			// A null equipment argument becomes an empty array, so EquipIDs is never null, only
			// empty.
			if (equipment == null) equipment = new Equipment[0];
			EquipIDs		= new ushort[equipment.Length];
			// Each element is dereferenced for its ID, so a null entry inside the array throws
			// NullReferenceException and the template is never registered.
			for (int i = 0; i < equipment.Length; i++)
				EquipIDs[i] = equipment[i].ID;

			// When a call passes no buffs after the equipment argument, C# supplies an empty
			// params array and BuffIDs gets length 0, as for LaserPod, DvorakSign and the drills.
			// A null buff element would throw in the loop below.
			BuffIDs			= new ushort[buffs.Length];
			for (int i = 0; i < buffs.Length; i++)
				BuffIDs[i] = buffs[i].ID;

			// Taking Count before the Add keeps ID equal to the index. For example, with three
			// templates already in Data the new one gets ID 3 and lands at index 3.
			ID				= (ushort)Data.Count;
			// Appending comes before the name registration. If DataByName.Add then throws on a
			// repeated name, this instance is already in Data while missing from DataByName.
			Data.Add(this);
			DataByName.Add(DisplayName, this);
		}

		/// <summary>
		/// Construction order here fixes every ID. Starting from an empty Data, SkwellCrate gets 0,
		/// Crate 3, LaserPod 5 and Yelos 23, and the drills follow on from 25. Moving, adding or
		/// removing an entry above another shifts that entry's ID. The manager fields read below
		/// hold whatever values they have at the moment this runs.
		/// </summary>
		public static void Initialize()
		{
            // The durability slot receives MaxSpeed_Def, so durability is 20. Rotation and spin
            // are both zero. Two buffs are given: 75 environmental protection and the minimum
            // shield.
            SkwellCrate    = new WObjectData(
						"Crate of Swelling Creme",
						"swellCrate",
                        null,
						100,
						1,
						MaxSpeed_Def,
						MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
						1,
						Vector3.Zero,
						Vector3.Zero,
						true,
						ObstacleMaterialType.WObjectDamaging,
						Obstructs_Def,
						Color.White,
                        BlendType.Alpha,

                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null,
						BuffManager.E_EnvProtection75,
                        BuffManager.S_MINSHIELD);

            // The spin is AngVel_Def scaled by 0.333, which is (0.01665, 0.01665, 0), a third of
            // the crate's default spin. The starting rotation is Pi on each axis.
            CompactedTrash = new WObjectData(
						"Compacted Trash",
						"trashCube",
                        null,
						75,
						1,
						MaxSpeed_Def,
						MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
						1,
						Rotation_Def,
						AngVel_Def * 0.333f,
						true,
						ObstacleMaterialType.WObjectDamaging,
						Obstructs_Def,
						Color.White,
                        BlendType.Alpha,

                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null,
						BuffManager.E_EnvProtection75,
                        BuffManager.S_MINSHIELD);

            // The spin is AngVel_Def scaled by 0.666, which is (0.0333, 0.0333, 0). Scale is 50,
            // smaller than the 75 used for the trash cube.
            SpaceTumbler   = new WObjectData(
						"Space Tumbler",
						"tumbler",
                        null,
						50,
						1,
						MaxSpeed_Def,
						MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
						1,
						Rotation_Def,
						AngVel_Def * 0.666f,
						true,
						ObstacleMaterialType.WObjectDamaging,
						Obstructs_Def,
						Color.White,
                        BlendType.Alpha,

                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null,
						BuffManager.E_EnvProtection75,
                        BuffManager.S_MINSHIELD);

            // This template must be built before Chemical Warhead and Spool, because both read
            // Crate.Scale (30). Built after them, Crate would still be null and those calls would
            // throw. Durability and max speed use their own defaults, 10 and 20, and rank is 5.
            Crate          = new WObjectData(
						"Crate",
						"crate",
                        null,
						30,
						1,
						DurabilityRating_Def,
						MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
						5,
						Rotation_Def,
						AngVel_Def,
						true,
						ObstacleMaterialType.WObjectDamaging,
						Obstructs_Def,
						Color.White,
                        BlendType.Alpha,

                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null,
						BuffManager.E_EnvProtection50,
                        BuffManager.S_MINSHIELD);

            // Durability is 4, lower than the crate's 10. The spin is AngVel_Def scaled by 1.25,
            // which is (0.0625, 0.0625, 0). Unlike the crates, its only buff is the minimum
            // shield, and it stores the ID of MN_BarrelDeath as its equipment.
            ExplosiveBarrel = new WObjectData(
						"Explosive Barrel",
						"barrel",
                        null,
						30,
						1,
						4.0f,
						MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
						1,
						Rotation_Def,
						AngVel_Def * 1.25f,
						true,
						ObstacleMaterialType.WObjectDamaging,
						Obstructs_Def,
						Color.White,
                        BlendType.Alpha,

                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						new Equipment[] { EquipmentManager.MN_BarrelDeath },
                        BuffManager.S_MINSHIELD);

            // Mass is 1e8 and durability is 5. The max speed slot receives DurabilityRating_Def
            // (10), friction is 0.1 and priority is 1. Randomize is false and it obstructs
            // pathfinding only. No buffs follow the null equipment, so BuffIDs comes out empty.
            LaserPod    = new WObjectData(
						"Mining Laser Rig",
						"laserPod",
                        null,
						75,																// scale
						1.0e8f,														    // mass
						5,
						DurabilityRating_Def,
						.1f,												            // friction
						1,
						0,
						new Vector3(0, 0, 0),	// rotation
						new Vector3(0, 0, 0),	// angVel
						false,
						ObstacleMaterialType.WObject,
						new ObstructType[] { ObstructType.Pathfinding },
						DrawUtil.BrightRunnerRed,			// tint
                        BlendType.Alpha,

                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null);
            // Set after construction because the constructor has no parameter for it.
            LaserPod.RotateToFace = true;

            // Every stat matches Crate, including the "crate" model. It needs the different
            // display name "Cargo" only because DataByName rejects repeated names.
            MobaCrate    = new WObjectData(
						"Cargo",
						"crate",
                        null,
						30,
						1,
						DurabilityRating_Def,
						MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
						5,
						Rotation_Def,
						AngVel_Def,
						true,
						ObstacleMaterialType.WObjectDamaging,
						Obstructs_Def,
						Color.White,
                        BlendType.Alpha,
                        
                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null,
						BuffManager.E_EnvProtection50,
                        BuffManager.S_MINSHIELD);
            // Stores a reference to PowerUp.AllButPlex rather than a copy, so this template shares
            // that array. A chance of 1.0 is the top of the usual 0 to 1 probability range.
            MobaCrate.PowerUps = PowerUp.AllButPlex;
            MobaCrate.PowerUpChance = 1.0f;

            // The "bigAst1" passed here only seeds the single-element ModelNames, which is
            // replaced right after construction. Rank is 5, and the spin is AngVel_Def scaled by
            // 0.3, which is (0.015, 0.015, 0).
            BigAsteroid = new WObjectData(
                        "Large Asteroid",
                        "bigAst1",
                        null,
                        100,
                        1,
                        MaxSpeed_Def,
                        MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
                        5,
                        Rotation_Def,
                        AngVel_Def * .3f,
                        true,
                        ObstacleMaterialType.Rock,
                        Obstructs_Def,
                        Color.White,
                        BlendType.Alpha,
                        
                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Asteroid,
                        SBType.Explosion,
                        DeathCue_Def,

                        null,
                        BuffManager.E_EnvProtection75,
                        BuffManager.S_MINSHIELD);
            // The three-element array replaces the one the constructor built, so the model name
            // argument above has no effect on the final list.
            BigAsteroid.ModelNames = new string[] { "bigAst1", "bigAst2", "bigAst3" };

            // Also passes "bigAst1", but the list is overwritten below with the medium models.
            // Scale is 75, rank is 3, and the spin is AngVel_Def scaled by 0.45, which is (0.0225,
            // 0.0225, 0).
            MediumAsteroid = new WObjectData(
                        "Asteroid",
                        "bigAst1",
                        null,
                        75,
                        1,
                        MaxSpeed_Def,
                        MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
                        3,
                        Rotation_Def,
                        AngVel_Def * .45f,
                        true,
                        ObstacleMaterialType.Rock,
                        Obstructs_Def,
                        Color.White,
                        BlendType.Alpha,
                        
                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Asteroid,
                        SBType.Explosion,
                        DeathCue_Def,

                        null,
                        BuffManager.E_EnvProtection75,
                        BuffManager.S_MINSHIELD);
            // After this line the template's model list holds only the three medium names.
            MediumAsteroid.ModelNames = new string[] { "medAst1", "medAst2", "medAst3" };

            // Scale is 50 and rank is 1. The spin is AngVel_Def scaled by 0.6, which is (0.03,
            // 0.03, 0), the fastest of the three asteroid sizes.
            SmallAsteroid = new WObjectData(
                        "Small Asteroid",
                        "bigAst1",
                        null,
                        50,
                        1,
                        MaxSpeed_Def,
                        MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
                        1,
                        Rotation_Def,
                        AngVel_Def * .6f,
                        true,
                        ObstacleMaterialType.Rock,
                        Obstructs_Def,
                        Color.White,
                        BlendType.Alpha,
                        
                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Asteroid,
                        SBType.Explosion,
                        DeathCue_Def,

                        null,
                        BuffManager.E_EnvProtection75,
                        BuffManager.S_MINSHIELD);
            // Only two variants are listed for the small size.
            SmallAsteroid.ModelNames = new string[] { "smallAst1", "smallAst2" };

            // Friction is passed as a literal 0 where the other rock templates pass Friction_Def
            // (0.0075). It keeps the single "comet" model, because no override follows.
            Comet   = new WObjectData(
                        "Comet",
                        "comet",
                        null,
                        75,
                        1,
                        MaxSpeed_Def,
                        MaxSpeed_Def,
                        0,
                        Priority_Def,
                        1,
                        Rotation_Def,
                        AngVel_Def * 0.45f,
                        true,
                        ObstacleMaterialType.Rock,
                        Obstructs_Def,
                        Color.White,
                        BlendType.Alpha,
                        
                        null,
                        SBType.Shot,
                        null,
                        
                        BurstDataManager.DB_Asteroid,
                        SBType.Explosion,
                        DeathCue_Def,
                        
						null,
						BuffManager.E_EnvProtection75,
                        BuffManager.S_MINSHIELD);

            // Has no model and draws with the shared RParticleSpriteData layers. Most of its
            // settings come from RostrumManager values and the RParticle fields at the end of the
            // class. It differs from its siblings in tint, the spawn cue "firePositive", and the
            // PositiveCharge buff, which comes before the shield and full environmental
            // protection.
            R_PositiveParticle  = new WObjectData(
						            "Positive Particle",
						            null,
                                    RParticleSpriteData,
						            RostrumManager.ParticleScale,																// scale
						            RostrumManager.ParticleMassRatio,														    // mass
						            RParticleDurability,
						            RostrumManager.ParticleTopSpeed,
						            RParticleFriction,												            // friction
						            RParticlePriority,
						            0,
						            new Vector3(0, 0, 0),	// rotation
						            new Vector3(0, 0, 0),	// angVel
						            true,
						            RParticleMaterial,
						            Obstructs_Def,
						            RostrumManager.PositiveColor,			// tint
                                    BlendType.Alpha,

                                    RParticleSpawnBurst,
                                    RParticleSpawnSB,
                                    "firePositive",

                                    RParticleDeathBurst,
                                    RParticleDeathSB,
                                    RParticleDeathCue,

                                    null,

						            BuffManager.PositiveCharge,
                                    BuffManager.S_MINSHIELD,
                                    BuffManager.E_EnvProtection100);

            // Matches the positive particle except for the display name, the NegativeColor tint,
            // the spawn cue "fireNegative", and the NegativeCharge buff in place of
            // PositiveCharge.
            R_NegativeParticle  = new WObjectData(
						            "Negative Particle",
						            null,
                                    RParticleSpriteData,
						            RostrumManager.ParticleScale,																// scale
						            RostrumManager.ParticleMassRatio,														    // mass
						            RParticleDurability,
						            RostrumManager.ParticleTopSpeed,
						            RParticleFriction,												            // friction
						            RParticlePriority,
						            0,
						            new Vector3(0, 0, 0),	// rotation
						            new Vector3(0, 0, 0),	// angVel
						            true,
						            RParticleMaterial,
						            Obstructs_Def,
						            RostrumManager.NegativeColor,			// tint
                                    BlendType.Alpha,

                                    RParticleSpawnBurst,
                                    RParticleSpawnSB,
                                    "fireNegative",

                                    RParticleDeathBurst,
                                    RParticleDeathSB,
                                    RParticleDeathCue,

                                    null,

						            BuffManager.NegativeCharge,
                                    BuffManager.S_MINSHIELD,
                                    BuffManager.E_EnvProtection100);

            // Matches the charged particles except that no charge buff is passed, so BuffIDs holds
            // only the shield and environmental protection IDs. The spawn cue is "fireNeutral".
            R_NeutralParticle  = new WObjectData(
						            "Neutral Particle",
						            null,
                                    RParticleSpriteData,
						            RostrumManager.ParticleScale,																// scale
						            RostrumManager.ParticleMassRatio,														    // mass
						            RParticleDurability,
						            RostrumManager.ParticleTopSpeed,
						            RParticleFriction,												            // friction
						            RParticlePriority,
						            0,
						            new Vector3(0, 0, 0),	// rotation
						            new Vector3(0, 0, 0),	// angVel
						            true,
						            RParticleMaterial,
						            Obstructs_Def,
						            RostrumManager.NeutralColor,			// tint
                                    BlendType.Alpha,

                                    RParticleSpawnBurst,
                                    RParticleSpawnSB,
                                    "fireNeutral",

                                    RParticleDeathBurst,
                                    RParticleDeathSB,
                                    RParticleDeathCue,

                                    null,
                                    BuffManager.S_MINSHIELD,
                                    BuffManager.E_EnvProtection100
						            );

            // Derived from the particle settings by multipliers: scale x1.5, mass x0.2 and top
            // speed x0.6666. Friction and priority are literal zeros rather than the RParticle
            // fields, although those fields currently also hold 0.
            R_BreakOutPuck= new WObjectData(
						            "Puck",
						            null,
                                    RParticleSpriteData,
						            RostrumManager.ParticleScale * 1.5f,																// scale
						            RostrumManager.ParticleMassRatio * .2f,														    // mass
						            RParticleDurability,
						            RostrumManager.ParticleTopSpeed * .6666f,
						            0,												            // friction
						            0,
						            0,
						            new Vector3(0, 0, 0),	// rotation
						            new Vector3(0, 0, 0),	// angVel
						            true,
						            RParticleMaterial,
						            Obstructs_Def,
						            RostrumManager.TimeParticleTint,			// tint
                                    BlendType.Alpha,

                                    RParticleSpawnBurst,
                                    RParticleSpawnSB,
                                    "fireNeutral",

                                    RParticleDeathBurst,
                                    RParticleDeathSB,
                                    RParticleDeathCue,

                                    null,
                                    BuffManager.S_MINSHIELD,
                                    BuffManager.E_EnvProtection100);

            // Same mass multiplier (x0.2) as the puck, but top speed is only x0.1 and scale is
            // unscaled (x1). It is tinted with AntiMatterTint.
            R_AsteroidChaser= new WObjectData(
						            "Chaser",
						            null,
                                    RParticleSpriteData,
						            RostrumManager.ParticleScale * 1,																// scale
						            RostrumManager.ParticleMassRatio * .2f,														    // mass
						            RParticleDurability,
						            RostrumManager.ParticleTopSpeed * .1f,
						            0,												            // friction
						            0,
						            0,
						            new Vector3(0, 0, 0),	// rotation
						            new Vector3(0, 0, 0),	// angVel
						            true,
						            RParticleMaterial,
						            Obstructs_Def,
						            RostrumManager.AntiMatterTint,			// tint
                                    BlendType.Alpha,

                                    RParticleSpawnBurst,
                                    RParticleSpawnSB,
                                    "fireNeutral",

                                    RParticleDeathBurst,
                                    RParticleDeathSB,
                                    RParticleDeathCue,

                                    null,
                                    BuffManager.S_MINSHIELD,
                                    BuffManager.E_EnvProtection100);

            // Same speed and mass multipliers as the puck, with unscaled size. It stores the ID of
            // Cor_NovaMacro as equipment, the same equipment the surge particle uses.
            R_AsteroidNova  = new WObjectData(
						            "Nova",
						            null,
                                    RParticleSpriteData,
						            RostrumManager.ParticleScale * 1,																// scale
						            RostrumManager.ParticleMassRatio * .2f,														    // mass
						            RParticleDurability,
						            RostrumManager.ParticleTopSpeed * .6666f,
						            0,												            // friction
						            0,
						            0,
						            new Vector3(0, 0, 0),	// rotation
						            new Vector3(0, 0, 0),	// angVel
						            true,
						            RParticleMaterial,
						            Obstructs_Def,
						            DrawUtil.BrightCIRBlue,			// tint
                                    BlendType.Alpha,

                                    RParticleSpawnBurst,
                                    RParticleSpawnSB,
                                    "fireNeutral",

                                    RParticleDeathBurst,
                                    RParticleDeathSB,
                                    RParticleDeathCue,

                                    new Equipment[] { EquipmentManager.Cor_NovaMacro },
                                    BuffManager.S_MINSHIELD,
                                    BuffManager.E_EnvProtection100);

            // Unlike the other particles it uses its own two-layer sprite list and an empty
            // Obstructs array. It adds the F_FullStop and RostrumTFreezeMass buffs after the
            // shield and environmental protection, for four buff IDs in total.
            R_LightSwitch   = new WObjectData(
                                "Light Switch",
                                null,
                                new ASpriteData[] { new ASpriteData("sageCircle", RostrumManager.LightsOnTint, 1, 1, BlendType.Alpha, 0, 0, 0, AnimationType.Loop, false, false),
                                                    new ASpriteData("circleFilled", RostrumManager.LightsOnTint, 0.37f, 0.37f, BlendType.Alpha, 0, 0, 0, AnimationType.Loop, false, false)},
                                RostrumManager.ParticleScale,																// scale
                                RostrumManager.ParticleMassRatio,														    // mass
                                RParticleDurability,
                                RostrumManager.ParticleTopSpeed,
                                RParticleFriction,												            // friction
                                RParticlePriority,
                                0,
                                new Vector3(0, 0, 0),	// rotation
                                new Vector3(0, 0, 0),	// angVel
                                true,
                                RParticleMaterial,
                                new ObstructType[0],
                                RostrumManager.LightsOnTint,			// tint
                                BlendType.Alpha,

                                RParticleSpawnBurst,
                                RParticleSpawnSB,
                                "fireNeutral",

                                RParticleDeathBurst,
                                RParticleDeathSB,
                                RParticleDeathCue,

                                null,
                                BuffManager.S_MINSHIELD,
                                BuffManager.E_EnvProtection100,
                                BuffManager.F_FullStop,
                                BuffManager.RostrumTFreezeMass
						        );

            // Scale x0.75, mass x0.5 and top speed x2, the fastest of the particle variants. It
            // carries the Nova's equipment and adds the RostrumSurgeParticle buff.
            R_SurgeParticle  = new WObjectData(
						            "Surge Particle",
						            null,
                                    RParticleSpriteData,
						            RostrumManager.ParticleScale * .75f,																// scale
						            RostrumManager.ParticleMassRatio * .5f,														    // mass
						            RParticleDurability,
						            RostrumManager.ParticleTopSpeed * 2f,
						            0,												            // friction
						            0,
						            0,
						            new Vector3(0, 0, 0),	// rotation
						            new Vector3(0, 0, 0),	// angVel
						            true,
						            RParticleMaterial,
						            Obstructs_Def,
						            DrawUtil.BrightCIRBlue,			// tint
                                    BlendType.Alpha,

                                    RParticleSpawnBurst,
                                    RParticleSpawnSB,
                                    "fireNeutral",

                                    RParticleDeathBurst,
                                    RParticleDeathSB,
                                    RParticleDeathCue,

                                    new Equipment[] { EquipmentManager.Cor_NovaMacro },
                                    BuffManager.S_MINSHIELD,
                                    BuffManager.E_EnvProtection100,
                                    BuffManager.RostrumSurgeParticle);

            // Scale is copied from Crate (30), so Crate must already exist. Max speed is
            // float.Epsilon, the smallest positive float, rather than zero. Obstructs is null. The
            // death burst is wrapped in a new one-element array and plays with SBType.UI and the
            // cue "reloadPowerUp".
            ChemicalWarhead = new WObjectData(
						"Chemical Warhead",											// description
						"bioRocket",																// modelName
                        null,
						Crate.Scale,																// scale
						2,																			// mass
						1,			                                                             // durability
						float.Epsilon,																// maxSpeed
						1,											                                //friction
						1,
						0,
						new Vector3(0, 0, 0),	// rotation
						new Vector3(0.035f, 0, 0),	            // angVel
						false,
						ObstacleMaterialType.SmoothElastic,
						null,
						new Color(120, 255, 120, 255),											    // tint
                        BlendType.Alpha,

                        null,
                        SBType.Shot,
                        null,

                        new BurstData[] { BurstDataManager.E_PowerUpDeath },
                        SBType.UI,
                        "reloadPowerUp",

						null,
						BuffManager.State_Phase,
                        BuffManager.E_Invulnerability,
                        BuffManager.S_MINSHIELD,
                        BuffManager.S_MINENERGY);

            // The max speed slot receives DurabilityRating_Def, so max speed is 10. It starts
            // tilted by 0.1 on X and Z and spins only around Y, at 0.025.
            SaturnWheelSign = new WObjectData(
						"Welcome To Saturn Wheel!",															// description
						"saturnWheelSign",						// modelName
                        null,
						100,									// scale
						1,											                // mass
						DurabilityRating_Def,	// durability
						DurabilityRating_Def,						                                //maxSpeed
						Friction_Def,											                                //friction
						Priority_Def,
						0,
						new Vector3(0.1f, 0, 0.1f),	// rotation
						new Vector3(0, 0.025f, 0),	// angVel
						true,
						ObstacleMaterialType.WObjectDamaging,
						Obstructs_Def,
                        Color.White,
                        BlendType.Alpha,


                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null,
                        BuffManager.S_MINSHIELD);


            // Mass is float.MaxValue and max speed is 0. The priority slot receives
            // DurabilityRating_Def, so priority is 10. There is no death burst, and the equipment
            // argument is an explicit empty array, which gives the same empty EquipIDs that null
            // would.
            WPBuoy = new WObjectData(
						"Waypoint",
						"wpBuoy",
                        null,
						100,									// scale
						float.MaxValue,		// mass
						1,		                // durability
						0,						//maxSpeed
						1,						//friction
						DurabilityRating_Def,
						0,
						Vector3.Zero,	// rotation
						new Vector3(0, 0.025f, 0),	// angVel
						false,
						ObstacleMaterialType.Trash,
						new ObstructType[0],
                        DrawUtil.TargetReticleGreen,
                        BlendType.Alpha,

                        null,
                        SBType.Shot,
                        null,

                        null,
                        SBType.Explosion,
                        DeathCue_Def,

						new Equipment[0],

                        BuffManager.State_Phase,
                        BuffManager.E_Invulnerability,
                        BuffManager.S_MINSHIELD);

            // Mass is 1/3f, about 0.333. Durability is DurabilityRating_Def * 1.25, which is 12.5.
            // Max speed is 10. No buffs are passed, so BuffIDs is empty.
            DvorakSign = new WObjectData(
						"Dvorak",													// description
						"dvorakSign",						                        // modelName
                        null,
						140,									                    // scale
						1/3f,													    // mass
						DurabilityRating_Def * 1.25f,                               // durability
						DurabilityRating_Def,										// maxSpeed
						Friction_Def,											    // friction
						Priority_Def,
						0,
						new Vector3(0.1f, 0, 0.1f),	                                // rotation
						new Vector3(0, 0.01f, 0),	                                // angVel
						true,
						ObstacleMaterialType.WObjectDamaging,
						Obstructs_Def,
                        Color.White,
                        BlendType.Alpha,


                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null);


            // The scale slot receives DurabilityRating_Def, so scale is 10. Mass is 999. It has no
            // model and one sprite layer, a null Obstructs, and a single buff, E_Invulnerability.
            Yelos  = new WObjectData(
						"Yelos",										// description
                        null,							                // modelName
                        new ASpriteData[] { new ASpriteData("skwellBaby", Color.White, 1, 1, BlendType.Alpha, MathHelper.Pi, -0.02f, 0, AnimationType.Loop, false, false) },
						DurabilityRating_Def,												    // scale
						999,											            // mass
						DurabilityRating_Def,	                                // durability
						MaxSpeed_Def,						                        //maxSpeed
						0,														    // friction
						0,
						0,
						Vector3.Zero,	                                        // rotation
						Vector3.Zero,                                           // angVel
						false,
						ObstacleMaterialType.SmoothElastic,
						null,
						Color.White,	                                        // tint
                        BlendType.Alpha,
                        
                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null,
						BuffManager.E_Invulnerability);

            // Matches Chemical Warhead in every argument except the display name, the "spool"
            // model and a durability of 999 instead of 1. Its scale is read from Crate in the same
            // way.
            Spool = new WObjectData(
						"Ethereal Spool",						            	// description
						"spool",							                    // modelName
                        null,
						Crate.Scale,				// scale
						2,											    		// mass
						999,					                // durability
						float.Epsilon,				                            //maxSpeed
						1,							                            //friction
						1,
						0,
						new Vector3(0, 0, 0),	// rotation
						new Vector3(0.035f, 0, 0),	            // angVel
						false,
						ObstacleMaterialType.SmoothElastic,
						null,
						new Color(120, 255, 120, 255),			                // tint
                        BlendType.Alpha,
						
                        null,
                        SBType.Shot,
                        null,

                        new BurstData[] { BurstDataManager.E_PowerUpDeath },
                        SBType.UI,
                        "reloadPowerUp",

						null,
						BuffManager.State_Phase,
                        BuffManager.E_Invulnerability,
                        BuffManager.S_MINSHIELD,
                        BuffManager.S_MINENERGY);

            // A new dictionary is built on every call, using FactionTypeEqualityComparer for its
            // keys. Each CreateDrillData call also appends to Data, so the drills take consecutive
            // IDs between Spool and Vault.
            DrillData = new Dictionary<FactionType, WObjectData>(FactionTypeEqualityComparer.Default);
            // The faction enum value is cast to byte to index FactionManager.Factions.
            // Dictionary.Add throws if PlayableFactions repeats a faction, and DataByName throws
            // if two factions produce the same drill name.
            foreach (FactionType faction in FactionManager.PlayableFactions)
                DrillData.Add(faction, CreateDrillData(FactionManager.Factions[(byte)faction]));

            // Starts rotated by PiOver2 (about 1.5708) on every axis and spins at 0.025 per axis.
            // Durability is 99990. Three death bursts play together with the cue "cometVanish",
            // and spawning plays one burst with the cue "mineDrop2".
            Vault  = new WObjectData(
                "Vault",										// description
                "vault",							            // modelName
                null,
                80,							                    // scale
                1,											    // mass
                99990,                                        // durability
                MaxSpeed_Def,				                    //maxSpeed
                0.01f,							                //friction
                Priority_Def,
                0,
                (Vector3.One * MathHelper.PiOver2),             // rotation
                new Vector3(0.025f, 0.025f, 0.025f),	        // angVel
                true,
                ObstacleMaterialType.WObject,
                new ObstructType[0],
                Color.Aquamarine, // tint
                BlendType.Alpha,
                
                new BurstData[] { BurstDataManager.E_DistortSphere },
                SBType.Shot,
                "mineDrop2",

                new BurstData[] { BurstDataManager.E_DistortSphere, BurstDataManager.E_Electrical, BurstDataManager.A_BlinkDestination },
                SBType.Explosion,
                "cometVanish",

                null,
                BuffManager.E_Invulnerability,
                BuffManager.State_TargetJamming,
                BuffManager.S_MINSHIELD);

            // Shares the Vault's spawn and death effects, cues and buffs. Its own values are the
            // Pulse material, scale 45, mass 0.75, friction 0.085 and Randomize false.
            Spike  = new WObjectData(
                "Spike Flail",										// description
                "spikeFlail",							            // modelName
                null,
                45,							                        // scale
                .75f,											    // mass
                99990,                                            // durability
                MaxSpeed_Def,				                        //maxSpeed
                .085f,							                    //friction
                Priority_Def,
                0,
                Vector3.Zero,             // rotation
                new Vector3(0.03f, 0.03f, 0.03f),	                // angVel
                false,
                ObstacleMaterialType.Pulse,
                new ObstructType[0],
                Color.Aquamarine, // tint
                BlendType.Alpha,
                
                new BurstData[] { BurstDataManager.E_DistortSphere },
                SBType.Shot,
                "mineDrop2",

                new BurstData[] { BurstDataManager.E_DistortSphere, BurstDataManager.E_Electrical, BurstDataManager.A_BlinkDestination },
                SBType.Explosion,
                "cometVanish",

                null,
                BuffManager.E_Invulnerability,
                BuffManager.State_TargetJamming,
                BuffManager.S_MINSHIELD);

            // Has no model, only one sprite layer, and the Rail material. Both the death burst and
            // the death cue are null. It stores MN_RocketOnARopeDeath as equipment and takes
            // E_EnvVulnerability100 where most others take protection.
            RocketOnRope   = new WObjectData(
						"Rocket-on-a-Rope",										// description
                        null,							// modelName
                        new ASpriteData[] { new ASpriteData("rocketOnARope", Color.White, 1, 1, BlendType.Alpha, 0, 0, 0, AnimationType.Loop, true, true) },
						40,												    // scale
						.25f,											            // mass
						5,	                        // durability
						MaxSpeed_Def,						                        //maxSpeed
						0,														    // friction
						Priority_Def,
						0,
						Vector3.Zero,	                                        // rotation
						Vector3.Zero,                                           // angVel
						false,
						ObstacleMaterialType.Rail,
						new ObstructType[0],
						Color.White,	                                        // tint
                        BlendType.Alpha,
						new BurstData[] { BurstDataManager.E_DistortSphere },
                        SBType.Shot,
                        "rocketOnARopeRelease",
                        
                        null,
                        SBType.Explosion,
                        null,

						new Equipment[] { EquipmentManager.MN_RocketOnARopeDeath },
						BuffManager.State_TargetJamming,
                        BuffManager.S_MINSHIELD,
                        BuffManager.E_EnvVulnerability100);

            // Carries both a model name and two sprite layers drawn with the Distortion blend.
            // Spin is 0.075 on X and Z. Its buffs are phase, target jamming, minimum shield and
            // invulnerability.
            EFlail   = new WObjectData(
						"Electric Flail",														// description
						"electricFlailRing",						                                                // modelName
                        new ASpriteData[] { new ASpriteData("ringAnim", new Color(255, 255, 255, 170), 2, 2, BlendType.Distortion, 0, 0, 0, AnimationType.Loop, false, false),
                                            new ASpriteData("attract", Color.White, 4, 4, BlendType.Distortion, 0, 0.05f, 0, AnimationType.Loop, false, false) },
						40,									// scale
						.5f, 											// mass
						99990,	// durability
						MaxSpeed_Def,						//maxSpeed
						.075f,											//friction
						Priority_Def,
						0,
						Vector3.Zero,	// rotation
						new Vector3(0.075f, 0, 0.075f),	// angVel
						false,
						ObstacleMaterialType.Pulse,
						new ObstructType[0],
						Color.White,	// tint
                        BlendType.Alpha,

                        new BurstData[] { BurstDataManager.E_DistortSphere },
                        SBType.Shot,
                        "mineDrop2",

                        new BurstData[] { BurstDataManager.E_DistortSphere, BurstDataManager.E_Electrical, BurstDataManager.A_BlinkDestination },
                        SBType.Explosion,
                        "cometVanish",

						null,
						BuffManager.State_Phase,
                        BuffManager.State_TargetJamming,
                        BuffManager.S_MINSHIELD,
						BuffManager.E_Invulnerability);

            // Scale 24, mass 1.25 and durability 50. Rotation and spin are zero, and Randomize is
            // false.
            Coffin  = new WObjectData(
						"Coffin",
						"coffin1",
                        null,
                        24,
						1.25f,
						50,
						MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
						5,
						Vector3.Zero,
						Vector3.Zero,
						false,
						ObstacleMaterialType.WObjectDamaging,
						Obstructs_Def,
						Color.White,
                        BlendType.Alpha,
                        
                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null,
						BuffManager.E_EnvProtection50,
                        BuffManager.S_MINSHIELD);
            // Shares the HullManager.CoffinNames array by reference instead of copying it,
            // replacing the single "coffin1" entry set by the constructor.
            Coffin.ModelNames = HullManager.CoffinNames;
            Coffin.RotateToFace = true;

            // Mass is 2.5, twice the coffin's, and rank is 2. A fourth buff, F_Hard, follows the
            // protection and shield buffs.
            Tomb  = new WObjectData(
						"Tomb Stone",
						"tomb1",
                        null,
                        30,
						2.5f,
						50,
						MaxSpeed_Def,
                        Friction_Def,
                        Priority_Def,
						2,
						Vector3.Zero,
						Vector3.Zero,
						false,
						ObstacleMaterialType.WObjectDamaging,
						Obstructs_Def,
						Color.White,
                        BlendType.Alpha,
                        
                        null,
                        SBType.Shot,
                        null,

                        BurstDataManager.DB_Trash,
                        SBType.Explosion,
                        DeathCue_Def,

						null,
						BuffManager.E_EnvProtection50,
                        BuffManager.S_MINSHIELD,
                        BuffManager.F_Hard);
            // Like the coffin, it takes the HullManager array by reference in place of the single
            // "tomb1" entry.
            Tomb.ModelNames = HullManager.TombStoneNames;
            Tomb.RotateToFace = true;
		}

        /// <summary>
        /// Builds one drill template from a faction's type and bright tint. Each call registers a
        /// new entry in Data and DataByName as a side effect of the constructor.
        /// </summary>
        private static WObjectData CreateDrillData(Faction faction)
        {
            // The display name joins the faction type's string form with " Drill", so a faction
            // whose type prints as "X" yields "X Drill". Durability is 12.5, max speed is 10
            // (DurabilityRating_Def), friction is 0.1 and spin is 0.2 about X. No buffs are
            // passed.
            return new WObjectData(
                faction.Type + " Drill",												// description
                "drill",															// modelName
                null,
                60,																	// scale
                1.5f,																// mass
                12.5f,																// durability
                DurabilityRating_Def,												// maxSpeed
                0.1f,											                     // friction
                Priority_Def,
                0,
                Vector3.Zero,	                                                    // rotation
                new Vector3(0.2f, 0, 0),	                                        // angVel
                false,
                ObstacleMaterialType.SmoothElastic,
                new ObstructType[] { ObstructType.Pathfinding },
                faction.BrightTint,					                    // tint
                BlendType.Alpha,

                new BurstData[] { BurstDataManager.E_DistortSphere },
                SBType.Shot,
                "mineDrop2",

                BurstDataManager.DB_Trash,
                SBType.Explosion,
                DeathCue_Def,


                null);
        }

        /// <summary>
        /// All of these stay null until Initialize assigns them, so reading one before Initialize
        /// has run gives null.
        /// </summary>
        public static WObjectData   SkwellCrate,
                                    CompactedTrash,
                                    SpaceTumbler,
                                    Crate,
                                    ExplosiveBarrel,
                                    MobaCrate,
                                    BigAsteroid,
                                    MediumAsteroid,
                                    SmallAsteroid,
                                    Comet,
                                    R_PositiveParticle,
                                    R_NegativeParticle,
                                    R_NeutralParticle,
                                    R_BreakOutPuck,
                                    R_AsteroidChaser,
                                    R_AsteroidNova,
                                    R_LightSwitch,
                                    R_SurgeParticle,
                                    ChemicalWarhead,
                                    SaturnWheelSign,
                                    WPBuoy,
                                    LaserPod,
                                    DvorakSign,
                                    Yelos,
                                    Spool;
        /// <summary>
        /// Null until Initialize builds it. After that it holds one drill template per playable
        /// faction.
        /// </summary>
        public static Dictionary<FactionType, WObjectData> DrillData;
		/// <summary>
		/// Assigned late in Initialize, after the drills, so these templates have the highest IDs
		/// in the catalogue.
		/// </summary>
		public static WObjectData	
									Vault,
                                    Spike,
									RocketOnRope,
									EFlail,
                                    Coffin,
                                    Tomb;

        // Rostrum Particles
		private static readonly BurstData[]
									RParticleSpawnBurst     = { BurstDataManager.E_CircleOfCircles, BurstDataManager.E_DistortImplodeRing },
									RParticleDeathBurst     = BurstDataManager.E_RostrumParticleDeath;
        /// <summary>
        /// These are mutable statics, read when Initialize builds the particle templates. Changing
        /// one before that call alters every particle that uses it, and changing it afterwards
        /// alters none, because the values have already been copied into the templates.
        /// </summary>
        private static float RParticleDurability = 1f,
                            RParticleFriction = 0,
                            RParticlePriority = 0;
		/// <summary>
		/// Read by every particle template in Initialize, from the positive particle through the
		/// surge particle, including the light switch.
		/// </summary>
		private static ObstacleMaterialType
									RParticleMaterial		= ObstacleMaterialType.EMParticle;
        
        /// <summary>
        /// Used as both the spawn and the death sound-burst type for every particle template.
        /// </summary>
        private static SBType   RParticleSpawnSB    = SBType.Rostrum,
                                RParticleDeathSB    = SBType.Rostrum;

        /// <summary>
        /// Every particle template, the light switch included, takes this as its death cue.
        /// </summary>
        private static string RParticleDeathCue = "burst";

		/// <summary>
		/// Static field initializers run in textual order when the type is initialized, which
		/// happens before Initialize's body can execute, so this array is ready in time. One
		/// instance is shared by reference by seven particle templates, so editing a layer changes
		/// all of them.
		/// </summary>
		private static readonly ASpriteData[] RParticleSpriteData = new ASpriteData[]
			{
				new ASpriteData("subrostrumParticleAnim", Color.White, 1f, 1f, BlendType.Alpha, 0, 0.075f, 0, AnimationType.Loop, false, false),
				new ASpriteData("overload", Color.White, MathUtil.SqrtTwo, MathUtil.SqrtTwo, BlendType.Additive, 0, 0.05f, 0, AnimationType.Pendulum, false, false),
				new ASpriteData("overload", Color.White, 1, 1, BlendType.Additive, 0, -0.05f, 0, AnimationType.Pendulum, false, false),
				new ASpriteData("alienFire", Color.White, MathUtil.SqrtTwo, MathUtil.SqrtTwo, BlendType.Additive, 0, -.0125f, 0, AnimationType.Pendulum, false, false),
				new ASpriteData("bubble", Color.White, MathUtil.SqrtTwo, MathUtil.SqrtTwo, BlendType.Additive, 0, -.025f, 0, AnimationType.Pendulum, false, false),
				new ASpriteData("lensStreakDiag", Color.White, 4, 4, BlendType.Additive, 0, 0, 0, AnimationType.Loop, false, false)
			};
    }
}
