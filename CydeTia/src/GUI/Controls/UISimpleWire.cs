/*
 * Draws a wireframe of line segments as a UI control that goes through the special-draw path
 * instead of the normal one. The control holds a vertex array, a count of lines and a
 * view-projection matrix. DrawSpecialCase sets the device states, passes the matrix and
 * AlphaMultiplier to the SimpleWireframe effect, and draws. AddControlToManager adds the control
 * to UIManager.SpecialDrawControls at the active layer, and RemoveControlFromManager and Hide take
 * it out of the same layer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.GUI.Controls
{
    public class UISimpleWire : UIControl
    {
        public VertexPositionColor[] VertexData;
        /// <summary>
        /// Counts lines, not vertices, and each line uses two vertices, so a value of 3 reads
        /// vertices 0 to 5.
        /// </summary>
        public int NumPrimitivesToDraw;
        public Matrix Transform;

        public UISimpleWire(VertexPositionColor[] vertexData, int numPrimitivesToDraw, Matrix transform)  :base()
        {
            VertexData = vertexData;
            NumPrimitivesToDraw = numPrimitivesToDraw;
            Transform = transform;
        }

        public override void DrawSpecialCase()
        {
            // A count of zero or less skips both the state changes and the draw.
            if (NumPrimitivesToDraw > 0)
            {
                // Only BlendType.Alpha uses non-premultiplied blending, and every other Blend
                // value draws additively.
                ClientManager.Device.BlendState = Blend == BlendType.Alpha ? BlendState.NonPremultiplied : BlendState.Additive;
                // With depth testing and writing off, the wire draws over anything already on
                // screen.
                ClientManager.Device.DepthStencilState = DepthStencilState.None;
                ClientManager.Device.RasterizerState = RasterizerState.CullNone;

                Graphics.EffectManager.SimpleWireframe.Parameters["ViewProjection"].SetValue(Transform);
                Graphics.EffectManager.SimpleWireframe.Parameters["Alpha"].SetValue(AlphaMultiplier);

                // The pass is applied after the parameters are set, so the draw uses the new
                // matrix and alpha.
                Graphics.EffectManager.SimpleWireframe.CurrentTechnique.Passes[0].Apply();

                ClientManager.Device.DrawUserPrimitives(PrimitiveType.LineList, VertexData, 0, NumPrimitivesToDraw);
            }
        }


        public override void AddControlToManager()
        {
            if (!IsActive)
            {
                // LayerIndex is saved so that removal later uses this same layer list, even if the
                // active layer has changed by then.
                LayerIndex = UIManager.ActiveLayerIndex;
                UIManager.SpecialDrawControls[LayerIndex].Add(this);
            }
            // IsActive is tested before the base call, so the test sees the state from before this
            // call.
            base.AddControlToManager();
        }
        public override void RemoveControlFromManager()
        {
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

    }
}
