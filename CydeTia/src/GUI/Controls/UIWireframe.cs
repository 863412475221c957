/*
 * Draws a 3D model as a UI element through the UIWireframe effect during the UI manager's
 * special-draw pass. UpdateDisplayRect fits a box into the requested rectangle and writes its half
 * size and centre into Transform. It then restores DisplayRectangle, so layout keeps the requested
 * rectangle while drawing uses the fitted box. Adding the control registers it in
 * UIManager.SpecialDrawControls for the active layer, and removing or hiding it unregisters it.
 * DrawSpecialCase sets device states and shared UIManager animation parameters, then draws every
 * mesh part once, or three times with small screen offsets when TripleDraw is set.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

using CydeTia.Util;
using CydeTia.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.GUI;

namespace CydeTia.GUI.Controls
{
    public class UIWireframe : UIControl
    {
        // Attributes
        public Model Model;
        /// <summary>
        /// Picks UIManager.OrthographicViewProjection instead of UIManager.ViewProjection at draw
        /// time.
        /// </summary>
        public bool IsOrthographic;
        /// <summary>
        /// When true, every mesh part is drawn again shifted by plus and minus
        /// PostProcessManager.TrueFullResPixelOffset, three draws in all.
        /// </summary>
        public bool TripleDraw;
        /// <summary>
        /// UpdateDisplayRect writes only M11, M22, M41 and M42; the other entries keep their
        /// values, Identity from the constructor unless a caller changes them.
        /// </summary>
        public Matrix Transform;
        /// <summary>
        /// Colour actually sent to the effect; the tint setters switch it between Tint and
        /// TintCursorOver, and its alpha is scaled by AlphaMultiplier when drawn.
        /// </summary>
        public Vector4 ActiveTint;

        /// <summary>
        /// Rasterizer state applied before drawing; DrawUtil.RS_WireFrame when the constructor gets
        /// none.
        /// </summary>
        public RasterizerState CullMode;

        public bool DrawFresnel;

        /// <summary>
        /// Null leaves the device's scissor rectangle as it was; the device clips with it only when
        /// CullMode enables scissor testing.
        /// </summary>
        public Rectangle? ScissorRect;

        // Constructors
        public UIWireframe(Alignment alignment, BlendType blend, Color tint, Color tintHighlight, Model model, bool isOrthographic, bool tripleDraw = true, bool drawFresnel = false, RasterizerState cullMode = null)
        {
            Alignment = alignment;
            Blend = blend;
            Tint = tint;
            TintCursorOver = tintHighlight;
            Model = model;
            IsOrthographic = isOrthographic;
            TripleDraw = tripleDraw;
            DrawFresnel = drawFresnel;

            Transform = Matrix.Identity;
            
            if (cullMode == null)
                cullMode = DrawUtil.RS_WireFrame;
            CullMode = cullMode;

            // One-entry scratch record that UpdateDisplayRect uses to compute the fitted box; its
            // size is zeroed after each layout.
            UIRectData = new VertexUIRect[1];

            // Starts in the cursor-out colour so ActiveTint is valid before any hover change.
            SetCursorOutTint();
        }

        // Methods
        public override void UpdateDisplayRect(RectangleF rect)
        {
            // Transform's M11 and M22 should be 1/2 of Length,Height respectively
            base.UpdateDisplayRect(rect);

            // Center uses rect as is; every other alignment fits a box whose Height / Length
            // equals ClientManager.AspectRatio.
            switch (Alignment)
            {
                #region Center
                case Alignment.Center:
                    UIRectData[0].Position = rect.Position;
                    UIRectData[0].Length = rect.Size.X;
                    UIRectData[0].Height = rect.Size.Y;
                    break;
                #endregion
                default:
                    #region Other Cases
                    // The bottom edge is Position.Y − Size.Y, so y grows upward here. The lines
                    // below intersect the line y = AspectRatio·x + OffsetY through the top-left
                    // corner with the bottom edge and with the right edge, both measured from that
                    // corner.
                    float BottomYIntercept = rect.Position.Y - rect.Size.Y;
                    float BottomXIntercept = rect.Position.X + rect.Size.X;
                    float OffsetY = -ClientManager.AspectRatio * rect.Position.X + rect.Position.Y;
                    Vector2 BottomScreenSpace = new Vector2();
                    BottomScreenSpace.X = (BottomYIntercept - OffsetY) * ClientManager.InverseAspectRatio;
                    BottomScreenSpace.Y = BottomYIntercept;
                    Vector2 RightScreenSpace = new Vector2();
                    RightScreenSpace.X = BottomXIntercept;
                    RightScreenSpace.Y = ClientManager.AspectRatio * BottomXIntercept + OffsetY;
                    BottomScreenSpace -= rect.Position;
                    RightScreenSpace -= rect.Position;

                    // Determine which distance to use to extend the beam
                    // this allows the beam to extend past the display rectangle
                    if (((BottomScreenSpace.X * BottomScreenSpace.X) + (BottomScreenSpace.Y * BottomScreenSpace.Y)) <
                        ((RightScreenSpace.X * RightScreenSpace.X) + (RightScreenSpace.Y * RightScreenSpace.Y)))
                    {
                        // The shorter vector gives the largest such box that fits in rect. For a 2
                        // × 1 rect and AspectRatio 1, bottom is (−1, −1) and right is (2, 2), so
                        // the box is 1 × 1; negation makes the bottom case positive.
                        UIRectData[0].Length = -BottomScreenSpace.X;
                        UIRectData[0].Height = -BottomScreenSpace.Y;
                    }
                    else
                    {
                        UIRectData[0].Length = RightScreenSpace.X;
                        UIRectData[0].Height = RightScreenSpace.Y;
                    }
                    #endregion

                    // Places the fitted box inside DisplayRectangle as set by the base call: Left
                    // and Right centre it vertically, Top and Bottom centre it horizontally.
                    switch (Alignment)
                    {
                        #region Different Allignments
                        case Alignment.Left:
                            #region Left
                            UIRectData[0].Position.X = DisplayRectangle.Position.X;
                            UIRectData[0].Position.Y = DisplayRectangle.Position.Y -
                                (DisplayRectangle.Size.Y - UIRectData[0].Height) * 0.5f;
                            break;
                            #endregion
                        case Alignment.Right:
                            #region Right
                            UIRectData[0].Position.X = DisplayRectangle.Position.X +
                                DisplayRectangle.Size.X - UIRectData[0].Length;
                            UIRectData[0].Position.Y = DisplayRectangle.Position.Y -
                                (DisplayRectangle.Size.Y - UIRectData[0].Height) * 0.5f;
                            break;
                            #endregion
                        case Alignment.Top:
                            #region Top
                            UIRectData[0].Position.X = DisplayRectangle.Position.X +
                                (DisplayRectangle.Size.X - UIRectData[0].Length) * 0.5f;
                            UIRectData[0].Position.Y = DisplayRectangle.Position.Y;
                            break;
                            #endregion
                        case Alignment.Bottom:
                            #region Bottom
                            UIRectData[0].Position.X = DisplayRectangle.Position.X +
                                (DisplayRectangle.Size.X - UIRectData[0].Length) * 0.5f;
                            // The box top sits Height above the rect's bottom edge, so both bottom
                            // edges line up.
                            UIRectData[0].Position.Y = DisplayRectangle.Position.Y -
                                DisplayRectangle.Size.Y + UIRectData[0].Height;
                            break;
                            #endregion
                        #endregion
                    }
                    break;
            }

            // DisplayRectangle briefly holds the fitted box so its CenterX and CenterY give the
            // translation; a 1 × 1 box gives M11 = M22 = 0.5.
            DisplayRectangle.Position = UIRectData[0].Position;
            DisplayRectangle.Size.X = UIRectData[0].Length;
            DisplayRectangle.Size.Y = UIRectData[0].Height;

            Transform.M11 = DisplayRectangle.Size.X * 0.5f;
            Transform.M22 = DisplayRectangle.Size.Y * 0.5f;

            Transform.M41 = DisplayRectangle.CenterX;
            Transform.M42 = DisplayRectangle.CenterY;

            // Size is cleared so nothing carries into the next call. DisplayRectangle goes back to
            // rect, so other code reading it sees the requested rectangle while Transform keeps
            // the fitted one.
            UIRectData[0].Length = 0.0f;
            UIRectData[0].Height = 0.0f;

            DisplayRectangle = rect;
        }

        public override void SetCursorOutTint()
        {
            ActiveTint = Tint.ToVector4();
        }

        public override void SetCursorOverTint()
        {
            ActiveTint = TintCursorOver.ToVector4();
        }

        /// <summary>
        /// One colour replaces both hover states, so the control keeps it whether or not the cursor
        /// is over it.
        /// </summary>
        public override void SetForegroundColor(Color color)
        {
            Tint = color;
            TintCursorOver = color;
            ActiveTint = color.ToVector4();
        }

        public override void AddControlToManager()
        {
            if (!IsActive)
            {
                // The layer is remembered so removal takes the control out of the same list even
                // if the active layer has since changed.
                LayerIndex = UIManager.ActiveLayerIndex;
                UIManager.SpecialDrawControls[LayerIndex].Add(this);
            }
            base.AddControlToManager();
        }

        public override void RemoveControlFromManager()
        {
            // The IsActive check removes the entry only when it was added; Hide does the same.
            if (IsActive)
            {
                UIManager.SpecialDrawControls[LayerIndex].Remove(this);
            }
            base.RemoveControlFromManager();
        }

        public override void Hide()
        {
            if (IsActive)
            {
                UIManager.SpecialDrawControls[LayerIndex].Remove(this);
            }
            base.Hide();
        }

        public override void SetScissorRect(Rectangle rect)
        {
            // Only stored here; DrawSpecialCase puts it on the device each draw.
            ScissorRect = MathUtil.ClampScissorRect(rect);
        }

        public override void DrawSpecialCase()
        {
            // Skips drawing when the control should not draw or UIManager has wireframes switched
            // off.
            if (!_ShouldDraw || !UIManager.RenderWireframes)
                return;

            // These device states are not restored, so whatever draws next inherits them; with no
            // depth test the model draws over earlier output.
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;

            ClientManager.Device.RasterizerState = CullMode;

            if (ScissorRect != null)
                ClientManager.Device.ScissorRectangle = ScissorRect.Value;

            // Shared UIManager values give every wireframe the same blind, wave and noise
            // animation at the same moment.
            EffectManager.UIWireframe.Parameters["ViewProjection"].SetValue(IsOrthographic ? UIManager.OrthographicViewProjection : UIManager.ViewProjection);
            EffectManager.UIWireframe.Parameters["Time"].SetValue(ClientManager.TotalGameTimeSeconds);
            EffectManager.UIWireframe.Parameters["BlindSpeed"].SetValue(UIManager.BlindSpeed);
            EffectManager.UIWireframe.Parameters["BlindAmount"].SetValue(UIManager.BlindAmount);
            EffectManager.UIWireframe.Parameters["BlindAlphaRangeInverseMinusOne"].SetValue(UIManager.BlindAlphaRangeInverseMinusOne);
            EffectManager.UIWireframe.Parameters["BlindAlphaRange"].SetValue(UIManager.BlindAlphaRange);
            EffectManager.UIWireframe.Parameters["WaveSpeed"].SetValue(UIManager.WaveSpeed);
            EffectManager.UIWireframe.Parameters["WaveAmount"].SetValue(UIManager.WaveAmount);
            EffectManager.UIWireframe.Parameters["WaveAlphaRange"].SetValue(UIManager.WaveAlphaRange);
            EffectManager.UIWireframe.Parameters["WaveAlphaRangeInverseMinusOne"].SetValue(UIManager.WaveAlphaRangeInverseMinusOne);
            // Pulses with sin: AlphaPulseRange 0.25 and AlphaPulseRangeInverseMinusOne 3 swing it
            // between (3 − 1) × 0.25 = 0.5 and (3 + 1) × 0.25 = 1.0.
            EffectManager.UIWireframe.Parameters["AlphaMultiplier"].SetValue(((float)Math.Sin(UIManager.AlphaPulseSpeed * ClientManager.TotalGameTimeSeconds) +
                UIManager.AlphaPulseRangeInverseMinusOne) * UIManager.AlphaPulseRange);
            EffectManager.UIWireframe.Parameters["AlphaPulseRangeOffset"].SetValue(UIManager.AlphaPulseRange);
            EffectManager.UIWireframe.Parameters["NoiseAmount"].SetValue(UIManager.NoiseAmount);
            EffectManager.UIWireframe.Parameters["NoiseAlphaRange"].SetValue(UIManager.NoiseAlphaRange);
            EffectManager.UIWireframe.Parameters["NoiseAlphaRangeInverseMinusOne"].SetValue(UIManager.NoiseAlphaRangeInverseMinusOne);
            EffectManager.UIWireframe.Parameters["RandX"].SetValue(UIManager.RandX);
            EffectManager.UIWireframe.Parameters["RandY"].SetValue(UIManager.RandY);

            EffectManager.UIWireframe.Parameters["Rotation"].SetValue(Matrix.Identity);
            EffectManager.UIWireframe.Parameters["Transform"].SetValue(Transform);

            // The control's own AlphaMultiplier scales only the tint alpha, separately from the
            // effect's pulsing AlphaMultiplier parameter.
            EffectManager.UIWireframe.Parameters["Tint"].SetValue(new Vector4(ActiveTint.X, ActiveTint.Y, ActiveTint.Z, ActiveTint.W * AlphaMultiplier));
            EffectManager.UIWireframe.Parameters["ScreenSpacePositionOffset"].SetValue(Vector2.Zero);
            // Apply commits the parameters set above, so it must follow the last SetValue and come
            // before the draws.
            EffectManager.UIWireframe.CurrentTechnique.Passes[0].Apply();

            // The model's own effects are not used; each mesh part's buffers are bound directly
            // and drawn as an indexed triangle list, with VertexOffset as base vertex and
            // StartIndex and PrimitiveCount selecting its indices.
            for (int i = 0; i < Model.Meshes.Count; i++)
            {
                for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                    ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;
                    ClientManager.Device.DrawIndexedPrimitives(
                        PrimitiveType.TriangleList,
                        Model.Meshes[i].MeshParts[j].VertexOffset,
                        0,
                        Model.Meshes[i].MeshParts[j].NumVertices,
                        Model.Meshes[i].MeshParts[j].StartIndex,
                        Model.Meshes[i].MeshParts[j].PrimitiveCount);
                }
            }

            if (TripleDraw)
            {
                // The pass is applied again because the changed offset reaches the GPU only on
                // Apply.
                EffectManager.UIWireframe.Parameters["ScreenSpacePositionOffset"].SetValue(PostProcessManager.TrueFullResPixelOffset);
                EffectManager.UIWireframe.CurrentTechnique.Passes[0].Apply();

                for (int i = 0; i < Model.Meshes.Count; i++)
                {
                    for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                    {
                        ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                        ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;
                        ClientManager.Device.DrawIndexedPrimitives(
                            PrimitiveType.TriangleList,
                            Model.Meshes[i].MeshParts[j].VertexOffset,
                            0,
                            Model.Meshes[i].MeshParts[j].NumVertices,
                            Model.Meshes[i].MeshParts[j].StartIndex,
                            Model.Meshes[i].MeshParts[j].PrimitiveCount);
                    }
                }

                // The third copy shifts the opposite way, so the three draws straddle the
                // unshifted one.
                EffectManager.UIWireframe.Parameters["ScreenSpacePositionOffset"].SetValue(-PostProcessManager.TrueFullResPixelOffset);
                EffectManager.UIWireframe.CurrentTechnique.Passes[0].Apply();

                for (int i = 0; i < Model.Meshes.Count; i++)
                {
                    for (int j = 0; j < Model.Meshes[i].MeshParts.Count; j++)
                    {
                        ClientManager.Device.SetVertexBuffer(Model.Meshes[i].MeshParts[j].VertexBuffer);
                        ClientManager.Device.Indices = Model.Meshes[i].MeshParts[j].IndexBuffer;
                        ClientManager.Device.DrawIndexedPrimitives(
                            PrimitiveType.TriangleList,
                            Model.Meshes[i].MeshParts[j].VertexOffset,
                            0,
                            Model.Meshes[i].MeshParts[j].NumVertices,
                            Model.Meshes[i].MeshParts[j].StartIndex,
                            Model.Meshes[i].MeshParts[j].PrimitiveCount);
                    }
                }
            }
        }

        public virtual void SetModel(Model model, bool setCreationTime = true, Matrix[] originalTransforms = null)
        {
            // The mesh loops read Model on every draw, so the new model appears from the next
            // DrawSpecialCase on; Transform and layout are left unchanged.
            Model = model;
        }
    }
}
