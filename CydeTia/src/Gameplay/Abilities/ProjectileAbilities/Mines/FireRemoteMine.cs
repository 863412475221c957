/*
 * Implements a two-press mine. The first activation drops a mine that moves with the owner's
 * velocity; a later activation, allowed once the mine is older than TimeToDetonate, blows it up.
 * The Mine field holds the one live mine and decides every branch: UniqueCanActivate chooses
 * between paying costs, detonating for free or showing a countdown, and Activate either drops or
 * detonates. UpdateLocalAbilityLogic detonates mines that stray too far and clears mines that have
 * died. Remote copies are built from an activation packet whose write and read order must match.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles.Mines;
using CydeTia.Gameplay.Projectiles;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Mines
{
    public class FireRemoteMine : ProjectileAbility
    {
        /// <summary>
        /// The distance is compared squared to avoid a square root; a mine 1500 units or more from
        /// its owner is detonated.
        /// </summary>
        public const float DistanceToAutoDetonateSquared = 1500 * 1500;

        public float Friction;
        public string LightAnimation;
        protected Vector2 ActivationVelocity;
        /// <summary>
        /// Null while no mine is out; while it is set, the next activation detonates the mine
        /// instead of dropping one.
        /// </summary>
        protected Projectile Mine;

        protected float TimeToDetonate;

        public FireRemoteMine(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, 
            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, string pLightAnimName, float cooldown, float energyCost, 
            float heatCost, float shieldCost, float hullCost, byte maxPayload, float friction, float timeToDetonate)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown,
            energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Friction = friction;
            LightAnimation = pLightAnimName;
            TimeToDetonate = timeToDetonate;

            IsMineAbility = true;
            IsAEAbility = true;

            // ShouldActivateUniqueLogic divides the target distance by this value when scoring a
            // drop.
            MaxDistanceOfProjectile = ProjectileImpactRadius * GlobalCooldownLong;
        }

        protected FireRemoteMine(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, 
            float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, string pLightAnimName, float cooldown, 
            float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown,
            ushort ID, float friction, float timeToDetonate)
            :base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID) 
        {
            Friction = friction;
            LightAnimation = pLightAnimName;
            TimeToDetonate = timeToDetonate;

            // This value is recomputed here, so the pMaxDistance passed to the base constructor is
            // replaced on cloned instances.
            MaxDistanceOfProjectile = ProjectileImpactRadius * GlobalCooldownLong;
        }

        public override bool UniqueCanActivate()
        {
            //Handle the Mine not existing
            if (Mine == null)
            {
                // Dropping a mine pays the normal activation costs.
                DoActivationCostLogic = true;
                return true;
            }

            //Handle the mine existing and being able to detonate
            if (Mine.Lifetime - Mine.LifetimeRemaining > TimeToDetonate)
            {
                // Detonation costs nothing.
                DoActivationCostLogic = false;
                return true;
            }

            //Handle the mine trying to detonate too soon...
            if (CanAddErrorMessage())
                AddErrorMessage(ErrorMessage.AbilityCannotDetonateAtThisTime, () => { return Mine != null ? (Mine.Lifetime - Mine.LifetimeRemaining) / TimeToDetonate : 1f; }, 0f);

            return false;
        }

        public override void Activate()
        {
            //If there's no mine, create it n stuff
            if (Mine == null)
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                // The 3D velocity's Z becomes the 2D Y, matching the plane that positions use.
                ActivationVelocity.X = owner.SimulationState.Velocity.X;
                ActivationVelocity.Y = owner.SimulationState.Velocity.Z;
                Mine = new RemoteMine(OwnerUID, this, Friction, ActivationVelocity, LightAnimation);
                ClientManager.AddProjectile(Mine);
                AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
                AudioManager.PlaySound3D(SBType.Ability, "toneDrop", ref ActivationPosition, 1f);
                WriteActivationPacket();

                // Holding the cooldown at TimeToDetonate lines it up with the earliest moment
                // detonation is allowed.
                CooldownRemaining = TimeToDetonate;

                // The aiming visuals are drawn only for the local player's own mine.
                if (OwnerUID == ClientManager.LocalShip.UID)
                {
                    float crosshairSize = ProjectileImpactRadius;
                    ClientManager.AddAttachedModel(Mine, SimpleModelManager.CrossHair,
                        owner.Faction.BrightTint.SetAlpha(.666f), BlendType.Additive, TimeToDetonate, 0, crosshairSize, 1, 1, 0, 9,
                        0, 0, 0, 0, MathHelper.TwoPi / (TimeToDetonate * 60), 0, 1, false, .35f);
                    ClientManager.AddAttachedModel(Mine, SimpleModelManager.CrossHair,
                        owner.Faction.BrightTint.SetAlpha(.25f), BlendType.Additive, Mine.Lifetime, crosshairSize, crosshairSize, 1, 1,
                        0, 1, 0, 0, 0, 0, .01f, 0, 1, false, .35f);
                    LineBatch.AddAttachedLine(owner, Mine, 2.5f, Mine.Lifetime, owner.Faction.BrightTint, LineDataManager.Dash, 1f, 1f, 1f, true, 0f);
                }
            }
            //Otherwise, kaboom
            else
                DetonateMine();
        }
  
        public override void ActivateRemote(float latency)
        {
            // Built from the position, direction and owner velocity read from the packet, not from
            // the remote ship's current state.
            Mine = new RemoteMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, ActivationVelocity, LightAnimation);
            Mine.ID = ProjectileID;
            // Prediction moves the mine forward from NetworkActivationTime using the given
            // latency.
            Mine.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(Mine);
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
            AudioManager.PlaySound3D(SBType.Ability, "toneDrop", ref ActivationPosition, 1f);

            CooldownRemaining = TimeToDetonate;
        }

        private void DetonateMine()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            if (owner.UID == ClientManager.LocalShip.UID)
                AudioManager.PlaySound3D(SBType.Ability, "tone", ref owner.Position2D, 1f);
            // The full cooldown starts only on detonation, replacing the shorter TimeToDetonate
            // hold.
            CooldownRemaining = Cooldown;

            Mine.Kill(false);
            // Clearing the field makes the next activation drop a new mine.
            Mine = null;
        }

        public override void UpdateLocalAbilityLogic()
        {
            //Constantly update the mine, so local detonation is handled,
            //so no lag on local detonation
            //Also, config mine to die after too far away from ship...
            if (Mine != null)
            {
                if (Mine.Live == 1)
                {
                    Vector2 deltaPos = new Vector2();
                    deltaPos.X = ClientManager.EByID[OwnerUID].Position2D.X - Mine.Position.X;
                    deltaPos.Y = ClientManager.EByID[OwnerUID].Position2D.Y - Mine.Position.Y;
                    // Example: an owner at (0,0) and a mine at (1200,900) give 1,440,000 + 810,000
                    // = 2,250,000, exactly 1500², so the mine detonates.
                    if (deltaPos.X * deltaPos.X + deltaPos.Y * deltaPos.Y >= DistanceToAutoDetonateSquared)
                    {
                        DetonateMine();
                    }
                }
                else
                {
                    // A mine that died some other way also starts the full cooldown and frees the
                    // ability to drop again.
                    CooldownRemaining = Cooldown;
                    Mine = null;
                }
            }

            base.UpdateLocalAbilityLogic();
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationTime();
            WriteOwnerVelocity();
            WriteProjectileID();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ActivationVelocity = ReadOwnerVelocity();
            ReadProjectileID();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Also stores the mine, so a remote owner's copy of the ability can detonate it later.
            Mine = new RemoteMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, ActivationVelocity, LightAnimation);
            return Mine;
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            if (Mine != null && Mine.Live == 1)
            {
                // Counts enemies within the impact radius around the mine, widened by the factor
                // (1 + OneMinusPiloting).
                ClientManager.GetEnemyCircleCollisions(this, Mine.Position, ProjectileImpactRadius * (1f + ai.OneMinusPiloting), true, true);

                // The score is the enemy count times a random roll raised to OneMinusSqrtPiloting.
                // For example, 2 enemies and a roll of 0.8 with exponent 1 give 1.6.
                float shouldActivateValue =  HitEnemyEntityUIDs.Count * (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusSqrtPiloting);
                // The hit lists are cleared so this probe leaves no entries behind for other
                // logic.
                ClearHitLists();
                return shouldActivateValue;
            }
            else
                return base.ShouldSetAsActiveProjectileAbility(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float shouldActivateValue;
            if (Mine != null && Mine.Live == 1)
            {
                ClientManager.GetEnemyCircleCollisions(this, Mine.Position, ProjectileImpactRadius * (1f + ai.OneMinusPiloting), true, true);
                shouldActivateValue = HitEnemyEntityUIDs.Count * (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusSqrtPiloting);
                ClearHitLists();
            }
            else
                shouldActivateValue = (float)Math.Max(1f - (float)Math.Pow(ai.DistanceToTarget / (MaxDistanceOfProjectile * (1 + ai.OneMinusPiloting)), 4), 0f);

            return shouldActivateValue;
        }

        public override Ability Clone()
        {
            return new FireRemoteMine(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, LightAnimation, Cooldown, EnergyCost, HeatCost,
                ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Friction, TimeToDetonate);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            FireRemoteMine f = originalAbility as FireRemoteMine;
            // Carries the existing mine over, so the new owner's ability can still detonate it.
            Mine = f.Mine;
        }
    }
}
