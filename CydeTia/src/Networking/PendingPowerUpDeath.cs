namespace CydeTia.Networking
{
    using CydeTia.Gameplay;
    using System.Linq;

    /// <summary>
    /// This structure is used to handle a delayed death on a powerup.
    /// </summary>
    public struct PendingPowerUpDeath
    {
        /// <summary>
        /// The unique identifier of this powerup.
        /// </summary>
        public ushort UID;

        /// <summary>
        /// The creation time of this structure.
        /// </summary>
        private float CreationTime;

        /// <summary>
        /// Creates a new structure with the passed in unique id.
        /// </summary>
        /// <param name="uid">The unique identifier of the powerup to kill.</param>
        public PendingPowerUpDeath(ushort uid)
        {
            // The timeout counts from construction, measured in game-time seconds.
            this.UID = uid;
            this.CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        /// <summary>
        /// Update method that checks if the powerup exists so it can be killed.
        /// If it times out when waiting for the powerup it prunes itself.
        /// </summary>
        /// <returns>True if is dead, false otherwise.</returns>
        public bool Update()
        {
            // If it exists kill it.
            if (ClientManager.PowerUpsByID.Keys.Contains(this.UID))
            {
                // DoDeath is called with false; the entry is then reported as finished whether or
                // not the powerup stays in the dictionary.
                ClientManager.PowerUpsByID[this.UID].DoDeath(false);
                return true;
            }

            // If the powerup never appears within ten seconds of game time, the request is dropped
            // without killing anything.
            if (ClientManager.TotalGameTimeSeconds - this.CreationTime >= 10.0f)
            {
                return true;
            }

            return false;
        }
    }
}
