/*
 * A passive pulse triggered when its owner is overloaded: OnOverload calls TryActivate on the
 * owner's local instance. Activation plays two sounds and two bursts, gathers enemies within
 * Radius, and damages each one while changing its energy. The ability then runs base.Activate and
 * clears its hit lists. Remote activation replays only the effects, and the packet carries the
 * position and the hits.
 */
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using System;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.GUI;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Audio;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.EventSystem;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class EMP : Ability
    {
        public float Radius;
        public float Damage;
        public float Energy;

        public EMP(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float radius, float damage, float energy)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            Damage = damage;
            Energy = energy;

            IsAEAbility = true;
        }
        protected EMP(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id,
            float radius, float damage, float energy)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            Damage = damage;
            Energy = energy;

            // The pulse carries no activation costs.
            DoActivationCostLogic = false;

            // Subscribed only by this constructor, the one Clone uses; Dispose removes the
            // handler.
            EventManager.OnOverload += OnOverload;
        }

        public override void Activate()
        {
            // The effects play before the collisions are gathered, so they appear even when no
            // enemy is in range.
            CommonActivate();

            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, true);

            DoLocalHitLogic();

            base.Activate();

            // The lists are cleared last, so they are still filled while base.Activate runs.
            ClearHitLists();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Shot, SoundCueNamesV2.overloadZap, ref ActivationPosition, 1);
            AudioManager.PlaySound3D(SBType.Ability, SoundCueNamesV2.casterVetNova, ref ActivationPosition, 1);

            int burstNum = 1;

            BurstData[] burstData = BurstDataManager.E_Repulse;

            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, burstData, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1f, burstNum, 1f);

            // A second electrical burst at a quarter of the radius.
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_Electrical, ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius * 0.25f, 0.8f, 0, 5f);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity entity = ClientManager.EByID[entityUID];

            entity.DealDirectDamage(this, Damage, OwnerUID, ActivationPosition - entity.Position2D);
            
            // Changes the target's Energy statistic by the Energy amount, attributed to the owner.
            entity.EffectStatistic(StatType.Energy, Energy, OwnerUID, false);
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

        public void OnOverload(ushort overloadeeUID, ushort overloaderUID, float duration) 
        {
            // Only the owner's locally controlled instance activates, so other clients do not
            // trigger the pulse from the same event.
            if (overloadeeUID == OwnerUID && ClientManager.EByID[OwnerUID].IsLocal == 1)
                TryActivate(false);
        }

        public override Ability Clone()
        {
            return new EMP(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                Radius, Damage, Energy);
        }

        public override void Dispose()
        {
            EventManager.OnOverload -= OnOverload;
 	         base.Dispose();
        }
    }
}
