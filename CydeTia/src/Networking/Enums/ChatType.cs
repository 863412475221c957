/*
 * Byte-backed enumeration of three chat scopes, numbered 0 to 2 in declaration order.
 */
namespace CydeTia.Networking.Enums
{
    public enum ChatType : byte
    {
        Team,
        All,
        Private
    }
}
