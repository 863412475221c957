/*
 * Places a scaled model of the game world inside a screen rectangle. The map has lettered row
 * labels, numbered column labels and a grid, and it draws entity and waypoint markers, a dashed
 * crosshair through the local ship, the dynamic boundary edges, a box for the camera's view, and
 * static obstacle outlines. Each world position becomes map coordinates through lerp weights taken
 * from WorldRect and applied to MapDisplayRect, so UpdateDisplayRect has to run before Update or
 * UpdateObstacleLines give useful positions. The constructor subscribes to EventManager events
 * that keep the marker, waypoint and obstacle dictionaries in sync, and Dispose removes those
 * subscriptions. Obstacle points pass from ObstaclePoints into the ObstacleData vertex array and
 * then into a circular buffer, which DrawSpecialCase draws as a line list.
 */
using System;
using System.Linq;

using System.Collections.Generic;

using Microsoft.Xna.Framework;

using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Util;

namespace CydeTia.GUI.Controls {
    /// <summary>
    /// This class represents the Game Map displayed on all Start Menu data pages.
    /// </summary>
    public class UIGameMap : UIControl {
        /// <summary>
        /// World units per grid cell, rounded to the nearest whole cell count when the grids are
        /// built; for example a world 10000 units wide gets 4 columns. It is static and not
        /// readonly, and only InitGridLabels reads it, so a change affects only maps constructed
        /// afterwards.
        /// </summary>
        public static float DesiredWorldDistancePerGridLine = 2500.0f;
        /// <summary>
        /// Half of EntityMarkerScale (0.0075), used to center marker rectangles on their position.
        /// </summary>
        public static readonly float EntityMarkerHalfScale = EntityMarkerScale / 2.0f;
        /// <summary>
        /// Its alpha of 255 is also the base value for the stealth fade in Update.
        /// </summary>
        public static readonly Color EnemyTint = new Color(255, 60, 20, 255);
        public static readonly Color FriendlyTint = new Color(20, 255, 60, 255);
        /// <summary>
        /// Marker width in display units; marker height is this value times 1.7777778.
        /// </summary>
        public const float EntityMarkerScale = 0.015f;
        public const float WireframeScaleMultiplier = 1.0f;
        /// <summary>
        /// Thickness of the dashed hatch lines; the horizontal ones multiply it by the screen
        /// aspect ratio.
        /// </summary>
        private const float HatchWidth = 0.005f;
        private const float MinWaypointRadius = 60.0f;
        public static readonly Color ObstacleColor = new Color(255, 255, 255, 255);
        /// <summary>
        /// ObstacleData holds two vertices per line, so this gives an 8000-vertex staging array.
        /// </summary>
        private const int MAX_OBSTACLE_LINES = 4000;
        public CydeTia.Util.RectangleF WorldRect;
        /// <summary>
        /// World width divided by world height times the screen aspect ratio; for example a 20000
        /// by 10000 world on a 2.0 aspect screen gives 1.0. UpdateDisplayRect uses this ratio to
        /// inscribe the map.
        /// </summary>
        public float WorldRectAspectRatioAdjustedForScreenAspectRatio;
        /// <summary>
        /// The part of DisplayRectangle left after the label strips, shrunk to the world's ratio;
        /// every marker position is a lerp between its edges.
        /// </summary>
        public CydeTia.Util.RectangleF MapDisplayRect;
        public UIGrid RowLabels;
        public UIGrid ColomnLabels;
        public UIGrid MapGrid;
        public UIGrid ViewBox;
        /// <summary>
        /// Keyed by entity UID. Values are UIGraphic markers, or UIDynamicWireframe controls for
        /// super entities.
        /// </summary>
        public Dictionary<ushort, UIControl> ActiveEntityMarkers;
        /// <summary>
        /// Holds only waypoints of the local ship's faction, each with the graphic that shows it.
        /// </summary>
        public Dictionary<PWaypoint, UIGraphic> Waypoints;
        public UITheme Theme;
        public Vector4 EnemyTintV;
        public Vector4 FriendlyTintV;
        /// <summary>
        /// Bounding points filled by Obstacle.GetBoundingPoints for each obstacle that passes
        /// ValidObstacleForLines; this is the input to UpdateObstacleLines.
        /// </summary>
        public Dictionary<Obstacle, List<Vector2>> ObstaclePoints;
        /// <summary>
        /// Number of line segments last uploaded, equal to the vertex count halved; zero skips
        /// drawing.
        /// </summary>
        public int NumObstacleLines;
        /// <summary>
        /// Maps world obstacle coordinates to map coordinates; it is rebuilt on every
        /// UpdateObstacleLines call.
        /// </summary>
        private Matrix ObstacleLineTransform;
        /// <summary>
        /// Staging vertices: their colors are set once in the constructor, and afterwards only X
        /// and Y are rewritten.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.VertexPositionColor[] ObstacleData;
        /// <summary>
        /// Sized to the staging array; all writes and draws go through key 0.
        /// </summary>
        private Graphics.CircularBuffer<int, Microsoft.Xna.Framework.Graphics.VertexPositionColor> ObstacleLineBuffer;

        /// <summary>
        /// Creates a new Game Map.
        /// </summary>
        /// <param name="worldBoundaries">The boundaries of the world to be represented
        /// by this map object.</param>
        /// <param name="theme">The theme to be used for this object.</param>
        public UIGameMap(CydeTia.Util.RectangleF worldBoundaries, UITheme theme) {
            // Theme and WorldRect must be assigned before InitGridLabels, which reads both.
            Theme = theme;
            WorldRect = worldBoundaries;
            InitGridLabels();
            InitMapObjects();

            // These handlers stay attached to the static EventManager until Dispose removes them.
            EventManager.OnEntityAdded += OnEntityAdded;
            EventManager.OnEntityRemoved += OnEntityRemoved;
            EventManager.OnFactionSwitch += OnFactionSwitch;
            EventManager.OnActiveEntityAdd += OnActiveEntityAdd;
            EventManager.OnPWaypointAdd += OnPWaypointAdded;
            EventManager.OnPWaypointRemove += OnPWaypointRemoved;
            EventManager.OnObstacleAdd += OnObstacleAdd;
            EventManager.OnObstacleRemove += OnObstacleRemove;
            
            EnemyTintV = EnemyTint.ToVector4();
            FriendlyTintV = FriendlyTint.ToVector4();
            // The Vector4 tints keep their colors but get an alpha of 0.1.
            EnemyTintV.W  = 0.1f;
            FriendlyTintV.W = 0.1f;
            Waypoints = new Dictionary<PWaypoint, UIGraphic>();
            ObstaclePoints = new Dictionary<Obstacle, List<Vector2>>();
            // Two vertices per obstacle line.
            ObstacleData = new Microsoft.Xna.Framework.Graphics.VertexPositionColor[MAX_OBSTACLE_LINES*2];
            int i;
            ObstacleLineBuffer = new Graphics.CircularBuffer<int, Microsoft.Xna.Framework.Graphics.VertexPositionColor>(
                ObstacleData.Length, 1.0f, null, null, new int[1]);
            // Colors are fixed here, because UpdateObstacleLines writes only the positions.
            for (i = 0; i < ObstacleData.Length; i++)
                ObstacleData[i].Color = ObstacleColor;
            Blend = BlendType.Additive;
        }

        /// <summary>
        /// Initializes the grid labels to be used as display data for the map object.
        /// </summary>
        private void InitGridLabels() {
            // Background and grid-line alpha values shared by all three grids.
            byte bgAlpha = 225;
            byte boardAlpha = 100;
            // Adding 0.5 before truncation rounds to the nearest count: a height of 11000 gives
            // 4.4 + 0.5 = 4.9, so 4 rows, and 11500 gives 5.1, so 5 rows. Worlds smaller than 1250
            // units get zero rows or columns.
            int rowCount = (int) (WorldRect.Size.Y / DesiredWorldDistancePerGridLine + 0.5f);
            int colCount = (int) (WorldRect.Size.X / DesiredWorldDistancePerGridLine + 0.5f);
            WorldRectAspectRatioAdjustedForScreenAspectRatio = WorldRect.Size.X /
                                            (WorldRect.Size.Y * Gameplay.ClientManager.AspectRatio);
            // A single column with rowCount cells, one for each row letter.
            RowLabels = new UIGrid(BlendType.Alpha, Theme.BorderWidth, Theme.BorderHighlight,
                                            Theme.BorderHighlight, Theme.CenterBorderWidth,
                                            new Color(
                                                (int) Theme.BorderHighlight.R,
                                                (int) Theme.BorderHighlight.G,
                                                (int) Theme.BorderHighlight.B,
                                                (int) boardAlpha), 
                                                Theme.BorderHighlight,
                                            "solid", "solid", "solid", "solid", "solid",
                                            new Color(0, 0, 0, (int) bgAlpha), null, rowCount, 1);

            UILabel[] rowLabelsArray = new UILabel[rowCount];
            for (int i = 0; i < rowCount; i++) {
                // Character code i + 65 starts at 'A', so row 0 is labelled A, row 1 B, and so on.
                rowLabelsArray[i] = new UILabel(Alignment.Center, BlendType.Alpha,
                    Theme.Font, Theme.BorderHighlight, Theme.BorderHighlight,
                    Convert.ToChar(i + 65).ToString(), false);
            }
            RowLabels.SetUIControls(rowLabelsArray);

            // A single row with colCount cells for the column numbers.
            ColomnLabels = new UIGrid(BlendType.Alpha, Theme.BorderWidth, Theme.BorderHighlight,
                Theme.BorderHighlight, 
                Theme.CenterBorderWidth,
                new Color(
                    (int) Theme.BorderHighlight.R,
                    (int) Theme.BorderHighlight.G,
                    (int) Theme.BorderHighlight.B,
                    (int) boardAlpha), 
                Theme.BorderHighlight,
                "solid", "solid", "solid",
                "solid", "solid", new Color(0, 0, 0, (int) bgAlpha), null, 1, colCount);
            UILabel[] columnLabelsArray = new UILabel[colCount];
            // Columns are numbered from 1, so label i goes into slot i-1.
            for (int i = 1; i <= colCount; i++) {
                columnLabelsArray[i-1] = new UILabel(Alignment.Center, BlendType.Alpha,
                    Theme.Font, Theme.BorderHighlight, Theme.BorderHighlight, 
                    "" + i, false);
            }
            ColomnLabels.SetUIControls(columnLabelsArray);

            // The main grid uses the same row and column counts as the labels, so each label lines
            // up with a cell.
            MapGrid = new UIGrid(BlendType.Alpha, Theme.BorderWidth, Theme.BorderHighlight,
                Theme.BorderHighlight, Theme.CenterBorderWidth,
                new Color(
                    (int)Theme.BorderHighlight.R,
                    (int)Theme.BorderHighlight.G,
                    (int)Theme.BorderHighlight.B,
                    (int) boardAlpha), Theme.BorderHighlight,
                "solid", "solid", "solid", "solid", "solid",
                new Color(0, 0, 0, (int) bgAlpha), null, rowCount, colCount);

        }

        /// <summary>
        /// Initializes display data for map objects, including players and waypoints.
        /// </summary>
        private void InitMapObjects() {
            // A 1x1 grid used as the outline of the camera's visible area.
            ViewBox = new UIGrid(BlendType.Alpha, Theme, 1, 1);
            ActiveEntityMarkers = new Dictionary<ushort, UIControl>();
            // Six dashed lines. Entries 0 and 1 are the horizontal and vertical crosshair through
            // the local ship, and entries 2 to 5 are the edges of the dynamic boundary, placed in
            // UpdateDBound.
            UIRectData = new VertexUIRect[6];
            AnimationData2D dashData = SpriteSheetManager.UISheet.Animations["dashedLine"];
            // Lines running along X take HatchWidth times the aspect ratio as their height, while
            // lines along Y use plain HatchWidth; entries 2 to 5 follow the same pattern.
            UIRectData[0].Height = HatchWidth * Gameplay.ClientManager.AspectRatio;
            UIRectData[0].Tint = Util.DrawUtil.TargetReticleGreen;
            UIRectData[0].Direciton.X = 1.0f;
            UIRectData[0].Direciton.Y = 0.0f;
            UIRectData[0].TexCoordLoc = dashData.Locations[0];
            UIRectData[0].TexCoordSize = dashData.Sizes[0];
            UIRectData[1].Height = HatchWidth;
            UIRectData[1].Tint = Util.DrawUtil.TargetReticleGreen;
            UIRectData[1].Direciton.X = 0.0f;
            UIRectData[1].Direciton.Y = -1.0f;
            UIRectData[1].TexCoordLoc = dashData.Locations[0];
            UIRectData[1].TexCoordSize = dashData.Sizes[0];

            // Entries 2 to 5 use the same dashed-line frame as the crosshair.
            dashData = SpriteSheetManager.UISheet.Animations["dashedLine"];
            UIRectData[2].Height = HatchWidth * Gameplay.ClientManager.AspectRatio;
            UIRectData[2].Tint = Util.DrawUtil.TargetReticleGreen;
            UIRectData[2].Direciton.X = -1.0f;
            UIRectData[2].Direciton.Y = 0.0f;
            UIRectData[2].TexCoordLoc = dashData.Locations[0];
            UIRectData[2].TexCoordSize = dashData.Sizes[0];
            UIRectData[3].Height = HatchWidth * Gameplay.ClientManager.AspectRatio;
            UIRectData[3].Tint = Util.DrawUtil.TargetReticleGreen;
            UIRectData[3].Direciton.X = 1.0f;
            UIRectData[3].Direciton.Y = 0.0f;
            UIRectData[3].TexCoordLoc = dashData.Locations[0];
            UIRectData[3].TexCoordSize = dashData.Sizes[0];
            UIRectData[4].Height = HatchWidth;
            UIRectData[4].Tint = Util.DrawUtil.TargetReticleGreen;
            UIRectData[4].Direciton.X = 0.0f;
            UIRectData[4].Direciton.Y = 1.0f;
            UIRectData[4].TexCoordLoc = dashData.Locations[0];
            UIRectData[4].TexCoordSize = dashData.Sizes[0];
            UIRectData[5].Height = HatchWidth;
            UIRectData[5].Tint = Util.DrawUtil.TargetReticleGreen;
            UIRectData[5].Direciton.X = 0.0f;
            UIRectData[5].Direciton.Y = -1.0f;
            UIRectData[5].TexCoordLoc = dashData.Locations[0];
            UIRectData[5].TexCoordSize = dashData.Sizes[0];
        }

        /// <summary>
        /// Updates the display rectangle for this control.
        /// </summary>
        /// <param name="rect">The new display rectangle.</param>
        public override void UpdateDisplayRect(Util.RectangleF rect) {
            // The base call runs first so that DisplayRectangle holds the new rectangle before it
            // is read.
            base.UpdateDisplayRect(rect);
            // One glyph width is reserved on the left for the row letters and one glyph height at
            // the top for the column numbers. Position.Y moves down, because Position is the top
            // edge and Y decreases downward.
            MapDisplayRect.Position.X = DisplayRectangle.Position.X + Theme.Font.GreatestScreenDimensionX;
            MapDisplayRect.Position.Y = DisplayRectangle.Position.Y - Theme.Font.GreatestScreenDimensionY;
            MapDisplayRect.Size.X = DisplayRectangle.Size.X - Theme.Font.GreatestScreenDimensionX;
            MapDisplayRect.Size.Y = DisplayRectangle.Size.Y - Theme.Font.GreatestScreenDimensionY;
            // Shrinks the area to the world's adjusted ratio so the grid and markers are not
            // stretched.
            MapDisplayRect = MapDisplayRect.GetOptimalInscirbedAspectRatioRect(
                                            WorldRectAspectRatioAdjustedForScreenAspectRatio);

            Util.RectangleF rowLabelsRect = new Util.RectangleF();
            // The row label strip sits just left of the map and is exactly as tall as the map.
            rowLabelsRect.Position.X = MapDisplayRect.Position.X - Theme.Font.GreatestScreenDimensionX;
            rowLabelsRect.Position.Y = MapDisplayRect.Position.Y;
            rowLabelsRect.Size.X = Theme.Font.GreatestScreenDimensionX;
            rowLabelsRect.Size.Y = MapDisplayRect.Size.Y;
            RowLabels.UpdateDisplayRect(rowLabelsRect);

            Util.RectangleF colomnLabelsRect = new Util.RectangleF();
            colomnLabelsRect.Position.X = MapDisplayRect.Position.X;
            // The column label strip sits one glyph height above the map's top edge and is as wide
            // as the map.
            colomnLabelsRect.Position.Y = MapDisplayRect.Position.Y + Theme.Font.GreatestScreenDimensionY;
            colomnLabelsRect.Size.X = MapDisplayRect.Size.X;
            colomnLabelsRect.Size.Y = Theme.Font.GreatestScreenDimensionY;
            ColomnLabels.UpdateDisplayRect(colomnLabelsRect);

            MapGrid.UpdateDisplayRect(MapDisplayRect);
            UIRectData[0].Position.X = MapDisplayRect.Position.X;
            UIRectData[0].Length = MapDisplayRect.Size.X;
            // ULength tiles the dash texture along the line's length so it repeats instead of
            // stretching.
            UIRectData[0].ULength = Util.MathUtil.GetULengthToInsureNonStretchedTextureHorizontal(
                new Vector2(UIRectData[0].Length, UIRectData[0].Height),
                UIRectData[0].TexCoordSize, UIManager.InverseTextureRatio, 
                Gameplay.ClientManager.InverseAspectRatio);
            UIRectData[1].Position.Y = MapDisplayRect.Position.Y;
            UIRectData[1].Length = MapDisplayRect.Size.Y;
            UIRectData[1].ULength = Util.MathUtil.GetULengthToInsureNonStretchedTextureVertical(
                new Vector2(UIRectData[1].Length, UIRectData[1].Height),
                UIRectData[1].TexCoordSize, UIManager.InverseTextureRatio, 
                Gameplay.ClientManager.AspectRatio);
        }
        
        /// <summary>
        /// Updates this map control.
        /// </summary>
        public override void Update() {
            Entity entity;
            Vector2 markerPosition = new Vector2();
            Vector2 lerpWeights = new Vector2();
            // The map edges are read once per frame and used for every lerp below.
            float left = MapDisplayRect.Left;
            float right = MapDisplayRect.Right; 
            float bottom = MapDisplayRect.Bottom;
            float top = MapDisplayRect.Top;
            bool shouldDisplayAsEnemy = false;
            // Every key must still exist in EByID, because markers are removed only by
            // OnEntityRemoved.
            foreach (ushort uid in ActiveEntityMarkers.Keys) {
                entity = Gameplay.ClientManager.EByID[uid];
                // Clamped weights keep entities outside WorldRect pinned to the map edge. For
                // example, weights of (0.25, 0.5) put X a quarter of the way from left to right
                // and Y halfway from bottom to top.
                lerpWeights = WorldRect.GetClampedLerpWeights(entity.Position2D);
                markerPosition.X = MathHelper.Lerp(left, right, lerpWeights.X);
                markerPosition.Y = MathHelper.Lerp(bottom, top, lerpWeights.Y);
                // An entity counts as an enemy when its faction is in the local faction's enemy
                // list and it is not the local ship or owned by it.
                shouldDisplayAsEnemy = Gameplay.ClientManager.LocalShip.Faction.EnemyFactions.ContainsGL(
                    entity.Faction.Type, Gameplay.Factions.FactionTypeEqualityComparer.Default) &&
                    !Gameplay.ClientManager.SameOrOwned(Gameplay.ClientManager.LocalShip.UID, entity.UID);

                // Super entities get a wireframe sized from their bounding sphere. With radius
                // 500, world width 20000 and map width 0.8, halfWidth is 0.02, and the height also
                // gets the 1.77777778 factor.
                if (entity.IsSuperEntity) {
                    var wireframe = ActiveEntityMarkers[uid] as UIDynamicWireframe;
                    float halfWidth = (entity.BoundingSphere.Radius / WorldRect.Size.X) * MapDisplayRect.Size.X;
                    float halfHeight = (entity.BoundingSphere.Radius / WorldRect.Size.Y) * MapDisplayRect.Size.Y * 1.77777778f;
                    // The rectangle starts at the top-left, which is the center minus halfWidth in
                    // X and plus halfHeight in Y.
                    wireframe.UpdateDisplayRect(new Util.RectangleF(markerPosition.X - halfWidth,
                        markerPosition.Y + halfHeight, halfWidth * 2.0f, halfHeight * 2.0f));
                    wireframe.CurrentRotation.Y = entity.DisplayState.Rotation;
                    // Entities that are not live stay in the dictionary but have their alpha
                    // zeroed.
                    if (entity.Live == 1) {
                        wireframe.ActiveTint = entity.Faction.MapTintV4;
                    } else {
                        wireframe.ActiveTint.W = 0.0f;
                    }
                    wireframe.Update();
                    // Wireframes skip the UIGraphic tinting and sizing below.
                    continue;
                }

                if (entity.Live == 1) {
                    // The tint is reset from the HUD color every frame, so the alpha cuts below
                    // apply only to the current frame.
                    ActiveEntityMarkers[uid].UIRectData[0].Tint = Util.DrawUtil.GetHudColor(entity);
                    if (shouldDisplayAsEnemy) {
                        // Only enemies fade while in stealth. The alpha is EnemyTint.A times (1 -
                        // stealth), so a stealth value of 0.6 gives 255 * 0.4 = 102.
                        if (entity.InStealth > 0) {
                            ActiveEntityMarkers[uid].UIRectData[0].Tint.A = 
                                (byte) (EnemyTint.A * (1 - entity.Statistics.Stealth.Current));
                        }
                        // Enemies that cannot be targeted are hidden completely, even if the
                        // stealth fade above applied.
                        if (entity.IsTargetable < 1) {
                            ActiveEntityMarkers[uid].UIRectData[0].Tint.A = (byte) 0;
                        }
                    }
                } else {
                    ActiveEntityMarkers[uid].UIRectData[0].Tint.A = (byte) 0;
                }
                // The marker is centered on markerPosition: it is EntityMarkerScale wide and that
                // value times 1.7777778 tall.
                ActiveEntityMarkers[uid].UpdateDisplayRect(new Util.RectangleF(markerPosition.X - EntityMarkerHalfScale,
                    markerPosition.Y + EntityMarkerHalfScale * 1.7777778f, EntityMarkerScale, EntityMarkerScale * 1.7777778f));
            }

            UIGraphic wpControl;
            // Waypoint markers are twice the size of entity markers and are centered the same way.
            foreach (PWaypoint wp in Waypoints.Keys) {
                wpControl = Waypoints[wp];
                lerpWeights = WorldRect.GetClampedLerpWeights(wp.Position);
                markerPosition.X = MathHelper.Lerp(left, right, lerpWeights.X);
                markerPosition.Y = MathHelper.Lerp(bottom, top, lerpWeights.Y);
                // Alpha follows the target's visibility; 0.5 gives 127.5, which the byte cast
                // truncates to 127.
                if (wp.Target != null) {
                    wpControl.UIRectData[0].Tint.A = (byte) (255 * wp.Target.Visibility());
                }
                wpControl.UpdateDisplayRect(new Util.RectangleF(markerPosition.X - EntityMarkerScale,
                    markerPosition.Y + (EntityMarkerScale * 1.7777778f), EntityMarkerScale * 2.0f,
                    (EntityMarkerScale * 1.7777778f) * 2));
            }

            // These weights are unclamped, so the crosshair follows the local ship even outside
            // the world; LocalShip must not be null here.
            lerpWeights = WorldRect.GetLerpWeights(Gameplay.ClientManager.LocalShip.Position2D);
            markerPosition.X = MathHelper.Lerp(left, right, lerpWeights.X);
            markerPosition.Y = MathHelper.Lerp(bottom, top, lerpWeights.Y);
            // Shifts each line by half its thickness so it is centered on the ship.
            UIRectData[0].Position.Y = markerPosition.Y + UIRectData[0].Height * 0.5f;
            UIRectData[1].Position.X = markerPosition.X + UIRectData[1].Height * 0.5f;

            UpdateDBound();
            
            // The camera's half extents come from its distance times tan(FOV/2): a distance of
            // 1000 with a 90 degree FOV gives 1000 vertically, and an aspect of 1.5 gives 1500
            // horizontally. The view box is the mapped center plus and minus the mapped offset of
            // one corner.
            Vector2 camLocation = Graphics.Cameras.CameraManager.ActiveCamera.GetPosition2D();
            lerpWeights = WorldRect.GetLerpWeights(camLocation);
            markerPosition.X = MathHelper.Lerp(left, right, lerpWeights.X);
            markerPosition.Y = MathHelper.Lerp(bottom, top, lerpWeights.Y);
            float verticalDistance = Graphics.Cameras.CameraManager.ActiveCamera.Distance *
                (float) Math.Tan(Graphics.Cameras.CameraManager.ActiveCamera.FieldOfView * 0.5f);
            float horizontalDistance = verticalDistance * Graphics.Cameras.CameraManager.ActiveCamera.AspectRatio;
            lerpWeights = WorldRect.GetLerpWeights(new Vector2(camLocation.X + horizontalDistance,
                camLocation.Y - verticalDistance));
            camLocation.X = MathHelper.Lerp(left, right, lerpWeights.X);
            camLocation.Y = MathHelper.Lerp(bottom, top, lerpWeights.Y);
            horizontalDistance = camLocation.X - markerPosition.X;
            verticalDistance = camLocation.Y - markerPosition.Y;
            ViewBox.UpdateDisplayRect(new Util.RectangleF(markerPosition.X - horizontalDistance,
                markerPosition.Y + verticalDistance, horizontalDistance * 2, verticalDistance * 2));
        }

        /// <summary>
        /// Helper method for Update used for updating dynamic boundaries.
        /// </summary>
        private void UpdateDBound() {
            // With no dynamic boundary, the four edge lines are hidden through their alpha and
            // their positions are left as they were.
            if (Gameplay.ClientManager.DBoundary == null) {
                UIRectData[2].Tint.A = (byte) 0;
                UIRectData[3].Tint.A = (byte) 0;
                UIRectData[4].Tint.A = (byte) 0;
                UIRectData[5].Tint.A = (byte) 0;
                return;
            }
            // Full alpha is restored each frame, because the branch above may have zeroed it.
            UIRectData[2].Tint.A = (byte) 255;
            UIRectData[3].Tint.A = (byte) 255;
            UIRectData[4].Tint.A = (byte) 255;
            UIRectData[5].Tint.A = (byte) 255;
            
            Util.RectangleF DBound = Gameplay.ClientManager.DBoundary.Boundary;
            // The top edge starts at the boundary's top-right corner and runs leftward. Its length
            // is the X gap to the top-left corner, shortened by HatchWidth; for example 0.4 -
            // 0.005 = 0.395.
            UIRectData[2].Position = MapDisplayRect.GetPositionBasedOnLerpWeights(
                WorldRect.GetClampedLerpWeights(DBound.TopRight));
            UIRectData[2].Length = UIRectData[2].Position.X - MapDisplayRect.GetPositionBasedOnLerpWeights(
                WorldRect.GetClampedLerpWeights(DBound.TopLeft)).X;
            UIRectData[2].Length -= HatchWidth;
            UIRectData[2].ULength = Util.MathUtil.GetULengthToInsureNonStretchedTextureHorizontal(
                new Vector2(UIRectData[2].Length, UIRectData[2].Height), 
                UIRectData[2].TexCoordSize, UIManager.InverseTextureRatio,
                Gameplay.ClientManager.InverseAspectRatio);
            UIRectData[3].Position = MapDisplayRect.GetPositionBasedOnLerpWeights(
                WorldRect.GetClampedLerpWeights(DBound.BottomLeft));
            // The bottom edge starts at the bottom-left corner and reuses the top edge's length
            // and texture span.
            UIRectData[3].Length = UIRectData[2].Length;
            UIRectData[3].ULength = UIRectData[2].ULength;
            UIRectData[4].Position = MapDisplayRect.GetPositionBasedOnLerpWeights(
                WorldRect.GetClampedLerpWeights(DBound.TopLeft));
            // The left edge length is the Y gap between the top-left and bottom-left corners,
            // shortened by HatchWidth times 1.7777778.
            UIRectData[4].Length = MapDisplayRect.GetPositionBasedOnLerpWeights(
                WorldRect.GetClampedLerpWeights(DBound.BottomLeft)).Y - UIRectData[4].Position.Y;
            UIRectData[4].Length -= HatchWidth * 1.7777778f;
            UIRectData[4].ULength = Util.MathUtil.GetULengthToInsureNonStretchedTextureVertical(
                new Vector2(UIRectData[4].Length, UIRectData[4].Height),
                UIRectData[4].TexCoordSize, UIManager.InverseTextureRatio,
                Gameplay.ClientManager.AspectRatio);
            // The right edge starts at the bottom-right corner and reuses the left edge's length
            // and texture span.
            UIRectData[5].Position = MapDisplayRect.GetPositionBasedOnLerpWeights(
                WorldRect.GetClampedLerpWeights(DBound.BottomRight));
            UIRectData[5].Length = UIRectData[4].Length;
            UIRectData[5].ULength = UIRectData[4].ULength;
        }

        /// <summary>
        /// Updates the endpoint positions for obstacle lines displayed on the map
        /// this method should be called whenever a new obstacle spawns.  We now
        /// only display the obstacle lines boundaries.
        /// </summary>
        public void RefreshObstacleLines(FactionType f) {
            // Rebuilds the point set from scratch for faction f. The master list must not repeat
            // an obstacle, because Dictionary.Add throws on a duplicate key.
            ObstaclePoints.Clear();
            Obstacle o;
            for(int idx = 0; idx < Gameplay.ClientManager.ObstacleMasterList.Count; idx++) {
                o = Gameplay.ClientManager.ObstacleMasterList[idx];
                if (ValidObstacleForLines(o, f)) {
                    ObstaclePoints.Add(o, new List<Vector2>());
                    o.GetBoundingPoints(ObstaclePoints[o]);
                }
            }
            // Uploads the rebuilt points to the vertex buffer.
            UpdateObstacleLines();
        }
        /// <summary>
        /// Updates the obstcale line map based on currently displayed endpoints.
        /// </summary>
        public void UpdateObstacleLines() {
            // idx counts vertices written to ObstacleData, so two vertices make one line.
            List<Vector2> points;
            int idx = 0;
            int pointIdx, lastIdx;
            // Just the surfaces, each point covers the boundary and lines are drawn between
            // each point pair
            foreach (Obstacle o in ObstaclePoints.Keys) {
                // Stops at the first obstacle whose 2 * Count vertices would reach the array end;
                // the obstacles after it are not drawn. For example, idx 7990 with 5 points needs
                // 10 vertices, which reaches 8000, so the loop breaks.
                if (idx + ObstaclePoints[o].Count*2 >= ObstacleData.Length) {
                    break;
                }
                points = ObstaclePoints[o];
                // Three or more points form a closed outline of n segments, starting with the edge
                // from the last point back to the first. A triangle p0, p1, p2 gives (p2,p0),
                // (p0,p1) and (p1,p2), which is six vertices.
                if (points.Count > 2) {
                    lastIdx = points.Count - 1;
                    for (pointIdx = 0; pointIdx < points.Count; pointIdx++) {
                        ObstacleData[idx].Position.X = points[lastIdx].X;
                        ObstacleData[idx].Position.Y = points[lastIdx].Y;
                        idx++;
                        ObstacleData[idx].Position.X = points[pointIdx].X;
                        ObstacleData[idx].Position.Y = points[pointIdx].Y;
                        lastIdx = pointIdx;
                        idx++;
                    }
                }
                else if(points.Count == 2) {
                    // This is just a line, since cubes with no faces selected
                    // do not occur, we can assume a projectile probably
                    ObstacleData[idx].Position.X = points[0].X;
                    // One segment; obstacles with zero or one point add nothing.
                    ObstacleData[idx].Position.Y = points[0].Y;
                    idx++;
                    ObstacleData[idx].Position.X = points[1].X;
                    ObstacleData[idx].Position.Y = points[1].Y;
                    idx++;
                }
            }
            // Every segment writes exactly two vertices, so halving idx gives the line count.
            NumObstacleLines = idx / 2;
            // Only the first idx vertices are copied, and the commit makes them drawable.
            ObstacleLineBuffer.Add(0, ObstacleData, 0, idx);
            ObstacleLineBuffer.CommitChanges();
            // Scales mission-boundary units to map size, flips Y, and moves world origin (0,0) to
            // the map center. With map width 0.8 and boundary width 20000 the scale is 0.00004, so
            // X = 5000 lands 0.2 right of center. MapDisplayRect is read at the moment of the
            // call.
            ObstacleLineTransform = Matrix.CreateScale(MapDisplayRect.Size.X / Gameplay.Missions.MissionManager.CurrentMission.Boundaries.Size.X,
                -MapDisplayRect.Size.Y / Gameplay.Missions.MissionManager.CurrentMission.Boundaries.Size.Y, 1.0f) *
                Matrix.CreateTranslation(new Vector3(MapDisplayRect.CenterX, MapDisplayRect.CenterY, 0.0f));
        }

        /// <summary>
        /// Overridden method drawing the world boundaries, along with the display for all
        /// map objects and waypoints contained by the game screen this map control belongs to.
        /// </summary>
        public override void DrawSpecialCase() {
            // The render states and effect parameters must be set before DrawObstacleLines, which
            // issues the draw call. AlphaMultiplier is passed in so fading applies to the obstacle
            // lines too.
            if (NumObstacleLines > 0) {
                Gameplay.ClientManager.Device.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.NonPremultiplied;
                Gameplay.ClientManager.Device.DepthStencilState = Microsoft.Xna.Framework.Graphics.DepthStencilState.None;
                Gameplay.ClientManager.Device.RasterizerState = Microsoft.Xna.Framework.Graphics.RasterizerState.CullNone;
                Graphics.EffectManager.SimpleWireframe.Parameters["ViewProjection"].SetValue(ObstacleLineTransform);
                Graphics.EffectManager.SimpleWireframe.Parameters["Alpha"].SetValue(AlphaMultiplier);
                Graphics.EffectManager.SimpleWireframe.CurrentTechnique.Passes[0].Apply();
                DrawObstacleLines();
            }
        }

        /// <summary>
        /// Registers every child control, then adds this map to the active layer's special-draw
        /// list so DrawSpecialCase runs. The IsActive check comes before the base call, so the map
        /// joins the list only when it was not already active. LayerIndex is stored for later
        /// removal.
        /// </summary>
        public override void AddControlToManager() {
            RowLabels.AddControlToManager();
            ColomnLabels.AddControlToManager();
            MapGrid.AddControlToManager();
            ViewBox.AddControlToManager();
            foreach (ushort key in ActiveEntityMarkers.Keys) {
                ActiveEntityMarkers[key].AddControlToManager();
            }
            foreach (PWaypoint wp in Waypoints.Keys) {
                Waypoints[wp].AddControlToManager();
            }
            if (!IsActive) {
                LayerIndex = UIManager.ActiveLayerIndex;
                UIManager.SpecialDrawControls[LayerIndex].Add(this);
            }
            base.AddControlToManager();
        }

        /// <summary>
        /// Unregisters the children, and removes this map from the special-draw list of the layer
        /// recorded when it was added.
        /// </summary>
        public override void RemoveControlFromManager() {
            RowLabels.RemoveControlFromManager();
            ColomnLabels.RemoveControlFromManager();
            MapGrid.RemoveControlFromManager();
            ViewBox.RemoveControlFromManager();
            foreach (ushort key in ActiveEntityMarkers.Keys) {
                ActiveEntityMarkers[key].RemoveControlFromManager();
            }
            foreach (PWaypoint wp in Waypoints.Keys) {
                Waypoints[wp].RemoveControlFromManager();
            }
            if (IsActive) {
                UIManager.SpecialDrawControls[LayerIndex].Remove(this);
            }
            base.RemoveControlFromManager();
        }

        /// <summary>
        /// Hiding also leaves the special-draw list, so the obstacle lines stop drawing along with
        /// the children.
        /// </summary>
        public override void Hide() {
            RowLabels.Hide();
            ColomnLabels.Hide();
            MapGrid.Hide();
            ViewBox.Hide();
            foreach (ushort key in ActiveEntityMarkers.Keys) {
                ActiveEntityMarkers[key].Hide();
            }
            foreach (PWaypoint wp in Waypoints.Keys) {
                Waypoints[wp].Hide();
            }
            if (IsActive) {
                UIManager.SpecialDrawControls[LayerIndex].Remove(this);
            }
            base.Hide();
        }

        /// <summary>
        /// The same alpha reaches every child, the markers and the waypoints, so the whole map
        /// fades together.
        /// </summary>
        public override void SetAlphaMultiplier(float multiplier) {
            RowLabels.SetAlphaMultiplier(multiplier);
            ColomnLabels.SetAlphaMultiplier(multiplier);
            MapGrid.SetAlphaMultiplier(multiplier);
            ViewBox.SetAlphaMultiplier(multiplier);
            foreach (ushort key in ActiveEntityMarkers.Keys) {
                ActiveEntityMarkers[key].SetAlphaMultiplier(multiplier);
            }
            foreach (PWaypoint wp in Waypoints.Keys) {
                Waypoints[wp].SetAlphaMultiplier(multiplier);
            }
            base.SetAlphaMultiplier(multiplier);
        }

        /// <summary>
        /// Each waypoint gets a "waypoint" graphic tinted with the waypoint's own Tint.
        /// </summary>
        private UIGraphic CreateWaypointControl(PWaypoint wp) {
            return new UIGraphic(Alignment.Center, BlendType.Alpha, "waypoint", wp.Tint, wp.Tint);
        }

        /// <summary>
        /// Unregisters and discards every waypoint control, then builds and registers one for each
        /// waypoint of the local faction, whether or not the map is active. A waypoint repeated in
        /// the list would make Dictionary.Add throw.
        /// </summary>
        public void ResetWaypoints() {
            foreach (PWaypoint wp in Waypoints.Keys) {
                Waypoints[wp].RemoveControlFromManager();
            }
            Waypoints.Clear();
            List<PWaypoint> playerWaypoints = EventManager.GetPWaypoints(Gameplay.ClientManager.LocalShip.Faction.Type);
            for (int i = 0; i < playerWaypoints.Count; i++) {
                Waypoints.Add(playerWaypoints[i], CreateWaypointControl(playerWaypoints[i]));
                Waypoints[playerWaypoints[i]].AddControlToManager();
            }
        }

        /// <summary>
        /// Only display obstacles that are static, and stop motion for ships needing to avoid
        /// for a given faction.  
        /// </summary>
        private bool ValidObstacleForLines(Obstacle o, FactionType f) 
        {
            // An obstacle must be static and obstruct movement. Spectator accepts it for any
            // faction; any other faction must appear in the obstacle's Factions.
            return (!o.IsDynamic &&
                o.ObstructTypes.ContainsGL(
                    CydeTia.Gameplay.Obstacles.ObstructType.Movement,
                    CydeTia.Gameplay.Obstacles.ObstructTypeEqualityComparer.Default
                ) &&
                (
                    f == FactionType.Spectator ||
                    o.Factions.ContainsGL(f, FactionTypeEqualityComparer.Default)
                ));
        }
        /// <summary>
        /// Draws the obstacle lines.
        /// </summary>
        public void DrawObstacleLines() {
            // Draws NumObstacleLines lines from key 0 as a line list, using the effect state
            // DrawSpecialCase applied.
            ObstacleLineBuffer.DrawPartition(0, Microsoft.Xna.Framework.Graphics.PrimitiveType.LineList, NumObstacleLines);
        }

        /// <summary>
        /// Creates a marker for a new entity; a uid that already has a marker would make
        /// Dictionary.Add throw.
        /// </summary>
        public void OnEntityAdded(ushort uid) {
            Entity toAdd = Gameplay.ClientManager.EByID[uid];
            // Super entities without ShowWireframe get no marker, so Update never sees them.
            if (toAdd.IsSuperEntity) {
                if (toAdd.ShowWireframe) {
                    ActiveEntityMarkers.Add(uid,
                        new UIDynamicWireframe(Alignment.Center, BlendType.Additive,
                                                Theme.BorderHighlight,
                                                Theme.BorderHighlight,
                                                toAdd.GetGameModel().Model,
                                                true, Vector3.Zero, Vector3.Zero, false,
                                                false, Microsoft.Xna.Framework.Graphics.RasterizerState.CullCounterClockwise));
                }
                else
                {
                    return;
                }
            } else {
                // Marker choice is checked in order: player ship, then WObject archetype, then
                // owned (UIDofOwner not zero), then the plain marker.
                if (toAdd is PlayerShip) {
                    ActiveEntityMarkers.Add(uid,
                            new UIGraphic(Alignment.Center, BlendType.Alpha,
                                        "playerMapIcon", Theme.BorderHighlight,
                                        Theme.BorderHighlight, null, false));
                } else if(toAdd.GetArchetype() == Archetype.WObject) {
                    ActiveEntityMarkers.Add(uid,
                            new UIGraphic(Alignment.Center, BlendType.Alpha,
                                        "objectMarker", Theme.BorderHighlight,
                                        Theme.BorderHighlight, null, false));
                } else if (toAdd.UIDofOwner != 0) {
                    ActiveEntityMarkers.Add(uid,
                        new UIGraphic(Alignment.Center, BlendType.Alpha,
                                    "entityMarkerOwned", Theme.BorderHighlight,
                                    Theme.BorderHighlight, null, false));
                }
                else {
                    ActiveEntityMarkers.Add(uid,
                        new UIGraphic(Alignment.Center, BlendType.Alpha,
                                    "entityMarker", Theme.BorderHighlight,
                                    Theme.BorderHighlight, null, false));
                }
            }
            // An inactive map skips registration here; AddControlToManager registers every marker
            // later.
            if (IsActive) {
                ActiveEntityMarkers[uid].AddControlToManager();
            }
        }

        /// <summary>
        /// Switches an owned entity's marker to the owned graphic. Wireframes and unknown UIDs are
        /// left alone.
        /// </summary>
        public void OnActiveEntityAdd(ushort owner, ushort owned) {
            if (ActiveEntityMarkers != null && ActiveEntityMarkers.Keys.Contains(owned) &&
                ActiveEntityMarkers[owned] is UIGraphic) {
                (ActiveEntityMarkers[owned] as UIGraphic).SetGraphic("entityMarkerOwned");
            }
        }

        /// <summary>
        /// Unknown UIDs are ignored; the control is unregistered before the entry is dropped.
        /// </summary>
        public void OnEntityRemoved(ushort uid) {
            if (ActiveEntityMarkers.ContainsKey(uid)) {
                ActiveEntityMarkers[uid].RemoveControlFromManager();
                ActiveEntityMarkers.Remove(uid);
            }
        }

        /// <summary>
        /// Only the local ship's switch matters, and a switch to Spectator keeps the previous
        /// obstacle lines.
        /// </summary>
        public void OnFactionSwitch(FactionType oFaction, FactionType nFaction, ushort uid) {
            if (Gameplay.ClientManager.LocalShip.UID == uid && nFaction != FactionType.Spectator) {
                RefreshObstacleLines(nFaction);
            }
        }

        /// <summary>
        /// Only an active map adds waypoints; an inactive map picks them up on the next
        /// ResetWaypoints.
        /// </summary>
        public void OnPWaypointAdded(PWaypoint wp) {
            if (IsActive && wp.Faction == Gameplay.ClientManager.LocalShip.Faction.Type &&
                !Waypoints.Keys.Contains(wp)) {
                Waypoints.Add(wp, CreateWaypointControl(wp));
                Waypoints[wp].AddControlToManager();
            }
        }

        /// <summary>
        /// An inactive map ignores removals.
        /// </summary>
        public void OnPWaypointRemoved(PWaypoint wp) {
            if (IsActive && Waypoints.Keys.Contains(wp)) {
                Waypoints[wp].RemoveControlFromManager();
                Waypoints.Remove(wp);
            }
        }

        /// <summary>
        /// Filters by the local ship's current faction, then re-uploads the whole line set.
        /// </summary>
        public void OnObstacleAdd(Obstacle o) {
            if (ValidObstacleForLines(o, Gameplay.ClientManager.LocalShip.Faction.Type))
            {
                ObstaclePoints.Add(o, new List<Vector2>());
                o.GetBoundingPoints(ObstaclePoints[o]);
                UpdateObstacleLines();
            }
        }

        /// <summary>
        /// Only obstacles that were shown trigger a re-upload.
        /// </summary>
        public void OnObstacleRemove(Obstacle o) {
            
            if (ObstaclePoints.ContainsKey(o)) {
                ObstaclePoints.Remove(o);
                UpdateObstacleLines();
            }
        }

        /// <summary>
        /// Detaches exactly the eight handlers the constructor attached; until this runs, the
        /// static events keep calling into this map.
        /// </summary>
        public void Dispose() {
            EventManager.OnEntityAdded -= OnEntityAdded;
            EventManager.OnEntityRemoved -= OnEntityRemoved;
            EventManager.OnFactionSwitch -= OnFactionSwitch;
            EventManager.OnActiveEntityAdd -= OnActiveEntityAdd;
            EventManager.OnPWaypointAdd -= OnPWaypointAdded;
            EventManager.OnPWaypointRemove -= OnPWaypointRemoved;
            EventManager.OnObstacleAdd -= OnObstacleAdd;
            EventManager.OnObstacleRemove -= OnObstacleRemove;
        }
    }
}
