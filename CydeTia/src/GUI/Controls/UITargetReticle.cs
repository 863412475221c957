using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.GUI.Controls;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    /// <summary>
    /// A target reticle that will appropriate for targets of all kinds. The letter reticle parts are statistic bars.
    /// </summary>
    public class UITargetReticle : UIControl
    {
        /// <summary>
        /// The speed of stat bars when the target has changed.
        /// </summary>
        public const float EaseSpeed = 0.125f;
        /// <summary>
        /// The ease rate when the target reticle changes alpha ease.
        /// </summary>
        protected const float TransitionAlphaEase = 0.1f;

        #region Fields

        /// <summary>
        /// The owning entity of this reticle.
        /// </summary>
        protected Entity Owner;

        /// <summary>
        /// The UID of the current target.
        /// </summary>
        public ushort TargetUID;

        /// <summary>
        /// The universal position attacher.
        /// </summary>
        protected UIWorldAttacher Attacher;

        #region UI Control trees

        /// <summary>
        /// The canvas that holds all of the ui controls.
        /// </summary>
        protected UICanvas MainCanvas;
        /// <summary>
        /// The main grid that holds the grid of stats on the ship.
        /// </summary>
        protected UIGrid MainGrid;
        /// <summary>
        /// The internal border grid that holds square borders around the corners.
        /// </summary>
        protected UIGrid TargetBorderGrid;

        // geminis
        /// <summary>
        /// The top gemini reticle piece
        /// </summary>
        public UIBar GeminiTop;
        /// <summary>
        /// The left gemini reticle piece
        /// </summary>
        public UIBar GeminiLeft;
        /// <summary>
        /// The right gemini reticle piece
        /// </summary>
        public UIBar GeminiRight;
        /// <summary>
        /// The bottom gemini reticle piece
        /// </summary>
        public UIBar GeminiBottom;

        // energy
        /// <summary>
        /// The border that holds the energy bars
        /// </summary>
        protected UICanvas EnergyBorder;
        /// <summary>
        /// The bar that represents energy up to the max
        /// </summary>
        protected UIStatBar EnergyBar;
        /// <summary>
        /// The bar that represents energy past 100%
        /// </summary>
        protected UIStatBar OverloadBar;

        // heat
        /// <summary>
        /// The border that holds the heat bars.
        /// </summary>
        protected UICanvas HeatBorder;
        /// <summary>
        /// The bar that represents heat under 90-100%
        /// </summary>
        protected UIStatBar HeatBar;
        /// <summary>
        /// The bar that represents heat pat 90-100%
        /// </summary>
        protected UIStatBar OverHeatBar;

        // shield
        /// <summary>
        /// The border grid that holds the shield bar.
        /// </summary>
        protected UIGrid ShieldBorder;
        /// <summary>
        /// The shield bar.
        /// </summary>
        protected UIStatBar ShieldBar;

        // hull
        /// <summary>
        /// The border grid tha tholds the hull bar.
        /// </summary>
        protected UIGrid HullBorder;
        /// <summary>
        /// The hull bar.
        /// </summary>
        protected UIStatBar HullBar;

        #endregion

        /// <summary>
        /// The name and relation label for the target.
        /// </summary>
        protected UIShadowedLabel Label;

        /// <summary>
        /// The target transition alpha that the transition eases towards.
        /// </summary>
        protected float TargetTransAlpha;
        /// <summary>
        /// The transition alpha between 0 and 1 of when a target changes.
        /// </summary>
        protected float TransitionAlpha;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="UITargetReticle"/> class.
        /// </summary>
        /// <param name="energyColor">Color of the energy.</param>
        /// <param name="heatColor">Color of the heat.</param>
        /// <param name="shieldColor">Color of the shield.</param>
        /// <param name="hullColor">Color of the hull.</param>
        /// <param name="borderColor">Color of the border.</param>
        public UITargetReticle(Color energyColor, Color heatColor, Color shieldColor, Color hullColor, Color borderColor)
        {
            #region Initialize Controls

            // The attacher tracks the target in the world and yields the screen rectangle the
            // whole reticle is laid out in each frame.
            Attacher = new UIWorldAttacher(new Vector2(4f, 2f) * 1.15f, false, true);
            MainCanvas = new UICanvas((UIGameScreen)null);
            // Three rows of 0.1/0.8/0.1 and three columns of 0.3/0.4/0.3; the stat borders sit in
            // the four corner cells and the target border in the middle cell.
            MainGrid = new UIGrid((UIGameScreen)null, new GridDefinition[] { new GridDefinition(PartitionType.Row, 0.1f), new GridDefinition(PartitionType.Row, 0.8f),
                new GridDefinition(PartitionType.Row, 0.1f), new GridDefinition(PartitionType.Column, 0.3f), new GridDefinition(PartitionType.Column, 0.4f), new GridDefinition(PartitionType.Column, 0.3f) });
            TargetBorderGrid = new UIGrid(BlendType.Alpha, 0.0375f, DrawUtil.TargetReticleGreen, DrawUtil.TargetReticleGreen,
                0f, new Color(0, 0, 0, 0), new Color(0, 0, 0, 0), "blank", "targetCorner", "blank", "blank", "blank", new Color(0, 0, 0, 0), null, 1, 1);

            GeminiTop = new UIBar(Alignment.Top, BlendType.Alpha, "gemini", DrawUtil.TargetReticleGreen, DrawUtil.TargetReticleGreen, 0f, 1f, 1f, null);
            GeminiLeft = new UIBar(Alignment.Left, BlendType.Alpha, "gemini", DrawUtil.TargetReticleGreen, DrawUtil.TargetReticleGreen, 0f, 1f, 1f, null);
            GeminiRight = new UIBar(Alignment.Right, BlendType.Alpha, "gemini", DrawUtil.TargetReticleGreen, DrawUtil.TargetReticleGreen, 0f, 1f, 1f, null);
            GeminiBottom = new UIBar(Alignment.Bottom, BlendType.Alpha, "gemini", DrawUtil.TargetReticleGreen, DrawUtil.TargetReticleGreen, 0f, 1f, 1f, null);

            // The fill behind each bar is the bar colour at alpha 40 out of 255, so the empty part
            // of the track stays faintly visible.
            EnergyBorder = new UICanvas(BlendType.Alpha, "solid", "solid", 0.0025f, borderColor, borderColor, borderColor, borderColor, "solid",
                new Color(energyColor.R, energyColor.G, energyColor.B, (byte)40), null);
            EnergyBar = new UIStatBar(Alignment.Right, BlendType.Alpha, "solid", energyColor, energyColor, (ushort)0, StatType.Energy, StatBarType.MinToMax, EaseSpeed);
            // The overload bar is added after the energy bar on the same full rectangle, so it
            // draws over it and only shows the part between Max and AbsoluteMax.
            OverloadBar = new UIStatBar(Alignment.Right, BlendType.Alpha, "solid", new Color(255, 255, 255, 255), new Color(255, 255, 255, 255), (ushort)0, StatType.Energy, StatBarType.MaxToAbsoluteMax, EaseSpeed);
            EnergyBorder.AddUIControl(0f, 0f, 1f, 1f, EnergyBar);
            EnergyBorder.AddUIControl(0f, 0f, 1f, 1f, OverloadBar);

            HeatBorder = new UICanvas(BlendType.Alpha, "solid", "solid", 0.0025f, borderColor, borderColor, borderColor, borderColor, "solid",
                new Color(heatColor.R, heatColor.G, heatColor.B, (byte)40), null);
            HeatBar = new UIStatBar(Alignment.Right, BlendType.Alpha, "solid", heatColor, heatColor, (ushort)0, StatType.Heat, StatBarType.MinToMax, EaseSpeed);
            // Red overheat bar, layered over the heat bar the same way the overload bar is layered
            // over energy.
            OverHeatBar = new UIStatBar(Alignment.Right, BlendType.Alpha, "solid", new Color(255, 0, 0, 255), new Color(255, 0, 0, 255), (ushort)0, StatType.Heat, StatBarType.MaxToAbsoluteMax, EaseSpeed);
            HeatBorder.AddUIControl(0f, 0f, 1f, 1f, HeatBar);
            HeatBorder.AddUIControl(0f, 0f, 1f, 1f, OverHeatBar);

            ShieldBorder = new UIGrid(BlendType.Alpha, 0.0025f, borderColor, borderColor, 0f, new Color(0, 0, 0, 0), new Color(0, 0, 0, 0), "solid", "solid", "blank", "blank", "solid",
                new Color(shieldColor.R, shieldColor.G, shieldColor.B, (byte)40), null, 1, 1);
            // Shield and hull are notched bars built with 250 and 1 as their extra arguments.
            ShieldBar = new UINotchedStatBar(Alignment.Left, BlendType.Alpha, "solid", shieldColor, shieldColor, 0, StatType.Shield, StatBarType.MinToMax, EaseSpeed, 250, 1);
            ShieldBorder.AddUIControl(0, 0, ShieldBar);

            HullBorder = new UIGrid(BlendType.Alpha, 0.0025f, borderColor, borderColor, 0f, new Color(0, 0, 0, 0), new Color(0, 0, 0, 0), "solid", "solid", "blank", "blank", "solid",
                new Color(hullColor.R, hullColor.G, hullColor.B, (byte)40), null, 1, 1);
            HullBar = new UINotchedStatBar(Alignment.Left, BlendType.Alpha, "solid", hullColor, hullColor, 0, StatType.Hull, StatBarType.MinToMax, EaseSpeed, 250, 1);
            HullBorder.AddUIControl(0, 0, HullBar);

            // Each gemini piece is 2 * 0.06 = 0.12 of the canvas wide and 3.75 * 0.06 = 0.225
            // tall; subtracting geminiRatio from the x and 1.875 * geminiRatio (half the height)
            // from the y centres the pieces on x = 0.5, 0.3, 0.7 and y = 0.5.
            float geminiRatio = 0.06f;

            // The grid is added to the canvas before the gemini pieces so the pieces draw over it.
            MainCanvas.AddUIControl(0f, 0f, 1f, 1f, MainGrid);
            MainCanvas.AddUIControl(0.5f - geminiRatio, 0, 2 * geminiRatio, 3.75f * geminiRatio, GeminiTop);
            MainCanvas.AddUIControl(0.3f - geminiRatio, 0.5f - 1.875f * geminiRatio, 2 * geminiRatio, 3.75f * geminiRatio, GeminiLeft);
            MainCanvas.AddUIControl(0.7f - geminiRatio, 0.5f - 1.875f * geminiRatio, 2 * geminiRatio, 3.75f * geminiRatio, GeminiRight);
            MainCanvas.AddUIControl(0.5f - geminiRatio, 1f - 3.75f * geminiRatio, 2 * geminiRatio, 3.75f * geminiRatio, GeminiBottom);

            MainGrid.AddUIControl(0, 0, EnergyBorder);
            MainGrid.AddUIControl(0, 2, ShieldBorder);
            MainGrid.AddUIControl(2, 0, HeatBorder);
            MainGrid.AddUIControl(2, 2, HullBorder);
            MainGrid.AddUIControl(1, 1, TargetBorderGrid);

            // Starts with the shared null label, so SetLabel always has a label to remove from the
            // manager.
            Label = UIManager.NullHullLabel;

            UIRectData = new Graphics.TwoDimensional.GUI.Vertices.VertexUIRect[0];

            #endregion

            #region Event Registrations

            // The reticle registers for death events here and the handler always returns false, so
            // it is never removed from the event list.
            EventManager.OnDeath += new EventManager.OnDeathEvent(OnDeath);

            #endregion
        }

        public override void Update()
        {
            // Drops a target that can no longer be targeted before any of this frame's layout is
            // done.
            DoUntargetableLogic();

            float oldTransitionAlpha = TransitionAlpha;
            // The transition alpha eases toward TargetTransAlpha; the alpha is pushed to children
            // only when it changed, because SetAlphaMultiplier folds TransitionAlpha into what
            // they get.
            MathUtil.Ease(ref TransitionAlpha, TargetTransAlpha, TransitionAlphaEase, ClientManager.TS);
            if (oldTransitionAlpha != TransitionAlpha)
            {
                SetAlphaMultiplier(AlphaMultiplier);
            }

            Attacher.Update();
            // The canvas must be laid out after the attacher updates, or it would use last frame's
            // rectangle.
            MainCanvas.UpdateDisplayRect(Attacher.DisplayRectangle);
            
            // Gemini pieces read Owner and the target, so they are only updated once both are set.
            if (Owner != null && TargetUID != 0)
            {
                UpdateGeminiGraphics();
            }

            // The label is 2 units wide centred on the reticle, and one font height tall, placed
            // one font height from the reticle's top edge.
            RectangleF labelRect = new RectangleF(Attacher.DisplayRectangle.CenterX - 1f, Attacher.DisplayRectangle.Top + UIThemes.Standard.Font.GreatestScreenDimensionY, 2f, UIThemes.Standard.Font.GreatestScreenDimensionY);
            Label.UpdateDisplayRect(labelRect);
        }

        /// <summary>
        /// Does any needed logic to get rid of invalidated or untargetable targets.
        /// </summary>
        protected virtual void DoUntargetableLogic()
        {
            // EByID is indexed by the UID without a check, so a nonzero TargetUID is expected to
            // stay present in it.
            if (TargetUID != 0 && !ClientManager.EByID[TargetUID].IsTargetableBy(ClientManager.LocalShip))
            {
                SetTarget(0);
            }
        }

        /// <summary>
        /// Updates the gemini graphics.
        /// </summary>
        protected virtual void UpdateGeminiGraphics()
        {
            // Each of the owner's first four beacon targets maps to one piece (top, right, bottom,
            // left); a piece lights only if that slot holds this target.
            if (Owner.BeaconTargetUIDS.Count > 0 && Owner.BeaconTargetUIDS[0] == TargetUID)
            {
                GeminiTop.Current = 1f;
            }
            else
            {
                GeminiTop.Current = 0f;
            }
            if (Owner.BeaconTargetUIDS.Count > 1 && Owner.BeaconTargetUIDS[1] == TargetUID)
            {
                GeminiRight.Current = 1f;
            }
            else
            {
                GeminiRight.Current = 0f;
            }
            if (Owner.BeaconTargetUIDS.Count > 2 && Owner.BeaconTargetUIDS[2] == TargetUID)
            {
                GeminiBottom.Current = 1f;
            }
            else
            {
                GeminiBottom.Current = 0f;
            }
            if (Owner.BeaconTargetUIDS.Count > 3 && Owner.BeaconTargetUIDS[3] == TargetUID)
            {
                GeminiLeft.Current = 1f;
            }
            else
            {
                GeminiLeft.Current = 0f;
            }
        }

        /// <summary>
        /// Sets the target of the reticle.
        /// </summary>
        /// <param name="entityUID">The entity UID to be the target. Enter 0 for null target.</param>
        public void SetTarget(ushort entityUID)
        {
            // Any real change of target restarts the fade from zero, so the new target fades in.
            if (Attacher.Target == null || Attacher.Target.GetUID() != entityUID)
            {
                TransitionAlpha = 0f;
            }

            if (entityUID == 0)
            {
                // UID 0 means no target: the reticle clears, shows the null label and is fully
                // transparent.
                Attacher.Target = null;
                TargetUID = 0;
                
                SetLabel(UIManager.NullHullLabel);
                TargetTransAlpha = 0f;
                TransitionAlpha = 0f;
                SetAlphaMultiplier(AlphaMultiplier);
            }
            else
            {
                TargetTransAlpha = 1f;

                // The target entity must already be present in EByID under this UID.
                Entity newTarget = ClientManager.EByID[entityUID];

                // All six stat bars read their values from the entity through this UID.
                EnergyBar.EntityUID = entityUID;
                OverloadBar.EntityUID = entityUID;
                HeatBar.EntityUID = entityUID;
                OverHeatBar.EntityUID = entityUID;
                ShieldBar.EntityUID = entityUID;
                HullBar.EntityUID = entityUID;

                TargetUID = entityUID;
                Attacher.Target = newTarget;
                SetLabel(UIManager.GetPooledHullLabel(newTarget.Name));
                // Updating at once places the reticle and label on the new target without waiting
                // a frame.
                Update();
            }
        }
        /// <summary>
        /// Sets the label of the target reticle.
        /// </summary>
        /// <param name="label">The label to set.</param>
        protected virtual void SetLabel(UIShadowedLabel label)
        {
            // The old label leaves the manager before the new one joins, so only one label is
            // drawn at a time.
            Label.RemoveControlFromManager();
            Label = label;
            Label.AddControlToManager();
            Label.SetAlphaMultiplier(AlphaMultiplier);
        }

        /// <summary>
        /// Sets the owner of this reticle.
        /// </summary>
        public void SetOwner(Entity entity)
        {
            Owner = entity;
        }

        /// <summary>
        /// The canvas and label are managed as separate controls, so they are added and removed
        /// alongside the reticle.
        /// </summary>
        public override void AddControlToManager()
        {
            base.AddControlToManager();

            MainCanvas.AddControlToManager();
            Label.AddControlToManager();
        }
        public override void RemoveControlFromManager()
        {
            base.RemoveControlFromManager();

            MainCanvas.RemoveControlFromManager();
            Label.RemoveControlFromManager();

        }

        public override void Hide()
        {
            base.Hide();
            MainCanvas.Hide();
            Label.Hide();
        }

        public override void SetAlphaMultiplier(float multiplier)
        {
            // AlphaMultiplier keeps the caller's value; children get it scaled by the transition
            // and HUD alpha, e.g. 1 * 0.5 * 0.8 = 0.4.
            AlphaMultiplier = multiplier;
            multiplier *= TransitionAlpha;
            multiplier *= HudMainScreen.Alpha;

            MainCanvas.SetAlphaMultiplier(multiplier);
            Label.SetAlphaMultiplier(multiplier);
        }

        /// <summary>
        /// Called when a ship dies.
        /// </summary>
        /// <returns>True to delete this listener, False to keep the listener around.</returns>
        public bool OnDeath(Entity dead, Entity killer)
        {
            // Only the death of the current target clears the reticle.
            if (dead.UID == TargetUID)
            {
                SetTarget(0);
            }
            return false;
        }
        /// <summary>
        /// Returns a 0-255 alpha value that is used in the target canvas
        /// </summary>
        /// <returns></returns>
        public byte GetAlpha()
        {
            // With the "Target Reticle" option not "On", the alpha depends only on the transition
            // and is 0 when no target is set; with it on, the alpha multiplier also scales it.
            if (OptionsManager.Strings["Game"]["Target Reticle"] != "On")
            {
                if (TargetUID == 0)
                {
                    return 0;
                }
                return (byte)(255f * TransitionAlpha);
            }

            return (byte)((float)(AlphaMultiplier * TransitionAlpha * 255));
        }
    }
}
