using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RingRunner.ContentGenerator
{
    /// <summary>
    /// Blank placeholders for every asset the game loads by name: 1x1 textures, one-triangle
    /// models, effects whose shaders draw nothing, and the game's own types written in the order
    /// their readers in CydeTia.ContentReaders read them.
    /// </summary>
    public static class Assets
    {
        const string R = Xnb.Content;

        // Folder, then the textures in it.
        static readonly string[] Textures =
        {
            @"Models\Hulls\Asteroids: asteroids_c asteroids_e",
            @"Models\Hulls\BigTop: color emissive",
            @"Models\Hulls\City: signs_c signs_e spaceCity_c spaceCity_e",
            @"Models\Hulls\Factory: factory_c factory_e",
            @"Models\Hulls\MOBA: color emissive",
            @"Models\Hulls\Management: color emissive",
            @"Models\Hulls\Rostrum: rostrum_c rostrum_e",
            @"Models\Hulls\Trailers: trailers_c trailers_e",
            @"Models\Hulls\Trash: trash_c",
            @"Models\Hulls\TrackSegments: raceTrack_c raceTrack_e",
            @"Models\Hulls\TrenchSegments: trenchRun_c trenchRun_e",
            @"Textures\Hanger: main",
            @"Textures\Images: shopBackground shopProjection solid splash_3B splash_Control titleScreen brainJarFocus dvorakBoard hallwayRender initialSurgery moonBrain neuron_c neuron_e qwertyBoard titleBack titleFront titleMid",
            @"Textures\Shader: ShieldColor ShieldNormal",
            @"Models\Hulls\Arena: kruegler_c kruegler_e",
        };

        static readonly string[] TextureCubes = { @"Textures\Hanger\envMap", @"Textures\Hanger\lumMap" };

        static readonly string[] Effects =
        {
            "Cone", "DistortionParticleBatch", "GameModel", "Halo", "HangerModel", "LineBatch", "Map", "Nebula",
            "ParticleBatch", "ParticleDepthBatch", "Planet", "Ring", "RostrumGrid", "Shield", "SimpleWireframe",
            "SpaceSpeck3D", "Sprite3DBatch", "Sprite3DDepthBatch", "Sprite3DDistortionBatch", "Star", "StarField",
            "StealthModel", "UIRect", "UITexture", "UIWireframe", "VertexStream",
            @"PostProcesses\AlphaCombine", @"PostProcesses\BloomCombine", @"PostProcesses\BloomExtract",
            @"PostProcesses\FullScreenTexture", @"PostProcesses\GaussianBlur", @"PostProcesses\GodRayCombine",
            @"PostProcesses\GradientNoise", @"PostProcesses\LerpCombine", @"PostProcesses\RadialBlur",
            @"PostProcesses\ScreenDistortion", @"PostProcesses\Threshold",
            @"ProceduralTextures\AlphaCombinePoint", @"ProceduralTextures\AlphaGradient", @"ProceduralTextures\ColorSpot",
            @"ProceduralTextures\Fluid2D", @"ProceduralTextures\FullScreenPoint", @"ProceduralTextures\Gradient",
            @"ProceduralTextures\HQGaussianBlur", @"ProceduralTextures\HeightMapManipulator", @"ProceduralTextures\Math",
            @"ProceduralTextures\MultipleProjectionBake", @"ProceduralTextures\PointLightBatch",
            @"ProceduralTextures\RostrumTextures", @"ProceduralTextures\SimplexNoise",
        };

        // Every effect declares the union of the techniques and parameters the code names, the
        // technique names that reach Techniques[...] through parameters, fields and defaults too
        // (UIDynamicWireframe's, the SimplexNoise, Fluid2D, Cone and Nebula callers'). The
        // parameters the code sets with a float, int or vector are float4 vectors, which take each
        // of those values; arrays hold ArrayLength elements, as many as the longest array the code
        // sets (RostrumGridGPU's EMPositions and EMCharges: RostrumManager.MaxGridAccelerations).
        const int ArrayLength = 100;
        const string TechniqueNames = "Main Absolute Acceleration Add AddConstant Advection BlurHorizontal BlurVerticle Clamp CloudHeight Combine Constant ConstantVector Cosine Depth DepthZoomBlur Desaturate Divergence Double DoubleWave EMAccelerations EmissiveOnly EmissivePulse Explosion FBM Fresnel Full GaseousForce GodRay GodRayDepthScale Gradient GradientIncinerate GradientSubtract Grid Height HeightMap Horizontal Incinerate Invert Jacobi Lerp LightBlend MicroGravity Multiply MultiplyAlpha MultiplyConstant Noise Normal NormalShadow NormalizeTechnique Orb Outline Power PowerConstant PowerTechnique Ridge Rift SeaHeight SetAlpha Shadow Simple Sine Single SinglePassLightingWithScale SinglePassLightingWithScaleAndEmissiveTint Smooth SmoothShadow Solid Sonar Spline Spring Stroke Subtract Swirl TerraHeight ThresholdTechnique TintTechnique Turbulence TwoCombine Velocity Vertical Vorticity VorticityApply Wave Wavy Windows WindowsDepth WindowsDistort Wireframe Wrap ZoomBlur";
        const string TextureParameters = "AdditiveTexture BloomMap ColorMap DecalMap DepthMask DistortionMap EmissiveMap EnvMap GradientMap HeightMap LerpFromTexture LerpToTexture LumMap MainTexture Map NormalMap OriginalMap ParticleMap PermutationMap PrimaryMap ProjectileMap ResolvedScene Scene SceneMap SecondTexture SecondaryMap SpecularMap StarMap TertiaryMap Texture TextureWithAlphaInfo";
        const string MatrixParameters = "Rotation ScaleTransform Transform ViewProjection World";
        const string MatrixArrayParameters = "Rotations";
        const string VectorArrayParameters = "AlphaGradientStoppers EMCharges EMPositions GodRaySampleWeights GradientStoppers HitDirections Intensities LightColors LightPositions LightRadii PerpDirections SampleOffsets SampleWeights SpotDirections SpotPositions StopperLocations TexCoordData";
        const string VectorParameters = "AdditiveTint Alpha AlphaMultiplier AlphaPower AlphaPulseRangeOffset AmbientColor Amplitude AspectRatio AtmosphereColor AtmosphereDensity BlindAlphaRange BlindAlphaRangeInverseMinusOne BlindAmount BlindSpeed BloomIntensity BloomSaturation BloomThresholdPower BlurAmount Bumpiness CameraForward CameraPosition CameraUp Center CenterPoint ColorAdjust ColorPower ColorRepeat ColorSpeed ConeAngle Density Direction DistanceOffset DxScale EdgeFadePower EmissiveTint EndConeAngle Epsilon FadeDistanceReciprocal FadePower FlowSpeed FocalDirection FocalLength FocalPoint ForceDirection ForceFocalPoint ForceFrequency ForceMultiplier Frequency Gain GridSizeReciprocal HalfGridSize HalfResolution HeightMapTexelHeight HeightMapTexelWidth HighColor HighTint InitNoiseRadiusMultiplier InitialAmplitude InitialFrequency Intensity Lacunarity LerpAmount LifetimeRemainingRatio LightColor LightDirection LightPosition LineThickness LowColor LowTint Magnitude MaxAlpha MaxScaleReciprocal MaxSpecularPower MaxSunIntensityV MidColor MinAlpha Multiplier NDotL NoiseAlphaRange NoiseAlphaRangeInverseMinusOne NoiseAmount NoiseOffset NoiseScale NoiseShiftSpeed NoiseYSpeed Normal NormalRepeat NormalSpeed NumAlphaStoppers NumColorStoppers NumEMForces NumLights NumStoppers Octaves Offset OutlineColor PermutationMapHalfTexelSize PermutationMapTexelSize PhaseShift PixelOffset PlanetRadius Position PositionOffset Power Radius RandX RandY ReciprocalBeta ReciprocalResolution ReciprocalViscosity RelativeRippleMagnitude Resolution SatellitePosition SatelliteRadius Scale SceneIntensity SceneSaturation ScreenSpaceOffset ScreenSpacePositionOffset SeaLevelMod ShadowMin Shift SolidColor SpecularColor SpecularPower StealthAmount SunIntensity TanConeAngle TexelOffset TextureDimensions TextureOffset Thickness Threshold ThresholdPower Time TimeSmoothMultiplier TimeStep Tint Translation UV Variable Vector VelocityRatio WaveAlphaRange WaveAlphaRangeInverseMinusOne WaveAmount WaveSpeed XAspectRatioCorrection XAxis YAspectRatioCorrection YAxis YMaxReciprocal";

        // The folders of the player ships' hulls, which AutoEquip fills node by node.
        static readonly string[] PlayerShipFolders = { "Arsenal:", "Caster:", "Duo:", "Grappler:", "Spook:", "Superiority:" };

        // The archetype slots (EquipTypeManager's ids) that a player ship folder's hulls carry
        // besides the seven basic ones: the Fighters' Agile Drive, Advanced Heat Sink and Fixed
        // Cannon; the Grapplers' Mining Rig, Gravmag Platform and Kinetic Drive; the Casters'
        // Caster Drive, Mass Emitter and Dimensional Array; the Rogues' Cloak, Subterfuge Systems
        // and Gemini Array; the Arsenals' Advanced Weapons Bay, Heavy Weapons Platform and Pivot
        // Platform.
        static readonly Dictionary<string, int[]> ArchetypeSlots = new Dictionary<string, int[]>
        {
            { "Superiority:", new[] { 8, 9, 10 } }, { "Grappler:", new[] { 11, 12, 13 } }, { "Caster:", new[] { 14, 15, 16 } },
            { "Spook:", new[] { 17, 18, 19 } }, { "Arsenal:", new[] { 20, 21, 22 } },
        };

        // The slots of capacity 2: the auxiliary drive (a drive is an afterburner and a space
        // brake), the weapons bay and the Fighters' Agile Drive (a weapon and a supplementary
        // system; the Evasion Drive and a movement drive), and the Rogues' Subterfuge Systems and
        // Gemini Array, each holding two items (a deployed and an archetype decoy; a Gemini Beacon
        // builder and a consumer).
        static readonly int[] TwoCapacitySlots = { 2, 7, 8, 18, 19 };

        // Folder under Models\Hulls, then the hull names in it. The City "city_" and MOBA "moba_"
        // pieces are found by listing their folder, so one of each stands in for them.
        static readonly string[] Hulls =
        {
            "Arsenal: bandolier bicar bulldog carion darkStorm dsd flashArsenal kaeron pipework squareCannon strata",
            "Bases: largeBase largeBaseHub largeBaseRepulsor largeBaseShield outpost triBase triBaseHub",
            "Carriers: gunBoat heavyCarrier heavyShield sleekCarrier sleekShield",
            "BigTop: bigTop",
            "Caster: arrowCaster lancer legacy manta squid superCaster tricaster varius yCaster zephyr",
            "Drones: bull dronebee escapePod hapty hyperMessenger picoProbe saltShaker",
            "Duo: helion hydralance montAzul umbrageist wolfAngel",
            "Grappler: axe cube luciern quad scorpion snarl spider threeC viper wyveros",
            "MOBA: attachNodes collisions core gatling path sam tower moba_1",
            "Management: mBody mHead",
            "Misc: lighthouse spawnatron",
            "Rostrum: commandLevel launcher shield timeLevel",
            "Spook: clawSail eggSpook ghostWing krang scarab shai star stinger wingedSaucer",
            "Superiority: batwing eagle elise isosceles lupine mech mercury propeller rocket slideWing triHull trickTail",
            "TrashHog: hogTurret trashHog",
            "TrackSegments: platform cHardCorner cHardCornerBarrier cHook cNarrow cSimpleDiag cUBend cUBendNarrow sDiamond sDoubleBarrier sNarrow sSimple sSquare sStart sTri sUBend",
            "Utility: droneBay gravector laserDefenseRelay megaTurret plexCapacitor powerPlant scanner",
            "Turrets: caracol deluxe dual heavyTurret sleekTurret turret1 vortop",
            "WObject: wObject",
            "TrenchSegments: endPiece lWedge rWedge sSimple sTurret sTurret2 sTurret3 startPiece turret",
            "Trash: trash10_mix trash11_mix trash12_mix trash1_race trash2_base trash3_mix trash4_mix trash5_mix trash6_mix trash7_mix trash8_mix trash9_mix trash_TD",
            "City: tower city_1",
            "Asteroids: dense1 dense2 dense3 dense4 dense5 dense6 dense7 dense8 dense9 hermit sparse1 sparse2 sparse3 sparse4 sparse5 sparse6 sparse7 sparse8 sparse9 sparse10 thornaAdd thornaMain topa uAst1 uAst2 uAst3 uAst4 uAst5 uAst6 uAst7 uAst8 uAst9 uAst10 uAst11 uAst12 uAst13 uAst14",
            "Factory: dvorakMain factory1 factory2 factory3",
            "Stores: 6r 6r2 7r muckees pupuseria saltines skwellBurger",
            "Arena: arenaBase camera center dividers kingsBooth noSpikes spikes",
            "Trailers: airstream clamHouseBlue clamHouseRed cluster1 cluster2 factoryCluster1 factoryCluster2 factoryCluster3 houseBlue houseBrown houseWithGarageBlue houseWithGarageYellow hub1 hub2 saturnWheel shopCluster1 shopCluster2 shopCluster3 smallHouseBeige smallHouseGreen starshiner tetherPole tetherPole2",
        };

        // The models the code loads by name, besides those the world objects name (the model
        // argument of "new WObjectData", read from the source). The equipment wireframe folder and
        // the "coffin_", "tomb_", "shin_", "wall_" and "marq_" models are found by listing their
        // folder, so one of each stands in for them; the first wireframe is the default.
        const string SimpleModels = "aimCylinder crossHair grenade hammer heatCanister pBat powerUpRepair powerUpSpeed powerUpWeapons shield bigAst2 bigAst3 medAst1 medAst2 medAst3 smallAst1 smallAst2 coffin_1 tomb_1 shin_1 wall_1 marq_1 EquipWireframes\\default";

        // Every sheet holds one one-frame animation for each key the code names (in lookups, its
        // animation-name fields and arrays, and the UI themes), each identifier-like string literal
        // in the source folders given to WriteAll (so the keys passed straight to a control are
        // there too), each enum member name there (LoadScreen shows AbilityType names as icons),
        // and the fonts' glyph sequences: one frame for each character from 32 to 126.
        static readonly string[] SpriteSheets = { "SpriteSheet", "LineSheet", "UISheet", "PlanetDecalSheet" };
        const string AnimationKeys = "PowerUpHull PowerUpPlex PowerUpReload PowerUpShield alienFire arrows atmosphere attract beamEmitterNode binary carC carE circle circleFilled clusterBombCapsule clusterBombRocket cooldownReduction cross crossHair crossStroke damage darkEnergyTri darkEnergyTriCenter darkMatterOrb dashedLine electrical falcon fireLance flare friction glitter gradiant gradiantInverse gradient grapplerVet haste inky lensStreakDiag longbow mineLayer_c mineLayer_e mineSphere_c mineSphere_e mitigation notch orb overload photonStreaks plex radialGrad radialLineBuffAccent radialLineBuffMain reloadReticleInside repair resupply ring ringAnim rocketTopDown ruebot sage sageCircle sliderKnob smoke smokeBand smokeThick smokeWispy solid sparkle square starBig starMedium starSmall subrostrumParticleAnim swarm thornLines thornLinesTwirl timeLock totalReload trash whirl wpRing";
        const string FontKeys = "Tahoma_Normal_Normal_24 Tahoma_Normal_Normal_40";
        const int GlyphCount = 126 - 32 + 1;

        // Empty data files: each loader returns at once on an empty stream. The equipment names are
        // written from the code.
        static readonly string[] DataFiles =
        {
            "abilityNames", "equipmentWireframes", "hullNames",
            "BGSeeds", "MissionSeeds", "SelectedBGSeeds", "SelectedMissionSeeds",
        };

        // The master node items of the templates whose ships the code reads an ability from: the
        // scanner buoys' cone (AddScannerDifficultyLogic, the scanners' ForceAbilityActivation) and
        // the decoy projector's, by which ETargets.DecoyProjector finds the deployed projectors.
        static readonly Dictionary<string, string> TemplateEquipment = new Dictionary<string, string>
        {
            { "Scanner", "Scanner Buoy Cone" }, { "DecoyProjector", "Decoy Projector Ability" },
        };

        // The legacy names of the player ships (the hulls loaded before the first turret). Each
        // gets the "Tuned: Balance" template that DoOneTimeHullTemplateUnlocks looks up, with no
        // equipment or abilities.
        const string PlayerShips = "Mercury|Batwing|Elise|Isosceles|Lupine|Mech|Propeller|Rocket|Slide Wing|Trick Tail|Tri-Hull|Arrow|Lancer|Legacy|Manta|Squid|Super Caster|Tri|Varius|Y Caster|Zephyr|Bandolier|Bi-Car|Bulldog|Dark Storm|DSD|Flash|Kaeron|Pipework|Square Cannon|Strata|Claw Sail|Egg|Ghost|Krang|Scarab|Star|Stinger|Saucer|Shai|Eagle|Quad|Scorpion|Snarl|3c|Cube|Spider|Viper|Luciern|Wyveros|Axe|Carrion|Helion|Hydralance|Mont Azul|Wolf Angel|Umbrageist";

        public static void WriteAll(string root, params string[] sourceFolders)
        {
            StringBuilder source = new StringBuilder();
            foreach (string folder in sourceFolders)
            {
                foreach (string file in Directory.EnumerateFiles(folder, "*.cs", SearchOption.AllDirectories)) source.Append(File.ReadAllText(file));
            }
            string code = source.ToString();
            SortedSet<string> keys = new SortedSet<string>(AnimationKeys.Split(' '), StringComparer.Ordinal);
            foreach (Match match in Regex.Matches(code, "\"([A-Za-z][A-Za-z0-9_]*)\"")) keys.Add(match.Groups[1].Value);
            foreach (Match match in Regex.Matches(code, "enum\\s+\\w+\\s*(?::\\s*\\w+\\s*)?\\{([^}]*)\\}"))
            {
                string members = Regex.Replace(match.Groups[1].Value, "//[^\\n]*|/\\*.*?\\*/|\\[[^\\]]*\\]", "", RegexOptions.Singleline);
                foreach (Match member in Regex.Matches(members, "([A-Za-z_]\\w*)\\s*(?:=[^,]*)?(?:,|$)")) keys.Add(member.Groups[1].Value);
            }
            keys.UnionWith(FontKeys.Split(' '));
            // Every hull has one attach node for each name the code looks up on a hull (the
            // bases' hubs, the nodes the spawn actions' Init, SpawnUtilityByType and
            // DoCommonAttachLogic calls attach their parts to and their node name arrays list, the
            // nodes the super entities turn with SetAttachedRotation, the node a mission attaches
            // the player to), so that the code that takes a hull's nodes as they come (CityTower's
            // traffic levels) finds them too.
            SortedSet<string> attachNodes = new SortedSet<string>(StringComparer.Ordinal);
            foreach (Match match in Regex.Matches(code, "(?:EntityAttachNodes\\[|(?:\\bInit\\w*|SpawnUtilityByType|SetAttachedRotation\\w*|new AAttachEntity|DoCommonAttachLogic)\\([^;)]*?)\"(\\w+)\"")) attachNodes.Add(match.Groups[1].Value);
            foreach (Match match in Regex.Matches(code, "NodeNames\\s*=\\s*new[^{;]*\\{([^}]*)\\}"))
            {
                foreach (Match name in Regex.Matches(match.Groups[1].Value, "\"(\\w+)\"")) attachNodes.Add(name.Groups[1].Value);
            }

            foreach (string folder in Textures)
            {
                string[] names = folder.Split(' ');
                for (int i = 1; i < names.Length; i++) Save(root, names[0].TrimEnd(':') + @"\" + names[i], x => Texture(x));
            }
            foreach (string name in TextureCubes) Save(root, name, TextureCube);
            foreach (string name in Effects) Save(root, @"Shaders\" + name, x => Effect(x, name));
            foreach (string folder in Hulls)
            {
                string[] names = folder.Split(' ');
                for (int i = 1; i < names.Length; i++)
                {
                    // ACreateTrenchRun fits a turret on each "tur" node of a trench segment: only the
                    // turret segments carry them, as many as their name says (sTurret one, sTurret2
                    // two, sTurret3 three), in a row along the trench's side; so a trench can hold
                    // the six turrets Trench Run's bonus asks for.
                    ICollection<string> nodes = attachNodes;
                    float side = 0, along = 0;
                    if (names[0] == "TrenchSegments:")
                    {
                        nodes = attachNodes.Where(n => !n.StartsWith("tur", StringComparison.OrdinalIgnoreCase)).ToList();
                        int turrets = names[i].StartsWith("sTurret") ? (names[i].Length > 7 ? names[i][7] - '0' : 1) : 0;
                        for (int t = 0; t < turrets; t++) nodes.Add("turret" + t);
                        side = 0.8f;
                        along = 0.4f;
                    }
                    // TrackSegment takes its waypoints from the "w<n>" nodes: a race track segment
                    // has one, at its centre, so the track's path runs through the segments; and
                    // one "pow" node, where ACreateRaceTrack places a power-up of any kind ("X").
                    if (names[0] == "TrackSegments:") nodes = attachNodes.Append("w0").Append("powX").ToList();
                    // The trailer pieces carry four tether nodes, one on each side, where
                    // TrailerAttachLogic may stand a tether pole (the tutorial's scanners stand on
                    // them); the shop clusters (TrailerStores) a store node too, where it stands
                    // the store that a mission names (the Burger Wars' 7r and Skwell Burger).
                    if (names[0] == "Trailers:")
                    {
                        nodes = attachNodes.Concat(Enumerable.Range(0, 4).Select(n => "tether_" + n)).Concat(names[i].StartsWith("shopCluster") ? new[] { "store" } : new string[0]).ToList();
                        side = 0.4f;
                    }
                    // ACreateRostrumLevel attaches a launcher at each "launcher_" node of Particle
                    // Command's level and a shield at each "shield_" node: there, in place of the
                    // carriers' one "shield" node, the six shields that the mission's tint counts and
                    // three launchers, one for each particle that a launcher's node data may name.
                    if (names[i] == "commandLevel") nodes = attachNodes.Where(n => n != "shield").Concat(Enumerable.Range(0, 6).Select(n => "shield_" + n)).Concat(Enumerable.Range(0, 3).Select(n => "launcher_" + n)).ToList();
                    bool masterNode = !PlayerShipFolders.Contains(names[0]);
                    int[] archetypeSlots = ArchetypeSlots.TryGetValue(names[0], out int[] slots) ? slots : new int[0];
                    Save(root, @"Models\Hulls\" + names[0].TrimEnd(':') + @"\" + names[i], x => Hull(x, nodes, side, along, masterNode, archetypeSlots, names[0] == "Carriers:"));
                }
            }
            IEnumerable<string> simpleModels = Regex.Matches(code, "new WObjectData\\([^,]*,\\s*(?://[^\\n]*\\s*)?\"(\\w+)\"").Select(m => m.Groups[1].Value);
            foreach (string name in SimpleModels.Split(' ').Union(simpleModels)) Save(root, @"Models\SimpleModels\" + name, SimpleModel);
            Save(root, @"Models\Primitives\ShieldSphere", x => { Model(x); Shared(x); });
            foreach (string sheet in SpriteSheets) Save(root, @"Textures\SpriteSheets\" + sheet, x => SpriteSheet(x, sheet, keys));
            foreach (string name in DataFiles) Save(root, @"Data\" + name, x => Data(x, new byte[0]));
            Save(root, @"Data\hullTemplates", x => Data(x, HullTemplates(code)));
            Save(root, @"Data\equipmentNames", x => Data(x, EquipmentNames(code)));
        }

        static void Save(string root, string asset, Action<Xnb> write)
        {
            Xnb xnb = new Xnb();
            write(xnb);
            xnb.Save(Path.Combine(root, asset.Replace('\\', Path.DirectorySeparatorChar) + ".xnb"));
        }

        /// <summary>
        /// A 1x1 Color texture, fully transparent, with its reader index first.
        /// </summary>
        public static void Texture(Xnb x)
        {
            x.Object(R + "Texture2DReader");
            // Format (0, Color), width, height, level count, then the level's size and pixel.
            x.W.Write(0);
            x.W.Write(1);
            x.W.Write(1);
            x.W.Write(1);
            x.W.Write(4);
            x.W.Write(0);
        }

        static void TextureCube(Xnb x)
        {
            x.Object(R + "TextureCubeReader");
            // Format (0, Color), size, level count, then each face's size and pixel.
            x.W.Write(0);
            x.W.Write(1);
            x.W.Write(1);
            for (int face = 0; face < 6; face++)
            {
                x.W.Write(4);
                x.W.Write(0);
            }
        }

        /// <summary>
        /// MonoGame's MGFX effect, version 10, OpenGL profile: one vertex and one pixel shader
        /// that draw nothing, the parameters and techniques (two passes each) listed above.
        /// </summary>
        static void Effect(Xnb x, string name)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter e = new BinaryWriter(stream);
            e.Write(Encoding.ASCII.GetBytes("MGFX"));
            e.Write((byte)10);
            e.Write((byte)0);
            // The effect key names the effect in the device's effect cache, so each asset has its own.
            int key = 17;
            foreach (char c in name) key = key * 31 + c;
            e.Write(key);
            // No constant buffers; two shaders.
            e.Write(0);
            e.Write(2);
            Shader(e, true, "void main() { gl_Position = vec4(0.0); }");
            Shader(e, false, "void main() { discard; }");

            string[] textures = TextureParameters.Split(' '), matrices = MatrixParameters.Split(' ');
            string[] vectors = VectorParameters.Split(' '), vectorArrays = VectorArrayParameters.Split(' ');
            string[] matrixArrays = MatrixArrayParameters.Split(' ');
            e.Write(textures.Length + matrices.Length + vectors.Length + vectorArrays.Length + matrixArrays.Length);
            foreach (string parameter in textures) Parameter(e, parameter, 3, 5, 0, 0, 0);
            foreach (string parameter in matrices) Parameter(e, parameter, 2, 3, 4, 4, 0);
            foreach (string parameter in vectors) Parameter(e, parameter, 1, 3, 1, 4, 0);
            foreach (string parameter in vectorArrays) Parameter(e, parameter, 1, 3, 1, 4, ArrayLength);
            foreach (string parameter in matrixArrays) Parameter(e, parameter, 2, 3, 4, 4, ArrayLength);

            string[] techniques = TechniqueNames.Split(' ');
            e.Write(techniques.Length);
            foreach (string technique in techniques)
            {
                // Name, no annotations, two passes: name, no annotations, vertex and pixel shader.
                e.Write(technique);
                e.Write(0);
                e.Write(2);
                for (int pass = 0; pass < 2; pass++)
                {
                    e.Write("P" + pass);
                    e.Write(0);
                    e.Write(0);
                    e.Write(1);
                    // No blend, depth-stencil or rasterizer state.
                    e.Write(false);
                    e.Write(false);
                    e.Write(false);
                }
            }
            // The signature again closes the effect.
            e.Write(Encoding.ASCII.GetBytes("MGFX"));

            x.Object(R + "EffectReader");
            x.W.Write((int)stream.Length);
            x.W.Write(stream.ToArray());
        }

        static void Shader(BinaryWriter e, bool vertex, string glsl)
        {
            byte[] code = Encoding.ASCII.GetBytes(glsl);
            e.Write(vertex);
            e.Write(code.Length);
            e.Write(code);
            // No samplers, constant buffers or vertex attributes.
            e.Write((byte)0);
            e.Write((byte)0);
            e.Write((byte)0);
        }

        /// <summary>
        /// One parameter: class (1 vector, 2 matrix, 3 object), type (3 single, 5 texture), rows,
        /// columns, then its elements, no struct members, and zeroed values when it has no elements.
        /// </summary>
        static void Parameter(BinaryWriter e, string name, byte parameterClass, byte type, byte rows, byte columns, int elements)
        {
            e.Write(parameterClass);
            e.Write(type);
            e.Write(name);
            // No semantic, no annotations.
            e.Write("");
            e.Write(0);
            e.Write(rows);
            e.Write(columns);
            e.Write(elements);
            for (int i = 0; i < elements; i++)
            {
                Parameter(e, "", parameterClass, type, rows, columns, 0);
            }
            e.Write(0);
            if (elements == 0 && type == 3)
            {
                e.Write(new byte[rows * columns * 4]);
            }
        }

        /// <summary>
        /// One bone, one mesh of one triangle; its vertex and index buffers are the file's shared
        /// resources, and its parts have no effect.
        /// </summary>
        public static void Model(Xnb x)
        {
            x.Object(R + "ModelReader");
            // Bones: count, name and transform, then no parent (bone references are 1-based
            // bytes) and no children.
            x.W.Write(1u);
            String(x, "Root");
            Matrix(x);
            x.W.Write((byte)0);
            x.W.Write(0u);

            // Meshes: count, name, parent bone, bounding sphere, no tag, then its part count.
            x.W.Write(1);
            String(x, "Mesh");
            x.W.Write((byte)1);
            Floats(x, 0, 0, 0, 1);
            x.W.Write7BitEncodedInt(0);
            x.W.Write(1);
            // Part: vertex offset and count, start index, primitive count, no tag, then the
            // shared vertex and index buffers (1-based) and no effect.
            x.W.Write(0);
            x.W.Write(3);
            x.W.Write(0);
            x.W.Write(1);
            x.W.Write7BitEncodedInt(0);
            x.W.Write7BitEncodedInt(x.SharedCount + 1);
            x.W.Write7BitEncodedInt(x.SharedCount + 2);
            x.W.Write7BitEncodedInt(0);

            // Root bone, no tag.
            x.W.Write((byte)1);
            x.W.Write7BitEncodedInt(0);

            // The shared resources follow the primary object, so a model inside another asset
            // queues its buffers to be written by Shared.
            x.SharedCount += 2;
            x.PendingShared.Add(Buffers);
        }

        static void Buffers(Xnb x)
        {
            x.Reader(R + "VertexDeclarationReader");
            x.Object(R + "VertexBufferReader");
            // Declaration: stride 12, one element at offset 0 (Vector3, format 2; Position, usage 0;
            // index 0); then three vertices.
            x.W.Write(12);
            x.W.Write(1);
            x.W.Write(0);
            x.W.Write(2);
            x.W.Write(0);
            x.W.Write(0);
            x.W.Write(3u);
            Floats(x, 0, 0, 0, 1, 0, 0, 0, 0, 1);

            x.Object(R + "IndexBufferReader");
            // Sixteen-bit indices, their size in bytes, then the indices.
            x.W.Write(true);
            x.W.Write(6);
            x.W.Write((short)0);
            x.W.Write((short)1);
            x.W.Write((short)2);
        }

        static void Matrix(Xnb x)
        {
            Floats(x, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
        }

        static void Floats(Xnb x, params float[] values)
        {
            foreach (float value in values) x.W.Write(value);
        }

        static void String(Xnb x, string value)
        {
            x.Object(R + "StringReader");
            x.W.Write(value);
        }

        static void Triangles(Xnb x)
        {
            x.Object(R + "ArrayReader`1[[CydeTia.Graphics.ThreeDimensional.Models.Primitives.Triangle" + Xnb.Game + "]]");
            x.W.Write(1u);
            x.Object("CydeTia.ContentReaders.TriangleReader" + Xnb.Game);
            Floats(x, 0, 0, 0, 1, 0, 0, 0, 0, 1);
        }

        /// <summary>
        /// SimpleModelReader: model, colour map, emissive map (none), specular power and colour,
        /// triangles, rough volume and surface area.
        /// </summary>
        static void SimpleModel(Xnb x)
        {
            x.Object("CydeTia.ContentReaders.SimpleModelReader" + Xnb.Game);
            Model(x);
            Texture(x);
            x.W.Write7BitEncodedInt(0);
            // Specular power 1 and white specular colour.
            Floats(x, 1);
            x.W.Write(-1);
            Triangles(x);
            Floats(x, 1, 1);
            Shared(x);
        }

        /// <summary>
        /// GameModelReader: model, colour and emissive maps of the factions CIR, Runners,
        /// FreeLancers and Spectator (GameModel adds None's), specular power and colour, bounding sphere and box, triangles,
        /// rough volume and surface area.
        /// </summary>
        static void GameModel(Xnb x)
        {
            x.Object("CydeTia.ContentReaders.GameModelReader" + Xnb.Game);
            Model(x);
            for (int map = 0; map < 2; map++)
            {
                string faction = "CydeTia.Gameplay.Factions.FactionType" + Xnb.Game;
                x.Reader(R + "Int32Reader");
                x.Reader(R + "EnumReader`1[[" + faction + "]]");
                x.Object(R + "DictionaryReader`2[[" + faction + "],[Microsoft.Xna.Framework.Graphics.Texture" + Xnb.Xna + "]]");
                // Each key is the faction's int value, each value a texture.
                x.W.Write(4);
                for (int key = 0; key < 4; key++)
                {
                    x.W.Write(key);
                    Texture(x);
                }
            }
            // Specular power 1 and white specular colour.
            Floats(x, 1);
            x.W.Write(-1);
            x.Object(R + "BoundingSphereReader");
            Floats(x, 0, 0, 0, 1);
            x.Object(R + "BoundingBoxReader");
            Floats(x, -1, -1, -1, 1, 1, 1);
            Triangles(x);
            Floats(x, 1, 1);
        }

        /// <summary>
        /// HullReader: game model, emitter data (none), equip nodes, attach nodes (one of each
        /// name), then the particle modifiers, maximum X rotation, mass and integrity.
        /// </summary>
        static void Hull(Xnb x, ICollection<string> attachNodes, float side, float along, bool masterNode, int[] archetypeSlots, bool carrier)
        {
            x.Object("CydeTia.ContentReaders.HullReader" + Xnb.Game);
            GameModel(x);
            x.Object(R + "ArrayReader`1[[CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts.EmitterData" + Xnb.Game + "]]");
            x.W.Write(0u);
            // EquipNodeReader: the seven basic slots (EquipTypeManager's ids 1 to 7, Engine to
            // Weapons), capacity 1 each (2 for the auxiliary drive, id 2: a drive is an afterburner
            // and a space brake, size 2), in a row across the hangar's -1..1 layout, then, but on
            // the player ships, a master node (id 30, every slot type) for the MasterNode items
            // that turrets, bases, carriers and trench segments are fitted with; the Fighters
            // (Superiority), Grapplers, Casters, Rogues (Spook) and Arsenals carry their archetype's
            // slots too (ArchetypeSlots), which the templates' archetype items take.
            int[] ids = Enumerable.Range(1, 7).Concat(archetypeSlots).ToArray();
            x.Object(R + "ArrayReader`1[[CydeTia.Gameplay.Items.Equip.EquipNode" + Xnb.Game + "]]");
            x.W.Write((uint)ids.Length + (masterNode ? 1u : 0u));
            for (int i = 0; i < ids.Length; i++)
            {
                x.Object("CydeTia.ContentReaders.EquipNodeReader" + Xnb.Game);
                x.W.Write(ids[i]);
                x.W.Write((byte)(TwoCapacitySlots.Contains(ids[i]) ? 2 : 1));
                x.Object(R + "Vector2Reader");
                Floats(x, (i - 3) / 4f, 0);
            }
            if (masterNode)
            {
                x.Object("CydeTia.ContentReaders.EquipNodeReader" + Xnb.Game);
                x.W.Write(30);
                x.W.Write((byte)8);
                x.Object(R + "Vector2Reader");
                Floats(x, 0, -0.5f);
            }
            x.Object(R + "ArrayReader`1[[CydeTia.Graphics.ThreeDimensional.Models.Hulls.AttachNode" + Xnb.Game + "]]");
            x.W.Write((uint)attachNodes.Count);
            foreach (string attachNode in attachNodes)
            {
                // AttachNodeReader: position, rotation, radius, name, offset and spawn radius
                // multipliers (0: not a spawn point, so no super entity gains spawn points), draw
                // depth, and no data pairs.
                x.Object("CydeTia.ContentReaders.AttachNodeReader" + Xnb.Game);
                // The trench's turret nodes stand at the side, "along" apart; the tether nodes around
                // the centre, a quarter turn apart.
                float nodeX = attachNode.StartsWith("tur") ? along * (attachNode[^1] - '0') : 0, nodeZ = attachNode.StartsWith("tur") ? side : 0;
                // ASpawnCarrier fits its turrets on a carrier's "left1".."left3" and "right1".."right3"
                // nodes and its shield generator on "shield", at the centre: the turrets stand in two
                // rows along its sides, 0.3 of its scale apart (240 units on an 800 carrier), clear
                // of the generator (145), so each takes the shots aimed at it.
                if (carrier && Regex.IsMatch(attachNode, "^(left|right)[1-3]$"))
                {
                    nodeX = 0.3f * (attachNode[^1] - '2');
                    nodeZ = attachNode.StartsWith("left") ? -0.3f : 0.3f;
                }
                if (attachNode.StartsWith("tether_"))
                {
                    float angle = int.Parse(attachNode.Substring(7)) * MathF.PI / 2;
                    nodeX = side * MathF.Cos(angle);
                    nodeZ = side * MathF.Sin(angle);
                }
                // The command level's shields stand in a row across its centre, where the player's
                // node is (the bottom of the screen, as the mission places the level); its launchers
                // in a row above, turned to face down at them, each with its particle and
                // "cooldown_charge_speedCap_extra delay of the first shot" (Positive, Neutral, Negative,
                // first at 12, 16 and 20 s, then each every 12 s).
                float rotation = 0;
                string[] data = new string[0];
                if (attachNode.StartsWith("shield_")) nodeX = (attachNode[^1] - '0' - 2.5f) * 0.3f;
                if (attachNode.StartsWith("launcher_"))
                {
                    int launcher = attachNode[^1] - '0';
                    nodeX = (launcher - 1) * 0.6f;
                    nodeZ = -1.45f;
                    rotation = -MathF.PI / 2;
                    data = new[] { new[] { "Positive", "Neutral", "Negative" }[launcher], "12_1_5_" + launcher * 4 };
                }
                Floats(x, nodeX, 0, nodeZ, rotation, 1);
                x.W.Write(attachNode);
                Floats(x, 1, 0);
                x.W.Write(false);
                x.W.Write((byte)(data.Length / 2));
                foreach (string value in data) x.W.Write(value);
            }
            Floats(x, 1, 1, 1, 1, 1, 1, 0.5f, 1, 100);
            Shared(x);
        }

        /// <summary>
        /// SpriteSheetReader: name, texture, animation keys, then the animations as
        /// AnimationData2DReader reads them.
        /// </summary>
        public static void SpriteSheet(Xnb x, string name, ICollection<string> keys)
        {
            x.Object("CydeTia.ContentReaders.SpriteSheetReader" + Xnb.Game);
            String(x, name);
            Texture(x);
            x.Object(R + "ArrayReader`1[[System.String]]");
            x.W.Write((uint)keys.Count);
            foreach (string key in keys) String(x, key);

            x.Object(R + "ArrayReader`1[[CydeTia.Graphics.TwoDimensional.SpriteSheets.AnimationData2D" + Xnb.Game + "]]");
            x.W.Write((uint)keys.Count);
            foreach (string key in keys) Animation(x, Array.IndexOf(FontKeys.Split(' '), key) < 0 ? 1 : GlyphCount);
        }

        /// <summary>
        /// Frames of the whole 1x1 texture: locations, sizes, cell size, pixel rectangles, then
        /// lifetime, seconds per frame and count.
        /// </summary>
        static void Animation(Xnb x, int frames)
        {
            string vector2 = "Microsoft.Xna.Framework.Vector2" + Xnb.Xna;
            x.Object("CydeTia.ContentReaders.AnimationData2DReader" + Xnb.Game);
            x.Reader(R + "Vector2Reader");
            x.Reader(R + "RectangleReader");
            x.Object(R + "ArrayReader`1[[" + vector2 + "]]");
            x.W.Write((uint)frames);
            for (int i = 0; i < frames; i++) Floats(x, 0, 0);
            x.Object(R + "ArrayReader`1[[" + vector2 + "]]");
            x.W.Write((uint)frames);
            for (int i = 0; i < frames; i++) Floats(x, 1, 1);
            x.Object(R + "Vector2Reader");
            Floats(x, 1, 1);
            x.Object(R + "ArrayReader`1[[Microsoft.Xna.Framework.Rectangle" + Xnb.Xna + "]]");
            x.W.Write((uint)frames);
            for (int i = 0; i < frames; i++)
            {
                x.W.Write(0);
                x.W.Write(0);
                x.W.Write(1);
                x.W.Write(1);
            }
            Floats(x, frames, 1);
            x.W.Write(frames);
        }

        /// <summary>
        /// BinaryReaderReader: the file's bytes as a byte array.
        /// </summary>
        public static void Data(Xnb x, byte[] data)
        {
            x.Object("CydeTia.ContentReaders.BinaryReaderReader" + Xnb.Game);
            x.Reader(R + "ByteReader");
            x.Object(R + "ArrayReader`1[[System.Byte]]");
            x.W.Write((uint)data.Length);
            x.W.Write(data);
        }

        /// <summary>
        /// In the order HullManager.LoadHullTemplatesFromReader reads them: the count of hulls,
        /// then for each its legacy name and its templates, each a name and the HullTemplateData
        /// (hull legacy name, the count and names of its equipment, then the primary and the
        /// secondary abilities, each a count of names and buttons). The templates are the player
        /// ships' "Tuned: Balance" and those the code looks up on a hull by name (DH,
        /// DevHullTemplates, AddPrebuilt's "MOBA" default), the hull's legacy name being the first
        /// Name the code gives it.
        /// </summary>
        static byte[] HullTemplates(string code)
        {
            Dictionary<string, string> legacyNames = new Dictionary<string, string>();
            foreach (Match match in Regex.Matches(code, "(\\w+)\\.Name\\s*=\\s*\"([^\"]*)\"")) legacyNames.TryAdd(match.Groups[1].Value, match.Groups[2].Value);
            SortedDictionary<string, SortedSet<string>> templates = new SortedDictionary<string, SortedSet<string>>(StringComparer.Ordinal);
            foreach (string ship in PlayerShips.Split('|')) templates[ship] = new SortedSet<string>(StringComparer.Ordinal) { "Tuned: Balance" };
            string[] lookups =
            {
                "DH\\(\\s*(?:HullManager\\.)?(\\w+)\\s*,\\s*\"([^\"]*)\"\\s*\\)",
                "DevHullTemplates\\[\\s*(?:HullManager\\.)?(\\w+)\\.ID\\s*\\]\\s*\\[\\s*\"([^\"]*)\"\\s*\\]",
                "AddPrebuilt\\((\\w+),\\s*\"[^\"]*\"\\s*,\\s*\"[^\"]*\"\\s*(?:,\\s*\"([^\"]*)\")?\\)",
            };
            foreach (string lookup in lookups)
            {
                foreach (Match match in Regex.Matches(code, lookup))
                {
                    string hull = legacyNames[match.Groups[1].Value];
                    if (!templates.ContainsKey(hull)) templates[hull] = new SortedSet<string>(StringComparer.Ordinal);
                    templates[hull].Add(match.Groups[2].Success ? match.Groups[2].Value : "MOBA");
                }
            }

            // Each template carries the plain fit the code gives its own ships (EntityManager's
            // turret templates) as far as the placeholder hull's one-capacity nodes take it:
            // shield, heat sink, power hub and engine, so a ship spawned from a template can fly;
            // and the master node item of its TemplateEquipment. The templates whose missions name
            // more add to it, and bind abilities by their names to ButtonTypes (0 A, 1 X, 2 B, 3 Y,
            // 17 RightStickFlick, the archetype flick).
            string[] fit = { "Shield", "Basic Heat Sink", "Basic Hub", "Basic Engine" };
            Dictionary<string, string[]> extra = new Dictionary<string, string[]>
            {
                // Trench Run's tasks: afterburners (a drive) and the Evasion Drive; a Spare Energy
                // Generator keeps the afterburners lit through the trench. Local Turret Community's
                // turrets: weapons on A and X, movement abilities (Blink, the Falcon Drive's dive) on B and Y,
                // and Armor Plating, so the ship outlasts the turrets' fire while the targeting lesson holds it still;
                // its hub's Reload on Ability Slot - Up (11), where the game reloads the energy the weapons spend, and its
                // heat sink's Disperse Heat on Ability Slot - Down (12), as afterburners and fire overheat it.
                { "Mercury/Trench", new[] { "Falcon Drive", "Advanced Manuever Drive", "Spare Energy Generator", "Tri Shot Cannon", "Heat Laser Cannon", "Blink Drive", "Armor Plating", "Evasive Manuever:17", "Heat Laser:0", "Trident Cannon:1", "Blink:2", "Falcon Dive:3", "Reload:11", "Disperse Heat:12" } },
                // The tutorial's combat training: weapons on X and A, movement abilities on Y and B.
                { "Mercury/Tutorial", new[] { "Tri Shot Cannon", "Heat Laser Cannon", "Falcon Drive", "Blink Drive", "Trident Cannon:1", "Heat Laser:0", "Falcon Dive:3", "Blink:2" } },
                // The tutorial's stealth training: a drive (afterburners, space brake), the Gemini Laser on X
                // places beacons, Gemini Seekers on A consume them; decoys on Y (a Decoy Projector) and the
                // archetype flick (Decoy Feint).
                { "Ghost/Tutorial", new[] { "Basic Drive", "Gemini Laser Cannon", "Gemini Seeker Salvos", "Decoy Projector", "Decoy Feint Device", "Gemini Laser:1", "Gemini Seekers:0", "Decoy Projector:3", "Decoy Feint:17" } },
                // The tutorial's Dronebee drones fire Swarmers (in the master node) at the tower, with
                // an Auxiliary Generator as the fits that fight below and an Energy Regen Module as the
                // tower's own turrets: the hub's 1.25 energy a second alone hardly outruns the engine's
                // 1.33 while a drone circles the tower; with them it nets some 4.9, a player fit's 4.6.
                { "Drone/Drone MK I", new[] { "Auxiliary Generator", "Energy Regen Module", "Swarmer Salvos" } },
                // Picking Perlite's Enkidu (disabled through the intro chat) names no weapon: the
                // Arsenal's Longbows and Swarmers (the DSD's and Flash's prebuilt fits, the drones').
                { "Bi-Car/Intro", new[] { "Longbow Missles", "Swarmer Salvos", "Longbow:1", "Swarmers:0" } },
                // The fits that fight carry an Auxiliary Generator (the utility slot) as Trench Run's
                // Mercury a Spare Energy Generator: the hub alone regenerates 1.25 energy a second,
                // under one 20-energy shot in 16 s.
                // The Vex of Picking Perlite, Restealing What's Yours, Sabotage and Kill P. Rizzo:
                // the cloaking system, the Gemini Laser on X, Gemini Seekers on A, the Photocaster
                // (the Shotgun, which Sabotage's ability check names) on B, decoys on Y and the flick.
                // Spook the Natives hands over the Decoy Projector, so Y holds the Mirrored Decoy.
                { "Stinger/Intro", new[] { "Basic Drive", "Auxiliary Generator", "Stealth Module", "Gemini Laser Cannon", "Gemini Seeker Salvos", "Shotgun", "Mirrored Decoy Projector", "Decoy Feint Device", "Gemini Laser:1", "Gemini Seekers:0", "Shotgun:2", "Mirrored Decoy:3", "Decoy Feint:17" } },
                // The missions below name no weapon: the weapons of each hull's own prebuilt fit
                // (HullManager's AddPrebuilt descriptions) as far as its slots take them. The
                // Multiplayer Teaser's Mercury: the Mercurial laser and the shotgun-like cannon.
                { "Mercury/Teaser", new[] { "Basic Drive", "Auxiliary Generator", "Mercurial Beam Cannon", "Shotgun", "Mercurial Beam Cannon:1", "Shotgun:0" } },
                // The Ludum arenas: the Spider's Asteroid Breaker and boomerang (also Ludum
                // Venatorium's Spider); the Claw Sail's Rogue Gemini weapons; the Strata's swarmers,
                // seekers and homing missile in any direction; the Squid's dark matter orbs and comet;
                // the Mech's repeating Photocaster and heat canister. Alone against each wave, they
                // also bind the hub's Reload (DPadUp, 1) and the heat sink's Disperse Heat (DPadDown, 2),
                // which the hangar asks to be bound and the opponents use.
                { "Spider/Arena", new[] { "Basic Drive", "Auxiliary Generator", "Arc Cutter", "Magnetic Boomerang", "Asteroid Breaker:1", "Boomerang:0", "Reload:11", "Disperse Heat:12" } },
                { "Spider/Bevo", new[] { "Basic Drive", "Auxiliary Generator", "Arc Cutter", "Magnetic Boomerang", "Asteroid Breaker:1", "Boomerang:0", "Reload:11", "Disperse Heat:12" } },
                { "Claw Sail/Arena", new[] { "Basic Drive", "Auxiliary Generator", "Gemini Laser Cannon", "Gemini Seeker Salvos", "Gemini Laser:1", "Gemini Seekers:0", "Reload:11", "Disperse Heat:12" } },
                { "Strata/Arena", new[] { "Basic Drive", "Auxiliary Generator", "Swarmer Salvos", "Heat Seeker Missles", "Homing Missle Turret", "Swarmers:1", "Heat Seeker:0", "Missle Turret:17", "Reload:11", "Disperse Heat:12" } },
                { "Squid/Arena", new[] { "Basic Drive", "Auxiliary Generator", "Dark Matter Orb Launcher", "Comet Portal", "Dark Matter Orb:1", "Comet:0", "Reload:11", "Disperse Heat:12" } },
                { "Mech/Arena", new[] { "Basic Drive", "Auxiliary Generator", "Gatling Laser Cannon", "Heat Canisters", "Repeating Photocaster:1", "Heat Canister:0", "Reload:11", "Disperse Heat:12" } },
                // Donuts to Drones: the Skwell's turrets at the Bulldog's service (three Flying
                // Fortress buffs raise how many stand at once), deployed on B as the Arsenal's
                // drones in the tutorial; its guns with the Echo Turrets that fire with them.
                { "Bulldog/Skwell", new[] { "Basic Drive", "Auxiliary Generator", "Gatling Laser Cannon", "Echo Turrets", "Gatling Turret", "Repeating Photocaster:1", "Echo Turrets:0", "Gatling Turret:2" } },
                // Vegamite's Skali, who holds off the R-Corps marauders beside the ship: the Squid's
                // dark matter orbs and comet, as the arena's Squid.
                { "Squid/Skali", new[] { "Basic Drive", "Auxiliary Generator", "Dark Matter Orb Launcher", "Comet Portal", "Dark Matter Orb:1", "Comet:0", "Reload:11", "Disperse Heat:12" } },
                // The zombies of ... and Zombies and The Caretaker, which the ship fights off: the
                // Grappler's melee, the Spider's Asteroid Breaker (its Arc Cutter); the Grabbers (3c)
                // grapple too, the Shielders (Viper) bash with the Ginclear's Shield Bash. The Caretaker
                // shoots explosive coffins (its kill's chat): Poison Coffin and Fire Coffin Nova.
                { "Quad/Zombie", new[] { "Auxiliary Generator", "Arc Cutter" } },
                { "3c/Zombie", new[] { "Auxiliary Generator", "Arc Cutter", "Grapple Tether System" } },
                { "Viper/Zombie", new[] { "Auxiliary Generator", "Shield Bash" } },
                { "B.E.V-0/Caretaker", new[] { "Auxiliary Generator", "Poison Coffin", "Fire Coffin Nova" } },
                // The prebuilts a demo pilot flies (the first 15 AddPrebuilt calls, under PrebuiltCostThreshold): what each description
                // names as far as the hull's slots take it, a Weapons Bay weapon in its words where its slot is missing (the Titan beam a
                // Repeating Photocaster, the Rail Gun a Longbow); weapons on X and A, the rest on B, Y, the flick and DPadLeft (13),
                // Reload and Disperse Heat on DPadUp and DPadDown.
                { "Square Cannon/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Gatling Laser Cannon", "The Rocket", "X Beam Emitters", "Repeating Photocaster:1", "Cross-Beam Emitter:0", "The Rocket:2", "Reload:11", "Disperse Heat:12" } },
                { "Mercury/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Mercurial Beam Cannon", "Shotgun", "Plasma Exhaust Device", "Advanced Manuever Drive", "Deadly Manuever Device", "Mercurial Beam Cannon:1", "Shotgun:0", "Plasma Trail:2", "Evasive Manuever:17", "Reload:11", "Disperse Heat:12" } },
                { "Claw Sail/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Longbow Missles", "Vanish Module", "Feign Death Device", "Explosive Decoy", "Longbow:1", "Explosive Decoy:2", "Vanish:3", "Reload:11", "Disperse Heat:12" } },
                { "Axe/MOBA", new[] { "Falcon Drive", "Auxiliary Generator", "Gamma Hammer", "Grapple Tether System", "Pounce Drive", "Gamma Hammer:1", "Pounce:2", "Falcon Dive:3", "Grapple Tether:17", "Reload:11", "Disperse Heat:12" } },
                { "Squid/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Dark Matter Orb Launcher", "Comet Portal", "Impulse Wave Generator", "Dark Matter Orb:1", "Comet:0", "Caster Drive:2", "Reload:11", "Disperse Heat:12" } },
                { "Strata/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Swarmer Salvos", "Heat Seeker Missles", "NX180 Missles", "Rocket On A Rope", "Homing Missle Turret", "Swarmers:1", "Heat Seeker:0", "NX180:2", "Rocket On A Rope:3", "Missle Turret:17", "Reload:11", "Disperse Heat:12" } },
                { "Mech/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Gatling Laser Cannon", "Shotgun", "Blink Drive", "Advanced Manuever Drive", "Heat Canisters", "Repeating Photocaster:1", "Shotgun:0", "Blink:2", "Heat Canister:3", "Evasive Manuever:17", "Reload:11", "Disperse Heat:12" } },
                { "Ghost/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Stealth Bomber Signal", "Decoy Projector", "Detonate Decoy Relay", "Gemini Laser Cannon", "Beacon Detonation System", "Longbow Missles", "Gemini Laser:1", "Longbow:0", "Decoy Projector:2", "Detonate Decoys:3", "Detonate Beacons:13", "Stealth Bomber Strike:17", "Reload:11", "Disperse Heat:12" } },
                { "Snarl/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Shotgun", "Scrapnel Gun", "Pounce Drive", "Shield Bash", "Shotgun:1", "Scrapnel Gun:0", "Pounce:2", "Shield Bash:3", "Reload:11", "Disperse Heat:12" } },
                { "Manta/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Arcing Energy System", "Static Discharge", "Telepotentiator", "Grenade Launcher", "Stepping Energy:1", "Static Discharge:0", "Grenade Launcher:2", "Telepotentiation:17", "Reload:11", "Disperse Heat:12" } },
                { "DSD/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Longbow Missles", "NX180 Missles", "Swarmer Salvos", "Heal Buoy", "Maintenance Beam Device", "Longbow:1", "Swarmers:0", "NX180:2", "Maintenance Beam:3", "Heal Buoy:13", "Reload:11", "Disperse Heat:12" } },
                { "Rocket/MOBA", new[] { "Plasma Thruster", "Auxiliary Generator", "Gatling Laser Cannon", "Heat Seeker Missles", "Heat Canisters", "Repeating Photocaster:1", "Heat Seeker:0", "Plasma Thruster:2", "Heat Canister:3", "Reload:11", "Disperse Heat:12" } },
                { "Star/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Gatling Laser Cannon", "Shotgun", "Stealth Sentinels", "Redirect Beam", "Fragility Field Emitter", "Repeating Photocaster:1", "Shotgun:0", "Stealth Sentinels:2", "Redirect Beam:3", "Fragility Field:13", "Reload:11", "Disperse Heat:12" } },
                { "Luciern/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Heavy Saw", "Magnetic Boomerang", "Boomerang:1", "Heavy Saw:17", "Reload:11", "Disperse Heat:12" } },
                { "Super Caster/MOBA", new[] { "Basic Drive", "Auxiliary Generator", "Converging Collider", "Distant Ignition Device", "Converging Shot:1", "Distant Ignition:0", "Reload:11", "Disperse Heat:12" } },
                // Sage Nova's probe (and Subatomic Splicer's): the Neutral Particles take ability damage
                // only, so the Rostrum Pixel Cannon on X, whose pixel destroys what it hits; the Blink
                // on B and the Nova Macro's Sage Nova on the sage button, the movement and sage
                // abilities that the "Old Fashioned" bonus asks to go without.
                { "Pico Probe/Asteroid", new[] { "Pixel Cannon", "Blink Drive", "Nova Macro", "Pixel Cannon:1", "Blink:2", "Sage Nova:7" } },
                // Particle Command's probe (Sage Shield's), held at the foot of the level: "Shoot the
                // bad orbs" with the Rostrum Particle Launcher on X, whose particle bursts where its
                // charge sends it and clears the particles around; as the fits that fight, an
                // Auxiliary Generator, the hub's Reload and the heat sink's Disperse Heat, and, as
                // Local Turret Community's Mercury held still under fire, Armor Plating.
                { "Pico Probe/Command", new[] { "Auxiliary Generator", "Armor Plating", "Particle Launcher", "Particle Launcher:1", "Reload:11", "Disperse Heat:12" } },
            };
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write((ushort)templates.Count);
            foreach (KeyValuePair<string, SortedSet<string>> hull in templates)
            {
                w.Write(hull.Key);
                w.Write((ushort)hull.Value.Count);
                foreach (string template in hull.Value)
                {
                    string[] more = extra.TryGetValue(hull.Key + "/" + template, out string[] found) ? found : new string[0];
                    string[] equipment = fit.Concat(TemplateEquipment.ContainsKey(template) ? new[] { TemplateEquipment[template] } : new string[0])
                        .Concat(more.Where(e => !e.Contains(':'))).ToArray();
                    string[] abilities = more.Where(e => e.Contains(':')).ToArray();
                    w.Write(template);
                    w.Write(hull.Key);
                    w.Write((byte)equipment.Length);
                    foreach (string name in equipment) w.Write(name);
                    w.Write((byte)abilities.Length);
                    foreach (string[] ability in abilities.Select(a => a.Split(':')))
                    {
                        w.Write(ability[0]);
                        w.Write(byte.Parse(ability[1]));
                    }
                    w.Write((byte)0);
                }
            }
            return stream.ToArray();
        }

        /// <summary>
        /// In the order EquipmentManager.LoadEquipmentNames reads them: the count, then each
        /// equipment's legacy name (the first argument of "new Equipment") and its display name,
        /// which starts with a prefix word that Equipment.GetPrettyName drops: here the slot's
        /// EquipType in brackets.
        /// </summary>
        static byte[] EquipmentNames(string code)
        {
            MatchCollection equipment = Regex.Matches(code, "new Equipment\\(\\s*\"([^\"]*)\"\\s*,\\s*EquipType\\.(\\w+)");
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write((ushort)equipment.Count);
            foreach (Match match in equipment)
            {
                w.Write(match.Groups[1].Value);
                w.Write("[" + match.Groups[2].Value + "] " + match.Groups[1].Value);
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Writes the shared resources queued by the models of this asset, after its primary object.
        /// </summary>
        public static void Shared(Xnb x)
        {
            foreach (Action<Xnb> resource in x.PendingShared) resource(x);
            x.PendingShared.Clear();
        }
    }
}
