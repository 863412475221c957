/*
 * A modal pop-up screen that places a body control above a strip of labelled buttons in a black
 * two-row grid, and animates the grid's rectangle and alpha between a start and an end placement.
 * The constructor records the geometry and builds the button labels. Load builds the grid, pushes
 * the screen onto GameScreenManager.PopUps, claims a new UI layer, takes over the body's controls
 * and wires Close, Cancel and Back to Back. Unload undoes this: it drops the layer, pops the
 * stack, makes the next stacked pop-up active and returns the cursor to the opening control,
 * optionally passing the close up a chain of pop-ups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Input;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util;

namespace CydeTia.GameStateManagement.Screens.UIScreens
{
    public class UIPopUpScreen : UIGameScreen
    {
        #region Fields
        /// <summary>
        /// Placed in the grid's upper cell. Any of its controls that already have an owning screen
        /// are reassigned to this pop-up.
        /// </summary>
        public UIControl Body;
        /// <summary>
        /// The Initial and Final position and scale pairs are blended by TransitionPosition in
        /// UpdateTransition. SmartTransitionEdges also treats each pair as a rectangle's origin and
        /// size.
        /// </summary>
        public Vector2 InitialPosition;
        public Vector2 InitialScale;
        public Vector2 FinalPosition;
        public Vector2 FinalScale;
        /// <summary>
        /// Control the cursor is moved back to in Unload, but only if it is still active. It is
        /// cleared once that is done.
        /// </summary>
        public UIControl PopUpCreator;
        /// <summary>
        /// Fraction of the grid height taken by the button row; the body row gets the rest, so 0.2
        /// gives the body 0.8. A value of zero or less creates no buttons and leaves Buttons null.
        /// </summary>
        public float ButtonHeightRatio;
        public bool ButtonsAsColumns;
        /// <summary>
        /// Keyed by label text, so a repeated label makes Dictionary.Add throw in the constructor.
        /// </summary>
        public Dictionary<string, UILabel> Buttons;
        /// <summary>
        /// Set from UIManager.AddNewLayer in Load and handed back to RemoveLayer in Unload.
        /// </summary>
        public byte LayerIndex;
        /// <summary>
        /// Update runs only this, so a pop-up without it does nothing per frame beyond its
        /// transition.
        /// </summary>
        public UIEvent UpdateLogic;
        /// <summary>
        /// The cursor is centred on this control when the transition in completes.
        /// </summary>
        public UIControl AutoCursorFocus;
        /// <summary>
        /// When set, Unload also calls Back on a pop-up that owns PopUpCreator, after setting its
        /// flag too. A whole chain of pop-ups therefore closes one after another.
        /// </summary>
        public bool ChainBack;
        /// <summary>
        /// Replaces base input handling entirely rather than running alongside it.
        /// </summary>
        public VoidDelegate HandleInputLogic;
        /// <summary>
        /// Edges passed to the escape-speed calculation in GetEscapeSpeed.
        /// </summary>
        public EdgeType[] TransitionEdges;
        public float AutoTransSpeedMod;

        /// <summary>
        /// Preset edge sets intended for SetTransitionEdges.
        /// </summary>
        public static EdgeType[] HorizEdges = new EdgeType[] { EdgeType.Left, EdgeType.Right };
        public static EdgeType[] VertEdges = new EdgeType[] { EdgeType.Top, EdgeType.Bottom };
        public static EdgeType[] AllEdges = new EdgeType[] { EdgeType.Left, EdgeType.Right, EdgeType.Top, EdgeType.Bottom };
        public static EdgeType[] NotBottomEdge = new EdgeType[] { EdgeType.Left, EdgeType.Right, EdgeType.Top };
        public static EdgeType[] NotTopEdge = new EdgeType[] { EdgeType.Left, EdgeType.Right, EdgeType.Bottom };
        public static EdgeType[] NotLeftEdge = new EdgeType[] { EdgeType.Bottom, EdgeType.Right, EdgeType.Top };
        public static EdgeType[] NotRightEdge = new EdgeType[] { EdgeType.Left, EdgeType.Bottom, EdgeType.Top };
        #endregion
        /// <summary>
        /// The base call makes the screen update and take input only while it has focus.
        /// </summary>
        public UIPopUpScreen(UIControl body, float buttonHeightRatio, bool buttonsAsColumns,
            Vector2 initPos, Vector2 initScale, Vector2 finalPos, Vector2 finalScale, 
            params string[] buttonLabels)
            : base("UI PopUp", 0.35f, 0.35f, 0.35f, 0.35f, ScreenUpdatePriority.IfFocused, ScreenInputPriority.IfFocused, true)
        {
            this.Body = body;
            this.ButtonHeightRatio = buttonHeightRatio;
            this.ButtonsAsColumns = buttonsAsColumns;
            this.InitialPosition = initPos;
            this.InitialScale = initScale;
            this.FinalPosition = finalPos;
            this.FinalScale = finalScale;

            if (buttonHeightRatio > 0)
            {
                if (buttonLabels.Length == 0)
                {
                    // With no labels given, a single Close button is created, and HookEvents later
                    // wires it to Back.
                    buttonLabels = new string[] { "Close" };
                }

                this.Buttons = new Dictionary<string, UILabel>();
                for (int i = 0; i < buttonLabels.Length; i++)
                {
                    this.Buttons.Add(buttonLabels[i], new UILabel(BlendType.Additive, UIThemes.Standard, buttonLabels[i], /*isDynaText*/false, this));
                }
                // The default focus is a button. Load replaces it with a body control if
                // SmartDetectAutoCursorFocus finds one.
                AutoCursorFocus = Buttons[Buttons.Keys.First()];
            }

            // Runs with Body already set, so the check for a body with a closing button can clear
            // the edges straight away.
            SmartTransitionEdges();
            AutoTransSpeedMod = 1f;
        }

        #region Main methods
        public override void Load()
        {
            // One column and two rows, weighted 1 - ratio and ratio. With a ratio of 0 and no
            // buttons, the lower row has no height.
            this.MainControl = new UIGrid(BlendType.Alpha, UIThemes.Standard, null,
                new GridDefinition(PartitionType.Column, 1f),
                new GridDefinition(PartitionType.Row, 1f - ButtonHeightRatio),
                new GridDefinition(PartitionType.Row, ButtonHeightRatio));
            (MainControl as UIGrid).SetBackgroundColor(new Color(0, 0, 0, 255));

            if (this.Buttons != null)
            {
                UIGrid buttonGrid;
                // The two layouts differ only in the order of the two count arguments.
                if (ButtonsAsColumns)
                {
                    buttonGrid = new UIGrid(BlendType.Additive, UIThemes.Standard, 1, Buttons.Keys.Count, /*owningScreen*/null);
                }
                else
                {
                    buttonGrid = new UIGrid(BlendType.Additive, UIThemes.Standard, Buttons.Keys.Count, 1, /*owningScreen*/null);
                }
                buttonGrid.SetUIControls(Buttons.Values.ToArray());
                (MainControl as UIGrid).AddUIControl(1, 0, buttonGrid);
            }

            // Unload pops this stack without checking what is on top, so pop-ups must close in
            // reverse order of loading.
            GameScreenManager.PopUps.Push(this);
            LayerIndex = UIManager.AddNewLayer();

            if (Body != null)
            {
                (MainControl as UIGrid).AddUIControl(0, 0, Body);
                // The order matters: owning screens are reassigned first, and focus detection then
                // looks for controls with a non-null owning screen.
                OverrideOwningScreenOfBody();
                SmartDetectAutoCursorFocus();
                Body.SetUIPopUpScreenOwnerLogic(this);
            }

            base.Load();

            // Clears a highlight left over from the screen beneath, so it is not drawn over the
            // pop-up.
            if (UIManager.LastCursorOverControl != null)
            {
                UIManager.Cursor.TargetHighlightRect = null;
                UIManager.LastCursorOverControl = null;
            }

            HookEvents();
        }
        private void HookEvents()
        {
            if (Buttons != null)
            {
                // Only these three labels close the pop-up automatically; any other button needs
                // OnSelectLogic set by the caller.
                if (Buttons.Keys.Contains("Close"))
                {
                    Buttons["Close"].OnSelectLogic = new UIEvent(delegate()
                        {
                            Back();
                        });
                }

                if (Buttons.Keys.Contains("Cancel"))
                {
                    Buttons["Cancel"].OnSelectLogic = new UIEvent(delegate()
                        {
                            Back();
                        });
                }

                if (Buttons.Keys.Contains("Back"))
                {
                    Buttons["Back"].OnSelectLogic = new UIEvent(delegate()
                        {
                            Back();
                        });
                }
            }
        }
        public override void Unload()
        {
            base.Unload();
            UIManager.RemoveLayer(LayerIndex);

            // The pop-up that becomes active is whichever is now on top of the stack, or null when
            // the stack is empty.
            GameScreenManager.PopUps.Pop();
            GameScreenManager.ActivePopUp = GameScreenManager.PopUps.Count > 0 ? GameScreenManager.PopUps.First() : null;

            if (PopUpCreator != null && PopUpCreator.IsActive)
            {
                UIManager.Cursor.SetPosition(PopUpCreator.DisplayRectangle.CenterX, PopUpCreator.DisplayRectangle.CenterY, false);
                PopUpCreator.OnCursorOver(true);

                if (ChainBack && PopUpCreator.OwningScreen is UIPopUpScreen)
                {
                    (PopUpCreator.OwningScreen as UIPopUpScreen).ChainBack = true;
                    (PopUpCreator.OwningScreen as UIPopUpScreen).Back();
                }
                PopUpCreator = null;
            }
        }
        public override void DeletePopUp()
        {
            GameScreenManager.ImmediateRemoveScreen(this);
        }
        #endregion
        #region Others
        /// <summary>
        /// Controls with a null owning screen are left as they are. The callback returns false for
        /// every control, whereas SmartDetectAutoCursorFocus returns true on a match.
        /// </summary>
        public void OverrideOwningScreenOfBody()
        {
            Body.CheckCondition(delegate(UIControl control)
            {
                if (control.OwningScreen != null)
                {
                    control.OwningScreen = this;
                }
                return false;
            });
        }
        /// <summary>
        /// Returns true at the first control with an owning screen, making it the cursor focus. If
        /// none is found, AutoCursorFocus keeps its previous value.
        /// </summary>
        public void SmartDetectAutoCursorFocus()
        {
            Body.CheckCondition(delegate(UIControl control)
            {
                if (control.OwningScreen != null)
                {
                    AutoCursorFocus = control;
                    return true;
                }
                return false;
            });
        }
        /// <summary>
        /// Does nothing when there are no buttons, or when no button has an owning screen.
        /// </summary>
        public void SetAutoCursorFocusToFirstActiveButton()
        {
            if (Buttons == null)
            {
                return;
            }

            foreach (string key in Buttons.Keys)
            {
                if (Buttons[key].OwningScreen != null)
                {
                    AutoCursorFocus = Buttons[key];
                    return;
                }
            }
        }
        /// <summary>
        /// Zeroes the cursor-over counter on every control in the grid, so hover state from before
        /// the transition does not carry over.
        /// </summary>
        protected void ResetCursorOverState()
        {
            MainControl.CheckCondition(delegate(UIControl control)
            {
                control.CursorWasOverPreviousFrame = 0;
                return false;
            });
        }
        #endregion
        #region Input handling, update, and animation
        public override void HandleInput()
        {
            if (HandleInputLogic != null)
            {
                HandleInputLogic();
            }
            else
            {
                base.HandleInput();
            }
        }
        public override void Update()
        {
            if (UpdateLogic != null)
            {
                UpdateLogic();
            }
        }
        public override void UpdateTransition()
        {
            // Each component is blended linearly. For example, with an initial Y of 1, a final Y
            // of 0.25 and TransitionPosition 0.5, Y is 0.625.
            MainControl.UpdateDisplayRect(
                new RectangleF(
                    MathHelper.Lerp(InitialPosition.X, FinalPosition.X, TransitionPosition),
                    MathHelper.Lerp(InitialPosition.Y, FinalPosition.Y, TransitionPosition),
                    MathHelper.Lerp(InitialScale.X, FinalScale.X, TransitionPosition),
                    MathHelper.Lerp(InitialScale.Y, FinalScale.Y, TransitionPosition)
                    ));
            // Alpha follows the transition, so the grid is invisible at 0 and opaque at 1.
            MainControl.SetAlphaMultiplier(TransitionPosition);
        }

        public override void Back(bool doCursorMoveLogic = true)
        {
            // Stops a second Back during the exit from queuing removal again or replaying the
            // sound.
            if (TransitionState != ScreenTransitionState.Exiting)
            {
                GameScreenManager.RemoveScreen(this);
                AudioManager.PlaySound(SBType.UI, "infoBack");
            }
        }

        public override void OnVisibilityGain()
        {
            base.OnVisibilityGain();
            UIManager.Cursor.Hide();
            UIManager.Cursor.AddControlToManager();
        }

        public override void OnTransitionInComplete()
        {
            base.OnTransitionInComplete();
            ResetCursorOverState();
            if (AutoCursorFocus != null)
            {
                UIManager.Cursor.SetPosition(AutoCursorFocus.DisplayRectangle.CenterX, AutoCursorFocus.DisplayRectangle.CenterY, false);
            }
        }
        public override void OnBeginTransitionExit()
        {
            base.OnBeginTransitionExit();
            // Makes the screen manager unload the pop-up once the exit transition finishes, which
            // triggers the Unload cleanup.
            this.UnloadOnExit = true;
        }
        #endregion
        /// <summary>
        /// Swaps the body at run time. The active layer is switched to the grid's layer while the
        /// new body is added, then restored, so the body is registered on the pop-up's layer.
        /// </summary>
        public void SetBody(UIControl body)
        {
            if (Body != null)
            {
                Body.RemoveControlFromManager();
                Body = null;
            }

            byte origIndex = UIManager.ActiveLayerIndex;
            UIManager.ActiveLayerIndex = MainControl.LayerIndex;
            Body = body;
            (MainControl as UIGrid).AddUIControl(0, 0, Body);
            OverrideOwningScreenOfBody();
            SmartDetectAutoCursorFocus();
            Body.SetUIPopUpScreenOwnerLogic(this);

            // Passing the grid's own rectangle re-lays out the children so the new body gets its
            // cell's size.
            MainControl.UpdateDisplayRect(MainControl.DisplayRectangle);
            UIManager.ActiveLayerIndex = origIndex;
        }

        /// <summary>
        /// Walks up through Parent, removing each pop-up with shortened transition times. The
        /// recursion stops at the first screen whose Parent is null, and that screen is not
        /// removed.
        /// </summary>
        public override void RemovePopUpHierarchy()
        {
            if (Parent != null)
            {
                SetTransitionTimes(0.5f / 30);
                RemoveAndTransitionTo();
                Parent.RemovePopUpHierarchy();
            }
        }

        public float GetEscapeSpeed()
        {
            // The rectangle's escape speed, based on cursor position, mouse movement and the
            // allowed edges, scaled by AutoTransSpeedMod.
            return AutoTransSpeedMod * MainControl.DisplayRectangle.GetEscapeSpeed(UIManager.Cursor.Position, SKeyboard.MouseDelta, TransitionEdges);
        }

        public UIPopUpScreen SetTransitionEdges(params EdgeType[] edges)
        {
            TransitionEdges = edges;
            return this;
        }
        /// <summary>
        /// Adds an edge for each direction in which the final rectangle lies beyond the start by
        /// more than epsilon. For example, a start Bottom of 1.5 and a final Bottom of 0.75 give
        /// 0.75, so Bottom is added, while equal Right values add nothing.
        /// </summary>
        public void SmartTransitionEdges()
        {
            List<EdgeType> edges = new List<EdgeType>();
            RectangleF initDR = new RectangleF(InitialPosition, InitialScale);
            RectangleF finalDR = new RectangleF(FinalPosition, FinalScale);
            float epsilon = MathUtil.Epsilon;
            if (finalDR.Right - initDR.Right > epsilon)
            {
                edges.Add(EdgeType.Right);
            }
            if (initDR.Left - finalDR.Left > epsilon)
            {
                edges.Add(EdgeType.Left);
            }
            if (initDR.Bottom - finalDR.Bottom > epsilon)
            {
                edges.Add(EdgeType.Bottom);
            }
            if (finalDR.Top - initDR.Top > epsilon)
            {
                edges.Add(EdgeType.Top);
            }
            TransitionEdges = edges.ToArray();

            // A pop-up with a body and one of these five buttons gets no edges at all.
            if (Body != null && Buttons != null && (Buttons.ContainsKey("Close") || Buttons.ContainsKey("Cancel") || Buttons.ContainsKey("Back")
                || Buttons.ContainsKey("Okay") || Buttons.ContainsKey("No")))
            {
                TransitionEdges = new EdgeType[] { };
            }
        }

        public UIPopUpScreen SetAutoTransSpeed(float speed)
        {
            AutoTransSpeedMod = speed;
            return this;
        }

        /// <summary>
        /// Re-sets each label's current text in the new font. Buttons must not be null here.
        /// </summary>
        public UIPopUpScreen ChangeButtons(UIFont newFont, bool isVertical = false)
        {
            foreach (string key in Buttons.Keys)
            {
                UILabel button = Buttons[key];
                button.IsFontVertical = isVertical;
                button.SetText(button.Text, newFont);
            }
            return this;
        }
        public UIPopUpScreen SetRemoveLogic(VoidDelegate onRemove)
        {
            OnRemoveLogic = onRemove;
            return this;
        }
        public bool IsActivePopUp()
        {
            // True only once the pop-up has fully transitioned in, is active, and is the manager's
            // current pop-up.
            return TransitionPosition == 1f && TransitionState == ScreenTransitionState.Active && GameScreenManager.ActivePopUp == this;
        }
    }
}
