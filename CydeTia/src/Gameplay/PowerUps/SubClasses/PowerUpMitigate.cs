/*
 * Defines the mitigation power-up. When an entity collects it, the entity receives the
 * POW_Mitigate buff with itself as source, a 3D shield sound plays, and a green pendulum sprite is
 * attached to the entity. An entity that already holds four or more of these buffs is refused.
 * CloneEmpty yields a fresh instance built with the default constructor.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Audio;

namespace CydeTia.Gameplay.PowerUps.SubClasses
{
    public class PowerUpMitigate : PowerUp
    {
        #region Constants
        public const string AnimationName = "PowerUpShield";
        /// <summary>
        /// Used for both scale values of the attached sprite.
        /// </summary>
        private static readonly float AScale = 1.875f;
        //Multiplier applied to damage taken.
        public const float DamageMultiplier = 0.9f;
        #endregion

        #region Constructors
        public PowerUpMitigate()
            : base("PowerUpShield", 30f)
        {
            Type = PowerUpType.Mitigate;
        }
        public PowerUpMitigate(Vector2 position, params FactionType[] eligibleFactions)
            : base(30f, AnimationName, position, PowerUpType.Mitigate, eligibleFactions)
        { }
        #endregion

        #region Methods
        public override void DoUniqueEffect(Entity entity)
        {
            // The entity's UID is cast to ushort for both the target and the source. The duration
            // is float.MaxValue, so the buff has no practical time limit.
            BuffManager.POW_Mitigate.Apply((ushort)entity.UID, (ushort)entity.UID, float.MaxValue, 0f, 0f);
            AudioManager.PlaySmartSound3D(SBType.UI, "shieldPowerUp",  entity, 1.0f);
            ClientManager.AddAnimatedSprite("mitigation",
                                        AnimationType.Pendulum,
                                        BlendType.Alpha,
                                        new Color((byte)0, (byte)255, (byte)0),
                                        (byte)255,
                                        ref TDManager.ScaleAlphaRotationZero,
                                        1f,
                                        ref TDManager.ScaleAlphaRotationZero,
                                        AnimSpriteTransOut,
                                        0f, AScale, AScale,
                                        0f, -1f,
                                        0f, 0f, 0f,
                                        entity);
        }
        public override bool IsInvalidRecipient(Entity e)
        {
            // Caps stacking at four. For example, with 3 buffs of this ID the entity can still
            // receive one, but with 4 it is refused.
            return e.GetNumberOfBuffsByID(BuffManager.POW_Mitigate.ID) >= 4;
        }
        public override PowerUp CloneEmpty()
        {
            return new PowerUpMitigate();
        }


        #endregion
    }
}
