/*
 * Defines the one-byte tags that open each game message. The first member is 0 and each later
 * member is one higher, so Score is 38. A byte leaves room for up to 256 kinds.
 */
namespace CydeTia.Gameplay
{
    /// <summary>
    /// The kind of a game packet: the first byte of each message that NetManager.ReadData reads.
    /// </summary>
    public enum PacketType : byte
    {
        /// <summary>
        /// The values come from declaration order alone. Inserting, removing or reordering a member
        /// renumbers every member after it, so both ends of a connection must be built from the
        /// same list.
        /// </summary>
        ClientEntityUpdate,
        AbilityActivation,
        AbilityUpdate,
        AbilityHit,
        ProjectileHit,
        ProjectileUpdate,
        ProjectileKill,
        ProjectileSynchReq,
        ProjectileSynch,
        Overheat,
        Overload,
        EntityCreationRequest,
        EntityCreation,
        EntityDeath,
        EntitySpawn,
        EntityRemoval,
        EntityPrepareRemoval,
        EntitySwitch,
        ClientCreation,
        FactionSwitch,
        EventActivation,
        PowerUpCreation,
        PowerUpActivation,
        PowerUpDeath,
        LevelCreation,
        IsLoaded,
        SuperEntityDeath,
        SpawnPulse,
        Command,
        Vote,
        CastVote,
        Chat,
        AIDecoy,
        SynchReq,
        Pause,
        KillMessage,
        NetworkBalance,
        BuffUnapply,
        Score
    }
}
