/*
 * Marks an attachment point on an owner entity's hull that follows the owner and can hold another
 * entity. Update takes the owner's world matrix and scale. It saves the previous position, then
 * scales and transforms LocalPosition into world space and rescales the radii. GetVelocity works
 * from the gap between the saved and current positions. AttachEntity links an entity to the node
 * and snaps it to the node's position. Through IAnimated the node reports its world position, the
 * spawn radius as its radius, UID 0, a fixed UnitX facing and zero rotation.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Interfaces;
using System.Collections.Generic;

namespace CydeTia.Graphics.ThreeDimensional.Models.Hulls
{
	public class EntityAttachNode : IAnimated
	{
		public ushort OwnerUID;
		public ushort AttachedUID;

		public Vector3 LocalPosition;
		public float BaseRotation;
		public float Rotation
		{
			get
			{
				// Adds the owner's current display rotation, looked up in EByID, to the base
				// rotation. GetRotation returns 0 regardless of this value.
				return BaseRotation + ClientManager.EByID[OwnerUID].DisplayState.Rotation;
			}
		}

		public Vector3 Position;
		public Vector3 LastPosition;
		
		public float BaseRadius;
		/// <summary>
		/// Set to BaseRadius × scale by Update and stays 0 until the first Update.
		/// </summary>
		public float Radius;

		public string Name;
		public float OffsetMultiplier;
		public float SpawnRadiusMultiplier;
		public float SpawnRadius;
		public bool DrawDepth;
		public Dictionary<string, string> Data;

		//Gameplay
		public int Live;
		

		public EntityAttachNode(Vector3 localPosition, float rotation, float radius, string name, float offsetMultiplier, float spawnRadiusMultiplier, bool drawDepth, Dictionary<string, string> data)
		{
			this.LocalPosition = localPosition;
			this.BaseRotation = rotation;
			this.BaseRadius = radius;

			this.Name = name;
			this.OffsetMultiplier = offsetMultiplier;
			this.SpawnRadiusMultiplier = spawnRadiusMultiplier;

			this.DrawDepth = drawDepth;

			this.Data = data;

			this.Live = 1;
		}

		public void Update(ref Matrix world, float scale)
		{
			LastPosition = Position;
			Position.X = LocalPosition.X * scale;
			Position.Y = LocalPosition.Y * scale;
			Position.Z = LocalPosition.Z * scale;
			// Scaling is applied before the world transform; with scale 2, a local (1,0,0) becomes
			// (2,0,0) and is then transformed.
			Vector3.Transform(ref Position, ref world, out Position);
			Radius = BaseRadius * scale;
			SpawnRadius = Radius * SpawnRadiusMultiplier;
		}
		public void AttachEntity(Entity entity)
		{
			// Links the node and entity both ways before moving the entity. ResolveTeleport runs
			// after the position write, and the entity's ShouldDraw is then set to 0.
			entity.AttachNode = this;
			this.AttachedUID = entity.UID;
			entity.IsAttached = true;

			entity.SimulationState.Position = Position;
			entity.ResolveTeleport();
			entity.HasBeenAttachedTo(this);
			entity.ShouldDraw = 0;
		}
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
			return 1f;
		}
		public Vector3 GetVelocity()
		{
			// Per-update displacement times TimeSmoothReciprocal; for a move of 4 units and a
			// reciprocal of 60 this gives 240.
			return new Vector3(Position.X - LastPosition.X, Position.Y - LastPosition.Y, Position.Z - LastPosition.Z) * ClientManager.TimeSmoothReciprocal;
		}
		public Vector2 GetVelocity2D()
		{
			// Uses X and Z, matching GetPosition2D; Y movement is dropped.
			return new Vector2(Position.X - LastPosition.X, Position.Z - LastPosition.Z) * ClientManager.TimeSmoothReciprocal;
		}
		public void SetVelocity(Vector3 velocity)
		{

		}
		public float GetRadius()
		{
			// Reports SpawnRadius (Radius × SpawnRadiusMultiplier), not Radius.
			return SpawnRadius;
		}
		public Ray GetSurfaceRay()
		{
			return new Ray(Position, Vector3.Up);
		}
		public float GetApproximateVolume()
		{
			return 1f;
		}
		public float GetApproximateSurfaceArea()
		{
			return Radius;
		}
		public Vector3 GetPosition()
		{
			return Position;
		}
		public Vector2 GetPosition2D()
		{
			return new Vector2(Position.X, Position.Z);
		}
		public Vector2 GetFaceDirection()
		{
			return Vector2.UnitX;
		}
		public float GetRotation()
		{
			return 0f;
		}
	}
}
