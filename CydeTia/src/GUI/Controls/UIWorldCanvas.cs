/*
 * Keeps a canvas attached to something in the world: each frame it takes its display rectangle
 * from a UIWorldAttacher, optionally fades by the target's visibility, and draws only while
 * overlapping the screen.
 */
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI.Controls;

namespace CydeTia.GUI.Controls {
    public class UIWorldCanvas : UICanvas {
        #region Members
        #region Components
        public UIWorldAttacher Attacher;
        #endregion

        #region States
        public bool DoVisibilityLogic;
        #endregion
        #endregion

        #region Initialization
        /// <summary>
        /// New UIWorldCanvas.
        /// </summary>
        /// <param name="attacher">The representation of the transformation this control should be subject to.</param>
        public UIWorldCanvas(UIGameScreen owningScreen, UIWorldAttacher attacher, bool doVisibilityLogic = false) :base (owningScreen) {
            Attacher = attacher;
            DoVisibilityLogic = doVisibilityLogic;
        }

        #endregion

        #region Interface

        #region Update
        /// <summary>
        /// The attacher updates before its rectangle is read, and base.Update runs last with the
        /// new rectangle and draw flag.
        /// </summary>
        public override void Update() {
            Attacher.Update();
            UpdateDisplayRect(Attacher.DisplayRectangle);

            if (DoVisibilityLogic && Attacher.Target != null) {
                // AlphaMultiplier is read before the call and written back after it, so the
                // visibility-scaled value does not carry into the next frame.
                float alpha = AlphaMultiplier;
                SetAlphaMultiplier((alpha * Attacher.Target.Visibility()));
                AlphaMultiplier = alpha;
            }

            SetShouldDraw(DisplayRectangle.Intersects(UIManager.ScreenRect));
            base.Update();
        }
        #endregion
        #endregion

    }
}
