/*
 * An event trigger that completes when EventManager reports a camera move finishing, either any
 * move or one matching CameraMoveName. It listens only between Initialize and Dispose.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.Cameras;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TCameraFinish : EventTrigger
    {
        /// <summary>
        /// Null accepts any finished camera move.
        /// </summary>
        public string CameraMoveName;
        
        public TCameraFinish(string cameraMoveName = null)
        {
            CameraMoveName = cameraMoveName;
        }

        public override void Initialize()
        {
            // Dispose removes this handler; a second Initialize without Dispose in between would
            // attach it twice.
            EventManager.OnCameraFinish += OnCameraFinish;
            base.Initialize();
        }

        public override void Dispose()
        {
            EventManager.OnCameraFinish -= OnCameraFinish;
            base.Dispose();
        }

        public void OnCameraFinish(string cameraMoveName)
        {
            // A null filter matches every move; otherwise the names must be equal.
            if (CameraMoveName == null || CameraMoveName == cameraMoveName)
            {
                Progress = 1f;
            }
        }

        public override EventTrigger Clone()
        {
            return new TCameraFinish(CameraMoveName);
        }

        public override string ToString()
        {
            return "[TCameraFinish] - Name: " + CameraMoveName;
        }
    }
}
