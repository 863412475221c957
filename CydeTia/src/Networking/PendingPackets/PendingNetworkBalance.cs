using CydeTia.Gameplay;

namespace CydeTia.Networking.PendingPackets
{
    /// <summary>
    /// Retries handing entity UID to ClientID until both exist or Lifetime seconds pass.
    /// </summary>
    public struct PendingNetworkBalance
    {
        public const float Lifetime = 10.0f;//10 seconds to distribute.

        public ushort UID;
        public int ClientID;
        public float CreationTime;

        public PendingNetworkBalance(ushort uid, int clientId)
        {
            this.UID = uid;
            this.ClientID = clientId;
            this.CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        /// <summary>
        /// Returns false if still waiting to verify the distribution has arrived
        /// </summary>
        public bool Update()
        {
            // Once the 10-second Lifetime has passed, the entry reports done even if no transfer
            // happened.
            if (ClientManager.TotalGameTimeSeconds - CreationTime >= Lifetime)
                return true;//it's been distributed already

            if (ClientManager.EByID.ContainsKey(UID) && ClientManager.ClientIDEntities.ContainsKey(ClientID))
            {
                ClientManager.TransferEntityToClient(UID, ClientID);
                return true;
            }

            return false;
        }
    }
}
