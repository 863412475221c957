/*
 * A defensive ability that finds enemies within Length of its owner and keeps only those with an
 * unblocked laser line of sight. It puts two buffs on each enemy hit, for Duration minus the
 * estimated latency. UniqueCanActivate clears and refills the hit lists and refuses when none
 * remain. Activate runs the local hit logic, writes the activation packet, and then clears the
 * lists again. Remote copies read the hit packet instead of searching. AI scoring favours close
 * targets whose shield ratio is above the AI ship's own.
 */
#region

using CydeTia.Gameplay.Entities;
using CydeTia.GUI;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using System;
using CydeTia.Util;

#endregion

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    public class RepelTethers : Ability
    {
        #region Fields

        public float Length, Duration;
        #endregion

        #region Constructors

        public RepelTethers(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
                            float heatCost, float shieldCost, float hullCost, byte payload, float length, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Length = length;
            Duration = duration;
        }

        protected RepelTethers(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
                               float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float length, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Length = length;
            Duration = duration;
        }

        #endregion

        #region Public Methods

        public override bool UniqueCanActivate()
        {
            // Stale hits from an earlier check or activation must not count toward this one.
            ClearHitLists();
            Entity owner = ClientManager.EByID[OwnerUID];
            ClientManager.GetEnemyCircleCollisions(this, ClientManager.EByID[OwnerUID].Position2D, Length,
                                                   false);
            // Hits whose line from the owner is blocked by laser-obstructing obstacles are removed
            // here, so the empty test below sees only reachable enemies.
            FilterHitsByLOS(HitEnemyEntityUIDs, owner.Faction.Type, owner.Position2D, 1, Obstacles.ObstructType.Laser);

            if (HitEnemyEntityUIDs.Count == 0)
            {
                // An empty result refuses activation, and the error message is only added when
                // CanAddErrorMessage allows it.
                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityNoTargetsFound);
                return false;
            }
            return true;
        }

        public override void Activate()
        {
            DoLocalHitLogic();
            WriteActivationPacket();
            // Clearing after the packet is written leaves the lists empty for the next
            // UniqueCanActivate.
            ClearHitLists();
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            base.ActivateRemote(latency);
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySmartSound3D(SBType.Ability, "repelTether", ClientManager.EByID[OwnerUID], 1f);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // Latency is subtracted so the buffs end at about the same moment everywhere. For
            // example, a Duration of 5 s with 0.2 s latency gives 4.8 s.
            float dur = Duration - EstimatedLatency;
            BuffManager.G_RepelTether.Apply(OwnerUID, entityUID, dur);
            BuffManager.E_EnvProtection50.Apply(OwnerUID, entityUID, dur);
            AudioManager.PlaySmartSound3D(SBType.Ability, "repelTether", ClientManager.EByID[entityUID], 1f);
        }

        public override void WriteUniqueActivationData()
        {
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadHitPacket();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                // The score is max(0, 1-(d/Length)^2) × maneuver multiplier × max(0, target shield
                // ratio - own shield ratio)^0.25. At d = Length/2 the first factor is 0.75. With
                // shields of 0.9 against 0.4, the last factor is 0.5^0.25 ≈ 0.84, so a multiplier
                // of 1 gives about 0.63. The score is 0 beyond Length, or when the AI's own shield
                // ratio is not lower than its target's.
                return (Math.Max(0,1f - (float)Math.Pow((double)(ai.DistanceToTarget/Length), 2))*ai.ManueverResponseMultiplier())*((float)Math.Pow(Math.Max(0,ClientManager.EByID[ai.TargetUID].Statistics.Shield.CurrentRatio-ai.Statistics.Shield.CurrentRatio),0.25));
            }

            return 0;
        }

        public override Ability Clone()
        {
            // Clone uses the protected constructor so the global cooldown and ID carry over.
            return new RepelTethers(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost,
                                    ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Length, Duration);
        }

        #endregion
    }
}
