/*
 * A field ability that deals a fixed amount of direct damage to overheated enemies within Radius
 * of its owner. UniqueCanActivate both gates activation and builds the target list. It collects
 * enemies in the circle, keeps only the overheated ones, and refuses to fire with an error message
 * when none remain. Activate runs the shared local hit logic on that list. OnEnemyHit applies
 * damage, sound and particle bursts to one enemy, and the activation data travels as a hit packet.
 */
using System;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Gameplay.Fields;
using CydeTia.GUI;
using CydeTia.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    //Do damage to all overheated enemies nearby.
    public class Combust : Ability
    {
        public float Radius;
        public float Damage;

        public Combust(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float radius, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Radius = radius;
            Damage = damage;
        }

        private Combust(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, UInt16 id,
            float radius, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Radius = radius;
            Damage = damage;
        }

        public override bool UniqueCanActivate()
        {
            // The list is cleared first so entries from an earlier check don't end up among this
            // check's targets.
            HitEnemyEntityUIDs.Clear();
            Entity player = ClientManager.EByID[OwnerUID];
            // The circle query around the owner's current position fills the hit list that the
            // loop below filters.
            ClientManager.GetEnemyCircleCollisions(this, player.Position2D, Radius, true, true);

            // The loop walks backwards so RemoveAt never shifts an entry that hasn't been visited
            // yet. Any enemy whose IsOverheated value is zero or below is dropped.
            for (int i = HitEnemyEntityUIDs.Count - 1; i >= 0; i--)
            {
                if (ClientManager.EByID[HitEnemyEntityUIDs[i]].IsOverheated <= 0)
                {
                    HitEnemyEntityUIDs.RemoveAt(i);
                }
            }

            if (HitEnemyEntityUIDs.Count > 0)
            {
                return true;
            }

            // With no overheated enemy in range, activation is refused, and the error is added
            // only when CanAddErrorMessage allows it.
            if (CanAddErrorMessage())
            {
                AddErrorMessage(GUI.ErrorMessage.AbilityNoTargetsFound);
            }

            return false;
        }
        public override void Activate()
        {
            // This works on the list prepared by UniqueCanActivate. The list is cleared only after
            // base.Activate, so that call still sees it.
            DoLocalHitLogic();
            base.Activate();
            ClearHitLists();
        }

        public override void OnEnemyHit(UInt16 entityUID)
        {
            Entity player = ClientManager.EByID[OwnerUID];
            Entity enemy = ClientManager.EByID[entityUID];
            // The direction argument is the vector from the enemy toward the owner. For example,
            // an owner at (0,0) and an enemy at (30,40) give (-30,-40).
            enemy.DealDirectDamage(this, Damage, OwnerUID, new Vector2(player.Position2D.X - enemy.Position2D.X, player.Position2D.Y - enemy.Position2D.Y), true);

            AudioManager.PlaySound3D(SBType.Ability, "heatCanisterHit", ref enemy.Position2D);
            
            ParticleCreator.Burst(enemy.Position2D, Vector2.Zero, BurstDataManager.E_Combust, new Color(255, 180, 120, 255), 100, 1, 1, 1);
            ParticleCreator.Burst(enemy.Position2D, Vector2.Zero, BurstDataManager.E_HeatWave, Color.White, 100, 1, 0, 0.6666f);
                       
        }

        /// <summary>
        /// WriteOnActivateHitPacket here and ReadHitPacket below form a matched pair and must
        /// change together.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteOnActivateHitPacket();
        }
        public override void ReadActivationPacket()
        {
            ReadHitPacket();
        }

        /// <summary>
        /// The AI score is a constant 1, whatever the ship's situation.
        /// </summary>
        public override float ShouldActivate(AIShip ai)
        {
            return 1;
        }
        public override Ability Clone()
        {
            return new Combust(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, (byte)MaxPayload, GlobalCooldown, ID, Radius, Damage);
        }
    }
}
