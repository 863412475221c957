using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;

namespace CydeTia.Interfaces
{
    /// <summary>
    /// Used for describing models that do not need animations.
    /// </summary>
    public interface ISimpleModel
    {
        /// <summary>
        /// Contract for static models: geometry, maps, specular settings, scale and rough size
        /// estimates.
        /// </summary>
        Model GetModel();
        Texture GetColorMap();
        Texture GetEmissiveMap();
        float GetSpecularPower();
        Vector3 GetSpecularColor();
        float GetScale();
        /// <summary>
        /// Triangle list for the model, usable for per-triangle geometry work.
        /// </summary>
        Tri[] GetTris();
        float GetRoughVolume();
        float GetRoughSurfaceArea();
    }
}
