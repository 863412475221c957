/*
 * A content reader that builds an AttachNode straight from the stream and ignores any existing
 * instance.
 */
using Microsoft.Xna.Framework.Content;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;

namespace CydeTia.ContentReaders
{
    public class AttachNodeReader : ContentTypeReader<AttachNode>
	{
        protected override AttachNode Read(ContentReader input, AttachNode existingInstance)
        {
            return new AttachNode(input);
        }
    }
}
