/*
 * Fires a ring of rockets spaced evenly around the owner after a charge, showing a growing, fading
 * crosshair during the charge. Locally each rocket is spawned on a circle around the activation
 * point while the direction is rotated by a fixed angle; remote clients rebuild the same ring with
 * consecutive projectile IDs and latency prediction. AI ships score when to charge or fire from
 * how close they and their target will be on the next step. The rotation step is precomputed once
 * at construction.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireNX180360 : ProjectileAbility
    {
        /// <summary>
        /// Passed to each NX180 rocket.
        /// </summary>
        public float Delay;
        public byte NumRockets;

        /// <summary>
        /// Rockets spawn this far from the activation point, plus the projectile's scale.
        /// </summary>
        private const float ShotOffsetRadius = 25f;
        /// <summary>
        /// The crosshair scales to this size at full charge, and the AI's distance score reaches
        /// zero here.
        /// </summary>
        private const float ChargeRadius = 500f;

        /// <summary>
        /// Sine and cosine of the step angle between rockets, computed once in the protected
        /// constructor.
        /// </summary>
        private float Sin;
        private float Cos;
        private AttachedModel Model;

        public FireNX180360(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload, float delay, byte numRockets)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed,
                pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Delay = delay;
            NumRockets = numRockets;

            IsRocketAbility = true;
            IsAEAbility = true;
        }

        protected FireNX180360(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance,
            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload, float globalCooldown, float delay, byte numRockets, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance,
                pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload,
                globalCooldown, ID)
        {
            Delay = delay;
            NumRockets = numRockets;

            // Range and lifetime in frames are both cut to about a third.
            MaxDistanceOfProjectile *= 0.3333f;
            _LifetimeOfProjectileInFrames = LifetimeOfProjectileInFrames * 0.3333f;
            
            // With NumRockets 6 the step is 2π/6, so the rockets sit 60 degrees apart.
            float angle = 2f * (float)(Math.PI / NumRockets);
            this.Sin = (float)Math.Sin((double)angle);
            this.Cos = (float)Math.Cos((double)angle);
        }

        public override void Activate()
        {
            // The loop below rotates ActivationDirection in place, so it is saved here and
            // restored before the packet is written.
            Vector2 baseDirection = ActivationDirection;

            Vector2 spawnPosition;
            float radius = ShotOffsetRadius + ProjectileScale;

            for (int i = 0; i < NumRockets; i++)
            {
                spawnPosition = (ActivationPosition + ActivationDirection * radius);

                // Rockets alternate the last flag, with even-indexed ones getting true.
                ClientManager.AddProjectile(new NX180(OwnerUID, ref spawnPosition, ref ActivationDirection, this, Delay, i % 2 == 0));

                ActivationDirection = MathUtil.RotateVector2(ActivationDirection, Cos, Sin);
            }

            CommonActivate();
            ActivationDirection = baseDirection;

            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            //ApplyPredictionToProjectileTime() effectively makes it so that the adjustment for each succeeding projectile is less and less
            //Thus I need to do this here.
            AdjustProjectileIDForChargedAbility(NumRockets);

            // Uses the same ring layout as Activate so remote rockets match the local ones.
            Vector2 spawnPosition;
            float radius = ShotOffsetRadius + ProjectileScale;

            for (int i = 0; i < NumRockets; i++)
            {
                spawnPosition = (ActivationPosition + ActivationDirection * radius);

                NX180 rocket = new NX180(OwnerUID, ref spawnPosition, ref ActivationDirection, this, Delay, i % 2 == 0);

                // Each rocket takes the current ID, which then steps by one so the ring gets
                // consecutive IDs.
                rocket.ID = ProjectileID;

                rocket.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

                ClientManager.AddProjectile(rocket);

                ActivationDirection = MathUtil.RotateVector2(ActivationDirection, Cos, Sin);

                ProjectileID++;
                // The modulo wraps IDs within 0 to 65534.
                ProjectileID %= UInt16.MaxValue;
            }

            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "nx180360Release", ref ActivationPosition, 1f);
        }

        public override void BeginChargeIndicator(IANode node)
        {
            base.BeginChargeIndicator(node);

            // One full turn over the maximum charge time at 60 per second; with a 2 second charge
            // that is 2π / 120 per frame.
            float rotSpeed = MathUtil.TwoPi * (1f / (ChargingAbility.MaxChargeTime * 60f));

            Model = ClientManager.AddAttachedModel(node, SimpleModelManager.CrossHair,
                ClientManager.EByID[OwnerUID].Faction.Tint, BlendType.Additive, Single.MaxValue, 1f, 1f, 1f, 1f, 0f,
                1f, 0f, 0f, 0f, 0f, rotSpeed, 0f, 1f, false, 0.35f);
        }

        public override void UpdateChargeIndicator(IANode node, float chargeRatio)
        {
            base.UpdateChargeIndicator(node, chargeRatio);
            // Keeps the indicator on the owner while it charges.
            node.SetPosition(ClientManager.EByID[OwnerUID].Position2D);

            if (Model != null)
            {
                // At a charge ratio of 0.4 the crosshair is 200 wide and 0.6 opaque; it grows and
                // fades as the charge builds.
                Model.ScaleStart = chargeRatio * ChargeRadius;
                Model.ScaleEnd = Model.ScaleStart;
                Model.AlphaStart = 1f - chargeRatio;
                Model.AlphaEnd = Model.AlphaStart;
            }
        }

        public override void EndChargeIndicator(IANode node)
        {
            base.EndChargeIndicator(node);
            // Dropping the model reference stops UpdateChargeIndicator from changing it after the
            // charge ends.
            Model = null;
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scores zero unless the AI has a target and an aggressive strategy.
            if (ai.TargetUID != 0 && ai.ActiveStrategy == AIStrategy.Aggressive)
            {
                var target = ClientManager.EByID[ai.TargetUID];
                float predTime = ChargingAbility.MaxChargeTime;
                MathUtil.LerpMean(0.5f, 1.5f, ClientManager.Rand.NextFloat(), (int)(ai.Piloting * 5f + 0.5f));

                // Projects each ship forward along its velocity direction, with the step limited
                // to its top speed.
                Vector2 targeTTime = target.Position2D + target.VelocityDirection * MathHelper.Min(target.VelocityMagnitude, target.GetTopSpeed());
                Vector2 ourTime = ai.Position2D + ai.VelocityDirection * MathHelper.Min(ai.VelocityMagnitude, ai.GetTopSpeed());
                var distance = (targeTTime - ourTime).Length();

                // A predicted gap of 125 gives 1 - sqrt(0.25) = 0.5; gaps of ChargeRadius or more
                // give 0.
                return (float)Math.Max(0f, 1 - Math.Sqrt(distance / ChargeRadius));
            }

            return 0f;
        }


        public override Projectile CreateRemoteProjectile()
        {
            // Builds a single rocket from the packet state with the alternating flag set to false.
            return new NX180(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Delay, false);
        }

        public override Ability Clone()
        {
            return new FireNX180360(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost,
                ShieldCost, HullCost, MaxPayload, GlobalCooldown, Delay, NumRockets, ID);
        }
    }
}
