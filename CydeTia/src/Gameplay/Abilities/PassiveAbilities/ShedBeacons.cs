/*
 * Removes the owner's link to one beacon that another entity has placed on it. The passive tries
 * to fire on every local update, but activation is allowed only while the owner's BeaconOwnerUIDs
 * list has entries. The local client takes the last UID in that list as the target, removes that
 * entity's beacon and sends the target. Remote clients read the target from the packet and do the
 * same removal.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using System.Linq;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ShedBeacons : Ability
    {
        public ShedBeacons(string name, AbilityType type, AbilityAlignment alignment,
                           float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
        }
        
        protected ShedBeacons(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
            :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        { }
        
        /// <summary>
        /// Returns false while the owner has no listed beacon owners, so the automatic attempt in
        /// UpdateLocalAbilityLogic does nothing.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            return ClientManager.EByID[OwnerUID].BeaconOwnerUIDs.Count > 0;
        }

        public override void Activate()
        {
            // Reset first so a target from an earlier activation is never reused or sent again.
            TargetUID = 0;
            Entity owner = ClientManager.EByID[OwnerUID];

            if (owner.BeaconOwnerUIDs.Count > 0)
            {
                TargetUID = owner.BeaconOwnerUIDs[owner.BeaconOwnerUIDs.Count - 1];
            }

            CommonActivate();

            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            // Skips the removal when no entity is registered under TargetUID, which includes the 0
            // left when the list was empty.
            if (ClientManager.EByID.Keys.Contains(TargetUID))
            {
                ClientManager.EByID[TargetUID].RemoveOwnedGeminiBeacon(OwnerUID);
            }
        }

        public override void UpdateLocalAbilityLogic()
        {
            TryActivate(false);

            base.UpdateLocalAbilityLogic();
        }

        public override void WriteUniqueActivationData()
        {
            // Only the target is replicated; ReadActivationPacket reads it back so ActivateRemote
            // acts on the same entity.
            WriteTarget();
        }

        public override void ReadActivationPacket()
        {
            ReadTarget();
        }

        public override Ability Clone()
        {
            return new ShedBeacons(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                                        GlobalCooldown, ID);
        }
    }
}
