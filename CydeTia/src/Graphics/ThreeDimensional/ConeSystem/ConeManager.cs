/*
 * Keeps every cone effect in static lists and renders them with one shared cone mesh and effect.
 * Transient cones are sorted by blend type into alpha, additive and distortion lists by AddCone.
 * Update drops any cone whose Update returns 0, and it pins timing on persistent cones. Draw
 * renders alpha cones, then additive cones, then the alpha and additive layers of persistent
 * cones. DrawDistortionCones renders the distortion layer in a separate call. Both draw paths
 * first bind the mesh and the parameters every cone shares, then set per-cone parameters and issue
 * one indexed draw per cone. Unload empties the transient lists but keeps persistent cones.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.ThreeDimensional.ConeSystem
{
    public static class ConeManager
    {
        public static List<Cone> AlphaCones = new List<Cone>();
        public static List<Cone> AdditiveCones = new List<Cone>();
        public static List<Cone> DistortionCones = new List<Cone>();
        /// <summary>
        /// Not filled by this class; each entry carries separate alpha, additive and distortion
        /// ConeData arrays. Those layers are drawn only while IsActive or IsDeactivating is
        /// nonzero.
        /// </summary>
        public static List<PersistentCone> PersistentCones = new List<PersistentCone>();

        /// <summary>
        /// Sum of DistortionConeData lengths across persistent cones, rebuilt on each Update and
        /// reset by Unload; transient distortion cones are not counted.
        /// </summary>
        public static int NumDistortion;

        public static void Update()
        {
            // Persistent cones run their own batch update before transient cones are culled and
            // before their CreationTime is pinned below.
            for (int i = 0; i < PersistentCones.Count; i++)
            {
                PersistentCones[i].ConeBatchUpdate();
            }
            // Iterating backward keeps RemoveAt from skipping entries: removing index 3 shifts the
            // old index 4 down to 3, which has already been visited.
            for (int i = AlphaCones.Count - 1; i >= 0; i--)
            {
                if (AlphaCones[i].Update() == 0)
                {
                    AlphaCones.RemoveAt(i);
                }
            }
            for (int i = AdditiveCones.Count - 1; i >= 0; i--)
            {
                if (AdditiveCones[i].Update() == 0)
                {
                    AdditiveCones.RemoveAt(i);
                }
            }
            for (int i = DistortionCones.Count - 1; i >= 0; i--)
            {
                if (DistortionCones[i].Update() == 0)
                {
                    DistortionCones.RemoveAt(i);
                }
            }

            // Reset before summing so the count reflects this frame only.
            NumDistortion = 0;
            for (int i = 0; i < PersistentCones.Count; i++)
            {
                NumDistortion += PersistentCones[i].DistortionConeData.Length;

                // Pinning CreationTime to now keeps LifetimeRemainingRatio at 1 while active.
                // While deactivating, it is frozen at DeactivationTime so the ratio falls from 1
                // toward 0 over TimeToDeactivate after deactivation.
                if (PersistentCones[i].IsActive == 1)
                {
                    PersistentCones[i].CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
                }
                else if (PersistentCones[i].IsDeactivating == 1)
                {
                    PersistentCones[i].CreationTime = PersistentCones[i].DeactivationTime;
                }
            }
        }

        public static void Draw()
        {
            //set mesh (vb/ib)
            ClientManager.Device.SetVertexBuffer(PrimitiveManager.ConeMesh.VertexBuffer);
            // Vertex and index buffers are bound once for all cones, since DrawCone and
            // DrawPersistentCone draw the same ConeMesh.
            ClientManager.Device.Indices = PrimitiveManager.ConeMesh.IndexBuffer;

            //set construct settings
            ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;
            ClientManager.Device.RasterizerState = RasterizerState.CullNone;

            //set effect vars used by all cones
            EffectManager.Cone.Parameters["PermutationMap"].SetValue(TextureManager.ConeSimplexPermutationMap);
            EffectManager.Cone.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
            EffectManager.Cone.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
            EffectManager.Cone.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            
            //alpha cones
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            for (int i = 0; i < AlphaCones.Count; i++)
            {
                DrawCone(AlphaCones[i]);
            }
            
            //additive cones, write over alpha cones
            ClientManager.Device.BlendState = BlendState.Additive;
            for (int i = 0; i < AdditiveCones.Count; i++)
            {
                DrawCone(AdditiveCones[i]);
            }

            //draw persistent cones
            for (int i = 0; i < PersistentCones.Count; i++)
            {
                if (PersistentCones[i].IsActive != 0 || PersistentCones[i].IsDeactivating != 0)
                {
                    //alpha cones
                    ClientManager.Device.BlendState = BlendState.NonPremultiplied;
                    for (int j = 0; j < PersistentCones[i].AlphaConeData.Length; j++)
                    {
                        DrawPersistentCone(PersistentCones[i], PersistentCones[i].AlphaConeData[j]);
                    }

                    //additive cones, write over alpha cones
                    ClientManager.Device.BlendState = BlendState.Additive;
                    for (int j = 0; j < PersistentCones[i].AdditiveConeData.Length; j++)
                    {
                        DrawPersistentCone(PersistentCones[i], PersistentCones[i].AdditiveConeData[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets no blend, depth or rasterizer state, so it draws with whatever states the caller
        /// left on the device. It rebinds the mesh and shared parameters itself, so it does not
        /// depend on Draw having run first.
        /// </summary>
        public static void DrawDistortionCones()
        {
            //set mesh (vb/ib)
            ClientManager.Device.SetVertexBuffer(PrimitiveManager.ConeMesh.VertexBuffer);
            ClientManager.Device.Indices = PrimitiveManager.ConeMesh.IndexBuffer;

            //set effect vars used by all cones
            EffectManager.Cone.Parameters["PermutationMap"].SetValue(TextureManager.ConeSimplexPermutationMap);
            EffectManager.Cone.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
            EffectManager.Cone.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
            EffectManager.Cone.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);

            for (int i = 0; i < DistortionCones.Count; i++)
            {
                DrawCone(DistortionCones[i]);
            }

            //persistent cones
            for (int i = 0; i < PersistentCones.Count; i++)
            {
                if (PersistentCones[i].IsActive != 0 || PersistentCones[i].IsDeactivating != 0)
                {
                    for (int j = 0; j < PersistentCones[i].DistortionConeData.Length; j++)
                    {
                        DrawPersistentCone(PersistentCones[i], PersistentCones[i].DistortionConeData[j]);
                    }
                }
            }
        }

        private static void DrawCone(Cone cone)
        {
            // ShouldDraw is checked before any effect state is touched, so skipped cones cost no
            // parameter uploads.
            if (!cone.ShouldDraw())
                return;
            
            //set effect
            EffectManager.Cone.CurrentTechnique = EffectManager.Cone.Techniques[cone.ConeData.NoiseType];

            EffectManager.Cone.Parameters["Position"].SetValue(cone.Position);
            EffectManager.Cone.Parameters["Direction"].SetValue(cone.Direction);
            EffectManager.Cone.Parameters["Radius"].SetValue(cone.Length);
            EffectManager.Cone.Parameters["ConeAngle"].SetValue(cone.ConeAngle);
            EffectManager.Cone.Parameters["EndConeAngle"].SetValue(cone.EndConeAngle);
            EffectManager.Cone.Parameters["EdgeFadePower"].SetValue(cone.EdgeFadePower);
            EffectManager.Cone.Parameters["InitialFrequency"].SetValue(cone.ConeData.InitialFrequency);
            EffectManager.Cone.Parameters["InitialAmplitude"].SetValue(cone.ConeData.InitialAmplitude);
            EffectManager.Cone.Parameters["Amplitude"].SetValue(cone.ConeData.Amplitude);
            EffectManager.Cone.Parameters["Octaves"].SetValue(cone.ConeData.Octaves);
            EffectManager.Cone.Parameters["Lacunarity"].SetValue(cone.ConeData.Lacunarity);
            EffectManager.Cone.Parameters["Gain"].SetValue(cone.ConeData.Gain);
            EffectManager.Cone.Parameters["ThresholdPower"].SetValue(cone.ConeData.ThresholdPower);
            EffectManager.Cone.Parameters["NoiseScale"].SetValue(cone.ConeData.NoiseScale);
            EffectManager.Cone.Parameters["NoiseOffset"].SetValue(cone.ConeData.NoiseOffset);
            EffectManager.Cone.Parameters["InitNoiseRadiusMultiplier"].SetValue(cone.ConeData.InitNoiseRadiusMultiplier);
            EffectManager.Cone.Parameters["NoiseShiftSpeed"].SetValue(cone.ConeData.NoiseShiftSpeed);
            EffectManager.Cone.Parameters["NoiseYSpeed"].SetValue(cone.ConeData.NoiseYSpeed);
            // Tints are scaled component by component. For example, HighTint (1, 0.5, 0, 1) times
            // ColorMultiplier (0.5, 1, 1, 0.5) gives (0.5, 0.5, 0, 0.5).
            EffectManager.Cone.Parameters["HighTint"].SetValue(new Vector4(cone.ConeData.HighTint.X * cone.ColorMultiplier.X, cone.ConeData.HighTint.Y * cone.ColorMultiplier.Y, cone.ConeData.HighTint.Z * cone.ColorMultiplier.Z, cone.ConeData.HighTint.W * cone.ColorMultiplier.W));
            EffectManager.Cone.Parameters["LowTint"].SetValue(new Vector4(cone.ConeData.LowTint.X * cone.ColorMultiplier.X, cone.ConeData.LowTint.Y * cone.ColorMultiplier.Y, cone.ConeData.LowTint.Z * cone.ColorMultiplier.Z, cone.ConeData.LowTint.W * cone.ColorMultiplier.W));
            // Seconds since ActivationTime, so a new cone's noise animation starts at 0.
            EffectManager.Cone.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds - cone.ActivationTime);
            // Fraction of the deactivation window left. With CreationTime 10, TimeToDeactivate 2
            // and current time 11, this is 1 - (1 / 2) = 0.5.
            EffectManager.Cone.Parameters["LifetimeRemainingRatio"].SetValue(1.0f - ((ClientManager.TotalElapsedGameTimeSeconds - cone.CreationTime) / cone.TimeToDeactivate));
            
            // The pass must be applied after all parameters are set, or the draw would use the
            // previous cone's values.
            EffectManager.Cone.CurrentTechnique.Passes[0].Apply();

            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, PrimitiveManager.ConeMesh.VertexCount, 0, PrimitiveManager.ConeMesh.TriCount);
        }

        /// <summary>
        /// Geometry, angles and color multiplier come from the persistent cone, while the noise
        /// settings and tints come from the passed ConeData layer. One cone can therefore be drawn
        /// several times with different looks.
        /// </summary>
        private static void DrawPersistentCone(PersistentCone cone, Data.ConeData data)
        {
            if (!cone.ShouldDraw())
                return;

            //set effect
            EffectManager.Cone.CurrentTechnique = EffectManager.Cone.Techniques[data.NoiseType];

            EffectManager.Cone.Parameters["Position"].SetValue(cone.Position);
            EffectManager.Cone.Parameters["Direction"].SetValue(cone.Direction);
            EffectManager.Cone.Parameters["Radius"].SetValue(cone.Length);
            EffectManager.Cone.Parameters["ConeAngle"].SetValue(cone.ConeAngle);
            EffectManager.Cone.Parameters["EndConeAngle"].SetValue(cone.EndConeAngle);
            EffectManager.Cone.Parameters["EdgeFadePower"].SetValue(cone.EdgeFadePower);
            EffectManager.Cone.Parameters["InitialFrequency"].SetValue(data.InitialFrequency);
            EffectManager.Cone.Parameters["InitialAmplitude"].SetValue(data.InitialAmplitude);
            EffectManager.Cone.Parameters["Amplitude"].SetValue(data.Amplitude);
            EffectManager.Cone.Parameters["Octaves"].SetValue(data.Octaves);
            EffectManager.Cone.Parameters["Lacunarity"].SetValue(data.Lacunarity);
            EffectManager.Cone.Parameters["Gain"].SetValue(data.Gain);
            EffectManager.Cone.Parameters["ThresholdPower"].SetValue(data.ThresholdPower);
            EffectManager.Cone.Parameters["NoiseScale"].SetValue(data.NoiseScale);
            EffectManager.Cone.Parameters["NoiseOffset"].SetValue(data.NoiseOffset);
            EffectManager.Cone.Parameters["InitNoiseRadiusMultiplier"].SetValue(data.InitNoiseRadiusMultiplier);
            EffectManager.Cone.Parameters["NoiseShiftSpeed"].SetValue(data.NoiseShiftSpeed);
            EffectManager.Cone.Parameters["NoiseYSpeed"].SetValue(data.NoiseYSpeed);
            EffectManager.Cone.Parameters["HighTint"].SetValue(new Vector4(data.HighTint.X * cone.ColorMultiplier.X, data.HighTint.Y * cone.ColorMultiplier.Y, data.HighTint.Z * cone.ColorMultiplier.Z, data.HighTint.W * cone.ColorMultiplier.W));
            EffectManager.Cone.Parameters["LowTint"].SetValue(new Vector4(data.LowTint.X * cone.ColorMultiplier.X, data.LowTint.Y * cone.ColorMultiplier.Y, data.LowTint.Z * cone.ColorMultiplier.Z, data.LowTint.W * cone.ColorMultiplier.W));
            EffectManager.Cone.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds - cone.ActivationTime);
            // Uses the CreationTime pinned in Update, so the fade only starts once the cone is
            // deactivating.
            EffectManager.Cone.Parameters["LifetimeRemainingRatio"].SetValue(1.0f - ((ClientManager.TotalElapsedGameTimeSeconds - cone.CreationTime) / cone.TimeToDeactivate));

            EffectManager.Cone.CurrentTechnique.Passes[0].Apply();

            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, PrimitiveManager.ConeMesh.VertexCount, 0, PrimitiveManager.ConeMesh.TriCount);
        }

        public static void AddCone(Cone cone)
        {
            // Routes an already built cone by its blend type; a blend type matching none of the
            // three cases returns without storing the cone.
            switch (cone.ConeData.BlendType)
            {
                default:
                    return;
                case BlendType.Additive:
                    AdditiveCones.Add(cone);
                    break;
                case BlendType.Alpha:
                    AlphaCones.Add(cone);
                    break;
                case BlendType.Distortion:
                    DistortionCones.Add(cone);
                    break;
            }
        }
        /// <summary>
        /// Builds a cone from the given shape and timing values, registers it by blend type and
        /// returns it to the caller.
        /// </summary>
        public static Cone AddCone(Vector3 position, Vector2 direction, float length, float coneAngle, float endConeAngle, 
            float edgeFadePower, float lifetime, float timeToDeactivate, Data.ConeData coneData)
        {
            Cone newCone = new Cone();
            newCone.Position = position;
            newCone.Direction = direction;
            newCone.Length = length;
            newCone.ConeAngle = coneAngle;
            newCone.EndConeAngle = endConeAngle;
            newCone.EdgeFadePower = edgeFadePower;
            newCone.Lifetime = lifetime;
            newCone.TimeToDeactivate = timeToDeactivate;
            newCone.ConeData = coneData;
            // Both timestamps start at the current time, so Time begins at 0 and
            // LifetimeRemainingRatio at 1.
            newCone.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
            newCone.ActivationTime = ClientManager.TotalElapsedGameTimeSeconds;
            switch (newCone.ConeData.BlendType)
            {
                case BlendType.Additive:
                    AdditiveCones.Add(newCone);
                    break;
                case BlendType.Alpha:
                    AlphaCones.Add(newCone);
                    break;
                case BlendType.Distortion:
                    DistortionCones.Add(newCone);
                    break;
            }
            // Returned whether or not the blend type matched a list.
            return newCone;
        }

        /// <summary>
        /// Removes all cones except persistent cones.
        /// </summary>
        public static void Unload()
        {
            // Transient cones are simply dropped; no per-cone cleanup runs.
            AlphaCones.Clear();
            AdditiveCones.Clear();
            DistortionCones.Clear();
            // Cleared here as well as in Update, so the count is zero until the next Update.
            NumDistortion = 0;

            for (int i = 0; i < PersistentCones.Count; i++)
            {
                // Persistent cones stay in their list but are deactivated. With IsDeactivating set
                // to 0, whether they are drawn afterwards depends only on their IsActive flag.
                PersistentCones[i].Deactivate();
                PersistentCones[i].DeactivationTime = -999f;
                PersistentCones[i].IsDeactivating = 0;
            }
        }
    }
}
