/*
 * A teleport ability that moves the owner up to Distance along ActivationDirection. A local
 * Activate takes the direction from the button and the current speed, sends them, and then runs
 * the shared effect. The remote path runs that effect with the values set by ReadActivationPacket.
 * CommonActivate shortens the jump by line of sight, then moves, faces and re-aims the entity's
 * velocity. It then plays the departure and arrival effects and draws trail lines. AI scoring
 * weighs jumping toward the target against sidestepping.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Audio;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class DirectionalBlink : Ability
    {
        /// <summary>
        /// Maximum jump length; line of sight can shorten it.
        /// </summary>
        public const float Distance = 250.0f;
        public const float PhaseDuration = 0.333f;
        /// <summary>
        /// Speed is kept through the jump. It travels in the packet as a half-precision float, so
        /// remote clients get a slightly rounded value.
        /// </summary>
        private float ActivationSpeed = 0.0f;

        public DirectionalBlink(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte maxPayload)
            :base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            IsMovementAbility = true;
            IsTeleportAbility = true;
        }

        protected DirectionalBlink(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte maxPayload, float globalCooldown,
           ushort id)
            :base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
        }

		public override void Activate()
		{
			if (Button != null)
			{
	            ActivationDirection = Button.Direction;
    	        // The button's Y is negated before the direction is stored and sent; every later
    	        // use, on both local and remote paths, relies on this flipped value.
    	        ActivationDirection.Y *= -1.0f;
			}
			// This must be read before WriteActivationPacket, because WriteUniqueActivationData
			// serializes it.
			ActivationSpeed = ClientManager.EByID[OwnerUID].VelocityMagnitude;

            WriteActivationPacket();

            CommonActivate();
        }

		public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            // Phase is shortened by EstimatedLatency; for example, 0.333 - 0.05 gives 0.283
            // seconds.
            BuffManager.State_Phase.Apply(OwnerUID, OwnerUID, (PhaseDuration - EstimatedLatency), 0.0f, 0.0f);
            Entity entity = ClientManager.EByID[OwnerUID];
            ParticleCreator.Burst(ref ActivationPosition, ref entity.SimulationState.Velocity, BurstDataManager.A_BlinkSource, entity.Faction.BrightTint, entity.BoundingSphere.Radius, 1.0f, 0, 1.0f, false);
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_DistortImplodeRing, new Color(255, 255, 255, 255),
                entity.BoundingSphere.Radius * 3.0f, 1.0f, 0, 0.5f, false);
            AudioManager.PlaySound3D(SBType.Ability, "blinkDepart", ref ActivationPosition, 1.0f);
            // The returned distance is used for both the landing point and the trail lengths, so
            // the trails end where the ship lands.
            float blinkDistance = ClientManager.CheckLineOfSightDistance(entity.Faction.Type, ActivationPosition, entity.BoundingSphere.Radius, ActivationPosition
                + ActivationDirection * Distance, ObstructType.Teleport, OwnerUID);
            entity.SimulationState.Position.X = ActivationPosition.X + ActivationDirection.X * blinkDistance;
            // The 2D direction's Y maps to world Z; world Y is left untouched.
            entity.SimulationState.Position.Z = ActivationPosition.Y + ActivationDirection.Y * blinkDistance;
            entity.SimulationState.FaceDirection = ActivationDirection;
            // For example, direction (0, 1) gives atan2(-1, 0) = -π/2.
            entity.SimulationState.Rotation = (float)Math.Atan2(-ActivationDirection.Y, ActivationDirection.X);
            // The old speed is redirected along the jump direction; speed 100 with direction (1,
            // 0) gives velocity X 100 and Z 0.
            entity.SimulationState.Velocity.X = ActivationSpeed * ActivationDirection.X;
            entity.SimulationState.Velocity.Z = ActivationSpeed * ActivationDirection.Y;
            entity.ResolveTeleport();
            ParticleCreator.Burst(entity.Position2D, Vector2.Zero, BurstDataManager.A_BlinkDestination, entity.Faction.BrightTint, entity.BoundingSphere.Radius, 1.0f,
                0, 1.0f, false);
            ParticleCreator.Burst(entity.Position2D, Vector2.Zero, BurstDataManager.E_StealthFieldRing, new Color(255, 255, 255, 255),
                entity.BoundingSphere.Radius * 3.25f, 1.5f, 0, 0.5f, false);
            AudioManager.PlaySound3D(SBType.Ability, "blinkArrive", ref entity.SimulationState.Position, 1.0f);
            const float dashLength = 4.0f;
            // Each dash is 4 long and repeats every 12 units.
            const float dashSpacingLength = 3.0f * dashLength;
            const float dashLineWidth = 3.0f;
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, blinkDistance, 10.0f, 0.0f, entity.Faction.BrightTint, LineDataManager.DashForward,
                dashSpacingLength, dashLength, dashLineWidth, true, 0.0f);
            const float gradientYTerm = 12.0f;
            const float gradientLineWidth = 3.0f;
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, blinkDistance, 10.0f, 0.0f, entity.Faction.BrightTint, LineDataManager.GradiantInverse,
                gradientYTerm, 1.0f, gradientLineWidth, true, 0.0f);
            const float distortYTerm = 3.0f;
            const float distortLineWidth = 3.0f;
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, blinkDistance, 16.0f, 0.0f, new Color(255, 255, 255, 60), LineDataManager.SineWaveDistort,
                distortYTerm, 1.0f, distortLineWidth, true, 0.0f);
            entity.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

		public override void WriteUniqueActivationData()
		{
			// The write order must match ReadActivationPacket: position, direction, speed.
			WriteActivationPosition();
			WriteActivationDirection();
			NetManager.WriteAsHalfSingle(ActivationSpeed);
		}

		public override void ReadActivationPacket()
		{
			ReadActivationPosition();
			ReadActivationDirection();
			ActivationSpeed = NetManager.ReadHalfSingle();
		}

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float value = 0.0f;
            float avoidanceScalar = 0.0f;
            // if the AI has a line of sight, assign the ActivationDirection to the target's direction
            if (ai.HasTeleportLOS)
            {
                ActivationDirection = ai.NormalizedVectorToMoveTarget;
                // The score grows with the cube of distance in thousands: 500 units gives 0.125
                // and 1000 gives 1.
                value = (float)Math.Pow((ai.DistanceToTarget * 0.001), 3.0);
            }
            // With OneMinusPiloting 0, pow(r, 0) is 1, so the score is simply twice the avoidance
            // value. Higher values skew the random factor toward 0, and the look-ahead distance is
            // lerped between 250 and 500.
            avoidanceScalar = 2.0f * (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusPiloting * 3.0f) 
                * AIShip.DoGenericAvoidanceLogic(this, ai, MathHelper.Lerp(Distance, Distance * 2.0f, ai.OneMinusPiloting), false, false, false, 1.0f);
            if (avoidanceScalar > value)
            {
                // When avoidance wins, the jump goes perpendicular to the facing, to a random
                // side, replacing the target direction.
                ActivationDirection = new Vector2(-ai.SimulationState.FaceDirection.Y, ai.SimulationState.FaceDirection.X) 
                    * Math.Sign(ClientManager.Rand.NextDouble() * 2.0 - 1.0);
            }
            return Math.Max(value, avoidanceScalar);
        }

        public override Ability Clone()
        {
            // The clone goes through the protected constructor, so GlobalCooldown and ID carry
            // over.
            return new DirectionalBlink(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
}
