using System.Collections.Generic;
using System.Collections.Concurrent;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    /// <summary>
    /// Triggers when a spawn event has taken place associated with the event.
    /// </summary>
    public class TSpawnEvent : CounterTrigger
    {
        /// <summary>
        /// Name of the last spawn event
        /// </summary>
        public string SpawnEventName;

        /// <summary>
        /// Instainiates a new instance of the spawn event trigger
        /// </summary>
        /// <param name="spawnEventName">Event name of spawn that triggers this event</param>
        /// <param name="countRequired">Amount of times the spawn name should appear before it does</param>
        /// <param name="message">Message to be displayed when enter</param>
        public TSpawnEvent(string spawnEventName, ushort countRequired = 1, string message=null)
            : base(countRequired, message)
        {
            this.SpawnEventName = spawnEventName;
        }

        /// <summary>
        /// Initializes the event trigger and its data members
        /// </summary>
        public override void Initialize()
        {
            EventManager.OnSpawnAction += OnSpawnAction;
            base.Initialize();
        }
        /// <summary>
        /// Disposes the event trigger
        /// </summary>
        public override void Dispose()
        {
            EventManager.OnSpawnAction -= OnSpawnAction;
            base.Dispose();
        }

        /// <summary>
        /// Invoked when a new spawn action event is invoked
        /// </summary>
        /// <param name="spawnName">Name of the spawn</param>
        /// <param name="uids">UIDs of units spawned</param>
        public void OnSpawnAction(string spawnName, List<ushort> uids)
        {
            // Matching is exact and case-sensitive. Each spawn action counts once, however many
            // UIDs it spawned.
            if (this.SpawnEventName == spawnName) { this.Increment(); }
        }

        /// <summary>
        /// Creates a deeply cloned copy of this trigger
        /// </summary>
        /// <returns>Cloned copy of this trigger</returns>
        public override EventTrigger Clone()
        {
            // Only the configuration is copied. The count so far and any event subscription are
            // not carried over.
            return new TSpawnEvent(this.SpawnEventName, this.CountRequired, this.ProgressMessage);
        }
        /// <summary>
        /// Gets debug string information about this event
        /// </summary>
        /// <returns>Debug event string</returns>
        public override string ToString()
        {
            return "[TSpawnEvent] - EventName: " + this.SpawnEventName + ", " + ProgressString();
        }
    }
}
