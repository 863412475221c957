/*
 * Implements beam abilities that fire along the owner's facing and stop at the first blocker found
 * by the collision query. Activation takes the owner's position and facing, gets a stopping length
 * from that query, computes the end point, resolves hits locally, runs base activation and then
 * clears the hit lists. Network write and read are mirrored so remote clients can rebuild the same
 * end point, and the AI scores the beam by how well it faces the target and how far away the
 * target is. RostrumGrowthBeam applies a growth buff to whatever it hits and tints its line and
 * particles by the sign of the target's charge maximum.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using System;
using CydeTia.Gameplay.Input;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    /// <summary>
    /// Base for beam abilities that stop at a collision length and share one activation,
    /// serialization and AI scoring path.
    /// </summary>
    public abstract class LaserAbility : Ability
    {
        /// <summary>
        /// The Base values keep the constructor's length and width, while Length and Width start
        /// equal to them. Length is the value used for the AI range and for area beams read from
        /// the network.
        /// </summary>
        public float BaseLength;
        public float BaseWidth;
        public float Length;
        public float Width;
        /// <summary>
        /// Non-zero marks the beam as area effect: it hits every target along the full length.
        /// </summary>
        public int CanHitMultipleTargets;
        public int HitsEnemies;
        public int HitsFriendlies;
        public int HitsEnemyProjectiles;
        public int HitsFriendlyProjectiles;
        public bool CanHitImmovable = true;

        /// <summary>
        /// Distance from the activation position to where the beam stops; it starts at the full
        /// length.
        /// </summary>
        protected float CollisionLength;
        /// <summary>
        /// World end point of the beam, found as ActivationPosition plus ActivationDirection times
        /// CollisionLength. It is recomputed on every Activate and ReadActivationPacket.
        /// </summary>
        protected Vector2 CollisionPoint;

        #region Constructors
        /// <summary>
        /// Marks the ability as a laser, and as area effect when CanHitMultipleTargets is non-zero.
        /// CollisionLength starts at the full length until the first activation shortens it.
        /// </summary>
        public LaserAbility(string name,
                            AbilityType type,
                            AbilityAlignment alignment,
                            float length,
                            float width,
                            int canHitMultipleTargets,
                            int hitsEnemies,
                            int hitsFriendlies,
                            int hitsEnemyProjectiles,
                            int hitsFriendlyProjectiles,
                            float cooldown,
                            float energyCost,
                            float heatCost,
                            float shieldCost,
                            float hullCost,
                            byte maxPayload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            this.BaseLength = length;
            this.BaseWidth = width;
            this.Length = length;
            this.Width = width;
            this.CanHitMultipleTargets = canHitMultipleTargets;
            this.HitsEnemies = hitsEnemies;
            this.HitsFriendlies = hitsFriendlies;
            this.HitsEnemyProjectiles = hitsEnemyProjectiles;
            this.HitsFriendlyProjectiles = hitsFriendlyProjectiles;
            this.CollisionLength = length;
            IsLaserAbility = true;
            if (this.CanHitMultipleTargets != 0)
                IsAEAbility = true;
        }

        /// <summary>
        /// Takes a global cooldown and ID in addition to the public constructor's arguments. Unlike
        /// the public constructor, it does not set IsLaserAbility or IsAEAbility itself.
        /// </summary>
        protected LaserAbility(string name,
                               AbilityType type,
                               AbilityAlignment alignment,
                               float length,
                               float width,
                               int canHitMultipleTargets,
                               int hitsEnemies,
                               int hitsFriendlies,
                               int hitsEnemyProjectiles,
                               int hitsFriendlyProjectiles,
                               float cooldown,
                               float energyCost,
                               float heatCost,
                               float shieldCost,
                               float hullCost,
                               byte maxPayload,
                               float globalCooldown,
                               ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            BaseLength = length;
            BaseWidth = width;
            Length = length;
            Width = width;
            CanHitMultipleTargets = canHitMultipleTargets;
            HitsEnemies = hitsEnemies;
            HitsFriendlies = hitsFriendlies;
            HitsEnemyProjectiles = hitsEnemyProjectiles;
            HitsFriendlyProjectiles = hitsFriendlyProjectiles;
            CollisionLength = length;
        }
        #endregion
        
        #region CoreLogic
        public override void Activate()
        {
            // Reads the owner through EByID, so the owner's UID must be present there when the
            // ability fires.
            this.ActivationPosition = ClientManager.EByID[this.OwnerUID].Position2D;
            this.ActivationDirection = ClientManager.EByID[this.OwnerUID].SimulationState.FaceDirection;
            // The collision query shortens the beam to the first blocker. The end point is origin
            // plus direction times that length: origin (100, 0), direction (0, 1) and length 300
            // end at (100, 300).
            this.CollisionLength = ClientManager.GetLaserCollisions(this);

            // The end point is computed before hit logic so that handlers and media can use it.
            CollisionPoint.X = ActivationPosition.X + ActivationDirection.X * CollisionLength;
            CollisionPoint.Y = ActivationPosition.Y + ActivationDirection.Y * CollisionLength;

            // Hits are resolved before base activation, which presumably sends the hit data, and
            // the hit lists are cleared after it.
            this.DoLocalHitLogic();
            base.Activate();
            this.ClearHitLists();
        }

        /// <summary>
        /// Writes the position, then the orientation, then the optional half-float length, and the
        /// hit packet last. ReadActivationPacket depends on exactly this order.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            this.WriteActivationPosition();
            this.WriteOwnerOrientation();
            // Only single-target beams send their stopping length, as a 16-bit half float, so
            // remote clients see some loss of precision.
            if (this.CanHitMultipleTargets == 0)
                NetManager.Writer.Write(new HalfSingle(CollisionLength).PackedValue);
            // The hit packet goes last so the reader has already rebuilt the beam's geometry when
            // hits are read.
            this.WriteOnActivateHitPacket();
        }

        /// <summary>
        /// Rebuilds the beam from a packet: it restores the position and facing, then the stopping
        /// length, recomputes the end point and finally reads the hits.
        /// </summary>
        public override void ReadActivationPacket()
        {
            this.ReadActivationPosition();
            this.ReadOwnerOrientation();
            // Must read fields in the same order and on the same condition as
            // WriteUniqueActivationData, or the stream desyncs.
            if (this.CanHitMultipleTargets == 0)
                CollisionLength = new HalfSingle() { PackedValue = NetManager.Reader.ReadUInt16() }.ToSingle();
            else
                this.CollisionLength = this.Length;

            // Area beams send no length, so remote clients draw them at the full current Length.
            // For example, a beam with Length 800 that was blocked at 300 locally still ends 800
            // units out here.
            CollisionPoint.X = ActivationPosition.X + ActivationDirection.X * CollisionLength;
            CollisionPoint.Y = ActivationPosition.Y + ActivationDirection.Y * CollisionLength;

            // Reading hits last matches WriteOnActivateHitPacket being written last.
            this.ReadHitPacket();
        }
        #endregion
        
        #region AIUsageLogic
        /// <summary>
        /// Charging uses the same score as activation, so the AI begins charging under the same
        /// conditions it would fire.
        /// </summary>
        public override float ShouldBeginCharging(AIShip ai) { return this.ShouldActivateUniqueLogic(ai); }
        /// <summary>
        /// Returns a non-negative readiness score. A negative facing dot clamps to zero, and a
        /// distance at or beyond the stretched range clamps the distance term to 1, so both give
        /// zero. For example, with Length 1000, OneMinusPiloting 0.5, Piloting 0.5 and distance
        /// 750, the ratio is 750 / 1500 = 0.5, raised to the 4th power that is 0.0625, so the
        /// distance factor is 0.9375.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // A target UID of 0 means the AI has no target, so the score is zero.
            if (ai.TargetUID == 0)
                return 0f;

            // Score is the facing term to the power Piloting*16, times one minus the distance term
            // to the power Piloting*8, times maneuver response. With Piloting 0.5 and facing dot
            // 0.9 the facing factor is 0.9^8, about 0.43. Range stretches by (1 +
            // OneMinusPiloting).
            if (this.CanHitMultipleTargets == 1 || ai.HasLaserLOS)
                return (float)(Math.Pow((double)Math.Max(0f, ai.FaceDirectionDotToTarget), ai.Piloting * 16f)
                            * (1f - Math.Min(1f, (float)Math.Pow((double)(ai.DistanceToTarget / (Length * (1f + ai.OneMinusPiloting))), ai.Piloting * 8f)))
                            * ai.ManueverResponseMultiplier());
            // A single-target beam without laser line of sight scores zero. Only a
            // CanHitMultipleTargets value of exactly 1 bypasses that check above.
            return 0f;
        }
        #endregion
    }

    /// <summary>
    /// A laser that applies a growth buff to each target it hits and colours its line and particle
    /// media by the sign of that target's charge maximum.
    /// </summary>
    public class RostrumGrowthBeam : LaserAbility
    {
        /// <summary>
        /// Set during each activation by the hit handlers. When several targets are hit, the last
        /// handler to change it decides the colour.
        /// </summary>
        Color Tint;

        public RostrumGrowthBeam(string name,
                                 AbilityType type,
                                 AbilityAlignment alignment,
                                 float length,
                                 float width,
                                 int canHitMultipleTargets,
                                 int hitsEnemies,
                                 int hitsFriendlies,
                                 int hitsEnemyProjectiles,
                                 int hitsFriendlyProjectiles,
                                 float cooldown,
                                 float energyCost,
                                 float heatCost,
                                 float shieldCost,
                                 float hullCost,
                                 byte maxPayload)
            : base(name,
                   type,
                   alignment,
                   length,
                   width,
                   canHitMultipleTargets,
                   hitsEnemies,
                   hitsFriendlies,
                   hitsEnemyProjectiles,
                   hitsFriendlyProjectiles,
                   cooldown,
                   energyCost,
                   heatCost,
                   shieldCost,
                   hullCost,
                   maxPayload)
        {
            // Fires on press rather than on another button state.
            ActivationState = ButtonWrapperState.Pressed;
        }

        /// <summary>
        /// Used only by Clone. It passes the global cooldown and ID through and does not set
        /// ActivationState.
        /// </summary>
        private RostrumGrowthBeam(string name,
                                  AbilityType type,
                                  AbilityAlignment alignment,
                                  float length,
                                  float width,
                                  int canHitMultipleTargets,
                                  int hitsEnemies,
                                  int hitsFriendlies,
                                  int hitsEnemyProjectiles,
                                  int hitsFriendlyProjectiles,
                                  float cooldown,
                                  float energyCost,
                                  float heatCost,
                                  float shieldCost,
                                  float hullCost,
                                  byte maxPayload,
                                  float globalCooldown,
                                  ushort id)
            : base(name,
                   type,
                   alignment,
                   length,
                   width,
                   canHitMultipleTargets,
                   hitsEnemies,
                   hitsFriendlies,
                   hitsEnemyProjectiles,
                   hitsFriendlyProjectiles,
                   cooldown,
                   energyCost,
                   heatCost,
                   shieldCost,
                   hullCost,
                   maxPayload,
                   globalCooldown,
                   id)
        { }

        public override void Activate()
        {
            this.ActivationPosition = ClientManager.EByID[this.OwnerUID].Position2D;
            this.ActivationDirection = ClientManager.EByID[this.OwnerUID].SimulationState.FaceDirection;
            this.CollisionLength = ClientManager.GetLaserCollisions(this);

            CollisionPoint.X = ActivationPosition.X + ActivationDirection.X * CollisionLength;
            CollisionPoint.Y = ActivationPosition.Y + ActivationDirection.Y * CollisionLength;

            // Starts neutral; hit handlers run next and may change the tint from the target's
            // charge sign before media uses it.
            Tint = RostrumManager.NeutralColor;

            this.DoLocalHitLogic();
            // Media runs after hit logic so that the line and bursts use the tint the hits chose.
            this.DoMedia(Tint);
            base.Activate();
            this.ClearHitLists();
        }

        /// <summary>
        /// Draws a wave line from the owner along its facing for CollisionLength and spawns bursts
        /// at the muzzle and at the beam end, all in the given tint. It reads the owner's current
        /// position and facing rather than ActivationPosition.
        /// </summary>
        private void DoMedia(Color tint)
        {
            Entity e = ClientManager.EByID[this.OwnerUID];
            LineBatch.AddDirLine(e.Position2D, e.SimulationState.FaceDirection, this.CollisionLength, 6f, .25f, tint, LineDataManager.Wave, 1f, 1f, 1f, true);
            // The last argument scales the burst with beam length, giving 1 at 1500 units.
            ParticleCreator.Burst(e.Position2D, e.SimulationState.FaceDirection * CollisionLength, BurstDataManager.L_RostrumKillLaser, tint, 6f, 1f, 1, CollisionLength / 1500f);
            // The two small bursts at the owner's position differ only in their data, their
            // direction scale (2 and 0.5) and their size (20 and 10).
            ParticleCreator.Burst(e.Position2D, e.SimulationState.FaceDirection * 2, BurstDataManager.E_Sparks, tint, 20f, 1f, 1, 1f);
            ParticleCreator.Burst(e.Position2D, e.SimulationState.FaceDirection * .5f, BurstDataManager.A_BlinkDestination, tint, 10f, 1f, 1, 1f);
            // This impact burst sits at the beam's end point, found the same way as CollisionPoint
            // but from the owner's current pose.
            ParticleCreator.Burst(new Vector2(e.Position2D.X + e.SimulationState.FaceDirection.X * CollisionLength, e.Position2D.Y + e.SimulationState.FaceDirection.Y * CollisionLength), e.SimulationState.FaceDirection, BurstDataManager.E_LaserHit, tint, 45f, 1f, 1, 1f);
            // The sound is positioned at the owner's current position, which is passed by
            // reference.
            AudioManager.PlaySound3D(SBType.Shot, "laser", ref e.Position2D, 1f);
        }

        /// <summary>
        /// Chooses the neutral, positive or negative growth buff from the target's charge maximum
        /// and applies it with the owner as the source. A target whose charge maximum is zero gets
        /// the neutral buff and leaves the tint unchanged.
        /// </summary>
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity e = ClientManager.EByID[this.OwnerUID];
            Entity o = ClientManager.EByID[entityUID];
            // Invulnerable targets get no growth and don't change the tint.
            if (o.GetNumberOfBuffsByID(BuffManager.E_Invulnerability.ID) > 0)
                return;

            // Defaults to neutral growth, which is what a charge maximum of exactly zero produces.
            Buff g = BuffManager.NeutralGrowth;
            // The charge max sign picks the growth buff and tint; zero keeps neutral.
            if (o.Statistics.Charge.Max > 0)
            {
                g = BuffManager.PositiveGrowth;
                this.Tint = RostrumManager.PositiveColor;
            }
            else if(o.Statistics.Charge.Max < 0)
            {
                g = BuffManager.NegativeGrowth;
                this.Tint = RostrumManager.NegativeColor;
            }

            // Every non-invulnerable hit applies two buffs: the chosen growth buff and then
            // F_ExtremelyLightNoGraphic, both sourced from the owner.
            g.Apply(this.OwnerUID, entityUID);
            BuffManager.F_ExtremelyLightNoGraphic.Apply(this.OwnerUID, entityUID);
        }

        public override void OnFriendlyHit(ushort entityUID)
        {
            // Friendly hits get the same growth handling as enemy hits.
            this.OnEnemyHit(entityUID);
        }

        /// <summary>
        /// Passes the current Length and Width, not the base ones, so the copy's BaseLength equals
        /// the original's current Length. For example, base 1000 with Length changed to 1200 gives
        /// a clone whose BaseLength is 1200.
        /// </summary>
        public override Ability Clone()
        {
            return new RostrumGrowthBeam(Name,
                                         Type,
                                         Alignment,
                                         Length,
                                         Width,
                                         CanHitMultipleTargets,
                                         HitsEnemies,
                                         HitsFriendlies,
                                         HitsEnemyProjectiles,
                                         HitsFriendlyProjectiles,
                                         Cooldown,
                                         EnergyCost,
                                         HeatCost,
                                         ShieldCost,
                                         HullCost,
                                         MaxPayload,
                                         GlobalCooldown,
                                         ID);
        }
    }
}
