/*
 * Grants the picking entity seven buffs for 30 seconds and ties every lingering effect to the
 * SageBind buff kept in sb. The rainbow media and, for the local ship only, the time slow, audio
 * and saturation changes all poll sb.IsLive(), so they end when that buff ends. IsInvalidRecipient
 * refuses pickup while SageBind is already present on the entity.
 */
using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Util;
using CydeTia.Util.SmartParams;

namespace CydeTia.Gameplay.PowerUps.SubClasses
{
    public class PowerUpSage : PowerUp
    {
        #region Fields and Properties

        /// <summary>
        /// Both constructors pass this to the base as the animation name.
        /// </summary>
        public const string AnimationName = "sage";

        /// <summary>
        /// Static and mutable, so one value is shared by every instance and returned by
        /// GetActiveTint.
        /// </summary>
        public static Color Tint = new Color(210, 150, 255);

        //Stats
        private const float Lifetime = 120f;

        #endregion


        #region Constructors
        //Static constructor
        public PowerUpSage() : base(AnimationName, Lifetime) { Type = PowerUpType.Sage; }

        //Instance constructors
        public PowerUpSage(Vector2 position, params FactionType[] eligibleFactions) : base(Lifetime, AnimationName, position, PowerUpType.Sage, eligibleFactions) { }
        #endregion


        #region Methods

        #region Reactions
        public override void DoUniqueEffect(Entity entity)
        {
            //Set these up here so we can reference time remaining
            float duration = 30f;            

            //Buffs
            BuffManager.BeginPackage();
            // SageBind is the only buff whose handle is kept, because the media call and every
            // fade below use sb as their lifetime. Each Apply uses the entity as both source and
            // target. Each Apply sits between BeginPackage and EndPackage, so any added buff
            // belongs inside that bracket.
            Buff sb = BuffManager.SageBind.Apply(entity.UID, entity.UID, duration, 0f, 0f);
            BuffManager.E_Unstoppable.Apply(entity.UID, entity.UID, duration, 0f, 0f);
            BuffManager.S_OverloadProtect.Apply(entity.UID, entity.UID, duration, 0f, 0f);
            BuffManager.E_SageHaste.Apply(entity.UID, entity.UID, duration, 0f, 0f);
            BuffManager.S_HPRegenMultiplier_9999.Apply(entity.UID, entity.UID, duration, 0f, 0f);
            BuffManager.E_DamageMitigate90.Apply(entity.UID, entity.UID, duration, 0f, 0f);
            BuffManager.E_HostileEfficiency.Apply(entity.UID, entity.UID, duration, 0f, 0f);
            BuffManager.EndPackage();

            //Cool media
            ClientManager.PlayGoRainbowMedia(sb, duration);

            //Time slow
            if (entity.UID == ClientManager.LocalShip.UID)
            {
                // These in and out durations are shared by every spline below. The 3f at the end
                // of PlayTimeSlow is a separate literal that equals durOut.
                float durIn = 0.25f, durOut = 3f;
                PostProcessManager.PlayTimeSlow(entity, durIn, () => { return sb.IsLive() == 1; }, 3f);
                // Each spline runs between its two values over durIn and durOut and holds while sb
                // is live. Music and kill-streak volume are multiplied from 1 toward 0, reverb
                // gets a delta from 0 toward 1, and saturation is multiplied from 1 toward 1.333.
                AudioManager.MusicVolume.AddMultiplier(new PD_Spline(1f, 0f, durIn, 0f, durOut, null, () => { return sb.IsLive() == 1; }, true));
                AudioManager.KillStreaksVolume.AddMultiplier(new PD_Spline(1f, 0f, durIn, 0f, durOut, null, () => { return sb.IsLive() == 1; }, true));
                AudioManager.ReverbMix.AddDelta(new PD_Spline(0f, 1f, durIn, 0f, durOut, null, () => { return sb.IsLive() == 1; }, true));
                PostProcessManager.Bloom.SceneSaturation.AddMultiplier(new PD_Spline(1f, 1.333f, durIn, 0f, durOut, null, () => { return sb.IsLive() == 1; }, true));
            }
        }

        public override Color GetActiveTint()
        {
            return Tint;
        }

        public override bool IsInvalidRecipient(Entity e)
        {
            // True, which blocks pickup, when the entity already carries one or more SageBind
            // buffs.
            return e.GetNumberOfBuffsByID(BuffManager.SageBind.ID) >= 1; //can't pick up if sage bind is already active
        }

        public override PowerUp CloneEmpty()
        {
            // The parameterless constructor sets only the animation name, lifetime and type.
            return new PowerUpSage();
        } 
        #endregion

        #endregion
    }
}
