/*
 * Removes the owner's debuffs and gives the owner a short resist buff, on the activating client
 * and on remote clients. UniqueCanActivate collects every debuff whose AddedThroughEvent is false
 * into BuffsToRemove. Activate then unapplies those debuffs and resets heat or energy when
 * overheat or overload was among them. WriteUniqueActivationData sends each removed debuff as an
 * owner UID and buff ID pair. Remote clients rebuild the pairs in ReadActivationPacket and strip
 * matching debuffs in UpdateRemoteAbilityLogic. Both sides finish in CommonActivate with a burst,
 * a sound and E_BreakResist.
 */
using System;
using System.Collections.Generic;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.Cameras;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class SageBreak : Ability
    {
        /// <summary>
        /// Number of seconds after NetworkActivationTime during which remote clients keep checking
        /// for debuffs listed in the activation packet, each update rather than once.
        /// </summary>
        private const float GracePeriod = 2.0f;

        public const float ResistMultiplier = 0.25f;
        public const float ResistDuration = 3.0f;

        /// <summary>
        /// Debuffs chosen by the latest UniqueCanActivate. Activate, WriteUniqueActivationData and
        /// ShouldActivateUniqueLogic all read this list, and Activate empties it.
        /// </summary>
        private List<Buff> BuffsToRemove;
        /// <summary>
        /// Used on the remote side: buff IDs still to strip, grouped by the UID of the entity that
        /// applied them.
        /// </summary>
        private Dictionary<ushort, List<ushort>> OwnerBuffIDPairs;
        
        public SageBreak(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            IsSageAbility = true;

            BuffsToRemove = new List<Buff>();
            OwnerBuffIDPairs = new Dictionary<ushort, List<ushort>>();
        }
        protected SageBreak(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte payload, float globalCooldown, ushort id) : base(name, type,
            alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            BuffsToRemove = new List<Buff>();
            OwnerBuffIDPairs = new Dictionary<ushort, List<ushort>>();
        }

        public override bool UniqueCanActivate()
        {
            // Cleared first so repeated checks don't pile up the same debuffs.
            BuffsToRemove.Clear();
            Entity ownerEntity = ClientManager.EByID[OwnerUID];
            foreach (Buff buff in ownerEntity.Debuffs)
            {
                Entity buffOwner = ClientManager.EByID[buff.OwnerUID];
                if (!buff.AddedThroughEvent)
                    BuffsToRemove.Add(buff);
            }

            // An empty list means there is nothing to remove, so activation is refused with a
            // no-effect message.
            if (BuffsToRemove.Count > 0)
                return true;

            if (CanAddErrorMessage())
                AddErrorMessage(ErrorMessage.AbilityWouldHaveNoEffect, null, 0.0f);
            return false;
        }
        public override void Activate()
        {
            // The packet is written before the loop and the Clear below, while BuffsToRemove still
            // holds the chosen debuffs.
            WriteActivationPacket();

            Entity entity = ClientManager.EByID[OwnerUID];
            bool hadOverheat = false, hadOverload = false;
            for (int i = 0; i < BuffsToRemove.Count; i++)
            {
                BuffsToRemove[i].Unapply();

                if (BuffsToRemove[i].ID == BuffManager.State_Overheat.ID)
                    hadOverheat = true;
                if (BuffsToRemove[i].ID == BuffManager.State_Overload.ID)
                    hadOverload = true;
            }

            BuffsToRemove.Clear();
            // Unapplying the overheat or overload state leaves the stat where it was, so heat is
            // set to zero or energy to Max here, and ReachedMax is reset.
            if (hadOverheat)
            {
                entity.Statistics.Heat.Current = 0.0f;
                entity.Statistics.Heat.Update();
                entity.Statistics.Heat.ReachedMax = 0;
            }
            if (hadOverload)
            {
                entity.Statistics.Energy.Current = entity.Statistics.Energy.Max;
                entity.Statistics.Energy.Update();
                entity.Statistics.Energy.ReachedMax = 0;
            }
            CommonActivate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        public void CommonActivate()
        {
            Entity entity = ClientManager.EByID[OwnerUID];
            ParticleCreator.Burst(entity.Position2D, entity.Velocity2D,
                BurstDataManager.A_SageBreak, RostrumManager.TimeParticleTint,
                Math.Max(entity.BoundingSphere.Radius, entity.GetHull().DefaultScale), 1.0f, 1, 1.0f, false);
            AudioManager.PlaySound3D(SBType.Ability, "periliumPing",
                ref entity.Position2D, 1.0f);

            BuffManager.E_BreakResist.Apply(OwnerUID, OwnerUID,
                3.0f - EstimatedLatency, 0.0f, 0.0f);
        }

        public override void UpdateRemoteAbilityLogic()
        {
            base.UpdateRemoteAbilityLogic();

            // Runs only within GracePeriod seconds. Each matched ID is removed after use, so one
            // listed ID strips at most one debuff, and owners with no IDs left are dropped from
            // the map.
            if (ClientManager.TotalGameTimeSeconds - NetworkActivationTime < GracePeriod)
            {
                Entity ownerEntity = ClientManager.EByID[OwnerUID];
                // Iterates backwards so the indices still to visit stay valid if Unapply takes the
                // buff out of Debuffs.
                for (int i = ownerEntity.Debuffs.Count - 1; i >= 0; i--)
                {
                    Buff buff = ownerEntity.Debuffs[i];
                    if (OwnerBuffIDPairs.ContainsKey(buff.OwnerUID) &&
                        OwnerBuffIDPairs[buff.OwnerUID].Contains(buff.ID))
                    {
                        buff.Unapply();
                        OwnerBuffIDPairs[buff.OwnerUID].Remove(buff.ID);

                        if (OwnerBuffIDPairs[buff.OwnerUID].Count == 0)
                            OwnerBuffIDPairs.Remove(buff.OwnerUID);
                    }
                }
            }
        }

        public override void WriteUniqueActivationData()
        {
            // Layout is a ushort count of pairs, then the owner UID and buff ID of each debuff, in
            // the order ReadActivationPacket reads them.
            NetManager.Writer.Write((ushort)BuffsToRemove.Count);
            for (int i = 0; i < BuffsToRemove.Count; i++)
            {
                NetManager.Writer.Write(BuffsToRemove[i].OwnerUID);
                NetManager.Writer.Write(BuffsToRemove[i].ID);
            }
        }
        public override void ReadActivationPacket()
        {
            // The count is of pairs, not of distinct owners: pairs (5,10) and (5,12) give count 2
            // and the map {5: [10, 12]}. The map is cleared so only the latest activation's pairs
            // apply.
            ushort ownerUIDCount = NetManager.Reader.ReadUInt16();
            OwnerBuffIDPairs.Clear();

            for (int i = 0; i < ownerUIDCount; i++)
            {
                ushort ownerUID = NetManager.Reader.ReadUInt16();
                if (!OwnerBuffIDPairs.ContainsKey(ownerUID))
                    OwnerBuffIDPairs.Add(ownerUID, new List<ushort>());
                OwnerBuffIDPairs[ownerUID].Add(NetManager.Reader.ReadUInt16());
            }
        }

        /// <summary>
        /// Scores with BuffsToRemove from the last UniqueCanActivate. Example: debuffs with
        /// Duration/DurationLeft of 5/4.5 and 3/1 have elapsed 0.5 and 2, so the first factor is
        /// min(2, 1) = 1 and the longest remaining is 4.5, which returns 1 * 4.5 * 0.5 = 2.25. An
        /// empty list returns 0.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float biggestDurationRatio = 0.0f;
            float biggestDuration = 0.0f;
            float value;
            foreach (Buff buff in BuffsToRemove)
            {
                value = buff.Duration - buff.DurationLeft;
                if (value > biggestDurationRatio) biggestDurationRatio = value;
                if (buff.DurationLeft > biggestDuration) biggestDuration = buff.DurationLeft;
            }

            return (float)Math.Pow(Math.Min(biggestDurationRatio, 1.0f),
                ai.OneMinusPiloting) * biggestDuration * 0.5f;
        }
        public override Ability Clone()
        {
            return new SageBreak(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, ID);
        }
    }
}
