/*
 * Holds every game option in static dictionaries keyed first by category name and then by option
 * name. Numbers sit beside their allowed ranges, and strings sit beside their allowed choices.
 * Initialize fills these with defaults, copies them into the default dictionaries, gives every
 * option a change-handler slot and builds the difficulty tables; almost every other member indexes
 * into these dictionaries, so it must run first. Load reads the saved file over the defaults,
 * clamping numbers and skipping strings marked not to load. UpdateValues then pushes each value
 * through its change handler and raises OptionsChanged. Save writes the same layout back, while
 * ChangeString and the key-binding methods edit single values and refresh what depends on them.
 */
namespace CydeTia.Gameplay.Managers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Gameplay.EventSystem;
    using Gameplay.Entities.Ships.AIShips;
    using Gameplay.Factions;
    using Gameplay.Input;
    using Gameplay.Input.Keyboards;
    using Gameplay.Missions;
    using GameStateManagement;
    using GameStateManagement.Screens.UIScreens;
    using GUI;
    using GUI.Controls;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Storage;
    using Audio;
    using Util;
    using CydeTia.Gameplay.Entities.Ships.AIShips;

    //Manages all options and their values.
    public static class OptionsManager
    {
        #region Category information

        /// <summary>
        /// Cap applied by GetXResolution and GetYResolution to each parsed side; a stored
        /// "5120x2880" yields a width of 4096 and a height of 2880, since only sides above 4096 are
        /// cut.
        /// </summary>
        public const int MaxResolution = 4096;

        //Video
        public const string CameraRestDistance = "Camera Rest Distance";
        /// <summary>
        /// Like the other option-name constants, this string is both the dictionary key and the
        /// name Save writes to disk, so changing its text means LoadInner no longer matches entries
        /// saved under the old text and the option keeps its default.
        /// </summary>
        public const string CameraMaxDistance = "Camera Max Distance";
        public const string FSResolution = "Fullscreen Resolution";
        public const string WinResolution = "Windowed Resolution";
        public const string AntiAlias = "Anti Alias Amount";
        public const string VSynch = "VSynch";
        public const string EnemyHealthBars = "Enemy Health Bars";
        public const string AllyHealthBars = "Ally Health Bars";
        public const string NameTag = "Add Name Tag";
        public const string TargetReticle = "Target Reticle";
        public const string StrokedHighlights = "Stroked Entity Highlights";
        /// <summary>
        /// Choice strings shared by the on/off style options; "On" is CT_Normal, which is why
        /// checks such as AutoRefreshGameListOn and ShouldGenerateBackgrounds compare against
        /// CT_Normal.
        /// </summary>
        public const string CT_Off = "Off";
        public const string CT_Normal = "On";
        public const string CT_Large = "On (Large Text)";
        /// <summary>
        /// One array object shared as the choice list of all seven damage, heal and plex text
        /// options in the Game category.
        /// </summary>
        private static readonly string[] CT_Valid = new string[] { CT_Off, CT_Normal, CT_Large };
        public const string DamageDealtText = "Damage Dealt Text";
        public const string DamageReceivedText = "Damage Received Text";
        public const string HealText = "Heal Text";
        public const string PlexText = "Plex Text";
        public const string PetDamageDealtText = "Pet Damage Dealt Text";
        public const string PetDamageReceivedText = "Pet Damage Recieved Text";
        public const string PetHealText = "Pet Heal Text";
        /// <summary>
        /// FullscreenEnabled and DoWindowBorderLogic compare the stored Display Mode against the
        /// three exact strings below, so their text must stay in step with ValidStrings.
        /// </summary>
        public const string DisplayMode = "Display Mode";
        public const string Display_FullScreen = "Fullscreen";
        public const string Display_Windowed = "Windowed";
        public const string Display_Borderless = "Windowed Borderless";
        public const string Bindings = "Key Binds";
        public const string CollisionOverlay = "Collision Overlay";
        public const string EnemyHighlights = "Enemy Highlights";
        public const string FriendlyHighlights = "Friendly Highlights";
        public const string CollidableHighlights = "Collidable Highlights";
        public const string AimLineAlpha = "Aim Line Alpha";
        public const string OverloadTint = "Overload Tint";
        public const string OverheatTint = "Overheat Tint";
        public const string UIWireframes = "UI Wireframes";
        public const string CursorTooltips = "Tooltips";
        public const string TitleScreenQuality = "Title Screen Quality";


        //System
        public const string Access = "Access";
        public const string PW_Demo = "TSSCRTTVRBD";
        public const string PW_Beta = "TSDNGRSTGLN";
        public const string PW_AllAccess = "NTHGTHDGDCRTDTRK";
        public const string PW_UnlockAll = "MGHTNDMGCVIIFRBLDNDHNR";
        public const string BigBuffers = "Big Buffers";
        public const string AutoRefreshGameList = "Auto Refresh Game List";
        public const string AutoRefreshFriends = "Auto Refresh Friends";
        public const string UINoise = "UI Noise";
        public const string GenerateBackgrounds = "Generate Backgrounds";

        //Audio
        public const string AUDIO = "Audio";
        public const string MuteOnFocusLost = "Mute On Losing Focus";

        //Gameplay
        public const string EnableGodRays = "Enable God Rays";
        public const string AutoTarget = "Auto Targeting";
        public const string AutoInputSwitch = "Auto Input Switch";
        public const string GamepadAccel = "Gamepad Acceleration";
        public const string Vibration = "Vibration";
        public const string LaunchWarnings = "Launch Warnings";
        /// <summary>
        /// Position matters: every difficulty table is filled by index into this array, and
        /// GetDifficultyIndex maps a name back to its index. The order matches the Difficulty
        /// tooltip, from Rookie [Beginner] to The Union [Paragon].
        /// </summary>
        public static readonly string[] DifficultySettings = new string[] { "Rookie", "Runner", "Sage", "Arch Sage", "Flooded Gate", "The Pool", "The Union" };
        /// <summary>
        /// Starts as "Runner" and is overwritten by the Difficulty option's change handler, so the
        /// difficulty tables are read with whatever the player chose once UpdateValues or
        /// ChangeString has run.
        /// </summary>
        public static string CurrentDifficulty = DifficultySettings[1];
        /// <summary>
        /// Baseline, also "Runner", that GetDifficultyPilotingMultiplier uses instead of
        /// CurrentDifficulty when a mission ignores difficulty or is networked.
        /// </summary>
        public static string NormalDifficulty = DifficultySettings[1];

        #endregion

        #region Containers

        /// <summary>
        /// Category to option to value. Initialize creates the categories "Video", "Audio", "Game",
        /// Bindings and "System"; LoadInner only overwrites keys that already exist here, so a new
        /// option must be added in Initialize to be loaded at all.
        /// </summary>
        public static Dictionary<string, Dictionary<string, float>> Numbers;
        /// <summary>
        /// Same shape as Numbers, and every numeric option Initialize adds also gets an entry here,
        /// which LoadInner relies on when clamping. X is read as the minimum and Y as the maximum;
        /// Z is not read in this class.
        /// </summary>
        public static Dictionary<string, Dictionary<string, Vector3>> Ranges;
        /// <summary>
        /// String-valued options, including every key binding, which is stored as the name of an
        /// SKeys member.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> Strings;
        /// <summary>
        /// Allowed choices per string option. Some lists are replaced later: the two resolution
        /// lists by InitResolutionOptions, and Primary Control and Kill Sounds by their
        /// DynamicValidStrings delegates. The Bindings category exists but holds no lists.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string[]>> ValidStrings;
        /// <summary>
        /// Per-option delegates that rebuild that option's ValidStrings entry when
        /// DoDynamicValidStringLogic is called for it.
        /// </summary>
        public static Dictionary<string, Dictionary<string, VoidDelegate>> DynamicValidStrings;
        /// <summary>
        /// Handlers that apply a value once it is set; InitChangeDictionaries puts a null slot
        /// under every Numbers and Strings key so UpdateValues and ChangeString can index any
        /// option without a missing-key error.
        /// </summary>
        public static Dictionary<string, Dictionary<string, FloatInDelegate>> NumberChanges;
        public static Dictionary<string, Dictionary<string, StringInDelegate>> StringChanges;
        /// <summary>
        /// Help text per option; inside the texts "|" and "||" act as separators. Not every option
        /// has an entry, so a lookup needs a key check first.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> ToolTips;
        /// <summary>
        /// Category to option names whose saved value LoadInner ignores and ResetToDefaults leaves
        /// alone.
        /// </summary>
        public static Dictionary<string, List<string>> StringsNotToLoad;

        #endregion

        #region Default Dictionaries

        /// <summary>
        /// Copies of Numbers and Strings as Initialize left them, read by ResetToDefaults and by
        /// the default resolution getters.
        /// </summary>
        public static Dictionary<string, Dictionary<string, float>> DefaultNumbers;
        public static Dictionary<string, Dictionary<string, string>> DefaultStrings;

        #endregion

        #region Difficulty Setting Dictionaries

        /// <summary>
        /// Each table maps a DifficultySettings name to a multiplier or limit; all eight are filled
        /// in InitDifficultyDamageAndMitDictionaries with one entry per difficulty.
        /// </summary>
        public static Dictionary<string, float> DifficultyPlayerMitigations;
        public static Dictionary<string, float> DifficultyPlayerDamageAmps;
        public static Dictionary<string, float> DifficultyFriendlyMitigations;
        public static Dictionary<string, float> DifficultyFriendlyDamageAmps;
        public static Dictionary<string, float> DifficultyDynamicMitigationMax;
        public static Dictionary<string, float> DifficultyDynamicDamageAmpMax;
        public static Dictionary<string, float> DifficultyPilotingMultiplier;
        public static Dictionary<string, float> DifficultyPlexMultipliers;

        #endregion

        #region Special Delegates

        /// <summary>
        /// Raised once at the end of UpdateValues, after every per-option handler has run, so
        /// listeners see the full set already applied.
        /// </summary>
        public static VoidDelegate OptionsChanged; //Load All other UI touching options here

        #endregion

        #region Settings Label Dictionaries

        /// <summary>
        /// Game command name to the label showing its key. BindKeyToCommand finds which command
        /// already uses a key by searching these labels' Text, not the Strings values.
        /// </summary>
        public static Dictionary<string, UIShadowedLabel> KeyBindLabelDictionary;
        /// <summary>
        /// The same as KeyBindLabelDictionary for commands whose name begins with the word "UI".
        /// </summary>
        public static Dictionary<string, UIShadowedLabel> UIKeyBindLabelDictionary;

        #endregion

        #region Initialization

        //Sets the containers up with all options and their default values.
        public static void Initialize()
        {
            // Each call builds new containers, so values, handlers and choice lists set before a
            // call are dropped and the defaults below take over.
            Numbers = new Dictionary<string, Dictionary<string, float>>();
            Ranges = new Dictionary<string, Dictionary<string, Vector3>>();
            Strings = new Dictionary<string, Dictionary<string, string>>();
            ValidStrings = new Dictionary<string, Dictionary<string, string[]>>();
            DynamicValidStrings = new Dictionary<string, Dictionary<string, VoidDelegate>>();

            #region Video

            Numbers.Add("Video", new Dictionary<string, float>());
            Numbers["Video"].Add("Planet Quality", 0.8f);
            Numbers["Video"].Add("Nebula Quality", 0.75f);
            Numbers["Video"].Add("Large Star Quality", 4f);
            Numbers["Video"].Add("Star Field Density", 1f);
            Numbers["Video"].Add("Particle Count", 0.6f);
            // Kept in the same units as its range: 0.3 × 800 = 240, inside 80 to 400.
            Numbers["Video"].Add("Distortion Magnitude", 0.3f * 800.0f);
            // A quarter of the way from 950 to 1800: 950 + 0.25 × 850 = 1162.5, inside the 950 to
            // 1375 range set below.
            Numbers["Video"].Add(CameraRestDistance, MathHelper.Lerp(950f, 1800f, 0.25f));
            Numbers["Video"].Add(CameraMaxDistance, 1800f);
            Numbers["Video"].Add("HUD Scale", 1f);
            Numbers["Video"].Add(TitleScreenQuality, 0f);

            Ranges.Add("Video", new Dictionary<string, Vector3>());
            // The rest and max distance ranges meet at 1375, so after clamping the rest distance
            // can never exceed the max distance.
            Ranges["Video"].Add(CameraRestDistance, new Vector3(950f, 1375f, 10f));
            Ranges["Video"].Add(CameraMaxDistance, new Vector3(1375f, 1800f, 10f));
            Ranges["Video"].Add("HUD Scale", new Vector3(0f, 1f, 20f));
            Ranges["Video"].Add("Distortion Magnitude", new Vector3(0.1f * 800.0f, 0.5f * 800.0f, 8f));
            Ranges["Video"].Add("Particle Count", new Vector3(0.2f, 1f, 10f));
            Ranges["Video"].Add("Planet Quality", new Vector3(0.25f, 1f, 10f));
            Ranges["Video"].Add("Nebula Quality", new Vector3(0.25f, 1.25f, 10f));
            Ranges["Video"].Add("Large Star Quality", new Vector3(2f, 6f, 4f));
            Ranges["Video"].Add("Star Field Density", new Vector3(0f, 1f, 0f));
            // Default 0 is the bottom of the 0 to 2 range.
            Ranges["Video"].Add(TitleScreenQuality, new Vector3(0f, 2f, 2f));

            var w = 1280;
            var h = 720;
            const float screenRatio = 2f / 3f;

            // Defaults follow the desktop mode at start-up: the fullscreen size uses it as is, and
            // the windowed size takes two thirds of each side rounded by adding 0.5 before
            // truncating, so 1920x1080 gives 1280x720.
            var resolution = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            w = resolution.Width;
            h = resolution.Height;
            Strings.Add("Video", new Dictionary<string, string>());
            Strings["Video"].Add(DisplayMode, Display_Windowed);
            Strings["Video"].Add(FSResolution, w + "x" + h);
            Strings["Video"].Add(WinResolution, (int)(w * screenRatio + 0.5f) + "x" + (int)(h * screenRatio + 0.5f));
            Strings["Video"].Add(AntiAlias, "0");
            Strings["Video"].Add(VSynch, CT_Normal);
            Strings["Video"].Add(EnableGodRays, CT_Normal);
            Strings["Video"].Add(BigBuffers, CT_Off);
            Strings["Video"].Add(UINoise, CT_Off);
            Strings["Video"].Add("Mouse Trail", CT_Normal);
            Strings["Video"].Add(UIWireframes, CT_Normal);
            Strings["Video"].Add(GenerateBackgrounds, CT_Normal);

            ValidStrings.Add("Video", new Dictionary<string, string[]>());
            ValidStrings["Video"].Add(DisplayMode, new[] { Display_FullScreen, Display_Windowed, Display_Borderless });
            // Both resolution lists begin with only the desktop size; InitResolutionOptions later
            // replaces them with the adapter's mode lists.
            ValidStrings["Video"].Add(FSResolution, new[] { Strings["Video"][FSResolution]});

            ValidStrings["Video"].Add(WinResolution, new[] { Strings["Video"][FSResolution]});
            // GetAntiAliasCount parses the stored choice with int.Parse, so every entry here must
            // be a plain integer string.
            ValidStrings["Video"].Add(AntiAlias, new[] { "0", "2", "4", "8", "16" });
            ValidStrings["Video"].Add(VSynch, new[] { CT_Normal, CT_Off });
            ValidStrings["Video"].Add(EnableGodRays, new[] { CT_Normal, CT_Off });
            ValidStrings["Video"].Add(BigBuffers, new[] { CT_Normal, CT_Off });
            ValidStrings["Video"].Add(UINoise, new[] { CT_Normal, CT_Off });
            ValidStrings["Video"].Add("Mouse Trail", new[] { CT_Normal, CT_Off });
            ValidStrings["Video"].Add(UIWireframes, new[] { CT_Normal, CT_Off });
            ValidStrings["Video"].Add(GenerateBackgrounds, new[] { CT_Normal, CT_Off });

            #endregion

            #region Audio

            Numbers.Add("Audio", new Dictionary<string, float>());
            Numbers["Audio"].Add("Master Volume", 1f);
            Numbers["Audio"].Add("Sound Effect Volume", 1f);
            Numbers["Audio"].Add("Music Volume", 0.75f);
            Numbers["Audio"].Add("Dialogue Volume", 1f);
            Numbers["Audio"].Add("UI Volume", 0.75f);
            Numbers["Audio"].Add("Announcer Volume", 0.6666f);
            Numbers["Audio"].Add("Kill Sound Volume", 1f);
            Numbers["Audio"].Add("Music Volume On Kill Sound", .5f);

            Ranges.Add("Audio", new Dictionary<string, Vector3>());
            Ranges["Audio"].Add("Master Volume", new Vector3(0f, 1f, 0f));
            Ranges["Audio"].Add("Sound Effect Volume", new Vector3(0f, 1f, 0f));
            Ranges["Audio"].Add("Music Volume", new Vector3(0f, 1f, 0f));
            Ranges["Audio"].Add("Dialogue Volume", new Vector3(0f, 1f, 0f));
            Ranges["Audio"].Add("UI Volume", new Vector3(0f, 1f, 0f));
            Ranges["Audio"].Add("Announcer Volume", new Vector3(0f, 1f, 0f));
            Ranges["Audio"].Add("Kill Sound Volume", new Vector3(0f, 1f, 0f));
            Ranges["Audio"].Add("Music Volume On Kill Sound", new Vector3(0f, 1f, 0f));

            Strings.Add("Audio", new Dictionary<string, string>());
            Strings["Audio"].Add("Audio Quality", "High");
            Strings["Audio"].Add("Kill Sounds", "None");
            Strings["Audio"].Add(MuteOnFocusLost, CT_Off);

            ValidStrings.Add("Audio", new Dictionary<string, string[]>());
            ValidStrings["Audio"].Add("Audio Quality", new[] { "Low", "Medium", "High", "Very High" });
            // Holds only "None" until the Kill Sounds delegate from InitDynamicValidStrings
            // replaces it with AudioManager's list.
            ValidStrings["Audio"].Add("Kill Sounds", new[] { "None" });
            ValidStrings["Audio"].Add(MuteOnFocusLost, new[] { CT_Off, CT_Normal });

            #endregion

            #region Game

            Numbers.Add("Game", new Dictionary<string, float>());
            // Default 0.004 sits in the 0.002 to 0.022 range below.
            Numbers["Game"].Add("Mouse Sensitivity", 0.004f);
            Numbers["Game"].Add("Max Mouse Distance", 500f);
            Numbers["Game"].Add("UI Mouse Sensitivity", 0.001f);
            Numbers["Game"].Add(GamepadAccel, 1f);
            // Default 1/9 lies inside the 1/18 to 1 range set below.
            Numbers["Game"].Add("Rotation Acceleration", 1f/9f);
            Numbers["Game"].Add(CollisionOverlay, 1f);
            Numbers["Game"].Add(EnemyHighlights, 1f);
            Numbers["Game"].Add(FriendlyHighlights, 1f);
            Numbers["Game"].Add(CollidableHighlights, 1f);
            Numbers["Game"].Add("Player Reticle Alpha", 0f);
            Numbers["Game"].Add(AimLineAlpha, 1f);

            Ranges.Add("Game", new Dictionary<string, Vector3>());
            Ranges["Game"].Add("Mouse Sensitivity", new Vector3(0.002f, 0.022f, 10));
            Ranges["Game"].Add("Max Mouse Distance", new Vector3(125f, 2375f, 18f));
            Ranges["Game"].Add("UI Mouse Sensitivity", new Vector3(0.00025f, 0.00175f, 0));
            Ranges["Game"].Add(GamepadAccel, new Vector3(1f/6f, 1f, 15));
            Ranges["Game"].Add("Rotation Acceleration", new Vector3(1f/18f, 1f, 17));
            Ranges["Game"].Add(CollisionOverlay, new Vector3(0f, 1f, 4));
            Ranges["Game"].Add(EnemyHighlights, new Vector3(0f, 1f, 4));
            Ranges["Game"].Add(FriendlyHighlights, new Vector3(0f, 1f, 4));
            Ranges["Game"].Add(CollidableHighlights, new Vector3(0f, 1f, 4));
            Ranges["Game"].Add("Player Reticle Alpha", new Vector3(0f, 1f, 4));
            Ranges["Game"].Add(AimLineAlpha, new Vector3(0f, 1f, 4));

            Strings.Add("Game", new Dictionary<string, string>());
            // Seeded from CurrentDifficulty; its change handler writes back into
            // CurrentDifficulty, so the two agree once the handler has run.
            Strings["Game"].Add("Difficulty", CurrentDifficulty);
            // The default names the first gamepad, but the choice list starts empty until the
            // Primary Control delegate fills it with connected controllers.
            Strings["Game"].Add("Primary Control", SPlayerIndex.GamePad_One.ToString());
            Strings["Game"].Add("Aim Mode", "Steer/Keyboard");
            Strings["Game"].Add("Second Player Aim Mode", "Steer/Keyboard");
            // Both health bar options default to the NameTag choice, a third value beside Off and
            // On in their choice lists.
            Strings["Game"].Add(EnemyHealthBars, NameTag);
            Strings["Game"].Add(AllyHealthBars, NameTag);
            Strings["Game"].Add(DamageDealtText, CT_Large);
            Strings["Game"].Add(DamageReceivedText, CT_Large);
            Strings["Game"].Add(HealText, CT_Large);
            Strings["Game"].Add(PlexText, CT_Normal);
            Strings["Game"].Add(PetDamageDealtText, CT_Normal);
            Strings["Game"].Add(PetDamageReceivedText, CT_Normal);
            Strings["Game"].Add(PetHealText, CT_Normal);
            Strings["Game"].Add("Region", "Not Selected");
            Strings["Game"].Add(TargetReticle, CT_Normal);
            Strings["Game"].Add(AutoTarget, CT_Normal);
            Strings["Game"].Add(StrokedHighlights, CT_Normal);
            Strings["Game"].Add(OverloadTint, CT_Normal);
            Strings["Game"].Add(OverheatTint, CT_Normal);
            Strings["Game"].Add("Auto UI Transition", CT_Normal);
            Strings["Game"].Add(CursorTooltips, CT_Normal);
            Strings["Game"].Add(AutoInputSwitch, CT_Normal);
            Strings["Game"].Add(Vibration, CT_Normal);
            Strings["Game"].Add(LaunchWarnings, CT_Normal);

            ValidStrings.Add("Game", new Dictionary<string, string[]>());
            ValidStrings["Game"].Add("Difficulty", DifficultySettings);
            // Deliberately empty here; InitDynamicValidStrings installs the delegate that fills
            // it.
            ValidStrings["Game"].Add("Primary Control", new string[] { });
            ValidStrings["Game"].Add("Aim Mode", new[] { "Steer/Keyboard", "Direct/Mouse", "Gesture" });
            // Both aim mode options refer to one array instance: changing its elements alters both
            // lists, while assigning a new array to one key does not touch the other.
            ValidStrings["Game"].Add("Second Player Aim Mode", ValidStrings["Game"]["Aim Mode"]);
            ValidStrings["Game"].Add(EnemyHealthBars, new[] { CT_Off, CT_Normal, NameTag });
            ValidStrings["Game"].Add(AllyHealthBars, new[] { CT_Off, CT_Normal, NameTag });
            ValidStrings["Game"].Add(DamageDealtText, CT_Valid);
            ValidStrings["Game"].Add(DamageReceivedText, CT_Valid);
            ValidStrings["Game"].Add(HealText, CT_Valid);
            ValidStrings["Game"].Add(PlexText, CT_Valid);
            ValidStrings["Game"].Add(PetDamageDealtText, CT_Valid);
            ValidStrings["Game"].Add(PetDamageReceivedText, CT_Valid);
            ValidStrings["Game"].Add(PetHealText, CT_Valid);
            // Region choices are taken from NetManager.Regions keys at the moment Initialize runs.
            ValidStrings["Game"].Add("Region", NetManager.Regions.Keys.ToArray());
            ValidStrings["Game"].Add(TargetReticle, new[] { CT_Off, CT_Normal });
            ValidStrings["Game"].Add(AutoTarget, new[] { CT_Normal, CT_Off });
            ValidStrings["Game"].Add(StrokedHighlights, new[] { CT_Off, CT_Normal });
            ValidStrings["Game"].Add(OverloadTint, new[] { CT_Off, CT_Normal });
            ValidStrings["Game"].Add(OverheatTint, new[] { CT_Off, CT_Normal });
            ValidStrings["Game"].Add("Auto UI Transition", new[] { CT_Off, CT_Normal });
            ValidStrings["Game"].Add(CursorTooltips, new[] { CT_Off, CT_Normal });
            ValidStrings["Game"].Add(AutoInputSwitch, new[] { CT_Off, CT_Normal });
            ValidStrings["Game"].Add(Vibration, new[] { CT_Off, CT_Normal });
            ValidStrings["Game"].Add(LaunchWarnings, new[] { CT_Off, CT_Normal });

            // Bindings keep only strings, but empty Numbers and Ranges entries keep the category
            // present in every container. UI and game commands reuse keys such as W, A and D,
            // which works because BindKeyToCommand checks the two groups against separate label
            // dictionaries.
            Numbers.Add(Bindings, new Dictionary<string, float>());
            Ranges.Add(Bindings, new Dictionary<string, Vector3>());
            Strings.Add(Bindings, new Dictionary<string, string>());
            // Each value is the SKeys member name from ToString, the same text the binding labels
            // show and that SKeyboard.StringToSKey is indexed with in BindKeyToCommand.
            Strings[Bindings].Add("Thrust", SKeys.W.ToString());
            Strings[Bindings].Add("Afterburners", SKeys.LShft.ToString());
            Strings[Bindings].Add("Dampeners", SKeys.Spc.ToString());
            Strings[Bindings].Add("Turn Left", SKeys.A.ToString());
            Strings[Bindings].Add("Turn Right", SKeys.D.ToString());
            Strings[Bindings].Add("Archetype Modifier", SKeys.MB4.ToString());
            Strings[Bindings].Add("Map", SKeys.Tab.ToString());
            Strings[Bindings].Add("Pause Menu", SKeys.Esc.ToString());
            Strings[Bindings].Add("Ability Slot - A", SKeys.RMB.ToString());
            Strings[Bindings].Add("Ability Slot - B", SKeys.Q.ToString());
            Strings[Bindings].Add("Ability Slot - X", SKeys.LMB.ToString());
            Strings[Bindings].Add("Ability Slot - Y", SKeys.E.ToString());
            Strings[Bindings].Add("Ability Slot - LB_A", SKeys.F.ToString());
            Strings[Bindings].Add("Ability Slot - LB_B", SKeys.Z.ToString());
            Strings[Bindings].Add("Ability Slot - LB_X", SKeys.X.ToString());
            Strings[Bindings].Add("Ability Slot - LB_Y", SKeys.C.ToString());
            Strings[Bindings].Add("Ability Slot - Up", SKeys.D1.ToString());
            Strings[Bindings].Add("Ability Slot - Down", SKeys.D2.ToString());
            Strings[Bindings].Add("Ability Slot - Left", SKeys.D3.ToString());
            Strings[Bindings].Add("Ability Slot - Right", SKeys.D4.ToString());
            Strings[Bindings].Add("Ability Slot - Sage", SKeys.R.ToString());
            Strings[Bindings].Add("Target", SKeys.LCtrl.ToString());
            Strings[Bindings].Add("Command - Attack Target", SKeys.F1.ToString());
            Strings[Bindings].Add("Command - Attack", SKeys.F2.ToString());
            Strings[Bindings].Add("Command - Defend", SKeys.F3.ToString());
            Strings[Bindings].Add("Command - Follow", SKeys.F4.ToString());
            Strings[Bindings].Add("Chat: Faction", SKeys.T.ToString());
            Strings[Bindings].Add("Chat: All", SKeys.G.ToString());
            Strings[Bindings].Add("Chat: Private", SKeys.U.ToString());
            Strings[Bindings].Add("Vote Yes", SKeys.Y.ToString());
            Strings[Bindings].Add("Vote No", SKeys.N.ToString());
            Strings[Bindings].Add("UI - Up", SKeys.W.ToString());
            Strings[Bindings].Add("UI - Down", SKeys.S.ToString());
            Strings[Bindings].Add("UI - Left", SKeys.A.ToString());
            Strings[Bindings].Add("UI - Right", SKeys.D.ToString());
            Strings[Bindings].Add("UI - Scroll Up", SKeys.R.ToString());
            Strings[Bindings].Add("UI - Scroll Down", SKeys.F.ToString());
            Strings[Bindings].Add("UI - Select", SKeys.E.ToString());
            Strings[Bindings].Add("UI - Info", SKeys.Q.ToString());
            Strings[Bindings].Add("UI - Back", SKeys.Z.ToString());
            Strings[Bindings].Add("UI - Universe Map Zoom In", SKeys.PUp.ToString());
            Strings[Bindings].Add("UI - Universe Map Zoom Out", SKeys.PDwn.ToString());

            ValidStrings.Add(Bindings, new Dictionary<string, string[]>());

            #endregion

            #region System

            Numbers.Add("System", new Dictionary<string, float>());
            // Default 1 in a 0 to 3 range; SpecialCaseLoadLogic raises a loaded 0 back to 1.
            Numbers["System"].Add(Access, 1f);
            Numbers["System"].Add("Workshop Search", 0f);

            Ranges.Add("System", new Dictionary<string, Vector3>());
            Ranges["System"].Add(Access, new Vector3(0f, 3f, 3f));
            Ranges["System"].Add("Workshop Search", new Vector3(0f, 1f, 0f));

            Strings.Add("System", new Dictionary<string, string>());
            Strings["System"].Add(AutoRefreshGameList, CT_Normal);
            Strings["System"].Add(AutoRefreshFriends, CT_Normal);

            ValidStrings.Add("System", new Dictionary<string, string[]>());
            ValidStrings["System"].Add(AutoRefreshGameList, new[] { CT_Normal, CT_Off });
            ValidStrings["System"].Add(AutoRefreshFriends, new[] { CT_Normal, CT_Off });

            #endregion

            #region ToolTips

            // Tooltips are built after the options so they can reuse the option-name constants;
            // ToolTips is created here rather than with the other containers at the top.
            ToolTips = new Dictionary<string, Dictionary<string, string>>();

            ToolTips.Add("Video", new Dictionary<string, string>());
            ToolTips["Video"].Add(CameraRestDistance, "Sets the distance the camera will return to at rest. (When no target is active)");
            ToolTips["Video"].Add("Distortion Magnitude", "Effects the severity of the Distortion Post Processing effect.");
            ToolTips["Video"].Add("Particle Count", "Effects the amount of particles generated.");
            ToolTips["Video"].Add("Planet Quality", "Effects texture resolution used when creating planets during loading. Reduce this option if load times are too long or you experience crashes during loading.");
            ToolTips["Video"].Add("Nebula Quality", "Effects texture resolution used when creating nebulae during loading. Reduce this option if load times are too long or you experience crashes during loading.");
            ToolTips["Video"].Add("Large Star Quality", "Effects shader technique used for rendering large stars.||Lower if frame rate suffers when a large star is visible on screen.||*Takes effect on level loading.");
            ToolTips["Video"].Add("Star Field Density", "Effects amount of small background stars generated.||*Takes effect on level loading.");
            ToolTips["Video"].Add(DisplayMode, "Toggles between fullscreen and windowed modes.");
            ToolTips["Video"].Add(FSResolution, "Desired resolution when playing in fullscreen mode. (Does not effect GUI)||Lowering can greatly increase performance and load times.");
            ToolTips["Video"].Add(WinResolution, "Desired resolution when playing in windowed mode.");
            ToolTips["Video"].Add(AntiAlias, "Higher amounts result in a smoother image. Lowering can greatly increase performance.");
            ToolTips["Video"].Add(VSynch, "Prevents screen tearing by synching frame rate with monitor's refresh rate.");
            ToolTips["Video"].Add(EnableGodRays, "God Rays are used to cast shadows when a large star is in the background.||Disabling may improve performance.");
            ToolTips["Video"].Add(BigBuffers, "Eliminates potential graphical glitches that can occur under extreme loads.||Turning off can help remedy Out of Memory crashes.");
            ToolTips["Video"].Add(UINoise, "Enables or disables noise effect when rendering UI elements.");
            ToolTips["Video"].Add("Mouse Trail", "Enables or disables cursor trailing effect.");
            ToolTips["Video"].Add(UIWireframes, "Determines if UI Wireframes are rendered. This option is primarily for compatibility issues with certain graphics cards.");
            ToolTips["Video"].Add(TitleScreenQuality, "Determines number of octaves of noise used in star layers of title screen. (Lower to increase performance)");
            ToolTips["Video"].Add("HUD Scale", "Determines scale of gameplay HUD.");
            ToolTips["Video"].Add(GenerateBackgrounds, "Determines whether planet and nebula textures are procedurally generated at load time. Turn this option off if you crash during mission loading and have tried all other options outlined in Help>Troubleshooting.");

            ToolTips.Add("Audio", new Dictionary<string, string>());
            ToolTips["Audio"].Add("Announcer Volume", "Adjusts the volume of announcer messages.");
            ToolTips["Audio"].Add("Audio Quality", "Lowering may increase performance, especially on single and duo core cpus.");
            ToolTips["Audio"].Add("Kill Sounds", "You can create a playlist in Windows Media Player of sound effects you would like to hear whenever you get a kill.");
            ToolTips["Audio"].Add("Kill Sound Volume", "Effects volume of custom and default kill sounds.");
            ToolTips["Audio"].Add("Music Volume On Kill Sound", "Determines relative music volume while a kill sound is being played. (This option only effects custom kill sounds.)");
            ToolTips["Audio"].Add(MuteOnFocusLost, "Automatically mute all game sounds when game window loses focus.");

            ToolTips.Add("Game", new Dictionary<string, string>());
            ToolTips["Game"].Add("Mouse Sensitivity", "Effects the amount of mouse movement required to activate an Archetype Ability.||Effects Mouse Crosshair speed when playing in [Direct] aim mode.");
            ToolTips["Game"].Add("Max Mouse Distance", "Determines the maximum distance the mouse cursor can get from your ship.");
            ToolTips["Game"].Add("Rotation Acceleration", "[Only Active When Playing With Keyboard in Steer Aim Mode]||Determines the ease amount of turn inputs (Turn Left and Turn Right).||Higher values result in more immediate response to input, but reduced fidelity.");
            ToolTips["Game"].Add(GamepadAccel, "[Only Active When Playing With Gamepad in Steer Aim Mode]||Determines the ease amount of turn inputs (Turn Left and Turn Right).||Higher values result in more immediate response to input, but reduced fidelity.");
            ToolTips["Game"].Add("Difficulty", "Rookie - [Beginner]|Runner - [Normal]|Sage - [Adept]|Arch Sage - [Skilled]|Flooded Gate - [Master]|The Pool - [Grandmaster]|The Union - [Paragon]");
            ToolTips["Game"].Add("Aim Mode", "-=[Gamepad]=-|[Steer] - Left rotates ship counter clockwise, right clockwise. (Steer Mode Is Recommended)|[Direct] - Rotates ship to direction of Left Stick.|[Gesture] - Same as Direct.||-=[Keyboard and Mouse]=-|[Steer] - Use desired keyboard keys to turn left and right.|[Direct] - Use mouse cursor to aim your ship.|[Gesture] - Use small mouse gestures to aim your ship.");
            // Built from the Aim Mode text added two lines above, so that line must stay first.
            ToolTips["Game"].Add("Second Player Aim Mode", "-=[Effects Duo Gunner Controller]=-|" + ToolTips["Game"]["Aim Mode"]);
            ToolTips["Game"].Add(EnemyHealthBars, "Display health bars over all enemies.");
            ToolTips["Game"].Add(AllyHealthBars, "Display health bars over all allies.");
            ToolTips["Game"].Add(DamageDealtText, "Display damage you deal.");
            ToolTips["Game"].Add(DamageReceivedText, "Display damage you receive.");
            ToolTips["Game"].Add(HealText, "Display healing you deal and healing dealt to you. (Does not display stat based regeneration)");
            ToolTips["Game"].Add(PlexText, "Display plex you obtain. Displayed amount is before difficulty multiplier.");
            ToolTips["Game"].Add(PetDamageDealtText, "Display damage your pets deal.");
            ToolTips["Game"].Add(PetDamageReceivedText, "Display damage your pets receive.");
            ToolTips["Game"].Add(PetHealText, "Display healing your pets deal and healing dealt to your pets. (Does not display stat based regeneration)");
            ToolTips["Game"].Add(CursorTooltips, "Display info and scroll tooltips around cursor.");
            ToolTips["Game"].Add(AutoInputSwitch, "Allows changing input method between gamepads and keyboard/mouse on the fly.");
            ToolTips["Game"].Add(CollisionOverlay, "Determines opaqueness of collision shape overlay.");
            ToolTips["Game"].Add(EnemyHighlights, "Determines opaqueness of enemy highlights.");
            ToolTips["Game"].Add(FriendlyHighlights, "Determines opaqueness of friendly highlights.");
            ToolTips["Game"].Add(CollidableHighlights, "Determines opaqueness of highlights on dynamic collidable objects.");
            ToolTips["Game"].Add(TargetReticle, "Enable or disable the reticle that appears on your target.");
            ToolTips["Game"].Add(AutoTarget, "Periodically change targets to highest priority target within range. Target priority is determined by a number of criteria: range, orientation, health, mission priority, stealth, and obstruction are some examples.");
            ToolTips["Game"].Add(StrokedHighlights, "Draw black outlines around highlighted entities.||This applies to enemy, friendly, and collidable highlights.");
            ToolTips["Game"].Add(OverloadTint, "Tints the screen blue as your ship approaches overload.");
            ToolTips["Game"].Add(OverheatTint, "Tints the screen red as your ship approaches overheat.");
            ToolTips["Game"].Add("Auto UI Transition", "Automatically closes UI Popups when the cursor is moved away from their frames in the proper direction.");
            ToolTips["Game"].Add("Player Reticle Alpha", "Determines opaqueness of stat reticle around player's ship.");
            ToolTips["Game"].Add(AimLineAlpha, "Determines opaqueness of aim and target lines.");
            ToolTips["Game"].Add("Region", "Preferred server location for multiplayer matches.");
            ToolTips["Game"].Add(Vibration, "Determines whether or not gamepad vibration is enabled.");
            ToolTips["Game"].Add(LaunchWarnings, "Determines whether or not equipment warnings are displayed when launching from the hangar.");

            ToolTips.Add(Bindings, new Dictionary<string, string>());
            ToolTips[Bindings].Add("Turn Left", "Only active when in Steer aim mode.");
            ToolTips[Bindings].Add("Turn Right", "Only active when in Steer aim mode.");
            ToolTips[Bindings].Add("Archetype Modifier", "Only active when in Direct aim mode.||When this button is held, mouse movement activates Archetype abilities.");

            ToolTips.Add("System", new Dictionary<string, string>());
            #endregion

            // Order matters: the defaults and null handler slots are copied from the keys that
            // exist now, so every option must be added above these calls. The difficulty step
            // assigns into StringChanges, which InitChangeDictionaries creates. The dynamic step
            // writes into DynamicValidStrings, created at the top.
            InitDefaultDictionaries();
            InitChangeDictionaries();
            InitDifficultyDamageAndMitDictionaries();
            InitDynamicValidStrings();

            // Primary Control is neither read back by LoadInner nor reset by ResetToDefaults, so
            // it keeps its value from this method or from later changes.
            StringsNotToLoad = new Dictionary<string, List<string>>();
            StringsNotToLoad.Add("Game", new List<string>());
            StringsNotToLoad["Game"].Add("Primary Control");
        }


        /// <summary>
        /// This method initializes the default dictionaries which are used to reset options to their default values.
        /// </summary>
        private static void InitDefaultDictionaries()
        {
            // Values are floats and strings, so these copies stay as they are when Numbers or
            // Strings change later.
            DefaultNumbers = new Dictionary<string, Dictionary<string, float>>();
            foreach (var dk in Numbers.Keys)
            {
                DefaultNumbers.Add(dk, new Dictionary<string, float>());
                foreach (var k in Numbers[dk].Keys)
                {
                    DefaultNumbers[dk].Add(k, Numbers[dk][k]);
                }
            }
            DefaultStrings = new Dictionary<string, Dictionary<string, string>>();
            foreach (var dk in Strings.Keys)
            {
                DefaultStrings.Add(dk, new Dictionary<string, string>());
                foreach (var k in Strings[dk].Keys)
                {
                    DefaultStrings[dk].Add(k, Strings[dk][k]);
                }
            }
        }


        /// <summary>
        /// This method initializes the change dictionaries for options whose value cannot be directly set.
        /// </summary>
        private static void InitChangeDictionaries()
        {
            // A null slot for every option; a handler assigned afterwards simply replaces it.
            // Options added to Numbers or Strings after this call have no slot.
            NumberChanges = new Dictionary<string, Dictionary<string, FloatInDelegate>>();
            foreach (var dk in Numbers.Keys)
            {
                NumberChanges.Add(dk, new Dictionary<string, FloatInDelegate>());
                foreach (var k in Numbers[dk].Keys)
                {
                    NumberChanges[dk].Add(k, null);
                }
            }
            StringChanges = new Dictionary<string, Dictionary<string, StringInDelegate>>();
            foreach (var dk in Strings.Keys)
            {
                StringChanges.Add(dk, new Dictionary<string, StringInDelegate>());
                foreach (var k in Strings[dk].Keys)
                {
                    StringChanges[dk].Add(k, null);
                }
            }
        }


        /// <summary>
        /// This method initializes the dictionaries containing player and friendly mitigations and damage amps for each difficulty setting.
        /// </summary>
        private static void InitDifficultyDamageAndMitDictionaries()
        {
            // Entry i of each table belongs to DifficultySettings[i]. Player damage amps fall from
            // 1.25 at Rookie to 0.40 at The Union, while player mitigations rise from 0.75 to
            // 2.50; on Arch Sage the pair is 0.60 and 1.40.
            DifficultyPlayerDamageAmps = new Dictionary<string, float>();
            DifficultyPlayerDamageAmps.Add(DifficultySettings[0], 1.25f);
            DifficultyPlayerDamageAmps.Add(DifficultySettings[1], 1.00f);
            DifficultyPlayerDamageAmps.Add(DifficultySettings[2], 0.80f);
            DifficultyPlayerDamageAmps.Add(DifficultySettings[3], 0.60f);
            DifficultyPlayerDamageAmps.Add(DifficultySettings[4], 0.50f);
            DifficultyPlayerDamageAmps.Add(DifficultySettings[5], 0.50f);
            DifficultyPlayerDamageAmps.Add(DifficultySettings[6], 0.40f);

            DifficultyPlayerMitigations = new Dictionary<string, float>();
            DifficultyPlayerMitigations.Add(DifficultySettings[0], 0.75f);
            DifficultyPlayerMitigations.Add(DifficultySettings[1], 1.00f);
            DifficultyPlayerMitigations.Add(DifficultySettings[2], 1.20f);
            DifficultyPlayerMitigations.Add(DifficultySettings[3], 1.40f);
            DifficultyPlayerMitigations.Add(DifficultySettings[4], 1.50f);
            DifficultyPlayerMitigations.Add(DifficultySettings[5], 2.00f);
            DifficultyPlayerMitigations.Add(DifficultySettings[6], 2.50f);

            // Friendly values change less steeply than the player's and level off from Flooded
            // Gate on, at 0.75 damage amp and 1.25 mitigation.
            DifficultyFriendlyDamageAmps = new Dictionary<string, float>();
            DifficultyFriendlyDamageAmps.Add(DifficultySettings[0], 1.10f);
            DifficultyFriendlyDamageAmps.Add(DifficultySettings[1], 1.00f);
            DifficultyFriendlyDamageAmps.Add(DifficultySettings[2], 0.90f);
            DifficultyFriendlyDamageAmps.Add(DifficultySettings[3], 0.80f);
            DifficultyFriendlyDamageAmps.Add(DifficultySettings[4], 0.75f);
            DifficultyFriendlyDamageAmps.Add(DifficultySettings[5], 0.75f);
            DifficultyFriendlyDamageAmps.Add(DifficultySettings[6], 0.75f);

            DifficultyFriendlyMitigations = new Dictionary<string, float>();
            DifficultyFriendlyMitigations.Add(DifficultySettings[0], 0.9f);
            DifficultyFriendlyMitigations.Add(DifficultySettings[1], 1.00f);
            DifficultyFriendlyMitigations.Add(DifficultySettings[2], 1.10f);
            DifficultyFriendlyMitigations.Add(DifficultySettings[3], 1.20f);
            DifficultyFriendlyMitigations.Add(DifficultySettings[4], 1.25f);
            DifficultyFriendlyMitigations.Add(DifficultySettings[5], 1.25f);
            DifficultyFriendlyMitigations.Add(DifficultySettings[6], 1.25f);

            // Only Rookie and Runner have non-zero dynamic limits, with mitigation and damage amp
            // of opposite sign (−0.20 and 0.20, then −0.10 and 0.10); every harder setting is 0.
            DifficultyDynamicMitigationMax = new Dictionary<string, float>();
            DifficultyDynamicMitigationMax.Add(DifficultySettings[0], -0.20f);
            DifficultyDynamicMitigationMax.Add(DifficultySettings[1], -0.10f);
            DifficultyDynamicMitigationMax.Add(DifficultySettings[2], 0.00f);
            DifficultyDynamicMitigationMax.Add(DifficultySettings[3], 0.00f);
            DifficultyDynamicMitigationMax.Add(DifficultySettings[4], 0.00f);
            DifficultyDynamicMitigationMax.Add(DifficultySettings[5], 0.00f);
            DifficultyDynamicMitigationMax.Add(DifficultySettings[6], 0.00f);

            DifficultyDynamicDamageAmpMax = new Dictionary<string, float>();
            DifficultyDynamicDamageAmpMax.Add(DifficultySettings[0], 0.20f);
            DifficultyDynamicDamageAmpMax.Add(DifficultySettings[1], 0.10f);
            DifficultyDynamicDamageAmpMax.Add(DifficultySettings[2], 0.00f);
            DifficultyDynamicDamageAmpMax.Add(DifficultySettings[3], 0.00f);
            DifficultyDynamicDamageAmpMax.Add(DifficultySettings[4], 0.00f);
            DifficultyDynamicDamageAmpMax.Add(DifficultySettings[5], 0f);
            DifficultyDynamicDamageAmpMax.Add(DifficultySettings[6], 0f);

            // Read by GetDifficultyPilotingMultiplier; values do not decrease from 0.6 at Rookie
            // to 1.3 at The Union.
            DifficultyPilotingMultiplier = new Dictionary<string, float>();
            DifficultyPilotingMultiplier.Add(DifficultySettings[0], 0.6f);
            DifficultyPilotingMultiplier.Add(DifficultySettings[1], 0.8f);
            DifficultyPilotingMultiplier.Add(DifficultySettings[2], 1.0f);
            DifficultyPilotingMultiplier.Add(DifficultySettings[3], 1.2f);
            DifficultyPilotingMultiplier.Add(DifficultySettings[4], 1.25f);
            DifficultyPilotingMultiplier.Add(DifficultySettings[5], 1.25f);
            DifficultyPilotingMultiplier.Add(DifficultySettings[6], 1.3f);

            // Plex multiplier rises by 0.5 per step, from 0.5 at Rookie to 3.5 at The Union.
            DifficultyPlexMultipliers = new Dictionary<string, float>();
            DifficultyPlexMultipliers.Add(DifficultySettings[0], 0.5f);
            DifficultyPlexMultipliers.Add(DifficultySettings[1], 1f);
            DifficultyPlexMultipliers.Add(DifficultySettings[2], 1.5f);
            DifficultyPlexMultipliers.Add(DifficultySettings[3], 2f);
            DifficultyPlexMultipliers.Add(DifficultySettings[4], 2.5f);
            DifficultyPlexMultipliers.Add(DifficultySettings[5], 3.0f);
            DifficultyPlexMultipliers.Add(DifficultySettings[6], 3.5f);

            // Overwrites the null slot that InitChangeDictionaries created, so UpdateValues and
            // ChangeString copy any new Difficulty string into CurrentDifficulty.
            StringChanges["Game"]["Difficulty"] = s =>
            {
                CurrentDifficulty = s;
            };
        }


        /// <summary>
        /// This method initializes the delegates to be called by options with dynamic valid strings during the validate logic.
        /// </summary>
        private static void InitDynamicValidStrings()
        {
            // Each delegate replaces its option's choice array with a newly built one, so the list
            // reflects controllers and kill sounds at the moment DoDynamicValidStringLogic runs
            // it.
            DynamicValidStrings.Add("Game", new Dictionary<string, VoidDelegate>());
            DynamicValidStrings["Game"].Add("Primary Control", () =>
            {
                ValidStrings["Game"]["Primary Control"] = InputManager.GetConnectedControllerStrings();
            });
            DynamicValidStrings.Add("Audio", new Dictionary<string, VoidDelegate>());
            DynamicValidStrings["Audio"].Add("Kill Sounds", () =>
                {
                    ValidStrings["Audio"]["Kill Sounds"] = AudioManager.GetKillSoundPossibilities();
                });
        }

        #endregion

        #region Code

        /// <summary>
        /// Changes the values of all options to their currently loaded setting.
        /// </summary>
        public static void UpdateValues()
        {
            // Visits every option and calls its handler with the stored value; the indexing relies
            // on InitChangeDictionaries having given each key a slot.
            foreach (var dk in Numbers.Keys)
			{
				foreach (var key in Numbers[dk].Keys)
                {
                    if (NumberChanges[dk][key] != null)
						NumberChanges[dk][key](Numbers[dk][key]);
                }
			}
            foreach (var dk in Strings.Keys)
            {
                foreach (var key in Strings[dk].Keys)
                {
                    if (StringChanges[dk][key] != null)
                        StringChanges[dk][key](Strings[dk][key]);
                }
            }
            if (OptionsChanged != null)
                OptionsChanged();
        }

        /// <summary>
        /// Name of the storage file shared by Save and LoadInner.
        /// </summary>
        public const string Filename = "Options";

        /// <summary>
        /// Saves settings currently stored in memory to disk.
        /// </summary>
        public static void Save()
        {
            // Nothing is written when no storage device is connected.
            if (StorageManager.DeviceConnected)
            {
                StorageManager.Container.OpenFileWrite(Filename, FileAccess.Write, FileShare.Write);
                BinaryWriter writer = StorageManager.Container.Writer;
                // The layout is a byte with the number of numeric categories, then for each its
                // name, a byte with its entry count and name/float pairs; the string categories
                // follow in the same form with name/string pairs. LoadInner reads in exactly this
                // order, so both methods must change together.
                writer.Write((Byte) Numbers.Count);
                foreach (string s in Numbers.Keys)
                {
                    writer.Write(s);
                    Dictionary<string, float> dict = Numbers[s];
                    // Entry counts are cast to a single byte; with the options Initialize creates,
                    // the largest category is Bindings in Strings with 42 entries.
                    writer.Write((Byte)dict.Count);
                    foreach (string key in dict.Keys)
                    {
                        writer.Write(key);
                        writer.Write(dict[key]);
                    }
                }

                writer.Write((Byte) Strings.Count);
                foreach (string s in Strings.Keys)
                {
                    writer.Write(s);
                    Dictionary<string, string> dict = Strings[s];
                    writer.Write((Byte)dict.Count);
                    foreach (string key in dict.Keys)
                    {
                        writer.Write(key);
                        writer.Write(dict[key]);
                    }
                }
                
                // Only closes the container on this path; no close happens when no device is
                // connected.
                StorageManager.Container.Close(true);
            }
        }


        /// <summary>
        /// Attempts to load saved settings from disk and then saves settings back to disk.
        /// If settings have never been successfully updated on disk, this method sets
        /// the game up with default video/audio options.
        /// </summary>
        public static void Load()
        {
            // Passes LoadInner and Initialize to StorageManager.SmartLoad, which decides when each
            // runs.
            StorageManager.SmartLoad(Filename, LoadInner, Initialize);
        }

        private static void LoadInner()
        {
            if (StorageManager.DeviceConnected)
            {
                // If the file cannot be opened, every option is left as it was.
                if (!StorageManager.Container.OpenFileRead(Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return;
                }

                BinaryReader reader = StorageManager.Container.Reader;

                // The whole file is parsed into temporary dictionaries first, so the live
                // containers are only written after both sections have been read.
                var varDict = new Dictionary<string, Dictionary<string, float>>();

                // Category and entry counts are single bytes, mirroring the casts in Save.
                byte kc = reader.ReadByte();
                for (int tc = 0; tc < kc; tc++)
                {
                    string s = reader.ReadString();
                    byte p = reader.ReadByte();
                    varDict.Add(s, new Dictionary<string, float>());
                    for (int i = 0; i < p; i++)
                        varDict[s].Add(reader.ReadString(), reader.ReadSingle());
                }

                var stringDict = new Dictionary<string, Dictionary<string, string>>();

                byte stc = reader.ReadByte();
                for (int j = 0; j < stc; j++)
                {
                    string s = reader.ReadString();
                    byte stp = reader.ReadByte();
                    stringDict.Add(s, new Dictionary<string, string>());
                    for (int i = 0; i < stp; i++)
                        stringDict[s].Add(reader.ReadString(), reader.ReadString());
                }

                // Only categories and keys that Initialize created are applied: entries in the
                // file that no longer exist are dropped, and options missing from the file keep
                // their current values. Numbers are clamped, so a saved Master Volume of 1.4
                // becomes 1 and a Camera Rest Distance of 900 becomes 950.
                foreach (var dk in varDict.Keys)
                {
                    if (Numbers.ContainsKey(dk))
                    {
                        foreach (var key in varDict[dk].Keys)
                        {
                            if (Numbers[dk].ContainsKey(key))
                            {
                                Numbers[dk][key] = MathHelper.Clamp(varDict[dk][key], Ranges[dk][key].X, Ranges[dk][key].Y);
                            }
                        }
                    }
                }

                // Strings are copied without being checked against ValidStrings; keys in
                // StringsNotToLoad, here Game/Primary Control, are skipped.
                foreach (var dk in stringDict.Keys)
                {
                    if (Strings.ContainsKey(dk))
                    {
                        foreach (var key in stringDict[dk].Keys)
                        {
                            if (Strings[dk].ContainsKey(key) && !SkipLoad(dk, key))
                            {
                                Strings[dk][key] = stringDict[dk][key];
                            }
                        }
                    }
                }
                // The container is closed before SpecialCaseLoadLogic, which only adjusts values
                // in memory.
                StorageManager.Container.Close(true);
                SpecialCaseLoadLogic();
            }
        }


        /// <summary>
        /// Simple wrapper for Load() + UpdateValues();
        /// </summary>
        public static void Reload()
        {
            // Load alone changes only the dictionaries; UpdateValues then applies them through the
            // change handlers and raises OptionsChanged.
            Load();
            UpdateValues();
        }


        /// <summary>
        /// This method contains logic related to values in the Strings, etc. dictionaries which need to be updated.
        /// </summary>
        private static void SpecialCaseLoadLogic()
        {
            // A saved Access of 0, the bottom of its 0 to 3 range, is raised to 1, the default,
            // each time a file is loaded.
            if (Numbers["System"][Access] == 0)
            {
                Numbers["System"][Access] = 1f;
            } 
        }

        /// <summary>
        /// True only when the category has a StringsNotToLoad list that contains the key; unlisted
        /// categories never skip.
        /// </summary>
        private static bool SkipLoad(string category, string key)
        {
            if (StringsNotToLoad.ContainsKey(category))
            {
                if (StringsNotToLoad[category].Contains(key))
                { return true; }
            }

            return false;
        }


        /// <summary>
        /// Unknown categories or options are ignored, so callers may run this for any option;
        /// Initialize registers delegates only for Game/Primary Control and Audio/Kill Sounds.
        /// </summary>
        public static void DoDynamicValidStringLogic(string category, string subCategory)
        {
            if (DynamicValidStrings.ContainsKey(category))
            {
                if (DynamicValidStrings[category].ContainsKey(subCategory))
                {
                    DynamicValidStrings[category][subCategory]();
                }
            }
        }


        /// <summary>
        /// This method returns the index in the DifficultySettings array of the given difficulty setting.
        /// </summary>
        public static int GetDifficultyIndex(string d)
        {
            // Linear search by exact match; a name not in DifficultySettings falls back to 0, so
            // "Sage" returns 2 and any unknown name returns 0 (Rookie).
            var ret = 0;
            for (var i = 0; i < DifficultySettings.Length; i++)
            { if (d == DifficultySettings[i]) { ret = i; break; } }
            return ret;
        }


        /// <summary>
        /// This method returns the index in the DifficultySettings array of the current difficulty.
        /// </summary>
        public static int GetCurrentDifficultyIndex()
        {
            return GetDifficultyIndex(CurrentDifficulty);
        }

        
        /// <summary>
        /// This method returns a multiplier to use on turn rate which is determined by the current difficulty level, only if the NPC ship is an Ally or an Enemy, and only if it is manned.
        /// </summary>
        public static float GetDifficultyPilotingMultiplier(AIShip ai)
        {
            // Applies only to manned ships whose faction type is in the current mission's
            // EFactions; every other ship gets 1. Missions that ignore difficulty or are networked
            // use NormalDifficulty's value (0.8 for Runner); otherwise the current difficulty's
            // value is used, for example 1.2 on Arch Sage.
            if (ai.IsManned() && MissionManager.CurrentMission.EFactions.ContainsGL(ai.Faction.Type, FactionTypeEqualityComparer.Default))
            {
                return MissionManager.CurrentMission.IgnoreDifficulty || MissionManager.CurrentMission.IsNetworked ? DifficultyPilotingMultiplier[NormalDifficulty] : DifficultyPilotingMultiplier[CurrentDifficulty];
            }
            return 1f;
        }


        /// <summary>
        /// This method resets options in the specified category to their default values.
        /// </summary>
        public static void ResetToDefaults(string category)
        {
            // The loop walks a copied key list rather than the live Keys collection while it
            // writes values back into the same dictionary. Every value comes from the snapshot
            // taken by InitDefaultDictionaries.
            var newList = Numbers[category].Keys.ToList();
            if (Numbers.ContainsKey(category))
            {
                foreach (var key in newList)
                {
                    Numbers[category][key] = DefaultNumbers[category][key];
                }
            }
            var newList2 = Strings[category].Keys.ToList();
            if (Strings.ContainsKey(category))
            {
                foreach (var key in newList2)
                {
                    // Options listed in StringsNotToLoad keep their current value.
                    if (!StringsNotToLoad.ContainsKey(category) || !StringsNotToLoad[category].Contains(key))
                    {
                        Strings[category][key] = DefaultStrings[category][key];
                    }
                }
            }
        }

        /// <summary>
        /// This method returns the resolution of the game when in fullscreen mode.
        /// </summary>
        public static int GetXResolution(bool calledFromPrepareDevice = false)
        {
            // In fullscreen, during device preparation, the default (desktop) width is returned
            // instead of the chosen one. Otherwise the stored "WxH" string is split at 'x', so
            // "1600x900" gives 1600, capped at MaxResolution.
            if (FullscreenEnabled())
            {
                if (calledFromPrepareDevice)
                {
                    return GetDefaultXResolution();
                }

                return Math.Min(MaxResolution, int.Parse(Strings["Video"][FSResolution].Split('x')[0]));
            }
            return  Math.Min(MaxResolution, int.Parse(Strings["Video"][WinResolution].Split('x')[0]));
        }
        /// <summary>
        /// Mirrors GetXResolution, taking the part after 'x'; "1600x900" gives 900.
        /// </summary>
        public static int GetYResolution(bool calledFromPrepareDevice = false)
        {
            if (FullscreenEnabled())
            {
                if (calledFromPrepareDevice)
                {
                    return GetDefaultYResolution();
                }

                return Math.Min(MaxResolution, int.Parse(Strings["Video"][FSResolution].Split('x')[1]));
            }
            return Math.Min(MaxResolution, int.Parse(Strings["Video"][WinResolution].Split('x')[1]));
        }
        public static int GetDefaultXResolution()
        {
            // In fullscreen returns the desktop width stored in DefaultStrings by Initialize. In
            // windowed mode it returns the current Windowed Resolution rather than its default,
            // and unlike GetXResolution it applies no MaxResolution cap.
            if (FullscreenEnabled())
            {
                return int.Parse(DefaultStrings["Video"][FSResolution].Split('x')[0]);
            }
            return int.Parse(Strings["Video"][WinResolution].Split('x')[0]);
        }
        /// <summary>
        /// Height counterpart of GetDefaultXResolution, with the same fullscreen and windowed
        /// split.
        /// </summary>
        public static int GetDefaultYResolution()
        {
            if (FullscreenEnabled())
            {
                return int.Parse(DefaultStrings["Video"][FSResolution].Split('x')[1]);
            }
            return int.Parse(Strings["Video"][WinResolution].Split('x')[1]);
        }
        public static int GetAntiAliasCount()
        {
            // Parses the stored choice such as "4"; "0" is the default.
            return int.Parse(Strings["Video"][AntiAlias]);
        }
        public static void InitResolutionOptions(PreparingDeviceSettingsEventArgs e)
        {
            // Builds both resolution choice lists from the adapter's supported modes at device
            // preparation, overwriting the start-up lists.
            var allModes = e.GraphicsDeviceInformation.Adapter.SupportedDisplayModes.ToList();
            // Sorts by pixel area, largest first, so allModes[0] is the biggest mode and
            // fullscreen choices are listed from largest to smallest.
            allModes.Sort((a, b) => b.Width*b.Height - a.Width*a.Height);
            var v2 = new Vector2(allModes[0].Width, allModes[0].Height);
            var fullScreenModes = new List<string>();
            var windowedModes = new List<string>();

            for (var i = 0; i < allModes.Count; i++)
            {
                var s = allModes[i].Width + "x" + allModes[i].Height;
                // The same size can appear more than once among the supported modes, so repeated
                // "WxH" strings are skipped.
                if (!fullScreenModes.Contains(s))
                {
                    fullScreenModes.Add(s);
                }
            }

            // Windowed choices are the largest mode scaled by 6/6, 5/6, 4/6 and so on down toward
            // 1/6, with each side passed to MathUtil.RoundToNearestMultipleOf with 2. From
            // 1920x1080 the unrounded products are 1920x1080, 1600x900, 1280x720, 960x540, 640x360
            // and 320x180.
            const float steps = 1.0f / 6.0f;
            for (float p = 1.0f; p >= steps; p -= steps)
            {
                var vNew = new Vector2(MathUtil.RoundToNearestMultipleOf(v2.X * p, 2), MathUtil.RoundToNearestMultipleOf(v2.Y * p, 2));
                var s = (int)vNew.X + "x" + (int)vNew.Y;
                if (!windowedModes.Contains(s))
                {
                    windowedModes.Add(s);
                }
            }

            // The stored Fullscreen and Windowed Resolution strings are not checked against the
            // new lists here.
            ValidStrings["Video"][FSResolution] = fullScreenModes.ToArray();
            ValidStrings["Video"][WinResolution] = windowedModes.ToArray();
        }

        #endregion

        #region Window Settings

        public static bool FullscreenEnabled()
        {
            // Exact string comparison against "Fullscreen"; both windowed choices count as not
            // fullscreen.
            return Strings["Video"][DisplayMode] == Display_FullScreen;
        }

        public static void DoWindowBorderLogic(Microsoft.Xna.Framework.Game game)
        {
            if (!FullscreenEnabled())
            {
                // Windowed gives a bordered window, and Windowed Borderless, the only other
                // non-fullscreen choice, a borderless one. Fullscreen leaves IsBorderless
                // untouched.
                game.Window.IsBorderless = Strings["Video"][DisplayMode] != Display_Windowed;
            }
        }

        #endregion

        #region Options

        #endregion

        #region Change Functions

        /// <summary>
        /// This method sets an option's value and invokes its change delegate. Optionally, it saves the options after the change is made.
        /// </summary>
        public static void ChangeString(string cat, string key, string value, bool save = true)
        {
            // The value is stored before the handler runs, so a handler that reads Strings sees
            // the new value. No check against ValidStrings is made. Passing save as false lets a
            // caller batch several changes and call Save once.
            Strings[cat][key] = value;
            if (StringChanges[cat][key] != null)
                StringChanges[cat][key](value);
            if (save) { Save(); }
        }

        #endregion

        #region Option Functions

        /// <summary>
        /// Compares against CT_Normal, the "On" choice.
        /// </summary>
        public static bool AutoRefreshGameListOn() { return Strings["System"][AutoRefreshGameList] == CT_Normal; }

        /// <summary>
        /// True only when Generate Backgrounds is "On"; the option's tooltip suggests turning it
        /// off after crashes during mission loading.
        /// </summary>
        public static bool ShouldGenerateBackgrounds { get { return Strings["Video"][GenerateBackgrounds] == CT_Normal; } }

        #endregion

        /// <summary>
        /// Rebinds command to key from the binding screen. A reserved key only shows a message, a
        /// key already shown on another command's label asks before swapping, and any other key is
        /// committed at once.
        /// </summary>
        public static void BindKeyToCommand(UIGameScreen screen, UIShadowedLabel popCreator, string command, SKeys key)
        {
            // Shared time value passed to every pop-up this method creates.
            var messageTime = .2f;

            #region State Checks

            // Commands whose first space-separated word is "UI", such as "UI - Up", are checked
            // against the UI reserved keys and UI labels, and all others against the game ones.
            // Because the groups are checked separately, one key can serve a UI command and a game
            // command, as W does for Thrust and UI - Up by default.
            if (command.Split(' ')[0] == "UI")
            {
                // A reserved key is never bound: a message names the action it is reserved for,
                // and the method returns with the binding unchanged.
                if (SKeyboard.ReservedUIMappings.ContainsKey(key))
                {
                    var pop = GameScreenManager.CreatePopUp(screen,
                        new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, .03f,
                            "[" + key + "] is reserved for action [" + SKeyboard.ReservedUIMappings[key] + "].",
                            screen),
                        messageTime,
                        false,
                        popCreator,
                        UIManager.SafeArea.ScaleFromCenter(.375f, .25f));
			          // When this message exits, its parent screen is closed with Back(true);
			          // input handling on the pop-up is replaced with an empty action.
			          pop.OnExitLogic = () => { (pop.Parent as UIGameScreen).Back(true); };
			          pop.HandleInputLogic = () => { };

                    return;
                }
                {
                    // Finds which UI command's label already shows this key; null means the key is
                    // free within the UI group.
                    var oCommand = GetOverridenCommand(key, UIKeyBindLabelDictionary);
                    if (oCommand != null)
                    {
                        var pop = GameScreenManager.CreatePopUp(screen, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, .03f,
                                                                                    "[" + key +
                                                                                    "] is bound to action [" + oCommand +
                                                                                    "]. Override?",
                                                                                    screen), messageTime,
                                                                        true,
                                                                        popCreator,
                                                                        UIManager.SafeArea.ScaleFromCenter(.375f, .25f),
                                                                        "Confirm", "Cancel");
                        
                        pop.OnExitLogic = () => { (pop.Parent as UIGameScreen).Back(true); };
                        pop.HandleInputLogic = () => { };
                        // On Confirm the two commands swap. The other command takes the key
                        // popCreator currently shows, which is this command's old key, and then
                        // this command takes the new key; rebinding UI - Up from W to S therefore
                        // moves UI - Down to W. Cancel changes nothing.
                        pop.Buttons["Confirm"].OnSelectLogic = () =>
                                                                   {
                                                                       SwapUIBinding(oCommand, SKeyboard.StringToSKey[popCreator.Text]);
                                                                       CommitBindingToCommand(screen, popCreator, command, key);
                                                                       pop.Back(true);
                                                                   };
                        return;
                    }
                }
            }
            else
            {
                // Same checks as the UI branch, but against the game reserved keys and
                // KeyBindLabelDictionary.
                if (SKeyboard.ReservedGameMappings.ContainsKey(key))
                {
                    var pop = GameScreenManager.CreatePopUp(screen,
                        new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, .03f,
                            "[" + key + "] is reserved for action [" + SKeyboard.ReservedGameMappings[key] + "].",
                            screen),
                        messageTime,
                        false,
                        popCreator,
                        UIManager.SafeArea.ScaleFromCenter(.375f, .25f));
                    pop.OnExitLogic = () => { (pop.Parent as UIGameScreen).Back(true); };
                    pop.HandleInputLogic = () => { };

                    return;
                }
                {
                    var oCommand = GetOverridenCommand(key, KeyBindLabelDictionary);
                    if (oCommand != null)
                    {
                        var pop = GameScreenManager.CreatePopUp(screen, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, .03f,
                                                                                    "[" + key +
                                                                                    "] is bound to action [" + oCommand +
                                                                                    "]. Override?",
                                                                                    screen), messageTime,
                                                                        true,
                                                                        popCreator,
                                                                        UIManager.SafeArea.ScaleFromCenter(.375f, .25f),
                                                                        "Confirm", "Cancel");
                        pop.OnExitLogic = () => { (pop.Parent as UIGameScreen).Back(true); };
                        pop.HandleInputLogic = () => { };
                        // Swaps exactly as in the UI branch, but updates the game label
                        // dictionary.
                        pop.Buttons["Confirm"].OnSelectLogic = () =>
                        {
                            SwapGameBinding(oCommand, SKeyboard.StringToSKey[popCreator.Text]);
                            CommitBindingToCommand(screen, popCreator, command, key);
                            pop.Back(true);
                        };
                        return;
                    }
                }
            }

            #endregion

            // Reached only when the key is neither reserved nor already shown on another label in
            // the same group.
            CommitBindingToCommand(screen, popCreator, command, key);
        }


        /// <summary>
        /// Compares label Text with the key's enum name and returns the first command whose label
        /// shows it, or null if none does.
        /// </summary>
        private static string GetOverridenCommand(SKeys key, Dictionary<string, UIShadowedLabel> binds)
        {
            var text = key.ToString();

            return (from b in binds.Keys where (binds[b].Text == text) select b).FirstOrDefault();
        }

        /// <summary>
        /// Updates both the stored binding and its label, so later GetOverridenCommand searches,
        /// which read labels, agree with Strings.
        /// </summary>
        private static void SwapGameBinding(string overridenCommand, SKeys swapKey)
        {
            Strings[Bindings][overridenCommand] = swapKey.ToString();
            KeyBindLabelDictionary[overridenCommand].SetText(swapKey.ToString());
        }

        /// <summary>
        /// UI counterpart of SwapGameBinding, updating UIKeyBindLabelDictionary.
        /// </summary>
        private static void SwapUIBinding(string overridenCommand, SKeys swapKey)
        {
            Strings[Bindings][overridenCommand] = swapKey.ToString();
            UIKeyBindLabelDictionary[overridenCommand].SetText(swapKey.ToString());
        }

        /// <summary>
        /// Writes the binding and updates the label, then closes the binding screen and calls
        /// SKeyboard.RefreshMappings, so the new key takes effect.
        /// </summary>
        private static void CommitBindingToCommand(UIGameScreen screen, UIShadowedLabel popCreator, string command, SKeys key)
        {
            Strings[Bindings][command] = key.ToString();
            popCreator.SetText(key.ToString());
            screen.Back(true);
            SKeyboard.RefreshMappings();
        }
    }
}
