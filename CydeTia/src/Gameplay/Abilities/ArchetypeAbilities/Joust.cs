/*
 * A melee dash ability that, on activation, redirects the owner's planar velocity along a chosen
 * direction with an extra mass-scaled boost, disables the owner for the duration and spawns a
 * field and visual effects around it. Locally, Activate computes the velocity change and stores it
 * as Impulse; that value, the position and the direction go into the activation packet, and remote
 * clients read them back and replay the impulse in ActivateRemote. Hits are gathered each tick,
 * and OnEnemyHit pushes and damages the struck ship in proportion to a momentum difference. The
 * owning client computes that push, and other clients take it from the hit packet. The AI scoring
 * method returns a priority and also sets the dash direction.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Gameplay.Items;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class Joust : Ability
    {
        public float SpeedBoostForce;
        public float Duration;
        public float DmgPerMomentum;
        /// <summary>
        /// Velocity change and momentum magnitude for the struck ship, computed by the owning
        /// client in OnEnemyHit and carried in the hit packet to other clients.
        /// </summary>
        public Vector2 VelocityChange;
        /// <summary>
        /// Planar velocity change from the last local activation; it is sent in the activation
        /// packet so remote clients can apply the same push.
        /// </summary>
        protected Vector2 Impulse;
        public float ImpulseMagnitude;
        /// <summary>
        /// Heat applied to the owner in Activate through EffectStatistic; the cloning constructor
        /// sets it to the negated heat cost and zeroes HeatCost.
        /// </summary>
        private float HeatReduction;

        public Joust(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float speedBoostForce, float duration, float dmgPerMomentum)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            SpeedBoostForce = speedBoostForce;
            Duration = duration;
            DmgPerMomentum = dmgPerMomentum;
            ActivationState = ButtonWrapperState.Pressed;
            IsMovementAbility = true;
            IsImpulseAbility = true;
            IsMeleeAbility = true;
        }
        
        /// <summary>
        /// Used by Clone; it also carries over the global cooldown and ID and converts the heat
        /// cost into HeatReduction.
        /// </summary>
        protected Joust(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id,
            float speedBoostForce, float duration, float dmgPerMomentum)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            SpeedBoostForce = speedBoostForce;
            Duration = duration;
            DmgPerMomentum = dmgPerMomentum;
            HeatReduction = -HeatCost;
            HeatCost = 0;
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Each tick gathers hits, sends them, and empties the lists so the next tick starts
            // fresh, all before the base update runs.
            DoLocalHitLogic();
            WriteTickHitPacket();
            ClearHitLists();
            base.UpdateLocalAbilityLogic();
        }

        public override void Activate()
        {
            //if we're controlling the thing
            if (Button != null)
            {
                ActivationDirection = Button.Direction;
                // ActivationDirection.Y is used as the world Z axis below, and the button's Y is
                // negated before that.
                ActivationDirection.Y *= -1;
            }

            // The owner is disabled for the whole dash and gets a directional buff aligned with
            // the dash direction.
            BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, Duration, 0, 0);
            BuffManager.DSP_Strong_MediumSpread.Apply(OwnerUID, OwnerUID, Duration, ActivationDirection.X, ActivationDirection.Y);

            Entity e = ClientManager.EByID[OwnerUID];

            // Projects the current planar velocity (X, Z) onto the dash direction and adds the
            // boost divided by mass; the sideways part is dropped when velocity is rebuilt along
            // the direction. Example: velocity (3, 4), direction (0, 1), SpeedBoostForce 10 and
            // mass 2 give 4 + 5 = 9, so the new velocity is (0, 9).
            float NEWVAL = (e.SimulationState.Velocity.X * ActivationDirection.X + e.SimulationState.Velocity.Z * ActivationDirection.Y);

            NEWVAL += SpeedBoostForce * e.Statistics.Mass.MaxReciprocal;

            e.SimulationState.Velocity.X = ActivationDirection.X * NEWVAL;
            e.SimulationState.Velocity.Z = ActivationDirection.Y * NEWVAL;

            // Impulse is the change from the previous 2D velocity, so it must be taken before
            // Velocity2D is overwritten; swapping these steps would make it zero.
            Impulse.X = e.SimulationState.Velocity.X - e.Velocity2D.X;
            Impulse.Y = e.SimulationState.Velocity.Z - e.Velocity2D.Y;
            e.Velocity2D.X = e.SimulationState.Velocity.X;
            e.Velocity2D.Y = e.SimulationState.Velocity.Z;

            // Full duration ratio, because this is the local start of the dash.
            CreateField(e, ActivationPosition, 1);

            // Hits are gathered before base.Activate and cleared only after it, so the hit lists
            // stay filled while the base activation runs.
            DoLocalHitLogic();
            base.Activate();
            ClearHitLists();

            AudioManager.PlaySmartSound3D(SBType.Ability, "joustMini", e);

            //enable AfterImageGenerator
            e.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
            e.EffectStatistic(StatType.Heat, HeatReduction, e.UID, true);
        }

        public override void ActivateRemote(float latency)
        {
            // Remote copies start late by the latency, so buffs and field are shortened: with
            // Duration 0.5 and latency 0.1 the buffs last 0.4 and the field ratio is 0.8, which is
            // also 0.4 seconds.
            float NEWDurr = Duration - latency;
            BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, NEWDurr, 0, 0);
            BuffManager.DSP_Strong_MediumSpread.Apply(OwnerUID, OwnerUID, NEWDurr, ActivationDirection.X, ActivationDirection.Y);

            Entity e = ClientManager.EByID[OwnerUID];
            CreateField(e, ActivationPosition, 1 - latency / Duration);

            // The impulse read from the activation packet is applied rather than recomputing
            // velocity from input, so every client gets the same push.
            e.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, Impulse, null, 1f, 0, ActivationPosition);

            AudioManager.PlaySmartSound3D(SBType.Ability, "joustMini", e);

            //enable AfterImageGenerator
            e.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        /// <summary>
        /// Builds the field carrying the ability's effect, sized to the owner's bounding radius and
        /// lasting durationLeftRatio × Duration, plus an attached distortion emitter, a shield
        /// flash for half that time and an afterimage generator.
        /// </summary>
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            Entity e = ClientManager.EByID[OwnerUID];
            float durr = durationLeftRatio * Duration;
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, true, false, OwnerUID, ID,
                durr, e.BoundingSphere.Radius, 1, e, null, null, null, Color.White, "",
                new FieldEffect[]{
                    new AbilityFieldEffect(this, 1, 0, 1, 0, 0, 0),
                }));

            TempEmitter t = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_Overheat,
                durr, TempEmitterDataManager.Overheat,
                    Color.White, e, 1, 1);
            
            t.Emitter.BlendType = Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Distortion;
            t.Emitter.Type = EmitterType.Sphere;
            t.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["smoke"];
            t.Emitter.SizeMultiplier = e.BoundingSphere.Radius;
            t.Emitter.ScaleMultiplier = e.BoundingSphere.Radius;
            t.Emitter.ColorMultiplier = new Color(255,255,255,60);

            e.FlashShields(durr * 0.5f, ActivationDirection);
            ClientManager.AddDistanceBasedAfterImageGenerator(e, durr, 0.5f, 1f, e.BoundingSphere.Radius * 1.5f);
        }

        /// <summary>
        /// Order must match ReadActivationPacket: position, Impulse as two half floats, direction,
        /// then the hit packet.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            ExtensionsUtil.WriteAsHalfVector2(NetManager.Writer, Impulse); // 4
            WriteActivationDirection();
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            Impulse = ExtensionsUtil.ReadHalfVector2(NetManager.Reader); // 4
            ReadActivationDirection();
            ReadHitPacket();
        }

        /// <summary>
        /// Must mirror ReadHitPacket: activation time, VelocityChange and ImpulseMagnitude in half
        /// precision, then the base hit data.
        /// </summary>
        public override void WriteOnActivateHitPacket()
        {
            WriteActivationTime();
            NetManager.WriteAsHalfVector2(VelocityChange);
            NetManager.WriteAsHalfSingle(ImpulseMagnitude);
            base.WriteOnActivateHitPacket();
        }

        public override void ReadHitPacket()
        {
            ReadActivationTime();
            VelocityChange = NetManager.ReadHalfVector2();
            ImpulseMagnitude = NetManager.ReadHalfSingle();
            base.ReadHitPacket();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity shipA = ClientManager.EByID[OwnerUID];
            Entity shipB = ClientManager.EByID[entityUID];

            Vector2 normal;
            // Unit vector in the XZ plane from the owner to the struck ship.
            normal.X = shipB.SimulationState.Position.X - shipA.SimulationState.Position.X;
            normal.Y = shipB.SimulationState.Position.Z - shipA.SimulationState.Position.Z;
            float distanceSquared = normal.X * normal.X + normal.Y * normal.Y;
            float distance = (float)Math.Sqrt(distanceSquared);
            normal.X /= distance;
            normal.Y /= distance;

            // Only the client controlling the owner computes the push; other clients use the
            // VelocityChange and ImpulseMagnitude read in ReadHitPacket.
            if (shipA.IsLocal == 1)
            {
                Vector2 velocityDifference;
                // Difference of momenta (velocity times mass), projected onto the contact normal
                // and divided by the target's mass to give the target's velocity change. Example:
                // owner moving (10, 0) with mass 2, target at rest with mass 4, normal (1, 0):
                // difference (20, 0), VelocityChange (5, 0).
                velocityDifference.X = shipA.Velocity2D.X * shipA.Statistics.Mass.Max - shipB.Velocity2D.X * shipB.Statistics.Mass.Max;
                velocityDifference.Y = shipA.Velocity2D.Y * shipA.Statistics.Mass.Max - shipB.Velocity2D.Y * shipB.Statistics.Mass.Max;

                Vector2 relativeVelocityDifference = Vector2.Dot(velocityDifference, normal) * normal;

                this.VelocityChange.X = relativeVelocityDifference.X * shipB.Statistics.Mass.MaxReciprocal;
                this.VelocityChange.Y = relativeVelocityDifference.Y * shipB.Statistics.Mass.MaxReciprocal;
                // Uses the full momentum difference rather than the projected one; in the example
                // it is 20, so the damage is 20 × DmgPerMomentum.
                ImpulseMagnitude = (float)Math.Sqrt(velocityDifference.X * velocityDifference.X + velocityDifference.Y * velocityDifference.Y);
            }
            //else apply change from packet

            shipB.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, this.VelocityChange);

            Vector2 hitPos;
            hitPos.X = shipA.Position2D.X + normal.X * shipA.BoundingSphere.Radius;
            hitPos.Y = shipA.Position2D.Y + normal.Y * shipA.BoundingSphere.Radius;

            // Damage is dealt along the reverse of the contact normal.
            shipB.DealDirectDamage(this, DmgPerMomentum * ImpulseMagnitude, OwnerUID, -normal, true);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Sets ActivationDirection as a side effect and returns the larger of the avoidance
            // score and the attack priority.
            float priority = 0;
            float avoidance = AIShip.DoGenericAvoidanceLogic(this, ai, 300);

            // Attacks only with movement line of sight, no weak target, and the target closer than
            // SpeedBoostForce × Duration × 30.
            if (ai.HasMovementLOS && !ai.HasWeakTarget && ai.DistanceToTarget < SpeedBoostForce * Duration * 30)
            {
                // A uniform random number is raised to OneMinusPiloting × 16. At 0 the factor is
                // always 1. With 0.25, a roll of 0.5 gives 0.5^4 = 0.0625, so weaker piloting
                // makes attacks rarer.
                priority = (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusPiloting * 16) * ai.ManueverResponseMultiplier();
            }

            if (avoidance > priority)
            {
                // When avoiding, the dash goes perpendicular to the target direction, to a
                // randomly chosen side.
                int rand = Math.Sign(ClientManager.Rand.NextDouble() * 2 - 1);
                ActivationDirection.X = -ai.NormalizedVectorToTarget.Y * rand;
                ActivationDirection.Y = ai.NormalizedVectorToTarget.X * rand;
            }
            else
            {
                // Otherwise the dash aims at the target, rotated by a random angle within ±π/2 and
                // scaled by OneMinusPiloting, so perfect piloting aims straight at it.
                float angle = MathHelper.Lerp(-MathHelper.PiOver2, MathHelper.PiOver2, (float)ClientManager.Rand.NextDouble()) * ai.OneMinusPiloting;
                float cos = (float)Math.Cos(angle);
                float sin = (float)Math.Sin(angle);
                ActivationDirection.X = ai.NormalizedVectorToTarget.X * cos - ai.NormalizedVectorToTarget.Y * sin;
                ActivationDirection.Y = ai.NormalizedVectorToTarget.X * sin + ai.NormalizedVectorToTarget.Y * cos;
            }

            return Math.Max(avoidance, priority);
        }

        public override Ability Clone()
        {
            // Uses the protected constructor, carrying over GlobalCooldown and ID.
            return new Joust(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, 
                SpeedBoostForce, Duration, DmgPerMomentum);
        }
    }
}
