/*
 * Counts deaths that pass optional killer and victim filters, listening to the death event between
 * Initialize and Dispose. With a positive required count, each matching death advances the
 * counter. With a required count of zero, a matching death instead completes the trigger once no
 * victim targets remain.
 */
namespace CydeTia.Gameplay.EventSystem.Triggers
{
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.EventSystem;
    using CydeTia.Gameplay.EventSystem.Actions;

    public class TKill : CounterTrigger
    {
        /// <summary>
        /// Targets that are valid to kill with.  If null, a kill by anything will count.
        /// </summary>
        public ETargets Killers;
        /// <summary>
        /// Targets valid to kill.  If null, all targets are valid.
        /// </summary>
        public ETargets Targets;

        public TKill(ushort numKills, ETargets validKillers, ETargets validTargets, string message = null)
            : base(numKills, message)
        {
            Killers = validKillers;
            Targets = validTargets;
        }

        /// <summary>
        /// Victim-first overload: it defaults to one kill and accepts any killer.
        /// </summary>
        public TKill(ETargets validTargets, ushort numKills = 1, ETargets validKillers = null, string message = null)
            : this(numKills, validKillers, validTargets, message)
        {

        }

        public override void Initialize()
        {
            EventManager.OnDeath += OnDeath;
            base.Initialize();
        }

        public override void Dispose()
        {
            // Must mirror the subscription in Initialize, or the handler keeps receiving deaths.
            EventManager.OnDeath -= OnDeath;
            base.Dispose();
        }

        /// <summary>
        /// Responds to any entity's death - will do all the checking against the killer
        /// acting against all the targets.
        /// </summary>
        public virtual bool OnDeath(Entity dead, Entity killer)
        {
            bool isKiller = true;
            bool isTarget = true;

            // Null filters leave their flag true, so both null counts every death.
            if (CountRequired > 0)
            {
                if (Killers != null)
                {
                    isKiller = Killers.CheckValid(killer, false);
                }
                if (Targets != null)
                {
                    isTarget = Targets.CheckValid(dead, false);
                }

                if (isKiller && isTarget)
                {
                    Increment();

                    return true;
                }
            }
            else
            {
                // The zero-count path calls Targets directly, so it needs Targets set.
                if (Targets.CheckValid(dead, false))
                {
                    // Refreshes TargetUIDs, so an empty list means that the dead entity was the
                    // last matching target.
                    Targets.GetTargets(false);

                    if (Targets.TargetUIDs.Count == 0)
                    {
                        Progress = 1;

                        return true;
                    }
                }
            }
            // False means that this death changed no progress.
            return false;
        }

        public override EventTrigger Clone()
        {
            return new TKill(CountRequired, Killers, Targets, ProgressMessage);
        }

        public override string ToString()
        {
            return "[TKill] - Killers: " + ETargets.ToString(Killers) + ", Targets: " + ETargets.ToString(Targets) + ", " +
                ProgressString();
        }
    }
}
