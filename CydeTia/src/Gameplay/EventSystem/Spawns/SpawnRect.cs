/*
 * Spawns each entity at a random point inside a rectangle and turns it to face a fixed point,
 * which defaults to the rectangle's centre.
 */
namespace CydeTia.Gameplay.EventSystem.Spawns {
	using Microsoft.Xna.Framework;
	using CydeTia.Gameplay.Entities;
	using CydeTia.Gameplay.Factions;
	using CydeTia.Util;

	public class SpawnRect : SpawnPoint {
		public RectangleF Rect;

		public Vector2 LookAt;

		public SpawnRect(RectangleF rect, int maxSpawnPulses = 0, int expectedSpawnCount = 4, Vector2? lookAt = null) :
			base(rect.Center, 1f, maxSpawnPulses, expectedSpawnCount) {

			this.Rect = rect;
			this.LookAt = (lookAt == null) ? rect.Center : lookAt.Value;
		}

		public override Vector3 GetSpawnPosition(Entity entity) {
			// Each call draws a fresh random point, so repeated spawns scatter across the area.
			return Rect.GetRandomPointInRect().ToV3();
		}

		public override void SetSpawnDirection(Entity entity) {
			entity.LookAt(LookAt);
		}
	}
}
