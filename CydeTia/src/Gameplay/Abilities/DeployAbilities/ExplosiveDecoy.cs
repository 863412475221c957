/*
 * Creates an AI-driven copy of the owner that inherits its velocity, its shield and hull ratios
 * and its hull name, while the owner goes stealthed. When the copy dies it explodes, damaging
 * enemies within Radius of where it died. Activate records the owner's velocity before DeployAI,
 * because the DoBuffLogic override writes that velocity onto the decoy and moves it to make up for
 * latency. The decoy gets unending debuffs plus a Doom buff timed to Duration and is registered as
 * an AI decoy. On death, every client plays the sprite effects, but only the owner's local client
 * runs the hit query and sends hits. Activation packets carry time and owner velocity before the
 * base data, and hit packets carry the explosion position first.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;
using SpriteSheets = CydeTia.Graphics.TwoDimensional.SpriteSheets;
using ParticleSystem = CydeTia.Graphics.ThreeDimensional.ParticleSystem;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    public class ExplosiveDecoy : DeployAbility
    {
        public float Duration;
        public float Radius;
        public float Damage;
        /// <summary>
        /// Holds the owner's X and Z velocity as a 2D vector. Activate sets it locally and
        /// ReadActivationPacket sets it remotely, and DoBuffLogic reads it.
        /// </summary>
        protected Vector2 ActivationVelocity;
        /// <summary>
        /// This is filled as the out result of the intercept prediction in
        /// ShouldActivateUniqueLogic.
        /// </summary>
        protected Vector2 PredictedDirection;

        public ExplosiveDecoy(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload, float piloting,
            byte maxActive, float duration, float radius, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost,
            shieldCost, hullCost, maxPayload, piloting,
            maxActive, 1f, 0.5f)
        {
            this.Duration = duration;
            this.Radius = radius;
            Damage = damage;
            IsAEAbility = true;
            IsStealthAbility = true;
            CheckForEntityCollision = false;
        }

        private ExplosiveDecoy(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort id,
            float piloting, byte maxActive, float duration, float radius, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost,
            shieldCost, hullCost, maxPayload,
            globalCooldown, id,
            piloting, maxActive, 1f, 0.5f)
        {
            this.Duration = duration;
            this.Radius = radius;
            Damage = damage;
            ForceLocalControl = true;
            CheckForEntityCollision = false;
            EffectiveRadius = 0f;
        }

        public override void Activate()
        {
            Ship owner = ClientManager.EByID[OwnerUID] as Ship;
            
            // The 3D Z axis maps to 2D Y. The velocity must be captured before DeployAI, because
            // DoBuffLogic uses it to set the decoy's velocity.
            ActivationVelocity.X = owner.SimulationState.Velocity.X;
            ActivationVelocity.Y = owner.SimulationState.Velocity.Z;
            AIProceduralShip gizmoSim = new AIProceduralShip(owner, 1);
            DeployAI(gizmoSim, false);
            base.Activate();
            // Stealth is applied with a float.MaxValue duration. ActivateRemote repeats these same
            // owner steps, so every client shows the owner in the same state.
            BuffManager.State_Stealth.Apply(OwnerUID, OwnerUID, float.MaxValue, 0f, 0f);
            owner.SetStealthAmounts(1f);
            owner.StopAllEntityStates();
            ParticleCreator.Burst(owner.Position2D, Vector2.Zero, BurstDataManager.E_DistortSphere, Color.White, owner.BoundingSphere.Radius, 1f, 0, 1f, false);
        }

        public override void ActivateRemote(float latency)
        {
            Ship owner = ClientManager.EByID[OwnerUID] as Ship;
            
            BuffManager.State_Stealth.Apply(OwnerUID, OwnerUID, float.MaxValue, 0f, 0f);
            owner.SetStealthAmounts(1f);
            owner.StopAllEntityStates();
            ParticleCreator.Burst(owner.Position2D, Vector2.Zero, BurstDataManager.E_DistortSphere, Color.White, owner.BoundingSphere.Radius, 1f, 0, 1f, false);
        }

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            shipToEquip.Equip(EquipmentManager.S_Shield, -1);
        }

        protected override void DoBuffLogic(Entity shipToBuff)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The decoy takes the owner's current ratios applied to its own maximums. For example,
            // an owner at 40% shield and a decoy with 500 max shield give the decoy 200 shield.
            shipToBuff.Statistics.Shield.Current = shipToBuff.Statistics.Shield.AbsoluteMax * owner.Statistics.Shield.CurrentRatio;
            shipToBuff.Statistics.Hull.Current = shipToBuff.Statistics.Hull.AbsoluteMax * owner.Statistics.Hull.CurrentRatio;
            shipToBuff.SimulationState.Velocity.X = ActivationVelocity.X;
            shipToBuff.SimulationState.Velocity.Z = ActivationVelocity.Y;
            // Copying the velocity into the previous and display states makes all three states
            // agree from the decoy's first frame.
            shipToBuff.PreviousState.Velocity = shipToBuff.SimulationState.Velocity;
            shipToBuff.DisplayState.Velocity = shipToBuff.SimulationState.Velocity;
            // For a non-local owner, the decoy is moved forward along the inherited velocity by
            // latency × 120 and then snapped with ResolveTeleport. For example, latency 0.1 gives
            // 12, so velocity X 2 moves it 24 on X.
            if (owner.IsLocal != 1)
            {
                float lat = NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime) * 120f;
                shipToBuff.SimulationState.Position.X += ActivationVelocity.X * lat;
                shipToBuff.SimulationState.Position.Z += ActivationVelocity.Y * lat;
                shipToBuff.ResolveTeleport();
            }
            shipToBuff.Statistics.Speed.Max = ClientManager.EByID[OwnerUID].Statistics.Speed.Max;
            // These debuffs use float.MaxValue durations. Doom is the only one given a finite
            // length, Duration minus EstimatedLatency.
            BuffManager.S_ShieldDownRegenDebuff.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue, 0f, 0f);
            BuffManager.S_HullRegenDebuff.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue, 0f, 0f);
            BuffManager.State_CinLock.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue, 0f, 0f).AddedThroughEvent = true;
            BuffManager.Doom.Apply(shipToBuff.UID, shipToBuff.UID, Duration - EstimatedLatency, 0f, 0f);
            BuffManager.S_DamageRecievedAmplify200.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue, 0f, 0f);
            ClientManager.AddAIDecoy(OwnerUID, shipToBuff, 0.8f, 0.5f, 1f);
            ParticleCreator.Burst(shipToBuff.SimulationState.Position, shipToBuff.SimulationState.Velocity * 5f,
                BurstDataManager.E_DistortSphere, Color.White, shipToBuff.BoundingSphere.Radius, 0.5f, 0, 1f, false);
        }

        protected override void RemoveDeadDeployedAI(Entity e)
        {
            // The explosion is centred on the decoy's position at death. Storing it in
            // ActivationPosition lets OnEnemyHit and WriteOnActivateHitPacket use the same point.
            ActivationPosition = e.Position2D;
            Color color = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            // Every sprite below is attached to this node, which is created at the explosion point
            // with Radius.
            var ian = ClientManager.AddIANode(ActivationPosition, Vector2.Zero, Vector2.Zero, Radius, 1f);

            ClientManager.AddAnimatedSprite("sageCircle", SpriteSheets.AnimationType.None, ParticleSystem.Particles.BlendType.Additive, color, 255, ref TDManager.Identity, 0f, ref TDManager.AlphaZeroQuickRotate, 1f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, ian, 0);
            ClientManager.AddAnimatedSprite("lensStreakDiag", SpriteSheets.AnimationType.None, ParticleSystem.Particles.BlendType.Additive, color, 255, ref TDManager.Identity, 0f, ref TDManager.AlphaZeroQuickRotate, 1f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, ian, 0);
            ClientManager.AddAnimatedSprite("lensStreakDiag", SpriteSheets.AnimationType.None, ParticleSystem.Particles.BlendType.Additive, color, 255, ref TDManager.Identity, 0f, ref TDManager.AlphaZeroNegQuickRotate, 1f, 0f, 0.5f, 0.5f, 0f, 0f, 0f, 0f, 0f, ian, 0);
            ClientManager.AddAnimatedSprite("sageCircle", SpriteSheets.AnimationType.None, ParticleSystem.Particles.BlendType.Additive, color, 255, ref TDManager.Identity, 0f, ref TDManager.AlphaZeroQuickRotate, 1f, 0f, 0.5f, 0.5f, 0f, 0f, 0f, 0f, 0f, ian, 0);
            ClientManager.AddAnimatedSprite("lensStreakDiag", SpriteSheets.AnimationType.None, ParticleSystem.Particles.BlendType.Additive, color, 255, ref TDManager.Identity, 0f, ref TDManager.AlphaZeroNegQuickRotate, 1f, 0f, 0.25f, 0.25f, 0f, 0f, 0f, 0f, 0f, ian, 0);
            ClientManager.AddAnimatedSprite("sageCircle", SpriteSheets.AnimationType.None, ParticleSystem.Particles.BlendType.Additive, color, 255, ref TDManager.Identity, 0f, ref TDManager.AlphaZeroQuickRotate, 1f, 0f, 0.25f, 0.25f, 0f, 0f, 0f, 0f, 0f, ian, 0);
            ClientManager.AddAnimatedSprite("thornLinesTwirl", SpriteSheets.AnimationType.None, ParticleSystem.Particles.BlendType.Additive, color, 255, ref TDManager.Identity, 0f, ref TDManager.AlphaZeroQuickRotate, 1f, 0f, 0.5f, 0.5f, 0f, 0f, 0f, (float)Math.PI, 0f, ian, 0);
            ClientManager.AddAnimatedSprite("thornLinesTwirl", SpriteSheets.AnimationType.None, ParticleSystem.Particles.BlendType.Additive, color, 255, ref TDManager.Identity, 0f, ref TDManager.AlphaZeroNegQuickRotate, 1f, 0f, 0.25f, 0.25f, 0f, 0f, 0f, (float)Math.PI, 0f, ian, 0);
            ClientManager.AddAnimatedSprite("sageCircle", SpriteSheets.AnimationType.None, ParticleSystem.Particles.BlendType.Additive, color, 255, ref TDManager.Identity, 0f, ref TDManager.AlphaRotationZero, 1f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, ian, 0);
            ClientManager.AddAnimatedSprite("radialGrad", SpriteSheets.AnimationType.None, ParticleSystem.Particles.BlendType.Additive, color, 255, ref TDManager.Identity, 0f, ref TDManager.AlphaRotationZero, 1f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, ian, 0);

            // Only the owner's local client finds and sends hits. Other clients get them through
            // ReadHitPacket, which reads the explosion position first.
            if (ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, true);
                DoLocalHitLogic();
                WriteTickHitPacket();
                ClearHitLists();
            }
            // The base call runs last, so the effects and the hit query use the dead entity's
            // position before base handling.
            base.RemoveDeadDeployedAI(e);
        }

        protected override void SetHullName(Entity entity)
        {
            entity.GetHull().Name = ClientManager.EByID[OwnerUID].GetHull().Name;
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity entity = ClientManager.EByID[entityUID];
            // The damage direction points from the target toward the explosion centre.
            entity.DealDirectDamage(this, Damage, OwnerUID, ActivationPosition - entity.Position2D, true);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                Entity target = ClientManager.EByID[ai.TargetUID];

                float distToPredInt = MathUtil.GetDirectionAndLengthToPredictedProjectileIntersection
                    (ai.Position2D, new Vector2(ai.SimulationState.Velocity.X, ai.SimulationState.Velocity.Z), Duration,
                    target.Position2D, new Vector2(target.SimulationState.Velocity.X, target.SimulationState.Velocity.Z),
                    out PredictedDirection);
                // distMax is how far the target could travel in Duration × 60 at the lower of its
                // current speed and its max speed. Epsilon keeps the division below finite when
                // the target is still.
                float distMax = Math.Min(target.VelocityMagnitude, target.Statistics.Speed.Max) * Duration * 60f + MathUtil.Epsilon;

                // The score is min(1, distance ratio) times the dot product of the AI's velocity
                // direction with the predicted direction, raised to Piloting. Facing away clamps
                // to 0. For example, a ratio of 0.5, a dot of 0.8 and Piloting 2 give 0.5 × 0.64 =
                // 0.32.
                return Math.Min(1f, distToPredInt / distMax) *
                    (float)Math.Pow(Math.Max(0, ai.VelocityDirection.X * PredictedDirection.X + ai.VelocityDirection.Y * PredictedDirection.Y), ai.Piloting);
            }

            return 0f;
        }

        public override void WriteUniqueActivationData()
        {
            // The writes go time, owner velocity, then base data. ReadActivationPacket mirrors
            // this order exactly.
            WriteActivationTime();
            WriteOwnerVelocity();
            base.WriteUniqueActivationData();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationTime();
            ActivationVelocity = ReadOwnerVelocity();
            base.ReadActivationPacket();
        }

        public override void WriteOnActivateHitPacket()
        {
            // The explosion position goes before the base hit data so that ReadHitPacket can
            // restore it before any remote OnEnemyHit uses it.
            WriteActivationPosition();
            base.WriteOnActivateHitPacket();
        }

        public override void ReadHitPacket()
        {
            ReadActivationPosition();
            base.ReadHitPacket();
        }

        public override Ability Clone()
        {
            return new ExplosiveDecoy(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost,
            ShieldCost, HullCost, MaxPayload,
            GlobalCooldown, ID, Piloting, MaxActive, 
            Duration, Radius, Damage);
        }
    }
}
