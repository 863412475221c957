/*
 * Base for projectile abilities whose projectiles home within a view cone, which is stored as a
 * cosine. When RequiresValidTarget is set, activation is refused unless the owner entity has a
 * valid target. Its activation packet carries activation time, owner position and orientation, the
 * target, and the owner's current projectile ID. ReadActivationPacket reads them back in that same
 * order.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.GUI;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities
{
    public abstract class HomingProjectileAbility : ProjectileAbility
    {
        public bool RequiresValidTarget;

        public HomingProjectileAbility(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                                       float pMaxSpeed, float pViewAngle, float pScale, float pDamage, ushort pImpactRadius,
                                       string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, 
                                       float hullCost, byte maxPayload, bool requiresValidTarget = false)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
                   cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // The angle is clamped to pi before taking the cosine, because the cosine rises again
            // past pi. An angle of 4 would give about -0.65 instead of the widest value, -1.
            ViewConeAngleCosineOfProjectile = (float)Math.Cos(Math.Min(pViewAngle, MathHelper.Pi));
            IsHomingProjectileAbility = true;
            RequiresValidTarget = requiresValidTarget;
        }

        protected HomingProjectileAbility(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                                      float pMaxSpeed, float pMaxDistance, float viewAngleCosine, float pScale, float pDamage,
                                      ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost,
                                      float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown,
                                      ushort id, bool requiresValidTarget = false)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, 
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            // This overload receives the cosine itself, so it is stored without clamping.
            ViewConeAngleCosineOfProjectile = viewAngleCosine;
            RequiresValidTarget = requiresValidTarget;
        }

        public override bool UniqueCanActivate()
        {
            if (RequiresValidTarget && 
                !ClientManager.EByID[OwnerUID].HasValidTarget())
            {
                // CanAddErrorMessage may suppress the message, but activation is refused either
                // way.
                if (CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityNoTargetsFound);
                }
                return false;
            }
            return true;
        }

        public override void WriteUniqueActivationData()
        {
            // Field order here must match ReadActivationPacket, which reads the same stream one
            // value at a time, ending with the projectile ID.
            WriteActivationTimeOwnerPositionAndOrientation();
            WriteTarget();
            NetManager.Writer.Write(ClientManager.EByID[OwnerUID].CurrentProjectileID);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationTimeOwnerPositionAndOrientation();
            ReadTarget();
            ReadProjectileID();
        }
    }
}
