/*
 * Builds a flat polar grid in the XZ plane as a vertex and index buffer pair: concentric rings, a
 * center vertex, and spoke vertices on the outer rim. Vertices are laid out ring by ring from the
 * outer radius inward, and each ring ends with a duplicate of its first vertex at a full turn. The
 * center follows, then the spoke ends. For circleDivs 4, radialDivs 2 and angularDivs 4, this
 * gives 5*2 + 4 + 1 = 15 vertices and 4*2 + 4 = 12 index triples. Normals hold each vertex's
 * horizontal direction, the center's normal points up, and texture coordinates map the disk onto
 * the unit square.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives {
    public class PolarGridPrimitive : Primitive3D {

        public float Radius;
        public int CircleDivs;
        public int RadialDivs;
        public int AngularDivs;

        public PolarGridPrimitive(float radius, int circleDivs, int radialDivs, int angularDivs) {

            Radius = radius;
            CircleDivs = circleDivs;
            RadialDivs = radialDivs;
            AngularDivs = angularDivs;

            int small_vertsPerCircle = circleDivs + 1;

            VertexCount = small_vertsPerCircle * radialDivs + angularDivs + 1;
            VertexData = new VertexPositionNormalTexture[VertexCount];

            // Each ring shrinks by radius/radialDivs, so the innermost ring sits at that step and
            // not at zero.
            float lradius_portion = radius / radialDivs;
            float lradius = radius;
            float angle = 0f;
            float angle_portion = MathHelper.TwoPi / circleDivs;

            int i = 0;
            for (int lring = radialDivs; lring > 0; --lring) {
                angle = 0f;
                for (int lcur = 0; lcur <= circleDivs; ++lcur) {
                    VertexData[i].Normal.X = (float)Math.Cos(angle);
                    VertexData[i].Normal.Y = 0;
                    VertexData[i].Normal.Z = (float)Math.Sin(angle);
                    // The position is the unit direction scaled by the ring radius; for example,
                    // angle 0 on a radius-2 ring gives (2, 0, 0).
                    VertexData[i].Position = lradius * VertexData[i].Normal;
                    // Maps X and Z from -1..1 to 0..1, so every ring has the same texture
                    // coordinate at a given angle.
                    VertexData[i].TextureCoordinate=new Vector2((VertexData[i].Normal.X+1)*.5f,(VertexData[i].Normal.Z+1)*.5f);
                    ++i;
                    angle += angle_portion;
                }
                lradius -= lradius_portion;
            }
            // Here i points just past the last ring vertex, which is where the center vertex goes.
            VertexData[i].Position = Vector3.Zero;
            VertexData[i].Normal = Vector3.UnitY;
            VertexData[i].TextureCoordinate = new Vector2(.5f, .5f);

            int center_vertex = i;

            ++i;
            angle = 0f;
            // Spokes use their own angular step and always lie on the outer radius.
            angle_portion = MathHelper.TwoPi / angularDivs;
            lradius = radius;
            for (int lcur=0; lcur < angularDivs; ++lcur) {
                VertexData[i].Normal.X = (float)Math.Cos(angle);
                VertexData[i].Normal.Y = 0;
                VertexData[i].Normal.Z = (float)Math.Sin(angle);
                VertexData[i].Position = lradius * VertexData[i].Normal;
                VertexData[i].TextureCoordinate = new Vector2((VertexData[i].Normal.X + 1) * .5f, (VertexData[i].Normal.Z + 1) * .5f);
                ++i;
                angle += angle_portion;
            }

            TriCount = circleDivs * radialDivs + angularDivs;
            IndexData = new int[TriCount*3];

            int lindex=0;
            for (int lrline = 0; lrline < radialDivs; ++lrline) {
                for (int lccent = 0; lccent < circleDivs; ++lccent) {
                    // Ring index 0 is the outermost ring; each triple uses a vertex and its next
                    // neighbour on that ring, then repeats the first vertex.
                    IndexData[lindex++] = lrline * small_vertsPerCircle + lccent;
                    IndexData[lindex++] = lrline * small_vertsPerCircle + lccent + 1;
                    IndexData[lindex++] = lrline * small_vertsPerCircle + lccent;
                }
            }

            for (int lrline = 0; lrline < angularDivs; ++lrline) {
                // Each spoke triple pairs one rim vertex stored after the center with the center
                // itself.
                IndexData[lindex++] = center_vertex + lrline + 1;
                IndexData[lindex++] = center_vertex;
                IndexData[lindex++] = center_vertex + lrline + 1;
            }

            VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData(VertexData);

            // Uses 32-bit indices, so vertex counts beyond the 16-bit range can be addressed.
            IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(IndexData);

        }

    }

}
