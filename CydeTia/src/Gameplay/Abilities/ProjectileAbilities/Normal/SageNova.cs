/*
 * Spawns a ring of homing bolts around the caster, each given a target drawn from the enemies
 * found near the activation point. The local Activate gathers and filters candidates, fills
 * Targets, spawns the bolts and sends the activation packet, whose unique data carries every
 * target UID. Remote clients read those UIDs back in ReadActivationPacket and rebuild the same
 * ring in ActivateRemote with latency prediction. Both paths turn ActivationDirection by the
 * stored rotation step once per bolt. An AI scoring method rates how worthwhile firing is from
 * facing and range.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Projectiles.Homing;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.GUI;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class SageNova : HomingProjectileAbility
    {
        /// <summary>
        /// Added to ProjectileScale to give the distance from ActivationPosition at which each bolt
        /// appears, so the bolts start on a ring rather than on the caster.
        /// </summary>
        private const float ShotOffsetRadius = 25f;

        public byte NumShots;

        private float Sin;
        private float Cos;

        /// <summary>
        /// One target entity UID per bolt, filled locally in Activate or from the network in
        /// ReadActivationPacket; its length is fixed to NumShots at construction, so sender and
        /// receiver must agree on NumShots for the packet to line up.
        /// </summary>
        private ushort[] Targets;

        public SageNova(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pViewAngle, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, byte numShots)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pViewAngle, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, false)
        {
            this.NumShots = numShots;
            this.IsSageAbility = true;
            this.IsAEAbility = true;
            this.Targets = new ushort[this.NumShots];
        }
        protected SageNova(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pViewCos, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, byte numShots, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pViewCos, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID, false)
        {
            this.NumShots = numShots;
            // The angular step between bolts is a full turn split evenly: NumShots = 6 gives theta
            // = π/3, so Cos = 0.5 and Sin ≈ 0.866, and six rotations bring the direction back to
            // its start.
            float theta = MathHelper.TwoPi / this.NumShots;
            this.Sin = (float)Math.Sin(theta);
            this.Cos = (float)Math.Cos(theta);
            this.Targets = new ushort[this.NumShots];
        }

        public override void Activate()
        {
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, MaxDistanceOfProjectile, true, true);
            // The candidate list is narrowed in place by the three filters before any target is
            // chosen.
            this.FilterOutPrioritySmart(HitEnemyEntityUIDs, 0.01f);
            this.FilterOutWObjectHitsSmart(HitEnemyEntityUIDs);
            this.FilterHitsByLOS(HitEnemyEntityUIDs, ClientManager.EByID[OwnerUID].Faction.Type, ActivationPosition, ProjectileScale, ObstructType.Projectile);

            // Remove the need for null checks down the line
            if (HitEnemyEntityUIDs.Count == 0)
            {
                // UID 0 stands for no target, as in the AI check below; adding it means the random
                // pick never indexes an empty list.
                HitEnemyEntityUIDs.Add((ushort)0);
            }

            // Generate the swarm targets
            for (int i = 0; i < Targets.Length; i++)
            {
                // Picks are random with replacement, so bolts can share a target; with three
                // candidates and six bolts, at least one candidate gets two bolts.
                Targets[i] = HitEnemyEntityUIDs[ClientManager.Rand.Next(HitEnemyEntityUIDs.Count)];
            }

            Vector2 scaledDir;
            // With ProjectileScale 5, for example, each bolt spawns 30 units from
            // ActivationPosition along the current direction.
            float offsetScalar = SageNova.ShotOffsetRadius + ProjectileScale;
            // ActivationDirection itself is rotated in place each pass; after NumShots steps of
            // 2π/NumShots it is back at its starting angle, up to float rounding.
            for (int i = 0; i < NumShots; i++)
            {
                scaledDir = ActivationPosition + (ActivationDirection * offsetScalar);
                ClientManager.AddProjectile(new SageNovaBolt(OwnerUID, ref scaledDir, ref ActivationDirection, Targets[i], this));

                if (i == 0)
                {
                    // Written only on the first pass, so one packet covers the whole ring; Targets
                    // is already filled, so WriteUniqueActivationData can include every target.
                    this.WriteActivationPacket();
                }

                // Rotate the face direction for the next bolt in the series
                ActivationDirection = CydeTia.Util.MathUtil.RotateVector2(ActivationDirection, Cos, Sin);
            }

            this.CommonActivate();
            // Clearing here means the next activation starts with no leftover candidates,
            // including the placeholder 0.
            this.ClearHitLists();
        }
        /// <summary>
        /// Rebuilds the ring from the Targets read in ReadActivationPacket, with no collision
        /// query, so both sides aim the same bolts at the same entities.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            Vector2 scaledDir;
            float offsetScalar = SageNova.ShotOffsetRadius + ProjectileScale;
            for (int i = 0; i < NumShots; i++)
            {
                scaledDir = ActivationPosition + (ActivationDirection * offsetScalar);
                SageNovaBolt removeBolt = new SageNovaBolt(OwnerUID, ref scaledDir, ref ActivationDirection, Targets[i], this);
                // Each bolt takes the current ProjectileID, which is advanced at the end of the
                // pass.
                removeBolt.ID = this.ProjectileID;
                removeBolt.TargetUID = this.Targets[i];

                // Apply prediction
                removeBolt.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

                ClientManager.AddProjectile(removeBolt);

                // Rotate the face direction for the next bolt in the series
                ActivationDirection = CydeTia.Util.MathUtil.RotateVector2(ActivationDirection, Cos, Sin);

                ProjectileID++;
                // The modulo wraps 65534 + 1 back to 0, so consecutive bolt IDs stay in 0..65534.
                ProjectileID %= ushort.MaxValue;
            }

            this.CommonActivate();
        }
        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "sageNova", ref ActivationPosition, 1f);
        }
        /// <summary>
        /// Returns a score in [0, 1]: the facing term is the squared dot over Aim, capped at 1, and
        /// the range term falls off with the cube of distance over max range, reaching 0 at or
        /// beyond it. For dot 0.9, Aim 0.9 and half range: 0.9 × (1 − 0.125) = 0.7875. Only an
        /// aggressive AI with a target scores above 0.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0 && ai.ActiveStrategy == AIStrategy.Aggressive)
            {
                return Math.Min(1f, (ai.FaceDirectionDotToSimulatedTarget * ai.FaceDirectionDotToSimulatedTarget) / ai.Aim) *
                    Math.Max(0, 1f - (float)Math.Pow(ai.DistanceToSimulatedTarget / MaxDistanceOfProjectile, 3));
            }
            else
            {
                return 0f;
            }
        }
        public override Projectile CreateRemoteProjectile()
        {
            // Carries target 0 and the current activation position and direction.
            return new SageNovaBolt(OwnerUID, ref ActivationPosition, ref ActivationDirection, 0, this);
        }

        #region Round/Sync Write/Read Methods
        public override void WriteUniqueActivationData()
        {
            base.WriteUniqueActivationData();
            for (int i = 0; i < this.Targets.Length; i++)
            {
                // Written after the base data in array order; ReadActivationPacket reads the same
                // count in the same order, so the two must stay in step.
                NetManager.Writer.Write(this.Targets[i]);
            }
        }
        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();
            for (int i = 0; i < this.Targets.Length; i++)
            {
                this.Targets[i] = NetManager.Reader.ReadUInt16();
            }
        }
        #endregion

        public override Ability Clone()
        {
            // Goes through the protected constructor, so the clone gets Sin and Cos computed from
            // NumShots and keeps this ability's ID and global cooldown.
            return new SageNova(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile, this.AccelerationRateOfProjectile, this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ViewConeAngleCosineOfProjectile, this.ProjectileScale, this.ProjectileDamage, this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.NumShots, this.ID);
        }
    }
}
