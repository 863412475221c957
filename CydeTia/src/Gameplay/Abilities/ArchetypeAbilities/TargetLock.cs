/*
 * Marks one enemy with a lock debuff that lasts until this owner locks a different enemy.
 * UniqueCanActivate picks an aim (button, AI target vector, or facing), gathers enemies in a cone
 * up to Range, filters them, and drops the enemy that already holds this owner's lock, so repeated
 * use moves to someone new. Activate takes the first remaining entry, and OnEnemyHit removes one
 * lock stack from PreviousUID before locking the new enemy. PreviousUID is updated after
 * activation, sent in the activation packet, and copied when the ability moves to a new owner.
 */
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;
using CydeTia.Util.SmartParams;

using System;
using System.Collections.Generic;
using System.Linq;

using CydeTia.Audio;
using CydeTia.GUI;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
	public class TargetLock : Ability
	{
		public const float DamageModifier = 0.35f;
        public const float SteathRegenMultModifier = -0.8f;

		public float Range;
        /// <summary>
        /// UID of the enemy locked by the last activation; used both to exclude it from new
        /// searches and to strip its lock.
        /// </summary>
        protected ushort PreviousUID;

		protected Buff Buff;

		public TargetLock(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
		                  float hullCost, byte payload, float range)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
		{
			Range = range;
		}
		protected TargetLock(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
		                     float hullCost, byte payload, float globalCooldown, ushort id, float range)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
		{
			Range = range;
		}

		public override bool UniqueCanActivate()
		{
			Entity owner = ClientManager.EByID[OwnerUID];

			ActivationPosition = owner.Position2D;
			if (Button != null)
			{
				ActivationDirection = Button.Direction;
				ActivationDirection.Y *= -1;
			}
			else if (owner is AIShip)
			{
				AIShip ai = (owner as AIShip);
				ActivationDirection = ai.NormalizedVectorToTarget;
			}
			else ActivationDirection = owner.SimulationState.FaceDirection;

			HitEnemyEntityUIDs.Clear();
			ClientManager.GetEnemyConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, Range, 0.0f, 1.0f, HitEnemyEntityUIDs, false, true);
			FilterOutWObjectHitsSmart(HitEnemyEntityUIDs);
			FilterOutPrioritySmart(HitEnemyEntityUIDs);

			// ContainsKey guards against the old target having left the entity table. If that
			// target still carries this owner's lock, it is removed from the candidates.
			if (ClientManager.EByID.ContainsKey(PreviousUID) && ClientManager.EByID[PreviousUID].GetNumberOfDebuffsByID(BuffManager.S_TargetLock.ID, OwnerUID) > 0)
			{
				HitEnemyEntityUIDs.Remove(PreviousUID);
			}

			// Activate relies on this leaving the chosen hit at index 0.
			GetHitClosestToDirection(HitEnemyEntityUIDs, ActivationPosition, ActivationDirection);

			if (HitEnemyEntityUIDs.Count > 0) return true;
			else
			{
				// With no targets the activation fails, and the error is shown only when
				// CanAddErrorMessage allows.
				if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityNoTargetsFound);
			}
			return false;
		}

		public override void Activate()
		{
			// Valid only after a successful UniqueCanActivate; an empty list would throw here.
			TargetUID = HitEnemyEntityUIDs[0];
			DoLocalHitLogic();

			// do remote logic

			base.Activate();

			// PreviousUID is assigned only after the hit logic and base activation, so anything
			// run during those steps still sees the old target.
			ClearHitLists();

			// set previous UID
			PreviousUID = TargetUID;
		}

		public override void OnEnemyHit(ushort entityUID)
		{
			Entity owner = ClientManager.EByID[OwnerUID];

			// remove debuff on previous target if present
			if (ClientManager.EByID.ContainsKey(PreviousUID))
			{
				ClientManager.EByID[PreviousUID].RemoveDebuffsByID(BuffManager.S_TargetLock.ID, 1, OwnerUID);
			}

			// A float.MaxValue duration means the lock effectively never expires on its own; it is
			// cleared by the next activation's removal above.
			BuffManager.S_TargetLock.Apply(OwnerUID, entityUID, float.MaxValue, 0.0f, 0.0f);

			AudioManager.PlaySmartSound3D(SBType.Ability, "ats", ClientManager.EByID[OwnerUID]);
			AudioManager.PlaySmartSound3D(SBType.Ability, "ats", ClientManager.EByID[entityUID]);
		}

		#region Activation Packet Logic
		public override void WriteUniqueActivationData()
		{
			// PreviousUID is written before the hit data, and ReadActivationPacket reads in the
			// same order.
			NetManager.Writer.Write(PreviousUID);
			WriteOnActivateHitPacket();
		}
		public override void ReadActivationPacket()
		{
			PreviousUID = NetManager.Reader.ReadUInt16();
			ReadHitPacket();
		}
		#endregion

		#region AI
		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			if (HitEnemyEntityUIDs.Count > 0)
			{
				// If the best hit has near-zero priority (below 0.01), the AI never fires.
				if (ClientManager.EByID[HitEnemyEntityUIDs[0]].Priority < 0.01f) return 0.0f;
			}

			if (ai.TargetUID == 0) return 0.0f;
			else
			{
				Entity targetEntity = ClientManager.EByID[ai.TargetUID];
				int numDebuffs = targetEntity.GetNumberOfDebuffsByID(BuffManager.S_TargetLock.ID, ai.UID);

				// The score is 0 if the target already has this AI's lock. Otherwise it ramps with
				// the time since the last activation: 2 s gives 0.5, and 4 s or more gives 1.
				return (numDebuffs == 0 ? 1 : 0) * (float)Math.Min(1.0f, (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime) * 0.25f);
			}
		}
		#endregion

		#region Abstract Logic
		public override Ability Clone()
		{
			return new TargetLock(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown,
			                      ID, Range);
		}
		public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
		{
			base.SpecialCaseTransferLogic(originalAbility, newOwner);

			// copy previous uid
			TargetLock original = (originalAbility as TargetLock);
			// Keeps the previous target so the new owner can still strip the old lock.
			PreviousUID = original.PreviousUID;
		}
		#endregion
	}
}
