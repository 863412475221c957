/*
 * Drops a charged bomb whose size, damage, blast radius and fuse length scale with how far the
 * ability was charged. DoChargeRatioLogic turns ChargeRatio into the ability's projectile values
 * just before each bomb is created. This happens locally in Activate, and on other clients in
 * ActivateRemote after the charge ratio has been read from the packet. The AI scores activating
 * and charging the same way: by how close the target is predicted to be when the fuse runs out.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Projectiles.Mines;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Util;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using System;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;


namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireTimeBomb : ProjectileAbility
    {
        /// <summary>
        /// Passed to every TimeBomb this ability creates.
        /// </summary>
        private const float Friction = .985f;

        /// <summary>
        /// How big the projectile will be
        /// </summary>
        public float MinScale;
        /// <summary>
        /// How big the projectile will be
        /// </summary>
        public float MaxScale;
        /// <summary>
        /// How long before it explodes.
        /// </summary>
        public float MinTime;
        /// <summary>
        /// How long before it explodes.
        /// </summary>
        public float MaxTime;
        /// <summary>
        /// How much area of effect
        /// </summary>
        public float MinRadius;
        /// <summary>
        /// How much area of effect
        /// </summary>
        public float MaxRadius;

        /// <summary>
        /// How much damage it does to a single target
        /// </summary>
        public float MinDamage;
        /// <summary>
        /// How much damage it does to a single target
        /// </summary>
        public float MaxDamage;

        private string Lighting;

        public FireTimeBomb(string name, float pMaxSpeed, string pAnimationName, string pLighting, float cooldown, float energyCost, 
            float heatCost, byte maxPayload, float minScale, float maxScale, float minTime, float maxTime, ushort minRadius, 
            ushort maxRadius, float minDamage, float maxDamage)
            : base(name, AbilityType.Movement, AbilityAlignment.Hostile, minTime, 0f, pMaxSpeed, minScale, minDamage, minRadius, 
            pAnimationName, cooldown, energyCost, heatCost, 0f, 0f, maxPayload)
        {
            IsMineAbility = true;
            IsAEAbility = true;

            MinScale = minScale;
            MaxScale = maxScale;
            MinTime = minTime;
            MaxTime = maxTime;
            MinRadius = minRadius;
            MaxRadius = maxRadius;
            MinDamage = minDamage;
            MaxDamage = maxDamage;

            Lighting = pLighting;
        }

        protected FireTimeBomb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, 
            float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, string pLighting, float cooldown, 
            float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID,
            float minScale, float maxScale, float minTime, float maxTime, float minRadius, float maxRadius, float minDamage, float maxDamage)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, 
            pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            MinScale = minScale;
            MaxScale = maxScale;
            MinTime = minTime;
            MaxTime = maxTime;
            MinRadius = minRadius;
            MaxRadius = maxRadius;
            MinDamage = minDamage;
            MaxDamage = maxDamage;

            Lighting = pLighting;
        }

        public override void Activate()
        {
            // Must run before the bomb is made, so the bomb is built from the charged values.
            DoChargeRatioLogic();

            ClientManager.AddProjectile(new TimeBomb(OwnerUID, this, Friction, Lighting));

            base.Activate();

            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            AdjustProjectileIDForChargedAbility(1);
            // ChargeRatio here is the value read from the packet, so a remote bomb matches the
            // sender's charge.
            DoChargeRatioLogic();

            TimeBomb tb = new TimeBomb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, Lighting);
            tb.ID = ProjectileID;
            tb.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(tb);

            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "timeBombRelease", ref ActivationPosition, 1f);
        }

        private void DoChargeRatioLogic()
        {
            // Each value is a linear blend by ChargeRatio; with MinDamage 100, MaxDamage 300 and
            // ratio 0.5, damage is 200.
            ProjectileScale = MathHelper.Lerp(MinScale, MaxScale, ChargeRatio);
            ProjectileDamage = MathHelper.Lerp(MinDamage, MaxDamage, ChargeRatio);
            // The radius is truncated to ushort: blending 100 and 151 at ratio 0.5 gives 125.5,
            // which is stored as 125.
            ProjectileImpactRadius = (ushort)MathHelper.Lerp(MinRadius, MaxRadius, ChargeRatio);
            LifetimeOfProjectile = MathHelper.Lerp(MinTime, MaxTime, ChargeRatio);
        }

        public override void WriteUniqueActivationData()
        {
            base.WriteUniqueActivationData();

            // The charge ratio follows the base data, and ReadActivationPacket reads it back in
            // that same position.
            WriteChargeRatio();
        }

        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();

            ReadChargeRatio();
        }

        public override Projectile CreateRemoteProjectile()
        {
            TimeBomb tb = new TimeBomb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, Lighting);
            return tb;
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float shouldActivateValue = 0f;

            // A TargetUID of 0 is treated as no target and scores 0.
            if (ai.TargetUID != 0)
            {
                Entity e = ClientManager.EByID[ai.TargetUID];

                // These are the same blends as in DoChargeRatioLogic, so the score reflects the
                // bomb the current charge would make.
                float estimatedTime = MathHelper.Lerp(MinTime, MaxTime, ChargeRatio);
                float estimatedRadius = MathHelper.Lerp(MinRadius, MaxRadius, ChargeRatio);

                Vector2 estimatedEnemyPosition = new Vector2();
                // The target's position is projected forward by the fuse time at its current
                // velocity.
                estimatedEnemyPosition.X = e.Position2D.X + (e.Velocity2D.X * estimatedTime);
                estimatedEnemyPosition.Y = e.Position2D.Y + (e.Velocity2D.Y * estimatedTime);

                Vector2 delta = new Vector2();
                // The distance is measured from the AI ship's own position.
                delta.X = ai.Position2D.X - estimatedEnemyPosition.X;
                delta.Y = ai.Position2D.Y - estimatedEnemyPosition.Y;

                float distance = (float)Math.Sqrt(delta.X * delta.X + delta.Y * delta.Y);

                // Example: a predicted distance of 150, radius 300 and OneMinusPiloting 0 give 1 −
                // 0.5³ = 0.875; at or past the widened radius the score is 0.
                shouldActivateValue = (float)Math.Max(1f - (float)Math.Pow(distance / (estimatedRadius * (1 + ai.OneMinusPiloting)), 3), 0f);
            }

            return shouldActivateValue;
        }

        public override Ability Clone()
        {
            return new FireTimeBomb(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Lighting, Cooldown, EnergyCost, HeatCost,
                ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, MinScale, MaxScale, MinTime, MaxTime, MinRadius, MaxRadius, MinDamage, MaxDamage);
        }
    }
}
