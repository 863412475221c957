/*
 * Drives a ship into a fast charge. The charge sets its velocity along the flick direction,
 * disables and phases it for Duration, and surrounds it with a field that is also an obstacle to
 * enemy factions. Local Activate changes velocity directly and records the resulting Impulse.
 * Remote copies replay that impulse through ApplyAbruptImpulse from the packet. While the field
 * lives, the local update collects hits each tick and sends them. Each enemy hit gets a push and
 * damage based on the momentum difference along the line between the two ships.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Factions;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Networking;
using CydeTia.Util;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class RainbowCharge : Ability
    {
        /// <summary>
        /// Radius of the field, its obstacle circle, and the base for the emitter sizes.
        /// </summary>
        public const float Radius = 125f;
        public float SpeedBoostForce;
		public float Duration;
        public float DmgPerMomentum;
        public Vector2 VelocityChange;
        /// <summary>
        /// Velocity change made by the local Activate. It is sent at half precision so remote
        /// copies can apply it.
        /// </summary>
        protected Vector2 Impulse;
        public float ImpulseMagnitude;

        /// <summary>
        /// The field created last. CommonUpdate recolours it and drops it once it is no longer
        /// live.
        /// </summary>
        Field Field;

        public RainbowCharge(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, 
			float shieldCost, float hullCost, byte payload, float speedBoostForce, float duration, float dmgPerMomentum)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.SpeedBoostForce = speedBoostForce;
			this.Duration = duration;
            this.DmgPerMomentum = dmgPerMomentum;
            // Activates on press rather than on any other button state.
            this.ActivationState = ButtonWrapperState.Pressed;
            this.IsSageAbility = true;

            this.CanModifyCooldown = false;
        }
        protected RainbowCharge(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, 
            float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float speedBoostForce, float duration, float dmgPerMomentum)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.SpeedBoostForce = speedBoostForce;
			this.Duration = duration;
            this.DmgPerMomentum = dmgPerMomentum;

            this.CanModifyCooldown = false;
        }

        /// <summary>
        /// Per local tick: gather hits, send them in a tick hit packet, clear the lists, then run
        /// the base update and the shared field update.
        /// </summary>
        public override void UpdateLocalAbilityLogic()
        {
            this.DoLocalHitLogic();
            this.WriteTickHitPacket();
            ClearHitLists();
            base.UpdateLocalAbilityLogic();
            CommonUpdate();
        }
        public override void UpdateRemoteAbilityLogic()
        {
            base.UpdateRemoteAbilityLogic();
            CommonUpdate();
        }
        private void CommonUpdate()
        {
            //field
            if (Field != null)
            {
                // A new random hue each update, with saturation 0.375 and value 1, so the field
                // flickers through colours.
                Field.Emitter.Emitter.ColorMultiplier = new Color(DrawUtil.HSVToRGB(new Vector3(ClientManager.Rand.NextFloat() * 360f, 0.375f, 1f)));
                // Once the field stops being live the reference is dropped, so later updates skip
                // it.
                if (Field.IsLive() == 0)
                {
                    Field = null;
                }
            }
        }

        public override void Activate()
        {
            // The button's Y is negated to turn it into the planar direction used with velocity X
            // and Z.
            if(Button != null){
                this.ActivationDirection = this.Button.Direction;
                this.ActivationDirection.Y *= -1;
            }
            Entity parent = ClientManager.EByID[OwnerUID];
            // Projects the current velocity onto the direction and adds the boost. Example:
            // direction (1,0), velocity X 50 and Z 30, boost/mass 100 gives forward 150. The
            // velocity then becomes (150, 0), so the sideways part is dropped.
            float forwardVelocity = parent.SimulationState.Velocity.X * ActivationDirection.X + parent.SimulationState.Velocity.Z * ActivationDirection.Y;
            forwardVelocity += SpeedBoostForce * parent.Statistics.Mass.MaxReciprocal;
            parent.SimulationState.Velocity.X = ActivationDirection.X * forwardVelocity;
            parent.SimulationState.Velocity.Z = ActivationDirection.Y * forwardVelocity;
            // Taken against the old Velocity2D before it is overwritten. In the example that is
            // (150,0) − (50,30) = (100,−30).
            Impulse.X = parent.SimulationState.Velocity.X - parent.Velocity2D.X;
            Impulse.Y = parent.SimulationState.Velocity.Z - parent.Velocity2D.Y;
            parent.Velocity2D.X = parent.SimulationState.Velocity.X;
            parent.Velocity2D.Y = parent.SimulationState.Velocity.Z;
            
            CreateField(parent, ActivationPosition, 1f);
            this.DoLocalHitLogic();
            base.Activate();
            ClearHitLists();
            CommonActivate();
        }
        public override void ActivateRemote(float latency)
        {
            Entity parent = ClientManager.EByID[OwnerUID];
            // The field's lifetime is shortened by latency. Example: Duration 2 and latency 0.2
            // give ratio 0.9, so 1.8 s remain.
            CreateField(parent, ActivationPosition, 1f - latency / Duration);
            parent.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, Impulse, null, 1f, 0f, ActivationPosition);
            CommonActivate();
        }
        /// <summary>
        /// Shared effects: three buffs lasting Duration (DSP_Strong_MediumSpread also takes the
        /// charge direction), streak sprites, sound, and the maneuver time stamp.
        /// </summary>
        private void CommonActivate()
        {
            Entity parent = ClientManager.EByID[OwnerUID];
            //Apply buffs
            BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, Duration, 0f, 0f);
            BuffManager.DSP_Strong_MediumSpread.Apply(OwnerUID, OwnerUID, Duration, ActivationDirection.X, ActivationDirection.Y);
            BuffManager.State_Phase.Apply(OwnerUID, OwnerUID, Duration, 0f, 0f);

            // 1 << 1 is 2, so two lens streaks are added, each with its own random hue and
            // rotation.
            for (int i = 1 << 1; i > 0; i--)
            {
                ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, 
                    new Color(DrawUtil.HSVToRGB(new Vector3(ClientManager.Rand.NextFloat() * 360f, 0.375f, 1f))), 127, ref TDManager.ScaleAlphaRotationZero,
                    0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f, Duration, 3f, 3f, 0f, 0f, 0f, ClientManager.Rand.NextFloat() * MathHelper.TwoPi,
                    MathUtil.LerpExtrema(-0.125f, 0.125f, ClientManager.Rand.NextFloat(), 9f), parent, 0);
            }

            //sound3d
            AudioManager.PlaySmartSound3D(SBType.Ability, "rainbowCharge", parent);
            //cloak
            parent.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        /// <summary>
        /// ReadActivationPacket reads in this order: position, half-precision Impulse, direction,
        /// then the hit data.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            this.WriteActivationPosition();
            NetManager.Writer.WriteAsHalfVector2(Impulse);
            this.WriteActivationDirection();
            this.WriteOnActivateHitPacket();
        }
        public override void ReadActivationPacket()
        {
            this.ReadActivationPosition();
            Impulse = NetManager.Reader.ReadHalfVector2();
            this.ReadActivationDirection();
            this.ReadHitPacket();
        }
        /// <summary>
        /// Adds the activation time, VelocityChange and ImpulseMagnitude ahead of the base hit
        /// data. ReadHitPacket mirrors this exact order.
        /// </summary>
        public override void WriteOnActivateHitPacket()
        {
            this.WriteActivationTime();
            NetManager.WriteAsHalfVector2(VelocityChange);
            NetManager.WriteAsHalfSingle(ImpulseMagnitude);
            base.WriteOnActivateHitPacket();
        }
        public override void ReadHitPacket()
        {
            this.ReadActivationTime();
            VelocityChange = NetManager.ReadHalfVector2();
            ImpulseMagnitude = NetManager.ReadHalfSingle();
            base.ReadHitPacket();
        }

        /// <summary>
        /// Builds the charge field: a Null-type field carrying an AbilityFieldEffect for this
        /// ability, centre and ring sprites, sparkle emitters, and a circular obstacle that blocks
        /// enemy factions and weapons. The field lasts durationLeftRatio × Duration.
        /// </summary>
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            Entity parent = ClientManager.EByID[OwnerUID];
            float durationLeft = durationLeftRatio * Duration;
            Field field = new Field(FieldType.Null, true, false, OwnerUID, ID, 
                durationLeft, Radius, 1, parent, null, EmitterManager.C_AfterImage, TempEmitterDataManager.AfterImage, 
                Color.White, "", new FieldEffect[] { new AbilityFieldEffect(this, 1, 0f, 1, 0, 0, 0) });
            ClientManager.ActiveFields.AddLast(field);
            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, 
                new Color(DrawUtil.HSVToRGB(new Vector3(ClientManager.Rand.NextFloat() * 360f, 0.375f, 1f))), 255, ref TDManager.AlphaRotationZero,
                0.2f, ref TDManager.AlphaRotationZero, 0.2f, durationLeft, 1f, 1f, 0f, 0f, 0f, 0f, 0f, field, 0);

            //rings
            for (int i = 9, j = 0; j < i; j++)
            {
                ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, 
                    new Color(DrawUtil.HSVToRGB(new Vector3(ClientManager.Rand.NextFloat() * 360f, 0.375f, 1f))), 255, ref TDManager.ScaleAlphaRotationZero, (float)(j + 1) / i,
                    ref TDManager.AlphaRotationZero, 0.2f, durationLeft, 1f, 1f, 0f, 0f, 0f, 0f, 0f, field, 0);
            }

            // 3 << 2 is 12 sparkle emitters. Each lasts the full Duration, not durationLeft.
            for (int i = 3 << 2, j = 0; j < i; j++)
            {
                TempEmitter clouds = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, Duration, TempEmitterDataManager.SageSurge,
                    new Color(DrawUtil.HSVToRGB(new Vector3(ClientManager.Rand.NextFloat() * 360f, 0.375f, 1f))), field, Radius * 0.75f, 2f);
                clouds.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["photonStreaks"];
                clouds.Emitter.ScaleMultiplier *= 0.15f;
                clouds.Data.SetRotationSpeed(10f, 1f);
            }

            //obstacle
            ClientManager.AddObstacle(new O_Circle(field, Radius, ObstacleMaterialType.SmoothElastic, 5f), FactionManager.FactionEnemies[ClientManager.EByID[OwnerUID].Faction.Type], true,
                Obstacle.ObstructWeapons);

            Field = field;
            // Radius × √2 is about 176.8. Emission times are cut to 2.5% and lifetimes halved.
            Field.Emitter.Emitter.ScaleMultiplier = Radius * MathUtil.SqrtTwo;
            Field.Emitter.MultiplyEmissionTimes(0.025f);
            Field.Emitter.Emitter.LifetimeMultiplier *= 0.5f;
        }

        /// <summary>
        /// Pushes and damages one enemy from the collision along the line from the owner to the
        /// target in the XZ plane.
        /// </summary>
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity parent = ClientManager.EByID[OwnerUID];
            Entity target = ClientManager.EByID[entityUID];
            Vector2 toTarget = new Vector2();
            Vector2 impulseVector = new Vector2();
            toTarget.X = target.SimulationState.Position.X - parent.SimulationState.Position.X;
            toTarget.Y = target.SimulationState.Position.Z - parent.SimulationState.Position.Z;
            float magInv = toTarget.X * toTarget.X + toTarget.Y * toTarget.Y;
            magInv = (float)Math.Sqrt(magInv);
            toTarget.X = toTarget.X / magInv;
            toTarget.Y = toTarget.Y / magInv;
            // Only the owning client computes the values. Elsewhere VelocityChange and
            // ImpulseMagnitude come from ReadHitPacket and are reused for every target in that
            // packet.
            if (parent.IsLocal == 1)
            {
                Vector2 relDiff = new Vector2();
                relDiff.X = parent.Velocity2D.X * parent.Statistics.Mass.Max - target.Velocity2D.X * target.Statistics.Mass.Max;
                relDiff.Y = parent.Velocity2D.Y * parent.Statistics.Mass.Max - target.Velocity2D.Y * target.Statistics.Mass.Max;
                // The momentum difference is projected onto the line. Example: an owner of mass 10
                // at velocity (30,0) and a resting target straight ahead give relDiff (300,0).
                // With MaxReciprocal 0.2 that is a velocity change of (60,0).
                impulseVector = Vector2.Dot(relDiff, toTarget) * toTarget;
                VelocityChange.X = impulseVector.X * target.Statistics.Mass.MaxReciprocal;
                VelocityChange.Y = impulseVector.Y * target.Statistics.Mass.MaxReciprocal;
                // Uses the full momentum difference, not the projected part. In the example
                // DmgPerMomentum 0.1 gives 30 damage.
                ImpulseMagnitude = (float)Math.Sqrt(relDiff.X * relDiff.X + relDiff.Y * relDiff.Y);
            }
            target.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, VelocityChange);
            target.DealDirectDamage(this, DmgPerMomentum * ImpulseMagnitude, OwnerUID, -toTarget, true);
        }

        /// <summary>
        /// Uses the protected constructor so that GlobalCooldown and ID are carried over.
        /// </summary>
        public override Ability Clone()
        {
            return new RainbowCharge(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost,
                this.MaxPayload, this.GlobalCooldown, this.ID, SpeedBoostForce, Duration, DmgPerMomentum);
        }
    }
}
