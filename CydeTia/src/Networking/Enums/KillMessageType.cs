/*
 * Byte-backed enumeration of three kill message kinds, numbered 0 to 2 in order.
 */
namespace CydeTia.Networking.Enums
{
    public enum KillMessageType : byte
    {
        KillStreak,
        Consecutive,
        End
    }
}
