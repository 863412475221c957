/*
 * Draws the translucent and distortion parts of a frame through one shared instance. Draw first
 * renders the queued alpha models and the live after-images with non-premultiplied blending. Then,
 * if any distortion source exists and the blur is below its threshold, it draws all distortion
 * geometry additively into the distortion target and flags the post-process step. After-images are
 * pooled: AddAfterImage takes one from the queue, and the draw loop returns it once its Draw
 * reports 0. Initialize must run before the other methods, since it creates the lists and loads
 * the stealth shader.
 */
namespace CydeTia.Graphics.PostProcessing
{
    using System.Collections.Generic;

    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using CydeTia.Gameplay;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Graphics.Cameras;
    using CydeTia.Graphics.ThreeDimensional.ConeSystem;
    using CydeTia.Graphics.ThreeDimensional.LineSystem;
    using CydeTia.Graphics.ThreeDimensional.Models;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.ThreeDimensional.Sprite3D;
    using CydeTia.Graphics.ThreeDimensional.VertexStreams;
    #endregion

    /// <summary>
    /// Singleton. AlphaModels and StealthEntities are refilled by callers every frame and emptied
    /// here each frame, while after-images persist across frames until their Draw returns 0.
    /// </summary>
    public class TransperencyAndDistortionManager
    {
        /// <summary>
        /// The constructor is private, so this field holds the only instance.
        /// </summary>
        public static readonly TransperencyAndDistortionManager Instance =
            new TransperencyAndDistortionManager();
        private GraphicsDevice Device;
        /// <summary>
        /// DrawAlphaModels draws and empties this list, so a model must be added again each frame
        /// it should appear.
        /// </summary>
        public List<GameModel> AlphaModels;

        /// <summary>
        /// Active after-images; each stays here until its Draw returns 0 or Unload runs.
        /// </summary>
        protected List<GameModelAfterImage> AfterImages;
        /// <summary>
        /// Pool of reusable after-images; it starts with 200, and AddAfterImage adds one more
        /// whenever it is empty, so adding never fails for lack of space.
        /// </summary>
        protected Queue<GameModelAfterImage> InactiveAfterImages;

        public List<Entity> StealthEntities;
        /// <summary>
        /// Static and loaded in Initialize, so it is null until Initialize has run.
        /// </summary>
        public static Effect StealthEffect;

        private TransperencyAndDistortionManager()
        {
        }

        public void Initialize(Game game)
        {
            Device = game.GraphicsDevice;

            this.AlphaModels = new List<GameModel>();

            this.AfterImages = new List<GameModelAfterImage>();
            this.InactiveAfterImages = new Queue<GameModelAfterImage>(200);
            for (int x = 0; x < 200; x++)
            {
                InactiveAfterImages.Enqueue(new GameModelAfterImage());
            }
            this.StealthEntities = new List<Entity>();
            StealthEffect = game.Content.Load<Effect>("Shaders\\StealthModel");
        }

        /// <summary>
        /// Alpha models and after-images are drawn onto the current target before the distortion
        /// pass switches the render target.
        /// </summary>
        public void Draw()
        {
            DrawAlphaModels();
            DrawAfterImages();

            // The distortion pass runs only when at least one source adds to this sum and the blur
            // is below the threshold; under strong blur it is skipped entirely.
            if (StealthEntities.Count + ParticleBatch.CBuffer.GetPartitionCount(BlendType.Distortion) 
                + LineBatch.CBuffer.GetPartitionCount(BlendType.Distortion)
                + VStreamBatch.CBuffer.GetPartitionCount(BlendType.Distortion)
                + ConeManager.DistortionCones.Count + ConeManager.NumDistortion
                + ClientManager.DistortionProjectiles.Count
                + ClientManager.AnimatedSprites.LinkedLists[BlendType.Distortion].Count > 0 &&
                PostProcessManager.GaussianBlur.BlurAmount < PostProcessManager.Distortion.DistortionBlurThreshold)
            {
                PostProcessManager.DrawDistortion = 1;
                Device.SetRenderTarget(PostProcessManager.DistortionTarget);
                // Cleared to black so that, with additive blending, pixels no distortion source
                // touches stay at zero.
                Device.Clear(Color.Black);
                Device.BlendState = BlendState.Additive;
                // Depth testing is off, so distortion geometry is not hidden by scene objects
                // drawn earlier.
                Device.DepthStencilState = DepthStencilState.None;
                Device.RasterizerState = RasterizerState.CullCounterClockwise;
                ParticleBatch.DrawDistortionParticles();
                Sprite3DBatch.DrawDistortion();
                LineBatch.DrawDistortionLines();
                VStreamBatch.DrawDistortion();
                ConeManager.DrawDistortionCones();
                DrawStealthEntities();
            }
            // Cleared here as well because DrawStealthEntities is not reached when the pass is
            // skipped, so stale entities never carry into the next frame.
            StealthEntities.Clear();
            PostProcessManager.MostCurrentSceneData = PostProcessManager.BackBufferTarget;
        }

        public void DrawAlphaModels()
        {
            if (AlphaModels.Count > 0)
            {
                Device.BlendState = BlendState.NonPremultiplied;
                Device.DepthStencilState = DepthStencilState.Default;
                Device.RasterizerState = RasterizerState.CullCounterClockwise;
                for (int x = 0; x < AlphaModels.Count; x++)
                {
                    AlphaModels[x].DrawAlpha();
                }
                AlphaModels.Clear();
            }
        }
        private void DrawAfterImages()
        {
            if (AfterImages.Count > 0)
            {
                Device.BlendState = BlendState.NonPremultiplied;
                Device.DepthStencilState = DepthStencilState.Default;
                Device.RasterizerState = RasterizerState.CullCounterClockwise;
                // Walks backward so RemoveAt does not shift the indexes still to be visited.
                for (int x = AfterImages.Count - 1; x >= 0; x--)
                {
                    // Draw
                    if (AfterImages[x].Draw() == 0) // If it lived its life, kill it
                    {
                        // The expired image goes back to the pool so AddAfterImage can reuse it.
                        InactiveAfterImages.Enqueue(AfterImages[x]);
                        AfterImages.RemoveAt(x);
                    }
                }
            }
        }
        /// <summary>
        /// Sets no blend, depth or rasterizer state itself, so it draws with whatever state is
        /// current; it removes no expired images.
        /// </summary>
        public void DrawAfterImageDepths()
        {
            if (AfterImages.Count > 0)
            {
                for (int x = 0; x < AfterImages.Count; x++)
                {
                    // Draw
                    AfterImages[x].DrawDepth();
                }
            }
        }
        private void DrawStealthEntities()
        {
            if (StealthEntities.Count > 0)
            {
                // Both parameters are shared by every stealth entity, so they are set once before
                // the loop.
                StealthEffect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                StealthEffect.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
                for (int x = 0; x < StealthEntities.Count; x++)
                    StealthEntities[x].DrawStealth();

                StealthEntities.Clear();
            }
        }
        /// <summary>
        /// Copies the model's current World into the image's first transform. Returns null for a
        /// null model; otherwise it returns the image, which has already been added to AfterImages.
        /// </summary>
        public GameModelAfterImage AddAfterImage(GameModel model,
                                        float lifetime, float alphaPower, float startAlpha = 1)
        {
            if (model == null)
                return null;

            GameModelAfterImage returnedImage = null;

            if (InactiveAfterImages.Count == 0)
                InactiveAfterImages.Enqueue(new GameModelAfterImage());

            returnedImage = InactiveAfterImages.Dequeue();

            returnedImage.Model = model;

            returnedImage.Transforms[0] = returnedImage.Model.World;
            // For models with more than one mesh, the second mesh is placed by its bone transform
            // times the world matrix, so bone 1 is applied before the world placement.
            if (model.Model.Meshes.Count > 1)
            {
                returnedImage.Transforms[1] = Matrix.Multiply(returnedImage.Model.BoneTransforms[1], returnedImage.Model.World);
            }
            returnedImage.Lifetime = lifetime;
            returnedImage.LifetimeRemaining = lifetime;
            returnedImage.AlphaPower = alphaPower;
            returnedImage.Live = 1;
            returnedImage.StartAlpha = startAlpha;
            returnedImage.Alpha = returnedImage.StartAlpha;
            returnedImage.Position.X = model.World.M41;
            returnedImage.Position.Y = model.World.M42;
            returnedImage.Position.Z = model.World.M43;
            returnedImage.Velocity = Vector3.Zero;
            returnedImage.DrawsDepth = false;
            returnedImage.Position = returnedImage.Transforms[0].Translation;
            returnedImage.Scale = model.Scale;
            AfterImages.Add(returnedImage);

            return returnedImage;
        }

        /// <summary>
        /// Places the image from an explicit position and orientation instead of the model's World,
        /// and can also give it a velocity and depth drawing.
        /// </summary>
        public GameModelAfterImage AddAfterImage(GameModel model,
                                        Vector3 position, Vector3 orientation,
                                        Vector3 velocity, float lifetime, float alphaPower = 1, bool drawsDepth = false,
                                        float startAlpha = 1)
        {
            if (model == null)
                return null;

            GameModelAfterImage returnedImage = null;

            if (InactiveAfterImages.Count == 0)
                InactiveAfterImages.Enqueue(new GameModelAfterImage());

            returnedImage = InactiveAfterImages.Dequeue();

            returnedImage.Model = model;
            // Orientation is read as X pitch, Y yaw and Z roll, in radians.
            Matrix orientMatrix = Matrix.CreateFromYawPitchRoll(orientation.Y, orientation.X, orientation.Z);
            // Writing into the translation row completes the world matrix; for position (1, 2, 3),
            // Transforms[0].Translation becomes (1, 2, 3).
            orientMatrix.M41 = position.X;
            orientMatrix.M42 = position.Y;
            orientMatrix.M43 = position.Z;
            returnedImage.Transforms[0] = orientMatrix;
            if (model.Model.Meshes.Count > 1)
            {
                returnedImage.Transforms[1] = Matrix.Multiply(returnedImage.Model.BoneTransforms[1], orientMatrix);
            }
            returnedImage.Lifetime = lifetime;
            returnedImage.LifetimeRemaining = lifetime;
            returnedImage.AlphaPower = alphaPower;
            returnedImage.Live = 1;
            returnedImage.StartAlpha = startAlpha;
            returnedImage.Alpha = returnedImage.StartAlpha;
            returnedImage.Velocity = velocity;
            returnedImage.Position = position;
            returnedImage.DrawsDepth = drawsDepth;
            returnedImage.Position = returnedImage.Transforms[0].Translation;
            returnedImage.Scale = model.Scale;
            AfterImages.Add(returnedImage);

            return returnedImage;
        }

        /// <summary>
        /// Returns every active after-image to the pool with Live set to 0, walking backward for
        /// the same index reason as the draw loop.
        /// </summary>
        public void Unload()
        {
            for (int x = AfterImages.Count - 1; x >= 0; x--)
            {
                AfterImages[x].Live = 0;
                InactiveAfterImages.Enqueue(AfterImages[x]);
                AfterImages.RemoveAt(x);
            }
        }
    }
}
