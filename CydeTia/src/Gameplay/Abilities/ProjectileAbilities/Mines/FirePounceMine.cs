/*
 * Drops a mine that snares targets: on the owner's client Activate adds a PounceMine built from
 * the owner, plays a drop sound and sends an activation packet. Remote clients read the position,
 * time and projectile id back in the same order and rebuild the mine with that id, advanced for
 * network delay. Friction, post-attack lifetime, light animation, snare duration and arming delay
 * are stored on this ability and passed to each PounceMine it builds, on every path. A
 * distance-based score lets the AI decide when to use it, and Clone copies every setting,
 * including id and global cooldown.
 */
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Mines;
using CydeTia.Gameplay.Projectiles.Normal;
namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Mines
{
    public class FirePounceMine : ProjectileAbility
    {
        /// <summary>
        /// This class never reads these settings itself; they are handed unchanged to each
        /// PounceMine it creates.
        /// </summary>
        public float LifetimeAfterAttack;
        public float Friction;
        public string LightAnimation;
        public float SnareDuration;
        public float TimeToActivate;

        public FirePounceMine(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, string pLightAnimName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float lifetimeAfterAttack, float friction, float snareDuration, float timeToActivate)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            LifetimeAfterAttack = lifetimeAfterAttack;
            Friction = friction;
            LightAnimation = pLightAnimName;
            IsMineAbility = true;
            SnareDuration = snareDuration;
            TimeToActivate = timeToActivate;
            // Drops on a button press.
            ActivationState = ButtonWrapperState.Pressed;
        }
        /// <summary>
        /// Used by Clone, which passes the max distance, global cooldown and id as they stand
        /// instead of having the base class set them up anew.
        /// </summary>
        protected FirePounceMine(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, string pLightAnimName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID, float lifetimeAfterAttack, float friction, float snareDuration, float timeToActivate)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            LifetimeAfterAttack = lifetimeAfterAttack;
            Friction = friction;
            LightAnimation = pLightAnimName;
            SnareDuration = snareDuration;
            TimeToActivate = timeToActivate;
        }

        public override void Activate()
        {
            // The packet written after the mine is added carries its position, time and id, so
            // remote clients rebuild the same mine.
            ClientManager.AddProjectile(new PounceMine(OwnerUID, this, Friction, LifetimeAfterAttack, LightAnimation, SnareDuration, TimeToActivate));
            // The sound plays at ActivationPosition, the spot the mine was dropped.
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1);
            WriteActivationPacket();
        }
        public override void ActivateRemote(float latency)
        {
            // Built at ActivationPosition, which ReadActivationPacket filled in from the owner's
            // packet.
            PounceMine p = new PounceMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, LifetimeAfterAttack, LightAnimation, SnareDuration, TimeToActivate);
            // The sender's projectile id is copied so that every client refers to this mine by the
            // same id.
            p.ID = ProjectileID;
            // Remote mines are moved forward for the network delay at half weight (0.5).
            p.ApplyPrediction(NetworkActivationTime, latency, .5f);
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1);
            // The mine is added only after prediction, so it enters the world already moved
            // forward.
            ClientManager.AddProjectile(p);
        }

        #region Packing
        public override void WriteUniqueActivationData()
        {
            // The write order must match ReadActivationPacket: position, time, then projectile id.
            WriteActivationPosition();
            WriteActivationTime();
            WriteProjectileID();
        }

        public override void ReadActivationPacket()
        {
            // Each read must match the write before it in WriteUniqueActivationData; a change in
            // order would load the wrong bytes into each field.
            ReadActivationPosition();
            ReadActivationTime();
            ReadProjectileID();
        }
        #endregion

        /// <summary>
        /// Builds the same mine as ActivateRemote from the stored activation state, but sets no id
        /// and applies no prediction.
        /// </summary>
        public override Projectile CreateRemoteProjectile()
        {
            return new PounceMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, LifetimeAfterAttack, LightAnimation, SnareDuration, TimeToActivate);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // Whether to pick this as the active projectile ability uses the distance score below.
            return ShouldActivateUniqueLogic(ai);
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // The score falls off with the square of the relative distance: a target at half the
            // maximum distance scores 0.75, and at or past the maximum it scores 0. Without a
            // target the score is 0.
            if (ai.TargetUID != 0)
                return System.Math.Max(0, 1 - (float)System.Math.Pow(ai.DistanceToTarget / MaxDistanceOfProjectile, 2));
            return 0;
        }

        public override Ability Clone()
        {
            // Values go to the protected constructor in its order: the projectile settings first,
            // then the costs, payload, global cooldown and id, then the mine settings. A shifted
            // argument would silently swap two floats.
            return new FirePounceMine(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, LightAnimation, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, LifetimeAfterAttack, Friction, SnareDuration, TimeToActivate);
        }
    }

}
