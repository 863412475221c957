/*
 * Turns heals received by the owner into a smaller area heal for nearby allies, and draws a
 * crosshair whose brightness tracks how much was passed on. On spawn the local owner activates
 * once, which creates an owner-attached field and its model on every client. Each heal event for
 * the owner then scales the amount by HealRatio, gathers friendly entities in Radius, drops the
 * owner itself, and heals each one through OnFriendlyHit. The update methods fade that brightness
 * back toward zero each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Fields;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class PrismPlating : ConditionalPassive
    {
        /// <summary>
        /// Each point of healing passed on adds 0.01 to the crosshair's target alpha, so 100
        /// healing reaches full brightness.
        /// </summary>
        private const float AlphaPerHeal = 1f/100f;

        public float Radius;
        public float HealRatio;

        /// <summary>
        /// Set in OnHeal just before the hit pass, and read by OnFriendlyHit for every ally hit in
        /// that pass.
        /// </summary>
        private float Amount;

        private float Alpha;
        private float TargetAlpha;
        private AttachedModel Model;

        public PrismPlating(string name, AbilityAlignment alignment, float radius, float healRatio)
            : base(name, alignment, null)
        {
            this.Radius = radius;
            this.HealRatio = healRatio;

            // Marks heals from this ability so OnHeal ignores them.
            RedirectsDamage = true;
        }

        protected PrismPlating(string name, AbilityAlignment alignment, ushort id, float radius, float healRatio)
            : base(name, alignment, id, null)
        {
            this.Radius = radius;
            this.HealRatio = healRatio;

            DoActivationCostLogic = false;
            // DisabledActivateEnabled is set to true here.
            DisabledActivateEnabled = true;

            EventManager.OnHeal += new OnHealEvent(OnHeal);
            EventManager.OnSpawn += new EventManager.UIDEvent(OnSpawn);
        }

        public override void Activate()
        {
            CommonActivate();
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        private void CommonActivate()
        {
            CreateField(ClientManager.EByID[OwnerUID], Vector2.Zero, 1f);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            // The field uses Single.MaxValue as its duration and follows the owner entity.
            Field field = new Field(FieldType.Null, true, false, OwnerUID, ID, Single.MaxValue, Radius, 1, ClientManager.EByID[OwnerUID],
                null, null, null, Color.White, "");
            ClientManager.ActiveFields.AddLast(field);

            Model = ClientManager.AddAttachedModel(field, SimpleModelManager.CrossHair,
                DrawUtil.TargetReticleGreen, BlendType.Additive, Single.MaxValue, Radius, Radius, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, AlphaPerHeal, 0f, 1f, false, 0.35f);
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
        private void CommonUpdate()
        {
            if (Model != null)
            {
                // TargetAlpha decays toward zero while Alpha chases it, so a heal spike brightens
                // smoothly and then fades.
                MathUtil.Ease(ref TargetAlpha, 0f, ClientManager.EntityAlphaEaseTS);
                MathUtil.Ease(ref Alpha, TargetAlpha, ClientManager.EntityAlphaEaseTS);

                Model.AlphaStart = Alpha;
                Model.AlphaEnd = Alpha;
            }
        }
        
        public override void OnFriendlyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity target = ClientManager.EByID[entityUID];
            // Uses the value that Heal returns; a heal that returns 40 raises the target alpha by
            // 0.4, clamped below to at most 1.
            TargetAlpha += target.Heal(this, Amount, OwnerUID, true, true) * AlphaPerHeal;
            TargetAlpha = MathHelper.Clamp(TargetAlpha, 0f, 1f);
        }

        public void OnHeal(Ability ability, float amount, ushort healerUID, ushort recipientUID)
        {
            if (recipientUID == OwnerUID)
            {
                // Skips heals that came from an ability with RedirectsDamage set, such as this
                // one.
                if (ability == null || !ability.RedirectsDamage) 
                {
                    Amount = amount * HealRatio;
                    ClientManager.GetFriendlyCircleCollisions(this, ClientManager.EByID[OwnerUID].Position2D, Radius, true, true);
                    // The owner is removed from the hit list so it does not heal itself from its
                    // own heal.
                    HitFriendlyEntityUIDs.Remove(OwnerUID);
                    DoLocalHitLogic();
                    ClearHitLists();
                }
            }
        }

        public void OnSpawn(ushort spawnUID)
        {
            // Only the client that owns the entity activates, so the field is created once and
            // then relayed.
            if (OwnerUID == spawnUID && ClientManager.EByID[OwnerUID].IsLocal == 1)
            {
                TryActivate(false);
            }
        }

        public override Ability Clone()
        {
            return new PrismPlating(Name, Alignment, ID, Radius, HealRatio);
        }

        public override void Dispose()
        {
            EventManager.OnHeal -= new OnHealEvent(OnHeal);
            EventManager.OnSpawn -= new EventManager.UIDEvent(OnSpawn);

            base.Dispose();
        }
    }
}
