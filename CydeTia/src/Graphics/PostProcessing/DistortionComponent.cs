/*
 * Applies a full-screen distortion pass. It samples the latest scene and the distortion map from
 * PostProcessManager, draws a quad into the full-resolution target, and then publishes that target
 * as the newest scene data for the passes that follow. Magnitude comes from the "Distortion
 * Magnitude" video option through a handler hooked up in the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Graphics.PostProcessing
{
    public class DistortionComponent
    {
        public const string DMag = "Distortion Magnitude";
        public const float MaxMagnitude = 400;

        GraphicsDevice _Device;
        Effect _DistortionEffect;
        Effect _AlphaCombineEffect;

        public float Magnitude;
        public float DistortionBlurThreshold = 2.5f;

        public DistortionComponent(Game game)
        {
            _Device = game.GraphicsDevice;
            _DistortionEffect = game.Content.Load<Effect>("Shaders\\PostProcesses\\ScreenDistortion");
            _AlphaCombineEffect = game.Content.Load<Effect>("Shaders\\PostProcesses\\AlphaCombine");
            OptionsManager.NumberChanges["Video"][DMag] += OnMagChange;
        }

        void OnMagChange(float v)
        {
            // Scales to the back-buffer width against 1920. For example, an option of 10 at width
            // 1280 gives about 6.67. BackBufferTarget must exist when the option fires.
            Magnitude = v * (PostProcessManager.BackBufferTarget.Width / 1920f);
        }

        public void Draw()
        {
            _Device.SetRenderTarget(PostProcessManager.FullResTargetToDrawTo);
            _DistortionEffect.Parameters["SceneMap"].SetValue(PostProcessManager.MostCurrentSceneData);
            _DistortionEffect.Parameters["DistortionMap"].SetValue(PostProcessManager.DistortionTarget);
            // Weakens as blur grows. A blur of 0 keeps the full magnitude, 1.25 halves it, and 2.5
            // brings it to 0; a blur above the threshold turns it negative.
            _DistortionEffect.Parameters["Magnitude"].SetValue(Magnitude * ((DistortionBlurThreshold - PostProcessManager.GaussianBlur.BlurAmount) / DistortionBlurThreshold));
            _DistortionEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FullResPixelOffset);
            _DistortionEffect.CurrentTechnique.Passes[0].Apply();
            // Draws two triangles over four vertices, using the vertex and index buffers already
            // bound to the device.
            _Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

            // Later passes read the distorted result as their input.
            PostProcessManager.MostCurrentSceneData = PostProcessManager.FullResTargetToDrawTo;
        }
    }
}
