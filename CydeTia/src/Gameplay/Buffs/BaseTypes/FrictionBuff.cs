/*
 * Slows an entity's horizontal movement while the buff lasts by multiplying the X and Z velocity
 * by a friction factor, leaving Y untouched. The factor comes from Friction adjusted by the
 * entity's reciprocal mass and then by the frame's time-smoothing multiplier. Live updates scale
 * both the simulation and the previous state. Prediction scales only the state it is given, and
 * only while its own countdown lasts. BeginPrediction must run before PredictionUpdate, because
 * PDurationLeft starts at 0 and an unset countdown makes every prediction step return early.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;
namespace CydeTia.Gameplay.Buffs.BaseTypes
{
	public class FrictionBuff : Buff
	{
		public float Friction;

		private float PDurationLeft;

		public FrictionBuff()
		{
		}

		public FrictionBuff(float friction, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath, Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName)
			: base(1, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
		{
			Friction = friction;
			BuffTypes = new BuffType[1]
			{
				BuffType.MoveImpare
			};
		}

		public override void UniqueUpdate()
		{
			Entity effectedEntity = ClientManager.EByID[EffectedEntityUID];
			ref Vector3 velocity = ref effectedEntity.SimulationState.Velocity;
			// Scaling the previous state as well keeps its horizontal velocity in step with the
			// current one.
			ref Vector3 previousVelocity = ref effectedEntity.PreviousState.Velocity;
			float friction = MathUtil.FrictionSubjectToTimeSmooth(MathUtil.FrictionBasedOnMass(Friction, effectedEntity.Statistics.Mass.MaxReciprocal), ClientManager.TimeSmoothMultiplier);
			velocity.X *= friction;
			velocity.Z *= friction;
			previousVelocity.X *= friction;
			previousVelocity.Z *= friction;
		}

		public override void BeginPrediction()
		{
			// The countdown uses the same units as the timeSmooth values that PredictionUpdate
			// subtracts. For example, DurationLeft 0.5 gives 30, which lasts 30 steps at
			// timeSmooth 1.
			PDurationLeft = DurationLeft * 60f;
		}

		public override void PredictionUpdate(Entity entity, ref EntityState state, float timeSmooth)
		{
			if (PDurationLeft <= 0f)
			{
				return;
			}
			// Only the passed state is changed, so a prediction run never touches the entity's
			// live velocity.
			ref Vector3 velocity = ref state.Velocity;
			float friction = MathUtil.FrictionSubjectToTimeSmooth(MathUtil.FrictionBasedOnMass(Friction, entity.Statistics.Mass.MaxReciprocal), timeSmooth);
			velocity.X *= friction;
			velocity.Z *= friction;
			PDurationLeft -= timeSmooth;
		}

		protected override bool ShouldApply(Entity effected)
		{
			// Immovable entities never get this buff, so its updates never run on them.
			if (effected.IsImmovable)
			{
				return false;
			}
			return true;
		}

		public override void CopyTo(Buff copyTo)
		{
			base.CopyTo(copyTo);
			(copyTo as FrictionBuff).Friction = Friction;
		}
	}
}
