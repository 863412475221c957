/*
 * Byte-backed enumeration with two values: Request is 0 and Command is 1.
 */
namespace CydeTia.Networking.Enums
{
    public enum PausePacketType : byte
    {
        Request,
        Command
    }
}
