/*
 * Defines where spawned entities are placed and how they face, for a fixed point or for a moving
 * target. A nonzero pulse limit subscribes the point to spawn pulses. Each pulse for a listed
 * faction uses one up. Update follows any target and resets the per-pulse spawn counter. It
 * disposes the point when the target stops being live or the pulses run out. SpawnLine instead
 * spaces entities evenly along a line and gives each one a fixed heading.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Missions;
using CydeTia.Interfaces;
using CydeTia.Util;

#region Namespaces

#endregion Namespaces

namespace CydeTia.Gameplay.EventSystem
{
	public class SpawnPoint
	{

		public Vector2 Position;
		private float _Radius;
		/// <summary>
		/// With a target attached, the target's radius replaces the stored value.
		/// </summary>
		public float Radius
		{
			get
			{
				if (Target != null)
					return Target.GetRadius();
				return _Radius;
			}
			set
			{
				_Radius = value;
			}
		}
		public IAnimated Target;
		/// <summary>
		/// Zero means pulses are not counted and the point never expires by count.
		/// </summary>
		public int MaxSpawnPulses;
		public int SpawnPulsesRemaining;
		public int ExpectedSpawnCount;
		/// <summary>
		/// Cleared at each Update; SpawnLine uses it to space its spawns.
		/// </summary>
		public int SpawnsThisPulse;
		public FactionType[] Factions;

		public SpawnPoint(Vector2 position, float radius, int maxSpawnPulses = 0, int expectedSpawnCount = 4)
		{
			Position = position;
			_Radius = radius;
			MaxSpawnPulses = maxSpawnPulses;
			SpawnPulsesRemaining = maxSpawnPulses;
			ExpectedSpawnCount = expectedSpawnCount;
			if (MaxSpawnPulses != 0)
				EventManager.OnSpawnPulse += OnSpawnPulse;
		}

		public SpawnPoint(IAnimated target, int maxSpawnPulses = 0, int expectedSpawnCount = 4)
		{
			Position = target.GetPosition2D();
			Target = target;
			MaxSpawnPulses = maxSpawnPulses;
			SpawnPulsesRemaining = maxSpawnPulses;
			ExpectedSpawnCount = expectedSpawnCount;
			if (MaxSpawnPulses != 0)
				EventManager.OnSpawnPulse += OnSpawnPulse;
		}

		/// <summary>
		/// Returns true only when the point has disposed itself, so the caller can drop it.
		/// </summary>
		public bool Update()
		{
			SpawnsThisPulse = 0;
			if (Target != null)
			{
				Position = Target.GetPosition2D();
				// Any IsLive value other than 1 ends the point.
				if (Target.IsLive() != 1)
				{
					Dispose();
					return true;
				}
			}
			if (MaxSpawnPulses != 0 && SpawnPulsesRemaining == 0)
			{
				Dispose();
				return true;
			}
			return MaxSpawnPulses != 0 && SpawnPulsesRemaining == 0;
		}

		public virtual float GetDistanceSquaredFromPoint(Vector2 position)
		{
			Vector2 dif = new Vector2();
			dif.X = position.X - Position.X;
			dif.Y = position.Y - Position.Y;
			return dif.X * dif.X + dif.Y * dif.Y;
		}

		public virtual Vector3 GetSpawnPosition(Entity entity)
		{
			double rot = MissionManager.Rand.NextDouble() * MathHelper.TwoPi;
			// Keeps the spawn at least an entity diameter inside the edge, clamped at zero.
			// Example: Radius 100 and entity radius 10 allow up to 80. The length is uniform in
			// distance, not area, so spawns gather toward the centre.
			float len = Math.Max(0, Radius - (entity.BoundingSphere.Radius * 2)) * (float)MissionManager.Rand.NextDouble();
			return new Vector3(Position.X + (float)Math.Cos(rot) * len, 0, Position.Y + (float)Math.Sin(rot) * len);
		}

		public virtual void SetSpawnDirection(Entity entity)
		{
			ClientManager.SetHeadingToNearestNonStealthEnemy(entity);
		}

		public void OnSpawnPulse(FactionType faction, ushort uid)
		{
			// Pulses from factions not in Factions leave the count alone.
			if (Factions.ContainsGL(faction, FactionTypeEqualityComparer.Default))
			{
				SpawnPulsesRemaining--;
			}
		}

		/// <summary>
		/// Unsubscribes so the event no longer holds this point, and drops the target.
		/// </summary>
		public void Dispose()
		{
			EventManager.OnSpawnPulse -= OnSpawnPulse;
			Target = null;
		}
	}

	public class SpawnLine : SpawnPoint
	{
		public Vector2 Direction;
		public float SpawnRotation;
		public bool IsRaceStartLine;

		/// <summary>
		/// The length is stored as Radius.
		/// </summary>
		public SpawnLine(Vector2 position, Vector2 direction, float length, Vector2 spawnDirection,
			int maxSpawnPulses = 0, int expectedSpawnCount = 4, bool isRaceStartLine = true)
			: base(position, length, maxSpawnPulses, expectedSpawnCount)
		{
			Direction = direction;
			// Y is negated before atan2 to turn the direction into the rotation set on spawned
			// entities.
			SpawnRotation = (float)Math.Atan2(-(double)spawnDirection.Y, (double)spawnDirection.X);
			IsRaceStartLine = isRaceStartLine;
		}

		public override float GetDistanceSquaredFromPoint(Vector2 position)
		{
			// A race start line reports float.MinValue, which compares nearer than any real
			// distance.
			if (IsRaceStartLine)
				return float.MinValue;
			return base.GetDistanceSquaredFromPoint(position);
		}

		public override Vector3 GetSpawnPosition(Entity entity)
		{
			Vector3 position = new Vector3();
			position.X = Position.X;
			position.Z = Position.Y;
			// Centres each slot in its share of the line. Example: length 100, ExpectedSpawnCount
			// 4 gives 12.5, 37.5, 62.5 and 87.5; the fifth spawn wraps back to 12.5.
			float maxPosOffset = Radius * ((float)(SpawnsThisPulse % ExpectedSpawnCount) / (float)(ExpectedSpawnCount) + (1f / (2 * ExpectedSpawnCount)));
			position.X += Direction.X * maxPosOffset;
			position.Z += Direction.Y * maxPosOffset;
			SpawnsThisPulse++;
			return position;
		}

		public override void SetSpawnDirection(Entity entity)
		{
			entity.SimulationState.Rotation = SpawnRotation;
		}
	}
}
