/*
 * A UIControl that wraps one inner UICanvas, Main, and passes most work on to it. Display rect,
 * alpha, registration with the manager, hiding, cursor hits and the child list all go to Main; the
 * display rect, alpha, manager registration and Hide calls also run the base UIControl version.
 */
namespace CydeTia.GUI
{
    using System.Collections.Generic;

    using GameStateManagement.Screens;
    using GameStateManagement.Screens.UIScreens;

    using GUI.Controls;

    using Microsoft.Xna.Framework;

    using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
    using CydeTia.Util;
    using CydeTia.GUI.Controls;

    /// <summary>
    /// Frame for UI that lets myself control everything inside!1
    /// </summary>
    public abstract class UIFrame : UIControl
    {
        /// <summary>
        /// Main UI Canvas.
        /// </summary>
        public UICanvas Main;

        public UIFrame()
        {
            Main = new UICanvas(null);
            // An empty array rather than null, so the frame has no rect vertices of its own and
            // its visible content comes from Main.
            UIRectData = new VertexUIRect[0];
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);
            // Main receives the same rect, so the canvas is laid out over exactly the frame's
            // area.
            Main.UpdateDisplayRect(rect);
        }

        public override void DrawSpecialCase()
        {
            var children = GetChildren();

            // The null check means a canvas that reports no children draws nothing here.
            if (children != null)
            {
                foreach (var child in children)
                {
                    child.DrawSpecialCase();
                }
            }
        }

        /// <summary>
        /// Only Main draws god-ray depth; the base version is not called.
        /// </summary>
        public override void DrawGodRayDepth()
        {
            Main.DrawGodRayDepth();
        }


        public override void AddControlToManager()
        {
            Main.AddControlToManager();
            base.AddControlToManager();
        }

        public override void RemoveControlFromManager()
        {
            Main.RemoveControlFromManager();
            base.RemoveControlFromManager();
        }

        public override void Hide()
        {
            Main.Hide();
            base.Hide();
        }

        /// <summary>
        /// Only Main is hit-tested, and its result is returned unchanged.
        /// </summary>
        public override int CheckCursorCollision(ref Vector2 cursorPosition)
        {
            return Main.CheckCursorCollision(ref cursorPosition);
        }

        public override IEnumerable<UIControl> GetChildren()
        {
            return Main.GetChildren();
        }

        public override void SetAlphaMultiplier(float multiplier)
        {
            Main.SetAlphaMultiplier(multiplier);
            base.SetAlphaMultiplier(multiplier);
        }
    }
}
