/*
 * Content pipeline reader that builds each SpriteSheet by handing the content stream to the
 * SpriteSheet constructor, ignoring any existing instance.
 */
using Microsoft.Xna.Framework.Content;

using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.ContentReaders
{
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            return new SpriteSheet(input);
        }
    }
}
