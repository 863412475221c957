/*
 * Two passives wrap a caller-supplied delegate and run it from a game event. One runs on
 * direct-damage modification, filtered by whether the owner dealt or received the hit. The other
 * runs on ability activation, filtered by owner unless that filter is turned off. The public
 * constructors only store the delegate and flag; the protected constructors, reached through
 * Clone, also subscribe the handler to EventManager, so the cloned instance is the one that
 * reacts. Dispose removes that subscription before the base cleanup.
 */
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Networking;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Interfaces;
using CydeTia.GUI;
using CydeTia.Util.DataStructures;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// Passive that runs Effect on damage the owner deals, or on damage it receives when
    /// OnDealDamage is false.
    /// </summary>
    public class ConditionalOnModifyDamage : ConditionalPassive
    {
        #region Fields

        /// <summary>
        /// For matching hits, this delegate's return value replaces the damage; it also receives
        /// the damage by ref.
        /// </summary>
        public ModifyDirectDamageEvent Effect;

        /// <summary>
        /// True selects hits the owner deals and false selects hits the owner receives, so a single
        /// instance never reacts to both.
        /// </summary>
        public bool OnDealDamage;

        #endregion

        #region Constructors

        /// <param name="alignment"></param>
        public ConditionalOnModifyDamage(string name, AbilityAlignment alignment, ModifyDirectDamageEvent effect, bool onDealDamage = true)
            : base(name, alignment, null)
        {
            Effect = effect;
            OnDealDamage = onDealDamage;
        }

        /// <param name="alignment"></param>
        protected ConditionalOnModifyDamage(string name, AbilityAlignment alignment, ushort id, ModifyDirectDamageEvent effect, bool onDealDamage)
            : base(name, alignment, id, null)
        {
            Effect = effect;
            OnDealDamage = onDealDamage;
            // Dispose is the only place in this class that removes this subscription.
            EventManager.ModifyDirectDamage += ModifyDirectDamage;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Example: with OnDealDamage true and OwnerUID 5, a hit with dealerUID 5 goes to Effect,
        /// while a hit with dealerUID 7 returns the damage unchanged.
        /// </summary>
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if ((OnDealDamage && dealerUID == OwnerUID) ||
                (!OnDealDamage && recieverUID == OwnerUID))
            {
                // The effect's return value becomes the modified damage; any other hit passes
                // through unchanged.
                return Effect(ability, ref damage, dealerUID, recieverUID, hitDirection);
            }

            return damage;
        }

        public override Ability Clone()
        {
            // Passing the existing ID keeps the ability's identity and routes the copy through the
            // subscribing constructor.
            return new ConditionalOnModifyDamage(Name, Alignment, ID, Effect, OnDealDamage);
        }

        public override void Dispose()
        {
            // Unsubscribing before the base cleanup stops further damage events from reaching this
            // instance.
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            base.Dispose();
        }

        #endregion
    }

    /// <summary>
    /// Passive that runs Effect on ability activations, by default only the owner's own.
    /// </summary>
    public class ConditionalOnAbility : ConditionalPassive
    {
        #region Fields

        /// <summary>
        /// Receives the owner entity and the ability that was activated.
        /// </summary>
        public DoubleInstanceMethod<Entity, Ability> Effect;

        public bool OwnerActivateOnly;

        #endregion

        #region Constructors

        /// <param name="name"></param>
        public ConditionalOnAbility(string name, AbilityAlignment alignment, DoubleInstanceMethod<Entity, Ability> effect, bool ownerActivateOnly = true)
            : base(name, alignment, null)
        {
            Effect = effect;
            OwnerActivateOnly = ownerActivateOnly;
        }

        /// <param name="name"></param>
        protected ConditionalOnAbility(string name, AbilityAlignment alignment, ushort id, DoubleInstanceMethod<Entity, Ability> effect, bool ownerActivateOnly)
            : base(name, alignment, id, null)
        {
            Effect = effect;
            // Only this constructor, which Clone uses, subscribes to activations.
            EventManager.OnAbilityActivation += OnAbilityActivation;
            OwnerActivateOnly = ownerActivateOnly;
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Ignores activation notices that are not real activations.
        /// </summary>
        public void OnAbilityActivation(Ability ability, bool actualActivation)
        {
            if (!actualActivation)
            {
                return;
            }

            // With OwnerActivateOnly false, any entity's ability triggers the effect, and the
            // effect still receives this owner.
            if (ability.OwnerUID == OwnerUID || !OwnerActivateOnly)
            {
                // The owner is looked up by UID at each activation rather than held as a
                // reference.
                Effect(ClientManager.EByID[OwnerUID], ability);
            }
        }

        public override Ability Clone()
        {
            // The copy keeps the same ID and OwnerActivateOnly setting, and it subscribes through
            // the protected constructor.
            return new ConditionalOnAbility(Name, Alignment, ID, Effect, OwnerActivateOnly);
        }

        public override void Dispose()
        {
            // This mirrors the subscription made in the protected constructor.
            EventManager.OnAbilityActivation -= OnAbilityActivation;
            base.Dispose();
        }

        #endregion
    }
}
