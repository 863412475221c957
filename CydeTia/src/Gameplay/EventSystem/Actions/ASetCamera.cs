/*
 * Event action that makes a given camera the active one, letting it take the previous active
 * camera's place first. The action is also run again when a player finishes joining.
 */
using CydeTia.Graphics.Cameras;
namespace CydeTia.Gameplay.EventSystem.Actions
{
  public class ASetCamera : EventAction
  {
    public ASetCamera(Camera cameraToSet)
    {
      CameraToSet = cameraToSet;
    }

    public override void DoActionLocal()
    {
      if (CameraManager.ActiveCamera != null)
      {
        // The handoff happens only when a camera is already active.
        CameraToSet.TakePlaceOf(CameraManager.ActiveCamera);
      }
      CameraManager.ActiveCamera = CameraToSet;
    }

    public override EventAction Clone()
    {
      return new ASetCamera(CameraToSet);
    }

    public override void FinishedOnJoinLogic()
    {
      base.FinishedOnJoinLogic();
      // Runs the switch again, so players who join see the same camera.
      DoActionLocal();
    }

    public override string ToString()
    {
      return "[ASetCamera] - CameraToSet: " + CameraToSet;
    }

    public Camera CameraToSet;
  }
}
