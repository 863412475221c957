/*
 * A beam projectile that moves at SpeedCap along its facing and trails a Back node up to Length
 * behind it. Two zap lines join the head and Back, and a sparkle emitter follows; their hues cycle
 * over time. Initialize builds these attachments and plays an opening burst and a looping sound.
 * Each Update recolours the parts and aims the owner's ability from the head backwards. It then
 * runs a laser collision over the current drawn length, applies the hits found, writes a tick hit
 * packet and clears the hit lists.
 */
#region using

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Lines;
using TempEmitter = CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump.TempEmitter;

#endregion

namespace CydeTia.Gameplay.Projectiles.Normal
{
    /// <summary>
    /// A travelling rainbow laser beam.
    /// </summary>
    public class RainbowBeam : Projectile
    {
        #region Variables

        #region Main

        //A supporting variable.
        private float Length;

        //The back portion of the laser.
        private IANode Back;

        //Lines going from the base to the Back.
        private Line L1;
        /// <summary>
        /// L1 runs from the head to Back and L2 from Back to the head. Update tints them 60 hue
        /// degrees apart and gives L2 half alpha.
        /// </summary>
        private Line L2;

        //The particle emitter.
        private TempEmitter Emitter;

        /// <summary>
        /// A random starting hue in degrees, from 0 to 360. It is shared by the opening burst and
        /// the colour cycle in Update.
        /// </summary>
        private float InitialHue;

        #endregion

        #endregion

        #region Initialization

        /// <summary>
        /// Length caps how far Back trails behind the head, and so also caps the laser collision
        /// length.
        /// </summary>
        public RainbowBeam(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float length)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Length = length;
        }

        protected override void Initialize()
        {
            // The emitter is created with this transparent tint. Update later supplies its colour
            // through ColorMultiplier.
            TintColor = Color.Transparent;

            // Both hit flags are off because this projectile's hits are gathered by
            // ClientManager.GetLaserCollisions in Update instead.
            HitsFriendly = 0;
            HitsEnemy = 0;

            RotateToFaceDirection();

            Mass = float.MaxValue;
            CanBeKilled = false;

            // Speed is fixed at SpeedCap along FaceDirection. Update relies on this when it
            // derives the distance travelled as ta * SpeedCap * 60.
            Velocity = FaceDirection * SpeedCap;

            Emitter = ParticleCreator.AddAttachedTempEmitter(
                EmitterManager.C_SageSparkle,
                Lifetime,
                TempEmitterDataManager.SageSurge,
                TintColor,
                this,
                Scale,
                0.2f);
            // The emitter is restyled after creation: streak animation, half scale and lifetime,
            // rotation velocity ranges of -1 to 1, and the existing rotation velocity multiplier
            // raised twelvefold.
            Emitter.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["photonStreaks"];
            Emitter.Emitter.ScaleMultiplier *= 0.5f;
            Emitter.Emitter.LifetimeMultiplier = 0.5f;

            Emitter.Data.StartRotationVelocityMin = -1f;
            Emitter.Data.StartRotationVelocityMax = 1f;
            Emitter.Data.EndRotationVelocityMin = -1f;
            Emitter.Data.EndRotationVelocityMax = 1f;
            Emitter.Data.StartEndRotationVelocityRatio = 1f;
            Emitter.Data.EndEndRotationVelocityRatio = 1f;
            Emitter.Emitter.RotationVelocityMultiplier *= 12f;

            //Create the Back.
            Back = ClientManager.AddIANode(Position, Vector2.Zero, Vector2.Zero, 1f, Lifetime);

            //Setup lines
            L1 = LineBatch.AddAttachedLine(
                this,
                Back,
                Scale,
                Lifetime,
                Color.White,
                LineDataManager.Zap,
                MathUtil.RandFloat(0.5f, 2f),
                MathUtil.RandFloat(0.5f, 2f),
                1f,
                true);

            L2 = LineBatch.AddAttachedLine(
                Back,
                this,
                Scale,
                Lifetime,
                Color.White,
                LineDataManager.Zap,
                MathUtil.RandFloat(0.5f, 2f),
                MathUtil.RandFloat(0.5f, 2f),
                1f,
                true);

            // Random texture offsets start the two lines at different points along their texture.
            L1.Vertex.TexCoordLocation.X = ClientManager.Rand.NextFloat();
            L2.Vertex.TexCoordLocation.X = ClientManager.Rand.NextFloat();

            InitialHue = ClientManager.Rand.NextFloat() * 360f;

            //Color of this particle's burst.
            Color cBurst = new Color(DrawUtil.HSVToRGB(new Vector3(InitialHue, 0.375f, 1f)));

            // The opening burst is pushed forward at five times FaceDirection, at double Scale, in
            // the pale starting colour of saturation 0.375.
            ParticleCreator.Burst(
                                    Position,
                                    FaceDirection * 5f,
                                    BurstDataManager.E_LaserHit,
                                    cBurst,
                                    Scale * 2f,
                                    1f,
                                    1,
                                    0.333f,
                                    false);

            AudioManager.PlaySmartSound3D(SBType.Loop, "bebopBeamLoop", this, 1f);
        }

        #endregion

        #region Logic

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            //Time Alive.
            float ta = Lifetime - LifetimeRemaining;

            // Hue advances by 720 times the time alive, wrapped to 0 to 360. For example,
            // InitialHue 100 with ta 0.25 gives 100 + 180 = 280.
            float hue = (InitialHue + (12 * 60) * ta) % 360f;
            // The distance travelled so far. Back trails by this amount until it reaches Length.
            // For example, SpeedCap 2 and ta 0.5 give 60, which is then capped at Length.
            float vel = ta * SpeedCap * 60f;

            Color c = new Color(DrawUtil.HSVToRGB(new Vector3(hue, 0.375f, 1f)));

            //Set stuff.
            Back.SetPosition(Position - FaceDirection * Math.Min(Length, vel));
            // The head line and the emitter share hue c. The return line is shifted 60 degrees and
            // drawn at alpha 127.
            L1.Vertex.Tint = c;
            L2.Vertex.Tint = new Color(DrawUtil.HSVToRGB(new Vector3((hue + 60) % 360f, 0.375f, 1f)));
            L2.Vertex.Tint.A = 127;

            Emitter.Emitter.ColorMultiplier = c;

            // The owner's ability is aimed from the head back toward Back, so the laser check
            // spans the same segment the lines draw.
            Ability player = ClientManager.EByID[OwnerUID].Abilities[AbilityID];
            player.ActivationPosition = Position;
            player.ActivationDirection = -FaceDirection;

            // The collision length matches the Back offset, and the beam's bounding sphere radius
            // is passed as its width.
            ClientManager.GetLaserCollisions(player, Math.Min(Length, vel), BoundingSphere.Radius, 1, 1, 0, 0, 0, true);

            // Hits found by the laser check are handled locally, sent as a tick hit packet, then
            // cleared, so every Update starts with empty hit lists.
            player.DoLocalHitLogic();
            player.WriteTickHitPacket();
            player.ClearHitLists();

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        /// <summary>
        /// The body is empty and the base is not called, so this override plays no death media.
        /// </summary>
        protected override void OnDeathMedia()
        {
        }


        #endregion
    }
}
