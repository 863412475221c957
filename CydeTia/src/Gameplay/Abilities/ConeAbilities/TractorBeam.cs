/*
 * Implements a tractor-beam cone ability that pulls enemies caught in the owner's persistent cone
 * toward the owner. On activation, whether local or remote, the owner gets three self-buffs for
 * the cone's lifetime. Each enemy hit gets a pull and a velocity damping that depend on its
 * distance. On remote clients the cone is updated and its hits are resolved locally each tick, and
 * the packet hooks write and read nothing.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    #region TractorBeam
    public class TractorBeam : ConeAbility
    {
        /// <summary>
        /// Pull strength: per hit, the receiver's velocity gains Force times the distance fraction
        /// times the time-smoothing multiplier.
        /// </summary>
        public float Force;
        /// <summary>
        /// Velocity multiplier for targets at contact range; it is blended toward 1 (no damping) as
        /// the distance fraction grows.
        /// </summary>
        public float Friction;
        public TractorBeam(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            PersistentCone cone, float force, float friction, string coneSound)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, coneSound, cone)
        {
            Force = force;
            Friction = friction;
        }
        /// <summary>
        /// Used only by Clone so the copy keeps the global cooldown and ID and shares the same cone
        /// object.
        /// </summary>
        private TractorBeam(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, PersistentCone cone, ushort id, float force, float friction, string coneSound)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, coneSound, cone, id)
        {
            Force = force;
            Friction = friction;
        }
        public override void Activate()
        {
            base.Activate();
            CommonActivate();
        }
        /// <summary>
        /// Replays the cone on a remote client: activates it, plays sound, runs one update and
        /// resolves hits locally, then clears the hit lists so they don't carry into later ticks.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            Cone.Activate();
            DoSoundActivationLogic();
            Cone.Update();
            DoLocalHitLogic();
            ClearHitLists();
            CommonActivate();
        }
        private void CommonActivate()
        {
            // Subtracting the estimated latency makes the buffs end about when the cone does.
            float adjustedDuration = Cone.Lifetime - EstimatedLatency;
            BuffManager.S_MassDouble.Apply(OwnerUID, OwnerUID, adjustedDuration);
            BuffManager.E_EnvProtection75.Apply(OwnerUID, OwnerUID, adjustedDuration);
            BuffManager.S_RotationHinder50.Apply(OwnerUID, OwnerUID, adjustedDuration);
        }
        /// <summary>
        /// Runs cone update and local hit resolution each tick on remote clients, which matches the
        /// empty packet hooks below.
        /// </summary>
        public override void UpdateRemoteAbilityLogic()
        {
            Cone.Update();
            DoLocalHitLogic();
            ClearHitLists();
            base.UpdateRemoteAbilityLogic();
        }
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity dealer = ClientManager.EByID[OwnerUID];
            Entity reciever = ClientManager.EByID[entityUID];
            // Points from the receiver toward the dealer, so adding it to the receiver's velocity
            // pulls it in; the epsilon keeps the division finite when the two positions coincide.
            Vector2 directionDiff = new Vector2(dealer.Position2D.X - reciever.Position2D.X, dealer.Position2D.Y - reciever.Position2D.Y);
            float len = (float)Math.Sqrt(directionDiff.X * directionDiff.X + directionDiff.Y * directionDiff.Y) + MathUtil.Epsilon;
            directionDiff.X /= len;
            directionDiff.Y /= len;

            // Dealer speed along the pull axis, scaled by 35. When the dealer moves away from the
            // target this is positive, so the target counts as farther and is pulled harder.
            float xy = (dealer.Velocity2D.X * directionDiff.X + dealer.Velocity2D.Y * directionDiff.Y);
            xy *= 35f;

            // Gap between the hulls plus the speed term, as a fraction of cone length. Example:
            // centres 300 apart, radii 20 and 30, xy 70 and Length 400 give (250+70)/400 = 0.8.
            // Overlapping hulls clamp the gap term to 0.
            float percentDistant = (Math.Max(0f, len - (dealer.BoundingSphere.Radius + reciever.BoundingSphere.Radius) + xy) / Cone.Length);
            float newVelocityFactor = percentDistant * Force * ClientManager.TimeSmoothMultiplier;
            // Near targets (fraction 0) get the full Friction; at fraction 0.8 the blend weight is
            // 0.64, so damping is mostly lifted.
            float friction = MathHelper.Lerp(Friction, 1f, (percentDistant * percentDistant));
            friction = MathUtil.FrictionSubjectToTimeSmooth(friction, ClientManager.TimeSmoothMultiplier);

            // The 2D Y axis maps onto world Z; the pull is added before friction scales the
            // velocity.
            reciever.SimulationState.Velocity.X += directionDiff.X * newVelocityFactor;
            reciever.SimulationState.Velocity.Z += directionDiff.Y * newVelocityFactor;

            reciever.SimulationState.Velocity.X *= friction;
            reciever.SimulationState.Velocity.Z *= friction;
        }
        public override void WriteTickHitPacket()
        {
        }

        public override void WriteOnActivateHitPacket()
        {
        }

        public override void ReadHitPacket()
        {
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return base.ShouldActivateUniqueLogic(ai);
        }
        public override Ability Clone()
        {
            return new TractorBeam(Name, Type, Alignment,
               Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Cone, ID,
               Force, Friction, ConeSoundCueName);
        }
    }
    #endregion
}
