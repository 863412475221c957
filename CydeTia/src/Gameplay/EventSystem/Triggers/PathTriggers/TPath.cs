/*
 * Base for triggers that track entities along a named waypoint path. Initialize subscribes to the
 * path-added, entity-added and entity-removed events and seeds ActiveTargets from the current
 * Targets selection through the virtual AddTarget. It takes the path from ClientManager.NamedPaths
 * if the path already exists and otherwise waits for OnPathAdd. Subclasses extend AddTarget and
 * RemoveTarget to keep per-target state in step with ActiveTargets, and Dispose removes the event
 * handlers.
 */
using System.Collections.Generic;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.WaypointSystem;

namespace CydeTia.Gameplay.EventSystem.Triggers.PathTriggers
{
    public abstract class TPath : EventTrigger
    {
        public ETargets Targets;
        public string PathName;
        public Path Path;
        public List<ushort> ActiveTargets;
        public ushort NumTargetsCompletedToTrigger;

        public TPath(ETargets targets, string pathName, ushort numTargetsCompletedToTrigger = 1)
        {
            Targets = targets;
            PathName = pathName;
            NumTargetsCompletedToTrigger = numTargetsCompletedToTrigger;
        }
        public override void Initialize()
        {
            ActiveTargets = new List<ushort>();
            
            EventManager.OnPathAdd += OnPathAdd;
            EventManager.OnEntityAdded += OnEntityAdd;
            EventManager.OnEntityRemoved += OnEntityRemoval;

            // AddTarget is virtual, so subclasses must create their per-target collections before
            // calling base.Initialize.
            Targets.GetTargets(false);

            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                AddTarget(Targets.TargetUIDs[i]);
            }

            if (ClientManager.NamedPaths.ContainsKey(PathName))
            {
                Path = ClientManager.NamedPaths[PathName];
            }

            // Targets.TargetUIDs is cleared once copied, and from here on ActiveTargets is the
            // tracked set.
            Targets.TargetUIDs.Clear();

            base.Initialize();
        }
        public override void Dispose()
        {
            EventManager.OnPathAdd -= OnPathAdd;
            EventManager.OnEntityAdded -= OnEntityAdd;
            EventManager.OnEntityRemoved -= OnEntityRemoval;

            base.Dispose();
        }
        public void OnPathAdd(string pathName, Path path)
        {
            // Only the first matching path is taken, and the name match ignores case.
            if (Path == null && string.Compare(pathName, PathName, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                Path = path;
            }
        }
        public void OnEntityAdd(ushort uid)
        {
            if (Targets.CheckValid(ClientManager.EByID[uid], false))
            {
                AddTarget(uid);
            }
        }
        public void OnEntityRemoval(ushort uid)
        {
            // The Contains check stops RemoveTarget overrides from running for entities that were
            // never tracked.
            if(ActiveTargets.Contains(uid))
            {
                RemoveTarget(uid);
            }
        }
        protected virtual void AddTarget(ushort uid)
        {
            ActiveTargets.Add(uid);
        }
		protected virtual void RemoveTarget(ushort uid)
        {
            ActiveTargets.Remove(uid);
        }
        protected string CommonToString(string name)
        {
            return "[" + name + "] - Targets: " + ETargets.ToString(Targets) + ", PathName: " + PathName + ", CompletionsRequired: " + NumTargetsCompletedToTrigger;
        }
    }
}
