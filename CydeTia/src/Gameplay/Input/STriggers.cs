namespace CydeTia.Gameplay.Input
{
    /// <summary>
    /// Writable trigger values from 0 to 1, read from the pad or remapped from keys.
    /// </summary>
    public struct STriggers
    {
        public float Left;
        public float Right;
    }
}
