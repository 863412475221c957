/*
 * Turns the owner into a spinning laser burst for a fixed time. Activation applies a state buff
 * plus evasive, light and rotation buffs to the owner, and starts a looping sound tied to that
 * state buff. While the buff lives, each local update fires lasers in random directions from the
 * owner, hits enemies along each one and sends one update packet per laser, so remote copies draw
 * the same line in ReadUpdatePacket. The gap between lasers and the loop's power both follow the
 * buff's LifeRatio. When the buff stops being live, Buff and Sound are dropped and a fade sound
 * plays, on local and remote copies alike.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    public class DeathBlossom : Ability
    {
        public static readonly Color Tint = new Color(255, 95, 40, 255);

        /// <summary>
        /// Bounds of the gap in seconds between lasers: at 0.005 up to 200 lasers fire per second,
        /// at 0.05 up to 20.
        /// </summary>
        public const float TimeBetweenLasersMin = 0.005f;
        public const float TimeBetweenLasersMax = 0.05f;

        private const float Damage = 40f;
        /// <summary>
        /// One shot sound plays per this many lasers drawn, counted by LasersSinceLastSound.
        /// </summary>
        private int LasersPerSound = 20;

        public float Radius, Duration;
        /// <summary>
        /// Time not yet spent on lasers, carried from frame to frame and reset on activation.
        /// </summary>
        private float ElapsedTime;
        public float Width;
        
        /// <summary>
        /// Null when no blossom is running; both update methods test it to decide whether to act,
        /// and clear it when the buff ends.
        /// </summary>
        protected Buff Buff;
        protected SmartCue3D Sound;

        /// <summary>
        /// Random 0.5 to 1 scale of Radius for the current laser, sent with each update packet so
        /// remote lines match in length.
        /// </summary>
        private float LengthMultiplier;
        private int LasersSinceLastSound;

        public DeathBlossom(string name,
                            AbilityType type,
                            AbilityAlignment alignment,
                            float cooldown,
                            float energyCost,
                            float heatCost,
                            float shieldCost,
                            float hullCost,
                            byte payload,
                            float radius,
                            float duration,
                            float width)
            : base(name,
                    type,
                    alignment,
                    cooldown,
                    energyCost,
                    heatCost,
                    shieldCost,
                    hullCost,
                    payload)
        {
            Radius = radius;
            Duration = duration;
            Width = width;
            IsLaserAbility = true;
            IsAEAbility = true;
        }

        protected DeathBlossom(string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte payload,
            float globalCooldown,
            ushort id,
            float radius,
            float duration,
            float width)
            : base(name,
                    type,
                    alignment,
                    cooldown,
                    energyCost,
                    heatCost,
                    shieldCost,
                    hullCost,
                    payload,
                    globalCooldown,
                    id)
        {
            Radius = radius;
            Duration = duration;
            Width = width;
        }

        public override void Activate()
        {
            CommonActivate();
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            ElapsedTime = 0f;
            // Every buff here lasts Duration less EstimatedLatency, e.g. 4 s with 0.1 s latency
            // gives 3.9 s.
            float trueDuration = Duration - EstimatedLatency;
            Buff = BuffManager.State_DeathBlossom.Apply(OwnerUID, OwnerUID, trueDuration, 0f, 0f);
            Buff.AddedThroughEvent = true;
            // The loop sound is tied to the state buff, and its power is set from the update
            // methods.
            Sound = AudioManager
                .PlaySmartSound3D(SBType.Loop, "deathBlossomLoop", Buff, 1f);
            BuffManager.S_Evasive.Apply(OwnerUID, OwnerUID, trueDuration, 0f, 0f);
            BuffManager.F_LightNoGraphic.Apply(OwnerUID, OwnerUID, trueDuration, 0f, 0f);
            BuffManager.Gen_DeathBlossomRotate.Apply(OwnerUID, OwnerUID, trueDuration, 0f, 0f);
            // Starting the counter at the limit makes the first laser play a shot sound at once.
            LasersSinceLastSound = LasersPerSound;
        }

        public override void UpdateLocalAbilityLogic()
        {
            base.UpdateLocalAbilityLogic();
            Gameplay.Entities.Entity OwnerEntity = ClientManager.EByID[OwnerUID];

            if (Buff != null)
            {
                // As LifeRatio goes from 0 to 1 the gap widens from 0.005 to 0.05 s; at 0.5 it is
                // 0.0275 s.
                float timeBetweenLasers = MathHelper.Lerp(TimeBetweenLasersMin,
                    TimeBetweenLasersMax, Buff.LifeRatio);
                ElapsedTime += ClientManager.ElapsedGameTimeSeconds;

                // Several lasers can fire in one frame: a 1/60 s frame (about 0.0167 s) with a
                // 0.005 s gap fires 3 lasers and carries about 0.0017 s forward.
                while (ElapsedTime >= timeBetweenLasers)
                {
                    if (OwnerEntity.CanUseHostileAbility == 1)
                    {
                        ActivationDirection = MathUtil.GetRandomUnitVector2(ClientManager.Rand);

                        ActivationPosition = ClientManager.EByID[OwnerUID].Position2D;
                        LengthMultiplier = MathHelper.Lerp(0.5f, 1f, (float)ClientManager.Rand.NextDouble());

                        // Each laser is drawn, collided, applied and sent in turn; ClearHitLists
                        // at the end keeps one laser's hits out of the next laser's damage and
                        // packet.
                        DoLaserMedia();

                        ClientManager.GetLaserCollisions(this, Radius * LengthMultiplier,
                            Width, 1, 1, 0, 0, 0, true);
                        DoLocalHitLogic();
                        WriteUpdatePacket();
                        WriteTickHitPacket();
                        ClearHitLists();
                    }

                    // Time is used up even when the owner cannot use hostile abilities, so skipped
                    // lasers are never fired later.
                    ElapsedTime -= timeBetweenLasers;
                }

                // Loop power falls as LifeRatio rises and reaches 0 at a ratio of 1.
                Sound.SetPowerRatio(1f - Buff.LifeRatio);

                // Once the buff is no longer live, the references are dropped, which stops further
                // lasers, and a one-off fade sound plays at the owner.
                if (Buff.IsLive() == 0)
                {
                    Buff = null;
                    Sound = null;
                    AudioManager.PlaySmartSound3D(SBType.Ability, "deathBlossomFade", ClientManager.EByID[OwnerUID], 1f);
                }
            }
        }

        private void DoLaserMedia()
        {
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, Radius * LengthMultiplier, Width, 0f,
                ClientManager.EByID[OwnerUID].Faction.BrightTint,
                LineDataManager.Solid, 1f, 1f, 1f, true, 0f);

            LasersSinceLastSound++;
            // A shot sound needs the counter at LasersPerSound and more than 0.3 s left before
            // Duration, counted from ActivationTime, so no shot sound starts just as the blossom
            // ends.
            if (LasersSinceLastSound >= LasersPerSound &&
                ClientManager.TotalElapsedGameTimeSeconds - ActivationTime < Duration - 0.3f)
            {
                AudioManager.PlaySound3D(SBType.Shot, "deathBlossomLaser", ref ActivationPosition, 1f);
                LasersSinceLastSound = 0;
            }
        }

        public override void UpdateRemoteAbilityLogic()
        {
            // Remote copies fire no lasers here, because each laser arrives through
            // ReadUpdatePacket; this only drives sound power and handles the end of the buff, the
            // same way as the local path.
            if (Buff != null)
            {
                Sound.SetPowerRatio(1f - Buff.LifeRatio);
                if (Buff.IsLive() == 0)
                {
                    Buff = null;
                    Sound = null;
                    AudioManager.PlaySmartSound3D(SBType.Ability, "deathBlossomFade", ClientManager.EByID[OwnerUID], 1f);
                }
            }
            base.UpdateRemoteAbilityLogic();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Gameplay.Entities.Entity OwnerEntity = ClientManager.EByID[OwnerUID];
            Gameplay.Entities.Entity e = ClientManager.EByID[entityUID];
            // Each laser hit deals the fixed Damage of 40, with the direction taken from the
            // target toward the owner.
            e.DealDirectDamage(this, Damage, OwnerUID, (OwnerEntity.Position2D - e.Position2D), false);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float score = 0f;

            // The score counts enemies within two-thirds of Radius that remain after
            // FilterOutPriority with 0.01, at 0.3 each, so 4 enemies give 1.2; the shared hit list
            // is cleared so this probe leaves nothing behind.
            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D,
                Radius * 0.6666f, false, true);
            FilterOutPriority(HitEnemyEntityUIDs, 0.01f);
            score = HitEnemyEntityUIDs.Count * 0.3f;
            HitEnemyEntityUIDs.Clear();

            return score;
        }

        public override void WriteUniqueUpdatePacket()
        {
            // Per-laser payload of origin, direction and length scale; ReadUpdatePacket reads the
            // same fields in the same order.
            NetManager.WriteAsHalfVector2(ActivationPosition);
            NetManager.WriteAsHalfVector2(ActivationDirection);
            NetManager.WriteAsAlpha8(LengthMultiplier);
        }

        public override void ReadUpdatePacket(float latency)
        {
            ActivationPosition = NetManager.ReadHalfVector2();
            ActivationDirection = NetManager.ReadHalfVector2();
            LengthMultiplier = NetManager.ReadAlpha8();

            // The remote copy draws the laser from the received values and counts it toward the
            // shot sound; no collision runs here.
            DoLaserMedia();
        }

        public override Ability Clone()
        {
            // Uses the protected constructor so that GlobalCooldown and ID carry over.
            return new DeathBlossom(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Radius, Duration, Width);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Gameplay.Entities.Entity newOwner)
        {
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
            // Takes the running blossom's Buff and Sound references from the original, so an
            // active effect keeps firing and its loop keeps being driven after the transfer.
            DeathBlossom d = originalAbility as DeathBlossom;
            Buff = d.Buff; // pointer cloning -- okay only because one does not exist if the other is newly cloned
            Sound = d.Sound;
        }
        
    }
}
