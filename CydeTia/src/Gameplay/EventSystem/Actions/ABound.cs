/*
 * Event action that sets, moves or removes the client's dynamic play boundary. With bounds it
 * updates the existing boundary or creates a new one, and without bounds it removes the boundary.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Util;
using CydeTia.Util.SmartParams;
using CydeTia.Gameplay.WaypointSystem;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ABound : EventAction
    {
        /// <summary>
        /// Null means the action removes the boundary.
        /// </summary>
        public RectangleF? Bounds;
        public Vector2 Velocity;
        public ABound(RectangleF? bounds = null, float velX = 0f, float velY = 0f) 
        {
            Bounds = bounds;
            Velocity = new Vector2(velX, velY);
        }
        
        public override void DoActionLocal()
        {
            if (Bounds.HasValue == true)
            {
                // An existing boundary is updated in place and the feedback media plays; creating
                // the first boundary plays no media.
                if (ClientManager.DBoundary != null)
                {
                    ClientManager.DBoundary.Boundary = (RectangleF)Bounds;
                    ClientManager.DBoundary.Velocity = Velocity;
                    DoMedia();
                }
                else
                {
                    ClientManager.DBoundary = new DynamicBoundary(Bounds.Value.Position,
                                                                  Bounds.Value.Size,
                                                                  Velocity);
                }
            }
            else
            {
                ClientManager.RemoveDBoundary();
                DoMedia();
            }
        }

        private void DoMedia()
        {
            AudioManager.PlaySound(SBType.UI, "select");
            // Adds a spline delta to bloom's green colour adjustment as a visual cue alongside the
            // UI sound.
            PostProcessManager.Bloom.ColorAdjustG.AddDelta(new PD_Spline(0f, .1f, 1f, 0f, 1f));
        }

        public override EventAction Clone()
        {
            // Passes the same bounds and velocity, so the clone sets up an equal boundary.
            return new ABound(Bounds, Velocity.X, Velocity.Y);
        }

        public override string ToString()
        {
            return "[ABound] - Bounds: " + (Bounds.HasValue ? Bounds.Value.ToString() : "N/A") + ", Velocity: " + Velocity;
        }
    }
}
