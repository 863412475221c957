namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts
{
    /// <summary>
    /// The shape an Emitter spawns its particles in; Emitter.Update picks its update by this.
    /// </summary>
    public enum EmitterType
    {
        Pipe,
        Friction,
        Circle,
        Arc,
        Sphere,
        Traffic
    }
}
