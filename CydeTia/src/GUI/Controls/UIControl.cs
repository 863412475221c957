using Microsoft.Xna.Framework;

using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Util;

using System;
using System.Collections.Generic;
using System.Linq;

namespace CydeTia.GUI.Controls
{
  /// <summary>
  /// Represents a rectangular UI Element.
  /// </summary>
  public abstract class UIControl : IVertexTransfer<VertexUIRect>, IValidCheck
  {
    #region Fields


      public int CursorWasOverPreviousFrame;
      public float AlphaMultiplier = 1;
      public UIGameScreen OwningScreen;
      public bool IsActive;
      public UIControl Parent;
      public UIEvent OnSelectLogic;
      public UIEvent OnInspectionLogic;
      public UIEvent OnCursorOverDelegate;
      public UIEvent OnCursorOutDelegate;


      public Alignment Alignment;
      public RectangleF DisplayRectangle;
      public VertexUIRect[] UIRectData;
      public BlendType Blend;
      public bool _ShouldDraw = true;
      public Color Tint;
      public Color TintCursorOver;
      public Color TintSelected;

      public bool IsContainer;
      public byte LayerIndex;
    #endregion

    #region CursorDelegates


      public virtual void OnCursorOver(bool isTriggeringControl)
      {
       

        if (isTriggeringControl)
        {
          // Only the control that detected the change is queued for the manager; controls told by
          // a container still retint but are not queued.
          UIManager.PendingCursorOvers.Enqueue(this);
          
        }
        SetCursorOverTint();
      }

       

    public virtual void OnCursorOut(bool isTriggeringControl)
    {
      
      if (isTriggeringControl)
      {
        UIManager.PendingCursorOuts.Enqueue(this);
      }
      
      SetCursorOutTint();
      // Reset so the next frame inside the rect raises cursor-over again.
      CursorWasOverPreviousFrame = 0;
      

    }

    /// <summary>
    /// Invokes the select logic if it is not null, otherwise invokes the inspection logic.
    /// </summary>
    public virtual void OnSelect()
    {
      // The manager and the owning screen are notified before the handler runs, so a handler that
      // closes the screen still sees this control recorded as last selected.
      UIManager.OnSelect(this);
      // OwningScreen must be set here; a disabled control (OwningScreen null) would throw if
      // selected.
      OwningScreen.LastSelectedControl = this;
      if (OnSelectLogic != null)
      {
        OnSelectLogic();
      }
      else if (OnInspectionLogic != null)
      {
        OnInspectionLogic();
      }

    }

    /// <summary>
    /// Invokes the inspection logic if it is not null.
    /// </summary>
    public virtual void OnInspection()
    {
      UIManager.OnInspection(this);

      if (OnInspectionLogic != null)
      {
        OnInspectionLogic();
      }
      
    }
    #endregion

      #region FrameTimeMethods


        /// <summary>
        /// Updates the state of this control. Derived classes should override this method to update analog values.
        /// </summary>
        public virtual void Update()
		    {}

      /// <summary>
      /// Draws properties of this control that cannot be represented by a signle primitive type. Must be called BEFORE SpriteBatch.Begin is invoked.
      /// </summary>
      public virtual void DrawSpecialCase()
      { 
      
      }

      /// <summary>
      /// Draws depth-masking information for god ray calculations
      /// </summary>
      public virtual void DrawGodRayDepth()
      {
      }
      #endregion

    #region BasicPropertyMethods


      /// <summary>
      /// Updates the center parameters of the render rectangle to match the specified rectangle.
      /// </summary>
      public virtual void UpdateDisplayRect(RectangleF rect)
      {
        DisplayRectangle = rect;
      
      }

      /// <summary>
      /// Updates the display rect relative to its parent, and applies an alignment offset.
      /// </summary>
      public virtual void UpdateDisplayRectRelativeToParent(float x, float y, float sizeX, float sizeY)
      {
      
        if (Parent != null)
        {
          RectangleF rect = new RectangleF();
          rect.Position.X = Parent.DisplayRectangle.Position.X + x * Parent.DisplayRectangle.Size.X;
          // Relative Y is measured downward from the parent's position, so positive y moves the
          // child down; e.g. parent at Y=100, height 50, y=0.2 gives Y=90.
          rect.Position.Y = Parent.DisplayRectangle.Position.Y - y * Parent.DisplayRectangle.Size.Y;
          rect.Size.X = sizeX * Parent.DisplayRectangle.Size.X;
          rect.Size.Y = sizeY * Parent.DisplayRectangle.Size.Y;

          UpdateDisplayRect(rect);
        }
      
      }

      /// <summary>
      /// Gets a rectangle such that the other can be maintained relative to the parent.
      /// </summary>
      /// <param name="other"></param>
      /// <returns></returns>
      public virtual RectangleF GetDisplayRectOfOtherControlRelativeToThisParent(UIControl other)
      {
        RectangleF rect = new RectangleF();
        if (Parent != null)
        {
          // Inverse of UpdateDisplayRectRelativeToParent; a parent with zero width or height gives
          // infinite or NaN results. With no parent the rect stays all zeros.
          rect.Position.X = (other.DisplayRectangle.Position.X - Parent.DisplayRectangle.Position.X) / Parent.DisplayRectangle.Size.X;
          rect.Position.Y = (Parent.DisplayRectangle.Position.Y - other.DisplayRectangle.Position.Y) / Parent.DisplayRectangle.Size.Y;

          rect.Size.X = other.DisplayRectangle.Size.X / Parent.DisplayRectangle.Size.X;
          rect.Size.Y = other.DisplayRectangle.Size.Y / Parent.DisplayRectangle.Size.Y;
        }

        return rect;
      }

      /// <summary>
      /// Checks whether the mouse cursor's position overlaps this control, and as a result invokes the cursor in and out events.
      /// </summary>
      /// <returns>1 if the cursor is over the rect of this control, else 0.</returns>
      public virtual int CheckCursorCollision(ref Vector2 cursorPosition)
      {
        if (!IsActive)
        {
          return 0;
        }

        int isCursorOver = 0;

        float cursorRelX = cursorPosition.X - DisplayRectangle.Position.X;
        // Y grows downward on screen here while the rect's Y origin is its top edge, hence parent
        // minus cursor; bounds are exclusive on all four sides.
        float cursorRelY = DisplayRectangle.Position.Y - cursorPosition.Y;
        if (cursorRelX < DisplayRectangle.Size.X && cursorRelY < DisplayRectangle.Size.Y && cursorRelX > 0 && cursorRelY > 0)
        {
          isCursorOver = 1;

          if (GameScreenManager.CanRecieveCursorInput(this))
          {
            if (OwningScreen != null)
            {
                  // Select and inspection fire only while the owning screen is fully active, so a
                  // press during a transition is ignored.
                  if (InputManager.UIController.Buttons.A.JustReleased == 1 && OwningScreen.TransitionState == ScreenTransitionState.Active)
                  {
                    OnSelect();
                  }
                  if (InputManager.UIController.Buttons.Y.JustReleased == 1 && OwningScreen.TransitionState == ScreenTransitionState.Active)
                  {
                    OnInspection();
                  }
            }

            // Cursor-over fires once on entry, not every frame the cursor stays inside.
            if (CursorWasOverPreviousFrame == 0)
            {
              OnCursorOver(true);

            }
          }
        }

        // The reason we spcifically suppliy this clause is that a control is often 'cursor bound' only
        // because it is the rect of the overarching owning screen. We explicitly exclude these types of controls
        // because cursor out does not mean anything when it represents the rect of the generic game screen. 
        // For controls that are containers, (for now) it is the responsibility of the container's subclass to indicate cursor out to the containers that contain it.
        else if (CursorWasOverPreviousFrame == 1)
        {
          // Cursor-out is raised only for controls tied to a screen, containers, or controls that
          // force it, so an unowned rect exits silently.
          if (OwningScreen != null || IsContainer || ForceCursorBoundRect())
          {
            OnCursorOut(true);
     
          }
        }

        // Must run after the over/out checks above, which compare against last frame's value.
        CursorWasOverPreviousFrame = isCursorOver;

        return isCursorOver;

      }
      #endregion

    #region Coloring


      public virtual void SetCursorOverTint()
      {
        for (int i = 0; i < UIRectData.Length; ++i)
        {
          UIRectData[i].Tint = TintCursorOver;
        }
      }

      public virtual void SetCursorOutTint()
      {

        for (int i = 0; i < UIRectData.Length; ++i)
        {
          UIRectData[i].Tint = Tint;
        }  
      }

      

      /// <summary>
      /// Sets the control's alpha value by scaling all existing alpha values by the provided value, which should be on the range 0-1.
      /// </summary>
      /// <param name="multiplier"></param>
      public virtual void SetAlphaMultiplier(float multiplier)
      {
        AlphaMultiplier = multiplier;
      }


      /// <summary>
      /// Modify foregruond drawn elements.
      /// </summary>
      public virtual void SetForegroundColor(Color color)
      {
        Tint = color;
        // The over tint is overwritten as well, so hover shows no highlight until it is set again,
        // as Reactivate does.
        TintCursorOver = color;

        for (int i = 0; i < UIRectData.Length; ++i)
        {
          UIRectData[i].Tint = color;
        }

      }

      /// <summary>
      /// Modify the color that is drawn behind foreground elements.
      /// </summary>
      public virtual void SetBackgroundColor(Color color)
      {
      }
      /// <summary>
      /// Modify the color that is drawn behind foreground elements.
      /// </summary>
      public virtual void SetBackgroundAlpha(byte alpha)
      {
      }

      #endregion


    #region State



      #region ScreenControlMethods


        /// <summary>
        /// Adds this UIControl instance to the parallel control collections in the UIManager based on this instance's Blend state.
        /// </summary>
      public virtual void AddControlToManager()
      {
        // Guards against registering twice; LayerIndex is captured only on first registration so
        // removal later uses the same layer list.
        if (!IsActive)
        {
          LayerIndex = UIManager.ActiveLayerIndex;
          if (Blend == BlendType.Additive)
          {
            UIManager.AdditiveControls[LayerIndex].Add(this);
          }
          else
          {
            UIManager.AlphaControls[LayerIndex].Add(this);
          }
        }

        IsActive = true;

      }

      /// <summary>
      /// Removes this UIControl instance from the parallel control collections in the UIManager based on this instance's Blend state.
      /// </summary>
      public virtual void RemoveControlFromManager()
      {
        // Detaching from the parent happens even when inactive, unlike Hide, which keeps the
        // parent link so the control can be re-added.
        if (Parent != null)
        {
          Parent.RemoveChild(this);
        }

        // Removal uses the stored LayerIndex and Blend; changing Blend while active would make the
        // removal look in the wrong list.
        if (IsActive)
        {
          if (Blend == BlendType.Additive)
          {
            UIManager.AdditiveControls[LayerIndex].Remove(this);
          }
          else
          {
            UIManager.AlphaControls[LayerIndex].Remove(this);
          }
        }
        IsActive = false;
      }

      /// <summary>
      /// Hidess the control; 
      /// </summary>
      public virtual void Hide()
      {
        if (IsActive)
        {
          if (Blend == BlendType.Additive)
          {
            UIManager.AdditiveControls[LayerIndex].Remove(this);
          }
          else
          {
            UIManager.AlphaControls[LayerIndex].Remove(this);
          }
        }
        IsActive = false;
      }
      #endregion

    #region ControlTraits

      /// <summary>
      /// Returns an enumerator for this control's children. Subclasses will override this method if they contain children.
      /// Null will be returned my default.
      /// </summary>
      /// <returns></returns>
      public virtual IEnumerable<UIControl> GetChildren()
      {
        return null;
      }

      /// <summary>
      /// Removes a specified child if this control is a container.
      /// </summary>
      /// <param name="control"></param>
      public virtual void RemoveChild(UIControl control)
      {

      }
      /// <summary>
      /// Removes all children from this control if it is a container.
      /// </summary>
      public virtual void RemoveAllChildren()
      {

      }

      /// <summary>
      /// Applies logic that depends on the pop up screen owning this control.
      /// </summary>
      /// <param name="popUp"></param>
      public virtual void SetUIPopUpScreenOwnerLogic(UIPopUpScreen popUp)
      {

      }

      /// <summary>
      /// This allows us to query a modal popup to determine if a control with some particular property is in the view
      /// adn thus may be selected.
      /// Default case is to simply compare the given condition of this control (default container impl is implemented in grid).
      /// </summary>
      /// <param name="condition"></param>
      /// <returns></returns>
      public virtual bool CheckCondition(ConditionCheckDelegate<UIControl> condition)
      {
        // Depth-first search: true as soon as this control or any descendant matches.
        if (condition(this))
        {
          return true;
        }
        else
        {
          IEnumerable<UIControl> controls = GetChildren();
          if (controls != null)
          {
            foreach (UIControl control in controls)
            {
              if (control.CheckCondition(condition))
              {
                return true;
              }
            }
          }
        }

        return false;
      }

      /// <summary>
      /// Returns true if this contains one or more controls that are scrollable, and as a result afect the rect for collision.
      /// </summary>
      public virtual bool IsScrollable()
      {
        return false;
      }

      /// <summary>
      /// Forces cursor boundedness on a control.
      /// </summary>
      public virtual bool ForceCursorBoundRect()
      {
        return false;
      }

      /// <summary>
      /// Tries to recursively locate & retrieve the comparison string for the element the screen is currently over, in the case it is a modal popup.
      /// Deafult behavior checks //children// for some string.
      /// </summary>
      /// <returns></returns>
      public virtual string GetComparisonString()
      {
        IEnumerable<UIControl> controls = GetChildren();
        if (controls != null)
        {
          foreach (UIControl control in controls)
          {
            // Returns the first non-null string in child order.
            string result = control.GetComparisonString();
            if (result != null)
            {
              return result;
            }
          }
        }
        return null;
      }

      /// <summary>
      /// Sets the scissor rect. Used to hide controls that would be otherwise drawn outside a wireframe.
      /// </summary>
      public virtual void SetScissorRect(Rectangle rect)
      {

      }

      /// <summary>
      /// Sets whether this control should draw.
      /// </summary>
      /// <param name="shouldDraw"></param>
      public virtual void SetShouldDraw(bool shouldDraw)
      {
        _ShouldDraw = shouldDraw;
      }

      #endregion

    #region Disable & Reactivate

      public virtual void Disable()
      {
        SetForegroundColor(DrawUtil.UIDisableTint);
        // Clearing OwningScreen stops select and inspection from firing in CheckCursorCollision.
        OwningScreen = null;
      }

      public virtual void Reactivate(UITheme theme, UIGameScreen screen)
      {
        SetForegroundColor(theme.BorderTint);
        TintCursorOver = theme.BorderHighlight;
        OwningScreen = screen;
      }

      #endregion



      public virtual bool IsTextControl
      {
        get { return false; }
        
      }



      #region Refreshing
      public virtual void Refresh()
      {

      }
      #endregion


      /// <Summary>
      /// Returns true of within drawable threshold and is able to draw. Could determine this earler upon update at collision return, but easier to just let collision know it might exceed the threshold.
      /// </Summary>
      public virtual bool ShouldDraw()
      {
        // A multiplier below 1/255 would round to alpha 0 after the byte cast in
        // TransferVertexData, so such controls are skipped rather than drawn invisibly.
        return _ShouldDraw
        && AlphaMultiplier >= 1f / 255f
        && DisplayRectangle.Size.X > UIManager.XThreshold
        && DisplayRectangle.Size.Y > UIManager.YThreshold;
      }
    #endregion

      #region IVertexTransfer

      /// <summary>
      /// Transfers block of memory containing vertex rendering data to the bufer being used by the layer
      /// that owns this control instance. 
      /// </summary>
      public void TransferVertexData(VertexUIRect[] instanceData, ref int index)
      {
        if (ShouldDraw())
        {
          // Copies at most the room left in the buffer, keeping the last slot unused; e.g. a
          // 100-slot buffer at index 97 takes 2 rects. If the buffer is already full the count is
          // zero or negative and nothing is copied.
          int count = Math.Min(UIRectData.Length, instanceData.Length - 1 - index);
          for (int i = 0; i < count; i++)
          {
            instanceData[index] = UIRectData[i];
            // Alpha is scaled on the copy only, so the stored UIRectData alpha stays intact and a
            // later multiplier of 1 restores full opacity; e.g. alpha 200 at 0.5 gives 100.
            instanceData[index].Tint.A = (byte)(UIRectData[i].Tint.A * AlphaMultiplier);
            index++;
          } 
        }
      }
      #endregion

    public bool ValidCheck()
    {
      return true;
    }
    }
  }
