/*
 * Internal byte-backed enumeration; Unknown is 0, so an uninitialized field starts as Unknown.
 */
namespace CydeTia.Networking.SmartClasses
{
    internal enum PauseState : byte
    {
        Unknown,
        Unpaused,
        Paused
    }
}
