/*
 * Event action that resolves two target sets and attaches the first attachee entity to the first
 * attach-to entity at the named node. Any entity already at that node is prepared for removal
 * before the new one is attached.
 */
namespace CydeTia.Gameplay.EventSystem.Actions {
    using Entities;
    using Missions;
    using Audio;
    using Graphics.ThreeDimensional.ParticleSystem;
    using Graphics.ThreeDimensional.Sprite3D;
    using Graphics.ThreeDimensional.LineSystem;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Microsoft.Xna.Framework;
    using Util;
    using Items.Equip;
    using GameStateManagement.Screens.UIScreens.HudScreens;
    using Items;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
    using Buffs;
    using Items.Stat;
    using Gameplay.Abilities;
    using Entities.Ships.AIShips.SuperEntities;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters;

    public class AAttachEntity : EventAction {

        public ETargets Attachee;
        public ETargets AttachTo;
        public string NodeName;
        
        public AAttachEntity(ETargets attachee, ETargets attachTo, string nodeName) {
            Attachee = attachee;
            AttachTo = attachTo;
            NodeName = nodeName;
        }

        public override void DoActionLocal() {
            // Both target sets are resolved before their counts are checked. Only the first UID of
            // each set is used, and if either set is empty nothing happens.
            Attachee.GetTargets();
            AttachTo.GetTargets();
            if(Attachee.TargetUIDs.Count > 0 && AttachTo.TargetUIDs.Count > 0) {
                Entity attachTo = ClientManager.EByID[AttachTo.TargetUIDs[0]];
                Entity existingAttached = attachTo.GetAttachedEntity(NodeName);
                // The old occupant is prepared for removal before AttachEntity runs, so the node
                // does not end up with two entities.
                if(existingAttached != null) {
                    existingAttached.PrepareEntityForRemoval();
                }
                attachTo.AttachEntity(ClientManager.EByID[Attachee.TargetUIDs[0]], NodeName);
            }
        }

        public override EventAction Clone() {
            // The clone is given the same Attachee and AttachTo values and node name.
            return new AAttachEntity(Attachee, AttachTo, NodeName);
        }

        public override string ToString() {
            return "[AAttachEntity] - Attachee: " + ETargets.ToString(Attachee) + ", AttachTo: " + ETargets.ToString(AttachTo) + ", NodeName: " + NodeName;
        }
    }
}
