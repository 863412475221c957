/*
 * A top-down camera that sits above the ground plane and looks straight down the negative Y axis
 * from Position, Distance units up. Update chooses what to follow: the target of a given
 * CameraMoveData, or else the local ship. It also refreshes the time-smoothed stiffness values and
 * clamps DesiredDistance. Subclasses move Position and Distance, and EndUpdate then rebuilds View,
 * Projection, both frustums and Velocity from those fields. The camera is itself an IAnimated, so
 * it can act as the audio listener target, with a ground-plane position and a fixed downward
 * facing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Interfaces;
using CydeTia.Networking;
using CydeTia.Util;

namespace CydeTia.Graphics.Cameras
{
	public abstract class Camera : IAnimated
	{
		public const float FarPlane_DEF = 800000f;
		public const float NearPlane_DEF = 12f;

		public Matrix View;
		public Matrix Projection;
		public Matrix ViewProjection;
		public Matrix InverseViewProjection;
		public Vector3 Up;
		public Vector3 Forward;
		public Vector3 Right;
		public Vector3 Position;
		public Vector3 PositionOffset;
		/// <summary>
		/// EndUpdate measures Velocity from the difference between Position and LastPosition.
		/// </summary>
		public Vector3 LastPosition;
		public Vector3 Velocity;
		
		public BoundingFrustum Frustum;
		/// <summary>
		/// This is the same downward view pulled back by DollyOutFrustumDistance, so it covers more
		/// ground than Frustum.
		/// </summary>
		public BoundingFrustum FrustumWithDollyOut;
		
		#region Customization data

        /// <summary>
        /// Update clamps DesiredDistance into this range, and EndUpdate clamps Distance into it.
        /// </summary>
        public float MinDistance = 100;
        public float MaxDistance = 1000;
		public float DollyOutFrustumDistance = 1250;

		/// <summary>
		/// MoveTo and MoveToDefault reset both distances to this height.
		/// </summary>
		public float MidDistance;
		public float DesiredDistance;
		public float Distance;
		public float Stiffness;
		public float StiffnessTS; //Stiffness subject to TimeSmooth	
		public float NoTargetStiffness;
		public float NoTargetStiffnessTS;
		public float NearPlane;
		public float FarPlane;
		public float AspectRatio;
		public float InverseAspectRatio;
		public float FieldOfView;

		private IAnimated _Target;
		public IAnimated Target
		{
			get
			{
				return _Target;
			}
			set
			{
				// OnTargetChange runs only for a different value, and before _Target is replaced,
				// so an override still sees the old target; the base version zeroes Velocity.
				if(_Target != value)
				{
					OnTargetChange(value);
				}
				_Target = value;
			}
		}
		#endregion

		virtual public void Update(GameTime gameTime, CameraMoveData cameraMove)
		{
			StiffnessTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(Stiffness, ClientManager.TimeSmoothMultiplier);
			NoTargetStiffnessTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(NoTargetStiffness, ClientManager.TimeSmoothMultiplier);

			// With MinDistance 100 and MaxDistance 1000, a DesiredDistance of 1500 becomes 1000
			// and 50 becomes 100.
			DesiredDistance = Math.Max(Math.Min(DesiredDistance, MaxDistance), MinDistance);

			if(cameraMove != null)
            {
				// A scripted move makes the camera the listener only when it asks to, and returns
				// early so the local-ship fallback cannot replace its target.
				if(cameraMove.IsAudioTarget)
				{
					AudioManager.ListenerTarget = this;
				}
				
				Target = cameraMove.Target;

				return;
			}
			
			Target = ClientManager.LocalShip;
			AudioManager.ListenerTarget = Target;
		}

		protected void EndUpdate()
		{
			// Distance is clamped again here because subclasses may have eased it past the limits.
			Distance = Math.Max(Math.Min(Distance, MaxDistance), MinDistance);
		
			Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, NearPlane, FarPlane, out Projection);
			// The eye is at Position and looks at the point Distance straight below it.
			View = Matrix.CreateLookAt(Position, Position - new Vector3(0, Distance, 0), Up);
			
			// The eye is raised by DollyOutFrustumDistance. With the default 1250 and a Distance
			// of 500, it sits 1250 above Position and looks at a point 500 below Position.
			FrustumWithDollyOut.Matrix = Matrix.CreateLookAt(Position + new Vector3(0, DollyOutFrustumDistance, 0), Position - new Vector3(0, Distance + DollyOutFrustumDistance, 0), Up);
					
			Matrix.Multiply(ref View, ref Projection, out ViewProjection);
			Matrix.Invert(ref ViewProjection, out InverseViewProjection);
					
			FrustumWithDollyOut.Matrix = Matrix.Multiply(FrustumWithDollyOut.Matrix, Projection);
			Frustum.Matrix = ViewProjection;

			// If the camera moved 6 units in X with a TimeSmoothReciprocal of 0.5, Velocity X
			// becomes 3. Resetting LastPosition makes the next call measure only the next step.
			Velocity = (Position - LastPosition) * ClientManager.TimeSmoothReciprocal;
			LastPosition = Position;
		}

		virtual protected void CameraMovePositionUpdate(CameraMoveData moveData)
        {
			float easeStiffness = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(moveData.EaseSpeed, ClientManager.TimeSmoothMultiplier);
			float zoomStiffness = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(moveData.ZoomSpeed, ClientManager.TimeSmoothMultiplier);
		
			Vector3 moveDataTargetPosition = moveData.Target.GetPosition();

			MathUtil.Ease(ref Position.X, moveDataTargetPosition.X, easeStiffness);
			MathUtil.Ease(ref Position.Z, moveDataTargetPosition.Z, easeStiffness);
			
			MathUtil.Ease(ref Distance, moveData.DesiredDistance, zoomStiffness);
			// Y is set directly rather than eased, so the camera stays exactly Distance above the
			// target's height while X and Z catch up.
			Position.Y = moveDataTargetPosition.Y + Distance;
		}

		#region IAnimated methods
		public int IsLive() //We cast a bool as an integer to maintain C-like boolean logic (0 = false, 1 = true)
		{
			return 1;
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
		public Vector3 GetVelocity()
		{
			// Returns the velocity stored by the last EndUpdate, so it stays valid until the next
			// EndUpdate.
			return Velocity;
		}

		public Vector2 GetVelocity2D()
		{
			return new Vector2(Velocity.X, Velocity.Z);
		}

		public void SetVelocity(Vector3 velocity)
		{
		}
		#endregion
		
		#region ILocation methods
		public float GetRadius()
		{
			return 1;
		}

		public Ray GetSurfaceRay()
		{
			// The ray starts MinDistance below the camera and points down.
			return new Ray(Position - new Vector3(0, MinDistance, 0), Vector3.Down);
		}

		public float GetApproximateVolume()
		{
			return 1;
		}

		public float GetApproximateSurfaceArea()
		{
			return 1;
		}

		virtual public Vector3 GetPosition()
		{
			// The height is dropped, so the position is reported on the ground plane with Y at
			// zero.
			return new Vector3(Position.X, 0, Position.Z);
		}

		virtual public Vector2 GetPosition2D()
		{
			return new Vector2(Position.X, Position.Z);
		}

		public Vector2 GetFaceDirection()
		{
			return new Vector2(0, -1);
		}

		public float GetRotation()
		{
			return -MathHelper.PiOver2;
		} 
		#endregion

		#region Utility methods

		/// <summary>
		/// Assigning Target may call OnTargetChange. The closing EndUpdate rebuilds the matrices at
		/// once and recomputes Velocity from the copied Position and LastPosition.
		/// </summary>
		virtual public void TakePlaceOf(Camera camera)
		{
			Position = camera.Position;
			Target = camera.Target;
			
			LastPosition = camera.LastPosition;
			Velocity = camera.Velocity;
			
			PositionOffset = camera.PositionOffset;

			Distance = camera.Distance;
			DesiredDistance = camera.DesiredDistance;
			
			EndUpdate();
		}

		virtual public void MoveTo(Vector2 pos)
        {
			Position.X = pos.X;
            // The 2D Y coordinate maps to world Z, and world Y is left unchanged.
            Position.Z = pos.Y;
			
            DesiredDistance = MidDistance;
            Distance = MidDistance;
			
            Stop();
		}

		virtual public void MoveTo(Entity entity)
		{
			if(entity == null)
			{
				return;
			}
			
			MoveTo(entity.SimulationState.Position2D());
		}

		/// <summary>
		/// Unlike MoveTo, this also sets the height and does not call Stop.
		/// </summary>
		public void MoveToDefault()
        {
            Position.X = 0;
            Position.Y = MidDistance;
            Position.Z = 0;
			
            DesiredDistance = MidDistance;
            Distance = MidDistance;
        }

		virtual public void LocalShipChangedLogic(Entity newLocalShip)
		{			
		}

		virtual public void Stop()
		{
			Velocity = Vector3.Zero;
		}

		public float GetVelocityComponentToTarget(Vector3 pos, Vector3 velocity)
		{
			// The relative velocity (this camera's minus the given one) is projected onto the unit
			// direction from the camera's ground position to pos. A positive result means the
			// camera is closing on pos.
			return Vector3.Dot(Velocity - velocity, SVector3.Normalize(pos - GetPosition()));
		}
		
		#endregion

		virtual protected void OnTargetChange(IAnimated target)
        {
            Stop();
        }
	}
}
