/*
 * A passive blast that fires when its owner overheats, dealing damage and heat to enemies within
 * Radius of the activation position. The copy constructor subscribes to OnOverheat and turns off
 * activation costs. The handler fires only on the client where the owner is local. A local
 * activation plays the effects, collects enemies, applies hits, and then clears the lists. A
 * remote activation only plays the effects, with hits arriving through ReadHitPacket.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia;
using CydeTia.Gameplay.Abilities.PassiveAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.GUI;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class HeatWave : Ability
    {
        public float Radius;
        public float Damage;
        public float Heat;

        public HeatWave(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float radius, float damage, float heat) 
            : base(name, 
            type, 
            alignment, 
            cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            Damage = damage;
            Heat = heat;
            IsAEAbility = true;
        }

        protected HeatWave(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float radius, float damage, float heat)
            : base(name,
            type,
            alignment,
            cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            Damage = damage;
            Heat = heat;

            // Activation is forced by overheating, so copies pay no activation cost.
            DoActivationCostLogic = false;

            EventManager.OnOverheat += OnOverheat;
        }

        public override void Activate()
        {
            CommonActivate();

            // The circle query fills the enemy hit lists that DoLocalHitLogic then processes.
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, true);
            DoLocalHitLogic();
            base.Activate();
            ClearHitLists();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "heatwave", ref ActivationPosition, 1);
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_HeatWave, Color.White, Radius, 1, 0, 1, false);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity e = ClientManager.EByID[entityUID];

            // The hit direction points from the target toward the blast centre.
            e.DealDirectDamage(this, Damage, OwnerUID, ActivationPosition - e.Position2D, true);
            // Heat is added to each target on top of the damage.
            e.EffectStatistic(StatType.Heat, Heat, OwnerUID, false);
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

        public void OnOverheat(ushort overheateeUID, float duration)
        {
            // The IsLocal flag is compared with 1, so only the owning client triggers the blast
            // and the others learn of it through the activation packet.
            if (overheateeUID == OwnerUID && ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                // The blast goes through TryActivate rather than calling Activate directly.
                TryActivate(false);
            }
        }

        public override Ability Clone()
        {
            return new HeatWave(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Radius, Damage, Heat);
        }

        public override void Dispose()
        {
            // Unsubscribes so a disposed copy stops reacting to overheats.
            EventManager.OnOverheat -= OnOverheat;
            base.Dispose();
        }
    }
}
