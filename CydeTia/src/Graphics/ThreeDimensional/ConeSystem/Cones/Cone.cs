/*
 * Holds one cone's placement, shape and timing; Update reports whether the cone is still alive,
 * and ShouldDraw culls it against the active camera.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Graphics.Cameras;

namespace CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones
{
	public class Cone
	{
		public Vector3 Position;
		public Vector2 Direction;
		public float Length;
		public float ConeAngle;
		public float EndConeAngle;
		public float EdgeFadePower;
		public Data.ConeData ConeData;
		public float Lifetime;
		public float TimeToDeactivate;
		public float ActivationTime;
		public float CreationTime;
		public Vector4 ColorMultiplier;

		public Cone() { }

		public Cone(float timeToDeactivate, Data.ConeData coneData, Vector4 colorMultiplier)
		{
			this.TimeToDeactivate = timeToDeactivate;
			this.ConeData = coneData;
			this.ActivationTime = ClientManager.TotalElapsedGameTimeSeconds;
			this.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
			this.ColorMultiplier = colorMultiplier;
		}

		public Cone(float timeToDeactivate, Data.ConeData coneData) : this(timeToDeactivate, coneData, Vector4.One) { }

		/// <summary>
		/// Returns 1 while alive and 0 once Lifetime + TimeToDeactivate seconds have passed since
		/// ActivationTime; within Lifetime, CreationTime follows the clock, then freezes. E.g. with
		/// Lifetime 2 and TimeToDeactivate 0.5, CreationTime tracks time at 1 s, stays put at 2.3
		/// s, and from 2.5 s the result is 0. The constructors leave Lifetime at 0 unless it is
		/// set.
		/// </summary>
		public int Update()
		{
			if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime <= Lifetime)
				CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
			else
			{
				if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime >= Lifetime + TimeToDeactivate)
					return 0;
			}

			return 1;
		}

		public bool ShouldDraw()
		{
			// Tests a bounding sphere of radius Length centred on Position; anything not fully
			// outside the frustum is drawn.
			return !(CameraManager.ActiveCamera.Frustum.Contains(new BoundingSphere(this.Position, this.Length)) == ContainmentType.Disjoint);
		}
	}
}
