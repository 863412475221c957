using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Util;

namespace CydeTia.Graphics.TwoDimensional.SpriteSheets
{
    /// <summary>
    /// This class is intended to be static in nature and all data must be serializable by xna's intermediate serializer.
    /// In short this class encapsulates a loaded texture and a collection of animation data. This data is the primarily
    /// used when rendering graphical elements that utilize sprites.  
    /// 
    /// Dev Comments:
    ///     -Created: 1/30/2013 8:55 AM
    /// </summary>
    public class SpriteSheet
    {
        #region Properties

        /// <summary>
        /// Read from the content stream and used only for ToString output.
        /// </summary>
        private string                                  name; //Can be null
        private Texture2D                               texture; //Reference
        /// <summary>
        /// Holds the dictionary built at load time; the Animations property hands out this same
        /// instance, so edits through it change the sheet itself.
        /// </summary>
        private Dictionary<string, AnimationData2D>     animations; //Uncloned
        private Vector2                                 textureDimensions;

        /// <summary>
        /// Returns a reference to the texture containing the sprites that this animation data references.
        /// </summary>
        public Texture2D Texture { get { return texture; } }

        /// <summary>
        /// Returns an enumrated collection of animations defined in this spritesheet. Cast to AnimationData2D* to 
        /// access the various subtypes found within.
        /// </summary>
        public Dictionary<string, AnimationData2D>  Animations { get { return animations; } }

        public Vector2 TextureDimensions { get { return textureDimensions; } }
        
        #endregion

        #region Constructor(s)
        
        /// <summary>
        /// Initializes a new instance of SpriteSheet. This function will be invoked by the content pipeline and
        /// does not need to be invoked by the user.
        /// </summary>
        /// <param name="input">The binary stream of data representing this class. This data is encapsulated in an 
        ///                     object inheriting from ContentReader.</param>
        public SpriteSheet(ContentReader input)
        {
            #region Object Declarations
            //Sprite Sheet data format for intermediate: name, texture, animation keys, animations
            #endregion

            name = input.ReadObject<string>();
            texture = input.ReadObject<Texture2D>();
            // The two arrays are read back to back and zipped by index, so the keys array must
            // come first in the stream and match the animation array's order.
            animations = CombineKeysAndAnimations(input.ReadObject<string[]>(), input.ReadObject<AnimationData2D[]>());
            // Cached as floats so callers can turn pixel sizes into texture-space ratios without
            // casting the Texture2D's integer size each time.
            textureDimensions = new Vector2(texture.Width, texture.Height);
        }
        #endregion

        #region Private Util. Function(s)

        /// <summary>
        /// Pairs keys[i] with animations[i]. A duplicate key throws from Dictionary.Add, and an
        /// animations array shorter than keys throws IndexOutOfRange; extra animations past
        /// keys.Length are dropped.
        /// </summary>
        private Dictionary<string, AnimationData2D> CombineKeysAndAnimations(string[] keys, AnimationData2D[] animations)
        {
            #region Object Declarations
            Dictionary<string, AnimationData2D> combined = new Dictionary<string, AnimationData2D>(keys.Length);
            #endregion

            for (int i = 0; i < keys.Length; ++i)
                combined.Add(keys[i], animations[i]);

            return combined;
        }
        #endregion

        /// <summary>
        /// Debug dump of every animation's cell size and per-frame location and pixel rectangle,
        /// keys shown upper-cased. Assumes PixelRects is at least as long as Locations for each
        /// animation.
        /// </summary>
        public override string ToString()
        {
            string        str = "";

            str += String.Format("|----[{0}] Information----|\n", name);
            str += String.Format("Texture Dimensions: [{0}, {1}]\n", texture.Width, texture.Height);
            str += String.Format("Total Number of Animations: {0}\n", animations.Keys.Count);
            foreach(string key in animations.Keys)
            {
                str += String.Format("Animation Key: [{0}]\n", key.ToUpper());
                str += String.Format("\t-Cell Size: {0}\n", animations[key].Size.ToString());
                for(int c = 0; c < animations[key].Locations.Length; ++c )
                {
                    str += String.Format("\t-Location[{0}]: {1}\n", c, animations[key].Locations[c].ToString());
                    str += String.Format("\t-PixelRectangle[{0}]: {1}\n", c, animations[key].PixelRects[c].ToString());
                }
            }
            return str;
        }
    }
}
