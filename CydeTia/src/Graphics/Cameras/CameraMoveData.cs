using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.Cameras
{
    /// <summary>
    /// One queued camera move: glide to a target, zoom to a distance, then hold for a duration.
    /// </summary>
    public class CameraMoveData
    {
        public const float ArriveThresholdDistance = 100.0f; //distance from target when it arrives
        public const float YDistanceArriveThreshold = 5.0f; //distance away from y component

        public IAnimated Target;
        public float EaseSpeed;
        public float ZoomSpeed;
        public float Duration; //how long to stay on the target for
        public float DurationLeft; //how long to stay on the target for remaining
        public string Name;
        public bool HasArrived;
        public float DesiredDistance;
        public float ArriveTimeClamp;
        public float ElapsedActive;
        public bool IsAudioTarget; //can move the audio listener

        public CameraMoveData(IAnimated target, float holdTime = 2.0f, float desiredArriveTime = 1.0f, float desiredDistance = 950.0f, float zoomTime = 1.0f, string name = null, bool isAudioTarget = true)
        {
            Target = target;
            // Stiffness is solved from the current distance, floored at the arrive threshold, and
            // clamped to [0, 1]. It reads the active camera, so construct this only when a camera
            // exists.
            EaseSpeed = MathHelper.Clamp(MathUtil.CalculateEaseStiffnessToCompleteEaseOfGivenTimeAndDistance(desiredArriveTime,
                Math.Max(ArriveThresholdDistance, GetDistanceFromCamera()), 50f), 0.0f, 1.0f);
            Duration = holdTime;
            DurationLeft = Duration;
            Name = name;
            // The zoom distance is kept between the arrive threshold and 1800; for example, 2500
            // becomes 1800.
            DesiredDistance = MathHelper.Clamp(desiredDistance, ArriveThresholdDistance, 1800f);
            ZoomSpeed = MathHelper.Clamp(MathUtil.CalculateEaseStiffnessToCompleteEaseOfGivenTimeAndDistance(zoomTime,
                Math.Max((float)Math.Abs(CameraManager.ActiveCamera.Distance - DesiredDistance), 10.0f), 5f), 0.0f, 1.0f);
            // After 1.2 × the desired arrive time, the move counts as arrived anyway. For example,
            // a 1 s arrival forces arrival at 1.2 s.
            ArriveTimeClamp = desiredArriveTime * 1.2f;
            IsAudioTarget = isAudioTarget;
        }
        /// <summary>
        /// This overload takes raw speeds without clamping and leaves ArriveTimeClamp at 0, so
        /// arrival is forced on the first active frame after any time passes.
        /// </summary>
        public CameraMoveData(IAnimated target, float duration, float easeSpeed, float zoomSpeed, float desiredDistance, bool isAudioTarget = true)
        {
            Target = target;
            EaseSpeed = easeSpeed;
            Duration = duration;
            DurationLeft = duration;
            ZoomSpeed = zoomSpeed;
            DesiredDistance = desiredDistance;
            IsAudioTarget = isAudioTarget;
        }

        /// <summary>
        /// Returns true when the move is finished or its target is gone, and clears Target so it is
        /// not reused.
        /// </summary>
        public bool Update(bool isActiveCameraMove)
        {
            //trying to pan to an invalid target, return true
            if (Target.IsLive() != 1)
            {
                Target = null;
                return true;
            }

            //when this is the active camera move, update duration
            if (isActiveCameraMove)
            {
                ElapsedActive += ClientManager.ElapsedGameTimeSeconds;

                //arrival check has not been performed, perform an arrival check
                if (!HasArrived)
                {
                    //performed an arrival check
                    if ((GetDistanceFromCamera() <= ArriveThresholdDistance && 
                        Math.Abs(DesiredDistance - CameraManager.ActiveCamera.Distance) < 5f) ||
                        ElapsedActive > ArriveTimeClamp)
                    {
                        HasArrived = true;

                        if (Name != null && EventManager.OnCameraArrive != null)
                        {
                            EventManager.OnCameraArrive(Name);
                        }
                    }
                }
                //has arrived, update duration
                else
                {
                    // The hold time only counts down after arrival, so the hold duration is
                    // measured from arrival.
                    DurationLeft -= ClientManager.ElapsedGameTimeSeconds;
                }

                //duration has run out, ready to next camera move
                if (DurationLeft < 0.0f)
                {
                    Target = null;
                    return true;
                }
            }

            return false;
        }
        
        //determines distance from target
        public float GetDistanceFromCamera()
        {
            Vector2 diff = CameraManager.ActiveCamera.GetPosition2D() - Target.GetPosition2D();
            return (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
        }
    }
}
