/*
 * Byte-backed enumeration of four commands, numbered 0 to 3 in declaration order.
 */
namespace CydeTia.Networking
{
    public enum CommandType : byte
    {
        Attack,
        AttackTarget,
        Defend,
        FollowMe
    }
}
