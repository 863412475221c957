/*
 * Fires a chargeable projectile whose visuals, damage and death blast all grow with ChargeRatio.
 * Initialize applies the owner's faction tint and hit flags, attaches four spinning additive
 * sprites, then calls DoChargeLogic. ReadCreationPacket calls DoChargeLogic again after the base
 * read, so a copy built from a packet gets the charge-dependent scale, emitters and blast radius
 * from the received ChargeRatio. On a hit, damage is multiplied by 1 to 7 according to charge. On
 * death a hit burst plays, and if ImpactRadius is nonzero a large burst and an explosion sound
 * follow.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class PulseRound : Projectile
    {
        public PulseRound(ushort ownerUID, ProjectileAbility ability, Vector2 initVel)
            : base(ownerUID, ability)
        {
            Velocity = initVel;
        }

        public PulseRound(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, Vector2 initVel)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Velocity = initVel;
        }
        
        public PulseRound(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, Vector2 initVel)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Velocity = initVel;
        }

        protected override void Initialize()
        {
            // The color comes from the owning entity's faction, so each shot matches its shooter's
            // faction.
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            HitsFriendly = 0;
            HitsEnemy = 1;
            BlendMode = BlendType.Additive;

            Mass = Single.MaxValue;

            // NextDouble is in [0, 1), so phase falls in [1.5, 2.5) and scales both streak spin
            // rates.
            float phase = (float)ClientManager.Rand.NextDouble() + .5f + 1.0f;
            float alpha = 127;

            float scale = .55f;
            // Lerp between 2.75 and 3.1, times 0.55, puts size between about 1.51 and 1.705.
            float size = MathHelper.Lerp(2.75f, 3.1f, (float)ClientManager.Rand.NextDouble()) * scale;
            float rotation = 0;
            float globalAlpha = StealthAlphaMultiplier;

            // The two photon streaks start at independent random angles and spin in opposite
            // directions: with phase 2 and a random value of 0.5, the rates are -0.2 here and +0.2
            // below.
            ClientManager.AddAnimatedSprite("photonStreaks", AnimationType.Stop,
                BlendType.Additive, this.TintColor, (byte)alpha, ref TDManager.ScaleAlphaRotationZero, rotation, ref TDManager.ScaleAlphaRotationZero, globalAlpha, Lifetime,
                size, size, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * (float)Math.PI * 2, 
                MathHelper.Lerp(-.075f, -.125f, (float)ClientManager.Rand.NextDouble()) * phase, this, 0);
            ClientManager.AddAnimatedSprite("photonStreaks", AnimationType.Stop,
                BlendType.Additive, this.TintColor, (byte)alpha, ref TDManager.ScaleAlphaRotationZero, rotation, ref TDManager.ScaleAlphaRotationZero, globalAlpha, Lifetime,
                size, size, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * (float)Math.PI * 2, 
                MathHelper.Lerp(.075f, .125f, (float)ClientManager.Rand.NextDouble()) * phase, this, 4);




            float lensStrikeRot = (float)ClientManager.Rand.NextDouble() * (float)Math.PI * 2;
            float lensStreakYRotVel = MathHelper.Lerp(.09f, .11f, (float)ClientManager.Rand.NextDouble());

            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Stop,
                BlendType.Additive, this.TintColor, (byte)127, ref TDManager.ScaleAlphaRotationZero, rotation, ref TDManager.ScaleAlphaRotationZero, globalAlpha, Lifetime,
                3f, 3f, 0, 0, 0, lensStrikeRot, lensStreakYRotVel, this, 6);
            // Same start angle plus 90 degrees and the negated spin rate, so this streak mirrors
            // the one above.
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Stop,
                BlendType.Additive, this.TintColor, (byte)127, ref TDManager.ScaleAlphaRotationZero, rotation, ref TDManager.ScaleAlphaRotationZero, globalAlpha, Lifetime,
                3f, 3f, 0, 0, 0, lensStrikeRot + (float)Math.PI / 2, -lensStreakYRotVel, this, 6);
            SpeedCap = 30.0f;

            DoChargeLogic();
        }

        private void DoChargeLogic()
        {
            // Multiplies the current Scale, so each call scales it again: 1x at ChargeRatio 0,
            // 1.5x at 0.5 and 2x at 1.
            this.Scale *= MathHelper.Lerp(1.0f, 2.0f, ChargeRatio);
            VStreamBatch.AddEmitter(Lifetime, .333f,
                "smokeWispy", BlendType.Additive, this,
                TintColor, TintColor, 0.0f, VStreamData.RandJitter, 1.0f, 0.0f, 2.0f, StealthAlphaMultiplier, //spawn rate, range , emit count, emitter sprite scale, sprite alpha
                0, 40, -1.0f, 1.0f, 0, 0, 0, 1.0f, 1.0f, 0, true, true, Single.MinValue);



            // Charge tiers: below 0.5 only the wispy smoke trail is added; from 0.5 (inclusive)
            // two overload sprites are added; at 1.0 the loop sound, a band emitter and the blast
            // radius are added as well.
            if (ChargeRatio >= .5f)
            {
                ClientManager.AddAnimatedSprite("overload", AnimationType.Stop,
                BlendType.Additive, this.TintColor, (byte)127, ref TDManager.ScaleAlphaRotationZero, 0, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, Lifetime,
                1f, 1f, 0, 0, 0, (float)(Math.PI * 2 * ClientManager.Rand.NextDouble()), TimeBetweenSynchs, this, 6);

                ClientManager.AddAnimatedSprite("overload", AnimationType.Stop,
                BlendType.Additive, this.TintColor, (byte)127, ref TDManager.ScaleAlphaRotationZero, 0, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, Lifetime,
                2f, 2f, 0, 0, 0, (float)(Math.PI * 2 * ClientManager.Rand.NextDouble()), -.1f, this, 6);

                if (ChargeRatio >= 1.0f)
                {
                    AudioManager.PlaySmartSound3D(SBType.Loop, "pulseCannonLoop", this, 1.0f);
                    VStreamBatch.AddEmitter(Lifetime, .5f,
                        "smokeBand", BlendType.Additive, this,
                        TintColor, TintColor, 0.0f, VStreamData.RandJitter, 1.0f, 0.0f, 2.0f, 0f, //spawn rate, range , emit count, emitter sprite scale, sprite alpha
                        0, 40, -1.0f, 1.0f, 0, 0, 0, 1.0f, 1.0f, 0, true, true, Single.MinValue);
                    // A nonzero ImpactRadius is what OnDeathMedia tests before it plays the blast
                    // burst and explosion sound.
                    this.ImpactRadius = 175;
                }
            }

        }


        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            Entity e = ClientManager.EByID[enemyUID];
            // The damage multiplier is Lerp(1, 7, ChargeRatio): 1x uncharged, 4x at 0.5, 7x at
            // full charge. The ability is looked up on the owner by this projectile's AbilityID.
            e.DealDirectDamage(ClientManager.EByID[OwnerUID].Abilities[this.AbilityID], Damage * MathHelper.Lerp(1.0f, 7.0f, ChargeRatio),
                OwnerUID,relativeHitPosition,true);
        }

        protected override void OnDeathMedia()
        {

            // Burst size follows the charge-scaled Scale times 1.25, and the carried velocity is
            // damped by the stealth multiplier.
            ParticleCreator.Burst(Position, Velocity * StealthAlphaMultiplier, BurstDataManager.E_LaserHit, TintColor, this.Scale * 1.25f, 1, 1, StealthAlphaMultiplier, false);


            if (ImpactRadius != 0)
            {
                // The burst is sized by ImpactRadius itself, for example 175 after a full charge.
                ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_PulseBurst, TintColor, (float)ImpactRadius, 1.0f,0, 1.0f, false);
                AudioManager.PlaySound3D(SBType.Explosion, "pulseCannonExplosion", ref Position, 1.0f);
            }
        }

        public override void ReadCreationPacket(System.IO.BinaryReader reader)
        {
            base.ReadCreationPacket(reader);
            // The base read runs first so that ChargeRatio is already set before the charge
            // effects are applied.
            DoChargeLogic();
        }

    }
}
