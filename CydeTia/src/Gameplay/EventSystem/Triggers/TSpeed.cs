/*
 * Trigger that completes once any resolved target's speed is at or above the threshold, or at or
 * below it when AboveSpeed is false. A speed exactly equal satisfies both modes. Only Progress is
 * set to 1 here, and base.Update decides the return value.
 */
namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TSpeed : EventTrigger
    {
        public ETargets Targets;
        public float Speed;
        public bool AboveSpeed;
        
        public TSpeed(ETargets targets, float speed, bool aboveSpeed = true)
        {
            Targets = targets;
            Speed = speed;
            AboveSpeed = aboveSpeed;
        }

        public override bool Update()
        {
            Targets.GetTargets(true);

            float speed;
            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                speed = ClientManager.EByID[Targets.TargetUIDs[i]].VelocityMagnitude;
                if (AboveSpeed)
                {
                    if (speed >= Speed)
                    {
                        Progress = 1f;
                    }
                }
                else if (speed <= Speed)
                {
                    Progress = 1f;
                }
            }

            return base.Update();
        }

        public override EventTrigger Clone()
        {
            return new TSpeed(Targets, Speed, AboveSpeed);
        }

        public override string ToString()
        {
            return "[TSpeed] - Targets: " + ETargets.ToString(Targets) + ", Speed: " + Speed + ", AboveSpeed: " + AboveSpeed;
        }
    }
}
