#region Using Statements
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Util;
#endregion

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    /// <summary>
    /// A charged melee cone. It damages and knocks back enemies and pushes every projectile,
    /// friendly and enemy alike, away from the activation point.
    /// </summary>
    public class PhotonBat : Ability
    {
        #region Static
        /// <summary>
        /// This is the floor of MCharge, so even an uncharged swing has 20% power. A full charge
        /// reaches 0.2 + 0.8 = 1.0.
        /// </summary>
        public const float MinCharge = 0.20f;
        public const float ChargePower = 1.0f;
        #endregion

        #region Fields

        public float Damage;
        public float Length;
        public float ConeAngle;
        public float Force;

        /// <summary>
        /// These are cached for the cone tests. Only the Clone constructor fills them, so an
        /// instance from the public constructor has cos and sin of 0 until it is cloned.
        /// </summary>
        private float CosConeAngle;
        private float SinConeAngle;

        private float TimeOfLastHit;

        /// <summary>
        /// This is the effective power in [0.2, 1.0] for a ChargeRatio in [0, 1]. It scales damage,
        /// force, alpha and the trail count.
        /// </summary>
        private float MCharge;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs an ability.
        /// </summary>
        public PhotonBat(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float damage, float length, float coneAngle, float force)
            :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload) {

            Damage = damage;
            Length = length;
            // The half-angle is clamped below 90°, so the cone never reaches behind the ship and
            // its cosine stays positive.
            ConeAngle = Math.Min(coneAngle, (MathHelper.PiOver2 - MathUtil.Epsilon));
            Force = force;
            WritesRelativeHitPositions = true;
            IsImpulseAbility = true;
            IsMeleeAbility = true;
        }
        /// <summary>
        /// Private constructor, given to Clone().
        /// </summary>
        /// <param name="name">See base constructor</param>
        /// <param name="type">See base constructor</param> 
        /// <param name="alignment">See base constructor</param>
        /// <param name="cooldown">See base constructor</param>
        /// <param name="energyCost">See base constructor</param>
        /// <param name="heatCost">See base constructor</param>
        /// <param name="shieldCost">See base constructor</param>
        /// <param name="hullCost">See base constructor</param>
        /// <param name="payload">See base constructor</param>
        /// <param name="globalCooldown">See base constructor</param>
        /// <param name="id">See base constructor</param>
        /// <param name="damage">Interactions this amount with all colliding projectiles.</param>
        /// <param name="length">Length of cone.</param>
        /// <param name="coneAngle">Angle of cone.</param>
        /// <param name="force">Repels projectiles with this amount of thrust.</param>
        protected PhotonBat(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id, float damage, float length, float coneAngle, float force)
            :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id) {

            Damage = damage; 
            Length = length;
            ConeAngle = coneAngle;
            CosConeAngle = (float) Math.Cos(coneAngle);
            SinConeAngle = (float) Math.Sin(coneAngle);
            Force = force;
        }

        #endregion

        #region Methods

        #region Visual Indicator Charge / End

        public override void BeginChargeIndicator(IANode node) {
            InitNode();
            base.BeginChargeIndicator(node);
        }
        private IANode Node;
        private void InitNode() {
            Entity owner = ClientManager.EByID[OwnerUID];
            float ls = Length;
            // Infinite lifetime. DisposeNode ends it by setting LifetimeRemaining to 0.
            Node = ClientManager.AddIANode(owner.Position2D, Vector2.Zero, Vector2.Zero, 1, float.MaxValue);
            // Positions the node on the owner before the model attaches, so the first frame does
            // not draw at a stale spot.
            CommonUpdate();
            ClientManager.AddAttachedModel(Node, SimpleModelManager.Bat, owner.Faction.BrightTint,
                BlendType.Additive, ChargingAbility.MaxChargeTime, ls, ls, 1, 0, 1, 2, 0,
                0, 0, 0, 0, 0,
                0, true, MathUtil.Epsilon);
        }
        public override void EndChargeIndicator(IANode node) {
            DisposeNode();
            base.EndChargeIndicator(node);
        }
        private void DisposeNode() {
            if (Node != null) {
                Node.LifetimeRemaining = 0;
                Node = null;
            }
        }

        #endregion

        #region Activate / Activatreremote 

        /// <summary>
        /// Logic for locally friendly entities upon activation.
        /// Do not deplete resources here.
        /// </summary>
        public override void Activate() {
            // MCharge must be set before the hit logic, because OnEnemyHit and the projectile hits
            // read it.
            CalculateMCharge();

            // Clears the previous activation's hits before the three cone queries add to the
            // lists.
            ClearHitLists();
            ClientManager.GetEnemyConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, Length,
                CosConeAngle, SinConeAngle, HitEnemyEntityUIDs, true, true);                   
            ClientManager.GetFriendlyProjectileConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, Length,
                CosConeAngle, SinConeAngle, HitFriendlyProjectiles, true, false, true);
            ClientManager.GetEnemyProjectileConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, Length,
                CosConeAngle, SinConeAngle, HitEnemyProjectiles, true, false, true);

            // Hits are applied before base.Activate, presumably so the activation packet written
            // there carries them through WriteOnActivateHitPacket.
            DoLocalHitLogic();
            base.Activate();
            DoActivateMedia();
        }
        /// <summary>
        /// Logic for remotely friendly entities upon activation.
        /// Entities remote from it (non friendly) will see its
        /// Graphics (yours and theirs) but will not be affected
        /// in any other way.
        /// </summary>
        public override void ActivateRemote(float latency) {
            DoActivateMedia();
        }
        private void DoActivateMedia() {

            Entity owner = ClientManager.EByID[OwnerUID];

            // Hitting particle FX - Note low return here. The particle system needs to
            // overdraw this is not equal magnitudes.
            float ratioConeLength = 1.333f;
            ParticleCreator.Burst(ref ActivationPosition, ref ActivationDirection,
                BurstDataManager.C_RepulseCone,
                owner.Faction.BrightTint.SetAlpha(MCharge),
                Length * ratioConeLength, 1 / ratioConeLength, 1, ConeAngle, false);

            // Attached panels to ship, not a line but a solid thing for blink FX
            Color color = owner.Faction.BrightTint;
            Vector2 aD = ActivationDirection;
            // This is the number of trail copies, from 1 up to 5 at full charge. For example,
            // MCharge 0.6 gives 3.
            int saves = Math.Max((int) (MCharge * 5f), 1);
            float time = 0.4f / ratioConeLength;
            float ls = Length;
            // Length = first emanation, tick = sub emanations
            float trailTick = GlobalCooldownMedium / saves;
            IANode node2 = ClientManager.AddIANode(ActivationPosition, Vector2.Zero, Vector2.Zero, 1, time);
            for (int i = 0; i < saves; i++) {
                ClientManager.AddAttachedModel(node2, SimpleModelManager.Bat, color,
                BlendType.Additive, time, ls, ls, 1, (1 - trailTick * (saves - i - 1)) * MCharge, 0, 1, 0,
                (float) Math.Atan2(-aD.Y, aD.X) + ConeAngle, 0, 0, ConeAngle / (time * -30f), 0, 1,
                false, 0.35f);
                // Each later copy lives 15% shorter than the one before it.
                time *= 0.85f;
            }

            // This picks the hit sound only if OnEnemyHit stamped this exact game time, meaning
            // the local Activate struck something on this frame. Remote activations always use the
            // swing sound.
            string soundBankID = ClientManager.TotalGameTimeSeconds == TimeOfLastHit ? "pBat_hit" : "pBat_swing";
            AudioManager.PlaySound3D(SBType.Ability, soundBankID, ref ActivationPosition, 1.0f).SetPowerRatio(MCharge);
        }

        #endregion

        #region GameModel Logic

        public override void UpdateLocalAbilityLogic() {

            CommonUpdate();
            base.UpdateLocalAbilityLogic();
        }
        public override void UpdateRemoteAbilityLogic() {
            CommonUpdate();
            base.UpdateRemoteAbilityLogic();
        }
        private void CommonUpdate() {
            if (Node != null) {
                Entity owner = ClientManager.EByID[OwnerUID];
                Node.SetPosition(owner.Position2D);
                // The node's velocity fields are reused to carry the facing, with Z standing in
                // for the 2D Y axis.
                Node.Velocity.X = owner.DisplayState.FaceDirection.X;
                Node.Velocity.Z = owner.DisplayState.FaceDirection.Y;
            }
        }

        #endregion

        #region Packet Logic

        public override void WriteUniqueActivationData() {
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
            // The charge ratio travels with the packet so remote clients rebuild the same MCharge.
            // The read order below must match this write order.
            WriteChargeRatio();
            WriteOnActivateHitPacket();
        }
        public override void ReadActivationPacket() {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();
            ReadChargeRatio();
            CalculateMCharge();
            ReadHitPacket();
        }

        #endregion
        #region Hit Logic

        public override void OnEnemyHit(ushort entityUID) {

            Entity e = ClientManager.EByID[entityUID];
            
            // Damage
            float tD = Damage * MCharge;
            // Attempted repsulse mag
            float R = Force * MCharge;
            Vector2 vect = e.Position2D - ActivationPosition;
            float ldiv = (float)Math.Sqrt(vect.X * vect.X + vect.Y * vect.Y);
            // If the target sits exactly on the activation point, it is pushed along the swing
            // direction instead of dividing by zero.
            vect = ldiv == 0 ? ActivationDirection : vect / ldiv;
            // Take force and convert it to resist value with respect to unit's mass
            float rep = R * e.Statistics.Mass.MaxReciprocal;
            e.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, 
                new Vector2(vect.X * rep, vect.Y * rep));
            // The damage direction is opposite to the push, pointing from the target back toward
            // the swing.
            e.DealDirectDamage(this, tD, OwnerUID, -vect);

            TimeOfLastHit = ClientManager.TotalGameTimeSeconds;
        }
        public override void OnFriendlyProjectileHit(Projectiles.Projectile projectile) {
            // Approximate the mass of a notional stationary ship and a projectile at 1 unit each
            // But maintain that the projectile direction change be negligible in the interval (8x)
            // Assume the cone is at 0.5x. This cone represents they mass. A slow dude has a huge mass.
            float r = Force * (float)Math.Sqrt(MCharge) * 0.04f;

            Vector2 vect = projectile.Position - ActivationPosition;
            float ldiv = (float) Math.Sqrt(vect.X * vect.X + vect.Y * vect.Y);
            vect = ldiv == 0 ? ActivationDirection : vect / ldiv;

            float rep = r;
            projectile.ApplyAbruptImpulse(new Vector2(rep * vect.X, rep * vect.Y));            
        }
        public override void OnEnemyProjectileHit(Projectiles.Projectile projectile) {
            // Enemy projectiles are deflected exactly as friendly ones are.
            OnFriendlyProjectileHit(projectile);
        }
        
        #endregion

        #region AI Logic

        public override float ShouldBeginCharging(AIShip ai) {
            // Charging starts when a target is within 1.5 times the swing length, so the charge
            // can build while closing in.
            return ConeAILogic(ai, Length * 1.5f, ConeAngle);
        }
        public override float ShouldActivateUniqueLogic(AIShip ai) {
            return ConeAILogic(ai, Length, ConeAngle);
        }

        #endregion
       
        #region Clone

        /// <summary>
        /// Makes a deep copy of this ability.
        /// </summary>
        /// <returns>Clone</returns>
        public override Ability Clone() {
            return new PhotonBat(Name, Type, Alignment, Cooldown,
                EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Damage, Length, ConeAngle, Force);
        }

        #endregion

        private void CalculateMCharge() {
            // Pow(x, 1) is x, so this maps ChargeRatio linearly onto [0.2, 1.0]. For example, a
            // ratio of 0.5 gives 0.6.
            MCharge = MathHelper.Lerp(0, 0.8f, (float) Math.Pow(ChargeRatio, 1) ) + MinCharge;
        }

        #endregion

    }

}
