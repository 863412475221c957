/*
 * Buff that runs a stored callback whenever its affected entity takes or deals direct damage.
 * Applying it subscribes a handler to the global EventManager.OnDealDirectDamage event, and
 * unapplying it removes that handler. OnDamageRecieved decides whether the affected entity is
 * matched against the receiver or the dealer of each event. Every applied instance gets its own
 * handler, so each damage event is checked by every active buff of this kind.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Abilities;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Gameplay.Buffs.Enums;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    public class EBuffOnDamage: Buff
    {
        //Called when entity recieves or deals damage
        public OnDealDirectDamageEvent Action;
        /// <summary>
        /// True matches the affected entity as the damage receiver; false matches it as the dealer.
        /// </summary>
        public bool OnDamageRecieved;

        #region<General>

        /// <summary>
        /// Parameterless constructor, for example for a copy target that CopyTo then fills in.
        /// </summary>
        public EBuffOnDamage()
        {
        }

        public EBuffOnDamage(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath, Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName, OnDealDirectDamageEvent action, bool onDamageRecieved = true, params BuffType[] buffTypes) : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            Action = action;
            OnDamageRecieved = onDamageRecieved;
            BuffTypes = buffTypes;
        }

        #endregion

        protected override void DoSpecialApplyLogic(Entity effected)
        {
            EventManager.OnDealDirectDamage += OnDealDirectDamage;
        }

        /// <summary>
        /// Must run when the buff is removed, or the handler would keep reacting to damage.
        /// </summary>
        protected override void DoSpecialUnapplyLogic(Entity effected)
        {
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
        }

        /// <summary>
        /// Every direct-damage event reaches here; Action runs only when the affected entity is on
        /// the side chosen by OnDamageRecieved.
        /// </summary>
        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (OnDamageRecieved)
            {
                if (EffectedEntityUID == recieverUID)
                    Action(ability, damage, dealerUID, recieverUID, hitDirection);
            }
            else
            {
                if (EffectedEntityUID == dealerUID)
                    Action(ability, damage, dealerUID, recieverUID, hitDirection);
            }
        }

        /// <summary>
        /// The copy shares the same Action delegate and keeps the same receive/deal mode.
        /// </summary>
        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);
            EBuffOnDamage buff = copyTo as EBuffOnDamage;
            buff.Action = Action;
            buff.OnDamageRecieved = OnDamageRecieved;
        }
    }
}
