/*
 * Spawns a scow: a carrier super entity with the scow hull, a fixed engine and module loadout, and
 * three beam-cannon turrets attached at the tBack, tMid and tFront nodes. Asset loading is tied to
 * cloning: Clone raises a static flag, and the next constructor loads the scow hulls and lowers
 * the flag. When the action runs, DoUniqueActionLocal fits out the carrier, passes it to the
 * shared super-entity logic, and only then attaches the turrets.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    /// <summary>
    /// Spawn a Scow
    /// </summary>
    public class ASpawnScow : ASpawnSuperEntity
    {
        /// <summary>
        /// Shared by all instances. Only Clone sets it, and the constructor that sees it clears it,
        /// so the scow assets load once per clone rather than on every construction.
        /// </summary>
        private static bool LoadAssets;

        public bool OrbitsTarget;

        /// <summary>
        /// The flag passed to the base is true only when the default name "scow" is kept; any other
        /// name turns it off.
        /// </summary>
        public ASpawnScow(Vector2 position, float rotation, FactionType faction, float priority = 1f, string name = "scow", ETargets spawnRelative = null, bool orbitsTarget = false) : base(position, rotation, faction, priority, name, name == "scow", spawnRelative)
        {
            if (LoadAssets)
            {
                HullManager.LoadAndInitScow();

                LoadAssets = false;
            }
            OrbitsTarget = orbitsTarget;
        }

        protected override void DoUniqueActionLocal()
        {
            // The scow hull is written onto the SE_Carrier template before the carrier is fetched
            // by that template's ID.
            EntityManager.SE_Carrier.Hull = HullManager.Carrier_Scow;

            AI_Carrier carrier = EntityManager.GetLocalEntityByID(EntityManager.SE_Carrier.ID) as AI_Carrier;
            carrier.HasShield = false;
            carrier.Equip(EquipmentManager.E_AdvancedEngine);
            carrier.Equip(EquipmentManager.HS_AdvancedHeatSink);
            carrier.Equip(EquipmentManager.PH_AdvancedHub);
            carrier.Equip(EquipmentManager.Aux_MN_BasicDriveNoSBGraphic);
            carrier.Equip(EquipmentManager.Aux_InertialDampenerOptimizer);
            carrier.EquipMultiple(EquipmentManager.MN_QuarterSpeed, 2);

            carrier.OrbitsTarget = OrbitsTarget;

            DoCommonSuperEntityLogic(carrier, piloting: 0.8f);

            // The turrets are created after DoCommonSuperEntityLogic, so they attach to a carrier
            // that has already been through the shared setup.
            InitMercTurret("tBack");
            InitMercTurret("tMid");
            InitMercTurret("tFront");
        }

        private void InitMercTurret(string nodeName)
        {
            AIShip turret = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            turret.SetHull(HullManager.Carrier_ScowTurret.Clone());

            turret.Equip(EquipmentManager.E_M_AttachedEngine);
            turret.Equip(EquipmentManager.MN_ManueverabilityNerfMedium);
            turret.Equip(EquipmentManager.HS_AdvancedHeatSink);
            turret.Equip(EquipmentManager.MN_HeatRegen5);
            turret.Equip(EquipmentManager.PH_AdvancedHub);
            turret.Equip(EquipmentManager.FC_MercurialBeamCannon);
            turret.Equip(EquipmentManager.S_MediumShield);
            turret.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            DoCommonAttachLogic(turret, 0.725f, priority: 1f, nodeName: nodeName);
        }

        public override EventAction Clone()
        {
            LoadAssets = true;

            // Name is passed back in, so the clone's base flag is worked out again from it.
            return new ASpawnScow(Position, Rotation, Faction, Priority, Name, SpawnRelative, OrbitsTarget);   
        }

        public override string ToString()
        {
            return CommonToString("ASpawnScow") + ", OrbitsTarget: " + OrbitsTarget;
        }
    }
}
