/*
 * Builds one template instance of each player ship, AI ship, super entity and level-piece type and
 * keeps each in a static field, next to a static list from which entities are copied by index.
 * Initialize fills every field in one pass, reading hulls from HullManager and equipment from
 * EquipmentManager, so those must already hold their values when it runs. The two lookup methods
 * never return a stored list entry itself; they return what that entry's Clone or CloneAsLocal
 * produces.
 */
using System.Collections.Generic;
using System.IO;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.Gameplay.Entities
{
    public static class EntityManager
    {
        /// <summary>
        /// Null until Initialize runs, like every template field here; set to a PlayerShip on the
        /// F5_Mercury hull.
        /// </summary>
        public static PlayerShip PlaceholderEntity;

        public static AI_Dummy AI_Dummy;
        /// <summary>
        /// Same hull and empty equipment as AI_Dummy; the CW and CCW variants differ only in
        /// RotationInputConstant, +0.5f and -0.5f.
        /// </summary>
        public static AI_Dummy AI_DummyCW;
        public static AI_Dummy AI_DummyCCW;
        public static AI_InvisDummy AI_InvisDummy;
        public static AI_Turret AI_Turret;
        public static AIProceduralShip AI_ProceduralShip;
        public static AIMoba AI_MOBA;
        public static AIRacer AI_Racer;
        public static AI_Turret AI_TurretFieldLongbow;
        public static AI_Turret AI_TurretFieldGatling;
        public static AI_Turret AI_TurretFieldTriShot;
        public static AI_Carrier SE_Carrier;
        public static AI_Outpost SE_Outpost;
        public static AI_Tower SE_Tower;
        public static AI_LargeBase SE_LargeBase;
        public static AI_TriBase SE_TriBase;
        public static TrackSegment TrackSegment;
        public static TrenchSegment TrenchSegment;
        public static LevelPiece LevelPiece;
        public static ActiveLevelPiece ActiveLevelPiece;
        public static CityPiece CityPiece;
        public static CityTower CityTower;
        public static RostrumLevel RostrumLevel;
        public static AI_RostrumLauncher RostrumLauncher;

        public static WObject WObject;

        /// <summary>
        /// Read only by int index in the lookup methods, so an id's meaning is its position in this
        /// list, which starts empty here.
        /// </summary>
        public static List<Entity> Entities = new List<Entity>();
        public static ushort EntityID = 0;

        /// <summary>
        /// Every call builds fresh instances and overwrites each field, so a second call swaps the
        /// templates for new objects.
        /// </summary>
        public static void Initialize()
        {
            PlaceholderEntity = new PlayerShip(HullManager.F5_Mercury);

            AI_Dummy = new AI_Dummy(HullManager.T_Turret, new Equipment[] { });
            AI_DummyCW = new AI_Dummy(HullManager.T_Turret, new Equipment[] { }) { RotationInputConstant = 0.5f };
            AI_DummyCCW = new AI_Dummy(HullManager.T_Turret, new Equipment[] { }) { RotationInputConstant = -0.5f };
            AI_InvisDummy = new AI_InvisDummy(HullManager.WObject, new Equipment[] { });
            AI_Turret = new AI_Turret(HullManager.T_Turret, new Equipment[] { });
            AI_ProceduralShip = new AIProceduralShip(HullManager.F5_Mercury, new Equipment[] { });
            AI_MOBA = new AIMoba(HullManager.F5_Mercury, new Equipment[] { });
            AI_Racer = new AIRacer(HullManager.F5_Mercury, new Equipment[] { });
            // The three turret-field templates differ only in hull and equipment array, and each
            // array is passed to the constructor in the order listed.
            AI_TurretFieldLongbow = new AI_Turret(HullManager.T_Turret, new Equipment[]
            { 
                EquipmentManager.S_Shield,
                EquipmentManager.HS_BasicHeatSink,
                EquipmentManager.MN_AdvancedPowerHubWithoutReload,
                EquipmentManager.E_BasicEngine, 
                EquipmentManager.Aux_BasicDrive, 
                EquipmentManager.W_M_InfiniteLongbows,
                EquipmentManager.MN_ManueverabilityNerfMedium
            });
            AI_TurretFieldGatling = new AI_Turret(HullManager.T_Deluxe, new Equipment[] 
            { 
                EquipmentManager.S_Shield,
                EquipmentManager.S_MaxModule,
                EquipmentManager.HS_BasicHeatSink,
                EquipmentManager.MN_AdvancedPowerHubWithoutReload,
                EquipmentManager.E_BasicEngine,
                EquipmentManager.Aux_BasicDrive,
                EquipmentManager.W_GatlingLaserCannon 
            });
            // S_MaxModule appears twice and both entries are passed through as listed.
            AI_TurretFieldTriShot = new AI_Turret(HullManager.T_Caracol, new Equipment[]
            {
                EquipmentManager.S_Shield,
                EquipmentManager.S_MaxModule,
                EquipmentManager.S_MaxModule,
                EquipmentManager.HS_BasicHeatSink, 
                EquipmentManager.MN_AdvancedPowerHubWithoutReload,
                EquipmentManager.E_BasicEngine,
                EquipmentManager.Aux_BasicDrive,
                EquipmentManager.W_TriShotCannon
            });

            // Super entities and level pieces below all use the F5_Mercury hull and an empty
            // equipment array; they differ only in their class.
            SE_Carrier = new AI_Carrier(HullManager.F5_Mercury, new Equipment[] { });
            SE_Outpost = new AI_Outpost(HullManager.F5_Mercury, new Equipment[] { });
            SE_Tower = new AI_Tower(HullManager.F5_Mercury, new Equipment[] { });
            SE_LargeBase = new AI_LargeBase(HullManager.F5_Mercury, new Equipment[] { });
            SE_TriBase = new AI_TriBase(HullManager.F5_Mercury, new Equipment[] { });
            TrackSegment = new TrackSegment(HullManager.F5_Mercury, new Equipment[] { });
            TrenchSegment = new TrenchSegment(HullManager.F5_Mercury, new Equipment[] { });
            LevelPiece = new LevelPiece(HullManager.F5_Mercury, new Equipment[] { });
            ActiveLevelPiece = new ActiveLevelPiece(HullManager.F5_Mercury, new Equipment[] { });
            CityPiece = new CityPiece(HullManager.F5_Mercury, new Equipment[] { });
            CityTower = new CityTower(HullManager.F5_Mercury, new Equipment[] { });
            RostrumLevel = new RostrumLevel(HullManager.F5_Mercury, new Equipment[] { });
            RostrumLauncher = new AI_RostrumLauncher(HullManager.F5_Mercury, new Equipment[] { });

            WObject = new WObject(HullManager.WObject);
        }

        /// <summary>
        /// Indexes Entities directly, so an id outside 0..Entities.Count-1 throws
        /// ArgumentOutOfRangeException; reader must sit where the entry's Clone expects to read its
        /// data.
        /// </summary>
        public static Entity GetRemoteEntityByID(int id, BinaryReader reader)
        {
            return Entities[id].Clone(reader);
        }

        /// <summary>
        /// Same index rules as GetRemoteEntityByID, but the copy comes from CloneAsLocal and takes
        /// no stream data.
        /// </summary>
        public static Entity GetLocalEntityByID(int id)
        {
            return Entities[id].CloneAsLocal();
        }
    }
}
