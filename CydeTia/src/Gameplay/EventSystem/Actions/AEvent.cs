/*
 * Queues copies of game events for registration when the action runs. An event whose ID is already
 * registered is skipped, or has its triggers reset when ResetEventOnRedundantAdd is set. After a
 * network activation or a finished join, EventManager.AddPendingEvents is called to add the queued
 * events. Clone deep-copies each event, and AggregateActions walks into the actions of the carried
 * events.
 */
using System.Collections.Generic;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AEvent : EventAction
    {
        public GEvent[] EventsToAdd;
        public bool ResetEventOnRedundantAdd;

        public AEvent(params GEvent[] eventsToAdd)
        {
            EventsToAdd = eventsToAdd;
        }

        public AEvent(
            bool resetEventOnRedundantAdd,
            params GEvent[] eventsToAdd)
            : this(eventsToAdd)
        {
            ResetEventOnRedundantAdd = resetEventOnRedundantAdd;
        }

        #region Main Methods

        public override void DoActionLocal()
        {
            for (int i = 0; i < EventsToAdd.Length; i++)
            {
                // New events go into the EventManager.EventsToAdd queue instead of straight into
                // Events. They stay pending until AddPendingEvents runs.
                if (!EventManager.Events.ContainsKey(EventsToAdd[i].ID))
                    EventManager.EventsToAdd.Add(EventsToAdd[i]);
                else if (ResetEventOnRedundantAdd)
                    EventsToAdd[i].ResetTriggers();
            }
        }

        public override void ReadActivationPacket()
        {
            DoActionLocal();
            // Flushing the queue right after DoActionLocal makes the events live at once.
            EventManager.AddPendingEvents();
        }

        #endregion

        public override void FinishedOnJoinLogic()
        {
            base.FinishedOnJoinLogic();

            DoActionLocal();

            EventManager.AddPendingEvents();
        }

        public override EventAction Clone()
        {
            // Each event is cloned, so the copy does not share trigger state with this action.
            GEvent[] events = new GEvent[EventsToAdd.Length];

            for (int i = 0; i < events.Length; i++)
                events[i] = EventsToAdd[i].Clone();

            return new AEvent(
                        ResetEventOnRedundantAdd,
                        events);
        }

        public override void AggregateActions(List<EventAction> actions)
        {
            base.AggregateActions(actions);

            for (int i = 0; i < EventsToAdd.Length; i++)
            {
                // This recurses into every action of every carried event, so nested actions are
                // collected as well.
                for (int j = 0; j < EventsToAdd[i].Actions.Length; j++)
                {
                    EventsToAdd[i].Actions[j].AggregateActions(actions);
                }
            }
        }

        public override string ToString()
        {
            string s = "[AEvent] - ResetEventOnRedundantAdd: " + ResetEventOnRedundantAdd;

            for (int i = 0; i < EventsToAdd.Length; i++)
                s += "\n~" + EventsToAdd[i].ToString();

            return s;
        }
    }
}
