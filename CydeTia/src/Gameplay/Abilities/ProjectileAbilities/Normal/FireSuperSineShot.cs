/*
 * Fires mirrored pairs of sine-wave projectiles, one with phase sign +1 and one with -1, and adds
 * up to three more pairs as the charge ratio passes each threshold. Each extra pair has half the
 * frequency and twice the amplitude of the one before it. Activate records how many pairs it fired
 * in ActivationStage. WriteUniqueActivationData and ReadActivationPacket carry that byte ahead of
 * the base data, in the same order on both ends. ActivateRemote then rebuilds the same volley on
 * other clients with consecutive projectile IDs and latency prediction.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireSuperSineShot : ProjectileAbility
    {
        /// <summary>
        /// Thresholds rise from here to Stage4, and each pair is gated on ChargeRatio reaching one
        /// of them, so stage 4 needs a full charge (ChargeRatio &gt;= 1).
        /// </summary>
        public const float Stage2ChargeThreshold = 0.33333f;
        public float Frequency;
        public float Amplitude;
        /// <summary>
        /// Number of pairs fired in the last activation (1 to 4), sent as one byte so remote
        /// clients can rebuild the same volley.
        /// </summary>
        private byte ActivationStage;
        public const float Stage3ChargeThreshold = 0.66666f;
        public const float Stage4ChargeThreshold = 1.000f;

        public FireSuperSineShot(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, int numCycles, float amplitude)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // numCycles is rounded up to an even count (3 becomes 4, 4 stays 4), so the
            // Frequency/2 pair still completes whole cycles. The result is that many full cycles
            // over LifetimeOfProjectile, which the base constructor has already set; for example,
            // 3 cycles over a lifetime of 2 gives 2π·4/2 = 4π.
            Frequency = MathHelper.TwoPi * (numCycles + numCycles % 2) / LifetimeOfProjectile;
            Amplitude = amplitude; 
        }

        /// <summary>
        /// Used by Clone, and takes the already derived frequency instead of a cycle count, so
        /// nothing is recomputed.
        /// </summary>
        protected FireSuperSineShot(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, float frequency, float amplitude, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Frequency = frequency;
            Amplitude = amplitude;
        }

        /// <summary>
        /// Fires one pair for each threshold reached. The checks are separate ifs on rising
        /// thresholds, so they add up: a charge of 0.5 fires 4 projectiles and leaves the stage at
        /// 2, and a charge of 1.0 fires 8 and leaves it at 4.
        /// </summary>
        public override void Activate()
        {
            var shot = new SineShot(OwnerUID, this, Frequency, Amplitude, 1);
            ClientManager.AddProjectile(shot);
            var shot2 = new SineShot(OwnerUID, this, Frequency, Amplitude, -1);
            ClientManager.AddProjectile(shot2);
            // Reset on every activation so the stage from a previous volley cannot carry over into
            // the packet.
            ActivationStage = 1;
            if (ChargeRatio >= Stage2ChargeThreshold)
            {
                // Each further stage divides the frequency and multiplies the amplitude by the
                // same factor (2, 4, 8), giving wider, slower waves.
                var shotSub = new SineShot(OwnerUID, this, Frequency / 2, Amplitude * 2, 1);
                ClientManager.AddProjectile(shotSub);
                var shotSub2 = new SineShot(OwnerUID, this, Frequency / 2, Amplitude * 2, -1);
                ClientManager.AddProjectile(shotSub2);

                ActivationStage = 2;
            }
            if (ChargeRatio >= Stage3ChargeThreshold)
            {
                var shotSub = new SineShot(OwnerUID, this, Frequency / 4, Amplitude * 4, 1);
                ClientManager.AddProjectile(shotSub);
                var shotSub2 = new SineShot(OwnerUID, this, Frequency / 4, Amplitude * 4, -1);
                ClientManager.AddProjectile(shotSub2);

                ActivationStage = 3;
            }
            if (ChargeRatio >= Stage4ChargeThreshold)
            {
                var shotSub = new SineShot(OwnerUID, this, Frequency / 8, Amplitude * 8, 1);
                ClientManager.AddProjectile(shotSub);
                var shotSub2 = new SineShot(OwnerUID, this, Frequency / 8, Amplitude * 8, -1);
                ClientManager.AddProjectile(shotSub2);

                ActivationStage = 4;
            }

            AudioManager.PlaySound3D(SBType.Ability, "sineShot", ref ActivationPosition);
            // Runs after ActivationStage has its final value for this volley.
            WriteActivationPacket();
        }

        /// <summary>
        /// Rebuilds the volley from the received ActivationStage, in the same order and with the
        /// same frequency and amplitude scaling as Activate. Each shot takes the current
        /// ProjectileID, which is then advanced.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            float velocityCompensationMultiplier = 0.35f;
            // Gets the volley's projectile count, two per stage; stage 3 passes 6.
            AdjustProjectileIDForChargedAbility((ushort) (ActivationStage * 2));
            var shot = new SineShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Frequency, Amplitude, 1);
            shot.ID = ProjectileID;
            shot.ApplyPrediction(NetworkActivationTime, latency, velocityCompensationMultiplier);
            ClientManager.AddProjectile(shot);
            // IDs wrap modulo ushort.MaxValue: 65533 becomes 65534, and 65534 becomes 0.
            ProjectileID = (ushort) ((ProjectileID + 1) % ushort.MaxValue);

            var shot2 = new SineShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Frequency, Amplitude, -1);
            shot2.ID = ProjectileID;
            shot2.ApplyPrediction(NetworkActivationTime, latency, velocityCompensationMultiplier);
            ClientManager.AddProjectile(shot2);
            ProjectileID = (ushort)((ProjectileID + 1) % ushort.MaxValue);
            
            // Stages are compared with > here because ActivationStage already holds the count of
            // pairs, not a charge ratio.
            if (ActivationStage > 1)
            {
                var shotSub = new SineShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Frequency / 2, Amplitude * 2, 1);
                shotSub.ID = ProjectileID;
                shotSub.ApplyPrediction(NetworkActivationTime, latency, velocityCompensationMultiplier);
                ClientManager.AddProjectile(shotSub);
                ProjectileID = (ushort)((ProjectileID + 1) % ushort.MaxValue);

                var shotSub2 = new SineShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Frequency / 2, Amplitude*2, -1);
                shotSub2.ID = ProjectileID;
                shotSub2.ApplyPrediction(NetworkActivationTime, latency, velocityCompensationMultiplier);
                ClientManager.AddProjectile(shotSub2);
                ProjectileID = (ushort)((ProjectileID + 1) % ushort.MaxValue);
            }
            if (ActivationStage > 2)
            {
                var shotSub = new SineShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Frequency / 4, Amplitude * 4, 1);
                shotSub.ID = ProjectileID;
                shotSub.ApplyPrediction(NetworkActivationTime, latency, velocityCompensationMultiplier);
                ClientManager.AddProjectile(shotSub);
                ProjectileID = (ushort)((ProjectileID + 1) % ushort.MaxValue);

                var shotSub2 = new SineShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Frequency / 4, Amplitude*4, -1);
                shotSub2.ID = ProjectileID;
                shotSub2.ApplyPrediction(NetworkActivationTime, latency, velocityCompensationMultiplier);
                ClientManager.AddProjectile(shotSub2);
                ProjectileID = (ushort)((ProjectileID + 1) % ushort.MaxValue);
            }
            if (ActivationStage > 3)
            {
                var shotSub = new SineShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Frequency / 8, Amplitude * 8, 1);
                shotSub.ID = ProjectileID;
                shotSub.ApplyPrediction(NetworkActivationTime, latency, velocityCompensationMultiplier);
                ClientManager.AddProjectile(shotSub);
                ProjectileID = (ushort)((ProjectileID + 1) % ushort.MaxValue);

                var shotSub2 = new SineShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Frequency / 8, Amplitude*8, -1);
                shotSub2.ID = ProjectileID;
                shotSub2.ApplyPrediction(NetworkActivationTime, latency, velocityCompensationMultiplier);
                ClientManager.AddProjectile(shotSub2);
            }
            AudioManager.PlaySound3D(SBType.Ability, "starShotFire", ref ActivationPosition);
        }

        public override void WriteUniqueActivationData()
        {
            // Written before the base data; ReadActivationPacket reads this byte first, so the two
            // must stay in the same order.
            NetManager.Writer.Write(ActivationStage);
            base.WriteUniqueActivationData();
        }

        public override void ReadActivationPacket()
        {
            ActivationStage = NetManager.Reader.ReadByte();
            base.ReadActivationPacket();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Returns a single +1 shot with the base frequency and amplitude, whatever the stage.
            return new SineShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Frequency, Amplitude, 1);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scales the base AI score by the square root of the charge: a charge of 0.25 halves
            // it, zero charge gives 0, and a full charge leaves it unchanged.
            return base.ShouldActivateUniqueLogic(ai) * (float) System.Math.Sqrt(ChargeRatio);
        }

        public override Ability Clone()
        {
            // Copies the derived Frequency; ActivationStage is not copied and starts at 0 in the
            // clone.
            return new FireSuperSineShot(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Frequency, Amplitude, ID);
        }
    }
}
