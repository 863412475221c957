/*
 * Byte-backed enumeration with two values: Vote is 0 and OpenVote is 1.
 */
namespace CydeTia.Networking.Enums
{
    public enum VoteClassType : byte
    {
        Vote,
        OpenVote
    }
}
