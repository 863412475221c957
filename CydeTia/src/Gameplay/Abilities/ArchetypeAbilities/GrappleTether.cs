/*
 * Provides a grapple ability that aims a near-right-angle cone from the owner, keeps only enemies
 * reachable without a movement obstruction and applies hook and protection buffs to whatever it
 * hits. UniqueCanActivate fills the shared hit list, and Activate relies on that list instead of
 * searching again, so the activation check has to run first. Activate writes the hits into the
 * network packet and only then clears the list. Remote clients replay just the sound and the
 * manoeuvre timestamp.
 */
using System;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using Microsoft.Xna.Framework;


namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class GrappleTether : Ability
    {
        public const float DefDuration = 0.75f;
        //new fields
        public float Length;
        public float Duration;

        // cache for norm
        float CosConeAngle;
        /// <summary>
        /// Cosine and sine of the cone angle, computed once in the protected constructor and passed
        /// on each cone query.
        /// </summary>
        float SinConeAngle;
        /// <summary>
        /// Holds the negated configured heat cost, so activation lowers heat instead of charging
        /// it.
        /// </summary>
        float HeatReduction;

        #region constructor
        public GrappleTether(String name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float length, float duration) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Length = length;
            Duration = duration;
            IsMovementAbility = true;
        }
        protected GrappleTether(String name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id,
            float length, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Length = length;
            Duration = duration;
            // An angle a hair under a right angle, so the cosine is near zero and the sine near
            // one.
            float angle = MathHelper.PiOver2 - MathUtil.Epsilon;
            CosConeAngle = (float)Math.Cos(angle);
            SinConeAngle = (float)Math.Sin(angle);
            // The heat cost is moved out of the normal cost path: a heatCost of 20 gives
            // HeatReduction -20 and HeatCost 0, and Activate applies the -20.
            HeatReduction = -HeatCost;
            HeatCost = 0;
        }
        #endregion

        #region behavior
        public override bool UniqueCanActivate()
        {
            //update logic
            ClearHitLists();
            Entity owner = ClientManager.EByID[OwnerUID];
            Vector2 dir;
            if (Button != null)
            {
                dir = Button.Direction;
                // The button's Y axis is flipped to match the world direction used by the cone
                // query.
                dir.Y *= -1.0f;
            }
            else if (owner is AIShip)
            {
                dir = (owner as AIShip).NormalizedVectorToTarget;
            }
            else
            {
                dir = owner.SimulationState.FaceDirection;
            }
            ClientManager.GetEnemyConeCollisions(OwnerUID, owner.Position2D, dir, Length, CosConeAngle, SinConeAngle, HitEnemyEntityUIDs, false, true);

            //check if any objects are in the way
            FilterHitsByLOS(HitEnemyEntityUIDs, owner.Faction.Type, owner.Position2D, owner.BoundingSphere.Radius, ObstructType.Movement);
            // Narrows the line-of-sight survivors according to how close they lie to the aim
            // direction.
            GetHitClosestToDirection(HitEnemyEntityUIDs, owner.Position2D, dir);

            //results
            if (HitEnemyEntityUIDs.Count > 0)
                return true;
            else
            {
                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityNoTargetsFound, null, 0.0f);
                return false;
            }
        }
        public override void Activate()
        {
            //generate direction
            if (Button != null)
            {
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1.0f;
            }

            //perform logic
            DoLocalHitLogic();

            //networking data
            WriteActivationPacket();
            // Runs after the packet is written, because WriteUniqueActivationData serialises the
            // hit list.
            ClearHitLists();

            //sfx
            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[OwnerUID], 1.0f);
            Entity owner = ClientManager.EByID[OwnerUID];
            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
            // The heat change is applied only on the local path; ActivateRemote does not repeat
            // it.
            owner.EffectStatistic(StatType.Heat, HeatReduction, owner.UID, true);
        }
        public override void ActivateRemote(float latency)
        {
            //sfx
            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[OwnerUID], 1.0f);
            ClientManager.EByID[OwnerUID].TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }
        
        public override void OnEnemyHit(ushort entityUID)
        {
            //calculations
            float rawPing = NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);
            // Shortens local effects by the measured latency so they end at the same moment
            // everywhere; 0.75 with a 0.1 ping gives 0.65.
            float effectiveDuration = (Duration - rawPing);

            //status effects
            BuffManager.BeginPackage();
            // The hook buff keeps the full Duration and is given rawPing for prediction, unlike
            // the two buffs below.
            BuffManager.G_EnergyHooks.Apply(entityUID, OwnerUID, Duration, 0.0f, 0.0f).OnApplyPrediction(ActivationPosition, OwnerUID, rawPing);
            BuffManager.F_Light.Apply(OwnerUID, entityUID, effectiveDuration, 0.0f, 0.0f);
            BuffManager.EndPackage();
            // Protects the owner one second longer than the light effect, for example 1.65 when
            // effectiveDuration is 0.65.
            BuffManager.E_EnvProtection75.Apply(OwnerUID, OwnerUID, effectiveDuration + 1.0f, 0.0f, 0.0f);

            //sfx
            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[entityUID], 1.0f);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.ActiveStrategy == AIStrategy.Aggressive)
            {
                //searches towards target
                if (ai.TargetUID != 0 && !ai.HasWeakTarget && ai.DistanceToTarget < Length &&
                    ai.NormalizedVectorToMoveTarget.X * ai.NormalizedVectorToTarget.X + ai.NormalizedVectorToMoveTarget.Y * ai.NormalizedVectorToTarget.Y > 0)
                {
                    ActivationDirection = ai.NormalizedVectorToTarget;
                    // Returns a ratio below 1 that grows with distance: with Length 600 and a
                    // target 450 away it returns 0.75.
                    return ai.DistanceToTarget / Length;
                }
            }
            return 0.0f;
        }

        public override void WriteUniqueActivationData()
        {
            // ReadActivationPacket reads these three items in the same order, so the two methods
            // must change together.
            WriteActivationPosition();
            WriteActivationTime();
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadHitPacket();
        }

        public override Ability Clone()
        {
            return new GrappleTether(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Length, Duration);
        }
        #endregion
    }
}
