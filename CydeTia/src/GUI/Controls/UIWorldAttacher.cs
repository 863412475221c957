using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.GUI.Controls;
namespace CydeTia.GUI.Controls
{
    /// <summary>
    /// Attaches a UIControl to an animated the way GDKeyIndicators are.
    /// </summary>
    public class UIWorldAttacher
    {
        /// <summary>
        /// Size scalar relative to DisplayRectangle.
        /// </summary>
        public Vector2 RelativeSize;

        /// <summary>
        /// This is enemy/beacon (projectile?!) the ui control is attached to
        /// </summary>
        public IAnimated Target;

        /// <summary>
        /// These are the 2d camera pos/offset of whatever Target points to in order to calculate the RelativeSize based display rectangles
        /// </summary>
        private Vector4 TargetPosition;
        private Vector4 TargetOffset;

        /// <summary>
        /// Working rectangle (i.e. the rectangle we scale/shift our ui control by to match the size/position of the target it's attached to)
        /// </summary>
        public RectangleF DisplayRectangle;

        /// <summary>
        /// Whether or not to hide the control when it's not in the cameras frustrum
        /// </summary>
        public bool CheckFrustrum;
        public bool HideOnDeath;

        public UIWorldAttacher(Vector2 relativeSize, bool checkFrustrum = false, bool hideOnDeath = true)
        {
            RelativeSize = relativeSize;
            // Scaling Y by the aspect ratio makes a square RelativeSize come out square on screen,
            // since clip-space X and Y span different pixel lengths.
            RelativeSize.Y *= ClientManager.AspectRatio;
            CheckFrustrum = checkFrustrum;
            HideOnDeath = hideOnDeath;
        }

        public UIWorldAttacher(Vector2 relativeSize, IAnimated target, bool checkFrustrum = false, bool hideOnDeath = true)
            : this(relativeSize, checkFrustrum, hideOnDeath)
        {
            Target = target;
        }

        public void Update()
        {
            // A dead target is dropped for good once HideOnDeath is set, so the attacher stays
            // hidden even if the entity later reports live again.
            if (Target == null || (HideOnDeath && Target.IsLive() == 0))
            {
                Target = null;
                DisplayRectangle.Size.X = 0;
                DisplayRectangle.Size.Y = 0;
                return;
            }
            // Anything at or behind the camera plane is hidden first; projecting it would give a
            // negative W and a mirrored rectangle.
            if (Vector3.Dot(Target.GetPosition() - CameraManager.ActiveCamera.Position, CameraManager.ActiveCamera.Forward) <= 0f ||
                (CheckFrustrum && CameraManager.ActiveCamera.Frustum.Contains(new BoundingSphere(Target.GetPosition(), Target.GetRadius() * Math.Max(RelativeSize.X, RelativeSize.Y))) == ContainmentType.Disjoint))
            {
                DisplayRectangle.Size.X = 0;
                DisplayRectangle.Size.Y = 0;
                return;
            }
            Vector3 offset = Target.GetPosition();

            TargetPosition = new Vector4(offset, 1f);
            // After dividing by W, TargetPosition holds normalized device coordinates, roughly
            // -1..1 on each axis for on-screen points.
            Vector4.Transform(ref TargetPosition, ref CameraManager.ActiveCamera.ViewProjection, out TargetPosition);
            TargetPosition /= TargetPosition.W;

            // Offsetting along camera Right by radius/sqrt(2) gives a point whose projected
            // distance from the center measures the target's on-screen size.
            offset += Target.GetRadius() * MathUtil.OneOverRootTwo * CameraManager.ActiveCamera.Right;

            TargetOffset = new Vector4(offset, 1f);
            Vector4.Transform(ref TargetOffset, ref CameraManager.ActiveCamera.ViewProjection, out TargetOffset);
            TargetOffset /= TargetOffset.W;

            float fromx = TargetOffset.X - TargetPosition.X;
            float fromy = TargetOffset.Y - TargetPosition.Y;
            float len = (float)(Math.Sqrt((fromx * fromx) + (fromy * fromy)));
            // The rectangle is centered on the target; Y is added because its origin is the top
            // edge and device Y points up.
            DisplayRectangle.Position.X = TargetPosition.X - (len * RelativeSize.X);
            DisplayRectangle.Position.Y = TargetPosition.Y + (len * RelativeSize.Y);
            // For example, len 0.1 and RelativeSize (1, 1.78) give a 0.2 by 0.356 rectangle.
            len *= 2;
            DisplayRectangle.Size.X = len * RelativeSize.X;
            DisplayRectangle.Size.Y = len * RelativeSize.Y;
        }

        public float DistanceSquaredToTarget()
        {
            if (Target == null || Target.IsLive() == 0)
            {
                // The large sentinel sorts missing or dead targets behind every live one when
                // comparing distances.
                return 100000000.0f;
            }
            return (Target.GetPosition() - CameraManager.ActiveCamera.Position).LengthSquared();
        }
    }
}
