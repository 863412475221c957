/*
 * A counter trigger that, on each Update, tests every current target entity with TriggerLogic and
 * calls Increment once for each match. It then leaves completion to the CounterTrigger base.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TTGen : CounterTrigger
    {
        public ETargets Targets;
        public InstanceBool<Entity> TriggerLogic;
        public bool Accumalitive;

        public TTGen(ETargets targets, InstanceBool<Entity> triggerLogic, ushort count = 1, bool accumalitive = true, string message = null)
            : base(count, message)
        {
            Targets = targets;
            TriggerLogic = triggerLogic;
            Accumalitive = accumalitive;
        }

        public override bool Update()
        {
            // When not accumulating, the count starts from zero each update and reflects only the
            // matches in that frame. When accumulating, an entity that matches on three updates
            // counts three times.
            if (!Accumalitive)
            {
                Count = 0;
                Progress = 0f;
            }

            //Get the current targets
            Targets.GetTargets(true);

            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                if (TriggerLogic(ClientManager.EByID[Targets.TargetUIDs[i]]))
                {
                    Increment();
                }
            }

            // The base Update runs after this frame's increments.
            return base.Update();
        }

        public override EventTrigger Clone()
        {
            // Targets and TriggerLogic are shared with the copy.
            return new TTGen(Targets, TriggerLogic, CountRequired, Accumalitive, ProgressMessage);
        }

        public override string ToString()
        {
            return "[TTGen] - Targets: " + ETargets.ToString(Targets) +
                ", Accumalitive: " + Accumalitive;
        }
    }
}
