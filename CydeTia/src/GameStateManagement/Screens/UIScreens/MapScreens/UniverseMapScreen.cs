/*
 * Runs the interactive star map. It builds rings, spiral clipways, polar grids and node meshes
 * from MapManager data, and lets the player truck, orbit, roll and zoom an orbit camera whose
 * target doubles as the map cursor, which is pulled toward the nearest unlocked mission node.
 * Selecting a node builds a route of clip nodes from the player's node to it and opens a side
 * panel listing that node's missions; confirming a mission starts the travel animation. During
 * travel the universe spins about Y each frame while the player marker keeps a fixed world
 * direction, with its radius interpolated between route nodes, so the rotating clipways carry it
 * from ring to ring. When the route ends, the chosen mission's next screen is queued and this
 * screen and its parent are removed; Load must run first, because Update, Draw and Unload all use
 * the primitives, node lists and clip-node tables it creates.
 */
#region Using Statements

using CydeTia.GUI.Controls;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay;
using CydeTia.GUI;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Audio;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Input.Keyboards;
using CydeTia.GameStateManagement.Enums;

using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;

using CydeTia.Graphics.ThreeDimensional.LineSystem;

#endregion

namespace CydeTia.GameStateManagement.Screens.UIScreens.MapScreens
{
	/// <summary>
	/// Screen for navigating between mission nodes (stations).
	/// </summary>
	public class UniverseMapScreen : UIGameScreen
	{
		#region Fields

        /// <summary>
        /// Width of each ring band and of the lines from the origin to the cursor and the player;
        /// the axis cylinders use 0.75 × this value as their radius.
        /// </summary>
        private const float RingWidth = 0.0175f;
        private const float LineThickness = 0.01f;
        /// <summary>
        /// In this class the value only scales the mouse-wheel delta into zoom input in
        /// HandleInput.
        /// </summary>
        private const float FresnelPower = 2.5f;
        private const float FresnelExtremaPower = 30f;

        private const float CursorScale = 0.06f;

        private const float TravelPathWidth = 0.0175f;

        /// <summary>
        /// Number of outward and of inward clipways built between each pair of neighbouring rings.
        /// Their start angles step by π from 0, so a value of 2 places them at 0 and π.
        /// </summary>
        private const int NumInwardClipPerRing = 2;

        private const float RingAlpha = 0.825f;

        /// <summary>
        /// Alpha for clipways that pass through mission nodes. The same value is also the ease rate
        /// for the theta bar in Update and the keyboard trucking dead zone in HandleInput.
        /// </summary>
        private const float MissionClipAlpha = 0.1f;
        private const float NoMissionClipAlpha = 0.225f;

        private static Vector3 SolidColor = new Vector3(0f, 0f, 0f);
        private static Vector3 NodeCompleteColor = new Vector3(.5f, 1f, .5f);
        private static Vector3 OutlineColor = new Vector3(0.3333f, 1f, 1f);
        private static Vector3 PlayerColor = new Vector3(1f, 0f, 0f);

		/// <summary>
		/// World scale of every node mesh. It also sets the highlight reach in
		/// DoCursorHighlightLogic and the cursor radius while a node is highlighted (2 ×
		/// NodeScale).
		/// </summary>
		public static float NodeScale = 0.05f;
        
        private static Vector3 TravelPathColor = PlayerColor;

        /// <summary>
        /// Used as several ratios: the half-length of the horizontal axes relative to the first
        /// ring radius, the distance under which the player counts as reaching the next route node,
        /// and the left inset of the theta graphic.
        /// </summary>
        private const float ClipwayWidthRatio = 0.25f;
        /// <summary>
        /// Angle swept by every clipway; the two clip nodes of any clipway sit this far apart in
        /// angle, ahead for mission and outward clipways and behind for inward ones.
        /// </summary>
        private static readonly float ClipwayThetaDelta = 3.1414928f;

        /// <summary>
        /// Rotation about Y by Rotation, rebuilt every Update. Its transpose undoes the spin when
        /// the theta bar reads the cursor's angle.
        /// </summary>
        private Matrix UniverseMatrix = Matrix.Identity;
        /// <summary>
        /// Radians added to Rotation per unit of ClientManager.TS while RotationActive;
        /// PassedNextTravelNode uses one such step as its angular tolerance.
        /// </summary>
        private static float UniverseRotationVel = 0.04f;

        private const float RollEase = 0.05f;
        private const float TruckEase = 1f;
        private const float OrbitEase = 0.05f;
        private const float ZoomEase = 0.05f;

        /// <summary>
        /// Seconds a mouse button may be held before its release stops counting as a click; the
        /// hold timers add ClientManager.GameTimeSeconds each frame.
        /// </summary>
        private const float HoldTimeThreshold = 0.3333f / 1f;

        private UIBar RadiusBar;
        private UIBar ThetaBar;

        /// <summary>
        /// Nearest mission node within reach of the cursor, or null. Only DoCursorHighlightLogic
        /// sets it, and HandleInput reads it when the select button is released.
        /// </summary>
        private MissionNode HighlightedNode;
        private UIShadowedLabel HighlightedNodeName;

        private bool NameTagsActive = false;
        /// <summary>
        /// One world-space label per unlocked node. SortNameTagsByDistance reorders this list, so
        /// its indices do not follow MissionNodes.
        /// </summary>
        private List<UIWorldCanvas> NameTags = new List<UIWorldCanvas>();

        private UIScrollText MissionDescription;

        /// <summary>
        /// Zero-scale node at the world origin that anchors the lines drawn to the cursor and to
        /// the player.
        /// </summary>
        private IANode Origin;

        /// <summary>
        /// Segment counts for each clipway spiral, along the sweep and around the tube. Travel
        /// sectors reuse the first with four sides.
        /// </summary>
        private int RadialClipDivs = 80;
        private int CylinderClipDivs = 12;

        /// <summary>
        /// Colour and alpha gradient stops for the background orb; DrawBGOrb passes both arrays and
        /// their lengths to the shader.
        /// </summary>
        private Vector4[] OrbColorStoppers;
        private Vector4[] OrbAlphaStoppers;
        private SpherePrimitive OrbPrimitive;

        private RingPrimitive[] RingPrimitives;
        private SpherePrimitive SpherePrim;
        private CylinderPrimitive CubePrim;
        private CylinderPrimitive PolyPrismPrim;
        /// <summary>
        /// Horizontal polar grids sliced from a sphere of the outer ring's radius. PlaneYPos holds
        /// each slice's height, and DrawGrids draws every grid at +Y and at -Y.
        /// </summary>
        private PolarGridPrimitive[] Grids;
        private float[] PlaneYPos;

        private CylinderPrimitive PrimeAxis;
        private CylinderPrimitive Axis;
        private ConePrimitive AxisArrow;
        private ConePrimitive UpAxisCone;
        /// <summary>
        /// The first NumMissionClipways entries of Clipways run through mission nodes; the rest
        /// link neighbouring rings and are drawn with a different alpha.
        /// </summary>
        private int NumMissionClipways;
        private SpiralPrimitive[] Clipways;
        /// <summary>
        /// Accumulated universe spin in radians. It grows only while RotationActive and is not
        /// reset here, so everything that rotates derives its angle from it.
        /// </summary>
        private float Rotation;

        private List<MissionNode> MissionNodes;
        /// <summary>
        /// Completion ratio of each node, index-aligned with MissionNodes and read once at load;
        /// DrawNodes tints nodes by it.
        /// </summary>
        private List<float> MissionNodeCompletion;

        private OrbitCamera Camera;
        /// <summary>
        /// Map cursor node; outside travel, Update copies the camera target into its position every
        /// frame.
        /// </summary>
        private IANode Cursor;
        private float DesiredCursorRadius;
        /// <summary>
        /// Player marker node. Outside travel it sits on PlayerMissionNode; during travel
        /// AnimateTravel places it.
        /// </summary>
        private IANode Player;
        /// <summary>
        /// Node the player rests on. BeginAnimation sets it to null for the trip, and EndAnimation
        /// sets it to the target.
        /// </summary>
        public MissionNode PlayerMissionNode;

        /// <summary>
        /// Slot layout of ClippingNodes and ClippingNodePositions: [0, NumMissionClipNodes) holds
        /// begin/end pairs of mission clipways, [NumMissionClipNodes, NumOutwardClipNodes) the
        /// outward ring links, and [NumOutwardClipNodes, end) the inward ring links.
        /// NumInwardClipNodes is the size of each ring-link group.
        /// </summary>
        private int NumMissionClipNodes;
        private int NumOutwardClipNodes;
        private int NumInwardClipNodes;
        /// <summary>
        /// Unrotated world X/Z positions of the clip nodes; Update rotates them by Rotation into
        /// ClippingNodes every frame.
        /// </summary>
        private Vector3[] ClippingNodePositions;
        private IANode[] ClippingNodes;

        private SmartEffect Eff;

        private float RollInput;
        private Vector2 TruckInput;
        private Vector2 OrbitInput;
        private float ZoomInput;

        /// <summary>
        /// Ring radius mapped to true: clip nodes of mission and outward clipways, and false: clip
        /// nodes of inward clipways. Lookups round a node's distance from the centre to the nearest
        /// whole number, so they only find a key when the ring radii are whole numbers.
        /// </summary>
        private Dictionary<float, Dictionary<bool, List<IANode>>> ClipNodesByRadiusAndType;
        /// <summary>
        /// Mission node LegacyName mapped to its clipway's two clip nodes: [0] on the ring at or
        /// inside the node, [1] on the next ring out.
        /// </summary>
        private Dictionary<string, IANode[]> ClipNodesByMissionNode;
        /// <summary>
        /// Each clip node mapped to the other end of its clipway, stored in both directions.
        /// </summary>
        private Dictionary<IAnimated, IAnimated> ClipNodePairs;

        #region Travel Logic Fields

        /// <summary>
        /// Shared cursor through the route, first while GenerateTravelPath builds it and then while
        /// AnimateTravel walks it.
        /// </summary>
        private IAnimated CurrentTravelNode;
        private MissionNode BeginMissionNode;
        private MissionNode TargetMissionNode; 
        /// <summary>
        /// Route from the start node to the target: mission node, clip nodes, then the target
        /// mission node. Any non-empty route has at least two entries, which BeginAnimation relies
        /// on.
        /// </summary>
        private List<IAnimated> TravelPath;
        /// <summary>
        /// One spiral mesh per consecutive pair of TravelPath entries, disposed and rebuilt with
        /// each new route.
        /// </summary>
        private List<SpiralPrimitive> TravelSectors = new List<SpiralPrimitive>();

        /// <summary>
        /// Value of Rotation when the sectors were built; DrawTravelSectors rotates them by the
        /// difference so they stay on the spinning clip nodes.
        /// </summary>
        private float TravelSectorRotation;

        private IAnimated NextTravelNode;
        private int TravelIndex;

        /// <summary>
        /// AnimationActive covers the whole trip. RotationActive turns on only once the camera has
        /// reached the start node, and only then does Update spin the universe.
        /// </summary>
        private bool AnimationActive = false;
        private bool RotationActive = false;

        /// <summary>
        /// Fixed unit direction of the player during travel; only PlayerRadius changes, and the
        /// spinning universe brings the route nodes past the player.
        /// </summary>
        private Vector2 PlayerDir;
        private float PlayerRadius;

        #endregion

        /// <summary>
        /// Set when a mission is confirmed; EndAnimation asks it for the next screen.
        /// </summary>
        private Mission SelectedMission;

        public Mission ActiveMission;

        /// <summary>
        /// Dialogue opened by OnTransitionInComplete; HandleInput ignores input while it is in the
        /// manager.
        /// </summary>
        private DialogueScreen DialogueScreen;
        /// <summary>
        /// Node whose panel opens once the transition in finishes, if no chat runs; cleared after
        /// use.
        /// </summary>
        public MissionNode NodeToOpenOnTransitionComplete;

        /// <summary>
        /// Work list reused by GetNearestDownSpinNode and cleared at the start of each call.
        /// </summary>
        private List<IANode> FilteredClipNodes = new List<IANode>();

        /// <summary>
        /// Time the left and right mouse buttons have been held; any release after
        /// HoldTimeThreshold seconds is not treated as a click.
        /// </summary>
        private float SelectHoldTime;
        private float TagHoldTime;

        /// <summary>
        /// Camera speed per TS unit while it moves to the start node before travel; BeginAnimation
        /// recomputes it from the trip length.
        /// </summary>
        private float CameraMoveToAnimStartSpeed = .1f;
        #endregion

		/// <summary>
		/// Constructs a new universe play screen.
		/// </summary>
		public UniverseMapScreen(Mission activeMission = null)
			: base("UniverseMapScreen",
			0.5f, 0.5f,
			0.5f, 0.5f,
			ScreenUpdatePriority.Always,
			ScreenInputPriority.IfFocused,
			true)
        {
            // Stays loaded when it exits; EndAnimation sets this to true once a mission has been
            // chosen.
            UnloadOnExit = false;

            NeedsCursor = false;
			
			// Decides where the camera starts and supplies the map chat when no one-time chat is
			// pending.
			ActiveMission = activeMission;
		}

		#region Initialization

		public override void Load()
		{
			MainControl = new UICanvas();

            // Column widths .5/.02/.8 and row heights .45/.1/.45; the middle row and column
            // receive no controls, so they act as spacing between the radius and theta readouts.
            UIGrid MainGrid = new UIGrid(null,
                new GridDefinition(PartitionType.Column, 0.5f),
                new GridDefinition(PartitionType.Column, 0.02f),
                new GridDefinition(PartitionType.Column, 0.8f),
                new GridDefinition(PartitionType.Row, 0.45f),
                new GridDefinition(PartitionType.Row, 0.1f),
                new GridDefinition(PartitionType.Row, 0.45f));

            // Opaque black fill, opaque outline, and a 60-alpha outline for the tick overlays laid
            // over the bars.
            float border = UIThemes.Standard.BorderWidth;
            Color solid = new Color(SolidColor);
            solid.A = 255;
            Color outline = new Color(OutlineColor);
            outline.A = 255;
            Color outAlpha = outline;
            outAlpha.A = 60;

            UIGrid left = new UIGrid(null,
                new GridDefinition(PartitionType.Column, 1f),
                new GridDefinition(PartitionType.Row, 0.25f),
                new GridDefinition(PartitionType.Row, 0.5f),
                new GridDefinition(PartitionType.Row, 0.25f));

            UIGrid leftBorder = new UIGrid(BlendType.Alpha, border,
                solid, solid,
                border,
                solid, solid,
                "solid",
                "solid",
                "solid",
                "solid",
                "blank",
                Color.Transparent,
                null,
                1, 1);

            UIGrid right = new UIGrid(null,
                new GridDefinition(PartitionType.Column, 1f),
                new GridDefinition(PartitionType.Row, 0.25f),
                new GridDefinition(PartitionType.Row, 0.5f),
                new GridDefinition(PartitionType.Row, 0.25f));

            UIGrid rightBorder = new UIGrid(BlendType.Alpha, border,
                solid, solid,
                border,
                solid, solid,
                "solid",
                "solid",
                "solid",
                "solid",
                "blank",
                Color.Transparent,
                null,
                1, 1);
			
			// Radius readout spanning 0 to the outer ring radius; Update sets it to the cursor's
			// distance from the centre.
			RadiusBar = new UIBar(Alignment.Left,
                BlendType.Alpha,
				"solid",
				outline,
                outline,
				0,
                MapManager.RingRadii.Last(),0);

            // Theta readout spanning 0 to 2π; Update eases it toward the cursor's angle in the
            // universe's rotating frame.
            ThetaBar = new UIBar(Alignment.Left,
                BlendType.Alpha,
				"solid",
				outline,
                outline,
				0,
				MathHelper.TwoPi,0);
     
			leftBorder.SetUIControls(RadiusBar);
                
			UICanvas radiusCanvas = new UICanvas();

            radiusCanvas.AddUIControl(0f, 0f, 1f, 1f, leftBorder);
			
            // Tick overlay with one division per ring, added after the bar on the same full-size
            // canvas.
            radiusCanvas.AddUIControl(0f,0f,1f,1f,
				new UIGrid(BlendType.Alpha, border,
                    solid, solid,
					border,
					solid, solid,
					"solid",
					"solid",
					"solid",
					"solid",
					"solid",
					outAlpha,
					null,
					1, MapManager.RingRadii.Length));

            left.AddUIControl(1, 0, radiusCanvas);

            rightBorder.SetUIControls(ThetaBar);

            UICanvas thetaCanvas = new UICanvas();

            thetaCanvas.AddUIControl(0f, 0f, 1f, 1f, rightBorder);

            // The same overlay for theta, with four divisions, one per quarter turn.
            thetaCanvas.AddUIControl(0f, 0f, 1f, 1f,
                new UIGrid(BlendType.Alpha, border,
                    solid, solid,
                    border,
                    solid, solid,
                    "solid",
                    "solid",
                    "solid",
                    "solid",
					"solid",
					outAlpha,
					null,
                    1, 4));
            
			right.AddUIControl(1, 0, thetaCanvas);

			UICanvas barsCanvas = new UICanvas();
			
            // The theta graphic is inset from the left by ClipwayWidthRatio and spans the middle
            // 60% of the height.
            barsCanvas.AddUIControl(0 + ClipwayWidthRatio + 0f, .2f, 1 - ClipwayWidthRatio - 0f, .6f,
                new UIGraphic(Alignment.Right, BlendType.Alpha, "theta", outline, outline, null, false));
            
			MainGrid.AddUIControl(0, 0,
                new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.Standard.Font, outline, outline, "r", false, 0.05f, 0f, null));

			MainGrid.AddUIControl(0, 2, left);
			MainGrid.AddUIControl(2, 0, barsCanvas);
			MainGrid.AddUIControl(2, 2, right);
            
			// Shows the highlighted node's name; DoCursorHighlightLogic changes its text only when
			// the highlight changes.
			HighlightedNodeName = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.StandardLargeFont.Font, outline, outline, "", false, 0f, 0f, null);

			(MainControl as UICanvas).AddUIControl(.725f, .925f, 
				.25f, .075f, MainGrid);
            (MainControl as UICanvas).AddUIControl(0f, .85f,
				.975f, .075f, HighlightedNodeName);

			// Anchor for the origin-to-cursor and origin-to-player lines that InitCursor adds.
			Origin = ClientManager.AddIANode(Vector2.Zero, Vector2.Zero, Vector2.Zero, MathUtil.Epsilon, float.MaxValue);

			InitBGOrb();

			RingPrimitives = new RingPrimitive[MapManager.RingRadii.Length];

			for (int i = 0; i < RingPrimitives.Length; i++)
			{
                // 0.00875 is half of RingWidth, subtracted from each ring radius; 360 and 10 are
                // the segment counts.
                RingPrimitives[i] = new RingPrimitive(MapManager.RingRadii[i] - (0.00875f), RingWidth, 360, 10);
			}
			
			// Sixteen latitude slices with one radial division and zero angular divisions each.
			InitGridPrimitives(16, 1, 0);
				
                
			// Vertical axis from minus to plus the outer ring radius; DrawPrimeAxis draws it
			// unrotated.
			PrimeAxis = new CylinderPrimitive(new Vector3(0, -MapManager.RingRadii.Last(), 0), new Vector3(0, MapManager.RingRadii.Last(), 0),
				0.75f * RingWidth, 60);

            // Horizontal axis spanning ± ClipwayWidthRatio × the first ring radius; the arrow
            // below extends it by a further 0.075 of that radius.
            Axis = new CylinderPrimitive(new Vector3(-MapManager.RingRadii.First() * ClipwayWidthRatio, 0, 0), new Vector3(MapManager.RingRadii.First() * ClipwayWidthRatio, 0, 0),
				0.75f * RingWidth, 60);

            AxisArrow = new ConePrimitive(new Vector3(MapManager.RingRadii.First() * ClipwayWidthRatio, 0, 0), new Vector3(MapManager.RingRadii.First() * (ClipwayWidthRatio + 0.075f), 0, 0),
				0.0315f, 60);

            UpAxisCone = new ConePrimitive(new Vector3(0, MapManager.RingRadii.First() * ClipwayWidthRatio, 0), new Vector3(0, MapManager.RingRadii.First() * (ClipwayWidthRatio + 0.075f), 0),
				0.0315f, 60);

            SpherePrim = new SpherePrimitive(1.0f, 60, 60);

            // Four sides with radius .75√2 give a square whose corners lie on that radius and
            // whose half-side is .75, equal to the half-height, so the mesh is a 1.5-unit cube;
            // the three-sided version below is a triangular prism.
            CubePrim = new CylinderPrimitive(new Vector3(0f, -.75f, 0), new Vector3(0, .75f, 0), 
                .75f * MathUtil.SqrtTwo, 4, 1);

            PolyPrismPrim = new CylinderPrimitive(new Vector3(0, -.75f, 0), new Vector3(0, .75f, 0),
                    .75f * MathUtil.SqrtTwo, 3, 1);

            Rotation = 0f;
			
			// InitMissionNodes must run before InitClippingNodes, which builds one clipway per
			// entry of MissionNodes.
			InitMissionNodes();

			InitClippingNodes();

			// The second argument is the outer ring radius × cot(π/4), which is 1, × the aspect
			// ratio × √2.
			Camera = new OrbitCamera(3f,
				MapManager.RingRadii.Last() *  (1f / (float)Math.Tan(MathHelper.PiOver4)) * ClientManager.AspectRatio * MathUtil.SqrtTwo,
				LineThickness,
				0.045f, 0.3f, MathUtil.Epsilon,
                MapManager.RingRadii.Last(), LineThickness, 100f);
			
			// The camera starts 10 units up the Y axis, and the orbit distance is set to that same
			// height.
			Camera.Position = new Vector3(0, 10f, 0);
			Camera.Distance = Camera.Position.Y;
			
			CameraManager.ActiveCamera = Camera;
			
			// Needs Camera to exist, because InitCursor trucks the camera onto the player's node
			// or the active mission's node.
			InitCursor();
			
            Eff = new SmartEffect(Content.Load<Effect>("Shaders\\Map"));

			base.Load();
		}

		/// <summary>
		/// Releases the GPU primitives and travel sectors, disposes the listed mission nodes,
		/// expires the cursor, player and clip nodes by zeroing their lifetimes, and detaches the
		/// name tags; this order has the base unload run last before saving.
		/// </summary>
		public override void Unload()
		{
			// Graphics

			for (int i = 0; i < RingPrimitives.Length; i++)
			{
                RingPrimitives[i].Dispose();
			}

			for (int i = 0; i < Grids.Length; i++)
			{
                Grids[i].Dispose();
			}

            for (int i = 0; i < Clipways.Length; i++)
            {
                Clipways[i].Dispose();
            }

			PrimeAxis.Dispose();
			Axis.Dispose();
			AxisArrow.Dispose();
			UpAxisCone.Dispose();

            // Travel sectors may or may not exist; this disposes whatever the last route built.
            ClearTravelPathGraphics();

			OrbPrimitive.Dispose();
			SpherePrim.Dispose();
            CubePrim.Dispose();
            PolyPrismPrim.Dispose();

			for (int i = 0; i < MissionNodes.Count; i++)
			{
				MissionNodes[i].Dispose();
			}
			MissionNodes.Clear();
			
			// Zero lifetime lets ClientManager retire these nodes; they are not removed directly.
			Cursor.LifetimeRemaining = 0f;
			Player.LifetimeRemaining = 0f;

			for (int i = 0; i < ClippingNodes.Length; i++)
			{
				ClippingNodes[i].LifetimeRemaining = 0f;
			}

            for (int i = 0; i < NameTags.Count; i++)
            {
                NameTags[i].RemoveControlFromManager();
            }
            NameTags.Clear();

			base.Unload();
            // Runs after teardown; EndAnimation wrote the Last Mission Node entry into
            // Pilot.Strings before this point.
            Pilot.Save();
		}
		
		private void InitBGOrb()
		{
            // A dense 180×180 sphere used at unit radius; DrawBGOrb scales it to the outer ring.
            OrbPrimitive = new SpherePrimitive(1, 180, 180);

			OrbColorStoppers = new Vector4[]
			{
				new Vector4(0f, 1, 1, 1),
			};

            OrbAlphaStoppers = new Vector4[]
                {
                    new Vector4(0, 1, 1, 0),
                
                    new Vector4(1, 1f, 1, 0.2f),
                    new Vector4(0, 1, 1, 0.4f),

                    new Vector4(1, 1, 1, 0.6f),

                    new Vector4(0, 1, 1, 0.8f),

                    new Vector4(1, 1, 1, 1f)
                };
		}
		
		/// <summary>
		/// Builds numGrids horizontal circles that lie on a sphere of the outer ring's radius:
		/// slice k sits at angle k·dTheta above the equator, with radius max·cos and height
		/// max·sin. The equator and the pole are excluded because dTheta divides π/2 into numGrids
		/// + 1 steps.
		/// </summary>
		private void InitGridPrimitives(int numGrids, int radialDivs, int angularDivs)
		{
			Grids = new PolarGridPrimitive[numGrids];
            
			PlaneYPos = new float[numGrids];
			
			float max = MapManager.RingRadii.Last();
			float radius;
            float dTheta = MathHelper.PiOver2 / (numGrids + 1);

            float thetaOffset = dTheta;

			for (int i = 0; i < Grids.Length; i++)
			{
                // With numGrids 16, dTheta = (π/2)/17 ≈ 0.0924, so the first slice has radius ≈
                // 0.9957·max at height ≈ 0.0923·max and the last, at ≈ 1.478 rad, has radius ≈
                // 0.0923·max at height ≈ 0.9957·max.
                radius = max * (float)Math.Cos(thetaOffset);
                Grids[i] = new PolarGridPrimitive(radius, 180, radialDivs, angularDivs);
                
                PlaneYPos[i] = max * (float)Math.Sin(thetaOffset);

                thetaOffset += dTheta;
			}
		}

		/// <summary>
		/// Keeps only unlocked nodes from MapManager; MissionNodes, MissionNodeCompletion and
		/// NameTags are filled in step, so each list starts with the same order and count.
		/// </summary>
		private void InitMissionNodes()
		{
			MissionNodes = new List<MissionNode>();
			MissionNodeCompletion = new List<float>();
            // Replaces the list set by the field initializer, so a second Load starts with fresh
            // tags.
            NameTags = new List<UIWorldCanvas>();
            
			foreach (MissionNode mN in MapManager.MissionNodes.Values)
			{
				if (mN.IsUnlocked())
				{	
					MissionNodes.Add(mN);
					MissionNodeCompletion.Add(mN.CompletionRatio());
                    NameTags.Add(CreateNameTag(mN));
					// Init runs after the node and its tag have been registered.
					mN.Init();
				}
			}
		}

        /// <summary>
        /// Builds a label that follows node in world space: an outer 2×1 grid holds two rows, a
        /// bordered 65% box with the node name over a 35% strip split into two transparent cells.
        /// </summary>
        private UIWorldCanvas CreateNameTag(MissionNode node)
        {
            float border = UIThemes.Standard.BorderWidth;
            Color solid = new Color(OutlineColor);
            Color hl = new Color(SolidColor);
            Color bg = hl;
            
            // Attacher size (2, 1.25) × 7.5 = (15, 9.375).
            UIWorldCanvas nameTag = new UIWorldCanvas(null,
                new UIWorldAttacher(new Vector2(2f, 1.25f) * 7.5f,
                    node, true, true),
                false);

            UIGrid border2 = new UIGrid(2, 1, null);

            UIGrid boxRows = new UIGrid(null,
                new GridDefinition(PartitionType.Column, 1f),
                new GridDefinition(PartitionType.Row, .65f),
                new GridDefinition(PartitionType.Row, .35f));

            border2.AddUIControl(0, 0, boxRows);

            boxRows.AddUIControl(1, 0, new UIGrid(BlendType.Alpha, 0f,
                    solid, solid,
                    border,
                    solid, solid,
                    "solid",
                    "solid",
                    "solid",
                    "solid",
                    "solid",
                    Color.Transparent,
                    null,
                    1, 2));

            UIGrid border3 = new UIGrid(BlendType.Alpha, border,
                    solid, solid,
                    border,
                    solid, solid,
                    "solid",
                    "solid",
                    "solid",
                    "solid",
                    "solid",
                    bg,
                    null,
                    1, 1);

            boxRows.AddUIControl(0, 0, border3);

            border3.AddUIControl(0, 0, new UIShadowedLabel(Alignment.Center, BlendType.Alpha,
                UIThemes.Standard.Font, solid, solid,
                node.Name, false, null));

            nameTag.AddUIControl(0f, 0f, 1f, 1f, border2);

            return nameTag;
        }


		/// <summary>
		/// Creates every clip node and clipway mesh and fills the three lookup tables. Mission
		/// clipways come first, one per mission node, then for each pair of neighbouring rings
		/// NumInwardClipPerRing outward and inward links; the node arrays are then filled in the
		/// slot layout described on the fields.
		/// </summary>
		private void InitClippingNodes()
		{
			ClipNodesByMissionNode = new Dictionary<string, IANode[]>();
            ClipNodesByRadiusAndType = new Dictionary<float, Dictionary<bool, List<IANode>>>();
            ClipNodePairs = new Dictionary<IAnimated, IAnimated>();

            // RingWidth / 4 = 0.004375, the tube thickness of every clipway.
            float wallThickness = RingWidth / 4f;

			// Two clip nodes per mission node.
			NumMissionClipNodes = MissionNodes.Count + MissionNodes.Count;
			// With four rings and two links per ring pair this is 2 × 3 × 2 = 12, which is both
			// the outward and the inward ring-link count.
			NumInwardClipNodes = 2 * (MapManager.RingRadii.Length - 1) * NumInwardClipPerRing;
			NumOutwardClipNodes = NumMissionClipNodes + NumInwardClipNodes;
			// Total = mission clip nodes + outward links + inward links.
			ClippingNodePositions = new Vector3[NumOutwardClipNodes + NumInwardClipNodes];
			ClippingNodes = new IANode[ClippingNodePositions.Length];
            // Each ring link contributes one outward and one inward clipway, so ring links account
            // for exactly NumInwardClipNodes meshes.
            Clipways = new SpiralPrimitive[MissionNodes.Count + NumInwardClipNodes];

            NumMissionClipways = MissionNodes.Count;

			int numClipped = 0;

            // When a node lies beyond every ring, the search below finds no match and these keep
            // the values from the previous node, starting at 1.
            float beginRadius = 1, endRadius = 1;
			
			// Each pass handles one mission node and fills two slots, because of the i++ in the
			// body plus the loop's own increment; numClipped counts nodes.
			for (int i = 0; i < NumMissionClipNodes; i++)
			{
                Vector2 pos = MissionNodes[numClipped].Position;
                float missionRadius = pos.Length();

                // Finds the first ring at or beyond the node; begin is the ring before it, or that
                // same ring when it is the first.
                for (int j = 0; j < MapManager.RingRadii.Length; j++)
                {
                    if (missionRadius <= MapManager.RingRadii[j])
                    {
                        beginRadius = MapManager.RingRadii[Math.Max(j - 1, 0)];
                        endRadius = MapManager.RingRadii[j];
                        break;
                    }
                }

                // The begin angle is moved back by the node's lerp fraction of the sweep; e.g.
                // with fraction 0.5 the begin node is half of ClipwayThetaDelta behind the node's
                // angle, and the end node half a sweep ahead.
                float len = MathUtil.GetLerpAmount(beginRadius, endRadius, pos.Length());
                float offsetTheta = ClipwayThetaDelta * len;

                float theta = (float)Math.Atan2(pos.Y, pos.X) - offsetTheta;

                // Map Y is stored as world Z, so a 2D (x, y) becomes (x, 0, y).
                ClippingNodePositions[i] = new Vector3((float)Math.Cos(theta) * beginRadius, 0, (float)Math.Sin(theta) * beginRadius);
                ClippingNodes[i] = ClientManager.AddIANode(ClippingNodePositions[i], Vector3.Zero, Vector3.Zero, 1f, float.MaxValue);

                i++;

                ClippingNodePositions[i] = new Vector3((float)Math.Cos(theta + ClipwayThetaDelta) * endRadius, 0, (float)Math.Sin(theta + ClipwayThetaDelta) * endRadius);
                ClippingNodes[i] = ClientManager.AddIANode(ClippingNodePositions[i], Vector3.Zero, Vector3.Zero, 1f, float.MaxValue);
				
                Clipways[numClipped] = new SpiralPrimitive(theta, beginRadius,
                    ClipwayThetaDelta, endRadius,
                    RadialClipDivs, CylinderClipDivs,
                    wallThickness);

                // Stored as [begin, end]; GenerateTravelPath starts every route from the end node
                // [1].
                ClipNodesByMissionNode.Add(MissionNodes[numClipped].LegacyName, new IANode[] { ClippingNodes[i - 1], ClippingNodes[i] });

                // Both directions are stored, so either end finds its partner.
                ClipNodePairs.Add(ClippingNodes[i], ClippingNodes[i - 1]);
                ClipNodePairs.Add(ClippingNodes[i - 1], ClippingNodes[i]);

				numClipped++;
			}

            float dTheta = MathHelper.Pi;

            float theta2;
            float innerRadius, outerRadius;
            List<IANode> outwardClipNodes = new List<IANode>();
            List<IANode> inwardClipNodes = new List<IANode>();

            // Ring links between ring i and ring i+1, at angles 0, π, ... in steps of dTheta.
            for (int i = 0; i < MapManager.RingRadii.Length - 1; i++)
            {
                theta2 = 0;

                innerRadius = MapManager.RingRadii[i];
                outerRadius = MapManager.RingRadii[i + 1];

                for (int j = 0; j < NumInwardClipPerRing; j++)
                {
                    // Outward link: inner node at theta2 and outer node ClipwayThetaDelta further
                    // round.
                    outwardClipNodes.Add(ClientManager.AddIANode(new Vector2((float)Math.Cos(theta2) * innerRadius, (float)Math.Sin(theta2) * innerRadius), Vector2.Zero, Vector2.Zero, 1f, float.MaxValue));
                    outwardClipNodes.Add(ClientManager.AddIANode(new Vector2((float)Math.Cos(theta2 + ClipwayThetaDelta) * outerRadius, (float)Math.Sin(theta2 + ClipwayThetaDelta) * outerRadius), Vector2.Zero, Vector2.Zero, 1f, float.MaxValue));

                    ClipNodePairs.Add(outwardClipNodes[outwardClipNodes.Count - 2], outwardClipNodes[outwardClipNodes.Count - 1]);
                    ClipNodePairs.Add(outwardClipNodes[outwardClipNodes.Count - 1], outwardClipNodes[outwardClipNodes.Count - 2]);
                    
                    Clipways[numClipped] = new SpiralPrimitive(theta2, innerRadius,
                        ClipwayThetaDelta, outerRadius,
                        RadialClipDivs, CylinderClipDivs,
                        wallThickness);

                    numClipped++;



                    // Inward link: inner node at the same theta2 and outer node ClipwayThetaDelta
                    // behind it.
                    inwardClipNodes.Add(ClientManager.AddIANode(new Vector2((float)Math.Cos(theta2) * innerRadius, (float)Math.Sin(theta2) * innerRadius), Vector2.Zero, Vector2.Zero, 1f, float.MaxValue));
                    inwardClipNodes.Add(ClientManager.AddIANode(new Vector2((float)Math.Cos(theta2 - ClipwayThetaDelta) * outerRadius, (float)Math.Sin(theta2 - ClipwayThetaDelta) * outerRadius), Vector2.Zero, Vector2.Zero, 1f, float.MaxValue));

                    ClipNodePairs.Add(inwardClipNodes[inwardClipNodes.Count - 2], inwardClipNodes[inwardClipNodes.Count - 1]);
                    ClipNodePairs.Add(inwardClipNodes[inwardClipNodes.Count - 1], inwardClipNodes[inwardClipNodes.Count - 2]);
                                       
                    Clipways[numClipped] = new SpiralPrimitive(theta2, outerRadius,
                        ClipwayThetaDelta, innerRadius,
                        RadialClipDivs, CylinderClipDivs,
                        wallThickness);

                    theta2 += dTheta;

                    numClipped++;
                }
            }


            // Copies the outward links into their slots after the mission pairs and caches their
            // starting positions.
            int tempIndex = 0;

            for (int i = NumMissionClipNodes; i < NumOutwardClipNodes; i++)
            {
                ClippingNodePositions[i] = outwardClipNodes[tempIndex].GetPosition();
                ClippingNodes[i] = outwardClipNodes[tempIndex];
                tempIndex++;
            }

            tempIndex = 0;

            // Inward links fill the final slots.
            for (int i = NumOutwardClipNodes; i < ClippingNodePositions.Length; i++)
            {
                ClippingNodePositions[i] = inwardClipNodes[tempIndex].GetPosition();
                ClippingNodes[i] = inwardClipNodes[tempIndex];
                tempIndex++;
            }

            // Every ring receives both lists up front, so a ring with no clip nodes still answers
            // lookups with empty lists.
            for (int i = 0; i < MapManager.RingRadii.Length; i++)
            {
                ClipNodesByRadiusAndType.Add(MapManager.RingRadii[i], new Dictionary<bool, List<IANode>>());
                ClipNodesByRadiusAndType[MapManager.RingRadii[i]][false] = new List<IANode>();
                ClipNodesByRadiusAndType[MapManager.RingRadii[i]][true] = new List<IANode>();
            }
            
            // Rounds each clip node's distance; e.g. 2.9997 becomes (int)3.4997 = 3, which then
            // matches the ring key 3.
            for (int i = 0; i < NumOutwardClipNodes; i++)
            {
                ClipNodesByRadiusAndType[(int)(ClippingNodePositions[i].Length() + 0.5f)][true].Add(ClippingNodes[i]);
            }

            for (int i = NumOutwardClipNodes; i < ClippingNodePositions.Length; i++)
            {
                ClipNodesByRadiusAndType[(int)(ClippingNodePositions[i].Length() + 0.5f)][false].Add(ClippingNodes[i]);
            }
		}
		
		/// <summary>
		/// Creates the cursor (crosshair plus small filled circle) and the player marker, links
		/// both to Origin with lines, chooses the player's starting node and trucks the camera to
		/// it; Camera must already exist.
		/// </summary>
		private void InitCursor()
		{
			DesiredCursorRadius = CursorScale;
			Cursor = ClientManager.AddIANode(Vector2.Zero, Vector2.Zero, Vector2.Zero, CursorScale, float.MaxValue);
			ClientManager.AddAnimatedSprite("crossHair", AnimationType.None,
				BlendType.Alpha, new Color(OutlineColor), 255, ref TDManager.AlphaRotationZero, 0, ref TDManager.AlphaRotationZero, 0,
				float.MaxValue, 1f, 1f, 0f, 0f, 0f, 0f,
                LineThickness * 7.5f,
				Cursor);
			
			ClientManager.AddAnimatedSprite("circleFilled", AnimationType.None,
				BlendType.Alpha, new Color(OutlineColor), 255, ref TDManager.AlphaRotationZero, 0, ref TDManager.AlphaRotationZero, 0,
				float.MaxValue, 0.2916667f, 0.2916667f,
				0f, 0f, 0f, 0f, LineThickness * 7.5f,
				Cursor);
			
			// The line follows both attached nodes, so it stretches as the cursor moves.
			LineBatch.AddDoubleAttachedLine(Origin, Cursor, RingWidth, float.MaxValue, new Color(OutlineColor), LineDataManager.SolidAlpha);
			
            // Player scale is NodeScale × √2 × 1.1, slightly larger than a node's mesh.
            Player = ClientManager.AddIANode(Vector2.Zero, Vector2.Zero, Vector2.Zero, NodeScale * MathUtil.SqrtTwo * 1.1f, float.MaxValue);
			ClientManager.AddAnimatedSprite("circleFilled", AnimationType.None,
				BlendType.Additive, new Color(PlayerColor), 255, ref TDManager.AlphaRotationZero, 0, ref TDManager.AlphaRotationZero, 0,
				float.MaxValue, 1f, 1f, 0f, 0f, 0f, 0f, LineThickness * 7.5f, Player);

			LineBatch.AddDoubleAttachedLine(Origin, Player, RingWidth, float.MaxValue, new Color(
				new Vector4(PlayerColor, 0.5f)), LineDataManager.Solid);
			
			// The saved node is used only when it is still unlocked; otherwise the intro node is
			// used. The dictionary lookup expects the saved name to be a key.
			if (MapManager.MissionNodes[Pilot.Strings["Last Mission Node"]].IsUnlocked())
			{
				PlayerMissionNode = MapManager.MissionNodes[Pilot.Strings["Last Mission Node"]];
			}
			else
			{
                PlayerMissionNode = MapManager.MissionNodes[MapManager.IntroName];
			}
			
			// ForcedTruck takes a delta, so target minus current camera target moves the target
			// exactly onto the node.
			if (ActiveMission == null)
			{
				Camera.ForcedTruck(PlayerMissionNode.GetPosition2D() - new Vector2(Camera.TargetPosition.X, Camera.TargetPosition.Z));
			}
			else
			{
				Camera.ForcedTruck(MapManager.MissionNodes[ActiveMission.MissionNodeName].GetPosition2D() - new Vector2(Camera.TargetPosition.X, Camera.TargetPosition.Z));
			}
		}
		
		public void MoveCursorToPlayerMissionNode()
		{
			Camera.ForcedTruck(PlayerMissionNode.GetPosition2D() - new Vector2(Camera.TargetPosition.X, Camera.TargetPosition.Z));
		}
		
		/// <summary>
		/// Builds TravelPath from startNode to targetNode by alternating two moves from the start
		/// node's outer clip node: spinning along the current ring to a clip node whose clipway
		/// leads toward the target radius, then crossing that clipway to its partner. Once it is
		/// close to the target's radius it steps onto one of the target's clip nodes, and from
		/// there onto the target. Meshes for the old path are freed first, and meshes for the new
		/// one are built at the end.
		/// </summary>
		private void GenerateTravelPath(MissionNode startNode, MissionNode targetNode)
		{
            ClearTravelPathGraphics();

            TravelPath = new List<IAnimated>();
            TargetMissionNode = targetNode;
			
			// A null start or target leaves an empty path, which BeginAnimation treats as nothing
			// to do.
			if (startNode == null || targetNode == null)
			{
				return;
			}
			
			// A two-entry path to the same node produces no sector graphics but still sets
			// TargetMissionNode for a later confirm.
			if (startNode == targetNode)
			{
				TravelPath.Add(startNode);
				TravelPath.Add(targetNode);
				return;
			}

            CurrentTravelNode = startNode;
            TravelPath.Add(CurrentTravelNode);

            // Every route leaves the start node through the outer end of its clipway.
            CurrentTravelNode = ClipNodesByMissionNode[startNode.LegacyName][1];
            TravelPath.Add(CurrentTravelNode);

            bool targetIsNode = false;

            float curMagSqrd;
            bool moveOutward;

            float targetRadius;
            Vector2 targetPos = targetNode.GetPosition2D();
            targetRadius = targetPos.Length();

            // The first move spins along the ring; the later moves alternate.
            moveOutward = true;

			while (!targetIsNode)
			{
                // Holds the plain distance from the centre, not a squared one.
                curMagSqrd = CurrentTravelNode.GetPosition2D().Length();

                // Reaching either clip node of the target finishes with a step onto the target
                // itself.
                if (ClipNodesByMissionNode[TargetMissionNode.LegacyName].Contains(CurrentTravelNode))
				{
                    CurrentTravelNode = TargetMissionNode;
				}
                else if (targetRadius - curMagSqrd < 1f && targetRadius - curMagSqrd > 0f)
				{
                    if (curMagSqrd > targetRadius)
					{
                        CurrentTravelNode = ClipNodesByMissionNode[targetNode.LegacyName][1];
					}
					else
					{
                        CurrentTravelNode = ClipNodesByMissionNode[targetNode.LegacyName][0];
					}
				}
				else
				{
                    if (moveOutward)
					{
                        // Passes true when the target is farther out, so the search uses the
                        // outward list.
                        CurrentTravelNode = GetNearestDownSpinNode(CurrentTravelNode, targetRadius > curMagSqrd);
					}
					else
					{
                        CurrentTravelNode = GetCorrespondingClipNode(CurrentTravelNode);
					}
                    moveOutward = !moveOutward;
				}

                TravelPath.Add(CurrentTravelNode);
                
				// Loop ends only when the target mission node itself has been added.
				targetIsNode = CurrentTravelNode == TargetMissionNode;
			}

            GenerateTravelPathGraphics();
		}

        /// <summary>
        /// One sector per consecutive route pair; the current Rotation is recorded so
        /// DrawTravelSectors can keep the sectors aligned as the universe turns.
        /// </summary>
        private void GenerateTravelPathGraphics()
        {
            for (int i = 0; i < TravelPath.Count - 1; i++)
            {
                GenerateTravelNodePairGraphics(TravelPath[i], TravelPath[i + 1]);
            }

            TravelSectorRotation = Rotation;
        }

        /// <summary>
        /// A spiral that starts at s's angle and radius, sweeps the directional angle from s to e,
        /// and ends at e's radius, with four sides and TravelPathWidth thickness.
        /// </summary>
        private void GenerateTravelNodePairGraphics(IAnimated s, IAnimated e)
        {
            float sMag, eMag;

            sMag = s.GetPosition2D().Length();

            eMag = e.GetPosition2D().Length();

            TravelSectors.Add(new SpiralPrimitive((float)Math.Atan2(s.GetPosition2D().Y, s.GetPosition2D().X), sMag,
                MathUtil.GetDirectionalAngleBetweenPoints(s.GetPosition2D(), e.GetPosition2D(), 1), eMag, RadialClipDivs, 4,
                TravelPathWidth));
        }

        /// <summary>
        /// Disposes the sector meshes and empties the list, so the list only ever holds live
        /// meshes.
        /// </summary>
        private void ClearTravelPathGraphics()
        {
            for (int i = 0; i < TravelSectors.Count; i++)
            {
                TravelSectors[i].Dispose();
            }
            TravelSectors.Clear();
        }

        /// <summary>
        /// Spin clockwise (or counter clockwise if target is inward) until meeting up with a clip node that moves the camera towards the
        /// general direction of the target.
        /// </summary>
        private IAnimated GetNearestDownSpinNode(IAnimated from, bool movingOutward)
        {
            // Candidates share from's ring, found by rounded radius, and the list type that
            // matches the direction.
            List<IANode> nodes = ClipNodesByRadiusAndType[(int)(from.GetPosition2D().Length() + 0.5f)][movingOutward];

            FilteredClipNodes.Clear();

            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] != from)
                {
                    // Keeps only entry ends: moving outward, nodes nearer the centre than their
                    // partner; moving inward, nodes farther out than their partner.
                    if (movingOutward)
                    {
                        if (nodes[i].GetPosition2D().LengthSquared() < ClipNodePairs[nodes[i]].GetPosition2D().LengthSquared())
                        {
                            FilteredClipNodes.Add(nodes[i]);
                        }
                    }
                    else
                    {
                        if (nodes[i].GetPosition2D().LengthSquared() > ClipNodePairs[nodes[i]].GetPosition2D().LengthSquared())
                        {
                            FilteredClipNodes.Add(nodes[i]);
                        }
                    }
                }
            }

            float minTheta = float.MaxValue;
            float testTheta;

            Vector2 fromPos = from.GetPosition2D();
            // Rotates each offset by from's own angle plus π/2, so the candidates are compared in
            // a frame tied to from's position on the ring, and the smallest Atan3 angle wins.
            float thetaOffset = (float)Math.Atan2(-fromPos.Y, fromPos.X) + MathHelper.PiOver2;
            float COS = (float)Math.Cos(thetaOffset); float SIN = (float)Math.Sin(thetaOffset);

            Vector2 rotateV = Vector2.Zero;

            IAnimated towardsNode = null;

            for (int i = 0; i < FilteredClipNodes.Count; i++)
            {
                rotateV = FilteredClipNodes[i].GetPosition2D() - fromPos;

                rotateV = MathUtil.RotateVector2(rotateV, COS, SIN);

                testTheta = MathUtil.Atan3(rotateV.Y, rotateV.X);

                if (testTheta < minTheta)
                {
                    minTheta = testTheta;
                    towardsNode = FilteredClipNodes[i];
                }
            }

            // Null when no candidate passes the filter.
            return towardsNode;
        }

        /// <summary>
        /// The indexer expects from to be a clip node; mission nodes are not keys of ClipNodePairs.
        /// </summary>
        private IAnimated GetCorrespondingClipNode(IAnimated from)
        {
            return ClipNodePairs[from];
        }
		
		/// <summary>
		/// Starts the trip: the first route pair becomes current and next, the player's direction
		/// is frozen, and the player leaves its node. The camera-approach speed is the straight
		/// distance between the nodes / 39.996 but at least LineThickness; e.g. a distance of 2
		/// gives ≈ 0.05 per TS unit. TargetMissionNode must already be set by GenerateTravelPath.
		/// </summary>
		private void BeginAnimation()
		{
            // Non-empty routes always have two entries, so TravelPath[1] below exists.
            if (TravelPath.Count < 1)
            {
                return;
            }

            AnimationActive = true;
            RotationActive = false;

			CurrentTravelNode = TravelPath[0];
			NextTravelNode = TravelPath[1];
            TravelIndex = 1;
			
			PlayerDir = Vector2.Normalize(Player.GetPosition2D());

            BeginMissionNode = PlayerMissionNode;
			PlayerMissionNode = null;

            CameraMoveToAnimStartSpeed = Math.Max((TargetMissionNode.GetPosition2D() - BeginMissionNode.GetPosition2D()).Length() / 39.996f, LineThickness);
		}
		
		/// <summary>
		/// Finishes the trip: the player is snapped onto the target, the node is saved as the last
		/// visited one, and the transform and sprite updates run once so the final position applies
		/// before the screen swap. The chosen mission's next screen is queued, this screen and its
		/// parent are set to unload, and the parent is removed at once. The arrival sound plays
		/// only when the trip changed nodes.
		/// </summary>
		private void EndAnimation()
		{
			Player.Position = TargetMissionNode.GetPosition();
			PlayerMissionNode = TargetMissionNode;

			Pilot.Strings["Last Mission Node"] = TargetMissionNode.LegacyName;
			
			AnimationActive = false;
			RotationActive = false;
            ClientManager.UpdateIANodes();
            ClientManager.UpdateAnimatedSprites();

            UnloadOnExit = true;
            this.ScreensToAddOnUnload.Add(SelectedMission.CreateNextScreen(true));
            this.Parent.UnloadOnExit = true;
            GameScreenManager.ImmediateRemoveScreen(this.Parent);

            AudioManager.StopMusic();

            if (BeginMissionNode != TargetMissionNode)
            {
                AudioManager.PlaySound(SBType.Ability, "anchorArrive");
            }
		}
		
		/// <summary>
		/// Two phases. First the camera trucks toward the start node at CameraMoveToAnimStartSpeed
		/// until it arrives; then the music starts and RotationActive turns on. During rotation the
		/// player's radius follows the route and the camera follows the player. Returns true on the
		/// frame EndAnimation runs, so Update can stop early.
		/// </summary>
		private bool AnimateTravel()
		{
			if (AnimationActive && !RotationActive)
			{
                Vector2 lineTowardsCenter = BeginMissionNode.GetPosition2D() - new Vector2(Camera.TargetPosition.X, Camera.TargetPosition.Z);
				float d = (float)Math.Sqrt(lineTowardsCenter.X * lineTowardsCenter.X + lineTowardsCenter.Y * lineTowardsCenter.Y);

                // Moves one step along the unit direction while more than a step remains, then
                // snaps on the last step so the camera does not overshoot.
                if (d > CameraMoveToAnimStartSpeed * ClientManager.TS)
				{
                    Camera.ForcedTruck(lineTowardsCenter / d * CameraMoveToAnimStartSpeed * ClientManager.TS);
				}
				else
				{
                    Camera.ForcedTruck(lineTowardsCenter);
                    AudioManager.PlaySong("anchorSpace");
                    RotationActive = true;
				}
			}

			if (AnimationActive && RotationActive)
			{
				CalculatePlayerAnimRadius();

                // Arrival test for the final leg: the player is within LineThickness of the
                // target.
                if (NextTravelNode == TargetMissionNode && (Player.GetPosition2D() - TargetMissionNode.GetPosition2D()).Length() < LineThickness)
				{
					EndAnimation();
                    return true;
				}

                // Several route nodes may pass in one frame, so this loop advances as many as
                // needed; passing the last node ends the trip.
                while (PassedNextTravelNode(NextTravelNode))
                {
					if (TravelIndex == TravelPath.Count - 1)
					{
						EndAnimation();
						return true;
					}
					
					TravelIndex++;
					CurrentTravelNode = NextTravelNode;
					NextTravelNode = TravelPath[TravelIndex];
                }

				// The player only moves along PlayerDir; its angle stays fixed while the universe
				// turns beneath it.
				Player.Position.X = PlayerDir.X * PlayerRadius;
				Player.Position.Z = PlayerDir.Y * PlayerRadius;

                Camera.ForcedTruck(Player.GetPosition2D() - new Vector2(Camera.TargetPosition.X, Camera.TargetPosition.Z));
			}

            return false;
		}

        /// <summary>
        /// A node counts as passed once it is within ClipwayWidthRatio of the player and has
        /// rotated past the player's direction, with one frame of rotation plus epsilon as
        /// tolerance.
        /// </summary>
        private bool PassedNextTravelNode(IAnimated next)
        {
            return ((next.GetPosition2D() - Player.GetPosition2D()).Length() < ClipwayWidthRatio && MathUtil.RotatedPassed(PlayerDir, next.GetPosition2D(), UniverseRotationVel * ClientManager.TS + MathUtil.Epsilon));
        }
		
		/// <summary>
		/// Sets PlayerRadius by interpolating the two route nodes' radii by how far the player's
		/// direction lies along the angle from the current node to the next, clamped to 0–1; e.g. a
		/// fraction of 0.25 between radii 2 and 3 gives 2.25.
		/// </summary>
		private void CalculatePlayerAnimRadius()
		{
			Vector2 currentPos = CurrentTravelNode.GetPosition2D();
			Vector2 nextPos = NextTravelNode.GetPosition2D();
			
			float sectorAngle = MathUtil.GetDirectionalAngleBetweenPoints(currentPos, nextPos, 1);
			float playerAngle = MathUtil.GetDirectionalAngleBetweenPoints(currentPos, PlayerDir, 1);
			
			float len = MathUtil.GetLerpAmount(0, sectorAngle, playerAngle);
			
			PlayerRadius = MathHelper.Lerp(currentPos.Length(), nextPos.Length(),
			                               MathHelper.Clamp(len, 0f, 1f));
		}



        /// <summary>
        /// True only when both are clip nodes and e appears in either list of s's rounded ring
        /// radius.
        /// </summary>
        private bool TravelNodesOnSameRing(IAnimated s, IAnimated e)
        {
            if (s is IANode && e is IANode)
            {
                float radius = (int)(s.GetPosition2D().Length() + 0.5f);

                if (ClipNodesByRadiusAndType[radius][false].Contains(e as IANode) || ClipNodesByRadiusAndType[radius][true].Contains(e as IANode))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

		#region Overriden Methods
		
		/// <summary>
		/// Fades the main UI and every name tag with the screen transition.
		/// </summary>
		public override void UpdateTransition()
		{
			MainControl.SetAlphaMultiplier(TransitionPosition);

            for (int i = 0; i < NameTags.Count; i++)
            {
                NameTags[i].SetAlphaMultiplier(TransitionPosition);
            }
			
			base.UpdateTransition();
		}
		
		/// <summary>
		/// Reads mouse and keyboard or gamepad input, eases it into roll, truck, orbit and zoom,
		/// and drives the camera; it also toggles name tags and starts node selection. Input is
		/// ignored until the screen is fully active and while a dialogue is open.
		/// </summary>
		public override void HandleInput()
		{
			if (TransitionState != ScreenTransitionState.Active)
			{
				return;
			}

            if (DialogueScreen != null && DialogueScreen.InManager)
            {
                return;
            }
			
			float ang = 0f;
			float zm = 0f;
			Vector2 thumbstr;
			Vector2 orb = Vector2.Zero;
			
			bool cursorTruckAttract = true;
			
			thumbstr = InputManager.UIController.ThumbSticks.Left;
			
			float thresh = HoldTimeThreshold;
			
			if (InputManager.UIController.Index == SPlayerIndex.KeyboardAndMouse)
			{
                // In keyboard mode the dead zone becomes MissionClipAlpha × TS instead of
                // HoldTimeThreshold × TS.
                thresh = MissionClipAlpha;
				
				if (SKeyboard.KeyStates[SKeys.LMB].State != ButtonState.Pressed 
				    && SKeyboard.KeyStates[SKeys.RMB].State != ButtonState.Pressed)
				{
					// Keyboard trucking: the left-stick value is multiplied by 55 while neither
					// mouse button is held.
					thumbstr *= 55f;

				}
				else
				{
					// Holding a mouse button turns mouse motion into camera control: trucking and
					// cursor attraction stop, the right button rolls with horizontal motion and
					// the left button orbits.
					cursorTruckAttract = false;
					thumbstr = Vector2.Zero;
					
					if (SKeyboard.KeyStates[SKeys.RMB].State == ButtonState.Pressed)
					{
						// e.g. 100 pixels of horizontal motion gives 100 × 22 × 0.000225 = 0.495
						// of roll input.
						ang = SKeyboard.MouseDelta.X * 22f * 0.000225f;
					}
					else
					{
						// e.g. a 10-pixel move gives 10 × 0.0033 × 22 = 0.726 of orbit input on
						// that axis.
						orb = SKeyboard.MouseDelta * 0.0033f * 22f;
					}
				}
				
				// Wheel up zooms with a negative value; e.g. a delta of 120 gives -300.
				zm = -SKeyboard.MouseWheelDelta * FresnelPower;
			}
			else
			{
				// Gamepad clicks are never held long enough to be rejected, because the timers
				// stay at zero.
				SelectHoldTime = 0f;
                TagHoldTime = 0f;
				// Right bumper minus left bumper gives ±0.025 before the TS scaling below.
				ang = ((InputManager.UIController.Buttons.RB.State == ButtonWrapperState.Pressed ? 1 : 0)
				    - (InputManager.UIController.Buttons.LB.State == ButtonWrapperState.Pressed ? 1 : 0)) * 0.025f;
				orb = InputManager.UIController.ThumbSticks.Right;
				zm = InputManager.UIController.Triggers.Left - InputManager.UIController.Triggers.Right;
				// Gamepad values are scaled by TS here; mouse values are per-frame deltas and stay
				// unscaled.
				ang *= ClientManager.TS;
				orb *= ClientManager.TS;
				zm *= ClientManager.TS;
				thumbstr *= ClientManager.TS;
			}
			
			MathUtil.Ease(ref RollInput, ang, RollEase, ClientManager.TS);
			Camera.RollTheta = RollInput;
			float ts = ClientManager.TS;
			// D-pad directions add ±TS on each axis on top of the stick.
			Vector2 truck = new Vector2(thumbstr.X
			                            - (InputManager.UIController.Buttons.Left.State == ButtonWrapperState.Pressed ? ts : 0f)
			                            + (InputManager.UIController.Buttons.Right.State == ButtonWrapperState.Pressed ? ts : 0f),
			                            thumbstr.Y
			                            - (InputManager.UIController.Buttons.Down.State == ButtonWrapperState.Pressed ? ts : 0f)
			                            + (InputManager.UIController.Buttons.Up.State == ButtonWrapperState.Pressed ? ts : 0f));
			
			// Dead zone scaled by TS, so the cut-off is the same in every frame-time unit.
			if (truck.Length() < thresh * ClientManager.TS)
			{
				truck = Vector2.Zero;
			}

			MathUtil.Ease(ref TruckInput.X, truck.X, TruckEase, ClientManager.TS);
			MathUtil.Ease(ref TruckInput.Y, truck.Y, TruckEase, ClientManager.TS);
			
			MathUtil.Ease(ref OrbitInput.X, orb.X, OrbitEase, ClientManager.TS);
			MathUtil.Ease(ref OrbitInput.Y, orb.Y, OrbitEase, ClientManager.TS);
			MathUtil.Ease(ref ZoomInput, zm, ZoomEase, ClientManager.TS);
			
			// While travelling, trucking is locked so the camera can follow the player, but orbit
			// and zoom still apply.
			if (!AnimationActive)
			{
				Camera.HandleInput(TruckInput, OrbitInput, ZoomInput, true);

                if (cursorTruckAttract)
				{
					DoCursorAttractLogic();
				}
			}
			else
			{
				Camera.HandleInput(Vector2.Zero, OrbitInput, ZoomInput, false);
			}

			if (!AnimationActive)
			{
				// The cursor grows toward 2 × NodeScale over a highlighted node and shrinks back
				// otherwise; it is frozen during travel.
				MathUtil.Ease(ref Cursor.Radius, DesiredCursorRadius, 0.2f, ClientManager.TS);
			}

			// A release counts only if the hold timer, still holding its value from the frame of
			// release, is under the threshold; enabling adds the tags to the manager and disabling
			// hides them.
			if (TagHoldTime < HoldTimeThreshold &&
				(InputManager.UIController.Buttons.Y.State == ButtonWrapperState.JustReleased
                || InputManager.UIController.Buttons.LB_Y.State == ButtonWrapperState.JustReleased))
			{
                if (!NameTagsActive)
                {
                    for (int i = 0; i < NameTags.Count; i++)
                    {
                        NameTags[i].AddControlToManager();
                    }
                    NameTagsActive = true;

                    AudioManager.PlaySound(SBType.UI, "infoSelect");
                }
                else
                {
                    for (int i = 0; i < NameTags.Count; i++)
                    {
                        NameTags[i].Hide();
                    }
                    NameTagsActive = false;

                    AudioManager.PlaySound(SBType.UI, "infoBack");
                }
			}

            // Re-sorted every frame while shown, so the order tracks camera movement.
            if (NameTagsActive)
            {
                SortNameTagsByDistance();
            }

            // A release of the select button with a node under the cursor builds the route first,
            // so TargetMissionNode is set before the panel offers a mission to confirm.
            if (!AnimationActive && HighlightedNode != null &&
				 SelectHoldTime < HoldTimeThreshold)
			{
                if (InputManager.UIController.Buttons.A.State == ButtonWrapperState.JustReleased
                    || InputManager.UIController.Buttons.LB_A.State == ButtonWrapperState.JustReleased)
                {
                    AudioManager.PlaySound(SBType.UI, "select");

                    GenerateTravelPath(PlayerMissionNode, HighlightedNode);
                    NodeSelected(HighlightedNode);
                }
			}

			if (!AnimationActive)
			{
				base.HandleInput();
			}

			// The hold timers update after the release checks above, so the time held up to the
			// release frame is still visible when the release is tested.
			if (InputManager.UIController.Index == SPlayerIndex.KeyboardAndMouse)
			{
				if (SKeyboard.KeyStates[SKeys.LMB].State == ButtonState.Pressed)
				{
					SelectHoldTime += ClientManager.GameTimeSeconds;
				}
				else
				{
					SelectHoldTime = 0f;
				}

				if (SKeyboard.KeyStates[SKeys.RMB].State == ButtonState.Pressed)
				{
					TagHoldTime += ClientManager.GameTimeSeconds;
				}
				else
				{
                    TagHoldTime = 0f;
				}
			}
		}

        /// <summary>
        /// Sorts the tags farthest first, scaling the squared-distance difference by 10000 and
        /// truncating it, so tags closer than 0.0001 apart compare equal. Then it hides and re-adds
        /// every tag in that order, followed by the main UI, so the main UI is added after all the
        /// tags.
        /// </summary>
        private void SortNameTagsByDistance()
        {
            NameTags.Sort((a, b) =>
            {
                return (int)((b.Attacher.DistanceSquaredToTarget() - a.Attacher.DistanceSquaredToTarget()) * 10000);
            });
            
            for (int i = 0; i < NameTags.Count; i++)
            {
                NameTags[i].Hide();
            }

            for (int i = 0; i < NameTags.Count; i++)
            {
                NameTags[i].AddControlToManager();
            }
            
            MainControl.Hide();
            MainControl.AddControlToManager();
        }
		
		/// <summary>
		/// When trucking input is almost zero, pulls the camera target toward the nearest node. The
		/// threshold 5E-6 / TS² keeps it frame-time independent; e.g. TS = 1 requires |TruckInput|
		/// &lt; ≈ 0.00224.
		/// </summary>
		private void DoCursorAttractLogic()
		{
			if (TruckInput.LengthSquared() < 5E-6f / Math.Max(MathUtil.Epsilon, ClientManager.TS * ClientManager.TS))
			{
                Vector2 cursorPos = Cursor.GetPosition2D();

				Vector2 inputVal = Vector2.Zero;

				Vector2 deltaNodeCursor = Vector2.Zero, nodePos = Vector2.Zero;
				
				float sqrdDist, min = float.MaxValue;
				
				MissionNode closest = null;
				
				for (int i = 0; i < MissionNodes.Count; i++)
				{
					nodePos = MissionNodes[i].Position;
					deltaNodeCursor.X = nodePos.X - cursorPos.X;
					deltaNodeCursor.Y = nodePos.Y - cursorPos.Y;
					
					sqrdDist = deltaNodeCursor.X * deltaNodeCursor.X + deltaNodeCursor.Y * deltaNodeCursor.Y;
					
					if (sqrdDist < min)
					{
						min = sqrdDist;
						closest = MissionNodes[i];
					}
				}
				
				// The pull is min(dist, 5E-4 × Camera.Distance / dist) along the unit direction,
				// so it strengthens as the cursor nears the node but never exceeds the remaining
				// distance; e.g. dist 0.5 and camera distance 10 give min(0.5, 0.01) = 0.01.
				if (closest != null)
				{
					float dist;

					nodePos = closest.Position;
					deltaNodeCursor.X = nodePos.X - cursorPos.X;
					deltaNodeCursor.Y = nodePos.Y - cursorPos.Y;
					dist = Math.Max(MathUtil.Epsilon, (float)Math.Sqrt(deltaNodeCursor.X * deltaNodeCursor.X + deltaNodeCursor.Y * deltaNodeCursor.Y));

                    deltaNodeCursor.X = deltaNodeCursor.X / dist;
                    deltaNodeCursor.Y = deltaNodeCursor.Y / dist;
					
					#region Inverse Mag Damping
                    float invMag = 1f / dist;
                    invMag *= 5E-4f * Camera.Distance; // Helps prevent speed on huge distances
					invMag = Math.Min(dist, invMag);
                    inputVal.X = deltaNodeCursor.X * invMag;
                    inputVal.Y = deltaNodeCursor.Y * invMag;
					#endregion
				}
				
				// With no nodes the vector stays zero, so this truck is a no-op.
				Camera.ForcedTruck(inputVal * ClientManager.TS);
			}
		}
		
		/// <summary>
		/// Highlights the nearest node whose centre lies within (NodeScale + CursorScale) × 2 =
		/// 0.22 of the cursor, compared squared (0.0484). Sound, label text and cursor size change
		/// only when the highlighted node changes.
		/// </summary>
		private void DoCursorHighlightLogic()
		{
			Vector2 deltaCursorNode = Vector2.Zero;
			Vector2 nodePos;
			MissionNode potHighlight = null;
			float sqrdLen;
			float min = float.MaxValue;
			for (int i = 0; i < MissionNodes.Count; i++)
			{
                nodePos = MissionNodes[i].Position;
				deltaCursorNode.X = nodePos.X - Cursor.Position.X;
				// Map Y is compared with world Z, matching the X/Z layout of the map plane.
				deltaCursorNode.Y = nodePos.Y - Cursor.Position.Z;
				sqrdLen = deltaCursorNode.X * deltaCursorNode.X + deltaCursorNode.Y * deltaCursorNode.Y;
				if (sqrdLen < min && sqrdLen <= (float)Math.Pow((NodeScale + (CursorScale)) * 2d, 2))
				{
					potHighlight = MissionNodes[i];
					min = sqrdLen;
				}
			}
			if (potHighlight != HighlightedNode)
			{
				HighlightedNode = potHighlight;
				
				HighlightedNodeName.SetText(potHighlight != null ? potHighlight.Name : "");
				
				DesiredCursorRadius = potHighlight != null ? NodeScale * 2f : CursorScale;
			
				if (potHighlight != null)
				{
					AudioManager.PlaySound(SBType.UI, "cursorOver");
				}
			}
		} 
		
		/// <summary>
		/// Advances the spin during travel, places mission and clip nodes for the current Rotation,
		/// and runs the travel animation; outside travel it then moves the cursor and player,
		/// refreshes the readouts and the highlight, and updates nodes and sprites.
		/// </summary>
		public override void Update()
		{
            if (RotationActive)
            {
                Rotation += UniverseRotationVel * ClientManager.TS;
            }

            float cos = (float)Math.Cos(Rotation);
            // The negated sine gives RotateVector2 the same turning direction as CreateRotationY
            // below.
            float sin = (float)Math.Sin(-Rotation);
            UniverseMatrix = Matrix.CreateRotationY(Rotation);
			
			Camera.Update(ClientManager.GameTime, null);
            
			for (int i = 0; i < MissionNodes.Count; i++)
			{
				MissionNodes[i].Update(Rotation);
			}

            Vector2 clippingNodePosOffset;

			// Each frame rotates from the stored unrotated positions rather than adding to the
			// last frame's result, so rounding error does not build up.
			for (int i = 0; i < ClippingNodePositions.Length; i++)
			{
                clippingNodePosOffset = new Vector2(ClippingNodePositions[i].X, ClippingNodePositions[i].Z);
                clippingNodePosOffset = MathUtil.RotateVector2(clippingNodePosOffset, cos, sin);

                ClippingNodes[i].Position.X = clippingNodePosOffset.X;
				ClippingNodes[i].Position.Z = clippingNodePosOffset.Y;
			}

            // On the frame the trip ends, everything below, base.Update included, is skipped;
            // EndAnimation has already refreshed nodes and sprites.
            if (AnimateTravel())
            {
                return;
            }

			Cursor.Position = Camera.TargetPosition;
			
			if (PlayerMissionNode != null)
			{
				Player.Position = PlayerMissionNode.GetPosition();
			}
			
			RadiusBar.Current = Cursor.GetPosition2D().Length();
			
			float thetaLerp = ThetaBar.Current;

            // The transpose of a pure rotation is its inverse, so this gives the cursor's position
            // in the universe's own frame.
            Vector3 tPos = Vector3.Transform(Cursor.Position, Matrix.Transpose(UniverseMatrix));

			MathUtil.Ease(ref thetaLerp, MathUtil.Atan3(-tPos.Z, tPos.X), MissionClipAlpha, ClientManager.TS);
			ThetaBar.Current = thetaLerp;
			
			if (!AnimationActive)
			{
				DoCursorHighlightLogic();
			}
			
			ClientManager.UpdateIANodes();
			ClientManager.UpdateAnimatedSprites();
			
			base.Update();
		}
		
        /// <summary>
        /// Opens a side panel for node: its name, scrolling description, a list of its unlocked
        /// missions, and a description area that shows the mission under the cursor. Selecting a
        /// mission opens a Confirm/Cancel pop-up, and Confirm closes the pop-ups, records the
        /// mission and starts travel along the route GenerateTravelPath built.
        /// </summary>
        private void NodeSelected(MissionNode node)
        {
            float border = UIThemes.Standard.BorderWidth;
            Color solid = new Color(SolidColor); solid.A = 255;
            Color outline = new Color(OutlineColor); outline.A = 255;

            // Row heights 1, 2, 1, 2, 4: title, description, missions header, mission list and
            // mission description.
            UIGrid main = new UIGrid(BlendType.Alpha, border,
                    outline,
                    outline, 0,
                    outline, outline,
                    "solid",
                    "solid",
                    "solid",
                    "solid",
                    "solid",
                    solid, null,
                    new GridDefinition(PartitionType.Column, 1),
                    new GridDefinition(PartitionType.Row, 1),
                    new GridDefinition(PartitionType.Row, 2),
                    new GridDefinition(PartitionType.Row, 1),
                    new GridDefinition(PartitionType.Row, 2),
                    new GridDefinition(PartitionType.Row, 4));

            float mShadowRatio = 1f / 20f;
            float mShadowAlphaFactor = .1f;
            float scrollBarWidth = .025f + .005f;
            float scrollBarWidthRatio = .02f;

            main.AddUIControl(0, 0, new UIShadowedLabel(Alignment.Center, BlendType.Alpha,
                UIThemes.StandardLargeFont.Font, outline, outline, "[" + node.Name + "]", false,
                null));

            main.AddUIControl(1, 0, new UIScrollText(BlendType.Alpha, 
                Alignment.Left, UIThemes.Standard, .03f, node.GetDescription(), this)
                { ScrollBarWidthRatio = scrollBarWidthRatio });
            
            main.AddUIControl(2, 0, new UIShadowedLabel(Alignment.Center, BlendType.Alpha,
                UIThemes.StandardLargeFont.Font, outline, outline, "[Missions]", false,
                null));

            UIList missionsList = new UIList(UIThemes.Standard, 3, scrollBarWidth);
            missionsList.ScrollBarWidthRatio = scrollBarWidthRatio;

            main.AddUIControl(3, 0, missionsList);

            MissionDescription = new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, .03f, "", null);
            MissionDescription.ScrollBarWidthRatio = scrollBarWidthRatio;

            main.AddUIControl(4, 0, MissionDescription);

            Mission m;
            List<UIControl> missionControls = new List<UIControl>();

            UICanvas missonLetter;

            float mShadowRatio2 = mShadowRatio;
            float mShadowAlphaFactor2 = mShadowAlphaFactor;

			for (int i = 0; i < node.MissionIDs.Count; i++)
			{
                // Copied into a loop-scoped local so each lambda below keeps its own mission id;
                // the for-loop index i is shared across iterations.
                int seed = node.MissionIDs[i];
                m = MissionManager.Missions[node.MissionIDs[i]];
                
                // Locked missions get no entry in the list.
                if (m.Unlocked)
                {
                    UIGrid missionGrid = new UIGrid(BlendType.Alpha, border,
                          outline,
                          outline, border,
                          outline, outline,
                          "solid",
                          "solid",
                          "solid",
                          "solid",
                          "solid",
                          solid, this,
                          new GridDefinition(PartitionType.Row, 1),
                          new GridDefinition(PartitionType.Column, .90f),
                          new GridDefinition(PartitionType.Column, .10f));

                    missionGrid.AddUIControl(0, 0, new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font,
                        outline, outline, m.Name, false, mShadowRatio2, mShadowAlphaFactor2, null));

                    // Completed missions get a check mark in the narrow right column.
                    if (m.Completed)
                    {
                        missonLetter = new UICanvas();

                        missonLetter.AddUIControl(.2f, .2f, .6f, .6f, new UIGraphic(Alignment.Center, BlendType.Alpha,
                            "checkMark", UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight));

                        missionGrid.AddUIControl(0, 1, missonLetter);
                    }

                    missionGrid.OnSelectLogic = () =>
                    {
                        float gridRight = missionGrid.OwningScreen.MainControl.DisplayRectangle.Right;
                        float gridTop = missionGrid.DisplayRectangle.Top;
                        float gridWidth = missionGrid.DisplayRectangle.Size.X * .5f;
                        float gridHeight = .25f;

                        UIPopUpScreen pop = GameScreenManager.CreatePopUp(this, null, 1f, false, missionGrid,
                            new Vector2(gridRight, gridTop), new Vector2(0f, gridHeight),
                            new Vector2(gridRight, gridTop), new Vector2(gridWidth, gridHeight),
                            "Confirm", "Cancel");

                        pop.Buttons["Confirm"].OnSelectLogic = () =>
                            {
                                // ChainBack set before Back so closing the confirm pop-up also
                                // closes the panel behind it.
                                pop.ChainBack = true;
                                pop.Back(true);

                                SelectedMission = MissionManager.Missions[seed];

                                BeginAnimation();
                            };

                            pop.MainControl.SetForegroundColor(UIThemes.Dialogue.TextHighlight);
                        };

                    // Inspecting a mission moves the UI cursor to the centre of the mission
                    // description.
                    missionGrid.OnInspectionLogic = GetMissionInspect(missionGrid, MissionManager.Missions[seed]);

                    missionGrid.OnCursorOverDelegate = () =>
                    {
                        MissionDescription.SetText(MissionManager.Missions[seed].GetDescription(false), UIThemes.Standard);
                    };

                    missionControls.Add(missionGrid);
                }
			}

            missionsList.SetControls(missionControls);

            // Panel 35% of the main UI's width and its full height, anchored at its top-left and
            // opening from zero width, with a right transition edge and automatic transition speed
            // 0.2.
            UIPopUpScreen descPanel = GameScreenManager.CreatePopUp(this, main, 0f, false, null, 
                MainControl.DisplayRectangle.TopLeft, new Vector2(0f, MainControl.DisplayRectangle.Size.Y), MainControl.DisplayRectangle.TopLeft, 
                new Vector2(MainControl.DisplayRectangle.Size.X * .35f, MainControl.DisplayRectangle.Size.Y), new string[0])
                .SetTransitionEdges(EdgeType.Right).SetAutoTransSpeed(.2f);

            // First throws on an empty list, so the node must have at least one unlocked mission.
            descPanel.AutoCursorFocus = missionControls.First();

            descPanel.OnExitLogic = () =>
            {
                UIManager.Cursor.Hide();
            };
        }

        private UIEvent GetMissionInspect(UIControl creator, Mission mission)
        {
            UIEvent inspect = new UIEvent(() =>
            {
                UIManager.Cursor.SetPosition(MissionDescription.DisplayRectangle.CenterX, MissionDescription.DisplayRectangle.CenterY, false);
            });

            return inspect;
        }

        /// <summary>
        /// Calls to this method are dropped from builds without the DEV symbol. It replaces
        /// creator's select and inspect actions with a seed picker: current seed, a Random entry
        /// that sets seed 0, and every named seed sorted by name, with seeds not in use shown in
        /// green. Choosing an entry stores the seed, saves, and closes both the picker and branch.
        /// </summary>
        [Conditional("DEV")]
        private void SetMissionInspectBranch(UIPopUpScreen branch, UIControl creator, Mission mission,
            Dictionary<string, int> seeds,
            VoidDelegate save, VoidDelegate renameSave,
            ToIntDelegate<Mission> getSeed, DoubleInstanceMethod<Mission, int> setSeed)
        {
            creator.OnSelectLogic = () =>
            {
                List<UIControl> controls = new List<UIControl>();

                UILabel currentSeed = new UILabel(MissionManager.GetCurrentSeed(getSeed(mission), seeds), null);
                currentSeed.SetForegroundColor(new Color(160, 160, 160, 200));
                controls.Add(currentSeed);

                UIGrid randBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);

                randBorder.OnSelectLogic = () =>
                {
                    setSeed(mission, 0);
                    randBorder.OwningScreen.Back(true);
                    // Assigned right after Back(true) is requested, so when the picker's screen
                    // exits, branch is closed as well.
                    randBorder.OwningScreen.OnExitLogic = () =>
                    {
                        branch.Back(true);
                    };
                    save();
                };

                randBorder.AddUIControl(0, 0, new UILabel("Random", null));
                controls.Add(randBorder);

                List<string> seedNames = seeds.Keys.ToList();
                seedNames.Sort();

                UILabel seedLabel;

                foreach (string name in seedNames)
                {
                    UIGrid seedBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                    seedLabel = new UILabel(name, null);
                    seedBorder.AddUIControl(0, 0, seedLabel);

                    int seed = seeds[name];

                    if (MissionManager.BGSeedNotInUse(seed))
                    {
                        seedLabel.SetForegroundColor(DrawUtil.TargetReticleGreen);
                    }

                    // The name is kept for the rename and delete actions below.
                    string seedName = name;

                    seedBorder.OnSelectLogic = () =>
                    {
                        setSeed(mission, seed);
                        seedBorder.OwningScreen.Back(true);
                        seedBorder.OwningScreen.OnExitLogic = () =>
                        {
                            branch.Back(true);
                        };
                        save();
                    };

                    // Inspecting a seed opens Rename and Delete; Rename asks for up to 32
                    // characters, and Delete asks for a further Confirm before removing the seed
                    // and saving.
                    seedBorder.OnInspectionLogic = () =>
                    {
                        UIPopUpScreen seedBranch = GameScreenManager.CreatePopUp(this, null, 1f, false, seedBorder,
                            seedBorder.DisplayRectangle.TopLeft, Vector2.Zero,
                            seedBorder.DisplayRectangle.TopLeft, seedBorder.DisplayRectangle.Size * new Vector2(1f, 2f),
                            "Rename", "Delete");

                        seedBranch.OnExitLogic = () =>
                        {
                            seedBorder.OwningScreen.Back(true);
                        };

                        seedBranch.Buttons["Rename"].OnSelectLogic = () =>
                        {
                            InputManager.ShowKeyboard(this, seedBranch.Buttons["Rename"], "Please Enter Desired Name of Seed", (s) =>
                            {
                                MissionManager.RenameSeed(seeds, seedName, s);
                                renameSave();
                                seedBranch.Back(true);
                            }, seedName, 32, false);
                        };

                        seedBranch.Buttons["Delete"].OnSelectLogic = () =>
                        {
                            UIControl deleteButton = seedBranch.Buttons["Delete"];
                            UIPopUpScreen confirm = GameScreenManager.CreatePopUp(this, null, 1f, false, deleteButton,
                                deleteButton.DisplayRectangle.TopLeft, Vector2.Zero,
                                deleteButton.DisplayRectangle.TopLeft, deleteButton.DisplayRectangle.Size, "Confirm");

                            confirm.Buttons["Confirm"].OnSelectLogic = () =>
                            {
                                MissionManager.DeleteSeed(seeds, seedName);
                                renameSave();
                                confirm.Back(true);
                                confirm.OnExitLogic = () =>
                                {
                                    seedBranch.Back(true);
                                };
                            };
                        };
                    };

                    controls.Add(seedBorder);
                }

                // The picker shows four rows and unrolls from creator's top-left to four times its
                // height.
                GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 4, .03f, controls), 0f, false, creator,
                    creator.DisplayRectangle.TopLeft, new Vector2(0f, creator.DisplayRectangle.Size.Y * 4f),
                    creator.DisplayRectangle.TopLeft, creator.DisplayRectangle.Size * new Vector2(1f, 4f), new string[0]);
            };

            // Select and inspect open the same picker.
            creator.OnInspectionLogic = creator.OnSelectLogic;
        }

        /// <summary>
        /// Draw order: rings, clipways, travel sectors and grids first, then the sprites, then the
        /// prime axes, then lines drawn with no depth test, then node meshes and finally the
        /// background orb.
        /// </summary>
        public override void Draw()
        {
            DrawRings();
            DrawClipways();
            DrawTravelSectors();
            DrawGrids();
            
            Sprite3DBatch.Update();
            Sprite3DBatch.Draw(DepthStencilState.None);
            
            DrawPrimeAxis();
			
			LineBatch.Update();
			LineBatch.Draw(DepthStencilState.None);
			
            DrawNodes();
            DrawBGOrb();

            base.Draw();
        }
		
		/// <summary>
		/// Draws the background orb scaled to the outer ring: once with the Orb technique's noise
		/// and gradients, then again with Outline. It culls clockwise faces, the opposite winding
		/// to the other meshes.
		/// </summary>
		private void DrawBGOrb()
		{
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.RasterizerState = RasterizerState.CullClockwise;
            ClientManager.Device.DepthStencilState = DepthStencilState.Default;
			
			Eff.Parameters["World"].SetValue(Matrix.CreateScale(MapManager.RingRadii.Last()) );
			Eff.Parameters["ViewProjection"].SetValue(Camera.ViewProjection);
			Eff.Parameters["CameraForward"].SetValue(Camera.Forward);
			Eff.Parameters["CameraPosition"].SetValue(Camera.Position);
			
			Eff.Parameters["LineThickness"].SetValue(0.02f);
			Eff.Parameters["OutlineColor"].SetValue(OutlineColor);
			Eff.Parameters["Time"].SetValue(ClientManager.TotalGameTimeSeconds);
			
			Eff.Parameters["PermutationMap"].SetValue(TextureManager.ConeSimplexPermutationMap);
			Eff.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
			Eff.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
			
			Eff.Parameters["InitialFrequency"].SetValue((int)6);
			Eff.Parameters["InitialAmplitude"].SetValue((int)1);
			Eff.Parameters["Amplitude"].SetValue((int)1);
			Eff.Parameters["Octaves"].SetValue((int)1);
			Eff.Parameters["Lacunarity"].SetValue((float)2.13);
			Eff.Parameters["Gain"].SetValue((float)0.51);
			// Lerp amount (cos t + 0.25) × 0.5 runs from -0.375 to 0.625 and MathHelper.Lerp does
			// not clamp, so the noise scale swings between ≈ 0.0438 and ≈ 0.1138.
			Eff.Parameters["NoiseScale"].SetValue(Vector3.One
			                                      * MathHelper.Lerp(0.07f, 0.14f, ((float)Math.Cos((ClientManager.TotalElapsedGameTimeSeconds * 1f)) + 0.25f) * 0.5f));
			Eff.Parameters["NoiseOffset"].SetValue(Vector3.One * ClientManager.TotalElapsedGameTimeSeconds * 0.025f);
			Eff.Parameters["ColorPower"].SetValue((int)1);
			Eff.Parameters["AlphaPower"].SetValue((float)0.5);
			
			Eff.Parameters["NumColorStoppers"].SetValue(OrbColorStoppers.Length);
			Eff.Parameters["GradientStoppers"].SetValue(OrbColorStoppers);
			Eff.Parameters["NumAlphaStoppers"].SetValue(OrbAlphaStoppers.Length);
			Eff.Parameters["AlphaGradientStoppers"].SetValue(OrbAlphaStoppers);
			
			Eff.CurrentTechnique = Eff.Techniques["Orb"];
			OrbPrimitive.SetDeviceToDrawPrimitive();
			
			Eff.CurrentTechnique.Passes[0].Apply();
			OrbPrimitive.DrawPrimitive();
			
			Eff.CurrentTechnique = Eff.Techniques["Outline"];
			OrbPrimitive.SetDeviceToDrawPrimitive();

			Eff.CurrentTechnique.Passes[0].Apply();
			OrbPrimitive.DrawPrimitive();
		}

		/// <summary>
		/// The vertical axis and the up cone are drawn unrotated; the horizontal axis with its
		/// arrow is drawn twice with the universe's rotation, the second time a further quarter
		/// turn round, giving two perpendicular arrows that spin with the map.
		/// </summary>
		private void DrawPrimeAxis()
		{
            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            ClientManager.Device.DepthStencilState = DepthStencilState.Default;
			
			Eff.CurrentTechnique = Eff.Techniques["Outline"];
			PrimeAxis.SetDeviceToDrawPrimitive();
			
			Eff.Parameters["ViewProjection"].SetValue(Camera.ViewProjection);
			Eff.Parameters["CameraUp"].SetValue(Camera.Up);
			Eff.Parameters["CameraForward"].SetValue(Camera.Forward);
			
			Eff.Parameters["World"].SetValue(Matrix.Identity);
			Eff.Parameters["LineThickness"].SetValue(LineThickness);
			Eff.Parameters["SolidColor"].SetValue(SolidColor);
			Eff.Parameters["OutlineColor"].SetValue(OutlineColor);

			for (int p = 0; p < Eff.CurrentTechnique.Passes.Count; p++)
			{
                Eff.CurrentTechnique.Passes[p].Apply();
				PrimeAxis.DrawPrimitive();
			}
			
            Eff.Parameters["World"].SetValue(UniverseMatrix);
			for (int p = 0; p < Eff.CurrentTechnique.Passes.Count; p++)
			{
				Eff.CurrentTechnique.Passes[p].Apply();
				
				Axis.DrawPrimitive();
				Eff.CurrentTechnique.Passes[p].Apply();
				AxisArrow.DrawPrimitive();
			}

            Eff.Parameters["World"].SetValue(UniverseMatrix * Matrix.CreateRotationY(MathHelper.PiOver2));
			
			for (int p = 0; p < Eff.CurrentTechnique.Passes.Count; p++)
			{
                Eff.CurrentTechnique.Passes[p].Apply();
				
				Axis.DrawPrimitive();
				Eff.CurrentTechnique.Passes[p].Apply();
				AxisArrow.DrawPrimitive();
			}
			
			Eff.Parameters["World"].SetValue(Matrix.Identity);
			for (int p = 0; p < Eff.CurrentTechnique.Passes.Count; p++)
			{
                Eff.CurrentTechnique.Passes[p].Apply();
				
				UpAxisCone.DrawPrimitive();
			}

		}
		
		/// <summary>
		/// Draws every ring with all passes of the Outline technique at RingAlpha, untransformed,
		/// because rings are circles about the spin axis.
		/// </summary>
		private void DrawRings()
		{
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            ClientManager.Device.DepthStencilState = DepthStencilState.Default;
			
			Eff.CurrentTechnique = Eff.Techniques["Outline"];
			Eff.Parameters["World"].SetValue(Matrix.Identity);
			Eff.Parameters["ViewProjection"].SetValue(Camera.ViewProjection);
			Eff.Parameters["CameraUp"].SetValue(Camera.Up);
			Eff.Parameters["CameraForward"].SetValue(Camera.Forward);
			
			Eff.Parameters["LineThickness"].SetValue(LineThickness);
			Eff.Parameters["SolidColor"].SetValue(SolidColor);
			Eff.Parameters["OutlineColor"].SetValue(OutlineColor);
			Eff.Parameters["Alpha"].SetValue(RingAlpha);

			for (int r = 0; r < RingPrimitives.Length; r++)
			{
				RingPrimitives[r].SetDeviceToDrawPrimitive();

				for (int p = 0; p < Eff.CurrentTechnique.Passes.Count; p++)
				{
					Eff.CurrentTechnique.Passes[p].Apply();
					RingPrimitives[r].DrawPrimitive();
				}
			}
		}
		
        /// <summary>
        /// Draws the clipways with only pass 1 of Outline, rotated by UniverseMatrix and reading
        /// depth without writing it, so translucent tubes do not hide each other. Mission clipways
        /// use MissionClipAlpha and ring links NoMissionClipAlpha.
        /// </summary>
        private void DrawClipways()
        {
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
			ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;

            Eff.CurrentTechnique = Eff.Techniques["Outline"];
            Eff.Parameters["LineThickness"].SetValue((float)2.5E-3);
            Eff.Parameters["SolidColor"].SetValue(OutlineColor);
            Eff.Parameters["OutlineColor"].SetValue(OutlineColor);
            Eff.Parameters["Alpha"].SetValue(MissionClipAlpha);
            SpherePrim.SetDeviceToDrawPrimitive();

            Eff.Parameters["ViewProjection"].SetValue(Camera.ViewProjection);
            Eff.Parameters["CameraUp"].SetValue(Camera.Up);
            Eff.Parameters["CameraForward"].SetValue(Camera.Forward);


            Eff.Parameters["World"].SetValue(UniverseMatrix);

            for (int r = 0; r < NumMissionClipways; r++)
            {
                Eff.CurrentTechnique.Passes[1].Apply();
                Clipways[r].DrawPrimitive();
            }

            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;

            Eff.Parameters["Alpha"].SetValue(NoMissionClipAlpha);

            for (int r = NumMissionClipways; r < Clipways.Length; r++)
            {
                Eff.CurrentTechnique.Passes[1].Apply();
                Clipways[r].DrawPrimitive();
            }
        }

        /// <summary>
        /// Draws each node's mesh at NodeScale at its current position, with all Outline passes,
        /// choosing the mesh by node type.
        /// </summary>
        private void DrawNodes()
        {
            ClientManager.Device.BlendState = BlendState.Opaque;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            ClientManager.Device.DepthStencilState = DepthStencilState.Default;

            Eff.CurrentTechnique = Eff.Techniques["Outline"];
            Eff.Parameters["LineThickness"].SetValue(LineThickness);
            Eff.Parameters["OutlineColor"].SetValue(OutlineColor);
            Eff.Parameters["ViewProjection"].SetValue(Camera.ViewProjection);
            Eff.Parameters["CameraUp"].SetValue(Camera.Up);
            Eff.Parameters["CameraForward"].SetValue(Camera.Forward);

            Primitive3D prim = SpherePrim;
            
            Vector3 solid;

			for (int i = 0; i < MissionNodes.Count; i++)
			{
                // A type outside these three cases reuses the mesh chosen for the previous node, a
                // sphere for the first one.
                switch (MissionNodes[i].Type)
                {
                    case MissionNodeType.Story:
                        prim = SpherePrim;
                        break;
                    case MissionNodeType.Side:
                        prim = CubePrim;
                        break;
                    case MissionNodeType.Challange:
                        prim = PolyPrismPrim;
                        break;
                }

                // Completion 0 gives black and 1 gives NodeCompleteColor; e.g. 0.5 gives (0.25,
                // 0.5, 0.25).
                solid = Vector3.Lerp(SolidColor, NodeCompleteColor, MissionNodeCompletion[i]);
                
                Eff.Parameters["World"].SetValue(Matrix.CreateScale(NodeScale) * Matrix.CreateTranslation(MissionNodes[i].GetPosition()));
                Eff.Parameters["SolidColor"].SetValue(solid);

                prim.SetDeviceToDrawPrimitive();

                for (int p = 0; p < Eff.CurrentTechnique.Passes.Count; p++)
                {
                    Eff.CurrentTechnique.Passes[p].Apply();
                    prim.DrawPrimitive();
                }
			}
		}
		
		/// <summary>
		/// Draws the grid slices in wireframe with depth read only, first at +PlaneYPos and then
		/// mirrored at -PlaneYPos, outlining a sphere around the map.
		/// </summary>
		private void DrawGrids()
		{
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.RasterizerState = DrawUtil.RS_WireFrame;
            ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;
			
			Eff.CurrentTechnique = Eff.Techniques["Grid"];
			Eff.Parameters["ViewProjection"].SetValue(Camera.ViewProjection);
			Eff.Parameters["CameraPosition"].SetValue(Camera.Position);
			
			// Uses the direction toward the camera target rather than Camera.Forward.
			Eff.Parameters["CameraForward"].SetValue(Vector3.Normalize(Camera.TargetPosition
			                                                           - Camera.Position));
			Eff.Parameters["SolidColor"].SetValue(OutlineColor);
			
			for (int i = 0; i < Grids.Length; i++)
			{
				Grids[i].SetDeviceToDrawPrimitive();
                Eff.Parameters["World"].SetValue(Matrix.CreateTranslation(0, PlaneYPos[i], 0));
                Eff.CurrentTechnique.Passes[0].Apply();
				Grids[i].DrawPrimitive();
			}
			for (int i = 0; i < Grids.Length; i++)
			{
				Grids[i].SetDeviceToDrawPrimitive();
                Eff.Parameters["World"].SetValue(Matrix.CreateTranslation(0, -PlaneYPos[i], 0));
                Eff.CurrentTechnique.Passes[0].Apply();
                Grids[i].DrawPrimitive();
			}
		}
        
        /// <summary>
        /// Draws the current route's sectors with culling and depth testing off, so the whole route
        /// stays visible. Each sector is drawn twice, pass 0 with non-premultiplied blending and
        /// pass 1 additively.
        /// </summary>
        private void DrawTravelSectors()
        {
            // Turns the sectors by the spin since they were built, keeping them on the clip nodes,
            // which Update rotates by the full Rotation.
            Matrix travelTransMat = Matrix.CreateRotationY(Rotation - TravelSectorRotation);

			ClientManager.Device.RasterizerState = RasterizerState.CullNone;
			ClientManager.Device.DepthStencilState = DepthStencilState.None;

            Eff.CurrentTechnique = Eff.Techniques["Outline"];
            
            Eff.Parameters["World"].SetValue(travelTransMat);
            Eff.Parameters["ViewProjection"].SetValue(Camera.ViewProjection);
            Eff.Parameters["CameraUp"].SetValue(Camera.Up);
            Eff.Parameters["CameraForward"].SetValue(Camera.Forward);
            
            Eff.Parameters["LineThickness"].SetValue(LineThickness);
            Eff.Parameters["SolidColor"].SetValue(TravelPathColor);
            Eff.Parameters["OutlineColor"].SetValue(new Vector3(ClipwayWidthRatio, 0, 0));
            Eff.Parameters["Alpha"].SetValue(1);

            for (int i = 0; i < TravelSectors.Count; i++)
            {
                TravelSectors[i].SetDeviceToDrawPrimitive();

                ClientManager.Device.BlendState = BlendState.NonPremultiplied;
                Eff.CurrentTechnique.Passes[0].Apply();
                TravelSectors[i].DrawPrimitive();

                ClientManager.Device.BlendState = BlendState.Additive;
                Eff.CurrentTechnique.Passes[1].Apply();
                TravelSectors[i].DrawPrimitive();
            }
        }

        /// <summary>
        /// Hides the UI cursor, then runs at most one chat: a pending one-time map chat first,
        /// otherwise the active mission's map chat. Only when no chat runs does a requested node
        /// panel open, using a route from the node to itself so TargetMissionNode is set, and the
        /// request is cleared so it happens once.
        /// </summary>
        public override void OnTransitionInComplete()
        {
            UIManager.Cursor.Hide();
            base.OnTransitionInComplete();

            AChat chat;

            chat = MapManager.GetOneTimeChat();

            if (chat == null && ActiveMission != null)
            {
                chat = ActiveMission.MapChat;
            }

            if (chat != null)
            {
                chat.DoActionLocal();
                DialogueScreen = UIManager.ActiveDialogue;
            }
            else
            {
                if (NodeToOpenOnTransitionComplete != null)
                {
                    GenerateTravelPath(NodeToOpenOnTransitionComplete, NodeToOpenOnTransitionComplete);
                    NodeSelected(NodeToOpenOnTransitionComplete);
                    NodeToOpenOnTransitionComplete = null;
                }
            }
        }

        /// <summary>
        /// Hides any shown name tags and resets the toggle, so they are hidden when the screen
        /// exits.
        /// </summary>
        public override void OnExit()
        {
            if (NameTagsActive)
            {
                for (int i = 0; i < NameTags.Count; i++)
                {
                    NameTags[i].Hide();
                }
                NameTagsActive = false;
            }

            base.OnExit();
        }

        #endregion
    }
}
