/*
 * Weapon with two modes chosen at activation. An uncharged shot, or any shot with no ammo, fires a
 * melee grab through a PersistentCone; each enemy hit takes Damage and grants two ammo. A full
 * charge with ammo fires NumShots Scrapnel projectiles in a random spread and spends one ammo.
 * Ammo is the count of V_Scrapnel buffs on the owner, capped at Ammo by AddAmmo. The packet
 * carries the mode flag, then either the melee hit list or the inertia and Random seed. From that
 * seed, remote clients rebuild the same spread, speeds, scales and lifetimes. The clone
 * constructor registers a per-ability cone that is updated every tick.
 */
using System;
using CydeTia.Gameplay.Projectiles;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Projectiles.SpecialCases;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class ScrapnelGun : ProjectileAbility
    {
        #region CONSTANTS
        /// <summary>
        /// Each shot's speed, scale and lifetime multiply the base value by a random factor in
        /// these ranges, e.g. speed 0.5 to 1.25 × SpeedCapOfProjectile.
        /// </summary>
        const float MinSpeed = 0.5f;
        const float MaxSpeed = 1.25f;

        const float MinScale = 0.75f;
        const float MaxScale = 1.25f;

        const float MinLife = 0.75f;
        const float MaxLife = 1.25f;
        #endregion CONSTANTS

        #region STATIC
        #endregion STATIC
        #region INSTANCE
        #region FIELDS
        public float Damage;
        public int NumShots;
        public float ShotConeAngle;
        /// <summary>
        /// Passed to LerpMean to shape how the spread angles spread within ±ShotConeAngle.
        /// </summary>
        public int ShotConePower;

        /// <summary>
        /// Maximum number of V_Scrapnel stacks AddAmmo will allow.
        /// </summary>
        public int Ammo;

        /// <summary>
        /// Mode chosen in Activate; it is written first in the packet so remote clients take the
        /// same branch.
        /// </summary>
        bool MeleeActivation;

        /// <summary>
        /// Random.Next(0xff) gives 0 to 254; the value is sent so remote clients can build an
        /// identical Random.
        /// </summary>
        byte Seed;

        PersistentCone Cone;

        /// <summary>
        /// Sender velocity at firing, given to every shot and sent in the packet.
        /// </summary>
        Vector2 Inertia;
        #endregion FIELDS

        #region RELATIONAL
        public ScrapnelGun(     string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                    float damage, int numShots, float shotConeAngle, int shotConePower, int ammo, PersistentCone cone)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Damage = damage;
            NumShots = numShots;
            ShotConeAngle = shotConeAngle;
            ShotConePower = shotConePower;

            Cone = cone;
            Ammo = ammo;

            IsMeleeAbility = true;
            IsAEAbility = true;
        }

        protected ScrapnelGun(  string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID,
                                float damage, int numShots, float shotConeAngle, int shotConePower, int ammo, PersistentCone cone)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            // Clones get their own cone bound to this ability and registered with ConeManager; the
            // public constructor only stores the template.
            Cone = cone.CloneAndAssignAbility(this);
            ConeManager.PersistentCones.Add(Cone);

            Damage = damage;
            NumShots = numShots;
            ShotConeAngle = shotConeAngle;
            ShotConePower = shotConePower;

            Ammo = ammo;
        }
        #endregion RELATIONAL

        #region RUNTIME
        public override void Activate()
        {
            // Example: charge ratio 0.6 with 3 ammo gives melee; full charge with 0 ammo also
            // gives melee; full charge with ammo fires projectiles.
            MeleeActivation = ChargingAbility.ChargeRatio < 1.0f || GetAmmoLeft() == 0;
            
            if (MeleeActivation == true)
            {
                // Hits are cleared, the cone is activated and updated, and only then is hit logic
                // run, so hits use the cone's current placement.
                ClearHitLists();

                Cone.Activate();
                Cone.Update();

                DoLocalHitLogic();

                CommonMelee();
            }
            else
            {
                Entity sender = ClientManager.EByID[OwnerUID];
                Inertia = sender.Velocity2D;
                Seed = (byte)ClientManager.Rand.Next(0xff);
                Random rand = new Random(Seed);

                for (int i = 0; i < NumShots; i++)
                {
                    // Per shot the seeded Random is drawn four times, in this order: spread,
                    // speed, scale, life. ActivateRemote draws in the same order to reproduce each
                    // shot.
                    Vector2 dir = MathUtil.RotateVector2(ActivationDirection, MathUtil.LerpMean(-ShotConeAngle, ShotConeAngle, rand.NextFloat(), ShotConePower));
                    ClientManager.AddProjectile(new Scrapnel(OwnerUID, ref ActivationPosition, ref dir, this, Inertia, MathHelper.Lerp(MinSpeed, MaxSpeed, rand.NextFloat()) * SpeedCapOfProjectile, MathHelper.Lerp(MinScale, MaxScale, rand.NextFloat()) * ProjectileScale, MathHelper.Lerp(MinLife, MaxLife, rand.NextFloat()) * LifetimeOfProjectile));
                }

                CommonProjectile();
            }

            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote melee runs no local hit logic; its hits come from the packet read in
            // ReadActivationPacket.
            if (MeleeActivation == true)
            {
                Cone.Activate();
                Cone.UpdateRemote();

                CommonMelee();
            }
            else
            {
                // Remote shots take consecutive IDs starting from the adjusted ProjectileID.
                AdjustProjectileIDForChargedAbility((ushort)NumShots);

                Random rand = new Random(Seed);

                for (int i = 0; i < NumShots; i++)
                {
                    Vector2 dir = MathUtil.RotateVector2(ActivationDirection, MathUtil.LerpMean(-ShotConeAngle, ShotConeAngle, rand.NextFloat(), ShotConePower));
                    Projectile remote = new Scrapnel(OwnerUID, ref ActivationPosition, ref dir, this, Inertia, MathHelper.Lerp(MinSpeed, MaxSpeed, rand.NextFloat()) * SpeedCapOfProjectile, MathHelper.Lerp(MinScale, MaxScale, rand.NextFloat()) * ProjectileScale, MathHelper.Lerp(MinLife, MaxLife, rand.NextFloat()) * LifetimeOfProjectile);

                    remote.ID = ProjectileID;
                    // Each remote shot is advanced using the network activation time and latency
                    // before it is added.
                    remote.ApplyPrediction(NetworkActivationTime, latency);

                    ClientManager.AddProjectile(remote);

                    ProjectileID++;
                    // IDs wrap after 65534: incrementing 65534 gives 65535, and 65535 % 65535
                    // gives 0.
                    ProjectileID %= (ushort)ushort.MaxValue;
                }

                CommonProjectile();
            }
        }

        private void CommonMelee()
        {
            AudioManager.PlaySmartSound3D(SBType.Ability, "scrapnelGrab", ClientManager.EByID[OwnerUID]);
        }

        /// <summary>
        /// Runs on both local and remote projectile paths, so each client removes one ammo stack
        /// for the volley.
        /// </summary>
        private void CommonProjectile()
        {
            AudioManager.PlaySound3D(SBType.Ability, "scrapnelRelease", ref ActivationPosition);

            ConsumeAmmo();
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Each local tick recomputes cone hits and sends them as a tick hit packet.
            ClearHitLists();
            Cone.Update();
            DoLocalHitLogic();
            WriteTickHitPacket();

            base.UpdateLocalAbilityLogic();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            Cone.UpdateRemote();

            base.UpdateRemoteAbilityLogic();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity hit = ClientManager.EByID[entityUID];

            // The hit direction runs from the hit entity toward the owner.
            hit.DealDirectDamage(this, Damage, OwnerUID, owner.Position2D - hit.Position2D);

            // Two separate capped adds: with Ammo 5 and 4 held, the first adds one and the second
            // does nothing.
            AddAmmo();
            AddAmmo();

            AudioManager.PlaySmartSound3D(SBType.UI, "orbPickUp", owner);
        }

        public override void WriteUniqueActivationData()
        {
            // The boolean comes first, and ReadActivationPacket reads it first to decide which
            // fields follow.
            NetManager.Writer.Write(MeleeActivation);

            if (MeleeActivation == true)
            {
                WriteOnActivateHitPacket();
            }
            else
            {
                NetManager.WriteAsHalfVector2(ref Inertia);
                NetManager.Writer.Write(Seed);

                base.WriteUniqueActivationData();
            }

        }

        public override void ReadActivationPacket()
        {
            MeleeActivation = NetManager.Reader.ReadBoolean();

            if (MeleeActivation == true)
            {
                ReadHitPacket();
            }
            else
            {
                Inertia = NetManager.ReadHalfVector2();
                Seed = NetManager.Reader.ReadByte();

                base.ReadActivationPacket();
            }

        }

        public override Projectile CreateRemoteProjectile()
        {
            // Uses zero inertia and unrandomized speed, scale and lifetime, unlike the seeded
            // shots.
            return new Scrapnel(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Vector2.Zero, SpeedCapOfProjectile, ProjectileScale, LifetimeOfProjectile);
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            CalculateAttackOffsetSubjectToInertia(ai, SpeedCapOfProjectile);
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float projectileScore = 0.0f;
            if (GetAmmoLeft() > 0)
            {
                projectileScore = base.ShouldActivateUniqueLogic(ai); 
            }

            // The melee score is always computed. The projectile score counts only when at least
            // one ammo stack exists.
            float meleeScore = AIShip.DoConeAbilityLogic(ai, Cone);

            float score = 0.0f;
            if (projectileScore > meleeScore)
            {
                // If projectiles score higher while the ability is already charging, 0 is returned
                // instead of the projectile score.
                if (ChargingAbility.IsCharging == 0)
                {
                    score = projectileScore;
                }
            }
            else
            {
                score = meleeScore;
            }

            return score;
        }        

        public override Ability Clone()
        {
            return new ScrapnelGun(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                                         Damage, NumShots, ShotConeAngle, ShotConePower, Ammo, Cone);
        }

        public int GetAmmoLeft()
        {
            // Ammo is not a counter field; it is the owner's live V_Scrapnel buff count.
            return ClientManager.EByID[OwnerUID].GetNumberOfBuffsByID(BuffManager.V_Scrapnel.ID);
        }

        public void AddAmmo()
        {
            if (GetAmmoLeft() < Ammo)
            {
                // Each stack lasts float.MaxValue, so it stays until ConsumeAmmo removes it.
                BuffManager.V_Scrapnel.Apply(OwnerUID, OwnerUID, float.MaxValue);
            }
        }

        public void ConsumeAmmo()
        {
            // Removes exactly one stack per call.
            ClientManager.EByID[OwnerUID].RemoveBuffsByID(BuffManager.V_Scrapnel.ID, 1);
        }
        #endregion RUNTIME
        #endregion INSTANCE
    }
}
