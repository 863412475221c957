/*
 * Adds behaviour to the owner's projectiles whose ability passes the condition. The damage handler
 * forwards qualifying hits to a supplied callback. The creation handler runs a creation callback
 * and attaches a copy of the configured sprite, tinted for the owner's faction. Both handlers
 * check the owner UID before calling Condition. Either callback and the sprite may be null, and
 * each is then skipped on its own.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// Passive that adds extra damage logic, creation logic and an attached sprite to the owner's
    /// projectiles whose ability meets the condition.
    /// </summary>
    public class ConditionalProjectileEnhancement : ConditionalPassive
    {
        //No need for serialization []
        public AnimatedSprite Sprite;

        /// <summary>
        /// Invoked with this passive as its first argument, so the callback gets the enhancement
        /// and not the ability that dealt the damage.
        /// </summary>
        public OnDealDirectDamageEvent DealDamageLogic;
        public EventManager.OnProjectileCreationEvent ProjectileCreationLogic;

        /// <summary>
        /// This constructor only stores the pieces and registers no handlers, so an instance built
        /// here does not react to damage or projectile events until it is cloned.
        /// </summary>
        public ConditionalProjectileEnhancement(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition, OnDealDirectDamageEvent dealDamageLogic, EventManager.OnProjectileCreationEvent projectileCreationLogic, AnimatedSprite attachedSprite)
            : base(name, alignment, condition)
        {
            this.DealDamageLogic = dealDamageLogic;
            this.ProjectileCreationLogic = projectileCreationLogic;
            this.Sprite = attachedSprite;
        }
        protected ConditionalProjectileEnhancement(string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition, OnDealDirectDamageEvent dealDamageLogic, EventManager.OnProjectileCreationEvent projectileCreationLogic, AnimatedSprite attachedSprite)
            : base(name, alignment, id, condition)
        {
            this.DealDamageLogic = dealDamageLogic;
            this.ProjectileCreationLogic = projectileCreationLogic;
            this.Sprite = attachedSprite;

            // Subscribed only in the protected constructor, which Clone uses. Dispose removes both
            // handlers again.
            EventManager.OnDealDirectDamage += new OnDealDirectDamageEvent(OnDealDirectDamage);
            EventManager.OnProjectileCreation += new EventManager.OnProjectileCreationEvent(OnProjectileCreation);
        }

        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Damage without an ability is dropped here, so Condition is never called with null
            // from this handler.
            if (ability != null)
            {
                if (dealerUID == OwnerUID && Condition(ability))
                {
                    if (DealDamageLogic != null)
                    {
                        // The damage value and hit direction are passed through unchanged.
                        DealDamageLogic(this, damage, dealerUID, recieverUID, hitDirection);
                    }
                }
            }
        }
        public void OnProjectileCreation(Projectile projectile)
        {
            // Projectiles of other entities are ignored, so one instance only ever touches its own
            // owner's shots.
            if (projectile.OwnerUID == OwnerUID)
            {
                // AbilityID is used as an index into the owner's ability list.
                if (Condition(ClientManager.EByID[OwnerUID].Abilities[projectile.AbilityID]))
                {
                    if (ProjectileCreationLogic != null)
                    {
                        ProjectileCreationLogic(projectile);
                    }
                    // The sprite step runs whether or not a creation callback exists, so a
                    // sprite-only enhancement is valid.
                    if (Sprite != null)
                    {
                        // Any tint that is not one of the two faction markers is used as it is,
                        // and its alpha is passed as the opacity argument.
                        Color tint = Sprite.Tint;
                        // The faction colours act as markers and are replaced with the owner's
                        // actual faction tint.
                        if (tint == DrawUtil.FactionBright)
                        {
                            tint = ClientManager.EByID[OwnerUID].Faction.BrightTint;
                        }
                        else if (tint == DrawUtil.FactionTint)
                        {
                            tint = ClientManager.EByID[OwnerUID].Faction.Tint;
                        }
                        // The sprite lives as long as the projectile and follows it. Each sprite
                        // also gets a random byte.
                        ClientManager.AddAnimatedSprite(Sprite.Animation, Sprite.AnimationType, Sprite.Blend, tint, tint.A, Sprite.InTransition, Sprite.InTransitionDuration, Sprite.OutTransition, Sprite.OutTransitionDuration, projectile.Lifetime, Sprite.CurrentTransition.Scale.X, Sprite.CurrentTransition.Scale.Y, Sprite.CurrentTransition.Offset.X, Sprite.CurrentTransition.Offset.Y, Sprite.YPosition, Sprite.Rotation, Sprite.LiveTransition.AngularVelocity, projectile, (byte)ClientManager.Rand.Next(255));
                    }
                }
            }
        }


        public override Ability Clone()
        {
            // Passes the current callbacks, sprite and ID to the protected constructor, which is
            // where the handlers get subscribed.
            return new ConditionalProjectileEnhancement(Name, Alignment, ID, Condition, DealDamageLogic, ProjectileCreationLogic, Sprite);
        }
        public override void Dispose()
        {
            // Both removals must match the two subscriptions, or a disposed clone would keep
            // reacting to events.
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            EventManager.OnProjectileCreation -= OnProjectileCreation;
            base.Dispose();
        }
    }
}
