using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.FieldAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Networking;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Input;

namespace CydeTia.GUI
{
    public static class UIManager
    {
        public const string MOUSE_TRAIL = "Mouse Trail";
        public const float MouseTrailOnEase = 0.4f;

        private const int AdditiveKeyOffset = 256;
        public const float AlphaThreshold = 0.00392156862745098039215686274510f;
        public const int MAX_UIRECTS = 10000;

        public const float DPadXScaleThreshold = 0.0275f;
        public static float DPadYScaleThreshold;

        public static float XThreshold;
        public static float YThreshold;

        public static Color BorderColor = new Color(80, 160, 225, 255);
        public static Color BackgroundColor = new Color(8, 17, 24, 127);
        public static Color HightlightColor = new Color(155, 255, 255, 255);

        public static DialogueScreen ActiveDialogue;
        public static DialogueOptionScreen ActiveDialogueOption;
        public static CommentScreen ActiveComment;

        public static UICanvas MainControl;
        public static SortedDictionary<byte, List<UIControl>> AlphaControls;
        public static SortedDictionary<byte, List<UIControl>> AdditiveControls;
        public static Matrix OrthographicViewProjection;
        public static Matrix ViewProjection;

        public static byte ActiveLayerIndex = 0;
        public static Stack<byte> LayersToRemove = new Stack<byte>();

        public static SortedDictionary<byte, List<UIControl>> SpecialDrawControls;

        public static UICursor Cursor;
        public static UITargetReticle TargetReticle;
        public static UIPlayerReticle PlayerReticle;
        public static float CursorSpeed = .0325f;

        public static CircularBuffer<int, VertexUIRect> Buffer;
        public static VertexBuffer MeshBuffer;
        public static IndexBuffer Indices;
        private static VertexBufferBinding[] VertexBufferBindings = new VertexBufferBinding[2];

        public static GraphicsDevice Device;
        public static Effect Effect;

        public static float InverseTextureRatio;
        public static RectangleF SafeArea;
        public static RectangleF ScreenRect = new RectangleF(-1f, 1f, 2f, 2f);

        private static float _AlphaPulseRange;
        public static float AlphaPulseSpeed = 1f;
        private static float _AlphaPulseRangeInverseMinusOne;
        public static float AlphaPulseRange 
        {
            get
            {
                return _AlphaPulseRange;
            }
            set
            {
                _AlphaPulseRange = value * 0.5f;
                _AlphaPulseRangeInverseMinusOne = 1 / (value * 0.5f) - 1;
            }
        }
        public static float AlphaPulseRangeInverseMinusOne
        {
            get { return _AlphaPulseRangeInverseMinusOne; }
        }
        private static float _WaveAlphaRange;
        public static float WaveSpeed = .9f, 
                            WaveAmount = 1.75f;
        private static float _WaveAlphaRangeInverseMinusOne;
        public static float WaveAlphaRange
        {
            get
            {
                return _WaveAlphaRange;
            }
            set
            {
                _WaveAlphaRange = value * 0.5f;
                _WaveAlphaRangeInverseMinusOne =  1 / (value * 0.5f) - 1;
            }
        }
        public static float WaveAlphaRangeInverseMinusOne
        {
            get { return _WaveAlphaRangeInverseMinusOne; }
        }
        private static float _BlindAlphaRange;
        public static float BlindSpeed = 9.5f, 
                            BlindAmount = 750f;
        private static float _BlindAlphaRangeInverseMinusOne;
        public static float BlindAlphaRange
        {
            get
            {
                return _BlindAlphaRange;
            }
            set 
            {
                _BlindAlphaRange = value * 0.5f;
                _BlindAlphaRangeInverseMinusOne = 1 / (value * 0.5f) - 1;
            }
        }
        public static float BlindAlphaRangeInverseMinusOne
        {
            get { return _BlindAlphaRangeInverseMinusOne; }
        }
        
        private static float _NoiseAlphaRange;
        public static float NoiseSpeed = .175f, 
                            NoiseAmount = 1250f;
        private static float _NoiseAlphaRangeInverseMinusOne;
        public static float NoiseAlphaRange
        {
            get 
            { 
                return _NoiseAlphaRange; 
            }
            set
            {
                _NoiseAlphaRange = value * 0.25f;
                _NoiseAlphaRangeInverseMinusOne = 4 / value - 2;
            }
        }
        public static float NoiseAlphaRangeInverseMinusOne
        {
            get { return _NoiseAlphaRangeInverseMinusOne; }
        }
        private static float ElapsedTime = 0;
        public static float RandX = 0, RandY = 0;
        private static float TargetRandX = 0, TargetRandY = 0;

        private static Dictionary<string, UIShadowedLabel> HullLabels;
        public static UIShadowedLabel NullHullLabel;
        public static UIShadowedLabel NullSecondaryLabel;

        public static Dictionary<ErrorMessage, UIShadowedLabel> ErrorLabels;
        public static List<UIShadowedLabel> AbilityNameLabels;
        
        public static UIControl LastCursorOverControl;
        public static float TimeOfLastCursorOver = float.MaxValue;

        public static UIMessageQueue ErrorMessages;
        public static UIMessageQueue AlertMessages;
        public static UIMessageQueue CompletionMessages;

        public static Vector2 TitleSafeScale;

        public static float HangarXAspect = 0.0f;
        public static float HangarYAspect = 0.0f;

        public static Queue<UIControl> PendingCursorOvers = new Queue<UIControl>();
        public static Queue<UIControl> PendingCursorOuts = new Queue<UIControl>();

        public static float MouseTrailEase = 0.0f;

        public static bool RenderWireframes;

        public static bool SliderActive = false;
        public static void Initialize(Game game)
        {
            #region Initialize Variables
            Device = game.GraphicsDevice;

            DPadYScaleThreshold = DPadXScaleThreshold;
            Rectangle titleSafeArea;

            titleSafeArea = Device.Viewport.TitleSafeArea;

            if (ClientManager.AspectRatio < 1.7777778f)
            {
                int prevHeight = titleSafeArea.Height;
                titleSafeArea.Height = (int)((float)titleSafeArea.Height * ClientManager.AspectRatio * ClientManager.InverseDesiredAspectRatio + 0.5f);
                titleSafeArea.Y += (int)(((float)prevHeight - titleSafeArea.Height) * 0.5f + 0.5f);
            }
            else if (ClientManager.AspectRatio > 1.7777778f)
            {
                int prevWidth = titleSafeArea.Width;
                titleSafeArea.Width = (int)((float)titleSafeArea.Width * 1.7777778f * ClientManager.InverseAspectRatio + 0.5f);
                titleSafeArea.X += (int)(((float)prevWidth - titleSafeArea.Width) * 0.5f + 0.5f);
            }

            SafeArea = new RectangleF(-1 + 2 * (float)titleSafeArea.X / (float)Device.Viewport.Width,
                                       1 - 2 * (float)titleSafeArea.Y / (float)Device.Viewport.Height,
                                       2 * (float)titleSafeArea.Width / (float)Device.Viewport.Width,
                                       2 * (float)titleSafeArea.Height / (float)Device.Viewport.Height);


            AlphaControls = new SortedDictionary<byte, List<UIControl>>();
            AlphaControls.Add(0, new List<UIControl>());

            AdditiveControls = new SortedDictionary<byte, List<UIControl>>();
            AdditiveControls.Add(0, new List<UIControl>());
            

            var cameraLookAt = Matrix.CreateLookAt(new Vector3(0,1,0), new Vector3(0,0,0), new Vector3(0,0,-1));
            var cameraPerspective = Matrix.CreateOrthographicOffCenter(-1,1,-1,1, 0f, 2.0f);
            OrthographicViewProjection = Matrix.Multiply(cameraLookAt, cameraPerspective);

            cameraLookAt = Matrix.CreateLookAt(new Vector3(0,2.65f,0), new Vector3(0,0,0), new Vector3(0,0,-1));

            cameraPerspective = Matrix.CreatePerspectiveFieldOfView((float)Math.PI * 0.25f, 1.0f, 0.01f, 10f);

            ViewProjection = Matrix.Multiply(cameraLookAt, cameraPerspective);


            SpecialDrawControls = new SortedDictionary<byte, List<UIControl>>();
            SpecialDrawControls.Add(0, new List<UIControl>());

            MainControl = new UICanvas(null);

            MainControl.UpdateDisplayRect(SafeArea);
            MainControl.AddControlToManager();

            InverseTextureRatio = SpriteSheetManager.UISheet.TextureDimensions.Y / SpriteSheetManager.UISheet.TextureDimensions.X;

            Fonts.Initialize();
            UIThemes.Initialize();

            InitPooledLabels();

            Cursor = new UICursor(BlendType.Additive, "solid", "dashedLine", new Color((int)(HightlightColor.R), (int)(HightlightColor.G), (int)(HightlightColor.B), 200), new Color((int)(HightlightColor.R), (int)(HightlightColor.G), (int)(HightlightColor.B), 200), 0.01f, 0.013f, 16);


            AlphaPulseRange = 0.215f;
            BlindAlphaRange = 0.215f;
            NoiseAlphaRange = 0.135f;
            WaveAlphaRange = 0.275f;

            Effect = game.Content.Load<Effect>("Shaders\\UIRect");

            #endregion

            SetCurrentTechnique();
            var optionsDictionary = OptionsManager.StringChanges["Video"];

            optionsDictionary["UI Noise"] += TechniqueChange;

            #region Init Buffers

            InitBuffer();
            MeshBuffer = new VertexBuffer(game.GraphicsDevice, VertexPosition2D.VertexDeclaration, DrawUtil.UIMeshQuad.Length, BufferUsage.WriteOnly);
            MeshBuffer.SetData(DrawUtil.UIMeshQuad);

            Indices = new IndexBuffer(game.GraphicsDevice, IndexElementSize.ThirtyTwoBits, DrawUtil.QuadIndexInt.Length, BufferUsage.WriteOnly);
            Indices.SetData(DrawUtil.QuadIndexInt);

            #endregion

            #region Initialize Controls

            ImageSequencer.Initialize();

            if (ClientManager.AspectRatio < 1.7777778f)
            {
                HangarXAspect = ClientManager.AspectRatio / 1.7777778f;
                HangarYAspect = HangarXAspect;
            }
            else
            {
                HangarXAspect = 1;
                HangarYAspect = 1;
            }

            TitleSafeScale = GetTitleSafeScaleMultiplier();

            #region Start User/N/A Options

            optionsDictionary = OptionsManager.StringChanges["Video"];
            optionsDictionary[MOUSE_TRAIL] += MouseTrailChange;
            optionsDictionary["UI Wireframes"] += UIWireframeChange;
            #endregion

            #endregion

            DrawUtil.AimGuideBuffer = new CircularBuffer<int, VertexPositionColor>(1000, 5, null, null, 0);

            HandleOptionParams();
            CalculateXYThresholds();
        }

        private static void TechniqueChange(string s)
        {
            SetCurrentTechnique();
        }

        private static void SetCurrentTechnique()
        {
            if (OptionsManager.Strings["Video"]["UI Noise"] == "On")
                Effect.CurrentTechnique = Effect.Techniques["Noise"];
            else
                Effect.CurrentTechnique = Effect.Techniques["Simple"];
        }

        private static void InitBuffer()
        {
            int maxRects = GetMaxUIRects();
            float redundancy = GetRedundancy();

            Buffer = new CircularBuffer<int, VertexUIRect>(maxRects, redundancy, null, null, 0, AdditiveKeyOffset);
            Buffer.GetElementsInDataStructure = (s) =>
            {
                int counter = 0;
                foreach (UIControl c in s)
                {
                    if (c.ShouldDraw())
                        counter += c.UIRectData.Length;                    
                }

                return counter;
            };
        }

        private static void HandleOptionParams()
        {
            var videoDict = OptionsManager.StringChanges["Video"];
            videoDict["Big Buffers"] += (_) =>
                {
                    ResizeBuffer();
                };


        }

        [Conditional("WINDOWS")]
        private static void ResizeBuffer()
        {
            if (Buffer.DataCount == GetMaxUIRects())
                return;


            var currentKeyCache = Buffer.GetPartitionKeys();
            
            InitBuffer();

            for (int ij = 0; ij < currentKeyCache.Count; ij++)
            {
                if (!Buffer.HasPartition(currentKeyCache[ij]))
                    Buffer.AddPartition(currentKeyCache[ij]);
            }

            foreach (var i in AlphaControls.Keys)
            {
                Buffer.Add(AlphaControls[i], i);
                Buffer.Add(AdditiveControls[i], i + AdditiveKeyOffset);
            }

            Buffer.CommitChanges();
        }

        private static int GetMaxUIRects() 
        {
#if WINDOWS
            var useLargeBuffer = OptionsManager.Strings["Video"]["Big Buffers"] == "On";

            return useLargeBuffer ? MAX_UIRECTS + (MAX_UIRECTS / 4) : MAX_UIRECTS;
#else
            return MAX_UIRECTS;
#endif
        }

        private static int GetRedundancy()
        {
            var useLargeBuffer = OptionsManager.Strings["Video"]["Big Buffers"] == "On";

            return useLargeBuffer ? 3 : 2;
        }

        public static void InitPooledLabels()
        {
            ResetHullLabels();

            NullHullLabel = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, DrawUtil.TargetReticleGreen, DrawUtil.TargetReticleGreen, "", false, 0.0f, 0.0f, null);
            NullSecondaryLabel = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, DrawUtil.TargetReticleGreen, DrawUtil.TargetReticleGreen, "", false, 0.0f, 0.0f, null);

            ErrorLabels = new Dictionary<ErrorMessage, UIShadowedLabel>(ErrorMessageEqualityComparer.Default);
            AddErrorLabel(ErrorMessage.AbilityDisarmed, "Cannot Activate Ability: Disarmed.");
            AddErrorLabel(ErrorMessage.AbilityInsufficientEnergy, "Cannot Activate Ability: Insufficient Energy.");
            AddErrorLabel(ErrorMessage.AbilityInsufficientHeat, "Cannot Activate Ability: Insufficient Heat.");
            AddErrorLabel(ErrorMessage.AbilityInsufficientHull, "Cannot Activate Ability: Insufficient Hull.");
            AddErrorLabel(ErrorMessage.AbilityInsufficientShields, "Cannot Activate Ability: Insufficient Shields.");
            AddErrorLabel(ErrorMessage.AbilityMissionDisabled, "Cannot Activate Ability: Currently Disabled for this Mission.");
            AddErrorLabel(ErrorMessage.AbilityOnCooldown, "Cannot Activate Ability: On Cooldown.");
            AddErrorLabel(ErrorMessage.AbilityOverheatProtection, "Cannot Activate Ability: Overheat Prevention.");
            AddErrorLabel(ErrorMessage.AbilityOverloadProtection, "Cannot Activate Ability: Overload Prevention.");
            AddErrorLabel(ErrorMessage.AbilityPayloadExhausted, "Cannot Activate Ability: Payload Exhausted.");
            AddErrorLabel(ErrorMessage.AbilitySystemsDisabled, "Cannot Activate Ability: Systems Disabled.");
            AddErrorLabel(ErrorMessage.AbilityAlreadyCharging, "Cannot Activate Ability: Other Ability Charging.");
            AddErrorLabel(ErrorMessage.AbilityNoTargetsFound, "Cannot Activate Ability: No Target(s) Found.");
            AddErrorLabel(ErrorMessage.AbilityMustHaveTarget, "Cannot Activate Ability: Must Have Target.");
            AddErrorLabel(ErrorMessage.AbilityTargetOutOfRange, "Cannot Activate Ability: Target Out Of Range.");
            AddErrorLabel(ErrorMessage.AbilityShieldsDisabled, "Cannot Activate Ability: Shields Disabled.");
            AddErrorLabel(ErrorMessage.AbilityInsufficientBeaconsInRange, "Cannot Activate Ability: Insufficient Beacons In Range.");
            AddErrorLabel(ErrorMessage.AbilityInsufficientBeaconsOnTarget, "Cannot Activate Ability: Insufficient Beacons On Target.");
            AddErrorLabel(ErrorMessage.AbilityMustBeRunningHot, "Cannot Activate Ability: Must Be Running Hot.");
            AddErrorLabel(ErrorMessage.AbilityMustBeOvercharged, "Cannot Activate Ability: Must Be Overcharged.");
            AddErrorLabel(ErrorMessage.AbilityCannotTargetAttachedEntity, "Cannot Activate Ability: Cannot Target Attached Entity.");
            AddErrorLabel(ErrorMessage.AbilityHullMustBeBelowCertainThreshold, "Cannot Activate Ability: Hull Must Be Below Certain Threshold.");
            AddErrorLabel(ErrorMessage.AbilityDeploymentObstructed, "Cannot Activate Ability: Deployment Obstructed.");
            AddErrorLabel(ErrorMessage.AbilityDeploymentPriorityProtection, "Cannot Activate Ability: Would Destroy Higher Priority Deployable.");
            AddErrorLabel(ErrorMessage.AbilityCannotDetonateAtThisTime, "Cannot Activate Ability: Cannot Detonate At This Time.");
            AddErrorLabel(ErrorMessage.AbilityCannotReleaseAtThisTime, "Cannot Activate Ability: Cannot Release At This Time.");
            AddErrorLabel(ErrorMessage.AbilityNoValidHologramFound, "Cannot Activate Ability: No Valid Hologram Found.");
            AddErrorLabel(ErrorMessage.AbilityAlreadyActive, "Cannot Activate Ability: Already Active.");
            AddErrorLabel(ErrorMessage.AbilityCruiserStrike, "Cannot Activate Ability: Only " + CruiserStrike.MaxActivePerFaction + " Cruiser Strikes Per Faction Can Be Active At A Time.");
            AddErrorLabel(ErrorMessage.AbilityInsufficientChroneons, "Cannot Activate Ability: Insufficient Chroneons.");
            AddErrorLabel(ErrorMessage.AbilityWouldHaveNoEffect, "Cannot Activate Ability: Would have no effect.");
            AddErrorLabel(ErrorMessage.AbilitySageDisable, "Cannot Activate Ability: Sage Abilities Locked.");

            AbilityNameLabels = new List<UIShadowedLabel>(AbilityManager.Abilities.Count);

            for (int i = 0; i < AbilityManager.Abilities.Count; i++)
            {
                AbilityNameLabels.Add(new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, Color.Red, Color.Red, "[" + AbilityManager.Abilities[i].Name + "]", false, null));
            }
        }


        private static void ResetHullLabels()
        {
            HullLabels = new Dictionary<string, UIShadowedLabel>(HullManager.Hulls.Count);
            for (int i = 0; i < HullManager.Hulls.Count; i++)
            {
                if (!HullLabels.ContainsKey(HullManager.Hulls[i].Name))
                    HullLabels.Add(HullManager.Hulls[i].Name, new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, DrawUtil.TargetReticleGreen, DrawUtil.TargetReticleGreen, HullManager.Hulls[i].Name, false, 0.0f, 0.0f, null));
            }
        }

        public static UIShadowedLabel GetPooledHullLabel(string name)
        {
            if (!HullLabels.Keys.Contains(name))
                HullLabels.Add(name, new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, DrawUtil.TargetReticleGreen, DrawUtil.TargetReticleGreen, name, false, 0.0f, 0.0f, null));

            return HullLabels[name];
        }

        private static void AddErrorLabel(ErrorMessage errorType, string message)
        {
            ErrorLabels.Add(errorType, new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, Color.Red, Color.Red, message, false, null));
        }
        
        public static void Update()
        {
            if (Cursor.IsActive)
            {
                Cursor.RemoveControlFromManager();
                Cursor.AddControlToManager();
                Cursor.UpdatePosition();
            }

            RemoveEmptyLayers();

            foreach (var k in AlphaControls.Keys)
            {
                for (int i = 0; i < AlphaControls[k].Count; i++)
                    AlphaControls[k][i].Update();

                for (int i = 0; i < AdditiveControls[k].Count; i++)
                    AdditiveControls[k][i].Update();
            }


            foreach (var k in AlphaControls.Keys)
            {
                Buffer.Add(AlphaControls[k], k);
                Buffer.Add(AdditiveControls[k], k + AdditiveKeyOffset);
            }

            Buffer.CommitChanges();

            if (Cursor.IsActive)
            {
                DoDPadLogic();
                DoLeftStickLogic();

                MainControl.CheckCursorCollision(ref Cursor.Position);

                while (PendingCursorOuts.Count > 0)
                    OnCursorOut(PendingCursorOuts.Dequeue());

                while (PendingCursorOvers.Count > 0)
                    OnCursorOver(PendingCursorOvers.Dequeue(), true);
            }
            
            if (LastCursorOverControl != null && LastCursorOverControl.IsActive)
            {
                if (Cursor.TargetHighlightRect != null)
                    Cursor.TargetHighlightRect = LastCursorOverControl.DisplayRectangle;
            }
        }

        private static void DoDPadLogic()
        {
            float CONE_ANGLE = MathUtil.Degrees89;
            const float DIR_POW = 1.0f;

            var dPad = InputManager.UIController.Buttons;

            Vector2 direction;

            if (dPad.Up.State == ButtonWrapperState.JustReleased && SKeyboard.UpPressTime < SKeyboard.PressThreshold)
            {
                direction = new Vector2();
                direction.Y = 1;
                MoveCursorToControlInDirection(direction, CONE_ANGLE, DIR_POW, EdgeType.Top);
            }
            else if (dPad.Down.State == ButtonWrapperState.JustReleased && SKeyboard.DownPressTime < SKeyboard.PressThreshold)
            {
                direction = new Vector2();
                direction.Y = -1;
                MoveCursorToControlInDirection(direction, CONE_ANGLE, DIR_POW, EdgeType.Bottom);

            }
            else if (dPad.Left.State == ButtonWrapperState.JustReleased)
            {
                direction = new Vector2();
                direction.X = -1;
                MoveCursorToControlInDirection(direction, CONE_ANGLE, DIR_POW, EdgeType.Left);
            }
            else if (dPad.Right.State == ButtonWrapperState.JustReleased)
            {
                direction = new Vector2();
                direction.X = 1;
                MoveCursorToControlInDirection(direction, CONE_ANGLE, DIR_POW, EdgeType.Right);
            }
        }
        
        private static void DoLeftStickLogic()
        {
            if (InputManager.UIController.Index == SPlayerIndex.KeyboardAndMouse)
            {
                Cursor.SetCursorAlphas(1f);

                Cursor.SetPosition(Cursor.Position.X + SKeyboard.MouseDelta.X * OptionsManager.Numbers["Game"]["UI Mouse Sensitivity"],
                                    Cursor.Position.Y + SKeyboard.MouseDelta.Y * OptionsManager.Numbers["Game"]["UI Mouse Sensitivity"] * ClientManager.AspectRatio, true);
                return;
            }

            Cursor.SetCursorAlphas(0f);

            float CONE_ANGLE = MathUtil.Degrees80;
            const float DIR_POW = 3.0f;

            var lStick = InputManager.UIController.Buttons;

            if (lStick.LeftStickFlick.State == ButtonWrapperState.JustPressed)
            {
                var direction = lStick.LeftStickFlick.Direction;
                direction.Normalize();

                MoveCursorToControlInDirection(direction, CONE_ANGLE, DIR_POW, GetJoystickAutoTransition(direction, lStick.LeftStickFlickElapsedInterval));
                return;
            }
            else
            {
                Cursor.Idle = true;
            }
        }

        private static void MoveCursorToControlInDirection(Vector2 direction, float coneAngle, float dirPower, EdgeType? edge = null)
        {

            UIControl selectedControl = null;
            float nearest = float.MaxValue;
            float dotThreshold = (float)Math.Cos(coneAngle);

            var pos = (LastCursorOverControl == null || !LastCursorOverControl.DisplayRectangle.Intersects(Cursor.Position)) ? Cursor.Position : LastCursorOverControl.DisplayRectangle.GetPointOnRectClosestToRay(Cursor.Position, direction, false);

            if (direction != Vector2.Zero)
            {
                foreach (var i in AlphaControls.Keys)
                {
                    for (int j = 0; j < AdditiveControls[i].Count; j++)
                        selectedControl = FindSelectedControl(pos, direction, AdditiveControls[i][j], selectedControl, ref nearest, dotThreshold, dirPower);

                    for (int j = 0; j < AlphaControls[i].Count; j++)
                        selectedControl = FindSelectedControl(pos, direction, AlphaControls[i][j], selectedControl, ref nearest, dotThreshold, dirPower);

                    if (selectedControl != null)
                    {
                        Cursor.SetPosition(selectedControl.DisplayRectangle.CenterX, selectedControl.DisplayRectangle.CenterY, false);
                        Cursor.SetToolTipTimes(0.0f);
                    }

                }
            }

            if (!SliderActive && selectedControl == null && edge != null && GameScreenManager.ActivePopUp != null && OptionsManager.Strings["Game"]["Auto UI Transition"] == "On" && GameScreenManager.ActivePopUp.TransitionEdges.Contains(edge.Value))
            {
                GameScreenManager.ActivePopUp.Back(true);
                GameScreenManager.ActivePopUp.OnExitLogic += ResetCursorOvers;
            }
        }

        private static UIControl FindSelectedControl(Vector2 pos, Vector2 direction, UIControl currentControl, UIControl closestControl, ref float nearest, float dotThreshold, float dirPower)
        {
            float dot;

            Vector2 diff;

            if (GameScreenManager.CanRecieveCursorInput(currentControl))
            {
                if (currentControl.OwningScreen == null || currentControl.OwningScreen.TransitionState == GameStateManagement.Enums.ScreenTransitionState.Active)
                {
                    if (currentControl.AlphaMultiplier != 0 && currentControl.DisplayRectangle.Size.X > DPadXScaleThreshold && currentControl.DisplayRectangle.Size.Y > DPadYScaleThreshold)
                    {
                        if (currentControl.DisplayRectangle.Intersects(Cursor.Position)) //Discard if already selected, continue deeper
                            return closestControl;

                        diff = currentControl.DisplayRectangle.GetPointOnRectClosestToRay(pos, direction, true) - pos;

                        dot = direction.X * diff.X + direction.Y * diff.Y;
                        float magnitude = diff.Length();
                        dot /= Math.Max(magnitude, MathUtil.Epsilon);

                        if(magnitude > 0 && dot <= dotThreshold)
                            return closestControl;  //Control is outside searching cone, return current

                        dot = (float)Math.Max(dot, 0);

                        var compare = magnitude / Math.Max((float)Math.Pow(dot, dirPower), MathUtil.Epsilon);

                        if (compare <= nearest)
                        {
                            nearest = compare;
                            closestControl = currentControl;
                        }
                    }
                }
            }

            return closestControl;
        }

        private static EdgeType? GetJoystickAutoTransition(Vector2 direction, float timeHeld)
        {
            if (timeHeld > 0.0500f || OptionsManager.Strings["Game"]["Auto UI Transition"] != "On")
                return null;

            float angle = (float)Math.Atan2(direction.Y, direction.X);

            if (MathUtil.IsBetween(angle, -MathHelper.PiOver4, MathHelper.PiOver4))
                return EdgeType.Right;

            if (MathUtil.IsBetween(angle, MathHelper.PiOver4, (3 * MathHelper.PiOver4)))
                return EdgeType.Top;

            if (MathUtil.IsBetween(angle, (-3 * MathHelper.PiOver4), (-MathHelper.PiOver4)))
                return EdgeType.Bottom;

            return EdgeType.Left;
        }

        public static void Draw()
        {
            ElapsedTime += ClientManager.GameTimeSeconds;
            if (ElapsedTime >= NoiseSpeed)
            {
                TargetRandX = (float)ClientManager.Rand.NextDouble();
                TargetRandY = (float)ClientManager.Rand.NextDouble();
                ElapsedTime -= NoiseSpeed;
            }
            RandX = MathHelper.Lerp(RandX, TargetRandX, (ElapsedTime / NoiseSpeed));
            RandY = MathHelper.Lerp(RandY, TargetRandY, (ElapsedTime / NoiseSpeed));

            foreach (var k in AlphaControls.Keys)
            {
                DrawSpecialCase(k, BlendType.Alpha);

                Device.Indices = Indices;
                Device.BlendState = BlendState.NonPremultiplied;
                Device.DepthStencilState = DepthStencilState.None;
                Device.RasterizerState = RasterizerState.CullCounterClockwise;

                Effect.Parameters["ColorMap"].SetValue(SpriteSheetManager.UISheet.Texture);
                Effect.Parameters["Time"].SetValue(ClientManager.TotalGameTimeSeconds);
                Effect.Parameters["BlindSpeed"].SetValue(BlindSpeed);
                Effect.Parameters["BlindAmount"].SetValue(BlindAmount);
                Effect.Parameters["BlindAlphaRangeInverseMinusOne"].SetValue(BlindAlphaRangeInverseMinusOne);
                Effect.Parameters["BlindAlphaRange"].SetValue(BlindAlphaRange);
                Effect.Parameters["WaveSpeed"].SetValue(WaveSpeed);
                Effect.Parameters["WaveAmount"].SetValue(WaveAmount);
                Effect.Parameters["WaveAlphaRange"].SetValue(WaveAlphaRange);
                Effect.Parameters["WaveAlphaRangeInverseMinusOne"].SetValue(WaveAlphaRangeInverseMinusOne);
                Effect.Parameters["AlphaMultiplier"].SetValue(((float)Math.Sin(AlphaPulseSpeed * ClientManager.TotalGameTimeSeconds) + AlphaPulseRangeInverseMinusOne) * AlphaPulseRange);
                
                Effect.Parameters["AlphaPulseRangeOffset"].SetValue(AlphaPulseRange);
                Effect.Parameters["NoiseAmount"].SetValue(NoiseAmount);
                Effect.Parameters["NoiseAlphaRange"].SetValue(NoiseAlphaRange);
                Effect.Parameters["NoiseAlphaRangeInverseMinusOne"].SetValue(NoiseAlphaRangeInverseMinusOne);
                Effect.Parameters["RandX"].SetValue(RandX);
                Effect.Parameters["RandY"].SetValue(RandY);
                Effect.CurrentTechnique.Passes[0].Apply();
                Buffer.DrawInstancedPartition(MeshBuffer, k);// Draw Alpha

                Device.BlendState = BlendState.Additive;
                Buffer.DrawInstancedPartition(MeshBuffer, k + AdditiveKeyOffset);           // Draw Additive

                DrawSpecialCase(k, BlendType.Additive);
            }
        }

        public static void DrawSpecialCase(byte layerIndex, BlendType blend)
        {
            if (!SpecialDrawControls.Keys.Contains(layerIndex))
                return;

            if (SpecialDrawControls[layerIndex].Count == 0)
                return;

            for (int i = 0; i < SpecialDrawControls[layerIndex].Count; i++)
            {
                if (SpecialDrawControls[layerIndex][i].Blend == blend)
                    SpecialDrawControls[layerIndex][i].DrawSpecialCase();
            }
        }

        public static void OnSelect(UIControl control)
        {
            if (control.OnSelectLogic != null)
                AudioManager.PlaySound(SBType.UI, "select");
            else if (control.OnInspectionLogic != null)
                AudioManager.PlaySound(SBType.UI, "infoSelect");

            InputManager.UIController.Buttons.A.JustReleased = 0;
        }

        public static void OnInspection(UIControl control)
        {
            if (control.OnInspectionLogic != null)
                AudioManager.PlaySound(SBType.UI, "infoSelect");
            else
                AudioManager.PlaySound(SBType.UI, "infoUnavailable");

            InputManager.UIController.Buttons.Y.JustReleased = 0;
        }

        public static void OnCursorOver(UIControl control, bool playSound = true)
        {
            if (playSound)
                AudioManager.PlaySound(SBType.UI, "cursorOver");
            
            LastCursorOverControl = control;
            Cursor.TargetHighlightRect = control.DisplayRectangle;
            Cursor.UpdateLineBoundaryRect(control.DisplayRectangle);
            TimeOfLastCursorOver = ClientManager.TotalGameTimeSeconds;

            if (control.OnCursorOverDelegate != null)
                control.OnCursorOverDelegate();
        }

        public static void ForcedCursorOver(UIControl control)
        {
            control.CursorWasOverPreviousFrame = 1;
            control.OnCursorOver(false);
            OnCursorOver(control, false);

        }

        public static void OnCursorOut(UIControl control)
        {
            if (control.OwningScreen != null || control.ForceCursorBoundRect())
            {
                //Reset Reticle Extents to Total Screen if we arent moving to another control
                if (TimeOfLastCursorOver != ClientManager.TotalGameTimeSeconds && GameScreenManager.CanRecieveCursorInput(control))
                {
                    Cursor.TargetHighlightRect = null;
                    Cursor.UpdateLineBoundaryRect(RectangleF.Zero);
                }

                if (control.OnCursorOutDelegate != null)
                    control.OnCursorOutDelegate();
            }
        }

        public static void AddCompletionMessage(string message, FloatDelegate barProgressLogic = null, float completionAmount = 0.0f, string secondaryMessage = null, string cue = null, SBType soundBank = SBType.KillStreaks)
        {
            if (CompletionMessages != null && CompletionMessages.CanAddMessage())
                CompletionMessages.AddMessage(message, barProgressLogic, completionAmount, secondaryMessage, cue, soundBank);
        }

        public static void AddAlertMessage(string message, FloatDelegate barProgressLogic = null, float completionAmount = 0.0f, string secondaryMessage = null, string cue = null, SBType soundBank = SBType.KillStreaks)
        {
            if (AlertMessages != null && AlertMessages.CanAddMessage())
                AlertMessages.AddMessage(message, barProgressLogic, completionAmount, secondaryMessage, cue, soundBank);
        }

        public static void AddErrorMessage(string message, FloatDelegate barProgressLogic = null, float completionAmount = 0.0f, string secondaryMessage = null, string cue = null, SBType soundBank = SBType.KillStreaks)
        {
            if (ErrorMessages != null && ErrorMessages.CanAddMessage())
                ErrorMessages.AddMessage(message, barProgressLogic, completionAmount, secondaryMessage, cue, soundBank);
            
        }

        public static byte AddNewLayer()
        {
            ActiveLayerIndex = GetHighestLayer();

            if (ActiveLayerIndex == byte.MaxValue)
                throw new ArgumentOutOfRangeException("Unable to create a new UI Layer.");

            ActiveLayerIndex++;

            AlphaControls.Add(ActiveLayerIndex, new List<UIControl>());
            AdditiveControls.Add(ActiveLayerIndex, new List<UIControl>());

            Buffer.AddPartition(ActiveLayerIndex);
            Buffer.AddPartition(ActiveLayerIndex + AdditiveKeyOffset);
            

            SpecialDrawControls.Add(ActiveLayerIndex, new List<UIControl>());

            return ActiveLayerIndex;
        }

        private static void RemoveEmptyLayers()
        {
            foreach (var i in AlphaControls.Keys)
            {
                if (i == 0)
                    continue;

                if (AlphaControls[i].Count + AdditiveControls[i].Count == 0)
                    LayersToRemove.Push(i);
            }

            for (int i = LayersToRemove.Count - 1; i >= 0; i--)
                RemoveLayer(LayersToRemove.Pop());

        }

        public static void RemoveLayer(byte layerIndex)
        {
            if (layerIndex == 0)
                return;

            if (AlphaControls.Keys.Contains<byte>(layerIndex))
            {
                bool cursorActive = Cursor.IsActive;
                
                for (int i = AlphaControls[layerIndex].Count - 1; i >= 0; i--)
                    AlphaControls[layerIndex][i].RemoveControlFromManager();

                for (int i = AdditiveControls[layerIndex].Count - 1; i >= 0; i--)
                    AdditiveControls[layerIndex][i].RemoveControlFromManager();
                

                AlphaControls.Remove(layerIndex);
                AdditiveControls.Remove(layerIndex);
                Buffer.RemovePartition(layerIndex);
                Buffer.RemovePartition(layerIndex + AdditiveKeyOffset);
                SpecialDrawControls.Remove(layerIndex);

                ActiveLayerIndex = GetHighestLayer();

                if (cursorActive)
                    Cursor.AddControlToManager();

            }
        }

        private static byte GetHighestLayer()
        {
            return (byte)(AlphaControls.Keys.Count > 0 ? AlphaControls.Keys.Last() : 0);
        }

        public static Vector2 ScaleToIgnoreAspectRatio(Vector2 scale)
        {
            return new Vector2(scale.X, scale.Y * ClientManager.AspectRatio);
        }

        private static Vector2 GetTitleSafeScaleMultiplier()
        {
            float scale = Math.Min(SafeArea.Size.X, SafeArea.Size.Y);
            scale *= .5f;

            return new Vector2(scale, scale);
        }


        public static RectangleF ClipToTitleSafe(RectangleF rect)
        {
            return rect.GetIntersectionRect(SafeArea);
        }

        public static RectangleF UniformScaleToFitTitleSafe(RectangleF rect)
        {
            var clippedRect = ClipToTitleSafe(rect);

            float disRatioX = clippedRect.Size.X / Math.Max(rect.Size.X, MathUtil.Epsilon);
            float disRatioY = clippedRect.Size.Y / Math.Max(rect.Size.Y, MathUtil.Epsilon);

            float minRatio = Math.Min(disRatioX, disRatioY);

            rect.ScaleFromCenter(minRatio, minRatio);

            return rect;
        }

        public static RectangleF GetDisplayRectForTexture(Texture2D texture, float borderWidth, float scaleMultiplier = 1.0f)
        {
            RectangleF pixelRect = new RectangleF();

            pixelRect.Size.X = (float)texture.Width / (float)Device.Viewport.Width * 2;
            pixelRect.Size.X += borderWidth * 2 * ClientManager.InverseAspectRatio;
            pixelRect.Size.Y = (float)texture.Height / (float)Device.Viewport.Height * 2;
            pixelRect.Size.Y += borderWidth * 2;

            pixelRect.Size *= scaleMultiplier;

            float sizeDivide = 1.0f;

            if (pixelRect.Size.X > 2f)
            {
                sizeDivide = 2.0f / pixelRect.Size.X;
            }

            if (pixelRect.Size.Y > 2f)
            {
                sizeDivide = Math.Min(sizeDivide, 2.0f / pixelRect.Size.Y);
            }

            pixelRect.Size *= sizeDivide;

            pixelRect.Position.X = -pixelRect.Size.X / 2;
            pixelRect.Position.Y = pixelRect.Size.Y / 2;

            return pixelRect;
        }

        public static string RemoveInvalidGlyphs(this string s)
        {
            var arr = s.ToCharArray();
            string final = "";
            for (int i = 0; i < arr.Length; i++)
            {
                int ind = arr[i] - 32;
                if (ind >= UIThemes.Standard.Font.Sequence.Count || ind < 0)
                {
                    continue;
                }

                final = final + arr[i];
            }

            return final;
        }

        public static void RespondToGraphicChange()
        {
            Fonts.Refresh();

            foreach (var k in AlphaControls.Keys)
            {
                for (int i = 0; i < AlphaControls[k].Count; i++)
                {
                    var ui = AlphaControls[k][i];
                    ui.Refresh();
                }
            }

            foreach (var k in AdditiveControls.Keys)
            {
                for (int i = 0; i < AdditiveControls[k].Count; i++)
                {
                    var ui = AdditiveControls[k][i];
                    ui.Refresh();
                }
            }

            foreach (var k in HullLabels.Keys)
            {

                HullLabels[k].Refresh();            

            }

            foreach (var k in ErrorLabels.Keys)
            {

                ErrorLabels[k].Refresh();

            }

            CalculateXYThresholds();
        }

        public static void ResetCursorOvers()
        {
            foreach (var k in AlphaControls.Keys)
            {
                for (int i = 0; i < AlphaControls[k].Count; i++)
                {
                    var ui = AlphaControls[k][i];
                    ui.CursorWasOverPreviousFrame = 0;
                }

                for (int i = 0; i < AdditiveControls[k].Count; i++)
                {
                    var ui = AdditiveControls[k][i];
                    ui.CursorWasOverPreviousFrame = 0;
                }
            }

            Cursor.TargetHighlightRect = null;
            LastCursorOverControl = null;
        }

        public static void CalculateXYThresholds()
        {
            XThreshold = PostProcessManager.FullResPixelOffset.X * 0.5f;
            YThreshold = PostProcessManager.FullResPixelOffset.Y * 0.5f;
        }

        public static void DrawHullPreview(ushort hullId)
        {
            var tint = DrawUtil.ArchetypeTints[HullManager.Hulls[hullId].Archetype];
            
            var colorScales = 
                new Dictionary<Color, float>()
                {
                    { Color.Multiply(tint, 0.625f), 1.00f},
                    { tint, .98f}
                };

            foreach (var c in colorScales.Keys)
            {
                var rect = RectangleF.ScreenRect.ScaleFromCenter(colorScales[c], colorScales[c]);
                var wire = new UIDynamicWireframe(Alignment.Stretch, BlendType.Alpha, c, c, HullManager.Hulls[hullId].Model.Model, false,
                                                    new Vector3(0.0f, 0.0f, 0.0f),
                                                     Vector3.Zero,
                                                    false, false, RasterizerState.CullCounterClockwise, "Solid", HullManager.Hulls[hullId].Model.OriginalTransforms);
                wire.UpdateDisplayRect(rect);
                wire.DrawSpecialCase();
            }
        }

        public static void MouseTrailChange(string state)
        {
            if (Cursor == null)
                return;

            if (state == "On")
                Cursor.EnableTrail();
            else
                Cursor.DisableTrail();
        }
        public static void UIWireframeChange(string state)
        {
            UIManager.RenderWireframes = state == "On";
        }

        public static void Unload()
        {
            foreach (var k in AlphaControls.Keys)
            {
                //Remove all but the background
                while (AlphaControls[k].Count > ((k == 0) ? 1 : 0))
                    AlphaControls[k][AlphaControls[k].Count - 1].RemoveControlFromManager();

                while (AdditiveControls[k].Count > 0)
                    AdditiveControls[k][AdditiveControls[k].Count - 1].RemoveControlFromManager();
            }

            TargetReticle.TargetUID = 0;
            TargetReticle.SetOwner(null);
            PendingCursorOuts.Clear();
            PendingCursorOvers.Clear();
            LastCursorOverControl = null;
            ErrorMessages = null;
            AlertMessages = null;
            CompletionMessages = null;
            ResetHullLabels();
            ImageSequencer.Unload();

            if (ActiveDialogue != null)
                GameScreenManager.ImmediateRemoveScreen(ActiveDialogue);

            if (ActiveComment != null)
                GameScreenManager.ImmediateRemoveScreen(ActiveComment);
        }
    }
}
