/*
 * Base for effects a field applies. It holds a tick interval and four int flags choosing whether
 * enemy or friendly entities and projectiles are affected. It offers empty virtual hooks for
 * entity, projectile and prediction effects, which subclasses override as needed.
 */
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Util;

namespace CydeTia.Gameplay.Fields
{
    public class FieldEffect
    {
        public int EffectsEnemyEntities;
        public int EffectsEnemyProjectiles;
        public int EffectsFriendlyEntities;
        public int EffectsFriendlyProjectiles;
        public float TickInterval;

        /// <summary>
        /// False by default; a subclass overrides it to report that it needs prediction.
        /// </summary>
        public virtual bool RequiresPrediction { get { return false; } }

        protected FieldEffect(float tickInterval, int effectsEnemyEntities, int effectsEnemyProjectiles, int effectsFriendlyEntities, int effectsFriendlyProjectiles)
        {
            TickInterval = tickInterval;
            EffectsEnemyEntities = effectsEnemyEntities;
            EffectsEnemyProjectiles = effectsEnemyProjectiles;
            EffectsFriendlyEntities = effectsFriendlyEntities;
            EffectsFriendlyProjectiles = effectsFriendlyProjectiles;
        }

        /// <summary>
        /// Does nothing unless a subclass overrides it; the circle is passed by ref.
        /// </summary>
        public virtual void DoEntityEffect(Entity entity, ref Circle circle) { }

        public virtual void DoProjectileEffect(Projectile projectile, ref Circle circle, float timeSmooth) { }

        public virtual void PredictionUpdate(Entity entity, ref EntityState state, ref Circle circle, float timeSmooth) { }

        /// <summary>
        /// The default is Epsilon rather than 0, so the minimum radius stays positive.
        /// </summary>
        public virtual float MinRequiredRadius() { return MathUtil.Epsilon; }
    }
}
