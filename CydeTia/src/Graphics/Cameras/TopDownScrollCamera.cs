/*
 * Top-down follow camera that looks straight down, hovers at an eased height over its target, and
 * leads ahead in the direction the target faces. The constructor sets fixed axes, lens values and
 * distance limits. Each Update runs the base update first. It then either applies a supplied
 * camera move or eases distance, face direction and lead ratio toward their goals and then eases
 * the position, and ends with EndUpdate.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Util;
using System;

namespace CydeTia.Graphics.Cameras
{
    /// <summary>
    /// A follow camera.
    /// </summary>
    public class TopDownScrollCamera : Camera
    {
        #region Fields
        
        /// <summary>
        /// Scaled by the tangent of the field of view and by the distance to get the lead offset;
        /// Update eases it toward the scroll lead setting.
        /// </summary>
        public float LeadRatio;
        public Vector2 FaceDirection;

        #endregion Fields

        #region Constructors

        public TopDownScrollCamera()
            : base()
        {
            InitDefaults();
        }
        private void InitDefaults()
        {
            Stiffness = 0.02f;
            FieldOfView = MathHelper.ToRadians(45);
            AspectRatio = ClientManager.AspectRatio;
            NearPlane = 12f;
            FarPlane = FarPlane_DEF;

            View = new Matrix();
            Projection = new Matrix();
            ViewProjection = new Matrix();

            // The camera looks down −Y, with world Forward as the screen's up direction.
            Up = Vector3.Forward;
            Forward = new Vector3(0, -1, 0);
            Right = new Vector3(1, 0, 0);
                                    
            MaxDistance = 1800f;
            MinDistance = 100f;
            MidDistance = 950f;
            DesiredDistance = MaxDistance;
            // Distance starts at the mid value, but Update replaces DesiredDistance with the
            // scroll setting on every frame.
            Distance = MidDistance;

            Frustum = new BoundingFrustum(Matrix.Identity);
            FrustumWithDollyOut = new BoundingFrustum(Matrix.Identity);

            LeadRatio = 0.333f;
        }

        #endregion Constructors

        #region Methods

        public override void Update(GameTime gameTime, CameraMoveData cameraMove)
        {
            base.Update(gameTime, cameraMove);

            // With no target, nothing runs beyond the base update and EndUpdate is not called.
            if (Target == null)
                return;
            if (cameraMove != null)
            {
                CameraMovePositionUpdate(cameraMove);
                EndUpdate();
                return;
            }
            
            Vector2 desiredPos = Target.GetPosition2D();

            DesiredDistance = ClientManager.Scroll_CamDistance;

            MathUtil.Ease(ref Distance, DesiredDistance, 0.05f, ClientManager.TimeSmoothMultiplier);
            
            Vector2 currFaceDir = Target.GetFaceDirection();
            MathUtil.Ease(ref FaceDirection.X, currFaceDir.X, 0.05f, ClientManager.TimeSmoothMultiplier);
            MathUtil.Ease(ref FaceDirection.Y, currFaceDir.Y, 0.05f, ClientManager.TimeSmoothMultiplier);

            MathUtil.Ease(ref LeadRatio, ClientManager.Scroll_CamLead, 0.05f, ClientManager.TimeSmoothMultiplier);

            // With a 45° field of view tan is 1, so a lead ratio of 0.333 at distance 950 leads by
            // about 316 units.
            float lead = ((float)Math.Tan(FieldOfView) * LeadRatio) * Distance;

            desiredPos += lead * FaceDirection;

            MathUtil.Ease(ref Position.X, desiredPos.X, 0.175f, ClientManager.TimeSmoothMultiplier);
            MathUtil.Ease(ref Position.Z, desiredPos.Y, 0.175f, ClientManager.TimeSmoothMultiplier);
            // Height is set directly because Distance has already been eased above.
            Position.Y = Distance;
            
            EndUpdate();
        }

        #endregion Methods
    }
}
