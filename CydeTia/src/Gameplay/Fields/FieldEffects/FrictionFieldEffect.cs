using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;

namespace CydeTia.Gameplay.Fields.FieldEffects
{
    /// <summary>
    /// Field effect that scales down the velocity of units inside the circle each tick, with
    /// heavier bodies losing less speed.
    /// </summary>
    public class FrictionFieldEffect : FieldEffect
    {
        /// <summary>
        /// Amount of friction to apply, 0-1 (0 is that the travelling object
        /// does not have its velocity effect at all, and 1 is that the travelling object is completely stopped)
        /// 
        /// base friction multiplier, min is 0
        /// </summary>
        public float FrictionMultiplier;

        /// <summary>
        /// Friction changes how entities move, so client-side prediction has to replay it as well.
        /// </summary>
        public override bool RequiresPrediction
        {
            get
            {
                return true;
            }
        }

        public FrictionFieldEffect(float frictionMultiplier, float tickInterval,
            int effectsEnemyEntities,
            int effectsEnemyProjectiles,
            int effectsFriendlyEntities,
            int effectsFriendlyProjectiles)
            : base(tickInterval,
            effectsEnemyEntities,
            effectsEnemyProjectiles,
            effectsFriendlyEntities,
            effectsFriendlyProjectiles)
        {
            FrictionMultiplier = frictionMultiplier;
        }

        public override void DoEntityEffect(Entity entity, ref Circle circle)
        {
            // Real updates use the global time smoothing, while prediction passes its own
            // timeSmooth so the replay stays consistent.
            CommonEntityEffect(entity, ref circle, ref entity.SimulationState, ClientManager.TimeSmoothMultiplier);
        }

        //Entity State Prediction entity friction effect, machine-state dependant
        public override void PredictionUpdate(Entity entity, ref EntityState state, ref Circle circle, float timeSmooth)
        {
            CommonEntityEffect(entity, ref circle, ref state, timeSmooth);
        }

        private void CommonEntityEffect(Entity entity, ref Circle circle, ref EntityState state, float timeSmooth)
        {
            //If we intersect it, apply friction
            if (circle.Intersected == 1)
            {
                //Base friction
                float friction = MathUtil.FrictionSubjectToTimeSmooth(
                    MathUtil.FrictionBasedOnMass(FrictionMultiplier, entity.Statistics.Mass.MaxReciprocal), timeSmooth);

                //Friction effect
                state.Velocity.X *= friction;
                // Entity state uses X/Z as the ground plane, whereas projectiles use 2D X/Y.
                state.Velocity.Z *= friction;
            }
        }

        public override void DoProjectileEffect(Projectile projectile, ref Circle circle, float timeSmooth)
        {
            //Dont slow immovables, split out, so nothing more is mistakenly immovable as max value!
            if (projectile.Mass == float.MaxValue)
            {
                // A mass of float.MaxValue marks an immovable projectile. Other heavy masses are
                // still slowed.
                return;
            }

            //If we intersect it, apply friction
            if (circle.Intersected == 1)
            {
                //Base friction
                float friction = MathUtil.FrictionSubjectToTimeSmooth(
                    MathUtil.FrictionBasedOnMass(FrictionMultiplier, (1.0f / projectile.Mass)),
                    timeSmooth);

                //Friction effect
                projectile.Velocity.X *= friction;
                projectile.Velocity.Y *= friction;

                // Its velocity has changed, so the projectile must send position updates to keep
                // remote copies in sync.
                projectile.WritesPeriodicUpdatePacket = true;
            }
        }
    }
}
