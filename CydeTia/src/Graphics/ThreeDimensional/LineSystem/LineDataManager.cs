/*
 * Holds named line presets as static fields and fills them all in Initialize. Some presets are
 * grouped into arrays for lines drawn with several layers. Every field is unset until Initialize
 * runs, and each call rebuilds all of them from the literal values below. Coffin and Web create
 * their own entries inline, and Coffin's widths are scaled after it is built.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Graphics.ThreeDimensional.LineSystem
{
	public static class LineDataManager
	{
        /// <summary>
        /// Each preset pairs a texture name with three numbers, a blend type and a final value, as
        /// passed to the LineData constructor in Initialize.
        /// </summary>
        public static LineData Wave;
        public static LineData Dash;
        public static LineData UpArrow;
        public static LineData DownArrow;
        public static LineData TargetLine;
        public static LineData Electrical;
        public static LineData EnergyChainPull;
        public static LineData EnergyChainPush;
        public static LineData EnergyPulse;
        public static LineData EnergyPulsePush;
        public static LineData MetalChain;

        public static LineData BeamEmitterLine1;
        public static LineData BeamEmitterLine2;

        public static LineData SineWaveDistort;
        public static LineData Pulse;

        public static LineData WavyDistort;

        public static LineData LaserSnap;

        public static LineData BebopBeamElectrical;
        public static LineData BebopBeamElectrical2;
        public static LineData BebopBeamWave;

        public static LineData Zap;

        public static LineData ArrowsBackward;
        public static LineData ArrowsForward;

        public static LineData Solid;
        public static LineData SolidAlpha;

        public static LineData SineForward;

        public static LineData EMAttach;

        public static LineData PlusForward;

        public static LineData FractionLineSolid;

        public static LineData RelayLine;

        public static LineData Dotted;

        public static LineData SineWaveDistortSteady;

        public static LineData Gradiant;
        public static LineData GradiantInverse;

        public static LineData DashForward;

        public static LineData GrappleDistort;
        public static LineData GrappleDistortPush;

        public static LineData SmokeBandForward;

        /// <summary>
        /// Each array lists the presets of one layered line in the order given in Initialize.
        /// </summary>
        public static LineData[] BebopBeam;
        public static LineData[] ElectricFlail;
        public static LineData[] ElectricFlailPush;
        public static LineData[] MaintenanceBeam;
        public static LineData[] FractionLine;
        public static LineData[] RailGun;
        public static LineData[] RostrumLine;
        public static LineData[] SageWaveDistort;
        public static LineData[] Coffin;
        public static LineData[] Web;

        /// <summary>
        /// This must be called before any field here is read. Calling it again replaces every
        /// preset and array and discards any changes made to them since.
        /// </summary>
        public static void Initialize()
        {
            Wave = new LineData("wave", 30, 12, 2, BlendType.Additive, 0.2f);
            Dash = new LineData("dash", 0, 12, 1, BlendType.Alpha, 0.2f);
            UpArrow = new LineData("upArrow", 0, 12, 1, BlendType.Alpha, 0.2f);
            DownArrow = new LineData("downArrow", 0, 12, 1, BlendType.Alpha, 0.2f);
            TargetLine = new LineData("dottedSharpSparse", 24, 4, 1, BlendType.Alpha, 0.2f);
            Electrical = new LineData("electrical", 32, 12, 1, BlendType.Additive, 0.2f);
            // The Pull and Push variants differ only in the sign of the second argument, -22
            // against 22. EnergyPulse and GrappleDistort pair the same way with -80 and 80.
            EnergyChainPull = new LineData("chainLine", -22, 5, 1, BlendType.Additive, 0.2f);
            EnergyChainPush = new LineData("chainLine", 22, 5, 1, BlendType.Additive, 0.2f);
            EnergyPulse = new LineData("sineWaveDistort", -80, 5, 3, BlendType.Additive, 0.2f);
            EnergyPulsePush = new LineData("sineWaveDistort", 80, 5, 3, BlendType.Additive, 0.2f);
            MetalChain = new LineData("chainLine", 0, 6, 1, BlendType.Alpha, 0);
            BeamEmitterLine1 = new LineData("electrical", 24, 14, 1.333f, BlendType.Additive, 0.2f);
            BeamEmitterLine2 = new LineData("electrical", 32, 10, 2, BlendType.Additive, 0.2f);
            // Pulse and SineWaveDistort share the texture and numbers and differ only in blend
            // type, Additive against Distortion.
            Pulse = new LineData("sineWaveDistort", 10, 12, 1, BlendType.Additive, 0.2f);
            SineWaveDistort = new LineData("sineWaveDistort", 10, 12, 1, BlendType.Distortion, 0.2f);
            WavyDistort = new LineData("distortLaser", 10, 12, 1, BlendType.Distortion, 0.2f);
            LaserSnap = new LineData("rostrumLine", 20, 12, 1, BlendType.Additive, 0.2f);
            BebopBeamElectrical = new LineData("electrical", 26, 16, 1, BlendType.Additive, 0.2f);
            BebopBeamElectrical2 = new LineData("electrical", 32, 12, 2, BlendType.Additive, 0.2f);
            BebopBeamWave = new LineData("wave", 36, 8, 2, BlendType.Additive, 0.2f);
            Zap = new LineData("zap", 20, 10, 4, BlendType.Additive, 0.15f);
            ArrowsBackward = new LineData("arrowsLeft", 0, 12, 1, BlendType.Additive, 0.2f);
            ArrowsForward = new LineData("arrows", 0, 12, 1, BlendType.Additive, 0.2f);

            Solid = new LineData("solid", 0, 12, 1, BlendType.Additive, 0.2f);
            // SolidAlpha differs from Solid in blend type and in its last argument, 0 instead of
            // 0.2.
            SolidAlpha = new LineData("solid", 0, 12, 1, BlendType.Alpha, 0);

            SineForward = new LineData("sineDouble", 16, 8, 2, BlendType.Additive, 0.2f);

            EMAttach = new LineData("sineDouble", 12, 10, 2, BlendType.Additive, 0.2f);
            PlusForward = new LineData("plus", 16, 8, 1, BlendType.Additive, 0.2f);
            FractionLineSolid = new LineData("divLine", 3.25f, 12f, 1, BlendType.Additive, 0.2f);
            RelayLine = new LineData("circleVaried", 24f, 6, 1, BlendType.Alpha, 0.2f);

            Dotted = new LineData("dotted", 12f, 12, 1, BlendType.Additive, 0.2f);
            // This matches SineWaveDistort except for a second argument of 0 instead of 10.
            SineWaveDistortSteady = new LineData("sineWaveDistort", 0, 12, 1, BlendType.Distortion, 0.2f);

            Gradiant = new LineData("gradiant", 3, 12, 1, BlendType.Additive, 0.2f);
            GradiantInverse = new LineData("gradiantInverse", 3, 12, 1, BlendType.Additive, 0.2f);
            DashForward = new LineData("dash", 3, 12, 1, BlendType.Additive, 0.2f);

            GrappleDistort = new LineData("sineWaveDistortLow", -80, 12, 3, BlendType.Distortion, 0);
            GrappleDistortPush = new LineData("sineWaveDistortLow", 80, 12, 3, BlendType.Distortion, 0);
            SmokeBandForward = new LineData("smokeBand", 12, 12, 1, BlendType.Additive, 0.2f);

            // The arrays are assembled only after all their member fields are assigned above.
            // Building them earlier would store unset values.
            BebopBeam = new[] { BebopBeamElectrical, BebopBeamElectrical2, BebopBeamWave };
            ElectricFlail = new[] { EnergyChainPull, EnergyPulse, GrappleDistort };
            ElectricFlailPush = new[] { EnergyChainPush, EnergyPulsePush, GrappleDistortPush };
            MaintenanceBeam = new [] { SineForward, PlusForward };
            // SineForward is listed in MaintenanceBeam, FractionLine and RailGun.
            FractionLine = new[] { FractionLineSolid, SineForward };
            RailGun = new[] { Electrical, Zap, SineForward };
            RostrumLine = new[] { LaserSnap };
            SageWaveDistort = new[] { SineWaveDistort, WavyDistort };
            // Web and Coffin build their LineData inline, so no named field refers to their
            // entries and they are reachable only through these arrays.
            Web = new[] { new LineData("smokeWispy", 16, 5, 4, BlendType.Alpha, 0.2f) };
            // The three entries resemble Electrical, Pulse and Zap, but the first and third use a
            // third argument of 7.992 and 13.8 instead of 12 and 10.
            Coffin = new[] { new LineData("electrical", 32, 7.992f, 1, BlendType.Additive, 0.2f), new LineData("sineWaveDistort", 10, 12, 1, BlendType.Additive, 0.2f), new LineData("zap", 20, 13.8f, 4, BlendType.Additive, 0.15f) };

            // This runs once per Initialize call and multiplies the DefaultWidth of each of
            // Coffin's three entries by 0.3. For example, a width of 10 becomes 3. The named
            // presets are not affected because Coffin holds its own entries.
            for (int j = 0; j < Coffin.Length; j++)
            {
                Coffin[j].DefaultWidth *= 0.3f;
            }
        }
	}
}
