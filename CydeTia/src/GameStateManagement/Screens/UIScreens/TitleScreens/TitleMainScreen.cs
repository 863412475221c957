/*
 * Builds and runs the title menu: a nine-row main grid drawn over an animated background of
 * noise-textured star layers and a slideshow, with nested pop-up menus for campaign, multiplayer,
 * shop, hangar, options, help, profile and exit choices. Load creates the controls and three child
 * screens (shop, hangar, universe map), then wires the select handlers through HookEvents, and
 * Unload removes the two option-change handlers that those steps added. Most menu actions are
 * UIEvent closures that build a pop-up when selected and capture the controls and local values
 * they need. Opening a child screen keeps this screen loaded, while TransitionToMission and the
 * Last Played entry set UnloadOnExit and queue the mission screen. The multiplayer game list keeps
 * its sort, selection and throttle state in fields that its pop-up sets up when it opens and
 * clears when it exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Networking;
using CydeTia.Graphics;
using CydeTia.Gameplay.Input;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Audio;
using CydeTia.Networking.SmartClasses;
using ExitGames.Client.Photon.LoadBalancing;
using CydeTia.Networking.Helpers;
using CydeTia.Networking.Enums;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Items;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.MapScreens;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Enums;
using CommunityExpressNS;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CommunityExpressNS.UserGeneratedContent;

namespace CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens
{
    /// <summary>
    /// Title menu screen built on UIGameScreen. It is constructed with an optional mission that has
    /// just ended and an optional error message, and it owns the shop, hangar and map screens it
    /// switches to.
    /// </summary>
    public class TitleMainScreen : UIGameScreen
    {
        //constants
        private const float ColumnWidth = 0.5f;
        /// <summary>
        /// Fraction of the parent's height used per menu row. UpdateTransition multiplies it by the
        /// row count and by 0.5, so the nine rows take 0.15 × 9 × 0.5 = 0.675 of the height. The
        /// help label at the top uses one RowHeight strip.
        /// </summary>
        private const float RowHeight = 0.15f;
        /// <summary>
        /// Minimum gap in seconds between two rebuilds of the game list. RoomListUpdated measures
        /// it against ClientManager.TotalGameTimeSeconds and TimeOfLastGameListRefresh.
        /// </summary>
        private const float GameListRefreshTime = 1;

        //DEV
        public string[] Filenames = { "titleBack", "titleMid", "titleFront" };

        /// <summary>
        /// Parallel per-layer settings for the star layers: index i of each array configures
        /// Stars[i], so every array needs at least as many entries as the three layers Load
        /// creates. Only Techniques[0] is ever passed, to the logo and to each layer.
        /// </summary>
        public string[] Techniques = { "FBM", "Turbulence", "Ridge" };
        /// <summary>
        /// Amplitude and frequency per star layer, passed into each layer's constructor in Load
        /// together with NoiseYShift.
        /// </summary>
        public float[] Amplitudes = { 0.5f, 0.75f, 1.0f };
        public float[] Frequences = { 2.0f, 4.0f, 6.0f };
        /// <summary>
        /// Scroll rate per layer used in Update. Layer 2 moves three times as fast as layer 0 for
        /// the same Direction, which gives the depth effect.
        /// </summary>
        public float[] Speeds = { 1.0f, 2.0f, 3.0f };
        /// <summary>
        /// Scales every layer's scroll step. Example: Direction (1, 0), Speeds[1] = 2 and a time
        /// multiplier of 1 move layer 1 by 2 × 0.0005 = 0.001 in UV per update.
        /// </summary>
        public float SpeedMultiplier = 0.0005f;

        /// <summary>
        /// Third noise argument per layer in Load, growing by 0.015 from one layer to the next.
        /// </summary>
        public float[] NoiseYShift = { 0.015f, 0.03f, 0.045f };

        /// <summary>
        /// Drift vector shared by all star layers. It starts at zero, so the background stays still
        /// until Update has eased it toward the cursor target.
        /// </summary>
        public Vector2 Direction = new Vector2();

        //UI instances
        public UIGrid MainGrid;

        /// <summary>
        /// Entries of the main grid. PilotData and Profile use the short label constructor, and the
        /// others pass an explicit blend type and theme.
        /// </summary>
        public UILabel SinglePlayer, Multiplayer, Hangar, PilotData, Options, Help, Profile, Exit;
        /// <summary>
        /// Shop is a shadowed label layered over ShopBar in one canvas cell. While the shop is
        /// unlocked, Update passes both to ShopScreen.SetShopButtonData on every update.
        /// </summary>
        public UIShadowedLabel Shop;
        public UIBar ShopBar;

        /// <summary>
        /// Hint strip across the top of the screen. Its text depends on the primary controller and
        /// is replaced by ControllerChanged when that option changes.
        /// </summary>
        private UIShadowedLabel UIHelpText;
        /// <summary>
        /// Mission passed to the constructor. It is handed to the map screen in Load and checked in
        /// OnBeginTransitionIn, which clears it after sending the player to the map.
        /// </summary>
        public Mission ActiveMission;
        /// <summary>
        /// Static pop-up cell sizes, recomputed in each Load. Pop-up builders multiply them by a
        /// row count to size their menus, so every instance uses the values of the most recent
        /// Load.
        /// </summary>
        private static float AdjColumnWidth, AdjRowHeight;
        /// <summary>
        /// Error text passed to the constructor. It is shown in OnTransitionInComplete and then set
        /// to null.
        /// </summary>
        private string ErrorMessage;
        /// <summary>
        /// Child screens created in Load and kept between visits, because this screen is only
        /// removed, not unloaded, while one of them is active.
        /// </summary>
        public HangarMainScreen HangerScreen;
        /// <summary>
        /// Universe map screen. It is reached from Mission Select, from MapTransition and from
        /// OnBeginTransitionIn when a returning mission needs the map.
        /// </summary>
        public UniverseMapScreen MapScreen;
        private string EnteredPW;

        /// <summary>
        /// Completion label and bar in the lower left. UpdateProgressBar refreshes both whenever
        /// the screen begins to transition in.
        /// </summary>
        public UIShadowedLabel UnlockRatio;
        public UIBar UnlockRatioBar;
        /// <summary>
        /// Background slideshow holding the logo followed by one wireframe for each player hull
        /// that is not skipped.
        /// </summary>
        public UISlides Slides;
        /// <summary>
        /// Noise-animated title image. QualityChange rewrites its Octaves when the title-screen
        /// quality option changes.
        /// </summary>
        public UITextureGNoise Logo;
        /// <summary>
        /// The three additive star layers built in Load. Update scrolls them and QualityChange sets
        /// their octaves, so both require Load to have run first.
        /// </summary>
        public List<UITextureGNoise> Stars;
        public ShopScreen ShopScreen;

        //Server List
        private GridDefinition[] ServerListGridDef = new GridDefinition[]
        {
            new GridDefinition(PartitionType.Row,1),
            new GridDefinition(PartitionType.Column,ColumnWidth),
            new GridDefinition(PartitionType.Column,ColumnWidth),
            new GridDefinition(PartitionType.Column,ColumnWidth*0.6f),
            new GridDefinition(PartitionType.Column,ColumnWidth*0.4f),
            new GridDefinition(PartitionType.Column,ColumnWidth*0.3f),
            new GridDefinition(PartitionType.Column,ColumnWidth*0.3f),
            new GridDefinition(PartitionType.Column,ColumnWidth*0.5f)
        };

        /// <summary>
        /// Current sort column of the game list. It is set only to one of the seven labels that the
        /// switch in RoomListUpdated handles, and to Ping when the list opens.
        /// </summary>
        private string ServerListSortCategory;
        /// <summary>
        /// True for ascending order. A second click on the same column heading flips it.
        /// </summary>
        private bool ServerListSortOrderIncreasing;
        /// <summary>
        /// The list control inside the game list pop-up. It is non-null only while that pop-up is
        /// open, and the pop-up's exit logic sets it to null.
        /// </summary>
        private UIList ServerList;
        private UIPopUpScreen ServerListPop;
        /// <summary>
        /// Region whose games the list currently shows. Rows join rooms in this region, and the
        /// list header prints it.
        /// </summary>
        public static string GameListRegion;
        /// <summary>
        /// Delayed rebuild registered in ClientManager.DelayedFunctions. A non-null value means one
        /// is already waiting, which stops RoomListUpdated from scheduling another.
        /// </summary>
        private DFunction PendingGameListRefresh;
        /// <summary>
        /// Game time in seconds of the last rebuild. Callers set it to float.MinValue to force the
        /// next RoomListUpdated call to rebuild at once.
        /// </summary>
        private float TimeOfLastGameListRefresh;
        /// <summary>
        /// Row last under the cursor, remembered by server name and by row index, so that a rebuild
        /// can scroll back to it. Null and -1 mean that no row is remembered.
        /// </summary>
        private string SelectedServerName;
        private int SelectedServerIndex;

        /// <summary>
        /// Both arguments are optional. The profile switch, the unlock flows and the DEV actions
        /// build a new TitleMainScreen with neither, so those returns show no error and send no
        /// mission to the map.
        /// </summary>
        public TitleMainScreen(Mission activeMission = null, string errorMesssage = null)
            : base("Title", 0.5f, 0.5f, 0.5f, 0.5f, ScreenUpdatePriority.Always, ScreenInputPriority.IfFocused, true)
        {
            //dev
            IsVisibleInBackground = true;

            ActiveMission = activeMission;
            ErrorMessage = errorMesssage;
        }

        /// <summary>
        /// Eases a drift direction toward the cursor and scrolls each star layer by it, with faster
        /// layers for higher indices. This gives a parallax effect.
        /// </summary>
        public override void Update()
        {
            // Base update runs before the background drift and the shop button refresh.
            base.Update();

            //DEV
            Vector2 dir = -SVector2.AccurateNormalize(new Vector2(-UIManager.Cursor.Position.X, UIManager.Cursor.Position.Y));
            // Stretches Y by 16/9 to match the widescreen aspect ratio.
            dir.Y *= 16 / 9f;
            // Each axis eases separately toward the target at rate 0.025, scaled by the frame time
            // multiplier. The target is the normalized cursor position with Y negated, then Y
            // multiplied by 16/9. Example: a cursor at (1, 1) gives about (0.707, -0.707), which
            // becomes (0.707, -1.257) after the stretch.
            MathUtil.Ease(ref Direction.X, dir.X, 0.025f, ClientManager.TimeSmoothMultiplier);
            MathUtil.Ease(ref Direction.Y, dir.Y, 0.025f, ClientManager.TimeSmoothMultiplier);

            //DEV
            for (int i = 0; i < Stars.Count; ++i)
            {
                // Layer i moves by Direction × Speeds[i] × SpeedMultiplier × the time multiplier.
                // The loop runs over Stars.Count, so Speeds must have an entry for every layer.
                Stars[i].UV += Direction * Speeds[i] * SpeedMultiplier * ClientManager.TimeSmoothMultiplier;
                // Noise Y is negated relative to the UV shift so the noise field moves with the
                // texture.
                Stars[i].NoiseShift += new Vector3(Direction.X, -Direction.Y, 0.0f) * Speeds[i] * SpeedMultiplier * ClientManager.TimeSmoothMultiplier;
            }

            // ShopUnlocked returns HangarUnlocked, which returns true, so the shop button data is
            // pushed on every update.
            if (ShopUnlocked())
            {
                ShopScreen.SetShopButtonData(Shop, ShopBar);
            }
        }

        /// <summary>
        /// UnloadOnExit stays false so the shop, hangar and map child screens persist while this
        /// screen is removed for them. Paths that start a mission set it true.
        /// </summary>
        public override void Load()
        {
            UnloadOnExit = false;

            // The child screens are built before any handler can run, so ShopOnSelect,
            // HangarOnSelect and the map paths always have a screen to add. AddChildren registers
            // all three with this screen.
            ShopScreen = new ShopScreen();
            HangerScreen = new HangarMainScreen(null);
            // The map screen receives ActiveMission, the mission passed to this screen's
            // constructor.
            MapScreen = new UniverseMapScreen(ActiveMission);

            AddChildren(ShopScreen, HangerScreen, MapScreen);

            // MainControl is a free canvas, and every other control is placed on it with
            // fractional rectangles.
            MainControl = new UICanvas(null);
            // Nine rows and one column, with one row for each of the nine controls passed to
            // SetUIControls below.
            MainGrid = new UIGrid(BlendType.Alpha, UIThemes.Standard, 9, 1, null);
            // Alpha 255 makes the grid's background fully opaque.
            MainGrid.SetBackgroundAlpha(255);

            SinglePlayer = new UILabel(BlendType.Additive, UIThemes.Standard, "Single Player", false, this);
            Multiplayer = new UILabel(BlendType.Additive, UIThemes.Standard, "Multiplayer", false, this);
            Hangar = new UILabel(BlendType.Additive, UIThemes.Standard, "Hangar", false, this);
            Shop = new UIShadowedLabel(BlendType.Additive, UIThemes.Standard, "Shop", false, this);
            // Gold bar that sits behind the Shop label in the same cell. Its values are then set
            // by ShopScreen.SetShopButtonData during Update.
            ShopBar = new UIBar(Alignment.Left, BlendType.Alpha, "solid", DrawUtil.SetAlpha(DrawUtil.Gold, 1), DrawUtil.SetAlpha(DrawUtil.Gold, 1), 0, 1, 0);
            Options = new UILabel(BlendType.Additive, UIThemes.Standard, "Options", false, this);
            PilotData = new UILabel("Stats & Achievements", this);
            Help = new UILabel(BlendType.Additive, UIThemes.Standard, "Help", false, this);
            // The profile name is read once here. A profile switch goes through a new
            // TitleMainScreen, whose own Load reads the new DisplayName.
            Profile = new UILabel("Profile: " + StorageManager.ActiveProfile.DisplayName, this);
            Exit = new UILabel(BlendType.Additive, UIThemes.Standard, "Exit", false, this);

            if (!MultiplayerUnlocked())
            {
                AddUnlockInspect(Multiplayer);
            }

            if (!HangarUnlocked())
            {
                AddUnlockInspect(Hangar);
            }

            if (!ShopUnlocked())
            {
                AddUnlockInspect(Shop);
            }

            // The shop cell stacks ShopBar and Shop in the same full rectangle, adding the bar
            // first.
            UICanvas shopElements = new UICanvas();
            shopElements.AddUIControl(0, 0, 1, 1, ShopBar);
            shopElements.AddUIControl(0, 0, 1, 1, Shop);

            // Nine controls for the nine grid rows, given in menu order. The shop cell is the
            // canvas rather than the Shop label itself.
            MainGrid.SetUIControls(
                SinglePlayer,
                Multiplayer,
                Hangar,
                shopElements,
                PilotData,
                Options,
                Help,
                Profile,
                Exit);

            // The slide list starts with the logo, followed by the hull wireframes in PlayerShips
            // order.
            List<UIControl> slideControls = new List<UIControl>();

            // The logo takes the "Title Screen Quality" option as one of its noise arguments, and
            // QualityChange keeps its octaves in step with later changes.
            Logo = new UITextureGNoise(BlendState.Additive, Content.Load<Texture2D>("Textures\\Images\\titleScreen"), Color.White,
                4.0f, 1.0f, 0.0625f, 1.0f, 1.0f,
                2.1234f, 0.5f,
                Techniques[0],
                OptionsManager.Numbers["Video"]["Title Screen Quality"],
                Alignment.Center, true, null, true);

            slideControls.Add(Logo);


            // These hulls are left out of the title slideshow.
            ushort[] skipIndecies = new ushort[] { HullManager.A1_Churchill.ID, HullManager.G_Cube.ID, HullManager.Duo_WolfAngel.ID, HullManager.F2_Elise.ID };
            // Walks the first PlayerShipCount entries of PlayerShips and skips any whose ID is one
            // of the four above.
            for (int i = 0; i < HullManager.PlayerShipCount; ++i)
            {
                if (skipIndecies.Contains(HullManager.PlayerShips[i].ID))
                {
                    continue;
                }

                // Each wireframe shows the hull's model with a rotation vector of (0, pi/2, 0) and
                // uses the model's original bone transforms.
                slideControls.Add (new UIDynamicWireframe(Alignment.Right, BlendType.Alpha,
                    new Color(0x00, 0x00, 0x00, 0xFF), Color.Black, HullManager.PlayerShips[i].Hull.Model.Model, false,
                    new Vector3(0.0f, (float)Math.PI * 0.5f, 0), Vector3.Zero, false, false,
                    RasterizerState.CullCounterClockwise, "Solid",
                    HullManager.PlayerShips[i].Hull.Model.OriginalTransforms));
            }
            

            // The slideshow is added to the canvas before MainGrid and the star layers, and each
            // of them gets the full 0 to 1 rectangle.
            Slides = new UISlides(45, 10, 0.75f, true,
                slideControls.ToArray());

            (MainControl as UICanvas).AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, Slides);

            (MainControl as UICanvas).AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, MainGrid);

            //DEV
            Stars = new List<UITextureGNoise>();
            // Exactly three layers, matching the three-entry arrays above. Each layer loads
            // Filenames[i] and takes its own frequency, amplitude and Y shift. NoiseScale
            // multiplies the noise X scale by the inverse desired aspect ratio.
            for (int i = 0; i < 3; ++i)
            {
                Stars.Add(new UITextureGNoise(BlendState.Additive, Content.Load<Texture2D>("Textures\\Images\\" + Filenames[i]), Color.White,
                    Frequences[i], Amplitudes[i], NoiseYShift[i], 1.0f, 1.0f,
                    2.12f, 0.5f,
                    Techniques[0],
                    OptionsManager.Numbers["Video"]["Title Screen Quality"],
                    Alignment.Center, true, null, true)
                    { NoiseScale = new Vector3(ClientManager.InverseDesiredAspectRatio, 1, 1) });


                (MainControl as UICanvas).AddUIControl(0.0f, 0.0f, 1.0f, 1.0f, Stars[i]);
            }

            // Focus goes to Single Player once the transition in completes.
            TransitionCompleteDefaultFocus = SinglePlayer;

            // Static popup cell sizes: half the safe area times the column and row constants. They
            // are shared by every pop-up built here.
            AdjColumnWidth = ColumnWidth * UIManager.SafeArea.Size.X * 0.5f;
            // Example: a safe-area size of (0.9, 0.9) gives a column width of 0.5 × 0.9 × 0.5 =
            // 0.225 and a row height of 0.15 × 0.9 × 0.5 = 0.0675.
            AdjRowHeight = RowHeight * UIManager.SafeArea.Size.Y * 0.5f;

            // The version string is also stored in ClientManager.Version, which GetGameListHeader
            // prints in the game list header.
            string version = "1.1.0.7";
            ClientManager.Version = version;
            string access = ": Demo";
            // With Steam enabled the access suffix reads ": Demo, Steam", and otherwise ": Demo".
            if (ClientManager.SteamEnabled)
            {
                access += ", Steam";
            }
            (MainControl as UICanvas).AddUIControl(0.0075f, 0.94f, 0.9925f, 0.06f, new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.Dialogue.Font, UIThemes.Dialogue.TextTint, UIThemes.Dialogue.TextTint, "Version: [" + version + "]" + access, false, null));

            // The initial text comes from GetUIHelpText, and ControllerChanged replaces it later.
            UIHelpText = new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, GetUIHelpText(), false, null);
            Color helpTint = UIThemes.Dialogue.TextTint;
            // Half alpha, so the help line is fainter than normal text.
            helpTint.A = 127;
            UIHelpText.SetForegroundColor(helpTint);
            (MainControl as UICanvas).AddUIControl(0.0f, 0.0f, 1.0f, RowHeight, UIHelpText);

            // Starts with empty text, which UpdateProgressBar fills in on each transition in.
            UnlockRatio = new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.Dialogue.Font, UIThemes.Dialogue.TextTint, UIThemes.Dialogue.TextTint, "", false, null);
            // The bar takes the dialogue highlight colour, and a thin one-cell bordered grid wraps
            // it.
            UnlockRatioBar = new UIBar(Alignment.Left, BlendType.Additive, UIThemes.Standard, 0, 1, 0);
            UnlockRatioBar.SetForegroundColor(UIThemes.Dialogue.TextHighlight);
            UIGrid barBorder = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1, null);
            barBorder.SetUIControls(UnlockRatioBar);

            // One column split into two rows: the label in the top 85% and the bordered bar in the
            // bottom 15%.
            UIGrid progressBarColumn = new UIGrid(null, new GridDefinition[] { new GridDefinition(PartitionType.Row, 0.85f), new GridDefinition(PartitionType.Row, 0.15f), new GridDefinition(PartitionType.Column, 1) });

            progressBarColumn.SetUIControls(UnlockRatio, barBorder);

            (MainControl as UICanvas).AddUIControl(0.0075f, 0.88f, 0.2425f, 0.06f, progressBarColumn);

            // HookEvents must run after the labels above exist, because it assigns their select
            // handlers.
            HookEvents();

            // Subscribed here and removed in Unload, together with the controller handler added in
            // HookEvents. Both must stay paired, or a later screen would keep firing into this
            // one.
            OptionsManager.NumberChanges["Video"]["Title Screen Quality"] += QualityChange;

            // Leaderboards are refreshed each time a title screen loads.
            Pilot.UpdateLeaderboards();

            // base.Load runs last, after MainControl and all of its children are in place.
            base.Load();
        }

        /// <summary>
        /// Removes the two option handlers that Load and HookEvents added.
        /// </summary>
        public override void Unload()
        {
            // Music stops when this screen unloads. OnTransitionInComplete starts the title song
            // again if it is not already playing.
            base.Unload();
            AudioManager.StopMusic();

            OptionsManager.StringChanges["Game"]["Primary Control"] -= ControllerChanged;
            OptionsManager.NumberChanges["Video"]["Title Screen Quality"] -= QualityChange;
        }

        /// <summary>
        /// Locked entries get no select handler. For them, AddUnlockInspect in Load disables the
        /// entry and gives it an inspect pop-up instead.
        /// </summary>
        private void HookEvents()
        {
            // Handlers are plain method groups, apart from PilotData, whose closure comes from
            // GetHelpPilotSelect.
            SinglePlayer.OnSelectLogic = SinglePlayerOnSelect;

            if (MultiplayerUnlocked())
            {
                Multiplayer.OnSelectLogic = MultiplayerOnSelect;
            }

            if (ShopUnlocked())
            {
                Shop.OnSelectLogic = ShopOnSelect;
            }

            if (HangarUnlocked())
            {
                Hangar.OnSelectLogic = HangarOnSelect;
            }

            Options.OnSelectLogic = OptionsOnSelect;
            Help.OnSelectLogic = HelpOnSelect;
            Exit.OnSelectLogic = ExitOnSelect;
            // Stats & Achievements opens the pilot data screen, with this screen and the PilotData
            // label passed as screen and creator.
            PilotData.OnSelectLogic = GetHelpPilotSelect(this, PilotData);
            Profile.OnSelectLogic = ProfileOnSelect;


            OptionsManager.StringChanges["Game"]["Primary Control"] += ControllerChanged;
        }

        /// <summary>
        /// Returns a handler that leaves for the universe map at the named node and remembers it as
        /// the last mission node.
        /// </summary>
        private UIEvent MapTransition(string node)
        {
            return delegate ()
            {
                // The map screen is added only after the node has been set, so the target node is
                // in place when it arrives.
                GameScreenManager.RemoveScreen(this);
                // The node is written to the pilot's string table, the same key that
                // TransitionToMission writes.
                Pilot.Strings["Last Mission Node"] = node;
                MapScreen.NodeToOpenOnTransitionComplete = MapManager.MissionNodes[node];
                // If the map screen is already loaded, its cursor is moved here directly as well
                // as through the on-transition field.
                if (MapScreen.IsLoaded)
                {
                    MapScreen.PlayerMissionNode = MapManager.MissionNodes[node];
                    MapScreen.MoveCursorToPlayerMissionNode();
                }
                GameScreenManager.AddScreen(MapScreen);
            }
            ;
        }

        /// <summary>
        /// Starting a mission always unloads this screen. The mission screen is queued to be added
        /// once the unload has finished.
        /// </summary>
        private void TransitionToMission(Mission m)
        {
            //always unload when transition to mission
            UnloadOnExit = true;

            Pilot.Strings["Last Mission Node"] = m.MissionNodeName;
            // The mission screen is created with CreateNextScreen(false, false) and is only queued
            // here.
            ScreensToAddOnUnload.Add(m.CreateNextScreen(false, false));
            UIManager.Cursor.Hide();
            // Removal comes last, after UnloadOnExit and the queue have been set.
            GameScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Builds the "join by type" pop-up: one row per mission that passes validMissions, plus a
        /// final "any" row that joins with anyJoinProperties. This gives list.Count + 1 rows in
        /// total.
        /// </summary>
        private UIEvent CommonJoinTypeLogic(UIControl creator,
        InstanceBool<Mission> validMissions, float borderAdjust, float inTime, float outTime, string anyLabel, SRoomProperties anyJoinProperties, string lobbyName)
        {
            return delegate ()
            {
                // The filter runs when the button is selected, not when the closure is built, so
                // the list reflects mission data at that moment.
                List<Mission> list = MissionManager.GetFilteredList(validMissions);
                // Placed just right of the creator. The horizontal offset is one border width
                // scaled by the inverse aspect ratio, and the vertical offset is 2.5 border
                // widths.
                Vector2 initPos = new Vector2(creator.DisplayRectangle.Right + borderAdjust * ClientManager.InverseAspectRatio, creator.DisplayRectangle.Top + borderAdjust * 2.5f);
                // Example: three matching missions give four rows, so the height is 4 ×
                // AdjRowHeight and the width is three quarters of AdjColumnWidth.
                Vector2 scale = new Vector2(AdjColumnWidth * 0.75f, AdjRowHeight * (list.Count + 1));

                // The grid rows match the controls added below: one per mission, then the "any"
                // row.
                UIGrid list2 = new UIGrid(BlendType.Alpha, UIThemes.Standard, list.Count + 1, 1, null);
                List<UIControl> controls = new List<UIControl>();
                for (int i = 0; i < list.Count; ++i)
                {
                    // Copied to a local so each label joins its own mission.
                    ushort missionID = list[i].ID;
                    UILabel label = new UILabel(list[i].Name, this);
                    label.OnSelectLogic = delegate ()
                    {
                        // Sets random-join data whose properties hold a single "ID" entry with
                        // this mission's ID, then transitions to that mission's screen.
                        SSData.I.SetJoinRandomData(new SRoomProperties(new Dictionary<string, int>() { { "ID", missionID } }, false, true, false, false), SessionType.LAN);
                        RemoveAndTransitionTo(MissionManager.Missions[missionID].CreateNextScreen(true, false));
                    }
                    ;
                    controls.Add(label);
                }

                UILabel label2 = new UILabel(anyLabel, this);
                label2.OnSelectLogic = delegate ()
                {
                    // The "any" row uses the caller's room properties and names the lobby with
                    // lobbyName, for example "Quick Launch (Co-op)" in the co-op menu.
                    SSData.I.SetJoinRandomData(anyJoinProperties, SessionType.LAN);
                    MissionManager.Lobby.Name = lobbyName;
                    RemoveAndTransitionTo(MissionManager.Lobby.CreateNextScreen(true, false));
                }
                ;

                controls.Add(label2);
                list2.SetUIControls(controls.ToArray());

                // The same point is passed for both positions. The first size has zero width and
                // the full height, and the second size is the full size.
                UIPopUpScreen popUp = GameScreenManager.CreatePopUp(this, list2, 0.0f, false, creator, initPos, new Vector2(0, scale.Y), initPos, scale);
                // The caller's in and out durations are set after creation.
                popUp.TransitionInDuration = inTime;
                popUp.TransitionOutDuration = outTime;
            }
            ;
        }

        /// <summary>
        /// Builds the "create by type" pop-up. Each mission row opens a second Public/Private
        /// pop-up beside it, which then asks for the server name.
        /// </summary>
        private UIEvent CommonCreateTypeLogic(UIControl creator,
        InstanceBool<Mission> validMissions, float borderAdjust, float inTime, float outTime)
        {
            return delegate ()
            {
                List<Mission> list = MissionManager.GetFilteredList(validMissions);
                Vector2 pos = new Vector2(creator.DisplayRectangle.Right + borderAdjust * ClientManager.InverseAspectRatio, creator.DisplayRectangle.Top + borderAdjust * 2.5f);
                // One row per mission with no extra row. An empty filter result gives a zero-row
                // grid of zero height.
                Vector2 scale = new Vector2(AdjColumnWidth * 0.75f, AdjRowHeight * (list.Count));

                //create popUp
                UIGrid list2 = new UIGrid(BlendType.Alpha, UIThemes.Standard, list.Count, 1, null);

                List<UIControl> controls = new List<UIControl>();

                for (int i = 0; i < list.Count; ++i)
                {
                    // Copied per iteration so that each row's privacy buttons create their own
                    // mission.
                    ushort summonID = list[i].ID;

                    UILabel label = new UILabel(list[i].Name, this);
                    label.OnSelectLogic = delegate ()
                    {
                        // The new pos and scale are written into the captured outer variables. The
                        // outer pop-up has already been built from the old values, so only the
                        // second pop-up uses these.
                        UIGameScreen screen = label.OwningScreen;
                        //we wanna switch to the second button popUp
                        pos = new Vector2(screen.MainControl.DisplayRectangle.Right, label.DisplayRectangle.Top + borderAdjust * 2);
                        // Two rows, one each for Public and Private, half a column wide.
                        scale = new Vector2(AdjColumnWidth * 0.5f, AdjRowHeight * 2);

                        // The second pop-up is placed at the right edge of the owning screen's
                        // main control, level with the chosen label.
                        UIPopUpScreen popUp2 = GameScreenManager.CreatePopUp(this, null, 1.0f, false, label, pos, new Vector2(0, scale.Y), pos, scale, "Public", "Private");
                        //set timings explicitly
                        popUp2.SetTransitionTimes(inTime);

                        // Each privacy button gets its own closure that carries the mission ID and
                        // the public flag.
                        popUp2.Buttons["Public"].OnSelectLogic = PrivacyButtonOnSelect(popUp2.Buttons["Public"], summonID, true);
                        popUp2.Buttons["Private"].OnSelectLogic = PrivacyButtonOnSelect(popUp2.Buttons["Private"], summonID, false);
                    }
                    ;

                    controls.Add(label);
                }

                list2.SetUIControls(controls.ToArray());

                // The type pop-up opens to the right of the creator with the caller's timings.
                UIPopUpScreen popUp = GameScreenManager.CreatePopUp(this, list2, 0.0f, false, creator, pos, new Vector2(0, scale.Y), pos, scale);
                popUp.TransitionInDuration = inTime;
                popUp.TransitionOutDuration = outTime;
            }
            ;
        }

        /// <summary>
        /// Asks for a server name and creates the game. The name is lowercased, as join-by-name
        /// also lowercases it, so names match regardless of case. The typed name keeps its case as
        /// the next default.
        /// </summary>
        private UIEvent PrivacyButtonOnSelect(UIControl creator, ushort i, bool isPublic)
        {
            return delegate ()
            {
                // The prompt names the chosen privacy. The starting text is the last server name
                // created, or the player name if none has been stored yet.
                InputManager.ShowKeyboard(this, creator, "Enter [" + (isPublic ? "Public" : "Private") + "] Server Name", delegate (string s)
                {
                    SSData.I.SetCreateData(s.ToLowerInvariant(), i, isPublic, SessionType.LAN);
                    Pilot.Strings["Server Create Name"] = s;
                    Pilot.Save();
                    // The mission is looked up by the ID captured in i. It is created with true as
                    // the first argument, as in the other multiplayer paths.
                    RemoveAndTransitionTo(MissionManager.Missions[i].CreateNextScreen(true, false));
                }
                 , Pilot.Strings["Server Create Name"] == "" ? Pilot.Strings["Player Name"] : Pilot.Strings["Server Create Name"]);
            }
            ;
        }

        //"Select Region"
        private void CreateRegionSelect(UIControl creator)
        {
            // Region names are the keys of NetManager.Regions, and each one becomes a button
            // labelled with that name.
            string[] allRegions = NetManager.Regions.Keys.ToArray();

            // Sizing allows one row per region plus one for the title label. With 4 regions the
            // height is 5 × RowHeight × 0.5 = 0.375 within a 0.3333-wide box, and the float
            // argument is 1 − 1.5/5 = 0.7.
            UIPopUpScreen rSelect = GameScreenManager.CreatePopUp(this,
            new UILabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "Please Select Region", false, null),
            1f - 1.5f / (allRegions.Length + 1), false, creator, UIManager.SafeArea.ScaleFromCenter(0.3333f, (allRegions.Length + 1) * RowHeight * 0.5f), allRegions);

            for (int i = 0; i < allRegions.Length; ++i)
            {
                // Copied so each button's delegate keeps its own index.
                int j = i;
                // Each button's key is the region name, the same string that its handler stores.
                rSelect.Buttons[allRegions[j]].OnSelectLogic = delegate ()
                {
                    // The chosen key is stored in the Game/Region option, which
                    // MultiplayerOnSelect checks against NetManager.Regions. It is saved before
                    // the pop-up closes.
                    OptionsManager.Strings["Game"]["Region"] = allRegions[j];
                    OptionsManager.Save();
                    rSelect.Back(true);
                }
                ;
            }
        }

        /// <summary>
        /// Opens the game list pop-up for the current region. SmartMaster.JoinLobby returning null
        /// is taken as success. Any other value unloads networking and shows a failure message
        /// instead.
        /// </summary>
        private UIEvent CreateServerListScreen(UIControl creator)
        {
            return delegate ()
            {
                // The lobby join runs each time the Game List button is selected.
                string subscribe = SmartMaster.JoinLobby(NetManager.CurrentRegion);
                if (subscribe == null)
                {
                    // Forces the first RoomListUpdated call to rebuild immediately rather than be
                    // throttled.
                    TimeOfLastGameListRefresh = float.MinValue;
                    ClearSelectedServerData();

                    // GameListRegion starts at the current region, and the arrow buttons move it
                    // afterwards.
                    GameListRegion = NetManager.CurrentRegion;
                    // Each opening of the list starts sorted by Ping in ascending order, whatever
                    // was used last time.
                    ServerListSortCategory = "Ping";
                    ServerListSortOrderIncreasing = true;

                    //list header (host, map, difficulty, type)
                    int listHeight = 12;

                    // Five weighted rows: the region header, the column headings, a thin 0.1
                    // separator, the list with weight listHeight (12), and the bottom buttons.
                    UIGrid mainGrid = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition(PartitionType.Column, 1), new GridDefinition(PartitionType.Row, 1), new GridDefinition(PartitionType.Row, 1), new GridDefinition(PartitionType.Row, 0.1f), new GridDefinition(PartitionType.Row, listHeight), new GridDefinition(PartitionType.Row, 1));
                    mainGrid.SetBackgroundColor(Color.Black);
                    mainGrid.SetBackgroundAlpha(255);



                    UILabel host = new UILabel("Host", this);
                    UILabel mission = new UILabel("Mission", this);
                    UILabel difficulty = new UILabel("Difficulty", this);
                    UILabel type = new UILabel("Type", this);
                    UILabel players = new UILabel("Players", this);
                    UILabel ping = new UILabel("Ping", this);
                    UILabel time = new UILabel("Time", this);

                    // The list shows listHeight rows at once, and its scroll bar is narrowed to a
                    // quarter of its default width ratio.
                    ServerList = new UIList(UIThemes.Standard, listHeight, 0.03f);
                    ServerList.ScrollBarWidthRatio *= 0.25f;

                    // Example header: with region "eu" it reads "[eu] Game List [" followed by
                    // ClientManager.Version and "]".
                    UILabel header = new UILabel(BlendType.Alpha, UIThemes.StandardLargeFont, GetGameListHeader(), false, this);

                    UILabel lArrow = new UILabel(BlendType.Alpha, UIThemes.StandardLargeFont, "<", false, this);
                    UILabel rArrow = new UILabel(BlendType.Alpha, UIThemes.StandardLargeFont, ">", false, this);

                    // Left arrow, header and right arrow across columns weighted 0.25, 0.5 and
                    // 0.25.
                    UIGrid header2Grid = new UIGrid(null, new GridDefinition(PartitionType.Row, 1), new GridDefinition(PartitionType.Column, 0.25f), new GridDefinition(PartitionType.Column, 0.5f), new GridDefinition(PartitionType.Column, 0.25f));
                    header2Grid.SetUIControls(lArrow, header, rArrow);

                    // The headings use ServerListGridDef, the same definition that every row uses
                    // in RoomListUpdated, so headings and cells line up. Its seven columns take
                    // the seven labels.
                    UIGrid header1Grid = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, ServerListGridDef);
                    header1Grid.SetUIControls(host, mission, difficulty, type, players, ping, time);



                    // Bottom row: auto refresh, refresh and close, weighted 0.25, 0.75 and 0.25.
                    UIGrid secondButtonGrid = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition(PartitionType.Row, 1), new GridDefinition(PartitionType.Column, 0.25f), new GridDefinition(PartitionType.Column, 0.75f), new GridDefinition(PartitionType.Column, 0.25f));

                    UILabel autoRefresh = new UILabel(GetAutoRefreshLabel(), this);
                    UILabel refresh = new UILabel(BlendType.Alpha, UIThemes.StandardLargeFont, "Refresh List", false, this);
                    UILabel close = new UILabel(BlendType.Alpha, UIThemes.StandardLargeFont, "Close", false, this);

                    secondButtonGrid.SetUIControls(autoRefresh, refresh, close);



                    mainGrid.SetUIControls(
                         header2Grid,
                        header1Grid,
                        new UIGraphic(Alignment.Stretch, BlendType.Alpha, "solid", UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint),
                        ServerList,
                        secondButtonGrid);


                    // The pop-up covers 97.5% of the safe area in each direction.
                    ServerListPop = GameScreenManager.CreatePopUp(this, mainGrid, 0, false, creator,
                       UIManager.SafeArea.ScaleFromCenter(0.975f, 0.975f)).SetTransitionEdges();

                    // The network room is only pumped while this pop-up is open.
                    ServerListPop.UpdateLogic = delegate
                    {
                        NetManager.Room.Update();
                    }
                    ;

                    // Teardown on close: drop the room list subscription, cancel any pending
                    // delayed rebuild and leave the lobby. Otherwise a later callback would touch
                    // the nulled ServerList.
                    ServerListPop.OnExitLogic = delegate
                    {
                        SmartMaster.OnRoomListUpdated -= RoomListUpdated;
                        ClientManager.DelayedFunctions.Remove(PendingGameListRefresh);
                        PendingGameListRefresh = null;
                        ServerList = null;
                        ServerListPop = null;
                        SmartMaster.ExitLobby();
                    }
                    ;

                    // RefreshRoomList is requested once the pop-up has finished transitioning in.
                    ServerListPop.OnTransitionInCompleteLogic = delegate
                    {
                        SmartMaster.RefreshRoomList();
                    }
                    ;

                    //Add server list to photon event system so that it autoupdate when hosts/player counts change
                    if (OptionsManager.AutoRefreshGameListOn())
                    {
                        SmartMaster.OnRoomListUpdated += RoomListUpdated;
                    }

                    // Each heading sorts by its own label. The strings must match the case labels
                    // in RoomListUpdated.
                    host.OnSelectLogic = CommonGameListSort("Host");
                    mission.OnSelectLogic = CommonGameListSort("Mission");
                    difficulty.OnSelectLogic = CommonGameListSort("Difficulty");
                    type.OnSelectLogic = CommonGameListSort("Type");
                    players.OnSelectLogic = CommonGameListSort("Players");
                    ping.OnSelectLogic = CommonGameListSort("Ping");
                    time.OnSelectLogic = CommonGameListSort("Time");

                    autoRefresh.OnSelectLogic = delegate ()
                    {
                        // Toggles the event subscription and the stored option together so that
                        // they agree. The label is then rebuilt from the option, and the options
                        // are saved.
                        if (OptionsManager.AutoRefreshGameListOn())
                        {
                            SmartMaster.OnRoomListUpdated -= RoomListUpdated;
                            OptionsManager.Strings["System"]["Auto Refresh Game List"] = "Off";
                        }
                        else
                        {
                            SmartMaster.OnRoomListUpdated += RoomListUpdated;
                            OptionsManager.Strings["System"]["Auto Refresh Game List"] = "On";
                        }
                        autoRefresh.SetText(GetAutoRefreshLabel());
                        OptionsManager.Save();
                    }
                    ;

                    refresh.OnSelectLogic = delegate
                    {
                        // Refresh skips the throttle and rebuilds from SmartMaster.RoomList as it
                        // stands. It does not request new data from the server.
                        TimeOfLastGameListRefresh = float.MinValue;
                        ClearSelectedServerData();
                        RoomListUpdated(SmartMaster.RoomList);
                    }
                    ;

                    close.OnSelectLogic = delegate
                    {
                        // Closing goes through Back, so the OnExitLogic teardown above applies.
                        ServerListPop.Back(true);
                    }
                    ;

                    // The right arrow moves forward one region and the left arrow back one. Both
                    // update the shared header label.
                    rArrow.OnSelectLogic = GameListRegionSwitch(1, header);
                    lArrow.OnSelectLogic = GameListRegionSwitch(-1, header);
                }
                else
                {
                    // When the lobby join fails, networking is unloaded and only an error pop-up
                    // is shown. None of the list state above is set.
                    NetManager.Unload();

                    // Every error pop-up in this screen uses the 0.75 by 0.45 size. The last
                    // position passed is (-0.375, 0.225): half the width and half the height, with
                    // opposite signs.
                    Vector2 scale = new Vector2(0.75f, 0.45000002f);
                    GameScreenManager.CreatePopUp(this,
                        new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, 0.03f, "Failed to Retrieve Game List.",this),
                      0, false, creator, Vector2.Zero, Vector2.Zero, new Vector2(scale.X * -0.5f, scale.Y * 0.5f), scale);

                }
            }
            ;
        }

        /// <summary>
        /// A header click on the current sort column toggles the direction. A click on a new column
        /// starts ascending. Either way the selection is cleared and the list rebuilds at once.
        /// </summary>
        private UIEvent CommonGameListSort(string label)
        {
            return delegate ()
            {
                // Example: when sorted by Ping ascending, clicking Ping gives descending. Clicking
                // Host after that gives Host ascending.
                ServerListSortOrderIncreasing = ServerListSortCategory == label ? !ServerListSortOrderIncreasing : true;
                ServerListSortCategory = label;
                ClearSelectedServerData();
                TimeOfLastGameListRefresh = float.MinValue;
                RoomListUpdated(SmartMaster.RoomList);
            }
            ;
        }

        /// <summary>
        /// A value of -1 means no remembered row. RoomListUpdated skips its index fallback when the
        /// index is negative.
        /// </summary>
        private void ClearSelectedServerData()
        {
            SelectedServerName = null;
            SelectedServerIndex = -1;
        }

        /// <summary>
        /// Rebuilds the server list rows at most once per GameListRefreshTime seconds. A call that
        /// arrives sooner schedules one delayed rebuild for the time that remains. Example: last
        /// rebuild at 10.0 s and a call at 10.3 s gives a rebuild after 0.7 s. Further calls in
        /// that window are dropped because PendingGameListRefresh is already set.
        /// </summary>
        private void RoomListUpdated(List<SRoomInfo> info)
        {
            // Callers set TimeOfLastGameListRefresh to float.MinValue to force an immediate
            // rebuild, since timeDif is then huge.
            float timeDif = ClientManager.TotalGameTimeSeconds - TimeOfLastGameListRefresh;
            // Throttled branch: nothing is rebuilt now, and at most one delayed rebuild is queued.
            if (timeDif < GameListRefreshTime)
            {
                if (PendingGameListRefresh == null)
                {
                    PendingGameListRefresh = new DFunction(GameListRefreshTime - timeDif, delegate
                    {
                        RoomListUpdated(SmartMaster.RoomList);
                        // Cleared inside the delayed call so the next early call can schedule a
                        // new one.
                        PendingGameListRefresh = null;
                    }
                    );
                    ClientManager.DelayedFunctions.Add(PendingGameListRefresh);
                }
            }
            else
            {
                // Hidden rooms are removed in place from the list passed in. The loop walks
                // backwards so RemoveAt does not skip the entry that shifts into the freed slot.
                TimeOfLastGameListRefresh = ClientManager.TotalGameTimeSeconds;
                for (int i = info.Count - 1; i >= 0; --i)
                {
                    if (!info[i].ShowInServerList)
                    {
                        info.RemoveAt(i);
                    }
                }

                // Every comparer multiplies by +1 or -1, so one flag flips any column between
                // ascending and descending.
                Comparison<SRoomInfo> comp = null;

                // ServerListSortCategory selects the comparison. Each case reads the sort flag at
                // sort time, not when the delegate is created.
                switch (ServerListSortCategory)
                {
                    case "Host":
                        comp = delegate (SRoomInfo a, SRoomInfo b)
                        {
                            // Ordinal comparison, so uppercase names sort before lowercase ones:
                            // "Zed" comes before "alpha" in ascending order.
                            return (ServerListSortOrderIncreasing ? 1 : -1) *
                                  string.CompareOrdinal(a.Host, b.Host);
                        }
                        ;
                        break;

                    case "Mission":
                        comp = delegate (SRoomInfo a, SRoomInfo b)
                        {
                            return (ServerListSortOrderIncreasing ? 1 : -1) *
                                 string.CompareOrdinal(a.MissionName, b.MissionName);
                        }
                        ;
                        break;

                    case "Difficulty":
                        comp = delegate (SRoomInfo a, SRoomInfo b)
                        {
                            // Integer differences give the sign the sort needs. Difficulty 2
                            // against 1 returns 1, so the first room sorts after the second in
                            // ascending order.
                            return (ServerListSortOrderIncreasing ? 1 : -1) *
                                 (a.Difficulty - b.Difficulty);
                        }
                        ;
                        break;

                    case "Type":
                        comp = delegate (SRoomInfo a, SRoomInfo b)
                        {
                            // Play types are compared by their integer enum values.
                            return (ServerListSortOrderIncreasing ? 1 : -1) *
                                 ((int)a.PlayType - (int)b.PlayType);
                        }
                        ;
                        break;

                    case "Players":
                        comp = delegate (SRoomInfo a, SRoomInfo b)
                        {
                            // Players sorts by open slots rather than by player count, so in
                            // ascending order the rooms with the fewest open slots come first.
                            return (ServerListSortOrderIncreasing ? 1 : -1) *
                                 (a.OpenSlots - b.OpenSlots);
                        }
                        ;
                        break;

                    case "Ping":
                        comp = delegate (SRoomInfo a, SRoomInfo b)
                        {
                            return (ServerListSortOrderIncreasing ? 1 : -1) *
                                 (a.Ping - b.Ping);
                        }
                        ;
                        break;

                    case "Time":
                        //oldest will be shown on top
                        comp = delegate (SRoomInfo a, SRoomInfo b)
                        {
                            // Time stamps are file times in UTC. The difference is b minus a in
                            // seconds, rounded to an int, which is the reverse of the operand
                            // order used for the other columns. Example: b 90.4 s after a gives
                            // 90.
                            return (ServerListSortOrderIncreasing ? 1 : -1) *
                                 (int)Math.Round(DateTime.FromFileTimeUtc(b.Time).Subtract(DateTime.FromFileTimeUtc(a.Time)).TotalSeconds);
                        }
                        ;
                        break;
                }

                // Sorts with the comparison chosen above. Only the seven case labels assign comp,
                // so the sort category must be one of them.
                info.Sort(comp);

                // The capacity is the full room count, even though at most 1000 rows are built.
                List<UIControl> controls = new List<UIControl>(info.Count);

                UIControl cursorOverRecall = null;
                // At most 1000 rows are built, whatever the room count.
                for (int i = 0; i < Math.Min(info.Count, 1000); ++i)
                {
                    // Copied into locals so each row's delegates capture their own room rather
                    // than the shared loop variable.
                    string summonString = info[i].Name;
                    int index = i;
                    // Each row is a grid owned by the list pop-up, with the same seven columns as
                    // the headings.
                    UIGrid uiArray = new UIGrid(BlendType.Alpha, UIThemes.Standard, ServerListPop, ServerListGridDef);
                    int summonSwitch = info[i].MissionId;
                    // The mission is found by the room's MissionId. It supplies the name and
                    // play-type cells, while host, difficulty, player and time cells come from the
                    // room itself.
                    Mission temp = MissionManager.Missions[summonSwitch];
                    // The Ping cell averages the room's ping with this client's round-trip time:
                    // 80 and 40 give 60. The Time cell shows the room's age, the current UTC time
                    // minus its file time. Players shows count/max, for example 3/4.
                    uiArray.SetUIControls(
                    new UILabel(info[i].Host, null),
                    new UILabel(temp.Name, null),
                    new UILabel(OptionsManager.DifficultySettings[info[i].Difficulty], null),
                    new UILabel(temp.NetData.PlayType.ToString(), null),
                    new UILabel(info[i].PlayerCount + "/" + info[i].MaxPlayers, null),
                    new UILabel(((int)(info[i].Ping * 0.5f + NetManager.Room.Client.loadBalancingPeer.RoundTripTime * 0.5f)).ToString(), null),
                    new UILabel((DateTime.UtcNow.Subtract(DateTime.FromFileTimeUtc(info[i].Time))).ToFormatString(), null));

                    // Selecting a row sets join data for that room name in GameListRegion, then
                    // transitions to the room's mission screen.
                    uiArray.OnSelectLogic = delegate
                    {
                        SSData.I.SetJoinData(summonString, GameListRegion, SessionType.LAN);
                        RemoveAndTransitionTo(MissionManager.Missions[summonSwitch].CreateNextScreen(true, false));
                    }
                    ;

                    // Hovering over a row records its name and index, so the next rebuild can
                    // return to it.
                    uiArray.OnCursorOverDelegate = delegate
                    {
                        SelectedServerName = summonString;
                        SelectedServerIndex = index;
                    }
                    ;

                    // The highlighted row is recalled by server name first, so it survives
                    // re-sorting.
                    if (summonString == SelectedServerName)
                    {
                        cursorOverRecall = uiArray;
                    }

                    controls.Add(uiArray);
                }

                // The whole row set is replaced at once, before the remembered row is looked up
                // again.
                ServerList.SetControls(controls);

                // If that name has gone, fall back to the old row index, clamped into the new
                // list. Example: index 7 with 5 rows gives row 4. A selected index of -1 skips
                // this.
                if (cursorOverRecall == null && SelectedServerIndex >= 0 && ServerList.Controls.Count > 0)
                {
                    cursorOverRecall = ServerList.Controls [(int)MathHelper.Clamp(SelectedServerIndex, 0, ServerList.Controls.Count - 1)];
                }

                if (cursorOverRecall != null)
                {
                    // Scrolls the list so that the recalled row is in view.
                    ServerList.ScrollToChild(cursorOverRecall);
                }
            }
        }

        /// <summary>
        /// Moves the lobby by delta regions. On success, refresh the header and rebuild the list at
        /// once. On failure, the error pop-up is appended to the exit logic so that it opens only
        /// after the list pop-up has closed and torn down.
        /// </summary>
        private UIEvent GameListRegionSwitch(int delta, UILabel header)
        {
            return delegate
            {
                // SwitchLobbyRegionSmart returns the new region's name, or null on failure.
                string region = SmartMaster.SwitchLobbyRegionSmart(delta);
                if (region != null)
                {
                    GameListRegion = region;
                    header.SetText(GetGameListHeader());
                    TimeOfLastGameListRefresh = float.MinValue;
                    ClearSelectedServerData();
                    RoomListUpdated(SmartMaster.RoomList);

                    if (OptionsManager.AutoRefreshGameListOn())
                    {
                        SmartMaster.OnRoomListUpdated += RoomListUpdated;
                    }
                }
                else
                {
                    ServerListPop.OnExitLogic += delegate
                        {
                            // Null is passed as the creator because the list pop-up has closed by
                            // the time this runs.
                            NetManager.Unload();
                            Vector2 scale = new Vector2(0.75f, 0.45000002f);
                            GameScreenManager.CreatePopUp(this,
                                new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, 0.03f, "Failed to Retrieve Game List.",this),
                              0, false, null, Vector2.Zero, Vector2.Zero, new Vector2(scale.X * -0.5f, scale.Y * 0.5f), scale);
                        }
                        ;
                        ServerListPop.Back(true);
                }
            }
            ;
        }

        /// <summary>
        /// Example: region "us" gives "[us] Game List [" followed by the version and "]".
        /// </summary>
        private string GetGameListHeader()
        {
            return "[" + GameListRegion + "] Game List [" + ClientManager.Version + "]";
        }

        private string GetAutoRefreshLabel()
        {
            // The label is read from the stored option, so after a toggle it shows the new state.
            return (OptionsManager.AutoRefreshGameListOn() ? "Auto Refresh is On" : "Auto Refresh is Off");
        }

        /// <summary>
        /// Returns the handler that opens the pilot data screen for the given screen and creator.
        /// HookEvents attaches it to the PilotData entry.
        /// </summary>
        private UIEvent GetHelpPilotSelect(UIGameScreen screen, UIControl creator)
        {
            return delegate ()
            {
                GameScreenManager.CreatePilotDataScreen(screen, creator);
            }
            ;
        }

        private UIEvent GetHelpControlSelect(UIGameScreen screen, UIControl creator)
        {
            return delegate ()
            {
                // Placed right of the creator and one border width lower. The horizontal offset is
                // scaled by the inverse desired aspect ratio.
                Vector2 initPos = new Vector2(creator.DisplayRectangle.Right + UIThemes.Standard.BorderWidth * ClientManager.InverseDesiredAspectRatio, creator.DisplayRectangle.Top + UIThemes.Standard.BorderWidth);

                // Two buttons give two rows of AdjRowHeight at full column width.
                UIPopUpScreen pop = GameScreenManager.CreatePopUp(screen, null, 1.0f, false, creator, initPos, new Vector2(0, AdjRowHeight * 2), initPos, new Vector2(AdjColumnWidth, AdjRowHeight * 2), "Gamepad", "Keyboard & Mouse");

                pop.Buttons["Gamepad"].OnSelectLogic = delegate
                {
                    // The image is loaded through the pop-up's own content manager. It opens in a
                    // further pop-up on that pop-up, sized by GetDisplayRectForTexture.
                    Texture2D temp = pop.Content.Load<Texture2D>("Textures\\Images\\splash_Control");
                    RectangleF rect = UIManager.GetDisplayRectForTexture(temp, UIThemes.Standard.BorderWidth, 1.5f);
                    GameScreenManager.CreatePopUp(pop, new UITexture(temp, Alignment.Center, false, true) { OwningScreen = pop }
                        , 0, false, pop.Buttons["Gamepad"], Vector2.Zero, Vector2.Zero, rect.Position, rect.Size);
                }
                ;

                pop.Buttons["Keyboard & Mouse"].OnSelectLogic = delegate
                {
                    // Key names are read from SKeyboard when the button is selected, so a rebind
                    // shows the next time the text opens.
                    string temp2 = "-=[Keyboard and Mouse Controls]=-||";
                    temp2 += "[Scrollable UI Controls] - Some elements of the UI can be scrolled up or down; this can be done with the [Mouse Wheel] or [" + SKeyboard.GetKey("UI - Scroll Up").Key + "] and [" + SKeyboard.GetKey("UI - Scroll Down").Key + "].||";
                    temp2 += "[Custom Bindings] - Gameplay and UI Controls can be given custom bindings in the [Options Menu] under the [Key Binds] tab.||";
                    temp2 += "[Custom Sensitivities] - Mouse and Turning Sensitivities can be adjusted in the [Options Menu] under the [Game] tab.||";
                    temp2 += "[Switching Controllers] - You can switch between Keyboard/Mouse and Gamepads at anytime. You can do this in the [Options Menu] under the [Game] tab.||";
                    temp2 += "[Aim Modes] - There are two different Aim Modes to choose from when playing with the keyboard and mouse. " +
        "These modes are the following:|";
                    temp2 += "-[Steer] - Rotate left using [" + SKeyboard.GetKey("Turn Left").Key + "] and right using [" + SKeyboard.GetKey("Turn Right").Key + "].|";
                    temp2 += "-[Direct] - Use the mouse to aim your ship. In order to activate your Archetype Ability" +
        ", hold down the Archetype Modifier Button [" + SKeyboard.GetKey("Archetype Modifier").Key + "] and flick the mouse in the desired direction.|";
                    temp2 += "You can select the Aim Mode you prefer in the [Options Menu] under the [Game] tab. The Archetype Modifier Button can be bound in the [Options Menu] under the [Key Binds] tab.||";
                    temp2 += "[Default UI Keys] - Certain keys have default functionality when interecting with the User Interface. These keys are the following:|";
                    temp2 += "-[Left Mouse Button] - Select|";
                    temp2 += "-[Right Mouse Button] - Info|";
                    temp2 += "-[Mouse Button 4] - Back|";
                    temp2 += "-[Mouse Wheel] - Scroll|";
                    temp2 += "-[Escape] - Back|";
                    temp2 += "-[Up Arrow] - Up|";
                    temp2 += "-[Down Arrow] - Down|";
                    temp2 += "-[Left Arrow] - Left|";
                    temp2 += "-[Right Arrow] - Right";

                    // The text pop-up opens on the given screen, not on the button pop-up, and
                    // uses half the safe-area width and 0.888 of its height.
                    GameScreenManager.CreatePopUp(screen, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, temp2, screen) { YMarginRatio = 0.05f }
                        , 0.1f, false, pop.Buttons["Keyboard & Mouse"], UIManager.SafeArea.ScaleFromCenter(0.5f, 0.888f)).SetTransitionEdges();
                }
                ;
            }
            ;
        }

        private UIEvent GetHelpTroubleShootSelect(UIGameScreen screen, UIControl creator)
        {
            return delegate ()
            {
                string out1 = "[Game Crashes While Loading]|";
                out1 += "The likely causes of these crashes are running out of memory or video memory. Lowering [Planet Quality], [Nebula Quality], [Resolution], [Particle Count], or [Anti Alias Amount] can all help alleviate this problem. Turning [Big Buffers] off can also help. These attributes can be set in the [Options Menu] under the [Video] tab.||";
                out1 += "[Game Crashes While Loading (On Laptop)]|";
                out1 += "Some laptops will not allow the game to access the graphics card by defealt. This occurs in laptops that avoid using the graphics card for certain applications to save on battery. Please insure that the game is allowed to access the graphics card.||";
                out1 += "[Game Crashes While Loading (Last Resort)]|";
                out1 += "If none of the above solutions work, try turning [Generate Backgrouds] in video options off.||";
                out1 += "[Long Load Times]|";
                out1 += "The majority of time spent loading a mission stems from procedurally generating the background for that mission. Lowering [Planet Quality], [Nebula Quality], or [Resolution] can help speed up load times. These attributes can be set in the [Options Menu] under the [Video] tab.||";
                out1 += "[UI Laggy or Unresponsive]|";
                out1 += "Running multiple monitors or using desktop sharing software can cause the UI to behave abnormally.||";
                out1 += "[Reporting Crashes]|";
                out1 += "In most cases, when the game crashes a small text file with important debugging information is saved to your computer. This file can be found in [" + ClientManager.GetUserCrashLogDir() + "] and will be named RR Crash Log with a timestamp appended. Please send this file, along with a short description of when the crash occured, to crash.reports@support.example. We will try to get back to you with a solution ASAP.";

                GameScreenManager.CreatePopUp(screen, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, out1, screen) { YMarginRatio = 0.05f }
                    , 0.1f, false, creator, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.888f)).SetTransitionEdges();
            }
            ;
        }

        private UIEvent GetTutorialSelect(UIGameScreen screen, UIControl control)
        {
            return delegate ()
            {
                UIPopUpScreen pop = GameScreenManager.CreatePopUp(screen, new UILabel("Launch Tutorial?", screen), 0.25f, true, control, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f), "Confirm", "Cancel");

                pop.Buttons["Confirm"].OnSelectLogic = delegate
                {
                    RemoveAndTransitionTo(MissionManager.Tutorial.CreateNextScreen(true, true));
                }
                ;
            }
            ;
        }

        private UIEvent GetTipsSelect(UIGameScreen screen, UIControl creator)
        {
            return delegate ()
            {
                // Example: tips A, B and C give "- A||- B||- C", with no separator after the last.
                // An empty tip list gives empty text.
                string out1 = "";
                List<string> validTips = LoadScreen.GetAllValidTips();
                for (int i = 0; i < validTips.Count; ++i)
                {
                    out1 += "- " + validTips[i];
                    if (i < validTips.Count - 1)
                    {
                        out1 += "||";
                    }
                }
                GameScreenManager.CreatePopUp(screen, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, out1, screen) { YMarginRatio = 0.05f }
                    , 0.1f, false, creator, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.888f)).SetTransitionEdges();
            }
            ;
        }

        private UIEvent GetPatchNoteSelect(UIGameScreen screen, UIControl creator)
        {
            return delegate ()
            {
                string out1 = "-=[Latest Patch Notes]=-||";
                out1 += "- Steam Demo now available. Demo includes a small portion of the campaign as well as access to multiplayer with prebuilt ships. Players on the demo version will be able to play in matches with those on the full version, so tell your friends!|";
                out1 += "- Leaderboard scores for online co-op missions should now be properly synched.|";
                out1 += "- Added Plex Collected leaderboard.";
                GameScreenManager.CreatePopUp(screen, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, out1, screen) { YMarginRatio = 0.05f }
                    , 0.1f, false, creator, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.888f)).SetTransitionEdges();
            }
            ;
        }

        private UIEvent GetCreditSelect(UIGameScreen screen, UIControl creator)
        {
            return delegate ()
            {
                // Slightly larger than the safe area (1.01) with its background alpha, colour and
                // border widths cleared, so only the body shows.
                UIPopUpScreen temp = GameScreenManager.CreatePopUp(screen, null, 0f, false, creator, UIManager.SafeArea.ScaleFromCenter(1.01f, 1.01f)).SetTransitionEdges();
                temp.MainControl.SetBackgroundAlpha(0);
                (temp.MainControl as UIGrid).SetForegroundColor(Color.Transparent);
                (temp.MainControl as UIGrid).BorderWidth = 0;
                (temp.MainControl as UIGrid).BorderWidthHorizontal = 0;

                UICanvas canvas = new UICanvas();
                UIAnimList list = GameScreenManager.GetCreditAnimList();

                list.SetControls(GameScreenManager.GetCreditControls(this));

                // A black 1×1 texture stretched over the whole canvas backs the credits list,
                // which takes the band from 0.1 to 0.9 of the height.
                canvas.AddUIControl(0, 0, 1, 1, new UITexture(TextureManager.Black1x1, Alignment.Stretch,true,true));

                canvas.AddUIControl(0, 0.1f, 1, 0.8f, list);

                temp.SetBody(canvas);
                // The credits song plays while the pop-up is open, and its exit logic switches
                // back to the title song.
                AudioManager.PlaySong("promise");

                temp.OnExitLogic = delegate
                {
                    AudioManager.PlaySong("flightOfTheSages");
                };
            }
            ;
        }

        private UIEvent GetHelpMusicSelect(UIGameScreen screen, UIControl creator)
        {
            return delegate ()
            {
                List<UIControl> controls = new List<UIControl>();
                foreach (string i in AudioManager.MusicTimeStamps.Keys)
                {
                    String song = i;
                    UIGrid selector = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                    selector.AddUIControl(0, 0, new UILabel(i, null));
                    selector.OnSelectLogic = delegate
                    {
                        AudioManager.PlaySong(song);
                    };
                    controls.Add(selector);
                }
                Vector2 initPos = new Vector2(creator.DisplayRectangle.Right + UIThemes.Standard.BorderWidth * ClientManager.InverseDesiredAspectRatio, creator.DisplayRectangle.Top + UIThemes.Standard.BorderWidth);
                GameScreenManager.CreatePopUp(screen, new UIList(UIThemes.Standard, 3, 0.03f, controls), 0, false, creator, initPos, new Vector2(0, AdjRowHeight * 3), initPos, new Vector2(AdjColumnWidth, AdjRowHeight * 3));
            }
            ;
        }

        private UIEvent GetHelpDEVSelect(UIGameScreen screen, UIControl creator)
        {
            return delegate ()
            {
                List<UIControl> controls = new List<UIControl>();
                UIGrid selector = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                selector.AddUIControl(0, 0, new UILabel("Clear Steam Achievements", null));
                selector.OnSelectLogic = delegate
                {
                    CommunityExpress.Instance.UserStats.ResetAllStats (true);
                };
                controls.Add(selector);

                UIGrid selector2 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                selector2.AddUIControl(0, 0, new UILabel("Clear Steam Cloud", null));
                selector2.OnSelectLogic = delegate
                {
                    StorageManager.ClearCloud();
                };
                controls.Add(selector2);

                UIGrid selector3 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                selector3.AddUIControl(0, 0, new UILabel("Clear Published Workshop", null));
                selector3.OnSelectLogic = delegate
                {
                    StorageManager.DeleteAllPublishedFiles();
                };
                controls.Add(selector3);

                UIGrid selector4 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                selector4.AddUIControl(0, 0, new UILabel("Publish DEV Templates", null));
                selector4.OnSelectLogic = delegate
                {

                    LinkedList<HullTemplateData> hulls = new LinkedList<HullTemplateData>();

                    foreach (ushort j in HullManager.DevHullTemplates.Keys)
                    {
                        foreach (HullTemplateData data in HullManager.DevHullTemplates[j].Values)
                        {
                            if (j < HullManager.PlayerShipCount)
                            {
                                hulls.AddLast (data);
                            }
                        }
                    }

                    RecursePublish(hulls);

                };
                controls.Add(selector4);

                UIGrid selector5 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                selector5.AddUIControl(0, 0, new UILabel("Mass Subscribe", null));
                selector5.OnSelectLogic = delegate
                {
                    InstanceMethod<List<PublishedFile>> subscribe = delegate(List<PublishedFile> subbedFile)
                        {
                            for (int j = 0; j < subbedFile.Count; ++j)
                            {
                                CommunityExpress.Instance.UserGeneratedContent.SubscribePublishedFile(subbedFile[j]);
                            }
                        };
                    StorageManager.GetWorkshopFiles(EWorkshopEnumerationType.Recent, subscribe, delegate { return true; });
                };
                controls.Add(selector5);

                UIGrid selector6 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                selector6.AddUIControl(0, 0, new UILabel("Complete Campaign", null));
                selector6.OnSelectLogic = delegate
                {
                    MissionManager.CompleteAllCampaignOnCurrentDifficulty();
                    RemoveAndTransitionTo(new TitleMainScreen());
                };
                controls.Add(selector6);

                UIGrid selector7 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                selector7.AddUIControl(0, 0, new UILabel("Complete Bonuses", null));
                selector7.OnSelectLogic = delegate
                {
                    MissionManager.CompleteAllSPBonuses();
                    RemoveAndTransitionTo(new TitleMainScreen());
                };
                controls.Add(selector7);

                UIGrid selector8 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                selector8.AddUIControl(0, 0, new UILabel("Full Unlock", null));
                selector8.OnSelectLogic = delegate
                {
                    MissionManager.CompleteAllCampaignOnCurrentDifficulty();
                    EquipmentManager.UnlockAndOwnAll();
                    HullManager.UnlockAndOwnAll();
                    HullManager.EquipAllPrebuilts();
                    MapManager.CompleteAllOneTimeChats();
                    Pilot.AdjustPlex(20000000);
                    RemoveAndTransitionTo(new TitleMainScreen());
                };
                controls.Add(selector8);

                UIGrid selector9 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                selector9.AddUIControl(0, 0, new UILabel("Complete Achievements", null));
                selector9.OnSelectLogic = delegate
                {
                    Pilot.SetAchievementCompletionDates(DateTime.Now);
                };
                controls.Add(selector9);

                Vector2 initPos = new Vector2(creator.DisplayRectangle.Right + UIThemes.Standard.BorderWidth * ClientManager.InverseDesiredAspectRatio, creator.DisplayRectangle.Top + UIThemes.Standard.BorderWidth);
                GameScreenManager.CreatePopUp(screen, new UIList(UIThemes.Standard, 3, 0.03f, controls), 0, false, creator, initPos, new Vector2(0, AdjRowHeight * 3), initPos, new Vector2(AdjColumnWidth, AdjRowHeight * 3));
            }
            ;
        }

        /// <summary>
        /// Publishes the templates one at a time. Each completion callback starts the next one, and
        /// publishing stops when the list is empty.
        /// </summary>
        private void RecursePublish(LinkedList<HullTemplateData> hulls)
        {
            if (hulls.Count == 0)
                return;

            hulls.First.Value.PublishToSteam(delegate
            {
                RecursePublish(hulls);
            }
            , null, "", ERemoteStoragePublishedFileVisibility.Public);
            hulls.RemoveFirst();
        }
        /// <summary>
        /// The new option string is ignored, because GetUIHelpText reads the primary controller
        /// directly.
        /// </summary>
        private void ControllerChanged(string s)
        {
            UIHelpText.SetText(GetUIHelpText());
        }

        /// <summary>
        /// Picks the hint line from the primary controller. The keyboard line mixes fixed keys with
        /// the current UI key binds, so it is rebuilt by ControllerChanged whenever the "Primary
        /// Control" option changes.
        /// </summary>
        private string GetUIHelpText()
        {
            // The keyboard hint mixes fixed keys with the current UI key binds. The gamepad hint
            // is fixed text.
            if (InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse)
            { return "SELECT: [LMB, Enter, " + OptionsManager.Strings["Key Binds"]["UI - Select"] + "] - INFO: [RMB, " + OptionsManager.Strings["Key Binds"]["UI - Info"] + ", RShft] - BACK: [MB4, Escape, " + OptionsManager.Strings["Key Binds"]["UI - Back"] + ", RCtrl] - SCROLL: [MouseWheel, " + OptionsManager.Strings["Key Binds"]["UI - Scroll Up"] + ", " + OptionsManager.Strings["Key Binds"]["UI - Scroll Down"] + "]"; }
            else
            { return "SELECT: [A] - INFO: [Y] - BACK: [B] - SCROLL: [Right Stick]"; }
        }

        /// <summary>
        /// The main grid slides in from the left as TransitionPosition goes from 0 to 1. Everything
        /// fades with the same value.
        /// </summary>
        public override void UpdateTransition()
        {
            // Example: with TransitionPosition 0.5 the grid sits one RowHeight down, 0.25 × 0.5 =
            // 0.125 wide and 0.675 tall.
            MainGrid.UpdateDisplayRectRelativeToParent(0.0f, RowHeight, 0.25f * TransitionPosition, RowHeight * MainGrid.NumRows * 0.5f);
            // Alpha is scaled for the whole canvas, background layers included.
            MainControl.SetAlphaMultiplier(TransitionPosition);

            // The slides and stars are given a 2 by 2 rect so they overfill the screen.
            Slides.UpdateDisplayRect(new RectangleF(2.0f, 2.0f));

            for (int i = 0; i < Stars.Count; ++i)
            {
                Stars[i].UpdateDisplayRect(new RectangleF(2.0f, 2.0f));
            }
        }

        public override void Draw()
        {
            base.Draw();
        }

        /// <summary>
        /// A returning mission that needs the map sends the player straight there. ActiveMission is
        /// cleared so this happens only once.
        /// </summary>
        public override void OnBeginTransitionIn()
        {
            base.OnBeginTransitionIn();

            // The bar is refreshed on every transition in, so returning from a mission or a child
            // screen shows the new completion.
            UpdateProgressBar();

            // A mission that does not need the map stays in ActiveMission, and the title screen
            // remains.
            if (ActiveMission != null && ActiveMission.RequiresMap())
            {
                GameScreenManager.RemoveScreen(this);
                GameScreenManager.AddScreen(MapScreen);
                ActiveMission = null;
            }
        }

        public void UpdateProgressBar()
        {
            UnlockRatio.SetText("Completion: " + Pilot.GetTotalCompletionRatioString());
            UnlockRatioBar.Current = Pilot.GetTotalCompletionRatio();
        }

        /// <summary>
        /// Resets gameplay and network state left over from any earlier match before the menu is
        /// usable.
        /// </summary>
        public override void OnTransitionInComplete()
        {
            NetManager.DoDifficultyResetLogic();

            GameScreenManager.ActiveGameplayScreen = null;
            InputManager.ResetFocus();
            ClientManager.ResetIDs();

            // The title song starts only if it is not already playing, so a return from a child
            // screen while it plays does not restart it.
            if (!AudioManager.IsSongPlaying("flightOfTheSages"))
            {
                AudioManager.PlaySong("flightOfTheSages");
            }

            // A pending error is shown once and then cleared, so it does not reappear on later
            // transitions.
            if (ErrorMessage == null)
            {
                OneTimeUITutorialLogic();
            }
            else
            {
                Vector2 scale = new Vector2(0.75f, 0.45000002f);
                // The error pop-up uses Multiplayer as its creator and 0.25 as its float argument.
                GameScreenManager.CreatePopUp(this,
                    new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, 0.03f, ErrorMessage,this),
                  0.25f, false, Multiplayer, Vector2.Zero, Vector2.Zero, new Vector2(scale.X * -0.5f, scale.Y * 0.5f), scale);
                ErrorMessage = null;
            }
            base.OnTransitionInComplete();
        }

        private void OneTimeUITutorialLogic()
        {
        }

        /// <summary>
        /// Adding 0.5 before truncating rounds a non-negative quality to the nearest octave count.
        /// Example: 2.6 gives 3.
        /// </summary>
        private void QualityChange(float n)
        {
            // The logo and every star layer get the same octave count.
            Logo.Octaves = (int)(n + 0.5f);
            for (int i = 0; i < Stars.Count; ++i)
            {
                Stars[i].Octaves = (int)(n + 0.5f);
            }
        }

        public override void RemoveAndTransitionTo(params GameScreen[] screens)
        {
            // Every transition started through this override hides the cursor first, as
            // TransitionToMission also does.
            UIManager.Cursor.Hide();

            base.RemoveAndTransitionTo(screens);
        }

        //unlocks
        public static bool HangarUnlocked()
        {
            // Returns true unconditionally. RostrumArcadeUnlocked, ScenariosUnlocked,
            // MultiplayerUnlocked and ShopUnlocked all return this same value.
            return true;
        }

        private static bool MissionSelectUnlocked()
        {
            // Mission Select opens once the RiseAndShine mission is completed, or once a forced
            // unlock has set the pilot flag.
            return MissionManager.RiseAndShine.Completed || Pilot.Bools["Forced Unlock"];
        }

        public static bool RostrumArcadeUnlocked()
        {
            return HangarUnlocked();
        }

        public static bool ScenariosUnlocked()
        {
            return HangarUnlocked();
        }

        public static bool MultiplayerUnlocked()
        {
            return HangarUnlocked();
        }

        public static bool ShopUnlocked()
        {
            return HangarUnlocked();
        }

        //setters
        private void AddUnlockInspect(UIControl control, UIGameScreen screen = null)
        {
            // The control is disabled first. The owning screen defaults to this screen, and the
            // inspect handler is built for that owner.
            control.Disable();
            control.OwningScreen = screen == null ? this : screen;
            control.OnInspectionLogic = UnlockInspect(control.OwningScreen, control);
        }

        private UIEvent UnlockInspect(UIGameScreen screen, UIControl creator)
        {
            return delegate ()
            {
                // Three stacked pop-ups follow: an info box with Okay and Force Unlock, a warning
                // with Confirm and Cancel, then a choice between playing and skipping the
                // tutorial.
                UIPopUpScreen pop = GameScreenManager.CreatePopUp(screen,
                new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Unlocked early in the single player campaign.", false, this),
                    0.25f, true, creator, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f), "Okay", "Force Unlock");

                pop.Buttons["Okay"].OnSelectLogic = delegate
                {
                    // Okay closes only the info pop-up.
                    pop.Back(true);
                }
                ;

                pop.Buttons["Force Unlock"].OnSelectLogic = delegate
                {
                    UIPopUpScreen confirmPop = GameScreenManager.CreatePopUp(screen,
                    new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, ("Warning! If you're new to Ring Runner, it's strongly recommended that you play the campaign's intro to unlock multiplayer scenarios and hull customization (takes 1-2 hours). The early campaign is designed to introduce you to the archetypes and game play. Unlock anyway?"),this),
                        0.125f, true, pop.Buttons["Force Unlock"], UIManager.SafeArea.ScaleFromCenter(0.5f, 0.5f), "Confirm", "Cancel");
                    confirmPop.Buttons["Cancel"].OnSelectLogic = delegate
                    {
                        // ChainBack also closes the parent pop-ups when this one is cancelled.
                        confirmPop.ChainBack = true;
                        confirmPop.Back(true);
                    }
                    ;

                    confirmPop.Buttons["Confirm"].OnSelectLogic = delegate
                    {
                        UIPopUpScreen lastConfirm = GameScreenManager.CreatePopUp(screen,
                        new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, 0.03f, "We strongly recommend playing the tutorial mission before jumping into scenarios and multiplayer.",this),
                            0.25f, true, confirmPop.Buttons["Confirm"], UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f), "Play Tutorial", "Skip Tutorial").SetTransitionEdges();

                        // The shared part of Force Unlock: sets the flag, unlocks each archetype's
                        // starter hull and saves the profile. It runs before either tutorial
                        // choice.
                        VoidDelegate common = delegate
                        {
                            Pilot.Bools["Forced Unlock"] = true;

                            HullManager.DH(HullManager.A3_Charon, "Intro").DoUnlockLogic("Arsenal Starter", false);
                            HullManager.DH(HullManager.C3_Bodkin, "Intro2").DoUnlockLogic("Caster Starter", false);
                            HullManager.DH(HullManager.G3_Spade, "Intro").DoUnlockLogic("Grappler Starter", false);
                            HullManager.DH(HullManager.R3_Scarab, "Intro").DoUnlockLogic("Rogue Starter", false);
                            HullManager.DH(HullManager.Duo_Odysseus, "Intro").DoUnlockLogic("Duo Starter", false);
                            HullManager.DH(HullManager.F3_Ericthonius, "Intro").DoUnlockLogic("Fighter Starter", false);

                            StorageManager.SaveProfileData();
                        }
                        ;

                        lastConfirm.Buttons["Play Tutorial"].OnSelectLogic = delegate
                        {
                            common();
                            // Starts the tutorial screen with both arguments true.
                            RemoveAndTransitionTo(MissionManager.Tutorial.CreateNextScreen(true, true));
                        }
                        ;

                        lastConfirm.Buttons["Skip Tutorial"].OnSelectLogic = delegate
                        {
                            common();
                            // Skipping loads a fresh title screen, whose Load reads the unlock
                            // state again.
                            RemoveAndTransitionTo(new TitleMainScreen());
                        }
                        ;
                    }
                    ;
                }
                ;
            }
            ;
        }

        //onselects
        private void SinglePlayerOnSelect()
        {
            // Mission 0's completion picks the campaign label: "Begin Campaign" before it is
            // completed, "Continue Campaign" after.
            bool aMissionHasBeenCompleted = MissionManager.Missions [0].Completed;
            string campaign = aMissionHasBeenCompleted ? "Continue Campaign" : "Begin Campaign";
            // Example: if the last played mission is mission 0 and it is not completed, the label
            // is "Last Played Mission". Otherwise it includes the name, as in "Last Played
            // [Name]". The string is also the button key used below.
            string lastPlayed = MissionManager.GetLastPlayedMission().ID == MissionManager.Missions[0].ID && !aMissionHasBeenCompleted ? "Last Played Mission" : "Last Played [" + MissionManager.GetLastPlayedMission().Name + "]";

            List<string> allButtons = new List<string>();
            allButtons.Add(campaign);
            allButtons.Add("Scenarios");
            allButtons.Add("Mission Select");
            // "Skip Intro Galaxy" is offered only while the intro node is not fully complete.
            if (MapManager.MissionNodes[MapManager.IntroName].CompletionRatio() != 1)
            {
                allButtons.Add("Skip Intro Galaxy");
            }

            // Opens at the main grid's top-right with one row per button, so three or four rows.
            UIPopUpScreen firstBranch = GameScreenManager.CreatePopUp(this, null, 1.0f, false, SinglePlayer, MainGrid.DisplayRectangle.TopRight, new Vector2(0, AdjRowHeight * allButtons.Count), MainGrid.DisplayRectangle.TopRight, new Vector2(AdjColumnWidth, AdjRowHeight * allButtons.Count), allButtons.ToArray());

            firstBranch.Buttons[campaign].OnSelectLogic = delegate
            {
                // The extra continue and skip choices appear only when every story mission is done
                // but not all are mastered. Otherwise the campaign mission is started directly.
                if (MissionManager.AllStoryMissionsComplete() && !MissionManager.AllStoryMissionsMastered())
                {
                    List<string> secondBranchButtons = new List<string>();

                    // Continue is listed only when the continue mission is not mission 0.
                    if (MissionManager.GetCampaignContinueMission() != MissionManager.Missions[0])
                    {
                        secondBranchButtons.Add("Continue");
                    }
                    string skipBon = "Skip to Mission with Incomplete Bonus";
                    // The difficulty label embeds the current difficulty, and the same string is
                    // used as the button key.
                    string skipDiff = "Skip to Mission not Completed on [" + OptionsManager.CurrentDifficulty + "]";

                    // Both searches start from the last played mission. A null result leaves its
                    // button out.
                    Mission bonus = MissionManager.GetNextIncompleteBonus(MissionManager.GetLastPlayedMission());
                    Mission difficulty = MissionManager.GetNextIncompleteDifficulty(MissionManager.GetLastPlayedMission());

                    // Skip choices are added only when a matching mission exists, so their
                    // handlers below are guarded with ContainsKey.
                    if (difficulty != null)
                    {
                        secondBranchButtons.Add(skipDiff);
                    }

                    if (bonus != null)
                    {
                        secondBranchButtons.Add(skipBon);
                    }

                    // The second branch opens beside the campaign button, 2.5 border widths lower
                    // and 1.5 columns wide.
                    Vector2 pos = firstBranch.Buttons[campaign].DisplayRectangle.TopRight + new Vector2(0, UIThemes.Standard.BorderWidth * 2.5f);
                    Vector2 scale = new Vector2(AdjColumnWidth * 1.5f, AdjRowHeight * secondBranchButtons.Count);

                    UIPopUpScreen secondBranch = GameScreenManager.CreatePopUp(this, null, 1.0f, false, firstBranch.Buttons[campaign], pos, new Vector2(0, scale.Y), pos, scale, secondBranchButtons.ToArray());

                    if (secondBranch.Buttons.ContainsKey("Continue"))
                    {
                        secondBranch.Buttons["Continue"].OnSelectLogic = delegate
                        {
                            TransitionToMission(MissionManager.GetCampaignContinueMission());
                        }
                        ;
                    }

                    if (secondBranch.Buttons.ContainsKey(skipDiff))
                    {
                        // Skip buttons use an embedded confirm. The text callback returns the
                        // target mission's name.
                        GameScreenManager.CreateEmbededConfirm(this, secondBranch.Buttons[skipDiff], delegate
                        {
                            TransitionToMission(difficulty);
                        }
                         , delegate()
                             {
                                 return difficulty.Name;
                             }
                            , true);
                    }

                    if (secondBranch.Buttons.ContainsKey(skipBon))
                    {
                        GameScreenManager.CreateEmbededConfirm(this, secondBranch.Buttons[skipBon], delegate
                        {
                            TransitionToMission(bonus);
                        }
                         , delegate()
                             {
                                 return bonus.Name;
                             }
                            , true);
                    }
                }
                else
                {
                    // Otherwise the campaign button starts the continue mission at once.
                    TransitionToMission(MissionManager.GetCampaignContinueMission());
                }
            }
            ;

            if (!MissionManager.AllStoryMissionsComplete() || MissionManager.AllStoryMissionsMastered())
            {
                // When the campaign would restart at mission 0 after it has already been
                // completed, the button is disabled and focus moves to Mission Select.
                if (MissionManager.GetCampaignContinueMission() == MissionManager.Missions[0] && MissionManager.Missions[0].Completed)
                {
                    firstBranch.Buttons[campaign].Disable();
                    firstBranch.AutoCursorFocus = firstBranch.Buttons["Mission Select"];
                }
            }

            if (!ScenariosUnlocked())
            {
                AddUnlockInspect(firstBranch.Buttons["Scenarios"], firstBranch);
            }
            else
            {
                firstBranch.Buttons["Scenarios"].OnSelectLogic = MapTransition("Scenarios");
            }
            // CreatePurchasePop's handler is assigned after the one above, so it is the handler
            // this button keeps.
            firstBranch.Buttons["Scenarios"].OnSelectLogic = GameScreenManager.CreatePurchasePop(this, firstBranch.Buttons["Scenarios"]);

            firstBranch.Buttons["Mission Select"].OnSelectLogic = delegate
            {
                // Three fixed choices in a pop-up 1.5 columns wide: Universe Map, the last-played
                // entry and Rostrum Arcade.
                UIPopUpScreen secondBranch = GameScreenManager.CreatePopUp(this, null, 1.0f, false, firstBranch.Buttons["Mission Select"], firstBranch.Buttons["Mission Select"].DisplayRectangle.TopRight + new Vector2(0, UIThemes.Standard.BorderWidth * 1.5f), new Vector2(0, AdjRowHeight * 3), firstBranch.Buttons["Mission Select"].DisplayRectangle.TopRight + new Vector2(0, UIThemes.Standard.BorderWidth * 1.5f), new Vector2(AdjColumnWidth * 1.5f, AdjRowHeight * 3), "Universe Map", lastPlayed, "Rostrum Arcade");

                secondBranch.Buttons["Universe Map"].OnSelectLogic = delegate
                {
                    // Universe Map opens the map without setting a node, unlike MapTransition.
                    GameScreenManager.RemoveScreen(this);
                    GameScreenManager.AddScreen(MapScreen);
                }
                ;

                if (!RostrumArcadeUnlocked())
                {
                    AddUnlockInspect(secondBranch.Buttons["Rostrum Arcade"], secondBranch);
                }
                else
                {
                    secondBranch.Buttons["Rostrum Arcade"].OnSelectLogic = MapTransition("Rostrum Arcade");
                }

                // As with Scenarios, the purchase handler is assigned last and is the one this
                // button keeps.
                secondBranch.Buttons["Rostrum Arcade"].OnSelectLogic = GameScreenManager.CreatePurchasePop(this, secondBranch.Buttons["Rostrum Arcade"]);

                secondBranch.Buttons[lastPlayed].OnSelectLogic = delegate
                {
                    // The same steps as TransitionToMission, except that Last Mission Node is not
                    // written.
                    UnloadOnExit = true;
                    ScreensToAddOnUnload.Add(MissionManager.GetLastPlayedMission().CreateNextScreen(false, false));
                    UIManager.Cursor.Hide();
                    GameScreenManager.RemoveScreen(this);
                }
                ;

                // With no mission played beyond the first, "Last Played Mission" has nothing to
                // start and is disabled.
                if (lastPlayed == "Last Played Mission")
                {
                    secondBranch.Buttons[lastPlayed].Disable();
                }
                
            }
            ;

            if (!MissionSelectUnlocked())
            {
                // Mission Select stays disabled until MissionSelectUnlocked holds.
                firstBranch.Buttons["Mission Select"].Disable();
            }

            // Present only while the intro node was incomplete when the buttons were listed.
            if (firstBranch.Buttons.ContainsKey("Skip Intro Galaxy"))
            {
                firstBranch.Buttons["Skip Intro Galaxy"].OnSelectLogic = delegate
                    {
                        // Warning, synopsis and tutorial choice open one after another as stacked
                        // pop-ups, each from the previous button.
                        UIPopUpScreen warningPop = GameScreenManager.CreatePopUp(this,
                           new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, "Warning! You are about to unlock the universe map and hull customization by auto-completing The Litter Glitter Galaxy. This initial arch is a substantial part of the game and is designed to gradually introduce you to the five archetypes and various modes of play. These missions can be replayed at any time. Do you wish to proceed?", this),
                       RowHeight, true, firstBranch.Buttons["Skip Intro Galaxy"], UIManager.SafeArea.ScaleFromCenter(0.5f, 0.5f), "Yes", "No");

                        warningPop.Buttons["Yes"].OnSelectLogic = delegate
                            {
                                UIPopUpScreen synopsisPop = GameScreenManager.CreatePopUp(this,
                                    new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, "[The Story So Far]||You've pitted the two trash moguls against one another and emerged the last one standing. Zarix, an old bounty hunter at the end of his thread, has bequeathed you an anchor drive, and you've used it to escape The Litter Glitter Galaxy. All he's asked in return is that you build a shrine to his beloved space flail on a particular asteroid in his home system of Austrellis 5.||You still don't know who you are, but a mysterious man by the name of Solipso has taught you that you're a Sage. He left as abruptly as he arrived. Perhaps he can help you uncover your past... if you can find him.", this),
                                    RowHeight, true, warningPop.Buttons["Yes"], UIManager.SafeArea.ScaleFromCenter(0.5f, 0.5f), "Confirm", "Cancel");

                                synopsisPop.Buttons["Confirm"].OnSelectLogic = delegate
                                    {
                                        UIPopUpScreen lastConfirm = GameScreenManager.CreatePopUp(this,
                                        new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, 0.03f, "We strongly recommend playing the tutorial mission before jumping into the rest of the campaign.", this),
                                            0.25f, true, synopsisPop.Buttons["Confirm"], UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f), "Play Tutorial", "Skip Tutorial").SetTransitionEdges();

                                        // Auto-completes the intro: sets the flag, unlocks player
                                        // hulls of rank 2 and below plus the starter hulls, then
                                        // pays Plex for the unfinished part, and only then
                                        // completes the node. The order matters, because
                                        // completing first would make the payout zero.
                                        VoidDelegate common = delegate
                                        {
                                            Pilot.Bools["Forced Unlock"] = true;

                                            HullManager.UnlockPlayerHulls(delegate(Hull h)
                                                {
                                                    return h.Rank <= 2;
                                                });

                                            HullManager.DH(HullManager.G2_Link, "GarbageMan").DoUnlockLogic(null, false);

                                            HullManager.DH(HullManager.A3_Charon, "Intro").DoUnlockLogic("Arsenal Starter", false);
                                            HullManager.DH(HullManager.C3_Bodkin, "Intro2").DoUnlockLogic("Caster Starter", false);
                                            HullManager.DH(HullManager.G3_Spade, "Intro").DoUnlockLogic("Grappler Starter", false);
                                            HullManager.DH(HullManager.R3_Scarab, "Intro").DoUnlockLogic("Rogue Starter", false);
                                            HullManager.DH(HullManager.Duo_Odysseus, "Intro").DoUnlockLogic("Duo Starter", false);
                                            HullManager.DH(HullManager.F3_Ericthonius, "Intro").DoUnlockLogic("Fighter Starter", false);

                                            // Plex is paid in proportion to what is left of the
                                            // intro. Example: 25% complete gives 150000.
                                            Pilot.AdjustPlex((int)((1 - MapManager.MissionNodes[MapManager.IntroName].CompletionRatio()) * 200000));

                                            MapManager.MissionNodes[MapManager.IntroName].CompleteAllMissions();


                                            StorageManager.SaveProfileData();
                                        }
                                        ;

                                        lastConfirm.Buttons["Play Tutorial"].OnSelectLogic = delegate
                                            {
                                                common();
                                                RemoveAndTransitionTo(MissionManager.Tutorial.CreateNextScreen(true, true));
                                            };

                                        lastConfirm.Buttons["Skip Tutorial"].OnSelectLogic = delegate
                                            {
                                                common();
                                                RemoveAndTransitionTo(new TitleMainScreen());
                                            };
                                    };

                                synopsisPop.Buttons["Cancel"].OnSelectLogic = delegate
                                    {
                                        synopsisPop.ChainBack = true;
                                        synopsisPop.Back(true);
                                    };
                            };

                        // No closes only the warning pop-up.
                        warningPop.Buttons["No"].OnSelectLogic = delegate
                            {
                                warningPop.Back(true);
                            };
                    };

                // This purchase handler is also assigned last and replaces the warning flow set
                // just above.
                firstBranch.Buttons["Skip Intro Galaxy"].OnSelectLogic = GameScreenManager.CreatePurchasePop(this, firstBranch.Buttons["Skip Intro Galaxy"]);

            }
        }

        /// <summary>
        /// Each gate below (tutorial, region, gamertag) shows its own prompt and returns. The
        /// player selects Multiplayer again once it is satisfied.
        /// </summary>
        private void MultiplayerOnSelect()
        {
            if (!MissionManager.Tutorial.Completed)
            {
                UIPopUpScreen pop = GameScreenManager.CreatePopUp(this,
            new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, "We strongly recommend completing the tutorial before launching into a multiplayer match.", null),
                   0.25f, true, Multiplayer, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f), "Launch Tutorial", "Skip Tutorial", "Close");

                pop.Buttons["Launch Tutorial"].OnSelectLogic = delegate
                {
                    RemoveAndTransitionTo(MissionManager.Tutorial.CreateNextScreen(true, true));
                }
                ;

                pop.Buttons["Skip Tutorial"].OnSelectLogic = delegate
                {
                    // Skipping only marks the tutorial completed and saves it. The player still
                    // has to reopen the menu.
                    MissionManager.Tutorial.Completed = true;
                    MissionManager.SaveUnlockData();
                    pop.Back(true);
                }
                ;
                return;
            }
            else if (!NetManager.Regions.ContainsKey(OptionsManager.Strings["Game"]["Region"]))
            {
                // If the stored region is not a known region, this asks for one instead of opening
                // the menu.
                CreateRegionSelect(Multiplayer);
                return;
            }
            else if (SmartPeer.GamerTagNeedsToBeSet)
            {
                // The gamertag is limited to 16 characters, and the prompt starts from the current
                // player name.
                InputManager.ShowKeyboard(this, Multiplayer, "Enter Desired Gamertag", delegate (string s)
                    {
                        Pilot.Strings["Player Name"] = s;
                        Pilot.Save();
                    }
                     , Pilot.Strings["Player Name"], 16);
                return;
            }

            // Every pop-up in this menu uses a quarter-second transition in and out.
            float inTime = 0.25f, outTime = 0.25f;

            float borderAdjust = UIThemes.Standard.BorderWidth;
            // Branches open at the main grid's right edge, level with the Multiplayer row plus one
            // border width.
            Vector2 pos = new Vector2(MainGrid.DisplayRectangle.Right, Multiplayer.DisplayRectangle.Top + borderAdjust);

            List<string> secondButtons = new List<string>() { "Quick Launch", "Join", "Create", "Options" };
            // Reconnect appears only when an earlier server name is remembered.
            if (NetManager.LastServerName != null)
            {
                secondButtons.Add("Reconnect");
            }
            // Example: with Reconnect listed there are five buttons, so the height is 5 ×
            // AdjRowHeight and the width is half a column.
            Vector2 scale = new Vector2(AdjColumnWidth * 0.5f, AdjRowHeight * secondButtons.Count);

            UIPopUpScreen firstBranch = GameScreenManager.CreatePopUp(this, null, 1, false, Multiplayer, pos, new Vector2(0, scale.Y), pos, scale, secondButtons.ToArray());
            firstBranch.TransitionInDuration = inTime;
            firstBranch.TransitionOutDuration = outTime;

            // The options list is built now and used only when Options is selected: optional Set
            // Gamertag and Select Region entries, then Help.
            List<string> secondButtons2 = new List<string>();

            if (SmartPeer.RequiresGamerTag)
            {
                secondButtons2.Add("Set Gamertag");
            }
            if (SmartMaster.MultipleRegions)
            {
                secondButtons2.Add("Select Region");
            }
            secondButtons2.Add("Help");

            firstBranch.Buttons["Quick Launch"].OnSelectLogic = delegate
            {
                // Quick Launch uses random-join data with "Type" 0 and the co-op lobby name, the
                // same properties as the Any Co-op row.
                SSData.I.SetJoinRandomData(new SRoomProperties(new Dictionary<string, int>() { { "Type", 0 } }, false, true, false, false), SessionType.LAN);
                MissionManager.Lobby.Name = "Quick Launch (Co-op)";
                RemoveAndTransitionTo(MissionManager.Lobby.CreateNextScreen(true, false));
            }
            ;

            firstBranch.Buttons["Join"].OnSelectLogic = delegate
            {
                // Friends is added only when Steam is enabled, and its handler below is guarded
                // with ContainsKey.
                List<string> joinTypeBranchButtons = new List<string>() { "By Type", "Game List", "By Name" };

                if (ClientManager.SteamEnabled)
                {
                    joinTypeBranchButtons.Add("Friends");
                }

                // The join-type branch opens at the first branch's right edge, level with Join and
                // 2.5 border widths lower.
                Vector2 pos2 = new Vector2(firstBranch.MainControl.DisplayRectangle.Right, firstBranch.Buttons["Join"].DisplayRectangle.Top + borderAdjust * 2.5f);
                Vector2 scale2 = new Vector2(AdjColumnWidth * 0.5f, AdjRowHeight * joinTypeBranchButtons.Count);

                UIPopUpScreen joinTypeBranch = GameScreenManager.CreatePopUp(this, null, 1, false, firstBranch.Buttons["Join"], pos2, new Vector2(0, scale2.Y), pos2, scale2, joinTypeBranchButtons.ToArray());
                joinTypeBranch.TransitionInDuration = inTime;
                joinTypeBranch.TransitionOutDuration = outTime;

                joinTypeBranch.Buttons["By Type"].OnSelectLogic = delegate
                {
                    Vector2 pos3 = new Vector2(joinTypeBranch.MainControl.DisplayRectangle.Right, joinTypeBranch.Buttons["By Type"].DisplayRectangle.Top + borderAdjust * 2.5f);
                    Vector2 scale3 = new Vector2(AdjColumnWidth * 0.5f, AdjRowHeight * 3);

                    // By Type opens a third level with Co-op, Versus and Random.
                    UIPopUpScreen lastBranch = GameScreenManager.CreatePopUp(this, null, 1, false, joinTypeBranch.Buttons["By Type"], pos3, new Vector2(0, scale3.Y), pos3, scale3, "Co-op", "Versus", "Random");
                    lastBranch.TransitionInDuration = inTime;
                    lastBranch.TransitionOutDuration = outTime;

                    // Co-op and Versus share CommonJoinTypeLogic and differ only in the play-type
                    // filter, the Type property (0 or 1) and the labels.
                    lastBranch.Buttons["Co-op"].OnSelectLogic = CommonJoinTypeLogic(lastBranch.Buttons["Co-op"],
                        delegate (Mission m)
                        {
                            return m.IsNetworked && m.NetData.IsVisible && m.NetData.PlayType == MultiplayerType.Coop;
                        }
                         , borderAdjust, inTime, outTime, "Any Co-op", new SRoomProperties(new Dictionary<string, int>() { { "Type", 0 } }, false, true, false, false), "Quick Launch (Co-op)");

                    lastBranch.Buttons["Versus"].OnSelectLogic = CommonJoinTypeLogic(lastBranch.Buttons["Versus"],
                       delegate (Mission m)
                       {
                           return m.IsNetworked && m.NetData.IsVisible && m.NetData.PlayType == MultiplayerType.Versus;
                       }
                        , borderAdjust, inTime, outTime, "Any Versus", new SRoomProperties(new Dictionary<string, int>() { { "Type", 1 } }, false, true, false, false), "Quick Launch (Versus)");

                    //random 
                    lastBranch.Buttons["Random"].OnSelectLogic = delegate ()
                    {
                        // Random uses an empty property set, so no type is required.
                        SSData.I.SetJoinRandomData(new SRoomProperties(new Dictionary<string, int>(), false, true, false, false), SessionType.LAN);
                        MissionManager.Lobby.Name = "Quick Launch (Random)";
                        RemoveAndTransitionTo(MissionManager.Lobby.CreateNextScreen(true, false));
                    }
                    ;
                }
                ;

                joinTypeBranch.Buttons["By Name"].OnSelectLogic = delegate
                {
                    InputManager.ShowKeyboard(this, joinTypeBranch.Buttons["By Name"], "Enter Server Name (Not Case Sensitive)", delegate (string s)
                    {
                        // An empty name cancels the join.
                        if (s == "")
                        {
                            return;
                        }
                        // Lowercased to match how create stores names, so join by name ignores
                        // case.
                        SSData.I.SetJoinData(s.ToLowerInvariant(), NetManager.CurrentRegion, SessionType.LAN);

                        // The raw text is stored as the next default and shown in the lobby name.
                        Pilot.Strings["Server Join Name"] = s;
                        Pilot.Save();
                        MissionManager.Lobby.Name = "Joining Server: [" + s + "]";
                        RemoveAndTransitionTo(MissionManager.Lobby.CreateNextScreen(true, false));
                    }
                     , Pilot.Strings["Server Join Name"]);
                }
                ;

                // Game List's handler is the closure that CreateServerListScreen builds with this
                // button as creator.
                joinTypeBranch.Buttons["Game List"].OnSelectLogic = CreateServerListScreen(joinTypeBranch.Buttons["Game List"]);

                if (joinTypeBranch.Buttons.ContainsKey("Friends"))
                {
                    joinTypeBranch.Buttons["Friends"].OnSelectLogic = delegate
                    {
                        GameScreenManager.CreateFriendsInGameList(this, joinTypeBranch.Buttons["Friends"]);
                    }
                    ;
                }
            }
            ;

            // The purchase handler is assigned after the Join flow above and is the one this
            // button keeps.
            firstBranch.Buttons["Join"].OnSelectLogic = GameScreenManager.CreatePurchasePop(this, firstBranch.Buttons["Join"]);

            firstBranch.Buttons["Create"].OnSelectLogic = delegate
            {
                // Marks the replay type as Custom before a game type is chosen.
                Pilot.Strings["Player Replay Type"] = "Custom";

                Vector2 pos2 = new Vector2(firstBranch.MainControl.DisplayRectangle.Right, firstBranch.Buttons["Create"].DisplayRectangle.Top + borderAdjust);
                Vector2 scale2 = new Vector2(AdjColumnWidth * 0.5f, AdjRowHeight * 2);
                UIPopUpScreen lastBranch = GameScreenManager.CreatePopUp(this, null, 1, false, firstBranch.Buttons["Create"], pos2, new Vector2(0, scale2.Y), pos2, scale2, "Co-op", "Versus");
                lastBranch.SetTransitionTimes(inTime);

                lastBranch.Buttons["Co-op"].OnSelectLogic = CommonCreateTypeLogic(lastBranch.Buttons["Co-op"],
                    delegate (Mission m)
                    {
                        return m.IsNetworked && m.NetData.IsVisible && m.NetData.PlayType == MultiplayerType.Coop;
                    }
                     , borderAdjust, inTime, outTime);

                // Versus passes half the border offset that Co-op uses.
                lastBranch.Buttons["Versus"].OnSelectLogic = CommonCreateTypeLogic(lastBranch.Buttons["Versus"],
                    delegate (Mission m)
                    {
                        return m.IsNetworked && m.NetData.IsVisible && m.NetData.PlayType == MultiplayerType.Versus;
                    }
                     , borderAdjust * 0.5f, inTime, outTime);
            }
            ;

            // Here too the purchase handler replaces the Create flow set just above.
            firstBranch.Buttons["Create"].OnSelectLogic = GameScreenManager.CreatePurchasePop(this, firstBranch.Buttons["Create"]);

            firstBranch.Buttons["Options"].OnSelectLogic = delegate
            {
                // Sized from secondButtons2, one row per listed option, with the first branch's
                // width.
                UIPopUpScreen secondBranch = GameScreenManager.CreatePopUp(this, null, 1, false, firstBranch.Buttons["Options"], firstBranch.Buttons["Options"].DisplayRectangle.TopRight + new Vector2(0, UIThemes.Standard.BorderWidth * 1.5f), new Vector2(0, secondButtons2.Count * AdjRowHeight), firstBranch.Buttons["Options"].DisplayRectangle.TopRight + new Vector2(0, UIThemes.Standard.BorderWidth * 1.5f), new Vector2(scale.X, secondButtons2.Count * AdjRowHeight), secondButtons2.ToArray());

                // Handlers are set under the same conditions that added their buttons, so each key
                // exists.
                if (SmartPeer.RequiresGamerTag)
                {
                    secondBranch.Buttons["Set Gamertag"].OnSelectLogic = delegate
                    {
                        InputManager.ShowKeyboard(this, secondBranch.Buttons["Set Gamertag"], "Enter Desired Gamertag", delegate (string s)
                        {
                            Pilot.Strings["Player Name"] = s;
                            Pilot.Save();
                        }
                         , Pilot.Strings["Player Name"], 16);
                    }
                    ;
                }

                if (SmartMaster.MultipleRegions)
                {
                    secondBranch.Buttons["Select Region"].OnSelectLogic = delegate
                    {
                        CreateRegionSelect(secondBranch.Buttons["Select Region"]);
                    }
                    ;
                }

                secondBranch.Buttons["Help"].OnSelectLogic = delegate
                {
                    string out1 = "[Communication]|";
                    // Chat and vote keys are read through InputManager.GetMap when Help is
                    // selected.
                    out1 += "- Press [" + InputManager.GetMap("Chat: Faction") + "] to chat with your team.|";
                    out1 += "- Press [" + InputManager.GetMap("Chat: All") + "] to chat with everyone.|";
                    out1 += "- Press [" + InputManager.GetMap("Chat: Private") + "] to send a private message.|";
                    out1 += "- If you're playing with a gamepad, you can use the onscreen keyboard, or you can simply type your message directly using your keyboard.||";

                    out1 += "[Voting]|";
                    out1 += "- You can call votes by selecting the \"Call Vote\" option in the pause menu.|";
                    out1 += "- Once the vote is called, press [" + InputManager.GetMap("Vote Yes") + "] to vote yes, or press [" + InputManager.GetMap("Vote No") + "] to vote no.||";

                    out1 += "[Smart Pause]|";
                    out1 += "- If all players in a multiplayer match are in the pause menu, the game will pause.||";

                    out1 += "-=[Joining Games]=-|";
                    out1 += "[Quick Join]: Joins the first available game of the type selected.|";
                    out1 += "- You will only join games that are set to either your current preference of difficulty or one level above and below.|";
                    out1 += "- If no game that matches criteria is found, you will create a game automatically.||";


                    out1 += "[Game List]: Browse a list of available games.||";
                    out1 += "[Join by Name]: Allows you to enter the name of the server you wish to join.|";
                    out1 += "- Checks your selected region before searching other regions.|";
                    out1 += "- If no game by that name is found, you will be returned to main menu.||";

                    out1 += "-=[Create Games]=-|";
                    out1 += "[Public] games appear on the [Game List] and can be joined by players who choose to [Quick Join].|";
                    out1 += "- In order to join a [Private] game players must select to [Join by Name] from the join menu and enter the game's exact name. (Not case-sensitive)|";
                    out1 += "- If the name of your game already exists, an alphanumeric sequence will automatically be appended to the end of your game's name.|";
                    out1 += "- The name of the game can be checked at any point in the pause menu.||";

                    out1 += "-=[Spectating]=-|";
                    out1 += "- Spectator Mode is active whenever your ship is not currently spawned.|";
                    out1 += "- When using mouse/keyboard control scheme you can left click to spectate players, or simply move the mouse to move the camera around. Use the mouse wheel to zoom the camera in and out.|";
                    out1 += "- When using gamepad control scheme you can flick the right stick in the direction of the player you wish to spectate, or simply use the left stick to move the camera around. Use the triggers to zoom the camera in and out.";

                    // The help text opens at two thirds of the safe-area width and 0.9 of its
                    // height.
                    GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, out1, this), 0.075f, false, secondBranch.Buttons["Help"], UIManager.SafeArea.ScaleFromCenter(0.6666f, 0.9f));
                }
                ;
            }
            ;

            // Reconnect reuses every stored detail of the last server: name, mission ID, privacy
            // and region.
            if (secondButtons.Contains("Reconnect"))
            {
                firstBranch.Buttons["Reconnect"].OnSelectLogic = delegate
                {
                    SSData.I.SetRejoinData(NetManager.LastServerName, NetManager.LastServerMissionID, NetManager.LastServerPrivacy, NetManager.LastServerRegion, SessionType.LAN);
                    MissionManager.Lobby.Name = "Reconnecting...";
                    // Unlike the join paths, this lobby screen is created with both arguments
                    // true.
                    RemoveAndTransitionTo(MissionManager.Lobby.CreateNextScreen(true,true));
                }
                ;
            }
        }

        private void ShopOnSelect()
        {
            // Removal comes first, then the shop screen. With UnloadOnExit false this screen is
            // not unloaded on the way out.
            GameScreenManager.RemoveScreen(this);
            GameScreenManager.AddScreen (ShopScreen);
        }

        private void HangarOnSelect()
        {
            // The hangar screen was created once in Load, so it keeps its state between visits.
            GameScreenManager.RemoveScreen(this);
            GameScreenManager.AddScreen(HangerScreen);
        }

        private void OptionsOnSelect()
        {
            GameScreenManager.CreateOptionsScreen(this, Options);
        }

        private void HelpOnSelect()
        {
            // Nine entries in a list that shows three at a time: pages opened through
            // LaunchBrowser, the tutorial prompt, controls, tips and credits.
            List<UIControl> controls = new List<UIControl>();

            UIGrid selector = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            selector.AddUIControl(0, 0, new UILabel("Troubleshooting", null));
            selector.OnSelectLogic = GameScreenManager.LaunchBrowser("http://steamcommunity.com/sharedfiles/filedetails/?id=202229626", this, selector);
            controls.Add(selector);

            UIGrid selector3 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            selector3.AddUIControl(0, 0, new UILabel("Frequently Asked Questions", null));
            selector3.OnSelectLogic = GameScreenManager.LaunchBrowser("http://steamcommunity.com/sharedfiles/filedetails/?id=202302220", this, selector3);
            controls.Add(selector3);

            UIGrid selector4 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            selector4.AddUIControl(0, 0, new UILabel("Tutorial", null));
            selector4.OnSelectLogic = GetTutorialSelect(this, selector4);
            controls.Add(selector4);

            UIGrid selector5 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            selector5.AddUIControl(0, 0, new UILabel("Forums", null));
            selector5.OnSelectLogic = GameScreenManager.LaunchBrowser("http://steamcommunity.com/app/258010/discussions/", this, selector5);
            controls.Add(selector5);

            UIGrid selector2 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            selector2.AddUIControl(0, 0, new UILabel("Wiki", null));
            selector2.OnSelectLogic = GameScreenManager.LaunchBrowser("http://ringrunner.wikia.com/wiki/Main_Page", this, selector2);
            controls.Add(selector2);

            UIGrid selector0 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            selector0.AddUIControl(0, 0, new UILabel("Controls", null));
            selector0.OnSelectLogic = GetHelpControlSelect(this, selector0);
            controls.Add(selector0);

            UIGrid selector1 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            selector1.AddUIControl(0, 0, new UILabel("Tips", null));
            selector1.OnSelectLogic = GetTipsSelect(this, selector1);
            controls.Add(selector1);

            UIGrid selector6 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            selector6.AddUIControl(0, 0, new UILabel("Patch Notes", null));
            selector6.OnSelectLogic = GameScreenManager.LaunchBrowser("http://steamcommunity.com//sharedfiles/filedetails/?id=211364704", this, selector6);
            controls.Add(selector6);

            UIGrid selector7 = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            selector7.AddUIControl(0, 0, new UILabel("Credits", null));
            selector7.OnSelectLogic = GetCreditSelect(this, selector7);
            controls.Add(selector7);

            // Opens at the main grid's right edge, level with the Help row.
            Vector2 initPos = new Vector2(MainGrid.DisplayRectangle.Right, Help.DisplayRectangle.Top + UIThemes.Standard.BorderWidth);
            GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 3, 0.03f, controls), 0, false, Help, initPos, new Vector2(0, AdjRowHeight * 3), initPos, new Vector2(AdjColumnWidth, AdjRowHeight * 3));
        }

        /// <summary>
        /// Confirming saves all data, then makes a backup and clears the local workshop cache
        /// before the game exits.
        /// </summary>
        private void ExitOnSelect()
        {
            // Two rows, Confirm and Cancel, beside the Exit entry. Only Confirm gets a handler
            // here.
            Vector2 initPos = new Vector2(MainGrid.DisplayRectangle.Right, Exit.DisplayRectangle.Top + UIThemes.Standard.BorderWidth);

            UIPopUpScreen branch = GameScreenManager.CreatePopUp(this, null, 1, false, Exit, initPos, new Vector2(0, AdjRowHeight * 2), initPos, new Vector2(AdjColumnWidth, AdjRowHeight * 2), "Confirm", "Cancel");

            branch.Buttons["Confirm"].OnSelectLogic = delegate
            {
                StorageManager.SaveAllData(); 
                StorageManager.CreateBackUp();
                StorageManager.ClearLocalWorkshopCache();
                ClientManager.Game.Exit();
            }
            ;
        }

        private void ProfileOnSelect()
        {
            // This is placed relative to Exit, four rows down, rather than relative to the Profile
            // entry.
            Vector2 initPos = new Vector2(MainGrid.DisplayRectangle.Right, Exit.DisplayRectangle.Top + AdjRowHeight * 4);

            // Four buttons give four rows at full column width.
            UIPopUpScreen branch = GameScreenManager.CreatePopUp(this, null, 1, false, Profile, initPos, new Vector2(0, AdjRowHeight * 4), initPos, new Vector2(AdjColumnWidth, AdjRowHeight * 4), "Switch", "Create New", "Create Copy", "Delete");

            // Both lists are read once when the menu opens. Switch and Delete offer only the
            // inactive profiles, while Copy also offers the active one.
            List<SaveProfile> profiles = StorageManager.GetAllProfiles();
            List<SaveProfile> nonActiveProfiles = StorageManager.GetNonActiveProfiles();

            branch.Buttons["Switch"].OnSelectLogic = delegate
            {
                // Each profile sub-list shows three rows at a time and opens at the profile menu's
                // right edge.
                int listHeightActive = 3;

                Vector2 initPosActive = new Vector2(branch.MainControl.DisplayRectangle.Right, branch.Buttons["Switch"].DisplayRectangle.Top);

                List<UIControl> controls = new List<UIControl>();

                for (int i = 0; i < nonActiveProfiles.Count; ++i)
                {
                    int j = i;

                    UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                    // Cloud profiles draw both border and text in gold, and the others use the UI
                    // border and highlight colours.
                    Color switchBorderTint = nonActiveProfiles[i].IsCloud ? DrawUtil.Gold : UIManager.BorderColor;
                    Color switchTextTint = nonActiveProfiles[i].IsCloud ? DrawUtil.Gold : UIManager.HightlightColor;

                    border.SetUIControls(new UILabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, switchBorderTint, switchTextTint, nonActiveProfiles[i].DisplayName, false, null));
                    controls.Add(border);
                    border.OnSelectLogic = delegate
                    {
                        // The confirm pop-up opens on branch, the profile menu, and names the
                        // target profile.
                        UIPopUpScreen temp = GameScreenManager.CreatePopUp(branch, new UILabel("Switch to [" + nonActiveProfiles[j].DisplayName + "]?",null),
                        0.4f, true, border, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.2f), "Confirm", "Cancel");

                        temp.Buttons["Confirm"].OnSelectLogic = delegate
                        {
                            // The switch is deferred to this screen's exit logic, so the profile
                            // changes only after the screen has left. A fresh title screen then
                            // loads with the new profile.
                            OnExitLogic += delegate
                            {
                                StorageManager.SwitchToProfile(nonActiveProfiles[j]);
                            }
                            ;
                            RemoveAndTransitionTo(new TitleMainScreen());
                        }
                        ;
                    }
                    ;
                }
                GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, listHeightActive, 0.03f, controls), 0, false, branch.Buttons["Switch"], initPosActive, new Vector2(0, AdjRowHeight * listHeightActive), initPosActive, new Vector2(AdjColumnWidth, AdjRowHeight * listHeightActive));
            }
            ;

            // With no other profiles, Switch and Delete are disabled and the focus starts on
            // Create New.
            if (nonActiveProfiles.Count == 0)
            {
                branch.Buttons["Switch"].Disable();
                branch.AutoCursorFocus = branch.Buttons["Create New"];
            }

            branch.Buttons["Create New"].OnSelectLogic = delegate
            {
                // Create New passes null as the source profile. Create Copy passes the chosen one.
                StorageManager.StartProfileCreation(this, branch.Buttons["Create New"], null);
            }
            ;

            branch.Buttons["Create Copy"].OnSelectLogic = delegate
            {
                int listHeightActive = 3;

                Vector2 initPosActive = new Vector2(branch.MainControl.DisplayRectangle.Right, branch.Buttons["Create Copy"].DisplayRectangle.Top);

                List<UIControl> controls = new List<UIControl>();
                // Copy lists every profile, the active one included.
                for (int i = 0; i < profiles.Count; ++i)
                {
                    int j = i;

                    UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);

                    Color switchBorderTint = profiles[i].IsCloud ? DrawUtil.Gold : UIManager.BorderColor;
                    Color switchTextTint = profiles[i].IsCloud ? DrawUtil.Gold : UIManager.HightlightColor;

                    border.SetUIControls(new UILabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, switchBorderTint, switchTextTint, profiles[i].DisplayName, false, null));
                    controls.Add(border);
                    border.OnSelectLogic = delegate
                    {
                        StorageManager.StartProfileCreation(this, border, profiles[j]);
                    }
                    ;
                }
                GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, listHeightActive, 0.03f, controls), 0, false, branch.Buttons["Create Copy"], initPosActive, new Vector2(0, AdjRowHeight * listHeightActive), initPosActive, new Vector2(AdjColumnWidth, AdjRowHeight * listHeightActive));
            }
            ;

            branch.Buttons["Delete"].OnSelectLogic = delegate
            {
                int listHeightActive = 3;

                Vector2 initPosActive = new Vector2(branch.MainControl.DisplayRectangle.Right, branch.Buttons["Delete"].DisplayRectangle.Top);

                List<UIControl> controls = new List<UIControl>();

                for (int i = 0; i < nonActiveProfiles.Count; ++i)
                {
                    int j = i;

                    UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                    Color switchBorderTint = nonActiveProfiles[i].IsCloud ? DrawUtil.Gold : UIManager.BorderColor;
                    Color switchTextTint = nonActiveProfiles[i].IsCloud ? DrawUtil.Gold : UIManager.HightlightColor;
                    border.SetUIControls(new UILabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, switchBorderTint, switchTextTint, nonActiveProfiles[i].DisplayName, false, null));
                    controls.Add(border);
                    border.OnSelectLogic = delegate
                    {
                        // Deletion needs the exact profile name typed back in. The keyboard is
                        // limited to that name's length, and any other text does nothing.
                        int nameLength = nonActiveProfiles[j].Name.Length;
                        InputManager.ShowKeyboard(this, border, "Type [" + nonActiveProfiles[j].Name + "] to confirm deletion.",
                        delegate (string s)
                        {
                            // Only an exact match deletes. C# string equality here is ordinal, so
                            // case must match.
                            if (s == nonActiveProfiles[j].Name)
                            {
                                StorageManager.DeleteProfile(nonActiveProfiles[j]);
                                // After a deletion, ChainBack closes the stacked profile pop-ups,
                                // so the lists built from the old profile set are not reused.
                                GameScreenManager.ActivePopUp.ChainBack = true;
                            }
                        }
                         , "", nameLength);
                    }
                    ;
                }

                GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, listHeightActive, 0.03f, controls), 0, false, branch.Buttons["Delete"], initPosActive, new Vector2(0, AdjRowHeight * listHeightActive), initPosActive, new Vector2(AdjColumnWidth, AdjRowHeight * listHeightActive));
            }
            ;

            if (nonActiveProfiles.Count == 0)
            {
                // With no inactive profile there is nothing to delete, so Delete is disabled as
                // well.
                branch.Buttons["Delete"].Disable();
            }
        }
    }
}
