/*
 * Pushes the affected entity along the way it faces, with a force of Thrust times the entity's
 * Mass.MaxReciprocal times the time step. During live updates the push goes onto both the entity's
 * SimulationState and its PreviousState. During prediction it goes onto whichever state is passed
 * in, but only until a local countdown runs out; BeginPrediction starts that countdown. The buff
 * is tagged MoveEnhance, and ShouldApply turns it away from immovable entities.
 */
namespace CydeTia.Gameplay.Buffs.BaseTypes {
    
    using CydeTia.Gameplay.Buffs.Enums;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
    using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
    using CydeTia.Graphics.ThreeDimensional.Sprite3D;
    using Microsoft.Xna.Framework;

    public class BoostBuff : Buff {

        public float Thrust;

        /// <summary>
        /// Prediction countdown, measured in the same units as timeSmooth. It is set only by
        /// BeginPrediction and is not copied by CopyTo.
        /// </summary>
        private float PDurationLeft;

        // For serialization.
        public BoostBuff() { }

        public BoostBuff(int isDebuff, float thrust, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath, Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, System.String soundCueName) : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData, lineData, sprite, tint, soundCueName) {
            Thrust = thrust;
            BuffTypes = new BuffType[] {
                BuffType.MoveEnhance
            };
        }

        public override void UniqueUpdate() {
            Entity entity = ClientManager.EByID[EffectedEntityUID];
            // The same push is added to both the current and the previous state, so each gets an
            // identical velocity change.
            CommonUpdate(entity, ref entity.SimulationState, ClientManager.TimeSmoothMultiplier);
            CommonUpdate(entity, ref entity.PreviousState, ClientManager.TimeSmoothMultiplier);
        }

        public override void BeginPrediction() {
            // Converts DurationLeft into the units that PredictionUpdate subtracts. For example,
            // 0.5 becomes 30, which at a timeSmooth of 1 allows 30 prediction steps.
            PDurationLeft = DurationLeft * 60f;
        }

        public override void PredictionUpdate(Entity entity, ref EntityState state, float timeSmooth) {
            if(PDurationLeft <= 0) {
                return;
            }
            CommonUpdate(entity, ref state, timeSmooth);
            PDurationLeft -= timeSmooth;
        }

        private void CommonUpdate(Entity entity, ref EntityState state, float timeSmooth) {
            // Example: Thrust 10, MaxReciprocal 0.5 and timeSmooth 1 give an amount of 5, so a
            // facing of (1,0) adds 5 to Velocity.X. The 2D facing's Y feeds Velocity.Z.
            float amount = Thrust * entity.Statistics.Mass.MaxReciprocal * timeSmooth;
            state.Velocity.X += state.FaceDirection.X * amount;
            state.Velocity.Z += state.FaceDirection.Y * amount;
        }

        protected override bool ShouldApply(Entity effected) {
            return !effected.IsImmovable;
        }

        public override void CopyTo(Buff copyTo) {
            base.CopyTo(copyTo);
            // copyTo must be a BoostBuff; otherwise the 'as' cast yields null and the next line
            // throws.
            BoostBuff boostBuff = copyTo as BoostBuff;
            boostBuff.Thrust = Thrust;
        }
    }
}
