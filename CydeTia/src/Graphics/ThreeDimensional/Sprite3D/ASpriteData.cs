using Microsoft.Xna.Framework;

using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Lines;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Sprite3D {
	/// <summary>
	/// Data container for sprite creation. A bit wasteful in memory, but it reduces the number of parameters passed around in loops dealing with spriteDatas.
	/// </summary>
	public class ASpriteData {
		public string Animation;
		public Color Tint;
		public BlendType Blend;
		public AnimationType AnimType;
		public float ScaleX, ScaleY, YPos, Rotation, AngVel;
		public bool OrientToTarget;
		
		/// <summary>
		/// Constructor. Sets appropriate fields.
		/// </summary>
		/// <param name="animation">the animation to sample from</param>
		/// <param name="tint">the tint of the sprite</param>
		/// <param name="scaleX">the local X scale of the sprite</param>
		/// <param name="scaleY">the local Y scale of the sprite</param>
		/// <param name="blend">the blend type of the sprite</param>
		/// <param name="rotation">the starting rotation of the sprite</param>
		/// <param name="angVel">the angular velocity of the
		/// sprite</param>
		/// <param name="yPos">the local Y position of the
		/// sprite</param>
		public ASpriteData(string animation, Color tint, float scaleX = 1, float scaleY = 1,
		                   BlendType blend = BlendType.Alpha, float rotation = 0, float angVel = 0,
		                   float yPos = 0, AnimationType animType = AnimationType.Loop, bool orientToTarget = false,
		                   bool doLightingLogic = false) {
			Animation = animation;
			Tint = tint;
			Blend = blend;
			AnimType = animType;
			ScaleX = scaleX;
			ScaleY = scaleY;
			YPos = yPos;
			Rotation = rotation;
			AngVel = angVel;
			OrientToTarget = orientToTarget;
			DoLightingLogic = doLightingLogic;
		}
		/// <summary>
		/// Read only by AddSprite, and only when Blend is Alpha.
		/// </summary>
		public bool DoLightingLogic;

		/// <summary>
		/// Lighting scales only the caller's tint, and only for alpha-blended sprites with
		/// DoLightingLogic set; the result is then multiplied with this data's own Tint. The
		/// default lifetime of float.MaxValue keeps the sprite until it is removed some other way.
		/// </summary>
		public AnimatedSprite AddSprite(IAnimated target, Color tint, float lifetime = float.MaxValue) {
			if ((int)Blend == (int)BlendType.Alpha && DoLightingLogic)
				DrawUtil.MultiplyColorIntensity(ref tint, SatelliteManager.SpriteLightIntensityValue);
			// The alpha passed separately is this data's Tint.A, not the alpha of the combined
			// colour. With OrientToTarget set, the starting rotation is taken from the target now
			// and the stored Rotation is ignored.
			return ClientManager.AddAnimatedSprite(Animation, AnimType, Blend, DrawUtil.MultiplyColors(Tint, tint), Tint.A,
			                                       ref TDManager.AlphaRotationZero, 0.1f, ref TDManager.AlphaRotationZero, 0.1f, lifetime,
			                                       ScaleX, ScaleY, 0, 0, YPos, OrientToTarget ? target.GetRotation() : Rotation, AngVel, target);
		}
	}
}
