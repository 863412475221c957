/*
 * Implements a short-range beam that fires on its own whenever it is ready. The check step gathers
 * manned, non-WObject enemies within Radius of the owner and reports an error if there are none.
 * Activation keeps only the closest enemy, runs hit logic on it so that it gets a friction buff,
 * and plays a sound. The hit list is written into the activation packet and read back on remote
 * copies.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.GUI;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class FrictionBeam : Ability
    {
        public float Radius;
        public float Duration;
        /// <summary>
        /// Scratch list for sorting hits by distance. It is created only in the protected
        /// constructor, which Clone uses.
        /// </summary>
        private List<float> Distances;

        public FrictionBeam(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte payload, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Radius = radius;
            Duration = duration;
        }

        protected FrictionBeam(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte payload, float globalCooldown, ushort id, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Radius = radius;
            Duration = duration;
            Distances = new List<float>();
        }

        public override bool UniqueCanActivate()
        {
            // Hit lists are cleared first so that results from an earlier query cannot count as
            // targets.
            ClearHitLists();
            ClientManager.GetEnemyCircleCollisions(this, ClientManager.EByID[OwnerUID].Position2D, Radius, false, false);
            // WObject and unmanned hits are dropped, so only the remaining entities decide whether
            // the beam can fire.
            FilterOutWObjectHits(HitEnemyEntityUIDs);
			FilterOutUnmannedHits(HitEnemyEntityUIDs);
            if (HitEnemyEntityUIDs.Count > 0)
            {
                return true;
            }
            else if (CanAddErrorMessage())
            {
                // The error is added only when CanAddErrorMessage allows it.
                AddErrorMessage(ErrorMessage.AbilityNoTargetsFound);
            }
            return false;
        }

        public override void Activate()
        {
            // Do client and server logic
            SortEnemyHitsByDistance(Distances);
            var target = HitEnemyEntityUIDs[0];
            HitEnemyEntityUIDs.Clear();
            HitEnemyEntityUIDs.Add(target);
            // Hit logic runs with the list cut down to one target, so the beam affects a single
            // enemy.
            DoLocalHitLogic();
            CommonActivate();
            base.Activate();
            // The lists are cleared only after base.Activate, once they are no longer needed.
            ClearHitLists();
        }

        public override void ActivateRemote(float latency)
        {
            // Do client logic
            CommonActivate();
        }

        private void CommonActivate()
        {
            // Do client logic here;
            AudioManager.PlaySound3D(SBType.Shot, "laserDefense", ref ActivationPosition);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // The buff is shortened by the estimated latency. For example, a 3-second Duration
            // with 0.2 seconds of latency gives 2.8 seconds.
            BuffManager.F_FrictionBeam.Apply(OwnerUID, entityUID, Duration - EstimatedLatency);
            AudioManager.PlaySound3D(SBType.Shot, "laserDefense", ref ClientManager.EByID[entityUID].Position2D);
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Only LocalPlayer will update this ability
            if (IsReady == 1)
            {
                // Firing is attempted every update in which the ability reports ready, without any
                // player input.
                TryActivate(false);
            }
            base.UpdateLocalAbilityLogic();
        }

        public override void WriteUniqueActivationData()
        {
            // Sends the hit list built during Activate, so remote copies learn which enemy was
            // struck.
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadHitPacket();
        }

        public override Ability Clone()
        {
            return new FrictionBeam(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, ID, Radius, Duration);
        }
    }
}
