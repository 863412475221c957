/*
 * Builds a fixed set of named emitter presets and stores them in static fields, which stay unset
 * until Initialize runs. Each preset is either built from a long literal argument list or copied
 * from an earlier preset and then adjusted. Copies depend on their source already existing, so
 * Friction must come before Atmosphere, Overheat before Corrode, and SageSurge before
 * SageSurgeDoubleScale. Calling Initialize again replaces every field with newly built objects.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem
{
    public static class TempEmitterDataManager
    {
        public static TempEmitterData Identity;
        public static TempEmitterData ScaledStarShot;
        public static TempEmitterData StarShot;
        public static TempEmitterData StarShotShards;
        public static TempEmitterData Friction;
        public static TempEmitterData Atmosphere;
        public static TempEmitterData UnCloak;
        public static TempEmitterData SineShotTrail;
        public static TempEmitterData Overheat;
        public static TempEmitterData Corrode;
        public static TempEmitterData SageSurge;
        public static TempEmitterData SageSurgeDoubleScale;
        public static TempEmitterData CasterCharge;
        public static TempEmitterData DarkMatter;
        public static TempEmitterData GravityField;
        public static TempEmitterData RepulseField;
        public static TempEmitterData Comet;
        public static TempEmitterData PowerUp;
        public static TempEmitterData SpiralCharge;
        public static TempEmitterData AfterImage;

        public static void Initialize()
        {
            // The short form takes 21 arguments: fifteen numbers, four colors, then two numbers.
            Identity = new TempEmitterData(1f, 1f, 1f, 1f, 1f, 0f, 1f, 1f, 1f, 1f, 1.0f, 1f, 1f, 1f, 1f, Color.White, Color.White, Color.White, Color.White, 1000f, 1000f);

            // The long form takes 42 arguments, repeating the same fifteen-numbers, four-colors,
            // two-numbers layout a second time.
            ScaledStarShot = new TempEmitterData(12, 16, -30, 30, 0.25f, (float)Math.PI, 2, 3, 0f, 1, 1.3f, 12, 18, 18, 12, new Color(255, 255, 255, 120), new Color(255, 255, 255, 180),
                    new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 8f, 8f, 2, 6, -30, 30, 0.25f, (float)Math.PI, 2, 3, 0f, 1, 1.3f, 3, 9, 9, 3, new Color(255, 255, 255, 120), new Color(255, 255, 255, 180),
                    new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 8f, 8f);

            StarShot = new TempEmitterData(0.75f, 1f, -1f, 1f, 0.25f, (float)Math.PI, -3, 3, 0f, 1, 1.3f, 0.8f, 1, 1, 0.8f, new Color(255, 255, 255, 120), new Color(255, 255, 255, 180),
                  new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 8f, 8f, 0.1f, 0.25f, -1f, 1f, 0.25f, (float)Math.PI, 2, 3, 0f, 1, 1.3f, 0.16f, 0.5f, 0.5f, 0.16f, new Color(255, 255, 255, 120), new Color(255, 255, 255, 180),
                  new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 8f, 8f);

            StarShotShards = new TempEmitterData(0.75f, 1f, -1f, 0f, 1f, (float)Math.PI, -3, 3, 0f, 1, 1.3f, 0.8f, 1, 1, 0.8f, new Color(255, 255, 255, 120), new Color(255, 255, 255, 180),
                    new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 8f, 8f, 0.1f, 0.25f, -1f, 0f, 1f, (float)Math.PI, 2, 3, 0f, 1, 1.3f, 0.16f, 0.5f, 0.5f, 0.16f, new Color(255, 255, 255, 120), new Color(255, 255, 255, 180),
                    new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 8f, 8f);
            // Applied to the finished preset, so it changes the values passed just above rather
            // than replacing them.
            StarShotShards.Shards(255);

            Friction = new TempEmitterData(0.35f, 0.75f, -1f, 1f, 0.25f, (float)Math.PI, -3, 3, 0.25f, 1, 1.3f, 0.0825f, 0.105f, 0.125f, 0.155f, new Color(255, 255, 255, 30), new Color(255, 255, 255, 50),
                new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 12f, 18f, 0.35f, 0.75f, -1f, 1f, 0.25f, (float)Math.PI, -3, 3, 0f, 1, 1.3f, 0.0825f, 0.105f, 0.125f, 0.155f, new Color(255, 255, 255, 25), new Color(255, 255, 255, 40),
                new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 20f, 24f);

            // Starts empty and receives Friction's values through CopyTo; Scale and SetAlpha are
            // then called on Atmosphere, not on Friction.
            Atmosphere = new TempEmitterData();
            Friction.CopyTo(Atmosphere);
            Atmosphere.Scale(20);
            Atmosphere.SetAlpha(0);

            UnCloak = new TempEmitterData(0.35f, 0.75f, -1f, 1f, 0.25f, (float)Math.PI, -6, 6, 0.25f, 1, 1.3f, 0.0825f, 0.105f, 0.125f, 0.155f, new Color(255, 255, 255, 20), new Color(255, 255, 255, 30),
                new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 8f, 16f, 0.35f, 0.75f, -1f, 1f, 0.25f, (float)Math.PI, -6, 6, 0f, 1, 1.3f, 0.0825f, 0.105f, 0.125f, 0.155f, new Color(255, 255, 255, 0), new Color(255, 255, 255, 0),
                new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 24f, 42f);

            // Reads its four colors from DrawUtil at the moment Initialize runs instead of using
            // literal values.
            SineShotTrail = new TempEmitterData(0, 0, 0, 0, 0, (float)Math.PI, 0.02f, 0.04f, 0, 1f, 1.5f, 0.35f, 0.45f, 0.8f, 1f, DrawUtil.BrightStartMin, DrawUtil.BrightStartMax,
                DrawUtil.BrightEndMin, DrawUtil.BrightEndMax, 6f, 16f);

            Overheat = new TempEmitterData(0.5f, 1f, 2.25f, 2.75f, 0.45f, (float)Math.PI, -3, 3, 0.45f, 1.65f, 2f, 1.45f, 1.75f, 2.25f, 2.65f, new Color(200, 190, 180, 120), new Color(215, 210, 200, 175),
                new Color(150, 140, 130, 0), new Color(140, 130, 120, 0), 8f, 8f, 0.5f, 1f, 1.8f, 2.05f, 0.45f, (float)Math.PI, -3, 3, 0.45f, 1.65f, 2f, 0.85f, 1.05f, 1.35f, 1.65f, new Color(100, 110, 120, 50), new Color(90, 95, 100, 80),
                new Color(100, 110, 120, 0), new Color(90, 95, 100, 0), 14f, 14f);

            // Same pattern as Atmosphere: Overheat's values are copied in, then ScaleAll and
            // MultiplyEmissionTimes adjust Corrode.
            Corrode = new TempEmitterData();
            Overheat.CopyTo(Corrode);
            Corrode.ScaleAll(0.5f);
            Corrode.MultiplyEmissionTimes(2f);

            SageSurge = new TempEmitterData(0f, 1f, 1f, 2f, 0.5f, (float)Math.PI, 0f, 0f, 0.45f, 1f, 1.2f, 0.75f, 1.25f, 0f, 0f, new Color(225, 225, 225, 255), new Color(255, 255, 255, 255),
                new Color(225, 225, 225, 0), new Color(255, 255, 255, 0), 8f, 8f,
                0f, 1f, 1f, 2f, 0.5f, (float)Math.PI, 0f, 0f, 0.45f, 1f, 1.2f, 0.35f, 0.65f, 0f, 0f, new Color(225, 225, 225, 255), new Color(255, 255, 255, 255),
                new Color(225, 225, 225, 0), new Color(255, 255, 255, 0), 14f, 14f);

            // Copied from SageSurge and then scaled, so any edit to SageSurge's arguments carries
            // over here.
            SageSurgeDoubleScale = new TempEmitterData();
            SageSurge.CopyTo(SageSurgeDoubleScale);
            SageSurgeDoubleScale.Scale(2f);

            // Repeats SageSurge's numeric arguments exactly and differs only in its colors, so
            // numeric edits to one are not picked up by the other.
            CasterCharge = new TempEmitterData(0f, 1f, 1f, 2f, 0.5f, (float)Math.PI, 0f, 0f, 0.45f, 1f, 1.2f, 0.75f, 1.25f, 0f, 0f, new Color(255, 255, 255, 255), new Color(255, 255, 255, 255),
                new Color(255, 225, 255, 0), new Color(255, 255, 255, 0), 8f, 8f,
                0f, 1f, 1f, 2f, 0.5f, (float)Math.PI, 0f, 0f, 0.45f, 1f, 1.2f, 0.35f, 0.65f, 0f, 0f, new Color(255, 255, 255, 255), new Color(255, 255, 255, 255),
                new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 14f, 14f);

            // Short form with no second set of values, unlike the presets built above it.
            DarkMatter = new TempEmitterData(1f, 1f, -0.01f, -0.01f, 30f, 0f, 0f, 0f, 0f, 6f, 6f, 0.025f, 0.025f, 0f, 0f, new Color(255, 255, 255, 150), new Color(255, 255, 255, 175), new Color(255, 255, 255, 255), new Color(255, 255, 255, 255), 16f, 16f);

            GravityField = new TempEmitterData(1f, 1f, -0.08f, -0.08f, 10f, (float)Math.PI, -7f, 7f, 0.25f, 2f, 2f, 0.0225f, 0.025f, 0f, 0f, new Color(255, 255, 255, 225), new Color(255, 255, 255, 255), new Color(255, 255, 255, 255), new Color(255, 255, 255, 255), 16f, 16f);
            // Both adjustments run after construction, so they act on the literal values passed
            // just above.
            GravityField.Scale(4f);
            GravityField.MultiplyEmissionTimes(.4f);

            RepulseField = new TempEmitterData(0f, 0f, 0.08f, 0.08f, 10f, (float)Math.PI, -7f, 7f, 0.25f, 2f, 2f, 0.0075f, 0.01f, 0.0225f, 0.025f, new Color(255, 255, 255, 255), new Color(255, 255, 255, 255), new Color(255, 255, 255, 255), new Color(255, 255, 255, 255), 16f, 16f);
            RepulseField.Scale(12f);
            RepulseField.MultiplyEmissionTimes(.525f);
            // Runs last of the three adjustments on RepulseField, after Scale and
            // MultiplyEmissionTimes.
            RepulseField.ScaleFinal(0f);

            // Its two trailing values are integer literals, converted by the compiler to the float
            // parameters they fill.
            Comet = new TempEmitterData(0, 1, 0, -1, 0.35f, (float)Math.PI, -4, 4, 0.35f, 1.5f, 2.25f, 0.185f, 0.215f, 0f, 0f, new Color(255, 255, 255, 220), new Color(255, 255, 255, 255), new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 4, 6);

            // Unlike the star shot presets, its first two colors in each set have alpha 0 and the
            // last two are partly opaque.
            PowerUp = new TempEmitterData(0, 1, -1, 1, 0.25f, (float)Math.PI, -5, 5, 0.25f, 1f, 1.25f, 0.2f, 0.3f, 0f, 0f, new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), new Color(255, 255, 255, 190), new Color(255, 255, 255, 240), 8, 16,
                0, 1, -1, 1, 0.25f, (float)Math.PI, -5, 5, 0.25f, 1, 1.25f, 0.2f, 0.3f, 0, 0f, new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), new Color(255, 255, 255, 90), new Color(255, 255, 255, 125), 64, 128);

            SpiralCharge = new TempEmitterData(1, 1, 0, 0, 0, 0, -6, 6, 0.5f, 1f, 1f, 1f, 1f, 0, 0, Color.White, Color.White, Color.White, Color.White, 3, 3);
            // The two multiplications below run after SmartScaleEnd, so they scale whatever end
            // values it leaves rather than the values passed to the constructor.
            SpiralCharge.SmartScaleEnd(.1f);
            SpiralCharge.EndMsPerEmissionMin *= 4f;
            SpiralCharge.EndMsPerEmissionMax *= 4f;

            // Mostly zero arguments, with white colors for the first pair and transparent white
            // for the second.
            AfterImage = new TempEmitterData(0,0,0,0,0,0,0,0,0,1,1,1,1,0,0,Color.White, Color.White, new Color(255, 255, 255, 0), new Color(255, 255, 255, 0), 1000,1000);
        }
    }
}
