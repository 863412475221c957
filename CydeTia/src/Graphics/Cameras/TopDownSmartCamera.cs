/*
 * Places a top-down camera above the followed entity, easing its height (Distance) and its
 * ground-plane aim point once per Update. Update chooses a zoom and aim mode. A scripted
 * CameraMoveData sets the distance and speed; a locked reticle target dollies the camera out until
 * that target's predicted bounds fit the frustum; otherwise the camera dollies back to the rest
 * distance and leads ahead of the ship. The aim point eases in two stages: DesiredTargetPosition
 * to TargetPosition to Position. TakePlaceOf, MoveTo, LocalShipChangedLogic and Stop reseed that
 * shared eased state so it doesn't drift from stale values.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Managers;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using System;
using CydeTia.Gameplay;
using CydeTia.GUI;

namespace CydeTia.Graphics.Cameras
{
	public class TopDownSmartCamera : Camera
	{
		/// <summary>
		/// Base lead ahead along the facing direction when nothing is locked; Update shrinks it as
		/// Distance approaches MaxDistance.
		/// </summary>
		public float LeadDistance;

		/// <summary>
		/// Dolly rate that YVelocity eases toward; YVelocity times ts is added to DesiredDistance
		/// each frame, so positive values raise the camera.
		/// </summary>
		private float DesiredYVelocity;
		private float YVelocity;

		private const float NoTargetVelocityLeadMultiplier = 70f;
		private const float NoTargetVelocityEaseStiffness = 0.4f;

		public float DollyOutVelocity;
		public float DollyInVelocity;

		public float ToTargetDistanceRatio;

		public int NumFramesPredicted;

		public float ZoomSpeed;

		private static float TargetVelocityLeadMultiplier = 56f;

		private const float TargetPositionEase = 0.0725f;

		/// <summary>
		/// Eased, magnitude-compressed ground-plane velocity of the followed entity; X holds world
		/// X and Y holds world Z.
		/// </summary>
		public Vector2 TargetVelocity;

		/// <summary>
		/// Ground-plane aim points (X is world X, Y is world Z); DesiredTargetPosition eases into
		/// TargetPosition, which Position then eases toward.
		/// </summary>
		public Vector2 DesiredTargetPosition;
		public Vector2 TargetPosition;

		public float RestDistance;

		public TopDownSmartCamera()
		{
			InitDefaults();
		}

		private void InitDefaults()
		{
			Stiffness = 0.03275f;
			ZoomSpeed = 0.0525f;
			NoTargetStiffness = 0.0475f;
			FieldOfView = MathHelper.ToRadians(45f);
			AspectRatio = ClientManager.AspectRatio;
			NearPlane = 12f;
			FarPlane = FarPlane_DEF;

			View = new Matrix();
			Projection = new Matrix();
			ViewProjection = new Matrix();

			// Forward points down -Y and Up points to world -Z, so Position.Y is the camera's
			// height above the ground plane.
			Up = Vector3.Forward;
			Forward = new Vector3(0, -1, 0);
			Right = new Vector3(1, 0, 0);

			LeadDistance = 175f;

			MaxDistance = 1800f;
			MinDistance = 100f;
			MidDistance = 950f;
			DesiredDistance = MidDistance;
			Distance = MidDistance;

			DollyOutVelocity = 10.425f;
			DollyInVelocity = -4.375f;

			ToTargetDistanceRatio = 0.25f;

			NumFramesPredicted = 45;

			Frustum = new BoundingFrustum(Matrix.Identity);
			FrustumWithDollyOut = new BoundingFrustum(Matrix.Identity);
		}

		public override void Update(GameTime gameTime, CameraMoveData cameraMove)
		{
			// Read every frame, before the base update, so an options change applies at once.
			MaxDistance = OptionsManager.Numbers["Video"]["Camera Max Distance"];

			base.Update(gameTime, cameraMove);

			if (Target == null)
			{
				return;
			}

			RestDistance = OptionsManager.Numbers["Video"]["Camera Rest Distance"];

			// Without a scripted move, the time step blends 75% TimeSmoothMultiplier with 25% TS.
			var ts = cameraMove == null ? MathHelper.Lerp(ClientManager.TimeSmoothMultiplier, ClientManager.TS, 0.25f) : ClientManager.TimeSmoothMultiplier;

			// An effectively paused game forces ts to 0, which freezes the dolly and every ease
			// that takes ts.
			if ((float) ClientManager.GameTimeMultiplier < 0.00002f)
			{
				ts = 0;
			}

			var targetFinalPosition = Target.GetPosition() + PositionOffset;

			var targetVelocity = Target.GetVelocity();
			// Epsilon keeps the division finite for a still target; the next two lines keep the
			// direction but shrink the speed to speed^0.825, so 10 becomes about 6.7.
			var targetVelocityLength = targetVelocity.Length() + MathUtil.Epsilon;

			targetVelocity /= targetVelocityLength;
			targetVelocity *= (float) Math.Pow(targetVelocityLength, 0.825f);

			var targetFaceDirection = Target.GetFaceDirection();
			var targetPositionOffsetX = 0f;
			var targetPositionOffsetZ = 0f;

			var zoomSpeed = ZoomSpeed;
			var stiffnessTs = NoTargetStiffnessTS;

			var velocityEase = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(NoTargetVelocityEaseStiffness, ts);
			MathUtil.Ease(ref TargetVelocity.X, targetVelocity.X, velocityEase);
			// The world Z velocity goes into TargetVelocity.Y, matching the ground-plane layout of
			// the 2D fields.
			MathUtil.Ease(ref TargetVelocity.Y, targetVelocity.Z, velocityEase);

			if (cameraMove != null)
			{
				DesiredDistance = cameraMove.DesiredDistance;
				zoomSpeed = cameraMove.ZoomSpeed;
			}
			else if (UIManager.TargetReticle.TargetUID != 0)
			{
				var target = ClientManager.EByID[UIManager.TargetReticle.TargetUID];

				stiffnessTs = StiffnessTS;

				// The aim sits 25% of the way from the ship to the locked target, plus a velocity
				// lead. Targets 400 units apart give a 100-unit shift before the lead.
				DesiredTargetPosition.X = targetFinalPosition.X + (target.DisplayState.Position.X - targetFinalPosition.X) * ToTargetDistanceRatio + TargetVelocity.X * TargetVelocityLeadMultiplier;
				DesiredTargetPosition.Y = targetFinalPosition.Z + (target.DisplayState.Position.Z - targetFinalPosition.Z) * ToTargetDistanceRatio + TargetVelocity.Y * TargetVelocityLeadMultiplier;

				var boundingSphere = target.BoundingSphere;

				// The target's sphere is moved by its velocity relative to the ship over 45
				// frames, so the camera zooms for where the target will be.
				boundingSphere.Center.X += (target.DisplayState.Velocity.X - targetVelocity.X - targetPositionOffsetX) * NumFramesPredicted;
				boundingSphere.Center.Z += (target.DisplayState.Velocity.Z - targetVelocity.Z - targetPositionOffsetZ) * NumFramesPredicted;

				var direction = boundingSphere.Center - Position;
				direction.Normalize();

				if (Frustum.Contains(boundingSphere) != ContainmentType.Contains)
				{
					// The camera looks down, so direction.Y is near -1 for a sphere right below;
					// the even power gives about 1, and the outward speed drops toward 0. With
					// dirY = -0.9 the power is about 0.43, so the speed is 57% of
					// DollyOutVelocity.
					var speedMultiplier = 1f - MathHelper.Clamp((float) Math.Pow(direction.Y, 8), 0f, 1f);
					DesiredYVelocity = DollyOutVelocity * speedMultiplier;
				}
				else
				{
					if (DesiredDistance > RestDistance)
					{
						// Dolly-in speed is strongest when the target lies straight below. At dirY
						// = -0.9 it is about 0.28 of DollyInVelocity.
						var speedMultiplier = MathHelper.Clamp((float) Math.Pow(direction.Y, 12), 0f, 1f);
						DesiredYVelocity = DollyInVelocity * speedMultiplier;
					}
					else
					{
						DesiredYVelocity = 0f;
						YVelocity = 0f;
						// Once at or below the rest distance, dolly motion stops and the distance
						// snaps to RestDistance.
						DesiredDistance = RestDistance;
					}
				}
			}
			else
			{
				if (DesiredDistance > RestDistance)
				{
					DesiredYVelocity = DollyInVelocity;
				}
				else
				{
					DesiredYVelocity = 0f;
					YVelocity = 0f;
					DesiredDistance = RestDistance;
				}
			}

			MathUtil.Ease(ref YVelocity, DesiredYVelocity, StiffnessTS);

			// DesiredDistance moves by the eased dolly rate, and Distance then eases toward it, so
			// zoom changes have two layers of smoothing.
			DesiredDistance += YVelocity * ts;

			MathUtil.Ease(ref Distance, DesiredDistance, zoomSpeed, ts);

			if (cameraMove != null)
			{
				stiffnessTs = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(cameraMove.EaseSpeed, ts);

				DesiredTargetPosition.X = targetFinalPosition.X;
				DesiredTargetPosition.Y = targetFinalPosition.Z;
			}
			else if (UIManager.TargetReticle.TargetUID == 0)
			{
				// Lead shrinks with height. At Distance 950 of 1800 the lead is 175 × 0.472 ≈ 83
				// and f = 70. At 475 it is about 64, and f ≈ 49.5.
				var targetDollyedPosition = Distance / MaxDistance;

				var factor = Distance / MidDistance;

				var leadDistance = LeadDistance * (1f - targetDollyedPosition) * Math.Min(1f, factor);

				var f = (float) Math.Pow(factor, 0.5) * NoTargetVelocityLeadMultiplier;

				DesiredTargetPosition.X = targetFinalPosition.X + leadDistance * targetFaceDirection.X + f * TargetVelocity.X;
				DesiredTargetPosition.Y = targetFinalPosition.Z + leadDistance * targetFaceDirection.Y + f * TargetVelocity.Y;
			}

			var targetPositionEase = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(TargetPositionEase, ts);

			MathUtil.Ease(ref TargetPosition.X, DesiredTargetPosition.X, targetPositionEase);
			MathUtil.Ease(ref TargetPosition.Y, DesiredTargetPosition.Y, targetPositionEase);

			MathUtil.Ease(ref Position.X, TargetPosition.X, stiffnessTs);
			MathUtil.Ease(ref Position.Z, TargetPosition.Y, stiffnessTs);
			// Height is not eased again here because Distance is already eased.
			Position.Y = Distance;

			EndUpdate();
		}

		/// <summary>
		/// Aim state is synced to the inherited position so the two-stage ease does not pull the
		/// camera back toward an old aim point.
		/// </summary>
		public override void TakePlaceOf(Camera camera)
		{
			base.TakePlaceOf(camera);
			TargetPosition.X = Position.X;
			TargetPosition.Y = Position.Z;
			DesiredTargetPosition = TargetPosition;
		}

		public override void MoveTo(Entity entity)
		{
			base.MoveTo(entity);
			TargetPosition.X = Position.X;
			TargetPosition.Y = Position.Z;
			DesiredTargetPosition = TargetPosition;
		}

		public override void LocalShipChangedLogic(Entity newLocalShip)
		{
			base.LocalShipChangedLogic(newLocalShip);
			// Seeds the lead velocity from the new ship, so it does not ease from the previous
			// ship's motion.
			TargetVelocity = newLocalShip.Velocity2D;
		}

		public override void Stop()
		{
			base.Stop();
			// Clears the dolly and lead velocities so a restart doesn't continue earlier motion.
			YVelocity = 0f;
			DesiredYVelocity = 0f;
			TargetVelocity = Vector2.Zero;
		}
	}
}
