/*
 * Byte-backed enumeration of four vote stages, numbered 0 to 3 in declaration order.
 */
namespace CydeTia.Networking.Enums
{
    public enum VoteState : byte
    {
        Request,
        Called,
        Passed,
        Failed
    }
}
