/*
 * A HUD control that stacks four notch graphics above a circle and fades each one in or out
 * according to how many entries the local ship's BeaconOwnerUIDs holds. The grid owns the layout
 * and the drawing of the five markers. Each lifecycle override forwards the call to the grid first
 * and then to the base class. Update moves each marker's tint alpha a fixed fraction of the way
 * toward its target on every call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    public class UIGeminiIndicator : UIControl
    {
        private const byte MaxAlpha = 255;
        private const float EaseSpeed = 0.15f;

        public UIControl[] Indicators;
        public byte[] DesiredAlphas;
        public UIGrid Grid;

        public UIGeminiIndicator()
        {
            // Holds no rectangle of its own, so all visible output comes from the grid's children.
            UIRectData = new Graphics.TwoDimensional.GUI.Vertices.VertexUIRect[0];

            Grid = new UIGrid(BlendType.Alpha, UIThemes.HUDGemini, null, new GridDefinition[]
            {
                new GridDefinition(PartitionType.Row, 0.2f),
                new GridDefinition(PartitionType.Row, 0.2f),
                new GridDefinition(PartitionType.Row, 0.2f),
                new GridDefinition(PartitionType.Row, 0.2f),
                new GridDefinition(PartitionType.Row, 0.4f),
                new GridDefinition(PartitionType.Column, 1.0f)
            }); // 5 row, 1 column grid definition, so all UIControls stack vertical and fill the display rect proportionally.

            // The index order matters: marker i lights when the beacon count exceeds i, so the
            // four notches light first and the circle only lights at the fifth beacon.
            Indicators = new UIControl[5];
            DesiredAlphas = new byte[5];

            for (int i = 0; i < 4; i++)
            {
                Indicators[i] = new UIGraphic(
                    Alignment.Stretch,
                    BlendType.Alpha,
                    "hudGeminiKnotch",
                    DrawUtil.TargetReticleGreen,
                    DrawUtil.TargetReticleGreen);
            }

            Indicators[4] = new UIGraphic(
                Alignment.Center,
                BlendType.Alpha,
                "circle",
                DrawUtil.TargetReticleGreen,
                DrawUtil.TargetReticleGreen);

            Grid.SetUIControls(Indicators);
        }

        public override void Update()
        {
            // With no local ship, alphas are left where they are rather than faded out.
            if (ClientManager.LocalShip != null)
            {
                for (int i = 0; i < Indicators.Length; i++)
                {
                    // For example, two beacons give Count 2, so markers 0 and 1 target 255 and
                    // markers 2 to 4 target 0.
                    if (ClientManager.LocalShip.BeaconOwnerUIDs.Count > i)
                    {
                        // On
                        DesiredAlphas[i] = MaxAlpha;
                    }
                    else
                    {
                        // Off
                        DesiredAlphas[i] = 0;
                    }

                    // Only the first rect of each graphic is tinted. The cast truncates the
                    // result: fading in from 0 gives 0 + 255 * 0.15 = 38.25, stored as 38, then 38
                    // + 217 * 0.15 = 70.55, stored as 70.
                    Indicators[i].UIRectData[0].Tint.A = (byte)(Indicators[i].UIRectData[0].Tint.A +
                            (DesiredAlphas[i] - Indicators[i].UIRectData[0].Tint.A) * EaseSpeed);
                }
            }
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            Grid.UpdateDisplayRect(rect);

            base.UpdateDisplayRect(rect);
        }

        public override void AddControlToManager()
        {
            Grid.AddControlToManager();

            base.AddControlToManager();
        }

        public override void RemoveControlFromManager()
        {
            Grid.RemoveControlFromManager();

            base.RemoveControlFromManager();
        }

        public override void Hide()
        {
            Grid.Hide();

            base.Hide();
        }

        public override void SetAlphaMultiplier(float multiplier)
        {
            Grid.SetAlphaMultiplier(multiplier);

            base.SetAlphaMultiplier(multiplier);
        }
    }
}
