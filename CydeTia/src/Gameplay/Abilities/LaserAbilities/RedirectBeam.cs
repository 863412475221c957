/*
 * Tethers the caster to an enemy hit by its laser and, while the tether lasts, moves damage the
 * caster takes onto that enemy. A hit calls CreateField, which stores a Field plus attached lines
 * and two sprites for a duration shortened by latency. While Field is non-null, UniqueCanActivate
 * refuses activation and ModifyDirectDamage zeroes damage to the owner and deals it again to the
 * tethered target; that handler is subscribed to the event system only in the cloning constructor.
 * CommonUpdate runs on both local and remote updates and drops the tether once the field's time
 * runs out. SpecialCaseTransferLogic hands the tether state to a new owner.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Networking;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Interfaces;
using CydeTia.GUI;
using CydeTia.Gameplay.Buffs.BaseTypes;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class RedirectBeam : LaserAbility
    {
        #region Static Data

        public readonly static Color Tint = new Color(255, 30, 20, 255);

        #endregion

        #region Fields

        public float Duration;

        /// <summary>
        /// The new modifier hides the inherited member, so code working through a LaserAbility or
        /// Ability reference sees the base member, not this one; this one is non-null while a
        /// tether is active and gates both activation and damage redirection.
        /// </summary>
        public new Field Field;

        public new AnimatedSprite Sprite;

        public new AnimatedSprite TargetSprite;

        #endregion

        #region Constructors

        /// <param name="name">The name of the ability</param>
        /// <param name="type">The type of ability this is, bullet, instant, etc</param>
        /// <param name="cooldown">The amount of time the ability needs to rest after use in seconds</param>
        /// <param name="energyCost">The amount of energy used at the time the ability is used</param>
        public RedirectBeam(string name, AbilityType type, AbilityAlignment alignment, float length, float width,
            int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float duration)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles,
            hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Duration = duration;
            // Marks this ability as a redirector, which ModifyDirectDamage checks on incoming
            // abilities so two tethers do not pass one hit back and forth.
            RedirectsDamage = true;
        }

        /// <summary>
        /// This is the cloning constructor, it does not directly correlate with user level changes to member fields in the spriting
        /// </summary>
        /// <param name="name">The name of the ability</param>
        /// <param name="type">The type of ability this is, bullet, instant, etc</param>
        /// <param name="cooldown">The amount of time the ability needs to rest after use</param>
        /// <param name="energyCost">The amount of energy used at the time the ability is used</param>
        private RedirectBeam(string name, AbilityType type, AbilityAlignment alignment, float length, float width,
            int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float duration)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Duration = duration;
            // Only this constructor subscribes, so only cloned instances redirect damage; Dispose
            // removes the handler again.
            EventManager.ModifyDirectDamage += ModifyDirectDamage;
        }

        #endregion

        #region Methods

        /// <returns>Return false if the current state prohibits this ability from being used</returns>
        public override bool UniqueCanActivate()
        {
            if (Field != null)
            {
                if (CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityOnCooldown, delegate()
                    {
                        // The progress value is the elapsed fraction of the tether: Duration 6 and
                        // DurationLeft 1.5 give 0.75, and once CommonUpdate clears Field the
                        // delegate returns 1.
                        return Field != null ? ((Field.Duration - Field.DurationLeft) / Field.Duration) : 1f;
                    }, 0f);
                }

                return false;
            }

            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            base.Activate();

            DoActivateMedia();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote activation replays only the visuals and sound and does not call the base
            // activation.
            DoActivateMedia();
        }

        private void DoActivateMedia()
        {
            // Beam activation effects (like the sphere effect)
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, CollisionLength, Width,
                0.25f, Tint, LineDataManager.EnergyChainPull, 1f, 1f, 1f, true);
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, CollisionLength, Width,
                0.25f, Tint, LineDataManager.BebopBeamElectrical2, 1f, 1f, 1f, true);
            // The bursts below mark the caster and CollisionPoint; the beam burst's direction
            // vector is ActivationDirection scaled by CollisionLength so it spans the whole hit
            // length, and its last numeric argument also grows with CollisionLength.
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_LaserHit, Tint,
                Width * 2f, 1f, 1, 1f, false);

            // Hit marker
            ParticleCreator.Burst(ref CollisionPoint, ref ActivationDirection, BurstDataManager.E_LaserHit, Tint,
                    Width * 2f, 1f, 1, 1f, false);

            // Graphical laser beam
            ParticleCreator.Burst(ActivationPosition, ActivationDirection * CollisionLength, BurstDataManager.L_RostrumRectCollision, Tint,
                Width * 0.8f, 1f, 1, CollisionLength * 0.00066f, false);

            // Sound code
            AudioManager.PlaySoundOnRay(SBType.Shot, "redirectBeam", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // The ratio removes estimated latency from the tether: Duration 5 and EstimatedLatency
            // 0.1 give 1 - 0.02 = 0.98, so CreateField builds a 4.9 second tether.
            AudioManager.PlaySound3D(SBType.Shot, "redirectBeamHit", ref ClientManager.EByID[entityUID].Position2D);

            // Create the field will be cool, a sphere appears around the target and they cannot use offensive abilities to stop the beam 
            // maintaining its connection to the owner
            CreateField(ClientManager.EByID[entityUID], Vector2.Zero, 1f - EstimatedLatency / Duration);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            // Give it a field then, when the field expires, destroy the glow as well
            float duration = Duration * durationLeftRatio;
            // Field.Target is what ModifyDirectDamage later reads to decide which entity receives
            // redirected damage, and Field.DurationLeft is what CommonUpdate watches to end the
            // tether.
            Field = new Field(FieldType.Null, false, false, OwnerUID, ID, duration, 1f, 1, target, null,
                null, null, Color.White, null, new FieldEffect[] { });
            ClientManager.ActiveFields.AddLast(Field);

            // Glowing Effect (green electrical like code from the electrical link)
            LineBatch.AddAttachedLine(ClientManager.EByID[OwnerUID], target, Width * 0.6666f, duration,
                Tint, LineDataManager.Electrical, 1f, 1f, 1f, true);
            LineBatch.AddAttachedLine(ClientManager.EByID[OwnerUID], target, Width * 1.15f, duration,
                Tint, LineDataManager.Zap, 1.5f, 2f, 1f, true);
            LineBatch.AddAttachedLine(ClientManager.EByID[OwnerUID], target, Width, duration,
                Tint, LineDataManager.Pulse, 1.5f, 2f, 1f, true);

            // Create sprites
            Sprite = ClientManager.AddAnimatedSprite("thornLinesTwirl", AnimationType.None, BlendType.Additive,
                Tint, 255, ref TDManager.ScaleAlphaRotationZero, 0.25f, ref TDManager.ScaleAlphaRotationZero,
                0.25f, duration - 0.25f, 2f, 2f, 0f, 0f, 0f, 0f,
                -0.06666f, ClientManager.EByID[OwnerUID]);
            // Both sprites get duration - 0.25 next to 0.25 timing arguments so they line up with
            // the tether; the first is attached to the owner, this one to the target.
            TargetSprite = ClientManager.AddAnimatedSprite("sageCircle", AnimationType.None, BlendType.Additive,
                Tint, 255, ref TDManager.ScaleAlphaRotationZero, 0.25f, ref TDManager.ScaleAlphaRotationZero,
                0.25f, duration - 0.25f, 1.1f, 1.1f, 0f, 0f, 0f, 0f, 0f, target);
        }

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
            // Runs on both local and remote copies, so both sides drop the tether when
            // DurationLeft reaches zero; clearing Field re-enables activation and stops
            // redirection. Sprite and TargetSprite are read without null checks because
            // CreateField and SpecialCaseTransferLogic set them together with Field.
            if (Field != null && Field.DurationLeft <= 0f)
            {
                Sprite.CreationTime = float.MinValue;
                TargetSprite.CreationTime = float.MinValue;
                Field = null;
            }
        }

        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Reacts only to hits on the owner from a known ability while tethered.
            if (recieverUID == OwnerUID && ability != null && Field != null)
            {
                ushort targetUID = Field.Target.GetUID();

                // Does not deal the hit onward when it comes from a redirecting ability and the
                // dealer is the tethered target, so two tethers between one pair cannot bounce a
                // hit forever. Example: owner tethered to Y takes 40 from X, so Y takes 40 and the
                // owner 0; if Y's redirect sends damage back, the owner just absorbs it.
                if (!ability.RedirectsDamage || targetUID != dealerUID)
                {
                    // If the target has left EByID, nothing is passed on but the damage is still
                    // absorbed below.
                    if (ClientManager.EByID.Keys.Contains(targetUID))
                    {
                        Entity target = ClientManager.EByID[targetUID];
                        Entity owner = ClientManager.EByID[OwnerUID];
                        // The redirected hit names this ability and the owner as dealer, with a
                        // direction pointing from the target toward the owner.
                        target.DealDirectDamage(this, damage, OwnerUID, new Vector2(owner.Position2D.X - target.Position2D.X,
                            owner.Position2D.Y - target.Position2D.Y), false);
                    }
                }

                // ushort.MinValue is 0, so the owner takes no damage while tethered, whether or
                // not it was passed on.
                damage = ushort.MinValue;
            }

            return damage;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scales the base score by the square root of InverseHPRatio: 0.25 gives a factor of
            // 0.5, 1 leaves the score unchanged and 0 disables activation.
            return base.ShouldActivateUniqueLogic(ai) * (float)Math.Pow(ai.InverseHPRatio, 0.5);
        }

        public override Ability Clone()
        {
            // Goes through the private constructor, so the clone subscribes to the damage event
            // and must be disposed.
            return new RedirectBeam(Name, Type, Alignment, Length, Width, CanHitMultipleTargets, HitsEnemies, HitsFriendlies, HitsEnemyProjectiles,
                HitsFriendlyProjectiles, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            // Expects the original to be a RedirectBeam; copying Field and both sprites keeps an
            // active tether working after the transfer.
            RedirectBeam original = originalAbility as RedirectBeam;

            Field = original.Field;
            Sprite = original.Sprite;
            TargetSprite = original.TargetSprite;

            if (Sprite != null)
            {
                // Only the owner-side sprite is re-attached; TargetSprite stays on the tethered
                // target.
                Sprite.Target = newOwner;
            }

            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }

        public override void Dispose()
        {
            // Removes the handler added by the cloning constructor so a disposed beam no longer
            // reacts to damage events.
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            base.Dispose();
        }

        #endregion
    }
}
