/*
 * Loads carrier, base, utility, race-track and trench hull assets through the active gameplay
 * screen's content manager, and writes their lighting and gameplay values into the static
 * HullManager fields. Each public LoadAndInit method returns early when its main field is set and
 * Hulls already contains it. Otherwise it loads the main hull, sets its values, and then calls the
 * loaders for the hulls attached to it, such as shields, turrets and base utilities, which carry
 * their own guards. Base loaders also give their hull to the matching EntityManager entry.
 * Race-track pieces go into lists weighted by how close each piece's difficulty is to the race's,
 * while trench pieces fill lists by type.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.GameStateManagement;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public static partial class HullManager
    {
        /// <summary>
        /// Copies the current unlock state of the Hulls collection into UnlockBackup.
        /// </summary>
        public static void CreateUnlockBackup()
        {
            // Each backup entry is built with new Unlockable(i), so UnlockBackup holds new objects
            // rather than the items of Hulls themselves.
            UnlockBackup = CollectionUtil.Clone(Hulls, (i => new Unlockable(i)));
        }

        /// <summary>
        /// Loads the sleek carrier body, then its shield and the sleek turret; the carrier fields
        /// are written before the attached loaders run.
        /// </summary>
        public static void LoadAndInitCIRCarrier()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            // The early return needs both conditions. A hull that was loaded but is not in Hulls
            // is loaded again and all of its values are written once more.
            if (Carrier_Sleek != null && Hulls.Contains(Carrier_Sleek))
                return;

            // The specular color and power written here are shared by every carrier and base in
            // this file; track pieces use a bluer color instead.
            Carrier_Sleek = screen.Content.Load <Hull>("Models\\Hulls\\Carriers\\sleekCarrier");
            Carrier_Sleek.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Carrier_Sleek.Model.SpecularPower = 12f;

            // CarrierScale, CarrierMass and CarrierManuever are the same constants the heavy
            // carrier uses, and the gunboat derives its values from them.
            Carrier_Sleek.Archetype = Archetype.SuperEntity;
            Carrier_Sleek.Rank = 5;
            Carrier_Sleek.Name = "Sleek Carrier";
            Carrier_Sleek.Integrity = float.MaxValue;
            Carrier_Sleek.DefaultScale = CarrierScale;
            Carrier_Sleek.Mass = CarrierMass;
            Carrier_Sleek.Maneuverability = CarrierManuever;
            // MaxXRotation of 0 and a slow angular ease speed of 0.0125 are the same for both
            // large carriers.
            Carrier_Sleek.MaxXRotation = 0f;
            Carrier_Sleek.AngularVelocityRatioEaseSpeed = 0.0125f;

            ////attached Hulls
            LoadCIRCarrierShield();

            // The screen already fetched is passed on here, while the shield loader reads
            // ActiveGameplayScreen itself.
            LoadSleekTurret(screen);
        }
        /// <summary>
        /// Has its own guard, so the sleek carrier, the gunboat and the outpost can all call it,
        /// and only the first call that finds it missing from Hulls loads it.
        /// </summary>
        private static void LoadCIRCarrierShield()
        {
            if (Carrier_SleekShield != null && Hulls.Contains(Carrier_SleekShield))
                return;

            var screen = GameScreenManager.ActiveGameplayScreen;
            Carrier_SleekShield = screen.Content.Load <Hull>("Models\\Hulls\\Carriers\\sleekShield");
            Carrier_SleekShield.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Carrier_SleekShield.Model.SpecularPower = 12f;
            // Built as a Turret archetype with finite integrity of 500, unlike the carrier body,
            // whose integrity is float.MaxValue.
            Carrier_SleekShield.Archetype = Archetype.Turret;
            Carrier_SleekShield.Rank = 5;
            Carrier_SleekShield.Name = "Sleek Carrier Shield";
            Carrier_SleekShield.Integrity = 500f;
            Carrier_SleekShield.DefaultScale = 145f;
            Carrier_SleekShield.Mass = 125f;
            Carrier_SleekShield.Maneuverability = 0.0225f;
            Carrier_SleekShield.MaxXRotation = 0f;
            Carrier_SleekShield.AngularVelocityRatioEaseSpeed = 0.0125f;

            // Locked is the rotation type used for the shield, hub, repulsor and most utilities in
            // this file; only the gravector and the laser relay use ConstantSpeed.
            Carrier_SleekShield.AttachedRotType = AttachedRotationType.Locked;
        }

        /// <summary>
        /// Does the same steps as the sleek carrier loader with the heavy assets, and ends with the
        /// heavy turret instead of the sleek one.
        /// </summary>
        public static void LoadAndInitRunnerCarrier()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            if (Carrier_Heavy != null && Hulls.Contains(Carrier_Heavy))
                return;

            Carrier_Heavy = screen.Content.Load <Hull>("Models\\Hulls\\Carriers\\heavyCarrier");
            Carrier_Heavy.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Carrier_Heavy.Model.SpecularPower = 12f;
            Carrier_Heavy.Archetype = Archetype.SuperEntity;
            Carrier_Heavy.Rank = 5;
            Carrier_Heavy.Name = "Heavy Carrier";
            Carrier_Heavy.Integrity = float.MaxValue;
            Carrier_Heavy.DefaultScale = CarrierScale;
            Carrier_Heavy.Mass = CarrierMass;
            Carrier_Heavy.Maneuverability = CarrierManuever;
            Carrier_Heavy.MaxXRotation = 0f;
            Carrier_Heavy.AngularVelocityRatioEaseSpeed = 0.0125f;

            ////attached Hulls
            LoadRunnerCarrierShield();

            // The heavy turret loader is also called by the large base, tri base and outpost
            // loaders.
            LoadHeavyTurret(screen);
        }
        /// <summary>
        /// Has its own guard, like the sleek shield, so the gunboat and the outpost can call it as
        /// well; its values match the sleek shield's.
        /// </summary>
        private static void LoadRunnerCarrierShield()
        {
            if (Carrier_HeavyShield != null && Hulls.Contains(Carrier_HeavyShield))
                return;

            var screen = GameScreenManager.ActiveGameplayScreen;
            Carrier_HeavyShield = screen.Content.Load <Hull>("Models\\Hulls\\Carriers\\heavyShield");
            Carrier_HeavyShield.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Carrier_HeavyShield.Model.SpecularPower = 12f;
            Carrier_HeavyShield.Archetype = Archetype.Turret;
            Carrier_HeavyShield.Rank = 5;
            Carrier_HeavyShield.Name = "Heavy Carrier Shield";
            Carrier_HeavyShield.Integrity = 500f;
            Carrier_HeavyShield.DefaultScale = 145f;
            Carrier_HeavyShield.Mass = 125f;
            Carrier_HeavyShield.Maneuverability = 0.0225f;
            Carrier_HeavyShield.MaxXRotation = 0f;
            Carrier_HeavyShield.AngularVelocityRatioEaseSpeed = 0.0125f;

            Carrier_HeavyShield.AttachedRotType = AttachedRotationType.Locked;
        }

        /// <summary>
        /// The scow uses the carrier pattern, but with its own scale constant, a fixed mass and a
        /// single attached turret.
        /// </summary>
        public static void LoadAndInitScow()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            if (Carrier_Scow != null && Hulls.Contains(Carrier_Scow))
                return;

            Carrier_Scow = screen.Content.Load <Hull>("Models\\Hulls\\TrashHog\\trashHog");
            Carrier_Scow.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Carrier_Scow.Model.SpecularPower = 12f;
            Carrier_Scow.Archetype = Archetype.SuperEntity;
            Carrier_Scow.Rank = 5;
            Carrier_Scow.Name = "Trash Scow";
            Carrier_Scow.Integrity = float.MaxValue;
            // Mass 800 and an ease speed of 0.025, twice the carriers' 0.0125, are literal values
            // here, not the shared carrier constants.
            Carrier_Scow.DefaultScale = ScowScale;
            Carrier_Scow.Mass = 800f;
            Carrier_Scow.Maneuverability = 0.05f;
            Carrier_Scow.MaxXRotation = 0f;
            Carrier_Scow.AngularVelocityRatioEaseSpeed = 0.025f;
            // These multiply the values the loaded asset already holds, rather than setting them:
            // afterburner scale and velocity by 3, engine scale and velocity by 2.
            Carrier_Scow.AfterburnerParticleScaleMod *= 3f;
            Carrier_Scow.AfterburnerParticleVelocityMod *= 3f;
            Carrier_Scow.EngineParticleScaleMod      *= 2f;
            Carrier_Scow.EngineParticleVelocityMod   *= 2f;

            ////attached Hulls
            LoadHogTurret(screen);
        }

        /// <summary>
        /// The gunboat has no turret loader of its own; its attached set is the base utilities plus
        /// both carrier shields.
        /// </summary>
        public static void LoadAndInitGunBoat()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            if (Carrier_Gunboat != null && Hulls.Contains(Carrier_Gunboat))
                return;

            Carrier_Gunboat = screen.Content.Load <Hull>("Models\\Hulls\\Carriers\\gunBoat");
            Carrier_Gunboat.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Carrier_Gunboat.Model.SpecularPower = 12f;
            Carrier_Gunboat.Archetype = Archetype.SuperEntity;
            Carrier_Gunboat.Rank = 5;
            Carrier_Gunboat.Name = "Gunboat";
            Carrier_Gunboat.Integrity = float.MaxValue;
            // Derived from the carrier constants: 0.85 of the scale, half the mass and 1.333 times
            // the maneuverability, with a faster ease speed of 0.04.
            Carrier_Gunboat.DefaultScale = CarrierScale * 0.85f;
            Carrier_Gunboat.Mass = CarrierMass * 0.5f;
            Carrier_Gunboat.Maneuverability = CarrierManuever * 1.333f;
            Carrier_Gunboat.MaxXRotation = 0f;
            Carrier_Gunboat.AngularVelocityRatioEaseSpeed = 0.04f;

            // Each of these three calls has its own guard, so they only load what is still missing
            // from Hulls.
            LoadAndInitBaseUtilities();
            LoadCIRCarrierShield();
            LoadRunnerCarrierShield();
        }

        /// <summary>
        /// Loads the spire body together with its hub, repulsor and shield parts, then the
        /// utilities and both turret types.
        /// </summary>
        public static void LoadAndInitLargeBase()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            // Only Base_Large is checked, so when it is already in Hulls the hub, repulsor and
            // shield loads below are skipped as well.
            if (Base_Large != null && Hulls.Contains(Base_Large))
                return;

            Base_Large = screen.Content.Load <Hull>("Models\\Hulls\\Bases\\largeBase");
            Base_Large.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Base_Large.Model.SpecularPower = 12f;

            Base_Large.Archetype = Archetype.SuperEntity;
            Base_Large.Rank = 5;
            Base_Large.Name = "Spire";
            Base_Large.Integrity = float.MaxValue;
            Base_Large.DefaultScale = 1500.0f;
            Base_Large.Mass = 125f;
            Base_Large.Maneuverability = 0.0f;
            Base_Large.MaxXRotation = 0f;
            Base_Large.AngularVelocityRatioEaseSpeed = 0.0125f;
            // The entity entry receives the body before any attached part is loaded.
            EntityManager.SE_LargeBase.Hull = Base_Large;

            // The hub is a finite Turret part (integrity 3000), Locked to its parent, unlike the
            // body with float.MaxValue integrity.
            Base_LargeHub = screen.Content.Load <Hull>("Models\\Hulls\\Bases\\largeBaseHub");
            Base_LargeHub.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Base_LargeHub.Model.SpecularPower = 12f;

            Base_LargeHub.Archetype = Archetype.Turret;
            Base_LargeHub.Rank = 5;
            Base_LargeHub.Name = "Core";
            Base_LargeHub.Integrity = 3000.0f;
            Base_LargeHub.DefaultScale = 72.5f;
            Base_LargeHub.Mass = 125f;
            Base_LargeHub.Maneuverability = 0.0125f;
            Base_LargeHub.MaxXRotation = 0f;
            // The hub is given the spire's color and emissive maps, so the hub asset's own maps
            // are not the ones set on it.
            Base_LargeHub.Model.ColorMaps = Base_Large.Model.ColorMaps;
            Base_LargeHub.Model.EmissiveMaps = Base_Large.Model.EmissiveMaps;
            Base_LargeHub.AttachedRotType = AttachedRotationType.Locked;

            // The tri base loader loads this same asset and writes the same values, so the values
            // here and there must be changed together.
            Base_LargeRepulsor = screen.Content.Load <Hull>("Models\\Hulls\\Bases\\largeBaseRepulsor");
            Base_LargeRepulsor.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Base_LargeRepulsor.Model.SpecularPower = 12f;

            Base_LargeRepulsor.Archetype = Archetype.Turret;
            Base_LargeRepulsor.Rank = 5;
            Base_LargeRepulsor.Name = "Repulsor";
            Base_LargeRepulsor.Integrity = 500f;
            Base_LargeRepulsor.DefaultScale = 85f;
            Base_LargeRepulsor.Mass = 125f;
            Base_LargeRepulsor.Maneuverability = 0.0125f;
            Base_LargeRepulsor.MaxXRotation = 0f;

            Base_LargeRepulsor.AttachedRotType = AttachedRotationType.Locked;

            // The shared shield generator is written with the same values as in the tri base
            // loader, so any change must go in both places.
            Base_LargeShield = screen.Content.Load <Hull>("Models\\Hulls\\Bases\\largeBaseShield");
            Base_LargeShield.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Base_LargeShield.Model.SpecularPower = 12f;

            Base_LargeShield.Archetype = Archetype.Turret;
            Base_LargeShield.Rank = 5;
            Base_LargeShield.Name = "Shield Generator";
            Base_LargeShield.Integrity = 750f;
            Base_LargeShield.DefaultScale = 52f;
            Base_LargeShield.Mass = 125f;
            Base_LargeShield.Maneuverability = 0.0125f;
            Base_LargeShield.MaxXRotation = 0f;

            Base_LargeShield.AttachedRotType = AttachedRotationType.Locked;

            ////attached Hulls
            LoadAndInitBaseUtilities();

            // Bases attach both turret types, while each carrier attaches only its own.
            LoadHeavyTurret(screen);
            LoadSleekTurret(screen);
        }

        /// <summary>
        /// Util Hulls are Hull abilities
        /// </summary>
        public static void LoadAndInitBaseUtilities()
        {
            // All seven utility hulls are loaded as one group behind a single guard.
            var screen = GameScreenManager.ActiveGameplayScreen;

            // Only the drone bay is checked, so once it is in Hulls none of the other utilities
            // are loaded or written here.
            if (Util_DroneBay != null && Hulls.Contains(Util_DroneBay))
                return;

            Util_DroneBay = screen.Content.Load <Hull>("Models\\Hulls\\Utility\\droneBay");
            Util_DroneBay.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Util_DroneBay.Model.SpecularPower = 12f;
            Util_DroneBay.Archetype = Archetype.Turret;
            Util_DroneBay.Rank = 5;
            Util_DroneBay.Name = "Drone Bay";
            Util_DroneBay.Integrity = 500f;
            Util_DroneBay.DefaultScale = 70f;
            Util_DroneBay.Mass = 60f;
            Util_DroneBay.Maneuverability = 0.0125f;
            Util_DroneBay.MaxXRotation = 0f;
            Util_DroneBay.AttachedRotType = AttachedRotationType.Locked;

            // The gravector and the laser relay use ConstantSpeed rotation, and their
            // maneuverability values (1 and 5) are far above the 0.0125 to 0.75 of the other
            // utilities.
            Util_Gravector = screen.Content.Load <Hull>("Models\\Hulls\\Utility\\gravector");
            Util_Gravector.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Util_Gravector.Model.SpecularPower = 12f;
            Util_Gravector.Archetype = Archetype.Turret;
            Util_Gravector.Rank = 5;
            Util_Gravector.Name = "Gravector";
            Util_Gravector.Integrity = 500f;
            Util_Gravector.DefaultScale = 90f;
            Util_Gravector.Mass = 60f;
            Util_Gravector.Maneuverability = 1f;
            Util_Gravector.MaxXRotation = 0f;
            Util_Gravector.AttachedRotType = AttachedRotationType.ConstantSpeed;

            Util_LaserDefenseRelay = screen.Content.Load <Hull>(
                                                              	"Models\\Hulls\\Utility\\laserDefenseRelay");
            Util_LaserDefenseRelay.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Util_LaserDefenseRelay.Model.SpecularPower = 12f;

            Util_LaserDefenseRelay.Archetype = Archetype.Turret;
            Util_LaserDefenseRelay.Rank = 5;
            Util_LaserDefenseRelay.Name = "Laser Defense Relay";
            Util_LaserDefenseRelay.Integrity = 500f;
            Util_LaserDefenseRelay.DefaultScale = 100f;
            Util_LaserDefenseRelay.Mass = 60f;
            Util_LaserDefenseRelay.Maneuverability = 5f;
            Util_LaserDefenseRelay.MaxXRotation = 0f;
            Util_LaserDefenseRelay.AttachedRotType = AttachedRotationType.ConstantSpeed;

            // No AttachedRotType is written for the mega turret, so it keeps whatever value the
            // loaded Hull already holds.
            Util_MegaTurret = screen.Content.Load <Hull>("Models\\Hulls\\Utility\\megaTurret");
            Util_MegaTurret.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Util_MegaTurret.Model.SpecularPower = 12f;
            Util_MegaTurret.Archetype = Archetype.Turret;
            Util_MegaTurret.Rank = 5;
            Util_MegaTurret.Name = "Mega Turret";
            Util_MegaTurret.Integrity = 500f;
            Util_MegaTurret.DefaultScale = 85f;
            Util_MegaTurret.Mass = 60f;
            Util_MegaTurret.Maneuverability = 0.5f;
            Util_MegaTurret.MaxXRotation = 0f;

            Util_PlexCapacitor = screen.Content.Load <Hull>("Models\\Hulls\\Utility\\plexCapacitor");
            Util_PlexCapacitor.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Util_PlexCapacitor.Model.SpecularPower = 12f;
            Util_PlexCapacitor.Archetype = Archetype.Turret;
            Util_PlexCapacitor.Rank = 5;
            Util_PlexCapacitor.Name = "Plex Capacitor";
            Util_PlexCapacitor.Integrity = 500f;
            // The integer 55 converts implicitly to the float DefaultScale.
            Util_PlexCapacitor.DefaultScale = 55;
            Util_PlexCapacitor.Mass = 60f;
            Util_PlexCapacitor.Maneuverability = 0.5f;
            Util_PlexCapacitor.MaxXRotation = 0f;
            Util_PlexCapacitor.AttachedRotType = AttachedRotationType.Locked;

            Util_PowerPlant = screen.Content.Load <Hull>("Models\\Hulls\\Utility\\powerPlant");
            Util_PowerPlant.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Util_PowerPlant.Model.SpecularPower = 12f;
            Util_PowerPlant.Archetype = Archetype.Turret;
            Util_PowerPlant.Rank = 5;
            Util_PowerPlant.Name = "Power Plant";
            Util_PowerPlant.Integrity = 500f;
            Util_PowerPlant.DefaultScale = 65f;
            Util_PowerPlant.Mass = 60f;
            Util_PowerPlant.Maneuverability = 0.5f;
            Util_PowerPlant.MaxXRotation = 0f;
            Util_PowerPlant.AttachedRotType = AttachedRotationType.Locked;

            // Like the mega turret, the scanner gets no AttachedRotType here.
            Util_Scanner = screen.Content.Load <Hull>("Models\\Hulls\\Utility\\scanner");
            Util_Scanner.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Util_Scanner.Model.SpecularPower = 12f;
            Util_Scanner.Archetype = Archetype.Turret;
            Util_Scanner.Rank = 5;
            Util_Scanner.Name = "Scanner";
            Util_Scanner.Integrity = 500f;
            Util_Scanner.DefaultScale = 95f;
            Util_Scanner.Mass = 60f;
            Util_Scanner.Maneuverability = 0.75f;
            Util_Scanner.MaxXRotation = 0f;
        }

        /// <summary>
        /// Follows the large base pattern with a 900 scale body and its own hub, but reuses the
        /// large base's repulsor and shield assets.
        /// </summary>
        public static void LoadAndInitTriBase()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            if (Base_Tri != null && Hulls.Contains(Base_Tri))
                return;

            Base_Tri = screen.Content.Load <Hull>("Models\\Hulls\\Bases\\triBase");
            Base_Tri.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Base_Tri.Model.SpecularPower = 12f;

            Base_Tri.Archetype = Archetype.SuperEntity;
            Base_Tri.Rank = 5;
            Base_Tri.Name = "Tri Base";
            Base_Tri.Integrity = float.MaxValue;
            Base_Tri.DefaultScale = 900.0f;
            Base_Tri.Mass = 125f;
            Base_Tri.Maneuverability = 0.0f;
            Base_Tri.MaxXRotation = 0f;
            Base_Tri.AngularVelocityRatioEaseSpeed = 0.0125f;
            // The tri base entity entry receives its body here, before the hub and the shared
            // parts load.
            EntityManager.SE_TriBase.Hull = Base_Tri;

            // The hub takes the tri base's maps in the same way the large hub takes the spire's.
            Base_TriHub = screen.Content.Load <Hull>("Models\\Hulls\\Bases\\triBaseHub");
            Base_TriHub.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Base_TriHub.Model.SpecularPower = 12f;

            Base_TriHub.Archetype = Archetype.Turret;
            Base_TriHub.Rank = 5;
            Base_TriHub.Name = "Tri Base Hub";
            Base_TriHub.Integrity = 3000.0f;
            Base_TriHub.DefaultScale = 170;
            Base_TriHub.Mass = 125f;
            Base_TriHub.Maneuverability = 0.0125f;
            Base_TriHub.MaxXRotation = 0f;
            Base_TriHub.Model.ColorMaps = Base_Tri.Model.ColorMaps;
            Base_TriHub.Model.EmissiveMaps = Base_Tri.Model.EmissiveMaps;
            Base_TriHub.AttachedRotType = AttachedRotationType.Locked;

            // ContentManager.Load returns its cached object for an asset name it has already
            // loaded. So this is the same Hull the large base uses, and the values written here
            // match the large base's so that either load order leaves it the same.
            Base_LargeRepulsor = screen.Content.Load <Hull>("Models\\Hulls\\Bases\\largeBaseRepulsor");
            Base_LargeRepulsor.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Base_LargeRepulsor.Model.SpecularPower = 12f;
            Base_LargeRepulsor.Archetype = Archetype.Turret;
            Base_LargeRepulsor.Rank = 5;
            Base_LargeRepulsor.Name = "Repulsor";
            Base_LargeRepulsor.Integrity = 500f;
            Base_LargeRepulsor.DefaultScale = 85f;
            Base_LargeRepulsor.Mass = 125f;
            Base_LargeRepulsor.Maneuverability = 0.0125f;
            Base_LargeRepulsor.MaxXRotation = 0f;

            Base_LargeRepulsor.AttachedRotType = AttachedRotationType.Locked;

            // This is the same cached object as the large base's shield, so its values match
            // those the large base sets.
            Base_LargeShield = screen.Content.Load <Hull>("Models\\Hulls\\Bases\\largeBaseShield");
            Base_LargeShield.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Base_LargeShield.Model.SpecularPower = 12f;
            Base_LargeShield.Archetype = Archetype.Turret;
            Base_LargeShield.Rank = 5;
            Base_LargeShield.Name = "Shield Generator";
            Base_LargeShield.Integrity = 750f;
            Base_LargeShield.DefaultScale = 52f;
            Base_LargeShield.Mass = 125f;
            Base_LargeShield.Maneuverability = 0.0125f;
            Base_LargeShield.MaxXRotation = 0f;

            Base_LargeShield.AttachedRotType = AttachedRotationType.Locked;

            //attached Hulls
            LoadAndInitBaseUtilities();

            // Both turret loaders run after the utilities, in the same order the large base uses.
            LoadHeavyTurret(screen);
            LoadSleekTurret(screen);
        }

        /// <summary>
        /// The outpost body loads with both carrier shields, both turrets and the utilities.
        /// </summary>
        public static void LoadAndInitOutpost()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            if (Base_Outpost != null && Hulls.Contains(Base_Outpost))
                return;

            Base_Outpost = screen.Content.Load <Hull>("Models\\Hulls\\Bases\\outpost");
            Base_Outpost.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
            Base_Outpost.Model.SpecularPower = 12f;
            Base_Outpost.Archetype = Archetype.SuperEntity;
            Base_Outpost.Rank = 5;
            Base_Outpost.Name = "Outpost";
            // Unlike the other bodies, the outpost has finite integrity (500), a nonzero
            // maneuverability of 0.025, and no AngularVelocityRatioEaseSpeed set.
            Base_Outpost.Integrity = 500f;
            Base_Outpost.DefaultScale = 750.0f;
            Base_Outpost.Mass = 125f;
            Base_Outpost.Maneuverability = 0.025f;
            Base_Outpost.MaxXRotation = 0f;
            // The outpost entity entry gets its body before any attached part is loaded.
            EntityManager.SE_Outpost.Hull = Base_Outpost;

            ////attached Hulls
            LoadCIRCarrierShield();
            LoadRunnerCarrierShield();

            LoadHeavyTurret(screen);
            LoadSleekTurret(screen);
            // Here the utilities load last, after the turrets, whereas the bases load them first.
            LoadAndInitBaseUtilities();
        }

        /// <param name="raceDifficulty">A value between 0.0 and 1.0; 1 is hardest</param>
        public static void LoadAndInitRaceTrackSegments(float raceDifficulty)
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            // The guard tests the first start piece, so the lists below are rebuilt only when that
            // piece is missing from Hulls.
            if (RaceStartSegment != null && Hulls.Contains(RaceStartSegment[0]))
                return;

            // New lists replace any old ones, so the weighted entries are not stacked on top of a
            // previous load.
            RaceStartSegment = new List <Hull>();
            StraightTrackSegments = new List <Hull>();
            ClockwiseSegments = new List <Hull>();

            // Both textures must be loaded before any LoadTrackSegment call, because each segment
            // copies TrackColor and TrackEmissive into its FreeLancers maps.
            TrackColor = screen.Content.Load <Texture2D>("Models\\Hulls\\TrackSegments\\raceTrack_c");
            TrackEmissive = screen.Content.Load <Texture2D>("Models\\Hulls\\TrackSegments\\raceTrack_e");

            // The start piece has weight 1 and difficulty 1, and race difficulty 1 is passed for
            // it too, so its weight is (int)(1 × 1 + 0.5) = 1 and the list holds exactly one
            // entry.
            LoadTrackSegment("sStart", RaceStartSegment, 1f, 1.0f, 1.0f);

            // Straight pieces
            LoadTrackSegment("sSimple", StraightTrackSegments, 3f, 0.0f, raceDifficulty);
            // The third argument is the base weight and the fourth the piece's own difficulty. At
            // race difficulty 0, sSimple gets 3 entries and sSquare gets 0; at 1, sSimple gets 0
            // and sSquare 1.
            LoadTrackSegment("sDoubleBarrier", StraightTrackSegments, 2f, 0.75f, raceDifficulty);
            LoadTrackSegment("sSquare", StraightTrackSegments, 1f, 1f, raceDifficulty);
            LoadTrackSegment("sDiamond", StraightTrackSegments, 1f, 0.65f, raceDifficulty);
            LoadTrackSegment("sNarrow", StraightTrackSegments, 2f, 0.625f, raceDifficulty);
            LoadTrackSegment("sTri", StraightTrackSegments, 1f, 0.75f, raceDifficulty);
            LoadTrackSegment("sUBend", StraightTrackSegments, 2f, 0.6f, raceDifficulty);

            // Clockwise turns
            LoadTrackSegment("cSimpleDiag", ClockwiseSegments, 3f, 0.0f, raceDifficulty);
            // Turn pieces are weighted the same way. With raceDifficulty 0.5, cNarrow (2, 0.75)
            // gets (int)(2 × (1 − 0.5) + 0.5) = 1 entry.
            LoadTrackSegment("cNarrow", ClockwiseSegments, 2f, 0.75f, raceDifficulty);
            LoadTrackSegment("cHook", ClockwiseSegments, 1f, 0.65f, raceDifficulty);
            LoadTrackSegment("cUBend", ClockwiseSegments, 1f, 0.65f, raceDifficulty);
            LoadTrackSegment("cUBendNarrow", ClockwiseSegments, 1f, 1f, raceDifficulty);
            LoadTrackSegment("cHardCorner", ClockwiseSegments, 2f, 0.65f, raceDifficulty);
            LoadTrackSegment("cHardCornerBarrier", ClockwiseSegments, 2f, 0.75f, raceDifficulty);

            // The platform is loaded directly, not through LoadTrackSegment, so it is not added to
            // any segment list, but it uses the same track specular color.
            PowerUpPlatform = screen.Content.Load <Hull>("Models\\Hulls\\TrackSegments\\platform");
            PowerUpPlatform.Model.SpecularColor = new Vector3(.115f, .145f, .19f);
            PowerUpPlatform.Model.SpecularPower = 12f;
            PowerUpPlatform.Archetype = Archetype.SuperEntity;
            PowerUpPlatform.Rank = 5;
            PowerUpPlatform.Name = "Power Up Platform";
            PowerUpPlatform.Integrity = 500f;
            PowerUpPlatform.DefaultScale = 200f;
            PowerUpPlatform.Mass = 125f;
            PowerUpPlatform.Maneuverability = 0.025f;
            PowerUpPlatform.MaxXRotation = 0f;
            // Only the FreeLancers entry is replaced with the track textures; other factions keep
            // the maps that came with the asset.
            PowerUpPlatform.Model.ColorMaps[FactionType.FreeLancers] = TrackColor;
            PowerUpPlatform.Model.EmissiveMaps[FactionType.FreeLancers] = TrackEmissive;
        }

        /// <summary>
        /// Loads one track piece, sets its shared track values, and adds it to trackTypeList as
        /// many times as its computed weight.
        /// </summary>
        private static void LoadTrackSegment(string filename, List <Hull> trackTypeList,
                                             float defaultWeight, float trackDifficulty, float raceDifficulty)
        {
            var screen = GameScreenManager.ActiveGameplayScreen;
            // Pieces come from the TrackSegments folder, named by the filename argument.
            var temp   = screen.Content.Load <Hull>("Models\\Hulls\\TrackSegments\\" + filename);

            temp.Model.SpecularColor = new Vector3(.115f, .145f, .19f);
            temp.Model.SpecularPower = 12f;
            temp.Archetype           = Archetype.SuperEntity;
            temp.Rank                = 5;
            // The piece's Name is its bare asset file name, not a display name as used by the
            // other hulls.
            temp.Name                = filename;
            temp.Integrity           = 500f;
            temp.DefaultScale        = TrackScale;
            temp.Mass                = 125f;
            temp.Maneuverability     = 0.025f;
            temp.MaxXRotation        = 0f;
            // Only the FreeLancers entries are replaced, so TrackColor and TrackEmissive must
            // already be loaded when this runs.
            temp.Model.ColorMaps[FactionType.FreeLancers]    = TrackColor;
            temp.Model.EmissiveMaps[FactionType.FreeLancers] = TrackEmissive;

            // Weight is defaultWeight × (1 − √|trackDifficulty − raceDifficulty|), plus 0.5 and
            // truncated to int. For sNarrow (2, 0.625) at race 0.5: √0.125 ≈ 0.354, so 2 × 0.646 +
            // 0.5 ≈ 1.79, giving 1. If the gap exceeds 1, the factor goes negative and the result
            // is 0 or less.
            var trackWeight = (int)((defaultWeight) * (float)(1 - Math.Sqrt(Math.Abs(trackDifficulty - raceDifficulty))) + 0.5f);
            // The same Hull object is added repeatedly, so the count of entries acts as the
            // piece's weight; a weight of 0 or less adds nothing.
            for (var i = 0; i < trackWeight; i++)
                trackTypeList.Add(temp);
        }

        /// <summary>
        /// Loads the trench textures and the trench pieces into lists by type, then takes a
        /// separate trench turret hull.
        /// </summary>
        public static void LoadAndInitTrenchSegments()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            // As with the race track, the guard tests only the first start piece.
            if (TrenchStart != null && Hulls.Contains(TrenchStart[0]))
                return;

            // The textures are loaded before any trench segment.
            TrenchColor    = screen.Content.Load <Texture2D>("Models\\Hulls\\TrenchSegments\\trenchRun_c");
            TrenchEmissive = screen.Content.Load <Texture2D>("Models\\Hulls\\TrenchSegments\\trenchRun_e");

            // New lists replace any from a previous load, so entries are not added twice.
            TrenchStart    = new List <Hull>();
            TrenchStraight = new List <Hull>();
            TrenchLeft     = new List <Hull>();
            TrenchRight    = new List <Hull>();
            TrenchEnd      = new List <Hull>();

            // Straight pieces are listed with 1, 3, 3 and 1; the start, left, right and end lists
            // each get one piece with 1.
            LoadTrenchSegment("startPiece", 1, TrenchStart);

            LoadTrenchSegment("sSimple", 1, TrenchStraight);
            LoadTrenchSegment("sTurret", 3, TrenchStraight);
            LoadTrenchSegment("sTurret2", 3, TrenchStraight);
            LoadTrenchSegment("sTurret3", 1, TrenchStraight);

            LoadTrenchSegment("lWedge", 1, TrenchLeft);

            LoadTrenchSegment("rWedge", 1, TrenchRight);

            LoadTrenchSegment("endPiece", 1, TrenchEnd);

            // The turret is loaded through the segment loader into a throwaway list and then taken
            // out as its first element.
            List <Hull> temp = new List <Hull>(1);
            LoadTrenchSegment("turret", 1, temp);
            TrenchTurret             = temp[0];
            // These assignments run after LoadTrenchSegment, so they replace whatever values it
            // wrote for scale, integrity, maneuverability, name and archetype.
            TrenchTurret.DefaultScale = 83.5f;
            TrenchTurret.Integrity    = 200f;
            TrenchTurret.Maneuverability = 0.3f;
            TrenchTurret.Name            = "Turret";
            TrenchTurret.Archetype       = Archetype.Turret;
        }
    }
}
