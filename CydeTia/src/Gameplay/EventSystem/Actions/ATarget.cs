/*
 * Makes entities aim at a target when the action runs. Both target sets are refreshed first. Each
 * entity in Targeters then gets the first resolved target, both through SetPlayerTarget and
 * through its TargetUID field.
 */
using CydeTia.GameStateManagement.Screens.UIScreens;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ATarget : TargetableAction
    {
        public ETargets Targeters;

        public ATarget(
            ETargets targeters,
            ETargets targets)
            : base(targets)
        {
            Targeters = targeters;
        }

        #region Main Methods

        public override void DoActionLocal()
        {
            // Update the targeter and target collections.
            Targeters.GetTargets(true);
            Targets.GetTargets(true);

            // Only Targets.TargetUIDs[0] is used. When no target resolves, the targeters keep
            // their current target.
            if (Targets.TargetUIDs.Count > 0)
            {
                for (int i = 0; i < Targeters.TargetUIDs.Count; i++)
                {
                    // The entry for each UID must exist in ClientManager.EByID, or the lookup
                    // fails.
                    ClientManager.EByID[Targeters.TargetUIDs[i]].SetPlayerTarget(Targets.TargetUIDs[0], false);
                    ClientManager.EByID[Targeters.TargetUIDs[i]].TargetUID = Targets.TargetUIDs[0];
                }
            }
        }

        #endregion

        public override EventAction Clone()
        {
            // The clone shares both ETargets objects with this instance.
            return new ATarget(
                        Targeters,
                        Targets);
        }

        public override string ToString()
        {
            return "[ATarget] - Targeters: "
                + ETargets.ToString(Targeters)
                + ", Targets: "
                + ETargets.ToString(Targets);
        }
    }
}
