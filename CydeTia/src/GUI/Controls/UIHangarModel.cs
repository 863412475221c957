/*
 * Draws a ship hull as a slowly spinning 3D model inside a hangar UI control, using the shared
 * EnvModel effect. The constructor takes the hull's colour and emissive maps for the given
 * faction, its specular settings and a hangar-adjusted scale. DrawSpecialCase and DrawGodRayDepth
 * each rebuild the same world matrix from the game clock and HangarMainScreen's position and roll.
 * So both passes place the model identically as long as the clock has not moved between them. The
 * depth pass switches the effect to its Depth technique and sets it back to Main afterwards.
 */
namespace CydeTia.GUI.Controls
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using CydeTia.Gameplay;
    using CydeTia.Gameplay.Factions;
    using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
    using CydeTia.Graphics;
    using CydeTia.Graphics.ThreeDimensional.Models;

    public class UIHangarModel : UIControl
    {
        public Hull Hull;
        public Texture ColorMap;
        public Texture EmissiveMap;
        public TextureCube EnvMap;
        public TextureCube LumMap;
        public float ModelScale;
        public Vector3 SpecularColor;
        public float SpecularPower;

        public UIHangarModel(Hull hull, FactionType faction, TextureCube envMap, TextureCube lumMap)
        {
            this.Hull = hull;
            // Maps are looked up by faction once, here; showing another faction needs a new
            // control or reassigned fields.
            this.ColorMap = hull.Model.ColorMaps[faction];
            this.EmissiveMap = hull.Model.EmissiveMaps[faction];
            this.EnvMap = envMap;
            this.LumMap = lumMap;
            // ModelScale feeds the shader's Scale parameter and also scales the Duo bone offset in
            // both draw methods.
            this.ModelScale = HangarMainScreen.GetModifiedScale(hull.DefaultScale);
            this.SpecularColor = hull.Model.SpecularColor;
            this.SpecularPower = hull.Model.SpecularPower;
            // An empty, non-null rect array, so this control supplies no 2D quad vertices of its
            // own.
            UIRectData = new Graphics.TwoDimensional.GUI.Vertices.VertexUIRect[0];
        }

        public override void DrawSpecialCase()
        {
            // Only the depth buffer is reset, to the far value 1, so earlier UI colour stays on
            // screen while nothing drawn before can hide the model; the colour argument is ignored
            // for a depth-only clear.
            ClientManager.Device.Clear(ClearOptions.DepthBuffer, Color.White, 1, 1);

            // Yaw grows linearly with total game time; for example YRotationSpeed 0.01 at 2
            // seconds gives 0.01*2*90 = 1.8 radians, plus π, which turns the starting pose half a
            // turn.
            float yRot = HangarMainScreen.YRotationSpeed * ClientManager.TotalGameTimeSeconds * 90f + MathHelper.Pi;
            Hull.Model.World = Matrix.CreateFromYawPitchRoll(yRot, 0, HangarMainScreen.ModelZRotation);
            // Writing the fourth row sets the matrix translation directly to ModelPosition,
            // keeping the rotation part.
            Hull.Model.World.M41 = HangarMainScreen.ModelPosition.X;
            Hull.Model.World.M42 = HangarMainScreen.ModelPosition.Y;
            Hull.Model.World.M43 = HangarMainScreen.ModelPosition.Z;

            // Set the bone transforms for things like the BoltWing
            if (Hull.Archetype == Archetype.Duo)
            {                
                // Rebuilt from OriginalTransforms on every draw, so the scaling never accumulates;
                // only bone 1's translation is kept, multiplied by ModelScale, and any rotation in
                // the original transform is dropped.
                Hull.Model.BoneTransforms[1] = Matrix.CreateTranslation(Hull.Model.OriginalTransforms[1].Translation * ModelScale);
            }

            SmartEffect effect = EffectManager.EnvModel;

            // EnvModel is shared, so every parameter below is set again on each draw; these device
            // states stay set for whatever draws next.
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.DepthStencilState = DepthStencilState.Default;

            effect.Parameters["Scale"].SetValue(ModelScale);
            effect.Parameters["MaxScaleReciprocal"].SetValue(HangarMainScreen.GetMaxScaleReciprocal());
            effect.Parameters["XAspectRatioCorrection"].SetValue(UIManager.HangarXAspect);
            effect.Parameters["YAspectRatioCorrection"].SetValue(UIManager.HangarYAspect);
            effect.Parameters["Alpha"].SetValue(AlphaMultiplier);
            effect.Parameters["ColorMap"].SetValue(ColorMap);
            effect.Parameters["EmissiveMap"].SetValue(EmissiveMap);
            effect.Parameters["EnvMap"].SetValue(EnvMap);
            effect.Parameters["LumMap"].SetValue(LumMap);
            effect.Parameters["SpecularColor"].SetValue(SpecularColor);
            effect.Parameters["SpecularPower"].SetValue(SpecularPower);
            effect.Parameters["CameraPosition"].SetValue(HangarMainScreen.Camera.Position);
            effect.Parameters["Translation"].SetValue(HangarMainScreen.ModelPosition);
            effect.Parameters["ViewProjection"].SetValue(HangarMainScreen.Camera.ViewProjection);
            effect.Parameters["PermutationMap"].SetValue(TextureManager.SimplexPermutationMap);
            effect.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
            effect.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);

            // Draws with the technique currently on EnvModel, which DrawGodRayDepth leaves at
            // Main.
            Hull.Model.DrawWithPreviouslySetEffect(effect);
        }

        public override void DrawGodRayDepth()
        {
            float YRot = HangarMainScreen.YRotationSpeed * ClientManager.TotalGameTimeSeconds * 90f + MathHelper.Pi;
            Hull.Model.World = Matrix.CreateFromYawPitchRoll(YRot, 0, HangarMainScreen.ModelZRotation);
            Hull.Model.World.M41 = HangarMainScreen.ModelPosition.X;
            Hull.Model.World.M42 = HangarMainScreen.ModelPosition.Y;
            Hull.Model.World.M43 = HangarMainScreen.ModelPosition.Z;

            // Set the bone transforms for things like the BoltWing
            if (Hull.Archetype == Archetype.Duo)
            {
                Hull.Model.BoneTransforms[1] = Matrix.CreateTranslation(Hull.Model.OriginalTransforms[1].Translation * ModelScale);
            }

            SmartEffect effect = EffectManager.EnvModel;

            // The depth pass sets fewer parameters than the main pass and no device states, so it
            // draws with those already on the device.
            effect.CurrentTechnique = effect.Techniques["Depth"];

            effect.Parameters["Scale"].SetValue(ModelScale);
            effect.Parameters["XAspectRatioCorrection"].SetValue(UIManager.HangarXAspect);
            effect.Parameters["YAspectRatioCorrection"].SetValue(UIManager.HangarYAspect);
            effect.Parameters["Alpha"].SetValue(AlphaMultiplier);
            effect.Parameters["CameraPosition"].SetValue(HangarMainScreen.Camera.Position);
            effect.Parameters["Translation"].SetValue(HangarMainScreen.ModelPosition);
            effect.Parameters["ViewProjection"].SetValue(HangarMainScreen.Camera.ViewProjection);

            Hull.Model.DrawWithPreviouslySetEffect(effect);

            // Restores Main so the next DrawSpecialCase, which never sets a technique, draws in
            // colour.
            effect.CurrentTechnique = effect.Techniques["Main"];
        }
    }
}
