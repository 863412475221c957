/*
 * A position-only vertex whose declaration maps its single Vector3 to position semantic 0 at
 * offset 0, giving a 12-byte stride.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Graphics.TwoDimensional.RostrumGrid
{
    public struct VertexPosition
    {
        public Vector3 Position;

        public VertexPosition(Vector3 position)
        {
            Position = position;
        }

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
            (
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0) //0 //Base
            );
    }
}
