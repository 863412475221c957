#region Using Statements
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Abilities.ArchetypeAbilities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using CydeTia.Interfaces;
#endregion

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities {
    /// <summary>
    /// While its buff lasts, fires one laser per TimeBetweenLasers at the most threatening enemy
    /// projectile inside Radius.
    /// </summary>
    public class LaserDefenseSystem : Ability {

        #region Static

        public static readonly Color Tint = new Color(255, 95, 40, 255);

        #endregion

        #region Fields

        public float Radius;
        public float Duration;
        public float TimeBetweenLasers;
        public float TimeOfLastLaser;
        /// <summary>
        /// A non-null Buff marks the active window. It is cleared once the buff reports it is no
        /// longer live.
        /// </summary>
        protected Buff Buff;

        #endregion

        #region Constructor
      
        /// <summary>
        /// Constructs an ability.
        /// </summary>
        public LaserDefenseSystem(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float radius, float duration, float timeBetweenLasers)
            :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload) {

            Radius = radius;
            Duration = duration;
            TimeBetweenLasers = timeBetweenLasers;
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
        /// <param name="radius">See base constructor</param>
        /// <param name="duration">See base constructor</param>
        /// <param name="timeBetweenLasers">See base constructor</param>
        protected LaserDefenseSystem(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id, float radius, float duration, float timeBetweenLasers)
            :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id) {

            Radius = radius;
            Duration = duration;
            TimeBetweenLasers = timeBetweenLasers;
        }

        #endregion

        #region Methods

        #region Activate / ActivateRemote

        /// <summary>
        /// Logic for locally friendly entities upon activation.
        /// Do not deplete resources here.
        /// </summary>
        public override void Activate() {
            CommonActivate();
            base.Activate();
        }
        /// <summary>
        /// Logic for remotely friendly entities upon activation.
        /// Entities remote from it (non friendly) will see its
        /// Graphics (yours and theirs) but will not be affected
        /// in any other way.
        /// </summary>
        public override void ActivateRemote(float latency) {
            CommonActivate();
        }
        private void CommonActivate() {
            // The timer starts at activation, so the first laser waits a full TimeBetweenLasers.
            TimeOfLastLaser = ClientManager.TotalElapsedGameTimeSeconds;
            // Subtracting the latency estimate keeps the buff's end roughly in sync with remote
            // views.
            Buff = BuffManager.V_LDS.Apply(OwnerUID, OwnerUID, Duration - EstimatedLatency, 0, 0);
            AudioManager.PlaySmartSound3D(SBType.Ability, "flashUp", ClientManager.EByID[OwnerUID], 1.0f);
        }

        #endregion

        #region GameModel Logic

        public override void UpdateLocalAbilityLogic() {
            base.UpdateLocalAbilityLogic();

            // Buff still exists
            if (Buff != null) {
                // Time for shots to be fired
                if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastLaser >= TimeBetweenLasers) {
                    // Shoot one projectile
                    HitHighestThreatProjectile();
                    // The timer resets even when no projectile was in range. After a miss the next
                    // check waits a full interval again instead of retrying every frame.
                    TimeOfLastLaser = ClientManager.TotalElapsedGameTimeSeconds;
                }
                // Buff has been destroyed
                if (Buff.IsLive() == 0) {
                    Buff = null;
                }
            }
        }
        /// <summary>
        /// Returns true if some projectile was destroyed.
        /// </summary>
        private bool HitHighestThreatProjectile() {
            Entity e = ClientManager.EByID[OwnerUID];
            // This is a partial update, we don't want to overwrite it
            // with a broad update not fully calculated for this ability ID
            ClientManager.GetEnemyProjectileCircleCollisions(this, e.Position2D, Radius, false, true, false);

            // Starting at MinValue means any projectile in range is chosen, even one whose score
            // is negative because it moves away.
            float maxHitScore = float.MinValue;
            float hitScore;
            Vector2 vTarget = new Vector2();
            Vector2 vProj = new Vector2();
            float mag;
            Projectile high = null;
            foreach (Projectile p in HitEnemyProjectiles) {
                // We want the closest and most overlapped one
                vProj.X = p.Velocity.X - e.DisplayState.Velocity.X;
                // The display state is 3D, so its Z component lines up with the 2D Y axis here.
                vProj.Y = p.Velocity.Y - e.DisplayState.Velocity.Z;
                // Epsilon keeps a zero relative velocity from dividing by zero. Such a projectile
                // then scores about 0.
                mag = (float)Math.Sqrt(vProj.X * vProj.X + vProj.Y * vProj.Y) + MathUtil.Epsilon;
                vProj.X = vProj.X / mag;
                vProj.Y = vProj.Y / mag;
                // Vector to target
                vTarget.X = e.Position2D.X - p.Position.X;
                vTarget.Y = e.Position2D.Y - p.Position.Y;
                // Normalize
                mag = (float)Math.Sqrt(vTarget.X * vTarget.X + vTarget.Y * vTarget.Y) + MathUtil.Epsilon;
                vTarget.X = vTarget.X / mag;
                vTarget.Y = vTarget.Y / mag;
                // Hit Score = Mag VProj * Mag VTarget * Cos Theta * Mag Proj Dmg
                hitScore = (vProj.X * vTarget.X + vProj.Y * vTarget.Y) * p.Damage;
                if (hitScore > maxHitScore) {
                    maxHitScore = hitScore;
                    high = p;
                }
            }

            // Only the chosen projectile may remain in the list before the hit logic and the tick
            // packet run. Otherwise every overlapping projectile would be destroyed.
            HitEnemyProjectiles.Clear();
            if (high != null) {
                HitEnemyProjectiles.Add(high);
                DoLocalHitLogic();
                WriteTickHitPacket();
                // Lists are cleared after the packet is written, so the next tick starts from an
                // empty state.
                ClearHitLists();
                return true;
            }
            return false;
        }
        public override void OnEnemyProjectileHit(Projectile projectile) {
            // The projectile is removed first, then the beam is drawn to its last position.
            projectile.Kill(false);

            // Graphics and Audio
            LineBatch.AddAttachedLine(ClientManager.EByID[OwnerUID], projectile, 6, 0.25f,
                Tint, "solid", 28, BlendType.Additive, 0.4f, 2, true, 0);
            AudioManager.PlaySound3D(SBType.Shot, "laserDefense", ClientManager.EByID[OwnerUID].Position2D, 1.0f);
        }

        #endregion

        #region AI Logic

        public override float ShouldActivateUniqueLogic(AIShip ai) {
            // Just going for safety here
            float mult = 0;
            return AIShip.DoGenericAvoidanceLogic(this, ai, Radius, true, false, false, mult);
        }

        #endregion

        #region Clone

        /// <summary>
        /// Makes a deep copy of this ability.
        /// </summary>
        /// <returns>Clone</returns>
        public override Ability Clone() {
            // Clone copies configuration only. The running Buff and laser timer start fresh.
            return new LaserDefenseSystem(Name, Type, Alignment, Cooldown,
                EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Radius, Duration, TimeBetweenLasers);
        }

        /// <summary>
        /// Clone does not copy over game state, so this nees to be done manually.
        /// </summary>
        /// <param name="newOwner">O generation owner.</param>
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner) {
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
            // This assumes originalAbility is a LaserDefenseSystem. Any other type makes the `as`
            // yield null, and the next line then throws.
            LaserDefenseSystem originalLDS = originalAbility as LaserDefenseSystem;
            // Transfer Buff
            Buff = originalLDS.Buff;
        }

        #endregion

        #endregion

    }


}
