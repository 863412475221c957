/*
 * Implements a charged dash: while charging, the owner is disabled and a shrinking crosshair and
 * two converging afterimages mark progress. On activation the velocity is redirected along the
 * facing and boosted, a field and spin are attached, and hits on enemies push them away with
 * damage scaled by momentum. The owner's client computes the dash impulse and per-hit velocity
 * change and writes them to packets. Remote clients read these values and replay them instead of
 * recomputing them. AI code scores when to charge and fire from facing, distance and target speed.
 */
using System;
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class Pounce : Ability
    {
        public float Duration;
        /// <summary>
        /// Hit damage is this value times ImpulseMagnitude.
        /// </summary>
        public float DamagePerMomentum;
        /// <summary>
        /// Divided by mass through Mass.MaxReciprocal, so heavier ships gain less speed from the
        /// same force.
        /// </summary>
        public float SpeedBoostForce;

        /// <summary>
        /// Written by OnEnemyHit on the owning client and sent in the hit packet, so remote clients
        /// apply the same push to the hit entity.
        /// </summary>
        public Vector2 VelocityChange;
        public float ImpulseMagnitude;
        /// <summary>
        /// Velocity difference caused by the dash, sent in the activation data so remote clients
        /// can replay it.
        /// </summary>
        public Vector2 Impulse;

        private float HeatReduction;

        Buff ChargeDisable;
        AttachedModel Model;
        GameModelAfterImage Left;
        GameModelAfterImage Right;

        public Pounce(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float duration, float damagePerMomentum, float speedBoostForce)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
            DamagePerMomentum = damagePerMomentum;
            SpeedBoostForce = speedBoostForce;
            IsMovementAbility = true;
            IsImpulseAbility = true;
            IsMeleeAbility = true;
        }
        protected Pounce(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float duration, float damagePerMomentum, float speedBoostForce)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
            DamagePerMomentum = damagePerMomentum;
            SpeedBoostForce = speedBoostForce;

            // In clones the heat cost is moved into HeatReduction and HeatCost is zeroed, so
            // activation charges no heat directly and Activate passes the negated cost to
            // EffectStatistic.
            HeatReduction = -HeatCost;
            HeatCost = 0f;
        }
        public override void UpdateLocalAbilityLogic()
        {
            // Hits are found, sent for this tick, and then cleared, so each tick reports only its
            // own hits.
            DoLocalHitLogic();
            WriteTickHitPacket();
            ClearHitLists();
            base.UpdateLocalAbilityLogic();
        }
        public override void BeginChargeIndicator(IANode node)
        {
            Entity entity = ClientManager.EByID[OwnerUID];

            // The owner stays disabled for the whole maximum charge time; EndChargeIndicator cuts
            // this buff short.
            ChargeDisable = BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, ChargingAbility.MaxChargeTime);
            ChargeDisable.AddedThroughEvent = true;

            // The crosshair turns 2π over MaxChargeTime*60 steps, so with a 1 second charge it
            // turns about 0.105 radians per step.
            float rotationSpeed = (MathHelper.TwoPi / (ChargingAbility.MaxChargeTime * 60));
            Model = ClientManager.AddAttachedModel(node, SimpleModelManager.CrossHair, entity.Faction.Tint, BlendType.Additive, float.MaxValue, 1, 1, 1f, 1f, 0, 1, 0, 0, 0, 0, rotationSpeed, 0, 1, false, 0.35f);
            Left = TransperencyAndDistortionManager.Instance.AddAfterImage(entity.GetGameModel(), ChargingAbility.MaxChargeTime, 1.0f);
            Right = TransperencyAndDistortionManager.Instance.AddAfterImage(entity.GetGameModel(), ChargingAbility.MaxChargeTime, 1.0f);

            ClientManager.AddAfterImageGenerator(new GameModelAfterImageAttachGen(Left, Left, ChargingAbility.MaxChargeTime, 0.5f, 1, 0.075f) { ElapsedTickTime = 0 });
            ClientManager.AddAfterImageGenerator(new GameModelAfterImageAttachGen(Right, Right, ChargingAbility.MaxChargeTime, 0.5f, 1, 0.075f) { ElapsedTickTime = 0 });
        }
        public override void UpdateChargeIndicator(IANode node, float chargeRatio)
        {
            base.UpdateChargeIndicator(node, chargeRatio);
            Entity entity = ClientManager.EByID[OwnerUID];
            node.SetPosition(entity.Position2D);

            // The crosshair shrinks from five bounding radii to zero as chargeRatio goes from 0 to
            // 1.
            if (Model != null)
            {
                Model.ScaleStart = ((1f - chargeRatio) * entity.BoundingSphere.Radius) * 5;
                Model.ScaleEnd = Model.ScaleStart;
            }
            if (Left != null)
            {
                // The afterimages sit on either side, perpendicular to the facing, and converge on
                // the ship; radius 2 at chargeRatio 0.5 puts each 5 units out.
                float distFromCenter = (entity.BoundingSphere.Radius * 5) * (1f - chargeRatio);
                Vector2 perpendicular = new Vector2(-entity.DisplayState.FaceDirection.Y, entity.DisplayState.FaceDirection.X);
                perpendicular = perpendicular * distFromCenter;

                // The 2D plane maps to world X and Z, so the 2D Y goes into Position.Z.
                Left.Position.X = entity.Position2D.X + perpendicular.X;
                Left.Position.Z = entity.Position2D.Y + perpendicular.Y;

                Right.Position.X = entity.Position2D.X - perpendicular.X;
                Right.Position.Z = entity.Position2D.Y - perpendicular.Y;
            }
        }
        public override void EndChargeIndicator(IANode node)
        {
            base.EndChargeIndicator(node);
            Model = null;
            // Setting the remaining lifetime to zero ends the afterimages instead of letting them
            // run for the full charge time.
            Left.LifetimeRemaining = 0f;
            Right.LifetimeRemaining = 0f;
            Left = null;
            Right = null;

            if (ChargeDisable != null)
            {
                // Zeroing DurationLeft ends the charge disable at once, so it does not outlast the
                // charge; Activate applies its own disable afterward.
                ChargeDisable.DurationLeft = 0;
                ChargeDisable = null;
            }
        }
        public override void Activate()
        {
            // Stay disabled
            BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, Duration);
            BuffManager.DSP_Strong_MediumSpread.Apply(OwnerUID, OwnerUID, Duration, ActivationDirection.X, ActivationDirection.Y);
            Entity entity = ClientManager.EByID[OwnerUID];

            // Current velocity is projected onto the facing, the boost is added, and the result is
            // pointed along the facing, which drops any sideways motion; velocity (3,4) facing
            // (1,0) with boost 100 and reciprocal mass 0.01 becomes (4,0).
            float speed = entity.SimulationState.Velocity.X * entity.SimulationState.FaceDirection.X + entity.SimulationState.Velocity.Z * entity.SimulationState.FaceDirection.Y;
            speed += SpeedBoostForce * entity.Statistics.Mass.MaxReciprocal;
            entity.SimulationState.Velocity.X = speed * entity.SimulationState.FaceDirection.X;
            entity.SimulationState.Velocity.Z = speed * entity.SimulationState.FaceDirection.Y;

            // The impulse is the new velocity minus the old Velocity2D; the example above gives
            // (4,0) minus (3,4), which is (1,-4).
            Impulse.X = entity.SimulationState.Velocity.X - entity.Velocity2D.X;
            Impulse.Y = entity.SimulationState.Velocity.Z - entity.Velocity2D.Y;

            entity.Velocity2D.X = entity.SimulationState.Velocity.X;
            entity.Velocity2D.Y = entity.SimulationState.Velocity.Z;

            CreateField(entity, ActivationPosition, 1);

            // Hit detection runs before base.Activate and the hit lists are cleared after it, so
            // hits found at the moment of activation are present while base activation runs.
            DoLocalHitLogic();
            base.Activate();
            ClearHitLists();

            AudioManager.PlaySmartSound3D(SBType.Ability, "joust", entity, 1f);

            entity.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
            entity.EffectStatistic(Items.StatType.Heat, HeatReduction, entity.UID, true);
        }
        public override void ActivateRemote(float latency)
        {
            // The remote dash is shortened by latency, and the field ratio 1 - latency/Duration
            // turns Duration 0.5 with latency 0.1 into 0.8, which is 0.4 seconds.
            float effectiveDuration = Duration - EstimatedLatency;

            BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, effectiveDuration);
            BuffManager.DSP_Strong_MediumSpread.Apply(OwnerUID, OwnerUID, effectiveDuration, ActivationDirection.X, ActivationDirection.Y);
            Entity entity = ClientManager.EByID[OwnerUID];

            CreateField(entity, ActivationPosition, 1f - (EstimatedLatency / Duration), 1f);
            // Remote clients apply the impulse read from the packet instead of recomputing
            // velocity from their own state.
            entity.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, Impulse, null, 1f, 0f, ActivationPosition);
            AudioManager.PlaySmartSound3D(SBType.Ability, "joust", entity, 1f);

            entity.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }
        public override void CreateField(Interfaces.IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            Entity entity = ClientManager.EByID[OwnerUID];
            float remainingDuration = durationLeftRatio * Duration;
            // The field uses the owner's bounding radius and lasts the remaining duration; its
            // single AbilityFieldEffect refers back to this ability.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, true, false, OwnerUID, ID, remainingDuration, entity.BoundingSphere.Radius, 1, entity, null, null, null, Color.White, "",
                new FieldEffect[1] { new AbilityFieldEffect(this, 1, 0, 1, 0, 0, 0) }));

            // The spin is rounded to a whole number of turns, so the ship's final roll angle is
            // unchanged; the cast requires the owner to be a Ship.
            entity.XRotation += MathUtil.RoundToNearestMultipleOf(MathUtil.CalculateDistanceForEaseToCompleteInGivenTime(((Ship)entity).Hull.RotationEaseStiffness, remainingDuration, MathHelper.PiOver2), MathHelper.TwoPi);
            entity.FlashShields(remainingDuration * 0.5f, ActivationDirection);
            ClientManager.AddDistanceBasedAfterImageGenerator(entity, remainingDuration, 0.5f, 1f, entity.BoundingSphere.Radius);
        }
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity other = ClientManager.EByID[entityUID];

            Vector2 bounceVector;
            // Unit vector from owner to target in the XZ plane; it sets the push direction, and
            // its negation is the damage direction.
            bounceVector.X = (other.SimulationState.Position.X - owner.SimulationState.Position.X);
            bounceVector.Y = (other.SimulationState.Position.Z - owner.SimulationState.Position.Z);
            float length = (float)Math.Sqrt(bounceVector.X * bounceVector.X + bounceVector.Y * bounceVector.Y);
            bounceVector.X = bounceVector.X / length;
            bounceVector.Y = bounceVector.Y / length;

            // Only the owning client computes the push; other clients use VelocityChange and
            // ImpulseMagnitude from ReadHitPacket.
            if (owner.IsLocal == 1)
            {
                Vector2 initialVelocity, finalVelocity;
                // Despite the name, this is relative momentum (owner momentum minus target
                // momentum); owner mass 2 at (5,0) against a resting target gives (10,0).
                initialVelocity.X = owner.Velocity2D.X * owner.Statistics.Mass.Max - other.Velocity2D.X * other.Statistics.Mass.Max;
                initialVelocity.Y = owner.Velocity2D.Y * owner.Statistics.Mass.Max - other.Velocity2D.Y * other.Statistics.Mass.Max;

                // Only the part of the momentum along the bounce direction pushes the target;
                // dividing by the target's mass turns it into a velocity change, so a target of
                // mass 1 in the example gets (10,0).
                float initialBounceComponent = initialVelocity.X * bounceVector.X + initialVelocity.Y * bounceVector.Y;

                finalVelocity = initialBounceComponent * bounceVector;

                VelocityChange.X = finalVelocity.X * other.Statistics.Mass.MaxReciprocal;
                VelocityChange.Y = finalVelocity.Y * other.Statistics.Mass.MaxReciprocal;

                // The magnitude uses the whole relative momentum, not just the projected part, so
                // the example deals 10 × DamagePerMomentum.
                ImpulseMagnitude = (float)Math.Sqrt(initialVelocity.X * initialVelocity.X + initialVelocity.Y * initialVelocity.Y);
            }

            other.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, VelocityChange);

            other.DealDirectDamage(this, DamagePerMomentum * ImpulseMagnitude, OwnerUID, -bounceVector, true);
        }
        public override void WriteUniqueActivationData()
        {
            // The write order must match ReadActivationPacket: position, impulse, direction, then
            // hit data.
            WriteActivationPosition();
            NetManager.Writer.WriteAsHalfVector2(Impulse);
            WriteActivationDirection();
            WriteOnActivateHitPacket();
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            Impulse = NetManager.Reader.ReadHalfVector2();
            ReadActivationDirection();
            ReadHitPacket();
        }
        public override void WriteOnActivateHitPacket()
        {
            // Written in the same order that ReadHitPacket reads it: time, velocity change,
            // magnitude, then the base data.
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
        public override float ShouldBeginCharging(AIShip ai)
        {
            // Charging uses the same score as activation, so the AI only starts charging when it
            // would also fire.
            return ShouldActivateUniqueLogic(ai);
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.ActiveStrategy == AIStrategy.Aggressive && ai.HasMovementLOS)
            {
                float targetVelocityMagnitude = ai.TargetUID != 0 ? ClientManager.EByID[ai.TargetUID].VelocityMagnitude : 0f;
                // Facing is clamped at zero and raised to Piloting*2.5, so better pilots need
                // tighter aim. Range falls to zero at (max speed + boost/mass)*Duration*30. Target
                // speed halves the score by 5 units.
                return (float)Math.Pow(Math.Max(0, ai.FaceDirectionDotToTarget), ai.Piloting * 2.5f) *
                    Math.Max(0, (1f - (ai.DistanceToTarget / ((ai.Statistics.Speed.Max + SpeedBoostForce * ai.Statistics.Mass.MaxReciprocal) * Duration * 30f)))) *
                    ai.ManueverResponseMultiplier() * MathHelper.Lerp(1f, 0.5f, Math.Min(1f, targetVelocityMagnitude * 0.2f));
            }
            return 0f;
        }
        public override Ability Clone()
        {
            return new Pounce(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration, DamagePerMomentum, SpeedBoostForce);
        }
        public override string GetIcon()
        {
            return "Movement";
        }
    }
}
