using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Input
{
    /// <summary>
    /// Writable thumb stick positions, read from the pad or remapped from keyboard and mouse.
    /// </summary>
    public struct SThumbSticks
    {
        public Vector2 Left;
        public Vector2 Right;
    }
}
