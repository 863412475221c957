/*
 * Models one ability owned by an entity, covering its costs, cooldown, payload, hit tracking and
 * network serialization. A blueprint built with the public constructor registers itself in
 * AbilityManager.Abilities under a sequential ID, and the protected constructor builds a per-owner
 * instance by copying flags from the blueprint with that ID. Locally, TryActivate runs the
 * CanActivate checks, pays costs, starts the cooldown, records position, direction and time, then
 * calls Activate, which writes the activation packet, and raises the activation event. Hit lists
 * filled during play are turned into events and hooks by DoLocalHitLogic and sent by
 * WriteTickHitPacket. Remote clients read them with ReadHitPacket, and hits on entities or
 * projectiles not yet present are queued and retried in UpdateRemoteAbilityLogic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Networking;
using CydeTia.Util;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using CydeTia.Gameplay.Fields;
using CydeTia.Util.DataStructures;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities
{
    ///////////////////////////////////////////////////////////////////////////////////////////////
    //
    // Activation - This is where you NEVER have to write a special case for the AI.
    //
    //              Locally, on activation, write the key activation data to the Network Manager 
    //              with a call to WriteActivationPacket, and play your local simulation events. 
    //              Anything that should only affect this local client and not be transmitted over 
    //              the net should be scattered in update, and is checked by local clients when they
    //              check CanActivate, which ends up being IsReady(set to false on activation),
    //              the player having enough energy, and (if the ability was activated from the abilities
    //              item screen or hotbar) it not already being triggered.
    //
    //              Remotely, on receiving the packet, read the key activation data and play your 
    //              remote simulation events. 
    //
    //              Because no code should be executed in Update for key (non-local) simulation 
    //              based on network data, there is no need to write special cases for AI or anything,
    //              which makes alternative direct AI control over abilities much easier to do. 
    //              The only special case should be for events that must be done but don't need to be 
    //              visually synchornized.
    //
    ///////////////////////////////////////////////////////////////////////////////////////////////

    public abstract class Ability : IComparable<Ability>, IEquatable<Ability>
    {
        /// <summary>
        /// Copied from the blueprint in CopyFromBlueprint, so instances carry their blueprint's
        /// rank rather than the default of 1.
        /// </summary>
        public byte Rank = 1;

        /// <summary>
        /// CanActivate shows the on-cooldown error only for abilities whose base Cooldown is at
        /// least this many seconds, so pressing a short-cooldown ability early fails without a
        /// message.
        /// </summary>
        public const float CooldownErrorMessageThreshold = 2.0f;
        /// <summary>
        /// CanAddErrorMessage refuses messages until this many seconds have passed since
        /// NetworkActivationTime, so presses right after a successful activation produce no error.
        /// </summary>
        public const float CooldownErrorMessageGracePeriod = 0.25f;
        /// <summary>
        /// Tiers for the shared global cooldown. The GlobalCooldown setter caps any of them at the
        /// ability's own Cooldown, so with Cooldown 0.5 the Long tier of 1.25 is stored as 0.5.
        /// </summary>
        public const float GlobalCooldownNone = 0;
        public const float GlobalCooldownShort = 0.25f;
        public const float GlobalCooldownMedium = 0.75f;
        public const float GlobalCooldownLong = 1.25f;
        public const bool DebugMessages = false;
        
        /// <summary>
        /// Assigned only by the public constructor. It is private and the protected constructor
        /// never sets it, so instances built from a blueprint keep it null, and SetName never
        /// changes it.
        /// </summary>
        private string _LegacyName;

        public string Name;
        public AbilityType Type;
        public AbilityAlignment Alignment;
        /// <summary>
        /// Key into ClientManager.EByID. Most methods here index EByID with it directly, so the
        /// owner has to be present there whenever they run.
        /// </summary>
        public ushort OwnerUID;
        /// <summary>
        /// Zero means no target. ReadTarget and GetTargetUIDNearestToDirection are the writers
        /// here, and both fall back to 0 when nothing valid is found.
        /// </summary>
        public ushort TargetUID = 0;

        /// <summary>
        /// Base costs per activation. TryActivate subtracts each one multiplied by CostModifier,
        /// and GetStatCost returns the same product for the checks in CanActivate.
        /// </summary>
        public float EnergyCost;
        public float HeatCost;
        public float ShieldCost;
        public float HullCost;

        /// <summary>
        /// CooldownRemaining is counted down by elapsed game time in the update methods and may go
        /// below zero. IsReady is derived from its sign.
        /// </summary>
        public float Cooldown;
        public float CooldownRemaining;

        /// <summary>
        /// A MaxPayload of 0 means the ability has no payload, which skips the payload check, the
        /// decrement and payload serialization. BasePayload is the unit that Reload scales.
        /// </summary>
        public byte BasePayload;
        public byte MaxPayload;
        public byte CurrentPayload;

        public ButtonWrapper Button;
        public ushort ID;

        /// <summary>
        /// When false, TryActivate skips cooldown, costs, payload and the global cooldown, and
        /// CanActivate skips every cost and payload check.
        /// </summary>
        public bool DoActivationCostLogic = true;
        /// <summary>
        /// When true, every hit ID in a hit packet is followed by a half-precision offset. Writer
        /// and reader must agree on it, so the protected constructor copies it from the blueprint.
        /// </summary>
        public bool WritesRelativeHitPositions = false;

        /// <summary>
        /// Set from the owner's position at activation. During hit handling it is temporarily
        /// replaced with the reconstructed hit point, so hooks run inside those loops see the hit
        /// location.
        /// </summary>
        public Vector2 ActivationPosition = new Vector2();
        public Vector2 ActivationDirection = new Vector2();

        ///////////////////////////////////////////////////////////////////////////////////
        // Activation Times                                                              //
        // ActivationTime and NetworkActivationTime relate to the time since the last    //
        // update.                                                                       //
        //       On each local client:                                                   //
        //       ActivationTime can get incorrect if we didn't get a packet last frame   //
        //       NetworkActivationTime might be messed up if missed a packet, so         //
        //       pending abilities can be dependent on time between net update           //
        //                                                                               //
        //       On each remote client:                                                  //
        //       ActivationTime gets incorrect with latency, for ability logic that      //
        //       depends on knowing how long the ability has been activated for          //
        //       NetworkActivationTime is incorrect with latency for pending abilities,  //
        //       but does not vary with packet loss, so logic based on time since        //
        //       planetary update is applicable.                                         //
        ///////////////////////////////////////////////////////////////////////////////////
        public float ActivationTime = float.MinValue;
        /// <summary>
        /// Holds the sender's TotalGameTimeSeconds. It is set locally in TryActivate and read from
        /// the packet remotely. The initial float.MinValue makes the grace-period check in
        /// CanAddErrorMessage pass before any activation.
        /// </summary>
        public float NetworkActivationTime = float.MinValue;
        /// <summary>
        /// Filled by CalculateEstimatedLatency. The read helpers subtract it to back-date
        /// ActivationTime.
        /// </summary>
        public float EstimatedLatency;

        /// <summary>
        /// Recounted from zero by each DoLocalHitLogic pass. WriteTickHitPacket sends a hit packet
        /// only when it is above zero.
        /// </summary>
        public int TotalHits;

        public EquipType EquipType;

        /// <summary>
        /// Non-null suppresses WriteActivationPacket and turns on ChargeRatio serialization in
        /// WriteChargeRatio and ReadChargeRatio.
        /// </summary>
        public ChargingAbility ChargingAbility;

        // Attribute helpers for serialization
        public bool IsProjectileAbility;
        /// <summary>
        /// These flags, together with IsProjectileAbility above, are copied from the blueprint in
        /// CopyFromBlueprint. They drive GetAbilityFlagList and GetIcon.
        /// </summary>
        public bool IsHomingProjectileAbility;
        public bool IsChargingAbility;
        /// <summary>
        /// Backing field for IsSageAbility. RequiresKeyBind reads it directly.
        /// </summary>
        private bool _IsSageAbility;
        public bool IsMeleeAbility;
        public bool IsConeAbility;
        public bool IsAEAbility;
        public bool IsLaserAbility;
        public bool IsRocketAbility;
        public bool IsMineAbility;
        public bool IsMovementAbility;
        public bool IsTeleportAbility;
        public bool IsDeployAbility;
        public bool IsImpulseAbility;
        public bool IsGeminiBuilder;
        public bool IsGeminiConsumer;
        public bool IsStealthAbility;
        public bool IsPassiveAbility;
        public bool IsHologramAbility;
        public bool RedirectsDamage;
        /// <summary>
        /// Lets CanActivate skip the CanUseShipAbility check. It is set for passives in the public
        /// constructor and mirrored by the IsSageAbility setter.
        /// </summary>
        public bool DisabledActivateEnabled;

        /// <summary>
        /// When set, CanActivate returns true right after UniqueCanActivate. That skips the pause,
        /// cooldown, status, mission and cost checks, and also skips resetting CostModifier.
        /// </summary>
        public bool ForceCanActivate;

        /// <summary>
        /// Sent and read only when ChargingAbility is set.
        /// </summary>
        public float ChargeRatio;

        private float _GlobalCooldown;

        /// <summary>
        /// CanActivate resets this to 1 and then lets OnAbilityCostLogic handlers change it. It
        /// holds whatever the last such pass left, and its field default is 0.
        /// </summary>
        public float CostModifier;

        public EventManager.ToStringDelegate Description;
        public string FlavorText;

        public ShouldEquipAbilityDelegate ShouldEquipDelegate;

        public abstract Ability Clone();

        public string LegacyName { get { return _LegacyName; } }

        /// <summary>
        /// Float division, so 3 of 5 gives 0.6. For abilities with MaxPayload 0 this is 0/0, which
        /// is NaN.
        /// </summary>
        public float CurrentPayloadRatio { get { return (float)CurrentPayload / (float)MaxPayload; } }
        /// <summary>
        /// The button state UpdateLocalPlayerActivation compares against. Blueprints default to
        /// JustReleased, while instances from the protected constructor use Pressed.
        /// </summary>
        public ButtonWrapperState ActivationState = ButtonWrapperState.JustReleased;

        /// <summary>
        /// Hit lists consumed by DoLocalHitLogic and WriteOnActivateHitPacket and emptied by
        /// ClearHitLists. GetTargetUIDNearestToDirection reads HitEnemyEntityUIDs right after
        /// calling GetEnemyCircleCollisions with this ability.
        /// </summary>
        public List<ushort> HitEnemyEntityUIDs = new List<ushort>();
        public List<ushort> HitFriendlyEntityUIDs = new List<ushort>();
        public List<Projectile> HitEnemyProjectiles = new List<Projectile>();
        public List<Projectile> HitFriendlyProjectiles = new List<Projectile>();

        /// <summary>
        /// Scratch map used only inside WriteOnActivateHitPacket to group projectile hits by owner.
        /// It is cleared at the end of that method.
        /// </summary>
        public Dictionary<ushort, List<ushort>> ProjectileIDsByEntityUIDs = new Dictionary<ushort, List<ushort>>();

        /// <summary>
        /// Hits read from packets whose entity or projectile was not present yet. DoPendingHitLogic
        /// retries them and removes each one once resolved. Apart from that, only ClearPendingHits
        /// empties them.
        /// </summary>
        protected List<PendingAbilityEntityHit> PendingEntityHits = new List<PendingAbilityEntityHit>();
        private List<PendingAbilityProjectileHit> PendingProjectileHits = new List<PendingAbilityProjectileHit>();

        /// <summary>
        /// 1 means off cooldown, 0 means cooling down. The update methods recompute it each frame
        /// from CooldownRemaining.
        /// </summary>
        public int IsReady = 1;

        public bool CanModifyCooldown = true;
        public float Value = 0.50f;                                    // Used for UI purposes only, a rough estimate of how good this ability is.

        /// <summary>
        /// The setter mirrors the value into DisabledActivateEnabled. CopyFromBlueprint assigns
        /// IsSageAbility before DisabledActivateEnabled, so the blueprint's own
        /// DisabledActivateEnabled value is what finally stays.
        /// </summary>
        public bool IsSageAbility
        {
            get { return _IsSageAbility; }
            set
            {
                _IsSageAbility = value;
                DisabledActivateEnabled = value;
            }
        }

        /// <summary>
        /// The setter caps the value at Cooldown, so Cooldown must be assigned first, as both
        /// constructors do. With Cooldown 0 the global cooldown stays 0.
        /// </summary>
        public float GlobalCooldown
        {
            get { return _GlobalCooldown; }
            set
            {
                _GlobalCooldown = Math.Min(value, Cooldown);
            }
        }

        /// <summary>
        /// Removed from the owner's stealth amount on each activation made while the owner is in
        /// stealth. Passives set it to 0.
        /// </summary>
        public float StealthCost = 0.50f;

        /// <summary>
        /// Builds and registers a blueprint. OwnerUID is 0, the ID comes from
        /// AbilityManager.AbilityID, and the object is appended to AbilityManager.Abilities.
        /// </summary>
        public Ability(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
                              float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
        {
            _LegacyName = name;

            Name = name;
            Type = type;
            Alignment = alignment;
            OwnerUID = 0;

            Cooldown = cooldown;
            // Assigned after Cooldown so that the setter's cap uses the real cooldown. For
            // example, Cooldown 0.1 turns the Short tier of 0.25 into 0.1.
            GlobalCooldown = GlobalCooldownShort;

            EnergyCost = energyCost;
            HeatCost = heatCost;
            ShieldCost = shieldCost;
            HullCost = hullCost;

            BasePayload = payload;
            CurrentPayload = payload;
            MaxPayload = payload;

            // Passive blueprints bypass the disable check, cost no stealth and trigger no global
            // cooldown.
            if (Type == AbilityType.Passive)
            {
                IsPassiveAbility = true;
                DisabledActivateEnabled = true;

                // on activate passives by default don't cost anything, 
                // so users can use MachineCode math to build conditional passives 
                // without having weird weirdness on top of existing code
                StealthCost = 0;
                GlobalCooldown = GlobalCooldownNone;
            }

            // Post-increment gives sequential IDs. The protected constructor finds the blueprint
            // with Abilities[ID], which depends on the list index matching the ID.
            ID = AbilityManager.AbilityID++;
            AbilityManager.Abilities.Add(this);
        }

        /// <summary>
        /// Builds an owned instance of the blueprint with the given id. The owner is taken from
        /// AbilityManager.CurrentEntityUID, so that has to be set before construction. The instance
        /// is not added to AbilityManager.Abilities and does not advance the ID counter.
        /// </summary>
        protected Ability(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
                              float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
        {
            Name = name;
            Type = type;
            Alignment = alignment;

            Cooldown = cooldown;
            // Assigned after Cooldown, so the setter caps it correctly.
            GlobalCooldown = globalCooldown;
            EnergyCost = energyCost;
            HeatCost = heatCost;
            ShieldCost = shieldCost;
            HullCost = hullCost;

            BasePayload = payload;
            CurrentPayload = payload;
            MaxPayload = payload;

            ID = id;

            OwnerUID = AbilityManager.CurrentEntityUID;

            // The blueprint registered under this ID, whose settings the instance copies.
            var bp = AbilityManager.Abilities[ID];

            StealthCost = bp.StealthCost;
            EquipType = bp.EquipType;
            WritesRelativeHitPositions = bp.WritesRelativeHitPositions;

            ActivationState = ButtonWrapperState.Pressed;

            // A virtual call from a constructor, so a derived override runs before the derived
            // class's own constructor body.
            CopyFromBlueprint(bp);
        }

        /// <summary>
        /// Counts the cooldown down by this frame's elapsed time. For example, 0.1 remaining minus
        /// 0.016 leaves 0.084 and IsReady stays 0, until the value reaches 0 or below.
        /// </summary>
        public virtual void UpdateLocalAbilityLogic()
        {
            CooldownRemaining -= ClientManager.ElapsedGameTimeSeconds;

            if (CooldownRemaining <= 0)
            {
                IsReady = 1;
            }
            else
            {
                IsReady = 0;
            }
        }

        /// <summary>
        /// Remote copies count down the same way, and also retry queued hits each frame, because
        /// the hit packet can arrive before the target entity or projectile exists.
        /// </summary>
        public virtual void UpdateRemoteAbilityLogic()
        {
            CooldownRemaining -= ClientManager.ElapsedGameTimeSeconds;
            IsReady = CooldownRemaining <= 0 ? 1 : 0;
            DoPendingHitLogic();
        }

        /// <summary>
        /// Activates when the bound button's state equals ActivationState. Abilities with no Button
        /// are never triggered here.
        /// </summary>
        public void UpdateLocalPlayerActivation()
        {
            if (Button != null && Button.State == ActivationState)
            {
                TryActivate();
            }
        }

        /// <summary>
        /// The sequence order matters. Costs and cooldown come first, then position, direction and
        /// time are recorded so Activate can serialize them. Activate then writes the packet, the
        /// event fires, and the global cooldown and the owner notification follow.
        /// </summary>
        public virtual void TryActivate(bool forceActivation = false)
        {
            //ensure we weren't tanked on energy in a previous run of this update many calls ago
            //this check failing isn't really a problem, it just means that numerous abilities
            //tried to activate off the same key release, but of course only one could activate first
            if (forceActivation || CanActivate())
            {
                var owner = ClientManager.EByID[OwnerUID];
                var ownerStats = owner.Statistics;

                // Stealth is drained on each activation made while stealthed, even when
                // DoActivationCostLogic is false.
                if (owner.InStealth > 0)
                {
                    owner.AdjustStealthAmounts(-StealthCost);
                }

                // The cooldown is scaled by the owner's CooldownMultiplier.Max, so 10 seconds with
                // 0.8 gives 8. Each stat is then reduced by its cost times CostModifier, including
                // heat.
                if (DoActivationCostLogic)
                {
                    //start the cooldown
                    CooldownRemaining = this.Cooldown * owner.Statistics.CooldownMultiplier.Max; //fire off the cooldown

                    //pay for the ability
                    ownerStats.Energy.Current -= EnergyCost * CostModifier;
                    ownerStats.Heat.Current -= HeatCost * CostModifier;

                    ownerStats.Shield.Current -= ShieldCost * CostModifier;
                    ownerStats.Hull.Current -= HullCost * CostModifier;

                    //update payloads
                    if (MaxPayload > 0)
                    {
                        // CanActivate requires at least 1 here unless the checks were bypassed by
                        // forceActivation or ForceCanActivate.
                        CurrentPayload--;
                    }
                }

                //gather data for serialized information
                ActivationPosition = ClientManager.EByID[OwnerUID].Position2D;

                // Archetype abilities keep their previous ActivationDirection instead of the
                // owner's facing.
                if (Type != AbilityType.Archetype)
                {
                    ActivationDirection = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection;
                }

                // Two clocks are kept: ActivationTime uses TotalElapsedGameTimeSeconds, and
                // NetworkActivationTime uses TotalGameTimeSeconds, which is what gets sent and
                // what the error grace period is measured from.
                ActivationTime = ClientManager.TotalElapsedGameTimeSeconds;
                NetworkActivationTime = ClientManager.TotalGameTimeSeconds;

                // Activate runs before SignalActivation, so the activation packet is written
                // before event handlers react.
                Activate();
                SignalActivation();

                //track ability cooldowns
                IsReady = 0;

                //fire the global cooldown
                if (DoActivationCostLogic && GlobalCooldown > 0 && Cooldown != 0)
                {
                    // The global cooldown scales with how much the owner's multiplier shortened
                    // this cooldown. With GlobalCooldown 0.25, Cooldown 10 and CooldownRemaining
                    // 8, the result is min(0.25 × 0.8, 8) = 0.2. The Cooldown != 0 test keeps the
                    // division defined.
                    owner.GlobalCooldown.LastCooldown = Math.Min(GlobalCooldown * (CooldownRemaining / Cooldown), CooldownRemaining);
                    owner.GlobalCooldown.CooldownRemaining = owner.GlobalCooldown.LastCooldown;
                }

                owner.AbilityActivated(this);
            }
        }

        /// <summary>
        /// Runs the checks in order and returns at the first failure. It has side effects: it may
        /// queue UI error messages, resets CostModifier and raises OnAbilityCostLogic.
        /// </summary>
        public bool CanActivate()
        {
            var owner = ClientManager.EByID[OwnerUID];
            var statistics = owner.Statistics;

            // Runs before ForceCanActivate, so a subclass veto cannot be overridden.
            if (!UniqueCanActivate())
            {
                return false;
            }

            if (ForceCanActivate)
            {
                return true;
            }

            // Treats a zero time multiplier as paused, but only once game time has started
            // counting.
            if (ClientManager.TotalElapsedGameTimeSeconds > 0 && ClientManager.GameTimeMultiplier == 0)
            {
                return false; //pausing
            }

            if (IsReady != 1)
            {
                // The error bar shows cooldown progress. With 2.5 of 10 seconds left it reads 1 −
                // 0.25 = 0.75.
                if (Cooldown >= CooldownErrorMessageThreshold && CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityOnCooldown, () => (1 - CooldownRemaining / Cooldown));
                }

                return false; //ability on cooldown
            }

            // A running global cooldown blocks the ability without any message, and only for
            // abilities that use one.
            if (GlobalCooldown > 0 && owner.GlobalCooldown.CooldownRemaining > 0)
            {
                return false; //abilities share a cooldown
            }

            if (!MissionManager.CurrentMission.ValidAbilityCheck(this))
            {
                if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityMissionDisabled);

                return false;
            }

            // The error bar tracks the longest SageLock debuff on the owner. If none is found, the
            // bar logic stays null.
            if (IsSageAbility && owner.CanUseSageAbility != 1)
            {
                if (CanAddErrorMessage())
                {
                    FloatDelegate barProgressLogic = null;
                    var debuff = Buff.GetHighestDurationLeftOfType(BuffType.SageLock, owner.Debuffs);

                    if (debuff != null)
                    {
                        barProgressLogic = () => 1 - debuff.LifeRatio;
                    }

                    AddErrorMessage(ErrorMessage.AbilitySageDisable, barProgressLogic);
                }

                return false;
            }

            // Abilities with DisabledActivateEnabled, which includes passives and sage abilities,
            // skip this disable check.
            if (!DisabledActivateEnabled && owner.CanUseShipAbility != 1)
            {
                if (CanAddErrorMessage())
                {
                    FloatDelegate barProgressLogic = null;
                    var debuff = Buff.GetHighestDurationLeftOfType(BuffType.Disable, owner.Debuffs);

                    if (debuff != null)
                    {
                        barProgressLogic = () => 1 - debuff.LifeRatio;
                    }

                    AddErrorMessage(ErrorMessage.AbilitySystemsDisabled, barProgressLogic);
                }

                return false;
            }

            // Only hostile abilities are blocked by the disarm state, and the bar follows the
            // longest Disarm debuff.
            if (Alignment == AbilityAlignment.Hostile && owner.CanUseHostileAbility != 1)
            {
                if (CanAddErrorMessage())
                {
                    FloatDelegate barProgressLogic = null;
                    var debuff = Buff.GetHighestDurationLeftOfType(BuffType.Disarm, owner.Debuffs);

                    if (debuff != null)
                    {
                        barProgressLogic = () => 1 - debuff.LifeRatio;
                    }

                    AddErrorMessage(ErrorMessage.AbilityDisarmed, barProgressLogic);
                }

                return false;
            }

            // CostModifier is reset before handlers run, so modifiers from a previous check do not
            // accumulate.
            if (DoActivationCostLogic)
            {
                CostModifier = 1;
                if (EventManager.OnAbilityCostLogic != null) EventManager.OnAbilityCostLogic(this);

                float energyCost = GetStatCost(StatType.Energy);
                float heatCost = GetStatCost(StatType.Heat);

                float shieldCost = GetStatCost(StatType.Shield);
                float hullCost = GetStatCost(StatType.Hull);

                // A positive cost fails when the clamped energy is below it. A negative cost,
                // which is a refund, fails when it would push energy above AbsoluteMax. For
                // example, with cost −20, energy 90 and max 100, 90 − (−20) = 110 exceeds 100.
                if (energyCost != 0)
                {
                    if (statistics.Energy.ClampedCurrent < energyCost)
                    {
                        // The bar lambdas look the owner up again on each evaluation, so they
                        // follow live values rather than the values at the moment of the check.
                        if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityInsufficientEnergy, () => (ClientManager.EByID[OwnerUID].Statistics.Energy.ClampedCurrent / GetStatCost(StatType.Energy)));
                        return false;
                    }
                    else if (statistics.Energy.ClampedCurrent - energyCost > statistics.Energy.AbsoluteMax)
                    {
                        if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityOverloadProtection, () => ((ClientManager.EByID[OwnerUID].Statistics.Energy.ClampedCurrent - ClientManager.EByID[OwnerUID].Statistics.Energy.AbsoluteMax) / GetStatCost(StatType.Energy)));
                        return false;
                    }
                }

                // Heat follows the same two-sided rule as energy, with its own error messages.
                if (heatCost != 0)
                {
                    if (statistics.Heat.ClampedCurrent < heatCost)
                    {
                        if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityInsufficientHeat, () => (ClientManager.EByID[OwnerUID].Statistics.Heat.ClampedCurrent / GetStatCost(StatType.Heat)));
                        return false;
                    }
                    else if (statistics.Heat.ClampedCurrent - heatCost > statistics.Heat.AbsoluteMax)
                    {
                        if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityOverheatProtection, () => ((ClientManager.EByID[OwnerUID].Statistics.Heat.ClampedCurrent - ClientManager.EByID[OwnerUID].Statistics.Heat.AbsoluteMax) / GetStatCost(StatType.Heat)));
                        return false;
                    }
                }

                // Shield and hull are only checked against a lower bound. Negative costs never
                // fail here.
                if (shieldCost != 0)
                {
                    if (statistics.Shield.ClampedCurrent < shieldCost)
                    {
                        if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityInsufficientShields, () => (ClientManager.EByID[OwnerUID].Statistics.Shield.ClampedCurrent) / GetStatCost(StatType.Shield));
                        return false;
                    }
                }

                if (hullCost != 0)
                {
                    if (statistics.Hull.ClampedCurrent < hullCost)
                    {
                        if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityInsufficientHull, () => (ClientManager.EByID[OwnerUID].Statistics.Hull.ClampedCurrent / GetStatCost(StatType.Hull)));
                        return false;
                    }
                }

                // The sound plays only when the message is allowed, so AI owners and presses
                // within the grace period stay silent.
                if (MaxPayload > 0 && CurrentPayload < 1)
                {
                    if (CanAddErrorMessage())
                    {
                        AddErrorMessage(ErrorMessage.AbilityPayloadExhausted);
                        AudioManager.PlaySound(SBType.Ability, "payloadOut");
                    }

                    return false;
                }
            }

            return true;
        }

        public virtual bool UniqueCanActivate()
        {
            return true;
        }

        /// <summary>
        /// Stat types other than these four cost 0. The result always includes the current
        /// CostModifier.
        /// </summary>
        protected virtual float GetStatCost(StatType type)
        {
            float cost = 0;

            switch (type)
            {
                case StatType.Energy:
                    cost = EnergyCost;
                    break;
                case StatType.Heat:
                    cost = HeatCost;
                    break;
                case StatType.Shield:
                    cost = ShieldCost;
                    break;
                case StatType.Hull:
                    cost = HullCost;
                    break;
            }

            return cost * CostModifier;
        }

        /// <summary>
        /// Messages appear only for non-passive abilities owned by the local ship, after the grace
        /// period, and when the error UI exists and has room.
        /// </summary>
        protected bool CanAddErrorMessage()
        {
            return (!IsPassiveAbility &&
                    OwnerUID == ClientManager.LocalShip.UID &&
                    ClientManager.TotalGameTimeSeconds - NetworkActivationTime >= CooldownErrorMessageGracePeriod &&
                    UIManager.ErrorMessages != null &&
                    UIManager.ErrorMessages.CanAddMessage());
        }

        /// <summary>
        /// The label text is looked up by ID in UIManager.AbilityNameLabels, so the ability's ID
        /// needs an entry there.
        /// </summary>
        protected void AddErrorMessage(ErrorMessage type, FloatDelegate barProgressLogic = null, float completionAmount = 0)
        {
            UIManager.ErrorMessages.AddMessage(UIManager.ErrorLabels[type], barProgressLogic, completionAmount,
                UIManager.AbilityNameLabels[ID]);
        }

        ///////////////////////////////////////////////////////////////////////////////////
        // This is always called once. Only serialization should be done here.
        ///////////////////////////////////////////////////////////////////////////////////
        public virtual void Activate()
        {
            // Overrides that drop this base call send no activation packet unless they call
            // WriteActivationPacket themselves.
            WriteActivationPacket();
        }

        ///////////////////////////////////////////////////////////////////////////////////
        // This is called five times over the span of maximum 20 frames from ability     //
        // activation. This is the space where remote ability logic, like ClientCastManager
        // pendingCasts sits. During this time any ability data should be updated (like  //
        // healing amounts, active start, end times, position history t min 1, t 0, max  //
        // ping, etc). Code that can/should be called repeatedly, set in an implicitly   //
        // synchronizedfashion, but does not require the ability to have been local to   //
        // the client should be kept in the update loop.                                 //
        ///////////////////////////////////////////////////////////////////////////////////
        public virtual void ActivateRemote(float latency)
        {
        }

        ///////////////////////////////////////////////////////////////////////////////////
        // AI
        ///////////////////////////////////////////////////////////////////////////////////
        public virtual float ShouldActivate(AIShip ai)
        {
            // AI scoring returns 0 for passives, for sage abilities on AI ships whose UIDofOwner
            // is nonzero, and for anything CanActivate rejects. Only then does the subclass score
            // run.
            if (IsPassiveAbility)
            {
                return 0;
            }

            if (IsSageAbility && ai.UIDofOwner != 0)
            {
                return 0;
            }

            if (!CanActivate())
            {
                return 0;
            }

            return ShouldActivateUniqueLogic(ai);
        }

        /// <summary>
        /// The default score of 0 means the AI never chooses an ability whose subclass does not
        /// override this.
        /// </summary>
        public virtual float ShouldActivateUniqueLogic(AIShip ai)
        {
            return 0;
        }

        /// <summary>
        /// The default of 0 means the AI never begins charging an ability whose subclass does not
        /// override this.
        /// </summary>
        public virtual float ShouldBeginCharging(AIShip ai)
        {
            return 0;
        }

        /// <summary>
        /// The second event argument is true for abilities that are not charging abilities.
        /// </summary>
        public void SignalActivation()
        {
            if (EventManager.OnAbilityActivation != null)
            {
                EventManager.OnAbilityActivation(this, !IsChargingAbility);
            }
        }

        /// <summary>
        /// The remote-side hook that raises the same event. Subclasses can change what remote
        /// clients do on activation.
        /// </summary>
        public virtual void RemoteSignalActivation()
        {
            SignalActivation();
        }

        /// <summary>
        /// The default aims straight at the target by setting a zero offset.
        /// </summary>
        public virtual void CalculateAttackOffset(AIShip ai)
        {
            ai.OffsetVectorCalculated = Vector2.Zero;
        }

        ///////////////////////////////////////////////////////////////////////////////////
        // Update
        ///////////////////////////////////////////////////////////////////////////////////
        public virtual void OnEnemyHit(ushort entityUID)
        {

        }

        /// <summary>
        /// Empty hooks for subclasses. DoLocalHitLogic, DoPendingHitLogic and ReadHitPacket call
        /// them right after the matching EventManager hit event.
        /// </summary>
        public virtual void OnFriendlyHit(ushort entityUID)
        {

        }

        public virtual void OnEnemyProjectileHit(Projectile projectile)
        {

        }

        public virtual void OnFriendlyProjectileHit(Projectile projectile)
        {

        }

        ///////////////////////////////////////////////////////////////////////////////////
        // This gets called locally on a client, when a client checks for hits, to create//
        // effects locally.
        ///////////////////////////////////////////////////////////////////////////////////
        public virtual void DoLocalHitLogic()
        {
            // Recounted from zero, so after the call TotalHits equals the number of hits just
            // dispatched.
            TotalHits = 0;

            /////////////////////////////////////////////////
            // Needed for port and fetch hooks, that need to
            // get refunded for killing something.
            /////////////////////////////////////////////////
            for (int i = HitEnemyEntityUIDs.Count - 1; i >= 0; i--)
            {
                // Iterates backward so that removing UIDs whose entity no longer exists does not
                // skip the next entry. Vanished UIDs are also dropped from the list itself.
                if (ClientManager.EByID.Keys.Contains(HitEnemyEntityUIDs[i]))
                {
                    if (EventManager.OnAbilityEntityHit != null) EventManager.OnAbilityEntityHit(this, ClientManager.EByID[HitEnemyEntityUIDs[i]], true);
                    OnEnemyHit(HitEnemyEntityUIDs[i]);
                    TotalHits++;
                }
                else
                {
                    HitEnemyEntityUIDs.RemoveAt(i);
                }
            }

            for (int i = HitFriendlyEntityUIDs.Count - 1; i >= 0; i--)
            {
                if (ClientManager.EByID.Keys.Contains(HitFriendlyEntityUIDs[i]))
                {
                    if (EventManager.OnAbilityEntityHit != null) EventManager.OnAbilityEntityHit(this, ClientManager.EByID[HitFriendlyEntityUIDs[i]], false);
                    OnFriendlyHit(HitFriendlyEntityUIDs[i]);
                    TotalHits++;
                }
                else
                {
                    HitFriendlyEntityUIDs.RemoveAt(i);
                }
            }

            // Projectile lists are walked forward without an existence check and are never pruned
            // here.
            for (int i = 0; i < HitEnemyProjectiles.Count; i++)
            {
                if (EventManager.OnAbilityProjectileHit != null) EventManager.OnAbilityProjectileHit(this, HitEnemyProjectiles[i], true);
                OnEnemyProjectileHit(HitEnemyProjectiles[i]);
                TotalHits++;
            }

            for (int i = 0; i < HitFriendlyProjectiles.Count; i++)
            {
                if (EventManager.OnAbilityProjectileHit != null) EventManager.OnAbilityProjectileHit(this, HitFriendlyProjectiles[i], false);
                OnFriendlyProjectileHit(HitFriendlyProjectiles[i]);
                TotalHits++;
            }
        }

        /// <summary>
        /// Walks every list backward and rechecks Count and the index on each pass. If an event
        /// handler or hook shrinks a list mid-loop, out-of-range indices are skipped instead of
        /// being read.
        /// </summary>
        public void DoLocalHitLogicSafe()
        {
            TotalHits = 0;

            for (int i = HitEnemyEntityUIDs.Count - 1; i >= 0; i--)
            {
                if (HitEnemyEntityUIDs.Count == 0)
                {
                    break;
                }

                if (i <= HitEnemyEntityUIDs.Count - 1)
                {
                    ushort uid;

                    if (ClientManager.EByID.Keys.Contains(HitEnemyEntityUIDs[i]))
                    {
                        uid = HitEnemyEntityUIDs[i];
                    }
                    else
                    {
                        // The missing entity is dropped and not counted, and the loop moves on to
                        // the next lower index.
                        this.HitEnemyEntityUIDs.RemoveAt(i);
                        continue;
                    }

                    if (EventManager.OnAbilityEntityHit != null) EventManager.OnAbilityEntityHit(this, ClientManager.EByID[uid], true);
                    OnEnemyHit(uid);
                    TotalHits++;
                }
            }

            for (int i = HitFriendlyEntityUIDs.Count - 1; i >= 0; i--)
            {
                if (HitFriendlyEntityUIDs.Count == 0)
                {
                    break;
                }

                if (i <= HitFriendlyEntityUIDs.Count - 1)
                {
                    ushort uid;

                    if (ClientManager.EByID.Keys.Contains(HitFriendlyEntityUIDs[i]))
                    {
                        uid = HitFriendlyEntityUIDs[i];
                    }
                    else
                    {
                        this.HitFriendlyEntityUIDs.RemoveAt(i);
                        continue;
                    }

                    if (EventManager.OnAbilityEntityHit != null) EventManager.OnAbilityEntityHit(this, ClientManager.EByID[uid], false);
                    OnFriendlyHit(uid);
                    TotalHits++;
                }
            }

            // Projectile entries are dispatched without checking that the projectile still exists.
            for (int i = HitEnemyProjectiles.Count - 1; i >= 0; i--)
            {
                if (HitEnemyProjectiles.Count == 0)
                {
                    break;
                }

                if (i <= HitEnemyProjectiles.Count - 1)
                {
                    var proj = HitEnemyProjectiles[i];

                    if (EventManager.OnAbilityProjectileHit != null) EventManager.OnAbilityProjectileHit(this, proj, true);
                    OnEnemyProjectileHit(proj);
                    TotalHits++;
                }
            }

            for (int i = HitFriendlyProjectiles.Count - 1; i >= 0; i--)
            {
                if (HitFriendlyProjectiles.Count == 0)
                {
                    break;
                }

                if (i <= HitFriendlyProjectiles.Count - 1)
                {
                    var proj = HitFriendlyProjectiles[i];

                    if (EventManager.OnAbilityProjectileHit != null) EventManager.OnAbilityProjectileHit(this, proj, false);
                    OnFriendlyProjectileHit(proj);
                    TotalHits++;
                }
            }
        }


        /// <summary>
        /// Enemy or friendly is decided when the hit resolves, using the owner's
        /// EntityIsEnemySmart, because the packet does not say which. Unresolved entries stay
        /// queued for the next update. The owner must be present in EByID.
        /// </summary>
        public void DoPendingHitLogic()
        {
            var owner = ClientManager.EByID[OwnerUID];

            for (var i = PendingEntityHits.Count - 1; i >= 0; i--)
            {
                if (ClientManager.EByID.Keys.Contains(PendingEntityHits[i].UID))
                {
                    var e = ClientManager.EByID[PendingEntityHits[i].UID];

                    // ActivationPosition becomes the target's current position plus the sent
                    // offset, so the hooks below see the hit point.
                    if (WritesRelativeHitPositions)
                    {
                        ActivationPosition = e.Position2D + PendingEntityHits[i].RelativeHitPosition;
                    }

                    if (owner.EntityIsEnemySmart(e))
                    {
                        if(EventManager.OnAbilityEntityHit != null) EventManager.OnAbilityEntityHit(this, e, true);
                        OnEnemyHit(PendingEntityHits[i].UID);
                    }
                    else
                    {
                        if (EventManager.OnAbilityEntityHit != null) EventManager.OnAbilityEntityHit(this, e, false);
                        OnFriendlyHit(PendingEntityHits[i].UID);
                    }

                    PendingEntityHits.RemoveAt(i);
                }
            }

            // A projectile hit resolves only when both the projectile's owner entity and the
            // projectile ID in its ActiveProjectiles are present. Its side is judged from that
            // owner entity.
            for (var i = PendingProjectileHits.Count - 1; i >= 0; i--)
            {
                var owner_uid = PendingProjectileHits[i].OwnerUID;

                if (ClientManager.EByID.Keys.Contains(owner_uid))
                {
                    var e = ClientManager.EByID[owner_uid];
                    var uid = PendingProjectileHits[i].ProjectileID;

                    if (e.ActiveProjectiles.Keys.Contains(uid))
                    {
                        if (WritesRelativeHitPositions)
                        {
                            ActivationPosition = e.ActiveProjectiles[uid].Position + PendingProjectileHits[i].RelativeHitPosition;
                        }

                        if (owner.EntityIsEnemySmart(e))
                        {
                            if(EventManager.OnAbilityProjectileHit != null) EventManager.OnAbilityProjectileHit(this, e.ActiveProjectiles[uid], true);
                            OnEnemyProjectileHit(e.ActiveProjectiles[uid]);
                        }
                        else
                        {
                            if (EventManager.OnAbilityProjectileHit != null) EventManager.OnAbilityProjectileHit(this, e.ActiveProjectiles[uid], false);
                            OnFriendlyProjectileHit(e.ActiveProjectiles[uid]);
                        }

                        PendingProjectileHits.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the pending hits and the projectile grouping map untouched. ClearPendingHits
        /// handles the pending lists.
        /// </summary>
        public virtual void ClearHitLists()
        {
            TotalHits = 0;
            HitEnemyEntityUIDs.Clear();
            HitFriendlyEntityUIDs.Clear();
            HitEnemyProjectiles.Clear();
            HitFriendlyProjectiles.Clear();
        }

        /// <summary>
        /// Keeps only the UID nearest to pos by squared distance. For hits at distances 3 and 5,
        /// only the first remains. If the list is empty, or the winner's UID is 0, the list is left
        /// as it was.
        /// </summary>
        public void GetNearestHit(List<ushort> uids, Vector2 pos)
        {
            var best = float.MaxValue;
            ushort bestUID = 0;
            var dp = new Vector2();
            var dist = 0f;
            var epos = new Vector2();

            for (var i = 0; i < uids.Count; ++i)
            {
                epos = ClientManager.EByID[uids[i]].Position2D;
                dp.X = pos.X - epos.X;
                dp.Y = pos.Y - epos.Y;
                dist = dp.X * dp.X + dp.Y * dp.Y;

                if (dist < best)
                {
                    bestUID = uids[i];
                    best = dist;
                }
            }

            if (bestUID != 0)
            {
                uids.Clear();
                uids.Add(bestUID);
            }
        }

        /// <summary>
        /// Selection sort keeping two parallel lists, UIDs and squared distances from
        /// ActivationPosition, in step. Squared distances [25, 4, 9] become [4, 9, 25], with the
        /// UIDs swapped the same way. The cost is O(n²), and every UID must exist in EByID.
        /// </summary>
        public void SortEnemyHitsByDistance(List<float> distances)
        {
            distances.Clear();
            var diff = new Vector2();

            for (var i = 0; i < HitEnemyEntityUIDs.Count; i++)
            {
                diff = ClientManager.EByID[HitEnemyEntityUIDs[i]].Position2D - ActivationPosition;
                distances.Add(diff.X * diff.X + diff.Y * diff.Y);
            }

            var min = float.MaxValue;
            var bestIndex = 0;
            var tempF = 0f;
            ushort tempU = 0;

            for (var i = 0; i < HitEnemyEntityUIDs.Count; i++)
            {
                min = float.MaxValue;
                bestIndex = i;

                for (var j = i; j < HitEnemyEntityUIDs.Count; j++)
                {
                    if (distances[j] < min)
                    {
                        min = distances[j];
                        bestIndex = j;
                    }
                }

                tempF = distances[i];
                distances[i] = distances[bestIndex];
                distances[bestIndex] = tempF;


                tempU = HitEnemyEntityUIDs[i];
                HitEnemyEntityUIDs[i] = HitEnemyEntityUIDs[bestIndex];
                HitEnemyEntityUIDs[bestIndex] = tempU;
            }
        }

        /// <summary>
        /// Ignores entities behind actPos, where the dot product with dir is below 0. It then picks
        /// the smallest |dir × diff|, which is the perpendicular distance to the ray when dir has
        /// unit length. The list is always cleared, so it ends empty when nothing lies ahead.
        /// </summary>
        public void GetHitClosestToDirection(List<ushort> uids, Vector2 actPos, Vector2 dir)
        {
            Entity e;
            var magnitude = 0f;
            var smallestMagnitude = float.MaxValue;
            var diff = new Vector2();
            ushort index = 0;

            for (var i = 0; i < uids.Count; ++i)
            {
                e = ClientManager.EByID[uids[i]];
                diff.X = e.Position2D.X - actPos.X;
                diff.Y = e.Position2D.Y - actPos.Y;

                if (dir.X * diff.X + dir.Y * diff.Y < 0)
                    continue;
                
                magnitude = Math.Abs(dir.X * diff.Y - dir.Y * diff.X);

                if (magnitude < smallestMagnitude)
                {
                    smallestMagnitude = magnitude;
                    index = uids[i];
                }
            }

            uids.Clear();

            if (index != 0)
            {
                uids.Add(index);
            }
        }

        /// <summary>
        /// Removes UIDs without line of sight from vPos under the given faction, radius and
        /// obstruct type. It walks backward so removals don't skip entries.
        /// </summary>
        public void FilterHitsByLOS(List<ushort> uids, FactionType vFaction, Vector2 vPos, float vRadius, ObstructType oType)
        {
            Entity e;

            for (var i = uids.Count - 1; i >= 0; --i)
            {
                e = ClientManager.EByID[uids[i]];
                if (!ClientManager.CheckLineOfSight(vFaction, vPos, vRadius, e.Position2D, oType, OwnerUID))
                {
                    uids.RemoveAt(i);
                }
            }
        }

        public void FilterHitsByDistance(List<ushort> uids, Vector2 vPos, float distance)
        {
            // Squared once so the loop can compare squared lengths without square roots. For
            // distance 10 the limit is 100, and an entity at offset (6, 8) gives exactly 100 and
            // is kept.
            distance *= distance;
            Entity e;
            var diff = new Vector2();

            for (var i = uids.Count - 1; i >= 0; --i)
            {
                e = ClientManager.EByID[uids[i]];
                diff.X = vPos.X - e.Position2D.X;
                diff.Y = vPos.Y - e.Position2D.Y;

                if (diff.X * diff.X + diff.Y * diff.Y > distance)
                {
                    uids.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes every WObject archetype entity from the list.
        /// </summary>
        public void FilterOutWObjectHits(List<ushort> uids)
        {
            for (var i = uids.Count - 1; i >= 0; --i)
            {
                if (ClientManager.EByID[uids[i]].GetArchetype() == Archetype.WObject)
                {
                    uids.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Filters only when at least one entry is not a WObject. A list made only of WObjects is
        /// left alone, so [WObject, ship] becomes [ship] while [WObject, WObject] stays.
        /// </summary>
        public void FilterOutWObjectHitsSmart(List<ushort> uids)
        {
            for (var i = 0; i < uids.Count; i++)
            {
                if (ClientManager.EByID[uids[i]].GetArchetype() != Archetype.WObject)
                {
                    FilterOutWObjectHits(uids);
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps only entities whose UIDofOwner is 0 and removes the rest.
        /// </summary>
        public void FilterOutUnmannedHits(List<ushort> uids)
        {
            for (var i = uids.Count - 1; i >= 0; --i)
            {
                if (ClientManager.EByID[uids[i]].UIDofOwner != 0)
                {
                    uids.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Filters only when at least one entry has UIDofOwner 0, so a list made only of owned
        /// entities is not emptied.
        /// </summary>
        public void FilterOutUnmannedHitsSmart(List<ushort> uids)
        {
            for (var i = 0; i < uids.Count; i++)
            {
                if (ClientManager.EByID[uids[i]].UIDofOwner == 0)
                {
                    FilterOutUnmannedHits(uids);
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps entries for which valid returns true, walking backward so removals don't skip
        /// entries.
        /// </summary>
        public void FilterOutHits(List<ushort> uids, InstanceBool<Entity> valid)
        {
            for (var i = uids.Count - 1; i >= 0; --i)
            {
                if (!valid(ClientManager.EByID[uids[i]]))
                {
                    uids.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes entities with a nonzero UIDofOwner or IsWObject in a single pass.
        /// </summary>
        public void FilterOutUnmannedAndObjects(List<ushort> uids)
        {
            Entity e;

            for (var i = uids.Count - 1; i >= 0; --i)
            {
                e = ClientManager.EByID[uids[i]];

                if (e.UIDofOwner != 0 || e.IsWObject)
                {
                    uids.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes attached entities.
        /// </summary>
        public void FilterOutAttached(List<ushort> uids)
        {
            Entity e;

            for (var i = uids.Count - 1; i >= 0; --i)
            {
                e = ClientManager.EByID[uids[i]];

                if (e.IsAttached)
                {
                    uids.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes entities whose Priority is strictly below the threshold, so an entity at exactly
        /// 0.01 survives the default.
        /// </summary>
        public void FilterOutPriority(List<ushort> uids, float priorityThreshold = 0.01f)
        {
            Entity e;

            for (var i = uids.Count - 1; i >= 0; --i)
            {
                e = ClientManager.EByID[uids[i]];

                if (e.Priority < priorityThreshold)
                {
                    uids.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Filters only when some entry is strictly above the threshold. [0.005, 0.5] becomes
        /// [0.5], but [0.005, 0.01] stays unchanged because nothing exceeds 0.01.
        /// </summary>
        public void FilterOutPrioritySmart(List<ushort> uids, float priorityThreshold = 0.01f)
        {
            for (var i = 0; i < uids.Count; i++)
            {
                if (ClientManager.EByID[uids[i]].Priority > priorityThreshold)
                {
                    FilterOutPriority(uids, priorityThreshold);
                    return;
                }
            }
        }

        /// <summary>
        /// Checks membership only. The other filters index EByID directly, so running this one
        /// first keeps them from looking up UIDs that are gone.
        /// </summary>
        public void FilterOutNonExistent(List<ushort> uids)
        {
            for (var i = uids.Count - 1; i >= 0; --i)
            {
                if (!ClientManager.EByID.ContainsKey(uids[i]))
                {
                    uids.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Uses the hit lists as scratch space. It fills them with a circle query, scores the
        /// enemies and then clears every hit list, so any hits gathered earlier are lost. It sets
        /// TargetUID and returns it, and the result is 0 when no enemy lies ahead.
        /// </summary>
        public ushort GetTargetUIDNearestToDirection(Vector2 direction, float radius, bool canHitUntargetable = false)
        {
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, radius, canHitUntargetable, true);

            var smallestMagnitude = float.MaxValue;
            TargetUID = 0;

            for (var i = 0; i < HitEnemyEntityUIDs.Count; ++i)
            {
                var e = ClientManager.EByID[HitEnemyEntityUIDs[i]];
                // DisplayState is three-dimensional, and its X and Z are compared against the 2D
                // ActivationPosition's X and Y.
                var diffVector = new Vector2
                {
                    X = e.DisplayState.Position.X - ActivationPosition.X,
                    Y = e.DisplayState.Position.Z - ActivationPosition.Y
                };

                var dot = direction.X * diffVector.X + direction.Y * diffVector.Y;

                if (dot < 0)
                {
                    continue;
                }

                var magnitude = Math.Abs(direction.X * diffVector.Y - direction.Y * diffVector.X);
                var eArch = e.GetArchetype();

                if (eArch == Archetype.WObject)
                {
                    // Multiplying by 10 makes world objects lose to ships unless they are ten
                    // times closer to the line.
                    magnitude *= 10;
                }

                if (magnitude < smallestMagnitude)
                {
                    smallestMagnitude = magnitude;
                    TargetUID = e.UID;
                }
            }

            ClearHitLists();

            return TargetUID;
        }

        ///////////////////////////////////////////////////////////////////////////////////
        // Every Activate method must end with a call to this. The ability packet can also
        // be sent from fetch the target, asking to pull the target, teleport, anything
        // that does not require extra data to be serialized on a client
        ///////////////////////////////////////////////////////////////////////////////////
        public void WriteActivationPacket()
        {
            // Layout: packet type byte, OwnerUID, ID, then the subclass payload with a size
            // prefix. Nothing is written when packet writing is off or ChargingAbility is set.
            if (NetManager.ShouldWritePackets == 1 && ChargingAbility == null)
            {
                NetManager.Writer.Write((byte)PacketType.AbilityActivation);
                NetManager.Writer.Write(OwnerUID);                                                              //OwnerUID
                NetManager.Writer.Write(ID);                                                                    //ID
                NetManager.PrefixPacketSizeToWriterDynamic(WriteUniqueActivationData, NetManager.Writer);       // Custom Logic
            }
        }
        //////////////////////////////////////////////////////////////////////////////
        // This will write the packet suffix for an inheriting ability in an overriden
        // WriteActivationPacket method
        //////////////////////////////////////////////////////////////////////////////
        public virtual void WriteUniqueActivationData()
        {
            // To be overridden in derived class
        }
        //////////////////////////////////////////////////////////////////////////////
        // To be called in overridden ReadActivationPacket in the derived class.
        //////////////////////////////////////////////////////////////////////////////
        public virtual void ReadActivationPacket()
        {
            // To be overridden
        }

        /// <summary>
        /// Same header layout as the activation packet under the AbilityUpdate type. Unlike that
        /// one, it does not check ChargingAbility.
        /// </summary>
        protected void WriteUpdatePacket()
        {
            if (NetManager.ShouldWritePackets == 1)
            {
                NetManager.Writer.Write((byte)PacketType.AbilityUpdate);
                NetManager.Writer.Write(OwnerUID);
                NetManager.Writer.Write(ID);
                NetManager.PrefixPacketSizeToWriterDynamic(WriteUniqueUpdatePacket, NetManager.Writer);
            }
        }

        public virtual void WriteUniqueUpdatePacket()
        {
            //overriden  
        }

        /// <summary>
        /// Receives the latency so subclasses can adjust time-based state.
        /// </summary>
        public virtual void ReadUpdatePacket(float latency) { }

        /// <summary>
        /// Writes the offset from the enemy to the hit point. With ActivationPosition (10, 5) and
        /// the enemy at (7, 1), it sends (3, 4). DoRelativeEnemyHitPositionLogic adds the offset
        /// back onto the enemy's position on the receiver.
        /// </summary>
        protected virtual void WriteRelativeEnemyHitPosition(int index)
        {
            NetManager.WriteAsHalfVector2(ActivationPosition - ClientManager.EByID[HitEnemyEntityUIDs[index]].Position2D);
        }

        /// <summary>
        /// Enemy and friendly entity hits share one count and are not marked by side. ReadHitPacket
        /// reads them as one list and re-derives the side with EntityIsEnemySmart. Projectile hits
        /// follow, grouped by owner UID.
        /// </summary>
        public virtual void WriteOnActivateHitPacket()
        {
            NetManager.Writer.WriteDynamicUInt(HitEnemyEntityUIDs.Count + HitFriendlyEntityUIDs.Count);

            for (var i = 0; i < HitEnemyEntityUIDs.Count; i++)
            {
                NetManager.Writer.Write(HitEnemyEntityUIDs[i]);
                if (WritesRelativeHitPositions)
                {
                    WriteRelativeEnemyHitPosition(i);
                }
            }

            for (var i = 0; i < HitFriendlyEntityUIDs.Count; i++)
            {
                NetManager.Writer.Write(HitFriendlyEntityUIDs[i]);
                if (WritesRelativeHitPositions)
                {
                    NetManager.WriteAsHalfVector2(ActivationPosition - ClientManager.EByID[HitFriendlyEntityUIDs[i]].Position2D);
                }
            }

            ////////////////////
            // each buffer needs to also have a list of affected targets, a ProjectileIDsByEntityUIDs sorta, though the rarity of this happening means a lot of wasted memory. 
            // these things only matter when
            // -AE     AOE should do this, since all other affects should be visible
            // -Boomerang we use this
            // Also these things only matter when a touch, because collision is mushy with spheres, box 3 days
            // Will be very rare
            for (var i = 0; i < HitEnemyProjectiles.Count; i++)
            {
                // Groups projectile IDs under their owner's UID so that each owner is written
                // once. The map is expected to be empty on entry and is cleared at the end.
                if (!ProjectileIDsByEntityUIDs.Keys.Contains(HitEnemyProjectiles[i].OwnerUID))
                {
                    ProjectileIDsByEntityUIDs.Add(HitEnemyProjectiles[i].OwnerUID, new List<ushort>());
                }

                ProjectileIDsByEntityUIDs[HitEnemyProjectiles[i].OwnerUID].Add(HitEnemyProjectiles[i].ID);
            }

            for (var i = 0; i < HitFriendlyProjectiles.Count; i++)
            {
                if (!ProjectileIDsByEntityUIDs.Keys.Contains(HitFriendlyProjectiles[i].OwnerUID))
                {
                    ProjectileIDsByEntityUIDs.Add(HitFriendlyProjectiles[i].OwnerUID, new List<ushort>());
                }

                ProjectileIDsByEntityUIDs[HitFriendlyProjectiles[i].OwnerUID].Add(HitFriendlyProjectiles[i].ID);
            }

            NetManager.Writer.WriteDynamicUInt(ProjectileIDsByEntityUIDs.Keys.Count);

            foreach (ushort key in ProjectileIDsByEntityUIDs.Keys)
            {
                var owneruid = key;
                NetManager.Writer.Write(owneruid);

                var numProjIDs = ProjectileIDsByEntityUIDs[owneruid].Count;
                NetManager.Writer.WriteDynamicUInt(numProjIDs);

                for (var i = 0; i < numProjIDs; i++)
                {
                    NetManager.Writer.Write(ProjectileIDsByEntityUIDs[owneruid][i]);
                    if (WritesRelativeHitPositions)
                    {
                        // The offset is taken from the projectile's current position, so the
                        // projectile must still be in its owner's ActiveProjectiles.
                        NetManager.WriteAsHalfVector2(ActivationPosition - ClientManager.EByID[owneruid].ActiveProjectiles[ProjectileIDsByEntityUIDs[owneruid][i]].Position);
                    }
                }
            }

            ProjectileIDsByEntityUIDs.Clear();
        }

        /// <summary>
        /// Sends only when packets are being written, something was hit this pass and
        /// CooldownRemaining differs from Cooldown.
        /// </summary>
        public virtual void WriteTickHitPacket()
        {
            if (NetManager.ShouldWritePackets == 1 && TotalHits > 0 && CooldownRemaining != Cooldown)
            {
                NetManager.Writer.Write((byte)PacketType.AbilityHit);
                NetManager.Writer.Write(OwnerUID);
                NetManager.Writer.Write(ID);
                NetManager.PrefixPacketSizeToWriterDynamic(WriteOnActivateHitPacket, NetManager.Writer);
            }
        }

        /// <summary>
        /// Reverses WriteRelativeEnemyHitPosition. With the enemy now at (7.2, 1) and offset (3,
        /// 4), ActivationPosition becomes (10.2, 5).
        /// </summary>
        protected virtual void DoRelativeEnemyHitPositionLogic(ushort uid, Vector2 relativeHitPosition)
        {
            ActivationPosition = ClientManager.EByID[uid].Position2D + relativeHitPosition;
        }

        /// <summary>
        /// Reads every field even for hits it cannot apply, so the stream stays aligned. When the
        /// owner is unknown, all hits are queued as pending. ActivationPosition is saved and
        /// restored around the hooks.
        /// </summary>
        public virtual void ReadHitPacket()
        {
            var owner = ClientManager.EByID.ContainsKey(OwnerUID) ? ClientManager.EByID[OwnerUID] : null;

            Entity e;

            var actPosHolder = ActivationPosition;

            CalculateEstimatedLatency();

            Vector2 relativeHitPosition = new Vector2();

            // This count covers enemy and friendly entities together, matching the writer's
            // combined count.
            var enemyHits = NetManager.Reader.ReadDynamicUInt16();

            for (var i = 0; i < enemyHits; i++)
            {
                var uid = NetManager.Reader.ReadUInt16();
                // The offset is read before the existence check so that skipped hits still consume
                // their bytes. Without the flag, relativeHitPosition stays at zero.
                if (WritesRelativeHitPositions)
                {
                     relativeHitPosition = NetManager.ReadHalfVector2();
                }

                if (owner != null && ClientManager.EByID.Keys.Contains(uid))
                {
                    e = ClientManager.EByID[uid];
                    if (WritesRelativeHitPositions)
                    {
                        DoRelativeEnemyHitPositionLogic(uid, relativeHitPosition);
                    }

                    if (owner.EntityIsEnemySmart(e))
                    {
                        if (EventManager.OnAbilityEntityHit != null) EventManager.OnAbilityEntityHit(this, e, true);
                        OnEnemyHit(uid);
                    }
                    else
                    {
                        if (EventManager.OnAbilityEntityHit != null) EventManager.OnAbilityEntityHit(this, e, false);
                        OnFriendlyHit(uid);
                    }
                }
                else
                {
                    PendingEntityHits.Add(new PendingAbilityEntityHit(uid, relativeHitPosition));
                }
            }

            var numProjIDsHit = NetManager.Reader.ReadDynamicUInt16();
            var numProjIDs = 0;

            for (var i = 0; i < numProjIDsHit; i++)
            {
                var owneruid = NetManager.Reader.ReadUInt16();

                // Unknown projectile owners take the else branch, which still reads their IDs and
                // queues them as pending.
                if (owner != null && ClientManager.EByID.Keys.Contains(owneruid))
                {
                    e = ClientManager.EByID[owneruid];

                    numProjIDs = NetManager.Reader.ReadDynamicUInt16();

                    for (var j = 0; j < numProjIDs; j++)
                    {
                        var uid = NetManager.Reader.ReadUInt16();
                        if (WritesRelativeHitPositions)
                        {
                            relativeHitPosition = NetManager.ReadHalfVector2();
                        }

                        if (e.ActiveProjectiles.Keys.Contains(uid))
                        {
                            var proj = e.ActiveProjectiles[uid];

                            if (WritesRelativeHitPositions)
                            {
                                ActivationPosition = proj.Position + relativeHitPosition;
                            }

                            if (owner.EntityIsEnemySmart(e))
                            {
                                if (EventManager.OnAbilityProjectileHit != null) EventManager.OnAbilityProjectileHit(this, proj, true);
                                OnEnemyProjectileHit(proj);
                            }
                            else
                            {
                                if (EventManager.OnAbilityProjectileHit != null) EventManager.OnAbilityProjectileHit(this, proj, false);
                                OnFriendlyProjectileHit(proj);
                            }
                        }
                        else
                        {
                            PendingProjectileHits.Add(new PendingAbilityProjectileHit(owneruid, uid, relativeHitPosition));
                        }
                    }
                }
                else
                {
                    numProjIDs = NetManager.Reader.ReadDynamicUInt16();
                    for (var j = 0; j < numProjIDs; j++)
                    {
                        var uid = NetManager.Reader.ReadUInt16();
                        if (WritesRelativeHitPositions)
                        {
                            relativeHitPosition = NetManager.ReadHalfVector2();
                        }

                        PendingProjectileHits.Add(new PendingAbilityProjectileHit(owneruid, uid, relativeHitPosition));
                    }
                }
            }

            // Restores the position overwritten while the hooks ran.
            ActivationPosition = actPosHolder;
        }

        /// <summary>
        /// Zero for an owner UID of 0 or a local owner. Otherwise it is the owner's client latency
        /// plus half the time between non-client updates.
        /// </summary>
        public void CalculateEstimatedLatency()
        {
            if (this.OwnerUID == 0)
            {
                EstimatedLatency = 0;
                return;
            }

            var owner = ClientManager.EByID[this.OwnerUID];

            if (owner.IsLocal == 1)
            {
                EstimatedLatency = 0;
                return;
            }

            EstimatedLatency = NetManager.GetLatency(ClientManager.EByID[OwnerUID].ClientID) + NetManager.TimeBetweenNonClientUpdatesHalf;
        }

        /// <summary>
        /// The default creates no projectile.
        /// </summary>
        public virtual Projectile CreateRemoteProjectile()
        {
            return null;
        }

        ///////////////////////////////////////////////////////////////////////////////////
        // Serialization Logic
        ///////////////////////////////////////////////////////////////////////////////////

        protected void WriteActivationTime()
        {
            // Writes a single float that ReadActivationTime reads back as NetworkActivationTime.
            NetManager.Writer.Write(ClientManager.TotalGameTimeSeconds);
        }

        protected void WriteActivationPosition()
        {
            NetManager.WriteAsHalfVector2(ActivationPosition);
        }

        protected void WriteOwnerOrientation()
        {
            // Reduced modulo 2π before packing to half precision, so the angle stays between −2π
            // and 2π, where the format keeps more precision.
            var r = new HalfSingle(ClientManager.EByID[OwnerUID].SimulationState.Rotation % MathHelper.TwoPi);
            NetManager.Writer.Write(r.PackedValue);
        }

        protected void WriteOwnerTarget()
        {
            // Writes the owner entity's own TargetUID, while WriteTarget writes this ability's
            // TargetUID.
            NetManager.Writer.Write(ClientManager.EByID[OwnerUID].TargetUID);
        }

        protected void WriteTarget()
        {
            NetManager.Writer.Write(TargetUID);
        }

        protected void WriteActivationTimeOwnerPositionAndOrientation()
        {
            // The order must match ReadActivationTimeOwnerPositionAndOrientation: float time,
            // half-vector position, then packed orientation.
            NetManager.Writer.Write(ClientManager.TotalGameTimeSeconds);
            NetManager.WriteAsHalfVector2(ActivationPosition);
            var orientation = new HalfSingle(ClientManager.EByID[OwnerUID].SimulationState.Rotation % MathHelper.TwoPi);
            NetManager.Writer.Write(orientation.PackedValue);
        }

        protected void WriteChargeRatio()
        {
            // Writes only for charging abilities. The reader applies the same test, so both ends
            // need matching ChargingAbility states.
            if (ChargingAbility != null)
            {
                NetManager.WriteAsHalfSingle(ChargeRatio);
            }
        }

        protected void WriteCurrentPayload()
        {
            // Written only for abilities with a payload, mirroring ReadCurrentPayload.
            if (MaxPayload > 0)
            {
                NetManager.Writer.Write(CurrentPayload);
            }
        }

        protected void WriteOwnerVelocity()
        {
            // Packs velocity X and Z into one 32-bit value, which ReadOwnerVelocity reads back
            // with ReadUInt32.
            var hv = new HalfVector2(
                    ClientManager.EByID[OwnerUID].SimulationState.Velocity.X,
                    ClientManager.EByID[OwnerUID].SimulationState.Velocity.Z);
            NetManager.Writer.Write(hv.PackedValue);
        }

        protected void WriteActivationDirection()
        {
            // Sends direction as one angle. ReadActivationDirection rebuilds it with cos and +sin,
            // unlike the orientation readers, which use −sin.
            NetManager.WriteAsHalfSingle((float)Math.Atan2(ActivationDirection.Y, ActivationDirection.X));
        }

        protected void WriteHitEnemyEntityUIDs()
        {
            // The count is written as a single byte, the same width ReadHitEnemyEntityUIDs reads.
            NetManager.Writer.Write((byte)HitEnemyEntityUIDs.Count);

            for (var i = 0; i < HitEnemyEntityUIDs.Count; i++)
            {
                NetManager.Writer.Write(HitEnemyEntityUIDs[i]);
            }
        }

        protected void ReadActivationTime()
        {
            // Back-dates the local clock by the estimated latency, so elapsed 12.0 with latency
            // 0.1 gives 11.9. The sender's time is then read as NetworkActivationTime.
            ActivationTime = ClientManager.TotalElapsedGameTimeSeconds - EstimatedLatency;

            //this can be wrecked by packet loss, but is key so that the ability's pending
            //hits can occur in an accurate amount of time
            NetworkActivationTime = NetManager.Reader.ReadSingle();
        }

        protected void ReadActivationPosition()
        {
            //note that activation position is not necessary for remote casters
            //because the remote target DisplayState.Position is used 
            ActivationPosition = NetManager.ReadHalfVector2();
        }

        protected void ReadOwnerOrientation()
        {
            // Rebuilds a direction from the packed rotation using cos for X and negative sin for
            // Y.
            var orientation = new HalfSingle() { PackedValue = NetManager.Reader.ReadUInt16() };
            
            var direction = orientation.ToSingle();
            ActivationDirection.X = (float)Math.Cos(direction);
            ActivationDirection.Y = (float)-Math.Sin(direction);
        }

        protected void ReadTarget()
        {
            // Accepts the target only if it is nonzero and exists locally. Otherwise TargetUID
            // becomes 0.
            var uid = NetManager.Reader.ReadUInt16();

            //both the owner and the target need to be alive for the ability to make any sense
            if (uid != 0 && ClientManager.EByID.Keys.Contains(uid))
            {
                TargetUID = uid;
            }
            else
            {
                TargetUID = 0;
            }
        }

        protected void ReadActivationTimeOwnerPositionAndOrientation()
        {
            // Reads the fields in the same order WriteActivationTimeOwnerPositionAndOrientation
            // writes them.
            ActivationTime = ClientManager.TotalElapsedGameTimeSeconds - EstimatedLatency;
            NetworkActivationTime = NetManager.Reader.ReadSingle();
            ActivationPosition = NetManager.ReadHalfVector2();

            var orientation = new HalfSingle() { PackedValue = NetManager.Reader.ReadUInt16() };

            var direction = orientation.ToSingle();
            ActivationDirection.X = (float)Math.Cos(direction);
            ActivationDirection.Y = (float)-Math.Sin(direction);
        }

        protected void ReadChargeRatio()
        {
            // Reads only for charging abilities, matching WriteChargeRatio.
            if (ChargingAbility != null)
            {
                ChargeRatio = NetManager.ReadHalfSingle();
            }
        }

        protected void ReadCurrentPayload()
        {
            if (MaxPayload > 0)
            {
                // Reads only for abilities with a payload, matching WriteCurrentPayload.
                CurrentPayload = NetManager.Reader.ReadByte();
            }
        }

        protected Vector2 ReadOwnerVelocity()
        {
            // The returned vector's X and Y hold the sender's velocity X and Z.
            var hv = new HalfVector2() { PackedValue = NetManager.Reader.ReadUInt32() };
            return hv.ToVector2();
        }

        protected void ReadActivationDirection()
        {
            // Converts the sent angle back into a direction with cos and sin.
            var direction = NetManager.ReadHalfSingle();
            ActivationDirection.X = (float)Math.Cos(direction);
            ActivationDirection.Y = (float)Math.Sin(direction);
        }

        protected void ReadHitEnemyEntityUIDs()
        {
            // Replaces the list contents with up to 255 UIDs, as the count is one byte.
            HitEnemyEntityUIDs.Clear();
            var numHits = NetManager.Reader.ReadByte();

            for (var i = 0; i < numHits; i++)
            {
                HitEnemyEntityUIDs.Add(NetManager.Reader.ReadUInt16());
            }
        }

        public virtual void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            
        }

        ///////////////////////////////////////////////////////////////////////////////////
        // Complimentary methods to Swap Ship and Fetch
        ///////////////////////////////////////////////////////////////////////////////////
        public virtual void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            
        }

        /// <summary>
        /// Empty hooks for charge indicator visuals. The base class draws nothing.
        /// </summary>
        public virtual void BeginChargeIndicator(IANode node)
        {
            
        }

        public virtual void UpdateChargeIndicator(IANode node, float chargeRatio)
        {
            
        }

        public virtual void EndChargeIndicator(IANode node)
        {
            
        }

        //////////////////////////////////////////////////////////////////////////////
        // Sorting and Comparision Logic
        // For sorting abilities in the priority queue of the AI
        // and the processing of CastQueves for remote clients
        //////////////////////////////////////////////////////////////////////////////
        
        public int CompareTo(Ability other)
        {
            // ushort operands are promoted to int, so the difference cannot overflow. For example,
            // 5 − 12 gives −7, so ID 5 sorts first.
            return ID - other.ID;
        }

        // Required for error checking in adding pending cast indexes to pending aggrodrive lists
        public bool Equals(Ability other)
        {
            // Compares IDs only, so instances built from the same blueprint ID compare equal even
            // with different owners.
            return this.ID == other.ID;
        }
        //////////////////////////////////////////////////////////////////////////////
        // These are mostly for cleaning up emitters nodes, but on recreate ability
        // will allow recreation in future versions.
        //////////////////////////////////////////////////////////////////////////////
        public virtual void Dispose()
        { 
        }

        //////////////////////////////////////////////////////////////////////////////
        // Required Abilities Methods
        //////////////////////////////////////////////////////////////////////////////

        public string GetAbilityFlagList()
        {
            // Each set flag appends a "|"-prefixed tag. AE plus Cone gives "|<Area of Effect
            // Ability>|<Cone Ability>", and no flags gives an empty string.
            string flagList = "";

            if (this.IsAEAbility)
                flagList += "|<Area of Effect Ability>";
            if (this.IsChargingAbility)
                flagList += "|<Charged Ability>";
            if (this.IsConeAbility)
                flagList += "|<Cone Ability>";
            if (this.IsProjectileAbility)
                flagList += "|<Projectile Ability>";
            if (this.IsHomingProjectileAbility)
                flagList += "|<Homing Projectile Ability>";
            if (this.IsLaserAbility)
                flagList += "|<Laser Ability>";
            if (this.IsMeleeAbility)
                flagList += "|<Melee Ability>";
            if (this.IsMineAbility)
                flagList += "|<Mine Ability>";
            if (this.IsMovementAbility)
                flagList += "|<Movement Ability>";
            if (this.IsTeleportAbility)
                flagList += "|<Teleport Ability>";
            if (this.IsRocketAbility)
                flagList += "|<Rocket Ability>";
            if (this.IsDeployAbility)
                flagList += "|<Deploy Ability>";
            if (this.IsImpulseAbility)
                flagList += "|<Impulse Ability>";
            if (this.IsGeminiBuilder)
                flagList += "|<Gemini Builder Ability>";
            if (this.IsGeminiConsumer)
                flagList += "|<Gemini Consumer Ability>";
            if (this.IsStealthAbility)
                flagList += "|<Stealth Ability>";
            if (this.IsHologramAbility)
                flagList += "|<Hologram Ability>";

            if (AbilityManager.IsCasterMathAbility(this))
                flagList += "|<Math Ability>";


            return flagList;
        }

        public virtual void CopyFromBlueprint(Ability blueprint)
        {
            // Copies the classification flags plus CanModifyCooldown and Rank. Because
            // IsSageAbility is assigned before DisabledActivateEnabled, the blueprint's
            // DisabledActivateEnabled value wins.
            this.IsAEAbility = blueprint.IsAEAbility;
            this.IsChargingAbility = blueprint.IsChargingAbility;
            this.IsConeAbility = blueprint.IsConeAbility;
            this.IsDeployAbility = blueprint.IsDeployAbility;
            this.IsGeminiBuilder = blueprint.IsGeminiBuilder;
            this.IsGeminiConsumer = blueprint.IsGeminiConsumer;
            this.IsHomingProjectileAbility = blueprint.IsHomingProjectileAbility;
            this.IsImpulseAbility = blueprint.IsImpulseAbility;
            this.IsLaserAbility = blueprint.IsLaserAbility;
            this.IsMeleeAbility = blueprint.IsMeleeAbility;
            this.IsMineAbility = blueprint.IsMineAbility;
            this.IsMovementAbility = blueprint.IsMovementAbility;
            this.IsTeleportAbility = blueprint.IsTeleportAbility;
            this.IsPassiveAbility = blueprint.IsPassiveAbility;
            this.IsHologramAbility = blueprint.IsHologramAbility;
            this.IsProjectileAbility = blueprint.IsProjectileAbility;
            this.IsRocketAbility = blueprint.IsRocketAbility;
            this.IsSageAbility = blueprint.IsSageAbility;
            this.IsStealthAbility = blueprint.IsStealthAbility;
            this.RedirectsDamage = blueprint.RedirectsDamage;
            this.DisabledActivateEnabled = blueprint.DisabledActivateEnabled;
            this.CanModifyCooldown = blueprint.CanModifyCooldown;
            this.Rank = blueprint.Rank;
        }

        public override string ToString()
        {
            // Shows the current Name, which SetName can change.
            return Name;
        }

        public virtual void Reload(float basePayloadRatio)
        {
            // Adds BasePayload × ratio, truncated to a byte, then caps the result at MaxPayload.
            // With base 4 and ratio 0.5 it adds 2, so a current of 4 with max 5 ends at 5.
            CurrentPayload += (byte)(BasePayload*basePayloadRatio);
            CurrentPayload = Math.Min(CurrentPayload, MaxPayload);
        }

        public bool RequiresKeyBind()
        {
            // Passives, archetype abilities and sage abilities need no key binding.
            return !IsPassiveAbility && Type != AbilityType.Archetype && !_IsSageAbility;
        }

        public virtual Color GetTint()
        {
            return Color.White;
        }

        public virtual string GetIcon()
        {
            // Later checks override earlier ones, with sage taking the top priority, then Type,
            // then hologram, melee, and finally rocket or mine. Passives return the Type name at
            // once.
            var icon = Type.ToString();

            if (IsPassiveAbility)
            {
                return icon;
            }

            if (IsProjectileAbility)
            {
                // Rocket and mine icons apply only to projectile abilities, and mine wins if both
                // are set.
                if (IsRocketAbility)
                {
                    icon = "Rocket";
                }

                if (IsMineAbility)
                {
                    icon = "Mine";
                }
            }

            if (IsMeleeAbility)
            {
                icon = "Melee";
            }

            if (IsHologramAbility)
            {
                icon = "subterfugeSystems";
            }

            if (Type == AbilityType.Archetype)
            {
                icon = "Archetype";
            }
            else if (Type == AbilityType.GeminiBuild)
            {
                icon = "GeminiBuild";
            }
            else if (Type == AbilityType.GeminiConsume)
            {
                icon = "GeminiConsume";
            }

            if (IsSageAbility)
            {
                icon = "corona";
            }

            return icon;
        }

        public static float PayloadSort(Ability a, Ability b)
        {
            // Higher payload ratio sorts first, and ties fall back to the earlier ActivationTime.
            // With a at 0.5 and b at 0.8 the result is 0.3, which is positive and places b ahead.
            var payloadDif = b.CurrentPayloadRatio - a.CurrentPayloadRatio;
            var timeDif = a.ActivationTime - b.ActivationTime;

            if (payloadDif == 0)
            {
                return timeDif;
            }

            return payloadDif;
        }

        /// <summary>
        /// Scores a cone attack from 0 to 1. It measures the distance d from the target's position
        /// to the cone point nearest ai.TargetPosition, then computes max(0, 1 − (d / (radius × (1
        /// + 5 × OneMinusPiloting)))^(3 × Piloting)). With radius 2, OneMinusPiloting 0.2, Piloting
        /// 0.8 and d 2, that is 1 − 0.5^2.4 ≈ 0.81. The result is then scaled by the maneuver
        /// multiplier and a random factor.
        /// </summary>
        public float ConeAILogic(AIShip ai, float length, float coneAngle, bool canHitImmovable = true)
        {
            if (ai.TargetUID == 0)
            {
                return 0;
            }

            var targetEntity = ClientManager.EByID[ai.TargetUID];

            if (!canHitImmovable && targetEntity.IsImmovable)
            {
                return 0;
            }

            var closestPoint = MathUtil.FindPointOnConeClosestToPoint(ai.Position2D, ai.SimulationState.FaceDirection, length, coneAngle, ai.TargetPosition);

            var difVec = new Vector2();
            difVec.X = targetEntity.Position2D.X - closestPoint.X;
            difVec.Y = targetEntity.Position2D.Y - closestPoint.Y;
            var magnitude = (float)Math.Sqrt(difVec.X * difVec.X + difVec.Y * difVec.Y);

            var response = Math.Max(0, 1f - (float)Math.Pow(magnitude / (targetEntity.BoundingSphere.Radius * (1 + ai.OneMinusPiloting * 5f)), ai.Piloting * 3));

            response *= ai.ManueverResponseMultiplier();
            // A random number in [0, 1) raised to OneMinusPiloting. An exponent of 0 makes the
            // factor exactly 1, and larger exponents pull it lower.
            response *= (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusPiloting);

            return response;
        }

        /// <summary>
        /// Drops queued remote hits that have not resolved yet.
        /// </summary>
        public void ClearPendingHits()
        {
            PendingEntityHits.Clear();
            PendingProjectileHits.Clear();
        }

        /// <summary>
        /// Changes only the display Name. LegacyName keeps the blueprint's name.
        /// </summary>
        public virtual void SetName(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Does not touch IsReady, which the next update recomputes. A positive amount lengthens
        /// the cooldown.
        /// </summary>
        public void AdjustCooldown(float adjustAmount)
        {
            if (CanModifyCooldown)
            {
                CooldownRemaining += adjustAmount;
            }
        }

        /// <summary>
        /// For example, multiplying 6 seconds remaining by 0.5 leaves 3. The call is ignored when
        /// CanModifyCooldown is false.
        /// </summary>
        public virtual void MultiplyCooldownRemaining(float multiplier)
        {
            if (CanModifyCooldown)
            {
                CooldownRemaining *= multiplier;
            }
        }

        /// <summary>
        /// Sets IsReady immediately rather than waiting for the next update, so the ability can
        /// fire again on the same frame.
        /// </summary>
        public void FinishCooldown()
        {
            if (CanModifyCooldown)
            {
                CooldownRemaining = 0;
                IsReady = 1;
            }
        }
    }
}
