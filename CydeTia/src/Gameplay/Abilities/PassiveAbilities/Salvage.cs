/*
 * Rewards kills. When the owner, or an entity the owner owns, kills a ranked enemy that is manned
 * or a structure, the local client records the victim's rank and tries to activate. Activation,
 * local or remote, plays a reload sound, refills payload and grants a haste buff, both scaled by
 * that rank, and adds three looping additive sprites on the owner. Only the protected constructor,
 * which Clone calls, subscribes to the death event, and Dispose removes that subscription.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class Salvage : Ability
    {
        public const float Haste = 0.9f;


        public float ReloadRatioPerRank;
        public float HasteDurationPerRank;

        //No serialization []
        private byte RankOfLastKill;


        public Salvage(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float reloadRatioPerRank, float hasteDurationPerRank = 1.0f)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.ReloadRatioPerRank = reloadRatioPerRank;
            this.HasteDurationPerRank = hasteDurationPerRank;
        }
        protected Salvage(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float reloadRatioPerRank, float hasteDurPerRank)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.ReloadRatioPerRank = reloadRatioPerRank;
            this.HasteDurationPerRank = hasteDurPerRank;
            // Turns off activation cost processing for this passive.
            DoActivationCostLogic = false;

            EventManager.OnDeath += new EventManager.OnDeathEvent(OnDeath);
        }

        public override void Activate()
        {
            CommonActivate();

            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            AudioManager.PlaySmartSound3D(SBType.Ability, "quickReload", owner);
            // Payload is refilled in proportion to rank: a ReloadRatioPerRank of 0.1 and a rank 3
            // kill pass 0.3 to PayloadAdjust.
            owner.PayloadAdjust(ReloadRatioPerRank * this.RankOfLastKill);

            // The two whirl sprites differ only in the sign of the final argument (0.175 and
            // -0.175); the circle sprite uses the negative value.
            ClientManager.AddAnimatedSprite("whirl", AnimationType.Loop, BlendType.Additive, new Color(100, 180, 255, 255), 200, ref TDManager.AlphaRotationZero, 0.15f, ref TDManager.ScaleAlphaRotationZero, GlobalCooldownMedium, 0, 2.0f, 2.0f, 0, 0, 0, 0, 0.175f, owner);
            ClientManager.AddAnimatedSprite("whirl", AnimationType.Loop, BlendType.Additive, new Color(100, 180, 255, 255), 200, ref TDManager.AlphaRotationZero, 0.15f, ref TDManager.ScaleAlphaRotationZero, GlobalCooldownMedium, 0, 2.0f, 2.0f, 0, 0, 0, 0, -0.175f, owner);
            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, new Color(100, 180, 255, 255), 200, ref TDManager.AlphaRotationZero, 0.15f, ref TDManager.ScaleAlphaRotationZero, GlobalCooldownMedium, 0, 2.0f, 2.0f, 0, 0, 0, 0, -0.175f, owner);

            // Haste lasts HasteDurationPerRank times rank, minus EstimatedLatency. With 1.0 per
            // rank, a rank 3 kill and 0.1 latency, that gives 2.9.
            BuffManager.E_SalvageHaste.Apply(OwnerUID, OwnerUID, HasteDurationPerRank * this.RankOfLastKill - EstimatedLatency);
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            // Kills by the owner itself count, and so do kills by an entity whose UIDofOwner is
            // this ability's owner.
            if (killer.UID == OwnerUID || killer.UIDofOwner == OwnerUID)
            {
                // Every check must hold: the killer is alive and local, and the victim is not a
                // WObject, is an enemy, is manned or a structure and has a positive rank. So
                // RankOfLastKill is never zero when set here.
                if (killer.Live == 1 && dead.GetArchetype() != Archetype.WObject && killer.IsLocal == 1 && killer.EntityIsEnemySmart(dead) && dead.MannedOrStructure() && dead.GetRank() > 0)
                {
                    this.RankOfLastKill = dead.GetRank();
                    TryActivate(false);
                }
            }
            // Always returns false, whether or not activation was attempted.
            return false;
        }

        public override Ability Clone()
        {
            return new Salvage(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, ReloadRatioPerRank, HasteDurationPerRank);
        }
        public override void Dispose()
        {
            EventManager.OnDeath -= OnDeath;
            base.Dispose();
        }
    }
}
