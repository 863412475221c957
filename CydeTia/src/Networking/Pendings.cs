/*
 * Holds deferred network actions that wait for an entity or power-up to exist locally. Update
 * returns true once the action has run, or after 10 seconds of game time with its target still
 * missing, so the caller can drop it. False means try again later. PendingAbilityEntityHit only
 * pairs an entity UID with a relative hit position.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Abilities;
using CydeTia.Util;

namespace CydeTia.Networking
{
    public struct PendingPrepareRemoval
    {
        public ushort UID;
        public float CreationTime;

        public PendingPrepareRemoval(ushort uid)
        {
            UID = uid;
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        /// <summary>
        /// Prepares the entity for removal as soon as it is known.
        /// </summary>
        public bool Update()
        {
            if (ClientManager.EByID.ContainsKey(UID))
            {
                ClientManager.EByID[UID].PrepareEntityForRemoval(false, false, null);
                return true;
            }
            else
            {
                // Gives up 10 game seconds after creation.
                if (ClientManager.TotalGameTimeSeconds - CreationTime >= 10)
                {
                    return true;
                }
            }
            
            return false;
        }
    }

    public struct PendingPowerUpActivation
    {
        public ushort UID;
        public ushort EntityUID;
        private float CreationTime;

        public PendingPowerUpActivation(ushort uid, ushort entityUID)
        {
            UID = uid;
            EntityUID = entityUID;
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        public bool Update()
        {
            // Runs only when both the power-up and the target entity are present.
            if (ClientManager.PowerUpsByID.Keys.Contains(UID) && ClientManager.EByID.Keys.Contains(EntityUID))
            {
                ClientManager.PowerUpsByID[UID].DoEffect(ClientManager.EByID[EntityUID], false);
                return true;
            }
            else
            {
                if (ClientManager.TotalGameTimeSeconds - CreationTime >= 10)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public struct PendingAbilityEntityHit
    {
        public ushort UID;
        public Vector2 RelativeHitPosition;

        public PendingAbilityEntityHit(ushort uid, Vector2 relativeHitPosition)
        {
            UID = uid;
            RelativeHitPosition = relativeHitPosition;
        }
    }
}
