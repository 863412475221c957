using System;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.Gameplay.PowerUps.SubClasses
{
    /// <summary>
    /// Haste power up.
    /// Applies the haste and efficiency buffs, reducing cooldowns and costs to 95%.
    /// </summary>
    public class PowerUpHaste : PowerUp
    {
        //  Variable Declarations:
        public const string AnimationName = "cooldownReduction";
        /// <summary>
        /// Cooldown and cost each scale by 0.95, so a 10 second cooldown becomes 9.5 seconds.
        /// </summary>
        public const float CooldownMultiplier = .95f;
        public const float CostMultiplier = .95f;
        /// <summary>
        /// Sprite scale of 240/256 = 0.9375, used for both axes of the haste sprite.
        /// </summary>
        private static readonly float AScale = 240 / 256f;

        /// <summary>
        /// Creates an Instance of the Haste Power up
        /// </summary>
        public PowerUpHaste()
            : base(AnimationName, 30f)
        {
            // The parameterless form exists for CloneEmpty, so it has no position and no eligible
            // factions.
            Type = PowerUpType.Haste;
        }

        /// <summary>
        /// On-Spawn constructor for a power-up, allows player to choose valid factions for player to obtain power-up
        /// </summary>
        /// <param name="position">Initial position</param>
        /// <param name="eligibleFactions">Eligible factions for power-up usage</param>
        public PowerUpHaste(Vector2 position, params FactionType[] eligibleFactions)
            : base(30f, AnimationName, position, PowerUpType.Haste, eligibleFactions)
        {
        }

        /// <summary>
        /// Applies the haste and efficiency buffs to the entity
        /// </summary>
        /// <param name="entity">The Entity Applying the Buff</param>
        public override void DoUniqueEffect(Entity entity)
        {
            // A duration of float.MaxValue means neither buff runs out on a timer. The entity is
            // both the source and the target.
            BuffManager.POW_Haste.Apply(entity.UID, entity.UID, float.MaxValue, 0f, 0f);
            BuffManager.POW_Efficiency.Apply(entity.UID, entity.UID, float.MaxValue, 0f, 0f);

            AudioManager.PlaySmartSound3D(SBType.UI, "energyPowerUp", entity);

            // The sprite is attached to the entity, so it follows the entity rather than staying
            // where it was spawned.
            ClientManager.AddAnimatedSprite("haste", AnimationType.Loop, BlendType.Alpha, new Color(130, 130, 255), 255, ref TDManager.ScaleAlphaRotationZero, 1f, ref TDManager.ScaleAlphaRotationZero, AnimSpriteTransOut, 0f, AScale, AScale, 0f, -1, 0, 0, 0, entity);
        }

        /// <summary>
        /// Validation to determine if a player can accept a power up hit
        /// </summary>
        /// <param name="e">The triggering entity</param>
        public override bool IsInvalidRecipient(Entity e)
        {
            // An entity with four or more haste buffs already applied refuses the pickup, which
            // caps how far the stacks go.
            return (e.GetNumberOfBuffsByID(BuffManager.POW_Haste.ID) >= 4);
        }

        /// <summary>
        /// Instantiates a clone of the power up without any contingent properties
        /// </summary>
        /// <returns>Power up clone</returns>
        public override PowerUp CloneEmpty()
        {
            // Only the type and animation are carried over. Position and eligible factions are
            // left at their defaults.
            return new PowerUpHaste();
        }
    }
}
