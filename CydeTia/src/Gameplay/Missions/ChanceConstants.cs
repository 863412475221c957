namespace CydeTia.Gameplay.Missions
{
    /// <summary>
    /// Chances compared against Random.NextDouble().
    /// </summary>
    public static class ChanceConstants
    {
        public const double C_OneInTwenty = 1.0 / 20.0;
    }
}
