namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    /// <summary>
    /// How a burst spreads its particles over its shape.
    /// </summary>
    public enum BurstDistribution
    {
        Random,
        EqualInterval,
        EqualAngleInterval,
        EqualThicknessInterval
    }
}
