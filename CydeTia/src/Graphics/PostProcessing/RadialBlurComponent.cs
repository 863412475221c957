namespace CydeTia.Graphics.PostProcessing
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using CydeTia.Graphics.Cameras;
    using CydeTia.Interfaces;
    using CydeTia.Util;

    using System;

    /// <summary>
    /// The effect object that blurs towards the center of.
    /// </summary>
    public class RadialBlurComponent
    {
        /// <summary>
        /// Handle to the graphics device.
        /// </summary>
        private GraphicsDevice _Device;

        /// <summary>
        /// Handle to the blur effect.
        /// </summary>
        private Effect _BlurEffect;

        /// <summary>
        /// Handle to the combine effect.
        /// </summary>
        private Effect _CombineEffect;

        /// <summary>
        /// Determines whether the zoom blur effect is active and where to center the effect.
        /// If null the active camera is used.
        /// </summary>
        protected IAnimated Target;

        /// <summary>
        /// The radius of the zoom effect.
        /// </summary>
        public SmartParam Radius;

        /// <summary>
        /// The samples used in the gaussian kernel.
        /// </summary>
        private float[] _GaussianKernel;

        /// <summary>
        /// The cutoff radius before we will just omit drawing this effect.
        /// </summary>
        public float Cutoff;

        /// <summary>
        /// Constructs a new radial blur component from the passed in game implementation.
        /// </summary>
        /// <param name="game">Game implementation to use to create the graphics device.</param>
        public RadialBlurComponent(Game game)
        {
            this._Device = game.GraphicsDevice;
            this._BlurEffect = game.Content.Load<Effect>(@"Shaders\PostProcesses\RadialBlur");
            this._CombineEffect = game.Content.Load<Effect>(@"Shaders\PostProcesses\AlphaCombine");

            this.InitDefaults();
        }

        /// <summary>
        /// Prepares the default radius and other stuff like that.
        /// </summary>
        public void InitDefaults()
        {
            // Set the default radius to eventually be sure we arent really causing any blur.
            this.Cutoff = 4.25f;
            // The radius starts 0.25 above the cutoff, at 4.5 against 4.25, so no blur is drawn
            // until a multiplier lowers it.
            this.Radius = new SmartParam(this.Cutoff + 0.25f, 0.125f, float.MaxValue);

            // The kernel length is taken from the shader's SampleWeights array size, so the effect
            // and the kernel always agree.
            this._GaussianKernel = DrawUtil.CreateGaussianBlurKernel(this._BlurEffect.Parameters["SampleWeights"].Elements.Count, 10.0f, 1.0f);
        }

        /// <summary>
        /// Draws the radial blur post process effect.
        /// </summary>
        public void Draw()
        {
            // This value is overwritten below by the distance-weighted lerp.
            float radius = (float)this.Radius;

            // Compute the center of the ship to perform the little zoom in o really thing around.
            Vector3 kinetoPosition;
            // The follow target is kept only until the radius returns to its default; after that,
            // the camera's target is used.
            if (this.Target != null)
            {
                // Grab the position of the target.
                kinetoPosition = this.Target.GetPosition();

                // If the radius is done as diminishing then kill the target.
                if (this.Radius.InDefaultState()) this.Target = null;
            }
            // Otherwise use the camera.
            else if (CameraManager.ActiveCamera.Target != null)
            {
                // Without an explicit target, the blur centers on what the camera follows, or on
                // the camera itself if it follows nothing.
                kinetoPosition = CameraManager.ActiveCamera.Target.GetPosition();
            }
            else
            {
                kinetoPosition = CameraManager.ActiveCamera.GetPosition();
            }

            // The position, in proj space.
            Vector4 ppos = new Vector4(kinetoPosition, 1.0f);
            Vector4 ProjSpace;
            // The perspective divide turns the position into normalized device coordinates from -1
            // to 1.
            Vector4.Transform(ref ppos, ref CameraManager.ActiveCamera.ViewProjection, out ProjSpace);
            // If the center is at or behind the camera plane, W can be zero or negative, which
            // distorts this distance.
            ProjSpace /= ProjSpace.W;

            // The distance from the center of the screen is square-root of the sum of the squares of the projected space coords.
            // Then clipped from 0 to 1.
            float distance = (float)Math.Sqrt(ProjSpace.X * ProjSpace.X + ProjSpace.Y * ProjSpace.Y);

            // In -1 to 1 clip space, we only need half this amount.
            distance *= 0.5f;

            // Lerp the radius amount.
            radius = MathHelper.Lerp((float)this.Radius, this.Radius.Default, Math.Min(distance * distance * distance, 1.0f));

            // Skip doing this if the radius is greater than some cut off.
            if (radius < this.Cutoff)
            {
                // The blur renders at half resolution and is then combined back into the
                // full-resolution target.
                this._Device.SetRenderTarget(PostProcessManager.HalfResTarget);

                // Set the blur effect.
                this._BlurEffect.CurrentTechnique = this._BlurEffect.Techniques["ZoomBlur"];

                // Set the data to the effect.
                this._BlurEffect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                this._BlurEffect.Parameters["Scene"].SetValue(PostProcessManager.MostCurrentSceneData);
                this._BlurEffect.Parameters["CenterPoint"].SetValue(kinetoPosition);
                this._BlurEffect.Parameters["Radius"].SetValue(radius);
                this._BlurEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.HalfResPixelOffset);
                this._BlurEffect.Parameters["SampleWeights"].SetValue(this._GaussianKernel);

                // Apply the blur effect.
                this._BlurEffect.CurrentTechnique.Passes[0].Apply();

                // Draw to the half resolution target.
                this._Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                // Set the target to be drawn to as the full resolution target.
                this._Device.SetRenderTarget(PostProcessManager.FullResTargetToDrawTo);

                // Set the combine effect.
                this._CombineEffect.Parameters["Texture"].SetValue(PostProcessManager.MostCurrentSceneData);
                this._CombineEffect.Parameters["TextureWithAlphaInfo"].SetValue(PostProcessManager.HalfResTarget);
                this._CombineEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FullResPixelOffset);
                this._CombineEffect.CurrentTechnique = this._CombineEffect.Techniques["Combine"];
                this._CombineEffect.CurrentTechnique.Passes[0].Apply();

                // Draw on the screen to apply the effects.
                this._Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                // Reassign the most current scene data.
                PostProcessManager.MostCurrentSceneData = PostProcessManager.FullResTargetToDrawTo;
            }
        }

        /// <summary>
        /// Changes the radial blur data.
        /// </summary>
        /// <param name="target">Target to follow.</param>
        /// <param name="multiplier">Additive multiplier to apply.</param>
        public void SetActiveRadialBlurData(IAnimated target, ParamDelta multiplier)
        {
            // The target is replaced, but the multiplier is added onto the existing radius, so
            // repeated calls stack.
            this.Target = target;
            this.Radius.AddMultiplier(multiplier);
        }
    }
}
