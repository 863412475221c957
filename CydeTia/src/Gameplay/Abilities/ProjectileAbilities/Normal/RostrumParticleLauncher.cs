/*
 * Runs a charged shot: while charging, an IANode marks where the particle will land, and Activate
 * fires a RostrumParticle whose lifetime grows with the charge. BeginChargeIndicator attaches a
 * looping circle, a crosshair and a line from the owner to the node. UpdateChargeIndicator then
 * moves the node to the landing point for the current charge ratio. Activate turns the charge into
 * LifetimeOfProjectile, spawns the particle, and gives the held circle sprite a fade that lasts
 * the flight plus the freeze-nova time. BeginChargeIndicator must run before Activate, because
 * Activate uses CircleSprite and then clears it.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Gameplay.Projectiles.SpecialCases;
using CydeTia.Gameplay.Projectiles.Mines;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal {
    public class RostrumParticleLauncher : ProjectileAbility {

        /// <summary>
        /// MinLifetime and MaxLifetime bound the projectile lifetime; the charge ratio blends
        /// between them.
        /// </summary>
        public float MinLifetime;
        public float MaxLifetime;
        /// <summary>
        /// Tint colours every indicator and is also what GetTint returns.
        /// </summary>
        public Color Tint;

        /// <summary>
        /// Held only from BeginChargeIndicator until Activate, which sets the sprite's fade-out and
        /// then drops the reference.
        /// </summary>
        AnimatedSprite CircleSprite;

        public RostrumParticleLauncher(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale,
                float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                float minLifetime, float maxLifetime, Color tint)
              : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload) {
            this.MinLifetime = minLifetime;
            this.MaxLifetime = maxLifetime;
            this.Tint = tint;
        }

        protected RostrumParticleLauncher(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale,
                float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                float globalCooldown, ushort ID, float minLifetime, float maxLifetime, Color tint)
              : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID) {

            this.MinLifetime = minLifetime;
            this.MaxLifetime = maxLifetime;
            this.Tint = tint;
        }

        public override void BeginChargeIndicator(IANode node) {
            node.Radius = ProjectileImpactRadius;
            //line from center of ship to child node
            //expanding circle indicating range/impact point
            CircleSprite = ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, Tint, 255, 
                ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 10f, float.MaxValue, 1, 1, 0, 0, 0, 0, 0.075f, node, 0);

            //impact point cross hair
            ClientManager.AddAnimatedSprite("crossHair", AnimationType.Loop, BlendType.Additive, Tint, 255, 
                ref TDManager.ScaleAlphaRotationZero, 0.25f, ref TDManager.ScaleAlphaRotationZero, 0.25f, float.MaxValue, 
                0.175f, 0.175f, 0, 0, 0, 0, 0.075f, node, 0);

            //line from parent to this one
            LineBatch.AddAttachedLine(node, ClientManager.EByID[OwnerUID], 2, float.MaxValue, Tint,
                                    LineDataManager.Solid, 1f, 1f, 1f, true, 0f);
        }

        public override void UpdateChargeIndicator(IANode node, float chargeRatio) {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The landing point lies along the facing direction at speed cap × blended lifetime ×
            // 60. For example, speed 5 with Min 0.5, Max 2 and charge 0.5 gives a lifetime of 1.25
            // and a distance of 5 × 1.25 × 60 = 375.
            Vector2 xz = owner.Position2D + owner.GetFaceDirection() * SpeedCapOfProjectile * MathHelper.Lerp(MinLifetime, MaxLifetime, chargeRatio) * 60f;
            // The 2D Y component maps onto the world Z axis.
            node.Position.X = xz.X;
            node.Position.Z = xz.Y;
        }

        public override void Activate() {
            // This overwrites the shared lifetime field, and Clone copies the latest value.
            LifetimeOfProjectile = MathHelper.Lerp(MinLifetime, MaxLifetime, ChargeRatio);
            ClientManager.AddProjectile(new RostrumParticle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, 1.5f));
            // The circle fades over the particle's flight plus RostrumManager.TFreezeNovaDuration.
            CircleSprite.OutTransitionDuration = LifetimeOfProjectile + RostrumManager.TFreezeNovaDuration;
            // The reciprocal is kept in step with the new duration.
            CircleSprite.OutTransitionDurationReciprocal = 1f / CircleSprite.OutTransitionDuration;
            CircleSprite = null;
        }

        public override Color GetTint() {
            return Tint;
        }

        public override Ability Clone() {
            // Clone keeps the charge range and tint, so copies build the same indicators.
            return new RostrumParticleLauncher(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, MaxSpeedOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage,
                                  ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, MinLifetime, MaxLifetime, Tint);
        }
    }
}
