/*
 * Holds a turret's rotation with its desired and current angular velocity ratios, and can zero
 * both ratios.
 */
namespace CydeTia.Gameplay.Entities.Ships.PlayerShips
{
    public struct TurretState
    {
        public float Rotation;
        public float DesiredAngularVelocityRatio;
        public float AngularVelocityRatio;

        public void SetToNoInput()
        {
            DesiredAngularVelocityRatio = 0f;
            AngularVelocityRatio = 0f;
        }
    }
}
