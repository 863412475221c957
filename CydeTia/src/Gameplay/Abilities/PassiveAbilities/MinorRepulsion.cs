/*
 * Keeps a permanent gravity field with negated Mass on the owning ship. OnSpawn calls TryActivate
 * on the owner's local client whenever the owner spawns. Activate and ActivateRemote both go
 * through CommonActivate, so local and remote clients build the same field and sprite. The
 * id-taking constructor used by Clone subscribes to OnSpawn and turns off cost handling, and
 * Dispose unsubscribes before the base cleanup runs.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class MinorRepulsion : Ability
    {
        /// <summary>
        /// Field strength, which is passed negated to the GravityFieldEffect.
        /// </summary>
        public float Mass;

        public MinorRepulsion(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float mass) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.Mass = mass;
        }
        protected MinorRepulsion(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float mass) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.Mass = mass;
            this.DoActivationCostLogic = false;
            this.DisabledActivateEnabled = true;
            EventManager.OnSpawn += OnSpawn;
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
            this.CreateField(entity, Vector2.Zero, 1f, 1f);
        }
        /// <summary>
        /// Adds a field that lasts float.MaxValue and spans the owner's bounding radius. The owner
        /// entity is passed as its target, and the field carries a single gravity effect.
        /// </summary>
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            ClientManager.ActiveFields.AddLast(new Field(
                FieldType.Null,
                false,
                false,
                OwnerUID,
                ID,
                float.MaxValue,
                ClientManager.EByID[OwnerUID].BoundingSphere.Radius,
                1,
                ClientManager.EByID[OwnerUID],
                null,
                null,
                null,
                Color.White,
                "",
                new FieldEffect[] {
                    new GravityFieldEffect(-this.Mass, 0, 1, 1, 0, 0)
                    }
                    ));
            // Adds an orange additive sprite on the owner, also with a float.MaxValue lifetime.
            ClientManager.AddAnimatedSprite("attract", AnimationType.Stop, BlendType.Additive, new Color(255, 160, 80), 180, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, float.MaxValue, 3.5f, 3.5f, 0, 0, 0, 0, 0, ClientManager.EByID[OwnerUID], 0);
        }

        public void OnSpawn(ushort spawnUID)
        {
            if (OwnerUID == spawnUID)
            {
                Entity entity = ClientManager.EByID[OwnerUID];
                // Only the owner's local client starts the activation.
                if (entity.IsLocal == 1)
                {
                    this.TryActivate(false);
                }
            }
        }

        public override Ability Clone()
        {
            return new MinorRepulsion(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Mass);
        }
        public override void Dispose()
        {
            EventManager.OnSpawn -= OnSpawn;

            base.Dispose();
        }
    }
}
