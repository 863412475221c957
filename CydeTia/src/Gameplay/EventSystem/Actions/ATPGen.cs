/*
 * Event action that runs a two-entity method on every owner and target pair. Both sets are
 * resolved first, then Action is invoked once per pair, for example 2 owners and 3 targets give 6
 * calls. An empty set gives none. Clone shares the same references.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ATPGen : EventAction
    {
        public ETargets Owners;
        public ETargets Targets;
        public DoubleInstanceMethod<Entity, Entity> Action;

        public ATPGen(ETargets owners, ETargets targets, DoubleInstanceMethod<Entity, Entity> action)
        {
            Owners = owners;
            Targets = targets;
            Action = action;
        }

        public override void DoActionLocal()
        {
            Owners.GetTargets(false);
            Targets.GetTargets(false);
            for (int i = 0; i < Owners.TargetUIDs.Count; i++)
            {
                for (int j = 0; j < Targets.TargetUIDs.Count; j++)
                {
                    Action.Invoke(ClientManager.EByID[Owners.TargetUIDs[i]], ClientManager.EByID[Targets.TargetUIDs[j]]);
                }
            }
        }

        public override EventAction Clone()
        {
            return new ATPGen(Owners, Targets, Action);
        }

        public override string ToString()
        {
            return "[ATPGen] - Owners: " + ETargets.ToString(Owners) + ", Targets: " + ETargets.ToString(Targets);
        }
    }
}
