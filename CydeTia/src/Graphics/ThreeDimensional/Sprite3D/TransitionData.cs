/*
 * Stores the scale, offset, angular velocity and alpha of one transition state, and blends two
 * such states along a smoothstep curve.
 */
using Microsoft.Xna.Framework;

namespace CydeTia.Graphics.ThreeDimensional.Sprite3D
{
    public struct TransitionData
    {
        public Vector2 Scale;
        public Vector2 Offset;
        public float AngularVelocity;
        public byte Alpha;

        public TransitionData(float scaleX, float scaleY, 
            float offsetX, float offsetY, float angularVelocity, 
            byte alpha)
        {
            Scale = new Vector2(scaleX, scaleY);
            Offset = new Vector2(offsetX, offsetY);
            AngularVelocity = angularVelocity;
            Alpha = alpha;
        }

        /// <summary>
        /// Percent is smoothstep, amount² × (3 − 2 × amount): 0.25 gives 0.15625 and 0.5 gives 0.5,
        /// easing both ends. Amount is not clamped, and Alpha is truncated by the byte cast.
        /// </summary>
        public static void SmoothTransition(ref TransitionData start, ref TransitionData end, float amount, out TransitionData current)
        {
            float percent = (amount * amount * (3 - (2 * amount)));
            current = new TransitionData();

            current.Scale.X = (percent * (end.Scale.X - start.Scale.X)) + start.Scale.X;
            current.Scale.Y = (percent * (end.Scale.Y - start.Scale.Y)) + start.Scale.Y;

            current.Offset.X = (percent * (end.Offset.X - start.Offset.X)) + start.Offset.X;
            current.Offset.Y = (percent * (end.Offset.Y - start.Offset.Y)) + start.Offset.Y;

            current.AngularVelocity = (percent * (end.AngularVelocity - start.AngularVelocity)) + start.AngularVelocity;
            current.Alpha = (byte)((percent * (end.Alpha - start.Alpha)) + start.Alpha);
        }
    }
}
