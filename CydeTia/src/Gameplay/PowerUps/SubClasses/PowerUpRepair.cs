using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Factions;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.PowerUps.SubClasses
{
    /// <summary>
    /// This class is the "Repair" powerup
    /// </summary>
    public class PowerUpRepair : PowerUp
    {
        /// <summary>
        /// The scale of the animation, relative to the default
        /// </summary>
        public static readonly float AScale = 1.125f;

        public const string AnimationName = "PowerUpHull";
        public const float Duration = 5;

        /// <summary>
        /// This is the default constructor
        /// </summary>
        public PowerUpRepair()
            : base(AnimationName, 30)
        {
            Type = PowerUpType.Repair;
        }

        /// <summary>
        /// This is the standard constructor - use this
        /// </summary>
        public PowerUpRepair(Vector2 position, params FactionType[] eligibleFactions)
            : base(30, AnimationName, position, PowerUpType.Repair, eligibleFactions)
        {
        }

        public override void DoUniqueEffect(Entity entity)
        {
            // The ship applies the repair buff to itself, with the ship as both source and target,
            // for Duration seconds.
            BuffManager.POW_Repair.Apply(entity.UID, entity.UID, Duration);
            AudioManager.PlaySmartSound3D(SBType.UI, "hullPowerUp", entity);

            // A one-shot orange "repair" animation follows the entity, drawn at AScale times its
            // default size.
            ClientManager.AddAnimatedSprite("repair", Graphics.TwoDimensional.SpriteSheets.AnimationType.Stop,
                BlendType.Alpha, new Color(255, 195, 90), 255, ref TDManager.ScaleAlphaRotationZero, 1.0f, ref TDManager.ScaleAlphaRotationZero,
                AnimSpriteTransOut, 0, AScale, AScale, 0, -1, 0, 0, 0, entity);
        }

        public override PowerUp CloneEmpty()
        {
            return new PowerUpRepair();
        }
    }
}
