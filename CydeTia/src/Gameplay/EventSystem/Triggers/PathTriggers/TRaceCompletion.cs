/*
 * Fires when enough targets finish the required number of laps on the path named raceTrack. On
 * each update, every live target's last completed waypoint is advanced by probing the next
 * NumWPForwardCheck waypoint pairs ahead of it, and a lap counts when that index wraps below its
 * previous value. Targets that reach NumLapsNeeded are removed after the scan and counted in
 * NumTargetsFinished. The trigger returns true once that count reaches
 * NumTargetsCompletedToTrigger. The AddTarget and RemoveTarget overrides keep the per-target
 * waypoint and lap dictionaries in step with ActiveTargets.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Triggers.PathTriggers
{
    public class TRaceCompletion : TPath
    {
        public int NumLapsNeeded;
        public Dictionary<ushort, int> LastCompleteWaypoint;
        public Dictionary<ushort, int> NumLapsCompleted;
        public int NumWPForwardCheck;

        public int NumTargetsFinished;
        public List<ushort> TargetsFinishedThisUpdate;

        public float CreationTime;
        public TRaceCompletion(ETargets targets, int numLapsNeeded = 1, int numWPForwardCheck = 3, ushort numTargetsCompletedToTrigger = 1)
            : base(targets, "raceTrack", numTargetsCompletedToTrigger)
        {   
            NumLapsNeeded = numLapsNeeded;
            NumWPForwardCheck = numWPForwardCheck;
        }
        
        public override void Initialize()
        {
            // These collections are created before base.Initialize because it calls AddTarget,
            // which writes into both dictionaries.
            NumTargetsFinished = 0;
            TargetsFinishedThisUpdate = new List<ushort>();
            LastCompleteWaypoint = new Dictionary<ushort, int>();
            NumLapsCompleted = new Dictionary<ushort, int>();
            CreationTime = ClientManager.TotalElapsedGameTimeSeconds;

            base.Initialize();
        }
        public override bool Update()
        {
            // No progress is tracked until the race path exists, either found at initialization or
            // delivered later through OnPathAdd.
            if (Path == null)
            {
                return false;
            }
            for (int i = 0; i < ActiveTargets.Count; i++)
            {
                Entity e = ClientManager.EByID[ActiveTargets[i]];

                if (e.Live == 1)
                {
                    int oldWaypoint = LastCompleteWaypoint[e.UID];
                    int latestWaypoint = oldWaypoint;

                    int waypoint = oldWaypoint + 1;
                    int nextNWaypoint = oldWaypoint + 2;
                    // For example, with 10 waypoints, last completed 8 and NumWPForwardCheck 3,
                    // the pairs (9,0), (0,1) and (1,2) are probed, and the last touched waypoint
                    // wins.
                    for (int j = 0; j < NumWPForwardCheck; j++)
                    {
                        waypoint %= Path.Waypoints.Length;
                        nextNWaypoint %= Path.Waypoints.Length;
                        bool touched = false;
                        Path.CheckBetweenWaypointSetAndWaypointSet(e.Position2D, e.BoundingSphere.Radius, 
                            Path.Waypoints[waypoint], Path.Waypoints[nextNWaypoint],
                            out touched);
                        if (touched)
                        {
                            latestWaypoint = waypoint;
                        }
                        waypoint++;
                        nextNWaypoint++;
                    }
                    // A touch further ahead within the window is accepted, so a target need not
                    // touch every waypoint in order.
                    LastCompleteWaypoint[e.UID] = latestWaypoint;
                    //if we went all the waypoints, then it wrapped back around to zero, and a lap was finished
                    if (oldWaypoint > latestWaypoint)
                    {
                        NumLapsCompleted[e.UID]++;
                        // Only the local ship gets a message, which shows the seconds elapsed
                        // since Initialize rounded to 0.01 and the laps done as a fraction of the
                        // laps needed.
                        if (e.UID == ClientManager.LocalShip.UID)
                        {
                            string showTime = "Time: " + MathUtil.RoundToNearestMultipleOf(ClientManager.TotalElapsedGameTimeSeconds - CreationTime, 0.01f);
                            UIManager.AddCompletionMessage("Lap Completed: " + NumLapsCompleted[e.UID] + "/" + NumLapsNeeded, 
                                null, (NumLapsCompleted[e.UID] / (float)NumLapsNeeded), showTime,
                                null, SBType.KillStreaks);
                        }           
                        if (NumLapsCompleted[e.UID] >= NumLapsNeeded)
                        {
                            // Removal is deferred because RemoveTarget changes ActiveTargets while
                            // the loop above iterates it.
                            TargetsFinishedThisUpdate.Add(e.UID);
                        }            
                    }
                }
            }

            // Iterating backwards lets RemoveAt clear the list by index without skipping entries.
            for (int i = TargetsFinishedThisUpdate.Count - 1; i >= 0; i--)
            {
                NumTargetsFinished++;

                RemoveTarget(TargetsFinishedThisUpdate[i]);
                TargetsFinishedThisUpdate.RemoveAt(i);
            }

            if (NumTargetsFinished >= NumTargetsCompletedToTrigger)
            {
                Progress = 1;
                return true;
            }
            Progress = 0;
            return false;
        }

        private int GetPlaceBasedOnLapCompletion(int numLap, ushort uid)
        {
            // Place is one plus the number of other tracked targets with at least numLap laps; for
            // example, others at 2, 3 and 1 laps with numLap 2 give place 3. Finished targets are
            // no longer in NumLapsCompleted.
            int place = 1;
            foreach (ushort u in NumLapsCompleted.Keys)
            {
                if (u != uid && NumLapsCompleted[u] >= numLap)
                {
                    place++;
                }
            }
            return place;
        }


        protected override void AddTarget(ushort uid)
        {
            base.AddTarget(uid);

            // Dictionary.Add throws if the uid is already tracked.
            LastCompleteWaypoint.Add(uid, 0);
            NumLapsCompleted.Add(uid, 0);
        }
        protected override void RemoveTarget(ushort uid)
        {
            base.RemoveTarget(uid);

            LastCompleteWaypoint.Remove(uid);
            NumLapsCompleted.Remove(uid);
        }

        public override EventTrigger Clone()
        {
            // Per-target state is not copied; the clone rebuilds it in Initialize.
            return new TRaceCompletion(Targets, NumLapsNeeded, NumWPForwardCheck, NumTargetsCompletedToTrigger);
        }
        public override void Reset()
        {
            base.Reset();
        }
        public override string ToString()
        {
            return CommonToString("TRaceCompletion");
        }
    }
}
