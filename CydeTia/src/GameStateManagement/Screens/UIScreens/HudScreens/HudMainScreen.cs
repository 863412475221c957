/*
 * Builds and runs the in-game heads-up display. Load lays out one UICanvas in fractions of the
 * screen: the local ship's energy, heat, shield and hull bars at the edges, ability icons with
 * payload bars and key-bind labels, spawn and lives counters, a minimap and message lists. It also
 * hooks entity, option and faction events and ties four post-processing deltas to stat-bar fill,
 * and Unload undoes both, so the two must stay paired. Update eases the bars each frame, opens the
 * death-log and aux-bay pop-ups on input, and fades enemy bars. Static helpers post messages and
 * keep per-entity world-space health bars keyed by UID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Input.Keyboards;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Missions;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;

namespace CydeTia.GameStateManagement.Screens.UIScreens.HudScreens
{
  /// <summary>
  /// Passes ScreenUpdatePriority.Always and ScreenInputPriority.Never to the base screen, and
  /// Update reads input directly from InputManager and SKeyboard. Load dereferences
  /// ClientManager.LocalShip throughout, so a local ship must exist before the screen loads.
  /// </summary>
  public class HudMainScreen : UIGameScreen
  {
    #region Static Constants

    /// <summary>
    /// Key into OptionsManager.Numbers["Video"]; the number stored there is the master scale that
    /// Transition applies to the whole HUD rectangle.
    /// </summary>
    public const String                 Scale                  = "HUD Scale";
    /// <summary>
    /// Easing factor handed to the stat bars and to MathUtil.Ease, which Update also uses for the
    /// spawn and latency bars.
    /// </summary>
    public const float                  StatBarEaseSpeed       = 0.125f;
    /// <summary>
    /// Screen-height fraction of each edge bar. Two bars stack on each side, from 0 to 0.5135 and
    /// from 0.4865 to 1, so they overlap by 0.027. Half of it, 0.25675, is the vertical centre the
    /// upper ability grids are built around, and 1 - 0.25675 = 0.74325 the centre of the lower
    /// ones.
    /// </summary>
    public const float                  StatBarHeight          = 0.5135f;
    /// <summary>
    /// Screen-width fraction of each edge bar; the ability icon columns start right inside it on
    /// both sides.
    /// </summary>
    public const float                  StatBarWidth           = 0.016f;
    /// <summary>
    /// Height of one ability row; a four-row grid is 4 × 0.061111 ≈ 0.244444 tall and is placed 2
    /// rows above its centre line.
    /// </summary>
    public const float                  AbilityIconHeight      = 0.061111f;
    public const float                  AbilityIconWidth       = 0.034375f;
    /// <summary>
    /// Height of the pip control placed at the outer end of each edge bar.
    /// </summary>
    public const float                  PipHeight              = 0.0208333f;
    /// <summary>
    /// Extra gap added between a payload bar column and its key-bind label column.
    /// </summary>
    private const float                 CLabelMargin           = 0.001f;
    /// <summary>
    /// Width of a key-bind label column; also reused as the height of the select-side prompt and
    /// following-label strips.
    /// </summary>
    private const float                 CLabelLength           = 0.075f;
    /// <summary>
    /// Delay handed to DFunction before the death-log hint may appear after the local ship dies.
    /// </summary>
    private const float                 TimeToAuxBayInput      = 1.0f;

    #endregion

    #region Static Inspector Properties

    /// <summary>
    /// Read only by DebugPositionLogic.
    /// </summary>
    private static bool                 DebugPosition          = false;
    /// <summary>
    /// Gate for DebugMessage; while false, debug messages are dropped even in DEBUG builds.
    /// </summary>
    public static bool                  ShowDebugMessages      = false;

    /// <summary>
    /// Width fraction of each payload bar column placed beside the ability icons.
    /// </summary>
    public static float                 PayloadBarWidth        = 0.0068750004f;

    #endregion

    #region Static Accessors

    /// <summary>
    /// The getter returns the value Update copied from MainControl, not the control's live alpha,
    /// so a value set here appears in the getter only after the next Update, and it reads 0
    /// throughout an exit. Without an Instance the getter gives 0 and the setter does nothing.
    /// </summary>
    public static float                 Alpha
    {
      get { return Instance != null ? Instance._Alpha : 0.0f; }
      set
      {
        if (Instance != null)
          Instance.MainControl.SetAlphaMultiplier(value);
      }
    }

    #endregion

    #region Static Members

    /// <summary>
    /// UID to floating stat-text canvas; AddStatText creates entries on first use and
    /// OnEntityRemove deletes them.
    /// </summary>
    private static Dictionary<ushort, UIWorldCanvas>  StatTextControls         = new Dictionary<ushort, UIWorldCanvas>();
    /// <summary>
    /// UID to ally health bar canvas; AddHealthBar fills it and RemoveHealthBar or ClearHealthBars
    /// empty it.
    /// </summary>
    private static Dictionary<ushort, UIWorldCanvas>  HealthBarControls        = new Dictionary<ushort, UIWorldCanvas>();
    /// <summary>
    /// UID to enemy health bar canvas; UpdateEnemyHealthBarVisibility rewrites each entry's alpha
    /// every frame.
    /// </summary>
    private static Dictionary<ushort, UIWorldCanvas>  EnemyHealthBarControls   = new Dictionary<ushort, UIWorldCanvas>();
    /// <summary>
    /// Divided by a hull's DefaultScale to size an entity's bar: a hull with default scale 15 gives
    /// scale 2, a hull of 60 gives 0.5.
    /// </summary>
    private static float                HealthBarRadius        = 30.0f;
    private static float                EnemyHealthBarRadius   = 30.0f;

    #endregion

    #region Instance Members

    /// <summary>
    /// HUD alpha cached by Update from MainControl.AlphaMultiplier; OnBeginTransitionExit zeroes it
    /// and Update then stops overwriting it until the exit finishes.
    /// </summary>
    private float                       _Alpha;

    #endregion

    #region Instance Accessors

    #endregion

    #region Instance Inspector Properties

    #endregion

    #region Static Singleton

    /// <summary>
    /// Assigned in the constructor, so it refers to the most recently constructed screen; the
    /// static bar and stat-text helpers reach MainControl through it.
    /// </summary>
    public static HudMainScreen        Instance                    = null;

    #endregion

    #region Constructors

    /// <summary>
    /// Starts with cached alpha 0; Transition raises MainControl's alpha as the screen enters.
    /// </summary>
    public HudMainScreen()
      : base("Hud", 0.35f, 0.35f, 0.35f, 0.35f, ScreenUpdatePriority.Always, ScreenInputPriority.Never, true)
    {
      NeedsCursor             = false;
      IsVisibleInBackground   = true;
      _Alpha                  = 0.0f;

      // Set before Load runs because Load's ResetHealthBars calls AddHealthBar, which returns
      // early while Instance is null.
      HudMainScreen.Instance  = this;
    }

    #endregion

    #region Destructors

    #endregion

    #region Initializations

    /// <summary>
    /// Order matters here: every CommandLabels.Add must come before HookKeyBindChanges, and
    /// ResetHealthBars needs the fresh dictionaries. Positions are fractions of the HUD rectangle,
    /// and the right side mirrors the left as 1 minus (left offset plus width).
    /// </summary>
    public override void Load()
    {
      // Every later control hangs off this canvas, and the repeated casts below rely on
      // MainControl being a UICanvas.
      MainControl               = new UICanvas();

      // Keyed by the Key Binds option name, so HookKeyBindChanges and PrimaryControllerChanged can
      // find a label from the option that drives it.
      CommandLabels             = new Dictionary<String, UIShadowedLabel>();

      // Health/Energy bars
      // (add to core canvas directly)
      (MainControl as UICanvas).AddUIControl(0.0f,      0.0f,                     HudMainScreen.StatBarWidth,   HudMainScreen.StatBarHeight,
        new UIBar(Alignment.Top, BlendType.Alpha, "hudBarFrame", UIThemes.HUD.BorderTint, UIThemes.HUD.BorderTint, 0.0f, 1.0f, 1.0f));
      (MainControl as UICanvas).AddUIControl(0.0f,      0.0f,                     HudMainScreen.StatBarWidth,   HudMainScreen.PipHeight,
        new UIHudPip(Alignment.Top, ClientManager.LocalShip.Statistics.Energy, 1));

      (MainControl as UICanvas).AddUIControl(0.0f,      1.0f - StatBarHeight,     HudMainScreen.StatBarWidth,   HudMainScreen.StatBarHeight,
        new UIBar(Alignment.Bottom, BlendType.Alpha, "hudBarFrame", UIThemes.HUD.BorderTint, UIThemes.HUD.BorderTint, 0.0f, 1.0f, 1.0f));
      (MainControl as UICanvas).AddUIControl(0.0f,      1.0f - PipHeight,         HudMainScreen.StatBarWidth,   HudMainScreen.PipHeight,
        new UIHudPip(Alignment.Bottom, ClientManager.LocalShip.Statistics.Heat, 1));

      (MainControl as UICanvas).AddUIControl(1.0f - StatBarWidth, 0.0f, StatBarWidth, StatBarHeight,
        new UIBar(Alignment.Top, BlendType.Alpha, "hudBarFrame", UIThemes.HUD.BorderTint, UIThemes.HUD.BorderTint, 0.0f, 1.0f, 1.0f));
      (MainControl as UICanvas).AddUIControl(1.0f - StatBarWidth, 0.00f,          StatBarWidth, PipHeight,
        new UIHudPip(Alignment.Top, ClientManager.LocalShip.Statistics.Shield, 0));

      (MainControl as UICanvas).AddUIControl(1.0f - StatBarWidth, 1.0f - StatBarHeight, StatBarWidth, StatBarHeight,
        new UIBar(Alignment.Bottom, BlendType.Alpha, "hudBarFrame", UIThemes.HUD.BorderTint, UIThemes.HUD.BorderTint, 0.0f, 1.0f, 1.0f));
      (MainControl as UICanvas).AddUIControl(1.0f - StatBarWidth, 1.0f - PipHeight,        StatBarWidth, PipHeight,
        new UIHudPip(Alignment.Bottom, ClientManager.LocalShip.Statistics.Hull, 0));
      
      // Alpha of the HUD background tint, handed to each min-to-max stat bar below.
      Byte tintA                = UIThemes.HUD.BackgroundTint.A;

      (MainControl as UICanvas).AddUIControl(0.0f,      0.0f,                     HudMainScreen.StatBarWidth,   StatBarHeight,
        new UIStatBar(Alignment.Top, BlendType.Alpha, "hudBarFill", new Color(60, 160, 255, 100), new Color(60, 160, 255, 100),
        tintA, 255, ClientManager.LocalShip.UID, StatType.Energy, StatBarType.MinToMax, HudMainScreen.StatBarEaseSpeed, 1.0f));

      // Additive bar for energy above the normal maximum, stacked on the energy frame; kept in a
      // local because its fill ratio drives the blue tint delta.
      UIStatBar                 overLoadBar     =   new UIStatBar(Alignment.Top, BlendType.Additive, "hudBarFill", new Color(60, 160, 255, 100), new Color(160, 205, 255, 255),
                                                        ClientManager.LocalShip.UID, StatType.Energy, StatBarType.MaxToAbsoluteMax, HudMainScreen.StatBarEaseSpeed);
      (MainControl as UICanvas).AddUIControl(0.0f,      0.0f,                     HudMainScreen.StatBarWidth,   HudMainScreen.StatBarHeight,
        overLoadBar);
      (MainControl as UICanvas).AddUIControl(0.0f,      1.0f - StatBarHeight,     HudMainScreen.StatBarWidth,   HudMainScreen.StatBarHeight,
        new UIStatBar(Alignment.Bottom, BlendType.Alpha, "hudBarFill", new Color(255, 40, 0, 100), new Color(255, 40, 0, 100),
        tintA, 255, ClientManager.LocalShip.UID, StatType.Heat, StatBarType.MinToMax, HudMainScreen.StatBarEaseSpeed, 0.0f));
            
      // Same arrangement for heat above the maximum; its fill ratio drives the red tint delta.
      UIStatBar                 overHeatBar     =   new UIStatBar(Alignment.Bottom, BlendType.Additive, "hudBarFill", new Color(255, 150, 80, 100), new Color(255, 0, 0, 255),
                                                        ClientManager.LocalShip.UID, StatType.Heat, StatBarType.MaxToAbsoluteMax, HudMainScreen.StatBarEaseSpeed);
      (MainControl as UICanvas).AddUIControl(0.0f,      1.0f - StatBarHeight,     HudMainScreen.StatBarWidth,   HudMainScreen.StatBarHeight,
        overHeatBar);

      // Shield and hull fill bars are kept in locals because both saturation deltas read their
      // fill ratios every time they are evaluated.
      UIStatBar                 shieldBar       =   new UIStatBar(Alignment.Top, BlendType.Alpha, "hudBarFill", new Color(40, 255, 20, 100), new Color(40, 255, 20, 100),
        tintA, 255, ClientManager.LocalShip.UID, StatType.Shield, StatBarType.MinToMax, HudMainScreen.StatBarEaseSpeed, 1.0f);
      (MainControl as UICanvas).AddUIControl(1.0f - StatBarWidth, 0.0f,           StatBarWidth, StatBarHeight, shieldBar);

      // Grey hull fill at the lower right, paired with shieldBar in the damage saturation deltas.
      UIStatBar                 hullBar         =   new UIStatBar(Alignment.Bottom, BlendType.Alpha, "hudBarFill", new Color(175, 175, 175, 100), new Color(175, 175, 175, 100),
        tintA, 255, ClientManager.LocalShip.UID, StatType.Hull, StatBarType.MinToMax, HudMainScreen.StatBarEaseSpeed, 1.0f);
      (MainControl as UICanvas).AddUIControl(1.0f - StatBarWidth, 1.0f - StatBarHeight,  StatBarWidth, StatBarHeight, hullBar);

      (MainControl as UICanvas).AddUIControl(0.0f,      0.0f,                     HudMainScreen.StatBarWidth,   HudMainScreen.StatBarHeight,
        new UILabel(Alignment.Center, BlendType.Additive, Fonts.Tahoma_24_Normal_Normal, new Color(110, 210, 255, 40), new Color(110, 210, 255, 40), "ENERGY"), 0.0f);
      (MainControl as UICanvas).AddUIControl(0.0f,      1.0f - StatBarHeight,     HudMainScreen.StatBarWidth,   HudMainScreen.StatBarHeight,
        new UILabel(Alignment.Center, BlendType.Additive, Fonts.Tahoma_24_Normal_Normal, new Color(255, 225, 190, 40), new Color(255, 225, 190, 40), "HEAT"), 0.0f);

      (MainControl as UICanvas).AddUIControl(1.0f - HudMainScreen.StatBarWidth, 0.0f, HudMainScreen.StatBarWidth, HudMainScreen.StatBarHeight,
        new UILabel(Alignment.Center, BlendType.Additive, Fonts.Tahoma_24_Normal_Normal, new Color(120, 215, 165, 40), new Color(120, 215, 165, 40), "SHIELD"), 0.0f);
      (MainControl as UICanvas).AddUIControl(1.0f - HudMainScreen.StatBarWidth, 1.0f - StatBarHeight, HudMainScreen.StatBarWidth, HudMainScreen.StatBarHeight,
        new UILabel(Alignment.Center, BlendType.Additive, Fonts.Tahoma_24_Normal_Normal, new Color(120, 120, 120, 40), new Color(120, 120, 120, 40), "HULL"), 0.0f);
      
      // Deltas are wired to bloom parameters by index further down, so adding or reordering
      // entries here changes which parameter each one drives; Unload deletes every entry.
      Deltas = new List<ParamDelta>();

      // Red colour-adjust boost: overheat fill squared times 0.2, so half full gives 0.25 × 0.2 =
      // 0.05 and full gives 0.2.
      Deltas.Add(new PD_Control(delegate()
      {
        // Exact string comparison, so any option value other than "On" turns the tint off.
        if (OptionsManager.Strings["Game"]["Overheat Tint"] != "On")
          return 0.0f;

        return ((float)Math.Pow(overHeatBar.GetFillRatio(), 2.0)) * 0.2f;
      }));

      // Blue colour-adjust boost from the overload bar, same squared curve, gated by the Overload
      // Tint option.
      Deltas.Add(new PD_Control(delegate()
      {
        if (OptionsManager.Strings["Game"]["Overload Tint"] != "On")
          return 0.0f;

        return ((float)Math.Pow(overLoadBar.GetFillRatio(), 2.0)) * 0.2f;
      }));

      // Desaturation from damage: shield and hull fill ratios weighted by their absolute maxima,
      // clamped to 0..1, raised to 0.35, minus 1, so the result runs from -1 to 0. Shield 0.5 of
      // 100 with hull 1.0 of 300 gives 350/400 = 0.875, 0.875^0.35 ≈ 0.954, result ≈ -0.046; an
      // overall 0.1 gives about -0.553. Spectators get 0.
      Deltas.Add(new PD_Control(delegate()
      {
        if (ClientManager.LocalShip.Faction.Type == FactionType.Spectator)
          return 0.0f;
        else
        {
          return (float)Math.Pow(MathHelper.Clamp((shieldBar.GetFillRatio() * ClientManager.LocalShip.Statistics.Shield.AbsoluteMax + hullBar.GetFillRatio() * ClientManager.LocalShip.Statistics.Hull.AbsoluteMax) /
            (ClientManager.LocalShip.Statistics.Shield.AbsoluteMax + ClientManager.LocalShip.Statistics.Hull.AbsoluteMax), 0.0f, 1.0f), 0.35f) - 1.0f;
        }
      }));
      // Same formula as the previous delta; a second instance is created for the bloom saturation
      // parameter.
      Deltas.Add(new PD_Control(delegate()
      {
        if (ClientManager.LocalShip.Faction.Type == FactionType.Spectator)
          return 0.0f;
        else
        {
          return (float)Math.Pow(MathHelper.Clamp((shieldBar.GetFillRatio() * ClientManager.LocalShip.Statistics.Shield.AbsoluteMax + hullBar.GetFillRatio() * ClientManager.LocalShip.Statistics.Hull.AbsoluteMax) /
            (ClientManager.LocalShip.Statistics.Shield.AbsoluteMax + ClientManager.LocalShip.Statistics.Hull.AbsoluteMax), 0.0f, 1.0f), 0.35f) - 1.0f;
        }
      }));
      
      // Deltas[0] overheat to red, [1] overload to blue, [2] and [3] damage to scene and bloom
      // saturation.
      PostProcessManager.Bloom.ColorAdjustR.AddDelta(Deltas[0]);
      PostProcessManager.Bloom.ColorAdjustB.AddDelta(Deltas[1]);
      PostProcessManager.Bloom.SceneSaturation.AddDelta(Deltas[2]);
      PostProcessManager.Bloom.BloomSaturation.AddDelta(Deltas[3]);

      // Ability controls
      // (also add to core canvas directly)

      UIGrid                    leftAbilityGrid                 = new UIGrid(BlendType.Alpha, UIThemes.HUD, 4, 1);
      // Rows run A, B, X, Y but use nodes 0, 2, 1, 3, so grid order differs from node order; the
      // payload grid must use the same order to line up with these icons. Load indexes
      // PrimaryAbilityNodes up to 23, so at least 24 nodes must exist.
      leftAbilityGrid.SetUIControls(new UIControl[]
      {
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[0].Ability, ButtonType.A, Alignment.Left),
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[2].Ability, ButtonType.B, Alignment.Left),
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[1].Ability, ButtonType.X, Alignment.Left),
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[3].Ability, ButtonType.Y, Alignment.Left)

      });

      // One payload bar per icon, with the same nodes and buttons in the same row order.
      UIGrid                    leftPayloadGrid                 = new UIGrid(BlendType.Alpha, UIThemes.HUD, 4, 1);
      leftPayloadGrid.SetUIControls(new UIControl[]
      {
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[0].Ability, ButtonType.A),
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[2].Ability, ButtonType.B),
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[1].Ability, ButtonType.X),
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[3].Ability, ButtonType.Y)
      });

      // Unthemed grid holding the four key-bind labels beside the payload bars.
      UIGrid leftCLabelGrid = new UIGrid(4, 1);

      // The text comes from InputManager.GetHUDMap for the named binding, and the same string
      // becomes the CommandLabels key, so a rename must change both.
      UIShadowedLabel aCommand = new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                    InputManager.GetHUDMap("Ability Slot - A"));
      UIShadowedLabel bCommand = new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                    InputManager.GetHUDMap("Ability Slot - B"));
      UIShadowedLabel xCommand = new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                    InputManager.GetHUDMap("Ability Slot - X"));
      UIShadowedLabel yCommand = new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                    InputManager.GetHUDMap("Ability Slot - Y"));
      // Dictionary.Add throws on a repeated key, and CommandLabels is new at the start of Load, so
      // each binding name may be added only once.
      CommandLabels.Add("Ability Slot - A", aCommand);
      CommandLabels.Add("Ability Slot - B", bCommand);
      CommandLabels.Add("Ability Slot - X", xCommand);
      CommandLabels.Add("Ability Slot - Y", yCommand);

      leftCLabelGrid.SetUIControls(new UIControl[]
      {
        aCommand, bCommand, xCommand, yCommand
      });

      // The spin indicator only appears when a mission exists and its SpinAlignment is not Center;
      // it sits one row above the upper-left grid, at y = 0.25675 - 3 × 0.061111 ≈ 0.0734, with
      // the alignment passed straight to the bar.
      if (MissionManager.CurrentMission != null && MissionManager.CurrentMission.SpinAlignment != Alignment.Center)
      {
        (MainControl as UICanvas).AddUIControl(StatBarWidth, StatBarHeight * 0.5f - AbilityIconHeight * 3.0f, AbilityIconWidth, AbilityIconHeight,
          (new UICanvas()).AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, new UIBar(MissionManager.CurrentMission.SpinAlignment,  BlendType.Alpha, "spindicator", DrawUtil.TargetReticleGreen,
          DrawUtil.TargetReticleGreen, 0.0f, 1.0f, 1.0f)));
      }
      (MainControl as UICanvas).AddUIControl(StatBarWidth, StatBarHeight * 0.5f - AbilityIconHeight * 2.0f, AbilityIconWidth, AbilityIconHeight * 4.0f, leftAbilityGrid);
      (MainControl as UICanvas).AddUIControl((StatBarWidth + AbilityIconWidth) - UIThemes.HUD.BorderWidth * 0.5f * ClientManager.InverseAspectRatio, StatBarHeight * 0.5f -
        AbilityIconHeight * 2.0f, HudMainScreen.PayloadBarWidth, AbilityIconHeight * 4.0f, leftPayloadGrid);
      (MainControl as UICanvas).AddUIControl((StatBarWidth + AbilityIconWidth) + HudMainScreen.PayloadBarWidth + UIThemes.HUD.BorderWidth * ClientManager.InverseAspectRatio + HudMainScreen.CLabelMargin,
        StatBarHeight * 0.5f - AbilityIconHeight * 2.0f, HudMainScreen.CLabelLength, AbilityIconHeight * 4.0f, leftCLabelGrid);

      // Lower-left group for the LB combinations, nodes 20, 22, 21, 23 in A, B, X, Y order,
      // centred on the lower stat bar at 0.74325.
      UIGrid                    leftRBExtGrid                 = new UIGrid(BlendType.Alpha, UIThemes.HUD, 4, 1);
      leftRBExtGrid.SetUIControls(new UIControl[]
      {
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[20].Ability, ButtonType.LB_A, Alignment.Left),
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[22].Ability, ButtonType.LB_B, Alignment.Left),
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[21].Ability, ButtonType.LB_X, Alignment.Left),
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[23].Ability, ButtonType.LB_Y, Alignment.Left)

      });

      // Payload bars for the same LB nodes in the same order.
      UIGrid                    leftPayloadRBGrid                 = new UIGrid(BlendType.Alpha, UIThemes.HUD, 4, 1);
      leftPayloadRBGrid.SetUIControls(new UIControl[]
      {
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[20].Ability, ButtonType.LB_A),
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[22].Ability, ButtonType.LB_B),
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[21].Ability, ButtonType.LB_X),
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[23].Ability, ButtonType.LB_Y)
      });

      // Key-bind labels for the LB slots, keyed by their Key Binds names like the upper-left ones.
      UIGrid leftRBCLabelGrid = new UIGrid(4, 1);

      UIShadowedLabel aCommandLB = new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                         InputManager.GetHUDMap("Ability Slot - LB_A"));
      UIShadowedLabel bCommandLB = new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                         InputManager.GetHUDMap("Ability Slot - LB_B"));
      UIShadowedLabel xCommandLB = new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                         InputManager.GetHUDMap("Ability Slot - LB_X"));
      UIShadowedLabel yCommandLB = new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                         InputManager.GetHUDMap("Ability Slot - LB_Y"));
      CommandLabels.Add("Ability Slot - LB_A", aCommandLB);
      CommandLabels.Add("Ability Slot - LB_B", bCommandLB);
      CommandLabels.Add("Ability Slot - LB_X", xCommandLB);
      CommandLabels.Add("Ability Slot - LB_Y", yCommandLB);

      leftRBCLabelGrid.SetUIControls(new UIControl[]
      {
        aCommandLB, bCommandLB, xCommandLB, yCommandLB
      });

      (MainControl as UICanvas).AddUIControl(StatBarWidth, (1.0f - StatBarHeight * 0.5f) - AbilityIconHeight * 2.0f, AbilityIconWidth, AbilityIconHeight * 4.0f, leftRBExtGrid);
      (MainControl as UICanvas).AddUIControl((StatBarWidth + AbilityIconWidth) - UIThemes.HUD.BorderWidth * 0.5f * ClientManager.InverseAspectRatio, (1.0f - StatBarHeight * 0.5f) -
        AbilityIconHeight * 2.0f, HudMainScreen.PayloadBarWidth, AbilityIconHeight * 4.0f, leftPayloadRBGrid);
      (MainControl as UICanvas).AddUIControl((StatBarWidth + AbilityIconWidth) + HudMainScreen.PayloadBarWidth + UIThemes.HUD.BorderWidth * ClientManager.InverseAspectRatio + HudMainScreen.CLabelMargin,
        (1.0f - StatBarHeight * 0.5f) - AbilityIconHeight * 2.0f, HudMainScreen.CLabelLength, AbilityIconHeight * 4.0f, leftRBCLabelGrid);

      // Upper-right group for the d-pad slots, nodes 11 to 14 in order, aligned RightSpecial.
      UIGrid                    BExtGrid                 = new UIGrid(BlendType.Alpha, UIThemes.HUD, 4, 1);
      BExtGrid.SetUIControls(new UIControl[]
      {
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[11].Ability, ButtonType.DPadUp, Alignment.RightSpecial),
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[12].Ability, ButtonType.DPadDown, Alignment.RightSpecial),
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[13].Ability, ButtonType.DPadLeft, Alignment.RightSpecial),
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[14].Ability, ButtonType.DPadRight, Alignment.RightSpecial)
      });

      // Payload bars mirroring the d-pad icons row for row.
      UIGrid                    BPayloadGrid                 = new UIGrid(BlendType.Alpha, UIThemes.HUD, 4, 1);
      BPayloadGrid.SetUIControls(new UIControl[]
      {
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[11].Ability, ButtonType.DPadUp),
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[12].Ability, ButtonType.DPadDown),
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[13].Ability, ButtonType.DPadLeft),
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[14].Ability, ButtonType.DPadRight)
      });

      // Right-aligned labels so the text ends near the payload column. On both sides the label
      // column lies CLabelMargin plus one and a half HUD border widths from the payload bars,
      // since the payload offset subtracts half a border and the label offset adds a whole one.
      UIGrid BCLabelGrid = new UIGrid(4, 1);

      UIShadowedLabel C0Command = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                        InputManager.GetHUDMap("Ability Slot - Up"));
      UIShadowedLabel C1Command = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                        InputManager.GetHUDMap("Ability Slot - Down"));
      UIShadowedLabel C2Command = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                        InputManager.GetHUDMap("Ability Slot - Left"));
      UIShadowedLabel C3Command = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                        InputManager.GetHUDMap("Ability Slot - Right"));
      CommandLabels.Add("Ability Slot - Up", C0Command);
      CommandLabels.Add("Ability Slot - Down", C1Command);
      CommandLabels.Add("Ability Slot - Left", C2Command);
      CommandLabels.Add("Ability Slot - Right", C3Command);

      BCLabelGrid.SetUIControls(new UIControl[]
      {
        C0Command, C1Command, C2Command, C3Command
      });

      (MainControl as UICanvas).AddUIControl(1.0f - (StatBarWidth + AbilityIconWidth), StatBarHeight * 0.5f - AbilityIconHeight * 2.0f, AbilityIconWidth, AbilityIconHeight * 4.0f, BExtGrid);
      (MainControl as UICanvas).AddUIControl(1.0f - ((StatBarWidth + AbilityIconWidth) - UIThemes.HUD.BorderWidth * 0.5f * ClientManager.InverseAspectRatio + HudMainScreen.PayloadBarWidth),
        StatBarHeight * 0.5f - AbilityIconHeight * 2.0f, HudMainScreen.PayloadBarWidth, AbilityIconHeight * 4.0f, BPayloadGrid);
      (MainControl as UICanvas).AddUIControl(1.0f - ((StatBarWidth + AbilityIconWidth) + HudMainScreen.PayloadBarWidth + UIThemes.HUD.BorderWidth * ClientManager.InverseAspectRatio + HudMainScreen.CLabelLength +
        HudMainScreen.CLabelMargin), StatBarHeight * 0.5f - AbilityIconHeight * 2.0f, HudMainScreen.CLabelLength, AbilityIconHeight * 4.0f, BCLabelGrid);

      // Only two rows, for nodes 7 and 17 on the right-stick button and flick, so its payload grid
      // is two rows as well.
      UIGrid                    BRBExtGrid                 = new UIGrid(BlendType.Alpha, UIThemes.HUD, 2, 1);
      
      BRBExtGrid.SetUIControls(new UIControl[]
      {
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[7].Ability, ButtonType.RightStickButton, Alignment.RightSpecial),
        new UIHudAbility(ClientManager.LocalShip.PrimaryAbilityNodes[17].Ability, ButtonType.RightStickFlick, Alignment.RightSpecial)
      });

      UIGrid                    BPayloadRBGrid                 = new UIGrid(BlendType.Alpha, UIThemes.HUD, 2, 1);
      BPayloadRBGrid.SetUIControls(new UIControl[]
      {
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[7].Ability, ButtonType.RightStickButton),
        new UIPayloadBar(ClientManager.LocalShip.PrimaryAbilityNodes[17].Ability, ButtonType.RightStickFlick)
      });

      // These two labels go straight onto the canvas rather than into a grid, each one icon row
      // high and stacked one row apart.
      UIShadowedLabel C0CommandRB = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                            InputManager.GetHUDMap("Ability Slot - Sage"));
      UIShadowedLabel C1CommandRB = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.HUD.Font, UIThemes.HUD.TextTint, UIThemes.HUD.TextHighlight,
                                            InputManager.GetHUDMap("Ability Slot - Archetype"));
      CommandLabels.Add("Ability Slot - Sage", C0CommandRB);
      CommandLabels.Add("Ability Slot - Archetype", C1CommandRB);

      (MainControl as UICanvas).AddUIControl(1.0f - (StatBarWidth + AbilityIconWidth), (1.0f - StatBarHeight * 0.5f) - AbilityIconHeight * 2.0f, AbilityIconWidth,
        AbilityIconHeight * 2.0f, BRBExtGrid);
      (MainControl as UICanvas).AddUIControl(1.0f - ((StatBarWidth + AbilityIconWidth) - UIThemes.HUD.BorderWidth * 0.5f * ClientManager.InverseAspectRatio + HudMainScreen.PayloadBarWidth),
        (1.0f - StatBarHeight * 0.5f) - AbilityIconHeight * 2.0f, HudMainScreen.PayloadBarWidth, AbilityIconHeight * 2.0f, BPayloadRBGrid);
      (MainControl as UICanvas).AddUIControl(1.0f - ((StatBarWidth + AbilityIconWidth) + HudMainScreen.PayloadBarWidth + UIThemes.HUD.BorderWidth * ClientManager.InverseAspectRatio + HudMainScreen.CLabelLength +
        HudMainScreen.CLabelMargin), (1.0f - StatBarHeight * 0.5f) - AbilityIconHeight * 2.0f, HudMainScreen.CLabelLength, AbilityIconHeight, C0CommandRB);
      (MainControl as UICanvas).AddUIControl(1.0f - ((StatBarWidth + AbilityIconWidth) + HudMainScreen.PayloadBarWidth + UIThemes.HUD.BorderWidth * ClientManager.InverseAspectRatio + HudMainScreen.CLabelLength +
        HudMainScreen.CLabelMargin), (1.0f - StatBarHeight * 0.5f) - AbilityIconHeight * 2.0f + AbilityIconHeight, HudMainScreen.CLabelLength, AbilityIconHeight, C1CommandRB);

      // MaxLives of 0 picks the infinite tint and later the "Inf" label; either tint then gets
      // alpha 100.
      Color a = (ClientManager.LocalShip.MaxLives != 0 ? UIPayloadBar.Tint : UIPayloadBar.InfiniteTint);

      a.A = 100;

      // Both notched bars start with one notch per life; OnDeath lowers the count to
      // LivesRemaining. Update eases only the front bar.
      SpawnTimerBar = new UINotchedBar((int)ClientManager.LocalShip.MaxLives, 0.08f, Alignment.Bottom, BlendType.Alpha, "solid", a, a, 0.0f, 1.0f, 0.0f);
      SpawnTimerBack = new UINotchedBar((int)ClientManager.LocalShip.MaxLives, 0.08f, Alignment.Bottom, BlendType.Alpha, "solid", new Color(120, 120, 120, 50), new Color(120, 120, 120, 50), 0.0f, 1.0f, 1.0f);

      UILabel spawnTag = new UILabel(Alignment.Center, BlendType.Additive, Fonts.Tahoma_24_Normal_Normal, new Color(120, 120, 120, 50), new Color(120, 120, 120, 50), "SPAWN");

      // Bordered canvas stacking back bar, front bar and SPAWN label on one rectangle at the right
      // edge, centred on the screen: y = 0.5 - 0.122222 ≈ 0.3778, height ≈ 0.2444.
      UICanvas spawnTimerCanvas = new UICanvas(BlendType.Alpha, "solid", "solid", UIThemes.Standard.BorderWidth, UIThemes.HUD.BorderTint, UIThemes.HUD.BorderTint, UIThemes.HUD.BorderTint,
        UIThemes.HUD.BorderTint, "blank", Color.Transparent);

      spawnTimerCanvas.AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, SpawnTimerBack);
      spawnTimerCanvas.AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, SpawnTimerBar);
      spawnTimerCanvas.AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, spawnTag);

      (MainControl as UICanvas).AddUIControl(1.0f - (StatBarWidth + AbilityIconWidth * 0.5f), 0.5f - AbilityIconHeight * 2.0f, AbilityIconWidth * 0.5f, AbilityIconHeight * 4.0f,
        spawnTimerCanvas);

      // The constructor text is replaced right away: MaxLives 3 shows "x3", MaxLives 0 shows
      // "Inf".
      LivesRemaining = new UILabel(BlendType.Alpha, UIThemes.HUD, ClientManager.LocalShip.MaxLives.ToString());
      LivesRemaining.Alignment = Alignment.Right;
      if (ClientManager.LocalShip.MaxLives == 0)
        LivesRemaining.SetText("Inf");
      else
        LivesRemaining.SetText("x" + ClientManager.LocalShip.MaxLives);

      (MainControl as UICanvas).AddUIControl(1.0f - (StatBarWidth + AbilityIconWidth * 1.1f), (1.0f - StatBarHeight * 0.5f) - AbilityIconHeight * 2.5f,
        AbilityIconWidth * 0.5f, AbilityIconHeight * 0.5f, LivesRemaining);


      // Each subscription here has a matching removal in Unload; an event keeps its handlers'
      // target referenced, so a missing removal would leave this screen handling events after
      // unload.
      EventManager.OnDeath += OnDeath;
      EventManager.OnSpawn += OnSpawn;
      EventManager.OnEntityRemoved += OnEntityRemove;
      EventManager.OnEntityAdded += OnEntityAdd;

      // Changing either option rebuilds that whole set of health bars.
      OptionsManager.StringChanges["Game"]["Ally Health Bars"]  += OnHealthBarOptionChange;
      OptionsManager.StringChanges["Game"]["Enemy Health Bars"] += OnEnemyHealthBarOptionChange;

      // A faction switch can turn allies into enemies, so both bar sets react: all bars for the
      // local ship's switch, only that entity's bars otherwise.
      EventManager.OnFactionSwitch                           += HealthBarFactionLogic;
      EventManager.OnFactionSwitch                           += EnemyHealthBarFactionLogic;

      // Half-transparent frame around the shared GameMapScreen.MiniMap control; its width is
      // scaled by the inverse desired aspect ratio against a height of four icon rows.
      MinimapHolder = new UIGrid(BlendType.Alpha, UIThemes.HUD, 1, 1);
      MinimapHolder.SetBackgroundAlpha(127);
      MinimapHolder.AddUIControl(0, 0, GameMapScreen.MiniMap);

      // Add Minimap to the core canvas directly
      (MainControl as UICanvas).AddUIControl(HudMainScreen.StatBarWidth, 0.5f - AbilityIconHeight * 2.0f, AbilityIconHeight * 4.0f * ClientManager.InverseDesiredAspectRatio,
        AbilityIconHeight * 4.0f, MinimapHolder);

      (MainControl as UICanvas).AddUIControl(1.0f - (StatBarWidth + AbilityIconWidth), (1.0f - StatBarHeight * 0.5f) + AbilityIconHeight * 0.4f, AbilityIconWidth,
        AbilityIconHeight * 1.2f, new UIGeminiIndicator());

      // yPos and timeToLive are reused locals; each queue receives its own values, and they sit in
      // different argument positions per queue.
      Single                    yPos            =   0.25f;

      // Red error queue published on UIManager so other code can post to it; it occupies the top
      // tenth of the HUD.
      UIManager.ErrorMessages = new UIMessageQueue(UIThemes.Standard.Font, Alignment.Center, new Color(255, 0, 0, 255), 0, 0.05f, 0.25f, null, 0.5f,
        HudMainScreen.CLabelLength, yPos, 2.5f, 10.0f);

      (MainControl as UICanvas).AddUIControl(0.1f, 0.0f, 0.8f, 0.1f, UIManager.ErrorMessages);

      yPos                      =   0.0f;

      Single                    timeToLive      =   float.MaxValue;

      // Yellow alert queue; timeToLive is float.MaxValue here, in the last position where the
      // error queue has 10.0.
      UIManager.AlertMessages = new UIMessageQueue(UIThemes.Standard.Font, Alignment.Center, new Color(255, 255, 0, 255), 8, 0.05f, 0.25f, null, 0.5f,
        HudMainScreen.CLabelLength, yPos, 2.5f, timeToLive);

      (MainControl as UICanvas).AddUIControl(0.1f, 0.1f, 0.8f, 0.1f, UIManager.AlertMessages);

      yPos                      =   0.0f;
      timeToLive                =   3.0f;

      // Green completion queue; timeToLive 3.0 goes in the position that holds 2.5 for the other
      // two queues.
      UIManager.CompletionMessages = new UIMessageQueue(UIThemes.Standard.Font, Alignment.Center, new Color(0, 255, 0, 255), 8, 0.05f, 0.25f, null, 0.5f,
        HudMainScreen.CLabelLength, yPos, timeToLive, 10.0f);

      (MainControl as UICanvas).AddUIControl(0.1f, 0.2f, 0.8f, 0.1f, UIManager.CompletionMessages);
      // Six-entry message feed near the bottom; AddMessage and OnDeath write to it through the
      // static field.
      MessageList                 = new UIMessageList(6, 5.0f, false);
      (MainControl as UICanvas).AddUIControl(0.1f, 0.75f, 0.8f, 0.25f, MessageList);

      // One-entry vote list; VoteMessage resets its message time on every call.
      VoteList                    = new UIMessageList(1, 20.0f, false);
      VoteList.UseEGT             = true;
      (MainControl as UICanvas).AddUIControl(0.1f, 0.45f, 0.8f, 0.1f, VoteList);

      // Nine-entry chat list sharing its rectangle with DebugMessageList.
      ChatList                    = new UIMessageList(9, 18.0f, false);
      ChatList.UseEGT             = true;
      (MainControl as UICanvas).AddUIControl(0.40f, 0.625f, 0.5f, 0.375f, ChatList);

      // uid to canvas
      StatTextControls = new Dictionary<ushort, UIWorldCanvas>();
      // Replaced with empty dictionaries on every Load, so entries from an earlier load are no
      // longer tracked here.
      HealthBarControls = new Dictionary<ushort, UIWorldCanvas>();
      EnemyHealthBarControls = new Dictionary<ushort, UIWorldCanvas>();

      // Auxbay message
      AuxBayHelp = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, new Color(255, 255, 255, 45), new Color(255, 255, 255, 45), "");

      (MainControl as UICanvas).AddUIControl(0.10f, 0.55f, 0.8f, 0.05f, AuxBayHelp);
      DoPendingAuxBayHelp();

      // Death Log message
      DeathLogHelp = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, new Color(255, 255, 255, 45), new Color(255, 255, 255, 45), "");

      (MainControl as UICanvas).AddUIControl(0.10f, 0.6f, 0.8f, 0.05f, DeathLogHelp);
      DoPendingDeathLogHelp();

      (MainControl as UICanvas).AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, new UIWPHud(0.2f));

      // Bottom-right objective text, empty until SetObjective is called.
      Objective = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.Standard.Font, DrawUtil.TargetReticleGreen, DrawUtil.TargetReticleGreen, "");
      (MainControl as UICanvas).AddUIControl(0.025f, 0.95f, 0.95f, 0.05f, Objective);

      // Spectators get a prompt naming the Pause Menu binding; OnMoveToForeground removes it once
      // the local ship has a faction.
      if (ClientManager.LocalShip.Faction.Type == FactionType.Spectator)
      {
        SelectSideHelp = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, Color.White, Color.White,
                                             "Press [" + InputManager.GetMap("Pause Menu") + "] to Select a Faction");
        (MainControl as UICanvas).AddUIControl(0.0f, 0.0f, 1.0f, CLabelLength, SelectSideHelp);
      }

      // Empty one-cell grid across the bottom strip; Load puts nothing into it.
      FollowingLabelHolder = new UIGrid(1, 1);
      (MainControl as UICanvas).AddUIControl(0.0f, 0.925f, 1.0f, CLabelLength, FollowingLabelHolder);

      // LatencyBar is created only in networked missions, while Update uses it whenever
      // NetManager.LocalPeer is set. Update clamps the round-trip time to the bar's Max.
      if (MissionManager.CurrentMission.IsNetworked)
      {
        LatencyBar = new UIBar(Alignment.Bottom, BlendType.Alpha, "solid", Color.White, Color.White, 0.0f, 250.0f, 0.0f);

        UIGrid latencyGrid   = new UIGrid(BlendType.Alpha, UIThemes.HUD, 5, 1);
        UIGrid bandwidthGrid = new UIGrid(BlendType.Alpha, UIThemes.HUD, 1, 1);
        UICanvas bandwidthBarCanvas = new UICanvas();
        bandwidthGrid.AddUIControl(0, 0, LatencyBar);

        bandwidthBarCanvas.AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, bandwidthGrid);
        bandwidthBarCanvas.AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, latencyGrid);

        // Bottom edge of the lower-left ability grid, 0.74325 + 0.122222 ≈ 0.8655; the latency
        // column runs from there to the bottom, a third of a stat bar wide.
        Single latencyY = (1.0f - StatBarHeight * 0.5f) + AbilityIconHeight * 2.0f;

         // Add Latency/Bandwidth Bar to the core canvas directly
        (MainControl as UICanvas).AddUIControl(HudMainScreen.StatBarWidth, latencyY, HudMainScreen.StatBarWidth * 0.3333f, 1.0f - latencyY, bandwidthBarCanvas);
      }

      // Created in every build; only DebugMessage writes to it, and calls to that method exist
      // only in DEBUG builds.
      DebugMessageList = new UIMessageList(9, 10.0f, false);
      (MainControl as UICanvas).AddUIControl(0.40f, 0.625f, 0.5f, 0.375f, DebugMessageList);

      // Must follow every CommandLabels.Add, since only bindings that already have a label get a
      // change handler.
      HookKeyBindChanges();

      // Builds bars for every entity already known; needs Instance and the new dictionaries, both
      // set by now.
      ResetHealthBars();
      ResetEnemyHealthBars();

      // Base Load runs last, once MainControl is fully built.
      base.Load();
    }

    /// <summary>
    /// Base Unload runs first; then each delta attached to a bloom parameter in Load is deleted and
    /// every handler Load added is removed. The health bar dictionaries keep their entries.
    /// </summary>
    public override void Unload()
    {
      base.Unload();

      for (Int32 i = 0; i < Deltas.Count; i++)
        Deltas[i].Delete();

      EventManager.OnDeath -= OnDeath;
      EventManager.OnSpawn -= OnSpawn;
      EventManager.OnEntityRemoved -= OnEntityRemove;
      EventManager.OnEntityAdded -= OnEntityAdd;

      OptionsManager.StringChanges["Game"]["Ally Health Bars"]  -= OnHealthBarOptionChange;
      OptionsManager.StringChanges["Game"]["Enemy Health Bars"] -= OnEnemyHealthBarOptionChange;

      EventManager.OnFactionSwitch                           -= HealthBarFactionLogic;
      EventManager.OnFactionSwitch                           -= EnemyHealthBarFactionLogic;

      // Only MessageList is cleared, so AddMessage and kill messages stop posting; the vote, chat
      // and debug lists keep their last instances.
      MessageList                 = null;

      UnhookKeyBindChanges();
      // Cleared after unhooking, which finds handlers through CommandLabelDelegates rather than
      // this dictionary.
      CommandLabels.Clear();
    }

    /// <summary>
    /// Calls to this method are compiled only when WINDOWS is defined; otherwise no binding or
    /// controller handlers are attached and labels keep the text set in Load.
    /// </summary>
    [Conditional("WINDOWS")]
    private void HookKeyBindChanges()
    {
      CommandLabelDelegates = new Dictionary<String, StringInDelegate>();

      foreach (String s in OptionsManager.Strings["Key Binds"].Keys)
      {
        // A fresh local per iteration gives each lambda its own command regardless of how the
        // compiler captures the foreach variable.
        String command          = s;

        if (CommandLabels.ContainsKey(command))
        {
          // The delegate is stored so Unhook can remove this exact instance; a new lambda would
          // not match and would stay subscribed. The option's new value is ignored and the label
          // text is re-read from InputManager.
          CommandLabelDelegates.Add(command, (String s1) =>
          {
            CommandLabels[command].SetText(InputManager.GetHUDMap(command));
          });

          OptionsManager.StringChanges["Key Binds"][command]               += CommandLabelDelegates[command];
        }
      }

      // A primary controller change refreshes every label through PrimaryControllerChanged.
      InputManager.PrimaryControllerChanged                              += PrimaryControllerChanged;
    }

    [Conditional("WINDOWS")]
    private void UnhookKeyBindChanges()
    {
      // Walks the same option keys as Hook and removes only handlers that were stored.
      foreach (String s in OptionsManager.Strings["Key Binds"].Keys)
      {
        String command          = s;

        if (CommandLabelDelegates.ContainsKey(command))
          OptionsManager.StringChanges["Key Binds"][command]               -= CommandLabelDelegates[command];
      }

      CommandLabelDelegates.Clear();

      InputManager.PrimaryControllerChanged                              -= PrimaryControllerChanged;
    }

    /// <summary>
    /// Refreshes each binding that has a label; the gamepad argument is not used.
    /// </summary>
    private void PrimaryControllerChanged(GamepadWrapper gamepad)
    {
      foreach (String s in OptionsManager.Strings["Key Binds"].Keys)
      {
        String                  command     =   s;

        if (CommandLabels.ContainsKey(command))
          CommandLabels[command].SetText(InputManager.GetHUDMap(command));
      }
    }

    #endregion

    #region State Management

    /// <summary>
    /// Together with Update skipping its copy while exiting, this makes Alpha read 0 for the whole
    /// exit transition.
    /// </summary>
    public override void OnBeginTransitionExit()
    {
      _Alpha              = 0.0f;

      base.OnBeginTransitionExit();
    }

    /// <summary>
    /// Drops the select-faction prompt once the local ship is no longer a spectator; nulling the
    /// field means this happens once.
    /// </summary>
    public override void OnMoveToForeground()
    {
      if (SelectSideHelp != null && ClientManager.LocalShip != null && ClientManager.LocalShip.Faction.Type != FactionType.Spectator)
      {
        SelectSideHelp.RemoveControlFromManager();
        SelectSideHelp    = null;
      }

      base.OnMoveToForeground();
    }

    /// <summary>
    /// Screen transitions and layer changes both feed Transition, this one with the screen's
    /// transition position.
    /// </summary>
    public override void UpdateTransition()
    {
      Transition(TransitionPosition);
    }

    /// <summary>
    /// Same as UpdateTransition but driven by the layer-change position.
    /// </summary>
    public override void UpdateLayerTransition()
    {
      Transition(LayerChangePosition);
    }

    /// <summary>
    /// Fades and scales the HUD about the screen centre. With master scale s and progress t the
    /// rectangle is x = 0.5 - 0.5s, y = (1 - t·s)/2, width s, height t·s: s = 0.9, t = 1 gives
    /// (0.05, 0.05, 0.9, 0.9), and t = 0.5 gives height 0.45 from y = 0.275. MinimapHolder gets its
    /// own multiplier of t.
    /// </summary>
    private void Transition(Single t)
    {
      Single                    masterScale     =   OptionsManager.Numbers["Video"][HudMainScreen.Scale];
      
      SetReticleAlpha(t);
      MainControl.SetAlphaMultiplier(t);
      MainControl.UpdateDisplayRectRelativeToParent(MathHelper.Lerp(0.5f, 0f, masterScale), (1.0f - t * masterScale) * 0.5f, masterScale, t * masterScale);
      MinimapHolder.SetAlphaMultiplier(t);
    }

    /// <summary>
    /// Returns early without a local ship after base.Update, so none of the per-frame HUD logic
    /// runs between ships.
    /// </summary>
    public override void Update()
    {
      base.Update();

      if (ClientManager.LocalShip == null)
        return;

      if (TransitionState != ScreenTransitionState.Exiting)
        _Alpha            = MainControl.AlphaMultiplier;

      // spawnRatio is the elapsed share of the respawn wait: 3 remaining of a maximum of 10 gives
      // 1 - 0.3 = 0.7, which the front spawn bar eases toward.
      SpawnTimer spawnTimer = ClientManager.SpawnTimers[ClientManager.LocalShip.Faction.Type];
      float spawnRatio = 1.0f - spawnTimer.GetSpawnTimeForEntity(ClientManager.LocalShip) / spawnTimer.MaxSpawnTime;

      MathUtil.Ease( ref SpawnTimerBar._Current, spawnRatio, StatBarEaseSpeed);

      // Eases toward the round-trip time capped at Max, so ratio stays in 0..1. Colour goes green
      // to yellow over the lower half and yellow to red over the upper half: ratio 0.25 is halfway
      // green to yellow, 0.75 halfway yellow to red.
      if ( NetManager.LocalPeer != null )
      {
        MathUtil.Ease( ref LatencyBar._Current, Math.Min( NetManager.LocalPeer.Peer.RoundTripTime, LatencyBar.Max ), StatBarEaseSpeed );
        float ratio = LatencyBar.Current / LatencyBar.Max;
        if (ratio < 0.5f)
          LatencyBar.SetForegroundColor(Color.Lerp(Color.Green, Color.Yellow, ratio * 2.0f));
        else
          LatencyBar.SetForegroundColor(Color.Lerp(Color.Yellow, Color.Red, (ratio - 0.5f) * 2.0f));
      }

      // The death log can open only while the local ship is dead outside rostrum missions, with
      // neither pop-up up and DeathLogHelp showing text; OnSpawn clears that text, which closes
      // this gate.
      if (!MissionManager.CurrentMission.IsRostrumMission && ClientManager.LocalShip.Live == 0 && AuxBayPop == null && DeathLogPop == null && DeathLogHelp.Text != "")
      {
        Boolean open            =   false;

        // Keyboard needs Left Shift held as R is released; a gamepad needs LB and RB held
        // together. Held buttons stay Pressed across frames, so the DeathLogPop null check is what
        // prevents a new screen every frame.
        if (InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse)
          open = SKeyboard.KeyStates[SKeys.LShft].WrapperState == ButtonWrapperState.Pressed && SKeyboard.KeyStates[SKeys.R].WrapperState == ButtonWrapperState.JustReleased;
        else
          open = InputManager.PrimaryController.Buttons.LB.State == ButtonWrapperState.Pressed && InputManager.PrimaryController.Buttons.RB.State == ButtonWrapperState.Pressed;

        if (open)
        {
          // The exit logic clears the field so the log can be opened again after it closes.
          DeathLogPop           =   GameScreenManager.CreateDeathLogScreen(this, null);
          DeathLogPop.IsForegroundExclusive = true;
          DeathLogPop.OnExitLogic += delegate()
          {
            DeathLogPop = null;
          };
        }
      }

      // The aux-bay chooser opens on right-stick release while dead, with aux bays active, no
      // pop-up open and AuxBayHelp showing text.
      if (MissionManager.CurrentMission.AuxBaysActive && AuxBayPop == null && DeathLogPop == null && ClientManager.LocalShip.Live == 0 && AuxBayHelp.Text != "" && InputManager.PrimaryController.Buttons.RightStick.State == ButtonWrapperState.JustReleased)
      {
        // Bays form a plus shape in a 3x3 grid with bay 1 in cell (1,1) and bays 2 to 5 around it;
        // the corners stay empty.
        UIGrid                  grid                =   new UIGrid(3, 3);
        grid.AddUIControl(0, 1, CreateBayControl(2));
        grid.AddUIControl(1, 0, CreateBayControl(3));
        grid.AddUIControl(1, 1, CreateBayControl(1));
        grid.AddUIControl(1, 2, CreateBayControl(4));
        grid.AddUIControl(2, 1, CreateBayControl(5));

        // When wider than tall the first size value is scaled by the inverse aspect ratio,
        // otherwise the second by the aspect ratio: 1.778 gives (1.125, 2) and 0.5 gives (2, 1).
        RectangleF              bounds          =   default( RectangleF );
        if (ClientManager.AspectRatio > 1.0f)
          bounds              =   new RectangleF(2.0f * ClientManager.InverseAspectRatio, 2.0f);
        else
          bounds              =   new RectangleF(2.0f, 2.0f * ClientManager.AspectRatio);

        AuxBayPop               =   GameScreenManager.CreatePopUp(this, null, default(Single), false, null, bounds).SetTransitionEdges();
        AuxBayPop.IsForegroundExclusive                         =   true;
        // Transparent frame so only the bay cards show; cursor focus starts on bay 1 in the centre
        // cell.
        AuxBayPop.MainControl.SetBackgroundAlpha(0);
        AuxBayPop.MainControl.SetForegroundColor(Color.Transparent);
        AuxBayPop.SetBody(grid);
        AuxBayPop.AutoCursorFocus                               =   grid.Controls[1, 1];
        // Plain assignment replaces any exit handler already on the pop-up; clearing the field
        // lets the chooser open again.
        AuxBayPop.OnExitLogic                                   =   delegate() { AuxBayPop = null; };
      }
      
      // Runs every frame so enemy bar alpha follows HUD alpha, entity visibility and the current
      // target.
      UpdateEnemyHealthBarVisibility();
    }

    /// <summary>
    /// Each enemy bar's alpha is HUD Alpha times the entity's Visibility(). For the entity the
    /// local ship is targeting, the bar is hidden instead while the Target Reticle option is On.
    /// Every key must still be present in ClientManager.EByID.
    /// </summary>
    private void UpdateEnemyHealthBarVisibility()
    {
      if ( EnemyHealthBarControls == null )
        return;

      Boolean hideActive = OptionsManager.Strings["Game"]["Target Reticle"] == "On";
      foreach ( UInt16 uid in EnemyHealthBarControls.Keys )
      {
        Entity e                                                        = ClientManager.EByID[uid];
        Single       og                                                 = Alpha * e.Visibility();
        Single       n                                                  = hideActive ? 0.0f : og;
        EnemyHealthBarControls[uid].SetAlphaMultiplier( ClientManager.LocalShip.TargetUID != uid ? og : n );
      }
    }

    /// <summary>
    /// Calls to this method are compiled only when DEBUG is defined.
    /// </summary>
    [Conditional("DEBUG")]
    private void DebugPositionLogic()
    {
      if (DebugPosition)
      {
        Single frac = (Single)(ClientManager.TotalGameTimeSeconds - (Int32)ClientManager.TotalGameTimeSeconds);
      }
    }

    /// <summary>
    /// Reticles are hidden when the HUD drops to the background; Transition sets them again as it
    /// comes back.
    /// </summary>
    public override void OnBecomeBackground()
    {
      base.OnBecomeBackground();

      SetReticleAlpha(0.0f);
    }

    /// <summary>
    /// Reticles are hidden once the HUD exits.
    /// </summary>
    public override void OnExit()
    {
      base.OnExit();
      
      SetReticleAlpha(0.0f);
    }

    #endregion

    #region Event System Logic

    /// <summary>
    /// Bars are removed before the local-ship check so they go even when there is no local ship.
    /// Always returns false.
    /// </summary>
    public Boolean OnDeath(Entity dead, Entity killer)
    {
      HealthBarDeathLogic(dead);
      EnemyHealthBarDeathLogic(dead);

      if (ClientManager.LocalShip == null)
        return false;

      if (dead.UID == ClientManager.LocalShip.UID)
      {
        // With limited lives the counter and both notched bars drop to LivesRemaining; with
        // MaxLives 0 they stay as Load set them.
        if (ClientManager.LocalShip.MaxLives != 0)
        {
          LivesRemaining.SetText("x" + ClientManager.LocalShip.LivesRemaining);
          SpawnTimerBar.NumNotches = ClientManager.LocalShip.LivesRemaining;
          SpawnTimerBack.NumNotches = ClientManager.LocalShip.LivesRemaining;
        }

        // Arms the death-log hint, which appears after TimeToAuxBayInput if the ship is still
        // dead.
        DoPendingAuxBayHelp();
        DoPendingDeathLogHelp();
      }

      // Kill messages are skipped for world objects, for pairs ClientManager.SameOrOwned reports
      // true, when the mission disables them, or when MessageList is null.
      if (MissionManager.CurrentMission.KillMessagesEnabled && dead.GetArchetype() != Archetype.WObject && MessageList != null && !ClientManager.SameOrOwned(dead.UID, killer.UID))
      {
        // Tint defaults to the killer's faction; kills by the local ship or anything it owns use
        // PlayerMessageTint, and the local ship's own losses show red. The first test wins when
        // both apply.
        Color tint = killer.Faction.Tint;

        if (killer.UID == ClientManager.LocalShip.UID || (killer.UIDofOwner == ClientManager.LocalShip.UID))
          tint = DrawUtil.PlayerMessageTint;
        else if (dead.UID == ClientManager.LocalShip.UID || dead.UIDofOwner == ClientManager.LocalShip.UID)
          tint = Color.Red;

        String ret;

        // Owned entities are named through their owner: unowned gives the plain message name,
        // owned by the local ship gives "Your Drone", owned by someone else gives the owner's name
        // plus "'s Drone". The owner must resolve in EByID.
        String killerTag = killer.UIDofOwner == 0 ? killer.GetInMessageName() :
            ((killer.UIDofOwner == ClientManager.LocalShip.UID ? "Your " : ClientManager.EByID[killer.UIDofOwner].GetInMessageName() + "'s ") + killer.GetInMessageName());

        if (killer.UID != dead.UID)
        {
          String   deadTag = dead.UIDofOwner == 0 ? dead.GetInMessageName() :
              ((dead.UIDofOwner == ClientManager.LocalShip.UID ? "Your " : ClientManager.EByID[dead.UIDofOwner].GetInMessageName() + "'s ") + dead.GetInMessageName());

          ret = killerTag + " killed " + deadTag;
        }
        else
          ret = killerTag + " got tired of living.";

        MessageList.AddMessage(new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.Standard.Font, tint, tint, ret));
      }

      return false;
    }

    /// <summary>
    /// For the local ship, respawn clears both help texts, which also closes their Update gates,
    /// and removes any pop-up not already exiting so it is not removed twice. Bars are then rebuilt
    /// for the spawned entity, which must be in EByID.
    /// </summary>
    public void OnSpawn(UInt16 uid)
    {
      if (uid == ClientManager.LocalShip.UID)
      {
        AuxBayHelp.SetText("");
        DeathLogHelp.SetText("");

        if (AuxBayPop != null && AuxBayPop.TransitionState != ScreenTransitionState.Exiting)
          GameScreenManager.RemoveScreen(AuxBayPop);

        if (DeathLogPop != null && DeathLogPop.TransitionState != ScreenTransitionState.Exiting)
          GameScreenManager.RemoveScreen(DeathLogPop);
      }

      HealthBarSpawnLogic(ClientManager.EByID[uid]);
      EnemyHealthBarSpawnLogic(ClientManager.EByID[uid]);
    }

    /// <summary>
    /// Only entities that arrive alive (Live == 1) get bars here; others get them when they spawn.
    /// </summary>
    public void OnEntityAdd(UInt16 uid)
    {
      Entity e = ClientManager.EByID[uid];

      if (e.Live == 1)
      {
        HealthBarSpawnLogic(e);
        EnemyHealthBarSpawnLogic(e);
      }
    }

    /// <summary>
    /// Drops the entity's floating stat text, ally bar and enemy bar; the uid must still resolve in
    /// EByID when this runs.
    /// </summary>
    public void OnEntityRemove(UInt16 uid)
    {
      if (StatTextControls != null && StatTextControls.ContainsKey(uid))
      {
        StatTextControls[uid].RemoveControlFromManager();
        StatTextControls.Remove(uid);
      }

      if (HealthBarControls != null)
        RemoveHealthBar(ClientManager.EByID[uid]);

      if ( EnemyHealthBarControls != null )
        RemoveEnemyHealthBar( ClientManager.EByID[uid] );
    }

    #endregion

    private void DoPendingAuxBayHelp()
    {
    }

    /// <summary>
    /// Schedules the hint through DelayedFunctions rather than showing it now. The callback
    /// rechecks that the ship exists, is still dead and that EventManager.DeathLog has entries,
    /// then words the hint for keyboard or gamepad. Rostrum and story missions never schedule it.
    /// </summary>
    private void DoPendingDeathLogHelp()
    {
      if (!MissionManager.CurrentMission.IsRostrumMission && !MissionManager.CurrentMission.IsStoryMission && ClientManager.LocalShip.Live == 0)
      {
        ClientManager.DelayedFunctions.Add(new DFunction(TimeToAuxBayInput, delegate()
        {
          if (ClientManager.LocalShip != null && ClientManager.LocalShip.Live == 0 && EventManager.DeathLog.Count > 0)
          {
            DeathLogHelp.SetText(InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse ? "Press [Shift + R] to view Death Log." :
              "Press [LB + RB] to view Death Log.");
          }
        }, false, null));
      }
    }

    #region Common Screen Functions

    /// <summary>
    /// Credits the killer's top owner. Only kills of manned entities by the local ship post
    /// progress, against a fixed target of 30. Example: 12 kills against a best rival of 9 gives
    /// "Kills: [12/30]", progress 0.4 and "Leading by [+3]."; 7 against 9 gives "Trailing leader by
    /// [-2]." Always returns false.
    /// </summary>
    public static Boolean DeathmatchKillLogic(Entity dead, Entity killer)
    {
      killer                    =   killer.RecurseToOwner();

      if (killer.UID == ClientManager.LocalShip.UID && dead.IsManned())
      {
        // Kill count of the best manned entity other than the local player, taken from ETargets.
        UInt16 secondHighestKillCount = ETargets.MannedHighestKillsNonLocalPlayer.GetFirstValidTarget(false).KillCount;
        Int32 killCountDiff = ((Int32)killer.KillCount) - ((Int32)secondHighestKillCount);
        String leadTag = "";
        if (killCountDiff > 0)
          leadTag = "Leading by [+" + killCountDiff + "].";
        else if (killCountDiff < 0)
          leadTag = "Trailing leader by [" + killCountDiff + "].";
        else
          leadTag = "Tied for the lead.";

        UIManager.AddCompletionMessage("Kills: [" + killer.KillCount + "/" + 30 + "]", null, (Single)killer.KillCount / 30.0f, leadTag,
          null, SBType.KillStreaks);
      }

      return false;
    }

    /// <summary>
    /// Compiled only in DEBUG builds, and even then posts only while ShowDebugMessages is true.
    /// </summary>
    [Conditional("DEBUG")]
    public static void DebugMessage(String message, Color tint, Entity messager = null, String soundCue = null)
    {
      if (ShowDebugMessages)
      {
        if (messager != null)
          message = messager.GetInMessageName() + ": " + message;

        if (soundCue != null)
          AudioManager.PlaySound(SBType.UI, soundCue);

        if (DebugMessageList != null)
          DebugMessageList.AddMessage(new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.Standard.Font, tint, tint, message));
      }
    }
    /// <summary>
    /// Prefixes the sender's message name, plays the optional UI sound and posts to MessageList;
    /// the sound plays even when the list is null.
    /// </summary>
    public static void AddMessage(String message, Color tint, Entity messager = null, String soundCue = null)
    {
      if (messager != null)
        message = messager.GetInMessageName() + ": " + message;

      if (soundCue != null)
        AudioManager.PlaySound(SBType.UI, soundCue);

      if (MessageList != null)
        MessageList.AddMessage(new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.Standard.Font, tint, tint, message));
    }

    /// <summary>
    /// Sets the list's max message time to this message's lifetime, default 4, before adding it.
    /// </summary>
    public static void VoteMessage(String message, Color tint, Single messageLifetime = 4.0f, String soundCue = null)
    {
      if (soundCue != null)
        AudioManager.PlaySound(SBType.UI, soundCue);

      if (VoteList != null)
      {
        VoteList.SetMaxMessageTime(messageLifetime);

        VoteList.AddMessage(new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, tint, tint, message));
      }
    }

    /// <summary>
    /// Right-aligned chat entry; dropped if ChatList does not exist.
    /// </summary>
    public static void ChatMessage(String message, Color tint, String soundCue = null)
    {
      if (soundCue != null)
        AudioManager.PlaySound(SBType.UI, soundCue);

      if (ChatList != null)
        ChatList.AddMessage(new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.Standard.Font, tint, tint, message));
    }

    /// <summary>
    /// Floating numbers over an entity. The first call for a receiver creates a world canvas
    /// attached at offset (10, 20) holding an animated list; later calls only add a label of damage
    /// plus postFix. ActiveLayerIndex is switched to the HUD's layer while the canvas is created
    /// and added, then restored.
    /// </summary>
    public static void AddStatText(Int32 damage, Entity receiver, Color tint, Vector2 velocity, Vector2 acceleration, UIFont font, String postFix = "")
    {
      if (Instance == null || Instance.MainControl == null || StatTextControls == null)
        return;

      if (!StatTextControls.ContainsKey(receiver.UID))
      {
        Byte i = UIManager.ActiveLayerIndex;
        UIManager.ActiveLayerIndex = Instance.MainControl.LayerIndex;

        StatTextControls.Add(receiver.UID, new UIWorldCanvas(null, new UIWorldAttacher(new Vector2(10.0f, 20.0f), receiver), true));
        // The list is the canvas's first child, which the Controls[0] cast below relies on.
        StatTextControls[receiver.UID].AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, new UIAnimMessageList(24, 2.0f));

        (Instance.MainControl as UICanvas).AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, StatTextControls[receiver.UID]);

        UIManager.ActiveLayerIndex = i;
      }

      (StatTextControls[receiver.UID].Controls[0] as UIAnimMessageList).AddMessage(velocity,
        new UIShadowedLabel(Alignment.Center, BlendType.Alpha, font, tint, tint, damage.ToString() + postFix), acceleration);
    }

    /// <summary>
    /// Any change to the option rebuilds all ally bars; the new value is read through
    /// HealthBarsActive.
    /// </summary>
    private static void OnHealthBarOptionChange(String s)
    {
      ResetHealthBars();
    }

    private static void HealthBarDeathLogic(Entity dead)
    {
      RemoveHealthBar(dead);
    }

    private static void HealthBarSpawnLogic(Entity spawn)
    {
      ResetHealthBar(spawn);
    }

    /// <summary>
    /// The local ship switching changes who counts as an ally, so all bars are rebuilt; another
    /// entity's switch rebuilds only its bar if EByID knows it.
    /// </summary>
    private static void HealthBarFactionLogic(FactionType oldFaction, FactionType newFaction, UInt16 uid)
    {
      if (uid == ClientManager.LocalShip.UID)
        ResetHealthBars();
      else if (ClientManager.EByID.ContainsKey(uid))
        ResetHealthBar(ClientManager.EByID[uid]);
    }

    /// <summary>
    /// Ally bars go only to entities whose archetype is at most WObject, never to the local ship,
    /// and for non-spectators never to enemies; spectators get bars on every such entity. An
    /// existing bar is left alone.
    /// </summary>
    private static void AddHealthBar(Entity e)
    {
      if (!HealthBarsActive || Instance == null || HealthBarControls == null || e.GetArchetype() > Archetype.WObject)
        return;

      if (e.UID != ClientManager.LocalShip.UID)
      {
        if (ClientManager.LocalShip.Faction.Type != FactionType.Spectator)
        {
          if (ClientManager.LocalShip.EntityIsEnemySmart(e))
            return;
        }
      }
      else
        return;

      if (!HealthBarControls.ContainsKey(e.UID))
      {
        Color color = DrawUtil.GetHealthBarColor(e);
        // Bar size scales inversely with hull default scale: 30 over 15 gives 2, so the attacher
        // offset is (14, 4) and the bar height 0.085 × 2 × 0.5 = 0.085.
        Single scale = HealthBarRadius / e.GetHull().DefaultScale;

        // Controls are created on the HUD's layer; the previous active layer is restored at the
        // end.
        Byte i = UIManager.ActiveLayerIndex;
        UIManager.ActiveLayerIndex = Instance.MainControl.LayerIndex;

        HealthBarControls.Add(e.UID, new UIWorldCanvas(null, new UIWorldAttacher(new Vector2(1.75f * scale * 4.0f, 4.0f), e), false));

        // Black translucent backing holding a notched shield bar.
        UIGrid shadow = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1);
        shadow.SetForegroundColor(Color.Black);
        shadow.SetBackgroundColor(Color.Black);
        shadow.SetBackgroundAlpha(60);

        shadow.AddUIControl(0, 0, new UINotchedStatBar(Alignment.Left, BlendType.Alpha, "solid", color, color,
          e.UID, StatType.Shield, StatBarType.AbsoluteMinToAbsoluteMax, StatBarEaseSpeed, 250.0f, 1.0f));

        HealthBarControls[e.UID].AddUIControl(0.375f, 0.25f, 0.25f, 0.085f * scale * 0.5f, shadow);

        if (ShouldAddNameTag(e, "Ally Health Bars"))
          HealthBarControls[e.UID].AddUIControl(0.0f, 0.5f, 1.0f, 0.5f, new UINameTag(e.UID, Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, color, color, e.Name));

        (Instance.MainControl as UICanvas).AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, HealthBarControls[e.UID]);

        UIManager.ActiveLayerIndex = i;
      }
    }

    private static void RemoveHealthBar(Entity e)
    {
      if (HealthBarControls.ContainsKey(e.UID))
      {
        HealthBarControls[e.UID].RemoveControlFromManager();
        HealthBarControls.Remove(e.UID);
      }
    }

    /// <summary>
    /// Remove then add rebuilds the bar so colour, scale and name tag follow the entity's current
    /// state, or leaves none if it no longer qualifies.
    /// </summary>
    public static void ResetHealthBar(Entity e)
    {
      RemoveHealthBar(e);
      AddHealthBar(e);
    }

    /// <summary>
    /// Walks every known entity; AddHealthBar applies the per-entity filters.
    /// </summary>
    private static void InitializeHealthBars()
    {
      if (!HealthBarsActive)
        return;

      foreach (UInt16 uid in ClientManager.EByID.Keys)
        AddHealthBar(ClientManager.EByID[uid]);
    }

    private static void ClearHealthBars()
    {
      foreach (UInt16 uid in HealthBarControls.Keys)
        HealthBarControls[uid].RemoveControlFromManager();

      HealthBarControls.Clear();
    }

    /// <summary>
    /// Clearing first means entities that no longer qualify lose their bars.
    /// </summary>
    private static void ResetHealthBars()
    {
      ClearHealthBars();
      InitializeHealthBars();
    }

    /// <summary>
    /// Any option value other than exactly "Off" counts as active.
    /// </summary>
    private static Boolean HealthBarsActive
    {
      get
      {
        return OptionsManager.Strings["Game"]["Ally Health Bars"] != "Off";
      }
    }
    
    private static void OnEnemyHealthBarOptionChange(String s)
    {
      ResetEnemyHealthBars();
    }

    private static void EnemyHealthBarDeathLogic(Entity dead)
    {
      RemoveEnemyHealthBar(dead);
    }

    private static void EnemyHealthBarSpawnLogic(Entity spawn)
    {
      ResetEnemyHealthBar(spawn);
    }

    private static void EnemyHealthBarFactionLogic(FactionType oldFaction, FactionType newFaction, UInt16 uid)
    {
      if (uid == ClientManager.LocalShip.UID)
        ResetEnemyHealthBars();
      else if (ClientManager.EByID.ContainsKey(uid))
        ResetEnemyHealthBar(ClientManager.EByID[uid]);
    }

    /// <summary>
    /// Enemy bars skip super entities, never appear for spectators, and go only to entities the
    /// local ship regards as enemies.
    /// </summary>
    private static void AddEnemyHealthBar( Entity e )
    {
      if ( !EnemyHealthBarsActive || Instance == null || EnemyHealthBarControls == null || e.IsSuperEntity )
        return;

      if ( ClientManager.LocalShip.Faction.Type == FactionType.Spectator )
      {
        return;
      }
      else if ( !ClientManager.LocalShip.EntityIsEnemySmart( e ) )
        return;

      if ( !EnemyHealthBarControls.ContainsKey( e.UID ) )
      {
        Color color           = DrawUtil.GetHealthBarColor( e );
        // Sized the same way as ally bars, from EnemyHealthBarRadius.
        Single scale          = EnemyHealthBarRadius / e.GetHull().DefaultScale;
        Byte i                = UIManager.ActiveLayerIndex;
        UIManager.ActiveLayerIndex = Instance.MainControl.LayerIndex;

        EnemyHealthBarControls.Add( e.UID, new UIWorldCanvas( null, new UIWorldAttacher( new Vector2( 1.75f * scale * 4.0f, 4.0f ), e ), true ) );

        UIGrid shadow = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1);
        shadow.SetForegroundColor(Color.Black);
        shadow.SetBackgroundColor(Color.Black);
        shadow.SetBackgroundAlpha(60);

        shadow.AddUIControl(0, 0, new UINotchedStatBar(Alignment.Left, BlendType.Alpha, "solid", color, color,
          e.UID, StatType.Shield, StatBarType.AbsoluteMinToAbsoluteMax, StatBarEaseSpeed, 250.0f, 1.0f));

        // Below the shield bar sits a gemini bar three quarters its height: 0.06375 against 0.085
        // before scaling.
        EnemyHealthBarControls[e.UID].AddUIControl(0.375f, 0.25f, 0.25f, 0.085f * scale * 0.5f, shadow);
        EnemyHealthBarControls[e.UID].AddUIControl(0.375f, 0.25f + 0.085f * scale * 0.5f, 0.25f, 0.06375f * scale * 0.5f,
          new UIGeminiBar("geminiBar", new Color(255, 255, 64), e.UID));

        if (ShouldAddNameTag(e, "Enemy Health Bars"))
          EnemyHealthBarControls[e.UID].AddUIControl(0.0f, 0.5f, 1.0f, 0.5f, new UINameTag(e.UID, Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, color, color, e.Name));

        (Instance.MainControl as UICanvas).AddUIControl( 0.0f, 0.0f, 1.0f, 1.0f, EnemyHealthBarControls[e.UID] );
        // New enemy bars start invisible; UpdateEnemyHealthBarVisibility sets their alpha every
        // frame.
        EnemyHealthBarControls[e.UID].SetAlphaMultiplier(0.0f);
        UIManager.ActiveLayerIndex = i;
      }
    }

    private static void RemoveEnemyHealthBar( Entity e )
    {
      if ( EnemyHealthBarControls.ContainsKey( e.UID ) )
      {
        EnemyHealthBarControls[e.UID].RemoveControlFromManager();
        EnemyHealthBarControls.Remove( e.UID );
      }
    }

    public static void ResetEnemyHealthBar( Entity e )
    {
      RemoveEnemyHealthBar( e );
      AddEnemyHealthBar( e );
    }

    private static void InitializeEnemyHealthBars()
    {
      if ( !EnemyHealthBarsActive )
        return;

      foreach ( UInt16 uid in ClientManager.EByID.Keys )
        AddEnemyHealthBar( ClientManager.EByID[uid] );
    }

    private static void ClearEnemyHealthBars()
    {
      foreach ( UInt16 uid in EnemyHealthBarControls.Keys )
        EnemyHealthBarControls[uid].RemoveControlFromManager();

      EnemyHealthBarControls.Clear();
    }

    private static void ResetEnemyHealthBars()
    {
      ClearEnemyHealthBars();
      InitializeEnemyHealthBars();
    }

    private static Boolean EnemyHealthBarsActive
    {
      get
      {
        return OptionsManager.Strings["Game"]["Enemy Health Bars"] != "Off";
      }
    }

    /// <summary>
    /// Player-controlled entities always get a tag. Otherwise the option must be exactly "Add Name
    /// Tag", and then either the entity is unowned, unattached with hull archetype below WObject,
    /// or its owner is known and the top owner has the same hull ID. &amp;&amp; binds tighter than
    /// ||, so these are the two alternatives.
    /// </summary>
    private static Boolean ShouldAddNameTag(Entity e, String option)
    {
      if (e.IsPlayerControlled)
        return true;

      if (OptionsManager.Strings["Game"][option] != "Add Name Tag")
        return false;

      return e.UIDofOwner == 0 && !e.IsAttached && e.GetHull().Archetype < Archetype.WObject ||
        ClientManager.EByID.ContainsKey(e.UIDofOwner) && e.RecurseToOwner().GetHull().ID == e.GetHull().ID;
    }

    /// <summary>
    /// Fades the HUD through Alpha and moves it under the other screens; it stays in the manager.
    /// </summary>
    public static void Hide()
    {
      if (Instance != null)
      {
        Alpha = 0.0f;
        Instance.MoveScreenToBottom();
      }
    }

    /// <summary>
    /// Does nothing without an active gameplay screen or while it exits; otherwise brings the HUD
    /// to the top, adding it if it has left the manager.
    /// </summary>
    public static void Show()
    {
      if (Instance != null && GameScreenManager.ActiveGameplayScreen != null && GameScreenManager.ActiveGameplayScreen.TransitionState != ScreenTransitionState.Exiting)
      {
        if (Instance.InManager)
          Instance.MoveScreenToTop();
        else
          GameScreenManager.AddScreen(Instance);
      }
    }

    /// <summary>
    /// The six message containers are captured before Refresh and their contents copied into
    /// whatever the static fields hold afterwards, so queued messages carry over. Does nothing
    /// unless the instance is loaded.
    /// </summary>
    public static void Reset()
    {
      if (Instance != null && Instance.IsLoaded)
      {
        UIMessageList mL = MessageList;
        UIMessageList vL = VoteList;
        UIMessageList cL = ChatList;
        UIMessageQueue e = UIManager.ErrorMessages;
        UIMessageQueue a = UIManager.AlertMessages;
        UIMessageQueue c = UIManager.CompletionMessages;

        Instance.Refresh();

        mL.CopyTo(MessageList);
        vL.CopyTo(VoteList);
        cL.CopyTo(ChatList);
        e.CopyTo(UIManager.ErrorMessages);
        a.CopyTo(UIManager.AlertMessages);
        c.CopyTo(UIManager.CompletionMessages);
      }
    }

    public static void SetObjective(String objective)
    {
      if (Instance != null && Instance.Objective != null)
        Instance.Objective.SetText(objective);
    }

    #endregion

    #region UI Panel Logic

    /// <summary>
    /// Bay numbers 1 to 5 become -1 to 3: bay 1 uses the pilot's prebuilt template if one exists,
    /// else the active hull's "[Active]" template, and bays 2 to 5 read HullManager.AuxBays[0] to
    /// [3]. The title adds 2 back, so bay 3 reads "Bay III".
    /// </summary>
    private UIControl CreateBayControl(Int32 bayIndex)
    {
      bayIndex                 -=   2;

      HullTemplateData bayData =   bayIndex < 0 ? (Pilot.GetPrebuilt() == null ? HullManager.HullTemplates[HullManager.ActiveShip.Hull.ID]["[Active]"] : HullManager.Prebuilts[Pilot.GetPrebuilt().ID]) : HullManager.AuxBays[bayIndex];
      UICanvas mainCanvas      =   new UICanvas(BlendType.Alpha, UIThemes.Dialogue, this);
      UIGrid selectGrid        =   new UIGrid(null,
                                     new GridDefinition(PartitionType.Column, 1.0f),
                                     new GridDefinition(PartitionType.Row, 0.1f),
                                     new GridDefinition(PartitionType.Row, 0.8f),
                                     new GridDefinition(PartitionType.Row, 0.1f));

      selectGrid.AddUIControl( 0, 0, new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Bay " + MathUtil.NumberToRoman(bayIndex + 2)) );

      // A filled bay shows the hull wireframe and name; selecting it switches the local template
      // and backs out of the pop-up.
      if (bayData != null)
      {
        selectGrid.AddUIControl( 1, 0, new UIDynamicWireframe(Alignment.Center, BlendType.Additive, DrawUtil.SetAlpha(UIThemes.Standard.BorderTint, 0.175f),
          DrawUtil.SetAlpha(UIThemes.Standard.BorderHighlight, 0.35f), HullManager.Hulls[(int)bayData.ID].Model.Model, false, Vector3.Zero, new Vector3(-0.8f, 0.0f, 0.0f),
          false, true, null, "Wireframe", HullManager.Hulls[(int)bayData.ID].Model.OriginalTransforms) );

        selectGrid.AddUIControl(2, 0, new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, HullManager.Hulls[(int)bayData.ID].Name + " - " + bayData.TemplateName));

        mainCanvas.OnSelectLogic       =   delegate ()
          {
            ClientManager.SwitchLocalTemplate(bayData);
            mainCanvas.OwningScreen.Back(true);
          };
      }
      else
      {
        selectGrid.AddUIControl( 2, 0, new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Empty") );
        // An empty bay is labelled and disabled so it cannot be chosen.
        mainCanvas.Disable();
       }

      mainCanvas.AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, selectGrid);

      return mainCanvas;
    }

    /// <summary>
    /// Target reticle alpha is multiplied by 1 or 0 from the Target Reticle option, player reticle
    /// alpha by the Player Reticle Alpha number.
    /// </summary>
    private void SetReticleAlpha(float alpha)
    {
      if (UIManager.TargetReticle != null)
        UIManager.TargetReticle.SetAlphaMultiplier(alpha * (OptionsManager.Strings["Game"]["Target Reticle"] == "On" ? 1 : 0));

      if (UIManager.PlayerReticle != null)
        UIManager.PlayerReticle.SetAlphaMultiplier(alpha * OptionsManager.Numbers["Game"]["Player Reticle Alpha"]);
    }

    #endregion
    #region Member Data Instances

    // HUD variables
    public UINotchedBar                           
                                        SpawnTimerBar,
                                        SpawnTimerBack;
    /// <summary>
    /// Shows "Inf" or "x" plus the lives count; OnDeath updates it for limited lives.
    /// </summary>
    public UILabel                      LivesRemaining;

    /// <summary>
    /// Static so the static message helpers can post without an instance; each helper skips a null
    /// list.
    /// </summary>
    private static UIMessageList                  MessageList,
                                        VoteList,
                                        ChatList,
                                        DebugMessageList;

    /// <summary>
    /// Four post-process deltas, in the order the bloom wiring in Load expects.
    /// </summary>
    public List<ParamDelta>             Deltas;

    public UIShadowedLabel              Objective;

    public Dictionary<String, 
      UIShadowedLabel>                  CommandLabels;
    /// <summary>
    /// Handler per key-bind name, kept so the same instances can be unsubscribed.
    /// </summary>
    private Dictionary<String,
      StringInDelegate>                 CommandLabelDelegates;

    // Minimap related
    public UIGrid                       MinimapHolder;

    // Please select a side to join at the top of the screen
    public UIShadowedLabel              SelectSideHelp;

    public UIGrid                       FollowingLabelHolder;

    public UIShadowedLabel              AuxBayHelp;
    /// <summary>
    /// Open aux-bay chooser, or null; the pop-up's exit logic resets it.
    /// </summary>
    public UIPopUpScreen                AuxBayPop;

    public UIShadowedLabel              DeathLogHelp;
    /// <summary>
    /// Open death-log screen, or null; its exit logic resets it.
    /// </summary>
    public UIPopUpScreen                DeathLogPop;

    /// <summary>
    /// LatencyBar is assigned only in networked missions.
    /// </summary>
    public UIBar                        LatencyBar, BandwidthBar;

    #endregion
  }
}
