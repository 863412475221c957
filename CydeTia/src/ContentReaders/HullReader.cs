/*
 * Deserializes a Hull from XNA content by passing the reader to Hull's own constructor.
 */
using Microsoft.Xna.Framework.Content;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.ContentReaders
{
    public class HullReader : ContentTypeReader<Hull>
    {
        protected override Hull Read(ContentReader input, Hull existingInstance)
        {
            return new Hull(input);
        }
    }
}
