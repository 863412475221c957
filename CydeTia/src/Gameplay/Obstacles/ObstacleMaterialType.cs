namespace CydeTia.Gameplay.Obstacles
{
    /// <summary>
    /// What an obstacle is made of; ClientManager gives every member an ObstacleMaterial.
    /// </summary>
    public enum ObstacleMaterialType
    {
        Metal,
        DamageBumper,
        BouncyBumper,
        StickyBumper,
        SafeBumper,
        SmoothElastic,
        WObject,
        WObjectDamaging,
        Spikes,
        EMParticle,
        Rock,
        Vault,
        SpikeFlail,
        Pulse,
        Rail,
        Trash
    }
}
