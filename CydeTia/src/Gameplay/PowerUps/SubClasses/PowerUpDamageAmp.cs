/*
 * Collecting this power-up gives the collector a damage amp buff with no set end, then plays a
 * pickup sound and a red sprite on that entity. Entities already at the stack cap are refused
 * before DoUniqueEffect applies.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Buffs;
using CydeTia.Audio;

#region Namespaces

#endregion Namespaces

namespace CydeTia.Gameplay.PowerUps.SubClasses
{
    /// <summary>
    /// Power-up that stacks a damage amp buff on the entity that collects it.
    /// </summary>
    public class PowerUpDamageAmp : PowerUp
    {
        public const string AnimationName = "PowerUpReload";
        public const float DamageMultiplierDelta = .1f;
        /// <summary>
        /// Passed as both scale arguments of the pickup sprite, so it scales evenly.
        /// </summary>
        private static readonly float AScale = 1.125f;

        /// <summary>
        /// This base overload takes no type, so Type is set here; CloneEmpty builds through this
        /// constructor.
        /// </summary>
        public PowerUpDamageAmp()
            : base(AnimationName, 30.0f)
        {
			Type = PowerUpType.DamageAmp;
        }

        /// <summary>
        /// Places the power-up at a position for the given factions, with the type passed straight
        /// to the base.
        /// </summary>
        public PowerUpDamageAmp(Vector2 position, params FactionType[] eligibleFactions)
            : base(30.0f, AnimationName, position, PowerUpType.DamageAmp, eligibleFactions)
        {
        }

        public override void DoUniqueEffect(Entity entity)
        {
			// float.MaxValue duration keeps the buff until something else removes it.
			BuffManager.POW_DamageAmp.Apply(entity.UID, entity.UID, float.MaxValue);
			AudioManager.PlaySmartSound3D(SBType.UI, "enginePowerUp", entity);
			ClientManager.AddAnimatedSprite("damage", AnimationType.Stop, BlendType.Alpha, new Color(255, 0, 0), 255,
				ref TDManager.ScaleAlphaRotationZero, 1, ref TDManager.ScaleAlphaRotationZero, AnimSpriteTransOut, 0,
				AScale, AScale, 0, -1, 0, 0, 0, entity);
        }

		public override bool IsInvalidRecipient(Entity e)
		{
			// An entity already holding four or more stacks cannot collect another.
			return e.GetNumberOfBuffsByID(BuffManager.POW_DamageAmp.ID) >= 4;
		}

        /// <summary>
        /// Returns a fresh default instance; position and eligible factions are not copied.
        /// </summary>
        public override PowerUp CloneEmpty()
        {
            return new PowerUpDamageAmp();
        }
    }
}
