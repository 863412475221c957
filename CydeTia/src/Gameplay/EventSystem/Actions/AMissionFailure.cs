/*
 * Event action that opens a mission failure screen with a reason and one tip, at most once until
 * EventManager.MissionComplete is cleared. Successive failures cycle through the tips by using the
 * failure count.
 */
using CydeTia.Gameplay.Missions;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AMissionFailure : EventAction
    {
        public string[] Tips;
        public string Reason;

        public AMissionFailure(string reason = "K.I.A", params string[] tips)
        {
            Reason = reason;

            // With no tips given, a one-element array (holding null) is used, so Tips.Length is at
            // least 1 and the modulo below never divides by zero.
            if (tips.Length == 0)
            {
                tips = new string[1];
            }

            Tips = tips;
        }

        public override void DoActionLocal()
        {
            if (EventManager.MissionComplete == false)
            {
                // The tip index is the failure count modulo the number of tips; with 3 tips and a
                // count of 4, tip 1 is shown.
                GameScreenManager.AddScreen(new MissionFailureScreen(Reason, Tips[MissionManager.MissionFailureCount % Tips.Length]));
                MissionManager.MissionFailureCount++;
                EventManager.MissionComplete = true;
            }
        }

        public override EventAction Clone()
        {
            return new AMissionFailure(Reason, Tips);
        }

        public override string ToString()
        {
            return string.Format("[AMissionFailure] - Reason: {0}, Tips: {1}", Reason, Tips);
        }
    }
}
