#region Using Statements

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay;
using CydeTia.Util;

#endregion

namespace CydeTia.GUI.Controls
    {
    /// <summary>
    /// Represents a UIControl which can act as a parent for other UIControls.
    /// Automatically aligns child controls.
    /// </summary>
    public class UICanvas : UIControl
        {
        /// <summary>
        /// The animation used for canvas border walls.
        /// </summary>
        public AnimationData2D BorderAnimation;
        /// <summary>
        /// The animation used for canvas border corners.
        /// </summary>
        public AnimationData2D CornerAnimation;
        /// <summary>
        /// How thick the border around the canvas should be.  Uniform across all edges.
        /// </summary>
        public float BorderWidth;
        /// <summary>
        /// BorderWidth * ClientManager.InverseAspectRatio.
        /// </summary>
        public float BorderWidthHorizontal;
        /// <summary>
        /// The color used to tint the slice borders.
        /// </summary>
        public Color SliceBorderTint;
        /// <summary>
        /// The color used to tint the slice borders when the cursor is over the canvas.
        /// </summary>
        public Color SliceBorderTintCursorOver;
        /// <summary>
        /// The color used for this canvas's background.
        /// </summary>
        public Color BackgroundColor;
        /// <summary>
        /// The bounds for all the child controls of this canvas.
        /// </summary>
        public RectangleF MainContentRect;
        /// <summary>
        /// List of bounds representing each slice of the canvas.  Slices indecies map one-to-one with Controls indicies.
        /// </summary>
        public List<RectangleF> Slices;
        /// <summary>
        /// List containing the border width of each canvas slice.  Slices indecies map one-to-one with Controls indicies.
        /// </summary>
        public List<float> SliceBorderWidths;
        /// <summary>
        /// List of child controls owned by this canvas.
        /// </summary>
        public List<UIControl> Controls;
        /// <summary>
        /// If true, prevents the display rectangle of this canvas from leaving the screen bounds, may change its shape in order to do so.
        /// </summary>
        public bool InsureWithinScreenBounds;
        /// <summary>
        /// 0 if the cursor is not over the canvas, 1 if the cursor is over the canvas.
        /// </summary>
        public int CollidedPreviousFrame;
        /// <summary>
        /// Determines if this canvas has an graphical representation.
        /// </summary>
        public bool IsGraphic;

        /// <summary>
        /// Creates a new invisible uicanvas that contains no slices.
        /// </summary>
        /// <param name="owningScreen">The screen that owns this uicanvas, can be null.</param>
        public UICanvas(UIGameScreen owningScreen = null)
            {
            // OwningScreen is set first; it also decides how cursor events are passed on to
            // children.
            OwningScreen = owningScreen;
            Slices = new List<RectangleF>();
            SliceBorderWidths = new List<float>();
            Controls = new List<UIControl>();

            // Passing null leaves slot 8 without a background texture.
            SetUIRectConstants(null);

            IsGraphic = false;
            }

        /// <summary>
        /// Creates a new fully customizable UICanvas.
        /// </summary>
        /// <param name="blendType">The blend type of the UI quads to be rendered.</param>
        /// <param name="borderAnimation">The name of the animation for the border walls of the canvas.</param>
        /// <param name="cornerAnimation">The name of the animation for the border corners of the canvas.</param>
        /// <param name="borderWidth">The width of the border in relative screen space, this width is uniform across the top, bottom, left, and right.</param>
        /// <param name="borderTint">The tint for the border.</param>
        /// <param name="borderTintCursorOver">The tint for the border when the cursor is over the canvas.</param>
        /// <param name="sliceBorderTint">The color used to tint the slice borders.</param>
        /// <param name="sliceBorderTintCursorOver">The color used to tint the slice borders when the cursor is over the canvas.</param>
        /// <param name="backgroundAnimation">The name of the animation used for the background of the canvas.</param>
        /// <param name="backgroundColor">The tint for the canvas's background.</param>
        /// <param name="owningScreen">The screen that owns this canvas, can be null.</param>
        public UICanvas(BlendType blendType, String borderAnimation, String cornerAnimation, float borderWidth, Color borderTint,
            Color borderTintCursorOver, Color sliceBorderTint, Color sliceBorderTintCursorOver, String backgroundAnimation,
            Color backgroundColor, UIGameScreen owningScreen = null)
            : base()
            {
            // Every field read by SetUIRectConstants (Tint, BorderWidth, BorderWidthHorizontal,
            // BackgroundColor and the animations) is assigned before that call at the end.
            Blend = blendType;

            // Indexing the animation table by name means an unknown name fails here, during
            // construction.
            BorderAnimation = SpriteSheetManager.UISheet.Animations[borderAnimation];
            CornerAnimation = SpriteSheetManager.UISheet.Animations[cornerAnimation];

            BorderWidth = borderWidth;
            // Horizontal border thickness is scaled by the inverse aspect ratio so a width in
            // relative screen units appears uniform on screen.
            BorderWidthHorizontal = borderWidth * ClientManager.InverseAspectRatio;

            OwningScreen = owningScreen;

            Tint = borderTint;
            TintCursorOver = borderTintCursorOver;

            SliceBorderTint = sliceBorderTint;
            SliceBorderTintCursorOver = sliceBorderTintCursorOver;

            BackgroundColor = backgroundColor;

            Slices = new List<RectangleF>();
            SliceBorderWidths = new List<float>();
            Controls = new List<UIControl>();

            // The background animation is looked up by name and passed in, but it is not kept as a
            // field.
            SetUIRectConstants(SpriteSheetManager.UISheet.Animations[backgroundAnimation]);

            IsGraphic = true;
            }

        /// <summary>
        /// Creates a new fully customizable UICanvas.
        /// </summary>
        /// <param name="blendType">The blend type of the UI quads to be rendered.</param>
        /// <param name="theme">The UITheme to derive graphical attributes from.</param>
        /// <param name="owningScreen">The screen that owns this canvas, can be null.</param>
        public UICanvas(BlendType blendType, UITheme theme, UIGameScreen owningScreen = null)
            : this(blendType, theme.Border, theme.BorderCorner, theme.BorderWidth, theme.BorderTint, theme.BorderHighlight,
            theme.CenterBorderTint, theme.CenterBorderHighlight, theme.Background, theme.BackgroundTint, owningScreen)
            {
            }

        /// <summary>
        /// Sets up base rect info for each vertex rect that composes this canvas.
        /// </summary>
        /// <param name="backgroundAnimation">The animation used for the canvas background, if null it won't be drawn.</param>
        private void SetUIRectConstants(AnimationData2D backgroundAnimation)
            {
            // Slots 0-3 are the outer walls, 4-7 the outer corners and 8 the background. Each
            // child slice appends 8 more slots, so slice i starts at 9 + 8 * i.
            IsContainer = true;
            UIRectData = new VertexUIRect[9];

            // With no border animation, all nine slots keep their default zeroed values, so
            // nothing is drawn for them. The parameterless constructor relies on this to stay
            // invisible.
            if (BorderAnimation != null)
                {
                // Sets up base wall rect constants.
                for (int i = 0; i < 4; i++)
                    {
                    // Wall quads copy Tint and BorderWidth here, so the constructor must set those
                    // fields before calling this method.
                    UIRectData[i].TexCoordLoc = BorderAnimation.Locations[0];
                    UIRectData[i].TexCoordSize = BorderAnimation.Size;
                    UIRectData[i].ULength = 1.0f;
                    UIRectData[i].UOffset = 0.0f;
                    UIRectData[i].Tint = Tint;
                    }

                // The direction picks which way a wall is laid out. The order bottom, left, right,
                // top matches the positions assigned in UpdateDisplayRect.
                UIRectData[0].Direciton = new Vector2(1.0f, 0.0f);
                UIRectData[0].Height = BorderWidth;

                UIRectData[1].Direciton = new Vector2(0.0f, 1.0f);
                // Side walls use the aspect-corrected width so the border looks equally thick on
                // every edge.
                UIRectData[1].Height = BorderWidthHorizontal;

                UIRectData[2].Direciton = new Vector2(0.0f, -1.0f);
                UIRectData[2].Height = BorderWidthHorizontal;

                UIRectData[3].Direciton = new Vector2(-1.0f, 0.0f);
                UIRectData[3].Height = BorderWidth;

                // Sets up base corner rect constants.
                for (int i = 4; i < 8; i++)
                    {
                    UIRectData[i].TexCoordLoc = CornerAnimation.Locations[0];
                    UIRectData[i].TexCoordSize = CornerAnimation.Size;
                    UIRectData[i].ULength = 1.0f;
                    UIRectData[i].UOffset = 0.0f;
                    UIRectData[i].Tint = Tint;
                    }

                // Corners set both Length and Height, because UpdateDisplayRect overwrites walls'
                // Length every layout but corners keep these sizes until the next layout.
                UIRectData[4].Direciton = new Vector2(1.0f, 0.0f);
                UIRectData[4].Height = BorderWidth;
                UIRectData[4].Length = BorderWidthHorizontal;

                UIRectData[5].Direciton = new Vector2(0.0f, -1.0f);
                UIRectData[5].Height = BorderWidthHorizontal;
                UIRectData[5].Length = BorderWidth;

                UIRectData[6].Direciton = new Vector2(0.0f, 1.0f);
                UIRectData[6].Height = BorderWidthHorizontal;
                UIRectData[6].Length = BorderWidth;

                UIRectData[7].Direciton = new Vector2(-1.0f, 0.0f);
                UIRectData[7].Height = BorderWidth;
                UIRectData[7].Length = BorderWidthHorizontal;

                // Sets up base background rect constants.
                if (backgroundAnimation != null)
                    {
                    UIRectData[8].TexCoordLoc = backgroundAnimation.Locations[0];
                    UIRectData[8].TexCoordSize = backgroundAnimation.Size;
                    UIRectData[8].Direciton = new Vector2(1.0f, 0.0f);
                    UIRectData[8].Tint = BackgroundColor;
                    UIRectData[8].ULength = 1.0f;
                    UIRectData[8].UOffset = 0.0f;
                    }
                else
                    {
                    // Clearing only the alpha hides the background quad without a texture
                    // assignment.
                    UIRectData[8].Tint.A = 0;
                    }
                }
            }

        /// <summary>
        /// Updates the display rectangle of the control, recalculates the positions and sizes of the canvas border and its child controls.
        /// </summary>
        /// <param name="rect">The new bounds of the control, in relative screen space.</param>
        public override void UpdateDisplayRect(RectangleF rect)
            {
            base.UpdateDisplayRect(rect);

            float borderWidth = BorderWidth;
            float holrWidth = BorderWidthHorizontal;
            
            // Negative sizes are floored to zero so every later subtraction starts from a
            // non-negative width and height.
            DisplayRectangle.Size.X = MathHelper.Max(0.0f, DisplayRectangle.Size.X);
            DisplayRectangle.Size.Y = MathHelper.Max(0.0f, DisplayRectangle.Size.Y);

            float differential;
            
            // These calculations insure that the canvas canvas will be completely encased within the screen bounds.
            if (InsureWithinScreenBounds)
                {
                // These calculations insure that the position of the canvas is always within the screen bounds.
                DisplayRectangle.Position.X = MathHelper.Clamp(DisplayRectangle.Position.X, -1.0f, 1.0f);
                // Coordinates run from -1 to 1 with Y pointing up, so Position is the top-left
                // corner and Position.Y - Size.Y is the bottom edge.
                DisplayRectangle.Position.Y = MathHelper.Clamp(DisplayRectangle.Position.Y, -1.0f, 1.0f);

                // This ensures that the canvas doesn't stretch beyond the right edge of the screen.
                differential = (DisplayRectangle.Position.X + DisplayRectangle.Size.X) - 1.0f;
                if (differential > 0)
                    {
                    DisplayRectangle.Size.X -= differential;
                    }

                // This ensure that the canvas doesn't stretch past the bottom of the screen.
                differential = (-1.0f - (DisplayRectangle.Position.Y - DisplayRectangle.Size.Y));
                if (differential > 0)
                    {
                    DisplayRectangle.Size.Y -= differential;
                    }
                }
            
            // Acts like a clamp, restricts the wall border from being wider than the middle of the screen.
            if (DisplayRectangle.Size.X < 2.0f * BorderWidthHorizontal)
                {
                holrWidth = 0.5f * DisplayRectangle.Size.X;
                }

            // Acts like a clamp, restricts the wall border from being taller than the middle of the screen.
            if (DisplayRectangle.Size.Y < 2.0f * BorderWidth)
                {
                borderWidth = 0.5f * DisplayRectangle.Size.Y;
                }

            // Calculates the area inside the canvas border.
            MainContentRect.Position.X = DisplayRectangle.Position.X + holrWidth;
            MainContentRect.Position.Y = DisplayRectangle.Position.Y - borderWidth;
            MainContentRect.Size.X = DisplayRectangle.Size.X - 2.0f * holrWidth;
            MainContentRect.Size.Y = DisplayRectangle.Size.Y - 2.0f * borderWidth;

            // Calculates the position and dimensions of the canvas border, drawing from the bottom to the top, counter-clockwise.
            if (IsGraphic)
                {
                // The walls run bottom, left, right, top. Each wall's Position is one end of its
                // strip, and Direction says which way Length extends from there.
                UIRectData[0].Length = MainContentRect.Size.X;
                UIRectData[0].Height = borderWidth;
                UIRectData[0].Position.X = MainContentRect.Position.X;
                UIRectData[0].Position.Y = MainContentRect.Position.Y + borderWidth;
                // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

                UIRectData[0].ULength = (UIManager.InverseTextureRatio * (UIRectData[0].Length * UIRectData[0].TexCoordSize.Y)) /
                    (UIRectData[0].Height * ClientManager.InverseAspectRatio * UIRectData[0].TexCoordSize.X);

                UIRectData[1].Length = MainContentRect.Size.Y;
                UIRectData[1].Height = holrWidth;
                UIRectData[1].Position.X = MainContentRect.Position.X - holrWidth;
                UIRectData[1].Position.Y = MainContentRect.Position.Y - MainContentRect.Size.Y;
                // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

                UIRectData[1].ULength = (UIManager.InverseTextureRatio * (UIRectData[1].Length * UIRectData[1].TexCoordSize.Y)) /
                    (UIRectData[1].Height * ClientManager.AspectRatio * UIRectData[1].TexCoordSize.X);

                UIRectData[2].Length = MainContentRect.Size.Y;
                UIRectData[2].Height = holrWidth;
                UIRectData[2].Position.X = MainContentRect.Position.X + MainContentRect.Size.X + holrWidth;
                UIRectData[2].Position.Y = MainContentRect.Position.Y;
                // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

                UIRectData[2].ULength = (UIManager.InverseTextureRatio * (UIRectData[2].Length * UIRectData[2].TexCoordSize.Y)) /
                    (UIRectData[2].Height * ClientManager.AspectRatio * UIRectData[2].TexCoordSize.X);

                UIRectData[3].Length = MainContentRect.Size.X;
                UIRectData[3].Height = borderWidth;
                UIRectData[3].Position.X = MainContentRect.Position.X + MainContentRect.Size.X;
                UIRectData[3].Position.Y = MainContentRect.Position.Y - MainContentRect.Size.Y - borderWidth;
                // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

                UIRectData[3].ULength = (UIManager.InverseTextureRatio * (UIRectData[3].Length * UIRectData[3].TexCoordSize.Y)) /
                    (UIRectData[3].Height * ClientManager.InverseAspectRatio * UIRectData[3].TexCoordSize.X);

                // Bottom left corner.
                UIRectData[4].Position = DisplayRectangle.Position;
                UIRectData[4].Height = borderWidth;
                UIRectData[4].Length = holrWidth;

                // Top right corner.
                UIRectData[5].Position.X = DisplayRectangle.Position.X + DisplayRectangle.Size.X;
                UIRectData[5].Position.Y = DisplayRectangle.Position.Y;
                UIRectData[5].Height = holrWidth;
                UIRectData[5].Length = borderWidth;

                // Bottom right corner.
                UIRectData[6].Position.X = DisplayRectangle.Position.X;
                UIRectData[6].Position.Y = DisplayRectangle.Position.Y - DisplayRectangle.Size.Y;
                UIRectData[6].Height = holrWidth;
                UIRectData[6].Length = borderWidth;

                // Top left corner.
                UIRectData[7].Position.X = DisplayRectangle.Position.X + DisplayRectangle.Size.X;
                UIRectData[7].Position.Y = DisplayRectangle.Position.Y - DisplayRectangle.Size.Y;
                UIRectData[7].Height = borderWidth;
                UIRectData[7].Length = holrWidth;

                // Canvas background area.
                if (BackgroundColor.A != 0)
                    {
                    UIRectData[8].Position = MainContentRect.Position;
                    UIRectData[8].Length = MainContentRect.Size.X;
                    UIRectData[8].Height = MainContentRect.Size.Y;
                    }
                else
                    {
                    // A zero length gives the quad no area.
                    UIRectData[8].Length = 0.0f; // Prevents quad from drawing.
                    }
                }
            
            RectangleF rectangle;
            rectangle = new RectangleF();

            // All sub-rect info is stored relative to the overall size of the content rectangle.
            // This calculation taken into account our content rect members, and updates the display rect for all child controls.
            int controlsIndex = 9;
            // Slices are fractions of MainContentRect. Example: a slice at (0.5, 0) with size
            // (0.5, 1) covers the right half of the content area.
            for (int i = 0; i < Slices.Count; i++)
                {
                rectangle.Position.X = MainContentRect.Position.X + (MainContentRect.Size.X * Slices[i].Position.X);
                rectangle.Position.Y = MainContentRect.Position.Y - (MainContentRect.Size.Y * Slices[i].Position.Y);
                rectangle.Size.X = MainContentRect.Size.X * Slices[i].Size.X;
                rectangle.Size.Y = MainContentRect.Size.Y * Slices[i].Size.Y;

                // With a zero border width the child gets the whole slice and this slice's 8
                // border slots are not repositioned, although they were still allocated when the
                // child was added.
                if (SliceBorderWidths[i] == 0.0f)
                    {
                    Controls[i].UpdateDisplayRect(rectangle);
                    controlsIndex += 8;
                    continue;
                    }

                // Calculates the position and dimensions of the canvas border, drawing from the bottom to the top, counter-clockwise.
                borderWidth = SliceBorderWidths[i];
                holrWidth = SliceBorderWidths[i] * ClientManager.InverseAspectRatio;

                // Clamps to not be thicker than half its content rect width.
                if (rectangle.Size.X < 2.0f * holrWidth)
                    holrWidth = 0.5f * rectangle.Size.X;

                // Clamps to not be thicker than half its content rect height.
                if (rectangle.Size.Y < 2.0f * borderWidth)
                    borderWidth = 0.5f * rectangle.Size.Y;

                // Calculates the position of the slice inside the canvas content area, inset by its border width,
                // whether or not the border is drawn.
                rectangle.Position.X += holrWidth;
                rectangle.Position.Y -= borderWidth;
                rectangle.Size.X -= 2.0f * holrWidth;
                rectangle.Size.Y -= 2.0f * borderWidth;

                Controls[i].UpdateDisplayRect(rectangle);

                if (IsGraphic)
                    {
                    // The child may adjust its rectangle in UpdateDisplayRect, so the slice border
                    // is fitted to the rectangle the child actually kept.
                    rectangle = Controls[i].DisplayRectangle;

                    // When assigning Length to a wall rect, subtract height to account for height being added to length inside the shader.
                    UIRectData[controlsIndex].Position.X = rectangle.Position.X;
                    UIRectData[controlsIndex].Position.Y = rectangle.Position.Y + UIRectData[controlsIndex].Height;
                    UIRectData[controlsIndex].Length = rectangle.Size.X;
                    UIRectData[controlsIndex].Height = borderWidth;
                    // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

                    UIRectData[controlsIndex].ULength = (UIManager.InverseTextureRatio * (UIRectData[controlsIndex].Length * UIRectData[controlsIndex].TexCoordSize.Y)) /
                        (UIRectData[controlsIndex].Height * ClientManager.InverseAspectRatio * UIRectData[controlsIndex].TexCoordSize.X);
                    // The eight slots per slice are written in the same order as
                    // AddSliceBorderUIRectData created them: four walls, then four corners.
                    controlsIndex++;

                    UIRectData[controlsIndex].Position.X = rectangle.Position.X - UIRectData[controlsIndex].Height;
                    UIRectData[controlsIndex].Position.Y = rectangle.Position.Y - rectangle.Size.Y;
                    UIRectData[controlsIndex].Length = rectangle.Size.Y;
                    UIRectData[controlsIndex].Height = holrWidth;
                    // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

                    UIRectData[controlsIndex].ULength = (UIManager.InverseTextureRatio * (UIRectData[controlsIndex].Length * UIRectData[controlsIndex].TexCoordSize.Y)) /
                        (UIRectData[controlsIndex].Height * ClientManager.AspectRatio * UIRectData[controlsIndex].TexCoordSize.X);
                    controlsIndex++;

                    UIRectData[controlsIndex].Position.X = rectangle.Position.X + rectangle.Size.X + UIRectData[controlsIndex].Height;
                    UIRectData[controlsIndex].Position.Y = rectangle.Position.Y;
                    UIRectData[controlsIndex].Length = rectangle.Size.Y;
                    UIRectData[controlsIndex].Height = holrWidth;
                    // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

                    UIRectData[controlsIndex].ULength = (UIManager.InverseTextureRatio * (UIRectData[controlsIndex].Length * UIRectData[controlsIndex].TexCoordSize.Y)) /
                        (UIRectData[controlsIndex].Height * ClientManager.AspectRatio * UIRectData[controlsIndex].TexCoordSize.X);
                    controlsIndex++;

                    UIRectData[controlsIndex].Position.X = rectangle.Position.X + rectangle.Size.X;
                    UIRectData[controlsIndex].Position.Y = rectangle.Position.Y - rectangle.Size.Y - UIRectData[controlsIndex].Height;
                    UIRectData[controlsIndex].Length = rectangle.Size.X;
                    UIRectData[controlsIndex].Height = borderWidth;
                    // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

                    UIRectData[controlsIndex].ULength = (UIManager.InverseTextureRatio * (UIRectData[controlsIndex].Length * UIRectData[controlsIndex].TexCoordSize.Y)) /
                        (UIRectData[controlsIndex].Height * ClientManager.InverseAspectRatio * UIRectData[controlsIndex].TexCoordSize.X);
                    controlsIndex++;

                    // Bottom left slice corner.
                    UIRectData[controlsIndex].Position.X = rectangle.Position.X - UIRectData[controlsIndex].Length;
                    UIRectData[controlsIndex].Position.Y = rectangle.Position.Y + UIRectData[controlsIndex].Height;
                    UIRectData[controlsIndex].Length = holrWidth;
                    UIRectData[controlsIndex].Height = borderWidth;
                    controlsIndex++;

                    // Top right slice corner.
                    UIRectData[controlsIndex].Position.X = rectangle.Position.X + rectangle.Size.X + UIRectData[controlsIndex].Height;
                    UIRectData[controlsIndex].Position.Y = rectangle.Position.Y + UIRectData[controlsIndex].Length;
                    UIRectData[controlsIndex].Length = borderWidth;
                    UIRectData[controlsIndex].Height = holrWidth;
                    controlsIndex++;

                    // Bottom right slice corner.
                    UIRectData[controlsIndex].Position.X = rectangle.Position.X - UIRectData[controlsIndex].Height;
                    UIRectData[controlsIndex].Position.Y = rectangle.Position.Y - rectangle.Size.Y - UIRectData[controlsIndex].Length;
                    UIRectData[controlsIndex].Length = borderWidth;
                    UIRectData[controlsIndex].Height = holrWidth;
                    controlsIndex++;

                    // Top left slice corner.
                    UIRectData[controlsIndex].Position.X = rectangle.Position.X + rectangle.Size.X + UIRectData[controlsIndex].Length;
                    UIRectData[controlsIndex].Position.Y = rectangle.Position.Y - rectangle.Size.Y - UIRectData[controlsIndex].Height;
                    UIRectData[controlsIndex].Length = holrWidth;
                    UIRectData[controlsIndex].Height = borderWidth;
                    controlsIndex++;
                    }
                else
                    {
                    controlsIndex += 8;
                    }
                }
            }

        /// <summary>
        /// Determines if the cursor is inside hte canvas, notifies all child controls.
        /// </summary>
        /// <param name="cursorPosition">The relative screen position of the cursor.</param>
        /// <returns>0 if the cursor is not colliding with this control, 1 if it is.</returns>
        public override int CheckCursorCollision(ref Vector2 cursorPosition)
            {
            // The base class returns 1 when the cursor is inside this control and 0 otherwise.
            int cursorState = base.CheckCursorCollision(ref cursorPosition);

            // Test child control collisions if the cursor is over the canvas.
            if (cursorState == 1)
                {
                // Children are only tested while the cursor is over the canvas, so a child outside
                // the canvas never registers a hit.
                for (int i = 0; i < Controls.Count; i++)
                    {
                    Controls[i].CheckCursorCollision(ref cursorPosition);
                    }
                }

            // This value is kept for OnCursorOut, which uses it to tell whether the cursor has
            // just left the canvas.
            CollidedPreviousFrame = cursorState;

            return cursorState;
            }
        
        /// <summary>
        /// Notifies child controls of cursor over event.
        /// </summary>
        /// <param name="isTriggeringControl">If true, indicates that the cursor is hovering over this control
        /// but is not hovering over any children of this control.</param>
        public override void OnCursorOver(bool isTriggeringControl)
            {
            base.OnCursorOver(isTriggeringControl);

            // Only notify the children of cursor over if this control isn't a canvas or the primary over control.
            if ((OwningScreen != null || !isTriggeringControl))
                {
                for (int i = 0; i < Controls.Count; i++)
                    {
                    Controls[i].OnCursorOver(false);
                    }
                }
            }

        /// <summary>
        /// Notifies child controls of cursor out event.
        /// </summary>
        /// <param name="isTriggeringControl">If true, indicates that the cursor is hovering over this control
        /// but is not hovering over any children of this control.</param>
        public override void OnCursorOut(bool isTriggeringControl)
            {
            base.OnCursorOut(isTriggeringControl);

            // If our parent doesn't exist and this is triggering this event, we must be a canvas.
            if (OwningScreen != null || !isTriggeringControl)
                {
                for (int i = 0; i < Controls.Count; i++)
                    {
                    Controls[i].OnCursorOut(false);
                    }
                }
            // Else the cursor moved outside this canvas, so all descendants have received their cursor out events already.
            // If we are a child of a canvas and not a canvas ourselves, this code is used to inform our siblings and us of cursor out events.
            else if (CollidedPreviousFrame == 1)
                {
                for (int i = 0; i < Controls.Count; i++)
                    {
                    // Only children that registered the cursor on the previous frame get a
                    // cursor-out, so each one receives at most one per exit.
                    if (Controls[i].CursorWasOverPreviousFrame == 1)
                        {
                        Controls[i].OnCursorOut(true);
                        }
                    }
                }
            }

        /// <summary>
        /// Sets color tint to TintCursorOver, only applying this tint to canvas border and child control borders.
        /// </summary>
        public override void SetCursorOverTint()
            {
            // Slot 8 is skipped so the background keeps its own color while the cursor is over the
            // canvas.
            for (int i = 0; i < 8; i++)
                {
                UIRectData[i].Tint = TintCursorOver;
                }

            // This loop covers every slice border slot, including those of slices with a zero
            // border width.
            for (int i = 9; i < UIRectData.Length; i++)
                {
                UIRectData[i].Tint = SliceBorderTintCursorOver;
                }
            }

        /// <summary>
        /// Sets color tint to Tint, only applying this tint to canvas border and child control borders.
        /// </summary>
        public override void SetCursorOutTint()
            {
            // This is the reverse of SetCursorOverTint and also leaves the background in slot 8
            // unchanged.
            for (int i = 0; i < 8; i++)
                {
                UIRectData[i].Tint = Tint;
                }

            for (int i = 9; i < UIRectData.Length; i++)
                {
                UIRectData[i].Tint = SliceBorderTint;
                }
            }

        /// <summary>
        /// Sets the alpha multiplier for the canvas and all its descendants.
        /// </summary>
        /// <param name="multiplier">The new alpha multiplier of the control, must be in range [0.0, 1.0].</param>
        public override void SetAlphaMultiplier(float multiplier)
            {
            // The same multiplier is passed down unchanged, so nested children do not multiply
            // their parent's value into their own.
            base.SetAlphaMultiplier(multiplier);

            for (int i = 0; i < Controls.Count; i++)
                {
                Controls[i].SetAlphaMultiplier(multiplier);
                }
            }

        /// <summary>
        /// Adds the canvas and all its controls to the manager.
        /// </summary>
        public override void AddControlToManager()
            {
            // The canvas is registered before its children.
            base.AddControlToManager();

            for (int i = 0; i < Controls.Count; i++)
                {
                Controls[i].AddControlToManager();
                }
            }

        /// <summary>
        /// Removes the canvas and all its controls from the manager.
        /// </summary>
        public override void RemoveControlFromManager()
            {
            base.RemoveControlFromManager();

            // Children are removed in reverse order of registration.
            for (int i = Controls.Count - 1; i >= 0; i--)
                {
                Controls[i].RemoveControlFromManager();
                }
            }

        /// <summary>
        /// Hides a control, this state will persist across add/remove with the manager.
        /// </summary>
        public override void Hide()
            {
            base.Hide();
            
            for (int i = Controls.Count - 1; i >= 0; i--)
                {
                Controls[i].Hide();
                }
            }

        /// <summary>
        /// Removes a specific control from this canvas, does not remove it from the owning screen.
        /// </summary>
        /// <param name="control">The child control to remove</param>
        public override void RemoveChild(UIControl control)
            {
            // Linear search O(n), n typically isn't greater than 3 for any given canvas, usually n=1.
            for (int i = 0; i < Controls.Count; i++)
                {
                // The cast to object forces a reference comparison, so an overridden == operator
                // on the control type is not used.
                if ((object)Controls[i] == (object)control)
                    {
                    // Example: removing child 1 drops slots 17-24 and shifts everything after them
                    // down by 8, which keeps slice i at 9 + 8 * i.
                    int begin = i * 8 + 9;
                    int end = begin + 8;

                    // The child is not removed from the manager here.
                    VertexUIRect[] vertexArray = new VertexUIRect[UIRectData.Length - 8];

                    for (int j = 0; j < begin; j++)
                        {
                        vertexArray[j] = UIRectData[j];
                        }

                    for (int j = end; j < UIRectData.Length; j++)
                        {
                        vertexArray[j - 8] = UIRectData[j];
                        }

                    UIRectData = vertexArray;
                    
                    // The three lists are removed at the same index so that they stay parallel
                    // with each other and with the vertex slots.
                    Controls.RemoveAt(i);
                    Slices.RemoveAt(i);
                    SliceBorderWidths.RemoveAt(i);
                    return;
                    }
                }
            }

        /// <summary>
        /// Removes all child controls of this canvas from the manager.
        /// </summary>
        public override void RemoveAllChildren()
            {
            // This only removes the children from the manager. Controls, Slices and the border
            // slots are left unchanged.
            for (int i = Controls.Count - 1; i >= 0; i--)
                {
                Controls[i].RemoveControlFromManager();
                }
            }

        /// <summary>
        /// Gets all child controls.
        /// </summary>
        /// <returns>A list containing all child controls.</returns>
        public override IEnumerable<UIControl> GetChildren()
            {
            return Controls;
            } 

        /// <summary>
        /// Sets the depth the canvas and its children are drawn at in the u layer.
        /// </summary>
        public override void DrawGodRayDepth()
            {
            base.DrawGodRayDepth();

            for (int i = 0; i < Controls.Count; i++)
                {
                Controls[i].DrawGodRayDepth();
                }
            }

        /// <summary>
        /// Determines if the sprite should render this frame.
        /// </summary>
        /// <returns>If true the quad will be rendered, otherwise it will be ignored.</returns>
        public override bool ShouldDraw()
            {
            // A canvas made with the parameterless constructor is never drawn, but its children
            // can still draw themselves.
            return (IsGraphic && base.ShouldDraw());
            }

        /// <summary>
        /// Sets whether the canvas and its children should be drawn.
        /// </summary>
        /// <param name="shouldDraw">If true the canvas and its children are drawn.</param>
        public override void SetShouldDraw(bool shouldDraw)
            {
            base.SetShouldDraw(shouldDraw);

            for (int i = 0; i < Controls.Count; i++)
                {
                Controls[i].SetShouldDraw(shouldDraw);
                }
            }

        /// <summary>
        /// Inserts a control after a child control in the slices list of a canvas.
        /// </summary>
        /// <param name="relativeX">The relative x position of the child control.</param>
        /// <param name="relativeY">The relative y position of the child control.</param>
        /// <param name="relativeSizeX">The relative x dimension of the child control.</param>
        /// <param name="relativeSizeY">The relative y dimension of the child control.</param>
        /// <param name="control">The child control to insert.</param>
        /// <returns>The canvas with the added child.</returns>
        public UICanvas AddUIControl(float relativeX, float relativeY, float relativeSizeX, float relativeSizeY, UIControl control)
            {
            // The 8 slots are appended before the lists grow, so after the Add calls the new
            // slice's slots begin at 9 + 8 * (Count - 1). FitLastSlice and RemoveChild both depend
            // on this.
            AddSliceBorderUIRectData(BorderAnimation, CornerAnimation, 0.0f, SliceBorderTint);

            RectangleF rect = new RectangleF(relativeX, relativeY, relativeSizeX, relativeSizeY);

            Slices.Add(rect);
            // A zero width here means the child fills its slice with no border; see the check in
            // UpdateDisplayRect.
            SliceBorderWidths.Add(0.0f);

            // Children of a canvas owned by a screen get a null OwningScreen. The cursor handlers
            // use this to tell a screen's top canvas apart from nested ones.
            if (OwningScreen != null)
                {
                control.OwningScreen = null;
                }

            Controls.Add(control);
            control.Parent = this;
            // The new child takes on the canvas's current alpha straight away.
            control.SetAlphaMultiplier(AlphaMultiplier);

            // An inactive canvas only records the slice here, and the child is laid out on the
            // next UpdateDisplayRect. An active canvas registers the child and lays out just the
            // new slice.
            if (IsActive)
                {
                control.AddControlToManager();
                FitLastSlice();
                }

            return this;
            }

        /// <summary>
        /// Inserts a control after a child control in the slices list of a canvas.
        /// </summary>
        /// <param name="relativeX">The relative x position of the child control.</param>
        /// <param name="relativeY">The relative y position of the child control.</param>
        /// <param name="relativeSizeX">The relative x dimension of the child control.</param>
        /// <param name="relativeSizeY">The relative y dimension of the child control.</param>
        /// <param name="control">The child control to insert.</param>
        /// <param name="borderWidth">The width of the border around this slice, all sides are uniform.</param>
        /// <returns>The canvas with the added child.</returns>
        public UICanvas AddUIControl(float relativeX, float relativeY, float relativeSizeX, float relativeSizeY, UIControl control, float borderWidth)
            {
            // Same order as the other overload: the slots are appended before the lists grow.
            AddSliceBorderUIRectData(BorderAnimation, CornerAnimation, borderWidth, SliceBorderTint);

            RectangleF rect = new RectangleF(relativeX, relativeY, relativeSizeX, relativeSizeY);

            Slices.Add(rect);
            SliceBorderWidths.Add(borderWidth);

            if (OwningScreen != null)
                {
                control.OwningScreen = null;
                }

            Controls.Add(control);
            control.Parent = this;
            control.SetAlphaMultiplier(AlphaMultiplier);

            if (IsActive)
                {
                control.AddControlToManager();
                FitLastSlice();
                }

            return this;
            }

        /// <summary>
        /// Updates the size of the last slice so that it doesn't stretch beyond the bounds of the screen.
        /// </summary>
        private void FitLastSlice()
            {
            int index = Slices.Count - 1;
            RectangleF rect = Slices[index];

            // Insures slices are kept within canvas content rect boundaries.
            float differential = (rect.Position.X + rect.Size.X);
            if (differential > 1.0f)
                {
                rect.Position.X += (1.0f - differential);
                }

            // Insures slices are kept within canvas content rect boundaries.
            differential = (rect.Position.Y + rect.Size.Y);
            // Slice Y offsets count down from the top of the content rect in 0-1 fractions, so
            // this check keeps the slice from running below its bottom.
            if (differential > 1.0f)
                {
                rect.Position.Y += (1.0f - differential);
                }

            // RectangleF is a struct, so the adjusted copy has to be written back into the list.
            Slices[index] = rect;

            // Only the newly added slice is updated here, rather than every slice of the canvas.
   
            float borderWidth = BorderWidth;
            float holrWidth = BorderWidthHorizontal;

            // Acts like a clamp, restricts the wall border from being wider than the middle of the screen.
            if (DisplayRectangle.Size.X < 2.0f * BorderWidthHorizontal)
                {
                holrWidth = 0.5f * DisplayRectangle.Size.X;
                }

            // Acts like a clamp, restricts the wall border from being taller than the middle of the screen.
            if (DisplayRectangle.Size.Y < 2.0f * BorderWidth)
                {
                borderWidth = 0.5f * DisplayRectangle.Size.Y;
                }

            RectangleF slice;
            slice = new RectangleF();

            // 9 for canvas wallborder uirects + 8 * (slice index in list)
            int controlsIndex = 9 + (Slices.Count - 1) * 8;

            slice.Position.X = MainContentRect.Position.X + (MainContentRect.Size.X * Slices[index].Position.X);
            slice.Position.Y = MainContentRect.Position.Y - (MainContentRect.Size.Y * Slices[index].Position.Y);
            slice.Size.X = MainContentRect.Size.X * Slices[index].Size.X;
            slice.Size.Y = MainContentRect.Size.Y * Slices[index].Size.Y;

            // This matches the zero-width branch in UpdateDisplayRect, so the result equals a full
            // relayout for this slice.
            if (SliceBorderWidths[index] == 0.0f)
                {
                Controls[index].UpdateDisplayRect(slice);
                return;
                }

            // Calculates the position and dimensions of the canvas border, drawing from the bottom to the top, counter-clockwise.
            borderWidth = SliceBorderWidths[index];
            // Unlike UpdateDisplayRect, there is no IsGraphic check here. A canvas built without
            // graphics still writes its slice slots, and those stay undrawn because ShouldDraw is
            // false.
            holrWidth = SliceBorderWidths[index] * ClientManager.InverseAspectRatio;

            // Clamps to not be thicker than half its content rect width.
            if (slice.Size.X < 2.0f * holrWidth)
                holrWidth = 0.5f * slice.Size.X;

            // Clamps to not be thicker than half its content rect height.
            if (slice.Size.Y < 2.0f * borderWidth)
                borderWidth = 0.5f * slice.Size.Y;

            // Calculates the position of the slice inside the canvas content area, inset by its border width.
            slice.Position.X += holrWidth;
            slice.Position.Y -= borderWidth;
            slice.Size.X -= 2.0f * holrWidth;
            slice.Size.Y -= 2.0f * borderWidth;


            Controls[index].UpdateDisplayRect(slice);
            // Borders follow the rectangle the child kept, as in UpdateDisplayRect.
            slice = Controls[index].DisplayRectangle;

            // When assigning Length to a wall rect, subtract height to account for height being added to length inside the shader.
            UIRectData[controlsIndex].Position.X = slice.Position.X;
            UIRectData[controlsIndex].Position.Y = slice.Position.Y + UIRectData[controlsIndex].Height;
            UIRectData[controlsIndex].Length = slice.Size.X;
            UIRectData[controlsIndex].Height = borderWidth;
            // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

            UIRectData[controlsIndex].ULength = (UIManager.InverseTextureRatio * (UIRectData[controlsIndex].Length * UIRectData[controlsIndex].TexCoordSize.Y)) /
                (UIRectData[controlsIndex].Height * ClientManager.InverseAspectRatio * UIRectData[controlsIndex].TexCoordSize.X);
            controlsIndex++;

            UIRectData[controlsIndex].Position.X = slice.Position.X - UIRectData[controlsIndex].Height;
            UIRectData[controlsIndex].Position.Y = slice.Position.Y - slice.Size.Y;
            UIRectData[controlsIndex].Length = slice.Size.Y;
            UIRectData[controlsIndex].Height = holrWidth;
            // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

            UIRectData[controlsIndex].ULength = (UIManager.InverseTextureRatio * (UIRectData[controlsIndex].Length * UIRectData[controlsIndex].TexCoordSize.Y)) /
                (UIRectData[controlsIndex].Height * ClientManager.AspectRatio * UIRectData[controlsIndex].TexCoordSize.X);
            controlsIndex++;

            UIRectData[controlsIndex].Position.X = slice.Position.X + slice.Size.X + UIRectData[controlsIndex].Height;
            UIRectData[controlsIndex].Position.Y = slice.Position.Y;
            UIRectData[controlsIndex].Length = slice.Size.Y;
            UIRectData[controlsIndex].Height = holrWidth;
            // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

            UIRectData[controlsIndex].ULength = (UIManager.InverseTextureRatio * (UIRectData[controlsIndex].Length * UIRectData[controlsIndex].TexCoordSize.Y)) /
                (UIRectData[controlsIndex].Height * ClientManager.AspectRatio * UIRectData[controlsIndex].TexCoordSize.X);
            controlsIndex++;

            UIRectData[controlsIndex].Position.X = slice.Position.X + slice.Size.X;
            UIRectData[controlsIndex].Position.Y = slice.Position.Y - slice.Size.Y - UIRectData[controlsIndex].Height;
            UIRectData[controlsIndex].Length = slice.Size.X;
            UIRectData[controlsIndex].Height = borderWidth;
            // 1 / X = Y, Y * ( 1 - LENGTH ) = Z, Z / LENGTH = X

            UIRectData[controlsIndex].ULength = (UIManager.InverseTextureRatio * (UIRectData[controlsIndex].Length * UIRectData[controlsIndex].TexCoordSize.Y)) /
                (UIRectData[controlsIndex].Height * ClientManager.InverseAspectRatio * UIRectData[controlsIndex].TexCoordSize.X);
            controlsIndex++;

            // Bottom left slice corner.
            UIRectData[controlsIndex].Position.X = slice.Position.X - UIRectData[controlsIndex].Length;
            UIRectData[controlsIndex].Position.Y = slice.Position.Y + UIRectData[controlsIndex].Height;
            UIRectData[controlsIndex].Length = holrWidth;
            UIRectData[controlsIndex].Height = borderWidth;
            controlsIndex++;

            // Top right slice corner.
            UIRectData[controlsIndex].Position.X = slice.Position.X + slice.Size.X + UIRectData[controlsIndex].Height;
            UIRectData[controlsIndex].Position.Y = slice.Position.Y + UIRectData[controlsIndex].Length;
            UIRectData[controlsIndex].Length = borderWidth;
            UIRectData[controlsIndex].Height = holrWidth;
            controlsIndex++;

            // Bottom right slice corner.
            UIRectData[controlsIndex].Position.X = slice.Position.X - UIRectData[controlsIndex].Height;
            UIRectData[controlsIndex].Position.Y = slice.Position.Y - slice.Size.Y - UIRectData[controlsIndex].Length;
            UIRectData[controlsIndex].Length = borderWidth;
            UIRectData[controlsIndex].Height = holrWidth;
            controlsIndex++;

            // Top left slice corner.
            UIRectData[controlsIndex].Position.X = slice.Position.X + slice.Size.X + UIRectData[controlsIndex].Length;
            UIRectData[controlsIndex].Position.Y = slice.Position.Y - slice.Size.Y - UIRectData[controlsIndex].Height;
            UIRectData[controlsIndex].Length = holrWidth;
            UIRectData[controlsIndex].Height = borderWidth;
            controlsIndex++;
        }

        private void AddSliceBorderUIRectData(AnimationData2D borderAnimation, AnimationData2D cornerAnimation, float borderWidth, Color borderTint)
            {
            // Calculates the position and dimensions of the canvas border, drawing from the bottom to the top, counter-clockwise.
            float holrWidth = borderWidth * ClientManager.InverseAspectRatio;

            int offset = UIRectData.Length;
            int counter = offset;
            
            // The array grows by a full copy on each add. This is done once per child and not per
            // frame.
            VertexUIRect[] newRectData = new VertexUIRect[UIRectData.Length + 8];

            for (int i = 0; i < UIRectData.Length; i++)
                {
                newRectData[i] = UIRectData[i];
                }

            UIRectData = newRectData;

            // This tests the field, not the parameter. When it is null the 8 new slots stay zeroed
            // and draw nothing.
            if (BorderAnimation != null)
                {
                // Sets up base wall rect constants.
                // Directional border rects.
                for (int i = offset; i < offset + 4; i++)
                    {
                    UIRectData[i].TexCoordLoc = borderAnimation.Locations[0];
                    UIRectData[i].TexCoordSize = borderAnimation.Size;
                    UIRectData[i].ULength = 1.0f;
                    UIRectData[i].UOffset = 0.0f;
                    UIRectData[i].Tint = borderTint;
                    }

                // The direction order matches slots 0-3, so the layout code can treat slice slots
                // exactly like the canvas border.
                UIRectData[counter].Direciton = new Vector2(1.0f, 0.0f);
                UIRectData[counter].Height = borderWidth;
                counter++;

                UIRectData[counter].Direciton = new Vector2(0.0f, 1.0f);
                UIRectData[counter].Height = holrWidth;
                counter++;

                UIRectData[counter].Direciton = new Vector2(0.0f, -1.0f);
                UIRectData[counter].Height = holrWidth;
                counter++;

                UIRectData[counter].Direciton = new Vector2(-1.0f, 0.0f);
                UIRectData[counter].Height = borderWidth;
                counter++;

                // Sets up base corner rect constants.
                // Corner border rects.
                for (int i = offset + 4; i < offset + 8; i++)
                    {
                    // Corners start with their final sizes here; the layout code moves them and
                    // sets their sizes again.
                    UIRectData[i].TexCoordLoc = cornerAnimation.Locations[0];
                    UIRectData[i].TexCoordSize = cornerAnimation.Size;
                    UIRectData[i].ULength = 1.0f;
                    UIRectData[i].UOffset = 0.0f;
                    UIRectData[i].Tint = borderTint;
                    }

                UIRectData[counter].Direciton = new Vector2(1.0f, 0.0f);
                UIRectData[counter].Height = borderWidth;
                UIRectData[counter].Length = holrWidth;
                counter++;

                UIRectData[counter].Direciton = new Vector2(0.0f, -1.0f);
                UIRectData[counter].Height = holrWidth;
                UIRectData[counter].Length = borderWidth;
                counter++;

                UIRectData[counter].Direciton = new Vector2(0.0f, 1.0f);
                UIRectData[counter].Height = holrWidth;
                UIRectData[counter].Length = borderWidth;
                counter++;

                UIRectData[counter].Direciton = new Vector2(-1.0f, 0.0f);
                UIRectData[counter].Height = borderWidth;
                UIRectData[counter].Length = holrWidth;
                }
            }

        /// <summary>
        /// Sets the foreground color (border and control foregrounds).
        /// This does not effect background tints, or hover tints, only sets the resting tint of the control.
        /// </summary>
        /// <param name="color">The new foreground tint of the control.</param>
        public override void SetForegroundColor(Color color)
            {
            // Slot 8 is skipped so the background tint stays under the control of
            // SetBackgroundColor.
            for (int i = 0; i < 8; i++)
                {
                UIRectData[i].Tint = color;
                }

            for (int i = 9; i < UIRectData.Length; i++)
                {
                UIRectData[i].Tint = color;
                }

            // Each child applies the color in its own way.
            for (int i = 0; i < Controls.Count; i++)
                {
                Controls[i].SetForegroundColor(color);
                }
            }

        /// <summary>
        /// Sets the background color.
        /// </summary>
        /// <param name="color">The new background tint of the control.</param>
        public override void SetBackgroundColor(Color color)
            {
            // Only the quad's tint changes. The BackgroundColor field, which UpdateDisplayRect
            // checks, is left as it was.
            UIRectData[8].Tint = color;
            }

        /// <summary>
        /// Sets the background alpha.
        /// </summary>
        /// <param name="alpha">The new background alpha of the control.</param>
        public override void SetBackgroundAlpha(byte alpha)
            {
            // Setting alpha 0 hides the background without changing its size. The next layout
            // still gives it area if BackgroundColor.A is non-zero.
            UIRectData[8].Tint.A = alpha;
            }
        }
    }
