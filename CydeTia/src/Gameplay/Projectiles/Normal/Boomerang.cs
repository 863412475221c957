/*
 * Boomerang projectile that flies out along its facing at full speed and later turns and homes
 * back onto its owner. The owning client decides when to turn, from the time elapsed against
 * TimeTillReturn. It sends an update packet, and other copies react in ReadUpdatePacket by setting
 * HasTurned. Enemies are not hit directly; a damage field bound to the projectile does the damage.
 * Death is blocked until the returning boomerang reaches its owner. Kill then clears the owner's
 * ability cooldowns before the base death logic runs.
 */
using System;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    /// <summary>
    /// A light blue, slightly transparent sine wave.
    /// When the projectile dies, the owner's ability cooldown is instantly refreshed.
    /// </summary>
    public class Boomerang : Projectile
    {
        #region Fields

        /// <summary>
        /// The amount of time in seconds until the boomerang returms to its owner.
        /// </summary>
        public float TimeTillReturn;

        /// <summary>
        /// Flags whether the boomerang has turned around and is returning to its owner.
        /// </summary>
        protected bool HasTurned;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a new boomerang.
        /// </summary>
        public Boomerang(ushort ownerUID, ProjectileAbility ability, float minTimeTillReturn, float maxTimeTillReturn) 
            : base(ownerUID, ability)
        {
            // The charge picks a point between the two return times: with min 1, max 3 and
            // ChargeRatio 0.5 the boomerang turns after 2 seconds.
            TimeTillReturn = MathHelper.Lerp(minTimeTillReturn, maxTimeTillReturn, ChargeRatio);
        }
        
        /// <summary>
        /// Creates a new boomerang.
        /// </summary>
        public Boomerang(ushort ownerUID, ref Vector2 position, ref Vector2 direction,
            ProjectileAbility ability, float minTimeTillReturn, float maxTimeTillReturn) : base(ownerUID, ref position, ref direction, ability)
        {
            TimeTillReturn = MathHelper.Lerp(minTimeTillReturn, maxTimeTillReturn, ChargeRatio);
        }

        /// <summary>
        /// Creates a new boomerang.
        /// </summary>
        public Boomerang(ushort ownerUID, ref Vector3 position, ref Vector2 direction,
            ProjectileAbility ability, float minTimeTillReturn, float maxTimeTillReturn) : base(ownerUID, ref position, ref direction, ability)
        {
            TimeTillReturn = MathHelper.Lerp(minTimeTillReturn, maxTimeTillReturn, ChargeRatio);
        }

        /// <summary>
        /// Sets up visuals, damage and sound from the state the constructors left, reading
        /// Lifetime, ChargeRatio and the owner's faction.
        /// </summary>
        protected override void Initialize()
        {
            WritesDeathPacket = true;

            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            // Direct enemy hits are turned off because damage comes from the DamageFieldEffect
            // field added below, which is given this projectile and its bounding radius.
            HitsEnemy = 0;

            AngularVelocity = 0.35f;
            // Higher charge spins slower: ChargeRatio 0 keeps 0.35, ChargeRatio 1 gives 0.35 * 0.6
            // = 0.21.
            AngularVelocity = MathHelper.Lerp(AngularVelocity * 0.6f, AngularVelocity, 1 - ChargeRatio);

            // Starts at SpeedCap straight away, so it has no ramp-up on launch.
            Velocity = FaceDirection * SpeedCap;

            // Stays alive until Update sees it back at its owner and sets this to true just before
            // calling Kill.
            CanBeKilled = false;

            Mass = 8f;

            // The overload sprite lasts Lifetime, starts at a random angle in 0..2π, and spins at
            // the charge-scaled AngularVelocity.
            ClientManager.AddAnimatedSprite("overload", AnimationType.Stop, BlendType.Additive,
                    TintColor, 255, ref TDManager.ScaleAlphaRotationZero,
                    StealthAlphaMultiplier, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, Lifetime,
                MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0.0f, 0.0f, 0.0f, (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi, 
                    AngularVelocity,
                this, 0);

            // Damage Field.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, true, false, OwnerUID, AbilityID, Lifetime, BoundingSphere.Radius, 0,
                    this, null, null, null, Color.White, "", new DamageFieldEffect(Damage, OwnerUID, AbilityID, 0.05f, 1, 0, false)));

            // Passed to the engine emitter as the alpha of the face-direction border.
            float faceDirectionBorderAlpha = 0.5f;

            // Engine.
            bool isStealthEnabled = false;

            VStreamBatch.AddEmitter(Lifetime, 0.125f, "solid", BlendType.Additive,
                this, TintColor, TintColor, 0, VStreamData.Engine, UpdatePacketLifetimeRemainingCutOff, StealthAlphaMultiplier, 10, 0, 250, 0, 1, 1, -0.2f, 0.5f, 0.5f,
                1, 1, faceDirectionBorderAlpha, true, isStealthEnabled);

            // The looping sound is tied to this projectile rather than to a fixed position.
            AudioManager.PlaySmartSound3D(SBType.Loop, "boomerangLoop", this, 1);
        }
        #endregion Constructors

        #region Logic

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Only the owner's local client checks the turn time, so one machine decides when it
            // turns. Elapsed time is Lifetime minus LifetimeRemaining: with Lifetime 5,
            // LifetimeRemaining 3 and TimeTillReturn 2 it turns now.
            if (owner.IsLocal == 1 && HasTurned == false &&
                Lifetime - LifetimeRemaining >= TimeTillReturn)
            {
                // Tells other clients it has turned; their copies set HasTurned in
                // ReadUpdatePacket.
                WriteUpdatePacket();
                // From here on its mass is set to the largest float value.
                Mass = float.MaxValue;
                HasTurned = true;
            }

            if (HasTurned)
            {
                // Find new vector towards owner.
                Vector2 direction;
                // Rebuilt every frame from the owner's current position, so it chases a moving
                // owner.
                direction.X = owner.Position2D.X - Position.X;
                direction.Y = owner.Position2D.Y - Position.Y;
                // The epsilon keeps the division non-zero when it sits exactly on the owner. For
                // an owner offset (3, 4) the distance is about 5 and the direction (0.6, 0.8).
                float distance = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y) + MathUtil.Epsilon;
                direction.X = direction.X / distance;
                direction.Y = direction.Y / distance;

                // Set velocity
                Velocity = direction * SpeedCap;

                // If local, set allow death now that it has turned, and remove if close to owner.
                if (owner.IsLocal == 1)
                {
                    // It counts as caught once the centre distance is within both radii added
                    // together. The distance carries the epsilon, which is negligible here.
                    float interactionRadius = owner.BoundingSphere.Radius + BoundingSphere.Radius;
                    if (distance <= interactionRadius)
                    {
                        // Death has to be enabled before Kill, since it was disabled in
                        // Initialize. Kill(true) also writes the kill packet.
                        CanBeKilled = true;
                        Kill(true);
                    }
                }
            }

            SetFaceDirectionToRotation();

            // The velocity and facing are set before the base update moves the projectile with
            // them.
            return base.Update(timeSmooth, isPredictionUpdate);
        }
        public override void ReadUpdatePacket(float latency)
        {
            // Any update packet received means the owner turned it, so the copy switches to homing
            // back.
            HasTurned = true;
        }

        public override void Kill(bool writeKillPacket = false)
        {
            // Reset owner ability cooldown.
            Entity owner = ClientManager.EByID[OwnerUID];
            // Both the ability and its ModifiedAbility have their cooldowns cleared, which assumes
            // the ability at AbilityID is a ChargingAbility.
            owner.Abilities[AbilityID].CooldownRemaining = 0f;
            (owner.Abilities[AbilityID] as Abilities.ChargedAbilities.ChargingAbility).ModifiedAbility.CooldownRemaining = 0f;

            // Continue death logic.
            base.Kill(writeKillPacket);
        }
        #endregion Logic
    }
}
