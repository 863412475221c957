/*
 * Generic passive that calls a supplied OnBuff callback when a buff concerns its owner, either
 * because the buff lands on the owner or because the owner applied it. OnBuffApply picks which
 * side to compare and can map pets to their top owner. ValidBuff then filters by debuff status,
 * self-infliction and buff type. The base Condition is given null because this filtering replaces
 * it. The buff-apply hookup is made only in the protected constructor that Clone uses.
 */
using Microsoft.Xna.Framework;


using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Items;

using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities.GenericPassives
{
    public class ConditionalOnBuff : ConditionalPassive
    {
        private const bool Debug = false;

        /// <summary>
        /// Called with the passive's owner, the entity the buff landed on, and the buff itself.
        /// </summary>
        public TripleInstanceMethod<Entity, Entity, Buff> OnBuff;
        /// <summary>
        /// An empty array lets any type pass; otherwise a buff passes if at least one of its types
        /// is listed.
        /// </summary>
        public BuffType[] ValidBuffTypes;

        /// <summary>
        /// Neither constructor sets ExtendToPets, so it must be assigned after construction; Clone
        /// copies it with an object initializer.
        /// </summary>
        public bool TriggerOnApplyToOwner, DebuffsOnly, IgnoreSelfInflicted, ExtendToPets;

        public ConditionalOnBuff(string name, AbilityAlignment alignment, TripleInstanceMethod<Entity, Entity, Buff> onBuff, bool triggerOnApplyToOwner, bool debuffsOnly, bool ignoreSelfInflicted, params BuffType[] validBuffTypes)
            : base(name, alignment, null)
        {
            this.OnBuff = onBuff;
            this.ValidBuffTypes = validBuffTypes;
            this.TriggerOnApplyToOwner = triggerOnApplyToOwner;
            this.DebuffsOnly = debuffsOnly;
            this.IgnoreSelfInflicted = ignoreSelfInflicted;
        }
        protected ConditionalOnBuff(string name, AbilityAlignment alignment, ushort id, TripleInstanceMethod<Entity, Entity, Buff> onBuff, bool triggerOnApplyToOwner, bool debuffsOnly, bool ignoreSelfInflicted, params BuffType[] validBuffTypes)
            : base(name, alignment, id, null)
        {
            this.OnBuff = onBuff;
            this.ValidBuffTypes = validBuffTypes;
            this.TriggerOnApplyToOwner = triggerOnApplyToOwner;
            this.DebuffsOnly = debuffsOnly;
            this.IgnoreSelfInflicted = ignoreSelfInflicted;
            EventManager.OnBuffApply += OnBuffApply;
        }

        public void OnBuffApply(Buff buff)
        {
            ushort effectedUID = buff.EffectedEntityUID;
            ushort ownerUID = buff.OwnerUID;
            // RecurseToOwner maps each UID to its top owner, so buffs on or from the owner's pets
            // count as the owner's. The callback still receives the real effected entity, not the
            // mapped one.
            if (ExtendToPets)
            {
                effectedUID = ClientManager.EByID[effectedUID].RecurseToOwner().UID;
                ownerUID = ClientManager.EByID[ownerUID].RecurseToOwner().UID;
            }

            // TriggerOnApplyToOwner chooses between matching the buff's target and matching its
            // source; only one side is compared.
            if ((TriggerOnApplyToOwner && effectedUID == OwnerUID) || (!TriggerOnApplyToOwner && OwnerUID == ownerUID) )
            {
                if (ValidBuff(buff))
                {
                    OnBuff(ClientManager.EByID[OwnerUID], ClientManager.EByID[buff.EffectedEntityUID], buff);
                }
            }
        }
        private bool ValidBuff(Buff buff)
        {
            if (DebuffsOnly && !buff.IsDebuff)
            {
                return false;
            }

            // Buffs the owner put on itself are skipped unless they carry Overheat or Overload,
            // which still pass.
            if (IgnoreSelfInflicted && buff.OwnerUID == OwnerUID && buff.EffectedEntityUID == OwnerUID &&
                    !buff.BuffTypes.ContainsGL(BuffType.Overheat, BuffTypeEqualityComparer.Default) &&
                    !buff.BuffTypes.ContainsGL(BuffType.Overload, BuffTypeEqualityComparer.Default))
            {
                return false;
            }

            if (ValidBuffTypes.Length > 0)
            {
                for (int i = 0; i < buff.BuffTypes.Length; i++)
                {
                    if (ValidBuffTypes.ContainsGL(buff.BuffTypes[i], BuffTypeEqualityComparer.Default))
                    {
                        return true;
                    }
                }
                return false;
            }

            return true;
        }

        public override Ability Clone()
        {
            return new ConditionalOnBuff(this.Name, this.Alignment, this.ID, this.OnBuff, this.TriggerOnApplyToOwner, this.DebuffsOnly, this.IgnoreSelfInflicted, ValidBuffTypes) { ExtendToPets = ExtendToPets };
        }

        public override void Dispose()
        {
            base.Dispose();
            EventManager.OnBuffApply -= OnBuffApply;
        }
    }
}
