/*
 * Draws a top-down minimap centred on the local ship, or on the camera when the ship is dead and
 * the mission has a death camera. The constructor subscribes to EventManager, and the handlers
 * keep one child marker per entity uid and per waypoint of the local faction; Dispose
 * unsubscribes. Each Update rebuilds a world-to-display matrix, moves every marker with it, clamps
 * off-map markers to the edge and fades them by how far they were pushed. DrawSpecialCase draws
 * obstacle lines with the same Transform and ScissorRect, so Update and UpdateDisplayRect must
 * have run first. Registration, hiding and alpha are passed on to all children.
 */
namespace CydeTia.GUI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using CydeTia.Gameplay;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Entities.Ships;
    using CydeTia.Gameplay.EventSystem;
    using CydeTia.Graphics.Cameras;
    using CydeTia.Graphics.ThreeDimensional.Models;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
    using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
    using CydeTia.Gameplay.Missions;
    using CydeTia.Util;
    using CydeTia.Graphics;
    using CydeTia.Util.DataStructures;
    using CydeTia.Gameplay.WaypointSystem;

    public class UIMiniMap : UIControl
    {
        /// <summary>
        /// Marker alpha is multiplied by max(0, 1 - distance * recip), where distance is how far
        /// clamping moved the marker in display units. A manned marker pushed 0.25 units keeps 75%
        /// of its alpha, while a non-manned one is fully transparent after 1/200 of a unit.
        /// </summary>
        private const float MannedFadeDistanceRecip = 1f;
        private const float NonMannedFadeDistanceRecip = 200f;

        /// <summary>
        /// Waypoint alpha lerps from 255 down to 80 as the clamp distance goes from 0 to 3 units;
        /// at 1.5 units t is 0.5 and the byte cast gives 167.
        /// </summary>
        private const float WaypointFadeDistanceRecip = 1f / 3f;
        /// <summary>
        /// Waypoint size in world units lerps from 200 at the edge down to 100 once the clamp
        /// distance reaches 1 unit.
        /// </summary>
        private const float WaypointScaleDistanceRecip = 1f;

        private const float WaypointMinScale = 100;
        private const float WaypointMaxScale = 200;
        private const byte WaypointMinAlpha = 80;
        private const byte WaypointMaxAlpha = 255;

        /// <summary>
        /// Obstacle lines use 80% of the map's own alpha multiplier.
        /// </summary>
        private const float ObstacleWireAlphaMod = 0.8f;

        /// <summary>
        /// World extent shown across the display width; Update divides the display width by it to
        /// get units per world unit.
        /// </summary>
        public float Size;
        /// <summary>
        /// Keyed by entity uid; values are UIDynamicWireframe for super entities and UIGraphic for
        /// all others.
        /// </summary>
        public Dictionary<UInt16, UIControl> ActiveEntityMarkers;
        public Dictionary<PWaypoint, UIGraphic> Waypoints;

        public UITheme Theme;

        /// <summary>
        /// Scale only maps lengths and flips Y; Transform adds the translation that puts the focus
        /// point at the rectangle centre.
        /// </summary>
        public Matrix Scale;
        public Matrix Transform;
        public Rectangle ScissorRect;

        /// <summary>
        /// Remembers whether markers are shown, so the show and hide loops in Update run only when
        /// the faded state changes.
        /// </summary>
        private Boolean Enabled;

        public UIMiniMap(UITheme theme, float size)
            : base()
        {
            this.Theme = theme;
            this.Size = size;

            // These handlers keep the map reachable from EventManager until Dispose removes them.
            EventManager.OnEntityAdded += this.OnEntityAdded;
            EventManager.OnEntityRemoved += this.OnEntityRemoved;
            EventManager.OnActiveEntityAdd += this.OnActiveEntityAdd;
            EventManager.OnPWaypointAdd += this.OnPWaypointAdded;
            EventManager.OnPWaypointRemove += this.OnPWaypointRemoved;

            this.ActiveEntityMarkers = new Dictionary<UInt16, UIControl>();
            this.Waypoints = new Dictionary<PWaypoint, UIGraphic>();

            // The map has no quad of its own; what it shows comes from child markers and
            // DrawSpecialCase.
            this.UIRectData = new VertexUIRect[0];

            this.Blend = BlendType.Additive;
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);

            // Markers clip against the map area, so the scissor rectangle is recomputed and pushed
            // to each of them whenever the map moves or resizes.
            this.ScissorRect = this.DisplayRectangle.GetScissorRect();

            foreach (UInt16 uid in this.ActiveEntityMarkers.Keys)
                this.ActiveEntityMarkers[uid].SetScissorRect(this.ScissorRect);
        }

        public override void Update()
        {
            // On the first faded frame markers collapse to an empty rectangle and entity markers
            // stop drawing; later faded frames return at once.
            if (this.AlphaMultiplier < MathUtil.Epsilon)
            {
                if (this.Enabled)
                {
                    foreach (UInt16 uid in this.ActiveEntityMarkers.Keys)
                    {
                        this.ActiveEntityMarkers[uid].UpdateDisplayRect(RectangleF.Zero);
                        this.ActiveEntityMarkers[uid].SetShouldDraw(false);
                    }

                    foreach (PWaypoint wp in this.Waypoints.Keys)
                        this.Waypoints[wp].UpdateDisplayRect(RectangleF.Zero);

                    this.Enabled = false;
                }
                return;
            }

            // Coming back from the faded state turns drawing on again; positions are refreshed
            // later in this same frame.
            if (!this.Enabled)
            {
                foreach (UInt16 uid in this.ActiveEntityMarkers.Keys)
                    this.ActiveEntityMarkers[uid].SetShouldDraw(true);
            }
            this.Enabled = true;

            // Example: a 200-wide display with Size 1000 gives 0.2 display units per world unit.
            float relMod = this.DisplayRectangle.Size.X / this.Size;
            float relWorld;
            float PostRelWorldX;
            float PostRelWorldY;
            Vector3 Surfacei;
            Vector3 Surface = Vector3.Zero;
            Vector3 MarkerSize = Vector3.Zero;
            {
                // Negative so that world Y is inverted in display space; it uses the height, so
                // the two axes scale independently.
                relWorld = -(this.DisplayRectangle.Size.Y / this.Size);

                // Live == 0 marks the local ship as dead.
                Vector2 FocusPos = ClientManager.LocalShip.Live == 0 && MissionManager.CurrentMission.DeathCameraEnabled ?
                    CameraManager.ActiveCamera.GetPosition2D() : ClientManager.LocalShip.Position2D;

                // Transform scales first and then translates by centre minus scaled focus. With
                // focus X 500, relMod 0.2 and centre X 300, the translation is 200, so X 500 maps
                // to 500 * 0.2 + 200 = 300, the centre.
                PostRelWorldX = FocusPos.X * relMod;
                PostRelWorldY = FocusPos.Y * relWorld;

                this.Scale = Matrix.CreateScale(relMod, relWorld, 1f);
                this.Transform = Matrix.Multiply(this.Scale,
                    Matrix.CreateTranslation(new Vector3(this.DisplayRectangle.CenterX - PostRelWorldX,
                        this.DisplayRectangle.CenterY - PostRelWorldY, 0f)));
            }

            Vector4 activeTint;
            Color MarkerTint;
            Vector2 dualVector;
            Entity e;
            float distance;
            float fadeRecip;
            {
                {
                    foreach (UInt16 uid in this.ActiveEntityMarkers.Keys)
                    {
                        // Each key must still exist in EByID; OnEntityRemoved drops markers so the
                        // two stay in step.
                        e = ClientManager.EByID[uid];
                        // Marker spans the bounding diameter; Y is negated so the negative
                        // relWorld makes it positive again, and only Scale is applied because this
                        // is a size, not a point.
                        MarkerSize.X = e.BoundingSphere.Radius + e.BoundingSphere.Radius;
                        MarkerSize.Y = -MarkerSize.X;

                        Vector3.Transform(ref MarkerSize, ref this.Scale, out MarkerSize);
                        Surface.X = e.Position2D.X;
                        Surface.Y = e.Position2D.Y;
                        Vector3.Transform(ref Surface, ref this.Transform, out Surface);
                        // Keeps the unclamped position so the distance added by clamping can be
                        // measured below.
                        Surfacei = Surface;

                        // Ordinary markers are pinned to the map edge and enlarged by sqrt 2;
                        // super entities are not clamped and instead rotate their wireframe to the
                        // entity's display rotation.
                        if (!e.IsSuperEntity)
                        {
                            Surface = this.DisplayRectangle.Clamp(Surface);
                            MarkerSize.X *= MathUtil.SqrtTwo;
                            MarkerSize.Y *= MathUtil.SqrtTwo;
                        }
                        else
                        {
                            (this.ActiveEntityMarkers[uid] as UIDynamicWireframe).CurrentRotation.Y =
                                e.DisplayState.Rotation;
                        }

                        // Rectangle is centred on Surface; MarkerSize.Y is positive here after the
                        // flipped scale, and Y grows upward, so adding half of it moves the top edge up.
                        this.ActiveEntityMarkers[uid].UpdateDisplayRect(new RectangleF(
                            Surface.X - MarkerSize.X * 0.5f, Surface.Y + MarkerSize.Y * 0.5f, MarkerSize.X, MarkerSize.Y));

                        // activeTint colours wireframes, MarkerTint colours graphic markers.
                        activeTint = e.Faction.MapTintV4;
                        MarkerTint = DrawUtil.GetHudColor(e);

                        // Enemy markers vanish when not targetable and fade while in stealth:
                        // alpha 255 with stealth 0.75 becomes 255 * 0.25, cast to 63.
                        if (ClientManager.LocalShip.EntityIsEnemySmart(e))
                        {
                            if (e.IsTargetable < 1)
                            {
                                MarkerTint.A = 0;
                            }
                            else if (e.InStealth > 0)
                            {
                                MarkerTint.A = (Byte)(MarkerTint.A * (1 - e.Statistics.Stealth.Current));
                            }
                        }

                        // Dead entities are hidden on both kinds of marker.
                        if (e.Live == 0)
                        {
                            activeTint.W = 0;
                            MarkerTint.A = 0;
                        }

                        // A wireframe is drawn only while its rectangle overlaps the map.
                        if (e.IsSuperEntity)
                        {
                            (this.ActiveEntityMarkers[uid] as UIDynamicWireframe).ActiveTint = activeTint;
                            (this.ActiveEntityMarkers[uid] as UIDynamicWireframe)._ShouldDraw =
                                this.DisplayRectangle.Intersects(this.ActiveEntityMarkers[uid].DisplayRectangle);
                        }
                        else
                        {
                            // Distance is zero while the entity is inside the map, so in-map
                            // markers keep their full alpha.
                            dualVector.X = Surface.X - Surfacei.X;
                            dualVector.Y = Surface.Y - Surfacei.Y;

                            distance = (float)Math.Sqrt(dualVector.X * dualVector.X + dualVector.Y * dualVector.Y);
                            fadeRecip = e.IsManned() ? MannedFadeDistanceRecip : NonMannedFadeDistanceRecip;
                            MarkerTint.A = (Byte)(MarkerTint.A * Math.Max(0, (1f - distance * fadeRecip)));
                            this.ActiveEntityMarkers[uid].UIRectData[0].Tint = MarkerTint;
                        }
                    }
                }

                {
                    // Waypoints are always clamped, so off-map ones stay on the edge, dimmer and
                    // smaller.
                    UIGraphic wpControl;
                    float scale;
                    foreach (PWaypoint wp in this.Waypoints.Keys)
                    {
                        Surface.X = wp.Position.X;
                        Surface.Y = wp.Position.Y;
                        Vector3.Transform(ref Surface, ref this.Transform, out Surface);
                        Surfacei = Surface;
                        Surface = this.DisplayRectangle.Clamp(Surface);

                        dualVector.X = Surface.X - Surfacei.X;
                        dualVector.Y = Surface.Y - Surfacei.Y;

                        distance = (float)Math.Sqrt(dualVector.X * dualVector.X + dualVector.Y * dualVector.Y);
                        wpControl = this.Waypoints[wp];
                        // The alpha set here replaces the tint alpha from creation on every frame.
                        wpControl.UIRectData[0].Tint.A = (byte)MathHelper.Lerp(WaypointMinAlpha, WaypointMaxAlpha,
                            Math.Max(0, 1f - distance * WaypointFadeDistanceRecip));
                        // A targeted entity's visibility scales the alpha again, so the waypoint
                        // fades along with it.
                        if (wp.Target != null)
                        {
                            wpControl.UIRectData[0].Tint.A =
                                (byte)(wpControl.UIRectData[0].Tint.A * wp.Target.Visibility());
                        }
                        // At a clamp distance of 0.5, t is 0.5 and the size is 150 world units
                        // before Scale turns it into display units.
                        scale = MathHelper.Lerp(WaypointMinScale, WaypointMaxScale, Math.Max(0, 1f - distance * WaypointScaleDistanceRecip));
                        MarkerSize.X = scale;
                        MarkerSize.Y = -scale;
                        Vector3.Transform(ref MarkerSize, ref this.Scale, out MarkerSize);

                        // Centred on the clamped point in the same way as entity markers.
                        wpControl.UpdateDisplayRect(new RectangleF(
                            Surface.X - MarkerSize.X * 0.5f, Surface.Y + MarkerSize.Y * 0.5f, MarkerSize.X, MarkerSize.Y));
                    }
                }
            }
        }

        public override void DrawSpecialCase()
        {
            // Nothing is drawn while faded out, when there is no map, or when it has no obstacle
            // lines.
            if (this.AlphaMultiplier < MathUtil.Epsilon) return;

            if (GameMapScreen.Map == null) return;
            if (GameMapScreen.Map.NumObstacleLines <= 0) return;

            // The obstacle shader gets Transform as its ViewProjection, so lines land in the same
            // space as the markers, and the scissor rasterizer state clips them to ScissorRect.
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.RasterizerState = DrawUtil.RS_ScissorWire;
            ClientManager.Device.ScissorRectangle = this.ScissorRect;
            EffectManager.SimpleWireframe.Parameters["ViewProjection"].SetValue(this.Transform);
            EffectManager.SimpleWireframe.Parameters["Alpha"].SetValue(this.AlphaMultiplier * ObstacleWireAlphaMod);
            EffectManager.SimpleWireframe.CurrentTechnique.Passes[0].Apply();

            GameMapScreen.Map.DrawObstacleLines();
        }

        /// <summary>
        /// Children are registered first; IsActive is checked before the base call so the map joins
        /// its layer's special-draw list only once.
        /// </summary>
        public override void AddControlToManager()
        {
            foreach (UInt16 uid in this.ActiveEntityMarkers.Keys)
                this.ActiveEntityMarkers[uid].AddControlToManager();

            foreach (PWaypoint wp in this.Waypoints.Keys)
                this.Waypoints[wp].AddControlToManager();

            if (!this.IsActive)
            {
                // The layer is stored so removal later targets the same list.
                this.LayerIndex = UIManager.ActiveLayerIndex;
                UIManager.SpecialDrawControls[this.LayerIndex].Add(this);
            }

            base.AddControlToManager();
        }

        /// <summary>
        /// Undoes AddControlToManager using the stored LayerIndex.
        /// </summary>
        public override void RemoveControlFromManager()
        {
            foreach (UInt16 uid in this.ActiveEntityMarkers.Keys)
                this.ActiveEntityMarkers[uid].RemoveControlFromManager();

            foreach (PWaypoint wp in this.Waypoints.Keys)
                this.Waypoints[wp].RemoveControlFromManager();

            if (this.IsActive)
                UIManager.SpecialDrawControls[this.LayerIndex].Remove(this);

            base.RemoveControlFromManager();
        }

        /// <summary>
        /// Hiding also leaves the special-draw list, so obstacle lines stop drawing.
        /// </summary>
        public override void Hide()
        {
            foreach (UInt16 uid in this.ActiveEntityMarkers.Keys)
                this.ActiveEntityMarkers[uid].Hide();

            foreach (PWaypoint wp in this.Waypoints.Keys)
                this.Waypoints[wp].Hide();

            if (this.IsActive)
                UIManager.SpecialDrawControls[this.LayerIndex].Remove(this);

            base.Hide();
        }

        /// <summary>
        /// Children share the map's alpha, so a fading map fades its markers too.
        /// </summary>
        public override void SetAlphaMultiplier(float multiplier)
        {
            foreach (UInt16 uid in this.ActiveEntityMarkers.Keys)
                this.ActiveEntityMarkers[uid].SetAlphaMultiplier(multiplier);

            foreach (PWaypoint wp in this.Waypoints.Keys)
                this.Waypoints[wp].SetAlphaMultiplier(multiplier);

            base.SetAlphaMultiplier(multiplier);
        }

        /// <summary>
        /// Chooses a marker by entity kind; a super entity without a wireframe gets no marker at
        /// all. Dictionary.Add throws if the uid already has a marker.
        /// </summary>
        public void OnEntityAdded(UInt16 uid)
        {
            Entity e = ClientManager.EByID[uid];
            if (e.IsSuperEntity)
            {
                if (e.ShowWireframe)
                    this.ActiveEntityMarkers.Add(uid, new UIDynamicWireframe(Alignment.Center, BlendType.Additive,
                        this.Theme.BorderHighlight, this.Theme.BorderHighlight, e.GetGameModel().Model, true, Vector3.Zero, Vector3.Zero, false, false,
                        DrawUtil.RS_ScissorCullCounter, "Solid", null, this.ScissorRect));
                else return;
            }
            else if (e is PlayerShip)
            {
                this.ActiveEntityMarkers.Add(uid, new UIGraphic(Alignment.Center, BlendType.Alpha,
                    "playerMapIcon", this.Theme.BorderHighlight, this.Theme.BorderHighlight, null, false));
            }
            else if (e.GetArchetype() == Archetype.WObject)
            {
                this.ActiveEntityMarkers.Add(uid, new UIGraphic(Alignment.Center, BlendType.Alpha,
                    "objectMarker", this.Theme.BorderHighlight, this.Theme.BorderHighlight, null, false));
            }
            else if (e.UIDofOwner != 0)
            {
                this.ActiveEntityMarkers.Add(uid, new UIGraphic(Alignment.Center, BlendType.Alpha,
                    "entityMarkerOwned", this.Theme.BorderHighlight, this.Theme.BorderHighlight, null, false));
            }
            else
            {
                this.ActiveEntityMarkers.Add(uid, new UIGraphic(Alignment.Center, BlendType.Alpha,
                    "entityMarker", this.Theme.BorderHighlight, this.Theme.BorderHighlight, null, false));
            }

            // A marker added while the map is shown is registered at once and takes the current
            // alpha.
            if (this.IsActive)
            {
                this.ActiveEntityMarkers[uid].AddControlToManager();
                this.ActiveEntityMarkers[uid].SetAlphaMultiplier(this.AlphaMultiplier);
            }
        }

        /// <summary>
        /// Unknown uids, such as super entities without a wireframe, are ignored.
        /// </summary>
        public void OnEntityRemoved(UInt16 uid)
        {
            if (this.ActiveEntityMarkers.ContainsKey(uid))
            {
                this.ActiveEntityMarkers[uid].RemoveControlFromManager();
                this.ActiveEntityMarkers.Remove(uid);
            }
        }

        /// <summary>
        /// Switches an owned entity's graphic marker to the owned icon; wireframe markers are left
        /// as they are.
        /// </summary>
        public void OnActiveEntityAdd(UInt16 owner, UInt16 owned)
        {
            if (this.ActiveEntityMarkers.Keys.Contains(owned))
                if (this.ActiveEntityMarkers[owned] is UIGraphic)
                    (this.ActiveEntityMarkers[owned] as UIGraphic).SetGraphic("entityMarkerOwned");
        }

        /// <summary>
        /// Only waypoints of the local ship's faction are tracked, and one already tracked is
        /// ignored.
        /// </summary>
        public void OnPWaypointAdded(PWaypoint wp)
        {
            if (wp.Faction == ClientManager.LocalShip.Faction.Type)
            {
                if (!this.Waypoints.Keys.Contains(wp))
                {
                    this.Waypoints.Add(wp, this.CreateWaypointControl(wp));

                    if (this.IsActive)
                    {
                        this.Waypoints[wp].AddControlToManager();
                        this.Waypoints[wp].SetAlphaMultiplier(this.AlphaMultiplier);
                    }
                }
            }
        }

        /// <summary>
        /// The control is in the manager only while the map is active, so removal is done only
        /// then.
        /// </summary>
        public void OnPWaypointRemoved(PWaypoint wp)
        {
            if (this.Waypoints.Keys.Contains(wp))
            {
                if (this.IsActive)
                    this.Waypoints[wp].RemoveControlFromManager();

                this.Waypoints.Remove(wp);
            }
        }

        private UIGraphic CreateWaypointControl(PWaypoint wp)
        {
            // Tint comes from the waypoint; its alpha is overwritten in every Update.
            return new UIGraphic(Alignment.Center, BlendType.Alpha, "waypoint", wp.Tint, wp.Tint, null, false);
        }

        /// <summary>
        /// Unsubscribes all handlers added in the constructor; markers stay in the dictionaries.
        /// </summary>
        public void Dispose()
        {
            EventManager.OnEntityAdded -= this.OnEntityAdded;
            EventManager.OnEntityRemoved -= this.OnEntityRemoved;
            EventManager.OnActiveEntityAdd -= this.OnActiveEntityAdd;
            EventManager.OnPWaypointAdd -= this.OnPWaypointAdded;
            EventManager.OnPWaypointRemove -= this.OnPWaypointRemoved;

        }
    }
}
