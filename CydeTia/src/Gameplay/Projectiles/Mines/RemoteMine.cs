/*
 * A projectile that drifts while friction slows it, carries an additive light sprite tinted in its
 * owner's faction colour, and sets off an implosion of particles, sprites and sounds when it dies.
 * Each constructor passes its position and direction on to the base, then stores friction and
 * starting velocity and attaches the light. Initialize sets the stealth, hit, spin and mass flags.
 * Update damps the velocity and keeps the light's pulse and rotation matched to the mine before
 * the base update runs.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.Projectiles.Mines {
    public class RemoteMine : Projectile {
        public float Friction;
        protected AnimatedSprite Light;

        public RemoteMine(ushort ownerUID, ProjectileAbility ability, float friction, Vector2 initialVelocity, string lightAnimName)
            : base(ownerUID, ability) {
            // AddLighting comes last because it reads OwnerUID and Lifetime, and it looks the
            // owner up in ClientManager.EByID, so the owner must be registered there.
            Friction = friction; Velocity = initialVelocity; AddLighting(lightAnimName);
        }

        public RemoteMine(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float friction, Vector2 initialVelocity, string lightAnimName)
            : base(ownerUID, ref position, ref direction, ability) {
            Friction = friction; Velocity = initialVelocity; AddLighting(lightAnimName);
        }

        public RemoteMine(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float friction, Vector2 initialVelocity, string lightAnimName)
            : base(ownerUID, ref position, ref direction, ability) {
            Friction = friction; Velocity = initialVelocity; AddLighting(lightAnimName);
        }

        protected override void Initialize() {
            IsStealth = true;
            TintColor = new Color(255, 255, 255, 255);
            // The white tint is scaled by the square root of the light intensity, so the mine dims
            // less than the intensity does: an intensity of 0.64 gives a factor of 0.8.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5d));
            HitsEnemy = 1;
            AngularVelocity = 0.025f;
            WritesDeathPacket = true;
            Mass = 8;
            // This runs after IsStealth is set to true, so the stealth alpha logic sees the mine
            // as stealthed.
            DoStealthAlphaLogic();
        }

        private void AddLighting(string lightAnimName) {
			// The light is created with the mine's Lifetime, and the mine itself is passed as the
			// last argument.
			Light = ClientManager.AddAnimatedSprite(lightAnimName, AnimationType.None, BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.Tint, byte.MaxValue, ref TDManager.ScaleAlphaRotationZero, 0, ref TDManager.ScaleAlphaRotationZero, 0, Lifetime, 1, 1, 0, 0, 0, 0, 0, this, 0);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false) {
            // Friction is applied as a multiplier that depends on timeSmooth, so the velocity
            // decays each tick by an amount set by the frame timing.
            Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);
            // The alpha pulses with elapsed life: cos gives -1 to 1, which maps to 0.5 to 1.0, so
            // 127 to 255 after the byte cast. At elapsed 0 it is 255, and at about 0.52 s it is
            // 127.
            Light.Tint.A = (byte)((Math.Cos((Lifetime - LifetimeRemaining) * 6) * 0.25d + 0.75d) * 255);
            // Scaling by TintColor.A makes any fade of the mine's own tint dim the light too: a
            // TintColor.A of 128 roughly halves it.
            Light.Tint.A = (byte)(Light.Tint.A * (TintColor.A / 255.0f));
            Light.Rotation = Rotation;
            return base.Update(timeSmooth, isPredictionUpdate);
        }

        /// <summary>
        /// Both bursts and the four sprites take their size from ImpactRadius, with the distortion
        /// ring at 1.075 times the radius. The sprites hang off one IANode placed at the mine's
        /// position.
        /// </summary>
        protected override void OnDeathMedia() {
            Color c = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_DistortImplodeRing, Color.White, ImpactRadius * 1.075f, 1, 0, 0.5f, false);
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_SparkImplode, c, ImpactRadius * .09f, 1, 1, 0.5f);
            IANode headNode = ClientManager.AddIANode(Position, Vector2.Zero, Vector2.Zero, ImpactRadius, 1f);
            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.None, BlendType.Additive, c, byte.MaxValue, ref TDManager.Identity, 0, ref TDManager.AlphaZeroQuickRotate, 1, 0, 1, 1, 0, 0, 0, 0, 0, headNode);
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.None, BlendType.Additive, c, byte.MaxValue, ref TDManager.Identity, 0, ref TDManager.AlphaZeroQuickRotate, 1, 0, 1, 1, 0, 0, 0, 0, 0, headNode);
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.None, BlendType.Additive, c, byte.MaxValue, ref TDManager.Identity, 0, ref TDManager.AlphaZeroNegQuickRotate, 1, 0, 1, 1, 0, 0, 0, 0, 0, headNode);
            // Unlike the other three sprites, the reticle passes StealthAlphaMultiplier in place
            // of the two 1 arguments.
            ClientManager.AddAnimatedSprite("reloadReticleInside", AnimationType.None, BlendType.Additive, c, byte.MaxValue, ref TDManager.Identity, 0, ref TDManager.AlphaZeroQuickRotate, 1, 0, StealthAlphaMultiplier, StealthAlphaMultiplier, 0, 0, 0, 0, 0, headNode);
            AudioManager.PlaySound3D(SBType.Explosion, "explo1", ref Position);
            AudioManager.PlaySound3D(SBType.Ability, "tone", ref Position);
        }
    }
}
