/*
 * Creates the shared textures used elsewhere for drawing and keeps them in static fields. It
 * builds five solid-color 1x1 textures and loads the shield color and normal maps through the
 * game's content manager. It builds a cone permutation map from a fixed seed and makes six 1x1
 * color and specular swatches for gas, water and terra planets. Initialize must run once, after
 * ClientManager.Device exists and before any texture field is read, because every texture field is
 * null until then.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ProceduralTextures;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Graphics {
	/// <summary>
	/// static manager for textures
	/// </summary>
	public static class TextureManager {

		public static Texture2D Black1x1;

		public static Texture2D Grey1x1;

		public static Texture2D White1x1;

		public static Texture2D Red1x1;

		public static Texture2D Blue1x1;

		public static Texture2D ShieldColorMap;

		public static Texture2D ShieldNormalMap;

		/// <summary>
		/// This is the width of one texel as a fraction of a 256-texel span (0.00390625). The half
		/// size (0.001953125) shifts a coordinate onto a texel's center.
		/// </summary>
		public static float PermutationMapTexelSize = 1.0f / 256.0f;

		public static float PermutationMapHalfTexelSize = PermutationMapTexelSize * 0.5f;

		public static Texture2D SimplexPermutationMap;

		public static Texture2D ConeSimplexPermutationMap;

		public static Texture2D GasColor;

		public static Texture2D GasSpec;

		public static Texture2D WaterColor;

		public static Texture2D WaterSpec;

		public static Texture2D TerraColor;

		public static Texture2D TerraSpec;

		public static void Initialize(Game game) {
			// A one-element SetData fills the single texel, so sampling anywhere on this texture
			// returns that one color.
			Black1x1 = new Texture2D(ClientManager.Device, 1, 1);
			Black1x1.SetData(new Color[] { Color.Black });
			Grey1x1 = new Texture2D(ClientManager.Device, 1, 1);
			Grey1x1.SetData(new Color[] { Color.Gray });
			White1x1 = new Texture2D(ClientManager.Device, 1, 1);
			White1x1.SetData(new Color[] { Color.White });
			Red1x1 = new Texture2D(ClientManager.Device, 1, 1);
			Red1x1.SetData(new Color[] { Color.Red });
			Blue1x1 = new Texture2D(ClientManager.Device, 1, 1);
			Blue1x1.SetData(new Color[] { Color.Blue });
			ShieldColorMap = game.Content.Load<Texture2D>(@"Textures\Shader\ShieldColor");
			ShieldNormalMap = game.Content.Load<Texture2D>(@"Textures\Shader\ShieldNormal");

			// Seed 1 makes GeneratePermutationMap get the same random sequence, and so the same
			// map, on every run of the same runtime.
			System.Random random = new System.Random(1);//seed it the same way for packet handling purposes
			ConeSimplexPermutationMap = SimplexNoiseGenerator.GeneratePermutationMap(random);
			
			//planet texture initialization
			GasColor = new Texture2D(ClientManager.Device, 1, 1);
			GasColor.SetData(new Color[] { new Color(165, 160, 155) });
			GasSpec = new Texture2D(ClientManager.Device, 1, 1);
			// The specular swatches put 30 out of 255 in the alpha channel, while the color
			// swatches use the three-argument constructor and stay opaque.
			GasSpec.SetData(new Color[] { new Color(68, 63, 51, 30) });
			WaterColor = new Texture2D(ClientManager.Device, 1, 1);
			WaterColor.SetData(new Color[] { new Color(17, 37, 90) });
			WaterSpec = new Texture2D(ClientManager.Device, 1, 1);
			WaterSpec.SetData(new Color[] { new Color(60, 75, 85, 30) });
			TerraColor = new Texture2D(ClientManager.Device, 1, 1);
			TerraColor.SetData(new Color[] { new Color(127, 125, 122) });
			TerraSpec = new Texture2D(ClientManager.Device, 1, 1);
			TerraSpec.SetData(new[] { new Color(60, 55, 50, 30) });
		}

	}
}
