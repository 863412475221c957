/*
 * A melee cone ability that builds stacks of a haste buff by hitting enemies. Each hit deals
 * Damage and then runs the stack logic. That logic refreshes every existing ResonantLash buff, and
 * while below MaxStacks it adds one more cost and haste buff pair. On activation, the current
 * stack count tints the cone from white toward orange and sets the sound's PowerRatio to the same
 * fraction.
 */
using System;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Gameplay.Input;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    public class ResonantLash : ConeAbility
    {
        public static readonly Color MaxTint = new Color(255, 80, 0, 255);
        public static readonly Color MinTint = new Color(255, 255, 255, 255);

        public static readonly float HasteMultiplier = 0.75f; // haste aims to bring cooldown to 0.25 of it's original, which would be affected by the GC, and by the cone backend.
        /// <summary>
        /// Cached as vectors so that each activation only lerps, without converting colours.
        /// </summary>
        private static Vector4 MaxTintV4 = MaxTint.ToVector4();
        private static Vector4 MinTintV4 = MinTint.ToVector4();
        public const int MaxStacks = 5;
        private const float HastePerStack = 0.25f; // how much to speed it up after buff
        private const float StackDuration = 4.0f; // how long before losing a stack
        public float Damage;

        public ResonantLash(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte maxPayload, PersistentCone cone, float damage)
            :base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, "", cone)
		{
            Damage = damage;
			IsMeleeAbility = true;
            IsAEAbility = false;
            // ActivationState is set to Pressed.
            ActivationState = ButtonWrapperState.Pressed;
		}

        private ResonantLash(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, 
            float shieldCost, float hullCost, byte maxPayload, float globalCooldown, 
            PersistentCone cone, ushort id, float damage)
            :base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, "", cone, id)
        {
            Damage = damage;
        }

		public override bool UniqueCanActivate()
		{
            return true;
        }

        public override void Activate()
        {
            base.Activate();
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            base.ActivateRemote(latency);
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity entity = ClientManager.EByID[OwnerUID];
            int numStacks = entity.GetNumberOfBuffsByID(BuffManager.E_ResonantLashHaste.ID, 0);
            // The fraction is stacks / 5; for example, 2 stacks gives 0.4, so green drops from 1.0
            // to about 0.73 and blue to 0.6.
            Cone.ColorMultiplier = Vector4.Lerp(MinTintV4, MaxTintV4, numStacks / (float)(MaxStacks));
            // The same fraction becomes the cue's PowerRatio; it is applied in a later cue update
            // rather than immediately.
            AudioManager.PlaySound3D(SBType.Ability, "resonantLash", ref ActivationPosition, 1.0f).SetPowerRatio(numStacks / (float)MaxStacks);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity hit = ClientManager.EByID[entityUID];
            // The direction passed runs from the hit entity toward the owner.
            hit.DealDirectDamage(this, Damage, OwnerUID, ClientManager.EByID[OwnerUID].Position2D - hit.Position2D, true);
            AddStackLogic();
        }

        private void AddStackLogic()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            int numStacks = owner.GetNumberOfBuffsByID(BuffManager.E_ResonantLashHaste.ID, 0);
            if (numStacks > 0)
            {
                // The refresh comes first, so existing stacks regain their full duration along
                // with the new one.
                RefreshStacks();
            }
            // At MaxStacks only the refresh happens, so the count stays capped at 5.
            if (numStacks < MaxStacks)
            {
                // For example, 4.0 - 0.1 latency gives 3.9 seconds for both buffs.
                float stackDuration = StackDuration - EstimatedLatency;
                BuffManager.E_ResonantLashCost.Apply(OwnerUID, OwnerUID, stackDuration, 0.0f, 0.0f);
                BuffManager.E_ResonantLashHaste.Apply(OwnerUID, OwnerUID, stackDuration, 0.0f, 0.0f);
            }
        }

        private void RefreshStacks()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            for (int i = 0; i < owner.Buffs.Count; i++)
            {
                Buff buff = owner.Buffs[i];
                if (buff.ID == BuffManager.E_ResonantLashCost.ID || buff.ID == BuffManager.E_ResonantLashHaste.ID)
                {
                    // Both the cost and haste buffs are reset to full duration together, which
                    // keeps their expiry aligned.
                    buff.DurationLeft = buff.Duration;
                }
            }
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // The base score is scaled by GlobalCooldownLong.
            return base.ShouldActivateUniqueLogic(ai) * GlobalCooldownLong;
        }

        public override Ability Clone()
        {
            return new ResonantLash(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Cone, ID, Damage);
        }
    }
}
