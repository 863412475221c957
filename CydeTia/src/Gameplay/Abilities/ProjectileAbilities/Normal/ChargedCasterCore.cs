/*
 * Grants stacking charge buffs to the owner for each manned enemy it kills. While any charge is
 * held, it fires periodic aimed bolts at a nearby enemy, and on activation it spends one charge to
 * release a ring of bolts around the owner. UpdateLocalAbilityLogic recounts the charges from the
 * owner's rank buffs on every update, and that count gates UniqueCanActivate and picks which buff
 * Activate removes. Periodic shots travel in the update packet. The nova sends its charge count
 * and spawn radius in the activation packet, so remote clients rebuild the same ring and resync
 * the owner's buffs.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.GUI;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class ChargedCasterCore : ProjectileAbility
    {
        public const float EnergySiphon = 10f;
        public const float DamageHPRatio = 0.05f;
        public const float MaxDamage = 90f;
        /// <summary>
        /// Every third bolt of a nova is flagged for sound: with 8 shots, indices 0, 3 and 6 get
        /// the flag.
        /// </summary>
        private const int ShotsPerSound = 3;

        /// <summary>
        /// Buff IDs ordered by rank; charge n is RankBuffs[n-1]. OnDeath grants charges from the
        /// front of this array, and Activate spends them from the highest counted one.
        /// </summary>
        public ushort[] RankBuffs;
        public int NumNovaShots;
        public float TimeBetweenBolts;
        /// <summary>
        /// Game time of the last periodic check that found charges, reset whether or not a bolt was
        /// fired.
        /// </summary>
        private float TimeOfLastPeriodicShot;
        /// <summary>
        /// Number of distinct rank buffs the owner holds, recomputed on every local update and
        /// overwritten from the activation packet on remote clients.
        /// </summary>
        private int ActiveCharges;
        /// <summary>
        /// Distance of nova bolt spawn points from the activation position; computed locally in
        /// Activate and sent to remote clients.
        /// </summary>
        private float ActivationRadius;

        /// <summary>
        /// Set immediately before each ChargedBolt is constructed with this ability passed in, so
        /// its value at construction time decides the flag for that bolt.
        /// </summary>
        public bool DoSoundLogicOnProjectile = false;

        public ChargedCasterCore(string name, AbilityType type, AbilityAlignment alignment,
                                       float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage,
                                       ushort pImpactRadius, String pAnimationName, float cooldown, float energyCost,
                                       float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                       float timeBetweenBolts, int numNovaShots, params Buff[] rankBuffs)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius,
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            TimeBetweenBolts = timeBetweenBolts;
            NumNovaShots = numNovaShots;

            // Only the buff IDs are stored; the buffs are looked up again through
            // BuffManager.Buffs when applied.
            RankBuffs = new ushort[rankBuffs.Length];
            for (int i = 0; i < rankBuffs.Length; i++)
            {
                RankBuffs[i] = rankBuffs[i].ID;
            }

            IsAEAbility = true;
        }

        protected ChargedCasterCore(string name, AbilityType type, AbilityAlignment alignment,
                                    float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
                                    ushort pImpactRadius, String pAnimationName, float cooldown, float energyCost,
                                    float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown,
                                    ushort ID, float timeBetweenBolts, int numNovaShots, ushort[] rankBuffs)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius,
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            TimeBetweenBolts = timeBetweenBolts;
            NumNovaShots = numNovaShots;
            RankBuffs = rankBuffs;
            // Only this constructor, the one Clone uses, subscribes to kill events; Dispose
            // removes the handler.
            EventManager.OnDeath += OnDeath;
        }

        public override void UpdateLocalAbilityLogic()
        {
            base.UpdateLocalAbilityLogic();
            ActiveCharges = 0;

            Entity owner = ClientManager.EByID[OwnerUID];
            for (int i = 0; i < RankBuffs.Length; i++)
            {
                // A rank counts once whether the owner holds one or several copies of its buff.
                if (owner.GetNumberOfBuffsByID(RankBuffs[i]) > 0) ActiveCharges++;
            }

            // The interval shrinks as charges grow: with TimeBetweenBolts 3 and 2 charges, a bolt
            // fires every 1.5 seconds.
            if (ActiveCharges > 0 && ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastPeriodicShot >= TimeBetweenBolts / ActiveCharges)
            {
                // Collects enemies within the bolt's maximum travel distance into
                // HitEnemyEntityUIDs, then drops world objects, low-priority targets and targets
                // without line of sight.
                ClientManager.GetEnemyCircleCollisions(this, owner.Position2D, MaxDistanceOfProjectile, false, true);
                FilterOutWObjectHits(HitEnemyEntityUIDs);
                FilterOutPriority(HitEnemyEntityUIDs, 0.01f);
                FilterHitsByLOS(HitEnemyEntityUIDs, owner.Faction.Type, owner.Position2D, ProjectileScale, ObstructType.Projectile);

                if (HitEnemyEntityUIDs.Count > 0)
                {
                    Entity e = ClientManager.EByID[HitEnemyEntityUIDs[ClientManager.Rand.Next(HitEnemyEntityUIDs.Count)]];
                    // Leads the randomly chosen target by its velocity, so the bolt is aimed where
                    // the target will be.
                    Vector2 offset = MathUtil.GetInterceptOffset(SpeedCapOfProjectile, owner.Position2D, e.Position2D, e.Velocity2D, LifetimeOfProjectileInFrames);
                    Vector2 target = e.Position2D + offset;

                    ActivationDirection = SVector2.AccurateNormalize(target - owner.Position2D);
                    ActivationPosition = owner.Position2D;
                    DoSoundLogicOnProjectile = true;
                    ClientManager.AddProjectile(new ChargedBolt(OwnerUID, ref ActivationPosition, ref ActivationDirection, this));
                    // Periodic bolts are replicated through the update packet rather than the
                    // activation packet.
                    WriteUpdatePacket();
                }

                // Reset even when no target was found, so an empty sweep still waits a full
                // interval before the next one.
                TimeOfLastPeriodicShot = ClientManager.TotalElapsedGameTimeSeconds;
                ClearHitLists();
            }
        }

        public override bool UniqueCanActivate()
        {
            if (base.UniqueCanActivate())
            {
                // Detonation needs at least one charge, which also keeps RankBuffs[ActiveCharges -
                // 1] in Activate a valid index.
                if (ActiveCharges > 0) return true;

                else
                {
                    if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityCannotDetonateAtThisTime);
                    return false;
                }
            }
            return false;
        }

        public override void Activate()
        {
            // Bolts spawn just outside the owner's bounding sphere, pushed out further by the
            // projectile's scale.
            ActivationRadius = ClientManager.EByID[OwnerUID].BoundingSphere.Radius + ProjectileScale;

            // Spends the highest counted charge; WriteUniqueActivationData sends the count after
            // this decrement.
            ClientManager.EByID[OwnerUID].RemoveBuffsByID(RankBuffs[ActiveCharges - 1]);
            ActiveCharges--;

            // Bolts are spaced evenly, starting along +X. With NumNovaShots 8 each step is a
            // quarter pi, and the direction is rotated by the precomputed cosine and sine instead
            // of recomputing angles.
            float RadsPerProjectile = (MathHelper.TwoPi) / NumNovaShots;
            float CosineOfRadsPerProjectile = (float)Math.Cos(RadsPerProjectile);
            float SineOfRadsPerProjectile = (float)Math.Sin(RadsPerProjectile);
            ActivationDirection = Vector2.UnitX;

            for (int i = 0; i < NumNovaShots; i++)
            {
                DoSoundLogicOnProjectile = (i % ShotsPerSound == 0);
                Vector2 position = ActivationPosition + ActivationDirection * ActivationRadius;
                ClientManager.AddProjectile(new ChargedBolt(OwnerUID, ref position, ref ActivationDirection, this));
                // The activation packet is written once, right after the first bolt is added, so
                // the owner's current projectile ID it records is read at that point.
                if (i == 0) WriteActivationPacket();
                ActivationDirection = MathUtil.RotateVector2(ActivationDirection, CosineOfRadsPerProjectile, SineOfRadsPerProjectile);
            }

            PlayShotSound();
        }

        public override void ActivateRemote(float latency)
        {
            // Rebuilds the same ring from the received activation position and radius.
            float RadsPerProjectile = (MathHelper.TwoPi) / NumNovaShots;
            float CosineOfRadsPerProjectile = (float)Math.Cos(RadsPerProjectile);
            float SineOfRadsPerProjectile = (float)Math.Sin(RadsPerProjectile);
            ActivationDirection = Vector2.UnitX;

            for (int i = 0; i < NumNovaShots; i++)
            {
                DoSoundLogicOnProjectile = (i % ShotsPerSound == 0);
                Vector2 position = ActivationPosition + ActivationDirection * ActivationRadius;
                ChargedBolt bolt = new ChargedBolt(OwnerUID, ref position, ref ActivationDirection, this);
                // Bolts take consecutive IDs starting from the received one; because the modulus
                // is 65535, the ID after 65534 wraps to 0.
                bolt.ID = ProjectileID;
                bolt.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
                ClientManager.AddProjectile(bolt);
                ActivationDirection = MathUtil.RotateVector2(ActivationDirection, CosineOfRadsPerProjectile, SineOfRadsPerProjectile);
                ProjectileID++;
                ProjectileID %= 65535;
            }

            PlayShotSound();
            // Runs after the ring is spawned, so the owner's buffs end up matching the charge
            // count the sender had after spending.
            DoActiveChargeBuffRemoteLogic();
        }

        /// <summary>
        /// Replaces every rank buff with exactly the first ActiveCharges of them, each applied with
        /// float.MaxValue duration; with 2 charges, only RankBuffs[0] and RankBuffs[1] remain.
        /// </summary>
        private void DoActiveChargeBuffRemoteLogic()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            for (int i = 0; i < RankBuffs.Length; i++)
            {
                owner.RemoveBuffsByID(RankBuffs[i]);
            }
            for (int i = 0; i < ActiveCharges; i++)
            {
                BuffManager.Buffs[RankBuffs[i]].Apply(OwnerUID, OwnerUID, float.MaxValue, 0, 0);
            }
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new ChargedBolt(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }

        /// <summary>
        /// Field order must match ReadUpdatePacket.
        /// </summary>
        public override void WriteUniqueUpdatePacket()
        {
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
            WriteProjectileID();
        }

        /// <summary>
        /// Reads in the order WriteUniqueUpdatePacket writes, then spawns the single periodic bolt
        /// with sound enabled and applies prediction for the given latency.
        /// </summary>
        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();
            ReadProjectileID();
            DoSoundLogicOnProjectile = true;
            ChargedBolt projectile = new ChargedBolt(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            projectile.ID = ProjectileID;
            projectile.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(projectile);
        }

        /// <summary>
        /// Order must match ReadActivationPacket; the charge count is sent as one byte and the
        /// radius as a half-precision value.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationTime();
            WriteProjectileID();
            NetManager.Writer.Write((byte)ActiveCharges);
            NetManager.WriteAsHalfSingle(ActivationRadius);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadProjectileID();
            // Clamped to the rank count so DoActiveChargeBuffRemoteLogic never indexes past the
            // end of RankBuffs.
            ActiveCharges = Math.Min((int)NetManager.Reader.ReadByte(), RankBuffs.Length);
            ActivationRadius = NetManager.ReadHalfSingle();
        }

        /// <summary>
        /// Grants the lowest missing rank buff to the owner when the owner kills a manned enemy
        /// that is not a world object; holding every rank grants nothing more. It returns false on
        /// every path.
        /// </summary>
        public bool OnDeath(Entity dead, Entity killer)
        {
            if (killer.UID != OwnerUID || dead.GetArchetype() == CydeTia.Graphics.ThreeDimensional.Models.Archetype.WObject || !killer.Faction.EnemyFactions.ContainsGL(dead.Faction.Type, FactionTypeEqualityComparer.Default)) return false;
            if (!dead.IsManned()) return false;

            for (int i = 0; i < RankBuffs.Length; i++)
            {
                if (killer.GetNumberOfBuffsByID(RankBuffs[i]) == 0)
                {
                    BuffManager.Buffs[RankBuffs[i]].Apply(killer.UID, killer.UID, float.MaxValue, 0, 0);
                    break;
                }
            }

            return false;
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // Selection uses the same enemy-count score as activation.
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scores 0.25 per enemy in bolt range with line of sight, so three such enemies give
            // 0.75. The hit list is cleared afterward because UpdateLocalAbilityLogic fills the
            // same list.
            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, MaxDistanceOfProjectile, false, true);
            FilterOutPriority(HitEnemyEntityUIDs, 0.01f);
            FilterHitsByLOS(HitEnemyEntityUIDs, ai.Faction.Type, ai.Position2D, ProjectileScale, ObstructType.Projectile);
            float aggression = HitEnemyEntityUIDs.Count * 0.25f;
            HitEnemyEntityUIDs.Clear();
            return aggression;
        }

        private void PlayShotSound()
        {
            AudioManager.PlaySound3D(SBType.Ability, "casterVetNova", ref ActivationPosition);
        }

        public override Ability Clone()
        {
            // RankBuffs is passed as the same array reference, so the clone shares it with this
            // instance.
            return new ChargedCasterCore(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale,
                ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, TimeBetweenBolts, NumNovaShots, RankBuffs);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removing a handler that was never added, as after the public constructor, has no
            // effect.
            EventManager.OnDeath -= OnDeath;
        }
    }
}
