/*
 * Heals and reloads friendly entities that are inside a circle around the owner, sized by the
 * owner's hull DefaultScale. The activation check gathers friendly collisions into
 * HitFriendlyEntityUIDs and removes the owner. It passes only if another entity remains. Local
 * activation runs the hit logic on that list, plays a sound, runs the base activation and then
 * clears the lists. The hit list is sent in the activation packet, and remote activation plays
 * only the sound.
 */
namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
	using System;

	using Audio;
	using Gameplay.Entities.Ships.AIShips;
	using Gameplay.PowerUps;
	using Graphics.ThreeDimensional.ParticleSystem;
	using Graphics.ThreeDimensional.ParticleSystem.Emitters;
	using Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
	using Graphics.TwoDimensional.SpriteSheets;
	using Util;
	using CydeTia.Gameplay.Entities.Ships.AIShips;

	public class BaseHubResupply : Ability
	{
		#region Fields

		/// <summary>
		/// RepairRatio is a fraction of the target's MaxHP: .25 on a 400 MaxHP target heals 100.
		/// </summary>
		public float RepairRatio;
		/// <summary>
		/// ReloadRatio is passed unchanged to each target's PayloadAdjust.
		/// </summary>
		public float ReloadRatio;

		#endregion

		#region Constructors

		public BaseHubResupply(string name, AbilityType type, AbilityAlignment alignment, float repairRatio, float reloadRatio, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			this.RepairRatio = repairRatio;
			this.ReloadRatio = reloadRatio;
		}
		private BaseHubResupply(string name, AbilityType type, AbilityAlignment alignment, float repairRatio, float reloadRatio, float cooldown, float energyCost, float heatCost,
			float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
		{
			this.RepairRatio = repairRatio;
			this.ReloadRatio = reloadRatio;
		}

		#endregion
		
		#region Methods

		#region ActivationLogic

		public override bool UniqueCanActivate()
		{
			// The list is cleared first so that UIDs left from an earlier check are not counted.
			this.HitFriendlyEntityUIDs.Clear();
			Entities.Entity ownerEntity = ClientManager.EByID[this.OwnerUID];
			ClientManager.GetFriendlyCircleCollisions(this, ownerEntity.Position2D, ownerEntity.GetHull().DefaultScale, true, true);

			// Without this step the owner would count as its own target, and the check would pass
			// even when it stands alone.
			this.HitFriendlyEntityUIDs.Remove(this.OwnerUID);

			if (this.HitFriendlyEntityUIDs.Count > 0)
				return true;
			return false;
		}
		public override void Activate()
		{
			// Hit logic runs before base.Activate and ClearHitLists, while the list from
			// UniqueCanActivate is still filled.
			this.DoLocalHitLogic();
			AudioManager.PlaySound3D(SBType.UI, "resupply", ref ClientManager.EByID[OwnerUID].Position2D);
			base.Activate();
			this.ClearHitLists();
		}
		/// <summary>
		/// Remote clients only play the sound; the hit list arrives through ReadActivationPacket.
		/// </summary>
		public override void ActivateRemote(float latency)
		{
			AudioManager.PlaySound3D(SBType.UI, "resupply", ref ClientManager.EByID[OwnerUID].Position2D);
		}

		#endregion

		#region Hit Logic

		public override void OnFriendlyHit(ushort entityUID)
		{
			Entities.Entity target = ClientManager.EByID[entityUID];
			target.Heal(this, target.MaxHP * this.RepairRatio, this.OwnerUID);
			target.PayloadAdjust(this.ReloadRatio);

			// A cross-animated power-up emitter is attached to the healed target and sized from
			// its bounding radius times root two.
			TempEmitter temp = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_PowerUp, 1f, TempEmitterDataManager.PowerUp, PowerUp.InteractableTint,
				target, target.BoundingSphere.Radius * MathUtil.SqrtTwo, MathUtil.OneOverRootTwo);
			temp.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["cross"];
		}
		
		#endregion

		#region Networking Helpers

		public override void WriteUniqueActivationData()
		{
			this.WriteOnActivateHitPacket();
		}
		public override void ReadActivationPacket()
		{
			this.ReadHitPacket();
		}

		#endregion

		/// <summary>
		/// The score is always float.MaxValue, whatever the state of the AI.
		/// </summary>
		public override float ShouldActivateUniqueLogic(AIShip ai)
		{ 
			return float.MaxValue;
		}
		public override Ability Clone()
		{
			return new BaseHubResupply(this.Name, this.Type, this.Alignment, this.RepairRatio, this.ReloadRatio, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID);
		}

		#endregion
	}
}
