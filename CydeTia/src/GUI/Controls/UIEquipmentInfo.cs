/*
 * Builds a full-screen equipment info panel: a black-backed main grid whose rows hold the name and
 * icon header, the stats and value panel, the ability label, and a wireframe model beside an
 * optional scrolling description. The constructor picks grid layouts from the equipment's stat
 * modifiers, description and ability and from whether an entity is supplied, then SetEquipment
 * fills the labels, stat rows and model. The layout, manager, cursor and child overrides pass
 * through to MainGrid, so the grid tree does the drawing and hit testing while this control keeps
 * an empty vertex array. Update shifts the wireframe's CreationTime by trigger input.
 */
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Util;

using CydeTia.GUI;

using Microsoft.Xna.Framework;

using System.Collections.Generic;
using System.ComponentModel;

namespace CydeTia.GUI.Controls
{
  /// <summary>
  /// Provides information on a piece of equipment(full screen pop up) to the player.
  /// </summary>
  public class UIEquipmentInfo : UIControl
  {
    public UIGrid MainGrid;

    public UILabel Name;
    public UIGraphic IconLeft;
    public UIGraphic IconRight;

    public UIList StatModifiers;
    public UILabel Value;
    public UILabel Size;
    public UILabel EquippableIn;
    public UILabel AbilityName;
    public UIDynamicWireframe Wireframe;

    public Entity ActiveEntity;
    /// <summary>
    /// Set only when the equipment has stat modifiers and an entity is supplied. The stat list then
    /// fills the whole panel, the Value, Size and EquippableIn grid is left out, and SetEquipment
    /// gives stat names a narrower column.
    /// </summary>
    private bool StatOnly;

    /// <param name="equipID"></param>
    /// <param name="equipNodeID">In game equipment node this equip is current at, not neccesarily the equip node preference of the equipment</param>
    /// <param name="theme"></param>
    /// <param name="owningScreen"></param>
    /// <param name="activeEntity"></param>
    public UIEquipmentInfo(ushort equipID, ushort equipNodeID, UITheme theme, UIGameScreen owningScreen, Entity activeEntity = null)
    {
      Equipment equip = EquipmentManager.EquipmentByID[equipID];
      ActiveEntity = activeEntity;
      // OwningScreen holds the screen only during construction, so SetEquipment can pass it to
      // stat rows, the description text and the ability label. It is set back to null at the end
      // of the constructor.
      OwningScreen = owningScreen;
      
      // The rows take 0.1, 0.175, 0.075 and 0.7 of the height, and the single column spans the
      // full width. Their order matches the SetUIControls call below: header, stats panel, ability
      // label, then wireframe panel.
      MainGrid = new UIGrid(BlendType.Alpha, theme, null, 
        new GridDefinition(PartitionType.Column, 1f),
        new GridDefinition(PartitionType.Row, 0.1f),
        new GridDefinition(PartitionType.Row, 0.175f),
        new GridDefinition(PartitionType.Row, 0.075f),
        new GridDefinition(PartitionType.Row, 0.7f)
      );

      MainGrid.SetBackgroundColor(Color.Black);
      MainGrid.SetBackgroundAlpha(255);

      /*NAME AND RANK ICON PANEL*/
      Name = new UILabel(BlendType.Additive, UIThemes.StandardLargeFont, "", false, null);

      IconLeft = new UIGraphic(Alignment.Center, BlendType.Additive, "blank", theme.BorderTint, theme.BorderHighlight, null, false);
      IconRight = new UIGraphic(Alignment.Center, BlendType.Additive, "blank", theme.BorderTint, theme.BorderHighlight, null, false);

      UIGrid panel1 = new UIGrid(null,
        new GridDefinition(PartitionType.Row, 1.0f),
        new GridDefinition(PartitionType.Column, 0.1f),
        new GridDefinition(PartitionType.Column, 0.8f),
        new GridDefinition(PartitionType.Column, 0.1f)
      );
      panel1.AddUIControl(0, 0, IconLeft);
      panel1.AddUIControl(0, 1, Name);
      panel1.AddUIControl(0, 2, IconRight);

      /*STAT AND TEXT INFO PANEL*/
      StatOnly = false;
      // This one-cell layout stays in use when the equipment has no stat modifiers, and then
      // panel2 shows only the info grid.
      GridDefinition[] panelGridDims = new GridDefinition[]{
        new GridDefinition(PartitionType.Column, 1.0f),
        new GridDefinition(PartitionType.Row, 1.0f),
      };
      if (equip.StatModifiers.Count > 0)
      {
        if (ActiveEntity == null)
        {
          // With stats but no entity, the stat list takes 0.6 of the width and the info labels
          // take 0.4.
          panelGridDims = new GridDefinition[]{
        new GridDefinition(PartitionType.Column, 0.6f),
        new GridDefinition(PartitionType.Column, 0.4f),
        new GridDefinition(PartitionType.Row, 1.0f),
          };
        }
        else
        {
          StatOnly = true;
          panelGridDims = new GridDefinition[]{
        new GridDefinition(PartitionType.Column, 1.0f),
        new GridDefinition(PartitionType.Row, 1.0f),
          };
        }
        
      }
      UIGrid panel2 = new UIGrid(null, panelGridDims);

      UIGrid panelInfoGrid = new UIGrid(3, 1, null);
      StatModifiers = new UIList(theme, 3, 0.03f);
      if (!StatOnly)
      {
        StatModifiers.ScrollBarWidthRatio *= 2;
      }
      Value = new UILabel(BlendType.Additive, theme, "", false, null);
      Size = new UILabel(BlendType.Additive, theme, "", false, null);
      EquippableIn = new UILabel(BlendType.Additive, theme, "", false, null);
      panelInfoGrid.SetUIControls(Value, Size, EquippableIn);
      // More than one slot in panel2 means the two-column layout was chosen. With no stat
      // modifiers the single cell gets the info grid, so Value, Size and EquippableIn are still
      // shown.
      if (panel2.Controls.LongLength > 1 || StatOnly)
      {
        if (StatOnly)
        {
          panel2.SetUIControls(StatModifiers);
        }
        else
        {
          panel2.SetUIControls(StatModifiers, panelInfoGrid);
        }
      }
      else
      {
        panel2.SetUIControls(panelInfoGrid);
      }

      /*DESCRIPTION AND ABILITY PANEL*/
      UITheme abilityTheme = theme;
      // The large font is used only when there is an ability, so the "No Ability" text keeps the
      // normal theme.
      if (equip.Ability != null)
      {
        abilityTheme = UIThemes.StandardLargeFont;
      }
      AbilityName = new UILabel(BlendType.Additive, abilityTheme, "", false, null);

      GridDefinition[] panelgrid3Dims = new GridDefinition[]{
        new GridDefinition(PartitionType.Column, 1.0f),
        new GridDefinition(PartitionType.Row, 1.0f)
      };
      // With a description, panel3 gets two columns of weight 1.0 each: the wireframe in column 0
      // and the scroll text in column 1.
      if (equip.Description != null)
      {
        panelgrid3Dims = new GridDefinition[]{ 
          new GridDefinition(PartitionType.Column, 1.0f),
          new GridDefinition(PartitionType.Column, 1.0f),
          new GridDefinition(PartitionType.Row, 1.0f)
        };
      }
      UIGrid panel3 = new UIGrid(null, panelgrid3Dims);
 
      // Both tints reuse the UI border colour with its alpha replaced by 90.
      Wireframe = new UIDynamicWireframe(Alignment.Center, BlendType.Additive,
  new Color((int)UIManager.BorderColor.R, (int)UIManager.BorderColor.G, (int)UIManager.BorderColor.B, 90),
  new Color((int)UIManager.BorderColor.R, (int)UIManager.BorderColor.G, (int)UIManager.BorderColor.B, 90),
  null, false, new Vector3(0, 0, 0), new Vector3(0, 0, 0.5f), true, true, null, "Wireframe",
  null, null);
      

      panel3.AddUIControl(0, 0, Wireframe);
      if (equip.Description != null)
      {
        panel3.AddUIControl(0, 1, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, equip.Description, OwningScreen) { ScrollBarWidthRatio = 0.025f});
      }
      
      MainGrid.SetUIControls(panel1, panel2, AbilityName, panel3);

      /*SUPER CLASS VARIABLES*/
      UIRectData = new VertexUIRect[0];

      // This must run after every child control exists, because it writes text, graphics and the
      // model into them.
      SetEquipment(equipID, equipNodeID, theme);

      OwningScreen = null;
    }

    /// <summary>
    /// Can be called again to show other equipment. It rebuilds the stat rows each time, but the
    /// StatOnly flag and the panel splits stay as the constructor chose them. New rows get whatever
    /// OwningScreen holds at the time of the call.
    /// </summary>
    public void SetEquipment(ushort equipID, ushort equipNodeID, UITheme theme)
    {
      Equipment equip = EquipmentManager.EquipmentByID[equipID];
      Name.SetText(equip.Name);
      IconLeft.SetGraphic(EquipTypeManager.EquipNodeAnimationKeys[equipNodeID]);
      IconRight.SetGraphic(equip.Rank.ToString());
      // All but icons and text + description & ability associated with this equip are cleared amd overridden here
      List<UIControl> statModifierElements = new List<UIControl>();
      // Columns are stat name, an empty 0.05 gap at index 1, and the value at index 2. StatOnly
      // moves width from the name column to the value column (0.35 and 0.6).
      GridDefinition[] statPanel
        = new GridDefinition[]{
        new GridDefinition(PartitionType.Column, 0.5f),
        new GridDefinition(PartitionType.Column, 0.05f),
        new GridDefinition(PartitionType.Column, 0.50f),
        new GridDefinition(PartitionType.Row, 1.0f)
      };
      if (StatOnly)
      {
        statPanel
        = new GridDefinition[]{
        new GridDefinition(PartitionType.Column, 0.35f),
        new GridDefinition(PartitionType.Column, 0.05f),
        new GridDefinition(PartitionType.Column, 0.6f),
        new GridDefinition(PartitionType.Row, 1.0f)
      };
      }
      for (int i = 0; i < equip.StatModifiers.Count; ++i)
      {
        UIGrid statPanelGrid = new UIGrid(OwningScreen, statPanel);

        StatModifier modifier = equip.StatModifiers[i];
        statPanelGrid.AddUIControl(0, 0, new UILabel(BlendType.Additive, theme,
                      StatModifier.GetLabel(modifier.ModifiedStat, modifier.SubType), false, null) { Alignment = Alignment.Right});

        // The sign of cost picks the colour below. For example, Amount 2 with a stat cost of 5
        // gives 10, which is green. Amount -2 gives -10, and zero also gives orange-red.
        float cost = modifier.Amount * EquipmentManager.StatCosts[modifier.ModifiedStat][modifier.SubType];
        // Stays null with no entity, so Statistics.Text receives no entity value or source
        // statistics.
        float? entValue = null;
        Statistics sourceStats = null;
        if (ActiveEntity != null)
        {
          entValue = ActiveEntity.Statistics[modifier.ModifiedStat][modifier.SubType];
          sourceStats = ActiveEntity.Statistics;
        }
        UILabel modText = new UILabel(Statistics.Text(modifier.ModifiedStat, modifier.SubType, modifier.Amount, entValue, sourceStats, true), null)
        { Alignment = Alignment.Left }; 
        if (cost > 0)
        {
          modText.SetForegroundColor(Color.FromNonPremultiplied(20,255,80,255));
        }
        else
        {
          modText.SetForegroundColor(Color.FromNonPremultiplied(255, 80, 20, 255));
        }
        // The 0,0,1,1 placement makes the left-aligned label fill the whole value cell.
        UICanvas canvas = new UICanvas(null); // Used to space text label to then right side 
        canvas.AddUIControl(0, 0, 1, 1, modText);
        statPanelGrid.AddUIControl(0, 2, canvas);


        // The lambda captures these values and statPanelGrid from the current iteration, so each
        // row's tooltip names its own stat.
        StatType stat = modifier.ModifiedStat;
        SubStatType subStat = modifier.SubType;
        statPanelGrid.OnInspectionLogic = new UIEvent(() =>
        {
          Statistics.CreateToolTip(OwningScreen, statPanelGrid, stat, subStat);
        });
        // Selecting a row runs the same tooltip logic as inspecting it.
        statPanelGrid.OnSelectLogic = statPanelGrid.OnInspectionLogic;

        statModifierElements.Add(statPanelGrid);
      }
      StatModifiers.SetList(statModifierElements);

      Value.SetText("Value: " + MathUtil.AddCommasToNumber(equip.Cost));
      Size.SetText("Size: " + equip.Size);
      EquippableIn.SetText("Equippable In: " + EquipTypeManager.EquipNodeLabels[equipNodeID]);

      Ability ability = equip.Ability;
      if (ability != null)
      {
        AbilityName.SetText("Ability: " + ability.Name);
        // The pop-up starts at the label's centre and is given MainGrid's position and size, so it
        // covers the same area as this panel.
        AbilityName.OwningScreen = OwningScreen;
        AbilityName.OnInspectionLogic = ()
          =>
        {
          UIPopUpScreen screen
            = GameScreenManager.CreatePopUp(null, new UIAbilityInfo(ability.ID, theme, AbilityName.OwningScreen),
          .075f, true, AbilityName, AbilityName.DisplayRectangle.Center, Vector2.Zero, MainGrid.DisplayRectangle.Position, MainGrid.DisplayRectangle.Size);
          screen.AutoCursorFocus = screen.Body;
        };
      }
      else
      {
        AbilityName.SetText("No Ability");
        // Clearing the inspection logic also makes SetUIPopUpScreenOwnerLogic skip this label.
        AbilityName.OwningScreen = null;
        AbilityName.OnInspectionLogic = null;
      }
      Wireframe.SetModel(equip.GetWireframeModel(), true);

      // Re-applies the current rect so that newly created stat rows and updated content get laid
      // out.
      UpdateDisplayRect(DisplayRectangle);
    }




    /// <summary>
    /// Rotates the wireframe model with the triggers.
    /// </summary>
    public override void Update()
    {

      // At full press the left trigger subtracts 0.15 per update and the right trigger adds about
      // 0.167. Holding both fully gives a net change of about +0.0167.
      Wireframe.CreationTime -= InputManager.UIController.Triggers.Left * .15f;
      Wireframe.CreationTime += InputManager.UIController.Triggers.Right * (1.0f/6.0f);

      base.Update();
    }
    #region Lower Impl Method Syncs
    public override void UpdateDisplayRect(RectangleF rect)
    {
      // Only MainGrid is laid out here. Its children follow through the grid's own layout.
      MainGrid.UpdateDisplayRect(rect);

      /*SUPER CLASS ACTIONS*/
      base.UpdateDisplayRect(rect);
    }

    public override void AddControlToManager()
    {
      // MainGrid registers itself before this control marks itself active.
      MainGrid.AddControlToManager();

      /*SUPER CLASS ACTIONS*/
      base.AddControlToManager();
    }

    public override void RemoveControlFromManager()
    {
      MainGrid.RemoveControlFromManager();

      /*SUPER CLASS ACTIONS*/
      base.RemoveControlFromManager();
    }

    public override void Hide()
    {
      MainGrid.Hide();

      /*SUPER CLASS ACTIONS*/
      base.Hide();
    }

    public override int CheckCursorCollision(ref Vector2 cursorPosition)
    {
      // Hit testing is handed to MainGrid entirely. This control's CursorWasOverPreviousFrame is
      // not updated, and select and inspection fire on the grid's children.
      return MainGrid.CheckCursorCollision(ref cursorPosition);
    }

    /// <summary>
    /// Only the grid's alpha changes. This control's AlphaMultiplier stays as it was, and it has no
    /// vertices of its own to scale.
    /// </summary>
    public override void SetAlphaMultiplier(float multiplier)
    {
      MainGrid.SetAlphaMultiplier(multiplier);
    }

    /// <summary>
    /// Returns an enumerator for this control's children. Subclasses will override this method if they contain children.
    /// Null will be returned by default.
    /// </summary>
    /// <returns></returns>
    public override IEnumerable<UIControl> GetChildren()
    {
      // Children are the grid's children, so the base CheckCondition and GetComparisonString walk
      // the grid tree.
      return MainGrid.GetChildren();
    }
    #endregion


    public override void SetUIPopUpScreenOwnerLogic(UIPopUpScreen popUp)
    {
      // The owning screen moves to the pop-up only when an ability exists. Otherwise the label
      // stays without a screen and receives no cursor input.
      if (AbilityName.OnInspectionLogic != null)
      {
        AbilityName.OwningScreen = popUp;
      }
      base.SetUIPopUpScreenOwnerLogic(popUp);
    }
  }
}
