/*
 * Holds a network request to attach one entity to another until both entities are known locally.
 * The caller polls Update, which attaches and returns true once both UIDs are in
 * ClientManager.EByID. Update also returns true, without attaching, after 10 seconds; for example,
 * a request created at 100 s is dropped at 110 s. A false result means the request should be kept
 * and polled again.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay;
using CydeTia.Util;

namespace CydeTia.Networking
{
    public struct PendingEntityAttachment
    {
        #region Variables

        public ushort AttacheeUID;
        public ushort AttachedToUID;
        public string Key;
        public float CreationTime;

        #endregion
        #region Constructor

        public PendingEntityAttachment(ushort attacheeUID, ushort attachedToUID, string key)
        {
            AttacheeUID = attacheeUID;
            AttachedToUID = attachedToUID;
            Key = key;
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }
        #endregion
        #region Functions

        public bool Update()
        {
            if (ClientManager.EByID.Keys.Contains(AttachedToUID) && ClientManager.EByID.Keys.Contains(AttacheeUID))
            {
                ClientManager.EByID[AttachedToUID].AttachEntity(ClientManager.EByID[AttacheeUID], Key, false);
                return true;
            }
            else if (ClientManager.TotalGameTimeSeconds - CreationTime >= 10f)
                return true;

            else
                return false;
        }
        #endregion
    }
}
