/*
 * Spawn area that places entities on the rim of a circle rather than inside it. Its distance test
 * measures to the nearest point on that circle, so a point at the centre counts as a full radius
 * away. It can follow a target, whose radius then sets the circle.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Interfaces;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Missions;
using CydeTia.Util;

#region Namespaces

#endregion Namespaces

namespace CydeTia.Gameplay.EventSystem.Spawns
{
	public class SpawnCircle : SpawnPoint
	{
		public SpawnCircle(Vector2 position, float radius, int maxSpawnPulses = 0, int expectedSpawnCount = 4)
			: base(position, radius, maxSpawnPulses, expectedSpawnCount)
		{
		}

		public SpawnCircle(IAnimated target, int maxSpawnPulses = 0, int expectedSpawnCount = 4)
			: base(target, maxSpawnPulses, expectedSpawnCount)
		{
		}

		public override float GetDistanceSquaredFromPoint(Vector2 position)
		{
			return (MathUtil.FindPointOnCircleClosestToPoint(position, Position, Radius) - position).LengthSquared();
		}

		public override Vector3 GetSpawnPosition(Entity entity)
		{
			// A random unit direction scaled by Radius always lands exactly on the rim.
			return Position.ToV3() + (MathUtil.GetRandomUnitVector2(ClientManager.Rand) * Radius).ToV3();
		}
	}
}
