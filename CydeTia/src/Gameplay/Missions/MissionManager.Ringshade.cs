/*
 * Builds one variant of the Ringshade level by appending GEvents to the caller's Events list. Each
 * GEvent gets its own trigger.Clone() instead of the shared trigger object. The events scale
 * entity lighting, generate outskirts trailers, spawn turrets at the tether poles, generate the
 * three named houses and the slums, place a Saturn wheel sign and give turrets permanent buffs.
 * Later events reach the turrets through the "turrets" name given when they are spawned. The
 * optional arguments can leave out the turret thrusters and trash objects, change the light
 * multiplier and tether chance, or supply other turret templates.
 */
#region

using System;
using System.Collections.Generic;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Gameplay.Items;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Buffs;

#endregion

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region Methods

        /// <summary>
        /// These methods do the work of building a specific variation of this level behavior.
        /// </summary>
        static void CreateRingshade(List<GEvent> Events, EventTrigger trigger, float lightMultiplier = 0.35f, float tetherChance = 1.0f, bool equipTurretThrusters = true,
            bool spawnTrashObjects = true, params HullTemplateData[] turretTemplates)
        {
            // A params array is empty when the caller passes no templates, so this gives the
            // turret spawn a default set.
            if (turretTemplates.Length == 0)
            {
                // Each default template is looked up first by a hull type's ID and then by its
                // name: Sparky from Caracol, Spiro from Vortop and Rocky from Turret.
                turretTemplates = new HullTemplateData[] { HullManager.DevHullTemplates[HullManager.T_Caracol.ID]["Sparky"],
                    HullManager.DevHullTemplates[HullManager.T_Vortop.ID]["Spiro"], HullManager.DevHullTemplates[HullManager.T_Turret.ID]["Rocky"]};
            }

            // MODIFY THE LIGHTING ON THE LEVEL
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
               new AGen(
                   delegate { SatelliteManager.MultiplyEntityLighting(lightMultiplier); },
                   false)
               ));

            // GEN TRAILERS IN THE OUTSKIRTS
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                new AGenLevel("outskirts", 0.0f, 1, 1, 4, 4, HullManager.LoadAndInitTrailers, Level.GetTrailerOutskirt, Level.TrailerAttachLogic,
                    null, new Dictionary<string, object>() { { "trailerChance", 1.0f }, { "tetherChance", tetherChance } }, true)));

            // GEN THE POLE TURRETS IN OUTSKIRTS
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                 new ASpawnTemplateEntity("turrets", ETargets.TetherPoles, Vector2.Zero, FactionType.Runners, true, 1, 0.0001f, 0.1f,
                     0.35f, 0.5f, 0.5f, 1.0f, 1, 0.0f, 0.0f, EntityManager.AI_Turret, turretTemplates)));

            // When this is false, no thruster event is added, and the turrets spawned as "turrets"
            // keep their default equipment.
            if (equipTurretThrusters)
            {
                // EQUIP THE TURRETS WITH CUSTOM THRUSTERS
                Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                    new AEquipAndBind(new ETargets("turrets"), EquipmentManager.MN_SO_AgroThrusters, ButtonType.A, 1)));
            }

            // A duration of float.MaxValue keeps the tether-pole buff in place for the rest of the
            // level. The buff's Owner is set to ETargets.TetherPoles, the same target the turrets
            // were spawned on.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                // ATTACH BUFF TO ALL TURRETS THEY ARE TETHER POINTS
                new ABuff(new ETargets("turrets"), float.MaxValue, BuffManager.G_TetherPole)
                { Owner = ETargets.TetherPoles }));

            // A single dictionary instance is passed to all three house generators below, so any
            // change to it reaches all three.
            Dictionary<string, object> hullParam = new Dictionary<string, object>() { { "hull", "trash5_mix" } };

            // SPAWN THE TRASH PIECES ONTO THE SCREEN IN THE SPARKY HOUSE
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                    new AGenLevel("sparkyHouse", 0.0f, 0, 5, 1, 1, HullManager.LoadAndInitTrashPieces, Level.GetTrailerSlum, Level.TrailerAttachLogic,
                        hullParam, new Dictionary<string, object>() { { "trailerChance", 1E8f }, { "tetherChance", 1E8f }, { "hull", "airstream" } }),
                    new AGenLevel("spikeHouse", (float)Math.PI, 5, 5, 1, 1, null, Level.GetTrailerSlum, Level.TrailerAttachLogic,
                        hullParam, new Dictionary<string, object>() { { "trailerChance", 1E8f }, { "tetherChance", 1E8f }, { "hull", "starshiner" } }),
                    new AGenLevel("spiroHouse", (float)Math.PI*0.5f, 0, 0, 1, 1, null, Level.GetTrailerSlum, Level.TrailerAttachLogic,
                        hullParam, new Dictionary<string, object>() { { "trailerChance", 1E8f }, { "tetherChance", 1E8f }, { "hull", "houseWithGarageBlue" } })
                ));

            // Passing null for both dictionaries and for the loader means slum pieces are made
            // only by GetTrailerSlum and TrailerAttachLogic, with no hull or chance settings.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                // GEN TRAILER SLUM PIECES IN THE SLUMS
                new AGenLevel("slums", 0.0f, 0, 0, 6, 6, null, Level.GetTrailerSlum, Level.TrailerAttachLogic, null, null, true)
                ));

            // All three world objects share one GEvent and one cloned trigger. Tumblers and
            // compacted trash go to the "slumsSuper" target, and crates go to "outskirtsSuper".
            if (spawnTrashObjects)
            {
                // GEN THE TRASH PROPERTY INTO THE LEVEL
                Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                    new AWObject(null, new ETargets("slumsSuper"), Vector2.Zero, WObjectData.SpaceTumbler, 1250, 1, 3),
                    new AWObject(null, new ETargets("slumsSuper"), Vector2.Zero, WObjectData.CompactedTrash, 1250, 0, 2),
                    new AWObject(null, new ETargets("outskirtsSuper"), Vector2.Zero, WObjectData.Crate, 1250, 1, 3)));
            }

            // GEN THE SATURN SIGN WHEEL
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                // GEN SATURN POLE SIGN
                new AWObject(null, new ETargets("saturnWheelSuper"), Vector2.Zero, WObjectData.SaturnWheelSign, 1250, 1, 1)));

            // This buff targets ETargets.Turrets, not the "turrets" name used above. Its
            // float.MaxValue duration makes the 50 environment protection permanent.
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                 // BUFF THE TURRETS WITH ENVIRONMENT PROTECTION
                 new ABuff(ETargets.Turrets, float.MaxValue, BuffManager.E_EnvProtection50)
                 ));
        }
        #endregion
    }
}
