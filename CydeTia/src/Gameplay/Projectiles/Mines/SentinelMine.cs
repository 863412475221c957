/*
 * Implements a mine projectile that drifts and slows under friction while its attached light fades
 * in, and then pulses. On the client that owns it, the mine listens for direct-damage events. Once
 * the activation time has passed and a live, collidable enemy deals the owner more than 1 damage,
 * the mine checks range and line of sight. If both pass, it launches at SpeedCap toward the
 * predicted intercept, resets its lifetime, sends an update packet and stops listening. Other
 * clients apply that launch in ReadUpdatePacket. On death it removes any remaining subscription,
 * then bursts and plays an explosion sound.
 */
using System;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;

namespace CydeTia.Gameplay.Projectiles.Mines
{
    /// <summary>
    /// Mine that attacks enemies who damage its owner when they are in view
    /// </summary>
    public class SentinelMine : Projectile
    {
        /// <summary>
        /// Per-update velocity damping passed to MathUtil.FrictionSubjectToTimeSmooth; it is
        /// applied only until the mine has attacked.
        /// </summary>
        public float Friction;
        /// <summary>
        /// On attack this replaces LifetimeRemaining, and it also scales the maximum radar
        /// distance.
        /// </summary>
        public float LifetimeAfterAttack;
        /// <summary>
        /// Elapsed lifetime after which the light stops fading in and damage events can trigger an
        /// attack.
        /// </summary>
        public float TimeToActivate;

        /// <summary>
        /// Stops friction once set, and tells OnDeathMedia whether the damage handler was already
        /// removed.
        /// </summary>
        protected bool HasAttacked;

        protected AnimatedSprite Light;

        public SentinelMine(ushort ownerUID, ProjectileAbility ability, float friction, float lifetimeAfterAttack, float timeToActivate, Vector2 initialVelocity, string lightAnimName)
            : base(ownerUID, ability)
        {
            Friction = friction;            
            LifetimeAfterAttack = lifetimeAfterAttack;
            TimeToActivate = timeToActivate;
            Velocity = initialVelocity;

            AddLighting(lightAnimName);
        }

        public SentinelMine(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float friction, float lifetimeAfterAttack, float timeToActivate, Vector2 initialVelocity, string lightAnimName)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            LifetimeAfterAttack = lifetimeAfterAttack;
            TimeToActivate = timeToActivate;
            Velocity = initialVelocity;

            AddLighting(lightAnimName);
        }

        public SentinelMine(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float friction, float lifetimeAfterAttack, float timeToActivate, Vector2 initialVelocity, string lightAnimName)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            LifetimeAfterAttack = lifetimeAfterAttack;
            TimeToActivate = timeToActivate;
            Velocity = initialVelocity;

            AddLighting(lightAnimName);
        }

        protected override void Initialize()
        {
            TintColor = Color.White;
            // Scales white by the square root of SpriteLightIntensityValue, for example 4 gives a
            // multiplier of 2.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5));

            HitsEnemy = 1;

            AngularVelocity = 0.045f;

            Entity owner = ClientManager.EByID[OwnerUID];

            // Only the owner's local client subscribes, so only that client decides when to
            // attack; other clients learn of it through ReadUpdatePacket.
            if (owner.IsLocal == 1)
                EventManager.OnDealDirectDamage += new OnDealDirectDamageEvent(DealDirectDamage);

            Mass = 8f;
        }

        private void AddLighting(string lightAnimName)
        {
            // The light is tinted with the owner's faction colour and attached to this mine, with
            // a lifetime of the already set Lifetime plus 15.
            Light = ClientManager.AddAnimatedSprite(lightAnimName, AnimationType.None, BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.Tint, 255, 
                ref TDManager.ScaleAlphaRotationZero, 0, ref TDManager.ScaleAlphaRotationZero, 0, Lifetime + 15, 1, 1,
                0, 0, 0, 0, 0, this);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            if (!HasAttacked)
                Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);
            
            // Time elapsed since spawn, because LifetimeRemaining counts down from Lifetime.
            float currentLifetime = Lifetime - LifetimeRemaining;

            // While activating, alpha rises linearly, so halfway through it is about 127. After
            // that, cos(t*12)*0.25+0.75 keeps it pulsing between about 127 and 255.
            if (currentLifetime <= TimeToActivate)
                Light.Tint.A = (byte)((currentLifetime / TimeToActivate) * byte.MaxValue);                
            else
                Light.Tint.A = (byte)((Math.Cos((Lifetime - LifetimeRemaining) * 12) * 0.25 + 0.75) * byte.MaxValue);
            Light.Rotation = Rotation;
            
            return base.Update(timeSmooth, isPredictionUpdate);
        }

        public void DealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Hits of 1 damage or less never trigger the mine.
            if (damage <= 1)
                return;

            // Reacts only after activation and only to damage received by the mine's owner.
            if (Lifetime - LifetimeRemaining >= TimeToActivate && recieverUID == OwnerUID)
            {
                Entity dealer = ClientManager.EByID[dealerUID];
                // Ignores world objects, dealers that are not enemies of the owner, and dead or
                // non-collidable dealers.
                if(dealer.IsWObject || !ClientManager.EByID[OwnerUID].EntityIsEnemySmart(dealer) || dealer.Live == 0 || dealer.CanCollide != 1)
                    return;

                // Writes the direction to the predicted intercept with the dealer into
                // FaceDirection and returns the distance to that point.
                float distance = MathUtil.GetDirectionAndLengthToPredictedProjectileIntersection(this, dealer, out FaceDirection);

                // Reach is SpeedCap * LifetimeAfterAttack * 60; for example SpeedCap 5 and
                // LifetimeAfterAttack 2 give 600.
                float maxRadarDistance = SpeedCap * LifetimeAfterAttack * 60;
                // The sight line runs from the mine to the predicted intercept point, using the
                // owner's faction and the mine's radius.
                if (distance <= maxRadarDistance && ClientManager.CheckLineOfSight(ClientManager.EByID[OwnerUID].Faction.Type,
                    Position, BoundingSphere.Radius,
                    new Vector2(Position.X + FaceDirection.X * distance, Position.Y + FaceDirection.Y * distance),
                    ObstructType.Projectile, OwnerUID))
                {
                    Velocity = FaceDirection * SpeedCap;
                    LifetimeRemaining = LifetimeAfterAttack;
                    HasAttacked = true;
                    // Velocity and lifetime are set before this call because
                    // WriteUniqueUpdatePacket sends the new Velocity.
                    WriteUpdatePacket();
                    DoAttackMedia();

                    // Unsubscribing makes the mine attack at most once.
                    EventManager.OnDealDirectDamage -= new OnDealDirectDamageEvent(DealDirectDamage);
                }
            }
        }

        private void DoAttackMedia()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic, LifetimeAfterAttack,
                TempEmitterDataManager.Friction, new Color(255, 255, 255, 125), this, BoundingSphere.Radius, 3);
        }

        protected override void WriteUniqueUpdatePacket()
        {
            // Only the launch velocity is sent, at half precision.
            NetManager.WriteAsHalfVector2(Velocity);
        }

        public override void ReadUpdatePacket(float latency)
        {
            Velocity = NetManager.ReadHalfVector2();
            // The receiver shortens the lifetime by the latency and adds velocity * latency * 60
            // to PositionCorrectionVector so it catches up with the sender.
            LifetimeRemaining = LifetimeAfterAttack - latency;
            PositionCorrectionVector += Velocity * latency * 60;
            
            DoAttackMedia();
            HasAttacked = true;
        }

        protected override void OnDeathMedia()
        {
            // After an attack the handler was already removed; removing a delegate that was never
            // added is a no-op for C# events.
            if (!HasAttacked)
                EventManager.OnDealDirectDamage -= new OnDealDirectDamageEvent(DealDirectDamage);

            // The 2D velocity is mapped onto the X/Z plane for the 3D burst.
            ParticleCreator.Burst(Position, new Vector3(Velocity.X, 0, Velocity.Y), BurstDataManager.E_Fire, Color.White, Scale, 1, 0, 1, false);

            AudioManager.PlaySound3D(SBType.Explosion, "explo1", ref Position, 1f);
        }
    }
}
