/*
 * Wraps a loaded XNA Model together with per-faction color and emissive textures, specular
 * settings, bounds and collision triangles, and draws it with one of several shader techniques on
 * the shared GameModel effect. An instance is built once from a content stream, which also fills
 * empty texture slots; Clone then makes instances that share the model, texture dictionaries and
 * triangle data but keep their own bone arrays and placement. Most draw methods first push the
 * local BoneTransforms into the Model and read back absolute ModelTransforms, then set effect
 * parameters and draw each mesh part with its bone's absolute transform times World. Draw chooses
 * between incineration, queuing to the translucency manager for a later DrawAlpha, and an
 * immediate opaque draw. DrawAlpha, DrawStealth, DrawDepth, DrawOutline and DrawStroke reuse the
 * ModelTransforms left by an earlier refreshing draw, so they must follow one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Interfaces;
namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public class GameModel : ISimpleModel
    {
        #region Data Members
        /// <summary>
        /// The XNA model whose meshes and bones are drawn; clones hold the same instance, so bone
        /// transforms written into it by one instance are overwritten by the next instance that
        /// draws.
        /// </summary>
        public Model Model;
        /// <summary>
        /// Textures keyed by faction; the drawing code looks up CurrentFaction in both, so a
        /// faction missing from either dictionary throws KeyNotFoundException when drawn. Clones
        /// share these dictionary objects.
        /// </summary>
        public Dictionary<FactionType, Texture> ColorMaps, EmissiveMaps;
        /// <summary>
        /// Selects which color and emissive texture every draw uses, and in DrawIncinerating also
        /// which faction tint.
        /// </summary>
        public FactionType CurrentFaction = FactionType.Runners;
        public float SpecularPower;
        public Vector3 SpecularColor;

        /// <summary>
        /// Scale is passed to every shader technique as its own parameter rather than folded into
        /// World. Alpha decides in Draw whether the model is drawn opaque (exactly 1), skipped
        /// (exactly 0) or queued as translucent.
        /// </summary>
        public float Scale = 1.0f, Alpha = 1.0f;
        /// <summary>
        /// Placement of the whole model; each mesh is drawn with its bone's absolute transform
        /// multiplied by this.
        /// </summary>
        public Matrix World;
        /// <summary>
        /// Local bone transforms as authored in the model, captured at load time;
        /// SetBoneTransformsToOriginal copies them into BoneTransforms.
        /// </summary>
        public Matrix[] OriginalTransforms;
        /// <summary>
        /// Local bone transforms that callers edit; the refreshing draw methods push them into the
        /// Model each time. They start as identity, so until SetBoneTransformsToOriginal or other
        /// code sets them, the authored bone poses are replaced by identity on the first draw.
        /// </summary>
        public Matrix[] BoneTransforms;
        /// <summary>
        /// Absolute bone transforms computed from BoneTransforms during the last refreshing draw,
        /// indexed by bone index and read by every draw method.
        /// </summary>
        public Matrix[] ModelTransforms;

        /// <summary>
        /// Bounds read from content as stored; nothing here moves them by World or Scale.
        /// </summary>
        public BoundingSphere OriginalBoundingSphere;
        public BoundingBox OriginalBoundingBox;

        /// <summary>
        /// When true, Draw and DrawAlpha render with the Incinerate technique instead of normal
        /// lighting.
        /// </summary>
        public bool IsIncinerating = false;

        /// <summary>
        /// Collision triangles converted from the content's Triangle records; null when the content
        /// held no array.
        /// </summary>
        public Tri[] Triangles;
        public float RoughVolume;
        public float RoughSurfaceArea;
        #endregion

        #region XNB Constructor
        /// <summary>
        /// Reads fields in a fixed order that has to match how the content was written: model,
        /// color map dictionary, emissive map dictionary, specular power, specular color, sphere,
        /// box, triangles, volume, surface area. Reordering or skipping one read shifts every later
        /// value.
        /// </summary>
        public GameModel(ContentReader input)
        {
            Model = input.ReadObject<Model>();

            Dictionary<FactionType, Texture> colorMaps = input.ReadObject<Dictionary<FactionType, Texture>>();
            // Copies the read entries into a new dictionary that uses the faction comparer, so
            // later edits here do not touch the dictionary returned by the reader.
            ColorMaps = new Dictionary<FactionType, Texture>(colorMaps, FactionTypeEqualityComparer.Default);

            Dictionary<FactionType, Texture> emissiveMaps = input.ReadObject<Dictionary<FactionType, Texture>>();
            EmissiveMaps = new Dictionary<FactionType, Texture>(emissiveMaps, FactionTypeEqualityComparer.Default);

            // Entries that exist but are null get a 1x1 placeholder: white for Runners, red for
            // FreeLancers, blue for every other faction, and black for any emissive map. Factions
            // with no key at all stay absent.
            for (int i = 0; i < FactionManager.NumFactions; i++)
            {
                if (ColorMaps.ContainsKey((FactionType)(byte)i))
                {
                    if (ColorMaps[(FactionType)(byte)i] == null)
                    {
                        if (i == (byte)FactionType.Runners)
                            ColorMaps[(FactionType)(byte)i] = TextureManager.White1x1;
                        else if (i == (byte)FactionType.FreeLancers)
                            ColorMaps[(FactionType)(byte)i] = TextureManager.Red1x1;
                        else
                            ColorMaps[(FactionType)(byte)i] = TextureManager.Blue1x1;
                    }
                }

                if (EmissiveMaps.ContainsKey((FactionType)(byte)i))
                {
                    if (EmissiveMaps[(FactionType)(byte)i] == null)
                        EmissiveMaps[(FactionType)(byte)i] = TextureManager.Black1x1;
                }
            }

            // None gets the same texture object as FreeLancers; the indexer throws if FreeLancers
            // has no entry, and Add throws if the content already had a None key.
            ColorMaps.Add(FactionType.None, ColorMaps[FactionType.FreeLancers]);
            EmissiveMaps.Add(FactionType.None, EmissiveMaps[FactionType.FreeLancers]);

            // Runs after the placeholders are set, so 1x1 placeholders (and any 1x1 texture read
            // from content) count as missing and may be swapped for a larger texture from another
            // faction.
            HandleMissingMaps();

            SpecularPower = input.ReadSingle();
            // Color is turned into a Vector3 with each channel in the range 0 to 1, and its alpha
            // is dropped.
            SpecularColor = input.ReadColor().ToVector3();

            OriginalBoundingSphere = input.ReadObject<BoundingSphere>();
            OriginalBoundingBox = input.ReadObject<BoundingBox>();

            Triangle[] tris = input.ReadObject<Triangle[]>();
            // A null array leaves Triangles null, which GetTris then returns as is.
            if (tris != null)
            {
                Triangles = new Tri[tris.Length];
                for (int i = 0; i < Triangles.Length; i++)
                {
                    // Each content Triangle becomes a Tri, one for one, in the same order.
                    Triangles[i] = new Tri(tris[i]);
                }
            }

            RoughVolume = input.ReadSingle();
            RoughSurfaceArea = input.ReadSingle();

            // Captures the bone transforms the Model holds now, before any draw overwrites them
            // with BoneTransforms.
            OriginalTransforms = new Matrix[Model.Bones.Count];
            Model.CopyBoneTransformsTo(OriginalTransforms);

            BoneTransforms = new Matrix[Model.Bones.Count];
            for (int i = 0; i < BoneTransforms.Length; i++)
            {
                BoneTransforms[i] = Matrix.Identity;
            }

            // Left as zero matrices until the first refreshing draw fills it, so drawing with a
            // non-refreshing method before that uses zero transforms.
            ModelTransforms = new Matrix[Model.Bones.Count];
        }
        #endregion

        #region Initialized Constructor
        /// <summary>
        /// Used only by Clone. The ref struct parameters are copied into this instance's fields,
        /// while the model, dictionaries, OriginalTransforms array and Triangles array are shared
        /// by reference with the source.
        /// </summary>
        private GameModel(Model model, FactionType currentFaction, Dictionary<FactionType, Texture> colorMaps,
                          Dictionary<FactionType, Texture> emissiveMaps, float specularPower,
                          ref Vector3 specularColor, ref BoundingSphere boundingSphere, ref BoundingBox boundingBox,
                          ref Matrix[] originalTransforms, ref Tri[] triangles, float roughVolume,
                          float roughSurfaceArea)
        {
            Model = model;
            CurrentFaction = currentFaction;
            ColorMaps = colorMaps;
            EmissiveMaps = emissiveMaps;
            SpecularPower = specularPower;
            SpecularColor = specularColor;

            OriginalBoundingSphere = boundingSphere;
            OriginalBoundingBox = boundingBox;

            OriginalTransforms = originalTransforms;
            // Each clone gets its own BoneTransforms set to identity rather than the source's
            // current pose, and its own ModelTransforms; Scale, Alpha, World and IsIncinerating
            // start at their field defaults, with World an all-zero matrix until the caller sets
            // it.
            BoneTransforms = new Matrix[Model.Bones.Count];

            for (int i = 0; i < BoneTransforms.Length; i++)
            {
                BoneTransforms[i] = Matrix.Identity;
            }

            ModelTransforms = new Matrix[Model.Bones.Count];

            Triangles = triangles;
            RoughVolume = roughVolume;
            RoughSurfaceArea = roughSurfaceArea;
        }
        #endregion

        #region Public Methods

        #region Draw Methods
        /// <summary>
        /// Refreshes the absolute bone transforms, then either incinerates, queues the model for
        /// the translucent pass, or draws it opaque right away.
        /// </summary>
        public void Draw()
        {
            // Writes this instance's local bones into the Model and reads the absolute results
            // back straight away; because the Model can be shared with clones, both steps must
            // stay in the same call.
            Model.CopyBoneTransformsFrom(BoneTransforms);
            Model.CopyAbsoluteBoneTransformsTo(ModelTransforms);

            if (IsIncinerating)
            {
                DrawIncinerating();
            }
            else
            {
                // Float compared exactly: 1 is opaque, 0 draws nothing, anything else, for example
                // 0.5 or 0.9999, is queued for DrawAlpha, which reuses the ModelTransforms
                // computed just above.
                if (Alpha != 1)
                {
                    if (Alpha != 0)
                    {
                        TransperencyAndDistortionManager.Instance.AlphaModels.Add(this);
                    }
                }
                else
                {
                // Opaque path: technique, camera, faction textures, star lighting and specular
                // values are all set before the mesh loop.
                EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["SinglePassLightingWithScale"];
                EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                EffectManager.GameModel.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
                EffectManager.GameModel.Parameters["ColorMap"].SetValue(ColorMaps[CurrentFaction]);
                EffectManager.GameModel.Parameters["EmissiveMap"].SetValue(EmissiveMaps[CurrentFaction]);
                EffectManager.GameModel.Parameters["LightDirection"].SetValue(SatelliteManager.ActiveStar.EntityLightDirection);
                EffectManager.GameModel.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.EntityLightColor);
                // The None faction reuses the FreeLancers textures, so drawing a model whose faction
                // is None never misses a key; this needs FreeLancers to be present in both maps after
                // the loop above.
                EffectManager.GameModel.Parameters["AmbientColor"].SetValue(SatelliteManager.ActiveStar.EntityAmbientLight);
                EffectManager.GameModel.Parameters["SpecularPower"].SetValue(SpecularPower);
                EffectManager.GameModel.Parameters["SpecularColor"].SetValue(SpecularColor);

                // Forced to 1 here because only exactly opaque models reach this branch.
                EffectManager.GameModel.Parameters["Alpha"].SetValue(1);
                EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);

                for (int i = 0; i < Model.Meshes.Count; i++)
                {
                    // Parameters only reach the GPU on Apply, so World is set first and the pass
                    // is applied once per mesh, since each mesh can hang off a different bone.
                    EffectManager.GameModel.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                    EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                    for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                    {
                        // Every mesh part has its own vertex and index buffers, bound before its
                        // indexed draw with VertexOffset as the base vertex.
                        ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                        ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                        ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0,
                                                                        Model.Meshes[i].MeshParts[j].NumVertices,
                                                                        Model.Meshes[i].MeshParts[j].StartIndex,
                                                                        Model.Meshes[i].MeshParts[j].PrimitiveCount);
                    }
                }
                }
            }
        }
        /// <summary>
        /// Draws a model queued by Draw for the translucent pass, using the ModelTransforms that
        /// Draw computed when queuing it; it does not refresh them.
        /// </summary>
        public void DrawAlpha()
        {
            if (IsIncinerating)
            {
                DrawIncinerating();
                return;
            }

            EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["SinglePassLightingWithScale"];
            EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            EffectManager.GameModel.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
            EffectManager.GameModel.Parameters["ColorMap"].SetValue(ColorMaps[CurrentFaction]);
            EffectManager.GameModel.Parameters["EmissiveMap"].SetValue(EmissiveMaps[CurrentFaction]);
            EffectManager.GameModel.Parameters["LightDirection"].SetValue(SatelliteManager.ActiveStar.EntityLightDirection);
            EffectManager.GameModel.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.EntityLightColor);
            EffectManager.GameModel.Parameters["AmbientColor"].SetValue(SatelliteManager.ActiveStar.EntityAmbientLight);
            EffectManager.GameModel.Parameters["SpecularPower"].SetValue(SpecularPower);
            EffectManager.GameModel.Parameters["SpecularColor"].SetValue(SpecularColor);

            // Unlike the opaque path, the model's real Alpha goes to the shader.
            EffectManager.GameModel.Parameters["Alpha"].SetValue(Alpha);
            EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);

            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                EffectManager.GameModel.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0,
                                                                    Model.Meshes[i].MeshParts[j].NumVertices,
                                                                    Model.Meshes[i].MeshParts[j].StartIndex,
                                                                    Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }
        }
        /// <summary>
        /// Reached from Draw after its refresh and from DrawAlpha, so it uses the current
        /// ModelTransforms without recomputing them.
        /// </summary>
        private void DrawIncinerating()
        {
            EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["Incinerate"];
            EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            EffectManager.GameModel.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
            EffectManager.GameModel.Parameters["ColorMap"].SetValue(ColorMaps[CurrentFaction]);
            EffectManager.GameModel.Parameters["EmissiveMap"].SetValue(EmissiveMaps[CurrentFaction]);
            EffectManager.GameModel.Parameters["LightDirection"].SetValue(SatelliteManager.ActiveStar.EntityLightDirection);
            EffectManager.GameModel.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.EntityLightColor);
            EffectManager.GameModel.Parameters["AmbientColor"].SetValue(SatelliteManager.ActiveStar.EntityAmbientLight);
            EffectManager.GameModel.Parameters["SpecularPower"].SetValue(SpecularPower);
            EffectManager.GameModel.Parameters["SpecularColor"].SetValue(SpecularColor);

            EffectManager.GameModel.Parameters["Alpha"].SetValue(Alpha);
            EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);
            // The Incinerate technique also gets the simplex permutation texture and its texel
            // sizes.
            EffectManager.GameModel.Parameters["PermutationMap"].SetValue(TextureManager.SimplexPermutationMap);
            EffectManager.GameModel.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
            EffectManager.GameModel.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
            // Tint taken from the faction table by the byte value of CurrentFaction.
            EffectManager.GameModel.Parameters["EmissiveTint"].SetValue(FactionManager.Factions[(byte)CurrentFaction].Tint.ToVector4());

            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                EffectManager.GameModel.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0,
                                                                    Model.Meshes[i].MeshParts[j].NumVertices,
                                                                    Model.Meshes[i].MeshParts[j].StartIndex,
                                                                    Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }
        }
        /// <summary>
        /// Refreshes the bone transforms itself, so it can be called without Draw. lerpLength is
        /// passed as the Alpha parameter, burnTint as EmissiveTint, and the start, direction and
        /// gradient length as FocalPoint, FocalDirection and FocalLength.
        /// </summary>
        public void DrawGradientIncinerating(Vector3 startPosition, Vector3 direction, float lerpLength, float gradientLength, Vector4 burnTint)
        {
            Model.CopyBoneTransformsFrom(BoneTransforms);
            Model.CopyAbsoluteBoneTransformsTo(ModelTransforms);

            EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["GradientIncinerate"];
            EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            EffectManager.GameModel.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
            EffectManager.GameModel.Parameters["ColorMap"].SetValue(ColorMaps[CurrentFaction]);
            EffectManager.GameModel.Parameters["EmissiveMap"].SetValue(EmissiveMaps[CurrentFaction]);
            EffectManager.GameModel.Parameters["LightDirection"].SetValue(SatelliteManager.ActiveStar.EntityLightDirection);
            EffectManager.GameModel.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.EntityLightColor);
            EffectManager.GameModel.Parameters["AmbientColor"].SetValue(SatelliteManager.ActiveStar.EntityAmbientLight);
            EffectManager.GameModel.Parameters["SpecularPower"].SetValue(SpecularPower);
            EffectManager.GameModel.Parameters["SpecularColor"].SetValue(SpecularColor);

            EffectManager.GameModel.Parameters["Alpha"].SetValue(lerpLength);
            EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);
            EffectManager.GameModel.Parameters["PermutationMap"].SetValue(TextureManager.SimplexPermutationMap);
            EffectManager.GameModel.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
            EffectManager.GameModel.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
            EffectManager.GameModel.Parameters["EmissiveTint"].SetValue(burnTint);
            EffectManager.GameModel.Parameters["FocalPoint"].SetValue(startPosition);
            EffectManager.GameModel.Parameters["FocalDirection"].SetValue(direction);
            EffectManager.GameModel.Parameters["FocalLength"].SetValue(gradientLength);

            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                EffectManager.GameModel.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0,
                                                               Model.Meshes[i].MeshParts[j].NumVertices,
                                                               Model.Meshes[i].MeshParts[j].StartIndex,
                                                               Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }
        }
        /// <summary>
        /// Sets only StealthAmount, Scale and World on the stealth effect and applies its first
        /// technique; any other parameters it needs must already be set, and ModelTransforms must
        /// come from an earlier refreshing draw.
        /// </summary>
        public void DrawStealth(float stealthAmount)
        {
            // Scaled by 0.4 before reaching the shader: a stealthAmount of 1 sends 0.4, and 0.5
            // sends 0.2.
            TransperencyAndDistortionManager.StealthEffect.Parameters["StealthAmount"].SetValue(stealthAmount * 0.4f);
            TransperencyAndDistortionManager.StealthEffect.Parameters["Scale"].SetValue(Scale);

            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                TransperencyAndDistortionManager.StealthEffect.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                TransperencyAndDistortionManager.StealthEffect.Techniques[0].Passes[0].Apply();
                
                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0, Model.Meshes[i].MeshParts[j].NumVertices,
                                                               Model.Meshes[i].MeshParts[j].StartIndex, Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }
        }
        /// <summary>
        /// Depth pass with the GodRayDepthScale technique; it sets only view-projection, Alpha,
        /// Scale and World, and reuses the last ModelTransforms.
        /// </summary>
        public void DrawDepth()
        {
            EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["GodRayDepthScale"];
            EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            EffectManager.GameModel.Parameters["Alpha"].SetValue(Alpha);
            EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);

            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                EffectManager.GameModel.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0, Model.Meshes[i].MeshParts[j].NumVertices,
                                                               Model.Meshes[i].MeshParts[j].StartIndex, Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }
        }
        /// <summary>
        /// The fresnel power travels through the SpecularPower parameter and the tint through
        /// EmissiveTint; bone transforms are not refreshed here.
        /// </summary>
        public void DrawOutline(Vector4 tint, float fresnelPower)
        {
            EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["Outline"];
            EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            EffectManager.GameModel.Parameters["EmissiveTint"].SetValue(tint);
            EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);
            EffectManager.GameModel.Parameters["SpecularPower"].SetValue(fresnelPower);

            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                EffectManager.GameModel.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0, Model.Meshes[i].MeshParts[j].NumVertices,
                                                               Model.Meshes[i].MeshParts[j].StartIndex, Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }
        }
        /// <summary>
        /// Draws with the Stroke technique, where width travels through the SpecularPower
        /// parameter; bone transforms are not refreshed here.
        /// </summary>
        public void DrawStroke(Vector4 tint, float width)
        {
            // Switches to clockwise culling so faces culled by the counterclockwise setting are
            // drawn instead.
            ClientManager.Device.RasterizerState = RasterizerState.CullClockwise;
            EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["Stroke"];
            EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            EffectManager.GameModel.Parameters["EmissiveTint"].SetValue(tint);
            EffectManager.GameModel.Parameters["SpecularPower"].SetValue(width);
            EffectManager.GameModel.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
            EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);

            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                EffectManager.GameModel.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0, Model.Meshes[i].MeshParts[j].NumVertices,
                                                               Model.Meshes[i].MeshParts[j].StartIndex, Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }
            // Sets culling to counterclockwise when done, whatever state was in place before the
            // call.
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
        }
        /// <summary>
        /// Refreshes bone transforms, then draws with the EmissivePulse technique, whose Alpha
        /// parameter oscillates with game time.
        /// </summary>
        public void DrawEmissivePulse(float frequency, float multiplier, float offset)
        {
            Model.CopyBoneTransformsFrom(BoneTransforms);
            Model.CopyAbsoluteBoneTransformsTo(ModelTransforms);

            EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["EmissivePulse"];
            EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            EffectManager.GameModel.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
            EffectManager.GameModel.Parameters["ColorMap"].SetValue(ColorMaps[CurrentFaction]);
            EffectManager.GameModel.Parameters["EmissiveMap"].SetValue(EmissiveMaps[CurrentFaction]);
            EffectManager.GameModel.Parameters["LightDirection"].SetValue(SatelliteManager.ActiveStar.EntityLightDirection);
            EffectManager.GameModel.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.EntityLightColor);
            EffectManager.GameModel.Parameters["AmbientColor"].SetValue(SatelliteManager.ActiveStar.EntityAmbientLight);
            EffectManager.GameModel.Parameters["SpecularPower"].SetValue(SpecularPower);
            EffectManager.GameModel.Parameters["SpecularColor"].SetValue(SpecularColor);

            EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);

            // Alpha = cos(time × frequency) × multiplier + offset. With frequency 2, multiplier
            // 0.5 and offset 0.5: at 0 s it is 1, at about 1.571 s cos(π) = −1 gives 0, so it
            // swings between 0 and 1 every π seconds.
            EffectManager.GameModel.Parameters["Alpha"].SetValue((float)System.Math.Cos(ClientManager.TotalElapsedGameTimeSeconds * frequency) * multiplier + offset);

            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                EffectManager.GameModel.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0,
                                                                    Model.Meshes[i].MeshParts[j].NumVertices,
                                                                    Model.Meshes[i].MeshParts[j].StartIndex,
                                                                    Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }
        }
        /// <summary>
        /// Refreshes bone transforms and sets only World per mesh; the caller must already have
        /// chosen the technique and set every other parameter on the effect.
        /// </summary>
        public void DrawWithPreviouslySetEffect(SmartEffect effect)
        {
            Model.CopyBoneTransformsFrom(BoneTransforms);
            Model.CopyAbsoluteBoneTransformsTo(ModelTransforms);

            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                effect.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                effect.CurrentTechnique.Passes[0].Apply();

                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0,
                                                                    Model.Meshes[i].MeshParts[j].NumVertices,
                                                                    Model.Meshes[i].MeshParts[j].StartIndex,
                                                                    Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }
        }
        /// <summary>
        /// Refreshes bone transforms and draws with normal lighting plus an emissive tint.
        /// </summary>
        public void DrawEmissiveTint(Color emissiveTint)
        {
            Model.CopyBoneTransformsFrom(BoneTransforms);
            Model.CopyAbsoluteBoneTransformsTo(ModelTransforms);

            EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["SinglePassLightingWithScaleAndEmissiveTint"];
            EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            EffectManager.GameModel.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
            EffectManager.GameModel.Parameters["ColorMap"].SetValue(ColorMaps[CurrentFaction]);
            EffectManager.GameModel.Parameters["EmissiveMap"].SetValue(EmissiveMaps[CurrentFaction]);
            // Color becomes a Vector4 with each channel between 0 and 1.
            EffectManager.GameModel.Parameters["EmissiveTint"].SetValue(emissiveTint.ToVector4());
            EffectManager.GameModel.Parameters["LightDirection"].SetValue(SatelliteManager.ActiveStar.EntityLightDirection);
            EffectManager.GameModel.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.EntityLightColor);
            EffectManager.GameModel.Parameters["AmbientColor"].SetValue(SatelliteManager.ActiveStar.EntityAmbientLight);
            EffectManager.GameModel.Parameters["SpecularPower"].SetValue(SpecularPower);
            EffectManager.GameModel.Parameters["SpecularColor"].SetValue(SpecularColor);

            EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);

            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                EffectManager.GameModel.Parameters["World"].SetValue(ModelTransforms[Model.Meshes[i].ParentBone.Index] * World);
                EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;

                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[i].MeshParts[j].VertexOffset, 0,
                                                                    Model.Meshes[i].MeshParts[j].NumVertices,
                                                                    Model.Meshes[i].MeshParts[j].StartIndex,
                                                                    Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }
        }
        #endregion

        /// <summary>
        /// Only playable factions are replaced, None among them.
        /// </summary>
        public void SetAllColorMaps(Texture2D colorMap)
        {
            // The dictionaries are shared with clones, so this replaces the texture for the
            // original and every clone at once.
            foreach (var faction in FactionManager.PlayableFactions)
                ColorMaps[faction] = colorMap;
        }
        /// <summary>
        /// Same as SetAllColorMaps for emissive textures, and likewise seen by every instance
        /// sharing the dictionary.
        /// </summary>
        public void SetAllEmissiveMaps(Texture2D emissiveMap)
        {
            foreach (var faction in FactionManager.PlayableFactions)
                EmissiveMaps[faction] = emissiveMap;
        }
        /// <summary>
        /// For each dictionary, takes the first playable faction whose texture is larger than 1x1
        /// on both sides and gives it to every playable faction whose texture is exactly 1x1. Every
        /// playable faction needs an entry that is a Texture2D, or the casts and lookups fail.
        /// </summary>
        public void HandleMissingMaps()
        {
            Texture goodColor = null;
            foreach (var faction in FactionManager.PlayableFactions)
            {
                // Which faction wins depends on the enumeration order of PlayableFactions: if
                // Runners comes first with a 512x512 map, a FreeLancers 1x1 placeholder becomes
                // that map.
                if ((ColorMaps[faction] as Texture2D).Width > 1 && (ColorMaps[faction] as Texture2D).Height > 1)
                {
                    goodColor = ColorMaps[faction];
                    break;
                }
            }
            // When every playable texture is 1x1 or thinner, nothing changes; a texture 1 pixel
            // wide but taller counts as neither good nor missing.
            if (goodColor != null)
            {
                foreach (var faction in FactionManager.PlayableFactions)
                {
                    if ((ColorMaps[faction] as Texture2D).Width == 1 && (ColorMaps[faction] as Texture2D).Height == 1)
                    {
                        ColorMaps[faction] = goodColor;
                    }
                }
            }

            // Same search for emissive textures, independent of the color result, so a faction can
            // end up with another faction's emissive map but its own color map.
            Texture goodEmissive = null;
            foreach (var faction in FactionManager.PlayableFactions)
            {
                if ((EmissiveMaps[faction] as Texture2D).Width > 1 && (EmissiveMaps[faction] as Texture2D).Height > 1)
                {
                    goodEmissive = EmissiveMaps[faction];
                    break;
                }
            }
            if (goodEmissive != null)
            {
                foreach (var faction in FactionManager.PlayableFactions)
                {
                    if ((EmissiveMaps[faction] as Texture2D).Width == 1 && (EmissiveMaps[faction] as Texture2D).Height == 1)
                    {
                        EmissiveMaps[faction] = goodEmissive;
                    }
                }
            }
        }
        /// <summary>
        /// Restores the authored pose into the local bones; takes effect on the next refreshing
        /// draw. Both arrays have one entry per bone.
        /// </summary>
        public void SetBoneTransformsToOriginal()
        {
            for (int i = 0; i < BoneTransforms.Length; i++)
                BoneTransforms[i] = OriginalTransforms[i];
        }

        /// <summary>
        /// Returns an instance sharing model, texture dictionaries, original transforms and
        /// triangles with this one, but with identity bones and default Scale, Alpha, World and
        /// IsIncinerating.
        /// </summary>
        public GameModel Clone()
        {
            return new GameModel(Model, CurrentFaction, ColorMaps, EmissiveMaps, SpecularPower, ref SpecularColor,
                                 ref OriginalBoundingSphere, ref OriginalBoundingBox, ref OriginalTransforms, 
                                 ref Triangles, RoughVolume, RoughSurfaceArea);
        }
        #endregion

        public Model GetModel()
        {
            return Model;
        }
        public Texture GetColorMap()
        {
            // Throws KeyNotFoundException if CurrentFaction has no entry in the dictionary.
            return ColorMaps[CurrentFaction];
        }
        public Texture GetEmissiveMap()
        {
            return EmissiveMaps[CurrentFaction];
        }
        public float GetSpecularPower()
        {
            return SpecularPower;
        }
        public Vector3 GetSpecularColor()
        {
            return SpecularColor;
        }
        public float GetScale()
        {
            return Scale;
        }
        public Tri[] GetTris()
        {
            // Returns the shared array, which is null when the content held no triangles; changes
            // to its elements are seen by every clone.
            return Triangles;
        }
        public float GetRoughVolume()
        {
            return RoughVolume;
        }
        public float GetRoughSurfaceArea()
        {
            return RoughSurfaceArea;
        }
    }
}
