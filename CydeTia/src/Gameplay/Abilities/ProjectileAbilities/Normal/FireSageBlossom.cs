/*
 * Fires a fixed burst of SageBlossomShot projectiles in three rings around ActivationPosition:
 * four outer petals, four inner petals offset between them, and eight outer-circle shots. Activate
 * builds the burst on the owner's client after base.Activate. ActivateRemote rebuilds the same
 * pattern on other clients, numbering each shot from ProjectileID and applying latency prediction.
 * The static and const values set each ring's count, radius and frequency, and both methods run
 * the same three loops with the same angles. CreateRemoteProjectile yields a single shot shaped
 * like an outer-circle shot at angle 0.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles.Normal;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireSageBlossom : ProjectileAbility
    {
        /// <summary>
        /// Frequency passed to each outer-circle shot. The petal frequencies are fractions of pi
        /// taken from MathUtil.
        /// </summary>
        public static float OuterCircleFrequency = 2.0943952f;
        public static float OuterPetalFrequency = MathUtil.PiOver6;
        public static float InnerPetalFrequency = MathUtil.PiOver3;
        public const float Lifetime = 6;

        /// <summary>
        /// Matches the shots spawned per activation: 4 outer petals + 4 inner petals + 8 outer
        /// circle = 16.
        /// </summary>
        public static byte NumProjectiles = 16;
        public static float TimeToMaxRadius = 3;
        public static float Speed = 12;
        /// <summary>
        /// Eight shots at pi/4 spacing cover a full turn.
        /// </summary>
        public const byte NumOuterCircle = 8;
        public const float OuterCircleRadius = 300;

        public const byte NumOuterPetal = 4;
        public const float OuterPetalRadius = 300;

        /// <summary>
        /// Inner petals use half the outer radius, 150 against 300.
        /// </summary>
        public const byte NumInnerPetal = 4;
        public const float InnerPetalRadius = 150;

        public FireSageBlossom(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
                                float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
                                float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown,
                    energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Activation triggers on ButtonWrapperState.Pressed, and the cooldown is flagged as
            // not modifiable.
            this.ActivationState = ButtonWrapperState.Pressed;
            this.IsSageAbility = true;
            this.CanModifyCooldown = false;
        }

        protected FireSageBlossom(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
                                  float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown,
                                  float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius,
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {

        }

        public override void Activate()
        {
            // base.Activate runs first; all shots are created after it returns.
            base.Activate();

            float runningAngle = 0;
            float angleBetweenComponents = MathHelper.PiOver2;

            // Outer petals at 0, pi/2, pi and 3pi/2. Each gets the petal count 4, radius 300 and
            // OuterPetalFrequency.
            for (int i = 0; i < NumOuterPetal; ++i)
            {
                SageBlossomShot temp = new SageBlossomShot(ref this.ActivationPosition, ref this.ActivationDirection, this.OwnerUID, this, runningAngle,
                                                           NumOuterPetal, OuterPetalRadius, OuterPetalFrequency);
                
                ClientManager.AddProjectile(temp);
                runningAngle += angleBetweenComponents;
            }
            // Inner petals start at pi/4 with the same quarter-turn step, giving pi/4, 3pi/4,
            // 5pi/4 and 7pi/4. They sit midway between the outer petals at half the radius.
            runningAngle = MathHelper.PiOver4;
            angleBetweenComponents = MathHelper.PiOver2;
            for (int i = 0; i < NumInnerPetal; ++i)
            {
                SageBlossomShot temp = new SageBlossomShot(ref this.ActivationPosition, ref this.ActivationDirection, this.OwnerUID, this, runningAngle,
                                                           NumInnerPetal, InnerPetalRadius, InnerPetalFrequency);
                ClientManager.AddProjectile(temp);
                runningAngle += angleBetweenComponents;
            }
            // The outer circle starts at pi/4 with a pi/4 step, giving pi/4 through 2pi; the last
            // angle points the same way as 0. These shots pass 0 as the count argument, unlike the
            // petals.
            runningAngle = MathHelper.PiOver4;
            angleBetweenComponents = MathHelper.PiOver4;
            for (int i = 0; i < NumOuterCircle; ++i)
            {
                // Shots created locally get no ID here; only the remote path assigns IDs.
                SageBlossomShot temp = new SageBlossomShot(ref this.ActivationPosition, ref this.ActivationDirection, this.OwnerUID, this, runningAngle,
                                                           0, OuterCircleRadius, OuterCircleFrequency);
                ClientManager.AddProjectile(temp);
                
                runningAngle += angleBetweenComponents;
            }

            // The sound plays once, after all shots are added.
            AudioManager.PlaySound3D(SBType.Ability, "rainbowBlossom", ref this.ActivationPosition, 1);
        }

        public override void ActivateRemote(float latency)
        {
            // Same loops and angles as Activate, but without base.Activate, and every shot also
            // gets an ID and prediction.
            float runningAngle = 0;
            float angleBetweenComponents = MathHelper.PiOver2;

            for (int i = 0; i < NumOuterPetal; ++i)
            {
                // The ID advances before each shot, so the shots take the consecutive values after
                // the received ProjectileID. The modulo wraps at 65535: starting from 65533, the
                // next IDs are 65534, 0, 1, and 65535 itself is never used.
                this.ProjectileID++;
                this.ProjectileID %= 65535;
                SageBlossomShot temp = new SageBlossomShot(ref this.ActivationPosition, ref this.ActivationDirection, this.OwnerUID, this, runningAngle,
                                                           NumOuterPetal, OuterPetalRadius, OuterPetalFrequency);
                temp.ID = this.ProjectileID;
                // Every shot is predicted from the same NetworkActivationTime and latency, so the
                // ring stays in shape.
                temp.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);

                ClientManager.AddProjectile(temp);
                runningAngle += angleBetweenComponents;
            }
            runningAngle = MathHelper.PiOver4;
            angleBetweenComponents = MathHelper.PiOver2;
            for (int i = 0; i < NumInnerPetal; ++i)
            {
                this.ProjectileID++;
                this.ProjectileID %= 65535;
                SageBlossomShot temp = new SageBlossomShot(ref this.ActivationPosition, ref this.ActivationDirection, this.OwnerUID, this, runningAngle,
                                                           NumInnerPetal, InnerPetalRadius, InnerPetalFrequency);
                temp.ID = this.ProjectileID;
                temp.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);

                ClientManager.AddProjectile(temp);
                runningAngle += angleBetweenComponents;
            }
            runningAngle = MathHelper.PiOver4;
            angleBetweenComponents = MathHelper.PiOver4;
            for (int i = 0; i < NumOuterCircle; ++i)
            {
                // Same increment-then-wrap step as the petal loops, continuing the sequence
                // through the eight circle shots.
                this.ProjectileID++;
                this.ProjectileID %= 65535;
                SageBlossomShot temp = new SageBlossomShot(ref this.ActivationPosition, ref this.ActivationDirection, this.OwnerUID, this, runningAngle,
                                                           0, OuterCircleRadius, OuterCircleFrequency);
                temp.ID = this.ProjectileID;
                temp.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);

                ClientManager.AddProjectile(temp);
                runningAngle += angleBetweenComponents;
            }

            AudioManager.PlaySound3D(SBType.Ability, "rainbowBlossom", ref this.ActivationPosition, 1);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Same arguments as an outer-circle shot at angle 0: count 0, OuterCircleRadius and
            // OuterCircleFrequency.
            return new SageBlossomShot(ref this.ActivationPosition, ref this.ActivationDirection, this.OwnerUID, this, 0,
                                                       0, OuterCircleRadius, OuterCircleFrequency);
        }

        public override Ability Clone()
        {
            // Uses the protected constructor, so max distance, global cooldown and ID carry over
            // into the copy.
            return new FireSageBlossom(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile, this.AccelerationRateOfProjectile,
                                          this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale, this.ProjectileDamage,
                                          this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown, this.EnergyCost, this.HeatCost,
                                          this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID);
        }
    }
}
