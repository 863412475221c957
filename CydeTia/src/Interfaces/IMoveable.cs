using Microsoft.Xna.Framework;

namespace CydeTia.Interfaces
{
    /// <summary>
    /// An object with a velocity; 2D values are the X and Z of the 3D ones.
    /// </summary>
    public interface IMoveable
    {
        Vector3 GetVelocity();
        Vector2 GetVelocity2D();
        void SetVelocity(Vector3 velocity);
    }
}
