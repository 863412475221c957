/*
 * Drives an unkillable plasma blob projectile that slows under friction and changes size over its
 * life. Each update while game time runs, it damages and heats every enemy of its owner that it
 * overlaps. The constructor sets the end scale, friction, heat and an added starting velocity.
 * Initialize sets the owner's faction tint, a spinning flare sprite, an attached particle emitter
 * and a forward push. Update scales damage, heat and opacity by sqrt(1 − life ratio), so the blob
 * is strongest at spawn and fades to nothing at the end of its lifetime. It then defers to the
 * base Projectile update.
 */
using System;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using Microsoft.Xna.Framework;
using System.IO;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using CydeTia.Gameplay.Entities.Ships;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class PlasmaLauncherParticle : Projectile
    {
        // +----+ Constructor Fields
        protected float EndScale;
        protected float InitScale;
        protected float Friction;
        protected float Heat;
        public PlasmaLauncherParticle(ushort ownerUID, ref Vector2 position, ref Vector2 direction,
            ProjectileAbility ability, float endScaleRatio, float friction, Vector2 initialVelocity, float heat = 0f)
            : base(ownerUID, ref position, ref direction, ability)
        {
            // Uses Scale as it stands after the base constructor runs. For example, Scale 2 and
            // endScaleRatio 0.5 give an EndScale of 1.
            this.EndScale = this.Scale * endScaleRatio;
            this.Friction = friction;
            this.Heat = heat;

            // Adds to whatever velocity the base constructor already set, so initialVelocity can
            // carry the launcher's motion into the shot.
            this.Velocity += initialVelocity;
        }

        protected AnimatedSprite Sprite;
        protected override void Initialize()
        {
            CanBeKilled = false;

            BlendMode = BlendType.Additive;

            // The starting point of the lerp in Update; Scale itself is overwritten every update,
            // so the starting size has to be kept here.
            InitScale = Scale;

            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            // Only enemies are hit; this matches the EntityIsEnemySmart check in Update.
            HitsFriendly = 0;
            HitsEnemy = 1;

            Mass = float.MaxValue;

            CellOffset = (byte)ClientManager.Rand.Next(100);

            Rotation = MathHelper.TwoPi * (float)ClientManager.Rand.NextDouble();
            // Spin rate is uniform in [-0.125, 0.125]; the flare sprite below gets the negated
            // rate, so it turns the opposite way to the projectile.
            AngularVelocity = MathHelper.Lerp(-0.125f, 0.125f, (float)ClientManager.Rand.NextDouble());

            Sprite = ClientManager.AddAnimatedSprite("flare", AnimationType.Loop, BlendType.Additive, TintColor, 200, ref TDManager.ScaleAlphaRotationZero, 0f, ref TDManager.AlphaRotationZero, 0.2f, Lifetime, 1f, 1f, 0f, 0f, 0f, (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi, -AngularVelocity, this, (byte)ClientManager.Rand.Next(100));

            var emsetup = Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.AddAttachedTempEmitter(Graphics.ThreeDimensional.ParticleSystem.EmitterManager.F_ShipBreaks_Generic, Lifetime,
                Graphics.ThreeDimensional.ParticleSystem.TempEmitterDataManager.Friction, Color.White, this);
            emsetup.MultiplyEmissionTimes(5f);
            emsetup.Emitter.ScaleEmitter(11f);
            emsetup.Emitter.RotationVelocityMultiplier = 3;

            // Adds 40% of SpeedCap along the facing, on top of the velocities set by the base and
            // by this constructor.
            Velocity += FaceDirection * SpeedCap * 0.4f;
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Applies friction through MathUtil so that the decay takes timeSmooth into account.
            Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);

            float ratio = LifeRatio;
            Scale = MathHelper.Lerp(InitScale, EndScale, ratio);

            // Fade factor: a life ratio of 0 gives 1, 0.75 gives 0.5 and 1 gives 0, so damage,
            // heat and alpha all fall off faster near the end.
            float physRatio = (float)Math.Sqrt(1f - ratio);
            float damage = Damage * physRatio;
            float heat = Heat * physRatio;
            // The byte cast truncates; a factor of 0.5 gives 127.5, stored as 127.
            TintColor.A = (byte)(physRatio * 255);
            
            Sprite.LiveTransition.Alpha = TintColor.A;

            Entity owner = ClientManager.EByID[OwnerUID];
            Entity eIt;
            float sqrRadius;
            Vector2 distancesBetween = Vector2.Zero;
            // When game time is frozen no damage or heat is dealt, but scale and fade above still
            // change.
            if (ClientManager.GameTimeMultiplier != 0.0)
            {
                // Narrows the candidates to entities near the blob's radius before the exact
                // circle test.
                ClientManager.EntityByPartition.Filter(Position, BoundingSphere.Radius);
                for (int i = 0; i < ClientManager.EntityByPartition.FilteredResult.Count; ++i)
                {
                    eIt = ClientManager.EntityByPartition.FilteredResult[i];

                    if (owner.EntityIsEnemySmart(eIt))
                    {
                        // Compares squared distance with the squared sum of radii so no square
                        // root is needed. For example, radii 10 and 20 give 900, and an offset of
                        // (30, 0) gives 900, which counts as a hit because the test is <=.
                        sqrRadius = BoundingSphere.Radius + eIt.BoundingSphere.Radius;
                        sqrRadius *= sqrRadius;
                        distancesBetween.X = Position.X - eIt.Position2D.X; distancesBetween.Y = Position.Y - eIt.Position2D.Y;
                        if (distancesBetween.X * distancesBetween.X + distancesBetween.Y * distancesBetween.Y <= sqrRadius)
                        {
                            // Damage is per update times timeSmooth, so a target that stays inside
                            // takes damage over time rather than once. distancesBetween points
                            // from the target toward the blob.
                            eIt.DealDirectDamage(owner.Abilities[AbilityID], damage * timeSmooth, OwnerUID, distancesBetween, false);
                            eIt.EffectStatistic(StatType.Heat, heat * timeSmooth, OwnerUID, false);
                        }
                    }
                }
            }

            // The base update runs after the hit pass, and its result is returned unchanged.
            return base.Update(timeSmooth, isPredictionUpdate);
        }
    }
}
