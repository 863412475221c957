/*
 * A melee projectile ability that fires an invulnerable HeavySaw projectile along the activation
 * direction for a set Distance. It draws a line, an end orb and an emitter between the start and
 * end points. On the local path, the direction comes from the on-screen button when there is one;
 * the code then spawns the projectile, writes the activation packet and runs CommonActivate. The
 * remote side reads position, direction, time and projectile ID in the order they were written,
 * predicts the projectile forward by the latency, and reuses the sender's ID. The AI helpers score
 * the ability by how many enemies a laser-shaped probe along Distance hits.
 */
using System;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    //A relatively fast, but thin projectile that goes a set distance
    public class FireHeavySaw : ProjectileAbility
    {

        public float Distance;

        public FireHeavySaw(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, UInt16 pImpactRadius,
            string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float distance)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Distance = distance;
            this.ProjectileInvulnarable = true;
            IsMeleeAbility = true;
        }

        protected FireHeavySaw(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, UInt16 pImpactRadius,
           string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, UInt16 ID,
           float distance)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Distance = distance;
            // The passed pMaxDistance and pMaxSpeed are replaced here. The maximum distance
            // becomes Distance, and the speed cap is derived so that Distance is covered in
            // LifetimeOfProjectile * 30 steps.
            MaxDistanceOfProjectile = Distance;
            // For example, Distance 600 and LifetimeOfProjectile 2 give 600 / (2 * 30) = 10.
            SpeedCapOfProjectile = Distance / (LifetimeOfProjectile * 30);
        }

        public override void Activate()
        {

            if (Button != null)
            {
                // When a button is present, its direction replaces ActivationDirection with Y
                // negated, so (0.6, 0.8) becomes (0.6, -0.8).
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1;
            }

            Projectile p = new CydeTia.Gameplay.Projectiles.Normal.HeavySaw(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Distance);
            ClientManager.AddProjectile(p);

            // The packet is written only on the local path, and ActivateRemote works from the
            // packet that was read.
            WriteActivationPacket();
            CommonActivate();

        }
        public override void ActivateRemote(float latency)
        {
            Projectile p = new CydeTia.Gameplay.Projectiles.Normal.HeavySaw(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Distance);

            // This advances the new projectile by the elapsed time since NetworkActivationTime
            // plus the latency, before it is added to the world.
            p.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

            // The projectile takes the ID read from the packet, so both sides refer to the same
            // projectile.
            p.ID = ProjectileID;
            ClientManager.AddProjectile(p);

            CommonActivate();

        }

        void CommonActivate()
        {
            // The effects' lifetime is the projectile lifetime minus EstimatedLatency, for example
            // 2 - 0.15 = 1.85.
            float duration = LifetimeOfProjectile - EstimatedLatency;

            Entity player = ClientManager.EByID[OwnerUID];

            // The end of the saw's path is the position plus the direction times Distance. For
            // example, (100,0) + (1,0) * 300 = (400,0). The result equals Distance away only for a
            // unit-length direction.
            Vector2 target = new Vector2(ActivationPosition.X + ActivationDirection.X * Distance, ActivationPosition.Y + ActivationDirection.Y * Distance);
            AudioManager.PlaySound3D(SBType.Shot, "starShotFire", ref ActivationPosition);

            // These two nodes anchor the effects: the orb sprite rides endNode and the emitter
            // rides startNode.
            IANode startNode = ClientManager.AddIANode(ActivationPosition, Vector2.Zero, Vector2.Zero, 1, duration);
            IANode endNode = ClientManager.AddIANode(target, Vector2.Zero, Vector2.Zero, 1, duration);

            LineBatch.AddLine(ActivationPosition, target, 10, duration, player.Faction.BrightTint, LineDataManager.ElectricFlail, 1.0f, 1.0f, 0, 1.0f, true, 0);

            ClientManager.AddAnimatedSprite("orb", AnimationType.None, BlendType.Additive, player.Faction.BrightTint, 255, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, duration, 40, 40, 0, 0, 0, 0, 0, endNode, 0);

            // The emitter gets float.MaxValue as its time argument, while the node it is attached
            // to was created with the duration.
            ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_Overload, float.MaxValue, TempEmitterDataManager.Overheat, player.Faction.BrightTint, startNode, 14f, .8f);

        }

        public override Projectile CreateRemoteProjectile()
        {
            return new CydeTia.Gameplay.Projectiles.Normal.HeavySaw(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Distance);
        }
        public override void WriteUniqueActivationData()
        {
            // The order of fields written here must match ReadActivationPacket exactly: position,
            // direction, time, projectile ID.
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
            WriteProjectileID();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();
            ReadProjectileID();

        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // This raises the base preference by 20%, so 0.5 becomes 0.6.
            return base.ShouldSetAsActiveProjectileAbility(ai) * 1.2f;
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float value = 0;

            if (ai.TargetUID != 0)
            {
                // ActivationDirection is overwritten with the aim toward the simulated target
                // before probing. With no target, the score stays 0.
                ActivationDirection = ai.NormalizedVectorToSimulatedTarget;
                // The probe runs along Distance at the projectile's scale. The number of enemies
                // left in HitEnemyEntityUIDs becomes the score, and the lists are then cleared so
                // they don't carry over.
                ClientManager.GetLaserCollisions(this, Distance, ProjectileScale, 1, 1, 0, 0, 0, true);
                value = HitEnemyEntityUIDs.Count;
                ClearHitLists();
            }


            return value;
        }


        public override Ability Clone()
        {
            // The protected constructor recomputes the maximum distance and speed cap from
            // Distance, so the copied values passed here are replaced.
            return new FireHeavySaw(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, (byte)MaxPayload, GlobalCooldown, ID, Distance);
        }
    }
}
