/*
 * Retaliation ability that, while active, turns direct damage taken by its owner back onto the
 * enemy that dealt it. Activation creates a Field that times the active period, applies a buff and
 * an attached shield model, and subscribes OnDealDirectDamage to the global damage event. The
 * per-frame update unsubscribes the handler and drops the Field once the field is no longer live.
 * A non-null Field is also what UniqueCanActivate checks to refuse a second activation. Each
 * reflected hit deals the same damage back to the dealer, with a tinted line and a sound that are
 * throttled through the last-line and last-sound timestamps.
 */
#region Using Statements

using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;
using Microsoft.Xna.Framework;
using System;

#endregion

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    public class RetaliationLaserSystem : Ability
    {
        /// <summary>
        /// Only reflected hits above this much damage play the laser sound.
        /// </summary>
        public const float SoundDamageThreshold = 10;
        /// <summary>
        /// Minimum seconds between reflection lines, one per frame at 60 frames per second.
        /// </summary>
        public static float TimeBetweenLines = 1.0f/60;
        public const float TimeBetweenSounds = 1.0f/20;
        /// <summary>
        /// Scales damage into line intensity before clamping: 60 damage gives 0.5, which is clamped
        /// to [.25, 1] and square-rooted to about 0.71.
        /// </summary>
        public const float DamageIntensityMultiplier = 1.0f/120;
        /// <summary>
        /// Used for the shield model and, with alpha scaled by intensity, for the reflection lines.
        /// </summary>
        public static Color Tint = new Color(255, 180, 100, 255);
        private const float Width = 6;

        /// <summary>
        /// Full active time in seconds; CreateField scales it by a remaining ratio.
        /// </summary>
        public float Duration;
        /// <summary>
        /// Non-null only while the ability is active; while it is set the damage handler stays
        /// subscribed.
        /// </summary>
        protected Field Field;
        /// <summary>
        /// Game time of the last drawn line; TimeOfLastSound does the same for sounds.
        /// </summary>
        private float TimeOfLastLine;
        private float TimeOfLastSound;

        public RetaliationLaserSystem(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
           float heatCost, float shieldCost, float hullCost, byte payload, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
            IsLaserAbility = true;
            // OnDealDirectDamage ignores damage from abilities with this flag, so damage this
            // ability reflects is not reflected again by another retaliating ship.
            RedirectsDamage = true;
        }
        protected RetaliationLaserSystem(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
           float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
        }

        #region Update logic
        public override void UpdateLocalAbilityLogic()
        {
            CommonUpdate();
            base.UpdateLocalAbilityLogic();
        }
        public override void UpdateRemoteAbilityLogic()
        {
            CommonUpdate();
            base.UpdateRemoteAbilityLogic();
        }
        private void CommonUpdate()
        {
            // Once IsLive reports 0, unsubscribing stops reflection and clearing Field lets the
            // ability be activated again.
            if (Field != null && Field.IsLive() == 0)
            {
                EventManager.OnDealDirectDamage -= OnDealDirectDamage;
                Field = null;
                
            }
        }
        #endregion
        #region Activation logic
        public override bool UniqueCanActivate()
        {
            if (Field != null)
            {
                // The delegate reports the elapsed fraction of the field; if Field has been
                // cleared by the time it is evaluated, it reports 1.
                if (CanAddErrorMessage())
                    AddErrorMessage(GUI.ErrorMessage.AbilityAlreadyActive, 
                        delegate { return Field != null ? 
                            ((Field.Duration - Field.DurationLeft) / Field.Duration) : 1; });
                
                return false;
            }
            else
                return base.UniqueCanActivate();
        }
        public override void Activate()
        {
            CreateField(ClientManager.EByID[OwnerUID], ActivationPosition, 1);
            AudioManager.PlaySound3D(SBType.Ability, "riseBuzzing", ref ActivationPosition, 1.5f);
            base.Activate();

        }
        public override void ActivateRemote(float latency)
        {
            // Remote copies shorten the field by the estimated latency as a fraction of Duration;
            // 0.1 s latency on a 5 s Duration gives a ratio of 0.98 and a 4.9 s field.
            CreateField(ClientManager.EByID[OwnerUID], ActivationPosition, 1 - (float)EstimatedLatency / Duration);
            AudioManager.PlaySound3D(SBType.Ability, "riseBuzzing", ref ActivationPosition, 1.5f);

        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            float duration = Duration* durationLeftRatio;

            // A Null-type field with no cone or effects, used only to time the active window.
            Field = new Field(FieldType.Null, false, false,
                OwnerUID, ID, duration, 1, 1, target,
                (Cone)null, null, null, Color.White, "", new FieldEffect[] { });
            // The buff ends a quarter second before the field does.
            BuffManager.V_RLS.Apply(OwnerUID, OwnerUID, duration - .25f, 0, 0);


            ClientManager.AddAttachedModel(owner, SimpleModelManager.Shield, Tint,
                BlendType.Additive, duration, 0, owner.BoundingSphere.Radius * 2, .125f, 1, 0, 4, 0,
                 (float)(Math.PI * .5), 0, 0, 0, 0, 0, true, .35f);

            // The handler stays subscribed until CommonUpdate sees the field end.
            EventManager.OnDealDirectDamage += OnDealDirectDamage;
            ClientManager.ActiveFields.AddLast(Field);
        }
        #endregion
        

        public override float ShouldActivateUniqueLogic(Entities.Ships.AIShips.AIShip ai)
        {
            // Counts enemies within 750 units and removes W object hits. The count times 0.25 is
            // raised to a power built from the AI's piloting term and the global cooldown, so four
            // enemies score 1 whatever the exponent. The hit lists are then cleared.
            ClientManager.GetEnemyCircleCollisions(this, ClientManager.EByID[OwnerUID].Position2D, 750, true, true);
            FilterOutWObjectHits(HitEnemyEntityUIDs);
            float temp = (float)Math.Pow(HitEnemyEntityUIDs.Count * .25f, (ai.OneMinusPiloting + TimeBetweenSounds) * GlobalCooldownLong);
            ClearHitLists();
            return temp;
        }


        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Only hits on the owner are reflected. Null abilities and abilities that themselves
            // redirect damage are skipped, which keeps two retaliating ships from bouncing damage
            // back and forth.
            if (ability != null && !ability.RedirectsDamage && recieverUID == OwnerUID)
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                Entity dealer = ClientManager.EByID[dealerUID];

                // Dead dealers and dealers that are not enemies take no reflected damage.
                if (dealer.Live == 1 && owner.EntityIsEnemySmart(dealer))
                {
                    //we bounce the damage back to our dealer
                    dealer.DealDirectDamage(this, damage, OwnerUID, new Vector2(owner.Position2D.X - dealer.Position2D.X,
                        owner.Position2D.Y - dealer.Position2D.Y), false);

                    //we draw a line
                    float intensity = (float)Math.Sqrt(MathHelper.Clamp(damage * DamageIntensityMultiplier, .25f, 1));
                    // Color is a struct, so changing this copy's alpha leaves Tint unchanged.
                    Color tint = Tint;
                    // For example, intensity 0.5 on alpha 255 gives 127.
                    tint.A = (byte)(tint.A * intensity);

                    // Damage is reflected on every hit; only the line is throttled, to at most one
                    // per TimeBetweenLines.
                    if (ClientManager.TotalGameTimeSeconds - TimeOfLastLine > TimeBetweenLines)
                    {
                        LineBatch.AddAttachedLine(owner, dealer, Width * intensity, .5f * intensity,
                            tint,
                            LineDataManager.Solid);
                        TimeOfLastLine = ClientManager.TotalGameTimeSeconds;
                    }

                    // A sound needs both a hit above SoundDamageThreshold and TimeBetweenSounds
                    // elapsed since the last sound.
                    if (damage > SoundDamageThreshold && ClientManager.TotalGameTimeSeconds - TimeOfLastSound > TimeBetweenSounds)
                    {
                        AudioManager.PlaySoundOnRay(SBType.Shot, "laserSoft1", owner.Position2D, dealer.Position2D, 1f)
                            .SetPowerRatio(intensity);
                        TimeOfLastSound = ClientManager.TotalGameTimeSeconds;
                    }
                }
            }
        }

        public override Ability Clone()
        {
            return new RetaliationLaserSystem(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Duration);
        }
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            // Moves the active field to this copy and subscribes this copy's handler, so the
            // transferred ability keeps reflecting until the field ends.
            RetaliationLaserSystem ab = (originalAbility as RetaliationLaserSystem);

            Field = ab.Field;

            if (Field != null)
                EventManager.OnDealDirectDamage += OnDealDirectDamage;

            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
    }
}
