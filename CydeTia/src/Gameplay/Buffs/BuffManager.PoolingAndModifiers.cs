/*
 * Runs the pooling and event-collection side of the static BuffManager, plus a library of small
 * buff callbacks. Each Update moves buffs through two queues, so a buff queued for repooling goes
 * back to BuffPool one Update later. The Begin/End pairs subscribe a handler to an EventManager
 * event, collect the buffs raised in between, then unsubscribe. EndSynchedUnapply also writes the
 * collected buffs to NetManager.Writer. The rest are constructors for each buff subtype and
 * modifiers that scale damage, healing, stat changes, cooldowns or costs, mostly through a ref
 * amount that is also returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Gameplay.Abilities.ConeAbilities;
using CydeTia.Gameplay.Abilities;
using System.Runtime;
using CydeTia.Util;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;

namespace CydeTia.Gameplay.Buffs {
    public static partial class BuffManager {

        #region Debug

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method, including evaluation of their
        /// arguments, are removed from non-DEBUG builds. Whatever validBuff returns for each buff
        /// is ignored.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DisplayBuffs(InstanceBool<Buff> validBuff) {
            Buff buff;
            for (int i = 0; i < BuffManager.Buffs.Count; i++) {
                buff = BuffManager.Buffs[i];
                validBuff(buff);
            }
        }
        #endregion

        /// <summary>
        /// Two-stage delay: RepoolBuffer2 is drained first, then RepoolBuffer is moved into it. A
        /// buff queued before Update N is repooled only at Update N+1. Swapping the two loops would
        /// repool it in the same call.
        /// </summary>
        public static void Update() {
            while (RepoolBuffer2.Count > 0) {
                BuffPool.Repool(RepoolBuffer2.Dequeue());
            }
            while (RepoolBuffer.Count > 0) {
                RepoolBuffer2.Enqueue(RepoolBuffer.Dequeue());
            }
        }

        /// <summary>
        /// Every buff applied while subscribed is appended to BuffsToPackage. Calling this twice
        /// before EndPackage adds the handler twice, so each applied buff would be appended twice.
        /// </summary>
        public static void BeginPackage() {
            EventManager.OnBuffApply += OnBuffApplyPackage;
        }
        public static void EndPackage() {
            EventManager.OnBuffApply -= OnBuffApplyPackage;
            // The handler is removed before a package is taken from BuffPackagePool, so buffs
            // applied from here on are not collected.
            MostRecentBuffPackage = BuffPackagePool.Unpool();
        }
        private static void OnBuffApplyPackage(Buff buff) {
            BuffsToPackage.Add(buff);
        }

        public static void BeginSynchedUnapply() {
            // This returns early unless ShouldWritePackets is exactly 1. EndSynchedUnapply makes
            // the same check, so subscribe and unsubscribe stay balanced only if that value does
            // not change between the two calls.
            if (NetManager.ShouldWritePackets != 1) {
                return;
            }
            EventManager.OnBuffUnapply += OnBuffUnapplySynch;
        }
        public static void EndSynchedUnapply() {
            if (NetManager.ShouldWritePackets != 1) {
                return;
            }
            EventManager.OnBuffUnapply -= OnBuffUnapplySynch;
            // Nothing is written when no buff was recorded. Otherwise the packet is byte 37, then
            // a ushort count, then for each buff its OwnerUID, EffectedEntityUID, ID and recorded
            // remaining duration. The count is cast to ushort, so more than 65535 entries would
            // wrap.
            if (BuffsToSynchUnapply.Count > 0) {
                NetManager.Writer.Write((byte)37);
                NetManager.Writer.Write((ushort)BuffsToSynchUnapply.Count);

                // BuffsToSynchUnapply and BuffsToSynchUnapplyDurations are parallel lists, so
                // index i in one matches index i in the other.
                for (int i = 0; i < BuffsToSynchUnapply.Count; i++) {
                    Buff buff = BuffsToSynchUnapply[i];
                    NetManager.Writer.Write(buff.OwnerUID);
                    NetManager.Writer.Write(buff.EffectedEntityUID);
                    NetManager.Writer.Write(buff.ID);
                    NetManager.Writer.Write(BuffsToSynchUnapplyDurations[i]);
                }
            }
            // Both lists are cleared together, which keeps their indices aligned for the next
            // Begin/End pair.
            BuffsToSynchUnapply.Clear();
            BuffsToSynchUnapplyDurations.Clear();
        }

        private static void OnBuffUnapplySynch(Buff buff) {
            // Only buffs removed with more than NetManager.DurationThreshold left are recorded.
            // DurationLeft is copied at the moment of unapply, so later changes to the buff do not
            // affect the written value.
            if (buff.DurationLeft > NetManager.DurationThreshold) {
                BuffsToSynchUnapply.Add(buff);
                BuffsToSynchUnapplyDurations.Add(buff.DurationLeft);
            }
        }


        /// <summary>
        /// Runs in the opposite order to Update: pending buffs are moved into RepoolBuffer2 first
        /// and then all drained. Everything waiting is repooled now, with no one-Update delay. The
        /// method then clears MostRecentBuffPackage and BuffBindAbility.Stack.
        /// </summary>
        public static void FlushRepoolBuffers() {
            while (RepoolBuffer.Count > 0) {
                RepoolBuffer2.Enqueue(RepoolBuffer.Dequeue());
            }
            while (RepoolBuffer2.Count > 0) {
                BuffPool.Repool(RepoolBuffer2.Dequeue());
            }
            MostRecentBuffPackage = null;
            BuffBindAbility.Stack.Clear();
        }
        /// <summary>
        /// Applies V_ValkarosPuppet with the entity as both owner and target and a duration of
        /// float.MaxValue. It creates a node at position and attaches lines, a model, a burst and a
        /// sound. The buff is returned so the caller holds the only handle to it.
        /// </summary>
        public static Buff DoValkarosPuppet(Entity e, Vector2 position) {
            Buff valkPuppet = V_ValkarosPuppet.Apply(e.UID, e.UID, float.MaxValue, 0, 0);
            IANode node = ClientManager.AddIANode(position, Vector2.Zero, Vector2.Zero, 1, float.MaxValue);
            // Line radii come from half the bounding radius. For a bounding radius of 30, radius
            // is 15, giving lines of about 10, 17.25 and 15.
            float radius = e.BoundingSphere.Radius * 0.5f;
            Color purpCol = new Color(255, 30, 20, 255);
            LineBatch.AddAttachedLine(valkPuppet, node, radius * (0.6666f), float.MaxValue, purpCol, LineDataManager.Electrical, (-1), 1, 1, true);
            LineBatch.AddAttachedLine(valkPuppet, node, radius * (1.15f), float.MaxValue, purpCol, LineDataManager.Zap, (-1.5f), 2, 1, true);
            LineBatch.AddAttachedLine(valkPuppet, node, radius, float.MaxValue, purpCol, LineDataManager.Pulse, (-1.5f), 2, 1, true);

            // The model scale is 200 times the full bounding radius, so a radius of 30 gives 6000
            // on both scaled axes.
            float radiusScale = 200f * e.BoundingSphere.Radius;
            ClientManager.AddAttachedModel(valkPuppet, SimpleModelManager.AimCylinder, purpCol, BlendType.Additive, float.MaxValue, radiusScale, radiusScale, 1, 1, 0, 1f, 0, 0, 0, 0, 0, 0, 0, false, 0.35f);
            ParticleCreator.Burst(e.Position2D, Vector2.Zero, BurstDataManager.A_SageBreak, purpCol, e.BoundingSphere.Radius * 1.5f, 1, 1, 1, false);
            AudioManager.PlaySmartSound3D(SBType.Ability, "periliumPing", e, 1f);
            return valkPuppet;
        }



        /// <summary>
        /// Each Create method builds a fresh instance of one buff subtype, returned as Buff.
        /// CreateBuffPackage returns a BuffPackage.
        /// </summary>
        private static Buff CreateStatusBuff() {
            return new StatusBuff();
        }

        private static Buff CreateStatBuff() {
            return new StatBuff();
        }

        private static Buff CreateSpringGrappleBuff() {
            return new SpringGrappleBuff();
        }

        private static Buff CreateFrictionBuff() {
            return new FrictionBuff();
        }

        private static Buff CreateBoostBuff() {
            return new BoostBuff();
        }

        private static Buff CreateDoTBuff() {
            return new DoTBuff();
        }

        private static Buff CreateHoTBuff() {
            return new HoTBuff();
        }

        private static Buff CreateDoomBuff() {
            return new DoomBuff();
        }

        private static Buff CreateDirectionalShieldBuff() {
            return new DirectionalShieldBuff();
        }

        private static Buff CreateEBuffOnAbilityActivate() {
            return new EBuffOnAbilityActivate();
        }

        private static Buff CreateEOnBuffApply() {
            return new EOnBuffApply();
        }

        private static Buff CreateEBuffModHeal() {
            return new EBuffModHeal();
        }

        private static Buff CreateEBuffOnAbilityCost() {
            return new EBuffOnAbilityCost();
        }

        private static Buff CreateEBuffOnDamage() {
            return new EBuffOnDamage();
        }

        private static Buff CreateEBuffOnModDamage() {
            return new EBuffOnModDamage();
        }

        private static Buff CreateEBuffOnDeathPrevent() {
            return new EBuffOnDeathPrevent();
        }

        private static Buff CreateSmartSpringGrappleBuff() {
            return new SmartSpringGrappleBuff();
        }

        private static Buff CreateSmartFrictionBuff() {
            return new SmartFrictionBuff();
        }

        private static Buff CreateBuffGen() {
            return new BuffGen();
        }

        private static Buff CreateEBuffMaxDeploy() {
            return new EBuffMaxDeploy();
        }

        private static Buff CreateBuffBindAbility() {
            return new BuffBindAbility();
        }

        private static Buff CreateEBuffOnModStat() {
            return new EBuffOnModStat();
        }

        private static BuffPackage CreateBuffPackage() {
            return new BuffPackage();
        }


        /// <summary>
        /// Both values scale with Mass.Max to the power 0.92. For a mass of 10, 10^0.92 is about
        /// 8.318, giving a friction of about 0.0036 and a spring constant of about 0.333. Heavier
        /// targets get a stiffer spring and lower friction. A mass of 0 makes the friction division
        /// yield positive infinity.
        /// </summary>
        private static void ScaleSpringGrappleToMass(Entity owner, Entity effected, SpringGrappleBuff buff) {
            buff.Friction = 0.03f / (float)(Math.Pow(effected.Statistics.Mass.Max, 0.92f));
            buff.SpringConstant = 0.04f * (float)(Math.Pow(effected.Statistics.Mass.Max, 0.92f));

        }

        private static void ScaleFrictionToMass(Entity o, Entity e, FrictionBuff b) {
            // Friction is 0.97 to the power of the mass. A mass of 0 gives 1, a mass of 10 gives
            // about 0.737, and the value shrinks toward 0 as mass grows.
            b.Friction = (float)Math.Pow(0.97f, e.Statistics.Mass.Max);
        }

        /// <summary>
        /// Each damage modifier shares this signature. It both writes the new value through ref
        /// damage and returns it, so the caller can use either. The dealer and reciever are entity
        /// UIDs, and dir is the hit direction.
        /// </summary>
        private static float NullifyDamage(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage = 0f;
            return damage;
        }

        private static float ReduceDamageTo30Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.3f;
            return damage;
        }

        private static float NullifyDamageSecond(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage = 0f;
            return damage;
        }

        private static float NullifyDamageThird(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage = 0f;
            return damage;
        }

        private static float ApplyZealShieldDamage(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= AbilityManager.ZealShieldDamageMultiplier;
            return damage;
        }

        private static float ReduceDamageTo25Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.25f;
            return damage;
        }

        /// <summary>
        /// Scales only area-effect ability damage. With a null ability, damage passes through
        /// unchanged.
        /// </summary>
        private static float ApplyDeployableAvoidance(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            if (ability != null && ability.IsAEAbility) {
                damage *= AbilityManager.DeployableAvoidanceDmgMultiplier;
            }
            return damage;
        }

        private static float ReduceDamageTo75Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.75f;
            return damage;
        }

        private static float ReduceDamageTo67Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.67f;
            return damage;
        }

        private static float ReduceDamageTo85Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.85f;
            return damage;
        }

        private static float IncreaseDamageTo115Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 1.15f;
            return damage;
        }

        private static float ReduceShieldDamage(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            // Subtracts a third of the share that the receiver's DamageToShields reports for this
            // hit. For damage 100 with 60 reported for shields, the result is 100 - 19.8 = 80.2.
            // The receiver is looked up directly in ClientManager.EByID.
            damage = damage - ClientManager.EByID[reciever].DamageToShields(damage) * (0.33f);
            return damage;
        }

        private static float ReduceDamageTo10Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.1f;
            return damage;
        }

        private static float ReduceDamageTo25PercentSecond(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.25f;
            return damage;
        }

        private static float HalveAEDamage(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            if (ability != null && ability.IsAEAbility) {
                damage *= 0.5f;
            }
            return damage;
        }

        private static float IncreaseDamageTo150Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 1.5f;
            return damage;
        }

        private static float ReduceDamageTo50Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.5f;
            return damage;
        }

        private static float ReduceDamageTo70Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.7f;
            return damage;
        }

        private static float IncreaseDamageTo130Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 1.3f;
            return damage;
        }

        private static float ReduceDamageTo80Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.8f;
            return damage;
        }


        /// <summary>
        /// Cost modifiers multiply ability.CostModifier, so several of them compound. Two
        /// quarterings, for example, leave 1/16. These apply only to Friendly abilities.
        /// </summary>
        private static void QuarterGoodAbilityCost(Ability ability) {
            if (ability.Alignment == AbilityAlignment.Friendly) {
                ability.CostModifier *= 0.25f;
            }
        }

        /// <summary>
        /// Cooldown modifiers go through MultiplyCooldownRemaining and act on the cooldown still
        /// remaining.
        /// </summary>
        private static void QuarterGoodAbilityCooldown(Ability ability) {
            if (ability.Alignment == AbilityAlignment.Friendly) {
                ability.MultiplyCooldownRemaining(0.25f);
            }
        }

        private static void HalveCooldown(Ability ability) {
            ability.MultiplyCooldownRemaining(0.5f);
        }

        private static void QuarterDeployCooldown(Ability ability) {
            if (ability.Type == AbilityType.Deploy) {
                ability.MultiplyCooldownRemaining(0.25f);
            }
        }

        private static void QuarterNonBolsterCooldown(Ability ability) {
            if (ability.Type != AbilityType.Bolster) {
                ability.MultiplyCooldownRemaining(0.25f);
            }
        }

        private static void HalveSageCooldown(Ability ability) {
            if (ability.IsSageAbility) {
                ability.MultiplyCooldownRemaining(0.5f);
            }
        }

        private static void ReduceCooldownTo75Percent(Ability ability) {
            ability.MultiplyCooldownRemaining(0.75f);
        }

        private static void ReducePayloadCooldown(Ability ability) {
            if (ability.BasePayload > 0) {
                ability.MultiplyCooldownRemaining(0.9f);
            }
        }

        private static void ReduceGoodAbilityCooldown(Ability ability) {
            if (ability.Alignment == AbilityAlignment.Friendly) {
                ability.MultiplyCooldownRemaining(0.75f);
            }
        }

        /// <summary>
        /// The cost is halved if any one of the four ability kinds matches. An ability that matches
        /// several is still halved only once per call.
        /// </summary>
        private static void HalveMobilityAndAttackCost(Ability ability) {
            if (ability.IsMovementAbility || ability.IsProjectileAbility || ability.IsLaserAbility || ability.IsMeleeAbility) {
                ability.CostModifier *= 0.5f;
            }
        }

        private static float ApplyShroudStackAvoidance(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            if (ability != null && ability.IsAEAbility) {
                damage *= AbilityManager.ShroudStackAvoidance;
            }
            return damage;
        }

        /// <summary>
        /// Shroud's siphon: a hit from behind an enemy (its relative hit position against the
        /// enemy's facing) heals the dealer by ShroudMaxSiphon over the ShroudStacks charges, 6
        /// percent of the damage a charge.
        /// </summary>
        private static void ShroudSiphon(Ability ability, float damage, ushort dealer, ushort reciever, Vector2 dir) {
            // A negative dot product means the hit direction is more than 90 degrees from the
            // receiver's facing. damage is passed by value here, so this callback only heals the
            // dealer and does not change the hit.
            if (Vector2.Dot(dir, ClientManager.EByID[reciever].DisplayState.FaceDirection) < 0) {
                ClientManager.EByID[dealer].Heal(ability, damage * AbilityManager.ShroudMaxSiphon / AbilityManager.ShroudStacks, dealer);
            }
        }

        private static float ApplyFortStackMitigation(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= AbilityManager.FortStackMitigate;
            return damage;
        }

        private static float ApplyFortStackDamage(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= AbilityManager.FortStackDamage;
            return damage;
        }

        /// <summary>
        /// Every hit is scaled by AvoidanceGyroDmgMultiplier. Area-effect ability hits are then
        /// also scaled by AvoidanceGyroAEDmgMultiplier, so both factors apply to them.
        /// </summary>
        private static float ApplyAvoidanceGyro(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= AvoidanceGyroDmgMultiplier;
            if (ability != null && ability.IsAEAbility) {
                damage *= AvoidanceGyroAEDmgMultiplier;
            }
            return damage;
        }

        /// <summary>
        /// A null ability marks damage that did not come from an ability. Only that damage is
        /// reduced, and ability damage passes unchanged. The non-ability variants below follow the
        /// same rule.
        /// </summary>
        private static float ReduceNonAbilityDamageTo75Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            if (ability == null) {
                damage *= 0.75f;
            }
            return damage;
        }

        private static float ReduceNonAbilityDamageTo50Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            if (ability == null) {
                damage *= 0.5f;
            }
            return damage;
        }

        private static float ReduceNonAbilityDamageTo25Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            if (ability == null) {
                damage *= 0.25f;
            }
            return damage;
        }

        private static float NullifyNonAbilityDamage(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            if (ability == null) {
                damage = 0;
            }
            return damage;
        }

        private static float DoubleNonAbilityDamage(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            if (ability == null) {
                damage *= 2;
            }
            return damage;
        }

        private static void ReduceCooldownTo95Percent(Ability ability) {
            ability.MultiplyCooldownRemaining(0.95f);
        }

        private static void ReduceCostTo95Percent(Ability ability) {
            ability.CostModifier *= 0.95f;
        }

        private static float ReduceDamageTo90Percent(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            damage *= 0.9f;
            return damage;
        }

        private static void HalveMovementAndLaserCost(Ability ability) {
            if (ability.IsMovementAbility || ability.IsLaserAbility) {
                ability.CostModifier *= 0.5f;
            }
        }

        /// <summary>
        /// Applies only to the ability whose ID matches AbilityManager.C_ResonantLash. The cost is
        /// scaled by ResonantLash.HasteMultiplier.
        /// </summary>
        private static void ApplyResonantLashCostHaste(Ability ability) {//RES LASH
            if (ability.ID == AbilityManager.C_ResonantLash.ID) {
                ability.CostModifier *= ResonantLash.HasteMultiplier;
            }
        }

        private static void ApplyResonantLashCooldownHaste(Ability ability) {
            if (ability.ID == AbilityManager.C_ResonantLash.ID) {
                ability.MultiplyCooldownRemaining(ResonantLash.HasteMultiplier);
            }
        }

        /// <summary>
        /// This sets the cost multiplier outright rather than multiplying it, so earlier or later
        /// multiplications leave it at 0.
        /// </summary>
        private static void RemoveAbilityCost(Ability ability) {
            ability.CostModifier = 0;
        }

        /// <summary>
        /// Heal modifiers follow the same ref-and-return pattern as the damage modifiers, with
        /// healer and recipient UIDs.
        /// </summary>
        private static float HalveHealing(Ability ability, ref float amount, ushort healerUID, ushort recipientUID) {
            amount *= 0.5f;
            return amount;
        }

        private static float DoubleHealing(Ability ability, ref float amount, ushort healerUID, ushort recipientUID) {
            amount *= 2;
            return amount;
        }

        private static void ExpireBuff(Entity o, Entity e, Buff b) {
            // The remaining duration is set to MathUtil.Epsilon rather than to zero.
            b.DurationLeft = MathUtil.Epsilon;
        }

        /// <summary>
        /// This caps damage so the receiver keeps at least 1 effective HP. With 50 effective HP, a
        /// hit of 80 or of 50 becomes 49. If effective HP is 1 or less, the result is 0 or
        /// negative.
        /// </summary>
        private static float PreventLethalDamage(Ability ability, ref float damage, ushort dealer, ushort reciever, Vector2 dir) {
            if (damage >= ClientManager.EByID[reciever].CurrentHPEffective) {
                damage = ClientManager.EByID[reciever].CurrentHPEffective - 1;
            }
            return damage;
        }

        /// <summary>
        /// Stat-change modifiers affect only Heat and Energy. Every other StatType is returned
        /// unchanged.
        /// </summary>
        private static float HalveHeatAndEnergyChange(StatType stat, Entity effected, Entity effecter, ref float amount) {
            if (stat == StatType.Heat || stat == StatType.Energy) {
                amount *= 0.5f; ;
            }
            return amount;
        }

        private static float QuarterHeatAndEnergyChange(StatType stat, Entity effected, Entity effecter, ref float amount) {
            if (stat == StatType.Heat || stat == StatType.Energy) {
                amount *= 0.25f; ;
            }
            return amount;
        }

        /// <summary>
        /// Looks up the entity's hull archetype in AbilityManager.ArchetypeSageAbilities and
        /// returns that sage ability's ID. GetSageButton does the same with ArchetypeSageButtons.
        /// </summary>
        private static int GetSageAbilityID(Entity e) {//SAGE
            return AbilityManager.ArchetypeSageAbilities[e.GetHull().Archetype].ID;
        }

        private static int GetSageButton(Entity e) {
            return AbilityManager.ArchetypeSageButtons[e.GetHull().Archetype];
        }

        /// <summary>
        /// Both rotation callbacks pass a fixed rate to ForceRotation on the affected entity. The
        /// slow variant uses half the value of the fast one.
        /// </summary>
        private static void ForceRotationFast(Entity o, Entity e, Buff b) {
            e.ForceRotation(0.01f);
        }
        private static void ForceRotationSlow(Entity o, Entity e, Buff b) {
            e.ForceRotation(0.005f);
        }
    }
}
