/*
 * Event action that sets or shifts the Leadership of each resolved target entity by a random
 * amount between the min and max. Each target gets its own draw from MissionManager.Rand.
 * NextDouble lies in [0, 1), so a set value lands in [min, max) when min < max. Clone shares the
 * same Targets object.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Missions;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ALeadershipAdjust : TargetableAction
    {
        public float LeadershipAdjustMin;
        public float LeadershipAdjustMax;
        public bool SetLeadership;

        public ALeadershipAdjust(ETargets targets, float leadershipAdjustMin, float leadershipAdjustMax, bool setLeadership = true)
        {
            Targets = targets;
            LeadershipAdjustMin = leadershipAdjustMin;
            LeadershipAdjustMax = leadershipAdjustMax;
            SetLeadership = setLeadership;
        }

        public override void DoActionLocal()
        {
            // Resolves the target list before the loop reads TargetUIDs.
            Targets.GetTargets(false);
            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                if (SetLeadership)
                {
                    // Example: min 0.2, max 0.6 and a draw of 0.5 set Leadership to 0.4.
                    ClientManager.EByID[Targets.TargetUIDs[i]].Leadership = MathHelper.Lerp(LeadershipAdjustMin, LeadershipAdjustMax, (float)MissionManager.Rand.NextDouble());
                }
                else
                {
                    // Adds the drawn amount instead, so negative bounds lower Leadership.
                    ClientManager.EByID[Targets.TargetUIDs[i]].Leadership += MathHelper.Lerp(LeadershipAdjustMin, LeadershipAdjustMax, (float)MissionManager.Rand.NextDouble());
                }
            }
        }

        public override EventAction Clone()
        {
            return new ALeadershipAdjust(Targets, LeadershipAdjustMin, LeadershipAdjustMax, SetLeadership);
        }

        public override string ToString()
        {
            return "[AHostilityAdjust] - LeadershipAdjustMin: " + LeadershipAdjustMin + ", LeadershipAdjustMax: " + LeadershipAdjustMax + ", SetLeadership: "
                + SetLeadership + ", Targets: " + ETargets.ToString(Targets);
        }
    }
}
