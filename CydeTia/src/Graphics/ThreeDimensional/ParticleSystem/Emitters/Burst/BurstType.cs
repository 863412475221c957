namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    /// <summary>
    /// The shape of a burst. Order matters: BurstOrder widens the culling sphere along the inertia
    /// for the types after NebularShift_Opaque, whose shape spans the inertia vector.
    /// </summary>
    public enum BurstType
    {
        Circle,
        Cycloid,
        Polygon,
        Sphere,
        NebularShift_Opaque,
        Line,
        Cylinder,
        Cone,
        RectPrism
    }
}
