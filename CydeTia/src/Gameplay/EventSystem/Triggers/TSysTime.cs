/*
 * Timed trigger that adds ClientManager.GameTimeSeconds to ElapsedTime on each update and reports
 * completion once ElapsedTime reaches Time. Progress is ElapsedTime times TimeReciprocal, and
 * base.Update is never called.
 */
namespace CydeTia.Gameplay.EventSystem.Triggers {
    public class TSysTime : TTime {
        public TSysTime(float time = 0, string message = null) : base(time, message) {}
        public TSysTime(float time, OutDelegate<string> message) : base(time, message) { }

        public override bool Update() {
            ElapsedTime += ClientManager.GameTimeSeconds;
            Progress = ElapsedTime * TimeReciprocal;
            return ElapsedTime >= Time;
        }

        public override EventTrigger Clone() {
            return new TSysTime(Time, Message);
        }

        public override string ToString() {
            return "[TSysTime] - Time: " + Time + ", Message: " + (Message != null ? Message() : "N/A") + ", SmartTime: " + (SmartTime != null ? SmartTime() : 0);
        }
    }
}
