/*
 * An event action that runs a supplied delegate on entities: locally on every entity its targets
 * resolve to, and remotely on the single entity whose UID arrives. ForceSynch is kept as given and
 * copied by Clone.
 */
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem.Actions
{
	public class ATGen : TargetableAction
	{
	    public InstanceMethod<Entities.Entity> Action;

	    public ATGen(ETargets targets, InstanceMethod<Entities.Entity> action, bool forceSynch = false)
            : base(targets)
		{
		    Action = action;
		    ForceSynch = forceSynch;
		}
		
		public override void DoActionLocal()
		{
            Targets.GetTargets();
		    for (int i = 0; i < Targets.TargetUIDs.Count;i++)
            {
                // Each UID is looked up in ClientManager.EByID before the delegate runs.
                Action(ClientManager.EByID[Targets.TargetUIDs[i]]);
            }
		}

        public override void DoActionRemote(ushort uid)
        {
            // The remote path skips target resolution and uses only the given UID.
            Action(ClientManager.EByID[uid]);
        }

        public override EventAction Clone()
		{
		    return new ATGen(Targets, Action, ForceSynch);
		}

        public override string ToString()
		{
            return "[ATGen] - Targets: " + ETargets.ToString(Targets) + ", ForceSynch: " + ForceSynch;
		}
	}
}
