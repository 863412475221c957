/*
 * A model lives for a set time and either follows an IAnimated target or drifts by its own
 * Velocity, with alpha, scale and spin changing over its life. Update must run each frame before
 * drawing. It spends lifetime, moves the model, rebuilds World, Scale and Alpha from the fraction
 * of life elapsed, and sets ShouldDraw by testing a sphere against the active camera's frustum.
 * The draw methods pass these fields and the active camera's matrices to EffectManager.GameModel
 * under different techniques and render every mesh part. As an IAnimated it reports its own
 * position and size, but takes velocity and facing from its target while it has one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Models.AttachedModels
{
	public class AttachedModel: IAnimated
    {
		public const float TargetDeathLifeRemainingDefault = 0.35f;

		public Model Model;
		public Texture Color;
		public Texture Emissive;
		public float SpecularPower;
		public Vector3 SpecularColor;

		public IAnimated Target;
		/// <summary>
		/// When set, Update copies the target's rotation into the yaw each frame.
		/// </summary>
		public bool MimicTargetFaceDirection;

		public Vector3 Position;
		public Vector3 Velocity;
		/// <summary>
		/// World holds rotation and translation only; scale is sent to the shader separately.
		/// </summary>
		public Matrix World;

		/// <summary>
		/// Alpha runs from AlphaStart to AlphaEnd as the elapsed life fraction raised to
		/// AlphaLerpPower goes from 0 to 1. The Scale fields work the same way.
		/// </summary>
		public float AlphaStart;
		public float AlphaEnd;
		public float AlphaLerpPower;
		public float Alpha;

		public float ScaleStart;
		public float ScaleEnd;
		public float ScaleLerpPower;
		public float Scale;

		/// <summary>
		/// Each angle advances every frame by a speed lerped linearly from the start to the end
		/// angular velocity over the model's life.
		/// </summary>
		public Vector3 CurrentRotation;
		public Vector3 AngularVelocitiesStart;
		public Vector3 AngularVelocitiesEnd;

		public float Lifetime;
		public float LifetimeRemaining;

		public Vector4 EmissiveTint;
		
		/// <summary>
		/// Tris, when not null, is where GetSurfaceRay picks its emission points. RoughVolume and
		/// RoughSurfaceArea are values at scale 1.
		/// </summary>
		public Tri[] Tris;
		public float RoughVolume;
		public float RoughSurfaceArea;

		/// <summary>
		/// Update sets this. Draw and DrawDepth skip the model when it is false, while DrawFresnel
		/// and DrawStroke do not check it.
		/// </summary>
		public bool ShouldDraw;

		public float TargetDeathLifeRemaining; //This is how long the model stays alive after their target dies

		/// <summary>
		/// Returns 0 once the lifetime has run out, leaving every other field as it was, and 1
		/// while the model is still alive.
		/// </summary>
		public byte Update(bool checkLive = true)
		{
			LifetimeRemaining -= ClientManager.ElapsedGameTimeSeconds;
			
			if(LifetimeRemaining <= 0)
			{
				return 0;
			}
			
			// Lifetime is kept at least MathUtil.Epsilon so the division below never divides by
			// zero.
			Lifetime = Lifetime > MathUtil.Epsilon ? Lifetime : MathUtil.Epsilon;
			
			// With a Lifetime of 2 and 0.5 remaining, the fraction is 0.75.
			float percentLifeElapsedCached = MathHelper.Clamp((Lifetime - LifetimeRemaining) / Lifetime, 0, 1);
			
			if (Target != null)
			{
				Position = Target.GetPosition();
				
				if(MimicTargetFaceDirection)
				{
					CurrentRotation.Y = Target.GetRotation();
				}
				
				// The target is only checked when checkLive is set. Callers passing false keep
				// following a target even if it reports itself dead.
				if (checkLive && Target.IsLive() == 0)
				{
					LifetimeRemaining = TargetDeathLifeRemaining;
					// Lifetime is rescaled so the elapsed fraction stays put while the remaining
					// life becomes TargetDeathLifeRemaining. With a fraction of 0.75 and 0.35
					// seconds, Lifetime becomes 1.4, and (1.4 - 0.35) / 1.4 is still 0.75. Alpha
					// and scale then finish their curves in 0.35 seconds. Epsilon keeps the
					// division finite when the fraction is 1.
					Lifetime = TargetDeathLifeRemaining / (1 - percentLifeElapsedCached + MathUtil.Epsilon);
					
					// Dropping the target makes later frames drift by Velocity instead.
					Target = null;
				}
			}
			else
			{
                Position += Velocity * ClientManager.TimeSmoothMultiplier;
			}
			
			// The rotation is built before this frame's spin is added, so World uses last frame's
			// angles. Translation goes into the fourth row.
			Matrix.CreateFromYawPitchRoll(CurrentRotation.Y, CurrentRotation.X, CurrentRotation.Z, out World);
			World.M41 = Position.X;
			World.M42 = Position.Y;
			World.M43 = Position.Z;
			
			// A power above 1 holds the value near ScaleStart longer. With a fraction of 0.5 and a
			// power of 2, the lerp amount is 0.25.
			Scale = MathHelper.Lerp(ScaleStart, ScaleEnd, (float)Math.Pow(percentLifeElapsedCached, ScaleLerpPower));

			Alpha = MathHelper.Lerp(AlphaStart, AlphaEnd, (float)Math.Pow(percentLifeElapsedCached, AlphaLerpPower));
			
			CurrentRotation.X += MathHelper.Lerp(AngularVelocitiesStart.X, AngularVelocitiesEnd.X, percentLifeElapsedCached) * ClientManager.TimeSmoothMultiplier;
			CurrentRotation.Y += MathHelper.Lerp(AngularVelocitiesStart.Y, AngularVelocitiesEnd.Y, percentLifeElapsedCached) * ClientManager.TimeSmoothMultiplier;
			CurrentRotation.Z += MathHelper.Lerp(AngularVelocitiesStart.Z, AngularVelocitiesEnd.Z, percentLifeElapsedCached) * ClientManager.TimeSmoothMultiplier;

			// The model's bounding sphere uses Scale as its radius. Anything not fully outside the
			// active camera's frustum is drawn.
			ShouldDraw = CameraManager.ActiveCamera.Frustum.Contains(new BoundingSphere(Position, Scale)) != ContainmentType.Disjoint;

			return 1;
		}

		public void Draw()
		{
			if(!ShouldDraw)
            {
				return;
			}

			// With no colour texture, the model is drawn emissive-only with no culling. Otherwise
			// it is lit by the active star using back-face culling.
			if (Color != null)
			{
				ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
				
				EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["SinglePassLightingWithScaleAndEmissiveTint"];
				EffectManager.GameModel.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
				EffectManager.GameModel.Parameters["ColorMap"].SetValue(Color);
				EffectManager.GameModel.Parameters["LightDirection"].SetValue(SatelliteManager.ActiveStar.EntityLightDirection);
				EffectManager.GameModel.Parameters["LightColor"].SetValue(SatelliteManager.ActiveStar.EntityLightColor);
				EffectManager.GameModel.Parameters["AmbientColor"].SetValue(SatelliteManager.ActiveStar.EntityAmbientLight);
				EffectManager.GameModel.Parameters["SpecularPower"].SetValue(SpecularPower);
				EffectManager.GameModel.Parameters["SpecularColor"].SetValue(SpecularColor);
			}
			else
            {				
				ClientManager.Device.RasterizerState = RasterizerState.CullNone;
				
				EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["EmissiveOnly"];
			}
			
			// These parameters are shared by both techniques. They are all set before the single
			// Apply, because parameters set after Apply would not take effect for these draws.
			EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
			EffectManager.GameModel.Parameters["EmissiveMap"].SetValue(Emissive);
			EffectManager.GameModel.Parameters["EmissiveTint"].SetValue(EmissiveTint);
			EffectManager.GameModel.Parameters["Alpha"].SetValue(Alpha);
			EffectManager.GameModel.Parameters["World"].SetValue(World);
			EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);
			
			EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();
			
			// Every part of every mesh is drawn with its own vertex and index buffers under the
			// one applied pass.
			for (int a = 0; a < Model.Meshes.Count; a++)
			{
				for (int b = 0; b < Model.Meshes[a].MeshParts.Count; b++)
				{
					ClientManager.Device.SetVertexBuffer(Model.Meshes[a].MeshParts[b].VertexBuffer);
					ClientManager.Device.Indices = Model.Meshes[a].MeshParts[b].IndexBuffer;
					ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[a].MeshParts[b].VertexOffset, 0, Model.Meshes[a].MeshParts[b].NumVertices, Model.Meshes[a].MeshParts[b].StartIndex, Model.Meshes[a].MeshParts[b].PrimitiveCount);
				}
			}
		}

		public void DrawDepth()
		{
			if(!ShouldDraw)
            {
				return;
			}
			
			EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["GodRayDepthScale"];
			EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
			EffectManager.GameModel.Parameters["Alpha"].SetValue(Alpha);
			EffectManager.GameModel.Parameters["World"].SetValue(World);
			EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);
			
			EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();
			
			for (int a = 0; a < Model.Meshes.Count; a++)
			{
				for (int b = 0; b < Model.Meshes[a].MeshParts.Count; b++)
				{
					ClientManager.Device.SetVertexBuffer(Model.Meshes[a].MeshParts[b].VertexBuffer);
					ClientManager.Device.Indices = Model.Meshes[a].MeshParts[b].IndexBuffer;
					ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[a].MeshParts[b].VertexOffset, 0, Model.Meshes[a].MeshParts[b].NumVertices, Model.Meshes[a].MeshParts[b].StartIndex, Model.Meshes[a].MeshParts[b].PrimitiveCount);
				}
			}
		}

		/// <summary>
		/// The fresnel exponent travels in the SpecularPower parameter. The rasterizer state is
		/// left as the caller set it.
		/// </summary>
		public void DrawFresnel(Vector4 tint, float fresnelPower)
		{
			EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["Outline"];
			EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
			EffectManager.GameModel.Parameters["EmissiveTint"].SetValue(tint);
			EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);
			EffectManager.GameModel.Parameters["SpecularPower"].SetValue(fresnelPower);
			EffectManager.GameModel.Parameters["World"].SetValue(World);
			
			EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();
			
			for (int a = 0; a < Model.Meshes.Count; a++)
			{
				for (int b = 0; b < Model.Meshes[a].MeshParts.Count; b++)
				{
					ClientManager.Device.SetVertexBuffer(Model.Meshes[a].MeshParts[b].VertexBuffer);
					ClientManager.Device.Indices = Model.Meshes[a].MeshParts[b].IndexBuffer;
					ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[a].MeshParts[b].VertexOffset, 0, Model.Meshes[a].MeshParts[b].NumVertices, Model.Meshes[a].MeshParts[b].StartIndex, Model.Meshes[a].MeshParts[b].PrimitiveCount);
				}
			}
		}

		public void DrawStroke(Vector4 tint, float width)
		{
			// This pass culls the opposite winding from Draw. Afterwards the state is set back to
			// CullCounterClockwise, whatever it was before the call.
			ClientManager.Device.RasterizerState = RasterizerState.CullClockwise;
			
			EffectManager.GameModel.CurrentTechnique = EffectManager.GameModel.Techniques["Stroke"];
			EffectManager.GameModel.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
			EffectManager.GameModel.Parameters["EmissiveTint"].SetValue(tint);
			// The stroke width travels in the SpecularPower parameter.
			EffectManager.GameModel.Parameters["SpecularPower"].SetValue(width);
			EffectManager.GameModel.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
			EffectManager.GameModel.Parameters["Scale"].SetValue(Scale);
			EffectManager.GameModel.Parameters["World"].SetValue(World);
			
			EffectManager.GameModel.CurrentTechnique.Passes[0].Apply();
			
			for (int a = 0; a < Model.Meshes.Count; a++)
			{
				for (int b = 0; b < Model.Meshes[a].MeshParts.Count; b++)
				{
					ClientManager.Device.SetVertexBuffer(Model.Meshes[a].MeshParts[b].VertexBuffer);
					ClientManager.Device.Indices = Model.Meshes[a].MeshParts[b].IndexBuffer;
					ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, Model.Meshes[a].MeshParts[b].VertexOffset, 0, Model.Meshes[a].MeshParts[b].NumVertices, Model.Meshes[a].MeshParts[b].StartIndex, Model.Meshes[a].MeshParts[b].PrimitiveCount);
				}
			}
			
			ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
		}

		#region IAnimated methods
		public int IsLive() //We cast a bool as an integer to maintain C-like boolean logic (0 = false, 1 = true)
		{
			// Any positive remaining fraction rounds up to 1. For example, 0.5 of a 2-second life
			// gives 0.25 + 0.9999999, which truncates to 1, while zero remaining gives 0.9999999,
			// which truncates to 0.
			return (int)(LifetimeRemaining / Lifetime + .9999999f);
		}

		public ushort GetUID()
		{
			return 0;
		}

		public float Visibility()
		{
			return 1f;
		}
		#endregion

		#region IMoveable methods
		/// <summary>
		/// While attached, the model reports its target's motion rather than its own Velocity.
		/// </summary>
		public Vector3 GetVelocity()
		{
			if(Target != null)
			{
				return Target.GetVelocity();
			}
			
			return Velocity;
		}

		public Vector2 GetVelocity2D()
		{
			if(Target != null)
			{
				return Target.GetVelocity2D();
			}
		
			return new Vector2(Velocity.X, Velocity.Z);
		}

		public void SetVelocity(Vector3 velocity)
		{
		}
		#endregion

		#region ILocation methods
		public float GetRadius()
		{
			return Scale;
		}

		public Ray GetSurfaceRay()
		{
			if(Tris == null)
            {
				// Without triangle data, the ray comes from a random point on the bounding sphere.
				return MathUtil.GetRandomRayOnSphere(new BoundingSphere(Position, Scale), ParticleCreator.Rand);
			}
			
			// A random triangle is chosen uniformly by index, not weighted by area, and placed
			// with World and Scale.
			return Tris[ParticleCreator.Rand.Next(Tris.Length)].GetRandomSurfaceEmissionData(ref World, Scale);
		}

		public float GetApproximateVolume()
		{
			// Volume grows with the cube of Scale and surface area with its square. At Scale 2
			// they are 8 and 4 times the rough values.
			return RoughVolume * Scale * Scale * Scale;
		}

		public float GetApproximateSurfaceArea()
		{
			return RoughSurfaceArea * Scale * Scale;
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
			if(Target != null)
			{
				return Target.GetFaceDirection();
			}
			
			return Vector2.UnitX;
		}

		public float GetRotation()
		{
			if(Target != null)
			{
				return Target.GetRotation();
			}
			
			return 0;
		} 
		#endregion
	}
}
