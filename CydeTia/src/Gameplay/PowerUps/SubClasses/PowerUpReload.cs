/*
 * Restores an entity's payload through PayloadAdjust(1f) and applies the reload buff to it for
 * five seconds. It also plays a sound and a looping animated sprite attached to the entity.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;

namespace CydeTia.Gameplay.PowerUps.SubClasses
{
    public class PowerUpReload : PowerUp
    {
        #region Definitions

        public const float ReloadRatio = 1f;
        public const string AnimationName = "totalReload";
        public const float Duration = 5f;

        #endregion

        #region Instance Fields

        #endregion

        #region Constructors

        /// <summary>
        /// Used by CloneEmpty: sets only the type, leaving the UID, position and factions for
        /// ReadCreationPacket.
        /// </summary>
        public PowerUpReload() : base(AnimationName, Lifetime_Def)
        {
            Type = PowerUpType.Reload;
        }
        public PowerUpReload(Vector2 position, params FactionType[] eligibleFactions)
            : base(Lifetime_Def, AnimationName, position, PowerUpType.Reload, eligibleFactions) { }

        #endregion

        #region Protected Methods
        #endregion

        #region Public Methods
        public override void DoUniqueEffect(Entity entity)
        {
            entity.PayloadAdjust(ReloadRatio);
            // The entity is passed as both of the first two arguments, with Duration as the
            // length.
            BuffManager.POW_Reload.Apply(entity.UID, entity.UID, Duration, 0f, 0f);

            AudioManager.PlaySmartSound3D(SBType.UI, "reloadPowerUp", entity, 1f);
            // The sprite is attached to the entity, so it follows the entity rather than staying
            // where the pickup was.
            ClientManager.AddAnimatedSprite("resupply", AnimationType.Loop, BlendType.Alpha, new Color(0, 255, 255), 255, ref TDManager.ScaleAlphaRotationZero,1f,
                    ref TDManager.ScaleAlphaRotationZero, AnimSpriteTransOut, 0f, AnimSpriteScale, AnimSpriteScale, 0f, AnimSpriteYOffset, 0, 0, 0, entity, 0);

        }

        public override PowerUp CloneEmpty()
        {
            return new PowerUpReload();
        }

        #endregion
    }
}
