/*
 * Sets the HUD objective to the text returned by a delegate. The delegate is evaluated on every
 * run, and the action runs again when FinishedOnJoinLogic is called.
 */
namespace CydeTia.Gameplay.EventSystem.Actions {
    using GameStateManagement.Screens.UIScreens.HudScreens;
    using Util;

    public class ATask : EventAction {

        public OutDelegate<string> Objective;

        public ATask(string objective = "") {
            // A fixed string is wrapped in a lambda so both constructors store a delegate; the
            // default objective is the empty string.
            Objective = () => { return objective; };
        }

        public ATask(OutDelegate<string> objective) {
            Objective = objective;
        }

        public override void DoActionLocal() {
            HudMainScreen.SetObjective(Objective());
        }

        public override void FinishedOnJoinLogic() {
            DoActionLocal();
        }

        public override EventAction Clone() {
            return new ATask(Objective);
        }

        public override string ToString() {
            // Evaluates the delegate, so this prints the objective text current at the time of the
            // call.
            return "[ATask] - Objective: " + Objective();
        }
    }
}
