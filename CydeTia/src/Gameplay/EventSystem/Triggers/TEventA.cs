/*
 * A counter trigger that advances by one each time an event named EventName is activated. It
 * subscribes to EventManager.OnEventActivated in Initialize and unsubscribes in Dispose, so the
 * two calls must pair to avoid a double or leftover subscription.
 */
namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TEventA : CounterTrigger
    {
        public string EventName;

        public TEventA(string eventName, ushort countRequired = 1, string message = null)
            : base(countRequired,message)
        {
            EventName = eventName;
        }

        public override void Initialize()
        {
            EventManager.OnEventActivated += OnEventActivated;
            base.Initialize();
        }

        public override void Dispose()
        {
            EventManager.OnEventActivated -= OnEventActivated;
            base.Dispose();
        }

        public void OnEventActivated(GEvent e)
        {
            // Matches by exact string equality of the event name.
            if (e.Name == EventName)
            {
                Increment();
            }
        }

        public override EventTrigger Clone()
        {
            return new TEventA(EventName, CountRequired, ProgressMessage);
        }

        public override string ToString()
        {
            return "[TEventA] - Name: " + EventName + ", " + ProgressString();
        }
    }
}
