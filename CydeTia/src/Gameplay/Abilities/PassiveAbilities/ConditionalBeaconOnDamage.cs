/*
 * Reacts to direct damage dealt by the owner. When the owning entity is local, the damaging
 * ability passes Condition and the receiver is an enemy, it rolls a chance proportional to the
 * damage. On success it runs the hit path for that one receiver and sends it over the network.
 * OnEnemyHit is the per-target effect: it attaches the owner's beacon to the target and draws a
 * looping reticle sprite on it. Only the protected constructor, which Clone calls, subscribes to
 * the damage event and computes the reciprocal, and Dispose removes that subscription.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalBeaconOnDamage : ConditionalPassive
    {
        public float DamageThreshold;
        /// <summary>
        /// Cached 1 / DamageThreshold so each damage event multiplies instead of divides; it is set
        /// only in the protected constructor.
        /// </summary>
        private float DamageThresholdReciprocal;


        public ConditionalBeaconOnDamage(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition, float damageThreshold)
            : base(name, alignment, condition)
        {
            // Clamped to at least MathUtil.Epsilon so the reciprocal stays finite when Clone
            // passes this value on to the protected constructor.
            DamageThreshold = System.Math.Max(MathUtil.Epsilon, damageThreshold);
        }
        protected ConditionalBeaconOnDamage(string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition, float damageThreshold)
            : base(name, alignment, id, condition)
        {
            EventManager.OnDealDirectDamage += new OnDealDirectDamageEvent(OnDealDirectDamage);
            DamageThreshold = damageThreshold;
            DamageThresholdReciprocal = 1.0f / damageThreshold;
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity e = ClientManager.EByID[entityUID];

            ClientManager.EByID[OwnerUID].AttachGeminiBeaconTo(entityUID);
            ClientManager.AddAnimatedSprite("whirl", AnimationType.Loop, BlendType.Additive, DrawUtil.TargetReticleGreen, 100, ref TDManager.AlphaRotationZero, 0, ref TDManager.ScaleAlphaRotationZero, 1.5f, MathUtil.OneOver30, MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0, 0, 0, 0, 0.16666f, e);
        }

        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (ability != null)
            {
                if (dealerUID == OwnerUID)
                {
                    Entity owner = ClientManager.EByID[OwnerUID];
                    // Trigger chance is damage / DamageThreshold against a uniform roll in [0,1).
                    // A threshold of 100 and damage of 25 gives a 25% chance, while damage at or
                    // above the threshold always triggers.
                    if (owner.IsLocal == 1 && Condition(ability) && owner.EntityIsEnemySmart(ClientManager.EByID[recieverUID]) && damage * DamageThresholdReciprocal >= ClientManager.Rand.NextDouble())
                    {
                        // The receiver is queued alone. The local hit logic and the packet read
                        // that list, and ClearHitLists empties it so the next event starts fresh.
                        HitEnemyEntityUIDs.Add(recieverUID);
                        DoLocalHitLogic();
                        WriteTickHitPacket();
                        ClearHitLists();
                    }
                }
            }
        }


        public override Ability Clone()
        {
            return new ConditionalBeaconOnDamage(Name, Alignment, ID, Condition, DamageThreshold);
        }
        public override void Dispose()
        {
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            base.Dispose();
        }
    }
}
