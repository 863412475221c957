using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Util.DataStructures;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    /// <summary>
    /// Represents a trigger that goes off when certain targets are connected
    /// </summary>
    public class TConnect : EventTrigger
    {
        //Keeps every entity already visited while searching for a connection between a pair
        static List<Entity> MasterList = new List<Entity>();

        //Pooled list used for new list creations. The contents of the lists don't matter due to their
        //nature, use them as needed
        static PooledList<List<Entity>> PooledLists = new PooledList<List<Entity>>(25, () => { return new List<Entity>(); }, true, null, null, null, a => a.Clear());

        /// <summary>
        /// Target entities to monitor connections
        /// </summary>
        public ETargets Targets;

        /// <summary>
        /// Method that waks the entire tree depth of an entity
        /// Store base entities into return list. Overload from child
        /// </summary>
        public DoubleInstanceMethod<Entity, List<Entity>> Branch;

        //Total amount in seconds the targets must be connected before the event goes off
        float TimeRequired;

        //Total elpased time in seconds that targets have been connected in any way
        float ElapsedTime;

        //Amount in seconds to wait before checking
        float TickInterval;

        //Amount of time so far that has been spent between checks
        float ElapsedTickInterval;

        /// <summary>
        /// Instainiates a new instance of the connect trigger
        /// </summary>
        /// <param name="targets">Target entities to monitor connections</param>
        /// <param name="branch">Method that walks entities</param>
        /// <param name="timeRequired">Seconds the targets must be connected</param>
        /// <param name="tickInterval">Seconds to wait between checks</param>
        public TConnect(ETargets targets, DoubleInstanceMethod<Entity, List<Entity>> branch, float timeRequired=0, float tickInterval=0)
        {
            this.Targets = targets;
            this.Branch = branch;
            // TimeRequired is kept above zero, which prevents Progress from dividing by zero.
            // Likewise, a TickInterval of at least Epsilon means a check happens on each update.
            this.TimeRequired = Math.Max(timeRequired, MathUtil.Epsilon);
            this.TickInterval = Math.Max(tickInterval, MathUtil.Epsilon);
        }

        public override void Reset()
        {
            this.ElapsedTime = 0;
            this.ElapsedTickInterval = 0;
            base.Reset();
        }

        /// <summary>
        /// Updates the trigger with the passage of time
        /// </summary>
        public override bool Update()
        {
            //Update targets
            Targets.GetTargets(true);
            ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;
            if (ElapsedTickInterval >= TickInterval)
            {
                // Connected time grows one whole interval at a time. Any single pair that is not
                // connected resets it to zero.
                ElapsedTime += ElapsedTickInterval;
                ElapsedTickInterval = 0;
                for (int i = 0; i < Targets.TargetUIDs.Count; i++)
                {
                    Entity left = ClientManager.EByID[Targets.TargetUIDs[i]];
                    for (int j = i + 1; j < Targets.TargetUIDs.Count; j++)
                    {
                        Entity right = ClientManager.EByID[Targets.TargetUIDs[j]];
                        if (!Search(left, right)) { ElapsedTime = 0; }
                        // The visited list and the pooled lists are reset after each pair, so one
                        // pair's search never hides entities from the next.
                        MasterList.Clear();
                        PooledLists.Clear();
                    }
                }
            }
            this.Progress = ElapsedTime / TimeRequired;
            return base.Update();
        }

        /// <summary>
        /// Performs a recursive tree search, determining if there is a connection
        /// between the start and end branch. Visited entities are recorded so they are parsed once.
        /// </summary>
        /// <param name="s">Start entity</param>
        /// <param name="e">End entity</param>
        /// <returns>True if connected, false otherwise</returns>
        private bool Search(Entity s, Entity e)
        {

            // Reaching the end entity, or starting on it, counts as connected.
            if (s == e)
            {
                return true;
            }
            List<Entity> sources = PooledLists.Unpool();
            Branch(s, sources);
            for (int i = sources.Count - 1; i >= 0; i--)
            {
                // Neighbours already visited are dropped. This prevents endless recursion on
                // cyclic links.
                if (MasterList.Contains(sources[i])) { sources.RemoveAt(i); }
            }
            // All new neighbours are marked before any recursion, so siblings are not expanded
            // again deeper in the tree.
            for (int i = 0; i < sources.Count; i++) { MasterList.Add(sources[i]); }
            for (int i = 0; i < sources.Count; i++)
            {
                if (Search(sources[i], e)) return true;
            }
            return false;
        }

        #region Clone
        /// <summary>
        /// Creates a deeply cloned copy of this trigger
        /// </summary>
        /// <returns>Cloned copy of this trigger</returns>
        public override EventTrigger Clone()
        {
            return new TConnect(this.Targets, this.Branch, this.TimeRequired, this.TickInterval);
        }
        #endregion
    }
}
