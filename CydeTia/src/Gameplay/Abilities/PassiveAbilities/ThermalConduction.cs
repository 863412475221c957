/*
 * Passive that chains heat from enemy to enemy. When the local owner applies at least
 * ActivateThreshold heat to an enemy, OnEffectStatistic builds a chain that hops to the nearest
 * unvisited enemy within a radius that grows or shrinks by RadiusGain each hop. If the chain
 * reaches a second enemy, Activate makes the first entry the starting BaseEntityUID and hands the
 * rest to the hit logic. Each OnEnemyHit scales the shared HeatAmount, heats the target and draws
 * lines from the previous link. The hookup is made only in Clone's protected constructor.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;


using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Items;

using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ThermalConduction : Ability
    {
        private static Color Tint = new Color(255, 120, 70, 255);

        /// <summary>
        /// Heat amounts below this never start a chain.
        /// </summary>
        private const float ActivateThreshold = 1.0f;
        /// <summary>
        /// Lines are drawn only while the scaled heat exceeds HeatMediaThreshold, and their width
        /// grows linearly to Width at HeatMediaMax.
        /// </summary>
        private const float HeatMediaThreshold = 5.0f;
        private const float HeatMediaMax = 50.0f;
        private const float Width = 6.0f;

        public float Radius;
        public float RadiusGain;
        public float HeatGain;
        /// <summary>
        /// Heat carried along the chain. It is set to the triggering amount and multiplied by
        /// HeatGain at every hit.
        /// </summary>
        public float HeatAmount;

        /// <summary>
        /// Chain members in hop order, starting with the entity that first received heat; the list
        /// is reused between triggers.
        /// </summary>
        private List<ushort> HitUIDsInOrder;
        /// <summary>
        /// Previous link in the chain; each OnEnemyHit draws lines from it and then advances it to
        /// the entity just hit.
        /// </summary>
        private ushort BaseEntityUID;

        public ThermalConduction(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float radius, float radiusGain, float heatGain)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.Radius = radius;
            this.RadiusGain = radiusGain;
            this.HeatGain = heatGain;
        }
        protected ThermalConduction(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float radius, float radiusGain, float heatGain)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.Radius = radius;
            this.RadiusGain = radiusGain;
            this.HeatGain = heatGain;

            this.HitUIDsInOrder = new List<ushort>();

            this.DoActivationCostLogic = false;
            EventManager.OnEffectStatistic += OnEffectStatistic;
        }

        public override void Activate()
        {
            // The first chain entry was already heated by the owner, so it becomes the starting
            // link and is removed from the hit list.
            BaseEntityUID = HitEnemyEntityUIDs[0];
            HitEnemyEntityUIDs.RemoveAt(0);

            base.Activate();

            HitEnemyEntityUIDs.Reverse();
            DoLocalHitLogicSafe();

            ClearHitLists();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // Falls back to the hit entity itself when BaseEntityUID is not in EByID.
            Entity baseEntity = ClientManager.EByID.ContainsKey(BaseEntityUID) ? ClientManager.EByID[BaseEntityUID] : ClientManager.EByID[entityUID];
            Entity hitEntity = ClientManager.EByID[entityUID];
            
            // Example: a trigger of 20 heat with a HeatGain of 0.5 gives 10 on the first hit and 5
            // on the next.
            HeatAmount *= HeatGain;
            // The heat is credited to the previous link rather than to the owner.
            hitEntity.EffectStatistic(StatType.Heat, HeatAmount, BaseEntityUID);
            if (HeatAmount > HeatMediaThreshold)
            {
                // Example: a HeatAmount of 25 gives a width of 6 × 25 / 50 = 3.
                float width = Width * (HeatAmount / HeatMediaMax);
                LineBatch.AddAttachedLine(baseEntity, hitEntity, width, 0.4f, Tint, LineDataManager.Wave);
                LineBatch.AddAttachedLine(hitEntity, baseEntity, width * GlobalCooldownLong, 0.4f, Tint, LineDataManager.SineForward, 1.0f, 1.0f, 1.0f, true);
            }

            BaseEntityUID = entityUID;
        }

        /// <summary>
        /// The write order (heat as a half-precision value, then the base UID, then the hit list)
        /// must match ReadActivationPacket.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            NetManager.WriteAsHalfSingle(this.HeatAmount);
            NetManager.Writer.Write(BaseEntityUID);

            WriteOnActivateHitPacket();
        }
        public override void ReadActivationPacket()
        {
            this.HeatAmount = NetManager.ReadHalfSingle();
            BaseEntityUID = NetManager.Reader.ReadUInt16();

            ReadHitPacket();
        }

        public void OnEffectStatistic(StatType stat, Entity effected, Entity effecter, float amount)
        {
            // Only heat applied by a local, non-null entity to a non-null target is considered.
            if (effected == null || effecter == null || effecter.IsLocal == 0)
            {
                return;
            }
            if (amount < ActivateThreshold)
            {
                return;
            }

            if (stat != StatType.Heat || effecter.UID != OwnerUID || !effecter.EntityIsEnemySmart(effected))
            {
                return;
            }

            this.HeatAmount = amount;

            float radius = Radius;
            Entity nextEntity = effected;

            HitUIDsInOrder.Clear();
            // HitEnemyEntityUIDs is reused as the collision output buffer, so it must be empty
            // before the search.
            HitEnemyEntityUIDs.Clear(); //removing damage dealing here
            HitUIDsInOrder.Add(nextEntity.UID);

            while (true)
            {
                // Each pass collects enemies around the current link, drops those already chained
                // and appends the nearest one left. The loop ends when none remain, which must
                // happen because chained entities are never added again. Example: a Radius of 100
                // with a RadiusGain of 0.8 searches 100, then 80, then 64.
                ClientManager.GetEnemyCircleCollisions(this, nextEntity.Position2D, radius, true, true);

                CollectionUtil.RemoveMultiple(HitEnemyEntityUIDs, HitUIDsInOrder, UshortEqualityComparer.Default);
                if (HitEnemyEntityUIDs.Count == 0)
                {
                    break;
                }
                HitUIDsInOrder.Add(ClientManager.GetNearestEntityToPoint(nextEntity.Position2D, HitEnemyEntityUIDs));

                radius *= RadiusGain;
                nextEntity = ClientManager.EByID[HitUIDsInOrder[HitUIDsInOrder.Count-1]];

                HitEnemyEntityUIDs.Clear(); //reset so it's ready for next entity collisions
            }
            // A chain holding only the original target has nothing to spread to, so there is no
            // activation.
            if (HitUIDsInOrder.Count > 1)
            {
                for (int i = 0; i < HitUIDsInOrder.Count; i++)
                {
                    HitEnemyEntityUIDs.Add(HitUIDsInOrder[i]);
                }
                HitUIDsInOrder.Clear();

                this.Activate();
            }
        }

        public override Ability Clone()
        {
            return new ThermalConduction(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID, this.Radius, this.RadiusGain, this.HeatGain);
        }

        public override void Dispose()
        {
            EventManager.OnEffectStatistic -= OnEffectStatistic;
            base.Dispose();
        }
    }
}
