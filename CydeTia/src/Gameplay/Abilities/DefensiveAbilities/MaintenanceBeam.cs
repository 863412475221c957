/*
 * Heals the single most damaged friendly ship near the owner. UniqueCanActivate gathers friendlies
 * within Radius, drops the owner, drops any whose HPToMaxDelta is under half of HealAmount and any
 * blocked by line of sight, then leaves only the entity missing the most hull in
 * HitFriendlyEntityUIDs. Activate runs the hit logic on that list, activates the base and clears
 * the lists. OnFriendlyHit does the heal and plays its beam, sound and particle effects, and the
 * activation packet carries the hit list to remote clients.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ArchetypeAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.PowerUps;
using CydeTia.GUI;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Gameplay.Obstacles;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
	public class MaintenanceBeam : Ability
	{
		public float Radius;
		public float HealAmount;

		private float HighestPriority;
	
		public MaintenanceBeam(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float radius, float healAmount) 
		: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
		{
			Radius = radius;
			HealAmount = healAmount;
		}

		protected MaintenanceBeam(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float radius, float healAmount) 
		: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
		{
			Radius = radius;
			HealAmount = healAmount;
		}

        public override bool UniqueCanActivate()
        {
            // The collision query is relied on to fill this list, so leftovers from a previous
            // check are cleared first.
            HitFriendlyEntityUIDs.Clear();
            Entities.Entity owner = ClientManager.EByID[OwnerUID];
            ClientManager.GetFriendlyCircleCollisions(this, ClientManager.EByID[OwnerUID].Position2D, Radius, true, true);
            HitFriendlyEntityUIDs.Remove(OwnerUID);
            // With HealAmount 100, targets whose HPToMaxDelta is below 50 are dropped.
            float minHealRatio = HealAmount * 0.5f;

            // Iterates backwards so that RemoveAt does not skip the entry that slides into the
            // removed slot.
            for (int i = HitFriendlyEntityUIDs.Count - 1; i >= 0; i--)
            {
                if (ClientManager.EByID[HitFriendlyEntityUIDs[i]].HPToMaxDelta < minHealRatio) { HitFriendlyEntityUIDs.RemoveAt(i); }
            }
            FilterHitsByLOS(HitFriendlyEntityUIDs, owner.Faction.Type, owner.Position2D, MathUtil.Epsilon, ObstructType.Laser);

            if (HitFriendlyEntityUIDs.Count > 0)
            {
                // Because the comparison is strict and starts from 0, an entity missing no hull is
                // never chosen, and ties keep the earlier entry: missing amounts 30, 80, 80 select
                // the first 80. TargetUID 0 marks that nothing was picked.
                HighestPriority = 0;
                TargetUID = 0;
                for (int i = 0; i < HitFriendlyEntityUIDs.Count; i++)
                {
                    if (HitFriendlyEntityUIDs[i] == OwnerUID) { continue; }
                    Entities.Entity targ = ClientManager.EByID[HitFriendlyEntityUIDs[i]];
                    float hpDelta = targ.MaxHP - targ.CurrentHP;
                    if (hpDelta > HighestPriority)
                    {
                        TargetUID = targ.UID;
                        HighestPriority = hpDelta;
                    }
                }

                if (TargetUID != 0)
                {
                    // The list is cut to the one chosen target so that the hit logic in Activate
                    // heals only it.
                    HitFriendlyEntityUIDs.Clear();
                    HitFriendlyEntityUIDs.Add(TargetUID);
                    return true;
                }
                else
                {
                    if (CanAddErrorMessage()) { AddErrorMessage(ErrorMessage.AbilityNoTargetsFound); }
                }
            }
            else
            {
                if (CanAddErrorMessage()) { AddErrorMessage(ErrorMessage.AbilityNoTargetsFound); }
            }
            return false;
        }

        public override void Activate()
        {
            // The hit logic runs before base.Activate, and the lists are cleared only after both,
            // so the chosen target is still in the list for each of them.
            DoLocalHitLogic();
            base.Activate();
			ClearHitLists();
        }

        public override void WriteUniqueActivationData()
        {
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadHitPacket();
        }

        public override void OnFriendlyHit(ushort entityUID)
        {
            Entities.Entity shooter = ClientManager.EByID[OwnerUID];
            Entities.Entity target = ClientManager.EByID[entityUID];

            // The beam stays attached to both ships for GlobalCooldownLong.
            LineBatch.AddAttachedLine(shooter, target, 6, GlobalCooldownLong, new Color(60, 255, 85, 255), LineDataManager.MaintenanceBeam, 1, 1);
            AudioManager.PlaySmartSound3D(SBType.Ability, "hullRepair", target);
            target.Heal(this, HealAmount, OwnerUID, true);
			if (!target.IsAttached) { target.FlashShields(0.075f); }
			
			TempEmitter tempEmitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_PowerUp, 1.75f, TempEmitterDataManager.PowerUp, PowerUp.InteractableTint, target, target.BoundingSphere.Radius * 2.1f, 0.95f);
			tempEmitter.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["cross"];
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // A constant score; whether any target exists is decided in UniqueCanActivate.
            return 1;
        }

        public override Ability Clone()
        {
            return new MaintenanceBeam(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Radius, HealAmount);
        }
    }
}
