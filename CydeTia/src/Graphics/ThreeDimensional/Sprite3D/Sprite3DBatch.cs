namespace CydeTia.Graphics.ThreeDimensional.Sprite3D
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using CydeTia.Gameplay;
    using CydeTia.Gameplay.Factions;
    using CydeTia.Gameplay.PowerUps;
    using CydeTia.Gameplay.Projectiles;
    using CydeTia.Graphics.Cameras;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.Vertices;
    using CydeTia.Graphics.TwoDimensional.SpriteSheets;
    using CydeTia.Util;


    /// <summary>
    /// Used to store data regarding vertex positioning, color, and spritesheet transformation for a sprite.
    /// </summary>
    public struct VertexSprite : IVertexType
    {
        // These vectors are both normalized and are percentages of the total size of the given spritesheet axis (hence the unit emssage)
        public Vector2 TexCoordLocation;
        /// <summary>
        /// The location and size pack into the first Vector4 at offset 0, so these two fields must
        /// stay first and in this order.
        /// </summary>
        public Vector2 TexCoordSize;

        /// <summary>
        /// Position and Scale form the Vector4 at offset 16, so their order must match the
        /// declaration below.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// Total scale of the sprite.
        /// </summary>
        public Vector2 Scale;

        /// <summary>
        /// Rotation of the sprite.
        /// </summary>
        public float Rotation;

        /// <summary>
        /// Used when computing the depth of this sprite.
        /// </summary>
        public float YPosition;

        // Color of the quad, key for changing transparency and i guess color
        public Color TintColor;

        /// <summary>
        /// Constructs a new vertex sprite object.
        /// </summary>
        /// <param name="texCoordLocation">The texture coordinate location.</param>
        /// <param name="texCoordSize">The texture coordinate size.</param>
        /// <param name="position">The position of the quad.</param>
        /// <param name="rotation">The rotation of the quad.</param>
        /// <param name="yPosition">Used to sort the depth of the quad.</param>
        /// <param name="scale">The scale of the quad.</param>
        /// <param name="tintColor">The tint color of the quad.</param>
        public VertexSprite(Vector2 texCoordLocation, Vector2 texCoordSize, Vector2 position, float rotation, float yPosition, Vector2 scale, Color tintColor)
        {
            // The field order in the struct, not the assignment order here, is what must match the
            // byte offsets in VertexDeclaration.
            this.TexCoordLocation = texCoordLocation;
            this.TexCoordSize = texCoordSize;
            this.Position = position;
            this.Scale = scale;
            this.Rotation = rotation;
            this.YPosition = yPosition;
            this.TintColor = tintColor;
        }

        /// <summary>
        /// This structure must define the vertexdeclaration and expose it to meet the ivertextype interface.
        /// This tells the graphics card what attributes in the vertex the shaders will use.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(

                // Texture coordinate location and size.
                new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0),

                // Position and scale of the sprite.
                new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.Position, 1),

                // Rotation and depth position of the sprite.
                new VertexElement(32, VertexElementFormat.Vector2, VertexElementUsage.Position, 2),

                // Color of the quad.
                new VertexElement(40, VertexElementFormat.Color, VertexElementUsage.Color, 0));

        /// <summary>
        /// Used to meet the ivertextype interface.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration
        {
            // The instance property returns the shared static declaration, so all sprites use one
            // layout.
            get { return VertexDeclaration; }
        }
    }

    /// <summary>
    /// Sprite batch implementation that uses helpful extensions from Ring Runner library.
    /// </summary>
    public static class Sprite3DBatch
    {
        /// <summary>
        /// This is the capacity handed to the circular buffer in Initialize.
        /// </summary>
        public static readonly int MaxSprites = 3000;

        /// <summary>
        /// Total redundancy allowed for this sprite batch.
        /// </summary>
        private static float Redundancy = 3f;

        /// <summary>
        /// The game object to use to create the graphics device and load the effect.
        /// </summary>
        private static GraphicsDevice Device;

        /// <summary>
        /// The effect to use when drawing the batch.
        /// </summary>
        private static Effect Effect;

        /// <summary>
        /// The effect for distortion particles.
        /// </summary>
        private static Effect DistortionEffect;

        /// <summary>
        /// The effect to draw depth for alpha particles.
        /// </summary>
        private static Effect DepthEffect;

        /// <summary>
        /// Holds the quad to draw sprites on.
        /// </summary>
        private static VertexBuffer MeshBuffer;

        /// <summary>
        /// Holds the quad index to reuse the quad.
        /// </summary>
        private static IndexBuffer IndexBuffer;

        /// <summary>
        /// Holds references to the meshable structures to be batched and their transformation data.
        /// </summary>
        public static CircularBuffer<BlendType, VertexSprite> CBuffer;

        /// <summary>
        /// Controls whether or not we wish to batch distortion items.
        /// </summary>
        public static bool AddingDistortion;

        /// <summary>
        /// Loads content required by the SpriteBatch, and prepares for use.
        /// </summary>
        public static void Initialize(Game game)
        {
            // Store the graphics device.
            Device = game.GraphicsDevice;

            // Load the effects.
            Effect = game.Content.Load<Effect>(@"Shaders\Sprite3DBatch");
            // All three effects must load before CBuffer is created and their techniques are set.
            DepthEffect = game.Content.Load<Effect>(@"Shaders\Sprite3DDepthBatch");
            DistortionEffect = game.Content.Load<Effect>(@"Shaders\Sprite3DDistortionBatch");

            // The vertex buffer holds one quad that is reused for every instance; the per-sprite
            // data comes from CBuffer.
            MeshBuffer = new VertexBuffer(
                Device,
                VertexSpriteOffset.VertexDeclaration,
                DrawUtil.SpriteOffsetQuad.Length,
                BufferUsage.WriteOnly);
            // The quad is uploaded once; because the buffer is WriteOnly, it cannot be read back.
            MeshBuffer.SetData(DrawUtil.SpriteOffsetQuad);

            // 32-bit indices are used here, which matches the int array being uploaded.
            IndexBuffer = new IndexBuffer(
                Device,
                IndexElementSize.ThirtyTwoBits,
                DrawUtil.QuadIndexInt.Length,
                BufferUsage.WriteOnly);
            // The index array is uploaded once and rebound to the device before each draw.
            IndexBuffer.SetData(DrawUtil.QuadIndexInt);

            // Create the circular buffer.
            CBuffer = new CircularBuffer<BlendType, VertexSprite>(MaxSprites, Redundancy, BlendTypeEqualityComparer.Default, null, ParticleBatch.PartitionKeys);

            // Set the effect techniques.
            Effect.CurrentTechnique = Effect.Techniques["Windows"];
            // Each effect uses its "Windows" technique, so the shader files must define a
            // technique with that name.
            DepthEffect.CurrentTechnique = DepthEffect.Techniques["Windows"];
            DistortionEffect.CurrentTechnique = DistortionEffect.Techniques["Windows"];
        }

        /// <summary>
        /// Update sprites and batch.
        /// </summary>
        public static void Update()
        {
            // Add the non-chargen and-rage non-distortion particles.
            CBuffer.Add(ClientManager.AlphaProjectiles, BlendType.Alpha);
            // Sprites are grouped by blend type, so each partition can be drawn with a single
            // blend state.
            CBuffer.Add(ClientManager.AnimatedSprites.LinkedLists[BlendType.Alpha], BlendType.Alpha);

            // Continue by adding back the regular emitters.
            CBuffer.Add(ClientManager.AdditiveProjectiles, BlendType.Additive);
            CBuffer.Add(ClientManager.AnimatedSprites.LinkedLists[BlendType.Additive], BlendType.Additive);
            // Powerups are batched with the additive partition.
            CBuffer.Add(ClientManager.PowerUps, BlendType.Additive);

            // Lastly add the distortion particles.
            AddingDistortion = true;
            // AddingDistortion is true only while the distortion sources are being added and is
            // reset right after.
            CBuffer.Add(ClientManager.DistortionProjectiles, BlendType.Distortion);
            CBuffer.Add(ClientManager.AnimatedSprites.LinkedLists[BlendType.Distortion], BlendType.Distortion);
            AddingDistortion = false;

            // Additions do not take effect until they are committed here, so the draw methods see
            // the state from the last Update.
            CBuffer.CommitChanges();
        }

        /// <summary>
        /// Draw everything that isnt alpha with depth.
        /// </summary>
        public static void Draw(DepthStencilState depthStencilState = null)
        {
            // The default is read-only depth, so sprites are depth-tested but do not write depth.
            if (depthStencilState is null) depthStencilState = DepthStencilState.DepthRead;

            // The device state and effect setup are skipped entirely when both partitions are
            // empty.
            if (CBuffer.GetPartitionCount(BlendType.Alpha) + CBuffer.GetPartitionCount(BlendType.Additive) > 0)
            {
                Device.Indices = IndexBuffer;
                // Alpha sprites draw first with non-premultiplied blending, then the blend state
                // switches to additive.
                Device.BlendState = BlendState.NonPremultiplied;
                Device.DepthStencilState = depthStencilState;
                Device.RasterizerState = RasterizerState.CullNone;

                // Assign the effect parameters.
                Effect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                Effect.Parameters["ProjectileMap"].SetValue(SpriteSheetManager.ProjectileSheet.Texture);
                Effect.Parameters["TextureDimensions"].SetValue(SpriteSheetManager.ProjectileSheet.TextureDimensions);
                // Both partitions share this single applied pass; only the blend state changes
                // between them.
                Effect.CurrentTechnique.Passes[0].Apply();

                if (CBuffer.GetPartitionCount(BlendType.Alpha) > 0)
                {
                    CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Alpha);
                }

                if (CBuffer.GetPartitionCount(BlendType.Additive) > 0)
                {
                    // Pass in the additive dependent data.
                    Device.BlendState = BlendState.Additive;
                    // Setting the blend state after Apply works because the device state is read
                    // at draw time.
                    CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Additive);
                }
            }
        }

        /// <summary>
        /// Draws the items in the distortion batch.
        /// </summary>
        public static void DrawDistortion()
        {
            // No blend, depth or rasterizer state is set here, so this draw inherits whatever the
            // previous draw left on the device.
            if (CBuffer.GetPartitionCount(BlendType.Distortion) > 0)
            {
                Device.Indices = IndexBuffer;

                // Assign the effect parameters.
                DistortionEffect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                DistortionEffect.Parameters["ProjectileMap"].SetValue(SpriteSheetManager.ProjectileSheet.Texture);
                DistortionEffect.Parameters["TextureDimensions"].SetValue(SpriteSheetManager.ProjectileSheet.TextureDimensions);
                DistortionEffect.CurrentTechnique.Passes[0].Apply();

                CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Distortion);
            }
        }

        /// <summary>
        /// Draws just the alpha blending particles with custom depth testing and stuff.
        /// </summary>
        public static void DrawAlphaDepth()
        {
            // Actually draw.
            if (CBuffer.GetPartitionCount(BlendType.Alpha) > 0)
            {
                // The alpha partition is drawn again with the depth effect, under whatever device
                // state is current.
                Device.Indices = IndexBuffer;

                // Assign the effect parameters.
                DepthEffect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                DepthEffect.Parameters["ProjectileMap"].SetValue(SpriteSheetManager.ProjectileSheet.Texture);
                DepthEffect.Parameters["TextureDimensions"].SetValue(SpriteSheetManager.ProjectileSheet.TextureDimensions);
                DepthEffect.CurrentTechnique.Passes[0].Apply();

                CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Alpha);
            }
        }

        /// <summary>
        /// Will clear old shit before loading new shit.
        /// </summary>
        public static void Unload()
        {
            // Clearing drops every batched sprite, so nothing stale is drawn after new content
            // loads.
            CBuffer.Clear();
        }
    }
}
