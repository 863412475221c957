using System;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Projectiles.Mines
{
    /// <summary>
    /// Mine that arms after TimeToActivate, lunges at the first enemy it can reach within a forward
    /// arc, and slows whatever it hits.
    /// </summary>
    public class PounceMine : Projectile
    {
        /// <summary>
        /// The friction to decelerate this upon initial placement, 0-1
        /// </summary>
        public float Friction;

        /// <summary>
        /// Length of time this persists after attacking
        /// </summary>
        public float LifetimeAfterAttack;

        /// <summary>
        /// Duration of slow (seconds)
        /// </summary>
        public float SnareDuration;

        /// <summary>
        /// Time (seconds) between this being created and becoming armed to attack
        /// </summary>
        public float TimeToActivate;

        /// <summary>
        /// Whether or not this has attacked.  Will be set on either the actual attack or a backtrack after the fact.
        /// Will only execute this specific enemy-effect block once.
        /// </summary>
        protected bool HasAttacked;

        /// <summary>
        /// Sprite for lighting, it will flash to indicate when it becomes armed
        /// </summary>
        protected AnimatedSprite Light;

        /// <summary>
        /// Radius enemies will be detected in once armed
        /// </summary>
        protected float Radius;

        public PounceMine(ushort ownerUID, ProjectileAbility ability, float friction, float lifetimeAfterAttack, string lightAnimName,
            float snareDuration,
            float timeToActivate)
            : base(ownerUID, ability)
        {
            Friction = friction;
            LifetimeAfterAttack = lifetimeAfterAttack;
            SnareDuration = snareDuration;
            TimeToActivate = timeToActivate;

            AddLighting(lightAnimName);
        }

        public PounceMine(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability,
            float friction, float lifetimeAfterAttack, string lightAnimName,
            float snareDuration,
            float timeToActivate)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            LifetimeAfterAttack = lifetimeAfterAttack;
            SnareDuration = snareDuration;
            TimeToActivate = timeToActivate;

            AddLighting(lightAnimName);
        }

        public PounceMine(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability,
            float friction, float lifetimeAfterAttack, string lightAnimName,
            float snareDuration,
            float timeToActivate)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            LifetimeAfterAttack = lifetimeAfterAttack;
            SnareDuration = snareDuration;
            TimeToActivate = timeToActivate;

            AddLighting(lightAnimName);
        }

        protected override void Initialize()
        {
            IsStealth = true;

            TintColor = Color.White;
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, .5f));

            // Unlike StealthMine, enemy hits are on from the start. Only the lunge waits for
            // TimeToActivate.
            HitsEnemy = 1; //Armed by default

            Mass = 8;

            AngularVelocity = 0.05f;

            DoStealthAlphaLogic();
        }

        private void AddLighting(string lightAnimName)
        {
            Light = ClientManager.AddAnimatedSprite(lightAnimName, AnimationType.None, BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.Tint,
                (byte)byte.MaxValue, ref TDManager.ScaleAlphaRotationZero, 0, ref TDManager.ScaleAlphaRotationZero, 0, Lifetime, 1, 1, 0, 0, 0, 0, 0, this, 0);

            // The detection radius is the distance the mine covers at SpeedCap over
            // LifetimeAfterAttack, with speed taken per frame at 60 frames a second. For example,
            // a SpeedCap of 5 and 2 seconds gives a radius of 600.
            Radius = LifetimeAfterAttack * SpeedCap * 60f;
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            //While we have not yet attacked
            if (!HasAttacked)
            {
                //Decelerate
                Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);

                //If its time to attack has passed
                if (Lifetime - LifetimeRemaining >= TimeToActivate)
                {
                    //Find the owner of this mine
                    Entity Owner = ClientManager.EByID[OwnerUID];

                    //If the local is the owner, we execute the logic
                    if (Owner.IsLocal == 1)
                    {
                        // The partition is searched out to twice the radius, because the predicted
                        // intersection point can lie farther out than the target's current
                        // position.
                        ClientManager.EntityByPartition.Filter(Position, Radius + Radius);

                        for (int i = 0; i < ClientManager.EntityByPartition.FilteredResult.Count; i++)
                        {
                            Entity entity = ClientManager.EntityByPartition.FilteredResult[i];

                            if (entity.IsTargetableBy(Owner) &&
                                !entity.IsImmovable && !entity.IsWObject &&
                                Owner.EntityIsEnemySmart(entity))
                            {
                                // This writes the aim direction straight into FaceDirection and
                                // returns the distance to the predicted point where the mine meets
                                // the target.
                                float distanceToIntersection = MathUtil.GetDirectionAndLengthToPredictedProjectileIntersection(this, entity, out FaceDirection);

                                //Within range
                                if (distanceToIntersection <= Radius)
                                {
                                    //Within scan arc, and within the visual radius at the actual intersection point, and has line of sight
                                    if (FaceDirection.X * Math.Cos(Rotation) + FaceDirection.Y * Math.Sin(-Rotation) > MathUtil.CosPiOver12 && ClientManager.CheckLineOfSight(Owner.Faction.Type,
                                        Position, BoundingSphere.Radius,
                                        new Vector2(Position.X + FaceDirection.X * distanceToIntersection, Position.Y + FaceDirection.Y * distanceToIntersection),
                                        ObstructType.Projectile, OwnerUID))
                                    {
                                        // Once committed to a target, the mine stops spinning and
                                        // travels at full speed along the aim line for
                                        // LifetimeAfterAttack seconds.
                                        AngularVelocity = 0;
                                        Velocity = FaceDirection * SpeedCap;
                                        RotateToVelocityDirection();
                                        LifetimeRemaining = LifetimeAfterAttack;

                                        //Mark as done so we dont needlessly repeat expiry
                                        HasAttacked = true;

                                        // Only the owner's client runs the search. It sends the
                                        // lunge velocity to everyone else, and they apply it in
                                        // ReadUpdatePacket.
                                        WriteUpdatePacket();
                                        DoAttackMedia();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Update the light
            //Not armed, keep it dimmed
            float elapsed = (Lifetime - LifetimeRemaining);

            if (elapsed <= TimeToActivate)
            {
                // Ramps up from 0 to 255 while arming. A TimeToActivate of 0 would divide by zero
                // here.
                Light.Tint.A = (byte)((elapsed / TimeToActivate) * (byte.MaxValue));
            }
            else //Armed, alternate bright, ensure this isn't above borders
            {
                // Once armed, the alpha swings between 0.5 and 1.0 of 255, which is 127 to 255.
                Light.Tint.A = (byte)((Math.Cos((Lifetime - LifetimeRemaining) * 12) * .25f + .75f) * (byte.MaxValue));
            }

            //Fade out with this
            Light.Tint.A = (byte)(Light.Tint.A *
                (TintColor.A / 255.0f));

            Light.Rotation = Rotation;

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        private void DoAttackMedia()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            //We already dash, dont rotate this

            //Particles
            ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic, LifetimeAfterAttack, TempEmitterDataManager.Friction, new Color(255, 255, 255, 125), this,
                BoundingSphere.Radius, 3);
        }

        /// <summary>
        /// Only the velocity is sent, because receiving any update means the mine has attacked.
        /// </summary>
        protected override void WriteUniqueUpdatePacket()
        {
            //More advanced position model with velocity, should work much better
            NetManager.WriteAsHalfVector2(Velocity);

            //It is also not synced to time elapsed, but its an artificially set time to elapsed anyway, its different than most projectiles (still synced to seconds remaining at least)
        }

        public override void ReadUpdatePacket(float latency)
        {
            //More advanced position model with velocity, should work much better
            Velocity = NetManager.ReadHalfVector2();

            // The remaining life and the position are both moved forward by the latency, so remote
            // copies line up with where the owner's copy has got to.
            LifetimeRemaining = LifetimeAfterAttack - latency;

            PositionCorrectionVector += Velocity * latency * 60f;

            DoAttackMedia();
            HasAttacked = true;
            AngularVelocity = 0;
            RotateToVelocityDirection();
        }

        /// <summary>
        /// The friction sprite is attached to the snare buff, so it lasts only as long as the snare
        /// does.
        /// </summary>
        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            //Apply the snare
            Buff snare = BuffManager.F_Hard.Apply(OwnerUID, enemyUID, SnareDuration, 0, 0);

            if (snare != null)
            {
                //Friction media
                ClientManager.AddAnimatedSprite("friction", AnimationType.None, BlendType.Additive, DrawUtil.FrictionTint,
                    (byte)byte.MaxValue, ref TDManager.AlphaRotationZero, StealthAlphaMultiplier, ref TDManager.AlphaRotationZero, StealthAlphaMultiplier, snare.Duration, 1.5f, 1.5f, 0, 0,
                    0, 0, 0.075f, snare, 0);
            }

            base.EnemyHitLogic(enemyUID, relativeHitPosition);
        }

        protected override void OnDeathMedia()
        {
            //Make an explosion
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_SolarFlare[1],
                Color.White, Scale, 1, 0, 1, false);

            AudioManager.PlaySound3D(SBType.Explosion, "explo1", ref Position, 1f);
        }
    }
}
