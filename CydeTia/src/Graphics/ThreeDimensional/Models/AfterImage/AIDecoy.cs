/*
 * Decoy that stands in for an IAnimated target. Almost every query is forwarded to Target, while
 * the decoy itself reports UID 0 and visibility 1 and ignores SetVelocity. Effectiveness is a
 * random roll fixed at construction, scaled down by the squared distance between the owning entity
 * and the target. Update returns true once the target is no longer live.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Interfaces;

namespace CydeTia.Graphics.ThreeDimensional.Models.AfterImage
{
	public class AIDecoy : IAnimated
	{
		/// <summary>
		/// Squared distance of 3000 units. The scaling factor falls linearly in squared distance:
		/// 0.75 at 1500, 0 at 3000, and negative beyond.
		/// </summary>
		public const float DistanceThreshold = 3000f * 3000f;
		private static readonly float DistanceThresholdReciprocal = 1f / AIDecoy.DistanceThreshold;

		public ushort OwnerUID;
		private float _Effectiveness;
		public float Effectiveness
		{
			get
			{
				// Reads the owner's position from ClientManager.EByID on every access, so the
				// value changes as the owner or target moves.
				Vector2 pos = ClientManager.EByID[OwnerUID].Position2D;
				Vector2 pos2 = Target.GetPosition2D();
				Vector2 dif = Vector2.Zero;
				dif.X = pos.X - pos2.X;
				dif.Y = pos.Y - pos2.Y;
				return _Effectiveness * (1f - (dif.X * dif.X + dif.Y * dif.Y) * AIDecoy.DistanceThresholdReciprocal);
			}
			set
			{
				_Effectiveness = value;
			}
		}
		public float Potency;
		public IAnimated Target;

		public AIDecoy(ushort ownerUID, float effectivenessPower, float potency, IAnimated target)
		{
			this.OwnerUID = ownerUID;
			// A random value in [0,1) raised to effectivenessPower; powers above 1 push rolls
			// lower, e.g. 0.5 with power 2 gives 0.25.
			this.Effectiveness = (float)Math.Pow(ClientManager.Rand.NextDouble(), effectivenessPower);
			this.Potency = potency;
			this.Target = target;
		}

		public bool Update()
		{
			// Returns true exactly when the target reports IsLive() == 0.
			if (Target.IsLive() == 0)
			{
				return true;
			}
			return false;
		}

		public int IsLive()
		{
			return Target.IsLive();
		}
		public ushort GetUID()
		{
			return 0;
		}
		public Ray GetSurfaceRay()
		{
			return Target.GetSurfaceRay();
		}
		public float Visibility()
		{
			return 1f;
		}
		public Vector3 GetVelocity()
		{
			return Target.GetVelocity();
		}
		public Vector2 GetVelocity2D()
		{
			return Target.GetVelocity2D();
		}
		public void SetVelocity(Vector3 velocity)
		{

		}
		public float GetRadius()
		{
			return Target.GetRadius();
		}
		public float GetApproximateVolume()
		{
			return Target.GetApproximateVolume();
		}
		public float GetApproximateSurfaceArea()
		{
			return Target.GetApproximateSurfaceArea();
		}
		public Vector3 GetPosition()
		{
			return Target.GetPosition();
		}
		public Vector2 GetPosition2D()
		{
			return Target.GetPosition2D();
		}
		public Vector2 GetFaceDirection()
		{
			return Target.GetFaceDirection();
		}
		public float GetRotation()
		{
			return Target.GetRotation();
		}
	}
}
