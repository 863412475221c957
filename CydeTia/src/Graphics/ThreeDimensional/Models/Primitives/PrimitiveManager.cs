/*
 * Creates the shared primitive meshes and the shield model once, in Initialize, and exposes them
 * as static fields. Each field stays null until Initialize has run, which needs a ready
 * ClientManager.Device and the game's content manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
	public static class PrimitiveManager
	{
		public static VertexDeclaration VD_PositionNormalTexture;
		public static SpherePrimitive Sphere28x28;
		public static Model ShieldSphere;
        public static FlatRing Halo180Thin1;
		public static FlatRing Circle180;
		public static PlanePrimitive PlaneScreenSpace1x300;
		public static PlanePrimitive PlaneScreenSpace1x1;
		public static PlanePrimitive PlaneUnitSquare;
		public static CircleSector ConeMesh;

		public static void Initialize(Game game)
		{
			Sphere28x28 = new SpherePrimitive(1, 28, 28);
			ShieldSphere = game.Content.Load<Model>("Models\\Primitives\\ShieldSphere");
			Halo180Thin1 = FlatRing.CreateHaloRing(180, 0.1025f, 1);
			Circle180 = new FlatRing(180, -1, 1, 1);
			PlaneScreenSpace1x300 = new PlanePrimitive(new Vector2(-1, -1), new Vector2(1, 1), 1, 2048);
			PlaneScreenSpace1x1 = new PlanePrimitive(new Vector2(-1, -1), new Vector2(1, 1), 1, 1);
			PlaneUnitSquare = new PlanePrimitive(new Vector2(0, 0), new Vector2(1, 1), 1, 1);
			// The rows sit at Y 0, 0.25, 0.66666 and 1 across 361 columns.
			ConeMesh = new CircleSector(360, 0.25f, 0.66666f, 0.0f);
		}
	}
}
