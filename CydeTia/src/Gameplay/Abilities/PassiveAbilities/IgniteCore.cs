/*
 * Passive ability that turns kills by its local owner into explosions that damage nearby enemies.
 * OnDeath records each qualifying kill in four parallel lists (position, radius, damage, hit
 * UIDs), deals the damage at once on the killer's client and calls TryActivate. Activation sends
 * all pending entries in one packet, and CommonActivate plays effects for every entry, locally or
 * after a remote client has read them, then clears the lists. The lists and CurrentPacketIndex are
 * shared state, so entries must stay index-aligned until that clear.
 */
using System;
using System.Collections.Generic;

using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Networking;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs.BaseTypes;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities {
   
   /// <summary>
   /// When the owner kills an entity, the corpse explodes and damages nearby enemies in proportion to the
   /// dead entity's maximum shield and hull.
   /// </summary>
   public class IgniteCore : Ability {
      /// <summary>
      /// Exponent applied to the dead entity's bounding radius, so explosion size grows more slowly
      /// than the entity.
      /// </summary>
      public const float BoundSphereRadiusPower = 0.8f;

      public float ExplosionRadiusMultiplier;

      public float ExplosionDamageRatio;

      private List<Vector2> ActivationPositions;
      private List<float> Radii;
      private List<float> Damages;
      /// <summary>
      /// One list of hit enemy UIDs per pending explosion, at the same index as its position,
      /// radius and damage.
      /// </summary>
      private List<List<ushort>> HitUIDs;
      /// <summary>
      /// Entry being serialized; WriteOnActivateHitPacket reads it, so WriteUniqueActivationData
      /// sets it before each call.
      /// </summary>
      private int CurrentPacketIndex;

      public IgniteCore(string name, AbilityType type, AbilityAlignment alignment,
         float cooldown, float energyCost, float heatCost, float shieldCost,
         float hullCost, byte payload, float explosionRadiusMultiplier, float explosionDamageRatio) :
         base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload) {

         ExplosionRadiusMultiplier = explosionRadiusMultiplier;
         ExplosionDamageRatio = explosionDamageRatio;

         IsAEAbility = true;

         ActivationPositions = new List<Vector2>();
         Radii = new List<float>();
         Damages = new List<float>();
         HitUIDs = new List<List<ushort>>();
      }

      protected IgniteCore(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte payload, float globalCooldown, ushort id, float explosionRadiusMultiplier, float explosionDamageRatio) :
         base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id) {

         ExplosionRadiusMultiplier = explosionRadiusMultiplier;
         ExplosionDamageRatio = explosionDamageRatio;

         DoActivationCostLogic = false;
         ForceCanActivate = true;

         // Only instances built here, as Clone does, subscribe to deaths; the public constructor
         // leaves the template unsubscribed.
         EventManager.OnDeath += OnDeath;

         ActivationPositions = new List<Vector2>();
         Radii = new List<float>();
         Damages = new List<float>();
         HitUIDs = new List<List<ushort>>();
      }

      public override void Activate() {
         WriteActivationPacket();
         CommonActivate();
      }

      public override void ActivateRemote(float latency) {
         CommonActivate();
      }

      /// <summary>
      /// Plays visual and audio effects for every pending explosion; it deals no damage, which
      /// OnDeath already did on the killer's client.
      /// </summary>
      private void CommonActivate() {
         Entity owner = ClientManager.EByID[OwnerUID];
         Color tint = owner.Faction.BrightTint;

         for (int i = 0; i < ActivationPositions.Count; i++) {
            IANode indicator = ClientManager.AddIANode(ActivationPositions[i], Vector2.Zero, Vector2.Zero, Radii[i], 1f);

            ParticleCreator.Burst(
               ActivationPositions[i], Vector2.Zero, BurstDataManager.E_HeatWaveNoTint, tint, Radii[i], 1f, 0, 0.3333f, false);

            int count = 9;
            for (int j = 0; j < count; j++) {
               // The nine rings get staggered values: with an indicator lifetime of 1, ring 1 gets
               // 0.9 × 1/9 × 2 = 0.2 and ring 9 gets 1.8; the power of 1.0 leaves the fraction
               // unchanged.
               ClientManager.AddAnimatedSprite(
                  "sageCircle", AnimationType.Stop, BlendType.Additive, tint, (byte)200, ref TDManager.AlphaRotationZero,
                  0.1f, ref TDManager.ScaleAlphaRotationZero, (indicator.Lifetime - 0.1f) * (float)Math.Pow((float)(j + 1) / count, 1.0) * 2f,
                  0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, indicator);
            }

            AudioManager.PlaySound3D(SBType.Ability, "igniteCore", ActivationPositions[i]);
         }

         // Clearing all four lists together keeps them aligned and stops the same explosions from
         // replaying on the next activation.
         ActivationPositions.Clear();
         Damages.Clear();
         Radii.Clear();
         HitUIDs.Clear();

         ClearHitLists();
      }

      public override void UpdateRemoteAbilityLogic() {
         // Remote copies only count the cooldown down and flag readiness once it reaches zero or
         // below.
         CooldownRemaining -= ClientManager.ElapsedGameTimeSeconds;
         IsReady = CooldownRemaining <= 0 ? (byte)1 : (byte)0;
      }

      /// <summary>
      /// When an entity killed by the local owner dies, records an explosion at its position and deals a proportion
      /// of its maximum shield and hull as damage to enemies in range.
      /// </summary>
      public bool OnDeath(Entity dead, Entity killer) {
         // Accepts only non-super, non-WObject deaths whose killer is the owner, and only on the
         // client where that killer is local.
         if (!dead.IsSuperEntity && killer.UID == OwnerUID 
            && dead.GetArchetype() != Archetype.WObject && killer.IsLocal == 1) {

            // For a bounding radius of 100, 100^0.8 ≈ 39.8, and a multiplier of 2 gives a radius
            // of about 79.6.
            float radius = (float)Math.Pow(dead.BoundingSphere.Radius, BoundSphereRadiusPower) * ExplosionRadiusMultiplier;
            ActivationPositions.Add(dead.Position2D);
            Radii.Add(radius);
            // Damage comes from maximum, not current, shield and hull: (500 + 1500) × 0.1 = 200.
            Damages.Add((dead.Statistics.Shield.AbsoluteMax + dead.Statistics.Hull.AbsoluteMax) * ExplosionDamageRatio);

            ClientManager.GetEnemyCircleCollisions(this, dead.Position2D, radius, true, true);

            // The hits gathered in HitEnemyEntityUIDs are copied for this entry, and the shared
            // list is cleared so the next death starts empty.
            HitUIDs.Add(CloneEnemyHitUIDs());
            HitEnemyEntityUIDs.Clear();

            DoSpecialLocalHitLogic(ActivationPositions.Count - 1);

            TryActivate(false);
         }

         return false;
      }

      private void DoSpecialLocalHitLogic(int index) {
         List<ushort> uids = HitUIDs[index];
         float damage = Damages[index];
         Vector2 position = ActivationPositions[index];
         for (int i = 0; i < uids.Count; i++) {
            Entity enemy = ClientManager.EByID[uids[i]];
            // The hit direction points from the enemy toward the explosion centre.
            enemy.DealDirectDamage(this, damage, OwnerUID, position - enemy.Position2D, true);
         }
      }

      private List<ushort> CloneEnemyHitUIDs() {
         List<ushort> clone = new List<ushort>(HitEnemyEntityUIDs.Count);
         for (int i = 0; i < HitEnemyEntityUIDs.Count; i++) {
            clone.Add(HitEnemyEntityUIDs[i]);
         }

         return clone;
      }

      public override void OnEnemyHit(ushort entityUID) {
         Entity enemy = ClientManager.EByID[entityUID];
         // Uses the most recently recorded explosion, so an entry must have been added before the
         // hit is reported.
         enemy.DealDirectDamage(this, Damages[Damages.Count - 1],
            OwnerUID, ActivationPositions[ActivationPositions.Count - 1] - enemy.Position2D, true);
      }

      public override void WriteUniqueActivationData() {
         // The entry count goes out as one byte ahead of the entries, and ReadActivationPacket
         // reads it first to know how many ReadHitPacket calls follow.
         NetManager.Writer.Write((byte)ActivationPositions.Count);

         CurrentPacketIndex = 0;
         for (int i = 0; i < ActivationPositions.Count; i++) {
            WriteOnActivateHitPacket();
            CurrentPacketIndex++;
         }
      }

      public override void ReadActivationPacket() {
         byte count = NetManager.Reader.ReadByte();

         for (int i = 0; i < count; i++) {
            ReadHitPacket();
         }
      }

      public override void WriteOnActivateHitPacket() {
         // Position, radius and damage are sent at half precision, so remote values are close
         // approximations, not exact.
         NetManager.WriteAsHalfVector2(ActivationPositions[CurrentPacketIndex]);
         NetManager.WriteAsHalfSingle(Radii[CurrentPacketIndex]);
         NetManager.WriteAsHalfSingle(Damages[CurrentPacketIndex]);

         // Points the shared hit list at this entry's UIDs so the base call works on this entry's
         // hits.
         HitEnemyEntityUIDs = HitUIDs[CurrentPacketIndex];

         base.WriteOnActivateHitPacket();
      }

      public override void ReadHitPacket() {
         // Fields are read in the order WriteOnActivateHitPacket writes them; changing one side
         // alone breaks the packet.
         ActivationPositions.Add(NetManager.ReadHalfVector2());
         Radii.Add(NetManager.ReadHalfSingle());
         Damages.Add(NetManager.ReadHalfSingle());

         base.ReadHitPacket();
      }

      public override Ability Clone() {
         return new IgniteCore(
            Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
            GlobalCooldown, ID, ExplosionRadiusMultiplier, ExplosionDamageRatio);
      }

      public override void Dispose() {
         EventManager.OnDeath -= OnDeath;

         base.Dispose();
      }
   }
}
