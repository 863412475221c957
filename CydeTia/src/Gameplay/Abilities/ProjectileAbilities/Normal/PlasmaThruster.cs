/*
 * Movement ability that applies a PlasmaThrusterBoost buff to its owner and, while that buff
 * lasts, ejects plasma particles backward from the owner's facing. Activation sends only its time.
 * Each particle instead goes out in its own update packet carrying time, position, direction and
 * projectile ID, which remote clients turn into a predicted PlasmaLauncherParticle. The local
 * update spaces particles by TimeBetweenPlasma, charges energy and heat per particle, and wobbles
 * the exhaust with three summed sinusoids. BoostBuff is dropped on both sides once its duration
 * runs out, and the AI weighs using the thruster by facing, distance and remaining hull and
 * shield.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class PlasmaThruster : ProjectileAbility
    {
        /// <summary>
        /// In this class the extra thrust appears only in the AI's speed estimate below.
        /// </summary>
        public const float Thrust = 7f;
        /// <summary>
        /// Amplitudes of the exhaust wobble in radians. Summed, they keep the offset within about
        /// 0.19 either side of straight back.
        /// </summary>
        private static float SmallAmplitude = 0.043633234f;
        private static float MediumAmplitude = 0.060415246f;
        private static float LargeAmplitude = 0.08726647f;
        /// <summary>
        /// Each frequency is multiplied by game time in seconds inside its cosine or sine.
        /// </summary>
        private static float SmallAmplitudeFrequency = MathHelper.TwoPi*6f;
        private static float MediumAmplitudeFrequency = MathHelper.TwoPi*2.5f;
        private static float LargeAmplitudeFrequency = 4.1783185f;
        /// <summary>
        /// Minimum gap between fire sounds, 0.24 seconds.
        /// </summary>
        private static float TimeBetweenFireSounds = 60/250f;
        public float Duration;
        public float EndScaleRatio;
        public float Friction;

        private float TimeOfLastFireSound;
        /// <summary>
        /// Non-null while the thruster is running; both update methods clear it once DurationLeft
        /// reaches zero.
        /// </summary>
        private Buff BoostBuff;
        private float TimeBetweenPlasma;
        /// <summary>
        /// Persists across activations. An update emits only when at least TimeBetweenPlasma
        /// seconds have passed since this time.
        /// </summary>
        private float TimeOfLastPlasma;

        public PlasmaThruster(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost,
            float heatCost, float shieldCost, float hullCost, byte maxPayload,float endScaleRatio, float friction, float duration,float timeBetweenPlasma)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, 
                   pImpactRadius, pAnimationName, cooldown, energyCost, heatCost,shieldCost, hullCost,maxPayload)
        {
            EndScaleRatio = endScaleRatio;
            Friction = friction;
            Duration = duration;
            TimeBetweenPlasma = timeBetweenPlasma;
            ProjectileInvulnarable = true;
            IsMovementAbility = true;
        }

        protected PlasmaThruster(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                                 float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius,
                                 string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost,
                                 float hullCost, byte maxPayload, float globalCooldown, ushort ID,
                                 float endScaleRatio, float friction, float duration, float timeBetweenPlasma)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, 
                   pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            EndScaleRatio = endScaleRatio;
            Friction = friction;
            Duration = duration;
            TimeBetweenPlasma = timeBetweenPlasma;
            // Range is derived from friction travel starting at 0.4 times the max speed.
            MaxDistanceOfProjectile = MathUtil.FrictionDistanceTraveled(MaxSpeedOfProjectile*0.4f, Friction,
                                                                        0.01f);
        }

        public override void Activate()
        {
            // The buff goes on before the base activation runs, so BoostBuff is already set for
            // the next local update.
            CommonActivate(0f);
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // The remote buff is shortened by the measured latency. With Duration 2 and latency
            // 0.1 it lasts 1.9 seconds.
            CommonActivate(NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime));
        }

        private void CommonActivate(float latency)
        {
            BoostBuff = BuffManager.PlasmaThrusterBoost.Apply(OwnerUID, OwnerUID, Duration - latency, 0f, 0f);
        }

        public override void UpdateLocalAbilityLogic()
        {
            if (BoostBuff != null)
            {
                if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastPlasma >= TimeBetweenPlasma)
                {
                    Entity owner = ClientManager.EByID[OwnerUID];
                    float currentTime = ClientManager.TotalElapsedGameTimeSeconds;
                    // The wobble angle's magnitude never exceeds the three amplitudes added
                    // together.
                    float offsetAngle = (float)(LargeAmplitude * Math.Cos(currentTime*LargeAmplitudeFrequency) + 
                                                MediumAmplitude * Math.Sin(currentTime*MediumAmplitudeFrequency) + 
                                                SmallAmplitude * Math.Cos(currentTime * SmallAmplitudeFrequency));

                    float cos = (float) Math.Cos(offsetAngle);
                    float sin = (float) Math.Sin(offsetAngle);

                    ActivationPosition = owner.Position2D;
                    // Rotate the facing by the wobble, then flip it so the exhaust leaves behind
                    // the ship.
                    ActivationDirection.X = owner.SimulationState.FaceDirection.X*cos -
                                            owner.SimulationState.FaceDirection.Y*sin;
                    ActivationDirection.Y = owner.SimulationState.FaceDirection.X*sin +
                                            owner.SimulationState.FaceDirection.Y*cos;
                    ActivationDirection *= -1f;

                    DoFireSoundLogic();

                    ClientManager.AddProjectile(new PlasmaLauncherParticle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, EndScaleRatio, Friction, Vector2.Zero, 0f));
                    // Each particle is sent on its own, and ReadUpdatePacket spawns the matching
                    // remote particle.
                    WriteUpdatePacket();
                    TimeOfLastPlasma = ClientManager.TotalElapsedGameTimeSeconds;
                    // Energy and heat are charged per particle, not once per activation, by
                    // passing the costs negated.
                    owner.EffectStatistic(StatType.Energy, -EnergyCost, OwnerUID, false);
                    owner.EffectStatistic(StatType.Heat, -HeatCost, OwnerUID, false);
                }

                // This is checked after emission, so a frame where the buff has just run out can
                // still emit one last particle.
                if (BoostBuff.DurationLeft <= 0f)
                {
                    BoostBuff = null;
                }
            }
            base.UpdateLocalAbilityLogic();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            // Nothing is emitted in this method; remote particles arrive through ReadUpdatePacket.
            if (BoostBuff != null && 
                BoostBuff.DurationLeft <= 0f)
            {
                BoostBuff = null;
            }
            base.UpdateRemoteAbilityLogic();
        }

        private void DoFireSoundLogic()
        {
            // Both local emission and remote update reads go through this throttle, so both keep
            // the same minimum gap between sounds.
            if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastFireSound >=
                                    TimeBetweenFireSounds)
            {
                AudioManager.PlaySound3D(SBType.Shot, "fireFast", ref ClientManager.EByID[OwnerUID].Position2D, 1.0f);
                TimeOfLastFireSound = ClientManager.TotalElapsedGameTimeSeconds;
            }
        }

        public override void WriteUniqueActivationData()
        {
            // Activation carries only its time; particle data travels in update packets instead.
            WriteActivationTime();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationTime();
        }

        public override void WriteUniqueUpdatePacket()
        {
            // ReadUpdatePacket reads these back in this same order.
            WriteActivationTime();
            WriteActivationPosition();
            WriteActivationDirection();
            WriteProjectileID();
        }

        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationTime();
            ReadActivationPosition();
            ReadActivationDirection();
            ReadProjectileID();
            PlasmaLauncherParticle p = new PlasmaLauncherParticle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, EndScaleRatio, Friction, Vector2.Zero, 0f);
            p.ID = ProjectileID;
            // The particle takes the sender's projectile ID and has prediction applied for the
            // given latency before it is added.
            p.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(p);
            DoFireSoundLogic();
        }

        public override Projectiles.Projectile CreateRemoteProjectile()
        {
            return new PlasmaLauncherParticle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, EndScaleRatio, Friction, Vector2.Zero, 0f);
        }

        public override float ShouldActivateUniqueLogic( AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                float ret = 0f;
                if (ai.HasMovementLOS)
                {
                    float individualThrusterContribution = ai.Statistics.EngineThrust.Max+ ai.Statistics.AfterburnerThrust.Max;
                    // Example: Speed.Max 5, engine plus afterburner 13 and Mass.MaxReciprocal 0.1
                    // give 5 + (13 + 7) * 0.1 = 7. With Duration 2, distTraveledThruster is 7 * 60
                    // * 2 = 840, so a target 420 away halves the score.
                    float maxSpeed = ai.Statistics.Speed.Max +
                                     (individualThrusterContribution + Thrust)*ai.Statistics.Mass.MaxReciprocal;
                    float distTraveledThruster = maxSpeed * 60f * Duration;
                    // Score favours facing the move target (signed squared dot), a target at least one
                    // boost away, and high remaining hull plus shield (fourth root softens the
                    // drop-off).
                    ret = ai.FaceDirectionDotToMoveTarget * Math.Abs(ai.FaceDirectionDotToMoveTarget)
                          * Math.Min(1f, ai.DistanceToMoveTarget / distTraveledThruster)
                          * (float)Math.Pow((ai.Statistics.Hull.Current + ai.Statistics.Shield.Current)
                                            / (ai.Statistics.Hull.AbsoluteMax + ai.Statistics.Shield.AbsoluteMax), 1.0 / 4.0);
                }
                // Takes the better of the movement score and generic avoidance within 500, scaled
                // by GlobalCooldownMedium. Without movement line of sight only avoidance counts. A
                // face dot of -0.5 gives -0.25, so when the ship faces away, avoidance wins.
                return Math.Max(ret,
                        AIShip.DoGenericAvoidanceLogic(this, ai, 500f, false, false, false) *
                        GlobalCooldownMedium);
            }
            return 0f;
        }

        public override Ability Clone()
        {
            // SpeedCapOfProjectile fills the max-speed slot, and the protected constructor then
            // recomputes the range from MaxSpeedOfProjectile.
            return new PlasmaThruster(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile,
                                      SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale,
                                      ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
                                      Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                                      EndScaleRatio, Friction, Duration, TimeBetweenPlasma);
        }
    }
}
