/*
 * Wraps another ability so that pressing the button starts a charge, and the wrapped ability fires
 * on release, at full charge, or when charging can no longer continue. Activate calls
 * BeginCharging, which registers this as the owner's single active charging ability and starts a
 * looping sound, a particle emitter and an optional on-screen indicator. Each local update then
 * advances the charge, deducts per-frame stat costs, and decides when to call StopCharging and
 * TryActivate on ModifiedAbility. Remote clients receive start and stop packets paired by
 * ActivationNumber and only replay the visual charge and the wrapped ability's activation. Most
 * network, hit, reload and tint calls are forwarded to ModifiedAbility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using CydeTia.Graphics;
using CydeTia.Audio;


using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Abilities.ConeAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.GUI;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.EventSystem;

using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Gameplay.Abilities.ChargedAbilities
{
    /// <summary>
    /// Equality and ordering compare only ID, which the protected constructor gives to both this
    /// wrapper and its ModifiedAbility.
    /// </summary>
    public class ChargingAbility : Ability, IEquatable<ChargingAbility>, IComparable<ChargingAbility>
    {
        /// <summary>
        /// The ability that actually fires; the protected constructor stores a clone of it, linked
        /// back through its ChargingAbility field and given this wrapper's ID and Cooldown.
        /// </summary>
        public Ability ModifiedAbility;
        /// <summary>
        /// Unscaled charge duration in seconds; GetMaxChargeTime derives MaxChargeTime from it at
        /// every charge start, and within this class only the protected constructor sets it.
        /// </summary>
        public float BaseChargeTime;
        public float MaxChargeTime;
        /// <summary>
        /// Cached 1/MaxChargeTime and MaxChargeTime*60; both are recomputed whenever MaxChargeTime
        /// changes, and the frame count assumes 60 updates per second.
        /// </summary>
        private float MaxChargeTimeReciprocal;
        private float MaxChargeTimeInFrames;
        /// <summary>
        /// Seconds charged so far, clamped to MaxChargeTime; a charge starts at the network latency
        /// rather than at zero.
        /// </summary>
        public float CurrentChargeTime;	
        /// <summary>
        /// Integer flags using 1 for true: ActivatedOnMaxCharge fires automatically at full charge,
        /// CanActivateOnPartialCharge lets a release before full charge still fire, and
        /// ForcesMaxCharge ignores early releases.
        /// </summary>
        public int ActivatedOnMaxCharge;
        public int CanActivateOnPartialCharge;
        public int ForcesMaxCharge;
        /// <summary>
        /// 0 when idle, 1 while charging; ReadActivationPacket sets 2 for a remote start being
        /// discarded, which every == 1 and == 0 check skips.
        /// </summary>
        public int IsCharging;
        /// <summary>
        /// Latch set by JustReachedMaxCharge so the full-charge rumble and sound play once per
        /// charge; StopCharging clears it.
        /// </summary>
        public int HasReachedMaxCharge;
        /// <summary>
        /// Set to 1 to make the next local update release the charge; StopCharging resets it.
        /// </summary>
        public int ForceActivation;
        /// <summary>
        /// Whether the latest release actually fired ModifiedAbility; sent in the stop packet and
        /// used for payload, remote replay and event signalling.
        /// </summary>
        public bool SuccessfullyActivated;
        public string ChargeSoundCueName;
        public string MaxChargeSoundCue;
        public SmartCue3D ChargeSound;
        public Color ChargeTint;
        public Emitter ChargeEmitter;
        public TempEmitterData TempEmitterData;
        public TempEmitter ActiveTempEmitter;
        public float EmitterScaleMultiplier;
        public float EmitterOffsetDelta;
        public float EmitterOffsetMultiplier;
        public float EmitterVelocityMultiplier;
        public float EmitterRotationVelocityMulitplier;
        public float EmitterLifetimeMultiplier;
        public int EmitterPlayReverse;
        public float EmitterEmissionTimeMultiplier = 1f;
        public float EmitterSizeMultiplier = 1f;
        public AnimationData2D EmitterAnimation;
        public BlendType EmitterBlendType;
        /// <summary>
        /// Wraps modulo 255 in Activate and pairs each start packet with its stop packet on remote
        /// clients.
        /// </summary>
        protected byte ActivationNumber;
        /// <summary>
        /// Seconds spent at full charge during the current charge; it raises the AI activation
        /// score.
        /// </summary>
        public float TimeAtFullCharge;
        public byte ControllerIndex;
        public bool ChargeIndicatorEnabled;
        public bool AlwaysDoChargeIndicator;
        /// <summary>
        /// UI node showing charge progress; it exists only between BeginCharging and StopCharging,
        /// and only when DoChargeIndicatorLogic was true at the start.
        /// </summary>
        private IANode ChargeIndicator;

        /// <summary>
        /// The last ten start numbers received; a stop whose number is absent here arrived before
        /// its start.
        /// </summary>
        protected Queue<byte> RecentChargeActivationNumbers = new Queue<byte>(10);
        /// <summary>
        /// Numbers of stops that arrived before their start; when that start later arrives it is
        /// dropped instead of beginning a stale charge.
        /// </summary>
        protected List<byte> ActivationNumbersToDiscard = new List<byte>();

        /// <summary>
        /// Ratio by which OnAbilityActivation handlers changed ModifiedAbility's remaining
        /// cooldown; it persists between charges and scales the charge time.
        /// </summary>
        private float CooldownMultiplier = 1;

        /// <summary>
        /// When true, start packets carry an activation time and the charge begins at the measured
        /// latency instead of EstimatedLatency.
        /// </summary>
        public bool WriteTimeOnCharge;

        /// <summary>
        /// The indicator shows for the local player's own ship when enabled, or for any owner when
        /// AlwaysDoChargeIndicator is set.
        /// </summary>
        private bool DoChargeIndicatorLogic
        {
            get
            {
                return AlwaysDoChargeIndicator || (ChargeIndicatorEnabled && OwnerUID == ClientManager.LocalShip.UID);
            }
        }

        #region CONSTRUCTORS

        /// <summary>
        /// Keeps the given modifiedAbility itself, without cloning it, and copies its blueprint
        /// data after all charge fields are set.
        /// </summary>
        public ChargingAbility(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float maxChargeTime, int activatedOnMaxCharge, int canActivateOnPartialCharge, int forceMaxCharge, Ability modifiedAbility, string chargeSoundCueName, Emitter chargeEmitter, TempEmitterData tempEmitterData, Color chargeTint, float emitterScaleMultiplier, float emitterVelocityMultiplier, float emitterRotationVelocityMultiplier, float emitterLifetimeMultiplier, int emitterPlayReverse, BlendType emitterBlendType, AnimationData2D emitterAnimation, float emitterOffsetDelta = 0f, float emitterOffsetMultiplier = 1f)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			this.MaxChargeTime = maxChargeTime;
            MaxChargeTimeReciprocal = 1f / maxChargeTime;
            MaxChargeTimeInFrames = MaxChargeTime * 60f;
			this.CurrentChargeTime = 0;
            ChargeRatio = 0;
			this.ActivatedOnMaxCharge = activatedOnMaxCharge;
			this.CanActivateOnPartialCharge = canActivateOnPartialCharge;
			this.ForcesMaxCharge = forceMaxCharge;
			
			#region Convert cost to per frame
            // Costs are given per full charge and spread over its frames: a 2 second charge is 120
            // frames, so an energy cost of 60 becomes 0.5 per frame. Clone passes these already
            // converted costs to the protected constructor, which does not convert them again.
            float FrameConversion = 1f / MaxChargeTimeInFrames;
            EnergyCost *= FrameConversion;
            HeatCost *= FrameConversion;
			ShieldCost *= FrameConversion;
			HullCost *= FrameConversion;
			#endregion
			this.ModifiedAbility = modifiedAbility;
			this.ActivationState = ButtonWrapperState.Pressed;
            IsChargingAbility = true;

            this.ChargeSoundCueName = chargeSoundCueName;
            this.ChargeEmitter = chargeEmitter;
            this.TempEmitterData = tempEmitterData;
            this.ChargeTint = chargeTint;
            this.EmitterScaleMultiplier = emitterScaleMultiplier;
            this.EmitterOffsetDelta = emitterOffsetDelta;
            this.EmitterOffsetMultiplier = emitterOffsetMultiplier;
            this.EmitterVelocityMultiplier = emitterVelocityMultiplier;
            this.EmitterRotationVelocityMulitplier = emitterRotationVelocityMultiplier;
            this.EmitterLifetimeMultiplier = emitterLifetimeMultiplier;
            this.EmitterPlayReverse = emitterPlayReverse;
            this.EmitterBlendType = emitterBlendType;
            this.EmitterAnimation = emitterAnimation;

            CopyFromBlueprint(ModifiedAbility);
			IsChargingAbility = true;
		}

        /// <summary>
        /// Used by Clone; passes a 0 global cooldown and the ID to the base, and sets
        /// BaseChargeTime so GetMaxChargeTime can rescale the charge.
        /// </summary>
        protected ChargingAbility(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float maxChargeTime, int activatedOnMaxCharge, int canActivateOnPartialCharge, int forceMaxCharge, Ability modifiedAbility, string chargeSoundCueName, Emitter chargeEmitter, TempEmitterData tempEmitterData, Color chargeTint, float emitterScaleMultiplier, float emitterVelocityMultiplier, float emitterRotationVelocityMultiplier, float emitterLifetimeMultiplier, int emitterPlayReverse, BlendType emitterBlendType, AnimationData2D emitterAnimation, float emitterOffsetDelta, float emitterOffsetMultiplier, float emitterEmissionTimeMult, float emitterSizeMult, ushort id, bool chargeIndicatorEnabled)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, 0f, id)
        {
            MaxChargeTime = maxChargeTime;
            BaseChargeTime = maxChargeTime;
            MaxChargeTimeReciprocal = 1f / maxChargeTime;
            MaxChargeTimeInFrames = MaxChargeTime * 60f;
            CurrentChargeTime = 0;
            ChargeRatio = 0;
            ActivatedOnMaxCharge = activatedOnMaxCharge;
            CanActivateOnPartialCharge = canActivateOnPartialCharge;
            ForcesMaxCharge = forceMaxCharge;

            // A private copy lets each charging instance hold its own ChargeRatio and cooldown
            // state, while the shared ID keeps network and registry lookups on the same entry; the
            // copy gets no global cooldown of its own.
            ModifiedAbility = modifiedAbility.Clone();
            ModifiedAbility.ChargingAbility = this;
            ModifiedAbility.Cooldown = this.Cooldown;
            ModifiedAbility.GlobalCooldown = 0f;
            ModifiedAbility.ID = this.ID;

            this.ActivationState = ButtonWrapperState.Pressed;
            IsChargingAbility = true;

            ChargeSoundCueName = chargeSoundCueName;
            ChargeEmitter = chargeEmitter;
            TempEmitterData = tempEmitterData;
            ChargeTint = chargeTint;
            EmitterScaleMultiplier = emitterScaleMultiplier;
            EmitterOffsetDelta = emitterOffsetDelta;
            EmitterOffsetMultiplier = emitterOffsetMultiplier;
            EmitterVelocityMultiplier = emitterVelocityMultiplier;
            EmitterRotationVelocityMulitplier = emitterRotationVelocityMultiplier;
            EmitterLifetimeMultiplier = emitterLifetimeMultiplier;
            EmitterPlayReverse = emitterPlayReverse;
            EmitterEmissionTimeMultiplier = emitterEmissionTimeMult;
            EmitterSizeMultiplier = emitterSizeMult;
            EmitterBlendType = emitterBlendType;
            EmitterAnimation = emitterAnimation;

            // Requires AbilityManager.Abilities to already hold an entry for this ID.
            EquipType = AbilityManager.Abilities[ID].EquipType;
            ModifiedAbility.EquipType = EquipType;
            WritesRelativeHitPositions = ModifiedAbility.WritesRelativeHitPositions;

            ChargeIndicatorEnabled = chargeIndicatorEnabled;
        }

        #endregion

        /// <summary>
        /// Local owner's per-frame step: advances the charge, pays stat costs each frame, and
        /// releases when the button is let go, full charge auto-fires, a stat runs out, or the
        /// owner is dead or disabled. Both this and ModifiedAbility get their base update first,
        /// even when not charging.
        /// </summary>
        public override void UpdateLocalAbilityLogic()
        {
            base.UpdateLocalAbilityLogic();
            ModifiedAbility.UpdateLocalAbilityLogic();
			if (IsCharging == 1)
			{
                #region Variable Initialization
                Entity owner = ClientManager.EByID[OwnerUID];
				// Holds this ability on full cooldown for as long as the charge lasts; on release
				// it is replaced by ModifiedAbility's cooldown.
				this.CooldownRemaining = this.Cooldown;
                CurrentChargeTime += ClientManager.ElapsedGameTimeSeconds;;
                // Example: with MaxChargeTime 2, a charge at 0.5 s gives ChargeRatio 0.25; once
                // capped at 2 the ratio is 1 and TimeAtFullCharge starts adding up. The clamp also
                // makes the exact equality tests against MaxChargeTime below reliable.
                if (CurrentChargeTime >= MaxChargeTime)
                {
                    CurrentChargeTime = MaxChargeTime;
                    TimeAtFullCharge += ClientManager.ElapsedGameTimeSeconds;
                    ChargeRatio = 1f;
                }
                else
                {
                    ChargeRatio = CurrentChargeTime * MaxChargeTimeReciprocal;
                    TimeAtFullCharge = 0f;
                }
				ModifiedAbility.ChargeRatio = ChargeRatio;
                UpdateChargeMedia(owner);
				if (JustReachedMaxCharge())
                {
                    owner.AddRumblePacket(.2f, 1f, 0,0,0, ControllerIndex);
                    PlayMaxChargeSound();
                }
				// Starts at 1 and gains 1 for each stat that cannot pay, so any value other than 1
				// means charging must stop.
				int canCharge = 1;
                #endregion
                #region Can We Continue Charging?
                // Per-frame costs scaled by time smoothing and the cost modifier; these are the
                // amounts actually deducted below.
                float costPScalar = ClientManager.TimeSmoothMultiplier * CostModifier;
				float energyCost = this.EnergyCost * costPScalar;
                float heatCost = this.HeatCost * costPScalar;
                float shieldCost = this.ShieldCost * costPScalar;
                float hullCost = this.HullCost * costPScalar;

				float maxEnergyCostPFrame = energyCost;
				float maxHeatCostPFrame = heatCost;
                float maxShieldCostPFrame = shieldCost;
                float maxHullCostPFrame = hullCost;
				// With partial release allowed, each check also requires enough for
				// ModifiedAbility's full cost, so charging stops while the stat can still pay for
				// the shot; only the per-frame part is deducted.
				if (CanActivateOnPartialCharge == 1)
                {
					energyCost += ModifiedAbility.EnergyCost * this.CostModifier;
					heatCost += ModifiedAbility.HeatCost * this.CostModifier;
					shieldCost += ModifiedAbility.ShieldCost * this.CostModifier;
					hullCost += ModifiedAbility.HullCost * this.CostModifier;
				}
				// Once fully charged, no more costs are checked or taken, so holding at full
				// charge is free and canCharge stays 1.
				if (this.CurrentChargeTime != this.MaxChargeTime)
                {
					Statistics stats = owner.Statistics;
					if (stats.Energy.ClampedCurrent < energyCost)
                    {
						canCharge++;
                    }
                    else if (stats.Energy.ClampedCurrent - energyCost > stats.Energy.AbsoluteMax)
                    {
                        canCharge++;
                    }
					if (stats.Heat.ClampedCurrent < heatCost)
                    {
						canCharge++;
                    }
                    else if (stats.Heat.ClampedCurrent - heatCost > stats.Heat.AbsoluteMax)
                    {
                        canCharge++;
                    }
					if (stats.Shield.ClampedCurrent < shieldCost)
                    {
                        canCharge++;
                    }
					if (stats.Hull.ClampedCurrent < hullCost)
                    {
                        canCharge++;
                    }
					// The four stats are paid only when every check passed; otherwise nothing is
					// taken this frame and the release below fires.
					if (canCharge == 1)
					{
					    stats.Energy.Current -= maxEnergyCostPFrame;
                        stats.Heat.Current -= maxHeatCostPFrame;
					    stats.Shield.Current -= maxShieldCostPFrame;
                        stats.Hull.Current -= maxHullCostPFrame;
					}
				}
                #endregion

                // A dead owner, or one that cannot use ship abilities unless ModifiedAbility is
                // allowed while disabled, ends the charge without firing.
                bool forceActivate = (owner.Live == 0 || (owner.CanUseShipAbility != 1 && !ModifiedAbility.DisabledActivateEnabled));
				// No release is evaluated while GameTimeMultiplier is 0.
				if (ClientManager.GameTimeMultiplier != 0)
				{
					// A release counts only while the primary controller has input focus.
					bool hasBeenReleased = (Button != null && Button.State == ButtonWrapperState.Released && InputManager.PrimaryControllerHasFocus);
                    // Fires when released early without ForcesMaxCharge; at full charge with
                    // auto-fire or a release; or when a stat failed, ForceActivation is set, or
                    // the owner is dead or disabled.
                    if ((this.ForcesMaxCharge != 1 && hasBeenReleased != false) || ((CurrentChargeTime == MaxChargeTime && (ActivatedOnMaxCharge == 1 || hasBeenReleased)) || (canCharge != 1 || ForceActivation == 1 || forceActivate)))
					{
						#region Activation
						// Stopping first tears down the sound, emitter and indicator and clears
						// the owner's active charging slot before the wrapped ability fires.
						StopCharging();
                        if (forceActivate)
                        {
                            SuccessfullyActivated = false;
                        }
                        else if (CanActivateOnPartialCharge == 1 || ChargeRatio == 1f)
                        {
                            ModifiedAbility.ChargeRatio = ChargeRatio;
                            ModifiedAbility.CostModifier = CostModifier;
                            ModifiedAbility.TryActivate(false);
                            CooldownRemaining = ModifiedAbility.CooldownRemaining;
                            // TryActivate reports no result here; success is detected by
                            // ModifiedAbility's ActivationTime matching the current total game
                            // time.
                            SuccessfullyActivated = (ModifiedAbility.ActivationTime == ClientManager.TotalElapsedGameTimeSeconds);
                        }
                        // The stop packet goes out whether or not anything fired, so remote
                        // clients end their visual charge.
                        WriteActivationPacket();
                        if (SuccessfullyActivated)
                        {
                            // Offsets the payload increment made in BeginCharging.
                            CurrentPayload--;
                        }
						#endregion
					}
				}
			}
		}

        /// <summary>
        /// Remote copies only mirror the charge visually: no costs, release checks or cooldown; the
        /// release arrives through ActivateRemote.
        /// </summary>
        public override void UpdateRemoteAbilityLogic()
        {
            base.UpdateRemoteAbilityLogic();
            ModifiedAbility.UpdateRemoteAbilityLogic();
            if (IsCharging == 1)
			{
                #region Variable Initialization
                Entity owner = ClientManager.EByID[OwnerUID];
                CurrentChargeTime = CurrentChargeTime + ClientManager.ElapsedGameTimeSeconds;
                // Clamping to MaxChargeTime lets the exact equality test in JustReachedMaxCharge
                // succeed.
                CurrentChargeTime = Math.Min(CurrentChargeTime, MaxChargeTime);
                if (JustReachedMaxCharge())
                {
                    PlayMaxChargeSound();
                }
                ChargeRatio = CurrentChargeTime * MaxChargeTimeReciprocal;
                ModifiedAbility.ChargeRatio = ChargeRatio;
                #endregion
                UpdateChargeMedia(owner);
            }
        }

        /// <summary>
        /// Places the emitter ahead of the owner along its facing, at bounding radius plus
        /// EmitterOffsetDelta, times EmitterOffsetMultiplier; the 2D facing's Y maps to world Z.
        /// Needs ActiveTempEmitter and ChargeSound from BeginCharging.
        /// </summary>
        private void UpdateChargeMedia(Entity owner)
        {
            if (ChargeIndicator != null)
            {
                ModifiedAbility.UpdateChargeIndicator(ChargeIndicator, ChargeRatio);
            }
            this.ActiveTempEmitter.Emitter.Position.X = owner.DisplayState.Position.X + owner.DisplayState.FaceDirection.X * (owner.BoundingSphere.Radius + this.EmitterOffsetDelta) * this.EmitterOffsetMultiplier;
            this.ActiveTempEmitter.Emitter.Position.Z = owner.DisplayState.Position.Z + owner.DisplayState.FaceDirection.Y * (owner.BoundingSphere.Radius + this.EmitterOffsetDelta) * this.EmitterOffsetMultiplier;
            this.ChargeSound.SetPowerRatio(ChargeRatio);
        }

        /// <summary>
        /// Only one charging ability may run per owner; pressing this one again while it charges
        /// fails silently, while another ability's charge shows an error.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            if (owner.ActiveChargingAbility != null)
            {
                if (!ReferenceEquals(owner.ActiveChargingAbility, this) && CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityAlreadyCharging, null, 0f);
                }
                return false;
            }
            return ModifiedAbility.UniqueCanActivate();
        }

		/// <summary>
		/// Estimates the total cost of a charge for one stat. Here energyCost holds this wrapper's
		/// per-frame cost for that stat and chargeCost the wrapped ability's release cost, both
		/// scaled by CostModifier; a type outside the four cases gives 0.
		/// </summary>
		protected override float GetStatCost(StatType type)
		{
			float energyCost = 0;
			float chargeCost = 0;
			switch (type)
			{
				case StatType.Energy:
				{
					energyCost = EnergyCost;
					chargeCost = ModifiedAbility.EnergyCost;
					break;
				}
				case StatType.Heat:
				{
					energyCost = HeatCost;
					chargeCost = ModifiedAbility.HeatCost;
					break;
				}
                case StatType.Shield:
                {
                    energyCost = ShieldCost;
                    chargeCost = ModifiedAbility.ShieldCost;
                    break;
                }
                case StatType.Hull:
                {
                    energyCost = HullCost;
                    chargeCost = ModifiedAbility.HullCost;
                    break;
                }
			}
			chargeCost *= CostModifier;
			energyCost *= CostModifier;
            if (chargeCost + energyCost == 0)
            {
                return 0;
            }
			// Worst-case cost: the release plus every frame of a full charge.
			float MaxPotentialCost = chargeCost + (energyCost * MaxChargeTimeInFrames);

			//Calculate how long this ability will be charging
			float chargeTimeStart = 2f;
			float chargeTimeMin = 0f;
			// A partial-charge ability is estimated as held 2 frames with no regen; otherwise as
			// held one frame past full charge, with regen counted over one frame less.
			if (CanActivateOnPartialCharge != 1)
			{
				chargeTimeStart = MaxChargeTimeInFrames + 1f;
				chargeTimeMin = MaxChargeTimeInFrames - 1f;
			}

			//Assign Data about the stat we are working with
			Statistic stat = ClientManager.EByID[OwnerUID].Statistics.Stats[(int)type];

			#region Amount stat is currently lacking by
			//Get the lack in the stat first
			float valueRequiredIfUseFull = Math.Min(Math.Max(stat.Max - stat.Current, 0), stat.Regen * stat.RegenMultiplier);
			valueRequiredIfUseFull += stat.AbsoluteRegen * stat.AbsoluteRegenMultiplier;
			#endregion
			// Example: per-frame 0.5, release 10, 120 frames, no partial charge, regen estimate
			// 0.2: 0.5*121 − 0.2*119 = 36.7, plus 10 gives 46.7; MaxPotentialCost 70 is positive,
			// so 46.7 is returned.
			float estimatedCostAdder = energyCost * chargeTimeStart - valueRequiredIfUseFull * chargeTimeMin;

			//Estimate final cost based on how much the stat is lacking as it charges
			float estimatedCost = estimatedCostAdder + chargeCost;
			float estimatedFinalCost = estimatedCost * MaxPotentialCost;

			// Returns 0 unless the estimate has the same sign as MaxPotentialCost, so regen that
			// outweighs a positive cost counts as free.
			if (!(estimatedFinalCost > 0))
			{
				return 0;
			}
			else
			{
				return estimatedCost;
			}
		}

        /// <summary>
        /// Before charging starts the ability must pass CanActivate; once charging, the AI is
        /// instead asked whether to release.
        /// </summary>
        public override float ShouldActivate(AIShip ai)
        {
            return (IsCharging == 0 && !CanActivate()) ? 0f : ShouldActivateUniqueLogic(ai);
        }

        public override void Activate()
        {
            BeginCharging();
            ActivationNumber++;
            // Numbers run from 0 to 254, wrapping back to 0 after 254.
            ActivationNumber %= Byte.MaxValue;
            WriteActivationPacket();
        }

        /// <summary>
        /// Follows the state read from the packet: a start restarts the visual charge, and a stop
        /// ends it and replays ModifiedAbility only if it fired on the owner's side. IsCharging 2,
        /// a discarded start, matches neither branch.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            if (IsCharging == 1)
            {
                StopCharging();
                BeginCharging();
            }
            else if (IsCharging == 0)
            {
                StopCharging();
                if (SuccessfullyActivated)
                {
                    ModifiedAbility.ActivateRemote(latency);
                }
                CooldownRemaining = ModifiedAbility.CooldownRemaining;
            }
        }

        /// <summary>
        /// Recomputes the charge duration at each charge start from BaseChargeTime, the owner's
        /// cooldown multiplier and CooldownMultiplier.
        /// </summary>
        private void GetMaxChargeTime()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Handlers get a chance to change ModifiedAbility's remaining cooldown, and the ratio
            // of new to old becomes CooldownMultiplier; this is skipped when that cooldown is 0,
            // which would divide by zero.
            if (EventManager.OnAbilityActivation != null && ModifiedAbility.CooldownRemaining != 0)
            {
                float oldCooldown = ModifiedAbility.CooldownRemaining;
                EventManager.OnAbilityActivation(ModifiedAbility, false);
                CooldownMultiplier = ModifiedAbility.CooldownRemaining / oldCooldown;
            }
            // Floor of 1/30 s, two frames. Example: base 2 s, owner multiplier 0.8 and
            // CooldownMultiplier 0.5 give 0.8 s, or 48 frames.
            MaxChargeTime = Math.Max(BaseChargeTime * owner.Statistics.CooldownMultiplier.Max * CooldownMultiplier, 1f / 30f);
            MaxChargeTimeInFrames = MaxChargeTime * 60f;
            MaxChargeTimeReciprocal = 1f / MaxChargeTime;
        }

        private void BeginCharging()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            owner.ActiveChargingAbility = this;

            IsCharging = 1;
            // The charge starts at the packet latency, so it already counts the time the start
            // spent in transit.
            CurrentChargeTime = WriteTimeOnCharge ? NetManager.GetAccurateLatency(OwnerUID, this.NetworkActivationTime) : this.EstimatedLatency;
            SuccessfullyActivated = false;

            GetMaxChargeTime();

            // Raised here and lowered again on a successful release in UpdateLocalAbilityLogic.
            CurrentPayload = (byte)(CurrentPayload + 1);
            if (DoChargeIndicatorLogic)
            {
                ChargeIndicator = ClientManager.AddIANode(ActivationPosition, Vector2.Zero, Vector2.Zero, 1f, float.MaxValue);
                ModifiedAbility.BeginChargeIndicator(ChargeIndicator);
                ModifiedAbility.UpdateChargeIndicator(ChargeIndicator, 0f);
            }
            this.ChargeSound = AudioManager.PlaySmartSound3D(SBType.Loop, ChargeSoundCueName, owner, 1f);
            // Lifetime is MaxChargeTime, but DoCustomTempEmitterLogic clears ExpiresOnDuration so
            // the emitter lasts until StopCharging removes it.
            this.ActiveTempEmitter = ParticleCreator.AddStaticTempEmitter(ChargeEmitter, this.MaxChargeTime, TempEmitterData, SmartTint(), ref owner.Position2D, 1f, 1f);
            DoCustomTempEmitterLogic();
        }
		
		/// <summary>
		/// Tears down all charge state and media; each resource is nulled after release, so a
		/// second call finds nothing to release.
		/// </summary>
		public void StopCharging()
		{
            ClientManager.EByID[OwnerUID].ActiveChargingAbility = null;
			ForceActivation = 0;
			IsCharging = 0;
            TimeAtFullCharge = 0f;
            HasReachedMaxCharge = 0;
            if (ChargeIndicator != null)
            {
                ChargeIndicator.LifetimeRemaining = 0;
                ModifiedAbility.EndChargeIndicator(ChargeIndicator);
                ChargeIndicator = null;
            }
			if (this.ChargeSound != null)
			{
				this.ChargeSound.Stop();
				this.ChargeSound = null;
			}
			if (this.ActiveTempEmitter != null)
			{
				this.ActiveTempEmitter.RemoveRequested = 1;
				this.ActiveTempEmitter = null;
			}
		}


        /// <summary>
        /// Packet layout: IsCharging byte; activation time only when WriteTimeOnCharge and
        /// charging; ActivationNumber; then, for a stop, a success bool followed by
        /// ModifiedAbility's data if it fired. ReadActivationPacket must read in the same order.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            NetManager.Writer.Write((byte)IsCharging);
            if (WriteTimeOnCharge)
            {
                if (IsCharging == 1)
                {
                    WriteActivationTime();
                }
            }
            NetManager.Writer.Write(ActivationNumber);
            if (IsCharging == 0)
            {
                NetManager.Writer.Write(SuccessfullyActivated);
                if (SuccessfullyActivated)
                {
                    ModifiedAbility.WriteUniqueActivationData();
                }
            }
        }

        /// <summary>
        /// Mirrors WriteUniqueActivationData and pairs starts with stops by ActivationNumber to
        /// cope with out-of-order delivery.
        /// </summary>
        public override void ReadActivationPacket()
        {
            IsCharging = NetManager.Reader.ReadByte();

            if (WriteTimeOnCharge)
            {
                if (IsCharging == 1)
                {
                    ReadActivationTime();
                }
            }
            ActivationNumber = NetManager.Reader.ReadByte();

            if (IsCharging == 1)
            {
                // A start whose stop already arrived is marked 2, so ActivateRemote and
                // RemoteSignalActivation ignore it, and its number is consumed.
                for (int i = ActivationNumbersToDiscard.Count - 1; i >= 0; i--)
                {
                    if (ActivationNumbersToDiscard[i] == ActivationNumber)
                    {
                        IsCharging = 2;
                        ActivationNumbersToDiscard.RemoveAt(i);
                        return;
                    }
                }

                #region Manage Recent Activation Numbers
                RecentChargeActivationNumbers.Enqueue(ActivationNumber);
                if (RecentChargeActivationNumbers.Count > 10)
                {
                    RecentChargeActivationNumbers.Dequeue();
                }
                #endregion
            }
            else if (IsCharging == 0)
            {
                // A stop with no recorded start means the start is still in transit; its number is
                // kept so that start is dropped on arrival.
                if (!RecentChargeActivationNumbers.Contains(ActivationNumber))
                {
                    ActivationNumbersToDiscard.Add(ActivationNumber);
                }
                SuccessfullyActivated = NetManager.Reader.ReadBoolean();
                if (SuccessfullyActivated)
                {
                    ModifiedAbility.ReadActivationPacket();
                }
            }
        }

        public override void WriteUniqueUpdatePacket() { ModifiedAbility.WriteUniqueUpdatePacket(); }
        public override void ReadUpdatePacket(float latency) { ModifiedAbility.ReadUpdatePacket(latency); }
        public override void WriteOnActivateHitPacket() { ModifiedAbility.WriteOnActivateHitPacket(); }
        public override void ReadHitPacket() { ModifiedAbility.ReadHitPacket(); }
        public override Projectile CreateRemoteProjectile() { return ModifiedAbility.CreateRemoteProjectile(); }
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            ModifiedAbility.CreateField(target, position, durationLeftRatio, radius);
        }

        /// <summary>
        /// A start signals activation of this wrapper; a successful stop signals ModifiedAbility
        /// with true.
        /// </summary>
        public override void RemoteSignalActivation()
        {
            if (EventManager.OnAbilityActivation != null)
            {
                if (IsCharging == 1)
                {
                    EventManager.OnAbilityActivation(this, false);
                }
                else if (IsCharging == 0 && SuccessfullyActivated)
                {
                    EventManager.OnAbilityActivation(ModifiedAbility, true);
                }
            }
        }

        /// <summary>
        /// Before charging, ModifiedAbility decides whether to begin. While charging, abilities
        /// that must reach full charge score 0 until some time is spent there; after that the score
        /// is ModifiedAbility's score floored at 0 plus 0.175 per second at full charge, so 1.5 s
        /// adds 0.2625.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
			if (IsCharging == 0)
            {
				return ModifiedAbility.ShouldBeginCharging(ai);
            }
			else if (ForcesMaxCharge == 1 || CanActivateOnPartialCharge == 0)
			{
				if (this.TimeAtFullCharge == 0)
				{
					return 0f;
				}
			}
            return Math.Max(0f, ModifiedAbility.ShouldActivateUniqueLogic(ai)) + TimeAtFullCharge * .175f;
        }

        /// <summary>
        /// Fields the constructor does not take are copied by the initializer; the constructor
        /// clones ModifiedAbility again.
        /// </summary>
        public override Ability Clone()
        {
            return new ChargingAbility(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, MaxChargeTime, ActivatedOnMaxCharge, CanActivateOnPartialCharge, ForcesMaxCharge, ModifiedAbility, ChargeSoundCueName, ChargeEmitter, TempEmitterData, ChargeTint, EmitterScaleMultiplier, EmitterVelocityMultiplier, EmitterRotationVelocityMulitplier, EmitterLifetimeMultiplier, EmitterPlayReverse, EmitterBlendType, EmitterAnimation, EmitterOffsetDelta, EmitterOffsetMultiplier, EmitterEmissionTimeMultiplier, EmitterSizeMultiplier, ID, ChargeIndicatorEnabled)
            {
                MaxChargeSoundCue = MaxChargeSoundCue,
                AlwaysDoChargeIndicator = AlwaysDoChargeIndicator,
                WriteTimeOnCharge = WriteTimeOnCharge
            };
        }

        public override void Reload(float basePayloadRatio)
        {
            base.Reload(basePayloadRatio);
            ModifiedAbility.Reload(basePayloadRatio);
        }

        public override Color GetTint()
        {
            return ModifiedAbility.GetTint();
        }

        public override void SetName(string name)
        {
            base.SetName(name);
            ModifiedAbility.Name = name;
        }

        private void PlayMaxChargeSound()
        {
            if (MaxChargeSoundCue != null)
            {
                AudioManager.PlaySmartSound3D(SBType.Ability, MaxChargeSoundCue, ClientManager.EByID[OwnerUID], 1f);
            }
        }

        /// <summary>
        /// Returns true once per charge, the first time the clamped charge time equals
        /// MaxChargeTime.
        /// </summary>
        private bool JustReachedMaxCharge()
        {
            if (CurrentChargeTime == MaxChargeTime && HasReachedMaxCharge == 0)
            {
                HasReachedMaxCharge = 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the stored emitter multipliers; ExpiresOnDuration 0 keeps the emitter alive
        /// until it is removed.
        /// </summary>
        private void DoCustomTempEmitterLogic()
        {
            ActiveTempEmitter.Emitter.ScaleMultiplier = EmitterScaleMultiplier;
            ActiveTempEmitter.Emitter.SizeMultiplier = EmitterSizeMultiplier;
            ActiveTempEmitter.Emitter.VelocityMultiplier = EmitterVelocityMultiplier;
            ActiveTempEmitter.Emitter.RotationVelocityMultiplier = EmitterRotationVelocityMulitplier;
            ActiveTempEmitter.Emitter.LifetimeMultiplier = EmitterLifetimeMultiplier;
            ActiveTempEmitter.MultiplyEmissionTimes(EmitterEmissionTimeMultiplier);
            ActiveTempEmitter.PlayInReverse = EmitterPlayReverse;
            ActiveTempEmitter.ExpiresOnDuration = 0;
            ActiveTempEmitter.Emitter.BlendType = EmitterBlendType;
            if (EmitterAnimation != null)
            {
                ActiveTempEmitter.Emitter.Animation = EmitterAnimation;
            }
        }

        public override void MultiplyCooldownRemaining(float multiplier)
        {
            ModifiedAbility.MultiplyCooldownRemaining(multiplier);
        }

        /// <summary>
        /// White means no custom tint, so the owner's faction tint is used.
        /// </summary>
        private Color SmartTint()
        {
            return (ChargeTint == Color.White) ? ClientManager.EByID[OwnerUID].Faction.BrightTint : ChargeTint;
        }

        #region PASSTHROUGH PROC METHODS
        public override void OnEnemyHit(ushort entityUID) { ModifiedAbility.OnEnemyHit(entityUID); }
        public override void OnFriendlyHit(ushort entityUID) { ModifiedAbility.OnFriendlyHit(entityUID); }
        public override void OnEnemyProjectileHit(Projectile projectile) { ModifiedAbility.OnEnemyProjectileHit(projectile); }
        public override void OnFriendlyProjectileHit(Projectile projectile) { ModifiedAbility.OnFriendlyProjectileHit(projectile); }
        #endregion

        public bool Equals(ChargingAbility other)
        {
            return (ID == other.ID);
        }

        public int CompareTo(ChargingAbility other)
        {
            // IDs are promoted to int before subtracting, so the result cannot overflow.
            return ID - other.ID;
        }

        /// <summary>
        /// StopCharging runs before base.Dispose so the owner's active charging slot and the charge
        /// media are cleared first.
        /// </summary>
        public override void Dispose()
        {
            if (IsCharging == 1)
            {
                StopCharging();
            }
            base.Dispose();
            if (this.ActiveTempEmitter != null && this.ActiveTempEmitter.ExpiresOnDuration == 0)
			{
				this.ActiveTempEmitter.RemoveRequested = 1;
			}
            if (ChargeIndicator != null)
            {
                ChargeIndicator.LifetimeRemaining = 0;
            }
        }
    }
}
