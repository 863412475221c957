/*
 * Defines a vertex for post-processing quads whose screen position and texture coordinate reach
 * the pipeline together as one four-float position.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CydeTia.Graphics.PostProcessing
{
    /// <summary>
    /// Sequential layout keeps ScreenCoord before TexCoord, so together they fill the four floats
    /// in that order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VertexPostProcess
    {
        public Vector2 ScreenCoord;
        public Vector2 TexCoord;

        public VertexPostProcess(float screenX, float screenY, float texCoordX, float texCoordY)
        {
            ScreenCoord.X = screenX;
            ScreenCoord.Y = screenY;
            TexCoord.X = texCoordX;
            TexCoord.Y = texCoordY;
        }

        /// <summary>
        /// One Vector4 at offset 0 covers both 8-byte fields, so a shader reads xy as the screen
        /// coordinate and zw as the texture coordinate.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[]{ 
        new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.Position,0)});
    }
}
