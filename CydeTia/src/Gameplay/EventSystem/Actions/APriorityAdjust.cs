/*
 * Sets or shifts the Priority of each targeted entity by a random amount between PriorityAdjustMin
 * and PriorityAdjustMax.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Missions;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class APriorityAdjust : TargetableAction
    {
        public float PriorityAdjustMin;
        public float PriorityAdjustMax;
        /// <summary>
        /// True overwrites Priority; false adds the random amount to the current value.
        /// </summary>
        public bool SetPriority;

        public APriorityAdjust(ETargets targets, float priorityAdjustMin, float priorityAdjustMax, bool setPriority = true)
        {
            Targets = targets;
            PriorityAdjustMin = priorityAdjustMin;
            PriorityAdjustMax = priorityAdjustMax;
            SetPriority = setPriority;
        }

        public override void DoActionLocal()
        {
            // Refreshes Targets.TargetUIDs before the loop reads it.
            Targets.GetTargets(false);

            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                if (SetPriority)
                {
                    // Every target gets its own random draw from MissionManager.Rand; with min 1,
                    // max 3 and a draw of 0.5, Lerp gives 2.
                    ClientManager.EByID[Targets.TargetUIDs[i]].Priority = MathHelper.Lerp
                        (PriorityAdjustMin, PriorityAdjustMax, (float)MissionManager.Rand.NextDouble());
                }
                else
                {
                    // Adds instead of replacing; a negative range such as -2 to -1 lowers
                    // priority.
                    ClientManager.EByID[Targets.TargetUIDs[i]].Priority += MathHelper.Lerp
                        (PriorityAdjustMin, PriorityAdjustMax, (float)MissionManager.Rand.NextDouble());
                }
            }
        }

        public override EventAction Clone()
        {
            return new APriorityAdjust(Targets, PriorityAdjustMin, PriorityAdjustMax, SetPriority);
        }

        public override string ToString()
        {
            return "[AHostilityAdjust] - PriorityAdjustMin: " + PriorityAdjustMin + ", PriorityAdjustMax: " +
                PriorityAdjustMax + ", SetPriority: " + SetPriority + ", Targets: " + ETargets.ToString(Targets);
        }
    }
}
