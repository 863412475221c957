/*
 * Holds the game's shared sprite sheets as static fields, which stay null until Initialize loads
 * them through the content pipeline. Initialize must therefore run before anything reads them.
 */
using Microsoft.Xna.Framework;

namespace CydeTia.Graphics.TwoDimensional.SpriteSheets
{
    public static class SpriteSheetManager
    {
        public static SpriteSheet ParticleSheet;
        public static SpriteSheet ProjectileSheet;
        public static SpriteSheet LineSheet;
        public static SpriteSheet UISheet;
        public static SpriteSheet PlanetDecalSheet;

        public static void Initialize(Game game)
        {
            ParticleSheet = game.Content.Load<SpriteSheet>(@"Textures\SpriteSheets\SpriteSheet");
            // Projectiles and particles share one sheet: both fields point to the same loaded
            // instance.
            ProjectileSheet = ParticleSheet;
            LineSheet = game.Content.Load<SpriteSheet>(@"Textures\SpriteSheets\LineSheet");
            UISheet = game.Content.Load<SpriteSheet>(@"Textures\SpriteSheets\UISheet");
            PlanetDecalSheet = game.Content.Load<SpriteSheet>(@"Textures\SpriteSheets\PlanetDecalSheet");
        }
    }
}
