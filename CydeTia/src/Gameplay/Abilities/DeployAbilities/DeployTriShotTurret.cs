/*
 * Deploys an AI turret ship just behind its owner and gives it a fixed loadout built around a
 * tri-shot cannon. The activation check first stores a spawn offset taken from the owner's facing
 * and bounding radius, then defers to the base check. Local activation takes the turret entity,
 * gives it a cloned hull, deploys it, runs the base activation and then plays sound and a
 * distortion burst. Remote activation only plays that media. The AI score rises when the target is
 * near and its heading runs against the AI's vector to it.
 */
namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
	using System;

	using Microsoft.Xna.Framework;

	using Audio;
	using Gameplay.Entities;
	using Gameplay.Entities.Ships.AIShips;
	using Gameplay.Items;
	using Graphics.ThreeDimensional.Models;
	using Graphics.ThreeDimensional.Models.AttachedModels;
	using Graphics.ThreeDimensional.ParticleSystem;
	using Graphics.ThreeDimensional.ParticleSystem.Particles;
	using Gameplay.Buffs;
	using Gameplay.Entities.Ships;
	using Graphics.ThreeDimensional.ParticleSystem.Emitters;
	using Util;
	using CydeTia.Gameplay.Entities;
	using CydeTia.Gameplay.Entities.Ships.AIShips;

	public class DeployTriShotTurret : DeployAbility
	{
		#region Constructors

		public DeployTriShotTurret(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
			float piloting, byte maxActive)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1f, .5f)
		{ }
		/// <summary>
		/// Clone uses this private constructor to carry globalCooldown and id. Only this
		/// constructor sets SpawnRadius to the turret hull scale and EffectiveRadius to the
		/// tri-shot projectile range.
		/// </summary>
		private DeployTriShotTurret(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
			float globalCooldown, ushort id, float piloting, byte maxActive)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, 1f, .5f)
		{
			this.SpawnRadius = HullManager.T_Caracol.Scale;
			this.EffectiveRadius = Gameplay.Abilities.AbilityManager.P_TriShot.MaxDistanceOfProjectile;
		}

		#endregion

		#region Methods

		#region Activation Logic

		public override bool UniqueCanActivate()
		{
			// The offset is the reversed facing scaled past the owner's bounding sphere, so the
			// turret spawns clear of the owner. Example: facing (1,0,0), owner radius 30,
			// SpawnRadius 20 gives offset (-50,0,0).
			this.SpawnOffset = ClientManager.EByID[this.OwnerUID].SimulationState.FaceDirection * (-(ClientManager.EByID[this.OwnerUID].BoundingSphere.Radius + SpawnRadius));
			return base.UniqueCanActivate();
		}
		public override void Activate()
		{
			// The turret is fetched by the AI_Turret ID and cast to AIShip, so that entity must be
			// an AIShip.
			AIShip turret = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID);
			turret.SetHull(HullManager.T_Caracol.Clone());
			this.DeployAI(turret, false);

			base.Activate();

			this.CommonActivate();
		}
		/// <summary>
		/// Remote activation repeats only the sound and burst; it does not deploy again.
		/// </summary>
		public override void ActivateRemote(float latency)
		{
			this.CommonActivate();
		}
		private void CommonActivate()
		{
			AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref this.ActivationPosition);
			ParticleCreator.Burst(this.LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, this.LastDeployed.BoundingSphere.Radius, 1, 0, 1, false);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Each item is equipped with -1. MaxModule and RegenModule are equipped twice each.
		/// </summary>
		protected override void DoEquipingLogic(AIShip shipToEquip)
		{
			shipToEquip.Equip(EquipmentManager.S_MediumShield, -1);
			shipToEquip.Equip(EquipmentManager.S_MaxModule, -1);
			shipToEquip.Equip(EquipmentManager.S_MaxModule, -1);
			shipToEquip.Equip(EquipmentManager.S_RegenModule, -1);
			shipToEquip.Equip(EquipmentManager.S_RegenModule, -1);
			shipToEquip.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
			shipToEquip.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
			shipToEquip.Equip(EquipmentManager.E_BasicEngine, -1);
			shipToEquip.Equip(EquipmentManager.W_TriShotCannon, -1);
		}
		protected override void DoBuffLogic(Entity shipToBuff)
		{
			// The ship is both source and target of the buff, and a float.MaxValue duration keeps
			// it on indefinitely.
			BuffManager.F_VeryLightNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
		}

		#endregion

		public override float ShouldActivateUniqueLogic(AIShip ai)
		{ 
			if(ai.TargetUID != 0)
			{
				Entities.Entity target = ClientManager.EByID[ai.TargetUID];
				// Example: at distance 300 with a 600 range the ratio is .5, so the first factor
				// is 1 - .25 = .75. Beyond the range the factor clamps to 0.
				float degradeRatio = ai.DistanceToTarget / Gameplay.Abilities.AbilityManager.P_TriShot.MaxDistanceOfProjectile;
				// The second factor is the square root of the negated X/Y dot product, clamped at
				// 0. A dot of -.64 gives .8, so the score here would be .75 * .8 = .6.
				return Math.Max(0, 1f - degradeRatio * degradeRatio) * 
					(float)Math.Sqrt(Math.Max(0, -(target.VelocityDirection.X * ai.NormalizedVectorToTarget.X + target.VelocityDirection.Y * ai.NormalizedVectorToTarget.Y)));
			}
			// With no target the score is 0.
			return 0f;
		}
		public override Ability Clone()
		{
			return new DeployTriShotTurret(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload,
				this.GlobalCooldown, this.ID, this.Piloting, this.MaxActive);
		}

		#endregion
	}
}
