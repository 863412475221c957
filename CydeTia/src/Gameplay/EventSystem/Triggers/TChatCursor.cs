/*
 * Marks an event trigger complete when the dialogue cursor reports the option it was built with.
 * Initialize subscribes it to the manager's cursor event, and Dispose unsubscribes it.
 */
using System;


namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TChatCursor : EventTrigger
    {
        public string Option;

        public TChatCursor(string option)
        {
            Option = option;
        }

        public override void Initialize()
        {
            base.Initialize();
            EventManager.OnDialogueCursor += OnDialogueCursor;
        }

        public override void Dispose()
        {
            base.Dispose();
            EventManager.OnDialogueCursor -= OnDialogueCursor;
        }

        public void OnDialogueCursor(string option)
        {
            // This handler only ever sets Progress to 1 and never lowers it, so one matching
            // cursor report is enough.
            if (option.CompareTo(Option) == 0)
                Progress = 1f;
        }

        /// <summary>
        /// The copy holds only Option and is not subscribed until its own Initialize runs.
        /// </summary>
        public override EventTrigger Clone()
        { return new TChatCursor(Option); }

        public override string ToString()
        {
            return "[TChatCursor] - Option: " + Option;
        }
    }
}
