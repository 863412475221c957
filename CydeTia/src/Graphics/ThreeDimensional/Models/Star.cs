/*
 * Holds one star's position, size, color and the noise settings for its surface and corona, and
 * draws both with shared shader effects. Draw renders the shared 28×28 sphere primitive with the
 * Star effect; DrawCorona renders CoronaMesh with the Halo effect's Ridge technique, oriented
 * toward the camera. SetEntityLighting derives a light direction, a randomized light color and an
 * ambient term from the star, then has SatelliteManager refresh its sprite tints. Both draw calls
 * return early unless ShouldDraw is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
	public class Star
	{
		#region Primary Properties
		public SpherePrimitive Mesh;
		public Vector3 Position;
		public float Radius;
		/// <summary>
		/// Built once in the constructor; later changes to Position or Radius do not update it.
		/// </summary>
		public BoundingSphere BoundingSphere;
		public Vector3 Color;
		#endregion Primary Properties
		#region Lighting Properties
		private float _Intensity;
		/// <summary>
		/// Kept at one third of _Intensity by the Intensity setter.
		/// </summary>
		private float _GodRayIntensity;
		public float InitialFrequency;
		public float InitialAmplitude;
		/// <summary>
		/// Sent to the Star effect for the surface; the corona always uses 5 octaves instead.
		/// </summary>
		public int Octaves;
		public float Lacunarity;
		public float Gain;
		/// <summary>
		/// Multiplies total game time before it reaches the shader, so 2 animates the surface noise
		/// twice as fast.
		/// </summary>
		public float NoiseSpeed;
		public FlatRing CoronaMesh;
		public float CoronaFrequency;
		public float CoronaInitialAmplitude;
		public float CoronaAmplitude;
		public float CoronaLacunarity;
		public float CoronaGain;
		public float CoronaNoiseSpeed;
		public bool ShouldDraw;
		public Vector3 EntityLightDirection;
		public Vector3 EntityLightColor;
		public Vector3 EntityAmbientLight;

		/// <summary>
		/// Setting 0.9 also sets GodRayIntensity to 0.3.
		/// </summary>
		public float Intensity
		{
			set
			{
				_Intensity = value;
				_GodRayIntensity = value * 0.33333334f;
			}
			get
			{
				return _Intensity;
			}
		}
		public float GodRayIntensity
		{
			get
			{
				return _GodRayIntensity;
			}
		}


		#endregion Lighting Properties

		#region Initialization
		public Star(Vector3 position, float radius)
		{
			this.Position = position;
			this.Radius = radius;
			BoundingSphere = new BoundingSphere(Position, Radius);
		}
		#endregion Initialization

		#region Drawing
		/// <summary>
		/// Depth is tested but not written with DepthRead, and Position and Radius are passed to
		/// the effect rather than baked into the sphere buffers.
		/// </summary>
		public void Draw()
		{
			if (!ShouldDraw)
				return;
			ClientManager.Device.Indices = PrimitiveManager.Sphere28x28.IndexBuffer;
			ClientManager.Device.SetVertexBuffer(PrimitiveManager.Sphere28x28.VertexBuffer);
			ClientManager.Device.BlendState = BlendState.Opaque;
			ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;
			ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
			EffectManager.Star.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
			EffectManager.Star.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
			EffectManager.Star.Parameters["Position"].SetValue(Position);
			EffectManager.Star.Parameters["Radius"].SetValue(Radius);
			EffectManager.Star.Parameters["Tint"].SetValue(Color);
			EffectManager.Star.Parameters["PermutationMap"].SetValue(TextureManager.SimplexPermutationMap);
			EffectManager.Star.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
			EffectManager.Star.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
			EffectManager.Star.Parameters["InitialFrequency"].SetValue(InitialFrequency);
			EffectManager.Star.Parameters["InitialAmplitude"].SetValue(InitialAmplitude);
			EffectManager.Star.Parameters["Octaves"].SetValue(Octaves);
			EffectManager.Star.Parameters["Lacunarity"].SetValue(Lacunarity);
			EffectManager.Star.Parameters["Gain"].SetValue(Gain);
			EffectManager.Star.Parameters["Offset"].SetValue(1);
			EffectManager.Star.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds * NoiseSpeed);
			// Every parameter is set before Apply, which commits them to the device for the draw
			// that follows.
			EffectManager.Star.CurrentTechnique.Passes[0].Apply();
			ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, PrimitiveManager.Sphere28x28.VertexCount, 0, PrimitiveManager.Sphere28x28.TriCount);
			
		}

		/// <summary>
		/// CoronaMesh must be assigned first, since its buffers are read without a check. Additive
		/// blending brightens what lies behind, and CullNone draws the ring whichever side faces
		/// the camera.
		/// </summary>
		public void DrawCorona()
		{
			if (!ShouldDraw)
				return;
			ClientManager.Device.Indices = CoronaMesh.IndexBuffer;
			ClientManager.Device.SetVertexBuffer(CoronaMesh.VertexBuffer);
			ClientManager.Device.BlendState = BlendState.Additive;
			ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;
			ClientManager.Device.RasterizerState = RasterizerState.CullNone;
			Vector3 positionToCamera = Position - CameraManager.ActiveCamera.Position;
			// This axis and the YAxis below are both perpendicular to the camera-to-star line,
			// giving the ring a plane facing the camera.
			Vector3 xAxis = SVector3.Normalize(Vector3.Cross(positionToCamera, CameraManager.ActiveCamera.Up));
			EffectManager.Halo.Parameters["XAxis"].SetValue(xAxis);
			EffectManager.Halo.Parameters["YAxis"].SetValue(SVector3.Normalize(Vector3.Cross(positionToCamera, xAxis)));
			EffectManager.Halo.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
			EffectManager.Halo.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
			EffectManager.Halo.Parameters["Position"].SetValue(Position);
			EffectManager.Halo.Parameters["Radius"].SetValue(Radius);
			EffectManager.Halo.Parameters["PermutationMap"].SetValue(TextureManager.SimplexPermutationMap);
			EffectManager.Halo.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
			EffectManager.Halo.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
			EffectManager.Halo.Parameters["InitialFrequency"].SetValue(CoronaFrequency);
			EffectManager.Halo.Parameters["InitialAmplitude"].SetValue(CoronaInitialAmplitude);
			// Corona strength follows Intensity, so an Intensity of 0 sends an amplitude of 0.
			EffectManager.Halo.Parameters["Amplitude"].SetValue(Intensity * CoronaAmplitude);
			EffectManager.Halo.Parameters["Octaves"].SetValue(5);
			EffectManager.Halo.Parameters["Lacunarity"].SetValue(CoronaLacunarity);
			EffectManager.Halo.Parameters["Gain"].SetValue(CoronaGain);
			EffectManager.Halo.Parameters["Offset"].SetValue(1);
			EffectManager.Halo.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds * CoronaNoiseSpeed);
			EffectManager.Halo.Parameters["Tint"].SetValue(Color);
			// The technique is chosen before Apply so the Ridge pass is the one applied.
			EffectManager.Halo.CurrentTechnique = EffectManager.Halo.Techniques["Ridge"];
			EffectManager.Halo.CurrentTechnique.Passes[0].Apply();
			ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, CoronaMesh.VertexCount, 0, CoronaMesh.TriCount);
		}
		#endregion Drawing
		#region Setting Entity Lighting
		/// <summary>
		/// Direction is the star's position from the origin with Y made non-negative and scaled:
		/// (10, -4, 0) with yMultiplier 2 gives normalized (10, 8, 0). Each random number is cubed,
		/// leaning toward 0, so the color mostly has saturation near 0 and value near 1; draws come
		/// from SatelliteManager.Rand, so calls can differ.
		/// </summary>
		public void SetEntityLighting(float yMultiplier)
		{
			EntityLightDirection = SVector3.Normalize(new Vector3(Position.X, Math.Abs(Position.Y) * yMultiplier, Position.Z));
			Vector3 colorHSV = DrawUtil.RGBToHSV(Color);
			EntityLightColor = DrawUtil.HSVToRGB(new Vector3(1.0f, 
				MathHelper.Lerp(0.0f, colorHSV.Y, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), 3.0)), 
				MathHelper.Lerp(1.0f, colorHSV.Z, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), 3.0))));
			// Ambient is a fifth of the star color; the tint refresh runs only after all three
			// lighting values are set.
			EntityAmbientLight = Color * 0.2f;
			SatelliteManager.UpdateSpriteTints();
		}
		#endregion Setting Entity Lighting
		#region IDisposable

		/// <summary>
		/// Clears the two mesh references and nothing else.
		/// </summary>
		public void Dispose()
		{
			Mesh = null;
			CoronaMesh = null;
		}
		#endregion IDisposable
	}
}
