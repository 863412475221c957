/*
 * Registers mission events in the shared Events list: a timed speed buff with an after-image trail
 * for entities spawning after kills, waypoint priority changes when a structure is killed, and
 * wide-arc paths created from towers. Each helper only appends trigger/action pairs; none of its
 * effects happen until those events fire.
 */
using System;
using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region MISSION RECIPE LOGIC

        /// <summary>
        /// Nests a spawn-triggered event inside the kill event, so the buff is armed by kills of
        /// the kill target and then applied to the buff target when it spawns.
        /// </summary>
        private static void AddAdvancedDeploymentLogic(ETargets kill, ETargets buff) {
            // Shared by the buff and the after-image generator so the trail lasts exactly as long
            // as the speed boost.
            float advDepDur = 7f;

            Events.Add(new GEvent
                (null, 0, 1, // Multi event - than kill
                    new TKill(kill, 4),
                    new AEvent(new GEvent(// Spawn
                        null, 0, 0,
                        new TSpawn(buff),
                        new ABuff(buff, advDepDur, BuffManager.S_PowerToEngineSpeedEnhance),
                        new ACue3D(SBType.Ability, "speedUp", buff, Vector3.Zero, true),
                        new ATGen(buff, e => {
                            ClientManager.AddDistanceBasedAfterImageGenerator(e, advDepDur, 0.35f, 1.0f, e.GetHull().DefaultScale * 2f);
                        }, false)
                        ))));
        }
        
        /// <summary>
        /// Both priority values scale together; with multiplier 2 each becomes 1.0, and with the
        /// default 1.0 each stays 0.5.
        /// </summary>
        private static void MOBAStructurePriorityLogic(ETargets killed, ETargets effected, float multiplier = 1.0f) {
            Events.Add(new GEvent
                (null, 0, 0, // Kill - Lower Waypoint Priority
                    new TKill(killed),
                    new APriorityAdjust(effected, 0.5f * multiplier, 0.5f * multiplier)));
        }

        /// <summary>
        /// Both events build the same path, once at mission start and again whenever the tower
        /// target is killed.
        /// </summary>
        private static void MOBATowerPathLogic(ETargets tower, ETargets towerLiving, 
            params FactionType[] factions)
        {
            Events.Add(new GEvent
                (null, 0, 1, // Multi event - spawn path / set 2nd spawn
                    new TTime(0), // Done at mission start
                    new ATGen(towerLiving, e =>
                        { // Add special path with wide arc
                            // The time value falls from MissionFadeInTime at the map centre to 0
                            // at the side edge, using |X| over half the boundary width raised to
                            // 0.4; at a quarter width, 0.5^0.4 ≈ 0.76 gives about 24% of
                            // MissionFadeInTime. The path arcs through 4 points on a radius-500
                            // circle around the origin.
                            ClientManager.AddPath(new DynamicPath(e, factions,
                                MathHelper.Lerp(MissionFadeInTime, 0,
                                    (float)Math.Pow(Math.Abs(e.Position2D.X) /
                                        (CurrentMission.Boundaries.Size.X * 0.5f), 0.4)),
                                0, true, 165f,
                                MathUtil.CreatePointsOnCircle(Vector2.Zero, 500, 4, 1)));
                        }, true)));

            // Rebuilds the path for the living towers after a tower kill, with the same timing
            // formula.
            Events.Add(
                new GEvent(null, 0, 0,
                    new TKill(tower),
                    new ATGen(towerLiving, e => {
                        ClientManager.AddPath(new DynamicPath(e, factions,
                                MathHelper.Lerp(MissionFadeInTime, 0,
                                    (float)Math.Pow(Math.Abs(e.Position2D.X) /
                                        (CurrentMission.Boundaries.Size.X * 0.5f), 0.4)),
                                0, true, 165f,
                                MathUtil.CreatePointsOnCircle(Vector2.Zero, 500, 4, 1)));
                    }, false)
                ));
        }

        #endregion
    }
}
