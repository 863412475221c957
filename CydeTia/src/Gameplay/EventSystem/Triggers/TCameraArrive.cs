using System;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    /// <summary>
    /// Trigger that activates once the ship arrives at a camera move
    /// </summary>
    public class TCameraArrive : EventTrigger
    {
        /// <summary>
        /// The name of camera move that needs to be activated
        /// </summary>
        public string CameraMoveName;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="cameraMoveName">The name of the camera move to trigger on</param>
        public TCameraArrive(string cameraMoveName = null)
        {
            CameraMoveName = cameraMoveName;
        }

        /// <summary>
        /// The subscription must be matched by Dispose, or the static event keeps this trigger
        /// alive and it keeps firing.
        /// </summary>
        public override void Initialize()
        {
            EventManager.OnCameraArrive += OnCameraArrive;

            base.Initialize();
        }

        public override void Dispose()
        {
            EventManager.OnCameraArrive -= OnCameraArrive;

            base.Dispose();
        }

        /// <summary>
        /// A null name matches any camera arrival. Otherwise it only matches an exact,
        /// case-sensitive name.
        /// </summary>
        public void OnCameraArrive(string cameraMoveName)
        {
            if (CameraMoveName == null || CameraMoveName == cameraMoveName)
                Progress = 1;
        }

        /// <summary>
        /// The copy carries only the name. Progress starts fresh and must be subscribed again by
        /// Initialize.
        /// </summary>
        public override EventTrigger Clone()
        {
            return new TCameraArrive(CameraMoveName);
        }

        #region String Operators

        public override string ToString()
        {
            return "[TCameraArrive] - Name: " + CameraMoveName;
        }

        #endregion
    }
}
