/*
 * A buff that, while applied, joins the shared direct-damage modification event and hands matching
 * hits to its stored delegate. Applying it subscribes its handler to
 * EventManager.ModifyDirectDamage, and unapplying it removes that handler. Between those two calls
 * the delegate runs only for hits where the affected entity is the receiver, or the dealer when
 * the receive flag is false. CopyTo carries the delegate and the flag onto a copy.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Networking;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    public class EBuffOnModDamage : Buff
    {
        public ModifyDirectDamageEvent Action;
        /// <summary>
        /// When true, the delegate fires for hits the affected entity takes; when false, it fires
        /// for hits that entity deals.
        /// </summary>
        public bool OnDamageRecieved;

        public EBuffOnModDamage() { }

        public EBuffOnModDamage(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath,
            Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName,
            ModifyDirectDamageEvent action, bool onDamageRecieved = true, params BuffType[] buffTypes)
            : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath,
            emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            Action = action;
            OnDamageRecieved = onDamageRecieved;
            BuffTypes = buffTypes;
        }

        protected override void DoSpecialApplyLogic(Entity effected)
        {
            // Each applied instance adds its own handler, so the matching unapply has to run to
            // take it off the event again.
            EventManager.ModifyDirectDamage += ModifyDirectDamage;
        }

        protected override void DoSpecialUnapplyLogic(Entity effected)
        {
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
        }

        /// <summary>
        /// If the affected UID matches the chosen side, this returns whatever the delegate returns;
        /// otherwise it returns damage unchanged. Damage is passed by ref, so the delegate can also
        /// change it in place.
        /// </summary>
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (OnDamageRecieved)
            {
                if (EffectedEntityUID == recieverUID)
                    return Action(ability, ref damage, dealerUID, recieverUID, hitDirection);
            }
            else
                if (EffectedEntityUID == dealerUID)
                    return Action(ability, ref damage, dealerUID, recieverUID, hitDirection);

            return damage;
        }

        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);

            // The as cast gives null for any other buff type, so copyTo has to be an
            // EBuffOnModDamage for the two assignments below.
            EBuffOnModDamage bf = copyTo as EBuffOnModDamage;
            bf.Action = Action;
            bf.OnDamageRecieved = OnDamageRecieved;
        }
    }
}
