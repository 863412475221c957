/*
 * Builds every burst effect as a static field of BurstDataManager. Each effect starts from a
 * particle-sheet animation and adds a BurstType shape, a blend mode, a distribution, and named
 * ranges for speed, lifetime and colour. Initialize fetches the animation table once and fills the
 * single BurstData fields and the layered arrays first. It then builds composite arrays that reuse
 * locals and fields already assigned above it. Last come the BurstPackageData and BurstPackage
 * objects built from those composites. Later groups read earlier fields, so the order of
 * assignments is a dependency order, and moving a line can break it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters
{
    public static partial class BurstDataManager
    {
        /// <summary>
        /// Creates every burst definition. Each BurstData registers itself in Bursts under the
        /// next BurstID, so the order below fixes the IDs. Must run after
        /// SpriteSheetManager.Initialize, since the animations come from the particle sheet.
        /// Implosions use negative speeds from the outer radius; explosions positive ones.
        /// </summary>
        public static void Initialize()
        {
            // Every anims["..."] lookup below goes through the Dictionary indexer. That indexer
            // throws KeyNotFoundException when the sheet has no animation with that name. A
            // renamed or missing animation therefore stops Initialize at that statement, and every
            // field after it stays unassigned.
            Dictionary<string, AnimationData2D> anims = SpriteSheetManager.ParticleSheet.Animations;

            A_BlinkSource = new BurstData(BurstType.Sphere, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 20, 30, speedMin: 1f, speedMax: 3f, lifetimeMin: 0.5f, lifetimeMax: 0.75f);
            // This mirrors the line above argument for argument. Only speedMin and speedMax
            // change, from 1f..3f to -3f..-1f, so the source and destination effects stay matched
            // in animation, blend, count arguments and lifetime.
            A_BlinkDestination = new BurstData(BurstType.Sphere, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 20, 30, speedMin: -3f, speedMax: -1f, lifetimeMin: 0.5f, lifetimeMax: 0.75f);
            // This uses EqualInterval on a Sphere, where most sphere bursts here use Random. It
            // gives no lifetime arguments, so it takes the constructor's defaults for them.
            A_ShieldBoost = new BurstData(BurstType.Sphere, anims["ring"], BlendType.Additive, BurstDistribution.EqualInterval, 12, 16, speedMin: 0.5f, speedMax: 1f);
            A_Restock = new BurstData(BurstType.Circle, anims["starMedium"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 12, 16, speedMin: -2f, speedMax: -1f);
            // Each array field is a stack of separate BurstData layers, and each layer keeps its
            // own shape, blend and distribution. Here a flat Circle of sageCircle is paired with a
            // Sphere of glitter.
            A_SageBreak = new BurstData[]
            {
                new BurstData(BurstType.Circle, anims["sageCircle"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 16, 20, speedMin: 2f, speedMax: 3f),
                new BurstData(BurstType.Sphere, anims["glitter"], BlendType.Additive, BurstDistribution.Random, 20, 30, speedMin: 1f, speedMax: 4f)
            };
            // Both layers use the smoke animation and the same lifetime range. One is drawn with
            // Alpha and the other with Distortion, and the Distortion layer has a smaller integer
            // pair and a narrower speed range.
            A_Shroud = new BurstData[]
            {
                new BurstData(BurstType.Sphere, anims["smoke"], BlendType.Alpha, BurstDistribution.Random, 20, 30, speedMin: 0.5f, speedMax: 2f, lifetimeMin: 1.5f, lifetimeMax: 2f),
                new BurstData(BurstType.Sphere, anims["smoke"], BlendType.Distortion, BurstDistribution.Random, 10, 15, speedMin: 0.5f, speedMax: 1.5f, lifetimeMin: 1.5f, lifetimeMax: 2f)
            };

            // E_Fire is the only definition that sets fC arguments as well as iC ones, and it
            // leaves every R channel to the constructor's defaults. DB_Arsenal, SB_CarrierDeath
            // and SB_BuildingDeath all read this field, so a change here shows up in all three.
            E_Fire = new BurstData(BurstType.Sphere, anims["smokeThick"], BlendType.Additive, BurstDistribution.Random, 15, 25, speedMin: 1f, speedMax: 3f, iCMinG: 160, iCMinB: 60, iCMaxG: 200, iCMaxB: 100, fCMinG: 60, fCMinB: 0, fCMaxG: 100, fCMaxB: 0);
            // endSpeedRatio is set only here and in E_Repulse, E_SmokeBomb and C_RepulseCone.
            // Every other definition takes the default.
            E_Sparks = new BurstData(BurstType.Sphere, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 10, 20, speedMin: 3f, speedMax: 6f, endSpeedRatio: 0.25f, lifetimeMin: 0.4f, lifetimeMax: 0.6f);
            E_Barrier = new BurstData(BurstType.Circle, anims["ring"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 16, 20, speedMin: 0.25f, speedMax: 0.5f);
            // This is the only definition that passes ySpeedMin and ySpeedMax, both negative
            // (-2f..-1f), on top of a Cone shape.
            E_SparkRain = new BurstData(BurstType.Cone, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 20, 30, speedMin: 2f, speedMax: 5f, ySpeedMin: -2f, ySpeedMax: -1f);
            E_Rocks = new BurstData(BurstType.Sphere, anims["trash"], BlendType.Alpha, BurstDistribution.Random, 6, 10, speedMin: 1f, speedMax: 3f, lifetimeMin: 1.5f, lifetimeMax: 2f);
            // This sets all three iC channels to the same 40..60 range. DB_Spook reuses it in
            // place of debrisSmoke.
            E_DarkSmoke = new BurstData(BurstType.Sphere, anims["inky"], BlendType.Alpha, BurstDistribution.Random, 15, 25, speedMin: 0.5f, speedMax: 1.5f, lifetimeMin: 1.5f, lifetimeMax: 2f, iCMinR: 40, iCMinG: 40, iCMinB: 40, iCMaxR: 60, iCMaxG: 60, iCMaxB: 60);

            E_RostrumParticleDeath = new BurstData[]
            {
                new BurstData(BurstType.Circle, anims["subrostrumParticleAnim"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 8, 12, speedMin: 1f, speedMax: 2f, lifetimeMin: 0.5f, lifetimeMax: 0.75f),
                new BurstData(BurstType.Sphere, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 8, 12, speedMin: 1f, speedMax: 3f, lifetimeMin: 0.5f, lifetimeMax: 0.75f)
            };
            E_RostrumParticleCollision = new BurstData(BurstType.Sphere, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 4, 8, speedMin: 1f, speedMax: 2f, lifetimeMin: 0.3f, lifetimeMax: 0.5f);

            // Both integer arguments are 12, and speedMin equals speedMax at 1f. Neither pair
            // leaves a range between its bounds.
            E_CircleOfCircles = new BurstData(BurstType.Circle, anims["circle"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 12, 12, speedMin: 1f, speedMax: 1f);
            E_LaserHit = new BurstData(BurstType.Sphere, anims["flare"], BlendType.Additive, BurstDistribution.Random, 5, 8, speedMin: 1f, speedMax: 3f, lifetimeMin: 0.3f, lifetimeMax: 0.5f);
            E_PlasmaHit = new BurstData(BurstType.Sphere, anims["orb"], BlendType.Additive, BurstDistribution.Random, 5, 8, speedMin: 1f, speedMax: 3f, lifetimeMin: 0.3f, lifetimeMax: 0.5f);
            // Both layers share shape, distribution, speed range and endSpeedRatio. Only the
            // animation, the blend and the integer pair differ.
            E_Repulse = new BurstData[]
            {
                new BurstData(BurstType.Circle, anims["ring"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 16, 20, speedMin: 4f, speedMax: 6f, endSpeedRatio: 0.25f),
                new BurstData(BurstType.Circle, anims["smoke"], BlendType.Distortion, BurstDistribution.EqualAngleInterval, 12, 16, speedMin: 4f, speedMax: 6f, endSpeedRatio: 0.25f)
            };
            // DB_Caster reads this field as its third entry, so it must be assigned before the
            // debris arrays.
            E_Electrical = new BurstData(BurstType.Sphere, anims["electrical"], BlendType.Additive, BurstDistribution.Random, 6, 10, speedMin: 1f, speedMax: 2f, lifetimeMin: 0.4f, lifetimeMax: 0.6f);
            E_SolarFlare = new BurstData[]
            {
                new BurstData(BurstType.Sphere, anims["flare"], BlendType.Additive, BurstDistribution.Random, 20, 30, speedMin: 2f, speedMax: 5f),
                new BurstData(BurstType.Circle, anims["lensStreakDiag"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 8, 12, speedMin: 1f, speedMax: 2f)
            };
            E_TimeRepulse = new BurstData(BurstType.Circle, anims["timeLock"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 12, 16, speedMin: 3f, speedMax: 5f);
            E_SmokeBomb = new BurstData(BurstType.Sphere, anims["smokeThick"], BlendType.Alpha, BurstDistribution.Random, 30, 40, speedMin: 1f, speedMax: 3f, endSpeedRatio: 0.1f, lifetimeMin: 2f, lifetimeMax: 3f);
            // This uses EqualInterval on a Sphere, like A_ShieldBoost, but draws with Distortion
            // instead of Additive.
            E_DistortSphere = new BurstData(BurstType.Sphere, anims["circle"], BlendType.Distortion, BurstDistribution.EqualInterval, 12, 16, speedMin: 1f, speedMax: 2f);
            E_PowerUpDeath = new BurstData(BurstType.Sphere, anims["starMedium"], BlendType.Additive, BurstDistribution.Random, 12, 16, speedMin: 1f, speedMax: 3f);
            E_StealthFieldRing = new BurstData(BurstType.Circle, anims["smokeWispy"], BlendType.Distortion, BurstDistribution.EqualAngleInterval, 20, 24, speedMin: 1f, speedMax: 2f);
            // This is a Circle counterpart of E_SparkImplode below. Both take the speed range
            // -3f..-2f, but this one draws circle sprites with Distortion.
            E_DistortImplodeRing = new BurstData(BurstType.Circle, anims["circle"], BlendType.Distortion, BurstDistribution.EqualAngleInterval, 16, 20, speedMin: -3f, speedMax: -2f);
            E_SparkImplode = new BurstData(BurstType.Sphere, anims["sparkle"], BlendType.Additive, BurstDistribution.EqualInterval, 20, 30, speedMin: -3f, speedMax: -2f, lifetimeMin: 0.5f, lifetimeMax: 0.75f);
            // E_HeatWave and E_HeatWaveNoTint are identical except for the iC arguments on the
            // smokeBand layer. The untinted variant falls back to the constructor's colour
            // defaults.
            E_HeatWave = new BurstData[]
            {
                new BurstData(BurstType.Circle, anims["smoke"], BlendType.Distortion, BurstDistribution.EqualAngleInterval, 16, 20, speedMin: 3f, speedMax: 4f),
                new BurstData(BurstType.Circle, anims["smokeBand"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 16, 20, speedMin: 3f, speedMax: 4f, iCMinG: 160, iCMinB: 80, iCMaxG: 200, iCMaxB: 120)
            };
            E_HeatWaveNoTint = new BurstData[]
            {
                new BurstData(BurstType.Circle, anims["smoke"], BlendType.Distortion, BurstDistribution.EqualAngleInterval, 16, 20, speedMin: 3f, speedMax: 4f),
                new BurstData(BurstType.Circle, anims["smokeBand"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 16, 20, speedMin: 3f, speedMax: 4f)
            };
            E_Luminade = new BurstData[]
            {
                new BurstData(BurstType.Sphere, anims["starBig"], BlendType.Additive, BurstDistribution.Random, 10, 15, speedMin: 1f, speedMax: 3f),
                new BurstData(BurstType.Sphere, anims["glitter"], BlendType.Additive, BurstDistribution.Random, 20, 30, speedMin: 2f, speedMax: 4f)
            };
            E_SpiralShot = new BurstData[]
            {
                new BurstData(BurstType.Circle, anims["starSmall"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 12, 16, speedMin: 2f, speedMax: 3f),
                new BurstData(BurstType.Circle, anims["ring"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 8, 12, speedMin: 1f, speedMax: 2f)
            };
            E_EnergeticBurst = new BurstData[]
            {
                new BurstData(BurstType.Sphere, anims["orb"], BlendType.Additive, BurstDistribution.Random, 15, 20, speedMin: 2f, speedMax: 4f),
                new BurstData(BurstType.Circle, anims["ring"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 12, 16, speedMin: 2f, speedMax: 3f)
            };
            E_GenericDebrisDeathRings = new BurstData[]
            {
                new BurstData(BurstType.Circle, anims["ring"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 16, 20, speedMin: 2f, speedMax: 3f),
                new BurstData(BurstType.Circle, anims["smoke"], BlendType.Alpha, BurstDistribution.Random, 16, 20, speedMin: 1f, speedMax: 2f, lifetimeMin: 1.5f, lifetimeMax: 2f)
            };
            // This has the same iC values as E_Fire but no fC arguments, a wider integer pair and
            // faster speeds. SB_LargeBaseDeath reads it.
            E_Combust = new BurstData(BurstType.Sphere, anims["smokeThick"], BlendType.Additive, BurstDistribution.Random, 20, 30, speedMin: 2f, speedMax: 4f, iCMinG: 160, iCMinB: 60, iCMaxG: 200, iCMaxB: 100);
            // Both layers pass the same R and B iC ranges (100..140) and leave G to the defaults.
            E_Bio = new BurstData[]
            {
                new BurstData(BurstType.Sphere, anims["inky"], BlendType.Additive, BurstDistribution.Random, 15, 20, speedMin: 1f, speedMax: 2f, iCMinR: 100, iCMinB: 100, iCMaxR: 140, iCMaxB: 140),
                new BurstData(BurstType.Sphere, anims["circleFilled"], BlendType.Additive, BurstDistribution.Random, 8, 12, speedMin: 1f, speedMax: 3f, iCMinR: 100, iCMinB: 100, iCMaxR: 140, iCMaxB: 140)
            };
            E_Binary = new BurstData(BurstType.Sphere, anims["binary"], BlendType.Additive, BurstDistribution.Random, 15, 20, speedMin: 1f, speedMax: 3f);
            // This is the only Polygon burst, and the only one passing numSidesMin and numSidesMax
            // (3..6).
            E_Fractional = new BurstData(BurstType.Polygon, anims["square"], BlendType.Additive, BurstDistribution.EqualInterval, 12, 18, speedMin: 1f, speedMax: 2f, numSidesMin: 3, numSidesMax: 6);
            // Speeds and rotation velocities are all zero, with both bounds equal.
            E_CircleOutline = new BurstData(BurstType.Circle, anims["circle"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 24, 24, speedMin: 0f, speedMax: 0f, rotationVelocityMin: 0f, rotationVelocityMax: 0f);
            // This matches E_CircleOutline except that both lifetime bounds are set to 1000f. The
            // named arguments appear in a different order, which C# allows because they are
            // matched by name.
            E_CircleOutlinePerm = new BurstData(BurstType.Circle, anims["circle"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 24, 24, lifetimeMin: 1000f, lifetimeMax: 1000f, speedMin: 0f, speedMax: 0f, rotationVelocityMin: 0f, rotationVelocityMax: 0f);
            E_PulseBurst = new BurstData[]
            {
                new BurstData(BurstType.Circle, anims["ring"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 12, 16, speedMin: 3f, speedMax: 4f),
                new BurstData(BurstType.Sphere, anims["starSmall"], BlendType.Additive, BurstDistribution.Random, 10, 15, speedMin: 2f, speedMax: 4f)
            };
            E_Scrapnel = new BurstData[]
            {
                new BurstData(BurstType.Sphere, anims["trash"], BlendType.Alpha, BurstDistribution.Random, 8, 12, speedMin: 3f, speedMax: 6f),
                new BurstData(BurstType.Sphere, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 10, 15, speedMin: 3f, speedMax: 6f, lifetimeMin: 0.4f, lifetimeMax: 0.6f)
            };
            // E_GarbageSpread and E_RockSpread differ only in the iC arguments. DB_Trash reads
            // this field. DB_Asteroid and SB_AsteroidDeath read the next one.
            E_GarbageSpread = new BurstData(BurstType.Sphere, anims["trash"], BlendType.Alpha, BurstDistribution.Random, 10, 15, speedMin: 1f, speedMax: 3f, lifetimeMin: 2f, lifetimeMax: 3f);
            E_RockSpread = new BurstData(BurstType.Sphere, anims["trash"], BlendType.Alpha, BurstDistribution.Random, 10, 15, speedMin: 1f, speedMax: 3f, lifetimeMin: 2f, lifetimeMax: 3f, iCMinR: 140, iCMinG: 120, iCMinB: 100, iCMaxR: 170, iCMaxG: 150, iCMaxB: 130);

            // Debris deaths: a ring of the debris kind's colour and a smoke cloud; trash and
            // asteroids add their own chunks.
            BurstData debrisRing = new BurstData(BurstType.Circle, anims["ring"], BlendType.Additive, BurstDistribution.EqualAngleInterval, 16, 20, speedMin: 2f, speedMax: 3f);
            BurstData debrisSmoke = new BurstData(BurstType.Sphere, anims["smoke"], BlendType.Alpha, BurstDistribution.Random, 15, 20, speedMin: 1f, speedMax: 2f, lifetimeMin: 1.5f, lifetimeMax: 2f);
            BurstData debrisSparks = new BurstData(BurstType.Sphere, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 10, 15, speedMin: 3f, speedMax: 5f, lifetimeMin: 0.5f, lifetimeMax: 0.75f);
            // Each array takes the current value of the fields it names. It must therefore stay
            // below the assignments of E_Fire, E_Electrical, E_DarkSmoke, E_GarbageSpread and
            // E_RockSpread, or it would capture those fields before they are set.
            DB_Arsenal = new BurstData[] { debrisRing, debrisSmoke, E_Fire };
            // DB_Superiority, DB_Grappler and DB_Turret list the same three entries. They are
            // still separate arrays, so replacing an element in one does not change the others.
            DB_Superiority = new BurstData[] { debrisRing, debrisSmoke, debrisSparks };
            DB_Caster = new BurstData[] { debrisRing, debrisSmoke, E_Electrical };
            DB_Grappler = new BurstData[] { debrisRing, debrisSmoke, debrisSparks };
            // DB_Spook has only two entries: the ring and E_DarkSmoke instead of debrisSmoke.
            DB_Spook = new BurstData[] { debrisRing, E_DarkSmoke };
            // DB_Trash and DB_Asteroid leave out debrisRing. Each adds its own colour variant of
            // the trash spread after the smoke.
            DB_Trash = new BurstData[] { debrisSmoke, E_GarbageSpread };
            DB_Asteroid = new BurstData[] { debrisSmoke, E_RockSpread };
            DB_Turret = new BurstData[] { debrisRing, debrisSmoke, debrisSparks };

            // This has the same arguments as the Cylinder definition below except for the
            // BurstType, which is Line here.
            L_RostrumRectCollision = new BurstData(BurstType.Line, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 10, 15, speedMin: 1f, speedMax: 2f, lifetimeMin: 0.5f, lifetimeMax: 0.75f);
            L_RostrumRectCollisionCylinder = new BurstData(BurstType.Cylinder, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 10, 15, speedMin: 1f, speedMax: 2f, lifetimeMin: 0.5f, lifetimeMax: 0.75f);
            L_RostrumRectCollisionDistort = new BurstData(BurstType.Cylinder, anims["smoke"], BlendType.Distortion, BurstDistribution.Random, 8, 12, speedMin: 0.5f, speedMax: 1f);
            // This is the only Line burst with EqualInterval. The other Line definitions use
            // Random.
            L_RostrumKillLaser = new BurstData(BurstType.Line, anims["flare"], BlendType.Additive, BurstDistribution.EqualInterval, 16, 20, speedMin: 0.5f, speedMax: 1f, lifetimeMin: 0.5f, lifetimeMax: 0.75f);
            // The Cylinder layer uses EqualInterval with photonStreaks, and the Line layer uses
            // Random with starSmall. Both share the 1f..2f speed range.
            L_ShipSpawn = new BurstData[]
            {
                new BurstData(BurstType.Cylinder, anims["photonStreaks"], BlendType.Additive, BurstDistribution.EqualInterval, 16, 20, speedMin: 1f, speedMax: 2f),
                new BurstData(BurstType.Line, anims["starSmall"], BlendType.Additive, BurstDistribution.Random, 10, 15, speedMin: 1f, speedMax: 2f)
            };
            L_Electrical = new BurstData(BurstType.Line, anims["electrical"], BlendType.Additive, BurstDistribution.Random, 6, 10, speedMin: 0.5f, speedMax: 1f, lifetimeMin: 0.3f, lifetimeMax: 0.5f);
            L_HeatHaze = new BurstData(BurstType.Line, anims["smoke"], BlendType.Distortion, BurstDistribution.Random, 8, 12, speedMin: 0.25f, speedMax: 0.5f);
            L_Thruster = new BurstData(BurstType.Line, anims["smoke"], BlendType.Additive, BurstDistribution.Random, 6, 10, speedMin: 1f, speedMax: 2f, lifetimeMin: 0.4f, lifetimeMax: 0.6f);

            // This is a Cone counterpart of E_Repulse, with the same speeds and endSpeedRatio. Its
            // ring layer switches to EqualInterval, its smoke layer to Random, and both integer
            // pairs are smaller.
            C_RepulseCone = new BurstData[]
            {
                new BurstData(BurstType.Cone, anims["ring"], BlendType.Additive, BurstDistribution.EqualInterval, 12, 16, speedMin: 4f, speedMax: 6f, endSpeedRatio: 0.25f),
                new BurstData(BurstType.Cone, anims["smoke"], BlendType.Distortion, BurstDistribution.Random, 10, 14, speedMin: 4f, speedMax: 6f, endSpeedRatio: 0.25f)
            };
            C_DisruptorCone = new BurstData[]
            {
                new BurstData(BurstType.Cone, anims["electrical"], BlendType.Additive, BurstDistribution.Random, 10, 14, speedMin: 3f, speedMax: 5f),
                new BurstData(BurstType.Cone, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 10, 14, speedMin: 3f, speedMax: 5f)
            };
            // The first layer reuses E_Fire's iC ranges on a Cone without fC values. The second
            // layer adds plain Alpha smoke.
            C_BackFire = new BurstData[]
            {
                new BurstData(BurstType.Cone, anims["smokeThick"], BlendType.Additive, BurstDistribution.Random, 12, 16, speedMin: 3f, speedMax: 5f, iCMinG: 160, iCMinB: 60, iCMaxG: 200, iCMaxB: 100),
                new BurstData(BurstType.Cone, anims["smoke"], BlendType.Alpha, BurstDistribution.Random, 10, 14, speedMin: 2f, speedMax: 4f)
            };
            C_AllStop = new BurstData[]
            {
                new BurstData(BurstType.Cone, anims["friction"], BlendType.Additive, BurstDistribution.EqualInterval, 10, 14, speedMin: 2f, speedMax: 3f),
                new BurstData(BurstType.Cone, anims["smoke"], BlendType.Distortion, BurstDistribution.Random, 8, 12, speedMin: 2f, speedMax: 3f)
            };
            C_Sparks = new BurstData(BurstType.Cone, anims["sparkle"], BlendType.Additive, BurstDistribution.Random, 8, 12, speedMin: 3f, speedMax: 5f, lifetimeMin: 0.4f, lifetimeMax: 0.6f);

            // Small bursts: the end-of-death blasts of the large entities.
            SB_CarrierDeath = new BurstData[] { E_Fire, debrisSparks, debrisSmoke };
            SB_LargeBaseDeath = new BurstData[] { E_Combust, debrisSparks, debrisRing };
            // This has the same entries as DB_Asteroid but is a separate array object.
            SB_AsteroidDeath = new BurstData[] { debrisSmoke, E_RockSpread };
            SB_BuildingDeath = new BurstData[] { E_Fire, debrisSmoke };
            // This holds a single layer built in place, the only SB_ entry that does not reuse an
            // earlier definition.
            SB_EscapeCapsules = new BurstData[]
            {
                new BurstData(BurstType.Sphere, anims["orb"], BlendType.Additive, BurstDistribution.Random, 3, 6, speedMin: 2f, speedMax: 4f, lifetimeMin: 2f, lifetimeMax: 3f)
            };

            // Combo bursts: a run of small bursts over the death animation, sped up towards the
            // end; each BurstPackageData draws one of its bursts.
            BurstPackageData fire = new BurstPackageData(Color.White, Color.White, 0.75f, 1.25f, 1f, 1f, 0, 0.25f, SBType.Explosion, null, 0f, SB_CarrierDeath);
            // blast differs from fire only in its last argument, using SB_LargeBaseDeath instead
            // of SB_CarrierDeath.
            BurstPackageData blast = new BurstPackageData(Color.White, Color.White, 0.75f, 1.25f, 1f, 1f, 0, 0.25f, SBType.Explosion, null, 0f, SB_LargeBaseDeath);
            // smoke changes the third and fourth values to 1f and 1.5f and the eighth from 0.25f
            // to 0.1f. Otherwise it matches fire, apart from its SB_BuildingDeath source.
            BurstPackageData smoke = new BurstPackageData(Color.White, Color.White, 1f, 1.5f, 1f, 1f, 0, 0.1f, SBType.Explosion, null, 0f, SB_BuildingDeath);
            // BP_CarrierDeath and BP_BaseDeath pass identical numbers and colours and differ only
            // in their first package. The smoke package object is passed to all three BurstPackage
            // calls.
            BP_CarrierDeath = new BurstPackage(1f, 1f, 200f, Color.White, 0.5f, 0.5f, 1f, 1f, 1f, 80f, Color.White, 1f, 1f, 1f, 1f, fire, smoke);
            BP_BaseDeath = new BurstPackage(1f, 1f, 200f, Color.White, 0.5f, 0.5f, 1f, 1f, 1f, 80f, Color.White, 1f, 1f, 1f, 1f, blast, smoke);
            // This matches BP_CarrierDeath, and shares its fire and smoke packages, except for two
            // values: 200f becomes 250f and 80f becomes 100f.
            BP_OutpostDeath = new BurstPackage(1f, 1f, 250f, Color.White, 0.5f, 0.5f, 1f, 1f, 1f, 100f, Color.White, 1f, 1f, 1f, 1f, fire, smoke);
        }
    }
}
