/*
 * Projects a moving decoy copy of a nearby friendly ship toward a predicted point on the nearest
 * enemy. UniqueCanActivate first collects candidates around the owner and stores the activation
 * position. Activate then turns the predicted enemy position into a velocity, sends the friendly
 * hit list through the base hit logic and clears the lists. OnFriendlyHit spawns the moving
 * after-image for each friendly hit and registers it as a decoy for AI. The activation packet
 * carries the position, that velocity and the hit list, so remote clients can rebuild the same
 * decoy.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.PostProcessing;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Buffs;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;

namespace CydeTia.Gameplay.Abilities.StealthAbilities
{
    public class DecoyProjector: Ability
    {
        public const float Radius_Def = 2500f;
        public float Radius;

        #region<General>

        /// <summary>
        /// Public constructor used to define the ability; unlike the private clone constructor it
        /// marks the ability as a hologram ability.
        /// </summary>
        public DecoyProjector(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float radius) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            IsHologramAbility = true;
            Radius = radius;
        }

        /// <summary>
        /// Used only by Clone, so the copy keeps the global cooldown and ID of the definition it
        /// came from.
        /// </summary>
        private DecoyProjector(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float radius) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Radius = radius;
        }

        #endregion

        #region<Main Ability Logic>

        /// <summary>
        /// Succeeds only when at least one enemy and one crewed, unattached friendly remain within
        /// Radius of the owner after filtering. On success both hit lists have been passed through
        /// GetNearestHit, and Activate then reads index 0 of each list. ActivationPosition is set
        /// before any check, so it holds the owner's position even when this returns false.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            ActivationPosition = owner.Position2D;

            ClearHitLists();

            //First grab an enemy in a similar radius
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, true);
            //Filter out wobjects
            FilterOutWObjectHits(HitEnemyEntityUIDs);

            //Then a friendly one
            ClientManager.GetFriendlyCircleCollisions(this, ActivationPosition, Radius, true, true);
            //Filter out anything unmanned
            FilterOutUnmannedAndObjects(HitFriendlyEntityUIDs);
            // Friendlies attached to something are dropped as well, so they never become the
            // decoy's source.
            FilterOutAttached(HitFriendlyEntityUIDs);

            //If we have both left, we know both parties are commanded and that they are valid and nearby for the decoy
            if (HitEnemyEntityUIDs.Count > 0 && HitFriendlyEntityUIDs.Count > 0)
            {
                // Activate treats the first entry of each list as the chosen enemy and friendly.
                GetNearestHit(HitEnemyEntityUIDs, ActivationPosition);
                GetNearestHit(HitFriendlyEntityUIDs, ActivationPosition);
                return true;
            }
            return false;
        }

        public override void Activate()
        {
            // The decoy flies at the chosen friendly's maximum speed, so the intercept is worked
            // out for that speed.
            Entity target = ClientManager.EByID[HitEnemyEntityUIDs[0]];
            float decoySpeed = ClientManager.EByID[HitFriendlyEntityUIDs[0]].Statistics.Speed.Max;

            //Calculate where to Activate the decoy by offsetting the targets pos
            Vector2 offset = MathUtil.GetInterceptOffset(decoySpeed, ActivationPosition, target.Position2D, target.Velocity2D, Cooldown * 60);
            // The predicted position is the target's current position plus the intercept offset.
            Vector2 predictPos = target.Position2D + offset;

            //Calculate vel
            Vector2 vel = Vector2.Zero;
            vel.X = predictPos.X - ActivationPosition.X;
            vel.Y = predictPos.Y - ActivationPosition.Y;
            // Despite its name this holds the distance plus MathUtil.Epsilon, which keeps the
            // divisions below finite when the predicted point lies on the activation position.
            float invDistance = (float)Math.Sqrt(vel.X * vel.X + vel.Y * vel.Y) + MathUtil.Epsilon;

            // Dividing by the distance gives a unit direction, which is then scaled to decoySpeed.
            // Example: from (0,0) toward (300,400) the distance is 500, the direction is
            // (0.6,0.8), and a speed of 200 gives a velocity of (120,160).
            vel.X /= invDistance;
            vel.Y /= invDistance;

            vel.X *= decoySpeed;
            vel.Y *= decoySpeed;

            //set vel
            ActivationDirection = vel;

            // Emptying the enemy list before the hit logic means only the friendly hit is
            // processed and sent, so the enemy is never treated as hit.
            HitEnemyEntityUIDs.Clear();
            DoLocalHitLogic();

            //Base logic will take care of passed in hit data
            base.Activate();
            // The lists are cleared after the base logic because base.Activate uses the hit data
            // first.
            ClearHitLists();
        }

        /// <summary>
        /// The after-image uses the hit friendly's model and starts at ActivationPosition on the XZ
        /// plane. Its yaw comes from atan2 of the velocity with Y negated, it moves with
        /// ActivationDirection and it lives for Cooldown. Target jamming on the friendly is
        /// shortened by EstimatedLatency.
        /// </summary>
        public override void OnFriendlyHit(ushort entityUID)
        {
            IAnimated image = TransperencyAndDistortionManager.Instance.AddAfterImage(ClientManager.EByID[entityUID].GetGameModel(), new Vector3(ActivationPosition.X, 0, ActivationPosition.Y),
                new Vector3(0, (float)Math.Atan2(-ActivationDirection.Y, ActivationDirection.X), 0), new Vector3(ActivationDirection.X, 0, ActivationDirection.Y), Cooldown, 0.1f);

            ClientManager.AddAIDecoy(entityUID, image, 0.375f, 0.5f, GlobalCooldownMedium);
            BuffManager.State_TargetJamming.Apply(entityUID, entityUID, 0.5f - EstimatedLatency, 0, 0);
        }

        /// <summary>
        /// The constant priority of 1 means an AI treats the decoy as worth firing whenever it is
        /// considered.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return 1f;
        }

        #endregion

        /// <summary>
        /// The order written here (position, half-precision velocity, hit packet) must match
        /// ReadActivationPacket. Half precision loses some accuracy in the velocity.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            NetManager.Writer.WriteAsHalfVector2(ActivationDirection);
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ActivationDirection = NetManager.Reader.ReadHalfVector2();
            ReadHitPacket();
        }

        #region<Clone>

        public override Ability Clone()
        {
            return new DecoyProjector(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Radius);
        }

        #endregion
    }
}
