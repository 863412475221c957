/*
 * Runs a grid-based 2D fluid simulation on the GPU that moves a dye texture and a density texture
 * through an evolving velocity field. Initialize loads the effect and must run first.
 * GenerateGaseousPlanetTexture then draws random parameters, rebuilds the render targets, seeds
 * them from the input textures with zero velocity, and calls Draw for a random number of steps.
 * Each Draw chains shader passes through the shared static render targets: advection, diffusion,
 * vorticity, an external force, a pressure solve and a gradient subtract. The "Previous" targets
 * carry state from one step to the next, and several targets double as scratch space, so the order
 * of passes inside Draw matters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using System;

namespace CydeTia.Graphics.PostProcessing.Fluids
{
    public static class Fluid2DManager
    {
        // Fields
        private const float TimeStep = 0.05f;
        /// <summary>
        /// These values and ForceMultiplier are only defaults, because GenerateGaseousPlanetTexture
        /// overwrites all three with random draws before any step runs. TimeStep is fixed at 0.05,
        /// feeds every pass and also enters AlphaDiffuseVelocity.
        /// </summary>
        public static float Viscosity = 6.25f;
        public static float FlowSpeed = 0.011f;
        /// <summary>
        /// This is 2^-12, that is 1/4096 or about 0.000244, and it is passed to the vorticity-apply
        /// and force passes.
        /// </summary>
        private static readonly float Epsilon = (float)Math.Pow(2.0, -12.0);
        /// <summary>
        /// This count must stay even. Diffusion alternates between VelocityField and
        /// VelocityFieldPrevious, starting with a write to VelocityFieldPrevious, so only an even
        /// count leaves the result in VelocityField, which the vorticity pass reads next.
        /// </summary>
        public const int NumDiffusionIterations = 20;
        public const int NumPressureIterations = 40;
        public static float ForceMultiplier = 1f;
        private static GraphicsDevice Device;
        private static Effect FluidEffect;
        public static string ForceType;
        /// <summary>
        /// GenerateGaseousPlanetTexture keeps this in step with Viscosity. Assigning Viscosity
        /// directly leaves it and the diffusion coefficients unchanged.
        /// </summary>
        public static float ReciprocalViscosity;
        public static Vector2 VorticityScale;
        public static Vector2 ForceFocalPoint;
        public static Vector2 ForceDirection;
        public static float ForceFrequency;
        public static Vector2 Resolution;
        public static Vector2 HalfResolution;
        public static Vector2 ReciprocalResolution;
        public static Vector2 AspectRatio;
        /// <summary>
        /// These are per-axis Jacobi coefficients derived from resolution, viscosity and TimeStep
        /// in GenerateGaseousPlanetTexture, and they stay fixed for every step of that call.
        /// </summary>
        private static Vector2 AlphaDiffuseVelocity;
        private static Vector2 BetaDiffuseVelocity;
        private static Vector2 AlphaPressure;
        /// <summary>
        /// The velocity targets ping-pong: within a Draw each pass reads one and writes the other.
        /// At the end of Draw, VelocityFieldPrevious holds the finished velocity that the next step
        /// advects.
        /// </summary>
        public static RenderTarget2D VelocityField;
        public static RenderTarget2D VelocityFieldPrevious;
        public static RenderTarget2D PressureField;
        public static RenderTarget2D DivergenceField;
        /// <summary>
        /// DyeField holds the latest advected dye and is the texture returned to callers.
        /// DyeFieldPrevious is the copy the next step advects from.
        /// </summary>
        public static RenderTarget2D DyeField;
        public static RenderTarget2D DyeFieldPrevious;
        /// <summary>
        /// DensityField holds valid density only from advection until the external force pass,
        /// because the pressure solve then uses it as scratch. The density that persists between
        /// steps lives in DensityFieldPrevious.
        /// </summary>
        public static RenderTarget2D DensityField;
        public static RenderTarget2D DensityFieldPrevious;

        // Methods
        public static void Initialize(Game game)
        {
            // GenerateGaseousPlanetTexture and Draw use both fields without checks, so this must
            // run before either of them.
            Device = game.GraphicsDevice;
            FluidEffect = game.Content.Load<Effect>(@"Shaders\ProceduralTextures\Fluid2D");
        }

        /// <summary>
        /// Each call creates eight new render targets and disposes the previous set except DyeField,
        /// and the returned texture is the live DyeField target, which the next call replaces.
        /// </summary>
        public static Texture2D GenerateGaseousPlanetTexture(
            string forceTechnique,
            int xRes, int yRes, int numStepsMin, int numStepsMax, 
            float viscosityMin, float viscosityMax, 
            float vorticityScaleMin, float vorticityScaleMax, 
            float flowSpeedMin, float flowSpeedMax, 
            float forceMultiplierMin, float forceMultiplierMax, 
            Vector2 forceFocalPoint, Vector2 forceDirection, float forceFrequency, 
            Texture2D dyeTexture, Texture2D densityTexture
        )
        {
            // Clamping keeps a zero or negative size away from RenderTarget2D and keeps the
            // reciprocals finite. For example, an xRes of 0 becomes 1, giving a
            // ReciprocalResolution.X of 1.
            xRes = Math.Max(xRes, 1);
            yRes = Math.Max(yRes, 1);

            ForceType = forceTechnique;
            ForceFocalPoint = forceFocalPoint;
            ForceDirection = forceDirection;
            ForceFrequency = forceFrequency;

            // Each parameter is an independent draw between its min and max. For example,
            // viscosity 4..8 with a draw of 0.25 gives Lerp(4, 8, 0.25) = 5, and swapped bounds
            // simply interpolate from min toward max.
            float tempViscosity = MathHelper.Lerp(viscosityMin, viscosityMax, (float)SatelliteManager.Rand.NextDouble());
            float tempFlowSpeed = MathHelper.Lerp(flowSpeedMin, flowSpeedMax, (float)SatelliteManager.Rand.NextDouble());
            float tempForceMultiplier = MathHelper.Lerp(forceMultiplierMin, forceMultiplierMax, (float)SatelliteManager.Rand.NextDouble());
            float tempVorticityScale = MathHelper.Lerp(vorticityScaleMin, vorticityScaleMax, (float)SatelliteManager.Rand.NextDouble());
            int numSteps = SatelliteManager.Rand.Next(numStepsMin, numStepsMax);

            // DyeField is skipped because the previous call returned it, and disposing it would
            // destroy a texture the caller may still be holding.
            DisposeTarget(VelocityField);
            DisposeTarget(VelocityFieldPrevious);
            DisposeTarget(PressureField);
            DisposeTarget(DivergenceField);
            DisposeTarget(DyeFieldPrevious);
            DisposeTarget(DensityField);
            DisposeTarget(DensityFieldPrevious);

            // Velocity needs two channels and pressure, divergence and density need one, hence
            // HalfVector2 and Single. The dye targets take dyeTexture's format so that the seeding
            // copy and the returned texture match the input.
            VelocityField = new RenderTarget2D(Device, xRes, yRes, false, SurfaceFormat.HalfVector2, DepthFormat.None);
            VelocityFieldPrevious = new RenderTarget2D(Device, xRes, yRes, false, SurfaceFormat.HalfVector2, DepthFormat.None);
            PressureField = new RenderTarget2D(Device, xRes, yRes, false, SurfaceFormat.Single, DepthFormat.None);
            DivergenceField = new RenderTarget2D(Device, xRes, yRes, false, SurfaceFormat.Single, DepthFormat.None);
            DyeField = new RenderTarget2D(Device, xRes, yRes, false, dyeTexture.Format, DepthFormat.None);
            DyeFieldPrevious = new RenderTarget2D(Device, xRes, yRes, false, dyeTexture.Format, DepthFormat.None);
            DensityField = new RenderTarget2D(Device, xRes, yRes, false, SurfaceFormat.Single, DepthFormat.None);
            DensityFieldPrevious = new RenderTarget2D(Device, xRes, yRes, false, SurfaceFormat.Single, DepthFormat.None);

            Resolution = new Vector2(xRes, yRes);
            HalfResolution = new Vector2(xRes * 0.5f, yRes * 0.5f);
            ReciprocalResolution = new Vector2(1f / xRes, 1f / yRes);
            Viscosity = tempViscosity;
            ReciprocalViscosity = 1f / Viscosity;
            VorticityScale = new Vector2(tempVorticityScale, tempVorticityScale);
            // AspectRatio is reset to (1,1) on every call, whatever xRes and yRes are.
            AspectRatio = new Vector2(1, 1);
            FlowSpeed = tempFlowSpeed;
            ForceMultiplier = tempForceMultiplier;

            // Worked example for a width of 512 with Viscosity 6.25: (1/512)^2 is about 3.81e-6
            // and Viscosity*TimeStep is 0.3125, so Alpha.X is about 1.22e-5. A Viscosity of zero
            // makes both this value and ReciprocalViscosity infinite.
            AlphaDiffuseVelocity = new Vector2(
                (ReciprocalResolution.X * ReciprocalResolution.X) / (Viscosity * Fluid2DManager.TimeStep),
                (ReciprocalResolution.Y * ReciprocalResolution.Y) / (Viscosity * Fluid2DManager.TimeStep)
            );
            // This is stored already inverted because it is passed to the shader as
            // ReciprocalBeta. With Alpha.X about 1.22e-5 it is 1/(4 + 1.22e-5), just under 0.25,
            // and an infinite Alpha gives 0.
            BetaDiffuseVelocity = new Vector2(
                1.0f / (4f + (AlphaDiffuseVelocity.X)),
                1.0f / (4f + (AlphaDiffuseVelocity.Y))
            );
            // This is the negated squared cell size that the pressure solve pairs with a fixed
            // reciprocal beta of 0.25. For a width of 512 it is about -3.81e-6.
            AlphaPressure = new Vector2(
                -(ReciprocalResolution.X * ReciprocalResolution.X),
                -(ReciprocalResolution.Y * ReciprocalResolution.Y)
            );
            
            // Clearing to black zeroes both velocity components, so the first Draw starts from
            // fluid at rest.
            Device.SetRenderTarget(VelocityFieldPrevious);
            Device.Clear(Color.Black);

            // Draw reads from the Previous targets, so the inputs are seeded there. DyeField and
            // DensityField are written before they are read.
            PostProcessManager.DrawTextureIntoRenderTarget(dyeTexture, DyeFieldPrevious, ReciprocalResolution);
            PostProcessManager.DrawTextureIntoRenderTarget(densityTexture, DensityFieldPrevious, ReciprocalResolution);

            // Each Draw leaves its output in the Previous targets for the next one. If numSteps is
            // zero or less, no step runs and the returned DyeField is a new target that nothing
            // here has drawn into.
            for (int i = 0; i < numSteps; i++)
            {
                NetManager.PingUpdate();
                Draw();
            }

            return DyeField;
        }

        /// <summary>
        /// One simulation step. On entry the Previous targets hold the last step's velocity, dye
        /// and density. On exit they hold this step's results and DyeField holds the newest dye.
        /// The targets must already exist, so GenerateGaseousPlanetTexture has to have run.
        /// </summary>
        public static void Draw()
        {
            //Step 0: Advect
            Device.SetRenderTarget(Fluid2DManager.VelocityField);

            FluidEffect.Parameters["ReciprocalResolution"].SetValue(Fluid2DManager.ReciprocalResolution);
            FluidEffect.Parameters["TimeStep"].SetValue(Fluid2DManager.TimeStep);
            FluidEffect.Parameters["Resolution"].SetValue(Fluid2DManager.Resolution);
            // Velocity advects itself: the same previous field is both the flow and the carried
            // quantity.
            FluidEffect.Parameters["PrimaryMap"].SetValue(Fluid2DManager.VelocityFieldPrevious);
            FluidEffect.Parameters["SecondaryMap"].SetValue(Fluid2DManager.VelocityFieldPrevious);
            FluidEffect.Parameters["AspectRatio"].SetValue(Fluid2DManager.AspectRatio);
            FluidEffect.CurrentTechnique = FluidEffect.Techniques["Advection"];
            DrawQuad();

            Device.SetRenderTarget(Fluid2DManager.DyeField);
            FluidEffect.Parameters["ReciprocalResolution"].SetValue(Fluid2DManager.ReciprocalResolution);
            FluidEffect.Parameters["TimeStep"].SetValue(Fluid2DManager.TimeStep);
            FluidEffect.Parameters["Resolution"].SetValue(Fluid2DManager.Resolution);
            // Dye and density are moved by the previous velocity rather than the one just advected
            // into VelocityField, so all three advections see the same flow.
            FluidEffect.Parameters["PrimaryMap"].SetValue(Fluid2DManager.VelocityFieldPrevious);
            FluidEffect.Parameters["SecondaryMap"].SetValue(Fluid2DManager.DyeFieldPrevious);
            FluidEffect.Parameters["AspectRatio"].SetValue(Fluid2DManager.AspectRatio);
            FluidEffect.CurrentTechnique = FluidEffect.Techniques["Advection"];
            DrawQuad();

            Device.SetRenderTarget(Fluid2DManager.DensityField);
            FluidEffect.Parameters["ReciprocalResolution"].SetValue(Fluid2DManager.ReciprocalResolution);
            FluidEffect.Parameters["TimeStep"].SetValue(Fluid2DManager.TimeStep);
            FluidEffect.Parameters["Resolution"].SetValue(Fluid2DManager.Resolution);
            FluidEffect.Parameters["PrimaryMap"].SetValue(Fluid2DManager.VelocityFieldPrevious);
            FluidEffect.Parameters["SecondaryMap"].SetValue(Fluid2DManager.DensityFieldPrevious);
            FluidEffect.Parameters["AspectRatio"].SetValue(Fluid2DManager.AspectRatio);
            FluidEffect.CurrentTechnique = FluidEffect.Techniques["Advection"];
            DrawQuad();

            //Step 0.5: Update secondary maps with velocity info
            PostProcessManager.DrawTextureIntoRenderTarget(Fluid2DManager.DyeField, Fluid2DManager.DyeFieldPrevious, Fluid2DManager.ReciprocalResolution);
            // Density must be saved here because the pressure solve later in this step overwrites
            // DensityField as scratch. The dye copy likewise becomes the next step's source, while
            // DyeField keeps the result that is returned.
            PostProcessManager.DrawTextureIntoRenderTarget(Fluid2DManager.DensityField, Fluid2DManager.DensityFieldPrevious, Fluid2DManager.ReciprocalResolution);

            //Step 1: Viscous Diffusion
            FluidEffect.Parameters["ReciprocalResolution"].SetValue(Fluid2DManager.ReciprocalResolution);
            // AlphaDiffuseVelocity and its stored reciprocal beta come from
            // GenerateGaseousPlanetTexture and do not change between steps.
            FluidEffect.Parameters["Alpha"].SetValue(Fluid2DManager.AlphaDiffuseVelocity);
            FluidEffect.Parameters["ReciprocalBeta"].SetValue(Fluid2DManager.BetaDiffuseVelocity);
            FluidEffect.CurrentTechnique = FluidEffect.Techniques["Jacobi"];
            for (int iteration = 1; iteration <= Fluid2DManager.NumDiffusionIterations; iteration++)
            {
                // Odd passes read VelocityField and write VelocityFieldPrevious, and even passes
                // do the reverse. Both maps get the same texture, so each pass has a single input
                // and never reads its own target.
                if (iteration % 2 == 1)
                {
                    Device.SetRenderTarget(Fluid2DManager.VelocityFieldPrevious);
                    FluidEffect.Parameters["PrimaryMap"].SetValue(Fluid2DManager.VelocityField);
                    FluidEffect.Parameters["SecondaryMap"].SetValue(Fluid2DManager.VelocityField);
                }
                else
                {
                    Device.SetRenderTarget(Fluid2DManager.VelocityField);
                    FluidEffect.Parameters["PrimaryMap"].SetValue((Texture)Fluid2DManager.VelocityFieldPrevious);
                    FluidEffect.Parameters["SecondaryMap"].SetValue((Texture)Fluid2DManager.VelocityFieldPrevious);
                }
                DrawQuad();
            }

            //Step 2: Pressure Field & Vorticity
            Device.SetRenderTarget(Fluid2DManager.PressureField);
            // PressureField is unused until the pressure solve, so it first holds the Vorticity
            // pass output computed from the diffused velocity.
            FluidEffect.Parameters["ReciprocalResolution"].SetValue(Fluid2DManager.ReciprocalResolution);
            FluidEffect.Parameters["ReciprocalViscosity"].SetValue(Fluid2DManager.ReciprocalViscosity);
            FluidEffect.Parameters["PrimaryMap"].SetValue((Texture)Fluid2DManager.VelocityField);
            FluidEffect.CurrentTechnique = FluidEffect.Techniques["Vorticity"];
            DrawQuad();
            // VorticityApply combines that result with the diffused velocity and writes the new
            // velocity to VelocityFieldPrevious, which the force pass reads.
            Device.SetRenderTarget(Fluid2DManager.VelocityFieldPrevious);
            FluidEffect.Parameters["ReciprocalResolution"].SetValue(Fluid2DManager.ReciprocalResolution);
            FluidEffect.Parameters["TimeStep"].SetValue(Fluid2DManager.TimeStep);
            FluidEffect.Parameters["HalfResolution"].SetValue(Fluid2DManager.HalfResolution);
            FluidEffect.Parameters["Epsilon"].SetValue(Epsilon);
            FluidEffect.Parameters["DxScale"].SetValue(Fluid2DManager.VorticityScale);
            FluidEffect.Parameters["PrimaryMap"].SetValue((Texture)Fluid2DManager.PressureField);
            FluidEffect.Parameters["SecondaryMap"].SetValue((Texture)Fluid2DManager.VelocityField);
            FluidEffect.CurrentTechnique = FluidEffect.Techniques["VorticityApply"];
            DrawQuad();

            //External force
            Device.SetRenderTarget(Fluid2DManager.VelocityField);
            FluidEffect.Parameters["PrimaryMap"].SetValue((Texture)VelocityFieldPrevious);
            // DensityField still holds this step's advected density at this point. The pressure
            // solve below overwrites it, so this pass has to stay before that solve.
            FluidEffect.Parameters["SecondaryMap"].SetValue((Texture)DensityField);
            FluidEffect.Parameters["TimeStep"].SetValue(TimeStep);
            FluidEffect.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds);
            FluidEffect.Parameters["ReciprocalViscosity"].SetValue(ReciprocalViscosity);
            FluidEffect.Parameters["ReciprocalResolution"].SetValue(ReciprocalResolution);
            FluidEffect.Parameters["Resolution"].SetValue(Resolution);
            FluidEffect.Parameters["FlowSpeed"].SetValue(FlowSpeed);
            FluidEffect.Parameters["ForceMultiplier"].SetValue(ForceMultiplier);
            FluidEffect.Parameters["ForceFocalPoint"].SetValue(ForceFocalPoint);
            FluidEffect.Parameters["ForceDirection"].SetValue(ForceDirection);
            FluidEffect.Parameters["ForceFrequency"].SetValue(ForceFrequency);
            FluidEffect.Parameters["Epsilon"].SetValue(Epsilon);

            // ForceType selects the technique by name, so the forceTechnique string passed to
            // GenerateGaseousPlanetTexture has to match a technique in the Fluid2D effect.
            FluidEffect.CurrentTechnique = FluidEffect.Techniques[ForceType];
            DrawQuad();

            //Step 3: Compute Pressure Field
            // The divergence of this step's velocity is the right-hand side of the solve.
            Device.SetRenderTarget(Fluid2DManager.DivergenceField);
            FluidEffect.Parameters["ReciprocalResolution"].SetValue(Fluid2DManager.ReciprocalResolution);
            FluidEffect.Parameters["HalfResolution"].SetValue(Fluid2DManager.HalfResolution);
            FluidEffect.Parameters["PrimaryMap"].SetValue((Texture)Fluid2DManager.VelocityField);
            FluidEffect.CurrentTechnique = FluidEffect.Techniques["Divergence"];
            DrawQuad();
            // This reuses the Jacobi technique from diffusion, with AlphaPressure and a fixed
            // reciprocal beta of 0.25 in place of the diffusion values.
            FluidEffect.Parameters["ReciprocalResolution"].SetValue(ReciprocalResolution);
            FluidEffect.Parameters["Alpha"].SetValue(AlphaPressure);
            FluidEffect.Parameters["ReciprocalBeta"].SetValue(new Vector2(0.25f, 0.25f));
            FluidEffect.CurrentTechnique = FluidEffect.Techniques["Jacobi"];
            Device.SetRenderTarget(PressureField);
            // Clearing gives the solve a zero starting guess and discards the vorticity result
            // that PressureField held from Step 2.
            Device.Clear(Color.Black);
            // DensityField, free until the next step's advection, is borrowed as the ping-pong
            // partner, and with 40 iterations, an even number, the result ends up back in
            // PressureField.
            for (int iteration = 1; iteration <= Fluid2DManager.NumPressureIterations; iteration++)
            {
                if (iteration % 2 == 1)
                {
                    Device.SetRenderTarget(Fluid2DManager.DensityField);
                    FluidEffect.Parameters["PrimaryMap"].SetValue((Texture)Fluid2DManager.PressureField);
                    // DivergenceField is the fixed right-hand side in every pass, and only the
                    // pressure guess alternates.
                    FluidEffect.Parameters["SecondaryMap"].SetValue((Texture)Fluid2DManager.DivergenceField);
                }
                else
                {
                    Device.SetRenderTarget(Fluid2DManager.PressureField);

                    FluidEffect.Parameters["PrimaryMap"].SetValue((Texture)Fluid2DManager.DensityField);
                    FluidEffect.Parameters["SecondaryMap"].SetValue((Texture)Fluid2DManager.DivergenceField);
                }
                DrawQuad();
            }

            //Step 4: Gradient Subtract
            Device.SetRenderTarget(Fluid2DManager.VelocityFieldPrevious);
            // The final velocity goes to VelocityFieldPrevious, the advection source of the next
            // Draw. VelocityField is left holding the velocity from before this subtraction.
            FluidEffect.Parameters["ReciprocalResolution"].SetValue(Fluid2DManager.ReciprocalResolution);
            FluidEffect.Parameters["HalfResolution"].SetValue(Fluid2DManager.HalfResolution);
            FluidEffect.Parameters["PrimaryMap"].SetValue((Texture)Fluid2DManager.PressureField);
            FluidEffect.Parameters["SecondaryMap"].SetValue((Texture)Fluid2DManager.VelocityField);
            FluidEffect.CurrentTechnique = FluidEffect.Techniques["GradientSubtract"];
            DrawQuad();
        }

        private static void DisposeTarget(RenderTarget2D target)
        {
            // target is null on the first call, when no targets exist yet.
            if (target != null)
                target.Dispose();
        }

        private static void DrawQuad()
        {
            // Only the first pass of the current technique is applied. The draw uses whatever
            // vertex and index buffers are bound on the device, since this class binds none, and
            // it takes four vertices as two triangles starting at index 0.
            FluidEffect.CurrentTechnique.Passes[0].Apply();
            Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
        }
    }
}
