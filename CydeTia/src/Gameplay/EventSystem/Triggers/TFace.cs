/*
 * Trigger that completes when an observer's facing direction falls inside, or outside with
 * TriggerOnFace false, a cone of the grace angle. The direction compared is either a fixed
 * FaceDirection or the direction from each observer to each target. The angle is stored as its
 * cosine, so the test is one dot product. Any single observer and direction pair meeting the test
 * sets Progress to 1, and nothing here lowers it again.
 */
using Microsoft.Xna.Framework;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TFace : EventTrigger
    {
        public ETargets Observers;
        public ETargets Targets;
        public Vector2 FaceDirection;
        public float GraceAmount;
        public bool TriggerOnFace;

        public TFace(ETargets observers, ETargets targets, float graceDegrees = 30f, bool triggerOnFace = true)
        {
            Observers = observers;
            Targets = targets;
            // The 30 degree default stores cos(30°) ≈ 0.866; a dot product at or above it means
            // within 30 degrees.
            GraceAmount = (float)Math.Cos(MathHelper.ToRadians(graceDegrees));
            TriggerOnFace = triggerOnFace;
        }

        public TFace(ETargets observers, Vector2 faceDir, float graceDegrees = 30f, bool triggerOnFace = true)
        {
            Observers = observers;
            // Normalized so the dot product compares against the cosine directly.
            FaceDirection = Vector2.Normalize(faceDir);
            GraceAmount = (float)Math.Cos(MathHelper.ToRadians(graceDegrees));
            TriggerOnFace = triggerOnFace;
        }

        /// <summary>
        /// Used by Clone; graceAmount is already a cosine and is stored without conversion.
        /// </summary>
        protected TFace(ETargets observers, ETargets targets, Vector2 faceDir, float graceAmount, bool triggerOnFace)
        {
            Observers = observers;
            Targets = targets;
            FaceDirection = faceDir;
            GraceAmount = graceAmount;
            TriggerOnFace = triggerOnFace;
        }

        public override bool Update()
        {
            Observers.GetTargets(true);

            Entities.Entity observer;
            if (Targets != null)
            {
                Targets.GetTargets(true);

                Vector2 dir = default(Vector2);
                for (int i = 0; i < Observers.TargetUIDs.Count; i++)
                {
                    observer = ClientManager.EByID[Observers.TargetUIDs[i]];
                    for (int j = 0; j < Targets.TargetUIDs.Count; j++)
                    {
                        Entities.Entity target = ClientManager.EByID[Targets.TargetUIDs[j]];
                        dir.X = target.Position2D.X - observer.Position2D.X;
                        dir.Y = target.Position2D.Y - observer.Position2D.Y;
                        // Dividing by this length plus epsilon avoids division by zero. Coincident
                        // positions give a zero direction, so the dot product is 0.
                        float recip = (float)Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y) + MathUtil.Epsilon;
                        dir.X /= recip;
                        dir.Y /= recip;
                        CheckShouldTrigger(observer, ref dir);
                    }
                }
            }
            else
            {
                for (int i = 0; i < Observers.TargetUIDs.Count; i++)
                {
                    observer = ClientManager.EByID[Observers.TargetUIDs[i]];
                    // Passed by ref; CheckShouldTrigger only reads it.
                    CheckShouldTrigger(observer, ref FaceDirection);
                }
            }
            return base.Update();
        }

        private void CheckShouldTrigger(Entities.Entity observer, ref Vector2 direction)
        {
            // A dot product equal to the grace cosine satisfies both modes.
            float dot = observer.DisplayState.FaceDirection.X * direction.X + observer.DisplayState.FaceDirection.Y * direction.Y;
            if (TriggerOnFace)
            {
                if (dot >= GraceAmount)
                {
                    Progress = 1f;
                }
            }
            else if (dot <= GraceAmount)
            {
                Progress = 1f;
            }
        }

        public override EventTrigger Clone()
        {
            return new TFace(Observers, Targets, FaceDirection, GraceAmount, TriggerOnFace);
        }

        public override string ToString()
        {
            return "[TFace] - Observers: " + ETargets.ToString(Observers) + ", Targets: " + ETargets.ToString(Targets) + ", FaceDirection: "
                + FaceDirection + ", Grace Amount: " + GraceAmount + ", TriggerOnFace: " + TriggerOnFace;
        }
    }
}
