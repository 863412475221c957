/*
 * Gives the owner an invulnerability buff and a solidify-shields buff, and plays matching visuals
 * and sounds. UniqueCanActivate lets it through only when the owner's CanShield value allows
 * shielding. When it refuses, it may post an error whose progress follows the longest ShieldsDown
 * debuff. Local and remote activation both run CommonActivate, but only the local path then calls
 * base.Activate. The owner is looked up in ClientManager.EByID by OwnerUID on every call, and
 * Clone carries all settings through the protected constructor.
 */
#region

using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GUI;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;

#endregion


namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    /// <summary>
    /// Makes the owner invulnerable for Duration, shortened by latency; it cannot be used while
    /// shields are disabled.
    /// </summary>
    public class SolidifyShields : Ability
    {


        #region Fields

        /// <summary>
        /// Buff length in seconds before latency is subtracted. Every buff, sprite and model in
        /// CommonActivate uses Duration minus EstimatedLatency, so Duration 5 with latency 0.1
        /// gives 4.9.
        /// </summary>
        public float Duration;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a fresh ability and passes no global cooldown or ID to the base constructor.
        /// </summary>
        public SolidifyShields(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
                               float shieldCost, float hullCost, byte payload, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
        }

        /// <summary>
        /// Used by Clone so that the copy keeps the source's global cooldown and ID as well as its
        /// Duration.
        /// </summary>
        protected SolidifyShields(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
                               float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
        }

        #endregion

        #region Public Methods

        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // A CanShield value of at least 1 means shields are available. Anything lower blocks
            // activation with the shields-disabled message.
            if (owner.CanShield >= 1)
            {
                return true;
            }

            // The message is only built when CanAddErrorMessage allows it, but activation is
            // refused either way.
            if (CanAddErrorMessage())
            {
                FloatDelegate feedback = null;
                // b is captured by the lambda, so the progress value is worked out again from the
                // buff's current LifeRatio each time the feedback is read.
                Buff b = Buff.GetHighestDurationLeftOfType(BuffType.ShieldsDown, owner.Debuffs);
                // Progress feedback follows the longest ShieldsDown debuff. If there is none, the
                // message shows no progress.
                if (b != null)
                {
                    feedback = () => { return 1 - b.LifeRatio; };
                }
                AddErrorMessage(ErrorMessage.AbilityShieldsDisabled, feedback);
            }
            return false;
        }

        public override void Activate()
        {
            CommonActivate();
            // Runs only on the local path, after the effects are in place. ActivateRemote replays
            // the effects without it.
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Subtracting the estimated latency makes local and remote copies of the buff end at
            // about the same time.
            float sgDuration = Duration - EstimatedLatency;
            BuffManager.E_Invulnerability.Apply(OwnerUID, OwnerUID, sgDuration);
            BuffManager.S_SolidifyShields.Apply(OwnerUID, OwnerUID, sgDuration);

            // The .25 arguments and sgDuration - .25 add up to sgDuration, so 4.9 splits into 0.25
            // and 4.65 and the sprite spans the buff's life.
            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.None, BlendType.Additive,
                                            DrawUtil.TargetReticleGreen, 255, ref TDManager.AlphaRotationZero, .25f,
                                            ref TDManager.ScaleAlphaRotationZero, .25f, sgDuration - .25f, 1, 1, 0, 0, 0, 0, 0, owner);

            ClientManager.AddAnimatedSprite("radialLineBuffMain", AnimationType.None, BlendType.Additive,
                                            DrawUtil.TargetReticleGreen, 255, ref TDManager.AlphaRotationZero, .25f,
                                            ref TDManager.ScaleAlphaRotationZero, .25f, sgDuration - .25f, 1, 1, 0, 0, 0, 0, .05f, owner);

            // Both sizes are twice the bounding radius, the sphere's diameter, so the shield model
            // wraps the whole ship.
            ClientManager.AddAttachedModel(owner, SimpleModelManager.Shield, DrawUtil.TargetReticleGreen, BlendType.Additive, sgDuration,
                                           owner.BoundingSphere.Radius*2, owner.BoundingSphere.Radius*2, 1f, 1f, 0, 1, 0, MathHelper.PiOver2, 0, 0, 0, 0, 0, true);
            // The flash covers half the buff time, for example 2.45 s of a 4.9 s buff.
            ClientManager.EByID[OwnerUID].FlashShields(sgDuration*.5f);
            AudioManager.PlaySound3D(SBType.Ability, "flashUp", ref ActivationPosition);
            AudioManager.PlaySound3D(SBType.Ability, "shieldUp", ref ActivationPosition);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Generic avoidance score within 250 units, scaled down so the AI uses it less eagerly
            // than its raw value suggests.
            return AIShip.DoGenericAvoidanceLogic(this, ai, 250, false, false, false) * 0.6666f;
        }

        /// <summary>
        /// MaxPayload goes into the payload slot, so the clone starts with the source's full
        /// payload value.
        /// </summary>
        public override Ability Clone()
        {
            return new SolidifyShields(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost,
                                       ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration);
        }

        #endregion
    }
}
