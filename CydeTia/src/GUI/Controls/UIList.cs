/*
 * Scrollable vertical list that lays its children out in equal-height rows and shows
 * MaxVisibleElements rows at a time. Two vertex rects draw a scroll-bar thumb (index 0) and its
 * track (index 1). Update turns right-stick input and thumb dragging into a scroll velocity, then
 * moves, clamps and damps YOffset and switches the highlight tints. UpdateDisplayRect recomputes
 * row height, scroll range and bar geometry. It then clips each child's rect to the view and fades
 * the child by how much of it is visible. Cursor, alpha, visibility and manager registration are
 * passed on to the children. A static ratio carries the scroll position of the last removed active
 * list, so another list can restore it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Input;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    public class UIList : UIControl
    {
        /// <summary>
        /// Shared by every UIList. Holds YOffset / MaxYOffset clamped to 0..1, so the restored
        /// position scales to a list with a different item count.
        /// </summary>
        private static float YOffsetRatioOfLastRemoved = 0.0f;

        #region public variables
        public float ScrollSpeed;
        public float ScrollBarWidthRatio;
        public Color ScrollBarTint;
        public Color ScrollBarHighlight;
        public Color ScrollBarBackgroundTint;
        public Color ScrollBarBackgroundHighlight;
        #endregion

        #region scrolling variables
        public List<UIControl> Controls;
        /// <summary>
        /// Scroll distance, from 0 at the top up to MaxYOffset. It is added to the first row's Y,
        /// which pushes rows above the view's top edge.
        /// </summary>
        public float YOffset;
        /// <summary>
        /// Value from the previous Update, used to tell whether the list moved this step.
        /// </summary>
        public float LastYOffset;
        /// <summary>
        /// Change applied to YOffset per unit of ClientManager.TS. It is zeroed when the offset
        /// hits an end.
        /// </summary>
        public float YOffsetVel;
        public float MaxYOffset;
        public float ElementHeight;
        private float ElementHeightReciprocal;
        public int MaxVisibleElements;
        private float MaxVisibleElementsReciprocal;
        /// <summary>
        /// Result of the last CheckCursorCollision. OnCursorOut only passes the event to children
        /// when it was 1.
        /// </summary>
        public int CollidedPreviousFrame;
        public bool ForceCursorInput;
        #endregion

        /// <summary>
        /// Hit area of the scroll track, rebuilt in UpdateDisplayRect. A drag can only start inside
        /// it.
        /// </summary>
        private RectangleF ScrollBarRect;
        private bool DragScrolling;

        public UIList(UITheme theme, int maxVisibleElements, float scrollSpeed = 0.03f)
        {
            IsContainer = true;
            // At least one visible row, so MaxVisibleElementsReciprocal and ElementHeight stay
            // finite.
            maxVisibleElements = Math.Max(1, maxVisibleElements);
            this.ScrollSpeed = scrollSpeed;
            this.MaxVisibleElements = maxVisibleElements;
            this.MaxVisibleElementsReciprocal = 1.0f / this.MaxVisibleElements;
            this.Controls = new List<UIControl>();

            // Direction (0,-1) makes both bars run downward. Length is measured along the bar and
            // Height across it.
            this.UIRectData = new VertexUIRect[2];
            this.ScrollBarWidthRatio = theme.ScrollBarWidthRatio;
            AnimationData2D anim = SpriteSheetManager.UISheet.Animations[theme.ScrollBar];
            this.UIRectData[0].Direciton = new Vector2(0, -1);
            this.UIRectData[0].TexCoordLoc = anim.Locations[0];
            this.UIRectData[0].TexCoordSize = anim.Size;
            this.UIRectData[0].ULength = 1;
            this.UIRectData[0].UOffset = 0;
            this.UIRectData[0].Tint = theme.ScrollBarTint;
            anim = SpriteSheetManager.UISheet.Animations[theme.ScrollBarBackground];
            this.UIRectData[1].Direciton = new Vector2(0, -1);
            this.UIRectData[1].TexCoordLoc = anim.Locations[0];
            this.UIRectData[1].TexCoordSize = anim.Size;
            this.UIRectData[1].ULength = 1;
            this.UIRectData[1].UOffset = 0;
            this.UIRectData[1].Tint = theme.ScrollBarBackgroundTint;
            this.ScrollBarTint = theme.ScrollBarTint;
            this.ScrollBarHighlight = theme.ScrollBarHighlight;
            this.ScrollBarBackgroundTint = theme.ScrollBarBackgroundTint;
            this.ScrollBarBackgroundHighlight = theme.ScrollBarBackgroundHighlight;
        }
        /// <summary>
        /// Children get Parent set here but are not registered; that happens when this list's
        /// AddControlToManager runs.
        /// </summary>
        public UIList(UITheme theme, int maxVisibleElements, float scrollSpeed, params UIControl[] controls)
            : this(theme, maxVisibleElements, scrollSpeed)
        {
            for (int i = 0; i < controls.Length; i++)
            {
                controls[i].Parent = this;
                this.Controls.Add(controls[i]);
            }
        }
        public UIList(UITheme theme, int maxVisibleElements, float scrollSpeed, List<UIControl> controls)
            : this(theme, maxVisibleElements, scrollSpeed)
        {
            // A null list leaves the list empty.
            if (controls == null)
                return;
            for (int i = 0; i < controls.Count; i++)
            {
                // This overload sets Parent on each child, like the params overload above.
                controls[i].Parent = this;
                this.Controls.Add(controls[i]);
            }
        }


        #region public methods
        public override void Update()
        {
            // While another layer has focus, drag and velocity are dropped, so the list cannot
            // keep scrolling in the background.
            if (UIManager.ActiveLayerIndex != this.LayerIndex)
            {
                DragScrolling = false;
                YOffsetVel = 0;
                return;
            }
            // Slides both bar textures each step. The thumb's offset is reset to 0 while the list
            // is highlighted.
            UIRectData[0].UOffset += -0.02f * ClientManager.TS;
            UIRectData[1].UOffset += UIThemes.ScrollBarShift * ClientManager.TS;

            if (InputManager.UIController.Buttons.A.State == ButtonWrapperState.Released)
                DragScrolling = false;

            if (UIManager.Cursor.IsActive && this.DisplayRectangle.Intersects(UIManager.Cursor.Position))
            {
                if (InputManager.UIController.ThumbSticks.Right.Y != 0)
                {
                    // Squared stick value with its sign kept, giving fine control near the centre.
                    // Example: Y 0.5, ScrollSpeed 0.03, TS 1 gives a change of -0.0015. Pushing up
                    // lowers YOffset, which scrolls toward the top.
                    this.YOffsetVel -= Math.Sign(InputManager.UIController.ThumbSticks.Right.Y) * InputManager.UIController.ThumbSticks.Right.Y * InputManager.UIController.ThumbSticks.Right.Y * ScrollSpeed * 0.2f * ClientManager.TS;
                }
                // A drag starts only on an A press inside the track. It then continues outside the
                // list until A is released or the layer loses focus.
                if (!DragScrolling && InputManager.UIController.Buttons.A.State == ButtonWrapperState.Pressed && ScrollBarRect.Intersects(UIManager.Cursor.Position))
                {
                    DragScrolling = true;
                }
            }
            if (DragScrolling)
            {
                // Maps the cursor's Y across the range of the thumb's centre to a target offset.
                // The velocity is set to the gap between target and current offset, so with TS 1
                // the next line lands on the target. The cursor's X is pinned to the track.
                YOffsetVel = MaxYOffset * MathHelper.Clamp(MathUtil.GetLerpAmount(ScrollBarRect.Top - UIRectData[0].Length * 0.5f, ScrollBarRect.Bottom + UIRectData[0].Length * 0.5f, UIManager.Cursor.Position.Y), 0, 1) - YOffset;
                UIManager.Cursor.Position.X = ScrollBarRect.Center.X;
            }
            YOffset += YOffsetVel * ClientManager.TS;
            // Re-layout only runs while moving. If clamping changed the offset, an end was
            // reached, so the velocity is cleared.
            if (YOffsetVel != 0)
            {
                float yOffset = this.YOffset;
                this.YOffset = MathHelper.Clamp(this.YOffset, 0, this.MaxYOffset);
                UpdateDisplayRect(this.DisplayRectangle);
                if (yOffset != YOffset)
                    YOffsetVel = 0.0f;
            }

            MathUtil.Ease(ref YOffsetVel, 0.0f, 0.1f, ClientManager.TS);

            // Highlighted while dragging or when the offset moved more than 0.001 × TS since the
            // last Update.
            if (DragScrolling || Math.Abs(this.YOffset - this.LastYOffset) > 0.001f * ClientManager.TS)
            {
                this.UIRectData[0].Tint = this.ScrollBarHighlight;
                this.UIRectData[1].Tint = this.ScrollBarBackgroundHighlight;
                UIRectData[0].UOffset = 0;
            }
            else
            {
                this.UIRectData[0].Tint = this.ScrollBarTint;
                this.UIRectData[1].Tint = this.ScrollBarBackgroundTint;
            }
            this.LastYOffset = this.YOffset;
        }
        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);
            // With no children, ElementHeight, MaxYOffset and the bar rects keep their earlier
            // values.
            if (this.Controls.Count == 0)
                return;
            this.DisplayRectangle.Size.X = MathHelper.Max(0, this.DisplayRectangle.Size.X);
            // The Epsilon floor keeps ElementHeightReciprocal finite.
            this.DisplayRectangle.Size.Y = MathHelper.Max(MathUtil.Epsilon, this.DisplayRectangle.Size.Y);

            this.ElementHeight = this.DisplayRectangle.Size.Y * this.MaxVisibleElementsReciprocal;
            this.ElementHeightReciprocal = 1.0f / this.ElementHeight;
            // Overflow rows times row height, with Epsilon as the floor so the YOffset /
            // MaxYOffset divisions stay defined. Example: 10 items, 4 visible, view height 1 gives
            // ElementHeight 0.25 and MaxYOffset 1.5.
            this.MaxYOffset = Math.Max(MathUtil.Epsilon, (this.Controls.Count - this.MaxVisibleElements) * ElementHeight);
            this.YOffset = MathHelper.Clamp(this.YOffset, 0, this.MaxYOffset);

            // The thumb's length is the visible fraction of the view height, 0.4 in the example
            // above. It moves from the top down to Bottom + length. With view Y 0 and YOffset
            // 0.75, scrollBarY = lerp(0, -0.6, 0.5) = -0.3.
            float scrollBarLength = Math.Min(1, MaxVisibleElements / (float)Controls.Count) * DisplayRectangle.Size.Y;
            float scrollBarY = MathHelper.Lerp(DisplayRectangle.Position.Y, DisplayRectangle.Bottom + scrollBarLength, YOffset / MaxYOffset);
            // When every item fits, the width ratio is 0. The bars then have no width and the rows
            // use the full width.
            float w = Controls.Count > MaxVisibleElements ? ScrollBarWidthRatio : 0;
            UIRectData[0].Position.X = DisplayRectangle.Right;
            UIRectData[0].Position.Y = scrollBarY;
            UIRectData[0].Length = scrollBarLength;
            UIRectData[0].Height = DisplayRectangle.Size.X * w;
            UIRectData[1].Position.X = DisplayRectangle.Right;
            UIRectData[1].Position.Y = DisplayRectangle.Position.Y;
            UIRectData[1].Length = DisplayRectangle.Size.Y;
            UIRectData[1].Height = DisplayRectangle.Size.X * w;
            UIRectData[1].InsureTextureProportionalUVCoordinates();
            // The track runs leftward from the right edge by the bar width. Rows are narrowed by
            // the same ratio, so they do not overlap it.
            ScrollBarRect.Position = new Vector2(UIRectData[1].Position.X - UIRectData[1].Height, UIRectData[1].Position.Y);
            ScrollBarRect.Size = new Vector2(UIRectData[1].Height, UIRectData[1].Length);

            RectangleF elementRect = new RectangleF();
            elementRect.Position.X = DisplayRectangle.Position.X;
            elementRect.Position.Y = DisplayRectangle.Position.Y + YOffset;
            elementRect.Size.X = DisplayRectangle.Size.X * (1 - w);
            elementRect.Size.Y = ElementHeight;
            float diff;
            // Each row starts at the previous row's bottom (see the end of the loop). The first
            // row is shifted up by YOffset.
            for (int i = 0; i < Controls.Count; i++)
            {
                elementRect.Size.Y = ElementHeight;
                // A row that sticks out above the top keeps only its visible part, pinned to the
                // top. Example: height 0.25, overshoot 0.1 leaves 0.15. A row entirely above gets
                // size 0 and is moved down one row height, so the next row's start is correct.
                if (elementRect.Top > DisplayRectangle.Top)
                {
                    diff = elementRect.Top - DisplayRectangle.Top;
                    if (diff < ElementHeight)
                    {
                        elementRect.Size.Y = (ElementHeight - diff);
                        elementRect.Position.Y = DisplayRectangle.Position.Y;
                    }
                    else
                    {
                        elementRect.Size.Y = 0;
                        elementRect.Position.Y -= ElementHeight;
                    }
                }
                else if (elementRect.Bottom < DisplayRectangle.Bottom)
                {
                    diff = DisplayRectangle.Bottom - elementRect.Bottom;
                    if (diff < ElementHeight)
                    {
                        elementRect.Size.Y = Math.Max((ElementHeight - diff), 0);
                        elementRect.Position.Y = DisplayRectangle.Bottom + elementRect.Size.Y;
                    }
                    else
                    {
                        elementRect.Size.Y = 0;
                    }
                }
                Controls[i].UpdateDisplayRect(elementRect);
                // Fades by visible fraction: in the example, 0.15 / 0.25 = 0.6 times the list's
                // alpha.
                Controls[i].SetAlphaMultiplier(this.AlphaMultiplier * elementRect.Size.Y * this.ElementHeightReciprocal);
                elementRect.Position.Y = elementRect.Bottom;
            }
        }
        public override int CheckCursorCollision(ref Vector2 cursorPosition)
        {
            int controlResult = base.CheckCursorCollision(ref cursorPosition);
            // Children are only tested when the cursor hits the list itself (result 1).
            if (controlResult == 1)
            {
                for (int i = 0; i < Controls.Count; i++)
                {
                    this.Controls[i].CheckCursorCollision(ref cursorPosition);
                }
            }
            this.CollidedPreviousFrame = controlResult;
            return controlResult;
        }
        public override void SetAlphaMultiplier(float multiplier)
        {
            base.SetAlphaMultiplier(multiplier);
            for (int i = 0; i < Controls.Count; i++)
            {
                // Reuses each child's current clipped height, so a partly hidden row stays faded.
                Controls[i].SetAlphaMultiplier(multiplier * Controls[i].DisplayRectangle.Size.Y * this.ElementHeightReciprocal);
            }
        }
        public override void AddControlToManager()
        {
            base.AddControlToManager();
            // A freshly shown list starts without leftover scroll motion.
            this.YOffsetVel = 0;
            for (int i = 0; i < Controls.Count; i++)
            {
                Controls[i].AddControlToManager();
            }
        }
        public override void RemoveControlFromManager()
        {
            // Only an active list records its scroll ratio. The Epsilon guards against a zero
            // MaxYOffset.
            if (this.IsActive)
                YOffsetRatioOfLastRemoved = MathHelper.Clamp(this.YOffset / Math.Max(this.MaxYOffset, MathUtil.Epsilon), 0, 1);
            base.RemoveControlFromManager();
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                Controls[i].RemoveControlFromManager();
            }
        }
        public override void Hide()
        {
            base.Hide();
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                Controls[i].Hide();
            }
        }
        public override void RemoveChild(UIControl control)
        {
            // Only drops the reference; nothing is unregistered and the layout is not redone.
            this.Controls.Remove(control);
        }
        public override IEnumerable<UIControl> GetChildren()
        {
            return this.Controls;
        }
        public override void OnCursorOut(bool isTriggeringControl)
        {
            base.OnCursorOut(isTriggeringControl);
            // Only children the cursor was over last frame get OnCursorOut, each with true.
            if (this.CollidedPreviousFrame == 1)
            {
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    if (this.Controls[i].CursorWasOverPreviousFrame == 1)
                        this.Controls[i].OnCursorOut(true);
                }
            }
        }
        /// <summary>
        /// Empty overrides keep the list's own tint from reacting to hover.
        /// </summary>
        public override void SetCursorOutTint() { }
        public override void SetCursorOverTint() { }

        public override bool IsScrollable()
        {
            // Thumb length equals view height only when every item fits, because of the Min(1, …)
            // in UpdateDisplayRect.
            return UIRectData[0].Length != DisplayRectangle.Size.Y;
        }
        public override bool ForceCursorBoundRect()
        {
            return ForceCursorInput;
        }

        public override void SetForegroundColor(Color color)
        {
            for (int i = 0; i < Controls.Count; i++)
                Controls[i].SetForegroundColor(color);
            base.SetForegroundColor(color);
        }
        public override void SetShouldDraw(bool shouldDraw)
        {
            base.SetShouldDraw(shouldDraw);
            for (int i = 0; i < Controls.Count; i++)
                Controls[i].SetShouldDraw(shouldDraw);
        }
        #endregion

        #region public methods
        public int ScrollToLabel(string label, bool ignoreCase = true)
        {
            // A null label returns -1 without scrolling.
            if (label == null)
                return -1;
            int index = -1;
            ConditionCheckDelegate<UIControl> condition = delegate(UIControl c)
            {
                // Ordinal comparison on UILabel text, ignoring case by default. The first child
                // whose CheckCondition accepts this test wins.
                return c is UILabel && String.Compare((c as UILabel).Text, label, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;
            };
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i].CheckCondition(condition))
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                ScrollToIndex(index);
            }
            return index;
        }
        public void ScrollToIndex(int index, bool setCursorPosition = true)
        {
            if (Controls.Count == 0)
                return;
            // The index is clamped into range. scrollRange is the number of rows that cannot fit.
            index = Math.Min(Math.Max(0, index), Controls.Count - 1);
            float scrollRange = Math.Max(0, Controls.Count - MaxVisibleElements);
            if (scrollRange != 0f)
            {
                float indexButtonOffset = YOffset / MaxYOffset;
                float indexRatioValue = index / scrollRange;
                // indexButtonOffset is the current scroll fraction. A target above the view is
                // scrolled to the top row.
                if (indexRatioValue < indexButtonOffset)
                {
                    YOffset = indexRatioValue * MaxYOffset;
                    UpdateDisplayRect(DisplayRectangle);
                }
                else if ((index + 1) / scrollRange >= indexButtonOffset + MaxVisibleElements / scrollRange)
                {
                    YOffset = (indexRatioValue - (MaxVisibleElements - 1) / scrollRange) * MaxYOffset;
                    UpdateDisplayRect(DisplayRectangle);
                }
            }
            if (setCursorPosition)
            {
                // Moves the cursor to the row's centre if it is not already on the row; otherwise
                // it forces the hover state onto it.
                if (!Controls[index].DisplayRectangle.Intersects(UIManager.Cursor.Position))
                    UIManager.Cursor.SetPosition(Controls[index].DisplayRectangle.CenterX, Controls[index].DisplayRectangle.CenterY, false);
                else
                    UIManager.ForcedCursorOver(Controls[index]);
            }
        }

        public int ScrollToChild(UIControl child)
        {
            int index = -1;
            for (int i = 0; i < Controls.Count; i++)
            {
                // Matches by reference.
                if (child == Controls[i])
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                ScrollToIndex(index);
            }
            return index;
        }
        public void SetShouldForceCursor()
        {
            ForceCursorInput = Controls.Count > MaxVisibleElements;
        }
        public UIList SortByString(int multiplier = -1)
        {
            // The default multiplier of -1 reverses String.Compare, sorting descending.
            Controls.Sort((UIControl a, UIControl b) => { return multiplier * String.Compare(a.GetComparisonString(), b.GetComparisonString()); });
            this.UpdateDisplayRect(DisplayRectangle);
            return this;
        }
        public UIList SortByString(int childIndex, int multiplier)
        {
            // Compares each row's child at childIndex. A row with too few children makes the List
            // indexer throw.
            Controls.Sort((UIControl a, UIControl b) => { return multiplier * String.Compare(a.GetChildren().ToList()[childIndex].GetComparisonString(), b.GetChildren().ToList()[childIndex].GetComparisonString()); });
            this.UpdateDisplayRect(DisplayRectangle);
            return this;
        }
        public UIList SortByString(int childIndex, int multiplier, InAndOutDelegate<string> effectComparisonString)
        {
            // The delegate transforms both strings before they are compared.
            Controls.Sort((UIControl a, UIControl b) => { return multiplier * String.Compare(effectComparisonString(a.GetChildren().ToList()[childIndex].GetComparisonString()), effectComparisonString(b.GetChildren().ToList()[childIndex].GetComparisonString())); });
            this.UpdateDisplayRect(DisplayRectangle);
            return this;
        }
        public UIList ScrollToLastRemovedScroll()
        {
            // Applies the shared ratio to this list's own MaxYOffset.
            this.YOffset = MaxYOffset * YOffsetRatioOfLastRemoved;
            UpdateDisplayRect(DisplayRectangle);
            return this;
        }

        #region changing data
        public void Add(UIControl control)
        {
            control.AddControlToManager();
            control.Parent = this;
            this.Controls.Add(control);
            this.UpdateDisplayRect(DisplayRectangle);
        }
        public void Remove(UIControl control)
        {
            // Does not touch Controls itself: it unregisters the control and re-lays out.
            control.RemoveControlFromManager();
            this.UpdateDisplayRect(DisplayRectangle);
        }
        public void SetList(List<UIControl> controls)
        {
            // Old children are hidden and dropped, not unregistered. The new ones are registered
            // and parented.
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                this.Controls[i].Hide();
                this.Controls.RemoveAt(i);
            }
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].AddControlToManager();
                controls[i].Parent = this;
                this.Controls.Add(controls[i]);
            }
            this.UpdateDisplayRect(DisplayRectangle);
        }
        /// <summary>
        /// Unregisters each child but leaves the Controls list unchanged.
        /// </summary>
        public void ClearList()
        {
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                this.Controls[i].RemoveControlFromManager();
            }
        }
        public void SetControls(List<UIControl> controls)
        {
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                this.Controls[i].RemoveControlFromManager();
            }
            // The caller's list object is adopted, not copied, so later changes to it affect this
            // control.
            this.Controls = controls;
            for (int i = 0; i < this.Controls.Count; i++)
            {
                this.Controls[i].Parent = this;
            }
            // When active, the new children are registered with UIManager.ActiveLayerIndex
            // temporarily set to this list's layer, then the old value is restored. An inactive
            // list does no re-layout here.
            if (this.IsActive)
            {
                byte oldLayerIndex = UIManager.ActiveLayerIndex;
                UIManager.ActiveLayerIndex = this.LayerIndex;
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    this.Controls[i].AddControlToManager();
                }
                this.UpdateDisplayRect(DisplayRectangle);
                UIManager.ActiveLayerIndex = oldLayerIndex;
            }
        }
        public void SetChildrenOwningScreen(UIGameScreen screen)
        {
            for (int i = 0; i < Controls.Count; i++)
            {
                Controls[i].OwningScreen = screen;
            }
        }
        #endregion

        #endregion
    }
}
