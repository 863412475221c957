/*
 * A melee ability with two modes, chosen by whether ChargeRatio has reached 1. Below full charge
 * it strikes a circle of Radius placed OffsetLength ahead of the user, and its hits deal Damage.
 * At full charge it sweeps a circle of OffsetLength + Radius centered on the user, and its hits
 * deal SweepDamage, push entities away and deflect enemy projectiles. Activate gathers hits
 * through ClientManager's collision queries, and local and remote activations both draw the same
 * visuals through DoActivationMedia. The hit callbacks and AI scoring read the same ChargeRatio to
 * pick the mode.
 */
namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    using System;
    using Audio;
    using Gameplay.Entities;
    using Graphics.ThreeDimensional.Models.AttachedModels;
    using Graphics.ThreeDimensional.ParticleSystem;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Microsoft.Xna.Framework;
    using Gameplay.Buffs;
    using Gameplay.Entities.Ships.AIShips;
    using Gameplay.Projectiles;
    using Util;
    using CydeTia.Gameplay.Entities.Ships.AIShips;

    public class GammaHammer : Ability
    {
        /// <summary>
        /// Shrinks the swing model against the full reach: OffsetLength 100 and Radius 50 give a
        /// scale of 150 * 0.775 = 116.25.
        /// </summary>
        private const float HammerModelScaleRatio = 0.775f;
        public float OffsetLength;
        public float Radius;
        public float Damage;
        public float SweepDamage;
        public float Force;
        /// <summary>
        /// Game time of the last hit sound; DoHitSound compares it so that several hits at the same
        /// game time play only one sound.
        /// </summary>
        private float TimeOfLastHitSound;

        public GammaHammer(string name, float cooldown, float energyCost, float heatCost, float offsetLength, float radius, float damage, float sweepDamage, float force)
            : base(name, AbilityType.FieldAndSpawn, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, 0)
        {
            OffsetLength = offsetLength;
            Radius = radius;
            Damage = damage;
            SweepDamage = sweepDamage;
            Force = force;
            IsMeleeAbility = true;
            WritesRelativeHitPositions = true;
        }

        /// <summary>
        /// Used by Clone to carry over the id and global cooldown.
        /// </summary>
        protected GammaHammer(string name, float cooldown, float energyCost, float heatCost, float offsetLength, float radius, float damage, float sweepDamage, float force,
                              ushort id, float globalCooldown)
            : base(name, AbilityType.FieldAndSpawn, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, 0, globalCooldown, id)
        {
            OffsetLength = offsetLength;
            Radius = radius;
            Damage = damage;
            SweepDamage = sweepDamage;
            Force = force;
        }

        public override void Activate()
        {
            // Clears the hits from the previous activation so they are not processed again.
            ClearHitLists();
            float areaOfEffectRadius;
            if (ChargeRatio < 1)
            {
                // Moves the strike center ahead of the user, e.g. (0,0) facing (1,0) with
                // OffsetLength 100 gives (100,0). This shifted point is also what
                // DoActivationMedia and the packet receive.
                ActivationPosition += ActivationDirection*OffsetLength;
                areaOfEffectRadius = Radius;
            }
            else
            {
                // The sweep circle is centered on the user and reaches the far edge of the swing
                // circle.
                areaOfEffectRadius = OffsetLength + Radius;
                var withKnockback = false;
                // Only the full-charge sweep catches enemy projectiles.
                ClientManager.GetEnemyProjectileCircleCollisions(this, ActivationPosition, areaOfEffectRadius, true, withKnockback);
            }
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, areaOfEffectRadius, true);
            DoLocalHitLogic();

            DoActivationMedia(ActivationPosition, ActivationDirection);
        }

        public override void ActivateRemote(float latency)
        {
            // ActivationPosition and direction here come from ReadActivationPacket, so the swing
            // center is already the offset point.
            base.ActivateRemote(latency);
            DoActivationMedia(ActivationPosition, ActivationDirection);
        }

        private void DoActivationMedia(Vector2 pos, Vector2 dir)
        {
            Color correctColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            if (ChargeRatio < 1)
            {
                AudioManager.PlaySound3D(SBType.Ability, "hammerSwing", ClientManager.EByID[OwnerUID].Position2D, 1);
                ParticleCreator.Burst(pos, Vector2.Zero, BurstDataManager.E_EnergeticBurst, correctColor, Radius, 1, 1, 0.5f);
                // Steps back from the strike center to the user so the hammer model pivots at the
                // owner.
                pos -= dir*OffsetLength;
                float halfLife = 0.6666f, scaleX = (OffsetLength + Radius)*HammerModelScaleRatio;
                var node = ClientManager.AddIANode(pos, Vector2.Zero, Vector2.Zero, 1, halfLife);
                // The angle flips Y through Atan2(-dir.Y, dir.X). The spin value TwoPi/(0.6666*60)
                // comes to about 0.157, one full turn per roughly 40 units.
                ClientManager.AddAttachedModel(node, SimpleModelManager.Hammer, correctColor, BlendType.Additive, halfLife, scaleX, scaleX, 1, 1, 0, 1, 0, (float) Math.Atan2(-dir.Y, dir.X), 0, MathHelper.TwoPi/(halfLife*60), 0, 0, 1, false, 0.35f);
            }
            else
            {
                AudioManager.PlaySound3D(SBType.Ability, "hammerSpin", ClientManager.EByID[OwnerUID].Position2D, 1);
                ParticleCreator.Burst(pos, Vector2.Zero, BurstDataManager.E_EnergeticBurst, correctColor, Radius + OffsetLength, 1, 1, GlobalCooldownMedium);

                // Seven ghost copies share one node. Each has 0.85 times the previous alpha (1,
                // 0.85, 0.72 ... about 0.377), which is also passed as its lifetime. The spin
                // TwoPi/(alpha*45) therefore rises from about 0.140 to about 0.370, so fainter
                // ghosts fade sooner and spin faster.
                int numOfGhosts = 7;
                float alpha = 1, scaleX = OffsetLength + Radius;
                var node = ClientManager.AddIANode(pos, Vector2.Zero, Vector2.Zero, 1, alpha);
                for (int i = 0; i < numOfGhosts; i++)
                {
                    ClientManager.AddAttachedModel(node, SimpleModelManager.Hammer, correctColor, BlendType.Additive, alpha, scaleX, scaleX, 1, 1, 0, 1, 0, (float) Math.Atan2(dir.Y, -dir.X), 0, 0, MathHelper.TwoPi/(alpha*45), 0, 1, false, 0.35f);
                    alpha *= 0.85f;
                }
            }
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            var owner = ClientManager.EByID[OwnerUID];
            var entity = ClientManager.EByID[entityUID];
            if (ChargeRatio < 1)
            {
                // The direction handed over points from the target to the strike center.
                entity.DealDirectDamage(this, Damage, OwnerUID, ActivationPosition - entity.Position2D);
                DoHitSound("hammerSwing_hit");
            }
            else
            {
                entity.DealDirectDamage(this, SweepDamage, OwnerUID, ActivationPosition - entity.Position2D);

                // Pushes away from the center, scaled by the mass reciprocal so heavier targets
                // move less: Force 1000 with MaxReciprocal 0.01 gives an impulse of length 10.
                entity.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, SVector2.Normalize(entity.Position2D - ActivationPosition)*Force*entity.Statistics.Mass.MaxReciprocal, BuffManager.F_ExtremelyLight, 0.5f, 0f, null);
                DoHitSound("hammerSpin_hit");
            }
        }

        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            // Pushes the projectile away from the center with magnitude Force*0.2/Mass, e.g. Force
            // 1000 and Mass 2 give 100.
            var dir = SVector2.Normalize(projectile.Position - ActivationPosition);
            var mag = Force*0.2f/projectile.Mass;
            projectile.ApplyAbruptImpulse(new Vector2(mag*dir.X, mag*dir.Y));
        }

        private void DoHitSound(string cueName)
        {
            // Exact equality with the current game time lets only the first hit at a given time
            // play.
            if (TimeOfLastHitSound != ClientManager.TotalElapsedGameTimeSeconds)
            {
                AudioManager.PlaySound3D(SBType.Ability, cueName, ClientManager.EByID[OwnerUID].Position2D, 1);
                TimeOfLastHitSound = ClientManager.TotalElapsedGameTimeSeconds;
            }
        }

        public override void WriteUniqueActivationData()
        {
            // The write order must match ReadActivationPacket: position, direction, time, hits.
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();
            ReadHitPacket();
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            // Charging is started on the same score as activation.
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            var aePos = Vector2.Zero;
            
            var aeRadius = 1f;
            var score = 1f;
            // Uses the swing geometry unless the ability is charging and fully charged.
            if ((ChargeRatio < 1) || (ChargingAbility.IsCharging != 1))
            {
                aePos = ai.Position2D + ai.SimulationState.FaceDirection*OffsetLength;
                // Weaker pilots overestimate the reach: OneMinusPiloting 0.5 gives 1.5 × Radius.
                aeRadius = Radius * (1 + ai.OneMinusPiloting);
            }
            else
            {
                aePos = ai.Position2D;
                aeRadius = AERadius() *(1f + ai.OneMinusSqrtPiloting) ;
                // Score grows with the time held at full charge and is capped at 1: 0.2 s against
                // 0.5 gives 0.4.
                score =Math.Min(1f, ChargingAbility.TimeAtFullCharge/ai.OneMinusPiloting);
            }

            // The count is read from HitEnemyEntityUIDs, which this query fills.
            int numOfHits = ClientManager.GetEnemyCircleCollisions(this, aePos, aeRadius);
            // An exponent of 0 always gives 1. Larger exponents skew the random factor toward 0,
            // making weaker pilots' decisions noisier.
            var rand = (float) Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusSqrtPiloting);
            // While charging, 0.5 + 0.5·cos(2π·ChargeRatio) is 1 at ratios 0 and 1 and 0 at 0.5,
            // e.g. 0.5 at 0.25.
            var retValue = score*HitEnemyEntityUIDs.Count*rand*(ChargingAbility.IsCharging == 1 ? (float) (Math.Cos(ChargeRatio*MathHelper.TwoPi)*0.5 + 0.5) : 1);
            // Clears the trial hits so they do not leak into a real activation.
            HitEnemyEntityUIDs.Clear();
            return retValue;
        }

        public override Ability Clone()
        {
            return new GammaHammer(Name, Cooldown, EnergyCost, HeatCost, OffsetLength, Radius, Damage, SweepDamage, Force, ID, GlobalCooldown);
        }

        /// <summary>
        /// The reach of the full-charge sweep.
        /// </summary>
        public float AERadius()
        {
            return OffsetLength + Radius;
        }
    }
}
