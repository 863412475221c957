/*
 * Tracks one point in world space together with its previous value, so camera code can treat a
 * bare position as a moving object. Each SetPosition call moves the current value into the
 * previous slot, and the velocity methods read the difference between the two, scaled by
 * ClientManager.TimeSmoothReciprocal. The shape, facing and identity queries return constants
 * rather than anything derived from the position.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Graphics.Cameras
{
    public class PositionNode : IAnimated, IMoveable, ILocation
    {
        Vector3 _Position = new Vector3();
        /// <summary>
        /// Holds the value from before the most recent SetPosition, or the current value after
        /// Stop; velocity is measured from it to _Position.
        /// </summary>
        Vector3 _LastPosition = new Vector3();
        public int Live = 1;

        public Vector3 Position
        {
            get { return _Position; }
        }
        public PositionNode(Vector3 position)
        {
            SetPosition(position);
            Live = 1;
        }
        /// <summary>
        /// Maps a ground-plane point onto the XZ plane with Y set to zero, so (3, 5) becomes (3, 0,
        /// 5).
        /// </summary>
        public void SetPosition(Vector2 position)
        {
            SetPosition(new Vector3(position.X, 0, position.Y));
        }
        public void SetPosition(Vector3 position)
        {
            // Copying the old value first is what gives GetVelocity a one-step delta; setting the
            // same position twice leaves velocity at zero.
            _LastPosition = _Position;
            _Position = position;
        }
        public void Stop()
        {
            // Makes the previous position equal the current one, so both velocity methods return
            // zero until the next SetPosition.
            _LastPosition = _Position;
        }
        public Vector3 GetVelocity()
        {
            // Example: moving from (1, 0, 1) to (3, 0, 4) gives (2, 0, 3) times
            // ClientManager.TimeSmoothReciprocal.
            return new Vector3(_Position.X - _LastPosition.X,
                               _Position.Y - _LastPosition.Y,
                               _Position.Z - _LastPosition.Z)
                               * ClientManager.TimeSmoothReciprocal;
        }
        public Vector2 GetVelocity2D()
        {
            // Same delta as GetVelocity but drops Y, keeping X and Z as the 2D components.
            return new Vector2(_Position.X - _LastPosition.X,
                               _Position.Z - _LastPosition.Z)
                               * ClientManager.TimeSmoothReciprocal;
        }
        public void SetVelocity(Vector3 velocity) { }
        public float GetRadius()
        {
            return 1;
        }
        public Ray GetSurfaceRay()
        {
            return new Ray(Position, Vector3.Up);
        }
        public float GetApproximateVolume()
        {
            return 1;
        }
        public float GetApproximateSurfaceArea()
        {
            return 1;
        }

        //IMoveable functions
        public Vector3 GetPosition()
        {
            return _Position;
        }
        public Vector2 GetPosition2D()
        {
            return new Vector2(_Position.X, _Position.Z);
        }
        public Vector2 GetFaceDirection()
        {
            return new Vector2(1, 0);
        }
        public float GetRotation() { return 0; }
        //IAnimated functions
        public int IsLive()
        {
            return Live;
        }
        public ushort GetUID()
        {
            return 0;
        }
        public float Visibility()
        {
            return 1;
        }
        
    }
}
