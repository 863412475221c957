/*
 * Removes whatever the field reaches: entities take direct damage beyond their remaining shield
 * and hull, credited to OwnerUID, and projectiles are killed when the circle reports an
 * intersection.
 */
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;

namespace CydeTia.Gameplay.Fields.FieldEffects
{
    public class KillFieldEffect : FieldEffect
    {
        public ushort OwnerUID;

        public KillFieldEffect(ushort ownerUID, float tickInterval, int effectsEnemyEntities, int effectsEnemyProjectiles, int effectsFriendlyEntities, int effectsFriendlyProjectiles)
            : base(tickInterval, effectsEnemyEntities, effectsEnemyProjectiles, effectsFriendlyEntities, effectsFriendlyProjectiles)
        {
            this.OwnerUID = ownerUID;
        }

        public override void DoEntityEffect(Entity entity, ref Circle circle)
        {
            // Example: 40 shield plus 60 hull gives 110 damage, 10% more than the entity has left.
            entity.DealDirectDamage(null, (entity.Statistics.Shield.Current + entity.Statistics.Hull.Current) * 1.1f, OwnerUID, Vector2.Zero, true);
        }

        public override void DoProjectileEffect(Projectile projectile, ref Circle circle, float timeSmooth)
        {
            // Unlike entities, a projectile is only killed when the circle is flagged as
            // intersected.
            if (circle.Intersected == 1)
                projectile.Kill(true);
        }
    }
}
