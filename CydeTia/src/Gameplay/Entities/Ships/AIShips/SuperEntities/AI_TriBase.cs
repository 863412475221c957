/*
 * Immobile super entity whose parts are attached entities: a hub, three shields, three repulsors
 * and optional utilities. Every update it turns these parts with the base's own rotation, at fixed
 * offsets. When a utility dies, the base reacts according to its hull: it disables itself,
 * disables and drops the shields of every live attachment, or adjusts its faction's spawn timer.
 * When the hub dies, the base's death starts and the other local attachments are killed. The death
 * animation picks a random tilt and sink depth, fades the model out, and ends with a flash, a
 * burst and sound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items.Equip;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
    public class AI_TriBase : AI_SuperEntity
    {
        /// <summary>
        /// Duration given to the disable buffs on every live attachment when the power plant dies.
        /// </summary>
        private const float PowerPlantDisableTime = 24f;
        private const float PowerPlantShieldDownTime = 12f;
        public AI_TriBase(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {
            IsMobile = false;
        }

        protected AI_TriBase(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs, true, true)
        {
            // The death animation reuses the shield-down duration, 12.
            DeathAnimationTime = PowerPlantShieldDownTime;
            IsMobile = false;
        }

        /// <summary>
        /// Shields sit at +30°, +150° and -90° from the base's rotation, which puts them 120°
        /// apart. Repulsors sit at -30°, +90° and +210°, also 120° apart and each 60° from a
        /// shield. Utilities use the shield angles.
        /// </summary>
        public override void SpecialCaseAttachedEntityUpdate()
        {
            float rot = SimulationState.Rotation;
            SetAttachedRotation("hub", rot);

            SetAttachedRotation("shield0", rot + MathHelper.Pi / 6);
            SetAttachedRotation("shield1", rot + MathHelper.Pi - MathHelper.Pi / 6);
            SetAttachedRotation("shield2", rot - MathHelper.PiOver2);

            SetAttachedRotation("repulsor0", rot - MathHelper.Pi / 6);
            SetAttachedRotation("repulsor1", rot + MathHelper.PiOver2);
            SetAttachedRotation("repulsor2", rot + MathHelper.Pi + MathHelper.Pi / 6);

            SetAttachedRotationConditional("utility0", rot + MathHelper.Pi / 6);
            SetAttachedRotationConditional("utility1", rot + MathHelper.Pi - MathHelper.Pi / 6);
            SetAttachedRotationConditional("utility2", rot - MathHelper.PiOver2);
        }

        public override void OnDeathAnimationTrigger(float elapsedTime, short deathSeed)
        {
            // The burst package lasts for the remaining animation time; for example, 2 elapsed out
            // of 12 leaves 10.
            ParticleCreator.AddBurstPackage(this, BurstDataManager.BP_BaseDeath, DeathAnimationTime - elapsedTime);
            base.OnDeathAnimationTrigger(elapsedTime, deathSeed);
            float r0 = (float)Rand.NextDouble();
            float r1 = (float)Rand.NextDouble();
            // The tilt magnitude lies between π/12 and π/4, pushed toward the low end by r1^1.5,
            // and takes a random sign. Scaling by (1-r0)^0.475 means that with r0 near 1 the X
            // tilt shrinks toward 0, while the Z tilt and the sink depth below (which use the same
            // r0) grow.
            DeathXRotation = MathHelper.Lerp(MathHelper.PiOver4 / 3, MathHelper.PiOver4, (float)Math.Pow(r1, 1.5)) *
                             Math.Sign(Rand.NextDouble() * 2 - 1) * (float)Math.Pow(1 - r0, 0.475f);
            // Ranges from -π/12 at r0 = 0 to -π/5 at r0 = 1.
            DeathZRotation = MathHelper.Lerp(-MathHelper.PiOver4 / 3, -MathHelper.Pi / 5, r0);

            // Sink depth runs from -250 at r0 = 0 to -600 at r0 = 1.
            DeathYPosition = MathHelper.Lerp(-250, -600, r0);
            AudioManager.PlaySmartSound3D(SBType.Explosion, "explosionMegaLongPart1", this, float.MaxValue);
            IsIncinerating = true;
        }

        public override void DeathAnimationUpdate(float elapsedDeathRatio)
        {
            // Alpha is the square root of the remaining ratio, so the model fades slowly at first
            // and fast near the end; a ratio of 0.75 gives 0.5.
            Hull.Model.Alpha = (float)Math.Pow(1 - elapsedDeathRatio, 0.5);
            base.DeathAnimationUpdate(elapsedDeathRatio);
        }

        public override void DoDeathMedia()
        {
            // The screen flash plays only when the base's bounding sphere touches the active
            // camera's view frustum.
            if (CameraManager.ActiveCamera.Frustum.Contains(BoundingSphere) != ContainmentType.Disjoint)
            {
                PostProcessManager.PlayLargeExplosionFlash(this);
            }

            ParticleCreator.Burst(this, Vector3.Zero, BurstDataManager.SB_LargeBaseDeath, 1.765f, Faction.BrightTint, 27f, 4, 0, 28f, false);
            AudioManager.PlaySound3D(SBType.Explosion, "explosionMegaLongPart2", DisplayState.Position, float.MaxValue, true);
        }

        public override void OnAttachedDeath(Entity deadAttached)
        {
            // Losing the gravector disables the base itself with no practical end
            // (float.MaxValue).
            if (deadAttached.GetHull().ID == HullManager.Util_Gravector.ID)
            {
                BuffManager.State_Disable.Apply(this.UID, this.UID, float.MaxValue);
            }
            // Losing the power plant disables every live attachment for 24 and drops its shields
            // for 12.
            if (deadAttached.GetHull().ID == HullManager.Util_PowerPlant.ID)
            {
                for (int i = 0; i < ActiveEntityUIDs.Count; i++)
                {
                    var e = ClientManager.EByID[ActiveEntityUIDs[i]];
                    if (e.Live == 1)
                    {
                        BuffManager.State_Disable.Apply(this.UID, e.UID, PowerPlantDisableTime);
                        BuffManager.V_Disable.Apply(this.UID, e.UID, PowerPlantDisableTime);
                        BuffManager.State_ShieldDown.Apply(this.UID, e.UID, PowerPlantShieldDownTime);
                        BuffManager.V_ShieldDebuff.Apply(this.UID, e.UID, PowerPlantShieldDownTime);
                    }
                }
            }

            if (deadAttached.GetHull().ID == HullManager.Util_PlexCapacitor.ID)
            {
                ClientManager.SpawnTimers[Faction.Type].AdjustMaxSpawnTime(15);
            }

            // Hub death starts the base's own death and kills every other attachment that is both
            // local and live, credited to the base's last hitter.
            if (Hull.EntityAttachNodes["hub"].AttachedUID == deadAttached.UID)
            {
                DeathTriggered = true;

                // The loop runs backwards and rechecks the index on each step, so it still works
                // if ActiveEntityUIDs shrinks while entities are being killed.
                for (int i = ActiveEntityUIDs.Count - 1; i >= 0; i--)
                {
                    if (i < ActiveEntityUIDs.Count)
                    {
                        var e = ClientManager.EByID[ActiveEntityUIDs[i]];

                        if (e.UID != deadAttached.UID)
                        {
                            if (e.IsLocal == 1 && e.Live == 1)
                            {
                                e.LastHitterUID = LastHitterUID;
                                e.Kill();
                            }
                        }
                    }
                }
            }
        }

        protected override void DecideCurrentStrategy()
        {
            // Once time runs out, Sleep is set with a float.MaxValue duration, so it is in
            // practice never decided again.
            if (StrategyTimeRemaining <= 0)
            {
                SetStrategy(AIStrategy.Sleep, float.MaxValue);
            }
        }

        protected override void SleepStrategyLogic()
        {
            // A full angular velocity ratio keeps the base spinning, and
            // SpecialCaseAttachedEntityUpdate carries its parts around with it.
            DesiredAngularVelocityRatio = 1f;
        }

        public override Entity Clone(BinaryReader reader)
        {
            // Reads the hull ID from the stream and builds a non-local copy (isLocal 0) with no
            // default equipment IDs; CloneAsLocal keeps the current hull and passes 1.
            return new AI_TriBase(HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
        }

        public override Entity CloneAsLocal()
        {
            return new AI_TriBase(Hull, 1, ID, null);
        }
    }
}
