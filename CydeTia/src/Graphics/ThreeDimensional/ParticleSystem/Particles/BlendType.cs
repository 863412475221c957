namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles
{
    /// <summary>
    /// How a particle, sprite or control is blended; ParticleBatch keeps one partition per member.
    /// </summary>
    public enum BlendType
    {
        Alpha,
        Additive,
        Distortion
    }
}
