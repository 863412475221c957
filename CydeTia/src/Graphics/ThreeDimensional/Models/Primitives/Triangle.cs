/*
 * Holds one triangle's three corner positions, read from a content stream in the order Pos1, Pos2,
 * Pos3.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
    public class Triangle
    {
        public Vector3 Pos1, Pos2, Pos3;

        public Triangle(ContentReader input)
        {
            Pos1 = input.ReadVector3();
            Pos2 = input.ReadVector3();
            Pos3 = input.ReadVector3();
        }
    }
}
