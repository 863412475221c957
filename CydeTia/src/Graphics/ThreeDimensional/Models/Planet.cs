/*
 * Renders a planet as a textured sphere with an optional flat ring and a camera-facing atmospheric
 * halo, each drawn with its own effect from EffectManager. The constructor derives the ring and
 * halo sizes and the fixed orientation, then fills missing colour, specular and emissive maps with
 * 1x1 placeholders; Sphere and LightDirection are supplied from outside. Update must run each
 * frame before the draw calls: it rebuilds Rotation from total game time and stores frustum-test
 * flags that Draw, DrawDepth and DrawRing read, while DrawHalo runs its own test. A linked
 * Satellite switches each draw path to a shadowing technique and supplies the occluder's position
 * and radius.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Gameplay;
using CydeTia.Graphics.Cameras;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.PostProcessing;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public class Planet
    {
        #region Fields

        /// <summary>
        /// Mesh for the planet body; nothing in this class creates it, so it must be assigned
        /// before Draw or DrawDepth runs.
        /// </summary>
        public SpherePrimitive Sphere;

        /// <summary>
        /// HandleNullMaps leaves NormalMap null, and a null normal map makes Draw pick the Smooth
        /// techniques instead of the Normal ones.
        /// </summary>
        public Texture2D ColorMap, SpecularMap, EmissiveMap, NormalMap;

        public Vector3 AtmosphereColor;
        public float AtmosphereDensity;

        public Vector3 Position;
        public float AngularVelocity, Radius;
        /// <summary>
        /// OrientationMatrix is the fixed tilt; Rotation is the per-frame spin about local Z
        /// combined with that tilt, rebuilt by Update.
        /// </summary>
        public Matrix OrientationMatrix, Rotation;
        
        /// <summary>
        /// Used for ring lighting and passed to the planet, ring and halo effects; Planet never
        /// sets it, and Moon recomputes it on every Update.
        /// </summary>
        public Vector3 LightDirection;
        public BoundingSphere BoundingSphere;
        /// <summary>
        /// 1 when BoundingSphere overlapped the camera frustum at the last Update, otherwise 0;
        /// RingShouldDraw does the same for RingBoundingSphere.
        /// </summary>
        public int ShouldDraw;

        public FlatRing Ring;
        public BoundingSphere RingBoundingSphere;
        public float RingInnerRadius;
        /// <summary>
        /// Ring ratios are multiples of the planet radius, so RingInnerRadius is the inner ratio
        /// times Radius; an inner ratio of 0 means no ring.
        /// </summary>
        public float RingInnerRadiusRatio;
        public Texture2D RingColorMap;
        public Vector3 RingSpecularColor;
        public float RingSpecularPower;
        public Vector3 RingNormal;
        /// <summary>
        /// Light factor for the ring, kept in 0..1 and refreshed only while the ring is in view.
        /// </summary>
        public float RingNDotL;
        public int RingShouldDraw;

        public FlatRing Halo;
        public BoundingSphere HaloBoundingSphere;

        public float MaximumSunIntensityVCoord;

        /// <summary>
        /// For a planet this is its moon, and for a Moon it is the parent planet; Moon's
        /// constructor sets both links.
        /// </summary>
        public Planet Satellite;
        /// <summary>
        /// CombinedRadiusSquared is the squared sum of planet and moon radii, and ShadowMin is
        /// passed to the shadow techniques; Moon sets both (0.125 on the planet, 0 on the moon).
        /// </summary>
        public float CombinedRadiusSquared, ShadowMin, ScreenSpaceZPosition;
        #endregion

        /// <summary>
        /// Leaves every field at its default and skips HandleNullMaps; Moon builds on this
        /// constructor.
        /// </summary>
        public Planet() { }

        public Planet(
            Vector3 position, Vector3 orientation,
            float angularVelocity, float radius,
            float ringInnerRadiusRatio, float ringOuterRadiusRatio)
        {
            Position = position;
            AngularVelocity = angularVelocity;
            Radius = radius;
            RingInnerRadiusRatio = ringInnerRadiusRatio;
            RingInnerRadius = ringInnerRadiusRatio * radius;
            BoundingSphere = new BoundingSphere(Position, Radius);

            // A zero inner ratio means no ring, and it also keeps the division below from dividing
            // by zero. The width argument is the ring's span relative to its inner radius: inner
            // 1.2 and outer 2.4 give 2.4 / 1.2 - 1 = 1.
            if (ringInnerRadiusRatio != 0)
            {
                Ring = new FlatRing(180,
                    (ringOuterRadiusRatio / ringInnerRadiusRatio) - 1, 90, 1);
                // Scaling the inner radius by 1 + Width reaches the outer edge when Width is that
                // relative span: 1.2R * (1 + 1) = 2.4R.
                RingBoundingSphere =
                    new BoundingSphere(Position, RingInnerRadius * (1 + Ring.Width));
            }

            // XNA takes yaw, pitch, roll in that order, so orientation.Y turns about Y, X about X
            // and Z about Z.
            Matrix.CreateFromYawPitchRoll(orientation.Y, orientation.X, orientation.Z,
                out OrientationMatrix);

            // Higher distance means lower halo width
            // --> Higher radius means higher generally higher percieved halo width
            Halo = FlatRing.CreateHaloRing(180,
                0.0615f * (float)Math.Pow(750000 / Math.Abs(Position.Y), 0.20) *
                Math.Min(1 + (float)Math.Pow(Radius / SatelliteManager.MaxPlanetRadius, 8.25), 1.35f),
                1f);
            // The halo width above is 0.0615 * (750000 / |Position.Y|)^0.2, times a radius boost
            // of 1 + (Radius / MaxPlanetRadius)^8.25 capped at 1.35; at |Y| = 750000 and maximum
            // radius that is 0.0615 * 1.35 ≈ 0.083, and the bounds grow to Radius * (1 + width).
            HaloBoundingSphere = new BoundingSphere(Position, Radius * (1 + Halo.Width));

            // Runs last so missing colour, specular and emissive maps are replaced before any
            // draw.
            HandleNullMaps();
        }

        /// <summary>
        /// Recomputes spin and visibility; Moon overrides this to move first and then calls it.
        /// </summary>
        public virtual void Update()
        {
            // The angle comes from total elapsed time, not an accumulated step, so the spin cannot
            // drift; putting the spin before OrientationMatrix turns the body about its own tilted
            // axis.
            Matrix.CreateRotationZ(AngularVelocity * ClientManager.TotalElapsedGameTimeSeconds, out Rotation);
            Matrix.Multiply(ref Rotation, ref OrientationMatrix, out Rotation);

            // Any overlap with the frustum counts as visible, not only full containment.
            if (CameraManager.ActiveCamera.Frustum.Contains(BoundingSphere) != ContainmentType.Disjoint)
            {
                ShouldDraw = 1;
            }
            else
            {
                ShouldDraw = 0; 
            }

            if (Ring != null &&
                CameraManager.ActiveCamera.Frustum.Contains(RingBoundingSphere) !=
                ContainmentType.Disjoint)
            {
                RingShouldDraw = 1;

                // The ring normal follows the planet's spin and tilt. Abs lights both faces alike,
                // and the 0.125 power lifts grazing angles: |N·L| = 0.01 gives 0.56 + 0.15 = 0.71,
                // while 0.5 already clamps to 1.
                Vector3.Transform(ref Ring.Normal, ref Rotation, out RingNormal);
                Vector3.Dot(ref RingNormal, ref LightDirection, out RingNDotL);
                RingNDotL = MathHelper.Clamp((float)Math.Pow(Math.Abs(RingNDotL), 0.125) + 0.15f,
                    0, 1);
            }
            else
            {
                RingShouldDraw = 0;
            }
        }

        /// <summary>
        /// Uses the flag from the last Update; binds the sphere buffers, sets every lighting
        /// parameter and draws a single pass.
        /// </summary>
        public void Draw()
        {
            if (ShouldDraw == 1)
            {
                ClientManager.Device.SetVertexBuffer(Sphere.VertexBuffer);
                ClientManager.Device.Indices = Sphere.IndexBuffer;

                EffectManager.Planet.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                EffectManager.Planet.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
                EffectManager.Planet.Parameters["Position"].SetValue(Position);
                EffectManager.Planet.Parameters["Radius"].SetValue(Radius);
                EffectManager.Planet.Parameters["Rotation"].SetValue(Rotation);
                EffectManager.Planet.Parameters["AtmosphereColor"].SetValue(AtmosphereColor);
                EffectManager.Planet.Parameters["AtmosphereDensity"].SetValue(AtmosphereDensity);
                EffectManager.Planet.Parameters["ColorMap"].SetValue(ColorMap);
                EffectManager.Planet.Parameters["SpecularMap"].SetValue(SpecularMap);
                EffectManager.Planet.Parameters["EmissiveMap"].SetValue(EmissiveMap);
                EffectManager.Planet.Parameters["NormalMap"].SetValue(NormalMap);
                EffectManager.Planet.Parameters["LightDirection"].SetValue(LightDirection);
                EffectManager.Planet.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.Color);

                // Ring light attenutation
                if (Ring != null)
                {
                    // With a ring, ambient light is RingNDotL times the atmosphere and star
                    // colours at 11.5%; without a ring it is zero.
                    EffectManager.Planet.Parameters["AmbientColor"].SetValue(
                        RingNDotL * AtmosphereColor *
                        SatelliteManager.ActiveStar.Color * 0.115f);
                }
                else
                    EffectManager.Planet.Parameters["AmbientColor"].SetValue(Vector3.Zero);

                EffectManager.Planet.Parameters["MaxSpecularPower"].SetValue(30);

                // The occluder values are set only when a satellite exists, matching the shadow
                // techniques chosen below.
                if (Satellite != null)
                {
                    EffectManager.Planet.Parameters["SatellitePosition"].SetValue(Satellite.Position);
                    EffectManager.Planet.Parameters["SatelliteRadius"].SetValue(Satellite.Radius);
                    EffectManager.Planet.Parameters["LightPosition"].SetValue(SatelliteManager.ActiveStar.Position);
                }

                // Four techniques: normal map present or absent, crossed with shadowing when a
                // satellite is linked.
                if (NormalMap != null)
                {
                    if (Satellite != null)
                    {
                        EffectManager.Planet.Parameters["ShadowMin"].SetValue(ShadowMin);
                        EffectManager.Planet.CurrentTechnique =
                            EffectManager.Planet.Techniques["NormalShadow"];
                    }
                    else
                        EffectManager.Planet.CurrentTechnique =
                            EffectManager.Planet.Techniques["Normal"];
                }
                else
                {
                    if (Satellite != null)
                    {
                        EffectManager.Planet.Parameters["ShadowMin"].SetValue(ShadowMin);
                        EffectManager.Planet.CurrentTechnique =
                            EffectManager.Planet.Techniques["SmoothShadow"];
                    }
                    else
                        EffectManager.Planet.CurrentTechnique =
                            EffectManager.Planet.Techniques["Smooth"];
                }

                // These states are set on every draw, since DrawRing and DrawHalo leave blending
                // on and depth writes off.
                ClientManager.Device.BlendState = BlendState.Opaque;
                ClientManager.Device.DepthStencilState = DepthStencilState.Default;
                ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
                // Only the first pass of the chosen technique is applied.
                EffectManager.Planet.CurrentTechnique.Passes[0].Apply();
                ClientManager.Device.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    0,
                    0,
                    Sphere.VertexCount,
                    0,
                    Sphere.TriCount);
            }
        }

        /// <summary>
        /// Depth-only pass gated by the same visibility flag; it sets no blend, depth or rasterizer
        /// state, so it draws with whatever states the device currently holds.
        /// </summary>
        public void DrawDepth()
        {
            if (ShouldDraw == 1)
            {
                ClientManager.Device.SetVertexBuffer(Sphere.VertexBuffer);
                ClientManager.Device.Indices = Sphere.IndexBuffer;

                EffectManager.Planet.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                EffectManager.Planet.Parameters["Position"].SetValue(Position);
                EffectManager.Planet.Parameters["Radius"].SetValue(Radius);

                EffectManager.Planet.CurrentTechnique = EffectManager.Planet.Techniques["Depth"];
                EffectManager.Planet.CurrentTechnique.Passes[0].Apply();
                ClientManager.Device.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    0,
                    0,
                    Sphere.VertexCount,
                    0,
                    Sphere.TriCount);
            }
        }

        /// <summary>
        /// Relies on Update for RingShouldDraw, RingNormal and RingNDotL; the flag is only 1 when
        /// Ring is non-null.
        /// </summary>
        public void DrawRing()
        {
            if (RingShouldDraw == 1)
            {
                ClientManager.Device.SetVertexBuffer(Ring.VertexBuffer);
                ClientManager.Device.Indices = Ring.IndexBuffer;

                // Alpha-blended, tested against depth without writing to it, and unculled so the
                // flat ring shows from both sides.
                ClientManager.Device.BlendState = BlendState.NonPremultiplied;
                ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;
                ClientManager.Device.RasterizerState = RasterizerState.CullNone;

                EffectManager.Ring.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                EffectManager.Ring.Parameters["CameraPosition"].SetValue(
                    CameraManager.ActiveCamera.Position);
                EffectManager.Ring.Parameters["Position"].SetValue(Position);
                // Radius here is the ring's inner radius; the body's radius goes in separately as
                // PlanetRadius.
                EffectManager.Ring.Parameters["Radius"].SetValue(RingInnerRadius);
                EffectManager.Ring.Parameters["PlanetRadius"].SetValue(Radius);
                EffectManager.Ring.Parameters["LightPosition"].SetValue(SatelliteManager.ActiveStar.Position);
                EffectManager.Ring.Parameters["Rotation"].SetValue(Rotation);
                EffectManager.Ring.Parameters["Normal"].SetValue(RingNormal);
                EffectManager.Ring.Parameters["NDotL"].SetValue(RingNDotL);
                EffectManager.Ring.Parameters["ColorMap"].SetValue(RingColorMap);
                EffectManager.Ring.Parameters["Tint"].SetValue(Vector3.One);
                EffectManager.Ring.Parameters["SpecularColor"].SetValue(RingSpecularColor);
                EffectManager.Ring.Parameters["LightDirection"].SetValue(LightDirection);
                EffectManager.Ring.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.Color);
                EffectManager.Ring.Parameters["SpecularPower"].SetValue(RingSpecularPower);

                // Single or Double depends only on whether a satellite is linked; Double also
                // needs the satellite's position and radius.
                if (Satellite == null)
                {
                    EffectManager.Ring.CurrentTechnique =
                        EffectManager.Ring.Techniques["Single"];
                }
                else
                {
                    EffectManager.Ring.CurrentTechnique =
                        EffectManager.Ring.Techniques["Double"];
                    EffectManager.Ring.Parameters["SatellitePosition"].SetValue(Satellite.Position);
                    EffectManager.Ring.Parameters["SatelliteRadius"].SetValue(Satellite.Radius);
                }

                EffectManager.Ring.CurrentTechnique.Passes[0].Apply();
                ClientManager.Device.DrawIndexedPrimitives(
                    Ring.PrimType,
                    0,
                    0,
                    Ring.VertexCount,
                    0,
                    Ring.TriCount);
            }
        }

        /// <summary>
        /// Tests the frustum itself instead of reading a flag from Update; the Halo null check also
        /// covers the state after Dispose.
        /// </summary>
        public void DrawHalo()
        {
            if (Halo != null &&
                CameraManager.ActiveCamera.Frustum.Contains(HaloBoundingSphere) !=
                ContainmentType.Disjoint)
            {
                ClientManager.Device.SetVertexBuffer(Halo.VertexBuffer);
                ClientManager.Device.Indices = Halo.IndexBuffer;

                // Additive blending brightens whatever lies behind the halo, with depth read but
                // not written.
                ClientManager.Device.BlendState = BlendState.Additive;
                ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;
                ClientManager.Device.RasterizerState = RasterizerState.CullNone;

                EffectManager.Halo.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                EffectManager.Halo.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
                // Builds two unit axes perpendicular to the camera-to-planet direction and to each
                // other, so the halo ring lies in a plane facing the camera.
                Vector3 direction = Position - CameraManager.ActiveCamera.Position;
                Vector3 xAxis = Vector3.Cross(direction, CameraManager.ActiveCamera.Up);
                xAxis = SVector3.Normalize(xAxis);
                EffectManager.Halo.Parameters["XAxis"].SetValue(xAxis);
                EffectManager.Halo.Parameters["YAxis"].SetValue(
                    SVector3.Normalize(Vector3.Cross(direction, xAxis)));
                EffectManager.Halo.Parameters["Position"].SetValue(Position);
                EffectManager.Halo.Parameters["Radius"].SetValue(Radius);
                EffectManager.Halo.Parameters["Tint"].SetValue(AtmosphereColor);
                EffectManager.Halo.Parameters["Density"].SetValue(AtmosphereDensity);
                EffectManager.Halo.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.Color);
                EffectManager.Halo.Parameters["LightPosition"].SetValue(
                    SatelliteManager.ActiveStar.Position);
                // Normal is the default; a linked satellite replaces it with Shadow.
                EffectManager.Halo.CurrentTechnique = EffectManager.Halo.Techniques["Normal"];

                if (Satellite != null)
                {
                    EffectManager.Halo.CurrentTechnique = EffectManager.Halo.Techniques["Shadow"];
                    EffectManager.Halo.Parameters["SatellitePosition"].SetValue(Satellite.Position);
                    EffectManager.Halo.Parameters["SatelliteRadius"].SetValue(Satellite.Radius);
                }

                EffectManager.Halo.CurrentTechnique.Passes[0].Apply();
                ClientManager.Device.DrawIndexedPrimitives(
                    PrimitiveType.TriangleStrip,
                    0,
                    0,
                    Halo.VertexCount,
                    0,
                    Halo.TriCount);
            }
        }

        /// <summary>
        /// Grey fills colour and specular, and black fills emissive; NormalMap is left null, which
        /// Draw uses to choose the Smooth techniques.
        /// </summary>
        protected void HandleNullMaps()
        {
            if (ColorMap == null)
                ColorMap = TextureManager.Grey1x1;
            if (SpecularMap == null)
                SpecularMap = TextureManager.Grey1x1;
            if (EmissiveMap == null)
                EmissiveMap = TextureManager.Black1x1;
        }

        /// <summary>
        /// Turns the star direction into the planet's tilted frame (the transpose undoes the
        /// rotation) and maps its Z from [-1, 1] to a V coordinate: Z = 1 gives 0, Z = 0 gives 0.5,
        /// Z = -1 gives 1. Spin is ignored because only OrientationMatrix is used; with no active
        /// star it stores and returns 0.5.
        /// </summary>
        public float CalculateMaximumSunIntesityVCoord()
        {
            if (SatelliteManager.ActiveStar == null)
            {
                MaximumSunIntensityVCoord = 0.5f;
                return 0.5f;
            }

            Vector3 direction = SatelliteManager.ActiveStar.Position - Position;
            direction = SVector3.Normalize(direction);
            direction = Vector3.Transform(direction, Matrix.Transpose(OrientationMatrix));
            MaximumSunIntensityVCoord = 1 - ((direction.Z + 1) * 0.5f);

            return MaximumSunIntensityVCoord;
        }

        /// <summary>
        /// Replaces each texture with the result of PostProcessManager.CopyTexture; EmissiveMap is
        /// not copied, and NormalMap and RingColorMap are skipped when null.
        /// </summary>
        public void CacheTextures()
        {
            ColorMap = PostProcessManager.CopyTexture(ColorMap);
            SpecularMap = PostProcessManager.CopyTexture(SpecularMap);
            if (NormalMap != null)
            {
                NormalMap = PostProcessManager.CopyTexture(NormalMap);
            }
            if (RingColorMap != null)
            {
                RingColorMap = PostProcessManager.CopyTexture(RingColorMap);
            }
        }

        /// <summary>
        /// Only drops references; it does not call Dispose on the textures or buffers it held.
        /// </summary>
        public void Dispose()
        {
            Sphere = null;
            ColorMap = null;
            SpecularMap = null;
            EmissiveMap = null;
            NormalMap = null;
            Ring = null;
            RingColorMap = null;
            Halo = null;
            Satellite = null;
        }
    }
}
