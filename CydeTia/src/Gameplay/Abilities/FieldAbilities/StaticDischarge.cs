/*
 * An area laser ability that strikes every enemy within Radius of the owner that has laser line of
 * sight. UniqueCanActivate gathers those targets and refuses activation, with an error message,
 * when there are none. Activate caps the target count at MaxHitEffectiveness in NumHits. Each
 * target's damage and beam width scale with NumHits, so more targets make every strike stronger up
 * to the cap. NumHits travels in the activation packet so that remote clients draw the same beams,
 * and CommonActivate shows a crosshair whose opacity follows the hit ratio.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Items;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class StaticDischarge : Ability
    {
        /// <summary>
        /// Colour of the beam lines drawn to each target.
        /// </summary>
        public static readonly Color Tint = new Color(140, 235, 255, 255);

        public float Radius;
        public float DamagePerHit;
        public int MaxHitEffectiveness;
        public float WidthPerHit;
        public byte NumHits;

        public StaticDischarge(string name, AbilityType type, AbilityAlignment alignment, float radius, float damagePerHit, int maxHitEffectiveness, float widthPerHit,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Radius = radius;
            DamagePerHit = damagePerHit;
            MaxHitEffectiveness = maxHitEffectiveness;
            WidthPerHit = widthPerHit;

            IsAEAbility = true;
            IsLaserAbility = true;
        }
        private StaticDischarge(string name, AbilityType type, AbilityAlignment alignment, float radius, float damagePerHit, int maxHitEffectiveness, float widthPerHit, 
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Radius = radius;
            DamagePerHit = damagePerHit;
            MaxHitEffectiveness = maxHitEffectiveness;
            WidthPerHit = widthPerHit;
        }
        

        public override bool UniqueCanActivate()
        {
            // Clears the lists first so that hits left over from an earlier check are never
            // counted.
            ClearHitLists();

            Entity owner = ClientManager.EByID[OwnerUID];

            ClientManager.GetEnemyCircleCollisions(this, owner.Position2D, Radius, true, true);
            // Drops gathered enemies that are blocked for lasers, checked from the owner's
            // position.
            FilterHitsByLOS(HitEnemyEntityUIDs, owner.Faction.Type, owner.Position2D, 1f, ObstructType.Laser);

            if (HitEnemyEntityUIDs.Count > 0)
                return true;

            if (CanAddErrorMessage())
                AddErrorMessage(GUI.ErrorMessage.AbilityNoTargetsFound);

            return false;
        }

        public override void Activate()
        {
            // Caps the count at MaxHitEffectiveness; for example, 5 targets with a cap of 3 give
            // NumHits 3. NumHits must be set before DoLocalHitLogic, because OnEnemyHit reads it.
            NumHits = (byte)Math.Min(HitEnemyEntityUIDs.Count, MaxHitEffectiveness);

            DoLocalHitLogic();

            base.Activate();

            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote clients get NumHits from ReadActivationPacket, so CommonActivate sees the
            // sender's value.
            base.ActivateRemote(latency);

            CommonActivate();
        }

        private void CommonActivate()
        {
            float duration = 1f;

            // A node at the activation position that lives for `duration` seconds carries the
            // crosshair model.
            IANode node = ClientManager.AddIANode(ActivationPosition, Vector2.Zero, Vector2.Zero, 1f, duration);

            ClientManager.AddAttachedModel(node, SimpleModelManager.CrossHair,
            DrawUtil.SetAlpha(ClientManager.EByID[OwnerUID].Faction.BrightTint, (float)Math.Sqrt(Math.Min(1f, (float)NumHits / (float)MaxHitEffectiveness))), BlendType.Additive, duration,
            Radius, Radius, 1f, 1f, 0, 1f, 0, 0, 0, 0, ((float)Math.PI) / (duration * 60f), 0, 0, false, .35f);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity entity = ClientManager.EByID[entityUID];
            Entity owner = ClientManager.EByID[OwnerUID];

            // Beam width grows with NumHits. For example, 3 hits × WidthPerHit 2 give width 6.
            LineBatch.AddAttachedLine(owner, entity, NumHits * WidthPerHit, .275f, Tint, LineDataManager.BebopBeam, 1f);

            // The ratio drives both the sound's volume argument and its power ratio; locally it
            // never exceeds 1 because of the cap.
            float powerRatio = ((float)NumHits / (float)MaxHitEffectiveness);
            AudioManager.PlaySoundOnRay(SBType.Shot, SoundCueNamesV2.staticDischarge, owner.Position2D, entity.Position2D, powerRatio).SetPowerRatio(powerRatio);

            // Each target takes DamagePerHit × NumHits. For example, 20 × 3 = 60.
            entity.DealDirectDamage(this, DamagePerHit * NumHits, OwnerUID, ActivationPosition - entity.Position2D);
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            // NumHits is written as a single byte between the position and the hits, and is read
            // back in the same order.
            NetManager.Writer.Write(NumHits);

            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            NumHits = NetManager.Reader.ReadByte();

            ReadHitPacket();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float result = 0;

            // Converts the AI ship's energy pool and effective regen into a cost-weighted value
            // using the equipment stat costs, then scales it by 0.0002.
            float energyCostEquivalent = (EquipmentManager.StatCosts[StatType.Energy][SubStatType.Max] * ai.Statistics.Energy.Max +
                    EquipmentManager.StatCosts[StatType.Energy][SubStatType.Regen] * ai.Statistics.Energy.Regen * ai.Statistics.Energy.RegenMultiplier) * .0002f;

            // Uses the hit list as it was left by the last fill. For example, 3 hits with an
            // equivalent of 2 score 3 × 2 × 0.5 = 3. The result is not clamped.
            result = HitEnemyEntityUIDs.Count * energyCostEquivalent * .5f;

            return result * ai.ManueverResponseMultiplier();
        }

        public override Ability Clone()
        {
            return new StaticDischarge(Name, Type, Alignment, Radius, DamagePerHit, MaxHitEffectiveness, WidthPerHit,
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
}
