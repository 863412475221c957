/*
 * Turns kills into a ring of energy orbs. When the local, living owner kills a manned enemy with
 * positive rank, it records the victim and spawns one HarnessEnergyOrb per rank point at the
 * victim's position. The orbs are spread evenly around a circle, and each gets a random type that
 * indexes the static stat tables. The position, time, orb count, first projectile ID and each orb
 * type go into the activation packet, and ActivateRemote rebuilds the same ring from them with
 * latency prediction. Only the protected constructor, which Clone calls, subscribes to the death
 * event, and Dispose removes it.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class HarnessEnergy : ProjectileAbility
    {
        public const float TimeToActivate = 0.75f;
        private const byte OrbsPerRank = 1;

        /// <summary>
        /// StatTypes, StatAmounts and Tints are parallel by index. Entry 0 pairs Energy with 50 and
        /// a blue tint, entry 1 pairs Heat with -50, and entry 2 pairs Shield with 75.
        /// </summary>
        public static StatType[] StatTypes = new StatType[] { StatType.Energy, StatType.Heat, StatType.Shield };
        public static float[] StatAmounts = new float[] { 50.0f, -50.0f, 75.0f };
        public static Color[] Tints = new Color[] { new Color(80, 180, 255, 255), new Color(255, 140, 140, 255), new Color(140, 255, 140, 255) };


        //No serialization
        public byte[] ProjectileTypesInOrder;
        /// <summary>
        /// Orb count: the victim's rank locally, or the value read from the packet remotely.
        /// </summary>
        public byte NumOrbs;
        //Temp var
        private ushort DeadUID;


        public HarnessEnergy(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
        }
        protected HarnessEnergy(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            // Starts with room for five orb types; ReadActivationPacket replaces it with a larger
            // array when a packet announces more orbs.
            ProjectileTypesInOrder = new byte[5];
            // Activation costs are not processed for this ability.
            DoActivationCostLogic = false;

            EventManager.OnDeath += new EventManager.OnDeathEvent(OnDeath);
        }

        public override void Activate()
        {
            // Orbs start at the dead entity's position, not at the owner's.
            this.ActivationPosition = ClientManager.EByID[DeadUID].Position2D;

            float angle = 0;
            // Equal spacing: four orbs sit at 0, π/2, π and 3π/2.
            float targetAngle = MathUtil.TwoPi / NumOrbs;
            for (int i = 0; i < NumOrbs; i++)
            {
                this.ActivationDirection.X = (float)Math.Cos(angle);
                // Y uses the negated angle, so an angle of π/2 gives the direction (0, -1).
                this.ActivationDirection.Y = (float)Math.Sin(-angle);
                // Random index from 0 to StatTypes.Length - 1, recorded so remote clients build
                // the same orb types.
                ProjectileTypesInOrder[i] = (byte)ClientManager.Rand.Next(StatTypes.Length);
                ClientManager.AddProjectile(new HarnessEnergyOrb(OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, ProjectileTypesInOrder[i]));
                angle += targetAngle;

                if (i == 0)
                {
                    // Taken from the owner's CurrentProjectileID right after the first orb is
                    // added; remote clients count up from this value.
                    this.ProjectileID = ClientManager.EByID[OwnerUID].CurrentProjectileID;
                }
            }

            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            float angle = 0;
            float targetAngle = MathUtil.TwoPi / NumOrbs;
            for (int i = 0; i < NumOrbs; i++)
            {
                this.ActivationDirection.X = (float)Math.Cos(angle);
                this.ActivationDirection.Y = (float)Math.Sin(-angle);
                HarnessEnergyOrb proj = new HarnessEnergyOrb(OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, ProjectileTypesInOrder[i]);
                proj.ID = ProjectileID;
                proj.ApplyPrediction(this.NetworkActivationTime, latency, 1.0f);
                ClientManager.AddProjectile(proj);
                angle += targetAngle;

                // IDs go up by one per orb and wrap modulo ushort.MaxValue.
                ProjectileID++;
                ProjectileID %= ushort.MaxValue;
            }
        }

        public override void WriteUniqueActivationData()
        {
            // Write order is position, time, orb count, projectile ID, then one type byte per orb.
            // ReadActivationPacket reads in the same order, and the count comes before the types
            // so the reader knows how many follow.
            WriteActivationPosition();
            WriteActivationTime();

            NetManager.Writer.Write(NumOrbs);
            NetManager.Writer.Write(ProjectileID);
            for (int i = 0; i < NumOrbs; i++)
            {
                NetManager.Writer.Write(ProjectileTypesInOrder[i]);
            }
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();

            NumOrbs = NetManager.Reader.ReadByte();
            // Grows the array only when needed. Smaller counts reuse it, and entries past NumOrbs
            // are left as they were and not read.
            if (NumOrbs > ProjectileTypesInOrder.Length)
            {
                ProjectileTypesInOrder = new byte[NumOrbs];
            }

            ReadProjectileID();
            for (int i = 0; i < NumOrbs; i++)
            {
                ProjectileTypesInOrder[i] = NetManager.Reader.ReadByte();
            }
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds an orb of type 0 from the activation position and direction.
            return new HarnessEnergyOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, 0);
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            // Only kills by the owner itself count, not kills by entities it owns.
            if (killer.UID == OwnerUID && killer.EntityIsEnemySmart(dead) && killer.IsLocal == 1 && killer.Live == 1)
            {
                // A positive rank keeps NumOrbs at least one, so the angle step in Activate is
                // finite.
                if (dead.IsManned() && dead.GetRank() > 0)
                {
                    DeadUID = dead.UID;
                    NumOrbs = dead.GetRank();
                    TryActivate(false);
                }
            }
            return false;
        }

        public override float ShouldActivateUniqueLogic(Gameplay.Entities.Ships.AIShips.AIShip ai)
        {
            // Returns zero for the AI's unique activation score.
            return 0.0f;
        }

        public override Ability Clone()
        {
            return new HarnessEnergy(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }

        public override void Dispose()
        {
            EventManager.OnDeath -= OnDeath;
            base.Dispose();
        }
    }
}
