/*
 * Fires a single rocket that pulls every enemy it catches toward each other. Pressing the ability
 * again while that rocket is still live kills it early. Activate toggles between launching a
 * WebRocket and killing the live one held in Rocket. Remote clients rebuild the rocket through
 * ActivateRemote or CreateRemoteProjectile. Hit packets carry HitEnemyEntityUIDs, and OnEnemyHit
 * uses that list to pair the struck entity with each other entity hit and to slow it with hard
 * friction. The AI asks ShouldActivateUniqueLogic whether detonating now would catch enough
 * enemies.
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
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Mines {
    public class FireWebRocket : ProjectileAbility {

        /// <summary>
        /// The rocket this client launched. When it is null or its Live is 0, the next Activate
        /// launches a fresh rocket; otherwise Activate kills this one.
        /// </summary>
        public Projectile Rocket;
        /// <summary>
        /// Seconds used both as the cooldown after a launch and as the lifetime of the spinning
        /// crosshair; it also divides the crosshair's rotation speed, so it must not be 0.
        /// </summary>
        public float TimeToDetonate;
        /// <summary>
        /// Base length of the web and friction buffs, before EstimatedLatency is subtracted in
        /// OnEnemyHit.
        /// </summary>
        public float Duration;

        public FireWebRocket(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale,
                float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                float timeToDetonate, float duration)
              : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload) {
            this.TimeToDetonate = timeToDetonate;
            this.Duration = duration;
            // Only this public constructor sets the rocket and area-effect flags.
            IsRocketAbility = true;
            IsAEAbility = true;
        }

        /// <summary>
        /// Used by Clone; it also passes max distance, global cooldown and ID to the base.
        /// </summary>
        protected FireWebRocket(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale,
                float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                float globalCooldown, ushort ID, float timeToDetonate, float duration)
              : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID) {
            this.TimeToDetonate = timeToDetonate;
            this.Duration = duration;
        }

        public override void Activate() {
            // A second press while the rocket is live falls to the else branch.
            if (Rocket == null || Rocket.Live == 0) {
                Rocket = new WebRocket(OwnerUID, this);
                // The rocket is kept in Rocket and also registered with ClientManager, so both
                // refer to the same projectile.
                ClientManager.AddProjectile(Rocket); //just to be sure its capped
                WriteActivationPacket();
                // Cooldown becomes TimeToDetonate rather than Cooldown; ActivateRemote sets the
                // same value, so both sides agree.
                CooldownRemaining = TimeToDetonate; 
                AudioManager.PlaySound3D(SBType.Ability, "starShotFire", ref ActivationPosition, 1f);

                Entity entity = ClientManager.EByID[OwnerUID];
                // The crosshair markers are added only on the local player's own ship.
                if (entity.UID == ClientManager.LocalShip.UID) {
                    // This first crosshair follows the rocket for its whole lifetime, with both
                    // size arguments set to the impact radius.
                    ClientManager.AddAttachedModel(Rocket, SimpleModelManager.CrossHair, entity.Faction.BrightTint, BlendType.Additive,
                        LifetimeOfProjectile, ProjectileImpactRadius, ProjectileImpactRadius, 1,
                        0.25f, 0.25f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, false, 0.35f);
                    // At 60 steps a second, this rate completes one turn in TimeToDetonate
                    // seconds. For example, with TimeToDetonate of 2 the rate is (6.283 / 60) / 2
                    // ≈ 0.0524.
                    float rotationSpeed = (MathHelper.TwoPi / 60f) / TimeToDetonate;
                    float transitionDur = 1f;

                    // This second crosshair differs from the first: it lives TimeToDetonate
                    // seconds, its first size argument is 0, and it uses the rotation speed and a
                    // 1-second transition.
                    ClientManager.AddAttachedModel(Rocket, SimpleModelManager.CrossHair, entity.Faction.BrightTint, BlendType.Additive,
                        TimeToDetonate, 0f, ProjectileImpactRadius, 1,
                        0.666f, 0f, 1f, 0f, 0f, 0f, 0f, rotationSpeed, 0f, transitionDur, false, 0.35f);

                  
                }
            }else {
                // Clearing the field after Kill lets the next press launch again.
                Rocket.Kill(false);
                Rocket = null;
            }
        }

        public override void ActivateRemote(float latency) {
            Projectile rocket = new WebRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            // Using the sender's ProjectileID makes this copy the same projectile that later hit
            // packets name.
            rocket.ID = ProjectileID;
            // Moves the rocket forward to account for the time since NetworkActivationTime plus
            // latency.
            rocket.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(rocket);
            AudioManager.PlaySound3D(SBType.Ability, "starShotFire", ref ActivationPosition, 1f);
            CooldownRemaining = TimeToDetonate;
        }

        public override void OnEnemyHit(ushort entityUID) {
            //buffs to disable, hard slow, and fric

            float d = Duration - EstimatedLatency;
            // For each other hit entity, the buff is applied in both directions inside one
            // package. The struck entity's own UID is skipped, so an entity is never paired with
            // itself.
            for (int i = 0; i < HitEnemyEntityUIDs.Count; i++) {
                if (entityUID != HitEnemyEntityUIDs[i]) {
                    BuffManager.BeginPackage();
                    BuffManager.G_WebRocket.Apply(entityUID, HitEnemyEntityUIDs[i], d);
                    BuffManager.G_WebRocket.Apply(HitEnemyEntityUIDs[i], entityUID, d);
                    BuffManager.EndPackage();
                }
            }

            Buff friction = BuffManager.F_Hard.Apply(OwnerUID, entityUID, d);
            // Apply may return null; the friction sprite is added only when a buff was made, and
            // it lasts as long as that buff.
            if (friction != null) {
                ClientManager.AddAnimatedSprite("friction", AnimationType.Loop, BlendType.Additive, DrawUtil.FrictionTint, 255, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero,
                    0.25f, friction.Duration, 1.5f, 1.5f, 0f, 0f, 0f, 0f, 0.075f, friction);
            }
        }

        public override Projectile CreateRemoteProjectile() {
            return new WebRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }

        public override void WriteOnActivateHitPacket() {
            // Hit UIDs are written before the base data, matching the read order in ReadHitPacket.
            WriteHitEnemyEntityUIDs();
            base.WriteOnActivateHitPacket();
        }

        public override void ReadHitPacket() {
            ReadHitEnemyEntityUIDs();
            // Drops UIDs of entities that this client no longer has before the base applies the
            // hits.
            FilterOutNonExistent(HitEnemyEntityUIDs);
            base.ReadHitPacket();
            // The hit lists are cleared afterwards so the next packet starts from empty lists.
            ClearHitLists();
            PendingEntityHits.Clear();
        }

        /// <summary>
        /// Only while a local rocket is live does the AI count enemies within the impact radius.
        /// That radius is widened by (1 + OneMinusPiloting), so weaker pilots misjudge it.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai) {//it will explode before it either end of its flight, so we want
            //to calculate to see if it will hit ai if it keeps going or if it should explode
            if (Rocket != null && Rocket.Live == 1) {
                ClientManager.GetEnemyCircleCollisions(this, Rocket.Position, ProjectileImpactRadius * (1f + ai.OneMinusPiloting), true, true);
                // Score = hit count × SqrtPiloting × rand^OneMinusSqrtPiloting. For example, 2
                // enemies with SqrtPiloting 0.8, OneMinusSqrtPiloting 0.2 and rand 0.5 give 2 ×
                // 0.8 × 0.871 ≈ 1.39; no enemies gives 0.
                float p = (HitEnemyEntityUIDs.Count * ai.SqrtPiloting) * (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusSqrtPiloting);
                // The probe fills the hit lists, so they are cleared before real hits are
                // processed.
                ClearHitLists();
                return p;
            } else return base.ShouldActivateUniqueLogic(ai);
        }

        public override Ability Clone() {
            return new FireWebRocket(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage,
                     ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, TimeToDetonate, Duration);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner) {
            FireWebRocket rocketAbility = originalAbility as FireWebRocket;
            // The new owner takes over the same live rocket reference, so it can still detonate
            // it; the base transfer is not called here.
            Rocket = rocketAbility.Rocket;
        }
    }
}
