/*
 * A homing projectile that starts out with collision hits switched off and cannot be killed. Each
 * update it realigns to its velocity, and once it comes within twice its bounding radius of its
 * target it switches on enemy hits, becomes killable and kills itself. Hitting an enemy applies
 * BuffManager.State_Disable from the owner before the base hit logic runs. At creation it attaches
 * a looping sound, a particle emitter, a model and a camera move, all lasting for its lifetime.
 */
namespace CydeTia.Gameplay.Projectiles.Homing {
    using Abilities.ProjectileAbilities;
    using Microsoft.Xna.Framework;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Audio;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
    using Graphics.ThreeDimensional.Models.AttachedModels;
    using Interfaces;
    using Graphics.Cameras;
    using Gameplay.EventSystem;
    using Graphics.ThreeDimensional.ParticleSystem;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using Entities;
    using Buffs;
    using CydeTia.Gameplay.Abilities.ProjectileAbilities;

    public class ChemicalWarhead : HomingProjectile {
     
        public ChemicalWarhead(ushort ownerUID, ushort targetUID, HomingProjectileAbility ability, float initialSpeed) : base(ownerUID, targetUID, ability) {
            Init(initialSpeed);
        }

        public ChemicalWarhead(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability, float initialSpeed) : base(ownerUID, ref position, ref direction, targetUID, ability) {
            Init(initialSpeed);
        }

        public ChemicalWarhead(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability, float initialSpeed) : base(ownerUID, ref position, ref direction, targetUID, ability) {
            Init(initialSpeed);
        }

        private void Init(float initialSpeed) {
            // The velocity comes from the spawn facing; rotation and facing are then reset from it
            // so all three point the same way.
            Velocity = FaceDirection * initialSpeed;

            RotateToVelocityDirection();
            SetFaceDirectionToRotation();

            // With infinite mass and CanBeKilled false, it keeps going until Update decides it has
            // arrived.
            Mass = float.MaxValue;
            CanBeKilled = false;

            BlendMode = BlendType.Additive;
            TintColor = new Color(120, 255, 120, 255);
            // Both hit flags start at 0; Update sets HitsEnemy to 1 only at arrival.
            HitsFriendly = 0;
            HitsEnemy = 0;
            CanTrackUntargetable = true;
            
            AudioManager.PlaySmartSound3D(SBType.Loop, "bioRocket", this, 1f);
            // Emitter tinted like the projectile, at twice its scale and lasting its Lifetime; its
            // blend type is then changed to additive.
            TempEmitter te = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_PowerUp, Lifetime, TempEmitterDataManager.PowerUp, TintColor, this, Scale * 2f, StealthAlphaMultiplier);
            te.Emitter.BlendType = BlendType.Additive;

            float modelLifetime = 0.125f;
            bool modelIsOuter = true;
            float modelSpinRate = 0f;
            // The model uses the named locals for its lifetime, outer flag and spin rate.
            ClientManager.AddAttachedModel(this, SimpleModelManager.BioRocket, Color.White, BlendType.Alpha, Lifetime,
                Scale, Scale, 1f, 1f, 1f, 1f,
                0f, 0f , 0f, modelLifetime, 0f, 0f, 0f, modelIsOuter,
                modelSpinRate);
            CameraManager.CameraMoves.Add(new CameraMoveData(this, Lifetime, 0.15f, 0.0125f, 950f, true));
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false) {
            int preState = base.Update(timeSmooth, isPredictionUpdate);

            // The base update runs first, then rotation and facing are realigned to the updated
            // velocity.
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();

            // A TargetUID of 0 skips the arrival check entirely.
            if(TargetUID != 0) {
                Entity E = ClientManager.EByID[TargetUID];
                Vector2 diff;
                diff.X = E.Position2D.X - Position.X;
                diff.Y = E.Position2D.Y - Position.Y;
                // Squared distances avoid a square root. The test is distance < 2 × radius: with a
                // radius of 10 the threshold is 400, so any point closer than 20 units triggers
                // it.
                if(diff.X * diff.X + diff.Y * diff.Y < BoundingSphere.Radius * BoundingSphere.Radius * 4f) {
                    HitsEnemy = 1;
                    // Enemy hits and killability are switched on just before Kill so the kill
                    // takes effect.
                    CanBeKilled = true;
                    Kill();
                }
            }

            return preState;
        }

        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition) {
            // The disable is applied from the owner to the hit enemy with a duration of
            // float.MaxValue, and only then does the base hit logic run.
            BuffManager.State_Disable.Apply(OwnerUID, enemyUID, float.MaxValue, 0f, 0f);
            base.EnemyHitLogic(enemyUID, relativeHitPosition);
        }

        protected override void OnDeathMedia() {
            // Two bursts at the death position: fire at 0.85 of ImpactRadius and bio at the full
            // radius.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_Fire, TintColor, ImpactRadius * 0.85f, 1.25f, 0, 1f, false);
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_Bio, TintColor, ImpactRadius, 1.75f, 0, 1f, false);
            AudioManager.PlaySound3D(SBType.Loop, "bioRocket", ref Position, float.MaxValue);
        }
    }
}
