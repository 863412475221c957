using Microsoft.Xna.Framework.Content;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.ContentReaders
{
    /// <summary>
    /// Content pipeline reader that builds a SimpleModel from the content stream.
    /// </summary>
    public class SimpleModelReader : ContentTypeReader<SimpleModel>
    {
        protected override SimpleModel Read(ContentReader input, SimpleModel existingInstance)
        {
            return new SimpleModel(input);
        }
    }
}
