/*
 * Moves and updates a textured 2D segment between two points, packed into a VertexLine for
 * instanced drawing. Initialize copies every setting from the static LineBatch fields, so those
 * fields must be set before each call. ValidCheck is the per-frame update: it follows the optional
 * targets, detects death, fades the width and rewrites the vertex, and it returns false when the
 * line should be removed. NonDrawnValidityCheck runs only the liveness tests, and
 * TransferVertexData copies the vertex into a shared array.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Vertices;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.LineSystem.Lines {
	public class Line : IAnimated, IMoveable, ILocation, IVertexTransfer<VertexLine>, IValidCheck {
		/// <summary>
		/// Vertex data packaged for direct transfer to the GPU
		/// </summary>
		public VertexLine Vertex;
		/// <summary>
		/// Base position
		/// </summary>
		public Vector2 BasePos;
		/// <summary>
		/// When this is set, ValidCheck moves BasePos to the target each frame, and the target's
		/// death ends the line.
		/// </summary>
		public IAnimated BaseTarget;
		/// <summary>
		/// End position
		/// </summary>
		public Vector2 EndPos;
		public IAnimated EndTarget;
		/// <summary>
		/// Creation time of the instance
		/// </summary>
		public float CreationTime;
		/// <summary>
		/// How long this instance lasts
		/// </summary>
		public float Duration;
		/// <summary>
		/// The reciprocal of FadeTimeLeft, replacing division with multiplication each frame (floating point division is slower)
		/// </summary>
		public float FadeTimeReciprocal;
		/// <summary>
		/// How long the Line should be faded for before dying
		/// </summary>
		public float FadeTimeLeft;
		/// <summary>
		/// How long the line should get before it dies, or 0 if it should be infinite
		/// </summary>
		public float BreakLength;
		/// <summary>
		/// How wide the line should be
		/// </summary>
		public float Width;
		/// <summary>
		/// How fast the texture coordinates should shift
		/// </summary>
		public float UShiftSpeed;
		/// <summary>
		/// This scales texture repeats per length-to-width ratio: a length of 100, a width of 5 and
		/// a value of 1 give 100 / 10 * 1 = 10 repeats.
		/// </summary>
		public float TextureSampleAmount;
		/// <summary>
		/// Binary if the Line instance is live
		/// 1 being alive, 0 being idle
		/// </summary>
		public int Live;

		public Line() {
			
		}

		public static void Initialize(Line line) {
			line.Live = 1;
			line.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
			line.BasePos = LineBatch.BasePosition;
			line.EndPos = LineBatch.EndPosition;
			line.BaseTarget = LineBatch.BaseTarget;
			line.EndTarget = LineBatch.EndTarget;
			Vector2 direction = new Vector2();
			direction.X = line.EndPos.X - line.BasePos.X;
			direction.Y = line.EndPos.Y - line.BasePos.Y;
			// Epsilon keeps the division below finite when both ends coincide, and in that case
			// the direction becomes (0,0).
			line.Vertex.Length = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y) + MathUtil.Epsilon;
			line.Vertex.Direction.X = direction.X / line.Vertex.Length;
			line.Vertex.Direction.Y = direction.Y / line.Vertex.Length;
			line.BreakLength = LineBatch.BreakLength;
			line.Vertex.Width = LineBatch.Width;
			line.Width = LineBatch.Width;
			line.Vertex.TexCoordLocation = LineBatch.TexCoordLocation;
			line.Vertex.TexCoordSize = LineBatch.TexCoordSize;
			line.TextureSampleAmount = LineBatch.TextureSampleAmount;
			line.Duration = LineBatch.Duration;
			// Clamping to Epsilon keeps the reciprocal finite, so a fade time of zero removes the
			// line on its first dead frame.
			line.FadeTimeLeft = Math.Max(LineBatch.FadeTime, MathUtil.Epsilon);
			line.FadeTimeReciprocal = 1.0f/line.FadeTimeLeft;
			// A ShiftSpeed of 2 with a sample amount of 0.5 gives a shift of -1 texture unit per
			// second.
			line.UShiftSpeed = -LineBatch.ShiftSpeed * Math.Max(MathUtil.Epsilon, LineBatch.TextureSampleAmount);
			line.Vertex.Tint = LineBatch.Tint;
		}
		/// <summary>
		/// Update sub-method
		/// </summary>
		/// <returns>true if alive</returns>
		public bool ValidCheck() {
			float totTime = ClientManager.TotalElapsedGameTimeSeconds;
			// The fade stays at full (1) while the line is live.
			float currFade = 1;
			if (BaseTarget != null) {
				BasePos = BaseTarget.GetPosition2D();
				if (BaseTarget.IsLive() == 0)
					Live = 0;
			}
			if (EndTarget != null) {
				EndPos = EndTarget.GetPosition2D();
				if (EndTarget.IsLive() == 0)
					Live = 0;
			}
			if (totTime - CreationTime >= Duration)
				Live = 0;
			// Dead lines shrink instead of vanishing: with a FadeTime of 0.5, after 0.25 s the
			// fade is 0.25 * 2 = 0.5, so the width halves.
			if (Live == 0) {
				FadeTimeLeft -= ClientManager.ElapsedGameTimeSeconds;
				currFade = FadeTimeLeft * FadeTimeReciprocal;
				if (currFade <= 0)
					return false;
			}

			Vector2 direction = new Vector2();
			direction.X = EndPos.X - BasePos.X;
			direction.Y = EndPos.Y - BasePos.Y;
			float length = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y) + MathUtil.Epsilon;
			Vertex.Direction.X = direction.X / length;
			Vertex.Direction.Y = direction.Y / length;
			Vertex.Length = length;
			Vertex.Position.X = BasePos.X;
			// The 2D Y coordinate maps to world Z, and the vertex Y is left as it is.
			Vertex.Position.Z = BasePos.Y;
			Vertex.TexCoordLocation.X += UShiftSpeed * ClientManager.ElapsedGameTimeSeconds;
			// Adding Width to itself gives the full width, and Epsilon guards against a width of
			// zero.
			Vertex.TexCoordSize.X = length / Math.Max(MathUtil.Epsilon, Width + Width) * TextureSampleAmount;
			Vertex.Width = Width * currFade;
			if (BreakLength != 0.0f) {
				if (length >= BreakLength)
					return false;
				// The width tapers linearly: with a BreakLength of 200 and a length of 150, the
				// width is multiplied by 0.25, and at 200 or more the line is removed.
				Vertex.Width *= (1.0f - length / BreakLength);
			}
			return true;
		}

		public static bool ValidityCheck(Line instance) {
			return instance.ValidCheck();
		}

		/// <summary>
		/// This checks liveness without updating the vertex or fading, so a dying line returns
		/// false at once.
		/// </summary>
		public static bool NonDrawnValidityCheck(Line instance) {
			if (instance.BaseTarget != null) {
				if (instance.BaseTarget.IsLive() == 0) {
					instance.Live = 0;
					return false;
				}
			}
			if (instance.EndTarget != null) {
				if (instance.EndTarget.IsLive() == 0) {
					instance.Live = 0;
					return false;
				}
			}
			if (ClientManager.TotalElapsedGameTimeSeconds - instance.CreationTime >= instance.Duration) {
				instance.Live = 0;
				return false;
			}
			return true;
		}

		public void TransferVertexData(VertexLine[] instanceData, ref int index) {
			// When the array is full the vertex is dropped silently; otherwise index advances so
			// the caller can keep filling.
			if (index == instanceData.Length) return;
			instanceData[index] = Vertex;
			index++;
		}

		/// <summary>
		/// Dropping the target references stops a pooled line from holding or following old
		/// objects, and it resets the vertex height.
		/// </summary>
		public static void Clean(Line line) {
			line.BaseTarget = null;
			line.EndTarget = null;
			line.Vertex.Position.Y = 0;
		}

		/// <summary>
		/// Setting Live to 0 makes the next ValidCheck begin the fade instead of removing the line
		/// at once.
		/// </summary>
		public Line Deactivate() {
			Live = 0;
			return null;
		}

		public int IsLive() {
			return Live;
		}

		public ushort GetUID() {
			return 0;
		}

		public float Visibility() {
			return 1.0f;
		}

		public Vector3 GetVelocity() {
			if (BaseTarget != null)
				return BaseTarget.GetVelocity();
			return Vector3.Zero;
		}

		public Vector2 GetVelocity2D() {
			if (BaseTarget != null)
				return BaseTarget.GetVelocity2D();
			return Vector2.Zero;
		}

		public void SetVelocity(Vector3 velocity) {			
		}

		public float GetRadius() {
			return Vertex.Length;
		}

		public Ray GetSurfaceRay() {
			// This picks a random point on the line's rectangle using the shared particle
			// generator and casts a ray straight up from it.
			return new Ray(MathUtil.GetRandomPositionOnRect(Vertex.Position, Vertex.Direction, Vertex.Length, Vertex.Width, ParticleCreator.Rand), Vector3.Up);
		}

		public float GetApproximateVolume() {
			return Width;
		}

		public float GetApproximateSurfaceArea() {
			return Vertex.Length * Vertex.Width * 2;
		}

		public Vector3 GetPosition() {
			return Vertex.Position;
		}

		public Vector2 GetPosition2D() {
			return BasePos;
		}

		public Vector2 GetFaceDirection() {
			return Vertex.Direction;
		}

		public float GetRotation() {
			// Y is negated before Atan2, so the returned angle is measured with the 2D Y axis
			// flipped.
			return (float)Math.Atan2(-Vertex.Direction.Y, Vertex.Direction.X);
		}
	}
}
