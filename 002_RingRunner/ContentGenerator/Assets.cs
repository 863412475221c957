using System;
using System.IO;
using System.Text;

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

        static readonly string[] Textures =
        {
            @"Models\Hulls\Asteroids\asteroids_c", @"Models\Hulls\Asteroids\asteroids_e", @"Models\Hulls\BigTop\color",
            @"Models\Hulls\BigTop\emissive", @"Models\Hulls\City\signs_c", @"Models\Hulls\City\signs_e",
            @"Models\Hulls\City\spaceCity_c", @"Models\Hulls\City\spaceCity_e", @"Models\Hulls\Factory\factory_c",
            @"Models\Hulls\Factory\factory_e", @"Models\Hulls\MOBA\color", @"Models\Hulls\MOBA\emissive",
            @"Models\Hulls\Management\color", @"Models\Hulls\Management\emissive", @"Models\Hulls\Rostrum\rostrum_c",
            @"Models\Hulls\Rostrum\rostrum_e", @"Models\Hulls\Trailers\trailers_c", @"Models\Hulls\Trailers\trailers_e",
            @"Models\Hulls\Trash\trash_c", @"Textures\Hanger\main", @"Textures\Images\shopBackground",
            @"Textures\Images\shopProjection", @"Textures\Images\solid", @"Textures\Images\splash_3B",
            @"Textures\Images\splash_Control", @"Textures\Images\titleScreen", @"Textures\Shader\ShieldColor",
            @"Textures\Shader\ShieldNormal",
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

        // Every effect declares the union of the techniques and parameters the code names. The
        // parameters the code sets with a float, int or vector are float4 vectors, which take each
        // of those values; arrays hold ArrayLength elements.
        const int ArrayLength = 64;
        const string TechniqueNames = "Main Absolute Acceleration Add AddConstant Advection BlurHorizontal BlurVerticle Clamp Combine Constant ConstantVector Cosine Depth DepthZoomBlur Desaturate Divergence Double EMAccelerations EmissiveOnly EmissivePulse FBM Fresnel Full GodRayDepthScale Gradient GradientIncinerate GradientSubtract Grid Height HeightMap Horizontal Incinerate Invert Jacobi Lerp LightBlend Multiply MultiplyAlpha MultiplyConstant Noise Normal NormalShadow NormalizeTechnique Orb Outline Power PowerConstant PowerTechnique Ridge SetAlpha Shadow Simple Sine Single SinglePassLightingWithScale SinglePassLightingWithScaleAndEmissiveTint Smooth SmoothShadow Solid Sonar Spline Spring Stroke Subtract ThresholdTechnique TintTechnique TwoCombine Velocity Vertical Vorticity VorticityApply Windows WindowsDepth WindowsDistort Wrap ZoomBlur";
        const string TextureParameters = "AdditiveTexture BloomMap ColorMap DecalMap DepthMask DistortionMap EmissiveMap EnvMap GradientMap HeightMap LerpFromTexture LerpToTexture LumMap MainTexture Map NormalMap OriginalMap ParticleMap PermutationMap PrimaryMap ProjectileMap ResolvedScene Scene SceneMap SecondTexture SecondaryMap SpecularMap StarMap TertiaryMap Texture TextureWithAlphaInfo";
        const string MatrixParameters = "Rotation ScaleTransform Transform ViewProjection World";
        const string MatrixArrayParameters = "Rotations";
        const string VectorArrayParameters = "AlphaGradientStoppers EMCharges EMPositions GodRaySampleWeights GradientStoppers HitDirections Intensities LightColors LightPositions LightRadii PerpDirections SampleOffsets SampleWeights SpotDirections SpotPositions StopperLocations TexCoordData";
        const string VectorParameters = "AdditiveTint Alpha AlphaMultiplier AlphaPower AlphaPulseRangeOffset AmbientColor Amplitude AspectRatio AtmosphereColor AtmosphereDensity BlindAlphaRange BlindAlphaRangeInverseMinusOne BlindAmount BlindSpeed BloomIntensity BloomSaturation BloomThresholdPower BlurAmount Bumpiness CameraForward CameraPosition CameraUp Center CenterPoint ColorAdjust ColorPower ColorRepeat ColorSpeed ConeAngle Density Direction DistanceOffset DxScale EdgeFadePower EmissiveTint EndConeAngle Epsilon FadeDistanceReciprocal FadePower FlowSpeed FocalDirection FocalLength FocalPoint ForceDirection ForceFocalPoint ForceFrequency ForceMultiplier Frequency Gain GridSizeReciprocal HalfGridSize HalfResolution HeightMapTexelHeight HeightMapTexelWidth HighColor HighTint InitNoiseRadiusMultiplier InitialAmplitude InitialFrequency Intensity Lacunarity LerpAmount LifetimeRemainingRatio LightColor LightDirection LightPosition LineThickness LowColor LowTint Magnitude MaxAlpha MaxScaleReciprocal MaxSpecularPower MaxSunIntensityV MidColor MinAlpha Multiplier NDotL NoiseAlphaRange NoiseAlphaRangeInverseMinusOne NoiseAmount NoiseOffset NoiseScale NoiseShiftSpeed NoiseYSpeed Normal NormalRepeat NormalSpeed NumAlphaStoppers NumColorStoppers NumEMForces NumLights NumStoppers Octaves Offset OutlineColor PermutationMapHalfTexelSize PermutationMapTexelSize PhaseShift PixelOffset PlanetRadius Position PositionOffset Power Radius RandX RandY ReciprocalBeta ReciprocalResolution ReciprocalViscosity RelativeRippleMagnitude Resolution SatellitePosition SatelliteRadius Scale SceneIntensity SceneSaturation ScreenSpaceOffset ScreenSpacePositionOffset SeaLevelMod ShadowMin Shift SolidColor SpecularColor SpecularPower StealthAmount SunIntensity TanConeAngle TexelOffset TextureDimensions TextureOffset Thickness Threshold ThresholdPower Time TimeSmoothMultiplier TimeStep Tint Translation UV Variable Vector VelocityRatio WaveAlphaRange WaveAlphaRangeInverseMinusOne WaveAmount WaveSpeed XAspectRatioCorrection XAxis YAspectRatioCorrection YAxis YMaxReciprocal";

        static readonly string[] Hulls =
        {
            @"Arsenal\bandolier", @"Arsenal\bicar", @"Arsenal\bulldog", @"Arsenal\carion", @"Arsenal\darkStorm", @"Arsenal\dsd",
            @"Arsenal\flashArsenal", @"Arsenal\kaeron", @"Arsenal\pipework", @"Arsenal\squareCannon", @"Arsenal\strata",
            @"BigTop\bigTop", @"Caster\arrowCaster", @"Caster\lancer", @"Caster\legacy", @"Caster\manta", @"Caster\squid",
            @"Caster\superCaster", @"Caster\tricaster", @"Caster\varius", @"Caster\yCaster", @"Caster\zephyr",
            @"Drones\bull", @"Drones\dronebee", @"Drones\escapePod", @"Drones\hapty", @"Drones\hyperMessenger",
            @"Drones\picoProbe", @"Drones\saltShaker", @"Duo\helion", @"Duo\hydralance", @"Duo\montAzul", @"Duo\umbrageist",
            @"Duo\wolfAngel", @"Grappler\axe", @"Grappler\cube", @"Grappler\luciern", @"Grappler\quad", @"Grappler\scorpion",
            @"Grappler\snarl", @"Grappler\spider", @"Grappler\threeC", @"Grappler\viper", @"Grappler\wyveros",
            @"MOBA\attachNodes", @"MOBA\collisions", @"MOBA\core", @"MOBA\gatling", @"MOBA\path", @"MOBA\sam", @"MOBA\tower",
            @"Management\mBody", @"Management\mHead", @"Misc\lighthouse", @"Misc\spawnatron", @"Rostrum\commandLevel",
            @"Rostrum\launcher", @"Rostrum\shield", @"Rostrum\timeLevel", @"Spook\clawSail", @"Spook\eggSpook",
            @"Spook\ghostWing", @"Spook\krang", @"Spook\scarab", @"Spook\shai", @"Spook\star", @"Spook\stinger",
            @"Spook\wingedSaucer", @"Superiority\batwing", @"Superiority\eagle", @"Superiority\elise", @"Superiority\isosceles",
            @"Superiority\lupine", @"Superiority\mech", @"Superiority\mercury", @"Superiority\propeller", @"Superiority\rocket",
            @"Superiority\slideWing", @"Superiority\triHull", @"Superiority\trickTail", @"TrashHog\hogTurret",
            @"Turrets\caracol", @"Turrets\deluxe", @"Turrets\dual", @"Turrets\heavyTurret", @"Turrets\sleekTurret",
            @"Turrets\turret1", @"Turrets\vortop", @"WObject\wObject",
        };

        static readonly string[] SimpleModels =
        {
            "aimCylinder", "bioRocket", "comet", "crossHair", "drill", "electricFlailRing", "grenade", "hammer",
            "heatCanister", "pBat", "powerUpRepair", "powerUpSpeed", "powerUpWeapons", "shield", "spikeFlail", "vault",
            // The equipment wireframe folder must hold at least one model: the first is the default.
            @"EquipWireframes\default",
        };

        // Sheet name and the animation keys the code looks up by name.
        static readonly string[][] SpriteSheets =
        {
            new[] { "SpriteSheet", "binary", "carC", "carE", "cross", "flare", "glitter", "lensStreakDiag", "orb", "photonStreaks", "sageCircle", "smoke", "square", "starBig", "starMedium", "starSmall", "trash", "alienFire", "inky", "darkEnergyTri", "darkEnergyTriCenter" },
            new[] { "LineSheet" },
            new[] { "UISheet", "dashedLine", "solid", "wpRing" },
            new[] { "PlanetDecalSheet" },
        };

        // Empty data files: each loader returns at once on an empty stream.
        static readonly string[] DataFiles =
        {
            "abilityNames", "equipmentNames", "equipmentWireframes", "hullNames", "hullTemplates",
            "BGSeeds", "MissionSeeds", "SelectedBGSeeds", "SelectedMissionSeeds",
        };

        public static void WriteAll(string root)
        {
            foreach (string name in Textures) Save(root, name, x => Texture(x));
            foreach (string name in TextureCubes) Save(root, name, TextureCube);
            foreach (string name in Effects) Save(root, @"Shaders\" + name, x => Effect(x, name));
            foreach (string name in Hulls) Save(root, @"Models\Hulls\" + name, Hull);
            foreach (string name in SimpleModels) Save(root, @"Models\SimpleModels\" + name, SimpleModel);
            Save(root, @"Models\Primitives\ShieldSphere", x => { Model(x); Shared(x); });
            foreach (string[] sheet in SpriteSheets) Save(root, @"Textures\SpriteSheets\" + sheet[0], x => SpriteSheet(x, sheet));
            foreach (string name in DataFiles) Save(root, @"Data\" + name, Data);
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
            x.W.Write(1u);
            String(x, "Root");
            Matrix(x);
            x.W.Write((byte)0);
            x.W.Write(0u);

            x.W.Write(1);
            String(x, "Mesh");
            x.W.Write((byte)1);
            Floats(x, 0, 0, 0, 1);
            x.W.Write7BitEncodedInt(0);
            x.W.Write(1);
            x.W.Write(0);
            x.W.Write(3);
            x.W.Write(0);
            x.W.Write(1);
            x.W.Write7BitEncodedInt(0);
            x.W.Write7BitEncodedInt(x.SharedCount + 1);
            x.W.Write7BitEncodedInt(x.SharedCount + 2);
            x.W.Write7BitEncodedInt(0);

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
            // Declaration: a 12-byte stride of one Vector3 (format 2) Position (usage 0) element.
            x.W.Write(12);
            x.W.Write(1);
            x.W.Write(0);
            x.W.Write(2);
            x.W.Write(0);
            x.W.Write(0);
            x.W.Write(3u);
            Floats(x, 0, 0, 0, 1, 0, 0, 0, 0, 1);

            x.Object(R + "IndexBufferReader");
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
            Floats(x, 1);
            x.W.Write(-1);
            Triangles(x);
            Floats(x, 1, 1);
            Shared(x);
        }

        /// <summary>
        /// GameModelReader: model, colour and emissive maps of the playable factions (CIR,
        /// Runners, FreeLancers), specular power and colour, bounding sphere and box, triangles,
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
                x.W.Write(3);
                for (int key = 0; key < 3; key++)
                {
                    x.W.Write(key);
                    Texture(x);
                }
            }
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
        /// HullReader: game model, emitter data, equip nodes and attach nodes (none), then the
        /// particle modifiers, maximum X rotation, mass and integrity.
        /// </summary>
        static void Hull(Xnb x)
        {
            x.Object("CydeTia.ContentReaders.HullReader" + Xnb.Game);
            GameModel(x);
            x.Object(R + "ArrayReader`1[[CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts.EmitterData" + Xnb.Game + "]]");
            x.W.Write(0u);
            x.Object(R + "ArrayReader`1[[CydeTia.Gameplay.Items.Equip.EquipNode" + Xnb.Game + "]]");
            x.W.Write(0u);
            x.Object(R + "ArrayReader`1[[CydeTia.Graphics.ThreeDimensional.Models.Hulls.AttachNode" + Xnb.Game + "]]");
            x.W.Write(0u);
            Floats(x, 1, 1, 1, 1, 1, 1, 0.5f, 1, 100);
            Shared(x);
        }

        /// <summary>
        /// SpriteSheetReader: name, texture, animation keys, then one one-frame animation per key
        /// as AnimationData2DReader reads it.
        /// </summary>
        public static void SpriteSheet(Xnb x, string[] sheet)
        {
            x.Object("CydeTia.ContentReaders.SpriteSheetReader" + Xnb.Game);
            String(x, sheet[0]);
            Texture(x);
            x.Object(R + "ArrayReader`1[[System.String]]");
            x.W.Write((uint)(sheet.Length - 1));
            for (int i = 1; i < sheet.Length; i++) String(x, sheet[i]);

            string vector2 = "Microsoft.Xna.Framework.Vector2" + Xnb.Xna;
            x.Object(R + "ArrayReader`1[[CydeTia.Graphics.TwoDimensional.SpriteSheets.AnimationData2D" + Xnb.Game + "]]");
            x.W.Write((uint)(sheet.Length - 1));
            for (int i = 1; i < sheet.Length; i++)
            {
                x.Object("CydeTia.ContentReaders.AnimationData2DReader" + Xnb.Game);
                x.Reader(R + "Vector2Reader");
                x.Object(R + "ArrayReader`1[[" + vector2 + "]]");
                x.W.Write(1u);
                Floats(x, 0, 0);
                x.Object(R + "ArrayReader`1[[" + vector2 + "]]");
                x.W.Write(1u);
                Floats(x, 1, 1);
                x.Object(R + "Vector2Reader");
                Floats(x, 1, 1);
                x.Reader(R + "RectangleReader");
                x.Object(R + "ArrayReader`1[[Microsoft.Xna.Framework.Rectangle" + Xnb.Xna + "]]");
                x.W.Write(1u);
                x.W.Write(0);
                x.W.Write(0);
                x.W.Write(1);
                x.W.Write(1);
                Floats(x, 1, 1);
                x.W.Write(1);
            }
        }

        /// <summary>
        /// BinaryReaderReader: an empty byte array.
        /// </summary>
        public static void Data(Xnb x)
        {
            x.Object("CydeTia.ContentReaders.BinaryReaderReader" + Xnb.Game);
            x.Reader(R + "ByteReader");
            x.Object(R + "ArrayReader`1[[System.Byte]]");
            x.W.Write(0u);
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
