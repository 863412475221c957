/*
 * Models a map node that groups missions by ID, circles the map origin at a fixed radius, and
 * answers progress and unlock questions from MissionManager's missions and the pilot's bonus
 * records. Init places it with Update(0) and marks it live. Later Update calls take the map's
 * rotation and keep the previous position for velocity. A node unlocks only when every named
 * dependency node exists and is fully complete; an optional special-case delegate then decides.
 * The remaining members meet the animation, movement and location interfaces with fixed or
 * position-derived values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.GameStateManagement.Screens.UIScreens.MapScreens;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Missions
{
    public class MissionNode : IAnimated, IMoveable, ILocation
    {
        /// <summary>
        /// Holds the constructor's name even if Name is later changed; LegacyName exposes it
        /// read-only.
        /// </summary>
        private string _LegacyName;
        public string Name;
        public string Description;
        
        /// <summary>
        /// Order matters: first, last and next missions are chosen by position in this list.
        /// </summary>
        public List<ushort> MissionIDs;

        public float Radius;
        public float InitAngle;

        public Vector2 Position;
        public Vector2 LastPosition;

        public byte Live;
        public MissionNodeType Type;
        public bool IsLinear;
        /// <summary>
        /// Names of other nodes, looked up as keys in MapManager.MissionNodes.
        /// </summary>
        public string[] Dependencies;

        /// <summary>
        /// If another multi-node layout style comes along, this will allow for only
        /// a few select nodes that are integral to the layout process to have special
        /// unlock requirements.
        /// </summary>
        public OutDelegate<bool> SpecialCaseUnlock;

        public string LegacyName
        {
            get { return _LegacyName; }
        }

        public MissionNode(string name, float radius, float initAngleInDegrees, MissionNodeType type = MissionNodeType.Story, bool isLinear = true,
            params string[] dependencies)
        {
            _LegacyName = name;
            Name = name;
            MissionIDs = new List<ushort>();
            Radius = radius;
            // Stored in radians: 90 degrees becomes about 1.5708.
            InitAngle = MathHelper.ToRadians(initAngleInDegrees);
            Type = type;
            IsLinear = isLinear;
            Dependencies = dependencies;
        }

        public void Init()
        {
            Update(0);
            Live = 1;
        }

        public void Dispose()
        {
            Live = 0;
        }

        public void Update(float rotation)
        {
            // GetVelocity and GetVelocity2D use the gap between the saved and the new position.
            LastPosition = Position;
            float angle = InitAngle + rotation;

            Position.X = (float)Math.Cos(angle) * Radius;
            // Y is negated: with Radius 100 and an angle of 90 degrees the node sits at (0, -100).
            Position.Y = -(float)Math.Sin(angle) * Radius;
        }

        /// <summary>
        /// Checks the default true/false of each mission's completion
        /// and then returns the percent complete this node is.
        /// </summary>
        public float CompletionRatio()
        {
            if (MissionIDs.Count == 0)
            {
                // An empty node reports 0, so a node that names it as a dependency stays locked.
                return 0;
            }

            int completeCount = 0;
            for (int i = 0; i < MissionIDs.Count; i++)
            {
                if (MissionManager.Missions[MissionIDs[i]].Completed)
                {
                    completeCount++;
                }
            }

            // Three of four missions complete gives 0.75.
            return completeCount / (float)MissionIDs.Count;
        }

        public string GetDescription()
        {
            if (Description == null || Description == "")
            {
                return Name;
            }

            return Description;
        }

        public bool IsUnlocked()
        {
            bool unlocked = true;

            // No dependencies skips the loop; a missing or incomplete dependency returns false at
            // once.
            for (int i = 0; i < Dependencies.Length; i++)
            {
                if (MapManager.MissionNodes.Keys.Contains(Dependencies[i]))
                {
                    if (MapManager.MissionNodes[Dependencies[i]].CompletionRatio() < 1)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            // Consulted only after all dependencies pass; its result replaces the default true.
            if (unlocked && SpecialCaseUnlock != null)
            {
                return SpecialCaseUnlock();
            }

            return unlocked;
        }

        public Mission GetFirstIncompleteMission()
        {
            for (int i = 0; i < MissionIDs.Count; i++)
            {
                // Returns in list order; null when all are complete or the list is empty.
                if (!MissionManager.Missions[MissionIDs[i]].Completed)
                {
                    return MissionManager.Missions[MissionIDs[i]];
                }
            }

            return null;
        }

        public Mission GetNextMission(ushort currentMissionID)
        {
            // Stopping one short keeps i + 1 in range; a last or unknown ID yields null.
            for (int i = 0; i < MissionIDs.Count - 1; i++)
            {
                if (MissionIDs[i] == currentMissionID)
                {
                    return MissionManager.Missions[MissionIDs[i + 1]];
                }
            }

            return null;
        }

        public Mission GetFirstMission()
        {
            // Needs at least one mission ID; an empty list throws.
            return MissionManager.Missions[MissionIDs[0]];
        }

        public Mission GetLastMission()
        {
            return MissionManager.Missions[MissionIDs[MissionIDs.Count - 1]];
        }

        /// <summary>
        /// Marks every mission completed and unlocked, records the last mission as played, then
        /// saves. It needs a non-empty list, because GetLastMission is called.
        /// </summary>
        public void CompleteAllMissions()
        {
            for (int i = 0; i < MissionIDs.Count; i++)
            {
                MissionManager.Missions[MissionIDs[i]].Completed = true;
                MissionManager.Missions[MissionIDs[i]].Unlocked = true;
            }

            Pilot.SetMissionPlayedData(GetLastMission());
            MissionManager.SaveUnlockData();
        }

        /// <summary>
        /// Counts bonus keys whose highest completion is at least 0; missions without a bonus entry
        /// under their LegacyName add nothing.
        /// </summary>
        public int GetNumberOfCompleteBonuses()
        {
            int count = 0;
            for (int j = 0; j < MissionIDs.Count; j++)
            {
                Mission mission = MissionManager.Missions[MissionIDs[j]];
                if (Pilot.Bonuses.ContainsKey(mission.LegacyName))
                {
                    foreach (string key in Pilot.Bonuses[mission.LegacyName].Keys)
                    {
                        if (Pilot.GetHighestBonusCompletion(mission.LegacyName, key) >= 0)
                        {
                            count++;
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Counts every bonus key for this node's missions, whatever its completion.
        /// </summary>
        public int GetNumberOfBonuses()
        {
            int count = 0;
            for (int j = 0; j < MissionIDs.Count; j++)
            {
                Mission mission = MissionManager.Missions[MissionIDs[j]];
                if (Pilot.Bonuses.ContainsKey(mission.LegacyName))
                {
                    count += Pilot.Bonuses[mission.LegacyName].Keys.Count;
                }
            }

            return count;
        }

        public bool IsMultiplayer()
        {
            for (int j = 0; j < MissionIDs.Count; j++)
            {
                if (MissionManager.Missions[MissionIDs[j]].IsMultiplayer)
                {
                    return true;
                }
            }
            return false;
        }

        public List<Mission> GetMissions(InstanceBool<Mission> valid = null)
        {
            List<Mission> missions = new List<Mission>();

            if (valid == null)
            {
                // A null filter is replaced with one that accepts every mission.
                valid = ((Mission m) => { return true; });
            }

            for (int j = 0; j < MissionIDs.Count; j++)
            {
                Mission mission = MissionManager.Missions[MissionIDs[j]];
                if (valid(mission))
                {
                    missions.Add(mission);
                }
            }

            return missions;
        }

        public int IsLive()
        {
            return Live;
        }

        public ushort GetUID()
        {
            return 0;
        }

        public Ray GetSurfaceRay()
        {
            // A random ray on a sphere at the node's 3D position, sized by GetRadius, drawn from
            // the particle random source.
            return MathUtil.GetRandomRayOnSphere(new BoundingSphere(GetPosition(), GetRadius()), ParticleCreator.Rand);
        }

        public float Visibility()
        {
            return 1;
        }

        public Vector3 GetVelocity()
        {
            // Map Y becomes world Z: a per-update move of (2, 0) with a reciprocal of 60 gives
            // (120, 0, 0).
            return new Vector3(Position.X - LastPosition.X, 0, Position.Y - LastPosition.Y) * ClientManager.TimeSmoothReciprocal;
        }

        public Vector2 GetVelocity2D()
        {
            return (Position - LastPosition) * ClientManager.TimeSmoothReciprocal;
        }

        /// <summary>
        /// Ignores the value; only Update moves the node.
        /// </summary>
        public void SetVelocity(Vector3 velocity)
        {
            
        }

        public float GetRadius()
        {
            // Shared by all nodes and taken from the map screen; it is unrelated to the orbit
            // Radius field.
            return UniverseMapScreen.NodeScale;
        }

        public float GetApproximateVolume()
        {
            return 1;
        }

        public float GetApproximateSurfaceArea()
        {
            return 1;
        }

        public Vector3 GetPosition()
        {
            return new Vector3(Position.X, 0, Position.Y);
        }

        public Vector2 GetPosition2D()
        {
            return Position;
        }

        public Vector2 GetFaceDirection()
        {
            return Vector2.UnitX;
        }

        public float GetRotation()
        {
            return 0;
        }
    }
}
