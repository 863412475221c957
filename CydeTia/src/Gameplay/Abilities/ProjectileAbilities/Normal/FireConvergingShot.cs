/*
 * Fires two projectiles that leave at plus and minus the launch angle from the aim direction and
 * are pulled back toward the aim line by a constant sideways acceleration, so they cross again at
 * a distance set by the charge. The public constructor derives the trig values, the
 * range-independent part of that acceleration and a distance-to-seconds factor once. Activate,
 * ActivateRemote, the charge indicator and the AI helpers all turn ChargeRatio into a travel
 * distance with the same Lerp and reuse those values. The caster builds both shots and writes an
 * activation packet; other clients read the packet and rebuild the same pair with IDs and latency
 * prediction.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireConvergingShot : ProjectileAbility
    {
        public const float MinMultiplier = 0.5f,
            MaxMultiplier = 2.0f;

        /// <summary>
        /// Cos and Sin are of the launch angle; GIgnoringDistance is speed squared times sin(2 *
        /// angle), which, divided by a travel distance, gives the sideways acceleration.
        /// </summary>
        public float Cos, Sin,  GIgnoringDistance,
            Speed, LifetimeMultiplier,
            MinDistance, MaxDistance; // for charge ability only
        public Vector2 ActivationVelocity; // Used for remote castings

        /// <summary>
        /// Held between BeginChargeIndicator and EndChargeIndicator so the circle can be handed its
        /// fade-out time and then let go.
        /// </summary>
        private AnimatedSprite Sprite; // For targeting circle only

        public FireConvergingShot(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage,
            ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float speed, float minDistance, float maxDistance, float launchAngle)
            : base(name, type, alignment, 
                pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
                cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Cos = (float)Math.Cos(launchAngle);
            Sin = (float)Math.Sin(launchAngle);
            Speed = speed;
            // This is the projectile range formula R = v² sin(2θ) / g solved for g, so g =
            // GIgnoringDistance / R. Speed 10 and angle 0.3 rad give 100 * sin(0.6) ≈ 56.5; at a
            // distance of 600, each shot accelerates about 0.094 per frame back toward the aim
            // line.
            GIgnoringDistance = speed * speed * (float)Math.Sin(2.0f * launchAngle);

            // Forward speed along the aim line is Speed * Cos per frame, so distance *
            // LifetimeMultiplier is the flight time in seconds at 60 frames a second. With speed
            // 10 and angle 0.3, 600 units take 600 / 9.55 ≈ 62.8 frames, about 1.05 s. That is
            // also how long the sideways speed of 2.955 takes to reverse fully under 0.094 per
            // frame.
            LifetimeMultiplier = 1.0f / (Cos * Speed * 60);
            MinDistance = minDistance;
            MaxDistance = maxDistance;
            // This default lifetime uses the halfway distance; each activation computes its own
            // lifetime from the charge ratio.
            LifetimeOfProjectile = MathHelper.Lerp(minDistance, maxDistance, 0.5f) * LifetimeMultiplier;

            IsAEAbility = true;
        }

        protected FireConvergingShot(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
            ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort ID, float speed, float cos, float sin, float g, float lifetimeMultiplier,
            float minDistance, float maxDistance)
            : base(name, type, alignment,
                pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
                cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload,
                globalCooldown, ID)
        {
            Cos = cos;
            Sin = sin;
            GIgnoringDistance = g;
            Speed = speed;
            MinDistance = minDistance;
            MaxDistance = maxDistance;
            LifetimeMultiplier = lifetimeMultiplier;
        }

        public override void Activate()
        {
            float distanceTravel = MathHelper.Lerp(MinDistance, MaxDistance, ChargeRatio);
            // A longer charged distance gives a weaker pull, so the two shots meet farther out.
            float gSinTau = GIgnoringDistance / distanceTravel; // g / sin(t)
            float lifetime = distanceTravel * LifetimeMultiplier;

            Entity owner = ClientManager.EByID[OwnerUID];
            ActivationVelocity.X = owner.SimulationState.Velocity.X;
            // The owner's 3D X and Z velocity become 2D X and Y. Both shots carry this velocity,
            // so they converge relative to the moving caster.
            ActivationVelocity.Y = owner.SimulationState.Velocity.Z;

            // The aim direction turned 90 degrees; the pull on each shot acts along this axis.
            Vector2 unitNorm = new Vector2(-ActivationDirection.Y, ActivationDirection.X);
            Vector2 unitPlanar = new Vector2();

            // Aim direction turned by +angle; this shot gets acceleration along -unitNorm, which
            // bends it back across the aim line.
            unitPlanar.X = ActivationDirection.X * Cos - ActivationDirection.Y * Sin;
            unitPlanar.Y = ActivationDirection.X * Sin + ActivationDirection.Y * Cos;
            ClientManager.AddProjectile(new ConvergingShot(OwnerUID, this,
                unitPlanar * Speed + ActivationVelocity, unitNorm * -gSinTau, lifetime));
            // Aim direction turned by -angle; the mirror shot gets +unitNorm, so both sideways
            // offsets return to zero at the same moment.
            unitPlanar.X = ActivationDirection.X * Cos + ActivationDirection.Y * Sin;
            unitPlanar.Y = ActivationDirection.Y * Cos - ActivationDirection.X * Sin;
            ClientManager.AddProjectile(new ConvergingShot(OwnerUID, this,
                unitPlanar * Speed + ActivationVelocity, unitNorm * gSinTau, lifetime));

            AudioManager.PlaySound3D(SBType.Ability, "starShotFire", ref ActivationPosition, 1.0f);

            // Sent after both shots exist; the payload layout is WriteUniqueActivationData.
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // Called with 2, the number of shots this activation creates, before either shot is
            // given an ID.
            AdjustProjectileIDForChargedAbility(2);

            // Same derivation as Activate but with ChargeRatio from the packet, so every client
            // gets the same range and lifetime.
            float distanceTravel = MathHelper.Lerp(MinDistance, MaxDistance, ChargeRatio);
            float gSinTau = GIgnoringDistance / distanceTravel; // g / sin(t)
            float lifetime = distanceTravel * LifetimeMultiplier;

            Vector2 unitNorm = new Vector2(-ActivationDirection.Y, ActivationDirection.X);
            Vector2 unitPlanar = new Vector2();

            unitPlanar.X = ActivationDirection.X * Cos - ActivationDirection.Y * Sin;
            unitPlanar.Y = ActivationDirection.X * Sin + ActivationDirection.Y * Cos;
            // Built from the packet's position, direction and ActivationVelocity instead of the
            // owner's current local state.
            ConvergingShot cShot = new ConvergingShot(OwnerUID, ref ActivationPosition,
                ref ActivationDirection, this, unitPlanar * Speed + ActivationVelocity, unitNorm * -gSinTau, lifetime);

            cShot.ID = ProjectileID;
            cShot.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(cShot);

            // The second shot takes the next ID; the modulo keeps IDs within 0 to 65534, so 65534
            // wraps to 0.
            ProjectileID++;
            ProjectileID %= 65535;

            unitPlanar.X = ActivationDirection.X * Cos + ActivationDirection.Y * Sin;
            unitPlanar.Y = ActivationDirection.Y * Cos - ActivationDirection.X * Sin;

            ConvergingShot cShot2 = new ConvergingShot(OwnerUID, ref ActivationPosition,
                ref ActivationDirection, this, unitPlanar * Speed + ActivationVelocity, unitNorm * gSinTau, lifetime);

            cShot2.ID = ProjectileID;
            cShot2.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(cShot2);

            AudioManager.PlaySound3D(SBType.Ability, "starShotFire", ref ActivationPosition, 1.0f);
        }

        public override void BeginChargeIndicator(IANode node)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The circle is sized to the impact radius, the area the shots threaten where they
            // meet.
            node.Radius = ProjectileImpactRadius;

            Sprite = ClientManager.AddAnimatedSprite(
                "sageCircle", AnimationType.Loop, BlendType.Additive,
                owner.Faction.BrightTint, 255, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f,
                float.MaxValue, 1.0f, 1.0f, 0, 0, 0, 0, 0.075f,
                node, 0);
        }

        public override void EndChargeIndicator(IANode node)
        {
            if (Sprite != null)
            {
                float distanceTravel = MathHelper.Lerp(MinDistance, MaxDistance, ChargeRatio);
                float actualLifetime = distanceTravel * LifetimeMultiplier;
                // The circle's fade is given the flight time of the shots just fired; clearing
                // Sprite makes any later call do nothing.
                Sprite.SetOutDuration(actualLifetime);
                Sprite = null;
            }
        }

        public override void UpdateChargeIndicator(IANode node, float chargeRatio)
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // The intercept point is approximate based on predicting that
            // at chargeRatio * max distance, the target will be (DistanceIntercept * LifetimeMultipler) frames ahead of where they are now

            float distanceTravel = MathHelper.Lerp(MinDistance, MaxDistance, ChargeRatio);
            float actualLifetime = distanceTravel * LifetimeMultiplier;

            // Because both shots carry the caster's velocity, their meeting point moves with the
            // caster: the charged distance along the facing, plus the caster's velocity times the
            // flight time in frames. With 600 units, 62.8 frames and velocity (2, 0), the marker
            // sits 125.6 units further along X.
            Vector2 intercept = owner.Position2D + distanceTravel * owner.SimulationState.FaceDirection +
                actualLifetime * 60 * owner.Velocity2D;
            node.Position.X = intercept.X;
            node.Position.Z = intercept.Y;
        }

        public override void WriteUniqueActivationData()
        {
            // The order here must match ReadActivationPacket exactly; any change shifts every
            // later read.
            WriteChargeRatio();
            WriteActivationPosition();
            WriteOwnerOrientation();
            WriteActivationTime();
            WriteOwnerVelocity();
            WriteProjectileID();
        }

        public override void ReadActivationPacket()
        {
            ReadChargeRatio();
            ReadActivationPosition();
            ReadOwnerOrientation();
            ReadActivationTime();
            // Stored so ActivateRemote can add the caster's velocity at firing time to both remote
            // shots.
            ActivationVelocity = ReadOwnerVelocity();
            ReadProjectileID();
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new ConvergingShot(OwnerUID, this, Vector2.Zero,
                Vector2.Zero, 1f);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // A score of 0 keeps the AI from choosing this as its active projectile ability by
            // this measure.
            return 0;
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                // The score is facing squared over Aim, capped at 1, times a range falloff that
                // reaches 0 at MaxDistance, times GlobalCooldownMedium. A dot of 0.9 with Aim 1
                // gives 0.81; at half of MaxDistance the falloff is 1 - 0.125 = 0.875, so the
                // score is about 0.71 of GlobalCooldownMedium.
                return Math.Min(1.0f, (ai.FaceDirectionDotToSimulatedTarget * ai.FaceDirectionDotToSimulatedTarget) / ai.Aim) *
                    Math.Max(0, 1 - (float)Math.Pow(ai.DistanceToSimulatedTarget / MaxDistance, 3)) *
                    GlobalCooldownMedium;
            }

            return 0;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                // The AI releases when the target's distance matches the current charged range
                // within the impact radius. Both factors are raised to PilotingSquared * 6, so
                // better pilots wait for a closer match. With radius 100, range 600, a target at
                // 650 and PilotingSquared 1, the range factor is 0.5^6 ≈ 0.016.
                return
                    Math.Min(1.0f, (float)Math.Pow(Math.Max(0, ai.FaceDirectionDotToSimulatedTarget),
                    ai.PilotingSquared * 6) / ai.Aim) *

                    (float)Math.Pow(1 - Math.Min(1, Math.Abs(ai.DistanceToSimulatedTarget - MathHelper.Lerp(MinDistance, MaxDistance, ChargeRatio)) /
                    ProjectileImpactRadius), ai.PilotingSquared * 6);
            }

            return 0;
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            // Calculate velocity difference
            Vector2 diffVelocity = new Vector2();
            // Relative velocity is used because the shots inherit the shooter's velocity; the
            // ship's Z axis is the 2D Y.
            diffVelocity.X = ai.TargetVelocity.X - ai.SimulationState.Velocity.X;
            diffVelocity.Y = ai.TargetVelocity.Y - ai.SimulationState.Velocity.Z;

            // Solve for ||diffVelocity|| when checking for corner case where diffVelocity <= diffPosition
            float diffVelocitySquared = diffVelocity.X * diffVelocity.X + diffVelocity.Y * diffVelocity.Y;

            // Solve for A in quadratic formula
            float temp = Speed * Speed - diffVelocitySquared;

            // Solve for B in quadratic formula
            float temp2 = 2 * ai.DistanceToTarget *
                (-ai.NormalizedVectorToTarget.X * diffVelocity.X + -ai.NormalizedVectorToTarget.Y * diffVelocity.Y);
            
            // Solve for C in quadratic formula
            float temp3 = -ai.DistanceToTargetSquared;

            // The fallback lead time is the flight time of the current charge in frames. It is
            // used when there is no real root or the root is past it.
            float lastResortTime = MathHelper.Lerp(MinDistance, MaxDistance, ChargeRatio) * LifetimeMultiplier * 60;

            ai.OffsetVectorCalculated.X = diffVelocity.X * lastResortTime;
            ai.OffsetVectorCalculated.Y = diffVelocity.Y * lastResortTime;

            // Use quadratic formula, looking for t
            float n;
            // This solves |D·n + v·t| = Speed·t, which rearranges to (Speed² - |v|²)t² - 2D(n·v)t
            // - D² = 0, and takes the + root as the lead time in frames. The offset is that time
            // times the relative velocity.
            float discr = temp2 * temp2 - 4 * temp * temp3;
            if (discr >= 0)
            {
                n = (-temp2 + (float)Math.Sqrt(discr)) * 0.5f /
                    temp;

                if (n <= lastResortTime)
                {
                    ai.OffsetVectorCalculated.X = diffVelocity.X * n;
                    ai.OffsetVectorCalculated.Y = diffVelocity.Y * n;
                }
            }
        }

        public override Ability Clone()
        {
            // Passes the stored derived values instead of a launch angle, so the protected
            // constructor copies them without recomputing.
            return new FireConvergingShot(Name, Type, Alignment, 
                LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, 
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, 
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, 
                GlobalCooldown, ID, Speed, Cos, Sin, GIgnoringDistance, LifetimeMultiplier, MinDistance, MaxDistance);
        }
    }
}
