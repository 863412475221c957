/*
 * AMFailSelect picks one child action according to how many times the mission has failed, so
 * repeated failures move on to later actions. The index is the failure count divided by
 * NumFailuresPerIndex, which then wraps around or clamps to the last action.
 */
using CydeTia.Gameplay.Missions;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AMFailSelect : ARand
    {
        public ushort NumFailuresPerIndex;
        public bool Wrap;

        public AMFailSelect(ushort numFailuresPerIndex = 1, bool wrap = false, params EventAction[] actions)
            : base(actions)
        {
            NumFailuresPerIndex = numFailuresPerIndex;
            Wrap = wrap;
        }

        public override void DoActionLocal()
        {
            // Integer division groups failures; with 5 failures and 2 per index this gives 2, and
            // a NumFailuresPerIndex of 0 throws DivideByZeroException.
            ActionIndex = (byte)(MissionManager.MissionFailureCount / NumFailuresPerIndex);
            // With 3 actions and an index of 3, wrapping gives 0, while clamping keeps 2.
            ActionIndex = (byte)(Wrap ? ActionIndex % Actions.Length : System.Math.Min((int)ActionIndex, Actions.Length - 1));
            Actions[ActionIndex].DoActionLocal();
        }

        public override EventAction Clone()
        {
            // Each child action is cloned, so the copy shares no action state with this instance.
            EventAction[] clonedActions = new EventAction[Actions.Length];
            for (int i = 0; i < clonedActions.Length; i++)
                clonedActions[i] = Actions[i].Clone();
            return new AMFailSelect(NumFailuresPerIndex, Wrap, clonedActions);
        }

        public override string ToString()
        {
            return CommonToString("[AMFailSelect] - NumFailuresPerIndex: " + NumFailuresPerIndex);
        }
    }
}
