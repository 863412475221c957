/*
 * Targeted ability that applies the friction-beam buff to enemies chosen in a cone in front of the
 * owner. UniqueCanActivate does the targeting. It picks an aim direction and gathers enemies
 * within Radius. It filters them and narrows the list with GetHitClosestToDirection, refusing with
 * an error if none remain. Activate applies the buff to those hits, plays sounds and then clears
 * the list. Remote copies read the hit packet instead of searching.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Util;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.GUI;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class DirectionalFrictionBeam : Ability
    {
        public float Radius;
        public float Duration;
        private List<float> Distances;

        public DirectionalFrictionBeam(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.Radius = radius;
            this.Duration = duration;
        }

        protected DirectionalFrictionBeam(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id,
            float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.Radius = radius;
            this.Duration = duration;

            this.Distances = new List<float>();
        }

        public override bool UniqueCanActivate()
        {
            // Hits from an earlier check are cleared so they cannot count toward this one.
            this.ClearHitLists();

            Entity owner = ClientManager.EByID[this.OwnerUID];

            Vector2 dir;
            if (this.Button != null)
            {
                dir = this.Button.Direction;
                // The button direction's Y is negated, so a button direction of (0.6, 0.8) aims
                // along (0.6, -0.8).
                dir.Y *= -1.0f;
            }
            else if (owner is AIShip)
            {
                // AI owners aim straight at their current target.
                dir = (owner as AIShip).NormalizedVectorToTarget;
            }
            else
            {
                dir = owner.SimulationState.FaceDirection;
            }

            ClientManager.GetEnemyConeCollisions(this.OwnerUID, owner.Position2D, dir, this.Radius, 0.0f, 1.0f, this.HitEnemyEntityUIDs);

            this.FilterOutWObjectHitsSmart(this.HitEnemyEntityUIDs);
            this.FilterOutUnmannedHitsSmart(this.HitEnemyEntityUIDs);

            this.GetHitClosestToDirection(this.HitEnemyEntityUIDs, owner.Position2D, dir);
            // Activation is allowed only when at least one enemy survives the filtering.
            if (this.HitEnemyEntityUIDs.Count > 0)
            {
                return true;
            }

            if (this.CanAddErrorMessage())
            {
                this.AddErrorMessage(ErrorMessage.AbilityNoTargetsFound, null);
            }

            return false;
        }

        public override void Activate()
        {
            this.DoLocalHitLogic();

            this.CommonActivate();
            base.Activate();
            // The list is cleared last, so the hits found in UniqueCanActivate are still present
            // while DoLocalHitLogic and base.Activate run.
            this.ClearHitLists();
        }

        public override void ActivateRemote(float latency)
        {
            this.CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Shot, "laserDefense", ref this.ActivationPosition, 1.0f);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // The buff is shortened by the estimated latency so copies end close together.
            BuffManager.F_FrictionBeam.Apply(this.OwnerUID, entityUID, this.Duration - this.EstimatedLatency, 0, 0);
            AudioManager.PlaySound3D(SBType.Shot, "laserDefense", ref ClientManager.EByID[entityUID].Position2D, 1.0f);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID == 0)
            {
                return 0;
            }
            // The score falls with distance and is shaped by piloting. At half of Radius with
            // OneMinusPiloting 0.5, it is √0.5 ≈ 0.71; at Radius or beyond, it is 0.
            return (float)Math.Pow(Math.Max(0, 1 - ai.DistanceToTarget / this.Radius), ai.OneMinusPiloting);
        }

        public override void WriteUniqueActivationData()
        {
            // The activation packet carries the hit list, which ReadActivationPacket restores on
            // remote copies.
            this.WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            this.ReadHitPacket();
        }

        public override Ability Clone()
        {
            return new DirectionalFrictionBeam(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID,
                this.Radius, this.Duration);
        }
    }
}
