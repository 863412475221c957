/*
 * Shows a loading screen where a title, a random gameplay tip and a field of faint icons fade in
 * while two logo graphics slide in from the screen edges to meet in the middle. It then loads a
 * set of other screens and hands them to GameScreenManager. Screen callbacks drive the sequence:
 * OnBeginTransitionIn registers the screen as ActiveLoadScreen, and OnTransitionInComplete raises
 * LoadRequested. The next Update calls Load on each pending screen and keeps polling IsLoaded
 * until all are loaded, then starts the exit transition. OnExit adds the loaded screens unless
 * RemoveAndTransitionTo marked the load aborted. Tips live in static parallel lists that InitTips
 * fills.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GUI.Controls;
using CydeTia.GameStateManagement.Screens;
using CydeTia.Gameplay;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Input;

namespace CydeTia.GameStateManagement.Screens.UIScreens {
    public class LoadScreen : UIGameScreen {
        #region Constructors
        /// <summary>
        /// Passes TransitionTime for all four timings and asks never to take input; the screens are
        /// only stored here and are not loaded until the in-transition completes.
        /// </summary>
        public LoadScreen(string title, params GameScreen[] screensThatAreLoading)
            : base("LoadScreen", TransitionTime, TransitionTime, TransitionTime, TransitionTime, ScreenUpdatePriority.Always, ScreenInputPriority.Never, true) {
            Title = title;
            ScreensThatAreLoading = screensThatAreLoading;
            NeedsCursor = false;
            UnloadOnExit = true;
        }
        #endregion

        #region Instance Fields
        /// <summary>
        /// Loaded in Update, then added to GameScreenManager in OnExit unless the load was aborted.
        /// </summary>
        private GameScreen[] ScreensThatAreLoading;
        /// <summary>
        /// Latches true once every screen reports IsLoaded; after that Update stops polling and the
        /// exit transition has begun.
        /// </summary>
        public bool AllScreensLoaded = false;
        /// <summary>
        /// Positioned and sized on every transition frame in UpdateTransition, not in Load.
        /// </summary>
        UIGraphic LeftLogo, RightLogo, LeftLogoShadow, RightLogoShadow;
        /// <summary>
        /// Read once, by Load, when the title label is built.
        /// </summary>
        public string Title = "";
        #endregion

        #region Inherited Methods
        public override void Load() {
            MainControl = new UICanvas(null);

            // Text uses DrawUtil.FortifyTint while the logos use plain white.
            var fadedWhite = DrawUtil.FortifyTint;
            var trueWhite = Color.White;

            //Background
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1, CreateBackGroundIconGrid());

            //Logo Ships
            LeftLogo = new UIGraphic(Alignment.Center, BlendType.Alpha, "RRHalf", trueWhite, trueWhite);
            // Both logos and both shadows use the same graphic; the right pair differ from the
            // left only in the two trailing arguments, and the shadows only in their black tint.
            RightLogo = new UIGraphic(Alignment.Center, BlendType.Alpha, "RRHalf", trueWhite, trueWhite, null, false);
            // Shadows are added to the canvas ahead of the logos and get rects 2.5% larger in
            // UpdateTransition.
            LeftLogoShadow = new UIGraphic(Alignment.Center, BlendType.Alpha, "RRHalf", Color.Black, Color.Black);
            RightLogoShadow = new UIGraphic(Alignment.Center, BlendType.Alpha, "RRHalf", Color.Black, Color.Black, null, false);
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1, LeftLogoShadow);
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1, RightLogoShadow);
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1, LeftLogo);
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1, RightLogo);

            //Text
            (MainControl as UICanvas).AddUIControl(0, 0, 1, .25f, new UIShadowedLabel(Alignment.Center, BlendType.Alpha, Fonts.Tahoma_40_Normal_Normal, fadedWhite, fadedWhite, Title, false, null));
            (MainControl as UICanvas).AddUIControl(0, .75f, 1, .25f, new UIShadowedLabel(Alignment.Center, BlendType.Alpha, Fonts.Tahoma_24_Normal_Normal, fadedWhite, fadedWhite, GetRandomTip(), false, null));

            // Called only after every control has been added to MainControl.
            base.Load();
        }
        private UIGrid CreateBackGroundIconGrid() {
            int verticals = 50;
            // The column count follows the inverse aspect ratio, rounded to nearest by adding .5
            // before truncating: with 0.5625 it is (int)(28.125 + .5) = 28.
            int horizontals = (int)(verticals * ClientManager.InverseAspectRatio + .5f);
            UIGrid returnControl = new UIGrid(horizontals, verticals, null);

            // Icons get an alpha between 0 and 90 out of 255, which keeps the background faint.
            byte minAlpha = 000;
            byte maxAlpha = 090;
            Color iconColor = Color.White;
            // Rows run over i and columns over ii, matching AddUIControl(ii, i).
            for (int i = 0; i < verticals; i++) {
                for (int ii = 0; ii < horizontals; ii++) {
                    // Alpha is a random fraction of 90 scaled by sin squared of the column's place
                    // across the grid. The first column gets 0, the middle columns up to 90, and
                    // the last column close to 0. With 28 columns, column 13 gives sin^2(13/27 *
                    // pi) ≈ 0.996.
                    iconColor.A = (byte)MathHelper.Lerp(minAlpha, maxAlpha, (float)ClientManager.Rand.NextDouble() * (float)Math.Pow(Math.Sin((float)ii / (float)(horizontals - 1) * 3.141592f), 2));

                    // With probability 0.75 a random equip node animation key is used, otherwise
                    // the ToString of AbilityType cast from a value 0 to 12.
                    string graphic = ClientManager.Rand.NextDouble() > .25 ? EquipTypeManager.EquipNodeAnimationKeys[ClientManager.Rand.Next(EquipTypeManager.EquipNodeAnimationKeys.Count)] : ((AbilityType)(byte)ClientManager.Rand.Next(13)).ToString();

                    returnControl.AddUIControl(ii, i, new UIGraphic(Alignment.Center, BlendType.Alpha, graphic, iconColor, iconColor, null, false));
                }
            }
            return returnControl;
        }
        public override void Update() {
            // LoadRequested is raised only by OnTransitionInComplete, so each pending screen's
            // Load is called once, on the first update after the screen has fully appeared.
            if (LoadRequested) {
                for (int i = 0; i < ScreensThatAreLoading.Length; i++) {
                    ScreensThatAreLoading[i].Load();
                }
                LoadRequested = false;
            }

            // This check runs on every update, including before loading was requested, so screens
            // that already report IsLoaded, or an empty list, start the exit straight away.
            if (!AllScreensLoaded) {
                bool allLoaded = true;
                for (int i = 0; i < ScreensThatAreLoading.Length; i++) {
                    if (!ScreensThatAreLoading[i].IsLoaded) {
                        allLoaded = false;
                    }
                }
                // AllScreensLoaded latches true, so OnBeginTransitionExit is called from here only
                // once.
                if (allLoaded) {
                    AllScreensLoaded = true;
                    OnBeginTransitionExit();
                }
            }
        }
        private static float TransitionTime = .4f;
        private static float LogoScaleY = .5f;
        /// <summary>
        /// Logos are half the parent's height; their width also scales with
        /// InverseDesiredAspectRatio.
        /// </summary>
        private static float LogoScaleX = LogoScaleY * ClientManager.InverseDesiredAspectRatio * .3575f;
        /// <summary>
        /// Shadows are 2.5% larger than the logos in both directions.
        /// </summary>
        private static float SLogoScaleY = LogoScaleY * 1.025f;
        private static float SLogoScaleX = LogoScaleX * 1.025f;
        /// <summary>
        /// Places the logos from TransitionPosition. At 0, the left logo sits at x 0 and the right
        /// at 1 - LogoScaleX, at the edges. At 1, the left logo ends at x .5 and the right starts
        /// there, so they meet in the centre. A y of LogoScaleY * .5 = .25 centres the .5-tall
        /// logos; the shadows use .25625 with height .5125, so they reach slightly lower.
        /// </summary>
        public override void UpdateTransition() {
            float position = TransitionPosition;
            MainControl.UpdateDisplayRect(new RectangleF(2, 2));
            LeftLogo.UpdateDisplayRectRelativeToParent(MathHelper.Lerp(0, .5f - LogoScaleX, position), LogoScaleY * .5f, LogoScaleX, LogoScaleY);
            RightLogo.UpdateDisplayRectRelativeToParent(MathHelper.Lerp(1f - LogoScaleX, .5f, position), LogoScaleY * .5f, LogoScaleX, LogoScaleY);
            LeftLogoShadow.UpdateDisplayRectRelativeToParent(MathHelper.Lerp(0, .5f - SLogoScaleX, position), SLogoScaleY * .5f, SLogoScaleX, SLogoScaleY);
            RightLogoShadow.UpdateDisplayRectRelativeToParent(MathHelper.Lerp(1f - SLogoScaleX, .5f, position), SLogoScaleY * .5f, SLogoScaleX, SLogoScaleY);
            // The whole canvas, text and background included, fades with the same position.
            MainControl.SetAlphaMultiplier(TransitionPosition);
        }
        public override void OnTransitionInComplete() {
            base.OnTransitionInComplete();
            // Loading is deferred to the next Update rather than done here.
            LoadRequested = true;
        }
        /// <summary>
        /// Set by OnTransitionInComplete and cleared by Update after the Load calls.
        /// </summary>
        private bool LoadRequested = false;
        public override void OnBeginTransitionIn() {
            // Registered before the base call; OnExit clears it again.
            GameScreenManager.ActiveLoadScreen = this;
            base.OnBeginTransitionIn();
            UIManager.Cursor.Hide();
        }
        /// <summary>
        /// Set by RemoveAndTransitionTo; OnExit then leaves the loaded screens out of
        /// GameScreenManager.
        /// </summary>
        private bool LoadAborted = false;
        public override void OnBeginTransitionExit() {
            base.OnBeginTransitionExit();
            SKeyboard.ResetMousePostion();
        }
        public override void OnExit() {
            GameScreenManager.ActiveLoadScreen = null;
            base.OnExit();
            // Screens are added only after this screen exits, in the order they were passed in.
            if (!LoadAborted) {
                for (int i = 0; i < ScreensThatAreLoading.Length; i++) {
                    GameScreenManager.AddScreen(ScreensThatAreLoading[i]);
                }
            }
        }
        public override void RemoveAndTransitionTo(params GameScreen[] screens) {
            // The flag is set before the base call so it is already in place if OnExit runs from
            // within it.
            LoadAborted = true;
            base.RemoveAndTransitionTo(screens);
        }
        #endregion

        #region Tips
        /// <summary>
        /// Parallel to Tips: entry i decides whether tip i may be shown, and AddTip keeps both
        /// lists the same length.
        /// </summary>
        public static List<OutDelegate<bool>> ValidTip = new List<OutDelegate<bool>>();
        /// <summary>
        /// Tips are stored as delegates so text that calls InputManager.GetMap is built when a tip
        /// is picked and shows the current bindings.
        /// </summary>
        public static List<OutDelegate<string>> Tips = new List<OutDelegate<string>>();

        /// <summary>
        /// Each call appends to both lists and nothing clears them, so a second call would list
        /// every tip twice.
        /// </summary>
        public static void InitTips() {
            AddTip(() => { return "[" + InputManager.GetMap("Ability Slot - Archetype") + "] to activate your ship's [Archetype Ability] if it has one. The direction of the flick will determine the ability's result."; });
            AddTip("Your ship can only have one [Archetype Ability] at a time.");
            AddTip(() => { return "Push [" + InputManager.GetMap("Ability Slot - Sage") + "] to activate your [Sage Ability] if you have one."; });
            // Controller-only tip, hidden for keyboard and mouse; the next tip is its keyboard
            // counterpart.
            AddTip("Push [Left Stick] to bring up the [AI Command Menu] when playing in a [Team Scenario Mission].", () => { return InputManager.PrimaryController.Index != SPlayerIndex.KeyboardAndMouse; });
            AddTip(() => { return "Press [" + InputManager.GetMap("Command - Attack Target") + "], [" + InputManager.GetMap("Command - Attack") + "], [" + InputManager.GetMap("Command - Defend") + "], and [" + InputManager.GetMap("Command - Follow") + "] to issue commands to your allies in [Team Scenario Missions]."; }, () => { return InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse; });
            AddTip(() => { return "The [Attack Command] raises the likelyhood that your AI allies will attack [Super Structures] for the next " + 15f + " seconds."; });
            AddTip(() => { return "The [Defend Command] raises the likelyhood that your AI allies will attack other enemy ships for the next " + 15f + " seconds."; });
            AddTip(() => { return "The [Attack My Target Command] raises the likelyhood that your AI allies will attack targeted enemy for the next " + 15f + " seconds."; });
            AddTip(() => { return "The [Follow Command] will make nearby AI allies very likely to follow you for the next " + 10f + " seconds."; });
            AddTip(() => { return "An [Equip Node] can only have one piece of [Primary Equipment] in it a time."; });
            AddTip(() => { return "Equipment marked [Unique] can only be equipped once."; });
            AddTip(() => { return "Equipment marked [Component] can be equipped several times."; });
            AddTip("Abilities with [Red Icons] denote [Hostile Abilities]. When [Disarmed], you will be unable to activate any [Hostile Ability].");
            AddTip("Abilities with [Green Icons] denote [Friendly Abilities].");
            AddTip("[Gemini Beacons] must be placed on a target before [Gemini Beacon Consuming Abilities] can be activated.");
            AddTip("[Payload Abilities] such as rockets and mines, will have a green bar that indicates current payload next to their in game hud icon.");
            AddTip(() => { return "Hold [" + InputManager.GetMap("Dampeners") + "] to apply [Inertial Dampeners]."; });
            AddTip(() => { return "Hold [" + InputManager.GetMap("Afterburners") + "] to activate your [Afterburners]."; });
            AddTip("[Mouse Sensitivity] can be adjusted under the [Game] tab of the [Options Menu].", () => { return InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse; });
            AddTip("[Rotation Acceleration] effects how sharply your ship responds to turn inputs. Found in [Game] tab of [Options Menu].", () => { return InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse && !InputManager.PrimaryController.TwinStickRotation; });
            // Shown only while the Collision Overlay option is 0.
            AddTip("[Collision Overlay] can be turned up to draw precise collision shapes on the environment. Found in [Game] tab of [Options Menu].", () => { return OptionsManager.Numbers["Game"]["Collision Overlay"] == 0; });
            AddTip("In [Scenarios] that allow use of [Auxiliary Bays], you can pick up to 4 additional templates to launch with. You can switch between templates when dead.");
            AddTip("[Duo] type hulls are designed for two local pilots. When binding abilites, scroll down to access player two's binds.");
            AddTip("High heat levels will make maintaining stealth more difficult.");
            AddTip("Taking damage and activating most abilities will make maintaining stealth more difficult.");
            AddTip("Staying behind targets will help maintain stealth.");
            AddTip("[Prebuilt Ships] can not be used in the single player campaign.");
            AddTip("The [Quick Join] multiplayer option will automatically create a match if none are found.");
            AddTip("In [Multiplayer] you can [Call Votes] from the [Pause Screen].");
            AddTip("[Multiplayer] matches will automatically pause if all players are in the [Pause Screen].");
            AddTip("All [Multiplayer Modes] support dropping in/out and host migration.");
            AddTip("Research progress at the end of a mission is determined by amount of plex collected.");
            AddTip("You can only complete a maximum of " + 10 + " research tasks at a time. Make sure to check the shop every so often.");
            // Passed as a plain string, so the mission name is read once, when InitTips runs, not
            // when the tip is shown.
            AddTip("[AI Commands] play a big role in the [" + MissionManager.MOBASolo.Name + "] scenario.");
            AddTip("[Deployable Ability] hud icons have a number denoting how many more active you can have. When you deploy at 0, an existing deployable will be destroyed.");
            AddTip("You can only charge one [Charged Ability] at a time.");
            AddTip("Active waypoints appear as X's on the game map and minimap.");
            AddTip("Your [Current Objective] can be found on the bottom right of the screen.");
            AddTip("You can check the [Bonus Objectives] for a mission in the [Pause Screen] under [Mission Info].");
            AddTip("[Research] is a great way to unlock new schematics. Found in [Shop] under [Lab].");
            AddTip("You can save a loadout of a ship by selecting [Templates] > [Save] from the [Customize Hull Screen].");
            AddTip("The [Rostrum Arcade] is a great way to make quick plex.");
            AddTip("[Prebuilt Ships] are a great way to get started in Scenarios and Multiplayer.");
            AddTip("Equipment unlocked at the end of a mission is based on the ship in your hangar's main bay.");
        }

        /// <summary>
        /// A null predicate becomes one that always returns true.
        /// </summary>
        private static void AddTip(OutDelegate<string> s, OutDelegate<bool> b = null) {
            if (b == null) { b = () => { return true; }; }
            Tips.Add(s);
            ValidTip.Add(b);
        }
        private static void AddTip(string s, OutDelegate<bool> b = null) {
            // Wraps the fixed string in a delegate, so this tip's text never changes after it is
            // added.
            AddTip(() => { return s; }, b);
        }

        /// <summary>
        /// Runs each predicate and builds the text of each passing tip, keeping the order the tips
        /// were added in.
        /// </summary>
        public static List<string> GetAllValidTips() {
            List<string> returnList = new List<string>();
            for (int i = 0; i < Tips.Count; i++) {
                if (ValidTip[i]()) {
                    returnList.Add(Tips[i]());
                }
            }
            return returnList;
        }

        /// <summary>
        /// Picks uniformly among the valid tips, or returns "Loading..." when none pass or InitTips
        /// has not filled the lists.
        /// </summary>
        public static string GetRandomTip() {
            var allValidTips = GetAllValidTips();
            if (allValidTips.Count == 0) {
                return "Loading...";
            }
            return allValidTips[ClientManager.Rand.Next(allValidTips.Count)];
        }
        #endregion
    }
}
