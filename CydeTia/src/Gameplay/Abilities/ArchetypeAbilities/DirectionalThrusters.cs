/*
 * Gives a ship a one-shot push along a chosen direction. Locally, Activate takes the direction
 * from the button, sends the activation packet and then runs CommonActivate; remote copies read
 * position, direction and time from the packet and run the same CommonActivate. CommonActivate
 * applies the impulse and plays the exhaust burst, sound and after-image trail, and stamps the
 * manoeuvre time. For AI ships, ShouldActivateUniqueLogic both scores the ability and sets
 * ActivationDirection, which Activate keeps when there is no button.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;
using CydeTia.Gameplay.Obstacles;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
	public class DirectionalThrusters : Ability
	{
		public const float Distance = 250;
		public const float PhaseDuration = 0.2f;
		
		private float ThrustForce;
		
		public DirectionalThrusters(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float thrustForce)
		: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			IsMovementAbility = true;
			ThrustForce = thrustForce;
		}

		protected DirectionalThrusters(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float thrustForce)
		: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
		{
			ThrustForce = thrustForce;
		}

		public override void Activate()
		{
			// With no Button, as for AI ships, ActivationDirection keeps whatever
			// ShouldActivateUniqueLogic left there. The button's Y is negated before it is used
			// and sent.
			if(Button != null) { ActivationDirection = Button.Direction; ActivationDirection.Y *= -1; }
			WriteActivationPacket();
			CommonActivate();
		}

		public override void ActivateRemote(float latency)
		{
			CommonActivate();
		}

		private void CommonActivate()
		{
			Entities.Entity shooter = ClientManager.EByID[OwnerUID];

			// Force is scaled by the mass statistic's MaxReciprocal: ThrustForce 400 with
			// MaxReciprocal 0.02 gives magnitude 8, so direction (0, 1) yields an impulse of (0,
			// 8).
			float magnitude = ThrustForce * shooter.Statistics.Mass.MaxReciprocal;
			shooter.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(magnitude * ActivationDirection.X, magnitude * ActivationDirection.Y), null, 1, 0, ActivationPosition);
			ParticleCreator.Burst(shooter.Position2D, -ActivationDirection, BurstDataManager.C_AllStop, new Color(210, 200, 200, 255), 12, 1, 0, MathHelper.Pi / 8);

			AudioManager.PlaySound3D(SBType.Shot, "vectorBoost", ref shooter.Position2D, 1);
			shooter.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
			ClientManager.AddDistanceBasedAfterImageGenerator(shooter, 0.25f, 0.25f, 1, shooter.BoundingSphere.Radius);
		}

		/// <summary>
		/// Write order must match ReadActivationPacket: position, then direction, then time.
		/// </summary>
		public override void WriteUniqueActivationData()
		{
			WriteActivationPosition();
			WriteActivationDirection();
			WriteActivationTime();
		}

		public override void ReadActivationPacket()
		{
			ReadActivationPosition();
			ReadActivationDirection();
			ReadActivationTime();
		}

		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			float a = 0,
				  b = 0;
			if (ai.HasMovementLOS)
			{
				ActivationDirection = ai.NormalizedVectorToMoveTarget;
				// Cubic in distance per thousand units: 500 gives 0.125, 1000 gives 1 and 2000
				// gives 8, so far-off move targets dominate the score.
				a = (float)Math.Pow(ai.DistanceToMoveTarget * 0.001, 3);
			}
			// With OneMinusPiloting 0 the random power is 1, so b is twice the avoidance score;
			// larger values shrink the random factor on most rolls.
			b = 2 * (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusPiloting * 3) * AIShip.DoGenericAvoidanceLogic(this, ai, MathHelper.Lerp(500, 750, ai.OneMinusPiloting), false, false, false);
			// When avoidance wins, thrust goes along the facing turned a quarter turn, to a
			// randomly chosen side.
			if (b > a) { ActivationDirection = new Vector2(-ai.SimulationState.FaceDirection.Y, ai.SimulationState.FaceDirection.X) * Math.Sign(ClientManager.Rand.NextDouble() * 2 - 1); }
			return Math.Max(a, b);
		}

		public override Ability Clone()
		{
			return new DirectionalThrusters(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, ThrustForce);
		}
	}
}
