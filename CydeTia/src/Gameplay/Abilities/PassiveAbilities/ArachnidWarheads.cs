/*
 * Passive that reacts when the owner's rocket abilities deal direct damage to a movable entity.
 * The damage sets EffectiveDuration, which scales an F_Arachnid buff on the struck entity. On the
 * owner's local client it also scales G_Arachnid links between enemies gathered in a circle around
 * that entity. The links are applied in OnEnemyHit and sent with EffectiveDuration in the hit
 * packet, which ReadHitPacket unpacks. Only the id-taking constructor used by Clone subscribes to
 * OnDealDirectDamage, and Dispose removes that subscription.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ArachnidWarheads : Ability
    {
        public float Range;
        public float FDuration;
        public float GDuration;
        public float DamagePerDuration;
        /// <summary>
        /// Holds 1 / DamagePerDuration; only the id-taking constructor sets it.
        /// </summary>
        private float DamagePerDurRecip;

        private float EffectiveDuration;
        /// <summary>
        /// Game time of the last area effect, so that rocket hits arriving at the same game time
        /// trigger the area effect only once.
        /// </summary>
        private float TimeOfLastEffect;

        public ArachnidWarheads(string name, float range, float fDuration, float gDuration, float damagePerDuration) : 
            base(name, AbilityType.Trigger, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0)
        {
            this.Range = range;
            this.FDuration = fDuration;
            this.GDuration = gDuration;
            this.DamagePerDuration = damagePerDuration;
        }
        protected ArachnidWarheads(string name, float range, float fDuration, float gDuration, float damagePerDuration, ushort id) :
            base(name, AbilityType.Trigger, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0, id)
        {
            this.Range = range;
            this.FDuration = fDuration;
            this.GDuration = gDuration;
            this.DamagePerDuration = damagePerDuration;
            this.DamagePerDurRecip = 1.0f / this.DamagePerDuration;

            EventManager.OnDealDirectDamage += OnDealDirectDamage;
        }

        /// <summary>
        /// Links the given enemy with every other entry in HitEnemyEntityUIDs in both directions,
        /// packaging each pair's two buffs together. With hits A, B, C and entityUID A, A and B get
        /// mutual buffs, then A and C do; the entry equal to A is skipped.
        /// </summary>
        public override void OnEnemyHit(ushort entityUID)
        {
            float gDuration = (this.EffectiveDuration * this.GDuration) - EstimatedLatency;
            for (int i = 0; i < this.HitEnemyEntityUIDs.Count; i++)
            {
                if (entityUID != this.HitEnemyEntityUIDs[i])
                {
                    BuffManager.BeginPackage();
                    BuffManager.G_Arachnid.Apply(entityUID, this.HitEnemyEntityUIDs[i], gDuration, 0, 0);
                    BuffManager.G_Arachnid.Apply(this.HitEnemyEntityUIDs[i], entityUID, gDuration, 0, 0);
                    BuffManager.EndPackage();
                }
            }
        }

        public override void WriteOnActivateHitPacket()
        {
            // The write order must match ReadHitPacket: duration, then the hit list, then the base
            // data.
            NetManager.Writer.WriteAsHalfSingle(this.EffectiveDuration);
            WriteHitEnemyEntityUIDs();
            base.WriteOnActivateHitPacket();
        }
        public override void ReadHitPacket()
        {
            this.EffectiveDuration = NetManager.Reader.ReadHalfSingle();
            ReadHitEnemyEntityUIDs();
            // Entities that no longer exist locally are dropped before the base handling runs.
            FilterOutNonExistent(HitEnemyEntityUIDs);
            base.ReadHitPacket();

            // Both hit lists and the pending hits are emptied once the packet has been processed.
            ClearHitLists();
            PendingEntityHits.Clear();
        }

        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (dealerUID == OwnerUID && ability != null && ability.IsRocketAbility)
            {
                Entity recieverEntity = ClientManager.EByID[recieverUID];
                if (recieverEntity.IsImmovable)
                {
                    return;
                }
                
                // Example: damage 60 with DamagePerDuration 120 gives 0.5. With FDuration 4, the F
                // buff then lasts 2 seconds minus EstimatedLatency.
                EffectiveDuration = damage * DamagePerDurRecip;
                if (ClientManager.EByID[OwnerUID].IsLocal == 1 && this.TimeOfLastEffect != ClientManager.TotalElapsedGameTimeSeconds)
                {
                    ClientManager.GetEnemyCircleCollisions(this, recieverEntity.Position2D, Range, true, false);
                    // At least two enemies in the circle are needed to form a pair.
                    if (this.HitEnemyEntityUIDs.Count > 1)
                    {
                        this.DoLocalHitLogic();
                        this.WriteTickHitPacket();
                        this.TimeOfLastEffect = ClientManager.TotalElapsedGameTimeSeconds;
                    }
                    // Cleared whether or not an effect fired, so the circle query's results don't
                    // carry over to the next hit.
                    this.ClearHitLists();
                }

                // Applied on every client that handles the damage event, not only on the owner's
                // local client.
                float fDuration = (EffectiveDuration * FDuration) - EstimatedLatency;
                BuffManager.F_Arachnid.Apply(OwnerUID, recieverUID, fDuration, 0, 0);
            }
        }

        public override Ability Clone()
        {
            return new ArachnidWarheads(Name, Range, FDuration, GDuration, DamagePerDuration, ID);
        }
        public override void Dispose()
        {
            base.Dispose();

            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
        }
    }
}
