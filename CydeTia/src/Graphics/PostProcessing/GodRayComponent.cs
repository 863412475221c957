/*
 * Renders light shafts from the active star as a post-process. It runs a radial blur of
 * GodRayDepthTarget about the star, a two-pass Gaussian blur, then an additive combine over the
 * current scene. The passes ping-pong between FourthResTarget2 and FourthResTarget, so no pass
 * reads the target it writes. Each pass draws four vertices as two triangles with
 * DrawIndexedPrimitives, so matching vertex and index buffers must already be set on the device.
 * The result lands in FullResTargetToDrawTo, which then becomes MostCurrentSceneData for whatever
 * runs next.
 */
using System;
using System.Linq;

using CydeTia.Gameplay;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace CydeTia.Graphics.PostProcessing
{
    public class GodRayComponent
    {
        GraphicsDevice Device;
        Effect RadialBlurEffect;
        Effect AdditiveCombineEffect;
        Effect GaussianBlurEffect;

        /// <summary>
        /// The effects are loaded before InitDefaults because it reads a parameter of the radial
        /// blur effect.
        /// </summary>
        public GodRayComponent(Microsoft.Xna.Framework.Game game)
        {
            Device = game.GraphicsDevice;

            RadialBlurEffect = game.Content.Load<Effect>("Shaders\\PostProcesses\\RadialBlur");
            AdditiveCombineEffect = game.Content.Load<Effect>("Shaders\\PostProcesses\\GodRayCombine");
            GaussianBlurEffect = game.Content.Load<Effect>("Shaders\\PostProcesses\\GaussianBlur");

            InitDefaults();
        }

        /// <summary>
        /// Radial blur radius; the shader receives its reciprocal, about 10.15 for the default.
        /// </summary>
        protected float Radius;
        /// <summary>
        /// Built with as many taps as the shader's GodRaySampleWeights array declares.
        /// </summary>
        float[] GaussianKernel;

        public void InitDefaults()
        {
            Radius = 0.0985f;

            GaussianKernel = DrawUtil.CreateGaussianBlurKernel(RadialBlurEffect.Parameters["GodRaySampleWeights"].Elements.Count, 20f, 1.0f);
        }

        public void Draw()
        {
            // Pass 1 runs a radial blur of the god-ray depth mask into FourthResTarget2, with the
            // star's world position and the camera's ViewProjection passed as centre data.
            Device.SetRenderTarget(PostProcessManager.FourthResTarget2);
            RadialBlurEffect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            RadialBlurEffect.Parameters["Scene"].SetValue(PostProcessManager.GodRayDepthTarget);
            RadialBlurEffect.Parameters["CenterPoint"].SetValue(SatelliteManager.ActiveStar.Position);
            RadialBlurEffect.Parameters["Radius"].SetValue(1.0f / Radius);
            RadialBlurEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FourthResPixelOffset);
            RadialBlurEffect.Parameters["GodRaySampleWeights"].SetValue(GaussianKernel);
            RadialBlurEffect.CurrentTechnique = RadialBlurEffect.Techniques["DepthZoomBlur"];
            RadialBlurEffect.CurrentTechnique.Passes[0].Apply();
            Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);


            // Pass 2 runs a horizontal blur that reads FourthResTarget2 and writes
            // FourthResTarget.
            Device.SetRenderTarget(PostProcessManager.FourthResTarget);

            GaussianBlurEffect.CurrentTechnique = GaussianBlurEffect.Techniques["BlurHorizontal"];
            GaussianBlurEffect.Parameters["SampleOffsets"].SetValue(PostProcessManager.GaussianBlur.SampleOffsets);
            GaussianBlurEffect.Parameters["BlurAmount"].SetValue(2);
            GaussianBlurEffect.Parameters["Map"].SetValue(PostProcessManager.FourthResTarget2);
            GaussianBlurEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FourthResPixelOffset);
            GaussianBlurEffect.CurrentTechnique.Passes[0].Apply();
            Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);


            // Pass 3 runs a vertical blur back into FourthResTarget2, which the combine pass
            // reads.
            Device.SetRenderTarget(PostProcessManager.FourthResTarget2);

            GaussianBlurEffect.CurrentTechnique = GaussianBlurEffect.Techniques["BlurVerticle"];
            GaussianBlurEffect.Parameters["SampleOffsets"].SetValue(PostProcessManager.GaussianBlur.SampleOffsets);
            GaussianBlurEffect.Parameters["BlurAmount"].SetValue(2);
            GaussianBlurEffect.Parameters["Map"].SetValue(PostProcessManager.FourthResTarget);
            GaussianBlurEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FourthResPixelOffset);
            GaussianBlurEffect.CurrentTechnique.Passes[0].Apply();
            Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

            // Pass 4 adds the blurred rays, tinted by the star's Color and scaled by its
            // GodRayIntensity, onto the current scene, with GodRayDepthTarget as a mask.
            Device.SetRenderTarget(PostProcessManager.FullResTargetToDrawTo);

            AdditiveCombineEffect.Parameters["MainTexture"].SetValue(PostProcessManager.MostCurrentSceneData);
            AdditiveCombineEffect.Parameters["DepthMask"].SetValue(PostProcessManager.GodRayDepthTarget);
            AdditiveCombineEffect.Parameters["AdditiveTexture"].SetValue(PostProcessManager.FourthResTarget2);
            AdditiveCombineEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FullResPixelOffset);

            AdditiveCombineEffect.Parameters["AdditiveTint"].SetValue(SatelliteManager.ActiveStar.Color);
            AdditiveCombineEffect.Parameters["Intensity"].SetValue(SatelliteManager.ActiveStar.GodRayIntensity);

            AdditiveCombineEffect.CurrentTechnique.Passes[0].Apply();
            Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);


            // Later post-processes must read this target rather than the earlier scene texture.
            PostProcessManager.MostCurrentSceneData = PostProcessManager.FullResTargetToDrawTo;
        }
    }
}
