/*
 * Spawns a tower super-entity through the ASpawnSuperEntity base and builds its parts in
 * DoUniqueActionLocal. It first fits out the main tower entity. It then creates a SAM turret, a
 * gatling turret, a scanner named "Command Post" and a core, and attaches each to a named node
 * through DoCommonAttachLogic. Finally it links the scanner and the core with the command-post
 * buff. Asset loading hangs on a static flag: Clone sets LoadAssets, and the constructor of the
 * clone it builds loads the tower hulls once and then clears the flag.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ASpawnTower : ASpawnSuperEntity
    {
        public const float CommandPostHealMod = 2f;
        /// <summary>
        /// Shared by all instances. It starts false, so a tower built directly loads nothing. Clone
        /// sets it, and the constructor clears it after HullManager.LoadMobaTower runs.
        /// </summary>
        public static bool LoadAssets = false;

        /// <summary>
        /// The asset check runs after the base constructor, so only a construction that directly
        /// follows a Clone loads the assets.
        /// </summary>
        public ASpawnTower(Vector2 position, float rotation, FactionType faction, float priority = 1.0f)
            : base(position, rotation, faction, priority, "tower", true, null)
        {
            if (LoadAssets)
            {
                HullManager.LoadMobaTower();
                LoadAssets = false;
            }
        }

        protected override void DoUniqueActionLocal()
        {
            // The `as` cast gives null if the entity with SE_Tower.ID is not an AI_Tower, and the
            // Equip calls below then throw.
            AI_Tower t = EntityManager.GetLocalEntityByID(EntityManager.SE_Tower.ID) as AI_Tower;

            t.Equip(EquipmentManager.E_M_AttachedEngine);
            t.Equip(EquipmentManager.E_RotationModule);
            t.Equip(EquipmentManager.HS_AdvancedHeatSink);
            t.Equip(EquipmentManager.PH_AdvancedHub);

            // The main tower gets its equipment and common super-entity setup before any attached
            // part is built.
            DoCommonSuperEntityLogic(t, 0.5f);

            // Parts are attached in order: SAM at turret_0, gatling at turret_1, scanner at
            // turret_2, core at core.
            InitSam("turret_0");
            InitGatling("turret_1");

            // The scanner and the core are kept because the buff below needs their UIDs.
            Entity cp = InitScanner("turret_2");
            Entity core = InitCore("core");

            // The command-post buff links the scanner's UID and the core's UID, using the same
            // float.MaxValue argument as the self-buffs in this file.
            BuffManager.E_CommandPost.Apply(cp.UID, core.UID, float.MaxValue, 0.0f, 0.0f);
        }

        /// <summary>
        /// Creates a turret entity with a clone of the gatling hull and a fixed loadout, then
        /// attaches it at the given node with 0.7 and 3.
        /// </summary>
        void InitGatling(string nodeName)
        {
            AIShip t = EntityManager.GetLocalEntityByID
                (EntityManager.AI_Turret.ID) as AIShip;

            t.SetHull(HullManager.MobaGatling.Clone());

            t.Equip(EquipmentManager.E_M_AttachedEngine); 
            t.Equip(EquipmentManager.HS_AssassinHeatSink);
            t.Equip(EquipmentManager.PH_VolatileHub);
            t.Equip(EquipmentManager.PH_EnergyMaxModule);
            t.Equip(EquipmentManager.PH_EnergyRegenModule);
            t.Equip(EquipmentManager.AW_HeavyDualCannon);
            t.Equip(EquipmentManager.S_MediumShield);
            t.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            t.Equip(EquipmentManager.MN_ShieldRegen5);
            t.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            t.Equip(EquipmentManager.AW_HostileQuicken);
            t.Equip(EquipmentManager.W_MinorQuicken);
            t.Equip(EquipmentManager.AW_TacticalWeaponsBooster);

            DoCommonAttachLogic(t, 0.7f, 3f, nodeName);
        }

        /// <summary>
        /// Same pattern as InitGatling with the SAM hull and a missile-based loadout, plus a
        /// self-applied payload buff after attaching.
        /// </summary>
        void InitSam(string nodeName)
        {
            AIShip t = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;

            t.SetHull(HullManager.MobaSam.Clone());

            t.Equip(EquipmentManager.E_M_AttachedEngine);
            t.Equip(EquipmentManager.HS_AdvancedHeatSink);
            t.Equip(EquipmentManager.MN_PowerHubWithoutReload);
            t.Equip(EquipmentManager.PH_EnergyMaxModule);
            t.Equip(EquipmentManager.PH_EnergyRegenModule); 
            t.Equip(EquipmentManager.W_M_InfiniteLongbows);
            t.EquipMultiple(EquipmentManager.AW_SwarmerSalvos, 1);
            t.EquipMultiple(EquipmentManager.AW_MissleSalvos, 1);
            t.Equip(EquipmentManager.T_SalvageDevice);
            t.Equip(EquipmentManager.S_MediumShield);
            t.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            t.Equip(EquipmentManager.MN_ShieldRegen5);
            t.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            t.Equip(EquipmentManager.W_RapidRockets);
            t.Equip(EquipmentManager.AW_HostileQuicken);

            DoCommonAttachLogic(t, 0.7f, 3f, nodeName);

            // This buff is applied to the SAM itself, after DoCommonAttachLogic.
            BuffManager.Gen_InfinitePayload.Apply(t.UID, t.UID, float.MaxValue, 0.0f, 0.0f);
        }

        /// <summary>
        /// Builds the scanner part from the AI_DummyCW entity and names it "Command Post". It is
        /// attached with 0.5 where the turrets use 0.7, and it is returned for the buff link.
        /// </summary>
        Entity InitScanner(string nodeName)
        {
            AIShip t = EntityManager.GetLocalEntityByID(EntityManager.AI_DummyCW.ID) as AIShip;

            t.SetHull(HullManager.Util_Scanner.Clone());

            t.Equip(EquipmentManager.HS_AdvancedHeatSink);
            t.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            t.Equip(EquipmentManager.S_MediumShield);
            t.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            t.Equip(EquipmentManager.MN_ShieldRegen5);
            t.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            t.Equip(EquipmentManager.MN_ScannerRelay);
            t.Equip(EquipmentManager.T_AntiProjectileLaserTurret);
            t.Equip(EquipmentManager.E_BasicEngine);
            t.Equip(EquipmentManager.T_MaintenanceBeamDevice);
            t.Equip(EquipmentManager.AV_SelflessSupportSystems);
            t.Equip(EquipmentManager.AV_SupportSystems);
            t.Name = "Command Post";
            // The starting rotation is a random draw times Pi, so a draw of 0.5 gives π/2.
            t.SimulationState.Rotation = ClientManager.Rand.NextFloat() * MathHelper.Pi;
            DoCommonAttachLogic(t, 0.5f, 3f, nodeName);

            return t;
        }

        /// <summary>
        /// Builds the core from the AI_Dummy entity with the tower-core hull and attaches it with
        /// 0.5. Two self-buffs follow, and the core is returned for the buff link.
        /// </summary>
        Entity InitCore(string nodeName)
        {
            AIShip t = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;

            t.SetHull(HullManager.MobaTowerCore.Clone());

            t.Equip(EquipmentManager.HS_AssassinHeatSink);
            t.Equip(EquipmentManager.U_HeatDeflectPlating);
            t.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            t.EquipMultiple(EquipmentManager.PH_OvercapacityModule, 3);
            t.Equip(EquipmentManager.S_M_SuperShieldGenerator7);
            t.EquipMultiple(EquipmentManager.S_M_CarrierModule, 7);
            t.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            t.Equip(EquipmentManager.FV_SlipPlating);
            t.Equip(EquipmentManager.Cor_SteadfastThread);
            t.Equip(EquipmentManager.MN_TowerLaser);
            t.Equip(EquipmentManager.MN_BaseHubRepulse);

            DoCommonAttachLogic(t, 0.5f, 3f, nodeName);
            BuffManager.S_HealthRegenDisable.Apply(t.UID, t.UID, float.MaxValue, 0.0f, 0.0f);
            BuffManager.S_ScaleToDoubleSize.Apply(t.UID, t.UID, float.MaxValue, 0.0f, 0.0f);

            return t;
        }

        public override EventAction Clone()
        {
            // The flag is set before the constructor call below, which reads and clears it.
            LoadAssets = true;
            
            return new ASpawnTower(Position, Rotation, Faction, Priority);
        }

        public override string ToString()
        {
            return CommonToString("ASpawnTower");
        }
    }
}
