/*
 * Assigns a path looked up by name in ClientManager.NamedPaths to entities. The local action
 * applies it to every target, and the remote action applies it to one given UID. An unknown name
 * does nothing.
 */
using CydeTia.Gameplay.WaypointSystem;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ASetPath : TargetableAction
    {
        public string Name;

        public ASetPath(ETargets targets, string name)
            : base(targets)
        {
            Name = name;
        }

        public override void DoActionLocal()
        {
            // Returns before the targets are gathered if the name is unknown.
            if (!ClientManager.NamedPaths.ContainsKey(Name))
                return;

            Targets.GetTargets(false);

            Path p = ClientManager.NamedPaths[Name];
            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                ClientManager.EByID[Targets.TargetUIDs[i]].SetPath(p);
            }
        }

        /// <summary>
        /// The entity comes from the uid argument, not from Targets.
        /// </summary>
        public override void DoActionRemote(ushort uid)
        {
            if (ClientManager.NamedPaths.ContainsKey(Name))
            {
                ClientManager.EByID[uid].SetPath(ClientManager.NamedPaths[Name]);
            }
        }

        public override void FinishedOnJoinLogic()
        {
            // Reruns the same lookup and assignment as the local action.
            DoActionLocal();
        }

        public override EventAction Clone()
        {
            return new ASetPath(Targets, Name);
        }

        public override string ToString()
        {
            return "[ASetPath] - Name: " + Name + ", Targets: " + ETargets.ToString(Targets);
        }
    }
}
