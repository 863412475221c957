using System.Collections.Concurrent;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    /// <summary>
    /// Represents a trigger that goes off when an object has finished out its lives
    /// </summary>
    public class TLivesDepleted : CounterTrigger
    {
        /// <summary>
        /// Target entities to count
        /// </summary>
        public ETargets Targets;

        /// <summary>
        /// Instainiates a new instance of the lives depleted trigger
        /// </summary>
        /// <param name="targets">Target entities to count</param>
        /// <param name="countRequired">Amount of depleted targets required</param>
        /// <param name="message">Message to be displayed when enter</param>
        public TLivesDepleted(ETargets targets, ushort countRequired=1,string message = null)
            : base(countRequired, message)
        {
            this.Targets = targets;
        }

        /// <summary>
        /// Initializes the event trigger and its data members
        /// </summary>
        public override void Initialize()
        {
            EventManager.OnDeath += OnDeath;
            base.Initialize();
        }
        /// <summary>
        /// Disposes the event trigger
        /// </summary>
        public override void Dispose()
        {
            EventManager.OnDeath -= OnDeath;
            base.Dispose();
        }

        /// <summary>
        /// Invoked when a death event is invoked by an entity
        /// </summary>
        /// <param name="dead">Entity that died</param>
        /// <param name="killer">Entity that killed the former entity</param>
        public bool OnDeath(Entity dead, Entity killer)
        {
            // Only deaths that use up the last life count. Entities with MaxLives of zero never
            // count, because zero means unlimited lives.
            if (this.Targets.CheckValid(dead, false))
            {
                if (dead.MaxLives != 0 && dead.LivesRemaining == 0)
                {
                    this.Count++;
                    SetProgress();
                }

            }
            // This always returns false, so the trigger never claims the death event.
            return false;
        }

        #region Clone
        /// <summary>
        /// Creates a deeply cloned copy of this trigger
        /// </summary>
        /// <returns>Cloned copy of this trigger</returns>
        public override EventTrigger Clone()
        {
            return new TLivesDepleted(this.Targets, this.CountRequired, this.ProgressMessage);
        }

        /// <summary>
        /// Gets debug string information about this event
        /// </summary>
        /// <returns>Debug event string</returns>
        public override string ToString()
        {
            return "[TLivesDepleted] - Targets: " + ETargets.ToString(this.Targets) + ", " + this.ProgressString();
        }
        #endregion
    }
}
