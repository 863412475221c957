/*
 * Holds a shared registry of burst particle effect definitions as public static fields, each
 * either a single BurstData, an array of BurstData, or a BurstPackage, grouped into regions by
 * effect. No field has an initializer, so every field starts as null and stays null until
 * something assigns it, and a read before that yields null. The fields are static and writable, so
 * any code can replace a definition and every later reader sees the new one. The class is declared
 * partial, so its members can be spread over more than one declaration.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters
{
    public static partial class BurstDataManager
    {
        /// <summary>
        /// Single-definition fields like this are plain references: assigning a new BurstData here
        /// replaces it for every reader, and nothing in this declaration guards against reading it
        /// while it is still null.
        /// </summary>
        public static BurstData A_BlinkSource;
        public static BurstData A_BlinkDestination;
        public static BurstData A_ShieldBoost;
        public static BurstData A_Restock;
        /// <summary>
        /// Array fields hold several BurstData for one effect; readers must check that the array
        /// was assigned and keep indexes below its Length, since an unassigned field is null rather
        /// than an empty array.
        /// </summary>
        public static BurstData[] A_SageBreak;
        public static BurstData[] A_Shroud;

        public static BurstData E_Fire;
        public static BurstData E_Sparks;
        public static BurstData E_Barrier;
        public static BurstData E_SparkRain;
        public static BurstData E_Rocks;
        public static BurstData E_DarkSmoke;

        #region RostrumParticle effects

        /// <summary>
        /// Effect occuring when a rostrum particle is destroyed.
        /// </summary>
        public static BurstData[] E_RostrumParticleDeath;
        /// <summary>
        /// Effect occuring when a Rostrum Particle collides with anything but a player or debris.
        /// </summary>
        public static BurstData E_RostrumParticleCollision;
        #endregion

        #region ChronosChaser effects
        /// <summary>
        /// The regions only organize the source and have no effect on how these fields are stored
        /// or accessed.
        /// </summary>
        public static BurstData E_CircleOfCircles;
        public static BurstData E_LaserHit;
        public static BurstData E_PlasmaHit;
        public static BurstData[] E_Repulse;
        public static BurstData E_Electrical;
        public static BurstData[] E_SolarFlare;
        public static BurstData E_TimeRepulse;
        public static BurstData E_SmokeBomb;
        public static BurstData E_DistortSphere;
        public static BurstData E_PowerUpDeath;
        public static BurstData E_StealthFieldRing;
        public static BurstData E_DistortImplodeRing;
        public static BurstData E_SparkImplode;
        public static BurstData[] E_HeatWave;
        public static BurstData[] E_HeatWaveNoTint;
        public static BurstData[] E_Luminade;
        public static BurstData[] E_SpiralShot;
        public static BurstData[] E_EnergeticBurst;
        public static BurstData[] E_GenericDebrisDeathRings;
        public static BurstData E_Combust;
        public static BurstData[] E_Bio;
        public static BurstData E_Binary;
        public static BurstData E_Fractional;
        public static BurstData E_CircleOutline;
        public static BurstData E_CircleOutlinePerm;
        public static BurstData[] E_PulseBurst;
        public static BurstData[] E_Scrapnel;
        public static BurstData E_GarbageSpread;
        public static BurstData E_RockSpread;
        #endregion

        #region Debris Death Bursts
        /// <summary>
        /// Every field in this region is an array, so each debris kind maps to a set of BurstData
        /// rather than to a single one.
        /// </summary>
        public static BurstData[] DB_Arsenal;
        public static BurstData[] DB_Superiority;
        public static BurstData[] DB_Caster;
        public static BurstData[] DB_Grappler;
        public static BurstData[] DB_Spook;
        public static BurstData[] DB_Trash;
        public static BurstData[] DB_Asteroid;
        public static BurstData[] DB_Turret;
        #endregion

        #region Line effects
        public static BurstData L_RostrumRectCollision;
        public static BurstData L_RostrumRectCollisionCylinder;
        public static BurstData L_RostrumRectCollisionDistort;
        public static BurstData L_RostrumKillLaser;
        public static BurstData[] L_ShipSpawn;
        public static BurstData L_Electrical;
        public static BurstData L_HeatHaze;
        public static BurstData L_Thruster;
        #endregion

        #region Cone effects
        /// <summary>
        /// Each field in this region except C_Sparks is an array, so only C_Sparks can be read
        /// without indexing.
        /// </summary>
        public static BurstData[] C_RepulseCone;
        public static BurstData[] C_DisruptorCone;
        public static BurstData[] C_BackFire;
        public static BurstData[] C_AllStop;
        public static BurstData C_Sparks;
        #endregion

        #region Combo Bursts
        /// <summary>
        /// These fields are typed BurstPackage rather than BurstData, so they cannot be assigned
        /// to, or swapped with, the BurstData fields above.
        /// </summary>
        public static BurstPackage BP_CarrierDeath;
        public static BurstPackage BP_BaseDeath;
        public static BurstPackage BP_OutpostDeath;
        #endregion

        #region SmallBursts
        /// <summary>
        /// Like the debris death bursts, each field in this region is an array that stays null
        /// until it is assigned.
        /// </summary>
        public static BurstData[] SB_CarrierDeath;
        public static BurstData[] SB_LargeBaseDeath;
        public static BurstData[] SB_AsteroidDeath;
        public static BurstData[] SB_BuildingDeath;
        public static BurstData[] SB_EscapeCapsules;
        #endregion
    }
}
