/*
 * Defines the base lifecycle for screens held by GameScreenManager. Each screen owns its own
 * ContentManager and tracks a 0-to-1 position for entering and exiting. It keeps a separate
 * position for moving between foreground and background, and holds a parent/child tree of related
 * screens. The manager's Screens list doubles as the layer stack, with layer 0 at the end of the
 * list, and the layer helpers swap or move entries in that list directly. Starting a transition
 * back-dates its start time, so a reversal resumes from the current position instead of jumping.
 * Unloading removes children, hands queued screens to the manager and disposes the content
 * manager, so Refresh creates a new one before loading again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Networking;
using CydeTia.Util;

namespace CydeTia.GameStateManagement
{
    public abstract class GameScreen
    {
		#region Attributes

		public string Name;
		public GameScreen Parent;

        public List<GameScreen> Children = new List<GameScreen>(0);

		public UIControl MainControl;
		public UIControl LastSelectedControl;
		public UIControl TransitionCompleteDefaultFocus;

		public ScreenTransitionState TransitionState;
		public float TransitionInDuration;
		public float TransitionOutDuration;
		public float TransitionStartTime;
		/// <summary>
		/// Progress of entering or leaving; an exit that starts from the fully shown Active state
		/// begins at 1, so 1 means fully in.
		/// </summary>
		public float TransitionPosition;

		public ScreenLayerTransitionState LayerTransitionState;
		public float ToForegroundDuration;
		public float ToBackgroundDuration;
		public float LayerChangeTime;
		/// <summary>
		/// Progress of the foreground/background move; a move to the background from Active starts
		/// at 1, and a move to the foreground from Active starts at 0.
		/// </summary>
		public float LayerChangePosition;

		public bool HasFocus;
		public ScreenVisibilityState Visibility;

		public bool IsVisibleInBackground = true;
		public bool IsForegroundExclusive = true;
		public bool IsOpaque;
		public bool IsLoaded;
		public bool IsVisible;
		public bool AutoTransitionOnAdd;
		/// <summary>
		/// When true, a screen that begins exiting while not in the manager is unloaded at once,
		/// and the value is pushed down to children that exit with it.
		/// </summary>
		public bool UnloadOnExit = true;

		public ScreenUpdatePriority UpdatePriority;
		public ScreenInputPriority InputPriority;

		/// <summary>
		/// Distance from the top of GameScreenManager.Screens: layer 0 is the last element and
		/// layer L sits at index Count - L - 1, which every layer helper below relies on.
		/// </summary>
		public int Layer;
		public bool InManager;

		public ContentManager Content;

		/// <summary>
		/// Screens handed to GameScreenManager.AddScreen when this screen unloads; Unload empties
		/// the list as it adds them.
		/// </summary>
		public List<GameScreen> ScreensToAddOnUnload = new List<GameScreen>(0);

		public VoidDelegate OnTransitionInCompleteLogic;
		public VoidDelegate OnExitLogic;
		public VoidDelegate OnRemoveLogic;

        /// <summary>
        /// Game time of the last OnExitLogic call; starting at float.MinValue lets the first exit
        /// through.
        /// </summary>
        private float TimeOfLastExit = float.MinValue;

		#endregion

		#region Constructors & FrameWork Code

		public GameScreen(string name, float transitionInDuration, float transitionOutDuration, float toForegroundDuration, float toBackgroundDuration, ScreenUpdatePriority updatePriority, ScreenInputPriority inputPriority, bool autoTransitionOnAdd)
        {
			this.Name = name;
			// A zero or negative duration argument is stored as 0.000001 instead, so every
			// duration starts out positive.
			this.TransitionInDuration = Math.Max(transitionInDuration, 0.000001f);
			this.TransitionOutDuration = Math.Max(transitionOutDuration, 0.000001f);
			this.ToForegroundDuration = Math.Max(toForegroundDuration, 0.000001f);
			this.ToBackgroundDuration = Math.Max(toBackgroundDuration, 0.000001f);
			this.UpdatePriority = updatePriority;
			this.InputPriority = inputPriority;
			this.AutoTransitionOnAdd = autoTransitionOnAdd;

			// Every screen gets its own ContentManager here, which Unload later disposes.
			this.InitContent();
		}

		public virtual void Update() { }

		public virtual void UpdateTransition() { }

		public virtual void UpdateLayerTransition() { }

		public virtual void HandleInput() { }

		public virtual void Draw() { }

		public virtual void Load()
		{
			this.IsLoaded = true;
		}

		public virtual void Unload()
		{
			// Children are removed from the manager before the list is cleared, because afterward
			// this screen no longer holds references to reach them.
			this.RemoveFromParent();

			this.RemoveChildrenFromManager();

			this.Children.Clear();

			this.LastSelectedControl = null;
			this.TransitionCompleteDefaultFocus = null;

			// Walks backward so RemoveAt never shifts an unvisited entry; as a result queued
			// screens are added last-first, e.g. a list [A, B] adds B, then A.
			for (int i = this.ScreensToAddOnUnload.Count - 1; i >= 0; i--)
			{
				GameScreenManager.AddScreen(this.ScreensToAddOnUnload[i]);

				this.ScreensToAddOnUnload.RemoveAt(i);
			}

			// The content manager is disposed, not just unloaded, so a screen that loads again
			// needs InitContent first, as Refresh does.
			Content.Unload();
			Content.Dispose();

			this.IsLoaded = false;
		}

		public virtual void SetScreensToAddOnUnload(params GameScreen[] gameScreens) 
		{
			// Replaces, rather than appends to, any screens already queued.
			ScreensToAddOnUnload = gameScreens.ToList();
		}

		public virtual void OnBeginTransitionExit()
		{
			// A screen in the manager plays an exit transition; one outside it has nothing to
			// animate and is unloaded at once if it unloads on exit.
			if (this.InManager)
			{
				if (this.IsVisible)
				{
					// Mid-transition, the start time is back-dated so the exit resumes from the
					// current position: with TransitionPosition 0.75 and a 0.5 s exit, the start
					// is now minus 0.125 s, the share of the exit already covered.
					if (this.TransitionState != ScreenTransitionState.Active)
						this.TransitionStartTime = ClientManager.TotalGameTimeSeconds - ((1 - this.TransitionPosition) * this.TransitionOutDuration);
					else
					{
						this.TransitionStartTime = ClientManager.TotalGameTimeSeconds;
						this.TransitionPosition = 1;
					}
				}
				else
				{
					// An invisible screen is treated as already fully out: position 0 and a start
					// time one full exit duration ago.
					this.TransitionPosition = 0;
					this.TransitionStartTime = ClientManager.TotalGameTimeSeconds - this.TransitionOutDuration;
				}

				this.TransitionState = ScreenTransitionState.Exiting;
				this.UpdateTransition();
			}
			else if (UnloadOnExit && IsLoaded)
				Unload();

			// Children in the manager exit along with this screen and inherit its UnloadOnExit
			// setting.
			for (int i = 0; i < this.Children.Count; i++)
			{
				if (this.Children[i].InManager)
				{
					this.Children[i].UnloadOnExit = this.UnloadOnExit;
					this.Children[i].OnBeginTransitionExit();
				}
			}

			// Every child, whether in the manager or not, is then asked to delete its pop-up, from
			// the last child to the first.
			for (int i = this.Children.Count - 1; i >= 0; i--)
				this.Children[i].DeletePopUp();
		}

		public virtual void OnBeginTransitionIn()
		{
			// This value stands when restarting from Active; when resuming, the next line
			// overwrites it.
			this.TransitionStartTime = ClientManager.TotalGameTimeSeconds;

			// A screen caught mid-transition resumes from its current position: with
			// TransitionPosition 0.4 and a 0.5 s entry, the start is back-dated 0.2 s. An Active
			// screen restarts from position 0.
			if (this.TransitionState != ScreenTransitionState.Active)
				this.TransitionStartTime = ClientManager.TotalGameTimeSeconds - (this.TransitionPosition * this.TransitionInDuration);
			else
				this.TransitionPosition = 0;

			this.TransitionState = ScreenTransitionState.In;
			this.UpdateTransition();
		}

		public virtual void OnTransitionInComplete()
		{
			if (OnTransitionInCompleteLogic != null)
				OnTransitionInCompleteLogic();
		}

		public virtual void OnExit()
		{
            // Runs OnExitLogic at most once per game-time value, so a second OnExit at the same
            // TotalGameTimeSeconds does nothing.
            if(OnExitLogic != null && ClientManager.TotalGameTimeSeconds != TimeOfLastExit)
            {
                TimeOfLastExit = ClientManager.TotalGameTimeSeconds;
				OnExitLogic();
            }
		}

		public virtual void OnCovered()
		{
		}

		public virtual void OnMoveToBackground()
		{
			LayerChangeTime = ClientManager.TotalGameTimeSeconds;

			// Same resume rule as the exit transition: mid-move, the change time is back-dated by
			// the part already covered, and from Active the move starts at position 1.
			if (LayerTransitionState != ScreenLayerTransitionState.Active)
				LayerChangeTime = ClientManager.TotalGameTimeSeconds - ((1 - LayerChangePosition) * ToForegroundDuration);
			else
				LayerChangePosition = 1;

			LayerTransitionState = ScreenLayerTransitionState.ToBackground;
			UpdateLayerTransition();
		}

		public virtual void OnBecomeBackground()
		{
		}

		public virtual void OnMoveToForeground()
		{
			LayerChangeTime = ClientManager.TotalGameTimeSeconds;

			// Mirror of OnMoveToBackground: mid-move it resumes from LayerChangePosition, and from
			// Active it starts at 0.
			if (LayerTransitionState != ScreenLayerTransitionState.Active)
				LayerChangeTime = ClientManager.TotalGameTimeSeconds - (LayerChangePosition * ToForegroundDuration);
			else
				LayerChangePosition = 0;

			LayerTransitionState = ScreenLayerTransitionState.ToForeground;
			UpdateLayerTransition();
		}

		public virtual void OnBecomeForeground()
		{
		}

		public virtual void OnVisibilityGain()
		{
			this.IsVisible = true;
		}

		public virtual void OnVisibilityLoss()
		{
			this.IsVisible = false;
		}

		public virtual void OnFocusGain()
		{
		}

		public virtual void OnFocusLost()
		{
		}

		public virtual void OnRemove()
		{
			if (OnRemoveLogic != null)
				OnRemoveLogic();
		}

		#endregion

		#region Functions

		public void MoveUpOneLayer()
		{
			// Layer 0 is already the top. The screen one layer up sits at index Count - Layer;
			// e.g. with 5 screens and Layer 2, this one is at index 2 and swaps with index 3.
			if (Layer != 0)
				SwapLayersWith(GameScreenManager.Screens[GameScreenManager.Screens.Count - Layer]);
		}

		public void MoveDownOneLayer()
		{
			// The bottom layer is Count - 1; the screen one layer down sits at index Count - Layer
			// - 2.
			if (Layer != GameScreenManager.Screens.Count - 1)
				SwapLayersWith(GameScreenManager.Screens[GameScreenManager.Screens.Count - Layer - 2]);
		}

		public void SwapLayersWith(GameScreen screen)
		{
			// Both screens must be in the manager; the swap exchanges their slots in Screens, with
			// each slot index computed from the screens' Layer values.
			if (screen.InManager && InManager)
			{
				GameScreen temp = GameScreenManager.Screens[GameScreenManager.Screens.Count - screen.Layer - 1];
				GameScreenManager.Screens[GameScreenManager.Screens.Count - screen.Layer - 1] = this;
				GameScreenManager.Screens[GameScreenManager.Screens.Count - this.Layer - 1] = temp;
			}
		}

		public void SwapWithTopLayer()
		{
			// The top of the stack is the last element of Screens.
			if (Layer != 0 && GameScreenManager.Screens.Count > 0)
				SwapLayersWith(GameScreenManager.Screens[GameScreenManager.Screens.Count - 1]);
		}

		public void MoveScreenToTop()
		{
			if (InManager)
			{
				// Removing and then re-adding places this screen at the end of Screens, which is
				// layer 0.
				GameScreenManager.Screens.Remove(this);
				GameScreenManager.Screens.Add(this);
			}
		}

		public void MoveScreenToBottom()
		{
			if (InManager)
			{
				// Rebuilds Screens with this screen first, as the bottom layer, and the rest in
				// their previous order.
				if (this.Layer != GameScreenManager.Screens.Count - 1)
				{
					GameScreenManager.Screens.Remove(this);

					GameScreen[] temp = GameScreenManager.Screens.ToArray();

					GameScreenManager.Screens.Clear();
					GameScreenManager.Screens.Add(this);

                    for (int i = 0; i < temp.Length; i++)
						GameScreenManager.Screens.Add(temp[i]);
				}
			}
		}

		public virtual void RemoveAndTransitionTo(params GameScreen[] screens)
		{
			// Forces UnloadOnExit and queues the given screens, which Unload hands to the manager.
			UnloadOnExit = true;
			ScreensToAddOnUnload = screens.ToList();
			GameScreenManager.RemoveScreen(this);
		}

		public void AddChildren(params GameScreen[] screens)
		{
			for (int i = 0; i < screens.Length; i++)
			{
				// Duplicates are skipped; each new child's Parent is pointed at this screen.
				if (!Children.Contains(screens[i]))
				{
					screens[i].Parent = this;
					this.Children.Add(screens[i]);
				}
			}
		}

		public void RemoveChildrenFromManager()
		{
			// Walking backward keeps the loop valid even if a removal shrinks Children.
			for (int i = this.Children.Count - 1; i >= 0; i--)
				GameScreenManager.ImmediateRemoveScreen(this.Children[i]);
		}

		public void LoadChildren()
		{
			for (int i = 0; i < this.Children.Count; i++)
			{
				// Only children not yet loaded are loaded, so calling this twice reloads nothing.
				if (!this.Children[i].IsLoaded)
					this.Children[i].Load();
			}
		}

		public void ClearChildren()
		{
			for (int i = this.Children.Count - 1; i >= 0; i--)
			{
				// Unlike Unload, this clears each child's Parent link and leaves the manager
				// alone.
				this.Children[i].Parent = null;
				this.Children.RemoveAt(i);
			}
		}

		public void RemoveFromParent()
		{
			if (Parent != null)
			{
				if (Parent.Children.Contains(this))
					Parent.Children.Remove(this);

				Parent = null;
			}
		}

		public bool CanRecieveInput()
		{
			// Both focus-based priorities give the same answer here: input only while focused.
			// Unknown values get no input.
			switch (InputPriority)
			{
				case ScreenInputPriority.Never: return false;
				case ScreenInputPriority.Always: return true;
				case ScreenInputPriority.IfFocused: return this.HasFocus;
				case ScreenInputPriority.IfFocusedAllowBubbleDown: return this.HasFocus;
				default: return false;
			}
		}

		public virtual void DeletePopUp() { }

		public void InitContent()
		{
			// A separate ContentManager per screen shares the game's services and root directory,
			// so this screen's assets can be unloaded on their own.
			this.Content = new ContentManager(ClientManager.Game.Services);
			this.Content.RootDirectory = ClientManager.Game.Content.RootDirectory;
		}

		public void SetTransitionTimes(float time)
		{
			this.TransitionInDuration = time;
			this.TransitionOutDuration = time;
			this.ToForegroundDuration = time;
			this.ToBackgroundDuration = time;
		}

		public virtual void RemovePopUpHierarchy() { }

		public virtual void Refresh()
		{
			// Unload clears Parent and disposes Content, so the parent is saved first and a fresh
			// ContentManager is created before Load. Unload also removes children from the manager
			// and adds any queued ScreensToAddOnUnload.
			if (IsLoaded)
			{
				GameScreen oldParent = Parent;

				Unload();
				InitContent();
				Load();

				if (this.InManager)
					MainControl.AddControlToManager();

				// Reapplies the current positions so the rebuilt controls match where the
				// transitions had reached.
				UpdateLayerTransition();
				UpdateTransition();

				if (oldParent != null)
					oldParent.AddChildren(this);
			}
		}

		public GameScreen RecurseToParent()
		{
			// Follows Parent links up to the root screen; a screen with no parent returns itself.
			if (Parent != null)
				return Parent.RecurseToParent();
			else
				return this;
		}

		#endregion
	}
}
