/*
 * Passive stealth ability that keeps a minor-stealth buff on its owner while the owner moves below
 * a speed clamp, and removes it once the owner reaches that clamp. On every update, both local and
 * remote copies add stealth regeneration scaled by speed. Only the locally controlled owner
 * decides when to enter or leave stealth. That decision is stored in ActType, sent as one byte,
 * and replayed by CommonActivate on each client.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class StationaryCloaking : Ability
    {
        /// <summary>
        /// Stored as 1 / clamp so each update multiplies instead of dividing; a clamp of 400 gives
        /// 0.0025.
        /// </summary>
        public float MaxSpeedClampReciprocal;
        public float MinRegen, MaxRegen;

        private ActivationType ActType;

        public StationaryCloaking(String name, AbilityAlignment alignment,
                            float cooldown, float minRegenCapacityEquivalance, float maxRegenCapacityEquivalance, float maxSpeedClamp)
            : base(name, AbilityType.Passive, alignment, cooldown, 0f, 0f, 0f, 0f, 0)
        {
            MinRegen = minRegenCapacityEquivalance;
            MaxRegen = maxRegenCapacityEquivalance;
            MaxSpeedClampReciprocal = 1f / maxSpeedClamp;

            IsStealthAbility = true;
        }

        /// <summary>
        /// Clone uses this constructor and passes the stored reciprocal straight through instead of
        /// the raw clamp. The regen arguments are multiplied by the stealth absolute-regen rate per
        /// capacity.
        /// </summary>
        protected StationaryCloaking(String name, AbilityAlignment alignment,
                        float cooldown, ushort id, float minRegenCapacityEquivalance, float maxRegenCapacityEquivalance, float maxSpeedClampReciprocal)
            : base(name, AbilityType.Passive, alignment, cooldown, 0f, 0f, 0f, 0f, 0, 0f, id)
        {
            MinRegen = EquipmentManager.StatPerCapacity[StatType.Stealth][SubStatType.AbsoluteRegen] * minRegenCapacityEquivalance;
            MaxRegen = EquipmentManager.StatPerCapacity[StatType.Stealth][SubStatType.AbsoluteRegen] * maxRegenCapacityEquivalance;
            MaxSpeedClampReciprocal = maxSpeedClampReciprocal;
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
            // The buff is applied with a float.MaxValue duration, so it stays until the
            // ExitStealth branch removes it.
            if (ActType == ActivationType.EnterStealth)
                BuffManager.State_MinorStealth.Apply(OwnerUID, OwnerUID, float.MaxValue, 0f, 0f);
            else
                ClientManager.EByID[OwnerUID].RemoveBuffsByID(BuffManager.State_MinorStealth.ID, int.MaxValue, 0);//does direct removal
        }

        #region Network
        public override void WriteUniqueActivationData()
        {
            NetManager.Writer.Write((byte)ActType);
        }
        public override void ReadActivationPacket()
        {
            ActType = (ActivationType)NetManager.Reader.ReadByte();
        }
        #endregion

        public override void UpdateLocalAbilityLogic()
        {
            CommonUpdate();
            base.UpdateLocalAbilityLogic();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            CommonUpdate();
            base.UpdateRemoteAbilityLogic();
        }

        private void CommonUpdate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Clamped to 1 so the exit test below can compare exactly with 1f; speed 200 with a
            // 400 clamp gives 0.5, and 600 gives 1.
            float speedFraction = Math.Min(owner.VelocityMagnitude * MaxSpeedClampReciprocal, 1f);

            if (owner.InStealth >= 1) // whether currently obfuscated by any means
            {
                // (3 - 2t)t² is smoothstep: t = 0.5 gives 0.5 and t = 0.25 gives 0.15625. Regen
                // therefore stays near MinRegen at low speed and climbs toward MaxRegen near the
                // clamp.
                owner.AdjustStealthAmounts(MathHelper.Lerp(MinRegen, MaxRegen, (3 - 2 * speedFraction) * speedFraction * speedFraction) * ClientManager.TimeSmoothMultiplier);
            }

            //set stealth state if locally-controlled ship
            if (owner.IsLocal == 1)
            {
                int numberActive = owner.GetNumberOfBuffsByID(BuffManager.State_MinorStealth.ID, 0);

                // Entering needs speed strictly below the clamp, and leaving needs the fraction to
                // reach exactly 1. ActType must be set before TryActivate, because activation and
                // the outgoing packet read it.
                if (numberActive == 0 && speedFraction < 1f)
                {
                    ActType = ActivationType.EnterStealth;
                    TryActivate(false);
                }
                else if (numberActive > 0 && speedFraction == 1f)
                {
                    ActType = ActivationType.ExitStealth;
                    TryActivate(false);
                }
            }
        }

        private enum ActivationType : byte { EnterStealth, ExitStealth}

        public override Ability Clone()
        {
            return new StationaryCloaking(Name, Alignment, Cooldown, ID, MinRegen, MaxRegen, MaxSpeedClampReciprocal);
        }
    }
}
