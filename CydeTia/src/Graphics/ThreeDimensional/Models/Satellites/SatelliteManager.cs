/*
 * Builds and runs a procedural space backdrop: planets and moons, one star, star fields, space
 * specks, nebulae and the light colours that sprites use. CreateLevel reseeds Rand from Seed and
 * stacks planets downward along negative Y. Each planet's projected surface area is charged
 * against a shared budget, so large planets shrink or end the stack. It then places the star and
 * generates every planet's textures, either procedurally or from stock ones. Initialize must run
 * first, since CreateRandomStar indexes StarHues. Every Rand draw shifts all later ones, so
 * adding, removing or reordering draws changes the level built for a given Seed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ProceduralTextures;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Managers;
using CydeTia.Util;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.TwoDimensional.StarField;
using CydeTia.Graphics.TwoDimensional.Nebula;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Gameplay.Missions;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.PostProcessing.Fluids;
using CydeTia.Graphics.ThreeDimensional.SpaceSpeck3D;

namespace CydeTia.Graphics.ThreeDimensional.Models.Satellites
{
    /// <summary>
    /// All state is static, so only one backdrop exists at a time; CreateLevel fills it, Unload
    /// empties it, and ClearBackground removes planets, nebula and star field but keeps ActiveStar.
    /// </summary>
    public static class SatelliteManager
    {
       
        /// <summary>
        /// Rand.Next excludes its upper bound, so with 1 and 9 a level gets 1 to 8 planet slots,
        /// each of which may also add one moon.
        /// </summary>
        public static int MinPlanets = 1;
        public static int MaxPlanets = 9;

        /// <summary>
        /// CreateLevel rebuilds Rand from this value, so the same Seed reproduces the same layout
        /// and parameters as long as the order of draws is unchanged.
        /// </summary>
        public static int Seed = 0;

        /// <summary>
        /// Holds both planets and moons; a moon is added right after the planet it was created
        /// from, and the draw, update and removal loops treat both alike.
        /// </summary>
        public static List<Planet> Planets = new List<Planet>();

        /// <summary>
        /// Time-seeded in Initialize, then replaced by a Seed-based generator at the start of each
        /// CreateLevel.
        /// </summary>
        public static Random Rand;

        /// <summary>
        /// Hue tables on the same 0 to 360 scale the terrestrial generator uses for its random
        /// hues; both stay null until Initialize fills them.
        /// </summary>
        public static float[] GaseousPlanetHues;
        public static float[] StarHues;

        public static Star ActiveStar = null;

        /// <summary>
        /// CreateLevel places the star no deeper than this distance minus the star's radius below
        /// the origin.
        /// </summary>
        public const float FarPlane = 750000;
        private const bool Debug = false;
        
        /// <summary>
        /// Light multiplier used when the star is not drawn; the next constant is used when it is.
        /// </summary>
        private const float SunLightIntensityMultiplier = 0.915f;
        private const float SunInBGLightIntensityMultiplier = 0.58f;

        /// <summary>
        /// Fraction of the entity light colour used as ambient light; several random ranges also
        /// use it as a bound or spread, so changing it changes those too.
        /// </summary>
        public const float AmbientMultiplier = 0.2f;
        private const float DefaultMasterTextureResolutionMultiplier = 0.425f;
       
        /// <summary>
        /// Upper limit on a planet texture's width in texels; the height is half of it.
        /// </summary>
        private const int MaxResolution = 4096;

        public static float MinPlanetRadius = 200.0f;
        public static float MaxPlanetRadius = 7500.0f;
        public static float MinStarRadius = 20000.0f;
        public static float MaxStarRadius = 60000.0f;
        /// <summary>
        /// Largest projected star radius that CreateRandomStar allows before it moves the star
        /// deeper; it is compared after scaling by 1.7777778.
        /// </summary>
        private const float MaxStarScreenRadius = 0.125f;

        /// <summary>
        /// Scaled by the Planet Quality option and read only in CreateLevel, so a new value takes
        /// effect when the next level is built.
        /// </summary>
        private static float MasterTextureResolutionMultiplier = DefaultMasterTextureResolutionMultiplier;
        /// <summary>
        /// When the sun is in the background, texture resolution is scaled by this value and the
        /// area budget is divided by it.
        /// </summary>
        private static float SunInBackgroundTextureMultiplier = 0.65f;

        /// <summary>
        /// The four water-planet multipliers are set in CreateLevel depending on whether the sun is
        /// in the background, and scale specular and bump strength in
        /// CreateAndSetWaterPlanetTextures.
        /// </summary>
        private static float WaterPlanetSpecularMultiplier;
        private static float WaterPlanetCloudBumpMultiplier;
        private static float WaterPlanetOceanBumpMultiplier;
        private static float WaterPlanetLandBumpMultiplier;

        /// <summary>
        /// Set per level before any texture size is computed; GetSatelliteTextureDimensions
        /// multiplies every planet texture width by it.
        /// </summary>
        private static float TextureResolutionMultiplier;

        /// <summary>
        /// Scales only the second star batch in CreateLevel, together with the mission's star
        /// density.
        /// </summary>
        public static float StarFieldDensity = 1f;

        /// <summary>
        /// Upper end of the octave count a star gets in CreateRandomStar; larger on-screen stars
        /// get closer to it.
        /// </summary>
        public static int LargeStarQuality = 4;

        /// <summary>
        /// Starting screen-space area budget for all planets and moons in a level, in the units
        /// GetSatelliteTextureDimensions returns.
        /// </summary>
        private static float MaxSurfaceArea = 10f;
        /// <summary>
        /// Budget left while planets are stacked; it starts at MaxSurfaceArea, or about 15.38 when
        /// divided by 0.65, and drops by each body's area.
        /// </summary>
        private static float AvailableSurfaceArea;
        /// <summary>
        /// Shared scratch targets for the out parameters of GetSatelliteTextureDimensions; every
        /// call overwrites them.
        /// </summary>
        private static float ScreenSpaceSurfaceArea = 0f;
        private static float ScreenRadius = 0f;
        
        /// <summary>
        /// Guards CreateLevel against building twice; only Unload resets it.
        /// </summary>
        public static bool BackgroundCreated = false;

        /// <summary>
        /// Stored at half the position and size of the map rectangle, while the layout inside
        /// CreateLevel works with the unhalved rectangle.
        /// </summary>
        public static RectangleF MapBoundaries = new RectangleF();

        /// <summary>
        /// The sprite values below are derived from the star's entity light in UpdateSpriteTints
        /// and change whenever that light is set or scaled.
        /// </summary>
        public static Color SpriteLightIntensity;
        public static float SpriteLightIntensityValue;

        public static Color SpriteLightTint;

        /// <summary>
        /// Star light colour captured right after the star's lighting is set and before any
        /// multiplier, so MultiplyEntityLighting and GetLightIntensityMultiplier work relative to
        /// it.
        /// </summary>
        private static Vector3 BaseEntityLightColor;

        /// <summary>
        /// Must run before CreateLevel: it fills the hue tables read by the star and gas-planet
        /// generators and registers the option callbacks.
        /// </summary>
        public static void Initialize()
        {
            Rand = new Random();

            GaseousPlanetHues = new float[] { 21f, 26f, 32f, 37f, 41f, 43f, 51f, 186f, 198f, 210f, 214f, 220f, 237f };
            StarHues = new float[] { 0f, 7f, 11f, 18f, 21f, 23f, 25f, 27f, 32f, 34f, 38f, 41f, 44f, 48f, 191f, 210f, 216 };

            HandleOptionParam();
        }

        /// <summary>
        /// Each delegate only stores a value that later level generation reads, so option changes
        /// apply to the next level; for example Planet Quality 2 sets the master multiplier to
        /// 0.85.
        /// </summary>
        private static void HandleOptionParam()
        {
            OptionsManager.NumberChanges["Video"]["Planet Quality"] = new FloatInDelegate((float v) =>
            {
                MasterTextureResolutionMultiplier = DefaultMasterTextureResolutionMultiplier * v;
            });
            OptionsManager.NumberChanges["Video"]["Nebula Quality"] = new FloatInDelegate((float v) =>
            {
                NebulaManager.ResolutionMultiplier = v;
            });
            OptionsManager.NumberChanges["Video"]["Star Field Density"] = new FloatInDelegate((float v) =>
            {
                StarFieldDensity = v;
            });
            OptionsManager.NumberChanges["Video"]["Large Star Quality"] = new FloatInDelegate((float v) =>
            {
                // Rounds to the nearest integer for non-negative values: 3.6 gives (int)4.1, which
                // is 4.
                LargeStarQuality = (int)(v + 0.5f);
            });
        }
        
        /// <summary>
        /// Builds the whole level in a fixed order: layout of planets and moons under the area
        /// budget, star placement and lighting, per-planet textures, star fields, specks and
        /// nebula, removal of planets that overlap the star, then texture caching.
        /// </summary>
        public static void CreateLevel(RectangleF mapRect)
        {
            // A second call does nothing until Unload clears the flag; ClearBackground leaves the
            // flag set.
            if (BackgroundCreated)
            {
                return;
            }

            MapBoundaries = mapRect;
            MapBoundaries.Position *= 0.5f;
            MapBoundaries.Size *= 0.5f;

            // Resets the budget each level; the sun-in-background branch may enlarge it further
            // below.
            AvailableSurfaceArea = MaxSurfaceArea;

            // Reseeding here makes the permutation map and every following draw depend only on
            // Seed.
            Rand = new Random(Seed);

            TextureManager.SimplexPermutationMap = SimplexNoiseGenerator.GeneratePermutationMap(Rand);

            // Planet slot count; moons added inside the loop do not count against it.
            int planetCount = Rand.Next(MinPlanets, MaxPlanets);
            // Tangent of half the field of view; multiplied by a depth, it gives the half-width of
            // the view at that depth.
            float fovScale = (float)Math.Tan(CameraManager.DefaultCamera.FieldOfView * 0.5f);
            bool sunInBackground = false;
            // The mission offset shifts the odds: with offset 0.2 the sun is in the background for
            // draws above 0.3, and the later nebula test passes for draws above 0.6.
            double value = Rand.NextDouble() + MissionManager.CurrentMission.BGTypeOffset;
            if (value > 0.5)
            {
                sunInBackground = true;
                // Background-sun levels get lower-resolution textures but a larger budget, 10 /
                // 0.65, about 15.38.
                TextureResolutionMultiplier = SunInBackgroundTextureMultiplier * MasterTextureResolutionMultiplier;
                AvailableSurfaceArea /= SunInBackgroundTextureMultiplier;
            }
            else
            {
                TextureResolutionMultiplier = MasterTextureResolutionMultiplier;
            }

            // Depth cursor walking down negative Y; each body reserves 2r of depth centred on its
            // position, followed by a random gap.
            float curY = 0f;
            for (int p = 0; p < planetCount; p++)
            {
                // Raising to the power 1.0 leaves the draw unchanged, so the radius is uniform
                // between the two limits; radiusWeight maps it to 0..1, for example 3850 gives
                // 0.5.
                float radius = MathHelper.Lerp(MinPlanetRadius, MaxPlanetRadius, (float)Math.Pow(Rand.NextDouble(), 1.0));
                float radiusWeight = (radius - MinPlanetRadius) / (MaxPlanetRadius - MinPlanetRadius);

                if (p == 0)
                {
                    // The first planet's start depth skews deeper for large planets: weight 0.5
                    // with draw 0.25 gives 0.25^0.5 = 0.5 and a depth of -5375, and weight 1 gives
                    // exponent 0 and -10000.
                    curY = MathHelper.Lerp(-750f, -10000f, (float)Math.Pow(Rand.NextDouble(), 1f - radiusWeight));
                }

                // Zero ring ratios mark a planet without a ring; the ring test passes with
                // probability weight^4, 6.25% at weight 0.5 and about 66% at weight 0.9.
                float ringInnerRadiusRatio = 0f;
                float ringOuterRadiusRatio = 0f;

                if ((radiusWeight * radiusWeight * radiusWeight * radiusWeight) >= Rand.NextDouble())
                {
                    ringInnerRadiusRatio = MathHelper.Lerp(1.125f, 1.25f, (float)Rand.NextDouble());
                    // The outer ratio lies between the inner ratio and 1.85, and the 0.35 power
                    // pushes it toward 1.85.
                    ringOuterRadiusRatio = MathHelper.Lerp(ringInnerRadiusRatio, 1.85f, (float)Math.Pow(Rand.NextDouble(), 0.35));
                }

                // These defaults mean no moon; the values drawn below are only passed to the Moon
                // constructor, and a nonzero atmosphereDensity is what triggers adding one.
                float atmosphereDensity = 0f;
                float atmosphereRatio = 0f;
                float atmosphereScaleHeight = 1f;
                float atmosphereScaleDepth = 1f;
                float emissiveAmplitudeMin = 0f;
                float emissiveAmplitudeMax = 0f;
                float emissiveDistance = 0f;
                float emissiveRatio = 1f;
                float atmosphereXRatio = 0f;
                float atmosphereYRatio = 0f;

                // A fresh draw with the same weight^4 odds as the ring test, so a planet can get a
                // ring, a moon, both or neither.
                if ((radiusWeight * radiusWeight * radiusWeight * radiusWeight) >= Rand.NextDouble())
                {
                    // weight^21 makes emissive moons very rare except for the largest planets:
                    // weight 0.9 gives about 0.11, weight 0.5 about 5e-7.
                    if (Math.Pow(radiusWeight, 21) > Rand.NextDouble())
                    {
                        emissiveDistance = MathHelper.Lerp(1.1f, 1.2f, (float)Rand.NextDouble());
                        emissiveRatio = MathHelper.Lerp(1.295f, 1.65f, (float)Rand.NextDouble());
                    }

                    atmosphereDensity = MathHelper.Lerp(0.185f, 0.435f, (float)Math.Pow(Rand.NextDouble(), 2));
                    // The range starts past the ring, or 1 without one, plus density terms and
                    // 0.25: with no ring, density 0.3 and ratio 1 it is 1.55 to 3.3; an emissive
                    // ratio of 1.5 adds 0.15 to both ends.
                    atmosphereRatio = MathHelper.Lerp(Math.Max(1f, ringOuterRadiusRatio) + atmosphereDensity + (emissiveRatio - 1) * atmosphereDensity + 0.25f, 3.0f + atmosphereDensity + (emissiveRatio - 1)*atmosphereDensity, (float)Rand.NextDouble());
                    atmosphereScaleHeight = MathHelper.Lerp(1f, 1.5f, (float)Math.Pow(Rand.NextDouble(), 2));
                    atmosphereScaleDepth = MathHelper.Lerp(1f, 1.5f, (float)Math.Pow(Rand.NextDouble(), 2));
                    atmosphereXRatio = MathHelper.Lerp(-0.35f, 0.35f, (float)Rand.NextDouble());
                    atmosphereYRatio = MathHelper.Lerp(-0.35f, 0.35f, (float)Rand.NextDouble());
                }

                Vector3 rotation;

                // With the sun in the background the X angle may reach ±90 degrees; otherwise it
                // is limited to ±60; the Y angle is ±90 in both cases.
                if (sunInBackground)
                {
                    rotation = new Vector3(MathHelper.Lerp(-MathHelper.PiOver2, MathHelper.PiOver2, (float)Rand.NextDouble()), MathHelper.Lerp(-MathHelper.PiOver2, MathHelper.PiOver2, (float)Rand.NextDouble()), 0f);
                }
                else
                {
                    rotation = new Vector3(MathHelper.Lerp(-MathHelper.PiOver2 * 2f / 3f, MathHelper.PiOver2 * 2f / 3f, (float)Rand.NextDouble()), MathHelper.Lerp(-MathHelper.PiOver2, MathHelper.PiOver2, (float)Rand.NextDouble()), 0f);
                }
                
                // Ambient falls between 0.0025 and 0.0175 after the 0.2 factor, skewed low by the
                // square.
                float ambientIntensity = MathHelper.Lerp(0.0125f, 0.0875f, (float)Math.Pow(Rand.NextDouble(), 2)) * AmbientMultiplier;
                // The emissive maximum is 0.01 plus up to the ambient value, and the 17th power
                // keeps the minimum equal to the maximum for most draws: a draw of 0.9 lowers it
                // only to about 86% of the maximum.
                emissiveAmplitudeMax = ambientIntensity * (float)Math.Pow(Rand.NextDouble(), 0.25) + 0.01f;
                emissiveAmplitudeMin = MathHelper.Lerp(emissiveAmplitudeMax, 0.175f * emissiveAmplitudeMax, (float)Math.Pow(Rand.NextDouble(), 17));

                // The vertical extent reserved for the body comes from the planet's rotation and
                // from the moon's tilt matrix combined with it.
                Matrix rotOnlyMat = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
                Matrix ringMat = Matrix.CreateFromYawPitchRoll(atmosphereYRatio, atmosphereXRatio, 0f);
                ringMat = Matrix.Multiply(rotOnlyMat, ringMat);
                //while this is radius based, the SurfaceArea calculation for textures is a sphere surface area calculation and doesn't assume a flat render size
                Vector3 scaledRight = ringMat.Right * atmosphereScaleHeight;
                Vector3 scaledUp = ringMat.Up * atmosphereScaleDepth;
                // r is the radius times the largest of 1, the ring's vertical reach and the moon
                // envelope's vertical reach; with no ring or moon r equals the radius, and with
                // ring ratio 1.5 and zero X angle, where Up.Y is 1, r is 1.5 times the radius.
                float r = radius * Math.Max(Math.Max(1f, ringOuterRadiusRatio * Math.Max(Math.Abs(rotOnlyMat.Right.Y), Math.Abs(rotOnlyMat.Up.Y))), atmosphereRatio * Math.Max(Math.Abs(scaledRight.Y), Math.Abs(scaledUp.Y)) + atmosphereDensity + (emissiveRatio - 1f) * atmosphereDensity); 
                
                // Stepping r before and after placing puts the position in the middle of its 2r
                // slot.
                curY -= r;
                RectangleF sideBounds = new RectangleF();
                // curY is negative here, so bound shrinks the map rectangle inward by |curY| *
                // fovScale on each side: map X 0..1000, curY -200 and fovScale 1 give an X range
                // of 200..800.
                float bound = curY * fovScale;
                sideBounds.Position.X = mapRect.Position.X - bound;
                sideBounds.Position.Y = mapRect.Position.Y - bound;
                sideBounds.Size.X = mapRect.Size.X + 2f * bound;
                sideBounds.Size.Y = mapRect.Size.Y + 2f * bound;
                // The rectangle's X becomes world X and its Y becomes world Z; world Y is the
                // depth cursor.
                Vector3 pos = new Vector3(MathHelper.Lerp(sideBounds.Position.X, sideBounds.Position.X + sideBounds.Size.X, (float)Rand.NextDouble()), curY,MathHelper.Lerp(sideBounds.Position.Y, sideBounds.Position.Y + sideBounds.Size.Y, (float)Rand.NextDouble()));
                curY -= r;

                Planet planet = new Planet(pos, rotation, ambientIntensity, radius, ringInnerRadiusRatio, ringOuterRadiusRatio);

                // Measures the planet's projected area and also stores its projected depth on it,
                // which the radius adjustment below needs.
                GetSatelliteTextureDimensions(planet, out ScreenSpaceSurfaceArea, out ScreenRadius);

                // A body larger than the remaining budget is shrunk so its area matches the budget
                // exactly; the ring inner radius is recomputed from the new radius.
                if (ScreenSpaceSurfaceArea > AvailableSurfaceArea)
                {
                    ScreenSpaceSurfaceArea = AvailableSurfaceArea;
                    SetPlanetRadiusBasedOnSurfaceArea(planet, AvailableSurfaceArea);
                    planet.RingInnerRadius = planet.Radius * planet.RingInnerRadiusRatio;
                }

                AvailableSurfaceArea -= ScreenSpaceSurfaceArea;
                Planets.Add(planet);

                // Zero can only result from the clamp above, since subtracting the budget from
                // itself gives exactly 0; the gap is still added, and any moon and remaining
                // planets are skipped.
                if (AvailableSurfaceArea == 0f)
                {
                    curY -= MathHelper.Lerp(1000f, 75000f, (float)Math.Pow(Rand.NextDouble(), 0.5));
                    break;
                }

                if (atmosphereDensity != 0f)
                {
                    // The moon orbits the planet just created, at a random angle from 0 to 2π, and
                    // is charged against the same budget.
                    Moon moon = new Moon(planet, atmosphereDensity, atmosphereXRatio, atmosphereYRatio, atmosphereRatio, atmosphereScaleHeight, atmosphereScaleDepth, MathHelper.TwoPi * (float)Rand.NextDouble(), emissiveAmplitudeMin, emissiveAmplitudeMax, emissiveDistance, emissiveRatio);

                    GetSatelliteTextureDimensions(moon, out ScreenSpaceSurfaceArea, out ScreenRadius);

                    if (ScreenSpaceSurfaceArea > AvailableSurfaceArea)
                    {
                        ScreenSpaceSurfaceArea = AvailableSurfaceArea;
                        SetPlanetRadiusBasedOnSurfaceArea(moon, AvailableSurfaceArea);
                        moon.RingInnerRadius = moon.Radius * moon.RingInnerRadiusRatio;
                    }

                    AvailableSurfaceArea -= ScreenSpaceSurfaceArea;
                    Planets.Add(moon);
                    if (AvailableSurfaceArea == 0f)
                    {
                        curY -= MathHelper.Lerp(1000f, 75000f, (float)Math.Pow(Rand.NextDouble(), 0.5));
                        break;
                    }
                }
                // The gap between slots ranges from 1000 to 75000, and the square root pushes it
                // toward the far end.
                curY -= MathHelper.Lerp(1000f, 75000f, (float)Math.Pow(Rand.NextDouble(), 0.5));
                // Called between expensive steps, here and throughout the texture generators.
                NetManager.PingUpdate();
            }

            // The star starts at the origin only so CreateRandomStar can be given it; its real
            // position is set below.
            ActiveStar = new Star(Vector3.Zero, MathHelper.Lerp(MinStarRadius, MaxStarRadius, (float)Rand.NextDouble())); ;
            // Depth lies between one to three star radii below the last slot and the far limit:
            // curY -50000, radius 40000 and a first draw of 0.5 give -130000; the far end is
            // -710000, and a second draw of 0.25 gives -275000.
            curY = MathHelper.Lerp(curY - ((ActiveStar.Radius) * (1f + 2f * (float)Rand.NextDouble())), -750000f + ActiveStar.Radius, (float)Rand.NextDouble());
            RectangleF renderArea = new RectangleF();
            // Same inward shrink as for the planets, using the star's depth.
            float diameter = curY * fovScale;
            renderArea.Position.X = mapRect.Position.X - diameter;
            renderArea.Position.Y = mapRect.Position.Y - diameter;
            renderArea.Size.X = mapRect.Size.X + 2f * diameter;
            renderArea.Size.Y = mapRect.Size.Y + 2f * diameter;
            Vector3 sunPos = new Vector3(MathHelper.Lerp(renderArea.Position.X, renderArea.Position.X + renderArea.Size.X, (float)Rand.NextDouble()), curY, MathHelper.Lerp(renderArea.Position.Y, renderArea.Position.Y + renderArea.Size.Y, (float)Rand.NextDouble()));
            sunPos.Y = Math.Min(sunPos.Y, 375000f - ActiveStar.Radius);
            ActiveStar.Position = sunPos;
            // May move the star deeper to cap its screen size, and derives colour and noise
            // settings from that size.
            CreateRandomStar(ActiveStar);

            // BaseEntityLightColor is captured right after this and before either multiplier, so
            // later scaling stays relative to the unscaled colour.
            ActiveStar.SetEntityLighting(MathUtil.RandProceduralCreationFloat(0.175f,1f,0.35f));
            BaseEntityLightColor = ActiveStar.EntityLightColor;
            NetManager.PingUpdate();

            // God rays, drawing the star and RemoveBadlyPlacedPlanets all depend on this branch,
            // because that method tests GodRayEnabled.
            if (sunInBackground)
            {
                PostProcessManager.GodRayEnabled = true;
                MultiplyEntityLighting(SunInBGLightIntensityMultiplier);
                ActiveStar.ShouldDraw = true;
                WaterPlanetCloudBumpMultiplier = 1f;
                WaterPlanetSpecularMultiplier = 1f;
                WaterPlanetOceanBumpMultiplier = 1f;
                WaterPlanetLandBumpMultiplier = 1f;
            }
            else
            {
                // With no visible sun, the star is mirrored to positive Y and pushed 15 times
                // further out in X and Z; the planet light directions computed later use this
                // moved position.
                ActiveStar.Position.Y *= -1f;
                ActiveStar.Position.X *= 15f;
                ActiveStar.Position.Z *= 15f;
                PostProcessManager.GodRayEnabled = false;
                MultiplyEntityLighting(SunLightIntensityMultiplier);
                ActiveStar.ShouldDraw = false;
                WaterPlanetSpecularMultiplier = 0.625f;
                WaterPlanetCloudBumpMultiplier = DefaultMasterTextureResolutionMultiplier;
                WaterPlanetOceanBumpMultiplier = 0.55f;
                WaterPlanetLandBumpMultiplier = 0.395f;

                // Five in six of these levels get a nebula here.
                if (Rand.NextDouble() > 1.0 / 6.0)
                {
                    NebulaManager.CreateNebula();
                }
            }

            // Picks each body's surface type from its size with ±0.1 jitter: radius 5000 gives
            // weight 0.6575 and a range of 0.5575 to 0.7575, so it becomes water or gas, never
            // terrestrial.
            for (int p = 0; p < Planets.Count; p++)
            {
                NetManager.PingUpdate();
                float randWeight = ((Planets[p].Radius - MinPlanetRadius) / (MaxPlanetRadius - MinPlanetRadius)) + (float)Rand.NextDouble() * AmbientMultiplier - 0.1f;

                if (randWeight > 0.6f)
                {
                    // When procedural backgrounds are off, stock textures from TextureManager are
                    // used and the planet loses its ring.
                    if (OptionsManager.ShouldGenerateBackgrounds)
                    {
                        CreateRandomGaseousPlanet(Planets[p]);                    
                    }
                    else
                    {
                        SimplePlanet(Planets[p], TextureManager.GasColor, TextureManager.GasSpec, new Vector3(0.425f, 0.4f, 0.35f), 0.5f, true);
                    }
                }
                else if (randWeight > 0.4f)
                {
                    if (OptionsManager.ShouldGenerateBackgrounds)
                    {
                        CreateRandomWaterPlanet(Planets[p]);
                       
                    }
                    else
                    {
                        SimplePlanet(Planets[p], TextureManager.WaterColor, TextureManager.WaterSpec, new Vector3(0.5f, 0.725f, 0.85f), 0.3f, false);
                    }
                }
                else
                {
                    if (OptionsManager.ShouldGenerateBackgrounds)
                    {
                        CreateRandomTerraPlanet(Planets[p]);                      
                    }
                    else
                    {
                        SimplePlanet(Planets[p], TextureManager.TerraColor, TextureManager.TerraSpec, new Vector3(0.5f, 0.475f, 0.45f), 0.1f, false);
                    }
                }
                // Only generated textures get mipmaps here.
                if (OptionsManager.ShouldGenerateBackgrounds)
                {
                    GeneratePlanetMipmaps(Planets[p]);
                }

                // Direction from the planet to the star, computed after the star has reached its
                // final position.
                Planets[p].LightDirection = SVector3.Normalize(ActiveStar.Position - Planets[p].Position);
            }

            float density = 1f;

            // The density value reaches both star batches and is halved when the sun is in the
            // background.
            if (sunInBackground)
            {
                density = 0.5f;
            }
            StarFieldBatch.CreateStars((int)MathUtil.RandProceduralCreationFloat(100, 5500f, 0.5f * density), new Vector4(MathUtil.RandProceduralCreationFloat(0.1f, 1f,3f), MathUtil.RandProceduralCreationFloat(AmbientMultiplier, 1f), MathUtil.RandProceduralCreationFloat(0.0f, 0.75f,10f), MathUtil.RandProceduralCreationFloat(0.0f, 0.5f, 24f)), 1f, 1f);

            SpaceSpeck3DManager.CreateSpaceSpecks((int)MathUtil.RandProceduralCreationFloat(600, 1200, 0.5f));

            // value above 0.8 implies it was above 0.5, so this nebula only appears in
            // sun-in-background levels; the other branch made its own earlier.
            if (value > 0.8f)
            {
                NebulaManager.CreateNebula();
            }
            StarFieldBatch.CreateStars((int)(MathUtil.RandProceduralCreationFloat(0, 5500f, density) * StarFieldDensity * MissionManager.CurrentMission.StarDensity), new Vector4(MathUtil.RandProceduralCreationFloat(0.1f, 1f,3f), MathUtil.RandProceduralCreationFloat(AmbientMultiplier, 1f), MathUtil.RandProceduralCreationFloat(0.0f, 0.75f,10f), MathUtil.RandProceduralCreationFloat(0.0f, 0.5f, 24f)), 1f, 1f);

            // Runs after all textures are generated but before caching, so removed planets are
            // disposed without being cached.
            RemoveBadlyPlacedPlanets();

            // Full collections run on both sides of the caching step, after the intermediate
            // textures built above have gone out of reach here.
            System.GC.Collect();
            if (OptionsManager.ShouldGenerateBackgrounds)
            {
                for (int p = 0; p < Planets.Count; p++)
                {
                    Planets[p].CacheTextures();
                }            

                NebulaManager.CacheTextures();
            }

            System.GC.Collect();

            // Set only after everything has been built.
            BackgroundCreated = true;

            // Puts drawing back on the back buffer, cleared to black, and resets the shared
            // sampler states after the generation passes.
            ClientManager.Device.SetRenderTarget(null);
            ClientManager.Device.Clear(Color.Black);
            PostProcessManager.ResetSamplerStates();  
      
        }

        /// <summary>
        /// Sizes a star by its projected radius and derives brightness, hue, saturation and noise
        /// settings from that size, so larger on-screen stars get fewer brightness and more detail.
        /// </summary>
        public static void CreateRandomStar(Star star)
        {
            
            // Projects the point (radius, Y) through the default view-projection and divides by W;
            // the XY length times 1.7777778 is taken as the on-screen radius.
            Vector4 pos = Vector4.Transform(new Vector4(star.Radius, star.Position.Y, 0, 1),CameraManager.DefaultViewProjection);
            pos = pos / pos.W;
            float radius = (new Vector2(pos.X, pos.Y)).Length() * 1.7777778f;
            const float max = MaxStarScreenRadius * 1.7777778f;
            if (radius > max)
            {                
                Matrix mat = CameraManager.DefaultViewProjection;
                // Solves X/W = max for Y: with X = M11·R + M21·Y + M41 and W = M14·R + M24·Y +
                // M44, Y = (max·(M14·R + M44) − M11·R − M41) / (M21 − max·M24).
                star.Position.Y = (max * (mat.M14 * star.Radius + mat.M44) - mat.M11 * star.Radius - mat.M41) / (mat.M21 - max * mat.M24);
                radius = max;
            }
            // intensity grows with screen size and saturates at a radius of about 0.274; a capped
            // star at 0.2222 gives 0.811 and inverse 0.189.
            float intensity = Math.Min(1f, radius * 3.65f);
            float inverse = 1f - intensity;
            star.Intensity = MathHelper.Lerp(0.7225f, 0.9775f, inverse);
            star.Color = DrawUtil.HSVToRGB(new Vector3(StarHues[Rand.Next(0, StarHues.Length)],MathHelper.Lerp(0.07685f, 0.3425f,intensity), MathHelper.Lerp(0.855f, 0.9825f,inverse)));
            star.CoronaInitialAmplitude = MathHelper.Lerp(0.725f, 1.0f, inverse);
            star.CoronaAmplitude = MathHelper.Lerp(1.75f, 2.5f, inverse);
            star.CoronaFrequency = MathHelper.Lerp(0.8f, 1.2f, intensity);
            star.CoronaGain = MathHelper.Lerp(0.65f, 0.825f, intensity);
            star.CoronaLacunarity = MathHelper.Lerp(1.9f, 2.1f, intensity);
            star.CoronaNoiseSpeed = MathHelper.Lerp(0.035f, 0.0715f, inverse);
            star.Gain = MathHelper.Lerp(0.45f, 0.575f, intensity);
            star.InitialAmplitude = MathHelper.Lerp(0.925f, 1.1f, inverse);
            star.InitialFrequency = MathHelper.Lerp(0.725f, 1.71f, intensity);
            star.Lacunarity = MathHelper.Lerp(1.925f, 2.1f, intensity);
            star.NoiseSpeed = MathHelper.Lerp(0.025f, 0.07f, inverse);                       
            // Octaves range from 2 to LargeStarQuality, rounded: quality 4 and intensity 0.811
            // give 3.62 + 0.5, truncated to 4.
            star.Octaves = (int)(MathHelper.Lerp(2,LargeStarQuality,intensity) + 0.5f);
            
            // Second argument is drawn from 0.185 to 0.35, and the fourth power skews it toward
            // 0.185.
            star.CoronaMesh = FlatRing.CreateHaloRing(180, MathHelper.Lerp(0.185f,0.35f,(float)Math.Pow(Rand.NextDouble(),4)),1f);
        }

        /// <summary>
        /// Draws colours and material values for a gas giant and passes them on; both colours share
        /// one tabled hue, and the max colour has lower saturation and higher value than the min
        /// colour.
        /// </summary>
        public static void CreateRandomGaseousPlanet(Planet planet)
        {          
            float hue = GaseousPlanetHues[Rand.Next(0, GaseousPlanetHues.Length)];
            float minSat = MathHelper.Lerp(0.175f, 0.625f, (float)Math.Pow(Rand.NextDouble(), 2.15F));
            float minVal = MathHelper.Lerp(0.4f, 0.8f, (float)Math.Pow(Rand.NextDouble(), 0.85F));
            Color primaryColorMin = new Color(DrawUtil.HSVToRGB(new Vector3(hue, minSat, minVal)));
            Color primaryColorMax = new Color(DrawUtil.HSVToRGB(new Vector3(hue, MathHelper.Lerp(minSat, 0f, (float)Math.Pow(Rand.NextDouble(), 1.5)), MathHelper.Lerp(minVal, 1f, (float)Math.Pow(Rand.NextDouble(), 2)))));
            float primaryColorRatio = MathHelper.Lerp(0.5f, 1.0f, (float)Math.Pow((float)Rand.NextDouble(), 0.45F));
            float specularIntensity = MathHelper.Lerp(0.125f, 0.275f, (float)Math.Pow(Rand.NextDouble(), 2));
            float specularPower = MathHelper.Lerp(0.12f, 0.275f, (float)Math.Pow(Rand.NextDouble(), 2));
            float atmosphereDensity = MathHelper.Lerp(0.35f, 0.75f , (float)Math.Pow(Rand.NextDouble(), 1.0f));

            CreateAndSetGaseousPlanetTextures(planet, primaryColorMin, primaryColorMax, primaryColorRatio, specularIntensity, specularPower, atmosphereDensity);
        }

        /// <summary>
        /// (2r − 1)^21 keeps its sign but stays near zero except near the ends, so sea level
        /// clusters at 0.315: a draw of 0.9 gives about 0.324, a draw of 1 gives 1.315, clamped to
        /// 1, and 0 gives -0.685.
        /// </summary>
        public static void CreateRandomWaterPlanet(Planet planet)
        {
            float sealevel = MathHelper.Clamp((float)Math.Pow((Rand.NextDouble() * 2.0 - 1), 21) + 0.315f, -1f, 1f);
            float sunLightIntensity = ActiveStar.Intensity;
            // Must run before the texture generator, which reads MaximumSunIntensityVCoord; it
            // also requires ActiveStar to be set for the intensity above.
            planet.CalculateMaximumSunIntesityVCoord();
            CreateAndSetWaterPlanetTextures(planet, sealevel, sunLightIntensity);
        }

        /// <summary>
        /// Draws every terrestrial parameter, emissive ones included, whether or not the 10%
        /// emissive chance passes, so the number of Rand draws does not depend on that outcome.
        /// </summary>
        public static void CreateRandomTerraPlanet(Planet planet)
        {
            float colorBump = MathHelper.Lerp(0.00135f,0.03735f,(float)Rand.NextDouble());
            float colorRidgeFreq = MathHelper.Lerp(0.55f,1.35f,(float)Rand.NextDouble());
            float colorRidgeDepth = MathHelper.Lerp(0.25f,1f,(float)Rand.NextDouble());
            float colorFBMFreq = MathHelper.Lerp(1f,2.5f,(float)Rand.NextDouble());
            float colorFBMDepth = MathHelper.Lerp(0.25f,1f,(float)Rand.NextDouble());
            Color lowColor = new Color(DrawUtil.HSVToRGB(new Vector3(360f * (float)Rand.NextDouble(), MathHelper.Lerp(0,0.315f,(float)Math.Pow(Rand.NextDouble(), 2.25)), MathHelper.Lerp(0, 0.495f, (float)Math.Pow(Rand.NextDouble(),2)))));
            lowColor.A = 1;
            Color highColor = new Color(DrawUtil.HSVToRGB(new Vector3(360f * (float)Rand.NextDouble(), MathHelper.Lerp(0, 0.315f, (float)Math.Pow(Rand.NextDouble(), 2.25)), MathHelper.Lerp(0.775f, 1f, (float)Math.Pow(Rand.NextDouble(), 0.45f)))));
            highColor.A = 1;
            float createrLFFreq = MathHelper.Lerp(0.25f, 1.5f, (float)Rand.NextDouble());
            float atmosphereDensity = (float)Math.Pow((float)Rand.NextDouble(), 0.25);
            float specIntensity = MathHelper.Lerp(0.15f, 0.65f, (float)Math.Pow((float)Rand.NextDouble(), 3));
            float specPower = MathHelper.Lerp(0.15f,0.5f,(float)Math.Pow(Rand.NextDouble(),2));
            float craterDepthMin = MathHelper.Lerp(0.175f,0.415f,(float)Math.Pow(Rand.NextDouble(),5));
            int craterCountMin = Rand.Next(1000,2750);
            int craterCountMax = Rand.Next(2750,6000);
            float craterSizeMin = MathHelper.Lerp(0.09f, 0.35f, (float)Rand.NextDouble());
            float craterSizeMax = MathHelper.Lerp(0.55f, 1f, (float)Math.Pow(Rand.NextDouble(), 0.5));
            float minSplatterIntesity = MathHelper.Lerp(1.01f, 1.04f, (float)Rand.NextDouble());
            float maxSplatterIntesity = MathHelper.Lerp(1.07f, 1.125f, (float)Rand.NextDouble());
            int splatterIntesityMin = Rand.Next(0,50);
            int splatterIntesityMax = Rand.Next(80,240);
            float colorContrast = MathHelper.Lerp(AmbientMultiplier, 0.5f, (float)Rand.NextDouble());
            float bumpRidgeFreq = MathHelper.Lerp(0.775f,1.2f,(float)Rand.NextDouble());
            float bumpRidgeDepth = MathHelper.Lerp(1.075f, 1.35f, (float)Rand.NextDouble());
            float bumpRidgeGain = MathHelper.Lerp(1.575f, 1.975f, (float)Rand.NextDouble());
            float emissiveRidgeFreq = MathHelper.Lerp(1.75f,3.75f,(float)Rand.NextDouble());
            float emissiveRidgeDepth = MathHelper.Lerp(-0.815f,-0.15f,(float)Math.Pow(Rand.NextDouble(),2.25));
            float emissiveRidgeGain = MathHelper.Lerp(0.4f, 0.725f, (float)Rand.NextDouble());
            bool hasEmissive = false;
            if (Rand.NextDouble() <= (0.1f))
            {
                hasEmissive = true;
            }
            float emissiveRidgePower = MathHelper.Lerp(1.75f,3.75f,(float)Math.Pow(Rand.NextDouble(),0.75));
            float emissiveFBMFreq = MathHelper.Lerp(1.65f, 3.15f, (float)Math.Pow(Rand.NextDouble(), 2));
            float emissiveFBMGain = MathHelper.Lerp(0.475f, 0.675f, (float)Rand.NextDouble());
            float emissiveFBMPower = MathHelper.Lerp(2f, 4f, (float)Rand.NextDouble());
            float emissiveSplatterIntensityMin = MathHelper.Lerp(1.35f, 2.75f, (float)Rand.NextDouble());
            float emissiveSplatterIntensityMax = MathHelper.Lerp(0.5f, 0.675f, (float)Rand.NextDouble());
            float emissiveSplatterSizeMin = MathHelper.Lerp(4.65f, 6.75f, (float)Math.Pow(Rand.NextDouble(), 0.5));
            int emissiveSplatterMin = Rand.Next(0, 20);
            int emissiveSplatterMax = Rand.Next(20, 120);
            float emissiveRidgeFrequency = MathHelper.Lerp(1.1f, 1.3f, (float)Math.Pow(Rand.NextDouble(), 2));
            float emissiveRidgeAmplitude = MathHelper.Lerp(1.65f, 2.2f, (float)Math.Pow(Rand.NextDouble(), 2));
            float emissiveSplatterScaleMin = MathHelper.Lerp(1.05f, 1.2f, (float)Math.Pow(Rand.NextDouble(), 2));
            float emissiveSplatterScaleMax = MathHelper.Lerp(1.535f, 1.95f, (float)Math.Pow(Rand.NextDouble(), 2));
            Color emissiveColor = new Color(DrawUtil.HSVToRGB(new Vector3(((float)Math.Pow(Rand.NextDouble(), 2)) * 360f, MathHelper.Lerp(0.35f, 0.9f, (float)Math.Pow(Rand.NextDouble(), 2)), MathHelper.Lerp(0.875f, 1.0f, (float)Math.Pow(Rand.NextDouble(), 0.25)))));

            // Arguments bind by position, and several local names differ from the parameter names
            // at the same position; for example the tenth, the local atmosphereDensity, fills
            // colorContrast, so read each value's use from the parameter it lands in.
            CreateAndSetTerrestrialTextures(planet, colorBump, colorRidgeFreq, colorRidgeDepth, colorFBMFreq, colorFBMDepth, lowColor, highColor, createrLFFreq, atmosphereDensity, specIntensity, specPower, craterDepthMin, craterCountMin, craterCountMax, craterSizeMin, craterSizeMax, minSplatterIntesity, maxSplatterIntesity, splatterIntesityMin, splatterIntesityMax, colorContrast, bumpRidgeFreq, bumpRidgeDepth, bumpRidgeGain, emissiveRidgeFreq, emissiveRidgeGain, emissiveRidgeDepth, hasEmissive, emissiveRidgePower, emissiveFBMFreq, emissiveFBMGain, emissiveFBMPower, emissiveSplatterIntensityMin, emissiveSplatterIntensityMax, emissiveSplatterSizeMin, emissiveSplatterMin, emissiveSplatterMax, emissiveRidgeFrequency, emissiveRidgeAmplitude, emissiveSplatterScaleMin, emissiveSplatterScaleMax, emissiveColor);
        }

        /// <summary>
        /// Builds the sphere mesh first, because the noise generators and FixSpherePoles draw onto
        /// planet.Sphere; the size is recomputed here because the radius may have been shrunk
        /// during layout.
        /// </summary>
        public static void CreateAndSetGaseousPlanetTextures(Planet planet, Color primaryColorMin, Color primaryColorMax, float primaryColorRatio, float specularIntensity, float specularPower, float atmosphereDensity)
        {
            GeneratePlanetSpherePrimitive(planet, true);
            int[] textureDimensions = GetSatelliteTextureDimensions(planet, out ScreenSpaceSurfaceArea, out ScreenRadius);

            int ringTextureSize = GetRingTextureResolution(planet);

            // Colour comes from a fluid pass fed with a hue gradient, whose height is capped at
            // 2048, and a blurred FBM map offset by 0.5.
            planet.ColorMap = Fluid2DManager.GenerateGaseousPlanetTexture("GaseousForce", textureDimensions[0],textureDimensions[1] , 50, 100, 40f, 210f, 3000f, 10000f, 45f, 190f, 500f, 800f, new Vector2(0.5f,0.5f), new Vector2(1f,0f),1f, ProceduralGradientGenerator.GenerateGradientTexture(1, Math.Min(textureDimensions[1], 2048), 60, 160, 20, 240, 0.1795f, 0.29275f, primaryColorMin, primaryColorMax, primaryColorRatio), PostProcessManager.BlurTexture(TMath.Add(SimplexNoiseGenerator.GenerateNoiseMap("FBM", PrimitiveManager.PlaneScreenSpace1x1, textureDimensions[0], textureDimensions[1], new Vector3(150f, 1f, 1f), MathUtil.GetRandomNoiseOffset(), 1f, 1f, 0.5f, 6, 2.092f, 0.5f), 0.5f), 2f));    
            NetManager.PingUpdate();
            planet.ColorMap = PostProcessManager.FixSpherePoles(
                planet.ColorMap,
                planet.Sphere);
            NetManager.PingUpdate();
            // Specular is turbulence raised to 0.15 times a desaturated copy of the colour map,
            // tinted with the intensity in RGB and the power in alpha, so the colour map must be
            // finished first.
            planet.SpecularMap = HeightMapManipulator.GenerateTintMap(
                TMath.Multiply(
                    TMath.Power(
                        SimplexNoiseGenerator.GenerateNoiseMap(
                            "Turbulence",
                            planet.Sphere,
                            textureDimensions[0], textureDimensions[1],
                            Vector3.One, MathUtil.GetRandomNoiseOffset(),
                            80f,
                            1f, 1f,
                            8,
                            2.01f, 0.5f), 0.15f),
                    TMath.Desaturate(planet.ColorMap, 0.25f)),
                    new Vector4(specularIntensity, specularIntensity, specularIntensity, specularPower));
            NetManager.PingUpdate();
            planet.SpecularMap = PostProcessManager.FixSpherePoles(
                planet.SpecularMap,
                planet.Sphere);
            NetManager.PingUpdate();
            // Gas giants get no normal map.
            planet.NormalMap = null;

            planet.AtmosphereDensity = atmosphereDensity;
            planet.AtmosphereColor = Color.Lerp(primaryColorMin, primaryColorMax, 0.5f).ToVector3();

            // Ring textures are built only when the planet has a ring mesh; the ring noise reuses
            // the planet's texture size.
            if (planet.Ring != null)
            {
                planet.RingColorMap = TMath.MultiplyAlpha(TMath.Desaturate(ProceduralGradientGenerator.GenerateAlphaGradientTexture(ringTextureSize, ringTextureSize, 60, 126, primaryColorMin, primaryColorMax, primaryColorRatio, 0f, 1f, 0.25f, 1.0f), 0.75f), TMath.Power(SimplexNoiseGenerator.GenerateNoiseMap("Turbulence", planet.Ring, textureDimensions[0], textureDimensions[1], Vector3.One, MathUtil.GetRandomNoiseOffset(), 20f, 1f, 1f, 8, 1.9435345f, 0.565f), 0.725f));
                NetManager.PingUpdate();
                planet.RingSpecularColor = Color.Lerp(primaryColorMin, primaryColorMax, (float)Rand.NextDouble()).ToVector3() ;
                planet.RingSpecularPower = MathHelper.Lerp(3f, 10f, (float)Rand.NextDouble());
            }
        }

        /// <summary>
        /// Builds a land and ocean world with clouds: a height map split at sea level gives a mask
        /// that chooses land or ocean colour, normals and specular, then the cloud layer is blended
        /// over all three.
        /// </summary>
        public static void CreateAndSetWaterPlanetTextures(Planet planet, float seaLevel, float sunIntesity)
        {
            GeneratePlanetSpherePrimitive(planet, false);

            // Cloud cover rises with sea level and sun intensity, ±0.1 jitter, clamped to 0..1:
            // sea 0.315 and sun 0.85 give 1.0313 × 0.85, about 0.877 before jitter.
            float cloudIntesity = MathHelper.Clamp((float)(Math.Pow(seaLevel, 3) + 1) * sunIntesity + ((float)(Rand.NextDouble() * 0.2f) - 0.1f), 0f, 1f);

            int[] textureDimensions = GetSatelliteTextureDimensions(planet, out ScreenSpaceSurfaceArea, out ScreenRadius);

            int xRes = textureDimensions[0];
            int yRes = textureDimensions[1];
            // Ratio of texture width to back-buffer width, so bump strength scales with texture
            // resolution.
            float noiseAmp = GetBumpMapMultiplier(xRes);

            int ringSize = GetRingTextureResolution(planet);                    
            Texture2D terrestrialRaw = SimplexNoiseGenerator.GenerateEarthLikeHeightMap(planet.Sphere, xRes,yRes, Vector3.One, MathUtil.GetRandomNoiseOffset(), 1f, 1f, 1f, 16, 1.9324248f, 0.625f);
            NetManager.PingUpdate();
            // Hard mask at sea level; the next step mixes a blurred and a sharp copy using
            // turbulence so coastlines vary in softness.
            Texture2D terrestrialThreshold = Threshold.HardThreshold(terrestrialRaw, seaLevel);
            NetManager.PingUpdate();
            terrestrialThreshold = PostProcessManager.CombineTextures(PostProcessManager.BlurTexture(terrestrialThreshold, 4f), terrestrialThreshold, SimplexNoiseGenerator.GenerateNoiseMap("Turbulence", planet.Sphere, xRes, yRes, Vector3.One, MathUtil.GetRandomNoiseOffset(), 1f, 1f, 1f, 10, 2.1324234f, 0.5f));
            NetManager.PingUpdate();
            Texture2D terrestrialColor = PostProcessManager.CombineTextures(HeightMapManipulator.GenerateTerrestrialColorMap(terrestrialRaw, seaLevel, sunIntesity, planet.MaximumSunIntensityVCoord, 1f, 1f, 0.1925f, 12, 2.0435345f, 0.515f), HeightMapManipulator.GenerateOceanColorMap(terrestrialRaw, seaLevel, sunIntesity, planet.MaximumSunIntensityVCoord, 8f, 1f, 0.1925f, 8, 1.934234f, 0.5f), terrestrialThreshold);
            NetManager.PingUpdate();
            Texture2D terrestrialNormal = PostProcessManager.CombineTextures(HeightMapManipulator.GenerateNormalMap(terrestrialRaw, 1f * noiseAmp * WaterPlanetLandBumpMultiplier), HeightMapManipulator.GenerateNormalMap(SimplexNoiseGenerator.GenerateSeaHeightMap(planet.Sphere, xRes, yRes, Vector3.One, MathUtil.GetRandomNoiseOffset(), 32f, 1f, 1f, 12, 1.94783f, 0.545f), 0.1215f * noiseAmp * WaterPlanetOceanBumpMultiplier), terrestrialThreshold);
            NetManager.PingUpdate();
            Texture2D terrestrialSpecular = PostProcessManager.CombineTextures(HeightMapManipulator.GenerateTerrestrialSpecularMap(terrestrialRaw, seaLevel, sunIntesity, planet.MaximumSunIntensityVCoord, 1f, 1f, 0.1925f, 8, 2.0435345f, 0.515f), TMath.Multiply(HeightMapManipulator.GenerateOceanSpecularMap(terrestrialRaw, seaLevel, sunIntesity, planet.MaximumSunIntensityVCoord, 8f, 1f, 0.1925f, 8, 1.934234f, 0.5f), TMath.Power(SimplexNoiseGenerator.GenerateNoiseMap("Turbulence", planet.Sphere, xRes, yRes, Vector3.One, MathUtil.GetRandomNoiseOffset(), 8f, 1f, 1f, 12, 2.0453f, 0.525f), 0.35f)), terrestrialThreshold);
            NetManager.PingUpdate();

            Texture2D clouds = TMath.GenerateConstantMap(xRes, yRes, 0f);
            NetManager.PingUpdate();           
            // Clouds are baked onto a blank map in two passes, hurricanes and then ordinary
            // clouds, whose count scales with cloud cover: 0.877 gives 1754 to 3069.
            clouds = ProjectionBaker.PlanetMultiProjectionBake(clouds,planet.Sphere, "hurricane", 6, 50, 3f, 1.195f, 1.475f, 0.75f, 1.625f, 2.775f, 2f);
            NetManager.PingUpdate();            
            clouds = ProjectionBaker.PlanetMultiProjectionBake(clouds,planet.Sphere, "clouds", (int)(2000 * cloudIntesity), (int)(3500 * cloudIntesity), 3f, 0.195f, 1.145f, 2f, 1.125f, 1.875f,2f);  
            NetManager.PingUpdate();
            // Blurred inverse clouds plus the clouds themselves; the surface colour and specular
            // are multiplied by this before the clouds are blended on top.
            Texture2D cloudOutline = TMath.Add(PostProcessManager.BlurTexture(TMath.Invert(clouds), 16), clouds);
            NetManager.PingUpdate();            
            terrestrialColor = TMath.Multiply(terrestrialColor, cloudOutline);
            NetManager.PingUpdate();            
            terrestrialSpecular = TMath.Multiply(terrestrialSpecular, cloudOutline);
            NetManager.PingUpdate();           
            Texture2D cloudNormals = HeightMapManipulator.GenerateNormalMap(clouds, 0.335f * noiseAmp*WaterPlanetCloudBumpMultiplier);
            NetManager.PingUpdate();
            Texture2D clouds2 = HeightMapManipulator.GenerateTintMap(clouds, new Vector4(10f, 10f, 10f, 1f));
            NetManager.PingUpdate();
            Texture2D cloudsSpecular = HeightMapManipulator.GenerateTintMap(Threshold.PowerThreshold(SimplexNoiseGenerator.GenerateNoiseMap("Turbulence", planet.Sphere, xRes, yRes, Vector3.One, MathUtil.GetRandomNoiseOffset(), 32f, 1f, 1f, 12, 2.0943534f, 0.5f), 0.5f, 1f, 1f), new Vector4(1.5975f, 1.69925f, 1.82f, 0.225f));
            NetManager.PingUpdate();
            terrestrialColor = PostProcessManager.CombineTextures(terrestrialColor, clouds2, clouds);
            NetManager.PingUpdate();
            terrestrialNormal = PostProcessManager.CombineTextures(terrestrialNormal, cloudNormals, clouds);            
            NetManager.PingUpdate();
            terrestrialSpecular = PostProcessManager.CombineTextures(terrestrialSpecular, cloudsSpecular, clouds);
            NetManager.PingUpdate();
                        
            // Poles are fixed last, after all blending.
            planet.ColorMap = PostProcessManager.FixSpherePoles(terrestrialColor, planet.Sphere);
            
            NetManager.PingUpdate();
            
            planet.NormalMap = PostProcessManager.FixSpherePoles(terrestrialNormal, planet.Sphere);
            NetManager.PingUpdate();
            planet.SpecularMap = TMath.Multiply(PostProcessManager.FixSpherePoles(terrestrialSpecular, planet.Sphere),WaterPlanetSpecularMultiplier);
            NetManager.PingUpdate();
            
            
            // Sea 0.315 and sun 0.85 give 1.315 × 0.76625 × 0.825, about 0.831.
            planet.AtmosphereDensity = (seaLevel + 1) * (1f - sunIntesity * 0.275f) * 0.825f;
            planet.AtmosphereColor = new Vector3(0.415f,0.625f,0.825f);

            if (planet.Ring != null)
            {
                // Uses fixed pale blue colours, and the ring noise uses yRes for both dimensions.
                planet.RingColorMap = TMath.MultiplyAlpha(ProceduralGradientGenerator.GenerateAlphaGradientTexture(ringSize, ringSize, 60, 126, new Color(230,245,255), new Color(250,255,255), 0.75f, 0f, 1f, 0.25f, 1.0f), TMath.Power(SimplexNoiseGenerator.GenerateNoiseMap("Turbulence", planet.Ring, yRes, yRes, Vector3.One, MathUtil.GetRandomNoiseOffset(), 20f, 1f, 1f, 8, 1.9435345f, 0.565f), 0.725f));
                NetManager.PingUpdate();
                planet.RingSpecularColor = Color.Lerp(new Color(170,205,225), new Color(210,235,255), (float)Rand.NextDouble()).ToVector3();
                planet.RingSpecularPower = MathHelper.Lerp(3f, 7f, (float)Rand.NextDouble());
            }
        }

        /// <summary>
        /// Builds terrain from layered noise: a colour height field, crater-baked normals,
        /// splatter-baked colour tinted between two colours, specular derived from that colour and
        /// an optional emissive map, each with poles fixed.
        /// </summary>
        public static void CreateAndSetTerrestrialTextures(Planet planet, float colorBumpiness, float colorRidgeFrequency, float colorRidgeDepth, float colorFBMFrequency, float colorFBMDepth, Color lowTint, Color highTint, float colorLowFBMFrequency, float colorContrast, float specularIntensity, float specularPower, float atmosphereDensity, int minCraters, int maxCraters, float minCraterDepth, float maxCraterDepth, float minCraterSize, float maxCraterSize, int minSplatters, int maxSplatters, float minSplatterIntesity, float maxSplatterIntensity, float minSplatterSize, float maxSplatterSize, float bumpRidgeFrequency, float bumpRidgeGain, float bumpRidgeDepth, bool hasEmissive, float emissiveRidgeFrequency, float emissiveRidgeAmplitude, float emissiveRidgeGain, float emissiveRidgePower, float emissiveFBMFrequency, float emissiveFBMGain, float emissiveFBMPower, int emissiveSplatterMin, int emissiveSplatterMax, float emissiveSplatterIntensityMin, float emissiveSplatterIntensityMax, float emissiveSplatterSizeMin, float emissiveSplatterSizeMax, Color emissiveColor)
        {
            GeneratePlanetSpherePrimitive(planet, false);
            int[] textureDimensions = GetSatelliteTextureDimensions(planet, out ScreenSpaceSurfaceArea, out ScreenRadius);

            int xRes = textureDimensions[0];
            int yRes = textureDimensions[1];

            int ringTextureSize = GetRingTextureResolution(planet);

            // Base colour field is turbulence raised to colorBumpiness minus 0.5; the ridge and
            // FBM layers below are subtracted only for positive depths.
            Texture2D colorInput = TMath.Subtract(TMath.Power(SimplexNoiseGenerator.GenerateNoiseMap("Turbulence", planet.Sphere, xRes, yRes, Vector3.One, MathUtil.GetRandomNoiseOffset(), 52f, 1f, 1f, 12, 2.16f, 0.675f), colorBumpiness), 0.5f);
            NetManager.PingUpdate();

            if (colorRidgeDepth > 0f)
            {
                colorInput = TMath.Subtract(colorInput, TMath.Power(SimplexNoiseGenerator.GenerateNoiseMap("Ridge", planet.Sphere, xRes, yRes, Vector3.One, MathUtil.GetRandomNoiseOffset(), colorRidgeFrequency, 1f, colorRidgeDepth, 24, 2.04435f, 0.625f), 1f));
                NetManager.PingUpdate();
            }

            if (colorFBMDepth > 0f)
            {
                colorInput = TMath.Subtract(colorInput, SimplexNoiseGenerator.GenerateNoiseMap("FBM", planet.Sphere, xRes, yRes, Vector3.One, MathUtil.GetRandomNoiseOffset(), colorFBMFrequency, 1f, colorFBMDepth, 24, 2.094f, 0.625f));
                NetManager.PingUpdate();
            }

            // Normal strength is the square root of the bump multiplier times max(725 / radius,
            // 1): radius 362.5 doubles it, and radii from 725 up leave it unscaled.
            planet.NormalMap = HeightMapManipulator.GenerateNormalMap(
                TMath.Add(
                    ProjectionBaker.PlanetMultiProjectionBake(
                        TMath.Power(
                            TMath.Add(
                                SimplexNoiseGenerator.GenerateNoiseMap(
                                    "Turbulence", 
                                    planet.Sphere, 
                                    xRes, yRes, 
                                    Vector3.One, 
                                    MathUtil.GetRandomNoiseOffset(), 
                                    12f,
                                    1f, 0.5f,
                                    16,
                                    2.113f, 0.725f),
                                0.5f),
                            0.245f),
                        planet.Sphere,
                        "smallCrater",
                        minCraters, maxCraters,
                        1f,
                        minCraterDepth, maxCraterDepth,
                        1f,
                        minCraterSize, maxCraterSize,
                        2.0f),
                    TMath.Power(
                        SimplexNoiseGenerator.GenerateNoiseMap(
                            "Ridge",
                            planet.Sphere,
                            xRes, yRes,
                            Vector3.One, MathUtil.GetRandomNoiseOffset(),
                            bumpRidgeFrequency,
                            1f, bumpRidgeDepth,
                            18,
                            2.01f, bumpRidgeGain),
                        3f)),
                (float)Math.Pow(GetBumpMapMultiplier(xRes),0.5) * Math.Max(725f/planet.Radius,1f));

            NetManager.PingUpdate();

            planet.NormalMap = PostProcessManager.FixSpherePoles(
                planet.NormalMap,
                planet.Sphere);
            NetManager.PingUpdate();

            // Colour value is (FBM + 0.5) times (tinted colour field + turbulence), baked with
            // splatters, then raised to colorContrast.
            Texture2D color = TMath.Power(
                        ProjectionBaker.PlanetMultiProjectionBake(
                            TMath.Multiply(TMath.Add(
                                SimplexNoiseGenerator.GenerateNoiseMap(
                                    "FBM", 
                                    planet.Sphere, 
                                    xRes, yRes, 
                                    Vector3.One, 
                                    MathUtil.GetRandomNoiseOffset(), 
                                    colorLowFBMFrequency,
                                    1f, 0.5f,
                                    24,
                                    2.094f, 0.625f), 
                                0.5f),
                                TMath.Add(
                                    HeightMapManipulator.GenerateTintMap(colorInput, Vector4.One),
                                    SimplexNoiseGenerator.GenerateNoiseMap(
                                        "Turbulence",
                                        planet.Sphere, xRes, yRes,
                                        Vector3.One, 
                                        MathUtil.GetRandomNoiseOffset(),
                                        1f,
                                        1f, 0.55f,
                                        24,
                                        2.01f, 0.625f))),
                            planet.Sphere,
                            "splatter",
                            minSplatters, maxSplatters,
                            1f,
                            minSplatterIntesity, maxSplatterIntensity,
                            0.45f,
                            minSplatterSize, maxSplatterSize,
                            1f),
                    colorContrast);
            NetManager.PingUpdate();
            
            planet.ColorMap = HeightMapManipulator.LerpColorMap(
                color,
                lowTint,
                highTint);
            NetManager.PingUpdate();

            planet.ColorMap = PostProcessManager.FixSpherePoles(
                planet.ColorMap,
                planet.Sphere);
            NetManager.PingUpdate();

            // Reads planet.ColorMap, so it must follow the colour and pole steps; the result is
            // raised to 1 − specularIntensity and then tinted.
            planet.SpecularMap = HeightMapManipulator.GenerateTintMap(
                    TMath.Power(
                        TMath.Multiply(
                            TMath.Add(
                                SimplexNoiseGenerator.GenerateNoiseMap(
                                    "Turbulence",
                                    planet.Sphere,
                                    xRes, yRes, 
                                    Vector3.One, 
                                    MathUtil.GetRandomNoiseOffset(),
                                    60f, 
                                    1f, 0.5f,
                                    12,
                                    2.16f, 0.525f), 
                                0.5f),
                            TMath.Power((
                                TMath.Desaturate(planet.ColorMap,1.35f)), 0.25f)),
                        1f - specularIntensity),
                    new Vector4(specularIntensity, specularIntensity, specularIntensity, specularPower));
            NetManager.PingUpdate();

            planet.SpecularMap = PostProcessManager.FixSpherePoles(
                planet.SpecularMap,
                planet.Sphere);
            NetManager.PingUpdate();

            // Emissive is ridge noise to emissiveRidgePower times (FBM + 0.5) to emissiveFBMPower,
            // splatter-baked, mapped from opaque black to emissiveColor, then blurred.
            if (hasEmissive)
            {
                planet.EmissiveMap = PostProcessManager.BlurTexture(HeightMapManipulator.SplineColorMap(
                ProjectionBaker.PlanetMultiProjectionBake(
                TMath.Multiply(
                    TMath.Power(
                        SimplexNoiseGenerator.GenerateNoiseMap(
                            "Ridge", 
                            planet.Sphere,
                            xRes, yRes,
                            Vector3.One,
                            MathUtil.GetRandomNoiseOffset(), 
                            emissiveRidgeFrequency,
                            1f, emissiveRidgeAmplitude,
                            16,
                            2.01f, emissiveRidgeGain),
                        emissiveRidgePower),
                    TMath.Power(
                        TMath.Add(
                            SimplexNoiseGenerator.GenerateNoiseMap(
                                "FBM",
                                planet.Sphere, xRes, yRes,
                                Vector3.One, 
                                MathUtil.GetRandomNoiseOffset(),
                                emissiveFBMFrequency,
                                1f, 0.5f,
                                16,
                                2.01f, emissiveFBMGain), 
                            0.5f),
                        emissiveFBMPower)),
                        planet.Sphere,
                        "splatter",
                        emissiveSplatterMin, emissiveSplatterMax,
                        0.75f,
                        emissiveSplatterIntensityMin, emissiveSplatterIntensityMax,
                        0.5f,
                        emissiveSplatterSizeMin, emissiveSplatterSizeMax,
                        4.0f),
                    new Color(0, 0, 0, 0xff),                    
                    emissiveColor),
                0.5f);

                NetManager.PingUpdate();

                planet.EmissiveMap = PostProcessManager.FixSpherePoles(planet.EmissiveMap, planet.Sphere);
                NetManager.PingUpdate();
            }

            
            // The atmosphere uses the high tint and the value passed in the atmosphereDensity
            // position.
            planet.AtmosphereColor = highTint.ToVector3();
            planet.AtmosphereDensity = atmosphereDensity;
            if (planet.Ring != null)
            {
                planet.RingColorMap = TMath.MultiplyAlpha(TMath.Desaturate(ProceduralGradientGenerator.GenerateAlphaGradientTexture(ringTextureSize, ringTextureSize, 60, 126, highTint, Color.Lerp(highTint, Color.White, (float)Rand.NextDouble()), (1f - (colorContrast * 0.45f)) * (float)Math.Pow(Rand.NextDouble() * 0.8 + 0.2, 0.25), 0f, 1f, 0.25f, 1.0f), 0.75f), TMath.Power(SimplexNoiseGenerator.GenerateNoiseMap("Turbulence", planet.Ring, yRes, yRes, Vector3.One, MathUtil.GetRandomNoiseOffset(), 20f, 1f, 1f, 8, 1.9435345f, 0.565f), 0.725f));
                NetManager.PingUpdate();
                planet.RingSpecularColor = Color.Lerp(lowTint, highTint, (float)Math.Pow(Rand.NextDouble(), (double)(colorContrast*0.25f))).ToVector3();
                planet.RingSpecularPower = MathHelper.Lerp(specularPower * 10f, specularPower *30f, (float)Rand.NextDouble());
                
            }  
        }

        /// <summary>
        /// Requires ActiveStar to be set by a finished CreateLevel; resetting the flag lets the
        /// next CreateLevel build again.
        /// </summary>
        public static void Unload()
        {
            // Walks backward so RemoveAt does not shift entries that have not been visited yet.
            for (int p = Planets.Count - 1; p >= 0; p--)
            {
                Planets[p].Dispose();
                Planets.RemoveAt(p);
            }

            PostProcessManager.GodRayEnabled = false;
            ActiveStar.Dispose();
            ActiveStar = null;
            BackgroundCreated = false;
        }

        /// <summary>
        /// Order follows the Planets list, so each moon updates right after its planet.
        /// </summary>
        public static void Update()
        {
            for (int p = 0; p < Planets.Count; p++)
            {
                Planets[p].Update();
            }
        }

        /// <summary>
        /// Draws the corona before the star body.
        /// </summary>
        public static void DrawStar()
        {
            if (ActiveStar != null)
            {
                ActiveStar.DrawCorona();
                ActiveStar.Draw();
            }
        }

        /// <summary>
        /// The four draw passes each cover every body in list order; the caller decides the order
        /// of the passes.
        /// </summary>
        public static void DrawPlanetDepths()
        {
            for (int p = 0; p < Planets.Count; p++)
            {
                Planets[p].DrawDepth();
            }
        }

        public static void DrawPlanets()
        {
            for (int p = 0; p < Planets.Count; p++)
            {
                Planets[p].Draw();
            }
        }

        public static void DrawPlanetHalos()
        {
            for (int p = 0; p < Planets.Count; p++)
            {
                Planets[p].DrawHalo();
            }
        }

        public static void DrawPlanetRings()
        {
            for (int p = 0; p < Planets.Count; p++)
            {
                Planets[p].DrawRing();
            }
        }

        /// <summary>
        /// Returns texture width and height for a body from its projected size, writes its area and
        /// radius to the out parameters, and stores its clip depth on the planet for
        /// SetPlanetRadiusBasedOnSurfaceArea.
        /// </summary>
        public static int[] GetSatelliteTextureDimensions(Planet planet, out float screenSpaceSurfaceArea, out float screenRadius)
        {
            Vector4 pos = Vector4.Transform(new Vector4(planet.Radius, planet.Position.Y, 0, 1), CameraManager.DefaultViewProjection);
            pos = pos / pos.W;
            // Uses only projected X, unlike the other size helpers, which take the XY length.
            screenRadius = pos.X * 1.7777778f;
                        
            planet.ScreenSpaceZPosition = pos.Z;      
            
            // Width is the projected circumference in pixels times the quality multiplier: screen
            // radius 0.1, average resolution 1000 and 0.425 give 267.04, rounded to 267 and then
            // raised to 268; the height, 133.52, becomes 136.
            float xRes = 2f * (float)Math.PI * screenRadius * ClientManager.AverageResolution * TextureResolutionMultiplier;
            if (xRes > MaxResolution)
            {
                xRes = MaxResolution;
            }
            float yRes = xRes * 0.5f;

            int xResInt = (int)(xRes + 0.5f);
            int yResInt = (int)(yRes + 0.5f);

            // Both sizes are rounded up to a multiple of 4.
            if (xResInt % 4 != 0)
            {
                xResInt += 4 - (xResInt % 4);
            }

            if (yResInt % 4 != 0)
            {
                yResInt += 4 - (yResInt % 4);
            }
                       
            // Area is half the squared projected circumference: screen radius 0.1 gives 0.6283² ×
            // 0.5, about 0.1974; this is the quantity charged against the budget.
            screenSpaceSurfaceArea = (float)Math.Pow(2f * (float)Math.PI * screenRadius, 2) * 0.5f;




            return new int[] {xResInt, yResInt};
        }

        /// <summary>
        /// Inverts the area formula above and unprojects it to a world radius; the planet's
        /// ScreenSpaceZPosition must come from an earlier GetSatelliteTextureDimensions call on it.
        /// </summary>
        public static void SetPlanetRadiusBasedOnSurfaceArea(Planet planet, float surfaceArea)
        {
            // From area = 2π²s², s = √(area / 2π²): 0.1974 gives s = 0.1, matching the example
            // above.
            float s = (float)Math.Sqrt(surfaceArea * (1f / (2f * (float)Math.PI * (float)Math.PI)));
            Vector4 clip1 = new Vector4(s, 0f, planet.ScreenSpaceZPosition, 1);
            Vector4 view = Vector4.Transform(clip1, Matrix.Invert(CameraManager.DefaultViewProjection));
            view.X = view.X / view.W;
            // The aspect factor applied when measuring is removed by multiplying by the inverse
            // aspect ratio.
            planet.Radius = (view.X * ClientManager.InverseDesiredAspectRatio);
        }

        /// <summary>
        /// Mesh detail grows with roughly the cube root of projected size: screen radius 0.125 and
        /// average resolution 1000 give 0.5 × 1000 × π / 42, about 37 rings and 56 segments.
        /// </summary>
        public static void GeneratePlanetSpherePrimitive(Planet planet, bool isGaseous)
        {
            Vector4 pos = Vector4.Transform(new Vector4(planet.Radius, planet.Position.Y, 0, 1), CameraManager.DefaultViewProjection);
            pos = pos / pos.W;
            float screenRadius = (new Vector2(pos.X, pos.Y)).Length();
            int setPointsOnCircle = (int)((Math.Pow(screenRadius, 0.333f) * ClientManager.AverageResolution * (float)Math.PI / 42) + 0.5);
            if (!isGaseous)
            {
                planet.Sphere = new SpherePrimitive(1, (int)(setPointsOnCircle * 1.5f + 0.5f), setPointsOnCircle, 1);
            }
            else
            {
                planet.Sphere = new SpherePrimitive(1, (int)(setPointsOnCircle * 1.5f + 0.5f), setPointsOnCircle);
            }
        }

        /// <summary>
        /// Sizes a square ring texture from the projected ring width, which is the bounding radius
        /// minus the inner radius, times back-buffer height and π, rounded up to a multiple of 4
        /// and clamped to 32..2048.
        /// </summary>
        public static int GetRingTextureResolution(Planet planet)
        {
            Vector4 pos = Vector4.Transform(new Vector4(planet.RingBoundingSphere.Radius - planet.RingInnerRadius, planet.Position.Y, 0f, 1f), CameraManager.DefaultViewProjection);
            pos = pos / pos.W;
            float screenRadius = (new Vector2(pos.X, pos.Y)).Length();
            float xRes = screenRadius * PostProcessManager.BackBufferTarget.Height * (float)Math.PI;
            int xResInt = (int)(xRes + 0.5f);
            if (xResInt % 4 != 0)
            {
                xResInt += 4 - (xResInt % 4);
            }

            xResInt = (int)MathHelper.Clamp(xResInt, 32, 2048);

            return xResInt;
        }

        /// <summary>
        /// A 2048-wide texture on a 1920-wide back buffer gives about 1.067.
        /// </summary>
        public static float GetBumpMapMultiplier(int xResolution)
        {
            return (float)xResolution / PostProcessManager.BackBufferTarget.Width;
        }

        /// <summary>
        /// Swaps each present texture for a mipmapped version; the ring map is handled only when
        /// the ring exists.
        /// </summary>
        public static void GeneratePlanetMipmaps(Planet planet)
        {
            if (planet.ColorMap != null)
            {
                planet.ColorMap = PostProcessManager.GenerateMipmaps(planet.ColorMap);
            }
            if (planet.SpecularMap != null)
            {
                planet.SpecularMap = PostProcessManager.GenerateMipmaps(planet.SpecularMap);
            }
            if (planet.NormalMap != null)
            {
                planet.NormalMap = PostProcessManager.GenerateMipmaps(planet.NormalMap);
            }
            if ((planet.Ring != null) && (planet.RingColorMap != null))
            {
                planet.RingColorMap = PostProcessManager.GenerateMipmaps(planet.RingColorMap);
            }
        }

        /// <summary>
        /// Intensity falls as projected size grows: screen radius 0.2 gives 0.2^0.435, about 0.497,
        /// so 0.365 + 0.635 × 0.503, about 0.685.
        /// </summary>
        public static void SetStarIntensityBasedOnScreenSpaceRadius(Star star)
        {
            Vector4 pos = Vector4.Transform(new Vector4(star.Radius, star.Position.Y, 0, 1), CameraManager.DefaultViewProjection);
            pos = pos / pos.W;
            float screenRadius = (new Vector2(pos.X, pos.Y)).Length();
            star.Intensity = MathHelper.Lerp(0.365f, 1f, MathHelper.Clamp(1f - (float)Math.Pow(screenRadius, 0.435), 0f, 1f));
        }

        /// <summary>
        /// Acts only when god rays are on, meaning the sun is in the background in CreateLevel; it
        /// disposes any body whose lowest point, Y minus radius, lies below the star's top.
        /// </summary>
        private static void RemoveBadlyPlacedPlanets()
        {
            if (PostProcessManager.GodRayEnabled)
            {
                float starscreenY = ActiveStar.Position.Y + ActiveStar.Radius;
                for (int p = Planets.Count - 1; p >= 0; p--)
                {
                    Planet planet = Planets[p];
                    if ((planet.Position.Y - planet.Radius) < starscreenY)
                    {
                        planet.Dispose();
                        Planets.RemoveAt(p);
                    }
                }
            }
        }

        public static void RemovePlanets()
        {
            for (int p = Planets.Count - 1; p >= 0; p--)
            {
                Planet planet = Planets[p];
                planet.Dispose();
                Planets.RemoveAt(p);
            }
        }

        /// <summary>
        /// Leaves ActiveStar and BackgroundCreated in place, so CreateLevel still returns early
        /// until Unload runs.
        /// </summary>
        public static void ClearBackground()
        {
            RemovePlanets();
            ActiveStar.ShouldDraw = false;
            PostProcessManager.GodRayEnabled = false;
            NebulaManager.Unload();
            StarFieldBatch.StarVertices = new VertexSpriteStar[0];
        }

        /// <summary>
        /// Assigns shared stock textures instead of generating them, and drops the ring so ring
        /// texturing and mipmapping are skipped for this body.
        /// </summary>
        public static void SimplePlanet(Planet planet , Texture2D color, Texture2D specular, Vector3 atmosphereTint, float atmosphereDensity, bool isGaseous = false)
        {
            GeneratePlanetSpherePrimitive(planet, isGaseous);
            planet.AtmosphereColor = atmosphereTint;
            planet.AtmosphereDensity = atmosphereDensity;
            planet.ColorMap = color;
            planet.SpecularMap = specular;
            planet.Ring = null;
        }

        /// <summary>
        /// Always scales from BaseEntityLightColor, so calls do not compound: 0.915 followed by
        /// 0.58 leaves 0.58 times the base.
        /// </summary>
        public static void MultiplyEntityLighting(float multiplier)
        {
            ActiveStar.EntityLightColor = BaseEntityLightColor * multiplier;
            ActiveStar.EntityAmbientLight = ActiveStar.EntityLightColor * AmbientMultiplier;

            UpdateSpriteTints();            
        }

        /// <summary>
        /// Recovers the current multiplier from the first positive base channel: base 0.8 with
        /// current 0.464 gives 0.58; it returns 1 when no base channel is positive.
        /// </summary>
        public static float GetLightIntensityMultiplier()
        {
            if (BaseEntityLightColor.X > 0)
            {
                return ActiveStar.EntityLightColor.X / BaseEntityLightColor.X;
            }
            if (BaseEntityLightColor.Y > 0)
            {
                return ActiveStar.EntityLightColor.Y / BaseEntityLightColor.Y;
            }
            if (BaseEntityLightColor.Z > 0)
            {
                return ActiveStar.EntityLightColor.Z / BaseEntityLightColor.Z;
            }

            return 1f;
        }

        /// <summary>
        /// Does not update BaseEntityLightColor, so a later MultiplyEntityLighting replaces this
        /// colour with the scaled base colour.
        /// </summary>
        public static void SetEntityLighting(Vector3 direction, Color color)
        {
            ActiveStar.EntityLightDirection = Vector3.Normalize(direction);
            ActiveStar.EntityLightColor = color.ToVector3();
            ActiveStar.EntityAmbientLight = ActiveStar.EntityLightColor * AmbientMultiplier;

            UpdateSpriteTints();
        }

        public static void UpdateSpriteTints()
        {
            // Tint is the light colour times |dot(direction, Up)|, so light from straight above
            // gives full colour and horizontal light gives black.
            SpriteLightTint = new Color(new Vector4(ActiveStar.EntityLightColor * (float)Math.Abs(Vector3.Dot(ActiveStar.EntityLightDirection, Vector3.Up)),1f));

            SpriteLightIntensityValue = (float)Math.Min(1f, DrawUtil.GetLuminance(SpriteLightTint));
            // Gray byte rounds the capped luminance: 0.5 gives 127.5 + 0.5, so 128.
            byte gray = (byte)(SpriteLightIntensityValue * 255f + 0.5f);
            SpriteLightIntensity = new Color((int)gray, (int)gray, (int)gray, 255);
        }
    }
}
