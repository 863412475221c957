// Stands in for Microsoft.Xna.Framework.Net.SendDataOptions (XNA 4.0's
// Microsoft.Xna.Framework.Net.dll, which MonoGame does not ship): how a packet is to be delivered.

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Delivery guarantees for a packet; ReliableInOrder is Reliable and InOrder together.
    /// </summary>
    public enum SendDataOptions
    {
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = 3,
    }
}
