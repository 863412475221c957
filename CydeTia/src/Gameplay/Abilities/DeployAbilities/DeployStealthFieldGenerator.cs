/*
 * Deploys a drone: Activate takes the shared dummy AI entity, gives it a clone of the T_Vortop
 * hull and hands it to DeployAI, then runs base activation and plays a drop sound. The equip and
 * buff overrides fit out the drone with a shield, two max modules and a stealth pulse item, plus a
 * permanent light buff and stealth and vanish buffs. AI scoring counts the ships of both sides
 * near the AI.
 */
namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
	using Audio;
	using Gameplay.Entities;
	using Gameplay.Entities.Ships.AIShips;
	using Gameplay.Items;
	using Graphics.ThreeDimensional.Models;
	using Graphics.ThreeDimensional.ParticleSystem.Particles;
	using Buffs;
	using Gameplay.Entities.Ships;
	using Util;
	using CydeTia.Gameplay.Entities;
	using CydeTia.Gameplay.Entities.Ships.AIShips;

	/// <summary>
	/// Drops a stealth drone that stays stealthed by re-pulsing its stealth on a timer.
	/// </summary>
	public class DeployStealthFieldGenerator : DeployAbility
	{
		#region Fields

		/// <summary>
		/// Used only by ShouldActivateUniqueLogic, as the radius of the circle in which nearby
		/// ships are counted.
		/// </summary>
		public float Radius;
		/// <summary>
		/// The stealth and vanish buffs from DoBuffLogic last twice this many seconds.
		/// </summary>
		public float TickInterval;
		#endregion

		#region Constructors

		public DeployStealthFieldGenerator(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
			float piloting, byte maxActive, float radius, float tickInterval)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1f, .5f)
		{
			this.Radius = radius;
			this.TickInterval = tickInterval;
		}
		private DeployStealthFieldGenerator(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
			float globalCooldown, ushort id, float piloting, byte maxActive, float radius, float tickInterval)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, 1f, .5f)
		{
			this.Radius = radius;
			this.TickInterval = tickInterval;

			// Only this constructor, which Clone uses, sets SpawnRadius and EffectiveRadius; the
			// public constructor leaves them at their base values.
			this.SpawnRadius = HullManager.T_Vortop.Scale;
			// An EffectiveRadius of 0 means the drone has no attack reach.
			this.EffectiveRadius = 0f;
		}

		#endregion
		
		#region Methods

		#region Activation Logic

		public override void Activate()
		{
			AIShip dummy = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID);
			dummy.SetHull(HullManager.T_Vortop.Clone());
			this.DeployAI(dummy, false);

			base.Activate();

			AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref this.ActivationPosition);
		}
		/// <summary>
		/// Remote clients only play the drop sound, and the latency argument is not used.
		/// </summary>
		public override void ActivateRemote(float latency)
		{
			AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref this.ActivationPosition);
		}

		#endregion

		#region Helpers

		protected override void DoEquipingLogic(AIShip shipToEquip)
		{
			shipToEquip.Equip(EquipmentManager.S_Shield, -1);
			shipToEquip.Equip(EquipmentManager.S_MaxModule, -1);
			shipToEquip.Equip(EquipmentManager.S_MaxModule, -1);
			
			shipToEquip.Equip(EquipmentManager.MN_StealthPulse, -1);
		}
		protected override void DoBuffLogic(Entity shipToBuff)
		{
			// A duration of float.MaxValue keeps this buff on for the drone's whole life.
			BuffManager.F_ExtremelyLightNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
			// Two tick intervals of stealth means one missed pulse does not drop the stealth.
			BuffManager.State_Stealth.Apply(shipToBuff.UID, shipToBuff.UID, this.TickInterval * 2);
			BuffManager.Gen_Vanish.Apply(shipToBuff.UID, shipToBuff.UID, this.TickInterval * 2);
			shipToBuff.SetStealthAmounts(1f);
		}

		#endregion

		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			// Friendly and enemy ships are counted together, so crowded areas score higher, scaled
			// by the square of pilot skill. The hit lists are cleared right after so they do not
			// leak into activation.
			ClientManager.GetFriendlyCircleCollisions(this, ai.Position2D, this.Radius, true, true);
			ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, this.Radius, true, true);
			// For example, 2 friendly hits and 3 enemy hits with PilotingSquared 0.64 give a score
			// of 5 × 0.64 = 3.2.
			float res = (this.HitFriendlyEntityUIDs.Count + this.HitEnemyEntityUIDs.Count) * ai.PilotingSquared;
			this.ClearHitLists();
			return res;
		}
		public override Ability Clone()
		{
			// GlobalCooldown and ID are passed as well, so the copy goes through the private
			// constructor and gets its spawn and effective radii.
			return new DeployStealthFieldGenerator(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload,
				this.GlobalCooldown, this.ID, this.Piloting, this.MaxActive, this.Radius, this.TickInterval);
		}

		#endregion
	}
}
