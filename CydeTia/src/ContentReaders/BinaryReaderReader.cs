/*
 * Content pipeline readers: serialized bytes come back as a BinaryReader over an in-memory stream,
 * and AnimationData2D is built by handing the ContentReader to its constructor, which reads its
 * own data.
 */
using Microsoft.Xna.Framework.Content;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using System.IO;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.ContentReaders
{
    public class BinaryReaderReader : ContentTypeReader<BinaryReader>
    {
        protected override BinaryReader Read(ContentReader input, BinaryReader existingInstance)
        {
            return new BinaryReader(new MemoryStream(input.ReadObject<byte[]>()));
        }
    }

    public class AnimationData2DReader : ContentTypeReader<AnimationData2D>
    {
        protected override AnimationData2D Read(ContentReader input, AnimationData2D existingInstance)
        {
            return new AnimationData2D(input);
        }
    }
}
