/*
 * Stores a directional light: a colour as an RGB vector, and a normalized direction reversed from
 * the one passed in.
 */
using Microsoft.Xna.Framework;

namespace CydeTia.Graphics.Lights
{
    public class DirectionalLightRR
    {
        public Vector3 Direction;
        public Vector3 Color;
        public DirectionalLightRR(Vector3 direction, Vector3 color)
        {
            Direction = direction;
            Color = color;
            Direction.Normalize();
            Direction = -Direction;
        }
        public DirectionalLightRR(Vector3 direction, Color color)
        {
            Direction = direction;
            Color = color.ToVector3();
            Direction.Normalize();
            Direction = -Direction;
        }
    }
}
