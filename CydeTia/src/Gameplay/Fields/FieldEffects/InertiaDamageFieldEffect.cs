/*
 * A field effect that damages immovable entities touching Target, scaled by their relative speed
 * and Target's maximum mass, crediting the damage to one ability of the owner entity.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;

namespace CydeTia.Gameplay.Fields.FieldEffects
{
    public class InertiaDamageFieldEffect : FieldEffect
    {
        public Entity Target;
        public float DamagePerInertia;
        public ushort OwnerUID;
        public ushort AbilityID;
        public bool PlayAudio;

        public InertiaDamageFieldEffect(Entity target, float damagePerInertia, ushort ownerUID, ushort abilityID, float tickInterval, 
            int effectsEnemies = 1, int effectsFriendlies = 0, bool playAudio = false)
            : base(tickInterval, effectsEnemies, 0, effectsFriendlies, 0)
        {
            Target = target;
            DamagePerInertia = damagePerInertia;
            OwnerUID = ownerUID;
            AbilityID = abilityID;
            PlayAudio = playAudio;

            // Example: a requested 0.005 s interval is raised to 1/60 s.
            TickInterval = Math.Max(TickInterval, 1f/60f); //This effect can only tick once per frame.
        }

        public override void DoEntityEffect(Entity entity, ref Circle circle)
        {
            // Entities that are not immovable take no damage.
            if (entity.IsImmovable)
            {
                float radius = Target.BoundingSphere.Radius + entity.BoundingSphere.Radius;
                // Touching means the squared centre distance is at most the squared sum of both
                // radii.
                if (circle.DistanceSquared <= radius * radius)
                {
                    Vector2 dir = new Vector2(Target.Velocity2D.X - entity.Velocity2D.X, Target.Velocity2D.Y - entity.Velocity2D.Y);
                    // Damage is DamagePerInertia times relative speed times Target's maximum mass,
                    // e.g. 0.1 × 30 × 200 = 600; the owner is found by OwnerUID and the ability by
                    // AbilityID.
                    entity.DealDirectDamage(ClientManager.EByID[OwnerUID].Abilities[AbilityID], DamagePerInertia * (float)Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y) * Target.Statistics.Mass.Max,
                        OwnerUID, circle.NormToCenter, PlayAudio);
                }
            }
        }
    }
}
