/*
 * Builds a fixed camera whose orientation, view, projection and view-projection matrices are all
 * computed once in the constructor; the class has no per-frame update of its own.
 */
namespace CydeTia.Graphics.Cameras
{
    using CydeTia.Gameplay;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
	
		
    public class HangerCamera : Camera
    {
        public HangerCamera()
        {
            // Camera Matrices
            // Up and Right vectors are not used and thus calculated once rather than each update
            Position = new Vector3(9.387f, 4.155f, 26.157f);

            // Yaw and pitch are given in degrees and converted to radians, with no roll, so one
            // rotation turns all three basis vectors below.
            Matrix cameraRotation = Matrix.CreateFromYawPitchRoll(
                MathHelper.ToRadians(12.4f), MathHelper.ToRadians(-15.6f), 0f);

            Vector3 cameraOriginalTarget = new Vector3(0.0f, 0.0f, -1.0f);
            Vector3 cameraRotatedUp = new Vector3(0.0f, 1.0f, 0.0f);
            Vector3 cameraRotatedRight = new Vector3(1.0f, 0.0f, 0.0f);

            cameraOriginalTarget = Vector3.Transform(cameraOriginalTarget, cameraRotation);
            cameraRotatedUp = Vector3.Transform(cameraRotatedUp, cameraRotation);
            cameraRotatedRight = Vector3.Transform(cameraRotatedRight, cameraRotation);

            // Looks one unit along the rotated forward, using the rotated up so the pitch tilt is
            // kept.
            View = Matrix.CreateLookAt(Position, Position + cameraOriginalTarget, cameraRotatedUp);
            Projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(40f), ClientManager.AspectRatio,
                0.01f, 1000f);
            // View times Projection is stored once so shaders can take a single matrix.
            Matrix.Multiply(ref View, ref Projection, out ViewProjection);
            Up = cameraRotatedUp;
            Forward = cameraOriginalTarget;
            Right = cameraRotatedRight;
        }
    }
}
