/*
 * Gives the affected entity a directional shield and keeps it aimed each frame. Applying the buff
 * calls AddDirectionalShielding and keeps the returned record in ShieldData. UniqueUpdate turns
 * that record's relative direction by the owner's facing, feeds it the buff's remaining life ratio
 * and turns the optional sprite to match. Unapplying removes the same record from the entity's
 * list. Apply must run before UniqueUpdate or WriteDirection, because both read ShieldData.
 */
using System;
using System.IO;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Buffs.BaseTypes {
    public class DirectionalShieldBuff : Buff {
        public float DamageMultiplier;
        public float DirectionPower;
        public bool FadeDamageMultiplierOverTime;
        /// <summary>
        /// Set by DoSpecialApplyLogic and cleared in Dispose; CopyTo does not copy it, so a copy
        /// gets its own record only once it is applied.
        /// </summary>
        public DirectionalShieldData ShieldData;
        public DirectionalShieldBuff() { }

        public DirectionalShieldBuff(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath, Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump.Emitter emitter, Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts.TempEmitterData tempEmitterData, Graphics.ThreeDimensional.LineSystem.Data.LineData[] lineData, Graphics.ThreeDimensional.Sprite3D.AnimatedSprite sprite, Color tint, string soundCueName, float damageMultiplier, float directionPower, bool fadeDamageMultiplierOverTime) : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData, lineData, sprite, tint, soundCueName) {
            DamageMultiplier = damageMultiplier;
            DirectionPower = directionPower;
            FadeDamageMultiplierOverTime = fadeDamageMultiplierOverTime;
            // IsDebuff can be read here because the base constructor runs first; the single entry
            // marks the buff as enhancing or impairing shields.
            BuffTypes = new BuffType[1];
            if (!IsDebuff) BuffTypes[0] = BuffType.ShieldEnhance;
            else BuffTypes[0] = BuffType.ShieldImpare;
        }

        protected override void DoSpecialApplyLogic(Entity effected) {
            ShieldData = effected.AddDirectionalShielding(DamageMultiplier, Direction, DirectionPower, FadeDamageMultiplierOverTime);
        }

        protected override void DoSpecialUnapplyLogic(Entity effected) {
            effected.DirectionalShieldData.Remove(ShieldData);
        }

        public override void UniqueUpdate() {
            Entity owner = ClientManager.EByID[EffectedEntityUID];
            // Rotates the relative direction r into world space by the facing f: X = rx*fx + ry*fy
            // and Y = rx*fy - ry*fx. With facing (0,1), a relative (1,0) gives (0,1), so relative
            // X points along the facing.
            ShieldData.Direction.X = ShieldData.DirectionRelativeToFaceDirection.X * owner.DisplayState.FaceDirection.X + ShieldData.DirectionRelativeToFaceDirection.Y * owner.DisplayState.FaceDirection.Y;
            ShieldData.Direction.Y = ShieldData.DirectionRelativeToFaceDirection.X * owner.DisplayState.FaceDirection.Y - ShieldData.DirectionRelativeToFaceDirection.Y * owner.DisplayState.FaceDirection.X;
            ShieldData.LifetimeRemainingRatio = LifeRatio;
            if (Sprite != null) {
                // The sprite angle negates Y, while WriteDirection sends the unnegated angle.
                Sprite.Rotation = (float)Math.Atan2(-ShieldData.Direction.Y, ShieldData.Direction.X);
                // Scales the template buff's alpha rather than the sprite's current alpha, so the
                // fade does not compound from frame to frame; a template alpha of 200 at ratio
                // 0.25 gives 50.
                if (FadeDamageMultiplierOverTime) Sprite.Tint.A = (byte)(BuffManager.Buffs[(int)ID].Tint.A * ShieldData.LifetimeRemainingRatio);
            }
        }

        protected override void WriteDirection(BinaryWriter writer) {
            NetManager.WriteAsHalfSingle((float)Math.Atan2(ShieldData.Direction.Y, ShieldData.Direction.X), writer);
        }

        public override void CopyTo(Buff copyTo) {
            base.CopyTo(copyTo);
            // The as-cast yields null for any other buff type, and the next line then throws.
            var derivedCopyTo = copyTo as DirectionalShieldBuff;
            derivedCopyTo.DamageMultiplier = DamageMultiplier;
            derivedCopyTo.DirectionPower = DirectionPower;
            derivedCopyTo.FadeDamageMultiplierOverTime = FadeDamageMultiplierOverTime;
        }

        public override void Dispose() {
            ShieldData = null;
            base.Dispose();
        }
    }
}
