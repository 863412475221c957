using System;
using System.IO;
using CydeTia.GUI;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    /// <summary>
    /// A utility class for determining when certain actions should occur
    /// </summary>
    public abstract class EventTrigger
    {
        public bool HasBeenTriggered;
        public float Progress;    // a progress of 1 means the event is complete

        public abstract EventTrigger Clone();

        /// <summary>
        /// Returns if the trigger should be removed from the list
        /// </summary>
        public virtual bool Update() { return Progress >= 1; }

        /// <summary>
        /// Should not be called constructor, should be thought of as the real constructor
        /// </summary>
        public virtual void Initialize()
        {
            Progress = 0;
            HasBeenTriggered = false;
        }

        /// <summary>
        /// This function should be called before this object is no longer used, resets all state
        /// </summary>
        public virtual void Dispose() { }

        /// <summary>
        /// Writes the progress down usually for syncing between players and for killing conditions
        /// </summary>
        public virtual void WriteProgress(BinaryWriter writer)
        { 
            // Sent as a half-precision float, so synced progress loses precision.
            NetManager.WriteAsHalfSingle(Progress, writer);
        }


        /// <summary>
        /// Reads the progress usually for syncing between players and for killing conditions
        /// </summary>
        public virtual void ReadProgress(BinaryReader reader)
        { 
            Progress = reader.ReadHalfSingle();
        }

        /// <summary>
        /// Resets the triggered state so that OnSuccessActions can be reused
        /// should Initialize again
        /// </summary>
        public virtual void Reset()
        {
            HasBeenTriggered = false;
            Progress = 0;
        }
    }

    /// <summary>
    /// A trigger that detects the passing of time
    /// </summary>
    public class TTime : EventTrigger
    {
        public float Time;                  // how long the event runs
        public float TimeReciprocal;        // 1/Time
        public float ElapsedTime;       // how much time has passed
        public OutDelegate<string> Message; // The on message to show the EventTrigger runs
        public OutDelegate<float> SmartTime;    // This function takes precedence over the time parameter.  Any time this trigger initializes, this will affect both the Time and TimeReciprocal

        /// <param name="time">How many seconds initially to wait before finishing.  If SmartTime isn't null, this is overridden at initialization.</param>
        /// <param name="message">The key of a LanguagePack to translate into a message</param>
        public TTime(float time = 0, string message = null)
        {
            Time = time;
            // A time of 0 gives an infinite reciprocal, so Progress becomes infinity or NaN until
            // SmartTime overrides it.
            TimeReciprocal = 1 / time;
            ElapsedTime = 0;
            if (message != null)
                Message = () => message;
        }

        /// <param name="time">How many seconds initially to wait before finishing.  If SmartTime isn't null, this is overridden at initialization.</param>
        /// <param name="message">A delegate used to create a message for the HUD</param>
        public TTime(float time, OutDelegate<string> message)
        {
            Time = time;
            TimeReciprocal = 1 / time;
            ElapsedTime = 0;
            Message = message;
        }

        public override void Initialize()
        {
            base.Initialize();
            if (SmartTime != null)
            {
                // Clamped to Epsilon so the reciprocal below stays finite.
                Time = Math.Max(SmartTime.Invoke(), MathUtil.Epsilon);
                TimeReciprocal = 1 / Time;
            }
            ElapsedTime = 0;

            //display alert
            if (Message != null && UIManager.AlertMessages != null && UIManager.AlertMessages.CanAddMessage())
                UIManager.AlertMessages.AddMessage(Message.Invoke(), () => Progress);
        }

        public override void Dispose()
        {
            // Forces a finished state so the alert lambda reads as complete.
            Progress = 1;
        }

        public override bool Update()
        {
            ElapsedTime += ClientManager.ElapsedGameTimeSeconds;
            Progress = ElapsedTime * TimeReciprocal;

            return ElapsedTime >= Time;
        }

        public override void WriteProgress(BinaryWriter writer)
        {
            // Refreshed before sending so the written value matches ElapsedTime even if Update has
            // not run this frame.
            Progress = ElapsedTime * TimeReciprocal;

            base.WriteProgress(writer);
        }

        public override void ReadProgress(BinaryReader reader)
        {
            base.ReadProgress(reader);

            // Rebuilds elapsed time from synced progress using the local Time.
            ElapsedTime = Progress * Time;
        }

        public override EventTrigger Clone()
        {
            // Message and SmartTime delegates are shared with the clone rather than copied.
            return new TTime(Time, Message) { SmartTime = SmartTime };
        }

        public override void Reset()
        {
            base.Reset();
            ElapsedTime = 0;
            // Initialize re-evaluates SmartTime and re-shows the alert.
            Initialize();
        }

        public override string ToString()
        {
            return "[TTime] - Time: " + Time + ", SmartTime: " + (SmartTime != null ? "Variable" : "0");
        }
    }

}
