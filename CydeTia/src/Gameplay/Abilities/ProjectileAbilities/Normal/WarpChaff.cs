/*
 * Leaves a trail of gravity fields, each paired with a ball obstacle against the owner's enemy
 * factions and five faction-tinted sprites. Activate drops the first field at ActivationPosition
 * and sends an activation packet. While the time since ActivationTime is within Duration, each
 * local update drops another field at the owner's position once the owner is two radii from the
 * last one, and sends an update packet. ReadUpdatePacket reads that position and builds the field
 * through ActivateRemote, whose lifetime is shortened by EstimatedLatency. SoundIndex counts
 * fields so that only every third one carries the "grav1" sound.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class WarpChaff : Ability
    {
        /// <summary>
        /// Fields 0, 3, 6 and so on since the last activation get "grav1", and the rest get an
        /// empty sound name.
        /// </summary>
        const int SoundsEvery = 3;

        public float Radius;

        public float Duration;

        public float Lifetime;

        /// <summary>
        /// Square of twice Radius, so UpdateLocalAbilityLogic can compare squared distances without
        /// a square root; Radius 100 gives 40000, meaning a new field once the owner is 200 away.
        /// </summary>
        protected float CombinedRadiiSquared;

        int SoundIndex;

        public WarpChaff(string name, float cooldown, float energyCost, float heatCost, float duration, float lifetime, float radius)
            : base(name, AbilityType.Misc, AbilityAlignment.Neutral, cooldown, energyCost, heatCost, 0f, 0f, 0)
        {
            Duration = duration;
            Lifetime = lifetime;
            Radius = radius;
        }

        protected WarpChaff(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
                            float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID,
                            float duration, float lifetime, float radius)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Duration = duration;
            Lifetime = lifetime;
            Radius = radius;

            // Until ActivationTime holds a real time, elapsed time minus float.MinValue is huge,
            // so no trail fields are dropped.
            ActivationTime = float.MinValue;
            CombinedRadiiSquared = 2f * Radius;
            CombinedRadiiSquared *= CombinedRadiiSquared;
        }



        /// <inheritdoc />
        public override void Activate()
        {
            SoundIndex = 0;
            CreateField(null, ActivationPosition, 1f, 1f);
            WriteActivationPacket();
        }

        /// <inheritdoc />
        public override void ActivateRemote(float latency)
        {
            SoundIndex = 0;
            // Lifetime is cut by the latency share; Lifetime 8 with EstimatedLatency 0.2 gives a
            // ratio of 0.975 and a 7.8 s field.
            CreateField(null, ActivationPosition, 1f - EstimatedLatency / Lifetime, 1f);
        }

        /// <inheritdoc />
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            string soundIndex = SoundIndex % SoundsEvery == 0 ? "grav1" : "";

            Entity e = ClientManager.EByID[OwnerUID];

            // The field and all its sprites share this duration, and the O_Ball takes the field's
            // radius.
            float duration = Lifetime * durationLeftRatio;
            Field f = new Field(FieldType.Gravity, true, false, OwnerUID, ID, duration, Radius, 0, position, null, null, null, Color.White, soundIndex);
            // The ball is SmoothElastic, is registered for the owner's enemy factions with
            // ObstructWeapons, and records OwnerUID as its creator.
            ClientManager.AddObstacle(new O_Ball(f, f.GetRadius(), ObstacleMaterialType.SmoothElastic), e.Faction.EnemyFactions, true, Obstacle.ObstructWeapons).CreatorUID = OwnerUID;

            const float alphaBegin = 0.25f;
            const float alphaEnd = 1f;
            Color color = e.Faction.BrightTint;
            // Five sprite layers are attached to the field, each with the faction's BrightTint,
            // its own base alpha and the field's duration.
            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, color, 175,
                                            ref TDManager.ScaleAlphaRotationZero, alphaBegin, ref TDManager.ScaleAlphaRotationZero, alphaEnd, duration,
                                            1f, 1f, 0f, 0f, 0f, 0f, 0f, f);
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, color, 130,
                                            ref TDManager.ScaleAlphaRotationZero, alphaBegin, ref TDManager.ScaleAlphaRotationZero, alphaEnd, duration,
                                            2f, 2f, 0f, 0f, 0f, 0f, 0.09f, f);
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, color, 130,
                                            ref TDManager.ScaleAlphaRotationZero, alphaBegin, ref TDManager.ScaleAlphaRotationZero, alphaEnd, duration,
                                            2.5f, 2.5f, 0f, 0f, 0f, 0f, -0.06f, f);
            ClientManager.AddAnimatedSprite("attract", AnimationType.Loop, BlendType.Additive, color, 90,
                                            ref TDManager.ScaleAlphaRotationZero, alphaBegin, ref TDManager.ScaleAlphaRotationZero, alphaEnd, duration,
                                            2.75f, 2.75f, 0f, 0f, 0f, 0f, 0.03f, f);
            ClientManager.AddAnimatedSprite("ringAnim", AnimationType.Loop, BlendType.Distortion, color, 60,
                                            ref TDManager.ScaleAlphaRotationZero, alphaBegin, ref TDManager.ScaleAlphaRotationZero, alphaEnd, duration,
                                            1f, 1f, 0f, 0f, 0f, 0f, 0f, f);

            ClientManager.ActiveFields.AddLast(f);

            // Advancing after each field moves the next call's sound choice along the every-third
            // cycle.
            SoundIndex++;
        }

        /// <inheritdoc />
        public override void UpdateLocalAbilityLogic()
        {
            if (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime <= Duration)
            {
                Entity e = ClientManager.EByID[OwnerUID];
                Vector2 difference = e.Position2D - ActivationPosition;
                // A spacing of 2 × Radius makes successive fields meet edge to edge;
                // ActivationPosition then moves to the owner so the next check measures from the
                // newest field.
                if (difference.X * difference.X + difference.Y * difference.Y >= CombinedRadiiSquared)
                {
                    ActivationPosition = e.Position2D;
                    CreateField(null, ActivationPosition, 1f, 1f);
                    WriteUpdatePacket();
                }
            }

            base.UpdateLocalAbilityLogic();
        }



        /// <inheritdoc />
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
        }

        /// <inheritdoc />
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
        }



        /// <inheritdoc />
        public override void WriteUniqueUpdatePacket()
        {
            // Update packets carry the same payload as activation packets: only the position.
            WriteUniqueActivationData();
        }

        /// <inheritdoc />
        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            // Each update packet builds one more remote field at the position it carries.
            ActivateRemote(latency);
        }



        /// <inheritdoc />
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return AIShip.DoGenericAvoidanceLogic(this, ai, 250f, true, false, false);
        }



        /// <inheritdoc />
        public override Ability Clone()
        {
            return new WarpChaff(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration, Lifetime, Radius);
        }



        /// <inheritdoc />
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            // Clone's constructor resets ActivationTime to float.MinValue, so copying it before
            // the base logic keeps the trail timer running for the new owner.
            ActivationTime = originalAbility.ActivationTime;

            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
    }
}
