/*
 * Implements a charged area blast placed ahead of the owner, at a distance between MinRange and
 * MaxRange set by the charge ratio. While charging, an indicator node shows the Radius circle and
 * follows the target point. On activation, enemies inside Radius of that point take direct damage.
 * The position and hits go into the activation packet, and remote clients read them back and
 * replay only the visuals and sound. AI methods decide when to start charging and when to release.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using System;
namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    #region DistantIgnition
    public class DistantIgnition : Ability
    {
        public float Radius;
        public float Damage;
        /// <summary>
        /// Blast distance at zero charge; MaxRange is the distance at full charge.
        /// </summary>
        public float MinRange;
        public float MaxRange;
        public DistantIgnition(string name, AbilityType type, AbilityAlignment alignment,
            float radius,
            float damage,
            float minRange, float maxRange,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Radius = radius;
            Damage = damage;
            MinRange = minRange;
            MaxRange = maxRange;
            IsAEAbility = true;
        }
        private DistantIgnition(string name, AbilityType type, AbilityAlignment alignment,
            float radius,
            float damage,
            float minRange, float maxRange,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Radius = radius;
            Damage = damage;
            MinRange = minRange;
            MaxRange = maxRange;
        }
        public override void Activate()
        {
            // Clears leftovers so only this blast's hits are collected.
            ClearHitLists();
            // Offsets the activation point along the facing. Example: MinRange 100, MaxRange 500
            // and ChargeRatio 0.5 give 300 units ahead.
            ActivationPosition += ClientManager.EByID[OwnerUID].SimulationState.FaceDirection *
                (float)MathHelper.Lerp(MinRange, MaxRange, ChargeRatio);
            CommonActivate();
            // Collects enemies within Radius of the moved point; DoLocalHitLogic then deals damage
            // to each of them.
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, true);
            DoLocalHitLogic();
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            // Replays only the burst and sound at the received position.
            CommonActivate();
        }
        private void CommonActivate()
        {
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_EnergeticBurst,
                ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1f, 1, 1f, false);
            Audio.AudioManager.PlaySound3D(Audio.SBType.Ability, "distantIgnition", ref ActivationPosition);
        }
        public override void BeginChargeIndicator(IANode node)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The node carries Radius, and the attached circle sprite has a float.MaxValue
            // lifetime, so it stays until removed elsewhere.
            node.Radius = Radius;
            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Stop, BlendType.Additive,
                owner.Faction.BrightTint, 255, ref TDManager.AlphaRotationZero,
                0.2f, ref TDManager.AlphaRotationZero, 0f, float.MaxValue,
                1f, 1f, 0f, 0f, 0f, 0f, 0.075f, node, 0);
        }
        public override void UpdateChargeIndicator(IANode node, float chargeRatio)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Uses the same offset formula as Activate, with the charge passed in, so the
            // indicator marks where the blast would land. The 2D Y axis maps to the node's Z.
            Vector2 newPosition = owner.Position2D + owner.SimulationState.FaceDirection * 
                (float)MathHelper.Lerp(MinRange, MaxRange, chargeRatio);
            node.Position.X = newPosition.X;
            node.Position.Z = newPosition.Y;
        }
        public override void OnEnemyHit(ushort entityUID)
        {
            // Hit direction runs from the target toward the blast centre.
            ClientManager.EByID[entityUID].DealDirectDamage(this, Damage, OwnerUID, ActivationPosition - ClientManager.EByID[entityUID].Position2D, true);
        }
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteOnActivateHitPacket();
        }

        /// <summary>
        /// Reads position then hits, matching the write order.
        /// </summary>
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadHitPacket();
        }
        public override float ShouldBeginCharging(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                // Lane half-width grows as Piloting falls. Example: Radius 60 and Piloting 0.5
                // give 90, and the lane extends MaxRange + 90 along the facing.
                float yBuffer = Radius * (2f - ai.Piloting);
                float xLength = MaxRange + yBuffer;
                if (MathUtil.RectangleRayBallIntersection(
                    new RectangleRay(ref ai.Position2D, ref ai.SimulationState.FaceDirection, xLength, yBuffer),
                    ClientManager.EByID[ai.TargetUID].BoundingSphere) > 0f)
                {
                    // All-or-nothing: 1 if the target sphere touches the lane, else 0.
                    return 1f;
                }
            }
            return 0f;
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Near-full charge forces release regardless of target.
            if (ChargeRatio > 0.99f)
            {
                return 1f;
            }
            if (ai.TargetUID != 0)
            {
                Entity target = ClientManager.EByID[ai.TargetUID];
                Vector2 targetCheckPosition = ai.Position2D + ai.SimulationState.FaceDirection * (float)MathHelper.Lerp(MinRange, MaxRange, ChargeRatio);

                float closeEnoughDistance = Radius * (2f - ai.Piloting);
                float diff = (targetCheckPosition - target.Position2D).Length();
                // Score falls off with the miss distance. Example: allowance 90, target radius 30
                // and diff 30 give sqrt(1 - 0.25) ≈ 0.87. Misses of 120 or more score 0.
                return (float)Math.Sqrt(Math.Max(0f, 1f - diff / (closeEnoughDistance + target.BoundingSphere.Radius)));
            }
            return 0f;
        }
        public override Ability Clone()
        {
            return new DistantIgnition(Name, Type, Alignment, Radius, Damage, MinRange, MaxRange, 
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
    #endregion
}
