/*
 * Defines a stealth needle mine that coasts under friction until a Gemini beacon is applied for
 * its owner. It then leaps at that target if it has been alive for TimeToActivate, the target is
 * within reach and line of sight is clear. Only the owner's local client subscribes to
 * OnGeminiApply and decides the leap, sending the new velocity in an update packet that other
 * clients replay in ReadUpdatePacket. HasAttacked switches Update from braking to facing velocity.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Obstacles;

namespace CydeTia.Gameplay.Projectiles.Mines
{
    public class BlackNeedle : Projectile
    {
        public float Friction = 0;
        /// <summary>
        /// Remaining life after a leap; it also sets the leap's reach and the trail's duration.
        /// </summary>
        public float LifetimeAfterAttack = 0;
        public float TimeToActivate = 0;
        protected bool HasAttacked = false;

        public BlackNeedle(ushort ownerUID, ProjectileAbility ability, float friction, float lifetimeAfterAttack, float timeToActivate)
            : base(ownerUID, ability)
        {
            Friction = friction;
            LifetimeAfterAttack = lifetimeAfterAttack;
            TimeToActivate = timeToActivate;
        }
        public BlackNeedle(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float friction, float lifetimeAfterAttack, float timeToActivate)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            LifetimeAfterAttack = lifetimeAfterAttack;
            TimeToActivate = timeToActivate;
        }
        public BlackNeedle(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float friction, float lifetimeAfterAttack, float timeToActivate)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            LifetimeAfterAttack = lifetimeAfterAttack;
            TimeToActivate = timeToActivate;
        }
        protected override void Initialize()
        {
            IsStealth = true;
            TintColor = Color.White;
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5f));
            HitsEnemy = 0; //Set to 1 when attacking
            if (ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                EventManager.OnGeminiApply += OnGeminiApply;
            }
            RotateToFaceDirection();
            DoStealthAlphaLogic();
        }
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            if (!HasAttacked)
            {
                // Before a leap, velocity is scaled on each update by a friction factor adjusted
                // for timeSmooth.
                Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);
            }
            else
            {
                RotateToVelocityDirection();
            }
            return base.Update(timeSmooth, isPredictionUpdate);
        }
        public void OnGeminiApply(ushort ownerUID, ushort targetUID, byte numBeacons)
        {
            // The event is raised for every Gemini application, so it is filtered by owner and
            // time alive: Lifetime 10 with 8.5 remaining is 1.5 alive, which fails a
            // TimeToActivate of 2.
            if (Lifetime - LifetimeRemaining >= TimeToActivate &&
                ownerUID == OwnerUID)
            {
                Entity target = ClientManager.EByID[targetUID];
                if (target.Live == 0 || target.CanCollide != 1 ||
                    ClientManager.EByID[OwnerUID].EntityIsEnemySmart(target) == false)
                {
                    return;
                }
                // Writes the direction to the predicted meeting point into FaceDirection, even if
                // the leap is then rejected.
                float distToTarget = MathUtil.GetDirectionAndLengthToPredictedProjectileIntersection(this, target, out FaceDirection);
                // Reach uses the same 60 factor that ReadUpdatePacket applies to latency, e.g.
                // SpeedCap 2 and LifetimeAfterAttack 0.5 give 60.
                float maxLeapLength = SpeedCap * LifetimeAfterAttack * 60.0f;
                // If the target is out of reach or blocked, the needle stays subscribed and may
                // leap on a later event.
                if (distToTarget <= maxLeapLength &&
                    ClientManager.CheckLineOfSight(
                    ClientManager.EByID[OwnerUID].Faction.Type,
                    Position,
                    BoundingSphere.Radius,
                    new Vector2(Position.X + (FaceDirection.X * distToTarget), Position.Y + (FaceDirection.Y * distToTarget)),
                    ObstructType.Projectile,
                    OwnerUID))
                {
                    //Attack!!
                    Velocity.X = FaceDirection.X * SpeedCap;
                    Velocity.Y = FaceDirection.Y * SpeedCap;
                    LifetimeRemaining = LifetimeAfterAttack;
                    HasAttacked = true;
                    // Velocity is set first because WriteUniqueUpdatePacket sends it.
                    WriteUpdatePacket();
                    DoAttackMedia();
                    //Unsubscribe
                    EventManager.OnGeminiApply -= OnGeminiApply;
                }
            }
        }
        /// <summary>
        /// Shared by the local leap and ReadUpdatePacket, so every client enables enemy hits and
        /// starts the sound and trail.
        /// </summary>
        private void DoAttackMedia()
        {
            AudioManager.PlaySmartSound3D(SBType.Loop, "blackThorn", this, 1.0f);
            HitsEnemy = 1;
            RotateToVelocityDirection();
            Entity owner = ClientManager.EByID[OwnerUID];
            ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic,
                                                   LifetimeAfterAttack,
                                                   TempEmitterDataManager.Friction,
                                                   new Color(255, 255, 255, 125),
                                                   this, BoundingSphere.Radius, 3);
        }
        protected override void WriteUniqueUpdatePacket()
        {
            // Only velocity is sent, as a half-precision Vector2 that ReadUpdatePacket reads back.
            NetManager.WriteAsHalfVector2(Velocity);
        }
        public override void ReadUpdatePacket(float latency)
        {
            Velocity = NetManager.ReadHalfVector2();
            // Latency shortens the post-leap life and adds the distance flown in the meantime,
            // e.g. velocity (3, 0) and latency 0.1 add 18 on X.
            LifetimeRemaining = LifetimeAfterAttack - latency;
            PositionCorrectionVector += Velocity * latency * 60.0f;
            DoAttackMedia();
            HasAttacked = true;
        }
        protected override void OnDeathMedia()
        {
            //If it hasn't yet attempted to attack
            if (!HasAttacked)
            {
                // Only a needle that never leapt is still subscribed; on non-owner clients this
                // removal has no effect.
                EventManager.OnGeminiApply -= OnGeminiApply;
            }
            // The 2D velocity is placed on X and Z, with Y set to 0.
            ParticleCreator.Burst(Position, new Vector3(Velocity.X, 0, Velocity.Y), BurstDataManager.E_Fire, Color.White, Scale, 1f, 0, 1f, false);
            AudioManager.PlaySound3D(SBType.Explosion, "explo1", ref Position, 1.0f);
        }
    }
}
