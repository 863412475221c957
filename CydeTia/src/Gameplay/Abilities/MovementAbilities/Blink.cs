/*
 * Teleports the owner along ActivationDirection up to Distance, stopping short where a teleport
 * obstruction blocks the path. Local use sends position and orientation before running
 * CommonActivate, and remote copies run the same CommonActivate. CommonActivate grants a short
 * phase state, plays departure and arrival effects, moves the ship, turns its velocity and facing
 * onto the new direction and then calls ResolveTeleport. ActivationPosition is overwritten with
 * the destination along the way.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Obstacles;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
	public class Blink : Ability
	{
		public float Distance;
		public float PhaseDuration = 0.333f;
		
		public Blink(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float distance)
		: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			Distance = distance;
			IsMovementAbility = true;
			IsTeleportAbility = true;
		}
		
		private Blink(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float distance)
		: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
		{
			Distance = distance;
		}

		public override void Activate()
		{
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

			// The phase length is cut by latency: 0.333 with 0.05 latency lasts 0.283 seconds.
			BuffManager.State_Phase.Apply(OwnerUID, OwnerUID, PhaseDuration - EstimatedLatency, 0, 0);
			
			AudioManager.PlaySound3D(SBType.Shot, "blinkDepart", ref ActivationPosition, 1);
			ParticleCreator.Burst(ref ActivationPosition, ref shooter.SimulationState.Velocity, BurstDataManager.A_BlinkSource, shooter.Faction.BrightTint, shooter.BoundingSphere.Radius, 1, 0, 1, false);
			ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_DistortImplodeRing, new Color(255, 255, 255, 255), shooter.BoundingSphere.Radius * 3, 1, 0, 0.5f);
			float height = 10;
			
			// The sweep uses the ship's bounding radius, so the returned distance may be shorter
			// than Distance; both the effects and the movement use it.
			float effectiveDistance = ClientManager.CheckLineOfSightDistance(shooter.Faction.Type, ActivationPosition, shooter.BoundingSphere.Radius, ActivationPosition + ActivationDirection * Distance, ObstructType.Teleport, OwnerUID);
			LineBatch.AddDirLine(ActivationPosition, ActivationDirection, effectiveDistance, height, 0, shooter.Faction.BrightTint, LineDataManager.DashForward, 12, 4, 3);
			LineBatch.AddDirLine(ActivationPosition, ActivationDirection, effectiveDistance, height, 0, shooter.Faction.BrightTint, LineDataManager.GradiantInverse, 12, 1, 3);
			LineBatch.AddDirLine(ActivationPosition, ActivationDirection, effectiveDistance, 16, 0, new Color(255, 255, 255, 60), LineDataManager.SineWaveDistort, 3, 1, 3);
			// ActivationPosition now becomes the destination: start (100, 0), direction (0, 1) and
			// effective distance 250 give (100, 250). The arrival effects below depend on this.
			ActivationPosition.X += ActivationDirection.X * effectiveDistance;
			ActivationPosition.Y += ActivationDirection.Y * effectiveDistance;

			AudioManager.PlaySound3D(SBType.Shot, "blinkArrive", ref ActivationPosition, 1);
			ParticleCreator.Burst(ref ActivationPosition, ref shooter.SimulationState.Velocity, BurstDataManager.A_BlinkDestination, shooter.Faction.BrightTint, shooter.BoundingSphere.Radius, 1, 0, 1, false);
			ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_StealthFieldRing, new Color(255, 255, 255, 255), shooter.BoundingSphere.Radius * 3.25f, 1.5f, 0, 0.5f);

			// Speed is kept but redirected along the blink direction; 2D Y maps to the 3D Z axis
			// here and in the position below.
			shooter.SimulationState.Velocity.X = ActivationDirection.X * shooter.VelocityMagnitude;
			shooter.SimulationState.Velocity.Z = ActivationDirection.Y * shooter.VelocityMagnitude;

			// The flash plays only when the active camera follows this ship.
			if(CameraManager.ActiveCamera.Target == shooter) { PostProcessManager.PlayTeleportFlash(1); }
			shooter.SimulationState.Position.X = ActivationPosition.X;
			shooter.SimulationState.Position.Z = ActivationPosition.Y;
			shooter.SimulationState.FaceDirection = ActivationDirection;
			shooter.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;

			// Called only after position, facing and velocity have all been set.
			shooter.ResolveTeleport();
		}

		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			float a = 0;
			// Facing alignment times how much of Distance the move target covers, capped at 1: dot
			// 0.8 at 200 of 400 gives 0.4, and at 800 gives 0.8.
			if(ai.HasTeleportLOS) { a = ai.FaceDirectionDotToMoveTarget * Math.Min((ai.DistanceToMoveTarget / Distance), 1); }
			float b = AIShip.DoGenericAvoidanceLogic(this, ai, 300, false, false, false);
			return Math.Max(a, b);
		}

		/// <summary>
		/// Write order must match ReadActivationPacket: position, then owner orientation.
		/// </summary>
		public override void WriteUniqueActivationData()
		{
			WriteActivationPosition();
			WriteOwnerOrientation();
		}

		public override void ReadActivationPacket()
		{
			ReadActivationPosition();
			ReadOwnerOrientation();
		}

		public override Ability Clone()
		{
			return new Blink(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Distance);
		}
	}
}
