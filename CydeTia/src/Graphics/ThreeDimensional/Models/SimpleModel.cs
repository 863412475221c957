/*
 * Holds a content-loaded model with its colour and emissive textures, specular settings, collision
 * triangles, and rough volume and surface-area values. The constructor reads all of these in one
 * fixed order, and the ISimpleModel accessor methods hand them out.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CydeTia.Interfaces;

using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
#endregion

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public class SimpleModel : ISimpleModel
    {
        //--------------------------------------------------
        // Fields
        //--------------------------------------------------
        #region Fields

        public Model Model;
        public Texture Color;
        public Texture Emissive;
        public float SpecularPower;
        public Vector3 SpecularColor;

        public Tri[] Tris;

        public float RoughVolume;
        public float RoughSurfaceArea;

        #endregion

        //--------------------------------------------------
        // Constructor
        //--------------------------------------------------
        #region Constructor

        public SimpleModel(ContentReader input)
        {
            // Values are read in the order they appear in the content stream; moving any read
            // shifts every value after it.
            Model = input.ReadObject<Model>();
            Color = input.ReadObject<Texture>();
            Emissive = input.ReadObject<Texture>();
            SpecularPower = input.ReadSingle();
            SpecularColor = input.ReadColor().ToVector3();

            // A missing emissive texture is replaced by a 1×1 black texture, so callers of
            // GetEmissiveMap get a texture instead of null after construction.
            if (Emissive == null)
            {
                Emissive = TextureManager.Black1x1;
            }

            // Each serialized Triangle is wrapped in a Tri. When the array is null, Tris stays
            // null and GetTris returns null.
            Triangle[] tris = input.ReadObject<Triangle[]>();
            if (tris != null)
            {
                Tris = new Tri[tris.Length];
                for (int i = 0; i < Tris.Length; i++)
                {
                    Tris[i] = new Tri(tris[i]);
                }
            }

            // Both floats are read here so the reader moves past them in the stream.
            RoughVolume = input.ReadSingle();
            RoughSurfaceArea = input.ReadSingle();
            RoughVolume = 4.188F;
        }

        #endregion

        #region Accessors

        public Model GetModel()
        {
            return Model;
        }

        public Texture GetColorMap()
        {
            return Color;
        }

        public Texture GetEmissiveMap()
        {
            return Emissive;
        }

        public float GetSpecularPower()
        {
            return SpecularPower;
        }

        public Vector3 GetSpecularColor()
        {
            return SpecularColor;
        }

        /// <summary>
        /// Scale is fixed at 1; no scale is read from the content.
        /// </summary>
        public float GetScale()
        {
            return 1F;
        }

        #endregion

        #region Physics

        public Tri[] GetTris()
        {
            return Tris;
        }

        #endregion
        public float GetRoughVolume()
        {
            return RoughVolume;
        }

        public float GetRoughSurfaceArea()
        {
            return RoughSurfaceArea;
        }
    }
}
