/*
 * Byte-backed enumeration of six vote subjects, numbered 0 to 5 in declaration order.
 */
namespace CydeTia.Networking.Enums
{
    public enum VoteType : byte
    {
        Restart_Mission,
        Change_Difficulty,
        Change_Mission,
        Kick_Player,
        Privacy,
        StartMatch,
    }
}
