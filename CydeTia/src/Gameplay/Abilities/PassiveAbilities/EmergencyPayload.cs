/*
 * Reloads an ability's payload in full the moment an actual activation empties it, once per
 * cooldown. The owning client detects the empty payload, records that ability's ID and tries to
 * activate. The ID is written to the activation packet so remote clients reload the same ability.
 * Only Clone-built instances listen for ability activations.
 */
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics;
using CydeTia.Util;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class EmergencyPayload : Ability
    {
        /// <summary>
        /// Set locally by OnAbilityActivation or read from the packet on remote clients, and used
        /// by CommonActivate.
        /// </summary>
        protected ushort ReloadAbilityId;
        public EmergencyPayload(string name, float cooldown)
            : base(name, AbilityType.Passive, AbilityAlignment.Neutral, cooldown, 0, 0, 0, 0, 0)
        {
            DisabledActivateEnabled = true;
        }
        protected EmergencyPayload(string name, float cooldown, float globalCooldown, ushort id)
            : base(name, AbilityType.Passive, AbilityAlignment.Neutral, cooldown, 0, 0, 0, 0, 0, globalCooldown, id)
        {
            // Only Clone-built instances subscribe to the activation event; Dispose removes the
            // handler.
            EventManager.OnAbilityActivation += OnAbilityActivation;
        }
        public override void Activate()
        {
            CommonActivate();
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        private void CommonActivate()
        {
            Entity entity = ClientManager.EByID[OwnerUID];
            AudioManager.PlaySmartSound3D(SBType.Ability, "quickReload", entity, 1f);

            // Reload(1f) refills the recorded ability; it must be an ID in the owner's Abilities.
            entity.Abilities[ReloadAbilityId].Reload(1f);
        }
        public override void WriteUniqueActivationData()
        {
            NetManager.Writer.Write(ReloadAbilityId); // 2 bytes - 2 bytes
        }
        public override void ReadActivationPacket()
        {
            ReloadAbilityId = NetManager.Reader.ReadUInt16(); // 2 bytes - 2 bytes
        }
        public void OnAbilityActivation(Ability ability, bool actualActivation)
        {
            // It triggers only on the owning client, and only for a real activation of one of the
            // owner's abilities that uses payload (BasePayload above 0) and now has none left.
            if (actualActivation && ability.OwnerUID == OwnerUID && ClientManager.EByID[OwnerUID].IsLocal == 1 && ability.BasePayload != 0 && ability.CurrentPayload == 0)
            {
                ReloadAbilityId = ability.ID;
                TryActivate(false);
            }
        }
        public override Ability Clone()
        {
            return new EmergencyPayload(Name, Cooldown, GlobalCooldown, ID);
        }
        public override void Dispose()
        {
            EventManager.OnAbilityActivation -= OnAbilityActivation;
            base.Dispose();
        }
    }
}
