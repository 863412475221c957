/*
 * Deploys an AI buoy behind its owner that tethers nearby enemies. UniqueCanActivate places
 * ActivationPosition behind the owner and gathers enemies within TetherRadius. It then keeps those
 * that pass the line-of-sight filter, drops WObject hits, and fails with an error message when
 * none remain. Activate puts a clone of the T_Vortop hull on the AI_Dummy entity, deploys it and
 * runs hit logic, so OnEnemyHit applies G_TetherBuoy from the newest deployed UID. The hit list
 * travels in the activation packet after the base data, and each local update kills buoys whose
 * buff count drops to three or fewer.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Obstacles;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    public class DeployTetherBuoy : DeployAbility
    {
        /// <summary>
        /// Kept alongside TetherRadius so ShouldActivateUniqueLogic can multiply instead of divide;
        /// an enemy 375 units away gives a distance factor of 0.5, and one at 750 gives 1.
        /// </summary>
        public static float TetherRadiusReciprocal = 1f / 750f;

        public const float TetherRadius = 750f;

        public float Duration;

        public DeployTetherBuoy(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
                                      float shieldCost, float hullCost, byte maxPayload, float piloting, float priority, byte maxActive,
                                      float tetherDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, priority, 0.5f)
        {
            Duration = tetherDuration;
        }

        DeployTetherBuoy(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
                              float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float piloting, float priority, byte maxActive,
                              float tetherDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, priority, 0.5f)
        {
            Duration = tetherDuration;

            // Only this constructor, which Clone uses, sets SpawnRadius to the buoy hull's scale.
            SpawnRadius = HullManager.T_Vortop.Scale;

            EffectiveRadius = 0f; //handled via the reciprocal in ShouldActivate
        }



        /// <inheritdoc />
        public override bool UniqueCanActivate()
        {
            // The offset points opposite FaceDirection by the owner's bounding radius plus
            // SpawnRadius, so the buoy spawns outside the owner's sphere.
            SpawnOffset = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * -(ClientManager.EByID[OwnerUID].BoundingSphere.Radius + SpawnRadius);

            if (base.UniqueCanActivate())
            {
                // Clearing first stops targets from an earlier check from carrying into this one.
                ClearHitLists();

                //The center of the ability area
                ActivationPosition = ClientManager.EByID[OwnerUID].Position2D + SpawnOffset;

                // Collects enemies within TetherRadius of ActivationPosition into the hit lists;
                // the two filters below narrow HitEnemyEntityUIDs in place.
                ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, TetherRadius, false, false);

                Entity e = ClientManager.EByID[OwnerUID];
                FilterHitsByLOS(HitEnemyEntityUIDs, e.Faction.Type, ActivationPosition, 20f, ObstructType.Movement);
                FilterOutWObjectHits(HitEnemyEntityUIDs);

                if (HitEnemyEntityUIDs.Count > 0)
                    return true;
                else
                {
                    if (CanAddErrorMessage())
                        AddErrorMessage(ErrorMessage.AbilityNoTargetsFound, null, 0f);
                }
            }

            return false;
        }

        /// <inheritdoc />
        public override void Activate()
        {
            AIShip ai = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID);
            ai.SetHull(HullManager.T_Vortop.Clone());
            DeployAI(ai);

            // Hit logic runs after DeployAI because OnEnemyHit uses the last entry of
            // RecentlyDeployedUIDs as the tether source; the lists are cleared only after
            // base.Activate so it still sees this activation's hits.
            DoLocalHitLogic();
            base.Activate();
            ClearHitLists();

            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, LastDeployed.BoundingSphere.Radius);
        }

        /// <inheritdoc />
        public override void ActivateRemote(float latency)
        {
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, LastDeployed.BoundingSphere.Radius);
            base.ActivateRemote(latency);
        }

        /// <inheritdoc />
        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            shipToEquip.Equip(EquipmentManager.S_M_TurretShieldWeak, -1);
        }

        /// <inheritdoc />
        protected override void DoBuffLogic(Entity shipToBuff)
        {
            // Both timed buffs last Duration minus EstimatedLatency, e.g. 10 s with 0.1 s latency
            // gives 9.9 s, while V_TetherBuoy is given float.MaxValue.
            BuffManager.F_ExtremelyLightNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, Duration - EstimatedLatency, 0f, 0f);
            BuffManager.Doom.Apply(shipToBuff.UID, shipToBuff.UID, Duration - EstimatedLatency, 0f, 0f);
            BuffManager.V_TetherBuoy.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue, 0f, 0f);
        }



        /// <inheritdoc />
        public override void UpdateLocalAbilityLogic()
        {
            // The loop walks backwards so that entries Kill might remove would not shift indices
            // not yet visited; DoBuffLogic applies three buffs to each buoy, two of them timed.
            for (int i = DeployedAI.Count - 1; i >= 0; i--)
            {
                if (DeployedAI[i].NumOwnedBuffs <= 3)
                    DeployedAI[i].Kill(false);
            }

            base.UpdateLocalAbilityLogic();
        }



        /// <inheritdoc />
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity e = ClientManager.EByID[entityUID];

            // The source is the most recently deployed buoy, which relies on DeployAI having run
            // earlier in the same activation; this buff gets the full Duration, not the
            // latency-reduced one.
            Buff b = BuffManager.G_TetherBuoy.Apply(RecentlyDeployedUIDs[RecentlyDeployedUIDs.Count - 1], entityUID, Duration, 0f, 0f);

            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", e, 1f);
            // The looping tether sound is attached to the buff and is started only for manned
            // targets.
            if (e.IsManned())
                AudioManager.PlaySmartSound3D(SBType.Loop, "tetherBuoy", b, 1f);
        }



        /// <inheritdoc />
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Sums one term per hit enemy: distance × TetherRadiusReciprocal × Lerp(0.5, 1.1, own
            // shield − enemy shield) × ManueverResponseMultiplier. The Lerp works out to 0.5 + 0.6
            // × difference and is not clamped. An enemy 375 units away with a difference of 0.5
            // gives 0.5 × 0.8 = 0.4 before the last factor. Farther enemies count more, and an
            // empty list gives 0.
            float importance = 0f;

            Entity e;

            Vector2 distance;
            distance = default(Vector2);

            for (int i = 0; i < HitEnemyEntityUIDs.Count; i++)
            {
                e = ClientManager.EByID[HitEnemyEntityUIDs[i]];
                distance.X = e.Position2D.X - ai.Position2D.X;
                distance.Y = e.Position2D.Y - ai.Position2D.Y;

                float length = (float)System.Math.Sqrt(distance.X * distance.X + distance.Y * distance.Y);
                importance += length * TetherRadiusReciprocal * MathHelper.Lerp(0.5f, 1.1f, ai.Statistics.Shield.Current - e.Statistics.Shield.Current)
                              * ai.ManueverResponseMultiplier(HitEnemyEntityUIDs[i]);
            }

            return importance;
        }



        /// <inheritdoc />
        public override void WriteUniqueActivationData()
        {
            // Hit data follows the base data, the same order ReadActivationPacket reads it back
            // in.
            base.WriteUniqueActivationData();

            WriteOnActivateHitPacket();
        }

        /// <inheritdoc />
        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();

            ReadHitPacket();
        }



        /// <inheritdoc />
        public override Ability Clone()
        {
            // Uses the protected constructor so that ID and GlobalCooldown carry over and
            // SpawnRadius is set.
            return new DeployTetherBuoy(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                                        GlobalCooldown, ID, Piloting, Priority, MaxActive, Duration);
        }
    }
}
