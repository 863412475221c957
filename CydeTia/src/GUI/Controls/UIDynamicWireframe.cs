/*
 * A UI control that draws a 3D model through the shared UIWireframe effect, spinning it over time
 * from a fixed starting orientation. The constructor fixes the orientation and stamps a creation
 * time. Each DrawSpecialCase call rebuilds the rotation from the seconds elapsed since then, loads
 * the UIManager-wide blind, wave, noise and alpha-pulse values into the effect, and draws the
 * model one or more times depending on Technique, DrawFresnel and TripleDraw. DrawModel walks
 * every mesh part, adding per-bone transforms when OriginalTransforms is set. SetModel swaps the
 * model and can restart the spin clock.
 */
namespace CydeTia.GUI.Controls
{
    using System;
    using CydeTia.Graphics;
    using CydeTia.Graphics.PostProcessing;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using CydeTia.Gameplay;
    
    public class UIDynamicWireframe : UIWireframe
    {
        /// <summary>
        /// Rebuilt on every draw as the time-based spin multiplied by Orientation; values assigned
        /// from outside are overwritten.
        /// </summary>
        public Matrix Rotation;
        public Matrix Orientation;
        /// <summary>
        /// Radians per second about X (pitch), Y (yaw) and Z (roll); a zero component leaves that
        /// axis of CurrentRotation untouched.
        /// </summary>
        public Vector3 AngularVelocities;
        public Vector3 CurrentRotation;
        /// <summary>
        /// Spin angles are measured from this game time, so resetting it restarts the spin from
        /// Orientation.
        /// </summary>
        public float CreationTime;
        /// <summary>
        /// Indexed by each mesh's ParentBone.Index, so it needs an entry for every bone index the
        /// model's meshes use.
        /// </summary>
        public Matrix[] OriginalTransforms;
        /// <summary>
        /// "Solid" takes its own draw path; any other value is looked up by name in the effect's
        /// techniques.
        /// </summary>
        public string Technique;
        public UIDynamicWireframe(Alignment alignment, Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType blend, Color tint, Color tintHighlight, Model model, bool isOrthographic, Vector3 orientationRotations, Vector3 angularVelocities, bool tripleDraw = true, bool drawFresnel = false, RasterizerState cullMode = null, string technique = "Wireframe", Matrix[] originalTransforms = null, Rectangle? scissorRect = null)
            : base(alignment, blend, tint, tintHighlight, model, isOrthographic, tripleDraw, drawFresnel, cullMode)
        {
            // The vector maps Y to yaw, X to pitch and Z to roll, the same order DoRotationLogic
            // uses.
            Orientation = Matrix.CreateFromYawPitchRoll(orientationRotations.Y, orientationRotations.X, orientationRotations.Z);

            AngularVelocities = angularVelocities;

            CreationTime = ClientManager.TotalGameTimeSeconds;
            Technique = technique;
            OriginalTransforms = originalTransforms;
            if (scissorRect != null)
            {
                SetScissorRect(scissorRect.Value);
            }
        }

        protected void DoRotationLogic()
        {
            // Angles are recomputed from total elapsed time rather than added to each frame, so
            // frame rate never makes them drift; for example, a Y velocity of 0.5 after 4 seconds
            // gives a yaw of 2 radians.
            float diff = ClientManager.TotalGameTimeSeconds - CreationTime;
            if (AngularVelocities.X != 0)
            {
                CurrentRotation.X = diff * AngularVelocities.X;
            }
            if (AngularVelocities.Y != 0)
            {
                CurrentRotation.Y = diff * AngularVelocities.Y;
            }
            if (AngularVelocities.Z != 0)
            {
                CurrentRotation.Z = diff * AngularVelocities.Z;
            }

            // With XNA's row vectors, the spin is applied first and Orientation after it.
            Rotation = Matrix.Multiply(Matrix.CreateFromYawPitchRoll(CurrentRotation.Y, CurrentRotation.X, CurrentRotation.Z), Orientation); // CurrentAngularRotation
        }

        public override void DrawSpecialCase()
        {
            if (!_ShouldDraw || !UIManager.RenderWireframes)
            {
                return;
            }

            // Depth testing is off for the wireframe path; only the Solid path turns it back on.
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;

            DoRotationLogic();
            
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

            // Sine lies in [-1, 1], so the value swings between (k - 1) * r and (k + 1) * r, with
            // k the inverse-minus-one value and r the range; k = 1 and r = 0.5 give 0 to 1.
            EffectManager.UIWireframe.Parameters["AlphaMultiplier"].SetValue(((float)Math.Sin(UIManager.AlphaPulseSpeed * ClientManager.TotalGameTimeSeconds) + UIManager.AlphaPulseRangeInverseMinusOne) * UIManager.AlphaPulseRange);
            EffectManager.UIWireframe.Parameters["AlphaPulseRangeOffset"].SetValue(UIManager.AlphaPulseRange);

            EffectManager.UIWireframe.Parameters["NoiseAmount"].SetValue(UIManager.NoiseAmount);
            EffectManager.UIWireframe.Parameters["NoiseAlphaRange"].SetValue(UIManager.NoiseAlphaRange);
            EffectManager.UIWireframe.Parameters["NoiseAlphaRangeInverseMinusOne"].SetValue(UIManager.NoiseAlphaRangeInverseMinusOne);
            EffectManager.UIWireframe.Parameters["RandX"].SetValue(UIManager.RandX);
            EffectManager.UIWireframe.Parameters["RandY"].SetValue(UIManager.RandY);

            EffectManager.UIWireframe.Parameters["Transform"].SetValue(Transform);
            // Tint alpha is scaled by this control's own AlphaMultiplier, separate from the
            // pulsing shader value above.
            EffectManager.UIWireframe.Parameters["Tint"].SetValue(new Vector4(ActiveTint.X, ActiveTint.Y, ActiveTint.Z, ActiveTint.W * AlphaMultiplier));
            // The effect is shared and the triple draw leaves a negative offset in place, so it is
            // reset to zero before every draw.
            EffectManager.UIWireframe.Parameters["ScreenSpacePositionOffset"].SetValue(Vector2.Zero);
            if (Technique == "Solid")
            {
                ClientManager.Device.DepthStencilState = DepthStencilState.Default;
                ClientManager.Device.RasterizerState = CullMode;

                if (ScissorRect != null)
                {
                    ClientManager.Device.ScissorRectangle = ((Rectangle)ScissorRect);
                }

                EffectManager.UIWireframe.CurrentTechnique = EffectManager.UIWireframe.Techniques["Solid"];
                
                DrawModel();
            }
            else
            {
                // Draw our fresnel model first, if drawing
                if (DrawFresnel)
                {
                    // Culling is disabled so both faces of the fresnel shell show; the control's
                    // own CullMode is restored just after.
                    ClientManager.Device.RasterizerState = RasterizerState.CullNone;

                    EffectManager.UIWireframe.CurrentTechnique = EffectManager.UIWireframe.Techniques["Fresnel"];
                    DrawModel();
                }

                ClientManager.Device.RasterizerState = CullMode;
                if (ScissorRect != null)
                {
                    ClientManager.Device.ScissorRectangle = ((Rectangle)ScissorRect);
                }
                EffectManager.UIWireframe.CurrentTechnique = EffectManager.UIWireframe.Techniques[Technique];

                DrawModel();

                if (TripleDraw)
                {
                    // The two extra draws are shifted by one offset in each direction, thickening
                    // the lines on screen.
                    EffectManager.UIWireframe.Parameters["ScreenSpacePositionOffset"].SetValue(PostProcessManager.TrueFullResPixelOffset);

                    DrawModel();

                    EffectManager.UIWireframe.Parameters["ScreenSpacePositionOffset"].SetValue(-PostProcessManager.TrueFullResPixelOffset);
                
                    DrawModel();
                }
            }
        }
        
        /// <summary>
        /// Only the model, the clock and the bone transforms change; Orientation and velocities
        /// stay, and omitting originalTransforms clears any earlier ones.
        /// </summary>
        public override void SetModel(Model model, bool setCreationTime = true, Matrix[] originalTransforms = null)
        {
            Model = model; // Careful changing model on this!

            if (setCreationTime)
            {
                CreationTime = ClientManager.TotalGameTimeSeconds;
            }

            OriginalTransforms = originalTransforms;
        }

        private void DrawModel()
        {
            for (int i = 0; i < (Model.Meshes).Count; i++)
            {
                // Set per mesh because each mesh can have its own bone transform, so the pass is
                // re-applied after each change.
                EffectManager.UIWireframe.Parameters["Rotation"].SetValue(OriginalTransforms == null ? Rotation : Matrix.Multiply(OriginalTransforms[(Model.Meshes)[i].ParentBone.Index], Rotation));
                EffectManager.UIWireframe.CurrentTechnique.Passes[0].Apply();
                for (int j = 0; j < ((Model.Meshes)[i].MeshParts).Count; j++)
                {
                    ClientManager.Device.SetVertexBuffer(((Model.Meshes)[i].MeshParts)[j].VertexBuffer);
                    ClientManager.Device.Indices = ((Model.Meshes)[i].MeshParts)[j].IndexBuffer;
                    // VertexOffset serves as the base vertex, so the part's indices are relative
                    // to its own slice of the shared vertex buffer.
                    ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, ((Model.Meshes)[i].MeshParts)[j].VertexOffset, 0, ((Model.Meshes)[i].MeshParts)[j].NumVertices, ((Model.Meshes)[i].MeshParts)[j].StartIndex, ((Model.Meshes)[i].MeshParts)[j].PrimitiveCount);
                }
            }
        }
    }
}
