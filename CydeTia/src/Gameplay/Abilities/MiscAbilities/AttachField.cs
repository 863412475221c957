/*
 * Defines a toggle ability with no costs and a float.MaxValue cooldown. On activation it asks a
 * supplied predicate which of the owner's hull attach nodes qualify, builds one field per
 * qualifying node through a supplied factory delegate, and appends each field to the client's
 * active field list. Enemy and friendly hits share one optional entity callback, and projectile
 * hits share another. Each local update resolves hits, writes the tick hit packet and clears the
 * hit lists, in that order, before the base update runs.
 */
namespace CydeTia.Gameplay.Abilities.MiscAbilities
{
    using System;
    using Microsoft.Xna.Framework;

    using CydeTia.Util;
    using CydeTia.Util.DataStructures;

    using CydeTia.Audio;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Fields;
    using CydeTia.Gameplay.Projectiles;
    using CydeTia.Graphics.ThreeDimensional.Models;
    using CydeTia.Interfaces;

    public class AttachField : Ability
    {
        /// <summary>
        /// Receives an attach node name. Returning true spawns a field at that node.
        /// </summary>
        public InstanceBool<String> ValidAttach;
        /// <summary>
        /// Factory that receives this ability, the node's 2D position and a radius, and returns the
        /// field to register.
        /// </summary>
        public TripleInstanceOut<Ability, Vector2, float, Field> CreateFieldLogic;
        public InstanceMethod<Entity> HitLogic;
        public InstanceMethod<Projectile> ProjectileHitLogic;

        public AttachField(String name, InstanceBool<String> validAttach, TripleInstanceOut<Ability, Vector2, float, Field> createFieldLogic,
            InstanceMethod<Entity> hitLogic = null, InstanceMethod<Projectile> projectileHitLogic = null)
            : base(name, AbilityType.Toggle, AbilityAlignment.Neutral, float.MaxValue, 0f, 0f, 0f, 0f, 0)
        {
            ValidAttach = validAttach;
            CreateFieldLogic = createFieldLogic;
            HitLogic = hitLogic;
            ProjectileHitLogic = projectileHitLogic;
        }
        protected AttachField(ushort id, String name, InstanceBool<String> validAttach, TripleInstanceOut<Ability, Vector2, float, Field> createFieldLogic,
            InstanceMethod<Entity> hitLogic = null, InstanceMethod<Projectile> projectileHitLogic = null)
            : base(name, AbilityType.Toggle, AbilityAlignment.Neutral, float.MaxValue, 0f, 0f, 0f, 0f, 0, 0f, id)
        {
            ValidAttach = validAttach;
            CreateFieldLogic = createFieldLogic;
            HitLogic = hitLogic;
            ProjectileHitLogic = projectileHitLogic;
        }

        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Hull hull = owner.GetHull();
            // Walking the sorted key list fixes the order in which fields are created and added.
            foreach (String attachNodeName in hull.SortedAttachNodeKeys)
            {
                if (ValidAttach(attachNodeName))
                {
                    // The node's approximate surface area is passed in the radius argument, and
                    // the duration ratio is fixed at 1.
                    CreateField(hull.EntityAttachNodes[attachNodeName], hull.EntityAttachNodes[attachNodeName].GetPosition2D(), 1f, hull.EntityAttachNodes[attachNodeName].GetApproximateSurfaceArea());
                }
            }
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            // Only the position and radius reach the factory. The target and durationLeftRatio
            // arguments are not used here.
            ClientManager.ActiveFields.AddLast(CreateFieldLogic(this, position, radius));
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Hits must be resolved before the packet is written, and the packet must be written
            // before the lists are cleared. Clearing first would send an empty hit packet.
            DoLocalHitLogic();
            WriteTickHitPacket();
            ClearHitLists();
            base.UpdateLocalAbilityLogic();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            if (HitLogic != null)
            {
                // Does nothing when no entity callback was supplied.
                HitLogic(ClientManager.EByID[entityUID]);
            }
        }

        public override void OnFriendlyHit(ushort entityUID)
        {
            // Friendly entities get exactly the same treatment as enemies.
            OnEnemyHit(entityUID);
        }

        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            if (ProjectileHitLogic != null)
            {
                ProjectileHitLogic(projectile);
            }
        }

        public override void OnFriendlyProjectileHit(Projectile projectile)
        {
            // Friendly projectiles are routed to the same projectile callback as enemy ones.
            OnEnemyProjectileHit(projectile);
        }

        public override float ShouldActivateUniqueLogic(Entities.Ships.AIShips.AIShip ai)
        {
            // Returns a constant 9999, regardless of the AI's state.
            return 9999;
        }

        public override Ability Clone()
        {
            // The clone keeps the same delegate instances as this ability.
            return new AttachField(ID, Name, ValidAttach, CreateFieldLogic, HitLogic, ProjectileHitLogic);
        }
    }
}
