/*
 * Defines a movement ability that cancels the owner's planar velocity. On local activation it
 * records the owner's X/Z velocity, applies an abrupt impulse equal to its negation, stops the
 * owner's entity states, and plays a particle burst, a sound and afterimages scaled by the
 * previous speed. The recorded velocity, activation position and time go into the activation
 * packet. Remote clients rebuild the direction and magnitude from those values. The AI weights use
 * by generic avoidance times how far its motion is from pointing along the target line.
 */
namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    using System;
    using CydeTia.Audio;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Entities.Ships.AIShips;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using CydeTia.Util;

    using Vector3 = Microsoft.Xna.Framework.Vector3;
    using Vector2 = Microsoft.Xna.Framework.Vector2;
    using MathHelper = Microsoft.Xna.Framework.MathHelper;
    
    public class AllStop : Ability
    {
        /// <summary>
        /// Planar velocity at activation. Y holds the simulation's Z component. It is filled
        /// locally in Activate or from the packet remotely.
        /// </summary>
        private Vector2 ActivationVelocity;

        public AllStop(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            IsMovementAbility = true;
        }
        protected AllStop(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        { }

        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            ActivationVelocity.X = owner.SimulationState.Velocity.X;
            ActivationVelocity.Y = owner.SimulationState.Velocity.Z;
            // ActivationVelocity must be stored before CommonActivate, because the impulse there
            // is built from it.
            CommonActivate(owner.VelocityDirection, owner.VelocityMagnitude);
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // Epsilon keeps a zero recorded velocity from dividing by zero. For example, a
            // velocity of (3, 4) gives a magnitude of about 5 and a direction of (0.6, 0.8).
            float magnitude2D = (float)Math.Sqrt(ActivationVelocity.X * ActivationVelocity.X + ActivationVelocity.Y * ActivationVelocity.Y) + MathUtil.Epsilon;
            CommonActivate(ActivationVelocity / magnitude2D, magnitude2D);
        }

        private void CommonActivate(Vector2 velocityDirection, float velocityMagnitude)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The impulse is the exact negation of the recorded velocity, which brings planar
            // motion to zero.
            owner.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, -ActivationVelocity, null, 1f, 0f, ActivationPosition);
            owner.StopAllEntityStates();
            // Particle speed is 2.75 × the previous speed.
            ParticleCreator.Burst(ActivationPosition, velocityDirection, BurstDataManager.C_AllStop, new Microsoft.Xna.Framework.Color(210, 200, 200, 255), velocityMagnitude * 2.75f, 1f, 0, (float)Math.PI * 0.125f, false);
            // Sound power rises with speed at 0.075 per unit and saturates at 1 once speed reaches
            // about 13.3.
            AudioManager.PlaySound3D(SBType.Ability, "allStop", ref ActivationPosition, 1f).SetPowerRatio(MathHelper.Clamp(velocityMagnitude * 0.075f, 0f, 1f));
            ClientManager.AddDistanceBasedAfterImageGenerator(owner, 0.2f, 0.5f, 1f, owner.BoundingSphere.Radius * 0.65f);
        }

        public override void WriteUniqueActivationData()
        {
            // Written in half precision. The order must match ReadActivationPacket: velocity, then
            // position, then time.
            NetManager.WriteAsHalfVector2(ActivationVelocity);
            WriteActivationPosition();
            WriteActivationTime();
        }

        public override void ReadActivationPacket()
        {
            ActivationVelocity = NetManager.ReadHalfVector2();
            ReadActivationPosition();
            ReadActivationTime();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Only scores against a movable target. With no target, or an immovable one, the score
            // is 0.
            if (ai.TargetUID != 0 && !ClientManager.EByID[ai.TargetUID].IsImmovable)
            {
                float minRangeRatio = 0f;
                // 1 − |dot| is 0 when moving straight toward or away from the target and 1 when
                // moving across it. The avoidance score is scaled by that factor.
                return AIShip.DoGenericAvoidanceLogic(this, ai, 300f, false, false, false, minRangeRatio) * (1f - Math.Abs(ai.VelocityDirection.X * ai.NormalizedVectorToTarget.X + ai.VelocityDirection.Y * ai.NormalizedVectorToTarget.Y));
            }
            return 0;
        }

        public override Ability Clone()
        {
            return new AllStop(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
}
