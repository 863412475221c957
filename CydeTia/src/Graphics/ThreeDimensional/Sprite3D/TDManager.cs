/*
 * Holds only static TransitionData presets, created once when the class is first used; the fields
 * are public and not readonly, so reassigning one changes it for every user.
 */
namespace CydeTia.Graphics.ThreeDimensional.Sprite3D
{
    using Microsoft.Xna.Framework;

    public static class TDManager // Class used solely for constants
    {
        public static TransitionData Identity = new TransitionData(1, 1, 0, 0, 0, 255);
        public static TransitionData ScaleAlphaRotationZero = new TransitionData(0, 0, 0, 0, 0, 0);
        public static TransitionData ScaleRotationZero = new TransitionData(0, 0, 0, 0, 0, 255);
        public static TransitionData AlphaRotationZero = new TransitionData(1, 1, 0, 0, 0, 0);
        /// <summary>
        /// π/15 is 12 degrees; the Neg variant below uses minus 12, and ScaleZeroQuickRotate uses
        /// twice this, 24 degrees.
        /// </summary>
        public static TransitionData AlphaZeroQuickRotate = new TransitionData(0, 0, 0, 0, MathHelper.Pi / 15, 0);
        public static TransitionData AlphaZeroNegQuickRotate = new TransitionData(0, 0, 0, 0, -MathHelper.Pi / 15, 0);
        public static TransitionData ScaleZeroQuickRotate = new TransitionData(0, 0, 0, 0, MathHelper.TwoPi / 15, 255);
    }
}
