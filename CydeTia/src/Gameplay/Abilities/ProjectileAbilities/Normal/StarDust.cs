/*
 * Leaves a trail of friction fields behind its owner. Activation drops one field at
 * ActivationPosition. For Duration seconds after activation, UpdateLocalAbilityLogic drops another
 * each time the owner moves far enough from the last one, sending an update packet each time. Each
 * field lives Lifetime seconds, shortened by estimated latency on remote copies, and carries
 * smoke, sparkle and glitter sprites, with a sound cue on every third field. Remote clients read
 * the position and rebuild each field through ActivateRemote.
 */
namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    using System;
    using Gameplay.Entities;
    using Graphics.ThreeDimensional.ConeSystem.Cones;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Graphics.ThreeDimensional.Sprite3D;
    using Graphics.TwoDimensional.SpriteSheets;
    using Microsoft.Xna.Framework;
    using Fields;
    using Interfaces;
    using Util;
    using Fields.FieldEffects;
    using CydeTia.Gameplay.Entities;

    public class StarDust : Ability
    {
        /// <summary>
        /// With 3, fields 0, 3, 6 … get the "stardust" cue and the rest get an empty cue.
        /// </summary>
        private const int SoundsEvery = 3;
        public float Radius;
        public float Duration;
        public float Friction;
        public float Lifetime;
        /// <summary>
        /// Squared distance the owner must move from the last field before another is dropped;
        /// comparing squares avoids a square root.
        /// </summary>
        protected float CombinedRadiiSquared;
        private int SoundIndex;

        public StarDust(string name, float cooldown, float energyCost, float heatCost, float duration, float lifetime, float radius, float friction)
            : base(name, AbilityType.FieldAndSpawn, AbilityAlignment.Neutral, cooldown, energyCost, heatCost, 0, 0, 0)
        {
            this.Duration = duration;
            this.Lifetime = lifetime;
            this.Radius = radius;
            this.Friction = friction;
        }

        protected StarDust(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                           float globalCooldown, ushort ID, float duration, float lifetime, float radius, float friction)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            this.Duration = duration;
            this.Lifetime = lifetime;
            this.Radius = radius;
            this.Friction = friction;
            // Makes the elapsed-time check in UpdateLocalAbilityLogic fail, so no trail fields
            // appear before the first activation.
            ActivationTime = Single.MinValue;
            // (2·Radius/√2)² = 2·Radius²: Radius 50 gives 70.71, so 5000, and a new field every
            // ~70.7 units of movement.
            this.CombinedRadiiSquared = 2f*Radius*MathUtil.OneOverRootTwo;
            CombinedRadiiSquared *= CombinedRadiiSquared;
        }

        public override void Activate()
        {
            // Restarts the count so the first field of each activation plays the sound.
            SoundIndex = 0;
            CreateField(null, ActivationPosition, 1, 1f);
            WriteActivationPacket();
        }

        /// <summary>
        ///     Expects activation data to be read.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            SoundIndex = 0;
            // Shortens the remote field by the delay: Lifetime 5 with EstimatedLatency 0.5 gives
            // ratio 0.9, so 4.5 s.
            CreateField(null, ActivationPosition, 1f - EstimatedLatency/Lifetime);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            var soundToPlay = (SoundIndex%SoundsEvery == 0) ? "stardust" : "";
            var e = ClientManager.EByID[OwnerUID];
            // Field and sprite lifetime: the full Lifetime scaled by the remaining ratio.
            var seconds = Lifetime*durationLeftRatio;
            var field = new Field(FieldType.Friction, true, false, OwnerUID, ID, seconds, Radius, 0, position, null, null, null, Color.White, soundToPlay,
                                  new FrictionFieldEffect(Friction, 0f, 1, 1, 0, 0));
            float initalSmokeScale = 0.25f, initialAlpha = 1;

            // Grey smoke tied to the field, with a random start rotation in [0, 2π) and a random
            // spin between -0.025 and 0.025.
            ClientManager.AddAnimatedSprite(SpriteSheetManager.ParticleSheet.Animations["smoke"].SubAnimation(0),
                                            AnimationType.Loop, BlendType.Alpha, new Color(127, 127, 127), 100, TDManager.ScaleAlphaRotationZero, initalSmokeScale,
                                            TDManager.ScaleAlphaRotationZero, initialAlpha, seconds, MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0, 0, 0, (float) ClientManager.Rand.NextDouble()*MathHelper.TwoPi,
                                            MathUtil.LerpExtrema(-0.025f, 0.025f, (float) ClientManager.Rand.NextDouble(), 3), field, 0);

            // Sparkle and glitter take the owner's faction tint; the additive glitter gets no
            // spin.
            ClientManager.AddAnimatedSprite("sparkle",
                                            AnimationType.Loop, BlendType.Alpha, e.Faction.BrightTint, 255, ref TDManager.ScaleAlphaRotationZero, initalSmokeScale,
                                            ref TDManager.ScaleAlphaRotationZero, initialAlpha, seconds, MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                                            MathUtil.LerpExtrema(-0.025f, 0.025f, (float)ClientManager.Rand.NextDouble(), 3), field, 0);

            ClientManager.AddAnimatedSprite("glitter",
                                            AnimationType.Loop, BlendType.Additive, e.Faction.BrightTint, 255, ref TDManager.ScaleAlphaRotationZero, initalSmokeScale,
                                            ref TDManager.ScaleAlphaRotationZero, initialAlpha, seconds, 1, 1, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi, 0, field, 0);

            ClientManager.ActiveFields.AddLast(field);
            // Advances the count that decides which later fields play the sound.
            SoundIndex++;
        }

        public override void UpdateLocalAbilityLogic()
        {
            // The trail grows only within Duration seconds of activation.
            if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime <= Duration)
            {
                var owner = ClientManager.EByID[OwnerUID];
                Vector2 deltaVector = owner.Position2D - ActivationPosition;
                if (deltaVector.X*deltaVector.X + deltaVector.Y*deltaVector.Y >= CombinedRadiiSquared)
                {
                    // The next spacing is measured from this new field.
                    ActivationPosition = owner.Position2D;
                    CreateField(null, ActivationPosition, 1);
                    WriteUpdatePacket();
                }
            }

            // The base logic runs on every update, whether or not a field was dropped.
            base.UpdateLocalAbilityLogic();
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
        }

        public override void WriteUniqueUpdatePacket()
        {
            // Update packets reuse the activation layout, just the position, matching
            // ReadUpdatePacket.
            WriteUniqueActivationData();
        }

        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            // ActivateRemote resets SoundIndex, so each field created this way starts at index 0
            // and gets the sound cue.
            ActivateRemote(latency);
        }

        public override float ShouldActivateUniqueLogic(Entities.Ships.AIShips.AIShip ai)
        {
            var score = 0f;
            int numOfHits = ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, 500.0f, false, false);
            // Counts enemies within 500 units of the AI: 4 enemies give 1.0 and 9 give 1.5.
            score = ((float) Math.Sqrt(HitEnemyEntityUIDs.Count))*0.5f;
            // Clears the trial hits so they do not count as real ones.
            HitEnemyEntityUIDs.Clear();
            return score;
        }

        public override Ability Clone()
        {
            return new StarDust(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown,
                                ID, Duration, Lifetime, Radius, Friction);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            // Keeps the original activation time so the new owner's trail ends when the original's
            // Duration window does.
            ActivationTime = originalAbility.ActivationTime;
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
    }
}
