/*
 * Builds a Saturn wheel scene by appending event after event to the caller's list, each wrapped in
 * a GEvent with its own clone of the one trigger. Later events find what earlier ones made by
 * name: "turrets", "sparkyHouse" and "sparky", for example. Level names also come back with
 * "Super" added, as in "slumsSuper". Because of this, the order of Events.Add calls matters: an
 * event that targets a name must be added after the event that creates it. The bool flags leave
 * out the turret thrusters and the trash objects, while the slums, captains, sign and protection
 * buff are always added.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Input;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary> Auxilary method. Generates a saturn wheel with its slums, turrets and trash.  </summary>
        private static void CreateSaturnWheel(List<GEvent> Events, EventTrigger trigger, float lightMultiplier = .35f, float tetherChance = 1, bool equipTurretThrusters = true, bool spawnTrashObjects = true, params HullTemplateData[] turretTemplates)
        {
            if (turretTemplates.Length == 0)
            {
                turretTemplates = new HullTemplateData[] 
                {
                    HullManager.DevHullTemplates[HullManager.T_Caracol.ID]["Sparky"], 
                    HullManager.DevHullTemplates[HullManager.T_Vortop.ID]["Spiro"], 
                    HullManager.DevHullTemplates[HullManager.T_Turret.ID]["Rocky"], 
                };
            }

            // The delegate captures lightMultiplier, so the value in use when the action runs is
            // this call's argument, 0.35 by default.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new AGen(delegate { SatelliteManager.MultiplyEntityLighting(lightMultiplier); })));

            #region Slums
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new AGenLevel("saturnWheel", 0, 2, 2, 2, 2, HullManager.LoadAndInitTrailers, Level.GetSaturnWheel, Level.TrailerAttachLogic, null, null, false, FactionType.FreeLancers, 2))); 
            // The tetherChance parameter reaches outskirt generation only through this dictionary,
            // with trailerChance fixed at 1f. The name "outskirts" is later targeted as
            // "outskirtsSuper" by the crate spawn.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new AGenLevel("outskirts", 0, 1, 1, 4, 4, null, Level.GetTrailerOutskirt, Level.TrailerAttachLogic, null, new Dictionary<string, object> { { "trailerChance", 1f }, { "tetherChance", tetherChance }, }, true)));
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new ASpawnTemplateEntity("turrets", ETargets.TetherPoles, Vector2.Zero, FactionType.Runners, true, 1, .0001f, .1f, .35f, .5f, .5f, 1f, 1, 0, 0, EntityManager.AI_Turret, turretTemplates)));
            // Gives the "turrets" AgroThrusters bound to ButtonType.A. This step is skipped when
            // equipTurretThrusters is false.
            if (equipTurretThrusters)
                Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new AEquipAndBind(new ETargets("turrets"), EquipmentManager.MN_SO_AgroThrusters, ButtonType.A, 1)));

            // A duration of float.MaxValue keeps the tether-pole buff in effect for practical
            // purposes, and ETargets.TetherPoles is set as its owner.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new ABuff(new ETargets("turrets"), float.MaxValue, BuffManager.G_TetherPole) { Owner = ETargets.TetherPoles }));

            {
                // All three house levels below share this one dictionary instance, so each of them
                // gets the "trash5_mix" hull entry.
                Dictionary<string, object> table = new Dictionary<string, object>() { { "hull", "trash5_mix" } };

                Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new EventAction[]
                {
                    new AGenLevel("sparkyHouse", 0, 5, 5, 1, 1, HullManager.LoadAndInitTrashPieces, Level.GetTrailerSlum, Level.TrailerAttachLogic, table, new Dictionary<string, object> { { "trailerChance", 1e8f }, { "tetherChance", 1e8f }, { "hull", "airstream" } }, false),
                    new AGenLevel("spikeHouse", (float)Math.PI, 0, 5, 1, 1, null, Level.GetTrailerSlum, Level.TrailerAttachLogic, table, new Dictionary<string, object> { { "trailerChance", 1e8f }, { "tetherChance", 1e8f }, { "hull", "starshiner" } }, false),
                    new AGenLevel("spiroHouse", (float)Math.PI / 2, 0, 0, 1, 1, null, Level.GetTrailerSlum, Level.TrailerAttachLogic, table, new Dictionary<string, object> { { "trailerChance", 1e8f }, { "tetherChance", 1e8f }, { "hull", "houseWithGarageBlue" } }, false),
                }));

                Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new EventAction[]
                {
                    new ASpawnTemplateEntity("sparky", new ETargets(ETargets.IsTetherPole) { GetNearestTo = new ETargets("sparkyHouse") }, Vector2.Zero, FactionType.Runners, true, 1, 2, 1f, 0.7f, .5f, .5f, 1f, 1, 0, 0, EntityManager.AI_Turret, HullManager.DevHullTemplates[HullManager.T_Caracol.ID]["Sparky"]),
                    new ASpawnTemplateEntity("spiro", new ETargets(ETargets.IsTetherPole) { GetNearestTo = new ETargets("spiroHouse") }, Vector2.Zero, FactionType.Runners, true, 1, 2, 1f, 0.7f, .5f, .5f, 1f, 1, 0, 0, EntityManager.AI_Turret, HullManager.DevHullTemplates[HullManager.T_Vortop.ID]["Spiro"]),
                    new ASpawnTemplateEntity("spike", new ETargets(ETargets.IsTetherPole) { GetNearestTo = new ETargets("spikeHouse") }, Vector2.Zero, FactionType.Runners, true, 1, 2, 1f, 0.7f, .5f, .5f, 1f, 1, 0, 0, EntityManager.AI_Turret, HullManager.DevHullTemplates[HullManager.T_Deluxe.ID]["Spike"]),
                }));

                // One Buff array is shared by all three captain buff actions. Each captain gets
                // the tether-pole buff plus double scale, the HP boost and the damage reduction.
                Buff[] values = new Buff[] { BuffManager.G_TetherPole, BuffManager.S_ScaleToDoubleSize, BuffManager.S_HPBoost500, BuffManager.S_DamageRecievedReduction25 };
                Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new EventAction[] { new AEquipAndBind(new ETargets("sparky"), EquipmentManager.MN_SO_AgroThrusters, ButtonType.A, 1), new ABuff(new ETargets("sparky"), float.MaxValue, values) { Owner = ETargets.TetherPoles } }));
                Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new EventAction[] { new AEquipAndBind(new ETargets("spiro"), EquipmentManager.MN_SO_AgroThrusters, ButtonType.A, 1), new ABuff(new ETargets("spiro"), float.MaxValue, values)     { Owner = ETargets.TetherPoles } }));
                Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new EventAction[] { new AEquipAndBind(new ETargets("spike"), EquipmentManager.MN_SO_AgroThrusters, ButtonType.A, 1), new ABuff(new ETargets("spike"), float.MaxValue, values)    { Owner = ETargets.TetherPoles } }));

                //Give good captains different names
                Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new EventAction[] { new ATGen(ETargets.Sparky, (Entity e) => { e.Name = "Sparky"; e.FullRecover(false); }), new ATGen(ETargets.Spiro, (Entity e) => { e.Name = "Spiro"; e.FullRecover(false); }), new ATGen(ETargets.Spike, (Entity e) => { e.Name = "Spike"; e.FullRecover(false); }) }));
            }

            // Generates a "slums" level whose name the trash spawns target as "slumsSuper". This
            // runs after the captain events because it comes later in the list.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new AGenLevel("slums", 0, 0, 0, 6, 6, null, Level.GetTrailerSlum, Level.TrailerAttachLogic, null, null, true)));
            #endregion

            if (spawnTrashObjects)
            {
                Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new EventAction[]
                {
                    new AWObject(null, new ETargets("slumsSuper"), Vector2.Zero, WObjectData.SpaceTumbler, 1250, 1, 3),
                    new AWObject(null, new ETargets("slumsSuper"), Vector2.Zero, WObjectData.CompactedTrash, 1250, 0, 2),
                    new AWObject(null, new ETargets("outskirtsSuper"), Vector2.Zero, WObjectData.Crate, 1250, 1, 3),
                }));
            }

            // Adds one SaturnWheelSign object on "saturnWheelSuper". This happens regardless of
            // the flags.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new AWObject(null, new ETargets("saturnWheelSuper"), Vector2.Zero, WObjectData.SaturnWheelSign, 1250, 1, 1)));

            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new ABuff(ETargets.Turrets, float.MaxValue, BuffManager.E_EnvProtection50)));
        }
    }
}
