using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Util;
using System;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
    /// <summary>
    /// A primitive object representing a cylinder primitive which can be created manually.
    /// </summary>
    public class CylinderPrimitive : Primitive3D
    {
        public float Radius;
        public int Divisions;

        /// <summary>
        /// Constructs a new cylinder primitive, with the specified start and end points, radius, and num of divisions.
        /// </summary>
        /// <param name="start">The start point of the cylinder.</param>
        /// <param name="end">The end point of the cylinder.</param>
        /// <param name="radius">The radius of the cylinder.</param>
        /// <param name="divisions">The number of cylinder sides.</param>
        public CylinderPrimitive(Vector3 start, Vector3 end, float radius, int divisions)
        {
            this.Radius = radius;
            this.Divisions = divisions;

            // One extra vertex per ring repeats the start angle with U = 1, so the texture seam
            // does not wrap back to 0.
            int VertexLengthOfSegment = divisions + 1;

            Vector3 direction = Vector3.Normalize(end - start);
            Vector3 normal = MathUtil.GenerateOrthonormalVectorFromDirection(direction);
            Vector3 bitangent = Vector3.Cross(direction, normal);

            // Four rings are made: side and cap rings at each end share positions but have
            // different normals, plus two cap centre vertices.
            VertexCount = VertexLengthOfSegment * 4 + 2;
            VertexData = new VertexPositionNormalTexture[VertexCount];

            // Create the tube part
            float theta = 0;
            // Divisions must be above zero, or this angle step and the index counts break.
            float uTexCoordInc = MathHelper.TwoPi / divisions;
            int i;

            // Triangle Front
            for (i = 0; i < VertexLengthOfSegment; ++i)
            {
                VertexData[i].Normal = (((float)Math.Cos(theta) * normal) + ((float)Math.Sin(theta) * bitangent));
                VertexData[i].Position = start + (VertexData[i].Normal * radius);
                VertexData[i].TextureCoordinate = new Vector2(theta / MathHelper.TwoPi, 0);
                theta += uTexCoordInc;
            }

            // Triangle Backside
            theta = 0;
            for (i = VertexLengthOfSegment; i < VertexLengthOfSegment * 2; ++i)
            {                
                // The cap ring copies the side ring's positions but uses the axis normal so the
                // cap lights flat.
                VertexData[i].Normal = -direction;
                VertexData[i].Position = start + VertexData[i - VertexLengthOfSegment].Normal * radius;
                VertexData[i].TextureCoordinate = new Vector2(theta / MathHelper.TwoPi, 0);
                theta += uTexCoordInc;
            }

            // Triangle Front
            theta = 0;
            for (i = VertexLengthOfSegment * 2; i < VertexLengthOfSegment * 3; ++i)
            {
                VertexData[i].Normal = (((float)Math.Cos(theta) * normal) + ((float)Math.Sin(theta) * bitangent));
                VertexData[i].Position = end + (VertexData[i].Normal * radius);
                VertexData[i].TextureCoordinate = new Vector2(theta / MathHelper.TwoPi, 1.0f);
                theta += uTexCoordInc;
            }

            // Triangle Backside
            theta = 0;
            for (i = VertexLengthOfSegment * 3; i < VertexLengthOfSegment * 4; ++i)
            {                
                VertexData[i].Normal = direction;
                VertexData[i].Position = end + VertexData[i - VertexLengthOfSegment].Normal * radius;
                VertexData[i].TextureCoordinate = new Vector2(theta / MathHelper.TwoPi, 1.0f);
                theta += uTexCoordInc;
            }

            // The cap centers
            int Plugs = VertexData.Length - 2; // This is the index of the center of the start-cap circle
            int FrontPlug = VertexData.Length - 1; // this is the index of the front cap
            VertexData[Plugs].Position = start;
            VertexData[Plugs].Normal = -direction; // point away from tube again
            VertexData[Plugs].TextureCoordinate = new Vector2(.5f, 0);

            VertexData[FrontPlug].Position = end;
            VertexData[FrontPlug].Normal = direction; // once again, point away from tube
            VertexData[FrontPlug].TextureCoordinate = new Vector2(0.5f, 1.0f);
            // End cap centers


            TriCount = Divisions * 4;
            IndexData = new int[TriCount * 3]; // Create an index buffer
            int Cur = 0; // The index to start at for every line            

            for (i = 0; i < Divisions; ++i)
            {
                // Bottom Tri
                IndexData[Cur++] = (i);
                // Side triangles join the start side ring to the end side ring, two rings later,
                // not to the start cap ring in between.
                IndexData[Cur++] = (i + VertexLengthOfSegment * 2);
                IndexData[Cur++] = (i + 1);

                // Top Tri
                IndexData[Cur++] = (i + 1);
                IndexData[Cur++] = (i + VertexLengthOfSegment * 2);
                IndexData[Cur++] = (i + VertexLengthOfSegment * 2 + 1);
            }

            // Caps time
            for (int j = 0; j < Divisions; ++j)
            {
                 // The start cap and end cap use opposite winding so both face outward along their
                 // own axis normal.
                 IndexData[Cur++] = VertexLengthOfSegment + j;
                 IndexData[Cur++] = VertexLengthOfSegment + j + 1;
                 IndexData[Cur++] = Plugs;

                 IndexData[Cur++] = VertexLengthOfSegment * 3 + j + 1;
                 IndexData[Cur++] = VertexLengthOfSegment * 3 + j;
                 IndexData[Cur++] = FrontPlug;
            }
          
            // Set the index buffer...
            IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);

            VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionNormalTexture>(VertexData);

        } // End constructor

        /// <summary>
        /// Constructs a new cylinder primitive, with the specified start and end points, radius, and num of divisions. 
        /// There is no cap, which is useful in certain situations, like the LineRender class.
        /// </summary>
        /// <param name="start">The start point of the cylinder.</param>
        /// <param name="end">The end point of the cylinder.</param>
        /// <param name="radius">The radius of the cylinder.</param>
        /// <param name="divisions">The number of cylinder sides.</param>
        public CylinderPrimitive(Vector3 start, Vector3 end, float radius, int divisions, bool noCapConstructor)
        {
            this.Radius = radius;
            this.Divisions = divisions;

            int VertexLengthOfSegment = divisions + 1;

            Vector3 direction = Vector3.Normalize(end - start);
            Vector3 normal = MathUtil.GenerateOrthonormalVectorFromDirection(direction);
            Vector3 bitangent = Vector3.Cross(direction, normal);

            // With no cap only the two side rings are needed, and each end triangle joins ring i
            // to the ring one segment later.
            VertexCount = VertexLengthOfSegment * 2;
            VertexData = new VertexPositionNormalTexture[VertexCount];

            // Create the tube part
            float theta = 0;
            float uTexCoordInc = MathHelper.TwoPi / divisions;
            int i;

            // Triangle Front
            for (i = 0; i < VertexLengthOfSegment; ++i)
            {
                VertexData[i].Normal = (((float)Math.Cos(theta) * normal) + ((float)Math.Sin(theta) * bitangent));
                VertexData[i].Position = start + (VertexData[i].Normal * radius);
                VertexData[i].TextureCoordinate = new Vector2(theta / MathHelper.TwoPi, 0);
                theta += uTexCoordInc;
            }

            // Triangle Front
            theta = 0;
            for (i = VertexLengthOfSegment; i < VertexLengthOfSegment * 2; ++i)
            {
                VertexData[i].Normal = (((float)Math.Cos(theta) * normal) + ((float)Math.Sin(theta) * bitangent));
                VertexData[i].Position = end + (VertexData[i].Normal * radius);
                VertexData[i].TextureCoordinate = new Vector2(theta / MathHelper.TwoPi, 1.0f);
                theta += uTexCoordInc;
            }

            TriCount = Divisions * 2;
            IndexData = new int[TriCount * 3]; // Create an index buffer
            int Cur = 0; // The index to start at for every line            

            for (i = 0; i < Divisions; ++i)
            {
                // Bottom Tri
                IndexData[Cur++] = (i);
                IndexData[Cur++] = (i + VertexLengthOfSegment);
                IndexData[Cur++] = (i + 1);

                // Top Tri
                IndexData[Cur++] = (i + 1);
                IndexData[Cur++] = (i + VertexLengthOfSegment);
                IndexData[Cur++] = (i + VertexLengthOfSegment + 1);
            }

            // Set the index buffer...
            IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);

            VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionNormalTexture>(VertexData);
        }

        /// <summary>
        /// Creates a cylinder where you can scale the caps of the cylinder and keep
        /// the normals roughly consistent with what you would expect.
        /// </summary>
        /// <param name="scaleableNormals">0 if no scaling, any other value points the side normals away from the cylinder's middle.</param>
        public CylinderPrimitive(Vector3 start, Vector3 end, float radius, int divisions, byte scaleableNormals)
        {
            this.Radius = radius;
            this.Divisions = divisions;

            int VertexLengthOfSegment = divisions + 1;

            Vector3 direction = Vector3.Normalize(end - start);
            Vector3 normal = MathUtil.GenerateOrthonormalVectorFromDirection(direction);
            Vector3 bitangent = Vector3.Cross(direction, normal);
            // The middle point is used for outward normals so that when the caps are scaled the
            // side shading still faces away from the centre.
            Vector3 middle = Vector3.Lerp(start, end, 0.5f);

            // The caps reuse the side rings here, so cap triangles share the side normals instead
            // of having flat ones.
            VertexCount = VertexLengthOfSegment * 2 + 2;
            VertexData = new VertexPositionNormalTexture[VertexCount];

            // Create the tube part
            float theta = 0;
            float uTexCoordInc = MathHelper.TwoPi / divisions;
            int i;

            // Triangle Front
            for (i = 0; i < VertexLengthOfSegment; ++i)
            {
                VertexData[i].Normal = (((float)Math.Cos(theta) * normal) + ((float)Math.Sin(theta) * bitangent));
                VertexData[i].Position = start + (VertexData[i].Normal * radius);

                // Scale the normals for prettyness, but add the caveat that the middle of the cylinder should still reflect light uniformly 
                if (scaleableNormals > 0)
                    VertexData[i].Normal = Vector3.Normalize(VertexData[i].Position - middle);
                VertexData[i].TextureCoordinate = new Vector2(theta / MathHelper.TwoPi, 0);
                theta += uTexCoordInc;
            }

            // Triangle Front
            theta = 0;
            for (i = VertexLengthOfSegment; i < VertexLengthOfSegment * 2; ++i)
            {
                VertexData[i].Normal = (((float)Math.Cos(theta) * normal) + ((float)Math.Sin(theta) * bitangent));
                VertexData[i].Position = end + (VertexData[i].Normal * radius);
                //Scale the normals for prettyness, but add the caveat that the middle of the cylinder should still reflect light uniformly
                if (scaleableNormals > 0)
                    VertexData[i].Normal = Vector3.Normalize(VertexData[i].Position - middle);
                VertexData[i].TextureCoordinate = new Vector2(theta / MathHelper.TwoPi, 1.0f);
                theta += uTexCoordInc;
            }

            // The cap centers
            int Plugs = VertexData.Length - 2; // This is the index of the center of the start-cap circle
            int FrontPlug = VertexData.Length - 1; // this is the index of the front cap
            VertexData[Plugs].Position = start;
            VertexData[Plugs].Normal = -direction; // point away from tube again
            VertexData[Plugs].TextureCoordinate = new Vector2(0.5f, 0);

            VertexData[FrontPlug].Position = end;
            VertexData[FrontPlug].Normal = direction; // once again, point away from tube
            VertexData[FrontPlug].TextureCoordinate = new Vector2(0.5f, 1.0f);
            // End cap centers
            
            TriCount = Divisions * 4;
            IndexData = new int[TriCount * 3]; // Create an index buffer

            int Cur = 0; // The index to start at for every line

            for (int i2 = 0; i2 < Divisions; ++i2)
            {
                // Bottom Tri
                IndexData[Cur++] = i2;
                IndexData[Cur++] = i2 + VertexLengthOfSegment;
                IndexData[Cur++] = i2 + 1;

                // Top Tri
                IndexData[Cur++] = i2 + 1;
                IndexData[Cur++] = i2 + VertexLengthOfSegment;
                IndexData[Cur++] = i2 + VertexLengthOfSegment + 1;
            }

            // Caps time
            for (int i2 = 0; i2 < Divisions; ++i2)
            {
                 // The caps are built on the side rings, so the cap edges take their shading from
                 // the side normals.
                 IndexData[Cur++] = i2;
                 IndexData[Cur++] = i2 + 1;
                 IndexData[Cur++] = Plugs;

                 IndexData[Cur++] = VertexLengthOfSegment + i2 + 1;
                 IndexData[Cur++] = VertexLengthOfSegment + i2;
                 IndexData[Cur++] = FrontPlug;
            }
          
            // Set the index buffer...
            IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);

            VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionNormalTexture>(VertexData);

        } // End constructor
    }
}
