/*
 * Holds one 2D corner offset per vertex for particle sprites. The static declaration describes it
 * to the graphics device as a single Vector2 at byte offset 0, with Position usage and usage index
 * 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.Vertices
{
    public struct VertexSpriteOffset
    {
        public static readonly VertexDeclaration VertexDeclaration;
        public Vector2 Offset;

        static VertexSpriteOffset() {
            VertexDeclaration = new VertexDeclaration(new[] {
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0)
            });
        }

        public VertexSpriteOffset(Vector2 particleCorner) {
            Offset = particleCorner;
        }

        public VertexSpriteOffset(float x, float y) {
            Offset = new Vector2(x, y);
        }
    }
}
