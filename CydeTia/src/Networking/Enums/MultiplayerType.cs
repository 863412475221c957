/*
 * Byte-backed enumeration of three multiplayer modes; Coop is 0 and is the default value.
 */
namespace CydeTia.Networking.Enums
{
    public enum MultiplayerType : byte
    {
        Coop,
        Versus,
        Lobby
    }
}
