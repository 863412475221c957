/*
 * Draws one frame of a UI sprite-sheet animation as a single textured rect. Unless the alignment
 * is Stretch, it fits that rect inside the layout rectangle without changing the texture's
 * proportions. The constructor and SetGraphic pick the animation and call InitializeUIRectData,
 * which fills the vertex and caches the aspect slope. UpdateDisplayRect then uses that slope to
 * find the largest rect that fits and places it by alignment. Afterwards DisplayRectangle is
 * shrunk to the drawn rect, so hit tests and later re-layouts start from that smaller rect.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    public class UIGraphic : UIControl
    {
        /// <summary>
        /// Frame 0 of this animation supplies the texture location, and its Size drives the aspect
        /// slope.
        /// </summary>
        public AnimationData2D Animation;
        /// <summary>
        /// Slope of the rect's diagonal from top-left to bottom-right in layout units. It is
        /// negative because Y decreases downward here (bottom = Position.Y - Size.Y).
        /// </summary>
        protected float TextureSizeSlope;
        public bool FlipHorizontal;

        public UIGraphic(Alignment alignment, BlendType blendType, string animation, Color tint, Color cursorOverTint, UIGameScreen owningScreen = null, bool flipHoriz = false)
        {
            this.Alignment = alignment;
            this.Blend = blendType;
            this.Animation = SpriteSheetManager.UISheet.Animations[animation];
            this.Tint = tint;
            this.TintCursorOver = cursorOverTint;
            this.OwningScreen = owningScreen;
            this.FlipHorizontal = flipHoriz;
            this.UIRectData = new VertexUIRect[1];
            // Must run after Animation, Tint and FlipHorizontal are assigned, because it reads all
            // three.
            InitializeUIRectData();
        }

        #region private methods
        private void InitializeUIRectData()
        {
            this.UIRectData[0].Direciton = new Vector2(1, 0);
            this.UIRectData[0].TexCoordLoc = this.Animation.Locations[0];
            this.UIRectData[0].TexCoordSize = this.Animation.Size;
            this.UIRectData[0].Tint = this.Tint;
            // When flipped, a negative U length with an offset of 1 walks the texture's U range
            // backwards, from 1 down to 0.
            this.UIRectData[0].ULength = FlipHorizontal ? -1 : 1;
            this.UIRectData[0].UOffset = FlipHorizontal ? 1 : 0;
            // Texture height over width, scaled by UIManager.InverseTextureRatio and
            // ClientManager.AspectRatio and negated. A rect whose diagonal follows this slope
            // keeps the texture's on-screen proportions.
            this.TextureSizeSlope = -this.Animation.Size.Y * UIManager.InverseTextureRatio * ClientManager.AspectRatio / this.Animation.Size.X;
        }
        #endregion

        #region public methods
        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);

            // Stretch fills the whole rectangle and ignores the texture's proportions.
            if (this.Alignment == Alignment.Stretch)
            {
                this.UIRectData[0].Position = rect.Position;
                this.UIRectData[0].Length = rect.Size.X;
                this.UIRectData[0].Height = rect.Size.Y;
            }
            else
            {
                float rectBottom = rect.Position.Y - rect.Size.Y;
                float rectRight = rect.Position.X + rect.Size.X;
                // Y intercept of the line with TextureSizeSlope that passes through the rect's
                // top-left corner.
                float rectYIntercept = -TextureSizeSlope * rect.Position.X + rect.Position.Y;

                // Where that diagonal meets the rect's bottom edge and its right edge. Whichever
                // meets first gives the largest fitting size.
                Vector2 bottomIntersection = new Vector2((rectBottom - rectYIntercept) / TextureSizeSlope, rectBottom);
                Vector2 rightIntersection = new Vector2(rectRight, TextureSizeSlope * rectRight + rectYIntercept);

                #region check intersection points
                // Both points are made relative to the top-left corner, so X becomes the length
                // and -Y becomes the height.
                bottomIntersection = bottomIntersection - rect.Position;
                rightIntersection = rightIntersection - rect.Position;

                // The closer point is the one that stays inside the rect. Example: slope -1, rect
                // at (0,0) with size (2,1). The bottom hit is (1,-1), distance² 2; the right hit
                // is (2,-2), distance² 8. So Length = 1 and Height = 1.
                if (bottomIntersection.X * bottomIntersection.X + bottomIntersection.Y * bottomIntersection.Y < rightIntersection.X * rightIntersection.X + rightIntersection.Y * rightIntersection.Y)
                {
                    this.UIRectData[0].Length = bottomIntersection.X;
                    this.UIRectData[0].Height = -bottomIntersection.Y;
                }
                else
                {
                    this.UIRectData[0].Length = rightIntersection.X;
                    this.UIRectData[0].Height = -rightIntersection.Y;
                }
                #endregion

                // Positions the fitted rect inside DisplayRectangle, as set by
                // base.UpdateDisplayRect. An alignment with no case here leaves Position
                // unchanged.
                switch (this.Alignment)
                {
                    case Alignment.Center:
                        UIRectData[0].Position.X = DisplayRectangle.Position.X + (DisplayRectangle.Size.X - UIRectData[0].Length) * 0.5f;
                        UIRectData[0].Position.Y = DisplayRectangle.Position.Y - (DisplayRectangle.Size.Y - UIRectData[0].Height) * 0.5f;
                        break;
                    case Alignment.Left:
                        UIRectData[0].Position.X = DisplayRectangle.Position.X;
                        UIRectData[0].Position.Y = DisplayRectangle.Position.Y - (DisplayRectangle.Size.Y - UIRectData[0].Height) * 0.5f;
                        break;
                    case Alignment.Right:
                        UIRectData[0].Position.X = DisplayRectangle.Position.X + DisplayRectangle.Size.X - UIRectData[0].Length;
                        UIRectData[0].Position.Y = DisplayRectangle.Position.Y - (DisplayRectangle.Size.Y - UIRectData[0].Height) * 0.5f;
                        break;
                    case Alignment.Top:
                        UIRectData[0].Position.X = DisplayRectangle.Position.X + (DisplayRectangle.Size.X - UIRectData[0].Length) * 0.5f;
                        UIRectData[0].Position.Y = DisplayRectangle.Position.Y;
                        break;
                    case Alignment.Bottom:
                        UIRectData[0].Position.X = DisplayRectangle.Position.X + (DisplayRectangle.Size.X - UIRectData[0].Length) * 0.5f;
                        UIRectData[0].Position.Y = DisplayRectangle.Position.Y - DisplayRectangle.Size.Y + UIRectData[0].Height;
                        break;
                }
            }

            // Shrinks DisplayRectangle to the drawn area, so cursor hits only count on the graphic
            // itself.
            this.DisplayRectangle.Position = this.UIRectData[0].Position;
            this.DisplayRectangle.Size.X = this.UIRectData[0].Length;
            this.DisplayRectangle.Size.Y = this.UIRectData[0].Height;
        }
        public void SetGraphic(string animationName)
        {
            this.Animation = SpriteSheetManager.UISheet.Animations[animationName];
            InitializeUIRectData();
            // Re-lays out from the current, already shrunk DisplayRectangle, so the new frame fits
            // inside the old graphic's area.
            this.UpdateDisplayRect(this.DisplayRectangle);
        }
        #endregion
    }
}
