/*
 * Keeps a fading, drifting copy of a game model's pose, and each Draw call both renders it and
 * moves it forward one step. Draw subtracts elapsed seconds from the remaining lifetime and culls
 * against the camera frustum. It then shifts Position and every transform's translation by the
 * scaled velocity, recomputes Alpha, and returns Live, which falls to 0 once the lifetime runs
 * out. DrawDepth reuses the same transforms, Scale and Alpha for a depth pass but does not change
 * any state. The interface members read these same fields.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Gameplay;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Util;
using CydeTia.Graphics.Cameras;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public class GameModelAfterImage : IGameModel, IAnimated, IMoveable, ILocation
    {
        public GameModel Model;
        /// <summary>
        /// Both draw methods index this by each mesh's parent bone index, and the facing and
        /// rotation queries read element 0.
        /// </summary>
        public Matrix[] Transforms;
        public Vector3 Position;
        public Vector3 Velocity;
        public bool DrawsDepth;
        public float Lifetime;
        public float LifetimeRemaining;
        public float Alpha;
        /// <summary>
        /// Sets the fade curve: Alpha = (LifetimeRemaining / Lifetime) ^ AlphaPower * StartAlpha.
        /// For example, Lifetime 2, 1 remaining, power 2 and StartAlpha 0.8 give 0.25 * 0.8 = 0.2.
        /// </summary>
        public float AlphaPower;
        public float StartAlpha;
        public float Scale;
        /// <summary>
        /// Draw returns this value; it only ever clears it to 0, so the creator must set it
        /// nonzero.
        /// </summary>
        public byte Live;

        /// <summary>
        /// Holds the frustum test result from the most recent Draw call.
        /// </summary>
        private bool IsVisible;

        public GameModelAfterImage()
        {
            // Holds two matrices until a caller assigns another array; Draw translates every
            // element, whatever the length.
            Transforms = new Matrix[2];
        }

        public byte Draw()
        {
            LifetimeRemaining -= ClientManager.ElapsedGameTimeSeconds;

            // The ratio is taken after the decrement, but it only feeds the Alpha computed at the
            // end. The draw below therefore uses the previous call's Alpha.
            float AlphaPerc = LifetimeRemaining / Lifetime;

            // Scale also serves as the culling sphere's radius.
            if (CameraManager.ActiveCamera.Frustum.Contains(new BoundingSphere(Position, Scale)) != ContainmentType.Disjoint)
            {

                EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["SinglePassLightingWithScale"];

                EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                EffectManager.GameModel.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);

                // Textures are chosen per faction from the source model.
                EffectManager.GameModel.Parameters["ColorMap"].SetValue(Model.ColorMaps[Model.CurrentFaction]);
                EffectManager.GameModel.Parameters["EmissiveMap"].SetValue(Model.EmissiveMaps[Model.CurrentFaction]);

                EffectManager.GameModel.Parameters["LightDirection"].SetValue(SatelliteManager.ActiveStar.EntityLightDirection);
                EffectManager.GameModel.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.EntityLightColor);
                EffectManager.GameModel.Parameters["AmbientColor"].SetValue(SatelliteManager.ActiveStar.EntityAmbientLight);

                EffectManager.GameModel.Parameters["SpecularPower"].SetValue(Model.SpecularPower);
                EffectManager.GameModel.Parameters["SpecularColor"].SetValue(Model.SpecularColor);

                EffectManager.GameModel.Parameters["Alpha"].SetValue(Alpha);
                EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);

                for (int m = 0; m < Model.Model.Meshes.Count; m++)
                {
                    EffectManager.GameModel.Parameters["World"].SetValue(Transforms[Model.Model.Meshes[m].ParentBone.Index]);
                    // Apply is called after World is set so that the pass uses this mesh's bone
                    // matrix.
                    EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                    for (int p = 0; p < Model.Model.Meshes[m].MeshParts.Count; p++)
                    {
                        ClientManager.Device.SetVertexBuffer(Model.Model.Meshes[m].MeshParts[p].VertexBuffer);
                        ClientManager.Device.Indices = Model.Model.Meshes[m].MeshParts[p].IndexBuffer;

                        ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Model.Meshes[m].MeshParts[p].VertexOffset,
                            0, Model.Model.Meshes[m].MeshParts[p].NumVertices, Model.Model.Meshes[m].MeshParts[p].StartIndex,
                            Model.Model.Meshes[m].MeshParts[p].PrimitiveCount);
                    }
                }

                IsVisible = true;
            }
            else
            {
                IsVisible = false;
            }

            // Motion is applied on every call whether or not the image was culled, and it scales
            // per-frame velocity by the smoothing multiplier rather than by elapsed seconds.
            float VX = Velocity.X * ClientManager.TimeSmoothMultiplier;
            float VY = Velocity.Y * ClientManager.TimeSmoothMultiplier;
            float VZ = Velocity.Z * ClientManager.TimeSmoothMultiplier;

            Position.X += VX;
            Position.Y += VY;
            Position.Z += VZ;

            // M41 to M43 hold the translation in XNA matrices, so adding the offset moves the
            // drawn mesh in step with Position without rebuilding the matrices.
            for (int tr = 0; tr < Transforms.Length; tr++)
            {
                Transforms[tr].M41 += VX;
                Transforms[tr].M42 += VY;
                Transforms[tr].M43 += VZ;
            }

            Alpha = (float)Math.Pow(AlphaPerc, AlphaPower) * StartAlpha;

            // The expiring call has already drawn, so the image shows for one last frame before it
            // is reported dead.
            if (LifetimeRemaining <= 0)
                Live = 0;

            return Live;
        }

        public void DrawDepth()
        {
            // Draws only when DrawsDepth is set and the sphere is in view. Expiry and motion
            // depend on Draw being called.
            if (DrawsDepth && CameraManager.ActiveCamera.Frustum.Contains(new BoundingSphere(Position, Scale)) != ContainmentType.Disjoint)
            {
                EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["GodRayDepthScale"];

                EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);

                EffectManager.GameModel.Parameters["Alpha"].SetValue(Alpha);
                EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);

                for (int mesh = 0; mesh < Model.Model.Meshes.Count; mesh++)
                {
                    EffectManager.GameModel.Parameters["World"].SetValue(Transforms[Model.Model.Meshes[mesh].ParentBone.Index]);
                    EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();

                    for (int part = 0; part < Model.Model.Meshes[mesh].MeshParts.Count; part++)
                    {
                        ClientManager.Device.SetVertexBuffer(Model.Model.Meshes[mesh].MeshParts[part].VertexBuffer);
                        ClientManager.Device.Indices = Model.Model.Meshes[mesh].MeshParts[part].IndexBuffer;

                        ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Model.Meshes[mesh].MeshParts[part].VertexOffset,
                            0, Model.Model.Meshes[mesh].MeshParts[part].NumVertices, Model.Model.Meshes[mesh].MeshParts[part].StartIndex,
                            Model.Model.Meshes[mesh].MeshParts[part].PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// Returns this so the call can be chained.
        /// </summary>
        public GameModelAfterImage SetScale(float scale)
        {
            Scale = scale;
            return this;
        }

        #region IGameModel Members

        public int IsLive() { return Live; }

        public ushort GetUID()
        {
            return 0;
        }

        public float Visibility()
        {
            return 1;
        }

        public Vector3 GetVelocity()
        {
            return Velocity;
        }

        public Vector2 GetVelocity2D()
        {
            return new Vector2(Velocity.X, Velocity.Z);
        }

        public void SetVelocity(Vector3 velocity)
        {
        }

        public float GetRadius()
        {
            return Scale;
        }

        public Ray GetSurfaceRay()
        {
            // The surface is approximated by the culling sphere of radius Scale.
            return MathUtil.GetRandomRayOnSphere(new BoundingSphere(Position, Scale), ParticleCreator.Rand);
        }

        public float GetApproximateVolume()
        {
            // Volume grows with the cube of Scale: a rough volume of 10 at Scale 2 gives 80.
            return Model.RoughVolume * Scale * Scale * Scale;
        }

        public float GetApproximateSurfaceArea()
        {
            // Area grows with the square of Scale.
            return Model.RoughSurfaceArea * Scale * Scale;
        }

        public Vector3 GetPosition()
        {
            return Position;
        }

        public Vector2 GetPosition2D()
        {
            return new Vector2(Position.X, Position.Z);
        }

        public Vector2 GetFaceDirection()
        {
            // Builds the facing vector from the first column's X and Z entries of the first
            // transform, with Z negated.
            return new Vector2(Transforms[0].M11, -Transforms[0].M31);
        }

        public float GetRotation()
        {
            // Uses the same two entries without negation, so a yaw-only transform yields its
            // angle.
            return (float)Math.Atan2(Transforms[0].M31, Transforms[0].M11);
        }

        public GameModel GetGameModel()
        {
            return Model;
        }

        public bool IsVisibleOnScreen() { return IsVisible; }

        #endregion
    }
}
