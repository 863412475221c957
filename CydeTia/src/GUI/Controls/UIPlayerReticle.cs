using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Managers;
using CydeTia.GUI.Controls;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    /// <summary>
    /// A player reticle for the Hud main screen.
    /// </summary>
    public class UIPlayerReticle : UITargetReticle
    {
        /// <summary>
        /// Name of the option that holds the player reticle's alpha.
        /// </summary>
        public const string RETICLE_ALPHA = "Player Reticle Alpha";
        /// <summary>
        /// Minimum alpha multiplier for each sub-border.
        /// </summary>
        private const float MinAlphaMultiplier = 0f;
        /// <summary>
        /// The alpha border ease speed.
        /// </summary>
        private const float EaseSpeed = 0.125f;

        /// <summary>
        /// The energy alpha multiplier.
        /// </summary>
        protected float EnergyAlphaMod;
        /// <summary>
        /// The heat alpha multiplier.
        /// </summary>
        protected float HeatAlphaMod;
        /// <summary>
        /// The shield alpha multiplier
        /// </summary>
        protected float ShieldAlphaMod;
        /// <summary>
        /// The hull alpha multiplier
        /// </summary>
        protected float HullAlphaMod;

        /// <summary>
        /// Initializes a new instance of the <see cref="UIPlayerReticle"/> class.
        /// </summary>
        public UIPlayerReticle(Color energyColor, Color heatColor, Color shieldColor, Color hullColor, Color borderColor)
            : base(energyColor, heatColor, shieldColor, hullColor, borderColor)
        {
            #region Event Registrations

            EventManager.OnSpawn += new EventManager.UIDEvent(OnSpawn);

            #endregion
        }

        public override void Update()
        {
            // When almost fully transparent the canvas is collapsed to an empty rectangle and the
            // rest of the update is skipped.
            if (AlphaMultiplier < 0.01f)
            {
                MainCanvas.UpdateDisplayRect(new Util.RectangleF());
                return;
            }
            // The player reticle never fades in on target change; both transition alphas are
            // pinned at 1.
            TransitionAlpha = 1f;
            TargetTransAlpha = 1f;

            base.Update();

            // One frame-time–adjusted ease factor is shared by all four border fades.
            float ease = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(EaseSpeed, ClientManager.TS);

            EnergyBorder.SetAlphaMultiplier(AlphaMultiplier * GetEnergyAlphaMultiplier(ease));
            HeatBorder.SetAlphaMultiplier(AlphaMultiplier * GetHeatAlphaMultiplier(ease));
            ShieldBorder.SetAlphaMultiplier(AlphaMultiplier * GetShieldAlphaMultiplier(ease));
            HullBorder.SetAlphaMultiplier(AlphaMultiplier * GetHullAlphaMultiplier(ease));

            // Each corner's alpha copies the alpha of the stat border in the matching grid cell,
            // turned from 0–1 to 0–255.
            TargetBorderGrid.SetTopLeftCornerAlpha((byte)(EnergyBorder.AlphaMultiplier * 255));
            TargetBorderGrid.SetBottomLeftCornerAlpha((byte)(HeatBorder.AlphaMultiplier * 255));
            TargetBorderGrid.SetTopRightCornerAlpha((byte)(ShieldBorder.AlphaMultiplier * 255));
            TargetBorderGrid.SetBottomRightCornerAlpha((byte)(HullBorder.AlphaMultiplier * 255));
        }

        protected override void DoUntargetableLogic()
        {
            // nothing, since the player can never go from target to not target
        }

        protected override void UpdateGeminiGraphics()
        {
            // Lights one piece per beacon owning the player, up to four, in the order top, right,
            // bottom, left.
            if (Owner.BeaconOwnerUIDs.Count > 0)
            {
                GeminiTop.Current = 1f;
            }
            else
            {
                GeminiTop.Current = 0f;
            }
            if (Owner.BeaconOwnerUIDs.Count > 1)
            {
                GeminiRight.Current = 1f;
            }
            else
            {
                GeminiRight.Current = 0f;
            }
            if (Owner.BeaconOwnerUIDs.Count > 2)
            {
                GeminiBottom.Current = 1f;
            }
            else
            {
                GeminiBottom.Current = 0f;
            }
            if (Owner.BeaconOwnerUIDs.Count > 3)
            {
                GeminiLeft.Current = 1f;
            }
            else
            {
                GeminiLeft.Current = 0f;
            }
        }

        /// <summary>
        /// The player reticle keeps its starting null label and never swaps in a name.
        /// </summary>
        protected override void SetLabel(UIShadowedLabel label)
        {
            // do nothing
        }

        /// <summary>
        /// Gets the energy alpha multiplier.
        /// </summary>
        /// <returns>Alpha multiplier from 0 to 1.</returns>
        private float GetEnergyAlphaMultiplier(float ease)
        {
            Statistic stat = ClientManager.LocalShip.Statistics.Energy;
            // Energy shows the more it departs from Max either way: e.g. Max 100, AbsoluteMax 150,
            // Current 125 gives 0.5; Current 50 gives 0.5; at Max it fades to 0. The result is
            // capped at 1.
            MathUtil.Ease(ref EnergyAlphaMod, ClientManager.LocalShip.Live != 1 ? 0f : MathHelper.Lerp(MinAlphaMultiplier, 1f, Math.Min(Math.Max((stat.Current - stat.Max) / (stat.AbsoluteMax - stat.Max), ((stat.Max - stat.Current) * stat.MaxReciprocal)), 1f)), ease);
            return EnergyAlphaMod;
        }
        /// <summary>
        /// Gets the heat alpha multiplier.
        /// </summary>
        /// <returns>Alpha multiplier from 0 to 1.</returns>
        private float GetHeatAlphaMultiplier(float ease)
        {
            Statistic stat = ClientManager.LocalShip.Statistics.Heat;
            // Heat grows more visible as the current ratio rises; everything fades to 0 when the
            // ship is not live.
            MathUtil.Ease(ref HeatAlphaMod, ClientManager.LocalShip.Live != 1 ? 0f : MathHelper.Lerp(MinAlphaMultiplier, 1f, stat.CurrentRatio), ease);
            return HeatAlphaMod;
        }
        /// <summary>
        /// Gets the shield alpha multiplier.
        /// </summary>
        /// <returns>Alpha multiplier from 0 to 1.</returns>
        private float GetShieldAlphaMultiplier(float ease)
        {
            Statistic stat = ClientManager.LocalShip.Statistics.Shield;
            // The square root of the missing ratio makes the shield show early: 25% missing
            // already gives 0.5.
            MathUtil.Ease(ref ShieldAlphaMod, ClientManager.LocalShip.Live != 1 ? 0f : MathHelper.Lerp(MinAlphaMultiplier, 1f, (float)Math.Sqrt(stat.InverseCurrentRatio)), ease);
            return ShieldAlphaMod;
        }
        /// <summary>
        /// Gets the hull alpha multiplier.
        /// </summary>
        /// <returns>Alpha multiplier from 0 to 1.</returns>
        private float GetHullAlphaMultiplier(float ease)
        {
            Statistic stat = ClientManager.LocalShip.Statistics.Hull;
            MathUtil.Ease(ref HullAlphaMod, ClientManager.LocalShip.Live != 1 ? 0f : MathHelper.Lerp(MinAlphaMultiplier, 1f, (float)Math.Sqrt(stat.InverseCurrentRatio)), ease);
            return HullAlphaMod;
        }

        /// <summary>
        /// Event that runs when a ship spawns.
        /// </summary>
        public void OnSpawn(ushort uid)
        {
            // Only the local ship's spawn rebinds the player reticle, owning and targeting that
            // ship.
            if (uid == ClientManager.LocalShip.UID)
            {
                SetOwner(ClientManager.LocalShip);
                SetTarget(uid);
            }
        }
    }
}
