/*
 * Creates a mirrored after-image of the owner's ship that copies every movement reflected across a
 * line through the activation point. CreateField makes a marker field and the after-image and
 * registers the image as an AI decoy. Both local and remote activation run CommonActivate, which
 * adds effects and target jamming to the owner. Every local and remote update then calls
 * CommonUpdate to move the image. The Image field doubles as the "active" flag: it blocks
 * activation while set and is cleared when the image dies.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Util;
using CydeTia.GUI;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Abilities.WObjectAbilities
{
    public class MirroredDecoy : Ability
    {
        public float Duration;
        /// <summary>
        /// Non-null while a decoy is alive; UniqueCanActivate refuses activation until CommonUpdate
        /// clears it.
        /// </summary>
        public GameModelAfterImage Image;

        public MirroredDecoy(string name, float duration, float cooldown, float energyCost, float heatCost, byte payload) 
            : base(name, AbilityType.Utility, AbilityAlignment.Neutral, cooldown, energyCost, heatCost, 0, 0, payload)
        {
            Duration = duration;
            IsHologramAbility = true;
        }

        /// <summary>
        /// Used only by Clone. ActivationDirection starts as UnitY, so the reflection axis is
        /// defined before any packet sets it.
        /// </summary>
        private MirroredDecoy(string name, float duration, float cooldown, float energyCost, float heatCost, byte payload, float globalCooldown, ushort id)
            : base(name, AbilityType.Utility, AbilityAlignment.Neutral, cooldown, energyCost, heatCost, 0, 0, payload, globalCooldown, id)
        {
            Duration = duration;
            ActivationDirection = Vector2.UnitY;
        }

        public override bool UniqueCanActivate()
        {
            // The error message's progress callback reports the elapsed fraction 1 -
            // remaining/Duration, for example 0.6 with Duration 10 and 4 seconds remaining, and 1
            // once the image is gone.
            if (Image != null)
            {
                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityAlreadyActive, () => { return Image != null ? 1 - (Image.LifetimeRemaining / Duration) : 1f; }, 0);
                return false;
            }

            return true;
        }

        public override void Activate()
        {
            // Runs the base activation before creating the field, which then lives for the full
            // duration (ratio 1).
            base.Activate();

            CreateField(null, ActivationPosition, 1);
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote copies start later, so the field is shortened by the estimated latency.
            // Example: Duration 8 and latency 0.2 give a ratio of 0.975, so the field lasts 7.8
            // seconds.
            CreateField(null, ActivationPosition, 1 - EstimatedLatency / Duration);
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            ParticleCreator.Burst(ActivationPosition, owner.Velocity2D, BurstDataManager.E_DistortSphere, Color.White, owner.BoundingSphere.Radius, 1, 0, 1, false);
            AudioManager.PlaySound3D(SBType.Ability, "haunt", ActivationPosition, 1);
            // The jamming length scales Duration by GlobalCooldownMedium and subtracts latency so
            // remote copies end at about the same time.
            BuffManager.State_TargetJamming.Apply(OwnerUID, OwnerUID, Duration * GlobalCooldownMedium - EstimatedLatency, 0, 0);

            // The extra activation sound plays only on the owner's own client.
            if (OwnerUID == ClientManager.LocalShip.UID)
                AudioManager.PlaySmartSound3D(SBType.Ability, "mirrorDecoyActivate", owner, 1);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // Field and after-image share this lifetime, so they expire together.
            float dur = Duration * durationLeftRatio;

            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, false, false, OwnerUID, ID, dur, 1, 0, position, null, null, null, Color.White, "", new FieldEffect[0]));
            Image = TransperencyAndDistortionManager.Instance.AddAfterImage(owner.GetGameModel(), Vector3.Zero, Vector3.Zero, Vector3.Zero, dur, 0.25f, true, 1);

            ClientManager.AddAIDecoy(OwnerUID, Image, 0.8f, 0.5f, 1.1f);

            // Set before CommonUpdate because the mirror transform is measured from this point.
            ActivationPosition = position;

            // Positions the image straight away rather than waiting for the next update.
            CommonUpdate();
        }

        public override void UpdateLocalAbilityLogic()
        {
            base.UpdateLocalAbilityLogic();
            CommonUpdate();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            base.UpdateRemoteAbilityLogic();
            CommonUpdate();
        }

        /// <summary>
        /// Takes the owner's offset from ActivationPosition and reflects it, along with facing and
        /// velocity, using ActivationDirection. It then moves the result back into world space and
        /// writes the image's transform, position and velocity. Model Y is kept; the 2D Y maps onto
        /// world Z.
        /// </summary>
        private void CommonUpdate()
        {
            if (Image != null)
            {
                Entity owner = ClientManager.EByID[OwnerUID];

                Vector2 trans = new Vector2(owner.Position2D.X - ActivationPosition.X, owner.Position2D.Y - ActivationPosition.Y);
                trans = MathUtil.ReflectV2(trans, ActivationDirection);

                #region<Stats>

                Vector2 fac = MathUtil.ReflectV2(owner.DisplayState.FaceDirection, ActivationDirection);
                Vector2 vel = MathUtil.ReflectV2(owner.Velocity2D, ActivationDirection);
                float yRot = (float)Math.Atan2(-fac.Y, fac.X);

                trans.X += ActivationPosition.X;
                trans.Y += ActivationPosition.Y;

                // Yaw comes from the reflected facing. The translation goes into M41 (X) and M43
                // (Z), the translation row of an XNA matrix.
                Matrix mat = Matrix.CreateFromYawPitchRoll(yRot, -owner.XRotation, owner.ZRotation);
                mat.M41 = trans.X;
                mat.M43 = trans.Y;

                Image.Transforms[0] = mat;
                // A second bone transform is composed with the mirror matrix only when the hull
                // model has more than one bone.
                if (owner.GetHull().Model.BoneTransforms.Length > 1)
                    Image.Transforms[1] = Matrix.Multiply(owner.GetHull().Model.BoneTransforms[1], mat);

                Image.Position.X = trans.X;
                Image.Position.Z = trans.Y;

                Image.Velocity.X = vel.X;
                Image.Velocity.Z = vel.Y;

                // Clearing Image once it is no longer live ends the updates and allows the ability
                // to be activated again.
                if (Image.Live == 0)
                    Image = null;

                #endregion
            }
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationDirection();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
        }

        /// <summary>
        /// Priority is 0.5 per enemy within 1000 units of the AI, so two enemies reach 1.0. The hit
        /// list is cleared so this query leaves no hits behind.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, 1000f, false, true);
            float priority = HitEnemyEntityUIDs.Count * 0.5f;
            HitEnemyEntityUIDs.Clear();
            return priority;
        }

        public override Ability Clone()
        {
            return new MirroredDecoy(Name, Duration, Cooldown, EnergyCost, HeatCost, BasePayload, GlobalCooldown, ID);
        }

        /// <summary>
        /// The new owner's copy takes over the running after-image, so a decoy already alive keeps
        /// being updated and still blocks reactivation.
        /// </summary>
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
            MirroredDecoy og = originalAbility as MirroredDecoy;

            Image = og.Image;
        }
    }
}
