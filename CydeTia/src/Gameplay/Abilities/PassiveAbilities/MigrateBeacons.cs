/*
 * When an enemy carrying the owner's beacons dies, moves those beacons to the nearest enemy within
 * Radius of where it died. OnDeath runs on the owner's local client, stores the dead entity and
 * its beacon count, and calls TryActivate. UniqueCanActivate searches around the corpse and keeps
 * only the closest valid hit. Activate then runs the hit logic, which draws the beams, plays a
 * sound and attaches each beacon to the new target. The packet carries position, count and hit
 * list so other clients can replay the transfer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Abilities.LaserAbilities;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class MigrateBeacons : Ability
    {
		/// <summary>
		/// Beam width per moved beacon; four beacons give a width of 12.
		/// </summary>
		private const float WidthPerBeacon = 3f;
        public const float Radius = 1500f;

		private byte NumBeaconsToTransfer;
		/// <summary>
		/// Set by OnDeath, read by UniqueCanActivate and Activate, and cleared after activation.
		/// </summary>
		private ushort DeadUID;

        List<float> Distances;

        public MigrateBeacons(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
		{
		}

        protected MigrateBeacons(
            string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
		{
			// Activation costs are turned off; OnDeath starts the activation.
			DoActivationCostLogic = false;

            EventManager.OnDeath += OnDeath;
            Distances = new List<float>();
        }

		public override bool UniqueCanActivate()
		{
            HitEnemyEntityUIDs.Clear();
			// The dead entity must still be in EByID, because its position is the search centre.
			if (ClientManager.EByID.Keys.Contains(DeadUID))
			{
				ActivationPosition = ClientManager.EByID[DeadUID].Position2D;
                ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, true);
                // Filtering happens before sorting, so the nearest remaining candidate is the one
                // kept.
                FilterOutWObjectHitsSmart(HitEnemyEntityUIDs);
                FilterOutUnmannedHitsSmart(HitEnemyEntityUIDs);

                if (HitEnemyEntityUIDs.Count > 0)
                {
                    // After sorting, index 0 is the closest hit. The rest are dropped so all
                    // beacons go to one target.
                    SortEnemyHitsByDistance(Distances);
                    //Only get the closest
                    ushort uid = HitEnemyEntityUIDs[0];
                    HitEnemyEntityUIDs.Clear();
                    HitEnemyEntityUIDs.Add(uid);

					return true;
                }
			}
			return false;
		}

        public override void Activate()
        {
            // Reads the corpse's position again, so the dead entity must still be in EByID at this
            // point.
            ActivationPosition = ClientManager.EByID[DeadUID].Position2D;

            DoLocalHitLogic();
            base.Activate();

            ClearHitLists();
			// Resetting DeadUID after the hit logic stops a later activation from reusing this
			// corpse.
			DeadUID = 0;
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
			Entity hit = ClientManager.EByID[entityUID];

			float width = WidthPerBeacon * NumBeaconsToTransfer;

			LineBatch.AddLine(ActivationPosition, hit.Position2D, width, .4f, GeminiLaser.Tint, LineDataManager.Wave);
			LineBatch.AddLine(hit.Position2D, ActivationPosition, width * GlobalCooldownLong, .4f, GeminiLaser.Tint, LineDataManager.SineForward);
            AudioManager.PlaySoundOnRay(SBType.Ability, "migrateBeacons", ActivationPosition, hit.Position2D);

			for (int i = 0; i < NumBeaconsToTransfer; i++)
			{
				owner.AttachGeminiBeaconTo(entityUID);
			}
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
			// The count is one byte between position and hit list, matching the order in
			// ReadActivationPacket.
			NetManager.Writer.Write(NumBeaconsToTransfer);
            WriteOnActivateHitPacket();
        }

		public override void ReadActivationPacket()
		{
            ReadActivationPosition();
			NumBeaconsToTransfer = NetManager.Reader.ReadByte();
			ReadHitPacket();
		}

        public bool OnDeath(Entity dead, Entity killer)
        {
			if (OwnerUID != 0)
			{
				Entity owner = ClientManager.EByID[OwnerUID];
				if (owner.IsLocal == 1)
				{
					if (owner.Faction.EnemyFactions.Contains(dead.Faction.Type))
					{
						// Only enemy-faction deaths carrying at least one of the owner's beacons
						// lead to an activation attempt.
						NumBeaconsToTransfer = owner.GetNumberOfBeaconsOnTarget(dead.UID);
						if (NumBeaconsToTransfer > 0)
						{
							DeadUID = dead.UID;
							TryActivate(false);
						}
					}
				}
			}

            return false;
        }

        public override Ability Clone()
        {
            return new MigrateBeacons(Name, Type, Alignment,
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID);
        }

        public override void Dispose()
        {
			EventManager.OnDeath -= OnDeath;
            base.Dispose();
        }
    }
}
