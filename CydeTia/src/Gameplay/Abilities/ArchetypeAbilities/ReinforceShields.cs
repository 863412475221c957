/*
 * Applies a timed buff to the ability's own owner, aimed along an activation direction, and plays
 * a 3D sound, on both local and remote activation. Local activation reads the aim from the input
 * button with its Y negated, runs the shared buff-and-sound step, then calls the base activation.
 * Remote activation runs the same step with the direction read from the activation packet. For AI
 * use, the ability aims at the current target and takes its score from the shared avoidance logic.
 */
using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;

using System;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
	public class ReinforceShields : Ability
	{
		public float Duration;

		public ReinforceShields(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
		                        float hullCost, byte payload, float duration)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
		{
			Duration = duration;
			// Activation is keyed to the Pressed button state; the protected constructor used by
			// Clone does not set this.
			ActivationState = ButtonWrapperState.Pressed;
		}
		protected ReinforceShields(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
		                           float hullCost, byte payload,float globalCooldown, ushort id, float duration)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
		{
			Duration = duration;
		}

		public override void Activate()
		{
			if (Button != null)
			{
				ActivationDirection = Button.Direction;
				// The button's Y is negated before use, the same flip applied in TargetLock and
				// the gatling cannon.
				ActivationDirection.Y *= -1;
			}
			// The buff and sound run before base.Activate, so they happen before anything the base
			// activation does.
			CommonActivate();
			base.Activate();
		}

		public override void ActivateRemote(float latency)
		{
			CommonActivate();
		}

		private void CommonActivate()
		{
			Entity owner = ClientManager.EByID[OwnerUID];

			// The owner is both source and target. The duration is shortened by the estimated
			// latency: a 5 s Duration with 0.2 s latency applies a 4.8 s buff.
			BuffManager.DSP_VeryStrong_StrongSpread_WithFade.Apply(OwnerUID, OwnerUID, Duration - EstimatedLatency, ActivationDirection.X, ActivationDirection.Y);
            AudioManager.PlaySound3D(Audio.SBType.Ability, "flashUp", ref ActivationPosition);
		}

		#region Activation Packet Logic
		public override void WriteUniqueActivationData()
		{
			// Only the direction is sent; ReadActivationPacket must read exactly what is written
			// here.
			WriteActivationDirection();
		}
		public override void ReadActivationPacket()
		{
			ReadActivationDirection();
		}
		#endregion

		#region AI
		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			if (ai.TargetUID != 0)
			{
				ActivationDirection = ai.NormalizedVectorToTarget;
				// A target is required; the score comes from the generic avoidance logic with 300
				// as its distance argument.
				return AIShip.DoGenericAvoidanceLogic(this, ai, 300.0f);
			}
			return 0.0f;
		}
		#endregion

		#region Abstract
		public override Ability Clone()
		{
			// Uses the protected constructor so the clone keeps GlobalCooldown and ID.
			return new ReinforceShields(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
			                            Duration);
		}
		#endregion
	}
}
