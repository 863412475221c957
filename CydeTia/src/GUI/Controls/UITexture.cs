/*
 * Draws one texture as a UI control on a unit-square quad through the UITexture effect, placing it
 * at the display rectangle and scrolling its UV over game time. Construction stores the texture,
 * then derives the blend mode and rect data from it. SetTexture repeats that derivation. When
 * AutoDraw is set, adding the control to the manager puts it in the active layer's special draw
 * list, and removing or hiding it takes it out of that list through the stored LayerIndex.
 * DrawSpecialCase renders the texture normally, while DrawGodRayDepth renders a black silhouette
 * that keeps the control's alpha.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Util;

namespace CydeTia.GUI.Controls {

    public class UITexture : UIGraphic {

        /// <summary>
        /// The texture that this UI Texture will use
        /// </summary>
        public Texture2D Texture;
        /// <summary>
        /// Determines its Blending
        /// </summary>
        public bool IsBackground;
        /// <summary>
        /// Whether or not the texture is added to the UIManager's special draw controls when the control is added to the manager
        /// </summary>
        protected bool AutoDraw;

        /// <summary>
        /// Where on the Texture the UITexture will be drawn from
        /// </summary>
        public Vector2 UV;
        /// <summary>
        /// Used to shift the UV rect at a configured speed
        /// </summary>
        public Vector2 UVShift;

        /// <summary>
        /// Convenience overload that uses a white tint and no owning screen and forwards the other
        /// arguments unchanged.
        /// </summary>
        public UITexture(Texture2D texture, Alignment alignment = Alignment.Center, bool isBackground = true, bool autoDraw = false) : this(texture, Color.White, alignment, isBackground, null, autoDraw) {

        }

        /// <summary>
        /// The base receives Alpha blending and the graphic name "blank"; the blend is replaced
        /// below once IsBackground is known. Texture must be non-null, because the rect setup reads
        /// its width and height.
        /// </summary>
        public UITexture(Texture2D texture, Color tint, Alignment alignment = Alignment.Center, bool isBackground = true, UIGameScreen owningScreen = null, bool autoDraw = false) : base(alignment, BlendType.Alpha, "blank", tint, tint, owningScreen, false) {

            Texture = texture;
            IsBackground = isBackground;
            AutoDraw = autoDraw;

            // Background textures alpha-blend and foreground ones blend additively, so the
            // isBackground argument decides the final blend rather than the value passed to the
            // base.
            Blend = IsBackground ? BlendType.Alpha : BlendType.Additive;
            InitUIRectDataBasedOnTexture();

        }


        public override void UpdateDisplayRect(RectangleF rect) {
            base.UpdateDisplayRect(rect);
            // Runs after the base update, so this zero Length replaces whatever the base computed
            // for the first rect entry.
            UIRectData[0].Length = 0;
        }

        /// <summary>
        /// Binds the shared unit-square plane, sets its own raster, depth and blend states, uploads
        /// the texture, rectangle, pixel offset, tint and UV, and draws two triangles over four
        /// vertices.
        /// </summary>
        public override void DrawSpecialCase() {

            Vector4 tintv4 = Tint.ToVector4();

            ClientManager.Device.SetVertexBuffer(PrimitiveManager.PlaneUnitSquare.VertexBuffer);
            ClientManager.Device.Indices = PrimitiveManager.PlaneUnitSquare.IndexBuffer;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;

            EffectManager.UITexture.Parameters["Texture"].SetValue(Texture);
            EffectManager.UITexture.Parameters["Position"].SetValue(DisplayRectangle.Position);
            EffectManager.UITexture.Parameters["Scale"].SetValue(DisplayRectangle.Size);
            EffectManager.UITexture.Parameters["PixelOffset"].SetValue(PostProcessManager.TrueFullResPixelOffset);
            // The final alpha is the tint's alpha scaled by AlphaMultiplier; for example, tint
            // alpha 1 and multiplier 0.5 give 0.5.
            EffectManager.UITexture.Parameters["Tint"].SetValue(new Vector4(tintv4.X, tintv4.Y, tintv4.Z, tintv4.W * AlphaMultiplier));
            // The scroll offset grows linearly with time: UVShift (0.1, 0) after 10 seconds adds
            // (1, 0) to UV.
            EffectManager.UITexture.Parameters["UV"].SetValue(UV+UVShift*ClientManager.TotalGameTimeSeconds);

            EffectManager.UITexture.CurrentTechnique.Passes[0].Apply();
            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

        }

        /// <summary>
        /// Draws the same quad with RGB forced to zero and alpha kept, so only the texture's
        /// coverage contributes. Unlike DrawSpecialCase, it sets no raster, depth or blend state
        /// and uses whatever is current on the device.
        /// </summary>
        public override void DrawGodRayDepth() {

            Vector4 tintv4 = Tint.ToVector4();

            ClientManager.Device.SetVertexBuffer(PrimitiveManager.PlaneUnitSquare.VertexBuffer);
            ClientManager.Device.Indices = PrimitiveManager.PlaneUnitSquare.IndexBuffer;

            EffectManager.UITexture.Parameters["Texture"].SetValue(Texture);
            EffectManager.UITexture.Parameters["Position"].SetValue(DisplayRectangle.Position);
            EffectManager.UITexture.Parameters["Scale"].SetValue(DisplayRectangle.Size);
            EffectManager.UITexture.Parameters["PixelOffset"].SetValue(PostProcessManager.TrueFullResPixelOffset);
            EffectManager.UITexture.Parameters["Tint"].SetValue(new Vector4(0, 0, 0, tintv4.W * AlphaMultiplier));
            EffectManager.UITexture.Parameters["UV"].SetValue(UV + UVShift * ClientManager.TotalGameTimeSeconds);

            EffectManager.UITexture.CurrentTechnique.Passes[0].Apply();
            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

        }

        public void SetGraphic(string animation) {

        }

        /// <summary>
        /// Sets the current Texture to the given texture
        /// </summary>
        public void SetTexture(Texture2D texture) {
            Texture = texture;
            // Recomputes the texture coordinates and size slope to fit the new texture's
            // proportions.
            InitUIRectDataBasedOnTexture();
        }

        public override void SetForegroundColor(Color color) {
            // Keeps Tint, which the draw methods send to the shader, in step with the foreground
            // color.
            Tint = color;
            base.SetForegroundColor(color);
        }

        public override void AddControlToManager() {
            // Checked before the base call, so IsActive reflects the state before that call. The
            // layer chosen here is stored so that a later removal uses the same list.
            if (!IsActive) {
                if (AutoDraw) {
                    LayerIndex = UIManager.ActiveLayerIndex;
                    UIManager.SpecialDrawControls[LayerIndex].Add(this);
                }
            }
            base.AddControlToManager();
        }

        public override void RemoveControlFromManager() {
            // Removes the control from the list of the layer recorded when it was added, not from
            // the currently active layer.
            if (IsActive) {
                if (AutoDraw)
                    UIManager.SpecialDrawControls[LayerIndex].Remove(this);
            }
            base.RemoveControlFromManager();
        }

        public override void Hide() {
            if (IsActive) {
                if (AutoDraw) {
                    UIManager.SpecialDrawControls[LayerIndex].Remove(this);
                }
            }
            base.Hide();
        }

        /// <summary>
        /// Initializes the UIRectData for normal texture drawing
        /// </summary>
        protected void InitUIRectDataBasedOnTexture() {
            UIRectData[0].TexCoordLoc = new Vector2(1, 1);
            UIRectData[0].TexCoordSize = new Vector2(1, 1);
            // The slope is the negated height-to-width ratio times the screen aspect ratio; for
            // example, a 256x128 texture at 16:9 gives -(0.5 * 1.778), about -0.889.
            TextureSizeSlope = -((float)Texture.Height / (float)Texture.Width) * ClientManager.AspectRatio;
        }

    }

}
