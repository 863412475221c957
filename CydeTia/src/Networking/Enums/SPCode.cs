using System.Linq;

namespace CydeTia.Networking.Enums
{
    /// <summary>
    /// Custom codes held in one byte; values are explicit, so reordering members keeps them.
    /// </summary>
    public enum SPCode : byte
    {
        Data = 245, //Message with arbitrary payload and optional messageType from client or to target clients.
        RoundTripTime = 1, //Value returned by clients to be passed to late joiners
    }
}
