/*
 * Blurs the current scene in two separable passes at fourth resolution and blends the result back
 * at full resolution. The constructor loads the blur and lerp-combine effects, builds symmetric
 * texel offsets sized to the blur shader's array, and sets BlurAmount to 0.5. Draw does nothing
 * until BlurAmount exceeds 1. It then blurs horizontally into FourthResTarget and vertically into
 * FourthResTarget2, and lerps the original scene toward that result into the full-res target.
 * Finally it publishes that target as MostCurrentSceneData.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Graphics.PostProcessing {

    public class GaussianBlurComponent {

        private GraphicsDevice Device;
        private Effect BlurEffect;
        private Effect LerpCombineEffect;
        public SmartParam BlurAmount;
        public Vector2[] SampleOffsets;

        public GaussianBlurComponent(Game game) {

            Device = game.GraphicsDevice;
            BlurEffect = game.Content.Load<Effect>(@"Shaders\PostProcesses\GaussianBlur");
            LerpCombineEffect = game.Content.Load<Effect>(@"Shaders\PostProcesses\LerpCombine");

            CalculateSampleOffsets();
            InitDefaults();

        }

        /// <summary>
        /// Offsets are centred on zero in whole-texel steps of the fourth-res target. With 15 array
        /// elements, mid is 7, which gives -7 to +7 texels. Each entry holds the matching X and Y
        /// step for its index.
        /// </summary>
        private void CalculateSampleOffsets() {

            int offsetsLength = BlurEffect.Parameters["SampleOffsets"].Elements.Count;

            SampleOffsets = new Vector2[offsetsLength];
            float tu = 1f / PostProcessManager.FourthResTarget.Width;
            float tv = 1f / PostProcessManager.FourthResTarget.Height;

            int mid = (offsetsLength - 1) / 2;

            for (int x = 0; x < offsetsLength; x++) {
                SampleOffsets[x].X = (-mid + x) * tu;
                SampleOffsets[x].Y = (-mid + x) * tv;
            }

        }

        public void InitDefaults() {
            BlurAmount = new SmartParam(0.5f, 0, float.MaxValue);
        }

        /// <summary>
        /// Call this after the fourth-res target changes size, because the offsets are computed
        /// from its dimensions.
        /// </summary>
        public void Refresh() {
            CalculateSampleOffsets();
        }

        public void Draw() {

            // Only a BlurAmount above 1 enables the effect, so the default of 0.5 leaves the scene
            // untouched.
            if ((float)BlurAmount > 1) {

                Device.SetRenderTarget(PostProcessManager.FourthResTarget);
                BlurEffect.CurrentTechnique = BlurEffect.Techniques["BlurHorizontal"];
                BlurEffect.Parameters["SampleOffsets"].SetValue(SampleOffsets);
                BlurEffect.Parameters["BlurAmount"].SetValue((float)BlurAmount);
                BlurEffect.Parameters["Map"].SetValue(PostProcessManager.MostCurrentSceneData);
                BlurEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FourthResPixelOffset);
                BlurEffect.CurrentTechnique.Passes[0].Apply();

                // Draws with whatever vertex and index buffers are bound on the device; this class
                // sets none.
                Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                Device.SetRenderTarget(PostProcessManager.FourthResTarget2);
                BlurEffect.CurrentTechnique = BlurEffect.Techniques["BlurVerticle"];
                BlurEffect.Parameters["SampleOffsets"].SetValue(SampleOffsets);
                BlurEffect.Parameters["BlurAmount"].SetValue((float)BlurAmount);
                BlurEffect.Parameters["Map"].SetValue(PostProcessManager.FourthResTarget);
                BlurEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FourthResPixelOffset);
                BlurEffect.CurrentTechnique.Passes[0].Apply();

                Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                Device.SetRenderTarget(PostProcessManager.FullResTargetToDrawTo);

                // Only the part of BlurAmount above 1 sets the mix: 1.5 gives a lerp of 0.5, and 2
                // or more gives the fully blurred image.
                LerpCombineEffect.Parameters["LerpAmount"].SetValue(MathHelper.Clamp((float)BlurAmount - 1, 0, 1));
                LerpCombineEffect.Parameters["LerpFromTexture"].SetValue(PostProcessManager.MostCurrentSceneData);
                LerpCombineEffect.Parameters["LerpToTexture"].SetValue(PostProcessManager.FourthResTarget2);
                LerpCombineEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FullResPixelOffset);
                LerpCombineEffect.CurrentTechnique.Passes[0].Apply();

                Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                // Later stages read the blended image through MostCurrentSceneData.
                PostProcessManager.MostCurrentSceneData = PostProcessManager.FullResTargetToDrawTo;

            }

        }

    }

}
