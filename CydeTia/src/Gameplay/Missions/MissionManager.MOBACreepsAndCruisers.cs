/*
 * Registers MOBA-mode setup on the shared static Events list, which every method here appends
 * GEvent objects to rather than acting directly, so all behaviour happens later when the event
 * system evaluates those triggers. AddMOBACreepLogic adds three events: an opening drone spawn, a
 * timed wave whose drone tier depends on how many killTarget entities are still alive, and a
 * handler that attaches each new drone to its nearest spawner. AddMOBACruiserLogic adds a scow,
 * cruiser and gunboat for one faction, each unlocked by a higher kill count, and calls
 * AddMOBACruiserSpawnPointLogic after each one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Triggers;

namespace CydeTia.Gameplay.Missions
{
    using System;
    using CydeTia.Gameplay.Buffs;
    using CydeTia.Gameplay.Buffs.BaseTypes;
    using CydeTia.Gameplay.EventSystem;
    using CydeTia.Util;
    using CydeTia.Graphics.ThreeDimensional.Models;
    using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
    using CydeTia.Gameplay.EventSystem.Triggers;
    using CydeTia.Gameplay.EventSystem.Actions;
    using CydeTia.Gameplay.Factions;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// The mission manager.
    /// </summary>
    public static partial class MissionManager
    {
        /// <summary>
        /// The add moba creep logic.
        /// </summary>
        /// <param name="killTarget">
        /// The kill target.
        /// </param>
        /// <param name="spawnTarget">
        /// The spawn target.
        /// </param>
        /// <param name="spawnFaction">
        /// The spawn faction.
        /// </param>
        /// <param name="spawnedTarget">
        /// The spawned target.
        /// </param>
        /// <param name="clampTarget">
        /// The clamp target.
        /// </param>
        private static void AddMOBACreepLogic(ETargets killTarget, ETargets spawnTarget, FactionType spawnFaction, ETargets spawnedTarget, ETargets clampTarget)
        {
            // Seconds given to TTime for the wave event below; changing it changes how often the
            // tiered drone spawn is evaluated.
            const float CreepDelay = 45f;

            const byte Drone2Threshold = 3;

            const byte Drone3Threshold = 6;

            // Every drone template gets the same level; tiers differ only in hull name, spawn
            // radius and the buffs applied afterwards.
            const byte DroneLevel = 4;

            const float SpawnDamage = 2f;

            // Passed as both radius arguments of each template; tier n adds SpawnRing n times: MK
            // I 0.525, MK II 0.65, MK III 0.775, MK IV 0.9.
            const float SpawnRadius = 0.525f;

            const float SpawnRing = 0.125f;

            const float SpawnSpeed = 0.75f;

            const float SpawnSpeedMax = 150f;

            // Cap passed as MaxEntityClamp on clampTarget for every timed wave spawn; the opening
            // spawn below sets no clamp.
            const byte MaxCount = 30;

            Events.Add(
                new GEvent(
                    null,
                    0,
                    1,
                    new TSpawn(ETargets.Manned),
                    new ASpawnTemplateEntity(
                        null,
                        spawnTarget,
                        Vector2.Zero,
                        spawnFaction,
                        true,
                        1,
                        SpawnDamage,
                        SpawnSpeed,
                        0.5f,
                        SpawnRadius,
                        SpawnRadius,
                        1f,
                        DroneLevel,
                        SpawnSpeedMax,
                        0f,
                        EntityManager.AI_MOBA,
                        HullManager.DH(HullManager.D_Dronebee, "Drone MK I"))
                    {
                        SetEntityNameToTemplateName = true
                    }));

            Events.Add(
                new GEvent(
                    null,
                    0,
                    0,
                    new TTime(CreepDelay),
                    new ABranch(
                        () => killTarget.GetNumberLiving() > 9 - Drone2Threshold,
                        new APack(
                            new ASpawnTemplateEntity(
                                null,
                                spawnTarget,
                                Vector2.Zero,
                                spawnFaction,
                                true,
                                1,
                                SpawnDamage,
                                SpawnSpeed,
                                0.5f,
                                SpawnRadius,
                                SpawnRadius,
                                1f,
                                DroneLevel,
                                SpawnSpeedMax,
                                0f,
                                EntityManager.AI_MOBA,
                                HullManager.DH(HullManager.D_Dronebee, "Drone MK I"))
                            {
                                MaxEntityTarget = clampTarget,
                                MaxEntityClamp = MaxCount,
                                SetEntityNameToTemplateName = true
                            }),
                        new ABranch(
                            () => killTarget.GetNumberLiving() > 9 - Drone3Threshold,
                            new APack(
                                new ASpawnTemplateEntity(
                                    null,
                                    spawnTarget,
                                    Vector2.Zero,
                                    spawnFaction,
                                    true,
                                    1,
                                    SpawnDamage,
                                    SpawnSpeed,
                                    0.5f,
                                    SpawnRadius + SpawnRing,
                                    SpawnRadius + SpawnRing,
                                    1f,
                                    DroneLevel,
                                    SpawnSpeedMax,
                                    0f,
                                    EntityManager.AI_MOBA,
                                    HullManager.DH(HullManager.D_Dronebee, "Drone MK II"))
                                {
                                    MaxEntityTarget = clampTarget,
                                    MaxEntityClamp = MaxCount,
                                    SetEntityNameToTemplateName = true
                                },
                                new ABuff(spawnedTarget, float.MaxValue, BuffManager.S_BHD1)),
                            new ABranch(
                                () => killTarget.GetNumberLiving() > 0,
                                new APack(
                                    new ASpawnTemplateEntity(
                                        null,
                                        spawnTarget,
                                        Vector2.Zero,
                                        spawnFaction,
                                        true,
                                        1,
                                        SpawnDamage,
                                        SpawnSpeed,
                                        0.5f,
                                        SpawnRadius + SpawnRing * 2,
                                        SpawnRadius + SpawnRing * 2,
                                        1f,
                                        DroneLevel,
                                        SpawnSpeedMax,
                                        0f,
                                        EntityManager.AI_MOBA,
                                        HullManager.DH(HullManager.D_Dronebee, "Drone MK III"))
                                    {
                                        MaxEntityTarget = clampTarget,
                                        MaxEntityClamp = MaxCount,
                                        SetEntityNameToTemplateName = true
                                    },
                                    new ABuff(spawnedTarget, float.MaxValue, BuffManager.S_BHD1, BuffManager.S_BHD2)),
                                new APack(
                                    new ASpawnTemplateEntity(
                                        null,
                                        spawnTarget,
                                        Vector2.Zero,
                                        spawnFaction,
                                        true,
                                        1,
                                        SpawnDamage,
                                        SpawnSpeed,
                                        0.5f,
                                        SpawnRadius + SpawnRing * 3,
                                        SpawnRadius + SpawnRing * 3,
                                        1f,
                                        DroneLevel,
                                        SpawnSpeedMax,
                                        0f,
                                        EntityManager.AI_MOBA,
                                        HullManager.DH(HullManager.D_Dronebee, "Drone MK IV"))
                                    {
                                        MaxEntityTarget = clampTarget,
                                        MaxEntityClamp = MaxCount,
                                        SetEntityNameToTemplateName = true
                                    },
                                    new ABuff(spawnedTarget, float.MaxValue, BuffManager.S_BHD1, BuffManager.S_BHD2, BuffManager.S_BHD3)))))));

            // Runs on every spawn into spawnedTarget, including drones from both events above, so
            // each new drone is handed to a spawner entity.
            Events.Add(
                new GEvent(
                    null,
                    0,
                    0,
                    new TSpawn(spawnedTarget),
                    new ATGen(
                        spawnedTarget,
                        (e) =>
                            {
                                // Finds the spawnTarget entity closest to the new drone's 2D
                                // position; the true argument is passed through unchanged.
                                var nearest = spawnTarget.GetNearestToPoint(e.Position2D, true);
                                // An ID of 0 is treated as "no spawner found", and the drone is
                                // then left unattached.
                                if (nearest != 0)
                                {
                                    // Looks the spawner up by ID and registers the drone as one of
                                    // its active entities; both flags are passed as false.
                                    ClientManager.EByID[nearest].AddActiveEntity(e, false, false);
                                }
                            },
                        false)));
        }

        /// <summary>
        /// The add moba cruiser logic.
        /// </summary>
        /// <param name="killTarget">
        /// The kill target.
        /// </param>
        /// <param name="spawnFaction">
        /// The spawn faction.
        /// </param>
        /// <param name="offsetX">
        /// The offset x.
        /// </param>
        private static void AddMOBACruiserLogic(ETargets killTarget, FactionType spawnFaction, float offsetX)
        {
            Vector3 initVel;
            // Any faction other than Runners falls through to the CIR targets and the "cirCruiser"
            // path name.
            var isRunner = spawnFaction == FactionType.Runners;
            var scow = isRunner ? ETargets.RunnerScow : ETargets.CIRScow;
            var scowStructures = isRunner ? ETargets.RunnerScowStructures : ETargets.CIRScowStructures;
            var cruiser = isRunner ? ETargets.RunnerCruiser : ETargets.CIRCruiser;
            var cruiserStructures = isRunner ? ETargets.RunnerCruiserStructures : ETargets.CIRCruiserStructures;
            var gunboat = isRunner ? ETargets.RunnerGunboat : ETargets.CIRGunboat;
            var gunboatStructures = isRunner ? ETargets.RunnerGunboatStructures : ETargets.CIRGunboatStructures;
            var cruiserPath = isRunner ? "runnerCruiser" : "cirCruiser";
            // All three vessels share this point, 1250 units past Boundaries.Top at the given X
            // offset, plus the same heading and starting velocity.
            var spawnPoint = new Vector2(offsetX, Boundaries.Top + 1250f);
            // Captured by the velocity lambdas below and applied after each vessel spawns, giving
            // an initial push of 85 along negative Z.
            initVel = new Vector3(0, 0, -85);
            // Heading in radians (a quarter turn) handed to every spawn action.
            var spawnRad = (float)(Math.PI / 2.0);

            #region Scow
            // Scow stage, triggered by the kill condition on killTarget with count 2. After
            // spawning it sets the velocity, buffs the structures with two HP boosts and a damage
            // boost, then calls FullRecover; recovery comes after the buff so structures start at
            // the raised maximum, not their old health.
            Events.Add(new GEvent(null, 0, 1, new TKill(killTarget, 2, null, null),
                new ASpawnScow(spawnPoint, spawnRad, spawnFaction, 4f, "scow", null, false),
                new ATGen(scow, e => e.SetVelocity(initVel), false),
                new ABuff(scowStructures, float.MaxValue, BuffManager.S_HPBoost500,
                        BuffManager.S_HPBoost300, BuffManager.S_DamageDealtEnhance50),
                new ATGen(scowStructures, e => e.FullRecover(false), false),
                new ASetPath(scow, cruiserPath)));

            // Registers the spawn-point watcher for the scow target; it only becomes active once
            // the scow spawns.
            AddMOBACruiserSpawnPointLogic(scow);
            #endregion

            #region Cruiser
            // Cruiser stage, with the action pack first and two triggers: a kill count of 5 on
            // killTarget and a count-0 kill trigger on the scow's structures, tying this stage to
            // the scow. Its buffs omit the +300 HP boost the scow receives.
            Events.Add(new GEvent(null, 0, 1, new APack(
                new ASpawnCarrier(spawnPoint, spawnRad, spawnFaction, 1f, "carrier", null, false, true, 1f),
                new ATGen(cruiser, e => e.SetVelocity(initVel), false),
                new ABuff(cruiserStructures, float.MaxValue, BuffManager.S_HPBoost500, BuffManager.S_DamageDealtEnhance50),
                new ATGen(cruiserStructures, e => e.FullRecover(false), false),
                new ASetPath(cruiser, cruiserPath)),

                new TKill(killTarget, 5, null, null), new TKill(scowStructures, 0, null, null)));
            AddMOBACruiserSpawnPointLogic(cruiser);
            #endregion

            #region Gunboat
            // Gunboat stage, mirroring the cruiser with a kill count of 8 and a count-0 kill
            // trigger on the cruiser's structures, so the stages follow scow, then cruiser, then
            // gunboat.
            Events.Add(new GEvent(null, 0, 1, new APack(
                new ASpawnGunboat(spawnPoint, spawnRad, spawnFaction, 0.333f, "gunboat", null, false, 1f),
                new ATGen(gunboat, e => e.SetVelocity(initVel), false),
                new ABuff(gunboatStructures, float.MaxValue, BuffManager.S_HPBoost500, BuffManager.S_DamageDealtEnhance50),
                new ATGen(gunboatStructures, e => e.FullRecover(false), false),
                new ASetPath(gunboat, cruiserPath)),

                new TKill(killTarget, 8, null, null), new TKill(cruiserStructures, 0, null, null)));
            AddMOBACruiserSpawnPointLogic(gunboat);
            #endregion
        }


        /// <summary>
        /// The add moba cruiser spawn point logic.
        /// </summary>
        /// <param name="cruiser">
        /// The cruiser.
        /// </param>
        private static void AddMOBACruiserSpawnPointLogic(ETargets cruiser)
        {
            // On spawn of the given vessel target, adds a nested event watching a rectangle
            // spanning Boundaries.Size.X at 1800 units before Boundaries.Top. When the vessel
            // meets that rectangle, each entity in the target is cast to AI_SuperEntity and
            // CreateDefaultSpawnPoint is called, so every member of the target must be an
            // AI_SuperEntity.
            Events.Add(new GEvent(null, 0, 1, new TSpawn(cruiser), new AEvent(
                new GEvent(null, 0, 1, new TBRect(new Vector2(0, Boundaries.Top - 1800), Vector2.UnitX, Boundaries.Size.X, 1, cruiser, 1, false, true), new ATGen(
                    cruiser, 
                    (e) => ((AI_SuperEntity)e).CreateDefaultSpawnPoint(),
                    false)))));
        }
    }
}
