/*
 * Lays a trail of GeminiOrb projectiles behind the owner. Activate drops the first orb and sends
 * the activation packet. For Duration seconds after ActivationTime, UpdateLocalAbilityLogic drops
 * another orb each time the owner has moved far enough from the last drop point, paying energy and
 * heat and sending an update packet per orb. Remote clients read each packet and spawn the
 * matching orb through ActivateRemote. SoundIndex limits the tone so it plays on every second orb.
 * The AI scores the ability by how fast the target is closing and how near it is.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Gameplay.Projectiles.SpecialCases;
using CydeTia.Gameplay.Projectiles.Mines;
using CydeTia.Gameplay.Projectiles.Normal;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal {
    public class GeminiTrail : ProjectileAbility {

        /// <summary>
        /// Seconds after ActivationTime during which new orbs may be dropped.
        /// </summary>
        public float Duration;
        /// <summary>
        /// Squared spacing between drops: (2 × ProjectileScale × 1/√2)². For example, a scale of 10
        /// gives 14.14 units, stored as 200. It is computed only in the protected constructor.
        /// </summary>
        protected float CombinedRadiiSquared;

        /// <summary>
        /// The tone plays when SoundIndex % SoundsEvery is 0, that is on every second orb.
        /// </summary>
        const int SoundsEvery = 2;
        int SoundIndex = 0;

        public GeminiTrail(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale,
                float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float duration)
              : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload) {
            Duration = duration;
            ProjectileInvulnarable = true;
            IsGeminiBuilder = true;
            IsMineAbility = true;
        }

        protected GeminiTrail(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale,
                float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                float globalCooldown, ushort ID, float duration)
              : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID) {

            Duration = duration;
            // With ActivationTime at float.MinValue, the elapsed-time check in
            // UpdateLocalAbilityLogic fails until Activate runs, so no orbs drop early.
            ActivationTime = float.MinValue;
            CombinedRadiiSquared = 2f * ProjectileScale * MathUtil.OneOverRootTwo;
            CombinedRadiiSquared *= CombinedRadiiSquared;
        }

        public override void Activate() {
            // Activate plays the tone itself, so starting at 1 keeps the next orb silent and
            // sounds the one after it.
            SoundIndex = 1;
            ClientManager.AddProjectile(new GeminiOrb(OwnerUID, this));
            AudioManager.PlaySound3D(SBType.Ability, "tone", ref ActivationPosition, 1f);
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency) {
            ClientManager.AddProjectile(new GeminiOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this) { ID = ProjectileID });
            if (SoundIndex % SoundsEvery == 0) {
                AudioManager.PlaySound3D(SBType.Ability, "tone", ref ActivationPosition, 1f);
            }
            SoundIndex++;
        }

        public override void UpdateLocalAbilityLogic() {
            //if orb active, check to see if initial orb is outside of buffer zone
            if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime <= Duration) {
                Entity entity = ClientManager.EByID[OwnerUID];
                // A drop needs energy of at least EnergyCost and Heat.Current − AbsoluteMax below
                // HeatCost; if either check fails, this update drops nothing.
                if (entity.Statistics.Energy.Current >= EnergyCost &&
                    entity.Statistics.Heat.Current - entity.Statistics.Heat.AbsoluteMax < HeatCost) {
                    Vector2 dist = entity.Position2D - ActivationPosition;
                    // Comparing squared distances avoids a square root.
                    if (dist.X * dist.X + dist.Y * dist.Y >= CombinedRadiiSquared) {
                        entity.Statistics.Energy.Current -= EnergyCost;
                        entity.Statistics.Heat.Current -= HeatCost;

                        // The new orb spawns here and becomes the reference point for the next
                        // spacing check; the update packet also sends this position.
                        ActivationPosition = entity.Position2D;
                        ClientManager.AddProjectile(new GeminiOrb(OwnerUID, this));
                        if (SoundIndex % SoundsEvery == 0) {
                            AudioManager.PlaySound3D(SBType.Ability, "tone", ref ActivationPosition, 1f);
                        }
                        SoundIndex++;
                        // Each orb gets its own update packet, which remote clients turn into one
                        // orb in ReadUpdatePacket.
                        WriteUpdatePacket();
                    }
                }
            }
            // The base update runs every frame whether or not an orb dropped.
            base.UpdateLocalAbilityLogic();
        }

        public override void WriteUniqueActivationData() {
            WriteActivationPosition();
            // The position is written first, then the owner's CurrentProjectileID; the reads in
            // ReadActivationPacket and ReadUpdatePacket follow the same order.
            NetManager.Writer.Write(ClientManager.EByID[OwnerUID].CurrentProjectileID);
        }

        public override void ReadActivationPacket() {
            // Resetting to 0 makes the first remote orb play the tone.
            SoundIndex = 0;
            ReadActivationPosition();
            ReadProjectileID();
        }

        public override void WriteUniqueUpdatePacket() {
            // Update packets reuse the activation layout, so both are read the same way.
            WriteUniqueActivationData();
        }

        public override void ReadUpdatePacket(float latency) {
            ReadActivationPosition();
            ReadProjectileID();
            // Every update packet received spawns exactly one remote orb.
            ActivateRemote(latency);
        }

        public override Projectile CreateRemoteProjectile() {
            return new GeminiOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai) {
            if (ai.TargetUID != 0) {
                Entity target = ClientManager.EByID[ai.TargetUID];
                // Relative velocity of the target against this AI ship.
                Vector2 velDir = target.VelocityDirection * target.VelocityMagnitude - ai.VelocityDirection * ai.VelocityMagnitude;
                // Projected onto the direction from the target back to the AI, this is positive
                // when the target is closing in.
                float dot = velDir.X * -ai.NormalizedVectorToTarget.X + velDir.Y * -ai.NormalizedVectorToTarget.Y;
                // The distance factor falls to 0 at 450 units and beyond, and each beacon already
                // on the target removes 12.5%. For example, a closing speed of 4 at 150 units with
                // 2 beacons gives 4 × 0.667 × 0.75 ≈ 2.0.
                return dot * Math.Max((1f - ai.DistanceToTarget / 450f), 0) * (1f - ai.GetNumberOfBeaconsOnTarget(ai.TargetUID) * 0.125f);
            }
            // Without a target the ability scores 0.
            return 0;
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai) {
            return ShouldActivateUniqueLogic(ai);
        }

        public override Ability Clone() {
            return new GeminiTrail(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage,
                    ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner) {
            // The trail window carries over from the original ability, so the new owner keeps
            // dropping orbs only for the remaining time.
            ActivationTime = originalAbility.ActivationTime;
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
    }
}
