using Microsoft.Xna.Framework;

namespace CydeTia.Interfaces
{
    /// <summary>
    /// An object with a place, a size and a facing in the world; 2D values are the X and Z of the
    /// 3D ones.
    /// </summary>
    public interface ILocation
    {
        float GetRadius();
        /// <summary>
        /// A ray from a point on the object's surface, pointing outward.
        /// </summary>
        Ray GetSurfaceRay();
        float GetApproximateVolume();
        float GetApproximateSurfaceArea();
        Vector3 GetPosition();
        Vector2 GetPosition2D();
        Vector2 GetFaceDirection();
        float GetRotation();
    }
}
