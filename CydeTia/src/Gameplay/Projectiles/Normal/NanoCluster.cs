/*
 * Nano cluster projectile whose behaviour is chosen by Index. Index 0 is the main rocket; it
 * accelerates along its facing and, on death, reports back to the owner's local ability. Higher
 * indexes are glowing projectiles that follow their velocity and apply damage to a per-index stat.
 * DoIndexLogic reads per-kind tables from FireNanoCluster with ClampedIndex and per-index tables
 * with Index, setting visuals, physics and lifetime. Copies built from a packet run it in
 * ReadCreationPacket once the index has arrived.
 */
using System;
using System.IO;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Projectiles.Normal {
    public class NanoCluster : HomingProjectile {
        public byte Index;
        /// <summary>
        /// Index capped at 1, which selects one of two kinds; an Index of 3 gives 1, so Scales[1]
        /// is used while Damages[3] still uses the full index.
        /// </summary>
        public byte ClampedIndex;
        public NanoCluster(ushort ownerUID, ushort targetUID, HomingProjectileAbility ability, byte index, Vector2 inertia) : base(ownerUID, targetUID, ability) {
            Index = index;
            Velocity = inertia;
            DoIndexLogic();
        }

        public NanoCluster(ushort ownerUID, ushort targetUID, ref Vector2 position, ref Vector2 direction, HomingProjectileAbility ability, byte index, Vector2 inertia) : base(ownerUID, ref position, ref direction, targetUID, ability) {
            Index = index;
            Velocity = inertia;
            DoIndexLogic();
        }

        public NanoCluster(ushort ownerUID, ushort targetUID, ref Vector3 position, ref Vector2 direction, HomingProjectileAbility ability, byte index, Vector2 inertia) : base(ownerUID, ref position, ref direction, targetUID, ability) {
            Index = index;
            Velocity = inertia;
            DoIndexLogic();
        }

        /// <summary>
        /// Skips DoIndexLogic; for a projectile read from a packet, ReadCreationPacket runs it
        /// after Index is read.
        /// </summary>
        public NanoCluster(ushort ownerUID, ushort targetUID, ref Vector2 position, ref Vector2 direction, HomingProjectileAbility ability, byte index, Vector2 inertia, bool isRemote) : base(ownerUID, ref position, ref direction, targetUID, ability) {
            Index = index;
            Velocity = inertia;
        }
        private void DoIndexLogic() {
            WritesDeathPacket = false;
            BlendMode = BlendType.Alpha;
            TintColor = Color.White;
            // Scales white by the square root of the satellite sprite light intensity; an
            // intensity of 0.25 scales it by 0.5.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(Graphics.ThreeDimensional.Models.Satellites.SatelliteManager.SpriteLightIntensityValue, 0.5));
            ClampedIndex = Math.Min((byte)1, Index);
            Animation = SpriteSheetManager.ProjectileSheet.Animations[FireNanoCluster.Animations[ClampedIndex]];
            Scale = FireNanoCluster.Scales[ClampedIndex];
            // Radius is Scale divided by the square root of two, so a scale of 2 gives about 1.41.
            BoundingSphere.Radius = Scale * MathUtil.OneOverRootTwo;
            Damage = FireNanoCluster.Damages[Index];
            ImpactRadius = FireNanoCluster.ImpactRadii[ClampedIndex];
            // Adds launch speed to the inertia set by the constructor, scaled by ChargeRatio; a
            // ChargeRatio of 0.5 adds half the table speed.
            Velocity += FaceDirection * FireNanoCluster.InitialSpeeds[ClampedIndex] * ChargeRatio;
            AngularVelocity = FireNanoCluster.AngularVelocities[ClampedIndex];
            Lifetime = FireNanoCluster.Lifetimes[ClampedIndex];
            LifetimeRemaining = Lifetime;
            Mass = FireNanoCluster.Masses[ClampedIndex];
            HitsEnemy = FireNanoCluster.HitsEnemy[ClampedIndex];
            CanBeKilled = FireNanoCluster.CanBeKilled[ClampedIndex];
            SpeedCap = FireNanoCluster.SpeedCaps[ClampedIndex];
            AccelerationRate = FireNanoCluster.AccelerationMagnitudes[ClampedIndex];

            if (Index == 0) {
                RotateToFaceDirection();
                AudioManager.PlaySmartSound3D(SBType.Loop, "clusterRocket", this);
                Color color = ClientManager.EByID[OwnerUID].Faction.BrightTint;
                // The main rocket gets a looping sound and a smoke trail in its owner's faction
                // bright tint.
                VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.5f, 0.575f), "gradiantInverse", BlendType.Alpha, this, color, color, 0.0f, VStreamData.Smoke, 0.175f, MathUtil.LerpRand(4, 5), MathUtil.LerpRand(4, 5), MathUtil.LerpRand(0.125f, 0.175f), MathUtil.LerpRand(450, 500), MathUtil.LerpRand(10, 25), -1, 1, -0.1f, TimeBetweenSynchs, 0.5f, MathUtil.LerpRand(0.3f, 0.35f), 2f, 1.2f, false, false, float.MinValue);
            } else {
                // Other indexes get an additive engine trail and an orb sprite in the per-index
                // glow tint, both lasting the projectile's lifetime.
                RotateToVelocityDirection();
                Color color = FireNanoCluster.GlowTint[Index];
                VStreamBatch.AddEmitter(Lifetime, 0.35f, "gradiantInverse", BlendType.Additive, this, color, color, 1f, VStreamData.Engine, 0.333f, 0f, 1f, 0f, 0f, 0f, -1, 1, 0f, StealthAlphaMultiplier, 0f, 1f, 1f, 0f, true, true, float.MinValue);
                ClientManager.AddAnimatedSprite("darkMatterOrb", AnimationType.Loop, BlendType.Additive, color, 110, ref Graphics.ThreeDimensional.Sprite3D.TDManager.AlphaRotationZero, 0.2f, ref Graphics.ThreeDimensional.Sprite3D.TDManager.AlphaRotationZero, 0.2f, Lifetime, 2.5f, 2.5f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0125f, this);
            }
        }

        protected override void OnDeathMedia() { 
            Color color = FireNanoCluster.GlowTint[Index];
            ParticleCreator.Burst(Position, Velocity * FireNanoCluster.BurstVelocityMultipliers[ClampedIndex], FireNanoCluster.BurstData[ClampedIndex], color, Scale * FireNanoCluster.BurstScaleMultipliers[ClampedIndex], 1.0f, 1, FireNanoCluster.BurstAmountMultipliers[ClampedIndex], false);
            AudioManager.PlaySound3D(SBType.Explosion, FireNanoCluster.ExplosionCueNames[ClampedIndex], ref Position, 1f);
            // Only the owner's local client hands the main cluster's death back to the firing
            // FireNanoCluster ability.
            if (Index == 0 && ClientManager.EByID[OwnerUID].IsLocal == 1) (ClientManager.EByID[OwnerUID].Abilities[AbilityID] as FireNanoCluster).ProjectileDeath(this);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false) {
            if (Index == 0) {
                // Acceleration is set before the base update so the rocket thrusts along its
                // current facing this step.
                Acceleration = AccelerationRate * FaceDirection;
                return base.Update(timeSmooth, isPredictionUpdate);
            } else {
                int ret = base.Update(timeSmooth, isPredictionUpdate);
                // Turning after the base update points the sprite along the velocity just
                // computed.
                RotateToVelocityDirection();
                return ret;
            }
        }

        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition) {
            if (Index == 0) base.EnemyHitLogic(enemyUID, relativeHitPosition);
            else {
                var stat = FireNanoCluster.EffectedStat[Index];
                // Applies Damage to the stat chosen for this Index, and uses hull damage with the
                // hit position only when that stat is Hull.
                if (stat != Items.StatType.Hull) ClientManager.EByID[enemyUID].EffectStatistic(stat, Damage, OwnerUID);
                else ClientManager.EByID[enemyUID].DealHullDamage(ClientManager.EByID[OwnerUID].Abilities[AbilityID], Damage, OwnerUID, relativeHitPosition);
            }
        }

        public override void WriteCreationPacket(BinaryWriter writer) {
            base.WriteCreationPacket(writer);
            // Index is written after the base data, and ReadCreationPacket reads it in the same
            // order.
            writer.Write(Index);
        }

        public override void ReadCreationPacket(BinaryReader reader) {
            base.ReadCreationPacket(reader);
            Index = reader.ReadByte();
            int indexCount = Math.Min(FireNanoCluster.Damages.Length, Math.Min(FireNanoCluster.GlowTint.Length, FireNanoCluster.EffectedStat.Length));
            // Clamps a received index to the shortest of the three tables read with the full
            // Index; lengths 5, 4 and 6 turn an Index of 7 into 3.
            if (Index >= indexCount) Index = (byte)(indexCount - 1);
            DoIndexLogic();
        }
    }
}
