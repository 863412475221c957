/*
 * Keeps a friction field around the owning ship for as long as it lasts, sized to the ship's hull
 * plus a fixed margin, and shows a looping distortion sprite on it. Only the protected
 * constructor, which Clone uses, subscribes to the spawn event. OnSpawn then calls TryActivate for
 * the owner, and only on the client where the owner is local. Activate and ActivateRemote both
 * build the field through CommonActivate, but only Activate goes on into the base activation.
 * Dispose removes the spawn handler that the protected constructor adds.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class MinorDampeningField : Ability
    {
        /// <summary>
        /// Added to the owner's hull scale to get the field radius, so a hull scale of 50 gives a
        /// field radius of 250.
        /// </summary>
        public const float AdditionalRadius = 200;

        // Field that changes how the ship moves when they are in the area of effect of this ability
        public float Friction;

        public MinorDampeningField(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, 
            float friction)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Friction = friction;
        }

        protected MinorDampeningField(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id, float friction)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload,
            globalCooldown, id)
        {
            Friction = friction;
            // Only this constructor sets these two flags and the spawn subscription, so an
            // instance built with the public constructor does not activate itself on spawn.
            DoActivationCostLogic = false;
            DisabledActivateEnabled = true;
            EventManager.OnSpawn += OnSpawn;
        }

        public override void Activate()
        {
            CommonActivate();

            // The base activation runs only on the casting client; ActivateRemote stops once the
            // field exists locally.
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            CreateField(ClientManager.EByID[OwnerUID], Vector2.Zero, 1f, 1f);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            // The radius is the owner's hull scale plus AdditionalRadius, and a lifetime of
            // float.MaxValue keeps the field from running out on a timer; the field is tied to the
            // owner entity so it follows the ship.
            Field field = new Field(FieldType.Null, false, false, OwnerUID, ID,
                float.MaxValue, ((ClientManager.EByID[OwnerUID] as Ship).Hull.Scale + AdditionalRadius),
                1, ClientManager.EByID[OwnerUID], null,
                null, null, Color.White, "", new FieldEffect[]
                {
                    new FrictionFieldEffect(Friction, 0f, 1,1,0,0)
                });


            ClientManager.ActiveFields.AddLast(field);

            // The sprite is attached to the field just created and given a float.MaxValue
            // duration, so the distortion shows wherever the field is.
            ClientManager.AddAnimatedSprite(
                "friction", AnimationType.Loop, BlendType.Distortion,
                new Color(255, 255, 255), 50, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f,
                float.MaxValue, 1.0f, 1.0f, 0, 0, 0, 0, 0.025f,
                field, 0);
        }

        public void OnSpawn(ushort spawnUID)
        {
            // Every instance hears every spawn, so the UID check stops other ships' spawns from
            // triggering this one, and the IsLocal check leaves activation to the client that
            // controls the owner.
            if (OwnerUID == spawnUID)
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                if (owner.IsLocal == 1)
                {
                    TryActivate(false);
                }
            }
        }

        public override Ability Clone()
        {
            return new MinorDampeningField(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Friction);
        }

        public override void Dispose()
        {
            // Pairs with the subscription in the protected constructor; without it a disposed
            // instance would keep reacting to spawns.
            EventManager.OnSpawn -= OnSpawn;
            base.Dispose();
        }
    }
}
