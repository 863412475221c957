/*
 * Guardian is a passive ability that strengthens allies near its owner: any allied entity, other
 * than the owner, that stands inside Radius of a living owner has its incoming direct damage
 * scaled by DamageMultiplier. Only the protected constructor, which Clone uses, subscribes to the
 * spawn and damage events, and Dispose removes both handlers. When the local owner spawns, OnSpawn
 * triggers activation. Activation, local or remote, attaches a field of size Radius and a
 * crosshair model to the owner, so the area is visible on every client.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Fields;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class Guardian : Ability
    {
        public float Radius;
        public float DamageMultiplier;

        public Guardian(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float radius, float damageMultiplier)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            DamageMultiplier = damageMultiplier;
        }
        /// <summary>
        /// Used by Clone; per-owner copies skip activation costs, may activate while disabled, and
        /// hook the global events, which Dispose must unhook.
        /// </summary>
        protected Guardian(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float radius, float damageMultiplier)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            DamageMultiplier = damageMultiplier;
            DoActivationCostLogic = false;
            DisabledActivateEnabled = true;

            EventManager.OnSpawn += OnSpawn;
            EventManager.ModifyDirectDamage += ModifyDirectDamage;
        }

        #region Activation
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
            // The position and ratio passed here are unused, because CreateField always centres on
            // the owner.
            CreateField(ClientManager.EByID[OwnerUID], Vector2.Zero, 1, 1);
        }
        #endregion
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // The field is tied to the owner entity with float.MaxValue as its duration and Radius
            // as its size; every argument of this method is ignored.
            Field f = new Field(FieldType.Null, true, false, OwnerUID, ID, float.MaxValue, Radius, 1, (IAnimated)ClientManager.EByID[OwnerUID], null, null, null, Color.White, "");
            ClientManager.ActiveFields.AddLast(f);
            ClientManager.AddAttachedModel(f, SimpleModelManager.CrossHair, BuffManager.E_FortifyStructures.Tint, BlendType.Additive, float.MaxValue, Radius, Radius, 1, 0.1f, .1f, 1, 0, 0, 0, 0, .01f, 0, 1, false, .35f);
        }

        #region Logic
        /// <summary>
        /// Returns the damage and also writes it back through the ref parameter. The owner's own
        /// damage is never changed, so the aura only helps others.
        /// </summary>
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (recieverUID == OwnerUID)
                return damage;
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity reciever = ClientManager.EByID[recieverUID];
            // A dead owner (Live other than 1) gives no protection.
            if (owner.Live == 1)
            {
                Vector2 diff;
                diff.X = owner.Position2D.X - reciever.Position2D.X;
                diff.Y = owner.Position2D.Y - reciever.Position2D.Y;
                // Squared distances are compared so no square root is needed; with Radius 10, a
                // receiver 6 units away gives 36 < 100 and 50 damage with a 0.8 multiplier becomes
                // 40.
                float sqDiff = diff.X * diff.X + diff.Y * diff.Y;
                if (sqDiff < Radius * Radius && !owner.EntityIsEnemySmart(reciever))
                {
                    damage = damage * DamageMultiplier;
                }
            }
            return damage;
        }

        public void OnSpawn(ushort spawnUID)
        {
            // Only the client that owns this entity activates, so the aura starts once per spawn
            // and reaches other clients through the normal activation path.
            if (OwnerUID == spawnUID && ClientManager.EByID[OwnerUID].IsLocal == 1)
                TryActivate(false);
        }
        #endregion

        public override Ability Clone()
        {
            return new Guardian(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Radius, DamageMultiplier);
        }

        public override void Dispose()
        {
            EventManager.OnSpawn -= OnSpawn;
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            base.Dispose();
        }
    }

}
