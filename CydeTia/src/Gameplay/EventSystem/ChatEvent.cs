using CydeTia.Gameplay.Factions;
using CydeTia.Networking.Enums;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Sender peer id, sender's faction, chat channel, the message as shown, recipient peer id.
    /// </summary>
    public delegate void ChatEvent(int sender, FactionType faction, ChatType type, string message, int recipient);
}
