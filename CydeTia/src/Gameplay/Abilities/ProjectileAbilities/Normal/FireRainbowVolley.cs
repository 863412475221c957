using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Homing;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Homing;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    /// <summary>
    /// A multi-salvo constantly homing ability.
    /// </summary>
    public class FireRainbowVolley : HomingProjectileAbility
    {
        /// <summary>
        /// Time to transmit salvo.
        /// </summary>
        public float SalvoTime;
        /// <summary>
        /// Number of missles if fires per salvo.
        /// </summary>
        public int MisslesPerSalvo;
        /// <summary>
        /// The interval between each missle salvo.
        /// </summary>
        protected float TickInterval;
        /// <summary>
        /// The time elapsed since the interval fired last.
        /// </summary>
        protected float ElapsedTickInterval;
        /// <summary>
        /// The number of missles fired so far.
        /// </summary>
        protected int NumMisslesFired;
        /// <summary>
        /// The angle of the cone to spread from.
        /// </summary>
        public float ConeAngle;
        /// <summary>
        /// The cosine of the cone angle.
        /// </summary>
        private float CosConeAngle;
        /// <summary>
        /// The sine of the cone angle.
        /// </summary>
        private float SinConeAngle;

        private float Lerp;

        /// <summary>
        /// Constructs an instance of FireRainbowVolley.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="alignment"></param>
        /// <param name="lifetime"></param>
        /// <param name="acceleration"></param>
        /// <param name="speedCap"></param>
        /// <param name="viewAngle"></param>
        /// <param name="pScale"></param>
        /// <param name="damage"></param>
        /// <param name="impactRadius"></param>
        /// <param name="animationName"></param>
        /// <param name="cooldown"></param>
        /// <param name="energyCost"></param>
        /// <param name="heatCost"></param>
        /// <param name="shieldCost"></param>
        /// <param name="hullCost"></param>
        /// <param name="salvoTime"></param>
        /// <param name="misslesPerSalvo"></param>
        public FireRainbowVolley(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pViewAngle, float pScale, float pDamage, ushort pImpactRadius,
            string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float salvoTime, int misslesPerSalvo)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pViewAngle, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost,
            hullCost, maxPayload, false)
        {
            SalvoTime = salvoTime;
            MisslesPerSalvo = misslesPerSalvo;
            // Starting at the full count leaves the ability idle until Activate or ActivateRemote
            // resets the count to zero.
            NumMisslesFired = MisslesPerSalvo;
            // Spreads one salvo evenly over SalvoTime; for example, a SalvoTime of 1.5 with 6
            // missiles fires one every 0.25 seconds. A MisslesPerSalvo of zero divides by zero
            // here.
            TickInterval = SalvoTime / MisslesPerSalvo;
            // Keeps the cone just under a right angle, so its cosine stays positive for the cone
            // query.
            ConeAngle = Math.Min(pViewAngle, MathHelper.PiOver2 - MathUtil.Epsilon);
            IsSageAbility = true;
            ActivationState = ButtonWrapperState.Pressed;
            CanModifyCooldown = false;
        }

        /// <summary>
        /// Constructs an instance of FireRainbowVolley.
        /// For internal cloning purposes only.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="alignment"></param>
        /// <param name="pLifetime"></param>
        /// <param name="pAcceleration"></param>
        /// <param name="pMaxSpeed"></param>
        /// <param name="pMaxDistance"></param>
        /// <param name="pViewAngleCos"></param>
        /// <param name="pScale"></param>
        /// <param name="pDamage"></param>
        /// <param name="pImpactRadius"></param>
        /// <param name="cooldown"></param>
        /// <param name="energyCost"></param>
        /// <param name="heatCost"></param>
        /// <param name="shieldCost"></param>
        /// <param name="hullCost"></param>
        /// <param name="globalCooldown"></param>
        /// <param name="ID"></param>
        /// <param name="salvoTime"></param>
        /// <param name="misslesPerSalvo"></param>
        /// <param name="coneAngle"></param>
        protected FireRainbowVolley(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance,
            float pViewAngleCos, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte maxPayload, float globalCooldown, ushort ID, float salvoTime, int misslesPerSalvo, float coneAngle)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pViewAngleCos, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost,
            shieldCost, hullCost, maxPayload, globalCooldown, ID, false)
        {
            SalvoTime = salvoTime;
            MisslesPerSalvo = misslesPerSalvo;
            NumMisslesFired = MisslesPerSalvo;
            TickInterval = SalvoTime / MisslesPerSalvo;
            // The cosine and sine are recomputed only on this path, so they are set on clones and
            // stay at zero on instances built by the public constructor.
            ConeAngle = coneAngle;
            CosConeAngle = (float)Math.Cos(coneAngle);
            SinConeAngle = (float)Math.Sin(coneAngle);
        }

        /// <summary>
        /// Remote/Local shared logic.
        /// </summary>
        public override void UpdateLocalAbilityLogic()
        {
            var owner = ClientManager.EByID[OwnerUID];
            // Time keeps accruing between salvos, but Activate sets it to one full interval, so
            // the first missile goes out on the next update.
            ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;
            // Fires at most one missile per update. Any surplus time carries over, so a long frame
            // delays later missiles instead of bursting them.
            if (NumMisslesFired < MisslesPerSalvo && ElapsedTickInterval >= TickInterval)
            {
                if (owner.Live == 1)
                {
                    ActivationPosition = owner.Position2D;
                    ActivationDirection = owner.SimulationState.FaceDirection;

                    // Fills HitEnemyEntityUIDs with enemies inside the cone. The list is cleared
                    // below so that each missile starts from an empty set.
                    ClientManager.GetEnemyConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, MaxDistanceOfProjectile, CosConeAngle, SinConeAngle, HitEnemyEntityUIDs, true, true);

                    // Resets the target so that an empty cone yields an untargeted missile and
                    // does not reuse the previous missile's target.
                    TargetUID = 0;

                    FilterOutPrioritySmart(HitEnemyEntityUIDs, 0.01f);
                    GetHitClosestToDirection(HitEnemyEntityUIDs, ActivationPosition, ActivationDirection);

                    // attempt to target closet entity to direction of projectile
                    if (HitEnemyEntityUIDs.Count > 0)
                        TargetUID = HitEnemyEntityUIDs[0];
                    HitEnemyEntityUIDs.Clear();

                    // Randomly turns each missile within the cone so that a salvo fans out instead
                    // of flying in one line.
                    ActivationDirection = MathUtil.RotateVector2(ActivationDirection, MathUtil.LerpMean(-ConeAngle, ConeAngle, ClientManager.Rand.NextFloat(), 1) * 2);

                    // Plays the launch sound on every third missile only, counting from zero.
                    // ReadUpdatePacket applies the same rule so that remote clients hear the same
                    // rhythm.
                    if (NumMisslesFired % 3 == 0)
                        AudioManager.PlaySound3D(SBType.Ability, "rainbowVolley", ref ActivationPosition);

                    // One random value sets both lifetime and speed, so a missile that starts
                    // slower also lives longer or shorter to match. It is sent in the update
                    // packet so that remote copies match.
                    Lerp = ClientManager.Rand.NextFloat();
                    // TargetUID is saved and restored around projectile creation, so that the
                    // value sent in the update packet is the one chosen here.
                    var targetUID = TargetUID;
                    
                    ClientManager.AddProjectile(new RainbowVolley(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID, this, MathHelper.Lerp(GlobalCooldownLong, GlobalCooldownMedium, Lerp) * LifetimeOfProjectile,
                        MathHelper.Lerp(0.33f, 1f, Lerp) * SpeedCapOfProjectile));

                    TargetUID = targetUID;

                    WriteUpdatePacket();
                }
                // Subtracts one interval instead of zeroing the elapsed time, which keeps the
                // firing rate exact over the whole salvo. The missile is counted even when the
                // owner is dead, so the salvo still ends on time.
                ElapsedTickInterval -= TickInterval;
                NumMisslesFired++;
            }
            base.UpdateLocalAbilityLogic();
        }

        /// <summary>
        /// Activation Logic.
        /// </summary>
        public override void Activate()
        {
            NumMisslesFired = 0;
            // Priming the timer with a full interval makes the first missile fire on the next
            // update.
            ElapsedTickInterval = TickInterval;
            base.Activate();
        }
        /// <summary>
        /// Remote activation logic.
        /// </summary>
        /// <param name="latency"></param>
        public override void ActivateRemote(float latency)
        {
            NumMisslesFired = 0;
            ElapsedTickInterval = TickInterval;
            base.ActivateRemote(latency);
        }

        /// <summary>
        /// Writes the update packet.
        /// </summary>
        public override void WriteUniqueUpdatePacket()
        {
            // The field order here must match ReadUpdatePacket exactly.
            WriteActivationTime();
            WriteActivationPosition();
            WriteActivationDirection();
            WriteProjectileID();
            WriteTarget();
            // Lerp is quantised to 8 bits, so remote lifetime and speed can differ slightly from
            // the local values.
            NetManager.Writer.WriteAsAlpha8(Lerp);
        }
        /// <summary>
        /// Reads the update packet.
        /// </summary>
        /// <param name="latency"></param>
        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationTime();
            ReadActivationPosition();
            ReadActivationDirection();
            ReadProjectileID();
            ReadTarget();
            // Reads the same 8-bit value that WriteAsAlpha8 wrote, then rebuilds the missile from
            // it.
            Lerp = NetManager.Reader.ReadAlpha8();

            if (NumMisslesFired % 3 == 0)
                AudioManager.PlaySound3D(SBType.Ability, "rainbowVolley", ref ActivationPosition);

            var p = new RainbowVolley(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID, this, MathHelper.Lerp(GlobalCooldownLong, GlobalCooldownMedium, Lerp) * LifetimeOfProjectile,
                MathHelper.Lerp(0.33f, 1f, Lerp) * SpeedCapOfProjectile);
            p.ID = ProjectileID;
            p.TargetUID = TargetUID;
            // Moves the remote missile forward by the network delay, so it lines up with the
            // shooter's copy.
            p.ApplyPrediction(NetworkActivationTime, latency);
            ClientManager.AddProjectile(p);
            // Advances the remote count so that the every-third sound rule stays in step with the
            // sender.
            NumMisslesFired++;
        }

        /// <summary>
        /// Creates a remote projectile.
        /// </summary>
        /// <returns></returns>
        public override Projectile CreateRemoteProjectile()
        {
         return new RainbowVolley(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID, this, LifetimeOfProjectile, SpeedCapOfProjectile);
        }

        /// <summary>
        /// Clone information.
        /// </summary>
        /// <returns></returns>
        public override Ability Clone()
        {
            return new FireRainbowVolley(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ViewConeAngleCosineOfProjectile, 
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, SalvoTime, MisslesPerSalvo, ConeAngle);
        }
    }
}
