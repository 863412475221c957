/*
 * Moves a point through 3D space under constant acceleration until its lifetime runs out. It
 * exposes that state through the animation, movement and location interfaces, mapping world X and
 * Z onto 2D X and Y.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Sprite3D
{
	public class IANode : IAnimated, IMoveable, ILocation
	{
		public int Live;
		public Vector3 Position, Velocity, Acceleration;
		public Vector2 FaceDirection;
		public float Radius, Lifetime, LifetimeRemaining;

		public IANode ()
		{
		}
		public bool Update (float timeSmooth, float elapsedTime)
		{
			// Lifetime counts down by elapsedTime, while motion uses timeSmooth; on expiry the
			// node is marked dead, left unmoved, and true is returned.
			LifetimeRemaining -= elapsedTime;
			if (LifetimeRemaining <= 0)
			{
				Live = 0;
				return true;
			}
			// Velocity is updated first, so the position step uses the new velocity.
			Velocity.X += Acceleration.X * timeSmooth;
			Velocity.Y += Acceleration.Y * timeSmooth;
			Velocity.Z += Acceleration.Z * timeSmooth;
			Position.X += Velocity.X * timeSmooth;
			Position.Y += Velocity.Y * timeSmooth;
			Position.Z += Velocity.Z * timeSmooth;
			float norm = Velocity.X * Velocity.X + Velocity.Z * Velocity.Z;
			// Epsilon keeps the divide finite; with no horizontal velocity, FaceDirection becomes
			// (0, 0).
			norm = (float)System.Math.Sqrt (norm) + MathUtil.Epsilon;
			FaceDirection.X = Velocity.X / norm;
			FaceDirection.Y = Velocity.Z / norm;
			return false;
		}
		public int IsLive ()
		{
			return Live;
		}
		public ushort GetUID ()
		{
			// Every node reports the same id, 0.
			return 0;
		}
		public Ray GetSurfaceRay ()
		{
			return new Ray (Position, Vector3.Up);
		}
		public float Visibility ()
		{
			return 1f;
		}
		public Vector3 GetVelocity ()
		{
			return Velocity;
		}
		public Vector2 GetVelocity2D ()
		{
			return new Vector2(Velocity.X, Velocity.Z);
		}
		public void SetVelocity (Vector3 velocity)
		{
			Velocity = velocity;
		}
		public float GetRadius ()
		{
			return Radius;
		}
		public float GetApproximateVolume ()
		{
			return MathUtil.SphereVolume (Radius);
		}
		public float GetApproximateSurfaceArea ()
		{
			return MathUtil.SphereSurfaceArea (Radius);
		}
		public Vector3 GetPosition ()
		{
			return Position;
		}
		public Vector2 GetPosition2D ()
		{
			return new Vector2 (Position.X, Position.Z);
		}
		public Vector2 GetFaceDirection ()
		{
			return FaceDirection;
		}
		public float GetRotation ()
		{
			return (float)System.Math.Atan2 (-FaceDirection.Y, FaceDirection.X);
		}
		public static void Clean (IANode instance)
		{
			// Only marks the node dead; position and the other fields are left as they are.
			instance.Live = 0;
		}
		public void SetPosition (Vector2 pos)
		{
			Position.X = pos.X;
			Position.Z = pos.Y;
		}
	}
}
