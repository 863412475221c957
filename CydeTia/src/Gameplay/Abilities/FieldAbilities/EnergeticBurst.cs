using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
	/// <summary>
	/// Area burst centred on the activation point that damages every enemy within Radius.
	/// </summary>
	public class EnergeticBurst : Ability
	{
		/// <summary>
		/// 12 works as an "unresolved" sentinel; the real PowerHub capacity is looked up on the
		/// first local activation.
		/// </summary>
		private ushort PowerHubSize = 12;
		public float Radius;
		public float Damage;

		public EnergeticBurst(string name, AbilityType type, AbilityAlignment alignment, float radius, float damage, 
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            :base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			Radius = radius;
			Damage = damage;
			IsAEAbility = true;
		}

		private EnergeticBurst(string name, AbilityType type, AbilityAlignment alignment, float radius, float damage,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown,
            ushort id)
            :base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
		{
			Radius = radius;
			Damage = damage;
		}

		public override void Activate()
		{
			CommonActivate();
			ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, true);
			DoLocalHitLogic();
			base.Activate();
			// Hit lists are cleared only after base.Activate so the activation packet can still
			// include this activation's hits.
			ClearHitLists();
			// find the size of my powerhub
			// this is a little bit of embedded wackyness, but I don't expect to want to reference it ANYWHERE else besides here
			// if that changes, pull this out to a func in the Ability class
			if (PowerHubSize == 12)
			{
				var ship = ClientManager.EByID[OwnerUID] as Ship;
				// Reset before the search so that a hull with no PowerHub node leaves 0 and the
				// lookup is not repeated.
				PowerHubSize = 0; // set it to 0 now, so if we don't find the node, it won't throw itself into a recursive loop.
				for (int i = 0; i < ship.Hull.EquipNodes.Length; i++)
				{
					if (EquipTypeManager.EquipNodeData[(int)ship.Hull.EquipNodes[i].ID][0] == EquipType.PowerHub)
					{
						PowerHubSize = ship.Hull.EquipNodes[i].Capacity;
						break; // we found the PowerHub, so we don't need to search any more
					}
				}
			}
		}

		/// <summary>
		/// Remote copies play only the visuals and sound; damage comes from the hit list in the
		/// packet.
		/// </summary>
		public override void ActivateRemote(float latency)
		{
			CommonActivate();
		}

		private void CommonActivate()
		{
			ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_EnergeticBurst, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1.0f, 1, 1.0f, false);
			AudioManager.PlaySound3D(SBType.Ability, "arcaneExplosion", ref ActivationPosition, 1.0f);
		}

		public override void OnEnemyHit(ushort entityUID)
		{
			var hit = ClientManager.EByID[entityUID];
			hit.DealDirectDamage(this, Damage, OwnerUID, ActivationPosition - hit.Position2D, true);
		}

		public override void WriteUniqueActivationData()
		{
			WriteActivationPosition();
			WriteOnActivateHitPacket();
		}

		public override void ReadActivationPacket()
		{
			ReadActivationPosition();
			ReadHitPacket();
		}

		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			float numHits = 0.0f;
			// Less skilled pilots check a randomly enlarged radius, adding between 1 and 1 plus 2
			// times OneMinusPiloting to Radius, so they overestimate reach.
			ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, Radius + (1.0f + 2.0f * ai.OneMinusPiloting * (float)ClientManager.Rand.NextDouble()), true, true);
			FilterOutWObjectHits(HitEnemyEntityUIDs);
			// rate each hit as 20% of the powerhub size
			float ratePerHit = (float)PowerHubSize * 0.2f;
			numHits = HitEnemyEntityUIDs.Count * ratePerHit * GlobalCooldownMedium;
			// The shared hit list is emptied so this AI probe does not leak into a real
			// activation.
			HitEnemyEntityUIDs.Clear();
			return numHits * ai.ManueverResponseMultiplier();
		}

		public override Ability Clone()
		{
			return new EnergeticBurst(Name, Type, Alignment, Radius, Damage, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
		}
	}
}
