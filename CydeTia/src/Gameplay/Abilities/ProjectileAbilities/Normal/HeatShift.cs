/*
 * A movement ability that pushes its owner along a chosen direction with a heat-scaled impulse.
 * For Duration seconds afterwards it drops a PlasmaBall each time the owner has moved far enough
 * and can still pay HeatCost heat. Locally, Activate starts it and UpdateLocalAbilityLogic drops
 * the later balls. Remote clients replay the activation through ReadActivationPacket and
 * ActivateRemote, and each extra ball through ReadUpdatePacket. ActivationPosition,
 * ActivationDirection and Impulse are shared by the local logic and the packets, so the write and
 * read orders must stay matched. AI ships score and aim the ability through
 * ShouldActivateUniqueLogic.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Gameplay.Projectiles;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class HeatShift : ProjectileAbility
    {
        /// <summary>
        /// Length in seconds of the window after ActivationTime in which extra balls can drop; it
        /// also sets how long the visual effects last.
        /// </summary>
        public float Duration;
        /// <summary>
        /// Squared minimum distance the owner must move from the last drop point before another
        /// ball drops. The protected constructor sets it to 2 × ProjectileScale², so a scale of 10
        /// gives 200, about 14.1 units.
        /// </summary>
        protected float CombinedRadiiSquared;

        public float ShiftForce;
        /// <summary>
        /// Velocity change computed in Activate and carried in the activation packet, so remote
        /// clients apply the same push instead of recomputing it from their own heat values.
        /// </summary>
        private float Impulse;

        /// <summary>
        /// Marks the ability as a movement ability. Unlike the protected constructor, it leaves
        /// CombinedRadiiSquared at zero and does not touch ActivationTime.
        /// </summary>
        public HeatShift(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius,
            string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float duration, float shiftForce)
            : base(name, type, alignment, 
             pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Duration = duration;
            ShiftForce = shiftForce;
            IsMovementAbility = true;
        }

        /// <summary>
        /// Used by Clone, so a copy keeps every setting, including ID and GlobalCooldown.
        /// </summary>
        protected HeatShift(string name, AbilityType type, AbilityAlignment alignment,
           float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius,
           string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown,
           ushort ID, float duration, float shiftForce)
            : base(name, type, alignment,
                pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Duration = duration;
            // With float.MinValue, the elapsed time since activation is enormous, so the Duration
            // window in UpdateLocalAbilityLogic stays closed until the ability fires.
            ActivationTime = float.MinValue;
            // Two ball radii measured along the diagonal: 2 × scale × 1/√2. The next line squares
            // it so it can be compared with LengthSquared without taking a square root.
            CombinedRadiiSquared = (2.0f * ProjectileScale) * MathUtil.OneOverRootTwo;
            CombinedRadiiSquared *= CombinedRadiiSquared;
            ShiftForce = shiftForce;
        }

        public override void Activate()
        {
            //Determine the direction that the ship is rolling
            if (Button != null)
            {
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1;
            }

            Entity owner = ClientManager.EByID[OwnerUID];
            // Force is divided by mass and scaled from ×1 at no heat to ×2 at full heat. For
            // example, ShiftForce 100, mass reciprocal 0.01 and heat ratio 0.5 give 100 × 0.01 ×
            // 1.5 = 1.5.
            Impulse = ShiftForce * owner.Statistics.Mass.MaxReciprocal *
                MathHelper.Lerp(1, 2, owner.Statistics.Heat.CurrentRatio);
            // The 2D direction maps X to world X and Y to world Z; the vertical velocity is left
            // unchanged.
            owner.SimulationState.Velocity.X += ActivationDirection.X * Impulse;
            owner.SimulationState.Velocity.Z += ActivationDirection.Y * Impulse;

            // The first ball fires at activation; later ones come from UpdateLocalAbilityLogic.
            ClientManager.AddProjectile(new PlasmaBall(OwnerUID, this, HeatCost));
            AudioManager.PlaySound3D(SBType.Ability, "fireFastLow", ref ActivationPosition);
            CommonActivate();
            WriteActivationPacket();
        }

        /// <summary>
        /// Replays an activation received from the network. The ball keeps the sender's projectile
        /// ID, and the push goes through ApplyAbruptImpulse using the Impulse value read from the
        /// packet.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            ClientManager.AddProjectile(new PlasmaBall(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, HeatCost)
                { ID = ProjectileID });
            AudioManager.PlaySound3D(SBType.Ability, "fireFastLow", ref ActivationPosition);
            Entity ent = ClientManager.EByID[OwnerUID];
            ent.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, ActivationDirection * Impulse, null, 1, 0, ActivationPosition);
            CommonActivate();
        }

        /// <summary>
        /// Attaches glow sprites and smoke emitters to the owner; both local and remote activation
        /// use this.
        /// </summary>
        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The effects end EstimatedLatency early: Duration 2 with 0.1 latency leaves 1.9
            // seconds of effect.
            float animTime = Duration - EstimatedLatency;
            ClientManager.AddAnimatedSprite("flare", AnimationType.Loop, BlendType.Additive, owner.Faction.BrightTint, 200,
                ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f, animTime, 3,
                3, 0, 0, 0, 0,
                -0.075f, owner, 0);
            ClientManager.AddAnimatedSprite("flare", AnimationType.Loop, BlendType.Additive, owner.Faction.BrightTint, 200,
                ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f, animTime, 4,
                4, 0, 0, 0, 0,
                0.05f, owner, 0);
            ClientManager.AddAnimatedSprite("flare", AnimationType.Pendulum, BlendType.Additive, owner.Faction.BrightTint, 200,
                ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f, animTime, 2,
                2, 0, 0, 1, 0,
                -0.025f, owner, 0);

            Color pRingColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            // Adds an additive smoke trail in the faction tint and a larger distortion layer, with
            // sizes and rates randomized on each activation.
            VStreamBatch.AddEmitter(animTime, MathUtil.LerpRand(0.8f, 1.0f), "smokeThick", BlendType.Additive, 
                owner, pRingColor, pRingColor, 1, VStreamData.Smoke, 1, 0, 0.5f,
                MathUtil.LerpRand(0.25f, 0.35f), 0, MathUtil.LerpRand(10, 25), -1, 1, 0, 0.1f, .5f,
                MathUtil.LerpRand(0.25f, .5f), 2f, 0.8f, false, true, float.MinValue);
            VStreamBatch.AddEmitter(animTime, MathUtil.LerpRand(1.6f, 2.0f), "smokeThick", BlendType.Distortion, owner,
                new Color(255, 255, 255, 90), Color.White, 0, VStreamData.Smoke, 1, MathUtil.LerpRand(7, 9),
                MathUtil.LerpRand(7, 9), MathUtil.LerpRand(.125f, .175f), 0, MathUtil.LerpRand(10, 25), -1,
                1, 0, 0.1f, .5f, MathUtil.LerpRand(0.25f, .5f), 2.0f, 0.8f, false, true, float.MinValue);
        }

        public override void UpdateLocalAbilityLogic()
        {
            if ((ClientManager.TotalElapsedGameTimeSeconds - ActivationTime) <= Duration)
            {
                Entity e = ClientManager.EByID[OwnerUID];

                // A new ball drops only if the owner can pay HeatCost and has moved at least
                // √CombinedRadiiSquared from the last drop, which limits the balls to one per that
                // distance.
                if (e.Statistics.Heat.Current >= HeatCost &&
                    (e.Position2D - ActivationPosition).LengthSquared() >= CombinedRadiiSquared)
                {
                    // The drop point becomes the reference for the next distance check and is the
                    // position WriteUniqueUpdatePacket sends.
                    ActivationPosition = e.Position2D;
                    e.Statistics.Heat.Current -= HeatCost;
                    ClientManager.AddProjectile(new PlasmaBall(OwnerUID, this, HeatCost));
                    AudioManager.PlaySound3D(SBType.Ability, "fireFastLow", ref ActivationPosition);
                    WriteUpdatePacket();
                }
            }

            base.UpdateLocalAbilityLogic();
        }

        /// <summary>
        /// The field order must match ReadActivationPacket: position, direction, time, Impulse as a
        /// half-precision float, then the owner's current projectile ID.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
            NetManager.Writer.WriteAsHalfSingle(Impulse);
            NetManager.Writer.Write(ClientManager.EByID[OwnerUID].CurrentProjectileID);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();
            Impulse = NetManager.Reader.ReadHalfSingle();
            ReadProjectileID();
        }

        /// <summary>
        /// Sent once per extra ball and carries only the new drop point and the projectile ID;
        /// receivers reuse the direction from the activation packet.
        /// </summary>
        public override void WriteUniqueUpdatePacket()
        {
            WriteActivationPosition();
            NetManager.Writer.Write(ClientManager.EByID[OwnerUID].CurrentProjectileID);
        }

        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            ReadProjectileID();
            // Uses the ActivationDirection kept from the activation packet.
            ClientManager.AddProjectile(new PlasmaBall(OwnerUID, ref ActivationPosition, ref ActivationDirection,
                this, HeatCost) { ID = ProjectileID });
            AudioManager.PlaySound3D(SBType.Ability, "fireFastLow", ref ActivationPosition);
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new PlasmaBall(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, HeatCost);
        }

        /// <summary>
        /// Returns an AI activation score, the larger of an avoidance score and a random shift
        /// score, and sets ActivationDirection to match whichever wins.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float srf = 0;
            float gmf = CydeTia.Gameplay.Entities.Ships.AIShips.AIShip.DoGenericAvoidanceLogic(this, ai, 300, false, false, false, 1);
            // The shift score applies only when the move target is in line of sight and closer
            // than ShiftForce × mass reciprocal × Duration × 30. It is a random roll in [0,1)
            // raised to OneMinusPiloting × 16: at 0.5 the exponent is 8, so a roll of 0.9 gives
            // about 0.43 before the maneuver multiplier. Perfect piloting makes the exponent 0,
            // giving 1.
            if (ai.HasMovementLOS && ai.DistanceToMoveTarget < ShiftForce * ai.Statistics.Mass.MaxReciprocal * Duration * 30)
            {
                //Fudge the meaning of distance
                srf = (float)
                    Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusPiloting * 16) *
                    ai.ManueverResponseMultiplier();
            }

            // When avoidance wins, the ship dodges sideways: the direction to the target is
            // rotated 90 degrees, and a random sign picks left or right.
            if (gmf > srf)
            {
                //Perpendicular to ai.VectorToTarget
                int sign = Math.Sign(ClientManager.Rand.NextDouble() * 2 - 1);
                ActivationDirection.X = -ai.NormalizedVectorToTarget.Y * sign;
                ActivationDirection.Y = ai.NormalizedVectorToTarget.X * sign;
            }
            else
            {
                // Otherwise the ship shifts straight toward its move target.
                ActivationDirection = ai.NormalizedVectorToMoveTarget;
            }

            return Math.Max(gmf, srf);
        }

        /// <summary>
        /// Delegates to the same scoring, so calling it also overwrites ActivationDirection.
        /// </summary>
        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }
        
        /// <summary>
        /// Goes through the protected constructor, so the copy also gets CombinedRadiiSquared
        /// computed.
        /// </summary>
        public override Ability Clone()
        {
            return new HeatShift(Name, Type, Alignment, LifetimeOfProjectile,
                AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius,
                ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                Duration, ShiftForce);
        }

        /// <summary>
        /// Copies ActivationTime over, so a shift already in progress keeps its remaining Duration
        /// window under the new owner.
        /// </summary>
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            ActivationTime = originalAbility.ActivationTime;
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
    }
}
