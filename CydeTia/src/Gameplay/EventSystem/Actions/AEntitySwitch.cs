/*
 * Replaces each local target entity with a freshly built entity that has a new hull and loadout,
 * and can spawn it at once. DoActionLocal picks the replacement's ID through GetSmartID, then sets
 * its hull from one of three sources, checked in this order: TemplateData, the Hull delegate, or a
 * template built from HullManager.ActiveShip. GetSmartID resolves the new hull with the same
 * priority, so the two methods must stay in step when a source is added or reordered. After the
 * hull is set, ClientManager.SwitchEntity swaps the old entity for the new one, and spawning and
 * the OnSpawnAction callback follow when requested.
 */
using System.Collections.Generic;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.Models;

#region Using Directives
#endregion

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AEntitySwitch : EventAction
    {
        #region Properties

        /// <summary>
        /// Selects which entities are switched; GetTargets is called on it before TargetUIDs is
        /// read.
        /// </summary>
        public ETargets Targets;
        public HullTemplateData TemplateData;

        public Construct<Hull> Hull;
        /// <summary>
        /// Equipment IDs equipped after a Hull-delegate switch; only the Equipment-array and
        /// protected constructors fill it.
        /// </summary>
        public ushort[] EquipIDs;

        /// <summary>
        /// Name of the event this spawn is associated with.
        /// If this value is == null, this spawn won't send out callbacks.
        /// </summary>
        public string Name;

        /// <summary>
        /// When true, the entity will spawn immediately, otherwise the event system will do the spawn.
        /// </summary>
        public bool SpawnImmediate;

        #endregion

        #region Constructor

        public AEntitySwitch(ETargets targets, bool spawnImmediate = true)
        {
            Targets = targets;
            SpawnImmediate = spawnImmediate;
        }

        public AEntitySwitch(ETargets targets, HullTemplateData templateData, bool spawnImmediate = true)
        {
            Targets = targets;
            TemplateData = templateData;
            SpawnImmediate = spawnImmediate;
        }

        /// <summary>
        /// Stores only each equipment's ID, so later lookups go through
        /// EquipmentManager.EquipmentByID.
        /// </summary>
        public AEntitySwitch(ETargets targets, Construct<Hull> hull, bool spawnImmediate, params Equipment[] equipment)
        {
            Targets = targets;
            Hull = hull;
            SpawnImmediate = spawnImmediate;

            EquipIDs = new ushort[equipment.Length];
            for (int i = 0; i < equipment.Length; i++)
            {
                EquipIDs[i] = equipment[i].ID;
            }
        }

        protected AEntitySwitch(ETargets targets, Construct<Hull> hull, bool spawnImmediate, ushort[] equipmentIds, HullTemplateData templateData, string name)
        {
            Targets = targets;
            Hull = hull;
            SpawnImmediate = spawnImmediate;
            EquipIDs = equipmentIds;
            TemplateData = templateData;
            Name = name;
        }

        #endregion

        #region Methods

        public override void DoActionLocal()
        {
            Targets.GetTargets();
            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                var existingEntity = ClientManager.EByID[Targets.TargetUIDs[i]];
                // Only entities whose IsLocal equals 1 are switched; the others are skipped.
                if (existingEntity.IsLocal != 1) { continue; }

                // The replacement is created from the ID GetSmartID returns, which may differ from
                // the old entity's ID when a player ship moves into or out of the Duo archetype.
                var switchTo = EntityManager.GetLocalEntityByID(GetSmartID(existingEntity));
                (switchTo as Ship).UnEquipAll();
                 
                if(TemplateData != null)
                {
                    // The hull from HullManager.Hulls is cloned before SetHull rather than passed
                    // directly.
                    switchTo.SetHull(HullManager.Hulls[(int)TemplateData.ID].Clone());
                    if (switchTo is PlayerShip)
                    {
                        TemplateData.ApplyDataToPlayerShip(switchTo as PlayerShip);
                    }
                    else
                    {
                        TemplateData.ApplyToEmptyShip(switchTo as Ship);
                    }
                }
                else if (Hull != null)
                {
                    switchTo.SetHull(Hull().Clone());
                    // Equips by ID in array order, after UnEquipAll has already emptied the ship.
                    for (int j = 0; j < EquipIDs.Length; j++)
                    {
                        switchTo.Equip(EquipmentManager.EquipmentByID[EquipIDs[j]], -1);
                    }
                }
                else
                {
                    // With no template and no hull delegate, a template is built from
                    // HullManager.ActiveShip and applied the same way as TemplateData.
                    HullTemplateData htd = new HullTemplateData("", HullManager.ActiveShip);
                    switchTo.SetHull(HullManager.Hulls[(int)htd.ID].Clone());
                    if (switchTo is PlayerShip)
                    {
                        htd.ApplyDataToPlayerShip(switchTo as PlayerShip);
                    }
                    else
                    {
                        htd.ApplyToEmptyShip(switchTo as Ship);
                    }
                }     

                ClientManager.SwitchEntity(existingEntity, switchTo);

                if (SpawnImmediate)
                {
                    // Spawning happens only after SwitchEntity has put the new entity in place;
                    // the last argument is true only once more than 2.5 seconds of game time have
                    // passed.
                    switchTo.Spawn(true, false, ClientManager.TotalElapsedGameTimeSeconds > 2.5f);

                    if (Name != null)
                    {
                        var action = EventManager.OnSpawnAction;
                        // Subscribers receive the event Name and a one-element list holding the
                        // new entity's UID.
                        if (action != null) { action(Name, new List<ushort>() { switchTo.UID }); }
                    }
                }
            }
        }
        /// <summary>
        /// Example: a PlayerShip with a Duo hull switching to a non-Duo hull gets F5_Mercury's ID,
        /// and the reverse gets Duo_Helion's ID. Any other case, including every non-player entity,
        /// keeps existingEntity.ID.
        /// </summary>
        private ushort GetSmartID(Entity existingEntity)
        {
            if (existingEntity is PlayerShip)
            {
                var oldHull = existingEntity.GetHull();
                Hull newHull = null;
                if(TemplateData != null)
                {
                    newHull = HullManager.Hulls[(int)TemplateData.ID];
                }
                else if(Hull != null)
                {
                    // The delegate is invoked without Clone here, because the hull is only read
                    // for its Archetype.
                    newHull = Hull();
                }
                else
                {
                    newHull = HullManager.ActiveShip.Hull;
                }

                if (oldHull.Archetype == Archetype.Duo && newHull.Archetype != Archetype.Duo)
                {
                    return HullManager.F5_Mercury.ID;
                }
                else if (oldHull.Archetype != Archetype.Duo && newHull.Archetype == Archetype.Duo)
                {
                    return HullManager.Duo_Helion.ID;
                }
            }

            return existingEntity.ID;
        }

        public override EventAction Clone()
        {
            // The clone receives the same EquipIDs array and TemplateData reference, not copies of
            // them.
            return new AEntitySwitch(Targets, Hull, SpawnImmediate, EquipIDs, TemplateData, Name);
        }

        public override string ToString()
        {
            return "[AEntitySwitch] - Targets: " + ETargets.ToString(Targets) + ", Template: " + HullTemplateData.ToString(TemplateData) +
                ", Name: " + (Name != null ? Name : "N/A");
        }

        #endregion
    }
}
