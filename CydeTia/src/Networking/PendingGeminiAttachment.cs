/*
 * Defers attaching a Gemini beacon until both the owner and the target entity exist in
 * ClientManager, and gives up after ten seconds.
 */
using System.Linq;
using CydeTia.Gameplay;

namespace CydeTia.Networking
{
    public struct PendingGeminiAttachment
    {
        private const float MaxPendingTime = 10f;

        public ushort OwnerUID;
        public ushort AttachToUID;

        private float CreationTime;

        public PendingGeminiAttachment(ushort ownerUID, ushort attachToUID)
        {
            OwnerUID = ownerUID;
            AttachToUID = attachToUID;
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        /// <summary>
        /// Returns true when this entry is finished, either because the attachment was made or
        /// because MaxPendingTime has passed since creation. False means it should be checked again
        /// later.
        /// </summary>
        public bool Update()
        {
            if (ClientManager.EByID.Keys.Contains(AttachToUID) && ClientManager.EByID.Keys.Contains(OwnerUID))
            {
                ClientManager.EByID[OwnerUID].AttachGeminiBeaconTo(AttachToUID);
                return true;
            }
            else if (ClientManager.TotalGameTimeSeconds - CreationTime >= MaxPendingTime)
            {
                return true;
            }

            return false;
        }
    }
}
