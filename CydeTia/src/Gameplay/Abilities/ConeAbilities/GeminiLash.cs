/*
 * Melee cone ability that, on hitting an enemy, attaches the owner's Gemini beacon to it, deals a
 * fixed amount of direct damage, and bursts sparks at the target. Activation plays a flash sound
 * both locally and on remote copies. Clone goes through the private constructor, carrying the ID
 * and global cooldown along.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics;
using CydeTia.Audio;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Abilities.ConeAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;


namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    public class GeminiLash : ConeAbility
    {
        public float Damage;
        /// <summary>
        /// Marks the lash as a melee, single-target Gemini builder that activates on press; the
        /// base receives an empty string argument.
        /// </summary>
        public GeminiLash(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, PersistentCone cone, float damage) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, "", cone)
        {
            this.Damage = damage;
            IsMeleeAbility = true;
            IsGeminiBuilder = true;
            IsAEAbility = false;
            ActivationState = ButtonWrapperState.Pressed;
        }

        /// <summary>
        /// Used by Clone; besides the base fields it sets only Damage.
        /// </summary>
        private GeminiLash(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, PersistentCone cone, ushort id, float damage) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, "", cone, id)
        {
            this.Damage = damage;
        }

        /// <summary>
        /// No extra condition beyond the base checks.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            return true;
        }

        public override void Activate()
        {
            base.Activate();
            // The local sound plays at ActivationPosition; remote copies use the owner's current
            // position.
            AudioManager.PlaySound3D(SBType.Ability, "flashGemini", ref ActivationPosition, 1f);
        }

        public override void ActivateRemote(float latency)
        {
            base.ActivateRemote(latency);
            AudioManager.PlaySound3D(SBType.Ability, "flashGemini", ref ClientManager.EByID[OwnerUID].Position2D, 1f);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity enemy = ClientManager.EByID[entityUID];
            owner.AttachGeminiBeaconTo(enemy.UID);
            owner.AttachGeminiBeaconTo(enemy.UID);
            // The direction vector runs from the enemy toward the owner.
            enemy.DealDirectDamage(this, Damage, OwnerUID, ClientManager.EByID[OwnerUID].Position2D - enemy.Position2D, true);
            // Sparks drift with a quarter of the enemy's velocity.
            ParticleCreator.Burst(enemy.Position2D, enemy.SimulationState.Velocity * 0.25f, BurstDataManager.E_Sparks, Color.White, 25f, 1f, 1, 1f, false);
        }

        /// <summary>
        /// The AI uses the lash only under the Aggressive strategy; every other strategy scores 0.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            switch (ai.ActiveStrategy)
            {
                case AIStrategy.Aggressive:
                    {
                        return base.ShouldActivateUniqueLogic(ai);
                    }
                default:
                    {
                        return 0f;
                    }
            }
        }

        public override Ability Clone()
        {
            return new GeminiLash(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.Cone, this.ID, this.Damage);
        }
    }
}
