/*
 * A chain laser: the first enemy hit takes full damage, then the strike jumps to a further enemy
 * that has not been hit yet and is in line of sight, within a shrinking radius. Each jump
 * multiplies RemainingRatio by Gain, so damage, reach and line width fall off along the chain. On
 * the owning client OnEnemyHit searches and recurses through the chain, recording targets in
 * ActualHits, and WriteUniqueActivationData sends that list. On other clients ReadActivationPacket
 * resets the chain state so the same hits replay in order without any search. Misses draw a
 * straight beam along the owner's facing, and an AI score estimates value from the nearby enemy
 * count and the distance to the target.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.LaserAbilities {
    public class SteppingEnergy : LaserAbility {    
        public float Gain;
        public float Damage;

        /// <summary>
        /// Targets hit in the current chain, in hit order; it excludes repeats from each new search
        /// and becomes the hit list sent over the network.
        /// </summary>
        public List<ushort> ActualHits;
        /// <summary>
        /// Fraction of full strength left for the next link; it starts at 1 on each activation and
        /// is multiplied by Gain after each jump.
        /// </summary>
        public float RemainingRatio;
        /// <summary>
        /// Entity the next link starts from: the owner at activation, then each hit target in turn.
        /// </summary>
        public ushort PreviousPositionUID;
        public Color Tint;

        // AI-related
        public bool SuccessfullHit;

        /// <summary>
        /// Scratch list handed to SortEnemyHitsByDistance.
        /// </summary>
        private List<float> Distances;

        public SteppingEnergy(string name,
            AbilityType type,
            AbilityAlignment alignment,
            float length,
            float width,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float gain,
            float damage,
            Color tint)

            : base(name, type, alignment, length, width, 0, 1, 0, 0, 0, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload) {
            // The base call fixes the hit flags to a single target and enemies only; any further
            // targets come from the chaining in OnEnemyHit.
            Gain = gain;
            Damage = damage;
            Tint = tint;

            IsAEAbility = true;
        }

        private SteppingEnergy(string name,
            AbilityType type,
            AbilityAlignment alignment,
            float length,
            float width,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float globalCooldown,
            ushort id,
            float gain,
            float damage,
            Color tint)

            : base(name, type, alignment, length, width, 0, 1, 0, 0, 0, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id) {

            Gain = gain;
            Damage = damage;
            Tint = tint;

            ActualHits = new List<ushort>();

            Distances = new List<float>();

        }

        public override void Activate() {
            PreviousPositionUID = OwnerUID;	//make sure at the start of the activation, things are un-hit.
            RemainingRatio = 1f;

            // ActualHits is checked after base.Activate, so the hits recorded while it runs decide
            // whether the miss effects play.
            base.Activate();

            Entity owner = ClientManager.EByID[OwnerUID];
            ParticleCreator.Burst(owner.Position2D, Vector2.Zero, BurstDataManager.E_LaserHit, Tint, Width * 1.5f, 1f, 1);

            if (ActualHits.Count == 0) {
                DoMissMedia();
            }

            // Cleared after the miss check so the next activation starts with an empty chain.
            ActualHits.Clear();
        }

        public override void ActivateRemote(float latency) {
            Entity owner = ClientManager.EByID[OwnerUID];
            ParticleCreator.Burst(owner.Position2D, Vector2.Zero, BurstDataManager.E_LaserHit, Tint, Width * 1.5f, 1f, 1);

            // If the server says we didn't hit anything, then play the miss effects.
            if (!SuccessfullHit) {
                DoMissMedia();

            }

        }

        private void DoMissMedia() {
            Entity owner = ClientManager.EByID[OwnerUID];

            // The miss end point is the owner's position plus its facing times CollisionLength,
            // with no target involved.
            Vector2 collisionPoint = owner.Position2D + owner.SimulationState.FaceDirection * CollisionLength;

            // Somebody missed
            LineBatch.AddDoubleLine(owner.Position2D, collisionPoint, Width * RemainingRatio, 0.3f, Tint, LineDataManager.Electrical);
            ParticleCreator.Burst(owner.Position2D, collisionPoint - owner.Position2D, BurstDataManager.L_Electrical, Tint, Width * RemainingRatio, 1f, 0, RemainingRatio);
            ParticleCreator.Burst(collisionPoint, Vector2.Zero, BurstDataManager.E_LaserHit, Tint, Width * 1.5f, 1f, 1);

            AudioManager.PlaySoundOnRay(SBType.Shot, "lightning", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint);

        }

        public override void OnEnemyHit(ushort entityUID) {
            // Check for more enemies that we haven't shot yet
            if (ClientManager.EByID[OwnerUID].IsLocal == 1) {
                // Only the locally owned instance searches for further targets. The entity is
                // recorded before the search so the filter below excludes it as well.
                ActualHits.Add(entityUID);
                Entity previous = ClientManager.EByID[PreviousPositionUID];
                Entity hit = ClientManager.EByID[entityUID];

                DoCommonHitLogic(previous, hit);

                PreviousPositionUID = entityUID;

                // HitEnemyEntityUIDs is reused as the buffer for the search results, so it is
                // emptied before GetEnemyCircleCollisions fills it.
                HitEnemyEntityUIDs.Clear();

                ClientManager.GetEnemyCircleCollisions(this, hit.Position2D, Length * RemainingRatio);

                FilterOutWObjectHitsSmart(HitEnemyEntityUIDs);

                // remove all previously hit entities
                for (int i = HitEnemyEntityUIDs.Count - 1; i >= 0; i--) {
                    // The loop walks backward so RemoveAt never shifts an entry that has not been
                    // checked yet. Because every entity already in ActualHits is dropped, each
                    // entity is hit at most once per chain, and the recursion ends when no
                    // candidates are left.
                    if (ActualHits.Contains(HitEnemyEntityUIDs[i])) {
                        HitEnemyEntityUIDs.RemoveAt(i);
                    }
                }

                // only keep actual LOS hits
                FilterHitsByLOS(HitEnemyEntityUIDs, ClientManager.EByID[OwnerUID].Faction.Type, hit.Position2D, MathUtil.Epsilon, ObstructType.Laser);

                // The chain continues only while candidates remain; otherwise the recursion
                // unwinds.
                if (HitEnemyEntityUIDs.Count > 0) {
                    ActivationPosition = hit.Position2D;

                    // After sorting, the entry at index 0 becomes the next target.
                    SortEnemyHitsByDistance(Distances);

                    // The ratio shrinks before the recursive call, so the next link deals Damage ×
                    // ratio and searches Length × ratio. Example with Gain 0.6, Damage 50 and
                    // Length 400: link one deals 50 and searches 400, link two deals 30 and
                    // searches 240, link three deals 18 and searches 144.
                    RemainingRatio *= Gain;

                    TotalHits++;
                    OnEnemyHit(HitEnemyEntityUIDs[0]); // cause this isn't called after Continue is already called (even if this is an override)

                }
                
            }
            // Clients
            else {
                // The non-owner path does no search, because the target order comes from the
                // activation packet. It applies the same ratio update, so damage and line widths
                // match the owner's chain.
                Entity previous = ClientManager.EByID[PreviousPositionUID];
                Entity hit = ClientManager.EByID[entityUID];

                DoCommonHitLogic(previous, hit);

                PreviousPositionUID = entityUID;
                RemainingRatio *= Gain;

            }
        }

        private void DoCommonHitLogic(Entity previous, Entity hit) {
            // Line width, and the damage of Damage × RemainingRatio below, both shrink along the
            // chain. The hit direction points from the hit entity back toward the previous link.
            float scale = Width * RemainingRatio;

            // hit the current enemy
            hit.DealDirectDamage(this, Damage * RemainingRatio, OwnerUID, previous.Position2D - hit.Position2D);            
            LineBatch.AddDoubleAttachedLine(previous, hit, scale, 0.3f, Tint, LineDataManager.Electrical);

            // Hit media
            LineBatch.AddDoubleAttachedLine(previous, hit, scale * GlobalCooldownMedium, 0.3f, Tint, LineDataManager.Zap);
            LineBatch.AddDoubleAttachedLine(previous, hit, scale * 0.5f, 0.3f, Tint, LineDataManager.Electrical, GlobalCooldownLong, 2f);

            AudioManager.PlaySoundOnRay(SBType.Shot, "lightning", previous.Position2D, hit.Position2D);

        }
        
        public override void WriteUniqueActivationData() {
            // Written first. ReadActivationPacket reads the fields in the same order: length, hit
            // packet, then the success flag.
            NetManager.WriteAsHalfSingle(CollisionLength);
            // ActualHits is copied into the hit buffer so WriteOnActivateHitPacket sends the whole
            // chain in hit order, not just the last search result.
            HitEnemyEntityUIDs.Clear();
            for (int i = 0; i < ActualHits.Count; i++) {
                HitEnemyEntityUIDs.Add(ActualHits[i]);

            }

            // UIDs are already there!
            WriteOnActivateHitPacket();

            // Write this at the end because the UIDs are already taken care of. 
            NetManager.Writer.Write(ActualHits.Count > 0);

        }

        public override void ReadActivationPacket() {
            CollisionLength = NetManager.ReadHalfSingle();

            // The chain state is reset before ReadHitPacket so the replayed hits start from the
            // owner at full strength.
            PreviousPositionUID = OwnerUID; 
            RemainingRatio = 1f;

            ReadHitPacket();

            // Stored for ActivateRemote, which plays the miss effects when this flag is false.
            SuccessfullHit = NetManager.Reader.ReadBoolean();

        }
        
        #region IS FOR AI PURPOSES ONLY

        public override float ShouldActivateUniqueLogic(AIShip ai) {
            float total = 0f;

            // Scores only when the AI is aggressive and has a target. The score is base score ×
            // enemy count within 2 × Length × max(0, 1 − distance / Length) × 0.3. Example with
            // base 1, three enemies, distance 250 and Length 500: 1 × 3 × 0.5 × 0.3 = 0.45.
            if (ai.ActiveStrategy == AIStrategy.Aggressive && ai.TargetUID != 0) {
                // Clearing before the search keeps stale entries out of the count; clearing again
                // afterward leaves the hit lists empty once the estimate is done.
                ClearHitLists();

                // Since we get the amount of hits first, this will be an overestimate for a good amount of distances
                ClientManager.GetEnemyCircleCollisions(this, ClientManager.EByID[OwnerUID].Position2D, Length * 2f);
                
                // though an estimate to start it out isn't bad
                total = base.ShouldActivateUniqueLogic(ai) * HitEnemyEntityUIDs.Count * Math.Max(0, (1f - ai.DistanceToTarget / Length)) * 0.3f;

                ClearHitLists();

            }

            return total;

        }

        #endregion

        /// <summary>
        /// Goes through the private constructor so GlobalCooldown and ID carry over and the hit
        /// lists are allocated.
        /// </summary>
        public override Ability Clone() {
            return new SteppingEnergy(Name,
                Type,
                Alignment,
                Length,
                Width,
                Cooldown,
                EnergyCost,
                HeatCost,
                ShieldCost,
                HullCost,
                MaxPayload,
                GlobalCooldown,
                ID,
                Gain,
                Damage,
                Tint);

        }

    }

}
