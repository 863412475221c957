/*
 * Runs a stack of game screens in which the last entry of Screens is the top layer. Update walks a
 * copy of that stack from top to bottom to assign layer, visibility, input focus and per-screen
 * input and update calls, then walks it bottom to top to advance enter, exit and layer-change
 * animations and to drop screens whose exit has finished. AddScreen, AddScreenToBottom and
 * RemoveScreen only set a screen's state; the actual removal happens in a later Update. The pop-up
 * helpers build UIPopUpScreen instances on top of this stack, and an optional cursor-driven rule
 * closes the active pop-up.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Util.DataStructures;


namespace CydeTia.GameStateManagement
{
    public static partial class GameScreenManager
    {
        /// <summary>
        /// Key looked up in the "Game" string options; the automatic pop-up close only runs while
        /// its value is "On".
        /// </summary>
        public const string AutoUITransition = "Auto UI Transition";
        /// <summary>
        /// Rate handed to MathUtil.Ease each frame to pull AutoTransitionAmount back toward 0.
        /// </summary>
        private const float AutoTransitionEase = 0.005f;
        /// <summary>
        /// Once AutoTransitionAmount exceeds this, the active pop-up is closed.
        /// </summary>
        private const float AutoTransitionThreshold = 100f;

        public static LoadScreen ActiveLoadScreen;
        public static GameplayScreen ActiveGameplayScreen;

        public static UIPopUpScreen ActivePopUp;
        /// <summary>
        /// Per-frame accumulated escape speed of the active pop-up; reset to 0 on close.
        /// </summary>
        private static float AutoTransitionAmount;

        private static UIPopUpScreen FriendJoinPop;
        private static UIList FriendJoinList;

        public static void Update()
        {
            // handledInput stops focus being handed further down once an IfFocused screen takes
            // it; the two covered flags split the stack into foreground, background and covered
            // bands as the loop goes down.
            bool handledInput = false;
            bool coveredByOpaque = false;
            bool coveredDueToForeGroundExclusion = false;

            //create a copy of the list of all screens
            TempScreens.Clear();
            // Screens is iterated through this copy because the exit handling below removes
            // entries from Screens mid-loop.
            for (int i = 0; i < Screens.Count; i++)
                TempScreens.Add(Screens[i]);

            #region Determine screen Visibility, HasFocus, and graphics/input handling order
            int newIndex = 0;
            // Top to bottom, so Layer 0 is the topmost screen.
            for (int i = TempScreens.Count - 1; i >= 0; i--)
            {
                TempScreens[i].Layer = newIndex++;

                //Assign visiblity state
                if (!coveredDueToForeGroundExclusion)
                {
                    // Screens above and including the first foreground-exclusive screen are put
                    // into the foreground. Opacity has no effect in this band, so without an
                    // exclusive screen the whole stack stays foreground.
                    if (TempScreens[i].Visibility != ScreenVisibilityState.Foreground && TempScreens[i].LayerTransitionState != ScreenLayerTransitionState.ToForeground)
                    {
                        TempScreens[i].OnMoveToForeground();
                        if (TempScreens[i].Visibility <= ScreenVisibilityState.Background && !TempScreens[i].IsVisible)
                            TempScreens[i].OnVisibilityGain();
                    }
                    if (TempScreens[i].IsForegroundExclusive)
                        coveredDueToForeGroundExclusion = true;
                }
                else if (!coveredByOpaque)
                {
                    // Below an exclusive screen, screens stay in the background until an opaque
                    // screen has been passed; only background-visible screens regain visibility
                    // here.
                    if (TempScreens[i].Visibility != ScreenVisibilityState.Background && TempScreens[i].LayerTransitionState != ScreenLayerTransitionState.ToBackground)
                    {
                        TempScreens[i].OnMoveToBackground();
                        if (TempScreens[i].Visibility <= ScreenVisibilityState.Background && TempScreens[i].IsVisibleInBackground && !TempScreens[i].IsVisible)
                            TempScreens[i].OnVisibilityGain();
                    }
                }
                else
                {
                    // Everything under both an exclusive and an opaque screen is marked Covered
                    // and loses visibility.
                    if (TempScreens[i].Visibility > ScreenVisibilityState.Background && TempScreens[i].IsVisible)
                        TempScreens[i].OnVisibilityLoss();

                    if (TempScreens[i].Visibility != ScreenVisibilityState.Covered)
                        TempScreens[i].OnCovered();

                    TempScreens[i].Visibility = ScreenVisibilityState.Covered;
                }

                //Determine Opacity
                if (TempScreens[i].IsOpaque)
                    coveredByOpaque = true;

                //Assign Input focus
                if (!handledInput && TempScreens[i].InputPriority != ScreenInputPriority.Never && TempScreens[i].TransitionState != ScreenTransitionState.Exiting)
                {
                    // Focus goes to the topmost non-Never, non-exiting screens. An IfFocused
                    // screen takes it and ends the chain, while IfFocusedAllowBubbleDown takes it
                    // and lets the next screen down have it too.
                    if (!TempScreens[i].HasFocus)
                        TempScreens[i].OnFocusGain();
                    TempScreens[i].HasFocus = true;
                    if (TempScreens[i].InputPriority == ScreenInputPriority.IfFocused)
                        handledInput = true;
                }
                else if (TempScreens[i].InputPriority != ScreenInputPriority.Always)
                {
                    // Always screens keep whatever HasFocus they had; every other screen below the
                    // chain, or exiting, or Never, loses focus.
                    if (TempScreens[i].HasFocus)
                        TempScreens[i].OnFocusLost();
                    TempScreens[i].HasFocus = false;
                }

                //Handle input
                if (TempScreens[i].TransitionState != ScreenTransitionState.Exiting)
                    switch (TempScreens[i].InputPriority)
                    {
                        // Always-priority screens get input even without focus, but never while
                        // exiting.
                        case ScreenInputPriority.Always:
                            TempScreens[i].HandleInput();
                            break;
                        case ScreenInputPriority.IfFocused:
                            if (TempScreens[i].HasFocus)
                                TempScreens[i].HandleInput();
                            break;
                        case ScreenInputPriority.IfFocusedAllowBubbleDown:
                            if (TempScreens[i].HasFocus)
                                TempScreens[i].HandleInput();
                            break;
                    }

                //Update screens
                switch (TempScreens[i].UpdatePriority)
                {
                    // Update runs in the same top-to-bottom pass, after focus and visibility are
                    // settled for that screen.
                    case ScreenUpdatePriority.Always:
                        TempScreens[i].Update();
                        break;
                    case ScreenUpdatePriority.IfVisible:
                        if (TempScreens[i].Visibility > ScreenVisibilityState.Background)
                            TempScreens[i].Update();
                        break;
                    case ScreenUpdatePriority.IfFocused:
                        if (TempScreens[i].HasFocus)
                            TempScreens[i].Update();
                        break;
                    case ScreenUpdatePriority.IfForeground:
                        if (TempScreens[i].Visibility == ScreenVisibilityState.Foreground)
                            TempScreens[i].Update();
                        break;
                }
            }
            #endregion
            #region Happens afterwards: Screen Transitions

            // Bottom to top this time; animation progress depends only on elapsed game time, not
            // on the order.
            for (int i = 0; i < TempScreens.Count; i++)
            {
                //update changing
                switch (TempScreens[i].TransitionState)
                {
                    case ScreenTransitionState.In:
                        // Progress is elapsed time over duration, clamped at 1; e.g. 0.25 s into a
                        // 0.5 s entry gives 0.5. Reaching exactly 1 completes the entry.
                        TempScreens[i].TransitionPosition = Math.Min((ClientManager.TotalGameTimeSeconds - TempScreens[i].TransitionStartTime) / TempScreens[i].TransitionInDuration, 1);
                        TempScreens[i].UpdateTransition();
                        if (TempScreens[i].TransitionPosition == 1)
                        {
                            TempScreens[i].OnTransitionInComplete();
                            TempScreens[i].TransitionState = ScreenTransitionState.Active;
                        }
                        break;
                    case ScreenTransitionState.Exiting:
                        // Counts down from 1 to 0; e.g. 0.3 s into a 0.6 s exit gives 0.5. At 0
                        // the screen is finished and taken out of the manager.
                        TempScreens[i].TransitionPosition = Math.Max(1f - ((ClientManager.TotalGameTimeSeconds - TempScreens[i].TransitionStartTime) / TempScreens[i].TransitionOutDuration), 0);
                        TempScreens[i].UpdateTransition();
                        if (TempScreens[i].TransitionPosition == 0)
                        {
                            TempScreens[i].OnExit();
                            // Unload on this path happens only when UnloadOnExit is set, unlike
                            // ImmediateRemoveScreen.
                            if (TempScreens[i].IsLoaded && TempScreens[i].UnloadOnExit)
                                TempScreens[i].Unload();
                            TempScreens[i].TransitionState = ScreenTransitionState.Active;
                            TempScreens[i].InManager = false;
                            TempScreens[i].IsVisible = false;
                            Screens.Remove(TempScreens[i]);
                            TempScreens[i].OnRemove();
                            // Skips the layer transition for a screen that has just been removed.
                            continue;
                        }
                        break;
                }
                switch (TempScreens[i].LayerTransitionState)
                {
                    case ScreenLayerTransitionState.ToForeground:
                        // Same timing scheme as the entry animation, but measured from
                        // LayerChangeTime. Visibility only becomes Foreground once the change
                        // reaches 1.
                        TempScreens[i].LayerChangePosition = Math.Min((ClientManager.TotalGameTimeSeconds - TempScreens[i].LayerChangeTime) / TempScreens[i].ToForegroundDuration, 1);
                        TempScreens[i].UpdateLayerTransition();
                        if (TempScreens[i].LayerChangePosition == 1)
                        {
                            TempScreens[i].OnBecomeForeground();
                            TempScreens[i].LayerTransitionState = ScreenLayerTransitionState.Active;
                            TempScreens[i].Visibility = ScreenVisibilityState.Foreground;
                        }
                        break;
                    case ScreenLayerTransitionState.ToBackground:
                        // Runs from 1 down to 0; Visibility becomes Background only at 0.
                        TempScreens[i].LayerChangePosition = Math.Max(1f - ((ClientManager.TotalGameTimeSeconds - TempScreens[i].LayerChangeTime) / TempScreens[i].ToBackgroundDuration), 0);
                        TempScreens[i].UpdateLayerTransition();
                        if (TempScreens[i].LayerChangePosition == 0)
                        {
                            TempScreens[i].OnBecomeBackground();
                            TempScreens[i].LayerTransitionState = ScreenLayerTransitionState.Active;
                            TempScreens[i].Visibility = ScreenVisibilityState.Background;
                        }
                        break;
                }
            }

            if (PopUps.Count > 0)
            {
                // The first entry of PopUps becomes the active pop-up, overriding any value set by
                // AddScreen during this frame.
                ActivePopUp = PopUps.First();
            }
            else
            {
                ActivePopUp = null;
            }

            // Runs after transitions so it acts on the pop-up just chosen.
            DoAutoTransitionLogic();

            #endregion
        }

        private static void DoAutoTransitionLogic()
        {
            // Only applies with a keyboard-and-mouse UI controller, the primary controller not
            // focused, an active cursor and the option set to "On".
            if (InputManager.UIController != null && InputManager.UIController.Index == SPlayerIndex.KeyboardAndMouse
                && !(InputManager.PrimaryControllerHasFocus) && UIManager.Cursor.IsActive
                && (OptionsManager.Strings["Game"][AutoUITransition] == "On"))
            {
                if (ActivePopUp != null)
                {
                    // GetEscapeSpeed is added each frame. If it keeps the total above the
                    // per-frame easing, the pop-up closes once the total passes 100.
                    AutoTransitionAmount += ActivePopUp.GetEscapeSpeed();
                    if (AutoTransitionAmount > AutoTransitionThreshold)
                    {
                        // PopUpCreator is cleared before Back, and cursor-over state is reset when
                        // the pop-up finishes exiting. Note that += keeps any existing exit
                        // handler.
                        ActivePopUp.PopUpCreator = null;
                        ActivePopUp.Back(true);
                        ActivePopUp.OnExitLogic += UIManager.ResetCursorOvers;
                        AutoTransitionAmount = 0;
                    }
                }
                // Runs every qualifying frame, even with no pop-up, so leftover amount decays
                // instead of carrying over to the next pop-up.
                MathUtil.Ease(ref AutoTransitionAmount, 0, AutoTransitionEase);
            }
        }

        public static void Draw()
        {
            // Drawn bottom to top in list order so higher screens paint over lower ones; only
            // screens ranked above Background are drawn.
            for (int i = 0; i < Screens.Count; i++)
                if (Screens[i].Visibility > ScreenVisibilityState.Background)
                    Screens[i].Draw();
        }

        public static void AddScreen(GameScreen screen)
        {
            // Loads on first add; a screen that is already loaded is not loaded again.
            if (!screen.IsLoaded)
                screen.Load();
            if (!screen.InManager)
            {
                // New screens go to the top of the stack; a screen already in the manager is moved
                // to the top instead of being added twice.
                Screens.Add(screen);
                screen.InManager = true;
            }
            else
                screen.MoveScreenToTop();

            // Undetermined makes the next Update treat the screen as not yet foreground or
            // background, so its move callbacks run again.
            screen.Visibility = ScreenVisibilityState.Undetermined;
            if (screen.AutoTransitionOnAdd)
            {
                screen.OnBeginTransitionIn();
                // A pop-up becomes active immediately so input in the same frame sees it.
                if (screen is UIPopUpScreen)
                    ActivePopUp = screen as UIPopUpScreen;
            }
            else
                screen.TransitionState = ScreenTransitionState.Active;
        }

        public static void AddScreenToBottom(GameScreen screen)
        {
            if (!screen.IsLoaded)
                screen.Load();
            if (!screen.InManager)
            {
                Screens.Add(screen);
                screen.InManager = true;
            }
            // Called whether or not the screen was just appended, so a new screen is first added
            // at the top and then moved down.
            screen.MoveScreenToBottom();

            screen.Visibility = ScreenVisibilityState.Undetermined;
            if (screen.AutoTransitionOnAdd)
                screen.OnBeginTransitionIn();
            else
                screen.TransitionState = ScreenTransitionState.Active;
        }

        public static void RemoveScreen(GameScreen screen)
        {
            // Only starts the exit animation; Update removes the screen once its
            // TransitionPosition reaches 0. Does nothing for a screen not in the manager.
            if (screen.InManager)
            {
                screen.TransitionStartTime = ClientManager.TotalGameTimeSeconds;
                screen.TransitionState = ScreenTransitionState.Exiting;
                screen.OnBeginTransitionExit();
            }
        }

        public static void ImmediateRemoveScreen(GameScreen screen)
        {
            if (screen.InManager)
            {
                // Avoids a second OnBeginTransitionExit when RemoveScreen has already started the
                // exit.
                if (screen.TransitionState != ScreenTransitionState.Exiting)
                    screen.OnBeginTransitionExit();
                screen.OnExit();
            }
            // Unloads whenever loaded, regardless of UnloadOnExit.
            if (screen.IsLoaded)
                screen.Unload();

            // Reset and OnRemove run even for a screen that was not in the manager.
            screen.TransitionState = ScreenTransitionState.Active;
            screen.InManager = false;
            screen.IsVisible = false;
            Screens.Remove(screen);

            screen.OnRemove();
        }

        public static void ClearPopUps()
        {
            #region Determine a list of 'Leaves' of PopUps (PopUps with no children)
            List<UIPopUpScreen> popLeafs = new List<UIPopUpScreen>();
            // A leaf is a non-exiting pop-up with no child screens; its subtree can be torn down
            // without cutting off another pop-up.
            for (int i = Screens.Count - 1; i >= 0; i--)
                if (Screens[i] is UIPopUpScreen && Screens[i].TransitionState != ScreenTransitionState.Exiting && Screens[i].Children.Count == 0)
                    popLeafs.Add(Screens[i] as UIPopUpScreen);
            #endregion
            if (popLeafs.Count == 0)
                return;
            #region Order the 'Leaves' by layer
            // Sorted by descending LayerIndex so the first entry is removed first.
            popLeafs.Sort((a, b) => { return b.LayerIndex - a.LayerIndex; });
            #endregion
            #region Remove all 'Leaves'
            // Only the first leaf is removed now; the rest are chained so one hierarchy exits at a
            // time. With leaves A, B, C: A goes now, A's exit removes B, and B's exit removes C.
            popLeafs[0].RemovePopUpHierarchy();
            for (int i = 0; i < popLeafs.Count - 1; i++)
            { //each leaf removes the next one once it has exited
                // j is a fresh variable per iteration, so each lambda captures its own index
                // rather than the shared loop variable i.
                int j = i + 1; 
                // Plain assignment replaces any exit handler the leaf already had.
                popLeafs[i].OnExitLogic = () => { popLeafs[j].RemovePopUpHierarchy(); };
            }
            #endregion
        }

        public static UIPopUpScreen CreatePopUp(GameScreen creatingScreen, UIControl popUpBody, float buttonHeightRatio, bool buttonsAsColumns, UIControl popUpCreator, Vector2 initPos, Vector2 initScale, params string[] buttonLabels)
        {
            // Passes the start position and scale as the end values too, so the pop-up does not
            // move or scale while appearing.
            return CreatePopUp(creatingScreen, popUpBody, buttonHeightRatio, buttonsAsColumns, popUpCreator, initPos, initScale, initPos, initScale, buttonLabels);
        }
        public static UIPopUpScreen CreatePopUp(GameScreen creatingScreen, UIControl popUpBody, float buttonHeightRatio, bool buttonsAsColumns, UIControl popUpCreator, Vector2 initPos, Vector2 initScale, Vector2 finalPos, Vector2 finalScale, params string[] buttonLabels)
        {
            // The body is hidden before it is wrapped in the pop-up.
            if (popUpBody != null)
                popUpBody.Hide();
            var screen = new UIPopUpScreen(popUpBody, buttonHeightRatio, buttonsAsColumns, initPos, initScale, finalPos, finalScale, buttonLabels);
            screen.PopUpCreator = popUpCreator;
            if (creatingScreen != null)
            {
                // The pop-up becomes a child of the creating screen, which makes that screen a
                // non-leaf for ClearPopUps, and its name gets the creator's name in brackets, e.g.
                // "X [Menu]".
                creatingScreen.AddChildren(screen);
                screen.Name = screen.Name + " [" + creatingScreen.Name + "]";
            }
            AddScreen(screen);
            return screen;
        }
        public static UIPopUpScreen CreatePopUp(GameScreen creatingScreen, UIControl popUpBody, float buttonHeightRatio, bool buttonsAsColumns, UIControl popUpCreator, RectangleF frame, params string[] buttonLabels)
        {
            // Grows from zero position and size to the given frame.
            return CreatePopUp(creatingScreen, popUpBody, buttonHeightRatio, buttonsAsColumns, popUpCreator, Vector2.Zero, Vector2.Zero, frame.TopLeft, frame.Size, buttonLabels);
        }

        public static UIPopUpScreen CreateOptionsScreen(GameScreen creatingScreen, UIControl popUpCreator, string autoTransitionToCategory = null)
        {
            // Outer layout with an 8% row and a 92% row in one column; the 8% row holds the
            // category tabs and the 92% row holds the frame.
            var tempGrid = new UIGrid(BlendType.Alpha, UIThemes.Dialogue, null, new GridDefinition[] { new GridDefinition(PartitionType.Row, .08f), new GridDefinition(PartitionType.Row, .92f), new GridDefinition(PartitionType.Column, 1f) });
            // One row with one slot fewer than the number of option categories, matching the
            // single "System" category skipped below.
            var grid = new UIGrid(BlendType.Alpha, UIThemes.Dialogue, 1, OptionsManager.Numbers.Keys.Count - 1, null);
            var frame = new UICanvas(null);
            var c = UIThemes.Dialogue.TextHighlight;
            // Faint highlight colour used for the frame's two rounded halves.
            c.A = (byte)25;
            frame.AddUIControl(0f, 0f, .5f, 1f, new UIGraphic(Alignment.Right, BlendType.Alpha, "RRHalf", c, c, null, true));
            frame.AddUIControl(.5f, 0f, .5f, 1f, new UIGraphic(Alignment.Left, BlendType.Alpha, "RRHalf", c, c, null, false));
            // Declared before the tab lambdas so they capture the variable; it is assigned below,
            // before any tab can be selected.
            UIPopUpScreen main = null;
            List<UIControl> controls = new List<UIControl>();
            Dictionary<string, UIControl> tabDictionary = new Dictionary<string, UIControl>();
            foreach (var category in OptionsManager.Numbers.Keys)
            {
                if (category == "System") continue;
                

                var cat = category;
                var label = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, category, false, creatingScreen as UIGameScreen);
                // "Key Binds" opens the control-binding pop-up; every other category opens the
                // generic options pop-up in the same frame.
                if (cat != "Key Binds")
                    label.OnSelectLogic = () => { CreateOptionsCategoryPopUp(label, frame, main, cat); };
                else
                    label.OnSelectLogic = () => { CreateControlCategoryPopUp(label, frame, main, cat); };
                controls.Add(label);
                tabDictionary.Add(cat, label);
            }
            grid.SetUIControls(controls.ToArray());
            tempGrid.SetUIControls(grid, frame);
            // Options window spans half the safe area's width and its full height, centred.
            main = CreatePopUp(creatingScreen, tempGrid, .075f, false, popUpCreator, UIManager.SafeArea.ScaleFromCenter(.5f, 1f)).
                SetTransitionEdges(); //no edges
            // Opens the named tab once the window has finished appearing; a name missing from the
            // dictionary, including "System", makes the indexer throw.
            if (autoTransitionToCategory != null)
                main.OnTransitionInCompleteLogic = () => { tabDictionary[autoTransitionToCategory].OnSelect(); };
            // Applies and saves option values when the window finishes exiting.
            main.OnExitLogic = () => { OptionsManager.UpdateValues(); OptionsManager.Save(); };
            return main;
        }
    }
}
