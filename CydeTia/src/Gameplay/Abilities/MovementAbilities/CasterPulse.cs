/*
 * Implements a dash-and-repulse ability. It adds velocity to the owner along the activation
 * direction and, around the activation point, pushes back, damages and deflects enemy entities and
 * enemy projectiles. On the local client, Activate changes velocity directly, gathers circle
 * collisions, runs hit logic and writes the activation packet. Other clients replay the dash as an
 * impulse through ActivateRemote and receive the hits from the packet. Stats are scaled once by a
 * fixed charge ratio in the public constructor. Clone goes through the private constructor so that
 * scaling is not applied again. ShouldActivateUniqueLogic also sets ActivationDirection as a side
 * effect, for an AI activation that follows.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class CasterPulse : Ability
    {
        #region Constant Fields

        /// <summary>
        /// Fixed charge ratio: it scales every stat at construction and is passed as the power
        /// ratio of the release sound.
        /// </summary>
        private const float ChargeRatio_Def = .59f;

        #endregion

        #region Fields

        /// <summary>
        /// These hold values already multiplied by ChargeRatio_Def, or copied unchanged from
        /// another instance by Clone.
        /// </summary>
        public float MaxSpeedBoostForce, Radius, Damage, Force;

        #endregion

        #region Constructors

        public CasterPulse(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float maxSpeedBoostForce, float maxRadius, float maxDamage, float maxForce)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Each max value is scaled by the charge ratio, e.g. a maxRadius of 500 gives Radius
            // 500 * .59 = 295.
            MaxSpeedBoostForce = maxSpeedBoostForce * ChargeRatio_Def;
            Radius = maxRadius * ChargeRatio_Def;
            Damage = maxDamage * ChargeRatio_Def;
            Force = maxForce * ChargeRatio_Def;

            WritesRelativeHitPositions = true;
            IsAEAbility = true;
            IsMovementAbility = true;
            IsImpulseAbility = true;
        }

        private CasterPulse(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float maxSpeedBoostForce, float maxRadius, float maxDamage, float maxForce)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            // Values arrive already scaled from Clone, so they are stored as-is; scaling them
            // again would shrink every stat by another factor of .59.
            MaxSpeedBoostForce = maxSpeedBoostForce;
            Radius = maxRadius;
            Damage = maxDamage;
            Force = maxForce;
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Called by the local client after an ability has been pressed.
        /// </summary>
        public override void Activate()
        {
            // Empties the hit lists so that hits left from an earlier activation are neither
            // processed nor written into this packet.
            ClearHitLists();

            if (Button != null)
            {
                // Y of the button direction is negated before use, because the Y component later
                // drives the world Z velocity.
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1;
            }

            Entity owner = ClientManager.EByID[OwnerUID];

            // Velocity change is the boost force times the owner's Mass.MaxReciprocal, e.g. a
            // force of 100 with a MaxReciprocal of .02 adds 2 units of speed.
            float velocityCurAdd = MaxSpeedBoostForce * owner.Statistics.Mass.MaxReciprocal;
            // The 2D direction maps onto the world ground plane: X goes to velocity X, and Y goes
            // to velocity Z.
            owner.SimulationState.Velocity.X += ActivationDirection.X * velocityCurAdd;
            owner.SimulationState.Velocity.Z += ActivationDirection.Y * velocityCurAdd;

            // Both queries use this ability, ActivationPosition and Radius to record hits.
            // DoLocalHitLogic then handles them, and WriteActivationPacket serialises them through
            // WriteOnActivateHitPacket, so this order must be kept.
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, true);
            ClientManager.GetEnemyProjectileCircleCollisions(this, ActivationPosition, Radius, true, true, true);
            DoLocalHitLogic();

            WriteActivationPacket();
            // Cleared again after the packet is written, so these hits do not carry over to the
            // next activation.
            ClearHitLists();

            DoActivationMedia(velocityCurAdd, ChargeRatio_Def);

            // Records the game time of this maneuver on the owner.
            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        /// <summary>
        /// Called by any client after RED has occurred.
        /// </summary>
        /// <param name="latency">The amount of ms that has occurred since the activation event at the start of this ability.</param>
        public override void ActivateRemote(float latency)
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            float velocityCurAdd = MaxSpeedBoostForce * owner.Statistics.Mass.MaxReciprocal;
            // Remote clients apply the same velocity change as an abrupt impulse at the networked
            // time and position, instead of writing velocity directly. No collision query runs
            // here; hits come in through ReadHitPacket.
            owner.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(ActivationDirection.X * velocityCurAdd, ActivationDirection.Y * velocityCurAdd), null, 1, 0, ActivationPosition);

            DoActivationMedia(velocityCurAdd, ChargeRatio_Def);

            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        /// <summary>
        /// Plays the visuals and sound for a release: a charge emitter attached to the owner, a 3D
        /// release sound, and two flat bursts at the activation point.
        /// </summary>
        private void DoActivationMedia(float velocityDelta, float chargeRatio)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Emitter lifetime comes from CalculateTimeInSecondsForEaseComplete, using the
            // velocity change and the medium global cooldown.
            TempEmitter emitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_Overload, MathUtil.CalculateTimeInSecondsForEaseComplete(.0485f, velocityDelta, GlobalCooldownMedium), TempEmitterDataManager.CasterCharge, ClientManager.EByID[OwnerUID].Faction.BrightTint, owner, 1, 1);
            // Size, scale and particle velocity all use the owner's bounding radius, so the effect
            // scales with the ship.
            emitter.Emitter.SizeMultiplier = owner.BoundingSphere.Radius;
            emitter.Emitter.ScaleMultiplier = owner.BoundingSphere.Radius;
            emitter.Emitter.VelocityMultiplier = owner.BoundingSphere.Radius;

            //Audio
            AudioManager.PlaySound3D(SBType.Ability, "casterRelease", ref ActivationPosition, 1).SetPowerRatio(chargeRatio);

            //Splash
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_Repulse, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1, 1, GlobalCooldownMedium, false);
            // The second burst uses half the pulse radius.
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_Luminade, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius * .5f, 1, 1, GlobalCooldownMedium, false);
        }

        /// <summary>
        /// Pushes a hit enemy away from the pulse centre, with a force that falls off linearly with
        /// distance. Damage is always the full Damage value, whatever the distance.
        /// </summary>
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity hit = ClientManager.EByID[entityUID];

            Vector2 diff = hit.Position2D - ActivationPosition;
            float mag = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);

            // A target exactly at the centre has no direction, so +X is used instead of dividing
            // by zero.
            if (mag == 0)
            {
                diff = new Vector2(1, 0);
            }
            else
            {
                diff /= mag;
            }

            // Falloff example: with Radius 295 and distance 100, the factor is 1 - 100/295 ≈ .66.
            // At or beyond Radius, the Math.Max clamp makes the push 0.
            float curForce = Force * Math.Max(0, 1 - mag / Radius) * hit.Statistics.Mass.MaxReciprocal;
            hit.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(diff.X * curForce, diff.Y * curForce), BuffManager.F_Medium, 1, 1, null);

            //Damage
            hit.DealDirectDamage(this, Damage, OwnerUID, -diff, true);
        }

        /// <summary>
        /// Deflects an enemy projectile away from the pulse centre, using the same direction and
        /// linear falloff as entities.
        /// </summary>
        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            Vector2 diff = projectile.Position - ActivationPosition;
            float mag = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
            if (mag == 0)
            {
                diff = new Vector2(1, 0);
            }
            else
            {
                diff /= mag;
            }

            // Projectiles get 10% of Force divided by their mass, e.g. Force 100 at the centre on
            // a projectile of mass 2 gives 100 * .1 / 2 = 5.
            float f = Force * .1f * Math.Max(0, 1 - mag / Radius) / projectile.Mass;
            projectile.ApplyAbruptImpulse(new Vector2(f * diff.X, f * diff.Y));
        }

        public override void WriteUniqueActivationData()
        {
            // Field order must match ReadActivationPacket exactly: position, direction, time, then
            // hits.
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();
            ReadHitPacket();
        }

        /// <summary>
        /// Returns the AI's desire to use the pulse, and sets ActivationDirection for that use.
        /// With no target, it returns 0 and leaves the direction unchanged.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float val = 0;
            float val2 = 0;
            float val3 = 0;
            if (ai.TargetUID != 0)
            {
                // Score for dodging, from the shared avoidance logic with a 300 range.
                val = AIShip.DoGenericAvoidanceLogic(this, ai, 300, false, false, false, 1);

                // The forward dash is scored only when a 1000-unit line along the move direction
                // is clear for movement.
                if (ClientManager.CheckLineOfSight(ai.Faction.Type, ai.Position2D, ai.BoundingSphere.Radius, new Vector2(ai.Position2D.X + ai.NormalizedVectorToMoveTarget.X * 1000f, ai.Position2D.Y + ai.NormalizedVectorToMoveTarget.Y * 1000f), Obstacles.ObstructType.Movement, ai.UID))
                {
                    // Score falls off with the square of distance, e.g. a move target 750 away
                    // gives (1 - .25) = .75 before the maneuver multiplier. Past 1500 the score
                    // goes negative.
                    val3 = (float)(1 - Math.Pow(ai.DistanceToMoveTarget / 1500, 2)) * ai.ManueverResponseMultiplier();
                }

                if (val > val3)
                {
                    // Random side of ±1: the pair below rotates the target direction 90 degrees,
                    // left or right, giving a sidestep.
                    int side = Math.Sign((ClientManager.Rand.NextDouble() * 2 - 1));
                    ActivationDirection.X = -ai.NormalizedVectorToTarget.Y * side;
                    ActivationDirection.Y = ai.NormalizedVectorToTarget.X * side;
                    val2 = val;
                }
                else
                {
                    // Otherwise the AI dashes straight toward its move target.
                    ActivationDirection = ai.NormalizedVectorToMoveTarget;
                    val2 = val3;
                }
            }

            return val2;
        }

        public override Ability Clone()
        {
            // The current, already scaled stats go to the private constructor, so the clone
            // matches this instance exactly.
            return new CasterPulse(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, MaxSpeedBoostForce, Radius, Damage, Force);
        }

        #endregion
    }
}
