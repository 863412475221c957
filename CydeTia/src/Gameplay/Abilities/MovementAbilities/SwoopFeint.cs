/*
 * Makes the owner vanish into stealth and leaves a moving after-image just behind its target.
 * Local activation and remote replay share CommonActivationLogic, which needs a set TargetUID. The
 * logic bursts distortion at the owner, stops it, and places the image touching the target's back.
 * The image moves along the target's heading and is registered as an AI decoy. Stealth is then
 * applied for a fixed time minus estimated latency. The AI scores its use higher the farther the
 * target is within range.
 */
using System;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Audio;

#region Namespaces

#endregion Namespaces

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
	public class SwoopFeint : TargettedAbility
    {
		/// <summary>
		/// Seconds of stealth before latency is subtracted.
		/// </summary>
		public const float StealthDuration = 3;
		
        /// <summary>
        /// Speed and heading given to the after-image, taken from the target's motion at
        /// activation.
        /// </summary>
        private Vector2 ActivationVelocity;

        public SwoopFeint(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte payload, float range)
            :base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
        {
			// Constructors given no global cooldown or ID set both ability flags; the protected
			// one used by Clone leaves them to the base.
			IsStealthAbility = true;
			IsHologramAbility = true;
		}

		protected SwoopFeint(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
			float globalCooldown, ushort id, float range)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id, range)
		{
		}

		public override void Activate()
		{
			CommonActivationLogic();

			// Local activation runs the shared effects first, then the base activation.
			base.Activate();
		}

		/// <summary>
		/// Remote replay runs only the shared effects; the latency argument is not used here.
		/// </summary>
		public override void ActivateRemote(float latency)
		{
			CommonActivationLogic();
		}

		private void CommonActivationLogic()
		{
			// No target means nothing to swoop behind, so no effects and no stealth.
			if (TargetUID == 0)
				return;

			Entity target = ClientManager.EByID[TargetUID];
			Entity owner = ClientManager.EByID[OwnerUID];

			ParticleCreator.Burst(ref owner.Position2D, ref owner.SimulationState.Velocity,
				BurstDataManager.E_DistortSphere, Color.White, owner.BoundingSphere.Radius, 1, 0, 1, false);

			// All three kept states are zeroed so none of them still carries the old velocity.
			owner.SimulationState.Velocity = Vector3.Zero;
			owner.PreviousState.Velocity = Vector3.Zero;
			owner.DisplayState.Velocity = Vector3.Zero;

			// Steps back from the target's centre against its facing by both radii, so the spheres
			// just touch. Example: target at (100,0) facing (1,0), radii 10 and 5, gives (85,0).
			Vector2 behindTarget = target.Position2D + -target.SimulationState.FaceDirection * (target.BoundingSphere.Radius + owner.BoundingSphere.Radius);
			ActivationVelocity = target.VelocityDirection;
			// Capped at the owner's top speed. Example: target moving at 300 with owner max 250
			// gives an image speed of 250.
			ActivationVelocity *= Math.Min(owner.Statistics.Speed.Max, target.VelocityMagnitude);
			GameModelAfterImage afterImage = TransperencyAndDistortionManager.Instance.AddAfterImage(owner.GetGameModel(),
				new Vector3(behindTarget.X, 0, behindTarget.Y), new Vector3(0, target.SimulationState.Rotation, 0), new Vector3(ActivationVelocity.X, 0, ActivationVelocity.Y),
				4, 0.5f, true);
			ClientManager.AddAIDecoy(OwnerUID, afterImage, .9f, .5f);
			AudioManager.PlaySmartSound3D(SBType.Ability, "spookSwoop", afterImage);
			
			// Stored so the second burst and later use share the spot behind the target.
			ActivationPosition = behindTarget;
			ParticleCreator.Burst(ref ActivationPosition, ref target.SimulationState.Velocity,
				BurstDataManager.E_DistortSphere, Color.White, owner.BoundingSphere.Radius, 1, 0, 1, false);

			// Duration is shortened by the estimated latency, so 3 s with 0.1 s latency gives 2.9
			// s.
			BuffManager.State_Stealth.Apply(OwnerUID, OwnerUID, StealthDuration - EstimatedLatency);
			owner.SetStealthAmounts(1);
			owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
		}

		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			// Score is range fraction plus avoidance, times 0.85. Example: distance 300, Range
			// 600, avoidance 0 gives 0.5 × 0.85 = 0.425.
			if (ai.TargetUID != 0)
				return (Math.Min(ai.DistanceToTarget / Range, 1) + AIShip.DoGenericAvoidanceLogic(this, ai, 200, false, false, false, 1)) * .85f;
			return 0f;
		}

        public override Ability Clone()
        {
            return new SwoopFeint(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range);
        }
    }
}
