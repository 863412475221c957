/*
 * Temporarily binds an ability to one primary button of the local player ship, then restores
 * whatever held that button before once the buff ends. Apply works out the ability and button,
 * either from fixed values or from per-entity logic. It saves the displaced ability in
 * PreviousAbility and in the shared static Stack, slots the new ability and subscribes to
 * ability-bind events. Unapply unsubscribes, clears the button and re-slots the saved ability. The
 * event handler drops the saved ability when another bind lands on the same button, so unapply
 * leaves that newer binding alone; ushort.MaxValue in PreviousAbility means there is nothing to
 * restore.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    /// <summary>
    /// Buff used to overload the desired ability into a set button
    /// </summary>
    public class BuffBindAbility : Buff
    {
        /// <summary>
        /// Maps each entity UID to a table from button index to the ability ID that held that
        /// button before the first active bind buff took it over. The table is shared across all
        /// instances so that overlapping binds on one button restore the same original ability. An
        /// entry is added only when none exists and is removed when the ability is restored.
        /// </summary>
        public static Dictionary<ushort, Dictionary<int, ushort>> Stack = new Dictionary<ushort, Dictionary<int, ushort>>();

        public InstanceInt<Entity> AbilityToBindLogic;
        public ushort AbilityToBind;
        public InstanceInt<Entity> ButtonLogic;
        public ButtonType Button;
        /// <summary>
        /// Ability ID to re-slot on unapply, where ushort.MaxValue means none; CopyTo and
        /// OnAbilityBind reset it to that value.
        /// </summary>
        private ushort PreviousAbility;

        #region Constructors
        public BuffBindAbility() { }
        public BuffBindAbility(int isDebuff,
                               int isRemovedOnOwnerDisable,
                               int isRemovedOnOwnerDeath,
                               int isRemovedOnEffectedDeath,
                               Emitter emitter,
                               TempEmitterData tempEmitterData,
                               LineData[] lineData,
                               AnimatedSprite sprite,
                               Color tint,
                               string soundCueName,
                               ButtonType button,
                               ushort abilityToBind,
                               InstanceInt<Entity> abilityToBindLogic = null,
                               InstanceInt<Entity> buttonLogic = null,
                               params BuffType[] buffTypes)
            : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            this.BuffTypes = buffTypes;
            this.Button = button;
            this.ButtonLogic = buttonLogic;
            this.AbilityToBind = abilityToBind;
            this.AbilityToBindLogic = abilityToBindLogic;
        }
        #endregion

        #region BaceLogic
        /// <summary>
        /// Applies an ability to a certain button, taking care of the case that we were previously slotting an ability similarly
        /// </summary>
        /// <param name="effected">Ship to bind ability to</param>
        protected override void DoSpecialApplyLogic(Entity effected)
        {
            if (effected.IsLocal != 1 || !(effected is PlayerShip))
                return;
            
            // When the delegates are set, they override the fixed AbilityToBind and Button, so the
            // choice can depend on the affected entity.
            ushort abilityToBind = this.AbilityToBindLogic == null ? this.AbilityToBind : (ushort)AbilityToBindLogic.Invoke(effected);
            ButtonType button = (this.ButtonLogic == null ? this.Button : (ButtonType)ButtonLogic.Invoke(effected));

            PlayerShip ship = effected as PlayerShip;

            Ability currentAbility = ship.PrimaryAbilityNodes[(int)button].Ability;
            // An existing Stack entry means another bind buff already replaced this button, so the
            // ability slotted now is not the original and the saved original is used instead. For
            // example, button 0 holds ability 5 and a first buff binds 9 and stores 5; a second
            // buff that binds 12 then also gets 5, not 9. If the button is empty or already holds
            // the target ability, PreviousAbility keeps its earlier value.
            if (Stack.ContainsKey(effected.UID) && Stack[effected.UID].ContainsKey((int)button))
            {
                this.PreviousAbility = Stack[effected.UID][(int)button];
            }
            else if (currentAbility != null && currentAbility.ID != abilityToBind)
                this.PreviousAbility = ship.PrimaryAbilityNodes[(int)button].Ability.ID;

            // The ability is looked up by ID in the ship's ability table and the button is emptied
            // before slotting. The bind event is raised only when SlotPrimaryAbility reports
            // success.
            Ability ability = ship.Abilities[abilityToBind];
            ship.UnslotPrimaryAbility(button);
            if (ship.SlotPrimaryAbility(ability, button) && EventManager.OnAbilityBind != null)
                EventManager.OnAbilityBind(ability, button);

            // The subscription happens only after this buff's own bind event has fired, so the
            // handler does not clear PreviousAbility in response to this buff's own slotting.
            EventManager.OnAbilityBind += OnAbilityBind;

            // Only the first record per button is kept, so the Stack holds on to the ability from
            // before any buff even when several bind buffs overlap.
            if (this.PreviousAbility != ushort.MaxValue)
            {
                if (!Stack.ContainsKey(effected.UID))
                {
                    Stack.Add(effected.UID, new Dictionary<int, ushort>());
                }
                if (!Stack[effected.UID].ContainsKey((int)button))
                {
                    Stack[effected.UID].Add((int)button, this.PreviousAbility);
                }
            }
        }

        /// <summary>
        /// Unapplies ability, checking if ability was previously bound to that button and re-slots it
        /// </summary>
        /// <param name="effected">Entity to be unbound</param>
        protected override void DoSpecialUnapplyLogic(Entity effected)
        {
            if (effected.IsLocal != 1 || !(effected is PlayerShip))
                return;

            // Unsubscribing first keeps the null and re-slot events raised below from reaching
            // this buff's own handler.
            EventManager.OnAbilityBind -= OnAbilityBind;

            PlayerShip ship = effected as PlayerShip;

            ButtonType button = (this.ButtonLogic == null ? this.Button : (ButtonType)ButtonLogic.Invoke(effected));

            Ability currentAbility = ship.PrimaryAbilityNodes[(int)button].Ability;
            ushort boundAbility = this.AbilityToBindLogic == null ? this.AbilityToBind : (ushort)AbilityToBindLogic.Invoke(effected);
            // The button is cleared when there is something to restore, or when it still holds
            // this buff's ability. If a newer bind replaced it and cleared PreviousAbility, that
            // newer ability stays in place.
            if (this.PreviousAbility != ushort.MaxValue || (currentAbility != null && currentAbility.ID == boundAbility))
            {
                ship.UnslotPrimaryAbility(button);
                if (EventManager.OnAbilityBind != null)
                    EventManager.OnAbilityBind(null, button);
            }

            // Restoring also removes this button's Stack entry and drops the entity's inner table
            // once it is empty. To continue the example, when the second buff ends it re-slots 5
            // and clears the entry; the bind of 12 had already cleared the first buff's
            // PreviousAbility, so the first buff finds 5 on the button and leaves it.
            if (this.PreviousAbility != ushort.MaxValue)
            {
                Ability ability = ship.Abilities[this.PreviousAbility];
                if (ship.SlotPrimaryAbility(ability, button) && EventManager.OnAbilityBind != null)
                    EventManager.OnAbilityBind(ability, button);

                if (Stack.ContainsKey(effected.UID))
                {
                    if (Stack[effected.UID].ContainsKey((int)button))
                    {
                        Stack[effected.UID].Remove((int)button);
                    }
                    if(Stack[effected.UID].Count == 0)
                    {
                        Stack.Remove(effected.UID);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps track of when a new ability is bound so we don't accidentally clobber that upon unapplying our bound ability
        /// </summary>
        private void OnAbilityBind(Ability a, ButtonType b)
        {
            // The button is resolved against the affected entity, found by EffectedEntityUID. A
            // non-null bind for the same owner on that button means something newer took the slot,
            // so nothing is restored over it; null binds raised by unslotting are ignored.
            ButtonType button = (this.ButtonLogic == null ? this.Button : (ButtonType)ButtonLogic.Invoke(ClientManager.EByID[this.EffectedEntityUID]));
            if (a != null && a.OwnerUID == this.EffectedEntityUID && b == button)
                this.PreviousAbility = ushort.MaxValue;
        }

        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);
            BuffBindAbility b = copyTo as BuffBindAbility;
            b.AbilityToBind = this.AbilityToBind;
            b.AbilityToBindLogic = this.AbilityToBindLogic;
            b.Button = this.Button;
            b.ButtonLogic = this.ButtonLogic;
            // The copy starts with no saved ability, because PreviousAbility is runtime state that
            // is filled in on apply.
            b.PreviousAbility = ushort.MaxValue;
        }
        #endregion
    }
}
