/*
 * Drives a camera that looks straight down on a moving target, raising its height as the target
 * speeds up and leading it along its facing and velocity. InitDefaults sets the downward axes and
 * the distance limits once. Each Update then either hands positioning to CameraMovePositionUpdate
 * when a CameraMoveData is given, or eases a smoothed target velocity, derives a desired height
 * from it, moves the height at a capped dolly speed and eases the horizontal position toward a
 * lead point. Both branches end with EndUpdate, but a null Target returns before it.
 */
using System;
using System.Linq;

using CydeTia.Gameplay;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace CydeTia.Graphics.Cameras
{
    public class TopDownRaceCamera : Camera
    {
        /// <summary>
        /// Base easing factor for dolly speed changes; Update only uses it when the dolly speed is
        /// at DollySpeedMax.
        /// </summary>
        public float DollyStiffness;

        public float LeadRatio;
        public float VelocityPredictInFrames;
        public float DollySpeedMax;

        /// <summary>
        /// Dolly speed kept between frames, eased toward the clamped gap between DesiredDistance
        /// and Distance.
        /// </summary>
        public float CurrentDollySpeed;
        /// <summary>
        /// Speed-compressed target velocity, eased across frames; its length drives both the zoom
        /// and the velocity lead.
        /// </summary>
        public Vector2 TargetVelocity = new Vector2();
        public float VelocityEaseSpeed;

        public TopDownRaceCamera()
        {
            InitDefaults();
        }

        private void InitDefaults()
        {
            Stiffness = 0.02f;
            DollyStiffness = 0.01975f;
            VelocityEaseSpeed = 0.2f;
            DollySpeedMax = 3.25f;

            FieldOfView = MathHelper.ToRadians(45f);
            AspectRatio = ClientManager.AspectRatio;
            NearPlane = 12f;
            FarPlane = FarPlane_DEF;

            View = new Matrix();
            Projection = new Matrix();
            ViewProjection = new Matrix();

            // Looking down -Y, screen up maps to world -Z.
            Up = Vector3.Forward;
            Forward = new Vector3(0, -1, 0);
            Right = new Vector3(1, 0, 0);
            LeadRatio = 0.2f;
            VelocityPredictInFrames = 85f;
            MaxDistance = 1800;
            MinDistance = 100;
            MidDistance = 950;

            // Both start at MidDistance so the first frames do not dolly.
            DesiredDistance = MidDistance;
            Distance = MidDistance;


            Frustum = new BoundingFrustum(Matrix.Identity);
            FrustumWithDollyOut = new BoundingFrustum(Matrix.Identity);
        }

        public override void Update(GameTime gameTime, CameraMoveData cameraMove)
        {
            base.Update(gameTime, cameraMove);

            if (Target == null) { return; }
            float TS = cameraMove == null ? MathHelper.Lerp(ClientManager.TimeSmoothMultiplier, ClientManager.TS, 0.25f) : ClientManager.TimeSmoothMultiplier;
            // Near-zero game time sets TS to 0, which freezes distance changes.
            if ((float)ClientManager.GameTimeMultiplier < 2e-05f) { TS = 0.0f; }

            if (cameraMove != null)
            {
                CameraMovePositionUpdate(cameraMove);
            }
            else
            {
                Vector2 TPos = Target.GetPosition2D();
                Vector2 TVelocity = Target.GetVelocity2D();

                float TargetSpeed = TVelocity.Length() + MathUtil.Epsilon;
                TVelocity /= TargetSpeed;
                // Keeps the direction but compresses speed to speed^0.9, so 100 becomes about 63.
                TVelocity *= (float)Math.Pow(TargetSpeed, 0.90f);

                float Stiffness = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(VelocityEaseSpeed, TS);
                MathUtil.Ease(ref TargetVelocity.X, TVelocity.X, Stiffness);
                MathUtil.Ease(ref TargetVelocity.Y, TVelocity.Y, Stiffness);
                TVelocity = TargetVelocity;

                float TDot = (float)Math.Sqrt(TVelocity.X * TVelocity.X + TVelocity.Y * TVelocity.Y) + MathUtil.Epsilon;
                TVelocity.X /= TDot;
                TVelocity.Y /= TDot;

                // An eased speed of 0 gives 950, 10 gives 1375, and 20 or more reaches MaxDistance
                // 1800.
                DesiredDistance = MathHelper.Lerp(MidDistance, MaxDistance, Math.Min(TDot * 0.05f, 1.0f));


                float DollySpeed = MathHelper.Clamp(DesiredDistance - Distance, -DollySpeedMax, DollySpeedMax);
                // The ratio to the 100th power is near 0 unless the speed sits at the cap, so
                // stiffness clamps to 1 and the speed follows at once; at ±DollySpeedMax it drops
                // to DollyStiffness. For example, a ratio of 0.9 gives about 742, clamped to 1,
                // while a ratio of 1 gives 0.01975.
                MathUtil.Ease(ref CurrentDollySpeed, DollySpeed, Math.Min(1.0f, DollyStiffness / ((float)Math.Pow(DollySpeed / DollySpeedMax, 100) + MathUtil.Epsilon)), TS);
                Distance += CurrentDollySpeed * TS;

                // The camera height is the distance itself, since it looks straight down.
                Position.Y = Distance;
                Vector2 FaceDir = Target.GetFaceDirection();


                float FaceInf = Distance * LeadRatio;
                // Velocity lead grows with eased speed and with the square root of the zoom, so
                // twice MidDistance gives about 1.41 times the lead.
                float VelInfBetter = VelocityPredictInFrames * TDot * (float)Math.Pow(Distance / MidDistance, 0.5);

                // The X velocity lead is divided by (AspectRatio+1)/2 and the Z lead by
                // AspectRatio, so each screen axis gets a different share.
                MathUtil.Ease(ref Position.X, TPos.X + FaceDir.X * FaceInf + TVelocity.X * (VelInfBetter / ((AspectRatio + 1) * 0.5f)), StiffnessTS);
                MathUtil.Ease(ref Position.Z, TPos.Y + FaceDir.Y * FaceInf + TVelocity.Y * (VelInfBetter / AspectRatio), StiffnessTS);
            } EndUpdate();
        }
    }
}
