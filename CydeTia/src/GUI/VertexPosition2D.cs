/*
 * A vertex that carries only a 2D position, with a declaration of one Vector2 Position element at
 * offset 0 for building vertex buffers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace CydeTia.GUI {

    public struct VertexPosition2D {

        public Vector2 Vector2;
        public VertexPosition2D(float x, float y) {
            Vector2 = new Vector2();
            Vector2.X = x;
            Vector2.Y = y;
        }

        public static readonly VertexDeclaration VertexDeclaration=new VertexDeclaration(new VertexElement[]{new VertexElement(0,VertexElementFormat.Vector2,VertexElementUsage.Position,0)});

    }

}
