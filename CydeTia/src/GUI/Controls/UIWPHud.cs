/*
 * Draws a faint ring around the local ship's on-screen position and, for each PWaypoint of the
 * local ship's faction, a marker placed on that ring in the waypoint's direction. The dictionary
 * is filled and emptied through the two EventManager handlers hooked up in the constructor. Each
 * marker is a separate UIGraphic registered with the UI manager on its own. Update places, sizes
 * and fades every marker from its world distance. The forwarding overrides keep markers in step
 * when the whole control is added, removed, hidden or faded.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay;
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.GUI.Controls
{
    public class UIWPHud : UIControl
    {
        /// <summary>
        /// Bounds of the marker half-size in screen units before the aspect correction; Update
        /// lerps between them using where the distance falls between MidDistance and NearDistance.
        /// </summary>
        private const float ScaleMin = 0.0085f;
        private const float ScaleMax = 0.0170f;
        /// <summary>
        /// Ring alpha out of 255, roughly 14% opacity.
        /// </summary>
        private const byte RingAlpha = 35;
        private const float DefaultScreenRadius = 0.2f;

        /// <summary>
        /// World-distance thresholds: alpha fades over MaxDistance to MidDistance, size changes
        /// over MidDistance to NearDistance, and within NearDistance the marker is drawn in toward
        /// the ring's center.
        /// </summary>
        private const float MaxDistance = 15000.0f;
        private const float MidDistance = 10000.0f;
        private const float NearDistance = 5000.0f;

        private const float MinAlpha = 0.3333f;
        private const float MaxAlpha = 1.0f;

        /// <summary>
        /// One marker graphic per tracked waypoint; the keys also act as the set of waypoints
        /// already added, so repeated adds are skipped.
        /// </summary>
        private Dictionary<PWaypoint, UIGraphic> Waypoints;
        /// <summary>
        /// X is scaled by ClientManager.InverseAspectRatio and Y is negated, and Update uses both
        /// signs directly when offsetting from the center.
        /// </summary>
        private Vector2 ScreenRadii;

        public UIWPHud(float screenRadius = DefaultScreenRadius)
        {
            Waypoints = new Dictionary<PWaypoint, UIGraphic>();
            // A single rectangle, index 0, which holds the ring.
            UIRectData = new VertexUIRect[1];
            
            ScreenRadii = new Vector2(screenRadius * ClientManager.InverseAspectRatio, -screenRadius);

            // Markers are created and dropped only through these two handlers.
            EventManager.OnPWaypointAdd += new InstanceMethod<PWaypoint>(OnPWaypointAdded);
            EventManager.OnPWaypointRemove += new InstanceMethod<PWaypoint>(OnPWaypointRemoved);

            InitRing();
        }

        private void InitRing()
        {
            AnimationData2D animationData = SpriteSheetManager.UISheet.Animations["wpRing"];
            UIRectData[0].Direciton = Vector2.UnitX;
            // The ring spans the full diameter; Height flips the negative ScreenRadii.Y back to a
            // positive size.
            UIRectData[0].Length = ScreenRadii.X * 2.0f;
            UIRectData[0].Height = -ScreenRadii.Y * 2.0f;
            UIRectData[0].Tint = new Color(255, 255, 255, (int)RingAlpha);
            UIRectData[0].ULength = 1.0f;
            UIRectData[0].UOffset = 0.0f;
            UIRectData[0].TexCoordLoc = animationData.Locations[0];
            UIRectData[0].TexCoordSize = animationData.Sizes[0];
        }

        public override void Update()
        {
            if (ClientManager.LocalShip == null)
                return;

            UIGraphic uig;
            // With the ship dead or nothing tracked, markers get zero alpha and the ring's alpha
            // is zeroed, while positions are left as they were.
            if (ClientManager.LocalShip.Live == 0 || Waypoints.Count == 0)
            {
                foreach (PWaypoint wp in Waypoints.Keys)
                {
                    uig = Waypoints[wp];
                    uig.SetAlphaMultiplier(0.0f);
                }
                UIRectData[0].Tint.A = 0;
                return;
            }

            Vector2 position = ClientManager.LocalShip.Position2D;
            Vector2 center = MathUtil.WorldToScreen(ClientManager.LocalShip.DisplayState.Position);
            Vector2 direciton = new Vector2();
            Vector2 newTranslation = new Vector2();
            Vector2 vertOffset = new Vector2();
            float inv;
            // A zero-size DisplayRectangle collapses every marker to RectangleF.Zero instead of
            // placing it, though the ring is still repositioned below.
            bool empty = DisplayRectangle.Size.LengthSquared() == 0.0f;
            float distance;
            float screenRadiusRatio;
            float screenRadiusMultiplier;
            foreach (PWaypoint wp in Waypoints.Keys)
            {
                uig = Waypoints[wp];

                if (empty)
                {
                    uig.UpdateDisplayRect(RectangleF.Zero);
                    continue;
                }
                direciton.X = wp.Position.X - position.X;
                direciton.Y = wp.Position.Y - position.Y;
                // Epsilon keeps the divisor above zero when the ship sits exactly on the waypoint.
                distance = (float)Math.Sqrt(direciton.X * direciton.X + direciton.Y * direciton.Y) + MathUtil.Epsilon;
                direciton.X /= distance;
                direciton.Y /= distance;

                // At a ratio of 0 the marker sits on the center and its size and alpha fall to 0;
                // at 1 it sits on the ring. The 0.2 power makes both recover quickly: a ratio of
                // 0.5 gives a multiplier of about 0.87.
                screenRadiusRatio = MathHelper.Clamp(MathUtil.GetLerpAmount(0.0f, NearDistance, distance), 0.0f, 1.0f);
                screenRadiusMultiplier = (float)Math.Pow(screenRadiusRatio, 0.2);

                newTranslation.X = center.X + direciton.X * ScreenRadii.X * screenRadiusRatio;
                newTranslation.Y = center.Y + direciton.Y * ScreenRadii.Y * screenRadiusRatio;

                // Half-size of the marker; the translation is then shifted by it so the rectangle,
                // twice vertOffset wide and high, is centered on the ring point.
                inv = MathHelper.Lerp(ScaleMin, ScaleMax, MathHelper.Clamp(MathUtil.GetLerpAmount(MidDistance, NearDistance, distance), 0.0f, 1.0f)) * screenRadiusMultiplier;
                vertOffset.X = inv * ClientManager.InverseAspectRatio;
                vertOffset.Y = inv;
                newTranslation.X -= vertOffset.X;
                newTranslation.Y += vertOffset.Y;

                uig.UpdateDisplayRect(new RectangleF(newTranslation.X, newTranslation.Y,
                                                     vertOffset.X + vertOffset.X, vertOffset.Y + vertOffset.Y));
                // Alpha is the product of a distance fade between MinAlpha and MaxAlpha, this
                // control's AlphaMultiplier, the same near-ship multiplier used for size, and the
                // target's Visibility when there is a Target.
                uig.SetAlphaMultiplier(MathHelper.Lerp(MinAlpha, MaxAlpha, MathHelper.Clamp(MathUtil.GetLerpAmount(MaxDistance, MidDistance, distance), 0.0f, 1.0f)) * AlphaMultiplier * screenRadiusMultiplier 
                    * (wp.Target == null ? 1.0f : wp.Target.Visibility()));
            }

            // Tint is rebuilt to white each frame, undoing the zero alpha set while the ship was
            // dead.
            UIRectData[0].Tint = Color.White;
            UIRectData[0].Tint.A = UIWPHud.RingAlpha;
            // Corner of the ring: one radius back on X and, because ScreenRadii.Y is negative, one
            // radius forward on Y.
            UIRectData[0].Position.X = center.X - ScreenRadii.X;
            UIRectData[0].Position.Y = center.Y - ScreenRadii.Y;
        }

        private UIGraphic CreateWaypointControl(PWaypoint wp)
        {
            // The waypoint's Tint is passed for both colour arguments, with centered alignment and
            // alpha blending.
            return new UIGraphic(Alignment.Center, 
                BlendType.Alpha, 
                "wpMarker", wp.Tint, wp.Tint, null, false);
        }

        public override void AddControlToManager()
        {
            base.AddControlToManager();
            // Markers are separate controls, so each lifecycle override forwards to them after the
            // base call.
            foreach (PWaypoint wp in Waypoints.Keys)
                Waypoints[wp].AddControlToManager();
        }

        public override void RemoveControlFromManager()
        {
            base.RemoveControlFromManager();
            foreach (PWaypoint wp in Waypoints.Keys)
                Waypoints[wp].RemoveControlFromManager();
        }

        public override void Hide()
        {
            base.Hide();
            foreach (PWaypoint wp in Waypoints.Keys)
                Waypoints[wp].Hide();
        }

        public override void SetAlphaMultiplier(float multiplier)
        {
            // Markers get the raw multiplier here, but the next Update that reaches the placement
            // loop replaces it with a distance-based value.
            base.SetAlphaMultiplier(multiplier);
            foreach (PWaypoint wp in Waypoints.Keys)
                Waypoints[wp].SetAlphaMultiplier(multiplier);
        }

        public void OnPWaypointAdded(PWaypoint wp)
        {
            // Only waypoints of the local ship's faction are tracked; a second add of the same
            // waypoint does nothing.
            if (wp.Faction == ClientManager.LocalShip.Faction.Type && !Waypoints.Keys.Contains(wp))
            {
                Waypoints.Add(wp, CreateWaypointControl(wp));
                Waypoints[wp].AddControlToManager();
            }
        }

        public void OnPWaypointRemoved(PWaypoint wp)
        {
            if (Waypoints.Keys.Contains(wp))
            {
                // The marker leaves the UI manager before its entry is dropped, since afterwards
                // nothing here still holds it.
                Waypoints[wp].RemoveControlFromManager();
                Waypoints.Remove(wp);
            }
        }
    }
}
