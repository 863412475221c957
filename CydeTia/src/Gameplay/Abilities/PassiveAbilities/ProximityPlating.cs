/*
 * Reduces direct damage to the owning entity when the dealer is close. The reduction scales
 * linearly from the full DamageReduction fraction at zero distance down to none at Distance or
 * beyond. The protected constructor, reached through Clone, hooks ModifyDirectDamage and OnSpawn
 * into EventManager, and Dispose unhooks both. Both handlers act only when the event's entity
 * matches OwnerUID, and they look entities up in ClientManager.EByID. When the owner spawns, two
 * looping additive sprites are attached to it.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// Decreases damage taken based on proximity. (Inverse linear falloff)
    /// Data to adhere to initialiation packet.
    /// 
    /// Exceptions: 
    /// Write and Read cannot be modified for this ability.
    /// Set cooldown and costs to 0--nothing happens.
    /// 
    /// </summary>
    public class ProximityPlating : Ability
    {
        public float DamageReduction;
        public float Distance;

        /// <summary>
        /// Unlike the protected constructor, this one subscribes no handlers, so this instance
        /// neither changes damage nor adds sprites.
        /// </summary>
        public ProximityPlating(string name, AbilityAlignment alignment, float damageReduction, float distance)
            : base(name, AbilityType.Plate, AbilityAlignment.Neutral, 0f, 0f, 0f, 0f, 0f, 0)
        {
            DamageReduction = damageReduction;
            Distance = distance;
        }

        protected ProximityPlating(string name, AbilityAlignment alignment, ushort id, float damageReduction, float distance)
            : base(name, AbilityType.Plate, AbilityAlignment.Neutral, 0f, 0f, 0f, 0f, 0f, 0, 0f, id)
        {
            DamageReduction = damageReduction;
            Distance = distance;

            // These subscriptions stay active until Dispose removes them, so each clone keeps
            // reacting to every damage and spawn event until it is disposed.
            EventManager.ModifyDirectDamage += new ModifyDirectDamageEvent(ModifyDirectDamage);
            EventManager.OnSpawn += new EventManager.UIDEvent(OnSpawn);
        }

        /// <summary>
        /// Changes the ref damage and also returns it. For hits on any entity other than the owner,
        /// damage passes through unchanged.
        /// </summary>
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // If this dude is the current owner of this passive ability, continue to modify based on data.
            if(recieverUID == OwnerUID)
            {
                // Calculate falloff. Normalize distance to [0, 1]
                Entity currEntity = ClientManager.EByID[OwnerUID];
                Entity dealer = ClientManager.EByID[dealerUID];
                Vector2 distanceVector;
                distanceVector.X = currEntity.Position2D.X - dealer.Position2D.X;
                distanceVector.Y = currEntity.Position2D.Y - dealer.Position2D.Y;
                // Planar Euclidean distance between the owner's and the dealer's 2D positions.
                float distance = (float)Math.Sqrt(distanceVector.X * distanceVector.X + distanceVector.Y * distanceVector.Y);
                // Example: DamageReduction 0.5, Distance 100 and a dealer 40 away give 0.5 * (1 -
                // 0.4) = 0.3, so 100 damage becomes 70. At a distance of 100 or more, Max clamps
                // the factor to 0 and damage is unchanged.
                float falloffPercent = DamageReduction * Math.Max(0f, 1f - distance / Distance);
                // Set damage to full damage and then multiply by (1-falloff)
                damage = damage * (1f - falloffPercent);
            }

            //NOTE THIS MUST RETURN DAMAGE.
            return damage;
        }

        public void OnSpawn(ushort uid)
        {
            if(uid == OwnerUID)
            {
                Entity owner = ClientManager.EByID[OwnerUID];

                // The two sprites below differ only in the sign of this offset argument, which
                // matches their positive and negative Z labels.
                float halfDist = .035f;

                // polaZ
                ClientManager.AddAnimatedSprite("thornLines",
                    AnimationType.Loop, BlendType.Additive,
                    new Microsoft.Xna.Framework.Color(100, 255, 130, 115),
                    (byte)115, ref TDManager.AlphaRotationZero, .25f, ref TDManager.AlphaRotationZero,
                    .25f, float.MaxValue, MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0f, 0f, 0f, 0f, halfDist, owner, 0);
                // negZ
                ClientManager.AddAnimatedSprite("thornLines",
                    AnimationType.Loop, BlendType.Additive,
                    new Microsoft.Xna.Framework.Color(100, 255, 130, 115),
                    (byte)115, ref TDManager.AlphaRotationZero, .25f, ref TDManager.AlphaRotationZero,
                    .25f, float.MaxValue, MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0f, 0f, 0f, 0f, -halfDist, owner, 0);
            }
        }

        public override Ability Clone()
        {
            return new ProximityPlating(Name, Alignment, ID, DamageReduction, Distance);
        }

        public override void Dispose()
        {
            // Removing a freshly built delegate works because delegates bound to the same instance
            // and method compare equal.
            EventManager.ModifyDirectDamage -= new ModifyDirectDamageEvent(ModifyDirectDamage);
            EventManager.OnSpawn -= new EventManager.UIDEvent(OnSpawn);

            base.Dispose();
        }
    }
}
