/*
 * Wraps another trigger and reports the opposite of its Update result. Initialize, Dispose and
 * Reset act on the inner trigger before the base class does. Progress is saved and loaded only
 * through the inner trigger.
 */
using System.IO;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TInverse : EventTrigger
    {
        #region Properties

        public EventTrigger Trigger;

        #endregion

        #region Constructor

        public TInverse(EventTrigger trigger)
        {
            Trigger = trigger;
        }

        #endregion

        #region Events

        public override void Initialize()
        {
            Trigger.Initialize();

            base.Initialize();
        }

        public override void Dispose()
        {
            Trigger.Dispose();

            base.Dispose();
        }

        public override void Reset()
        { 
            Trigger.Reset();

            base.Reset();
        }

        #endregion

        #region Methods

        public override bool Update()
        {
            // Negates the inner result every update; for example, a trigger that is false from the
            // start makes this one true immediately.
            return !Trigger.Update();
        }

        public override void WriteProgress(BinaryWriter writer)
        {
            Trigger.WriteProgress(writer);
        }

        public override void ReadProgress(BinaryReader reader)
        {
            Trigger.ReadProgress(reader);
        }

        public override EventTrigger Clone()
        {
            // Deep-copies the wrapped trigger, so the clone does not share state with this
            // instance.
            return new TInverse(Trigger.Clone());
        }

        public override string ToString()
        {
            return "[TInverse] - Trigger: " + Trigger.ToString();
        }

        #endregion
    }
}
